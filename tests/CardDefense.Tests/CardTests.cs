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
			Game.NewPlayer();
			for (int i = 0; i < n; i++)
				Assert.NotNull(Game.Await<OwnCardData[]>(done => Game.Service<PlayerService>().RecordGuild(2, done)));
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

		[Fact]
		public void StrengthenUsesUpTheMaterialsAndAnswersTheSeed()
		{
			var cards = NewPlayerWithCards(3);
			var main = cards[0];

			bool committed = false;
			int seed = -1;
			bool done = false;
			Game.Service<AlchemyService>().PlayStrengthen(main, cards.Skip(1).ToArray(), (r, s) => { committed = r; seed = s; done = true; });
			Assert.True(Game.Run(() => done));

			Assert.True(committed);
			Assert.Equal((int)(main.Id % 1000), seed);
			Assert.Equal(new[] { main.Id }, Reload().Select(c => c.Id));
		}

		[Fact]
		public void EvolveTurnsTheMainCardIntoTheAlchemyRowsOutCard()
		{
			var main = NewPlayerWithCards(1)[0];
			var row = DataTable<AlchemyTable, AlchemyTable.Item>.Instance.GetData(2);

			var evolved = Game.Await<OwnCardData>(done => Game.Service<AlchemyService>().PlayEvolution(row.id, main, done));

			Assert.Equal(main.Id, evolved.Id);
			Assert.Equal(row.outcardId, evolved.CardId);
			Assert.Equal(row.outcardId, Reload().Single().CardId);
		}

		[Fact]
		public void MakingGivesTheAlchemyRowsOutCard()
		{
			var cards = NewPlayerWithCards(1);
			var row = DataTable<AlchemyTable, AlchemyTable.Item>.Instance.GetData(1);

			var made = Game.Await<IPlayerResource>(done => Game.Service<AlchemyService>().PlayMaking(row.id, done));

			var card = Assert.IsType<OwnCardData>(made);
			Assert.Equal(row.outcardId, card.CardId);
			Assert.Contains(Reload(), c => c.Id == card.Id && c.CardId == row.outcardId);
		}

		[Fact]
		public void SoldCardsAreGoneFromTheServer()
		{
			var cards = NewPlayerWithCards(2);

			bool sold = false, done = false;
			Game.Service<StoreService>().Sell(new[] { cards[1].Id }, (r, res) => { sold = r; done = true; });
			Assert.True(Game.Run(() => done));

			Assert.True(sold);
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
			var character = NewPlayerWithCards(1)[0];
			var weapon = (OwnCardData)Game.Await<IPlayerResource>(done => Game.Service<AlchemyService>().PlayMaking(1, done));

			Assert.True(Game.Await<bool>(done => Game.Service<OwnCardService>().SaveCharacterEquip(character.Id, weapon.Id, CharacterEquip.Weapon, done)));

			var loaded = Reload().Single(c => c.Id == character.Id);
			Assert.Equal(weapon.Id, loaded.Equip1RefId);
			Assert.Equal(weapon.Id, loaded.Equip(CharacterEquip.Weapon).Id);
		}

		[Fact]
		public void RefusedCardRequestsAnswerNothingDone()
		{
			var card = NewPlayerWithCards(1)[0];

			Assert.Null(Game.Await<OwnCardData>(done => Game.Service<AlchemyService>().PlayEvolution(999, card, done)));
			bool? sold = null;
			Game.Service<StoreService>().Sell(new[] { card.Id + 1 }, (r, res) => sold = r);
			Assert.True(Game.Run(() => sold != null));
			Assert.False(sold.Value);
			Assert.False(Game.Await<bool>(done => Game.Service<OwnCardService>().SaveLock(0, true, done)));

			var kept = Reload().Single();
			Assert.Equal(card.CardId, kept.CardId);
			Assert.False(kept.Locked);
		}
	}
}
