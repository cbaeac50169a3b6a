/*
 * Checks the player settings the server keeps: nickname changes, refused names with their
 * dialogues, and binding an OpenId for login. LoginBack logs the player in again with its saved
 * pack, so each check reads the server's record, not the client's copy.
 */
using System;
using CardDefense;
using Xunit;

namespace CardDefense.Tests
{
	public class SettingsTests
	{
		static PlayerData LoginBack(PlayerData player)
		{
			var pack = new AccountsProto.Pack { Id = player.Id, Account = player.Account, Salt = player.Salt };
			return Game.Await<PlayerData>(done => Game.Service<AuthService>().LoginQuick(pack, done));
		}

		static string NewName()
		{
			// One prefix letter plus eight hex digits from a new Guid give a name not used before.
			return "n" + Guid.NewGuid().ToString("N").Substring(0, 8);
		}

		[Fact]
		public void ARenameIsKeptByTheServer()
		{
			var player = Game.NewPlayer();
			string name = NewName();

			Assert.Equal(1, Game.Await<int>(done => Game.Service<PlayerService>().SaveNickname(name, done)));

			Assert.Equal(name, LoginBack(player).NickName);
		}

		[Fact]
		public void ATakenOrBannedNameIsRefusedWithItsDialog()
		{
			var other = Game.NewPlayer();
			var player = Game.NewPlayer();

			// 0 marks the refusal, and the server keeps the old name.
			Assert.Equal(0, Game.Await<int>(done => Game.Service<PlayerService>().SaveNickname(other.NickName, done)));
			Assert.Equal(player.NickName, LoginBack(player).NickName);
			Assert.NotNull(DialogueWindowTable.ShowDialogue(DialogueWindowTable.Dialogue.RegisterExistNickname, DialogueWindowTable.DefaultTriggerDic));

			Assert.True(NoUseNameTable.Instance.IsNoUseName("the" + "admin"));
			Assert.False(NoUseNameTable.Instance.IsNoUseName(NewName()));
			Assert.NotNull(DialogueWindowTable.ShowDialogue(7003));
		}

		[Fact]
		public void ABoundOpenIdLogsThePlayerIn()
		{
			var player = Game.NewPlayer();
			string openId = "fb" + Guid.NewGuid().ToString("N");

			Assert.Equal(1, Game.Await<int>(done => Game.Service<PlayerService>().SaveOpenId(openId, OpenIdType.Facebook, done)));
			var other = Game.NewPlayer();
			// An OpenId already bound to one player can't be bound to another, and the call
			// answers 0.
			Assert.Equal(0, Game.Await<int>(done => Game.Service<PlayerService>().SaveOpenId(openId, OpenIdType.Facebook, done)));
			Assert.NotEqual(openId, LoginBack(other).OpenId);

			var back = Game.Await<PlayerData>(done => Game.Service<AuthService>().LoginOpenId(openId, OpenIdType.Facebook, done));
			Assert.Equal(player.Id, back.Id);
			Assert.Equal(openId, back.OpenId);
			// The same id under another OpenId type finds no player.
			Assert.Null(Game.Await<PlayerData>(done => Game.Service<AuthService>().LoginOpenId(openId, OpenIdType.Google, done)));
		}
	}
}
