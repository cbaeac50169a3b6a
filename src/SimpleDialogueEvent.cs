/*
 * Opens tip dialogues from DialogueWindowTable with the default trigger dictionary and puts an
 * item memo or card name into the message placeholder. Each helper returns the window it opened,
 * or null. With no card, the card helpers show their dialogue without a name; with a card, they
 * show it only when that card's condition holds.
 */
using UnityEngine;

using CardDefense;
using Renmeto.UnityEngine;
using Renmeto.UnityEngine.NGUI.Extensions;

public class SimpleDialogueEvent
{
    private static void CommonSetting( UIDialogueWindow uiDialogueWindow )
    {
        if( uiDialogueWindow != null ) {
        }
    }

    /// <summary>
    /// Resolves the id through ItemTable.Find and delegates, so an id that finds nothing returns
    /// null.
    /// </summary>
    public static UIDialogueWindow ShowMaterialDialogue(int itemId)
    {
        return ShowMaterialDialogue(ItemTable.Find(itemId));
    }

    /// <summary>
    /// The item memo is substituted into the material-tips message only when a window was returned.
    /// </summary>
    public static UIDialogueWindow ShowMaterialDialogue(ItemTable.Item itemData)
    {
        if(itemData != null ) {
            UIDialogueWindow uiMaterialDialogueWindow = DialogueWindowTable.ShowDialogue( DialogueWindowTable.Dialogue.MaterialTips, DialogueWindowTable.DefaultTriggerDic );
            if( uiMaterialDialogueWindow != null ) {
                CommonSetting( uiMaterialDialogueWindow );
                uiMaterialDialogueWindow.ReplaceSymbolOfMessageText(new string[1]{ itemData.itemMemo });
            }

            return uiMaterialDialogueWindow;
        }else {
            return null;
        }
    }

    /// <summary>
    /// With a card, shows the dialogue only if HasLvMax is true; a null argument shows it without
    /// substituting a name.
    /// </summary>
    public static UIDialogueWindow ShowCardHasMaxDialogue( CardTable.Item veriPlayerCardData = null )
    {
        bool isShow = true;
        UIDialogueWindow uiCardHasMaxDialog = null;
        if( veriPlayerCardData != null ) {
            isShow = veriPlayerCardData.HasLvMax;
        }

        if( isShow ) {
            uiCardHasMaxDialog = DialogueWindowTable.ShowDialogue( DialogueWindowTable.Dialogue.CardLvMaxTips, DialogueWindowTable.DefaultTriggerDic );
            if( uiCardHasMaxDialog != null ) {
                CommonSetting( uiCardHasMaxDialog );
                if( veriPlayerCardData != null ) {
                    uiCardHasMaxDialog.ReplaceSymbolOfMessageText( new string[1] { veriPlayerCardData.name } );
                }
            }
        }

        return uiCardHasMaxDialog;
    }

    /// <summary>
    /// Same pattern as ShowCardHasMaxDialogue, gated on EvoluOnLimit and using the EvoluOnLimit
    /// dialogue.
    /// </summary>
    public static UIDialogueWindow ShowEvoluOnLimitDialoue( CardTable.Item veriPlayerCardData = null )
    {
        bool isShow = true;
        UIDialogueWindow uiCardHasMaxDialog = null;
        if( veriPlayerCardData != null ) {
            isShow = veriPlayerCardData.EvoluOnLimit;
        }

        if( isShow ) {
            uiCardHasMaxDialog = DialogueWindowTable.ShowDialogue( DialogueWindowTable.Dialogue.EvoluOnLimit, DialogueWindowTable.DefaultTriggerDic );
            if( uiCardHasMaxDialog != null ) {
                CommonSetting( uiCardHasMaxDialog );
                if( veriPlayerCardData != null ) {
                    uiCardHasMaxDialog.ReplaceSymbolOfMessageText( new string[1] { veriPlayerCardData.name } );
                }
            }
        }

        return uiCardHasMaxDialog;
    }

    public static UIDialogueWindow ShowEvoluMaxDialoue( CardTable.Item veriPlayerCardData = null )
    {
        bool isShow = true;
        UIDialogueWindow uiCardHasMaxDialog = null;
        if( veriPlayerCardData != null ) {
            // A null result from EvoluHasMax counts as false, so the dialogue is not shown.
            bool? hasEvoluMax = CardEntities.EvoluHasMax( veriPlayerCardData );
            isShow = hasEvoluMax.HasValue && hasEvoluMax.Value;
        }

        if( isShow ) {
            uiCardHasMaxDialog = DialogueWindowTable.ShowDialogue( DialogueWindowTable.Dialogue.EvoluMaxTips, DialogueWindowTable.DefaultTriggerDic );
            if( uiCardHasMaxDialog != null ) {
                CommonSetting( uiCardHasMaxDialog );
                if( veriPlayerCardData != null ) {
                    uiCardHasMaxDialog.ReplaceSymbolOfMessageText( new string[1] { veriPlayerCardData.name } );
                }
            }
        }

        return uiCardHasMaxDialog;
    }

}
