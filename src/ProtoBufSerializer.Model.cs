/*
 * Maps game message types and a few enums to integer keys and dispatches serialization by key, as
 * a protobuf-net TypeModel. The static constructor fills the knownTypes dictionary before any
 * member of the class is used. GetKeyImpl turns a Type into a key through that dictionary.
 * Serialize and Deserialize then switch on the key, cast the untyped object and call the matching
 * Write or Read overload. The three enum types have their wire numbers written out by hand here.
 * In Deserialize, keys 46 to 51 go through helpers that supply a default value when the caller
 * passes none.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using ProtoBuf.Meta;
using CardDefense;

public sealed partial class ProtoBufSerializer: ProtoBuf.Meta.TypeModel
{
    /// <summary>
    /// Runs once, before the first use of the class, so GetKeyImpl can rely on knownTypes already
    /// being filled. Each Add fails on a duplicate type, so a type may appear only once in this
    /// list, while several types may share one key.
    /// </summary>
    static ProtoBufSerializer()
    {
            // The capacity of 52 matches the number of Add calls below, so the dictionary does not
            // need to grow while it is filled.
            knownTypes = new System.Collections.Generic.Dictionary<System.Type, int>(52);
            knownTypes.Add(typeof(CardDefense.MailProto), 35);
            knownTypes.Add(typeof(CardDefense.PlayerProto), 35);
            knownTypes.Add(typeof(CardDefense.AnnouncementProto), 35);
            knownTypes.Add(typeof(CardDefense.FriendGatherHeartProto), 35);
            knownTypes.Add(typeof(CardDefense.FriendNotificationProto), 35);
            knownTypes.Add(typeof(CardDefense.FriendProto), 35);
            knownTypes.Add(typeof(CardDefense.IABItemPurchaseProto), 35);
            knownTypes.Add(typeof(CardDefense.IABItemPurchaseResultProto), 35);
            knownTypes.Add(typeof(CardDefense.IABPlayerInfoProto), 35);
            knownTypes.Add(typeof(CardDefense.ExceptionWithMessageIdProto), 35);
            knownTypes.Add(typeof(CardDefense.ItemBaffAbilityProto), 35);
            knownTypes.Add(typeof(CardDefense.OwnCardProto), 35);
            knownTypes.Add(typeof(CardDefense.OwnItemProto), 35);
            knownTypes.Add(typeof(CardDefense.FormationPositionProto), 35);
            knownTypes.Add(typeof(CardDefense.FormationProto), 35);
            knownTypes.Add(typeof(CardDefense.ShopCommodityProto), 35);
            knownTypes.Add(typeof(CardDefense.CityProto), 35);
            knownTypes.Add(typeof(CardDefense.ClanProto), 35);
            knownTypes.Add(typeof(CardDefense.GatherQuestProto), 35);
            knownTypes.Add(typeof(CardDefense.PetProto), 35);
            knownTypes.Add(typeof(CardDefense.FarmProto), 35);
            knownTypes.Add(typeof(CardDefense.AwardsCalendarProto), 35);
            knownTypes.Add(typeof(CardDefense.PvpProto), 35);
            knownTypes.Add(typeof(CardDefense.BattleRecordProto), 35);
            knownTypes.Add(typeof(CardDefense.QuestProto), 35);
            knownTypes.Add(typeof(CardDefense.QuestTreasureProto), 35);
            knownTypes.Add(typeof(CardDefense.RoadProto), 35);
            knownTypes.Add(typeof(CardDefense.VipProto), 35);
            knownTypes.Add(typeof(CardDefense.FightFriendProto), 35);
            knownTypes.Add(typeof(CardDefense.LongBattleCharacterProto), 35);
            knownTypes.Add(typeof(CardDefense.SpecialSwitchProto), 35);
            knownTypes.Add(typeof(CardDefense.ChatProto), 35);
            knownTypes.Add(typeof(CardDefense.TestSuperChildProto), 35);
            // The request and response types get their own keys, 33 and 34, which pick their own
            // branches in the Serialize and Deserialize switches.
            knownTypes.Add(typeof(CardDefense.ClientRequestProto), 33);
            knownTypes.Add(typeof(CardDefense.ClientResponseProto), 34);
            knownTypes.Add(typeof(CardDefense.DataProto), 35);
            // Nested types such as the mail result and item classes get distinct keys from 36
            // upward. Each key must equal the case label in both switches that casts to that same
            // type, or the cast in that case fails.
            knownTypes.Add(typeof(CardDefense.MailProto.AcceptSingleTypeMailResult), 36);
            knownTypes.Add(typeof(CardDefense.MailProto.GetMailListResult), 37);
            knownTypes.Add(typeof(CardDefense.MailProto.MailItem), 38);
            knownTypes.Add(typeof(CardDefense.SocialFriendDataProto), 39);
            knownTypes.Add(typeof(CardDefense.FriendGatherHeartProto.FriendListItemData), 40);
            knownTypes.Add(typeof(CardDefense.FriendNotificationProto.FriendListItemData), 41);
            knownTypes.Add(typeof(CardDefense.FriendProto.FriendListItemData), 42);
            knownTypes.Add(typeof(CardDefense.IABPlayerInfoProto.MonthlyPayment), 43);
            knownTypes.Add(typeof(CardDefense.AccountsProto), 44);
            knownTypes.Add(typeof(CardDefense.AccountsProto.Pack), 45);
            // A closed generic KeyValuePair of two strings is registered as its own type.
            // GetKeyImpl compares exact Type objects, so a KeyValuePair with other type arguments
            // gets no key from this entry.
            knownTypes.Add(typeof(System.Collections.Generic.KeyValuePair<System.String, System.String>), 46);
            knownTypes.Add(typeof(CardDefense.ClientResponseProto.Result), 47);
            knownTypes.Add(typeof(CardDefense.FormationGroup), 48);
            // The enum types get keys 49 to 51. Those cases call the hand-written Write overloads
            // in this class and, on reading, the helpers _49 to _51.
            knownTypes.Add(typeof(CardDefense.PetProto.PetColor), 49);
            knownTypes.Add(typeof(CardDefense.PetProto.PetType), 50);
            knownTypes.Add(typeof(CardDefense.OpenIdType), 51);
    }


    /// <summary>
    /// Writes a PetColor as field 1 with a varint wire type, followed by its fixed wire number:
    /// WHITE 1, GREEN 2, BLUE 3, PURPLE 4, YELLOW 5. For example, BLUE produces the header for
    /// field 1 and then the value 3. The wire numbers start at 1, not 0, and must stay the same as
    /// those in the Read overload below, or values will not survive a round trip.
    /// </summary>
    private static void Write(CardDefense.PetProto.PetColor obj, ProtoBuf.ProtoWriter writer)
    {
        // The header is written before the value is checked, so an unknown enum value leaves a
        // header already in the output when the exception is raised.
        ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
        // The value is compared by enum member, not by its underlying integer, so the wire number
        // does not depend on how the enum members are numbered.
        if ((obj == CardDefense.PetProto.PetColor.WHITE))
        {
            ProtoBuf.ProtoWriter.WriteInt32(1, writer);
        }
        else
        {
            if ((obj == CardDefense.PetProto.PetColor.GREEN))
            {
                ProtoBuf.ProtoWriter.WriteInt32(2, writer);
            }
            else
            {
                if ((obj == CardDefense.PetProto.PetColor.BLUE))
                {
                    ProtoBuf.ProtoWriter.WriteInt32(3, writer);
                }
                else
                {
                    if ((obj == CardDefense.PetProto.PetColor.PURPLE))
                    {
                        ProtoBuf.ProtoWriter.WriteInt32(4, writer);
                    }
                    else
                    {
                        if ((obj == CardDefense.PetProto.PetColor.YELLOW))
                        {
                            ProtoBuf.ProtoWriter.WriteInt32(5, writer);
                        }
                        else
                        {
                            // Any value outside the five listed members, such as an integer cast
                            // to PetColor, is reported through protobuf-net's enum exception
                            // instead of being written.
                            ProtoBuf.ProtoWriter.ThrowEnumException(writer, obj);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Turns a wire number back into a PetColor using the same table as Write: 1 gives WHITE and 5
    /// gives YELLOW. The obj parameter is never read; it exists so overload resolution can pick
    /// this method by type. The method reads only the value, so the caller must already have read
    /// the field header.
    /// </summary>
    private static CardDefense.PetProto.PetColor Read(CardDefense.PetProto.PetColor obj, ProtoBuf.ProtoReader reader)
    {
        // The result starts as the default PetColor and is replaced only in the matched branches.
        // For unknown numbers the exception below raises before the default could be returned.
        CardDefense.PetProto.PetColor result = default(CardDefense.PetProto.PetColor);
        // ReadInt32 reads a varint from the current field. A number such as 0 or 6 matches no
        // branch and leads to the enum exception.
        int num = reader.ReadInt32();
        if ((num == 1))
        {
            result = CardDefense.PetProto.PetColor.WHITE;
        }
        else
        {
            if ((num == 2))
            {
                result = CardDefense.PetProto.PetColor.GREEN;
            }
            else
            {
                if ((num == 3))
                {
                    result = CardDefense.PetProto.PetColor.BLUE;
                }
                else
                {
                    if ((num == 4))
                    {
                        result = CardDefense.PetProto.PetColor.PURPLE;
                    }
                    else
                    {
                        if ((num == 5))
                        {
                            result = CardDefense.PetProto.PetColor.YELLOW;
                        }
                        else
                        {
                            // The type and the bad number are passed so the exception can name
                            // both, for example PetColor with the number 0.
                            reader.ThrowEnumException(typeof(CardDefense.PetProto.PetColor), num);
                        }
                    }
                }
            }
        }
        // Reached only after one of the five branches has assigned a member.
        return result;
    }

    /// <summary>
    /// Writes a PetType as field 1 with a varint wire type. Unlike PetColor, this table starts at
    /// 0: REMAKE_TYPE_10 0, ATTACK_CARD 1, LIFE_CARD 2, COST_CARD 3, KEY_CARD 4. For example,
    /// COST_CARD is written as 3.
    /// </summary>
    private static void Write(CardDefense.PetProto.PetType obj, ProtoBuf.ProtoWriter writer)
    {
        ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
        // REMAKE_TYPE_10 is sent as 0 whatever its underlying value in the enum, because the
        // mapping is by member.
        if ((obj == CardDefense.PetProto.PetType.REMAKE_TYPE_10))
        {
            ProtoBuf.ProtoWriter.WriteInt32(0, writer);
        }
        else
        {
            if ((obj == CardDefense.PetProto.PetType.ATTACK_CARD))
            {
                ProtoBuf.ProtoWriter.WriteInt32(1, writer);
            }
            else
            {
                if ((obj == CardDefense.PetProto.PetType.LIFE_CARD))
                {
                    ProtoBuf.ProtoWriter.WriteInt32(2, writer);
                }
                else
                {
                    if ((obj == CardDefense.PetProto.PetType.COST_CARD))
                    {
                        ProtoBuf.ProtoWriter.WriteInt32(3, writer);
                    }
                    else
                    {
                        if ((obj == CardDefense.PetProto.PetType.KEY_CARD))
                        {
                            ProtoBuf.ProtoWriter.WriteInt32(4, writer);
                        }
                        else
                        {
                            // A PetType value that is not one of the five members raises
                            // protobuf-net's enum exception after the header has been written.
                            ProtoBuf.ProtoWriter.ThrowEnumException(writer, obj);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reverses the PetType table: 0 gives REMAKE_TYPE_10 and 4 gives KEY_CARD. The incoming obj is
    /// ignored, and a fresh value is built from the number alone.
    /// </summary>
    private static CardDefense.PetProto.PetType Read(CardDefense.PetProto.PetType obj, ProtoBuf.ProtoReader reader)
    {
        CardDefense.PetProto.PetType result = default(CardDefense.PetProto.PetType);
        int num = reader.ReadInt32();
        // Because 0 is a valid wire number here, a field that holds 0 decodes to REMAKE_TYPE_10
        // and not to an error.
        if ((num == 0))
        {
            result = CardDefense.PetProto.PetType.REMAKE_TYPE_10;
        }
        else
        {
            if ((num == 1))
            {
                result = CardDefense.PetProto.PetType.ATTACK_CARD;
            }
            else
            {
                if ((num == 2))
                {
                    result = CardDefense.PetProto.PetType.LIFE_CARD;
                }
                else
                {
                    if ((num == 3))
                    {
                        result = CardDefense.PetProto.PetType.COST_CARD;
                    }
                    else
                    {
                        if ((num == 4))
                        {
                            result = CardDefense.PetProto.PetType.KEY_CARD;
                        }
                        else
                        {
                            // Numbers outside 0 to 4, such as 5, raise the enum exception with
                            // PetType and that number.
                            reader.ThrowEnumException(typeof(CardDefense.PetProto.PetType), num);
                        }
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Writes an OpenIdType as field 1 with a varint wire type, using the table FACEBOOK 0, TWITTER
    /// 1, YAHOO 2, GOOGLE 3. For example, GOOGLE produces the header and then 3.
    /// </summary>
    private static void Write(CardDefense.OpenIdType obj, ProtoBuf.ProtoWriter writer)
    {
        ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
        // Each member is tested in turn, and the first match writes its number. Only four members
        // are accepted.
        if ((obj == CardDefense.OpenIdType.FACEBOOK))
        {
            ProtoBuf.ProtoWriter.WriteInt32(0, writer);
        }
        else
        {
            if ((obj == CardDefense.OpenIdType.TWITTER))
            {
                ProtoBuf.ProtoWriter.WriteInt32(1, writer);
            }
            else
            {
                if ((obj == CardDefense.OpenIdType.YAHOO))
                {
                    ProtoBuf.ProtoWriter.WriteInt32(2, writer);
                }
                else
                {
                    if ((obj == CardDefense.OpenIdType.GOOGLE))
                    {
                        ProtoBuf.ProtoWriter.WriteInt32(3, writer);
                    }
                    else
                    {
                        // Any other OpenIdType value raises protobuf-net's enum exception instead
                        // of writing a number.
                        ProtoBuf.ProtoWriter.ThrowEnumException(writer, obj);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reverses the OpenIdType table, so 2 gives YAHOO. It must stay in step with the Write
    /// overload above so that a written value reads back as the same member.
    /// </summary>
    private static CardDefense.OpenIdType Read(CardDefense.OpenIdType obj, ProtoBuf.ProtoReader reader)
    {
        CardDefense.OpenIdType result = default(CardDefense.OpenIdType);
        // The field header must already have been read by the caller, since only the varint value
        // is read here.
        int num = reader.ReadInt32();
        if ((num == 0))
        {
            result = CardDefense.OpenIdType.FACEBOOK;
        }
        else
        {
            if ((num == 1))
            {
                result = CardDefense.OpenIdType.TWITTER;
            }
            else
            {
                if ((num == 2))
                {
                    result = CardDefense.OpenIdType.YAHOO;
                }
                else
                {
                    if ((num == 3))
                    {
                        result = CardDefense.OpenIdType.GOOGLE;
                    }
                    else
                    {
                        // A number of 4 or more, or a negative one, matches no branch and raises
                        // the enum exception.
                        reader.ThrowEnumException(typeof(CardDefense.OpenIdType), num);
                    }
                }
            }
        }
        return result;
    }
    /// <summary>
    /// Looks up the exact Type in knownTypes and returns its key. The key then selects a case in
    /// Serialize and Deserialize.
    /// </summary>
    protected override int GetKeyImpl(Type key)
    {
        int num;
        // TryGetValue matches only the exact Type object. A subclass of a registered type does not
        // inherit its key, and the lookup fails for it.
        if (knownTypes.TryGetValue(key, out num))
        {
            return num;
        }
        // -1 marks a type that has no key. It matches no case in either switch.
        return -1;
    }

    /// <summary>
    /// Casts value to the type that belongs to key and calls the Write overload for that type. The
    /// cast throws if value is not of that type. For the value types under keys 46 to 51, unboxing
    /// needs the exact type, and a null value makes it throw.
    /// </summary>
    protected override void Serialize(int key, object value, ProtoBuf.ProtoWriter dest)
    {
        // A key with no case falls through the switch, so nothing is written and no error is
        // raised.
        switch (key)
        {
            // Keys 0 to 32 cast to the message classes in the same order as they were added to
            // knownTypes. A key from GetKeyImpl reaches one of these cases only if the dictionary
            // holds that number.
            case 0:
                {
                    Write(((CardDefense.MailProto)value), dest);
                    break;
                }
            case 1:
                {
                    Write(((CardDefense.PlayerProto)value), dest);
                    break;
                }
            case 2:
                {
                    Write(((CardDefense.AnnouncementProto)value), dest);
                    break;
                }
            case 3:
                {
                    Write(((CardDefense.FriendGatherHeartProto)value), dest);
                    break;
                }
            case 4:
                {
                    Write(((CardDefense.FriendNotificationProto)value), dest);
                    break;
                }
            case 5:
                {
                    Write(((CardDefense.FriendProto)value), dest);
                    break;
                }
            case 6:
                {
                    Write(((CardDefense.IABItemPurchaseProto)value), dest);
                    break;
                }
            case 7:
                {
                    Write(((CardDefense.IABItemPurchaseResultProto)value), dest);
                    break;
                }
            case 8:
                {
                    Write(((CardDefense.IABPlayerInfoProto)value), dest);
                    break;
                }
            case 9:
                {
                    Write(((CardDefense.ExceptionWithMessageIdProto)value), dest);
                    break;
                }
            case 10:
                {
                    Write(((CardDefense.ItemBaffAbilityProto)value), dest);
                    break;
                }
            case 11:
                {
                    Write(((CardDefense.OwnCardProto)value), dest);
                    break;
                }
            case 12:
                {
                    Write(((CardDefense.OwnItemProto)value), dest);
                    break;
                }
            case 13:
                {
                    Write(((CardDefense.FormationPositionProto)value), dest);
                    break;
                }
            case 14:
                {
                    Write(((CardDefense.FormationProto)value), dest);
                    break;
                }
            case 15:
                {
                    Write(((CardDefense.ShopCommodityProto)value), dest);
                    break;
                }
            case 16:
                {
                    Write(((CardDefense.CityProto)value), dest);
                    break;
                }
            case 17:
                {
                    Write(((CardDefense.ClanProto)value), dest);
                    break;
                }
            case 18:
                {
                    Write(((CardDefense.GatherQuestProto)value), dest);
                    break;
                }
            case 19:
                {
                    Write(((CardDefense.PetProto)value), dest);
                    break;
                }
            case 20:
                {
                    Write(((CardDefense.FarmProto)value), dest);
                    break;
                }
            case 21:
                {
                    Write(((CardDefense.AwardsCalendarProto)value), dest);
                    break;
                }
            case 22:
                {
                    Write(((CardDefense.PvpProto)value), dest);
                    break;
                }
            case 23:
                {
                    Write(((CardDefense.BattleRecordProto)value), dest);
                    break;
                }
            case 24:
                {
                    Write(((CardDefense.QuestProto)value), dest);
                    break;
                }
            case 25:
                {
                    Write(((CardDefense.QuestTreasureProto)value), dest);
                    break;
                }
            case 26:
                {
                    Write(((CardDefense.RoadProto)value), dest);
                    break;
                }
            case 27:
                {
                    Write(((CardDefense.VipProto)value), dest);
                    break;
                }
            case 28:
                {
                    Write(((CardDefense.FightFriendProto)value), dest);
                    break;
                }
            case 29:
                {
                    Write(((CardDefense.LongBattleCharacterProto)value), dest);
                    break;
                }
            case 30:
                {
                    Write(((CardDefense.SpecialSwitchProto)value), dest);
                    break;
                }
            case 31:
                {
                    Write(((CardDefense.ChatProto)value), dest);
                    break;
                }
            case 32:
                {
                    Write(((CardDefense.TestSuperChildProto)value), dest);
                    break;
                }
            // Key 33 is the one knownTypes gives to ClientRequestProto, so a request object found
            // through GetKeyImpl is written here.
            case 33:
                {
                    Write(((CardDefense.ClientRequestProto)value), dest);
                    break;
                }
            case 34:
                {
                    Write(((CardDefense.ClientResponseProto)value), dest);
                    break;
                }
            // Key 35 casts to DataProto. Any value that reaches this case must therefore be a
            // DataProto or a subclass of it, or the cast throws.
            case 35:
                {
                    Write(((CardDefense.DataProto)value), dest);
                    break;
                }
            case 36:
                {
                    Write(((CardDefense.MailProto.AcceptSingleTypeMailResult)value), dest);
                    break;
                }
            case 37:
                {
                    Write(((CardDefense.MailProto.GetMailListResult)value), dest);
                    break;
                }
            case 38:
                {
                    Write(((CardDefense.MailProto.MailItem)value), dest);
                    break;
                }
            case 39:
                {
                    Write(((CardDefense.SocialFriendDataProto)value), dest);
                    break;
                }
            case 40:
                {
                    Write(((CardDefense.FriendGatherHeartProto.FriendListItemData)value), dest);
                    break;
                }
            case 41:
                {
                    Write(((CardDefense.FriendNotificationProto.FriendListItemData)value), dest);
                    break;
                }
            case 42:
                {
                    Write(((CardDefense.FriendProto.FriendListItemData)value), dest);
                    break;
                }
            case 43:
                {
                    Write(((CardDefense.IABPlayerInfoProto.MonthlyPayment)value), dest);
                    break;
                }
            case 44:
                {
                    Write(((CardDefense.AccountsProto)value), dest);
                    break;
                }
            case 45:
                {
                    Write(((CardDefense.AccountsProto.Pack)value), dest);
                    break;
                }
            // The boxed KeyValuePair is unboxed here. This succeeds only for a KeyValuePair of
            // exactly string and string.
            case 46:
                {
                    Write(((System.Collections.Generic.KeyValuePair<System.String, System.String>)value), dest);
                    break;
                }
            case 47:
                {
                    Write(((CardDefense.ClientResponseProto.Result)value), dest);
                    break;
                }
            case 48:
                {
                    Write(((CardDefense.FormationGroup)value), dest);
                    break;
                }
            // Keys 49 to 51 call the hand-written enum writers above, which add their own field
            // header for field 1.
            case 49:
                {
                    Write(((CardDefense.PetProto.PetColor)value), dest);
                    break;
                }
            case 50:
                {
                    Write(((CardDefense.PetProto.PetType)value), dest);
                    break;
                }
            case 51:
                {
                    Write(((CardDefense.OpenIdType)value), dest);
                    break;
                }
        }

    }

    /// <summary>
    /// Mirrors Serialize: the key picks a type, value is the existing instance to merge into or
    /// null, and the object returned is the result read from source. For keys 46 to 51, the call
    /// goes to a helper because those types may be value types and cannot be cast from null.
    /// </summary>
    protected override object Deserialize(int key, object value, ProtoBuf.ProtoReader source)
    {
        // Each case returns directly, so none falls through into the next.
        switch (key)
        {
            case 0:
                {
                    // The class cases cast value directly. For reference types a null value casts
                    // to null, and the typed Read overload receives null.
                    return Read(((CardDefense.MailProto)value), source);
                }
            case 1:
                {
                    return Read(((CardDefense.PlayerProto)value), source);
                }
            case 2:
                {
                    return Read(((CardDefense.AnnouncementProto)value), source);
                }
            case 3:
                {
                    return Read(((CardDefense.FriendGatherHeartProto)value), source);
                }
            case 4:
                {
                    return Read(((CardDefense.FriendNotificationProto)value), source);
                }
            case 5:
                {
                    return Read(((CardDefense.FriendProto)value), source);
                }
            case 6:
                {
                    return Read(((CardDefense.IABItemPurchaseProto)value), source);
                }
            case 7:
                {
                    return Read(((CardDefense.IABItemPurchaseResultProto)value), source);
                }
            case 8:
                {
                    return Read(((CardDefense.IABPlayerInfoProto)value), source);
                }
            case 9:
                {
                    return Read(((CardDefense.ExceptionWithMessageIdProto)value), source);
                }
            case 10:
                {
                    return Read(((CardDefense.ItemBaffAbilityProto)value), source);
                }
            case 11:
                {
                    return Read(((CardDefense.OwnCardProto)value), source);
                }
            case 12:
                {
                    return Read(((CardDefense.OwnItemProto)value), source);
                }
            case 13:
                {
                    return Read(((CardDefense.FormationPositionProto)value), source);
                }
            case 14:
                {
                    return Read(((CardDefense.FormationProto)value), source);
                }
            case 15:
                {
                    return Read(((CardDefense.ShopCommodityProto)value), source);
                }
            case 16:
                {
                    return Read(((CardDefense.CityProto)value), source);
                }
            case 17:
                {
                    return Read(((CardDefense.ClanProto)value), source);
                }
            case 18:
                {
                    return Read(((CardDefense.GatherQuestProto)value), source);
                }
            case 19:
                {
                    return Read(((CardDefense.PetProto)value), source);
                }
            case 20:
                {
                    return Read(((CardDefense.FarmProto)value), source);
                }
            case 21:
                {
                    return Read(((CardDefense.AwardsCalendarProto)value), source);
                }
            case 22:
                {
                    return Read(((CardDefense.PvpProto)value), source);
                }
            case 23:
                {
                    return Read(((CardDefense.BattleRecordProto)value), source);
                }
            case 24:
                {
                    return Read(((CardDefense.QuestProto)value), source);
                }
            case 25:
                {
                    return Read(((CardDefense.QuestTreasureProto)value), source);
                }
            case 26:
                {
                    return Read(((CardDefense.RoadProto)value), source);
                }
            case 27:
                {
                    return Read(((CardDefense.VipProto)value), source);
                }
            case 28:
                {
                    return Read(((CardDefense.FightFriendProto)value), source);
                }
            case 29:
                {
                    return Read(((CardDefense.LongBattleCharacterProto)value), source);
                }
            case 30:
                {
                    return Read(((CardDefense.SpecialSwitchProto)value), source);
                }
            case 31:
                {
                    return Read(((CardDefense.ChatProto)value), source);
                }
            case 32:
                {
                    return Read(((CardDefense.TestSuperChildProto)value), source);
                }
            case 33:
                {
                    return Read(((CardDefense.ClientRequestProto)value), source);
                }
            case 34:
                {
                    return Read(((CardDefense.ClientResponseProto)value), source);
                }
            case 35:
                {
                    return Read(((CardDefense.DataProto)value), source);
                }
            case 36:
                {
                    return Read(((CardDefense.MailProto.AcceptSingleTypeMailResult)value), source);
                }
            case 37:
                {
                    return Read(((CardDefense.MailProto.GetMailListResult)value), source);
                }
            case 38:
                {
                    return Read(((CardDefense.MailProto.MailItem)value), source);
                }
            case 39:
                {
                    return Read(((CardDefense.SocialFriendDataProto)value), source);
                }
            case 40:
                {
                    return Read(((CardDefense.FriendGatherHeartProto.FriendListItemData)value), source);
                }
            case 41:
                {
                    return Read(((CardDefense.FriendNotificationProto.FriendListItemData)value), source);
                }
            case 42:
                {
                    return Read(((CardDefense.FriendProto.FriendListItemData)value), source);
                }
            case 43:
                {
                    return Read(((CardDefense.IABPlayerInfoProto.MonthlyPayment)value), source);
                }
            case 44:
                {
                    return Read(((CardDefense.AccountsProto)value), source);
                }
            case 45:
                {
                    return Read(((CardDefense.AccountsProto.Pack)value), source);
                }
            // Keys 46 to 51 call the helpers _46 to _51 instead of casting here, so a null value
            // does not reach an unboxing cast.
            case 46:
                {
                    return _46(value, source);
                }
            case 47:
                {
                    return _47(value, source);
                }
            case 48:
                {
                    return _48(value, source);
                }
            case 49:
                {
                    return _49(value, source);
                }
            case 50:
                {
                    return _50(value, source);
                }
            case 51:
                {
                    return _51(value, source);
                }
        }
        // An unknown key, such as -1 from GetKeyImpl, ends here and returns null without reading
        // anything from source.
        return null;
    }


    /// <summary>
    /// Reads a KeyValuePair of two strings. If an existing value is given, it is unboxed and passed
    /// on; otherwise a default pair is passed. The result is boxed back into an object.
    /// </summary>
    internal static object _46(object value, ProtoBuf.ProtoReader source)
    {
        // Unboxing null to a struct throws, so the null case must be handled on its own branch.
        if((value != null))
        {
            return Read(((System.Collections.Generic.KeyValuePair<System.String, System.String>)value), source);
        }
        // The default pair, with both Key and Value null, only stands in for the missing value and
        // chooses the correct Read overload.
        System.Collections.Generic.KeyValuePair<System.String, System.String> dummy0 = default(System.Collections.Generic.KeyValuePair<System.String, System.String>);
        return Read(dummy0, source);
    }


    /// <summary>
    /// Same pattern as _46 for ClientResponseProto.Result. A non-null value is cast and passed on;
    /// null is replaced by the type's default.
    /// </summary>
    internal static object _47(object value, ProtoBuf.ProtoReader source)
    {
        if((value != null))
        {
            return Read(((CardDefense.ClientResponseProto.Result)value), source);
        }
        CardDefense.ClientResponseProto.Result dummy0 = default(CardDefense.ClientResponseProto.Result);
        return Read(dummy0, source);
    }


    /// <summary>
    /// Same pattern for FormationGroup. Passing default instead of a cast null keeps the call valid
    /// if FormationGroup is a value type.
    /// </summary>
    internal static object _48(object value, ProtoBuf.ProtoReader source)
    {
        if((value != null))
        {
            return Read(((CardDefense.FormationGroup)value), source);
        }
        CardDefense.FormationGroup dummy0 = default(CardDefense.FormationGroup);
        return Read(dummy0, source);
    }


    /// <summary>
    /// Passes either the given PetColor or the default one to the PetColor reader. That reader
    /// ignores this argument, so the result depends only on the number read from source.
    /// </summary>
    internal static object _49(object value, ProtoBuf.ProtoReader source)
    {
        if((value != null))
        {
            return Read(((CardDefense.PetProto.PetColor)value), source);
        }
        CardDefense.PetProto.PetColor dummy0 = default(CardDefense.PetProto.PetColor);
        return Read(dummy0, source);
    }


    /// <summary>
    /// Same as _49 for PetType. The returned member comes from the wire number alone, for example 1
    /// gives ATTACK_CARD.
    /// </summary>
    internal static object _50(object value, ProtoBuf.ProtoReader source)
    {
        if((value != null))
        {
            return Read(((CardDefense.PetProto.PetType)value), source);
        }
        CardDefense.PetProto.PetType dummy0 = default(CardDefense.PetProto.PetType);
        return Read(dummy0, source);
    }


    /// <summary>
    /// Same as _49 for OpenIdType, returning the decoded member boxed as an object.
    /// </summary>
    internal static object _51(object value, ProtoBuf.ProtoReader source)
    {
        if((value != null))
        {
            return Read(((CardDefense.OpenIdType)value), source);
        }
        // The default OpenIdType is used only to pick the overload; the Read method does not look
        // at it.
        CardDefense.OpenIdType dummy0 = default(CardDefense.OpenIdType);
        return Read(dummy0, source);
    }
}
