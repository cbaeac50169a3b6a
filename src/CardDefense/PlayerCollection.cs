/*
 * Stores the player's own data record and adds or removes owned cards and items in the sibling
 * card and item collections. Input can arrive as a network proto, an owned-data object or a table
 * row. The DataItem overloads of AddItem turn table rows into owned-data objects and then call the
 * IPlayerResource overload, which makes the actual insertion. RemoveItem is built the same way,
 * except that the DataItem overload changes item counts directly. The shared state is the sibling
 * collections, which are reached through GetCollection.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Renmeto;
using AlbeRex;
using AlbeRex.Extensions;

namespace CardDefense
{
    public class PlayerCollection : ABaseDataCollection<PlayerData>
    {
        /// <summary>
        /// Logs one line describing the record from Get(), and logs nothing when Get() returns
        /// null. A missing action-point time is printed as 0, and a missing login time is printed
        /// as the formatted default DateTime.
        /// </summary>
        public override void PrintInfo() {
           
            var data = Get();
            if (data != null) {
                Debug.Log(string.Format("{0}::PrintInfo - id:{1}, rank:{2}, cost:{3}, lastLoginUt:{4}, lastLogin:{5}, lastAPUt:{6}, ap:{7}, guild:{8}, exp:{9}, passTutorial:{10}, advancedFeatures:{11}, formation:{12}, seed:{13}, nickname:{14}, openId:{15}, openIdType:{16}]"
                    , this
                    , data.Id
                    , data.CurrentRank
                    , data.FormationMaxCost
                    , data.LastLoginUnixTime
                    , data.LastLoginDateTime.GetValueOrDefault().ToGeneralString()
                    , data.LastActionPointDateTime.HasValue ? data.LastActionPointDateTime.Value.ToEpochTime() : 0
                    , data.ActionPoint
                    , data.Guild
                    , data.Exp
                    , data.HasPassTutorial1
                    , data.PlayerAdvancedFeaturesId
                    , data.FormationId
                    , data.Seed
                    , data.NickName
                    , data.OpenId
                    , data.CurrentOpenIdType
                    ));
            }
        }
        /// <summary>
        /// OwnCardProto and OwnItemProto are first mapped to OwnCardData and OwnItemData, so the
        /// rest only handles those two types. The method returns false for null, for any other
        /// type, for an entry whose table row is missing, and for a props mismatch: cards are added
        /// only when their row is not a prop, and items are merged only when their row is a prop.
        /// </summary>
        public bool AddItem(IPlayerResource d) {
            if(d != null) {
                if(d is OwnCardProto) {
                    d = ((OwnCardProto)d).MappingGet<OwnCardData>();
                }
                else if(d is OwnItemProto) {
                    d = ((OwnItemProto)d).MappingGet<OwnItemData>();
                }

                if(d is OwnCardData) {
                  var d2 = (OwnCardData)d;
                  var collection = this.GetCollection<OwnCardCollection>();
                  if (d2.CardItem == null) {
                    return false;
                  }
                  // A card whose row counts as a prop skips this block and reaches the final
                  // return false without logging.
                  if (GameDefines.IsProps(d2.CardItem) != true) {
                    var b = collection.Add(d2);
                    if (b == false)
                      Debug.LogError(string.Format("{0}::AddItem - add [OwnCardData] fail.", ToString()));
                    return b;
                  }
                }
                else if(d is OwnItemData) {
                    var d2 = (OwnItemData)d;
                    var collection = this.GetCollection<OwnItemCollection>();
                    if (d2.GetItem() == null) {
                      return false;
                    }
                     // Merge's result is turned into the bool by testing it for null, and a null
                     // result is logged as a failure.
                     if(GameDefines.IsProps(d2.GetItem()) == true) {
                      var b = collection.Merge(d2) != null;
                      if (b == false)
                        Debug.LogError(string.Format("{0}::AddItem - add [OwnItemData] fail.", this));
                      return b;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// An ItemTable row that is a prop becomes an OwnItemData with Count 1, keyed by the row
        /// id. A non-prop item row is handled as its related card row. Both paths finish in the
        /// IPlayerResource overload, which applies the null-row and props checks again.
        /// </summary>
        public bool AddItem(DataItem d) {
            if(d != null) {
                if(d is CardTable.Item) {
                    var d1 = new OwnCardData();
                    d1.CardItem = (CardTable.Item)d;
                    d1.BindCardItemToSelf();
                    return this.AddItem(d1);
                }
                else if(d is ItemTable.Item) {
                    var d1 = (ItemTable.Item)d;
                    if(GameDefines.IsProps(d1) == true) {
                        var d2 = new OwnItemData() {
                            Count = 1,
                            ItemId = d.id,
                        };
                        return this.AddItem(d2);
                    }
                    else {
                        var d1card = new OwnCardData();
                        // If relateCardData is null, the card built here has no CardItem, and the
                        // IPlayerResource overload returns false for it.
                        d1card.CardItem = d1.relateCardData;
                        d1card.BindCardItemToSelf();
                        return this.AddItem(d1card);
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Cards are removed only when GetKey() is above zero, and they are passed to
        /// FormationCollection.RemoveFromCharacter before leaving the card collection. Items need
        /// an existing table row and a held count above zero. Their count is then lowered by the
        /// entry's own Count, so an entry with Count 3 calls Increment(ItemId, -3).
        /// </summary>
        public bool RemoveItem(IPlayerResource resource) {
            if(resource != null) {
                if(resource is OwnCardData && resource.GetKey() > 0) {
                    var d = (OwnCardData)resource;
                    var c = this.GetCollection<OwnCardCollection>();
                    var formationC = this.GetCollection<FormationCollection>();
                    formationC.RemoveFromCharacter(d);
                    return c.Remove(d);
                }
                else if(resource is OwnItemData) {
                    var d = (OwnItemData)resource;
                    var c = this.GetCollection<OwnItemCollection>();
                    var item = d.GetItem();
                    if(item != null && c.Count(d.ItemId) > 0) {
                        return c.Increment(d.ItemId, -d.Count) != null;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// A card row matches the owned card whose CardItem is that same row object, and removal is
        /// delegated to the overload above. An item row lowers the found item's Count by exactly
        /// one in place without calling Increment: a Count of 1 becomes 0 and the method returns
        /// true.
        /// </summary>
        public bool RemoveItem(DataItem d) {
            if(d != null) {
                if(d is CardTable.Item) {
                    var c = this.GetCollection<OwnCardCollection>();
                    return RemoveItem((IPlayerResource)c.Find(o => o.CardItem == d));
                }
                else if(d is ItemTable.Item) {
                    var c = this.GetCollection<OwnItemCollection>();
                    var item = c.FindFromItem(d.id);
                    if(item != null && item.Count > 0) {
                        item.Count += -1;
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
