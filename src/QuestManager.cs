/*
 * Runs the quest flow as a singleton: it starts a quest, road point, raid or PVP fight, reports
 * the result to the quest, road and PVP data collections, and moves quest progress and
 * gather-quest counters forward. Steps are ordered through a queue of events. TriggerQuest and
 * SuccessQuest enqueue story, battle, friend and unlock events, and RunEvent runs one event per
 * call, falling back to Reflash once the queue is empty. The current quest row, trigger type,
 * victory flag and treasure lists are shared across these calls, so a quest must be triggered
 * before BattleFinish, ExpFinish or QuestBattle read them. Screen changes go through
 * "TransformHandler" broadcasts, whose onBegin and onEnd callbacks carry the work.
 */
using UnityEngine;
using System.Collections.Generic;
using CardDefense;
using Renmeto.UnityEngine;
using Renmeto.UnityEngine.Extensions;
using Renmeto;
using static DropTreasure;
using Utils = CardDefense.Utils;

public class QuestManager : ASingleton<QuestManager>
{

    /// <summary>
    /// These values are compared against QuestTable item.type, sometimes directly and sometimes
    /// through type % 10. A type of 11 therefore counts as Normal in TriggerQuest, while 9 only
    /// matches LongBattle because 9 % 10 is 9.
    /// </summary>
    public enum QuestType
    {
        Normal = 1,     //一般任務
        Cycle = 2,      //關卡任務
        NoBattle = 4,
        LongBattle = 9  //長照期
    }

    /// <summary>
    /// Maps the completeTypeN columns of a quest row to the events SuccessQuest enqueues. Battle
    /// (0) is never enqueued, because SuccessQuest skips zero entries before it reaches the switch.
    /// </summary>
    public enum EventState
    {
        Battle = 0,
        OpenSpecial = 1,
        Story = 2,
        OpenQuest = 4,
        CloseQuest = 5,
        OpenMap = 6,
        Arrowhead = 7,
        OpenRoad = 8,
        WorldNext = 9,
        OpenTutorial = 10
    }

    /// <summary>
    /// Records how the current fight was started. BattleFinish, SettingFinishValue, ShowRemainPanel
    /// and SuccessQuest each branch on it, so it must be set before any of them runs.
    /// </summary>
    public enum EventTriggerType
    {
        None = 0,
        QuestBattle = 1,
        RoadBattle = 2,
        RaidBattle = 3,
        NoBattle = 4,
        PVP = 5
    }

    /// <summary>
    /// The quest row being played. SuccessQuest sets it to null once the quest completes, and Reset
    /// also clears it.
    /// </summary>
    private CardDefense.QuestTable.Item currenItem;
    public List<string> noClearResList;
    private QuestTable questTable;
    /// <summary>
    /// Set only by the road overload of TriggerQuest. BattleFinish and SettingFinishValue need it
    /// to load and advance road progress.
    /// </summary>
    private RoadTable.Item currenStreetItem;
    private EventTriggerType TriggerType = EventTriggerType.None;

    //方便跳轉回之前的位置
    private string mOrginPos;
    /// <summary>
    /// Stored for callers and not read anywhere in this class.
    /// </summary>
    private int selectIndex;
    private bool _successfulQFlag;
    private int _selectQuest;
    /// <summary>
    /// Set when a triggered quest has no battle at the current step. RunEvent then calls
    /// BattleFinish itself once the queue drains, and ExpFinish skips the new-friend event.
    /// </summary>
    private bool mIsNoBattle;
    /// <summary>
    /// Latched on a won battle and read by ShowRemainPanel to raise SuccessfulQFlag. Reflash clears
    /// it only after the panel has been shown.
    /// </summary>
    private bool mVictory;
    private bool mIsParty;

    public static int currentQuest = 0;

    //長照才會有
    private List<DropInfo> _treasureInfo;
    private DropInfo _finishTreasureInfo;
    public DropInfo superBossTreasure;
    private CardDefense.SuperBossTable.Item _superItem;

    /// <summary>
    /// Converts the row's level with Convert.ToInt32 and returns 0 when no quest is current.
    /// </summary>
    public int CurrentQuestLv
    {
        get
        {
            if (currenItem != null)
                return System.Convert.ToInt32(currenItem.level);
            return 0;
        }
    }

    public EventTriggerType GetTriggerType
    {
        get
        {
            return TriggerType;
        }
    }

    public int SelectIndex
    {
        get
        {
            return selectIndex;
        }
        set
        {
            selectIndex = value;
        }
    }

    public bool SuccessfulQFlag
    {
        get
        {
            return _successfulQFlag;
        }
        set
        {
            _successfulQFlag = value;
        }
    }

    public int SelectQuest
    {
        get
        {
            return _selectQuest;
        }
        set
        {
            _selectQuest = value;
        }
    }

    public bool IsParty
    {
        get
        {
            return mIsParty;
        }
        set
        {
            mIsParty = value;
        }
    }

    public List<DropInfo> TreasureInfo
    {
        get
        {
            return _treasureInfo;
        }
        set
        {
            _treasureInfo = value;
        }
    }

    public DropInfo FinishTreasureInfo
    {
        get
        {
            return _finishTreasureInfo;
        }
        set
        {
            _finishTreasureInfo = value;
        }
    }

    public CardDefense.SuperBossTable.Item SuperBossItem
    {
        get
        {
            return _superItem;
        }
        set
        {
            _superItem = value;
        }
    }

    /// <summary>
    /// Battle id of the current step. TriggerQuest fills it, and the long-battle path passes it on
    /// to LongBattleService.
    /// </summary>
    private int fightId;
    private bool isLongBattle;
    public bool IsLongBattle
    {
        get { return isLongBattle; }
    }

    private bool _isSuperBoss;
    public bool IsSuperBoss
    {
        get { return _isSuperBoss; }
        set { _isSuperBoss = value; }
    }

    //場景開啟前確認
    private bool _IsOpenMainQuest;
    public bool IsOpenMainQuest
    {
        get
        {
            return _IsOpenMainQuest;
        }
        set
        {
            _IsOpenMainQuest = value;
        }
    }
    private string _NextVillageName;
    public string NextVillageName
    {
        get
        {
            return _NextVillageName;
        }
        set
        {
            _NextVillageName = value;
        }
    }

    //Activate Tutorial Number
    private int _tutorialNumber;
    public int TutorialNumber
    {
        get
        {
            return _tutorialNumber;
        }
        set
        {
            _tutorialNumber = value;
        }
    }

    private bool _IsOpenNewClan;
    public bool IsOpenNewClan
    {
        get
        {
            return _IsOpenNewClan;
        }
        set
        {
            _IsOpenNewClan = value;
        }
    }

    private string _OpenClanName;
    public string OpenClanName
    {
        get
        {
            return _OpenClanName;
        }
        set
        {
            _OpenClanName = value;
        }
    }

    private int _RivalFightRank;
    public int RivalFightRank
    {
        get
        {
            return _RivalFightRank;
        }
    }

    public BattleRecordModel.BattleRecordInfo rivalModelInfo;

    public bool ForceFakeFriend { get; set; }
    public FightFriendProto ChoseHelper { get; set; }

    private QuestCollection questColl;
    private GatherQuestCollection gatherQuestCollection;

    /// <summary>
    /// Uses the shared QuestTable instance and initialises it first if it has not been created yet.
    /// It then hands this manager to the table through SetupItem.
    /// </summary>
    public QuestManager()
    {
        if (questTable == null)
        {
            if (DataTable<QuestTable, QuestTable.Item>.Instance == null)
            {
                DataTable<QuestTable, QuestTable.Item>.Init();
            }

            questTable = DataTable<QuestTable, QuestTable.Item>.Instance;
        }

        questTable.SetupItem(this);

        //*註冊劇情結束事件
        BaseStory.StoryEvent action = () => { RunEvent(); };
        BaseStory.OnStoryAdded += action;
        noClearResList = new List<string>();

        // Both collections are fetched once here and reused. QuestBattle fetches its own
        // QuestCollection locally instead.
        questColl = AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<QuestCollection>();
        gatherQuestCollection = AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<GatherQuestCollection>();
    }

    /// <summary>
    /// Parallel lists refilled by QuestBattle: entry i of _treasureIndex is the drop index of the
    /// item id at entry i of _treasureArray.
    /// </summary>
    private List<int> _treasureArray = new List<int>();    
    private List<int> _treasureIndex = new List<int>();    


    /// <summary>
    /// Returns the live list rather than a copy, so a list held by a caller changes when
    /// QuestBattle clears and refills it.
    /// </summary>
    public List<int> GetTreasure()
    {
        return _treasureArray;
    }
    
    public List<int> GetTreasureIndex()
    {
        return _treasureIndex;
    }
    
    /// <summary>
    /// Quest ids grouped by village key, built by SetQuestForVillage and ordered by SortQuestList.
    /// </summary>
    private Dictionary<int, List<int>> m_questDicByVillage = new Dictionary<int, List<int>>();

    /// <summary>
    /// Clears per-quest state: the quest and road rows, drops, helper and super-boss data.
    /// TriggerType, mVictory and the event queue are left alone; Reflash and ClearQueue deal with
    /// those.
    /// </summary>
    public void Reset()
    {
        fightId = 0;
        mIsNoBattle = false;
        currenItem = null;
        currenStreetItem = null;
        mOrginPos = null;
        isLongBattle = false;
        if (_treasureArray != null)
        {
            _treasureArray.Clear();
        }

        // TreasureInfo is emptied in place. Any list a panel took from it is emptied too.
        if (TreasureInfo != null)
        {
            TreasureInfo.Clear();
        }

        ChoseHelper = null;

        _isSuperBoss = false;
        superBossTreasure = null;
        _superItem = null;
        
    }

    /// <summary>
    /// FIFO of pending steps. Only RunEvent dequeues, one event per call.
    /// </summary>
    Queue<BaseEvent> eventQueue = new Queue<BaseEvent>();



    /// <summary>
    /// Picks the screen to return to after a quest ends, based on where the player is
    /// (CurrentRemain) and how the fight was started. Each transition in it also destroys a live
    /// Fight in onBegin.
    /// </summary>
    void ShowRemainPanel()
    {
        // A road battle in the country view goes back to the country panel and shows the player
        // doll there.
        if (Player.Instance.CurrentRemain == Player.Remain.Country && TriggerType == EventTriggerType.RoadBattle)
        {
            Messenger.Broadcast("TransformHandler", new TransformParameter()
            {
                checkGamePanelIsInstantiate = new System.Type[] { typeof(PanelCountries) },
                releaseAllResource = true,
                onBegin = () =>
                {
                    if (!MonoSingleton<Fight>.IsNull()) MonoSingleton<Fight>.Instance.Destroy();
                },
                onEnd = () =>
                {
                    PanelCountries.Instance.Show();
                    Player.Instance.Show();
                }
            });
        }
        else
        {
            if (Player.Instance.CurrentRemain == Player.Remain.Country)
            {
                // A quest or no-battle fight in the country view returns to the country panel with
                // its back button and the player doll hidden. SuccessfulQFlag is raised first if
                // the last battle was won.
                if (TriggerType == EventTriggerType.QuestBattle || TriggerType == EventTriggerType.NoBattle)
                {
                    // Requests the clan BGM asset. The returned path is not played here.
                    string BGMPath = ResetCityBGM();

                    if (mVictory)
                        SuccessfulQFlag = true;

                    Debug.Log("TriggerType : " + TriggerType);
                    Messenger.Broadcast("TransformHandler", new TransformParameter()
                    {
                        checkGamePanelIsInstantiate = new System.Type[] { typeof(PanelQuest), typeof(PanelCountries) },
                        releaseAllResource = true,
                        onBegin = () =>
                        {
                            if (!MonoSingleton<Fight>.IsNull()) MonoSingleton<Fight>.Instance.Destroy();
                        },
                        onEnd = () =>
                        {
                            PanelCountries.Instance.Show();
                            PanelCountries.Instance.HideBack();
                            Player.Instance.Hide();
                        }
                    });
                    return;
                }
            }

            // Same as the country case, but for the special map panel.
            if (Player.Instance.CurrentRemain == Player.Remain.SpecialMap)
            {
                if (TriggerType == EventTriggerType.QuestBattle || TriggerType == EventTriggerType.NoBattle)
                {
                    if (mVictory)
                        SuccessfulQFlag = true;
                    Debug.Log("TriggerType : " + TriggerType);
                    Messenger.Broadcast("TransformHandler", new TransformParameter()
                    {
                        checkGamePanelIsInstantiate = new System.Type[] { typeof(PanelQuest), typeof(PanelSpecialMap) },
                        releaseAllResource = true,
                        onBegin = () =>
                        {
                            if (!MonoSingleton<Fight>.IsNull()) MonoSingleton<Fight>.Instance.Destroy();
                        },
                        onEnd = () =>
                        {
                            PanelSpecialMap.Instance.Show();
                            PanelSpecialMap.Instance.HideBack();
                            Player.Instance.Hide();
                        }
                    });
                    return;
                }
            }

            // A raid shows the treasure result on the quest panel in place, with no transition.
            if (TriggerType == EventTriggerType.RaidBattle)
            {
                SuccessfulQFlag = true;
                PanelQuest.Instance.SetTreasureShow();
            }
            else if (TriggerType == EventTriggerType.PVP)
            {
                Fight.pvpHeroPreparedDatas = null;
                // Filled by the rival request in onBegin and handed to PanelPVP in onEnd.
                List<PvpProto> pvpList = null;

                Messenger.Broadcast("TransformHandler", new TransformParameter()
                {
                    checkGamePanelIsInstantiate = new System.Type[] { typeof(PanelPVP) },
                    releaseAllResource = true,
                    onBegin = () =>
                    {
                        if (!MonoSingleton<Fight>.IsNull()) MonoSingleton<Fight>.Instance.Destroy();
                        PvpCollection pvpColl = AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<PvpCollection>();
                        pvpColl.GetRivals((list) =>
                        {
                            PanelMenuPage.Quit();
                            pvpList = list;
                        });
                    },
                    onEnd = () =>
                    {
                        PanelPVP.Instance.SetRivals(pvpList);
                        PanelPVP.Instance.Show();
                    }
                });
            }
            else
            {
                Player.Instance.CurrentRemainPanel.Show();
            }

        }
    }


    /// <summary>
    /// Ends the current flow. Order matters here: ShowRemainPanel still reads TriggerType and
    /// mVictory, so they are cleared only after it has run. Reset and ClearQueue run first so that
    /// no stale quest or queued event survives.
    /// </summary>
    public void Reflash()
    {
        Reset();
        ClearQueue();
        ShowRemainPanel();
        TriggerType = EventTriggerType.None;
        _RivalFightRank = 0;
        mVictory = false;
    }

    /// <summary>
    /// Every listed clan currently maps to the same track. A clan not in the switch returns null,
    /// and nothing is requested.
    /// </summary>
    public string ResetCityBGM()
    {
        string BGMPath = null;

        switch (Player.Instance.CurrentClan)
        {
            case Player.Clan.None:
                BGMPath = "bgm_worldmap";
                break;
            case Player.Clan.body01:
                BGMPath = "bgm_worldmap";
                break;
            case Player.Clan.Red2:
                BGMPath = "bgm_worldmap";
                break;
            case Player.Clan.White:
                BGMPath = "bgm_worldmap";
                break;
            case Player.Clan.village01:
                BGMPath = "bgm_worldmap";
                break;
            case Player.Clan.mountain01:
                BGMPath = "bgm_worldmap";
                break;
            case Player.Clan.ytower01:
                BGMPath = "bgm_worldmap";
                break;
            case Player.Clan.Blue2:
                BGMPath = "bgm_worldmap";
                break;
        }

        if (BGMPath != null)
        {
            FileLoader.CheckAndRequest("Audios/" + BGMPath);
        }
        return BGMPath;
    }

    /// <summary>
    /// Does nothing when the path is null or the clip fails to load.
    /// </summary>
    public void PlayQuestAudio(string BGMPath)
    {
        if (BGMPath != null)
        {
            var clip = Utils.ResouceAudioLoad(BGMPath);
            if (clip != null)
            {
                Audio.PlayLoop(clip);
            }
        }
    }

    /// <summary>
    /// Closes a fight. For quests, on victory the result is sent to QuestCollection inside a
    /// transition. On defeat it goes straight to ExpFinish(false). PVP results go to PvpCollection
    /// instead. When callback is given, for example QuestBattle from a raid or no-battle quest, it
    /// receives the finishing action and must invoke it, so the server battle start runs before the
    /// finish report.
    /// </summary>
    public void BattleFinish(bool victory = true, System.Action<System.Action> callback = null)
    {
        // The trigger type is captured as an int here so the deferred lambdas report the value
        // from call time.
        int triggerType = (int)TriggerType;
        if (TriggerType != EventTriggerType.PVP)
        {
            if (currenItem == null)
            {
                Debug.LogError("BattleFinish : currenItem is null");
                return;
            }

            if (victory == true)
            {
                // Road progress data is only looked up for road battles with a known road row.
                // Otherwise null is passed on.
                RoadProto roadData = null;
                if (TriggerType == EventTriggerType.RoadBattle)
                {
                    if (currenStreetItem != null)
                    {
                        var collection = AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<RoadCollection>();
                        roadData = collection.GetRoadData(currenStreetItem.id);
                    }
                }

                Messenger.Broadcast("TransformHandler", new TransformParameter()
                {
                    showType = BetterWaitPanel.ShowType.AlphaBackground,

                    onBegin = () =>
                    {
                        System.Action action = () =>
                        {
                            if (currenItem.type == (int)QuestType.LongBattle)
                            {
                                LongBattleService.Instance.GetAllCharacters();
                            }
                            // GetQuestCurrent returns -1 for a quest with no current step. In that
                            // case nothing is reported and the victory panel is not preloaded.
                            int currentIndex = questColl.GetQuestCurrent(currenItem.id);
                            if (currentIndex != -1)
                            {
                                questColl.BattleFinished(currenItem.id, triggerType, victory, roadData);
                                // A quest row holds up to four steps. The current index picks the
                                // battle id, and 0 in a slot means the step has no fight.
                                int[] battleList = new int[] { currenItem.battle1, currenItem.battle2, currenItem.battle3, currenItem.battle4 };
                                int curBattleId = battleList[currentIndex];
                                if (curBattleId != 0 && victory == true)
                                {
                                    mVictory = victory;
                                    PanelVictory panel = PanelVictory.Instance;
                                    // Long battles preload the victory panel through its
                                    // two-argument overload.
                                    if (isLongBattle)
                                        panel.PreLoad(currenItem.id, true);
                                    else
                                        panel.PreLoad(currenItem.id);
                                }
                            }
                        };

                        if (callback != null)
                        {
                            callback(() => { action(); });
                        }
                        else
                            action();
                    },
                    onEnd = () =>
                    {
                        // The step is read again after the finish report, because the report may
                        // have changed the quest's current index. At -1 the event queue simply
                        // continues.
                        int currentIndex = questColl.GetQuestCurrent(currenItem.id);
                        if (currentIndex == -1)
                        {
                            RunEvent();
                            return;
                        }
                        // A step with a battle shows the preloaded victory panel. A step without
                        // one, for example a no-battle quest, goes straight to the rank and
                        // experience panel.
                        int[] battleList = new int[] { currenItem.battle1, currenItem.battle2, currenItem.battle3, currenItem.battle4 };
                        int curBattleId = battleList[currentIndex];
                        if (curBattleId != 0)
                        {
                            if (victory == true)
                            {
                                mVictory = victory;

                                PanelVictory panel = PanelVictory.Instance;
                                panel.LoadFinished();
                            }
                            else
                                ExpFinish(victory);
                        }
                        else
                        {
                            int currentIndex2 = questColl.GetQuestCurrent(currenItem.id);
                            Debug.Log("Quest No Battle : current - " + currentIndex2);
                            PanelRankExp panel = PanelRankExp.Instance;
                            panel.Init();
                            panel.Run(currenItem.id, null);
                        }
                    }
                });
                return;
            }


            ExpFinish(victory);
        }
        else
        {
            // The PVP result is reported first. The rank change and ExpFinish run in the response
            // callback.
            PvpCollection pvpColl = AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<PvpCollection>();
            pvpColl.BattleFinished(victory, (list) =>
            {
                if (victory)
                {
                    rivalModelInfo = null;
                    // On a win, the player's FightRank takes the rival's rank only if the rival's
                    // value is lower. On a loss, it takes it only if the rival's value is higher.
                    // For example, with the player at 50 and the rival at 30, a win sets 30 and a
                    // loss leaves 50.
                    if (_RivalFightRank < Player.Instance.Data.FightRank)
                        Player.Instance.Data.FightRank = _RivalFightRank;

                    ExpFinish(victory);
                }
                else
                {
                    rivalModelInfo = null;
                    if (_RivalFightRank > Player.Instance.Data.FightRank)
                        Player.Instance.Data.FightRank = _RivalFightRank;

                    ExpFinish(victory);
                }
            });
        }
    }

    /// <summary>
    /// Queues the after-battle steps and starts the queue. A new-friend event for ChoseHelper is
    /// queued only after a real battle that was won. SettingFinishValue is always queued behind it,
    /// so progress is applied after the friend step.
    /// </summary>
    public void ExpFinish(bool victory = true)
    {
        // Re-activates the "Tip" child under the scene's UIRoot when it exists. This assumes a
        // UIRoot is present.
        UIRoot root = GameObject.FindObjectOfType<UIRoot>();
        var rootTrans = root.transform;
        var tipTrans = rootTrans.Find("Tip");
        if (tipTrans != null)
            tipTrans.gameObject.SetActive(true);

        if (!mIsNoBattle && victory)
        {
            AddNewFriendEvent addFriendEvent = new AddNewFriendEvent();
            addFriendEvent.SetValue(ChoseHelper);
            eventQueue.Enqueue(addFriendEvent);
        }

        ActionEvent somethingEvent = new ActionEvent();
        somethingEvent.SetCallback(() => SettingFinishValue(victory));
        eventQueue.Enqueue(somethingEvent);

        RunEvent();
    }

    /// <summary>
    /// Applies progress after a win. For quest, raid and no-battle triggers it advances the quest
    /// step and gather counters, then calls SuccessQuest. For road battles it advances the road
    /// point instead. A defeat changes nothing.
    /// </summary>
    private void SettingFinishValue(bool victory = true)
    {

        if (victory)
        {
            if (TriggerType == EventTriggerType.QuestBattle || TriggerType == EventTriggerType.RaidBattle || TriggerType == EventTriggerType.NoBattle)
            {
                if (currenItem != null)
                {
                    // Step-based quest types advance one step. For example, type 1 or 11 (since 11
                    // % 10 == 1), 4, 8 and 9 move from step 2 to step 3, while type 2 does not
                    // advance. If the step is -1, the method returns without calling SuccessQuest.
                    if (currenItem.type % 10 == 1 || currenItem.type == (int)QuestType.NoBattle || currenItem.type == 8 || currenItem.type == (int)QuestType.LongBattle)
                    {
                        int currentStep = questColl.GetQuestCurrent(currenItem.id);
                        if (currentStep == -1)
                            return;
                        questColl.SetQuestCurrent(currenItem.id, currentStep + 1);

                    }

                    // Each gather quest tied to this quest id that is in the NC show state and is
                    // a cycle type gains one count. The count is capped at repeatTime, so with a
                    // repeatTime of 3 a count of 3 stays at 3.
                    List<GatherQuestTable.Item> gatherQuestlist = CardDefense.DataTable<GatherQuestTable, GatherQuestTable.Item>.Instance.GetGatherQuestByQuest(currenItem.id);
                    if (gatherQuestlist != null)
                    {
                        foreach (var item in gatherQuestlist)
                        {
                            int showType = gatherQuestCollection.GetQuestShowType(item.id);
                            if (showType == (int)GatherQuestShowType.NC)
                            {
                                if (item.type == (int)QuestTableType.Cycle || item.type % 10 == (int)QuestTableType.Cycle)
                                {
                                    int count = gatherQuestCollection.GetQuestFlagCount(item.id);
                                    if (count < item.repeatTime)
                                        gatherQuestCollection.SetQuestFlagCount(item.id, count + 1);
                                }
                            }
                        }
                    }

                    // Group gather quests are counted only when their targetQuest equals this
                    // quest's group, and they use the same repeatTime cap. Group 0 is skipped
                    // entirely.
                    if (currenItem.group != 0)
                    {
                        List<GatherQuestTable.Item> gatherGroupList = CardDefense.DataTable<GatherQuestTable, GatherQuestTable.Item>.Instance.GetGatherQuestByGroup(currenItem.group);
                        if (gatherGroupList != null)
                        {
                            foreach (var item in gatherGroupList)
                            {
                                if (item.type == (int)QuestTableType.Group || item.type % 10 == (int)QuestTableType.Group)
                                {
                                    if (item.targetQuest == currenItem.group)
                                    {
                                        int count = gatherQuestCollection.GetQuestFlagCount(item.id);
                                        if (count < item.repeatTime)
                                            gatherQuestCollection.SetQuestFlagCount(item.id, count + 1);
                                    }
                                }
                            }
                        }
                        else
                        {
                            Debug.Log("currenItem.group : " + currenItem.group + " . is no match in GatherQuestItemList.");
                        }
                    }

                    if (currenItem.type == (int)QuestType.NoBattle)
                    {
                        mVictory = victory;
                    }

                    SuccessQuest();
                    return;
                }
            }

        }
        // This branch is reached for road battles. It is also reached when a quest-type win has no
        // current row, but that falls through because the trigger is not RoadBattle.
        if (victory && TriggerType == EventTriggerType.RoadBattle)
        {
            if (currenStreetItem != null)
            {
                var collection = AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<RoadCollection>();
                // A road point id of -1 stops here without moving the doll or completing anything.
                int currentDoc = collection.GetRoadCurrentDoc(currenStreetItem.id);
                if (currentDoc == -1)
                    return;
                collection.SetRoadCurrentDoc(currenStreetItem.id, currentDoc + 1);

                // The doll is put back on the country of the road's origin village, at the
                // position saved when the road point was triggered.
                VillageTable.Item villageData = DataTable<VillageTable, VillageTable.Item>.Instance.GetData(currenStreetItem.from);
                Player.Instance.SetDollPos(GetCountry(villageData.clanId), mOrginPos);

                SuccessQuest();
            }
        }
    }

    private void ShowLongBattlePanel()
    {
        var panel = LongBattlePanel.Instance;
        panel.Bind();
    }

    /// <summary>
    /// Starts a quest. A raid skips the fight: it picks the master formation and calls
    /// BattleFinish(true, QuestBattle), so the server battle start and the finish report run back
    /// to back. A no-battle trigger reports a finished battle and then calls ExpFinish. Other
    /// triggers queue the current step's story and battle and open the party screen or the
    /// long-battle panel.
    /// </summary>
    public void TriggerQuest(CardDefense.QuestTable.Item item, EventTriggerType type = EventTriggerType.QuestBattle)
    {
        Fight.pvp = false;
        TriggerType = type;
        currenItem = item;
        if (type == EventTriggerType.RaidBattle)
        {
            FormationCollection formationColl = AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<FormationCollection>();
            formationColl.SelectBattleGroup = formationColl.MasterGroup;
            BattleFinish(true, QuestBattle);
        }
        else if (type == EventTriggerType.NoBattle)
        {
            questColl.BattleFinished(currenItem.id, (int)TriggerType, true, null, () =>
            {
                ExpFinish();
            });
        }
        else
        {
            bool IsBattle = false;

            // Story and battle ids are parallel arrays indexed by the quest's current step, 0 to
            // 3. Returning on -1 means a quest without a current step is not started.
            int[] storyList = new int[] { item.story1, item.story2, item.story3, item.story4 };
            int[] battleList = new int[] { item.battle1, item.battle2, item.battle3, item.battle4 };
            int currentIndex = questColl.GetQuestCurrent(item.id);
            if (currentIndex == -1)
                return;
            int curStoryId = storyList[currentIndex];
            int curBattleId = battleList[currentIndex];

            // Normal quests queue the current step's story and then its battle, and either may be
            // absent. Long battles queue nothing and keep only battle1, because their panel drives
            // the fight. Every other type, such as Cycle, always fights battle1 whatever the step.
            if (item.type % 10 == (int)QuestType.Normal)
            {
                if (curStoryId != 0)
                {
                    StoryEvent storyEvent = new StoryEvent();
                    storyEvent.SetValue(curStoryId);
                    eventQueue.Enqueue(storyEvent);
                }
                if (curBattleId != 0)
                {
                    BattleEvent battleEvent = new BattleEvent();
                    battleEvent.SetValue(curBattleId);
                    eventQueue.Enqueue(battleEvent);

                    fightId = curBattleId;
                    IsBattle = true;
                }
            }
            else if (item.type == (int)QuestType.LongBattle)
            {
                fightId = battleList[0];
                IsBattle = true;
            }
            else
            {
                BattleEvent battleEvent = new BattleEvent();
                battleEvent.SetValue(battleList[0]);
                eventQueue.Enqueue(battleEvent);

                fightId = battleList[0];
                IsBattle = true;
            }


            // Closes the panels for the current location before the transition starts.
            if (Player.Instance.CurrentRemain == Player.Remain.City)
                PanelQuest.Quit();
            else if (Player.Instance.CurrentRemain == Player.Remain.Country)
            {
                PanelCountries.Quit();
                PanelQuest.Quit();
            }
            else if (Player.Instance.CurrentRemain == Player.Remain.SpecialMap)
            {
                PanelSpecialMap.Quit();
                PanelQuest.Quit();
            }

            if (IsBattle)
            {
                if (item.type == (int)QuestType.LongBattle)
                {
                    // Long battles mark isLongBattle before their panel binds, because QuestBattle
                    // and BattleFinish read that flag.
                    Messenger.Broadcast("TransformHandler", new TransformParameter()
                    {
                        loadResources = new string[] { "Textures/Icons/" + item.icon },
                        onBegin = () =>
                        {
                            isLongBattle = true;
                            LongBattleService _lBService = LongBattleService.Instance;
                            _lBService.fightId = fightId;
                            ShowLongBattlePanel();
                        }

                    });
                }
                else
                {
                    FightFriendCollection fightFriend = AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<FightFriendCollection>();
                    List<FightFriendProto> friendList = null;

                    Messenger.Broadcast("TransformHandler", new TransformParameter()
                    {
                        loadResources = new string[] { "Textures/Icons/" + item.icon },
                        checkGamePanelIsInstantiate = new System.Type[] { typeof(PanelParty) },
                        onBegin = () =>
                        {

                            // Helper leader icons are requested once per distinct small file and
                            // added to noClearResList, which keeps them from being released.
                            List<string> friendLeaderIcon = new List<string>();
                            // With ForceFakeFriend set, no helper list is fetched, and PanelParty
                            // gets a null friendList.
                            if (!ForceFakeFriend)
                            {
                                fightFriend.GetFightFriendCommand((list) =>
                                {
                                    friendList = list;
                                    if (friendList != null && friendList.Count > 0)
                                    {
                                        foreach (var item2 in friendList)
                                        {
                                            OwnCardData ownCard = item2.FriendCard.MappingGet<OwnCardData>();
                                            if (ownCard != null)
                                            {
                                                var cardItem = ownCard.CardItem;
                                                if (cardItem != null && !Utils.IsBlank(cardItem.smallFile))
                                                {
                                                    if (!friendLeaderIcon.Contains(cardItem.smallFile))
                                                    {
                                                        FileLoader.CheckAndRequest("Textures/Icons/" + cardItem.smallFile);
                                                        noClearResList.Add(cardItem.smallFile);
                                                        friendLeaderIcon.Add(cardItem.smallFile);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                Debug.Log("GetFightFriendList : ownCard is null)");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        Debug.Log("GetFightFriendList is null.");
                                    }
                                });
                            }

                        },
                        onEnd = () =>
                        {
                            var panel = PanelParty.Instance;

                            int eventTriggerType = (int)TriggerType;
                            PanelCardInfo.Instance.Init();
                            NGUITools.SetActive(PanelCardInfo.Instance.gameObject, false);
                            PanelCardInfo.Instance.SetPrePanel(panel, () =>
                            {
                                NGUITools.SetActive(PanelCardInfo.Instance.gameObject, false);
                            });
                            panel.Run(currenItem, friendList, eventTriggerType);

                        }

                    });
                }
            }
            else
            {
                SuccessfulQFlag = true;
                mIsNoBattle = true;
                RunEvent();
            }
        }
    }

    /// <summary>
    /// Starts road point dotNumber (0 to 3) of a road. Only point type 1 is handled, by starting
    /// its quest as a road battle. Other non-zero types do nothing. An empty point (type 0) just
    /// continues the event queue. orginPos is kept so SettingFinishValue can restore the doll's
    /// position.
    /// </summary>
    public void TriggerQuest(RoadTable.Item item, int dotNumber, string orginPos = null)
    {
        Fight.pvp = false;
        mOrginPos = orginPos;
        currenStreetItem = item;

        int[] typeList = new int[] { item.point1Type, item.point2Type, item.point3Type, item.point4Type };
        int[] contents = new int[] { item.point1Content, item.point2Content, item.point3Content, item.point4Content };

        if (typeList[dotNumber] != 0)
        {
            switch (typeList[dotNumber])
            {
                case 1:
                    CardDefense.QuestTable.Item questItem = GetQuest(contents[dotNumber]);
                    if (questItem == null)
                    {
                        Debug.LogError("Road Quest : questItem == null");
                        return;
                    }
                    TriggerQuest(questItem, EventTriggerType.RoadBattle);
                    break;
                default:
                    break;
            }
        }
        else
            RunEvent();
    }

    /// <summary>
    /// Looks up a quest by id and starts it as a normal quest battle.
    /// </summary>
    public void TriggerQuest(int itemID)
    {
        CardDefense.QuestTable.Item item = GetQuest(itemID);
        TriggerQuest(item, EventTriggerType.QuestBattle);
    }

    /// <summary>
    /// Asks the server to start the current quest with the selected formation, or with the Super
    /// group for a long battle. The reply fills the drop lists and the super-boss data. callback
    /// runs after that, which is why BattleFinish passes its finishing action through here.
    /// </summary>
    public void QuestBattle(System.Action callback = null)
    {
        QuestCollection questColl = AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<QuestCollection>();
        FormationCollection formationColl = AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<FormationCollection>();
        int team = (int)formationColl.SelectBattleGroup;
        if (isLongBattle)
            team = (int)BattleGroup.Super;
        int triggerType = (int)TriggerType;
        questColl.BattleStart(currenItem.id, team, triggerType, (protoList) =>
        {
            if (TriggerType == EventTriggerType.RaidBattle)
            {
                var ownItemColl = AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<OwnItemCollection>();
                // A raid uses up one raid item once the start is acknowledged.
                ownItemColl.Increment(PanelQuest.RaidItemId, -1);
            }
            List<int> tempIndex = QuestManager.Instance.GetTreasureIndex();
            List<int> tempTreasure = QuestManager.Instance.GetTreasure();
            List<DropInfo> treasureTemp = new List<DropInfo>();

            // The shared drop lists are cleared before refilling, so drops from an earlier fight
            // never carry over.
            tempIndex.Clear();
            tempTreasure.Clear();

            if (protoList != null && protoList.Count > 0)
            {
                foreach (var item in protoList)
                {
                    if (item.GetType() == typeof(QuestTreasureProto))
                    {

                        var questTreasure = (QuestTreasureProto)item;
                        // Treasure type 1 is a normal drop and fills all three lists. Type 2 only
                        // counts during a super-boss fight, and then it sets superBossTreasure and
                        // the boss row.
                        if (questTreasure.treasureType == 1)
                        {
                            OwnItemData ownData = questTreasure.itemData.MappingGet<OwnItemData>();
                            tempTreasure.Add(ownData.ItemId);
                            tempIndex.Add(questTreasure.index);
                            DropInfo info = new DropInfo();
                            info.itemId = ownData.ItemId;
                            info.item = ownData.GetItem();
                            info.count = ownData.Count;
                            treasureTemp.Add(info);
                        }
                        else if (_isSuperBoss && questTreasure.treasureType == 2)
                        {
                            OwnItemData ownData = questTreasure.itemData.MappingGet<OwnItemData>();

                            DropInfo info = new DropInfo();
                            info.itemId = ownData.ItemId;
                            info.item = ownData.GetItem();
                            info.count = ownData.Count;
                            superBossTreasure = info;

                            Dictionary<int, CardDefense.SuperBossTable.Item> itemList = CardDefense.DataTable<CardDefense.SuperBossTable, CardDefense.SuperBossTable.Item>.Instance.GetSuperBossByGroup(currenItem.superbossGroup);

                            // A DateTime is built from DropSeed, and its month (1 to 12) is the
                            // key for picking the super-boss row within the quest's group.
                            long ticks = DropTreasure.DropSeed * 10000;
                            long epochTicks = 621355968000000000;
                            long newTicks = epochTicks + ticks;
                            var time = new System.DateTime(newTicks);
                            var month = time.Month;

                            CardDefense.SuperBossTable.Item superItem = itemList[month];
                            _superItem = superItem;

                        }
                    }
                }
            }
            else
            {
                Debug.Log("No Treasure");
            }

            // TreasureInfo is replaced with a new list, unlike the two index lists, which are
            // refilled in place.
            QuestManager.Instance.TreasureInfo = treasureTemp;
            if (callback != null)
                callback();
        });
    }

    /// <summary>
    /// Only records the chosen rival's rank and summary and switches the trigger to PVP. The fight
    /// itself is started elsewhere, and BattleFinish later compares the player's rank with
    /// _RivalFightRank.
    /// </summary>
    public void PVPBattle(int selectRivalsTeam, Dictionary<int, PanelPVP.RivalsInfo> rivalsTeamList)
    {
        Fight.pvp = true;

        _RivalFightRank = rivalsTeamList[selectRivalsTeam].fight_rank;
        rivalModelInfo = new BattleRecordModel.BattleRecordInfo();
        rivalModelInfo.rank = rivalsTeamList[selectRivalsTeam].Rank;
        rivalModelInfo.leaderId = rivalsTeamList[selectRivalsTeam].leaderItem.id;
        rivalModelInfo.Name = rivalsTeamList[selectRivalsTeam].Name;
        TriggerType = EventTriggerType.PVP;
    }

    /// <summary>
    /// Checks whether the current quest is now complete. If it is, it queues the quest's completion
    /// events, up to five. They are only enqueued here and run on later RunEvent calls.
    /// </summary>
    public void SuccessQuest()
    {
        bool AllRewarded = false;
        // For Cycle quests (type % 10 == 2), the first success marks the quest as fought, and
        // claiming all four rewards also counts as completion.
        if (currenItem != null && currenItem.type % 10 == (int)QuestType.Cycle)
        {
            bool haveFought = questColl.GetQuestFighted(currenItem.id);
            if (!haveFought)
                questColl.SetQuestFighted(currenItem.id, true);

            int rewardCount = 0;

            for (int i = 0; i < 4; i++)
            {
                if (questColl.GetQuestReward(currenItem.id, i))
                    rewardCount++;
            }

            if (rewardCount == 4)
                AllRewarded = true;
        }

        // Completion holds when the step counter has reached flagCount, for example when flagCount
        // is 3 and SettingFinishValue has just moved the step to 3. It also holds for any road or
        // no-battle trigger, or when every cycle reward has been claimed.
        if (currenItem != null && (questColl.GetQuestCurrent(currenItem.id) == currenItem.flagCount || TriggerType == EventTriggerType.RoadBattle || TriggerType == EventTriggerType.NoBattle || AllRewarded))
        {
            int[] completeTypes = new int[] { currenItem.completeType1, currenItem.completeType2, currenItem.completeType3, currenItem.completeType4, currenItem.completeType5 };
            int[] completeValues = new int[] { currenItem.completeValue1, currenItem.completeValue2, currenItem.completeValue3, currenItem.completeValue4, currenItem.completeValue5 };
            // The completion columns are copied out first because the row is dropped here. This
            // keeps a second call from repeating the same unlocks.
            currenItem = null;
            for (int index = 0; index < 5; index++)
            {
                // A zero type means an empty slot. Types not handled by the switch are ignored.
                if (completeTypes[index] != 0)
                {
                    switch ((EventState)completeTypes[index])
                    {
                        case EventState.Story:
                            StoryEvent storyEvent = new StoryEvent();
                            // The extra argument 1 is passed only for completion stories. Stories
                            // queued by TriggerQuest use the one-argument form.
                            storyEvent.SetValue(completeValues[index], 1);
                            eventQueue.Enqueue(storyEvent);
                            break;
                        case EventState.OpenQuest:
                            OpenCloseQuestEvent openEvent = new OpenCloseQuestEvent();
                            // Open and close share one event type. The first argument, 1 or 0,
                            // selects which, and the target row is looked up by completeValue.
                            openEvent.SetValue(1, questTable.GetData(completeValues[index]));
                            eventQueue.Enqueue(openEvent);
                            break;
                        case EventState.CloseQuest:
                            OpenCloseQuestEvent closeEvent = new OpenCloseQuestEvent();
                            closeEvent.SetValue(0, questTable.GetData(completeValues[index]));
                            eventQueue.Enqueue(closeEvent);
                            break;
                        case EventState.OpenMap:
                            OpenMapEvent openMapEvent = new OpenMapEvent();
                            openMapEvent.SetValue(DataTable<VillageTable, VillageTable.Item>.Instance.GetData(completeValues[index]));
                            eventQueue.Enqueue(openMapEvent);
                            break;
                        case EventState.Arrowhead:
                            ArrowheadEvent arrowEvent = new ArrowheadEvent();
                            arrowEvent.SetValue(completeValues[index]);
                            eventQueue.Enqueue(arrowEvent);
                            break;
                        case EventState.OpenRoad:
                            OpenRoadEvent openRoadEvent = new OpenRoadEvent();
                            openRoadEvent.SetValue(completeValues[index]);
                            eventQueue.Enqueue(openRoadEvent);
                            break;
                        case EventState.WorldNext:
                            WorldNextEvent nextEvent = new WorldNextEvent();
                            nextEvent.SetValue(completeValues[index]);
                            eventQueue.Enqueue(nextEvent);
                            break;
                        case EventState.OpenTutorial:
                            OpenTutorialEvent tutorialEvent = new OpenTutorialEvent();
                            tutorialEvent.SetValue(completeValues[index]);
                            eventQueue.Enqueue(tutorialEvent);
                            break;
                        case EventState.OpenSpecial:
                            OpenSpecialEvent specialEvent = new OpenSpecialEvent();
                            specialEvent.SetValue(completeValues[index]);
                            eventQueue.Enqueue(specialEvent);
                            break;
                        default:
                            break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Advances the flow by one step: it runs the next queued event. When the queue is empty, it
    /// either finishes a pending no-battle quest or resets everything through Reflash.
    /// </summary>
    public void RunEvent()
    {
        if (eventQueue.Count != 0)
        {
            BaseEvent baseEvent = eventQueue.Dequeue();
            baseEvent.Run();
        }
        else if (mIsNoBattle)
        {
            // The no-battle finish goes through QuestBattle first, so the server sees a battle
            // start before the finish report.
            BattleFinish(true, QuestBattle);
			mIsNoBattle = false;
        }
        else
            Reflash();
    }

    public void ClearQueue()
    {
        eventQueue.Clear();
    }

    public CardDefense.QuestTable.Item GetQuest(int id)
    {
        CardDefense.QuestTable.Item item = questTable.GetData(id);

        return item;
    }

    /// <summary>
    /// Creates the village's list on first use. Duplicate quest ids are kept.
    /// </summary>
    public void SetQuestForVillage(int village, int questId)
    {
        List<int> quests = null;
        if (!m_questDicByVillage.TryGetValue(village, out quests))
        {
            m_questDicByVillage[village] = new List<int>();
        }

        m_questDicByVillage[village].Add(questId);
    }

    /// <summary>
    /// Returns the live list, so changes made by the caller affect the stored data. Returns null
    /// for an unknown village.
    /// </summary>
    public List<int> GetQuestListByVillage(int village)
    {
        if (m_questDicByVillage.ContainsKey(village))
        {
            return m_questDicByVillage[village];
        }
        return null;
    }

    /// <summary>
    /// Sorts every village's quest ids in ascending order in place.
    /// </summary>
    public void SortQuestList()
    {
        foreach (var item in m_questDicByVillage)
        {
            List<int> quests = item.Value;
            quests.Sort();
        }
    }

    /// <summary>
    /// Plain cast of the clan id to the country enum, with no range check.
    /// </summary>
    public static PanelCountries.Countries GetCountry(int clan)
    {
        PanelCountries.Countries result = (PanelCountries.Countries)clan;
        return result;
    }

}
