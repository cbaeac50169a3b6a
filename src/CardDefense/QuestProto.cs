using ProtoBuf;
namespace CardDefense
{

    /// <summary>
    /// 任务
    /// </summary>
    [ProtoChildMember(121)]
    [ProtoContract]
    public class QuestProto : DataProto
    {
        /// <summary>
        /// 任务类型  36-63
        /// </summary>
        [ProtoMember(1)]
        public int questId;

        /// <summary>
        /// 0 为每日活跃，1为成就，2为生活活跃
        /// </summary>
        [ProtoMember(2)]
        public int ShowType;

        /// <summary>
        /// 当前值
        /// </summary>
        [ProtoMember(3)]
        public int Current;

        /// <summary>
        /// 奖励1 0 未领取   1 已领取
        /// </summary>
        [ProtoMember(4)]
        public bool Reward1;

        /// <summary>
        /// 奖励2 0 未领取   1 已领取
        /// </summary>
        [ProtoMember(5)]
        public bool Reward2;
 
        /// <summary>
        /// 奖励3 0 未领取   1 已领取
        /// </summary>
        [ProtoMember(6)]
        public bool Reward3;

        /// <summary>
        /// 奖励4 0 未领取   1 已领取
        /// </summary>
        [ProtoMember(7)]
        public bool Reward4;

        /// <summary>
        /// 战斗过后设置为 true
        /// </summary>
        [ProtoMember(8)]
        public bool fighted;

        /// <summary>
        /// reset时间
        /// </summary>
        [ProtoMember(9)]
        public long resetTimeTick;
    }

}
