using System.Collections.Generic;
using ProtoBuf;

namespace CardDefense
{
    /// <summary>
    /// The protobuf messages of the fight record and the login (FightRecord, Network.Send).
    /// </summary>
    public class ProtobufNetProto
    {
        /// <summary>
        /// Client side of a fight record: every skill hit of the fight.
        /// </summary>
        [ProtoContract]
        public class FightCl
        {
            [ProtoMember(1)]
            public List<SkillInfo> SkillInfos = new List<SkillInfo>();

            /// <summary>
            /// One hit: the skill, its owner and victim (character ids), and the hp it took.
            /// </summary>
            [ProtoContract]
            public class SkillInfo
            {
                [ProtoMember(1)]
                public int Owner;
                [ProtoMember(2)]
                public int Victim;
                [ProtoMember(3)]
                public int Id;
                [ProtoMember(4)]
                public int HpEffect;
                [ProtoMember(5)]
                public int HpChanged;
            }
        }

        /// <summary>
        /// Server side of a fight record: the server's verdict.
        /// </summary>
        [ProtoContract]
        public class FightSv
        {
            [ProtoMember(1)]
            public int Result;
        }

        /// <summary>
        /// Client login message.
        /// </summary>
        [ProtoContract]
        public class LoginCl
        {
        }
    }
}
