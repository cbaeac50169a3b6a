// Stand-in for the VoxelBusters Native Plugins (VoxelBusters.NativePlugins, VoxelBusters.Utility,
// VoxelBusters.DebugPRO): device services are not rebuilt. Local notifications are kept in a list
// and never shown, remote notifications are unavailable, the web view loads nothing, and the
// DebugPRO console writes to the process console.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    [Flags]
    public enum NotificationType
    {
    }

    public enum eNotificationRepeatInterval
    {
        NONE,
        DAY
    }

    public class CrossPlatformNotification
    {
        public string AlertBody { get; set; }
        public DateTime FireDate { get; set; }
        public eNotificationRepeatInterval RepeatInterval { get; set; }
        public IDictionary UserInfo { get; set; }
        public string SoundName { get; set; }
        public iOSSpecificProperties iOSProperties { get; set; }
        public AndroidSpecificProperties AndroidProperties { get; set; }

        // Given by NotificationService.ScheduleLocalNotification.
        internal string NotificationID { get; set; }

        /// <summary>
        /// Null until the notification is scheduled.
        /// </summary>
        public string GetNotificationID()
        {
            return NotificationID;
        }

        public class iOSSpecificProperties
        {
            public bool HasAction { get; set; }
            public string AlertAction { get; set; }
        }

        public class AndroidSpecificProperties
        {
            public string ContentTitle { get; set; }
            public string TickerText { get; set; }
            public string LargeIcon { get; set; }
        }
    }

    /// <summary>
    /// Scheduled local notifications are kept in a list and never delivered, so the receive and
    /// launch events are never raised.
    /// </summary>
    public class NotificationService
    {
        public static event Action<string, string> DidFinishRegisterForRemoteNotificationEvent;
        public static event Action<CrossPlatformNotification> DidLaunchWithLocalNotificationEvent;
        public static event Action<CrossPlatformNotification> DidLaunchWithRemoteNotificationEvent;
        public static event Action<CrossPlatformNotification> DidReceiveLocalNotificationEvent;
        public static event Action<CrossPlatformNotification> DidReceiveRemoteNotificationEvent;

        private readonly List<CrossPlatformNotification> scheduled = new List<CrossPlatformNotification>();
        private int nextId;

        internal NotificationService()
        {
        }

        public void RegisterNotificationTypes(NotificationType notificationTypes)
        {
        }

        /// <summary>
        /// Answers at once, with no device token and an error.
        /// </summary>
        public void RegisterForRemoteNotifications()
        {
            if (DidFinishRegisterForRemoteNotificationEvent != null)
            {
                DidFinishRegisterForRemoteNotificationEvent(null, "Remote notifications are not available in this build");
            }
        }

        public void UnregisterForRemoteNotifications()
        {
        }

        /// <summary>
        /// Keeps the notification and returns its new ID.
        /// </summary>
        public string ScheduleLocalNotification(CrossPlatformNotification notification)
        {
            nextId++;
            notification.NotificationID = nextId.ToString();
            scheduled.Add(notification);
            return notification.NotificationID;
        }

        public void CancelLocalNotification(string notificationID)
        {
            scheduled.RemoveAll(n => n.NotificationID == notificationID);
        }

        public void CancelAllLocalNotification()
        {
            scheduled.Clear();
        }

        /// <summary>
        /// Nothing is ever delivered, so there is nothing to clear.
        /// </summary>
        public void ClearNotifications()
        {
        }
    }

    public static class NPBinding
    {
        private static NotificationService notificationService;

        public static NotificationService NotificationService
        {
            get
            {
                if (notificationService == null)
                {
                    notificationService = new NotificationService();
                }
                return notificationService;
            }
        }
    }

    /// <summary>
    /// A web view that loads nothing: LoadRequest fails at once through DidFailLoadWithErrorEvent.
    /// </summary>
    public class WebView : MonoBehaviour
    {
        public delegate void WebViewFinishedEvaluatingJS(WebView webview, string result);

        public static event Action<WebView> DidHideEvent;
        public static event Action<WebView> DidFinishLoadEvent;
        public static event Action<WebView, string> DidFailLoadWithErrorEvent;
        public static event WebViewFinishedEvaluatingJS DidFinishEvaluatingJavaScriptEvent;

        private static int lastId;
        private string uniqueID;

        public string UniqueID
        {
            get
            {
                if (uniqueID == null)
                {
                    uniqueID = "WebView" + (++lastId);
                }
                return uniqueID;
            }
        }

        public void LoadRequest(string url)
        {
            if (DidFailLoadWithErrorEvent != null)
            {
                DidFailLoadWithErrorEvent(this, "The web view is not available in this build: " + url);
            }
        }

        /// <summary>
        /// No page is loaded, so no script runs and no result is reported.
        /// </summary>
        public void EvaluateJavaScriptFromString(string javaScript)
        {
        }

        public void Hide()
        {
            if (DidHideEvent != null)
            {
                DidHideEvent(this);
            }
        }
    }
}

namespace VoxelBusters.Utility
{
    [AttributeUsage(AttributeTargets.Field)]
    public class EnumMaskFieldAttribute : Attribute
    {
        public EnumMaskFieldAttribute(Type enumType)
        {
        }
    }

    public static class DateTimeExtensions
    {
        /// <summary>
        /// Milliseconds since 1970-01-01 UTC (Java time).
        /// </summary>
        public static long ToJavaTimeFromDateTime(this DateTime dateTime)
        {
            return new DateTimeOffset(dateTime.ToUniversalTime()).ToUnixTimeMilliseconds();
        }
    }

    public static class EnumExtensions
    {
        /// <summary>
        /// The enum's value as an int (its flags, for a mask).
        /// </summary>
        public static int GetValue(this Enum value)
        {
            return Convert.ToInt32(value);
        }
    }
}

namespace VoxelBusters.DebugPRO
{
    public static class Console
    {
        public static void Log(string tag, object message, object context = null)
        {
            System.Console.WriteLine("[" + tag + "] " + message);
        }

        public static void LogWarning(string tag, object message, object context = null)
        {
            System.Console.WriteLine("[" + tag + "] Warning: " + message);
        }
    }
}
