/*
 * Explains a missing resource to the player. For the soul gem it offers a deposit: cancel reports
 * false through onDeposit, while confirm broadcasts a transition that waits for the deposit panel,
 * then reports true and shows that panel. Any other item gets a plain notice, and dismissing it
 * reports false. The event dictionary and the transition parameter are fields reused on every
 * call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Renmeto.UnityEngine;

public class ResourceNotEnoughHandler : BaseHandler
{
    UIDialogueWindow w;
    /// <summary>
    /// Reused between calls; Invoke clears it first because adding an existing key to a Dictionary
    /// throws.
    /// </summary>
    Dictionary<UIDialogueWindow.EventUsage, UIDialogueWindow.DialogueEventDelegate> dialogueEventDic = 
        new Dictionary<UIDialogueWindow.EventUsage, UIDialogueWindow.DialogueEventDelegate>();

    /// <summary>
    /// Asks the transition to wait until the deposit panel has fully loaded; onEnd is reassigned on
    /// each confirm.
    /// </summary>
    TransformParameter transformParameter = new TransformParameter {
        checkGamePanelIsInstantiate = new Type[] { typeof(CardDefense.PanelDeposit) }
    };

    public ResourceNotEnoughHandler()
        : base()
    {
    }

    override public void Invoke(EventArgs args)
    {
        if (args != null)
        {
            if (args is ResourceNotEnoughParameter)
            {
                ResourceNotEnoughParameter realArgs = (ResourceNotEnoughParameter)args;

                // A direct cast: null passes and is filtered below, while a parameter of another
                // type throws InvalidCastException.
                CardDefense.ItemTable.Item item = (CardDefense.ItemTable.Item)realArgs.parameter;
                if (item != null)
                {
                    dialogueEventDic.Clear();
                    CardDefense.DialogueWindowTable.Dialogue dialogueType;
                    if (item.id == CardDefense.VariableTable.SoulGemID)
                    {
                        dialogueType = CardDefense.DialogueWindowTable.Dialogue.DepositTips;
                        dialogueEventDic.Add(
                            UIDialogueWindow.EventUsage.Cancel,
                            (UIDialogueWindow self) => {
                                this.InvokeEventDeposit(realArgs, false);
                                self.Close();
                            }
                        );
                        dialogueEventDic.Add(
                            UIDialogueWindow.EventUsage.Confirm,
                            (UIDialogueWindow self) => {
                                Debug.Log(string.Format(
                                    "{0}::Invoke - deposit.",
                                    this.ToString()
                                ));

                                // Set just before the broadcast so the transition ends by
                                // reporting true and then showing the deposit panel singleton.
                                transformParameter.onEnd = () => {

                                    this.InvokeEventDeposit(realArgs, true);

                                   CardDefense.PanelDeposit panelDeposit = CardDefense.PanelDeposit.Instance;
                                    panelDeposit.Show();
                                };
                                // The transition is requested by message rather than by a direct
                                // call; this dialogue closes right away without waiting for it.
                                Messenger.Broadcast<EventArgs>("TransformHandler", transformParameter);

                                self.Close();
                            }
                        );
                    }
                    else
                    {
                        dialogueType = CardDefense.DialogueWindowTable.Dialogue.ResourceNotEnough;
                        dialogueEventDic.Add(
                            UIDialogueWindow.EventUsage.Self,
                            (UIDialogueWindow self) => {
                                this.InvokeEventDeposit(realArgs, false);
                                self.Close();
                            }
                        );
                    }
                    w = CardDefense.DialogueWindowTable.ShowDialogue(
                        dialogueType,
                        dialogueEventDic
                    );
                    if (w != null)
                    {
                        w.ReplaceSymbolOfMessageText(item.name);
                    }

                }
            }
        }
    }

    /// <summary>
    /// Forwards the choice to onDeposit when it is set; s true means the player chose to deposit,
    /// and only that case is logged.
    /// </summary>
    void InvokeEventDeposit(ResourceNotEnoughParameter args, bool s)
    {
        if(args != null && args.onDeposit != null)
        {
            if(s)
            {
                Debug.Log(string.Format(
                    "{0}::InvokeEventDeposit - notify goto deposit.",
                    this.ToString()
                ));
            }
            args.onDeposit(s);
        }
    }
}
