using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CardDefense;
using UnityEngine;
using Xunit;

namespace CardDefense.Tests
{
	public class PetTests
	{
		/// <summary>A new player's farm plots, loaded into the pet collection.</summary>
		static PetCollection NewFarm()
		{
			Game.NewPlayer();
			var pets = Game.Collection<PetCollection>();
			pets.ResetAll(new List<PetProto>());
			var load = pets.NetworkLoad();
			Assert.True(Game.Run(() => load.state == Network.Frame.State.Done));
			return pets;
		}

		/// <summary>The pets the server keeps, read back by the collection's own get.</summary>
		static List<PetProto> Kept(PetCollection pets)
		{
			return Game.Await<List<PetProto>>(done => { pets.ReLoadPet(done); return null; });
		}

		[Fact]
		public void SeedFeedAndHarvestAPlot()
		{
			var pets = NewFarm();
			var seed = DataTable<TrainTable, TrainTable.Item>.Instance.GetData(30700003);
			var food = DataTable<TrainTable, TrainTable.Item>.Instance.GetData(30700001);
			int start = VariableTable.GetSystemValue<int>("happiness_start");

			// The seeding screen fills the plot's record with the seed and sends it: a seed not held plants nothing.
			var plot = pets.GetPetData(1);
			plot.happinessCurrent = start;
			plot.petColor = (PetProto.PetColor)seed.color;
			plot.petType = PetProto.PetType.Immature;
			plot.ItemId = seed.id;
			Assert.Equal(new[] { 1 }, Game.Await<List<int>>(done => { pets.CreatePet(new List<PetProto> { plot }, done); return null; }));
			Assert.Equal(0, Kept(pets).Single(p => p.petId == 1).ItemId);
			Assert.Equal(1, Game.Await<int>(done => { pets.BuyPetItem(seed.id, done); return null; }));
			long before = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			var notCreated = Game.Await<List<int>>(done => { pets.CreatePet(new List<PetProto> { plot }, done); return null; });
			Assert.Empty(notCreated);
			Assert.Equal(0, Game.Items().Count(seed.id));
			var kept = Kept(pets).Single(p => p.petId == 1);
			Assert.Equal(seed.id, kept.ItemId);
			Assert.Equal(PetProto.PetColor.Red, kept.petColor);
			// Pet.SetPetInfo reads a loaded plot's times as epoch seconds.
			Assert.InRange(kept.createTimeTicks, before, DateTimeOffset.UtcNow.ToUnixTimeSeconds());
			Assert.Equal(kept.createTimeTicks + (long)(seed.growTime * 60), kept.bigTimeTicks);

			// Feeding names only the plot and the food, one entry a feed, and takes the food: none held feeds nothing.
			var feeds = Enumerable.Range(0, (180 - start) / (int)food.fullHappiness).Select(i => new PetProto { petId = 1, ItemId = food.id }).ToList();
			Assert.Empty(Game.Await<List<int>>(done => { pets.FeedFood(feeds, done); return null; }));
			feeds.ForEach(f => Assert.Equal(1, Game.Await<int>(done => { pets.BuyPetItem(food.id, done); return null; })));
			var fed = Game.Await<List<int>>(done => { pets.FeedFood(feeds, done); return null; });
			Assert.Equal(feeds.Select(f => 1), fed);
			Assert.Equal(0, Game.Items().Count(food.id));
			Assert.Equal(seed.id, pets.GetPetData(1).ItemId);
			// Fed from happiness_start, the pet reaches the top harvest band (180, PanelTrain.cs:1199).
			Assert.Equal(start + feeds.Count * food.fullHappiness, pets.GetPetData(1).happinessCurrent);
			Assert.True(pets.GetPetData(1).happinessCurrent >= 180);
			Assert.Equal(pets.dataCount, Kept(pets).Count);

			int ap = Game.Items().GetActionPoint();
			var player = DataCollectionFactory.CurrentPlayerData;
			player.ActionPoint = ap + 5;
			var harvested = Game.Await<List<int>>(done => { pets.Harvesting(new List<PetProto> { pets.GetPetData(1) }, done); return null; });
			Assert.Equal(new[] { 1 }, harvested);
			// "addAP" is the player's new total as the server keeps it.
			Assert.Equal(ap, player.ActionPoint);
		}

		[Fact]
		public void FarmKeepsItsBackgroundAndContainerAndSellsSeeds()
		{
			var pets = NewFarm();
			var seedShop = DataTable<ShopTable, ShopTable.Item>.Instance.GetData(3);
			int cash = Game.Items().Count(seedShop.costId);
			long before = DateTime.Now.Ticks;

			Assert.Equal(1, Game.Await<int>(done => { pets.SetBackground(30700004, done); return null; }));
			Assert.Equal(1, Game.Await<int>(done => { pets.SetContainner(30700002, done); return null; }));
			Assert.Equal(1, Game.Await<int>(done => { pets.BuyPetItem(seedShop.CommodityId, done); return null; }));
			var farm = Game.Await<FarmProto>(done => { pets.GetFarm(done); return null; });
			// PanelTrain.InitSceneLvExp looks the farm's level up in db_trainexp.
			Assert.NotNull(DataTable<TrainExpTable, TrainExpTable.Item>.Instance.GetData(farm.SceneLevel));

			Assert.Equal(30700004, farm.currentBackground);
			Assert.Equal(30700002, farm.currentContainer);
			Assert.InRange(DropTreasure.DropSeed, before, DateTime.Now.Ticks);
			var items = Game.Items();
			Assert.Equal(seedShop.stackPerPackage, items.Count(seedShop.CommodityId));
			Assert.Equal(cash - seedShop.costAmount, items.Count(seedShop.costId));

			// The farm screen's request preloads each held seed's drop icons; this seed's drop2 is 0, no drop.
			var train = new GameObject("PanelTrain").AddComponent<PanelTrain>();
			var request = (System.Collections.IEnumerator)typeof(PanelTrain).GetMethod("OnRequest", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(train, null);
			request.MoveNext();
		}

		[Fact]
		public void EveryPetColourAndStageTheGameUsesSurvivesTheWire()
		{
			var sent = new ClientResponseProto { CurrentResult = ClientResponseProto.Result.Success };
			var colours = new[] { PetProto.PetColor.Red, PetProto.PetColor.Black, PetProto.PetColor.Green, PetProto.PetColor.Blue, PetProto.PetColor.White };
			var stages = new[] { PetProto.PetType.Seed, PetProto.PetType.Young, PetProto.PetType.Big, PetProto.PetType.Ripe, PetProto.PetType.Dead };
			for (int i = 0; i < colours.Length; i++)
				sent.GetMissingDataList().Add(new PetProto { petId = i + 1, petColor = colours[i], petType = stages[i] });

			var stream = new MemoryStream();
			SerialUtils.ProtoBufSerialize(stream, sent);
			stream.Position = 0;
			var back = SerialUtils.ProtoBufDeserialize<ClientResponseProto>(stream).ConvertDataList<PetProto>();

			Assert.Equal(colours, back.Select(p => p.petColor));
			Assert.Equal(stages, back.Select(p => p.petType));
		}
	}
}
