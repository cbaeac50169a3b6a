/*
 * Holds a serializable fight character record and a service on the "fight" path that sends revive
 * and reset commands. The service is reached through a static Instance that is filled from
 * ServiceFactory on first access.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using ProtoBuf;
using Renmeto;

namespace CardDefense
{

	/// <summary>
	/// Protocol-buffer record pairing an owned card id with its hit points, under member numbers 2
	/// and 3.
	/// </summary>
	[Serializable]
	[ProtoContract]
	public class FightCharacter : DataProto
	{
		[ProtoMember(2)]
		public long ownCardId;
		
		[ProtoMember(3)]
		public int hp;
	}

	public class FightService : AService
	{
		private const string Path = "fight";

		private static FightService _instance; 

		public Dictionary<long, LongBattleCharacterProto> characters = new Dictionary<long, LongBattleCharacterProto>();

		public int fightId = 0;
		
		public FightService()
		{
		}

		
		public static FightService Instance
		{
			get 
			{
				if (_instance == null)
				{
					_instance = ServiceFactory.Instance.GetService<FightService>();
				}
				
				return _instance;
			}
		}

		public int GetReviveItemCount()
		{
			return 0;
		}
		

		/// <summary>
		/// Sends "revive" with parameter "u" set to "i" for ReviveOption.Item or "g" for
		/// ReviveOption.Gems; any other option sends no "u" parameter. The raw response is passed
		/// to onResponse unchanged.
		/// </summary>
		public void Revive(ReviveOption option, Action<ClientResponseProto> onResponse)
		{
			Debug.Log(string.Format("Revive {0}", option));
			
			ClientRequestProto requestModel = NewRequestModel();
			requestModel.Command = "revive";

			if (option == ReviveOption.Item)
			{
				requestModel.Parameters.Add("u", "i");
			}
			else if (option == ReviveOption.Gems)
			{
				requestModel.Parameters.Add("u", "g");
			}

			Send(Path, requestModel, response => {
				onResponse(response);
			});
		}

		/// <summary>
		/// Reports 1 to onResult when the reset succeeds and 0 otherwise.
		/// </summary>
		public void ResetAll(Action<int> onResult)
		{
			ClientRequestProto requestModel = NewRequestModel();
			requestModel.Command = "reset.all";
			
			Send(Path, requestModel, delegate(ClientResponseProto response){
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
