/*
 * Shows a card's level and gained experience and animates a progress bar across any level-ups.
 * Bind stores the card and the gained amount; _Reposition renders the labels and calls Play, which
 * tweens the bar from the card's current fill to its fill after the gain, measured against the
 * current level's target. Each finished tween reaches _EventProgressOnFinished: while the fill is
 * 1 or more it subtracts the level target, raises Lv, tweens again from 0 and notifies
 * OnLevelUpList, and once below 1 it calls onLevelFinish. Finish skips the animation and sets the
 * final level and fill directly. Character and equipment cards read separate experience tables
 * chosen by cardType.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Renmeto;
using Renmeto.UnityEngine;
using Renmeto.UnityEngine.NGUI;
using Renmeto.UnityEngine.NGUI.Extensions;
using Renmeto.UnityEngine.Extensions;
using CardDefense;

[RequireComponent(typeof(UIPanel))]
public class UISimpleExpStatus : UIBaseComponent
{
    /// <summary>
    /// Hides the base Part; member names are the child names of the value labels and the progress
    /// bar.
    /// </summary>
    public new enum Part
    {
        Lv,
        Exp,
        Progress,
    }

    public const string RESOURCE_SELF = "Prefabs/SimpleExpStatus";
    /// <summary>
    /// Names of the title labels that _Init creates next to the value labels.
    /// </summary>
    public const string MARK_TITLE_LV = "Title_Lv";
    public const string MARK_TITLE_EXP = "Title_Exp";

    /// <summary>
    /// Called when the animation ends without a further level-up, and directly by Finish.
    /// </summary>
    public EventDelegate.Callback onLevelFinish;
    public delegate void DelegateOnLevelUp(UISimpleExpStatus obj);
    
    /// <summary>
    /// Upper bound applied by the Lv setter, so it must be set before Lv, as Bind and Reset do.
    /// </summary>
    public int LvMax;
    public int IncreaseTotalExp;

    protected int _Lv;
    protected int _GainingLevels;

    /// <summary>
    /// Fill fraction of the current level's target; values of 1 or more mean at least one more
    /// level-up is pending, e.g. 2.0 means two.
    /// </summary>
    private float _CurrentExpPercent;
    private int _CurrentExp;
    private int _TargetExp;
    
    /// <summary>
    /// Handlers run in list order once per level-up during the animation; the list itself is
    /// exposed so callers add and remove entries.
    /// </summary>
    protected List<DelegateOnLevelUp> _OnLevelUpList = new List<DelegateOnLevelUp>();

    public UISpriteProgressBar Progress
    {
        get
        {
            if (!_IsInitialized) Init();                
            return transform.FindChildComponent<UISpriteProgressBar>(Part.Progress.ToString());
        }
    }
    public UIPanel panel { get { return gameObject.AddMissingComponent<UIPanel>(); } }
    public int Lv
    {
        get
        {
            return _Lv;
        }
        set
        {
            _Lv = value;
            // Clamps to LvMax: with LvMax 50, assigning 51 stores 50.
            if (_Lv > LvMax)
                _Lv = LvMax;
        }
    }

    public bool IsPlaying
    {
        get
        {
            // Reading Progress initializes the component on demand.
            return Progress.ForegroundTweenIsPlaying;
        }
    }

    public int GainingLevels
    {
        get
        {
            return _GainingLevels;
        }
    }

    public float CurrentExpPercentage
    {
        get
        {
            return _CurrentExpPercent;
        }
    }

    public int CurrentExp
    {
        get
        {
            return _CurrentExp;
        }
    }

    public int TargetExp
    {
        get
        {
            return _TargetExp;
        }
    }

    public List<DelegateOnLevelUp> OnLevelUpList
    {
        get
        {
            return _OnLevelUpList;
        }
    }

    protected UILabel LabelLv
    {
        get
        {
            if (!_IsInitialized) Init();
            return transform.FindChildComponent<UILabel>(Part.Lv.ToString());
        }
    }

    protected UILabel LabelExp
    {
        get
        {
            if (!_IsInitialized) Init();
            return transform.FindChildComponent<UILabel>(Part.Exp.ToString());
        }
    }

    private CardExpTable characterExpTable
    {
        get
        {
            // Initializes the table singleton on first use when it is not yet awake.
            if (!CardExpTable.IsAwake)
            {
                CardExpTable.Init();
            }
            return CardExpTable.Instance;
        }
    }

    private WeaponExpTable equipExpTable
    {
        get
        {
            if (!WeaponExpTable.IsAwake)
            {
                WeaponExpTable.Init();
            }
            return WeaponExpTable.Instance;
        }
    }


    /// <summary>
    /// Runs after each bar tween. Example: _CurrentExp 200, _TargetExp 100 and fill 2.0 give
    /// _CurrentExp 100, Lv + 1 and a new target read from the table; with a new target of 150 the
    /// fill becomes about 0.667, the bar tweens from 0 to it, and the next call falls through to
    /// onLevelFinish.
    /// </summary>
    private void _EventProgressOnFinished()
    {
        var cardData = (CardTable.Item)Parameter;
        var progress = Progress;

        if (cardData != null && progress != null)
        {
            if (_CurrentExpPercent >= 1)
            {
                if (cardData.cardType == 10 /* character */)
                {
                    _CurrentExp -= _TargetExp;
                    Lv = Lv + 1;
                    _TargetExp = characterExpTable.GetTargetExp(Lv, cardData.rarity);
                    _CurrentExpPercent = (float)_CurrentExp / (float)_TargetExp;
                    Debug.Log(string.Format("{0}::_EventProgressOnFinished - character", ToString()));
                }
                else if (cardData.cardType == 20 /* equip */)
                {
                    _CurrentExp -= _TargetExp;
                    Lv = Lv + 1;
                    _TargetExp = equipExpTable.GetTargetExp(Lv, cardData.rarity);
                    _CurrentExpPercent = (float)_CurrentExp / (float)_TargetExp;
                    Debug.Log(string.Format("{0}::_EventProgressOnFinished - equip", ToString()));
                }
                else
                {
                    Debug.LogWarning(string.Format("{0}::_EventProgressOnFinished - unexpect error.", ToString()));
                }

                RenderLv(Lv, LvMax);
                
                // Restarting from 0 brings this handler back after the tween, so it repeats once
                // for each level gained.
                progress.TweenFillRange(0, _CurrentExpPercent);
                progress.BeginTween();

                for (var i = 0; i < _OnLevelUpList.Count; ++i )
                {
                    _OnLevelUpList[i](this);
                }
            }
            else if (onLevelFinish != null)
            {
                onLevelFinish();
            }
        }
    }
    
    private void Awake()
    {
    }

    /// <summary>
    /// Each label and the progress bar is created only when no child of that name exists, then the
    /// bar is initialized and given this component's finish handler.
    /// </summary>
    protected override void _Init()
    {
        string name;
        Transform container = null;

        name = UISimpleExpStatus.MARK_TITLE_LV;
        container = transform.Find(name);
        if (container == null)
        {
            container = gameObject.AddChild(RESOURCE_BASE_LABEL).transform;
            container.name = name;
        }

        name = UISimpleExpStatus.Part.Lv.ToString();
        container = transform.Find(name);
        if (container == null)
        {
            container = gameObject.AddChild(RESOURCE_BASE_LABEL).transform;
            container.name = name;
        }

        name = UISimpleExpStatus.MARK_TITLE_EXP;
        container = transform.Find(name);
        if (container == null)
        {
            container = gameObject.AddChild(RESOURCE_BASE_LABEL).transform;
            container.name = name;
        }

        name = UISimpleExpStatus.Part.Exp.ToString();
        container = transform.Find(name);
        if (container == null)
        {
            container = gameObject.AddChild(RESOURCE_BASE_LABEL).transform;
            container.name = name;
        }

        name = Part.Progress.ToString();
        container = transform.Find(name);
        if (container == null)
        {
            container = UISpriteProgressBar.Create().transform;
            container.AppendTo(transform);
            container.name = name;
        }

        if(!Progress.IsInitialized)
            Progress.Init();
        
        // Progress 的子物件不要再有這個動作了(腳色背包介面為了直立式轉曝所加的修改)
        Progress.AddTweenEventNotRepeatOnFinished(_EventProgressOnFinished);
    }

    protected override void _Reposition()
    {
        var __progress = Progress;
        panel.AutoAdjustDepthOnAllChilds();
        if (__progress != null)
            __progress.Reposition();

        // Every reposition re-renders the labels and replays the animation from the card's stored
        // values.
        RenderLv(Lv, LvMax);
        RenderIncreaseExp(IncreaseTotalExp);

        Play();
    }

    public void RenderLv(int lv, int lvMax)
    {
        if (LabelLv != null)
        {
            LabelLv.text = UIDataView.LimitValueTextFormat(lv, lvMax);
        }
    }

    public void RenderIncreaseExp(int increaseExp)
    {
        if (LabelExp != null)
        {
            // Prefixes a plus sign, e.g. 250 shows "+250".
            LabelExp.text = string.Format("+{0}", increaseExp);
        }
    }

    /// <summary>
    /// A null card is ignored and leaves the previous state; LvMax is assigned before Lv so the
    /// clamp uses the new cap.
    /// </summary>
    public void Bind(CardTable.Item cardData, int IncreaseExp)
    {
        if (cardData != null)
        {
            Parameter = cardData;
            IncreaseTotalExp = IncreaseExp;
            LvMax = cardData.lvMax;
            Lv = cardData.lv;
            RepositionNow = true;
        }
    }

    public void Play()
    {
        if (!_IsInitialized) Init();
        var cardData = (CardTable.Item)Parameter;
        var progress = Progress;
        var __baseValue = 0f;
        var __lastValue = 0f;
        // Reset to 0 so a cardType outside both branches leaves no levels and a bar that tweens
        // from 0 to 0.
        _GainingLevels = 0;

        if (cardData != null && progress != null)
        {
            if (cardData.cardType == 10 /* character */)
            {
                __baseValue = characterExpTable.GetCurrentExpInTargetPercentage(cardData);
                __lastValue = characterExpTable.GetCurrentExpInTargetPercentage(cardData, IncreaseTotalExp);
                _TargetExp = characterExpTable.GetTargetExp(cardData);
                _GainingLevels = characterExpTable.GetGainingLevels(cardData, IncreaseTotalExp);
                Debug.Log(string.Format("{0}::Play - character", ToString()));
            }
            else if (cardData.cardType == 20 /* equip */)
            {
                __baseValue = equipExpTable.GetCurrentExpInTargetPercentage(cardData);
                __lastValue = equipExpTable.GetCurrentExpInTargetPercentage(cardData, IncreaseTotalExp);
                _TargetExp = equipExpTable.GetTargetExp(cardData);
                _GainingLevels = equipExpTable.GetGainingLevels(cardData, IncreaseTotalExp);
                Debug.Log(string.Format("{0}::Play - equip", ToString()));
            }
            else
            {
                Debug.LogError(string.Format("{0}::Play - unexpect error.", ToString()));
            }

            _CurrentExpPercent = __lastValue;
            // This is the experience within the current level plus the gained amount.
            // Each level-up subtracts that level's target from it.
            _CurrentExp = cardData.exp + IncreaseTotalExp;

            progress.TweenFillRange(__baseValue, __lastValue);
            progress.BeginTween();
        }
    }

    /// <summary>
    /// Jumps straight to the end state from the table instead of stepping through level-ups;
    /// OnLevelUpList is not called here.
    /// </summary>
    public void Finish()
    {
        CardTable.Item cardData = (CardTable.Item)Parameter;
        UISpriteProgressBar progress = Progress;
        var __leftExp = 0;
        
        if (cardData != null && progress != null)
        {
            if (cardData.cardType == 10 /* character */)
            {
                _GainingLevels = characterExpTable.GetGainingLevels(cardData, IncreaseTotalExp, out __leftExp);
                _CurrentExp = __leftExp;
                // The target comes from the final level, cardData.lv plus the levels gained, not
                // from Lv.
                _TargetExp = characterExpTable.GetTargetExp(cardData.lv + _GainingLevels, cardData.rarity);
                Debug.Log(string.Format("{0}::Finish - character", ToString()));
            }
            else if (cardData.cardType == 20 /* equip */)
            {
                _GainingLevels = equipExpTable.GetGainingLevels(cardData, IncreaseTotalExp, out __leftExp);
                _CurrentExp = __leftExp;
                _TargetExp = equipExpTable.GetTargetExp(cardData.lv + _GainingLevels, cardData.rarity);
                Debug.LogWarning(string.Format("{0}::Finish - equip", ToString()));
            }
            else
            {
                Debug.Log(string.Format("{0}::Finish - unexpect error.", ToString()));
            }

            // Casts the leftover experience to float before dividing, e.g. 40 left of a 150 target
            // gives about 0.267.
            progress.Value = _CurrentExpPercent = (float)__leftExp / _TargetExp;
            progress.StopTweenAndRecover();
            RenderLv(cardData.lv + _GainingLevels, LvMax);

            if (onLevelFinish != null)
            {
                onLevelFinish();
            }
        }
    }

    /// <summary>
    /// Resets the card, level values and bar, then flags a reposition; Lv is zeroed before LvMax so
    /// the clamp uses the old cap.
    /// </summary>
    public override void Clear()
    {
        Parameter = null;

        Lv = 0;
        LvMax = 0;
        IncreaseTotalExp = 0;

        Progress.Clear();

        RepositionNow = true;
    }

    /// <summary>
    /// Discards the animated Lv by re-reading lv and lvMax from the bound card, then repositions,
    /// which replays the animation.
    /// </summary>
    public override void Reset()
    {
        if (!_IsInitialized) Init();
        CardTable.Item cardData = (CardTable.Item)Parameter;
        
        if (cardData != null)
        {
            LvMax = cardData.lvMax;
            Lv = cardData.lv;

            Reposition();
        }
    }

    /// <summary>
    /// Instantiates the status view from RESOURCE_SELF.
    /// </summary>
    public static UISimpleExpStatus Create()
    {
        return UnityUtil.Create<UISimpleExpStatus>(RESOURCE_SELF);
    }
}
