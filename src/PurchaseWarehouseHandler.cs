/*
 * Handles a request to buy more warehouse space for props or cards. Invoke keeps the
 * WarehouseParameter in a field and routes it by option. Each branch compares the capacity after
 * one expansion step against a configured ceiling, then shows either the over-limit warning or a
 * purchase dialogue. On confirm it checks the soul gem balance held in the item collection. With
 * enough gems it sends a purchase to the store service, whose callback expands capacity, deducts
 * gems and reports success; with too few it opens a deposit prompt. The collections are fetched in
 * Start, so Start must run before Invoke.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Renmeto.UnityEngine;

public class PurchaseWarehouseHandler : BaseHandler
{
    /// <summary>
    /// Last dialogue shown; each ShowDialogue call here replaces it, so after a gem shortage it
    /// points at the deposit prompt rather than the purchase window.
    /// </summary>
    UIDialogueWindow w;
    CardDefense.OwnCardCollection ownCardCollection;
    CardDefense.OwnItemCollection ownItemCollection;
    /// <summary>
    /// Kept in a field because depositConfirm only receives the window and reads the deposit
    /// callbacks from here; a later Invoke overwrites it.
    /// </summary>
    WarehouseParameter wargs;

    public PurchaseWarehouseHandler()
        : base()
    {
    }

    void Start()
    {
        ownCardCollection = BaseHandler.GetCollection<CardDefense.OwnCardCollection>();
        ownItemCollection = BaseHandler.GetCollection<CardDefense.OwnItemCollection>();
    }

    override public void Invoke(EventArgs args)
    {
        // The type test alone rejects null; any other argument clears wargs, so a deposit prompt
        // still open then logs an error instead of navigating.
        if (args != null && args is WarehouseParameter)
        {
            wargs = (WarehouseParameter)args;

            Debug.Log(string.Format(
                "{0}::Invoke - option '{1}'", 
                this.ToString(),
                wargs.option.ToString()
            ));

            switch(wargs.option)
            {
                case WarehouseParameter.Option.Props:
                    Props(wargs);
                    break;
                case WarehouseParameter.Option.Card:
                    Card(wargs);
                    break;
                // Options other than Props and Card do nothing.
                default:
                    break;
            }
        }
        else
        {
            wargs = null;
        }
    }

    /// <summary>
    /// Shared by both branches; it reads the wargs field, so Invoke must have stored the parameter
    /// first.
    /// </summary>
    void OverLimit() 
    {
        w = CardDefense.DialogueWindowTable.ShowDialogue(
            CardDefense.DialogueWindowTable.Dialogue.Warehouse_Over_Max,
            CardDefense.DialogueWindowTable.DefaultTriggerDic
        );
        if(wargs.onFail != null) { wargs.onFail(); }
    }

    void Props(WarehouseParameter wargs)
    {
        // Current prop capacity; forecast is that plus one expansion step.
        int now = ownItemCollection.maxItemWarehouse;
        int vEachExpandMaterials = CardDefense.VariableTable.EachExpandItemWarehouse;
        int vMaxItemWarehouse = CardDefense.VariableTable.MaxItemWarehouse;
        int vEachExpandMaterialsRequireSoulGemAmount = CardDefense.VariableTable.EachExpandItemWarehouseRequireSoulGemAmount;
        int forecast = now + vEachExpandMaterials;
        // Read once up front; the shortage prompt uses its name only when it is non-null.
        CardDefense.ItemTable.Item soulGemItem = CardDefense.VariableTable.SoulGemItem;

        // Over the ceiling the warning dialogue is shown and onFail is called.
        if (forecast > vMaxItemWarehouse)
        {
            // The strict greater-than lets an expansion land exactly on the ceiling: with now 250,
            // step 50 and ceiling 300 the forecast of 300 is allowed, while now 260 gives 310 and
            // is refused.
            this.OverLimit();
            Debug.LogWarning(string.Format(
                "{0}::Props - the props space has over limit ({1} > {2}).",
                this.ToString(),
                forecast,
                vMaxItemWarehouse
            ));
        }
        else
        {
            w = CardDefense.DialogueWindowTable.ShowDialogue(
                CardDefense.DialogueWindowTable.Dialogue.Purchase_Props_Warehouse,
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
                            // Gems are checked locally before any request is sent; the same
                            // collection later records the deduction.
                            if (ownItemCollection.GetSoulGem() >= vEachExpandMaterialsRequireSoulGemAmount)
                            {
								AMonoSingleton<CardDefense.ServiceFactory>.Instance.GetService<CardDefense.StoreService>().BuyWarehouse(CardDefense.Warehouse.Item, 
                                    (bool success) => {
                                        if (success)
                                        {
                                            // Gems are deducted, the sound played and onSuccess
                                            // called only when the local expansion returns true
                                            // after the store reports success.
                                            if(ownItemCollection.ExpandMaxItemWarehouse(vEachExpandMaterials))
                                            {
                                                ownItemCollection.SetSoulGem(ownItemCollection.GetSoulGem() - vEachExpandMaterialsRequireSoulGemAmount);
                                                this.playSuccessAudio();
                                                if(wargs.onSuccess != null) { wargs.onSuccess(); }
                                            }
                                        }
                                        else
                                        {
                                            if(wargs.onFail != null) { wargs.onFail(); }
                                        }
                                    }
								);
                                // Issued right after the purchase request, before this handler
                                // closes the dialogue.
                                GameEvents.AlphaWait();
                            }
                            else
                            {
                                // Shortage path: the deposit prompt is wired to depositCancel and
                                // depositConfirm, which read the wargs field for the navigation
                                // callbacks.
                                w = CardDefense.DialogueWindowTable.ShowDialogue(
                                    CardDefense.DialogueWindowTable.Dialogue.DepositTips
                                );
                                if(w != null)
                                {
                                    w.AddEventClick(UIDialogueWindow.EventUsage.Cancel, this.depositCancel);
                                    w.AddEventClick(UIDialogueWindow.EventUsage.Confirm, this.depositConfirm);
                                    if(soulGemItem != null)
                                    {
                                        w.ReplaceSymbolOfMessageText(soulGemItem.name);
                                    }
                                }
                                // onFail fires at once, while the deposit prompt is still open.
                                if(wargs.onFail != null) { wargs.onFail(); }
                            }
                            // Closes the purchase window itself; the deposit prompt shown above
                            // stays open.
                            self.Close();
                        }
                    }
                }
            );
            if(w != null)
            {
                // Fills the message with the room left up to the ceiling and the gem price: with
                // now 100 and ceiling 300 it shows 200.
                w.ReplaceSymbolOfMessageText(
                    (vMaxItemWarehouse - now).ToString(),
                    vEachExpandMaterialsRequireSoulGemAmount.ToString()
                );
            }
        }
    }

    /// <summary>
    /// Mirrors Props for the card warehouse with its own step, ceiling and price; the gem balance
    /// is still read from and deducted in the item collection.
    /// </summary>
    void Card(WarehouseParameter wargs)
    {
        CardDefense.ItemTable.Item soulGemItem = CardDefense.VariableTable.SoulGemItem;
        int now = ownCardCollection.maxCardWarehouse;
        int vEachExpandDecks = CardDefense.VariableTable.EachExpandCardWarehouse;
        int vMaxCardWarehouse = CardDefense.VariableTable.MaxCardWarehouse;
        int vEachExpandDecksRequireSoulGemAmount = CardDefense.VariableTable.EachExpandCardWarehouseRequireSoulGemAmount;
        int forecast = now + vEachExpandDecks;

        // Same strict check: a forecast equal to the card ceiling can still be bought.
        if (forecast > vMaxCardWarehouse)
        {
            this.OverLimit();
            Debug.LogWarning(string.Format(
                "{0}::Card - the card space has over limit ({1} > {2}).",
                this.ToString(),
                forecast,
                vMaxCardWarehouse
            ));
        }
        else
        {
            w = CardDefense.DialogueWindowTable.ShowDialogue(
                CardDefense.DialogueWindowTable.Dialogue.Purchase_Card_Warehouse,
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
                            if (ownItemCollection.GetSoulGem() >= vEachExpandDecksRequireSoulGemAmount)
                            {
								AMonoSingleton<CardDefense.ServiceFactory>.Instance.GetService<CardDefense.StoreService>().BuyWarehouse(CardDefense.Warehouse.Card, 
                                    (bool success) => {
                                        if (success)
                                        {
                                            // Deduction and onSuccess depend on the card
                                            // collection accepting the expansion.
                                            if(ownCardCollection.ExpandMaxCardWarehouse(vEachExpandDecks))
                                            {
                                                ownItemCollection.SetSoulGem(ownItemCollection.GetSoulGem() - vEachExpandDecksRequireSoulGemAmount);
                                                this.playSuccessAudio();
                                                if(wargs.onSuccess != null) { wargs.onSuccess(); }
                                            }
                                        }
                                        else
                                        {
                                            if(wargs.onFail != null) { wargs.onFail(); }
                                        }
                                    }
								);
                                GameEvents.AlphaWait();
                            }
                            else
                            {
                                w = CardDefense.DialogueWindowTable.ShowDialogue(
                                    CardDefense.DialogueWindowTable.Dialogue.DepositTips
                                );
                                if(w != null)
                                {
                                    w.AddEventClick(UIDialogueWindow.EventUsage.Cancel, this.depositCancel);
                                    w.AddEventClick(UIDialogueWindow.EventUsage.Confirm, this.depositConfirm);
                                    if(soulGemItem != null)
                                    {
                                        w.ReplaceSymbolOfMessageText(soulGemItem.name);
                                    }
                                }
                                if(wargs.onFail != null) { wargs.onFail(); }
                            }
                            self.Close();
                        }
                    }
                }
            );
            if(w != null)
            {
                // Shows the room left below the card ceiling, not the step size, plus the gem
                // price.
                w.ReplaceSymbolOfMessageText(
                    (vMaxCardWarehouse - now).ToString(),
                    vEachExpandDecksRequireSoulGemAmount.ToString()
                );
            }
        }
    }

    /// <summary>
    /// Loads the purchase clip from Resources on each call; when the clip is absent nothing plays.
    /// </summary>
    void playSuccessAudio()
    {
        AudioClip source = Resources.Load<AudioClip>(GameConfigDefined.AudioDir + "purchase");
        if(source != null)
        {
            CardDefense.Audio.PlayOneShot(source);
        }
    }

    /// <summary>
    /// Runs onIfGotoDeposit before navigating and hands onAfterDepositBack to GotoDeposit. The
    /// window parameter hides the w field, and the prompt closes in either branch.
    /// </summary>
    void depositConfirm(UIDialogueWindow w)
    {
        if(wargs != null)
        {
            if(wargs.onIfGotoDeposit != null)
            {
                wargs.onIfGotoDeposit();
            }
            GameEvents.GotoDeposit(wargs.onAfterDepositBack);
        }
        else
        {
            Debug.LogError(string.Format(
                "{0}::depositConfirm - unexpect error.",
                this.ToString()
            ));
        }
        w.Close();
    }

    /// <summary>
    /// Cancelling the deposit prompt only closes it; onFail was already called when the prompt
    /// opened.
    /// </summary>
    void depositCancel(UIDialogueWindow w)
    {
        w.Close();
    }
}
