/*
 * Shares player and placement helpers with other tests and checks formations: saving through
 * FormationCollection and reloading, the group aliases FormationProto keeps, the team views, the
 * serialized group number, and ExampleSort's ordering. Differently named groups can share slots:
 * Team1, One and Support read the same positions, as do Six, Pvp, LongBattle and Team6.
 */
using System.IO;
using System.Linq;
using CardDefense;
using Xunit;

namespace CardDefense.Tests
{
	/// <summary>Steps the map, battle, PvP and formation tests share.</summary>
	static class Play
	{
		/// <summary>Runs frames until every request sent so far has had its answer.</summary>
		public static void Settle()
		{
			Assert.True(Game.Run(() => Network.Instance.IsDone), "requests still unanswered");
		}

		/// <summary>A new player who chose the first lead (its card given by record.guild), cards and formation loaded as at login.</summary>
		public static OwnCardData PlayerWithLead()
		{
			Game.NewPlayer();
			Game.Await<OwnCardData[]>(done => Game.Service<PlayerService>().RecordGuild(1, done));
			Game.Collection<OwnCardCollection>().Load();
			Game.Collection<FormationCollection>().Load();
			Settle();
			return Game.Collection<OwnCardCollection>().Get();
		}

		/// <summary>Puts the card at a group's slot through the collection, as the formation screen does.</summary>
		public static void Place(FormationGroup group, int order, OwnCardData card)
		{
			// The lambda returns null to fit Game.Await's Func<Action<T>, object>; a false answer
			// fails the placement.
			Assert.True(Game.Await<bool>(done => { Game.Collection<FormationCollection>().SavePosition(group, order, card, done); return null; }));
		}
	}

	public class FormationTests
	{
		[Fact]
		public void SavedPositionAndMasterGroupComeBackFromTheServerAndMakeTheLeader()
		{
			var card = Play.PlayerWithLead();
			var formation = Game.Collection<FormationCollection>();

			Play.Place(FormationGroup.Six, 1, card);
			Play.Place(FormationGroup.Team1, 3, card);
			Assert.True(Game.Await<bool>(done => { formation.SaveMasterGroup(FormationGroup.Six, done); return null; }));
			// Six prints as one of its other names; the server gets the contract name.
			var sent = new MemoryStream();
			// Calling the last request's own requestCallback re-encodes it into this stream, so
			// the sent parameters can be read.
			Network.lastRequestFrame.requestStream = sent;
			Network.lastRequestFrame.requestCallback(Network.lastRequestFrame);
			Assert.Equal("Six", SerialUtils.ProtoBufDeserialize<ClientRequestProto>(new MemoryStream(sent.ToArray())).Parameters["groupName"]);
			// Clearing the formation makes Load fill it afresh from the server.
			formation.Set(null);
			formation.Load();
			Play.Settle();

			Assert.Equal(card.Id, formation.Get().GetPosition(FormationGroup.Team1, 3));
			Assert.Equal(card.Id, formation.Get().GetPosition(FormationGroup.One, 3));
			Assert.Equal(FormationGroup.Six, formation.MasterGroup);
			Assert.Equal(card.Id, formation.Leader.Id);
			Assert.Same(card, formation.GetPosition(FormationGroup.Six, 1));
		}

		[Fact]
		public void PositionsAreKeptPerGroupUnderEveryGroupNameAndClearedFromAllGroups()
		{
			var proto = new FormationProto();
			proto.SetPosition(FormationGroup.Team1, 1, 11);
			proto.SetPosition(FormationGroup.Pvp, 4, 11);
			proto.SetPosition(FormationGroup.LongBattle, 2, 22);
			proto.SetPosition(FormationGroup.Unkown, 1, 33);

			Assert.Equal(11, proto.positionOne1RefId);
			Assert.Equal(11, proto.GetPosition(FormationGroup.Support, 1));
			Assert.Equal(11, proto.positionSix4RefId);
			Assert.Equal(22, proto.GetPosition(FormationGroup.Six, 2));
			Assert.Equal(0, proto.GetPosition(FormationGroup.None, 1));

			// Card 11 held two slots, Team1 1 and Pvp 4; MatchAndClearPosition clears both and
			// returns two entries.
			Assert.Equal(2, proto.MatchAndClearPosition(11).Count);
			Assert.False(proto.ContainPosition(11));
			Assert.True(proto.ContainPosition(22));
		}

		[Fact]
		public void TeamListAndTeamDicNameTheLongBattleTeamAndNothingForUnkown()
		{
			var card = Play.PlayerWithLead();
			var formation = Game.Collection<FormationCollection>();
			Play.Place(FormationGroup.LongBattle, 3, card);

			Assert.Equal(new[] { card }, formation.GetTeamList(FormationGroup.LongBattle));
			Assert.Same(card, formation.GetTeamDic(FormationGroup.Team6)[3]);
			// Slot 1 of that team holds nothing, so the dictionary gives null there.
			Assert.Null(formation.GetTeamDic(FormationGroup.Team6)[1]);
			Assert.Empty(formation.GetTeamList(FormationGroup.Team2));
			// Unkown names no team, so both views give null rather than an empty list.
			Assert.Null(formation.GetTeamList(FormationGroup.Unkown));
			Assert.Null(formation.GetTeamDic(FormationGroup.Unkown));
			// The lead card also stays where record.guild keeps it, (World, 1).
			Assert.Equal(new[] { FormationGroup.One, FormationGroup.Six }, formation.GetCharacterStayGroups(card.Id));
		}

		[Fact]
		public void PositionGroupKeepsItsWireNumberThroughTheSerializer()
		{
			var model = new ProtoBufSerializer();
			foreach (var group in new[] { FormationGroup.Team1, FormationGroup.LongBattle })
			{
				using (var stream = new MemoryStream())
				{
					model.Serialize(stream, new FormationPositionProto { Group = group, Order = 2, OwnCardId = 5 });
					stream.Position = 0;
					var back = (FormationPositionProto)model.Deserialize(stream, null, typeof(FormationPositionProto));
					// Comparing as int checks the group number written to the stream, not just the
					// enum name.
					Assert.Equal((int)group, (int)back.Group);
					Assert.Equal(5, back.OwnCardId);
				}
			}
		}

		[Fact]
		public void ListSortPutsHigherFilterLevelsFirstAndValuesAscendingWithinALevel()
		{
			var sort = new UnityEngine.GameObject("Sort").AddComponent<ExampleSort>();
			sort.onFetchElementValue = t => int.Parse(t.name);
			// Trace: "7" passes levels 2 and 1, "5" and "3" pass level 1 only, "1" passes neither;
			// higher levels sort first and values rise within a level, giving 7, 3, 5, 1.
			sort.SetFilterLevel(1, t => t.name != "1");
			sort.SetFilterLevel(2, t => t.name == "7");
			var list = new[] { "5", "1", "7", "3" }.Select(n => new UnityEngine.GameObject(n).transform).ToList();
			list.Sort(sort.onComparison);
			Assert.Equal(new[] { "7", "3", "5", "1" }, list.Select(t => t.name));
		}
	}
}
