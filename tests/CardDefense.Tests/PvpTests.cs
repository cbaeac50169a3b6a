/*
 * Checks PvP matchmaking and battle records. A rival player is made with a lead card in the first
 * team, then the current player switches to a new one who asks for rivals and fights.
 * PanelPVP.piace holds the current player's rank as GetRivals fills it in, so the tests reset it
 * or read it only after that call.
 */
using System.Collections.Generic;
using System.Linq;
using CardDefense;
using Xunit;

namespace CardDefense.Tests
{
	public class PvpTests
	{
		/// <summary>Another player with the lead card at slot 2 of the first team, then a new current player.</summary>
		static PlayerData Rival(out OwnCardData card)
		{
			card = Play.PlayerWithLead();
			Play.Place(FormationGroup.Team1, 2, card);
			// The rival is read before NewPlayer replaces the current player.
			var rival = DataCollectionFactory.CurrentPlayerData;
			Game.NewPlayer();
			return rival;
		}

		[Fact]
		public void RivalsAreOtherPlayersWithTheirTeamAndTheFightRankIsSet()
		{
			OwnCardData card;
			var rival = Rival(out card);
			// A player with no team (no lead chosen) is not offered.
			var teamless = DataCollectionFactory.CurrentPlayerData;
			Game.NewPlayer();
			// Set to -1 so the rank check below uses the value GetRivals fetches.
			PanelPVP.piace = -1;

			var rivals = Game.Await<List<PvpProto>>(done => { Game.Collection<PvpCollection>().GetRivals(done); return null; });

			Assert.DoesNotContain(rivals, r => r.rivalPlayer.Id == teamless.Id);
			var found = rivals.Single(r => r.rivalPlayer.Id == rival.Id);
			// Only slot 2 was filled, so slot 3 comes back empty.
			Assert.Null(found.card3);
			Assert.Equal(card.CardId, found.card2.MappingGet<OwnCardData>().CardId);
			// The rival joined first and ranks above the player.
			Assert.InRange(found.piace, 1, PanelPVP.piace - 1);
		}

		[Fact]
		public void BattlesAgainstARivalAreRecordedWithTheirOutcome()
		{
			OwnCardData card;
			var rival = Rival(out card);
			var pvp = Game.Collection<PvpCollection>();
			int theirs = Game.Await<List<PvpProto>>(done => { pvp.GetRivals(done); return null; }).Single(r => r.rivalPlayer.Id == rival.Id).piace;
			int mine = (int)PanelPVP.piace;

			// An id of -1 names no rival, and the start answers 0.
			Assert.Equal(0, Game.Await<int>(done => { pvp.BattleStart((int)FormationGroup.Team1, -1, done); return null; }));
			foreach (bool victory in new[] { false, true })
			{
				Assert.Equal(1, Game.Await<int>(done => { pvp.BattleStart((int)FormationGroup.Team1, rival.Id, done); return null; }));
				Assert.NotNull(Game.Await<List<DataProto>>(done => { pvp.BattleFinished(victory, done); return null; }));
			}
			var records = Game.Await<List<BattleRecordProto>>(done => { pvp.GetBattleRecord(done); return null; });

			Assert.Equal(new[] { false, true }, records.Select(r => r.IsWin));
			Assert.All(records, r => Assert.Equal(rival.NickName, r.Name));
			Assert.All(records, r => Assert.Equal(card.CardId, r.leaderId));
			// A loss gives no rank change. The win gives the gap between the two ranks: a player
			// at rank 5 beating rank 2 moves up by 3.
			Assert.Equal(new[] { 0, mine - theirs }, records.Select(r => r.rankUp));
			// The win over the better-ranked rival swapped the two ranks.
			var after = Game.Await<List<PvpProto>>(done => { pvp.GetRivals(done); return null; });
			Assert.Equal(new long[] { theirs, mine }, new long[] { PanelPVP.piace, after.Single(r => r.rivalPlayer.Id == rival.Id).piace });
		}
	}
}
