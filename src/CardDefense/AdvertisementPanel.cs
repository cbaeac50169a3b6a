/*
 * Fills a grid with advertisement banners when the panel starts. InitialPanel first checks the
 * public editor fields and that the region-formatted banner prefab resource exists, logging and
 * stopping on either failure. It then destroys the grid's existing children and adds one prefab
 * instance per advertisement entry in NewsTable, handing each entry to that instance's
 * LinkListItem.
 */
using UnityEngine;

namespace CardDefense
{
    public class AdvertisementPanel : MonoBehaviour
	{
        /* ----------------------------------------
         * EditorVars
         * ---------------------------------------- */
        public UIGrid AdvertisementGrid;
        
        /* ----------------------------------------
         * ResourcePath
         * ---------------------------------------- */
        protected string AdvertisementListItemPrefabPath
        {
            get
            {
                return GameConfigDefined.Instance.RegionFormat("Game/Advertisement/Banner");
            }
        }
        
        /* ----------------------------------------
         * Members
         * ---------------------------------------- */
        protected void Start()
        {
            InitialPanel();
        }

        /// <summary>
        /// Initial this panel
        /// </summary>
        /// <returns>Initial result</returns>
        private bool InitialPanel()
        {
            if(Utils.CheckPublicFieldsHaveNull(this))
                return Utils.ErrorLog("EditorVarsCheck failed");

            string[] resourcePaths = {AdvertisementListItemPrefabPath};
            if(Utils.CheckResourcesNotExist(resourcePaths))
                return Utils.ErrorLog("ResourceCheck failed");

            InitialAdvertisementList();

            return true;
        }

        private void InitialAdvertisementList()
        {
            BetterList<Transform> childList = AdvertisementGrid.GetChildList();
            foreach(var child in childList)
            {
                // Unity's Destroy takes effect at the end of the frame, so the old children are
                // still present while the new ones are added below.
                Destroy(child.gameObject);
            }

            var AdvertisementListItemPrefab = FileLoader.Load<GameObject>(AdvertisementListItemPrefabPath);
            var itemList = DataTable<NewsTable, NewsTable.Item>.Instance.GetItemList(NewsTable.TypeEnum.Advertisement);
            foreach(var item in itemList)
            {
                GameObject child = NGUITools.AddChild(AdvertisementGrid.gameObject, AdvertisementListItemPrefab);
                var linkListItem = child.GetComponent<LinkListItem>();
                // An instance without a LinkListItem stays in the grid but receives no data.
                if(linkListItem == null)
                {
                    continue;
                }

                linkListItem.ItemData = item;
            }
        }
    }
}
