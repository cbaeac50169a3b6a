/*
 * Shows incoming friend requests. On first enable, InitialPanel checks editor fields and the row
 * prefab, adds a FriendNotificationSQLService, and requests notifications. Later enables refetch
 * only when SocialMainPanel has flagged this tab. Each reply destroys the old rows and builds new
 * ones in reverse order.
 */
using UnityEngine;

namespace CardDefense
{
	public class FriendNotificationPanel : MonoBehaviour
	{
		private const string FriendNotificationListItemPrefabPath = "Game/Friends/FriendNotificationListItem";
		
		static string[] resourcePaths =
		{
			FriendNotificationListItemPrefabPath,
		};
		
		public UIGrid NotificationGrid;
		public GameObject NoFriendTip;
		
		private FriendNotificationSQLService NotificationSQLService
		{
			get;
			set;
		}

		private bool InitialPanelSuccess
		{
			get;
			set;
		}
		
		/// <summary>
		/// A failed InitialPanel leaves the flag false, so the next enable retries.
		/// </summary>
		protected void OnEnable()
		{
			if (InitialPanelSuccess)
			{
				if (SocialMainPanel.Instance.CheckNeedUpdatedTab(SocialMainPanel.Part.FriendNotification))
				{
					InitialFriendNotificationList();
				}
			}
			else
			{
				InitialPanelSuccess = InitialPanel();
			}
		}

		private bool InitialPanel()
		{
			if (Utils.CheckPublicFieldsHaveNull(this))
				return Utils.ErrorLog("EditorVarsCheck failed");

			if (Utils.CheckResourcesNotExist(resourcePaths))
				return Utils.ErrorLog("ResourceCheck failed");

			if (NotificationSQLService == null)
			{
				NotificationSQLService = gameObject.AddComponent<FriendNotificationSQLService>();
			}
			
			InitialFriendNotificationList();
			
			return true;
		}
		
		private void InitialFriendNotificationList()
		{
			SocialMainPanel.Instance.ShowFullScreenLoading();
			NotificationSQLService.GetFriendNotifiction(OnGetFriendNotifictionFinished);
		}
		
		/// <summary>
		/// A null reply or list leaves an emptied grid with the tip showing. Entries are added from
		/// last to first, so the server's last entry is named "0000" and comes first. The index
		/// advances only for rows that carry the component.
		/// </summary>
		private void OnGetFriendNotifictionFinished(FriendNotificationProto notification)
		{
			var allChildTransform = NotificationGrid.GetChildList();
			foreach(var child in allChildTransform)
			{
				Destroy(child.gameObject);
			}
			
			NoFriendTip.SetActive(true);
			
			if (Utils.IsNull(notification, "OnGetFriendNotifictionFinished notification"))
				return;

			if (notification.FriendItemList == null)
				return;

			var index = 0;
			var itemPrefab = FileLoader.Load<GameObject>(FriendNotificationListItemPrefabPath);
			for (var i = notification.FriendItemList.Count - 1; i >= 0; i--)
			{
				var newItem = NGUITools.AddChild(NotificationGrid.gameObject, itemPrefab);
				var itemCom = newItem.GetComponent<FriendNotificationListItem>();
				if (itemCom == null)
					continue;
				
				newItem.name = (index++).ToString("0000");
				itemCom.ItemData = notification.FriendItemList[i];
			}
			
			if (notification.FriendItemList.Count > 0)
			{
				NoFriendTip.SetActive(false);
			}
			NotificationGrid.repositionNow = true;
		}
	}
}
