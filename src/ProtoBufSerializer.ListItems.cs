using pb = global::ProtoBuf;
using pbd = global::ProtoBuf.Meta;

#pragma warning disable 1591, 0612

public sealed partial class ProtoBufSerializer : pbd::TypeModel {
/// <summary>
/// Merges into a when it is not null, otherwise creates an instance; fields absent from the data
/// keep their current values. The instance is created on the first field of any kind and passed to
/// NoteObject at once, so the reader has it before any nested item is read.
/// </summary>
private static global::CardDefense.FriendGatherHeartProto.FriendListItemData Read(global::CardDefense.FriendGatherHeartProto.FriendListItemData a, pb::ProtoReader b) {
while (b.ReadFieldHeader() > 0) {
    switch (b.FieldNumber) {
    case 1: {
        if (a == null) { a = new global::CardDefense.FriendGatherHeartProto.FriendListItemData(); pb::ProtoReader.NoteObject(a, b); }
        global::CardDefense.SocialFriendDataProto _FriendData = a.FriendData;
        // StartSubItem and EndSubItem must be paired with the same token. Together they bound the
        // nested read to the length prefix of the sub-message.
        var tok2 = pb::ProtoReader.StartSubItem(b);
        // The nested friend data is merged into the existing FriendData instance when there is
        // one, and the property is only assigned when the read returns non-null.
        global::CardDefense.SocialFriendDataProto value = Read(_FriendData, b);
        pb::ProtoReader.EndSubItem(tok2, b);
        global::CardDefense.SocialFriendDataProto vv_FriendData = value;
        if (vv_FriendData != null) a.FriendData = value;
        break;
    }
    case 2: {
        if (a == null) { a = new global::CardDefense.FriendGatherHeartProto.FriendListItemData(); pb::ProtoReader.NoteObject(a, b); }
        int _ItemHeartPointCount = b.ReadInt32();
        a.ItemHeartPointCount = _ItemHeartPointCount;
        break;
    }
    case 3: {
        if (a == null) { a = new global::CardDefense.FriendGatherHeartProto.FriendListItemData(); pb::ProtoReader.NoteObject(a, b); }
        int _ExchangeItemIndex = b.ReadInt32();
        a.ExchangeItemIndex = _ExchangeItemIndex;
        break;
    }
    case 4: {
        if (a == null) { a = new global::CardDefense.FriendGatherHeartProto.FriendListItemData(); pb::ProtoReader.NoteObject(a, b); }
        int _FriendSelfHeartPointCount = b.ReadInt32();
        a.FriendSelfHeartPointCount = _FriendSelfHeartPointCount;
        break;
    }
    case 5: {
        if (a == null) { a = new global::CardDefense.FriendGatherHeartProto.FriendListItemData(); pb::ProtoReader.NoteObject(a, b); }
        bool _HaveAddHeartPoint = b.ReadBoolean();
        a.HaveAddHeartPoint = _HaveAddHeartPoint;
        break;
    }
    default:
        if (a == null) { a = new global::CardDefense.FriendGatherHeartProto.FriendListItemData(); pb::ProtoReader.NoteObject(a, b); }
        // Unknown field numbers are skipped, so data carrying extra fields still reads.
        b.SkipField();
        break;
    }
}
// An empty message still yields an instance, so this never returns null.
if (a == null) { a = new global::CardDefense.FriendGatherHeartProto.FriendListItemData(); pb::ProtoReader.NoteObject(a, b); }
return a;
}
private static void Write(global::CardDefense.FriendNotificationProto.FriendListItemData a, pb::ProtoWriter b) {
// Only the exact type is accepted. A subclass may carry members this writer does not know, so it
// is rejected here instead of being written partly.
if (((object)a).GetType() != typeof(global::CardDefense.FriendNotificationProto.FriendListItemData)) pbd::TypeModel.ThrowUnexpectedSubtype(typeof(global::CardDefense.FriendNotificationProto.FriendListItemData), ((object)a).GetType());
{
    global::CardDefense.SocialFriendDataProto _FriendData = a.FriendData;
    if (_FriendData != null) {
        pb::ProtoWriter.WriteFieldHeader(1, pb::WireType.String, b);
        var tok2 = pb::ProtoWriter.StartSubItem(_FriendData, b);
        Write(_FriendData, b);
        pb::ProtoWriter.EndSubItem(tok2, b);
    }
}
{
    bool _HaveNewFriendGift = a.HaveNewFriendGift;
    // Values equal to the type default (false, 0, null) are not written at all, so on read the
    // target keeps whatever it already held for that field. Merging into an existing object
    // therefore never resets a field to its default.
    if (_HaveNewFriendGift != default(bool)) {
        pb::ProtoWriter.WriteFieldHeader(2, pb::WireType.Variant, b);
        pb::ProtoWriter.WriteBoolean(_HaveNewFriendGift, b);
    }
}
}

private static global::CardDefense.FriendNotificationProto.FriendListItemData Read(global::CardDefense.FriendNotificationProto.FriendListItemData a, pb::ProtoReader b) {
while (b.ReadFieldHeader() > 0) {
    switch (b.FieldNumber) {
    case 1: {
        if (a == null) { a = new global::CardDefense.FriendNotificationProto.FriendListItemData(); pb::ProtoReader.NoteObject(a, b); }
        global::CardDefense.SocialFriendDataProto _FriendData = a.FriendData;
        var tok2 = pb::ProtoReader.StartSubItem(b);
        global::CardDefense.SocialFriendDataProto value = Read(_FriendData, b);
        pb::ProtoReader.EndSubItem(tok2, b);
        global::CardDefense.SocialFriendDataProto vv_FriendData = value;
        if (vv_FriendData != null) a.FriendData = value;
        break;
    }
    case 2: {
        if (a == null) { a = new global::CardDefense.FriendNotificationProto.FriendListItemData(); pb::ProtoReader.NoteObject(a, b); }
        bool _HaveNewFriendGift = b.ReadBoolean();
        a.HaveNewFriendGift = _HaveNewFriendGift;
        break;
    }
    default:
        if (a == null) { a = new global::CardDefense.FriendNotificationProto.FriendListItemData(); pb::ProtoReader.NoteObject(a, b); }
        b.SkipField();
        break;
    }
}
if (a == null) { a = new global::CardDefense.FriendNotificationProto.FriendListItemData(); pb::ProtoReader.NoteObject(a, b); }
return a;
}
private static void Write(global::CardDefense.FriendProto.FriendListItemData a, pb::ProtoWriter b) {
if (((object)a).GetType() != typeof(global::CardDefense.FriendProto.FriendListItemData)) pbd::TypeModel.ThrowUnexpectedSubtype(typeof(global::CardDefense.FriendProto.FriendListItemData), ((object)a).GetType());
{
    global::CardDefense.SocialFriendDataProto _FriendData = a.FriendData;
    if (_FriendData != null) {
        pb::ProtoWriter.WriteFieldHeader(1, pb::WireType.String, b);
        var tok2 = pb::ProtoWriter.StartSubItem(_FriendData, b);
        Write(_FriendData, b);
        pb::ProtoWriter.EndSubItem(tok2, b);
    }
}
{
    int _LikeCount = a.LikeCount;
    if (_LikeCount != default(int)) {
        pb::ProtoWriter.WriteFieldHeader(2, pb::WireType.Variant, b);
        pb::ProtoWriter.WriteInt32(_LikeCount, b);
    }
}
{
    bool _HaveDoLike = a.HaveDoLike;
    if (_HaveDoLike != default(bool)) {
        pb::ProtoWriter.WriteFieldHeader(3, pb::WireType.Variant, b);
        pb::ProtoWriter.WriteBoolean(_HaveDoLike, b);
    }
}
}

private static global::CardDefense.FriendProto.FriendListItemData Read(global::CardDefense.FriendProto.FriendListItemData a, pb::ProtoReader b) {
while (b.ReadFieldHeader() > 0) {
    switch (b.FieldNumber) {
    case 1: {
        if (a == null) { a = new global::CardDefense.FriendProto.FriendListItemData(); pb::ProtoReader.NoteObject(a, b); }
        global::CardDefense.SocialFriendDataProto _FriendData = a.FriendData;
        var tok2 = pb::ProtoReader.StartSubItem(b);
        global::CardDefense.SocialFriendDataProto value = Read(_FriendData, b);
        pb::ProtoReader.EndSubItem(tok2, b);
        global::CardDefense.SocialFriendDataProto vv_FriendData = value;
        if (vv_FriendData != null) a.FriendData = value;
        break;
    }
    case 2: {
        if (a == null) { a = new global::CardDefense.FriendProto.FriendListItemData(); pb::ProtoReader.NoteObject(a, b); }
        int _LikeCount = b.ReadInt32();
        a.LikeCount = _LikeCount;
        break;
    }
    case 3: {
        if (a == null) { a = new global::CardDefense.FriendProto.FriendListItemData(); pb::ProtoReader.NoteObject(a, b); }
        bool _HaveDoLike = b.ReadBoolean();
        a.HaveDoLike = _HaveDoLike;
        break;
    }
    default:
        if (a == null) { a = new global::CardDefense.FriendProto.FriendListItemData(); pb::ProtoReader.NoteObject(a, b); }
        b.SkipField();
        break;
    }
}
if (a == null) { a = new global::CardDefense.FriendProto.FriendListItemData(); pb::ProtoReader.NoteObject(a, b); }
return a;
}
private static void Write(global::CardDefense.IABPlayerInfoProto.MonthlyPayment a, pb::ProtoWriter b) {
if (((object)a).GetType() != typeof(global::CardDefense.IABPlayerInfoProto.MonthlyPayment)) pbd::TypeModel.ThrowUnexpectedSubtype(typeof(global::CardDefense.IABPlayerInfoProto.MonthlyPayment), ((object)a).GetType());
{
    string _PaymentType = a.PaymentType;
    if (_PaymentType != null) {
        pb::ProtoWriter.WriteFieldHeader(1, pb::WireType.String, b);
        pb::ProtoWriter.WriteString(_PaymentType, b);
    }
}
{
    int _PaymentDays = a.PaymentDays;
    if (_PaymentDays != default(int)) {
        pb::ProtoWriter.WriteFieldHeader(2, pb::WireType.Variant, b);
        pb::ProtoWriter.WriteInt32(_PaymentDays, b);
    }
}
}

private static global::CardDefense.IABPlayerInfoProto.MonthlyPayment Read(global::CardDefense.IABPlayerInfoProto.MonthlyPayment a, pb::ProtoReader b) {
while (b.ReadFieldHeader() > 0) {
    switch (b.FieldNumber) {
    case 1: {
        if (a == null) { a = new global::CardDefense.IABPlayerInfoProto.MonthlyPayment(); pb::ProtoReader.NoteObject(a, b); }
        string _PaymentType = b.ReadString();
        // Strings are assigned only when the read returns non-null, so an existing value is never
        // cleared here.
        if (_PaymentType != null) a.PaymentType = _PaymentType;
        break;
    }
    case 2: {
        if (a == null) { a = new global::CardDefense.IABPlayerInfoProto.MonthlyPayment(); pb::ProtoReader.NoteObject(a, b); }
        int _PaymentDays = b.ReadInt32();
        a.PaymentDays = _PaymentDays;
        break;
    }
    default:
        if (a == null) { a = new global::CardDefense.IABPlayerInfoProto.MonthlyPayment(); pb::ProtoReader.NoteObject(a, b); }
        b.SkipField();
        break;
    }
}
if (a == null) { a = new global::CardDefense.IABPlayerInfoProto.MonthlyPayment(); pb::ProtoReader.NoteObject(a, b); }
return a;
}
private static void Write(global::CardDefense.AccountsProto a, pb::ProtoWriter b) {
if (((object)a).GetType() != typeof(global::CardDefense.AccountsProto)) pbd::TypeModel.ThrowUnexpectedSubtype(typeof(global::CardDefense.AccountsProto), ((object)a).GetType());
{
    global::System.Collections.Generic.List<global::CardDefense.AccountsProto.Pack> _LoginPackList = a.LoginPackList;
    // A null list writes nothing, and so does an empty one. Each element is written as its own
    // length-prefixed field 1 entry, which is why the reader loops over repeated headers.
    if (_LoginPackList != null) {
        var field2 = _LoginPackList;
        foreach (var elem in field2) {
            pb::ProtoWriter.WriteFieldHeader(1, pb::WireType.String, b);
            var tok3 = pb::ProtoWriter.StartSubItem(elem, b);
            Write(elem, b);
            pb::ProtoWriter.EndSubItem(tok3, b);
        }
    }
}
}

private static global::CardDefense.AccountsProto Read(global::CardDefense.AccountsProto a, pb::ProtoReader b) {
while (b.ReadFieldHeader() > 0) {
    switch (b.FieldNumber) {
    case 1: {
        if (a == null) { a = new global::CardDefense.AccountsProto(); pb::ProtoReader.NoteObject(a, b); }
        // A missing list is replaced by a new one only when entries actually arrive, since this
        // case runs only when field 1 is present.
        var _val_ = a.LoginPackList;
        var newField7 = _val_; if (_val_ == null) { newField7 = new global::System.Collections.Generic.List<global::CardDefense.AccountsProto.Pack>(); }
        {
        var tmp6 = b.FieldNumber;
        // Consecutive entries with the same field number are read in one pass. TryReadFieldHeader
        // consumes the next header only when it matches, so any other field ends the loop and goes
        // to the outer switch. Entries separated by other fields re-enter this case and append to
        // the same list.
        do {
            var elem7 = newField7;
            var tok5 = pb::ProtoReader.StartSubItem(b);
            // Each entry is read into a fresh Pack, because null is passed instead of an existing
            // element.
            global::CardDefense.AccountsProto.Pack value = Read((global::CardDefense.AccountsProto.Pack) null, b);
            pb::ProtoReader.EndSubItem(tok5, b);
            elem7.Add(value);
        } while (b.TryReadFieldHeader(tmp6));
        }
        // The list is assigned back only when it was created here. An existing list was filled in
        // place, so the property keeps pointing at the same instance: earlier entries stay and the
        // new ones are appended after them.
        var field7 = newField7; var pos7 = field7 == _val_ ? null : field7;
        if (pos7 != null) a.LoginPackList = pos7;
        break;
    }
    default:
        if (a == null) { a = new global::CardDefense.AccountsProto(); pb::ProtoReader.NoteObject(a, b); }
        b.SkipField();
        break;
    }
}
if (a == null) { a = new global::CardDefense.AccountsProto(); pb::ProtoReader.NoteObject(a, b); }
return a;
}
private static void Write(global::CardDefense.AccountsProto.Pack a, pb::ProtoWriter b) {
if (((object)a).GetType() != typeof(global::CardDefense.AccountsProto.Pack)) pbd::TypeModel.ThrowUnexpectedSubtype(typeof(global::CardDefense.AccountsProto.Pack), ((object)a).GetType());
{
    long _Id = a.Id;
    if (_Id != default(long)) {
        pb::ProtoWriter.WriteFieldHeader(1, pb::WireType.Variant, b);
        pb::ProtoWriter.WriteInt64(_Id, b);
    }
}
{
    string _Nickname = a.Nickname;
    if (_Nickname != null) {
        pb::ProtoWriter.WriteFieldHeader(2, pb::WireType.String, b);
        pb::ProtoWriter.WriteString(_Nickname, b);
    }
}
{
    string _Account = a.Account;
    if (_Account != null) {
        pb::ProtoWriter.WriteFieldHeader(3, pb::WireType.String, b);
        pb::ProtoWriter.WriteString(_Account, b);
    }
}
{
    string _Salt = a.Salt;
    if (_Salt != null) {
        pb::ProtoWriter.WriteFieldHeader(4, pb::WireType.String, b);
        pb::ProtoWriter.WriteString(_Salt, b);
    }
}
{
    string _Domain = a.Domain;
    if (_Domain != null) {
        pb::ProtoWriter.WriteFieldHeader(5, pb::WireType.String, b);
        pb::ProtoWriter.WriteString(_Domain, b);
    }
}
{
    string _OpenId = a.OpenId;
    if (_OpenId != null) {
        pb::ProtoWriter.WriteFieldHeader(6, pb::WireType.String, b);
        pb::ProtoWriter.WriteString(_OpenId, b);
    }
}
{
    // An OpenType equal to default(OpenIdType) is skipped like other defaults. Every other value
    // must be one of the four listed members, otherwise ThrowEnumException is called instead of
    // writing a raw number.
    global::CardDefense.OpenIdType _OpenType = a.OpenType;
    if (_OpenType != default(global::CardDefense.OpenIdType)) {
        pb::ProtoWriter.WriteFieldHeader(7, pb::WireType.Variant, b);
        switch ((global::CardDefense.OpenIdType) _OpenType) {
            case global::CardDefense.OpenIdType.NOT: pb::ProtoWriter.WriteInt32((int) 0, b); break;
            case global::CardDefense.OpenIdType.GAME_CENTER: pb::ProtoWriter.WriteInt32((int) 1, b); break;
            case global::CardDefense.OpenIdType.WEIXIN: pb::ProtoWriter.WriteInt32((int) 2, b); break;
            case global::CardDefense.OpenIdType.GPGS: pb::ProtoWriter.WriteInt32((int) 3, b); break;
            default: pb::ProtoWriter.ThrowEnumException(b, _OpenType); break;
    }
    }
}
{
    bool _AutoFight = a.AutoFight;
    if (_AutoFight != default(bool)) {
        pb::ProtoWriter.WriteFieldHeader(8, pb::WireType.Variant, b);
        pb::ProtoWriter.WriteBoolean(_AutoFight, b);
    }
}
{
    bool _SpeedUp = a.SpeedUp;
    if (_SpeedUp != default(bool)) {
        pb::ProtoWriter.WriteFieldHeader(9, pb::WireType.Variant, b);
        pb::ProtoWriter.WriteBoolean(_SpeedUp, b);
    }
}
{
    string _MagicCircle = a.MagicCircle;
    if (_MagicCircle != null) {
        pb::ProtoWriter.WriteFieldHeader(10, pb::WireType.String, b);
        pb::ProtoWriter.WriteString(_MagicCircle, b);
    }
}
{
    long _CreateUnixTime = a.CreateUnixTime;
    if (_CreateUnixTime != default(long)) {
        pb::ProtoWriter.WriteFieldHeader(12, pb::WireType.Variant, b);
        pb::ProtoWriter.WriteInt64(_CreateUnixTime, b);
    }
}
{
    var elem = a.DataCollection;
    if (elem != null) {
        foreach (var val in elem) {
            pb::ProtoWriter.WriteFieldHeader(13, pb::WireType.String, b);
            var tok = pb::ProtoWriter.StartSubItem(val, b);
            Write(val, b);
            pb::ProtoWriter.EndSubItem(tok, b);
        }
    }
}
}

private static global::CardDefense.AccountsProto.Pack Read(global::CardDefense.AccountsProto.Pack a, pb::ProtoReader b) {
while (b.ReadFieldHeader() > 0) {
    switch (b.FieldNumber) {
    case 1: {
        if (a == null) { a = new global::CardDefense.AccountsProto.Pack(); pb::ProtoReader.NoteObject(a, b); }
        long _Id = b.ReadInt64();
        a.Id = _Id;
        break;
    }
    case 2: {
        if (a == null) { a = new global::CardDefense.AccountsProto.Pack(); pb::ProtoReader.NoteObject(a, b); }
        string _Nickname = b.ReadString();
        if (_Nickname != null) a.Nickname = _Nickname;
        break;
    }
    case 3: {
        if (a == null) { a = new global::CardDefense.AccountsProto.Pack(); pb::ProtoReader.NoteObject(a, b); }
        string _Account = b.ReadString();
        if (_Account != null) a.Account = _Account;
        break;
    }
    case 4: {
        if (a == null) { a = new global::CardDefense.AccountsProto.Pack(); pb::ProtoReader.NoteObject(a, b); }
        string _Salt = b.ReadString();
        if (_Salt != null) a.Salt = _Salt;
        break;
    }
    case 5: {
        if (a == null) { a = new global::CardDefense.AccountsProto.Pack(); pb::ProtoReader.NoteObject(a, b); }
        string _Domain = b.ReadString();
        if (_Domain != null) a.Domain = _Domain;
        break;
    }
    case 6: {
        if (a == null) { a = new global::CardDefense.AccountsProto.Pack(); pb::ProtoReader.NoteObject(a, b); }
        string _OpenId = b.ReadString();
        if (_OpenId != null) a.OpenId = _OpenId;
        break;
    }
    case 7: {
        if (a == null) { a = new global::CardDefense.AccountsProto.Pack(); pb::ProtoReader.NoteObject(a, b); }
        // The raw number is cast first and then checked against 0 to 3. Any other number goes to
        // ThrowEnumException, and OpenType is set only after this check.
        global::CardDefense.OpenIdType _OpenType = (global::CardDefense.OpenIdType) b.ReadInt32();
        switch ((int)_OpenType) {
            case 0: _OpenType = global::CardDefense.OpenIdType.NOT; break;
            case 1: _OpenType = global::CardDefense.OpenIdType.GAME_CENTER; break;
            case 2: _OpenType = global::CardDefense.OpenIdType.WEIXIN; break;
            case 3: _OpenType = global::CardDefense.OpenIdType.GPGS; break;
            default: b.ThrowEnumException(typeof(global::CardDefense.OpenIdType), (int) _OpenType); break;
        }
        a.OpenType = _OpenType;
        break;
    }
    case 8: {
        if (a == null) { a = new global::CardDefense.AccountsProto.Pack(); pb::ProtoReader.NoteObject(a, b); }
        bool _AutoFight = b.ReadBoolean();
        a.AutoFight = _AutoFight;
        break;
    }
    case 9: {
        if (a == null) { a = new global::CardDefense.AccountsProto.Pack(); pb::ProtoReader.NoteObject(a, b); }
        bool _SpeedUp = b.ReadBoolean();
        a.SpeedUp = _SpeedUp;
        break;
    }
    case 10: {
        if (a == null) { a = new global::CardDefense.AccountsProto.Pack(); pb::ProtoReader.NoteObject(a, b); }
        string _MagicCircle = b.ReadString();
        if (_MagicCircle != null) a.MagicCircle = _MagicCircle;
        break;
    }
    // There is no case 11, so a field 11 in incoming data goes to the default branch and is
    // skipped; the writer never emits it.
    case 12: {
        if (a == null) { a = new global::CardDefense.AccountsProto.Pack(); pb::ProtoReader.NoteObject(a, b); }
        long _CreateUnixTime = b.ReadInt64();
        a.CreateUnixTime = _CreateUnixTime;
        break;
    }
    case 13: {
        if (a == null) { a = new global::CardDefense.AccountsProto.Pack(); pb::ProtoReader.NoteObject(a, b); }
        var _val_ = a.DataCollection;
        var newField61 = _val_; if (_val_ == null) { newField61 = new global::System.Collections.Generic.List<global::CardDefense.DataProto>(); }
        {
        var tmp60 = b.FieldNumber;
        do {
            var elem61 = newField61;
            var tok59 = pb::ProtoReader.StartSubItem(b);
            global::CardDefense.DataProto value = Read((global::CardDefense.DataProto) null, b);
            pb::ProtoReader.EndSubItem(tok59, b);
            elem61.Add(value);
        } while (b.TryReadFieldHeader(tmp60));
        }
        // This follows the same reuse rule as the account list. An existing DataCollection keeps
        // its entries and gets the new ones appended.
        var field61 = newField61; var pos61 = field61 == _val_ ? null : field61;
        if (pos61 != null) a.DataCollection = pos61;
        break;
    }
    default:
        if (a == null) { a = new global::CardDefense.AccountsProto.Pack(); pb::ProtoReader.NoteObject(a, b); }
        b.SkipField();
        break;
    }
}
if (a == null) { a = new global::CardDefense.AccountsProto.Pack(); pb::ProtoReader.NoteObject(a, b); }
return a;
}
/// <summary>
/// A null key or value is omitted, and the reader then keeps whatever the target pair already held
/// for it.
/// </summary>
private static void Write(global::System.Collections.Generic.KeyValuePair<string, string> a, pb::ProtoWriter b) {
{
    string _Key = a.Key;
    if (_Key != null) {
        pb::ProtoWriter.WriteFieldHeader(1, pb::WireType.String, b);
        pb::ProtoWriter.WriteString(_Key, b);
    }
}
{
    string _Value = a.Value;
    if (_Value != null) {
        pb::ProtoWriter.WriteFieldHeader(2, pb::WireType.String, b);
        pb::ProtoWriter.WriteString(_Value, b);
    }
}
}

/// <summary>
/// KeyValuePair cannot be changed after it is built. Key and value are gathered in locals seeded
/// from the incoming pair, and a new pair is built after the loop. A field missing from the data
/// keeps the incoming value, and an empty message returns the pair unchanged.
/// </summary>
private static global::System.Collections.Generic.KeyValuePair<string, string> Read(global::System.Collections.Generic.KeyValuePair<string, string> a, pb::ProtoReader b) {
{
string k58 = a.Key;
string v58 = a.Value;
while (b.ReadFieldHeader() > 0) {
    switch (b.FieldNumber) {
    case 1: {
        string _Key = b.ReadString();
        if (_Key != null) k58 = _Key;
        break;
    }
    case 2: {
        string _Value = b.ReadString();
        if (_Value != null) v58 = _Value;
        break;
    }
    default: {
        b.SkipField();
        break;
    }
    }
}
a = new global::System.Collections.Generic.KeyValuePair<string, string>(k58, v58);
}
return a;
}
/// <summary>
/// Unlike the message fields, the header and value are always written, even for Ok, because there
/// is no default check here.
/// </summary>
private static void Write(global::CardDefense.ClientResponseProto.Result a, pb::ProtoWriter b) {
pb::ProtoWriter.WriteFieldHeader(1, pb::WireType.Variant, b);
switch ((global::CardDefense.ClientResponseProto.Result) a) {
    case global::CardDefense.ClientResponseProto.Result.Ok: pb::ProtoWriter.WriteInt32((int) 0, b); break;
    case global::CardDefense.ClientResponseProto.Result.Failed: pb::ProtoWriter.WriteInt32((int) 1, b); break;
    case global::CardDefense.ClientResponseProto.Result.Goback: pb::ProtoWriter.WriteInt32((int) 2, b); break;
    default: pb::ProtoWriter.ThrowEnumException(b, a); break;
}
}

/// <summary>
/// Reads the number directly without a header loop, so the reader must already be positioned at the
/// value. Numbers other than 0 to 2 go to ThrowEnumException.
/// </summary>
private static global::CardDefense.ClientResponseProto.Result Read(global::CardDefense.ClientResponseProto.Result a, pb::ProtoReader b) {
int value = b.ReadInt32();
switch (value) {
    case 0: return global::CardDefense.ClientResponseProto.Result.Ok;
    case 1: return global::CardDefense.ClientResponseProto.Result.Failed;
    case 2: return global::CardDefense.ClientResponseProto.Result.Goback;
    default: b.ThrowEnumException(typeof(global::CardDefense.ClientResponseProto.Result), value); return a;
}}

/// <summary>
/// Same pattern as Result: Primary is written as 0 instead of being skipped, and only the seven
/// listed members are accepted.
/// </summary>
private static void Write(global::CardDefense.FormationGroup a, pb::ProtoWriter b) {
pb::ProtoWriter.WriteFieldHeader(1, pb::WireType.Variant, b);
switch ((global::CardDefense.FormationGroup) a) {
    case global::CardDefense.FormationGroup.Primary: pb::ProtoWriter.WriteInt32((int) 0, b); break;
    case global::CardDefense.FormationGroup.Support: pb::ProtoWriter.WriteInt32((int) 1, b); break;
    case global::CardDefense.FormationGroup.Special: pb::ProtoWriter.WriteInt32((int) 2, b); break;
    case global::CardDefense.FormationGroup.Death: pb::ProtoWriter.WriteInt32((int) 3, b); break;
    case global::CardDefense.FormationGroup.Magic: pb::ProtoWriter.WriteInt32((int) 4, b); break;
    case global::CardDefense.FormationGroup.PrimaryMonster: pb::ProtoWriter.WriteInt32((int) 5, b); break;
    case global::CardDefense.FormationGroup.SupportMonster: pb::ProtoWriter.WriteInt32((int) 6, b); break;
    default: pb::ProtoWriter.ThrowEnumException(b, a); break;
}
}

/// <summary>
/// Accepts only 0 to 6. For example, 5 maps to PrimaryMonster, while 7 or -1 goes to
/// ThrowEnumException.
/// </summary>
private static global::CardDefense.FormationGroup Read(global::CardDefense.FormationGroup a, pb::ProtoReader b) {
int value = b.ReadInt32();
switch (value) {
    case 0: return global::CardDefense.FormationGroup.Primary;
    case 1: return global::CardDefense.FormationGroup.Support;
    case 2: return global::CardDefense.FormationGroup.Special;
    case 3: return global::CardDefense.FormationGroup.Death;
    case 4: return global::CardDefense.FormationGroup.Magic;
    case 5: return global::CardDefense.FormationGroup.PrimaryMonster;
    case 6: return global::CardDefense.FormationGroup.SupportMonster;
    default: b.ThrowEnumException(typeof(global::CardDefense.FormationGroup), value); return a;
}}

}

#pragma warning restore 1591, 0612
