namespace Renmeto.UnityEngine
{
    /// <summary>
    /// 可附加到其他元件上的元件
    /// </summary>
    public interface IAppendComponent
    {
    }
}
