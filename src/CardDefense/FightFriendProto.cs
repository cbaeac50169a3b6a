using ProtoBuf;
namespace CardDefense
{
    /// <summary>
    /// 随机好友。
    /// </summary>
    [ProtoChildMember(114)]
    [ProtoContract]
    public class FightFriendProto : DataProto
    {
        /// <summary>
        /// 玩家Id
        /// </summary>
        [ProtoMember(1)]
        public long FriendId;

        /// <summary>
        /// 玩家等级
        /// </summary>
        [ProtoMember(2)]
        public int FriendRank;
    
        
        /// <summary>
        /// 最后登录时间
        /// </summary>
        [ProtoMember(3)]
        public long FriendLastLoginTime;

        /// <summary>
        /// 玩家名
        /// </summary>
        [ProtoMember(4)]
        public string FriendName;

        /// <summary>
        /// 玩家战力hero
        /// </summary>
        [ProtoMember(5)]
        public DataProto FriendCard;

        /// <summary>
        /// 是否好友
        /// </summary>
        [ProtoMember(6)]
        public bool IsFriend;
    }
}
