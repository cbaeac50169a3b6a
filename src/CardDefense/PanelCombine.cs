/*
 * Hosts the card-combining screen, which has four sub-panels: making, strengthening, evolution and
 * retrieve. Each sub-panel is created the first time it is needed, as a named child object, and is
 * cached in _PartDic. Setting CurrentPart or calling SetParameter sets the base flag
 * allowUpdateOnce. OnOnceUpdate then calls refresh, either straight away or after the wait panel
 * plays. refresh activates the chosen part, hands it its stored parameter and hides the others.
 * The panel also holds the strengthening type rules, a child card-info panel, and the card last
 * picked through UI events, which the info and material checks use.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Renmeto.UnityEngine;
using Renmeto.UnityEngine.Extensions;

namespace CardDefense {
    [Prefab("Game/Combine/Panel_Combine")]
    public class PanelCombine : BaseGamePanel<PanelCombine>, IGamePanel {
        /// <summary>
        /// 稀有度5 之後，強化這些類型的卡片為主體時，只能使用素材卡去強化，不能回收
        /// </summary>
        public List<StrengtheningCardTypeRule> StrengtheningCardTypeRuleList;

        /// <summary>
        /// 稀有度5 之後，不能回收的卡片類型。
        /// </summary>
        public List<int> RetrieveNotInCardTypeList;

        #region 內部類別包含
        /// <summary>
        /// Serializable lets Unity edit and save the rule list on the panel.
        /// </summary>
        [System.Serializable]
        public class StrengtheningCardTypeRule
        {
            public int AsMainCardType;
            /// <summary>
            /// This list may be null, and every reader here checks for that before using it.
            /// </summary>
            public List<int> AsMaterialCardTypeList;
        }
        #endregion

        private PanelCardInfo mCardInfoDetail;

        /// <summary>
        /// Cache for StrengtheningDiffWorkCardTypeArray. It is filled on the first read and never
        /// rebuilt, so later edits to the rule list are not seen.
        /// </summary>
        private int[] _StrengtheningDiffWorkCardArray;
        /// <summary>
        /// [Get only]所有在 StrengtheningCardTypeRule出現的卡片類型
        /// </summary>
        public int[] StrengtheningDiffWorkCardTypeArray
        {
            get
            {
                // While the rule list is null this returns null, and the array is built on a later
                // read. For example, rules {main 3, materials [5,3]} and {main 7, materials null}
                // give [3,5,7]: each type appears once, in the order it is first met.
                if (_StrengtheningDiffWorkCardArray == null && StrengtheningCardTypeRuleList != null)
                {
                    List<int> __list = new List<int>();
                    StrengtheningCardTypeRuleList.ForEach((__rule) =>
                    {
                        if (!__list.Contains(__rule.AsMainCardType))
                        {
                            __list.Add(__rule.AsMainCardType);
                        }
                        if (__rule.AsMaterialCardTypeList != null)
                        {
                            __rule.AsMaterialCardTypeList.ForEach(__cardType =>
                            {
                                if (!__list.Contains(__cardType))
                                {
                                    __list.Add(__cardType);
                                }
                            });
                        }
                    });
                    _StrengtheningDiffWorkCardArray = __list.ToArray();
                }
                return _StrengtheningDiffWorkCardArray;
            }
        }
        /// <summary>
        /// Cache for StrengtheningAsMainCardTypeArray, built once like the array above. The example
        /// rules above give [3,7].
        /// </summary>
        private int[] _StrengtheningAsMainCardTypeArray;
        /// <summary>
        /// [Get only]在 StrengtheningCardTypeRule出現的卡片類型
        /// </summary>
        public int[] StrengtheningAsMainCardTypeArray
        {
            get
            {
                if (_StrengtheningAsMainCardTypeArray == null && StrengtheningCardTypeRuleList != null)
                {
                    List<int> __list = new List<int>();
                    StrengtheningCardTypeRuleList.ForEach((__rule) =>
                    {
                        if (!__list.Contains(__rule.AsMainCardType))
                        {
                            __list.Add(__rule.AsMainCardType);
                        }
                    });
                    _StrengtheningAsMainCardTypeArray = __list.ToArray();
                }
                return _StrengtheningAsMainCardTypeArray;
            }
        }

        /// <summary>
        /// 強化、進化、製作
        /// </summary>
        public enum Part
        {
            [Description("製作")]
            Making,
            [Description("強化")]
            Strengthening,
            [Description("進化")]
            Evolution,
            [Description("回收")]
            Retrieve,
        }
        /// <summary>
        /// A new panel opens on Strengthening unless a caller sets CurrentPart first.
        /// </summary>
        private Part _CurrentPart = Part.Strengthening;

        /// <summary>
        /// Holds one sub-panel per Part. refresh creates a missing entry and recreates any entry
        /// that compares equal to null.
        /// </summary>
        protected Dictionary<Part, MainBase> _PartDic = new Dictionary<Part, MainBase>();
        public Dictionary<Part, MainBase> SystemPartDic
        {
            get
            {
                
                return this._PartDic;
            }
        }

        /// <summary>
        /// The setter prepares the info panel before use: it checks that it is initialised, sets
        /// this panel as its previous panel, moves it under this transform and starts it hidden.
        /// </summary>
        public PanelCardInfo CardInfoDetail
        {
            get { return mCardInfoDetail; }
            set
            {
                mCardInfoDetail = value;
                if (mCardInfoDetail != null)
                {
                    mCardInfoDetail.CheckInitValid();
                    mCardInfoDetail.SetPrePanel(this, null);
                    mCardInfoDetail.transform.AppendTo(transform);
                    NGUITools.SetActive(mCardInfoDetail.gameObject, false);
                }
            }
        }
        
        /// <summary>
        /// A type of 0 or less, or a type with no rule, gives null. Otherwise Find returns the
        /// material list of the first rule whose main type matches, and this is the rule's own list
        /// object.
        /// </summary>
        public List<int> FindStrengthenAsMaterialList(int mainCardType)
        {
            if (mainCardType > 0)
            {
                var __result = StrengtheningCardTypeRuleList.Find(s => s.AsMainCardType == mainCardType);
                if (__result!= null)
                {
                    return __result.AsMaterialCardTypeList;
                }
            }
            return null;
        }
        
        /// <summary>
        /// Scans every rule, so if two rules share a main type, both of their material lists count.
        /// For example, with rules {3, [5]} and {3, [8]}, the call (3, 8) returns true. A null rule
        /// list, or a rule with a null material list, counts as not allowed.
        /// </summary>
        public bool ContainMaterialForStrengthen(int mainCardTyeId, int materailCardTypeId)
        {
            if (StrengtheningCardTypeRuleList != null)
            {
                for (int i = 0; i < StrengtheningCardTypeRuleList.Count; i++)
                {
                    var __rule = this.StrengtheningCardTypeRuleList[i];
                    if (__rule.AsMainCardType == mainCardTyeId && __rule.AsMaterialCardTypeList != null)
                    {
                        if (__rule.AsMaterialCardTypeList.Contains(materailCardTypeId))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        #region Part
        public Part CurrentPart
        {
            get 
            {
                return _CurrentPart;
            }
            set
            {
                _CurrentPart = value;
                // Switching parts does no work here. The flag makes the next once-update rebuild
                // the view.
                allowUpdateOnce = true;
            }
        }

        /// <summary>
        /// 按返回鍵的時候..
        /// </summary>
        public EventDelegate.Callback OnBack { get; set; }
        #endregion

        /// <summary>
        /// Dictionary's indexer throws KeyNotFoundException for a part that refresh has not created
        /// yet.
        /// </summary>
        public MainBase GetPart(Part part)
        {
            if (_PartDic != null)
            {
                return _PartDic[part];
            }
            return null;
        }
        

        /// <summary>
        /// Stores one parameter object per part. refresh hands it to that part each time the part
        /// is shown.
        /// </summary>
        Dictionary<Part, object> paramterDic = new Dictionary<Part, object>();
        /// <summary>
        /// 設重部件所要使用的參數
        /// </summary>
        public void SetParameter(Part part, object parameter)
        {
            // A second call for the same part replaces the earlier value.
            if (!paramterDic.ContainsKey(part))
            {
                paramterDic.Add(part, parameter);
            }else{
                paramterDic[part] = parameter;
            }
            // The flag makes the next once-update refresh the view, so the part receives the new
            // parameter.
            allowUpdateOnce = true;
        }

        public AudioClip[] SoundEffects;

        /// <summary>
        /// The weapon and card experience tables are initialised here, only if not already awake,
        /// so they are ready before any sub-panel reads them.
        /// </summary>
        void Awake
        (
        )
        {
            if (!DataTable<WeaponExpTable, WeaponExpTable.Item>.IsAwake)
            {
                DataTable<WeaponExpTable, WeaponExpTable.Item>.Init();
            }
            
            if (!DataTable<CardExpTable, CardExpTable.Item>.IsAwake)
            {
                DataTable<CardExpTable, CardExpTable.Item>.Init();
            }
        }

        /// <summary>
        /// Attaches a new child object named after the part, carrying that part's component. A
        /// value outside the four cases returns null.
        /// </summary>
        MainBase CreateMainPanel(Part p)
        {
            MainBase __panel = null;
            switch (p)
            {
                case Part.Strengthening:
                    __panel = this.gameObject.AddNewChild<Strengthen>("Strengthen");
                    break;
                case Part.Evolution:
                    __panel = this.gameObject.AddNewChild<Evolution>("Evolution");
                    break;
                case Part.Making:
                    __panel = this.gameObject.AddNewChild<Making>("Making");
                    break;
                case Part.Retrieve:
                    __panel = this.gameObject.AddNewChild<Retrieve>("Retrieve");
                    break;
            }
            return __panel;
        }

        /// <summary>
        /// Returns null for a part that has never had a parameter set.
        /// </summary>
        object GetParameter(Part part)
        {
            return paramterDic.ContainsKey(part) ? paramterDic[part] : null;
        }

        /// <summary>
        /// Clears the selection, shows the background, then gets or creates the panel for the
        /// current part before toggling visibility.
        /// </summary>
        void refresh()
        {
            SelectCardData = null;
            MainBase __currentpanel = null;
            NGUITools.SetActive(Background, true);
            object __paramter = GetParameter(_CurrentPart);
            if (!_PartDic.ContainsKey(this._CurrentPart))
            {
                __currentpanel = CreateMainPanel(this._CurrentPart);
                _PartDic.Add(this._CurrentPart, __currentpanel);
            }else{
                __currentpanel = _PartDic[this._CurrentPart];
                if (__currentpanel == null)
                {
                    __currentpanel = CreateMainPanel(this._CurrentPart);
                    _PartDic[this._CurrentPart] = __currentpanel;
                }
            }

            foreach (var __pair in _PartDic)
            {
                if (__pair.Value == null) continue;
                var __target = __currentpanel.Target;
                if(__target == null)
                {
                    continue;
                }
                if (__pair.Value == __currentpanel)
                {
                    NGUITools.SetActive(__currentpanel.gameObject, true);
                    // The parameter is assigned before Reset so that Reset sees the new value.
                    __currentpanel.Parameter = __paramter;
                    // Reset runs only on a reused panel that is already initialised and bound.
                    if (__currentpanel.IsInitialized && __currentpanel.HasBind)
                    {
                        __currentpanel.Reset();
                    }
                }else{
                    
                    NGUITools.SetActive(__pair.Value.gameObject, false);
                }
            }
            // Brings the volume of the NGUI sound players up to date after objects are turned on
            // or off.
            MonoSingleton<Audio>.Instance.UpdateAllNGUIPlaySoundVolume();
            // Subscribers get the part that was just shown.
            if (OnPartWakeUp != null)
            {
                OnPartWakeUp(__currentpanel);
            }
        }

        /// <summary>
        /// Caches the formation collection that CheckOnMaterial needs. Sets the background texture
        /// depth to -1 and clears the selection.
        /// </summary>
        protected override void RealInit()
        {
            this.formationCollection = GetCollection<FormationCollection>();
            this.BGUiTexture.depth = -1;
            Clear();
        }
        
        public void BackgroundShow()
        {
            // Dictionary's indexer throws KeyNotFoundException if the Retrieve part has not been
            // created yet.
            _PartDic[Part.Retrieve].Target.gameObject.SetActive(true);
            if (Background != null) NGUITools.SetActive(Background, true);
        }

        public void BackgroundHide()
        {
            // Needs the Retrieve part to exist, for the same reason as BackgroundShow.
            _PartDic[Part.Retrieve].Target.gameObject.SetActive(false);
            if (Background != null) NGUITools.SetActive(Background, false);
        }
        
        /// <summary>
        /// The part-switch events set this flag so that their refresh runs inside the wait panel.
        /// </summary>
        bool isWaiting = false;

        FormationCollection formationCollection;

        protected override void OnKeepUpdate()
        {
            
        }

        protected override void OnOnceUpdate()
        {
            if (_PartDic == null) return;
            // The flag is cleared as soon as the wait panel starts, and refresh runs from its
            // callback. Later once-updates refresh directly.
            if (isWaiting)
            {
                BetterWaitPanel.Instance.Play(() =>
                {
                    refresh();
                });
                isWaiting = false;
            }
            else
            {
                refresh();
            }
        }

        public override void Clear()
        {
            SelectCardData = null;
            base.Clear();
        }

        /// <summary>
        /// Turns the children on or off, not this panel's own object.
        /// </summary>
        public override void Show()
        {
            NGUITools.SetActiveChildren(this.gameObject, true);
        }

        public override void Hide()
        {
            NGUITools.SetActiveChildren(this.gameObject, false);
        }

        protected override void OnDestroy()
        {
            
            // Shuts down the StrengthenAnimation instance, but only if one is awake.
            if (StrengthenAnimation.IsAwake)
            {
                StrengthenAnimation.Quit();
            }
        }
        #region UI Event
        /// <summary>
        /// Handles the <see cref="UIButtonMessage"/> transform evolution event.
        /// </summary>
        public void EventTransformEvolution()
        {
            // Clicks before initialisation are ignored. Each of the switch events follows this
            // pattern.
            if (IsInitialized)
            {
                this.CurrentPart = Part.Evolution;
                this.isWaiting = true;
            }
        }
        
        /// <summary>
        /// Handles the <see cref="UIButtonMessage"/> transform making event.
        /// </summary>
        public void EventTransformMaking()
        {
            if (IsInitialized)
            {
                // Asks FileLoader to fetch the alchemy resources for the manufacture list from
                // cache before switching to the Making part.
                var __items = CardEntities.Instance.ManufactureList;
                if (__items != null && __items.Count > 0)
                {
                    string[] __paths = GameConfigDefined.GetAlchemyResourcePaths(__items);
                    for (int i = 0; i < __paths.Length; i++)
                    {
                        FileLoader.CheckAndRequest(__paths[i], LoadType.FromCache);
                    }
                }
                this.CurrentPart = Part.Making;
                this.isWaiting = true;
            }
        }
        
        /// <summary>
        /// Handles the <see cref="UIButtonMessage"/> transform strengthen event.
        /// </summary>
        public void EventTransformStrengthen()
        {
            if (IsInitialized)
            {
                this.CurrentPart = Part.Strengthening;
                this.isWaiting = true;
            }
        }

        public void EventTransformRetrieve()
        {
            if (IsInitialized)
            {
                this.CurrentPart = Part.Retrieve;
                this.isWaiting = true;
            }
        }

        public void EventTransformBack()
        {
            // Runs the transition first. Its callback invokes OnBack and then closes this panel.
            GameEvents.Transition(null, () => {
                if (OnBack != null)
                {
                    OnBack();
                }
                PanelCombine.Quit();
            });
        }

        public void EventSelectData(GameObject go)
        {
            // A UIItem is tried first. A UICardIcon counts only if its Parameter is a
            // CardTable.Item. Any other object leaves the selection unchanged.
            var card = go.GetComponent<UIItem>();
            if (card != null)
            {
                var tmpData = card.GetItemValue<CardTable.Item>();
                SelectCardData = tmpData;
            }
            else
            {
                var icon = go.GetComponent<UICardIcon>();
                if (icon != null && icon.Parameter is CardTable.Item)
                {
                    SelectCardData = (CardTable.Item)icon.Parameter;
                }
            }
        }
        /// <summary>
        /// 現以在編隊中或在進化中               => false
        /// 現以在背包中，又在編隊中             => false
        /// 現以在背包中，又在編隊中，又在進化中  => false
        /// </summary>
        public bool CheckOnMaterial(CardTable.Item d)
        {
            // A null card returns true. A card that is in a formation, locked or equipped returns
            // false, and the same dialogue is shown once in each of these cases.
            bool isOkay = true;
            if (d != null)
            {
                if (formationCollection.ContainFromCharacter(d))
                {//編入隊伍中不給選取回收
                    isOkay = false;
                }
                else if (d.lockUp)
                { //有進化名單不給選取回收
                    isOkay = false;
                }
                else if (d.isEquipped)
                {
                    isOkay = false;
                }
                if (!isOkay)
                {
                    DialogueWindowTable.ShowDialogue(DialogueWindowTable.Dialogue.InFormationOrLock, DialogueWindowTable.DefaultTriggerDic);
                }
            }
            return isOkay;
        }
        public CardTable.Item SelectCardData
        {
            get;
            set;
        }
        public void EventShowCardInfo()
        {
            // Finds the owned card whose CardItem is the same object as the selection. When there
            // is no match, ShowCardInfo receives null and does nothing.
            ShowCardInfo(DataCollectionFactory.Instance.GetDataCollection<OwnCardCollection>().Find(oc => oc.CardItem == this.SelectCardData));
        }
        #endregion
        /// <summary>
        /// Does nothing when no part exists or there is no info panel. The current part must
        /// already be in _PartDic. Character and equipment cards go through GotoCardInfo with the
        /// background hidden, and its callback restores the background and refreshes the part.
        /// Other cards are bound into PanelCardInfo.Instance and rendered.
        /// </summary>
        public void ShowCardInfo(OwnCardData cardData, PanelCardInfo.Part part = PanelCardInfo.Part.Base)
        {
            if (_PartDic == null || _PartDic.Count == 0) return;
            if (CardInfoDetail != null && cardData != null)
            {
                var __p = this._PartDic[CurrentPart];
                var __target = __p.Target;
                var __panelTarget = __target.gameObject;

                if (cardData.IsCharacter || cardData.IsEquip)
                {
                    NGUITools.SetActive(Background, false);
                    GameEvents.GotoCardInfo(cardData, part, __panelTarget, () =>
                    {
                        NGUITools.SetActive(Background, true);
                        __p.Refresh();
                    });
                }
                else
                {
                    PanelCardInfo.Instance.BindCurrentPlayerCard(cardData);
                    PanelCardInfo.Instance.Render();
                }
                Debug.Log(string.Format("{0}::ShowCardInfo - hide '{1}'", this.ToString(), part.ToString()));
            }
        }

        public void ShowCardInfo(CardTable.Item cardItem, PanelCardInfo.Part part = PanelCardInfo.Part.Base)
        {
            if (_PartDic == null || _PartDic.Count == 0) return;
            if (CardInfoDetail != null && cardItem != null)
            {
                // Looks up the owned card by the same CardItem object. A card that is not owned
                // returns before anything is shown.
                var __cardData = DataCollectionFactory.Instance.GetDataCollection<OwnCardCollection>().Find(oc => oc.CardItem == cardItem);
                if (__cardData == null) return;
                var __p = this._PartDic[CurrentPart];
                var __target = __p.Target;
                var __panelTarget = __target.gameObject;

                if (__cardData.IsCharacter || __cardData.IsEquip)
                {
                    NGUITools.SetActive(Background, false);
                    GameEvents.GotoCardInfo(__cardData, part, __panelTarget, () =>
                    {
                        NGUITools.SetActive(Background, true);
                        __p.Refresh();
                    });
                }
                else
                {
                    PanelCardInfo.Instance.BindCurrentPlayerCard(__cardData);
                    PanelCardInfo.Instance.Render();
                }
                Debug.Log(string.Format("{0}::ShowCardInfo - hide '{1}'", this.ToString(), part.ToString()));
            }
        }

        #region IGamePanel Members
        /// <summary>
        /// Invoked at the end of each refresh with the part that became active.
        /// </summary>
        public System.Action<MainBase> OnPartWakeUp;

        /// <summary>
        /// The explicit IGamePanel members below pass through to the base panel's methods and
        /// properties.
        /// </summary>
        void IGamePanel.Init()
        {
            Init();
        }

        Coroutine IGamePanel.StartCoroutine(IEnumerator routine)
        {
            return base.StartCoroutine(routine);
        }

        Coroutine IGamePanel.StartCoroutine(string methodName)
        {
            return base.StartCoroutine(methodName);
        }

        Coroutine IGamePanel.StartCoroutine(string methodName, object parameter)
        {
            return base.StartCoroutine(methodName, parameter);
        }

        GameObject IGamePanel.gameObject
        {
            get
            {
                return this.gameObject;
            }
        }

        bool IGamePanel.IsInitialized
        {
            get
            {
                return base.IsInitialized;
            }
        }
        #endregion
    }

}
