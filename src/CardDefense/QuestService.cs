/*
 * Wraps the "quest" endpoint: each method builds a request with NewRequestModel, sets a Command
 * string plus any Parameters and payload protos, and passes it to Send with a lambda that turns
 * the reply into a simpler value for the caller's callback. Integer results follow one scheme: -1
 * when no reply arrived, 1 on SUCCESS and 0 otherwise, though several methods hand the callback a
 * list instead. Replies also write into shared state: SaveAll fills server ids back into the
 * caller's protos, BattleStart sets DropTreasure.DropSeed and QuestManager.Instance.IsSuperBoss,
 * and ResetLongBattle stores a converted time on the current player data. Methods that check their
 * input return null without sending when the check fails.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;
using UnityEngine.Assertions;
using Renmeto;
using System.Linq;

namespace CardDefense
{
    public class QuestService : AService
    {
        public QuestService()
        {
        }

        //更新 or 增加 任務
        public NetworkFrame SaveAll(List<QuestProto> questList, Action<int> resultCallBack)
        {
            // A null or empty list sends nothing and returns null, so callers must not assume a
            // NetworkFrame comes back or that the callback will ever run.
            if (questList != null && questList.Count > 0)
            {
                var request = NewRequestModel();
                request.Command = "save.all";
                // The copy-back below pairs response.DataList with questList by index, so it
                // relies on the reply keeping the order of this list.
                request.GetMissingDataList().AddRange(questList.ToArray());

                return Send("quest", request, (response) =>
                {
                    // Stays -1 when there is no reply; otherwise 1 for SUCCESS and 0 for any other
                    // result.
                    int result = -1;
                    if (response != null)
                    {
                        Debug.Log(string.Format("QuestService::AddAll - result: {0}", response.CurrentResult));
                        result = response.CurrentResult == ClientResponseProto.Result.SUCCESS ? 1 : 0;
                        if (result == 1)
                        {
                            // Walks the caller's list, not the reply; ElementAtOrDefault gives
                            // null past the end of DataList, so 3 quests with 2 returned rows
                            // leave the third quest untouched.
                            for (int i = 0; i < questList.Count; ++i)
                            {
                                var data = response.DataList.ElementAtOrDefault(i);
                                var renew = questList[i];
                                // Only quests still without an id (Id <= 0) take the server id;
                                // saved quests keep theirs. The objects are changed in place, so
                                // the caller's list holds the new ids once the callback runs.
                                if (data != null && renew.Id <= 0)
                                {
                                    renew.Id = data.Id;
                                    // The casts assume every returned row is a QuestProto.
                                    Debug.Log(string.Format("QuestProto - DataList : questId - {0} , ShowType - {1} , Current - {2}", ((QuestProto)data).questId, ((QuestProto)data).ShowType, ((QuestProto)data).Current));
                                }
                            }
                        }
                    }
                    // Runs for every reply, including failures, carrying the -1/0/1 code.
                    if (resultCallBack != null)
                    {
                        resultCallBack.Invoke(result);
                    }
                });
            }
            return null;
        }



        //得到該玩家所有任務
        public NetworkFrame GetAll(long playerId, Action<List<QuestProto>> resultCallBack)
        {

            // There is no guard here, so the request is sent on every call.
            var request = NewRequestModel();
            request.Command = "get.all";
            return Send("quest", request, (response) =>
            {
                List<QuestProto> result = null;
                if (response != null)
                {
                    Debug.Log(string.Format("QuestService::GetAll - result: {0}", response.CurrentResult));
                    // CurrentResult is only logged, not checked; whatever ConvertDataList returns
                    // is passed on, and the callback gets null when no reply arrived.
                    result = response.ConvertDataList<QuestProto>();
                }
                if (resultCallBack != null)
                {
                    resultCallBack.Invoke(result);
                }
            });

        }

        //建立該玩家所有任務
        public NetworkFrame CreateAll(long id, Action<List<QuestProto>> resultCallBack)
        {

            var request = NewRequestModel();
            request.Command = "create.all";
            // The id goes out as a decimal string, e.g. 42 becomes "42".
            request.Parameters["id"] = id.ToString();
            return Send("quest", request, (response) =>
            {
                List<QuestProto> result = null;
                if (response != null)
                {
                    Debug.Log(string.Format("QuestService::CreateAll - result: {0}", response.CurrentResult));
                    // As in GetAll, the result code does not gate the conversion.
                    result = response.ConvertDataList<QuestProto>();
                }
                if (resultCallBack != null)
                {
                    resultCallBack.Invoke(result);
                }
            });

        }

        //更新 數值
        public NetworkFrame UpdateValue(string cmd1, QuestProto quest, Action<int> resultCallBack)
        {
            if (quest != null)
            {
                var request = NewRequestModel();
                request.Command = "update.value";
                // cmd1 is forwarded untouched; this method does not interpret it.
                request.Parameters["cmd1"] = cmd1;
                request.AddMissingData(quest);

                return Send("quest", request, (response) =>
                {
                    int result = -1;
                    if (response != null)
                    {
                        Debug.Log(string.Format("QuestService::AddAll - result: {0}", response.CurrentResult));
                        result = response.CurrentResult == ClientResponseProto.Result.SUCCESS ? 1 : 0;
                        if (result == 1)
                        {
                            // Unlike SaveAll, returned rows are only logged; the quest passed in
                            // is not updated and the callback receives just the code.
                            for (int i = 0; i < response.DataList.Count; ++i)
                            {
                                var data = response.DataList.ElementAtOrDefault(i);
                                if (data != null)
                                {
                                    // No type check before the cast here, unlike BattleStart, so
                                    // each row is taken to be a QuestProto.
                                    Debug.Log(string.Format("QuestProto - DataList : questId - {0} , ShowType - {1} , Current - {2}", ((QuestProto)data).questId, ((QuestProto)data).ShowType, ((QuestProto)data).Current));
                                }
                            }
                        }
                    }
                    if (resultCallBack != null)
                    {
                        resultCallBack.Invoke(result);
                    }
                });
            }
            return null;
        }

        /// <summary>
        /// On success it sets the drop seed and super-boss flag before the callback runs, so code
        /// in the callback already sees this battle's values.
        /// </summary>
        public NetworkFrame BattleStart(QuestProto quest, int teamId, int TriggerType, Action<List<DataProto>> resultCallBack)
        {
            if(quest != null)
            {
                var request = NewRequestModel();
                request.Command = "battle.start";
                // Both integers go out as decimal strings.
                request.Parameters["teamId"] = teamId.ToString();
                request.Parameters["TriggerType"] = TriggerType.ToString();
                request.AddMissingData(quest);
                Debug.Log("BattleStart Send");

                return Send("quest", request,  (response) =>
                {
                    int result = -1;
                    // The callback gets dataList, not result: null on failure or no reply,
                    // otherwise the reply's list.
                    List<DataProto> dataList = null ;
                    if (response != null)
                    {
                        Debug.Log(string.Format("QuestService::BattleStart - result: {0}", response.CurrentResult));
                        result = response.CurrentResult == ClientResponseProto.Result.SUCCESS ? 1 : 0;
                        if (result == 1)
                        {
                            // A SUCCESS reply must carry "ticks" as numeric text; Convert.ToInt64
                            // turns null into 0 and throws FormatException for non-numeric text.
                            string timeTicks = response.Parameters["ticks"];
                            long Ticks = Convert.ToInt64(timeTicks);
                            // The value is stored unchanged, e.g. "123456" gives DropSeed 123456.
                            DropTreasure.DropSeed = Ticks;
                            Debug.Log("ticks : " + Ticks);

                            string _isSuperBossTemp = response.Parameters["isSuperBoss"];
                            // Convert.ToBoolean accepts "True" or "False" in any letter case and
                            // turns null into false; other text throws FormatException.
                            bool _isSuperBoss = Convert.ToBoolean(_isSuperBossTemp);
                            QuestManager.Instance.IsSuperBoss = _isSuperBoss;
                            Debug.Log("isSuperBoss : " + _isSuperBoss);

                            // This is the reply's own list object, not a copy, so the callback
                            // shares it with the response.
                            dataList = response.DataList;

                            for (int i = 0; i < response.DataList.Count; ++i)
                            {
                                var data = response.DataList.ElementAtOrDefault(i);
                                // Exact runtime type comparison: only rows that are QuestProto
                                // itself are logged; subclasses and other row types are skipped.
                                if (data != null &&data.GetType() == typeof(QuestProto))
                                {
                                    Debug.Log(string.Format("QuestProto - DataList : questId - {0} , ShowType - {1} , Current - {2}", ((QuestProto)data).questId, ((QuestProto)data).ShowType, ((QuestProto)data).Current));
                                }
                            }
                        }
                    }
                    if (resultCallBack != null)
                    {
                        resultCallBack.Invoke(dataList);
                    }
                });
            }
            // Reached only when quest is null, because the other branch returns.
            Debug.Log("No Quest..");
            return null;
        }

        public NetworkFrame BattleFinished(int TriggerType, bool victory, QuestProto quest, RoadProto road, Action<List<DataProto>> resultCallBack)
        {
            if (quest != null)
            {
                var request = NewRequestModel(); 
                Debug.Log("TriggerType : " + TriggerType);
                request.Command = "battle.finished";
                // bool.ToString gives "True" or "False".
                request.Parameters["victory"] = victory.ToString();
                request.Parameters["TriggerType"] = TriggerType.ToString();
                request.AddMissingData(quest);
                // The road is added after the quest, so the quest is the first missing-data entry.
                request.AddMissingData(road);
                
                return Send("quest", request, (response) =>
                {
                    int result = -1;
                    List<DataProto> dataList = null;
                    if (response != null)
                    {
                        Debug.Log(string.Format("QuestService::BattleFinished - result: {0}", response.CurrentResult));
                        result = response.CurrentResult == ClientResponseProto.Result.SUCCESS ? 1 : 0;
                        if (result == 1)
                        {
                            for (int i = 0; i < response.DataList.Count; ++i)
                            {
                                var data = response.DataList.ElementAtOrDefault(i);
                                if (data != null && data.GetType() == typeof(QuestProto))
                                {
                                    Debug.Log(string.Format("QuestProto - DataList : questId - {0} , ShowType - {1} , Current - {2}", ((QuestProto)data).questId, ((QuestProto)data).ShowType, ((QuestProto)data).Current));
                                }
                            }
                        }
                        // Unlike BattleStart, this runs for any reply, successful or not, so the
                        // callback can receive a list even on failure; result only gates the
                        // logging above.
                        dataList = response.ConvertDataList<DataProto>();
                    }
                    if (resultCallBack != null)
                    {
                        resultCallBack.Invoke(dataList);
                    }
                });
            }
            return null;
        }

        //長時間戰鬥重新計時 購買重置時態
        public NetworkFrame ResetLongBattle(Action<List<DataProto>> resultCallBack)
        {

            var request = NewRequestModel();
            request.Command = "longbattle.reset";
            // No guard, so the request is sent on every call.
            return Send("quest", request, (response) =>
            {
                int result = -1;
                List<DataProto> dataList = null;
                if (response != null)
                {
                    Debug.Log(string.Format("QuestService::ResetLongBattle - result: {0}", response.CurrentResult));
                    result = response.CurrentResult == ClientResponseProto.Result.SUCCESS ? 1 : 0;
                    if (result == 1)
                    {
                        // Set only on SUCCESS; a failed reply gives the callback null and leaves
                        // the player data alone.
                        dataList = response.DataList;

                        var timeTicks = response.Parameters["ticks"];
                        var epochTicks = 621355968000000000L; //1970-01-01 的 ticks，伺服器傳毫秒
                        // Milliseconds become .NET ticks, e.g. "1000" gives 1000 × 10,000 =
                        // 10,000,000 ticks (one second) added to the epoch value.
                        long Ticks = epochTicks + Convert.ToInt64(timeTicks) * TimeSpan.TicksPerMillisecond;
                        var pd = DataCollectionFactory.CurrentPlayerData;
                        // Written before the callback runs, so the callback can read the new reset
                        // time.
                        pd.ResetLongBattleTime = Ticks;
                    }
                }
                if (resultCallBack != null)
                {
                    resultCallBack.Invoke(dataList);
                }
            });

        }

        public NetworkFrame OpenAll(long playerId, Action<List<QuestProto>> resultCallBack)
        {
            // Needs a positive playerId; otherwise nothing is sent and null is returned.
            if (playerId > 0)
            {
                var request = NewRequestModel();
                request.Command = "open.all";

                return Send("quest", request, (response) =>
                {
                    List<QuestProto> result = null;
                    if (response != null)
                    {
                        Debug.Log(string.Format("QuestService::OpenAll - result: {0}", response.CurrentResult));
                        // Converted whatever CurrentResult is, as in GetAll.
                        result = response.ConvertDataList<QuestProto>();
                    }
                    if (resultCallBack != null)
                    {
                        resultCallBack.Invoke(result);
                    }
                });
            }
            return null;
        }

        public NetworkFrame UpdateQuest(long playerId, int villageId, Action<List<QuestProto>> resultCallBack)
        {
            var request = NewRequestModel();
            request.Command = "update.quest";
            // villageId goes out as a decimal string; there is no range check before sending.
            request.Parameters["villageId"] = villageId.ToString();
            return Send("quest", request, (response) =>
            {
                List<QuestProto> result = null;
                if (response != null)
                {
                    Debug.Log(string.Format("QuestService::UpdateQuest - result: {0}", response.CurrentResult));
                    result = response.ConvertDataList<QuestProto>();
                }
                if (resultCallBack != null)
                {
                    resultCallBack.Invoke(result);
                }
            });
        }
    }
}
