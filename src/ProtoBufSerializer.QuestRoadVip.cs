/*
 * Converts several CardDefense message types to and from the protobuf wire format through paired
 * static Write and Read overloads on a protobuf-net TypeModel. Each Write first rejects any
 * runtime subtype, then emits only the fields that differ from their default (non-zero numbers,
 * true booleans, non-null strings and nested objects). Each Read loops over field headers until
 * the reader reports the end of the message, creating the target object lazily and skipping
 * unknown field numbers. Nested objects are framed with StartSubItem/EndSubItem pairs and handed
 * to the DataProto overloads, so the reader and writer for a nested field must use the same
 * framing. A Read given an existing object merges into it instead of replacing it.
 */
using System;
using System.Xml.Serialization;
using ProtoBuf;
using ProtoBuf.Meta;

public sealed partial class ProtoBufSerializer : global::ProtoBuf.Meta.TypeModel {
    /// <summary>
    /// Builds or updates a BattleRecordProto from fields 1 to 6 (rank, leaderId, IsWin, rankUp,
    /// Name, battleTimeTick). If a non-null value is passed in, fields absent from the stream keep
    /// their current values, so this works as a merge rather than a reset.
    /// </summary>
    private static global::CardDefense.BattleRecordProto Read(global::CardDefense.BattleRecordProto value, global::ProtoBuf.ProtoReader source) {
        int field;
        // ReadFieldHeader returns 0 at the end of the stream or at the end of the current
        // length-limited sub-item, which ends the loop; any positive number is a field number that
        // the switch dispatches on.
        while ((field = source.ReadFieldHeader()) > 0) switch (field) {
            case 1:
                // The object is created only once the first field arrives. Every case repeats this
                // check because fields may come in any order, and whichever comes first must find
                // a non-null target.
                if (((object)(value)) == null) {
                    global::CardDefense.BattleRecordProto tmp = new global::CardDefense.BattleRecordProto();
                    // The new instance is registered with the reader before any of its fields are
                    // read, so anything the reader tracks for this position in the stream points
                    // at this object.
                    ProtoReader.NoteObject(tmp, source);
                    // BeforeDeserialization runs before any field is assigned. Values taken from
                    // the stream therefore overwrite whatever that callback sets, and fields that
                    // are absent keep its values.
                    tmp.BeforeDeserialization();
                    value = tmp;
                }
                // ReadInt32 decodes a varint. An int32 that was written negative comes back from
                // its ten-byte sign-extended form, so -1 round-trips as -1.
                int tmp962 = source.ReadInt32();
                value.rank = tmp962;
                break;
            case 2:
                if (((object)(value)) == null) {
                    global::CardDefense.BattleRecordProto tmp = new global::CardDefense.BattleRecordProto();
                    ProtoReader.NoteObject(tmp, source);
                    tmp.BeforeDeserialization();
                    value = tmp;
                }
                int tmp624 = source.ReadInt32();
                value.leaderId = tmp624;
                break;
            case 3:
                if (((object)(value)) == null) {
                    global::CardDefense.BattleRecordProto tmp = new global::CardDefense.BattleRecordProto();
                    ProtoReader.NoteObject(tmp, source);
                    tmp.BeforeDeserialization();
                    value = tmp;
                }
                bool tmp668 = source.ReadBoolean();
                value.IsWin = tmp668;
                break;
            case 4:
                if (((object)(value)) == null) {
                    global::CardDefense.BattleRecordProto tmp = new global::CardDefense.BattleRecordProto();
                    ProtoReader.NoteObject(tmp, source);
                    tmp.BeforeDeserialization();
                    value = tmp;
                }
                int tmp722 = source.ReadInt32();
                value.rankUp = tmp722;
                break;
            case 5:
                if (((object)(value)) == null) {
                    global::CardDefense.BattleRecordProto tmp = new global::CardDefense.BattleRecordProto();
                    ProtoReader.NoteObject(tmp, source);
                    tmp.BeforeDeserialization();
                    value = tmp;
                }
                string tmp810 = source.ReadString();
                // A null string is never written over the existing Name, so an already populated
                // Name survives a null read result.
                if ((tmp810 != null)) {
                    value.Name = tmp810;
                }
                break;
            case 6:
                if (((object)(value)) == null) {
                    global::CardDefense.BattleRecordProto tmp = new global::CardDefense.BattleRecordProto();
                    ProtoReader.NoteObject(tmp, source);
                    tmp.BeforeDeserialization();
                    value = tmp;
                }
                // battleTimeTick is read as a full 64-bit varint; this field is not truncated to
                // int.
                long tmp872 = source.ReadInt64();
                value.battleTimeTick = tmp872;
                break;
            default:
                if (((object)(value)) == null) {
                    global::CardDefense.BattleRecordProto tmp = new global::CardDefense.BattleRecordProto();
                    ProtoReader.NoteObject(tmp, source);
                    tmp.BeforeDeserialization();
                    value = tmp;
                }
                // Unknown field numbers are skipped according to their wire type. Data from a
                // newer message layout therefore loads without error, and the extra fields are
                // dropped.
                source.SkipField();
                break;
        }
        // A message with no fields at all, such as a zero-length sub-item, still produces a fresh
        // default instance, so this method does not return null for a null input.
        if (((object)(value)) == null) {
            global::CardDefense.BattleRecordProto tmp = new global::CardDefense.BattleRecordProto();
            ProtoReader.NoteObject(tmp, source);
            tmp.BeforeDeserialization();
            value = tmp;
        }
        return value;
    }
    /// <summary>
    /// Writes QuestProto as fields 1 to 9. For example, questId = 5 and Reward2 = true with every
    /// other field at its default produce four bytes: tag 0x08 and value 0x05 for field 1, then tag
    /// 0x28 and value 0x01 for field 5.
    /// </summary>
    private static void Write(global::CardDefense.QuestProto value, global::ProtoBuf.ProtoWriter dest) {
        // Only the exact QuestProto type is accepted, and a subclass throws because its extra
        // members would be silently lost. A null value fails earlier with a NullReferenceException
        // on GetType, so callers must pass a non-null object.
        if (((object)(((object)(value))).GetType()) != typeof(global::CardDefense.QuestProto)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::CardDefense.QuestProto), ((object)(value)).GetType());
        int tmp1260 = value.questId;
        // Zero is never written, and Read leaves the field untouched when it is absent. A zero
        // therefore only round-trips if the receiving object's own default for that field is zero.
        if ((tmp1260 != 0)) {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
            global::ProtoBuf.ProtoWriter.WriteInt32(tmp1260, dest);
        }
        int tmp1212 = value.ShowType;
        if ((tmp1212 != 0)) {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, dest);
            global::ProtoBuf.ProtoWriter.WriteInt32(tmp1212, dest);
        }
        int tmp1164 = value.Current;
        if ((tmp1164 != 0)) {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, dest);
            global::ProtoBuf.ProtoWriter.WriteInt32(tmp1164, dest);
        }
        bool tmp1116 = value.Reward1;
        // Booleans are written only when true, so false travels as an absent field, like zero for
        // the numeric fields.
        if (tmp1116) {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.Variant, dest);
            global::ProtoBuf.ProtoWriter.WriteBoolean(tmp1116, dest);
        }
        bool tmp1068 = value.Reward2;
        if (tmp1068) {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(5, global::ProtoBuf.WireType.Variant, dest);
            global::ProtoBuf.ProtoWriter.WriteBoolean(tmp1068, dest);
        }
        bool tmp1022 = value.Reward3;
        if (tmp1022) {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(6, global::ProtoBuf.WireType.Variant, dest);
            global::ProtoBuf.ProtoWriter.WriteBoolean(tmp1022, dest);
        }
        bool tmp974 = value.Reward4;
        if (tmp974) {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(7, global::ProtoBuf.WireType.Variant, dest);
            global::ProtoBuf.ProtoWriter.WriteBoolean(tmp974, dest);
        }
        bool tmp1358 = value.fighted;
        if (tmp1358) {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(8, global::ProtoBuf.WireType.Variant, dest);
            global::ProtoBuf.ProtoWriter.WriteBoolean(tmp1358, dest);
        }
        long tmp1306 = value.resetTimeTick;
        // resetTimeTick is compared against 0L and written as a 64-bit varint, matching the
        // ReadInt64 call used for field 9 in the QuestProto Read.
        if ((tmp1306 != 0L)) {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(9, global::ProtoBuf.WireType.Variant, dest);
            global::ProtoBuf.ProtoWriter.WriteInt64(tmp1306, dest);
        }
    }
    private static global::CardDefense.QuestProto Read(global::CardDefense.QuestProto value, global::ProtoBuf.ProtoReader source) {
        int field;
        while ((field = source.ReadFieldHeader()) > 0) switch (field) {
            case 1:
                if (((object)(value)) == null) {
                    global::CardDefense.QuestProto tmp = new global::CardDefense.QuestProto();
                    ProtoReader.NoteObject(tmp, source);
                    tmp.BeforeDeserialization();
                    value = tmp;
                }
                int tmp1778 = source.ReadInt32();
                value.questId = tmp1778;
                break;
            case 2:
                if (((object)(value)) == null) {
                    global::CardDefense.QuestProto tmp = new global::CardDefense.QuestProto();
                    ProtoReader.NoteObject(tmp, source);
                    tmp.BeforeDeserialization();
                    value = tmp;
                }
                int tmp1800 = source.ReadInt32();
                value.ShowType = tmp1800;
                break;
            case 3:
                if (((object)(value)) == null) {
                    global::CardDefense.QuestProto tmp = new global::CardDefense.QuestProto();
                    ProtoReader.NoteObject(tmp, source);
                    tmp.BeforeDeserialization();
                    value = tmp;
                }
                int tmp1820 = source.ReadInt32();
                value.Current = tmp1820;
                break;
            case 4:
                if (((object)(value)) == null) {
                    global::CardDefense.QuestProto tmp = new global::CardDefense.QuestProto();
                    ProtoReader.NoteObject(tmp, source);
                    tmp.BeforeDeserialization();
                    value = tmp;
                }
                bool tmp1840 = source.ReadBoolean();
                value.Reward1 = tmp1840;
                break;
            case 5:
                if (((object)(value)) == null) {
                    global::CardDefense.QuestProto tmp = new global::CardDefense.QuestProto();
                    ProtoReader.NoteObject(tmp, source);
                    tmp.BeforeDeserialization();
                    value = tmp;
                }
                bool tmp1860 = source.ReadBoolean();
                value.Reward2 = tmp1860;
                break;
            case 6:
                if (((object)(value)) == null) {
                    global::CardDefense.QuestProto tmp = new global::CardDefense.QuestProto();
                    ProtoReader.NoteObject(tmp, source);
                    tmp.BeforeDeserialization();
                    value = tmp;
                }
                bool tmp1880 = source.ReadBoolean();
                value.Reward3 = tmp1880;
                break;
            case 7:
                if (((object)(value)) == null) {
                    global::CardDefense.QuestProto tmp = new global::CardDefense.QuestProto();
                    ProtoReader.NoteObject(tmp, source);
                    tmp.BeforeDeserialization();
                    value = tmp;
                }
                bool tmp1900 = source.ReadBoolean();
                value.Reward4 = tmp1900;
                break;
            case 8:
                if (((object)(value)) == null) {
                    global::CardDefense.QuestProto tmp = new global::CardDefense.QuestProto();
                    ProtoReader.NoteObject(tmp, source);
                    tmp.BeforeDeserialization();
                    value = tmp;
                }
                bool tmp1920 = source.ReadBoolean();
                value.fighted = tmp1920;
                break;
            case 9:
                if (((object)(value)) == null) {
                    global::CardDefense.QuestProto tmp = new global::CardDefense.QuestProto();
                    ProtoReader.NoteObject(tmp, source);
                    tmp.BeforeDeserialization();
                    value = tmp;
                }
                long tmp1940 = source.ReadInt64();
                value.resetTimeTick = tmp1940;
                break;
            default:
                if (((object)(value)) == null) {
                    global::CardDefense.QuestProto tmp = new global::CardDefense.QuestProto();
                    ProtoReader.NoteObject(tmp, source);
                    tmp.BeforeDeserialization();
                    value = tmp;
                }
                source.SkipField();
                break;
        }
        if (((object)(value)) == null) {
            global::CardDefense.QuestProto tmp = new global::CardDefense.QuestProto();
            ProtoReader.NoteObject(tmp, source);
            tmp.BeforeDeserialization();
            value = tmp;
        }
        return value;
    }
    /// <summary>
    /// Writes QuestTreasureProto as fields 1 to 3. Field 2 holds itemData, an OwnItemProto, which
    /// is encoded through the DataProto writer inside a length-delimited sub-message.
    /// </summary>
    private static void Write(global::CardDefense.QuestTreasureProto value, global::ProtoBuf.ProtoWriter dest) {
        if (((object)(((object)(value))).GetType()) != typeof(global::CardDefense.QuestTreasureProto)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::CardDefense.QuestTreasureProto), ((object)(value)).GetType());
        int tmp121 = value.treasureType;
        if ((tmp121 != 0)) {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
            global::ProtoBuf.ProtoWriter.WriteInt32(tmp121, dest);
        }
        // A null itemData omits field 2 entirely. Its reader then leaves the existing itemData in
        // place instead of clearing it.
        if (((((global::CardDefense.OwnItemProto)(value.itemData))) != null)) {
            // WireType.String here means length-delimited, the protobuf wire type shared by
            // strings and nested messages, not that the payload is text.
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.String, dest);
            // StartSubItem reserves room for the length prefix, and EndSubItem fills it in once
            // the nested bytes are known. The two calls must pair around exactly one nested Write,
            // or the enclosing message's framing is corrupted.
            ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(((global::CardDefense.OwnItemProto)(value.itemData)), dest);
            // itemData is written through the DataProto overload, so only the members that
            // overload emits reach the stream. Any OwnItemProto-only state is handled there, not
            // here.
            Write(((global::CardDefense.DataProto)(value.itemData)), dest);
            ProtoBuf.ProtoWriter.EndSubItem(token, dest);
        }
        int tmp244 = value.index;
        if ((tmp244 != 0)) {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, dest);
            global::ProtoBuf.ProtoWriter.WriteInt32(tmp244, dest);
        }
    }
    /// <summary>
    /// Reads QuestTreasureProto with the same lazy-creation, merge and skip rules as the other
    /// readers. Field 2 is read by recursing into the DataProto reader within a sub-item boundary.
    /// </summary>
    private static global::CardDefense.QuestTreasureProto Read(global::CardDefense.QuestTreasureProto value, global::ProtoBuf.ProtoReader source) {
        int field;
        while ((field = source.ReadFieldHeader()) > 0) switch (field) {
            case 1:
                if (((object)(value)) == null) {
                    global::CardDefense.QuestTreasureProto tmp = new global::CardDefense.QuestTreasureProto();
                    ProtoReader.NoteObject(tmp, source);
                    tmp.BeforeDeserialization();
                    value = tmp;
                }
                int tmp405 = source.ReadInt32();
                value.treasureType = tmp405;
                break;
            case 2:
                if (((object)(value)) == null) {
                    global::CardDefense.QuestTreasureProto tmp = new global::CardDefense.QuestTreasureProto();
                    ProtoReader.NoteObject(tmp, source);
                    tmp.BeforeDeserialization();
                    value = tmp;
                }
                // The current itemData is passed to the nested Read so that an existing item is
                // updated in place, and a null one is created by that reader.
                var tmp466 = value.itemData;
                // StartSubItem reads the length prefix and limits the reader to that many bytes.
                // The nested loop's ReadFieldHeader then returns 0 at the end of the item instead
                // of running into the outer fields.
                ProtoBuf.SubItemToken tmp487 = ProtoBuf.ProtoReader.StartSubItem(source);
                // The DataProto reader's result is cast to OwnItemProto. If it returns an object
                // of another type, this explicit cast throws InvalidCastException, and the whole
                // Read fails.
                var tmp482 = ((global::CardDefense.OwnItemProto)(Read(((global::CardDefense.DataProto)(tmp466)), source)));
                ProtoBuf.ProtoReader.EndSubItem(tmp487, source);
                global::CardDefense.OwnItemProto tmp483 = tmp482;
                // itemData is replaced only by a non-null result, so a previously set item cannot
                // be cleared through this path.
                if (((tmp483) != null)) {
                    value.itemData = tmp483;
                }
                break;
            case 3:
                if (((object)(value)) == null) {
                    global::CardDefense.QuestTreasureProto tmp = new global::CardDefense.QuestTreasureProto();
                    ProtoReader.NoteObject(tmp, source);
                    tmp.BeforeDeserialization();
                    value = tmp;
                }
                int tmp541 = source.ReadInt32();
                value.index = tmp541;
                break;
            default:
                if (((object)(value)) == null) {
                    global::CardDefense.QuestTreasureProto tmp = new global::CardDefense.QuestTreasureProto();
                    ProtoReader.NoteObject(tmp, source);
                    tmp.BeforeDeserialization();
                    value = tmp;
                }
                source.SkipField();
                break;
        }
        if (((object)(value)) == null) {
            global::CardDefense.QuestTreasureProto tmp = new global::CardDefense.QuestTreasureProto();
            ProtoReader.NoteObject(tmp, source);
            tmp.BeforeDeserialization();
            value = tmp;
        }
        return value;
    }
    /// <summary>
    /// Writes RoadProto as three int32 varint fields (roadId, ShowType, CurrentDoc), each skipped
    /// when zero.
    /// </summary>
    private static void Write(global::CardDefense.RoadProto value, global::ProtoBuf.ProtoWriter dest) {
        if (((object)(((object)(value))).GetType()) != typeof(global::CardDefense.RoadProto)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::CardDefense.RoadProto), ((object)(value)).GetType());
        int tmp568 = value.roadId;
        if ((tmp568 != 0)) {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
            global::ProtoBuf.ProtoWriter.WriteInt32(tmp568, dest);
        }
        int tmp651 = value.ShowType;
        if ((tmp651 != 0)) {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, dest);
            global::ProtoBuf.ProtoWriter.WriteInt32(tmp651, dest);
        }
        int tmp603 = value.CurrentDoc;
        if ((tmp603 != 0)) {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, dest);
            global::ProtoBuf.ProtoWriter.WriteInt32(tmp603, dest);
        }
    }
    /// <summary>
    /// Reads RoadProto fields 1 to 3. Any other field number is skipped, and an empty message
    /// yields a fresh instance.
    /// </summary>
    private static global::CardDefense.RoadProto Read(global::CardDefense.RoadProto value, global::ProtoBuf.ProtoReader source) {
        int field;
        while ((field = source.ReadFieldHeader()) > 0) switch (field) {
            case 1:
                if (((object)(value)) == null) {
                    global::CardDefense.RoadProto tmp = new global::CardDefense.RoadProto();
                    ProtoReader.NoteObject(tmp, source);
                    tmp.BeforeDeserialization();
                    value = tmp;
                }
                int tmp1489 = source.ReadInt32();
                value.roadId = tmp1489;
                break;
            case 2:
                if (((object)(value)) == null) {
                    global::CardDefense.RoadProto tmp = new global::CardDefense.RoadProto();
                    ProtoReader.NoteObject(tmp, source);
                    tmp.BeforeDeserialization();
                    value = tmp;
                }
                int tmp1511 = source.ReadInt32();
                value.ShowType = tmp1511;
                break;
            case 3:
                if (((object)(value)) == null) {
                    global::CardDefense.RoadProto tmp = new global::CardDefense.RoadProto();
                    ProtoReader.NoteObject(tmp, source);
                    tmp.BeforeDeserialization();
                    value = tmp;
                }
                int tmp1531 = source.ReadInt32();
                value.CurrentDoc = tmp1531;
                break;
            default:
                if (((object)(value)) == null) {
                    global::CardDefense.RoadProto tmp = new global::CardDefense.RoadProto();
                    ProtoReader.NoteObject(tmp, source);
                    tmp.BeforeDeserialization();
                    value = tmp;
                }
                source.SkipField();
                break;
        }
        if (((object)(value)) == null) {
            global::CardDefense.RoadProto tmp = new global::CardDefense.RoadProto();
            ProtoReader.NoteObject(tmp, source);
            tmp.BeforeDeserialization();
            value = tmp;
        }
        return value;
    }
    /// <summary>
    /// Writes VipProto as six int32 fields, each omitted when zero. For example, vipLevel = 3 and
    /// buyGoldTimes = 2 give tag 0x08 and value 0x03, then tag 0x20 and value 0x02.
    /// </summary>
    private static void Write(global::CardDefense.VipProto value, global::ProtoBuf.ProtoWriter dest) {
        if (((object)(((object)(value))).GetType()) != typeof(global::CardDefense.VipProto)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::CardDefense.VipProto), ((object)(value)).GetType());
        int tmp662 = value.vipLevel;
        if ((tmp662 != 0)) {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
            global::ProtoBuf.ProtoWriter.WriteInt32(tmp662, dest);
        }
        int tmp725 = value.vipExp;
        if ((tmp725 != 0)) {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, dest);
            global::ProtoBuf.ProtoWriter.WriteInt32(tmp725, dest);
        }
        int tmp818 = value.buyRuneTimes;
        if ((tmp818 != 0)) {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, dest);
            global::ProtoBuf.ProtoWriter.WriteInt32(tmp818, dest);
        }
        int tmp770 = value.buyGoldTimes;
        if ((tmp770 != 0)) {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.Variant, dest);
            global::ProtoBuf.ProtoWriter.WriteInt32(tmp770, dest);
        }
        int tmp911 = value.buyTokenTimes;
        if ((tmp911 != 0)) {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(5, global::ProtoBuf.WireType.Variant, dest);
            global::ProtoBuf.ProtoWriter.WriteInt32(tmp911, dest);
        }
        int tmp863 = value.buyApTimes;
        if ((tmp863 != 0)) {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(6, global::ProtoBuf.WireType.Variant, dest);
            global::ProtoBuf.ProtoWriter.WriteInt32(tmp863, dest);
        }
    }
    /// <summary>
    /// Reads VipProto fields 1 to 6 into the matching counters. Counters not present in the stream
    /// keep the values set by the constructor, by BeforeDeserialization, or by the object passed
    /// in.
    /// </summary>
    private static global::CardDefense.VipProto Read(global::CardDefense.VipProto value, global::ProtoBuf.ProtoReader source) {
        int field;
        while ((field = source.ReadFieldHeader()) > 0) switch (field) {
            case 1:
                if (((object)(value)) == null) {
                    global::CardDefense.VipProto tmp = new global::CardDefense.VipProto();
                    ProtoReader.NoteObject(tmp, source);
                    tmp.BeforeDeserialization();
                    value = tmp;
                }
                int tmp1653 = source.ReadInt32();
                value.vipLevel = tmp1653;
                break;
            case 2:
                if (((object)(value)) == null) {
                    global::CardDefense.VipProto tmp = new global::CardDefense.VipProto();
                    ProtoReader.NoteObject(tmp, source);
                    tmp.BeforeDeserialization();
                    value = tmp;
                }
                int tmp1675 = source.ReadInt32();
                value.vipExp = tmp1675;
                break;
            case 3:
                if (((object)(value)) == null) {
                    global::CardDefense.VipProto tmp = new global::CardDefense.VipProto();
                    ProtoReader.NoteObject(tmp, source);
                    tmp.BeforeDeserialization();
                    value = tmp;
                }
                int tmp1716 = source.ReadInt32();
                value.buyRuneTimes = tmp1716;
                break;
            case 4:
                if (((object)(value)) == null) {
                    global::CardDefense.VipProto tmp = new global::CardDefense.VipProto();
                    ProtoReader.NoteObject(tmp, source);
                    tmp.BeforeDeserialization();
                    value = tmp;
                }
                int tmp1757 = source.ReadInt32();
                value.buyGoldTimes = tmp1757;
                break;
            case 5:
                if (((object)(value)) == null) {
                    global::CardDefense.VipProto tmp = new global::CardDefense.VipProto();
                    ProtoReader.NoteObject(tmp, source);
                    tmp.BeforeDeserialization();
                    value = tmp;
                }
                int tmp1777 = source.ReadInt32();
                value.buyTokenTimes = tmp1777;
                break;
            case 6:
                if (((object)(value)) == null) {
                    global::CardDefense.VipProto tmp = new global::CardDefense.VipProto();
                    ProtoReader.NoteObject(tmp, source);
                    tmp.BeforeDeserialization();
                    value = tmp;
                }
                int tmp1797 = source.ReadInt32();
                value.buyApTimes = tmp1797;
                break;
            default:
                if (((object)(value)) == null) {
                    global::CardDefense.VipProto tmp = new global::CardDefense.VipProto();
                    ProtoReader.NoteObject(tmp, source);
                    tmp.BeforeDeserialization();
                    value = tmp;
                }
                source.SkipField();
                break;
        }
        if (((object)(value)) == null) {
            global::CardDefense.VipProto tmp = new global::CardDefense.VipProto();
            ProtoReader.NoteObject(tmp, source);
            tmp.BeforeDeserialization();
            value = tmp;
        }
        return value;
    }
    /// <summary>
    /// Writes FightFriendProto. It holds two 64-bit fields, an int32, a string, a nested DataProto
    /// card and a boolean, with the usual default-skipping rules for each.
    /// </summary>
    private static void Write(global::CardDefense.FightFriendProto value, global::ProtoBuf.ProtoWriter dest) {
        if (((object)(((object)(value))).GetType()) != typeof(global::CardDefense.FightFriendProto)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::CardDefense.FightFriendProto), ((object)(value)).GetType());
        long tmp912 = value.FriendId;
        if ((tmp912 != 0L)) {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
            global::ProtoBuf.ProtoWriter.WriteInt64(tmp912, dest);
        }
        int tmp995 = value.FriendRank;
        if ((tmp995 != 0)) {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, dest);
            global::ProtoBuf.ProtoWriter.WriteInt32(tmp995, dest);
        }
        // FriendLastLoginTime is a long written as a varint. Like FriendId, it is read back with
        // ReadInt64, so its full 64-bit range is kept.
        long tmp1047 = value.FriendLastLoginTime;
        if ((tmp1047 != 0L)) {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, dest);
            global::ProtoBuf.ProtoWriter.WriteInt64(tmp1047, dest);
        }
        // Only null is skipped. An empty FriendName is still written as field 4 with length 0, and
        // read back as an empty string.
        if (((value.FriendName) != null)) {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.String, dest);
            global::ProtoBuf.ProtoWriter.WriteString(value.FriendName, dest);
        }
        // FriendCard goes out as a length-delimited sub-message through the DataProto writer. Null
        // omits field 5.
        if (((((global::CardDefense.DataProto)(value.FriendCard))) != null)) {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(5, global::ProtoBuf.WireType.String, dest);
            ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(((global::CardDefense.DataProto)(value.FriendCard)), dest);
            Write(((global::CardDefense.DataProto)(value.FriendCard)), dest);
            ProtoBuf.ProtoWriter.EndSubItem(token, dest);
        }
        bool tmp1106 = value.IsFriend;
        if (tmp1106) {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(6, global::ProtoBuf.WireType.Variant, dest);
            global::ProtoBuf.ProtoWriter.WriteBoolean(tmp1106, dest);
        }
    }
    /// <summary>
    /// Reads FightFriendProto fields 1 to 6. FriendName and FriendCard are assigned only when the
    /// decoded value is non-null, so existing values survive a null result.
    /// </summary>
    private static global::CardDefense.FightFriendProto Read(global::CardDefense.FightFriendProto value, global::ProtoBuf.ProtoReader source) {
        int field;
        while ((field = source.ReadFieldHeader()) > 0) switch (field) {
            case 1:
                if (((object)(value)) == null) {
                    global::CardDefense.FightFriendProto tmp = new global::CardDefense.FightFriendProto();
                    ProtoReader.NoteObject(tmp, source);
                    tmp.BeforeDeserialization();
                    value = tmp;
                }
                long tmp1871 = source.ReadInt64();
                value.FriendId = tmp1871;
                break;
            case 2:
                if (((object)(value)) == null) {
                    global::CardDefense.FightFriendProto tmp = new global::CardDefense.FightFriendProto();
                    ProtoReader.NoteObject(tmp, source);
                    tmp.BeforeDeserialization();
                    value = tmp;
                }
                int tmp1893 = source.ReadInt32();
                value.FriendRank = tmp1893;
                break;
            case 3:
                if (((object)(value)) == null) {
                    global::CardDefense.FightFriendProto tmp = new global::CardDefense.FightFriendProto();
                    ProtoReader.NoteObject(tmp, source);
                    tmp.BeforeDeserialization();
                    value = tmp;
                }
                long tmp1929 = source.ReadInt64();
                value.FriendLastLoginTime = tmp1929;
                break;
            case 4:
                if (((object)(value)) == null) {
                    global::CardDefense.FightFriendProto tmp = new global::CardDefense.FightFriendProto();
                    ProtoReader.NoteObject(tmp, source);
                    tmp.BeforeDeserialization();
                    value = tmp;
                }
                string tmp1989 = source.ReadString();
                if ((tmp1989 != null)) {
                    value.FriendName = tmp1989;
                }
                break;
            case 5:
                if (((object)(value)) == null) {
                    global::CardDefense.FightFriendProto tmp = new global::CardDefense.FightFriendProto();
                    ProtoReader.NoteObject(tmp, source);
                    tmp.BeforeDeserialization();
                    value = tmp;
                }
                // The existing FriendCard is handed to the nested reader for an in-place merge,
                // and the result is cast to DataProto. That type matches the writer's, so no
                // narrowing happens here.
                var tmp2080 = value.FriendCard;
                ProtoBuf.SubItemToken tmp2091 = ProtoBuf.ProtoReader.StartSubItem(source);
                var tmp2086 = ((global::CardDefense.DataProto)(Read(((global::CardDefense.DataProto)(tmp2080)), source)));
                // EndSubItem checks that the nested read consumed exactly the declared length and
                // restores the outer limit. It must run before the next outer ReadFieldHeader.
                ProtoBuf.ProtoReader.EndSubItem(tmp2091, source);
                global::CardDefense.DataProto tmp2087 = tmp2086;
                if (((tmp2087) != null)) {
                    value.FriendCard = tmp2087;
                }
                break;
            case 6:
                if (((object)(value)) == null) {
                    global::CardDefense.FightFriendProto tmp = new global::CardDefense.FightFriendProto();
                    ProtoReader.NoteObject(tmp, source);
                    tmp.BeforeDeserialization();
                    value = tmp;
                }
                bool tmp2165 = source.ReadBoolean();
                value.IsFriend = tmp2165;
                break;
            default:
                if (((object)(value)) == null) {
                    global::CardDefense.FightFriendProto tmp = new global::CardDefense.FightFriendProto();
                    ProtoReader.NoteObject(tmp, source);
                    tmp.BeforeDeserialization();
                    value = tmp;
                }
                source.SkipField();
                break;
        }
        if (((object)(value)) == null) {
            global::CardDefense.FightFriendProto tmp = new global::CardDefense.FightFriendProto();
            ProtoReader.NoteObject(tmp, source);
            tmp.BeforeDeserialization();
            value = tmp;
        }
        return value;
    }
    /// <summary>
    /// Writes LongBattleCharacterProto using field numbers 2 and 3. No field 1 is emitted for this
    /// type.
    /// </summary>
    private static void Write(global::CardDefense.LongBattleCharacterProto value, global::ProtoBuf.ProtoWriter dest) {
        if (((object)(((object)(value))).GetType()) != typeof(global::CardDefense.LongBattleCharacterProto)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::CardDefense.LongBattleCharacterProto), ((object)(value)).GetType());
        // ownCardId is 64-bit and skipped only when exactly 0L. Any other value, including a
        // negative one, is written as a varint.
        long tmp2182 = value.ownCardId;
        if ((tmp2182 != 0L)) {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, dest);
            global::ProtoBuf.ProtoWriter.WriteInt64(tmp2182, dest);
        }
        int tmp2265 = value.hp;
        if ((tmp2265 != 0)) {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, dest);
            global::ProtoBuf.ProtoWriter.WriteInt32(tmp2265, dest);
        }
    }
    /// <summary>
    /// Reads LongBattleCharacterProto. Only field numbers 2 and 3 are mapped, so a field 1 in the
    /// stream falls through to the default branch and is skipped.
    /// </summary>
    private static global::CardDefense.LongBattleCharacterProto Read(global::CardDefense.LongBattleCharacterProto value, global::ProtoBuf.ProtoReader source) {
        int field;
        while ((field = source.ReadFieldHeader()) > 0) switch (field) {
            case 2:
                if (((object)(value)) == null) {
                    global::CardDefense.LongBattleCharacterProto tmp = new global::CardDefense.LongBattleCharacterProto();
                    ProtoReader.NoteObject(tmp, source);
                    tmp.BeforeDeserialization();
                    value = tmp;
                }
                long tmp2248 = source.ReadInt64();
                value.ownCardId = tmp2248;
                break;
            case 3:
                if (((object)(value)) == null) {
                    global::CardDefense.LongBattleCharacterProto tmp = new global::CardDefense.LongBattleCharacterProto();
                    ProtoReader.NoteObject(tmp, source);
                    tmp.BeforeDeserialization();
                    value = tmp;
                }
                int tmp2291 = source.ReadInt32();
                value.hp = tmp2291;
                break;
            default:
                if (((object)(value)) == null) {
                    global::CardDefense.LongBattleCharacterProto tmp = new global::CardDefense.LongBattleCharacterProto();
                    ProtoReader.NoteObject(tmp, source);
                    tmp.BeforeDeserialization();
                    value = tmp;
                }
                source.SkipField();
                break;
        }
        if (((object)(value)) == null) {
            global::CardDefense.LongBattleCharacterProto tmp = new global::CardDefense.LongBattleCharacterProto();
            ProtoReader.NoteObject(tmp, source);
            tmp.BeforeDeserialization();
            value = tmp;
        }
        return value;
    }
    /// <summary>
    /// Writes SpecialSwitchProto as field 1 name (length-delimited string, skipped when null) and
    /// field 2 isOpen (varint boolean, written only when true). An instance with a null name and
    /// isOpen false therefore encodes as zero bytes.
    /// </summary>
    private static void Write(global::CardDefense.SpecialSwitchProto value, global::ProtoBuf.ProtoWriter dest) {
        if (((object)(((object)(value))).GetType()) != typeof(global::CardDefense.SpecialSwitchProto)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::CardDefense.SpecialSwitchProto), ((object)(value)).GetType());
        if (((value.name) != null)) {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, dest);
            global::ProtoBuf.ProtoWriter.WriteString(value.name, dest);
        }
        // A false isOpen is not written. A reader therefore cannot tell an explicit false from an
        // absent field, and sees whatever default its target object holds.
        bool tmp2331 = value.isOpen;
        if (tmp2331) {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, dest);
            global::ProtoBuf.ProtoWriter.WriteBoolean(tmp2331, dest);
        }
    }
}
