/*
 * Icon cell for one Facebook friend who can be invited. Assigning InviteFriendData copies the icon
 * URL and user name onto the widgets, and Selected shows or hides a marker object.
 */
using UnityEngine;

namespace CardDefense
{
    public class FacebookInviteFriendIconItem : MonoBehaviour
    {
        public GameObject SelectedObj;
        public UIURLIcon URLIcon;
        public UILabel NameLabel;

        private FacebookInviteFriendService.InviteFriendData mInviteFriendData;

        public FacebookInviteFriendService.InviteFriendData InviteFriendData
        {
            get
            {
                return mInviteFriendData;
            }

            set
            {
                mInviteFriendData = value;
                SetURLIcon();
                SetNameLabel();
            }
        }

        private void SetURLIcon()
        {
            if (URLIcon == null)
            {
                return;
            }
            URLIcon.IconURL = this.InviteFriendData.iconURL;
        }

        private void SetNameLabel()
        {
            if (NameLabel == null)
            {
                return;
            }
            NameLabel.text = InviteFriendData.userName;
        }

        /// <summary>
        /// There is no separate selection flag: the active state of SelectedObj is the state, and
        /// the panel reads it back when toggling.
        /// </summary>
        public bool Selected
        {
            get
            {
                return SelectedObj.activeSelf;
            }

            set
            {
                if (SelectedObj == null)
                {
                    return;
                }
                SelectedObj.SetActive(value);
            }
        }
    }
}
