/*
 * Drives one pending friend request row, adding confirm and reject buttons and a gift marker on
 * top of the last-login display. Both buttons mask the row and send a decision through a lazily
 * added FriendNotificationListItemSQLService, and share one completion handler. On success the row
 * updates the friend count, flags dependent tabs for reload, and removes itself from view.
 */
using UnityEngine;

namespace CardDefense
{
	public class FriendNotificationListItem : LastLoginFriendListItem
	{
		public GameObject ConfirmFriendButton;
		public GameObject RejectFriendButton;
		public GameObject AlphaMaskBlock;
		public GameObject GiftSprite;
		
		/// <summary>
		/// Added to this GameObject on first use only.
		/// </summary>
		private FriendNotificationListItemSQLService NotificationSQLService
		{
			get
			{
				if (mNotificationSQLService == null)
				{
					mNotificationSQLService = gameObject.AddComponent<FriendNotificationListItemSQLService>();
				}
				return mNotificationSQLService;
			}
		}
		private FriendNotificationListItemSQLService mNotificationSQLService;
		
		/// <summary>
		/// Base Start runs first, and the mask starts hidden.
		/// </summary>
		protected override void Start()
		{
			base.Start();
			
			if (ConfirmFriendButton != null)
			{
				UIEventListener.Get(ConfirmFriendButton).onClick = OnConfirmFriendButtonClick;
			}

			if (RejectFriendButton != null)
			{
				UIEventListener.Get(RejectFriendButton).onClick = OnRejectFriendButtonClick;
			}
			
			ShowAlphaMaskBlock(false);
		}
		
		/// <summary>
		/// Showing also raises the panel's full-screen loading, even without a mask object.
		/// </summary>
		void ShowAlphaMaskBlock(bool isShow)
		{
			if(isShow)
			{
				SocialMainPanel.Instance.ShowFullScreenLoading();
			}
			if (AlphaMaskBlock == null)
			{
				return;
			}
			AlphaMaskBlock.SetActive(isShow);
		}
		
		private void ShowGiftSprite(bool isShow)
		{
			if (GiftSprite == null)
			{
				return;
			}
			GiftSprite.SetActive(isShow);
		}
		
		public FriendNotificationProto.FriendListItemData ItemData
		{
			get { return mItemData; }
			// Assigning FriendData goes through the overridden setter, which also refreshes the
			// last-login labels. The gift icon then follows HaveNewFriendGift.
			set
			{
				mItemData = value;
				FriendData = value.FriendData;
				ShowGiftSprite(value.HaveNewFriendGift);
			}
		}
		private FriendNotificationProto.FriendListItemData mItemData;

		private void OnConfirmFriendButtonClick(GameObject go)
		{
			ShowAlphaMaskBlock(true);
			NotificationSQLService.FriendNotificationDecision(FriendData.FriendPlayerId, FriendNotificationListItemSQLService.NotificationDecision.Confirm, OnFriendNotificationDecisionFinished);
		}
		
		/// <summary>
		/// A negative count means the request failed: the mask is lifted and the row stays.
		/// Otherwise the count goes to the social panel, the Friend and FriendGatherHeart tabs are
		/// flagged for reload, and the row is hidden while its parent grid, if any, repositions to
		/// close the gap.
		/// </summary>
		private void OnFriendNotificationDecisionFinished(int currentFriendCount)
		{
			Debug.Log("OnFriendNotificationDecisionFinished currentFriendCount = " + currentFriendCount);
			if (currentFriendCount < 0)
			{
				ShowAlphaMaskBlock(false);
				return;
			}
			
			SocialMainPanel.Instance.UpdateCurrentFriendCount(currentFriendCount);
			
			SocialMainPanel.Instance.SetNeedUpdatedTab(SocialMainPanel.Part.Friend);
			SocialMainPanel.Instance.SetNeedUpdatedTab(SocialMainPanel.Part.FriendGatherHeart);
			
			gameObject.SetActive(false);
			var grid = transform.parent.GetComponent<UIGrid>();
			if (grid != null)
			{
				grid.repositionNow = true;
			}
		}

		private void OnRejectFriendButtonClick(GameObject go)
		{
			ShowAlphaMaskBlock(true);
			NotificationSQLService.FriendNotificationDecision(FriendData.FriendPlayerId, FriendNotificationListItemSQLService.NotificationDecision.Reject, OnFriendNotificationDecisionFinished);
		}
	}
}
