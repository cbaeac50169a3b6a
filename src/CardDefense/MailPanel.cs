/*
 * Mailbox screen. On init it checks inspector fields and required resources, attaches a
 * MailSQLService, shows a 0/max count and requests the mail list. The reply rebuilds the grid with
 * one MailListItem per mail and wires the three bulk-action buttons. Each bulk action asks for
 * confirmation, shows a loading overlay and sends AcceptSingleTypeMail; the card and item actions
 * first check warehouse space. The shared result handler credits resources to PlayerCollection,
 * updates the count and hides the accepted rows. When destroyed, the panel refreshes the top bar
 * and the unread-mail badge.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Renmeto.UnityEngine;

namespace CardDefense
{
    [Prefab("Game/MailBox/MailBox")]
    public class MailPanel : BaseGamePanel<MailPanel>, IGamePanel
    {
        /// <summary>
        /// Message ids passed to DialogueWindowTable.ShowDialogue for the three confirmation
        /// dialogs.
        /// </summary>
        private const int DeleteAllMessageMailTipMessageId = 10001;
        private const int AcceptAllCardTipMessageId = 10002;
        private const int AcceptAllItemTipMessageId = 10003;
        /// <summary>
        /// Renders as current/max, for example 12/50.
        /// </summary>
        private const string MailCountLabelFormat = "{0}/{1}";
        private const string MailMaxCountCSVName = "mailbox_max";
        private const string MailListItemPrefabPath = "Game/MailBox/MailBoxListItem";

        /// <summary>
        /// Checked in InitialPanel before any load is attempted.
        /// </summary>
        private static string[] resourcePaths = new string[] { MailListItemPrefabPath };

        public UIGrid MailGrid;
        public UILabel MailCountLabel;
        public GameObject DeleteAllMessageButton;
        public GameObject AcceptAllCardButton;
        public GameObject AcceptAllItemButton;

        public EventDelegate.Callback OnBack { get; set; }

        private MailSQLService SQLService { get; set; }

        private List<MailListItem> CurrentMailItemList { get; set; }

        /// <summary>
        /// Read from VariableTable on every access rather than cached.
        /// </summary>
        private int CurrentMailMaxCount
        {
            get { return VariableTable.GetSystemValue<int>(MailMaxCountCSVName); }
        }

        protected override void RealInit()
        {
            InitialPanel();
        }

        /// <summary>
        /// Stops before creating the service or requesting mail if any public field is unassigned
        /// or the list-item prefab is missing; RealInit ignores the returned value.
        /// </summary>
        private bool InitialPanel()
        {
            if (Utils.CheckPublicFieldsHaveNull(this))
            {
                return Utils.ErrorLog("EditorVarsCheck failed");
            }

            if (Utils.CheckResourcesNotExist(resourcePaths))
            {
                return Utils.ErrorLog("ResourceCheck failed");
            }

            if (SQLService == null)
            {
                SQLService = gameObject.AddMissingComponent<MailSQLService>();
            }

            // The label shows 0 until the server reply supplies the real count.
            UpdateCurrentMailCount(0);
            InitialMailData();
            return true;
        }

        private void InitialMailData()
        {
            SQLService.GetMailList(OnGetMailListFinished);
        }

        private void OnGetMailListFinished(MailProto mailProto)
        {
            // Old rows are destroyed before the reply is checked, so a null reply leaves an empty
            // grid.
            foreach (Transform child in MailGrid.GetChildList())
            {
                Destroy(child.gameObject);
            }

            if (mailProto.IsNull("OnGetMailListFinished mailProto"))
            {
                return;
            }

            if (mailProto.GetMailListResultData.IsNull("OnGetMailListFinished mailProto.GetMailListResultData"))
            {
                return;
            }

            if (mailProto.GetMailListResultData.MailItemList.IsNull("OnGetMailListFinished mailProto.GetMailListResultData.MailItemList"))
            {
                return;
            }

            var mailItemList = mailProto.GetMailListResultData.MailItemList;
            if (CurrentMailItemList == null)
            {
                CurrentMailItemList = new List<MailListItem>(mailItemList.Count);
            }

            CurrentMailItemList.Clear();

            var prefab = FileLoader.Load<GameObject>(MailListItemPrefabPath);
            int index = 0;
            // Walks the server list from last to first, so the last server mail becomes the first
            // row.
            for (int i = mailItemList.Count - 1; i >= 0; --i)
            {
                var itemObject = NGUITools.AddChild(MailGrid.gameObject, prefab);
                var mailItem = itemObject.GetComponent<MailListItem>();
                // A row without a MailListItem stays in the grid but is not tracked and does not
                // use up an index.
                if (mailItem == null)
                {
                    continue;
                }

                // Zero-padded names keep text order equal to insertion order, for example 0000,
                // 0001 and so on up to 9999.
                itemObject.name = (index++).ToString("0000");
                mailItem.ItemData = mailItemList[i];
                CurrentMailItemList.Add(mailItem);
            }

            MailGrid.repositionNow = true;
            UpdateCurrentMailCount(mailItemList.Count);

            // Plain assignment replaces any earlier handlers, so repeated replies do not stack
            // clicks, and the buttons do nothing until the first reply arrives.
            UIEventListener.Get(DeleteAllMessageButton).onClick = OnDeleteAllMessageButtonClick;
            UIEventListener.Get(AcceptAllCardButton).onClick = OnAcceptAllCardButtonClick;
            UIEventListener.Get(AcceptAllItemButton).onClick = OnAcceptAllItemButtonClick;
        }

        protected void OnDeleteAllMessageButtonClick(GameObject go)
        {
            // Nothing is sent to the server until the user confirms.
            UIDialogueWindow.DialogueEventDelegate confirmHandle = (dialogue) =>
            {
                dialogue.Close();

                ShowFullScreenLoading();
                SQLService.AcceptSingleTypeMail(MailSQLService.MailType.OnlyMessage, OnAcceptSingleTypeMailtFinished);
            };

            ShowUserConfirmDialog(DeleteAllMessageMailTipMessageId, confirmHandle);
        }

        /// <summary>
        /// Returns null when the dialog cannot be shown, and then no confirm handler is attached.
        /// Cancel and clicking the dialog itself only close it.
        /// </summary>
        protected UIDialogueWindow ShowUserConfirmDialog(int messageId, UIDialogueWindow.DialogueEventDelegate confirmDelegate)
        {
            var dlg = DialogueWindowTable.ShowDialogue(messageId);
            if (dlg == null)
            {
                return null;
            }

            dlg.AddEventClick(UIDialogueWindow.EventUsage.Confirm, confirmDelegate);
            dlg.AddEventClick(UIDialogueWindow.EventUsage.Cancel, (self) => { self.Close(); });
            dlg.AddEventClick(UIDialogueWindow.EventUsage.Self, (self) => { self.Close(); });

            return dlg;
        }

        /// <summary>
        /// Searches from the end, removes the first match from tracking and hides its object
        /// without destroying it; it returns null when no row has that id.
        /// </summary>
        private MailListItem DisableMail(long mailId)
        {
            for (int i = CurrentMailItemList.Count - 1; i >= 0; --i)
            {
                var mailItem = CurrentMailItemList[i];
                if (mailItem.ItemData.MailId == mailId)
                {
                    CurrentMailItemList.RemoveAt(i);
                    mailItem.gameObject.SetActive(false);
                    return mailItem;
                }
            }

            return null;
        }

        protected void OnAcceptAllCardButtonClick(GameObject go)
        {
            var ownCardCollection = Renmeto.UnityEngine.AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<OwnCardCollection>();
            // When the card warehouse is over its limit, a WareHouseNotEnoughHandler broadcast
            // with the Card option replaces the confirmation dialog.
            if (ownCardCollection.isCardsWarehouseOverLimit)
            {
                Renmeto.UnityEngine.Messenger.Broadcast<EventArgs>("WareHouseNotEnoughHandler", new WarehouseParameter { option = WarehouseParameter.Option.Card });
                return;
            }

            UIDialogueWindow.DialogueEventDelegate confirmHandle = (dialogue) =>
            {
                dialogue.Close();

                ShowFullScreenLoading();
                SQLService.AcceptSingleTypeMail(MailSQLService.MailType.GetCard, OnAcceptSingleTypeMailtFinished);
            };

            ShowUserConfirmDialog(AcceptAllCardTipMessageId, confirmHandle);
        }

        /// <summary>
        /// Shared by all three bulk actions.
        /// </summary>
        protected void OnAcceptSingleTypeMailtFinished(MailProto.AcceptSingleTypeMailResult result)
        {
            if (result.IsNull("OnAcceptAllCardFinished result"))
            {
                return;
            }

            if (result.AcceptMailIdList.IsNull("OnAcceptAllCardFinished result.AcceptMailIdList"))
            {
                return;
            }

            // update to data collection
            if (result.IncrementResourceList != null)
            {
                var dataCollection = Renmeto.UnityEngine.AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<PlayerCollection>();
                foreach (var item in result.IncrementResourceList)
                {
                    // The cast uses as, so an entry that is not an IPlayerResource reaches AddItem
                    // as null.
                    dataCollection.AddItem((object)item as IPlayerResource);
                }
            }

            // The count comes from the server instead of being worked out from the rows removed.
            UpdateCurrentMailCount(result.CurrentMailCount);

            foreach (var mailId in result.AcceptMailIdList)
            {
                DisableMail(mailId);
            }

            // Repositions without animation once, then OnMailGridRepositionFinished turns
            // smoothing back on and unsubscribes itself so it runs a single time.
            MailGrid.repositionNow = true;
            MailGrid.animateSmoothly = false;
            MailGrid.onReposition += OnMailGridRepositionFinished;
        }

        private void OnMailGridRepositionFinished()
        {
            MailGrid.onReposition -= OnMailGridRepositionFinished;
            MailGrid.animateSmoothly = true;
        }

        protected void OnAcceptAllItemButtonClick(GameObject go)
        {
            var ownItemCollection = Renmeto.UnityEngine.AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<OwnItemCollection>();
            // Same warehouse gate as the card action, using the item warehouse and the Props
            // option.
            if (ownItemCollection.isItemWarehouseOverLimit)
            {
                Renmeto.UnityEngine.Messenger.Broadcast<EventArgs>("WareHouseNotEnoughHandler", new WarehouseParameter { option = WarehouseParameter.Option.Props });
                return;
            }

            UIDialogueWindow.DialogueEventDelegate confirmHandle = (dialogue) =>
            {
                dialogue.Close();

                ShowFullScreenLoading();
                SQLService.AcceptSingleTypeMail(MailSQLService.MailType.GetItem, OnAcceptSingleTypeMailtFinished);
            };

            ShowUserConfirmDialog(AcceptAllItemTipMessageId, confirmHandle);
        }

        public void Back()
        {
            if (OnBack != null)
            {
                OnBack();
            }
            else
            {
                // With no OnBack set, the panel singleton is closed inside a screen transition.
                GameEvents.Transition(() => { Renmeto.UnityEngine.AMonoSingleton<MailPanel>.Quit(); }, null);
            }
        }

        public void UpdateCurrentMailCount(int currentMailCount)
        {
            MailCountLabel.text = string.Format(MailCountLabelFormat, currentMailCount, CurrentMailMaxCount);
        }

        public void ShowFullScreenLoading()
        {
            var param = new TransformParameter();
            param.showType = BetterWaitPanel.ShowType.AlphaBackground;

            Renmeto.UnityEngine.Messenger.Broadcast<EventArgs>("TransformHandler", param);
        }

        /// <summary>
        /// Unlike the bulk handler, this leaves the count label unchanged.
        /// </summary>
        public void DisableMailListItem(MailListItem item)
        {
            item.gameObject.SetActive(false);
            CurrentMailItemList.Remove(item);
            MailGrid.repositionNow = true;
        }

        /// <summary>
        /// Refreshes the top bar and unread badge on close so they reflect mail accepted in this
        /// panel.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            UpdatePlayerInfo();
            UpdateMailTrigger();
        }

        protected void UpdatePlayerInfo()
        {
            var transform = AMonoSingleton<Player>.Instance.TopBar;
            if (transform == null)
            {
                return;
            }

            // Does nothing unless the top bar exists and carries a VipExchangeDailog component.
            var script = transform.GetComponent<VipExchangeDailog>();
            if (script == null)
            {
                return;
            }

            script.UpdateTopBar();
        }

        protected void UpdateMailTrigger()
        {
            // Updates a single OpenMailTrigger found in the scene, or does nothing when none is
            // found.
            var script = GameObject.FindObjectOfType<OpenMailTrigger>();
            if (script == null)
            {
                return;
            }

            script.UpdateUnreadMailCount();
        }

        #region IGamePanel implementation

        /// <summary>
        /// The explicit IGamePanel members forward to the base panel and MonoBehaviour.
        /// </summary>
        void IGamePanel.Init()
        {
            this.Init();
        }

        UnityEngine.Coroutine IGamePanel.StartCoroutine(System.Collections.IEnumerator routine)
        {
            return base.StartCoroutine(routine);
        }

        UnityEngine.Coroutine IGamePanel.StartCoroutine(string methodName)
        {
            return base.StartCoroutine(methodName);
        }

        UnityEngine.Coroutine IGamePanel.StartCoroutine(string methodName, object parameter)
        {
            return base.StartCoroutine(methodName, parameter);
        }

        GameObject IGamePanel.gameObject
        {
            get { return base.gameObject; }
        }

        bool IGamePanel.IsInitialized
        {
            get { return base.IsInitialized; }
        }

        #endregion
    }
}
