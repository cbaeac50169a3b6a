/*
 * Decides when the announcement panel appears. On enable it fetches at most once per interval,
 * using a check time and the last shown announcement id kept in PlayerPrefsX. It shows the panel
 * only for an id not already shown since the day changed. ClickShowAnnouncement fetches on demand
 * and shows either the panel or a "no announcement" dialogue. Both paths call InitialAnnouncement
 * and then assign the panel's single finish callback, so each path replaces the other's callback.
 */
using UnityEngine;
using Renmeto;
using Renmeto.UnityEngine;
using AlbeRex.Extensions;

namespace CardDefense
{
    /// <summary>
    /// 公告觸發器
    /// </summary>
    public class AnnouncementTrigger : MonoBehaviour
    {
        /// <summary>
        /// Dialogue id passed to DialogueWindowTable.ShowDialogue when the click path receives no
        /// announcement.
        /// </summary>
        public const int NoAnnouncementMessageId = 7001;

		/// <summary>
		/// PlayerPrefsX key for the last check time, stored as epoch time; the default of 0 counts
		/// as "never checked".
		/// </summary>
		public const string LastCheckTimeName = "ScheduledAnnouncementCheck_LastCheckTime";
		/// <summary>
		/// PlayerPrefsX key for the id of the last shown announcement; it is reset to 0 when the
		/// day changes.
		/// </summary>
		public const string LastAnnouncementIdName = "ScheduledAnnouncementCheck_LastAnnouncementId";

        /// <summary>
        /// 定時檢查公告，時間間隔(秒).
        /// </summary>
        public int ScheduledCheckTimeSpanSeconds = 1800;

        /// <summary>
        /// 強制不檢查定時檢查公告.
        /// </summary>
        public static bool ForceScheduledCheckDisabled { get; set; }

        /// <summary>
        /// The static flag is read only on enable, so setting it later does not cancel a check
        /// already started.
        /// </summary>
        protected void OnEnable()
        {
            // 強制不檢查定時檢查公告.
            if (ForceScheduledCheckDisabled)
            {
                return;
            }

            // 定時檢查顯示公告
            ScheduledCheckShowAnnouncement();
        }

        /// <summary>
        /// 定時檢查顯示公告
        /// </summary>
        protected void ScheduledCheckShowAnnouncement()
        {
            // 取得上次檢查時間.
            var lastCheckTime = PlayerPrefsX.GetLong(LastCheckTimeName, 0L).ToDateTimeFromEpoch();
            // Local time, compared with the stored value converted back from epoch.
            var now = System.DateTime.Now;

            // Only DayOfYear is compared, so the same calendar day in another year counts as the
            // same day.
            if (now.DayOfYear == lastCheckTime.DayOfYear)
            {
                // Example with the default 1800 s: a last check at 10:00 and now 10:20 gives 1200
                // s, so it skips; at 10:31 it gives 1860 s and fetches.
                if ((now - lastCheckTime).TotalSeconds < ScheduledCheckTimeSpanSeconds)
                {
                    // 尚未達到檢查時間
                    return;
                }
            }
            else
            {
                // 跨日重新設置上一次的公告ID
                PlayerPrefsX.SetLong(LastAnnouncementIdName, 0L);
            }

            // 檢查獲取公告
            PlayerPrefsX.SetLong(LastCheckTimeName, now.ToEpochTime());
            // The check time is saved before the request, so a null or failed fetch still starts a
            // new interval.
            InitialAnnouncement();

            // This replaces any earlier callback, including the one set by ClickShowAnnouncement.
            AnnouncementPanel.Instance.OnGetAnnouncementFinishedCallaback = (result) =>
            {
                if (null == result)
                {
                    return;
                }

                var lastAnnouncementId = PlayerPrefsX.GetLong(LastAnnouncementIdName, 0L);

                // 判斷是否是新公告
                if (lastAnnouncementId == result.Id)
                {
                    // An announcement already shown today is not shown again.
                    return;
                }

                // 顯示公告.
                AnnouncementPanel.Instance.Show();
                // The id is recorded only when the panel is actually shown.
                PlayerPrefsX.SetLong(LastAnnouncementIdName, result.Id);
            };
        }

        /// <summary>
        /// 初始化公告面板
        /// </summary>
        protected void InitialAnnouncement()
        {
            // 顯示等待畫面
            if (!BetterWaitPanel.Instance.isPlaying)
            {
                // Requests the waiting screen through the "TransformHandler" message, with an
                // alpha background.
                Messenger.Broadcast<System.EventArgs>("TransformHandler", new TransformParameter() { showType = BetterWaitPanel.ShowType.AlphaBackground });
            }

            // 隱藏公告面板
            AnnouncementPanel.Instance.Hide();
            
            // 初始化公告面板
            AnnouncementPanel.Instance.InitialAnnouncement();
        }

        /// <summary>
        /// 玩家點擊顯示公告.
        /// </summary>
        public void ClickShowAnnouncement()
        {
            // This path leaves the stored check time and id unchanged, so a later scheduled check
            // can still show the same announcement.
            InitialAnnouncement();

            AnnouncementPanel.Instance.OnGetAnnouncementFinishedCallaback = (result) =>
            {
                if (null != result)
                {
                    // 顯示公告.
                    AnnouncementPanel.Instance.Show();
                }
                else
                {
                    // 顯示尚未有公告
                    DialogueWindowTable.ShowDialogue(NoAnnouncementMessageId, DialogueWindowTable.DefaultTriggerDic);
                }
            };
        }

        /// <summary>
        /// 清除PlayerPrefs,僅除錯使用.
        /// </summary>
        [ContextMenu("Clear PlayerPrefs")]
        protected void ClearPlayerPrefs()
        {
            // Zeroing both keys makes the next enable fetch at once and treat any announcement as
            // new.
            PlayerPrefsX.SetLong(LastCheckTimeName, 0L);
            PlayerPrefsX.SetLong(LastAnnouncementIdName, 0L);
        }
    }
}
