/*
 * Shows the post-battle victory screen, where each team member's EXP gain is animated, and then
 * hands over to the rank EXP panel. PreLoad records the quest id and the team choice, hides the
 * "victory" node, and requests leader art, icons and audio. After LoadFinished, Update calls Init
 * and Run once and switches to Running. Run applies the battle-experience buff to the quest's EXP
 * and starts up to four UIVictoryExpInfo slots, each reporting back through Finished. Once all
 * four slots are done, Update waits just over two seconds of fixed time, re-enables Fight, runs
 * PanelRankExp and quits.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using AlbeRex;
using CardDefense;
using Renmeto.UnityEngine;
using ProtoBuf;
using System.IO;

/// <summary>
/// 任务勝利画面。
/// </summary>
[Prefab("Game/Exp/PanelVictory")]
public class PanelVictory : AMonoSingleton<PanelVictory>, IGamePanel
{

    /// <summary>
    /// None until PreLoad sets Loading. Update moves to Running once LoadFinished has been called.
    /// FinishAnimClick only acts in Running.
    /// </summary>
    private enum State
    {
        None,
        Loading,
        Running
    }

    private UITexture LeaderPic;                                   //隊長圖

    /// <summary>
    /// Keyed by slot 0–3. Slot i is the child node "Info(i+1)" and shows formation position i+1.
    /// </summary>
    private Dictionary<int, GameObject> ObjInfo = new Dictionary<int, GameObject>();
    private Dictionary<int, UIVictoryExpInfo> expInfo = new Dictionary<int, UIVictoryExpInfo>();
    /// <summary>
    /// A slot counts as finished until Run starts its animation, so slots that are missing or
    /// unused never hold up completion.
    /// </summary>
    private Dictionary<int, bool> IsAllFinished = new Dictionary<int, bool>();

    private bool IsFinishAnim;
    private int forRankId;
    private float orginTime;
    /// <summary>
    /// Set by Finished when all slots are done, and cleared by Update once the delay has passed.
    /// </summary>
    private bool waitting;
    private bool IsLongBattle;

    public bool IsInitialized
    {
        get { return true; }
    }

    public bool isFullyDone {
        get {
            return true;
        }
    }

    public FormationCollection formationCollection {
        get {
            return DataCollectionFactory.Instance.GetDataCollection<FormationCollection>();
        }
    }

    bool isLoadingFinished;
    public void Refresh()
    {
    }


    /// <summary>
    /// First step of the sequence: PreLoad, then an outside call to LoadFinished, then Update takes
    /// over.
    /// </summary>
    public void PreLoad(int id, bool longBattle = false)
    {
        var victory = transform.Find("victory").gameObject;
        victory.SetActive(false);

        forRankId = id;
        this.IsLongBattle = longBattle;
        // The PlayerTeam1 start value is always overwritten by one of the two branches.
        FormationGroup master = FormationGroup.PlayerTeam1;
        if (IsLongBattle)
        {
            master = FormationGroup.LongBattle;
        }
        else
        {
            master = formationCollection.SelectBattleGroup;
        }

        OwnCardData[] ownCardDatas = formationCollection.GetTeamArray(master);
        foreach (OwnCardData ownCardData in ownCardDatas)
        {
            CardTable.Item cardItem = ownCardData.CardItem;
            // Formation position 1 is the leader, and only the leader's kanban texture is
            // requested. A chat file of "0" is treated the same as none.
            if (formationCollection.EqualsPosition(ownCardData, master, 1)) //隊長
            {
                if (!string.IsNullOrEmpty(cardItem.chatFile) && !cardItem.chatFile.Equals("0"))
                {
                    // Run later reads these same paths with FileLoader.Load.
                    FileLoader.CheckAndRequest("Textures/Kanban/" + cardItem.chatFile, LoadType.FromCache);
                }
            }

            if (!string.IsNullOrEmpty(cardItem.smallFile) && !cardItem.smallFile.Equals("0"))
            {
                FileLoader.CheckAndRequest("Textures/Icons/" + cardItem.smallFile, LoadType.FromCache);
            }
        }

        FileLoader.CheckAndRequest("Audios/totalexp", LoadType.FromCache);
        FileLoader.CheckAndRequest("Audios/levelup", LoadType.FromCache);
        mState = State.Loading;
    }

    public void LoadFinished()
    {
        isLoadingFinished = true;
    }

    State mState;

    void Start()
    {
        // Attaches the panel under the UI root named "UI Root (2D)".
        SetParent("UI Root (2D)");

    }

    private AudioClip acTotalExp;
    /// <summary>
    /// Uses Dictionary.Add, so a second call would throw on duplicate keys. Update calls it once,
    /// on the switch from Loading to Running.
    /// </summary>
    public void Init()
    {
        LeaderPic = transform.Find("victory/LeaderPic").GetComponent<UITexture>();

        // Every key 0–3 gets a finished flag even when its node is missing. This keeps the indexer
        // reads in Finished from throwing.
        for (int i = 0; i < 4; i++)
        {
            string path = "victory/ui_victory_glassbg/Info" + (i + 1);
            Transform objTrans = transform.Find(path);

            if (objTrans != null)
            {
                GameObject objInfo = objTrans.gameObject;
                if (objInfo != null)
                {
                    ObjInfo.Add(i, objInfo);

                    UIVictoryExpInfo comp = objInfo.GetComponent<UIVictoryExpInfo>();
                    if (comp == null)
                        comp = ObjInfo[i].AddComponent<UIVictoryExpInfo>();

                    // Each slot's completion comes back to Finished with that slot's index.
                    comp.OnFinished += Finished;
                    comp.Create();

                    expInfo.Add(i, comp);
                }
            }

            IsAllFinished.Add(i, true);
        }

        // Slot 0 is the leader slot and is shown by default. Create had hidden every slot.
        if (ObjInfo.ContainsKey(0))
            ObjInfo[0].SetActive(true);

        acTotalExp = Utils.ResouceAudioLoad("totalexp");

        // The fight scene is hidden while this screen shows, and Update turns it back on before
        // closing.
        if (!Fight.IsNull())
            Fight.Instance.gameObject.SetActive(false);

    }

    public void Run(int id)
    {
        forRankId = id;
        QuestTable.Item quest = QuestTable.Instance.GetData(id);
        int addExp = quest.exp;
        // For example, quest EXP 101 with a factor of 1.5 gives 151.5, which Convert.ToInt32
        // rounds to even as 152.
        float? factor = ItemBaffAbilityCollection.GetBaffFactor(ItemBaffType.Battle_Experience);
        if (factor.HasValue)
        {
            addExp = Convert.ToInt32(Convert.ToSingle(addExp) * factor.Value);
            Debug.Log(factor.Value);
        }

        bool isLeaderPic = false;
        FormationGroup master = FormationGroup.PlayerTeam1;
        if (this.IsLongBattle)
        {
            master = FormationGroup.LongBattle;
        }
        else
        {
            master = formationCollection.SelectBattleGroup;
        }
        Dictionary<int, OwnCardData> teamDict = formationCollection.GetTeamDic(master);

        // Keys are formation positions: 1 goes to slot 0 as leader, and 2–4 go to slots 1–3. Any
        // other key is ignored.
        foreach (KeyValuePair<int, OwnCardData> kvp in teamDict)
        {
            int index = kvp.Key;
            OwnCardData ownCardData = kvp.Value;
            #region check data
            if (ownCardData == null) continue;

            #region 隊長就是index 1
            // The leader always uses slot 0 and the leader flag, then skips the general handling
            // below.
            if (index == 1)
            {
                if (ownCardData.CardItem != null)
                {
                    CardTable.Item cardItem = ownCardData.CardItem;

                    if (!string.IsNullOrEmpty(cardItem.chatFile) && !cardItem.chatFile.Equals("0"))
                    {
                        Texture leaderPic = FileLoader.Load<Texture>("Textures/Kanban/" + cardItem.chatFile);

                        SetLeaderPic(leaderPic);

                        isLeaderPic = true;
                    }

                    if (IsAllFinished.ContainsKey(0)) IsAllFinished[0] = false;

                    if (expInfo.ContainsKey(0)) expInfo[0].Processing(ownCardData, addExp, 0, true);
                }
                else
                {
                    if (expInfo.ContainsKey(0)) ObjInfo[0].SetActive(false);
                }
                continue;
            }
            #endregion

            #region 非隊長要判斷隊長情形，因為會有非miku隊長
            // If the leader has no kanban art, the first other member with a chat file supplies
            // the picture, following the dictionary's enumeration order.
            if (ownCardData.CardItem != null)
            {
                CardTable.Item cardItem = ownCardData.CardItem;

                if (!isLeaderPic && !string.IsNullOrEmpty(cardItem.chatFile) && !cardItem.chatFile.Equals("0"))
                {
                    Texture leaderPic = FileLoader.Load<Texture>("Textures/Kanban/" + cardItem.chatFile);

                    SetLeaderPic(leaderPic);

                    isLeaderPic = true;
                }



                // For example, position 3 gives ei 2, the third slot.
                int ei = index - 1;
                if (ei > -1 && ei < 4)
                {
                    if (IsAllFinished.ContainsKey(ei)) IsAllFinished[ei] = false;
                    if (expInfo.ContainsKey(ei)) expInfo[ei].Processing(ownCardData, addExp, ei);

                    if (ObjInfo.ContainsKey(ei)) ObjInfo[ei].SetActive(true);
                }
            }
            else
            {
                int ei = index - 1;
                if (ei > -1 && ei < 4)
                    if (ObjInfo.ContainsKey(ei)) ObjInfo[ei].SetActive(false);
            }
            #endregion
            #endregion
        }

        // The EXP sound loops until Finished stops it once all slots are done.
        Audio.PlayLoop(acTotalExp, Audio.SourceDefined.Vocalist, Audio.SoundEffectVolume);
    }

	/// <summary>
	/// 設定更換隊長的頭像圖片。
	/// </summary>
	/// <param name="LeaderTex">Leader tex.</param>
	public void SetLeaderPic(Texture LeaderTex)
	{
		// A null texture keeps the current picture, and nothing happens before Init has found
		// LeaderPic.
		if (LeaderTex != null && LeaderPic != null)
		{
			//一般的情況
			LeaderPic.mainTexture = LeaderTex;
		}
	}


    void Finished(int index)
    {
        IsAllFinished[index] = true;

        // Slots that never started are still true from Init, so only the slots that were started
        // need to report.
        if (IsAllFinished[0] && IsAllFinished[1] && IsAllFinished[2] && IsAllFinished[3])
        {
            waitting = true;
            // Time is scaled by 10, and Update compares against 20, so the wait is just over two
            // seconds of fixed time.
            orginTime = Time.fixedTime * 10;
            Audio.Stop(Audio.SourceDefined.Vocalist);
        }
    }

    public void FinishAnimClick()
    {
        if (mState != State.Running) { return; }
        // Works once per screen. Only slots that are visible are skipped to their final state.
        if (!IsFinishAnim)
        {
            IsFinishAnim = true;
            for (int i = 0; i < 4; i++)
            {
                if (expInfo.ContainsKey(i) && ObjInfo.ContainsKey(i) && ObjInfo[i].activeSelf)
                {
                    expInfo[i].FinishAnim();
                }
            }
        }
    }



    public void ClosingPanel()
    {
        PanelVictory.Quit();
    }



    void Update()
    {
        switch (mState)
        {
            case State.Loading:
                {
                    if (isLoadingFinished)
                    {
                        Init();
                        Run(forRankId);

                        var victory = transform.Find("victory").gameObject;
                        victory.SetActive(true);

                        mState = State.Running;
                        isLoadingFinished = false;
                    }
                    break;
                }
            case State.Running:
                {
                    if (waitting)
                    {
                        float time = Time.fixedTime * 10;
                        // For example, finishing at fixedTime 5.0 stores 50, and the panel moves
                        // on once fixedTime passes 7.0.
                        if (time - orginTime > 20)
                        {
                            waitting = false;
                            orginTime = 0;
                            if (!Fight.IsNull())
                                Fight.Instance.gameObject.SetActive(true);

                            var rankExp = AMonoSingleton<PanelRankExp>.Instance;
                            rankExp.Init();
                            // Passes the same quest id to the rank EXP panel before this panel
                            // quits.
                            rankExp.Run(forRankId, null);
                            ClosingPanel();
                        }
                    }

                    break;
                }
            default:
                {
					break;
				}
		}
	}

    #region IGamePanel
    /// <summary>
    /// Explicit IGamePanel members that forward to the MonoBehaviour methods of the same name.
    /// </summary>
    Coroutine IGamePanel.StartCoroutine(IEnumerator routine)
    {
        return StartCoroutine(routine);
    }

    Coroutine IGamePanel.StartCoroutine(string methodName)
    {
        return StartCoroutine(methodName);
    }

    Coroutine IGamePanel.StartCoroutine(string methodName, object parameter)
    {
        return StartCoroutine(methodName, parameter);
    }

    GameObject IGamePanel.gameObject { get { return gameObject; } }
    #endregion
}
