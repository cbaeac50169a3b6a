/*
 * Drives the in-app store screen. It finds the purchase service on the same GameObject, subscribes
 * to its results and starts it behind the loading overlay. A successful start takes over the
 * deposit panel's repair button and queries the product list, which is rebuilt as one list item
 * per product. The repair button queries past receipts and redeems them one at a time. Each
 * receipt is removed from CurrentIABItemReceiptList before it is sent, and the next exchange is
 * handed to PanelDeposit as the callback for each result or error dialog.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace CardDefense {
    public class AndroidIOSIABPanel : MonoBehaviour {
        private const string IABListItemPrefabPath = "Game/Store/AndroidIOSIAB/AndroidIOSIABListItem";

        public UIGrid IABListItemGrid;


        private AbstractIABService                  IABService {
            get; set;
        }

        private List<AndroidIOSIABListItem>         CurrentIABListItems {
            get; set;
        }

        private List<IABItemReceipt>                CurrentIABItemReceiptList {
            get; set;
        }

        protected void Start() {
            InitialPanel();   
        }

        /// <summary>
        /// InitialPanel checks that these prefab paths exist before anything is subscribed or
        /// started.
        /// </summary>
        private static string[] resourcePaths = { IABListItemPrefabPath,
        };

        private bool InitialPanel() {
            if (Utils.CheckPublicFieldsHaveNull(this)) {
                return Utils.ErrorLog("EditorVarsCheck failed");
            }

            if (Utils.CheckResourcesNotExist(resourcePaths)) {
                return Utils.ErrorLog("ResourceCheck failed");
            }

            if (IABService == null) {
                // A service that is already set is kept. Otherwise it must be a component on this
                // panel's GameObject, because the subscriptions below dereference it.
                IABService = gameObject.GetComponent<AbstractIABService>();
            }
            

            IABService.OnInitialSucceedCallback      += OnInitialSucceed;
            IABService.OnInitialFailedCallback       += ShowServiceError;
            IABService.OnQueryInventorySucceedCallback      += OnQueryInventorySucceed;
            IABService.OnQueryInventoryFailedCallback        += ShowServiceError;
            IABService.OnQueryReceiptSucceedCallback         += OnQueryReceiptSucceed;
            IABService.OnQueryReceiptFailedCallback          += ShowServiceError;
            IABService.OnReceiptExchangeSucceedCallback      += OnReceiptExchangeSucceed;
            IABService.OnReceiptExchangeFailedCallback       += OnReceiptExchangeFailed;

            PanelDeposit.Instance.ShowFullScreenLoading();
            IABService.Initial();   // 開始執行後加流程!

            return true;
        }

        // 初始化成功
        private void OnInitialSucceed() {
            // 接管Repair按鈕功能
            PanelDeposit.Instance.SetRepairPurchaseButtonClickCallback(OnRepairButtonClick);

            // 向商店查詢我的道具
            IABService.QueryInventory();
        }

        // 查詢遊戲商店成功
        private void OnQueryInventorySucceed(List<IABItemData> iabItemDataList) {
            // 清空上一次的道具列表項
            var child = IABListItemGrid.GetChildList();
            // Old rows are removed before the new list is built, so a repeated query does not
            // duplicate products.
            foreach (var go in child) {
                UnityEngine.Object.Destroy(go.gameObject);
            }

            int itemIndex = 0;
            // 建構新的道具列表
            var prefab = FileLoader.Load<GameObject>(IABListItemPrefabPath);
            for (int i = 0; i < iabItemDataList.Count; ++i) {
                GameObject item = NGUITools.AddChild(IABListItemGrid.gameObject, prefab);
                AndroidIOSIABListItem iABListItemUI = item.GetComponent<AndroidIOSIABListItem>();
                if (iABListItemUI == null) {
                    continue;
                }
                // itemIndex counts only prefabs that carry the list item component, so names stay
                // consecutive zero-padded numbers such as "0000", "0001", "0002".
                item.name = (itemIndex++).ToString("0000");
                iABListItemUI.ItemData = iabItemDataList[i];
                // Rows reuse the panel's service instance, so purchases started from a row report
                // through the same service this panel subscribes to.
                iABListItemUI.IABService = IABService;
            }
            IABListItemGrid.repositionNow = true;
        }

        // 查詢遊戲商店 => 庫存成功
        private void OnQueryReceiptSucceed(List<IABItemReceipt> iabReceiptList) {
            // The list is kept so DoNextReceiptExchange can consume it; an empty list only shows
            // the no-history dialog.
            CurrentIABItemReceiptList = iabReceiptList;

            // 確認序號後，兌奬
            if (iabReceiptList.Count == 0) {
                PanelDeposit.Instance.ShowDialog(null, EnumDepositDialog.deposit_repair_purchase_no_history, null);
            }else
            {
                DoNextReceiptExchange();
            }
        }

        /// <summary>
        /// 進行下一筆道具兌換行為。(會使用第一筆後移除，若為空時會跳過)
        /// </summary>
        private void DoNextReceiptExchange() {
            if (CurrentIABItemReceiptList.Count == 0) {
                return;
            }
            PanelDeposit.Instance.ShowFullScreenLoading();
            // Index 0 is removed before the call, so a failed exchange is not retried. Example:
            // three receipts leave the list at 2, 1 and then 0, and the fourth call returns at
            // once.
            IABItemReceipt iabReceipt = CurrentIABItemReceiptList[0];
            CurrentIABItemReceiptList.RemoveAt(0);
            IABService.ReceiptExchangeItem(iabReceipt);
        }

        // 遊戲商店 => 道具兌現 成功
        private void OnReceiptExchangeSucceed(IABItemPurchaseResultProto result) {
            PanelDeposit.Instance.ShowPurchaseResult(result, DoNextReceiptExchange);
        }

        // 遊戲商店 => 道具兌現 失敗
        private void OnReceiptExchangeFailed(AbstractIABService.ErrorCode errorCode, string error) {
            // Failures show a generic dialog with the service text but still pass
            // DoNextReceiptExchange, so one bad receipt does not stop the rest.
            PanelDeposit.Instance.ShowDialog(error, EnumDepositDialog.Unknow, DoNextReceiptExchange);
        }

        // 遊戲商店錯誤 => 顯示對話盒
        private void ShowServiceError(AbstractIABService.ErrorCode errorCode, string error) {
            // Initial, inventory and receipt query failures share this handler, and no follow-up
            // callback is given.
            PanelDeposit.Instance.ShowDialog(error, EnumDepositDialog.deposit_purchase_fatal_error, null);
        }

        // 取得遊戲商店庫存 => 修復購買記錄
        private void OnRepairButtonClick(GameObject gameObj) {
            PanelDeposit.Instance.ShowFullScreenLoading();
            IABService.QueryReceipt();
        }
    }
}
