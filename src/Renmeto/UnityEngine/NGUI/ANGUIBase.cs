namespace Renmeto.UnityEngine.NGUI
{
    /// <summary>
    /// NGUI 元件的基類
    /// </summary>
    public abstract class ANGUIBase : AMonoBase
    {
        /// <summary>
        /// 回到預設設定
        /// </summary>
        public virtual void Reset()
        {
        }
    }
}
