/*
 * Fills a news panel's title, body, banner image and banner click-through link from an
 * announcement fetched by a service component, then reports the result to whatever callback the
 * caller has set. InitialAnnouncement attaches the service to this game object on first use and
 * starts the request. OnGetAnnouncementFinished receives the reply, writes the text and the
 * optional image and URL, and forwards the announcement, null included, through
 * CallOnGetAnnouncementFinishedCallaback. The explicit IGamePanel members hand Init, the coroutine
 * starters, the game object and IsInitialized to the base panel.
 */
using Renmeto;
using Renmeto.UnityEngine;
using UnityEngine;
using System.Collections;
using System;

namespace CardDefense
{
    /// <summary>
    /// 公告面板
    /// </summary>
    [Prefab("Game/News/Newsbg")]
    public class AnnouncementPanel : BaseGamePanel< AnnouncementPanel >, IGamePanel
    {
        /// <summary>
        /// 公告標題
        /// </summary>
        public UILabel TitleLabel;
        /// <summary>
        /// 公告內文
        /// </summary>
        public UILabel MessageLabel;
        /// <summary>
        /// 公告圖片
        /// </summary>
        public UITexture BannerTexture;
        /// <summary>
        /// 公告服務
        /// </summary>
        private AnnouncementSQLService SQLService { set; get; }
        /// <summary>
        /// 公告獲取完畢的回調
        /// </summary>
        public Action<AnnouncementProto> OnGetAnnouncementFinishedCallaback { set; get; }
        
        public void InitialAnnouncement()
        {
            // Returning here sends no request and never invokes the finish callback, so callers
            // waiting on it get nothing.
            if (Utils.CheckPublicFieldsHaveNull(this))
                return;

            if (SQLService == null)
            {
                // AddMissingComponent reuses a service already on the object, so later calls go
                // through the same instance.
                SQLService = gameObject.AddMissingComponent<AnnouncementSQLService>();
            }
         
            // The panel callback is read when the reply is handled, not here, so a callback
            // assigned right after this call is still used if the reply comes later.
            SQLService.GetAnnouncement(OnGetAnnouncementFinished);
        }

        private void OnGetAnnouncementFinished(AnnouncementProto announcementProto)
        {
            if (announcementProto == null)
            {
                // On a null reply the labels and banner keep their previous content; the callback
                // still runs with null so callers can react to "no announcement".
                CallOnGetAnnouncementFinishedCallaback(announcementProto);
                return;
            }

            TitleLabel.text = Utils.ReplaceSlashNextLineToBackSlash(announcementProto.Title);
            MessageLabel.text = Utils.ReplaceSlashNextLineToBackSlash(announcementProto.Message);

            // 是否要加載圖片
            if (!Utils.IsBlank(announcementProto.Image))
            {
                // The image name is requested under the "textures/" prefix.
                BannerTexture.AsyncLoad("textures/" + announcementProto.Image, LoadType.FromInternet);
            }

            // 是否要加設置圖片的OpenURL腳本
            if (!Utils.IsBlank(announcementProto.ClickImageUrl))
            {
                // An existing OpenURLButton is reused, so a new announcement only overwrites its
                // URL.
                OpenURLButton openURLButton = BannerTexture.gameObject.AddMissingComponent<OpenURLButton>();
                openURLButton.URL = announcementProto.ClickImageUrl;
            }

            CallOnGetAnnouncementFinishedCallaback(announcementProto);
        }

        private void CallOnGetAnnouncementFinishedCallaback(AnnouncementProto announcementProto)
        {
            if (null != OnGetAnnouncementFinishedCallaback)
            {
                OnGetAnnouncementFinishedCallaback(announcementProto);
            }
        }

        #region IGamePanel Members

        /// <summary>
        /// Forwards to the base panel's Init.
        /// </summary>
        void IGamePanel.Init()
        {
            Init();
        }

        UnityEngine.Coroutine IGamePanel.StartCoroutine(IEnumerator routine)
        {
            return base.StartCoroutine(routine);
        }

        UnityEngine.Coroutine IGamePanel.StartCoroutine(string methodName)
        {
            return base.StartCoroutine(methodName);
        }

        UnityEngine.Coroutine IGamePanel.StartCoroutine(string methodName, object parameter)
        {
            return base.StartCoroutine(methodName, parameter);
        }

        GameObject IGamePanel.gameObject
        {
            get { return base.gameObject; }
        }

        bool IGamePanel.IsInitialized
        {
            get { return IsInitialized; }
        }

        #endregion
    }
}
