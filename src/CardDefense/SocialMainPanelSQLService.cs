/*
 * Asks the server for the player's heart and friend counts and reports them to a callback.
 * GetPlayerInfo stores the callback and sends the GetPlayerInfo command under the SocialMainPanel
 * filter. The reply handler reads three integers from the response's missing-parameters dictionary
 * and passes them on together with the result code.
 */
using UnityEngine;
using System;

namespace CardDefense
{
    public class SocialMainPanelSQLService : AService
    {
        private const string FilterInServer = "SocialMainPanel";
        private const string GetPlayerInfoCommand = "GetPlayerInfo";
        private const string CurrentHeartPointCountName = "CurrentHeartPointCount";
        private const string CurrentFriendCountName = "CurrentFriendCount";
        private const string MaxFriendCountName = "MaxFriendCount";
        public class GetPlayerInfoResult
        {
            public ClientResponseProto.Result ResultState;
            public int CurrentHeartPointCount;
            public int CurrentFriendCount;
            public int MaxFriendCount;
        }

        /// <summary>
        /// Holds a single callback; a second request made before the first reply replaces it, so
        /// both replies reach the newer callback.
        /// </summary>
        private Action<GetPlayerInfoResult> OnGetPlayerInfoFinishedCallback { get; set; }
        public NetworkFrame GetPlayerInfo(Action<GetPlayerInfoResult> callback)
        {
            OnGetPlayerInfoFinishedCallback = callback;
            ClientRequestProto requestModel = NewRequestModel();
            requestModel.Command = GetPlayerInfoCommand;
            return Send(FilterInServer, requestModel, OnGetPlayerInfoFinished);
        }

        private void OnGetPlayerInfoFinished(ClientResponseProto response)
        {
            Debug.Log(string.Format("OnGetPlayerInfoFinished result: {0}",
                response.CurrentResult));
            GetPlayerInfoResult result = new GetPlayerInfoResult();
            // An absent key leaves the field 0, and TryParse also writes 0 on failure: "12" gives
            // 12, "abc" gives 0.
            if(response.GetMissingParameters().ContainsKey(
                CurrentHeartPointCountName) == true) {
                int.TryParse(response.GetMissingParameters()[
                    CurrentHeartPointCountName], out result.CurrentHeartPointCount);
            }
            if(response.GetMissingParameters().ContainsKey(
                CurrentFriendCountName) == true) {
                int.TryParse(response.GetMissingParameters()[
                    CurrentFriendCountName], out result.CurrentFriendCount);
            }
            if(response.GetMissingParameters().ContainsKey(
                MaxFriendCountName) == true) {
                int.TryParse(response.GetMissingParameters()[
                    MaxFriendCountName], out result.MaxFriendCount);
            }
            // Set whatever the outcome, so the caller must check it before trusting the counts.
            result.ResultState = response.CurrentResult;
            if(OnGetPlayerInfoFinishedCallback != null)
                OnGetPlayerInfoFinishedCallback(result);
        }
    }
}
