/*
 * Converts CardDefense card, item and formation records to and from the protobuf wire format by
 * hand, as static Write and Read overloads on the partial ProtoBufSerializer type model. Each
 * Write first checks the exact runtime type. It then emits every non-default scalar as a varint
 * field header followed by its value, so zero, false and FormationGroup.None never reach the
 * stream. The Read methods loop over field headers until the reader reports the end of the
 * message, create the target object on the first header or after the loop, and skip field numbers
 * they do not map. FormationGroup is translated by an explicit switch in both directions, and any
 * unlisted value throws.
 */
using ProtoBuf;
using ProtoBuf.Meta;
public sealed partial class ProtoBufSerializer : TypeModel {
    /// <summary>
    /// Emits OwnCardProto as fields 1 to 12, all varints, in ascending field order, skipping each
    /// property that holds its default value.
    /// </summary>
    private static void Write(global::CardDefense.OwnCardProto obj, ProtoWriter dest) {
        // Compares the exact runtime type rather than using an is-check. A subclass instance
        // therefore throws here instead of being written with only the base fields.
        if (((object)obj).GetType() != typeof(global::CardDefense.OwnCardProto)) TypeModel.ThrowUnexpectedSubtype(typeof(global::CardDefense.OwnCardProto), ((object)obj).GetType());
        // A zero CardId writes nothing, and a reader then leaves the property at its constructed
        // value. For example, CardId 7 becomes the header byte (1 << 3) | 0 = 8 followed by the
        // byte 7. A negative value takes ten bytes, because WriteInt32 under WireType.Variant
        // sign-extends it.
        int num0 = obj.CardId;
        if (num0 != 0) {
            ProtoWriter.WriteFieldHeader(1, WireType.Variant, dest);
            ProtoWriter.WriteInt32(num0, dest);
        }
        int num1 = obj.Lv;
        if (num1 != 0) {
            ProtoWriter.WriteFieldHeader(2, WireType.Variant, dest);
            ProtoWriter.WriteInt32(num1, dest);
        }
        // A bool is written only when true, as field 3 with the varint value 1. False produces no
        // bytes at all.
        bool num2 = obj.Locked;
        if (num2) {
            ProtoWriter.WriteFieldHeader(3, WireType.Variant, dest);
            ProtoWriter.WriteBoolean(num2, dest);
        }
        // Long values go through WriteInt64 on the same Variant wire type. A 64-bit id therefore
        // costs between one and ten bytes, depending on its magnitude.
        long num3 = obj.PlayerId;
        if (num3 != 0L) {
            ProtoWriter.WriteFieldHeader(4, WireType.Variant, dest);
            ProtoWriter.WriteInt64(num3, dest);
        }
        int num4 = obj.Exp;
        if (num4 != 0) {
            ProtoWriter.WriteFieldHeader(5, WireType.Variant, dest);
            ProtoWriter.WriteInt32(num4, dest);
        }
        int num5 = obj.TotalExp;
        if (num5 != 0) {
            ProtoWriter.WriteFieldHeader(6, WireType.Variant, dest);
            ProtoWriter.WriteInt32(num5, dest);
        }
        // The five equipment reference ids sit on consecutive field numbers 7 through 11, in the
        // order Equip1 to Equip5. An unset slot (0) is left out of the stream.
        long num6 = obj.Equip1RefId;
        if (num6 != 0L) {
            ProtoWriter.WriteFieldHeader(7, WireType.Variant, dest);
            ProtoWriter.WriteInt64(num6, dest);
        }
        long num7 = obj.Equip2RefId;
        if (num7 != 0L) {
            ProtoWriter.WriteFieldHeader(8, WireType.Variant, dest);
            ProtoWriter.WriteInt64(num7, dest);
        }
        long num8 = obj.Equip3RefId;
        if (num8 != 0L) {
            ProtoWriter.WriteFieldHeader(9, WireType.Variant, dest);
            ProtoWriter.WriteInt64(num8, dest);
        }
        long num9 = obj.Equip4RefId;
        if (num9 != 0L) {
            ProtoWriter.WriteFieldHeader(10, WireType.Variant, dest);
            ProtoWriter.WriteInt64(num9, dest);
        }
        long num10 = obj.Equip5RefId;
        if (num10 != 0L) {
            ProtoWriter.WriteFieldHeader(11, WireType.Variant, dest);
            ProtoWriter.WriteInt64(num10, dest);
        }
        // LimitBreakLevel is the last field, number 12. Field numbers must stay in step with the
        // case labels in the matching Read below.
        int num11 = obj.LimitBreakLevel;
        if (num11 != 0) {
            ProtoWriter.WriteFieldHeader(12, WireType.Variant, dest);
            ProtoWriter.WriteInt32(num11, dest);
        }
    }
    /// <summary>
    /// Fills obj when the caller passes an instance, and otherwise creates one. The returned
    /// reference is the populated object. Field numbers map one-to-one onto those written by the
    /// OwnCardProto Write above.
    /// </summary>
    private static global::CardDefense.OwnCardProto Read(global::CardDefense.OwnCardProto obj, ProtoReader source) {
        int field;
        // ReadFieldHeader returns a value of 0 or less at the end of the current message, which
        // ends the loop. A field number that repeats is simply read again, so the last occurrence
        // wins.
        while ((field = source.ReadFieldHeader()) > 0) {
            switch (field) {
                case 1:
                    // The instance is created on the first header of any kind. NoteObject
                    // registers it with the reader, and BeforeDeserialization runs only on an
                    // object created here. An instance supplied by the caller does not get that
                    // call.
                    if (obj == null) {
                        global::CardDefense.OwnCardProto tmp = new global::CardDefense.OwnCardProto();
                        ProtoReader.NoteObject(tmp, source);
                        ((global::CardDefense.DataProto)tmp).BeforeDeserialization();
                        obj = tmp;
                    }
                    // ReadInt32 pairs with the WriteInt32 on the write side. A field that is
                    // absent from the stream leaves CardId at whatever the object already held.
                    int num122 = source.ReadInt32();
                    obj.CardId = num122;
                    break;
                case 2:
                    if (obj == null) {
                        global::CardDefense.OwnCardProto tmp = new global::CardDefense.OwnCardProto();
                        ProtoReader.NoteObject(tmp, source);
                        ((global::CardDefense.DataProto)tmp).BeforeDeserialization();
                        obj = tmp;
                    }
                    int num123 = source.ReadInt32();
                    obj.Lv = num123;
                    break;
                // Any nonzero varint reads back as true. Since Write only ever emits 1 for this
                // field, the round trip keeps the value.
                case 3:
                    if (obj == null) {
                        global::CardDefense.OwnCardProto tmp = new global::CardDefense.OwnCardProto();
                        ProtoReader.NoteObject(tmp, source);
                        ((global::CardDefense.DataProto)tmp).BeforeDeserialization();
                        obj = tmp;
                    }
                    bool num124 = source.ReadBoolean();
                    obj.Locked = num124;
                    break;
                case 4:
                    if (obj == null) {
                        global::CardDefense.OwnCardProto tmp = new global::CardDefense.OwnCardProto();
                        ProtoReader.NoteObject(tmp, source);
                        ((global::CardDefense.DataProto)tmp).BeforeDeserialization();
                        obj = tmp;
                    }
                    long num125 = source.ReadInt64();
                    obj.PlayerId = num125;
                    break;
                case 5:
                    if (obj == null) {
                        global::CardDefense.OwnCardProto tmp = new global::CardDefense.OwnCardProto();
                        ProtoReader.NoteObject(tmp, source);
                        ((global::CardDefense.DataProto)tmp).BeforeDeserialization();
                        obj = tmp;
                    }
                    int num126 = source.ReadInt32();
                    obj.Exp = num126;
                    break;
                case 6:
                    if (obj == null) {
                        global::CardDefense.OwnCardProto tmp = new global::CardDefense.OwnCardProto();
                        ProtoReader.NoteObject(tmp, source);
                        ((global::CardDefense.DataProto)tmp).BeforeDeserialization();
                        obj = tmp;
                    }
                    int num127 = source.ReadInt32();
                    obj.TotalExp = num127;
                    break;
                // Cases 7 to 11 restore the five equipment slots with ReadInt64, matching the
                // Int64 writes of the same field numbers.
                case 7:
                    if (obj == null) {
                        global::CardDefense.OwnCardProto tmp = new global::CardDefense.OwnCardProto();
                        ProtoReader.NoteObject(tmp, source);
                        ((global::CardDefense.DataProto)tmp).BeforeDeserialization();
                        obj = tmp;
                    }
                    long num128 = source.ReadInt64();
                    obj.Equip1RefId = num128;
                    break;
                case 8:
                    if (obj == null) {
                        global::CardDefense.OwnCardProto tmp = new global::CardDefense.OwnCardProto();
                        ProtoReader.NoteObject(tmp, source);
                        ((global::CardDefense.DataProto)tmp).BeforeDeserialization();
                        obj = tmp;
                    }
                    long num129 = source.ReadInt64();
                    obj.Equip2RefId = num129;
                    break;
                case 9:
                    if (obj == null) {
                        global::CardDefense.OwnCardProto tmp = new global::CardDefense.OwnCardProto();
                        ProtoReader.NoteObject(tmp, source);
                        ((global::CardDefense.DataProto)tmp).BeforeDeserialization();
                        obj = tmp;
                    }
                    long num130 = source.ReadInt64();
                    obj.Equip3RefId = num130;
                    break;
                case 10:
                    if (obj == null) {
                        global::CardDefense.OwnCardProto tmp = new global::CardDefense.OwnCardProto();
                        ProtoReader.NoteObject(tmp, source);
                        ((global::CardDefense.DataProto)tmp).BeforeDeserialization();
                        obj = tmp;
                    }
                    long num131 = source.ReadInt64();
                    obj.Equip4RefId = num131;
                    break;
                case 11:
                    if (obj == null) {
                        global::CardDefense.OwnCardProto tmp = new global::CardDefense.OwnCardProto();
                        ProtoReader.NoteObject(tmp, source);
                        ((global::CardDefense.DataProto)tmp).BeforeDeserialization();
                        obj = tmp;
                    }
                    long num132 = source.ReadInt64();
                    obj.Equip5RefId = num132;
                    break;
                // The wire field 12 is read as an Int32 into LimitBreakLevel, matching the
                // WriteInt32 used for it.
                case 12:
                    if (obj == null) {
                        global::CardDefense.OwnCardProto tmp = new global::CardDefense.OwnCardProto();
                        ProtoReader.NoteObject(tmp, source);
                        ((global::CardDefense.DataProto)tmp).BeforeDeserialization();
                        obj = tmp;
                    }
                    int num133 = source.ReadInt32();
                    obj.LimitBreakLevel = num133;
                    break;
                // An unmapped field number still forces the object into existence. SkipField then
                // consumes that field's payload according to its wire type, so extra fields from a
                // wider schema are dropped without an error.
                default:
                    if (obj == null) {
                        global::CardDefense.OwnCardProto tmp = new global::CardDefense.OwnCardProto();
                        ProtoReader.NoteObject(tmp, source);
                        ((global::CardDefense.DataProto)tmp).BeforeDeserialization();
                        obj = tmp;
                    }
                    source.SkipField();
                    break;
            }
        }
        // Reached with obj still null only when the message has no fields at all, for example an
        // all-default card written as zero bytes. The caller then gets a fresh object with
        // BeforeDeserialization applied, never null.
        if (obj == null) {
            global::CardDefense.OwnCardProto tmp = new global::CardDefense.OwnCardProto();
            ProtoReader.NoteObject(tmp, source);
            ((global::CardDefense.DataProto)tmp).BeforeDeserialization();
            obj = tmp;
        }
        return obj;
    }
    /// <summary>
    /// Emits OwnItemProto as four varint fields: ItemId (1), Count (2), PlayerId (3) and
    /// LastUseUnixTime (4). Each is written only when nonzero.
    /// </summary>
    private static void Write(global::CardDefense.OwnItemProto obj, ProtoWriter dest) {
        // The same exact-type guard as the card writer. A derived instance throws before any byte
        // is written.
        if (((object)obj).GetType() != typeof(global::CardDefense.OwnItemProto)) TypeModel.ThrowUnexpectedSubtype(typeof(global::CardDefense.OwnItemProto), ((object)obj).GetType());
        int num0 = obj.ItemId;
        if (num0 != 0) {
            ProtoWriter.WriteFieldHeader(1, WireType.Variant, dest);
            ProtoWriter.WriteInt32(num0, dest);
        }
        // A Count of 0 is omitted, so reading back yields the property's constructed value rather
        // than an explicit zero from the stream.
        int num1 = obj.Count;
        if (num1 != 0) {
            ProtoWriter.WriteFieldHeader(2, WireType.Variant, dest);
            ProtoWriter.WriteInt32(num1, dest);
        }
        long num2 = obj.PlayerId;
        if (num2 != 0L) {
            ProtoWriter.WriteFieldHeader(3, WireType.Variant, dest);
            ProtoWriter.WriteInt64(num2, dest);
        }
        // The timestamp is stored as a plain signed varint through WriteInt64, with no conversion.
        // A value of 0 is treated as unset and skipped.
        long num3 = obj.LastUseUnixTime;
        if (num3 != 0L) {
            ProtoWriter.WriteFieldHeader(4, WireType.Variant, dest);
            ProtoWriter.WriteInt64(num3, dest);
        }
    }
    /// <summary>
    /// Mirrors the OwnItemProto writer. It takes an optional existing instance, creates one on the
    /// first header otherwise, and returns the populated object.
    /// </summary>
    private static global::CardDefense.OwnItemProto Read(global::CardDefense.OwnItemProto obj, ProtoReader source) {
        int field;
        // The loop ends when the reader reports no further header in this message. Headers may
        // arrive in any order, since each case sets one property on its own.
        while ((field = source.ReadFieldHeader()) > 0) {
            switch (field) {
                case 1:
                    // Lazy creation happens inside each case so that an empty message still falls
                    // through to the construction after the loop. The instance is noted with the
                    // reader before any property is set.
                    if (obj == null) {
                        global::CardDefense.OwnItemProto tmp = new global::CardDefense.OwnItemProto();
                        ProtoReader.NoteObject(tmp, source);
                        ((global::CardDefense.DataProto)tmp).BeforeDeserialization();
                        obj = tmp;
                    }
                    int num22 = source.ReadInt32();
                    obj.ItemId = num22;
                    break;
                case 2:
                    if (obj == null) {
                        global::CardDefense.OwnItemProto tmp = new global::CardDefense.OwnItemProto();
                        ProtoReader.NoteObject(tmp, source);
                        ((global::CardDefense.DataProto)tmp).BeforeDeserialization();
                        obj = tmp;
                    }
                    int num23 = source.ReadInt32();
                    obj.Count = num23;
                    break;
                case 3:
                    if (obj == null) {
                        global::CardDefense.OwnItemProto tmp = new global::CardDefense.OwnItemProto();
                        ProtoReader.NoteObject(tmp, source);
                        ((global::CardDefense.DataProto)tmp).BeforeDeserialization();
                        obj = tmp;
                    }
                    // PlayerId is read as Int64 to match WriteInt64 on field 3. Reading it as
                    // Int32 would not match the writer for ids above the 32-bit range.
                    long num24 = source.ReadInt64();
                    obj.PlayerId = num24;
                    break;
                case 4:
                    if (obj == null) {
                        global::CardDefense.OwnItemProto tmp = new global::CardDefense.OwnItemProto();
                        ProtoReader.NoteObject(tmp, source);
                        ((global::CardDefense.DataProto)tmp).BeforeDeserialization();
                        obj = tmp;
                    }
                    // LastUseUnixTime comes back as the same signed 64-bit value that was written,
                    // for example 1000 round-trips as the two varint bytes 0xE8 0x07.
                    long num25 = source.ReadInt64();
                    obj.LastUseUnixTime = num25;
                    break;
                // Unmapped field numbers are skipped rather than rejected, but they still cause
                // the object to be created first.
                default:
                    if (obj == null) {
                        global::CardDefense.OwnItemProto tmp = new global::CardDefense.OwnItemProto();
                        ProtoReader.NoteObject(tmp, source);
                        ((global::CardDefense.DataProto)tmp).BeforeDeserialization();
                        obj = tmp;
                    }
                    source.SkipField();
                    break;
            }
        }
        // An empty message produces a new OwnItemProto here, so callers always receive a non-null
        // result.
        if (obj == null) {
            global::CardDefense.OwnItemProto tmp = new global::CardDefense.OwnItemProto();
            ProtoReader.NoteObject(tmp, source);
            ((global::CardDefense.DataProto)tmp).BeforeDeserialization();
            obj = tmp;
        }
        return obj;
    }
    /// <summary>
    /// Emits FormationPositionProto as field 2 (Group), field 3 (Order) and field 4 (OwnCardId).
    /// The lowest field number written by this method is 2.
    /// </summary>
    private static void Write(global::CardDefense.FormationPositionProto obj, ProtoWriter dest) {
        if (((object)obj).GetType() != typeof(global::CardDefense.FormationPositionProto)) TypeModel.ThrowUnexpectedSubtype(typeof(global::CardDefense.FormationPositionProto), ((object)obj).GetType());
        // The enum is compared against FormationGroup.None before anything is written. A None
        // group is omitted entirely, just as integer zeros are in the other writers.
        global::CardDefense.FormationGroup enum2 = obj.Group;
        if (enum2 != global::CardDefense.FormationGroup.None) {
            ProtoWriter.WriteFieldHeader(2, WireType.Variant, dest);
            // Each enum member is written as its fixed wire integer, from None = 0 to Pvp = 6. For
            // example, Partner becomes the header byte (2 << 3) | 0 = 16 followed by the byte 2.
            switch (enum2) {
                case CardDefense.FormationGroup.None:
                    ProtoWriter.WriteInt32((int)0, dest);
                    break;
                case CardDefense.FormationGroup.Master:
                    ProtoWriter.WriteInt32((int)1, dest);
                    break;
                case CardDefense.FormationGroup.Partner:
                    ProtoWriter.WriteInt32((int)2, dest);
                    break;
                case CardDefense.FormationGroup.Total:
                    ProtoWriter.WriteInt32((int)3, dest);
                    break;
                case CardDefense.FormationGroup.MyTotal:
                    ProtoWriter.WriteInt32((int)4, dest);
                    break;
                case CardDefense.FormationGroup.Rank:
                    ProtoWriter.WriteInt32((int)5, dest);
                    break;
                case CardDefense.FormationGroup.Pvp:
                    ProtoWriter.WriteInt32((int)6, dest);
                    break;
                // A FormationGroup value outside the seven listed members, such as one produced by
                // casting an arbitrary integer, throws through ThrowEnumException. This happens
                // after the field header has already been written to dest.
                default:
                    ProtoWriter.ThrowEnumException(dest, enum2);
                    break;
            }
        }
        // Order is an Int32 varint on field 3 and is skipped when 0. A reader therefore cannot
        // tell an explicit 0 from an absent value.
        int num3 = obj.Order;
        if (num3 != 0) {
            ProtoWriter.WriteFieldHeader(3, WireType.Variant, dest);
            ProtoWriter.WriteInt32(num3, dest);
        }
        // OwnCardId is written as Int64 on field 4. Its type matches the long reference ids used
        // in the card and formation records, though nothing here checks that they agree.
        long num4 = obj.OwnCardId;
        if (num4 != 0L) {
            ProtoWriter.WriteFieldHeader(4, WireType.Variant, dest);
            ProtoWriter.WriteInt64(num4, dest);
        }
    }
    /// <summary>
    /// Rebuilds FormationPositionProto. The Group field is first decoded into the local i1 through
    /// an explicit integer-to-enum mapping, and only then assigned.
    /// </summary>
    private static global::CardDefense.FormationPositionProto Read(global::CardDefense.FormationPositionProto obj, ProtoReader source) {
        // i1 starts as default(FormationGroup) and is overwritten by each field 2 header. It is
        // declared outside the loop, so a repeated field 2 simply replaces it.
        global::CardDefense.FormationGroup i1 = default;
        int field;
        while ((field = source.ReadFieldHeader()) > 0) {
            switch (field) {
                case 2:
                    if (obj == null) {
                        global::CardDefense.FormationPositionProto tmp = new global::CardDefense.FormationPositionProto();
                        ProtoReader.NoteObject(tmp, source);
                        ((global::CardDefense.DataProto)tmp).BeforeDeserialization();
                        obj = tmp;
                    }
                    int num2432 = source.ReadInt32();
                    // Only the seven wire integers 0 to 6 are accepted. For example, a wire value
                    // 5 sets i1 to FormationGroup.Rank.
                    switch (num2432) {
                        case (int)CardDefense.FormationGroup.None:
                            i1 = CardDefense.FormationGroup.None;
                            break;
                        case (int)CardDefense.FormationGroup.Master:
                            i1 = CardDefense.FormationGroup.Master;
                            break;
                        case (int)CardDefense.FormationGroup.Partner:
                            i1 = CardDefense.FormationGroup.Partner;
                            break;
                        case (int)CardDefense.FormationGroup.Total:
                            i1 = CardDefense.FormationGroup.Total;
                            break;
                        case (int)CardDefense.FormationGroup.MyTotal:
                            i1 = CardDefense.FormationGroup.MyTotal;
                            break;
                        case (int)CardDefense.FormationGroup.Rank:
                            i1 = CardDefense.FormationGroup.Rank;
                            break;
                        case (int)CardDefense.FormationGroup.Pvp:
                            i1 = CardDefense.FormationGroup.Pvp;
                            break;
                        // A wire integer with no matching member, such as 9, throws through the
                        // reader's ThrowEnumException instead of storing an undefined enum value.
                        default:
                            source.ThrowEnumException(typeof(global::CardDefense.FormationGroup), num2432);
                            break;
                    }
                    // The assignment happens only after the mapping switch, so obj.Group never
                    // holds an integer that failed the mapping.
                    var val2 = i1;
                    obj.Group = val2;
                    break;
                case 3:
                    if (obj == null) {
                        global::CardDefense.FormationPositionProto tmp = new global::CardDefense.FormationPositionProto();
                        ProtoReader.NoteObject(tmp, source);
                        ((global::CardDefense.DataProto)tmp).BeforeDeserialization();
                        obj = tmp;
                    }
                    // Order is read back as Int32 on field 3, the same encoding the writer uses.
                    int num245 = source.ReadInt32();
                    obj.Order = num245;
                    break;
                case 4:
                    if (obj == null) {
                        global::CardDefense.FormationPositionProto tmp = new global::CardDefense.FormationPositionProto();
                        ProtoReader.NoteObject(tmp, source);
                        ((global::CardDefense.DataProto)tmp).BeforeDeserialization();
                        obj = tmp;
                    }
                    // OwnCardId is read as Int64 from field 4, matching WriteInt64 on the write
                    // side.
                    long num246 = source.ReadInt64();
                    obj.OwnCardId = num246;
                    break;
                // Unknown field numbers are skipped here as in the other readers. Field 1, which
                // the writer never emits, would also land here.
                default:
                    if (obj == null) {
                        global::CardDefense.FormationPositionProto tmp = new global::CardDefense.FormationPositionProto();
                        ProtoReader.NoteObject(tmp, source);
                        ((global::CardDefense.DataProto)tmp).BeforeDeserialization();
                        obj = tmp;
                    }
                    source.SkipField();
                    break;
            }
        }
        // A message with no fields yields a freshly constructed FormationPositionProto whose
        // Group, Order and OwnCardId keep their constructed values.
        if (obj == null) {
            global::CardDefense.FormationPositionProto tmp = new global::CardDefense.FormationPositionProto();
            ProtoReader.NoteObject(tmp, source);
            ((global::CardDefense.DataProto)tmp).BeforeDeserialization();
            obj = tmp;
        }
        return obj;
    }
    /// <summary>
    /// Emits FormationProto as masterGroup on field 1, then six blocks of six reference ids. Block
    /// n, counting from 1, uses field 10n for its master id and 10n+1 to 10n+5 for its five
    /// position ids. Every id equal to 0 is left out.
    /// </summary>
    private static void Write(global::CardDefense.FormationProto obj, ProtoWriter dest) {
        if (((object)obj).GetType() != typeof(global::CardDefense.FormationProto)) TypeModel.ThrowUnexpectedSubtype(typeof(global::CardDefense.FormationProto), ((object)obj).GetType());
        // masterGroup goes through the same explicit FormationGroup mapping as
        // FormationPositionProto.Group, but on field 1. A None value is omitted.
        global::CardDefense.FormationGroup enum2 = obj.masterGroup;
        if (enum2 != global::CardDefense.FormationGroup.None) {
            ProtoWriter.WriteFieldHeader(1, WireType.Variant, dest);
            switch (enum2) {
                case CardDefense.FormationGroup.None:
                    ProtoWriter.WriteInt32((int)0, dest);
                    break;
                case CardDefense.FormationGroup.Master:
                    ProtoWriter.WriteInt32((int)1, dest);
                    break;
                case CardDefense.FormationGroup.Partner:
                    ProtoWriter.WriteInt32((int)2, dest);
                    break;
                case CardDefense.FormationGroup.Total:
                    ProtoWriter.WriteInt32((int)3, dest);
                    break;
                case CardDefense.FormationGroup.MyTotal:
                    ProtoWriter.WriteInt32((int)4, dest);
                    break;
                case CardDefense.FormationGroup.Rank:
                    ProtoWriter.WriteInt32((int)5, dest);
                    break;
                case CardDefense.FormationGroup.Pvp:
                    ProtoWriter.WriteInt32((int)6, dest);
                    break;
                // An undefined FormationGroup value throws here after the field 1 header has
                // already been written to dest.
                default:
                    ProtoWriter.ThrowEnumException(dest, enum2);
                    break;
            }
        }
        // Block one starts at field 10. Field numbers 2 to 9 are not used by this writer.
        long num3 = obj.masterOneRefId;
        if (num3 != 0L) {
            ProtoWriter.WriteFieldHeader(10, WireType.Variant, dest);
            ProtoWriter.WriteInt64(num3, dest);
        }
        // Position ids within a block take the next five field numbers. For example,
        // positionOne3RefId is field 13, which is 10 + 3.
        long num4 = obj.positionOne1RefId;
        if (num4 != 0L) {
            ProtoWriter.WriteFieldHeader(11, WireType.Variant, dest);
            ProtoWriter.WriteInt64(num4, dest);
        }
        long num5 = obj.positionOne2RefId;
        if (num5 != 0L) {
            ProtoWriter.WriteFieldHeader(12, WireType.Variant, dest);
            ProtoWriter.WriteInt64(num5, dest);
        }
        long num6 = obj.positionOne3RefId;
        if (num6 != 0L) {
            ProtoWriter.WriteFieldHeader(13, WireType.Variant, dest);
            ProtoWriter.WriteInt64(num6, dest);
        }
        long num7 = obj.positionOne4RefId;
        if (num7 != 0L) {
            ProtoWriter.WriteFieldHeader(14, WireType.Variant, dest);
            ProtoWriter.WriteInt64(num7, dest);
        }
        long num8 = obj.positionOne5RefId;
        if (num8 != 0L) {
            ProtoWriter.WriteFieldHeader(15, WireType.Variant, dest);
            ProtoWriter.WriteInt64(num8, dest);
        }
        // Block two occupies fields 20 to 25. The jump from 15 to 20 keeps each block's master on
        // a multiple of ten.
        long num9 = obj.masterTwoRefId;
        if (num9 != 0L) {
            ProtoWriter.WriteFieldHeader(20, WireType.Variant, dest);
            ProtoWriter.WriteInt64(num9, dest);
        }
        long num10 = obj.positionTwo1RefId;
        if (num10 != 0L) {
            ProtoWriter.WriteFieldHeader(21, WireType.Variant, dest);
            ProtoWriter.WriteInt64(num10, dest);
        }
        long num11 = obj.positionTwo2RefId;
        if (num11 != 0L) {
            ProtoWriter.WriteFieldHeader(22, WireType.Variant, dest);
            ProtoWriter.WriteInt64(num11, dest);
        }
        long num12 = obj.positionTwo3RefId;
        if (num12 != 0L) {
            ProtoWriter.WriteFieldHeader(23, WireType.Variant, dest);
            ProtoWriter.WriteInt64(num12, dest);
        }
        long num13 = obj.positionTwo4RefId;
        if (num13 != 0L) {
            ProtoWriter.WriteFieldHeader(24, WireType.Variant, dest);
            ProtoWriter.WriteInt64(num13, dest);
        }
        long num14 = obj.positionTwo5RefId;
        if (num14 != 0L) {
            ProtoWriter.WriteFieldHeader(25, WireType.Variant, dest);
            ProtoWriter.WriteInt64(num14, dest);
        }
        // Block three occupies fields 30 to 35. For example, positionThree4RefId is field 34,
        // whose header value 34 << 3 = 272 is written as the two varint bytes 0x90 0x02.
        long num15 = obj.masterThreeRefId;
        if (num15 != 0L) {
            ProtoWriter.WriteFieldHeader(30, WireType.Variant, dest);
            ProtoWriter.WriteInt64(num15, dest);
        }
        long num16 = obj.positionThree1RefId;
        if (num16 != 0L) {
            ProtoWriter.WriteFieldHeader(31, WireType.Variant, dest);
            ProtoWriter.WriteInt64(num16, dest);
        }
        long num17 = obj.positionThree2RefId;
        if (num17 != 0L) {
            ProtoWriter.WriteFieldHeader(32, WireType.Variant, dest);
            ProtoWriter.WriteInt64(num17, dest);
        }
        long num18 = obj.positionThree3RefId;
        if (num18 != 0L) {
            ProtoWriter.WriteFieldHeader(33, WireType.Variant, dest);
            ProtoWriter.WriteInt64(num18, dest);
        }
        long num19 = obj.positionThree4RefId;
        if (num19 != 0L) {
            ProtoWriter.WriteFieldHeader(34, WireType.Variant, dest);
            ProtoWriter.WriteInt64(num19, dest);
        }
        long num20 = obj.positionThree5RefId;
        if (num20 != 0L) {
            ProtoWriter.WriteFieldHeader(35, WireType.Variant, dest);
            ProtoWriter.WriteInt64(num20, dest);
        }
        // Block four occupies fields 40 to 45. From field 16 upward every header needs two varint
        // bytes, so each nonzero id in blocks two to six costs one byte more than in block one.
        long num21 = obj.masterFourRefId;
        if (num21 != 0L) {
            ProtoWriter.WriteFieldHeader(40, WireType.Variant, dest);
            ProtoWriter.WriteInt64(num21, dest);
        }
        long num22 = obj.positionFour1RefId;
        if (num22 != 0L) {
            ProtoWriter.WriteFieldHeader(41, WireType.Variant, dest);
            ProtoWriter.WriteInt64(num22, dest);
        }
        long num23 = obj.positionFour2RefId;
        if (num23 != 0L) {
            ProtoWriter.WriteFieldHeader(42, WireType.Variant, dest);
            ProtoWriter.WriteInt64(num23, dest);
        }
        long num24 = obj.positionFour3RefId;
        if (num24 != 0L) {
            ProtoWriter.WriteFieldHeader(43, WireType.Variant, dest);
            ProtoWriter.WriteInt64(num24, dest);
        }
        long num25 = obj.positionFour4RefId;
        if (num25 != 0L) {
            ProtoWriter.WriteFieldHeader(44, WireType.Variant, dest);
            ProtoWriter.WriteInt64(num25, dest);
        }
        long num26 = obj.positionFour5RefId;
        if (num26 != 0L) {
            ProtoWriter.WriteFieldHeader(45, WireType.Variant, dest);
            ProtoWriter.WriteInt64(num26, dest);
        }
        // Block five occupies fields 50 to 55, following the same master-then-five-positions
        // layout.
        long num27 = obj.masterFiveRefId;
        if (num27 != 0L) {
            ProtoWriter.WriteFieldHeader(50, WireType.Variant, dest);
            ProtoWriter.WriteInt64(num27, dest);
        }
        long num28 = obj.positionFive1RefId;
        if (num28 != 0L) {
            ProtoWriter.WriteFieldHeader(51, WireType.Variant, dest);
            ProtoWriter.WriteInt64(num28, dest);
        }
        long num29 = obj.positionFive2RefId;
        if (num29 != 0L) {
            ProtoWriter.WriteFieldHeader(52, WireType.Variant, dest);
            ProtoWriter.WriteInt64(num29, dest);
        }
        long num30 = obj.positionFive3RefId;
        if (num30 != 0L) {
            ProtoWriter.WriteFieldHeader(53, WireType.Variant, dest);
            ProtoWriter.WriteInt64(num30, dest);
        }
        long num31 = obj.positionFive4RefId;
        if (num31 != 0L) {
            ProtoWriter.WriteFieldHeader(54, WireType.Variant, dest);
            ProtoWriter.WriteInt64(num31, dest);
        }
        long num32 = obj.positionFive5RefId;
        if (num32 != 0L) {
            ProtoWriter.WriteFieldHeader(55, WireType.Variant, dest);
            ProtoWriter.WriteInt64(num32, dest);
        }
        // Block six occupies fields 60 to 65, the highest field numbers written for
        // FormationProto.
        long num33 = obj.masterSixRefId;
        if (num33 != 0L) {
            ProtoWriter.WriteFieldHeader(60, WireType.Variant, dest);
            ProtoWriter.WriteInt64(num33, dest);
        }
        long num34 = obj.positionSix1RefId;
        if (num34 != 0L) {
            ProtoWriter.WriteFieldHeader(61, WireType.Variant, dest);
            ProtoWriter.WriteInt64(num34, dest);
        }
        long num35 = obj.positionSix2RefId;
        if (num35 != 0L) {
            ProtoWriter.WriteFieldHeader(62, WireType.Variant, dest);
            ProtoWriter.WriteInt64(num35, dest);
        }
        long num36 = obj.positionSix3RefId;
        if (num36 != 0L) {
            ProtoWriter.WriteFieldHeader(63, WireType.Variant, dest);
            ProtoWriter.WriteInt64(num36, dest);
        }
        long num37 = obj.positionSix4RefId;
        if (num37 != 0L) {
            ProtoWriter.WriteFieldHeader(64, WireType.Variant, dest);
            ProtoWriter.WriteInt64(num37, dest);
        }
        // positionSix5RefId on field 65 is the last field written. A formation whose ids are all
        // zero and whose group is None therefore produces an empty message.
        long num38 = obj.positionSix5RefId;
        if (num38 != 0L) {
            ProtoWriter.WriteFieldHeader(65, WireType.Variant, dest);
            ProtoWriter.WriteInt64(num38, dest);
        }
    }
}
