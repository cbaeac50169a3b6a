using UnityEngine;

namespace Renmeto.UnityEngine
{
    /// <summary>
    /// 元件基類：設置 RepositionNow 後，於下一次 Update 呼叫 Reposition 重新排版
    /// </summary>
    public abstract class AMonoBase : MonoBehaviour
    {
        /// <summary>
        /// 綁定的資料
        /// </summary>
        public object Parameter;

        /// <summary>
        /// 是否在下一次 Update 重新排版
        /// </summary>
        public bool RepositionNow;

        /// <summary>
        /// 渲染深度（物件上的 UIWidget 或 UIPanel）
        /// </summary>
        public virtual int Depth
        {
            get { return NGUIUtil.ComponentDepth(gameObject).GetValueOrDefault(); }
            set { NGUIUtil.AdjustDepth(gameObject, value); }
        }

        /// <summary>
        /// 重新排版
        /// </summary>
        public virtual void Reposition()
        {
        }

        /// <summary>
        /// 清除綁定的資料
        /// </summary>
        public virtual void Clear()
        {
            Parameter = null;
        }

        protected virtual void Update()
        {
            if (RepositionNow)
            {
                // Cleared before the call so that a Reposition which asks again runs once more on
                // the next Update.
                RepositionNow = false;
                Reposition();
            }
        }
    }
}
