using System;

namespace Renmeto.UnityEngine
{
    /// <summary>
    /// Messenger 廣播參數的基類
    /// </summary>
    public class MessengerParameter : EventArgs
    {
    }
}
