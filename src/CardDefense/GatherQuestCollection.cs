/*
 * Keeps the player's gather quest records in dataList, one per gatherQuestId, each with a show
 * type, a flag count and a reset tick. NetworkLoad fetches them from GatherQuestService and
 * replaces the list. The setters check the id against GatherQuestTable and create a record on
 * first write, while the getters log and return -1 when no record exists. ResetQuest uses those
 * setters to reopen repeating quests whose reset tick has passed. GetReward asks the service for a
 * quest's reward and merges the returned items and cards into their collections; Save sends
 * nothing and returns null.
 */
using UnityEngine;
using Renmeto;
using Renmeto.UnityEngine;
using System;

namespace CardDefense
{
    public class GatherQuestCollection : ABaseDataCollection<GatherQuestProto>, ISaveRecord, ILoadRecord
    {
        public GatherQuestCollection()
        {
        }


        /// <summary>
        /// Calls NetworkLoad, so it returns null when no player is current.
        /// </summary>
        public NetworkFrame Load()
        {
            return NetworkLoad();
        }

        public NetworkFrame Save()
        {
            return null;
        }

        /// <summary>
        /// Sends every record in dataList for the current player. The result callback is empty, and
        /// nothing is sent when there is no player.
        /// </summary>
        public void TestNetwork()
        {
            PlayerData playerProto = CurrentPlayerData;
            if (playerProto != null)
            {
                GatherQuestService gatherQuestService = GetService<GatherQuestService>();
                gatherQuestService.SaveAll(playerProto.Id, dataList, (r) =>
                {

                });
            }
        }

        public NetworkFrame NetworkLoad()
        {
            PlayerData playerProto = CurrentPlayerData;

            if (playerProto != null)
            {
                GatherQuestService gatherQuestService = GetService<GatherQuestService>();
                // A null list leaves the current records as they are; otherwise ResetAll swaps
                // them for the server's list.
                return gatherQuestService.GetAll(playerProto.Id, (list) =>
                {
                    if (list != null)
                    {
                        ResetAll(list);
                    }
                });
            }
            return null;

        }


        public void SetQuestShowType(int key, int value)
        {
            // Keys missing from GatherQuestTable are logged and ignored, so no record is created
            // for them.
            if (GatherQuestTable.Instance.GetData(key) != null)
            {
                GatherQuestProto gatherQuestProto = dataList.Find(data => data.gatherQuestId == key);
                if (gatherQuestProto != null)
                {
                    gatherQuestProto.ShowType = value;
                }
                else
                {
                    GatherQuestProto tempData = new GatherQuestProto();
                    tempData.gatherQuestId = key;
                    tempData.ShowType = value;
                    dataList.Add(tempData);
                }

                // Show type 1 registers the quest with the GatherQuest singleton, and any other
                // value clears its mission there, so the record and the singleton change together.
                if (value == 1)
                {
                    ASingleton<GatherQuest>.Instance.SetGatherQuest(key, true);
                }
                else
                {
                    ASingleton<GatherQuest>.Instance.ClearMission(key);
                }
            }
            else
            {
                UnityEngine.Debug.LogError("GatherQuestTable can not found the key : " + key);
            }
        }



        public int GetQuestShowType(int key)
        {
            // Returns -1 and logs an error when no record has this id.
            GatherQuestProto gatherQuestProto = dataList.Find(data => data.gatherQuestId == key);
            if (gatherQuestProto != null)
            {
                return gatherQuestProto.ShowType;
            }
            else
            {
                UnityEngine.Debug.LogError("PlayerModel.GatherQuestValue (ShowType) can not found the key : " + key);
                return -1;
            }
        }

        public void SetQuestFlagCount(int key, int value)
        {


            // Same create-or-update flow as SetQuestShowType, but the GatherQuest singleton is not
            // touched.
            if (GatherQuestTable.Instance.GetData(key) != null)
            {
                GatherQuestProto gatherQuestProto = dataList.Find(data => data.gatherQuestId == key);
                if (gatherQuestProto != null)
                {
                    gatherQuestProto.flagCount = value;
                }
                else
                {
                    GatherQuestProto tempData = new GatherQuestProto();
                    tempData.gatherQuestId = key;
                    tempData.flagCount = value;
                    dataList.Add(tempData);
                }
            }
            else
            {
                UnityEngine.Debug.LogError("GatherQuestTable can not found the key : " + key);
            }
        }

        public int GetQuestFlagCount(int key)
        {
            GatherQuestProto gatherQuestProto = dataList.Find(data => data.gatherQuestId == key);

            if (gatherQuestProto != null)
            {
                return gatherQuestProto.flagCount;
            }
            else
            {
                UnityEngine.Debug.LogError("PlayerModel.GatherQuestValue (flagCount) can not found the key : " + key);
                return -1;
            }
        }

        public long GetQuestResetTime(int key)
        {
            // Returns the stored reset tick, or -1 with an error log when no record exists.
            GatherQuestProto gatherQuestProto = dataList.Find(data => data.gatherQuestId == key);

            if (gatherQuestProto != null)
            {
                return gatherQuestProto.resetTimeTick;
            }
            else
            {
                UnityEngine.Debug.LogError("PlayerModel.GatherQuestValue (flagCount) can not found the key : " + key);
                return -1;
            }
        }

        public void SetQuestResetTime(int key, long value)
        {
            // Same create-or-update flow; ResetQuest uses it to store the next reset point.
            if (GatherQuestTable.Instance.GetData(key) != null)
            {
                GatherQuestProto gatherQuestProto = dataList.Find(data => data.gatherQuestId == key);

                if (gatherQuestProto != null)
                {
                    gatherQuestProto.resetTimeTick = value;
                }
                else
                {
                    GatherQuestProto tempData = new GatherQuestProto();
                    tempData.gatherQuestId = key;
                    tempData.resetTimeTick = value;
                    dataList.Add(tempData);
                }
            }
            else
            {
                UnityEngine.Debug.LogError("GatherQuestTable can not found the key : " + key);
            }
        }

        public void ResetQuest()
        {
            // Only quests with repeat 1 are looked at again; records whose id is missing from
            // GatherQuestTable are logged and skipped.
            foreach(GatherQuestProto gatherQuestData in dataList)
            {
                // Holds the record's stored reset tick, which is the threshold compared below.
                long todayZeroTimeTick = gatherQuestData.resetTimeTick;

                GatherQuestTable.Item gatherQuestItem = GatherQuestTable.Instance.GetData(gatherQuestData.gatherQuestId);

                if(gatherQuestItem == null)
                {
                    UnityEngine.Debug.LogError("No Gather Quest Item : " + gatherQuestData.gatherQuestId);
                }
                else
                {

                    long elapsedTicks = 0;
                    long nextTTick = 0;
                    long nextWkTicks = 0;

                    bool isForenoon = false;
                    if (gatherQuestItem.repeat == 1)
                    {
                        // These three quest types are passed to CreateElapsedTicksForQuest with
                        // the forenoon flag set.
                        if(gatherQuestItem.type == (int)GatherQuest.QuestType.TimeFlag_PointB ||
                            gatherQuestItem.type == (int)GatherQuest.QuestType.TimeFlag_PointC ||
                            gatherQuestItem.type == (int)GatherQuest.QuestType.TimeFlag_Forenoon)
                        {
                            isForenoon = true;
                        }
                        PanelGatherQuest.CreateElapsedTicksForQuest(gatherQuestItem, out elapsedTicks, out nextTTick, out nextWkTicks, isForenoon);
               
                        // Once the computed tick passes the stored one, the quest is shown again,
                        // its flag count is set to zero and its reset tick moves to nextWkTicks.
                        // Example: a stored tick of 1000 with an elapsed tick of 1500 resets the
                        // quest; an elapsed tick of 900 leaves it. The setters find this same
                        // record, so nothing is added to dataList while the foreach runs.
                        if (elapsedTicks > todayZeroTimeTick)
                        {
                            SetQuestShowType(gatherQuestItem.id, 1);
                            SetQuestFlagCount(gatherQuestItem.id, 0);
                            SetQuestResetTime(gatherQuestItem.id, nextWkTicks);
                        }
                    }
                }


            }
        }

        /// <summary>
        /// Without a current player nothing is sent and the callback never runs.
        /// </summary>
        public void GetReward(int gatherQuestId, Action resultCallBack = null)
        {
            PlayerData playerData = CurrentPlayerData;

            if (playerData != null)
            {
                GatherQuestService gatherQuestService = GetService<GatherQuestService>();

                // A missing record is passed to the service as null.
                GatherQuestProto t = dataList.Find(data => data.gatherQuestId == gatherQuestId);


                gatherQuestService.GetReward(t, (list) =>
                {
                    OwnItemCollection ownItemCollection = AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<OwnItemCollection>();
                    PlayerCollection playerCollection = AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<PlayerCollection>();
                    if (list != null && list.Count > 0)
                    {
                        UnityEngine.Debug.Log("dataProto Count : " + list.Count);
                        for (int i = 0; i < list.Count; i++)
                        {
                            UnityEngine.Debug.Log("ProtoType : " + list[i].GetType());
                            // Types are compared exactly. OwnItemProto entries are merged into
                            // OwnItemCollection, and OwnCardProto entries are mapped to
                            // OwnCardData and added to PlayerCollection; anything else is only
                            // logged.
                            if (list[i].GetType() == typeof(OwnItemProto))
                            {

                                UnityEngine.Debug.Log(string.Format("AddItem : {0} - count : {1} - Key : {2}", ((OwnItemProto)list[i]).ItemId, ((OwnItemProto)list[i]).Count, list[i].Id));
                                ownItemCollection.MergeProto((OwnItemProto)list[i]);
                            }
                            else if (list[i].GetType() == typeof(OwnCardProto))
                            {
                                OwnCardData ownCardData = list[i].MappingGet<OwnCardData>();
                                UnityEngine.Debug.Log(string.Format("AddCard : {0} - Key : {1}", ownCardData.CardId, list[i].Id));
                                playerCollection.AddItem(ownCardData);
                            }
                        }
                    }

                    // The callback runs after processing, even when the list is null or empty.
                    if (resultCallBack != null)
                    {
                        resultCallBack();
                    }

                });
            }
        }
    }
}
