/*
 * Calls InMobiAndroid.init once on Start when Utils.IsNullOrEmpty accepts AndroidAppId, then
 * removes this component.
 */
using UnityEngine;

namespace CardDefense
{
    public class InMobiInit : MonoBehaviour
    {
        public string IOSAppId;
        public string AndroidAppId;

        // Use this for initialization
        void Start()
        {
            if (!Utils.IsNullOrEmpty(AndroidAppId, "InMobiInit AndroidAppId"))
                InMobiAndroid.init(AndroidAppId, null);
            Destroy(this);
        }
    }
}
