using UnityEngine;

using Renmeto.UnityEngine.Extensions;

namespace Renmeto.UnityEngine
{
    /// <summary>
    /// MonoBehaviour 的單例基類。
    /// Instance 依序取用：已登記的實體、場景中存活的實體、[Prefab] 指定的資源實例化、新建名為 T 的遊戲物體
    /// </summary>
    /// <typeparam name="T">單例元件類型</typeparam>
    public abstract class AMonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        /// <summary>
        /// 已登記的實體（子類可直接指定，例如以子類元件佔用父類的單例位置）
        /// </summary>
        protected static T _Instance;

        /// <summary>
        /// 唯一實體，不存在時建立
        /// </summary>
        public static T Instance
        {
            get
            {
                if (FindInstance() == null)
                {
                    InitializeInstance();
                }
                return _Instance;
            }
        }

        /// <summary>
        /// 是否已有存活的實體（不會建立實體）
        /// </summary>
        public static bool IsAwake
        {
            get { return FindInstance() != null; }
        }

        /// <summary>
        /// 建立實體：有 [Prefab] 時載入該資源並實例化，資源不存在或未指定時新建名為 T 的遊戲物體
        /// </summary>
        public static void InitializeInstance()
        {
            if (FindInstance() != null)
            {
                return;
            }
            // UnityUtil.Create adds T to the clone when the prefab lacks it, and falls back to a new
            // GameObject named after T when the path is empty or the prefab can't be loaded.
            _Instance = UnityUtil.Create<T>(GetPrefabPath());
        }

        /// <summary>
        /// 結束單例：銷毀實體所在的遊戲物體，之後的 Instance 會重新建立
        /// </summary>
        public static void Quit()
        {
            T instance = FindInstance();
            _Instance = null;
            if (instance != null)
            {
                // Deactivated first so a lookup in the same frame, before the deferred destroy runs,
                // no longer finds the quitting instance.
                instance.gameObject.SetActive(false);
                Destroy(instance.gameObject);
            }
        }

        private static T FindInstance()
        {
            if (_Instance == null)
            {
                _Instance = FindObjectOfType(typeof(T)) as T;
            }
            return _Instance;
        }

        private static string GetPrefabPath()
        {
            object[] attributes = typeof(T).GetCustomAttributes(typeof(PrefabAttribute), true);
            if (attributes != null && attributes.Length > 0)
            {
                return ((PrefabAttribute)attributes[0]).Path;
            }
            return null;
        }

        /// <summary>
        /// 顯示
        /// </summary>
        public virtual void Show()
        {
            gameObject.SetActive(true);
        }

        /// <summary>
        /// 隱藏
        /// </summary>
        public virtual void Hide()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// 掛到名為 parentName 的遊戲物體下，找不到時在場景根建立一個
        /// </summary>
        /// <param name="parentName">父物體名稱</param>
        /// <returns>父物體</returns>
        protected GameObject SetParent(string parentName)
        {
            if (string.IsNullOrEmpty(parentName))
            {
                return null;
            }
            GameObject parent = GameObject.Find(parentName);
            if (parent == null)
            {
                parent = new GameObject(parentName);
            }
            AppendTo(parent.transform);
            return parent;
        }

        /// <summary>
        /// 掛到 target 下，保留原本的區域位置、旋轉與縮放
        /// </summary>
        protected void AppendTo(Transform target)
        {
            transform.AppendTo(target);
        }

        /// <summary>
        /// 區域位置歸零、旋轉歸零、縮放為 1
        /// </summary>
        protected void ResetTransform()
        {
            transform.Reset();
        }
    }
}
