/*
 * Checks the awards calendar, daily gather quest rewards and the announcement, each for a new
 * player. Collections are cleared with Set(null) before Load, so what they then hold came from the
 * server. To act as a later day or month, a test edits the client's saved calendar record, saves
 * it with TestNetworkSave and waits for Network.Instance.IsDone before claiming again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CardDefense;
using Xunit;

namespace CardDefense.Tests
{
	public class CalendarTests
	{
		/// <summary>
		/// Fails with the message if Game.Run returns false before the frame is done.
		/// </summary>
		static void Wait(NetworkFrame frame)
		{
			Assert.True(Game.Run(() => frame.isDone), "no answer came");
		}

		/// <summary>
		/// The count must be 1, so Load must bring exactly one calendar record.
		/// </summary>
		static AwardsCalendarCollection LoadCalendar()
		{
			var calendar = Game.Collection<AwardsCalendarCollection>();
			calendar.Set(null);
			Wait(calendar.Load());
			Assert.Equal(1, calendar.dataCount);
			return calendar;
		}

		/// <summary>
		/// Type 0 claims today's gift and type 1 the streak gift; the tests take an empty list as
		/// nothing given.
		/// </summary>
		static List<DataProto> Claim(AwardsCalendarCollection calendar, int type)
		{
			return Game.Await<List<DataProto>>(done => { calendar.getReward(type, done); return null; });
		}

		[Fact]
		public void TodaysGiftOfTheMonthIsHandedOutAndTheClaimIsKept()
		{
			Game.NewPlayer();
			var calendar = LoadCalendar();
			Assert.Equal(DateTime.Now.Month, Game.Await<int>(done => { calendar.getMonth(done); return null; }));

			var gift = Claim(calendar, 0).OfType<OwnItemProto>().Single();

			Assert.Equal(30300004, gift.ItemId);
			Assert.Equal(100, gift.Count);
			Assert.Equal(1, calendar.GetRewardStep());
			Assert.Equal(DateTime.Now.Day, calendar.GetLastDay());
			// A reload must show the step as stored, not only as set on the client.
			Assert.Equal(1, LoadCalendar().GetRewardStep());
		}

		[Fact]
		public void TodaysGiftComesOnceADayAndClaimsOnFollowingDaysReachTheStreakGiftOnce()
		{
			Game.NewPlayer();
			var calendar = LoadCalendar();
			Claim(calendar, 0);

			Assert.Empty(Claim(calendar, 0));
			Assert.Empty(Claim(calendar, 1));
			Assert.Equal(1, LoadCalendar().GetRewardStep());
			// Gift 0 counts as got only after the streak gift is claimed below.
			Assert.False(calendar.GetIsGotGift(0));

			// The next day, as the client's saved record tells it: the last claim was yesterday.
			calendar.SetLastDay(DateTime.Now.AddDays(-1).Day);
			calendar.TestNetworkSave();
			Assert.True(Game.Run(() => Network.Instance.IsDone), "requests still unanswered");
			Assert.NotEmpty(Claim(calendar, 0));
			var month = GiftTable.Instance.GetData(DateTime.Now.Month);
			// The streak must equal the month's consecutiveItemDay1 before the type 1 claim gives
			// consecutiveItemId1.
			Assert.Equal(month.consecutiveItemDay1, calendar.GetConsecutiveDays());

			var streak = Claim(calendar, 1).OfType<OwnItemProto>().Single();
			Assert.Equal(month.consecutiveItemId1, streak.ItemId);
			Assert.Equal(month.consecutiveItemQuantity1, streak.Count);
			Assert.Empty(Claim(calendar, 1));
			Assert.True(LoadCalendar().GetIsGotGift(0));

			// Kept from last month, as the client's saved record tells it: this month's calendar starts
			// again as AwardsCalendarCollection.Reset leaves it, and today's gift comes again.
			calendar.Get().lastMonth = DateTime.Now.AddMonths(-1).Month;
			calendar.TestNetworkSave();
			Assert.True(Game.Run(() => Network.Instance.IsDone), "requests still unanswered");
			Assert.Equal(DateTime.Now.Month, Game.Await<int>(done => { calendar.getMonth(done); return null; }));
			Assert.Equal(0, calendar.GetRewardStep());
			Assert.Equal(1, calendar.GetConsecutiveDays());
			Assert.False(calendar.GetIsGotGift(0));
			Assert.NotEmpty(Claim(calendar, 0));
			Assert.Equal(1, LoadCalendar().GetRewardStep());
		}

		[Fact]
		public void DailyQuestProgressIsSavedAndItsRewardMerged()
		{
			Game.NewPlayer();
			var items = Game.Collection<OwnItemCollection>();
			items.Set(null);
			Wait(items.Load());
			var quests = Game.Collection<GatherQuestCollection>();
			quests.Set(null);
			// The flag count is saved with TestNetwork, and an Id above 0 shows that the server
			// stored the record.
			quests.SetQuestFlagCount(2, 1);
			quests.TestNetwork();
			Assert.True(Game.Run(() => quests.Get().Id > 0));

			quests.Set(null);
			Wait(quests.Load());
			Assert.Equal(1, quests.GetQuestFlagCount(2));

			int gold = items.Count(30300004);
			Action reward = () => { bool done = false; quests.GetReward(2, () => done = true); Assert.True(Game.Run(() => done)); };
			// At flag count 0 the reward gives nothing; at 1 it adds 50 once, and a repeat adds
			// none.
			quests.SetQuestFlagCount(2, 0);
			reward();
			Assert.Equal(gold, items.Count(30300004));
			quests.SetQuestFlagCount(2, 1);
			reward();
			Assert.Equal(gold + 50, items.Count(30300004));
			reward();
			Assert.Equal(gold + 50, items.Count(30300004));
		}

		[Fact]
		public void TheAnnouncementIsTheNoticeTheServerShips()
		{
			Game.NewPlayer();
			var service = Game.Service<AnnouncementSQLService>();

			var notice = Game.Await<AnnouncementProto>(done => service.GetAnnouncement(done));

			// The notice's title and message must each match a whole line of announcement.txt in
			// the server's data root.
			var shipped = System.IO.File.ReadAllLines(System.IO.Path.Combine(GameServer.Server.FindDataRoot(), "announcement.txt"));
			Assert.Contains("title=" + notice.Title, shipped);
			Assert.Contains("message=" + notice.Message, shipped);
		}
	}
}
