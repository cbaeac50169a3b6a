/*
 * Tests the game's friend features through its SQL services: asking by friend code, confirming or
 * rejecting, likes, deleting, heart gifts and picking a random player. Each test makes fresh
 * players with Game.NewPlayer, and the tests rely on the last player made being the one acting.
 * The services act for whichever player logged in last, so As switches sides before each step that
 * belongs to the other player. Game.Await turns each callback-style call into a return value.
 * MakeFriends leaves b logged in, and the tests that call it rely on that.
 */
using System.Linq;
using CardDefense;
using Xunit;

namespace CardDefense.Tests
{
	public class SocialTests
	{
		/// <summary>Logs in as the player again (the cookie follows the last login), as the game's quick login does.</summary>
		internal static void As(PlayerData player)
		{
			// The pack is built from the stored PlayerData, and LoginQuick must return a player,
			// or the assert fails before the current player changes.
			var pack = new AccountsProto.Pack { Id = player.Id, Account = player.Account, Salt = player.Salt };
			Assert.NotNull(Game.Await<PlayerData>(done => Game.Service<AuthService>().LoginQuick(pack, done)));
			// Points the client-side current player at the same player the server session now
			// serves.
			DataCollectionFactory.CurrentPlayerData = player;
		}

		static AddFriendByCodeSQLService.AddFriendByCodeResult AddByCode(long playerId)
		{
			// The friend code is derived from the player id, so any id, even an unknown one,
			// yields a code to try.
			return Game.Await<AddFriendByCodeSQLService.AddFriendByCodeResult>(done =>
				Game.Service<AddFriendByCodeSQLService>().AddFriendByCode(false, GetFriendCode.PlayerIdToFriendCode(playerId), done));
		}

		/// <summary>
		/// The int tells the outcome: the tests expect 1 for a confirm, 0 for a reject and -1 when
		/// no ask is waiting.
		/// </summary>
		static int Decide(long playerId, FriendNotificationListItemSQLService.NotificationDecision decision)
		{
			return Game.Await<int>(done => Game.Service<FriendNotificationListItemSQLService>().FriendNotificationDecision(playerId, decision, done));
		}

		static long[] FriendIds()
		{
			var friends = Game.Await<FriendProto>(done => Game.Service<FriendSQLService>().GetFriend(done));
			// A null list counts as no friends, so Assert.Empty holds for a player without any.
			return (friends.FriendItemList ?? new System.Collections.Generic.List<FriendProto.FriendListItemData>()).Select(f => f.FriendData.FriendPlayerId).ToArray();
		}

		/// <summary>a asks b by code, b confirms; b is then the current player.</summary>
		internal static void MakeFriends(PlayerData a, PlayerData b)
		{
			As(a);
			Assert.Equal(ClientResponseProto.Result.Success, AddByCode(b.Id).ResultState);
			As(b);
			// The confirm must answer 1, so a failed friendship stops the calling test here.
			Assert.Equal(1, Decide(a.Id, FriendNotificationListItemSQLService.NotificationDecision.Confirm));
		}

		[Fact]
		public void AddingByCodeWaitsInTheOtherPlayersNotificationsAndConfirmingMakesBothFriends()
		{
			var b = Game.NewPlayer();
			var a = Game.NewPlayer();
			// a was made last, so a asks b; a's own list stays empty until b confirms.
			Assert.Equal(ClientResponseProto.Result.Success, AddByCode(b.Id).ResultState);
			Assert.Empty(FriendIds());

			As(b);
			// b sees one waiting ask, carrying a's nickname and a new-friend gift.
			var asked = Game.Await<FriendNotificationProto>(done => Game.Service<FriendNotificationSQLService>().GetFriendNotifiction(done));
			Assert.Equal(a.NickName, asked.FriendItemList.Single().FriendData.FriendPlayerName);
			Assert.True(asked.FriendItemList.Single().HaveNewFriendGift);
			Assert.Equal(1, Decide(a.Id, FriendNotificationListItemSQLService.NotificationDecision.Confirm));

			// After the confirm each side lists the other.
			Assert.Equal(new[] { a.Id }, FriendIds());
			var info = Game.Await<SocialMainPanelSQLService.GetPlayerInfoResult>(done => Game.Service<SocialMainPanelSQLService>().GetPlayerInfo(done));
			Assert.Equal(1, info.CurrentFriendCount);
			// The cap reported is the friend_max system value.
			Assert.Equal(VariableTable.GetSystemValue<int>("friend_max"), info.MaxFriendCount);
			As(a);
			Assert.Equal(new[] { b.Id }, FriendIds());
		}

		[Fact]
		public void LikingCountsUpAndDeletingPartsBothSides()
		{
			var a = Game.NewPlayer();
			var b = Game.NewPlayer();
			MakeFriends(a, b);
			// The one service object is used on both sides of As(a): it acts for the current
			// login.
			var item = Game.Service<FriendListItemSQLService>();

			// b is current after MakeFriends, so b likes a, and the count goes from 0 to 1.
			var like = Game.Await<FriendListItemSQLService.LikeFriendResult>(done => item.LikeFriend(a.Id, done));
			Assert.Equal(ClientResponseProto.Result.Success, like.ResultState);
			Assert.Equal(1, like.LikeCount);
			// A second like of the same friend is refused, as the screen refuses it.
			Assert.Equal(ClientResponseProto.Result.Fail, Game.Await<FriendListItemSQLService.LikeFriendResult>(done => item.LikeFriend(a.Id, done)).ResultState);

			// A delete answers 0 here, and b's list empties at once.
			Assert.Equal(0, Game.Await<int>(done => item.DeleteFriend(a.Id, done)));
			Assert.Empty(FriendIds());
			As(a);
			Assert.Empty(FriendIds());
			// Once parted, a can no longer like b.
			Assert.Equal(ClientResponseProto.Result.Fail, Game.Await<FriendListItemSQLService.LikeFriendResult>(done => item.LikeFriend(b.Id, done)).ResultState);
		}

		[Fact]
		public void AHeartGoesOncePerFriendSpendsTheHeartCountAndReachesTheFriendsGiftTier()
		{
			var a = Game.NewPlayer();
			// The default lead, db_maincharacter row 1, as the client's NewGame records it.
			Game.Await<OwnCardData[]>(done => Game.Service<PlayerService>().RecordGuild(1, done));
			int guild = DataTable<SelectLeadRoleTable, SelectLeadRoleTable.Item>.Instance.GetData(1).color;
			Assert.NotNull(DataTable<FacebookInviteExchangeTable, FacebookInviteExchangeTable.Item>.Instance.GetData(guild));
			var b = Game.NewPlayer();
			MakeFriends(a, b);
			var social = Game.Service<SocialMainPanelSQLService>();
			// b holds one heart point after befriending a.
			Assert.Equal(1, Game.Await<SocialMainPanelSQLService.GetPlayerInfoResult>(done => social.GetPlayerInfo(done)).CurrentHeartPointCount);
			var hearts = Game.Await<FriendGatherHeartProto>(done => Game.Service<FriendGatherHeartSQLService>().GetFriend(done));
			Assert.Equal(a.Id, hearts.FriendItemList.Single().FriendData.FriendPlayerId);

			var item = Game.Service<FriendGatherHeartListItemSQLService>();
			var given = Game.Await<FriendGatherHeartListItemSQLService.AddHeartPointResult>(done => item.AddHeartPoint(a.Id, done));

			Assert.Equal(ClientResponseProto.Result.Success, given.ResultState);
			Assert.True(given.NewItemData.HaveAddHeartPoint);
			// The shipped first tier of a's db_heart_gift row (a's guild) takes one heart: its item is earned and the next tier starts.
			var tiers = DataTable<FriendGatherHeartExchangeTable, FriendGatherHeartExchangeTable.Item>.Instance.GetData(guild);
			// Worked through: the first tier needs 1 heart, so one gift moves the tier index from
			// 0 to 1, resets the tier count to 0 and takes b's hearts from 1 to 0; a second gift
			// to a is refused.
			Assert.Equal(1, tiers.heartgiftItemAccounts[0]);
			Assert.Equal(tiers.heartgiftItemIDs[0], given.ExchangeItemId);
			Assert.Equal(1, given.NewItemData.ExchangeItemIndex);
			Assert.Equal(0, given.NewItemData.ItemHeartPointCount);
			Assert.Equal(0, Game.Await<SocialMainPanelSQLService.GetPlayerInfoResult>(done => social.GetPlayerInfo(done)).CurrentHeartPointCount);
			Assert.Equal(ClientResponseProto.Result.Fail, Game.Await<FriendGatherHeartListItemSQLService.AddHeartPointResult>(done => item.AddHeartPoint(a.Id, done)).ResultState);
		}

		[Fact]
		public void ARandomPlayerIsSomeoneElseAndCanBeAskedOnce()
		{
			// An extra player so the random pick has someone other than me.
			Game.NewPlayer();
			var me = Game.NewPlayer();
			var random = Game.Await<FriendProto>(done => Game.Service<FriendSQLService>().GetRandomPlayer(done)).FriendItemList.Single().FriendData;
			Assert.NotEqual(me.Id, random.FriendPlayerId);

			var asked = AddByCode(random.FriendPlayerId);
			Assert.Equal(ClientResponseProto.Result.Success, asked.ResultState);
			// The ask carried one of the player's new-friend gifts.
			Assert.Equal(VariableTable.GetSystemValue<int>("add_friend_gift_count") - 1, asked.RemainAddFriendGiftCount);
			Assert.Equal(asked.RemainAddFriendGiftCount, Game.Await<int>(done => Game.Service<AddFriendByCodeSQLService>().GetRemainAddFriendGiftCount(done)));
		}

		[Fact]
		public void NoFriendForOneselfAnUnknownCodeOrARejectedAsk()
		{
			var a = Game.NewPlayer();
			var b = Game.NewPlayer();
			// b is current, so asking b's own code fails, as does an id past every player made.
			Assert.Equal(ClientResponseProto.Result.Fail, AddByCode(b.Id).ResultState);
			Assert.Equal(ClientResponseProto.Result.Fail, AddByCode(b.Id + 100000).ResultState);
			// Confirming with no ask waiting answers -1.
			Assert.Equal(-1, Decide(a.Id, FriendNotificationListItemSQLService.NotificationDecision.Confirm));

			As(a);
			AddByCode(b.Id);
			As(b);
			// A reject answers 0 and leaves neither player a friend.
			Assert.Equal(0, Decide(a.Id, FriendNotificationListItemSQLService.NotificationDecision.Reject));
			Assert.Empty(FriendIds());
		}
	}
}
