using CardDefense;
using Xunit;

namespace CardDefense.Tests
{
	/// <summary>
	/// Nothing the client sends puts mail in a mailbox, so a player's mailbox stays empty: these
	/// tests hold the empty-mailbox behaviour the mail screen shows.
	/// </summary>
	public class MailTests
	{
		[Fact]
		public void ANewPlayersMailboxIsEmptyAndAcceptingAllTakesNothing()
		{
			Game.NewPlayer();
			var mail = Game.Service<MailSQLService>();

			Assert.Equal(0, Game.Await<int>(done => mail.GetUnreadMailCount(done)));
			var list = Game.Await<MailProto>(done => mail.GetMailList(done));
			Assert.Empty(list.GetMailListResultData.MailItemList ?? new System.Collections.Generic.List<MailProto.MailItem>());

			var accepted = Game.Await<MailProto.AcceptSingleTypeMailResult>(done => mail.AcceptSingleTypeMail(MailSQLService.MailType.GetItem, done));
			Assert.Equal(0, accepted.CurrentMailCount);
			Assert.Empty(accepted.AcceptMailIdList ?? new System.Collections.Generic.List<long>());
		}

		[Fact]
		public void ReadingOrAcceptingAMailNotInTheMailboxFails()
		{
			Game.NewPlayer();
			var item = Game.Service<MailListItemSQLService>();

			Assert.False(Game.Await<bool>(done => item.ReadMail(1, done)));
			var accepted = Game.Await<MailListItemSQLService.AcceptSingleMailResult>(done => item.AcceptSingleMail(1, done));
			Assert.Equal(ClientResponseProto.Result.Fail, accepted.ResultState);
			Assert.Null(accepted.IncrementResource);
		}
	}
}
