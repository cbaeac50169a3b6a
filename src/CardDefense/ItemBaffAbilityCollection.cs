/*
 * Holds the player's item buff records and applies the effects of using an owned item. Load fills
 * the records from OwnItemService. Use takes an owned-item record, or an item-table entry or item
 * id that it resolves to one, and checks the record before asking the service to use the item.
 * When the service answers, the callback branches on the item's use category: it applies an AP
 * potion, merges a returned buff record, or opens a treasure into player resources. It then
 * adjusts counts, shows the post-use dialogue and reports the service's success flag. The static
 * GetBaffFactor looks up a buff through the singleton collection factory, so it can be called
 * without an instance.
 */
using System;
using System.Collections.Generic;
using AlbeRex.Extensions;
using Renmeto.UnityEngine;
using UnityEngine;

namespace CardDefense
{
    public class ItemBaffAbilityCollection : ABaseDataCollection<ItemBaffAbilityData>, ILoadRecord
    {
		public ItemBaffAbilityCollection() : base()
		{
		}

        protected override void Update()
        {
        }

        /// <summary>
        /// Asks the service for every buff record and, when the response arrives, replaces this
        /// collection's contents with it through ResetAll. The service's NetworkFrame is returned
        /// to the caller.
        /// </summary>
        public NetworkFrame Load()
        {
            OwnItemService service = this.GetService<OwnItemService>();
            return service.GetAllItemBaffAbility( result =>
            {
                ResetAll(result);
            });
        }

        public override void PrintInfo()
        {
            // Logs the record count, then one line per record. A missing CreateDate or value
            // factor is printed as the text "null".
            Debug.Log(string.Format("{0}::PrintInfo - total {1} data.", this, dataList.Count));
			for (int pos = 0; pos < this.dataList.Count; pos++)
			{
				ItemBaffAbilityData data = this.dataList[pos];
                float? factor = data.GetValueFactor();
				Debug.Log (string.Format("{0}::PrintInfo - id: {1}, player: {2}, ability: {3}, interval: {4}, create: {5}, factor: {6}.",
                    this, data.Id, data.PlayerId, data.Ability, data.Interval, data.CreateDate == null ? "null" : data.CreateDate.Value.ToGeneralString(), factor == null ? "null" : factor.Value.ToString()));
			}
        }

        public static float? GetBaffFactor(ItemBaffType baffType)
        {
            // Evaluates expiry against the local clock, DateTime.Now.
            return GetBaffFactor(baffType, DateTime.Now);
        }

        public static float? GetBaffFactor(ItemBaffType baffType, DateTime current)
        {
            // Matches on the enum's integer value against Ability and skips any record that
            // IsTimeout reports as expired at current. A buff of the right type that has already
            // timed out therefore yields null, just as when no record exists.
            ItemBaffAbilityData data = AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<ItemBaffAbilityCollection>().Find(iba => {
                return iba.Ability == (int)baffType && !iba.IsTimeout (current);
            });
            if (data != null)
            {
                float? factor = data.GetValueFactor();
                // GetValueOrDefault only affects the log. A record with no factor logs 0 but still
                // returns null to the caller.
                Debug.Log (string.Format("ItemBaffAbilityCollection::GetBaffFactor - {0}({1}) factor '{2}'", baffType, (int)baffType, factor.GetValueOrDefault()));
                return factor;
            }
            return null;
        }

        /// <summary>
        /// Handles only Potion_AP, adding item.value (truncated to int) to the current player's
        /// ActionPoint. A null item, a null consume type or any other type returns false. The cap
        /// is checked before adding, so with AP 95, a limit of 100 and a 20-point potion, AP ends
        /// at 115; at or above the limit the EnergyOnLimit dialogue is shown instead and false is
        /// returned.
        /// </summary>
        bool ConsumeAbility (ItemTable.Item item)
        {
            if (item != null)
            {
                PlayerData pd = this.CurrentPlayerData;

                ItemConsumeType? consumeType = item.GetItemConsumeType ();
                if (consumeType != null)
                {
                    bool result = false;
                    switch (consumeType.Value)
                    {
                    case ItemConsumeType.Potion_AP:
                        {
                            if (pd.ActionPoint < VariableTable.RealMaxAPLimit)
                            {
                                pd.ActionPoint += (int)item.value;
                                result = true;
                            }
                            else
                            {
                                UIDialogueWindow dialogueWindow = DialogueWindowTable.ShowDialogue(DialogueWindowTable.Dialogue.EnergyOnLimit, DialogueWindowTable.DefaultTriggerDic);
                            }
                            break;
                        }
                    default:
                        Debug.LogError(string.Format("{0}::ConsumeAbility - unknow '{1}'", this, consumeType.Value));
                        break;
                    }
                    return result;
                }
            }
            return false;
        }

        /// <summary>
        /// Opens the using-props dialogue for the item and fills its placeholders from the
        /// callback, chosen by which dialogue id was opened. GainingItemAfterUse is filled from
        /// param, RecoveryAfterUse from item.value, and every other id from the item's name and
        /// memo.
        /// </summary>
        void DialogueMessage (ItemTable.Item useItem, object param)
        {
            if (useItem != null)
            {
                DialogueWindowTable.ShowUsingProps(useItem, (dID, w) => {
                    switch (dID)
                    {
                    case DialogueWindowTable.Dialogue.GainingItemAfterUse:
                        // A null param leaves the gaining-item dialogue without icon or text. A
                        // param that is neither resource interface throws ArgumentException from
                        // inside the dialogue callback.
                        if (param != null)
                        {
                            if (param is IPlayerResource)
                            {
                                DialogueBind(w, (IPlayerResource)param);
                            }
                            else if (param is IResourceItem)
                            {
                                DialogueBind(w, (IResourceItem)param);
                            }
                            else
                            {
                                throw new ArgumentException(string.Format("{0}::DialogueMessage - unknow '{1}'", this, param));
                            }
                        }
                        break;
                    case DialogueWindowTable.Dialogue.RecoveryAfterUse:
                        w.ReplaceSymbolOfMessageText(new string[]{useItem.value.ToString()});
                        break;
                    case DialogueWindowTable.Dialogue.GainingFeatureAfterUse:
                        w.ReplaceSymbolOfMessageText(new string[]{useItem.name, useItem.itemMemo});
                        break;
                    default:
                        w.ReplaceSymbolOfMessageText(new string[]{useItem.name, useItem.itemMemo});
                        break;
                    }
                }, wr => {
                });
            }
        }

        void DialogueBind (UIDialogueWindow dialogue, IResourceItem resource)
        {
            // The resource must also be a DataItem, because the direct cast throws
            // InvalidCastException otherwise.
            if (dialogue == null || resource == null) return;
            dialogue.RenderMaterialIcon((DataItem)resource);
            dialogue.ReplaceSymbolOfMessageText(new string[]{resource.GetName(), resource.GetMemo()});
        }

        /// <summary>
        /// OwnCardProto and OwnItemProto are first mapped to OwnCardData or OwnItemData before
        /// GetResource is read. OwnCardData itself derives from OwnCardProto, so an OwnCardData
        /// argument is mapped again too. Whatever GetResource returns must be an IResourceItem for
        /// the cast below.
        /// </summary>
        void DialogueBind (UIDialogueWindow dialogue, IPlayerResource playerResource)
        {
            if (dialogue == null || playerResource == null) return;

            IPlayerResource pr = null;
            if (playerResource is OwnCardProto)
            {
                pr = ((OwnCardProto)playerResource).MappingGet<OwnCardData>();
            }
            else if (playerResource is OwnItemProto)
            {
                pr = ((OwnItemProto)playerResource).MappingGet<OwnItemData>();
            }
            else
            {
                pr = playerResource;
            }
            DialogueBind(dialogue, (IResourceItem)pr.GetResource());
        }

        /// <summary>
        /// Resolves an item-table id to the owned record whose ItemId matches and forwards it. For
        /// an id of zero or below nothing happens, and resultCallback is never invoked.
        /// </summary>
        public void Use(int itemId, Action<bool> resultCallback)
        {
            if (itemId > 0)
            {
                OwnItemCollection ownItemColl = this.GetCollection<OwnItemCollection>();
                Use(ownItemColl.Find(oi => {
                    return oi.ItemId == itemId;
                }), resultCallback);
            }
        }

        /// <summary>
        /// Accepts an OwnItemData directly and redirects an ItemTable.Item through its id. Every
        /// other argument, and every record that fails the checks below, reaches the synchronous
        /// resultCallback(false) at the end.
        /// </summary>
        public void Use(object data, Action<bool> resultCallback)
        {
            OwnItemCollection ownItemColl = this.GetCollection<OwnItemCollection>();
            PlayerCollection playerColl = this.GetCollection<PlayerCollection>();

            OwnItemData itemData = null;
            if (data != null && data is OwnItemData)
            {
                itemData = (OwnItemData)data;
            }
            else if (data != null && data is ItemTable.Item)
            {
                Use(((ItemTable.Item)data).id, resultCallback);
                return;
            }

            // Only proceeds for a record held by the owned-item collection, with a table item, a
            // count above zero and a defined use category.
            if (itemData != null && ownItemColl.Contains(itemData))
            {
                ItemTable.Item item = itemData.GetItem();
                if (item != null && itemData.Count > 0)
                {
                    UseItemCategory? t = item.GetUseItemCategory();
                    if (t != null)
                    {
                        Debug.Log(string.Format("ItemBaffAbilityCollection::Use - item '{0}' {1}", itemData, t.Value));

                        OwnItemService ownItemServ = this.GetService<OwnItemService>();
                        // Local state changes only when the service reports success, and in every
                        // branch the count drops by one only after that branch's own effect
                        // succeeds.
                        ownItemServ.UseItem(itemData.Id, (success, resources) => {
                            switch (t)
                            {
                            case UseItemCategory.Consume:
                                // ConsumeAbility can still refuse, for example when AP is already
                                // at the limit. In that case the count is kept, yet resultCallback
                                // still receives true from the service.
                                if (success && ConsumeAbility(item))
                                {
                                    itemData.Count -= 1;
                                    DialogueMessage(item, null);
                                }
                                break;
                            case UseItemCategory.Baff:
                                if (success && resources != null && resources.Count > 0)
                                {
                                    // Only the first returned resource is treated as the new buff
                                    // record and merged.
                                    Merge(((ItemBaffAbilityProto)resources[0]).MappingGet<ItemBaffAbilityData>());
                                    itemData.Count -= 1;
                                    DialogueMessage(item, null);
                                }
                                break;
                            case UseItemCategory.Treasure:
                                if (success && resources != null)
                                {
                                    bool hasKeyItem = false;
                                    // A treasure whose keyRefItemId is above zero needs an owned
                                    // key with a count above zero and spends one key. A treasure
                                    // without a key opens freely.
                                    if (item.keyRefItemId > 0)
                                    {
                                        OwnItemData keyItemData = ownItemColl.FindFromItem(item.keyRefItemId);
                                        if (keyItemData != null && keyItemData.Count > 0)
                                        {
                                            hasKeyItem = true;
                                            keyItemData.Count += -1;
                                        }
                                    }
                                    else
                                    {
                                        hasKeyItem = true;
                                    }

                                    if (hasKeyItem)
                                    {
                                        // Every returned resource is added to the player
                                        // collection, but only the first one feeds the dialogue.
                                        // Without a key, nothing is granted and the treasure count
                                        // stays the same, yet the callback still reports the
                                        // service's success.
                                        for (int pos = 0; pos < resources.Count; pos++)
                                        {
                                            if (pos == 0)
                                            {
                                                DialogueMessage(item, resources[pos]);
                                            }
                                            
                                            playerColl.AddItem((IPlayerResource)resources[pos]);
                                        }
                                        itemData.Count -= 1;
                                    }
                                    else
                                    {
                                        Debug.LogError(string.Format("{0}::Use - {1} abnormal.", this, t.Value));
                                    }
                                }
                                break;
                            default:
                                Debug.LogError(string.Format("ItemBaffAbilityCollection::Use - unknow '{0}'({1})", t.Value, (int)t.Value));
                                break;
                            }

                            if (!success)
                            {
                                Debug.LogError(string.Format("{0}::Use - {1} error.", this, t.Value));
                            }

                            // Invoked once per service response, on both success and failure.
                            if (resultCallback != null)
                            {
                                resultCallback(success);
                            }
                        });
                        // This path returns here, so reporting the result is left to the service
                        // callback instead of the false fallback below.
                        GameEvents.AlphaWait();
                        return;
                    }
                }

            }

            if (resultCallback != null)
            {
                resultCallback(false);
            }
        }

    }
}
