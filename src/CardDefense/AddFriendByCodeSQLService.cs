/*
 * Wraps three server requests that share one server filter: adding a friend by friend code,
 * reading how many add-friend gifts remain, and redeeming an exchange code. Each public method
 * stores the caller's callback in a property, builds a request with NewRequestModel, fills in
 * string parameters and a command name, and passes the request to Send with a private handler.
 * When the response arrives, the handler logs the result, turns the response parameters into a
 * typed value and calls the stored callback if one is set. Only one callback is held per request
 * kind, so each new call replaces the earlier one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CardDefense
{
    public class AddFriendByCodeSQLService : AService
    {
        /// <summary>
        /// Result passed to the AddFriendByCode callback: the server's result state and the
        /// remaining gift count, which stays 0 unless the response carries a value that parses.
        /// </summary>
        public class AddFriendByCodeResult
        {
            public ClientResponseProto.Result ResultState;
            public int RemainAddFriendGiftCount;
        }

        /// <summary>
        /// All three commands go through this one filter, and only the command name tells them
        /// apart.
        /// </summary>
        private const string FilterInServer = "AddFriendByCode";

        private const string AddFriendByCodeCommand = "AddFriendByCode";
        private const string CheckHaveAddNewFriendGiftName = "CheckHaveAddNewFriendGift";
        private const string RemainAddFriendGiftCountName = "RemainAddFriendGiftCount";

        private const string GetRemainAddFriendGiftCountCommand = "GetRemainAddFriendGiftCount";

        private const string ExchangeCodeCommand = "ExchangeCode";
        private const string ExchangeCodeName = "ExchangeCode";

        private Action<AddFriendByCodeResult> OnAddFriendByCodeFinishedCallback { get; set; }

        public NetworkFrame AddFriendByCode(bool checkHaveAddNewFriendGift, long newFriendCode, Action<AddFriendByCodeResult> callback)
        {
            OnAddFriendByCodeFinishedCallback = callback;

            // The server is sent a player id, not the friend code the user typed. For example,
            // code 15489516 becomes player id 100 after GetFriendCode subtracts its fixed offset.
            var friendPlayerId = GetFriendCode.FriendCodeToPlayerId(newFriendCode);

            var request = NewRequestModel();
            // bool.ToString sends the flag as the text "True" or "False".
            request.GetMissingParameters().Add(CheckHaveAddNewFriendGiftName, checkHaveAddNewFriendGift.ToString());
            request.GetMissingParameters().Add("FriendPlayerId", friendPlayerId.ToString());
            request.Command = AddFriendByCodeCommand;

            return Send(FilterInServer, request, OnAddFriendByCodeFinished);
        }
        private void OnAddFriendByCodeFinished(ClientResponseProto response)
        {
            Debug.Log(string.Format("OnAddFriendByCodeFinished result: {0}", response.CurrentResult));
            var addFriendResult = new AddFriendByCodeResult();
            addFriendResult.ResultState = response.CurrentResult;

            // The count is read only when the key is present. int.TryParse leaves 0 when the text
            // is not an integer, so a missing or bad value reports 0 remaining gifts.
            if (response.GetMissingParameters().ContainsKey(RemainAddFriendGiftCountName))
            {
                int.TryParse(response.GetMissingParameters()[RemainAddFriendGiftCountName], out addFriendResult.RemainAddFriendGiftCount);
            }

            if (OnAddFriendByCodeFinishedCallback != null)
            {
                OnAddFriendByCodeFinishedCallback(addFriendResult);
            }
        }

        private Action<int> OnGetRemainAddFriendGiftCountFinishedCallback { get; set; }
        public NetworkFrame GetRemainAddFriendGiftCount(Action<int> callback)
        {
            OnGetRemainAddFriendGiftCountFinishedCallback = callback;
            var request = NewRequestModel();
            request.Command = GetRemainAddFriendGiftCountCommand;

            return Send(FilterInServer, request, OnGetRemainAddFriendGiftCountFinished);
        }
        private void OnGetRemainAddFriendGiftCountFinished(ClientResponseProto response)
        {
            Debug.Log(string.Format("OnGetRemainAddFriendGiftCountFinished result: {0}", response.CurrentResult));

            // Parsed the same way as in OnAddFriendByCodeFinished: "2" gives 2, while an absent
            // key or text such as "x" gives 0.
            var remainAddFriendGiftCount = 0;
            if (response.GetMissingParameters().ContainsKey(RemainAddFriendGiftCountName))
            {
                int.TryParse(response.GetMissingParameters()[RemainAddFriendGiftCountName], out remainAddFriendGiftCount);
            }

            if (OnGetRemainAddFriendGiftCountFinishedCallback != null)
            {
                OnGetRemainAddFriendGiftCountFinishedCallback(remainAddFriendGiftCount);
            }
        }

        public class ExchangeCodeResult
        {
            public ClientResponseProto.Result ResultState;
            public List<DataProto> ExchangeItemDataList;
        }

        private Action<ExchangeCodeResult> OnExchangeCodeFinishedCallback { get; set; }

        public NetworkFrame ExchangeCode(string exchangeCode, Action<ExchangeCodeResult> callback)
        {
            OnExchangeCodeFinishedCallback = callback;

            var request = NewRequestModel();
            request.GetMissingParameters().Add(ExchangeCodeName, exchangeCode);
            request.Command = ExchangeCodeCommand;

            return Send(FilterInServer, request, OnExchangeCodeFinished);
        }
        private void OnExchangeCodeFinished(ClientResponseProto response)
        {
            Debug.Log(string.Format("OnExchangeCodeFinished result: {0}", response.CurrentResult));

            // The item list from GetMissingDataList is passed on as returned, without filtering.
            var exchangeResult = new ExchangeCodeResult
            {
                ResultState = response.CurrentResult,
                ExchangeItemDataList = response.GetMissingDataList()
            };

            if (OnExchangeCodeFinishedCallback != null)
            {
                OnExchangeCodeFinishedCallback(exchangeResult);
            }
        }
    }
}
