/*
 * Asks the game server for the player's IAB info under the "IAB" filter and passes the response's
 * IABPlayerInfoProto to the caller. Only the latest callback is kept, so overlapping requests all
 * report to the last caller.
 */
using System;

namespace CardDefense
{
    public class IABMainPanelSQLService : AService
    {
        public const string FilterInServer = "IAB";

        private const string GetPlayerIABInfoCommand = "GetPlayerIABInfo";

        #region Properties

        private Action<IABPlayerInfoProto> OnGetPlayerIABInfoFinishedCallback { get; set; }

        #endregion

        public NetworkFrame GetPlayerIABInfo(Action<IABPlayerInfoProto> callback)
        {
            // Replaces any earlier callback before the request is sent.
            OnGetPlayerIABInfoFinishedCallback = callback;
            ClientRequestProto request = NewRequestModel();
            request.Command = GetPlayerIABInfoCommand;
            return Send(FilterInServer, request, OnGetPlayerIABInfoFinished);
        }

        private void OnGetPlayerIABInfoFinished(ClientResponseProto response)
        {
            UnityEngine.Debug.Log(string.Format("OnGetPlayerIABInfoFinished result: {0}", response.CurrentResult));
            if (OnGetPlayerIABInfoFinishedCallback != null)
            {
                OnGetPlayerIABInfoFinishedCallback(response.FirstOrDefault<IABPlayerInfoProto>());
            }
        }
    }
}
