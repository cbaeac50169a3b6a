/*
 * Holds a named switch with an open flag, serialized by protobuf as fields 1 and 2.
 */
namespace CardDefense
{
    /// <summary>
    /// 特殊开关信息
    /// </summary>
    [ProtoChildMember(133)]
    [ProtoBuf.ProtoContract]
    public class SpecialSwitchProto : DataProto
    {
        [ProtoBuf.ProtoMember(1)]
        public string name;
        [ProtoBuf.ProtoMember(2)]
        public bool isOpen;
    }
}
