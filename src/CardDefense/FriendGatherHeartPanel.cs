/*
 * Builds and sorts the heart-gathering friend list. On first enable, InitialPanel checks editor
 * fields and the row prefab, adds a FriendGatherHeartSQLService, and requests the list. Later
 * enables refetch only when SocialMainPanel has flagged this tab. Each reply rebuilds the grid
 * from scratch and keeps the created rows in CurrentFriendItemList. DoSort reorders that list with
 * one of two comparisons picked by CurrentSortingIndex, which the switch button cycles.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CardDefense
{
	public class FriendGatherHeartPanel : MonoBehaviour
	{
		private const string FriendGatherHeartListItemPrefabPath = "Game/Friends/FriendGatherHeartListItem";

		/// <summary>
		/// Checked by InitialPanel before anything is built.
		/// </summary>
		static string[] resourcePaths =
		{
			FriendGatherHeartListItemPrefabPath,
		};
		
		public UIGrid FriendGrid;
		public GameObject SwitchSortingButton;
		public UILabel CurrentSortingLabel;
		public GameObject NoFriendTip;

		private FriendGatherHeartSQLService SQLService
		{
			get;
			set;
		}
		
		private int CurrentSortingIndex
		{
			get;
			set;
		}
		
		/// <summary>
		/// Parallel to SortingDelegates: entry i labels the order that comparison i produces, so
		/// both arrays must keep the same length and order.
		/// </summary>
		private static string[] SortingStrings =
		{
			"完成度",
			"人氣度",
		};

		private static System.Comparison<FriendGatherHeartListItem>[] SortingDelegates =
		{
			Completed_Order,
			FriendHeartCount_Order,
		};
		
		private List<FriendGatherHeartListItem> CurrentFriendItemList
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
		/// A failed InitialPanel leaves the flag false, so the next enable retries the whole setup.
		/// </summary>
		protected void OnEnable()
		{
			if (InitialPanelSuccess)
			{
				if (SocialMainPanel.Instance.CheckNeedUpdatedTab(SocialMainPanel.Part.FriendGatherHeart))
				{
					InitialFriendList();
				}
			}
			else
			{
				InitialPanelSuccess = InitialPanel();
			}
		}

		/// <summary>
		/// Returns false, with a logged error, if any public field is unassigned or the prefab is
		/// missing; the service component is added once and reused.
		/// </summary>
		private bool InitialPanel()
		{
			if (Utils.CheckPublicFieldsHaveNull(this))
				return Utils.ErrorLog("EditorVarsCheck failed");

			if (Utils.CheckResourcesNotExist(resourcePaths))
				return Utils.ErrorLog("ResourceCheck failed");

			if (SQLService == null)
			{
				SQLService = gameObject.AddComponent<FriendGatherHeartSQLService>();
			}
			
			CurrentSortingIndex = 0;
			InitialFriendList();
			
			return true;
		}

		private void InitialFriendList()
		{
			SocialMainPanel.Instance.ShowFullScreenLoading();
			SQLService.GetFriend(OnGetFriendFinished);
		}
		
		/// <summary>
		/// Old rows are destroyed and the no-friend tip is shown first, so a null reply or list
		/// leaves an empty grid with the tip. Rows whose prefab lacks the component are left out of
		/// the sort list but stay in the grid. The tip is hidden by the reply's count, not by the
		/// number of rows built.
		/// </summary>
		private void OnGetFriendFinished(FriendGatherHeartProto friendGatherHeartProto)
		{
			var allChildTransform = FriendGrid.GetChildList();
			foreach(var child in allChildTransform)
			{
				Destroy(child.gameObject);
			}
				
			NoFriendTip.SetActive(true);

			if (Utils.IsNull(friendGatherHeartProto, "OnGetFriendFinished friendGatherHeartProto"))
				return;

			if (Utils.IsNull(friendGatherHeartProto.FriendItemList, "OnGetFriendFinished friendGatherHeartProto.FriendItemList"))
				return;
			
			if (CurrentFriendItemList == null)
			{
				CurrentFriendItemList = new List<FriendGatherHeartListItem>(friendGatherHeartProto.FriendItemList.Count);
			}

			CurrentFriendItemList.Clear();
			var itemPrefab = FileLoader.Load<GameObject>(FriendGatherHeartListItemPrefabPath);
			foreach(var itemData in friendGatherHeartProto.FriendItemList)
			{
				var newItem = NGUITools.AddChild(FriendGrid.gameObject, itemPrefab);
				var itemCom = newItem.GetComponent<FriendGatherHeartListItem>();
				if (itemCom == null)
					continue;
				
				itemCom.ItemData = itemData;
				CurrentFriendItemList.Add(itemCom);
			}
			
			if (friendGatherHeartProto.FriendItemList.Count > 0)
			{
				NoFriendTip.SetActive(false);
			}
			// Assigned rather than added, so repeated loads keep a single click handler.
			UIEventListener.Get(SwitchSortingButton).onClick = OnSwitchSortingButtonClick;
			DoSort();
		}
		
		private void OnSwitchSortingButtonClick(GameObject gameObj)
		{
			// The index may reach SortingStrings.Length here, and DoSort wraps it: from 1 it
			// becomes 2, then resets to 0.
			CurrentSortingIndex++;
			DoSort();
		}
		
		/// <summary>
		/// Each row is renamed with its zero-padded position, such as "0000" and "0001", so a grid
		/// that orders children by name follows the sorted list on the next reposition.
		/// </summary>
		private void DoSort()
		{
			if (CurrentSortingIndex == SortingStrings.Length)
			{
				CurrentSortingIndex = 0;
			}
			
			CurrentSortingLabel.text = SortingStrings[CurrentSortingIndex];
			CurrentFriendItemList.Sort(SortingDelegates[CurrentSortingIndex]);
			for (int i = 0; i < CurrentFriendItemList.Count; ++i)
			{
				CurrentFriendItemList[i].name = i.ToString("0000");
			}
			FriendGrid.repositionNow = true;
		}
		
		/// <summary>
		/// Ascending by shortage, so rows closest to their item come first; for example, shortage 1
		/// sorts before 4.
		/// </summary>
		private static int Completed_Order(FriendGatherHeartListItem left, FriendGatherHeartListItem right)
		{
			if (left.ItemHeartPointShortageCount > right.ItemHeartPointShortageCount)
			{
				return 1;
			}
			if (left.ItemHeartPointShortageCount < right.ItemHeartPointShortageCount)
			{
				return -1;
			}
			return 0;
		}

		/// <summary>
		/// Descending by the friend's own heart count; for example, 50 sorts before 20.
		/// </summary>
		private static int FriendHeartCount_Order(FriendGatherHeartListItem left, FriendGatherHeartListItem right)
		{
			if (left.ItemData.FriendSelfHeartPointCount > right.ItemData.FriendSelfHeartPointCount)
			{
				return -1;
			}
			if (left.ItemData.FriendSelfHeartPointCount < right.ItemData.FriendSelfHeartPointCount)
			{
				return 1;
			}
			return 0;
		}

	}
}
