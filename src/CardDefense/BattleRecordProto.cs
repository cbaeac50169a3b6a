/*
 * Holds a battle report for protobuf: the rank and rank change, a leader id, a win flag, a name
 * and the battle time stored as a long tick count.
 */
using ProtoBuf;
namespace CardDefense
{
    /// <summary>
    /// 战报
    /// </summary>
    [ProtoChildMember(127)]
    [ProtoContract]
    public class BattleRecordProto : DataProto
    {
        [ProtoMember(1)]
        public int rank;
        [ProtoMember(2)]
        public int leaderId;
        [ProtoMember(3)]
        public bool IsWin;
        [ProtoMember(4)]
        public int rankUp;
        [ProtoMember(5)]
        public string Name;
        [ProtoMember(6)]
        public long battleTimeTick;
    }
}
