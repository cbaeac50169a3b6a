/*
 * Encodes ClientRequestProto, ClientResponseProto and the DataProto family to and from the
 * protobuf wire format, using protobuf-net's ProtoWriter and ProtoReader directly. Requests and
 * responses carry repeated DataProto sub-messages and string-to-string parameter pairs, and each
 * element is written under its own field header as a length-prefixed sub-item. DataProto's writer
 * first emits the concrete subtype as one nested field, numbered 100 or above, and then writes the
 * shared base fields Id, DataKey and TypeFieldNumber. The readers loop over field headers until
 * the end of the message. They create the target object when the first field arrives, append to
 * collections that already exist, and skip any unrecognised field numbers.
 */
using System;
using System.Collections.Generic;
using CardDefense;
using ProtoBuf;
using ProtoBuf.Meta;

public sealed partial class ProtoBufSerializer : ProtoBuf.Meta.TypeModel
{
	private static readonly Dictionary<Type, int> knownTypes;

	/// <summary>
	/// Writes DataList entries as field 1 and parameter pairs as field 2. A null collection writes
	/// nothing, and so does an empty one, so the reader cannot tell them apart.
	/// </summary>
	private static void Write(ClientRequestProto instance, ProtoBuf.ProtoWriter writer)
	{
		// Only the exact type is accepted. A subclass would have fields this writer knows nothing
		// about, so ThrowUnexpectedSubtype aborts instead of silently dropping them.
		if (((object)instance).GetType() != typeof(ClientRequestProto))
		{
			ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(ClientRequestProto), ((object)instance).GetType());
		}
		List<DataProto> dataList = instance.DataList;
		// Field 1 is a repeated field that is not packed. A list of three DataProto values
		// produces three separate field-1 entries, and each one is recursively encoded by the
		// DataProto writer, including its subtype wrapper.
		if (dataList != null)
		{
			List<DataProto> list = dataList;
			using (List<DataProto>.Enumerator enumerator = list.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					DataProto current = enumerator.Current;
					ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
					// StartSubItem reserves the length prefix for the nested message, and
					// EndSubItem fills it in once the element's bytes are known. The two calls
					// must stay paired around the element's Write.
					SubItemToken token = ProtoWriter.StartSubItem(current, writer);
					ProtoBufSerializer.Write(current, writer);
					ProtoWriter.EndSubItem(token, writer);
				}
			}
		}
		Dictionary<string, string> parameters = instance.Parameters;
		// The pairs go out in the dictionary's enumeration order. The wire order of parameters
		// therefore follows the dictionary and not any sorting.
		if (parameters != null)
		{
			Dictionary<string, string> dictionary = parameters;
			using (Dictionary<string, string>.Enumerator enumerator2 = dictionary.GetEnumerator())
			{
				while (enumerator2.MoveNext())
				{
					KeyValuePair<string, string> current2 = enumerator2.Current;
					ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
					// Each KeyValuePair is written as its own nested message holding a key field
					// and a value field. No object is passed because the pair is a struct.
					SubItemToken token2 = ProtoWriter.StartSubItem(null, writer);
					ProtoBufSerializer.Write(current2, writer);
					ProtoWriter.EndSubItem(token2, writer);
				}
			}
		}
	}

	/// <summary>
	/// Fills the given instance, or a new one if it is null. The loop runs until ReadFieldHeader
	/// returns 0, which marks the end of the current message or sub-item.
	/// </summary>
	private static ClientRequestProto Read(ClientRequestProto instance, ProtoReader reader)
	{
		int fieldNumber;
		while ((fieldNumber = reader.ReadFieldHeader()) > 0)
		{
			if (fieldNumber == 1)
			{
				if (instance == null)
				{
					// The instance is created only once some field needs it. NoteObject registers
					// the new object with the reader so that reference tracking stays consistent.
					ClientRequestProto value = new ClientRequestProto();
					ProtoReader.NoteObject(value, reader);
					instance = value;
				}
				// An existing DataList is appended to rather than replaced, so reading into a
				// populated instance merges the incoming elements after the old ones.
				List<DataProto> list = instance.DataList;
				List<DataProto> list2 = list;
				if (list == null)
				{
					list = new List<DataProto>();
				}
				// The do/while consumes every consecutive entry with this field number in one
				// pass. TryReadFieldHeader advances only when the next header has the same number,
				// and otherwise leaves it for the outer loop.
				int num = reader.FieldNumber;
				do
				{
					SubItemToken token = ProtoReader.StartSubItem(reader);
					DataProto item = ProtoBufSerializer.Read((DataProto)null, reader);
					ProtoReader.EndSubItem(token, reader);
					list.Add(item);
				}
				while (reader.TryReadFieldHeader(num));
				// The setter is called only when a new list had to be created. For example, if
				// DataList was null, the new list is assigned; if it already existed, it was
				// filled in place and the setter is skipped.
				list2 = ((object)list2 == list) ? null : list;
				if (list2 != null)
				{
					instance.DataList = list2;
				}
			}
			else if (fieldNumber == 2)
			{
				if (instance == null)
				{
					ClientRequestProto value2 = new ClientRequestProto();
					ProtoReader.NoteObject(value2, reader);
					instance = value2;
				}
				// Parameters follow the same merge rule as DataList: an existing dictionary is
				// reused and new pairs are added to it.
				Dictionary<string, string> parameters = instance.Parameters;
				Dictionary<string, string> dictionary = parameters;
				if (parameters == null)
				{
					parameters = new Dictionary<string, string>();
				}
				int num2 = reader.FieldNumber;
				do
				{
					SubItemToken token2 = ProtoReader.StartSubItem(reader);
					// Each pair is added through ICollection.Add, and Dictionary throws
					// ArgumentException on a key that is already present. Two entries with the
					// same key in the stream, or a key already in a reused dictionary, therefore
					// fail the read.
					KeyValuePair<string, string> pair = Read(default(KeyValuePair<string, string>), reader);
					ProtoReader.EndSubItem(token2, reader);
					((ICollection<KeyValuePair<string, string>>)parameters).Add(pair);
				}
				while (reader.TryReadFieldHeader(num2));
				dictionary = ((object)dictionary == parameters) ? null : parameters;
				if (dictionary != null)
				{
					instance.Parameters = dictionary;
				}
			}
			else
			{
				// Unknown field numbers still cause the instance to be created. SkipField then
				// discards the payload, so fields that are not recognised are not kept on the
				// object.
				if (instance == null)
				{
					ClientRequestProto value3 = new ClientRequestProto();
					ProtoReader.NoteObject(value3, reader);
					instance = value3;
				}
				reader.SkipField();
			}
		}
		// An empty message still yields a new object, so callers never receive null from this
		// reader.
		if (instance == null)
		{
			ClientRequestProto value4 = new ClientRequestProto();
			ProtoReader.NoteObject(value4, reader);
			instance = value4;
		}
		return instance;
	}

	/// <summary>
	/// Writes the result as field 1, DataList as field 2, parameter pairs as field 3 and Message as
	/// field 4.
	/// </summary>
	private static void Write(ClientResponseProto instance, ProtoBuf.ProtoWriter writer)
	{
		if (((object)instance).GetType() != typeof(ClientResponseProto))
		{
			ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(ClientResponseProto), ((object)instance).GetType());
		}
		ClientResponseProto.Result currentResult = instance.CurrentResult;
		// SUCCESS is treated as the default and is not written, so a successful response with no
		// data encodes as an empty message.
		if (currentResult != ClientResponseProto.Result.SUCCESS)
		{
			ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
			ClientResponseProto.Result result = currentResult;
			if (result == ClientResponseProto.Result.SUCCESS)
			{
				ProtoWriter.WriteInt32(0, writer);
			}
			else if (result == ClientResponseProto.Result.GENERIC_ERROR)
			{
				// The enum values are mapped explicitly: GENERIC_ERROR becomes 1 and
				// FAIL_EXCEPTION becomes 2. Any other value of Result makes ThrowEnumException
				// fail the write.
				ProtoWriter.WriteInt32(1, writer);
			}
			else if (result == ClientResponseProto.Result.FAIL_EXCEPTION)
			{
				ProtoWriter.WriteInt32(2, writer);
			}
			else
			{
				ProtoWriter.ThrowEnumException(writer, result);
			}
		}
		List<DataProto> dataList = instance.DataList;
		if (dataList != null)
		{
			List<DataProto> list = dataList;
			using (List<DataProto>.Enumerator enumerator = list.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					DataProto current = enumerator.Current;
					// This is the same element-per-header encoding as in the request, but it uses
					// field 2 here because field 1 holds the result.
					ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
					SubItemToken token = ProtoWriter.StartSubItem(current, writer);
					ProtoBufSerializer.Write(current, writer);
					ProtoWriter.EndSubItem(token, writer);
				}
			}
		}
		Dictionary<string, string> parameters = instance.Parameters;
		if (parameters != null)
		{
			Dictionary<string, string> dictionary = parameters;
			using (Dictionary<string, string>.Enumerator enumerator2 = dictionary.GetEnumerator())
			{
				while (enumerator2.MoveNext())
				{
					KeyValuePair<string, string> current2 = enumerator2.Current;
					ProtoWriter.WriteFieldHeader(3, WireType.String, writer);
					SubItemToken token2 = ProtoWriter.StartSubItem(null, writer);
					ProtoBufSerializer.Write(current2, writer);
					ProtoWriter.EndSubItem(token2, writer);
				}
			}
		}
		// Message is a single nested DataProto, written at most once and only when it is non-null.
		DataProto message = instance.Message;
		if (message != null)
		{
			ProtoWriter.WriteFieldHeader(4, WireType.String, writer);
			SubItemToken token3 = ProtoWriter.StartSubItem(message, writer);
			ProtoBufSerializer.Write(message, writer);
			ProtoWriter.EndSubItem(token3, writer);
		}
	}

	private static ClientResponseProto Read(ClientResponseProto instance, ProtoReader reader)
	{
		// The local is declared outside the loop and each field-1 occurrence overwrites
		// CurrentResult, so the last one in the stream wins. If field 1 is absent, CurrentResult
		// keeps whatever value the instance already holds.
		ClientResponseProto.Result result = default(ClientResponseProto.Result);
		int fieldNumber;
		while ((fieldNumber = reader.ReadFieldHeader()) > 0)
		{
			if (fieldNumber == 1)
			{
				if (instance == null)
				{
					ClientResponseProto value = new ClientResponseProto();
					ProtoReader.NoteObject(value, reader);
					instance = value;
				}
				// The numbers are mapped back to enum values: 0 becomes SUCCESS, 1 GENERIC_ERROR
				// and 2 FAIL_EXCEPTION. A value such as 5 makes ThrowEnumException fail the read.
				int num = reader.ReadInt32();
				if (num == 0)
				{
					result = ClientResponseProto.Result.SUCCESS;
				}
				else if (num == 1)
				{
					result = ClientResponseProto.Result.GENERIC_ERROR;
				}
				else if (num == 2)
				{
					result = ClientResponseProto.Result.FAIL_EXCEPTION;
				}
				else
				{
					reader.ThrowEnumException(typeof(ClientResponseProto.Result), num);
				}
				instance.CurrentResult = result;
			}
			else if (fieldNumber == 2)
			{
				if (instance == null)
				{
					ClientResponseProto value2 = new ClientResponseProto();
					ProtoReader.NoteObject(value2, reader);
					instance = value2;
				}
				List<DataProto> list = instance.DataList;
				List<DataProto> list2 = list;
				if (list == null)
				{
					list = new List<DataProto>();
				}
				int num2 = reader.FieldNumber;
				do
				{
					SubItemToken token2 = ProtoReader.StartSubItem(reader);
					DataProto item = ProtoBufSerializer.Read((DataProto)null, reader);
					ProtoReader.EndSubItem(token2, reader);
					list.Add(item);
				}
				while (reader.TryReadFieldHeader(num2));
				// As in the request reader, DataList is assigned only if this read had to create
				// the list.
				list2 = ((object)list2 == list) ? null : list;
				if (list2 != null)
				{
					instance.DataList = list2;
				}
			}
			else if (fieldNumber == 3)
			{
				if (instance == null)
				{
					ClientResponseProto value3 = new ClientResponseProto();
					ProtoReader.NoteObject(value3, reader);
					instance = value3;
				}
				Dictionary<string, string> parameters = instance.Parameters;
				Dictionary<string, string> dictionary = parameters;
				if (parameters == null)
				{
					parameters = new Dictionary<string, string>();
				}
				int num3 = reader.FieldNumber;
				do
				{
					SubItemToken token3 = ProtoReader.StartSubItem(reader);
					KeyValuePair<string, string> pair = Read(default(KeyValuePair<string, string>), reader);
					ProtoReader.EndSubItem(token3, reader);
					((ICollection<KeyValuePair<string, string>>)parameters).Add(pair);
				}
				while (reader.TryReadFieldHeader(num3));
				// Parameters is assigned only if a new dictionary was made. Duplicate keys throw
				// here just as they do for the request.
				dictionary = ((object)dictionary == parameters) ? null : parameters;
				if (dictionary != null)
				{
					instance.Parameters = dictionary;
				}
			}
			else if (fieldNumber == 4)
			{
				if (instance == null)
				{
					ClientResponseProto value4 = new ClientResponseProto();
					ProtoReader.NoteObject(value4, reader);
					instance = value4;
				}
				// The existing Message is passed into the DataProto reader, so a second field-4
				// entry or a pre-filled instance is merged into the same object rather than
				// replaced.
				DataProto message = instance.Message;
				SubItemToken token = ProtoReader.StartSubItem(reader);
				DataProto value5 = ProtoBufSerializer.Read(message, reader);
				ProtoReader.EndSubItem(token, reader);
				DataProto dataProto = value5;
				// The result is assigned only when it is non-null, which leaves a present Message
				// untouched in that case.
				if (dataProto != null)
				{
					instance.Message = dataProto;
				}
			}
			else
			{
				if (instance == null)
				{
					ClientResponseProto value6 = new ClientResponseProto();
					ProtoReader.NoteObject(value6, reader);
					instance = value6;
				}
				reader.SkipField();
			}
		}
		if (instance == null)
		{
			ClientResponseProto value7 = new ClientResponseProto();
			ProtoReader.NoteObject(value7, reader);
			instance = value7;
		}
		return instance;
	}

	/// <summary>
	/// The BeforeSerialization hook runs before any bytes are written. AfterSerialization runs only
	/// if the whole write completes without throwing.
	/// </summary>
	private static void Write(DataProto instance, ProtoBuf.ProtoWriter writer)
	{
		instance.BeforeSerialization();
		// Only one subtype branch is taken and the first matching is test wins. If one listed type
		// derives from another, the check that comes earlier decides which field number and writer
		// are used.
		if (instance is PlayerProto)
		{
			// For example, a PlayerProto produces field 100 holding PlayerProto's own fields as a
			// nested message. It is followed in the outer message by the shared Id, DataKey and
			// TypeFieldNumber fields.
			ProtoWriter.WriteFieldHeader(100, WireType.String, writer);
			SubItemToken token = ProtoWriter.StartSubItem(null, writer);
			ProtoBufSerializer.Write((PlayerProto)instance, writer);
			ProtoWriter.EndSubItem(token, writer);
		}
		else if (instance is OwnCardProto)
		{
			ProtoWriter.WriteFieldHeader(101, WireType.String, writer);
			SubItemToken token2 = ProtoWriter.StartSubItem(null, writer);
			ProtoBufSerializer.Write((OwnCardProto)instance, writer);
			ProtoWriter.EndSubItem(token2, writer);
		}
		else if (instance is OwnItemProto)
		{
			ProtoWriter.WriteFieldHeader(102, WireType.String, writer);
			SubItemToken token3 = ProtoWriter.StartSubItem(null, writer);
			ProtoBufSerializer.Write((OwnItemProto)instance, writer);
			ProtoWriter.EndSubItem(token3, writer);
		}
		else if (instance is FormationProto)
		{
			ProtoWriter.WriteFieldHeader(103, WireType.String, writer);
			SubItemToken token4 = ProtoWriter.StartSubItem(null, writer);
			ProtoBufSerializer.Write((FormationProto)instance, writer);
			ProtoWriter.EndSubItem(token4, writer);
		}
		else if (instance is ItemBaffAbilityProto)
		{
			ProtoWriter.WriteFieldHeader(104, WireType.String, writer);
			SubItemToken token5 = ProtoWriter.StartSubItem(null, writer);
			ProtoBufSerializer.Write((ItemBaffAbilityProto)instance, writer);
			ProtoWriter.EndSubItem(token5, writer);
		}
		else if (instance is ShopCommodityProto)
		{
			ProtoWriter.WriteFieldHeader(105, WireType.String, writer);
			SubItemToken token6 = ProtoWriter.StartSubItem(null, writer);
			ProtoBufSerializer.Write((ShopCommodityProto)instance, writer);
			ProtoWriter.EndSubItem(token6, writer);
		}
		else if (instance is FriendNotificationProto)
		{
			ProtoWriter.WriteFieldHeader(111, WireType.String, writer);
			SubItemToken token7 = ProtoWriter.StartSubItem(null, writer);
			ProtoBufSerializer.Write((FriendNotificationProto)instance, writer);
			ProtoWriter.EndSubItem(token7, writer);
		}
		else if (instance is FriendProto)
		{
			ProtoWriter.WriteFieldHeader(112, WireType.String, writer);
			SubItemToken token8 = ProtoWriter.StartSubItem(null, writer);
			ProtoBufSerializer.Write((FriendProto)instance, writer);
			ProtoWriter.EndSubItem(token8, writer);
		}
		else if (instance is FriendGatherHeartProto)
		{
			ProtoWriter.WriteFieldHeader(113, WireType.String, writer);
			SubItemToken token9 = ProtoWriter.StartSubItem(null, writer);
			ProtoBufSerializer.Write((FriendGatherHeartProto)instance, writer);
			ProtoWriter.EndSubItem(token9, writer);
		}
		else if (instance is FightFriendProto)
		{
			ProtoWriter.WriteFieldHeader(114, WireType.String, writer);
			SubItemToken token10 = ProtoWriter.StartSubItem(null, writer);
			ProtoBufSerializer.Write((FightFriendProto)instance, writer);
			ProtoWriter.EndSubItem(token10, writer);
		}
		else if (instance is ClanProto)
		{
			ProtoWriter.WriteFieldHeader(120, WireType.String, writer);
			SubItemToken token11 = ProtoWriter.StartSubItem(null, writer);
			ProtoBufSerializer.Write((ClanProto)instance, writer);
			ProtoWriter.EndSubItem(token11, writer);
		}
		else if (instance is QuestProto)
		{
			ProtoWriter.WriteFieldHeader(121, WireType.String, writer);
			SubItemToken token12 = ProtoWriter.StartSubItem(null, writer);
			ProtoBufSerializer.Write((QuestProto)instance, writer);
			ProtoWriter.EndSubItem(token12, writer);
		}
		else if (instance is GatherQuestProto)
		{
			ProtoWriter.WriteFieldHeader(122, WireType.String, writer);
			SubItemToken token13 = ProtoWriter.StartSubItem(null, writer);
			ProtoBufSerializer.Write((GatherQuestProto)instance, writer);
			ProtoWriter.EndSubItem(token13, writer);
		}
		else if (instance is RoadProto)
		{
			ProtoWriter.WriteFieldHeader(123, WireType.String, writer);
			SubItemToken token14 = ProtoWriter.StartSubItem(null, writer);
			ProtoBufSerializer.Write((RoadProto)instance, writer);
			ProtoWriter.EndSubItem(token14, writer);
		}
		else if (instance is AwardsCalendarProto)
		{
			ProtoWriter.WriteFieldHeader(124, WireType.String, writer);
			SubItemToken token15 = ProtoWriter.StartSubItem(null, writer);
			ProtoBufSerializer.Write((AwardsCalendarProto)instance, writer);
			ProtoWriter.EndSubItem(token15, writer);
		}
		else if (instance is CityProto)
		{
			ProtoWriter.WriteFieldHeader(125, WireType.String, writer);
			SubItemToken token16 = ProtoWriter.StartSubItem(null, writer);
			ProtoBufSerializer.Write((CityProto)instance, writer);
			ProtoWriter.EndSubItem(token16, writer);
		}
		else if (instance is PvpProto)
		{
			ProtoWriter.WriteFieldHeader(126, WireType.String, writer);
			SubItemToken token17 = ProtoWriter.StartSubItem(null, writer);
			ProtoBufSerializer.Write((PvpProto)instance, writer);
			ProtoWriter.EndSubItem(token17, writer);
		}
		else if (instance is BattleRecordProto)
		{
			ProtoWriter.WriteFieldHeader(127, WireType.String, writer);
			SubItemToken token18 = ProtoWriter.StartSubItem(null, writer);
			ProtoBufSerializer.Write((BattleRecordProto)instance, writer);
			ProtoWriter.EndSubItem(token18, writer);
		}
		else if (instance is PetProto)
		{
			ProtoWriter.WriteFieldHeader(128, WireType.String, writer);
			SubItemToken token19 = ProtoWriter.StartSubItem(null, writer);
			ProtoBufSerializer.Write((PetProto)instance, writer);
			ProtoWriter.EndSubItem(token19, writer);
		}
		else if (instance is FarmProto)
		{
			ProtoWriter.WriteFieldHeader(129, WireType.String, writer);
			SubItemToken token20 = ProtoWriter.StartSubItem(null, writer);
			ProtoBufSerializer.Write((FarmProto)instance, writer);
			ProtoWriter.EndSubItem(token20, writer);
		}
		else if (instance is LongBattleCharacterProto)
		{
			ProtoWriter.WriteFieldHeader(130, WireType.String, writer);
			SubItemToken token21 = ProtoWriter.StartSubItem(null, writer);
			ProtoBufSerializer.Write((LongBattleCharacterProto)instance, writer);
			ProtoWriter.EndSubItem(token21, writer);
		}
		else if (instance is VipProto)
		{
			ProtoWriter.WriteFieldHeader(131, WireType.String, writer);
			SubItemToken token22 = ProtoWriter.StartSubItem(null, writer);
			ProtoBufSerializer.Write((VipProto)instance, writer);
			ProtoWriter.EndSubItem(token22, writer);
		}
		else if (instance is QuestTreasureProto)
		{
			ProtoWriter.WriteFieldHeader(132, WireType.String, writer);
			SubItemToken token23 = ProtoWriter.StartSubItem(null, writer);
			ProtoBufSerializer.Write((QuestTreasureProto)instance, writer);
			ProtoWriter.EndSubItem(token23, writer);
		}
		else if (instance is SpecialSwitchProto)
		{
			ProtoWriter.WriteFieldHeader(133, WireType.String, writer);
			SubItemToken token24 = ProtoWriter.StartSubItem(null, writer);
			ProtoBufSerializer.Write((SpecialSwitchProto)instance, writer);
			ProtoWriter.EndSubItem(token24, writer);
		}
		else if (instance is ChatProto)
		{
			ProtoWriter.WriteFieldHeader(134, WireType.String, writer);
			SubItemToken token25 = ProtoWriter.StartSubItem(null, writer);
			ProtoBufSerializer.Write((ChatProto)instance, writer);
			ProtoWriter.EndSubItem(token25, writer);
		}
		else if (instance is MailProto)
		{
			// The subtype field numbers fall in groups: 100-105, 111-114, 120-134, then 201,
			// 211-213, 221, 1001 and 1030. A reader must use the same numbers to rebuild the right
			// subtype.
			ProtoWriter.WriteFieldHeader(201, WireType.String, writer);
			SubItemToken token26 = ProtoWriter.StartSubItem(null, writer);
			ProtoBufSerializer.Write((MailProto)instance, writer);
			ProtoWriter.EndSubItem(token26, writer);
		}
		else if (instance is IABItemPurchaseProto)
		{
			ProtoWriter.WriteFieldHeader(211, WireType.String, writer);
			SubItemToken token27 = ProtoWriter.StartSubItem(null, writer);
			ProtoBufSerializer.Write((IABItemPurchaseProto)instance, writer);
			ProtoWriter.EndSubItem(token27, writer);
		}
		else if (instance is IABItemPurchaseResultProto)
		{
			ProtoWriter.WriteFieldHeader(212, WireType.String, writer);
			SubItemToken token28 = ProtoWriter.StartSubItem(null, writer);
			ProtoBufSerializer.Write((IABItemPurchaseResultProto)instance, writer);
			ProtoWriter.EndSubItem(token28, writer);
		}
		else if (instance is IABPlayerInfoProto)
		{
			ProtoWriter.WriteFieldHeader(213, WireType.String, writer);
			SubItemToken token29 = ProtoWriter.StartSubItem(null, writer);
			ProtoBufSerializer.Write((IABPlayerInfoProto)instance, writer);
			ProtoWriter.EndSubItem(token29, writer);
		}
		else if (instance is AnnouncementProto)
		{
			ProtoWriter.WriteFieldHeader(221, WireType.String, writer);
			SubItemToken token30 = ProtoWriter.StartSubItem(null, writer);
			ProtoBufSerializer.Write((AnnouncementProto)instance, writer);
			ProtoWriter.EndSubItem(token30, writer);
		}
		else if (instance is ExceptionWithMessageIdProto)
		{
			ProtoWriter.WriteFieldHeader(1001, WireType.String, writer);
			SubItemToken token31 = ProtoWriter.StartSubItem(null, writer);
			ProtoBufSerializer.Write((ExceptionWithMessageIdProto)instance, writer);
			ProtoWriter.EndSubItem(token31, writer);
		}
		else if (instance is FormationPositionProto)
		{
			ProtoWriter.WriteFieldHeader(1030, WireType.String, writer);
			SubItemToken token32 = ProtoWriter.StartSubItem(null, writer);
			ProtoBufSerializer.Write((FormationPositionProto)instance, writer);
			ProtoWriter.EndSubItem(token32, writer);
		}
		else if (((object)instance).GetType() != typeof(DataProto))
		{
			ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(DataProto), ((object)instance).GetType());
		}
		long id = instance.Id;
		// An Id of 0 is not written, so the reader leaves Id at its default.
		if (id != 0L)
		{
			ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
			ProtoWriter.WriteInt64(id, writer);
		}
		string dataKey = instance.DataKey;
		// Only a null DataKey is omitted; an empty string is non-null and is written as a
		// zero-length field 2.
		if (dataKey != null)
		{
			ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
			ProtoWriter.WriteString(dataKey, writer);
		}
		int typeFieldNumber = instance.TypeFieldNumber;
		// A TypeFieldNumber of 0 is omitted in the same way as a zero Id.
		if (typeFieldNumber != 0)
		{
			ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);
			ProtoWriter.WriteInt32(typeFieldNumber, writer);
		}
		instance.AfterSerialization();
	}
}
