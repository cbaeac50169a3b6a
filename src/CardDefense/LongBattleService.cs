/*
 * Keeps long-battle state on the client: a cache of characters keyed by owned card id, filled from
 * the "longbattle" path. It also provides calls that save the current team's hit points and reset
 * everything. GetAllCharacters replaces the cache on success. UpdateCharacters derives one record
 * per team member from the formation collection and the live heroes. ResetAll reports 1 or 0, and
 * the shared instance comes lazily from ServiceFactory.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

using Renmeto;

namespace CardDefense
{

	public class LongBattleService : AService
	{
		private const string Path = "longbattle";

		private static LongBattleService _instance; 

		public int fightId = 0;

		public Dictionary<long, LongBattleCharacterProto> characters = new Dictionary<long, LongBattleCharacterProto>();


		public LongBattleService()
		{
		}


		public static LongBattleService Instance
		{
			get 
			{
				if (_instance == null)
				{
					_instance = ServiceFactory.Instance.GetService<LongBattleService>();
				}
				
				return _instance;
			}
		}

		public void GetAllCharacters()
		{
			GetAllCharacters(null);
		}

		/// <summary>
		/// On a non-success result the cache keeps its previous contents, but onFinished is still
		/// called.
		/// </summary>
		public void GetAllCharacters(Action onFinished)
		{
			Debug.Log(string.Format("GetAllCharacters"));

			ClientRequestProto requestModel = NewRequestModel();
			requestModel.Command = "get.all";

			Send(Path, requestModel, response => {

				int result = response.CurrentResult == ClientResponseProto.Result.Success ? 1 : 0;

				List<LongBattleCharacterProto> lbchrs = response.ConvertDataList<LongBattleCharacterProto>();
				Debug.Log(string.Format("GetAllCharacters result {0} count {1}", result, lbchrs.Count));

				if (result == 1)
				{
					// The cache is cleared first so that cards absent from the response drop out.
					// If two records share an ownCardId, the later one stays.
					characters.Clear();
					foreach (LongBattleCharacterProto lbchr in lbchrs)
					{
						characters[lbchr.ownCardId] = lbchr;

						Debug.Log(string.Format("\t{0} {1} {2}", lbchr.Id, lbchr.ownCardId, lbchr.hp)); 
					}
				}

				if (onFinished != null)
				{
					onFinished();
				}
			});
		}


		/// <summary>
		/// Builds the request from the LongBattle team list rather than from heroes, so the number
		/// of records equals the team size. For example, a team of three where only two cards have
		/// a matching hero sends three records, the third with hp 0. Nothing is called back; the
		/// outcome is only logged.
		/// </summary>
		public void UpdateCharacters(List<Hero> heroes)
		{
			FormationCollection fc = DataCollectionFactory.Instance.GetDataCollection<FormationCollection>();
			List<OwnCardData> ownCardDataList = fc.GetTeamList(FormationGroup.LongBattle);

			LongBattleCharacterProto[] lbchrs = new LongBattleCharacterProto[ownCardDataList.Count];

			for (int i = 0; i < ownCardDataList.Count; ++i)
			{
				OwnCardData ownCardData = ownCardDataList[i];

				Hero hero = null;
				for (int j = 0; j < heroes.Count; ++j)
				{
					Hero _hero = heroes[j];

					// A hero holds its owned card's own item, so two copies of a card each find theirs.
					if (_hero.chrData == ownCardData.CardItem)
					{
						hero = _hero;
						break;
					}
				}

				LongBattleCharacterProto lbchr = new LongBattleCharacterProto {
					ownCardId = ownCardData.Id,
					hp = (hero == null) ? 0 : hero.hp,
				};

				lbchrs[i] = lbchr;
			}

			ClientRequestProto requestModel = NewRequestModel();
			requestModel.Command = "update";
			requestModel.GetMissingDataList().AddRange(lbchrs);

			Send(Path, requestModel, response => {

				int result = response.CurrentResult == ClientResponseProto.Result.Success ? 1 : 0;
				Debug.Log(string.Format("UpdateCharacter result {0}", result));
				foreach (LongBattleCharacterProto lbchr in lbchrs)
				{
					Debug.Log(string.Format("\t{0} {1}", lbchr.ownCardId, lbchr.hp)); 
				}
			});
		}



		public void ResetAll(Action<int> onResult)
		{
			ClientRequestProto requestModel = NewRequestModel();
			requestModel.Command = "reset.all";

			Send(Path, requestModel, response => {
				int result = response.CurrentResult == ClientResponseProto.Result.Success ? 1 : 0;
				Debug.Log(string.Format("ResetAll result {0}", result)); 
				if (onResult != null)
				{
					onResult(result);
				}
			});
		}

	}
}
