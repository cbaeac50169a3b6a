/*
 * Defines the protobuf data contracts that requests, responses and saved accounts carry. DataProto
 * is the shared base: it holds an Id, a key, serialization hooks and field copying through
 * MappingUtils. Subclasses cover mail, players, friends, purchases, cards, items and formations,
 * and most top-level ones carry a ProtoChildMemberAttribute number. Several fields and lists are
 * typed as the DataProto base, so readers cast entries back to the concrete subtype they expect.
 * AccountsProto keeps a list of login packs that it recreates when null, deduplicates on add and
 * updates in place.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Linq;
using AlbeRex;
using AlbeRex.Extensions;
namespace CardDefense
{
    [ProtoContract]
    public class DataProto
    {
        [ProtoMember(1)]
        public long Id;
        [ProtoMember(2)]
        public string DataKey;
        [ProtoMember(3)]
        public int TypeFieldNumber;

        /// <summary>
        /// Formats as the runtime type name and Id, for example "[PlayerProto(42)]". PlayerProto,
        /// OwnCardProto and OwnItemProto put this string at the front of their own.
        /// </summary>
        public override string ToString()
        {
            return $"[{GetType().Name}({Id})]";
        }
        /// <summary>
        /// Because of these attributes, protobuf-net calls the four empty virtual hooks before and
        /// after it reads or writes an instance. A subclass overrides them to prepare or fix up
        /// fields around the wire format.
        /// </summary>
        [ProtoAfterDeserialization]
        public virtual void AfterDeserialization()
        {
        }
        [ProtoAfterSerialization]
        public virtual void AfterSerialization()
        {
        }
        [ProtoBeforeDeserialization]
        public virtual void BeforeDeserialization()
        {
        }
        [ProtoBeforeSerialization]
        public virtual void BeforeSerialization()
        {
        }
        /// <summary>
        /// Copies from dataProto into this instance through MappingUtils.BindMappingFields, with
        /// the target first and the source second. It then calls PostMapping, so overrides see the
        /// bound values. A null argument leaves this instance untouched and skips PostMapping.
        /// </summary>
        public virtual void MappingSet<T>(T dataProto) where T : DataProto
        {
            if (dataProto != null)
            {
                MappingUtils.BindMappingFields(this, dataProto);
                PostMapping();
            }
        }
        /// <summary>
        /// The reverse direction of MappingSet. It builds a new T with Activator.CreateInstance,
        /// which throws when T lacks a public parameterless constructor. It then binds this
        /// instance's fields into the new object and runs PostMapping on that new object, not on
        /// this one.
        /// </summary>
        public virtual T MappingGet<T>() where T : DataProto
        {
            var vNew = Activator.CreateInstance<T>();
            MappingUtils.BindMappingFields(vNew, this);
            vNew.PostMapping();
            return vNew;
        }
        /// <summary>
        /// Empty hook that runs after each mapping that has a source object. Override it to derive
        /// extra fields from the ones just copied.
        /// </summary>
        public virtual void PostMapping() { }
    }
}
namespace CardDefense
{
    [Serializable]
    [ProtoChildMember(201)]
    [ProtoContract]
    public class MailProto : DataProto
    {
        [ProtoMember(1)]
        public GetMailListResult GetMailListResultData;
        [ProtoMember(2)]
        public AcceptSingleTypeMailResult AcceptSingleTypeMailResultData;

        [ProtoContract]
        public class AcceptSingleTypeMailResult : DataProto
        {
            [ProtoMember(1)]
            public List<long> AcceptMailIdList;
            [ProtoMember(2)]
            public int CurrentMailCount;
            /// <summary>
            /// Typed as the DataProto base, so entries keep their concrete subtypes and must be
            /// tested or cast when read.
            /// </summary>
            [ProtoMember(3)]
            public List<DataProto> IncrementResourceList;
        }
        [ProtoContract]
        public class GetMailListResult : DataProto
        {
            [ProtoMember(1)]
            public List<MailItem> MailItemList;
        }
        [ProtoContract]
        public class MailItem : DataProto
        {
            [ProtoMember(1)]
            public long MailId;
            [ProtoMember(2)]
            public string MailType;
            [ProtoMember(3)]
            public int MessageId;
            [ProtoMember(4)]
            public int ItemId;
            [ProtoMember(5)]
            public int ItemCount;
            [ProtoMember(6)]
            public bool HaveRead;
            [ProtoMember(7)]
            public long CreateDateTime;
            [ProtoMember(8)]
            public string OverrideTitle;
            [ProtoMember(9)]
            public string OverrideContent;
        }
    }
}
namespace CardDefense
{
    [ProtoContract]
    [ProtoChildMember(100)]
    public class PlayerProto : DataProto
    {
        [ProtoMember(1)]
        public string Account;
        [ProtoMember(2)]
        public string Salt;
        [ProtoMember(3)]
        public string DeviceId;
        [ProtoMember(4)]
        public string Name;
        [ProtoMember(5)]
        public string NickName;
        [ProtoMember(6)]
        public string OpenId;
        [ProtoMember(7)]
        public int OpenIdTypeCode;
        [ProtoMember(8)]
        public long LastLoginUnixTime;
        /// <summary>
        /// Tags need not follow declaration order: Exp is 14, ExpTotal is 13, and Rank further down
        /// is 11. The number, not the position, identifies the field on the wire, so changing a
        /// number breaks reading data serialized earlier.
        /// </summary>
        [ProtoMember(12)]
        public int Guild;
        [ProtoMember(14)]
        public int Exp;
        [ProtoMember(13)]
        public int ExpTotal;
        [ProtoMember(15)]
        public bool HasPassTutorial1;
        [ProtoMember(16)]
        public long PlayerAdvancedFeaturesId;
        [ProtoMember(17)]
        public long FormationId;
        [ProtoMember(18)]
        public int ExpandCardWarehouse;
        [ProtoMember(19)]
        public int ExpandItemWarehouse;
        [ProtoMember(20)]
        public int NextClan;
        [ProtoMember(21)]
        public int CurrentMain;
        [ProtoMember(22)]
        public bool DidLongBattle;

        /// <summary>
        /// Shows both the resolved enum and the raw code, so an undefined code prints as None
        /// followed by the stored number, for example OpenIdType=None(99).
        /// </summary>
        public override string ToString()
        {
            return $"[{base.ToString()}: Account={Account}, NickName={NickName}, OpenId={OpenId}, OpenIdType={CurrentOpenIdType}({OpenIdTypeCode})]";
        }

        /// <summary>
        /// New instances start at rank 1 rather than 0.
        /// </summary>
        [ProtoMember(11)]
        public int Rank = 1;

        /// <summary>
        /// Reads OpenIdTypeCode as an OpenIdType. Any code that Enum.IsDefined rejects maps to
        /// OpenIdType.None; for example, 99 reads as None while the stored code stays 99. The
        /// setter writes the raw int back, so the round trip keeps any defined value.
        /// </summary>
        public OpenIdType CurrentOpenIdType
        {
            get
            {
                return (OpenIdType)(Enum.IsDefined(typeof(OpenIdType), OpenIdTypeCode) ? OpenIdTypeCode : (int)OpenIdType.None);
            }
            set
            {
                OpenIdTypeCode = (int)value;
            }
        }
    }
    /// <summary>
    /// Has no ProtoChildMember number of its own. It is used as the FriendData field inside the
    /// friend list item classes below.
    /// </summary>
    [Serializable]
    [ProtoContract]
    public class SocialFriendDataProto : DataProto
    {
        [ProtoMember(1)]
        public long FriendPlayerId;
        [ProtoMember(2)]
        public string FriendPlayerName;
        [ProtoMember(3)]
        public long FriendPlayerLastLoginTime;
        [ProtoMember(4)]
        public string FriendFacebookId;
        [ProtoMember(5)]
        public int FriendGuild;
        [ProtoMember(6)]
        public int FriendCardId;
        [ProtoMember(7)]
        public int FriendCardLV;
        [ProtoMember(8)]
        public int FriendCardExtremeBreakThrough;
    }
}
namespace CardDefense
{
    [ProtoContract]
    [ProtoChildMember(100)]
    public class TestSuperChildProto : PlayerProto
    {
        [ProtoMember(1)]
        public string TestA;
        [ProtoMember(2)]
        public int TestB;
    }
}
namespace CardDefense
{
    [ProtoContract]
    [ProtoChildMember(221)]
    public class AnnouncementProto : DataProto
    {
        [ProtoMember(1)]
        public string Title;
        [ProtoMember(2)]
        public string Message;
        [ProtoMember(3)]
        public string Image;
        [ProtoMember(4)]
        public string ClickImageUrl;
    }
}
namespace CardDefense
{
    [ProtoContract]
    [ProtoChildMember(113)]
    public class FriendGatherHeartProto : DataProto
    {
        /// <summary>
        /// Each of the three friend classes nests its own FriendListItemData. They are distinct
        /// types with different fields, so code must name them through the outer class, as in
        /// FriendProto.FriendListItemData.
        /// </summary>
        [ProtoContract]
        public class FriendListItemData : DataProto
        {
            [ProtoMember(1)]
            public SocialFriendDataProto FriendData;
            [ProtoMember(2)]
            public int ItemHeartPointCount;
            [ProtoMember(3)]
            public int ExchangeItemIndex;
            [ProtoMember(4)]
            public int FriendSelfHeartPointCount;
            [ProtoMember(5)]
            public bool HaveAddHeartPoint;
        }
        [ProtoMember(1)]
        public List<FriendListItemData> FriendItemList;
    }
}
namespace CardDefense
{
    [ProtoContract]
    [ProtoChildMember(111)]
    public class FriendNotificationProto : DataProto
    {

        [ProtoContract]
        public class FriendListItemData : DataProto
        {
            [ProtoMember(1)]
            public SocialFriendDataProto FriendData;
            [ProtoMember(2)]
            public bool HaveNewFriendGift;
        }
        [ProtoMember(1)]
        public List<FriendListItemData> FriendItemList;
    }
}
namespace CardDefense
{
    [ProtoContract]
    [ProtoChildMember(112)]
    public class FriendProto : DataProto
    {
        [ProtoContract]
        public class FriendListItemData : DataProto
        {
            [ProtoMember(1)]
            public SocialFriendDataProto FriendData;
            [ProtoMember(2)]
            public int LikeCount;
            [ProtoMember(3)]
            public bool HaveDoLike;
        }
        [ProtoMember(1)]
        public List<FriendListItemData> FriendItemList;
    }
}
namespace CardDefense
{
    [ProtoContract]
    [ProtoChildMember(211)]
    public class IABItemPurchaseProto : DataProto
    {
        [ProtoMember(1)]
        public string PlatformType;
        [ProtoMember(2)]
        public string ItemType;
        [ProtoMember(3)]
        public string OrderId;
        [ProtoMember(4)]
        public string PackageName;
        [ProtoMember(5)]
        public string Sku;
        [ProtoMember(6)]
        public long PurchaseTime;
        [ProtoMember(7)]
        public int PurchaseState;
        [ProtoMember(8)]
        public string DeveloperPayload;
        [ProtoMember(9)]
        public string Token;
        [ProtoMember(10)]
        public string OriginalJson;
        [ProtoMember(11)]
        public string Signature;
        [ProtoMember(12)]
        public string AppstoreName;
        [ProtoMember(13)]
        public string Receipt;
        [ProtoMember(14)]
        public string Currency;
        [ProtoMember(15)]
        public float CurrencyValue;
    }
}
namespace CardDefense
{
    [ProtoContract]
    [ProtoChildMember(212)]
    public class IABItemPurchaseResultProto : DataProto
    {
        [ProtoMember(1)]
        public string Sku;
        /// <summary>
        /// Both fields are typed as the DataProto base, so any subtype can be carried, and a reader
        /// casts entries to the subtype it expects.
        /// </summary>
        [ProtoMember(2)]
        public List<DataProto> IncrementResourceList;
        [ProtoMember(3)]
        public DataProto CurrentPlayerInfo;
    }
}
namespace CardDefense
{
    [ProtoContract]
    [ProtoChildMember(213)]
    public class IABPlayerInfoProto : DataProto
    {
        [ProtoContract]
        public class MonthlyPayment : DataProto
        {
            [ProtoMember(1)]
            public string PaymentType;
            [ProtoMember(2)]
            public int PaymentDays;
        }
        [ProtoMember(1)]
        public List<MonthlyPayment> MonthlyPaymentList;
    }
}
namespace CardDefense
{
    [ProtoContract]
    [ProtoChildMember(1001)]
    public class ExceptionWithMessageIdProto : DataProto
    {
        [ProtoMember(1)]
        public long messageId;
        [ProtoMember(2)]
        public List<string> overrideTitleStrs;
        [ProtoMember(3)]
        public List<string> overrideContentStrs;
    }
}
namespace CardDefense
{
    [ProtoContract]
    public class AccountsProto
    {
        /// <summary>
        /// Public and assignable, so it can become null. Every member of this class reaches it
        /// through GetRealPackList, which stores a new empty list in that case.
        /// </summary>
        [ProtoMember(1)]
        public List<Pack> LoginPackList = new List<Pack>();

        List<Pack> GetRealPackList()
        {
            if (LoginPackList == null) LoginPackList = new List<Pack>();
            return LoginPackList;
        }

        /// <summary>
        /// An index at or past Count yields null on get and is ignored on set, so the setter never
        /// grows the list. A negative index passes the check and reaches List, which throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public Pack this[int idx]
        {
            get
            {
                var vList = GetRealPackList();
                if (idx < vList.Count)
                {
                    return vList[idx];
                }
                return null;
            }
            set
            {
                var vList = GetRealPackList();
                if (idx < vList.Count)
                {
                    vList[idx] = value;
                }

            }
        }
        /// <summary>
        /// Replaces slot 0 when the list is not empty, otherwise appends. Unlike Add, it does not
        /// look for an existing pack with the same Id, Account and Domain. A null pack is ignored.
        /// </summary>
        public void SetFirst(Pack pack)
        {
            if (pack != null)
            {
                var vList = GetRealPackList();
                if (Count > 0)
                    vList[0] = pack;
                else
                    vList.Add(pack);
            }
        }
        /// <summary>
        /// With packs present, it overwrites every field of the first non-null pack, which is not
        /// slot 0 when that slot holds null. If every slot is null, nothing changes. With an empty
        /// list, it delegates to Add, which creates the pack. A null date stores CreateUnixTime as
        /// 0.
        /// </summary>
        public void SetFirst(long id, string account, string nickname, string salt, string openId, OpenIdType openIdType, string domain, DateTime? date)
        {
            if (Count > 0)
            {
                var vPack = FirstOrDefault();
                if (vPack != null)
                {
                    vPack.Id = id;
                    vPack.Account = account;
                    vPack.Nickname = nickname;
                    vPack.Salt = salt;
                    vPack.OpenId = openId;
                    vPack.OpenType = openIdType;
                    vPack.Domain = domain;
                    vPack.CreateUnixTime = date.HasValue ? date.Value.ToEpochTime() : 0;
                }
            }
            else
            {
                Add(id, account, nickname, salt, openId, openIdType, domain, date);
            }
        }
        /// <summary>
        /// Skips null entries, so for [null, A] it returns A. It returns null when the list is
        /// empty or holds only nulls.
        /// </summary>
        public Pack FirstOrDefault()
        {
            var vList = GetRealPackList();
            for (int i = 0; i < vList.Count; i++)
            {
                if (vList[i] != null)
                    return vList[i];
            }
            return null;
        }
        public bool IsEmpty
        {
            get
            {
                var vList = GetRealPackList();
                return vList.Count == 0;
            }
        }

        public int Count
        {
            get
            {
                var vList = GetRealPackList();
                return vList.Count;
            }
        }

        /// <summary>
        /// Appends only when no pack already matches on Id, Account and Domain together. For
        /// example, a second pack with the same Id and Account but another Domain is still added.
        /// Returns false for null or a duplicate.
        /// </summary>
        public bool Add(Pack pack)
        {
            if (pack != null)
            {
                if (Find(pack.Id, pack.Account, pack.Domain) == null)
                {
                    GetRealPackList().Add(pack);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Insert or update keyed on Id, Account and Domain. A match has all its fields
        /// overwritten, including Nickname, Salt and OpenId. Otherwise a new pack is appended.
        /// Either way, the pack now in the list is returned, so callers can edit it further.
        /// </summary>
        public Pack Add(long id, string account, string nickname, string salt, string openId, OpenIdType openIdType, string domain, DateTime? date)
        {
            var vPack = Find(id, account, domain);
            if (vPack == null)
            {
                vPack = new Pack()
                {
                    Id = id,
                    Account = account,
                    Nickname = nickname,
                    Salt = salt,
                    OpenId = openId,
                    OpenType = openIdType,
                    Domain = domain,
                    CreateUnixTime = date.HasValue ? date.Value.ToEpochTime() : 0,
                };
                GetRealPackList().Add(vPack);
            }
            else
            {
                vPack.Id = id;
                vPack.Account = account;
                vPack.Nickname = nickname;
                vPack.Salt = salt;
                vPack.OpenId = openId;
                vPack.OpenType = openIdType;
                vPack.Domain = domain;
                vPack.CreateUnixTime = date.HasValue ? date.Value.ToEpochTime() : 0;
            }
            return vPack;
        }

        /// <summary>
        /// The Find overloads narrow the match by one, two or three keys and return the first match
        /// in list order, or null when nothing matches.
        /// </summary>
        public Pack Find(long id)
        {
            return Find(o => o.Id == id);
        }
        public Pack Find(long id, string account)
        {
            return Find(o => o.Id == id && o.Account == account);
        }
        public Pack Find(long id, string account, string domain)
        {
            return Find(o => o.Id == id && o.Account == account && o.Domain == domain);
        }
        /// <summary>
        /// A null predicate returns null instead of reaching List.Find.
        /// </summary>
        public Pack Find(Predicate<Pack> predicate)
        {
            if (predicate != null)
            {
                var vList = GetRealPackList();
                return vList.Find(predicate);
            }
            return null;
        }
        /// <summary>
        /// Returns a fresh array, empty for a null predicate or no matches. The array is a copy,
        /// but the Pack objects in it are the same ones the list holds.
        /// </summary>
        public Pack[] FindAll(Predicate<Pack> predicate)
        {
            if (predicate != null)
            {
                var vList = GetRealPackList();
                return vList.FindAll(predicate).ToArray();
            }
            return new Pack[0];
        }

        public override string ToString()
        {
            return $"[{nameof(AccountsProto)}: Count={this.Count}]";
        }
        /// <summary>
        /// The array is a copy, so reordering or replacing its entries leaves LoginPackList as it
        /// was. Changing a Pack through it does change the stored pack.
        /// </summary>
        public Pack[] GetPacks()
        {
            var vList = GetRealPackList();
            return vList.ToArray();
        }

        [ProtoContract]
        public class Pack
        {
            [ProtoMember(1)]
            public long Id;
            [ProtoMember(2)]
            public string Nickname;
            [ProtoMember(3)]
            public string Account;
            [ProtoMember(4)]
            public string Salt;
            [ProtoMember(5)]
            public string Domain;
            [ProtoMember(6)]
            public string OpenId;
            [ProtoMember(12)]
            public long CreateUnixTime;
            [ProtoMember(8)]
            public bool AutoFight;
            [ProtoMember(9)]
            public bool SpeedUp;
            [ProtoMember(10)]
            public string MagicCircle;

            /// <summary>
            /// Tag 7 is declared after tags 8 to 12. Fields are matched by number, so this
            /// placement has no effect on the wire.
            /// </summary>
            [ProtoMember(7)]
            public OpenIdType OpenType = OpenIdType.None;
            private List<DataProto> _DataCollection;

            /// <summary>
            /// Created on first read like the collections in the request and response classes.
            /// Assigning null is allowed, and the next read replaces it with an empty list.
            /// </summary>
            [ProtoMember(13)]
            public List<DataProto> DataCollection
            {
                get
                {
                    if (_DataCollection == null) _DataCollection = new List<DataProto>();
                    return _DataCollection;
                }
                set
                {
                    _DataCollection = value;
                }
            }
            /// <summary>
            /// Keeps only entries that are a T or a subtype of T, preserving their order, and
            /// returns a new list. Adding to the result does not change DataCollection.
            /// </summary>
            public List<T> GetDataCollection<T>() where T : DataProto
            {
                return DataCollection
                    .FindAll(d => d is T)
                    .ConvertAll(d => (T)d)
                    ;
            }
            /// <summary>
            /// An overload, not an override of object.Equals, so collections and dictionaries do
            /// not use it. A null or empty openId always gives false, even when the stored OpenId
            /// is also empty. Otherwise both the id and the type must match.
            /// </summary>
            public bool Equals(string openId, OpenIdType openIdType)
            {
                if (!string.IsNullOrEmpty(openId))
                {
                    return OpenId == openId && OpenType == openIdType;
                }
                return false;
            }
            /// <summary>
            /// Counts entries through the backing field, so printing a pack whose collection was
            /// never read shows 0 without creating the list.
            /// </summary>
            public override string ToString()
            {
                var vDateTimeStr = DateTimeExtension.ToGeneralString(DateTimeExtension.ToDateTimeFromEpoch(CreateUnixTime, true));
                return $"[{GetType().Name}: Id={Id}, Account={Account}, NickName={Nickname}, OpenId={OpenId}, OpenType={OpenType}, Domain={Domain}, CreateUnixTime={CreateUnixTime}({vDateTimeStr}), DataCollections={(_DataCollection == null ? 0 : _DataCollection.Count)}]";
            }
        }
    }
}
namespace CardDefense
{
    [ProtoContract]
    [ProtoChildMember(104)]
    public class ItemBaffAbilityProto : DataProto
    {
        [ProtoMember(1)]
        public int Ability;
        [ProtoMember(2)]
        public float Interval;
        [ProtoMember(3)]
        public long CreateDateUnixTime;
        [ProtoMember(4)]
        public long PlayerId;
    }
}
namespace CardDefense
{
    [ProtoContract]
    [ProtoChildMember(101)]
    public class OwnCardProto : DataProto, IPlayerResource
    {
        [ProtoMember(1)]
        public int CardId;
        [ProtoMember(2)]
        public int Lv = 1;
        [ProtoMember(3)]
        public bool Locked;
        [ProtoMember(4)]
        public long PlayerId;
        [ProtoMember(5)]
        public int Exp;
        [ProtoMember(6)]
        public int TotalExp;
        [ProtoMember(7)]
        public long Equip1RefId;
        [ProtoMember(8)]
        public long Equip2RefId;
        [ProtoMember(9)]
        public long Equip3RefId;
        [ProtoMember(10)]
        public long Equip4RefId;
        [ProtoMember(11)]
        public long Equip5RefId;
        [ProtoMember(12)]
        public int LimitBreakLevel;

        /// <summary>
        /// The key is the inherited DataProto Id, not CardId, so two copies of the same card type
        /// have different keys.
        /// </summary>
        public long GetKey()
        {
            return Id;
        }

        public virtual object GetResource()
        {
            throw new NotImplementedException();
        }


        public override string ToString()
        {
            return $"[{base.ToString()}: CardId={CardId}, Lv={Lv}, LimitBreakLevel={LimitBreakLevel}]";
        }

        /// <summary>
        /// Always five entries, in slot order 1 to 5. A slot whose RefId is 0 is still included, so
        /// callers filter the values themselves.
        /// </summary>
        public long[] GetAllEquipId()
        {
            return new long[]
            {
                Equip1RefId,
                Equip2RefId,
                Equip3RefId,
                Equip4RefId,
                Equip5RefId,
            };
        }
    }
}
namespace CardDefense
{
    [ProtoContract]
    [ProtoChildMember(102)]
    public class OwnItemProto : DataProto , IPlayerResource
    {
        [ProtoMember(1)]
        public int ItemId;
        [ProtoMember(2)]
        public int Count;
        [ProtoMember(3)]
        public long PlayerId;
        [ProtoMember(4)]
        public long LastUseUnixTime;

        /// <summary>
        /// Like OwnCardProto, the key is the DataProto Id rather than ItemId.
        /// </summary>
        public long GetKey()
        {
            return Id;
        }

        public virtual object GetResource()
        {
            throw new NotImplementedException();
        }

        public override string ToString()
        {
            return $"[{base.ToString()}: ItemId={ItemId}, Count={Count}]";
        }

    }
}
namespace CardDefense
{
    [ProtoContract]
    [ProtoChildMember(1030)]
    public class FormationPositionProto : DataProto
    {
        [ProtoMember(2)]
        public FormationGroup Group;
        [ProtoMember(3)]
        public int Order;
        [ProtoMember(4)]
        public long OwnCardId;
    }
}
