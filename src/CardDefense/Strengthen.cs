/*
 * Runs a card strengthening screen with a deck list of owned cards, one main slot named "0",
 * several material slots, labels for gold, cost and success rate, and an experience bar. Deck
 * presses and slot clicks only record a staged card, slot and flag in fields. Update then runs
 * listeners that move the staged card into a slot and recompute cost and evolution state from
 * dirty flags. Confirming sends a strengthen request through the alchemy service. On success a
 * shared animation plays, and when it ends _ConfirmStrengthening consumes materials, rolls the
 * success ratio, levels the main card and charges gold. RealStart must run before _Bind and the
 * listeners, because it locates the labels, slots and deck list they use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Welbetia;
using AlbeRex;
using System.Linq;
using Renmeto;
using Renmeto.UnityEngine;
using Renmeto.UnityEngine.NGUI;
using Renmeto.UnityEngine.NGUI.Extensions;
using Renmeto.UnityEngine.Extensions;
using UnityEngine;
using static BaseEntities;

namespace CardDefense
{

    public class Strengthen : MainBase
    {
        /// <summary>
        /// Opens the strengthen dialogue through _EventStrengthen. RealStart creates it disabled,
        /// and _ListenOtherStatus switches it on and off from then on.
        /// </summary>
        GameObject StrengthenConfirmBtn;
        /// <summary>
        /// The second tab of featuresTabGroup. defaultEvoluStatus writes its ExampleTab sprite
        /// index and Value, and the tab handler reads both before it allows evolution.
        /// </summary>
        GameObject EvolutionBtn;

        /// <summary>
        /// Holds three tabs wired in RealStart: index 0 is the strengthen tab, index 1 leads to
        /// evolution and index 2 leads to making.
        /// </summary>
        ExampleTabGroup featuresTabGroup;

        /// <summary>
        /// A container whose children each carry an ExampleSort that targets DeckList; RealStart
        /// wires the ones named "Lv" and "Rare".
        /// </summary>
        Transform sortContainer;

        /// <summary>
        /// Written only through the TotalGoldValue setter, so the label always shows the clamped
        /// stored value.
        /// </summary>
        UILabel TotalGoldLabel;
        UILabel TotalCostLabel;

        /// <summary>
        /// The large artwork preview. It shows the pressed deck card while no main card is set, and
        /// the main card after that.
        /// </summary>
        UICardIcon SimpleCardView;
        UIField CardFieldView;

        UILabel cardWarehouseLabel;

        /// <summary>
        /// This label is also where the success rate is stored. setSuccessRate and
        /// accumulateSuccessRate write "&lt;number&gt;%" to it, and getSuccessRate parses that text
        /// back, so the displayed text is the only copy of the rate.
        /// </summary>
        UILabel successRateLabel;
        ExampleScrollViewBox DeckList;
        /// <summary>
        /// Holds deck list entries, not slots, that currently back a material slot. Each entry's
        /// UICardIcon Parameter is the same object as its slot's Parameter, and attach, detach and
        /// confirm use that reference match to pair the two.
        /// </summary>
        List<GameObject> _InConfiguredForMaterialDeckList = new List<GameObject>();

        /// <summary>
        /// Holds every slot GameObject found in RealStart, in hierarchy order; the slot named "0"
        /// is the main slot and all others are material slots.
        /// </summary>
        List<GameObject> ConfigurationList = new List<GameObject>();

        /// <summary>
        /// A dirty flag. Any code that changes slots sets it, and _ListenOtherStatus recomputes the
        /// cost once and clears it.
        /// </summary>
        bool _renderStrengthenCostNow = false;
        bool _renderMainEvoluNow = false;

        /// <summary>
        /// _PlayMainConfigure, _PlayMaterialConfigure and the three GameObject fields below form
        /// the staging state that the Update listeners consume. Each listener acts only when its
        /// flag and the needed selections are all set, and it clears them after a successful apply.
        /// </summary>
        bool _PlayMainConfigure = false;
        bool _PlayMaterialConfigure = false;
        GameObject _SelectDeckForConfigure = null;
        GameObject _SelectMaterialConfigure = null;
        /// <summary>
        /// The deck entry currently shown as the main card. It is disabled with a Choosing prompt
        /// while it is in the main slot.
        /// </summary>
        GameObject _InConfiguredDeck = null;

        UISimpleExpStatus _SimpleExpStatus;
        /// <summary>
        /// The shared StrengthenAnimation singleton. RealStart reparents it under this screen, and
        /// each successful request rebinds it and replaces its callbacks.
        /// </summary>
        StrengthenAnimation _ConfirmAnimation;
        /// <summary>
        /// Occupy1 is the main card's current exp, Occupy2 is that exp plus the preview from the
        /// attached materials, and Total is the exp threshold of the current level.
        /// </summary>
        NGUIProgress expProgress;
        /// <summary>
        /// Holds the pending strengthen request. It guards the confirm handler against sending a
        /// second request and is set back to null on a successful reply.
        /// </summary>
        NetworkFrame currentStrengthenNetFrame;
        /// <summary>
        /// The large icon file last shown in the preview, kept so it can be released when a
        /// different card is previewed.
        /// </summary>
        string LastLargeIconName;
        UIButton QuickBtn;

        /// <summary>
        /// Reads GameDefines.StrengthenSuccessRatio on every access instead of caching it, so the
        /// Set call before the request and the Generate call after the animation both go through
        /// that static member.
        /// </summary>
        private Welbetia.PickupRatio<bool> pickSuccessRatio
        {
            get
            {
                return GameDefines.StrengthenSuccessRatio;
            }
        }
        /// <summary>
        /// The main slot, assigned in RealStart to the slot icon named "0"; its UICardIcon
        /// Parameter is the current main card.
        /// </summary>
        protected GameObject mainConfigure{ get; private set; }

        /// <summary>
        /// Returns the raw Parameter without casting, which lets EventQuickStrengthen handle a main
        /// slot bound to either an OwnCardData or a CardTable.Item.
        /// </summary>
        protected object GetMainConfigureData()
        {
            if (mainConfigure != null)
            {
                UICardIcon icon = mainConfigure.GetComponent<UICardIcon>();
                if (icon != null)
                {
                    return icon.Parameter;
                }
            }
            return null;
        }

        /// <summary>
        /// Null when no main card is attached. Most handlers use this null as the test for "no main
        /// card chosen yet".
        /// </summary>
        protected CardTable.Item mainConfigureCardData
        {
            get
            {
                if (mainConfigure != null)
                {
                    UICardIcon icon = mainConfigure.GetComponent<UICardIcon>();
                    if (icon != null)
                    {
                        return (CardTable.Item)icon.Parameter;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Compares CardItem by reference, so it finds the owned entry whose CardItem is the exact
        /// object bound to the main slot.
        /// </summary>
        private OwnCardData GetMainOwnCardData()
        {
            CardTable.Item __mainCardData = mainConfigureCardData;
            return ownCardCollection.Find((oc) => { return oc.CardItem == __mainCardData; });
        }

        /// <summary>
        /// The making tab. _Bind sets its ExampleTab Value from AlchemyTable.AnyConformManufacture,
        /// and the tab handler checks that Value before it opens making.
        /// </summary>
        public GameObject MakeBtn{ get; private set; }

        int _TotalGoldValue = 0;
        /// <summary>
        /// The setter clamps negative values to zero and writes the label, so assigning -30 stores
        /// 0 and shows "0". TotalGoldLabel must already be found, which RealStart does before its
        /// own first assignment.
        /// </summary>
        public int TotalGoldValue
        {
            get
            {
                return _TotalGoldValue;
            }
            set
            {
                if (value < 0)
                {
                    value = 0;
                }
                _TotalGoldValue = value;
                TotalGoldLabel.text = Convert.ToString(_TotalGoldValue);
            }
        }

        int _TotalCostValue = 0;
        /// <summary>
        /// Follows the same rule as the gold setter: values below zero become 0 and the label is
        /// rewritten on every assignment, including when the new value equals the old one.
        /// </summary>
        public int TotalCostValue
        {
            get
            {
                return _TotalCostValue;
            }
            set
            {
                if (value < 0)
                {
                    value = 0;
                }
                _TotalCostValue = value;
                TotalCostLabel.text = Convert.ToString(_TotalCostValue);
            }
        }

        /// <summary>
        /// Sums the recycle exp that each registered material deck entry gives to the current main
        /// card. For example, materials giving 40, -1 and 25 add up to 65.
        /// </summary>
        public int TotalRecycleExpOfMaterials
        {
            get
            {
                // Negative table results are treated as zero, so a material that gives no exp
                // never lowers the total.
                return 
                    _InConfiguredForMaterialDeckList.Sum((config) => 
                        {
                            UICardIcon uiCardIcon = config.GetComponent<UICardIcon>();
                            CardTable.Item cardData = (CardTable.Item)uiCardIcon.Parameter;
                            int addition = 
                                Table<RecycleExpTable>().GetAdditionExpFollowVarTableRule(cardData, mainConfigureCardData);
                            if (addition <= -1)
                            {
                                return 0;
                            }
                            return addition;
                        }
                    );
            }
        }

        /// <summary>
        /// Shows owned cards against capacity; 45 cards with room for 100 reads "45 / 100". Without
        /// a label it does nothing.
        /// </summary>
        private void viewPlayerWarehouse()
        {
            if (cardWarehouseLabel != null)
            {
                int cardTotal = ownCardCollection.cardTotals;
                int maxCards = ownCardCollection.maxCardWarehouse;
                cardWarehouseLabel.text = string.Format("{0} / {1}", cardTotal, maxCards);
            }
        }

        #region events
        /// <summary>
        /// Checks conditions in a fixed order before any request is sent: there must be a main
        /// card, the main card must be below max level, and the player must have enough gold. Only
        /// then does it show the confirm dialogue whose handler builds and sends the request.
        /// </summary>
        private void _EventStrengthen()
        {
            PanelCombine combine = Parent.GetComponent<PanelCombine>();
            CardTable.Item _MainCardData = mainConfigureCardData;
            if (_MainCardData == null)
            {
                return;
            }
            if (_MainCardData.HasLvMax)
            {
                SimpleDialogueEvent.ShowCardHasMaxDialogue(_MainCardData);
                return;
            }
            // Gold is compared before any dialogue or request, so with 100 gold and a cost of 120
            // the player only sees the not-enough-resource dialogue.
            if (TotalGoldValue < TotalCostValue)
            {
                UIDialogueWindow notEnoughDialogue = DialogueWindowTable.ShowDialogue(DialogueWindowTable.Dialogue.Combine_Not_Enough_Resource, DialogueWindowTable.DefaultTriggerDic);
                if (notEnoughDialogue != null)
                {
                    // The dialogue's placeholder is filled with the name of a fixed item id. "N/A"
                    // is used when the item table has no such entry.
                    ItemTable.Item resourceItem = ItemTable.Find(30300004);
                    if (resourceItem != null)
                    {
                        notEnoughDialogue.ReplaceSymbolOfMessageText(new string[] { resourceItem.name });
                    }
                    else
                    {
                        notEnoughDialogue.ReplaceSymbolOfMessageText(new string[] { "N/A" });
                    }
                }
                return;
            }
            // Read from the label, so it includes the rarity base and every material value added
            // for type 20 mains. For other mains it is the 100 set when the main card was chosen.
            float successRate = getSuccessRate();
            // The ratio is set from the rate shown on the label, so the label text is the single
            // source of the chance rolled later in _ConfirmStrengthening.
            pickSuccessRatio.Set(true, successRate);
            // Cancel only closes the dialogue. Confirm sends the request and keeps the dialogue
            // open until a successful reply closes it.
            UIDialogueWindow dialogue = DialogueWindowTable.ShowDialogue(DialogueWindowTable.Dialogue.StrengthenTips,
                new Dictionary<UIDialogueWindow.EventUsage, UIDialogueWindow.DialogueEventDelegate>()
                {
                    {
                        UIDialogueWindow.EventUsage.Cancel, (__self) =>
                        {
                            __self.Close();
                        }
                    },
                    {
                        UIDialogueWindow.EventUsage.Confirm, (__self) =>
                        {
                            // A confirm while a request is still in flight and not errored is
                            // ignored, so a double tap cannot send two strengthen requests; an
                            // errored frame allows a retry.
                            if (currentStrengthenNetFrame != null && !currentStrengthenNetFrame.isError)
                            {
                                return;
                            }
                            // Materials are taken from the slots, not from
                            // _InConfiguredForMaterialDeckList, so the request lists exactly the
                            // cards shown in the material slots.
                            List<CardTable.Item> __MaterialCardDataList = 
                                ConfigurationList.FindAll((config) =>
                                    {
                                        object parameter = config.GetComponent<UICardIcon>().Parameter;
                                        // Slot "0" holds the main card, so only filled material
                                        // slots become the request's material list; empty slots
                                        // carry a null Parameter and are dropped.
                                        return config.name != "0" && parameter != null;
                                    })
                                .Select((config) => (CardTable.Item)config.GetComponent<UICardIcon>().Parameter)
                                .ToList();
                            // The main card and the materials are sent as owned card entries,
                            // looked up by CardItem reference. Only a true result is handled in
                            // the callback, and the seed argument is not used here.
                            currentStrengthenNetFrame = AMonoSingleton<ServiceFactory>.Instance.GetService<AlchemyService>().PlayStrengthen(
                                ownCardCollection.Find((o) => { return o.CardItem == _MainCardData; }),
                                ownCardCollection.FindAll((o) => { return __MaterialCardDataList.Contains(o.CardItem); }).ToArray(),
                                (r, seed) =>
                                {
                                    if (r)
                                    {
                                        // The animation is shown and bound before its callbacks
                                        // are replaced, and _ConfirmStrengthening runs only from
                                        // OnLastFinished. Local state therefore changes only after
                                        // the player has seen, or skipped, the animation.
                                        _ConfirmAnimation.gameObject.Show();
                                        // The animation object is shared and reused, so the
                                        // level-up handler is added only once to avoid playing the
                                        // effect several times per level.
                                        if (!_ConfirmAnimation.ExpStatus.OnLevelUpList.Contains(_EventOnLevelUp))
                                        {
                                            _ConfirmAnimation.ExpStatus.OnLevelUpList.Add(_EventOnLevelUp);
                                        }
                                        _ConfirmAnimation.Bind(_MainCardData, __MaterialCardDataList.ToArray());
                                        // The exp bound to the animation is recomputed at reply
                                        // time from the still registered materials, so it matches
                                        // the sum the confirm step adds before any buff.
                                        _ConfirmAnimation.ExpStatus.Bind(_MainCardData, TotalRecycleExpOfMaterials);
                                        // Plain assignment on the reused animation, so a skip
                                        // fires the level-up effect once.
                                        _ConfirmAnimation.OnSkipLevelUpWhenExpStatusRunning = () =>
                                            {
                                                if (_ConfirmAnimation.ExpStatus.GainingLevels > 0)
                                                {
                                                    NGUIExtension.Play(_ConfirmAnimation.LevelUpPlayAnimation, true);
                                                    Audio.PlayOneShot(combine.SoundEffects[0]);
                                                }
                                            };
                                        // Plain assignment replaces any earlier finish callback,
                                        // so only the latest strengthen's local state is committed
                                        // when the animation ends.
                                        _ConfirmAnimation.OnLastFinished = () =>
                                            {
                                                Debug.Log("anim last step");
                                                _ConfirmStrengthening();
                                                _ConfirmAnimation.Clear();
                                                _ConfirmAnimation.gameObject.Hide();
                                            };
                                        // The frame is cleared only on success; after a failed
                                        // result it stays set with isError, which the guard above
                                        // treats as retryable.
                                        currentStrengthenNetFrame = null;
                                        __self.Close();
                                    }
                                });
                            GameEvents.AlphaWait(null);
                        }
                    }
                });
            // The dialogue's text and cost fields are filled after ShowDialogue returns, and only
            // when a window was actually created.
            if (dialogue != null)
            {
                if (_MainCardData.GetRelateItem() != null)
                {
                    dialogue.Message2Text = Utils.ChangeKeywordToColor(_MainCardData.GetRelateItem().itemMemo);
                }
                else
                {
                    Debug.LogError($"{this.ToString()} - missing card [id:{_MainCardData.id}, name:{_MainCardData.name}] relate item table");
                }
                dialogue.RenderMaterialIcon(_MainCardData);
                // The cost is shown twice: once in the message placeholder and once in the cost
                // widget as a gold amount.
                dialogue.ReplaceSymbolOfMessageText(new string[] { TotalCostValue.ToString() });
                dialogue.RenderCost(VariableTable.GoldItem, TotalCostValue);
            }
        }

        /// <summary>
        /// Applies the strengthen result locally once the animation finishes: removes materials,
        /// rolls success, adds experience and levels, and charges gold. Returns early when no
        /// material remains or no deck card is configured.
        /// </summary>
        private void _ConfirmStrengthening()
        {
            // The guard checks registered deck entries rather than slots. A slot filled some other
            // way, without a matching deck entry, does not by itself allow the confirm step.
            PanelCombine combine = Parent.GetComponent<PanelCombine>();
            if (_InConfiguredForMaterialDeckList.Count <= 0)
            {
                return;
            }
            Debug.Log($"{this.ToString()}::_ConfirmStrengthening - materails : {_InConfiguredForMaterialDeckList.Count}");
            // gainingLevels and remainExp stay 0 when the success roll fails or the main card type
            // is neither 10 nor 20, so LevelUp then receives zero levels.
            int gainingLevels = 0;
            int __IncreaseExp = 0;
            int remainExp = 0;
            CardExpTable cardExpTable = DataTable<CardExpTable, CardExpTable.Item>.Instance;
            WeaponExpTable weaponExpTable = DataTable<WeaponExpTable, WeaponExpTable.Item>.Instance;
            CardTable.Item __mainData = mainConfigureCardData;
            OwnCardData mainCardData = GetMainOwnCardData();
            // The main icon and the main deck entry are kept so they can be rebound to the updated
            // card data after leveling.
            UICardIcon mainIcon = mainConfigure.GetComponent<UICardIcon>();
            if (_InConfiguredDeck == null)
            {
                return;
            }
            UICardIcon deckIcon = _InConfiguredDeck.GetComponent<UICardIcon>();
            CardTable.Item deckData = (CardTable.Item)deckIcon.Parameter;
            // Experience is summed before each material is removed, since the recycle-exp lookup
            // needs both the material and the main card's current data.
            ForEachConfig((uiCardIcon, uiLabelPrompt, data, config) =>
                {
                    // The main slot and empty slots are skipped. Each filled material slot adds
                    // its exp first and is then consumed.
                    CardTable.Item materialData = (CardTable.Item)data;
                    if (config.name != "0" && materialData != null)
                    {
                        int addition = Table<RecycleExpTable>().GetAdditionExpFollowVarTableRule(materialData, __mainData);
                        if (addition <= -1)
                        {
                            addition = 0;
                        }
                        __IncreaseExp += addition;
                        // A material counts toward limit break and is unbound only when the player
                        // collection actually removed it; its exp is already added regardless.
                        if (playerCollection.RemoveItem(materialData))
                        {
                            if (materialData.IsLimitBreakMaterial(__mainData.GetCardType()))
                            {
                                mainCardData.CurrentLimitBreakLevel += VariableTable.GetLimitBreakLevel(__mainData.rarity);
                            }
                            // The deck entry is matched by the same Parameter reference as the
                            // slot, so it must be found before detachConfigure clears the slot.
                            GameObject materialDeck = _InConfiguredForMaterialDeckList.Find((d) => { return d.GetComponent<UICardIcon>().Parameter == data; });
                            if (materialDeck != null)
                            {
                                NGUITools.Destroy(materialDeck);
                            }
                            detachConfigure(config);
                        }
                    }
                });
            int targetExp = getCurrentTargetExp(__mainData);
            // The success roll happens after the materials are consumed, so a failed roll still
            // spends materials and gold but adds no experience.
            if (pickSuccessRatio.Generate())
            {
                // Only the exp total is boosted by buffs: type 20 mains use the forging experience
                // buff and type 10 mains use the strengthen experience buff. When GetBaffFactor
                // returns no value, the raw total is used.
                if (__mainData.cardType == 20)
                {
                    float? factor = ItemBaffAbilityCollection.GetBaffFactor(ItemBaffType.Forging_Experience);
                    if (factor.HasValue)
                    {
                        // The boost rounds up; for example 105 exp with a factor of 1.1 gives
                        // Ceil(115.5) = 116.
                        __IncreaseExp = (int)Mathf.Ceil(__IncreaseExp * factor.Value);
                    }
                }
                else if (__mainData.cardType == 10)
                {
                    // Rounds up the same way as the forging buff. For example, 60 exp with a
                    // factor of 1.25 gives Ceil(75) = 75.
                    float? factor = ItemBaffAbilityCollection.GetBaffFactor(ItemBaffType.Strengthen_Experience);
                    if (factor.HasValue)
                    {
                        __IncreaseExp = (int)Mathf.Ceil(__IncreaseExp * factor.Value);
                    }
                }
                // The exp table is chosen by main card type: CardExpTable for type 10 and
                // WeaponExpTable for type 20. Any other type only logs an error and gains nothing.
                switch (__mainData.cardType)
                {
                    case 10:
                        gainingLevels = cardExpTable.GetGainingLevels(__mainData, __IncreaseExp, out remainExp);
                        // Stored exp is the next level's threshold minus the remainder from the
                        // table, so it depends on the table's meaning of remainExp; a level 5 card
                        // gaining 2 levels reads the threshold for level 7.
                        mainCardData.CurrentExp = cardExpTable.GetTargetExp(__mainData.lv + gainingLevels, __mainData.rarity) - remainExp;
                        break;
                    case 20:
                        gainingLevels = weaponExpTable.GetGainingLevels(__mainData, __IncreaseExp, out remainExp);
                        mainCardData.CurrentExp = weaponExpTable.GetTargetExp(__mainData.lv + gainingLevels, __mainData.rarity) - remainExp;
                        break;
                    default:
                        Debug.LogError($"{this.ToString()}::_ConfirmStrengthening - unrecognize 1 card 'id:{__mainData.id}, name:{__mainData.name}, cardtype:{__mainData.cardType}' for lv up");
                        break;
                }
                // Receives the owned card entry, not the table item. __mainData is then re-read
                // for its level and exp by the calls below.
                Singleton<CardLevelUp>.Instance.LevelUp(mainCardData, gainingLevels);
                // Recomputed after LevelUp because the target exp depends on the new level.
                targetExp = getCurrentTargetExp(__mainData);
            }
            // The bar is reset with no preview portion, because every material has just been
            // detached and none is still counted.
            setExpProgressTotalExp(targetExp);
            setExpProgressOccupy(__mainData.exp, 0);
            // Rebinding the main slot, the main deck entry and both previews makes them show the
            // level and exp after the strengthen.
            mainIcon.Bind(__mainData);
            deckIcon.Bind(deckData);
            SimpleCardView.Bind(__mainData);
            CardFieldView.Bind(__mainData);
            combine.SelectCardData = __mainData;
            // The gold label and stored gold are both lowered by the cost before TotalCostValue is
            // reset to zero below; reversing the order would charge nothing.
            ownItemCollection.SetGold(TotalGoldValue = TotalGoldValue - _TotalCostValue);
            // Hides the slot prompt decorations again, since each detach above turned its slot's
            // prompt back on.
            activeConfigDecoration(false);
            TotalCostValue = 0;
            // Refreshes the deck list after destroyed material entries have been removed from it,
            // so the list lays out without them.
            DeckList.Refresh(false);
            viewPlayerWarehouse();
        }

        /// <summary>
        /// Works only after PanelCombine is initialized. A main card without a related item resets
        /// the evolution tab and stops. Otherwise it broadcasts "TransformHandler", whose onBegin
        /// switches PanelCombine to the Evolution part with this main card as its parameter.
        /// </summary>
        private void _EventTransformEvolution()
        {
            if (AMonoSingleton<PanelCombine>.Instance.IsInitialized)
            {
                CardTable.Item _MainCardData = mainConfigureCardData;
                if (_MainCardData.GetRelateItem() == null)
                {
                    Debug.LogWarning($"{this.ToString()}::_EventTransformEvolution - card data [id:{_MainCardData.id}, name:{_MainCardData.name}] evolu isn`t match a relationship item data");
                    defaultEvoluStatus(false);
                    return;
                }
                Messenger.Broadcast<EventArgs>("TransformHandler", new TransformParameter()
                {
                    onBegin = () =>
                    {
                        AMonoSingleton<PanelCombine>.Instance.CurrentPart = PanelCombine.Part.Evolution;
                        AMonoSingleton<PanelCombine>.Instance.SetParameter(PanelCombine.Part.Evolution, _MainCardData);
                        if (_MainCardData == null)
                        {
                            Debug.LogWarning($"{this} - main configure parameter is null");
                        }
                    },
                    onEnd = () =>
                    {
                    }
                });
            }
        }

        /// <summary>
        /// Does nothing until a main card exists. It moves the highlight from the main slot and the
        /// previous material slot to this one, and stages the slot, so the next deck press fills it
        /// on the following Update.
        /// </summary>
        private void EventClickMaterialConfiguration(GameObject config)
        {
            if (config == null)
            {
                return;
            }
            CardTable.Item mainData = mainConfigureCardData;
            if (mainData != null)
            {
                UICardIcon configIcon = config.GetComponentInChildren<UICardIcon>(true);
                mainConfigure.GetComponentInChildren<UICardIcon>(true).selected = false;
                if (_SelectMaterialConfigure != null)
                {
                    _SelectMaterialConfigure.GetComponentInChildren<UICardIcon>(true).selected = false;
                }
                if (configIcon != null)
                {
                    configIcon.selected = true;
                }
                _PlayMaterialConfigure = true;
                _PlayMainConfigure = false;
                _SelectMaterialConfigure = config;
            }
        }

        /// <summary>
        /// Empties the clicked slot and drops any staged selection, so a pending material placement
        /// does not go through after the slot is cleared.
        /// </summary>
        private void EventDoubleClickMaterialConfiguration(GameObject config)
        {
            if (config == null)
            {
                return;
            }
            _PlayMaterialConfigure = false;
            _SelectMaterialConfigure = null;
            if (_SelectDeckForConfigure != null)
            {
                _SelectDeckForConfigure.GetComponent<UICardIcon>().selected = false;
            }
            _SelectDeckForConfigure = null;
            _renderStrengthenCostNow = true;
            detachConfigure(config);
        }

        /// <summary>
        /// Highlights the main slot and sets _PlayMainConfigure without clearing
        /// _SelectDeckForConfigure. If a deck card was pressed earlier, _ListenMainConfigure tries
        /// to make it the main card on the next Update, subject to its type and slot checks.
        /// </summary>
        private void EventClickMainConfiguration(GameObject config)
        {
            if (config == null)
            {
                return;
            }
            UICardIcon configIcon = config.GetComponent<UICardIcon>();
            if (configIcon != null)
            {
                configIcon.selected = true;
            }
            if (_SelectMaterialConfigure != null)
            {
                _SelectMaterialConfigure.GetComponentInChildren<UICardIcon>(true).selected = false;
            }
            CardTable.Item mainData = mainConfigureCardData;
            if (mainData != null)
            {
                SimpleCardView.Bind(mainData);
                CardFieldView.Bind(mainData);
                Debug.Log($"click main configuration data -> id'{mainData.id}': name'{mainData.name}': type'{mainData.cardType}'");
            }
            _PlayMainConfigure = true;
            _SelectMaterialConfigure = null;
        }

        /// <summary>
        /// Removes the main card and every material and returns all of the deck entries involved to
        /// a selectable state. It needs _InConfiguredDeck, the record of which deck entry backs the
        /// main slot.
        /// </summary>
        private void EventDoubleClickMainConfiguration(GameObject config)
        {
            if (config == null)
            {
                return;
            }
            if (_InConfiguredDeck == null)
            {
                Debug.LogWarning($"{this.ToString()}::EventDoubleClickMainConfiguration - unexpect error.");
                return;
            }
            CardTable.Item mainData = mainConfigureCardData;
            if (mainData != null)
            {
                UICardIcon deckIcon = _InConfiguredDeck.GetComponent<UICardIcon>();
                if (deckIcon.prompt == UICardIcon.Prompt.Choosing)
                {
                    deckIcon.prompt = UICardIcon.Prompt.None;
                }
                deckIcon.disabled = false;
                deckIcon.selected = false;
                // Deck entries are re-enabled here because detachAllConfigure below only touches
                // entries it can still match to a slot Parameter.
                for (int i = 0; i < _InConfiguredForMaterialDeckList.Count; i++)
                {
                    GameObject materialDeck = _InConfiguredForMaterialDeckList[i];
                    if (materialDeck == null)
                    {
                        continue;
                    }
                    UICardIcon materialIcon = materialDeck.GetComponent<UICardIcon>();
                    if (materialIcon.prompt == UICardIcon.Prompt.Choosing)
                    {
                        materialIcon.prompt = UICardIcon.Prompt.None;
                    }
                    materialIcon.disabled = false;
                }
                detachAllConfigure();
                // mainData was captured before detaching, so the bar goes back to the removed main
                // card's own exp and drops the material preview.
                setCurrentCardExpStatus(mainData);
                activeConfigDecoration(true);
                // Shows every deck entry again, undoing the material-type filter that
                // ShowCardItemForMain applied.
                ShowAllCardItem();
                _SelectDeckForConfigure = null;
                _SelectMaterialConfigure = null;
                _PlayMainConfigure = false;
                _PlayMaterialConfigure = false;
                _renderStrengthenCostNow = true;
                _InConfiguredDeck = null;
                _InConfiguredForMaterialDeckList.Clear();
                ActiveQuickBtn(false);
                defaultEvoluStatus(false);
            }
        }

        /// <summary>
        /// Fired on press down. It moves the highlight, stages the card for the listeners and, only
        /// while no main card is set, shows it in the previews together with its exp.
        /// </summary>
        private void EventClickCardFromDeck(GameObject c)
        {
            if (c == null)
            {
                return;
            }
            UICardIcon uiCardIcon = c.GetComponent<UICardIcon>();
            if (uiCardIcon == null)
            {
                return;
            }
            CardTable.Item cardData = (CardTable.Item)uiCardIcon.Parameter;
            if (cardData == null)
            {
                return;
            }
            if (_SelectDeckForConfigure != null)
            {
                UICardIcon selectedIcon = _SelectDeckForConfigure.GetComponent<UICardIcon>();
                selectedIcon.selected = false;
            }
            uiCardIcon.selected = true;
            _SelectDeckForConfigure = c;
            if (mainConfigureCardData == null)
            {
                setCurrentCardExpStatus(cardData);
                // The nickname title is shown on the artwork only for type 10 cards and hidden for
                // all other types.
                if (cardData.cardType == 10)
                {
                    SimpleCardView.ActiveComposition(UICardIcon.Composition.TitleNickName, true);
                }
                else
                {
                    SimpleCardView.ActiveComposition(UICardIcon.Composition.TitleNickName, false);
                }
                string largeIconName = cardData.GetLargeIconFileName();
                // The previous large icon file is released only when a different file is about to
                // be shown. Pressing card A and then card B releases A's file, while pressing the
                // same card again releases nothing.
                if (!string.IsNullOrEmpty(LastLargeIconName) && largeIconName != LastLargeIconName)
                {
                    FileLoader.Release(new List<string>() { LastLargeIconName });
                }
                LastLargeIconName = largeIconName;
                SimpleCardView.Bind(cardData);
                CardFieldView.Bind(cardData);
            }
        }

        /// <summary>
        /// Only stages a card; the Update listeners do the actual placement. With no main card it
        /// stages the card as main if its type is allowed. Otherwise it checks the material rules
        /// and stages the card into the first empty slot, and does nothing when all slots are full.
        /// </summary>
        private void EventDoubleClickCardFromDeck(GameObject c)
        {
            if (c == null)
            {
                return;
            }
            UICardIcon uiCardIcon = c.GetComponent<UICardIcon>();
            if (uiCardIcon == null)
            {
                return;
            }
            CardTable.Item cardData = (CardTable.Item)uiCardIcon.Parameter;
            if (cardData == null)
            {
                return;
            }
            PanelCombine combine = Parent.GetComponent<PanelCombine>();
            CardTable.Item mainData = mainConfigureCardData;
            if (mainData == null)
            {
                if (GenericUtils.Contains(combine.StrengtheningAsMainCardTypeArray, cardData.cardType))
                {
                    _PlayMainConfigure = true;
                    _SelectDeckForConfigure = c;
                }
            }
            else
            {
                if (!combine.CheckOnMaterial(cardData))
                {
                    return;
                }
                if (!combine.ContainMaterialForStrengthen(mainData.cardType, cardData.cardType))
                {
                    return;
                }
                GameObject emptyConfig = FindConfig(null);
                if (emptyConfig != null)
                {
                    _PlayMaterialConfigure = true;
                    _SelectDeckForConfigure = c;
                    _SelectMaterialConfigure = emptyConfig;
                }
            }
        }
        #endregion

        #region listen
        /// <summary>
        /// Runs each frame and applies a main-card choice staged by a deck double click; it does
        /// nothing unless both the selection and the flag are set.
        /// </summary>
        private void _ListenMainConfigure()
        {
            // Needs both the staged deck card and the main flag. When any check below fails it
            // returns without clearing them, so the same staging is checked again on every later
            // frame.
            if (_SelectDeckForConfigure != null && _PlayMainConfigure)
            {
                PanelCombine combine = Parent.GetComponent<PanelCombine>();
                UICardIcon selectIcon = _SelectDeckForConfigure.GetComponent<UICardIcon>();
                if (selectIcon == null)
                {
                    return;
                }
                CardTable.Item selectData = (CardTable.Item)selectIcon.Parameter;
                if (selectData == null)
                {
                    return;
                }
                // Choosing the card that is already main changes nothing.
                if (mainConfigureCardData == selectData)
                {
                    return;
                }
                if (!GenericUtils.Contains(combine.StrengtheningAsMainCardTypeArray, selectData.cardType))
                {
                    return;
                }
                // A card that currently fills a material slot cannot also become the main card.
                if (FindConfig(selectData) != null)
                {
                    return;
                }
                // Choosing a new main card first frees the old main deck entry and all material
                // entries, so no deck card stays disabled for a slot that is about to be cleared.
                if (_InConfiguredDeck != null)
                {
                    UICardIcon deckIcon = _InConfiguredDeck.GetComponent<UICardIcon>();
                    if (deckIcon.prompt == UICardIcon.Prompt.Choosing)
                    {
                        deckIcon.prompt = UICardIcon.Prompt.None;
                    }
                    deckIcon.disabled = false;
                }
                if (_InConfiguredForMaterialDeckList.Count > 0)
                {
                    for (int i = 0; i < _InConfiguredForMaterialDeckList.Count; i++)
                    {
                        GameObject materialDeck = _InConfiguredForMaterialDeckList[i];
                        if (materialDeck == null)
                        {
                            continue;
                        }
                        UICardIcon materialIcon = materialDeck.GetComponent<UICardIcon>();
                        if (materialIcon.prompt == UICardIcon.Prompt.Choosing)
                        {
                            materialIcon.prompt = UICardIcon.Prompt.None;
                        }
                        materialIcon.disabled = false;
                    }
                    _InConfiguredForMaterialDeckList.Clear();
                }
                // The new main deck entry is disabled and marked Choosing, which keeps it from
                // being picked again as a material.
                selectIcon.selected = false;
                if (selectIcon.prompt == UICardIcon.Prompt.None)
                {
                    selectIcon.prompt = UICardIcon.Prompt.Choosing;
                }
                selectIcon.disabled = true;
                selectIcon.selected = false;
                _InConfiguredDeck = _SelectDeckForConfigure;
                SimpleCardView.Bind(selectData);
                CardFieldView.Bind(selectData);
                detachAllConfigure();
                // Attaching to the main slot, named "0", resets the exp bar to the new main card.
                // Because the material slots are already detached, no old preview remains.
                attachConfigure(mainConfigure, selectData);
                activeConfigDecoration(false);
                // Filters the deck list to the card types this main card accepts as material.
                ShowCardItemForMain(selectData);
                combine.SelectCardData = selectData;
                ActiveQuickBtn(true);
                // Weapon-type mains start at a rarity-based rate and materials add to it; other
                // mains always show 100%.
                if (selectData.cardType == 20)
                {
                    setSuccessRate(VariableTable.GetSuccessRate(selectData.rarity));
                }
                else
                {
                    setSuccessRate(100f);
                }
                // Cost and evolution state are recomputed on the next Update through these flags
                // rather than immediately.
                _renderStrengthenCostNow = true;
                _renderMainEvoluNow = true;
                _SelectDeckForConfigure = null;
                _PlayMainConfigure = false;
            }
        }

        /// <summary>
        /// Runs each frame and places the staged deck card into the staged material slot, then
        /// clears the staging fields so it applies once.
        /// </summary>
        private void _ListenMaterialConfigure()
        {
            // Needs a staged deck card, a staged slot and the material flag, which together come
            // from either a deck double click or a slot click followed by a deck press.
            if (_SelectDeckForConfigure != null && _SelectMaterialConfigure != null && _PlayMaterialConfigure)
            {
                PanelCombine combine = Parent.GetComponent<PanelCombine>();
                UICardIcon deckIcon = _SelectDeckForConfigure.GetComponent<UICardIcon>();
                if (deckIcon == null)
                {
                    return;
                }
                CardTable.Item deckData = (CardTable.Item)deckIcon.Parameter;
                CardTable.Item mainData = mainConfigureCardData;
                if (deckData == null)
                {
                    return;
                }
                UICardIcon configIcon = _SelectMaterialConfigure.GetComponent<UICardIcon>();
                // If the slot already holds this very card, nothing happens.
                if (configIcon == null || configIcon.Parameter == deckIcon.Parameter)
                {
                    return;
                }
                CardTable.Item configData = (CardTable.Item)configIcon.Parameter;
                // A card that already fills any slot, main or material, cannot fill a second one.
                if (FindConfig(deckData) != null)
                {
                    return;
                }
                // The material check here is the same one used when the card is double clicked,
                // since slots can also be filled from the listener.
                if (!combine.ContainMaterialForStrengthen(mainData.cardType, deckData.cardType))
                {
                    return;
                }
                // A card rejected as material also cancels the pending slot selection so the next
                // frame does not retry it.
                if (!combine.CheckOnMaterial(deckData))
                {
                    configIcon.selected = false;
                    _PlayMaterialConfigure = false;
                    _SelectMaterialConfigure = null;
                    return;
                }
                ItemTable.Item deckItem = deckData.GetRelateItem();
                // Only main cards of type 20 use material-based success rates; swapping a material
                // first subtracts the replaced one's item value, then adds the new one.
                if (mainData.cardType == 20)
                {
                    // Example: a type 20 main starting at 30%, where the slot's old item has value
                    // 10 and the new card's item has value 15, ends at 30 - 10 + 15 = 35%.
                    if (configData != null)
                    {
                        ItemTable.Item configItem = configData.GetRelateItem();
                        if (configItem != null)
                        {
                            accumulateSuccessRate(-configItem.value);
                        }
                    }
                    if (deckItem != null)
                    {
                        accumulateSuccessRate(deckItem.value);
                    }
                }
                // Attach runs while _PlayMaterialConfigure and _SelectDeckForConfigure are still
                // set, because attachConfigure uses them to register this deck entry. Clearing
                // them first would leave the slot filled with no matching deck entry.
                attachConfigure(_SelectMaterialConfigure, deckData);
                configIcon.selected = false;
                deckIcon.disabled = true;
                deckIcon.selected = false;
                // The deck entry shows Choosing and is disabled while it backs a slot; detach or a
                // new main choice undoes this.
                deckIcon.prompt = UICardIcon.Prompt.Choosing;
                _renderStrengthenCostNow = true;
                _SelectDeckForConfigure = null;
                _SelectMaterialConfigure = null;
                _PlayMaterialConfigure = false;
            }
        }

        /// <summary>
        /// The confirm button is enabled only while at least one material is configured; the check
        /// runs every frame.
        /// </summary>
        private void _ListenOtherStatus()
        {
            // The button's state is written only when it changes, so an unchanged state triggers
            // no UIButton update.
            if (StrengthenConfirmBtn != null)
            {
                UIButton confirmButton = null;
                confirmButton = StrengthenConfirmBtn.GetComponent<UIButton>();
                if (_InConfiguredForMaterialDeckList.Count > 0)
                {
                    if (confirmButton != null && !confirmButton.isEnabled)
                    {
                        confirmButton.isEnabled = true;
                    }
                }
                else if (confirmButton != null && confirmButton.isEnabled)
                {
                    confirmButton.isEnabled = false;
                }
            }
            // Because Update runs this after both configure listeners, a slot change made earlier
            // in the same frame is priced in that frame.
            if (_renderStrengthenCostNow)
            {
                getStrengthenTotalCost();
                _renderStrengthenCostNow = false;
            }
            if (_renderMainEvoluNow)
            {
                if (mainConfigureCardData != null)
                {
                    _CouldEvolu(mainConfigureCardData);
                }
                _renderMainEvoluNow = false;
            }
        }

        /// <summary>
        /// Returns true when player data exists, the card type can be a strengthen main, the card
        /// has a related item, and the alchemy table lists at least one entry with that item as its
        /// main. The evolution tab is set to match the result.
        /// </summary>
        private bool _CouldEvolu(CardTable.Item data)
        {
            if (data != null)
            {
                PanelCombine combine = Parent.GetComponent<PanelCombine>();
                if (playerData == null)
                {
                    return false;
                }
                if (GenericUtils.Contains(combine.StrengtheningAsMainCardTypeArray, data.cardType))
                {
                    ItemTable.Item relateItem = data.GetRelateItem();
                    if (relateItem != null)
                    {
                        AlchemyTable.Item[] alchemyItems = DataTable<AlchemyTable, AlchemyTable.Item>.Instance.FindAllByMain(relateItem.id);
                        if (alchemyItems != null && alchemyItems.Length > 0)
                        {
                            defaultEvoluStatus(true);
                            return true;
                        }
                    }
                }
            }
            defaultEvoluStatus(false);
            return false;
        }
        #endregion

        #region status
        /// <summary>
        /// Enables or disables quick strengthen. It is on only while a main card is chosen.
        /// </summary>
        private void ActiveQuickBtn(bool s)
        {
            if (QuickBtn != null)
            {
                QuickBtn.isEnabled = s;
            }
        }

        /// <summary>
        /// Returns 0 for null or for types other than 10 and 20, so callers then set the bar's
        /// Total to 0.
        /// </summary>
        private int getCurrentTargetExp(CardTable.Item cardData)
        {
            if (cardData != null)
            {
                switch (cardData.cardType)
                {
                    case 10:
                        return DataTable<CardExpTable, CardExpTable.Item>.Instance.GetTargetExp(cardData);
                    case 20:
                        return DataTable<WeaponExpTable, WeaponExpTable.Item>.Instance.GetTargetExp(cardData);
                    default:
                        Debug.LogWarning($"{this.ToString()}::getCurrentTargetExp - unrecognize card 'id:{cardData.id}, name:{cardData.name}, cardtype:{cardData.cardType}' for lv up");
                        break;
                }
            }
            return 0;
        }

        /// <summary>
        /// Null input leaves the bar unchanged. Types other than 10 and 20 clear it, and types 10
        /// and 20 show current exp against the level threshold with no preview.
        /// </summary>
        private void setCurrentCardExpStatus(CardTable.Item cardData)
        {
            if (cardData != null)
            {
                switch (cardData.cardType)
                {
                    case 10:
                        setExpProgressOccupy(cardData.exp, 0);
                        setExpProgressTotalExp(DataTable<CardExpTable, CardExpTable.Item>.Instance.GetTargetExp(cardData));
                        break;
                    case 20:
                        setExpProgressOccupy(cardData.exp, 0);
                        setExpProgressTotalExp(DataTable<WeaponExpTable, WeaponExpTable.Item>.Instance.GetTargetExp(cardData));
                        break;
                    default:
                        resetExpProgress();
                        break;
                }
            }
        }

        private void setExpProgressTotalExp(int exp)
        {
            if (expProgress != null)
            {
                expProgress.Total = exp;
            }
        }

        /// <summary>
        /// Both occupancies start from the same origin. For example, origin 300 with extra 0 gives
        /// Occupy1 = Occupy2 = 300, and later material attaches move only Occupy2.
        /// </summary>
        private void setExpProgressOccupy(int origin, int extra)
        {
            if (expProgress != null)
            {
                expProgress.Occupy1 = origin;
                expProgress.Occupy2 = origin + extra;
            }
        }

        /// <summary>
        /// Moves only the preview portion. Attaching a material worth 50 after one worth 30 takes
        /// Occupy2 from 300 to 330 and then to 380.
        /// </summary>
        private void accumulateExpProgressOccupy2(int extraAccumulate)
        {
            if (expProgress != null)
            {
                expProgress.Occupy2 += extraAccumulate;
            }
        }

        private void resetExpProgress()
        {
            if (expProgress != null)
            {
                expProgress.Clear();
            }
        }

        /// <summary>
        /// Writes "0%" directly, so getSuccessRate returns 0 until a main card sets a new rate.
        /// </summary>
        private void resetSuccessRate()
        {
            if (successRateLabel != null)
            {
                successRateLabel.text = "0%";
            }
        }

        /// <summary>
        /// Returns 0 when the label is missing or its text cannot be parsed, and _EventStrengthen
        /// then sets the success ratio from that 0.
        /// </summary>
        private float getSuccessRate()
        {
            if (successRateLabel != null)
            {
                float rate = 0f;
                string text = successRateLabel.text;
                // The rate is read back from the label by dropping the trailing "%"; "75%" gives
                // 75, and an empty or one-character label gives 0.
                if (!string.IsNullOrEmpty(text) && text.Length > 1 && float.TryParse(successRateLabel.text.Substring(0, text.Length - 1), out rate))
                {
                    return rate;
                }
            }
            return 0f;
        }

        /// <summary>
        /// Adds a signed delta to the rate read from the label and writes it back. "40%" plus 15
        /// becomes "55%" and "55%" minus 20 becomes "35%". The result is not clamped.
        /// </summary>
        private void accumulateSuccessRate(float r)
        {
            if (successRateLabel != null)
            {
                float rate = 0f;
                string text = successRateLabel.text;
                if (!string.IsNullOrEmpty(text) && text.Length > 1)
                {
                    // A failed parse leaves the rate at 0, so the change starts from zero rather
                    // than the broken text.
                    float.TryParse(text.Substring(0, text.Length - 1), out rate);
                }
                // The rate is kept as a float and rewritten through its default string form, so a
                // whole number such as 55 shows as "55%" with no decimal part.
                rate += r;
                successRateLabel.text = rate + "%";
            }
        }

        private void setSuccessRate(float r)
        {
            if (successRateLabel != null)
            {
                // Only the direct setter clamps at zero; accumulateSuccessRate can push the label
                // below 0 when items are removed.
                if (r < 0f)
                {
                    r = 0f;
                }
                successRateLabel.text = r + "%";
            }
        }

        /// <summary>
        /// Makes every deck entry visible again and scrolls the list back to its start.
        /// </summary>
        private void ShowAllCardItem()
        {
            Debug.Log($"{this.ToString()}::ShowAllCardItem");
            if (DeckList == null)
            {
                return;
            }
            DeckList.SetAllElementActive(true);
            DeckList.ResetPosition();
        }

        /// <summary>
        /// Hides deck entries whose type the main card's rule does not accept as material. When no
        /// rule matches the main card's type, or the rule has no material list, the deck list is
        /// left unchanged.
        /// </summary>
        private void ShowCardItemForMain(CardTable.Item mainData)
        {
            if (DeckList == null)
            {
                return;
            }
            PanelCombine combine = Parent.GetComponent<PanelCombine>();
            List<PanelCombine.StrengtheningCardTypeRule> rules = combine.StrengtheningCardTypeRuleList;
            if (mainData != null && rules != null)
            {
                BetterList<Transform> elements = DeckList.GetElementBetterList(true);
                // Uses the first rule whose AsMainCardType equals the main card's type.
                PanelCombine.StrengtheningCardTypeRule rule = rules.Find((r) => { return r.AsMainCardType == mainData.cardType; });
                if (rule == null)
                {
                    return;
                }
                List<int> materialCardTypes = rule.AsMaterialCardTypeList;
                if (materialCardTypes == null)
                {
                    return;
                }
                if (elements != null)
                {
                    for (int i = 0; i < elements.size; i++)
                    {
                        Transform element = elements[i];
                        UICardIcon uiCardIcon = element.GetComponent<UICardIcon>();
                        CardTable.Item cardData = (CardTable.Item)uiCardIcon.Parameter;
                        if (cardData != null && materialCardTypes.Contains(cardData.cardType))
                        {
                            NGUITools.SetActive(element.gameObject, true);
                        }
                        else
                        {
                            NGUITools.SetActive(element.gameObject, false);
                        }
                    }
                    DeckList.ResetPosition();
                }
            }
        }

        /// <summary>
        /// Registered once on the shared animation's OnLevelUpList. For a non-null status it plays
        /// the level-up animation, and it plays the first combine sound effect when that sound
        /// exists.
        /// </summary>
        private void _EventOnLevelUp(UISimpleExpStatus simpleExpStatus)
        {
            if (simpleExpStatus != null)
            {
                NGUIExtension.Play(_ConfirmAnimation.LevelUpPlayAnimation, true);
                if (Parent.GetComponent<PanelCombine>().SoundEffects != null && Parent.GetComponent<PanelCombine>().SoundEffects[0] != null)
                {
                    Audio.PlayOneShot(Parent.GetComponent<PanelCombine>().SoundEffects[0]);
                }
            }
        }

        /// <summary>
        /// Returns the cost it also writes to TotalCostValue. Only materials whose deck entry still
        /// holds a Parameter are counted.
        /// </summary>
        private int getStrengthenTotalCost()
        {
            TotalCostValue = 0;
            // TotalCostValue is reset first, so without a main card the displayed cost is always
            // zero.
            if (mainConfigureCardData == null || _InConfiguredForMaterialDeckList == null)
            {
                return 0;
            }
            List<GameObject> materials = _InConfiguredForMaterialDeckList.FindAll((m) =>
                {
                    if (m != null)
                    {
                        UICardIcon uiCardIcon = m.GetComponent<UICardIcon>();
                        return uiCardIcon != null && uiCardIcon.Parameter != null;
                    }
                    return false;
                });
            // Cost grows with the main card's level and the number of filled materials; a level 12
            // main with 3 materials and a per-material cost of 50 costs 12 * 3 * 50 = 1800.
            TotalCostValue = mainConfigureCardData.lv * materials.Count * VariableTable.AlchemyMaterialPerCost;
            // A level 1 main with one material costs exactly VariableTable.AlchemyMaterialPerCost;
            // with no materials the cost is 0 whatever the level.
            return TotalCostValue;
        }
        #endregion

        #region configure
        /// <summary>
        /// Binds a card into a slot, which must have a "label_prompt" child and a UICardIcon;
        /// otherwise it does nothing. On success the prompt is hidden, so a filled slot shows only
        /// the card.
        /// </summary>
        private void attachConfigure(GameObject config, DataItem data)
        {
            if (config != null && data != null && data is CardTable.Item)
            {
                string promptName = "label_prompt";
                CardTable.Item cardData = (CardTable.Item)data;
                Transform prompt = config.transform.Find(promptName);
                UICardIcon uiCard = config.GetComponent<UICardIcon>();
                if (prompt == null)
                {
                    return;
                }
                if (uiCard == null)
                {
                    return;
                }
                // For material slots the deck entry that backed the slot's previous card is
                // released and its exp preview is taken back before the new card's exp is added,
                // so the preview bar is not counted twice.
                if (config.name != "0")
                {
                    // The slot's previous card is read before Bind replaces it, so its deck entry
                    // can be released and its exp preview removed.
                    CardTable.Item oldData = (CardTable.Item)uiCard.Parameter;
                    GameObject oldDeck = _InConfiguredForMaterialDeckList.Find((o) =>
                        {
                            if (o != null)
                            {
                                UICardIcon icon = o.GetComponent<UICardIcon>();
                                if (icon != null)
                                {
                                    return icon.Parameter == uiCard.Parameter;
                                }
                            }
                            return false;
                        });
                    if (oldDeck != null)
                    {
                        UICardIcon oldIcon = oldDeck.GetComponent<UICardIcon>();
                        if (oldIcon.prompt == UICardIcon.Prompt.Choosing)
                        {
                            oldIcon.prompt = UICardIcon.Prompt.None;
                            oldIcon.disabled = false;
                        }
                        _InConfiguredForMaterialDeckList.Remove(oldDeck);
                    }
                    // A deck card staged for this slot is registered as a material. A card only
                    // pressed is not, so quick strengthen adds its own entries.
                    if (_PlayMaterialConfigure && _SelectDeckForConfigure != null && !_InConfiguredForMaterialDeckList.Contains(_SelectDeckForConfigure))
                    {
                        _InConfiguredForMaterialDeckList.Add(_SelectDeckForConfigure);
                    }
                    if (oldData != null)
                    {
                        // Example: replacing a material worth 30 exp with one worth 50 moves
                        // Occupy2 by -30 and then +50, a net change of +20.
                        accumulateExpProgressOccupy2(-DataTable<RecycleExpTable, RecycleExpTable.Item>.Instance.GetAdditionExpFollowVarTableRule(oldData, mainConfigureCardData));
                    }
                    accumulateExpProgressOccupy2(DataTable<RecycleExpTable, RecycleExpTable.Item>.Instance.GetAdditionExpFollowVarTableRule(cardData, mainConfigureCardData));
                }
                else
                {
                    // Slot "0" is the main card, so it resets the exp bar to that card's own
                    // progress.
                    setCurrentCardExpStatus(cardData);
                }
                // Binding the main slot through this method, with slot name "0", makes it the
                // source for mainConfigureCardData.
                uiCard.CheckInitValid();
                uiCard.Bind(cardData);
                NGUITools.SetActive(prompt.gameObject, false);
            }
        }

        /// <summary>
        /// Clears one slot. It releases the deck entry paired with it, removes the slot's exp
        /// preview and, for type 20 mains, its success-rate value, then clears the icon and shows
        /// the slot's prompt again.
        /// </summary>
        private void detachConfigure(GameObject config)
        {
            if (config != null)
            {
                string promptName = "label_prompt";
                Transform prompt = config.transform.Find(promptName);
                UICardIcon uiCard = config.GetComponent<UICardIcon>();
                if (prompt == null)
                {
                    return;
                }
                if (uiCard == null)
                {
                    return;
                }
                // The paired deck entry is found while the slot still holds its Parameter, before
                // uiCard.Clear at the end removes it.
                GameObject deck = _InConfiguredForMaterialDeckList.Find((o) =>
                    {
                        if (o == null)
                        {
                            return false;
                        }
                        return o.GetComponent<UICardIcon>().Parameter == uiCard.Parameter;
                    });
                if (deck != null)
                {
                    UICardIcon deckIcon = deck.GetComponent<UICardIcon>();
                    if (deckIcon.prompt == UICardIcon.Prompt.Choosing)
                    {
                        deckIcon.prompt = UICardIcon.Prompt.None;
                    }
                    deckIcon.disabled = false;
                    deckIcon.selected = false;
                    _InConfiguredForMaterialDeckList.Remove(deck);
                }
                // As attaching adds it, the success-rate value is removed only for type 20 mains.
                if (config.name != "0")
                {
                    // The exp lookup uses the main card that is current at the time of the call;
                    // while all slots are being detached, the main slot may already be cleared.
                    CardTable.Item cardData = (CardTable.Item)uiCard.Parameter;
                    if (cardData != null)
                    {
                        int addition = DataTable<RecycleExpTable, RecycleExpTable.Item>.Instance.GetAdditionExpFollowVarTableRule(cardData, mainConfigureCardData);
                        accumulateExpProgressOccupy2(-addition);
                        ItemTable.Item relateItem = cardData.GetRelateItem();
                        if (relateItem != null && mainConfigureCardData != null && mainConfigureCardData.cardType == 20)
                        {
                            accumulateSuccessRate(-relateItem.value);
                        }
                    }
                }
                uiCard.Clear();
                NGUITools.SetActive(prompt.gameObject, true);
            }
        }

        /// <summary>
        /// Compares each slot's Parameter by reference, including the main slot, so a card that is
        /// already main also counts as configured.
        /// </summary>
        private bool ContainConfigures(object data)
        {
            if (ConfigurationList != null)
            {
                for (int i = 0; i < ConfigurationList.Count; i++)
                {
                    GameObject config = ConfigurationList[i];
                    if (config.GetComponent<UICardIcon>().Parameter == data)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Detaches the slots in ConfigurationList order, main slot included.
        /// </summary>
        private void detachAllConfigure()
        {
            if (ConfigurationList != null)
            {
                ConfigurationList.ForEach((c) =>
                    {
                        detachConfigure(c);
                    });
            }
            // Detaching all slots ends with a rate of 0% even though each detach may already have
            // adjusted it.
            resetSuccessRate();
        }

        /// <summary>
        /// Passing null finds the first empty slot, since empty slots hold a null Parameter.
        /// </summary>
        private GameObject FindConfig(object data)
        {
            // Returns the first slot in list order whose Parameter is data, so with null it
            // returns the first empty slot, which may be the main slot.
            if (ConfigurationList != null)
            {
                return ConfigurationList.Find((g) =>
                    {
                        UICardIcon uiCardIcon = g.GetComponent<UICardIcon>();
                        return uiCardIcon != null && uiCardIcon.Parameter == data;
                    });
            }
            return null;
        }

        /// <summary>
        /// Shows or hides the children of each slot's prompt transform. The prompt object itself is
        /// toggled separately by attach and detach.
        /// </summary>
        private void activeConfigDecoration(bool s = false)
        {
            ForEachConfig((uiCardIcon, uiLabelPrompt, cardData, c) =>
                {
                    if (uiLabelPrompt != null)
                    {
                        NGUITools.SetActiveChildren(uiLabelPrompt.gameObject, s);
                    }
                });
        }

        /// <summary>
        /// Calls e with the slot icon, its prompt transform, its Parameter cast to CardTable.Item
        /// and the slot object.
        /// </summary>
        private void ForEachConfig(Action<UICardIcon, Transform, object, GameObject> e)
        {
            if (ConfigurationList != null && e != null)
            {
                ConfigurationList.ForEach((c) =>
                    {
                        if (c == null)
                        {
                            return;
                        }
                        string promptName = "label_prompt";
                        UICardIcon uiCardIcon = c.GetComponent<UICardIcon>();
                        // A config without a "label_prompt" child or a UICardIcon is skipped
                        // silently, so any slot missing either is never visited by confirm, reset
                        // or decoration passes.
                        Transform uiLabelPrompt = c.transform.Find(promptName);
                        if (uiLabelPrompt == null)
                        {
                            return;
                        }
                        if (uiCardIcon == null)
                        {
                            return;
                        }
                        CardTable.Item cardData = (CardTable.Item)uiCardIcon.Parameter;
                        e(uiCardIcon, uiLabelPrompt, cardData, c);
                    });
            }
        }

        /// <summary>
        /// Fills the empty material slots automatically from the deck, and applies success-rate
        /// values for type 20 mains the same way a manual placement does.
        /// </summary>
        private void EventQuickStrengthen()
        {
            PanelCombine combine = Parent.GetComponent<PanelCombine>();
            object mainParameter = GetMainConfigureData();
            if (DeckList != null && mainParameter != null)
            {
                OwnCardData mainOwnCard = null;
                CardTable.Item mainCardItem = null;
                // Nothing happens when every slot is already filled.
                if (FindConfig(null) == null)
                {
                    return;
                }
                if (mainParameter is OwnCardData)
                {
                    mainOwnCard = (OwnCardData)mainParameter;
                    mainCardItem = mainOwnCard.CardItem;
                }
                else if (mainParameter is CardTable.Item)
                {
                    mainCardItem = (CardTable.Item)mainParameter;
                    mainOwnCard = ownCardCollection.Find((oc) => { return oc.CardItem == mainCardItem; });
                }
                // mainOwnCard stays null when the main Parameter is neither type, or when no owned
                // card matches, and this line then throws.
                List<int> materialList = combine.FindStrengthenAsMaterialList(mainOwnCard.CardType);
                if (materialList == null)
                {
                    return;
                }
                // Takes the deck list elements returned for the argument false, then filters and
                // orders them.
                List<Transform> elements = DeckList.GetElementList(false);
                elements = elements
                    .Where((t) =>
                        {
                            UICardIcon uiCardIcon = t.GetComponent<UICardIcon>();
                            if (uiCardIcon != null && uiCardIcon.Parameter != null)
                            {
                                if (uiCardIcon.Parameter is OwnCardData)
                                {
                                    OwnCardData ownCard = (OwnCardData)uiCardIcon.Parameter;
                                    // Types 11 and 21 that the main accepts are always taken;
                                    // other cards qualify only below rarity 4 and when
                                    // CouldBeMaterial allows.
                                    if (materialList.Contains(ownCard.CardType) && (ownCard.CardType == 21 || ownCard.CardType == 11))
                                    {
                                        return true;
                                    }
                                    return ownCard.CardItem.rarity < 4 && CardExtensions.CouldBeMaterial(ownCard);
                                }
                                if (uiCardIcon.Parameter is CardTable.Item)
                                {
                                    CardTable.Item cardItem = (CardTable.Item)uiCardIcon.Parameter;
                                    if (materialList.Contains(cardItem.cardType) && (cardItem.cardType == 21 || cardItem.cardType == 11))
                                    {
                                        return true;
                                    }
                                    return cardItem.rarity < 4 && CardExtensions.CouldBeMaterial(cardItem);
                                }
                            }
                            return false;
                        })
                    .OrderBy((t) =>
                        {
                            // Example: a type 11 card at level 1 with rarity 2 gets key 3, while a
                            // type 10 card at level 1 with rarity 1 gets 102, so the type 11 card
                            // is placed first.
                            CardTable.Item cardItem = null;
                            object parameter = t.GetComponent<UICardIcon>().Parameter;
                            if (parameter is OwnCardData)
                            {
                                cardItem = ((OwnCardData)parameter).CardItem;
                            }
                            else if (parameter is CardTable.Item)
                            {
                                cardItem = (CardTable.Item)parameter;
                            }
                            if (cardItem.cardType == 11 || cardItem.cardType == 21)
                            {
                                return cardItem.lv + cardItem.rarity;
                            }
                            // Adding 100 sorts every type 11 or 21 card before other cards, and
                            // within each group lower level plus rarity comes first.
                            return cardItem.lv + cardItem.rarity + 100;
                        })
                    .ToList();
                // Candidates are placed in sorted order until no empty slot remains.
                for (int i = 0; i < elements.Count; i++)
                {
                    Transform element = elements[i];
                    CardTable.Item cardItem = null;
                    UICardIcon uiCardIcon = element.GetComponent<UICardIcon>();
                    object parameter = uiCardIcon.Parameter;
                    if (parameter is OwnCardData)
                    {
                        cardItem = ((OwnCardData)parameter).CardItem;
                    }
                    else if (parameter is CardTable.Item)
                    {
                        cardItem = (CardTable.Item)parameter;
                    }
                    // Cards already in a slot are skipped so a card cannot fill two slots.
                    if (ContainConfigures(parameter))
                    {
                        continue;
                    }
                    // Looked up again on each pass, because every attach fills the slot it used.
                    GameObject emptyConfig = FindConfig(null);
                    if (emptyConfig == null)
                    {
                        break;
                    }
                    // Matches the success-rate change in _ListenMaterialConfigure; the slot is
                    // empty here, so no previous value needs to be subtracted.
                    if (mainCardItem.cardType == 20)
                    {
                        ItemTable.Item relateItem = cardItem.GetRelateItem();
                        if (relateItem != null)
                        {
                            accumulateSuccessRate(relateItem.value);
                        }
                    }
                    attachConfigure(emptyConfig, cardItem);
                    // attachConfigure only registers the staged deck card, so the chosen element
                    // is added here explicitly.
                    _InConfiguredForMaterialDeckList.Add(element.gameObject);
                    // The chosen deck entry gets the same disabled and Choosing state as one
                    // placed by hand.
                    uiCardIcon.disabled = true;
                    uiCardIcon.selected = false;
                    uiCardIcon.prompt = UICardIcon.Prompt.Choosing;
                }
                // The cost for all the auto-filled materials is recomputed once, on the next
                // Update.
                _renderStrengthenCostNow = true;
            }
        }
        #endregion

        /// <summary>
        /// Fetched once in Awake; all later reads and writes of cards, items, gold and formation go
        /// through these collections.
        /// </summary>
        private OwnCardCollection ownCardCollection;
        private OwnItemCollection ownItemCollection;
        private PlayerCollection playerCollection;
        private FormationCollection formationCollection;

        /// <summary>
        /// Gets the four data collections from the factory after the base Awake has run.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            this.ownCardCollection = AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<OwnCardCollection>();
            this.ownItemCollection = AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<OwnItemCollection>();
            this.playerCollection = AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<PlayerCollection>();
            this.formationCollection = AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<FormationCollection>();
        }

        /// <summary>
        /// A coroutine that requests small icons for every owned card of a strengthening type, then
        /// yields frame by frame until the file loader reports done.
        /// </summary>
        public override IEnumerator Load()
        {
            PanelCombine combine = Parent.GetComponent<PanelCombine>();
            List<OwnCardData> cardList = 
                ownCardCollection.FindAll((OwnCardData c) => 
                                {
                                    return combine.StrengtheningDiffWorkCardTypeArray.Contains(c.CardType);
                                });
            foreach (OwnCardData card in cardList)
            {
                card.RequestSmallIconResources();
            }
            // Waits until all requested small icons finish loading before the screen continues.
            if (!FileLoader.IsNull())
            {
                while (!FileLoader.isDone)
                {
                    yield return new WaitForEndOfFrame();
                }
            }
            yield break;
        }

        /// <summary>
        /// Builds the screen from prefabs and wires every button, sort, tab and slot. It also
        /// attaches and hides the shared confirm animation, and finally zeroes the cost and gold
        /// displays.
        /// </summary>
        protected override void RealStart()
        {
            GameObject prefab = null;
            PanelCombine _combine = Parent.GetComponent<PanelCombine>();

            prefab = AddPrefabs("Game/Combine/Strengthening_Decoration");

            // 卡片清單
            prefab = AddPrefabs("Game/Combine/Strengthening_DeckList");
            // The deck list is cleared right away, so it stays empty until _Bind fills it.
            if (prefab != null)
            {
                DeckList = prefab.GetComponent<ExampleScrollViewBox>();
                if (DeckList != null)
                {
                    DeckList.CheckInitValid();
                    DeckList.Clear();
                }
            }
            prefab = AddPrefabs("Game/Combine/Strengthening_Features");
            if (prefab != null)
            {
                // Bottom buttons are wired by their object names; a button with any other name
                // gets no handler.
                foreach (UIButton item in
                    prefab.transform.Find("Bottom").gameObject.GetComponentsInChildren<UIButton>(true))
                {
                    switch (item.name)
                    {
                        case "01_back":
                            item.AddClickEvent(_combine.EventTransformBack);
                            break;
                        case "02_prop":
                            item.AddClickEvent(() =>
                                {
                                    _combine.Hide();
                                    GameEvents.GotoPropsLibrary(false);
                                });
                            break;
                        case "03_deck":
                            item.AddClickEvent(AMonoSingleton<PanelCombine>.Instance.EventTransformRetrieve);
                            break;
                        case "04_equip":
                            item.AddClickEvent(() =>
                                {
                                    if (_combine.SelectCardData != null)
                                    {
                                        _combine.ShowCardInfo(_combine.SelectCardData, PanelCardInfo.Part.Equip);
                                    }
                                });
                            break;
                        case "05_extend":
                            item.AddClickEvent(() =>
                                {
                                    WarehouseParameter parameter = new WarehouseParameter()
                                    {
                                        option = WarehouseParameter.Option.Card,
                                        onSuccess = () =>
                                        {
                                            viewPlayerWarehouse();
                                        },
                                        onIfGotoDeposit = () =>
                                        {
                                            _combine.Hide();
                                        },
                                        onAfterDepositBack = () =>
                                        {
                                            _combine.Show();
                                            _combine.Refresh();
                                        }
                                    };
                                    Messenger.Broadcast<EventArgs>("PurchaseWarehouseHandler", parameter);
                                });
                            break;
                    }
                }
                // The default sort ranks formation members by rarity and gives every other card 0.
                var sort = Target.AddNewChild<ExampleSort>("sp_default_sort", true);
                sort.target = DeckList.gameObject;
                sort.onFetchElementValue = delegate (Transform t)
                {
                    var uiCardIcon = t.GetComponent<UICardIcon>();
                    if (uiCardIcon == null)
                    {
                        return 0;
                    }
                    var cardData = (CardTable.Item)uiCardIcon.Parameter;
                    if (formationCollection.ContainFromCharacter(cardData))
                    {
                        return cardData.rarity;
                    }
                    return 0;
                };
                sort.Play();

                sortContainer = prefab.transform.Find("sorts");
                if (sortContainer != null)
                {
                    // Each sort child gets an event listener with an empty click handler, a
                    // formation filter on DeckList and, for "Lv" or "Rare", a key of level or
                    // rarity.
                    sortContainer.ForEachChild((t) =>
                            {
                                var eventListener = NGUITools.AddMissingComponent<UIEventListener>(t.gameObject);
                                var ExampleSort_ = t.GetComponent<ExampleSort>();
                                eventListener.onClick = (go) =>
                                    {
                                    };
                                ExampleSort_.target = DeckList.gameObject;
                                ExampleSort_.SetFilterLevel(99, (tt) => 
                                    {
                                        var uiCardIcon = tt.GetComponent<UICardIcon>();
                                        if (uiCardIcon != null && uiCardIcon.Parameter != null)
                                        {
                                            return formationCollection.ContainFromCharacter((CardTable.Item)uiCardIcon.Parameter);
                                        }
                                        return false;
                                    });
                                switch (t.name)
                                {
                                    case "Lv":
                                        ExampleSort_.onFetchElementValue = (Trans) =>
                                        {
                                            UICardIcon uiCardIcon = Trans.GetComponent<UICardIcon>();
                                            var data = (CardTable.Item)uiCardIcon.Parameter;
                                            if (data != null)
                                            {
                                                return data.lv;
                                            }
                                            Debug.LogError("doesn't fetch lv value");
                                            return 0;
                                        };
                                        break;
                                    case "Rare":
                                        ExampleSort_.onFetchElementValue = (Trans) =>
                                        {
                                            UICardIcon uiCardIcon = Trans.GetComponent<UICardIcon>();
                                            var data = (CardTable.Item)uiCardIcon.Parameter;
                                            if (data != null)
                                            {
                                                return data.rarity;
                                            }
                                            Debug.LogError("doesn't fetch rarity value");
                                            return 0;
                                        };
                                        break;
                                }
                            });
                }
            }
            prefab = AddPrefabs("Game/Combine/Strengthening_Informations");
            if (prefab != null)
            {
                // left
                var characterInfoButton = prefab.GetComponentInChildren<CharacterInfoButton>(true);
                // The character info button and the artwork preview both open card info through
                // the same PanelCombine handler.
                if (characterInfoButton != null)
                {
                    characterInfoButton.uiButton.AddClickEvent(_combine.EventShowCardInfo);
                }
                CardFieldView = prefab.transform.FindChildComponent<UIField>("property");
                cardWarehouseLabel = prefab.transform.FindChildComponent<UILabel>("CardWarehouseLabel");
                // right
                SimpleCardView = prefab.transform.FindChildComponent<UICardIcon>("CardArtwork");
                SimpleCardView.style = UICardIcon.Style.Artwork;
                SimpleCardView.eventTrigger.Add(EventTriggerBehavior.Click, _combine.EventShowCardInfo);
                SimpleCardView.CheckInitValid();
                // progress bar
                expProgress = prefab.transform.FindChildComponent<NGUIProgress>("ExpBG");
                // 强化
                StrengthenConfirmBtn = prefab.Fetch("Strengthen/Button_StrengthenConfirm");
                // Clicks reach _EventStrengthen through UIEventTrigger, and the button starts
                // disabled.
                if (StrengthenConfirmBtn != null)
                {
                    StrengthenConfirmBtn.GetComponent<UIEventTrigger>().Add(EventTriggerBehavior.Click, _EventStrengthen);

                    StrengthenConfirmBtn.GetComponent<UIButton>().isEnabled = false;
                }
                // Quick strengthen starts disabled, because no main card exists yet.
                QuickBtn = prefab.transform.FindChildComponent<UIButton>("Strengthen/Button_QuickPick");
                if (QuickBtn != null)
                {
                    QuickBtn.AddClickEvent(EventQuickStrengthen);
                    QuickBtn.isEnabled = false;
                }
                successRateLabel = prefab.transform.FindChildComponent<UILabel>("Strengthen/SuccessRate");
                resetSuccessRate();
                prefab.transform.FindChildComponent<UILabel>("Strengthen/Label_TotalGold").text = "持有";
                prefab.transform.FindChildComponent<UILabel>("Strengthen/Label_TotalCost").text = "強化費用";
                TotalGoldLabel = prefab.transform.FindChildComponent<UILabel>("Strengthen/Label_TotalGoldValue");
                TotalCostLabel = prefab.transform.FindChildComponent<UILabel>("Strengthen/Label_TotalCostValue");
                // 强化制作退回
                featuresTabGroup = prefab.transform.FindChildComponent<ExampleTabGroup>("featuresTabs");
                // Tab 0 is the default and is refreshed right away, before the tabs are read by
                // index.
                featuresTabGroup.DefaultOnSelectTabIdx = 0;
                featuresTabGroup.CheckInitValid();
                featuresTabGroup.RefreshImmediate();
                var strengthenBtn = featuresTabGroup.Tabs[0];
                EvolutionBtn = featuresTabGroup.Tabs[1].gameObject;
                // The evolution tab starts in its disabled look with Value false until _CouldEvolu
                // finds an alchemy entry.
                defaultEvoluStatus(false);
                MakeBtn = featuresTabGroup.Tabs[2].gameObject;
                // Handles tab selection by name. "1" checks the evolution tab's Value and sprite,
                // "2" checks the making tab's Value, and any other name re-selects strengthen and
                // keeps evolution disabled when it is not allowed.
                featuresTabGroup.OnSelect = new ExampleTabGroup.SelectTabDelegate((t) =>
                    {
                        switch (t.name)
                        {
                            case "1":
                                // Being evolutionable, and can turn to other tab's status
                                if (t.Value != null
                                    && (t.CurrentSpecifySpriteIdx < 2)
                                    && ((bool)t.Value == true))
                                {
                                    _EventTransformEvolution();
                                }
                                else
                                { // Not Being evolutionable or conditional, will default to other status.
                                    // When evolution is not allowed, the highlight goes back to
                                    // the strengthen tab and the evolution tab shows its disabled
                                    // sprite.
                                    strengthenBtn.CurrentSpecifySpriteIdx = 1;
                                    t.CurrentSpecifySpriteIdx = 2;
                                    Debug.Log($"{this.ToString()}::_Init - not conform evolu.");
                                }
                                break;
                            case "2":
                                if ((bool)t.Value == true)
                                {
                                    _combine.EventTransformMaking();
                                }
                                else
                                {
                                    Debug.Log($"{this.ToString()}::_Init - not conform making.");
                                }
                                break;
                            default:
                                // 在當卡片選擇十分為合成狀態的時候，要改為狀態2（因為在合成的時候會改為狀態狀態1）
                                if (EvolutionBtn != null)
                                {
                                    var ExampleTab_ = EvolutionBtn.GetComponent<ExampleTab>();
                                    if (ExampleTab_.Value == null
                                        || (bool)ExampleTab_.Value == false)
                                    {
                                        ExampleTab_.CurrentSpecifySpriteIdx = 2;
                                    }
                                }
                                strengthenBtn.DefaultIdx(1);
                                break;
                        }
                    });


                // 强化置物盘
                foreach (UILabel item in
                    prefab.transform.Find("Configures").gameObject.GetComponentsInChildren<UILabel>(true))
                {
                    // Prompt labels in the slot container get one text for the slot named "0" and
                    // another for all other slots.
                    if (item.name == "label_prompt")
                    {
                        if (item.transform.parent.name == "0")
                        {
                            item.text = "主體";
                        }
                        else
                        {
                            item.text = "材料";
                        }
                    }
                    else if (item.name == "name")
                    {
                        if (item.parent.name == "0")
                        {
                            item.text = "主體";
                        }
                    }
                }
                foreach (UICardIcon item in
                    prefab.transform.Find("Configures").gameObject.GetComponentsInChildren<UICardIcon>())
                {
                    // Slot icons use the icon style with cost hidden, and their old click handlers
                    // are removed before the slot handlers are added.
                    item.style = UICardIcon.Style.Icon;
                    item.eventListener.onClick = null;
                    item.eventListener.onDoubleClick = null;
                    item.ActiveComposition(UICardIcon.Composition.Cost, false);
                    if (item.name == "0")
                    {
                        mainConfigure = item.gameObject;
                        item.eventListener.onClick += new UIEventListener.VoidDelegate(EventClickMainConfiguration);
                        item.eventListener.onDoubleClick += EventDoubleClickMainConfiguration;
                    }
                    else
                    {
                        item.eventListener.onClick += new UIEventListener.VoidDelegate(EventClickMaterialConfiguration);
                        item.eventListener.onDoubleClick += EventDoubleClickMaterialConfiguration;
                    }
                    // Added after the slot handlers, so with no main card a click on a slot also
                    // selects it for the combine panel.
                    item.eventListener.onClick += 
                        (go) =>
                        {
                            if (mainConfigureCardData == null)
                            {
                                _combine.EventSelectData(go);
                            }
                        };

                    // Guards against adding a slot twice if RealStart runs again on the same
                    // prefab.
                    if (!ConfigurationList.Contains(item.gameObject))
                    {
                        ConfigurationList.Add(item.gameObject);
                    }
                }
            }
            // Confirm Animation
            _ConfirmAnimation = StrengthenAnimation.Instance;
            // The singleton is initialized only once, however many times this screen starts.
            if (!(_ConfirmAnimation.IsInitialized))
            {
                _ConfirmAnimation.Init();
            }
            // The shared animation instance is moved under this screen and hidden until a
            // strengthen succeeds.
            _ConfirmAnimation.transform.AppendTo(Target);
            // Hidden until a successful strengthen reply shows it.
            _ConfirmAnimation.gameObject.Hide();

            // Both values are set through their setters, which needs the labels found above.
            TotalCostValue = 0;
            TotalGoldValue = 0;
        }

        /// <summary>
        /// Listener order matters: a main choice is applied before material placement, and both run
        /// before the status pass reads the dirty flags.
        /// </summary>
        void Update()
        {
            _ListenMainConfigure();
            _ListenMaterialConfigure();
            _ListenOtherStatus();
        }

        #region init
        /// <summary>
        /// Fills the deck list with owned cards of strengthening types, newest first through
        /// Reverse, and wires each entry's handlers. It also sets the making tab's Value and the
        /// gold shown. It returns early when playerData is null.
        /// </summary>
        protected override void _Bind()
        {
            PanelCombine combine        = Parent.GetComponent<PanelCombine>();

            // 檢查player是否初始化過，如果沒有什麼都不做，等待重新整理
            if (playerData == null)
            {
                return;
            }

            // 做強化的所有可能型別
            //
            int[] asMainCardType        =  combine.StrengtheningCardTypeRuleList.Select((__rule) => __rule.AsMainCardType).ToArray();

            // 卡片強化，群組中的所有可能選擇到的卡片
            //
            // 只會選擇到卡片資料匯整中有的卡片在卡片強化主卡片中
            List<CardTable.Item> cardList = ownCardCollection.FindAllCardItem(
                                            (CardTable.Item c) => 
                                                                combine.StrengtheningDiffWorkCardTypeArray.Contains(c.cardType)
                                            );
            // 排序合卡群組卡片
            cardList.Reverse();
            // 計算出最小行數
            decimal line            = Math.Ceiling((decimal)cardList.Count / (decimal)(4)) * (decimal)(4);

            // The making tab's Value is what the tab handler checks before it opens making.
            if (AlchemyTable.AnyConformManufacture(playerData))
            {
                MakeBtn.GetComponent<ExampleTab>().Value = true;
            }
            else
            {
                MakeBtn.GetComponent<ExampleTab>().Value = false;
            }

            // The limit is the card count rounded up to a multiple of 4; 10 cards give Ceiling(10
            // / 4) * 4 = 12. The loop stops at index 10, where ElementAtOrDefault returns null.
            for (int i = 0; i < line; i++)
            {
                CardTable.Item data = cardList.ElementAtOrDefault(i);
                Transform findTarget = DeckList.GetElement(i);
                if (data == null)
                {
                    break;
                }
                if (findTarget == null)
                {
                    // Entries missing from the list are created and named after the card id, and
                    // get a UICardIcon below.
                    findTarget = DeckList.transform.AddNewChild(data.id.ToString());
                }
                var uiCardIcon = findTarget.GetComponent<UICardIcon>();
                if (uiCardIcon == null)
                {
                    // new UICardIcon
                    uiCardIcon = NGUITools.AddMissingComponent<UICardIcon>(findTarget.gameObject);
                    uiCardIcon.ActiveComposition(UICardIcon.Composition.Cost, false);
                    uiCardIcon.style = UICardIcon.Style.Icon;
                    uiCardIcon.CheckInitValid();
                }
                // reset
                uiCardIcon.eventListener.onClick = null;
                uiCardIcon.eventListener.onDoubleClick = null;

                // Single selection fires on press down, not on click, so the preview updates at
                // once.
                uiCardIcon.eventListener.onPress = (go, s) =>
                    {
                        if (s == true)
                        {
                            EventClickCardFromDeck(go);
                        }
                    };

                uiCardIcon.eventListener.onClick += 
                    (go) =>
                    {
                        if (mainConfigureCardData == null)
                        {
                            combine.EventSelectData(go);
                        }
                    };
                uiCardIcon.eventListener.onDoubleClick += EventDoubleClickCardFromDeck;

                // Binding before RefreshStatus lets the status and immediate refresh use this
                // card's data.
                uiCardIcon.Bind(data);

                uiCardIcon.RefreshStatus();
                uiCardIcon.RefreshImmediate();

                if (!combine.StrengtheningDiffWorkCardTypeArray.Contains(data.cardType))
                {
                    uiCardIcon.prompt = UICardIcon.Prompt.Unable;
                    uiCardIcon.disabled = true;
                }

                // Until a card is selected, every bound card is clicked in turn and the last one
                // becomes the preview.
                if (_SelectDeckForConfigure == null)
                {
                    EventClickCardFromDeck(findTarget.gameObject);
                    combine.EventSelectData(findTarget.gameObject);
                }

                // Adds the entry to the list every pass, both for entries found by index and for
                // new ones.
                DeckList.AddElement(findTarget);
            }

            // Gold is read from the item collection here; the setter clamps it and updates the
            // label.
            TotalGoldValue = ownItemCollection.GetGold();

            // sync
            DeckList.Refresh(false);

            // 卡片倉儲
            viewPlayerWarehouse();
        }

        /// <summary>
        /// Resets staging, flags and the material entries and disables evolution. Unlike Clear, it
        /// does not detach slots or clear the deck list.
        /// </summary>
        protected void _DefaultStatus()
        {
            _renderStrengthenCostNow = false;

            _PlayMainConfigure = false;
            _PlayMaterialConfigure = false;
            _SelectDeckForConfigure = null;
            _SelectMaterialConfigure = null;
            _InConfiguredDeck = null;
            _InConfiguredForMaterialDeckList.Clear();

            defaultEvoluStatus();

            if (_SimpleExpStatus != null)
            {
                _SimpleExpStatus.gameObject.Destroy();
                _SimpleExpStatus = null;
            }
        }

        /// <summary>
        /// true shows the evolution tab in its enabled look with Value true. false selects tab 0
        /// again, shows the disabled look and sets Value false.
        /// </summary>
        void defaultEvoluStatus(bool s = false)
        {
            if (EvolutionBtn != null)
            {
                ExampleTab exampleTabEvolu = EvolutionBtn.GetComponent<ExampleTab>();
                if (s)
                {
                    exampleTabEvolu.CurrentSpecifySpriteIdx = 0;
                    exampleTabEvolu.Value = true;
                }
                else
                {
                    featuresTabGroup.DefaultOnSelectTabIdx = 0;
                    featuresTabGroup.RefreshImmediate();
                    exampleTabEvolu.CurrentSpecifySpriteIdx = 2;
                    exampleTabEvolu.Value = false;
                }
            }

        }
        #endregion

        /// <summary>
        /// Runs only after initialization. It empties the deck list and slots, zeroes the cost and
        /// resets staging and quick strengthen.
        /// </summary>
        public override void Clear()
        {
            if (_IsInitialized)
            {
                if (DeckList != null)
                {
                    DeckList.Clear();
                }
                detachAllConfigure();
                TotalCostValue = 0;
                _DefaultStatus();
                ActiveQuickBtn(false);
            }
        }

        /// <summary>
        /// Returns the tabs, exp bar, success rate and evolution state to their defaults before
        /// clearing and binding the deck again.
        /// </summary>
        public override void Reset()
        {
            if (featuresTabGroup != null)
            {
                featuresTabGroup.DefaultOnSelectTabIdx = 0;
                featuresTabGroup.RefreshImmediate();
            }
            resetExpProgress();
            resetSuccessRate();
            defaultEvoluStatus();
            Clear();
            // Clear before Bind, so the deck rebuild starts from empty slots and no selection.
            Bind();
        }

        /// <summary>
        /// Updates the prompt of the main deck entry and refreshes every other deck entry, then
        /// updates the warehouse count.
        /// </summary>
        public override void Refresh()
        {
            if (DeckList != null)
            {
                if (_InConfiguredDeck != null && mainConfigureCardData != null)
                {
                    OwnCardData ownCardData = ownCardCollection.Find((oc) => { return oc.CardItem == mainConfigureCardData; });
                    UICardIcon uiCardIcon = _InConfiguredDeck.GetComponent<UICardIcon>();
                    // An owned card not in the formation shows Equipped when equipped and Choosing
                    // otherwise; formation members keep their prompt but stay disabled.
                    if (!formationCollection.ContainFromCharacter(ownCardData) && ownCardData.IsEquipped)
                    {
                        uiCardIcon.prompt = UICardIcon.Prompt.Equipped;
                    }
                    else if (!formationCollection.ContainFromCharacter(ownCardData))
                    {
                        uiCardIcon.prompt = UICardIcon.Prompt.Choosing;
                    }
                    // The main deck entry stays disabled in every prompt case.
                    uiCardIcon.disabled = true;
                }
                var list = DeckList.GetElementBetterList();
                if (list == null)
                {
                    return;
                }
                int size = list.size;
                if (size > 0)
                {
                    for (int i = 0; i < size; i++)
                    {
                        Transform card = list[i];
                        if (card == null)
                            continue;
                        UICardIcon uiCardIcon = card.GetComponent<UICardIcon>();
                        // The main card and the material entries keep their Choosing state and are
                        // not refreshed.
                        if (_InConfiguredDeck == card.gameObject)
                        {
                            // Skips the main entry, so the prompt just set above is kept.
                            continue;
                        }
                        if (_InConfiguredForMaterialDeckList.Contains(card.gameObject))
                        {
                            continue;
                        }
                        uiCardIcon.RefreshStatus();
                        // Only entries not used in a slot get a refreshed status and evolution
                        // tip.
                        uiCardIcon.ShowUpEvoluTip();
                    }
                }
            }
            viewPlayerWarehouse();
        }
    }
}
