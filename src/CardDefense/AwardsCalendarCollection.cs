/*
 * Keeps one player's reward-calendar state as a single record at dataList[0] and syncs it with
 * AwardsCalendarService. Create seeds a default record and pushes it to the server. Load fetches
 * the stored record for the current player and returns its frame so the factory can track it. The
 * getter and setter helpers read or write index 0, so a record must exist, from Create or a load,
 * before any of them is called. Reward claims and month queries go through the service, and any
 * calendar record they return is copied over the local one with Reset(proto).
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using AlbeRex;
using UnityEngine;

namespace CardDefense
{
    public class AwardsCalendarCollection : ABaseDataCollection<AwardsCalendarProto>, ISaveRecord, ILoadRecord
    {
        public AwardsCalendarCollection() : base()
        {
        }

        /// <summary>
        /// Appends a fresh record and saves the whole list. Calling it when a record already exists
        /// adds a second entry, which the index-0 helpers never touch.
        /// </summary>
        public void Create()
        {
            AwardsCalendarProto proto = new AwardsCalendarProto();
            proto.rewardStep = 0;
            proto.lastDay = 0;
            // Starts at 1, the same value ResetConsecutiveDays restores.
            proto.consecutiveDays = 1;

            proto.isGotGift0 = false;
            proto.isGotGift1 = false;
            proto.isGotGift2 = false;

            dataList.Add(proto);

            // Sends every record in dataList to the server for the current player; the save result
            // is discarded.
            TestNetworkSave();
        }

        /**
         * IRecordLine interface
         * 
         * Required #Init first.
         */
        public NetworkFrame Load()
        {
            return NetworkLoad();
        }

        public NetworkFrame Save()
        {
            // Returns no frame, so DataCollectionFactory.SaveAllCoroutine records nothing for this
            // collection.
            return null;
        }

        /// <summary>
        /// Returns the service's frame so the factory can poll its isDone. Returns null and
        /// requests nothing when no current player is set.
        /// </summary>
        public NetworkFrame NetworkLoad()
        {
            PlayerData playerData = CurrentPlayerData;

            if (playerData != null)
            {
                var service = GetService<AwardsCalendarService>();
                return service.GetAll(playerData.Id,
                    (List<AwardsCalendarProto> list) =>
                    {
                        if (list != null)
                        {
                            // Only a non-null result is handed to ResetAll; on null the local
                            // records stay as they were.
                            ResetAll(list);
                        }

                        // Logs dataList[0] only when a record exists.
                        if (dataList.Count > 0)
                        {
                            Debug.Log(string.Format("AwardsCalendar Load : data id : {0}", dataList[0].Id));
                        }
                    });
            }

            return null;
        }

        public void TestNetworkSave()
        {
            PlayerData playerData = CurrentPlayerData;

            if (playerData != null)
            {
                var service = GetService<AwardsCalendarService>();
                service.SaveAll(playerData.Id, dataList,
                    (int r) =>
                    {
                        return;
                    });
            }
        }

        // 네트워크 간단 입력
        // type = 1 : 출석보상
        // type = 2 : 연속보상
        // type = 3 : 월보상
        public void getReward(int type, Action<List<DataProto>> resultCallBack)
        {
            PlayerData playerData = CurrentPlayerData;

            if (playerData != null)
            {
                var service = GetService<AwardsCalendarService>();
                // Claimed rewards come back as a mixed list of protos. The branches below compare
                // exact runtime types, so an object of a subclass matches none of them and is
                // skipped.
                service.GetReward(type,
                    (List<DataProto> list) =>
                    {
                        OwnItemCollection ownItemCollection = DataCollectionFactory.Instance.GetDataCollection<OwnItemCollection>();
                        PlayerCollection playerCollection = DataCollectionFactory.Instance.GetDataCollection<PlayerCollection>();

                        List<DataProto> resultList = new List<DataProto>();

                        if (list != null && list.Count > 0)
                        {
                           for (int i = 0; i < list.Count; ++i)
                           {
                                Debug.Log("ProtoType : " + list[i].GetType());

                                if (list[i].GetType() == typeof(OwnItemProto))
                                {
                                    Debug.Log(string.Format("AddItem : {0} - count : {1} - Key : {2}", ((OwnItemProto)list[i]).ItemId, ((OwnItemProto)list[i]).Count, list[i].Id));

                                    // Items are merged into the owned-item collection. Cards are
                                    // mapped to OwnCardData and added through PlayerCollection.
                                    ownItemCollection.MergeProto((OwnItemProto)list[i]);
                                    resultList.Add(list[i]);
                                }
                                else if (list[i].GetType() == typeof(OwnCardProto))
                                {
                                    OwnCardData ownCardData = list[i].MappingGet<OwnCardData>();

                                    Debug.Log(string.Format("AddCard : {0} - Key : {1}", ownCardData.CardId, list[i].Id));
                                    playerCollection.AddItem(ownCardData as IPlayerResource);
                                    resultList.Add(list[i]);
                                }
                                else if (list[i].GetType() == typeof(AwardsCalendarProto))
                                {
                                    // A returned calendar record overwrites the local one and is
                                    // left out of resultList, so the callback sees only granted
                                    // items and cards.
                                    Reset((AwardsCalendarProto)list[i]);
                                }
                            }
                        }

                        // resultList is empty when the service returned null or an empty list.
                        if (resultCallBack != null)
                        {
                            resultCallBack(resultList);
                        }
                    });
            }
        }

        public void getMonth(Action<int> resultCallBack)
        {
            PlayerData playerData = CurrentPlayerData;

            if (playerData != null)
            {
                var service = GetService<AwardsCalendarService>();
                service.GetMonth(
                    (AwardsCalendarProto proto, int month) =>
                    {
                        // When the service returns a record, it replaces the local state and that
                        // record's lastMonth is reported. Otherwise the month value from the
                        // service is passed through.
                        if (proto != null)
                        {
                            Reset(proto);
                            resultCallBack(proto.lastMonth);
                        }
                        else
                        {
                            resultCallBack(month);
                        }
                    });
            }
        }

        // 2017-01-19 - 보상 카운트 증가
        public void AddRewardStep()
        {
            // These helpers change only local state at dataList[0]; nothing reaches the server
            // until TestNetworkSave runs.
            dataList[0].rewardStep += 1;
        }
        public int GetRewardStep()
        {
            return dataList[0].rewardStep;
        }

        // 2017-01-19 - 마지막 체크 날짜 셋
        public void SetLastDay(int day)
        {
            dataList[0].lastDay = day;
        }
        public int GetLastDay()
        {
            return dataList[0].lastDay;
        }

        // 2017-01-19 - 연속 접근 일수 셋
        public void AddConsecutiveDays(bool isConsecutive = true)
        {
            dataList[0].consecutiveDays += 1;
        }
        public int GetConsecutiveDays()
        {
            return dataList[0].consecutiveDays;
        }
        // 2017-01-19 - 연속 접근 초기화
        public void ResetConsecutiveDays()
        {
            dataList[0].consecutiveDays = 1;
        }

        // 2017-01-19 - 보상 받았는지 여부 셋
        public void SetIsGotGift(int num)
        {
            // The field is found by name, so num 1 selects isGotGift1.
            FieldInfo gotGiftInfo = FieldUtils.FindField(dataList[0].GetType(), GotGift => GotGift.Name == "isGotGift" + num.ToString());

            gotGiftInfo.SetValue(dataList[0], true);
        }
        public bool GetIsGotGift(int num)
        {
            FieldInfo gotGiftInfo = FieldUtils.FindField(dataList[0].GetType(), GotGift => GotGift.Name == "isGotGift" + num.ToString());

            // The cast requires the matched field to be a bool.
            bool temp = (Boolean)gotGiftInfo.GetValue(dataList[0]);

            return temp;
        }

        /// <summary>
        /// Restores, on the existing record, the same defaults that Create seeds.
        /// </summary>
        public void Reset()
        {
            dataList[0].rewardStep = 0;
            dataList[0].lastDay = 0;
            ResetConsecutiveDays();

            dataList[0].isGotGift0 = false;
            dataList[0].isGotGift1 = false;
            dataList[0].isGotGift2 = false;
        }

        /// <summary>
        /// Copies the progress counters and the three gift flags field by field into dataList[0].
        /// Id and lastMonth are not copied.
        /// </summary>
        public void Reset(AwardsCalendarProto proto)
        {
            dataList[0].rewardStep = proto.rewardStep;
            dataList[0].lastDay = proto.lastDay;
            dataList[0].consecutiveDays = proto.consecutiveDays;

            dataList[0].isGotGift0 = proto.isGotGift0;
            dataList[0].isGotGift1 = proto.isGotGift1;
            dataList[0].isGotGift2 = proto.isGotGift2;
        }

    }
}
