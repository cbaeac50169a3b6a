/*
 * Owned-card calls on the "ownCards" path: toggling a card's lock, fetching the full card list,
 * and equipping one card on a character. Results go to callbacks as a bool or a list. A failed
 * guard on SaveLock or GetAll calls the callback at once with false or null, while
 * SaveCharacterEquip stays silent in that case. Every method returns null when it sends nothing.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace CardDefense
{
	public class OwnCardService : AService
	{
        public OwnCardService()
        {
        }

		/// <summary>
		/// The id and lock flag travel as changed parameters, with the flag written as "True" or
		/// "False" by bool.ToString.
		/// </summary>
		public NetworkFrame SaveLock(long ownCardId, bool islock, Action<bool> resultCallback = null)
		{
			if (ownCardId > 0)
			{
				ClientRequestProto requestModel = NewRequestModel();
				requestModel.Command = "save.lock";
				requestModel.GetMissingParameters().Add("ownCardId", ownCardId.ToString());
				requestModel.GetMissingParameters().Add("lock", islock.ToString());

				return Send("ownCards", requestModel, delegate(ClientResponseProto response)
				{
					bool result = response != null ? response.CurrentResult == ClientResponseProto.Result.Success : false;
					Debug.Log(string.Format("OwnCardService::SaveLock - result: {0}", result));
					if (resultCallback != null)
						resultCallback(result);
				});
			}
			else
			{
				if (resultCallback != null)
					resultCallback(false);
			}
			return null;
		}
		
		public NetworkFrame GetAll(long playerId, Action<List<OwnCardData>> resultCallBack)
		{
			if (playerId > 0)
			{
				ClientRequestProto requestModel = NewRequestModel();
				requestModel.Command = "get.all";
				requestModel.Parameters["id"] = playerId.ToString();
				
				return Send("ownCards", requestModel, delegate(ClientResponseProto response){
					List<OwnCardData> result = null;
					if (response != null)
					{
						// The cards are read from the missing data list, not from DataList.
						List<DataProto> missingDataList = response.GetMissingDataList(); 
						Debug.Log(string.Format("OwnCardService::GetAll - result: {0}, datas:{1}", response.CurrentResult, missingDataList.Count));
						// A successful response with no cards still yields null, not an empty
						// list.
						if (response.CurrentResult == ClientResponseProto.Result.Success  &&  missingDataList.Count > 0)
						{
							result = new List<OwnCardData>(missingDataList.Count);
							for (int i = 0; i < missingDataList.Count; i++)
							{
								// Items may arrive as OwnCardData, or as OwnCardProto, which is
								// mapped to OwnCardData. Any other type is logged and skipped, so
								// the result can be shorter than the data received.
								if (missingDataList[i] is OwnCardData)
								{
									result.Add((OwnCardData)missingDataList[i]);
								}
								else if (missingDataList[i] is OwnCardProto)
								{
									OwnCardProto ownCardProto = (OwnCardProto)missingDataList[i];
									result.Add(ownCardProto.MappingGet<OwnCardData>());
								}
								else
								{
									Debug.LogError(string.Format("OwnCardService::GetAll - can't define '{0}' at row {1}.", missingDataList[i], i));
								}
							}
						}
					}
					if (resultCallBack != null)
						resultCallBack(result);
				});
			}
			else
			{
				if (resultCallBack != null)
					resultCallBack(null);
			}
			return null;
		}

		public NetworkFrame SaveCharacterEquip(long ownCardCharacterId, long ownCardEquipId, CharacterEquip equip, Action<bool> resultCallback)
		{
			if (ownCardCharacterId > 0)
			{
				ClientRequestProto requestModel = NewRequestModel();
				requestModel.Command = "save.characterEquip";
				requestModel.Parameters["ownCardCharacterId"] = ownCardCharacterId.ToString();
				requestModel.Parameters["ownCardEquipId"] = ownCardEquipId.ToString();
				// The equip slot is sent as its integer value, so the request depends on the
				// enum's numbering.
				requestModel.Parameters["equip"] = ((int)equip).ToString();
				
				return Send("ownCards", requestModel, delegate(ClientResponseProto response)
				{
					bool result = false;
					if (response != null)
					{
						result = response.CurrentResult == ClientResponseProto.Result.Success;
					}
					Debug.Log(string.Format("OwnCardService::SaveCharacterEquip - result: {0}", result));
					if (resultCallback != null)
						resultCallback(result);
				});
			}
			return null;
		}
	}
}
