using System;
using System.Collections.Generic;
using System.Linq;
using CardDefense;
using UnityEngine;
using Xunit;

namespace CardDefense.Tests
{
	public class ItemTests
	{
		/// <summary>A new player who bought the shop row's item, with the owned items loaded as the game loads them.</summary>
		static OwnItemCollection PlayerWithItemFromShop(int shopId)
		{
			Game.NewPlayer();
			Assert.NotNull(Game.Await<IPlayerResource[]>(done => Game.Service<StoreService>().BuyCommodity(shopId, done)));
			var items = Game.Collection<OwnItemCollection>();
			items.ResetAll(new List<OwnItemData>());
			var load = items.Load();
			Assert.True(Game.Run(() => load.state == Network.Frame.State.Done));
			return items;
		}

		/// <summary>The props screen's use button: ItemBaffAbilityCollection.Use, until its callback.</summary>
		static bool Use(int itemId)
		{
			bool? used = null;
			try
			{
				Game.Collection<ItemBaffAbilityCollection>().Use(itemId, r => used = r);
			}
			catch (NullReferenceException e)
			{
				// As in Unity, an exception in a click handler is logged and the frames go on: the
				// wait overlay (GameEvents.AlphaWait, after the request is sent) has no prefab here.
				Debug.LogException(e);
			}
			Assert.True(Game.Run(() => used != null));
			return used.Value;
		}

		[Fact]
		public void UsingAPotionSpendsOneAndRecoversActionPoints()
		{
			var items = PlayerWithItemFromShop(2);
			var potion = DataTable<ShopTable, ShopTable.Item>.Instance.GetData(2).Commodity;
			var player = DataCollectionFactory.CurrentPlayerData;
			int ap = player.ActionPoint;

			Assert.True(Use(potion.id));

			Assert.Equal(0, items.Count(potion.id));
			Assert.Equal(ap + (int)potion.value, player.ActionPoint);
			items.Find(d => d.ItemId == potion.id).Count = 1;
			Assert.False(Use(potion.id));
			Assert.Equal(ap + (int)potion.value, player.ActionPoint);
			items = Game.Items();
			Assert.Equal(0, items.Count(potion.id));
			Assert.Equal(ap + (int)potion.value, player.ActionPoint);
		}

		[Fact]
		public void AnItemWithALimitIsCappedAtTheLimitByTheCountAfterAdding()
		{
			Game.NewPlayer();
			var items = Game.Items();
			int ap = (int)CommonItems.ActionPoint;
			int limit = (int)VariableTable.GetCommonItemLimitAmount(ap);

			items.Increment(ap, limit - 1 - items.Count(ap));
			items.Increment(ap, 2);

			Assert.Equal(limit, items.Count(ap));
		}

		[Fact]
		public void UsedBuffIsListedByTheBuffLoad()
		{
			PlayerWithItemFromShop(4);
			var buffItem = DataTable<ShopTable, ShopTable.Item>.Instance.GetData(4).Commodity;
			var buffs = Game.Collection<ItemBaffAbilityCollection>();

			Assert.True(Use(buffItem.id));
			buffs.ResetAll(new List<ItemBaffAbilityData>());
			var load = buffs.Load();
			Assert.True(Game.Run(() => load.state == Network.Frame.State.Done));

			var buff = buffs.ToList().Single();
			Assert.Equal(buffItem.subType, buff.Ability);
			Assert.Equal(buffItem.timeValue, buff.Interval);
			Assert.NotNull(ItemBaffAbilityCollection.GetBaffFactor((ItemBaffType)buffItem.subType));
		}
	}
}
