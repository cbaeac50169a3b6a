/*
 * Connects the OpenIAB plugin's store events to the AbstractIABService callbacks, for the Google
 * store and the iOS store. Awake subscribes to the OpenIAB events. Initial maps each table
 * billingId to itself on every store and starts OpenIAB, and the billing-supported event then sets
 * IsInitialized so later operations pass their guard. A purchase goes from the store purchase
 * event, to a receipt saved in IABReceiptContainer, to the server's BuyGem through IABSQLService,
 * to OpenIAB.consumeProduct. A successful consume erases the receipt and runs the consume callback
 * installed last. Receipts that were never consumed can be listed with QueryReceipt and sent to
 * the server again with ReceiptExchangeItem.
 */
using System;
using System.Collections.Generic;
using OnePF;
using UnityEngine;

namespace CardDefense
{
    public class AndroidIOSIABService : AbstractIABService, IWaitProcessor
    {
        /// <summary>
        /// Server exception messageId checked by OnReceiptExchangeItemFinished; when it matches,
        /// the saved receipt is consumed rather than handed to the failure path.
        /// </summary>
        public const long DuplicatePurchaseMessageId = 6004;
        
        /// <summary>
        /// Installed by QueryInventory and run by the OpenIAB query events; only one pair is kept,
        /// so a second query made before the first answers replaces the first query's handlers.
        /// </summary>
        protected Action<Inventory> CurrentQuerySucceedCallback;
        protected Action<string> CurrentQueryFailedCallback;

        /// <summary>
        /// Backing field for IsError, whose setter also marks IsDone.
        /// </summary>
        protected bool mIsError;
        
        #region Properties

        /// <summary>
        /// Added lazily by Initial as a component on this GameObject; it carries BuyGem requests to
        /// the game server.
        /// </summary>
        protected IABSQLService SQLService { get; set; }
        
        /// <summary>
        /// Set only in OnBillingSupportedEvent; until it is true, ServiceExecuteCheckAndSet stops
        /// every operation except Initial.
        /// </summary>
        protected bool IsInitialized { get; set; }

        /// <summary>
        /// The purchase that the next consumeProduct call acts on, taken either from the store's
        /// purchase event or rebuilt from a saved receipt.
        /// </summary>
        protected Purchase CurrentPurchase { get; set; }
        /// <summary>
        /// Holds the server result from BuyGem until the consume success event hands it to the
        /// consume callback; it is null after a duplicate-purchase exchange.
        /// </summary>
        protected IABItemPurchaseResultProto CurrentPurchaseResult { get; set; }
        /// <summary>
        /// Reassigned by OnPurchaseSucceededEvent and by ReceiptExchangeItem, so the shared consume
        /// events report either to the purchase callbacks or to the receipt-exchange callbacks.
        /// </summary>
        protected Action<IABItemPurchaseResultProto> CurrentConsumeSucceedCallback { get; set; }
        protected Action<string> CurrentConsumeFaildCallback { get; set; }
	
        /// <summary>
        /// Stores receipts for purchases not yet consumed, in PlayerPrefs, so they outlive the
        /// session.
        /// </summary>
        protected IABReceiptContainer ReceiptContainer { get; set; }

        #endregion
	
        #region MonoBehaviour

        /// <summary>
        /// Each subscription made here is matched by an unsubscription in OnDestroy; a handler left
        /// attached to these OpenIABEventManager events would still point at this destroyed
        /// component.
        /// </summary>
        protected void Awake()
        {
            BetterWaitPanel.AddProcessor(this);
            ReceiptContainer = new IABReceiptContainer();
            OpenIABEventManager.billingSupportedEvent += OnBillingSupportedEvent;
            OpenIABEventManager.billingNotSupportedEvent += OnBillingNotSupportedEvent;
            OpenIABEventManager.queryInventorySucceededEvent += OnQueryInventorySucceededEvent;
            OpenIABEventManager.queryInventoryFailedEvent += OnQueryInventoryFailedEvent;
            OpenIABEventManager.purchaseSucceededEvent += OnPurchaseSucceededEvent;
            OpenIABEventManager.purchaseFailedEvent += OnPurchaseFailedEvent;
            OpenIABEventManager.consumePurchaseSucceededEvent += OnConsumePurchaseSucceededEvent;
            OpenIABEventManager.consumePurchaseFailedEvent += OnConsumePurchaseFailedEvent;
        }

        protected void OnDestroy()
        {
            BetterWaitPanel.RemoveProcessor(this);
            OpenIABEventManager.billingSupportedEvent -= OnBillingSupportedEvent;
            OpenIABEventManager.billingNotSupportedEvent -= OnBillingNotSupportedEvent;
            OpenIABEventManager.queryInventorySucceededEvent -= OnQueryInventorySucceededEvent;
            OpenIABEventManager.queryInventoryFailedEvent -= OnQueryInventoryFailedEvent;
            OpenIABEventManager.purchaseSucceededEvent -= OnPurchaseSucceededEvent;
            OpenIABEventManager.purchaseFailedEvent -= OnPurchaseFailedEvent;
            OpenIABEventManager.consumePurchaseSucceededEvent -= OnConsumePurchaseSucceededEvent;
            OpenIABEventManager.consumePurchaseFailedEvent -= OnConsumePurchaseFailedEvent;
            // Unbinds the store service after every handler has been detached.
            OpenIAB.unbindService();
        }

        #endregion
	
        /// <summary>
        /// Shared guard. When the service is not initialized it returns what Utils.ErrorLog
        /// returns, and callers treat that as a stop. Otherwise it clears IsDone and IsError so a
        /// new operation starts out pending. Clearing IsError does not touch IsDone.
        /// </summary>
        protected virtual bool ServiceExecuteCheckAndSet()
        {		
            if (!IsInitialized)
            {
                return Utils.ErrorLog("Service not initial");
            }
		
            IsDone = false;
            IsError = false;
		
            return true;
        }
	
        #region AbstractIABService overrides
	
        /// <summary>
        /// When the service is already initialized, this goes through the billing-supported path to
        /// fire OnInitialSucceedCallback at once and does not call OpenIAB.init again.
        /// </summary>
        public override void Initial()
        {		
            if (SQLService == null)
            {
                SQLService = gameObject.AddComponent<IABSQLService>();
            }

            if (IsInitialized)
            {
                OnBillingSupportedEvent();
                return;
            }
            
            // 设置OpenIAB参数
            Options options = new Options();
            // The store's own check is skipped; the serialized purchase is sent to the server in
            // BuyGem instead.
            options.checkInventory = false;
            options.verifyMode = OptionsVerifyMode.VERIFY_SKIP;
            options.availableStoreNames = new [] { OpenIAB_Android.STORE_GOOGLE, OpenIAB_iOS.STORE };
            options.storeSearchStrategy = SearchStrategy.INSTALLER_THEN_BEST_FIT;               
	
            // 将游戏内的商品ID映射成各平台上的商品ID，之后买商品时只需要使用游戏内的商品ID即可
            List<IABItemsTable.Item> itemList = DataTable<IABItemsTable, IABItemsTable.Item>.Instance.GetValueList();
            foreach (IABItemsTable.Item item in itemList)
            {
                foreach (var storeNames in options.availableStoreNames)
                {
                    // The game sku and the store sku are the same billingId, mapped once for each
                    // store in availableStoreNames.
                    OpenIAB.mapSku(item.billingId, storeNames, item.billingId);
                }
            }
            // The result comes back later through billingSupportedEvent or
            // billingNotSupportedEvent.
            OpenIAB.init(options);
        }
	
        /// <summary>
        /// Installs the query callbacks, then asks the store about every billingId in
        /// IABItemsTable.
        /// </summary>
        public override void QueryInventory()
        {
            if (!ServiceExecuteCheckAndSet())
            {
                return;
            }
		
            // Runs from OnQueryInventorySucceededEvent. It looks up the table item for each
            // available SkuDetails and builds one IABItemData for each index.
            CurrentQuerySucceedCallback = (inventory) => {
                IsDone = true;
                List<SkuDetails> skuDetails = inventory.GetAllAvailableSkus();
                List<IABItemsTable.Item> items = new List<IABItemsTable.Item>(skuDetails.Count);
                foreach (SkuDetails details in skuDetails)
                {
                    items.Add(DataTable<IABItemsTable, IABItemsTable.Item>.Instance.GetItem(details.Sku));
                }
                // Orders the table items by id before they are paired with skuDetails by index
                // below.
                items.Sort((x, y) => x.id.CompareTo(y.id));
                List<IABItemData> retData = new List<IABItemData>(skuDetails.Count);
                for (int i = 0; i < skuDetails.Count; i++)
                {
                    IABItemData newData = new IABItemData
                    {
                        Sku = items[i].billingId, 
                        DataObject = skuDetails[i]
                    };
                    retData.Add(newData);
                }
		
                if (OnQueryInventorySucceedCallback != null)
                {
                    OnQueryInventorySucceedCallback(retData);
                }
            };
            // A query failure is reported as ErrorCode.Unknown with the store's message; setting
            // IsError also sets IsDone.
            CurrentQueryFailedCallback = (error) => {
                IsError = true;
                if (OnQueryInventoryFailedCallback != null)
                {
                    OnQueryInventoryFailedCallback(ErrorCode.Unknown, error);
                }
            };
            List<IABItemsTable.Item> itemList = DataTable<IABItemsTable, IABItemsTable.Item>.Instance.GetValueList();
            string[] skus = new string[itemList.Count];
            for (int i = 0; i < itemList.Count; i++)
            {
                skus[i] = itemList[i].billingId;
            }
            OpenIAB.queryInventory(skus);
        }
	
        /// <summary>
        /// A sku that still has a saved, unconsumed receipt is refused without contacting the
        /// store. The message "&lt;sku&gt; already owned." contains "owned", so
        /// OnPurchaseFailedEvent maps it to ErrorCode.PurchaseAlreadyOwned.
        /// </summary>
        public override void PurchaseItem(IABItemData itemData)
        {
            if (!ServiceExecuteCheckAndSet())
            {
                return;
            }

            if (ReceiptContainer.HaveAReceipt(itemData.Sku))
            {
                OnPurchaseFailedEvent(-1, itemData.Sku + " already owned.");
                return;
            }
      
            // The outcome arrives through purchaseSucceededEvent or purchaseFailedEvent.
            OpenIAB.purchaseProduct(itemData.Sku, string.Empty);
        }

        /// <summary>
        /// Finishes synchronously from the local receipt container, with no store or server call;
        /// each receipt it returns fills only Sku.
        /// </summary>
        public override void QueryReceipt()
        {
            if (!ServiceExecuteCheckAndSet())
            {
                return;
            }

            string[] skus = ReceiptContainer.GetReceiptSkus();
            IsDone = true;
            List<IABItemReceipt> retData = new List<IABItemReceipt>(skus.Length);
            foreach (string sku in skus)
            {
                IABItemReceipt newReceipt = new IABItemReceipt{Sku = sku};
                retData.Add(newReceipt);
            }
            if (OnQueryReceiptSucceedCallback != null)
            {
                OnQueryReceiptSucceedCallback(retData);
            }
        }

        /// <summary>
        /// Rebuilds a Purchase from the saved serialized receipt and sends it to BuyGem again. The
        /// reply goes to OnReceiptExchangeItemFinished, which also accepts the duplicate-purchase
        /// reply.
        /// </summary>
        public override void ReceiptExchangeItem(IABItemReceipt receipt)
        {
            if (!ServiceExecuteCheckAndSet())
            {
                return;
            }
            
            CurrentPurchase = new Purchase(ReceiptContainer.GetAReceipt(receipt.Sku));
            Debug.Log("ReceiptExchangeItem CurrentPurchase = " + CurrentPurchase);
			
            // These handlers send the later consume outcome to the receipt-exchange callbacks, not
            // the purchase ones.
            CurrentConsumeSucceedCallback = (result) => {
                IsDone = true;
                if (OnReceiptExchangeSucceedCallback != null)
                {
                    OnReceiptExchangeSucceedCallback(result);
                }
            };
            CurrentConsumeFaildCallback = (error) => {
                IsError = true;
                if (OnReceiptExchangeFailedCallback != null)
                {
                    OnReceiptExchangeFailedCallback(ErrorCode.Unknown, error);
                }
            };
            SQLService.BuyGem(ConvertPurchaseToPurchaseProto(CurrentPurchase), OnReceiptExchangeItemFinished);
        }

        /// <summary>
        /// Together with IsError, this is the progress state exposed through IWaitProcessor.
        /// </summary>
        public virtual bool IsDone { get; protected set; }

        public virtual bool IsError
        {
            get
            {
                return mIsError;
            }

            // Setting true also sets IsDone, so an error counts as finished; setting false leaves
            // IsDone unchanged.
            protected set
            {
                mIsError = value;
                if (value)
                {
                    IsDone = true;;
                }
            }
        }
	
        #endregion
	
        #region OpenIAB Event Callbacks
	
        /// <summary>
        /// Also called directly by Initial when the service is already initialized.
        /// </summary>
        private void OnBillingSupportedEvent()
        {
            Debug.Log("enter OnBillingSupportedEvent");
            IsDone = true;
			IsInitialized = true;
            if (OnInitialSucceedCallback != null)
            {
                OnInitialSucceedCallback();
            }
        }
	
        /// <summary>
        /// IsInitialized stays false, so every later operation is refused by the guard.
        /// </summary>
        private void OnBillingNotSupportedEvent(string error)
        {
            Debug.Log("enter OnBillingNotSupportedEvent = " + error);
            IsError = true;
            if (OnInitialFailedCallback != null)
            {
                OnInitialFailedCallback(ErrorCode.Unknown, error);
            }
        }
	
        /// <summary>
        /// Does nothing unless QueryInventory has installed a callback.
        /// </summary>
        private void OnQueryInventorySucceededEvent(Inventory inventory)
        {
            Debug.Log("enter OnQueryInventorySucceededEvent = " + inventory);
            if (CurrentQuerySucceedCallback != null)
            {
                CurrentQuerySucceedCallback(inventory);
            }
        }
	
        private void OnQueryInventoryFailedEvent(string error)
        {
            Debug.Log("enter OnQueryInventoryFailedEvent = " + error);
            if (CurrentQueryFailedCallback != null)
            {
                CurrentQueryFailedCallback(error);
            }
        }
		
        /// <summary>
        /// The receipt is saved before the server call, so if BuyGem or the consume fails, the
        /// purchase remains available to ReceiptExchangeItem.
        /// </summary>
        private void OnPurchaseSucceededEvent(Purchase purchase)
        {
            Debug.Log("enter OnPurchaseSucceededEvent = " + purchase);
            CurrentPurchase = purchase;
			// Buy gem server needs receipt as a verified proof
            ReceiptContainer.SaveAReceipt(purchase.Sku, purchase.Serialize());

            CurrentConsumeSucceedCallback = (result) => {
                IsDone = true;
                if (OnPurchaseItemSucceedCallback != null)
                {
                    OnPurchaseItemSucceedCallback(result);
                }
            };
            // After a store purchase, a failed consume is reported as a purchase failure with code
            // -1.
            CurrentConsumeFaildCallback = (error) => {
                OnPurchaseFailedEvent(-1, error);
            };
            SQLService.BuyGem(ConvertPurchaseToPurchaseProto(purchase), OnBuyGemFinished);
        }
	
        /// <summary>
        /// When the server returns no result, the flow goes down the consume-failure path and the
        /// receipt stays saved. Otherwise the store consume starts. The exception proto is not
        /// examined here.
        /// </summary>
        private void OnBuyGemFinished(ExceptionWithMessageIdProto exceptionMessageId, IABItemPurchaseResultProto purchaseResult)
        {
            CurrentPurchaseResult = purchaseResult;

            if (purchaseResult == null)
            {
                OnConsumePurchaseFailedEvent("purchaseResult = null, buy gem from game server failed");
                return;
            }
            
			// clear the receipt after buy gem succeeded or duplicated purchase detected
            OpenIAB.consumeProduct(CurrentPurchase);
        }

        /// <summary>
        /// A duplicate-purchase reply consumes with a null result, so
        /// OnReceiptExchangeSucceedCallback later receives null. Any other reply falls through to
        /// OnBuyGemFinished.
        /// </summary>
        private void OnReceiptExchangeItemFinished(ExceptionWithMessageIdProto exceptionMessageId, IABItemPurchaseResultProto purchaseResult)
        {
            if (exceptionMessageId != null && exceptionMessageId.messageId == DuplicatePurchaseMessageId)
            {
                CurrentPurchaseResult = null;
                // clear the receipt after buy gem succeeded or duplicated purchase detected
                OpenIAB.consumeProduct(CurrentPurchase);
                return;
            }
            
            OnBuyGemFinished(exceptionMessageId, purchaseResult);
        }

        /// <summary>
        /// Fills in the platform, USD as the currency, and the table's usdMoney, or 0 when the sku
        /// is not in the table. It then copies every public instance property of Purchase into the
        /// public field of the same name on the proto by reflection.
        /// </summary>
        private IABItemPurchaseProto ConvertPurchaseToPurchaseProto(Purchase purchase)
        {
            IABItemsTable.Item item = DataTable<IABItemsTable, IABItemsTable.Item>.Instance.GetItem(purchase.Sku);
            IABItemPurchaseProto purchaseProto = new IABItemPurchaseProto
            {
                PlatformType = MainThridPartyPlatformEnum.Current.ToString(),
                Currency = Currency.USD.ToString(),
                CurrencyValue = item != null ? item.usdMoney : 0
            };
            var purchaseProperties = purchase.GetType().GetProperties(
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
            foreach (var propInfo in purchaseProperties)
            {
                var fieldInfo = purchaseProto.GetType().GetField(propInfo.Name);
                fieldInfo.SetValue(purchaseProto, propInfo.GetValue(purchase, null));
            }
            return purchaseProto;
        }
	
        /// <summary>
        /// Maps the message to an ErrorCode. Lowercased text containing "cancel" gives
        /// UserCancelPurchase, otherwise text containing "owned" gives PurchaseAlreadyOwned, and
        /// anything else, or a null or empty message, gives Unknown. For example, "User Canceled"
        /// becomes "user canceled" and maps to UserCancelPurchase.
        /// </summary>
        private void OnPurchaseFailedEvent(int errorCode, string error)
        {
            Debug.Log(string.Format("OnPurchaseFailedEvent({0}) = {1}", errorCode, error));
            IsError = true;
            ErrorCode errorCodeEnum = ErrorCode.Unknown;
            if (!string.IsNullOrEmpty(error))
            {
                string lowercaseError = error.ToLower();
                if (lowercaseError.Contains("cancel"))
                {
                    errorCodeEnum = ErrorCode.UserCancelPurchase;
                }
                else if (lowercaseError.Contains("owned"))
                {
                    errorCodeEnum = ErrorCode.PurchaseAlreadyOwned;
                }
            }
            if (OnPurchaseItemFailedCallback != null)
            {
                OnPurchaseItemFailedCallback(errorCodeEnum, error);
            }         
        }
	
        /// <summary>
        /// The receipt is erased only after the store confirms the consume. Then whichever consume
        /// callback was installed last receives CurrentPurchaseResult.
        /// </summary>
        private void OnConsumePurchaseSucceededEvent(Purchase purchase)
        {
            Debug.Log("OnConsumePurchaseSucceededEvent = " + purchase);
            ReceiptContainer.EraseAReceipt(purchase.Sku);
            if (CurrentConsumeSucceedCallback != null)
            {
                CurrentConsumeSucceedCallback(CurrentPurchaseResult);
            }
        }
	
        /// <summary>
        /// A failed consume leaves the receipt saved.
        /// </summary>
        private void OnConsumePurchaseFailedEvent(string error)
        {
            Debug.Log("OnConsumePurchaseFailedEvent = " + error);
            if (CurrentConsumeFaildCallback != null)
            {
                CurrentConsumeFaildCallback(error);
            }
        }
	
        #endregion
    }


    /// <summary>
    /// Sku holds the game billingId; DataObject holds the store's SkuDetails when QueryInventory
    /// builds the item.
    /// </summary>
    public class IABItemData
    {
        public string Sku;
        public object DataObject;
    }

    /// <summary>
    /// Receipts built by QueryReceipt set only Sku.
    /// </summary>
    public class IABItemReceipt
    {
        public string Sku;
        public object DataObject;
    }
}
