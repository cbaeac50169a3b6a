/*
 * Finds Facebook friends who have not installed the game through the Graph API
 * me/invitable_friends edge, and sends them app invitations in batches. SearchNotInstalledFriend
 * builds the query. OnSearchNotInstalledFriendFinished parses the raw JSON into InviteFriendData
 * and hands the list to the stored callback. SendInvitationToFriend splits the chosen friends into
 * batches of EachInviteRequestFriendLimit, and each SendInvitationRequest fires its own
 * FB.AppRequest as soon as it is constructed. OnSendInvitationToFriendFinished collects one result
 * per batch until every batch has reported. The search path drives IsDone and IsError, which the
 * component exposes through IWaitProcessor after registering with BetterWaitPanel in Awake.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;
using System.Collections;
using Facebook.Unity;

namespace CardDefense
{
    /// <summary>
    /// 好友邀請功能相關的好友搜尋與邀請請求功能
    /// </summary>
    /// <remarks>
    /// inviteToken : 臨時的ID, 僅供友邀請功能使用, 與 playerId, FacebookID
    ///               都無關, 取得後可能會變化
    ///               透過 FB in-game API 取得之 "token"
    /// 參考連結 : http://developers.facebook.com/docs/graph-api/reference/game_invite
    /// </remarks>
    /// <seealso cref="https://developers.facebook.com/docs/games/requests"/>
    public class FacebookInviteFriendService : MonoBehaviour, IWaitProcessor
    {
#region const
        /// <summary>
        /// Sent as the Graph API limit query parameter when the caller passes no limit of its own.
        /// </summary>
        public const int DefaultSearchNotInstalledFriendLimit = 5000;
        /// <summary>
        /// Largest number of invite tokens put into one FB.AppRequest; SendInvitationToFriend cuts
        /// longer lists into chunks of this size.
        /// </summary>
        public const int EachInviteRequestFriendLimit = 50;
#endregion

#region Class
        /// <summary>
        /// One invitable friend built from a me/invitable_friends entry: the entry's id becomes
        /// inviteToken, name becomes userName and picture.data.url becomes iconURL.
        /// </summary>
        public class InviteFriendData
        {
            /// <summary>
            /// 用以邀請朋友Id, 須向fb申請
            /// </summary>
            /// <remarks>
            /// API : me/invitable_friends
            /// </remarks>
            public string inviteToken;

            /// <summary>
            /// 邀請朋友名稱(目前為fb名稱)
            /// </summary>
            public string userName;

            /// <summary>
            /// 邀請朋友頭像網址
            /// </summary>
            public string iconURL;
        }

        /// <summary>
        /// 邀請好友發送結果
        /// </summary>
        public class SendInvitationResult
        {
            /// <summary>
            /// 邀請發送是否成功
            /// </summary>
            public bool isSuccess = false;

            /// <summary>
            /// 成功發送的好友列表
            /// </summary>
            public IList<InviteFriendData> resultInviteFriendList;
        }

        /// <summary>
        /// 邀請好友發送請求類別
        /// </summary>
        protected class SendInvitationRequest
        {
            /// <summary>
            /// Constructing the object sends the request at once, because there is no separate send
            /// call, so the callback can arrive any time after construction.
            /// </summary>
            public SendInvitationRequest(IList<InviteFriendData> inviteFriendDataList,
                Action<SendInvitationResult> onSendFinishedCallback,
                string title, string message)
            {
                InviteFriendDataList = inviteFriendDataList;
                OnSendFinishedCallback = onSendFinishedCallback;

                // 由傳入的參數中, 取得只有邀請 token 的陣列
                var inviteTokenArray = new string[inviteFriendDataList.Count];
                for(int i=0; i<inviteFriendDataList.Count; ++i)
                {
                    inviteTokenArray[i] = inviteFriendDataList[i].inviteToken;
                }

                // 發送邀請
                FB.AppRequest(
                     message: message,
                     to: inviteTokenArray,
                     filters: null,
                     excludeIds:null,
                     maxRecipients: null,
                     data: string.Empty,
                     title: title,
                     callback: OnRequestFinished);
            }

            /// <summary>
            /// The batch this request covers; it is returned unchanged in the result whether or not
            /// sending succeeded.
            /// </summary>
            public IList<InviteFriendData> InviteFriendDataList
            {
                get;
                protected set;
            }

            /// <summary>
            /// 本次請求是否成功
            /// </summary>
            public bool IsRequestSuccess
            {
                get;
                protected set;
            }

            protected Action<SendInvitationResult> OnSendFinishedCallback
            {
                get;
                set;
            }

            #region 取得 API 結果
            /// <summary>
            /// 邀請好友 Request 結果
            /// </summary>
            /// <param name="fbResult"></param>
            private void OnRequestFinished(IAppRequestResult fbResult)
            {
                // An error is checked before cancellation, and only a result with neither counts
                // as success.
                bool success = false;
                // 傳送邀請結果檢查
                if (!string.IsNullOrEmpty(fbResult.Error))
                {
                    Debug.LogError("SendInvitationToFriend error: " + fbResult.Error);
                    Debug.LogError(fbResult.RawResult);
                }
                else if (fbResult.Cancelled)
                {
                    Debug.Log("User cancel sending invitation");
                }
                else
                {
                    success = true;
                }

                // resultInviteFriendList holds the whole batch even on failure, so callers must
                // check isSuccess before treating those friends as invited.
                var sendInvitationResult = new SendInvitationResult()
                {
                    isSuccess = success,
                    resultInviteFriendList = InviteFriendDataList,
                };

                if(OnSendFinishedCallback != null)
                {
                    OnSendFinishedCallback(sendInvitationResult);
                }
            }
            #endregion

        }
#endregion

        public FacebookInviteFriendService()
        {
        }

        #region IWaitProcessor
        /// <summary>
        /// 工作是否全部完成
        /// </summary>
        public bool IsDone
        {
            get;
            protected set;
        }

        /// <summary>
        /// Backing field for IsError; the property setter adds the side effect on IsDone.
        /// </summary>
        protected bool mIsError = false;
        /// <summary>
        /// 工作是否有錯誤
        /// </summary>
        public bool IsError
        {
            get
            {
                return mIsError;
            }

            protected set
            {
                mIsError = value;

                // 設定有誤, 直接判定結束
                if(value == true)
                {
                    // An error ends the work, so IsDone is forced true; setting IsError to false
                    // leaves IsDone unchanged.
                    IsDone = true;
                }
            }
        }
        #endregion

        #region MonoBehaviour
        void Awake()
        {
            // Registers this component for its whole lifetime; OnDestroy removes it, so the two
            // calls must stay paired.
            BetterWaitPanel.AddProcessor(this);
        }

        void OnDestroy()
        {
            BetterWaitPanel.RemoveProcessor(this);
        }
        #endregion // MonoBehaviour

        #region 好友搜尋與邀請功能
        /// <summary>
        /// Holds the callback of the latest search only; a second search before the first answers
        /// replaces it, and both answers then go to the newer callback.
        /// </summary>
        private Action<IList<InviteFriendData>> SearchNotInstalledFriendCallback
        {
            get;
            set;
        }

        /// <summary>
        /// 取得尚未安裝遊戲的FB好友清單的入口
        /// </summary>
        public void SearchNotInstalledFriend(List<string> excludeInviteTokenList = null, Action<IList<InviteFriendData>> callback = null,int limit = DefaultSearchNotInstalledFriendLimit)
        {
            SearchNotInstalledFriendCallback = callback;

            // Resets the wait state for a new search; IsDone is cleared here because setting
            // IsError to false does not touch it.
            IsDone = false;
            IsError = false;

            if(FB.IsLoggedIn == false)
            {
                // Without a login no request is made: IsError true also marks the work done, and
                // the null-result path reports null to the callback.
                IsError = true;
                OnSearchNotInstalledFriendFinished(null);
                return;
            }

            var queryParamDic = new Dictionary<string, string>();
            // These fields decide the JSON shape that OnSearchNotInstalledFriendFinished casts
            // into, so changing them means changing the parser too.
            queryParamDic.Add("fields", "id,name,picture.fields(url)");
            queryParamDic.Add("limit", limit.ToString());
            if(excludeInviteTokenList != null)
            {
                // Builds a bracketed list of quoted tokens; for example, the tokens a and b give
                // ['a','b',].
                var excludeIdsBuilder = new StringBuilder();
                excludeIdsBuilder.Append('[');
                foreach(var inviteToken in excludeInviteTokenList)
                {
                    excludeIdsBuilder.Append("'");
                    excludeIdsBuilder.Append(inviteToken);
                    excludeIdsBuilder.Append("',");
                }
                excludeIdsBuilder.Append(']');
                queryParamDic.Add("excluded_ids", excludeIdsBuilder.ToString());
            }
        
            // 即使沒安裝遊戲也可以 request 很驚奇, 留存可以尚未安裝的, 但有使用該遊戲的個人資訊
            FB.API("me/invitable_friends", HttpMethod.GET, OnSearchNotInstalledFriendFinished, queryParamDic);
        }

        /// <summary>
        /// 取得尚未安裝遊戲的FB好友清單回傳
        /// </summary>
        /// <param name="fbResult">Facebook fbResult</param>
        private void OnSearchNotInstalledFriendFinished(IGraphResult fbResult)
        {
            // The not-logged-in branch of SearchNotInstalledFriend passes null here; the callback
            // then receives null instead of a list.
            if(fbResult == null)
            {
                IsError = true;
                if(SearchNotInstalledFriendCallback != null)
                {
                    SearchNotInstalledFriendCallback(null);
                }
                return;
            }

            if(string.IsNullOrEmpty(fbResult.Error) == false)
            {
                // A Graph API error also reports null to the callback, so callers cannot tell it
                // apart from the not-logged-in case except through IsError and the log.
                IsError = true;

                Debug.LogError("SearchNotInstalledFriend error: " + fbResult.Error);
                Debug.LogError(fbResult.RawResult);
                if(SearchNotInstalledFriendCallback != null)
                {
                    SearchNotInstalledFriendCallback(null);
                }
                return;
            }

            // IsDone is set before parsing, so it is already true if a cast below throws.
            IsDone = true;

            // The response must be a JSON object with a data array, and each entry must hold id,
            // name and picture.data.url; otherwise a cast or key lookup throws.
            var rawResultDic = (Dictionary<string, object>)Facebook.MiniJSON.Json.Deserialize(fbResult.RawResult);
            var dataList = (List<object>)rawResultDic["data"];

            var returnList = new List<InviteFriendData>(dataList.Count);
            foreach(object obj in dataList)
            {
                var friendData = new InviteFriendData();
                var dataDic = (Dictionary<string, object>)obj;
                // The Graph id of an invitable friend is the invite token, not a player id or a
                // Facebook user id.
                friendData.inviteToken = dataDic["id"].ToString();
                friendData.userName = dataDic["name"].ToString();
                var pictureDic = (Dictionary<string, object>)dataDic["picture"];
                var pictureDataDic = (Dictionary<string, object>)pictureDic["data"];
                friendData.iconURL = pictureDataDic["url"].ToString();

                returnList.Add(friendData);
            }

            if(SearchNotInstalledFriendCallback != null)
            {
                SearchNotInstalledFriendCallback(returnList);
            }
        }
        #endregion // 好友搜尋與邀請功能

	
        #region 對好友發送遊戲邀請
        /// <summary>
        /// Called once with all batch results, after the last batch reports.
        /// </summary>
        private Action<IList<SendInvitationResult>> SendInvitationToFriendCallback
        {
            get;
            set;
        }

        /// <summary>
        /// 總共分成幾次請求邀請
        /// </summary>
        private int InviteRequestLimit
        {
            get;
            set;
        }

        /// <summary>
        /// 整個邀請請求發送物件集合
        /// </summary>
        private SendInvitationRequest[] SendInvitationRequests
        {
            get;
            set;
        }

        /// <summary>
        /// 目前邀請結果集合
        /// </summary>
        private IList<SendInvitationResult> CurrentSendInvitationResultList
        {
            get;
            set;
        }

        /// <summary>
        /// 向朋友送出遊戲邀請
        /// </summary>
        /// <param name="inviteDataList"></param>
        /// <param name="message"></param>
        public void SendInvitationToFriend(IList<InviteFriendData> inviteDataList,
            string title = "",
            string message = "",
            Action<IList<SendInvitationResult>> callback = null)
        {
            SendInvitationToFriendCallback = callback;

            // 計算出要請求幾次
            InviteRequestLimit = inviteDataList.Count/EachInviteRequestFriendLimit;
            // Ceiling division: 120 friends give 120/50 = 2, and 2*50 = 100 < 120 raises it to 3
            // batches, while exactly 100 friends stay at 2.
            if(InviteRequestLimit * EachInviteRequestFriendLimit < inviteDataList.Count)
            {
                ++InviteRequestLimit;
            }

            // 建立整個發送物件集合
            CurrentSendInvitationResultList = new List<SendInvitationResult>(InviteRequestLimit);

            // 建立每次發送用的 InviteFriendDataList集合
            var eachInviteFriendDataListArray = new IList<InviteFriendData>[InviteRequestLimit];
            // Each batch gets its own list, so a SendInvitationRequest and its result can each
            // hold their batch independently.
            for(int i=0; i<InviteRequestLimit; ++i)
            {
                eachInviteFriendDataListArray[i] = new List<InviteFriendData>(EachInviteRequestFriendLimit);

                // Batch i takes indices from i*50 up to the smaller of (i+1)*50 and the list
                // length; for 120 friends, batch 2 holds indices 100 to 119.
                for(int starIndex = i * EachInviteRequestFriendLimit, 
                    j = ((starIndex + EachInviteRequestFriendLimit)>inviteDataList.Count?
                        inviteDataList.Count:(starIndex + EachInviteRequestFriendLimit)); 
                    starIndex<j; ++starIndex)
                {
                    eachInviteFriendDataListArray[i].Add(inviteDataList[starIndex]);
                }
            }

            SendInvitationRequests = new SendInvitationRequest[InviteRequestLimit];

            // Requests are built from the last batch to the first, and each constructor sends
            // immediately. Results are appended as callbacks arrive, so the collected list is in
            // arrival order, not batch order.
            for(int i=InviteRequestLimit-1; i>=0; --i)
            {
                // 建立邀請請求
                SendInvitationRequests[i] = new SendInvitationRequest(
                    inviteFriendDataList: eachInviteFriendDataListArray[i],
                    onSendFinishedCallback: OnSendInvitationToFriendFinished,
                    title: title,
                    message: message);
            }
        }

        /// <summary>
        /// 一次的邀請發送完後
        /// </summary>
        /// <param name="requestResult"></param>
        private void OnSendInvitationToFriendFinished(SendInvitationResult requestResult)
        {
            // Each batch reports once, and the aggregated callback fires when the count reaches
            // InviteRequestLimit; both the list and the limit belong to the latest
            // SendInvitationToFriend call.
            CurrentSendInvitationResultList.Add(requestResult);

            if(CurrentSendInvitationResultList.Count != InviteRequestLimit)
            {
                return;
            }

            if(SendInvitationToFriendCallback != null)
            {
                SendInvitationToFriendCallback(CurrentSendInvitationResultList);
            }
        }


        #endregion // 對好友發送遊戲邀請
    }
}
