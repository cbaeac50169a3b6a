/*
 * Requests on the "FightFriend" path. One fetches the fight-friend list as FightFriendProto
 * objects. The other sends a selection and reports -1 for no response, 0 for a non-success result
 * and 1 for success. Neither method sends anything or calls back when playerId is not positive;
 * both return null then.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using ProtoBuf;

namespace CardDefense
{
	
	public class FightFriendService : AService
	{
		public FightFriendService()
		{

		}

		public NetworkFrame GetFightFriendCommand(long playerId, Action<List<FightFriendProto>> resultCallBack)
		{
			if (playerId > 0)
			{
				ClientRequestProto requestModel = NewRequestModel();
				requestModel.Command = "GetFightFriend";
				
				return Send("FightFriend", requestModel, delegate(ClientResponseProto response)
				{
					List<FightFriendProto> result = null;

					if (response != null)
					{
						Debug.Log(string.Format("FightFriendService::GetFightFriendCommand - result: {0}", response.CurrentResult));
						result = response.ConvertDataList<FightFriendProto>();
					}
					if (resultCallBack != null)
					{
						resultCallBack(result);
					}
				});
			}
			return null;
		}

		public NetworkFrame SelectFightFriendCommand(long playerId, Action<int> resultCallBack)
		{
			if (playerId > 0)
			{
				ClientRequestProto requestModel = NewRequestModel();
				requestModel.Command = "SelectFightFriend";
				// The method's own playerId argument is what goes out as the "FriendPlayerId"
				// parameter.
				requestModel.Parameters.Add("FriendPlayerId",playerId.ToString());
	
				return Send("FightFriend", requestModel, delegate(ClientResponseProto response)
				{
					int result = -1;
					if (response != null)
						result = response.CurrentResult == ClientResponseProto.Result.Success ? 1 : 0;
					
					if (response != null)
					{
						Debug.Log(string.Format("FightFriendService::GetFightFriendCommand - result: {0}", response.CurrentResult));
					}
					if (resultCallBack != null)
					{
						resultCallBack(result);
					}
				});
			}
			return null;
		}
	}
}
