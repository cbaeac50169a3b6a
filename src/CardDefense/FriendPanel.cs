/*
 * Builds the friend list tab. On first enable it checks editor fields and prefabs, adds a
 * FriendSQLService and requests the friend list; on later enables it reloads only when
 * SocialMainPanel has marked the Friend tab. The reply replaces every grid child with one
 * FriendListItem per friend. DoSort then orders the rows with the comparison chosen by
 * CurrentSortingIndex and renames them with zero-padded indices before repositioning the grid. The
 * sorting button cycles through the modes, and another button opens or refreshes the random-friend
 * dialog.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CardDefense
{
    public class FriendPanel : MonoBehaviour
    {
        #region const
        private const string FriendListItemPrefabPath = "Game/Friends/FriendListItem";

        private const string AddRandomFriendPrefabPath = "Game/Friends/AddRandomFriendDialog";
        /// <summary>
        /// Prefabs that InitialPanel checks before anything is built.
        /// </summary>
        private static string[] resourcePaths = new string[]
        {
            FriendListItemPrefabPath,
            AddRandomFriendPrefabPath,
        };
        #endregion // const

        #region Editor variable
        public UIGrid FriendGrid;
        /// <summary>
        /// 排序按鈕
        /// </summary>
        public GameObject SwitchSortingButton;
        /// <summary>
        /// 執行抽取好友
        /// </summary>
        public GameObject AddRandomFriendButton;

        /// <summary>
        /// 目前排序方式標籤
        /// </summary>
        public UILabel CurrentSortingLabel;

        /// <summary>
        /// 沒有好友時的提示
        /// </summary>
        public GameObject NoFriendTip;
        #endregion // Editor variable

        #region SQL Service
        /// <summary>
        /// GetFriend的SQL服務
        /// </summary>
        private FriendSQLService SQLService { get; set; }
        #endregion

        #region Const Method
        /// <summary>
        /// 排序方式顯示文字
        /// </summary>
        private static string[] SortingStrings = new string[] 
        {
            "最後登入",
            "卡片等級",
            "稀有度",
        };

        /// <summary>
        /// 排序方式Compare delegate array
        /// </summary>
        private static System.Comparison<FriendListItem>[] SortingDelegates =
        {
            LastLoginTime_Order,
            CardLV_Order,
            Rarity_Order,
        };
        #endregion // Const Method

        #region 隨機加好友
        private AddRandomFriendPanel AddRandomFriend { get; set; }
        #endregion

        protected void OnEnable()
        {
            // After a successful setup, re-enabling reloads only when SocialMainPanel reports that
            // the Friend tab needs an update.
            if(InitialPanelSuccess)
            {
                var socialMainPanel = SocialMainPanel.Instance;
                if(socialMainPanel.CheckNeedUpdatedTab(SocialMainPanel.Part.Friend))
                {
                    InitialFriendList();
                }
            }
            else
            {
                // A failed setup leaves InitialPanelSuccess false, so the next enable tries again.
                InitialPanelSuccess = InitialPanel();
            }
        }

        private bool InitialPanel()
        {
            // If either check fails, setup stops before the service or buttons are touched, and
            // ErrorLog's return value becomes the result.
            if(Utils.CheckPublicFieldsHaveNull(this))
            {
                return Utils.ErrorLog("EditorVarsCheck failed");
            }
            if(Utils.CheckResourcesNotExist(resourcePaths))
            {
                return Utils.ErrorLog("ResourceCheck failed");
            }

            // 加入SQL Servie
            if(SQLService == null)
            {
                SQLService = this.gameObject.AddComponent<FriendSQLService>();
            }

            // Setup starts on the first sort mode.
            CurrentSortingIndex = 0;

            InitialFriendList();

            // 抽取好友按鈕初始化
            UIEventListener.Get(AddRandomFriendButton).onClick = OnAddRandomFriendButtonClick;

            return true;
        }

        #region 初始化好友列表

        #region 現在排序方式
        /// <summary>
        /// Index into both SortingStrings and SortingDelegates, which must keep the same length and
        /// order; DoSort wraps it back to 0 when it reaches that length.
        /// </summary>
        private int CurrentSortingIndex { get; set; }
        #endregion // 現在排序方式

        #region 現在好友清單
        private List<FriendListItem> CurrentFriendItemList
        {
            get;
            set;
        }
        #endregion // 現在好友清單

        #region 目前初始化成功
        /// <summary>
        /// 初始化過成功
        /// </summary>
        /// <returns>加入時是否成功</returns>
        private bool InitialPanelSuccess
        {
            get;
            set;
        }
        #endregion // 目前初始化成功

        #region Function list
        private void InitialFriendList()
        {
            // Shows the full-screen loading while GetFriend is pending.
            SocialMainPanel.Instance.ShowFullScreenLoading();
            // 寄送 GetFriend
            SQLService.GetFriend(OnGetFriendFinished);
        }

        private void OnGetFriendFinished(FriendProto friendProto)
        {
            // 把舊的GridItem都刪除
            BetterList<Transform> gridItemList = FriendGrid.GetChildList();
            // Old rows are destroyed before new ones are added; Unity destroys objects at the end
            // of the frame, so they are still children during this call.
            foreach(var child in gridItemList)
            {
                Destroy(child.gameObject);
            }

            // The tip is shown first and hidden only when the reply has at least one friend, so a
            // null reply leaves it visible.
            NoFriendTip.SetActive(true);

            if(Utils.IsNull(friendProto, "OnGetFriendFinished friendProto"))
            {
                return;
            }

            if(Utils.IsNull(friendProto.FriendItemList, "OnGetFriendFinished friendProto.FriendItemList"))
            {
                return;
            }

            if(CurrentFriendItemList == null)
            {
                CurrentFriendItemList = new List<FriendListItem>(friendProto.FriendItemList.Count);
            }
            // The list object is reused across reloads and cleared each time, so rows from an
            // earlier reply are dropped.
            CurrentFriendItemList.Clear();

            GameObject friendListItemTemplate = FileLoader
                .Load<GameObject>(FriendListItemPrefabPath);

            foreach(var friendListItem in friendProto.FriendItemList)
            {
                // 加入一個物件
                GameObject go = NGUITools.AddChild(FriendGrid.gameObject, friendListItemTemplate);

                // 取得 FriendListItem 標籤
                FriendListItem friendListItemCom = go.GetComponent<FriendListItem>();

                // 防禦一下
                if(friendListItemCom == null)
                {
                    // An instance without a FriendListItem stays in the grid but is left out of
                    // sorting.
                    continue;
                }

                friendListItemCom.ItemData = friendListItem;

                CurrentFriendItemList.Add(friendListItemCom);
            }

            if(friendProto.FriendItemList.Count > 0)
            {
                NoFriendTip.SetActive(false);
            }

            // Assigning onClick replaces any earlier handler, so repeated reloads do not stack
            // handlers.
            UIEventListener.Get(SwitchSortingButton).onClick = OnSwitchSortingButtonClick;

            DoSort();
        }

        private void OnSwitchSortingButtonClick(GameObject gameObj)
        {
            // Advances the mode and DoSort wraps it: for example, 2 becomes 3, which equals the
            // number of labels, and returns to 0.
            ++CurrentSortingIndex;
            DoSort();
        }

        /// <summary>
        /// 排序功能
        /// </summary>
        private void DoSort()
        {
            if(CurrentSortingIndex == SortingStrings.Length)
            {
                CurrentSortingIndex = 0;
            }
            CurrentSortingLabel.text = SortingStrings[CurrentSortingIndex];

            // Walking backwards lets RemoveAt run inside the loop; rows deactivated by a friend
            // removal are dropped here.
            for(var i=CurrentFriendItemList.Count-1; i>=0; --i)
            {
                if(!CurrentFriendItemList[i].gameObject.activeSelf)
                {
                    CurrentFriendItemList.RemoveAt(i);
                }
            }

            // List.Sort is not stable, so rows that compare equal may change order between sorts.
            CurrentFriendItemList.Sort(SortingDelegates[CurrentSortingIndex]);
            for(var i=0; i<CurrentFriendItemList.Count; ++i)
            {
                // Zero-padded names keep string order equal to index order; for example, 0009
                // sorts before 0010, where plain 9 and 10 would compare the other way.
                CurrentFriendItemList[i].name = i.ToString("0000");
            }

            FriendGrid.repositionNow = true;
        }
        #endregion // Function list
        #endregion // 初始化好友列表

        #region 取得隨機好友
        /// <summary>
        /// 執行隨機抽取好友
        /// </summary>
        /// <param name="gameObj"></param>
        private void OnAddRandomFriendButtonClick(GameObject gameObj)
        {
            // The dialog is created from its prefab on the first click; later clicks reactivate
            // the same instance and refresh it.
            if(AddRandomFriend == null)
            {
                GameObject template = FileLoader.Load<GameObject>
                    (AddRandomFriendPrefabPath);
                GameObject goAddRandomFriend = NGUITools.AddChild(gameObject, template);
                AddRandomFriend = goAddRandomFriend.GetComponent<AddRandomFriendPanel>();
            }
            else
            {
                AddRandomFriend.gameObject.SetActive(true);
                AddRandomFriend.RefreshFriend();
            }
            
        }
        #endregion // 取得隨機好友

        #region 排序時使用的比較函式
        /// <summary>
        /// Ascending order: an earlier last-login time sorts first.
        /// </summary>
        private static int LastLoginTime_Order(FriendListItem left, FriendListItem right)
        {
            if(left.FriendData.FriendPlayerLastLoginTime > right.FriendData.FriendPlayerLastLoginTime)
            {
                return 1;
            }
            else
            if(left.FriendData.FriendPlayerLastLoginTime < right.FriendData.FriendPlayerLastLoginTime)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Descending order: a higher card level sorts first.
        /// </summary>
        private static int CardLV_Order(FriendListItem left, FriendListItem right)
        {
            if(left.FriendData.FriendCardLV > right.FriendData.FriendCardLV)
            {
                return -1;
            }
            else
            if(left.FriendData.FriendCardLV < right.FriendData.FriendCardLV)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Descending order by the rarity of the friend's card, taken from the CardTable entry set
        /// through ItemData.
        /// </summary>
        private static int Rarity_Order(FriendListItem left, FriendListItem right)
        {
            if(left.CurrentFriendCardData.rarity > right.CurrentFriendCardData.rarity)
            {
                return -1;
            }
            else
            if(left.CurrentFriendCardData.rarity < right.CurrentFriendCardData.rarity)
            {
                return 1;
            }
            return 0;
        }
        #endregion
    }
}
