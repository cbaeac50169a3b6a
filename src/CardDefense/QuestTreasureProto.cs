/*
 * Holds a treasure-map entry for protobuf: a treasure type number, an OwnItemProto item record and
 * an index.
 */
using ProtoBuf;
namespace CardDefense
{
    /// <summary>
    /// 藏宝图
    /// </summary>
    [ProtoChildMember(132)]
    [ProtoContract]
    public class QuestTreasureProto : DataProto
    {
        /// <summary>
        /// Id
        /// </summary>
        [ProtoMember(1)]
        public int treasureType;

        [ProtoMember(2)]
        public OwnItemProto itemData;
        
        [ProtoMember(3)]
        public int index;
    }
}
