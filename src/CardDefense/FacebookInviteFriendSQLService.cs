/*
 * Asks the server, through its Facebook invite filter, how many friends the player has already
 * invited, and passes that count to the caller's callback. GetInvitedFacebookFriendData stores the
 * callback and sends the command. OnGetInvitedFacebookFriendDataFinished logs the result, reads
 * HaveInvitedAmount and calls back.
 */
using System;
using UnityEngine;

namespace CardDefense
{
    public class FacebookInviteFriendSQLService : AService
    {

        private const string FilterInServer = "FacebookInviteFriend";
        private const string GetInvitedFacebookFriendDataCommand = "GetInvitedFacebookFriendData";
        private const string HaveInvitedAmountName = "HaveInvitedAmount";

        private Action<int> OnGetInvitedFacebookFriendDataFinishedCallback { get; set; }
        public NetworkFrame GetInvitedFacebookFriendData(Action<int> callback)
        {
            OnGetInvitedFacebookFriendDataFinishedCallback = callback;
            var request = NewRequestModel();
            request.Command = GetInvitedFacebookFriendDataCommand;

            return Send(FilterInServer, request, OnGetInvitedFacebookFriendDataFinished);
        }

        private void OnGetInvitedFacebookFriendDataFinished(ClientResponseProto response)
        {

            Debug.Log(string.Format("OnGetInvitedFacebookFriendDataFinished result: {0}", response.CurrentResult));

            // Defaults to 0 when the key is absent or its text does not parse as an int. For
            // example, "7" gives 7 and "abc" gives 0.
            var haveInvitedAmount = 0;
            if (response.GetMissingParameters().ContainsKey(HaveInvitedAmountName))
            {
                int.TryParse(response.GetMissingParameters()[HaveInvitedAmountName], out haveInvitedAmount);
            }

            if (OnGetInvitedFacebookFriendDataFinishedCallback != null)
            {
                OnGetInvitedFacebookFriendDataFinishedCallback(haveInvitedAmount);
            }
        }
    }
}
