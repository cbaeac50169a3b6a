/*
 * Drives the player status panel: rank, nickname, action points with a fill bar, a countdown to
 * the next AP recovery, and a pop-up form listing soul gems, tokens, runes and gold. Consume,
 * Gain, RecoverAll and UpdateAPAtLastInterval change playerData.ActionPoint and set
 * allowUpdateOnce and mIsPlaying; OnKeepUpdate's own timed tick changes it and sets only
 * allowUpdateOnce. OnOnceUpdate renders, tweens the bar while mIsPlaying is set, and clears the
 * flags. OnKeepUpdate counts the countdown down while AP is below maximum. UpdateAPAtLastInterval
 * catches up ticks missed while the panel was disabled or the app paused, measured from
 * LastAPDateTime.
 */
using System;
using CardDefense;
using AlbeRex;
using AlbeRex.Extensions;
using UnityEngine;
using Renmeto.UnityEngine;
using Renmeto.UnityEngine.Extensions;
using Renmeto.UnityEngine.NGUI.Extensions;

/// <summary>
/// Player base status.
/// </summary>
[Prefab("Game/Player/PlayerBaseStatus")]
[RequireComponent(typeof (UIEventTrigger))]
[RequireComponent(typeof (BoxCollider))]
public class PlayerBaseStatus : BaseGamePanel<PlayerBaseStatus>
{
    private const string LABEL_RANK = "Rank/Label_RankValue";
    private const string LABEL_AP = "Ap/Label_APValue";
    private const string LABEL_CD = "Ap/Label_CDValue";
    private const string LABEL_PLAYER = "Name/Label_NameValue";
    private const string SPRITE_AP_BAR = "Background/fill";

    private UILabel mAPValue;
    private UILabel mRankLabel;
    private UILabel mCDValue;
    private UISprite mAPFillSprite;
    private UILabel mPlayerNameLabel;

    /// <summary>
    /// Local time of the last tick or bar animation. UpdateAPAtLastInterval measures time away from
    /// it and does nothing while it is null.
    /// </summary>
    private DateTime? LastAPDateTime;
    private bool mAllowRecoverAll;
    private TweenFill mTweenFiller;
    private bool mIsPlaying;

    /// <summary>
    /// Seconds left until the next recovery tick. It counts down from CDPerRecoverOfSeconds.
    /// </summary>
    private int LastAPCDSec;
    private int mLastSecond;
    private OwnItemCollection ownItemCollection;

    /// <summary>
    /// Length of one recovery cycle in seconds. Every countdown calculation in this class uses it.
    /// </summary>
    public static int CDPerRecoverOfSeconds = 30;

    #region Serialized Member
    protected UILabel APLabel
    {
        get
        {
            // On first use this finds the child at LABEL_AP through AddNewChild, adds a UILabel if
            // none is there, and caches it. The four properties below work the same way.
            if (mAPValue == null)
            {
                mAPValue = NGUITools.AddMissingComponent<UILabel>(
                    transform.AddNewChild(LABEL_AP, true).gameObject);
            }
            return mAPValue;
        }
    }

    protected UILabel RankLabel
    {
        get
        {
            if (mRankLabel == null)
            {
                mRankLabel = NGUITools.AddMissingComponent<UILabel>(
                    transform.AddNewChild(LABEL_RANK, true).gameObject);
            }
            return mRankLabel;
        }
    }

    protected UILabel CDLabel
    {
        get
        {
            if (mCDValue == null)
            {
                mCDValue = NGUITools.AddMissingComponent<UILabel>(
                    transform.AddNewChild(LABEL_CD, true).gameObject);
            }
            return mCDValue;
        }
    }

    protected UISprite APFillSprite
    {
        get
        {
            if (mAPFillSprite == null)
            {
                mAPFillSprite = NGUITools.AddMissingComponent<UISprite>(
                    transform.AddNewChild(SPRITE_AP_BAR, true).gameObject);
            }
            return mAPFillSprite;
        }
    }

    protected UILabel PlayerNameLabel
    {
        get
        {
            if (mPlayerNameLabel == null)
            {
                mPlayerNameLabel = NGUITools.AddMissingComponent<UILabel>(
                    transform.AddNewChild(LABEL_PLAYER, true).gameObject);
            }
            return mPlayerNameLabel;
        }
    }

    protected UIEventTrigger eventTrigger
    {
        get { return NGUITools.AddMissingComponent<UIEventTrigger>(gameObject); }
    }

    protected GameObject InfoForm
    {
        get { return gameObject.Fetch("InfoForm"); }
    }

    #endregion

    private int GetRecoverPerVolume()
    {
        int recoverSec = 1;
        float? baffFactor = ItemBaffAbilityCollection.GetBaffFactor(ItemBaffType.AP_Per_Recover);
        if (baffFactor != null)
        {
            // The recovery volume is 1 scaled by any AP_Per_Recover baff factor and rounded up: a
            // factor of 1.5 gives 2, and 0.4 gives 1.
            recoverSec = (int) Mathf.Ceil(recoverSec*baffFactor.Value);
        }
        return recoverSec;
    }

    #region Overrides of BaseGamePanel<PlayerBaseStatus>

    protected override void OnInitComplete()
    {
        // The countdown is first rebuilt from the server's last AP time, and then missed ticks are
        // caught up.
        RefreshLastCDSec();
        UpdateAPAtLastInterval();
    }

    protected override void OnOnceUpdate()
    {
        if (playerData == null || APFillSprite == null) return;
        Render();
        if (mIsPlaying)
        {
            // Render has just set the fill to the current ratio, so the tween starts there. It
            // runs to full for RecoverAll, or to the AP ratio otherwise.
            float s = APFillSprite.fillAmount;
            LastAPDateTime = DateTime.Now;
            if (mAllowRecoverAll)
            {
                mTweenFiller = RunAnim(s, 1);
            }
            else
            {
                float e = (float) playerData.ActionPoint/playerData.MaxActionPoint;
                mTweenFiller = RunAnim(s, e);
            }
            Debug.Log(string.Format("{0}::OnOnceUpdate - playing", this));
        }
        // Both flags are cleared on every pass, so a later once-update does not replay the
        // animation.
        mIsPlaying = false;
        mAllowRecoverAll = false;
    }

    protected override void OnKeepUpdate()
    {
        if (!APHasRecovered && playerData != null)
        {
            // Time.time is floored to whole seconds, and one second comes off the countdown each
            // time that value advances, even if several seconds have passed.
            int sec = Mathf.FloorToInt(Time.time);
            if (sec > mLastSecond)
            {
                LastAPCDSec--;
                // reset cd per setting time and recover ap per volume
                if (LastAPCDSec <= 0)
                {
                    LastAPCDSec = CDPerRecoverOfSeconds;
                    playerData.ActionPoint += GetRecoverPerVolume();
                    allowUpdateOnce = true;
                }
                mLastSecond = sec;
            }
            RenderCD(TimeSpan.FromSeconds(LastAPCDSec));
            // The time is stamped on every call, so time away is measured from the last call and
            // not from when recovery began.
            LastAPDateTime = DateTime.Now;
        }
    }

    protected override void OnEnable()
    {
        if (IsInitialized)
        {
            // Once initialized, AP missed while the panel was disabled is caught up before
            // drawing.
            UpdateAPAtLastInterval();
            Render();
        }
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        // A bar tween still running at disable time is rewound and detached, and OnFinish is fired
        // directly so its listener is still called.
        if (OnFinish != null && mTweenFiller != null && mTweenFiller.enabled)
        {
            mTweenFiller.ResetToBeginning();
            mTweenFiller.onFinished.Clear();
            invokeEventFinish();
        }
        base.OnDisable();
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // Unity passes false when the app resumes, so AP for the time away is caught up then.
        if (!pauseStatus) UpdateAPAtLastInterval();
    }

    protected override void RealInit()
    {
        ownItemCollection = GetCollection<OwnItemCollection>();
        // Panel depth is raised to at least 3 and never lowered.
        if (panel.depth < 3) panel.depth = 3;
        // Clicking the panel opens the info form and clicking the form closes it. The form starts
        // hidden.
        eventTrigger.Add(EventTriggerBehavior.Click, EventOpenInfoForm);
        if (InfoForm != null)
        {
            InfoForm.GetComponent<UIEventTrigger>()
                .Add(EventTriggerBehavior.Click, EventCloseInfoForm);
            NGUITools.SetActive(InfoForm, false);
        }
    }

    #endregion

    #region Rendering

    private void RenderCD(TimeSpan time)
    {
        CDLabel.text = time.ToMinSecString();
    }

    private void RenderRank(int rank)
    {
        if (rank < 0) rank = 0;
        RankLabel.text = rank.ToString();
    }

    private void RenderPlayerName(string playerName)
    {
        // A null or empty name leaves the previous text in place.
        if (!string.IsNullOrEmpty(playerName))
            PlayerNameLabel.text = playerName;
    }

    private void RenderAp(int ap, int maxAp)
    {
        if (ap < 0) ap = 0;
        if (maxAp < 0) maxAp = 0;
        APLabel.text = string.Format("{0} / {1}", ap, maxAp);
        // AP above the maximum, which non-strict Gain or RecoverAll can leave, is shown in red.
        if (ap > maxAp)
        {
            APLabel.color = Color.red;
        }
        else
        {
            APLabel.color = Color.white;
        }
    }

    private TweenFill RunAnim(float s, float e)
    {
        // Negative ends are clamped to 0, and invokeEventFinish is passed as the tween's finish
        // callback.
        if (s < 0) s = 0.0f;
        if (e < 0) e = 0.0f;
        return PlayTween.BarAnim(
            APFillSprite.gameObject
            , 1.5f
            , s
            , e
            , new EventDelegate.Callback(invokeEventFinish)
            );
    }

    public EventDelegate.Callback OnFinish;
    public bool onlyEventOnce = true;

    private void invokeEventFinish()
    {
        if (OnFinish != null)
        {
            OnFinish();
        }
        // With onlyEventOnce, which is the default, a subscriber is called once and then dropped,
        // so it must subscribe again for the next animation.
        if (onlyEventOnce)
        {
            OnFinish = null;
        }
    }

    public void EventOpenInfoForm()
    {
        if (playerData != null)
        {
            // The four values are read fresh from the owned-item collection each time the form
            // opens.
            UILabel label = InfoForm.transform.FindChildComponent<UILabel>("SoulGem/value");
            label.text = ownItemCollection.GetSoulGem().ToString();
            label = InfoForm.transform.FindChildComponent<UILabel>("Token/value");
            label.text = ownItemCollection.GetToken().ToString();
            label = InfoForm.transform.FindChildComponent<UILabel>("Rune/value");
            label.text = ownItemCollection.GetRune().ToString();
            label = InfoForm.transform.FindChildComponent<UILabel>("Gold/value");
            label.text = ownItemCollection.GetGold().ToString();

            NGUITools.SetActive(InfoForm, true);
            // The panel's collider is off while the form is open, so the panel's own click cannot
            // fire again. EventCloseInfoForm turns it back on.
            GetComponent<BoxCollider>().enabled = false;
        }
    }

    public void EventCloseInfoForm()
    {
        NGUITools.SetActive(InfoForm, false);
        GetComponent<BoxCollider>().enabled = true;
    }

    #endregion

    #region Ap Calculating Methodset

    public bool APHasRecovered
    {
        // AP at or above the maximum counts as recovered. This is false before initialization or
        // without player data.
        get { return mIsInitialized && playerData != null && playerData.ActionPoint >= playerData.MaxActionPoint; }
    }

    public void Render()
    {
        if (playerData != null)
        {
            RenderRank(playerData.CurrentRank);
            RenderPlayerName(playerData.NickName);
            RenderAp(playerData.ActionPoint, playerData.MaxActionPoint);
            RenderCD(TimeSpan.FromSeconds(LastAPCDSec));
            APFillSprite.fillAmount = (float) playerData.ActionPoint/playerData.MaxActionPoint;
        }
    }

    public void Consume(int ap)
    {
        // A zero or negative amount, or one larger than the current AP, leaves everything
        // unchanged.
        if (ap <= 0) return;
        if (playerData != null && playerData.ActionPoint >= ap)
        {
            Show();
            playerData.ActionPoint -= ap;
            allowUpdateOnce = true;
            mIsPlaying = true;
        }
    }

    public void Gain(int ap)
    {
        Gain(ap, false);
    }

    public void Gain(int ap, bool strict)
    {
        if (ap <= 0) return;
        if (playerData != null)
        {
            bool canRecover = true;
            if (strict)
                canRecover = playerData.MaxActionPoint - playerData.ActionPoint > 0;
            if (canRecover)
            {
                Show();
                playerData.ActionPoint += ap;
                allowUpdateOnce = true;
                mIsPlaying = true;
            }
        }
    }

    public void RecoverAll()
    {
        if (playerData != null)
        {
            Show();
            // AP already above the maximum is kept, not lowered, and the countdown restarts at a
            // full cycle.
            if (playerData.ActionPoint < playerData.MaxActionPoint)
            {
                playerData.ActionPoint = playerData.MaxActionPoint;
            }
            LastAPCDSec = CDPerRecoverOfSeconds;
            mAllowRecoverAll = true;
            allowUpdateOnce = true;
            mIsPlaying = true;
        }
    }

    /// <summary>
    /// This derives the remaining countdown from the server's last AP time. With a 30 s cycle and
    /// 75 s elapsed: 2 full cycles use 60 s, 15 s are left over, and the countdown is 30 - 15 = 15.
    /// The AP a cycle recovers does not change its length.
    /// </summary>
    private void RefreshLastCDSec()
    {
        if (playerData != null)
        {
            // With no server time, the elapsed span is zero and the countdown is a full cycle.
            TimeSpan ts = TimeSpan.Zero;
            if (playerData.LastActionPointDateTime != null)
                ts = DateTime.Now - playerData.LastActionPointDateTime.Value;

            double diffApVolume = (double) ts.TotalSeconds/CDPerRecoverOfSeconds;
            int recoverSec = (int) Math.Floor(diffApVolume)*CDPerRecoverOfSeconds;
            int lastCDSec = (int) ts.TotalSeconds - recoverSec;
            LastAPCDSec = CDPerRecoverOfSeconds - lastCDSec;
        }
    }

    /// <summary>
    /// Updates the AP at interval.
    /// </summary>
    public void UpdateAPAtLastInterval()
    {
        if (playerData == null) return;
        if (!mIsInitialized) return; // it is necessary
        if (APHasRecovered) return;
        if (playerData != null && LastAPDateTime != null && mIsInitialized && !APHasRecovered)
        {
            // Example: with 10 s pending and 75 s away, diffSec is 65, so 1 + 65 / 30 = 3 ticks
            // are added. The countdown becomes 30 - 65 % 30 = 25, the time left until the tick due
            // at 100 s.
            int recover = GetRecoverPerVolume();
            TimeSpan ts = TimeSpan.Zero;
            if (LastAPDateTime != null)
                ts = DateTime.Now - LastAPDateTime.Value;

            // If the time away is at least the countdown that was pending, that tick and one more
            // per whole cycle after it have finished. Their amount is added, capped at the
            // maximum, and the countdown restarts from the overshoot into the next cycle.
            int diffSec = (int) ts.TotalSeconds - LastAPCDSec;
            if (diffSec >= 0)
            {
                int recoverVal = playerData.ActionPoint + recover * (1 + diffSec / CDPerRecoverOfSeconds);
                if (recoverVal > playerData.MaxActionPoint)
                    playerData.ActionPoint = playerData.MaxActionPoint;
                else playerData.ActionPoint = recoverVal;
                LastAPCDSec = CDPerRecoverOfSeconds - diffSec % CDPerRecoverOfSeconds;
                allowUpdateOnce = true;
                mIsPlaying = true;
            }
            else
            {
                // Time away was shorter than the pending countdown: 4 s away with 10 s pending
                // gives diffSec -6, so 6 s are left.
                LastAPCDSec = Mathf.Abs(diffSec);
            }
            if (APHasRecovered)
            {
                // At the maximum the countdown shows zero, and OnKeepUpdate stops counting.
                LastAPCDSec = 0;
                RenderCD(TimeSpan.FromSeconds(LastAPCDSec));
            }
        }
    }

    #endregion

    public override void Refresh()
    {
        // Marks the bar to animate on the next once-update.
        mIsPlaying = true;
        base.Refresh();
    }
}
