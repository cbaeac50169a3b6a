using ProtoBuf;
namespace CardDefense
{
    /// <summary>
    /// 城池
    /// </summary>
    [ProtoChildMember(125)]
    [ProtoContract]
    public class CityProto : DataProto
    {
        
        /// <summary>
        /// The tag numbers must stay stable for data that is already stored.
        /// </summary>
        [ProtoMember(1)]
        public int cityId;
        /// <summary>
        /// 名字
        /// </summary>
        [ProtoMember(2)]
        public string name;
        /// <summary>
        /// 是否开启
        /// </summary>
        [ProtoMember(3)]
        public bool isOpen;
    
    }
}
