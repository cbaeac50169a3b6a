// Stand-in for the game's server: the answer to each path and command the client sends. Records the
// client saves are kept per player and given back by the get commands; commands that hand something
// to the player make records from the ids and counts in the request and the shipped tables. No game
// rules (odds, costs, levels, damage) are computed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using CardDefense;

namespace GameServer
{
	public partial class Server
	{
		class PlayerState
		{
			public PlayerProto Player;
			public readonly Dictionary<Type, List<DataProto>> Records = new Dictionary<Type, List<DataProto>>();
			public readonly HashSet<string> Receipts = new HashSet<string>();

			public List<DataProto> Of(Type type)
			{
				List<DataProto> list;
				if (!Records.TryGetValue(type, out list)) Records[type] = list = new List<DataProto>();
				return list;
			}
		}

		readonly Dictionary<long, PlayerState> players = new Dictionary<long, PlayerState>();
		readonly Dictionary<string, long> sessions = new Dictionary<string, long>();
		long nextId = 1000;

		/// <summary>The record kind that each path's get commands answer with.</summary>
		static readonly Dictionary<string, Type> Kinds = new Dictionary<string, Type>
		{
			{ "formation", typeof(FormationProto) }, { "ownCards", typeof(OwnCardProto) }, { "ownItem", typeof(OwnItemProto) },
			{ "quest", typeof(QuestProto) }, { "road", typeof(RoadProto) }, { "city", typeof(CityProto) }, { "clan", typeof(ClanProto) },
			{ "gatherQuest", typeof(GatherQuestProto) }, { "awardsCalendar", typeof(AwardsCalendarProto) },
			{ "specialSwitch", typeof(SpecialSwitchProto) }, { "vip", typeof(VipProto) }, { "longbattle", typeof(LongBattleCharacterProto) },
			{ "pet", typeof(PetProto) }, { "chat", typeof(ChatProto) }, { "FightFriend", typeof(FightFriendProto) },
			{ "pvp", typeof(PvpProto) }, { "store", typeof(ShopCommodityProto) }, { "Friend", typeof(FriendProto) },
			{ "FriendGatherHeart", typeof(FriendGatherHeartProto) }, { "FriendNotification", typeof(FriendNotificationProto) },
			{ "Mail", typeof(MailProto) }, { "Announcement", typeof(AnnouncementProto) }, { "IAB", typeof(IABPlayerInfoProto) },
		};

		/// <summary>Kinds the client reads as one record holding a list: a get answers an empty one when none is kept.</summary>
		static readonly HashSet<Type> Containers = new HashSet<Type>
		{
			typeof(FormationProto), typeof(FriendProto), typeof(FriendGatherHeartProto), typeof(FriendNotificationProto),
			typeof(MailProto), typeof(AnnouncementProto), typeof(IABPlayerInfoProto), typeof(FarmProto),
		};

		ClientResponseProto Answer(string path, ClientRequestProto request, ref string session)
		{
			var response = new ClientResponseProto { CurrentResult = ClientResponseProto.Result.Success };
			var p = request.GetMissingParameters();
			string cmd = request.Command ?? "";
			if (path == "register") return Register(p, response, ref session);
			if (path == "login" && cmd != "alive") return Login(cmd, p, response, ref session);

			long playerId;
			PlayerState state;
			if (session == null || !sessions.TryGetValue(session, out playerId) || !players.TryGetValue(playerId, out state))
			{
				session = null;
				return Fail(response);
			}
			session = null;
			if (path == "login") return response;

			// What the request carries is kept for the player (save.*, update.*, set.*, create.*, add.*).
			var carried = new List<DataProto>();
			foreach (var record in request.GetMissingDataList())
				carried.Add(Keep(state, record));

			var data = response.GetMissingDataList();
			var answer = response.GetMissingParameters();
			answer["ticks"] = DateTime.Now.Ticks.ToString(CultureInfo.InvariantCulture);
			Type kind;
			Kinds.TryGetValue(path, out kind);
			switch (path + "/" + cmd)
			{
				case "player/save.nickname":
					var holder = Named(p, "playerName");
					if (string.IsNullOrEmpty(Get(p, "playerName")) || (holder != null && holder != state)) return Fail(response);
					state.Player.NickName = state.Player.Name = Get(p, "playerName");
					data.Add(state.Player);
					return response;
				case "player/save.openId":
					state.Player.OpenId = Get(p, "openId");
					state.Player.OpenIdTypeCode = Int(p, "openIdType");
					answer["result"] = "1";
					return response;
				case "player/record.guild":
					var lead = Table("db_maincharacter").FirstOrDefault(r => Int(r, "id") == Int(p, "mainCharacterId"));
					if (lead == null) return Fail(response);
					data.AddRange(Give(state, Int(lead, "cardid"), 1, true));
					state.Player.Guild = Int(p, "mainCharacterId");
					return response;
				case "player/record.passTutorial1":
					state.Player.HasPassTutorial1 = true;
					return response;
				case "ownCards/save.lock":
					var locked = Find<OwnCardProto>(state, Long(p, "ownCardId"));
					if (locked == null) return Fail(response);
					locked.Locked = Get(p, "lock") == "1" || string.Equals(Get(p, "lock"), "true", StringComparison.OrdinalIgnoreCase);
					data.Add(locked);
					return response;
				case "ownCards/save.characterEquip":
					var character = Find<OwnCardProto>(state, Long(p, "ownCardCharacterId"));
					if (character == null) return Fail(response);
					character.Equip1RefId = Long(p, "ownCardEquipId");
					data.Add(character);
					return response;
				case "ownItem/get.all.item.baff.ability":
					data.AddRange(state.Of(typeof(ItemBaffAbilityProto)));
					return response;
				case "ownItem/use.item":
					var used = Find<OwnItemProto>(state, Long(p, "item"));
					if (used == null || used.Count <= 0) return Fail(response);
					used.Count--;
					used.LastUseUnixTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
					data.Add(used);
					return response;
				case "ownItem/show.using.items":
					return response;
				case "formation/save.masterGroup":
					FormationGroup group;
					if (!Enum.TryParse(Get(p, "groupName"), out group)) return Fail(response);
					Formation(state).masterGroup = group;
					data.Add(Formation(state));
					return response;
				case "formation/save.position":
					var formation = Formation(state);
					foreach (var position in carried.OfType<FormationPositionProto>())
						formation.SetPosition(position.Group, position.Order, position.OwnCardId);
					data.Add(formation);
					return response;
				case "quest/battle.start":
					answer["isSuperBoss"] = "false";
					data.AddRange(carried);
					return response;
				case "quest/battle.finished":
				case "pvp/battle.finished":
					data.AddRange(carried);
					return response;
				case "quest/update.quest":
					data.AddRange(state.Of(typeof(QuestProto)));
					return response;
				case "pet/get.farm":
					data.Add(state.Of(typeof(FarmProto)).FirstOrDefault() ?? Keep(state, new FarmProto()));
					return response;
				case "pet/update.harvesting":
					answer["addAP"] = "0";
					data.AddRange(carried);
					return response;
				case "store/refresh.shop":
					foreach (var row in Table("db_shop"))
						data.Add(new ShopCommodityProto { Id = Int(row, "id"), CommodityId = Int(row, "id"), RemainingCount = Int(row, "itemLimit"), Active = true });
					return response;
				case "store/buy.commodity":
					var shop = Table("db_shop").FirstOrDefault(r => Int(r, "id") == Int(p, "shopId"));
					if (shop == null) return Fail(response);
					data.AddRange(Give(state, Int(shop, "itemId"), Math.Max(1, Int(shop, "itemCount")), false));
					return response;
				case "store/sell":
					foreach (var id in (Get(p, "sell.materials") ?? "").Split(',').Where(s => s.Length > 0))
					{
						var sold = Find<OwnCardProto>(state, long.Parse(id, CultureInfo.InvariantCulture));
						if (sold == null) return Fail(response);
						state.Of(typeof(OwnCardProto)).Remove(sold);
					}
					return response;
				case "store/buy.warehouse":
					if (Get(p, "type") == "card") state.Player.ExpandCardWarehouse++;
					else if (Get(p, "type") == "item") state.Player.ExpandItemWarehouse++;
					else return Fail(response);
					return response;
				case "kacha/get.kacha":
					var sub = Table("db_KachaSub").FirstOrDefault(r => Int(r, "group") == Int(p, "kachaId"));
					if (sub == null) return Fail(response);
					for (int i = 0; i < Math.Max(1, Int(p, "count")); i++)
						data.AddRange(Give(state, Int(sub, "card" + (i % 30 + 1)) > 0 ? Int(sub, "card" + (i % 30 + 1)) : Int(sub, "card1"), 1, true));
					return response;
				case "kacha/get.exchange":
					var change = Table("db_change").FirstOrDefault(r => Int(r, "id") == Int(p, "selectedId"));
					if (change == null) return Fail(response);
					data.AddRange(Give(state, Int(change, "card1"), 1, true));
					return response;
				case "kacha/get.largeGem":
					return response;
				case "alchemy/strengthen.play":
					answer["seed"] = (Long(p, "main") % 1000).ToString(CultureInfo.InvariantCulture);
					foreach (var id in (Get(p, "materials") ?? "").Split(',').Where(s => s.Length > 0))
					{
						var material = Find<OwnCardProto>(state, long.Parse(id, CultureInfo.InvariantCulture));
						if (material != null) state.Of(typeof(OwnCardProto)).Remove(material);
					}
					return response;
				case "alchemy/evolution.play":
					var evolution = Table("db_alchemy").FirstOrDefault(r => Int(r, "id") == Int(p, "alchemyId"));
					var main = Find<OwnCardProto>(state, Long(p, "main"));
					if (evolution == null || main == null) return Fail(response);
					main.CardId = Int(evolution, "outcardId");
					data.Add(main);
					return response;
				case "alchemy/making.play":
					var making = Table("db_alchemy").FirstOrDefault(r => Int(r, "id") == Int(p, "alchemyId"));
					if (making == null) return Fail(response);
					data.AddRange(Give(state, Int(making, "outcardId"), 1, true));
					return response;
				case "pvp/get.rivals":
					answer["piace"] = "0";
					return response;
				case "pvp/battle.start":
					return response;
				case "pvp/get.battlerecord":
					data.AddRange(state.Of(typeof(BattleRecordProto)));
					return response;
				case "fight/revive":
				case "fight/reset.all":
				case "longbattle/reset.all":
				case "quest/longbattle.reset":
					if (cmd.EndsWith("reset.all", StringComparison.Ordinal) && path == "longbattle") state.Of(typeof(LongBattleCharacterProto)).Clear();
					return response;
				case "SocialMainPanel/GetPlayerInfo":
					answer["CurrentHeartPointCount"] = "0";
					answer[" CurrentFriendCount"] = Friends(state).Count.ToString(CultureInfo.InvariantCulture);
					answer["MaxFriendCount"] = "50";
					return response;
				case "Friend/GetRandomPlayer":
					var other = players.Values.FirstOrDefault(s => s != state);
					var random = new FriendProto { FriendItemList = new List<FriendProto.FriendListItemData>() };
					if (other != null) random.FriendItemList.Add(new FriendProto.FriendListItemData { FriendData = Social(other.Player) });
					data.Add(random);
					return response;
				case "Friend/DeleteFriend":
					Friends(state).RemoveAll(f => f.FriendData != null && f.FriendData.Id == Long(p, "FriendPlayerId"));
					answer["FriendCount"] = Friends(state).Count.ToString(CultureInfo.InvariantCulture);
					return response;
				case "Friend/LikeFriend":
					var liked = Friends(state).FirstOrDefault(f => f.FriendData != null && f.FriendData.Id == Long(p, "FriendPlayerId"));
					if (liked == null) return Fail(response);
					liked.LikeCount++;
					liked.HaveDoLike = true;
					answer["LikeCount"] = liked.LikeCount.ToString(CultureInfo.InvariantCulture);
					return response;
				case "AddFriendByCode/AddFriendByCode":
				case "FriendNotification/FriendNotificationDecision":
					PlayerState friend;
					if (!players.TryGetValue(Long(p, "FriendPlayerId"), out friend) || friend == state) return Fail(response);
					bool accept = cmd == "AddFriendByCode" || Get(p, "FriendNotificationDecision") == "1" || string.Equals(Get(p, "FriendNotificationDecision"), "true", StringComparison.OrdinalIgnoreCase);
					if (accept && !Friends(state).Any(f => f.FriendData.Id == friend.Player.Id))
						Friends(state).Add(new FriendProto.FriendListItemData { FriendData = Social(friend.Player) });
					answer["FriendCount"] = Friends(state).Count.ToString(CultureInfo.InvariantCulture);
					answer["CheckHaveAddNewFriendGift"] = "false";
					return response;
				case "AddFriendByCode/GetRemainAddFriendGiftCount":
					answer["RemainAddFriendGiftCount"] = "0";
					return response;
				case "AddFriendByCode/ExchangeCode":
					return Fail(response);
				case "FriendGatherHeart/AddHeartPoint":
					answer["ExchangeItemId"] = "0";
					data.Add(Single(state, typeof(FriendGatherHeartProto)));
					return response;
				case "FacebookInviteFriend/GetInvitedFacebookFriendData":
					answer["HaveInvitedAmount"] = "0";
					return response;
				case "Mail/GetUnreadMailCount":
					answer["MailCount"] = Mails(state).Count(m => !m.HaveRead).ToString(CultureInfo.InvariantCulture);
					return response;
				case "Mail/GetMailList":
					data.Add(new MailProto { GetMailListResultData = new MailProto.GetMailListResult { MailItemList = Mails(state) } });
					return response;
				case "Mail/ReadMail":
				case "Mail/AcceptSingleMail":
					var mail = Mails(state).FirstOrDefault(m => m.MailId == Long(p, "MailId"));
					if (mail == null) return Fail(response);
					mail.HaveRead = true;
					if (cmd == "AcceptSingleMail")
					{
						Mails(state).Remove(mail);
						if (mail.ItemId > 0) data.AddRange(Give(state, mail.ItemId, Math.Max(1, mail.ItemCount), false));
					}
					answer["MailCount"] = Mails(state).Count(m => !m.HaveRead).ToString(CultureInfo.InvariantCulture);
					return response;
				case "Mail/AcceptSingleTypeMail":
					var accepted = Mails(state).Where(m => m.MailType == Get(p, "MailType")).ToList();
					var result = new MailProto.AcceptSingleTypeMailResult { AcceptMailIdList = accepted.Select(m => m.MailId).ToList(), IncrementResourceList = new List<DataProto>() };
					foreach (var m in accepted)
					{
						Mails(state).Remove(m);
						if (m.ItemId > 0) result.IncrementResourceList.AddRange(Give(state, m.ItemId, Math.Max(1, m.ItemCount), false));
					}
					result.CurrentMailCount = Mails(state).Count;
					data.Add(new MailProto { AcceptSingleTypeMailResultData = result });
					return response;
				case "IAB/BuyGem":
					var purchase = carried.OfType<IABItemPurchaseProto>().FirstOrDefault();
					var charge = purchase == null ? null : Table("db_billing_charge").FirstOrDefault(r => Get(r, "billingId") == purchase.Sku);
					if (charge == null) return Fail(response);
					if (!state.Receipts.Add(purchase.OrderId ?? purchase.Token ?? purchase.Sku))
					{
						response.Message = new ExceptionWithMessageIdProto { messageId = 6004 };
						return Fail(response);
					}
					var granted = new List<DataProto>();
					for (int i = 1; i <= 3; i++)
						if (Int(charge, "item" + i + "Id") > 0) granted.AddRange(Give(state, Int(charge, "item" + i + "Id"), Int(charge, "item" + i + "Quantity"), false));
					data.Add(new IABItemPurchaseResultProto { Sku = purchase.Sku, IncrementResourceList = granted, CurrentPlayerInfo = state.Player });
					return response;
				case "chat/add.chat":
					data.AddRange(state.Of(typeof(ChatProto)));
					return response;
				case "chat/get.chat":
					data.AddRange(state.Of(typeof(ChatProto)).Where(c => c.Id > Long(p, "chatId")));
					return response;
			}
			if (cmd.StartsWith("get", StringComparison.OrdinalIgnoreCase) || cmd.StartsWith("open", StringComparison.Ordinal) || cmd == "create.all")
			{
				if (kind == null) return Fail(response);
				if (Containers.Contains(kind)) data.Add(Single(state, kind));
				else data.AddRange(state.Of(kind));
				return response;
			}
			// Save, update, set, add, select and the like: the kept records are the answer.
			data.AddRange(carried.Count > 0 || kind == null ? carried : state.Of(kind));
			return response;
		}

		ClientResponseProto Register(Dictionary<string, string> p, ClientResponseProto response, ref string session)
		{
			string name = Get(p, "playerName");
			if (string.IsNullOrEmpty(name)) { response.GetMissingParameters()["error"] = "0"; return Fail(response); }
			if (Named(p, "playerName") != null) { response.GetMissingParameters()["error"] = "1"; return Fail(response); }
			var player = new PlayerProto
			{
				Id = ++nextId, Account = Guid.NewGuid().ToString("N"), Salt = Guid.NewGuid().ToString("N").Substring(0, 8),
				DeviceId = Get(p, "deviceId"), Name = name, NickName = name, OpenId = Get(p, "openId"), OpenIdTypeCode = Int(p, "openIdType"),
				LastLoginUnixTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
			};
			players[player.Id] = new PlayerState { Player = player };
			response.GetMissingDataList().Add(player);
			session = NewSession(player.Id);
			return response;
		}

		ClientResponseProto Login(string cmd, Dictionary<string, string> p, ClientResponseProto response, ref string session)
		{
			PlayerState state = null;
			if (cmd == "quick")
				state = players.Values.FirstOrDefault(s => s.Player.Id == Long(p, "id") && s.Player.Account == Get(p, "account") && s.Player.Salt == Get(p, "salt"));
			else if (cmd == "openId" && !string.IsNullOrEmpty(Get(p, "openId")))
				state = players.Values.FirstOrDefault(s => s.Player.OpenId == Get(p, "openId") && s.Player.OpenIdTypeCode == Int(p, "openIdType"));
			if (state == null)
			{
				session = null;
				return Fail(response);
			}
			state.Player.LastLoginUnixTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			response.GetMissingDataList().Add(state.Player);
			session = NewSession(state.Player.Id);
			return response;
		}

		string NewSession(long playerId)
		{
			string session = Guid.NewGuid().ToString("N");
			sessions[session] = playerId;
			return session;
		}

		static ClientResponseProto Fail(ClientResponseProto response)
		{
			response.CurrentResult = ClientResponseProto.Result.Fail;
			response.GetMissingDataList().Clear();
			return response;
		}

		/// <summary>Stores a record for the player, giving it an id when it has none; an equal id replaces the kept one.</summary>
		DataProto Keep(PlayerState state, DataProto record)
		{
			if (record.Id == 0) record.Id = ++nextId;
			var list = state.Of(record.GetType());
			int index = list.FindIndex(r => r.Id == record.Id);
			if (index >= 0) list[index] = record;
			else list.Add(record);
			return record;
		}

		T Find<T>(PlayerState state, long id) where T : DataProto
		{
			return state.Of(typeof(T)).OfType<T>().FirstOrDefault(r => r.Id == id);
		}

		DataProto Single(PlayerState state, Type kind)
		{
			var kept = state.Of(kind).FirstOrDefault();
			if (kept != null) return kept;
			var record = (DataProto)Activator.CreateInstance(kind);
			foreach (var field in kind.GetFields().Where(f => f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)))
				field.SetValue(record, Activator.CreateInstance(field.FieldType));
			return Keep(state, record);
		}

		FormationProto Formation(PlayerState state)
		{
			return (FormationProto)Single(state, typeof(FormationProto));
		}

		List<FriendProto.FriendListItemData> Friends(PlayerState state)
		{
			return ((FriendProto)Single(state, typeof(FriendProto))).FriendItemList;
		}

		List<MailProto.MailItem> Mails(PlayerState state)
		{
			var mail = (MailProto)Single(state, typeof(MailProto));
			if (mail.GetMailListResultData == null) mail.GetMailListResultData = new MailProto.GetMailListResult();
			if (mail.GetMailListResultData.MailItemList == null) mail.GetMailListResultData.MailItemList = new List<MailProto.MailItem>();
			return mail.GetMailListResultData.MailItemList;
		}

		static SocialFriendDataProto Social(PlayerProto player)
		{
			return new SocialFriendDataProto { Id = player.Id };
		}

		/// <summary>
		/// Gives the player count of a thing: a card (by card id, or an item row that is a card), else
		/// an item whose kept count goes up.
		/// </summary>
		List<DataProto> Give(PlayerState state, int id, int count, bool isCard)
		{
			var given = new List<DataProto>();
			if (!isCard)
			{
				var row = Table("db_item").FirstOrDefault(r => Int(r, "id") == id);
				if (row != null && Int(row, "cardType") != 30 && Int(row, "cardId") > 0) { isCard = true; id = Int(row, "cardId"); }
			}
			if (isCard)
			{
				for (int i = 0; i < count; i++)
					given.Add(Keep(state, new OwnCardProto { CardId = id, Lv = 1, PlayerId = state.Player.Id }));
				return given;
			}
			var item = state.Of(typeof(OwnItemProto)).OfType<OwnItemProto>().FirstOrDefault(r => r.ItemId == id);
			if (item == null) item = (OwnItemProto)Keep(state, new OwnItemProto { ItemId = id, PlayerId = state.Player.Id });
			item.Count += count;
			given.Add(item);
			return given;
		}

		PlayerState Named(Dictionary<string, string> p, string key)
		{
			string name = Get(p, key);
			return players.Values.FirstOrDefault(s => s.Player.NickName == name);
		}

		static string Get(Dictionary<string, string> p, string key)
		{
			string value;
			return p != null && p.TryGetValue(key, out value) ? value : null;
		}

		static int Int(Dictionary<string, string> p, string key)
		{
			int value;
			int.TryParse(Get(p, key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
			return value;
		}

		static long Long(Dictionary<string, string> p, string key)
		{
			long value;
			long.TryParse(Get(p, key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
			return value;
		}

		readonly Dictionary<string, List<Dictionary<string, string>>> tables = new Dictionary<string, List<Dictionary<string, string>>>();

		/// <summary>
		/// The rows of a shipped CSV table, keyed by header as the game names its fields (ITEM1_ID is
		/// item1Id); an absent table has no rows.
		/// </summary>
		List<Dictionary<string, string>> Table(string name)
		{
			List<Dictionary<string, string>> rows;
			if (tables.TryGetValue(name, out rows)) return rows;
			rows = new List<Dictionary<string, string>>();
			string file = Path.Combine(DataRoot, name + ".csv");
			if (File.Exists(file))
			{
				var lines = Csv(File.ReadAllText(file));
				if (lines.Count > 0)
				{
					var headers = lines[0].Select(FieldName).ToArray();
					foreach (var line in lines.Skip(1))
					{
						var row = new Dictionary<string, string>();
						for (int i = 0; i < headers.Length && i < line.Count; i++) row[headers[i]] = line[i];
						rows.Add(row);
					}
				}
			}
			return tables[name] = rows;
		}

		static string FieldName(string header)
		{
			var parts = header.Trim().Split('_');
			return parts[0].ToLowerInvariant() + string.Concat(parts.Skip(1).Where(s => s.Length > 0).Select(s => char.ToUpperInvariant(s[0]) + s.Substring(1).ToLowerInvariant()));
		}

		static List<List<string>> Csv(string text)
		{
			var lines = new List<List<string>>();
			var line = new List<string>();
			var cell = new System.Text.StringBuilder();
			bool quoted = false;
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (quoted)
				{
					if (c == '"' && i + 1 < text.Length && text[i + 1] == '"') { cell.Append('"'); i++; }
					else if (c == '"') quoted = false;
					else cell.Append(c);
				}
				else if (c == '"') quoted = true;
				else if (c == ',') { line.Add(cell.ToString()); cell.Clear(); }
				else if (c == '\n' || c == '\r')
				{
					if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
					line.Add(cell.ToString()); cell.Clear();
					if (line.Count > 1 || line[0].Length > 0) lines.Add(line);
					line = new List<string>();
				}
				else cell.Append(c);
			}
			line.Add(cell.ToString());
			if (line.Count > 1 || line[0].Length > 0) lines.Add(line);
			return lines;
		}
	}
}
