using System;

namespace CardDefense
{
    /// <summary>
    /// A handler that Messenger calls by name with the broadcast arguments (see BaseHandler).
    /// </summary>
    public interface IEventHandler
    {
        void Invoke(EventArgs args);
    }
}
