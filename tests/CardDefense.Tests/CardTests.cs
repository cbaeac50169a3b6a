/*
 * Drives the card services against the game server and checks each outcome by reading the server's
 * state back. Most tests start from NewPlayerWithCards, make one service call, then compare a
 * reload or item counts from Game.Items with values taken before the call. BuyMaterial must run
 * before an evolution or making, since those calls consume the alchemy row's first material.
 * Refused calls must answer null or false and leave the kept card as it was.
 */
using System.Collections.Generic;
using System.Linq;
using CardDefense;
using Xunit;

namespace CardDefense.Tests
{
	public class CardTests
	{
		/// <summary>A new player given n starting cards (the nickname page's record.guild of lead 2, one card), loaded as the game loads them.</summary>
		static List<OwnCardData> NewPlayerWithCards(int n)
		{
			// Game.NewPlayer starts the server and game on first use and makes the new player the
			// current one, so the record.guild calls below act for it.
			Game.NewPlayer();
			for (int i = 0; i < n; i++)
				Assert.NotNull(Game.Await<OwnCardData[]>(done => Game.Service<PlayerService>().RecordGuild(2, done)));
			// The list comes from the server's load, not from the record.guild answers, so its
			// indexes follow the load's order.
			return Reload();
		}

		/// <summary>The owned cards as the server keeps them, read back by the collection's own load.</summary>
		static List<OwnCardData> Reload()
		{
			var cards = Game.Collection<OwnCardCollection>();
			var frame = cards.Load();
			Assert.True(Game.Run(() => frame.state == Network.Frame.State.Done));
			return cards.ToList();
		}

		/// <summary>Buys the alchemy row's first material from the shop row that sells it.</summary>
		static void BuyMaterial(AlchemyTable.Item row)
		{
			// First throws when no shop row sells the material, so the test fails here rather than
			// at the alchemy call.
			var shop = DataTable<ShopTable, ShopTable.Item>.Instance.GetValueList().First(r => r.CommodityId == row.mixobj1Idcode);
			Assert.NotNull(Game.Await<IPlayerResource[]>(done => Game.Service<StoreService>().BuyCommodity(shop.id, done)));
		}

		[Fact]
		public void StrengthenUsesUpTheMaterialsAndKeepsTheMainCardsExpAndLevel()
		{
			var cards = NewPlayerWithCards(3);
			var main = cards[0].CardItem;
			var exps = DataTable<CardExpTable, CardExpTable.Item>.Instance;
			// Sums the experience each material card gives the main card under RecycleExpTable's
			// rule; GetGainingLevels turns that sum into levels gained and puts the leftover in
			// remain.
			int remain, levels = exps.GetGainingLevels(main, cards.Skip(1).Sum(m => DataTable<RecycleExpTable, RecycleExpTable.Item>.Instance.GetAdditionExpFollowVarTableRule(m.CardItem, main)), out remain);
			// The expected exp is the new level's target minus remain: a target of 100 with remain
			// 30 means the kept card must show 70.
			int lv = main.lv, exp = exps.GetTargetExp(main.lv + levels, main.rarity) - remain, gold = Game.Items().Count(30300004);

			bool committed = false, done = false;
			Game.Service<AlchemyService>().PlayStrengthen(cards[0], cards.Skip(1).ToArray(), (r, s) => { committed = r; done = true; });
			Assert.True(Game.Run(() => done));

			Assert.True(committed);
			// Single fails if either material card is still held, proving both were used up.
			var kept = Reload().Single();
			Assert.Equal(cards[0].Id, kept.Id);
			Assert.Equal(lv + levels, kept.Lv);
			Assert.Equal(exp, kept.Exp);
			// The gold the screen charges: the main card's level times the materials times alchemy_material_per_cost.
			Assert.Equal(gold - lv * 2 * VariableTable.AlchemyMaterialPerCost, Game.Items().Count(30300004));
			// A rarity above 7 levels on the star7 column, as GetTargetExp reads it.
			Assert.Equal(1, exps.GetGainingLevels(new CardTable.Item { lv = 1, rarity = 8 }, exps.GetTargetExp(1, 8)));
		}

		[Fact]
		public void EvolveTakesTheRowsMaterialsAndPriceAndGivesTheOutCardForTheMainCard()
		{
			var main = NewPlayerWithCards(1)[0];
			var row = DataTable<AlchemyTable, AlchemyTable.Item>.Instance.GetData(2);
			BuyMaterial(row);
			int price = Game.Items().Count(row.priceItemid);

			var evolved = Game.Await<OwnCardData>(done => Game.Service<AlchemyService>().PlayEvolution(row.id, main, done));

			Assert.Equal(row.outcardId, evolved.CardId);
			// The evolved card replaces the main card: only its id is left on the server.
			Assert.Equal(new[] { evolved.Id }, Reload().Select(c => c.Id));
			Assert.Equal(0, Game.Items().Count(row.mixobj1Idcode));
			Assert.Equal(price - row.price, Game.Items().Count(row.priceItemid));
		}

		[Fact]
		public void MakingTakesTheMaterialsAndGivesTheAlchemyRowsOutCard()
		{
			NewPlayerWithCards(1);
			var row = DataTable<AlchemyTable, AlchemyTable.Item>.Instance.GetData(1);
			BuyMaterial(row);

			var made = Game.Await<IPlayerResource>(done => Game.Service<AlchemyService>().PlayMaking(row.id, done));

			// IsType fails unless the answer is exactly an OwnCardData.
			var card = Assert.IsType<OwnCardData>(made);
			Assert.Equal(row.outcardId, card.CardId);
			Assert.Contains(Reload(), c => c.Id == card.Id && c.CardId == row.outcardId);
			Assert.Equal(0, Game.Items().Count(row.mixobj1Idcode));
		}

		[Fact]
		public void SoldCardsAreGoneFromTheServerAndPayTheirSellPrice()
		{
			var cards = NewPlayerWithCards(2);

			bool sold = false, done = false;
			IPlayerResource[] paid = null;
			Game.Service<StoreService>().Sell(new[] { cards[1].Id }, (r, res) => { sold = r; paid = res; done = true; });
			Assert.True(Game.Run(() => done));

			Assert.True(sold);
			// The payment must be one OwnItemData whose Count is the sell price of the item the
			// card's row relates to.
			Assert.Equal(ItemTable.GetSellPrice(cards[1].CardItem.GetRelateItem().id), Assert.IsType<OwnItemData>(paid.Single()).Count);
			Assert.Equal(new[] { cards[0].Id }, Reload().Select(c => c.Id));
		}

		[Fact]
		public void LockIsKeptOnTheServer()
		{
			var card = NewPlayerWithCards(1)[0];

			Assert.True(Game.Await<bool>(done => Game.Service<OwnCardService>().SaveLock(card.Id, true, done)));

			Assert.True(Reload().Single().Locked);
		}

		[Fact]
		public void EquippedWeaponIsLinkedToTheCharacterOnLoad()
		{
			var characters = NewPlayerWithCards(2);
			var character = characters[0];
			BuyMaterial(DataTable<AlchemyTable, AlchemyTable.Item>.Instance.GetData(1));
			var weapon = (OwnCardData)Game.Await<IPlayerResource>(done => Game.Service<AlchemyService>().PlayMaking(1, done));

			Assert.True(Game.Await<bool>(done => Game.Service<OwnCardService>().SaveCharacterEquip(character.Id, weapon.Id, CharacterEquip.Weapon, done)));
			// A weapon the player doesn't hold is refused.
			Assert.False(Game.Await<bool>(done => Game.Service<OwnCardService>().SaveCharacterEquip(character.Id, 424242, CharacterEquip.Weapon, done)));

			var cards = Reload();
			var loaded = cards.Single(c => c.Id == character.Id);
			Assert.Equal(weapon.Id, loaded.Equip1RefId);
			Assert.Equal(weapon.Id, loaded.Equip(CharacterEquip.Weapon).Id);
			// Put on the other character, the weapon leaves the first one's card item too.
			Assert.True(cards.Single(c => c.Id == characters[1].Id).Equip(CharacterEquip.Weapon, loaded.Equip(CharacterEquip.Weapon)));
			Assert.Equal(0, loaded.Equip1RefId);
			Assert.Null(loaded.CardItem.GetEquip(CharacterEquip.Weapon));
		}

		[Fact]
		public void RefusedCardRequestsAnswerNothingDone()
		{
			var card = NewPlayerWithCards(1)[0];

			// Alchemy id 999 is refused; the PlayMaking call next is refused because no material
			// was bought.
			Assert.Null(Game.Await<OwnCardData>(done => Game.Service<AlchemyService>().PlayEvolution(999, card, done)));
			Assert.Null(Game.Await<IPlayerResource>(done => Game.Service<AlchemyService>().PlayMaking(1, done)));
			bool? sold = null;
			// card.Id + 1 is a card this player doesn't hold; sold starts null so the wait ends on
			// any answer.
			Game.Service<StoreService>().Sell(new[] { card.Id + 1 }, (r, res) => sold = r);
			Assert.True(Game.Run(() => sold != null));
			Assert.False(sold.Value);
			Assert.False(Game.Await<bool>(done => Game.Service<OwnCardService>().SaveLock(0, true, done)));

			var kept = Reload().Single();
			Assert.Equal(card.CardId, kept.CardId);
			Assert.False(kept.Locked);
		}

		[Fact]
		public void ListItemGivesBackAMonsterRecordAsACardRecord()
		{
			var monster = new MonsterTable.Item();
			var item = new UnityEngine.GameObject("Item").AddComponent<UIItem>();
			item.ItemValue = monster;
			// Assert.Same shows the monster object itself comes back as a CardTable.Item; asking
			// for an ItemTable.Item gives null.
			Assert.Same(monster, item.GetItemValue<CardTable.Item>());
			Assert.Null(item.GetItemValue<ItemTable.Item>());
		}
	}
}
