/*
 * Builds and refreshes a scrolling list of gather quests from GatherQuestTable, splitting the
 * table by id into two lists chosen by the static IsEveryDayQuest flag. OnRequest preloads icon
 * textures, then RealInit fetches the item and quest collections and calls _Init, which prepares
 * the panel and calls Run. Run clears the rows and recreates one row for each quest that passes
 * the id, trigger-condition, show-type and time-window checks. Each row's buttons show a memo,
 * claim a reward or travel to a village. Rows with a deadline register their time label in
 * questTimeList, so OnKeepUpdate can count down and rebuild the list when one expires.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Renmeto;
using Renmeto.UnityEngine;
using CardDefense;

using GatherMission = CardDefense.GatherQuestTable;

[Prefab("Game/Quest/PanelGatherQuest")]
public class PanelGatherQuest : BaseGamePanel<PanelGatherQuest>, IGamePanel
{
    /// <summary>
    /// Read by _Init and CheckIsEveryDayQuest, so it must be set before the panel initialises. When
    /// true, the panel lists quests with id below 1000 under the reward title; when false, it lists
    /// ids of 1000 and above.
    /// </summary>
    public static bool IsEveryDayQuest = false;
    
    /// <summary>
    /// Holds the in-scene row template found under the scroll view. _Init destroys its GameObject
    /// at once, because CreateQuestItem instantiates rows from the Resources prefab instead.
    /// </summary>
    UISprite itemA;
    UIScrollView scrollView;
    List<GameObject> questList;
    /// <summary>
    /// Maps each countdown label to the tick value its quest ends at. OnKeepUpdate redraws these
    /// labels, and Reset clears the map together with questList.
    /// </summary>
    Dictionary<UILabel,long> questTimeList;
    /// <summary>
    /// Set by OnKeepUpdate when a countdown reaches zero, so the rebuild runs after the dictionary
    /// enumeration has finished rather than inside it.
    /// </summary>
    bool UpdateScreen = false;
    OwnItemCollection ownItemCollection;
    GatherQuestCollection gatherQuestCollection;

    protected override IEnumerator OnRequest()
    {
        // Icon requests are issued before the base request, so the textures can be in the cache by
        // the time CreateQuestItem loads them from the same paths.
        PreLoad();
        return base.OnRequest();
    }
    protected override void RealInit()
    {
        // Both collections must be assigned before _Init, because _Init calls Run and Run reads
        // gatherQuestCollection for each quest.
        ownItemCollection = GetCollection<OwnItemCollection>();
        gatherQuestCollection = GetCollection<GatherQuestCollection>();
        _Init();
    }

    public void PreLoad()
    {
        // Walks every quest row and requests each distinct quest icon and reward small icon once.
        // searchList removes duplicates across both kinds, so a file name used as both is
        // requested only the first time. Blank names are skipped.
        var enumerator = DataTable<GatherQuestTable, GatherQuestTable.Item>.Instance.GetEnumerator();

        List<string> searchList = new List<string>();
        while (enumerator.MoveNext())
        {
            if (!Utils.IsBlank(enumerator.Current.Value.icon))
            {
                if (!searchList.Contains(enumerator.Current.Value.icon))
                {
                    FileLoader.CheckAndRequest("Textures/Icons/" + enumerator.Current.Value.icon, LoadType.FromCache);
                    searchList.Add(enumerator.Current.Value.icon);
                }
            }
            var itemValue = DataTable<ItemTable, ItemTable.Item>.Instance.GetData(enumerator.Current.Value.finishReward);
            if (itemValue != null)
            {
                if (!Utils.IsBlank(itemValue.smallFile) && !searchList.Contains(itemValue.smallFile))
                {
                    // Items with subType 52 still have their file name recorded in searchList but
                    // get no request, so later quests sharing that name are not requested either.
                    if (itemValue.subType != 52)
                    {
                        FileLoader.CheckAndRequest("Textures/Icons/" + itemValue.smallFile, LoadType.FromCache);
                    }
                    searchList.Add(itemValue.smallFile);

                }
            }
        }
    }

    public void _Init()
    {
        // The title text and the matching new-mission flag both depend on IsEveryDayQuest;
        // clearing the flag marks that list as seen.
        UILabel tempLabel = this.transform.Find("title").GetComponent<UILabel>();

        if (IsEveryDayQuest)
        {
            // 任務獎勵
            tempLabel.text = "獎勵";
            GatherQuest.Instance.IsNewMission2 = false;
        }
        else 
        {
            // 冒險任務
            tempLabel.text = "冒險任務";
            GatherQuest.Instance.IsNewMission1 = false;
        }

        // The template may be absent; it is destroyed only when found.
        Transform temp = this.transform.Find("Scroll View/gatherItem");

        if (temp != null)
        {
            itemA = temp.GetComponent<UISprite>();
            UnityEngine.Object.Destroy(itemA.gameObject);
        }
        
        // If the child exists without a UIScrollView, the field stays null and Run adds the
        // component.
        scrollView = transform.Find("Scroll View").GetComponent<UIScrollView>();

        // Fresh collections replace any left from an earlier init before Run fills them.
        questList = new List<GameObject>();
        questTimeList = new Dictionary<UILabel, long>();

        ResetTransform();

        // Reparents the panel under PanelWorld before the first Run builds rows.
        transform.parent = AMonoSingleton<PanelWorld>.Instance.transform;
        Run();
    }

    /// <summary>
    /// Returns whether a quest belongs to the current list. With IsEveryDayQuest false only ids of
    /// 1000 or more pass; with it true only ids below 1000 pass. For example, id 1005 is shown only
    /// when the flag is false.
    /// </summary>
    protected bool CheckIsEveryDayQuest(GatherMission.Item item)
    {
        if (!IsEveryDayQuest)
        {
            if (item.id >= 1000)
                return true;
            return false;
        }
        else
        {
            if (item.id < 1000)
                return true;
            return false;
        }
    }

    public void Run()
    {
        // Reset destroys the previous rows and clears the countdown map first, so rows are never
        // duplicated and the layout index restarts at zero.
        Reset();

        // Fallback for a null field: adds a UIScrollView to the Scroll View child when the child
        // exists.
        if (scrollView == null)
        {
            Transform tempTransform = transform.Find("Scroll View");
            if (tempTransform != null)
            {
                scrollView = tempTransform.gameObject.AddMissingComponent<UIScrollView>();
            }
        }

        if (scrollView != null)
        {
            // Springs the scroll panel to y -55 with x rounded to a whole unit, at strength 13, so
            // each rebuild starts from the same scroll offset.
            Vector3 pos = scrollView.transform.localPosition;
            pos.x = Mathf.Round(pos.x);
            pos.y = -55;
            SpringPanel.Begin(scrollView.panel.gameObject, pos, 13f);
            scrollView.RestrictWithinBounds(false, false, true);            
        }

        // 確認資料
        var enumerator = DataTable<GatherMission, GatherMission.Item>.Instance.GetEnumerator();

        // Counts only the rows actually created. CreateQuestItem uses it as the row index for
        // vertical layout and item id, so skipped quests leave no gaps.
        int i = 0;

        while (enumerator.MoveNext())
        {
            var item = enumerator.Current.Value;

            if (item == null) continue;

            if (!CheckIsEveryDayQuest(item))
            {
                continue;
            }

            {
                // 條件是否達成
                if (!ConditionDetermine(item))
                {
                    continue;
                }

                // A show type of 0 hides the quest. GetReward sets it to 0 after a claim, and
                // CompleteAction can set another quest's value to 1.
                int questShowType = gatherQuestCollection.GetQuestShowType(item.id);
                if (questShowType == 0)
                {
                    continue;
                }

                // 是否顯示事項
                UIButton gettingButton = null;
                // Type 3 rows are never created here, and types 1, 2, 4, 5 and 6 always get a row.
                // The two-digit types are further gated by time, and any other type value is
                // skipped.
                switch (item.type)
                {
                    case 3:
                        break;
                    case 1:
                        CreateQuestItem(item, item.type, i, out gettingButton);
                        i++;
                        break;
                    case 2:
                        CreateQuestItem(item, item.type, i, out gettingButton);
                        i++;
                        break;
                    //尋找道具
                    case 4:
                        CreateQuestItem(item, item.type, i, out gettingButton);
                        i++;
                        break;
                    case 5:
                        CreateQuestItem(item, item.type, i, out gettingButton);
                        i++;
                        break;
                    case 6:
                        CreateQuestItem(item, item.type, i, out gettingButton);
                        i++;
                        break;
                    // These types show only on the weekday given by carryOn, numbered Monday 1 to
                    // Sunday 7, and count down to the next midnight. DayOfWeek.ToString gives the
                    // enum name, so the string cases match regardless of culture.
                    case 31:
                    case 32:
                    case 34:
                    case 35:
                    case 36:
                        Debug.Log(DateTime.Today.TimeOfDay.ToString());
                        int dayOfWeekI = 0;
                        switch(DateTime.Today.DayOfWeek.ToString())
                        {
                            case "Monday":
                                dayOfWeekI = 1;
                                break;
                            case "Tuesday":
                                dayOfWeekI = 2;
                                break;
                            case "Wednesday":
                                dayOfWeekI = 3;
                                break;
                            case "Thursday":
                                dayOfWeekI = 4;
                                break;
                            case "Friday":
                                dayOfWeekI = 5;
                                break;
                            case "Saturday":
                                dayOfWeekI = 6;
                                break;
                            case "Sunday":
                                dayOfWeekI = 7;
                                break;
                        }
                        // Example: on a Wednesday dayOfWeekI is 3, so only quests with carryOn 3
                        // pass, and the deadline passed to CreateQuestItem is tomorrow at 00:00.
                        if (item.carryOn == dayOfWeekI)
                        {
                            DateTime endOfTheDay = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0);
                            endOfTheDay = endOfTheDay.AddDays(1);
                            long endElapsedTicks = endOfTheDay.Ticks - DateTime.Now.Ticks;
                            if (endElapsedTicks > 0)
                            {
                                CreateQuestItem(item, item.type, i, out gettingButton, endOfTheDay.Ticks);
                                i++;
                            }
                        }
                        break;
                    // These types show only inside a time window built by
                    // CreateElapsedTicksForQuest. Types 51, 52 and 55 also use a startDay to
                    // endDay date range; the others repeat the window every day.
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
                        long elapsedTicks = 0;
                        long elapsedTicks2 = 0;
                        long elapsedTicks3 = 0;
                        bool isLimitDays = false;
                        if (item.type == 51 || item.type == 52 || item.type == 55)
                        {
                            isLimitDays = true;
                        }
                        // A false result means the date range is missing or "0", and the quest is
                        // skipped.
                        if (!CreateElapsedTicksForQuest(item, out elapsedTicks, out elapsedTicks2, out elapsedTicks3, isLimitDays))
                        {
                            break;
                        }
                        // The row is shown when now lies between start and end inclusive, and the
                        // end tick becomes its countdown deadline. For example, a 9:00 to 18:00
                        // window is skipped at 20:00.
                        if (elapsedTicks >= elapsedTicks2 && elapsedTicks <= elapsedTicks3)
                        {
                            CreateQuestItem(item, item.type, i, out gettingButton, elapsedTicks3);
                            i++;
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Outputs now, the window start and the window end as ticks. Times are "H:M" strings and days
    /// are "M/D" strings, both parsed with Convert.ToInt32, so a value without the separator or
    /// with non-digits throws instead of returning false. Only the date checks under isLimitDays
    /// return false, and they set both bounds to 0.
    /// </summary>
    public static bool CreateElapsedTicksForQuest(GatherMission.Item item, out long elapsedTicks, out long elapsedTicks2, out long elapsedTicks3, bool isLimitDays = false)
    {
        elapsedTicks = DateTime.Now.Ticks;

        if (isLimitDays)
        {
            if (item.startDay == null || item.endDay == null)
            {
                Debug.LogError(item.name + " : startTime or endTime or startDay or endDay is 0.");
                elapsedTicks2 = elapsedTicks3 = 0;
                return false;
            }
        }
       
        if (isLimitDays)
        {
            if (item.startDay.Equals("0") || item.endDay.Equals("0"))
            {
                Debug.LogError(item.name + " : startTime or endTime is 0.");
                elapsedTicks2 = elapsedTicks3 = 0;
                return false;
            }
        }

        // 時間
        string _startTime = item.startTime;
        string _endTime = item.endTime; 

        bool isMidnight = false;

        // Missing times mean the whole day. Without limit days the window runs from today 00:00 to
        // tomorrow 00:00. With limit days it runs from startDay 00:00 to the day after endDay
        // 00:00, so endDay itself is included.
        if (_startTime == null || _endTime == null || _startTime.Equals("0") || _endTime.Equals("0"))
        {
            _startTime = "0:0";
            _endTime = "0:0";
            isMidnight = true;
        }
        
        // Example: startTime "9:30" splits into hour 9 and minute 30.
        string[] _startTimeArray = _startTime.Split(':');
        string[] _endTimeArray = _endTime.Split(':');
        int _start_hour = Convert.ToInt32(_startTimeArray[0]);
        int _start_min = Convert.ToInt32(_startTimeArray[1]);
        int _end_hour = Convert.ToInt32(_endTimeArray[0]);
        int _end_min = Convert.ToInt32(_endTimeArray[1]);

        DateTime _temp_start;
        DateTime _temp_end;

        if (isLimitDays)
        {       
            string _startDay = item.startDay;
            string _endDay = item.endDay;
            string[] _startDayArray = _startDay.Split('/');
            string[] _endDayArray = _endDay.Split('/');
            int _start_month = Convert.ToInt32(_startDayArray[0]);
            int _start_day = Convert.ToInt32(_startDayArray[1]);
            int _end_month = Convert.ToInt32(_endDayArray[0]);
            int _end_day = Convert.ToInt32(_endDayArray[1]);

            // Dates use the current year, and a month or day out of range makes the DateTime
            // constructor throw. Example: startDay "3/1" and endDay "3/7" with no times give 1
            // March 00:00 to 8 March 00:00.
            _temp_start = new DateTime(DateTime.Now.Year, _start_month, _start_day, _start_hour, _start_min, 0);
            _temp_end = new DateTime(DateTime.Now.Year, _end_month, _end_day, _end_hour, _end_min, 0);
            if (isMidnight)
                _temp_end = _temp_end.AddDays(1);
        }
        else
        {
            // Without limit days the window is today's, so "9:0" to "18:30" gives today 09:00 to
            // 18:30. The midnight case takes tomorrow's date from AddDays, so month and year
            // rollovers are handled.
            _temp_start = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, _start_hour, _start_min, 0);
            if (isMidnight)
            {
                DateTime tomorrow = DateTime.Now.AddDays(1);
                _temp_end = new DateTime(tomorrow.Year, tomorrow.Month, tomorrow.Day, _end_hour, _end_min, 0);
            }
            else
            {
                _temp_end = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, _end_hour, _end_min, 0);
            }
        }

        elapsedTicks2 = _temp_start.Ticks;
        elapsedTicks3 = _temp_end.Ticks;

        return true;
    }

    /// <summary>
    /// Instantiates one row from the Resources prefab under the scroll view and fills its icons,
    /// labels and buttons from the quest. The type is first replaced by 3 when the quest's goal is
    /// met, and every later branch and the click handler use that replaced value. Types compare by
    /// value and by last digit, so 41 behaves as 1 and 56 as 6. An EndElapsedTicks of -1 means the
    /// row has no countdown.
    /// </summary>
    GameObject CreateQuestItem(GatherMission.Item item, int type, int number, out UIButton bt, long EndElapsedTicks = -1)
    {
        // 如果任務條件達成，事項轉為完成的
        if (type == 1 || type % 10 == 1
            || type == 5 || type % 10 == 5)
        {
            // Families 1 and 5 complete when the stored flag count reaches repeatTime, for example
            // count 3 with repeatTime 3.
            int count = gatherQuestCollection.GetQuestFlagCount(item.id);
            if (count >= item.repeatTime)
            {
                type = 3;
            }
        }
        else if (type == 2 || type % 10 == 2)
        {
            // Family 2 compares how many of item targetQuest the player owns against repeatTime.
            int count = ownItemCollection.Count(item.targetQuest);
            if (count >= item.repeatTime)
            {
                type = 3;
            }
        }
        //完成等級
        else if (type == 6 || type % 10 == 6)
        {
            // Family 6 treats targetQuest as a required rank.
            int lv = playerData.CurrentRank;
            if (lv >= item.targetQuest)
            {
                type = 3;
            }
        }

        GameObject obj = null;

        obj = Resources.Load<GameObject>("Game/Quest/gatherItem");
        GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(obj);

        gameObject.transform.parent = scrollView.transform;
        // Rows are stacked 164 units apart starting at y 106: row 0 sits at 106, row 1 at -58 and
        // row 2 at -222.
        gameObject.transform.localPosition = new Vector3(0,(float)(106 + number * -164) );
        gameObject.transform.localScale = new Vector3(1, 1, 1);

        bt = gameObject.GetComponentInChildren<UIButton>();

        PlayTween.AlphaFadeOut(bt.gameObject,null);

        UIItem uiitem = bt.gameObject.AddComponent<UIItem>();
        // ItemId is the 1-based row order.
        uiitem.ItemId = number + 1;
        uiitem.ItemValue = item;
        uiitem.ClearActions();
        // The handler captures the possibly replaced type. Unfinished families 1, 2, 5 and 6 show
        // the memo, completed rows claim the reward, and family 4 rows do nothing on this button.
        uiitem.AddAction(UIItem.Trigger.OnClick, (func) =>
        {
            if (type == 1 || type % 10 == 1
                || type == 2 || type % 10 == 2
                || type == 5 || type % 10 == 5
                || type == 6 || type % 10 == 6)
            {
                ShowMemo(uiitem);
            }
            else if (type == 3)
            {
                GetReward(uiitem);
            }
        });

        questList.Add(gameObject);

        UITexture[] objTexture = gameObject.GetComponentsInChildren<UITexture>();

        foreach (UITexture iconTexture in objTexture)
        {
            // An icon of "0", or a load that returns null, leaves the prefab texture in place.
            // item.icon must not be null here, since Equals is called on it.
            if (iconTexture.name.Equals("Icon") && !item.icon.Equals("0"))
            {
                Texture temp = FileLoader.Load<Texture>("Textures/Icons/" + item.icon);
                if (temp != null)
                {
                    iconTexture.mainTexture = temp;
                }
            }

            // Family 4 rows hide the reward icon; other rows show the small icon of the
            // finishReward item.
            if (iconTexture.name.Equals("RewardIcon"))
            {
                if (type != 4 && type % 10 != 4)
                {
                    ItemTable.Item itemID = DataTable<ItemTable, ItemTable.Item>.Instance.GetData(item.finishReward);
                    if (itemID != null && !itemID.smallFile.Equals("0"))
                    {
                        Texture temp = FileLoader.Load<Texture>("Textures/Icons/" + itemID.smallFile);
                        if (temp != null)
                        {
                            iconTexture.mainTexture = temp;
                        }
                    }
                }
                else
                {
                    iconTexture.gameObject.SetActive(false);
                }
            }
        }

        // The Time child is shown only for rows with a countdown.
        if (EndElapsedTicks != -1)
        {
            gameObject.transform.Find("Time").gameObject.SetActive(true);
        }

        UILabel[] objLabel = gameObject.GetComponentsInChildren<UILabel>();
        foreach (UILabel labelName in objLabel)
        {
            // 名稱
            if (labelName.name.Equals("title"))
            {
                labelName.text = item.name;
            }

            // 描述
            if (labelName.name.Equals("Description"))
            {
                labelName.text = item.descript;
            }

            // 進度條
            if (labelName.name.Equals("Count"))
            {
                if (type == 1 || type % 10 == 1
                    || type == 5 || type % 10 == 5)
                {
                    int count = gatherQuestCollection.GetQuestFlagCount(item.id);
                    labelName.text = count.ToString() + " / " + item.repeatTime.ToString();
                }
                else if (type == 2 || type % 10 == 2)
                {
                    int count = ownItemCollection.Count(item.targetQuest);
                    // A count of -1 is shown as 0.
                    if (count == -1)
                    {
                        count = 0;
                    }
                    labelName.text = count.ToString() + " / " + item.repeatTime.ToString();
                }
                else if (type == 3)
                {
                    // Completed rows hide the progress label and show the GetReward sprite when it
                    // exists.
                    labelName.gameObject.SetActive(false);

                    Transform getRewardTransForm = gameObject.transform.Find("GetReward");
                    if (getRewardTransForm != null)
                    {
                        UISprite getRewardSprite = getRewardTransForm.GetComponent<UISprite>();
                        if (getRewardSprite != null)
                        {
                            getRewardSprite.gameObject.SetActive(true);
                        }  
                    }
                }
                else if (type == 4 || type % 10 == 4)
                {
                    labelName.gameObject.SetActive(false);
                }
                else if (type == 6 || type % 10 == 6)
                {
                    int lv = playerData.CurrentRank;
                    labelName.text = lv.ToString() + " / " + item.targetQuest.ToString();
                }
            }

            if (labelName.name.Equals("RewardCount"))
            {
                if (type == 4 || type % 10 == 4)
                {
                    labelName.gameObject.SetActive(false);
                }
                else
                {
                    labelName.text = "* " + item.rewardCount.ToString(); 
                }
            }

            if (labelName.name.Equals("LV"))
            {
                if (type == 1 || type % 10 == 1)
                {
                    QuestTable.Item questData = DataTable<QuestTable, QuestTable.Item>.Instance.GetData(item.targetQuest);
                    if (questData != null)
                    {
                        labelName.text = "Lv. " + questData.level;
                    }
                    labelName.gameObject.SetActive(true);
                }
                else
                {
                    // default
                    labelName.gameObject.SetActive(false);
                }
            }
            if (labelName.name.Equals("Reward"))
            {
                if (type == 4 || type % 10 == 4)
                {
                    labelName.gameObject.SetActive(false);
                }
            }

            // Formats the remaining time once here, and OnKeepUpdate keeps it current through
            // questTimeList. Under a day it shows hours, minutes and seconds unpadded, for example
            // 2 : 5 : 9; a day or more shows only the day count.
            if (EndElapsedTicks != -1 && labelName.name.Equals("Time"))
            {
                long endTicks = EndElapsedTicks - DateTime.Now.Ticks;
                TimeSpan time = new TimeSpan(endTicks);
                if (time.Days == 0)
                {
                    labelName.text = time.Hours + " : " + time.Minutes + " : " + time.Seconds;
                }
                else
                {
                    labelName.text = "尚有 " + time.Days + " 天";
                }
                questTimeList.Add(labelName, EndElapsedTicks);
            }
        }

        // Family 4 rows swap in a different box sprite and route the GoingButton to GoToVillage.
        // The loop disables every GoingButton, and then the one found by name is reactivated.
        if (type == 4 || type % 10 == 4)
        {
            UIButton[] objBt = gameObject.GetComponentsInChildren<UIButton>();

            foreach (UIButton button in objBt)
            {
                if (button.name.Equals("GoingButton"))
                {
                    button.gameObject.SetActive(false);
                }
            }

            UISprite itemGameObject = gameObject.GetComponent<UISprite>();
            itemGameObject.spriteName = "ui_activity_task_box_02";

            UIButton allButton = gameObject.transform.Find("Button").GetComponent<UIButton>();
            allButton.normalSprite = "ui_activity_task_box_02";

            UIButton gotoButton = gameObject.transform.Find("GoingButton").GetComponent<UIButton>();
            gotoButton.gameObject.SetActive(true);
            UIItem goItem = gotoButton.gameObject.AddComponent<UIItem>();
            goItem.ItemId = number + 1;
            goItem.ItemValue = item;
            goItem.ClearActions();
            goItem.AddAction(UIItem.Trigger.OnClick, (func) =>
            {
                GoToVillage(uiitem);
            });

        }
        else if (type == 1 || type % 10 == 1
                || ((type == 5 || type % 10 == 5) && item.questLocation != 0)
                || ((type == 6 || type % 10 == 6) && item.questLocation != 0))
        {
            UIButton gotoButton = gameObject.transform.Find("GoingButton").GetComponent<UIButton>();
            gotoButton.gameObject.SetActive(true);
            UIItem goItem = gotoButton.gameObject.AddComponent<UIItem>();
            goItem.ItemId = number + 1;
            goItem.ItemValue = item;
            goItem.ClearActions();
            goItem.AddAction(UIItem.Trigger.OnClick, (func) =>
            {
                GoToVillage(uiitem);
            });
        }

        return gameObject;
    }

    /// <summary>
    /// A quest with no first trigger type or value is always shown. Otherwise the two triggers are
    /// OR-ed: the first match returns true, a zero type is skipped, and type 6 or any unknown type
    /// never matches. Example: triggerType1 3 with value 10 passes once rank reaches 10, even if
    /// trigger 2 fails.
    /// </summary>
    public static bool ConditionDetermine(GatherMission.Item item)
    {
        if (item.triggerType1 == 0 || item.triggerValue1 == 0)
        {
            return true;
        }

        int[] typeArray = {item.triggerType1, item.triggerType2};
        int[] valueArray = {item.triggerValue1, item.triggerValue2};
        int typeIdx = -1;
        foreach (int type in typeArray)
        {
            typeIdx++;
            if (type == 0)
            {
                continue;
            }
            switch (type)
            {
                //職業符合
                case 2:
                    // Guild must equal the value exactly, while rank only has to reach it.
                    int job = playerData.Guild;
                    if (job == valueArray[typeIdx])
                    {
                        return true;
                    }
                    break;
                //等級達成
                case 3:
                    int lv = playerData.CurrentRank;
                    if (lv >= valueArray[typeIdx])
                    {
                        return true;
                    }
                    break;
                //道具持有
                case 4:
                    // Looked up through the factory because this method is static and cannot use
                    // the instance field.
                    OwnItemCollection ownitemCollection = AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<OwnItemCollection>();
                    int count = ownitemCollection.Count(valueArray[typeIdx]);
                    if (count > 0)
                    {
                        return true;
                    }
                    break;
                case 5:
                    //Vip等級
                    VipCollection vipCollection = GetCollection<VipCollection>();
                    int vipLevel = vipCollection.GetVipLevel();
                    if(vipLevel == valueArray[typeIdx])
                    {
                        return true;
                    }
                    break;
                case 6:
                    break;
            }
        }
        return false;
    }

    /// <summary>
    /// Applies the quest's completion effects after a claim. Type 1 sets the show type of the quest
    /// whose id is the value to 1, which lets Run list that quest. Always returns true, including
    /// when the first entry is unset.
    /// </summary>
    bool CompleteAction(GatherMission.Item item)
    {
        if (item.completeType1 == 0 || item.completeValue1 == 0)
        {
            return true;
        }

        int[] typeArray = { item.completeType1, item.completeType2 };
        int[] valueArray = { item.completeValue1, item.completeValue2 };
        int typeIdx = -1;
        foreach (int type in typeArray)
        {
            typeIdx++;
            if (type == 0)
            {
                continue;
            }
            switch (type)
            {   
                case 1:
                    gatherQuestCollection.SetQuestShowType( valueArray[typeIdx] , 1 );
                    break;
            }
        }
        return true;
    }

    void GoToVillage(UIItem uiitem)
    {
        int villageID = 0;
        VillageTable.Item villageData = null;
        bool citySwitch = false;

        // The memo and go buttons store the quest in ItemValue, so the cast holds for rows built
        // by CreateQuestItem.
        GatherMission.Item item = (GatherMission.Item)uiitem.ItemValue;
        CityCollection cityCollection = AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<CityCollection>();

        // 如果有另外手動設定地點
        if (item.questLocation != 0)
        {
            villageID = item.questLocation;
            villageData = DataTable<VillageTable, VillageTable.Item>.Instance.GetData(villageID);
            citySwitch = cityCollection.GetCitySwitch(villageID);
        }
        else // 去打該題目
        {
            // Without questLocation, the destination is the target quest's map location.
            // targetQuest must exist in QuestTable, because quest is dereferenced without a check.
            QuestTable.Item quest = DataTable<QuestTable, QuestTable.Item>.Instance.GetData(item.targetQuest);
            villageID = quest.mapLocation;
            villageData = DataTable<VillageTable, VillageTable.Item>.Instance.GetData(villageID);
            citySwitch = cityCollection.GetCitySwitch(villageID);
        }

        if (villageData == null)
        {
            return;
        }

        // Set before the branch, so it stays set even when the closed-city dialogue returns early.
        AMonoSingleton<Player>.Instance.CurrentRemain = Player.Remain.City;

        // Village ids 2 to 10 go through PanelQuest.SpeacialQuest and skip the city-switch check
        // and transition below.
        if (villageID >= 2 && villageID <= 10)
        {
            PanelQuest.SpeacialQuest(villageID);
        }
        else
        {
            if (!citySwitch)
            {
                // A closed city shows dialogue 1001 in front at depth 13 and does not travel.
                UIDialogueWindow window = DialogueWindowTable.ShowDialogue(1001, DialogueWindowTable.DefaultTriggerDic);
        
                window.transform.localPosition = new Vector3(0, 0, -50);
                UIPanel panel = window.transform.GetComponent<UIPanel>();
                panel.depth = 13;
                return;
            }

            // Each listed clan sets the player's clan and places the doll at the village's city
            // code. A clan value not listed leaves both unchanged, but travel still proceeds.
            Player.Clan clanType = (Player.Clan) villageData.clanId;
            switch (clanType)
            {
                case Player.Clan.body01:
                    AMonoSingleton<Player>.Instance.CurrentClan = Player.Clan.body01;
                    AMonoSingleton<Player>.Instance.SetDollPos(PanelCountries.Countries.body01, villageData.cityCode);
                    break;
                case Player.Clan.Red2:
                    AMonoSingleton<Player>.Instance.CurrentClan = Player.Clan.Red2;
                    AMonoSingleton<Player>.Instance.SetDollPos(PanelCountries.Countries.Red2, villageData.cityCode);
                    break;
                case Player.Clan.village01:
                    AMonoSingleton<Player>.Instance.CurrentClan = Player.Clan.village01;
                    AMonoSingleton<Player>.Instance.SetDollPos(PanelCountries.Countries.village01, villageData.cityCode);
                    break;
                case Player.Clan.ytower01:
                    AMonoSingleton<Player>.Instance.CurrentClan = Player.Clan.ytower01;
                    AMonoSingleton<Player>.Instance.SetDollPos(PanelCountries.Countries.ytower01, villageData.cityCode);
                    break;
                case Player.Clan.Blue2:
                    AMonoSingleton<Player>.Instance.CurrentClan = Player.Clan.Blue2;
                    AMonoSingleton<Player>.Instance.SetDollPos(PanelCountries.Countries.Blue2, villageData.cityCode);
                    break;
                case Player.Clan.mountain01:
                    AMonoSingleton<Player>.Instance.CurrentClan = Player.Clan.mountain01;
                    AMonoSingleton<Player>.Instance.SetDollPos(PanelCountries.Countries.mountain01, villageData.cityCode);
                    break;
                case Player.Clan.White:
                    AMonoSingleton<Player>.Instance.CurrentClan = Player.Clan.White;
                    AMonoSingleton<Player>.Instance.SetDollPos(PanelCountries.Countries.White, villageData.cityCode);
                    break;
                case Player.Clan.head01:
                    AMonoSingleton<Player>.Instance.CurrentClan = Player.Clan.head01;
                    AMonoSingleton<Player>.Instance.SetDollPos(PanelCountries.Countries.head01, villageData.cityCode);
                    break;
            }

            // The transition's onBegin reads currentQuest, so it must be set before the broadcast.
            QuestManager.currentQuest = villageID;

            Messenger.Broadcast<EventArgs>("TransformHandler", new TransformParameter()
            {
                checkGamePanelIsInstantiate = new Type[] { AMonoSingleton<Player>.Instance.CurrentRemainType},
                onBegin = () =>
                {
                    var quest = GetCollection<QuestCollection>();
                    quest.UpdateQuest(QuestManager.currentQuest, null);
                },
                onEnd = () =>
                {
                    AMonoSingleton<PanelQuest>.Instance.Show();
                }
            });
        }
    }

    /// <summary>
    /// A memo of null or "0" shows nothing. Otherwise dialogue 1018 opens with the memo substituted
    /// into its message, placed at z -50 and depth 13 like the travel dialogue.
    /// </summary>
    void ShowMemo(UIItem uiitem)
    {
        GatherMission.Item item = (GatherMission.Item)uiitem.ItemValue;

        string tempStr = item.memo;
        if (tempStr == null || tempStr.Equals("0"))
        {
            return;
        }

        UIDialogueWindow window = DialogueWindowTable.ShowDialogue(1018, DialogueWindowTable.DefaultTriggerDic);
        window.transform.localPosition = new Vector3(0, 0, -50);
        UIPanel panel = window.transform.GetComponent<UIPanel>();

        window.ReplaceSymbolOfMessageText(new string[] { tempStr });
        panel.depth = 13;
    }
    /// <summary>
    /// Claims through gatherQuestCollection.GetReward inside a transition. Its callback consumes
    /// progress, hides the quest, plays rank experience when rankExp is non-zero, and opens the
    /// reward panel with Run as its callback so the list rebuilds. A missing reward item or a
    /// rewardCount of 0 skips all of that, and CheckRewardNeedToShow runs in every case.
    /// </summary>
    void GetReward(UIItem uiitem)
    {
        GatherMission.Item item = (GatherMission.Item)uiitem.ItemValue;

        if (item == null)
        {
            Debug.LogWarning("GetReward : item is null");
            return;
        }

        Messenger.Broadcast<EventArgs>("TransformHandler", new TransformParameter()
        {
            showType = BetterWaitPanel.ShowType.AlphaBackground,
            onBegin = () =>
            {
                gatherQuestCollection.GetReward(item.id, () =>
                {
                    ItemTable.Item itemID = DataTable<ItemTable, ItemTable.Item>.Instance.GetData(item.finishReward);
                    if (itemID != null && item.rewardCount != 0)
                    {
                        // Family 2 spends repeatTime of the target item, so repeatTime 5 removes
                        // five. Other families reset the flag count to 0, so repeatable quests
                        // start over.
                        if (item.type == 2 || item.type % 10 == 2)
                        {
                            ItemTable.Item targetItemID = DataTable<ItemTable, ItemTable.Item>.Instance.GetData(item.targetQuest);
                            ownItemCollection.Increment(targetItemID.id, -item.repeatTime);
                        }
                        else
                        {
                            gatherQuestCollection.SetQuestFlagCount(item.id, 0);
                        }
                        
                        List<int> rewardList = new List<int>();
                        List<int> rewardCount = new List<int>();
                        rewardList.Add(itemID.id);
                        rewardCount.Add(item.rewardCount); 

                        // Show type 0 makes Run skip this quest on the rebuild.
                        gatherQuestCollection.SetQuestShowType(item.id, 0);

                        // The player stays hidden while the reward panels show, and Reset in the
                        // next Run shows it again.
                        AMonoSingleton<Player>.Instance.Hide();

                        //領取獎勵
                        if (item.rankExp != 0)
                        {
                            AMonoSingleton<PanelRankExp>.Instance.Init();
                            AMonoSingleton<PanelRankExp>.Instance.GatherRun(item.rankExp, () =>
                            {
                                Messenger.Broadcast<EventArgs>("TransformHandler", new TransformParameter()
                                {
                                    showType = BetterWaitPanel.ShowType.AlphaBackground,
                                    onBegin = () =>
                                    {
                                        AMonoSingleton<PanelVReward>.Instance.PreLoad(rewardList, rewardCount, AMonoSingleton<PanelWorld>.Instance, Run);
                                    }
                                });
                            });
                        }
                        else
                        {
                            AMonoSingleton<PanelVReward>.Instance.PreLoad(rewardList, rewardCount, AMonoSingleton<PanelWorld>.Instance, Run);
                        }

                        // Called in the same callback after the reward panels are started.
                        CompleteAction(item);
                    }
                    GatherQuest.Instance.CheckRewardNeedToShow();
                });
            }
        });
    }

    /// <summary>
    /// Destroys every row, clears the countdown map and shows the player again. The null checks
    /// cover a call made before _Init has created the lists.
    /// </summary>
    void Reset()
    {
        if (questList != null)
        {
            questList.ForEach(obj =>
            {
                UnityEngine.Object.Destroy(obj);
            });
            questList.Clear();
        }

        if (questTimeList != null)
        {
            questTimeList.Clear();
        }

        AMonoSingleton<Player>.Instance.Show();
    }

    public void ClosingPanel()
    {
        AMonoSingleton<PanelGatherQuest>.Quit();
    }

    /// <summary>
    /// Redraws each countdown label from its stored deadline, and sets UpdateScreen when any has
    /// run out. The rebuild runs only after the loop, because Run clears questTimeList and that
    /// would break the running enumeration.
    /// </summary>
    protected override void OnKeepUpdate()
    {
        if (questTimeList != null && questTimeList.Count > 0)
        {
            var enumerator = questTimeList.GetEnumerator();

            while (enumerator.MoveNext())
            {
                UILabel label = enumerator.Current.Key;
                long ticks = enumerator.Current.Value;
                long endTicks = ticks - DateTime.Now.Ticks;
                if (endTicks > 0)
                {
                    TimeSpan time = new TimeSpan(endTicks);
                    if (time.Days == 0)
                    {
                        label.text = time.Hours + " : " + time.Minutes + " : " + time.Seconds;
                    }
                    else
                    {
                        label.text = "尚有 " + time.Days + " 天";
                    }
                }
                else
                {
                    UpdateScreen = true;
                }
            }

            
        }

        if (UpdateScreen)
        {
            UpdateScreen = false;
            Run();
        }
    }

    /// <summary>
    /// The explicit IGamePanel members forward to the base panel.
    /// </summary>
    void IGamePanel.Init()
    {
        base.Init();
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

    GameObject IGamePanel.gameObject
    {
        get { return base.gameObject; }
    }

    bool IGamePanel.IsInitialized
    {
        get { return this.IsInitialized; }
    }
}
