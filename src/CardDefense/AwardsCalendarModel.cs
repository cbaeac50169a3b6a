/*
 * Keeps a player's reward-calendar progress: a reward step counter, the last recorded day, a
 * consecutive-day count that starts at 1, and three received-gift flags. AddRewardStep, SetLastDay
 * and SetIsGotGift change local state and then pass the same change to the
 * AwardsCalendarCollection from DataCollectionFactory. The consecutive-day methods and Reset
 * change only local state. LoadFromServer overwrites every field from the first proto in the list
 * it is given.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Renmeto.UnityEngine;

namespace CardDefense
{
    [Serializable]
    public class AwardsCalendarModel
    {
        private int rewardStep;
        private int lastDay;
        /// <summary>
        /// Starts at 1, not 0; ResetConsecutiveDays and Reset return it to 1.
        /// </summary>
        private int consecutiveDays = 1;

        /// <summary>
        /// Holds exactly three flags after construction, Reset or LoadFromServer, so valid indexes
        /// for SetIsGotGift and GetIsGotGift are 0 to 2.
        /// </summary>
        private List<bool> isGotGift = new List<bool>();
        public AwardsCalendarModel()
        {
            for(int i = 0; i < 3; i++)
            {
                isGotGift.Add(false);
            }
        }
        
        public void AddRewardStep()
        {
            rewardStep += 1;
            var dataCollection = AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<AwardsCalendarCollection>();
            dataCollection.AddRewardStep();
        }

        public int GetRewardStep()
        {
            return rewardStep;
        }

        public void SetLastDay(int day)
        {
            lastDay = day;
            var dataCollection = AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<AwardsCalendarCollection>();
            dataCollection.SetLastDay(lastDay);
        }

        public int GetLastDay()
        {
            return lastDay;
        }

        public void AddConsecutiveDays(bool isConsecutive = true)
        {
            consecutiveDays += 1;
        }

        public int GetConsecutiveDays()
        {
            return consecutiveDays;
        }

        public void ResetConsecutiveDays()
        {
            consecutiveDays = 1;
        }

        public void SetIsGotGift(int num)
        {
            isGotGift[num] = true;
            var dataCollection = AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<AwardsCalendarCollection>();
            dataCollection.SetIsGotGift(num);
        }

        public bool GetIsGotGift(int num)
        {
            return isGotGift[num];
        }

        public void Reset()
        {
            rewardStep = 0;
            lastDay = 0;
            ResetConsecutiveDays();
            // Clearing and then adding three false entries keeps the list at three items.
            isGotGift.Clear();
            for (int i = 0; i < 3; i++)
            {
                isGotGift.Add(false);
            }
        }

        // loadDataFromServer
        public void LoadFromServer(List<AwardsCalendarProto> ac)
        {
            // Only element 0 is read, so the list must hold at least one proto.
            rewardStep = ac[0].rewardStep;
            lastDay = ac[0].lastDay;
            consecutiveDays = ac[0].consecutiveDays;
            isGotGift[0] = ac[0].isGotGift0;
            isGotGift[1] = ac[0].isGotGift1;
            isGotGift[2] = ac[0].isGotGift2;
        }
    }
}
