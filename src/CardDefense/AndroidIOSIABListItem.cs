/*
 * Shows one in-app-purchase product as a clickable icon and runs its purchase. Assigning ItemData
 * looks the SKU up in the item table and loads that row's icon from the internet. A click shows
 * the loading overlay, subscribes this item's handlers to the service and asks the service to buy.
 * Whichever result comes back unsubscribes both handlers and reports through PanelDeposit.
 */
using UnityEngine;

namespace CardDefense {
    public class AndroidIOSIABListItem : MonoBehaviour {
        public UITexture ItemTexture;

        private IABItemData mItemData;

        void Start() {
            // The click handler is attached to the texture's own GameObject, so ItemTexture must
            // be assigned before Start runs.
            UIEventListener.Get(ItemTexture.gameObject).onClick = OnItemClick;
        }

        private void SetItemTexture(string itemId) {
            if (ItemTexture == null) {
                return;
            }
            IABItemsTable.Item item = DataTable<IABItemsTable, IABItemsTable.Item>.Instance.GetItem(itemId);
            if (item == null) {
                return;
            }

            string path = "textures/" + item.icon;
            // Example: an icon value of "gem.png" gives the path "textures/gem.png".
            ItemTexture.AsyncLoad(path, LoadType.FromInternet);
        }

        public IABItemData ItemData {
            get { return mItemData; }
            set {
                mItemData = value;
                SetItemTexture(value.Sku);
            }
        }

        public AbstractIABService IABService {
            get; set;
        }

        private void OnItemClick(GameObject go) {
            if (IABService == null) {
                return;
            }

            PanelDeposit.Instance.ShowFullScreenLoading();
            // The panel gives every list item the same service, so handlers are bound only at
            // click time; other items do not react to this purchase's result.
            SetServiceCallback(true);
            IABService.PurchaseItem(ItemData);
        }


        /// <summary>
        /// Unbinding first means a later purchase from this item starts with exactly one pair of
        /// handlers.
        /// </summary>
        private void OnPurchaseItemSucceed(IABItemPurchaseResultProto result) {
            SetServiceCallback(false);

            PanelDeposit.Instance.ShowPurchaseResult(result, null);

        }

        private void OnPurchaseItemFailed(AbstractIABService.ErrorCode errorCode, string error) {
            SetServiceCallback(false);

            // A user cancel ends with no dialog. An already-owned product and every other code get
            // different dialogs, and only the latter shows the service's error text.
            if (errorCode == AbstractIABService.ErrorCode.UserCancelPurchase) {
                return;
            } else if (errorCode == AbstractIABService.ErrorCode.PurchaseAlreadyOwned) {
                PanelDeposit.Instance.ShowDialog(null, EnumDepositDialog.deposit_purchase_failed_consume_failed, null);
            } else {
                PanelDeposit.Instance.ShowDialog(error, EnumDepositDialog.deposit_purchase_fatal_error, null);
            }
        }

        private void SetServiceCallback(bool isBind) {
            if (isBind) {
                IABService.OnPurchaseItemSucceedCallback += OnPurchaseItemSucceed;
                IABService.OnPurchaseItemFailedCallback += OnPurchaseItemFailed;
            } else {
                IABService.OnPurchaseItemSucceedCallback -= OnPurchaseItemSucceed;
                IABService.OnPurchaseItemFailedCallback -= OnPurchaseItemFailed;
            }
        }
    }
}
