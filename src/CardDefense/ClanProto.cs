using ProtoBuf;
namespace CardDefense
{

    /// <summary>
    /// 家族
    /// </summary>
    [ProtoChildMember(120)]
    [ProtoContract]
    public class ClanProto : DataProto
    {
        /// <summary>
        /// 家族Id
        /// </summary>
        [ProtoMember(1)]
        public int clanId;
        /// <summary>
        /// 家族名
        /// </summary>
        [ProtoMember(2)]
        public string name;
        /// <summary>
        /// 是否开启
        /// </summary>
        [ProtoMember(3)]
        public bool isOpen;
        /// <summary>
        /// 当前家族人偶坐标
        /// </summary>
        [ProtoMember(4)]
        public string dollPos;
    }
    
}
