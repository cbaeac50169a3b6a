/*
 * Handles registration, login and a liveness check against the "register" and "login" endpoints.
 * LoginQuick and LoginOpenId both go through Login. Login sends the pack's id, account, salt and
 * open-id fields, and on success writes the server's player values back into that same pack
 * object. LoginQuick then stores the pack as the current account through Accounts, but only when a
 * player came back. Register sends device and environment details, adds a Facebook token when
 * logged in, and reports the player together with any "error" parameter.
 */
using UnityEngine;
using System;
using AlbeRex;

namespace CardDefense
{
	public class AuthService : AService
	{
		public AuthService() { }

		#region Register
		public NetworkFrame Register(string playerName, string openId, OpenIdType openIdType, Action<PlayerData, string> resultCallBack)
		{
			Debug.Log(string.Format("{0}::Register - playerName={1}, openId={2}, openIdType={3}", this, playerName, openId, openIdType));
			var req = NewRequestModel();
			var missingParams = req.GetMissingParameters();
			req.Command = "newPlayer";
			missingParams["deviceId"] = SystemInfo.deviceUniqueIdentifier;
			missingParams["playerName"] = playerName;
			missingParams["openId"] = openId;
			missingParams["openIdType"] = ((int)openIdType).ToString();
			missingParams["envUserName"] = System.Environment.UserName;
			// The token is added only when the Facebook SDK reports a logged-in user; otherwise
			// the key is left out.
			if (Facebook.Unity.FB.IsLoggedIn)
				missingParams["facebookAccessToken"] = Facebook.Unity.AccessToken.CurrentAccessToken.TokenString;
			
			return Send("register", req, (response) => {
				string err = null;
				PlayerData player = null;
				if (response != null)
				{
					Debug.Log(string.Format("AuthService::Register - result: {0}", response.CurrentResult));
					missingParams = response.GetMissingParameters();
					var playerInfo = response.FirstOrDefault<PlayerProto>();
					if (playerInfo != null)
						player = playerInfo.MappingGet<PlayerData>();
					
					// Player and error are read independently, so the callback may get both,
					// either or neither.
					err = missingParams.ContainsKey("error") ? missingParams["error"] : null;
				}

				if (resultCallBack != null)
					resultCallBack(player, err);
			});
		}
		#endregion
		
		#region Login
		public NetworkFrame LoginQuick(AccountsProto.Pack pack, Action<PlayerData> resultCallBack)
		{
			// A null pack is reported at once with a null player, and no request is sent.
			if (pack == null) {
				Debug.LogWarning(string.Format("{0}::LoginQuick - missing login pack.", this));
				if (resultCallBack != null)
					resultCallBack(null);
				return null;
			}
			return Login("quick", pack, (player) => {
				if (player != null)
					Accounts.SetCurrentAccount(pack);
				if (resultCallBack != null)
					resultCallBack(player);
			});
		}

		public NetworkFrame LoginOpenId(string openId, OpenIdType openIdType, Action<PlayerData> resultCallBack)
		{
			// The new pack carries only the open-id fields; Id, Account and Salt keep their
			// default values.
			var pack = new AccountsProto.Pack() { OpenId = openId, OpenType = openIdType };
			return Login("openId", pack, resultCallBack);
		}

		public NetworkFrame CheckAlive(Action<bool> resultCallBack)
		{
			// With no callback there is nothing to report, so no request is made. The result is
			// true only for a non-null success response.
			if (resultCallBack == null)	return null;
			
			var req = NewRequestModel();
			req.Command = "alive";
			return Send("login", req, (response) => {
				resultCallBack(response != null && response.CurrentResult == ClientResponseProto.Result.success);
			});
		}

		public NetworkFrame Login(string cmd, AccountsProto.Pack loginPack, Action<PlayerData> resultCallBack)
		{
			// An empty command or a null pack returns null without sending or calling back.
			if (!string.IsNullOrEmpty(cmd) && loginPack != null) {
				var req = NewRequestModel();
				req.Command = cmd;
				var missingParams = req.GetMissingParameters();
				missingParams["id"] = loginPack.Id.ToString();
				missingParams["account"] = loginPack.Account;
				missingParams["salt"] = loginPack.Salt;
				missingParams["openId"] = loginPack.OpenId;
				missingParams["openIdType"] = ((int)loginPack.OpenType).ToString();

				return Send("login", req, (response) => {
					if (response != null)
					{
						Debug.Log(string.Format("AuthService::Login - result: {0}", response.CurrentResult));
						var success = response.CurrentResult == ClientResponseProto.Result.success;
						PlayerData player = null;
						if (success)
						{
							var playerInfo = response.FirstOrDefault<PlayerProto>();
							if (playerInfo != null)
							{
								// Overwrites the caller's pack in place. LoginQuick relies on this
								// when it saves that same pack as the current account.
								loginPack.Id = playerInfo.Id;
								loginPack.Account = playerInfo.Account;
								loginPack.Salt = playerInfo.Salt;
								loginPack.OpenId = playerInfo.OpenId;
								loginPack.OpenType = playerInfo.CurrentOpenIdType;
								loginPack.Nickname = playerInfo.NickName;

								player = playerInfo.MappingGet<PlayerData>();

								// Tags both Crittercism plugins with "id account", for example "42
								// hero".
								var userName = string.Format("{0} {1}", player.Id, player.Account);
								global::CrittercismAndroid.SetUsername(userName);
								global::CrittercismIOS.SetUsername(userName);

							}
						}
						
						// A failed result or missing player proto yields a null player.
						if (resultCallBack != null)
							resultCallBack(player);
					}
				});
			}

			return null;
		}
		#endregion

	}
}
