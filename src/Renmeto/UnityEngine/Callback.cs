namespace Renmeto.UnityEngine
{
    /// <summary>
    /// 無參數回呼
    /// </summary>
    public delegate void Callback();

    /// <summary>
    /// 帶一個參數的回呼
    /// </summary>
    /// <typeparam name="T">參數類型</typeparam>
    public delegate void Callback<T>(T arg);
}
