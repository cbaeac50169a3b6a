/*
 * Draw and exchange requests on the "kacha" path, each passing back the response's data list on
 * success and null otherwise. Successful draw and exchange responses also carry a "ticks"
 * parameter. It is parsed into DropTreasure.DropSeed before the callback runs, so any drop logic
 * reading that seed afterwards works from the server's value.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace CardDefense
{
	public class KachaService : AService
	{
        public KachaService()
        {
        }

		/// <summary>
		/// Sends the draw id and the number of draws as string parameters.
		/// </summary>
		public NetworkFrame GetKacha(int kachaId, int count, Action<List<DataProto>> resultCallBack)
		{
			ClientRequestProto requestModel = NewRequestModel();
			requestModel.Command = "get.kacha";
			requestModel.Parameters["kachaId"] = kachaId.ToString();
			requestModel.Parameters["count"] = count.ToString();
			return Send("kacha", requestModel, delegate(ClientResponseProto response){
				int result = -1;
				List<DataProto> reward = null;
				if (response != null)
				{
					Debug.Log(string.Format("KachaService::GetKacha - result: {0}", response.CurrentResult));
					result = response.CurrentResult == ClientResponseProto.Result.Success ? 1 : 0;
					if (result == 1)
					{
						reward = response.DataList;

						// The ticks string is read as DateTime ticks, so the same number serves
						// both as the drop seed and as the timestamp logged below.
						string recvTick = response.Parameters["ticks"];
						long ticks = Convert.ToInt64(recvTick);
						DropTreasure.DropSeed = ticks;
						Debug.Log("ticks : " +ticks);
						DateTime dt = new DateTime(ticks);
						Debug.Log(string.Format("Month : {0}, Day : {1}, Hour : {2}, Minute : {3}",dt.Month,dt.Day,dt.Hour,dt.Minute));
					}
				}
				if (resultCallBack != null)
					resultCallBack(reward);
			});
		}

		/// <summary>
		/// Uses the same seed handling as GetKacha; the callback gets the returned ratio data for
		/// the selected id.
		/// </summary>
		public NetworkFrame GetExchange(int selectedId, Action<List<DataProto>> resultCallBack)
		{
			ClientRequestProto requestModel = NewRequestModel();
			requestModel.Command = "get.exchange";
			requestModel.Parameters["selectedId"] = selectedId.ToString();
			return Send("kacha", requestModel, delegate(ClientResponseProto response){
				int result = -1;
				List<DataProto> kachaRatio = null;
				if (response != null)
				{
					Debug.Log(string.Format("KachaService::GetKacha - result: {0}", response.CurrentResult));
					result = response.CurrentResult == ClientResponseProto.Result.Success ? 1 : 0;
					if (result == 1)
					{
						kachaRatio = response.DataList;

						string recvTick = response.Parameters["ticks"];
						long ticks = Convert.ToInt64(recvTick);
						DropTreasure.DropSeed = ticks;
						Debug.Log("ticks : " +ticks);
						DateTime dt = new DateTime(ticks);
						Debug.Log(string.Format("Month : {0}, Day : {1}, Hour : {2}, Minute : {3}",dt.Month,dt.Day,dt.Hour,dt.Minute));
					}
				}
				if (resultCallBack != null)
				{
					resultCallBack(kachaRatio);
				}
			});
		}

		/// <summary>
		/// Sends no parameters and reads no ticks, so DropSeed is left as it was.
		/// </summary>
		public NetworkFrame GetLargeGem(Action<List<DataProto>>resultCallBack)
		{
			ClientRequestProto requestModel = NewRequestModel();
			requestModel.Command = "get.largeGem";
			return Send("kacha", requestModel, delegate(ClientResponseProto response){
				
				int result = -1;
				List<DataProto> largeGem = null;
				
				if (response != null)
				{
					Debug.Log(string.Format("AwardsCalendarService::GetMonth - result: {0}", response.CurrentResult));
					result = response.CurrentResult == ClientResponseProto.Result.Success ? 1 : 0;
					
					if (result == 1)
					{
						largeGem = response.DataList;
					}
				}
				if (resultCallBack != null)
					resultCallBack(largeGem);
			});
		}
	}
}
