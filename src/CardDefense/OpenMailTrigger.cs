/*
 * Drives the unread-mail badge and opens the mailbox. When enabled with all inspector fields set,
 * or when MailPanel calls it on close, it asks MailSQLService for the unread count and updates the
 * badge. Opening goes either through a TransformHandler broadcast naming MailPanel or through
 * GotoPanel.
 */
using System;
using UnityEngine;
using Renmeto.UnityEngine;

namespace CardDefense
{
    public class OpenMailTrigger : MonoBehaviour
    {
        public GameObject UnreadCountRoot;
        public UILabel UnreadCountLabel;

        private MailSQLService SQLService { get; set; }

        private void OnEnable()
        {
            if (Utils.CheckPublicFieldsHaveNull(this))
            {
                return;
            }

            UpdateUnreadMailCount();
        }

        public void UpdateUnreadMailCount()
        {
            // The service is added to this object on first use and reused by later calls.
            if (SQLService == null)
            {
                SQLService = gameObject.AddMissingComponent<MailSQLService>();
            }

            SQLService.GetUnreadMailCount(OnGetUnreadMailCountFinished);
        }

        protected void OnGetUnreadMailCountFinished(int count)
        {
            if (UnreadCountLabel == null)
            {
                Debug.LogWarning(string.Format("{0} - missing [UnreadCountLabel] UILabel.", this));
                return;
            }

            // Zero or negative counts hide the badge; a count of 3 shows the text 3.
            if (count <= 0)
            {
                UnreadCountRoot.SetActive(false);
                return;
            }

            UnreadCountRoot.SetActive(true);
            UnreadCountLabel.text = count.ToString();
        }

        public void AlphaBackgroundLoadingToOpenMail()
        {
            var param = new TransformParameter();
            // Passes the MailPanel type in checkGamePanelIsInstantiate, with an alpha background
            // for the loading overlay.
            param.checkGamePanelIsInstantiate = new Type[] { typeof(MailPanel) };
            param.showType = BetterWaitPanel.ShowType.AlphaBackground;

            Renmeto.UnityEngine.Messenger.Broadcast<EventArgs>("TransformHandler", param);
        }

        public void FullBackgroundLoadingToOpenMail()
        {
            var gotoPanel = gameObject.AddMissingComponent<GotoPanel>();
            gotoPanel.GoToMail();
        }
    }
}
