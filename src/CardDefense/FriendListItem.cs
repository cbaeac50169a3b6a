/*
 * One friend row in the friend list, showing the friend's like count and letting the player remove
 * or like that friend. Setting ItemData fills the shared friend data, the like label and the
 * friend's CardTable entry, which FriendPanel sorts by. Both buttons show a mask, call a
 * FriendListItemSQLService added to the same object on first use, and act on its callback. A
 * removed row deactivates itself, and FriendPanel.DoSort later uses that to drop it from its list.
 */
using UnityEngine;

namespace CardDefense
{
    /// <summary>
    /// 好友標籤物件
    /// </summary>
    public class FriendListItem : LastLoginFriendListItem
    {
        #region const
        /// <summary>
        /// Dialogue shown when the player tries to like a friend who is already liked.
        /// </summary>
        public const int HaveDoLikeMessageId = 1202;
        #endregion // const

        public GameObject RemoveFriendButton;

        public GameObject AlphaMaskBlock;

        /// <summary>
        /// 按讚數量文字
        /// </summary>
        public UILabel LikeCountLabel;

        /// <summary>
        /// 按讚按鈕
        /// </summary>
        public GameObject LikeButton;

        #region MonoBehaviour

        /// <summary>
        /// MonoBehaviour - Start
        /// </summary>
        protected override void Start()
        {
            base.Start();

            if(RemoveFriendButton != null)
            {
                // Handlers are wired only for buttons assigned in the editor, so a prefab may
                // leave out either button.
                UIEventListener.Get(RemoveFriendButton).onClick = OnRemoveFriendButtonClick;
            }

            if(LikeButton != null)
            {
                UIEventListener.Get(LikeButton).onClick = OnLikeButtonClick;
            }

            // Rows start unmasked; the mask is shown only while a request is pending.
            ShowAlphaMaskBlock(false);
        }
        #endregion // MonoBehaviour

        #region SQL Service
        private FriendListItemSQLService mFriendSQLService;
        /// <summary>
        /// 好友Item SQL Service, 動態加入
        /// </summary>
        private FriendListItemSQLService FriendSQLService
        {
            get
            {
                // Created lazily, so rows whose buttons are never used never get the component.
                if(mFriendSQLService == null)
                {
                    mFriendSQLService = this.gameObject.AddComponent<FriendListItemSQLService>();
                }
                return mFriendSQLService;
            }
        }
        #endregion // SQL Service

        #region DataInterface
        private FriendProto.FriendListItemData mItemData;
        public FriendProto.FriendListItemData ItemData
        {
            get
            {
                return mItemData;
            }
            set
            {
                // value must not be null. FriendData and CurrentFriendCardData are read by
                // FriendPanel's sort comparisons, and the card is looked up in CardTable by
                // FriendCardId.
                mItemData = value;
                FriendData = value.FriendData;
                SetLikeCountLabel(value.LikeCount, value.HaveDoLike);
                CurrentFriendCardData = DataTable<CardTable, CardTable.Item>
                    .Instance.GetData(value.FriendData.FriendCardId);
            }
        }

        private void ShowAlphaMaskBlock(bool isShow)
        {
            // Showing also opens SocialMainPanel's full-screen loading, while hiding only
            // deactivates the mask.
            if(isShow)
            {
                SocialMainPanel.Instance.ShowFullScreenLoading();
            }
            if(AlphaMaskBlock == null)
            {
                return;
            }
            AlphaMaskBlock.SetActive(isShow);
        }

        /// <summary>
        /// 是否已經幫好友按過讚
        /// </summary>
        private bool HaveDoLike
        {
            get;
            set;
        }

        private void SetLikeCountLabel(int likeCount, bool haveDoLike)
        {
            if(LikeCountLabel == null)
            {
                return;
            }

            LikeCountLabel.text = likeCount.ToString();

            // The label turns red once the friend is liked; nothing here sets the colour back.
            if(haveDoLike)
            {
                LikeCountLabel.color = Color.red;
            }

            // This sits after the early return, so HaveDoLike is recorded only when LikeCountLabel
            // is assigned.
            HaveDoLike = haveDoLike;
        }
        #endregion

        #region 移除好友功能
        /// <summary>
        /// 移除好友完成
        /// </summary>
        /// <param name="currentFriendCount"></param>
        private void OnRemoveFriendFinished(int currentFriendCount)
        {
            Debug.Log("OnRemoveFriendFinished currentFriendCount = " + currentFriendCount);
            // A negative count is the service's failure value (a failed result, or a missing or
            // unparsable count), so the row stays and only the mask is hidden.
            if(currentFriendCount < 0)
            {
                ShowAlphaMaskBlock(false);
                return;
            }

            // 交給上層更新個數
            SocialMainPanel.Instance.UpdateCurrentFriendCount(currentFriendCount);

            // 設定好友相關頁面下次開啓時要更新
            SocialMainPanel.Instance.SetNeedUpdatedTab(SocialMainPanel.Part.FriendGatherHeart);

            // Deactivating instead of destroying keeps the row in FriendPanel's list until its
            // next DoSort, which drops inactive rows.
            this.gameObject.SetActive(false);

            // 重新配置grid
            var gridTransform = transform.parent;
            // Repositions the parent grid so the gap closes; if the parent has no UIGrid, nothing
            // is moved.
            var gridCom = gridTransform.GetComponent<UIGrid>();
            if(gridCom != null)
            {
                gridCom.repositionNow = true;
            }
        }
        #endregion // 移除好友功能

        #region 刪除好友
        private void OnRemoveFriendButtonClick(GameObject go)
        {
            ShowAlphaMaskBlock(true);

            FriendSQLService.DeleteFriend(FriendData.FriendPlayerId, OnRemoveFriendFinished);
        }
        #endregion // 刪除好友

        #region 對好友按讚
        private void OnLikeFriendFinished(FriendListItemSQLService.LikeFriendResult result)
        {
            ShowAlphaMaskBlock(false);

            // On a failed like, the label keeps its old count and HaveDoLike is unchanged, so the
            // player can try again.
            if(result.ResultState != ClientResponseProto.Result.Success)
            {
                return;
            }
            
            SetLikeCountLabel(result.LikeCount, true);
        }

        /// <summary>
        /// 按讚按鈕按下
        /// </summary>
        /// <param name="go"></param>
        private void OnLikeButtonClick(GameObject go)
        {
            // If the friend is already liked, the dialogue is shown instead of calling the server.
            if(HaveDoLike)
            {
                DialogueWindowTable.ShowDialogue(HaveDoLikeMessageId, DialogueWindowTable.DefaultTriggerDic);
                return;
            }

            ShowAlphaMaskBlock(true);

            // call SQL
            FriendSQLService.LikeFriend(FriendData.FriendPlayerId, OnLikeFriendFinished);
        }
        #endregion // 對好友按讚
    }
}
