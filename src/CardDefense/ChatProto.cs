/*
 * Holds a chat message for protobuf: a channel number, the text and a player id.
 */
using ProtoBuf;

namespace CardDefense
{
    [ProtoChildMember(134)]
    [ProtoContract]
    public class ChatProto : DataProto
    {
        [ProtoMember(1)]
        public int channelId;

        [ProtoMember(2)]
        public string text;

        [ProtoMember(3)]
        public long playerId;
    }
}
