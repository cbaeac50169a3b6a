/*
 * Client-side calls for clan records. Each method builds a request with a command string, sends it
 * to the "clan" path through the inherited Send, and hands a reduced result to the caller's
 * callback once the response comes back. The save and update calls report an int code: -1 when no
 * response arrived, 0 when the server answered without success, and 1 on success. The get, create
 * and open calls pass on the response's data converted to ClanProto, or null. When a method's
 * guard fails it sends nothing, returns null and never calls the callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CardDefense
{
	//길드
	public class ClanService : AService
	{
        public ClanService()
        {
        }

		/// <summary>
		/// Sends every clan in clanList and, on success, writes server ids back into the caller's
		/// own objects by position. It requires a positive playerId and a non-empty list, and the
		/// id itself is not put into the request.
		/// </summary>
		public NetworkFrame SaveAll(long playerId, List<ClanProto> clanList, Action<int> resultCallBack)
		{
			if (playerId > 0 && clanList != null && clanList.Count > 0)
			{
				ClientRequestProto requestModel = NewRequestModel();
				requestModel.Command = "save.all";
				
				requestModel.GetMissingDataList().AddRange(clanList.ToArray());
				
				return Send("clan", requestModel, delegate(ClientResponseProto response){
					int result = -1;
					if (response != null)
					{
						Debug.Log(string.Format("ClanService::AddAll - result: {0}", response.CurrentResult));
						result = response.CurrentResult == ClientResponseProto.Result.Success ? 1 : 0;
						if (result == 1)
						{
							// Matching is by index: if clanList[2] has Id 0, it takes the Id of
							// response item 2. Clans that already have a positive Id keep it. If
							// the response holds fewer items, ElementAtOrDefault yields null and
							// the clan is left unchanged.
							for (int i = 0; i < clanList.Count; i++)
							{
								DataProto sendItem = response.DataList.ElementAtOrDefault(i);
								ClanProto loadItem = clanList[i];
								if (sendItem != null && loadItem.Id <= 0)
								{
									loadItem.Id = sendItem.Id;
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
		
		/// <summary>
		/// The callback gets the converted list whenever a response exists, whatever its result
		/// code, and null when there is no response.
		/// </summary>
		public NetworkFrame GetAll(long playerId, Action<List<ClanProto>> resultCallBack)
		{
			if (playerId > 0)
			{
				ClientRequestProto requestModel = NewRequestModel();
				requestModel.Command = "get.all";
				
				return Send("clan", requestModel, delegate(ClientResponseProto response){
					List<ClanProto> result = null;
					if (response != null)
					{
						Debug.Log(string.Format("ClanService::GetAll - result: {0}", response.CurrentResult));
						result = response.ConvertDataList<ClanProto>();
					}
					if (resultCallBack != null)
						resultCallBack(result);
				});
			}
			return null;
		}
		
		public NetworkFrame CreateAll(long playerId, Action<List<ClanProto>> resultCallBack)
		{
			if (playerId > 0)
			{
				ClientRequestProto requestModel = NewRequestModel();
				requestModel.Command = "create.all";
				
				return Send("clan", requestModel, delegate(ClientResponseProto response){
					List<ClanProto> result = null;
					if (response != null)
					{
						Debug.Log(string.Format("ClanService::CreateAll - result: {0}", response.CurrentResult));
						result = response.ConvertDataList<ClanProto>();
					}
					if (resultCallBack != null)
						resultCallBack(result);
				});
			}
			return null;
		}

		/// <summary>
		/// Sends one clan as changed data. On success each returned item is logged as a ClanProto,
		/// but the callback still receives only the int code.
		/// </summary>
		public NetworkFrame UpdateValue(ClanProto clan, Action<int> resultCallBack)
		{
			if (clan != null)
			{
				ClientRequestProto requestModel = NewRequestModel();
				requestModel.Command = "update.value";
				
				requestModel.AddMissingData(clan);
				
				return Send("clan", requestModel, delegate(ClientResponseProto response){
					int result = -1;
					if (response != null)
					{
						Debug.Log(string.Format("ClanService::UpdateValue - result: {0}", response.CurrentResult));
						result = response.CurrentResult == ClientResponseProto.Result.Success ? 1 : 0;
						if (result == 1)
						{
							for (int i = 0; i < response.DataList.Count; i++)
							{
								DataProto sendItem = response.DataList.ElementAtOrDefault(i);
								if (sendItem != null)
								{
									Debug.Log(string.Format("ClanProto - DataList : clanId - {0} , IsOpen - {1} , DollPos - {2}", (sendItem as ClanProto).clanId ,(sendItem as ClanProto).isOpen,(sendItem as ClanProto).dollPos));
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
		
		/// <summary>
		/// Follows the same flow as UpdateValue under the "update.pos" command, but only the first
		/// returned item is logged.
		/// </summary>
		public NetworkFrame UpdatePos(ClanProto clan, Action<int> resultCallBack)
		{
			if (clan != null)
			{
				ClientRequestProto requestModel = NewRequestModel();
				requestModel.Command = "update.pos";
				
				requestModel.AddMissingData(clan);
				
				return Send("clan", requestModel, delegate(ClientResponseProto response){
					int result = -1;
					if (response != null)
					{
						Debug.Log(string.Format("ClanService::UpdatePos - result: {0}", response.CurrentResult));
						result = response.CurrentResult == ClientResponseProto.Result.Success ? 1 : 0;
						if (result == 1)
						{
							DataProto sendItem = response.DataList.ElementAtOrDefault(0);
							if (sendItem != null)
							{
								Debug.Log(string.Format("ClanProto - DataList : clanId - {0} , IsOpen - {1} , DollPos - {2}", (sendItem as ClanProto).clanId ,(sendItem as ClanProto).isOpen,(sendItem as ClanProto).dollPos));
							}
						}
					}
					if (resultCallBack != null)
						resultCallBack(result);
				});
			}
			return null;
		}
		
		/// <summary>
		/// Follows the same flow as GetAll and CreateAll under the "open.all" command.
		/// </summary>
		public NetworkFrame OpenAll(long playerId, Action<List<ClanProto>> resultCallBack)
		{
			if (playerId > 0)
			{
				ClientRequestProto requestModel = NewRequestModel();
				requestModel.Command = "open.all";
				
				return Send("clan", requestModel, delegate(ClientResponseProto response){
					List<ClanProto> result = null;
					if (response != null)
					{
						Debug.Log(string.Format("ClanService::OpenAll - result: {0}", response.CurrentResult));
						result = response.ConvertDataList<ClanProto>();
					}
					if (resultCallBack != null)
						resultCallBack(result);
				});
			}
			return null;
		}
	}
}
