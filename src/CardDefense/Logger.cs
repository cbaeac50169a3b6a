/*
 * Writes Unity log messages to a daily log file under the persistent data path, and relays NGUI
 * camera click and press events to registered objects. OnEnable registers OnLog as the global log
 * callback, makes this object UICamera's generic event handler and opens the file; OnDisable
 * undoes all three. OnLog first passes each message to every listener in LogCallbacks.value, then
 * appends a line to the file. OnClick and OnPress reach this object because it is the generic
 * handler, and forward to the static list that AddCameraEventHandler fills.
 */
using System;
using System.IO;
using System.Collections.Generic;

using UnityEngine;
using Renmeto;
using Renmeto.UnityEngine;

namespace CardDefense
{
    public class Logger : MonoSingleton<Logger>
    {
        /// <summary>
        /// Number of rotating files, named 0.log and 1.log; OnEnable checks at most this many slots
        /// before it picks one.
        /// </summary>
        const int maxLogCount = 2;
        public bool debugLoading = false;
        StreamWriter mWriter;

        /// <summary>
        /// Static, so it is shared by every Logger and outlives any one instance being enabled or
        /// disabled; each entry gets OnClick and OnPress through SendMessage.
        /// </summary>
        static List<GameObject> mCameraEventHandlers = new List<GameObject>();
        // Further listeners that OnLog hands each log message on to.
        public static class LogCallbacks
        {
            public static List<Application.LogCallback> value = new List<Application.LogCallback>();
        }

        [System.Serializable]
        public class LogEntry
        {
            public string text;
            public string stack;
            public LogType type;
        }

        void Awake()
        {
            Init();
        }

        void OnEnable()
        {
            Application.RegisterLogCallback(OnLog);

            UICamera.genericEventHandler = gameObject;

            // Open the log file
            var path = Application.persistentDataPath + "/";
            // Whole days since DateTime's epoch, in local time. It is compared with the same day
            // count of each file's last write to find a file already written today.
            var today = (int)(DateTime.Now.Ticks / TimeSpan.TicksPerDay);
            var oldestTimeStamp = int.MaxValue;
            string oldestPath = null;

            // Picks the file. The first missing slot is used at once, and a file written today is
            // appended to; otherwise the slot with the oldest write day is remembered. For
            // example, if 0.log was written yesterday and 1.log two days ago, neither matches
            // today, so 1.log is chosen.
            for (int i = 0; i < maxLogCount; ++i)
            {
                var tryPath = string.Format("{0}{1}.log", path, i);
                var info = new FileInfo(tryPath);

                if (!info.Exists)
                {
                    oldestPath = tryPath;
                    break;
                }

                var filetime = (int)(info.LastWriteTime.Ticks / TimeSpan.TicksPerDay);

                if (filetime == today)
                {
                    mWriter = File.AppendText(tryPath);
                    // Blank lines separate this session from earlier ones in the same day's file.
                    mWriter.Write(Environment.NewLine + Environment.NewLine + Environment.NewLine);
                    break;
                }
                else if (oldestTimeStamp > filetime)
                {
                    oldestTimeStamp = filetime;
                    oldestPath = tryPath;
                }
            }

            // No file from today was found, so the free or oldest slot is created, and any earlier
            // contents are replaced.
            if (mWriter == null) mWriter = File.CreateText(oldestPath);
            // Each write goes straight to disk, so the lines already written remain if the game
            // stops abruptly.
            mWriter.AutoFlush = true;

            mWriter.WriteLine("=== Game Started at {0} ===", DateTime.Now);
            mWriter.WriteLine("BundleVersion: {0}.{1}", CurrentBundleVersion.version, CurrentBundleVersion.versionCode);
            mWriter.WriteLine("CurrentDirectory: {0}", Environment.CurrentDirectory);
            mWriter.WriteLine("MachineName: {0}", Environment.MachineName);
            mWriter.WriteLine("ProcessorCount: {0}", Environment.ProcessorCount);
            mWriter.WriteLine("OSVersion: {0}", Environment.OSVersion);
            mWriter.WriteLine("UserDomainName: {0}", Environment.UserDomainName);
            mWriter.WriteLine("UserName: {0}", Environment.UserName);
            mWriter.WriteLine("Version: {0}", Environment.Version);
            mWriter.WriteLine("absoluteURL: {0}", Application.absoluteURL);
            mWriter.WriteLine("dataPath: {0}", Application.dataPath);
            mWriter.WriteLine("persistentDataPath: {0}", Application.persistentDataPath);
            mWriter.WriteLine("platform: {0}", Application.platform);
            mWriter.WriteLine("temporaryCachePath: {0}", Application.temporaryCachePath);
            mWriter.WriteLine("deviceModel: {0}", SystemInfo.deviceModel);
            mWriter.WriteLine("deviceName: {0}", SystemInfo.deviceName);
            mWriter.WriteLine("deviceType: {0}", SystemInfo.deviceType);
            mWriter.WriteLine("graphicsDeviceName: {0}", SystemInfo.graphicsDeviceName);
            mWriter.WriteLine("graphicsDeviceVendor: {0}", SystemInfo.graphicsDeviceVendor);
            mWriter.WriteLine("graphicsDeviceVersion: {0}", SystemInfo.graphicsDeviceVersion);
            mWriter.WriteLine("graphicsMemorySize: {0}", SystemInfo.graphicsMemorySize);
            mWriter.WriteLine("operatingSystem: {0}", SystemInfo.operatingSystem);
            mWriter.WriteLine("systemMemorySize: {0}", SystemInfo.systemMemorySize);
        }

        void OnDisable()
        {
            Application.RegisterLogCallback(null);

            // Clears the handler only if it is still this object, so a handler that another object
            // has set is left alone.
            if (UICamera.genericEventHandler == gameObject)
                UICamera.genericEventHandler = null;

            mWriter.Dispose();
            mWriter = null;
        }

        void OnLog(string strText, string strStackTrace, LogType eType)
        {
            // Listeners run before the file write, in list order.
            List<Application.LogCallback> delegates = LogCallbacks.value;
            for (int ix = 0; ix < delegates.Count; ix++)
            {
                delegates[ix](strText, strStackTrace, eType);
            }

            // Errors and exceptions also get their type and stack trace; other types log only the
            // time and the text. A Time.time of 3.456 is written as [03.46].
            if (eType == LogType.Error || eType == LogType.Exception)
            {
                mWriter.WriteLine("{0}\t{1}\t{2}\t{3}", Time.time.ToString("[00.00]"), eType, strText, strStackTrace);
            }
            else
            {
                mWriter.WriteLine("{0}\t{1}", Time.time.ToString("[00.00]"), strText);
            }
            mWriter.Flush();
        }

        public static void AddCameraEventHandler(GameObject go) { mCameraEventHandlers.Add(go); }
        public static void RemoveCameraEventHandler(GameObject go) { mCameraEventHandlers.Remove(go); }

        void OnClick()
        {
            for (int ix = 0; ix < mCameraEventHandlers.Count; ix++)
            {
                GameObject strEventHandler = mCameraEventHandlers[ix];
                strEventHandler.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
            }
        }

        void OnPress(bool isDown)
        {
            for (int ix = 0; ix < mCameraEventHandlers.Count; ix++)
            {
                GameObject strEventHandler = mCameraEventHandlers[ix];
                strEventHandler.SendMessage("OnPress", isDown, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
