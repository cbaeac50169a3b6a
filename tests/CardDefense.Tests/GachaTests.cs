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
		public void KachaGivesTheSubTablesCardsAndSeedsTheDropsFromTheServerTicks()
		{
			var cards = FreshPlayer();
			var sub = DataTable<KachaSubTable, KachaSubTable.Item>.Instance.GetValueList().First(r => r.group == 1);
			long before = DateTime.Now.Ticks;

			var list = Game.Await<List<DataProto>>(done => { Game.Collection<KachaCollection>().getKacha(1, 2, done); return null; });

			Assert.Equal(2, list.Count);
			Assert.Equal(new[] { sub.card1, sub.card2 }, cards.ToList().Select(c => c.CardId));
			Assert.InRange(DropTreasure.DropSeed, before, DateTime.Now.Ticks);
			var load = cards.Load();
			Assert.True(Game.Run(() => load.state == Network.Frame.State.Done));
			Assert.Equal(list.Select(d => d.Id), cards.ToList().Select(c => c.Id));
		}

		[Fact]
		public void ExchangeGivesTheChangeRowsCard()
		{
			var cards = FreshPlayer();
			var row = DataTable<ChangeTable, ChangeTable.Item>.Instance.GetData(1);

			var list = Game.Await<List<DataProto>>(done => { Game.Collection<KachaCollection>().getExchange(row.id, done); return null; });

			Assert.Single(list);
			Assert.Equal(row.card1, cards.ToList().Single().CardId);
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
			items.Set(VariableTable.SoulGemID, kept + 7);

			Game.Await<List<DataProto>>(done => { Game.Collection<KachaCollection>().getLargeGem(done); return null; });

			Assert.Equal(kept, items.Count(VariableTable.SoulGemID));
		}
	}
}
