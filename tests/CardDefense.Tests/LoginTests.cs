/*
 * Drives login through the auth service against the game server: quick login with an account pack,
 * OpenId login, the session check and registration. Game.Start and Game.NewPlayer set up the
 * connection and a fresh current player. Game.Await turns each callback into a return value, so
 * each test reads as straight-line calls.
 */
using System;
using CardDefense;
using Xunit;

namespace CardDefense.Tests
{
	public class LoginTests
	{
		[Fact]
		public void RegisterThenQuickLoginThroughTheServerPageGetsThePlayerBackAndSavesTheAccount()
		{
			// The server page points Network at the server the downloaded server list names: the stand-in on its free port.
			Game.Start();
			var page = new UnityEngine.GameObject("ServerInfo").AddComponent<Welbetia.UIServerInfo>();
			page.Bind(ServerListTable.Instance.GetNewestItem());
			page.BindNetwork();
			Assert.Equal(new Uri(Game.Url).Port, Network.CurrentUriBuilder.Port);
			var player = Game.NewPlayer();
			Assert.True(player.Id > 0);

			// The pack is built from the new player's own id, account and salt, the fields the
			// Accounts file stores for a later login.
			var pack = new AccountsProto.Pack { Id = player.Id, Account = player.Account, Salt = player.Salt };
			PlayerData back = Game.Await<PlayerData>(done => Game.Service<AuthService>().LoginQuick(pack, done));

			Assert.Equal(player.Id, back.Id);
			Assert.Equal(player.NickName, back.NickName);
			Assert.Equal(player.Id, Accounts.GetCurrentAccount().Id);
			// The account is kept in the Accounts file under persistentDataPath, as the next start reads it.
			Assert.True(Accounts.Exists);
			Assert.StartsWith(UnityEngine.Application.persistentDataPath, Accounts.FileFullName);
			Assert.Contains(SerialUtils.LoadProtoFile<AccountsProto>(Accounts.FileFullName).LoginPackList, p => p.Id == player.Id && p.Salt == player.Salt);
			Assert.Equal(player.Id, DataCollectionFactory.CurrentPlayerData.Id);
		}

		[Fact]
		public void OpenIdLoginFindsThePlayerRegisteredWithThatOpenIdAndNoneForAnUnknownOne()
		{
			Game.Start();
			string openId = "fb" + Guid.NewGuid().ToString("N");
			var auth = Game.Service<AuthService>();
			// The nickname takes eight characters of the random OpenId, so each run registers a
			// name not used before.
			var registered = Game.Await<PlayerData>(done => auth.Register("o" + openId.Substring(2, 8), openId, OpenIdType.Facebook, (p, error) => done(p)));

			PlayerData found = Game.Await<PlayerData>(done => auth.LoginOpenId(openId, OpenIdType.Facebook, done));
			PlayerData unknown = Game.Await<PlayerData>(done => auth.LoginOpenId("fb-nobody", OpenIdType.Facebook, done));

			Assert.Equal(registered.Id, found.Id);
			Assert.Equal(openId, found.OpenId);
			// An OpenId that nobody registered gives a null player, not an error.
			Assert.Null(unknown);
		}

		[Fact]
		public void CheckAliveIsTrueWithASession()
		{
			Game.NewPlayer();
			Assert.True(Game.Await<bool>(done => Game.Service<AuthService>().CheckAlive(done)));
		}

		[Fact]
		public void RegisterWithATakenNicknameGivesError1AndNoPlayer()
		{
			var taken = Game.NewPlayer();
			string error = null;
			PlayerData second = Game.Await<PlayerData>(done => Game.Service<AuthService>().Register(taken.NickName, null, OpenIdType.None, (p, e) => { error = e; done(p); }));

			Assert.Null(second);
			// A taken nickname comes back as error "1" with a null player, not as an exception.
			Assert.Equal("1", error);
		}
	}
}
