/*
 * Requests the heart-gathering friend list with the GetFriend command and hands the first
 * FriendGatherHeartProto in the reply, or null, to the callback. FilterInServer is shared with the
 * per-row add-heart service. Only the most recent callback is kept.
 */
using UnityEngine;

namespace CardDefense
{
	public class FriendGatherHeartSQLService : AService
	{
		public const string FilterInServer = "FriendGatherHeart";
		private const string GetFriendCommand = "GetFriend";
		
		public NetworkFrame GetFriend(System.Action<FriendGatherHeartProto> callback)
		{
			OnGetFriendFinishedCallback = callback;
			
			var request = NewRequestModel();
			request.Command = GetFriendCommand;
			return Send(FilterInServer, request, OnGetFriendFinished);
		}

		private void OnGetFriendFinished(ClientResponseProto response)
		{
			Debug.Log(string.Format("OnGetFriendFinished result: {0}", response.CurrentResult));

			if (OnGetFriendFinishedCallback != null)
			{
				OnGetFriendFinishedCallback(response.FirstOrDefault<FriendGatherHeartProto>());
			}
		}
		
		private System.Action<FriendGatherHeartProto> OnGetFriendFinishedCallback
		{
			get;
			set;
		}
	}
}
