/*
 * Holds road progress for protobuf: the road id, its show type and the current chapter, each an
 * int under wire numbers 1 to 3.
 */
using ProtoBuf;
namespace CardDefense
{

    [ProtoChildMember(123)]
    [ProtoContract]
    public class RoadProto : DataProto
    {
        /// <summary>
        /// roadId
        /// </summary>
        [ProtoMember(1)]
        public int roadId;


        /// <summary>
        /// 0正文，1支线
        /// </summary>
        [ProtoMember(2)]
        public int ShowType;

        
        /// <summary>
        /// 当前章节
        /// </summary>
        [ProtoMember(3)]
        public int CurrentDoc;

    }
}
