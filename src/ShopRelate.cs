/*
 * Wraps one shop table row and exposes a commodity item, its card, a cost item and a cost amount.
 * Name and memo are read from the commodity item and are null when it is absent. Apply, called by
 * the base constructor, looks up the card for the commodity item's cardId through the card table.
 */
using UnityEngine;
using CardDefense;
using System;

[Obsolete("Invalid.")]
public class ShopRelate : BaseRelate<ShopTable.Item>
{
    public ShopRelate(ShopTable.Item parameter) : base(parameter) { }
    public ItemTable.Item CommodityItem { get; private set; }
    public CardTable.Item CommodityCard { get; private set; }
    /// <summary>
    /// Null when there is no commodity item. CommodityMemo follows the same rule.
    /// </summary>
    public string CommodityName { get { if (CommodityItem != null) { return CommodityItem.name; } else return null; } }
    public string CommodityMemo { get { if (CommodityItem != null) { return CommodityItem.itemMemo; } else return null; } }
    public ItemTable.Item CostItem { get; private set; }
    public int CostAmount { get; private set; }
    public bool HasCommodityItem { get { return CommodityItem != null; } }
    public bool HasCommodityCard { get { return CommodityCard != null; } }
    public override void Apply()
    {
        if (HasRelate)
        {
            CardTable cardTable = BaseEntities.Table<CardTable>();
            // A card is set only when a commodity item exists and its cardId is present in the
            // card table.
            if (CommodityItem != null && cardTable.Contains(CommodityItem.cardId))
                CommodityCard = cardTable.GetData(CommodityItem.cardId);
        }
    }
}
