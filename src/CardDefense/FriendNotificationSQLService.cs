/*
 * Requests pending friend notifications with the GetFriendNotifiction command and hands the first
 * FriendNotificationProto in the reply, or null, to the callback. FilterInServer is also used by
 * the per-row decision service. Only the most recent callback is kept.
 */
using UnityEngine;

namespace CardDefense
{
	public class FriendNotificationSQLService : AService
	{
		public const string FilterInServer = "FriendNotification";
		private const string GetFriendNotifictionCommand = "GetFriendNotifiction";
		
		public NetworkFrame GetFriendNotifiction(System.Action<FriendNotificationProto> callback)
		{
			OnGetFriendNotifictionFinishedCallback = callback;
			
			var request = NewRequestModel();
			request.Command = GetFriendNotifictionCommand;
			return Send(FilterInServer, request, OnGetFriendNotifictionFinished);
		}

		private void OnGetFriendNotifictionFinished(ClientResponseProto response)
		{
			Debug.Log(string.Format("OnGetFriendNotifictionFinished result: {0}", response.CurrentResult));

			if (OnGetFriendNotifictionFinishedCallback != null)
			{
				OnGetFriendNotifictionFinishedCallback(response.FirstOrDefault<FriendNotificationProto>());
			}
		}
		
		private System.Action<FriendNotificationProto> OnGetFriendNotifictionFinishedCallback
		{
			get;
			set;
		}
	}
}
