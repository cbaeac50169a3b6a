/*
 * Gather-quest calls on the "gatherQuest" path: a bulk save that copies server ids back onto new
 * quests, a fetch of all quests, and a reward claim. The save and fetch both pass the player id as
 * the "id" parameter and need it to be positive. Every method returns null and skips the callback
 * when its guard fails.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace CardDefense
{
	//수집 퀘스트
	public class GatherQuestService : AService
	{
        public GatherQuestService()
        {
        }

		/// <summary>
		/// Reports -1 when there is no response, 0 on a non-success result and 1 on success.
		/// </summary>
		public NetworkFrame SaveAll(long playerId, List<GatherQuestProto> questList, Action<int> resultCallBack)
		{
			if (playerId > 0 && questList != null && questList.Count > 0)
			{
				ClientRequestProto requestModel = NewRequestModel();
				requestModel.Command = "save.all";
				requestModel.Parameters["id"] = playerId.ToString();
				requestModel.GetMissingDataList().AddRange(questList.ToArray());
				return Send("gatherQuest", requestModel, delegate(ClientResponseProto response){
					int result = -1;
					if (response != null)
					{
						Debug.Log(string.Format("GatherQuestService::AddAll - result: {0}", response.CurrentResult));
						result = response.CurrentResult == ClientResponseProto.Result.Success ? 1 : 0;
						if (result == 1)
						{
							// Ids are matched by position: quest i with an Id of 0 or less takes
							// the Id of response item i. Quests that already have an Id, or that
							// have no counterpart in a shorter response, stay as they were.
							for (int i = 0; i < questList.Count; i++)
							{
								DataProto sendItem = response.DataList.ElementAtOrDefault(i);
								GatherQuestProto loadItem = questList[i];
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
		
		public NetworkFrame GetAll(long playerId, Action<List<GatherQuestProto>> resultCallBack)
		{
			if (playerId > 0)
			{
				ClientRequestProto requestModel = NewRequestModel();
				requestModel.Command = "get.all";
				requestModel.Parameters["id"] = playerId.ToString();
				return Send("gatherQuest", requestModel, delegate(ClientResponseProto response){
					List<GatherQuestProto> result = null;
					if (response != null)
					{
						Debug.Log(string.Format("GatherQuestService::GetAll - result: {0}", response.CurrentResult));
						result = response.ConvertDataList<GatherQuestProto>();
					}
					if (resultCallBack != null)
						resultCallBack(result);
				});
			}
			return null;
		}
		
		/// <summary>
		/// Sends the quest as changed data and returns the response's raw data list as the reward,
		/// whatever the result code; a missing response gives null.
		/// </summary>
		public NetworkFrame GetReward(GatherQuestProto quest, Action<List<DataProto>> resultCallBack)
		{
			if (quest != null)
			{
				ClientRequestProto requestModel = NewRequestModel();
				requestModel.Command = "update.getReward";
				
				requestModel.AddMissingData(quest);
				
				return Send("gatherQuest", requestModel, delegate(ClientResponseProto response){
					List<DataProto> result = null;
					if (response != null)
					{
						Debug.Log(string.Format("GatherQuestService::GetReward - result: {0}", response.CurrentResult));
						result = response.DataList;
					}
					if (resultCallBack != null)
						resultCallBack(result);
				});
			}
			return null;
		}
	}
}
