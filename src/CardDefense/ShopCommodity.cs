/*
 * Extends ShopCommodityProto with a readable ToString, an empty PostMapping override, and a lookup
 * of its ShopTable row by CommodityId.
 */
using UnityEngine;
using Renmeto;
using LitJson;

namespace CardDefense
{
    public class ShopCommodity : ShopCommodityProto
    {
    
        public override string ToString()
        {
            return string.Format("[{0}: CommodityId={1}, RemainingCount={2}]",
                this.GetType().Name,
                CommodityId, 
                RemainingCount
                );
        }

        public override void PostMapping()
        {
        }

        // ShopTable.Item
        public ShopTable.Item GetShopItem()
        {
            // An id of zero or below returns null without querying ShopTable.
            if (CommodityId > 0)
            {
                return ShopTable.Instance.GetData(CommodityId);
            }
            return null;
        }

    } // end ShopCommodity
}
