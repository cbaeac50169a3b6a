/*
 * Checks what login loads from the server. LoadAll counts pending loads in
 * DataCollectionFactory.FrameCount, which is 0 again once IsDone holds. The second test grants the
 * lead role's cards through RecordGuild, then confirms fresh loads and a quick login return the
 * cards, the leader position and the guild.
 */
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
			// Clearing the formation first makes the non-null Get after LoadAll proof that the
			// load filled it.
			formation.Set(null);

			DataCollectionFactory.Instance.LoadAll();
			Assert.True(DataCollectionFactory.FrameCount > 0);
			Assert.True(Game.Run(() => DataCollectionFactory.IsDone), "the loads did not finish");

			Assert.NotNull(formation.Get());
			Assert.Equal(0, DataCollectionFactory.FrameCount);
		}

		[Fact]
		public void RecordGuildForANewPlayerGivesTheLeadRoleCardsAndTheNextLoginHasThemTheLeaderAndTheGuild()
		{
			var player = Game.NewPlayer();
			var lead = SelectLeadRoleTable.Instance.GetData(1);
			var cards = Game.Await<OwnCardData[]>(done => Game.Service<PlayerService>().RecordGuild(lead.id, done));

			// The answer lists the leader card first, then the deployer bonus cards in their
			// array's order.
			Assert.Equal(new[] { lead.GetLeaderCardItem().id }.Concat(lead.GetDeployerBonusCardIdArray()), cards.Select(c => c.CardId));
			var leader = cards[0];
			Assert.True(Game.Collection<PlayerCollection>().AddItem(leader));
			Assert.Contains(leader, Game.Collection<OwnCardCollection>().ToList());

			// The server keeps the cards, the leader at (World, 1) and the guild: the next login's loads give them back.
			var owned = Game.Collection<OwnCardCollection>();
			var formation = Game.Collection<FormationCollection>();
			owned.Load();
			formation.Load();
			Play.Settle();
			Assert.Contains(owned.ToList(), c => c.Id == leader.Id && c.CardId == leader.CardId);
			Assert.Equal(leader.Id, formation.Get().GetPosition(FormationGroup.World, 1));
			var pack = new AccountsProto.Pack { Id = player.Id, Account = player.Account, Salt = player.Salt };
			Assert.Equal(lead.color, Game.Await<PlayerData>(done => Game.Service<AuthService>().LoginQuick(pack, done)).Guild);
		}
	}
}
