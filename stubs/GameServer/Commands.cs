// Stand-in for the game's server: the answer to each path and command the client sends. Records the
// client saves are kept per player and given back by the get commands. What the client reads of a
// command is computed from the request, what is kept for the player and the shipped tables: a cost a
// table names is taken, a reward it names is given, and what the player can't pay or doesn't own is
// refused with Fail. No rule the client never sees is computed.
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
			public int Piace;
			public PlayerState Rival;
			public readonly Dictionary<Type, List<DataProto>> Records = new Dictionary<Type, List<DataProto>>();
			public readonly HashSet<string> Receipts = new HashSet<string>();
			public int FriendGifts;
			public DateTime HeartDay;
			public DateTime VipDay;
			public readonly HashSet<string> TakenQuests = new HashSet<string>();
			public int TeamId;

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
			{ "Mail", typeof(MailProto) }, { "IAB", typeof(IABPlayerInfoProto) },
		};

		/// <summary>Kinds the client reads as one record holding a list: a get answers an empty one when none is kept.</summary>
		static readonly HashSet<Type> Containers = new HashSet<Type>
		{
			typeof(FormationProto), typeof(FriendProto), typeof(FriendGatherHeartProto), typeof(FriendNotificationProto),
			typeof(MailProto), typeof(IABPlayerInfoProto), typeof(FarmProto),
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
			// login/alive: a success alone, an empty body on the wire.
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
					// An open id another player holds is not bound twice: login/openId must find one player.
					bool taken = players.Values.Any(s => s != state && s.Player.OpenId == Get(p, "openId") && s.Player.OpenIdTypeCode == Int(p, "openIdType"));
					answer["result"] = taken ? "0" : "1";
					if (taken) return response;
					state.Player.OpenId = Get(p, "openId");
					state.Player.OpenIdTypeCode = Int(p, "openIdType");
					return response;
				case "player/record.guild":
					var lead = Row("db_maincharacter", Int(p, "mainCharacterId"));
					if (lead == null) return Fail(response);
					// The lead card first, kept at (World, 1) as the client's NewGame places it, then the row's add1..add20.
					data.AddRange(Give(state, Int(lead, "cardid"), 1, true));
					Formation(state).SetPosition(FormationGroup.World, 1, data[0].Id);
					for (int i = 1; i <= 20; i++)
						if (Int(lead, "add" + i) > 0) data.AddRange(Give(state, Int(lead, "add" + i), 1, true));
					state.Player.Guild = Int(lead, "color");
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
					// The weapon is 0 (taken off, as PanelCardInfo.SaveEquip sends it) or a card the player holds.
					if (character == null || (Long(p, "ownCardEquipId") != 0 && Find<OwnCardProto>(state, Long(p, "ownCardEquipId")) == null)) return Fail(response);
					character.Equip1RefId = Long(p, "ownCardEquipId");
					data.Add(character);
					return response;
				case "ownItem/get.all.item.baff.ability":
					data.AddRange(state.Of(typeof(ItemBaffAbilityProto)));
					return response;
				case "ownItem/use.item":
					var used = Find<OwnItemProto>(state, Long(p, "item"));
					if (used == null || used.Count <= 0) return Fail(response);
					// An AP potion (sub type 1001) gives its value in AP, below real_max_ap_limit only.
					var potion = Table("db_item").FirstOrDefault(r => Int(r, "id") == used.ItemId && Int(r, "subType") == 1001);
					if (potion != null && Held(state, 30300010) >= Variable("real_max_ap_limit")) return Fail(response);
					if (potion != null) Give(state, 30300010, (int)Float(potion, "value"), false);
					used.Count--;
					used.LastUseUnixTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
					// A buff item (sub type 20xx) starts its timed boost, the first record of the answer.
					var boost = Table("db_item").FirstOrDefault(r => Int(r, "id") == used.ItemId && Int(r, "subType") / 100 == 20);
					float hours;
					if (boost != null && float.TryParse(Get(boost, "timeValue"), NumberStyles.Float, CultureInfo.InvariantCulture, out hours))
						data.Add(Keep(state, new ItemBaffAbilityProto { Ability = Int(boost, "subType"), Interval = hours, CreateDateUnixTime = used.LastUseUnixTime, PlayerId = state.Player.Id }));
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
					// The fight of the quest's current step drops from the answered ticks, as the client seeds
					// DropTreasure with them; the drops are kept until battle.finished.
					var started = carried.OfType<QuestProto>().FirstOrDefault();
					var startedRow = started == null ? null : Row("db_quest", started.questId);
					if (startedRow == null) return Fail(response);
					long ticks = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
					answer["ticks"] = ticks.ToString(CultureInfo.InvariantCulture);
					var rnd = new FastRandom(ticks);
					state.Of(typeof(QuestTreasureProto)).Clear();
					state.TeamId = Int(p, "teamId");
					data.AddRange(Drops(state, rnd, Int(Row("db_fight", Int(startedRow, "battle" + (started.Current + 1))), "dropId"), 1));
					bool superBoss = rnd.Next(1, 101) <= Int(startedRow, "superbossPercent");
					answer["isSuperBoss"] = superBoss.ToString();
					if (superBoss) data.AddRange(Drops(state, rnd, Int(startedRow, "superboss"), 2));
					return response;
				case "quest/longbattle.reset":
					answer["ticks"] = new DateTimeOffset(DateTime.UtcNow.Date.AddDays(1), TimeSpan.Zero).ToUnixTimeMilliseconds().ToString(CultureInfo.InvariantCulture);
					state.Of(typeof(LongBattleCharacterProto)).Clear();
					foreach (var longQuest in state.Of(typeof(QuestProto)).OfType<QuestProto>().Where(q => Table("db_quest").Any(r => Int(r, "id") == q.questId && Int(r, "type") == 9)))
					{
						longQuest.Current = 0;
						longQuest.fighted = false;
						data.Add(longQuest);
					}
					return response;
				case "quest/battle.finished":
					// A win gives the kept drops and the quest's gold, and advances the quest as the client's SettingFinishValue does.
					var finished = carried.OfType<QuestProto>().FirstOrDefault();
					var finishedRow = finished == null ? null : Row("db_quest", finished.questId);
					var treasures = state.Of(typeof(QuestTreasureProto)).OfType<QuestTreasureProto>().Select(t => t.itemData).ToList();
					state.Of(typeof(QuestTreasureProto)).Clear();
					// The team battle.start named fought; a finish with no start (a no-battle quest) has no team.
					int teamId = state.TeamId;
					state.TeamId = 0;
					if (finishedRow == null) return Fail(response);
					if (Get(p, "victory") != bool.TrueString) return response;
					treasures.Add(new OwnItemProto { ItemId = 30300004, Count = Int(finishedRow, "gold") });
					foreach (var reward in treasures.Where(r => r.ItemId > 0 && r.Count > 0))
						data.AddRange(Give(state, reward.ItemId, reward.Count, false));
					// The exp, scaled by a running Battle_Experience buff (2001) as PanelVictory and PanelRankExp scale it,
					// goes to the player and to each card of the team that fought (UIVictoryExpInfo).
					int exp = Int(finishedRow, "exp");
					if (state.Of(typeof(ItemBaffAbilityProto)).OfType<ItemBaffAbilityProto>().Any(b => b.Ability == 2001 && DateTimeOffset.FromUnixTimeSeconds(b.CreateDateUnixTime).AddHours(b.Interval) > DateTimeOffset.UtcNow))
						exp = Convert.ToInt32(Convert.ToSingle(exp) * Float(Row("db_item_buff", 2001), "value"));
					state.Player.Exp += exp;
					for (var rank = Row("db_rankexp", state.Player.Rank); rank != null && state.Player.Exp >= Int(rank, "maxExp"); rank = Row("db_rankexp", ++state.Player.Rank))
						state.Player.Exp -= Int(rank, "maxExp");
					foreach (var fighter in Team(state, (FormationGroup)teamId).Where(c => c != null))
						Raise(fighter, exp);
					int questType = Int(finishedRow, "type"), trigger = Int(p, "TriggerType");
					// The finish reward is given once, as the step reaches flag_count: answered as the item given, which the
					// client adds as it adds the drops, and as the treasure of type 3 that PanelQuest shows as the quest clears.
					if ((trigger == 1 || trigger == 3 || trigger == 4) && (questType % 10 == 1 || questType == 4 || questType == 8 || questType == 9) && ++finished.Current == Int(finishedRow, "flagCount") && Int(finishedRow, "finishReward") > 0)
					{
						data.AddRange(Give(state, Int(finishedRow, "finishReward"), Int(finishedRow, "rewardCount"), false));
						data.Add(new QuestTreasureProto { treasureType = 3, itemData = new OwnItemProto { ItemId = Int(finishedRow, "finishReward"), Count = Int(finishedRow, "rewardCount"), PlayerId = state.Player.Id } });
					}
					return response;
				case "pvp/battle.finished":
					// A win over a better-ranked rival swaps the two ranks.
					var fought = state.Of(typeof(BattleRecordProto)).OfType<BattleRecordProto>().LastOrDefault();
					if (fought == null || state.Rival == null) return Fail(response);
					fought.IsWin = Get(p, "victory") == bool.TrueString;
					if (fought.IsWin && Piace(state.Rival) < Piace(state))
					{
						fought.rankUp = state.Piace - state.Rival.Piace;
						state.Piace = state.Rival.Piace;
						state.Rival.Piace += fought.rankUp;
					}
					state.Rival = null;
					return response;
				case "quest/update.quest":
					data.AddRange(state.Of(typeof(QuestProto)).OfType<QuestProto>().Where(q => Int(Row("db_quest", q.questId), "mapLocation") == Int(p, "villageId")));
					return response;
				case "quest/get.all":
				case "city/get.all":
				case "clan/get.all":
				case "quest/create.all":
				case "city/create.all":
				case "clan/create.all":
					// The request carries no records: a player with none gets them made from the tables as the client's Create() seeds them.
					// get.all too, as no client code calls Create() and QuestManager.TriggerQuest needs the quest's record.
					if (state.Of(kind).Count == 0)
						foreach (var row in Table(path == "quest" ? "db_quest" : path == "city" ? "db_village" : "Db_Clan"))
							if (path == "quest") Keep(state, new QuestProto { questId = Int(row, "id"), ShowType = Int(row, "showType") });
							else if (path == "clan") Keep(state, new ClanProto { clanId = Int(row, "id"), name = Get(row, "clanName"), isOpen = Get(row, "clanName").Contains("School") });
							else if (Get(row, "cityCode") != "0") Keep(state, new CityProto { cityId = Int(row, "id"), name = Get(row, "cityCode"), isOpen = new[] { 1001, 1101, 1201, 2101, 3101, 3201, 4101, 5101 }.Contains(Int(row, "id")) });
					data.AddRange(state.Of(kind));
					return response;
				case "quest/open.all":
				case "city/open.all":
				case "clan/open.all":
					// A closed quest (ShowType 0) opens as 1; a cleared one (2) stays cleared.
					foreach (var closed in state.Of(kind).OfType<QuestProto>().Where(q => q.ShowType == 0)) closed.ShowType = 1;
					foreach (var city in state.Of(kind).OfType<CityProto>()) city.isOpen = true;
					foreach (var clan in state.Of(kind).OfType<ClanProto>()) clan.isOpen = true;
					data.AddRange(state.Of(kind));
					return response;
				case "specialSwitch/get.all":
					// A new player's switches are db_specialswitch's rows as the table sets them.
					if (state.Of(kind).Count == 0)
						foreach (var row in Table("db_specialswitch"))
							Keep(state, new SpecialSwitchProto { name = Get(row, "name"), isOpen = Int(row, "isOpen") != 0 });
					data.AddRange(state.Of(kind));
					return response;
				case "road/update.value":
					var walked = carried.OfType<RoadProto>().FirstOrDefault();
					var road = walked == null ? null : Row("db_road", walked.roadId);
					int point = walked == null ? 0 : walked.CurrentDoc + 1;
					if (Get(p, "cmd1") == "GoTreasure" && road != null && Int(road, "point" + point + "Type") == 2)
					{
						// The road is kept at the treasure's point, so the treasure is not there to take again.
						data.AddRange(Give(state, Int(road, "point" + point + "Content"), 1, false));
						walked.CurrentDoc = point;
					}
					data.AddRange(carried);
					return response;
				case "pet/get.all":
				case "pet/create.all":
					// The farm's plots are 1-8, 11-18 and 21-28 (the train screen's Dump objects); ItemId 0 is an empty plot.
					if (state.Of(typeof(PetProto)).Count == 0)
						for (int plot = 1; plot < 30; plot++)
							if (plot % 10 != 0 && plot % 10 != 9) Keep(state, new PetProto { petId = plot });
					data.AddRange(state.Of(typeof(PetProto)));
					return response;
				case "pet/create.pet":
					// Times in epoch seconds, as Pet.SetPetInfo reads a loaded plot: ripe after the seed's
					// grow_time minutes, less the background's and container's fractions of it. One seed is taken
					// per plot, as the screen takes it (PanelTrain.cs:762); short of seeds, the plots stay empty.
					long planted = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
					var seeds = carried.OfType<PetProto>().GroupBy(s => s.ItemId).ToList();
					if (seeds.Any(s => Row("db_train", s.Key) == null || Held(state, s.Key) < s.Count()))
					{
						foreach (var empty in carried.OfType<PetProto>()) Keep(state, new PetProto { Id = empty.Id, petId = empty.petId });
						return Fail(response);
					}
					seeds.ForEach(s => Take(state, s.Key, s.Count()));
					foreach (var sown in carried.OfType<PetProto>())
					{
						var grown = Row("db_train", sown.ItemId);
						sown.createTimeTicks = planted;
						sown.CdMatureTime = planted + 10 * 60;
						sown.CdFoodTime = planted + Variable("happiness_time") * 60;
						sown.bigTimeTicks = planted + (long)(Float(grown, "growTime") * (1 - Float(Row("db_train", sown.backgroundItem), "growTime") - Float(Row("db_train", sown.containerItem), "growTime")) * 60);
					}
					data.AddRange(carried);
					return response;
				case "pet/update.feedFood":
					// The request names only the plot and the food: the plot's kept pet answers. One food is taken
					// per entry, as the screen takes it (PanelTrain.cs:837); short of food, none is fed.
					state.Of(typeof(PetProto)).RemoveAll(carried.Contains);
					if (carried.OfType<PetProto>().GroupBy(f => f.ItemId).Any(f => Held(state, f.Key) < f.Count())) return Fail(response);
					foreach (var fed in carried.OfType<PetProto>())
					{
						var pet = state.Of(typeof(PetProto)).OfType<PetProto>().FirstOrDefault(k => k.petId == fed.petId);
						if (pet == null) continue;
						Take(state, fed.ItemId, 1);
						// As Pet.SetTouch: the food's full_happiness up to the pet's more_happiness, then
						// its more_happiness up to that plus the background's and container's.
						var food = Row("db_train", fed.ItemId);
						float most = Float(Row("db_train", pet.ItemId), "moreHappiness");
						if (pet.happinessCurrent < most + Float(Row("db_train", pet.backgroundItem), "moreHappiness") + Float(Row("db_train", pet.containerItem), "moreHappiness"))
							pet.happinessCurrent += Float(food, pet.happinessCurrent <= most ? "fullHappiness" : "moreHappiness");
						data.Add(pet);
					}
					return response;
				case "pet/update.buyPetItem":
					var seed = Table("db_shop").FirstOrDefault(r => Int(r, "itemId") == Int(p, "seedItemId"));
					if (seed == null || !Take(state, Int(seed, "cashType"), Price(seed))) return Fail(response);
					data.AddRange(Give(state, Int(seed, "itemId"), Math.Max(1, Int(seed, "itemCount")), false));
					return response;
				case "pet/set.background":
				case "pet/set.containerId":
				case "pet/get.farm":
					// A new farm is at level 1, db_trainexp's first row, which PanelTrain.InitSceneLvExp looks up.
					var farm = (FarmProto)Single(state, typeof(FarmProto));
					farm.SceneLevel = Math.Max(1, farm.SceneLevel);
					if (cmd == "set.background") farm.currentBackground = Int(p, "backgroundId");
					else if (cmd == "set.containerId") farm.currentContainer = Int(p, "containerId");
					data.Add(farm);
					return response;
				case "pet/update.harvesting":
					// The plots are emptied; addAP is the AP the player holds after (the client takes it as its total).
					foreach (var harvested in carried.OfType<PetProto>())
						data.Add(Keep(state, new PetProto { Id = harvested.Id, petId = harvested.petId }));
					answer["addAP"] = Held(state, 30300010).ToString(CultureInfo.InvariantCulture);
					return response;
				case "store/refresh.shop":
					foreach (var row in Table("db_shop"))
						data.Add(new ShopCommodityProto { Id = Int(row, "id"), CommodityId = Int(row, "id"), RemainingCount = Int(row, "itemLimit"), Active = true });
					return response;
				case "store/buy.commodity":
					var shop = Row("db_shop", Int(p, "shopId"));
					if (shop == null || !Take(state, Int(shop, "cashType"), Price(shop))) return Fail(response);
					data.AddRange(Give(state, Int(shop, "itemId"), Math.Max(1, Int(shop, "itemCount")), false));
					return response;
				case "store/sell":
					int price = 0;
					foreach (var id in (Get(p, "sell.materials") ?? "").Split(',').Where(s => s.Length > 0))
					{
						var sold = Find<OwnCardProto>(state, long.Parse(id, CultureInfo.InvariantCulture));
						if (sold == null) return Fail(response);
						state.Of(typeof(OwnCardProto)).Remove(sold);
						price += Int(Table("db_item").FirstOrDefault(r => Int(r, "cardId") == sold.CardId), "sellPrice");
					}
					data.AddRange(Give(state, 30300004, price, false));
					return response;
				case "store/buy.warehouse":
					// Kept in slots, each_expand_*_warehouse a purchase, as the client adds them to default_*_warehouse;
					// one that would pass max_*_warehouse is refused, as PurchaseWarehouseHandler's forecast is.
					string space = Get(p, "type");
					int slots = Variable("each_expand_" + space + "_warehouse");
					if ((space != "card" && space != "item") || Variable("default_" + space + "_warehouse") + (space == "card" ? state.Player.ExpandCardWarehouse : state.Player.ExpandItemWarehouse) + slots > Variable("max_" + space + "_warehouse") || !Take(state, 30300001, Variable("each_expand_" + space + "_warehouse_soulgem"))) return Fail(response);
					if (space == "card") state.Player.ExpandCardWarehouse += slots;
					else state.Player.ExpandItemWarehouse += slots;
					return response;
				case "kacha/get.kacha":
					// Each draw picks a db_KachaSub row of the link's group by the odds of its star, then one of its cards.
					var kacha = Row("db_Kacha", Int(p, "kachaId"));
					var pool = Table("db_KachaSub").Where(r => kacha != null && Int(r, "group") == Int(kacha, "linkNumber") && Int(kacha, "star" + Int(r, "star")) > 0).ToList();
					int draws = Math.Max(1, Int(p, "count"));
					if (pool.Count == 0 || !Take(state, Int(kacha, "itemId"), Int(kacha, "cost") * draws)) return Fail(response);
					for (int i = 0; i < draws; i++)
					{
						int roll = Random.Shared.Next(pool.Sum(r => Int(kacha, "star" + Int(r, "star"))));
						var drawn = pool.First(r => (roll -= Int(kacha, "star" + Int(r, "star"))) < 0);
						var cards = Enumerable.Range(1, 50).Select(c => Int(drawn, "card" + c)).Where(c => c > 0).ToList();
						data.AddRange(Give(state, cards[Random.Shared.Next(cards.Count)], 1, true));
					}
					return response;
				case "kacha/get.exchange":
					var change = Row("db_change", Int(p, "selectedId"));
					if (change == null || !Take(state, Int(change, "itemId"), Int(change, "cost"))) return Fail(response);
					data.AddRange(Give(state, Int(change, "card1"), 1, true));
					return response;
				case "kacha/get.largeGem":
					// The client sets its soul gem (30300001) count to the first record's total.
					var gems = state.Of(typeof(OwnItemProto)).OfType<OwnItemProto>().FirstOrDefault(r => r.ItemId == 30300001);
					data.Add(gems ?? new OwnItemProto { ItemId = 30300001, PlayerId = state.Player.Id });
					return response;
				case "alchemy/strengthen.play":
					var strengthened = Find<OwnCardProto>(state, Long(p, "main"));
					var materials = (Get(p, "materials") ?? "").Split(',').Where(s => s.Length > 0).Select(id => Find<OwnCardProto>(state, long.Parse(id, CultureInfo.InvariantCulture))).ToList();
					// The gold the Strengthen screen charges: the main card's level times the materials times alchemy_material_per_cost (Strengthen.cs:1119).
					if (strengthened == null || materials.Count == 0 || materials.Contains(null) || materials.Contains(strengthened) || !Take(state, 30300004, strengthened.Lv * materials.Count * Variable("alchemy_material_per_cost"))) return Fail(response);
					answer["seed"] = Random.Shared.Next().ToString(CultureInfo.InvariantCulture);
					// The Strengthen screen commits the result only when "commit" is present.
					answer["commit"] = "1";
					// The materials' db_recycleexp exp raises the main card.
					Raise(strengthened, materials.Sum(m => Exp("db_recycleexp", m.Lv, m.CardId)));
					state.Of(typeof(OwnCardProto)).RemoveAll(materials.Contains);
					return response;
				case "alchemy/evolution.play":
					var evolution = Row("db_alchemy", Int(p, "alchemyId"));
					var main = Find<OwnCardProto>(state, Long(p, "main"));
					if (evolution == null || main == null || main.CardId != Int(evolution, "maincardId") || !Pay(state, evolution, main.Id)) return Fail(response);
					state.Of(typeof(OwnCardProto)).Remove(main);
					data.AddRange(Give(state, Int(evolution, "outcardId"), 1, true));
					return response;
				case "alchemy/making.play":
					var making = Row("db_alchemy", Int(p, "alchemyId"));
					if (making == null || !Pay(state, making, 0)) return Fail(response);
					data.AddRange(Give(state, Int(making, "outcardId"), 1, true));
					return response;
				case "FightFriend/GetFightFriend":
					foreach (var helper in players.Values.Where(s => s != state).OrderByDescending(s => s.Player.Id))
					{
						var lineup = helper.Of(typeof(FormationProto)).OfType<FormationProto>().FirstOrDefault();
						var leader = (lineup == null ? null : Find<OwnCardProto>(helper, lineup.GetPosition(lineup.masterGroup, 1))) ?? helper.Of(typeof(OwnCardProto)).OfType<OwnCardProto>().FirstOrDefault();
						if (leader == null) continue;
						data.Add(new FightFriendProto { FriendId = helper.Player.Id, FriendName = helper.Player.NickName, FriendRank = helper.Player.Rank, FriendLastLoginTime = helper.Player.LastLoginUnixTime, FriendCard = leader, IsFriend = Friends(state).Any(f => f.FriendData != null && f.FriendData.FriendPlayerId == helper.Player.Id) });
						if (data.Count == 5) break;
					}
					return response;
				case "pvp/get.rivals":
					answer["piace"] = Piace(state).ToString(CultureInfo.InvariantCulture);
					// Only players with a team: PanelPVP makes a rival's first card its leader.
					foreach (var rival in players.Values.Where(s => s != state && Team(s).Any(c => c != null)).OrderByDescending(s => s.Player.Id).Take(3))
					{
						var cards = Team(rival);
						data.Add(new PvpProto { rivalPlayer = rival.Player, piace = Piace(rival), card1 = cards[0], card2 = cards[1], card3 = cards[2], card4 = cards[3] });
					}
					return response;
				case "pvp/battle.start":
					// The record's leader is the rival's first team card, the one the client makes its leader.
					PlayerState opponent;
					var rivalLead = players.TryGetValue(Long(p, "rivalId"), out opponent) ? Team(opponent).FirstOrDefault(c => c != null) : null;
					if (rivalLead == null) return Fail(response);
					state.Rival = opponent;
					Keep(state, new BattleRecordProto { Name = opponent.Player.NickName, rank = opponent.Player.Rank, leaderId = rivalLead.CardId, battleTimeTick = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() });
					return response;
				case "pvp/get.battlerecord":
					data.AddRange(state.Of(typeof(BattleRecordProto)));
					return response;
				case "fight/revive":
					// u=i pays one revive item (30300014), u=g the cost_revive soul gems; the client sets its count of item "i" to "r".
					int paid = Get(p, "u") == "i" ? 30300014 : 30300001;
					if ((Get(p, "u") != "i" && Get(p, "u") != "g") || !Take(state, paid, paid == 30300014 ? 1 : Variable("cost_revive"))) return Fail(response);
					answer["i"] = paid.ToString(CultureInfo.InvariantCulture);
					answer["r"] = Held(state, paid).ToString(CultureInfo.InvariantCulture);
					return response;
				case "FightFriend/SelectFightFriend":
					if (!players.ContainsKey(Long(p, "FriendPlayerId"))) return Fail(response);
					return response;
				case "fight/reset.all":
				case "longbattle/reset.all":
					if (cmd.EndsWith("reset.all", StringComparison.Ordinal) && path == "longbattle") state.Of(typeof(LongBattleCharacterProto)).Clear();
					return response;
				case "vip/get.all":
					data.Add(Vip(state));
					return response;
				case "vip/add.viplv":
				case "vip/add.goldtimes":
				case "vip/add.tokentimes":
				case "vip/add.runetimes":
				case "vip/add.aptimes":
					// One more bought chance for its db_variable gem price, while the times bought are below the limit
					// the level's db_vip row names as VipCollection.GetGoldTimes and the like read it (gem_ap_limit for
					// AP, gem_gold_limit for the rest), and the amount db_variable names for it (AP: the rank's max_ap).
					// A VIP level click pays its runes as exp, which levels up as VipModel.AddRune counts it.
					var vip = Vip(state);
					Func<int, Dictionary<string, string>> level = lv => Table("db_vip").FirstOrDefault(r => Int(r, "vip") == lv);
					string bought = cmd == "add.goldtimes" ? "gold" : cmd == "add.tokentimes" ? "token" : cmd == "add.runetimes" ? "rune" : cmd == "add.aptimes" ? "en" : null;
					int times = bought == "en" ? vip.buyApTimes : bought == "gold" ? vip.buyGoldTimes : bought == "token" ? vip.buyTokenTimes : vip.buyRuneTimes;
					if (cmd == "add.viplv" ? level(vip.vipLevel + 1) == null : times >= Int(level(vip.vipLevel), bought == "en" ? "gemApLimit" : "gemGoldLimit")) return Fail(response);
					if (bought == null ? !Take(state, 30300002, Variable("vipexp_rune_need")) : !Take(state, 30300001, Variable("buy_" + bought + "_gem"))) return Fail(response);
					if (cmd == "add.viplv") vip.vipExp += Variable("vipexp_rune_need");
					else if (bought == "en") vip.buyApTimes++;
					else if (bought == "gold") vip.buyGoldTimes++;
					else if (bought == "token") vip.buyTokenTimes++;
					else vip.buyRuneTimes++;
					for (var next = level(vip.vipLevel + 1); next != null && vip.vipExp >= Int(next, "runeExp"); next = level(++vip.vipLevel + 1))
						vip.vipExp -= Int(next, "runeExp");
					data.Add(vip);
					if (bought == "en") data.AddRange(Give(state, 30300010, Int(Row("db_rankexp", state.Player.Rank), "maxAp"), false));
					else if (bought != null) data.AddRange(Give(state, bought == "gold" ? 30300004 : bought == "token" ? 30300003 : 30300002, Variable("buy_" + bought + "_amount"), false));
					return response;
				case "awardsCalendar/get.all":
					data.Add(Calendar(state));
					return response;
				case "awardsCalendar/update.getMonth":
					answer["month"] = DateTime.Now.Month.ToString(CultureInfo.InvariantCulture);
					data.Add(Calendar(state));
					return response;
				case "awardsCalendar/update.getReward":
					// type 0: today's gift of this month's db_loggift row; 1-3: the streak gifts.
					var calendar = Calendar(state);
					var gift = Table("db_loggift").FirstOrDefault(r => Int(r, "month") == DateTime.Now.Month);
					int type = Int(p, "type");
					if (gift == null || type < 0 || type > 3) return Fail(response);
					if (type == 0)
					{
						if (calendar.lastDay == DateTime.Now.Day || calendar.rewardStep >= Int(gift, "totalDay")) return Fail(response);
						// A claim the day after the last one lengthens the streak; a later one starts it again.
						calendar.consecutiveDays = calendar.lastDay == DateTime.Now.AddDays(-1).Day ? calendar.consecutiveDays + 1 : 1;
						calendar.rewardStep++;
						calendar.lastDay = DateTime.Now.Day;
						if (Int(gift, "itemId" + calendar.rewardStep) > 0)
							data.AddRange(Give(state, Int(gift, "itemId" + calendar.rewardStep), Int(gift, "itemQuantity" + calendar.rewardStep), false));
					}
					else
					{
						var got = typeof(AwardsCalendarProto).GetField("isGotGift" + (type - 1));
						if ((bool)got.GetValue(calendar) || Int(gift, "consecutiveItemId" + type) <= 0 || calendar.consecutiveDays < Int(gift, "consecutiveItemDay" + type)) return Fail(response);
						got.SetValue(calendar, true);
						data.AddRange(Give(state, Int(gift, "consecutiveItemId" + type), Int(gift, "consecutiveItemQuantity" + type), false));
					}
					data.Add(calendar);
					return response;
				case "gatherQuest/update.getReward":
					// Paid when the kept flagCount reaches the row's flag_count, once in each reset period (resetTimeTick).
					var quest = carried.OfType<GatherQuestProto>().FirstOrDefault();
					var questRow = quest == null ? null : Row("db_gatherQuest", quest.gatherQuestId);
					if (questRow == null || quest.flagCount < Int(questRow, "flagCount") || !state.TakenQuests.Add(quest.gatherQuestId + "/" + quest.resetTimeTick)) return Fail(response);
					data.Add(quest);
					if (Int(questRow, "finishReward") > 0 && Int(questRow, "rewardCount") > 0)
						data.AddRange(Give(state, Int(questRow, "finishReward"), Int(questRow, "rewardCount"), false));
					return response;
				case "SocialMainPanel/GetPlayerInfo":
					// One heart to give to each friend not yet given one.
					answer["CurrentHeartPointCount"] = Hearts(state).Count(h => !h.HaveAddHeartPoint).ToString(CultureInfo.InvariantCulture);
					answer["CurrentFriendCount"] = Friends(state).Count.ToString(CultureInfo.InvariantCulture);
					answer["MaxFriendCount"] = Variable("friend_max").ToString(CultureInfo.InvariantCulture);
					return response;
				case "Friend/GetRandomPlayer":
					var other = players.Values.FirstOrDefault(s => s != state && Befriended(state, s.Player.Id) == null);
					var random = new FriendProto { FriendItemList = new List<FriendProto.FriendListItemData>() };
					if (other != null) random.FriendItemList.Add(new FriendProto.FriendListItemData { FriendData = Social(other.Player) });
					data.Add(random);
					return response;
				case "Friend/DeleteFriend":
					PlayerState parted;
					if (players.TryGetValue(Long(p, "FriendPlayerId"), out parted))
						Friends(parted).RemoveAll(f => f.FriendData.FriendPlayerId == state.Player.Id);
					Friends(state).RemoveAll(f => f.FriendData.FriendPlayerId == Long(p, "FriendPlayerId"));
					answer["FriendCount"] = Friends(state).Count.ToString(CultureInfo.InvariantCulture);
					return response;
				case "Friend/LikeFriend":
					// A friend is liked once, as FriendListItem.OnLikeButtonClick refuses a second like.
					var liked = Befriended(state, Long(p, "FriendPlayerId"));
					if (liked == null || liked.HaveDoLike) return Fail(response);
					liked.LikeCount++;
					liked.HaveDoLike = true;
					answer["LikeCount"] = liked.LikeCount.ToString(CultureInfo.InvariantCulture);
					return response;
				case "AddFriendByCode/AddFriendByCode":
					// A request: it waits in the other player's notifications until decided there.
					PlayerState asked;
					if (!players.TryGetValue(Long(p, "FriendPlayerId"), out asked) || asked == state || Befriended(state, asked.Player.Id) != null) return Fail(response);
					var requests = ((FriendNotificationProto)Single(asked, typeof(FriendNotificationProto))).FriendItemList;
					// While the asker has new-friend gifts left (add_friend_gift_count), the ask carries one, mailed to whoever confirms it.
					if (!requests.Any(r => r.FriendData.FriendPlayerId == state.Player.Id))
					{
						bool withGift = state.FriendGifts < Variable("add_friend_gift_count");
						if (withGift) state.FriendGifts++;
						requests.Add(new FriendNotificationProto.FriendListItemData { FriendData = Social(state.Player), HaveNewFriendGift = withGift });
					}
					answer["RemainAddFriendGiftCount"] = (Variable("add_friend_gift_count") - state.FriendGifts).ToString(CultureInfo.InvariantCulture);
					return response;
				case "FriendNotification/FriendNotificationDecision":
					PlayerState asker;
					var pending = ((FriendNotificationProto)Single(state, typeof(FriendNotificationProto))).FriendItemList;
					var ask = pending.FirstOrDefault(r => r.FriendData.FriendPlayerId == Long(p, "FriendPlayerId"));
					if (pending.RemoveAll(r => r.FriendData.FriendPlayerId == Long(p, "FriendPlayerId")) == 0 || !players.TryGetValue(Long(p, "FriendPlayerId"), out asker)) return Fail(response);
					if (Get(p, "FriendNotificationDecision") == "1" && Befriended(state, asker.Player.Id) == null)
					{
						Friends(state).Add(new FriendProto.FriendListItemData { FriendData = Social(asker.Player) });
						Friends(asker).Add(new FriendProto.FriendListItemData { FriendData = Social(state.Player) });
						if (ask.HaveNewFriendGift) Mail(state, Variable("add_friend_gift_item_id"), Variable("add_friend_gift_quantity"), asker.Player.NickName);
					}
					answer["FriendCount"] = Friends(state).Count.ToString(CultureInfo.InvariantCulture);
					return response;
				case "AddFriendByCode/GetRemainAddFriendGiftCount":
					answer["RemainAddFriendGiftCount"] = (Variable("add_friend_gift_count") - state.FriendGifts).ToString(CultureInfo.InvariantCulture);
					return response;
				case "AddFriendByCode/ExchangeCode":
					return Fail(response);
				case "FriendGatherHeart/GetFriend":
					data.Add(new FriendGatherHeartProto { FriendItemList = Hearts(state) });
					return response;
				case "FriendGatherHeart/AddHeartPoint":
					var heart = Hearts(state).FirstOrDefault(h => h.FriendData.FriendPlayerId == Long(p, "FriendPlayerId"));
					if (heart == null || heart.HaveAddHeartPoint) return Fail(response);
					heart.HaveAddHeartPoint = true;
					heart.ItemHeartPointCount++;
					// The tier of the friend's db_heart_gift row (by guild) these hearts reach mails its item; the next tier starts.
					var tiers = Row("db_heart_gift", heart.FriendData.FriendGuild);
					string tier = "heartgiftItem" + (heart.ExchangeItemIndex + 1);
					int exchanged = tiers != null && heart.ItemHeartPointCount >= Int(tiers, tier + "Account") ? Int(tiers, tier + "Id") : 0;
					if (exchanged > 0)
					{
						Mail(state, exchanged, Int(tiers, tier + "Quantity"), heart.FriendData.FriendPlayerName);
						heart.ItemHeartPointCount = 0;
						heart.ExchangeItemIndex = heart.ExchangeItemIndex < 3 && Int(tiers, "heartgiftItem" + (heart.ExchangeItemIndex + 2) + "Id") > 0 ? heart.ExchangeItemIndex + 1 : 0;
					}
					answer["ExchangeItemId"] = exchanged.ToString(CultureInfo.InvariantCulture);
					data.Add(new FriendGatherHeartProto { FriendItemList = new List<FriendGatherHeartProto.FriendListItemData> { heart } });
					return response;
				case "Announcement/GetAnnouncement":
					// The notice the stand-in ships in announcement.txt (id=, title=, message= lines); without it none, and the client shows 7001.
					string notice = Path.Combine(DataRoot, "announcement.txt");
					if (File.Exists(notice))
					{
						var lines = File.ReadAllLines(notice).Select(l => l.Split(new[] { '=' }, 2)).Where(l => l.Length == 2).ToDictionary(l => l[0].Trim(), l => l[1].Trim());
						data.Add(new AnnouncementProto { Id = Long(lines, "id"), Title = Get(lines, "title"), Message = Get(lines, "message") });
					}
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
					answer["MailCount"] = Mails(state).Count.ToString(CultureInfo.InvariantCulture);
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
					// A monthly product (billing_type 2) adds a month, as VipModel counts a bought class, to the payment its sub_type names.
					var iab = (IABPlayerInfoProto)Single(state, typeof(IABPlayerInfoProto));
					if (Int(charge, "billingType") == 2)
					{
						string paymentType = ((PanelDeposit.MonthlyPayment)Int(charge, "subType")).ToString();
						var monthly = iab.MonthlyPaymentList.FirstOrDefault(m => m.PaymentType == paymentType);
						if (monthly == null) iab.MonthlyPaymentList.Add(monthly = new IABPlayerInfoProto.MonthlyPayment { PaymentType = paymentType });
						monthly.PaymentDays += 30;
					}
					data.Add(new IABItemPurchaseResultProto { Sku = purchase.Sku, IncrementResourceList = granted, CurrentPlayerInfo = iab });
					return response;
				case "chat/add.chat":
				case "chat/get.chat":
					// One room: every player's lines, in the order they came (ids rise), after chatId.
					foreach (var line in carried.OfType<ChatProto>()) line.playerId = state.Player.Id;
					data.AddRange(players.Values.SelectMany(s => s.Of(typeof(ChatProto))).OrderBy(c => c.Id).Where(c => c.Id > Long(p, "chatId")));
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
			var state = players[player.Id] = new PlayerState { Player = player };
			// A new player starts with what db_default_gaining_items names (type 1 an item, 2 a card).
			foreach (var start in Table("db_default_gaining_items"))
				Give(state, Int(start, "tableItemId"), Int(start, "count"), Get(start, "tableItemType") == "Card" || Get(start, "tableItemType") == "2");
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
			var list = state.Of(record.GetType());
			// Quests and roads the game makes itself (OpenCloseQuestEvent, OpenRoadEvent) never learn their id: one sent
			// without it is the kept record of its questId / roadId.
			if (record.Id == 0) record.Id = list.Where(r => record is QuestProto ? ((QuestProto)r).questId == ((QuestProto)record).questId : record is RoadProto && ((RoadProto)r).roadId == ((RoadProto)record).roadId).Select(r => r.Id).FirstOrDefault();
			if (record.Id == 0) record.Id = ++nextId;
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

		/// <summary>The cards at slots 1-4 of a group, the player's master group by default (null where a slot is empty).</summary>
		OwnCardProto[] Team(PlayerState state, FormationGroup? group = null)
		{
			var team = state.Of(typeof(FormationProto)).OfType<FormationProto>().FirstOrDefault() ?? new FormationProto();
			return Enumerable.Range(1, 4).Select(i => Find<OwnCardProto>(state, team.GetPosition(group ?? team.masterGroup, i))).ToArray();
		}

		/// <summary>The player's PvP rank (1 the best): players not yet ranked come in below, in the order they joined.</summary>
		int Piace(PlayerState state)
		{
			foreach (var unranked in players.Values.Where(s => s.Piace == 0).OrderBy(s => s.Player.Id).ToList())
				unranked.Piace = players.Values.Max(s => s.Piace) + 1;
			return state.Piace;
		}

		/// <summary>Rolls each slot of a db_drop row as the client's DropTreasure.GetChances does and keeps each drop as a treasure of that type.</summary>
		List<DataProto> Drops(PlayerState state, FastRandom rnd, int dropId, int type)
		{
			var drops = new List<DataProto>();
			var drop = Row("db_drop", dropId);
			for (int i = 1; i <= 5 && drop != null; i++)
				if (rnd.Next(1, 101) <= Int(drop, "item" + i + "Percentage") && Int(drop, "item" + i + "Id") > 0)
					drops.Add(Keep(state, new QuestTreasureProto { treasureType = type, index = i - 1, itemData = new OwnItemProto { ItemId = Int(drop, "item" + i + "Id"), Count = Math.Max(1, Int(drop, "item" + i + "Quantity")), PlayerId = state.Player.Id } }));
			return drops;
		}

		/// <summary>The player's one calendar record; a new one counts today as the first day, as the client's Create does.</summary>
		AwardsCalendarProto Calendar(PlayerState state)
		{
			var calendar = state.Of(typeof(AwardsCalendarProto)).OfType<AwardsCalendarProto>().FirstOrDefault();
			calendar = calendar ?? (AwardsCalendarProto)Keep(state, new AwardsCalendarProto { consecutiveDays = 1, lastMonth = DateTime.Now.Month });
			// A new month starts it again: what AwardsCalendarCollection.Reset resets, and this month is kept.
			if (calendar.lastMonth != DateTime.Now.Month)
			{
				calendar.rewardStep = calendar.lastDay = 0;
				calendar.consecutiveDays = 1;
				calendar.isGotGift0 = calendar.isGotGift1 = calendar.isGotGift2 = false;
				calendar.lastMonth = DateTime.Now.Month;
			}
			return calendar;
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

		/// <summary>
		/// Writes the player a mail of count of an item from sender, with the gift message (1201, as the heart
		/// list shows an earned item), unless the mailbox holds mailbox_max mails.
		/// </summary>
		void Mail(PlayerState state, int itemId, int count, string sender)
		{
			if (Mails(state).Count >= Variable("mailbox_max")) return;
			Mails(state).Add(new MailProto.MailItem { MailId = ++nextId, MailType = MailSQLService.MailType.GetItem.ToString(), MessageId = 1201, ItemId = itemId, ItemCount = count, OverrideTitle = sender, CreateDateTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() });
		}

		/// <summary>The value of a db_variable row as a number, 0 when absent.</summary>
		int Variable(string name)
		{
			var row = Table("db_variable").FirstOrDefault(r => Get(r, "name") == name);
			return row == null ? 0 : Int(row, "value");
		}

		FriendProto.FriendListItemData Befriended(PlayerState state, long playerId)
		{
			return Friends(state).FirstOrDefault(f => f.FriendData.FriendPlayerId == playerId);
		}

		/// <summary>The VIP record: the times bought start again each day, as the daily purchase dialogs (VipExchangeDailog) sell them.</summary>
		VipProto Vip(PlayerState state)
		{
			var vip = (VipProto)Single(state, typeof(VipProto));
			if (state.VipDay != DateTime.Today) vip.buyApTimes = vip.buyGoldTimes = vip.buyTokenTimes = vip.buyRuneTimes = 0;
			state.VipDay = DateTime.Today;
			return vip;
		}

		/// <summary>The heart rows, one per friend (kept across calls, made for new friends, dropped for parted ones).</summary>
		List<FriendGatherHeartProto.FriendListItemData> Hearts(PlayerState state)
		{
			var hearts = ((FriendGatherHeartProto)Single(state, typeof(FriendGatherHeartProto))).FriendItemList;
			// A heart goes to each friend once a day.
			if (state.HeartDay != DateTime.Today) hearts.ForEach(h => h.HaveAddHeartPoint = false);
			state.HeartDay = DateTime.Today;
			hearts.RemoveAll(h => Befriended(state, h.FriendData.FriendPlayerId) == null);
			foreach (var f in Friends(state).Where(f => !hearts.Any(h => h.FriendData.FriendPlayerId == f.FriendData.FriendPlayerId)))
				hearts.Add(new FriendGatherHeartProto.FriendListItemData { FriendData = f.FriendData });
			return hearts;
		}

		static SocialFriendDataProto Social(PlayerProto player)
		{
			return new SocialFriendDataProto { Id = player.Id, FriendPlayerId = player.Id, FriendPlayerName = player.NickName, FriendPlayerLastLoginTime = player.LastLoginUnixTime, FriendGuild = player.Guild };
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
				var row = Row("db_item", id);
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
			// The client adds what it is given to what it holds, so the answer carries the amount given.
			given.Add(new OwnItemProto { Id = item.Id, ItemId = id, Count = count, PlayerId = item.PlayerId });
			return given;
		}

		/// <summary>How many of an item the player holds.</summary>
		int Held(PlayerState state, int itemId)
		{
			var item = state.Of(typeof(OwnItemProto)).OfType<OwnItemProto>().FirstOrDefault(r => r.ItemId == itemId);
			return item == null ? 0 : item.Count;
		}

		/// <summary>Takes count of an item from the player; false, taking nothing, when it holds fewer.</summary>
		bool Take(PlayerState state, int itemId, int count)
		{
			if (count <= 0) return true;
			if (Held(state, itemId) < count) return false;
			state.Of(typeof(OwnItemProto)).OfType<OwnItemProto>().First(r => r.ItemId == itemId).Count -= count;
			return true;
		}

		/// <summary>
		/// Takes an alchemy row's price and materials (mixobj1-8: items by count, owned cards other
		/// than the main one); false, taking nothing, when the player lacks any.
		/// </summary>
		bool Pay(PlayerState state, Dictionary<string, string> row, long main)
		{
			var items = new Dictionary<int, int> { { Int(row, "priceItemid"), Int(row, "price") } };
			var cards = new List<DataProto>();
			for (int i = 1; i <= 8; i++)
			{
				int id = Int(row, "mixobj" + i + "Idcode"), count = Int(row, "mixobj" + i + "Number"), held;
				if (id <= 0 || count <= 0) continue;
				if (Get(row, "mixobj" + i + "Type") != "card")
				{
					items.TryGetValue(id, out held);
					items[id] = held + count;
					continue;
				}
				var owned = state.Of(typeof(OwnCardProto)).OfType<OwnCardProto>().Where(c => c.CardId == id && c.Id != main && !cards.Contains(c)).Take(count).ToList();
				if (owned.Count < count) return false;
				cards.AddRange(owned);
			}
			if (items.Any(c => Held(state, c.Key) < c.Value)) return false;
			foreach (var cost in items) Take(state, cost.Key, cost.Value);
			state.Of(typeof(OwnCardProto)).RemoveAll(cards.Contains);
			return true;
		}

		/// <summary>Adds exp to an owned card, raising it a level each time it reaches the level's exp (db_cardexp, db_weaponexp for a weapon).</summary>
		void Raise(OwnCardProto card, int exp)
		{
			string levels = Int(Row("db_card", card.CardId), "cardType") == 20 ? "db_weaponexp" : "db_cardexp";
			card.Exp += exp;
			while (Exp(levels, card.Lv + 1, card.CardId) > 0 && card.Exp >= Exp(levels, card.Lv, card.CardId))
				card.Exp -= Exp(levels, card.Lv++, card.CardId);
		}

		/// <summary>A db_shop row's price as ShopTable.Item.costAmount: cash_value times on_sale, rounded down, when on_sale is above 0.</summary>
		static int Price(Dictionary<string, string> shop)
		{
			return Float(shop, "onSale") > 0 ? (int)Math.Floor(Int(shop, "cashValue") * Float(shop, "onSale")) : Int(shop, "cashValue");
		}

		/// <summary>The exp a level row of an exp table (db_cardexp, db_weaponexp, db_recycleexp) names for a rarity; 0 past the table.</summary>
		int Exp(string table, int lv, int cardId)
		{
			var row = Table(table).FirstOrDefault(r => Int(r, "lv") == lv);
			return row == null ? 0 : Int(row, "star" + Math.Min(7, Int(Row("db_card", cardId), "rarity")));
		}

		static float Float(Dictionary<string, string> p, string key)
		{
			float value;
			float.TryParse(Get(p, key), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
			return value;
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
		/// <summary>The row of a shipped table with that id, or null.</summary>
		Dictionary<string, string> Row(string table, int id)
		{
			return Table(table).FirstOrDefault(r => Int(r, "id") == id);
		}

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
