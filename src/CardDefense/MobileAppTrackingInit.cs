/*
 * Starts MATBinding with AdvertiserId and ConversionKey on Start and measures a session then and
 * on each resume from pause. IsInitialed stays false on an unknown platform or when either setting
 * is empty, so later resumes record nothing.
 */
using UnityEngine;
using MATSDK;

namespace CardDefense
{
    public class MobileAppTrackingInit : MonoBehaviour
    {
        public string AdvertiserId;
        public string ConversionKey;

        protected bool IsInitialed { get; set; }

        // Use this for initialization
        void Start()
        {
            if (PlatformEnum.Current == PlatformEnum.Type.UNKNOWN)
            {
                return;
            }
            if (string.IsNullOrEmpty(AdvertiserId) || string.IsNullOrEmpty(ConversionKey))
            {
                IsInitialed = false;
                Utils.ErrorLog("MobileAppTrackingInit not start => (" + AdvertiserId + "," + ConversionKey + ")");
                return;
            }
            MATBinding.Init(AdvertiserId, ConversionKey);
            MATBinding.MeasureSession();
            IsInitialed = true;
        }

        void OnApplicationPause(bool pauseStatus)
        {
            if (!IsInitialed)
                return;
            // pauseStatus is false when the app comes back to the foreground, so each return
            // counts as a new session and pausing records nothing.
            if (!pauseStatus)
            {
                MATBinding.MeasureSession();
            }
        }
    }
}
