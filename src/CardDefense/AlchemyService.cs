/*
 * Sends the three alchemy requests (strengthen, making and evolution) to the "alchemy" endpoint
 * through Send, and turns each response into a plain callback value. Each method builds a request
 * model, sets its Command and fills its parameters, then returns the NetworkFrame from Send. When
 * its input check fails it returns null, sends nothing and never invokes the callback. Inside each
 * handler a null response keeps the default values, so the caller receives false, 0 or null.
 */
using AlbeRex;
using System;
using System.Linq;
using System.Text;
using UnityEngine;

namespace CardDefense
{
	public class AlchemyService : AService
	{
		public AlchemyService() { }

		#region strengthen
		/// <summary>
		/// The callback receives whether the response carries a "commit" parameter, plus the parsed
		/// "seed". The success flag is only logged. Material ids are joined with commas and null
		/// entries are skipped, so ids 5, null, 9 give "5,9".
		/// </summary>
		public NetworkFrame PlayStrengthen(OwnCardData main, OwnCardData[] materials, Action<bool, int> resultCallBack) {
			// An empty materials array sends nothing and returns null.
			if (main != null && materials.Length > 0) {
				var idBuilder = new StringBuilder();

				for (int i = 0; i < materials.Length; i++) {
					var m = materials[i];
					if (m != null) {
						if (idBuilder.Length > 0) {
							idBuilder.Append(",");
							idBuilder.Append(m.Id);
						} else {
							idBuilder.Append(m.Id);
						}
					}
				}

				var req = NewRequestModel();
				var missingParams = req.GetMissingParameters();
				req.Command = "strengthen.play";
				missingParams["main"] = main.Id.ToString();
				missingParams["materials"] = idBuilder.ToString();

				return Send("alchemy", req, response => {
					var result = false;
					var seed = 0;
					var gotRareBonus = false;
					if (response != null) {
						result = response.CurrentResult == ClientResponseProto.Result.success;
						// Reuses the variable for the response's parameters, because the request
						// dictionary is no longer needed once sent.
						missingParams = response.GetMissingParameters();
						seed = response.ParseParameterToInt("seed");
						gotRareBonus = missingParams.ContainsKey("commit");
					}

					Debug.Log(string.Format("AlchemyService::PlayStrengthen - result: {0}, seed: {1}, commit: {2}", result, seed, gotRareBonus));

					if (resultCallBack != null)
						resultCallBack(gotRareBonus, seed);
				});
			}

			return null;
		}
		#endregion
		
		#region making
		public NetworkFrame PlayMaking(int alchemyId, Action<IPlayerResource> resultCallBack)
		{
			if (alchemyId > 0) {
				var req = NewRequestModel();
				var missingParams = req.GetMissingParameters();
				req.Command = "making.play";
				missingParams["alchemyId"] = alchemyId.ToString();

				return Send("alchemy", req, response => {
					IPlayerResource card = null;
					var result = false;
					if (response != null) {
						result = response.CurrentResult == ClientResponseProto.Result.success;
						// Only the first data entry is used, filtered to a player resource, so
						// card stays null when the response carries none.
						card = FilterPlayerResource(response.FirstOrDefault<DataProto>());
					}

					Debug.Log(string.Format("AlchemyService::PlayMaking - result: {0}, has data({1})", result, card));

					if (resultCallBack != null)
						resultCallBack(card);
				});
			}

			return null;
		}
		#endregion
		
		#region evolution
		public NetworkFrame PlayEvolution(int alchemyId, OwnCardData main, Action<OwnCardData> resultCallBack)
		{
			if (alchemyId > 0 && main != null) {
				var req = NewRequestModel();
				var missingParams = req.GetMissingParameters();
				req.Command = "evolution.play";
				missingParams["alchemyId"] = alchemyId.ToString();
				missingParams["main"] = main.Id.ToString();

				return Send("alchemy", req, response => {
					OwnCardData card = null;
					var result = false;
					if (response != null) {
						result = response.CurrentResult == ClientResponseProto.Result.success;
						var cardProto = response.FirstOrDefault<OwnCardProto>();
						// Only an OwnCardProto entry is mapped; any other or missing entry leaves
						// the callback value null.
						card = cardProto != null ? cardProto.MappingGet<OwnCardData>() : null;
					}

					Debug.Log(string.Format("AlchemyService::PlayEvolution - result: {0}, has data({1})", result, card));

					if (resultCallBack != null)
						resultCallBack(card);
				});
			}

			return null;
		}
		#endregion
	}
}
