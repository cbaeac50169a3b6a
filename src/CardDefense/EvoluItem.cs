/*
 * Drives one selectable evolution row that shows an alchemy recipe's output card, its title and a
 * fixed set of material slots. Start caches child widgets and resets the slots to a blank texture.
 * Bind renders at once only when IsDone is true; otherwise it sets refreshOnce so the first Update
 * after loading renders whatever is in Parameter. Selection state follows the same deferral.
 * Clicks pass through the UIEventTrigger to OnSelect while the row is enabled.
 */
using System;
using System.Collections.Generic;
using Renmeto.UnityEngine;
using Renmeto.UnityEngine.NGUI.Extensions;
using Renmeto.UnityEngine.Extensions;

namespace CardDefense
{
    /// <summary>
    /// 进化条目
    /// </summary>
    [UnityEngine.RequireComponent(typeof(UIEventTrigger))]
    [UnityEngine.RequireComponent(typeof(UnityEngine.BoxCollider))]
    public class EvoluItem : UnityEngine.MonoBehaviour, IInitObject
    {
        /// <summary>
        /// Set at the end of Start; together with IsUpdateFinish it gates immediate rendering in
        /// Bind and IsSelected.
        /// </summary>
        private bool IsStartFinish = false;
        private bool IsUpdateFinish = false;

        /// <summary>
        /// Holds the bound recipe; Update only renders it when it is an AlchemyTable.Item.
        /// </summary>
        public object Parameter;

        /// <summary>
        /// 是否加载完成
        /// </summary>
        public bool IsDone { get { return IsStartFinish && IsUpdateFinish && FileLoader.isDone; } }

        public OnSelectDelegate OnSelect;

        public MaterialData[] Materials { get; protected set; }

        private bool _IsSelected = false;
        /// <summary>
        /// Before loading completes, the value is stored and refreshOnce makes the next Update
        /// apply it, so selection set early is not lost.
        /// </summary>
        public bool IsSelected { get { return _IsSelected; } set { _IsSelected = value; if(IsDone)ActiveSelect(value); else refreshOnce = true; } }

        public UILabel TitleLabel;
        private string GetTitleText()
        {
            if(TitleLabel!=null)
                return TitleLabel.text;
            return null;
        }
        private void SetTitleText(string text)
        {
            if(TitleLabel!=null)
                TitleLabel.text = text;
        }

        public UICardIcon TargetIcon;
        /// <summary>
        /// Reads back whatever the target icon was bound to, and binds through the icon, so it is
        /// null whenever TargetIcon is missing.
        /// </summary>
        public object TargetData
        {
            get
            {
                if(TargetIcon!=null)
                    return TargetIcon.Parameter;
                return null;
            }
            set
            {
                if(TargetIcon!=null)
                    TargetIcon.Bind(value);
            }
        }
        public UnityEngine.Transform Select;
        /// <summary>
        /// Looks up a child named "Select" on first use when the field was not assigned in the
        /// inspector.
        /// </summary>
        private void ActiveSelect(bool s)
        {
            if(Select == null)
                Select = transform.Find("Select");
            if(Select!=null)
                NGUITools.SetActive(Select.gameObject, s);
        }
        public UnityEngine.Transform Mask;
        /// <summary>
        /// The front mask covers the row while nothing is bound: OnDisable and Clear show it, while
        /// Render hides it, as does OnEnable when Parameter is set.
        /// </summary>
        private void ActiveFrontMask(bool s)
        {
            if(Mask == null)
                Mask = transform.Find("Mask");
            if(Mask!=null)
                NGUITools.SetActive(Mask.gameObject, s);
        }
        public string MaterialPrefixName = "Material_";
        public string BlankTextureName = "Textures/ui_list_bg";
        private UnityEngine.Texture GetBlankTexture()
        {
            // An empty BlankTextureName yields no texture, so the slots are left with a null
            // texture.
            if (false == string.IsNullOrEmpty(BlankTextureName))
                return FileLoader.Load<UnityEngine.Texture>(BlankTextureName);
            return null;
        }
        public string MaterailMaskSpriteName = "ui_upgrade_sicon";

        void OnEnable()
        {
            // The handler is added here and removed in OnDisable, so a row that is disabled and
            // enabled again keeps a single registration.
            GetComponent<UIEventTrigger>().Add(EventTriggerBehavior.Click, EventOnSelect);
            if(Parameter!=null){
                ActiveFrontMask(false);
            } 
        }
        void OnDisable()
        {
            GetComponent<UIEventTrigger>().Remove(EventTriggerBehavior.Click, EventOnSelect);
            ActiveFrontMask(true);
        }
        void EventOnSelect()
        {
            if (null != OnSelect)
                OnSelect(this);
        }
        void Start()
        {
            if (TitleLabel == null)
                TitleLabel = transform.FindChildComponent<UILabel>("Title");
            if (TargetIcon == null)
                TargetIcon = transform.FindChildComponent<UICardIcon>("Target");
            // Hides the cost part of the target card icon, which this row does not use.
            if (TargetIcon != null)
                TargetIcon.ActiveComposition(UICardIcon.Composition.Cost, false);
            if (false == string.IsNullOrEmpty(BlankTextureName))
                FileLoader.CheckAndRequest(BlankTextureName, LoadType.FromCache);

            InitMaterails();
            IsStartFinish = true;
        }
        /// <summary>
        /// Starts true, so the first Update always applies the bound Parameter and the selection
        /// state, even when Bind was never called.
        /// </summary>
        private bool refreshOnce = true;
        void Update()
        {
            if (refreshOnce)
            {
                if (Parameter != null && Parameter is AlchemyTable.Item)
                    Render((AlchemyTable.Item)Parameter);
                ActiveSelect(_IsSelected);
                refreshOnce = false;
            }
            // Set on every frame, but it only matters on the first one, which opens the IsDone
            // gate.
            IsUpdateFinish = true;
        }
        /// <summary>
        /// Builds one MaterialData per child of "Materials", indexed by the number after the
        /// prefix. For example "Material_2" with prefix "Material_" gives Substring(9) = "2", so it
        /// goes into slot 2. Children must be named prefix plus 0 to childCount-1; otherwise
        /// int.Parse or the array store throws. A missing "Materials" child leaves Materials
        /// untouched.
        /// </summary>
        private void InitMaterails()
        {
            if(!string.IsNullOrEmpty(MaterialPrefixName))
            {
                var parent = transform.Find("Materials");
                if(parent==null)return;
                
                // A fresh array each call, so Clear also drops the Parameter values that Render
                // set on the old slots.
                Materials = new MaterialData[parent.childCount];

                parent.ForEachChild(t => 
                {
                    var name = t.name.Substring(MaterialPrefixName.Length);
                    var data = new MaterialData();
                    data.MaterialTexture = t.GetComponent<UITexture>();
                    data.MaskSprite = t.FindChildComponent<UISprite>("Mask");
                    data.BackgoundTexture = t.FindChildComponent<UITexture>("Bg");
                    if (data.MaterialTexture != null)
                        data.MaterialTexture.mainTexture = GetBlankTexture();
                    if (data.MaskSprite != null)
                        data.MaskSprite.spriteName = MaterailMaskSpriteName;
                    if (data.BackgoundTexture != null)
                        data.BackgoundTexture.mainTexture = GetBlankTexture();
                    Materials[int.Parse(name)] = data;
                });
            }
        }

        /// <summary>
        /// Resolves the recipe output to a card. An item uses its related card, a card is used
        /// directly, and any other type or a null card returns without changing the display.
        /// </summary>
        void Render(AlchemyTable.Item data)
        {
            IResourceItem material = data.GetRefOutItemData();
            if (material == null)
                return;
            
            CardTable.Item card = null;
            if (material is ItemTable.Item)
                card = ((ItemTable.Item)material).relateCardData;
            else if (material is CardTable.Item)
                card = (CardTable.Item)material;
            if (card == null)
                return;

            #region Materiails
            if (Materials != null)
            {
                for (int i = 0; i < Materials.Length; i++)
                {
                    var m = Materials[i];
                    // Each slot is wrapped on its own so that an exception in one slot is logged
                    // and the rest still render.
                    try
                    {
                        var mat = data.GetMaterialData(i);
                        if(mat != null)
                        {
                            m.Parameter = mat;

                            if (m.MaterialTexture != null)
                            {
                                string textureName = mat.GetSmallIconFileName();
                                m.MaterialTexture.mainTexture = Utils.LoadResource<UnityEngine.Texture>(textureName);
                                // A missing icon file leaves the texture widget hidden rather than
                                // showing an empty image.
                                if (m.MaterialTexture.mainTexture == null)
                                {
                                    UnityEngine.Debug.LogWarning(string.Format("{0}::Render - missing item {1} texture at '{2}'",
                                            this, mat.GetId(), textureName));
                                    NGUITools.SetActive(m.MaterialTexture.gameObject, false);
                                }
                                else
                                {
                                    NGUITools.SetActive(m.MaterialTexture.gameObject, true);
                                }
                            }
                        }
                        else
                        {
                            // Slots with no material for index i are emptied: texture cleared and
                            // hidden, mask shown, background cleared.
                            m.Parameter = null;
                            if (m.MaterialTexture != null)
                            {
                                m.MaterialTexture.mainTexture = null;
                                NGUITools.SetActive(m.MaterialTexture.gameObject, false);
                            }
                            if(m.MaskSprite!=null)
                            {
                                m.MaskSprite.enabled = true;
                            }
                            if (m.BackgoundTexture != null)
                                m.BackgoundTexture.mainTexture = null;
                        }                     
                    }
                    catch (Exception err)
                    {
                        UnityEngine.Debug.LogError(string.Format("{0}::Render - {1} => {2}", this, i, err.Message));
                    }
                }
            }  
            #endregion

            SetTitleText(card.title);
            TargetData = card;
            ActiveFrontMask(false);
        }

        /// <summary>
        /// Resets the row to its unbound look: text, icon and slots go back to blank, and the mask
        /// is shown.
        /// </summary>
        public void Clear()
        {
            Parameter = null;
            SetTitleText(null);
            if (TargetIcon != null)
                TargetIcon.Clear();

            InitMaterails();
            ActiveFrontMask(true);
        }
        public void Bind(AlchemyTable.Item data)
        {
            // A null argument only clears Parameter; the visuals stay as they were until Clear is
            // called.
            if (data != null)
            {
                if(IsDone)
                    Render(data);
                else
                    refreshOnce = true;
            }
            // Assigned after the deferral flag is set, so the Update that handles refreshOnce
            // reads this new value.
            Parameter = data;
        }

        public delegate void OnSelectDelegate(EvoluItem self);

        /// <summary>
        /// Per-slot widget references plus the material object shown in that slot, or null when the
        /// slot is empty.
        /// </summary>
        public class MaterialData
        {
            public object Parameter;
            public UITexture MaterialTexture;
            public UITexture BackgoundTexture;
            public UISprite MaskSprite;
        }
    }
}
