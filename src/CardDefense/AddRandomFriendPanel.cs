/*
 * Shows one randomly chosen player as a friend suggestion and lets the user send a friend request,
 * skip, or fetch another player. On Start the panel checks its button fields, adds its two SQL
 * service components to the same GameObject, binds the buttons and requests a random player. Each
 * request first shows the full-screen loading view, and its reply either fills the inherited
 * FriendData or hides the panel. Confirm turns that player's id into a friend code and adds the
 * friend by code, and the panel hides after the reply whatever its result.
 */
using Renmeto.UnityEngine;
using UnityEngine;

namespace CardDefense
{
    public class AddRandomFriendPanel : LastLoginFriendListItem
    {
        public GameObject ConfirmButton;
        public GameObject CancelButton;
        public GameObject RefreshButton;

        #region Properties
        private FriendSQLService FriendSQLService
        { get; set; }

        private AddFriendByCodeSQLService AddFriendSQLService
        { get; set; }
        #endregion

        #region MonoBehavior
        protected override void Start()
        {
            base.Start();
            InitialPanel();
        }
        #endregion

        private bool InitialPanel()
        {
            // Returns before any service or listener setup if a public button field is unset, so
            // the bindings below never receive a null object.
            if (Utils.CheckPublicFieldsHaveNull(this))
                return Utils.ErrorLog("EditorVarsCheck failed");

            if (FriendSQLService == null)
            {
                FriendSQLService = gameObject.AddComponent<FriendSQLService>();
            }
            
            if (AddFriendSQLService == null)
            {
                AddFriendSQLService = gameObject.AddComponent<AddFriendByCodeSQLService>();
            }

            UIEventListener.Get(ConfirmButton).onClick = OnConfirmButtonClick;
            UIEventListener.Get(CancelButton).onClick = OnCancelButtonClick;
            UIEventListener.Get(RefreshButton).onClick = OnRefreshButtonClick;
            RefreshFriend();
            return true;
        }

        public void RefreshFriend()
        {
            SocialMainPanel.Instance.ShowFullScreenLoading();
            FriendSQLService.GetRandomPlayer(OnGetRandomPlayerFinished);
        }

        private void OnGetRandomPlayerFinished(FriendProto friendProto)
        {
            // Any reply other than exactly one list item, including an empty list, hides the panel
            // and leaves FriendData as it was.
            if (Utils.IsNull(friendProto, "OnGetRandomPlayerFinished friendProto") ||
                Utils.IsNull(friendProto.FriendItemList, "OnGetRandomPlayerFinished friendProto.SocialFriendDataList") ||
                friendProto.FriendItemList.Count != 1)
            {
                Close();
                return;
            }

            FriendData = friendProto.FriendItemList[0].FriendData;
        }

        private void OnConfirmButtonClick(GameObject go)
        {
            SocialMainPanel.Instance.ShowFullScreenLoading();
            // Reads FriendData from the last random-player reply, so it relies on a refresh having
            // succeeded first.
            AddFriendSQLService.AddFriendByCode(false, GetFriendCode.PlayerIdToFriendCode(FriendData.FriendPlayerId),
                OnAddFriendByCodeFinished);
        }

        private void OnAddFriendByCodeFinished(AddFriendByCodeSQLService.AddFriendByCodeResult resultData)
        {
            if (resultData.ResultState == ClientResponseProto.Result.Result_Success)
            {
                DialogueWindowTable.ShowDialogue(1109,
                    DialogueWindowTable.DefaultTriggerDic);
            }
            Close();
        }

        private void OnCancelButtonClick(GameObject go)
        {
            Close();
        }

        private void OnRefreshButtonClick(GameObject go)
        {
            RefreshFriend();
        }

        private void Close()
        {
            gameObject.SetActive(false);
        }
    }
}
