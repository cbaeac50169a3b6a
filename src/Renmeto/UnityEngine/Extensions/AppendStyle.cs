/*
 * Lists two alignment styles for appended components: Standard is 0 and Spec01 is 1.
 */
namespace Renmeto.UnityEngine.Extensions
{
    /// <summary>
    /// 附加元件時的對齊樣式
    /// </summary>
    public enum AppendStyle
    {
        Standard,
        Spec01,
    }
}
