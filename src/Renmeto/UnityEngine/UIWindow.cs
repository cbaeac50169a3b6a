using UnityEngine;

using Renmeto.UnityEngine.Extensions;

namespace Renmeto.UnityEngine
{
    /// <summary>
    /// 視窗基類，依名稱取得視窗內的按鈕、文字與背景
    /// </summary>
    public abstract class UIWindow : AMonoBase
    {
        private const string MASK_SCENE_NAME = "MaskScene";
        private const string BACKGROUND_NAME = "background";

        private GameObject mMaskScene;

        /// <summary>
        /// 是否以遮罩擋住視窗後方場景的點擊
        /// </summary>
        public bool UseMaskScene
        {
            get { return mMaskScene != null && mMaskScene.activeSelf; }
            set
            {
                if (value && mMaskScene == null)
                {
                    // A collider under the window, sized to the screen, takes the clicks meant for
                    // the scene behind it.
                    mMaskScene = gameObject.AddNewChild(MASK_SCENE_NAME, true);
                    if (FindObjectOfType(typeof(UIRoot)) != null)
                    {
                        NGUIUtil.MakePrettyColliderSize(mMaskScene);
                    }
                }
                if (mMaskScene != null)
                {
                    NGUITools.SetActive(mMaskScene, value);
                }
            }
        }

        /// <summary>
        /// 關閉視窗（銷毀視窗物件）
        /// </summary>
        public virtual void Close()
        {
            gameObject.Destroy();
        }

        /// <summary>
        /// 視窗的面板，不存在時加上
        /// </summary>
        public UIPanel GetPanel()
        {
            return NGUITools.AddMissingComponent<UIPanel>(gameObject);
        }

        /// <summary>
        /// 視窗本身的事件觸發器，不存在時加上
        /// </summary>
        public UIEventTrigger GetEventTrigger()
        {
            return NGUITools.AddMissingComponent<UIEventTrigger>(gameObject);
        }

        /// <summary>
        /// 名為 name 的子物體上的按鈕，找不到時傳回 null
        /// </summary>
        public UIButton GetButton(string name)
        {
            return GetChildComponent<UIButton>(name);
        }

        /// <summary>
        /// 名為 name 的子物體上的文字，找不到時傳回 null
        /// </summary>
        public UILabel GetLabel(string name)
        {
            return GetChildComponent<UILabel>(name);
        }

        /// <summary>
        /// 背景圖示：名為 background 的子物體上的 UISprite，沒有時取視窗本身的 UISprite
        /// </summary>
        public UISprite GetBackgroundSprite()
        {
            UISprite sprite = GetChildComponent<UISprite>(BACKGROUND_NAME);
            if (sprite == null)
            {
                sprite = GetComponent<UISprite>();
            }
            return sprite;
        }

        protected virtual void Start()
        {
        }

        private TComponent GetChildComponent<TComponent>(string name) where TComponent : Component
        {
            // The parts sit at different depths in different window prefabs, so the whole tree is
            // searched by name.
            Transform child = transform.SearchChild(name);
            return child != null ? child.GetComponent<TComponent>() : null;
        }
    }
}
