/*
 * Sends a player's city records to the "city" endpoint to save, fetch, create, update or open
 * them. Each method builds a request with NewRequestModel, sets a command, and hands Send a lambda
 * that turns the response into a value for the caller's callback. When a method's guard fails it
 * returns null and never calls the callback. Int results are -1 for no response, 0 for server
 * failure and 1 for success. List results are null when no response arrived. SaveAll writes server
 * ids back into the caller's CityProto objects.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CardDefense
{
	// 為了要顯示所有城市的通關情形而存在的city紀錄
	public class CityService : AService
	{
		public CityService() { }

		#region SaveAll
		public NetworkFrame SaveAll(long playerId, List<CityProto> cityList, System.Action<int> resultCallBack)
		{
			// A zero or negative playerId, or a null or empty list, skips the request entirely.
			if (playerId > 0 && cityList != null && cityList.Count > 0)
			{
				var req = NewRequestModel();
				req.Command = "save.all";
				// Cities go in the missing-data list, unlike the calendar's DataList.
				req.GetMissingDataList().AddRange(cityList.ToArray());

				return Send("city", req, response => {
					int result = -1;
					if (response != null)
					{
						Debug.Log(string.Format("CityService::AddAll - result: {0}", response.CurrentResult));
						result = response.CurrentResult == ClientResponseProto.Result.success? 1: 0;
						if (result == 1)
						{
							// Example: with three cities where only the second already has Id 7,
							// server ids go into the first and third. A shorter response leaves
							// trailing cities unchanged because ElementAtOrDefault yields null for
							// them.
							for (int i = 0; i < cityList.Count; i++)
							{
								// Server items are matched by index; only unsaved cities (Id <= 0)
								// take the returned id.
								var data = response.DataList.ElementAtOrDefault(i);
								var city = cityList[i];
								if (data != null && city.Id <= 0)
								{
									city.Id = data.Id;
								}
							}
						}
					}
					if (resultCallBack != null)
						resultCallBack(result);
				});
			}
			return null;
		}
		#endregion

		#region GetAll
		public NetworkFrame GetAll(long playerId, System.Action<List<CityProto>> resultCallBack)
		{
			if (playerId > 0)
			{
				// The request carries only the command; playerId just decides whether it is sent.
				var req = NewRequestModel();
				req.Command = "get.all";
				
				return Send("city", req, response => {
					List<CityProto> cityList = null;
					if (response != null)
					{
						Debug.Log(string.Format("CityService::GetAll - result: {0}", response.CurrentResult));
						// No empty check happens here, so whatever ConvertDataList returns goes
						// straight to the callback.
						cityList = response.ConvertDataList<CityProto>();
					}
					
					if (resultCallBack != null)
						resultCallBack(cityList);
				});
			}
			return null;
		}
		#endregion

		#region CreateAll
		public NetworkFrame CreateAll(long playerId, System.Action<List<CityProto>> resultCallBack)
		{
			if (playerId > 0)
			{
				var req = NewRequestModel();
				// Same flow as GetAll, differing only in the "create.all" command.
				req.Command = "create.all";

				return Send("city", req, response => {
					List<CityProto> cityList = null;
					if (response != null)
					{
						Debug.Log(string.Format("CityService::CreateAll - result: {0}", response.CurrentResult));
						cityList = response.ConvertDataList<CityProto>();
					}
					
					if (resultCallBack != null)
						resultCallBack(cityList);
				});
			}
			return null;
		}
		#endregion

		#region UpdateValue
		public NetworkFrame UpdateValue(CityProto city, System.Action<int> resultCallBack)
		{
			// A null city skips the request and gives no callback.
			if (city != null) {
				var req = NewRequestModel();
				req.Command = "update.value";
				req.AddMissingData(city);

				return Send("city", req, response => {
					int result = -1;
					if (response != null)
					{
						Debug.Log(string.Format("CityService::UpdateValue - result: {0}", response.CurrentResult));
						result = response.CurrentResult == ClientResponseProto.Result.success? 1: 0;
						if (result == 1)
						{
							// Returned items are cast to CityProto only for logging; the callback
							// receives just the result code.
							for (int i = 0; i < response.DataList.Count; i++)
							{
								var data = response.DataList.ElementAtOrDefault(i);
								if (data != null)
									Debug.Log(string.Format("CityProto - DataList : cityId - {0} , isOpen - {1}", ((CityProto)data).cityId, ((CityProto)data).isOpen));
							}
						}
					}
					
					if (resultCallBack != null)
						resultCallBack(result);
				});
			}
			return null;
		}
		#endregion

		#region OpenAll
		/// <summary>
		/// Returns every city from the server after opening; null when no response came.
		/// </summary>
		public NetworkFrame OpenAll(long playerId, System.Action<List<CityProto>> resultCallBack)
		{
			if (playerId > 0)
			{
				var req = NewRequestModel();
				req.Command = "open.all";

				return Send("city", req, response =>
				{
					List<CityProto> cityList = null;
					if (response != null)
					{
						Debug.Log(string.Format("CityService::OpenAll - result: {0}", response.CurrentResult));
						// The list is converted whatever CurrentResult says, so the caller gets no
						// separate success code from this call.
						cityList = response.ConvertDataList<CityProto>();
					}

					if (resultCallBack != null)
						resultCallBack(cityList);
				});
			}
			return null;
		}
		#endregion

	}
}
