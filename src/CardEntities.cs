/*
 * Builds lookup caches from the data tables once, in the singleton constructor. These are an
 * item-to-card map, evolution recipes grouped by main id, a manufacture recipe list and starting
 * leaders grouped by guild. Each recipe and leader is wrapped in a relate object whose constructor
 * resolves its linked records. The query methods read only these caches; the static ones reach
 * them through Instance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Renmeto;
using CardDefense;

public class CardEntities : ASingleton<CardEntities>
{
    private List<AlchemyRelate> _ManufactureList = new List<AlchemyRelate>();
    private Dictionary<int, List< AlchemyRelate>> _EvolutionDic = new Dictionary<int, List<AlchemyRelate>>();
    /// <summary>
    /// Keyed by item record, with one card per item. Only items whose cardId exists in the card
    /// table are added.
    /// </summary>
    private Dictionary<ItemTable.Item, CardTable.Item> _ItemRelCardDic = new Dictionary<ItemTable.Item, CardTable.Item>();
    public Dictionary<int, List<BeginLeaderRelate>> BeginLeaderDic { get; private set; }

    public List<AlchemyRelate> ManufactureList { get { return _ManufactureList; } }
    public Dictionary<int, List<AlchemyRelate>> EvolutionDic { get { return _EvolutionDic; } }
    public Dictionary<ItemTable.Item, CardTable.Item> ItemRelCardDic { get { return _ItemRelCardDic; } }
    public CardEntities() : base()
    {
        // Each init step reads the tables directly, so the shown steps do not depend on one
        // another's results.
        _InitItemRelateCard();
        _InitEvolution();
        _InitManufacture();
        _InitBeginLeadingRole();
        _InitShopping();
    }

    private void _InitItemRelateCard()
    {
        // The ToArray snapshot takes a fixed copy of the item table's values before the loop
        // starts.
        foreach (ItemTable.Item item in BaseEntities.Table<ItemTable>().Values.Cast<ItemTable.Item>().ToArray())
        {
            if (BaseEntities.Table<CardTable>().Contains(item.cardId))
            {
                CardTable.Item card = BaseEntities.Table<CardTable>().GetData(item.cardId);
                // A repeated item key is overwritten by the later card rather than throwing.
                if (_ItemRelCardDic.ContainsKey(item))
                {
                    _ItemRelCardDic[item] = card;
                }
                else _ItemRelCardDic.Add(item, card);
            }
        }
    }
    private void _InitEvolution()
    {
        List<AlchemyTable.Item> evolutionlist = BaseEntities.Table<AlchemyTable>().FindAllByFeaturesType(AlchemyTable.FeaturesType.Evolution);
        if (evolutionlist != null)
            for (int i = 0; i < evolutionlist.Count; i++)
            {
                AlchemyTable.Item item = evolutionlist[i];
                AlchemyRelate mix = new AlchemyRelate(item);
                // Grouped by maincardId, which AlchemyRelate resolves as an item id. Example: two
                // evolution rows with maincardId 12 give a two-entry list under key 12.
                if (!_EvolutionDic.ContainsKey(item.maincardId))
                {
                    _EvolutionDic.Add(item.maincardId, new List<AlchemyRelate>());
                }
                // Replaces a null list value so the Add below cannot fail.
                if (_EvolutionDic[item.maincardId] == null) _EvolutionDic[item.maincardId] = new List<AlchemyRelate>();
                _EvolutionDic[item.maincardId].Add(mix);
            }
    }
    private void _InitManufacture()
    {
        // A null result from FindAllByFeaturesType leaves the list empty.
        List<AlchemyTable.Item> manufacturelist = BaseEntities.Table<AlchemyTable>().FindAllByFeaturesType(AlchemyTable.FeaturesType.Manufacture);
        if (manufacturelist != null)
            for (int i = 0; i < manufacturelist.Count; i++)
            {
                AlchemyTable.Item item = manufacturelist[i];
                AlchemyRelate mix = new AlchemyRelate(item);
                _ManufactureList.Add(mix);
            }
    }
    private void _InitBeginLeadingRole()
    {
        BeginLeaderDic = new Dictionary<int, List<BeginLeaderRelate>>();
        foreach (SelectLeadRoleTable.Item item in BaseEntities.Table<SelectLeadRoleTable>().Values.Cast<SelectLeadRoleTable.Item>().ToArray())
        {
            BeginLeaderRelate leader = new BeginLeaderRelate(item);
            // Leaders are grouped by Guild, the row's color value. Each guild key is created with
            // its first leader.
            if (BeginLeaderDic.ContainsKey(leader.Guild))
            {
                if (!BeginLeaderDic[leader.Guild].Contains(leader))
                    BeginLeaderDic[leader.Guild].Add(leader);
            }
            else BeginLeaderDic.Add(leader.Guild, new List<BeginLeaderRelate>() { leader });
        }
    }
    private void _InitShopping()
    {
    }

    #region easy access
    /// <summary>
    /// Try get card by item. cardData is null for not get card.
    /// </summary>
    /// <param name="itemId">item id</param>
    /// <returns>true - card found</returns>
    public bool TryGetCardByItem(int itemId, out CardTable.Item cardData)
    {
        cardData = null;
        // Ids of zero or less return false without a lookup. cardData is always null when the
        // method returns false.
        if (itemId > 0)
        {
            ItemTable.Item item = BaseEntities.Table<ItemTable>().GetData(itemId);
            if (item != null && _ItemRelCardDic.ContainsKey(item))
            {
                cardData = _ItemRelCardDic[item];
                return true;
            }                
        }
        return false;
    }
    #endregion

    #region Alchemy
    /// <summary>
    /// Returns the cached list itself, so changes made by a caller alter the cache. Returns null
    /// when the id has no evolution.
    /// </summary>
    public List<AlchemyRelate> GetEvoluAlchemyList(int BeforeItemId)
    {
        if (_EvolutionDic.ContainsKey(BeforeItemId))
            return _EvolutionDic[BeforeItemId];
        return null;
    }
    /// <summary>
    /// check has any alchemy
    /// </summary>
    /// <param name="BeforeItemId"></param>
    /// <returns>true - has alchemy</returns>
    public static bool HasEvolu(int BeforeItemId)
    {
        return Instance._EvolutionDic.ContainsKey(BeforeItemId);
    }
    /// <summary>
    /// True means no evolution exists for this item id. This overload never returns null.
    /// </summary>
    public static bool? EvoluHasMax(int BeforeItemId)
    {
        return !(HasEvolu(BeforeItemId));
    }
    public static bool? EvoluHasMax(ItemTable.Item beforeItemData)
    {
        if (beforeItemData != null)
        {
            // Uses the item record's id as the evolution key.
            return !(Instance._EvolutionDic.ContainsKey(beforeItemData.id));
        }
        return null;
    }
    public static bool? EvoluHasMax(CardTable.Item beforeCardData)
    {
        if (beforeCardData != null)
        {
            // Converts the card to an item with FindByCardId. A null item falls through to the
            // null result of the item overload.
            return EvoluHasMax(ItemTable.FindByCardId(beforeCardData.id));
        }
        return null;
    }
    #endregion
}
