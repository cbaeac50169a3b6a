/*
 * Holds one gather-quest record for protobuf: a quest id, a show type, a claimed flag stored as an
 * int count, and a reset time stored as a long tick value.
 */
using ProtoBuf;
namespace CardDefense
{

    [ProtoChildMember(122)]
    [ProtoContract]
    public class GatherQuestProto : DataProto
    {
        /// <summary>
        /// gatherQuestId
        /// </summary>
        [ProtoMember(1)]
        public int gatherQuestId;
        /// <summary>
        /// 0 为每日活跃，1为成就，2为生活活跃
        /// </summary>
        [ProtoMember(2)]
        public int ShowType;     
        /// <summary>
        /// 0 未领取   1 已领取
        /// </summary>
        [ProtoMember(3)]
        public int flagCount;

        [ProtoMember(4)]
        public long resetTimeTick;
    }

}
