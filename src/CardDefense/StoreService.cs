/*
 * Sends shop requests to the "store" endpoint: listing current commodities, buying one, selling
 * owned cards and buying a warehouse. Replies are read from the missing-data list; the listing
 * maps each ShopCommodityProto row to a ShopCommodity, while buying and selling pass the rows
 * through FilterPlayerResources to get IPlayerResource values. BuyCommodity and Sell return null
 * without sending on invalid input, while the listing and warehouse calls send on every call.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine.Assertions;
using AlbeRex;
using System.Linq;

namespace CardDefense
{
    public class StoreService : AService
    {

        public StoreService()
        {
        }

        // 取得目前傭兵商店貨物
        public NetworkFrame GetAllNewestCommodity(Action<List<ShopCommodity>> resultCallBack)
        {
            var request = NewRequestModel();
            request.Command = "refresh.shop";

            return Send("store", request, (response) => {
                List<ShopCommodity> result = null;
                if (response != null)
                {
                    var missingData = response.GetMissingDataList();
                    UnityEngine.Debug.Log(string.Format("StoreService::GetAllNewestCommodity - result: {0}, datas:{1}", response.CurrentResult, missingData.Count));
                    // A successful reply with no rows leaves result null, the same as a failure,
                    // so the callback gets null for both.
                    if (response.CurrentResult == ClientResponseProto.Result.SUCCESS && missingData.Count > 0)
                    {
                        // Capacity is preset to the row count, the most rows that can be added.
                        result = new List<ShopCommodity>(missingData.Count);
                        for (int i = 0, len = missingData.Count; i < len; ++i)
                        {
                            var data = missingData[i];
                            // Rows of any other type are logged as errors and skipped, so 5 rows
                            // with 1 unknown give a list of 4.
                            if (data is ShopCommodityProto)
                            {
                                result.Add(data.MappingGet<ShopCommodity>());
                            }
                            else
                            {
                                UnityEngine.Debug.LogError(string.Format("{0}::GetAllNewestCommodity - row {1} unknow {2}.", this, i, data));
                            }
                        }
                    }
                }
                if (resultCallBack != null)
                {
                    resultCallBack.Invoke(result);
                }
            });
        }

        //購買商店貨物傳shopId
        public NetworkFrame BuyCommodity(int shopId, Action<IPlayerResource[]> resultCallback)
        {
            // shopId must be positive; otherwise nothing is sent and null is returned.
            if (shopId > 0)
            {
                var request = NewRequestModel();
                request.Command = "buy.commodity";
                request.Parameters["shopId"] = shopId.ToString();

                return Send("store", request, (response) => {
                    IPlayerResource[] result = null;
                    if (response != null)
                    {
                        var missingData = response.GetMissingDataList();
                        if (response.CurrentResult == ClientResponseProto.Result.SUCCESS && missingData.Count > 0)
                        {
                            result = FilterPlayerResources(missingData);
                        }
                    }
                    // Logs false when there was no reply, and 0 rows when result is null.
                    UnityEngine.Debug.Log(string.Format("StoreService::BuyCommodity - result: {0}, datas:({1})", response != null && response.CurrentResult == ClientResponseProto.Result.SUCCESS, result != null? result.Length : 0));
                    if (resultCallback != null)
                    {
                        resultCallback.Invoke(result);
                    }
                });
            }
            return null;
        }

        //出售OwnCardId kh10000材料ownCardId寫掉，傳數字string id + ","
        public NetworkFrame Sell(long[] arrOwnCardId, Action<bool, IPlayerResource[]> resultCallback)
        {
            // An empty array sends nothing and returns null.
            if (arrOwnCardId.Length > 0)
            {
                var request = NewRequestModel();
                request.Command = "sell";
                request.Parameters["sell.materials"] = StringUtils.StringJoin(arrOwnCardId);

                return Send("store", request, (response) => {
                    IPlayerResource[] resultRes = null;
                    bool result = false;
                    if (response != null)
                    {
                        var missingData = response.GetMissingDataList();
                        result = response.CurrentResult == ClientResponseProto.Result.SUCCESS;
                        // FilterPlayerResources runs whatever the result, so the resource array is
                        // not tied to the success flag.
                        resultRes = FilterPlayerResources(missingData);
                    }
                    UnityEngine.Debug.Log(string.Format("StoreService::Sell - result: {0}, datas:({1})", result, resultRes != null? resultRes.Length : 0));
                    if (resultCallback != null)
                    {
                        resultCallback.Invoke(result, resultRes);
                    }
                });
            }
            return null;
        }

        //購買倉庫
        public NetworkFrame BuyWarehouse(Warehouse w, Action<bool> resultCallback)
        {
            var request = NewRequestModel();
            request.Command = "buy.warehouse";
            // The value's ToString text is sent lowercased; for an enum member that is its name in
            // lower case.
            request.Parameters["type"] = w.ToString().ToLower();

            return Send("store", request, (response) => {
                bool result = false;
                if (response != null)
                {
                    // False when there is no reply or the result is anything other than SUCCESS.
                    result = response.CurrentResult == ClientResponseProto.Result.SUCCESS;
                }
                UnityEngine.Debug.Log(string.Format("StoreService::BuyWarehouse - result: {0}", result));
                if (resultCallback != null)
                {
                    resultCallback.Invoke(result);
                }
            });
        }
    }
}
