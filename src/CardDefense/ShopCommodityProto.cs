/*
 * Holds a shop record for protobuf: commodity id, remaining count and an active flag. The
 * attributes are written fully qualified because the file has no using.
 */
namespace CardDefense
{
    /// <summary>
    /// 商城记录
    /// </summary>
    [ProtoChildMember(105)]
    [ProtoBuf.ProtoContract]
    public class ShopCommodityProto : DataProto
    {
        [ProtoBuf.ProtoMember(1)]
        public int CommodityId;
        [ProtoBuf.ProtoMember(2)]
        public int RemainingCount;
        [ProtoBuf.ProtoMember(3)]
        public bool Active;

    }
}
