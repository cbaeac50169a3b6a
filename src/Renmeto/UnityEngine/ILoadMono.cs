namespace Renmeto.UnityEngine
{
    /// <summary>
    /// 需要載入階段的元件
    /// </summary>
    public interface ILoadMono
    {
    }
}
