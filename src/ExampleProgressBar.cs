/*
 * Draws a two-layer progress bar. The root object is the background sprite. A child named
 * "Foreground" holds a filled UISprite and a TweenFill, both created on first access. Value clamps
 * its input to 0..1. It either sets the fill directly or, while a tween runs, moves the tween's
 * target. Play animates between two values, and onFillFinish hooks the tween's completion.
 * Changing a sprite name marks RefreshNow, and RealRefresh then keeps the foreground drawn above
 * the background and displays both sprites.
 */
using System;
using Renmeto.UnityEngine;
using Renmeto.UnityEngine.Extensions;
using Renmeto.UnityEngine.NGUI.Extensions;
using UnityEngine;

public class ExampleProgressBar : ExampleBaseComponent
{
    private EventDelegate.Callback _onFillFinish;

    [SerializeField]
    private string _BackgroundName = "ui_victory_blood";
    [SerializeField]
    private string _ForegroundName = "ui_victory_meter";

    /// <summary>
    /// Created lazily by the Foreground property and cached here, so the child is added only once.
    /// </summary>
    private GameObject _Foreground;

    public bool isPlaying
    {
        // The bar counts as playing while the TweenFill component is enabled. Awake disables it,
        // so a new bar starts idle.
        get { return ForegroundTweenFill.enabled; }
    }
    public EventDelegate.Callback onFillFinish
    {
        set
        {
            _onFillFinish = value;
            if (_onFillFinish != null)
            {
                // NGUI's SetOnFinished replaces the tween's finish list, so only the latest
                // callback is kept.
                ForegroundTweenFill.SetOnFinished(_onFillFinish);
            }
            else
            {
                ForegroundTweenFill.onFinished.Clear();
            }
        }
        get { return _onFillFinish; }
    }
    public bool invert
    {
        set
        {
            ForegroundSprite.invert = value;
        }
        get
        {
            return ForegroundSprite.invert;
        }
    }
    public UIBasicSprite.FillDirection FillStyle
    {
        set
        {
            ForegroundSprite.fillDirection = value;
        }
        get
        {
            return ForegroundSprite.fillDirection;
        }
    }
    public float Value
    {
        set
        {
            // Inputs are clamped to the fill range: 1.4 becomes 1 and -0.2 becomes 0.
            if (value < 0) value = 0;
            if (value > 1) value = 1;
            if (isPlaying)
            {
                // While the tween runs it keeps writing fillAmount, so the new value goes to its
                // target and the bar ends there.
                ForegroundTweenFill.to = value;
            }
            else
            {
                ForegroundSprite.fillAmount = value;
            }
        }
        // This reads the current fill, which mid-tween is the animated value and not the target.
        get
        {
            return ForegroundSprite.fillAmount;
        }
    }
    public string BackgroundName
    {
        set
        {
            _BackgroundName = value;
            RefreshNow = true;
        }
        get { return _BackgroundName; }
    }
    public string ForegroundName
    {
        set
        {
            _ForegroundName = value;
            RefreshNow = true;
        }
        get { return _ForegroundName; }
    }


    /// <summary>
    /// from and to are not clamped here. Resetting before PlayForward makes a replay start again
    /// from fromValue.
    /// </summary>
    public void Play(float fromValue, float toValue)
    {
        ForegroundTweenFill.from = fromValue;
        ForegroundTweenFill.to = toValue;
        ForegroundTweenFill.ResetToBeginning();
        ForegroundTweenFill.PlayForward();
    }

    public static ExampleProgressBar Create()
    {
        return Create("ExampleProgressBar");
    }

    /// <summary>
    /// Returns null for an empty or null prefab name.
    /// </summary>
    public static ExampleProgressBar Create(string prefabName)
    {
        if (!String.IsNullOrEmpty(prefabName))
        {
            return UnityUtil.Create<ExampleProgressBar>(prefabName);
        }
        return null;
    }

    protected override GameObject Background
    {
        get { return gameObject; }
    }

    protected GameObject Foreground
    {
        get
        {
            if (_Foreground == null)
            {
                _Foreground = gameObject.AddNewChild("Foreground", true);
            }
            return _Foreground;
        }
    }
    protected UISprite ForegroundSprite
    {
        get
        {
            // AddMissingComponent returns the existing component or adds one, so repeated access
            // never stacks duplicates.
            return Foreground.AddMissingComponent<UISprite>();
        }
    }

    protected TweenFill ForegroundTweenFill
    {
        get
        {
            return Foreground.AddMissingComponent<TweenFill>();
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    protected override void Awake()
    {
        // The foreground is set up before base.Awake runs: empty, horizontally filled, with its
        // tween idle at 0.
        ForegroundSprite.fillAmount = 0;
        ForegroundSprite.fillDirection = UIBasicSprite.FillDirection.Horizontal;
        ForegroundSprite.type = UIBasicSprite.Type.Filled;
        ForegroundTweenFill.to = 0;
        ForegroundTweenFill.from = 0;
        ForegroundTweenFill.enabled = false;

        base.Awake();
    }

    protected override void RealStart()
    {
        CheckAtlasOnAttach(BGUISprite);
        CheckAtlasOnAttach(ForegroundSprite);
    }
    protected override void RealRefresh()
    {
        // The foreground depth is only ever raised. For example, both at 5 puts the foreground at
        // 6.
        if (ForegroundSprite.depth <= BGUISprite.depth)
        {
            ForegroundSprite.depth = BGUISprite.depth + 1;
        }
        BGUISprite.Display(_BackgroundName, true);
        ForegroundSprite.Display(_ForegroundName, true);
    }
}
