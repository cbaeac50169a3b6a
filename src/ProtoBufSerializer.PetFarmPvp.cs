/*
 * Writes pet, farm, awards-calendar, PvP and battle-record objects in protobuf wire format through
 * protobuf-net's ProtoWriter, and reads the pet, farm, calendar and PvP types back through
 * ProtoReader. Each Write overload first rejects subclasses. It then emits each member under a
 * fixed field number, but only when the member differs from its default, so zero, false, null and
 * the None colour never reach the stream. Each Read overload loops over field headers and merges
 * values into the instance it was given, or into one it creates on the first header; it skips
 * unknown fields. A PvP object nests a player and four cards as length-delimited sub-messages,
 * which are handed to the DataProto overloads between paired StartSubItem and EndSubItem calls.
 * Field numbers and enum mappings in a Write must match its Read, or values come back in the wrong
 * members.
 */
using ProtoBuf;
using ProtoBuf.Meta;
using System;

public sealed partial class ProtoBufSerializer : TypeModel
{
	/// <summary>
	/// Writes a pet as a flat run of fields 1 to 12 inside a message the caller has already opened.
	/// Fields appear in the stream in the order of these checks.
	/// </summary>
	private static void Write(CardDefense.PetProto that, ProtoWriter writer)
	{
		// Only an exact type match is accepted. A subclass instance would lose its extra members
		// here, so it raises an exception instead of being written as a plain pet.
		if (that.GetType() != typeof(global::CardDefense.PetProto))
		{
			TypeModel.ThrowUnexpectedSubtype(typeof(global::CardDefense.PetProto), that.GetType());
		}
		int petId = that.petId;
		// Zero is the default and is not written, so a reader finds the field absent and keeps
		// whatever its target already holds. For example, petId 150 produces tag byte 8 (field 1,
		// varint) followed by 0x96 0x01.
		if (petId != 0)
		{
			// The header must come before its value, because the header's wire type tells the
			// reader how many bytes to take.
			ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
			ProtoWriter.WriteInt32(petId, writer);
		}
		long createTimeTicks = that.createTimeTicks;
		// Tick counts are written as plain signed varints. A negative value takes ten bytes,
		// because WriteInt64 does not zig-zag encode.
		if (createTimeTicks != 0L)
		{
			ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
			ProtoWriter.WriteInt64(createTimeTicks, writer);
		}
		long bigTimeTicks = that.bigTimeTicks;
		if (bigTimeTicks != 0L)
		{
			ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);
			ProtoWriter.WriteInt64(bigTimeTicks, writer);
		}
		float happinessCurrent = that.happinessCurrent;
		// A float goes out as Fixed32, a header plus four bytes whatever the value; field 4 has
		// tag byte 37. The != 0f test is also false for -0f, so negative zero is dropped and reads
		// back as whatever the target held. NaN compares unequal to zero and is written.
		if (happinessCurrent != 0f)
		{
			ProtoWriter.WriteFieldHeader(4, WireType.Fixed32, writer);
			ProtoWriter.WriteSingle(happinessCurrent, writer);
		}
		float matureValue = that.matureValue;
		if (matureValue != 0f)
		{
			ProtoWriter.WriteFieldHeader(5, WireType.Fixed32, writer);
			ProtoWriter.WriteSingle(matureValue, writer);
		}
		long cdFoodTime = that.CdFoodTime;
		if (cdFoodTime != 0L)
		{
			ProtoWriter.WriteFieldHeader(6, WireType.Variant, writer);
			ProtoWriter.WriteInt64(cdFoodTime, writer);
		}
		long cdMatureTime = that.CdMatureTime;
		if (cdMatureTime != 0L)
		{
			ProtoWriter.WriteFieldHeader(7, WireType.Variant, writer);
			ProtoWriter.WriteInt64(cdMatureTime, writer);
		}
		global::CardDefense.PetProto.PetColor petColor = that.petColor;
		// None is the skipped default. The switch maps each named colour to its own wire number,
		// Green 1 through Purple 5, so the stream does not depend on the enum's underlying values.
		// Any other value, such as a cast integer with no name, throws through ThrowEnumException
		// after the header has already been written.
		if (petColor != global::CardDefense.PetProto.PetColor.None)
		{
			ProtoWriter.WriteFieldHeader(8, WireType.Variant, writer);
			switch (petColor)
			{
			case global::CardDefense.PetProto.PetColor.Green:
				ProtoWriter.WriteInt32(1, writer);
				break;
			case global::CardDefense.PetProto.PetColor.Blue:
				ProtoWriter.WriteInt32(2, writer);
				break;
			case global::CardDefense.PetProto.PetColor.Yellow:
				ProtoWriter.WriteInt32(3, writer);
				break;
			case global::CardDefense.PetProto.PetColor.Red:
				ProtoWriter.WriteInt32(4, writer);
				break;
			case global::CardDefense.PetProto.PetColor.Purple:
				ProtoWriter.WriteInt32(5, writer);
				break;
			default:
				ProtoWriter.ThrowEnumException(writer, petColor);
				break;
			}
		}
		global::CardDefense.PetProto.PetType petType = that.petType;
		// The field is skipped when the enum's underlying value is zero. Otherwise Blue through
		// Gold go out as wire numbers 0 to 4 in that order, and any other value throws.
		if (petType != 0)
		{
			ProtoWriter.WriteFieldHeader(9, WireType.Variant, writer);
			switch (petType)
			{
			case global::CardDefense.PetProto.PetType.Blue:
				ProtoWriter.WriteInt32(0, writer);
				break;
			case global::CardDefense.PetProto.PetType.White:
				ProtoWriter.WriteInt32(1, writer);
				break;
			case global::CardDefense.PetProto.PetType.Purple:
				ProtoWriter.WriteInt32(2, writer);
				break;
			case global::CardDefense.PetProto.PetType.Black:
				ProtoWriter.WriteInt32(3, writer);
				break;
			case global::CardDefense.PetProto.PetType.Gold:
				ProtoWriter.WriteInt32(4, writer);
				break;
			default:
				ProtoWriter.ThrowEnumException(writer, petType);
				break;
			}
		}
		int itemId = that.ItemId;
		// Fields 10 to 12 follow the same pattern as field 1: int32 varints that are left out when
		// zero.
		if (itemId != 0)
		{
			ProtoWriter.WriteFieldHeader(10, WireType.Variant, writer);
			ProtoWriter.WriteInt32(itemId, writer);
		}
		int backgroundItem = that.backgroundItem;
		if (backgroundItem != 0)
		{
			ProtoWriter.WriteFieldHeader(11, WireType.Variant, writer);
			ProtoWriter.WriteInt32(backgroundItem, writer);
		}
		int containerItem = that.containerItem;
		if (containerItem != 0)
		{
			ProtoWriter.WriteFieldHeader(12, WireType.Variant, writer);
			ProtoWriter.WriteInt32(containerItem, writer);
		}
	}

	/// <summary>
	/// Reads a pet message into result, which is either an existing instance to merge into or null.
	/// The loop ends when ReadFieldHeader returns zero, at the end of the enclosing message or
	/// sub-item. Each field read overwrites only its own member, so a later duplicate wins and
	/// absent fields keep their prior values.
	/// </summary>
	private static global::CardDefense.PetProto Read(global::CardDefense.PetProto result, ProtoReader source)
	{
		// The enum locals live outside the loop so that each case can assign them. They start at
		// the enum default and are stored into result only after a recognised wire number.
		global::CardDefense.PetProto.PetColor petColor = default(global::CardDefense.PetProto.PetColor);
		global::CardDefense.PetProto.PetType petType = default(global::CardDefense.PetProto.PetType);
		int field;
		while ((field = source.ReadFieldHeader()) > 0)
		{
			switch (field)
			{
			case 1:
			{
				// The instance is created lazily on the first header, so a target passed in is
				// reused rather than replaced. NoteObject registers the new object with the
				// reader, and BeforeDeserialization is called before any member is assigned, so
				// the values read next overwrite anything it sets.
				if (result == null)
				{
					global::CardDefense.PetProto created = (result = new global::CardDefense.PetProto());
					ProtoReader.NoteObject(created, source);
					created.BeforeDeserialization();
				}
				int value = source.ReadInt32();
				result.petId = value;
				continue;
			}
			case 2:
			{
				if (result == null)
				{
					global::CardDefense.PetProto created = (result = new global::CardDefense.PetProto());
					ProtoReader.NoteObject(created, source);
					created.BeforeDeserialization();
				}
				long value = source.ReadInt64();
				result.createTimeTicks = value;
				continue;
			}
			case 3:
			{
				if (result == null)
				{
					global::CardDefense.PetProto created = (result = new global::CardDefense.PetProto());
					ProtoReader.NoteObject(created, source);
					created.BeforeDeserialization();
				}
				long value = source.ReadInt64();
				result.bigTimeTicks = value;
				continue;
			}
			case 4:
			{
				if (result == null)
				{
					global::CardDefense.PetProto created = (result = new global::CardDefense.PetProto());
					ProtoReader.NoteObject(created, source);
					created.BeforeDeserialization();
				}
				float value = source.ReadSingle();
				result.happinessCurrent = value;
				continue;
			}
			case 5:
			{
				if (result == null)
				{
					global::CardDefense.PetProto created = (result = new global::CardDefense.PetProto());
					ProtoReader.NoteObject(created, source);
					created.BeforeDeserialization();
				}
				float value = source.ReadSingle();
				result.matureValue = value;
				continue;
			}
			case 6:
			{
				if (result == null)
				{
					global::CardDefense.PetProto created = (result = new global::CardDefense.PetProto());
					ProtoReader.NoteObject(created, source);
					created.BeforeDeserialization();
				}
				long value = source.ReadInt64();
				result.CdFoodTime = value;
				continue;
			}
			case 7:
			{
				if (result == null)
				{
					global::CardDefense.PetProto created = (result = new global::CardDefense.PetProto());
					ProtoReader.NoteObject(created, source);
					created.BeforeDeserialization();
				}
				long value = source.ReadInt64();
				result.CdMatureTime = value;
				continue;
			}
			case 8:
			{
				if (result == null)
				{
					global::CardDefense.PetProto created = (result = new global::CardDefense.PetProto());
					ProtoReader.NoteObject(created, source);
					created.BeforeDeserialization();
				}
				int value = source.ReadInt32();
				// Wire numbers 1 to 5 map back to Green through Purple, mirroring Write. 0 or any
				// other number throws, so None is never produced from a present field 8.
				switch (value)
				{
				case 1:
					petColor = global::CardDefense.PetProto.PetColor.Green;
					break;
				case 2:
					petColor = global::CardDefense.PetProto.PetColor.Blue;
					break;
				case 3:
					petColor = global::CardDefense.PetProto.PetColor.Yellow;
					break;
				case 4:
					petColor = global::CardDefense.PetProto.PetColor.Red;
					break;
				case 5:
					petColor = global::CardDefense.PetProto.PetColor.Purple;
					break;
				default:
					source.ThrowEnumException(typeof(global::CardDefense.PetProto.PetColor), value);
					break;
				}
				result.petColor = petColor;
				continue;
			}
			case 9:
			{
				if (result == null)
				{
					global::CardDefense.PetProto created = (result = new global::CardDefense.PetProto());
					ProtoReader.NoteObject(created, source);
					created.BeforeDeserialization();
				}
				int value = source.ReadInt32();
				// This mirrors the Write mapping: wire 0 to 4 become Blue through Gold, and
				// anything else throws.
				switch (value)
				{
				case 0:
					petType = global::CardDefense.PetProto.PetType.Blue;
					break;
				case 1:
					petType = global::CardDefense.PetProto.PetType.White;
					break;
				case 2:
					petType = global::CardDefense.PetProto.PetType.Purple;
					break;
				case 3:
					petType = global::CardDefense.PetProto.PetType.Black;
					break;
				case 4:
					petType = global::CardDefense.PetProto.PetType.Gold;
					break;
				default:
					source.ThrowEnumException(typeof(global::CardDefense.PetProto.PetType), value);
					break;
				}
				result.petType = petType;
				continue;
			}
			case 10:
			{
				if (result == null)
				{
					global::CardDefense.PetProto created = (result = new global::CardDefense.PetProto());
					ProtoReader.NoteObject(created, source);
					created.BeforeDeserialization();
				}
				int value = source.ReadInt32();
				result.ItemId = value;
				continue;
			}
			case 11:
			{
				if (result == null)
				{
					global::CardDefense.PetProto created = (result = new global::CardDefense.PetProto());
					ProtoReader.NoteObject(created, source);
					created.BeforeDeserialization();
				}
				int value = source.ReadInt32();
				result.backgroundItem = value;
				continue;
			}
			case 12:
			{
				if (result == null)
				{
					global::CardDefense.PetProto created = (result = new global::CardDefense.PetProto());
					ProtoReader.NoteObject(created, source);
					created.BeforeDeserialization();
				}
				int value = source.ReadInt32();
				result.containerItem = value;
				continue;
			}
			}
			// Reached only for a field number with no case above, since every case ends in
			// continue. The instance is still created, so a message holding only unknown fields
			// yields an object. SkipField consumes the payload according to its wire type so that
			// the next header lines up.
			if (result == null)
			{
				global::CardDefense.PetProto created = (result = new global::CardDefense.PetProto());
				ProtoReader.NoteObject(created, source);
				created.BeforeDeserialization();
			}
			source.SkipField();
		}
		// An empty message runs the loop zero times. This last creation means the method never
		// returns null.
		if (result == null)
		{
			global::CardDefense.PetProto created = (result = new global::CardDefense.PetProto());
			ProtoReader.NoteObject(created, source);
			created.BeforeDeserialization();
		}
		return result;
	}

	/// <summary>
	/// Writes the farm's four int members as fields 1 to 4, each only when it is non-zero.
	/// </summary>
	private static void Write(global::CardDefense.FarmProto that, ProtoWriter writer)
	{
		if (that.GetType() != typeof(global::CardDefense.FarmProto))
		{
			TypeModel.ThrowUnexpectedSubtype(typeof(global::CardDefense.FarmProto), that.GetType());
		}
		int sceneLevel = that.SceneLevel;
		if (sceneLevel != 0)
		{
			ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
			ProtoWriter.WriteInt32(sceneLevel, writer);
		}
		int sceneExp = that.SceneExp;
		if (sceneExp != 0)
		{
			ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
			ProtoWriter.WriteInt32(sceneExp, writer);
		}
		int currentBackground = that.currentBackground;
		if (currentBackground != 0)
		{
			ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);
			ProtoWriter.WriteInt32(currentBackground, writer);
		}
		int currentContainer = that.currentContainer;
		if (currentContainer != 0)
		{
			ProtoWriter.WriteFieldHeader(4, WireType.Variant, writer);
			ProtoWriter.WriteInt32(currentContainer, writer);
		}
	}

	/// <summary>
	/// Uses the same merge loop as the pet reader. A fresh instance is made on the first header
	/// when result is null, fields 1 to 4 are stored, and any other field is skipped.
	/// </summary>
	private static global::CardDefense.FarmProto Read(global::CardDefense.FarmProto result, ProtoReader source)
	{
		int field;
		while ((field = source.ReadFieldHeader()) > 0)
		{
			switch (field)
			{
			case 1:
			{
				int value;
				if (result == null)
				{
					global::CardDefense.FarmProto created = (result = new global::CardDefense.FarmProto());
					ProtoReader.NoteObject(created, source);
					created.BeforeDeserialization();
				}
				value = source.ReadInt32();
				result.SceneLevel = value;
				continue;
			}
			case 2:
			{
				int value;
				if (result == null)
				{
					global::CardDefense.FarmProto created = (result = new global::CardDefense.FarmProto());
					ProtoReader.NoteObject(created, source);
					created.BeforeDeserialization();
				}
				value = source.ReadInt32();
				result.SceneExp = value;
				continue;
			}
			case 3:
			{
				int value;
				if (result == null)
				{
					global::CardDefense.FarmProto created = (result = new global::CardDefense.FarmProto());
					ProtoReader.NoteObject(created, source);
					created.BeforeDeserialization();
				}
				value = source.ReadInt32();
				result.currentBackground = value;
				continue;
			}
			case 4:
			{
				int value;
				if (result == null)
				{
					global::CardDefense.FarmProto created = (result = new global::CardDefense.FarmProto());
					ProtoReader.NoteObject(created, source);
					created.BeforeDeserialization();
				}
				value = source.ReadInt32();
				result.currentContainer = value;
				continue;
			}
			}
			if (result == null)
			{
				global::CardDefense.FarmProto created = (result = new global::CardDefense.FarmProto());
				ProtoReader.NoteObject(created, source);
				created.BeforeDeserialization();
			}
			source.SkipField();
		}
		if (result == null)
		{
			global::CardDefense.FarmProto created = (result = new global::CardDefense.FarmProto());
			ProtoReader.NoteObject(created, source);
			created.BeforeDeserialization();
		}
		return result;
	}

	/// <summary>
	/// Fields 1 to 3 and 7 are int32 varints omitted at zero. Fields 4 to 6 are booleans that
	/// appear only when true, so false costs no bytes.
	/// </summary>
	private static void Write(global::CardDefense.AwardsCalendarProto that, ProtoWriter writer)
	{
		if (that.GetType() != typeof(global::CardDefense.AwardsCalendarProto))
		{
			TypeModel.ThrowUnexpectedSubtype(typeof(global::CardDefense.AwardsCalendarProto), that.GetType());
		}
		int rewardStep = that.rewardStep;
		if (rewardStep != 0)
		{
			ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
			ProtoWriter.WriteInt32(rewardStep, writer);
		}
		int lastDay = that.lastDay;
		if (lastDay != 0)
		{
			ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
			ProtoWriter.WriteInt32(lastDay, writer);
		}
		int consecutiveDays = that.consecutiveDays;
		if (consecutiveDays != 0)
		{
			ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);
			ProtoWriter.WriteInt32(consecutiveDays, writer);
		}
		bool isGotGift0 = that.isGotGift0;
		// A true flag is written as a header followed by varint 1, two bytes in all; for field 4
		// these are 0x20 0x01.
		if (isGotGift0)
		{
			ProtoWriter.WriteFieldHeader(4, WireType.Variant, writer);
			ProtoWriter.WriteBoolean(isGotGift0, writer);
		}
		bool isGotGift1 = that.isGotGift1;
		if (isGotGift1)
		{
			ProtoWriter.WriteFieldHeader(5, WireType.Variant, writer);
			ProtoWriter.WriteBoolean(isGotGift1, writer);
		}
		bool isGotGift2 = that.isGotGift2;
		if (isGotGift2)
		{
			ProtoWriter.WriteFieldHeader(6, WireType.Variant, writer);
			ProtoWriter.WriteBoolean(isGotGift2, writer);
		}
		int lastMonth = that.lastMonth;
		if (lastMonth != 0)
		{
			ProtoWriter.WriteFieldHeader(7, WireType.Variant, writer);
			ProtoWriter.WriteInt32(lastMonth, writer);
		}
	}

	/// <summary>
	/// Reads an awards-calendar message with the same lazy-create, merge and skip loop used by the
	/// other readers.
	/// </summary>
	private static global::CardDefense.AwardsCalendarProto Read(global::CardDefense.AwardsCalendarProto result, ProtoReader source)
	{
		int field;
		while ((field = source.ReadFieldHeader()) > 0)
		{
			switch (field)
			{
			case 1:
			{
				int value;
				if (result == null)
				{
					global::CardDefense.AwardsCalendarProto created = (result = new global::CardDefense.AwardsCalendarProto());
					ProtoReader.NoteObject(created, source);
					created.BeforeDeserialization();
				}
				value = source.ReadInt32();
				result.rewardStep = value;
				continue;
			}
			case 2:
			{
				int value;
				if (result == null)
				{
					global::CardDefense.AwardsCalendarProto created = (result = new global::CardDefense.AwardsCalendarProto());
					ProtoReader.NoteObject(created, source);
					created.BeforeDeserialization();
				}
				value = source.ReadInt32();
				result.lastDay = value;
				continue;
			}
			case 3:
			{
				int value;
				if (result == null)
				{
					global::CardDefense.AwardsCalendarProto created = (result = new global::CardDefense.AwardsCalendarProto());
					ProtoReader.NoteObject(created, source);
					created.BeforeDeserialization();
				}
				value = source.ReadInt32();
				result.consecutiveDays = value;
				continue;
			}
			case 4:
			{
				// ReadBoolean accepts any varint and reads non-zero as true. Because false is
				// never written, merging a message that lacks fields 4 to 6 into a target whose
				// flag is true leaves that flag true.
				if (result == null)
				{
					global::CardDefense.AwardsCalendarProto created = (result = new global::CardDefense.AwardsCalendarProto());
					ProtoReader.NoteObject(created, source);
					created.BeforeDeserialization();
				}
				bool isGotGift0 = source.ReadBoolean();
				result.isGotGift0 = isGotGift0;
				continue;
			}
			case 5:
			{
				if (result == null)
				{
					global::CardDefense.AwardsCalendarProto created = (result = new global::CardDefense.AwardsCalendarProto());
					ProtoReader.NoteObject(created, source);
					created.BeforeDeserialization();
				}
				bool isGotGift1 = source.ReadBoolean();
				result.isGotGift1 = isGotGift1;
				continue;
			}
			case 6:
			{
				if (result == null)
				{
					global::CardDefense.AwardsCalendarProto created = (result = new global::CardDefense.AwardsCalendarProto());
					ProtoReader.NoteObject(created, source);
					created.BeforeDeserialization();
				}
				bool isGotGift2 = source.ReadBoolean();
				result.isGotGift2 = isGotGift2;
				continue;
			}
			case 7:
			{
				int value;
				if (result == null)
				{
					global::CardDefense.AwardsCalendarProto created = (result = new global::CardDefense.AwardsCalendarProto());
					ProtoReader.NoteObject(created, source);
					created.BeforeDeserialization();
				}
				value = source.ReadInt32();
				result.lastMonth = value;
				continue;
			}
			}
			if (result == null)
			{
				global::CardDefense.AwardsCalendarProto created = (result = new global::CardDefense.AwardsCalendarProto());
				ProtoReader.NoteObject(created, source);
				created.BeforeDeserialization();
			}
			source.SkipField();
		}
		if (result == null)
		{
			global::CardDefense.AwardsCalendarProto created = (result = new global::CardDefense.AwardsCalendarProto());
			ProtoReader.NoteObject(created, source);
			created.BeforeDeserialization();
		}
		return result;
	}

	/// <summary>
	/// Writes a PvP record. Field 2 is a plain int, and fields 1 and 3 to 6 are nested messages
	/// sent length-delimited under WireType.String.
	/// </summary>
	private static void Write(global::CardDefense.PvpProto that, ProtoWriter writer)
	{
		if (that.GetType() != typeof(global::CardDefense.PvpProto))
		{
			TypeModel.ThrowUnexpectedSubtype(typeof(global::CardDefense.PvpProto), that.GetType());
		}
		global::CardDefense.PlayerProto rivalPlayer = that.rivalPlayer;
		// One token variable serves every sub-item. Each StartSubItem is matched by its EndSubItem
		// before the next one starts, which keeps the writer's nesting balanced; an unmatched call
		// would corrupt every length that follows.
		SubItemToken token;
		if (rivalPlayer != null)
		{
			ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
			// EndSubItem completes the length prefix for the bytes written since this
			// StartSubItem. Field 1 has tag byte 10 (field 1, length-delimited).
			token = ProtoWriter.StartSubItem(rivalPlayer, writer);
			// The cast selects the DataProto overload of Write for the player, the same one used
			// for the four cards below.
			Write((global::CardDefense.DataProto)rivalPlayer, writer);
			ProtoWriter.EndSubItem(token, writer);
		}
		int piace = that.piace;
		if (piace != 0)
		{
			ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
			ProtoWriter.WriteInt32(piace, writer);
		}
		global::CardDefense.DataProto card1 = that.card1;
		// A null card is skipped entirely, so a reader merging into an existing PvP object leaves
		// that slot as it was.
		if (card1 != null)
		{
			ProtoWriter.WriteFieldHeader(3, WireType.String, writer);
			token = ProtoWriter.StartSubItem(card1, writer);
			Write(card1, writer);
			ProtoWriter.EndSubItem(token, writer);
		}
		global::CardDefense.DataProto card2 = that.card2;
		if (card2 != null)
		{
			ProtoWriter.WriteFieldHeader(4, WireType.String, writer);
			token = ProtoWriter.StartSubItem(card2, writer);
			Write(card2, writer);
			ProtoWriter.EndSubItem(token, writer);
		}
		global::CardDefense.DataProto card3 = that.card3;
		if (card3 != null)
		{
			ProtoWriter.WriteFieldHeader(5, WireType.String, writer);
			token = ProtoWriter.StartSubItem(card3, writer);
			Write(card3, writer);
			ProtoWriter.EndSubItem(token, writer);
		}
		global::CardDefense.DataProto card4 = that.card4;
		if (card4 != null)
		{
			ProtoWriter.WriteFieldHeader(6, WireType.String, writer);
			token = ProtoWriter.StartSubItem(card4, writer);
			Write(card4, writer);
			ProtoWriter.EndSubItem(token, writer);
		}
	}

	/// <summary>
	/// Reads a PvP record. Each nested message is merged into the object result already holds for
	/// that slot.
	/// </summary>
	private static global::CardDefense.PvpProto Read(global::CardDefense.PvpProto result, ProtoReader source)
	{
		int field;
		while ((field = source.ReadFieldHeader()) > 0)
		{
			switch (field)
			{
			case 1:
			{
				if (result == null)
				{
					global::CardDefense.PvpProto created = (result = new global::CardDefense.PvpProto());
					ProtoReader.NoteObject(created, source);
					created.BeforeDeserialization();
				}
				// The current rivalPlayer is passed down so that the nested read can update it in
				// place. The returned object is cast back to PlayerProto, which throws
				// InvalidCastException if the DataProto reader returns some other type.
				global::CardDefense.PlayerProto existing = result.rivalPlayer;
				// StartSubItem limits the nested Read to this field's declared length, so its
				// header loop stops at the sub-message's end. EndSubItem then returns the reader
				// to the outer message.
				SubItemToken token = ProtoReader.StartSubItem(source);
				global::CardDefense.PlayerProto read = (global::CardDefense.PlayerProto)Read((global::CardDefense.DataProto)existing, source);
				ProtoReader.EndSubItem(token, source);
				global::CardDefense.PlayerProto rivalPlayer = read;
				// Only a non-null result replaces the member, so this path never clears an
				// existing player.
				if (rivalPlayer != null)
				{
					result.rivalPlayer = rivalPlayer;
				}
				continue;
			}
			case 2:
			{
				if (result == null)
				{
					global::CardDefense.PvpProto created = (result = new global::CardDefense.PvpProto());
					ProtoReader.NoteObject(created, source);
					created.BeforeDeserialization();
				}
				int value = source.ReadInt32();
				result.piace = value;
				continue;
			}
			case 3:
			{
				if (result == null)
				{
					global::CardDefense.PvpProto created = (result = new global::CardDefense.PvpProto());
					ProtoReader.NoteObject(created, source);
					created.BeforeDeserialization();
				}
				// The cards follow the same pattern without a cast, since their members are
				// already typed as DataProto.
				global::CardDefense.DataProto existing = result.card1;
				SubItemToken token = ProtoReader.StartSubItem(source);
				global::CardDefense.DataProto read = Read(existing, source);
				ProtoReader.EndSubItem(token, source);
				global::CardDefense.DataProto card = read;
				if (card != null)
				{
					result.card1 = card;
				}
				continue;
			}
			case 4:
			{
				if (result == null)
				{
					global::CardDefense.PvpProto created = (result = new global::CardDefense.PvpProto());
					ProtoReader.NoteObject(created, source);
					created.BeforeDeserialization();
				}
				global::CardDefense.DataProto existing = result.card2;
				SubItemToken token = ProtoReader.StartSubItem(source);
				global::CardDefense.DataProto read = Read(existing, source);
				ProtoReader.EndSubItem(token, source);
				global::CardDefense.DataProto card = read;
				if (card != null)
				{
					result.card2 = card;
				}
				continue;
			}
			case 5:
			{
				if (result == null)
				{
					global::CardDefense.PvpProto created = (result = new global::CardDefense.PvpProto());
					ProtoReader.NoteObject(created, source);
					created.BeforeDeserialization();
				}
				global::CardDefense.DataProto existing = result.card3;
				SubItemToken token = ProtoReader.StartSubItem(source);
				global::CardDefense.DataProto read = Read(existing, source);
				ProtoReader.EndSubItem(token, source);
				global::CardDefense.DataProto card = read;
				if (card != null)
				{
					result.card3 = card;
				}
				continue;
			}
			case 6:
			{
				if (result == null)
				{
					global::CardDefense.PvpProto created = (result = new global::CardDefense.PvpProto());
					ProtoReader.NoteObject(created, source);
					created.BeforeDeserialization();
				}
				global::CardDefense.DataProto existing = result.card4;
				SubItemToken token = ProtoReader.StartSubItem(source);
				global::CardDefense.DataProto read = Read(existing, source);
				ProtoReader.EndSubItem(token, source);
				global::CardDefense.DataProto card = read;
				if (card != null)
				{
					result.card4 = card;
				}
				continue;
			}
			}
			// An unknown field number lands here and is skipped after the instance exists, as in
			// the other readers.
			if (result == null)
			{
				global::CardDefense.PvpProto created = (result = new global::CardDefense.PvpProto());
				ProtoReader.NoteObject(created, source);
				created.BeforeDeserialization();
			}
			source.SkipField();
		}
		// Guarantees a non-null PvP object even for an empty sub-message.
		if (result == null)
		{
			global::CardDefense.PvpProto created = (result = new global::CardDefense.PvpProto());
			ProtoReader.NoteObject(created, source);
			created.BeforeDeserialization();
		}
		return result;
	}

	/// <summary>
	/// Writes a battle record's six fields. Ints and the tick count are left out at zero, bool
	/// field 3 appears only when true, and the string field 5 appears only when it is not null.
	/// </summary>
	private static void Write(global::CardDefense.BattleRecordProto that, ProtoWriter writer)
	{
		if (that.GetType() != typeof(global::CardDefense.BattleRecordProto))
		{
			TypeModel.ThrowUnexpectedSubtype(typeof(global::CardDefense.BattleRecordProto), that.GetType());
		}
		int rank = that.rank;
		if (rank != 0)
		{
			ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
			ProtoWriter.WriteInt32(rank, writer);
		}
		int leaderId = that.leaderId;
		if (leaderId != 0)
		{
			ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
			ProtoWriter.WriteInt32(leaderId, writer);
		}
		bool isWin = that.IsWin;
		if (isWin)
		{
			ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);
			ProtoWriter.WriteBoolean(isWin, writer);
		}
		int rankUp = that.rankUp;
		if (rankUp != 0)
		{
			ProtoWriter.WriteFieldHeader(4, WireType.Variant, writer);
			ProtoWriter.WriteInt32(rankUp, writer);
		}
		string name = that.Name;
		// Only null is skipped. An empty string is still written, as tag 0x2A followed by a zero
		// length byte.
		if (name != null)
		{
			ProtoWriter.WriteFieldHeader(5, WireType.String, writer);
			ProtoWriter.WriteString(name, writer);
		}
		long battleTimeTick = that.battleTimeTick;
		// The tick count follows the same int64 varint rule as the pet's time fields: it is
		// omitted at zero and takes ten bytes when negative.
		if (battleTimeTick != 0L)
		{
			ProtoWriter.WriteFieldHeader(6, WireType.Variant, writer);
			ProtoWriter.WriteInt64(battleTimeTick, writer);
		}
	}
}
