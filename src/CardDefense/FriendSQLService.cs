/*
 * Requests the player's friend list and a random player list from the server under the Friend
 * filter. Each request goes through AService's Send, with the latest caller's callback stored
 * until the reply arrives. Both replies hand the caller whatever FirstOrDefault<FriendProto>
 * extracts from the response, whatever the result code; the result code is only logged.
 */
using System;
using UnityEngine;
using System.Linq;
using ProtoBuf;
using Object = UnityEngine.Object;

namespace CardDefense
{
    /// <summary>
    /// 好友 SQL 命名空間 
    /// </summary>
    public class FriendSQLService : AService
    {
        #region Const
        /// <summary>
        /// Server-side filter name for friend commands; FriendListItemSQLService also sends its
        /// commands under it.
        /// </summary>
        public const string FilterInServer = "Friend";

        private const string GetFriendCommand = "GetFriend";
        private const string GetRandomPlayerCommand = "GetRandomPlayer";
        #endregion // Const

        #region 取得好友
        /// <summary>
        /// Only the latest GetFriend callback is kept; a second call before the reply replaces it.
        /// </summary>
        Action<FriendProto> OnGetFriendFinishedCallback { get; set; }
        public NetworkFrame GetFriend(Action<FriendProto> callback)
        {
            OnGetFriendFinishedCallback = callback;

            var request = NewRequestModel();
            request.Command = GetFriendCommand;

            return Send(FilterInServer, request, OnGetFriendFinished);
        }
        private void OnGetFriendFinished(ClientResponseProto response)
        {
            Debug.Log(string.Format("OnGetFriendFinished result: {0}", response.CurrentResult));

            if(OnGetFriendFinishedCallback != null)
            {
                // The result code is only logged, so callers such as FriendPanel must themselves
                // handle a reply that carries no FriendProto.
                OnGetFriendFinishedCallback(response.FirstOrDefault<FriendProto>());
            }
        }
        #endregion // 取得好友

        #region 取得隨機玩家
        Action<FriendProto> OnGetRandomPlayerFinishedCallback { get; set; }
        public NetworkFrame GetRandomPlayer(Action<FriendProto> callback)
        {
            OnGetRandomPlayerFinishedCallback = callback;

            var request = NewRequestModel();
            request.Command = GetRandomPlayerCommand;

            return Send(FilterInServer, request, OnGetRandomPlayerFinished);
        }
        private void OnGetRandomPlayerFinished(ClientResponseProto response)
        {
            Debug.Log(string.Format("OnGetRandomPlayerFinished result: {0}", response.CurrentResult));

            if(OnGetRandomPlayerFinishedCallback != null)
            {
                // As with GetFriend, the callback receives the extracted FriendProto regardless of
                // the logged result code.
                OnGetRandomPlayerFinishedCallback(response.FirstOrDefault<FriendProto>());
            }
        }
        #endregion // 取得隨機玩家
    }
}
