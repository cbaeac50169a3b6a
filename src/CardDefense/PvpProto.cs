/*
 * Holds PvP data for protobuf: the rival player, an int named piace, and four card slots typed as
 * the base DataProto.
 */
using ProtoBuf;

namespace CardDefense
{
    /// <summary>
    /// pvp信息
    /// </summary>
    [ProtoChildMember(126)]
    [ProtoContract]
    public class PvpProto : DataProto
    {
        [ProtoMember(1)]
        public PlayerProto rivalPlayer;
        [ProtoMember(2)]
        public int piace;
        [ProtoMember(3)]
        public DataProto card1;
        [ProtoMember(4)]
        public DataProto card2;
        [ProtoMember(5)]
        public DataProto card3;
        [ProtoMember(6)]
        public DataProto card4;
    }

}
