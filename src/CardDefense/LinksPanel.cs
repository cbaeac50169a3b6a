/*
 * Lists link banners on Start. After checking editor fields and the prefab, it wires the close
 * button, raises full-screen loading, and fills the grid with one LinkListItem per Links entry in
 * NewsTable.
 */
using UnityEngine;

namespace CardDefense
{
	public class LinksPanel : MonoBehaviour
	{
		private const string LinkListItemPrefabPath = "Game/Friends/LinkListItem";

		static string[] resourcePaths =
		{
			LinkListItemPrefabPath,
		};

		public GameObject CloseButton;
		public UIGrid LinksGrid;

		protected void Start()
		{
			InitialPanel();
		}

		/// <summary>
		/// Returns false, with a logged error, before wiring anything if a public field is
		/// unassigned or the prefab is missing.
		/// </summary>
		private bool InitialPanel()
		{
			if (Utils.CheckPublicFieldsHaveNull(this))
				return Utils.ErrorLog("EditorVarsCheck failed");

			if (Utils.CheckResourcesNotExist(resourcePaths))
				return Utils.ErrorLog("ResourceCheck failed");

			UIEventListener.Get(CloseButton).onClick = OnCloseButtonClick;
			SocialMainPanel.Instance.ShowFullScreenLoading();
			
			InitialLinksList();
			
			return true;
		}

		/// <summary>
		/// Existing children are destroyed before rows are added. Rows whose prefab lacks
		/// LinkListItem stay in the grid without data.
		/// </summary>
		private void InitialLinksList()
		{
			var allChildTransform = LinksGrid.GetChildList();
			foreach(var child in allChildTransform)
			{
				Destroy(child.gameObject);
			}

			var itemPrefab = FileLoader.Load<GameObject>(LinkListItemPrefabPath);
			var itemDatas = DataTable<NewsTable, NewsTable.Item>.Instance.GetItemList(NewsTable.TypeEnum.Links);
			foreach(var itemData in itemDatas)
			{
				var newItem = NGUITools.AddChild(LinksGrid.gameObject, itemPrefab);
				var itemCom = newItem.GetComponent<LinkListItem>();
				if (itemCom == null)
					continue;
				
				itemCom.ItemData = itemData;
			}
		}

		/// <summary>
		/// Only deactivates the panel; the rows remain until the next build.
		/// </summary>
		private void OnCloseButtonClick(GameObject gameObj)
		{
			gameObject.SetActive(false);
		}
	}
}
