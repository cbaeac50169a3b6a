/*
 * Converts several CardDefense message types, a string-to-string pair and two enums to and from
 * the protobuf wire format through protobuf-net's ProtoWriter and ProtoReader, with one static
 * Write and one static Read overload per type, picked by parameter type. Message Writes first
 * reject any subtype, then write each field under a fixed number and leave out null, zero, false
 * and default enum values, so those never reach the wire. Message Reads loop over field headers
 * until the current item ends, apply each known field to the instance they were given or one they
 * create, skip unknown numbers, and never return null. Nested and repeated messages are framed by
 * a StartSubItem and EndSubItem pair around a recursive call to the matching overload. Enums map a
 * fixed set of members to small integers and throw on any other value.
 */
using pb = global::ProtoBuf;
using pbd = global::ProtoBuf.Meta;

#pragma warning disable 1591, 0612

public sealed partial class ProtoBufSerializer : pbd::TypeModel {
/// <summary>
/// Merges into obj when it is not null, otherwise creates an instance; fields absent from the data
/// keep their current values. The instance is created on the first field of any kind and passed to
/// NoteObject at once, so the reader has it before any nested item is read.
/// </summary>
private static global::CardDefense.FriendGatherHeartProto.FriendListItemData Read(global::CardDefense.FriendGatherHeartProto.FriendListItemData obj, pb::ProtoReader reader) {
// ReadFieldHeader returns 0 once the bytes of the current item are used up, so inside a sub-item
// the loop stops at the end of that sub-item, not at the end of the whole stream.
while (reader.ReadFieldHeader() > 0) {
    switch (reader.FieldNumber) {
    case 1: {
        if (obj == null) { obj = new global::CardDefense.FriendGatherHeartProto.FriendListItemData(); pb::ProtoReader.NoteObject(obj, reader); }
        global::CardDefense.SocialFriendDataProto _FriendData = obj.FriendData;
        // The token ties this sub-item to its EndSubItem, which checks that the nested Read
        // consumed exactly the bytes framed for field 1.
        var tok2 = pb::ProtoReader.StartSubItem(reader);
        // The current FriendData, possibly null, is passed as the object to fill, so a repeated
        // field 1 goes into the same object instead of a fresh one.
        global::CardDefense.SocialFriendDataProto value = Read(_FriendData, reader);
        pb::ProtoReader.EndSubItem(tok2, reader);
        // Only a non-null result is stored, so a null from the nested Read leaves the current
        // FriendData in place.
        if (value != null) obj.FriendData = value;
        break;
    }
    case 2: {
        if (obj == null) { obj = new global::CardDefense.FriendGatherHeartProto.FriendListItemData(); pb::ProtoReader.NoteObject(obj, reader); }
        // Any value that is present, including 0, overwrites the current count; only an absent
        // field leaves it untouched.
        int _ItemHeartPointCount = reader.ReadInt32();
        obj.ItemHeartPointCount = _ItemHeartPointCount;
        break;
    }
    case 3: {
        if (obj == null) { obj = new global::CardDefense.FriendGatherHeartProto.FriendListItemData(); pb::ProtoReader.NoteObject(obj, reader); }
        int _ExchangeItemIndex = reader.ReadInt32();
        obj.ExchangeItemIndex = _ExchangeItemIndex;
        break;
    }
    case 4: {
        if (obj == null) { obj = new global::CardDefense.FriendGatherHeartProto.FriendListItemData(); pb::ProtoReader.NoteObject(obj, reader); }
        int _FriendSelfHeartPointCount = reader.ReadInt32();
        obj.FriendSelfHeartPointCount = _FriendSelfHeartPointCount;
        break;
    }
    case 5: {
        if (obj == null) { obj = new global::CardDefense.FriendGatherHeartProto.FriendListItemData(); pb::ProtoReader.NoteObject(obj, reader); }
        bool _HaveAddHeartPoint = reader.ReadBoolean();
        obj.HaveAddHeartPoint = _HaveAddHeartPoint;
        break;
    }
    // An unknown field number is skipped whole, so data carrying extra fields still reads; the
    // instance is still created, so such data yields an object.
    default:
        if (obj == null) { obj = new global::CardDefense.FriendGatherHeartProto.FriendListItemData(); pb::ProtoReader.NoteObject(obj, reader); }
        reader.SkipField();
        break;
    }
}
// Reached when the data held no fields at all, for example an empty sub-item; a fresh instance is
// returned, so the result is never null.
if (obj == null) { obj = new global::CardDefense.FriendGatherHeartProto.FriendListItemData(); pb::ProtoReader.NoteObject(obj, reader); }
return obj;
}
private static void Write(global::CardDefense.FriendNotificationProto.FriendListItemData obj, pb::ProtoWriter writer) {
// Only this exact type's fields are written, so an instance of a subclass is refused by
// ThrowUnexpectedSubtype before any byte goes out.
if (((object)obj).GetType() != typeof(global::CardDefense.FriendNotificationProto.FriendListItemData)) pbd::TypeModel.ThrowUnexpectedSubtype(typeof(global::CardDefense.FriendNotificationProto.FriendListItemData), ((object)obj).GetType());
{
    global::CardDefense.SocialFriendDataProto _FriendData = obj.FriendData;
    // A null FriendData writes nothing, so a reader keeps whatever FriendData its target instance
    // already holds.
    if (_FriendData != null) {
        pb::ProtoWriter.WriteFieldHeader(1, pb::WireType.String, writer);
        // StartSubItem and EndSubItem must stay paired around the nested Write; together they
        // produce the length-prefixed frame that the Read side opens with its own StartSubItem.
        var tok2 = pb::ProtoWriter.StartSubItem(_FriendData, writer);
        Write(_FriendData, writer);
        pb::ProtoWriter.EndSubItem(tok2, writer);
    }
}
{
    bool _HaveNewFriendGift = obj.HaveNewFriendGift;
    // false is left out, so on reading the flag keeps the target's current value rather than being
    // set to false.
    if (_HaveNewFriendGift != default(bool)) {
        pb::ProtoWriter.WriteFieldHeader(2, pb::WireType.Variant, writer);
        pb::ProtoWriter.WriteBoolean(_HaveNewFriendGift, writer);
    }
}
}

/// <summary>
/// Mirror of the Write above: field 1 fills FriendData through a sub-item, field 2 sets
/// HaveNewFriendGift, other numbers are skipped, and an instance is created on the first field seen
/// or at the end.
/// </summary>
private static global::CardDefense.FriendNotificationProto.FriendListItemData Read(global::CardDefense.FriendNotificationProto.FriendListItemData obj, pb::ProtoReader reader) {
while (reader.ReadFieldHeader() > 0) {
    switch (reader.FieldNumber) {
    case 1: {
        if (obj == null) { obj = new global::CardDefense.FriendNotificationProto.FriendListItemData(); pb::ProtoReader.NoteObject(obj, reader); }
        global::CardDefense.SocialFriendDataProto _FriendData = obj.FriendData;
        var tok2 = pb::ProtoReader.StartSubItem(reader);
        global::CardDefense.SocialFriendDataProto value = Read(_FriendData, reader);
        pb::ProtoReader.EndSubItem(tok2, reader);
        // A null result from the nested Read keeps the existing FriendData.
        if (value != null) obj.FriendData = value;
        break;
    }
    case 2: {
        if (obj == null) { obj = new global::CardDefense.FriendNotificationProto.FriendListItemData(); pb::ProtoReader.NoteObject(obj, reader); }
        bool _HaveNewFriendGift = reader.ReadBoolean();
        obj.HaveNewFriendGift = _HaveNewFriendGift;
        break;
    }
    default:
        if (obj == null) { obj = new global::CardDefense.FriendNotificationProto.FriendListItemData(); pb::ProtoReader.NoteObject(obj, reader); }
        reader.SkipField();
        break;
    }
}
if (obj == null) { obj = new global::CardDefense.FriendNotificationProto.FriendListItemData(); pb::ProtoReader.NoteObject(obj, reader); }
return obj;
}
private static void Write(global::CardDefense.FriendProto.FriendListItemData obj, pb::ProtoWriter writer) {
// A subclass instance is refused, since only FriendData, LikeCount and HaveDoLike would be written
// for it.
if (((object)obj).GetType() != typeof(global::CardDefense.FriendProto.FriendListItemData)) pbd::TypeModel.ThrowUnexpectedSubtype(typeof(global::CardDefense.FriendProto.FriendListItemData), ((object)obj).GetType());
{
    global::CardDefense.SocialFriendDataProto _FriendData = obj.FriendData;
    if (_FriendData != null) {
        pb::ProtoWriter.WriteFieldHeader(1, pb::WireType.String, writer);
        var tok2 = pb::ProtoWriter.StartSubItem(_FriendData, writer);
        Write(_FriendData, writer);
        pb::ProtoWriter.EndSubItem(tok2, writer);
    }
}
{
    int _LikeCount = obj.LikeCount;
    // A count of 0 is not written, so it cannot be told apart from an absent field; a negative
    // count would take the ten-byte varint form that protobuf uses for negative Int32 values.
    if (_LikeCount != default(int)) {
        pb::ProtoWriter.WriteFieldHeader(2, pb::WireType.Variant, writer);
        pb::ProtoWriter.WriteInt32(_LikeCount, writer);
    }
}
{
    bool _HaveDoLike = obj.HaveDoLike;
    if (_HaveDoLike != default(bool)) {
        pb::ProtoWriter.WriteFieldHeader(3, pb::WireType.Variant, writer);
        pb::ProtoWriter.WriteBoolean(_HaveDoLike, writer);
    }
}
}

/// <summary>
/// Same merge rules as the other item Reads: field 1 fills FriendData, 2 sets LikeCount, 3 sets
/// HaveDoLike, unknown numbers are skipped.
/// </summary>
private static global::CardDefense.FriendProto.FriendListItemData Read(global::CardDefense.FriendProto.FriendListItemData obj, pb::ProtoReader reader) {
while (reader.ReadFieldHeader() > 0) {
    switch (reader.FieldNumber) {
    case 1: {
        if (obj == null) { obj = new global::CardDefense.FriendProto.FriendListItemData(); pb::ProtoReader.NoteObject(obj, reader); }
        global::CardDefense.SocialFriendDataProto _FriendData = obj.FriendData;
        var tok2 = pb::ProtoReader.StartSubItem(reader);
        global::CardDefense.SocialFriendDataProto value = Read(_FriendData, reader);
        pb::ProtoReader.EndSubItem(tok2, reader);
        // A null result from the nested Read keeps the existing FriendData.
        if (value != null) obj.FriendData = value;
        break;
    }
    case 2: {
        if (obj == null) { obj = new global::CardDefense.FriendProto.FriendListItemData(); pb::ProtoReader.NoteObject(obj, reader); }
        int _LikeCount = reader.ReadInt32();
        obj.LikeCount = _LikeCount;
        break;
    }
    case 3: {
        if (obj == null) { obj = new global::CardDefense.FriendProto.FriendListItemData(); pb::ProtoReader.NoteObject(obj, reader); }
        bool _HaveDoLike = reader.ReadBoolean();
        obj.HaveDoLike = _HaveDoLike;
        break;
    }
    default:
        if (obj == null) { obj = new global::CardDefense.FriendProto.FriendListItemData(); pb::ProtoReader.NoteObject(obj, reader); }
        reader.SkipField();
        break;
    }
}
if (obj == null) { obj = new global::CardDefense.FriendProto.FriendListItemData(); pb::ProtoReader.NoteObject(obj, reader); }
return obj;
}
private static void Write(global::CardDefense.IABPlayerInfoProto.MonthlyPayment obj, pb::ProtoWriter writer) {
// A subclass instance is refused, so only PaymentType and PaymentDays are ever written for this
// type.
if (((object)obj).GetType() != typeof(global::CardDefense.IABPlayerInfoProto.MonthlyPayment)) pbd::TypeModel.ThrowUnexpectedSubtype(typeof(global::CardDefense.IABPlayerInfoProto.MonthlyPayment), ((object)obj).GetType());
{
    string _PaymentType = obj.PaymentType;
    // Only a null PaymentType is left out; any other string is written with its length prefix as
    // field 1.
    if (_PaymentType != null) {
        pb::ProtoWriter.WriteFieldHeader(1, pb::WireType.String, writer);
        pb::ProtoWriter.WriteString(_PaymentType, writer);
    }
}
{
    int _PaymentDays = obj.PaymentDays;
    // PaymentDays of 0 is not written, so the reader keeps the target's current value for it.
    if (_PaymentDays != default(int)) {
        pb::ProtoWriter.WriteFieldHeader(2, pb::WireType.Variant, writer);
        pb::ProtoWriter.WriteInt32(_PaymentDays, writer);
    }
}
}

private static global::CardDefense.IABPlayerInfoProto.MonthlyPayment Read(global::CardDefense.IABPlayerInfoProto.MonthlyPayment obj, pb::ProtoReader reader) {
while (reader.ReadFieldHeader() > 0) {
    switch (reader.FieldNumber) {
    case 1: {
        if (obj == null) { obj = new global::CardDefense.IABPlayerInfoProto.MonthlyPayment(); pb::ProtoReader.NoteObject(obj, reader); }
        string _PaymentType = reader.ReadString();
        // A string result replaces PaymentType; a null result would leave the current one.
        if (_PaymentType != null) obj.PaymentType = _PaymentType;
        break;
    }
    case 2: {
        if (obj == null) { obj = new global::CardDefense.IABPlayerInfoProto.MonthlyPayment(); pb::ProtoReader.NoteObject(obj, reader); }
        int _PaymentDays = reader.ReadInt32();
        obj.PaymentDays = _PaymentDays;
        break;
    }
    default:
        if (obj == null) { obj = new global::CardDefense.IABPlayerInfoProto.MonthlyPayment(); pb::ProtoReader.NoteObject(obj, reader); }
        reader.SkipField();
        break;
    }
}
if (obj == null) { obj = new global::CardDefense.IABPlayerInfoProto.MonthlyPayment(); pb::ProtoReader.NoteObject(obj, reader); }
return obj;
}
private static void Write(global::CardDefense.AccountsProto obj, pb::ProtoWriter writer) {
// Refuses a subclass instance before LoginPackList is written.
if (((object)obj).GetType() != typeof(global::CardDefense.AccountsProto)) pbd::TypeModel.ThrowUnexpectedSubtype(typeof(global::CardDefense.AccountsProto), ((object)obj).GetType());
{
    global::System.Collections.Generic.List<global::CardDefense.AccountsProto.Pack> _LoginPackList = obj.LoginPackList;
    // A null list writes nothing, and an empty list writes nothing either, so both read back the
    // same way.
    if (_LoginPackList != null) {
        var field2 = _LoginPackList;
        foreach (var elem in field2) {
            // Each Pack gets its own field-1 header and sub-item, so the list goes out as
            // repeated, non-packed entries; an element must not be null, since the Pack Write
            // calls GetType on it.
            pb::ProtoWriter.WriteFieldHeader(1, pb::WireType.String, writer);
            var tok3 = pb::ProtoWriter.StartSubItem(elem, writer);
            Write(elem, writer);
            pb::ProtoWriter.EndSubItem(tok3, writer);
        }
    }
}
}

private static global::CardDefense.AccountsProto Read(global::CardDefense.AccountsProto obj, pb::ProtoReader reader) {
while (reader.ReadFieldHeader() > 0) {
    switch (reader.FieldNumber) {
    case 1: {
        if (obj == null) { obj = new global::CardDefense.AccountsProto(); pb::ProtoReader.NoteObject(obj, reader); }
        // An existing list is reused so entries read into it are appended; a new list is built
        // only when the property is null.
        var _val_ = obj.LoginPackList;
        var newField7 = _val_; if (_val_ == null) { newField7 = new global::System.Collections.Generic.List<global::CardDefense.AccountsProto.Pack>(); }
        {
        // The field number is kept so TryReadFieldHeader consumes only directly following field-1
        // headers; the body runs once for the header already read and once per such follower, e.g.
        // three back-to-back entries add three Packs in one pass.
        var tmp6 = reader.FieldNumber;
        do {
            var elem7 = newField7;
            var tok5 = pb::ProtoReader.StartSubItem(reader);
            // Each entry is read into null, so every element is a new Pack; the Pack Read returns
            // an instance on every path, so no null is added.
            global::CardDefense.AccountsProto.Pack value = Read((global::CardDefense.AccountsProto.Pack) null, reader);
            pb::ProtoReader.EndSubItem(tok5, reader);
            elem7.Add(value);
        } while (reader.TryReadFieldHeader(tmp6));
        }
        // pos7 is non-null only when a new list was built, so the property is set only then; an
        // existing list, e.g. one holding two Packs before a third is read, was already filled in
        // place.
        var field7 = newField7; var pos7 = field7 == _val_ ? null : field7;
        if (pos7 != null) obj.LoginPackList = pos7;
        break;
    }
    default:
        if (obj == null) { obj = new global::CardDefense.AccountsProto(); pb::ProtoReader.NoteObject(obj, reader); }
        reader.SkipField();
        break;
    }
}
if (obj == null) { obj = new global::CardDefense.AccountsProto(); pb::ProtoReader.NoteObject(obj, reader); }
return obj;
}
/// <summary>
/// Writes fields 1 to 10, then 12 and 13 in that order; number 11 is not written, and on reading it
/// falls to SkipField.
/// </summary>
private static void Write(global::CardDefense.AccountsProto.Pack obj, pb::ProtoWriter writer) {
if (((object)obj).GetType() != typeof(global::CardDefense.AccountsProto.Pack)) pbd::TypeModel.ThrowUnexpectedSubtype(typeof(global::CardDefense.AccountsProto.Pack), ((object)obj).GetType());
{
    long _Id = obj.Id;
    // An Id of 0 is left out, so the reader keeps its current Id.
    if (_Id != default(long)) {
        pb::ProtoWriter.WriteFieldHeader(1, pb::WireType.Variant, writer);
        pb::ProtoWriter.WriteInt64(_Id, writer);
    }
}
{
    string _Nickname = obj.Nickname;
    if (_Nickname != null) {
        pb::ProtoWriter.WriteFieldHeader(2, pb::WireType.String, writer);
        pb::ProtoWriter.WriteString(_Nickname, writer);
    }
}
{
    string _Account = obj.Account;
    if (_Account != null) {
        pb::ProtoWriter.WriteFieldHeader(3, pb::WireType.String, writer);
        pb::ProtoWriter.WriteString(_Account, writer);
    }
}
{
    string _Salt = obj.Salt;
    if (_Salt != null) {
        pb::ProtoWriter.WriteFieldHeader(4, pb::WireType.String, writer);
        pb::ProtoWriter.WriteString(_Salt, writer);
    }
}
{
    string _Domain = obj.Domain;
    if (_Domain != null) {
        pb::ProtoWriter.WriteFieldHeader(5, pb::WireType.String, writer);
        pb::ProtoWriter.WriteString(_Domain, writer);
    }
}
{
    string _OpenId = obj.OpenId;
    if (_OpenId != null) {
        pb::ProtoWriter.WriteFieldHeader(6, pb::WireType.String, writer);
        pb::ProtoWriter.WriteString(_OpenId, writer);
    }
}
{
    global::CardDefense.OpenIdType _OpenType = obj.OpenType;
    // The enum is written only when it differs from its default; each known member goes out as a
    // fixed number from 0 to 3, and any other value throws through ThrowEnumException instead of
    // writing one.
    if (_OpenType != default(global::CardDefense.OpenIdType)) {
        pb::ProtoWriter.WriteFieldHeader(7, pb::WireType.Variant, writer);
        switch ((global::CardDefense.OpenIdType) _OpenType) {
            case global::CardDefense.OpenIdType.NOT: pb::ProtoWriter.WriteInt32((int) 0, writer); break;
            case global::CardDefense.OpenIdType.GAME_CENTER: pb::ProtoWriter.WriteInt32((int) 1, writer); break;
            case global::CardDefense.OpenIdType.WEIXIN: pb::ProtoWriter.WriteInt32((int) 2, writer); break;
            case global::CardDefense.OpenIdType.GPGS: pb::ProtoWriter.WriteInt32((int) 3, writer); break;
            default: pb::ProtoWriter.ThrowEnumException(writer, _OpenType); break;
    }
    }
}
{
    bool _AutoFight = obj.AutoFight;
    if (_AutoFight != default(bool)) {
        pb::ProtoWriter.WriteFieldHeader(8, pb::WireType.Variant, writer);
        pb::ProtoWriter.WriteBoolean(_AutoFight, writer);
    }
}
{
    bool _SpeedUp = obj.SpeedUp;
    if (_SpeedUp != default(bool)) {
        pb::ProtoWriter.WriteFieldHeader(9, pb::WireType.Variant, writer);
        pb::ProtoWriter.WriteBoolean(_SpeedUp, writer);
    }
}
{
    string _MagicCircle = obj.MagicCircle;
    if (_MagicCircle != null) {
        pb::ProtoWriter.WriteFieldHeader(10, pb::WireType.String, writer);
        pb::ProtoWriter.WriteString(_MagicCircle, writer);
    }
}
{
    long _CreateUnixTime = obj.CreateUnixTime;
    // Zero is left out; any other value is written as an Int64 varint under number 12.
    if (_CreateUnixTime != default(long)) {
        pb::ProtoWriter.WriteFieldHeader(12, pb::WireType.Variant, writer);
        pb::ProtoWriter.WriteInt64(_CreateUnixTime, writer);
    }
}
{
    var elem = obj.DataCollection;
    // A null DataCollection writes nothing; each element otherwise becomes its own field-13
    // sub-item through the DataProto Write overload.
    if (elem != null) {
        foreach (var val in elem) {
            pb::ProtoWriter.WriteFieldHeader(13, pb::WireType.String, writer);
            var tok = pb::ProtoWriter.StartSubItem(val, writer);
            Write(val, writer);
            pb::ProtoWriter.EndSubItem(tok, writer);
        }
    }
}
}

/// <summary>
/// Applies fields 1 to 10, 12 and 13 to the Pack; each scalar field present overwrites its
/// property, and a repeated number just overwrites again, so the last occurrence wins.
/// </summary>
private static global::CardDefense.AccountsProto.Pack Read(global::CardDefense.AccountsProto.Pack obj, pb::ProtoReader reader) {
while (reader.ReadFieldHeader() > 0) {
    switch (reader.FieldNumber) {
    case 1: {
        if (obj == null) { obj = new global::CardDefense.AccountsProto.Pack(); pb::ProtoReader.NoteObject(obj, reader); }
        long _Id = reader.ReadInt64();
        obj.Id = _Id;
        break;
    }
    case 2: {
        if (obj == null) { obj = new global::CardDefense.AccountsProto.Pack(); pb::ProtoReader.NoteObject(obj, reader); }
        string _Nickname = reader.ReadString();
        // A null result keeps the current Nickname; the same rule holds for the other string
        // fields below.
        if (_Nickname != null) obj.Nickname = _Nickname;
        break;
    }
    case 3: {
        if (obj == null) { obj = new global::CardDefense.AccountsProto.Pack(); pb::ProtoReader.NoteObject(obj, reader); }
        string _Account = reader.ReadString();
        if (_Account != null) obj.Account = _Account;
        break;
    }
    case 4: {
        if (obj == null) { obj = new global::CardDefense.AccountsProto.Pack(); pb::ProtoReader.NoteObject(obj, reader); }
        string _Salt = reader.ReadString();
        if (_Salt != null) obj.Salt = _Salt;
        break;
    }
    case 5: {
        if (obj == null) { obj = new global::CardDefense.AccountsProto.Pack(); pb::ProtoReader.NoteObject(obj, reader); }
        string _Domain = reader.ReadString();
        if (_Domain != null) obj.Domain = _Domain;
        break;
    }
    case 6: {
        if (obj == null) { obj = new global::CardDefense.AccountsProto.Pack(); pb::ProtoReader.NoteObject(obj, reader); }
        string _OpenId = reader.ReadString();
        if (_OpenId != null) obj.OpenId = _OpenId;
        break;
    }
    case 7: {
        if (obj == null) { obj = new global::CardDefense.AccountsProto.Pack(); pb::ProtoReader.NoteObject(obj, reader); }
        // The raw Int32 is cast first and checked after: 0 to 3 map to the four known members, and
        // any other number, e.g. 7, goes to ThrowEnumException, so OpenType is not assigned.
        global::CardDefense.OpenIdType _OpenType = (global::CardDefense.OpenIdType) reader.ReadInt32();
        switch ((int)_OpenType) {
            case 0: _OpenType = global::CardDefense.OpenIdType.NOT; break;
            case 1: _OpenType = global::CardDefense.OpenIdType.GAME_CENTER; break;
            case 2: _OpenType = global::CardDefense.OpenIdType.WEIXIN; break;
            case 3: _OpenType = global::CardDefense.OpenIdType.GPGS; break;
            default: reader.ThrowEnumException(typeof(global::CardDefense.OpenIdType), (int) _OpenType); break;
        }
        // Only a value that passed the check above reaches OpenType.
        obj.OpenType = _OpenType;
        break;
    }
    case 8: {
        if (obj == null) { obj = new global::CardDefense.AccountsProto.Pack(); pb::ProtoReader.NoteObject(obj, reader); }
        bool _AutoFight = reader.ReadBoolean();
        obj.AutoFight = _AutoFight;
        break;
    }
    case 9: {
        if (obj == null) { obj = new global::CardDefense.AccountsProto.Pack(); pb::ProtoReader.NoteObject(obj, reader); }
        bool _SpeedUp = reader.ReadBoolean();
        obj.SpeedUp = _SpeedUp;
        break;
    }
    case 10: {
        if (obj == null) { obj = new global::CardDefense.AccountsProto.Pack(); pb::ProtoReader.NoteObject(obj, reader); }
        string _MagicCircle = reader.ReadString();
        if (_MagicCircle != null) obj.MagicCircle = _MagicCircle;
        break;
    }
    case 12: {
        if (obj == null) { obj = new global::CardDefense.AccountsProto.Pack(); pb::ProtoReader.NoteObject(obj, reader); }
        long _CreateUnixTime = reader.ReadInt64();
        obj.CreateUnixTime = _CreateUnixTime;
        break;
    }
    case 13: {
        if (obj == null) { obj = new global::CardDefense.AccountsProto.Pack(); pb::ProtoReader.NoteObject(obj, reader); }
        // Same reuse-or-create rule as LoginPackList in the AccountsProto Read: an existing
        // DataCollection is appended to.
        var _val_ = obj.DataCollection;
        var newField61 = _val_; if (_val_ == null) { newField61 = new global::System.Collections.Generic.List<global::CardDefense.DataProto>(); }
        {
        // Consecutive field-13 headers are consumed here in one pass; a field-13 entry after some
        // other field re-enters this case and appends to the same list.
        var tmp60 = reader.FieldNumber;
        do {
            var elem61 = newField61;
            var tok59 = pb::ProtoReader.StartSubItem(reader);
            // Each entry is read into null, so every element added is a new DataProto.
            global::CardDefense.DataProto value = Read((global::CardDefense.DataProto) null, reader);
            pb::ProtoReader.EndSubItem(tok59, reader);
            elem61.Add(value);
        } while (reader.TryReadFieldHeader(tmp60));
        }
        // The property is set only when a new list was built; an existing list was already filled
        // in place.
        var field61 = newField61; var pos61 = field61 == _val_ ? null : field61;
        if (pos61 != null) obj.DataCollection = pos61;
        break;
    }
    default:
        if (obj == null) { obj = new global::CardDefense.AccountsProto.Pack(); pb::ProtoReader.NoteObject(obj, reader); }
        reader.SkipField();
        break;
    }
}
if (obj == null) { obj = new global::CardDefense.AccountsProto.Pack(); pb::ProtoReader.NoteObject(obj, reader); }
return obj;
}
/// <summary>
/// The pair goes out as a two-field message, key under 1 and value under 2; there is no subtype
/// check because the pair is a struct.
/// </summary>
private static void Write(global::System.Collections.Generic.KeyValuePair<string, string> obj, pb::ProtoWriter writer) {
{
    string _Key = obj.Key;
    // A null key is left out, so the reader keeps the key it started from.
    if (_Key != null) {
        pb::ProtoWriter.WriteFieldHeader(1, pb::WireType.String, writer);
        pb::ProtoWriter.WriteString(_Key, writer);
    }
}
{
    string _Value = obj.Value;
    // A null value is left out in the same way.
    if (_Value != null) {
        pb::ProtoWriter.WriteFieldHeader(2, pb::WireType.String, writer);
        pb::ProtoWriter.WriteString(_Value, writer);
    }
}
}

/// <summary>
/// A KeyValuePair cannot be changed after construction, so key and value are collected in locals
/// seeded from obj and a new pair is built after the loop.
/// </summary>
private static global::System.Collections.Generic.KeyValuePair<string, string> Read(global::System.Collections.Generic.KeyValuePair<string, string> obj, pb::ProtoReader reader) {
{
string k58 = obj.Key;
string v58 = obj.Value;
while (reader.ReadFieldHeader() > 0) {
    switch (reader.FieldNumber) {
    case 1: {
        string _Key = reader.ReadString();
        // A field that is present replaces the seeded key; a missing one keeps obj's key, e.g. obj
        // ("a","b") with only field 2 = "c" reads back as ("a","c").
        if (_Key != null) k58 = _Key;
        break;
    }
    case 2: {
        string _Value = reader.ReadString();
        if (_Value != null) v58 = _Value;
        break;
    }
    default: {
        // Unknown numbers are skipped, so only fields 1 and 2 affect the pair.
        reader.SkipField();
        break;
    }
    }
}
// The pair is rebuilt even when no field was read, giving an equal copy of obj.
obj = new global::System.Collections.Generic.KeyValuePair<string, string>(k58, v58);
}
return obj;
}
private static void Write(global::CardDefense.ClientResponseProto.Result obj, pb::ProtoWriter writer) {
// The value is written as a field-1 varint with Ok, Failed and Goback mapped to 0, 1 and 2; any
// other value throws through ThrowEnumException.
pb::ProtoWriter.WriteFieldHeader(1, pb::WireType.Variant, writer);
switch ((global::CardDefense.ClientResponseProto.Result) obj) {
    case global::CardDefense.ClientResponseProto.Result.Ok: pb::ProtoWriter.WriteInt32((int) 0, writer); break;
    case global::CardDefense.ClientResponseProto.Result.Failed: pb::ProtoWriter.WriteInt32((int) 1, writer); break;
    case global::CardDefense.ClientResponseProto.Result.Goback: pb::ProtoWriter.WriteInt32((int) 2, writer); break;
    default: pb::ProtoWriter.ThrowEnumException(writer, obj); break;
}
}

private static global::CardDefense.ClientResponseProto.Result Read(global::CardDefense.ClientResponseProto.Result obj, pb::ProtoReader reader) {
// No field header is read here, so the reader must already be positioned on the varint value.
int value = reader.ReadInt32();
switch (value) {
    case 0: return global::CardDefense.ClientResponseProto.Result.Ok;
    case 1: return global::CardDefense.ClientResponseProto.Result.Failed;
    case 2: return global::CardDefense.ClientResponseProto.Result.Goback;
    // ThrowEnumException is expected to throw; the return of obj is there because the language
    // requires every path to return a value.
    default: reader.ThrowEnumException(typeof(global::CardDefense.ClientResponseProto.Result), value); return obj;
}}

private static void Write(global::CardDefense.FormationGroup obj, pb::ProtoWriter writer) {
// Seven members are written as a field-1 varint with the numbers 0 to 6 in case order; any other
// value throws through ThrowEnumException.
pb::ProtoWriter.WriteFieldHeader(1, pb::WireType.Variant, writer);
switch ((global::CardDefense.FormationGroup) obj) {
    case global::CardDefense.FormationGroup.Primary: pb::ProtoWriter.WriteInt32((int) 0, writer); break;
    case global::CardDefense.FormationGroup.Support: pb::ProtoWriter.WriteInt32((int) 1, writer); break;
    case global::CardDefense.FormationGroup.Special: pb::ProtoWriter.WriteInt32((int) 2, writer); break;
    case global::CardDefense.FormationGroup.Death: pb::ProtoWriter.WriteInt32((int) 3, writer); break;
    case global::CardDefense.FormationGroup.Magic: pb::ProtoWriter.WriteInt32((int) 4, writer); break;
    case global::CardDefense.FormationGroup.PrimaryMonster: pb::ProtoWriter.WriteInt32((int) 5, writer); break;
    case global::CardDefense.FormationGroup.SupportMonster: pb::ProtoWriter.WriteInt32((int) 6, writer); break;
    default: pb::ProtoWriter.ThrowEnumException(writer, obj); break;
}
}

private static global::CardDefense.FormationGroup Read(global::CardDefense.FormationGroup obj, pb::ProtoReader reader) {
// The varint is mapped back to a member by the same numbers, e.g. 4 reads as Magic; 7 or any other
// unmapped number goes to ThrowEnumException.
int value = reader.ReadInt32();
switch (value) {
    case 0: return global::CardDefense.FormationGroup.Primary;
    case 1: return global::CardDefense.FormationGroup.Support;
    case 2: return global::CardDefense.FormationGroup.Special;
    case 3: return global::CardDefense.FormationGroup.Death;
    case 4: return global::CardDefense.FormationGroup.Magic;
    case 5: return global::CardDefense.FormationGroup.PrimaryMonster;
    case 6: return global::CardDefense.FormationGroup.SupportMonster;
    default: reader.ThrowEnumException(typeof(global::CardDefense.FormationGroup), value); return obj;
}}

}

#pragma warning restore 1591, 0612
