/*
 * Checks the item mail path. Making two players friends mails the current player a gift, and
 * raising a friend's heart points mails an exchange item. The tests then read, count and accept
 * those mails and compare held item counts before and after. HeldItems reloads the item collection
 * each time, so every count is the server's and not a local edit.
 */
using System.Linq;
using CardDefense;
using Xunit;

namespace CardDefense.Tests
{
	/// <summary>
	/// The game gives by mail a confirmed ask's new-friend gift and the item a friend's heart tier
	/// earns; the mail screen reads and accepts them.
	/// </summary>
	public class MailTests
	{
		/// <summary>
		/// Clears the item collection, loads it again and waits for the answer, so the count is the
		/// server's. Game.Run fails the test if the load never finishes.
		/// </summary>
		static int HeldItems(int itemId)
		{
			var items = Game.Collection<OwnItemCollection>();
			items.Set(null);
			var load = items.Load();
			Assert.True(Game.Run(() => load.isDone), "no answer came");
			return items.Count(itemId);
		}

		[Fact]
		public void ANewFriendsGiftIsMailedReadAndAcceptedOnce()
		{
			var a = Game.NewPlayer();
			var b = Game.NewPlayer();
			SocialTests.MakeFriends(a, b);
			var mail = Game.Service<MailSQLService>();
			var item = Game.Service<MailListItemSQLService>();

			Assert.Equal(1, Game.Await<int>(done => mail.GetUnreadMailCount(done)));
			// Single also proves that the friendship produced exactly one mail.
			var gift = Game.Await<MailProto>(done => mail.GetMailList(done)).GetMailListResultData.MailItemList.Single();
			Assert.Equal(VariableTable.GetSystemValue<int>("add_friend_gift_item_id"), gift.ItemId);
			Assert.Equal(VariableTable.GetSystemValue<int>("add_friend_gift_quantity"), gift.ItemCount);
			Assert.Equal(a.NickName, gift.OverrideTitle);
			Assert.True(Game.Await<bool>(done => item.ReadMail(gift.MailId, done)));
			Assert.Equal(0, Game.Await<int>(done => mail.GetUnreadMailCount(done)));

			int held = HeldItems(gift.ItemId);
			var accepted = Game.Await<MailListItemSQLService.AcceptSingleMailResult>(done => item.AcceptSingleMail(gift.MailId, done));
			Assert.Equal(0, accepted.CurrentMailCount);
			Assert.Equal(gift.ItemCount, ((OwnItemProto)accepted.IncrementResource).Count);
			Assert.Equal(held + gift.ItemCount, HeldItems(gift.ItemId));
			// A second accept of the same mail fails, so the gift can't be taken twice.
			Assert.Equal(ClientResponseProto.Result.Fail, Game.Await<MailListItemSQLService.AcceptSingleMailResult>(done => item.AcceptSingleMail(gift.MailId, done)).ResultState);
		}

		[Fact]
		public void AcceptingAllItemMailGivesTheHeartTiersItemWithTheOthers()
		{
			var a = Game.NewPlayer();
			Game.Await<OwnCardData[]>(done => Game.Service<PlayerService>().RecordGuild(2, done));
			var b = Game.NewPlayer();
			SocialTests.MakeFriends(a, b);
			var earned = Game.Await<FriendGatherHeartListItemSQLService.AddHeartPointResult>(done => Game.Service<FriendGatherHeartListItemSQLService>().AddHeartPoint(a.Id, done)).ExchangeItemId;
			var mail = Game.Service<MailSQLService>();
			var mails = Game.Await<MailProto>(done => mail.GetMailList(done)).GetMailListResultData.MailItemList;
			Assert.Contains(mails, m => m.ItemId == earned);

			int held = HeldItems(earned);
			// Accepting by type takes every item mail at once, in the order the list gave them.
			var accepted = Game.Await<MailProto.AcceptSingleTypeMailResult>(done => mail.AcceptSingleTypeMail(MailSQLService.MailType.GetItem, done));
			Assert.Equal(mails.Select(m => m.MailId), accepted.AcceptMailIdList);
			Assert.Equal(0, accepted.CurrentMailCount);
			Assert.Equal(held + mails.Where(m => m.ItemId == earned).Sum(m => m.ItemCount), HeldItems(earned));
			// An empty list may come back as null, so it is replaced with an empty list before the
			// check.
			Assert.Empty(Game.Await<MailProto>(done => mail.GetMailList(done)).GetMailListResultData.MailItemList ?? new System.Collections.Generic.List<MailProto.MailItem>());
		}
	}
}
