/*
 * Wraps one alchemy table row and, while being constructed, turns the row's main, output and up to
 * three material ids into item and card records. The base constructor calls Apply, so BeforeItem,
 * AfterItem, their cards and the material list are all filled before this constructor body
 * returns. MixUniqId caches the row's three material id codes in slot order. Apply walks those
 * slots to pair each id with its amount. ConformMaterialAmount then checks a held amount against
 * one material's required amount.
 */
using UnityEngine;
using System.Collections.Generic;
using CardDefense;
using System;

public class AlchemyRelate : BaseRelate<AlchemyTable.Item>
{
    public AlchemyRelate(AlchemyTable.Item parameter) : base(parameter) { }
    /// <summary>
    /// Public fields filled by Apply. Each stays null when its id is zero or less, or when the
    /// lookup finds nothing.
    /// </summary>
    public ItemTable.Item AfterItem;
    public CardTable.Item AfterCard;
    public ItemTable.Item BeforeItem;
    public CardTable.Item BeforeCard;
    public class Material
    {
        public int Amount;
        public ItemTable.Item MaterialItem;
        public CardTable.Item MaterialCard;
    }
    public const int MAX_MATERIALS = 3;
    /// <summary>
    /// Built on first read of MixUniqId. It stays null while Relate is null.
    /// </summary>
    protected int[] _MixUniqId;

    /// <summary>
    /// Field initializers run before the base constructor, so this list already exists when the
    /// base constructor calls Apply.
    /// </summary>
    protected List<Material> _MaterialList = new List<Material>();
    public List<Material> MaterialList { get { return _MaterialList; } }
    public int[] MixUniqId
    {
        get
        {
            if (Relate != null && _MixUniqId == null)
            {
                // Slot order matters: Apply treats index i as slot i + 1 when it picks the amount.
                _MixUniqId = new int[] { Relate.mixobj1Idcode, Relate.mixobj2Idcode, Relate.mixobj3Idcode };
            }
            return _MixUniqId;
        }
    }
    public int Price { get { return Relate.price; } }
    /// <summary>
    /// Apply appends to _MaterialList without clearing it, so each extra call adds duplicate
    /// materials.
    /// </summary>
    public override void Apply()
    {
        if (HasRelate)
        {
            CardTable cardTable = BaseEntities.Table<CardTable>();
            ItemTable itemTable = BaseEntities.Table<ItemTable>();
            // Ids of zero or less are skipped, and the Before fields stay null.
            if (Relate.maincardId > 0)
            {
                BeforeItem = itemTable.GetData(Relate.maincardId);
                // A card is set only when the item's cardId exists in the card table.
                if (BeforeItem != null && cardTable.Contains(BeforeItem.cardId))
                    BeforeCard = cardTable.GetData(BeforeItem.cardId);
            }
            if (Relate.outcardId > 0)
            {
                AfterItem = itemTable.GetData(Relate.outcardId);
                if (AfterItem != null && cardTable.Contains(AfterItem.cardId))
                    AfterCard = cardTable.GetData(AfterItem.cardId);
            }
            if (MixUniqId != null)
                for (int i = 0; i < MixUniqId.Length; i++)
                {
                    // The Material is created before the id check, so empty slots simply drop it.
                    // For example, ids {5, 0, 7} give at most two materials.
                    Material m = new Material();
                    int idcode = MixUniqId[i];
                    if (idcode <= 0) continue;
                    switch (i + 1)
                    {
                        // idcode was read from this same slot, so the comparison holds and the
                        // slot's own number becomes the amount.
                        case 1: { if (Relate.mixobj1Idcode == idcode) m.Amount = Relate.mixobj1Number; } break;
                        case 2: { if (Relate.mixobj2Idcode == idcode) m.Amount = Relate.mixobj2Number; } break;
                        case 3: { if (Relate.mixobj3Idcode == idcode) m.Amount = Relate.mixobj3Number; } break;
                    }

                    m.MaterialItem = itemTable.GetData(idcode);
                    if (m.MaterialItem != null && cardTable.Contains(m.MaterialItem.cardId))
                        m.MaterialCard = cardTable.GetData(m.MaterialItem.cardId);

                    // MaterialCard is only set when MaterialItem is non-null, so a material is
                    // kept only when its item was found.
                    if (m.MaterialItem != null || m.MaterialCard != null)
                        _MaterialList.Add(m);
                }
        }
    }
    /// <summary>
    /// get if count is conform
    /// </summary>
    /// <returns>true - if count is conform</returns>
    public bool ConformMaterialAmount(ItemTable.Item data, int compareAmount)
    {
        if (data != null)
        {
            // Matches with == against the stored item record. If data is null or not a material,
            // the method returns false. Example: a material needing 3 gives true for compareAmount
            // 3 and false for 2.
            Material mData = _MaterialList.Find(delegate(Material __materialData) { return __materialData.MaterialItem == data; });
            if (mData != null)
            {
                return compareAmount >= mData.Amount;
            }
        }
        return false;
    }
}
