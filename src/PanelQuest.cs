/*
 * Lists the quests of one village in a scrolling panel and plays the animations that follow a
 * quest's return. OnRequest runs PreLoad, which queues into the cache every texture and sound the
 * entries will later load, and sets the Loading state. RealInit then fetches the item and quest
 * collections and calls EventClickRunQuest, which runs _Init, Setup and Proccesing to build one
 * entry per quest that passes its trigger checks and its type rules (always shown, by weekday, or
 * by time window). Clicking an entry or a raid button stores the choice in QuestManager
 * (SelectIndex, SelectQuest) before it starts the quest. When the panel is rebuilt with
 * SuccessfulQFlag set, SetQSuccessfulAnim blocks input. OnKeepUpdate then plays, frame by frame,
 * either the footprint step for a progress quest or the reward-slot reveal for a cycle quest,
 * optionally the mission-complete tweens and the reward panel, and ends in FinishedProcess, which
 * rebuilds everything.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CardDefense;
using static DropTreasure;
using Renmeto;
using Renmeto.UnityEngine;
using UnityEngine;
using ProtoBuf;

/// <summary>
/// The panel is reached elsewhere through AMonoSingleton&lt;PanelQuest&gt;, and Quit on that
/// singleton is how ReturnToWorld and ClosingPanel tear it down.
/// </summary>
[Renmeto.UnityEngine.Prefab("Game/Quest/PanelQuest")]
public class PanelQuest : BaseGamePanel<PanelQuest>, IGamePanel
{
    /// <summary>
    /// Selects which completion animation OnKeepUpdate drives: MainType is set by
    /// CreateProgressMission for the footprint step, SubType by CreateCycleMission or
    /// SetTreasureShow for the reward-slot reveal, and None means no animation is pending.
    /// </summary>
    private enum QuestType 
    {
        None,
        MainType,
        SubType,
    }

    /// <summary>
    /// None is set when PreLoad starts and stays if the village has no quest list, Loading is set
    /// once PreLoad has queued every file, and Running is set by RealInit; OnKeepUpdate does work
    /// only in Running.
    /// </summary>
    private enum State
    {
        None,
        Loading,
        Running,
    }

    /// <summary>
    /// Counted in ownItemCollection for the count labels on raid buttons and type 8 ticket buttons,
    /// and must be at least one before UsingRaidForBattle goes on.
    /// </summary>
    static public int RaidItemId = 30310001;//遠行卷軸ItemId

    /// <summary>
    /// One reveal animation per reward slot: index 0 is the scene's headwayAnim itself and 1 to 3
    /// are clones made in _Init, so the footprint animation and slot 0's reveal share one object.
    /// Each is reparented onto its slot while it plays and sent back under the panel afterwards.
    /// </summary>
    private UISpriteAnimation[] rewardTextureAnim = new UISpriteAnimation[4];
    /// <summary>
    /// The four Reward1 to Reward4 textures of the entry being animated, copied in when a cycle
    /// quest returns; OnKeepUpdate sets each revealed slot back to full alpha and then clears it to
    /// null.
    /// </summary>
    private UITexture[] rewardTexture = new UITexture[4];
    /// <summary>
    /// Only held long enough to destroy the template entry in _Init.
    /// </summary>
    private UISprite itemA;
    private UIScrollView scrollView;
    private UILabel village;
    /// <summary>
    /// mGroup is the village id whose quests are shown. first is the index of the first slot to
    /// reveal, and -1 means no reveal is pending; OnKeepUpdate waits for that one slot's animation
    /// to end to know all reveals are over.
    /// </summary>
    private int mGroup, first = -1;

    /// <summary>
    /// itemList holds the quest ids of the village as returned by QuestManager; rewardList and
    /// rewardCount are only emptied in Reset.
    /// </summary>
    private List<int> itemList, rewardList = new List<int>(), rewardCount = new List<int>();
    /// <summary>
    /// Every entry created by CreateQuestItem, so Reset can destroy them before a rebuild.
    /// </summary>
    private List<GameObject> questList;
    /// <summary>
    /// Count labels of the raid buttons; UsingRaidForBattle lowers the number shown on each by one,
    /// and Reflash empties the list.
    /// </summary>
    private List<UILabel> raidCountList = new List<UILabel>();
    /// <summary>
    /// Maps each countdown label to the end time in local ticks; OnKeepUpdate rewrites every label
    /// each frame and asks for a rebuild once any end has passed.
    /// </summary>
    private Dictionary<UILabel, long> questTimeList;
    /// <summary>
    /// Set by the countdown loop when a quest's end time is reached, then cleared and turned into
    /// one FinishedProcess call at the end of the same OnKeepUpdate.
    /// </summary>
    private bool UpdateScreen;
    private UISpriteAnimation headwayAnim;
    private UISprite headwaySp;
    /// <summary>
    /// Time.fixedTime times ten taken when the success animation starts, so delays are in tenths of
    /// a second: a gap over 10 is one second and over 20 is two seconds.
    /// </summary>
    private float orginTime;
    /// <summary>
    /// True from SetQSuccessfulAnim until the one-second delay has passed and the step or slot
    /// animations have been started.
    /// </summary>
    private bool watting;
    /// <summary>
    /// Slot indices (0 to 3) newly earned by the returning cycle quest, as given by
    /// QuestManager.GetTreasureIndex; OnKeepUpdate shows and later resets the animation of each.
    /// </summary>
    private List<int> IsShow;
    private QuestType _questType;
    /// <summary>
    /// clearQuest marks that the quest just shown reached its final state, so the mission-complete
    /// tweens or the reward panel must follow; getReward marks that the reward panel may open once
    /// the delay has passed.
    /// </summary>
    private bool clearQuest, getReward;
    /// <summary>
    /// The finishing reward of the cleared quest, only read for the error log when no drop info is
    /// present.
    /// </summary>
    private ItemTable.Item getRewardItem;
    private List<UILabel> RaidItemLabels = new List<UILabel>();
    private VillageTable villageTable;
    private QuestManager questManager;
    private AudioClip acQuest;
    private AudioClip acSectionClear;
    /// <summary>
    /// The quest last started from ClickQuestItem or UsingRaidForBattle; SetTreasureShow and ReLoad
    /// read it and expect it to be set.
    /// </summary>
    private QuestTable.Item _tmpItem;
    private GameObject _tmpQuestObj;//用來存放完成任務會翻牌的GameObject
    /// <summary>
    /// Root tween of the mission-complete animation; its onFinished is wired to CompleteFinished in
    /// _Init.
    /// </summary>
    private TweenPosition missionAnimCtrl;
    /// <summary>
    /// True until the first, off-screen play started by _Init has finished; while it is true,
    /// OnKeepUpdate waits and CompleteFinished only puts the panel back in place.
    /// </summary>
    private bool firstRunAnim = true;
    /// <summary>
    /// Every position, color, scale and rotation tween under missionAnimCtrl, the root included, so
    /// CompleteShow and CompleteFinished can replay and rewind them together.
    /// </summary>
    private List<UITweener> tweenList = new List<UITweener>();
    private State mState;
    private QuestCollection QuestCol;

    /// <summary>
    /// Needs questManager to be set first, since it calls ResetCityBGM; EventClickRunQuest does
    /// this before calling it. It finds the scroll view and labels, loads the village table on
    /// first use, builds the four slot animations, pre-plays the mission-complete tweens off
    /// screen, and leaves mGroup at 1 until Setup changes it.
    /// </summary>
    public void _Init()
    {
        // The template entry is removed when present, so only entries made by CreateQuestItem sit
        // under the scroll view.
        Transform t = this.transform.Find("Scroll View/Item");
        if (t != null)
        {
            itemA = t.GetComponent<UISprite>();
            Destroy(itemA.gameObject);
        }
        scrollView = this.transform.Find("Scroll View").GetComponent<UIScrollView>();
        village = this.transform.Find("village").GetComponent<UILabel>();
        village.text = "Test";
        mGroup = 1;

        // The village table singleton is built on demand when no instance exists yet, so
        // SetBackground and PreLoad can read it.
        if (villageTable == null)
        {
            if (DataTable<VillageTable, VillageTable.Item>.Instance == null)
            {
                DataTable<VillageTable, VillageTable.Item>.Init();
            }
            villageTable = DataTable<VillageTable, VillageTable.Item>.Instance;
        }

        questList = new List<GameObject>();
        questTimeList = new Dictionary<UILabel, long>();
        headwayAnim = this.transform.Find("headwayAnim").GetComponent<UISpriteAnimation>();
        rewardTextureAnim[0] = headwayAnim;
        // Three clones of headwayAnim for slots 1 to 3, placed under the panel at the origin with
        // unit scale until a reveal moves them.
        for (int i = 1; i < 4; i++)
        {
            GameObject temp = (GameObject)Instantiate(headwayAnim.gameObject);
            temp.transform.parent = transform;
            temp.transform.localPosition = new Vector3(0, 0);
            temp.transform.localScale = new Vector3(1, 1);
            rewardTextureAnim[i] = temp.GetComponent<UISpriteAnimation>();
        }

        ResetTransform();

        questManager.ResetCityBGM();

        acQuest = Utils.ResouceAudioLoad("quest");
        acSectionClear = Utils.ResouceAudioLoad("sectionclear");

        #region Completed - Finished to get
        // The completion panel is moved 3000 units to the side and activated, so the warm-up play
        // below runs where it can't be seen; CompleteFinished moves it back to the origin once
        // that play ends.
        GameObject comp = this.transform.Find("Panel_MissionComplete").gameObject;
        comp.transform.localPosition = new Vector3(3000, 0, 0);
        comp.SetActive(true);

        missionAnimCtrl = this.transform.Find("Panel_MissionComplete/ui_sg_misson_complete").GetComponent<TweenPosition>();

        //只的加入位移、色彩、縮放、旋轉等
        TweenPosition[] localTweenPosition = missionAnimCtrl.GetComponentsInChildren<TweenPosition>();
        foreach (TweenPosition temp in localTweenPosition)
        {
            tweenList.Add(temp);
        }
        TweenColor[] localTweenColor = missionAnimCtrl.GetComponentsInChildren<TweenColor>();
        foreach (TweenColor temp in localTweenColor)
        {
            tweenList.Add(temp);
        }
        TweenScale[] localTweenScale = missionAnimCtrl.GetComponentsInChildren<TweenScale>();
        foreach (TweenScale temp in localTweenScale)
        {
            tweenList.Add(temp);
        }
        TweenRotation[] localTweenRotation = missionAnimCtrl.GetComponentsInChildren<TweenRotation>();
        foreach (TweenRotation temp in localTweenRotation)
        {
            tweenList.Add(temp);
        }
        
        // Each end of the tween sequence calls CompleteFinished, which tells the warm-up play
        // apart from a real one by firstRunAnim.
        EventDelegate.Add(missionAnimCtrl.onFinished, CompleteFinished);

        // Warm-up play; input handling in OnKeepUpdate is held back until it finishes.
        CompleteShow();
        #endregion //Completed - Finished to get
    }

    /// <summary>
    /// Setup must come before Proccesing because it fills itemList; Reflash calls this after Reset
    /// so old entries are gone before new ones are built.
    /// </summary>
    public void Run(int group = 1)
    {
        Setup(group);
        this.gameObject.SetActive(true);
        Proccesing();
    }

    /// <summary>
    /// Records the village, fetches its quest ids, and springs the scroll panel to y = -15 with x
    /// rounded to a whole unit at strength 13, then keeps the content within bounds.
    /// </summary>
    public void Setup(int group)
    {
        mGroup = group;
        itemList = questManager.GetQuestListByVillage(mGroup);
        Vector3 newPos = scrollView.transform.localPosition;
        newPos.x = Mathf.Round(newPos.x);
        newPos.y = -15;
        SpringPanel.Begin(scrollView.panel.gameObject, newPos, 13);
        scrollView.RestrictWithinBounds(false, false, true);
    }

    /// <summary>
    /// Entry point called by RealInit: it makes sure questManager is set, runs _Init, and names the
    /// village. The return button's handlers are cleared first so repeated calls don't stack them;
    /// it goes to ReturnToWorld in the tutorial mode set by SpeacialQuest and to ClosingPanel
    /// otherwise.
    /// </summary>
    public void EventClickRunQuest()
    {
        if (questManager == null)
        {
            questManager = ASingleton<QuestManager>.Instance;
        }
        _Init();
        SetBackground(QuestManager.currentQuest);

        UIButton returnButton = this.transform.FindChild("ReturnButton").GetComponent<UIButton>();
        returnButton.onClick.Clear();
        if (IsTutorial)
        {
            returnButton.onClick.Add(new EventDelegate(this, "ReturnToWorld"));
        }
        else
        {
            returnButton.onClick.Add(new EventDelegate(this, "ClosingPanel"));
        }

        // With no quest list for the village, the player stays visible and no entries are built.
        if (questManager.GetQuestListByVillage(QuestManager.currentQuest) == null)
        {
            return;
        }
        AMonoSingleton<Player>.Instance.Hide();
        Run(QuestManager.currentQuest);
    }

    /// <summary>
    /// Only queues the cache downloads; the entries are built later in RealInit.
    /// </summary>
    protected override IEnumerator OnRequest()
    {
        PreLoad();
        yield break;
    }

    /// <summary>
    /// The collections must be fetched before EventClickRunQuest, because Proccesing,
    /// ConditionDetermine and the Create methods read QuestCol and ownItemCollection.
    /// </summary>
    protected override void RealInit()
    {
        ownItemCollection = GetCollection<OwnItemCollection>();
        QuestCol = GetCollection<QuestCollection>();
        EventClickRunQuest();
        mState = State.Running;
    }
    #region Preload
    /// <summary>
    /// Requests into the cache every file that Proccesing and the Create methods later load with
    /// FileLoader.Load: both sounds, the village background, each quest icon, each finishing reward
    /// icon with its op_ variants, and the four drop icons of cycle quests. fileList holds the
    /// names already requested, so a file shared by several quests is asked for once.
    /// </summary>
    public void PreLoad()
    {
        mState = State.None;

        FileLoader.CheckAndRequest("Audios/quest", LoadType.FromCache);
        FileLoader.CheckAndRequest("Audios/sectionclear", LoadType.FromCache);

        if (questManager == null)
        {
            questManager = ASingleton<QuestManager>.Instance;
        }
        if (questManager.GetQuestListByVillage(QuestManager.currentQuest) == null)
        {
            Debug.LogError("No Village id in QuestList : " + QuestManager.currentQuest);
            return;
        }
        int currentQuest = QuestManager.currentQuest;
        VillageTable.Item villageItem = DataTable<VillageTable, VillageTable.Item>.Instance.GetData(currentQuest);
        // A blank background name means nothing is requested for the village.
        if (!Utils.IsBlank(villageItem.background))
        {
            FileLoader.CheckAndRequest("Textures/Backgrounds/" + villageItem.background, LoadType.FromCache);
        }
        List<string> fileList = new List<string>();
        List<int> questList = questManager.GetQuestListByVillage(currentQuest);
        foreach (int tmpId in questList)
        {
            QuestTable.Item item = questManager.GetQuest(tmpId);
            if (!fileList.Contains(item.icon) && !Utils.IsBlank(item.icon))
            {
                FileLoader.CheckAndRequest("Textures/Icons/" + item.icon, LoadType.FromCache);
                fileList.Add(item.icon);
            }
            ItemTable.Item itemReward = DataTable<ItemTable, ItemTable.Item>.Instance.GetData(item.finishReward);
            if (itemReward == null)
            {
                Debug.LogError("itemReward is null : " + item.finishReward);
            }
            else if (!fileList.Contains(itemReward.smallFile) && !Utils.IsBlank(itemReward.smallFile))
            {
                // For a subType 52 reward both its own icon and its op_ icon are fetched; for
                // other subtypes the plain icon is fetched plus the op_ icon of every subType 51
                // item of the same rarity. This matches how CreateCycleMission picks the treasure
                // image.
                if (itemReward.subType != 52)
                {
                    // A smallFile of "0" is treated as no icon here and in every Create method.
                    if (!itemReward.smallFile.Equals("0"))
                    {
                        FileLoader.CheckAndRequest("Textures/Icons/" + itemReward.smallFile, LoadType.FromCache);
                        List<ItemTable.Item> results = DataTable<ItemTable, ItemTable.Item>.Instance.FindAllBySubType(51);
                        foreach (ItemTable.Item current in results)
                        {
                            if (itemReward.rarity == current.rarity && !Utils.IsBlank(current.smallFile) && !fileList.Contains(current.smallFile))
                            {
                                FileLoader.CheckAndRequest("Textures/Icons/op_" + current.smallFile, LoadType.FromCache);
                                fileList.Add(current.smallFile);
                            }
                        }
                    }
                }
                else
                {
                    FileLoader.CheckAndRequest("Textures/Icons/" + itemReward.smallFile, LoadType.FromCache);
                    FileLoader.CheckAndRequest("Textures/Icons/op_" + itemReward.smallFile, LoadType.FromCache);
                }
                fileList.Add(itemReward.smallFile);
            }
            // Types with a last digit of 2 (2, 32, 42, 52) are built by CreateCycleMission and
            // show four drop rewards; for example 42 % 10 == 2, while 41 % 10 == 1 is skipped.
            if (item.type % 10 == 2)
            {
                FightTable.Item battleItem = DataTable<FightTable, FightTable.Item>.Instance.GetData(item.battle1);
                if (battleItem == null)
                {
                    Debug.LogError("FightTable is no Id : " + (item.battle1));
                    // A missing fight or drop row skips only the rest of this quest; later quests
                    // are still preloaded.
                    continue;
                }
                DropTable.Item drop = DataTable<DropTable, DropTable.Item>.Instance.GetData(battleItem.dropId);
                if (drop == null)
                {
                    Debug.LogError("DropTable is no Id : " + (battleItem.dropId));
                    continue;
                }
                // The drop row gives exactly four item ids, one per Reward slot of a cycle entry.
                int[] items = new[] { drop.item1Id, drop.item2Id, drop.item3Id, drop.item4Id };
                for (int i = 0; i < 4; i++)
                {
                    ItemTable.Item rewardItem = DataTable<ItemTable, ItemTable.Item>.Instance.GetData(items[i]);
                    if (rewardItem == null)
                    {
                        Debug.LogError("RewardItem is null : " + items[i]);
                        continue;
                    }
                    else if (!fileList.Contains(rewardItem.smallFile) && !Utils.IsBlank(rewardItem.smallFile))
                    {
                        FileLoader.CheckAndRequest("Textures/Icons/" + rewardItem.smallFile, LoadType.FromCache);
                        fileList.Add(rewardItem.smallFile);
                    }
                }
            }
        }
        // Reached only when the village has a quest list; the early return above leaves the state
        // at None.
        mState = State.Loading;
    }
    #endregion //Preload

    /// <summary>
    /// Tutorial entry point: it clears the player's clan, selects the village, and sets IsTutorial
    /// so the return button leads to ReturnToWorld. It then broadcasts a transition whose onBegin
    /// refreshes the village's quests in QuestCollection, with an empty callback, and whose onEnd
    /// shows the panel.
    /// </summary>
    public static void SpeacialQuest(int currentQuest = 1)
    {
        AMonoSingleton<Player>.Instance.CurrentClan = Player.Clan.None;
        QuestManager.currentQuest = currentQuest;

        IsTutorial = true;

        Messenger.Broadcast<System.EventArgs>("TransformHandler", new TransformParameter
        {
            checkGamePanelIsInstantiate = new System.Type[] { typeof(PanelQuest) },
            onBegin = delegate
                        {
                            QuestCollection qCol = GetCollection<QuestCollection>();
                            qCol.UpdateQuest(QuestManager.currentQuest, delegate {  });
                        },
            onEnd = delegate
                        {
                            AMonoSingleton<PanelQuest>.Instance.Show();
                        }
        });
    }

    /// <summary>
    /// Static, so it outlives the panel when it quits; it is set by SpeacialQuest and cleared only
    /// by ReturnToWorld.
    /// </summary>
    private static bool IsTutorial = false;
    /// <summary>
    /// Return path used in tutorial mode: it clears the flag before quitting, so the next normal
    /// visit wires ClosingPanel instead.
    /// </summary>
    public void ReturnToWorld()
    {
        IsTutorial = false;

        AMonoSingleton<PanelQuest>.Quit();
        AMonoSingleton<PanelSpecialMap>.Instance.Show();
        AMonoSingleton<PanelSpecialMap>.Instance.HideBack(true);

        AMonoSingleton<Player>.Instance.Show();
        
        AMonoSingleton<Player>.Instance.BaseStatus.Hide();
    }

    /// <summary>
    /// Only the village name label is changed; an id missing from the table leaves the label as it
    /// was, which after _Init is the placeholder text.
    /// </summary>
    public void SetBackground(int itemID)
    {
        VillageTable.Item item = DataTable<VillageTable, VillageTable.Item>.Instance.GetData(itemID);
        if (item != null)
        {
            village.text = item.name;
        }
    }

    /// <summary>
    /// Walks the village's quest ids, drops missing quests and those failing ConditionDetermine,
    /// and builds entries by type. index counts the entries built so far and sets each one's slot
    /// in the list. Types not listed in the switch get no entry. Afterwards it starts the success
    /// animation if a quest has just returned, or scrolls to the top otherwise.
    /// </summary>
    private void Proccesing()
    {
        SetBackground(mGroup);
        int index = 0;
        foreach (var tmpId in itemList)
        {
            QuestTable.Item item = questManager.GetQuest(tmpId);
            if (item != null)
            {
                #region 條件檢查
                //符合檢查條件
                //  1)	正在擁有的物品是否符合
                if (!ConditionDetermine(item))
                    continue;
                #endregion 條件檢查

                // A showType of 0 hides progress entries; CreateProgressMission sets 0 once a
                // quest's count reaches flagCount, and CreateCycleMission sets 2 once all four
                // slots are earned.
                int showType = QuestCol.GetQuestShowType(tmpId);

                switch (item.type)
                {
                    case 1:
                    case 9:
                        if (showType != 0)
                        {
                            CreateProgressMission(item, index, showType);
                            index++;
                        }
                        break;

                    case 2:
                        // Type 2 entries are built whatever their showType is.
                        CreateCycleMission(item, index, showType);
                        index++;
                        break;
                    case 4:
                        if (showType != 0)
                        {
                            CreateProgressMission(item, index, showType);
                            index++;
                        }
                        break;
                    case 8:
                        if (showType != 0)
                        {
                            CreateProgressMission(item, index, showType);
                            index++;
                        }
                        break;
                    case 31:
                    case 32:
                        Debug.Log(System.DateTime.Today.TimeOfDay.ToString());
                        
                        // Maps the local weekday to 1 for Monday through 7 for Sunday, to compare
                        // with carryOn; on a Wednesday only quests with carryOn 3 are shown.
                        int today = 0;
                        string day = System.DateTime.Today.DayOfWeek.ToString();
                        switch(day)
                        {
                            case "Monday": today = 1; break;
                            case "Tuesday": today = 2; break;
                            case "Wednesday": today = 3; break;
                            case "Thursday": today = 4; break;
                            case "Friday": today = 5; break;
                            case "Saturday": today = 6; break;
                            case "Sunday": today = 7; break;
                        }
                        if (item.carryOn == today)
                        {
                            // Midnight that starts tomorrow, whose ticks become the countdown end
                            // passed to the cycle entry.
                            System.DateTime endOfDay = new System.DateTime(System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day, 0, 0, 0);
                            endOfDay = endOfDay.AddDays(1);
                            if (endOfDay.Ticks - System.DateTime.Now.Ticks > 0)
                            {
                                // 31 % 30 == 1 gives a progress entry and 32 % 30 == 2 a cycle
                                // entry.
                                if (item.type % 30 == 1)
                                {
                                    if (showType != 0)
                                    {
                                        CreateProgressMission(item, index, showType);
                                        index++;
                                    }
                                }
                                else
                                {
                                    CreateCycleMission(item, index, showType, endOfDay.Ticks);
                                    index++;
                                }
                            }
                        }
                        break;
        
                    case 41:
                    case 42:
                    case 51:
                    case 52:
                        long elapsedTicks, elapsedTicks2, elapsedTicks3;
                        bool isLimitDays = false;
                        // Types 51 and 52 are also limited by their start and end dates; 41 and 42
                        // use only the times of day.
                        if (item.type > 50)
                        {
                            isLimitDays = true;
                        }
                        // A false result means the time fields were missing or "0", so no entry is
                        // built.
                        bool isNotNull = CreateElapsedTicksForQuest(item, out elapsedTicks, out elapsedTicks2, out elapsedTicks3, isLimitDays);
                        if (!isNotNull)
                        {
                            break;
                        }
                        // 只有「現在時間」大於「開始時間」，且「現在時間」小於「結束時間」才會插入
                        if (elapsedTicks >= elapsedTicks2 && elapsedTicks <= elapsedTicks3)
                        {
                            // Types 42 and 52 become cycle entries, and 41 and 51 progress entries
                            // when shown; both count down to the window's end.
                            if (item.type % 10 == 2)
                            {
                                CreateCycleMission(item, index, showType, elapsedTicks3);
                                index++;
                            }
                            else if (showType != 0)
                            {
                                CreateProgressMission(item, index, showType, elapsedTicks3);
                                index++;
                            }
                        }
                        break;
                }
            }
        }

        // SuccessfulQFlag is raised by QuestManager after a quest returns, and SetQSuccessfulAnim
        // clears it so a later rebuild won't replay the animation.
        if (questManager.SuccessfulQFlag)
        {
            SetQSuccessfulAnim();
        }
        else
        {
            scrollView.MoveAbsolute(new Vector3(0, 0.7f));
        }
    }

    /// <summary>
    /// A zero in either the first type or the first value turns off all four checks, even when
    /// later slots are filled. Otherwise each nonzero type is checked against its value: 2 needs
    /// the same guild, 3 needs a rank of at least the value, and 4 needs at least one of the item
    /// with that id. Any failure returns false, and other types are ignored. Example: type 3 with
    /// value 10 and a rank of 9 hides the quest.
    /// </summary>
    private bool ConditionDetermine(QuestTable.Item item)
    {
        if (item.triggerType1 == 0 || item.triggerValue1 == 0)
        {
            return true;
        }

        int[] triggerType = new int[] { item.triggerType1, item.triggerType2, item.triggerType3, item.triggerType4 };
        int[] triggerValue = new int[] { item.triggerValue1, item.triggerValue2, item.triggerValue3, item.triggerValue4 };

        int i = -1;
        int type, value;
        foreach (int tt in triggerType)
        {
            i++;
            if (tt == 0)
            {
                continue;
            }

            type = tt;
            value = triggerValue[i];
            switch (type)
            {
                case (2): // 公會
                    int playerGuild = playerData.Guild;
                    if (playerGuild != value)
                    {
                        return false;
                    }
                    break;
                case (3): // 侍從等級
                    int playerRank = playerData.CurrentRank;
                    if (playerRank < value)
                    {
                        return false;
                    }
                    break;
                case (4): // 擁有道具
                    int ownCount = ownItemCollection.Count(value);
                    if (ownCount <= 0)
                    {
                        return false;
                    }
                    break;
            }
        }

        return true;
    }

    /// <summary>
    /// Gives the current, start and end times as local ticks for Proccesing to compare. Times are
    /// parsed as "hour:minute" and days as "month/day", all placed in the current year, and on
    /// today's date when days aren't used. For example "10:30" and "22:00" make a window from 10:30
    /// to 22:00 today. A null or "0" field returns false with both bounds at 0, and a string
    /// without the separator or with a non-number throws.
    /// </summary>
    private bool CreateElapsedTicksForQuest(QuestTable.Item item, out long elapsedTicks, out long elapsedTicks2, out long elapsedTicks3, bool isLimitDays = false)
    {
        //抓目前的時間
        elapsedTicks = System.DateTime.Now.Ticks;
        // Ticks count from midnight at the start of year 1, so the span's Hours and Minutes are
        // the time of day.
        var tempClock = new System.TimeSpan(elapsedTicks);
        Debug.Log("Now Time : " + string.Format("{0}:{1}", tempClock.Hours, tempClock.Minutes));
        // 若「開始時間」與「結束時間」、「開始日期」與「結束日期」為null：Return
        if (item.startTime == null || item.endTime == null || (isLimitDays && (item.startDay == null || item.endDay == null)))
        {
            Debug.LogError(item.name + " : startTime or endTime or startDay or endDay is 0.");
            elapsedTicks2 = elapsedTicks3 = 0;
            return false;
        }
        // 若「開始時間」或「結束時間」、「開始日期」或「結束日期」為0：Return
        if (item.startTime.Equals("0") || item.endTime.Equals("0") || (isLimitDays && (item.startDay.Equals("0") || item.endDay.Equals("0"))))
        {
            Debug.LogError(item.name + " : startTime or endTime is 0.");
            elapsedTicks2 = elapsedTicks3 = 0;
            return false;
        }
        //確認開始時間換算成Tick
        string startTime = item.startTime;
        string endTime = item.endTime;
        string[] startTimeSplit = startTime.Split(new char[] { ':' });
        string[] endTimeSplit = endTime.Split(new char[] { ':' });
        int tempHour1 = System.Convert.ToInt32(startTimeSplit[0]);
        int tempMinute1 = System.Convert.ToInt32(startTimeSplit[1]);
        int tempHour2 = System.Convert.ToInt32(endTimeSplit[0]);
        int tempMinute2 = System.Convert.ToInt32(endTimeSplit[1]);
        System.DateTime startTime2, endTime2;
        if (isLimitDays)
        {
            string startDay = item.startDay;
            string endDay = item.endDay;
            string[] startDaySplit = startDay.Split(new char[] { '/' });
            string[] endDaySplit = endDay.Split(new char[] { '/' });
            int tempMonth1 = System.Convert.ToInt32(startDaySplit[0]);
            int tempDay1 = System.Convert.ToInt32(startDaySplit[1]);
            int tempMonth2 = System.Convert.ToInt32(endDaySplit[0]);
            int tempDay2 = System.Convert.ToInt32(endDaySplit[1]);
            startTime2 = new System.DateTime(System.DateTime.Now.Year, tempMonth1, tempDay1, tempHour1, tempMinute1, 0);
            endTime2 = new System.DateTime(System.DateTime.Now.Year, tempMonth2, tempDay2, tempHour2, tempMinute2, 0);
        }
        else
        {
            startTime2 = new System.DateTime(System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day, tempHour1, tempMinute1, 0);
            endTime2 = new System.DateTime(System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day, tempHour2, tempMinute2, 0);
        }
        elapsedTicks2 = startTime2.Ticks;
        elapsedTicks3 = endTime2.Ticks;

        return true;
    }

    /// <summary>
    /// Builds one entry: type 0 uses the plain prefab and any other value the treasure prefab. It
    /// is placed at y = 140 - 200 * number, so number 0 sits at 140 and number 2 at -260. Its
    /// button carries a UIItem whose ItemId is number + 1, which later becomes SelectIndex. A click
    /// goes to ClickQuestItem unless battle1 is set but missing from FightTable, in which case the
    /// click does nothing. An end time other than -1 turns on the countdown label and registers it.
    /// </summary>
    private GameObject CreateQuestItem(QuestTable.Item item, int type, int number, out UIButton bt, long EndElapsedTicks = -1)
    {
        // 非寶箱的項目都使用一般項目，寶箱任務給一個特別的圖示表示
        GameObject questScript = null;
        if (type == 0)
        {
            questScript = (GameObject)Resources.Load("Game/Quest/Item");
        }
        else
        {
            questScript = (GameObject)Resources.Load("Game/Quest/TreasureItem");
        }

        GameObject questItem = (GameObject)Instantiate(questScript);
        questItem.transform.parent = scrollView.transform;
        questItem.transform.localPosition = new Vector3(0, 140 + (number * -200));
        questItem.transform.localScale = new Vector3(1f, 1f, 1f);

        // 自動註冊任務點擊事件
        bt = questItem.GetComponentInChildren<UIButton>();

        // The button is faded as soon as the entry is created.
        PlayTween.AlphaFadeOut(bt.gameObject, null);

        UIItem uiitem = bt.gameObject.AddComponent<UIItem>();
        uiitem.ItemId = number + 1;
        uiitem.ItemValue = item;
        uiitem.ClearActions();
        uiitem.AddAction(UIItem.Trigger.OnClick, className => {

            if (item.battle1 != 0)
            {
                FightTable.Item battleItem;
                battleItem = DataTable<FightTable, FightTable.Item>.Instance.GetData(item.battle1);
                if (battleItem != null)
                {
                    ClickQuestItem(uiitem);
                }
            }
            else
            {
                ClickQuestItem(uiitem);
            }
        });

        // Registered so Reset can destroy it before the next build.
        questList.Add(questItem);

        UITexture[] texli = questItem.GetComponentsInChildren<UITexture>();

        foreach (UITexture tl in texli)
        {
            if (tl.name.Equals("Icon"))
            {
                Texture texture = FileLoader.Load<Texture>("Textures/Icons/" + item.icon);
                if (texture != null)
                {
                    tl.mainTexture = texture;
                }
            }
        }
        //檢查有EndElapsedTick，啟動較小的倒數顯示
        if (EndElapsedTicks != -1)
        {
            questItem.transform.Find("Time").gameObject.SetActive(true);
        }
        // UILabel
        UILabel[] laList = questItem.GetComponentsInChildren<UILabel>();

        foreach (UILabel la in laList)
        {
            if (la.name.Equals("Title"))
            {
                la.text = item.name;
            }
            if (la.name.Equals("LV"))
            {
                la.text = item.level;
            }
            if (la.name.Equals("AP"))
            {
                la.text = item.apCost.ToString();
            }
            if (la.name.Equals("TreasureValue"))
            {
                la.text = item.rewardCount.ToString();
            }
            if (EndElapsedTicks != -1 && la.name.Equals("Time"))
            {
                // Remaining time until the end; 3 hours 5 minutes 9 seconds shows as "3 : 5 : 9"
                // without zero padding, and a span of a day or more shows only the day count.
                long elaspedTicks = EndElapsedTicks - System.DateTime.Now.Ticks;
                System.TimeSpan clock = new System.TimeSpan(elaspedTicks);
                if (clock.Days == 0)
                {
                    la.text = clock.Hours + " : " + clock.Minutes + " : " + clock.Seconds;
                }
                else
                {
                    la.text = "尚有" + clock.Days + "天";
                }
                questTimeList.Add(la, EndElapsedTicks);
            }
        }

        return questItem;
    }

    /// <summary>
    /// Builds a step-based entry and does nothing when the collection reports -1 for the quest.
    /// When the current count equals flagCount, the quest is marked cleared, its reward is kept for
    /// the reward step, and its showType is set to 0 so it is hidden on the next rebuild. showType
    /// 1 removes the gray overlay; showType 2 half-grays the entry and turns off its button.
    /// </summary>
    private void CreateProgressMission(QuestTable.Item item, int number, int showType, long EndElapsedTicks = -1)
    {
        int CurrentCount = QuestCol.GetQuestCurrent(item.id);
        if (CurrentCount == -1)
        {
            return;
        }
        UIButton bt = null;
        GameObject questItem = CreateQuestItem(item, 0, number, out bt, EndElapsedTicks);

        UITexture treasure = questItem.transform.Find("Treasure").GetComponent<UITexture>();

        ItemTable.Item itemReward = DataTable<ItemTable, ItemTable.Item>.Instance.GetData(item.finishReward);

        if (itemReward != null && !itemReward.smallFile.Equals("0"))
        {
            treasure.mainTexture = FileLoader.Load<Texture>("Textures/Icons/" + itemReward.smallFile);
        }

        if (CurrentCount == item.flagCount)
        {
            clearQuest = true;
            getRewardItem = itemReward;
            QuestCol.SetQuestShowType(item.id, 0);
        }

        UITexture[] texli = questItem.GetComponentsInChildren<UITexture>();
        foreach (UITexture tl in texli)
        {
            if (tl.name.Equals("Grayscale"))
            {
                if (showType == 1)
                {
                    tl.alpha = 0;
                }
                else if (showType == 2)
                {
                    bt.gameObject.SetActive(false);
                    tl.alpha = (float)0.5;
                }
            }
        }
        
        UISprite[] foot = new UISprite[4];
        for (int i = 0; i < 4; i++)
        {
            string tempTargetName = "footprint" + (i + 1);
            UISprite tempfoot = questItem.transform.FindChild(tempTargetName).GetComponent<UISprite>();
            foot[i] = tempfoot;
        }
        // Hides the footprints past flagCount: with flagCount 2, footprint3 and footprint4 get
        // alpha 0; with 4 or more none are hidden.
        for (int i = 4; i > item.flagCount; i--)
        {
            foot[i - 1].alpha = 0;

        }

        // For the quest that just returned, the last earned step is left unfilled and kept as
        // headwaySp, so OnKeepUpdate can animate it. With a count of 3, footprints 1 and 2 are
        // filled and foot[2] is animated; a count of 0 skips this.
        int FlagTarget = CurrentCount;
        if (questManager.SuccessfulQFlag && questManager.SelectQuest == item.id && CurrentCount != 0)
        {
            FlagTarget = CurrentCount - 1;
            headwaySp = foot[FlagTarget];
            _questType = QuestType.MainType;
        }
        for (int i = 0; i < FlagTarget; i++)
        {
            foot[i].spriteName = "ui_basic_schedule_01";
        }

        // The ticket button of type 8 shows how many RaidItemId items are owned, while
        // ClickQuestItem checks item.ticket.
        if (item.type == 8)//類型8為遠征
        {
            Transform targetTransform = questItem.transform.Find("TicketButton");
            if (targetTransform != null)
            {
                targetTransform.gameObject.SetActive(true);
                int count = ownItemCollection.Count(RaidItemId);
                UILabel ticketCountLabel = targetTransform.Find("Count").GetComponent<UILabel>();
                ticketCountLabel.text = count.ToString();
            }
        }
    }

    /// <summary>
    /// Builds a treasure entry with four reward slots. A raid button appears once the quest has
    /// been fought and flagCount is nonzero; it calls UsingRaidForBattle with number + 1, the same
    /// value as the entry's ItemId. For the quest that just returned, it sets up the slot reveal
    /// and marks the quest cleared when all four slots are earned.
    /// </summary>
    private void CreateCycleMission(QuestTable.Item item, int number, int showType, long EndElapsedTicks = -1)
    {
        UIButton bt = null;
        GameObject QuestItem = CreateQuestItem(item, 1, number, out bt, EndElapsedTicks);

        UITexture treasure = QuestItem.transform.Find("Treasure").GetComponent<UITexture>();
        ItemTable.Item itemReward = DataTable<ItemTable, ItemTable.Item>.Instance.GetData(item.finishReward);

        bool isFighted = QuestCol.GetQuestFighted(item.id);
        if (isFighted && item.flagCount != 0)
        {
            Transform targetTransform = QuestItem.transform.Find("RaidButton");
            if (targetTransform != null)
            {
                targetTransform.gameObject.SetActive(true);
                int count = ownItemCollection.Count(RaidItemId);
                UILabel raidCountLabel = targetTransform.transform.FindChild("Count").GetComponent<UILabel>();
                raidCountLabel.text = count.ToString();
                RaidItemLabels.Add(raidCountLabel);
                UIButton raidUIButton = targetTransform.GetComponent<UIButton>();
                raidUIButton.onClick.Clear();
                raidUIButton.onClick.Add(new EventDelegate(() => {
                    UsingRaidForBattle(QuestItem, item, number + 1);
                }));
                raidCountList.Add(raidCountLabel);
            }
        }
        Debug.Log("QuestItem : " + item.id + " , isFighted : " + isFighted);
        // showType 1 shows the reward's own icon; any other value shows an op_ image, the reward's
        // own for subType 52, or else that of a subType 51 item with the same rarity.
        if (showType == 1)
        {
            if (!itemReward.smallFile.Equals("0"))
            {
                treasure.mainTexture = FileLoader.Load<Texture>("Textures/Icons/" + itemReward.smallFile);
            }
        }
        else
        {
            if (itemReward.subType != 52)
            {
                List<ItemTable.Item> results = DataTable<ItemTable, ItemTable.Item>.Instance.FindAllBySubType(51);
                // When several subType 51 items share the rarity, the last one with an icon sets
                // the image.
                foreach (ItemTable.Item current in results)
                {
                    if (itemReward.rarity == current.rarity)
                    {
                        if (!current.smallFile.Equals("0"))
                        {
                            treasure.mainTexture = FileLoader.Load<Texture>("Textures/Icons/op_" + current.smallFile);
                        }
                    }
                }
            }
            else
            {
                if (!itemReward.smallFile.Equals("0"))
                {
                    treasure.mainTexture = FileLoader.Load<Texture>("Textures/Icons/op_" + itemReward.smallFile);
                }
            }
        }

        int count2 = 0;
        UITexture[] rewardedTexture = new UITexture[4];
        FightTable.Item battleItem;
        battleItem = DataTable<FightTable, FightTable.Item>.Instance.GetData(item.battle1);
        if (battleItem == null)
        {
            Debug.LogError("FightTable is no Id : " + (item.battle1));
        }
        else
        {
            DropTable.Item drop = DataTable<DropTable, DropTable.Item>.Instance.GetData(battleItem.dropId);
            if (drop == null)
            {
                Debug.LogError("DropTable is no Id : " + (battleItem.dropId));
            }
            else
            {
                int[] items = new[] { drop.item1Id, drop.item2Id, drop.item3Id, drop.item4Id };
                for (int i = 0; i < 4; i++)
                {
                    string targetName = "Reward" + (i + 1);
                    UITexture temptex = QuestItem.transform.FindChild(targetName).GetComponent<UITexture>();
                    rewardedTexture[i] = temptex;
                    ItemTable.Item rewardItem = DataTable<ItemTable, ItemTable.Item>.Instance.GetData(items[i]);

                    if (rewardItem != null && !rewardItem.smallFile.Equals("0"))
                    {
                        temptex.mainTexture = FileLoader.Load<Texture>("Textures/Icons/" + rewardItem.smallFile);
                    }

                    // Slots whose reward isn't recorded for the quest stay invisible.
                    if (!QuestCol.GetQuestReward(item.id, i))
                    {
                        temptex.alpha = 0;
                    }
                }
            }
        }
        // Only the quest named by SelectQuest while SuccessfulQFlag is set gets the reveal; its
        // slots become the animated ones.
        if (questManager.SuccessfulQFlag && questManager.SelectQuest == item.id)
        {
            for (int i = 0; i < 4; i++)
            {
                rewardTexture[i] = rewardedTexture[i];
            }
            IsShow = questManager.GetTreasureIndex();
            if (IsShow.Count > 0)
            {
                for (int i = 0; i < IsShow.Count; i++)
                {
                    // Each slot to reveal gets its animation moved onto it, with z dropped. A slot
                    // not yet recorded is hidden and then recorded, so the animation's end can
                    // fade it in as newly earned.
                    rewardTextureAnim[IsShow[i]].transform.parent = rewardTexture[IsShow[i]].transform.parent;
                    rewardTextureAnim[IsShow[i]].transform.localPosition = new Vector3(rewardTexture[IsShow[i]].transform.localPosition.x, rewardTexture[IsShow[i]].transform.localPosition.y);
                    if (!QuestCol.GetQuestReward(item.id, IsShow[i]))
                    {
                        rewardTexture[IsShow[i]].alpha = 0;
                        QuestCol.SetQuestReward(item.id, IsShow[i]);
                    }
                }
                first = IsShow[0];

            }

            // Counted after the new slots are recorded, so the slot that fills the set is
            // included.
            for (int i = 0; i < 4; i++)
            {
                if (QuestCol.GetQuestReward(item.id, i))
                {
                    count2++;
                }
            }
            //執行後判定，是否把鑰匙拿完
            if (count2 == 4)
            {
                // Cleared only the first time; a quest already at showType 2 won't trigger the
                // reward step again.
                if (showType != 2)
                {
                    clearQuest = true;
                    getRewardItem = itemReward;
                    QuestCol.SetQuestShowType(item.id, 2);
                }
            }
            _questType = QuestType.SubType;
        }
    }

    /// <summary>
    /// Does the same reveal as the returning branch of CreateCycleMission, but on the existing
    /// entry _tmpQuestObj for quest _tmpItem instead of building one. Both must have been set by
    /// UsingRaidForBattle or ClickQuestItem. Nothing happens unless SuccessfulQFlag is set, and the
    /// flag is cleared in SetQSuccessfulAnim at the end.
    /// </summary>
    public void SetTreasureShow()
    {
        if (questManager.SuccessfulQFlag)
        {
            this.gameObject.SetActive(true);
            GameObject QuestItem = _tmpQuestObj;
            QuestTable.Item itemMold = _tmpItem;
            ItemTable.Item treItem = DataTable<ItemTable, ItemTable.Item>.Instance.GetData(itemMold.finishReward);

            int showType = QuestCol.GetQuestShowType(itemMold.id);
            int count2 = 0;
            UITexture[] rewardedTexture = new UITexture[4];

            FightTable.Item battleItem;
            battleItem = DataTable<FightTable, FightTable.Item>.Instance.GetData(itemMold.battle1);
            if (battleItem == null)
            {
                Debug.LogError("FightTable is no Id : " + (itemMold.battle1));
            }
            else
            {
                DropTable.Item drop = DataTable<DropTable, DropTable.Item>.Instance.GetData(battleItem.dropId);
                if (drop == null)
                {
                    Debug.LogError("DropTable is no Id : " + (battleItem.dropId));
                }
                else
                {
                    int[] items = new[] { drop.item1Id, drop.item2Id, drop.item3Id, drop.item4Id };
                    for (int i = 0; i < 4; i++)
                    {
                        string targetName = "Reward" + (i + 1);
                        UITexture temptex = QuestItem.transform.FindChild(targetName).GetComponent<UITexture>();
                        rewardedTexture[i] = temptex;
                        ItemTable.Item rewardItem = DataTable<ItemTable, ItemTable.Item>.Instance.GetData(items[i]);

                        if (rewardItem != null && !rewardItem.smallFile.Equals("0"))
                        {
                            temptex.mainTexture = FileLoader.Load<Texture>("Textures/Icons/" + rewardItem.smallFile);
                        }

                        if (!QuestCol.GetQuestReward(itemMold.id, i))
                        {
                            temptex.alpha = 0;
                        }
                    }
                }
            }
            if (questManager.SuccessfulQFlag && questManager.SelectQuest == itemMold.id)
            {
                for (int i = 0; i < 4; i++)
                {
                    rewardTexture[i] = rewardedTexture[i];
                }
                IsShow = questManager.GetTreasureIndex();
                if (IsShow.Count > 0)
                {
                    for (int i = 0; i < IsShow.Count; i++)
                    {
                        rewardTextureAnim[IsShow[i]].transform.parent = rewardTexture[IsShow[i]].transform.parent;
                        rewardTextureAnim[IsShow[i]].transform.localPosition = new Vector3(rewardTexture[IsShow[i]].transform.localPosition.x, rewardTexture[IsShow[i]].transform.localPosition.y);
                        if (!QuestCol.GetQuestReward(itemMold.id, IsShow[i]))
                        {
                            rewardTexture[IsShow[i]].alpha = 0;
                            QuestCol.SetQuestReward(itemMold.id, IsShow[i]);
                        }
                    }
                    first = IsShow[0];

                }

                for (int i = 0; i < 4; i++)
                {
                    if (QuestCol.GetQuestReward(itemMold.id, i))
                    {
                        count2++;
                    }
                }
                //執行後判定，是否把鑰匙拿完
                if (count2 == 4)
                {
                    if (showType != 2)
                    {
                        clearQuest = true;
                        getRewardItem = treItem;
                        QuestCol.SetQuestShowType(itemMold.id, 2);
                    }
                }
            }
            SetQSuccessfulAnim();
            _questType = QuestType.SubType;
        }
    }
    /// <summary>
    /// Starts the success sequence that OnKeepUpdate then plays. It blocks input by turning off
    /// every collider except the one named PanelQuest, scrolls to the chosen entry, starts the
    /// timer, and clears QuestManager's selection and success flag. Each path in OnKeepUpdate that
    /// ends the sequence turns the colliders back on.
    /// </summary>
    private void SetQSuccessfulAnim()
    {
        // 暫時將所有的 BoxCollider 關閉，但會包含我自己，所以開啟自己
        BoxCollider[] go = GetComponentsInChildren<BoxCollider>();
        foreach (BoxCollider t in go)
        {
            if (!t.gameObject.name.Equals("PanelQuest"))
            {
                t.enabled = false;
            }
        }
        ShowButton();
        AMonoSingleton<Player>.Instance.Hide();

        scrollView.ResetPosition();
        // Scrolls only when the content is at least 420 tall: height 820 with SelectIndex 3 gives
        // 164 / 400 * 2 = 0.82, and bounds clamping follows.
        if (scrollView.bounds.size.y >= (3 * 140))
        {
            scrollView.SetDragAmount(0, 164f / (scrollView.bounds.size.y - (3 * 140)) * (questManager.SelectIndex - 1), false);
        }
        scrollView.RestrictWithinBounds(true, false, true);

        orginTime = Time.fixedTime * 10;
        watting = true;

        questManager.SelectIndex = 0;
        questManager.SelectQuest = 0;
        questManager.SuccessfulQFlag = false;
    }

    /// <summary>
    /// Shows dialogue 1048 with the next village name only while the main-quest flag is set; its
    /// click runs the tutorial check, clears both QuestManager values and closes the window.
    /// </summary>
    private void ShowDialog()
    {
        if (ASingleton<QuestManager>.Instance.IsOpenMainQuest)
        {
            UIDialogueWindow window = DialogueWindowTable.ShowDialogue(1048);
            window.transform.localPosition = new Vector3(0, 0, -50);
            window.ReplaceSymbolOfMessageText(ASingleton<QuestManager>.Instance.NextVillageName);
            window.AddEventClick(UIDialogueWindow.EventUsage.Self, () => { CheckIsDoTutorial(); ASingleton<QuestManager>.Instance.IsOpenMainQuest = false; ASingleton<QuestManager>.Instance.NextVillageName = null; window.Close(); });
        }
    }

    /// <summary>
    /// Rebuilds the same village from scratch: the raid labels are dropped and Reset destroys the
    /// entries before Run builds new ones.
    /// </summary>
    public void Reflash()
    {
        raidCountList.Clear();
        Reset();
        Run(mGroup);
    }
    /// <summary>
    /// Ends any animation or reward sequence: it turns every collider back on, restores the button
    /// colors, rebuilds the list, and may show the new-village dialogue. The reward panel calls it
    /// when it closes, and OnKeepUpdate calls it when a countdown runs out.
    /// </summary>
    public void FinishedProcess()
    {
        BoxCollider[] go = GetComponentsInChildren<BoxCollider>();
        foreach (BoxCollider t in go)
        {
            t.enabled = true;
        }
        ShowButton();
        AMonoSingleton<Player>.Instance.Hide();
        Reflash();

        ShowDialog();
    }

    private OwnItemCollection ownItemCollection;

    /// <summary>
    /// Raids a fought cycle quest. Without a RaidItemId item it shows dialogue 1009 with that
    /// item's name and stops. The selection is stored before the action point check, so the later
    /// success animation targets this entry. When action points run short, the refill dialog is
    /// shown instead. Otherwise input is blocked, the points are spent, and the raid is triggered
    /// only after the status bar's animation ends.
    /// </summary>
    public void UsingRaidForBattle(GameObject QuestItem, QuestTable.Item Qitem, int ItemId)
    {
        Audio.PlayOneShot(acQuest);
        int count = ownItemCollection.Count(RaidItemId);
        if (count <= 0)
        {
            UIDialogueWindow window = DialogueWindowTable.ShowDialogue(1009);
            window.transform.localPosition = new Vector3(0, 0, -50);
            ItemTable.Item item = DataTable<ItemTable, ItemTable.Item>.Instance.GetData(RaidItemId);
            window.ReplaceSymbolOfMessageText(item.name);
            window.AddEventClick(UIDialogueWindow.EventUsage.Self, () =>
            {
                window.Close();
            });
            return;
        }

        //若現有行動力不足時，出現「行動力回復藥」的面板
        questManager.SelectIndex = ItemId;
        questManager.SelectQuest = Qitem.id;
        int apCount = playerData.ActionPoint - Qitem.apCost;
        if (apCount < 0)
        {
            VipExchangeDailog.ApNotEnough(delegate {
                AMonoSingleton<PlayerBaseStatus>.Instance.RecoverAll();
                AMonoSingleton<PlayerBaseStatus>.Instance.Hide();
            });
        }
        else
        {
            BoxCollider[] go = GetComponentsInChildren<BoxCollider>();
            foreach (BoxCollider t in go)
            {
                t.enabled = false;
            }


            foreach (UILabel temp in raidCountList)
            {
                // Every raid label shows the same owned count, so each is parsed back from its
                // text and lowered by one.
                int raidCount = System.Convert.ToInt32(temp.text);
                raidCount--;

                temp.text = raidCount.ToString();

            }
            _tmpQuestObj = QuestItem;
            _tmpItem = Qitem;
            AMonoSingleton<PlayerBaseStatus>.Instance.Consume(Qitem.apCost); //消耗行動力

            AMonoSingleton<PlayerBaseStatus>.Instance.OnFinish = () =>  // 當回復條跑完動畫才會做
            {
                questManager.TriggerQuest(Qitem, QuestManager.EventTriggerType.RaidBattle);
            };

        }
    }

    /// <summary>
    /// The first call ends the warm-up play, hides the tweens and moves the completion panel back
    /// to the origin. Later calls rewind every tween so CompleteShow can replay them, and set
    /// getReward so OnKeepUpdate opens the reward panel.
    /// </summary>
    private void CompleteFinished()
    {
        // 確認是第一次，則做此判斷。
        if (firstRunAnim)
        {
            //第一次顯示後，將他隱藏並恢復原位。
            missionAnimCtrl.gameObject.SetActive(false);
            GameObject comp = this.transform.Find("Panel_MissionComplete").gameObject;
            comp.transform.localPosition = new Vector3(0, 0, 0);
            firstRunAnim = false;
        }
        else
        {
            missionAnimCtrl.gameObject.SetActive(false);
            //將動畫的所以Tween 做一次初始化，才能正常循環。
            foreach (UITweener temp in tweenList)
            {
                temp.ResetToBeginning();
            }
            getReward = true;
        }
    }

    /// <summary>
    /// Activates the completion animation and replays every tween from the start; their end calls
    /// CompleteFinished.
    /// </summary>
    private void CompleteShow() 
    {
        missionAnimCtrl.gameObject.SetActive(true);
        foreach (UITweener temp in tweenList)
        {
            temp.ResetToBeginning();
            temp.PlayForward();
        }
    }

    /// <summary>
    /// Compares UTC ticks with the player's reset time, and once it is reached clears
    /// DidLongBattle. While that flag is off, it asks QuestCollection to reset, and only a
    /// non-empty result sets the flag, reloads the characters and rebuilds the list. A null or
    /// empty result leaves the flag off, so the next call asks again.
    /// </summary>
    public void ResetLongBattle()
    {
        long nowtime = System.DateTime.UtcNow.Ticks;
        Debug.Log("currentTime(Utc):" + nowtime + ", playerData.resetLongBattleTime:" + playerData.ResetLongBattleTime);
        // 若「現在時間」是大於「UTC:00:00」時，則表示該長時間任務可以再次挑戰，將玩家的設定改往。
        if (nowtime >= playerData.ResetLongBattleTime)
        {
            playerData.DidLongBattle = false;
        }
        //檢查玩家長時間挑戰的開關 是否為「關」
        if (!playerData.DidLongBattle)
        {
            QuestCol.ResetLongBattle((List<DataProto> list) =>
            {
                if (list != null && list.Count > 0)
                {
                    // 設定旗標為「開」
                    playerData.DidLongBattle = true;
                    LongBattleService.Instance.GetAllCharacters();
                    Debug.Log("Reset Long Battle : OK ! resetLongBattleTime : " + playerData.ResetLongBattleTime);
                    Reflash();
                }
            });
        }
    }

    /// <summary>
    /// Sets the Background sprite of each active button to white; a button without a Background
    /// child throws here.
    /// </summary>
    public void ShowButton()
    {
        UIButton[] tops = this.gameObject.GetComponentsInChildren<UIButton>();
        foreach (UIButton tleft in tops)
        {
            if (tleft.gameObject.activeSelf)
            {
                tleft.transform.Find("Background").GetComponent<UISprite>().color = new Color(1, 1, 1);
            }
        }
    }

    /// <summary>
    /// Base show first, then the buttons are restored and the player is hidden behind the panel.
    /// </summary>
    public override void Show()
    {
        base.Show();

        ShowButton();
        AMonoSingleton<Player>.Instance.Hide();
    }

    /// <summary>
    /// With TutorialNumber 3, it activates the child "Tutorial3" of the scene object "Tutorial" and
    /// sets the number to 0. A missing root or child logs an error and keeps the number, so a later
    /// call can try again.
    /// </summary>
    private void CheckIsDoTutorial()
    {
        if (questManager.TutorialNumber != 0)
        {
            GameObject root = GameObject.Find("Tutorial");
            if (root != null)
            {
                string targetName = "Tutorial" + questManager.TutorialNumber;
                Transform target = root.transform.Find(targetName);
                if (target == null)
                {
                    Debug.LogError("No Tutorial" + questManager.TutorialNumber);
                    return;
                }
                NGUITools.SetActive(target.gameObject, true);
                questManager.TutorialNumber = 0;
            }
            else
            {
                Debug.LogError("No TutorialObj");
            }
        }
    }

    /// <summary>
    /// Starts a quest from its entry. Type 8 needs at least one of its ticket item, or dialogue
    /// 2006 names the item and stops. The selection is stored first, and too few action points open
    /// the refill dialog instead. Otherwise type 4 starts without a battle and every other type
    /// starts a quest battle, with _tmpItem kept for SetTreasureShow and ReLoad.
    /// </summary>
    private void ClickQuestItem(UIItem uiitem)
    {
        Audio.PlayOneShot(acQuest);
        QuestTable.Item item = (QuestTable.Item)uiitem.ItemValue;

        if (item.type == 8)
        {
            int count = ownItemCollection.Count(item.ticket);
            if (count <= 0)
            {
                UIDialogueWindow window = DialogueWindowTable.ShowDialogue(2006);
                window.transform.localPosition = new Vector3(0, 0, -50);
                ItemTable.Item oritem = DataTable<ItemTable, ItemTable.Item>.Instance.GetData(item.ticket);
                window.ReplaceSymbolOfMessageText(oritem.name);
                window.AddEventClick(UIDialogueWindow.EventUsage.Self, () =>
                {
                    window.Close();
                });
                return;
            }
        }

        questManager.SelectIndex = uiitem.ItemId;
        questManager.SelectQuest = item.id;
        int tempint;
        tempint = playerData.ActionPoint - item.apCost;

        if (tempint < 0)
        {
            VipExchangeDailog.ApNotEnough(delegate { 
                AMonoSingleton<PlayerBaseStatus>.Instance.RecoverAll();
                AMonoSingleton<PlayerBaseStatus>.Instance.Hide(); 
            });
        }
        else
        {
            _questType = QuestType.None;
            AMonoSingleton<Player>.Instance.Hide();
            _tmpItem = item;
            switch (item.type)
            {
                case (4):
                    questManager.TriggerQuest(item, QuestManager.EventTriggerType.NoBattle);
                    break;
                    
                default:
                    questManager.TriggerQuest(item, QuestManager.EventTriggerType.QuestBattle);
                    break;

            }
        }
    }

    /// <summary>
    /// Normal exit: it hides and clears the panel, resets QuestManager's selection and success
    /// flag, shows the player's remaining panel, calls HideBack on the countries panel if it is
    /// awake or else on the special map, then quits the singleton.
    /// </summary>
    private void ClosingPanel()
    {
        this.gameObject.SetActive(false);
        Reset();
        questManager.SelectIndex = 0;
        questManager.SelectQuest = 0;
        questManager.SuccessfulQFlag = false;
        AMonoSingleton<Player>.Instance.CurrentRemainPanel.Show();
        if (AMonoSingleton<PanelCountries>.IsAwake)
        {
            AMonoSingleton<PanelCountries>.Instance.HideBack(true);
        }
        else if (AMonoSingleton<PanelSpecialMap>.IsAwake)
        {
            AMonoSingleton<PanelSpecialMap>.Instance.HideBack(true);
        }
        AMonoSingleton<Player>.Instance.Show();

        AMonoSingleton<PanelQuest>.Quit();
    }

    /// <summary>
    /// Null checks are needed because Reset can run before _Init has created questList and
    /// questTimeList. It destroys every built entry, empties the countdowns, and resets
    /// QuestManager, including its finished treasure info.
    /// </summary>
    private void Reset()
    {
        if (rewardList != null)
        {
            rewardList.Clear();
        }
        if (rewardCount != null)
        {
            rewardCount.Clear();
        }
        if (questList != null)
        {
            questList.ForEach(obj =>
            {
                Destroy(obj);
            });
            questList.Clear();
        }
        if (questTimeList != null)
        {
            questTimeList.Clear();
        }
        if (questManager == null)
        {
            questManager = ASingleton<QuestManager>.Instance;
        }

        questManager.Reset();
        questManager.FinishTreasureInfo = null;
    }

    /// <summary>
    /// For each animated slot still missing its texture, it loads the icon of the matching drop
    /// item of _tmpItem. It expects _tmpItem and its fight and drop rows to exist, since none of
    /// them is checked for null.
    /// </summary>
    private void ReLoad()
    {
        for (int i = 0; i < 4; i++)
        {
            if (rewardTexture[i] != null && rewardTexture[i].mainTexture == null)
            {

                FightTable.Item battleItem;
                battleItem = DataTable<FightTable, FightTable.Item>.Instance.GetData(_tmpItem.battle1);
                DropTable.Item drop = DataTable<DropTable, DropTable.Item>.Instance.GetData(battleItem.dropId);
                int[] items = new[] { drop.item1Id, drop.item2Id, drop.item3Id, drop.item4Id };
                ItemTable.Item rewardItem = DataTable<ItemTable, ItemTable.Item>.Instance.GetData(items[i]);
                
                if (!rewardItem.smallFile.Equals("0"))
                {
                    rewardTexture[i].mainTexture = FileLoader.Load<Texture>("Textures/Icons/" + rewardItem.smallFile);
                }
            }
        }
    }

    /// <summary>
    /// Runs every frame: Loading only waits, and Running drives the animations, the delayed reward
    /// panel and the countdowns. For MainType, after one second the step sound plays and
    /// headwayAnim is placed on headwaySp; when it stops, the footprint is filled and either the
    /// completion tweens start or input is restored. For SubType, after one second each slot's
    /// animation is shown; when the first one stops, all are reset, the slots shown, and either the
    /// reward step is queued or input restored.
    /// </summary>
    protected override void OnKeepUpdate()
    {
        switch (mState)
        {
            case State.Loading:
                // 等待伺服器回應得到所有的 Quest 資料
                break;
            case State.Running:
                // Holds everything back while the warm-up play from _Init is still running; the
                // tween stays enabled until it finishes.
                if (missionAnimCtrl != null && missionAnimCtrl.enabled && firstRunAnim)
                {
                    return;
                }
                switch (_questType)
                {
                    case (QuestType.MainType):
                        if (watting && headwayAnim != null && headwaySp != null)
                        {
                            float targetTime = Time.fixedTime * 10;
                            if (targetTime - orginTime > 10)
                            {
                                Audio.PlayOneShot(acSectionClear);
                                headwayAnim.transform.parent = headwaySp.parent.transform;
                                headwayAnim.gameObject.SetActive(true);
                                headwayAnim.transform.localPosition = headwaySp.transform.localPosition;
                                watting = false;
                            }
                        }
                        // headwayAnim has finished once it is active but no longer playing, and it
                        // then goes back under the panel for later use.
                        if (headwayAnim != null && !headwayAnim.isPlaying && headwayAnim.gameObject.activeSelf)
                        {
                            headwayAnim.gameObject.SetActive(false);
                            headwayAnim.transform.parent = transform;
                            headwayAnim.Reset();
                            headwaySp.spriteName = "ui_basic_schedule_01";
                            headwaySp = null;
                            if (clearQuest)
                            {
                                CompleteShow();
                            }
                            else
                            {
                                _questType = QuestType.None;
                                BoxCollider[] go = GetComponentsInChildren<BoxCollider>();
                                foreach (BoxCollider t in go)
                                {
                                    t.enabled = true;
                                    UIButton[] uibtn = t.transform.GetComponentsInChildren<UIButton>();
                                    foreach (UIButton ubtn in uibtn)
                                    {
                                        ubtn.enabled = true;
                                        ubtn.isEnabled = true;
                                    }
                                }
                                ShowButton();
                                AMonoSingleton<Player>.Instance.Hide();
                            }
                        }
                        break;
                    case (QuestType.SubType):
                        if (watting)
                        {
                            float targetTime = Time.fixedTime * 10;
                            if (targetTime - orginTime > 10)
                            {
                                if (IsShow != null && IsShow.Count > 0)
                                {
                                    for (int i = 0; i < IsShow.Count; i++)
                                    {
                                        rewardTextureAnim[IsShow[i]].gameObject.SetActive(true);
                                    }
                                }
                                watting = false;
                                // With nothing to reveal, the sequence ends here and input is
                                // restored.
                                if (first == -1)
                                {
                                    _questType = QuestType.None;
                                    BoxCollider[] go = GetComponentsInChildren<BoxCollider>();
                                    foreach (BoxCollider t in go)
                                    {
                                        t.enabled = true;
                                        UIButton[] uibtn = t.transform.GetComponentsInChildren<UIButton>();
                                        foreach (UIButton ubtn in uibtn)
                                        {
                                            ubtn.enabled = true;
                                            ubtn.isEnabled = true;
                                        }
                                    }
                                    ShowButton();
                                    AMonoSingleton<Player>.Instance.Hide();
                                }
                            }
                        }
                        // Only the first revealed slot's animation is watched; the others are
                        // reset along with it.
                        if (first != -1 && rewardTextureAnim[first] != null && !rewardTextureAnim[first].isPlaying && rewardTextureAnim[first].gameObject.activeSelf)
                        {
                            if (IsShow != null && IsShow.Count > 0)
                            {
                                for (int i = 0; i < IsShow.Count; i++)
                                {
                                    rewardTextureAnim[IsShow[i]].gameObject.SetActive(false);
                                    rewardTextureAnim[IsShow[i]].transform.parent = transform;
                                    rewardTextureAnim[IsShow[i]].Reset();
                                    rewardTexture[IsShow[i]].alpha = 1;
                                    rewardTexture[IsShow[i]] = null;
                                }
                                IsShow.Clear();
                            }
                            first = -1;
                            if (clearQuest)
                            {
                                getReward = true;
                            }
                            else
                            {
                                _questType = QuestType.None;
                                BoxCollider[] go = GetComponentsInChildren<BoxCollider>();
                                foreach (BoxCollider t in go)
                                {
                                    t.enabled = true;
                                    UIButton[] uibtn = t.transform.GetComponentsInChildren<UIButton>();
                                    foreach (UIButton ubtn in uibtn)
                                    {
                                        ubtn.enabled = true;
                                        ubtn.isEnabled = true;
                                    }
                                }
                                ShowButton();
                                AMonoSingleton<Player>.Instance.Hide();
                            }
                        }
                        break;
                }
                if (getReward)
                {
                    float getTime = Time.fixedTime * 10;
                    // Measured from orginTime set in SetQSuccessfulAnim, not from when getReward
                    // was raised, so it fires on the next frame once two seconds have passed since
                    // the sequence began.
                    if (getTime - orginTime > 20)
                    {
                        //寶箱出現會給一個黑畫面在擋一下
                        AMonoSingleton<Player>.Instance.Hide();
                        DropInfo info = ASingleton<QuestManager>.Instance.FinishTreasureInfo;
                        if (info == null)
                        {
                            Debug.LogError("DropInfo is null : " + getRewardItem.dropId);
                        }
                        else
                        {
                            // The reward panel is loaded during a faded transition, and its close
                            // callback runs FinishedProcess to unlock and rebuild the list.
                            List<DropInfo> infoList = new List<DropTreasure.DropInfo>();
                            infoList.Add(info);
                            Messenger.Broadcast<System.EventArgs>("TransformHandler", new TransformParameter
                            {
                                showType = BetterWaitPanel.ShowType.AlphaBackground,
                                onBegin = () =>
                                {
                                    AMonoSingleton<PanelVReward>.Instance.PreLoad(infoList, this, () =>
                                    {
                                        FinishedProcess();
                                    });
                                }
                            });
                        }
                        // The reward flags are cleared whether or not drop info was found, so the
                        // step runs only once.
                        clearQuest = false;
                        getReward = false;
                        getRewardItem = null;
                        _questType = QuestType.None;
                    }
                }
                // 更新任務倒數時間
                if (questTimeList != null && questTimeList.Count > 0)
                {
                    // Only label texts change while enumerating, so the dictionary is not modified
                    // during the walk.
                    Dictionary<UILabel, long>.Enumerator enumerator = questTimeList.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        UILabel tempLabel = enumerator.Current.Key;
                        long tempTicks = enumerator.Current.Value;
                        long elaspedTicks = tempTicks - System.DateTime.Now.Ticks;
                        if (elaspedTicks > 0)
                        {
                            System.TimeSpan clock = new System.TimeSpan(elaspedTicks);
                            if (clock.Days == 0)
                            {
                                tempLabel.text = clock.Hours + " : " + clock.Minutes + " : " + clock.Seconds;
                            }
                            else
                            {
                                tempLabel.text = "尚有 " + clock.Days + " 天";
                            }
                        }
                        else
                        {
                            UpdateScreen = true;
                        }
                    }
                }
                // Inside FinishedProcess, Reflash empties questTimeList through Reset and builds
                // again only the quests that still pass their checks.
                if (UpdateScreen)
                {
                    UpdateScreen = false;
                    FinishedProcess();
                }
                break;
        }
    }

    #region IGamePanel Implement
    /// <summary>
    /// The interface members forward to the panel's own Init, the MonoBehaviour coroutine methods,
    /// gameObject and IsInitialized.
    /// </summary>
    void IGamePanel.Init()
    {
        Init();
    }

    Coroutine IGamePanel.StartCoroutine(IEnumerator routine)
    {
        return base.StartCoroutine(routine);
    }

    Coroutine IGamePanel.StartCoroutine(string methodName)
    {
        return base.StartCoroutine(methodName);
    }
    Coroutine IGamePanel.StartCoroutine(string methodName, object parameter)
    {
        return base.StartCoroutine(methodName, parameter);
    }
    GameObject IGamePanel.gameObject { get { return base.gameObject; } }
    bool IGamePanel.IsInitialized { get { return IsInitialized; } }
    #endregion //IGamePanel Implement
}
