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
        Six = 6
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
        Solnevan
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
