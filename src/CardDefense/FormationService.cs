/*
 * Reads and saves the player's formation through the "formation" path. Get returns the first
 * FormationProto of a successful response, or null. Each save method reports true only for a
 * success result, and false for a failure or a missing response. Positions travel as
 * FormationPositionProto objects: either a batch placed in the request's data list, or a single
 * one built from group, order and card id.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace CardDefense
{
	//진형 리스트 서비스
	public class FormationService : AService
	{
        public FormationService()
        {
        }

		/// <summary>
		/// The result stays null unless the response exists and reports success.
		/// </summary>
		public NetworkFrame Get(Action<FormationProto> resultCallBack)
		{
			ClientRequestProto requestModel = NewRequestModel();
			requestModel.Command = "get";
			
			return Send("formation", requestModel, delegate(ClientResponseProto response){
				FormationProto result = null;
				if (response != null)
				{
					Debug.Log(string.Format("FormationService::Get - result: {0}", response.CurrentResult));
					if (response.CurrentResult == ClientResponseProto.Result.Success)
					{
						result = response.FirstOrDefault<FormationProto>();
					}
				}
				if (resultCallBack != null)
					resultCallBack(result);
			});
		}
		
		/// <summary>
		/// Marks which group is the master formation group; no position data is sent with it.
		/// </summary>
		public NetworkFrame SaveMasterGroup(FormationGroup group, Action<bool> resultCallBack)
		{
			ClientRequestProto requestModel = NewRequestModel();
			requestModel.Command = "save.masterGroup";
			// The group is sent by its contract name, not its number.
			requestModel.Parameters["groupName"] = FormationProto.GroupName(group);
			
			return Send("formation", requestModel, delegate(ClientResponseProto response){
				bool result = false;
				if (response != null)
				{
					Debug.Log(string.Format("FormationService::SaveMasterGroup - result: {0}", response.CurrentResult));
					result = response.CurrentResult == ClientResponseProto.Result.Success;
				}
				if (resultCallBack != null)
					resultCallBack(result);
			});
		}

		/// <summary>
		/// An empty array sends nothing, returns null and never calls the callback. The positions
		/// are added to DataList, whereas SavePosition uses AddMissingData for its single entry.
		/// </summary>
		public NetworkFrame SavePositions(FormationPositionProto[] positions, Action<bool> resultCallBack)
		{
			if (positions.Length > 0)
			{
				ClientRequestProto requestModel = NewRequestModel();
				requestModel.Command = "save.position";
				requestModel.DataList.AddRange(positions);
				
				return Send("formation", requestModel, delegate(ClientResponseProto response){
					bool result = false;
					if (response != null)
					{
						Debug.Log(string.Format("FormationService::SavePositions - result: {0}", response.CurrentResult));
						result = response.CurrentResult == ClientResponseProto.Result.Success;
					}
					if (resultCallBack != null)
						resultCallBack(result);
				});
			}
			return null;
		}

		public NetworkFrame SavePosition(FormationGroup group, int order, long ownCardId, Action<bool> resultCallBack)
		{
			// Clamps inputs before sending: an ownCardId of -5 becomes 0, and an order of 0 or -3
			// becomes 1, so the order sent is always at least 1.
			if (ownCardId < 0) ownCardId = 0;
			if (order <= 0) order = 1;
			
			ClientRequestProto requestModel = NewRequestModel();
			requestModel.Command = "save.position";
			requestModel.AddMissingData(new FormationPositionProto{Group = group, Order = order, OwnCardId = ownCardId});
			
			return Send("formation", requestModel, delegate(ClientResponseProto response){
				bool result = false;
				if (response != null)
				{
					Debug.Log(string.Format("FormationService::SavePosition - result: {0}", response.CurrentResult));
					result = response.CurrentResult == ClientResponseProto.Result.Success;
				}
				if (resultCallBack != null)
					resultCallBack(result);
			});
		}
	}
}
