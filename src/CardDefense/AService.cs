/*
 * Base MonoBehaviour for services. Requests go out through Network.Send, and each returned frame
 * is kept in a static queue shared by every service subclass. Every Update of an active service
 * looks only at the oldest frame and dequeues it once it is done with success or the update-needed
 * status, or has errored. Static helpers turn response data protos into player resources.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CardDefense;
using UnityEngine;

namespace CardDefense
{
    public abstract class AService : MonoBehaviour
    {
        /// <summary>
        /// Static, so one queue is shared by all services. Update on each active instance can
        /// dequeue from it.
        /// </summary>
        static Queue<NetworkFrame> frameQueue = new Queue<NetworkFrame>();

        protected PlayerData GetCurrentPlayer()
        {
            return DataCollectionFactory.CurrentPlayerData;
        }

        protected ClientRequestProto NewRequestModel()
        {
            return new ClientRequestProto();
        }
        protected void PrintRequestInfo(ClientRequestProto req)
        {
            if (req != null)
            {
                // Logs the data count, the missing-parameter count and each missing key/value
                // pair, tagged with the service's ToString.
                Dictionary<string, string> missing = req.GetMissingParameters();
                Debug.Log(string.Format("{0} - data {1} count.", this.ToString(), req.DataList.Count));
                Debug.Log(string.Format("{0} - parameter {1} count.",this.ToString(), missing.Count));
                foreach (KeyValuePair<string, string> item in missing)
                {
                    Debug.Log(string.Format("{0} - parameter key({1}) => value({2})", this.ToString(), item.Key, item.Value));
                }
            }
        }
        public NetworkFrame Send(string path, CardDefense.ClientRequestProto request,
            Action<CardDefense.ClientResponseProto> callback)
        {
            // Sends without the wait mask.
            return Send(path, false, request, callback);
        }
        public NetworkFrame Send(string path, bool mask, CardDefense.ClientRequestProto request,
            Action<CardDefense.ClientResponseProto> callback)
        {
            NetworkFrame frame = Network.Send(path, request, callback);
            // With mask set, AlphaWait is called with null routines and a null callback after the
            // request has been sent.
            if (mask) GameEvents.AlphaWait((System.Collections.IEnumerator[])null, (EventDelegate.Callback)null);
            // Enqueued after sending, so Update starts tracking this frame from the next tick.
            frameQueue.Enqueue(frame);
            return frame;
        }

        /// <summary>
        /// filter each player resource from data list of response
        /// </summary>
        /// <param name="dataList"></param>
        /// <returns>player resource toarray</returns>
        public static IPlayerResource[] FilterPlayerResources(IList<DataProto> dataList)
        {
            // Keeps the input order and leaves out entries that map to no resource.
            return FilterPlayerResourceList(dataList).ToArray();
        }
        public static List<IPlayerResource> FilterPlayerResourceList(IList<DataProto> dataList)
        {
            List<IPlayerResource> result = new List<IPlayerResource>();
            // Null or empty input gives an empty list, not null.
            if (dataList != null && dataList.Count > 0)
            {
                for (int i = 0; i < dataList.Count; i++)
                {
                    DataProto dataProto = dataList[i];
                    IPlayerResource pr = FilterPlayerResource(dataProto);
                    if (pr != null) result.Add(pr);
                }
            }
            return result;
        }
        /// <summary>
        /// filter player resource from data proto, return null for not found any
        /// </summary>
        /// <param name="dataProto"></param>
        /// <returns></returns>
        public static IPlayerResource FilterPlayerResource(DataProto dataProto)
        {
            IPlayerResource result = null;
            if (dataProto != null)
            {
                // OwnCardProto maps to OwnCardData and OwnItemProto maps to OwnItemData. Any other
                // proto gives null, which FilterPlayerResourceList drops.
                if (dataProto is OwnCardProto) result = dataProto.MappingGet<OwnCardData>();
                else if (dataProto is OwnItemProto) result = dataProto.MappingGet<OwnItemData>();
            }
            return result;
        }

        void Update()
        {
            // Only the head frame is checked, so a frame still pending at the head keeps finished
            // frames behind it in the queue.
            if (frameQueue.Count > 0)
            {
                NetworkFrame nf = frameQueue.Peek();
                if ((nf.isDone && nf.statusCode == Network.ServerStatusCode.CurentVersionNeedUpdate) || nf.isError)
                {
                    frameQueue.Dequeue();
                    return;
                }
                if (nf.isDone && nf.statusCode == Network.ServerStatusCode.Success)
                {
                    frameQueue.Dequeue();
                    return;
                }
            }
        }
    }
}
