/*
 * Reads and writes several purchase, friend, error and ability message types in the protocol
 * buffer wire format, with one static Read or Write overload per type inside the serializer class.
 * Each Write checks the exact runtime type, then emits fields in ascending field number and leaves
 * out null strings, null lists and zero numbers. Each Read loops over field headers until the
 * reader reports the end of the current message. It creates the target instance on the first
 * header, merges values into it and skips unknown field numbers. Nested messages are framed by
 * StartSubItem and EndSubItem tokens and handed to the matching overload, so those calls must stay
 * paired and in order.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using ProtoBuf.Serializers;
using ProtoBuf.Meta;
using ProtoBuf.Compiler;
using CardDefense;

		public sealed partial class ProtoBufSerializer : ProtoBuf.Meta.TypeModel {
		
		/// <summary>
		/// Merges a FriendProto from the reader into obj, or into a new instance when obj is null,
		/// and returns it; the result is never null, because an empty message falls through to the
		/// creation step after the loop.
		/// </summary>
		private static CardDefense.FriendProto Read(CardDefense.FriendProto obj, ProtoBuf.ProtoReader reader) {
			int field;
			// ReadFieldHeader yields zero at the end of the current message or sub-item, which
			// ends the loop; every case ends with continue, so control never leaves the switch
			// except through the while condition.
			while ((field = reader.ReadFieldHeader()) > 0) switch (field) {
				case 1:
					// The instance is created lazily on the first header so that a caller-supplied
					// object is reused; NoteObject runs before BeforeDeserialization and before
					// any field is set, the same order used in every Read here.
					if(obj == (object) null) {
						CardDefense.FriendProto createdForList = new CardDefense.FriendProto();
						ProtoBuf.ProtoReader.NoteObject(createdForList, reader);
						createdForList.BeforeDeserialization();
						obj = createdForList;
					}
					// The list already on obj is remembered so that field 1 entries are appended
					// to it rather than replacing it.
					System.Collections.Generic.List<CardDefense.FriendProto.FriendListItemData> list = obj.FriendItemList;
					System.Collections.Generic.List<CardDefense.FriendProto.FriendListItemData> existingList = list;
					// Example: with FriendItemList null and three field 1 entries in the stream, a
					// fresh list receives all three and is assigned once at the end; with an
					// existing list of two items, the same three are appended in place, giving
					// five.
					if(list == null) {
						list = new System.Collections.Generic.List<CardDefense.FriendProto.FriendListItemData>();
					}
					// The current field number is captured so the loop below keeps reading only
					// while the next header repeats it.
					int fieldNumber = reader.FieldNumber;
					// A do-while is used because the header for the first item was already
					// consumed by ReadFieldHeader; TryReadFieldHeader consumes the next header
					// only when it matches, so a different field is left for the outer loop.
					do {
						System.Collections.Generic.List<CardDefense.FriendProto.FriendListItemData> target = list;
						// Each item is a length-delimited sub-message; the token from StartSubItem
						// must be passed to EndSubItem after the nested Read so the reader returns
						// to the outer message's bounds.
						ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
						CardDefense.FriendProto.FriendListItemData item = ProtoBufSerializer.Read((CardDefense.FriendProto.FriendListItemData) null, reader);
						ProtoBuf.ProtoReader.EndSubItem(token, reader);
						// The nested Read is given null, so each list entry is a new
						// FriendListItemData rather than a merge into an existing element.
						target.Add(item);
					} while(reader.TryReadFieldHeader(fieldNumber));
					// A list that came from obj is already attached, so the setter is skipped;
					// only a newly created list is assigned back.
					existingList = (existingList==list?null:list);
					if(existingList != null) {
						obj.FriendItemList = existingList;
					}
					continue;
				// Unknown field numbers still create the instance, then SkipField discards the
				// value, so messages carrying extra fields can still be read.
				default:
					if(obj == (object) null) {
						CardDefense.FriendProto createdForSkip = new CardDefense.FriendProto();
						ProtoBuf.ProtoReader.NoteObject(createdForSkip, reader);
						createdForSkip.BeforeDeserialization();
						obj = createdForSkip;
					}
					reader.SkipField();
					continue;
			}
			// Reached for an empty message or sub-item with a null obj: an instance is still built
			// and registered, so callers get an object holding only its initial values.
			if(obj == (object) null) {
				CardDefense.FriendProto createdAtEnd = new CardDefense.FriendProto();
				ProtoBuf.ProtoReader.NoteObject(createdAtEnd, reader);
				createdAtEnd.BeforeDeserialization();
				obj = createdAtEnd;
			}
			return obj;
		}
	
		/// <summary>
		/// Serializes fields 1 to 15 of an IABItemPurchaseProto; properties that are null or zero
		/// are left out, so on reading they keep the instance's initial values instead of being
		/// set.
		/// </summary>
		private static void Write(CardDefense.IABItemPurchaseProto obj, ProtoBuf.ProtoWriter writer) {
			// Only the exact type is accepted; an instance of a subclass throws instead of being
			// written as its base type.
			if(((object) obj).GetType() != typeof(CardDefense.IABItemPurchaseProto)) {
				ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(CardDefense.IABItemPurchaseProto), ((object) obj).GetType());
			}
			// Strings go out as length-delimited fields; a null property writes nothing at all,
			// while an empty string is still written.
			string platformType = obj.PlatformType;
			if(platformType != null) {
				ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, writer);
				ProtoBuf.ProtoWriter.WriteString(platformType, writer);
			}
			string itemType = obj.ItemType;
			if(itemType != null) {
				ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, writer);
				ProtoBuf.ProtoWriter.WriteString(itemType, writer);
			}
			string orderId = obj.OrderId;
			if(orderId != null) {
				ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.String, writer);
				ProtoBuf.ProtoWriter.WriteString(orderId, writer);
			}
			string packageName = obj.PackageName;
			if(packageName != null) {
				ProtoBuf.ProtoWriter.WriteFieldHeader(4, ProtoBuf.WireType.String, writer);
				ProtoBuf.ProtoWriter.WriteString(packageName, writer);
			}
			string sku = obj.Sku;
			if(sku != null) {
				ProtoBuf.ProtoWriter.WriteFieldHeader(5, ProtoBuf.WireType.String, writer);
				ProtoBuf.ProtoWriter.WriteString(sku, writer);
			}
			// Integer fields use varint encoding through WriteInt64 and WriteInt32; zero is the
			// default and is not sent.
			long purchaseTime = obj.PurchaseTime;
			if(purchaseTime != default(long)) {
				ProtoBuf.ProtoWriter.WriteFieldHeader(6, ProtoBuf.WireType.Variant, writer);
				ProtoBuf.ProtoWriter.WriteInt64(purchaseTime, writer);
			}
			// Only zero is suppressed, so a negative PurchaseState is still written.
			int purchaseState = obj.PurchaseState;
			if(purchaseState != default(int)) {
				ProtoBuf.ProtoWriter.WriteFieldHeader(7, ProtoBuf.WireType.Variant, writer);
				ProtoBuf.ProtoWriter.WriteInt32(purchaseState, writer);
			}
			string developerPayload = obj.DeveloperPayload;
			if(developerPayload != null) {
				ProtoBuf.ProtoWriter.WriteFieldHeader(8, ProtoBuf.WireType.String, writer);
				ProtoBuf.ProtoWriter.WriteString(developerPayload, writer);
			}
			string token = obj.Token;
			if(token != null) {
				ProtoBuf.ProtoWriter.WriteFieldHeader(9, ProtoBuf.WireType.String, writer);
				ProtoBuf.ProtoWriter.WriteString(token, writer);
			}
			string originalJson = obj.OriginalJson;
			if(originalJson != null) {
				ProtoBuf.ProtoWriter.WriteFieldHeader(10, ProtoBuf.WireType.String, writer);
				ProtoBuf.ProtoWriter.WriteString(originalJson, writer);
			}
			string signature = obj.Signature;
			if(signature != null) {
				ProtoBuf.ProtoWriter.WriteFieldHeader(11, ProtoBuf.WireType.String, writer);
				ProtoBuf.ProtoWriter.WriteString(signature, writer);
			}
			string appstoreName = obj.AppstoreName;
			if(appstoreName != null) {
				ProtoBuf.ProtoWriter.WriteFieldHeader(12, ProtoBuf.WireType.String, writer);
				ProtoBuf.ProtoWriter.WriteString(appstoreName, writer);
			}
			string receipt = obj.Receipt;
			if(receipt != null) {
				ProtoBuf.ProtoWriter.WriteFieldHeader(13, ProtoBuf.WireType.String, writer);
				ProtoBuf.ProtoWriter.WriteString(receipt, writer);
			}
			string currency = obj.Currency;
			if(currency != null) {
				ProtoBuf.ProtoWriter.WriteFieldHeader(14, ProtoBuf.WireType.String, writer);
				ProtoBuf.ProtoWriter.WriteString(currency, writer);
			}
			// The float goes out as a 4-byte Fixed32 field, which ReadSingle reads back on the
			// other side.
			float currencyValue = obj.CurrencyValue;
			// Comparing with default(float) treats -0.0f as equal to zero, so it is skipped, while
			// NaN compares unequal to zero and is written.
			if(currencyValue != default(float)) {
				ProtoBuf.ProtoWriter.WriteFieldHeader(15, ProtoBuf.WireType.Fixed32, writer);
				ProtoBuf.ProtoWriter.WriteSingle(currencyValue, writer);
			}
		}
	
		/// <summary>
		/// Mirrors the Write above: field numbers 1 to 15 map to the same properties with the same
		/// wire types, and fields absent from the stream leave their properties untouched.
		/// </summary>
		private static CardDefense.IABItemPurchaseProto Read(CardDefense.IABItemPurchaseProto obj, ProtoBuf.ProtoReader reader) {
			int field;
			// Fields may arrive in any order or more than once; for a scalar field sent twice the
			// last value read wins, because each case simply overwrites the property.
			while ((field = reader.ReadFieldHeader()) > 0) switch (field) {
				case 1:
					if(obj == (object) null) {
						CardDefense.IABItemPurchaseProto createdForPlatformType = new CardDefense.IABItemPurchaseProto();
						ProtoBuf.ProtoReader.NoteObject(createdForPlatformType, reader);
						createdForPlatformType.BeforeDeserialization();
						obj = createdForPlatformType;
					}
					// The null check keeps the property's current value whenever the reader yields
					// no string.
					string platformType = reader.ReadString();
					if(platformType != null) {
						obj.PlatformType = platformType;
					}
					continue;
				case 2:
					if(obj == (object) null) {
						CardDefense.IABItemPurchaseProto createdForItemType = new CardDefense.IABItemPurchaseProto();
						ProtoBuf.ProtoReader.NoteObject(createdForItemType, reader);
						createdForItemType.BeforeDeserialization();
						obj = createdForItemType;
					}
					string itemType = reader.ReadString();
					if(itemType != null) {
						obj.ItemType = itemType;
					}
					continue;
				case 3:
					if(obj == (object) null) {
						CardDefense.IABItemPurchaseProto createdForOrderId = new CardDefense.IABItemPurchaseProto();
						ProtoBuf.ProtoReader.NoteObject(createdForOrderId, reader);
						createdForOrderId.BeforeDeserialization();
						obj = createdForOrderId;
					}
					string orderId = reader.ReadString();
					if(orderId != null) {
						obj.OrderId = orderId;
					}
					continue;
				case 4:
					if(obj == (object) null) {
						CardDefense.IABItemPurchaseProto createdForPackageName = new CardDefense.IABItemPurchaseProto();
						ProtoBuf.ProtoReader.NoteObject(createdForPackageName, reader);
						createdForPackageName.BeforeDeserialization();
						obj = createdForPackageName;
					}
					string packageName = reader.ReadString();
					if(packageName != null) {
						obj.PackageName = packageName;
					}
					continue;
				case 5:
					if(obj == (object) null) {
						CardDefense.IABItemPurchaseProto createdForSku = new CardDefense.IABItemPurchaseProto();
						ProtoBuf.ProtoReader.NoteObject(createdForSku, reader);
						createdForSku.BeforeDeserialization();
						obj = createdForSku;
					}
					string sku = reader.ReadString();
					if(sku != null) {
						obj.Sku = sku;
					}
					continue;
				case 6:
					if(obj == (object) null) {
						CardDefense.IABItemPurchaseProto createdForPurchaseTime = new CardDefense.IABItemPurchaseProto();
						ProtoBuf.ProtoReader.NoteObject(createdForPurchaseTime, reader);
						createdForPurchaseTime.BeforeDeserialization();
						obj = createdForPurchaseTime;
					}
					// Numeric fields are assigned without a check, so a zero that is explicitly
					// present on the wire overwrites any earlier value.
					long purchaseTime = reader.ReadInt64();
					obj.PurchaseTime = purchaseTime;
					continue;
				case 7:
					if(obj == (object) null) {
						CardDefense.IABItemPurchaseProto createdForPurchaseState = new CardDefense.IABItemPurchaseProto();
						ProtoBuf.ProtoReader.NoteObject(createdForPurchaseState, reader);
						createdForPurchaseState.BeforeDeserialization();
						obj = createdForPurchaseState;
					}
					int purchaseState = reader.ReadInt32();
					obj.PurchaseState = purchaseState;
					continue;
				case 8:
					if(obj == (object) null) {
						CardDefense.IABItemPurchaseProto createdForDeveloperPayload = new CardDefense.IABItemPurchaseProto();
						ProtoBuf.ProtoReader.NoteObject(createdForDeveloperPayload, reader);
						createdForDeveloperPayload.BeforeDeserialization();
						obj = createdForDeveloperPayload;
					}
					string developerPayload = reader.ReadString();
					if(developerPayload != null) {
						obj.DeveloperPayload = developerPayload;
					}
					continue;
				case 9:
					if(obj == (object) null) {
						CardDefense.IABItemPurchaseProto createdForToken = new CardDefense.IABItemPurchaseProto();
						ProtoBuf.ProtoReader.NoteObject(createdForToken, reader);
						createdForToken.BeforeDeserialization();
						obj = createdForToken;
					}
					string token = reader.ReadString();
					if(token != null) {
						obj.Token = token;
					}
					continue;
				case 10:
					if(obj == (object) null) {
						CardDefense.IABItemPurchaseProto createdForOriginalJson = new CardDefense.IABItemPurchaseProto();
						ProtoBuf.ProtoReader.NoteObject(createdForOriginalJson, reader);
						createdForOriginalJson.BeforeDeserialization();
						obj = createdForOriginalJson;
					}
					string originalJson = reader.ReadString();
					if(originalJson != null) {
						obj.OriginalJson = originalJson;
					}
					continue;
				case 11:
					if(obj == (object) null) {
						CardDefense.IABItemPurchaseProto createdForSignature = new CardDefense.IABItemPurchaseProto();
						ProtoBuf.ProtoReader.NoteObject(createdForSignature, reader);
						createdForSignature.BeforeDeserialization();
						obj = createdForSignature;
					}
					string signature = reader.ReadString();
					if(signature != null) {
						obj.Signature = signature;
					}
					continue;
				case 12:
					if(obj == (object) null) {
						CardDefense.IABItemPurchaseProto createdForAppstoreName = new CardDefense.IABItemPurchaseProto();
						ProtoBuf.ProtoReader.NoteObject(createdForAppstoreName, reader);
						createdForAppstoreName.BeforeDeserialization();
						obj = createdForAppstoreName;
					}
					string appstoreName = reader.ReadString();
					if(appstoreName != null) {
						obj.AppstoreName = appstoreName;
					}
					continue;
				case 13:
					if(obj == (object) null) {
						CardDefense.IABItemPurchaseProto createdForReceipt = new CardDefense.IABItemPurchaseProto();
						ProtoBuf.ProtoReader.NoteObject(createdForReceipt, reader);
						createdForReceipt.BeforeDeserialization();
						obj = createdForReceipt;
					}
					string receipt = reader.ReadString();
					if(receipt != null) {
						obj.Receipt = receipt;
					}
					continue;
				case 14:
					if(obj == (object) null) {
						CardDefense.IABItemPurchaseProto createdForCurrency = new CardDefense.IABItemPurchaseProto();
						ProtoBuf.ProtoReader.NoteObject(createdForCurrency, reader);
						createdForCurrency.BeforeDeserialization();
						obj = createdForCurrency;
					}
					string currency = reader.ReadString();
					if(currency != null) {
						obj.Currency = currency;
					}
					continue;
				case 15:
					if(obj == (object) null) {
						CardDefense.IABItemPurchaseProto createdForCurrencyValue = new CardDefense.IABItemPurchaseProto();
						ProtoBuf.ProtoReader.NoteObject(createdForCurrencyValue, reader);
						createdForCurrencyValue.BeforeDeserialization();
						obj = createdForCurrencyValue;
					}
					// The 4-byte Fixed32 value written by Write is read back as a float.
					float currencyValue = reader.ReadSingle();
					obj.CurrencyValue = currencyValue;
					continue;
				default:
					if(obj == (object) null) {
						CardDefense.IABItemPurchaseProto createdForSkip = new CardDefense.IABItemPurchaseProto();
						ProtoBuf.ProtoReader.NoteObject(createdForSkip, reader);
						createdForSkip.BeforeDeserialization();
						obj = createdForSkip;
					}
					reader.SkipField();
					continue;
			}
			// Guarantees a non-null return even when no field header was read at all.
			if(obj == (object) null) {
				CardDefense.IABItemPurchaseProto createdAtEnd = new CardDefense.IABItemPurchaseProto();
				ProtoBuf.ProtoReader.NoteObject(createdAtEnd, reader);
				createdAtEnd.BeforeDeserialization();
				obj = createdAtEnd;
			}
			return obj;
		}
	
		/// <summary>
		/// Writes the Sku string, each entry of IncrementResourceList and CurrentPlayerInfo; both
		/// DataProto values go through the DataProto overload, so the list and the single value
		/// share one nested format under field numbers 2 and 3.
		/// </summary>
		private static void Write(CardDefense.IABItemPurchaseResultProto obj, ProtoBuf.ProtoWriter writer) {
			if(((object) obj).GetType() != typeof(CardDefense.IABItemPurchaseResultProto)) {
				ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(CardDefense.IABItemPurchaseResultProto), ((object) obj).GetType());
			}
			string sku = obj.Sku;
			if(sku != null) {
				ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, writer);
				ProtoBuf.ProtoWriter.WriteString(sku, writer);
			}
			// A null list and an empty list both write nothing, so the reader cannot tell them
			// apart; in either case the reader leaves the property at its initial value.
			System.Collections.Generic.List<CardDefense.DataProto> resourceList = obj.IncrementResourceList;
			if(resourceList != null) {
				System.Collections.Generic.List<CardDefense.DataProto> resources = resourceList;
				System.Collections.Generic.List<CardDefense.DataProto>.Enumerator enumerator = resources.GetEnumerator();
				while (enumerator.MoveNext()) {
					CardDefense.DataProto resource = enumerator.Current;
					// Each element gets its own field 2 header, which lets the reader's
					// TryReadFieldHeader loop gather consecutive entries.
					ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, writer);
					// StartSubItem and EndSubItem wrap the nested Write so the element is
					// length-prefixed; each token must be closed before the next element is
					// opened.
					ProtoBuf.SubItemToken itemToken = ProtoBuf.ProtoWriter.StartSubItem(resource, writer);
					ProtoBufSerializer.Write(resource, writer);
					ProtoBuf.ProtoWriter.EndSubItem(itemToken, writer);
				}
			}
			// The single player info is written only when it is non-null.
			CardDefense.DataProto playerInfo = obj.CurrentPlayerInfo;
			if(playerInfo != null) {
				ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.String, writer);
				ProtoBuf.SubItemToken infoToken = ProtoBuf.ProtoWriter.StartSubItem(playerInfo, writer);
				ProtoBufSerializer.Write(playerInfo, writer);
				ProtoBuf.ProtoWriter.EndSubItem(infoToken, writer);
			}
		}
	
		/// <summary>
		/// Reads the purchase result: field 2 appends DataProto entries to IncrementResourceList,
		/// and field 3 merges into the existing CurrentPlayerInfo rather than replacing it.
		/// </summary>
		private static CardDefense.IABItemPurchaseResultProto Read(CardDefense.IABItemPurchaseResultProto obj, ProtoBuf.ProtoReader reader) {
			int field;
			while ((field = reader.ReadFieldHeader()) > 0) switch (field) {
				case 1:
					if(obj == (object) null) {
						CardDefense.IABItemPurchaseResultProto createdForSku = new CardDefense.IABItemPurchaseResultProto();
						ProtoBuf.ProtoReader.NoteObject(createdForSku, reader);
						createdForSku.BeforeDeserialization();
						obj = createdForSku;
					}
					string sku = reader.ReadString();
					if(sku != null) {
						obj.Sku = sku;
					}
					continue;
				case 2:
					if(obj == (object) null) {
						CardDefense.IABItemPurchaseResultProto createdForResourceList = new CardDefense.IABItemPurchaseResultProto();
						ProtoBuf.ProtoReader.NoteObject(createdForResourceList, reader);
						createdForResourceList.BeforeDeserialization();
						obj = createdForResourceList;
					}
					// Same append-or-assign handling as FriendItemList: an existing list grows in
					// place, and a null one is replaced by a new list that is set once after the
					// run of field 2 entries.
					System.Collections.Generic.List<CardDefense.DataProto> resourceList = obj.IncrementResourceList;
					System.Collections.Generic.List<CardDefense.DataProto> existingResourceList = resourceList;
					if(resourceList == null) {
						resourceList = new System.Collections.Generic.List<CardDefense.DataProto>();
					}
					int fieldNumber = reader.FieldNumber;
					do {
						System.Collections.Generic.List<CardDefense.DataProto> target = resourceList;
						ProtoBuf.SubItemToken itemToken = ProtoBuf.ProtoReader.StartSubItem(reader);
						// Entries are always read into new DataProto objects, because null is
						// passed in.
						CardDefense.DataProto resource = ProtoBufSerializer.Read((CardDefense.DataProto) null, reader);
						ProtoBuf.ProtoReader.EndSubItem(itemToken, reader);
						target.Add(resource);
					} while(reader.TryReadFieldHeader(fieldNumber));
					existingResourceList = (existingResourceList==resourceList?null:resourceList);
					if(existingResourceList != null) {
						obj.IncrementResourceList = existingResourceList;
					}
					continue;
				case 3:
					if(obj == (object) null) {
						CardDefense.IABItemPurchaseResultProto createdForPlayerInfo = new CardDefense.IABItemPurchaseResultProto();
						ProtoBuf.ProtoReader.NoteObject(createdForPlayerInfo, reader);
						createdForPlayerInfo.BeforeDeserialization();
						obj = createdForPlayerInfo;
					}
					// The current value is handed to the nested Read, so a caller-supplied object,
					// or one from an earlier field 3 in the same message, is merged into rather
					// than thrown away.
					CardDefense.DataProto playerInfo = obj.CurrentPlayerInfo;
					ProtoBuf.SubItemToken infoToken = ProtoBuf.ProtoReader.StartSubItem(reader);
					CardDefense.DataProto readPlayerInfo = ProtoBufSerializer.Read(playerInfo, reader);
					ProtoBuf.ProtoReader.EndSubItem(infoToken, reader);
					playerInfo = readPlayerInfo;
					// The setter is called only for a non-null result, leaving the property
					// unchanged otherwise.
					if(playerInfo != null) {
						obj.CurrentPlayerInfo = playerInfo;
					}
					continue;
				default:
					if(obj == (object) null) {
						CardDefense.IABItemPurchaseResultProto createdForSkip = new CardDefense.IABItemPurchaseResultProto();
						ProtoBuf.ProtoReader.NoteObject(createdForSkip, reader);
						createdForSkip.BeforeDeserialization();
						obj = createdForSkip;
					}
					reader.SkipField();
					continue;
			}
			if(obj == (object) null) {
				CardDefense.IABItemPurchaseResultProto createdAtEnd = new CardDefense.IABItemPurchaseResultProto();
				ProtoBuf.ProtoReader.NoteObject(createdAtEnd, reader);
				createdAtEnd.BeforeDeserialization();
				obj = createdAtEnd;
			}
			return obj;
		}
	
		/// <summary>
		/// Writes only the repeated MonthlyPayment list as field 1; a null or empty list produces
		/// an empty message body.
		/// </summary>
		private static void Write(CardDefense.IABPlayerInfoProto obj, ProtoBuf.ProtoWriter writer) {
			if(((object) obj).GetType() != typeof(CardDefense.IABPlayerInfoProto)) {
				ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(CardDefense.IABPlayerInfoProto), ((object) obj).GetType());
			}
			System.Collections.Generic.List<CardDefense.IABPlayerInfoProto.MonthlyPayment> paymentList = obj.MonthlyPaymentList;
			if(paymentList != null) {
				System.Collections.Generic.List<CardDefense.IABPlayerInfoProto.MonthlyPayment> payments = paymentList;
				System.Collections.Generic.List<CardDefense.IABPlayerInfoProto.MonthlyPayment>.Enumerator enumerator = payments.GetEnumerator();
				while (enumerator.MoveNext()) {
					CardDefense.IABPlayerInfoProto.MonthlyPayment payment = enumerator.Current;
					// Each payment gets one header and one length-prefixed sub-message, written by
					// the MonthlyPayment overload.
					ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, writer);
					ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(payment, writer);
					ProtoBufSerializer.Write(payment, writer);
					ProtoBuf.ProtoWriter.EndSubItem(token, writer);
				}
			}
		}
	
		/// <summary>
		/// Reads IABPlayerInfoProto by appending every field 1 sub-message to MonthlyPaymentList;
		/// any other field is skipped.
		/// </summary>
		private static CardDefense.IABPlayerInfoProto Read(CardDefense.IABPlayerInfoProto obj, ProtoBuf.ProtoReader reader) {
			int field;
			while ((field = reader.ReadFieldHeader()) > 0) switch (field) {
				case 1:
					if(obj == (object) null) {
						CardDefense.IABPlayerInfoProto createdForPaymentList = new CardDefense.IABPlayerInfoProto();
						ProtoBuf.ProtoReader.NoteObject(createdForPaymentList, reader);
						createdForPaymentList.BeforeDeserialization();
						obj = createdForPaymentList;
					}
					System.Collections.Generic.List<CardDefense.IABPlayerInfoProto.MonthlyPayment> paymentList = obj.MonthlyPaymentList;
					System.Collections.Generic.List<CardDefense.IABPlayerInfoProto.MonthlyPayment> existingPaymentList = paymentList;
					if(paymentList == null) {
						paymentList = new System.Collections.Generic.List<CardDefense.IABPlayerInfoProto.MonthlyPayment>();
					}
					// Consecutive field 1 entries are read in one do-while; if another field
					// separates two runs of field 1, this case runs again and appends to the same
					// list, which obj now holds.
					int fieldNumber = reader.FieldNumber;
					do {
						System.Collections.Generic.List<CardDefense.IABPlayerInfoProto.MonthlyPayment> target = paymentList;
						ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
						CardDefense.IABPlayerInfoProto.MonthlyPayment payment = ProtoBufSerializer.Read((CardDefense.IABPlayerInfoProto.MonthlyPayment) null, reader);
						ProtoBuf.ProtoReader.EndSubItem(token, reader);
						target.Add(payment);
					} while(reader.TryReadFieldHeader(fieldNumber));
					// A list taken from obj is not reassigned; only a freshly created one is set.
					existingPaymentList = (existingPaymentList==paymentList?null:paymentList);
					if(existingPaymentList != null) {
						obj.MonthlyPaymentList = existingPaymentList;
					}
					continue;
				default:
					if(obj == (object) null) {
						CardDefense.IABPlayerInfoProto createdForSkip = new CardDefense.IABPlayerInfoProto();
						ProtoBuf.ProtoReader.NoteObject(createdForSkip, reader);
						createdForSkip.BeforeDeserialization();
						obj = createdForSkip;
					}
					reader.SkipField();
					continue;
			}
			if(obj == (object) null) {
				CardDefense.IABPlayerInfoProto createdAtEnd = new CardDefense.IABPlayerInfoProto();
				ProtoBuf.ProtoReader.NoteObject(createdAtEnd, reader);
				createdAtEnd.BeforeDeserialization();
				obj = createdAtEnd;
			}
			return obj;
		}
	
		/// <summary>
		/// Writes messageId as varint field 1, and each override title and content string as its
		/// own field 2 or field 3 entry.
		/// </summary>
		private static void Write(CardDefense.ExceptionWithMessageIdProto obj, ProtoBuf.ProtoWriter writer) {
			if(((object) obj).GetType() != typeof(CardDefense.ExceptionWithMessageIdProto)) {
				ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(CardDefense.ExceptionWithMessageIdProto), ((object) obj).GetType());
			}
			// A messageId of zero is left out, so the reader keeps the instance's initial
			// messageId.
			long messageId = obj.messageId;
			if(messageId != default(long)) {
				ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
				ProtoBuf.ProtoWriter.WriteInt64(messageId, writer);
			}
			// Repeated strings are not packed: every element carries its own header, in list
			// order, and the reader keeps that order by appending.
			System.Collections.Generic.List<string> titleList = obj.overrideTitleStrs;
			if(titleList != null) {
				System.Collections.Generic.List<string> titles = titleList;
				System.Collections.Generic.List<string>.Enumerator titleEnumerator = titles.GetEnumerator();
				while (titleEnumerator.MoveNext()) {
					string title = titleEnumerator.Current;
					ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, writer);
					ProtoBuf.ProtoWriter.WriteString(title, writer);
				}
			}
			System.Collections.Generic.List<string> contentList = obj.overrideContentStrs;
			if(contentList != null) {
				System.Collections.Generic.List<string> contents = contentList;
				System.Collections.Generic.List<string>.Enumerator contentEnumerator = contents.GetEnumerator();
				while (contentEnumerator.MoveNext()) {
					string content = contentEnumerator.Current;
					ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.String, writer);
					ProtoBuf.ProtoWriter.WriteString(content, writer);
				}
			}
		}
	
		/// <summary>
		/// Reads ExceptionWithMessageIdProto; the string lists are filled straight from the reader
		/// without sub-item tokens, because each string is itself one length-delimited field.
		/// </summary>
		private static CardDefense.ExceptionWithMessageIdProto Read(CardDefense.ExceptionWithMessageIdProto obj, ProtoBuf.ProtoReader reader) {
			int field;
			while ((field = reader.ReadFieldHeader()) > 0) switch (field) {
				case 1:
					if(obj == (object) null) {
						CardDefense.ExceptionWithMessageIdProto createdForMessageId = new CardDefense.ExceptionWithMessageIdProto();
						ProtoBuf.ProtoReader.NoteObject(createdForMessageId, reader);
						createdForMessageId.BeforeDeserialization();
						obj = createdForMessageId;
					}
					// messageId is overwritten each time field 1 appears.
					long messageId = reader.ReadInt64();
					obj.messageId = messageId;
					continue;
				case 2:
					if(obj == (object) null) {
						CardDefense.ExceptionWithMessageIdProto createdForTitles = new CardDefense.ExceptionWithMessageIdProto();
						ProtoBuf.ProtoReader.NoteObject(createdForTitles, reader);
						createdForTitles.BeforeDeserialization();
						obj = createdForTitles;
					}
					// Title strings already in the list are kept, and new ones are appended after
					// them.
					System.Collections.Generic.List<string> titleList = obj.overrideTitleStrs;
					System.Collections.Generic.List<string> existingTitleList = titleList;
					if(titleList == null) {
						titleList = new System.Collections.Generic.List<string>();
					}
					int titleFieldNumber = reader.FieldNumber;
					do {
						// Unlike the scalar string fields, there is no null check here: whatever
						// ReadString returns is added to the list.
						titleList.Add(reader.ReadString());
					} while(reader.TryReadFieldHeader(titleFieldNumber));
					existingTitleList = (existingTitleList==titleList?null:titleList);
					if(existingTitleList != null) {
						obj.overrideTitleStrs = existingTitleList;
					}
					continue;
				case 3:
					if(obj == (object) null) {
						CardDefense.ExceptionWithMessageIdProto createdForContents = new CardDefense.ExceptionWithMessageIdProto();
						ProtoBuf.ProtoReader.NoteObject(createdForContents, reader);
						createdForContents.BeforeDeserialization();
						obj = createdForContents;
					}
					System.Collections.Generic.List<string> contentList = obj.overrideContentStrs;
					System.Collections.Generic.List<string> existingContentList = contentList;
					if(contentList == null) {
						contentList = new System.Collections.Generic.List<string>();
					}
					// The content list follows the same rule as the titles but is kept separately;
					// titles and contents may interleave on the wire, and each list keeps its own
					// order.
					int contentFieldNumber = reader.FieldNumber;
					do {
						contentList.Add(reader.ReadString());
					} while(reader.TryReadFieldHeader(contentFieldNumber));
					existingContentList = (existingContentList==contentList?null:contentList);
					if(existingContentList != null) {
						obj.overrideContentStrs = existingContentList;
					}
					continue;
				default:
					if(obj == (object) null) {
						CardDefense.ExceptionWithMessageIdProto createdForSkip = new CardDefense.ExceptionWithMessageIdProto();
						ProtoBuf.ProtoReader.NoteObject(createdForSkip, reader);
						createdForSkip.BeforeDeserialization();
						obj = createdForSkip;
					}
					reader.SkipField();
					continue;
			}
			if(obj == (object) null) {
				CardDefense.ExceptionWithMessageIdProto createdAtEnd = new CardDefense.ExceptionWithMessageIdProto();
				ProtoBuf.ProtoReader.NoteObject(createdAtEnd, reader);
				createdAtEnd.BeforeDeserialization();
				obj = createdAtEnd;
			}
			return obj;
		}
	
		/// <summary>
		/// Writes the four fields of ItemBaffAbilityProto: Ability as an Int32 varint, Interval as
		/// a Fixed32 float, and CreateDateUnixTime and PlayerId as Int64 varints, each left out
		/// when zero.
		/// </summary>
		private static void Write(CardDefense.ItemBaffAbilityProto obj, ProtoBuf.ProtoWriter writer) {
			if(((object) obj).GetType() != typeof(CardDefense.ItemBaffAbilityProto)) {
				ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(CardDefense.ItemBaffAbilityProto), ((object) obj).GetType());
			}
			int ability = obj.Ability;
			if(ability != default(int)) {
				ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
				ProtoBuf.ProtoWriter.WriteInt32(ability, writer);
			}
			float interval = obj.Interval;
			// Same default test as CurrencyValue: an Interval of 0 or -0.0 is not written.
			if(interval != default(float)) {
				ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Fixed32, writer);
				ProtoBuf.ProtoWriter.WriteSingle(interval, writer);
			}
			// A CreateDateUnixTime of zero cannot be told apart on the wire from an absent field.
			long createDateUnixTime = obj.CreateDateUnixTime;
			if(createDateUnixTime != default(long)) {
				ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.Variant, writer);
				ProtoBuf.ProtoWriter.WriteInt64(createDateUnixTime, writer);
			}
			long playerId = obj.PlayerId;
			if(playerId != default(long)) {
				ProtoBuf.ProtoWriter.WriteFieldHeader(4, ProtoBuf.WireType.Variant, writer);
				ProtoBuf.ProtoWriter.WriteInt64(playerId, writer);
			}
		}
	
		/// <summary>
		/// Reads ItemBaffAbilityProto field by field; each case assigns unconditionally, and a
		/// field sent more than once keeps its last value.
		/// </summary>
		private static CardDefense.ItemBaffAbilityProto Read(CardDefense.ItemBaffAbilityProto obj, ProtoBuf.ProtoReader reader) {
			int field;
			while ((field = reader.ReadFieldHeader()) > 0) switch (field) {
				case 1:
					if(obj == (object) null) {
						CardDefense.ItemBaffAbilityProto createdForAbility = new CardDefense.ItemBaffAbilityProto();
						ProtoBuf.ProtoReader.NoteObject(createdForAbility, reader);
						createdForAbility.BeforeDeserialization();
						obj = createdForAbility;
					}
					int ability = reader.ReadInt32();
					obj.Ability = ability;
					continue;
				case 2:
					if(obj == (object) null) {
						CardDefense.ItemBaffAbilityProto createdForInterval = new CardDefense.ItemBaffAbilityProto();
						ProtoBuf.ProtoReader.NoteObject(createdForInterval, reader);
						createdForInterval.BeforeDeserialization();
						obj = createdForInterval;
					}
					// Interval is read as the 4-byte float that Write emitted under Fixed32.
					float interval = reader.ReadSingle();
					obj.Interval = interval;
					continue;
				case 3:
					if(obj == (object) null) {
						CardDefense.ItemBaffAbilityProto createdForCreateDate = new CardDefense.ItemBaffAbilityProto();
						ProtoBuf.ProtoReader.NoteObject(createdForCreateDate, reader);
						createdForCreateDate.BeforeDeserialization();
						obj = createdForCreateDate;
					}
					long createDateUnixTime = reader.ReadInt64();
					obj.CreateDateUnixTime = createDateUnixTime;
					continue;
				case 4:
					if(obj == (object) null) {
						CardDefense.ItemBaffAbilityProto createdForPlayerId = new CardDefense.ItemBaffAbilityProto();
						ProtoBuf.ProtoReader.NoteObject(createdForPlayerId, reader);
						createdForPlayerId.BeforeDeserialization();
						obj = createdForPlayerId;
					}
					long playerId = reader.ReadInt64();
					obj.PlayerId = playerId;
					continue;
				default:
					if(obj == (object) null) {
						CardDefense.ItemBaffAbilityProto createdForSkip = new CardDefense.ItemBaffAbilityProto();
						ProtoBuf.ProtoReader.NoteObject(createdForSkip, reader);
						createdForSkip.BeforeDeserialization();
						obj = createdForSkip;
					}
					reader.SkipField();
					continue;
			}
			// As with every Read here, a null obj with no fields read still yields a new,
			// registered instance.
			if(obj == (object) null) {
				CardDefense.ItemBaffAbilityProto createdAtEnd = new CardDefense.ItemBaffAbilityProto();
				ProtoBuf.ProtoReader.NoteObject(createdAtEnd, reader);
				createdAtEnd.BeforeDeserialization();
				obj = createdAtEnd;
			}
			return obj;
		}
	}
