/*
 * Sends developer commands to the "cheating" endpoint that change the current account's resources,
 * action points, warehouse and rank. Each method sets a Command and Parameters, calls Send, and
 * reports the outcome to its callback. ApAffect and PlayerUpgrade also copy the change onto local
 * player data, so client state matches without reloading. Non-positive counts are replaced with
 * fixed defaults before sending.
 */
using AlbeRex;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CardDefense
{
	public class CheatingService : AService
	{
		public CheatingService() { }

		#region ap
		/// <summary>
		/// m is chosen once and drives both the sent parameter and the local switch, so the local
		/// change matches the command. With 20 AP and value 5, "increase" gives 25 and "set" gives
		/// 5. The local copy changes only on success with a current player.
		/// </summary>
		public NetworkFrame ApAffect(int value, bool increase, Action<bool> resultCallback)
		{
			var req = NewRequestModel();
			var p = req.Parameters;
			var m = increase ? "increase" : "set";

			req.Command = "ap";
			p["m"] = m;
			p["v"] = value.ToString();
			
			return Send("cheating", req, r => {
				var result = false;
				if (r != null) {
					result = r.CurrentResult == ClientResponseProto.Result.success;
					var currentPlayer = GetCurrentPlayer();
					if (result && currentPlayer != null) {
						switch (m) {
							case "set":
								currentPlayer.ActionPoint = value;
								break;
							case "increase":
								currentPlayer.ActionPoint += value;
								break;
						}
					}
				}
				Debug.Log(string.Format("{0}::ApAffect - '{1}' value '{2}' result is {3}.", this, m, req.Parameters["v"], result));
				if (resultCallback != null)
					resultCallback(result);
			});
		}
		#endregion

		#region add resource
		#region add.resource.of.specify
		// cardType
		// amount
		// groupId
		// lv
		public NetworkFrame AddResourceOfSpecify(ItemType type, int[] groupId, int amount, int lv, Action<List<IPlayerResource>> resultCallback)
		{
			var req = NewRequestModel();
			var p = req.Parameters;

			req.Command = "add.resource.of.specify";
			p["cardType"] = ((int)type).ToString();
			// An amount of zero or less is sent as "1". The callback gets the filtered resources
			// on success, and null for a failed or missing response.
			p["amount"] = amount <= 0 ? "1" : amount.ToString();
			p["groupId"] = groupId.StringJoin();
			p["lv"] = lv.ToString();

			return Send("cheating", req, r => {
				if (r != null && r.CurrentResult == ClientResponseProto.Result.success) {
					var resources = r.GetMissingDataList();
					var playerResources = FilterPlayerResourceList(resources);
					
					Debug.Log(string.Format("CheatingService::AddResourceOfSpecify - result: {0}, cards: {1}", r.CurrentResult, playerResources.Count));
					if (resultCallback != null)
						resultCallback(playerResources);
				}
				else if (resultCallback != null) {
					resultCallback(null);
				}
			});
		}
		#endregion

		#region add.every.kind.cards
		public NetworkFrame AddEveryKindCards(int range, Action<List<OwnCardData>> resultCallback)
		{
			var req = NewRequestModel();
			var p = req.Parameters;

			req.Command = "add.every.kind.cards";
			// A range of zero or less is sent as "10". Returned data is mapped to OwnCardData.
			p["range"] = range <= 0 ? "10" : range.ToString();

			return Send("cheating", req, r => {
				if (r != null && r.CurrentResult == ClientResponseProto.Result.success) {
					var cards = r.GetMissingDataList();
					if (cards != null && cards.Count > 0) {
						var ownCardList = cards.ConvertAll(d => d.MappingGet<OwnCardData>());
						Debug.Log(string.Format("CheatingService::AddEveryKindCards - result: {0}, cards: {1}", r.CurrentResult, ownCardList.Count));
						if (resultCallback != null)
							resultCallback(ownCardList);
					}
				}
				else if (resultCallback != null) {
					resultCallback(null);
				}
			});
		}
		#endregion

		#region add.max.common.resource
		public NetworkFrame AddMaxCommonResource(Action<bool> resultCallback)
		{
			var req = NewRequestModel();

			req.Command = "common.resource.max";
			return Send("cheating", req, r => {
				if (r != null) {
					Debug.Log(string.Format("CheatingService::AddMaxCommonResource - result: {0}", r.CurrentResult));
					if (resultCallback != null)
						resultCallback(r.CurrentResult == ClientResponseProto.Result.success);
				}
				else if (resultCallback != null) {
					resultCallback(false);
				}
			});
		}
		#endregion

		#region add.alchemy.material.resource
		public NetworkFrame AddAlchemyMaterialResources(int range, Action<DataProto[]> resultCallback)
		{
			var req = NewRequestModel();
			req.Command = "add.alchemy.material.resource";
			// A range of zero or less is sent as "30". The array stays null unless the response
			// succeeded.
			req.Parameters["range"] = range <= 0 ? "30" : range.ToString();
			
			return Send("cheating", req, r => {
				DataProto[] resources = null;
				if (r != null) {
					if (r.CurrentResult == ClientResponseProto.Result.success) {
						resources = r.ConvertDataArray<DataProto>();
					}
					Debug.Log(string.Format("CheatingService::AddAlchemyMaterialResources - result: {0}, datas: {1}", r.CurrentResult, resources != null? resources.Length: 0));
				}
				if (resultCallback != null)
					resultCallback(resources);
			});
		}
		#endregion
		#endregion

		#region add.max.expand.warehouse
		public NetworkFrame AddMaxExpandWarehouse(Action<bool, int, int> resultCallback)
		{
			var req = NewRequestModel();
			req.Command = "add.max.expand.warehouse";
			
			return Send("cheating", req, r => {
				var result = false;
				var card = 0;
				var item = 0;
				if (r != null) {
					result = r.CurrentResult == ClientResponseProto.Result.success;
					card = r.ParseParameterToInt("card");
					item = r.ParseParameterToInt("item");
				}
				
				Debug.Log(string.Format("CheatingService::AddMaxExpandWarehouse - result: {0}, expand item:{1}, expand card:{2}", result, item, card));
				if (resultCallback != null)
					resultCallback(result, item, card);
			});
		}
		#endregion

		#region player.upgrade
		public NetworkFrame PlayerUpgrade(PlayerData playerData, int rank, Action<bool, int> resultCallback) {
			if (playerData != null) {
				var req = NewRequestModel();
				req.Command = "player.upgrade";
				// A non-positive rank stores null under "range"; otherwise the rank is sent as
				// text under that key.
				req.Parameters["range"] = rank <= 0 ? null : rank.ToString();

				return Send("cheating", req, r => {
					var result = false;
					if (r != null) {
						result = r.CurrentResult == ClientResponseProto.Result.success;
						// rank is replaced by the server's "rank" value even on failure, so the
						// callback and log report the server's value. playerData changes only when
						// the result succeeded.
						rank = r.ParseParameterToInt("rank");
						if (result) {
							playerData.CurrentRank = rank;
						}
					}
					
					Debug.Log(string.Format("CheatingService::PlayerUpgrade - result: {0}, rank: {1}", result, rank));
					if (resultCallback != null)
						resultCallback(result, rank);
				});
			}
			return null;
		}
		#endregion

	}
}
