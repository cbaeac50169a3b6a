/*
 * Sends the mail read and single-claim requests to the server and turns their replies into
 * callbacks. Each public method stores the caller's callback, builds a request with a command name
 * and the mail id as a parameter, and sends it under the name Mail. The matching private handler
 * then logs the result and calls the stored callback. A new call of the same kind replaces the
 * stored callback, so a reply goes to whichever callback was stored last.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Renmeto.UnityEngine;

using ProtoBuf;


namespace CardDefense
{
    /// <summary>
    /// 邮件条目协议服务(读取邮件)
    /// </summary>
    public class MailListItemSQLService : AService
    {
        public const string MailIdName  = "MailId";

        private const string ReadMailCommand = "ReadMail";

        private const string AcceptSingleMailCommand = "AcceptSingleMail";

        private const string MailCountName = "MailCount";

        private Action<bool> OnReadMailFinishedCallback { get; set; }
        public NetworkFrame ReadMail(long mailId, 
                                     Action<bool> callback)
        {
            OnReadMailFinishedCallback = callback;

            ClientRequestProto msg  = NewRequestModel();
            Dictionary<string, string> paras = msg.GetMissingParameters();

            msg.Command  = ReadMailCommand;
            paras.Add(MailIdName, mailId.ToString());

            return Send("Mail", msg, OnReadMailFinished);
        }

        private void OnReadMailFinished(ClientResponseProto response)
        {
            Debug.Log(string.Format("OnReadMailFinished result: {0}", response.CurrentResult));
            if (OnReadMailFinishedCallback != null)
            {
                // The caller gets true only when the result is Success.
                OnReadMailFinishedCallback(response.CurrentResult == ClientResponseProto.Result.Success);
            }
        }

        private Action<AcceptSingleMailResult> OnAcceptSingleMailFinishedCallback { get; set; }
        public NetworkFrame AcceptSingleMail(long mailId,
                                             Action<AcceptSingleMailResult> callback)
        {
            OnAcceptSingleMailFinishedCallback = callback;

            ClientRequestProto msg      = NewRequestModel();
            Dictionary<string, string> paras       = msg.GetMissingParameters();

            msg.Command  = AcceptSingleMailCommand;
            paras.Add(MailIdName, mailId.ToString());

            return Send("Mail", msg, OnAcceptSingleMailFinished);
        }

        private void OnAcceptSingleMailFinished(ClientResponseProto response)
        {
            Debug.Log(string.Format("OnAcceptSingleMailFinished result: {0}", response.CurrentResult));

            AcceptSingleMailResult result = new AcceptSingleMailResult();
            result.ResultState = response.CurrentResult;

            Dictionary<string, string> paras = response.GetMissingParameters();
            // FirstOrDefault leaves this null when the reply carries no DataProto.
            result.IncrementResource = response.FirstOrDefault<DataProto>();   // 目前只返回一个道具
            if (paras.ContainsKey(MailCountName))
            {
                // If the key is absent, the count stays 0; TryParse also writes 0 when the text is
                // not a number.
                int.TryParse(paras[MailCountName], out result.CurrentMailCount);
            }

            if (OnAcceptSingleMailFinishedCallback != null)
            {
                OnAcceptSingleMailFinishedCallback(result);
            }
        }

        /// <summary>
        /// Result holder handed to the claim callback; ResultState is copied from the reply
        /// unchanged.
        /// </summary>
        public class AcceptSingleMailResult
        {
            public ClientResponseProto.Result ResultState;

            public int CurrentMailCount;

            public DataProto IncrementResource;

            public AcceptSingleMailResult()
            {
            }
        }
    }
}
