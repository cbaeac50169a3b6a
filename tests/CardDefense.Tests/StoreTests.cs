using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CardDefense;
using Renmeto.UnityEngine;
using UnityEngine;
using Xunit;

namespace CardDefense.Tests
{
	public class StoreTests
	{
		[Fact]
		public void RefreshShopListsTheShopsCommodities()
		{
			Game.NewPlayer();
			var shop = Game.Collection<ShopCommodityCollection>();

			Assert.True(Game.Await<bool>(done => shop.AttachNewestFromNet(done)));

			var rows = DataTable<ShopTable, ShopTable.Item>.Instance.GetValueList();
			Assert.Equal(rows.Select(r => r.id), shop.ToList().Select(c => c.CommodityId));
			Assert.Equal(rows[0].CommodityId, shop.Get().GetShopItem().CommodityId);
		}

		[Fact]
		public void BuyingThroughTheHandlerGrantsTheCommodityAndTakesTheCost()
		{
			Game.NewPlayer();
			var items = Game.Items();
			// Row 5 is on sale: its price is costAmount, cash_value times on_sale rounded down.
			var row = DataTable<ShopTable, ShopTable.Item>.Instance.GetData(5);
			int cash = items.Count(row.costId), held = items.Count(row.CommodityId);
			bool bought = false, failed = false;

			Messenger.Broadcast<EventArgs>("BuyCommodityHandler", new BuyCommodityParameter { ShopItem = row, onSuccess = () => bought = true, onFail = r => failed = true });
			StandIn.RunFrames(2);
			PressConfirm(UnityEngine.Object.FindObjectOfType<BuyCommodityHandler>());
			Game.Run(() => bought || failed);

			Assert.True(bought);
			items = Game.Items();
			Assert.Equal(cash - row.costAmount, items.Count(row.costId));
			Assert.Equal(held + row.stackPerPackage, items.Count(row.CommodityId));
		}

		/// <summary>The player's tap on the buying dialogue's Confirm button: the delegate the handler gave it.</summary>
		static void PressConfirm(BuyCommodityHandler handler)
		{
			var flags = BindingFlags.Instance | BindingFlags.NonPublic;
			var events = (Dictionary<UIDialogueWindow.EventUsage, UIDialogueWindow.DialogueEventDelegate>)typeof(BuyCommodityHandler).GetField("dialogueEventDic", flags).GetValue(handler);
			var window = (UIDialogueWindow)typeof(BuyCommodityHandler).GetField("w", flags).GetValue(handler);
			try
			{
				events[UIDialogueWindow.EventUsage.Confirm](window);
			}
			catch (NullReferenceException e)
			{
				// As in Unity, an exception in a click handler is logged and the frames go on: the
				// wait overlay (GameEvents.AlphaWait, after the request is sent) has no prefab here.
				Debug.LogException(e);
			}
		}

		[Fact]
		public void CardWarehouseExpansionTakesItsGemsAndIsKeptOnThePlayer()
		{
			var player = Game.NewPlayer();
			int cost = VariableTable.EachExpandCardWarehouseRequireSoulGemAmount, gems = Game.Items().GetSoulGem();
			int buys = (VariableTable.MaxCardWarehouse - VariableTable.DefaultCardWarehouse) / VariableTable.EachExpandCardWarehouse;

			// Each expansion takes its gems: one the gems left can't pay is refused.
			for (int i = 0; i < gems / cost; i++)
				Assert.True(Game.Await<bool>(done => Game.Service<StoreService>().BuyWarehouse(Warehouse.Card, done)));
			Assert.False(Game.Await<bool>(done => Game.Service<StoreService>().BuyWarehouse(Warehouse.Card, done)));
			Assert.Equal(gems % cost, Game.Items().GetSoulGem());
			// With gems bought for one more, the expansions go up to max_card_warehouse and the one past it is refused.
			while (Game.Items().GetSoulGem() < (buys - gems / cost + 1) * cost)
				Game.Await<IABItemPurchaseResultProto>(done => Game.Service<IABSQLService>().BuyGem(new IABItemPurchaseProto { Sku = "gem_pack_2", OrderId = Guid.NewGuid().ToString("N") }, (e, r) => done(r)));
			for (int i = gems / cost; i < buys; i++)
				Assert.True(Game.Await<bool>(done => Game.Service<StoreService>().BuyWarehouse(Warehouse.Card, done)));
			Assert.False(Game.Await<bool>(done => Game.Service<StoreService>().BuyWarehouse(Warehouse.Card, done)));

			var pack = new AccountsProto.Pack { Id = player.Id, Account = player.Account, Salt = player.Salt };
			var back = Game.Await<PlayerData>(done => Game.Service<AuthService>().LoginQuick(pack, done));
			Assert.Equal(player.ExpandCardWarehouse + buys * VariableTable.EachExpandCardWarehouse, back.ExpandCardWarehouse);
			Assert.Equal(player.ExpandItemWarehouse, back.ExpandItemWarehouse);
		}

		[Fact]
		public void PurchasesAnswerOwnedRecordsAndAnUnknownShopAnswersNull()
		{
			Game.NewPlayer();

			Assert.Null(Game.Await<IPlayerResource[]>(done => Game.Service<StoreService>().BuyCommodity(999, done)));

			var mapped = AService.FilterPlayerResources(new DataProto[] { new OwnCardProto { Id = 1, CardId = 10000001 }, new ShopCommodityProto(), new OwnItemProto { Id = 2, ItemId = 30300004, Count = 3 } });
			Assert.Equal(2, mapped.Length);
			Assert.Equal(10000001, Assert.IsType<OwnCardData>(mapped[0]).CardItem.id);
			Assert.Equal(3, Assert.IsType<OwnItemData>(mapped[1]).Count);
		}
	}
}
