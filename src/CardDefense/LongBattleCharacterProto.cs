/*
 * Stores a card id and its hp for protobuf under wire numbers 2 and 3.
 */
using ProtoBuf;

namespace CardDefense
{
	[ProtoChildMember(130)]
	[ProtoContract]
	public class LongBattleCharacterProto : DataProto
	{
		[ProtoMember(2)]
		public long ownCardId;
		[ProtoMember(3)]
		public int hp;
    }

}
