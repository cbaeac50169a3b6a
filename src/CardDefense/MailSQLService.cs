/*
 * Client for three mail server commands, each sent under the Mail filter. Each public method
 * stores its caller's callback in one property per command, builds a request and sends it with a
 * private handler. The handler reads the response and invokes the stored callback. With only one
 * slot per command, a second call made before the first reply replaces the callback, and both
 * replies then go to the newer one.
 */
using UnityEngine;
using System;
using Renmeto.UnityEngine;

namespace CardDefense
{
    public class MailSQLService : AService
    {
        public class AcceptSingleTypeMailResult
        {
            public ClientResponseProto.Result ResultState;
            public int MailCount;
        }

        /// <summary>
        /// The server receives the name from ToString, for example GetCard, not the number 1.
        /// </summary>
        public enum MailType : int
        {
            OnlyMessage = 0,
            GetCard = 1,
            GetItem = 2,
        }

        public const string FilterInServer  = "Mail";

        public const string MailTypeName    = "MailType";
        /// <summary>
        /// Response parameter key that holds the unread count.
        /// </summary>
        public const string MailCountName   = "MailCount";

        private const string GetUnreadMailCountCommand = "GetUnreadMailCount";
        private const string GetMailListCommand = "GetMailList";
        private const string AcceptSingleTypeMailCommand = "AcceptSingleTypeMail";

        private Action<int> OnGetUnreadMailCountFinishedCallback { get; set; }

        public NetworkFrame GetUnreadMailCount(Action<int> callback)
        {
            OnGetUnreadMailCountFinishedCallback = callback;
            var request = NewRequestModel();
            request.Command = GetUnreadMailCountCommand;
            return Send(FilterInServer, request, OnGetUnreadMailCountFinished);
        }

        private void OnGetUnreadMailCountFinished(ClientResponseProto response)
        {
            Debug.Log(string.Format("OnGetUnreadMailCountFinished result: {0}", response.CurrentResult));
            var result = response.GetMissingParameters();
            int mailCount = 0;
            // A missing key or an unparsable value leaves the count at 0, because TryParse sets
            // its output to 0 when it fails.
            if (result.ContainsKey(MailCountName))
            {
                int.TryParse(result[MailCountName], out mailCount);
            }

            if (OnGetUnreadMailCountFinishedCallback != null)
            {
                OnGetUnreadMailCountFinishedCallback(mailCount);
            }
        }

        private Action<MailProto> OnGetMailListFinishedCallback { get; set; }

        public NetworkFrame GetMailList(Action<MailProto> callback)
        {
            OnGetMailListFinishedCallback = callback;
            var request = NewRequestModel();
            request.Command = GetMailListCommand;
            return Send(FilterInServer, request, OnGetMailListFinished);
        }

        private void OnGetMailListFinished(ClientResponseProto response)
        {
            Debug.Log(string.Format("OnGetMailListFinished result: {0}", response.CurrentResult));
            if (OnGetMailListFinishedCallback != null)
            {
                // FirstOrDefault can pass null, which MailPanel checks for.
                OnGetMailListFinishedCallback(response.FirstOrDefault<MailProto>());
            }
        }

        private Action<MailProto.AcceptSingleTypeMailResult> OnAcceptSingleTypeMailFinishedCallback { get; set; }

        public NetworkFrame AcceptSingleTypeMail(MailType acceptType, Action<MailProto.AcceptSingleTypeMailResult> callback)
        {
            OnAcceptSingleTypeMailFinishedCallback = callback;
            var request = NewRequestModel();
            var data = request.GetMissingParameters();
            request.Command = AcceptSingleTypeMailCommand;
            // The mail type travels as a request parameter under the key MailType.
            data.Add(MailTypeName, acceptType.ToString());
            return Send(FilterInServer, request, OnAcceptSingleTypeMailtFinished);
        }

        private void OnAcceptSingleTypeMailtFinished(ClientResponseProto response)
        {
            Debug.Log(string.Format("OnGetMailListFinished result: {0}", response.CurrentResult));

            MailProto mailProto = response.FirstOrDefault<MailProto>();

            // Only logs when the proto is null; execution continues, and the callback then
            // receives null.
            mailProto.IsNull("mailProto");

            if (OnAcceptSingleTypeMailFinishedCallback != null)
            {
                OnAcceptSingleTypeMailFinishedCallback(mailProto != null ? mailProto.AcceptSingleTypeMailResultData : null);
            }
        }
    }
}
