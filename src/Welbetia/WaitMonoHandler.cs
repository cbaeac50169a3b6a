using UnityEngine;

namespace Welbetia {
    /// <summary>
    /// wait mono handler.
    /// </summary>
    public class WaitMonoHandler : MonoBehaviour, IWaitProcessor {
        /// <summary>
        /// Gets the is done.
        /// </summary>
        /// <value>The is done.</value>
        public virtual bool IsDone { get { return true; } }

        /// <summary>
        /// Gets the is error.
        /// </summary>
        /// <value>The is error.</value>
        public virtual bool IsError { get { return false; } }
    }
}
