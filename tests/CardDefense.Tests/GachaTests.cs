/*
 * Checks the draw collections against the server: a kacha draw, a card exchange and the large-gem
 * call. FreshPlayer empties the owned-card list so only cards the calls grant are present, and
 * item counts come from Game.Items, which reloads them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CardDefense;
using Xunit;

namespace CardDefense.Tests
{
	public class GachaTests
	{
		static OwnCardCollection FreshPlayer()
		{
			Game.NewPlayer();
			var cards = Game.Collection<OwnCardCollection>();
			cards.ResetAll(new List<OwnCardData>());
			return cards;
		}

		[Fact]
		public void KachaTakesItsCostGivesTheSubTablesCardsAndSeedsTheDropsFromTheServerTicks()
		{
			var cards = FreshPlayer();
			var kacha = DataTable<KachaTable, KachaTable.Item>.Instance.GetData(99);
			// The sub-table row whose group matches the kacha row's linkNumber holds the cards a
			// draw may give.
			var sub = DataTable<KachaSubTable, KachaSubTable.Item>.Instance.GetValueList().First(r => r.group == kacha.linkNumber);
			int held = Game.Items().Count(kacha.itemId);
			long before = DateTime.Now.Ticks;

			var list = Game.Await<List<DataProto>>(done => { Game.Collection<KachaCollection>().getKacha(kacha.id, 2, done); return null; });

			Assert.Equal(2, list.Count);
			Assert.All(cards.ToList(), c => Assert.Contains(c.CardId, new[] { sub.card1, sub.card2 }));
			Assert.Equal(held - 2 * kacha.cost, Game.Items().Count(kacha.itemId));
			// DropSeed must fall between the ticks read before and after the draw.
			Assert.InRange(DropTreasure.DropSeed, before, DateTime.Now.Ticks);
			var load = cards.Load();
			Assert.True(Game.Run(() => load.state == Network.Frame.State.Done));
			// The draw's ids match the reloaded cards, in the same order.
			Assert.Equal(list.Select(d => d.Id), cards.ToList().Select(c => c.Id));
		}

		[Fact]
		public void ExchangeTakesItsCostAndGivesTheChangeRowsCard()
		{
			var cards = FreshPlayer();
			var row = DataTable<ChangeTable, ChangeTable.Item>.Instance.GetData(1);
			// The runes it costs, bought with gems as the VIP screen does.
			Assert.NotNull(Game.Await<List<DataProto>>(done => { Game.Collection<VipCollection>().addRuneTimes(1, done); return null; }));
			int held = Game.Items().Count(row.itemId);

			var list = Game.Await<List<DataProto>>(done => { Game.Collection<KachaCollection>().getExchange(row.id, done); return null; });

			Assert.Single(list);
			Assert.Equal(row.card1, cards.ToList().Single().CardId);
			Assert.Equal(held - row.cost, Game.Items().Count(row.itemId));
		}

		[Fact]
		public void LargeGemSetsTheGemCountToTheServersTotal()
		{
			Game.NewPlayer();
			var items = Game.Collection<OwnItemCollection>();
			items.Set(null);
			var load = items.Load();
			Assert.True(Game.Run(() => load.isDone));
			int kept = items.Count(VariableTable.SoulGemID);
			// Raising the local count by 7 makes getLargeGem's overwrite with the server's total
			// visible.
			items.Set(VariableTable.SoulGemID, kept + 7);

			Game.Await<List<DataProto>>(done => { Game.Collection<KachaCollection>().getLargeGem(done); return null; });

			Assert.Equal(kept, items.Count(VariableTable.SoulGemID));
		}
	}
}
