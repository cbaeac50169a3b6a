using CardDefense;
using Xunit;

namespace CardDefense.Tests
{
	public class LoginTests
	{
		[Fact]
		public void RegisterThenQuickLoginGetsThePlayerBackAndSavesTheAccount()
		{
			var player = Game.NewPlayer();
			Assert.True(player.Id > 0);

			var pack = new AccountsProto.Pack { Id = player.Id, Account = player.Account, Salt = player.Salt };
			PlayerData back = Game.Await<PlayerData>(done => Game.Service<AuthService>().LoginQuick(pack, done));

			Assert.Equal(player.Id, back.Id);
			Assert.Equal(player.NickName, back.NickName);
			Assert.Equal(player.Id, Accounts.GetCurrentAccount().Id);
		}
	}
}
