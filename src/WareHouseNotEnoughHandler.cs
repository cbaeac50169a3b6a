/*
 * Offers more warehouse space when a warehouse is full, and decides ahead of a gain whether a
 * warehouse would overflow. Invoke takes a WarehouseParameter, checks that one expansion step
 * stays within the ceiling, and shows either a warning or an expansion dialogue for props or
 * cards. On confirm it buys the step through the store service when soul gems suffice; otherwise
 * it opens a deposit prompt whose buttons only close it. The collections come from Start, so Start
 * must run before Invoke, while the static check fetches its own.
 */
using System;
using System.Collections.Generic;
using Renmeto.UnityEngine;
using UnityEngine;

public class WareHouseNotEnoughHandler : BaseHandler
{
    /// <summary>
    /// Most recent dialogue; each show call replaces it.
    /// </summary>
    UIDialogueWindow w;
    CardDefense.OwnCardCollection ownCardCollection;
    CardDefense.OwnItemCollection ownItemCollection;

    public WareHouseNotEnoughHandler()
        : base()
    {
    }

    void Start()
    {
        ownCardCollection = BaseHandler.GetCollection<CardDefense.OwnCardCollection>();
        ownItemCollection = BaseHandler.GetCollection<CardDefense.OwnItemCollection>();
    }

    /// <summary>
    /// Anything other than a WarehouseParameter is ignored without logging.
    /// </summary>
    override public void Invoke(EventArgs args)
    {
        if(args != null)
        {
            if(args is WarehouseParameter)
            {
                WarehouseParameter wargs = (WarehouseParameter)args;
                // Current capacities; each branch adds one expansion step and compares the result
                // against its ceiling.
                int now_card = ownCardCollection.maxCardWarehouse;
                int now_item = ownItemCollection.maxItemWarehouse;

                Debug.Log(string.Format(
                    "{0}::Invoke - option '{1}'",
                    this.ToString(),
                    wargs.option.ToString()
                ));
                switch (wargs.option)
                {
                    case WarehouseParameter.Option.Props:
                        int vEachExpandProps = CardDefense.VariableTable.EachExpandItemWarehouse;
                        int vMaxItemWarehouse = CardDefense.VariableTable.MaxItemWarehouse;
                        // forecast
                        int forecast_item = now_item + vEachExpandProps;

                        // Strict greater-than: now 250, step 50 and ceiling 300 gives 300, which
                        // is still offered; now 260 gives 310 and shows the warning.
                        if (forecast_item > vMaxItemWarehouse)
                        {
                            // Only the warning is shown here; no wargs callback runs on this path.
                            OverLimit();
                        }
                        else
                        {
                            Props(wargs);
                        }
                        break;
                    case WarehouseParameter.Option.Card:
                        int vEachExpandDecks = CardDefense.VariableTable.EachExpandCardWarehouse;
                        int vMaxCardWarehouse = CardDefense.VariableTable.MaxCardWarehouse;
                        // forecast
                        int forecast_card = now_card + vEachExpandDecks;

                        if (forecast_card > vMaxCardWarehouse)
                        {
                            OverLimit();
                        }
                        else
                        {
                            Card(wargs);
                        }
                        break;
                    // None and any other option do nothing.
                    default:
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Returns which warehouse would overflow if willGainCount of the item were added, or None.
    /// </summary>
    public static WarehouseParameter.Option CheckWarehouseOnForecastIsOver(CardDefense.DataItem willGainItem, int willGainCount)
    {
        CardDefense.OwnCardCollection ownCardCollection = BaseHandler.GetCollection<CardDefense.OwnCardCollection>();
        CardDefense.OwnItemCollection ownItemCollection = BaseHandler.GetCollection<CardDefense.OwnItemCollection>();
        // A null item or a count of zero or less returns None.
        if (willGainItem != null && willGainCount > 0)
        {
            // Only card and item table entries are checked; anything else returns None.
            if(!(willGainItem is CardDefense.CardTable.Item) && !(willGainItem is CardDefense.ItemTable.Item))
            {
                return WarehouseParameter.Option.None;
            }

            // IsProps returns a nullable bool; null counts as false and sends the item to the card
            // check.
            if (CardDefense.GameDefines.IsProps(willGainItem) ?? false)
            {
                // find item
                CardDefense.ItemTable.Item item = null;
                if(willGainItem is CardDefense.CardTable.Item)
                {
                    // A card classed as props is counted through its related item entry.
                    item = ((CardDefense.CardTable.Item)willGainItem).GetRelateItem();
                }
                else
                {
                    item = (CardDefense.ItemTable.Item)willGainItem;
                }

                bool containCommonItems = CardDefense.GameDefines.ContainCommonItems(item.id);
                // Common items skip the capacity check and fall through to None.
                if (!containCommonItems)
                {
                    // The collection works out the total after adding willGainCount for this id;
                    // overflow means exceeding capacity, not equalling it.
                    int itemCurrentTotalCount = ownItemCollection.CurrentTotalItemWarehouse(item.id, willGainCount);
                    int itemOwnTotals = ownItemCollection.maxItemWarehouse;
                    Debug.Log(string.Format(
                        "item warehouse current '{0}', max '{1}'",
                        itemCurrentTotalCount,
                        itemOwnTotals
                    ));
                    if (itemCurrentTotalCount > itemOwnTotals)
                    {
                        return WarehouseParameter.Option.Props;
                    }
                }
                else 
                {
                    Debug.LogWarning(string.Format(
                        "item {0} is general.",
                        item.id
                    ));
                }
            }
            else
            {
                // card warehouse
                int cardCurrentTotalCount = ownCardCollection.cardTotals + willGainCount;
                // Example: 95 cards owned and 10 to gain against a capacity of 100 gives 105, so
                // Card; gaining 5 gives 100, so None.
                int cardOwnTotals = ownCardCollection.maxCardWarehouse;
                Debug.Log(string.Format(
                    "card warehouse current '{0}', max '{1}'",
                    cardCurrentTotalCount,
                    cardOwnTotals
                ));
                if (cardCurrentTotalCount > cardOwnTotals)
                {
                    return WarehouseParameter.Option.Card;
                }
            }
        }

        return WarehouseParameter.Option.None;
    }

    /// <summary>
    /// Expansion dialogue for props; the message shows the current capacity rather than the room
    /// left.
    /// </summary>
    void Props(WarehouseParameter wargs)
    {
        int now = ownItemCollection.maxItemWarehouse;
        int vEachExpandProps = CardDefense.VariableTable.EachExpandItemWarehouse;
        int vMaxItemWarehouse = CardDefense.VariableTable.MaxItemWarehouse;
        // Price in soul gems for one prop expansion step, compared against the current balance on
        // confirm.
        int vEachExpandMaterialsRequireSoulGemAmount = CardDefense.VariableTable.EachExpandItemWarehouseRequireSoulGemAmount;

        this.w = CardDefense.DialogueWindowTable.ShowDialogue(
            CardDefense.DialogueWindowTable.Dialogue.IncreaseMaterialInterspace,
            new Dictionary<UIDialogueWindow.EventUsage, UIDialogueWindow.DialogueEventDelegate>() {
                {
                    UIDialogueWindow.EventUsage.Cancel,
                    (UIDialogueWindow self) => {
                        if(wargs.onFail != null) { wargs.onFail();}
                        self.Close();
                    }
                },
                {
                    UIDialogueWindow.EventUsage.Confirm,
                    (UIDialogueWindow self) => {
                        // Too few gems opens the deposit prompt instead, and onFail is not called
                        // on that path.
                        if (ownItemCollection.GetSoulGem() < vEachExpandMaterialsRequireSoulGemAmount)
                        {
                            Deposit(wargs);
                        }
                        else
                        {
                            // The callback captures the step and price as they were read when the
                            // dialogue opened.
                            AMonoSingleton<CardDefense.ServiceFactory>.Instance.GetService<CardDefense.StoreService>().BuyWarehouse(CardDefense.Warehouse.Item, 
                                (bool success) => {
                                    if (success)
                                    {
                                        // On success the gems are deducted before the expansion,
                                        // and the deduction does not depend on the expansion's
                                        // result; a failed purchase calls no callback.
                                        ownItemCollection.SetSoulGem(ownItemCollection.GetSoulGem() - vEachExpandMaterialsRequireSoulGemAmount);
                                        ownItemCollection.ExpandMaxItemWarehouse(vEachExpandProps);
                                        if(wargs.onSuccess != null) { wargs.onSuccess(); }
                                    }
                                }
                            );
                            // Issued right after the request, before the dialogue closes.
                            GameEvents.AlphaWait();
                        }
                        // The expansion dialogue closes on confirm in both branches.
                        self.Close();
                    }
                }
            }
        );
        if(this.w != null)
        {
            this.w.ReplaceSymbolOfMessageText(now.ToString());
        }
    }

    /// <summary>
    /// Same flow for the card warehouse; the price is still paid from the soul gem balance held by
    /// the item collection.
    /// </summary>
    void Card(WarehouseParameter wargs)
    {
        int now = ownCardCollection.maxCardWarehouse;
        int vEachExpandDecks = CardDefense.VariableTable.EachExpandCardWarehouse;
        int vMaxCardWarehouse = CardDefense.VariableTable.MaxCardWarehouse;
        int vEachExpandDecksRequireSoulGemAmount = CardDefense.VariableTable.EachExpandCardWarehouseRequireSoulGemAmount;
        this.w = CardDefense.DialogueWindowTable.ShowDialogue(
            CardDefense.DialogueWindowTable.Dialogue.IncreaseDeckInterspace,
            new Dictionary<UIDialogueWindow.EventUsage, UIDialogueWindow.DialogueEventDelegate>() {
                {
                    UIDialogueWindow.EventUsage.Cancel,
                    (UIDialogueWindow self) => {
                        if(wargs.onFail != null) { wargs.onFail();}
                        self.Close();
                    }
                },
                {
                    UIDialogueWindow.EventUsage.Confirm,
                    (UIDialogueWindow self) => {
                        if (ownItemCollection.GetSoulGem() < vEachExpandDecksRequireSoulGemAmount)
                        {
                            Deposit(wargs);
                        }
                        else
                        {
                            AMonoSingleton<CardDefense.ServiceFactory>.Instance.GetService<CardDefense.StoreService>().BuyWarehouse(CardDefense.Warehouse.Card, 
                                (bool success) => {
                                    if (success)
                                    {
                                        // Gems come out of the item collection, then the card
                                        // capacity grows by one step.
                                        ownItemCollection.SetSoulGem(ownItemCollection.GetSoulGem() - vEachExpandDecksRequireSoulGemAmount);
                                        ownCardCollection.ExpandMaxCardWarehouse(vEachExpandDecks);
                                        if(wargs.onSuccess != null) { wargs.onSuccess(); }
                                    }
                                }
                            );
                            GameEvents.AlphaWait();
                        }
                        self.Close();
                    }
                }
            }
        );
        if(this.w != null)
        {
            // Only the current card capacity is placed into the message.
            this.w.ReplaceSymbolOfMessageText(now.ToString());
        }
    }

    /// <summary>
    /// Shows the over-limit warning with the default trigger set; the result replaces w.
    /// </summary>
    void OverLimit()
    {
        this.w = CardDefense.DialogueWindowTable.ShowDialogue(
            CardDefense.DialogueWindowTable.Dialogue.Warehouse_Over_Max,
            CardDefense.DialogueWindowTable.DefaultTriggerDic
        );
    }

    /// <summary>
    /// Deposit prompt naming the soul gem; both buttons only close it, with no navigation and no
    /// wargs callback.
    /// </summary>
    void Deposit(WarehouseParameter wargs)
    {
        this.w = CardDefense.DialogueWindowTable.ShowDialogue(
            CardDefense.DialogueWindowTable.Dialogue.DepositTips,
            new Dictionary<UIDialogueWindow.EventUsage, UIDialogueWindow.DialogueEventDelegate>() {
                {
                    UIDialogueWindow.EventUsage.Cancel,
                    (UIDialogueWindow self) => {
                        self.Close();
                    }
                },
                {
                    UIDialogueWindow.EventUsage.Confirm,
                    (UIDialogueWindow self) => {
                        self.Close();
                    }
                }
            }
        );
        if(this.w != null)
        {
            // The placeholder is filled only when the soul gem entry exists; otherwise it stays
            // unfilled.
            CardDefense.ItemTable.Item item = CardDefense.VariableTable.SoulGemItem;
            if(item != null)
            {
                this.w.ReplaceSymbolOfMessageText(item.name);
            }
        }
    }
}
