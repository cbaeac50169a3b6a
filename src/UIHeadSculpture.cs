/*
 * A card icon that extends UIIcon with a child data view showing level and cost labels for a card
 * table item. Bind copies the item's cost, level, maximum level, class, color and rarity into the
 * public view fields. _Reposition later pushes those fields into the guild, class and data labels,
 * or hides the guild, class and rare children when no non-default background is shown. Equiped
 * drives the base Status flag and the formation prompt, and _Reposition dims both labels while it
 * is true. Clear resets every view field and restores the default background.
 */
using UnityEngine;
using Renmeto.UnityEngine.Extensions;
using Renmeto;
using Renmeto.UnityEngine;

public class UIHeadSculpture : UIIcon
{
    public int ViewRarity;
    /// <summary>
    /// Starts at -1, the same value Clear restores; ViewClass follows the same rule.
    /// </summary>
    public int ViewGuild = -1;
    public int ViewClass = -1;

    public const short DEFAULT_CARDTYPE = 10;

    public UIDataView Data;


    public int viewCostValue = 0;
    public int viewLvValue = 0;
    public int viewMaxLvValue = 0;

    public static readonly string RESOURCE_SELF = "Prefabs/Cards/HeadSculpture";
    

    /// <summary>
    /// The two compositions _Init adds to the data view and anchors; they are also the only ones
    /// _ChangeLabelColor recolors.
    /// </summary>
    UIDataView.Composition[] _DataCompositions = new UIDataView.Composition[2]
                                                                            {
                                                                                UIDataView.Composition.lv,
                                                                                UIDataView.Composition.cost
                                                                            };
    /// <summary>
    /// White at alpha 100 of 255, used for both labels while Equiped; the next color restores full
    /// opacity.
    /// </summary>
    Color32 _LabelStatusColor = new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, 100);
    Color32 _RecoverStatusColor = new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue);
    public bool Equiped
    {
        get
        {
            return Status;
        }
        set
        {
            // Every set turns the prompt component on, then picks Formation for true and None for
            // false.
            Status = value;
            UsePromptComponent = true;
            if(value)
            {
                prompt = Prompt.Formation;
            }
            else
            {
                prompt = Prompt.None;
            }
        }
    }

    void _ChangeLabelColor(UIDataView.Composition composition, Color32 color)
    {
        // Any other composition is ignored, so the call does nothing for it.
        if(composition == UIDataView.Composition.cost || composition == UIDataView.Composition.lv)
        {
            Data.GetComposition<UILabel>(composition).gradientTop = color;
        }
    }

    protected override void _Init()
    {
        if (string.IsNullOrEmpty(DefaultBackgroundTextureName))
            DefaultBackgroundTextureName = "ui_list_bg";
        UseGuildComponent = true;
        UseClassComponent = true;
        UseRareComponent = false;
        UseNewRareComponent = true;
        UseSelectedComponent = true;
        base._Init();
        var childname = "Data";
        // With no assigned Data, an existing child named Data is reused or RESOURCE_DATA is added
        // as a child, renamed, and given a UIDataView if it lacks one; an assigned Data is instead
        // passed to AppendTo with this transform.
        if (Data == null)
        {
            var t = transform.Find(childname);
            if (t == null)
                t = gameObject.AddChild(RESOURCE_DATA).transform;
            t.name = childname;
            Data = t.GetComponent<UIDataView>();
            if (Data == null)
                Data = t.gameObject.AddComponent<UIDataView>();
        }
        else
        {
            Data.transform.AppendTo(transform);
        }
        Data.Font = DefaultFont;
        foreach (var item in _DataCompositions)
        {
            // Adds a composition only when missing, so running _Init again does not duplicate
            // views.
            if (!Data.Contains(item))
                Data.Views.Add(item);
            Data.Reposition();
            _DataLabelInitAndAnchor(Data, item);
        }
    }

    protected override void _Reposition()
    {
        if (Equiped)
        {
            _ChangeLabelColor(UIDataView.Composition.cost, _LabelStatusColor);
            _ChangeLabelColor(UIDataView.Composition.lv, _LabelStatusColor);

        }
        else
        {
            _ChangeLabelColor(UIDataView.Composition.cost, _RecoverStatusColor);
            _ChangeLabelColor(UIDataView.Composition.lv, _RecoverStatusColor);
        }

        // Values are written only when a non-default background exists; otherwise the guild, class
        // and rare children are deactivated, while the lv and cost labels keep their text.
        if (HasBackgroundTexture && !IsDefault)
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
        // Runs after the labels are colored and filled.
        base._Reposition();
    }


    public void LvValue(int lv, int maxLv)
    {
        if (Data != null)
        {
            _DataLabelInitAndAnchor(Data, UIDataView.Composition.lv);
            // For example lv 12 gives "Lv. 12".
            Data.Text(UIDataView.Composition.lv, string.Format("Lv. {0}", lv));
        }
    }

    public void CostValue(int cost)
    {
        if (Data != null)
        {
            _DataLabelInitAndAnchor(Data, UIDataView.Composition.cost);
            // For example cost 5 gives "C. 5".
            Data.Text(UIDataView.Composition.cost, string.Format("C. {0}",cost));
        }
    }

    public override void Clear()
    {
        base.Clear();
        viewLvValue = 0;
        viewMaxLvValue = 0;
        viewCostValue = 0;
        ViewClass = -1;
        ViewGuild = -1;
        ViewRarity = 0;
        if (Data != null)
        {
            // Labels are emptied rather than removed, so later LvValue and CostValue calls can
            // reuse them.
            Data.Text(UIDataView.Composition.lv, string.Empty);
            Data.Text(UIDataView.Composition.cost, string.Empty);
        }
        gameObject.TryActiveChild(UIIcon.Composition.Guild.ToString(), false);
        gameObject.TryActiveChild(UIIcon.Composition.Class.ToString(), false);
        gameObject.TryActiveChild(UIIcon.Composition.Rare.ToString(), false);
        DefaultBackground();
    }

    public override void Bind(CardDefense.DataItem data)
    {
        // A null item is ignored and leaves the previous view values in place.
        if (data != null)
        {
            // A non-null item of another type makes this cast throw InvalidCastException.
            var t = (CardDefense.CardTable.Item)data;
            viewCostValue = t.cost;
            viewLvValue = t.lv;
            viewMaxLvValue = t.lvMax;
            ViewClass = t.classType;
            // The guild index is taken from the item's color field.
            ViewGuild = t.color;
            ViewRarity = t.rarity;
            base.Bind(data);
        }
    }

    public static UIHeadSculpture Create()
    {
        return UnityUtil.Create<UIHeadSculpture>(RESOURCE_SELF);
    }
}
