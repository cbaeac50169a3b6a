/*
 * Drives a clickable tab sprite that cycles through a list of sprite names. A click, routed
 * through SwitchEventDelegate on the UIEventTrigger, moves CurrentSpecifySpriteIdx forward or
 * backward with wrap-around. Most setters mark RefreshNow. RealRefresh re-attaches or detaches the
 * click handler, falls back to DefaultUIAtlas, shows the selected sprite and invokes OnFinish. The
 * component getters add a missing UISprite, UIEventTrigger or UIPlaySound on access, and a skip
 * flag lets clicks be ignored, either once or every time.
 */
using Renmeto.UnityEngine;
using Renmeto.UnityEngine.NGUI.Extensions;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using AlbeRex;
using Renmeto.UnityEngine.Extensions;

[RequireComponent(typeof(UISprite), typeof(UIEventTrigger), typeof(BoxCollider))]
[RequireComponent(typeof(UIPlaySound))]
public class ExampleTab : ExampleBaseComponent
{
    public enum MatchStyle
    {
        None,
        Prefix,
        Suffix,
        Full
    }

    public const string RESOURCESLEF = "Prefabs/ExampleTab";

    public EventDelegate.Callback OnFinish;
    EventDelegate mSwitchEventDelegate;

    [SerializeField]
    bool _KeepSkipSwitchEvent = false;
    [SerializeField]
    int _CurrentSpecifySpriteIdx = 0;

    [SerializeField]
    List<string> _SpecifySpriteNameList = null;
    public bool AutoMakePixelPerfect = true;
    public bool AllowInvokeOnFinish = true;
    /// <summary>
    /// Direction NextSpecifyIdx moves in when a click advances the sprite index.
    /// </summary>
    public bool Ascending = true;

    public bool AllowAttachSwitchOnClick
    {
        get { return _AllowAttachSwitchOnClick; }
        set
        {
            if (_AllowAttachSwitchOnClick != value)
            {
                RefreshNow = true;
            }
            _AllowAttachSwitchOnClick = value;
        }
    }
    [SerializeField]
    protected bool _AllowAttachSwitchOnClick = true;

    /// <summary>
    /// Stored in the base Parameter; setting it marks RefreshNow.
    /// </summary>
    public virtual object Value
    {
        get { return Parameter; }
        set
        {
            Parameter = value;
            RefreshNow = true;
        }
    }

    public virtual UIAtlas atlas
    {
        get
        {
            return Sprite.atlas;
        }
        set
        {
            if (Sprite.atlas != value)
            {
                RefreshNow = true;
            }

            Sprite.atlas = value;
        }
    }

    public bool SkipSwitchEventThisTime { get; set; }
    public bool KeepSkipSwitchEvent
    {
        get { return _KeepSkipSwitchEvent; }
        set
        {
            // Sets both flags, so turning it on also skips the very next click.
            _KeepSkipSwitchEvent = SkipSwitchEventThisTime = value;
        }
    }
    public int CurrentSpecifySpriteIdx
    {
        get { return _CurrentSpecifySpriteIdx; }
        set
        {
            _CurrentSpecifySpriteIdx = value;
            RefreshNow = true;
        }
    }

    public override UISprite BGUISprite
    {
        get { return Sprite; }
    }

    public override UITexture BGUITexture
    {
        get { return null; }
    }

    /// <summary>
    /// Empties the name list and resets the index to 0; the atlas and click settings are kept.
    /// </summary>
    public override void Clear()
    {
        OnFinish = null;
        CurrentSpecifySpriteIdx = 0;
        SpecifySpriteNameList.Clear();
    }

    public void DefaultIdx()
    {
        DefaultIdx(0);
    }
    public void DefaultIdx(int idx)
    {
        if (idx < 0) { idx = 0; }

        CurrentSpecifySpriteIdx = idx;
        RefreshNow = true;
    }

    /// <summary>
    /// Wraps at both ends; e.g. with three names, index 2 ascending goes to 0, and index 0
    /// descending goes to 2.
    /// </summary>
    public void NextSpecifyIdx()
    {
        GetNextCurrentSpecifyIdx(Ascending);
        RefreshNow = true;
    }

    public void ApplyAudio(AudioClip audioClip)
    {
        PlaySound.enabled = true;
        PlaySound.audioClip = audioClip;
    }

    public void ApplyAudio(AudioClip audioClip, float volume)
    {
        this.ApplyAudio(audioClip);
        PlaySound.volume = volume;
    }

    protected override GameObject Background
    {
        get { return this.gameObject; }
    }

    protected List<string> SpecifySpriteNameList
    {
        get
        {
            if (_SpecifySpriteNameList == null)
            {
                _SpecifySpriteNameList = new List<string>();
            }
            return _SpecifySpriteNameList;
        }
    }

    protected UISprite Sprite
    {
        get
        {
            // Adds the UISprite when missing, so every access returns a component; EventTrigger
            // and PlaySound below work the same way.
            return NGUITools.AddMissingComponent<UISprite>(gameObject);
        }
    }

    protected UIEventTrigger EventTrigger
    {
        get
        {
            return NGUITools.AddMissingComponent<UIEventTrigger>(gameObject);
        }
    }

    protected UIPlaySound PlaySound
    {
        get
        {
            return NGUITools.AddMissingComponent<UIPlaySound>(gameObject);
        }
    }

    protected EventDelegate SwitchEventDelegate
    {
        get
        {
            if (mSwitchEventDelegate == null)
            {
                // Created once so that Add and Remove on the trigger receive the same delegate
                // instance.
                mSwitchEventDelegate = new EventDelegate(EventSwitchTabIcon);
            }
            return mSwitchEventDelegate;
        }
    }

    protected virtual void EventSwitchTabIcon()
    {
        // A skipped click leaves the index unchanged; the flag then resets to KeepSkipSwitchEvent,
        // so it stays set only while that is true.
        if (SkipSwitchEventThisTime == false)
        {
            NextSpecifyIdx();
        }

        SkipSwitchEventThisTime = _KeepSkipSwitchEvent;
    }

    protected virtual void AttachSwitchOnClick()
    {
        EventTrigger.Add(EventTriggerBehavior.Click, SwitchEventDelegate);

        // The collider is toggled together with the handler, so the tab stops receiving clicks
        // once detached.
        if (BGUISprite.hasBoxCollider == true)
        {
            BGUISprite.collider.enabled = true;
        }
    }

    protected virtual void DetachSwitchOnClick()
    {
        EventTrigger.Remove(EventTriggerBehavior.Click, SwitchEventDelegate);

        if (BGUISprite.hasBoxCollider == true)
        {
            BGUISprite.collider.enabled = false;
        }
    }

    protected string GetSpriteNameFromNameList()
    {
        return GetSpriteNameFromNameList(CurrentSpecifySpriteIdx);
    }
    protected string GetSpriteNameFromNameList(int idx)
    {
        // Negative indexes read the first name; an index past the end gives null, which makes
        // RealRefresh stop before showing anything.
        if (idx < 0) { idx = 0; }
        if (SpecifySpriteNameList != null && idx < SpecifySpriteNameList.Count)
        {
            return SpecifySpriteNameList[idx];
        }
        return null;
    }

    protected int? GetNextCurrentSpecifyIdx(bool ascending)
    {
        if (SpecifySpriteNameList == null) { return null; }

        // With an empty list max is 0, so ascending keeps the index at 0.
        int max = SpecifySpriteNameList.Count;

        if (ascending)
        {
            if (CurrentSpecifySpriteIdx < (max - 1))
            {
                CurrentSpecifySpriteIdx += 1;
            }
            else
            {
                CurrentSpecifySpriteIdx = 0;
            }
        }
        else
        {
            if (CurrentSpecifySpriteIdx > 0)
            {
                CurrentSpecifySpriteIdx -= 1;
            }
            else
            {
                CurrentSpecifySpriteIdx = max - 1;
            }
        }

        return CurrentSpecifySpriteIdx;
    }

    protected List<string> DistinctNameList()
    {
        if (SpecifySpriteNameList != null && SpecifySpriteNameList.Count > 0)
        {
            // Removes duplicate names so that cycling shows each sprite once.
            _SpecifySpriteNameList = SpecifySpriteNameList.Distinct().ToList();
        }
        return SpecifySpriteNameList;
    }


    protected override void Awake()
    {
        //not do base for component LifeCycle Method invoke(base.Awake())             
        BGUISprite.enabled = enabled;

    }
    protected override void OnEnable()
    {
        Sprite.enabled = enabled;
        // The collider follows the serialized flag directly, so the tab is clickable only when
        // click switching is allowed.
        Sprite.collider.enabled = _AllowAttachSwitchOnClick;
        base.OnEnable();
    }
    protected override void OnDisable()
    {
        Sprite.enabled = false;
        Sprite.collider.enabled = false;
        base.OnDisable();
    }

    protected override void RealStart()
    {
        DistinctNameList();

        if (Sprite.atlas == null)
        {
            Sprite.atlas = DefaultUIAtlas;
        }

        Sprite.autoResizeBoxCollider = true;

        if (AllowAttachSwitchOnClick == true)
        {
            AttachSwitchOnClick();
        }
    }
    protected override void RealRefresh()
    {
        if (AllowAttachSwitchOnClick == true)
        {
            AttachSwitchOnClick();
        }
        else
        {
            DetachSwitchOnClick();
        }

        if (Sprite.atlas == null)
        {
            Sprite.atlas = DefaultUIAtlas;

            if (Sprite.atlas == null)
            {
                return;
            }
        }

        // An empty list hides the sprite; the name lookup below then returns null and ends the
        // refresh.
        if (SpecifySpriteNameList.Count == 0)
        {
            Sprite.enabled = false;
        }

        string spriteName = GetSpriteNameFromNameList();

        if (string.IsNullOrEmpty(spriteName))
        {
            return;
        }

        // When Display returns false the sprite is hidden, yet OnFinish below still runs.
        if (Sprite.Display(spriteName, AutoMakePixelPerfect) == false)
        {
            Sprite.enabled = false;
        }

        if (AllowInvokeOnFinish && OnFinish != null) { OnFinish(); }
    }
}
