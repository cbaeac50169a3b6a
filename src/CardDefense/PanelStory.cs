using System.Collections;
using System.Collections.Generic;
using Renmeto.UnityEngine;
using UnityEngine;

namespace CardDefense
{
    /// <summary>
    /// The story screen of a StoryEvent: PreLoad takes the lines of a story (StoryTable, db_dialog)
    /// and requests their background pictures; once the screen is set up, its BaseStory plays
    /// the lines.
    /// </summary>
    [Prefab("Game/Story/PanelStory")]
    public class PanelStory : BaseGamePanel<PanelStory>, IGamePanel
    {
        private const string BackgroundDir = "Textures/Backgrounds/";

        private List<StoryTable.Item> mItems;

        /// <summary>
        /// Takes the story of that id; a story with no lines leaves nothing to play.
        /// </summary>
        public void PreLoad(int storyId)
        {
            if (!DataTable<StoryTable, StoryTable.Item>.IsAwake)
            {
                DataTable<StoryTable, StoryTable.Item>.Init();
            }
            mItems = DataTable<StoryTable, StoryTable.Item>.Instance.GetDataForStory(storyId);
            if (mItems == null)
            {
                return;
            }
            for (int i = 0; i < mItems.Count; i++)
            {
                string pic = mItems[i].pic;
                // "0" and a blank picture keep the current background (see BaseStory).
                if (!string.IsNullOrEmpty(pic) && !pic.Equals("0"))
                {
                    FileLoader.CheckAndRequest(BackgroundDir + pic, LoadType.FromCache);
                }
            }
        }

        protected override void RealInit()
        {
            BaseStory story = GetComponentInChildren<BaseStory>();
            if (story != null && mItems != null)
            {
                story.Run(mItems);
            }
        }

        #region IGamePanel Implement

        void IGamePanel.Init()
        {
            Init();
        }

        Coroutine IGamePanel.StartCoroutine(IEnumerator routine)
        {
            return base.StartCoroutine(routine);
        }

        Coroutine IGamePanel.StartCoroutine(string methodName)
        {
            return base.StartCoroutine(methodName);
        }

        Coroutine IGamePanel.StartCoroutine(string methodName, object parameter)
        {
            return base.StartCoroutine(methodName, parameter);
        }

        GameObject IGamePanel.gameObject { get { return base.gameObject; } }

        bool IGamePanel.IsInitialized { get { return IsInitialized; } }
        #endregion
    }
}
