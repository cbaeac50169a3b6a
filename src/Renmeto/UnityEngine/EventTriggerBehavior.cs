namespace Renmeto.UnityEngine
{
    /// <summary>
    /// UIEventTrigger 的事件種類，名稱 N 對應到 UIEventTrigger 的欄位 onN（Click 對應 onClick）
    /// </summary>
    public enum EventTriggerBehavior
    {
        Click,
        Deselect,
        DoubleClick,
        HoverOut,
        HoverOver,
        DragOut,
        DragOver,
        Press,
        Release,
        Select,
    }
}
