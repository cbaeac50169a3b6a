/*
 * Progress bar made of a background UISprite on this object and a filled UISprite on a child named
 * "Foreground" that carries a TweenFill. _Init creates any missing child, sprite or tween. The
 * Value and FillStyle setters only store data and raise RepositionNow. _Reposition then pushes
 * atlas, sprite names, depth, fill settings and the tween target onto the sprites. For animation,
 * TweenFillRange sets the range, BeginTween replays it from its start, and StopTweenAndRecover
 * snaps the fill back to the stored value.
 */
using UnityEngine;

using Renmeto.UnityEngine;
using Renmeto.UnityEngine.Extensions;

public class UISpriteProgressBar : UIBaseComponent
{
    #region Fields
    public const string RESOURCE_SELF = "Prefabs/SpriteProgressBar";
    public const string DEFAULT_FOREGROUND_SPRITENAME = "Foreground";
    public UIBasicSprite.FillDirection _FillStyle;
    public string BackgroundSpriteName;
    public string ForegroundSpriteName;
    public bool InvertFill = false;
    public bool UseTween;

    protected float _Value;
    #endregion

    #region Properties
    public UISprite BackgroundSprite
    {
        // Adds a UISprite to this object when none exists, so this getter does not return null.
        get
        {
            var sprite = GetComponent<UISprite>();

            if (sprite == null)
            {
                sprite = gameObject.AddComponent<UISprite>();
            }

            return sprite;
        }
    }

    public GameObject Foreground
    {
        get
        {
            var trans = transform.Find(DEFAULT_FOREGROUND_SPRITENAME);
            if (trans != null)
                return trans.gameObject;

            return null;
        }
    }

    public UISprite ForegroundSprite
    {
        get { return transform.FindChildComponent<UISprite>(DEFAULT_FOREGROUND_SPRITENAME); }
    }

    public TweenFill ForegroundTween
    {
        // Calls Init() first when _IsInitialized is false, so the child and its TweenFill made in
        // _Init can be found by the lookup below.
        get
        {
            if (!_IsInitialized) Init();
            return transform.FindChildComponent<TweenFill>(DEFAULT_FOREGROUND_SPRITENAME);
        }
    }

    public bool ForegroundTweenIsPlaying
    {
        get { return ForegroundTween.enabled; }
    }

    public float Value
    {
        get { return _Value; }
        // Clamps to the range 0 to 1, so 1.5 is stored as 1 and -0.2 as 0. The sprite is not
        // changed here; raising RepositionNow defers that to _Reposition.
        set
        {
            if (value < 0) value = 0;

            if (value > 1) value = 1;

            _Value = value;
            RepositionNow = true;
        }
    }

    public UIBasicSprite.FillDirection FillStyle
    {
        get { return _FillStyle; }
        set
        {
            _FillStyle = value;
            RepositionNow = true;
        }
    }
    #endregion

    #region Unity methods
    protected override void _Init()
    {
        var foregroundName = DEFAULT_FOREGROUND_SPRITENAME;
        var foreground = transform.Find(foregroundName);
        if (foreground == null)
        {
            foreground = new GameObject(foregroundName).transform;
            foreground.AppendTo(transform);
        }

        var foregroundSprite = foreground.GetComponent<UISprite>();
        if (foregroundSprite == null)
        {
            foregroundSprite = foreground.gameObject.AddComponent<UISprite>();
        }

        // Filled is the sprite type that fillAmount and fillDirection act on in _Reposition.
        foregroundSprite.type = UIBasicSprite.Type.Filled;

        var foregroundTween = foreground.GetComponent<TweenFill>();
        if (foregroundTween == null)
        {
            foregroundTween = foreground.gameObject.AddComponent<TweenFill>();
        }

        // A zero or negative duration falls back to one second.
        if (foregroundTween.duration <= 0)
            foregroundTween.duration = 1;

        // The tween is left idle and empty until TweenFillRange or _Reposition gives it a target.
        foregroundTween.from = 0;
        foregroundTween.to = 0;
        foregroundTween.enabled = false;
    }

    protected override void _Reposition()
    {
        // Falls back to DecorationAtlas. A sprite name missing from the atlas is skipped, so the
        // sprite keeps its current name.
        if (BackgroundSprite.atlas == null) BackgroundSprite.atlas = DecorationAtlas;

        if (BackgroundSprite.atlas.GetListOfSprites().Contains(BackgroundSpriteName))
        {
            BackgroundSprite.spriteName = BackgroundSpriteName;
            BackgroundSprite.MakePixelPerfect();
        }

        // Keeps the foreground at least one depth above the background so it draws on top. For
        // example, background 5 and foreground 3 gives a foreground of 6.
        if (ForegroundSprite.depth <= BackgroundSprite.depth)
            ForegroundSprite.depth = BackgroundSprite.depth + 1;

        if (ForegroundSprite.atlas == null)
            ForegroundSprite.atlas = DecorationAtlas;

        if (ForegroundSprite.atlas.GetListOfSprites().Contains(ForegroundSpriteName))
            ForegroundSprite.spriteName = ForegroundSpriteName;

        ForegroundSprite.invert = InvertFill;
        ForegroundSprite.fillAmount = _Value;
        ForegroundSprite.fillDirection = _FillStyle;

        // The tween target follows the stored value, so a later BeginTween animates toward it.
        ForegroundTween.to = _Value;
    }
    #endregion

    #region Public methods
    /// <summary>
    /// Sets _Value to end, so a later _Reposition keeps the tween target and fill at end.
    /// </summary>
    public void TweenFillRange(float start, float end)
    {
        var tween = ForegroundTween;
        if (tween == null) return;

        tween.from = start;

        tween.to = _Value = end;
    }

    /// <summary>
    /// Registers the callback, then rewinds the tween to from and plays it forward toward to.
    /// </summary>
    public void BeginTween(EventDelegate.Callback onFinished = null)
    {
        var tween = ForegroundTween;

        AddTweenEventNotRepeatOnFinished(onFinished);

        tween.ResetToBeginning();
        tween.PlayForward();
    }

    public void StopTween()
    {
        ForegroundTween.enabled = false;
    }

    /// <summary>
    /// Reposition writes _Value back into fillAmount, so the bar jumps from its mid-animation fill
    /// to the stored value.
    /// </summary>
    public void StopTweenAndRecover()
    {
        StopTween();
        Reposition();
    }

    public void AddTweenEventNotRepeatOnFinished(EventDelegate.Callback action)
    {
        if (action != null)
        {
            var foregroundTween = ForegroundTween;
            var evt = new EventDelegate(action);

            // Checks the registered delegates first so that adding the same callback again keeps a
            // single entry.
            if (!foregroundTween.onFinished.Contains(evt))
            {
                foregroundTween.onFinished.Add(evt);
            }
        }
    }

    /// <summary>
    /// Resets the value and tween range to zero and removes every finish callback. The sprite
    /// updates later through RepositionNow.
    /// </summary>
    public override void Clear()
    {
        var foregroundTween = ForegroundTween;

        _Value = 0;
        foregroundTween.from = 0;
        foregroundTween.to = 0;
        foregroundTween.onFinished.Clear();
        RepositionNow = true;
    }

    public static UISpriteProgressBar Create()
    {
        return UnityUtil.Create<UISpriteProgressBar>(RESOURCE_SELF);
    }
    #endregion
}
