/*
 * Holds the protobuf-net read and write routines for a chat message, a special switch, three mail
 * result and item messages, a test message and two friend messages. Each Write first rejects any
 * runtime subtype of its exact type. It then emits, in field-number order, only the fields that
 * differ from their default (0, false or null), each preceded by its field number and wire type.
 * Each Read loops over incoming field headers, creates and registers the instance when the first
 * field arrives, assigns fields by number and skips unknown ones. If the message had no fields,
 * Read still returns a new empty instance. Nested and repeated messages are framed as
 * length-delimited sub-items, using a StartSubItem token that must be handed back to EndSubItem,
 * and are read by calling the matching Read overload with null.
 */
using System.Collections.Generic;
using ProtoBuf;

public sealed partial class ProtoBufSerializer : ProtoBuf.Meta.TypeModel {
    /// <summary>
    /// Reads a SpecialSwitchProto: field 1 is the name string and field 2 the isOpen flag. If a
    /// non-null instance is passed in, it is filled in place, so fields missing from the payload
    /// keep their earlier values.
    /// </summary>
    private static CardDefense.SpecialSwitchProto Read(CardDefense.SpecialSwitchProto value, ProtoReader reader) {
        int field;
        // ReadFieldHeader returns 0 at the end of the current message or sub-item, which ends the
        // loop; any positive result is the next field number.
        while ((field = reader.ReadFieldHeader()) > 0) {
            // The instance is created lazily on the first field, so a caller-supplied object is
            // merged into rather than replaced.
            if (value == null) {
                value = new CardDefense.SpecialSwitchProto();
                // The new object is registered with the reader before its fields are read, and
                // BeforeDeserialization then runs on it through the DataProto type.
                ProtoReader.NoteObject(value, reader);
                ((CardDefense.DataProto)value).BeforeDeserialization();
            }
            switch (field) {
                case 1: {
                    string name = reader.ReadString();
                    // A null result leaves the current name as it is rather than clearing it.
                    if (name != null) {
                        value.name = name;
                    }
                    break;
                }
                case 2:
                    value.isOpen = reader.ReadBoolean();
                    break;
                default:
                    // Unknown field numbers are skipped, so a payload carrying extra fields still
                    // parses and only the known fields are kept.
                    reader.SkipField();
                    break;
            }
        }
        // With no fields at all, as for an empty sub-item, the caller still gets a non-null
        // default instance after the same registration and hook.
        if (value == null) {
            value = new CardDefense.SpecialSwitchProto();
            ProtoReader.NoteObject(value, reader);
            ((CardDefense.DataProto)value).BeforeDeserialization();
        }
        return value;
    }
    /// <summary>
    /// Writes a ChatProto as field 1 channelId (varint int32), field 2 text (string) and field 3
    /// playerId (varint int64). ThrowUnexpectedSubtype is called when the object is a subclass,
    /// because only ChatProto's own fields are written here.
    /// </summary>
    private static void Write(CardDefense.ChatProto value, ProtoWriter writer) {
        if (value.GetType() != typeof(CardDefense.ChatProto)) {
            ThrowUnexpectedSubtype(typeof(CardDefense.ChatProto), value.GetType());
        }
        int channelId = value.channelId;
        // A zero channel is left out. The reader then leaves the field at its default, so 0
        // round-trips as 0. For example, channelId 5 writes header (1, Variant) followed by 5,
        // while channelId 0 writes nothing.
        if (channelId != 0) {
            ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
            ProtoWriter.WriteInt32(channelId, writer);
        }
        string text = value.text;
        // Only null is left out; an empty string is still written, as a zero-length field.
        if (text != null) {
            ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
            ProtoWriter.WriteString(text, writer);
        }
        long playerId = value.playerId;
        if (playerId != 0L) {
            ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);
            ProtoWriter.WriteInt64(playerId, writer);
        }
    }
    /// <summary>
    /// Reads a ChatProto and mirrors the Write above: field 1 goes to channelId, field 2 to text
    /// and field 3 to playerId. A null string leaves text unchanged.
    /// </summary>
    private static CardDefense.ChatProto Read(CardDefense.ChatProto value, ProtoReader reader) {
        int field;
        while ((field = reader.ReadFieldHeader()) > 0) {
            if (value == null) {
                value = new CardDefense.ChatProto();
                ProtoReader.NoteObject(value, reader);
                ((CardDefense.DataProto)value).BeforeDeserialization();
            }
            switch (field) {
                case 1:
                    value.channelId = reader.ReadInt32();
                    break;
                case 2: {
                    string text = reader.ReadString();
                    if (text != null) {
                        value.text = text;
                    }
                    break;
                }
                case 3:
                    value.playerId = reader.ReadInt64();
                    break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        if (value == null) {
            value = new CardDefense.ChatProto();
            ProtoReader.NoteObject(value, reader);
            ((CardDefense.DataProto)value).BeforeDeserialization();
        }
        return value;
    }
    /// <summary>
    /// Writes the accept-mail result. The id list is written unpacked, one header per element, so
    /// [7, 9] produces field 1 twice. A null list and an empty list both write nothing.
    /// </summary>
    private static void Write(CardDefense.MailProto.AcceptSingleTypeMailResult value, ProtoWriter writer) {
        if (value.GetType() != typeof(CardDefense.MailProto.AcceptSingleTypeMailResult)) {
            ThrowUnexpectedSubtype(typeof(CardDefense.MailProto.AcceptSingleTypeMailResult), value.GetType());
        }
        List<long> mailIds = value.AcceptMailIdList;
        if (mailIds != null) {
            foreach (long mailId in mailIds) {
                ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
                ProtoWriter.WriteInt64(mailId, writer);
            }
        }
        // A mail count of 0 is not written and reads back as the default.
        int mailCount = value.CurrentMailCount;
        if (mailCount != 0) {
            ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
            ProtoWriter.WriteInt32(mailCount, writer);
        }
        List<CardDefense.DataProto> resources = value.IncrementResourceList;
        if (resources != null) {
            foreach (CardDefense.DataProto resource in resources) {
                // Each resource is its own length-delimited field 3 occurrence. The token from
                // StartSubItem must reach EndSubItem, which closes that element's framing before
                // the next one starts.
                ProtoWriter.WriteFieldHeader(3, WireType.String, writer);
                SubItemToken token = ProtoWriter.StartSubItem(resource, writer);
                Write(resource, writer);
                ProtoWriter.EndSubItem(token, writer);
            }
        }
    }
    /// <summary>
    /// Reads the accept-mail result. Unlike the SpecialSwitchProto reader, it registers the new
    /// instance with NoteObject but calls no BeforeDeserialization hook.
    /// </summary>
    private static CardDefense.MailProto.AcceptSingleTypeMailResult Read(CardDefense.MailProto.AcceptSingleTypeMailResult value, ProtoReader reader) {
        int field;
        while ((field = reader.ReadFieldHeader()) > 0) {
            if (value == null) {
                value = new CardDefense.MailProto.AcceptSingleTypeMailResult();
                ProtoReader.NoteObject(value, reader);
            }
            switch (field) {
                case 1: {
                    // New ids are appended to any list the object already holds, so repeated
                    // occurrences of field 1, even split apart by other fields, accumulate into
                    // one list.
                    List<long> mailIds = value.AcceptMailIdList;
                    List<long> original = mailIds;
                    if (mailIds == null) {
                        mailIds = new List<long>();
                    }
                    // Both repeated encodings are accepted. Unpacked input is one varint per
                    // header. Packed input is a single length-delimited block: HasSubValue keeps
                    // reading varints until the block ends, so a block holding 7 and 9 yields [7,
                    // 9].
                    if (reader.WireType != WireType.String) {
                        int fieldNumber = reader.FieldNumber;
                        do {
                            mailIds.Add(reader.ReadInt64());
                        } while (reader.TryReadFieldHeader(fieldNumber));
                    } else {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        while (ProtoReader.HasSubValue(WireType.Variant, reader)) {
                            mailIds.Add(reader.ReadInt64());
                        }
                        ProtoReader.EndSubItem(token, reader);
                    }
                    // The list is stored back only when a new one was created here; an existing
                    // list was already filled in place.
                    if (!ReferenceEquals(original, mailIds)) {
                        value.AcceptMailIdList = mailIds;
                    }
                    break;
                }
                case 2:
                    value.CurrentMailCount = reader.ReadInt32();
                    break;
                case 3: {
                    List<CardDefense.DataProto> resources = value.IncrementResourceList;
                    List<CardDefense.DataProto> original = resources;
                    if (resources == null) {
                        resources = new List<CardDefense.DataProto>();
                    }
                    // A run of consecutive field 3 occurrences is read in this inner loop. Each
                    // element is a framed sub-item that must be closed with its own token before
                    // the next header is tried.
                    int fieldNumber = reader.FieldNumber;
                    do {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        // Casting null selects the DataProto overload and asks it for a fresh
                        // instance, so each element is a separate object.
                        CardDefense.DataProto resource = Read((CardDefense.DataProto)null, reader);
                        ProtoReader.EndSubItem(token, reader);
                        resources.Add(resource);
                    } while (reader.TryReadFieldHeader(fieldNumber));
                    if (!ReferenceEquals(original, resources)) {
                        value.IncrementResourceList = resources;
                    }
                    break;
                }
                default:
                    reader.SkipField();
                    break;
            }
        }
        if (value == null) {
            value = new CardDefense.MailProto.AcceptSingleTypeMailResult();
            ProtoReader.NoteObject(value, reader);
        }
        return value;
    }
    /// <summary>
    /// Writes the mail list result: its only field, 1, is the list of mail items, each framed as a
    /// sub-item and written by the MailItem writer below. A null or empty list writes nothing.
    /// </summary>
    private static void Write(CardDefense.MailProto.GetMailListResult value, ProtoWriter writer) {
        if (value.GetType() != typeof(CardDefense.MailProto.GetMailListResult)) {
            ThrowUnexpectedSubtype(typeof(CardDefense.MailProto.GetMailListResult), value.GetType());
        }
        List<CardDefense.MailProto.MailItem> mailItems = value.MailItemList;
        if (mailItems != null) {
            foreach (CardDefense.MailProto.MailItem mailItem in mailItems) {
                ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
                SubItemToken token = ProtoWriter.StartSubItem(mailItem, writer);
                Write(mailItem, writer);
                ProtoWriter.EndSubItem(token, writer);
            }
        }
    }
    private static CardDefense.MailProto.GetMailListResult Read(CardDefense.MailProto.GetMailListResult value, ProtoReader reader) {
        int field;
        while ((field = reader.ReadFieldHeader()) > 0) {
            if (value == null) {
                value = new CardDefense.MailProto.GetMailListResult();
                ProtoReader.NoteObject(value, reader);
            }
            // This message has a single known field, so an if/else is used instead of a switch;
            // every other field number is skipped.
            if (field == 1) {
                List<CardDefense.MailProto.MailItem> mailItems = value.MailItemList;
                List<CardDefense.MailProto.MailItem> original = mailItems;
                if (mailItems == null) {
                    mailItems = new List<CardDefense.MailProto.MailItem>();
                }
                int fieldNumber = reader.FieldNumber;
                do {
                    SubItemToken token = ProtoReader.StartSubItem(reader);
                    // Passing null makes the MailItem reader below build a new item for each
                    // element instead of merging into the previous one.
                    CardDefense.MailProto.MailItem mailItem = Read((CardDefense.MailProto.MailItem)null, reader);
                    ProtoReader.EndSubItem(token, reader);
                    mailItems.Add(mailItem);
                } while (reader.TryReadFieldHeader(fieldNumber));
                // A list that already existed on the object was appended to in place and is not
                // reassigned.
                if (!ReferenceEquals(original, mailItems)) {
                    value.MailItemList = mailItems;
                }
            } else {
                reader.SkipField();
            }
        }
        if (value == null) {
            value = new CardDefense.MailProto.GetMailListResult();
            ProtoReader.NoteObject(value, reader);
        }
        return value;
    }
    /// <summary>
    /// Writes a mail item as nine fields: 1 id, 2 type, 3 message id, 4 item id, 5 item count, 6
    /// read flag, 7 creation time, 8 title override and 9 content override. Each field is skipped
    /// when it holds its default.
    /// </summary>
    private static void Write(CardDefense.MailProto.MailItem value, ProtoWriter writer) {
        if (value.GetType() != typeof(CardDefense.MailProto.MailItem)) {
            ThrowUnexpectedSubtype(typeof(CardDefense.MailProto.MailItem), value.GetType());
        }
        long mailId = value.MailId;
        if (mailId != 0L) {
            ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
            ProtoWriter.WriteInt64(mailId, writer);
        }
        string mailType = value.MailType;
        if (mailType != null) {
            ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
            ProtoWriter.WriteString(mailType, writer);
        }
        int messageId = value.MessageId;
        if (messageId != 0) {
            ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);
            ProtoWriter.WriteInt32(messageId, writer);
        }
        int itemId = value.ItemId;
        if (itemId != 0) {
            ProtoWriter.WriteFieldHeader(4, WireType.Variant, writer);
            ProtoWriter.WriteInt32(itemId, writer);
        }
        int itemCount = value.ItemCount;
        if (itemCount != 0) {
            ProtoWriter.WriteFieldHeader(5, WireType.Variant, writer);
            ProtoWriter.WriteInt32(itemCount, writer);
        }
        bool haveRead = value.HaveRead;
        // The read flag is only written when true; a missing field 6 reads back as false.
        if (haveRead) {
            ProtoWriter.WriteFieldHeader(6, WireType.Variant, writer);
            ProtoWriter.WriteBoolean(haveRead, writer);
        }
        long createDateTime = value.CreateDateTime;
        if (createDateTime != 0L) {
            ProtoWriter.WriteFieldHeader(7, WireType.Variant, writer);
            ProtoWriter.WriteInt64(createDateTime, writer);
        }
        string overrideTitle = value.OverrideTitle;
        // Null title or content overrides are omitted; on read, a missing or null string leaves
        // the property as it is.
        if (overrideTitle != null) {
            ProtoWriter.WriteFieldHeader(8, WireType.String, writer);
            ProtoWriter.WriteString(overrideTitle, writer);
        }
        string overrideContent = value.OverrideContent;
        if (overrideContent != null) {
            ProtoWriter.WriteFieldHeader(9, WireType.String, writer);
            ProtoWriter.WriteString(overrideContent, writer);
        }
    }
    /// <summary>
    /// Reads a mail item field by field. Like the other mail readers, it only registers the new
    /// instance with NoteObject and calls no BeforeDeserialization hook.
    /// </summary>
    private static CardDefense.MailProto.MailItem Read(CardDefense.MailProto.MailItem value, ProtoReader reader) {
        int field;
        while ((field = reader.ReadFieldHeader()) > 0) {
            if (value == null) {
                value = new CardDefense.MailProto.MailItem();
                ProtoReader.NoteObject(value, reader);
            }
            // A single local is shared by the three string cases; each case assigns it only when
            // the read returned non-null.
            string text;
            switch (field) {
                case 1:
                    value.MailId = reader.ReadInt64();
                    break;
                case 2:
                    text = reader.ReadString();
                    if (text != null) {
                        value.MailType = text;
                    }
                    break;
                case 3:
                    value.MessageId = reader.ReadInt32();
                    break;
                case 4:
                    value.ItemId = reader.ReadInt32();
                    break;
                case 5:
                    value.ItemCount = reader.ReadInt32();
                    break;
                case 6:
                    value.HaveRead = reader.ReadBoolean();
                    break;
                case 7:
                    value.CreateDateTime = reader.ReadInt64();
                    break;
                case 8:
                    text = reader.ReadString();
                    if (text != null) {
                        value.OverrideTitle = text;
                    }
                    break;
                case 9:
                    text = reader.ReadString();
                    if (text != null) {
                        value.OverrideContent = text;
                    }
                    break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        // A mail item sub-item with no fields still becomes a default, non-null element of the
        // caller's list.
        if (value == null) {
            value = new CardDefense.MailProto.MailItem();
            ProtoReader.NoteObject(value, reader);
        }
        return value;
    }
    /// <summary>
    /// Writes a TestSuperChildProto as field 1 TestA (string) and field 2 TestB (varint int32),
    /// after the same exact-type check as the other writers.
    /// </summary>
    private static void Write(CardDefense.TestSuperChildProto value, ProtoWriter writer) {
        if (value.GetType() != typeof(CardDefense.TestSuperChildProto)) {
            ThrowUnexpectedSubtype(typeof(CardDefense.TestSuperChildProto), value.GetType());
        }
        string testA = value.TestA;
        if (testA != null) {
            ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
            ProtoWriter.WriteString(testA, writer);
        }
        int testB = value.TestB;
        if (testB != 0) {
            ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
            ProtoWriter.WriteInt32(testB, writer);
        }
    }
    /// <summary>
    /// Reads a TestSuperChildProto. Like the SpecialSwitchProto and ChatProto readers, it runs
    /// BeforeDeserialization through the DataProto type right after creating the instance.
    /// </summary>
    private static CardDefense.TestSuperChildProto Read(CardDefense.TestSuperChildProto value, ProtoReader reader) {
        int field;
        while ((field = reader.ReadFieldHeader()) > 0) {
            if (value == null) {
                value = new CardDefense.TestSuperChildProto();
                ProtoReader.NoteObject(value, reader);
                ((CardDefense.DataProto)value).BeforeDeserialization();
            }
            switch (field) {
                case 1: {
                    string testA = reader.ReadString();
                    if (testA != null) {
                        value.TestA = testA;
                    }
                    break;
                }
                case 2:
                    value.TestB = reader.ReadInt32();
                    break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        if (value == null) {
            value = new CardDefense.TestSuperChildProto();
            ProtoReader.NoteObject(value, reader);
            ((CardDefense.DataProto)value).BeforeDeserialization();
        }
        return value;
    }
    /// <summary>
    /// Writes a friend's data as eight fields: 1 player id and 3 last login time as int64, 2 name
    /// and 4 external id as strings, and 5 to 8 guild and card values as int32. Zero and null
    /// values are omitted.
    /// </summary>
    private static void Write(CardDefense.SocialFriendDataProto value, ProtoWriter writer) {
        if (value.GetType() != typeof(CardDefense.SocialFriendDataProto)) {
            ThrowUnexpectedSubtype(typeof(CardDefense.SocialFriendDataProto), value.GetType());
        }
        long playerId = value.FriendPlayerId;
        if (playerId != 0L) {
            ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
            ProtoWriter.WriteInt64(playerId, writer);
        }
        string playerName = value.FriendPlayerName;
        if (playerName != null) {
            ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
            ProtoWriter.WriteString(playerName, writer);
        }
        long lastLoginTime = value.FriendPlayerLastLoginTime;
        if (lastLoginTime != 0L) {
            ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);
            ProtoWriter.WriteInt64(lastLoginTime, writer);
        }
        string facebookId = value.FriendFacebookId;
        if (facebookId != null) {
            ProtoWriter.WriteFieldHeader(4, WireType.String, writer);
            ProtoWriter.WriteString(facebookId, writer);
        }
        int guild = value.FriendGuild;
        if (guild != 0) {
            ProtoWriter.WriteFieldHeader(5, WireType.Variant, writer);
            ProtoWriter.WriteInt32(guild, writer);
        }
        int cardId = value.FriendCardId;
        if (cardId != 0) {
            ProtoWriter.WriteFieldHeader(6, WireType.Variant, writer);
            ProtoWriter.WriteInt32(cardId, writer);
        }
        int cardLevel = value.FriendCardLV;
        if (cardLevel != 0) {
            ProtoWriter.WriteFieldHeader(7, WireType.Variant, writer);
            ProtoWriter.WriteInt32(cardLevel, writer);
        }
        int breakThrough = value.FriendCardExtremeBreakThrough;
        if (breakThrough != 0) {
            ProtoWriter.WriteFieldHeader(8, WireType.Variant, writer);
            ProtoWriter.WriteInt32(breakThrough, writer);
        }
    }
    /// <summary>
    /// Reads friend data field by field, matching the numbering of the writer above. A null string
    /// leaves the matching property unchanged, and unknown fields are skipped.
    /// </summary>
    private static CardDefense.SocialFriendDataProto Read(CardDefense.SocialFriendDataProto value, ProtoReader reader) {
        int field;
        while ((field = reader.ReadFieldHeader()) > 0) {
            if (value == null) {
                value = new CardDefense.SocialFriendDataProto();
                ProtoReader.NoteObject(value, reader);
            }
            string text;
            switch (field) {
                case 1:
                    value.FriendPlayerId = reader.ReadInt64();
                    break;
                case 2:
                    text = reader.ReadString();
                    if (text != null) {
                        value.FriendPlayerName = text;
                    }
                    break;
                case 3:
                    value.FriendPlayerLastLoginTime = reader.ReadInt64();
                    break;
                case 4:
                    text = reader.ReadString();
                    if (text != null) {
                        value.FriendFacebookId = text;
                    }
                    break;
                case 5:
                    value.FriendGuild = reader.ReadInt32();
                    break;
                case 6:
                    value.FriendCardId = reader.ReadInt32();
                    break;
                case 7:
                    value.FriendCardLV = reader.ReadInt32();
                    break;
                case 8:
                    value.FriendCardExtremeBreakThrough = reader.ReadInt32();
                    break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        // No fields yields a default friend record rather than null, so a nested empty sub-item
        // still produces an object.
        if (value == null) {
            value = new CardDefense.SocialFriendDataProto();
            ProtoReader.NoteObject(value, reader);
        }
        return value;
    }
    /// <summary>
    /// Writes a friend list entry. Field 1 nests the friend data as a sub-item through the
    /// SocialFriendDataProto writer above, and fields 2 to 5 are plain varints.
    /// </summary>
    private static void Write(CardDefense.FriendGatherHeartProto.FriendListItemData value, ProtoWriter writer) {
        if (value.GetType() != typeof(CardDefense.FriendGatherHeartProto.FriendListItemData)) {
            ThrowUnexpectedSubtype(typeof(CardDefense.FriendGatherHeartProto.FriendListItemData), value.GetType());
        }
        CardDefense.SocialFriendDataProto friendData = value.FriendData;
        // A null FriendData writes no field 1 at all, which is different from writing an empty
        // sub-item.
        if (friendData != null) {
            ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
            SubItemToken token = ProtoWriter.StartSubItem(friendData, writer);
            Write(friendData, writer);
            ProtoWriter.EndSubItem(token, writer);
        }
        int heartPointCount = value.ItemHeartPointCount;
        if (heartPointCount != 0) {
            ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
            ProtoWriter.WriteInt32(heartPointCount, writer);
        }
        int exchangeItemIndex = value.ExchangeItemIndex;
        if (exchangeItemIndex != 0) {
            ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);
            ProtoWriter.WriteInt32(exchangeItemIndex, writer);
        }
        int selfHeartPointCount = value.FriendSelfHeartPointCount;
        if (selfHeartPointCount != 0) {
            ProtoWriter.WriteFieldHeader(4, WireType.Variant, writer);
            ProtoWriter.WriteInt32(selfHeartPointCount, writer);
        }
        bool haveAddHeartPoint = value.HaveAddHeartPoint;
        // HaveAddHeartPoint is only written when true; false is represented by the field being
        // absent.
        if (haveAddHeartPoint) {
            ProtoWriter.WriteFieldHeader(5, WireType.Variant, writer);
            ProtoWriter.WriteBoolean(haveAddHeartPoint, writer);
        }
    }
}
