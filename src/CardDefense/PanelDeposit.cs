/*
 * Deposit store panel. On init it checks the inspector fields, loads the platform IAB prefab path
 * chosen by IABPanelFactory and attaches it as a child, adds IABMainPanelSQLService, and requests
 * the player's IAB info to fill the monthly-payment day labels. It also offers public helpers to
 * show purchase results and dialogs, broadcast a full-screen loading request, hook the repair
 * button, and go back.
 */
using System;
using System.Collections.Generic;
using Renmeto.UnityEngine;
using UnityEngine;

namespace CardDefense
{
    [Prefab("Game/Store/PanelDeposit")]
    public class PanelDeposit : BaseGamePanel<PanelDeposit>, IGamePanel
    {
        /// <summary>
        /// The names are compared as strings with the server's PaymentType, so they must match the
        /// server's spelling exactly.
        /// </summary>
        public enum MonthlyPayment
        {
            None,
            Silver,
            Golden,
            Platinum
        }
        /// <summary>
        /// Dialogue ids for DialogueWindowTable; ShowDialog falls back to ServiceErrorMessageId for
        /// any id that is zero or below.
        /// </summary>
        public const int ServiceErrorMessageId = 6001;
        public const int NoReceiptFoundMessageId = 6002;
        public const int NoItemButBuySuccessMessageId = 6005;
        public const int AlreadyOwnedItemMessageId = 6006;

        public GameObject RepairPurchaseButton;
        public UILabel PlatinumMonthlyPaymentDaysLabel;
        public UILabel GoldenMonthlyPaymentDaysLabel;
        public UILabel SilverMonthlyPaymentDaysLabel;
        
        #region Properties

        public EventDelegate.Callback OnBack { get; set; }

        private string CurrentIABPrefabPath { get; set; }

        private GameObject CurrentPanelObj { get; set; }

        private IABMainPanelSQLService SQLService { get; set; }
        
        #endregion
        
        protected override void RealInit()
        {
            InitialPanel();
        }

        /// <summary>
        /// Stops at the first failed check and returns its result; RealInit ignores the return
        /// value.
        /// </summary>
        private bool InitialPanel()
        {
            if (Utils.CheckPublicFieldsHaveNull(this))
            {
                return Utils.ErrorLog("EditorVarsCheck failed");
            }            
            
            CurrentIABPrefabPath = new IABPanelFactory().CreatePanel();
            if (Utils.CheckResourcesNotExist(CurrentIABPrefabPath))
            {
                return Utils.ErrorLog("ResourceCheck failed");
            }
            var prefab = FileLoader.Load<GameObject>(CurrentIABPrefabPath);

            CurrentPanelObj = NGUITools.AddChild(gameObject, prefab);

            // The SQL component is added only once, even if the panel is initialized again.
            if (SQLService == null)
            {
                SQLService = NGUITools.AddMissingComponent<IABMainPanelSQLService>(gameObject);
            }
                        
            InitialPlayerInfo();
			            
            return true;
        }

        protected void InitialPlayerInfo()
        {
            SQLService.GetPlayerIABInfo(OnGetPlayerIABInfoFinished);
        }

        /// <summary>
        /// A null result leaves all labels unchanged. Each label is updated only when a payment of
        /// its type exists.
        /// </summary>
        protected void OnGetPlayerIABInfoFinished(IABPlayerInfoProto result)
        {            
            if (result == null)
            {
                return;
            }
            SetMonthlyPaymentDaysLabel(PlatinumMonthlyPaymentDaysLabel, 
                GetMonthlyPayment(result, MonthlyPayment.Platinum));
            SetMonthlyPaymentDaysLabel(GoldenMonthlyPaymentDaysLabel, 
                GetMonthlyPayment(result, MonthlyPayment.Golden));
            SetMonthlyPaymentDaysLabel(SilverMonthlyPaymentDaysLabel, 
                GetMonthlyPayment(result, MonthlyPayment.Silver));
        }

        /// <summary>
        /// Returns the first entry whose PaymentType equals the enum name (Golden matches
        /// "Golden"), or null when the list is null or nothing matches.
        /// </summary>
        public IABPlayerInfoProto.MonthlyPayment GetMonthlyPayment(IABPlayerInfoProto result, MonthlyPayment paymentType)
        {
            if (result.MonthlyPaymentList == null)
            {
                return null;
            }
            foreach (var payment in result.MonthlyPaymentList)
            {
                if (payment.PaymentType.Equals(paymentType.ToString()))
                {
                    return payment;
                }
            }
            return null;
        }
        
        protected void SetMonthlyPaymentDaysLabel(UILabel label, IABPlayerInfoProto.MonthlyPayment payment)
        {
            if (payment == null)
            {
                return;
            }
            label.text = payment.PaymentDays.ToString();
        }

        /// <summary>
        /// An OnBack delegate, when set, replaces the default transition that quits this panel.
        /// </summary>
        public void Back()
        {
            if (OnBack != null)
            {
                OnBack();
            }
            else
            {
                GameEvents.Transition(() => PanelDeposit.Quit(), null);
            }
        }
        
        public void ShowFullScreenLoading()
        {
            TransformParameter para = new TransformParameter { showType = BetterWaitPanel.ShowType.AlphaBackground };
            Renmeto.UnityEngine.Messenger.Broadcast<EventArgs>("TransformHandler", para);
        }

        public void SetRepairPurchaseButtonClickCallback(UIEventListener.VoidDelegate callback)
        {
            UIEventListener.Get(RepairPurchaseButton).onClick = callback;
        }

        /// <summary>
        /// A null result only runs the callback. Otherwise the player info labels are refreshed
        /// from CurrentPlayerInfo, and then either the resources are credited or a dialog is shown.
        /// </summary>
        public void ShowPurchaseResult(IABItemPurchaseResultProto result, EventDelegate.Callback callback)
        {
            if (result == null)
            {
                if (callback != null)
                {
                    callback();
                }
                return;
            }

            if (result.CurrentPlayerInfo != null)
            {
                OnGetPlayerIABInfoFinished(result.CurrentPlayerInfo as IABPlayerInfoProto);
            }

            // Each resource is added to PlayerCollection and the reward panel is preloaded with
            // the callback. Without resources, the sku's memo is shown in a
            // NoItemButBuySuccessMessageId dialog.
            if (result.IncrementResourceList != null)
            {
                PlayerCollection playerCollection = DataCollectionFactory.Instance.GetDataCollection<PlayerCollection>();
                foreach (DataProto resource in result.IncrementResourceList)
                {
                    playerCollection.AddItem(resource as IPlayerResource);
                }
                PanelVReward.Instance.PreLoad(result.IncrementResourceList, PanelVReward.Instance, callback);
            }
            else
            {
                string memo = DataTable<IABItemsTable, IABItemsTable.Item>.Instance.GetItem(result.Sku).memo;
                ShowDialog(memo, NoItemButBuySuccessMessageId, callback);
            }
        }
        
        /// <summary>
        /// Confirm, Cancel and a click on the dialog itself all close it and run dialogCallback. If
        /// the table has no dialogue for the id, the method returns and the callback never runs.
        /// </summary>
        public void ShowDialog(string content, int messageId = ServiceErrorMessageId, EventDelegate.Callback dialogCallback = null)
        {
            if (messageId <= 0)
            {
                messageId = ServiceErrorMessageId;
            }
			
            UIDialogueWindow dialogue = DialogueWindowTable.ShowDialogue(messageId);
            if (dialogue == null)
            {
                return;
            }
			
            UIDialogueWindow.DialogueEventDelegate dialogueCallback = delegate(UIDialogueWindow uiDialogue) {
                                                                          uiDialogue.Close();
                                                                          if (dialogCallback != null)
                                                                          {
                                                                              dialogCallback();
                                                                          }
                                                                      };
            dialogue.AddEventClick(UIDialogueWindow.EventUsage.Confirm, dialogueCallback);
            dialogue.AddEventClick(UIDialogueWindow.EventUsage.Cancel, dialogueCallback);
            dialogue.AddEventClick(UIDialogueWindow.EventUsage.Self, dialogueCallback);
            dialogue.ReplaceSymbolOfMessageText(content);
        }

        #region IGamePanel Members

        /// <summary>
        /// The explicit IGamePanel members forward to the base panel's own methods and properties.
        /// </summary>
        void IGamePanel.Init()
        {
            Init();
        }

        Coroutine IGamePanel.StartCoroutine(System.Collections.IEnumerator routine)
        {
            return StartCoroutine(routine);
        }

        Coroutine IGamePanel.StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName);
        }

        Coroutine IGamePanel.StartCoroutine(string methodName, object parameter)
        {
            return StartCoroutine(methodName, parameter);
        }

        UnityEngine.GameObject IGamePanel.gameObject
        {
            get
            {
                return base.gameObject;
            }
        }
        bool IGamePanel.IsInitialized
        {
            get
            {
                return IsInitialized;
            }
        }
		
        #endregion
    }
}
