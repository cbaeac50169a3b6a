/*
 * Drives the card evolution part of the combine panel. It shows the chosen main card, lists the
 * alchemy recipes whose main ingredient is that card, and works out which owned items and cards
 * the selected recipe would consume. RealStart builds the UI pieces and wires their handlers.
 * _Bind then fills the main slot and the recipe list. Selecting a recipe fills the material slots,
 * _materialColl and the cost. The confirm trigger runs the checks in EventConfirmEvolu before
 * EventEvolu asks the alchemy service for the new card. When the service answers, the player and
 * formation collections are updated, the cost item count is reduced and an upgrade animation
 * plays, after which the panel switches to the strengthening part.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Renmeto.UnityEngine;
using Renmeto.UnityEngine.Extensions;
using Renmeto.UnityEngine.NGUI;
using Renmeto.UnityEngine.NGUI.Extensions;
using AlbeRex.Extensions;
using UnityEngine;
using Debug = UnityEngine.Debug;
using EventArgs = System.EventArgs;

#endregion

namespace CardDefense
{
    public class Evolution : MainBase
    {
        public const int MAX_EVOLU_ITEM = 4;

        /// <summary>
        /// Every configuration slot found under "Configures", including the main slot named "0";
        /// hasMaterialAtFormation walks this list and skips that slot by name.
        /// </summary>
        private readonly List<GameObject> _configurationList = new List<GameObject>();

        /// <summary>
        /// Only the material slots, in the order RealStart met them. The selection handlers use a
        /// material's index as the index into this list, so the hierarchy order of the slots
        /// decides which material lands in which slot.
        /// </summary>
        private readonly List<GameObject> _materialConfigurationList = new List<GameObject>();

        /// <summary>
        /// Resources the selected recipe would consume. This is item entries carrying the required
        /// count, plus the specific owned cards picked as materials. It is released and rebuilt on
        /// every recipe selection, and EventEvolu removes exactly these from the player collection
        /// and hands them to the animation.
        /// </summary>
        private BetterList<IPlayerResource> _materialColl = new BetterList<IPlayerResource>();

        private ExampleTabGroup _featuresTabGroup;

        private EvoluAnimateHelper _evoluAnim;

        private UICardIcon _largeIcon;

        private UIField _fieldInfo;

        private UIEvolutionConfirmStatus _evolutionConfirmStatus;

        private GameObject _mainConfigure;

        private GameObject _strenthenBtn;

        private GameObject _makeBtn;

        private GameObject _description;

        private UISprite _noEvoluBackground;

        /// <summary>
        /// Recipe chosen through an EvoluItem; EventConfirmEvolu prefers it over _selectAlchemyObj
        /// when both are set.
        /// </summary>
        private EvoluItem _selectEvolutItem;

        private OwnCardCollection _ownCardCollection;

        private PlayerCollection _playerCollection;

        private OwnItemCollection _ownItemCollection;

        private FormationCollection _formationCollection;

        private EvoluItem[] _evoluItems;

        private AlbeRex.ExampleScrollViewBox _scrollViewBox;

        private UIButton _rightListBtn;

        private UIButton _leftListBtn;

        private UICenterOnChild _centerOnChild;

        private UILabel _DescriptionLabel;

        private NGUIProgress _expProgress;

        /// <summary>
        /// Scroll list element whose UIEventListener.parameter carries the chosen
        /// AlchemyTable.Item. While this is null, _Bind auto-selects the first element it fills.
        /// </summary>
        private GameObject _selectAlchemyObj;

        /// <summary>
        /// Large icon file bound last time, kept so _Bind can release it from FileLoader when a
        /// different card is shown.
        /// </summary>
        private string LastLargeIconName;

        /// <summary>
        /// Maps a list position code onto the two arrow buttons. 1 hides the right arrow and shows
        /// the left. -1 shows the right arrow and hides the left. 0 shows both, and any other
        /// value, such as 99, hides both. Each button is skipped when it was not found in the
        /// prefab.
        /// </summary>
        private void ActiveListBtn(int opt)
        {
            switch (opt)
            {
                case 1:
                    if (_rightListBtn != null)
                        NGUITools.SetActive(_rightListBtn.gameObject, false);
                    if (_leftListBtn != null)
                        NGUITools.SetActive(_leftListBtn.gameObject, true);
                    break;
                case (-1):
                    if (_rightListBtn != null)
                        NGUITools.SetActive(_rightListBtn.gameObject, true);
                    if (_leftListBtn != null)
                        NGUITools.SetActive(_leftListBtn.gameObject, false);
                    break;
                case 0:
                    if (_rightListBtn != null)
                        NGUITools.SetActive(_rightListBtn.gameObject, true);
                    if (_leftListBtn != null)
                        NGUITools.SetActive(_leftListBtn.gameObject, true);
                    break;
                default:
                    if (_rightListBtn != null)
                        NGUITools.SetActive(_rightListBtn.gameObject, false);
                    if (_leftListBtn != null)
                        NGUITools.SetActive(_leftListBtn.gameObject, false);
                    break;
            }
        }

        /// <summary>
        /// Moves the centered recipe one child left or right and returns the code passed to
        /// ActiveListBtn, or null when there is no UICenterOnChild or child list. The code starts
        /// at 99 and becomes -1 or 1 only when the step is clamped at an end. For example, with
        /// three children and index 0 centered, dragging left gives index -1, which is clamped to 0
        /// with code -1. That shows only the right arrow and re-centers the same child.
        /// </summary>
        private int? DragList(bool dragLeft)
        {
            if (_centerOnChild != null)
            {
                var childBetterList = _centerOnChild.transform.GetChildBetterList();
                if (childBetterList != null)
                {
                    var code = 99;

                    var centeredObject = _centerOnChild.centeredObject;
                    Transform t = null;

                    // Finds the currently centered child. If no child matches, nothing is
                    // re-centered and the code stays 99.
                    for (var i = 0; i < childBetterList.size; i++)
                    {
                        t = childBetterList[i];
                        if (t == centeredObject.transform)
                        {
                            // With a single child there is nowhere to move, so that child is
                            // re-centered and the code stays 99, hiding both arrows.
                            if (childBetterList.size > 1)
                            {
                                var index = dragLeft ? (i - 1) : (i + 1);
                                if (index < 0)
                                {
                                    index = 0;
                                    code = -1;
                                }
                                if (index >= childBetterList.size)
                                {
                                    index = childBetterList.size - 1;
                                    code = 1;
                                }
                                t = childBetterList[index];
                            }
                            _centerOnChild.CenterOn(t);
                            break;
                        }
                    }
                    // The arrows set here are recomputed by the onFinished handler wired in
                    // RealStart once centering completes, from GetChildShiftPoint.
                    ActiveListBtn(code);
                    return code;
                }
            }
            return null;
        }

        /// <summary>
        /// Looked up lazily, searching inactive children too, because the description panel is
        /// hidden until a material slot is clicked.
        /// </summary>
        private UILabel DescriptionLabel
        {
            get
            {
                if (_DescriptionLabel == null)
                    _DescriptionLabel = _description.GetComponentInChildren<UILabel>(true);
                return _DescriptionLabel;
            }
        }

        /// <summary>
        /// The main card is stored on the main slot's UICardIcon rather than in a field. The getter
        /// returns that icon's Parameter, or null before RealStart has found the slot. The setter
        /// binds through SettingConfiguration with amount 1. A null value leaves the previous
        /// binding in place, because SettingConfiguration ignores null data.
        /// </summary>
        public object MainParameter
        {
            get
            {
                if (_mainConfigure != null)
                {
                    var icon = _mainConfigure.GetComponent<UICardIcon>();
                    if (icon != null)
                        return icon.Parameter;
                }
                return null;
            }
            set
            {
                if (_mainConfigure != null)
                    SettingConfiguration(_mainConfigure, value, 1);
                else Debug.LogWarning(string.Format("{0} - Member 'MainConfigure' is null,plz make initialize first.", this));
            }
        }

        /// <summary>
        /// Re-queried on every access and includes inactive children, so it still finds the icon
        /// while the NoEvolu sprite is hidden.
        /// </summary>
        UICardIcon notEvoluCard
        {
            get
            {
                return _noEvoluBackground != null ? _noEvoluBackground.GetComponentInChildren<UICardIcon>(true) : null;
            }
        }

        /// <summary>
        /// True when any material slot holds a parameter that maps to an owned card currently
        /// placed in a formation. The owned card matches when its CardItem is the slot's parameter,
        /// or when the owned card is the parameter itself. EventConfirmEvolu refuses to go on while
        /// this holds.
        /// </summary>
        bool hasMaterialAtFormation
        {
            get
            {
                return _configurationList.Any(g =>
                {
                    if (g.name == "0") return false;
                    var param = g.GetComponent<UICardIcon>().Parameter;
                    if (param != null)
                        return _formationCollection.ContainFromCharacter(_ownCardCollection.Find(oc => (oc.CardItem == param || (object)oc == param)));
                    return false;
                });
            }
        }

        void EventTransformMake()
        {
            Debug.Log(string.Format("{0}::_EventTransformMake !", ToString()));
            GameEvents.GotoCombine(PanelCombine.Part.Making, null);
        }

        void EventTransformStrenthening()
        {
            Debug.Log(string.Format("{0}::_EventTransformStrenthening !", ToString()));
            GameEvents.GotoCombine(PanelCombine.Part.Strengthening, null);
        }

        /// <summary>
        /// Runs the checks behind the confirm trigger, in this order: a recipe is selected, the
        /// player owns a main card, the recipe resolves, the card level is high enough, the card is
        /// not locked, enough cost items are owned, every formation holding the card stays within
        /// its cost limit, and no material sits in a formation. Only then does it show the
        /// confirmation dialog. Each failed check shows its own dialog or log entry and stops.
        /// </summary>
        void EventConfirmEvolu()
        {
            Debug.Log(string.Format("{0}::_EventConfirmEvolu", this));
            var mainCharacterData = (CardTable.Item)MainParameter;

            if (_selectEvolutItem != null || _selectAlchemyObj != null)
            {
                if (mainCharacterData != null)
                {
                    AlchemyTable.Item selectAlchemyItem = null;
                    // A selected EvoluItem wins; otherwise the recipe is read from the scroll
                    // element's listener parameter, which _Bind stored there.
                    if (_selectEvolutItem != null)
                        selectAlchemyItem = (AlchemyTable.Item)_selectEvolutItem.Parameter;
                    else if (_selectAlchemyObj != null)
                    {
                        var eventListener = _selectAlchemyObj.GetComponent<UIEventListener>();
                        if (eventListener != null)
                            selectAlchemyItem = (AlchemyTable.Item)eventListener.parameter;
                    }

                    if (selectAlchemyItem == null)
                    {
                        Debug.Log(string.Format("{0}::EventConfirmEvolu - missing AlchemyTable.Item.", this));
                        return;
                    }

                    if (mainCharacterData.lv < selectAlchemyItem.cardLevel)
                    {
                        DialogueWindowTable.ShowDialogue(DialogueWindowTable.Dialogue.Evolu_Not_Enough_Level, DialogueWindowTable.DefaultTriggerDic);
                        return;
                    }

                    if (mainCharacterData.lockUp)
                    {
                        DialogueWindowTable.ShowDialogue(DialogueWindowTable.Dialogue.InFormationOrLock, DialogueWindowTable.DefaultTriggerDic);
                        return;
                    }

                    // The recipe's price item is used when ItemTable knows it; otherwise a fixed
                    // fallback item id is used. EventEvolu repeats the same choice, so the check
                    // and the deduction refer to the same item.
                    var costItemId = DataTable<ItemTable, ItemTable.Item>.Instance.Contains(selectAlchemyItem.priceItemid)
                        ? selectAlchemyItem.priceItemid
                        : 30300002;
                    var currentCostItemAmount = _ownItemCollection.Count(costItemId);

                    UIDialogueWindow dw;

                    // TotalCost is the recipe price written by the last selection handler, so this
                    // compares owned amount with price. For example, owning 800 of the cost item
                    // against a TotalCost of 1000 stops here with the not-enough-resource dialog.
                    if (currentCostItemAmount < _evolutionConfirmStatus.TotalCost)
                    {
                        dw = DialogueWindowTable.ShowDialogue(DialogueWindowTable.Dialogue.Combine_Not_Enough_Resource, DialogueWindowTable.DefaultTriggerDic);
                        if (dw != null)
                        {
                            var itemData = ItemTable.Find(costItemId);
                            if (itemData != null)
                                dw.ReplaceSymbolOfMessageText(itemData.name);
                        }
                        Debug.LogWarning(string.Format("{0}::_EventConfirmEvolu - item {1} isn't enough, current {2} < cost {3}.", this, costItemId, currentCostItemAmount, _evolutionConfirmStatus.TotalCost));
                        return;
                    }

                    var co = _ownCardCollection.Find(oc => oc.CardItem == mainCharacterData);
                    // Checks each formation group that currently holds the main card. Its cost
                    // after the swap is the team total minus the old card's cost plus the evolved
                    // card's cost. For example, a team total of 40, an old cost of 8 and an
                    // evolved cost of 12 give 44, which is rejected when FormationMaxCost is 42.
                    var formationGroups = _formationCollection.GetCharacterStayGroups(co.Id);
                    if (formationGroups != null && formationGroups.Length > 0)
                    {
                        for (int i = 0; i < formationGroups.Length; i++)
                        {
                            var fm = formationGroups[i];

                            var cost = _formationCollection.GetTeamCostTotals(fm) - mainCharacterData.cost + selectAlchemyItem.GetRefOutCardData().cost;
                            if (cost > DataCollectionFactory.CurrentPlayerData.FormationMaxCost)
                            {
                                DialogueWindowTable.ShowDialogue(DialogueWindowTable.Dialogue.Formation_Not_Enough_Cost_Tip, DialogueWindowTable.DefaultTriggerDic);
                                return;
                            }
                        }
                    }

                    if (hasMaterialAtFormation)
                    {
                        Debug.LogError(string.Format("{0}::_EventConfirmEvolu - has material at team.", ToString()));
                        return;
                    }

                    // Only the Confirm handler starts the evolution; Cancel just closes the
                    // dialog. The dialog message gets TotalCost substituted into its symbol.
                    dw = DialogueWindowTable.ShowDialogue(DialogueWindowTable.Dialogue.EvoluTips, new Dictionary<UIDialogueWindow.EventUsage, UIDialogueWindow.DialogueEventDelegate>
                    {
                        { 
                            UIDialogueWindow.EventUsage.Cancel, self => self.Close()
                        },
                        {
                            UIDialogueWindow.EventUsage.Confirm, self =>
                            {
                                EventEvolu(selectAlchemyItem);
                                self.Close();
                            } 
                        }
                    });
                    if (dw != null)
                        dw.ReplaceSymbolOfMessageText(_evolutionConfirmStatus.TotalCost.ToString());
                }
            }
        }

        /// <summary>
        /// Sends the evolution request for the current main card and, in the service callback,
        /// applies the result locally. AlphaWait is raised right after the request call. A null new
        /// card in the callback is logged and leaves every collection untouched.
        /// </summary>
        void EventEvolu(AlchemyTable.Item alchemyItem)
        {
            if (alchemyItem != null)
            {
                var mainData = MainParameter;
                if (mainData == null) return;
                var mainCardData = _ownCardCollection.Find(oc => oc.CardItem == mainData);

                // 进化功能要求和服务器交互

                var alchemyService = AMonoSingleton<ServiceFactory>.Instance.GetService<AlchemyService>();
                alchemyService.PlayEvolution(alchemyItem.id, mainCardData, (gainingNewCard) =>
                {
                    if (gainingNewCard == null)
                    {
                        Debug.LogError(string.Format("{0}::EventEvolu - missing new card from server with [{1}]", this, alchemyItem));
                        return;
                    }

                    _playerCollection.AddItem(gainingNewCard);

                    // Formation slots are switched from the old card to the new one before the old
                    // card is removed from the player collection.
                    _formationCollection.ReplaceFromCharacter(mainCardData, gainingNewCard);

                    var removeCounter = 0;
                    // removeCounter only feeds the log below. It counts the old card plus every
                    // material that RemoveItem reports as removed.
                    if (_playerCollection.RemoveItem(mainCardData)) ++removeCounter;

                    for (int i = 0; i < _materialColl.size; i++)
                    {
                        var pr = _materialColl[i];
                        // Equipment on material cards is detached before the cards are removed.
                        if (pr is OwnCardData) ((OwnCardData)pr).CardItem.DetachAllEquip();
                        if (_playerCollection.RemoveItem(pr)) ++removeCounter;
                    }

                    Debug.Log(string.Format("{0}::_EventEvolu - success removes : {1}", this, removeCounter));

                    var costItemId = DataTable<ItemTable, ItemTable.Item>.Instance.Contains(alchemyItem.priceItemid)
                        ? alchemyItem.priceItemid
                        : 30300002;
                    var goldOwnData = _ownItemCollection.FindFromItem(costItemId);
                    if (goldOwnData != null)
                    {
                        // The deduction uses TotalCost from the last selection. The remaining
                        // count is shown in the status panel, and RepositionNow asks it to lay out
                        // again.
                        goldOwnData.Count -= _evolutionConfirmStatus.TotalCost;
                        _evolutionConfirmStatus.TotalAmount = goldOwnData.Count;
                    }
                    else
                    {
                        Debug.LogError(string.Format("{0}::_EventEvolu - player missing {1} item data.", this, costItemId));
                    }

                    _evolutionConfirmStatus.RepositionNow = true;

                    _evoluAnim.TargetOld = mainCardData;
                    _evoluAnim.TargetNew = gainingNewCard;
                    // The animation gets a snapshot array of the consumed materials taken at this
                    // moment.
                    _evoluAnim.Materials = _materialColl.ToArray();
                    _evoluAnim.Play();
                });
                GameEvents.AlphaWait();
            }
        }

        /// <summary>
        /// Opens the evolution diagram panel for the main card. The static characterId is assigned
        /// before the broadcast that asks for the panel. Nothing happens when MainParameter does
        /// not convert to a card.
        /// </summary>
        void EventEvolutionDigram()
        {
            Debug.Log(string.Format("{0}::_EventEvolutionDigram", this));
            var characterData = ((MainParameter).ChangeType<CardTable.Item>());
            if (characterData != null)
            {
                PanelEvolutionDiagram.characterId = characterData.id;
                Messenger.Broadcast<EventArgs>("TransformHandler",
                    new TransformParameter
                    {
                        checkGamePanelIsInstantiate = new[] { typeof (PanelEvolutionDiagram) }
                    });
            }
        }

        /// <summary>
        /// Handles selection of a recipe element from the scroll list. It walks the recipe's fixed
        /// MaterialLimit material positions and decides, per position, whether the player can
        /// supply it. Owned matches are collected into _materialColl, and each material slot is
        /// bound and greyed out when short. The confirm button is enabled only when every required
        /// material is available and the player's rank reaches the recipe's rankLevelLimit.
        /// </summary>
        void EventSelectAlchemyObj(GameObject aiObj)
        {
            if (aiObj == null) return;

            Debug.Log(string.Format("{0}::EventSelectAlchemyItem - selecting '{1}'", this, aiObj));

            var mainCardData = (CardTable.Item)MainParameter;
            if (mainCardData == null) return;

            var alchemyItem = (AlchemyTable.Item)aiObj.GetComponent<UIEventListener>().parameter;
            if (alchemyItem == null)
            {
                Debug.LogWarning(string.Format("{0}::EventSelectAlchemyObj - missing alchemy item with {1}", this, aiObj));
                return;
            }

            // The element becomes the selection before the material check, so an element the
            // player cannot afford is still selected and only the confirm button reflects that.
            _selectAlchemyObj = aiObj;

            var materialItemCounter = 0;
            var materialSuccessCounter = 0;
            // _materialColl is rebuilt from scratch for each selection, so materials from an
            // earlier recipe never carry over.
            _materialColl.Release();
            for (var i = 0; i < AlchemyTable.MaterialLimit; i++)
            {
                var material = alchemyItem.GetMaterialData(i);
                var amount = alchemyItem.GetMaterialCount(i);

                // ElementAtOrDefault yields null past the last slot, and SettingConfiguration and
                // ClearConfiguration both do nothing for a null slot.
                var cs = _materialConfigurationList.ElementAtOrDefault(i);
                var success = false;

                // Positions with no material or a zero amount do not count towards
                // materialItemCounter and get their slot cleared. A recipe without materials
                // therefore passes the counter comparison with 0 == 0.
                if (material != null && amount > 0)
                {
                    materialItemCounter++;

                    if (material is ItemTable.Item)
                    {
                        var od = _ownItemCollection.FindFromItem(material.GetId());
                        if (od != null)
                        {
                            success = od.Count >= amount;
                            if (success)
                            {
                                Debug.Log(string.Format("{0} => config item '{1}'", i, od));
                                materialSuccessCounter++;
                                // A new OwnItemData with the required amount is stored rather than
                                // the owned entry, so EventEvolu later removes just that many
                                // items.
                                _materialColl.Add(new OwnItemData { Count = amount, ItemId = od.ItemId });
                            }
                        }
                    }
                    else if (material is CardTable.Item)
                    {
                        // Candidate cards exclude the main card itself and any card placed in a
                        // formation. For example, a recipe needing 2 of a card the player holds 3
                        // free copies of succeeds, and after Sort the first two copies are taken.
                        var ocList = _ownCardCollection.FindAll(c => c.CardItem != mainCardData && !_formationCollection.ContainFromCharacter(c) && c.CardItem.id == material.GetId());
                        success = ocList.Count >= amount;
                        if (success)
                        {
                            ocList.Sort();

                            var shift = 0;
                            materialSuccessCounter++;

                            // shift counts the copies taken for this material and stops the loop
                            // at amount; copies already in _materialColl are not added a second
                            // time.
                            for (int j = 0; j < ocList.Count; j++)
                            {
                                if (shift < amount)
                                {
                                    var od = ocList[j];
                                    if (!_materialColl.Contains(od))
                                    {
                                        if (od != null)
                                            Debug.Log(string.Format("{0} => config card '{1}'", i, od.Id));
                                        _materialColl.Add(od);
                                    }
                                    shift++;
                                }
                                else break;
                            }
                        }
                    }

                    // The slot shows the material with the required amount, and a false success
                    // disables the icon so the shortage is visible.
                    SettingConfiguration(cs, material, amount, success);
                }
                else if (cs != null) ClearConfiguration(cs);
            }

            _evolutionConfirmStatus.Lv = alchemyItem.cardLevel;

            // materialItemCounter counts required materials and materialSuccessCounter counts
            // satisfied ones, so equality means nothing is missing.
            if (materialItemCounter == materialSuccessCounter)
            {
                if (playerData.CurrentRank >= alchemyItem.rankLevelLimit)
                {
                    _evolutionConfirmStatus.ConfirmBtn.isEnabled = true;
                }
                else
                {
                    _evolutionConfirmStatus.ConfirmBtn.isEnabled = false;
                    Debug.LogWarning(string.Format("{0} - player rank {1} < limit {2}", this, playerData.CurrentRank, alchemyItem.rankLevelLimit));
                }
            }
            else
            {
                _evolutionConfirmStatus.ConfirmBtn.isEnabled = false;
                Debug.LogWarning(string.Format("{0} - can't evolution {1}.", this, alchemyItem));
            }

            // TotalCost is written after the button state, and EventConfirmEvolu later compares it
            // with the owned amount of the cost item.
            _evolutionConfirmStatus.TotalCost = alchemyItem.price;
            _evolutionConfirmStatus.RepositionNow = true;
        }

        /// <summary>
        /// Same material evaluation as EventSelectAlchemyObj, but driven by an EvoluItem. It walks
        /// the packs from GetDistinctMaterialPacks, each giving a material and a count, instead of
        /// the fixed MaterialLimit positions. It also moves the IsSelected flag from the previous
        /// item to this one. Items without a Parameter, or calls made while no main card is bound,
        /// are ignored.
        /// </summary>
        void EventSelectEvoluItem(EvoluItem item)
        {
            if (item == null || item.Parameter == null) return;

            Debug.Log(string.Format("{0}::_EventSelectEvoluItem - selecting '{1}'", this, item));

            var mainCardData = (CardTable.Item)MainParameter;
            if (mainCardData == null) return;

            // The previous item is unmarked before the new one is stored, so only one EvoluItem
            // shows as selected.
            if (_selectEvolutItem != null) _selectEvolutItem.IsSelected = false;
            _selectEvolutItem = item;
            item.IsSelected = true;

            var alchemyItem = (AlchemyTable.Item)_selectEvolutItem.Parameter;

            var materialItemCounter = 0;
            var materialSuccessCounter = 0;
            _materialColl.Release();

            var distinctPacks = alchemyItem.GetDistinctMaterialPacks();

            for (var i = 0; i < distinctPacks.Length; i++)
            {
                var material = distinctPacks[i].MaterialItem;
                var amount = distinctPacks[i].Count;
                // The pack index picks the material slot, so the first pack fills the first
                // material slot, and so on.
                var cs = _materialConfigurationList.ElementAtOrDefault(i);
                var success = false;

                if (material != null && amount > 0)
                {
                    materialItemCounter++;

                    if (material is ItemTable.Item)
                    {
                        var od = _ownItemCollection.FindFromItem(material.GetId());
                        if (od != null)
                        {
                            success = od.Count >= amount;
                            if (success)
                            {
                                Debug.Log(string.Format("{0} => config item '{1}' count '{2}'", i, od, amount));
                                materialSuccessCounter++;
                                _materialColl.Add(new OwnItemData { Count = amount, ItemId = od.ItemId });
                            }
                        }
                    }
                    else if (material is CardTable.Item)
                    {
                        // Same candidate rule as in EventSelectAlchemyObj: not the main card, not
                        // in a formation, and matching the material's id.
                        var ocList = _ownCardCollection.FindAll(c => c.CardItem != mainCardData && !_formationCollection.ContainFromCharacter(c) && c.CardItem.id == material.GetId());
                        success = ocList.Count >= amount;
                        if (success)
                        {
                            ocList.Sort();

                            var shift = 0;
                            materialSuccessCounter++;

                            for (int j = 0; j < ocList.Count; j++)
                            {
                                var od = ocList[j];
                                if (shift < amount)
                                {
                                    if (!_materialColl.Contains(od))
                                    {
                                        if (od != null)
                                            Debug.Log(string.Format("{0} => config card '{1}' count '{2}'", i, od.Id, amount));
                                        _materialColl.Add(od);
                                    }
                                    shift++;
                                }
                                else break;
                            }
                        }
                    }

                    SettingConfiguration(cs, material, amount, success);
                }
                else if (cs != null) ClearConfiguration(cs);
            }

            _evolutionConfirmStatus.Lv = alchemyItem.cardLevel;

            if (materialItemCounter == materialSuccessCounter)
            {
                if (playerData.CurrentRank >= alchemyItem.rankLevelLimit)
                {
                    _evolutionConfirmStatus.ConfirmBtn.isEnabled = true;
                }
                else
                {
                    _evolutionConfirmStatus.ConfirmBtn.isEnabled = false;
                    Debug.LogWarning(string.Format("{0} - player rank {1} < limit {2}", this, playerData.CurrentRank, alchemyItem.rankLevelLimit));
                }
            }
            else
            {
                _evolutionConfirmStatus.ConfirmBtn.isEnabled = false;
                Debug.LogWarning(string.Format("{0} - can't evolution {1}.", this, alchemyItem));
            }

            _evolutionConfirmStatus.TotalCost = alchemyItem.price;
            _evolutionConfirmStatus.RepositionNow = true;
        }

        /// <summary>
        /// Binds data onto a slot's UICardIcon and shows the amount tip. The tip depth is set 10
        /// above the icon so it draws over it. The icon is disabled when status is false. The
        /// "Label_Tip" placeholder is hidden. A null slot, null data or a slot without a UICardIcon
        /// changes nothing. ClearConfiguration undoes each of these steps.
        /// </summary>
        void SettingConfiguration(GameObject configuration, object data, int amount, bool status = true)
        {
            if (configuration != null && data != null)
            {
                var ic = configuration.GetComponent<UICardIcon>();
                if (ic == null) return;

                if (ic != null)
                {
                    ic.Bind(data);
                    var agt = ic.GetAmountTipGroup();
                    if (agt != null)
                    {
                        agt.Depth = ic.depth + 10;
                        agt.CurrentAmountTip.FirstValue = amount;
                    }
                    ic.disabled = !status;
                    Debug.Log(string.Format("{0}::_SettingConfiguration - {1} status {2}", this, configuration, status));
                }

                var label_tip = configuration.transform.FindChildComponent<UILabel>("Label_Tip");
                label_tip.gameObject.Hide();
            }
        }

        void ClearAllMaterialConfig()
        {
            if (_materialConfigurationList != null)
            {
                for (int i = 0; i < _materialConfigurationList.Count; i++)
                {
                    ClearConfiguration(_materialConfigurationList[i]);
                }
            }
        }

        /// <summary>
        /// Empties a slot's icon, enables it again and reshows the "Label_Tip" placeholder,
        /// returning the slot to the state it had before SettingConfiguration.
        /// </summary>
        void ClearConfiguration(GameObject configuration)
        {
            if (configuration != null)
            {
                Debug.Log(string.Format("{0}::ClearConfiguration - {1}", this, configuration));

                var ic = configuration.GetComponent<UICardIcon>();
                if (ic != null)
                {
                    ic.Clear();
                    ic.disabled = false;
                    ic.gameObject.TryActiveChild("Label_Tip");
                }
            }
        }

        /// <summary>
        /// Shows or hides the "no evolution" background. It binds the given card onto that
        /// background's icon only when a card is supplied, so a null card keeps whatever was bound
        /// before.
        /// </summary>
        void ShowNoEvoluTag(bool active, CardTable.Item d)
        {
            if (_noEvoluBackground != null)
            {
                NGUITools.SetActive(_noEvoluBackground.gameObject, active);
                if (d != null)
                {
                    var icon = notEvoluCard;
                    if (icon != null)
                    {
                        icon.Bind(d);
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the experience table by cardType. One code uses CardExpTable and the other uses
        /// WeaponExpTable. Any other type clears the bar, and a null card leaves it as it is.
        /// </summary>
        void setCurrentCardExpStatus(CardTable.Item cardData)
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

        void setExpProgressTotalExp(int exp)
        {
            if (_expProgress != null)
            {
                _expProgress.Total = exp;
            }
        }

        /// <summary>
        /// Occupy1 marks the current experience and Occupy2 that plus extra. With extra 0, as every
        /// call in this class passes, both marks are the same value.
        /// </summary>
        void setExpProgressOccupy(int origin, int extra)
        {
            if (_expProgress != null)
            {
                _expProgress.Occupy1 = origin;
                _expProgress.Occupy2 = origin + extra;
            }
        }

        void resetExpProgress()
        {
            if (_expProgress != null)
            {
                _expProgress.Clear();
            }
        }

        /// <summary>
        /// Coroutine that queues the small icons of every recipe for the main card before the panel
        /// is shown. For each recipe it queues the material icons, the main item icon and the
        /// output item icon from cache. It then waits frame by frame until FileLoader reports done,
        /// but only when the FileLoader singleton exists. MainParameter reads the main slot, so
        /// nothing is queued while that slot is unset or empty.
        /// </summary>
        public override IEnumerator Load()
        {
            var panelCombine = Parent.GetComponent<PanelCombine>();
            var main = MainParameter;
            if (main != null)
            {
                AlchemyTable.Item[] alchemyItems = null;
                // The main parameter may be a table entry, whose id is used directly, or a player
                // resource, whose underlying resource supplies the id.
                if (main is IResourceItem)
                    alchemyItems = DataTable<AlchemyTable, AlchemyTable.Item>.Instance.FindAllByMain(((IResourceItem)main).GetId());
                else if (main is IPlayerResource)
                {
                    IResourceItem resouece = (IResourceItem)((IPlayerResource)main).GetResource();
                    alchemyItems = DataTable<AlchemyTable, AlchemyTable.Item>.Instance.FindAllByMain(resouece.GetId());
                }

                if (alchemyItems != null)
                {
                    foreach (var ai in alchemyItems)
                    {
                        var materials = ai.GetMaterialItems();
                        if (materials != null && materials.Length > 0)
                        {
                            foreach (var item in materials)
                            {
                                FileLoader.CheckAndRequest("Textures/Icons/" + item.GetSmallIconFileName(), LoadType.FromCache);
                            }
                        }

                        var mainitem = ai.GetRefMainItemData();
                        if (mainitem != null)
                        {
                            FileLoader.CheckAndRequest("Textures/Icons/" + mainitem.GetSmallIconFileName(), LoadType.FromCache);
                        }

                        var outitem = ai.GetRefOutItemData();
                        if (outitem != null)
                        {
                            FileLoader.CheckAndRequest("Textures/Icons/" + outitem.GetSmallIconFileName(), LoadType.FromCache);
                        }
                    }
                }

                // Waiting is skipped when no FileLoader instance exists, so the coroutine cannot
                // spin forever on a missing loader.
                if (!MonoSingleton<FileLoader>.IsNull())
                {
                    while (!FileLoader.isDone)
                    {
                        yield return new WaitForEndOfFrame();
                    }
                }
            }
        }

        /// <summary>
        /// Builds the evolution UI from its prefabs and wires every handler used above. Four things
        /// are set up in turn: the collections, the recipe list with its arrows and centering, the
        /// feature buttons, and the information panel. The information panel holds the slots, the
        /// confirm trigger and the tabs. Last comes the upgrade animation. Fields such as
        /// _mainConfigure, _materialConfigurationList and _evolutionConfirmStatus are first
        /// assigned here, and the binding and selection code reads them afterwards.
        /// </summary>
        protected override void RealStart()
        {
            GameObject go = null;

            _ownCardCollection = GetCollection<OwnCardCollection>();
            _playerCollection = GetCollection<PlayerCollection>();
            _ownItemCollection = GetCollection<OwnItemCollection>();
            _formationCollection = GetCollection<FormationCollection>();

            AddPrefabs("Game/Combine/Evolution_Decoration");

            // evoluation role list
            go = AddPrefabs("Game/Combine/Evolution_List");

            if (go != null)
            {
                _evoluItems = go.GetComponentsInChildren<EvoluItem>();
                _scrollViewBox = go.GetComponentInChildren<AlbeRex.ExampleScrollViewBox>();

                if (_scrollViewBox != null)
                {
                    // Any scroll movement disables the confirm button. It is enabled again only
                    // when centering finishes and EventSelectAlchemyObj re-evaluates the centered
                    // recipe.
                    _scrollViewBox.uiScrollPanel.onClipMove = panel =>
                    {
                        if (_evolutionConfirmStatus != null)
                        {
                            _evolutionConfirmStatus.ConfirmBtn.isEnabled = false;
                        }
                    };
                }

                _centerOnChild = go.GetComponentInChildren<UICenterOnChild>();
                _rightListBtn = TransformUtils.FindComponent<UIButton>(go, "BtnRight");
                if (_rightListBtn != null)
                {
                    // The right arrow steps forward through the list (dragLeft false) and the left
                    // arrow steps back.
                    _rightListBtn.AddClickEvent(() =>
                    {
                        DragList(false);
                    });
                }
                _leftListBtn = TransformUtils.FindComponent<UIButton>(go, "BtnLeft");
                if (_leftListBtn != null)
                {
                    _leftListBtn.AddClickEvent(() =>
                    {
                        DragList(true);
                    });
                }

                if (_centerOnChild != null)
                {
                    // When centering settles, the arrows are set from the centered child's shift
                    // point, with null mapped to 99, which hides both. The centered element then
                    // becomes the selected recipe, which recomputes the materials and the confirm
                    // state.
                    _centerOnChild.onFinished = () =>
                    {
                        Debug.Log(string.Format("{0}::Init - {1} has centered {2} object.", this, _centerOnChild, _centerOnChild.centeredObject));

                        if (_centerOnChild.centeredObject != null)
                        {
                            var status = _centerOnChild.transform.GetChildShiftPoint(_centerOnChild.centeredObject.transform);
                            ActiveListBtn(status != null ? status.Value : 99);
                            EventSelectAlchemyObj(_centerOnChild.centeredObject);
                        }
                    };
                }
            }

            // middle buttons
            go = AddPrefabs("Game/Combine/Evolution_Features");
            if (go != null)
            {
                // Only the triggers named "01" and "02" under "Bottom" get handlers; any others
                // are left unwired.
                foreach (var trigger in go.transform.Find("Bottom").gameObject.GetComponentsInChildren<UIEventTrigger>(true))
                {
                    if (trigger.name == ("01"))
                    {
                        trigger.Add(EventTriggerBehavior.Click, AMonoSingleton<PanelCombine>.Instance.EventTransformStrengthen);
                    }
                    if (trigger.name == ("02"))
                    {
                        trigger.Add(EventTriggerBehavior.Click, AMonoSingleton<PanelCombine>.Instance.EventTransformRetrieve);
                    }
                }
            }

            // informate panel, equipment and con
            go = AddPrefabs("Game/Combine/Evolution_Informations");
            if (go != null)
            {
                _description = go.transform.Find("Description").gameObject;
                var eventListener = _description.GetComponentInChildren<UIEventListener>(true);
                // Clicking inside the description popup hides it again; a material slot click
                // shows it.
                eventListener.onClick = (g) =>
                    {
                        NGUITools.SetActive(_description, false);
                    };

                // UIField
                _fieldInfo = go.GetComponentInChildren<UIField>(true);
                _fieldInfo.allowBindOnEquipAffect = true;
                _fieldInfo.depth = 3;

                // GoToCard button
                var btn = go.GetComponentInChildren<CharacterInfoButton>(true);
                if (btn != null)
                {
                    btn.uiButton.AddClickEvent(Parent.GetComponent<PanelCombine>().EventShowCardInfo);
                }

                // Large Icon
                _largeIcon = go.transform.FindChildComponent<UICardIcon>("artwork");
                _largeIcon.eventTrigger.Add(EventTriggerBehavior.Click, Parent.GetComponent<PanelCombine>().EventShowCardInfo);

                _expProgress = go.transform.FindChildComponent<NGUIProgress>("ExpBG");

                _evolutionConfirmStatus = go.GetComponentInChildren<UIEvolutionConfirmStatus>(true);
                // The confirm button starts enabled; the selection handlers and scrolling change
                // it later.
                _evolutionConfirmStatus.ConfirmBtn.isEnabled = true;
                _evolutionConfirmStatus.ConfirmTrigger.Add(EventTriggerBehavior.Click, EventConfirmEvolu);

                // 沒可以進化的伙伴
                _noEvoluBackground = go.transform.FindChildComponent<UISprite>("NoEvolu");
                if (notEvoluCard != null)
                {
                    notEvoluCard.ActiveComposition(UICardIcon.Composition.Lv, false);
                    notEvoluCard.ActiveComposition(UICardIcon.Composition.Cost, false);
                }

                var cfts = go.transform.Find("Configures");

                const string LABEL_CON_TIP = "Label_Tip";

                if (cfts != null)
                    foreach (var ic in cfts.gameObject.GetComponentsInChildren<UICardIcon>(true))
                    {
                        // The icon named "0" becomes the main slot, which holds MainParameter.
                        // Every other icon is a material slot that shows a description on click
                        // and is appended to _materialConfigurationList in the order
                        // GetComponentsInChildren returns it. The Contains checks keep the lists
                        // free of duplicates.
                        if (ic.name == "0")
                        {
                            _mainConfigure = ic.gameObject;
                            _mainConfigure.transform.FindChildComponent<UILabel>(LABEL_CON_TIP).text = "主體";
                        }
                        else
                        {
                            ic.eventListener.onClick = (go1) =>
                            {
                                var icon = go1.GetComponent<UICardIcon>();
                                if (icon.Parameter != null)
                                {
                                    // A card material shows the memo of its related item table
                                    // entry, while an item material shows its own memo.
                                    if (icon.Parameter is CardTable.Item)
                                    {
                                        var ctItem = (CardTable.Item)icon.Parameter;
                                        NGUITools.SetActive(_description, true);
                                        DescriptionLabel.text = ctItem.GetRelateItem().itemMemo;
                                    }
                                    else if (icon.Parameter is ItemTable.Item)
                                    {
                                        var itItem = (ItemTable.Item)icon.Parameter;
                                        NGUITools.SetActive(_description, true);
                                        DescriptionLabel.text = itItem.itemMemo;
                                    }
                                }
                            };
                            ic.ResizeCollider();

                            ic.transform.FindChildComponent<UILabel>(LABEL_CON_TIP).text = "材料";
                            if (!_materialConfigurationList.Contains(ic.gameObject))
                                _materialConfigurationList.Add(ic.gameObject);
                        }

                        if (!_configurationList.Contains(ic.gameObject))
                            _configurationList.Add(ic.gameObject);
                    }

                cfts = go.transform.Find("featuresTabs");
                if (cfts != null)
                {
                    _featuresTabGroup = cfts.GetComponent<ExampleTabGroup>();
                    if (_featuresTabGroup != null)
                    {
                        // Tab index 1 is the default. The OnSelect handler switches parts only for
                        // tabs named "0" and "2"; other tab names do nothing.
                        _featuresTabGroup.DefaultOnSelectTabIdx = 1;
                        _featuresTabGroup.OnSelect = t =>
                        {
                            switch (t.name)
                            {
                                case ("0"):
                                    EventTransformStrenthening();
                                    break;

                                case ("2"):
                                    EventTransformMake();
                                    break;
                            }
                        };
                    }
                }
            }

            // 進化動畫
            _evoluAnim = EvoluAnimateHelper.Create(GameConfigDefined.AnimDir + "ui_upgrade/upgrade");
            if (_evoluAnim != null)
            {
                _evoluAnim.transform.AppendTo(Target);
                // After the animation finishes and the player clicks, it is hidden and the combine
                // panel switches to the strengthening part. The animation also starts hidden until
                // EventEvolu plays it.
                _evoluAnim.AddEventNextAfterFinish(EventTriggerBehavior.Click, () =>
                {
                    Debug.Log(string.Format("{0}::_Init - last step.", ToString()));
                    NGUITools.SetActive(_evoluAnim.gameObject, false);
                    Parent.GetComponent<PanelCombine>().CurrentPart = PanelCombine.Part.Strengthening;
                });
                NGUITools.SetActive(_evoluAnim.gameObject, false);
            }
        }

        /// <summary>
        /// Binds the panel to its Parameter. It stores the card in the main slot and in
        /// PanelCombine.SelectCardData. For a card it fills the large icon, field info and exp bar,
        /// then lists every recipe whose main item is that card's item entry. When the card has no
        /// item entry, the method logs and returns before the gold amount at the end is refreshed.
        /// </summary>
        protected override void _Bind()
        {
            var panelCombine = Parent.GetComponent<PanelCombine>();

            MainParameter = Parameter;
            panelCombine.SelectCardData = (CardTable.Item)MainParameter;

            if (_mainConfigure != null)
            {
                var main = MainParameter;
                if (main != null)
                {
                    AlchemyTable.Item[] aiArray = null;
                    CardTable.Item alchemyCardData = null;
                    ItemTable.Item alchemyItemData = null;

                    // Only a CardTable.Item main yields recipes here; for any other main type
                    // aiArray stays null and the "no evolution" background is shown.
                    if (main is CardTable.Item)
                    {
                        alchemyCardData = (CardTable.Item)main;

                        alchemyItemData = ItemTable.FindByCardId(alchemyCardData.id);
                        if (alchemyItemData == null)
                        {
                            Debug.LogWarning(string.Format("{0} - card data {1}:{2} doesn`t match a item data", this, alchemyCardData.id, alchemyCardData.name));
                            return;
                        }

                        aiArray = DataTable<AlchemyTable, AlchemyTable.Item>.Instance.FindAllByMain(alchemyItemData.id);

                        var lrgFn = alchemyCardData.GetLargeIconFileName();
                        // The previous large icon file is released only when a different one is
                        // about to be shown, so rebinding the same card keeps its texture.
                        if (!string.IsNullOrEmpty(LastLargeIconName) && lrgFn != LastLargeIconName)
                        {
                            FileLoader.Release(new List<string>() { LastLargeIconName });
                        }

                        LastLargeIconName = lrgFn;

                        _largeIcon.Bind(alchemyCardData);
                        _fieldInfo.Bind(alchemyCardData);
                        setCurrentCardExpStatus(alchemyCardData);
                    }

                    if (aiArray != null)
                    {
                        ShowNoEvoluTag(false, null);

                        if (_scrollViewBox != null)
                        {
                            _scrollViewBox.Clear();                            
                        }

                        // Scroll elements are reused by index. A missing element is created from a
                        // prefab whose name ends in the 1-based index, so index 0 loads
                        // "Evolution_Item1". Each element shows the recipe's output card and
                        // stores the recipe in its listener parameter, which EventSelectAlchemyObj
                        // and EventConfirmEvolu read back.
                        for (int i = 0; i < aiArray.Length; i++)
                        {
                            var alchemyItemAtIdx = aiArray[i];

                            if (_scrollViewBox != null)
                            {
                                var ele = _scrollViewBox.GetElement(i);
                                if (ele == null)
                                {
                                    var obj = UnityUtil.Create("Game/Combine/Prefabs/Evolution_Item" + (i + 1));
                                    ele = obj != null ? obj.transform : null;
                                }
                                if (ele != null)
                                {
                                    var listenter = ele.GetComponent<UIEventListener>();
                                    var icon = ele.GetComponentInChildren<UICardIcon>();
                                    if (icon != null)
                                    {
                                        var data = alchemyItemAtIdx.GetRefOutCardData();
                                        icon.Bind(data);
                                    }
                                    if (listenter != null)
                                        listenter.parameter = alchemyItemAtIdx;

                                    // The first element filled while nothing is selected becomes
                                    // the selection, so after Clear a fresh bind always starts on
                                    // the first recipe.
                                    if (_selectAlchemyObj == null)
                                    {
                                        EventSelectAlchemyObj(ele.gameObject);
                                    }

                                    _scrollViewBox.AddElement(ele);
                                }
                            }
                        }

                        if (_scrollViewBox != null)
                        {
                            _scrollViewBox.ResetPosition();
                            _scrollViewBox.RefreshImmediate();
                        }

                        if (_selectAlchemyObj != null)
                        {
                            var status = _selectAlchemyObj.transform.parent.GetChildShiftPoint(_selectAlchemyObj.transform);
                            ActiveListBtn(status != null ? status.Value : 99);

                            if (_centerOnChild != null)
                            {
                                // The list is centered on the selected element. Centering is
                                // turned off when there is only one recipe, leaving it fixed in
                                // place.
                                _centerOnChild.CenterOn(_selectAlchemyObj.transform);

                                _centerOnChild.enabled = aiArray.Length > 1;
                            }
                        }
                    }
                    else
                    {
                        ShowNoEvoluTag(true, alchemyCardData);
                    }
                }
            }

            // gold
            if (_evolutionConfirmStatus != null)
            {
                // The status panel shows the player's gold as the owned amount. After an
                // evolution, EventEvolu overwrites it with the remaining count of the cost item.
                _evolutionConfirmStatus.TotalAmount = _ownItemCollection.GetGold();
                _evolutionConfirmStatus.RepositionNow = true;
            }
        }

        public override void Refresh()
        {
            if (_fieldInfo != null)
            {
                _fieldInfo.Refresh(false);
            }
        }

        /// <summary>
        /// Returns the evolution UI to an unselected state: EvoluItems, material slots and the
        /// confirm status are cleared and both selection fields are reset. The main slot is not
        /// cleared here; MainParameter keeps its value until the next bind sets it.
        /// </summary>
        public override void Clear()
        {
            for (int i = 0; i < _evoluItems.Length; i++)
            {
                _evoluItems[i].Clear();
            }

            for (int i = 0; i < _materialConfigurationList.Count; i++)
            {
                ClearConfiguration(_materialConfigurationList[i]);
            }

            if (_evolutionConfirmStatus != null) _evolutionConfirmStatus.Clear();

            _selectEvolutItem = null;
            _selectAlchemyObj = null;
        }

        /// <summary>
        /// Restores the default tab and runs Clear before Bind, so both selection fields are
        /// already null when binding starts.
        /// </summary>
        public override void Reset()
        {
            if (_featuresTabGroup != null)
            {
                _featuresTabGroup.DefaultOnSelectTabIdx = 1;
            }
            Clear();
            Bind();
        }
    }
}
