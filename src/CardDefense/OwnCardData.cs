/*
 * Extends the protocol card record with a non-serialized CardTable.Item clone that carries the
 * card's table data and per-card state. Setters such as CurrentLv, CurrentExp and
 * CurrentLimitBreakLevel write both the record field and the clone so the two stay in step.
 * BindCardItemToSelf copies from the clone to the record, and BindSelfToCardItem copies the other
 * way and then runs CardLevelUp on the clone. After mapping or deserialization a clone is attached
 * from the table by CardId. Equipment links are stored as ids of other cards in OwnCardCollection,
 * and the Equip methods keep the weapon id and the clone's attached equipment consistent, so a
 * weapon belongs to only one character at a time.
 */
using System;
using System.Collections.Generic;
using AlbeRex.Extensions;
using UnityEngine;

namespace CardDefense
{
    public class OwnCardData : OwnCardProto, ICard, IComparable<OwnCardData>
    {
		/// <summary>
		/// Excluded from serialization and rebuilt by AfterDeserialization from CardId.
		/// </summary>
		[NonSerialized]
        public CardTable.Item CardItem;

		public OwnCardData() : base()
		{
		}

        public override object GetResource()
        {
            // Returns the card item, which callers cast to their own resource interfaces.
            return CardItem;
        }

        public int CompareTo(OwnCardData other)
        {
            // Orders by level, then by experience, ascending. For example, Lv 3 / Exp 10 comes
            // before Lv 3 / Exp 40, which comes before Lv 4 / Exp 0. A null other throws
            // NullReferenceException.
            if (this.Lv == other.Lv)
            {
                return this.Exp.CompareTo(other.Exp);
            }
            return this.Lv.CompareTo(other.Lv);
        }

        public int CurrentLimitBreakLevel
        {
            set
            {
                if (CardItem != null)
                {
                    CardItem.LimitBreakLevel = value;
                }
                this.LimitBreakLevel = value;
            }
            get
            {
                return this.LimitBreakLevel;
            }
        }

        public bool IsLimitBreakMaterial(ItemType t)
        {
            // Without a card item, this and the two queries below answer false.
            if (CardItem != null)
            {
                return CardItem.IsLimitBreakMaterial(t);
            }
            return false;
        }

        public bool IsMaxLimitBreak()
        {
            if (CardItem != null)
            {
                return CardItem.IsMaxLimitBreak;
            }
            return false;
        }

        public bool HasEvolu()
        {
            if (CardItem != null)
            {
                return CardItem.HasEvolu();
            }
            return false;
        }

        public AlchemyTable.Item[] EvoluArr()
        {
            // Returns an empty array rather than null when there is no card item.
            return CardItem == null ? new AlchemyTable.Item[0] : CardItem.EvoluArr;
        }

        public void RequestSmallIconResources()
        {
            if (CardItem != null)
            {
                // Requests the card's own small icon and its default weapon's icon from the icons
                // folder, and each soldier's icon through GameConfigDefined.IconDir. Empty file
                // names are skipped.
                if (!string.IsNullOrEmpty(CardItem.smallFile))
                {
                    FileLoader.CheckAndRequest("Textures/Icons/" + CardItem.smallFile, LoadType.FromCache);
                }

                CardTable.Item defaultWeaponItem = CardItem.GetDefaultWeaponCardItem();
                if (defaultWeaponItem != null && !string.IsNullOrEmpty(defaultWeaponItem.smallFile))
                {
                    FileLoader.CheckAndRequest("Textures/Icons/" + defaultWeaponItem.smallFile, LoadType.FromCache);
                }

                CardTable.Item[] items = CardItem.soldiers;
                if (items != null)
                {
                    for (int pos = 0; pos < items.Length; pos++)
                    {
                        if (!string.IsNullOrEmpty(items[pos].smallFile))
                        {
                            FileLoader.CheckAndRequest(GameConfigDefined.IconDir + items[pos].smallFile, LoadType.FromCache);
                        }
                    }
                }
            }
        }

        public void RequestLargeIconResources()
        {
            if (CardItem != null)
            {
                // Requests artwork for the card and its default weapon; empty file names are
                // skipped.
                if (!string.IsNullOrEmpty(CardItem.cardFile))
                {
					FileLoader.CheckAndRequest("Textures/Artworks/" + CardItem.cardFile, LoadType.FromCache);
                }

                CardTable.Item defaultWeaponItem = CardItem.GetDefaultWeaponCardItem();
                if (defaultWeaponItem != null && !string.IsNullOrEmpty(defaultWeaponItem.cardFile))
                {
					FileLoader.CheckAndRequest("Textures/Artworks/" + defaultWeaponItem.cardFile, LoadType.FromCache);
                }
            }
        }

        public void RequestVoiceResources()
        {
            // Requests nothing when there is no card item or its voice name is empty.
            if (CardItem != null && !string.IsNullOrEmpty(CardItem.voice))
            {
                FileLoader.CheckAndRequest("Audios/voices/" + CardItem.voice, LoadType.FromCache);
            }
        }

        public void RequestBattleModuleResources()
        {
            if (CardItem != null)
            {
                CardItem.Load(0);
            }
        }

        public int CurrentExp 
        {
            set
            {
                // The record field is always written, and the clone only when present.
                this.Exp = value;
                if (CardItem != null)
                {
                    CardItem.exp = value;
                }
            }
            get
            {
                return this.Exp;
            }
        }

        public int CurrentLv 
        {
            set
            {
                // The record field is always written, and the clone only when present.
                this.Lv = value;
                if (CardItem != null)
                {
                    CardItem.lv = value;
                }
            }
            get
            {
                return this.Lv;
            }
        }

        public int MaxLv {
            get
            {
                // This and the type getters below return 0 when there is no card item.
                return CardItem != null ? CardItem.lvMax : 0;
            }
        }

        public bool IsEquip
        {
            get
            {
                return CardItem != null && CardItem.cardType == (int)ItemType.Equip;
            }
        }

        public bool IsCharacter
        {
            get
            {
                return CardItem != null && CardItem.cardType == (int)ItemType.Character;
            }
        }

        public int CardType {
            get
            {
                return CardItem != null ? CardItem.cardType : 0;
            }
        }

        public int ClassType {
            get
            {
                return CardItem != null ? CardItem.classType : 0;
            }
        }

        public int SubType {
            get
            {
                return CardItem != null ? CardItem.subType : 0;
            }
        }

        public CardTable.Item AttachNewCardItem()
        {
            // Replaces any existing clone with a fresh one from the table. An unknown CardId
            // returns null and leaves CardItem unchanged.
            CardTable.Item cardItem = DataTable<CardTable, CardTable.Item>.Instance.GetData(this.CardId);
            if (cardItem != null)
            {
                CardItem = cardItem.Clone<CardTable.Item>();
                CardItem.IfCharacterThenPrepareEquip();
                return CardItem;
            }
            return null;
        }

        public void BindCardItemToSelf()
        {
            if (CardItem != null)
            {
                this.CardId = CardItem.id;
                this.Lv = CardItem.lv;
                // Goes through the property setter, which also writes the same value back to the
                // clone.
                this.CurrentLimitBreakLevel = CardItem.LimitBreakLevel;
                this.Exp = CardItem.exp;
                this.TotalExp = CardItem.expTotals;
                this.Locked = CardItem.lockUp;
            }
        }

        public void BindSelfToCardItem()
        {
            if (CardItem != null)
            {
                ItemType rt = CardItem.GetCardType();
                // Only character and equip cards take the record's values; other card types keep
                // their table values and skip the level-up step.
                if (rt == ItemType.Character || rt == ItemType.Equip)
                {
                    CardItem.id = this.CardId;
                    CardItem.lv = this.Lv;
                    CardItem.LimitBreakLevel = this.CurrentLimitBreakLevel;
                    CardItem.exp = this.Exp;
                    CardItem.expTotals = this.TotalExp;
                    CardItem.lockUp = this.Locked;

                    Singleton<CardLevelUp>.Instance.LevelUp(CardItem);
                }
            }
        }

        public void Reset()
        {
            // Only the record is cleared, apart from the limit break, which goes through the
            // setter and so also resets the clone. Level starts at 1, and the clone's other fields
            // stay as they were.
            CardId = 0;
            Lv = 1;
            CurrentLimitBreakLevel = 0;
            Exp = 0;
            TotalExp = 0;
            Locked = false;
        }

        public bool IsEquipped {
            get
            {
                return this.Equipped != null;
            }
        }

        /// <summary>
        /// 此卡是否有被裝備 or 此配戴裝備之卡牌。
        /// </summary>
        /// <value>The equipped.</value>
        public OwnCardData Equipped
        {
            // The card type is read from the table by CardId, not from the clone. For an equip
            // card, this returns the card whose equipment ids include this Id. For a character, it
            // returns the card whose Id is one of this card's equipment ids. A card without a
            // positive CardId and Id logs an error and returns null.
            get
            {
                if (CardId > 0 && Id > 0) // 此卡存在
                {
                    CardTable.Item card = DataTable<CardTable, CardTable.Item>.Instance.GetData(CardId);
                    if (card != null)
                    {
                        OwnCardCollection collection = DataCollectionFactory.GetCollection<OwnCardCollection>();
                        if (card.cardType == (int)ItemType.Equip)
                        {
                            return collection.Find(oc => {
                                return oc.Equip1RefId == Id || oc.Equip2RefId == Id || oc.Equip3RefId == Id || oc.Equip4RefId == Id || oc.Equip5RefId == Id;
                            });
                        }
                        else if (card.cardType == (int)ItemType.Character)
                        {
                            return collection.Find(oc => {
                                return oc.Id == Equip1RefId || oc.Id == Equip2RefId || oc.Id == Equip3RefId || oc.Id == Equip4RefId || oc.Id == Equip5RefId;
                            });
                        }
                    }
                }
                else
                {
                    Debug.LogError(string.Format("{0}::Equipped - unexpect error.", ToString()));
                }
                return null;
            }
        }

        /// <summary>
        /// 以裝備本身。
        /// </summary>
        public bool Equip(CharacterEquip equip, OwnCardData ownCardEquip)
        {
            // A non-null equip card needs a positive CardId and a table entry of the equip type,
            // otherwise false is returned. It is added to the collection first, and Add simply
            // returns false if it is already there.
            if (ownCardEquip != null)
            {
                if (ownCardEquip.CardId <= 0)
                {
                    Debug.LogError(string.Format("{0}::Equip - unexpect error.", ToString()));
                    return false;
                }

                if (!DataTable<CardTable, CardTable.Item>.IsAwake)
                {
                    DataTable<CardTable, CardTable.Item>.Init();
                }

                CardTable.Item item = DataTable<CardTable, CardTable.Item>.Instance.GetData(ownCardEquip.CardId);
                if (item != null && item.cardType == (int)ItemType.Equip)
                {
                    OwnCardCollection collection = DataCollectionFactory.GetCollection<OwnCardCollection>();
                    collection.Add(ownCardEquip);
                 
                    switch (equip)
                    {
                    case CharacterEquip.Weapon:
                        {
							// Any other card already pointing its weapon slot at this equipment is
							// unequipped first, so the weapon ends up on one character only. This
							// card is skipped because its slot is overwritten just below.
							List<OwnCardData> refOwner = collection.FindAll(o => { return o.Equip1RefId == ownCardEquip.Id; });
                            if (refOwner != null)
                            {
                                for (int pos=0;pos<refOwner.Count;pos++)
                                {
									OwnCardData owner = refOwner[pos];
									if (owner != null && owner != this)
									{
										owner.Equip(CharacterEquip.Weapon, null);
									}
                                }
                            }

                            Equip1RefId = ownCardEquip.Id;
                            // CardItem 關聯。
                            if (CardItem != null)
                            {
                                CardItem.AttachEquip(ownCardEquip.CardItem, CharacterEquip.Weapon);
                            }

                            return true;
                        }
                   default:
                        {
                            Debug.LogError(string.Format("{0}::Equip - can't define '{1}'.", ToString(), equip));
                            break;
                        }
                    } 
                    // Slots other than the weapon are not handled and return false.
                    return false;
                }
            }
            else
            {
                // A null equip card clears the slot: the weapon id is reset to 0 and the weapon is
                // detached from the clone.
                switch (equip)
                {
                case CharacterEquip.Weapon:
                    {
                        Equip1RefId = 0;
                        // CardItem 關聯。
                        if (CardItem != null)
                        {
                            CardItem.DetachEquip(CharacterEquip.Weapon);
                        }
                        return true;
                    }
                default:
                    {
                        Debug.LogError(string.Format("{0}::Equip - can't define '{1}'.", ToString(), equip));
                        break;
                    }
                } 
            }
            return false;
        }

        /// <summary>
        /// 以卡除牌方式回應, 取得裝備本身的卡片座位置。
        /// </summary>
        /// <returns>The equip.</returns>
        /// <param name="equip">Equip.</param>
        public OwnCardData Equip(CharacterEquip equip)
        {
            OwnCardCollection collection = DataCollectionFactory.GetCollection<OwnCardCollection>();
            switch (equip)
            {
            case CharacterEquip.Weapon:
                {
                    // An id of 0 means no weapon and returns null without searching; an id with no
                    // matching owned card also yields null.
                    if (Equip1RefId > 0)
                    {
                        return collection.Find(oc => {
                            return oc.Id == Equip1RefId;
                        });
                    }
                    break;
                }
            default:
                {
                    Debug.LogError(string.Format("{0}::Equip - can't define '{1}'.", ToString(), equip));
                    break;
                }
            } 
            return null;
        }

        public override void PostMapping()
        {
            // Mapping and deserialization follow the same path, so both attach a clone.
            AfterDeserialization();
        }

        public override void AfterDeserialization ()
        {
            // An existing clone is kept, so repeated calls do not discard its state. If the table
            // lacks CardId, no clone is attached and the bind step does nothing.
            if (this.CardId > 0 && this.CardItem == null)
            {
                this.AttachNewCardItem();
                this.BindSelfToCardItem();
            }
        }

    }
}
