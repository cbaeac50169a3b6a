/*
 * Sends a "GetAnnouncement" command under the "Announcement" filter through the inherited Send and
 * hands the first AnnouncementProto of the response to the caller's callback. The callback sits in
 * one property, so a second request before the first reply replaces it and both replies go to the
 * newer callback.
 */
using UnityEngine;
using System;
using Renmeto;
using Renmeto.UnityEngine;
using ProtoBuf;

namespace CardDefense
{
    /// <summary>
    /// 公告服務
    /// </summary>
    public class AnnouncementSQLService : AService
    {
		/// <summary>
		/// 篩選條件
		/// </summary>
		public const string FilterInServer = "Announcement";

		/// <summary>
		/// 獲取公告指令名稱
		/// </summary>
		private const string GetAnnouncementCommand = "GetAnnouncement";

		/// <summary>
		/// 獲取公告完畢的回調.
		/// </summary>
		private Action<AnnouncementProto> OnGetAnnouncementFinishedCallback { set; get; }

        /// <summary>
        /// 獲取公告.
        /// </summary>
		public NetworkFrame GetAnnouncement(Action<AnnouncementProto> callback)
        {
            // Stored before sending so the reply handler can find it.
            OnGetAnnouncementFinishedCallback = callback;

			ClientRequestProto clientRequestProto = NewRequestModel();
		    clientRequestProto.Command = GetAnnouncementCommand;

			return Send(FilterInServer, clientRequestProto, OnGetAnnouncementFinished);
        }

		private void OnGetAnnouncementFinished(ClientResponseProto response)
		{
            // The result is logged even when no callback is set.
            Debug.Log(string.Format("OnGetAnnouncementFinished result: {0}", response.CurrentResult));
            if (null != OnGetAnnouncementFinishedCallback)
            {
				// The panel treats a null value here as "no announcement".
				var proto = response.FirstOrDefault<AnnouncementProto>();

                // 送回獲取完畢的結果.
				OnGetAnnouncementFinishedCallback(proto);
            }
		}
    }
}
