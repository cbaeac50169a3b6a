using System.Linq;
using CardDefense;
using Xunit;

namespace CardDefense.Tests
{
	public class EnterGameTests
	{
		[Fact]
		public void LoadAllFillsTheCollectionsFromTheServer()
		{
			Game.NewPlayer();
			var formation = Game.Collection<FormationCollection>();
			formation.Set(null);

			DataCollectionFactory.Instance.LoadAll();
			Assert.True(DataCollectionFactory.FrameCount > 0);
			Assert.True(Game.Run(() => DataCollectionFactory.IsDone), "the loads did not finish");

			Assert.NotNull(formation.Get());
			Assert.Equal(0, DataCollectionFactory.FrameCount);
		}

		[Fact]
		public void RecordGuildForANewPlayerGivesTheLeadRoleCardAndItJoinsTheOwnedCards()
		{
			Game.NewPlayer();
			var lead = SelectLeadRoleTable.Instance.GetData(1);
			var cards = Game.Await<OwnCardData[]>(done => Game.Service<PlayerService>().RecordGuild(lead.id, done));

			var leader = Assert.Single(cards);
			Assert.Equal(lead.GetLeaderCardItem().id, leader.CardId);
			Assert.True(Game.Collection<PlayerCollection>().AddItem(leader));
			Assert.Contains(leader, Game.Collection<OwnCardCollection>().ToList());

			// The server keeps the card: the owned-cards load at the next login gives it back.
			var owned = Game.Collection<OwnCardCollection>();
			var frame = owned.Load();
			Assert.True(Game.Run(() => frame.isDone), "ownCards/get.all got no answer");
			Assert.Contains(owned.ToList(), c => c.Id == leader.Id && c.CardId == leader.CardId);
		}
	}
}
