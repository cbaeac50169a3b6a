using ProtoBuf;
namespace CardDefense
{
    /// <summary>
    /// vip
    /// </summary>
    [ProtoChildMember(131)]
    [ProtoContract]
    public class VipProto : DataProto
    {
        /// <summary>
        /// vip等级
        /// </summary>
        [ProtoMember(1)]
        public int vipLevel;

        /// <summary>
        /// 当前服务器的vip Exp
        /// </summary>
        [ProtoMember(2)]
        public int vipExp;

        /// <summary>
        /// 购买符文的次数
        /// </summary>
        [ProtoMember(3)]
        public int buyRuneTimes;

        /// <summary>
        /// 购买金币的次数
        /// </summary>
        [ProtoMember(4)]
        public int buyGoldTimes;

        /// <summary>
        /// 购买令状的次数
        /// </summary>
        [ProtoMember(5)]
        public int buyTokenTimes;

        /// <summary>
        /// 购买体力的次数
        /// </summary>
        [ProtoMember(6)]
        public int buyApTimes;
    }
}
