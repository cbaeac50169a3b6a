/*
 * Sends a BuyGem request that carries the purchase proto to the server's "IAB" filter. The
 * callback gets the response message as an ExceptionWithMessageIdProto and the response's purchase
 * result. Only the latest callback is kept.
 */
using System;

namespace CardDefense
{
    public class IABSQLService : AService
    {
        public const string FilterInServer = "IAB";
        
        private const string BuyGemCommand = "BuyGem";

        #region Properties

        private Action<ExceptionWithMessageIdProto, IABItemPurchaseResultProto> OnBuyGemFinishedCallback { get; set; }

        #endregion
        
        public NetworkFrame BuyGem(IABItemPurchaseProto purchaseProto, Action<ExceptionWithMessageIdProto, IABItemPurchaseResultProto> callback)
        {
            OnBuyGemFinishedCallback = callback;
            
            ClientRequestProto request = NewRequestModel();
            request.Command = BuyGemCommand;
            // The purchase proto goes into the request's missing-data list.
            request.GetMissingDataList().Add(purchaseProto);
            return Send(FilterInServer, request, OnBuyGemFinished);
        }

        private void OnBuyGemFinished(ClientResponseProto response)
        {
            UnityEngine.Debug.Log(string.Format("OnBuyGemFinished result: {0}", response.CurrentResult));
            if (OnBuyGemFinishedCallback != null)
            {
                // The "as" cast gives null when the message is not an ExceptionWithMessageIdProto.
                OnBuyGemFinishedCallback(response.Message as ExceptionWithMessageIdProto, response.FirstOrDefault<IABItemPurchaseResultProto>());
            }
        }
    }
}
