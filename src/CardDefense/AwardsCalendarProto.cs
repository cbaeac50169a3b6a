/*
 * Holds one player's daily sign-in record for protobuf: the current reward step, the last sign-in
 * day and month, the consecutive-day count and three gift flags.
 */
using ProtoBuf;
namespace CardDefense
{
    /// <summary>
    /// 每日签到记录
    /// </summary>
    [ProtoChildMember(124)]
    [ProtoContract]
    public class AwardsCalendarProto : DataProto
    {
        /// <summary>
        /// 当前礼包
        /// </summary>
        [ProtoMember(1)]
        public int rewardStep;

        /// <summary>
        /// 最后签到日期
        /// </summary>
        [ProtoMember(2)]
        public int lastDay;

        /// <summary>
        /// 连续签到
        /// </summary>
        [ProtoMember(3)]
        public int consecutiveDays;

        /// <summary>
        /// There are three separate gift flags on wire numbers 4 to 6; these numbers must stay
        /// fixed for stored data to load.
        /// </summary>
        [ProtoMember(4)]
        public bool isGotGift0;
        [ProtoMember(5)]
        public bool isGotGift1;
        [ProtoMember(6)]
        public bool isGotGift2;

        [ProtoMember(7)]
        public int lastMonth;

    }

}
