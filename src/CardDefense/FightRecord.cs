/*
 * Collects one SkillInfo entry per skill effect into a protobuf FightCl message kept for the
 * object's lifetime. When debug is set, it also deserializes a FightSv reply from a stream and
 * logs its Result.
 */
namespace CardDefense
{
    using UnityEngine;
    using System.IO;
    using ProtoBuf;

    public class FightRecord
    {
        public bool debug;
        /// <summary>
        /// Accumulates the entries from AddSkillInfo. It is created in the constructor so it exists
        /// before the first AddSkillInfo call.
        /// </summary>
        ProtobufNetProto.FightCl fightCl;

        public FightRecord()
        {
            fightCl = new ProtobufNetProto.FightCl();
        }

        public void Send()
        {
            
        }

        void Received( System.IO.Stream received )
        {
            if ( debug )
            {
                ProtobufNetProto.FightSv fightSv = ProtoBuf.Serializer.Deserialize<ProtobufNetProto.FightSv>( received );
                Debug.Log( string.Format( "FightReceived {0}", fightSv.Result ) );
            }
        }

    	public void Begin( FightTable.Item fightData, Characters characters )
        {
        }

        public void End( Characters characters )
        {
        }

        public void AddSkillInfo( Skill skill, Character victim, int hpEffect, int hpChanged )
        {
            ProtobufNetProto.FightCl.SkillInfo skillInfo = new ProtobufNetProto.FightCl.SkillInfo();

            // Owner is left unset when the skill has no owner. Victim and skill ids are always
            // filled, so victim must be non-null.
            if ( skill.owner != null ) skillInfo.Owner = skill.owner.chrData.id;
            skillInfo.Victim = victim.chrData.id;
            skillInfo.Id = skill.data.id;
            skillInfo.HpEffect = hpEffect;
            skillInfo.HpChanged = hpChanged;

            fightCl.SkillInfos.Add( skillInfo );
        }
    }
}
