using ProtoBuf;
using CardDefense;

namespace CardDefense
{
    /// <summary>
    /// Member names are turned into FormationProto field names, so "One" maps to masterOneRefId;
    /// None has no fields.
    /// </summary>
    public enum FormationGroup
    {
        None = 0,
        One = 1,
        Two = 2,
        Three = 3,
        Four = 4,
        Five = 5,
        Six = 6,
        // The serializer's and the game's names for the same groups (the serializer's wire numbers).
        Unknow = None,
        Unkown = None,
        Primary = None,
        Master = One,
        Partner = Two,
        Total = Three,
        MyTotal = Four,
        Rank = Five,
        Pvp = Six,
        Position1 = One,
        Position2 = Two,
        Position3 = Three,
        Position4 = Four,
        Position5 = Five,
        Position6 = Six,
        Support = One,
        Special = Two,
        Death = Three,
        Magic = Four,
        PrimaryMonster = Five,
        SupportMonster = Six,
        Team1 = One,
        Team2 = Two,
        Team3 = Three,
        Team4 = Four,
        Team5 = Five,
        Team6 = Six,
        PlayerTeam1 = Team1,
        TeamA = Team1,
        World = Team1,
        LongBattle = Team6
    }
    /// <summary>
    /// Members have no explicit values, so reordering them changes their stored numbers.
    /// </summary>
    public enum OpenIdType
    {
        None,
        /// <summary>
        /// face book登录
        /// </summary>
        Facebook,
        /// <summary>
        /// google登录
        /// </summary>
        Google,
        /// <summary>
        /// solnevan登录
        /// </summary>
        Solnevan,
        // The serializer's and the game's names: the message writer's wire numbers, else the same name.
        NOT = None,
        GAME_CENTER = Facebook,
        WEIXIN = Google,
        GPGS = Solnevan,
        Undefined = None,
        FaceBook = Facebook,
        FACEBOOK = Facebook,
        GOOGLE = Google,
        TWITTER = 4,
        YAHOO = 5
    }

    /// <summary>
    /// These are the serialization lifecycle hooks for a resource owned by the player, which GetKey
    /// identifies.
    /// </summary>
    public interface IPlayerResource
    {
        object GetResource();


        long GetKey();

        void AfterDeserialization();
        void AfterSerialization();
        void BeforeDeserialization();
        void BeforeSerialization();
    }

}
