/*
 * Drives quest battles, gem revives, long battles and helper friends through the game's
 * collections and services, and checks what the server stores. Each test starts its own player
 * with Game.NewPlayer or Play.PlayerWithLead, blocks on replies with Game.Await, Game.Run or
 * Play.Settle, and reloads collections to read stored state. Rewards are checked as deltas: counts
 * before a battle plus drops and table values must equal counts after. Static state such as
 * DropTreasure.DropSeed and QuestManager.Instance flags is set and read directly, so step order
 * inside a test matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CardDefense;
using UnityEngine;
using Xunit;

namespace CardDefense.Tests
{
	public class BattleTests
	{
		/// <summary>A hero as the fight leaves it, with only its card and hit points (no fight around it).</summary>
		class WoundedHero : Hero
		{
			/// <summary>
			/// Sets mHpMax and hp directly, so heroes can be handed to LongBattleService in a known
			/// wounded state without a fight.
			/// </summary>
			public void Wound(int max, int left)
			{
				mHpMax = max;
				hp = left;
			}
		}

		/// <summary>
		/// Passed as the trigger type to every BattleStart and BattleFinished call below.
		/// </summary>
		const int Quest = (int)QuestManager.EventTriggerType.QuestBattle;

		/// <summary>
		/// ResetAll with an empty list drops the client's quests first, so whatever the returned
		/// collection holds came from Load.
		/// </summary>
		static QuestCollection LoadedQuests()
		{
			var quests = Game.Collection<QuestCollection>();
			quests.ResetAll(new List<QuestProto>());
			quests.Load();
			Play.Settle();
			return quests;
		}

		static OwnItemCollection LoadedItems()
		{
			var items = Game.Collection<OwnItemCollection>();
			items.Load();
			Play.Settle();
			return items;
		}

		[Fact]
		public void BattleStartDropsFromTheServerTicksAndAWonFinishGivesTheRewardsAndAdvancesTheQuest()
		{
			var lead = Play.PlayerWithLead();
			var player = DataCollectionFactory.CurrentPlayerData;
			// A running Battle_Experience buff, used as the props screen uses it.
			Game.Await<IPlayerResource[]>(done => Game.Service<StoreService>().BuyCommodity(4, done));
			// The bought item is found in the reloaded bag by the shop entry's commodity id.
			long buffItem = LoadedItems().Find(i => i.ItemId == DataTable<ShopTable, ShopTable.Item>.Instance.GetData(4).Commodity.id).Id;
			Assert.True(Game.Await<bool>(done => { Game.Service<OwnItemService>().UseItem(buffItem, (used, list) => done(used)); return null; }));
			Game.Collection<ItemBaffAbilityCollection>().Load();
			// The quest as the game makes it itself (SetQuestCurrent on a list without it): no id.
			var quests = Game.Collection<QuestCollection>();
			quests.ResetAll(new List<QuestProto>());
			quests.SetQuestCurrent(1, 0);
			Play.Settle();
			var quest = QuestTable.Instance.GetData(1);
			int gold = LoadedItems().Count(30300004), prizes = LoadedItems().Count(quest.finishReward);
			// Set beforehand so the check after BattleStart shows that quest 1's start clears it.
			QuestManager.Instance.IsSuperBoss = true;
			// Clock bounds around BattleStart: the drop seed must be a Unix-millisecond time taken
			// during the call.
			long before = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

			var started = Game.Await<List<DataProto>>(done => { quests.BattleStart(1, (int)FormationGroup.Team1, Quest, done); return null; });

			Assert.InRange(DropTreasure.DropSeed, before, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
			Assert.False(QuestManager.Instance.IsSuperBoss);
			var drops = started.Cast<QuestTreasureProto>().Select(t => t.itemData).ToList();
			int dropId = DataTable<FightTable, FightTable.Item>.Instance.GetData(QuestTable.Instance.GetData(1).battle1).dropId;
			// The client recomputes the drops from the same seed and the drop id of the quest's
			// battle1 fight, and the item ids must match in order.
			Assert.Equal(DropTreasure.GetDropItems(DropTreasure.DropSeed, dropId, null).Select(d => d.itemId), drops.Select(d => d.ItemId));

			// The client reports the step it fought (QuestManager.cs:573) and the server advances it.
			bool finished = false;
			quests.BattleFinished(1, Quest, true, null, () => finished = true);
			Assert.True(Game.Run(() => finished));
			// Worked example: 500 gold before, 20 gold in the drops and a table gold of 100 must
			// give 620.
			int won = gold + drops.Where(d => d.ItemId == 30300004).Sum(d => d.Count) + QuestTable.Instance.GetData(1).gold;
			Assert.Equal(won, Game.Collection<OwnItemCollection>().Count(30300004));
			// The step reached flag_count: the client's bag has the finish reward at once, as it has the drops.
			prizes += drops.Where(d => d.ItemId == quest.finishReward).Sum(d => d.Count);
			Assert.Equal(prizes + quest.rewardCount, Game.Collection<OwnItemCollection>().Count(quest.finishReward));
			Assert.Equal(won, LoadedItems().Count(30300004));
			Assert.Equal(1, LoadedQuests().GetQuestCurrent(1));
			// The exp as PanelVictory scales it goes to the player and to the team that fought (the lead alone).
			int exp = Convert.ToInt32(Convert.ToSingle(quest.exp) * ItemBaffAbilityCollection.GetBaffFactor(ItemBaffType.Battle_Experience).Value);
			var pack = new AccountsProto.Pack { Id = player.Id, Account = player.Account, Salt = player.Salt };
			// A fresh LoginQuick returns the stored player data, whose Exp must be player.Exp plus
			// the scaled exp.
			Assert.Equal(player.Exp + exp, Game.Await<PlayerData>(done => Game.Service<AuthService>().LoginQuick(pack, done)).Exp);
			var cards = Game.Collection<OwnCardCollection>();
			cards.Load();
			Play.Settle();
			// Only one level up is expected: level 2, with the scaled exp less the level-1 target
			// for the lead's rarity left over, e.g. 45 - 30 = 15.
			int left = exp - CardExpTable.Instance.GetTargetExp(1, lead.CardItem.rarity);
			Assert.Equal(new[] { 2, left }, new[] { cards.Find(c => c.Id == lead.Id).Lv, cards.Find(c => c.Id == lead.Id).Exp });
			Assert.All(cards.ToList().Where(c => c.Id != lead.Id), c => Assert.Equal(0, c.Exp));

			// The finish reward also came as the treasure of type 3 and was given; a second win
			// (no battle.start, no team) gives it and the cards nothing more.
			var reward = QuestManager.Instance.FinishTreasureInfo;
			Assert.Equal(new[] { quest.finishReward, quest.rewardCount }, new[] { reward.itemId, reward.count });
			Assert.Equal(prizes + quest.rewardCount, LoadedItems().Count(quest.finishReward));
			// Cleared so the Null check after the second win shows that this win sets no new
			// finish treasure.
			QuestManager.Instance.FinishTreasureInfo = null;
			finished = false;
			quests.BattleFinished(1, Quest, true, null, () => finished = true);
			Assert.True(Game.Run(() => finished));
			Assert.Null(QuestManager.Instance.FinishTreasureInfo);
			Assert.Equal(prizes + quest.rewardCount, LoadedItems().Count(quest.finishReward));
			cards.Load();
			Play.Settle();
			Assert.Equal(left, cards.Find(c => c.Id == lead.Id).Exp);
		}

		[Fact]
		public void ASuperBossComesWithItsTreasureAndItsGroupHasTheMonthOfTheTicks()
		{
			Game.NewPlayer();
			var quests = LoadedQuests();
			// The step set on the client is saved with TestNetworkSave before the battle starts.
			quests.SetQuestCurrent(117, 0);
			quests.TestNetworkSave();
			Play.Settle();

			var started = Game.Await<List<DataProto>>(done => { quests.BattleStart(117, (int)FormationGroup.Team1, Quest, done); return null; });

			// Unlike quest 1's start, quest 117's must set IsSuperBoss and return a treasure of
			// type 2.
			Assert.True(QuestManager.Instance.IsSuperBoss);
			Assert.Contains(started, d => ((QuestTreasureProto)d).treasureType == 2);
			// DropSeed milliseconds become DateTime ticks (10000 per millisecond) on a fixed
			// offset; only the month is checked, against the keys of quest 117's super boss group.
			int month = new DateTime(621355968000000000 + DropTreasure.DropSeed * 10000).Month;
			Assert.Contains(month, SuperBossTable.Instance.GetSuperBossByGroup(QuestTable.Instance.GetData(117).superbossGroup).Keys);
		}

		[Fact]
		public void BattleStartRefusedOrWithoutQuestSetsNothing()
		{
			Game.NewPlayer();
			var quests = LoadedQuests();
			// Quest 987654 is added only to the client's list, and the test expects its start to
			// be refused.
			quests.Add(new QuestProto { questId = 987654 });
			DropTreasure.DropSeed = 5;

			var refused = Game.Await<List<DataProto>>(done => { quests.BattleStart(987654, 1, Quest, done); return null; });

			Assert.Null(refused);
			Assert.Equal(5, DropTreasure.DropSeed);
			// A null argument must send nothing: the call returns null and its callback, which
			// would fail the test, must not run.
			Assert.Null(Game.Service<QuestService>().BattleStart(null, 1, Quest, list => Assert.Fail("no request, no answer")));
			Assert.Null(Game.Service<QuestService>().BattleFinished(Quest, true, null, null, list => Assert.Fail("no request, no answer")));
		}

		[Fact]
		public void ReviveIsPaidWithGemsOnTheServerUntilThePlayerHasTooFew()
		{
			Game.NewPlayer();
			int gems = LoadedItems().Count(30300001);
			Func<ClientResponseProto> revive = () => Game.Await<ClientResponseProto>(done => { FightService.Instance.Revive(ReviveOption.Gems, done); return null; });

			// Each paid revive reports the gems left in parameter r; e.g. 100 gems at cost 30
			// expect 70, 40 and 10.
			for (int left = gems - VariableTable.costRevive; left >= 0; left -= VariableTable.costRevive)
				Assert.Equal(left.ToString(), revive().GetMissingParameters()["r"]);

			// With too few gems the next revive must fail and take nothing, leaving 100 % 30 = 10.
			Assert.Equal(ClientResponseProto.Result.Fail, revive().CurrentResult);
			Assert.Equal(gems % VariableTable.costRevive, LoadedItems().Count(30300001));
		}

		[Fact]
		public void LongBattleHitPointsOfTheTeamAreKeptUntilReset()
		{
			Play.PlayerWithLead();
			Game.Await<OwnCardData[]>(done => Game.Service<PlayerService>().RecordGuild(1, done));
			var cards = Game.Collection<OwnCardCollection>();
			cards.Load();
			Play.Settle();
			// First throws unless RecordGuild left two cards with one card id; both copies are
			// placed, so hit points must be kept per owned card Id.
			var copies = cards.ToList().GroupBy(c => c.CardId).First(g => g.Count() > 1).ToArray();
			OwnCardData card = copies[0], copy = copies[1];
			Play.Place(FormationGroup.LongBattle, 1, card);
			Play.Place(FormationGroup.LongBattle, 2, copy);
			var go = new GameObject("hero");
			go.SetActive(false);
			var hero = go.AddComponent<WoundedHero>();
			hero.chrData = card.CardItem;
			hero.Wound(100, 37);
			var other = go.AddComponent<WoundedHero>();
			other.chrData = copy.CardItem;
			other.Wound(100, 12);
			var service = LongBattleService.Instance;

			service.UpdateCharacters(new List<Hero> { hero, other });
			Play.Settle();
			bool loaded = false;
			service.GetAllCharacters(() => loaded = true);
			Assert.True(Game.Run(() => loaded));
			Assert.Equal(37, service.characters[card.Id].hp);
			Assert.Equal(12, service.characters[copy.Id].hp);

			// ResetAll must answer 1, after which a reload finds no kept characters.
			Assert.Equal(1, Game.Await<int>(done => { service.ResetAll(done); return null; }));
			loaded = false;
			service.GetAllCharacters(() => loaded = true);
			Assert.True(Game.Run(() => loaded));
			Assert.Empty(service.characters);
			UnityEngine.Object.Destroy(go);
		}

		[Fact]
		public void AWonLongBattleRaisesTheLongBattleTeamQuestManagerSends()
		{
			var lead = Play.PlayerWithLead();
			Play.Place(FormationGroup.LongBattle, 1, lead);
			var quests = LoadedQuests();

			// QuestManager.QuestBattle's team for a long battle.
			Assert.NotNull(Game.Await<List<DataProto>>(done => { quests.BattleStart(118, (int)BattleGroup.Super, Quest, done); return null; }));
			bool finished = false;
			quests.BattleFinished(118, Quest, true, null, () => finished = true);
			Assert.True(Game.Run(() => finished));

			var cards = Game.Collection<OwnCardCollection>();
			cards.Load();
			Play.Settle();
			var raised = cards.Find(c => c.Id == lead.Id);
			// No buff is used here, so the expected exp is the quest's table exp unscaled.
			int left = QuestTable.Instance.GetData(118).exp - CardExpTable.Instance.GetTargetExp(1, lead.CardItem.rarity);
			Assert.Equal(new[] { 2, left }, new[] { raised.Lv, raised.Exp });
		}

		[Fact]
		public void BoughtLongBattleResetStartsItsQuestsOverUntilNextUtcMidnight()
		{
			Game.NewPlayer();
			var quests = LoadedQuests();
			// Both quests are set to step 2, so the reset can be seen to touch quest 118 alone.
			quests.SetQuestCurrent(118, 2);
			quests.SetQuestFighted(118, true);
			quests.SetQuestCurrent(1, 2);
			quests.TestNetworkSave();
			Play.Settle();

			var reset = Game.Await<List<DataProto>>(done => { quests.ResetLongBattle(done); return null; });

			Assert.Equal(118, Assert.IsType<QuestProto>(Assert.Single(reset)).questId);
			Assert.Equal(0, quests.GetQuestCurrent(118));
			Assert.False(quests.GetQuestFighted(118));
			Assert.Equal(2, quests.GetQuestCurrent(1));
			// The next reset must be stored as the ticks of the coming UTC midnight.
			Assert.Equal(DateTime.UtcNow.Date.AddDays(1).Ticks, DataCollectionFactory.CurrentPlayerData.ResetLongBattleTime);
		}

		[Fact]
		public void HelperFriendsAreOtherPlayersWithTheirLeadCardAndOneCanBeChosen()
		{
			var lead = Play.PlayerWithLead();
			// The first player's id is kept before NewPlayer makes a second player, who must see
			// the first as a helper.
			long helperId = DataCollectionFactory.CurrentPlayerData.Id;
			Game.NewPlayer();
			var friends = Game.Collection<FightFriendCollection>();

			var helpers = Game.Await<List<FightFriendProto>>(done => { friends.GetFightFriendCommand(done); return null; });

			var helper = helpers.Single(f => f.FriendId == helperId);
			Assert.Equal(lead.CardId, helper.FriendCard.MappingGet<OwnCardData>().CardId);
			bool chosen = false;
			friends.SelectFightFriendCommand((int)helperId, () => chosen = true);
			Assert.True(Game.Run(() => chosen));
			Assert.Equal(0, Game.Await<int>(done => Game.Service<FightFriendService>().SelectFightFriendCommand(helperId + 1000000, done)));
		}
	}
}
