/*
 * Shows the experience gained from a quest or a gather, fills the rank bar through any rank-ups,
 * then waits and hands control on before destroying the panel. Init must run first, because Run
 * and GatherRun write to the labels and bar that it looks up. Run and GatherRun work out the
 * buffed gain and call GetFinishExp to store the end result, then call ExpAnim to animate one rank
 * per tween. FinishAnim jumps straight to that stored result. FinishRankExp starts a wait that
 * Update polls, and it writes playerData.Exp and CurrentRank while animating.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Renmeto;
using Renmeto.UnityEngine;
using CardDefense;

[Prefab("Game/Exp/PanelRankExp")]
public class PanelRankExp : AMonoSingleton<PanelRankExp>, IGamePanel
{
    #region Bar component
    private UISprite exp_bar;
    private UILabel exp_number;
    private UILabel rank_number;
    private UIPlayAnimation lvPlayAnim;
    #endregion

    #region Other component
    private UnityEngine.AudioClip acTotalExp;
    private UnityEngine.AudioClip acLevelUp;
    #endregion

    private EventDelegate mEventDelegate = null;

    private PlayerData _playerData = null;
    /// <summary>
    /// The player data is fetched from DataCollectionFactory on first read and cached, so later
    /// reads keep returning that same object.
    /// </summary>
    protected PlayerData playerData
    {
        get
        {
            if (_playerData == null)
            {
                _playerData = DataCollectionFactory.CurrentPlayerData;
            }

            return _playerData;
        }
    }

    public bool IsInitialized
    {
        get
        {
            return true;
        }
    }

    public bool isFullyDone
    {
        get { return true; }
    }
    public void Refresh()
    {
    }
    public void Init()
    {

        exp_bar = transform.Find("ui_result_bg/exp_bar").GetComponent<UISprite>();
        float next_exp = playerData.Exp;
        RankTable.Item current_rank = RankTable.Instance.GetData(playerData.CurrentRank);
        // The bar shows progress within the current rank, for example 50 exp of a maxExp of 200
        // gives a fill of 0.25.
        float finish_value = next_exp / current_rank.maxExp;
        exp_bar.fillAmount = finish_value;

        exp_number = transform.Find("ui_result_bg/exp_number").GetComponent<UILabel>();
        rank_number = transform.Find("ui_result_bg/rank_number").GetComponent<UILabel>();
        lvPlayAnim = transform.Find("LvUpAnim").GetComponent<UIPlayAnimation>();
        // LvUpFinished hides the level-up animation again after each play, so it can be shown on
        // the next rank-up.
        EventDelegate.Add(lvPlayAnim.onFinished, new EventDelegate.Callback(LvUpFinished));

        acTotalExp = Utils.ResouceAudioLoad("totalexp");
        acLevelUp = Utils.ResouceAudioLoad("levelup");
        Audio.PlayLoop(acTotalExp, Audio.SourceDefined.Effects);
    }

    void Start()
    {
        SetParent("UI Root (2D)");
    }

    public void Run(int id, EventDelegate.Callback call = null)
    {
        if (call != null)
        {
            // Without a callback, any delegate stored by an earlier call is kept, and it is still
            // run by Update.
            mEventDelegate = new EventDelegate(call);
        }

        int old_exp = playerData.Exp;

        //任務Data獲取
        QuestTable.Item quest = QuestTable.Instance.GetData(id);

        rank_number.text = playerData.CurrentRank.ToString();
        //If user had exp_buff, get the add value
        float? exp_baff_percent = ItemBaffAbilityCollection.GetBaffFactor(ItemBaffType.Battle_Experience);
        int test_value = quest.exp;
        if (exp_baff_percent != null)
        {
            // The buff factor scales the raw gain, for example 120 exp with a factor of 1.5
            // becomes 180 before rounding to an int.
            test_value = Convert.ToInt32(Convert.ToSingle(test_value) * exp_baff_percent.Value);
            Debug.Log(exp_baff_percent.Value);
        }
        // The new total counts from the exp already held within the current rank, not from a
        // lifetime total.
        float next_exp = test_value + old_exp;
        exp_number.text = "+ " + test_value;

        // At rank 100 with a full bar there is nothing to animate, so the code goes straight to
        // the closing wait.
        if (!CheckMaxLV(old_exp))
        {
            // GetFinishExp must run before ExpAnim so that FinishAnim can skip to the same end
            // state.
            GetFinishExp(next_exp);
            ExpAnim(next_exp);
        }
        else
        {
            FinishRankExp();
        }
    }

    /// <summary>
    /// Works like Run but takes the exp amount directly, and when a callback is given it also hides
    /// the result and background children.
    /// </summary>
    public void GatherRun(int exp, EventDelegate.Callback call = null)
    {
        if (call != null)
        {
            mEventDelegate = new EventDelegate(call);

            Transform t1 = transform.Find("ui_result_result");
            if (t1 != null)
            {
                t1.gameObject.SetActive(false);
            }
                
            Transform t2 = transform.Find("ui_result_result_01");
            if (t2 != null)
            {
                t2.gameObject.SetActive(false);
            }

            Transform t3 = transform.Find("Background");
            if (t3 != null)
            {
                t3.gameObject.SetActive(false);
            }
        }
        

        int old_exp = playerData.Exp;

        rank_number.text = playerData.CurrentRank.ToString();
        //If user had exp_buff, get the add value
        float? exp_baff_percent = ItemBaffAbilityCollection.GetBaffFactor(ItemBaffType.Battle_Experience);
        int test_value = exp;
        if (exp_baff_percent != null)
        {
            test_value = Convert.ToInt32(Convert.ToSingle(test_value) * exp_baff_percent.Value);
            Debug.Log(exp_baff_percent.Value);
        }
        float next_exp = test_value + old_exp;
        exp_number.text = "+ " + test_value;

        if (!CheckMaxLV(old_exp))
        {
            GetFinishExp(next_exp);
            ExpAnim(next_exp);
        }
        else
        {
            FinishRankExp();
        }
    }

    //判斷總經驗是否足夠造成升級或是已達到100級
    private void ExpAnim(float next_add)
    {
        RankTable.Item current_rank = RankTable.Instance.GetData(playerData.CurrentRank);
        // Once FinishAnim has set finishSkip, any further rank step is dropped here.
        if (finishSkip) { return; }
        if (playerData.CurrentRank == 100)
        {
            // At rank 100 the exp is capped at that rank's maxExp, so the bar can fill but never
            // overflow.
            next_add = Mathf.Min(next_add, current_rank.maxExp);
        }
        // For example, at a rank with maxExp 100 and next_add 250, the bar fills, the rank goes
        // up, and 150 is carried into the next step.
        if (next_add >= current_rank.maxExp && playerData.CurrentRank < 100)
        {
            next_add -= current_rank.maxExp;                        //扣除該等級本身經驗
            // The leftover exp is stored before the tween plays, so playerData is ahead of what
            // the bar shows.
            playerData.Exp = Convert.ToInt32(next_add);

            PlayTween.BarAnim(exp_bar.gameObject, 1f, exp_bar.fillAmount, 1.0f, delegate {
                exp_bar.fillAmount = 0f;                                //暫時解決進度條問題
                playerData.CurrentRank++;
                rank_number.text = playerData.CurrentRank.ToString();
                lvPlayAnim.gameObject.SetActive(true);
                lvPlayAnim.Play(true, false);
                Audio.PlayOneShot(acLevelUp);

                // Reaching rank 100 ends the chain: any exp over that rank's maxExp is cut off and
                // the bar is left full.
                if (playerData.CurrentRank == 100)
                {
                    
                    RankTable.Item max_rank = RankTable.Instance.GetData(playerData.CurrentRank);
                    if (next_add >= max_rank.maxExp)
                    {
                        //終點
                        next_add = max_rank.maxExp;                     //離開進度條保持滿值
                        playerData.Exp = Convert.ToInt32(next_add);
                        PlayTween.BarAnim(exp_bar.gameObject, 1f, exp_bar.fillAmount, 1.0f, delegate {
                            FinishRankExp();
                        });
                        return;
                    }
                }
                // Each recursive call handles one rank, using the maxExp of the rank just reached.
                ExpAnim(next_add);
            });

        }
        else
        {
            //100以下直接跑進度條
            float fill_amount = next_add / current_rank.maxExp;
            // With no rank-up left, the bar tweens to the final share of this rank and the closing
            // wait starts.
            playerData.Exp = Convert.ToInt32(next_add);
            PlayTween.BarAnim(exp_bar.gameObject, 1f, exp_bar.fillAmount, fill_amount, delegate {
                FinishRankExp();
            });
        }

    }

    private void LvUpFinished()
    {
        lvPlayAnim.gameObject.SetActive(false);
        lvPlayAnim.resetOnPlay = true;
    }

    private float finishExp = 0f;
    private int finishRankLv = 0;
    private bool finishSkip = false;
    /// <summary>
    /// Skips the animation by jumping to the finishRankLv and finishExp stored by GetFinishExp,
    /// using a 0.1 second tween; a second call does nothing.
    /// </summary>
    public void FinishAnim()
    {
        if (finishSkip)
        { return; }

        finishSkip = true;
        // The rank is only ever raised here, and the bar restarts from empty for the new rank.
        if (finishRankLv > playerData.CurrentRank)
        {
            playerData.CurrentRank = finishRankLv;
            exp_bar.fillAmount = 0f;
        }

        rank_number.text = playerData.CurrentRank.ToString();

        RankTable.Item finish_rank = RankTable.Find(finishRankLv);
        float fill_amount = finishExp / finish_rank.maxExp;

        playerData.Exp = Convert.ToInt32(finishExp);
        PlayTween.BarAnim(exp_bar.gameObject, 0.1f, exp_bar.fillAmount, fill_amount, new EventDelegate.Callback( delegate {
            FinishRankExp();
        } ));
    }

    //--等待被關閉
    private float orginTime = 0f;
    private bool waitting = false;
    private void FinishRankExp()
    {
        // Time is stored times ten; Update waits until the scaled gap passes 10, which is just
        // over one second of fixedTime.
        orginTime = Time.fixedTime * 10;
        waitting = true;

        // Stops the primary audio source when the exp display ends.
        Audio.PrimarySource.Stop();
    }

    private bool CheckMaxLV(float Exp)
    {
        int nowRankLv = playerData.CurrentRank;
        RankTable.Item nowRank = RankTable.Find(nowRankLv);

        // Returns true only when the player is at rank 100 and the given exp has reached that
        // rank's maxExp.
        if (nowRankLv == 100 && Exp >= nowRank.maxExp)
        {
            return true;
        }

        return false;
    }

    private void GetFinishExp(float addExp)
    {

        float next_add = addExp;
        int nowRankLv = playerData.CurrentRank;
        RankTable.Item nowRank = RankTable.Find(nowRankLv);
        // Example: at rank 99 with maxExp 1000, rank 100 with maxExp 2000 and addExp 3500, it
        // subtracts 1000 to give rank 100 with 2500, then caps that at 2000.
        while (next_add >= nowRank.maxExp)
        {
            if (nowRankLv == 100)
            {
                next_add = nowRank.maxExp;
                break;
                
            }

            next_add -= nowRank.maxExp;
            nowRankLv++;
            nowRank = RankTable.Find(nowRankLv);
        }

        finishExp = next_add;
        finishRankLv = nowRankLv;
    }

    public void ClosingPanel()
    {
        Destroy(gameObject);
    }

    void Update()
    {
        if (waitting)
        {
            float nextTime = Time.fixedTime * 10;
            if (nextTime - orginTime > 10f)
            {
                waitting = false;
                orginTime = 0f;
                // The stored callback takes priority; without one, the quest's treasure drops
                // decide what follows.
                if (mEventDelegate != null)
                {
                    mEventDelegate.Execute();
                }
                else
                {
                    List<DropTreasure.DropInfo> TreasureInfo = QuestManager.Instance.TreasureInfo;

                    if (TreasureInfo == null || TreasureInfo.Count == 0)
                    {
                        // With no drops the quest is told the exp display is done.
                        QuestManager.Instance.ExpFinish(true);
                    }
                    else
                    {
                        TransformParameter transform_param = new TransformParameter();
                        transform_param.showType = BetterWaitPanel.ShowType.AlphaBackground;
                        // With drops, the reward panel is preloaded when the transition starts,
                        // using the TransformHandler message.
                        transform_param.onBegin = delegate {
                            AMonoSingleton<PanelVReward>.Instance.PreLoad(TreasureInfo, null, null, 0, null);
                        };
                        Messenger.Broadcast<EventArgs>("TransformHandler", transform_param);
                    }
                }

                // The panel destroys itself whichever branch ran, so the wait fires only once.
                ClosingPanel();
            }
        }

    }
}
