/*
 * Sends the AddHeartPoint command for one friend through the FriendGatherHeart server filter and
 * turns the reply into an AddHeartPointResult for the caller. The callback is held in a single
 * property. Each call therefore replaces the previous one, and only the latest is invoked when a
 * reply arrives.
 */
using UnityEngine;

namespace CardDefense
{
	public class FriendGatherHeartListItemSQLService : AService
	{
		private const string AddHeartPointCommand = "AddHeartPoint";
		private const string ExchangeItemIdName = "ExchangeItemId";
		
		/// <summary>
		/// The friend ID is sent as a string parameter named FriendPlayerId; the returned
		/// NetworkFrame is whatever Send returns.
		/// </summary>
		public NetworkFrame AddHeartPoint(long friendPlayerId, System.Action<AddHeartPointResult> callback)
		{
			OnAddHeartPointFinishedCallback = callback;
			
			var request = NewRequestModel();
			request.Command = AddHeartPointCommand;
			request.GetMissingParameters().Add("FriendPlayerId", friendPlayerId.ToString());

			return Send(FriendGatherHeartSQLService.FilterInServer, request, OnAddHeartPointFinished);
		}

		private void OnAddHeartPointFinished(ClientResponseProto response)
		{
			Debug.Log(string.Format("OnAddHeartPointFinished result: {0}", response.CurrentResult));
			
			var resultData = new AddHeartPointResult();

			// ExchangeItemId stays 0 when the parameter is absent or is not an integer, and the
			// list item reads 0 as no exchange.
			if (response.GetMissingParameters().ContainsKey(ExchangeItemIdName))
			{
				int.TryParse(response.GetMissingParameters()[ExchangeItemIdName], out resultData.ExchangeItemId);
			}
			
			resultData.ResultState = response.CurrentResult;
			
			var friendGatherHeartProto = response.FirstOrDefault<FriendGatherHeartProto>();
			// NewItemData is filled only when the reply holds exactly one list entry; otherwise it
			// stays null.
			if (friendGatherHeartProto != null && friendGatherHeartProto.FriendItemList != null && friendGatherHeartProto.FriendItemList.Count == 1)
			{
				resultData.NewItemData = friendGatherHeartProto.FriendItemList[0];
			}

			if (OnAddHeartPointFinishedCallback != null)
			{
				OnAddHeartPointFinishedCallback(resultData);
			}
		}
		
		public class AddHeartPointResult
		{
			public ClientResponseProto.Result ResultState;
			public int ExchangeItemId;
			public FriendGatherHeartProto.FriendListItemData NewItemData;
		}
		
		private System.Action<AddHeartPointResult> OnAddHeartPointFinishedCallback
		{
			get;
			set;
		}
	}
}
