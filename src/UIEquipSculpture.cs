/*
 * A card icon for equipment that extends UIIcon with a Data child showing level and cost. Bind
 * copies the card row's fields into the view* cache fields. _Reposition then draws from that
 * cache: it dims the labels while the item is equipped, and it shows the guild, class, level and
 * cost, or hides them for the default icon. _Init must run before labels are drawn, because it
 * finds or creates the Data child and its lv and cost labels. Clear resets the cache and blanks
 * the display.
 */
using UnityEngine;
using Renmeto.UnityEngine;
using Renmeto.UnityEngine.Extensions;
using CardDefense;
using System;
using System.Linq;
using Renmeto;

public class UIEquipSculpture : UIIcon
{

    #region fields

    /// <summary>
    /// Card type number associated with equipment cards; nothing in this class reads it.
    /// </summary>
    public const short DEFAULT_CARDTYPE = 20;
    public static readonly string RESOURCE_SELF = "Prefabs/Cards/EquipSculpture";
    //-------------------------------------------------------------------------
    public UIDataView Data;
    //-------------------------------------------------------------------------
    private UIDataView.Composition[] _DataCompositions = new UIDataView.Composition[]
    {
        UIDataView.Composition.lv,
        UIDataView.Composition.cost
    };
    /// <summary>
    /// Same white as _RecoverStatusColor but with alpha 100 of 255, so an equipped card's numbers
    /// appear faded.
    /// </summary>
    private UnityEngine.Color32 _LabelStatusColor = new UnityEngine.Color32(255, 255, 255, 100);
    private UnityEngine.Color32 _RecoverStatusColor = new UnityEngine.Color32(255, 255, 255, 255);
    //--- Equip view cache --------------------------------------------------------
    public int viewCostValue;
    public int viewLvValue;
    public int viewMaxLvValue;
    public int ViewRarity;
    /// <summary>
    /// -1 marks "no guild" and is the value Clear restores; ViewClass uses the same convention.
    /// </summary>
    public int ViewGuild = -1;
    public int ViewClass = -1;

    #endregion

    /// <summary>
    /// EquipSculpture專用穿戴狀態使用bool語意標示是否穿戴
    /// </summary>
    public bool Equiped
    {
        get
        {
            return Status;
        }
        set
        {
            // The prompt is switched only when the prompt component is in use, so Status still
            // changes when it is off.
            Status = value;
            if (UsePromptComponent)
            {
                if (value)
                    prompt = UIIcon.Prompt.Formation;
                else
                    prompt = Prompt.None;
            }
        }
    }
    #region 已被移動 Moved

    private void _ChangeLabelColor(UIDataView.Composition composition, UnityEngine.Color32 color)
    {
        // Only the two labels this icon creates are recolored; other keys are ignored.
        if (composition == UIDataView.Composition.cost || composition == UIDataView.Composition.lv)
        {
            this.Data.GetComposition<UILabel>(composition).gradientTop = color;
        }
    }
    #endregion

    #region Unity Revice
    protected override void Awake()
    {
        // The feature flags are set before base.Awake so they are already in place when the base
        // class runs it.
        UseGuildComponent = true;
        UseClassComponent = true;
        UseRareComponent = false;
        UseSelectedComponent = true;
        UsePromptComponent = true;
        UseNewRareComponent = true;
        base.Awake();
    }
    #endregion

    #region NGUI Reposition and Init
    protected override void _Init()
    {
        #region Fixed Null

        // Supplies a default background texture name when none is set, before base._Init runs.
        if (string.IsNullOrEmpty(DefaultBackgroundTextureName))
            DefaultBackgroundTextureName = "ui_list_bg";

        #endregion

        string key = null;
        Transform target = null;
        base._Init();

        #region Data

        key = "Data";
        if (Data == null)
        {
            // An existing child named "Data" is adopted before a new one is instantiated, so
            // repeated _Init calls do not duplicate it.
            target = base.transform.Find(key);
            if (target == null)
            {
                target = gameObject.AddChild(RESOURCE_DATA).transform;
                target.name = key;
            }
            Data = target.GetComponent<UIDataView>();
            if (Data == null)
                Data = target.gameObject.AddComponent<UIDataView>();
        }
        else
            Data.transform.AppendTo(transform);
        //字型設定
        Data.Font = DefaultFont;

        foreach (UIDataView.Composition DataComposition in _DataCompositions)
        {
            // A key is added to Views only when no label exists yet. Reposition then creates the
            // label before it is anchored.
            if (!Data.Contains(DataComposition))
                Data.Views.Add(DataComposition);
            Data.Reposition();
            _DataLabelInitAndAnchor(Data, DataComposition);
        }
        #endregion
    }


    protected override void _Reposition()
    {
        #region Data Label Changecolor
        // Equipped cards get the faded label color; unequipped cards get full opacity back.
        if (Equiped)
        {
            _ChangeLabelColor(UIDataView.Composition.cost, this._LabelStatusColor);
            _ChangeLabelColor(UIDataView.Composition.lv, this._LabelStatusColor);
        }
        else
        {
            _ChangeLabelColor(UIDataView.Composition.cost, this._RecoverStatusColor);
            _ChangeLabelColor(UIDataView.Composition.lv, this._RecoverStatusColor);
        }
        #endregion

        // Cached values are drawn only for a non-default icon; the default icon hides the guild,
        // class and rare children.
        if (!IsDefault)
        {
            ShowGuild(ViewGuild);
            ShowClass(ViewClass);
            LvValue(viewLvValue, viewMaxLvValue);
            CostValue(viewCostValue);
        }
        else
        {
            gameObject.TryActiveChild(UIIcon.Composition.Guild.ToString(), false);
            gameObject.TryActiveChild(UIIcon.Composition.Class.ToString(), false);
            gameObject.TryActiveChild(UIIcon.Composition.Rare.ToString(), false);
        }

        // The base reposition runs after this class's labels and children are updated.
        base._Reposition();
    }
    #endregion

    #region 已被移動 Moved


    /// <summary>
    /// 卡片单行Label赋值
    /// </summary>
    public void LvValue(int lv, int maxLv)
    {
        if (Data != null)
        {
            // Re-running the init and anchor step before every write keeps the label set up even
            // if Data was replaced. For lv = 5 the text is "Lv.5".
            _DataLabelInitAndAnchor(Data, UIDataView.Composition.lv);
            Data.Text(UIDataView.Composition.lv, string.Format("Lv.{0}", lv.ToString()));
        }
    }
    /// <summary>
    /// 卡片单行Label赋值
    /// </summary>
    public void CostValue(int cost)
    {
        if (Data != null)
        {
            _DataLabelInitAndAnchor(Data, UIDataView.Composition.cost);
            // For cost = 12 the label reads "COST 12".
            Data.Text(UIDataView.Composition.cost, string.Format("COST {0}", cost));
        }
    }
    #endregion

    /// <summary>
    /// 可复写的Clear方法。
    /// </summary>
    public override void Clear()
    {
        base.Clear();
        this.viewLvValue = 0;
        this.viewMaxLvValue = 0;
        this.viewCostValue = 0;
        this.ViewClass = -1;
        this.ViewGuild = -1;
        this.ViewRarity = 0;
        // Writes empty strings to the labels, keeping them in place but blank, and Data must
        // already exist by now.
        Data.Text(UIDataView.Composition.lv, string.Empty);
        Data.Text(UIDataView.Composition.cost, string.Empty);

        gameObject.TryActiveChild(UIIcon.Composition.Guild.ToString(), false);
        gameObject.TryActiveChild(UIIcon.Composition.Class.ToString(), false);
        gameObject.TryActiveChild(UIIcon.Composition.Rare.ToString(), false);
        DefaultBackground();
    }

    #region Scripts Reference
    /// <summary>
    /// 資料Bind時加入更新label内容
    /// </summary>
    public override void Bind(DataItem data)
    {
        if (data != null)
        {
            // The bound item is read as a card table row; its cost, level, class, color and rarity
            // fill the view cache.
            var item = (CardTable.Item)data;
            if (item != null)
            {
                this.viewCostValue = item.cost;
                this.viewLvValue = item.lv;
                this.viewMaxLvValue = item.lvMax;
                this.ViewClass = item.classType;
                this.ViewGuild = item.color;
                this.ViewRarity = item.rarity;
            }
            // base.Bind runs only for non-null data, so binding null leaves the previous display
            // unchanged.
            base.Bind(data);
        }
    }
    #endregion

    public static UIEquipSculpture Create()
    {
        return UnityUtil.Create<UIEquipSculpture>(RESOURCE_SELF);
    }
}
