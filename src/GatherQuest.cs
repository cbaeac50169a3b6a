/*
 * Keeps shared state for the quests in GatherQuestTable: which are open, which wait for a due
 * time, which await a reward, and four flags. SetGatherQuest, called per row or for the whole
 * table by InitGatherQuest, checks precondition and server show type. It then opens a quest at
 * once, on its weekday, or inside a computed window, and queues it when the window lies ahead.
 * CheckQuestTime later opens queued quests that are due. CheckRewardNeedToPush fills two reward
 * lists from the open set, CheckRewardNeedToShow recomputes the reward flags from them, and
 * ClearMission drops a quest. Ids of 1000 and above use the flags and list named 1.
 */
using System;
using System.Collections.Generic;
using CardDefense;
using Renmeto;
using Renmeto.UnityEngine;

/// <summary>
/// 有關於每日委託之內容，集中管理之
/// </summary>
public partial class GatherQuest : ASingleton<GatherQuest>
{
    /// <summary>
    /// 已經開啟且正在進行中的委託 Key則為ItemId  Value則為是哪個表格的ItemId
    /// Value為0則是系統Table之委託，為1則是Daily Table之委託
    /// </summary>
    private Dictionary<int, int> mShowingQuest = new Dictionary<int, int>();

    /// <summary>
    /// 需要領取獎勵之委託0
    /// </summary>
    private List<int> mRewardQuestList1 = new List<int>();

    /// <summary>
    /// 需要領取獎勵之委託1
    /// </summary>
    private List<int> mRewardQuestList2 = new List<int>();

    /// <summary>
    /// 等待被推送之委託 Key則為ItemId Value則為需要推送的時光機時間
    /// </summary>
    private Dictionary<int, long> mWaittingPushQuest = new Dictionary<int, long>();

    /// <summary>
    /// New-mission flags. The one named 1 is raised for ids of 1000 and above and the one named 2
    /// for lower ids. In this file they are only ever set to true.
    /// </summary>
    private bool _IsNewMission1;
    private bool _IsNewMission2;

    /// <summary>
    /// Reward flags with the same id split. CheckRewardNeedToPush raises them, and
    /// CheckRewardNeedToShow resets them to whether the matching list is non-empty.
    /// </summary>
    private bool _IsNewReward1;
    private bool _IsNewReward2;

    /// <summary>
    /// These are plain read/write wrappers, so setting one to false from outside is how a caller
    /// clears a flag.
    /// </summary>
    public bool IsNewMission1
    {
        get { return _IsNewMission1; }
        set { _IsNewMission1 = value; }
    }

    public bool IsNewMission2
    {
        get { return _IsNewMission2; }
        set { _IsNewMission2 = value; }
    }

    public bool IsNewReward1
    {
        get { return _IsNewReward1; }
        set { _IsNewReward1 = value; }
    }

    public bool IsNewReward2
    {
        get { return _IsNewReward2; }
        set { _IsNewReward2 = value; }
    }

    #region Get Collection

    /// <summary>
    /// Each read asks the factory again instead of caching, so every check sees whatever collection
    /// the factory currently holds.
    /// </summary>
    protected OwnItemCollection ownItemCollection
    {
        get { return DataCollectionFactory.Instance.GetDataCollection<OwnItemCollection>(); }
    }

    private PlayerData playerData
    {
        get { return DataCollectionFactory.CurrentPlayerData; }
    }

    GatherQuestCollection gatherQuestCollection
    {
        get { return DataCollectionFactory.Instance.GetDataCollection<GatherQuestCollection>(); }
    }

    #endregion

    #region Handle Every GatherQuest

    /// <summary>
    /// 初始化所有委託資料 只有剛開始遊戲時使用
    /// </summary>
    public void InitGatherQuest(bool isInit = false)
    {
        // Every table row is passed on, with null rows skipped. Despite the method's purpose,
        // isInit defaults to false, and only passing true keeps the new-mission flags from being
        // raised for quests opened here.
        foreach (KeyValuePair<int, GatherQuestTable.Item> pair in GatherQuestTable.Instance)
        {
            GatherQuestTable.Item item = pair.Value;
            if (item == null) continue;

            SetGatherQuest(item, isInit);
        }
    }

    /// <summary>
    /// 設定委託
    /// </summary>
    /// <param name="itemId">委託的ItemId</param>
    /// <param name="isInit">自己加上的 如果是初始化的話 就不要推送紅點和minus之類的</param>
    public void SetGatherQuest(int itemId, bool isInit = false)
    {
        // If the table gives no row for the id, the call does nothing.
        GatherQuestTable.Item item = GatherQuestTable.Instance.GetData(itemId);
        if (item != null)
        {
            SetGatherQuest(item, isInit);
        }
    }

    /// <summary>
    /// 設定委託
    /// </summary>
    /// <param name="item">委託的物件</param>
    /// <param name="isInit">自己加上的 如果是初始化的話 就不要推送紅點和minus之類的</param>
    public void SetGatherQuest(GatherQuestTable.Item item, bool isInit = false)
    {
        // A quest is skipped when its precondition fails or it is already open. Below, it is only
        // opened when the server does not report a show type of 0.
        if (!PanelGatherQuest.ConditionDetermine(item)) return;                     // 如果不滿足前置條件 返回
        // Besides skipping open quests, this check keeps the Dictionary.Add calls below from
        // throwing on a duplicate key.
        if (mShowingQuest.ContainsKey(item.id)) return;                             // 如果正在進行中 返回
        // A show type of 0 skips the whole type switch, so nothing is opened or queued and no flag
        // is raised.
        int questShowType = gatherQuestCollection.GetQuestShowType(item.id);        // 檢查委託是否已被伺服器紀錄為完成

        // 如果委託並未完成狀態 和尚未開啟過 則會推送提示
        bool isNeedToPush = false;

        if (questShowType != 0)
        {
            // Type values not listed in any case, such as 3, 33, 43 or 53, match nothing, and the
            // quest is left unopened.
            switch (item.type)
            {
                case 1:
                case 2:
                case 4:
                case 5:
                case 6:
                    // In this method an id below 1000 is stored with value 0 and any other id with
                    // 1. Either way the quest counts as newly opened.
                    if (item.id < 1000)
                    {
                        mShowingQuest.Add(item.id, 0);
                        isNeedToPush = true;
                    }
                    else
                    {
                        mShowingQuest.Add(item.id, 1);
                        isNeedToPush = true;
                    }
                    break;

                // 每日第一種委託
                case 31:
                case 32:
                case 34:
                case 35:
                case 36:
                    // The day of the week is mapped with Monday = 1 through Sunday = 7 and
                    // compared with carryOn. A weekly quest only opens on its listed day.
                    int currentDay = 0;
                    // Enum ToString returns the English member name whatever the current culture,
                    // so the string cases below always match and currentDay ends between 1 and 7.
                    // A carryOn of 0 or above 7 never matches.
                    string dayOfWeek = DateTime.Today.DayOfWeek.ToString();
                    switch (dayOfWeek)
                    {
                        case "Monday":
                            currentDay = 1;
                            break;
                        case "Tuesday":
                            currentDay = 2;
                            break;
                        case "Wednesday":
                            currentDay = 3;
                            break;
                        case "Thursday":
                            currentDay = 4;
                            break;
                        case "Friday":
                            currentDay = 5;
                            break;
                        case "Saturday":
                            currentDay = 6;
                            break;
                        case "Sunday":
                            currentDay = 7;
                            break;
                    }
                    // 禮拜標記與禮拜一、二、三、四、五...相比對 看是否今天可顯示此委託
                    if (item.carryOn == currentDay)
                    {
                        // The target is the coming midnight, so this check holds for any current
                        // time.
                        DateTime now = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0);
                        now = now.AddDays(1);
                        if ((now.Ticks - DateTime.Now.Ticks) > 0)
                        {
                            if (item.id < 1000)
                            {
                                mShowingQuest.Add(item.id, 0);
                                isNeedToPush = true;
                            }
                            else
                            {
                                mShowingQuest.Add(item.id, 1);
                                isNeedToPush = true;
                            }
                        }
                    }
                    break;
                // 每日第二種委託
                case 41:
                case 42:
                case 44:
                case 45:
                case 46:
                case 51:
                case 52:
                case 54:
                case 55:
                case 56:
                    // These start at 0 only because they are out arguments; the call below
                    // overwrites them. The quest opens when startTicks lies in [targetTicks,
                    // endTicks], inclusive at both ends. For example, with target 300 and end 800,
                    // a start of 500 opens it, 200 queues it due at 300, and 900 does nothing.
                    long startTicks = 0;
                    long targetTicks = 0;
                    long endTicks = 0;
                    bool isRepeateDaily = false;
                    // Types 51, 52 and 55 repeat daily when the time-machine window is computed.
                    if (item.type == 51 || item.type == 52 || item.type == 55)
                    {
                        isRepeateDaily = true;
                    }

                    bool hasCreateElapsedTicksForQuest = PanelGatherQuest.CreateElapsedTicksForQuest(item,
                                                                                                out startTicks,
                                                                                                out targetTicks,
                                                                                                out endTicks,
                                                                                                isRepeateDaily);
                    // If no window can be computed, the method returns at once, and the
                    // new-mission flag is skipped as well.
                    if (!hasCreateElapsedTicksForQuest) return;
                    // 目前時間在此時光機週期時間內
                    if (startTicks >= targetTicks && startTicks <= endTicks)
                    {
                        if (item.id < 1000)
                        {
                            mShowingQuest.Add(item.id, 0);
                            isNeedToPush = true;
                        }
                        else
                        {
                            mShowingQuest.Add(item.id, 1);
                            isNeedToPush = true;
                        }
                    }
                    // 目前時間在此時光機週期時間之前
                    else if (startTicks < targetTicks)
                    {
                        // 等待被推送
                        if (!mWaittingPushQuest.ContainsKey(item.id))
                        {
                            // A quest already in the queue keeps the due time it was first given.
                            mWaittingPushQuest.Add(item.id, targetTicks);
                        }
                    }
                    break;
            }
        }

        // isNeedToPush is only true after an Add into the open set, so a quest that was only
        // queued raises no flag until CheckQuestTime opens it.
        if (isNeedToPush)
        {
            // During initialization, quests are opened without raising new-mission flags.
            if (!isInit)
            {
                // Note the split: ids of 1000 and above raise the flag named 1, lower ids the flag
                // named 2.
                if (item.id >= 1000)
                {
                    _IsNewMission1 = true;
                }
                else
                {
                    _IsNewMission2 = true;
                }
            }
        }
    }

    /// <summary>
    /// Due keys are collected here and removed after the loop, because a Dictionary cannot be
    /// changed while it is being enumerated. The list is reused and cleared on every call.
    /// </summary>
    List<int> tmpRemoveList = new List<int>();

    /// <summary>
    /// 檢查確認準備被推送的委託時間已到
    /// </summary>
    /// <returns></returns>
    public bool CheckQuestTime()
    {
        // Returns true only if at least one queued quest became due and was opened during this
        // call. It returns false for an empty queue or when nothing is due yet.
        if (mWaittingPushQuest.Count > 0)
        {
            bool isPush = false;
            foreach (KeyValuePair<int, long> item in mWaittingPushQuest)
            {
                int key = item.Key;
                long value = item.Value;
                // The clock is read again for each entry, so entries are compared with slightly
                // different moments. Due means the current ticks are at or past the stored value,
                // for example due 100 and now 150.
                long now = DateTime.Now.Ticks;
                if (now >= value)
                {
                    if (key >= 1000)
                    {
                        // Add throws if the key is already open, so a queued quest must not also
                        // be opened by another path.
                        mShowingQuest.Add(key, 0);
                        _IsNewMission1 = true;
                    }
                    else
                    {
                        mShowingQuest.Add(key, 1);
                        _IsNewMission2 = true;
                    }
                    tmpRemoveList.Add(key);
                    isPush = true;
                }
            }
            // The ContainsKey guard lets a key appear in the list without a second Remove causing
            // trouble.
            foreach (int rKey in tmpRemoveList)
            {
                if (mWaittingPushQuest.ContainsKey(rKey))
                {
                    mWaittingPushQuest.Remove(rKey);
                }
            }
            tmpRemoveList.Clear();
            return isPush;
        }
        return false;
    }
    #endregion

    #region Mission ShowingQuest Handle

    /// <summary>
    /// 檢查兩個哪一個委託需要推送
    /// </summary>
    /// <param name="itemId">準備被推送委託的ItemID</param>
    public void CheckMissonNeedToPush(int itemId)
    {
        // This opens a quest directly, without the precondition, show-type, weekday or time-window
        // checks of SetGatherQuest, and always raises a flag. An id that is already open is left
        // as it is, and no flag is raised again.
        if (!mShowingQuest.ContainsKey(itemId))
        {
            if (itemId >= 1000)
            {
                mShowingQuest.Add(itemId, 0);
                _IsNewMission1 = true;
            }
            else
            {
                mShowingQuest.Add(itemId, 1);
                _IsNewMission2 = true;
            }
        }
    }
    
    /// <summary>
    /// 檢查兩個哪一個委託需要推送
    /// </summary>
    /// <param name="item">準備被推送的委託物件</param>
    public void CheckMissonNeedToPush(GatherQuestTable.Item item)
    {
        // Only the id of the item is used.
        CheckMissonNeedToPush(item.id);
    }

    #endregion

    #region Reward ShowingQuest handle

    /// <summary>
    /// 檢查是否有需要推送的委託獎勵
    /// </summary>
    public void CheckRewardNeedToPush()
    {
        // This only adds to the reward lists and raises flags. A quest that falls back below its
        // goal stays listed until ClearMission removes it. The open set is only read here, so
        // enumerating it is allowed.
        foreach (KeyValuePair<int, int> item in mShowingQuest)
        {
            // Every open id is expected to be in the table. A missing row would make qtable null.
            GatherQuestTable.Item qtable = GatherQuestTable.Instance.GetData(item.Key);
            int commandType = qtable.type;
            // Modulo 10 groups related types: 1, 31, 41 and 51 count completions; 2, 32 and so on
            // count owned items; 6, 36 and so on compare rank against targetQuest.
            if (commandType == 1 || commandType % 10 == 1 ||
                commandType == 5 || commandType % 10 == 5)
            {
                // For the completion group, the server's flag count is compared with repeatTime.
                // With repeatTime 3, counts of 3 or more make the quest reward-ready.
                int repeatCount = gatherQuestCollection.GetQuestFlagCount(qtable.id);
                // 表示有重複完成的委託  需要領取
                if (repeatCount >= qtable.repeatTime)
                {
                    if (qtable.id >= 1000)
                    {
                        _IsNewReward1 = true;
                        // The Contains check keeps repeated scans from adding the same id twice.
                        // The flag is still raised on every scan that finds the quest ready.
                        if (!mRewardQuestList1.Contains(qtable.id))
                        {
                            mRewardQuestList1.Add(qtable.id);
                        }
                    }
                    else
                    {
                        _IsNewReward2 = true;
                        if (!mRewardQuestList2.Contains(qtable.id))
                        {
                            mRewardQuestList2.Add(qtable.id);
                        }
                    }
                }
            }
            else if (commandType == 2 || commandType % 10 == 2)
            {
                // 確認道具數量
                int repeatCount = ownItemCollection.Count(qtable.targetQuest);
                // 表示有重複完成的委託  需要領取
                if (repeatCount >= qtable.repeatTime)
                {
                    // For the item group, targetQuest names the item to count and repeatTime is
                    // the amount required. With repeatTime 10 and 12 owned, the quest is listed.
                    if (qtable.id >= 1000)
                    {
                        _IsNewReward1 = true;
                        if (!mRewardQuestList1.Contains(qtable.id))
                        {
                            mRewardQuestList1.Add(qtable.id);
                        }
                    }
                    else
                    {
                        _IsNewReward2 = true;
                        if (!mRewardQuestList2.Contains(qtable.id))
                        {
                            mRewardQuestList2.Add(qtable.id);
                        }
                    }
                }
            }
            else if (commandType == 6 || commandType % 10 == 6)
            {
                // For the rank group, targetQuest is the required rank and repeatTime is not used.
                // With rank 15 and targetQuest 10, the quest is listed.
                int repeatCount = playerData.CurrentRank;
                // 表示有重複完成的委託  需要領取
                if (repeatCount >= qtable.targetQuest)
                {
                    if (qtable.id >= 1000)
                    {
                        _IsNewReward1 = true;
                        if (!mRewardQuestList1.Contains(qtable.id))
                        {
                            mRewardQuestList1.Add(qtable.id);
                        }
                    }
                    else
                    {
                        _IsNewReward2 = true;
                        if (!mRewardQuestList2.Contains(qtable.id))
                        {
                            mRewardQuestList2.Add(qtable.id);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// 檢查是否有需要推送的委託獎勵
    /// </summary>
    public void CheckRewardNeedToShow()
    {
        // Each flag ends up exactly equal to whether its list has entries. This overrides any
        // value set through the properties, and it is the only place in this file that lowers the
        // reward flags after ClearMission empties a list.
        if (mRewardQuestList1.Count == 0)
        {
            _IsNewReward1 = false;
        }
        else
        {
            _IsNewReward1 = true;
        }

        if (mRewardQuestList2.Count == 0)
        {
            _IsNewReward2 = false;
        }
        else
        {
            _IsNewReward2 = true;
        }
    }

    #endregion

    /// <summary>
    /// 安全清除委託，如果他已經存在的話
    /// </summary>
    /// <param name="itemId"></param>
    public void ClearMission(int itemId)
    {
        // Ids that are absent are simply skipped. The waiting queue and the four flags are not
        // touched, so a still-queued id can be opened again by CheckQuestTime, and the flags stay
        // as they are until they are recomputed or set.
        if (mShowingQuest.ContainsKey(itemId))
        {
            mShowingQuest.Remove(itemId);
        }
        if (mRewardQuestList1.Contains(itemId))
        {
            mRewardQuestList1.Remove(itemId);
        }
        if (mRewardQuestList2.Contains(itemId))
        {
            mRewardQuestList2.Remove(itemId);
        }
    }

    /// <summary>
    /// 安全清除委託，如果他已經存在的話
    /// </summary>
    /// <param name="item"></param>
    public void ClearMission(GatherQuestTable.Item item)
    {
        // Only the id of the item is used.
        ClearMission(item.id);
    }
}
