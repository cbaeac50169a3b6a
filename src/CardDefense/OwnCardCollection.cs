/*
 * Keeps the player's owned cards, pairing each OwnCardData with its own CardTable.Item clone so
 * per-card level, experience and equipment are written to the clone rather than to the table's
 * shared entry. Load rebuilds the list from OwnCardService and re-attaches each character's
 * weapon. Add and AddByCardItem make sure a card item is present and reject a card that shares a
 * card-item reference or an Id with one already held. Other members preload card assets, derive
 * warehouse capacity from the player's expansion, and project the cards to their card items.
 */
using System;
using System.Collections.Generic;
using Renmeto.UnityEngine;
using UnityEngine;

namespace CardDefense
{
	public class OwnCardCollection : ABaseDataCollection<OwnCardData>, ILoadRecord
	{
		public OwnCardCollection() : base()
		{
		}

        public NetworkFrame Load()
        {
            OwnCardService service = this.GetService<OwnCardService>();
            // Requires a current player, since its Id is read before the request is sent.
            return service.GetAll(this.CurrentPlayerData.Id, ( list ) => {
                ResetAll(list);

                if (list != null)
                {
                    // Weapons are re-attached only after ResetAll, so the Equip1RefId lookup in
                    // Equip sees the freshly loaded cards. Characters with no card item fail
                    // IsCharacter and are skipped.
                    for (int pos = 0; pos < list.Count; pos++)
                    {
                        OwnCardData cd = list[pos];
                        if (cd.IsCharacter)
                        {
							OwnCardData weapon = cd.Equip(CharacterEquip.Weapon);
							if (weapon != null)
							{
								cd.CardItem.AttachEquip(weapon.CardItem, CharacterEquip.Weapon);
							}
                        }
                    }
                }
            });
        }

        // 先強制 requesting card resource
        public void RequestAllCardResource(ResourceType[] resourceTypes, ItemType[] types)
        {
            // Null arrays or an empty type list request nothing. A card matching a type listed
            // twice is requested twice, and each requested resource kind is fetched once per
            // matching card.
            if (resourceTypes != null && types != null && types.Length > 0)
            {
                int result = 0;
                for (int pos=0;pos<types.Length;pos++)
                {
                    for (int pos2=0;pos2<dataList.Count;pos2++)
                    {
                        if (dataList[pos2] != null && dataList[pos2].CardType == (int)types[pos])
                        {
                            foreach (ResourceType rt in resourceTypes)
                            {
                                switch (rt)
                                {
                                case ResourceType.BattleModule:
                                    dataList[pos2].RequestBattleModuleResources();
                                    break;
                                case ResourceType.LargeIcon:
                                    dataList[pos2].RequestLargeIconResources();
                                    break;
                                case ResourceType.SmallIcon:
                                    dataList[pos2].RequestSmallIconResources();
                                    break;
                                case ResourceType.Voice:
                                    dataList[pos2].RequestVoiceResources();
                                    break;
                                }
                            }
                            result++;
                        }
                    }
                }
            }
        }

        public void RequestAllCardResource()
        {
            // Requests all four resource kinds for every non-null card.
            for (int i=0;i<dataList.Count;i++)
            {
                if (dataList[i] != null)
                {
                    dataList[i].RequestSmallIconResources();
                    dataList[i].RequestBattleModuleResources();
                    dataList[i].RequestLargeIconResources();
                    dataList[i].RequestVoiceResources();
                }
            }
        }

		public bool isCardsWarehouseOverLimit {
			get {
				// True when the count reaches capacity, not only when it exceeds it. With a
				// capacity of 50, holding 50 cards already reports over the limit.
				return this.cardTotals >= this.maxCardWarehouse;
			}
		}

		public int maxCardWarehouse {
			get {
				// Capacity is the table default plus the current player's purchased expansion.
				return VariableTable.DefaultCardWarehouse + DataCollectionFactory.CurrentPlayerData.ExpandCardWarehouse;
			}
		}

		public int cardTotals {
			get {
				return this.dataList.Count;
			}
		}

		public bool ExpandMaxCardWarehouse(int amount)
		{
			// Growth is clamped to the table maximum. With capacity 90, a maximum of 100 and an
			// amount of 20, only 10 is added. At the maximum 0 is added and true is still
			// returned; an amount of zero or below changes nothing and returns false.
			if (amount > 0)
			{
				if (this.maxCardWarehouse + amount > VariableTable.MaxCardWarehouse)
				{
					amount = VariableTable.MaxCardWarehouse - this.maxCardWarehouse;
				}
                
                DataCollectionFactory.CurrentPlayerData.ExpandCardWarehouse += amount;
				return true;
			}
			return false;
		}

        public void AddByCardItem(CardTable.Item cardItem)
        {
            PlayerData playerData = this.CurrentPlayerData;
            if (playerData == null) 
            {
                return;
            }

            if (cardItem != null)
            {
                // CardTable.Item 為單例模式的關係，需在不同來源下複製。
                if (!DataTable<CardTable, CardTable.Item>.IsAwake)
                {
                    // Makes sure the card table is loaded before its Contains check.
                    DataTable<CardTable, CardTable.Item>.Init();
                }

                // A card item that is the table's own instance is swapped for a clone. The
                // reference search below can therefore find an existing card only when the caller
                // passes a clone that is already owned.
                if (DataTable<CardTable, CardTable.Item>.Instance.Contains(cardItem))
                {
                    cardItem = cardItem.CloneItem();
                }

                OwnCardData result = dataList.Find(ocd => {
                    return ocd.CardItem == cardItem;
                });
                if (result == null)
                {
                    result = new OwnCardData{ CardItem = cardItem };
                    // Copies the card item's id, level, limit break, experience and lock into the
                    // new record before adding it.
                    result.BindCardItemToSelf();
                    this.Add(result);
                }
                else
                {
                    Debug.LogError(string.Format("{0}::Add - unexpect error. add the same instance is id:{1}, name:{2}",
                        this, cardItem.id, cardItem.name));
                }
            }
        }

		// 基於協定資料, card table 只會是 null 為單純 OwnCardData, 務必得處裡好對應的 card table
		public override bool Add(OwnCardData data)
		{
            // Rejects null and the exact instance already in the list. A record with no card item
            // but a positive CardId gets a table clone, and the record's own fields are then
            // pushed into that clone.
            if (data != null && !dataList.Contains(data))
            {
                if (data.CardItem == null && data.CardId > 0)
                {
                    CardTable.Item cardItem = CardTable.Find(data.CardId);
                    if (cardItem != null)
                    {
                        data.CardItem = cardItem.CloneItem();
                        data.BindSelfToCardItem();
                    }
                    else
                    {
                        Debug.LogWarning(string.Format("{0}::Add - missing card table '{1}'", this, data.CardId));
                    }
                }

                // A missing primary key only triggers a warning, but the check below still
                // compares Ids. A second card with Id 0 is therefore rejected.
                if (data.Id <= 0)
                {
                    Debug.LogWarning(string.Format("{0}::Add - it doesn't have a primary key.", this));
                }
                
                // Two cards whose CardItem is null also compare equal here, so only one card
                // without a card item can be held.
                if (Find(o => { return o.CardItem == data.CardItem || o.Id == data.Id; }) == null)
				{
					dataList.Add(data);
					return true;
				}
			}
			return false;
		}

        // 先做這層是為了避免提高 protobuf 認知的模組
        public bool AddProto(OwnCardProto ownCardProto)
        {
            // A null proto returns false; otherwise the mapped record goes through the same checks
            // as Add.
            if (ownCardProto != null)
            {
                return Add(ownCardProto.MappingGet<OwnCardData>());
            }
            return false;
        }

        public bool Remove(CardTable.Item cardItem)
        {
            if (cardItem != null)
            {
                // Matches by card-item reference, not by table id. A table entry that was never
                // cloned into this collection will not match.
                OwnCardData result = Find(ocd => {
                    return ocd.CardItem == cardItem;
                });
                return Remove(result);
            }
            return false;
        }

        public CardTable.Item FindCardItem(Predicate<CardTable.Item> predicate)
        {
            if (predicate != null)
            {
                // Returns the card item of a matching card. A null predicate or no match gives
                // null, and cards without a card item are never passed to the predicate.
                OwnCardData result = Find(o => {
                    if (o != null && o.CardItem != null)
                    {
                        return predicate(o.CardItem);
                    }
                    return false;
                });
                if (result != null)
                {
                    return result.CardItem;
                }
            }
            return null;
        }

        public List<CardTable.Item> FindAllCardItemByType (ItemType t)
        {
            // Compares the card item's cardType, so cards without a card item are skipped. No
            // match gives an empty list, never null.
            List<OwnCardData> result = FindAll(o => {
                return o.CardItem != null && o.CardItem.cardType == (int)t;
            });
            if (result != null)
            {
                return result.ConvertAll(o => {
                    return o.CardItem;
                });
            }
            return new List<CardTable.Item>();
        }

        public List<CardTable.Item> FindAllCardItem(Predicate<CardTable.Item> predicate)
        {
            if (predicate != null)
            {
                // A null predicate returns an empty list instead of throwing.
                List<OwnCardData> result = FindAll(o => {
                    if (o != null && o.CardItem != null)
                    {
                        return predicate(o.CardItem);
                    }
                    return false;
                });
                if (result != null)
                {
                    return result.ConvertAll(o => {
                        return o.CardItem;
                    });
                }
            }
            return new List<CardTable.Item>();
        }

        public List<CardTable.Item> ToCardItemList()
        {
            // Cards without a card item are left out, so the result can be shorter than the
            // collection.
            return dataList.FindAll(o => {
                return o != null && o.CardItem != null;
            }).ConvertAll(o => {
                return o.CardItem;
            });
        }

        public override void PrintInfo()
        {
            // Nothing is logged when Get() returns null.
            OwnCardData first = Get();
            if (first != null)
            {
                Debug.Log(string.Format("{0}::PrintInfo - cards : {1}, warehouse total {2}", this, dataCount, maxCardWarehouse));
                for (int pos=0;pos<dataList.Count; pos++)
                {
                    OwnCardData card = dataList[pos];
                    // Cards without a card item are logged with only their record fields.
                    if (card.CardItem == null)
                    {
                        Debug.Log(string.Format("{0}::PrintInfo - card => id:{1}, cardId:{2}, lv:{3}", this, card.Id, card.CardId, card.Lv));
                    }
                    else
                    {
                        Debug.Log(string.Format("{0}::PrintInfo - card => id:{1}, cardId:{2}, lv:{3}, name:{4}, rare:{5}, cardType:{6}, limitBreak:{7}", this,
                            card.Id, card.CardId, card.Lv, card.CardItem.name, card.CardItem.rarity, card.CardItem.cardType, card.CurrentLimitBreakLevel));
                    }
                }
            }
        }

	}
}
