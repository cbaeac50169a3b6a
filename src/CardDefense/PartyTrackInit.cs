/*
 * Starts Partytrack once on Start, using the app id and key that SetAppIdAndKey picks for the
 * current platform, then removes the component. On an unknown platform Start returns before any of
 * this, and the component stays.
 */
using UnityEngine;

namespace CardDefense
{
    public class PartyTrackInit : MonoBehaviour
    {
        public int IOSAppId;
        public string IOSAppKey;
        public int AndroidAppId;
        public string AndroidAppKey;

        // Use this for initialization
        void Start()
        {
            if (PlatformEnum.Current == PlatformEnum.Type.UNKNOWN)
            {
                return;
            }
            int appId = 0;
            string appKey = string.Empty;
            SetAppIdAndKey(ref appId, ref appKey);
            // A platform the switch doesn't match leaves appId at 0, so it is logged here instead
            // of starting, as is a zero or negative inspector id or an empty key.
            if (appId <= 0 || string.IsNullOrEmpty(appKey))
            {
                Utils.ErrorLog("PartyTrack not start => (" + appId + "," + appKey + ")");
            }
            else
            {
                Partytrack.start(appId, appKey);
            }
            Destroy(this);
        }

        void SetAppIdAndKey(ref int appId, ref string appKey)
        {
            switch (PlatformEnum.Current)
            {
                case PlatformEnum.Type.IPHONE:
                    appId = IOSAppId;
                    appKey = IOSAppKey;
                    break;
                case PlatformEnum.Type.ANDROID:
                    appId = AndroidAppId;
                    appKey = AndroidAppKey;
                    break;
            }
        }
    }
}
