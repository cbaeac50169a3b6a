/*
 * Holds garden state for protobuf: its level and experience, plus the current background and
 * container values, each an int under wire numbers 1 to 4.
 */
using ProtoBuf;
namespace CardDefense
{

    /// <summary>
    /// 园子。
    /// </summary>
    [ProtoChildMember(129)]
    [ProtoContract]
    public class FarmProto : DataProto
    {
        /// <summary>
        /// 园子等级
        /// </summary>
        [ProtoMember(1)]
        public int SceneLevel;

        /// <summary>
        /// 园子经验
        /// </summary>
        [ProtoMember(2)]
        public int SceneExp;

        [ProtoMember(3)]
        public int currentBackground;

        [ProtoMember(4)]
        public int currentContainer;
    }

}
