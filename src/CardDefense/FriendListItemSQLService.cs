/*
 * Sends the delete-friend and like-friend commands for one friend through the AService request
 * pipeline, under the server filter shared with FriendSQLService, and turns each reply into a
 * plain value for the caller. Each command keeps only the latest callback, and the reply handler
 * reads its count from the response's parameter map.
 */
using System;
using UnityEngine;

namespace CardDefense
{
    /// <summary>
    /// 好友Item SQL 命名空間 
    /// </summary>
    public class FriendListItemSQLService : AService
    {
        #region Const
        /// <summary>
        /// Parameter key carrying the friend's player id, sent as its decimal string.
        /// </summary>
        public const string FriendPlayerIdName = "FriendPlayerId";

        private const string DeleteFriendCommand = "DeleteFriend";
        private const string FriendCountName = "FriendCount";

        private const string LikeFriendCommand = "LikeFriend";
        private const string LikeCountName = "LikeCount";

        #endregion 

        #region 刪除好友
        /// <summary>
        /// Holds the latest caller's callback; a second DeleteFriend before the first reply
        /// replaces it.
        /// </summary>
        Action<int> OnDeleteFriendFinishedCallback { get; set; }
        public NetworkFrame DeleteFriend(long friendPlayerId, Action<int> callback)
        {
            OnDeleteFriendFinishedCallback = callback;

            var request = NewRequestModel();
            request.Command = DeleteFriendCommand;
            request.GetMissingParameters().Add(FriendPlayerIdName, friendPlayerId.ToString());

            return Send(FriendSQLService.FilterInServer, request, OnDeleteFriendFinished);
        }
        private void OnDeleteFriendFinished(ClientResponseProto response)
        {
            Debug.Log(string.Format("OnDeleteFriendFinished result: {0}", response.CurrentResult));
            // -1 means failure. It stays when the result is not Success, when FriendCount is
            // absent, or when the count does not parse; for example, a reply with FriendCount
            // "abc" yields -1.
            int currentFriendCount = -1;
            if(response.CurrentResult == ClientResponseProto.Result.Success && 
                response.GetMissingParameters().ContainsKey(FriendCountName))
            {
                var friendCountStr = response.GetMissingParameters()[FriendCountName];
                if(!int.TryParse(friendCountStr, out currentFriendCount))
                {
                    // TryParse writes 0 on failure, so -1 is restored here; that keeps 0 meaning a
                    // real, empty friend list.
                    currentFriendCount = -1;
                }
            }

            if(OnDeleteFriendFinishedCallback != null)
            {
                OnDeleteFriendFinishedCallback(currentFriendCount);
            }
        }
        #endregion // 刪除好友

        #region 對好友按讚
        public class LikeFriendResult
        {
            /// <summary>
            /// 伺服器回傳結果
            /// </summary>
            public ClientResponseProto.Result ResultState;
            public int LikeCount;
        }

        Action<LikeFriendResult> OnLikeFriendFinishedCallback { get; set; }
        public NetworkFrame LikeFriend(long friendPlayerId, Action<LikeFriendResult> callback)
        {
            OnLikeFriendFinishedCallback = callback;

            var request = NewRequestModel();
            request.Command = LikeFriendCommand;
            request.GetMissingParameters().Add(FriendPlayerIdName, friendPlayerId.ToString());

            return Send(FriendSQLService.FilterInServer, request, OnLikeFriendFinished);
        }
        private void OnLikeFriendFinished(ClientResponseProto response)
        {
            Debug.Log(string.Format("OnLikeFriendFinished result: {0}", response.CurrentResult));
            
            // Unlike delete, the count is read whatever the result. A missing or unparsable
            // LikeCount gives 0, since TryParse also writes 0 on failure.
            int likeCount = 0;
            if(response.GetMissingParameters().ContainsKey(LikeCountName))
            {
                int.TryParse(response.GetMissingParameters()[LikeCountName], out likeCount);
            }

            // ResultState is passed through so the caller decides whether LikeCount is meaningful.
            var returnData = new LikeFriendResult()
            {
                ResultState = response.CurrentResult,
                LikeCount = likeCount
            };

            if(OnLikeFriendFinishedCallback != null)
            {
                OnLikeFriendFinishedCallback(returnData);
            }
        }
        #endregion // 對好友按讚
    }
}
