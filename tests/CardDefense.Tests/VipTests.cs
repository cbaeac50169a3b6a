/*
 * Tests VIP purchases: gold buys, runes turned into VIP exp and levels, and action point buys.
 * Each check compares the client collections with the record the server keeps. LoadVip empties the
 * collection with Set(null) and loads it again from the server, so a check after a change reads
 * the saved state. Wait runs frames until the request answers. Calls that take a callback go
 * through Game.Await, and a refused purchase comes back as null.
 */
using System;
using System.Collections.Generic;
using CardDefense;
using Xunit;

namespace CardDefense.Tests
{
	public class VipTests
	{
		static void Wait(NetworkFrame frame)
		{
			Assert.True(Game.Run(() => frame.isDone), "no answer came");
		}

		static VipCollection LoadVip()
		{
			var vip = Game.Collection<VipCollection>();
			// Emptied first so Load fills it from the server's answer; each player has exactly one
			// VIP record.
			vip.Set(null);
			Wait(vip.Load());
			Assert.Equal(1, vip.dataCount);
			return vip;
		}

		[Fact]
		public void BuyingGoldCountsTheBuyHandsOutGoldAndTheServerKeepsIt()
		{
			Game.NewPlayer();
			var items = Game.Collection<OwnItemCollection>();
			items.Set(null);
			Wait(items.Load());
			var vip = LoadVip();
			// A new player at VIP level 0 starts with 5 gold buys.
			Assert.Equal(5, vip.GetGoldTimes());
			int gold = items.Count(30300004), gems = items.GetSoulGem();

			// One buy: gold buys drop from 5 to 4, rune buys stay at 5, item 30300004 gains 1000,
			// the server counts 1 buy and buy_gold_gem gems are spent.
			var list = Game.Await<List<DataProto>>(done => { vip.addGoldTimes(1, done); return null; });

			Assert.Contains(list, d => d is VipProto);
			Assert.Equal(4, vip.GetGoldTimes());
			Assert.Equal(5, vip.GetRuneTimes());
			Assert.Equal(gold + 1000, items.Count(30300004));
			Assert.Equal(1, LoadVip().Get().buyGoldTimes);
			Assert.Equal(gems - VariableTable.GetSystemValue<int>("buy_gold_gem"), Game.Items().GetSoulGem());

			// The screen sends a purchase whatever is left: past the level's gem_gold_limit the server refuses it.
			while (vip.GetGoldTimes() > 0) Assert.NotNull(Game.Await<List<DataProto>>(done => { vip.addGoldTimes(1, done); return null; }));
			// Total gems spent equal level 0's gemGoldLimit times buy_gold_gem, e.g. 5 buys at
			// that price.
			Assert.Null(Game.Await<List<DataProto>>(done => { vip.addGoldTimes(1, done); return null; }));
			Assert.Equal(gems - DataTable<VipTable, VipTable.Item>.Instance.GetItemByVip(0).gemGoldLimit * VariableTable.GetSystemValue<int>("buy_gold_gem"), Game.Items().GetSoulGem());
		}

		[Fact]
		public void VipRunesCountAsExpAndSpillOverLevelsTakingTheLimitsFromTheNewLevelsRow()
		{
			Game.NewPlayer();
			var vip = LoadVip();
			Assert.Equal(0, vip.GetVipLevel());
			// The runes it takes, bought with gems.
			Assert.NotNull(Game.Await<List<DataProto>>(done => { vip.addRuneTimes(1, done); return null; }));
			Assert.NotNull(Game.Await<List<DataProto>>(done => { vip.addRuneTimes(1, done); return null; }));
			int runes = Game.Items().Count(30300002), need = VariableTable.GetSystemValue<int>("vipexp_rune_need");
			// A click calls AddVipLv and runs frames until its callback.
			Action click = () => { bool done = false; vip.AddVipLv(() => done = true); Assert.True(Game.Run(() => done)); };

			// A click's runes are exp, shown against the next level's rune_exp.
			click();
			Assert.Equal(0, vip.GetVipLevel());
			Assert.Equal(need, vip.GetVipExp());

			// One click short of two levels' rune_exp, as the client's saved record tells it: the click spills over both, as VipModel.AddRune.
			var rows = DataTable<VipTable, VipTable.Item>.Instance;
			// Worked number: with runeExp 100 and 200 and need 50, exp is set to 250; the click
			// brings it to 300, which fills both levels and leaves 0.
			vip.Get().vipExp = rows.GetItemByVip(1).runeExp + rows.GetItemByVip(2).runeExp - need;
			vip.TestNetworkSave();
			// The edited record must be saved before the click reads it on the server.
			Assert.True(Game.Run(() => Network.Instance.IsDone), "requests still unanswered");
			click();

			Assert.Equal(2, vip.GetVipLevel());
			Assert.Equal(0, vip.GetVipExp());
			// After levelling, AP buys come from level 2's gemApLimit.
			Assert.Equal(rows.GetItemByVip(2).gemApLimit, vip.GetApTimes());
			Assert.Equal(2, LoadVip().GetVipLevel());
			// Each click used need runes, so two clicks took 2 × need.
			Assert.Equal(runes - 2 * need, Game.Items().Count(30300002));
		}

		[Fact]
		public void BuyingApTakesItsGemsAndGivesTheMaxApTheScreenShows()
		{
			var player = Game.NewPlayer();
			var items = Game.Items();
			int ap = items.GetActionPoint(), gems = items.GetSoulGem(), price = VariableTable.GetSystemValue<int>("buy_en_gem");

			// The amount passed is buy_en_gem, the price of one buy.
			Assert.NotNull(Game.Await<List<DataProto>>(done => { LoadVip().addApTimes(price, done); return null; }));

			items = Game.Items();
			// One buy adds the player's MaxActionPoint to the current action points.
			Assert.Equal(ap + player.MaxActionPoint, items.GetActionPoint());
			Assert.Equal(gems - price, items.GetSoulGem());

			// VipExchangeDailog.ApNotEnough sends the purchase whatever is left: past gem_ap_limit the server refuses it.
			var vip = LoadVip();
			while (vip.GetApTimes() > 0) Assert.NotNull(Game.Await<List<DataProto>>(done => { vip.addApTimes(price, done); return null; }));
			// Once no AP buys are left, the server's answer is null.
			Assert.Null(Game.Await<List<DataProto>>(done => { vip.addApTimes(price, done); return null; }));
		}
	}
}
