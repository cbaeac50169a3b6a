/*
 * Adds derived views to the ability record. Ability looks up an ItemBaffTable entry for the value
 * factor and, through EnumUtils, an ItemBaffType. Interval in hours and CreateDate together give
 * the time left. CreateDate is read from CreateDateUnixTime on first use and cached, and assigning
 * it writes the epoch value back. Reset fills all three from an ItemTable item and starts the
 * timer at the current time.
 */
using UnityEngine;

using System;

using AlbeRex;
using AlbeRex.Extensions;

using Renmeto;

namespace CardDefense
{
    public class ItemBaffAbilityData : ItemBaffAbilityProto
    {

        #region Field members.

        /// <summary>
        /// Cache for CreateDate; once it is set it is returned without reading CreateDateUnixTime
        /// again.
        /// </summary>
        private DateTime? _CreateDate;

		#endregion

        #region Logic methods

        public ItemBaffTable.Item GetBaffItem()
        {
            if (this.Ability > 0)
            {
                return ItemBaffTable.Instance.GetData(Ability);
            }
            return null;
        }

        public ItemBaffType BaffType
        {
            get
            {
                // Ability 0 or less maps to Unknow without calling EnumUtils.
                if (Ability>0) {

                    return EnumUtils.GetEnumValue<ItemBaffType>(Ability);
                }

                return ItemBaffType.Unknow;
            }
        }


        /// <summary>
        /// 增益数值系数
        /// </summary>
        /// <returns></returns>
        public float? GetValueFactor()
        {
            if (Ability > 0)
            {
                ItemBaffTable.Item item = GetBaffItem();

                if (item != null) {

                    return item.value;
                }
            }

            return null;
        }

        public bool IsTimeout(DateTime current)
        {
            TimeSpan? timeleft = GetTimeLeft(current);

            // Zero or negative time left counts as timed out, and a record with no create date
            // always counts as timed out.
            if (timeleft.HasValue) {

                return timeleft.Value.IsZero() || timeleft.Value.IsNegative();
            }

            return true;
        }

        public TimeSpan? GetTimeLeft(DateTime current)
        {
            // 存在起始时间
            if (CreateDate.HasValue)
            {
                // Example: Interval 2 and a creation 30 minutes before current leave 1 hour 30
                // minutes; a create date equal to or after current returns the full 2 hours.
                if (CreateDate.Value < current)
                {                    
                    // 己创建，返回剩时
                    return TimeSpan.FromHours(Interval) - (current - CreateDate.Value);
                }
                else
                {
                    // 尚未开始，返回完整时长
                    return TimeSpan.FromHours(Interval);
                }

            }

            return null;        
        }
        #endregion

        public override void PostMapping()
        {
        }


        #region Tools methods.

        public DateTime? CreateDate { 
            
            get { 

                // A unix time of 0 or less leaves the date null; conversion errors are logged
                // through LogException.
                if (_CreateDate ==null && CreateDateUnixTime > 0)
                {
                    _CreateDate = CreateDateUnixTime.ToDateTimeFromEpoch(true, (e) =>
                        {

                            UnityEngine.Debug.LogException(e);
                    
                        });
                }

                return _CreateDate; }
            set {                
                
                _CreateDate = value;

                CreateDateUnixTime = 
                value.HasValue ? 
                value.Value.ToEpochTime() :
                0L;
            }
        }

        /// <summary>
        /// 重置
        /// </summary>
        /// <param name="item"></param>
        public void Reset(ItemTable.Item item)
        {
            if (item != null) {

                Ability = item.subType;
                Interval = item.timeValue;
                // Assigning DateTime.Now goes through the setter, so CreateDateUnixTime is updated
                // as well.
                CreateDate = DateTime.Now;
            }            
        }

     #endregion

    }
}
