/*
 * Converts several CardDefense messages to and from the protobuf wire format through ProtoWriter
 * and ProtoReader. Each Write first checks that the object is exactly the expected type. It then
 * emits a field header followed by the value for each field that differs from its default, so zero
 * numbers, false flags and null strings are left out. Each Read loops over field headers until the
 * reader reports none remain and dispatches on the field number. It fills the object it was given
 * or creates one on the first field seen. Field numbers and wire types in a Write must match the
 * cases of the Read for the same type, or values land in the wrong member or are skipped.
 */
using System;
using ProtoBuf;

public sealed partial class ProtoBufSerializer : ProtoBuf.Meta.TypeModel
{
  /// <summary>
  /// Merges a FormationProto from the reader into obj, or into a new instance when obj is null.
  /// Field 1 is the group enum. The int64 reference ids use numbers grouped by tens: the tens digit
  /// 1 to 6 picks the group, and the units digit picks the slot, with 0 for the master and 1 to 5
  /// for the positions. For example, field 43 lands in positionFour3RefId and field 50 in
  /// masterFiveRefId. Numbers outside these blocks, such as 16 or 26, fall to the default case and
  /// are skipped.
  /// </summary>
  static CardDefense.FormationProto Read(CardDefense.FormationProto obj, ProtoReader reader)
  {
    // Declared outside the loop, but case 1 always assigns it or hands the value to
    // ThrowEnumException before it is stored. If field 1 appears twice in the stream, the later
    // value wins.
    CardDefense.FormationGroup tmpEnumVal = default(CardDefense.FormationGroup);
    int num;
    // ReadFieldHeader yields a positive field number per field and zero once the message ends,
    // which stops the loop.
    while ((num = reader.ReadFieldHeader()) > 0)
    {
      int field;
      switch (num)
      {
        case 1:
          // The instance is created lazily on the first field. The order is construct, register
          // with the reader through NoteObject, run the BeforeDeserialization hook, and only then
          // assign fields, so the hook runs before any value is written into the object.
          if (obj == null)
          {
            var tmp = new CardDefense.FormationProto();
            ProtoReader.NoteObject(tmp, reader);
            tmp.BeforeDeserialization();
            obj = tmp;
          }
          // The enum travels as a plain int32 and is mapped by an explicit switch instead of a
          // cast. For example, 3 becomes Position3.
          field = reader.ReadInt32();
          switch (field)
          {
            default:
              // Only 0 to 6 have a mapping. A value such as 7 or -1 is passed with the enum type
              // to ThrowEnumException instead of being stored.
              reader.ThrowEnumException(typeof(CardDefense.FormationGroup), field);
              break;

            case 0:
              tmpEnumVal = CardDefense.FormationGroup.Master;
              break;

            case 1:
              tmpEnumVal = CardDefense.FormationGroup.Position1;
              break;

            case 2:
              tmpEnumVal = CardDefense.FormationGroup.Position2;
              break;

            case 3:
              tmpEnumVal = CardDefense.FormationGroup.Position3;
              break;

            case 4:
              tmpEnumVal = CardDefense.FormationGroup.Position4;
              break;

            case 5:
              tmpEnumVal = CardDefense.FormationGroup.Position5;
              break;

            case 6:
              tmpEnumVal = CardDefense.FormationGroup.Position6;
              break;
          }
          // Assigned after the inner switch, so masterGroup receives only the value mapped above.
          obj.masterGroup = tmpEnumVal;
          break;

        // Group one starts here. Field 10 is the group's master id, and 11 to 15 are its five
        // position ids.
        case 10:
          if (((obj == null))) {var tmp = new CardDefense.FormationProto();ProtoReader.NoteObject(tmp, reader);tmp.BeforeDeserialization();obj = tmp;}
          long tmp0;
          // Read as a varint int64, so a sender writing this field must use the Variant wire type
          // with a 64-bit value.
          tmp0 = reader.ReadInt64();
          obj.masterOneRefId = tmp0;
          break;

        case 11:
          if (((obj == null))) {var tmp = new CardDefense.FormationProto();ProtoReader.NoteObject(tmp, reader);tmp.BeforeDeserialization();obj = tmp;}
          long tmp1;
          tmp1 = reader.ReadInt64();
          obj.positionOne1RefId = tmp1;
          break;

        case 12:
          if (((obj == null))) {var tmp = new CardDefense.FormationProto();ProtoReader.NoteObject(tmp, reader);tmp.BeforeDeserialization();obj = tmp;}
          long tmp2;
          tmp2 = reader.ReadInt64();
          obj.positionOne2RefId = tmp2;
          break;

        case 13:
          if (((obj == null))) {var tmp = new CardDefense.FormationProto();ProtoReader.NoteObject(tmp, reader);tmp.BeforeDeserialization();obj = tmp;}
          long tmp3;
          tmp3 = reader.ReadInt64();
          obj.positionOne3RefId = tmp3;
          break;

        case 14:
          if (((obj == null))) {var tmp = new CardDefense.FormationProto();ProtoReader.NoteObject(tmp, reader);tmp.BeforeDeserialization();obj = tmp;}
          long tmp4;
          tmp4 = reader.ReadInt64();
          obj.positionOne4RefId = tmp4;
          break;

        case 15:
          if (((obj == null))) {var tmp = new CardDefense.FormationProto();ProtoReader.NoteObject(tmp, reader);tmp.BeforeDeserialization();obj = tmp;}
          long tmp5;
          tmp5 = reader.ReadInt64();
          obj.positionOne5RefId = tmp5;
          break;

        // Group two: field 20 is the master id and 21 to 25 are positions 1 to 5, mirroring the
        // first group one block of ten higher.
        case 20:
          if (((obj == null))) {var tmp = new CardDefense.FormationProto();ProtoReader.NoteObject(tmp, reader);tmp.BeforeDeserialization();obj = tmp;}
          long tmp6;
          tmp6 = reader.ReadInt64();
          obj.masterTwoRefId = tmp6;
          break;

        case 21:
          if (((obj == null))) {var tmp = new CardDefense.FormationProto();ProtoReader.NoteObject(tmp, reader);tmp.BeforeDeserialization();obj = tmp;}
          long tmp7;
          tmp7 = reader.ReadInt64();
          obj.positionTwo1RefId = tmp7;
          break;

        case 22:
          if (((obj == null))) {var tmp = new CardDefense.FormationProto();ProtoReader.NoteObject(tmp, reader);tmp.BeforeDeserialization();obj = tmp;}
          long tmp8;
          tmp8 = reader.ReadInt64();
          obj.positionTwo2RefId = tmp8;
          break;

        case 23:
          if (((obj == null))) {var tmp = new CardDefense.FormationProto();ProtoReader.NoteObject(tmp, reader);tmp.BeforeDeserialization();obj = tmp;}
          long tmp9;
          tmp9 = reader.ReadInt64();
          obj.positionTwo3RefId = tmp9;
          break;

        case 24:
          if (((obj == null))) {var tmp = new CardDefense.FormationProto();ProtoReader.NoteObject(tmp, reader);tmp.BeforeDeserialization();obj = tmp;}
          long tmp10;
          tmp10 = reader.ReadInt64();
          obj.positionTwo4RefId = tmp10;
          break;

        case 25:
          if (((obj == null))) {var tmp = new CardDefense.FormationProto();ProtoReader.NoteObject(tmp, reader);tmp.BeforeDeserialization();obj = tmp;}
          long tmp11;
          tmp11 = reader.ReadInt64();
          obj.positionTwo5RefId = tmp11;
          break;

        // Group three: 30 for the master id and 31 to 35 for the positions.
        case 30:
          if (((obj == null))) {var tmp = new CardDefense.FormationProto();ProtoReader.NoteObject(tmp, reader);tmp.BeforeDeserialization();obj = tmp;}
          long tmp12;
          tmp12 = reader.ReadInt64();
          obj.masterThreeRefId = tmp12;
          break;

        case 31:
          if (((obj == null))) {var tmp = new CardDefense.FormationProto();ProtoReader.NoteObject(tmp, reader);tmp.BeforeDeserialization();obj = tmp;}
          long tmp13;
          tmp13 = reader.ReadInt64();
          obj.positionThree1RefId = tmp13;
          break;

        case 32:
          if (((obj == null))) {var tmp = new CardDefense.FormationProto();ProtoReader.NoteObject(tmp, reader);tmp.BeforeDeserialization();obj = tmp;}
          long tmp14;
          tmp14 = reader.ReadInt64();
          obj.positionThree2RefId = tmp14;
          break;

        case 33:
          if (((obj == null))) {var tmp = new CardDefense.FormationProto();ProtoReader.NoteObject(tmp, reader);tmp.BeforeDeserialization();obj = tmp;}
          long tmp15;
          tmp15 = reader.ReadInt64();
          obj.positionThree3RefId = tmp15;
          break;

        case 34:
          if (((obj == null))) {var tmp = new CardDefense.FormationProto();ProtoReader.NoteObject(tmp, reader);tmp.BeforeDeserialization();obj = tmp;}
          long tmp16;
          tmp16 = reader.ReadInt64();
          obj.positionThree4RefId = tmp16;
          break;

        case 35:
          if (((obj == null))) {var tmp = new CardDefense.FormationProto();ProtoReader.NoteObject(tmp, reader);tmp.BeforeDeserialization();obj = tmp;}
          long tmp17;
          tmp17 = reader.ReadInt64();
          obj.positionThree5RefId = tmp17;
          break;

        // Group four: 40 for the master id and 41 to 45 for the positions.
        case 40:
          if (((obj == null))) {var tmp = new CardDefense.FormationProto();ProtoReader.NoteObject(tmp, reader);tmp.BeforeDeserialization();obj = tmp;}
          long tmp18;
          tmp18 = reader.ReadInt64();
          obj.masterFourRefId = tmp18;
          break;

        case 41:
          if (((obj == null))) {var tmp = new CardDefense.FormationProto();ProtoReader.NoteObject(tmp, reader);tmp.BeforeDeserialization();obj = tmp;}
          long tmp19;
          tmp19 = reader.ReadInt64();
          obj.positionFour1RefId = tmp19;
          break;

        case 42:
          if (((obj == null))) {var tmp = new CardDefense.FormationProto();ProtoReader.NoteObject(tmp, reader);tmp.BeforeDeserialization();obj = tmp;}
          long tmp20;
          tmp20 = reader.ReadInt64();
          obj.positionFour2RefId = tmp20;
          break;

        case 43:
          if (((obj == null))) {var tmp = new CardDefense.FormationProto();ProtoReader.NoteObject(tmp, reader);tmp.BeforeDeserialization();obj = tmp;}
          long tmp21;
          tmp21 = reader.ReadInt64();
          obj.positionFour3RefId = tmp21;
          break;

        case 44:
          if (((obj == null))) {var tmp = new CardDefense.FormationProto();ProtoReader.NoteObject(tmp, reader);tmp.BeforeDeserialization();obj = tmp;}
          long tmp22;
          tmp22 = reader.ReadInt64();
          obj.positionFour4RefId = tmp22;
          break;

        case 45:
          if (((obj == null))) {var tmp = new CardDefense.FormationProto();ProtoReader.NoteObject(tmp, reader);tmp.BeforeDeserialization();obj = tmp;}
          long tmp23;
          tmp23 = reader.ReadInt64();
          obj.positionFour5RefId = tmp23;
          break;

        // Group five: 50 for the master id and 51 to 55 for the positions.
        case 50:
          if (((obj == null))) {var tmp = new CardDefense.FormationProto();ProtoReader.NoteObject(tmp, reader);tmp.BeforeDeserialization();obj = tmp;}
          long tmp24;
          tmp24 = reader.ReadInt64();
          obj.masterFiveRefId = tmp24;
          break;

        case 51:
          if (((obj == null))) {var tmp = new CardDefense.FormationProto();ProtoReader.NoteObject(tmp, reader);tmp.BeforeDeserialization();obj = tmp;}
          long tmp25;
          tmp25 = reader.ReadInt64();
          obj.positionFive1RefId = tmp25;
          break;

        case 52:
          if (((obj == null))) {var tmp = new CardDefense.FormationProto();ProtoReader.NoteObject(tmp, reader);tmp.BeforeDeserialization();obj = tmp;}
          long tmp26;
          tmp26 = reader.ReadInt64();
          obj.positionFive2RefId = tmp26;
          break;

        case 53:
          if (((obj == null))) {var tmp = new CardDefense.FormationProto();ProtoReader.NoteObject(tmp, reader);tmp.BeforeDeserialization();obj = tmp;}
          long tmp27;
          tmp27 = reader.ReadInt64();
          obj.positionFive3RefId = tmp27;
          break;

        case 54:
          if (((obj == null))) {var tmp = new CardDefense.FormationProto();ProtoReader.NoteObject(tmp, reader);tmp.BeforeDeserialization();obj = tmp;}
          long tmp28;
          tmp28 = reader.ReadInt64();
          obj.positionFive4RefId = tmp28;
          break;

        case 55:
          if (((obj == null))) {var tmp = new CardDefense.FormationProto();ProtoReader.NoteObject(tmp, reader);tmp.BeforeDeserialization();obj = tmp;}
          long tmp29;
          tmp29 = reader.ReadInt64();
          obj.positionFive5RefId = tmp29;
          break;

        // Group six, the last block: 60 for the master id and 61 to 65 for the positions.
        case 60:
          if (((obj == null))) {var tmp = new CardDefense.FormationProto();ProtoReader.NoteObject(tmp, reader);tmp.BeforeDeserialization();obj = tmp;}
          long tmp30;
          tmp30 = reader.ReadInt64();
          obj.masterSixRefId = tmp30;
          break;

        case 61:
          if (((obj == null))) {var tmp = new CardDefense.FormationProto();ProtoReader.NoteObject(tmp, reader);tmp.BeforeDeserialization();obj = tmp;}
          long tmp31;
          tmp31 = reader.ReadInt64();
          obj.positionSix1RefId = tmp31;
          break;

        case 62:
          if (((obj == null))) {var tmp = new CardDefense.FormationProto();ProtoReader.NoteObject(tmp, reader);tmp.BeforeDeserialization();obj = tmp;}
          long tmp32;
          tmp32 = reader.ReadInt64();
          obj.positionSix2RefId = tmp32;
          break;

        case 63:
          if (((obj == null))) {var tmp = new CardDefense.FormationProto();ProtoReader.NoteObject(tmp, reader);tmp.BeforeDeserialization();obj = tmp;}
          long tmp33;
          tmp33 = reader.ReadInt64();
          obj.positionSix3RefId = tmp33;
          break;

        case 64:
          if (((obj == null))) {var tmp = new CardDefense.FormationProto();ProtoReader.NoteObject(tmp, reader);tmp.BeforeDeserialization();obj = tmp;}
          long tmp34;
          tmp34 = reader.ReadInt64();
          obj.positionSix4RefId = tmp34;
          break;

        case 65:
          if (((obj == null))) {var tmp = new CardDefense.FormationProto();ProtoReader.NoteObject(tmp, reader);tmp.BeforeDeserialization();obj = tmp;}
          long tmp35;
          tmp35 = reader.ReadInt64();
          obj.positionSix5RefId = tmp35;
          break;

        // Unknown field numbers still cause the object to be created, and SkipField consumes the
        // field's payload so the next ReadFieldHeader starts at a real header.
        default:
          if (((obj == null))) {var tmp = new CardDefense.FormationProto();ProtoReader.NoteObject(tmp, reader);tmp.BeforeDeserialization();obj = tmp;}
          reader.SkipField();
          break;
      }
    }
    // Handles a message with no fields at all. The caller then still receives a fresh,
    // hook-initialised instance, so this method never returns null.
    if(obj == null){var tmp = new CardDefense.FormationProto();ProtoReader.NoteObject(tmp, reader);tmp.BeforeDeserialization();obj = tmp;}
    return obj;
  }

  /// <summary>
  /// Serializes a ShopCommodityProto as fields 1 to 3. obj must not be null, since GetType is
  /// called on it first. A derived type is rejected through ThrowUnexpectedSubtype instead of being
  /// written as if it were the base type.
  /// </summary>
  static void Write(CardDefense.ShopCommodityProto obj, ProtoWriter writer)
  {
    if (((object)(obj)).GetType() != typeof(CardDefense.ShopCommodityProto)) ThrowUnexpectedSubtype(typeof(CardDefense.ShopCommodityProto), ((object)(obj)).GetType());
    int num0 = obj.CommodityId;
    // A zero id is not written. On read, the member then keeps whatever value the new or passed-in
    // object already holds.
    if(num0 != default(int))
    {
      // The header carries both field number 1 and the Variant wire type. It must be written
      // before the value, and it must match case 1 of the matching Read.
      ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
      ProtoWriter.WriteInt32(num0, writer);
    }
    int num1 = obj.RemainingCount;
    if(num1 != default(int))
    {
      ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
      ProtoWriter.WriteInt32(num1, writer);
    }
    bool flag2 = obj.Active;
    // Only true is emitted. A false flag produces no bytes, and Read leaves Active untouched.
    if (flag2)
    {
      ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);
      ProtoWriter.WriteBoolean(flag2, writer);
    }
  }


  /// <summary>
  /// Reads fields 1 to 3 back into a ShopCommodityProto. When obj is passed in, fields missing from
  /// the stream keep their current values, so omitted zeros and false do not reset an existing
  /// object.
  /// </summary>
  static CardDefense.ShopCommodityProto Read(CardDefense.ShopCommodityProto obj, ProtoReader reader)
  {
    int num;
    // The switch is the whole loop body. There are no braces, so each break leaves only the switch
    // and the loop reads the next header.
    while ((num = reader.ReadFieldHeader()) > 0)
      switch (num)
      {
        case 1:
          if (((obj == null))) {var tmp = new CardDefense.ShopCommodityProto();ProtoReader.NoteObject(tmp, reader);tmp.BeforeDeserialization();obj = tmp;}
          int tmp0;
          tmp0 = reader.ReadInt32();
          obj.CommodityId = tmp0;
          break;

        case 2:
          if (((obj == null))) {var tmp = new CardDefense.ShopCommodityProto();ProtoReader.NoteObject(tmp, reader);tmp.BeforeDeserialization();obj = tmp;}
          int tmp1;
          tmp1 = reader.ReadInt32();
          obj.RemainingCount = tmp1;
          break;

        case 3:
          if (((obj == null))) {var tmp = new CardDefense.ShopCommodityProto();ProtoReader.NoteObject(tmp, reader);tmp.BeforeDeserialization();obj = tmp;}
          bool tmp2;
          // ReadBoolean reads the Variant written by WriteBoolean. Because Write omits false, this
          // case is normally hit only with true.
          tmp2 = reader.ReadBoolean();
          obj.Active = tmp2;
          break;

        default:
          if (((obj == null))) {var tmp = new CardDefense.ShopCommodityProto();ProtoReader.NoteObject(tmp, reader);tmp.BeforeDeserialization();obj = tmp;}
          reader.SkipField();
          break;
      }
    // A stream with no fields still yields a new ShopCommodityProto instead of null.
    if(obj == null){var tmp = new CardDefense.ShopCommodityProto();ProtoReader.NoteObject(tmp, reader);tmp.BeforeDeserialization();obj = tmp;}
    return obj;
  }

  /// <summary>
  /// Serializes a CityProto: cityId as field 1, name as field 2 and isOpen as field 3. The same
  /// exact-type check applies, so obj must be non-null and not a subclass.
  /// </summary>
  static void Write(CardDefense.CityProto obj, ProtoWriter writer)
  {
    if (((object)(obj)).GetType() != typeof(CardDefense.CityProto)) ThrowUnexpectedSubtype(typeof(CardDefense.CityProto), ((object)(obj)).GetType());
    int num0 = obj.cityId;
    if(num0 != default(int))
    {
      ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
      ProtoWriter.WriteInt32(num0, writer);
    }
    string str1 = obj.name;
    // The test is for null only, so an empty name is still written as a zero-length string field,
    // and an empty name survives a round trip as empty, not as absent.
    if(str1 != null)
    {
      // WireType.String is length-delimited, which is what ReadString in case 2 expects.
      ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
      ProtoWriter.WriteString(str1, writer);
    }
    bool flag2 = obj.isOpen;
    if (flag2)
    {
      ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);
      ProtoWriter.WriteBoolean(flag2, writer);
    }
  }


  /// <summary>
  /// Reads a CityProto using the same lazy-creation and skip-unknown pattern as the other readers.
  /// </summary>
  static CardDefense.CityProto Read(CardDefense.CityProto obj, ProtoReader reader)
  {
    int num;
    while ((num = reader.ReadFieldHeader()) > 0)
      switch (num)
      {
        case 1:
          if (((obj == null))) {var tmp = new CardDefense.CityProto();ProtoReader.NoteObject(tmp, reader);tmp.BeforeDeserialization();obj = tmp;}
          int tmp0;
          tmp0 = reader.ReadInt32();
          obj.cityId = tmp0;
          break;

        case 2:
          if (((obj == null))) {var tmp = new CardDefense.CityProto();ProtoReader.NoteObject(tmp, reader);tmp.BeforeDeserialization();obj = tmp;}
          string tmp1;
          tmp1 = reader.ReadString();
          // The null guard means a null result never overwrites a name already set on a passed-in
          // or hook-initialised object.
          if(tmp1 != null) obj.name = tmp1;
          break;

        case 3:
          if (((obj == null))) {var tmp = new CardDefense.CityProto();ProtoReader.NoteObject(tmp, reader);tmp.BeforeDeserialization();obj = tmp;}
          bool tmp2;
          tmp2 = reader.ReadBoolean();
          obj.isOpen = tmp2;
          break;

        default:
          if (((obj == null))) {var tmp = new CardDefense.CityProto();ProtoReader.NoteObject(tmp, reader);tmp.BeforeDeserialization();obj = tmp;}
          reader.SkipField();
          break;
      }
    // Creates an empty CityProto when the message held no fields, keeping the return value
    // non-null.
    if(obj == null){var tmp = new CardDefense.CityProto();ProtoReader.NoteObject(tmp, reader);tmp.BeforeDeserialization();obj = tmp;}
    return obj;
  }

  /// <summary>
  /// Serializes a ClanProto. Fields 1 to 3 have the same layout as CityProto (id, name, open flag),
  /// and field 4 is the dollPos string. A reader for either type decodes the first three fields of
  /// the other the same way.
  /// </summary>
  static void Write(CardDefense.ClanProto obj, ProtoWriter writer)
  {
    if (((object)(obj)).GetType() != typeof(CardDefense.ClanProto)) ThrowUnexpectedSubtype(typeof(CardDefense.ClanProto), ((object)(obj)).GetType());
    int num0 = obj.clanId;
    if(num0 != default(int))
    {
      ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
      ProtoWriter.WriteInt32(num0, writer);
    }
    string str1 = obj.name;
    if(str1 != null)
    {
      ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
      ProtoWriter.WriteString(str1, writer);
    }
    bool flag2 = obj.isOpen;
    if (flag2)
    {
      ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);
      ProtoWriter.WriteBoolean(flag2, writer);
    }
    // dollPos is written under the same rule as name: only a null string is skipped, and an empty
    // one is emitted.
    string str3 = obj.dollPos;
    if(str3 != null)
    {
      ProtoWriter.WriteFieldHeader(4, WireType.String, writer);
      ProtoWriter.WriteString(str3, writer);
    }
  }


  /// <summary>
  /// Reads a ClanProto. Case 4 must stay a string read to match the String wire type used for
  /// dollPos in Write.
  /// </summary>
  static CardDefense.ClanProto Read(CardDefense.ClanProto obj, ProtoReader reader)
  {
    int num;
    while ((num = reader.ReadFieldHeader()) > 0)
      switch (num)
      {
        case 1:
          if (((obj == null))) {var tmp = new CardDefense.ClanProto();ProtoReader.NoteObject(tmp, reader);tmp.BeforeDeserialization();obj = tmp;}
          int tmp0;
          tmp0 = reader.ReadInt32();
          obj.clanId = tmp0;
          break;

        case 2:
          if (((obj == null))) {var tmp = new CardDefense.ClanProto();ProtoReader.NoteObject(tmp, reader);tmp.BeforeDeserialization();obj = tmp;}
          string tmp1;
          tmp1 = reader.ReadString();
          if(tmp1 != null) obj.name = tmp1;
          break;

        case 3:
          if (((obj == null))) {var tmp = new CardDefense.ClanProto();ProtoReader.NoteObject(tmp, reader);tmp.BeforeDeserialization();obj = tmp;}
          bool tmp2;
          tmp2 = reader.ReadBoolean();
          obj.isOpen = tmp2;
          break;

        case 4:
          if (((obj == null))) {var tmp = new CardDefense.ClanProto();ProtoReader.NoteObject(tmp, reader);tmp.BeforeDeserialization();obj = tmp;}
          string tmp3;
          tmp3 = reader.ReadString();
          // As with name, a null read result leaves dollPos at its existing value.
          if(tmp3 != null) obj.dollPos = tmp3;
          break;

        default:
          if (((obj == null))) {var tmp = new CardDefense.ClanProto();ProtoReader.NoteObject(tmp, reader);tmp.BeforeDeserialization();obj = tmp;}
          reader.SkipField();
          break;
      }
    // Returns a fresh ClanProto for an empty message.
    if(obj == null){var tmp = new CardDefense.ClanProto();ProtoReader.NoteObject(tmp, reader);tmp.BeforeDeserialization();obj = tmp;}
    return obj;
  }

  /// <summary>
  /// Serializes a GatherQuestProto with three int32 fields and one int64 field, each written only
  /// when non-zero.
  /// </summary>
  static void Write(CardDefense.GatherQuestProto obj, ProtoWriter writer)
  {
    if (((object)(obj)).GetType() != typeof(CardDefense.GatherQuestProto)) ThrowUnexpectedSubtype(typeof(CardDefense.GatherQuestProto), ((object)(obj)).GetType());
    int num0 = obj.gatherQuestId;
    if(num0 != default(int))
    {
      ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
      ProtoWriter.WriteInt32(num0, writer);
    }
    int num1 = obj.ShowType;
    if(num1 != default(int))
    {
      ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
      ProtoWriter.WriteInt32(num1, writer);
    }
    int num2 = obj.flagCount;
    if(num2 != default(int))
    {
      ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);
      ProtoWriter.WriteInt32(num2, writer);
    }
    // resetTimeTick is a long and goes out through WriteInt64. The matching case 4 reads it with
    // ReadInt64, so both sides keep the full 64-bit range.
    long num3 = obj.resetTimeTick;
    if(num3 != default(long))
    {
      ProtoWriter.WriteFieldHeader(4, WireType.Variant, writer);
      // For example, a resetTimeTick of 0 writes nothing for field 4, and the reader leaves the
      // member at the value the object already had.
      ProtoWriter.WriteInt64(num3, writer);
    }
  }


  /// <summary>
  /// Reads a GatherQuestProto. Fields 1 to 3 are int32 and field 4 is int64, and any other number
  /// is skipped.
  /// </summary>
  static CardDefense.GatherQuestProto Read(CardDefense.GatherQuestProto obj, ProtoReader reader)
  {
    int num;
    while ((num = reader.ReadFieldHeader()) > 0)
      switch (num)
      {
        case 1:
          if (((obj == null))) {var tmp = new CardDefense.GatherQuestProto();ProtoReader.NoteObject(tmp, reader);tmp.BeforeDeserialization();obj = tmp;}
          int tmp0;
          tmp0 = reader.ReadInt32();
          obj.gatherQuestId = tmp0;
          break;

        case 2:
          if (((obj == null))) {var tmp = new CardDefense.GatherQuestProto();ProtoReader.NoteObject(tmp, reader);tmp.BeforeDeserialization();obj = tmp;}
          int tmp1;
          tmp1 = reader.ReadInt32();
          obj.ShowType = tmp1;
          break;

        case 3:
          if (((obj == null))) {var tmp = new CardDefense.GatherQuestProto();ProtoReader.NoteObject(tmp, reader);tmp.BeforeDeserialization();obj = tmp;}
          int tmp2;
          tmp2 = reader.ReadInt32();
          obj.flagCount = tmp2;
          break;

        case 4:
          if (((obj == null))) {var tmp = new CardDefense.GatherQuestProto();ProtoReader.NoteObject(tmp, reader);tmp.BeforeDeserialization();obj = tmp;}
          long tmp3;
          // Reading this field as int32 instead would not match the 64-bit value written for field
          // 4. The read type has to stay aligned with WriteInt64.
          tmp3 = reader.ReadInt64();
          obj.resetTimeTick = tmp3;
          break;

        default:
          if (((obj == null))) {var tmp = new CardDefense.GatherQuestProto();ProtoReader.NoteObject(tmp, reader);tmp.BeforeDeserialization();obj = tmp;}
          reader.SkipField();
          break;
      }
    // As in every reader here, an empty message still produces a new instance rather than null.
    if(obj == null){var tmp = new CardDefense.GatherQuestProto();ProtoReader.NoteObject(tmp, reader);tmp.BeforeDeserialization();obj = tmp;}
    return obj;
  }
}
