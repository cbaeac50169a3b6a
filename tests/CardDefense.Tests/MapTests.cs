/*
 * Checks that map progress kept in client collections is saved to the server and comes back on
 * reload: quests, cities, roads, clan doll positions and special switches. Each test starts a new
 * player. Reload empties a collection before it loads and settles, so every assertion after a
 * Reload reads what the server sent, not what the client set.
 */
using System.Collections.Generic;
using System.Linq;
using CardDefense;
using Xunit;

namespace CardDefense.Tests
{
	public class MapTests
	{
		/// <summary>
		/// Empties the collection first so stale local rows can't pass a check. Then it runs the
		/// given load and waits with Play.Settle for the answers to be applied.
		/// </summary>
		static void Reload<T>(ABaseDataCollection<T> collection, System.Func<NetworkFrame> load) where T : class
		{
			collection.ResetAll(new List<T>());
			load();
			Play.Settle();
		}

		[Fact]
		public void QuestProgressIsSavedUpdatedAndComesBackThroughGetOpenAndUpdateQuest()
		{
			Game.NewPlayer();
			var quests = Game.Collection<QuestCollection>();
			Reload(quests, quests.Load);
			quests.SetQuestCurrent(1, 1);
			quests.SetQuestShowType(2, 1);
			quests.SetQuestCurrent(117, 1);
			quests.TestNetworkSave();
			Play.Settle();
			var first = quests.Find(q => q.questId == 1);
			Assert.True(first.Id > 0);

			first.Current = 2;
			quests.SetQuestFighted(1, true);
			// The update names only Current, yet the reload below also shows the fighted flag set.
			quests.TestNetworkUpdate(first, "Current");
			Play.Settle();
			Reload(quests, quests.Load);
			Assert.Equal(2, quests.GetQuestCurrent(1));
			Assert.True(quests.GetQuestFighted(1));
			Assert.Equal(1, quests.GetQuestShowType(2));

			// OpenAllQuest returns nothing, so it is wrapped in a loader that returns null.
			// Afterwards the collection holds one quest per table key.
			Reload(quests, () => { quests.OpenAllQuest(); return null; });
			Assert.Equal(QuestTable.Instance.Keys.Count, quests.dataCount);
			Assert.Equal(1, quests.GetQuestShowType(1));
			// update.quest answers the quests of the village asked for (1) alone, not 117's (village 0).
			quests.SetQuestCurrent(1, 0);
			quests.SetQuestCurrent(117, 0);
			bool updated = false;
			quests.UpdateQuest(1, () => updated = true);
			Assert.True(Game.Run(() => updated));
			Assert.Equal(2, quests.GetQuestCurrent(1));
			Assert.Equal(0, quests.GetQuestCurrent(117));
		}

		[Fact]
		public void CreatedQuestsAreOnePerTableRowAndTheServerKeepsThem()
		{
			Game.NewPlayer();
			var quests = Game.Collection<QuestCollection>();
			Reload(quests, quests.Load);
			// A new player's load answers them already, as no client code calls Create(); cities and clans alike.
			Assert.Equal(QuestTable.Instance.Keys.OrderBy(k => k), quests.ToList().Select(q => q.questId).OrderBy(k => k));
			var cities = Game.Collection<CityCollection>();
			Reload(cities, cities.Load);
			// Cities match the villages whose cityCode is not "0", in table order.
			Assert.Equal(VillageTable.Instance.Values.Where(v => v.cityCode != "0").Select(v => v.cityCode), cities.ToList().Select(c => c.name));

			// Calling Create after the load must not add duplicates: the reload still lists each
			// table key once.
			quests.Create();
			Play.Settle();
			Reload(quests, quests.Load);

			Assert.Equal(QuestTable.Instance.Keys.OrderBy(k => k), quests.ToList().Select(q => q.questId).OrderBy(k => k));
		}

		[Fact]
		public void TreasureOnTheRoadGivesItsItemAndTheRoadIsKept()
		{
			Game.NewPlayer();
			var roads = Game.Collection<RoadCollection>();
			var items = Game.Collection<OwnItemCollection>();
			Reload(roads, roads.Load);
			Reload(items, items.Load);
			roads.SetRoadShowType(2, 1);
			roads.SetRoadCurrentDoc(2, 0);
			int gems = items.Count(30300001);

			var got = Game.Await<List<DataProto>>(done => { roads.GoTreasure(2, done); return null; });

			Assert.Contains(got, d => d is RoadProto);
			// The treasure adds one of that item to what the player held before.
			Assert.Equal(gems + 1, items.Find(i => i.ItemId == 30300001).Count);
			// The road the game opened itself (OpenRoadEvent) has no id: sent again at its next point, it is still the one road.
			roads.SetRoadCurrentDoc(2, 1);
			Game.Await<List<DataProto>>(done => { roads.GoTreasure(2, done); return null; });
			Reload(roads, roads.Load);
			Assert.Equal(1, roads.dataCount);
			Assert.Equal(1, roads.GetRoadShowType(2));
			Assert.Equal(1, roads.GetRoadCurrentDoc(2));
		}

		[Fact]
		public void DollPositionOfACountryIsKeptByTheServer()
		{
			Game.NewPlayer();
			var clans = Game.Collection<ClanCollection>();
			// A new player's clans are Db_Clan's rows, named after the countries the clan code looks them up by.
			Reload(clans, clans.Load);

			// Before any save, the body01 clan starts at its table position.
			Assert.Equal("City_N1", clans.GetDollPos(PanelCountries.Countries.body01));
			clans.SetDollPos(PanelCountries.Countries.body01, "road_1Dot1");
			bool saved = false;
			clans.UpdatePos(PanelCountries.Countries.body01, () => saved = true);
			Assert.True(Game.Run(() => saved));
			Reload(clans, clans.Load);

			Assert.Equal(1, clans.dataCount);
			Assert.Equal("road_1Dot1", clans.GetDollPos(PanelCountries.Countries.body01));
			// The position update leaves that clan's switch closed.
			Assert.False(clans.GetClanSwitch("body01"));
		}

		[Fact]
		public void SpecialSwitchesStartAsTheTableSetsThemAndAnOpenedOneIsSavedAndLoadedBack()
		{
			Game.NewPlayer();
			var switches = Game.Collection<SpecialSwitchCollection>();
			Reload(switches, switches.Load);
			Assert.All(SpecialSwitchTable.Instance.Values, row => Assert.Equal(row.isOpen, switches.GetSpSwitch(row.name).isOpen));

			// As OpenSpecialEvent opens it.
			switches.GetSpSwitch("special_1").isOpen = true;
			switches.TestNetworkSave();
			Play.Settle();
			Reload(switches, switches.Load);

			Assert.True(switches.GetSpSwitch("special_1").isOpen);
		}
	}
}
