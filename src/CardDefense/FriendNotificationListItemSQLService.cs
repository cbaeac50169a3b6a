/*
 * Sends a confirm or reject decision on one friend request through the FriendNotification server
 * filter. It reports the resulting friend count to a single stored callback, with -1 standing for
 * any failure. Each call replaces the stored callback.
 */
using UnityEngine;

namespace CardDefense
{
	public class FriendNotificationListItemSQLService : AService
	{
		private const string FriendNotificationDecisionCommand = "FriendNotificationDecision";
		private const string FriendNotificationDecisionName = "FriendNotificationDecision";
		private const string FriendCountName = "FriendCount";

		/// <summary>
		/// Sent as its integer value; for example, Confirm goes as "1" and Reject as "2".
		/// </summary>
		public enum NotificationDecision
		{
			None = 0,
			Confirm = 1,
			Reject = 2,
		}
		
		public NetworkFrame FriendNotificationDecision(long friendPlayerId, NotificationDecision decision, System.Action<int> callback)
		{
			OnFriendNotificationDecisionFinishedCallback = callback;
			
			var request = NewRequestModel();
			request.Command = FriendNotificationDecisionCommand;
			request.GetMissingParameters().Add(FriendNotificationDecisionName, ((int)decision).ToString());
			request.GetMissingParameters().Add("FriendPlayerId", friendPlayerId.ToString());

			return Send(FriendNotificationSQLService.FilterInServer, request, OnFriendNotificationDecisionFinished);
		}

		/// <summary>
		/// The callback receives -1 unless the result is Success and FriendCount parses as an
		/// integer. A failed TryParse leaves 0, so it is reset to -1.
		/// </summary>
		private void OnFriendNotificationDecisionFinished(ClientResponseProto response)
		{
			Debug.Log(string.Format("OnFriendNotificationDecisionFinished result: {0}", response.CurrentResult));
			
			var currentFriedCount = -1;
			if (response.CurrentResult == ClientResponseProto.Result.Success && response.GetMissingParameters().ContainsKey(FriendCountName))
			{
				var countString = response.GetMissingParameters()[FriendCountName];
				if (!int.TryParse(countString, out currentFriedCount))
				{
					currentFriedCount = -1;
				}
			}
			
			if (OnFriendNotificationDecisionFinishedCallback != null)
			{
				OnFriendNotificationDecisionFinishedCallback(currentFriedCount);
			}
		}
		
		private System.Action<int> OnFriendNotificationDecisionFinishedCallback
		{
			get;
			set;
		}
	}
}
