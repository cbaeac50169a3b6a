/*
 * Holds the shop's commodity list. Load fetches nothing, so the list is filled only by
 * AttachNewestFromNet, which replaces it with StoreService's newest commodities. Merge only defers
 * to the base implementation.
 */
using AlbeRex;
using LitJson;
using System;
using Renmeto;
using UnityEngine;

namespace CardDefense
{
    public class ShopCommodityCollection : ABaseDataCollection<ShopCommodity>,ILoadRecord
    {
        public ShopCommodityCollection() {
        }

        public NetworkFrame Load()
        {
            // No load.
            return null;
         }

        void Awake()
        {
        }

        public override ShopCommodity Merge(ShopCommodity data)
        {
            return base.Merge(data);
        }

        public NetworkFrame AttachNewestFromNet(Action<bool> resultCallback)
         {
             var service = this.GetService<StoreService>();
            return service.GetAllNewestCommodity(list=> {
                // ResetAll is called before any null check, so a null response also goes to it.
                // The callback then reports success as whether the list was non-null.
                ResetAll(list);
                if(resultCallback != null) {
                    var success = list != null;
                    resultCallback(success);
                }
            });
         }
        
        public override void PrintInfo() {
            Debug.Log(string.Format("{0}::PrintInfo", this));
            // Logs one line per commodity with its list index, using ShopCommodity.ToString.
            for(var i = 0; i < dataList.Count; i += 1) {
                var data = dataList[i];
                Debug.Log(string.Format("  {0}=>{1}", i, data));
            }
        }

    }
}
