/*
 * Keeps a player's VIP level, rune experience, purchase counts and three timed VIP tiers. AddRune
 * turns experience into levels using VipTable thresholds. The Get methods turn the current level's
 * limit into remaining purchases. BuyVipClass marks a tier as active and extends its expiry tick
 * by 30 days.
 */
using UnityEngine;
using System;

namespace CardDefense
{
    [System.Serializable]
    public class VipModel
    {
        public int vipLevel;
        public int vipExp;
        /// <summary>
        /// Expiry times are stored as DateTime.Ticks; CalculateTimeTick treats 0 as unset.
        /// </summary>
        private Int64 silverTimeTick;
        private Int64 goldenTimeTick;
        private Int64 platinumTimeTick;
        public Int64 SilverTimeTick { get { return silverTimeTick; } }
        public Int64 GoldenTimeTick { get { return goldenTimeTick; } }
        public Int64 PlatinumTimeTick { get { return platinumTimeTick; } }
        public bool IsSilverVip;
        public bool IsGoldenVip;
        public bool IsPlatinumVip;
        public int buyGemTimes;
        public int buyGoldTimes;
        public int buyTokenTimes;

        public void AddRune(int num)
        {
            vipExp += num;
            //check vip level
            VipTable.Item nextItem = DataTable<VipTable, VipTable.Item>.Instance.GetItemByVip(vipLevel + 1);
            // Leftover experience carries over from level to level. Example: at level 0 with 150
            // exp, where level 1 needs 100 and level 2 needs 200, exp becomes 50 at level 1, and
            // 50 < 200 stops the loop.
            while (vipExp >= nextItem.runeExp)
            {
                vipExp -= nextItem.runeExp;
                vipLevel++;
                nextItem = DataTable<VipTable, VipTable.Item>.Instance.GetItemByVip(vipLevel + 1);
            }            
        }

        public int GetGoldTimes()
        {
            VipTable.Item vipItem = DataTable<VipTable, VipTable.Item>.Instance.GetItemByVip(vipLevel);
            // Remaining purchases clamp at 0: a limit of 5 with 2 bought gives 3, and with 6
            // bought gives 0.
            if (vipItem.gemGoldLimit > buyGoldTimes)
                return vipItem.gemGoldLimit - buyGoldTimes;
            return 0;
        }

        public int GetTokenTimes()
        {
            VipTable.Item vipItem = DataTable<VipTable, VipTable.Item>.Instance.GetItemByVip(vipLevel);
            // Token purchases are counted against the same gemGoldLimit column that gold uses.
            if (vipItem.gemGoldLimit > buyTokenTimes)
                return vipItem.gemGoldLimit - buyTokenTimes;
            return 0;
        }

        public void BuyVipClass(int level)
        {
            // Levels 1, 2 and 3 map to silver, golden and platinum; any other value changes
            // nothing.
            switch (level)
            {
                case 1:
                    silverTimeTick = CalculateTimeTick(silverTimeTick);
                    IsSilverVip = true;
                    break;
                case 2:
                    goldenTimeTick = CalculateTimeTick(goldenTimeTick);
                    IsGoldenVip = true;
                    break;
                case 3:
                    platinumTimeTick = CalculateTimeTick(platinumTimeTick);
                    IsPlatinumVip = true;
                    break;
            }
        }

        private Int64 CalculateTimeTick(Int64 TimeTick)
        {
            // An existing expiry is pushed 30 days past its own value, even if that value is
            // already in the past. An unset tick instead starts 30 days from today's midnight.
            if (TimeTick != 0)
            {
                DateTime dateTime = new DateTime(TimeTick);
                dateTime = dateTime.AddDays(30);
                TimeTick = dateTime.Ticks;
                return TimeTick;
            }
            else
            {

                DateTime dateTime = DateTime.Today.AddDays(30);
                TimeTick = dateTime.Ticks;
                return TimeTick;
            }
            
        }
    }
}
