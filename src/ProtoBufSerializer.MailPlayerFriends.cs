/*
 * Converts the mail, player, announcement and friend-list message types to and from the protobuf
 * wire format by calling the protobuf-net ProtoWriter and ProtoReader primitives directly, with
 * one Write overload and usually one Read overload per type. Each Write emits its fields in
 * ascending field-number order and skips null references and default-valued scalars. Each Read
 * loops over field headers and creates the target object when it reads the first header. It
 * registers the new object with NoteObject and runs its DataProto BeforeDeserialization hook
 * before assigning any field. Nested messages and list items are handed to the Write or Read
 * overload for their type, and each is bracketed by a StartSubItem/EndSubItem token pair so it is
 * length-delimited inside its parent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ProtoBuf;
using ProtoBuf.Meta;

public sealed partial class ProtoBufSerializer : TypeModel
{
	/// <summary>
	/// Writes the two optional nested results as length-delimited fields 1 and 2. A null property
	/// emits nothing, so a MailProto with both results null serializes to zero bytes.
	/// </summary>
	private static void Write(global::CardDefense.MailProto obj, ProtoBuf.ProtoWriter writer)
	{
		// The check uses exact type equality, so any subclass of MailProto is rejected here,
		// because this writer has no field to carry subtype data.
		if (obj.GetType() != typeof(global::CardDefense.MailProto))
		{
			TypeModel.ThrowUnexpectedSubtype(typeof(global::CardDefense.MailProto), obj.GetType());
		}
		global::CardDefense.MailProto.GetMailListResult mailList = obj.GetMailListResultData;
		if (mailList != null)
		{
			// The header must come before StartSubItem. The returned token has to be passed to the
			// matching EndSubItem, which closes the length-delimited block around whatever the
			// nested Write emits.
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, writer);
			global::ProtoBuf.SubItemToken mailListToken = global::ProtoBuf.ProtoWriter.StartSubItem(mailList, writer);
			Write(mailList, writer);
			global::ProtoBuf.ProtoWriter.EndSubItem(mailListToken, writer);
		};
		global::CardDefense.MailProto.AcceptSingleTypeMailResult acceptResult = obj.AcceptSingleTypeMailResultData;
		if (acceptResult != null)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.String, writer);
			global::ProtoBuf.SubItemToken acceptResultToken = global::ProtoBuf.ProtoWriter.StartSubItem(acceptResult, writer);
			Write(acceptResult, writer);
			global::ProtoBuf.ProtoWriter.EndSubItem(acceptResultToken, writer);
		};
	}
	/// <summary>
	/// Returns obj filled in from the stream, or a new MailProto if obj is null. The nested results
	/// are merged into the instances obj already holds rather than replaced.
	/// </summary>
	private static global::CardDefense.MailProto Read(global::CardDefense.MailProto obj, global::ProtoBuf.ProtoReader reader)
	{
		int field;
		// ReadFieldHeader returns 0 at the end of the current message or sub-item, which ends the
		// loop. Inside a nested call, that is the end of the block opened by the caller's
		// StartSubItem.
		while ((field = reader.ReadFieldHeader()) > 0)
		{
			switch (field)
			{
			// Unknown field numbers are skipped, but the object is still created first. A stream
			// holding only unknown fields therefore still yields a registered, hook-initialised
			// MailProto.
			default:
			{
				if (obj == null)
				{
					// The object is registered with the reader before any field is assigned.
					// MailProto is used through its DataProto base so that BeforeDeserialization
					// runs on the empty instance.
					global::CardDefense.MailProto created = new global::CardDefense.MailProto();
					global::ProtoBuf.ProtoReader.NoteObject(created, reader);
					global::CardDefense.DataProto dataProto = created as global::CardDefense.DataProto;
					dataProto.BeforeDeserialization();
					obj = created;
				}
				reader.SkipField();
				break;
			}
			case 1:
			{
				if (obj == null)
				{
					global::CardDefense.MailProto created = new global::CardDefense.MailProto();
					global::ProtoBuf.ProtoReader.NoteObject(created, reader);
					global::CardDefense.DataProto dataProto = created as global::CardDefense.DataProto;
					dataProto.BeforeDeserialization();
					obj = created;
				}
				// Passing the current value lets a repeated field 1 merge into the same
				// GetMailListResult instance. When the property is null, the nested Read creates a
				// fresh instance.
				global::CardDefense.MailProto.GetMailListResult mailList = obj.GetMailListResultData;
				global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
				mailList = Read(mailList, reader);
				global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
				// Only a non-null result is stored, so an existing value is never overwritten with
				// null.
				if ((object)mailList != null)
				{
					obj.GetMailListResultData = mailList;
				}
				break;
			}
			case 2:
			{
				if (obj == null)
				{
					global::CardDefense.MailProto created = new global::CardDefense.MailProto();
					global::ProtoBuf.ProtoReader.NoteObject(created, reader);
					global::CardDefense.DataProto dataProto = created as global::CardDefense.DataProto;
					dataProto.BeforeDeserialization();
					obj = created;
				}
				global::CardDefense.MailProto.AcceptSingleTypeMailResult acceptResult = obj.AcceptSingleTypeMailResultData;
				global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
				acceptResult = Read(acceptResult, reader);
				global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
				if ((object)acceptResult != null)
				{
					obj.AcceptSingleTypeMailResultData = acceptResult;
				}
				break;
			}
			}
		}
		// This covers a stream with no fields at all, such as an empty sub-item, so the method
		// never returns null.
		if (obj == null)
		{
			global::CardDefense.MailProto created = new global::CardDefense.MailProto();
			global::ProtoBuf.ProtoReader.NoteObject(created, reader);
			global::CardDefense.DataProto dataProto = created as global::CardDefense.DataProto;
			dataProto.BeforeDeserialization();
			obj = created;
		}
		return obj;
	}
	/// <summary>
	/// Writes a PlayerProto, including the TestSuperChildProto subtype. The subtype's own fields go
	/// inside a length-delimited field 100, and the base-class fields follow at the outer level.
	/// </summary>
	private static void Write(global::CardDefense.PlayerProto obj, ProtoBuf.ProtoWriter writer)
	{
		global::CardDefense.TestSuperChildProto child = obj as global::CardDefense.TestSuperChildProto;
		// The subtype block is written before any base field. That ordering lets Read see field
		// 100 first and create the derived object before base fields are assigned.
		if (obj is global::CardDefense.TestSuperChildProto)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(100, global::ProtoBuf.WireType.String, writer);
			// Null is passed as the instance here, unlike the nested-message calls elsewhere in
			// this file, which pass the object being written.
			global::ProtoBuf.SubItemToken childToken = global::ProtoBuf.ProtoWriter.StartSubItem(null, writer);
			Write(child, writer);
			global::ProtoBuf.ProtoWriter.EndSubItem(childToken, writer);
		}
		else
		{
			// Any subclass other than TestSuperChildProto is rejected, since there is no field
			// number for it.
			if (obj.GetType() != typeof(global::CardDefense.PlayerProto))
			{
				TypeModel.ThrowUnexpectedSubtype(typeof(global::CardDefense.PlayerProto), obj.GetType());
			}
		}
		// Strings are skipped only when null, so an empty string is still written as field 1 with
		// zero length and reads back as empty rather than unset.
		string account = obj.Account;
		if (account != null)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, writer);
			global::ProtoBuf.ProtoWriter.WriteString(account, writer);
		};
		string salt = obj.Salt;
		if (salt != null)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.String, writer);
			global::ProtoBuf.ProtoWriter.WriteString(salt, writer);
		};
		string deviceId = obj.DeviceId;
		if (deviceId != null)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.String, writer);
			global::ProtoBuf.ProtoWriter.WriteString(deviceId, writer);
		};
		string name = obj.Name;
		if (name != null)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.String, writer);
			global::ProtoBuf.ProtoWriter.WriteString(name, writer);
		};
		string nickName = obj.NickName;
		if (nickName != null)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(5, global::ProtoBuf.WireType.String, writer);
			global::ProtoBuf.ProtoWriter.WriteString(nickName, writer);
		};
		string openId = obj.OpenId;
		if (openId != null)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(6, global::ProtoBuf.WireType.String, writer);
			global::ProtoBuf.ProtoWriter.WriteString(openId, writer);
		};
		// Scalars equal to their default are not written. For example, Rank 0 produces no bytes,
		// and on read the property keeps whatever value the constructor or BeforeDeserialization
		// gave it.
		int openIdTypeCode = obj.OpenIdTypeCode;
		if (openIdTypeCode != default(int))
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(7, global::ProtoBuf.WireType.Variant, writer);
			global::ProtoBuf.ProtoWriter.WriteInt32(openIdTypeCode, writer);
		};
		long lastLoginUnixTime = obj.LastLoginUnixTime;
		// Both int and long values use the Variant wire type. The field number, not the wire type,
		// tells Read whether to call ReadInt32 or ReadInt64.
		if (lastLoginUnixTime != default(long))
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(8, global::ProtoBuf.WireType.Variant, writer);
			global::ProtoBuf.ProtoWriter.WriteInt64(lastLoginUnixTime, writer);
		};
		// Field numbers jump from 8 to 11. Read has no case for 9 or 10 either, so such fields in
		// a stream fall into its default branch and are skipped.
		int rank = obj.Rank;
		if (rank != default(int))
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(11, global::ProtoBuf.WireType.Variant, writer);
			global::ProtoBuf.ProtoWriter.WriteInt32(rank, writer);
		};
		int guild = obj.Guild;
		if (guild != default(int))
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(12, global::ProtoBuf.WireType.Variant, writer);
			global::ProtoBuf.ProtoWriter.WriteInt32(guild, writer);
		};
		int expTotal = obj.ExpTotal;
		if (expTotal != default(int))
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(13, global::ProtoBuf.WireType.Variant, writer);
			global::ProtoBuf.ProtoWriter.WriteInt32(expTotal, writer);
		};
		int exp = obj.Exp;
		if (exp != default(int))
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(14, global::ProtoBuf.WireType.Variant, writer);
			global::ProtoBuf.ProtoWriter.WriteInt32(exp, writer);
		};
		// Booleans follow the same default rule, so only true is written. A false value is
		// indistinguishable on the wire from an absent field.
		bool hasPassTutorial1 = obj.HasPassTutorial1;
		if (hasPassTutorial1 != default(bool))
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(15, global::ProtoBuf.WireType.Variant, writer);
			global::ProtoBuf.ProtoWriter.WriteBoolean(hasPassTutorial1, writer);
		};
		long playerAdvancedFeaturesId = obj.PlayerAdvancedFeaturesId;
		if (playerAdvancedFeaturesId != default(long))
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(16, global::ProtoBuf.WireType.Variant, writer);
			global::ProtoBuf.ProtoWriter.WriteInt64(playerAdvancedFeaturesId, writer);
		};
		long formationId = obj.FormationId;
		if (formationId != default(long))
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(17, global::ProtoBuf.WireType.Variant, writer);
			global::ProtoBuf.ProtoWriter.WriteInt64(formationId, writer);
		};
		int expandCardWarehouse = obj.ExpandCardWarehouse;
		if (expandCardWarehouse != default(int))
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(18, global::ProtoBuf.WireType.Variant, writer);
			global::ProtoBuf.ProtoWriter.WriteInt32(expandCardWarehouse, writer);
		};
		int expandItemWarehouse = obj.ExpandItemWarehouse;
		if (expandItemWarehouse != default(int))
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(19, global::ProtoBuf.WireType.Variant, writer);
			global::ProtoBuf.ProtoWriter.WriteInt32(expandItemWarehouse, writer);
		};
		int nextClan = obj.NextClan;
		if (nextClan != default(int))
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(20, global::ProtoBuf.WireType.Variant, writer);
			global::ProtoBuf.ProtoWriter.WriteInt32(nextClan, writer);
		};
		int currentMain = obj.CurrentMain;
		if (currentMain != default(int))
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(21, global::ProtoBuf.WireType.Variant, writer);
			global::ProtoBuf.ProtoWriter.WriteInt32(currentMain, writer);
		};
		bool didLongBattle = obj.DidLongBattle;
		if (didLongBattle != default(bool))
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(22, global::ProtoBuf.WireType.Variant, writer);
			global::ProtoBuf.ProtoWriter.WriteBoolean(didLongBattle, writer);
		};
	}
	/// <summary>
	/// Returns obj filled from the stream, or a new PlayerProto if obj is null. Field 100 can
	/// switch the result to a TestSuperChildProto, so callers must use the returned reference
	/// rather than the one they passed in.
	/// </summary>
	private static global::CardDefense.PlayerProto Read(global::CardDefense.PlayerProto obj, global::ProtoBuf.ProtoReader reader)
	{
		int field;
		while ((field = reader.ReadFieldHeader()) > 0)
		{
			switch (field)
			{
			// Unknown fields, including numbers 9 and 10, are skipped after making sure an object
			// exists.
			default:
				{
					if (obj == null)
					{
						global::CardDefense.PlayerProto created = new global::CardDefense.PlayerProto();
						global::ProtoBuf.ProtoReader.NoteObject(created, reader);
						global::CardDefense.DataProto dataProto = created as global::CardDefense.DataProto;
						dataProto.BeforeDeserialization();
						obj = created;
					}
					reader.SkipField();
					break;
				}
			case 1:
				{
					if (obj == null)
					{
						global::CardDefense.PlayerProto created = new global::CardDefense.PlayerProto();
						global::ProtoBuf.ProtoReader.NoteObject(created, reader);
						global::CardDefense.DataProto dataProto = created as global::CardDefense.DataProto;
						dataProto.BeforeDeserialization();
						obj = created;
					}
					// A null string is not assigned, so the property keeps its previous value in
					// that case.
					string value = reader.ReadString();
					if (value != null)
					{
						obj.Account = value;
					};
					break;
				}
			case 2:
				{
					if (obj == null)
					{
						global::CardDefense.PlayerProto created = new global::CardDefense.PlayerProto();
						global::ProtoBuf.ProtoReader.NoteObject(created, reader);
						global::CardDefense.DataProto dataProto = created as global::CardDefense.DataProto;
						dataProto.BeforeDeserialization();
						obj = created;
					}
					string value = reader.ReadString();
					if (value != null)
					{
						obj.Salt = value;
					};
					break;
				}
			case 3:
				{
					if (obj == null)
					{
						global::CardDefense.PlayerProto created = new global::CardDefense.PlayerProto();
						global::ProtoBuf.ProtoReader.NoteObject(created, reader);
						global::CardDefense.DataProto dataProto = created as global::CardDefense.DataProto;
						dataProto.BeforeDeserialization();
						obj = created;
					}
					string value = reader.ReadString();
					if (value != null)
					{
						obj.DeviceId = value;
					};
					break;
				}
			case 4:
				{
					if (obj == null)
					{
						global::CardDefense.PlayerProto created = new global::CardDefense.PlayerProto();
						global::ProtoBuf.ProtoReader.NoteObject(created, reader);
						global::CardDefense.DataProto dataProto = created as global::CardDefense.DataProto;
						dataProto.BeforeDeserialization();
						obj = created;
					}
					string value = reader.ReadString();
					if (value != null)
					{
						obj.Name = value;
					};
					break;
				}
			case 5:
				{
					if (obj == null)
					{
						global::CardDefense.PlayerProto created = new global::CardDefense.PlayerProto();
						global::ProtoBuf.ProtoReader.NoteObject(created, reader);
						global::CardDefense.DataProto dataProto = created as global::CardDefense.DataProto;
						dataProto.BeforeDeserialization();
						obj = created;
					}
					string value = reader.ReadString();
					if (value != null)
					{
						obj.NickName = value;
					};
					break;
				}
			case 6:
				{
					if (obj == null)
					{
						global::CardDefense.PlayerProto created = new global::CardDefense.PlayerProto();
						global::ProtoBuf.ProtoReader.NoteObject(created, reader);
						global::CardDefense.DataProto dataProto = created as global::CardDefense.DataProto;
						dataProto.BeforeDeserialization();
						obj = created;
					}
					string value = reader.ReadString();
					if (value != null)
					{
						obj.OpenId = value;
					};
					break;
				}
			case 7:
				{
					if (obj == null)
					{
						global::CardDefense.PlayerProto created = new global::CardDefense.PlayerProto();
						global::ProtoBuf.ProtoReader.NoteObject(created, reader);
						global::CardDefense.DataProto dataProto = created as global::CardDefense.DataProto;
						dataProto.BeforeDeserialization();
						obj = created;
					}
					// Unlike the writer, the reader assigns scalars unconditionally. A 0 that is
					// present on the wire overwrites the current value.
					int value = reader.ReadInt32();
					obj.OpenIdTypeCode = value;
					break;
				}
			case 8:
				{
					if (obj == null)
					{
						global::CardDefense.PlayerProto created = new global::CardDefense.PlayerProto();
						global::ProtoBuf.ProtoReader.NoteObject(created, reader);
						global::CardDefense.DataProto dataProto = created as global::CardDefense.DataProto;
						dataProto.BeforeDeserialization();
						obj = created;
					}
					long value = reader.ReadInt64();
					obj.LastLoginUnixTime = value;
					break;
				}
			case 11:
				{
					if (obj == null)
					{
						global::CardDefense.PlayerProto created = new global::CardDefense.PlayerProto();
						global::ProtoBuf.ProtoReader.NoteObject(created, reader);
						global::CardDefense.DataProto dataProto = created as global::CardDefense.DataProto;
						dataProto.BeforeDeserialization();
						obj = created;
					}
					int value = reader.ReadInt32();
					obj.Rank = value;
					break;
				}
			case 12:
				{
					if (obj == null)
					{
						global::CardDefense.PlayerProto created = new global::CardDefense.PlayerProto();
						global::ProtoBuf.ProtoReader.NoteObject(created, reader);
						global::CardDefense.DataProto dataProto = created as global::CardDefense.DataProto;
						dataProto.BeforeDeserialization();
						obj = created;
					}
					int value = reader.ReadInt32();
					obj.Guild = value;
					break;
				}
			case 13:
				{
					if (obj == null)
					{
						global::CardDefense.PlayerProto created = new global::CardDefense.PlayerProto();
						global::ProtoBuf.ProtoReader.NoteObject(created, reader);
						global::CardDefense.DataProto dataProto = created as global::CardDefense.DataProto;
						dataProto.BeforeDeserialization();
						obj = created;
					}
					int value = reader.ReadInt32();
					obj.ExpTotal = value;
					break;
				}
			case 14:
				{
					if (obj == null)
					{
						global::CardDefense.PlayerProto created = new global::CardDefense.PlayerProto();
						global::ProtoBuf.ProtoReader.NoteObject(created, reader);
						global::CardDefense.DataProto dataProto = created as global::CardDefense.DataProto;
						dataProto.BeforeDeserialization();
						obj = created;
					}
					int value = reader.ReadInt32();
					obj.Exp = value;
					break;
				}
			case 15:
				{
					if (obj == null)
					{
						global::CardDefense.PlayerProto created = new global::CardDefense.PlayerProto();
						global::ProtoBuf.ProtoReader.NoteObject(created, reader);
						global::CardDefense.DataProto dataProto = created as global::CardDefense.DataProto;
						dataProto.BeforeDeserialization();
						obj = created;
					}
					// ReadBoolean is used for the Variant-encoded bool that Write emits for field
					// 15.
					bool value = reader.ReadBoolean();
					obj.HasPassTutorial1 = value;
					break;
				}
			case 16:
				{
					if (obj == null)
					{
						global::CardDefense.PlayerProto created = new global::CardDefense.PlayerProto();
						global::ProtoBuf.ProtoReader.NoteObject(created, reader);
						global::CardDefense.DataProto dataProto = created as global::CardDefense.DataProto;
						dataProto.BeforeDeserialization();
						obj = created;
					}
					long value = reader.ReadInt64();
					obj.PlayerAdvancedFeaturesId = value;
					break;
				}
			case 17:
				{
					if (obj == null)
					{
						global::CardDefense.PlayerProto created = new global::CardDefense.PlayerProto();
						global::ProtoBuf.ProtoReader.NoteObject(created, reader);
						global::CardDefense.DataProto dataProto = created as global::CardDefense.DataProto;
						dataProto.BeforeDeserialization();
						obj = created;
					}
					long value = reader.ReadInt64();
					obj.FormationId = value;
					break;
				}
			case 18:
				{
					if (obj == null)
					{
						global::CardDefense.PlayerProto created = new global::CardDefense.PlayerProto();
						global::ProtoBuf.ProtoReader.NoteObject(created, reader);
						global::CardDefense.DataProto dataProto = created as global::CardDefense.DataProto;
						dataProto.BeforeDeserialization();
						obj = created;
					}
					int value = reader.ReadInt32();
					obj.ExpandCardWarehouse = value;
					break;
				}
			case 19:
				{
					if (obj == null)
					{
						global::CardDefense.PlayerProto created = new global::CardDefense.PlayerProto();
						global::ProtoBuf.ProtoReader.NoteObject(created, reader);
						global::CardDefense.DataProto dataProto = created as global::CardDefense.DataProto;
						dataProto.BeforeDeserialization();
						obj = created;
					}
					int value = reader.ReadInt32();
					obj.ExpandItemWarehouse = value;
					break;
				}
			case 20:
				{
					if (obj == null)
					{
						global::CardDefense.PlayerProto created = new global::CardDefense.PlayerProto();
						global::ProtoBuf.ProtoReader.NoteObject(created, reader);
						global::CardDefense.DataProto dataProto = created as global::CardDefense.DataProto;
						dataProto.BeforeDeserialization();
						obj = created;
					}
					int value = reader.ReadInt32();
					obj.NextClan = value;
					break;
				}
			case 21:
				{
					if (obj == null)
					{
						global::CardDefense.PlayerProto created = new global::CardDefense.PlayerProto();
						global::ProtoBuf.ProtoReader.NoteObject(created, reader);
						global::CardDefense.DataProto dataProto = created as global::CardDefense.DataProto;
						dataProto.BeforeDeserialization();
						obj = created;
					}
					int value = reader.ReadInt32();
					obj.CurrentMain = value;
					break;
				}
			case 22:
				{
					if (obj == null)
					{
						global::CardDefense.PlayerProto created = new global::CardDefense.PlayerProto();
						global::ProtoBuf.ProtoReader.NoteObject(created, reader);
						global::CardDefense.DataProto dataProto = created as global::CardDefense.DataProto;
						dataProto.BeforeDeserialization();
						obj = created;
					}
					bool value = reader.ReadBoolean();
					obj.DidLongBattle = value;
					break;
				}
			// This case handles the subtype block. If a plain PlayerProto was already created
			// because base fields came first, a new TestSuperChildProto is made and
			// ProtoReader.Merge is called with the existing obj and the child. The reassigned obj
			// is then used for the cast and subtype Read below.
			case 100:
				{
					if ((obj != null) && !(obj is global::CardDefense.TestSuperChildProto))
					{
						global::CardDefense.TestSuperChildProto child = new global::CardDefense.TestSuperChildProto();
						global::ProtoBuf.ProtoReader.NoteObject(child, reader);
						global::CardDefense.DataProto childData = child as global::CardDefense.DataProto;
						childData.BeforeDeserialization();
						// The child is registered and its hook run before Merge, just as a freshly
						// created base object is. The cast holds because Merge is given the
						// TestSuperChildProto as its target.
						obj = (global::CardDefense.PlayerProto)global::ProtoBuf.ProtoReader.Merge(reader, obj, child);
					}
					// At this point obj is either null or a TestSuperChildProto, so the cast
					// cannot fail. When obj is null the cast yields null, and the subtype Read
					// creates the instance itself.
					global::CardDefense.TestSuperChildProto subType = (global::CardDefense.TestSuperChildProto)obj;
					global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
					subType = Read(subType, reader);
					global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
					// Example trace: for a stream of field 100 and then field 1, obj starts null.
					// The subtype Read creates a TestSuperChildProto, obj becomes that child, and
					// field 1 then sets Account on the child.
					obj = subType;
					break;
				}
			}
		}
		// This covers a stream with no fields, so the result is never null. Without field 100 it
		// is always the plain base type.
		if (obj == null)
		{
			global::CardDefense.PlayerProto created = new global::CardDefense.PlayerProto();
			global::ProtoBuf.ProtoReader.NoteObject(created, reader);
			global::CardDefense.DataProto dataProto = created as global::CardDefense.DataProto;
			dataProto.BeforeDeserialization();
			obj = created;
		}
		return obj;
	}
	/// <summary>
	/// Writes the four announcement strings as fields 1 to 4. Each is omitted only when null, and
	/// subclasses are rejected by the exact type check.
	/// </summary>
	private static void Write(global::CardDefense.AnnouncementProto obj, ProtoBuf.ProtoWriter writer)
	{
		if (obj.GetType() != typeof(global::CardDefense.AnnouncementProto))
		{
			TypeModel.ThrowUnexpectedSubtype(typeof(global::CardDefense.AnnouncementProto), obj.GetType());
		}
		string title = obj.Title;
		if (title != null)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, writer);
			global::ProtoBuf.ProtoWriter.WriteString(title, writer);
		};
		string message = obj.Message;
		if (message != null)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.String, writer);
			global::ProtoBuf.ProtoWriter.WriteString(message, writer);
		};
		string image = obj.Image;
		if (image != null)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.String, writer);
			global::ProtoBuf.ProtoWriter.WriteString(image, writer);
		};
		string clickImageUrl = obj.ClickImageUrl;
		if (clickImageUrl != null)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.String, writer);
			global::ProtoBuf.ProtoWriter.WriteString(clickImageUrl, writer);
		};
	}
	/// <summary>
	/// Reads the four string fields into obj or into a new AnnouncementProto. A later occurrence of
	/// the same field number overwrites an earlier one.
	/// </summary>
	private static global::CardDefense.AnnouncementProto Read(global::CardDefense.AnnouncementProto obj, global::ProtoBuf.ProtoReader reader)
	{
		int field;
		while ((field = reader.ReadFieldHeader()) > 0)
		{
			switch (field)
			{
			default:
				{
					if (obj == null)
					{
						global::CardDefense.AnnouncementProto created = new global::CardDefense.AnnouncementProto();
						global::ProtoBuf.ProtoReader.NoteObject(created, reader);
						global::CardDefense.DataProto dataProto = created as global::CardDefense.DataProto;
						dataProto.BeforeDeserialization();
						obj = created;
					}
					// The unknown field's payload is consumed according to its wire type, so the
					// loop can continue at the next header.
					reader.SkipField();
					break;
				}
			case 1:
				{
					if (obj == null)
					{
						global::CardDefense.AnnouncementProto created = new global::CardDefense.AnnouncementProto();
						global::ProtoBuf.ProtoReader.NoteObject(created, reader);
						global::CardDefense.DataProto dataProto = created as global::CardDefense.DataProto;
						dataProto.BeforeDeserialization();
						obj = created;
					}
					// Null is not assigned, so the previous Title survives in that case.
					string value = reader.ReadString();
					if (value != null)
					{
						obj.Title = value;
					};
					break;
				}
			case 2:
				{
					if (obj == null)
					{
						global::CardDefense.AnnouncementProto created = new global::CardDefense.AnnouncementProto();
						global::ProtoBuf.ProtoReader.NoteObject(created, reader);
						global::CardDefense.DataProto dataProto = created as global::CardDefense.DataProto;
						dataProto.BeforeDeserialization();
						obj = created;
					}
					string value = reader.ReadString();
					if (value != null)
					{
						obj.Message = value;
					};
					break;
				}
			case 3:
				{
					if (obj == null)
					{
						global::CardDefense.AnnouncementProto created = new global::CardDefense.AnnouncementProto();
						global::ProtoBuf.ProtoReader.NoteObject(created, reader);
						global::CardDefense.DataProto dataProto = created as global::CardDefense.DataProto;
						dataProto.BeforeDeserialization();
						obj = created;
					}
					string value = reader.ReadString();
					if (value != null)
					{
						obj.Image = value;
					};
					break;
				}
			case 4:
				{
					if (obj == null)
					{
						global::CardDefense.AnnouncementProto created = new global::CardDefense.AnnouncementProto();
						global::ProtoBuf.ProtoReader.NoteObject(created, reader);
						global::CardDefense.DataProto dataProto = created as global::CardDefense.DataProto;
						dataProto.BeforeDeserialization();
						obj = created;
					}
					string value = reader.ReadString();
					if (value != null)
					{
						obj.ClickImageUrl = value;
					};
					break;
				}
			}
		}
		// This covers an empty message, so the result is never null.
		if (obj == null)
		{
			global::CardDefense.AnnouncementProto created = new global::CardDefense.AnnouncementProto();
			global::ProtoBuf.ProtoReader.NoteObject(created, reader);
			global::CardDefense.DataProto dataProto = created as global::CardDefense.DataProto;
			dataProto.BeforeDeserialization();
			obj = created;
		}
		return obj;
	}
	/// <summary>
	/// Serializes FriendItemList as a repeated, unpacked field 1. Every element gets its own header
	/// and length-delimited block, so an empty or null list writes nothing and cannot be told apart
	/// from absent on read.
	/// </summary>
	private static void Write(global::CardDefense.FriendGatherHeartProto obj, ProtoBuf.ProtoWriter writer)
	{
		if (obj.GetType() != typeof(global::CardDefense.FriendGatherHeartProto))
		{
			TypeModel.ThrowUnexpectedSubtype(typeof(global::CardDefense.FriendGatherHeartProto), obj.GetType());
		}
		System.Collections.Generic.List<global::CardDefense.FriendGatherHeartProto.FriendListItemData> list = obj.FriendItemList;
		if (list != null)
		{
			// The explicit enumerator with Dispose in finally releases the enumerator even if an
			// item's Write throws.
			IEnumerator<global::CardDefense.FriendGatherHeartProto.FriendListItemData> enumerator = list.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					global::CardDefense.FriendGatherHeartProto.FriendListItemData item = enumerator.Current;
					// The header is written once per element rather than once for the list, which
					// the reader's TryReadFieldHeader loop depends on.
					global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, writer);
					global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(item, writer);
					Write(item, writer);
					global::ProtoBuf.ProtoWriter.EndSubItem(token, writer);
				}
			}
			finally
			{
				if (enumerator != null)
				{
					enumerator.Dispose();
				}
			}
		};
	}
	/// <summary>
	/// Reads repeated field 1 by appending each element to FriendItemList, creating the list only
	/// when the property is null.
	/// </summary>
	private static global::CardDefense.FriendGatherHeartProto Read(global::CardDefense.FriendGatherHeartProto obj, global::ProtoBuf.ProtoReader reader)
	{
		int field;
		while ((field = reader.ReadFieldHeader()) > 0)
		{
			switch (field)
			{
			default:
			{
				if (obj == null)
				{
					global::CardDefense.FriendGatherHeartProto created = new global::CardDefense.FriendGatherHeartProto();
					global::ProtoBuf.ProtoReader.NoteObject(created, reader);
					global::CardDefense.DataProto dataProto = created as global::CardDefense.DataProto;
					dataProto.BeforeDeserialization();
					obj = created;
				}
				reader.SkipField();
				break;
			}
			case 1:
			{
				if (obj == null)
				{
					global::CardDefense.FriendGatherHeartProto created = new global::CardDefense.FriendGatherHeartProto();
					global::ProtoBuf.ProtoReader.NoteObject(created, reader);
					global::CardDefense.DataProto dataProto = created as global::CardDefense.DataProto;
					dataProto.BeforeDeserialization();
					obj = created;
				}
				// The list reference is kept in original so that, after reading, the code can tell
				// whether a new list was created. Only a newly created list needs to be assigned
				// back to the property.
				System.Collections.Generic.List<global::CardDefense.FriendGatherHeartProto.FriendListItemData> list = obj.FriendItemList;
				System.Collections.Generic.List<global::CardDefense.FriendGatherHeartProto.FriendListItemData> original = list;
				if (list == null)
				{
					list = new System.Collections.Generic.List<global::CardDefense.FriendGatherHeartProto.FriendListItemData>();
				}
				// FieldNumber is captured before the loop. TryReadFieldHeader consumes the next
				// header only if it carries this same number, so consecutive elements are read
				// without returning to the outer switch.
				int fieldNumber = reader.FieldNumber;
				do
				{
					System.Collections.Generic.List<global::CardDefense.FriendGatherHeartProto.FriendListItemData> target = list;
					global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
					// Each element is read into a fresh instance because null is passed. Elements
					// never merge into one another, even when they share a field number.
					global::CardDefense.FriendGatherHeartProto.FriendListItemData item = Read((global::CardDefense.FriendGatherHeartProto.FriendListItemData)null, reader);
					global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
					target.Add(item);
				} while (reader.TryReadFieldHeader(fieldNumber));
				// Example: with a null property and two elements, a new list of 2 is assigned.
				// With an existing list of 3, the two elements are appended in place to give 5,
				// and the property is not reassigned.
				original = (original == list) ? null : list;
				if (original != null)
				{
					obj.FriendItemList = original;
				};
				break;
			}
			}
		}
		// This covers an empty message, so the result is never null. With no field 1,
		// FriendItemList is left as the constructor or hook set it.
		if (obj == null)
		{
			global::CardDefense.FriendGatherHeartProto created = new global::CardDefense.FriendGatherHeartProto();
			global::ProtoBuf.ProtoReader.NoteObject(created, reader);
			global::CardDefense.DataProto dataProto = created as global::CardDefense.DataProto;
			dataProto.BeforeDeserialization();
			obj = created;
		}
		return obj;
	}
	/// <summary>
	/// Mirrors the FriendGatherHeartProto writer for this type's own FriendListItemData. Each
	/// element is written as a separate field 1 sub-item, and subclasses are rejected.
	/// </summary>
	private static void Write(global::CardDefense.FriendNotificationProto obj, ProtoBuf.ProtoWriter writer)
	{
		if (obj.GetType() != typeof(global::CardDefense.FriendNotificationProto))
		{
			TypeModel.ThrowUnexpectedSubtype(typeof(global::CardDefense.FriendNotificationProto), obj.GetType());
		}
		System.Collections.Generic.List<global::CardDefense.FriendNotificationProto.FriendListItemData> list = obj.FriendItemList;
		if (list != null)
		{
			IEnumerator<global::CardDefense.FriendNotificationProto.FriendListItemData> enumerator = list.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					global::CardDefense.FriendNotificationProto.FriendListItemData item = enumerator.Current;
					global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, writer);
					global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(item, writer);
					Write(item, writer);
					global::ProtoBuf.ProtoWriter.EndSubItem(token, writer);
				}
			}
			finally
			{
				if (enumerator != null)
				{
					enumerator.Dispose();
				}
			}
		};
	}
	/// <summary>
	/// Mirrors the FriendGatherHeartProto reader: elements are appended to the existing list or to
	/// a new one. A list is assigned back only when it was newly created.
	/// </summary>
	private static global::CardDefense.FriendNotificationProto Read(global::CardDefense.FriendNotificationProto obj, global::ProtoBuf.ProtoReader reader)
	{
		int field;
		while ((field = reader.ReadFieldHeader()) > 0)
		{
			switch (field)
			{
			default:
			{
				if (obj == null)
				{
					global::CardDefense.FriendNotificationProto created = new global::CardDefense.FriendNotificationProto();
					global::ProtoBuf.ProtoReader.NoteObject(created, reader);
					global::CardDefense.DataProto dataProto = created as global::CardDefense.DataProto;
					dataProto.BeforeDeserialization();
					obj = created;
				}
				reader.SkipField();
				break;
			}
			case 1:
			{
				if (obj == null)
				{
					global::CardDefense.FriendNotificationProto created = new global::CardDefense.FriendNotificationProto();
					global::ProtoBuf.ProtoReader.NoteObject(created, reader);
					global::CardDefense.DataProto dataProto = created as global::CardDefense.DataProto;
					dataProto.BeforeDeserialization();
					obj = created;
				}
				System.Collections.Generic.List<global::CardDefense.FriendNotificationProto.FriendListItemData> list = obj.FriendItemList;
				System.Collections.Generic.List<global::CardDefense.FriendNotificationProto.FriendListItemData> original = list;
				if (list == null)
				{
					list = new System.Collections.Generic.List<global::CardDefense.FriendNotificationProto.FriendListItemData>();
				}
				// Elements of field 1 that are separated by other fields re-enter case 1 later.
				// They are appended to the same list, now held by the property.
				int fieldNumber = reader.FieldNumber;
				do
				{
					System.Collections.Generic.List<global::CardDefense.FriendNotificationProto.FriendListItemData> target = list;
					global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
					global::CardDefense.FriendNotificationProto.FriendListItemData item = Read((global::CardDefense.FriendNotificationProto.FriendListItemData)null, reader);
					global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
					target.Add(item);
				} while (reader.TryReadFieldHeader(fieldNumber));
				// Setting original to null when the list was reused leaves the property untouched.
				// Otherwise it carries the new list to the assignment.
				original = (original == list) ? null : list;
				if (original != null)
				{
					obj.FriendItemList = original;
				};
				break;
			}
			}
		}
		if (obj == null)
		{
			global::CardDefense.FriendNotificationProto created = new global::CardDefense.FriendNotificationProto();
			global::ProtoBuf.ProtoReader.NoteObject(created, reader);
			global::CardDefense.DataProto dataProto = created as global::CardDefense.DataProto;
			dataProto.BeforeDeserialization();
			obj = created;
		}
		return obj;
	}
	/// <summary>
	/// Writes FriendItemList as a repeated field 1 with one length-delimited block per element. A
	/// null list writes nothing, and any subclass of FriendProto is rejected by the exact type
	/// check.
	/// </summary>
	private static void Write(global::CardDefense.FriendProto obj, ProtoBuf.ProtoWriter writer)
	{
		if (obj.GetType() != typeof(global::CardDefense.FriendProto))
		{
			TypeModel.ThrowUnexpectedSubtype(typeof(global::CardDefense.FriendProto), obj.GetType());
		}
		System.Collections.Generic.List<global::CardDefense.FriendProto.FriendListItemData> list = obj.FriendItemList;
		if (list != null)
		{
			// The enumerator is disposed in finally, even if writing an element throws partway
			// through the list.
			IEnumerator<global::CardDefense.FriendProto.FriendListItemData> enumerator = list.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					global::CardDefense.FriendProto.FriendListItemData item = enumerator.Current;
					global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, writer);
					global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(item, writer);
					Write(item, writer);
					global::ProtoBuf.ProtoWriter.EndSubItem(token, writer);
				}
			}
			finally
			{
				if (enumerator != null)
				{
					enumerator.Dispose();
				}
			}
		};
	}
}
