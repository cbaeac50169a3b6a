/*
 * Shows a number badge: a background UISprite on the tip's own object and a child "Value" UILabel
 * holding the number. Amount writes the label text and enables the component. Reading Amount
 * parses that text back. Append moves the tip under another component, lifts its depth above that
 * target's widgets, and anchors the background to one of the target's corners. Some setters need
 * the tip to be loaded. They either apply their change at once or set RefreshNow so RealRefresh
 * applies the stored field. OnEnable and OnDisable switch both widgets on and off together.
 */
using System;
using System.Linq;
using Renmeto.UnityEngine;
using Renmeto.UnityEngine.Extensions;
using Renmeto.UnityEngine.NGUI;
using Renmeto.UnityEngine.NGUI.Extensions;
using UnityEngine;

/// <summary>
/// A tip association with Sprite<br/>
/// 一个提醒的组件，附属于一个Sprite上<br/>
/// </summary>
[RequireComponent(typeof(UISprite))]
public class SimpleAmountTip : ExampleBaseComponent, IAppendComponent
{
    public const string DEFAULT_BG_NAME = "ui_make_x00";
    /// <summary>
    /// When true, a negative Amount is stored as 0. When false, negatives are shown as they are.
    /// </summary>
    public bool valueStrictly = false;

    protected string _BackgroundName;
    [SerializeField]
    private bool _defaultTextAnchor = true;

    private UILabel mValueLabel;
    /// <summary>
    /// Set at the end of RealRefresh. Together with IsInitialized it makes up isRealLoaded.
    /// </summary>
    private bool hasRefreshed;

    public override UITexture BGUITexture
    {
        get { return null; }
    }

    public virtual int Amount
    {
        set
        {
            if (valueStrictly && value < 0) value = 0;
            ValueLabel.text = value.ToString();
            // Setting any amount, including 0, enables the component, which turns both widgets
            // back on through OnEnable.
            enabled = true;
        }
        get
        {
            int value = 0;
            // The number lives only in the label text, so text "12" returns 12 and text that does
            // not parse returns 0.
            int.TryParse(ValueLabel.text, out value);
            return value;
        }
    }
    public UIAtlas atlas
    {
        set
        {
            BGUISprite.atlas = value;
        }
        get
        {
            return BGUISprite.atlas;
        }
    }
    public virtual Color color
    {
        set
        {
            ValueLabel.color = value;
        }
        get
        {
            return ValueLabel.color;
        }
    }
    public virtual int fontSize
    {
        set
        {
            ValueLabel.fontSize = value;
        }
        get
        {
            return ValueLabel.fontSize;
        }
    }
    public virtual int width
    {
        set
        {
            BGUISprite.width = value;
        }
        get
        {
            return BGUISprite.width;
        }
    }
    public virtual int height
    {
        set
        {
            BGUISprite.height = value;
        }
        get
        {
            return BGUISprite.height;
        }
    }
    public bool defaultTextAnchor
    {
        set
        {
            // Before the first full refresh the anchor change is deferred. The field is stored
            // either way, so RealRefresh applies the latest value.
            if (isRealLoaded)
            {
                setDefaultTextAnchor(value);
            }
            else
            {
                RefreshNow = true;
            }
            _defaultTextAnchor = value;
        }
        get { return _defaultTextAnchor; }
    }
    public string BackgroundName
    {
        set
        {
            if (IsInitialized)
            {
                if (BGUISprite != null)
                {
                    BGUISprite.Display(value, false);
                }
            }
            else
            {
                RefreshNow = true;
            }
            _BackgroundName = value;
        }
        get
        {
            // The getter re-reads the sprite's current name into the cache, so it reports what is
            // shown, not just the last value assigned.
            if (BGUISprite != null)
            {
                return _BackgroundName = BGUISprite.spriteName;
            }
            return null;
        }
    }

    public override void Clear()
    {
        if (enabled)
        {
            Amount = 0;
        }
        else
        {
            // Setting Amount re-enables the component, so this branch switches it back off. Clear
            // therefore keeps a disabled tip disabled.
            Amount = 0;
            enabled = false;
        }
    }

    /// <summary>
    /// 重新锚定
    /// </summary>
    public virtual void ResetAnchors()
    {
        BGUISprite.ResetAnchors();
        ValueLabel.ResetAnchors();
    }

    /// <summary>
    /// 更新锚定点
    /// </summary>
    public virtual void UpdateAnchors()
    {
        BGUISprite.UpdateAnchors();
        ValueLabel.UpdateAnchors();
    }

    public virtual void MakePixelPerfect()
    {
        if (BGUISprite != null)
        {
            BGUISprite.MakePixelPerfect();
        }
    }

    /// <summary>
    /// 访问默认背景
    /// </summary>
    public void DefaultBackground()
    {
        if (BGUISprite != null)
        {
            _BackgroundName = DEFAULT_BG_NAME;
            BGUISprite.Display(_BackgroundName, true);
        }
    }

    public static SimpleAmountTip Create(string resourceName)
    {
        if (!string.IsNullOrEmpty(resourceName))
        {
            // The resource name is resolved relative to the game's prefab directory. An empty name
            // returns null.
            return UnityUtil.Create<SimpleAmountTip>(GameConfigDefined.PrefabDir + resourceName);
        }
        return null;
    }
    public static SimpleAmountTip Create()
    {
        // Unity adds the required UISprite automatically when this component is added to the new
        // object.
        return new GameObject("Amount").AddMissingComponent<SimpleAmountTip>();
    }

    #region 对IAppendComponent的实现

    public virtual void Append(UnityEngine.Component componet)
    {
        Append(componet, AppendStyle.Standard);
    }
    public virtual void Append(Component componet, AppendStyle style)
    {
        if (componet != null)
        {
            // GetComponentInChildren also searches the target itself, so a target that already
            // carries a tip anywhere in its hierarchy gets no second one.
            if (componet.GetComponentInChildren<SimpleAmountTip>() != null) return; //不允许挂多个SimpleAmountTip
            if (!IsInitialized)
            {
                // Initializing first makes sure the background sprite is set up before its atlas
                // data is read below.
                Init();
                Refresh(true);
            }
            
            // The depth is measured before the tip is moved under the target, so the tip's own
            // widgets are not counted.
            int preDepth = componet.gameObject.MaxDepth(null);
            UISpriteData data = BGUISprite.GetAtlasSprite();
            transform.AppendTo(componet.transform);
            // For example, a target depth of 7 and a tip depth of 3 raise the tip to 8.
            if (depth <= preDepth)
            {
                depth = preDepth + 1;
            }
            // If the background sprite is not found in the atlas, the tip is reparented but left
            // unanchored.
            if (data != null)
            {
                switch (style)
                {
                    // This covers the target's lower-left area: from its left to 20 past its
                    // center, and from its bottom to 20 below its middle.
                    case AppendStyle.Spec01:
                        BGUISprite.SetAnchor(componet.gameObject);
                        BGUISprite.topAnchor.Set(0.5f, -20f);
                        BGUISprite.bottomAnchor.Set(0f, 0f);
                        BGUISprite.leftAnchor.Set(0f, 0f);
                        BGUISprite.rightAnchor.Set(.5f, 20f);
                        break;
                    case AppendStyle.Standard:
                    default:
                        float w = data.width;
                        int beat = 14;
                        // The sprite pokes up to 14 units above the target's top-right corner. For
                        // a 30-high sprite, beat is 14 and vally is 16. For a 10-high sprite,
                        // vally is -4, so beat becomes 10 and vally 0, which keeps the height at
                        // 10.
                        int vally = data.height - beat;
                        if (vally < 0)
                        {
                            beat += vally;
                            vally = 0;
                        }
                        BGUISprite.SetAnchor(componet.gameObject);
                        BGUISprite.topAnchor.Set(1, beat);
                        BGUISprite.bottomAnchor.Set(1, -vally);
                        // Anchoring the left edge one sprite width in from the right edge keeps
                        // the badge at its atlas width.
                        BGUISprite.leftAnchor.Set(1, -w);
                        BGUISprite.rightAnchor.Set(1, 0);
                        break;
                }
            }
        }
    }

    #endregion

    protected override GameObject Background
    {
        get { return gameObject; }
    }

    protected UILabel ValueLabel
    {
        get
        {
            if (mValueLabel == null)
            {
                // Created on first access and then reused, so every widget call goes to the same
                // child label.
                mValueLabel = gameObject.AddNewChild<UILabel>("Value", true);
            }
            return mValueLabel;
        }
    }

    protected bool isRealLoaded
    {
        get
        {
            return IsInitialized && hasRefreshed;
        }
    }

    protected virtual void setDefaultTextAnchor(bool open)
    {
        if (open)
        {
            ValueLabel.SetAnchor(Background, 0, 0, 0, -1);
        }
        else
        {
            ValueLabel.CancelAnchor();
        }
    }
    protected override void OnEnable()
    {
        BGUISprite.enabled = true;
        ValueLabel.enabled = true;
    }
    protected override void OnDisable()
    {
        BGUISprite.enabled = false;
        ValueLabel.enabled = false;
    }

    /// <summary>
    /// The default background name is filled in before base.Awake, so the first refresh already has
    /// a name to display.
    /// </summary>
    protected override void Awake()
    {
        if (string.IsNullOrEmpty(_BackgroundName))
        {
            _BackgroundName = DEFAULT_BG_NAME;
        }
        base.Awake();
    }

    protected override void RealStart()
    {
        CheckAtlasOnAttach(BGUISprite);
        CheckFontTypeOnAttach(ValueLabel);
        // The label gets an outline and a gradient once it is set up, in RealStart.
        ValueLabel.effectStyle = UILabel.Effect.Outline;
        ValueLabel.applyGradient = true;
    }
    protected override void RealRefresh()
    {
        setDefaultTextAnchor(_defaultTextAnchor);
        // The label is kept above the background, or the number would be drawn underneath it.
        if (ValueLabel.depth <= BGUISprite.depth)
        {
            ValueLabel.depth = BGUISprite.depth + 1;
        }
        if (string.IsNullOrEmpty(ValueLabel.text))
        {
            // Empty text is written as "0", which also enables the component.
            Amount = 0;
        }
        if (BGUISprite.atlas != null)
        {
            var atlas = BGUISprite.atlas;
            // A name missing from the atlas is ignored, and the sprite keeps whatever it already
            // shows.
            if (atlas.GetListOfSprites().Contains(_BackgroundName))
            {
                BGUISprite.Display(_BackgroundName, true);
            }
        }

        hasRefreshed = true;
    }
}
