// Stand-in for the Facebook SDK for Unity (Facebook.Unity, Facebook.MiniJSON): sign-in is not rebuilt.
// FB is never logged in; every call answers through its callback with an error result.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace Facebook.Unity
{
    public enum HttpMethod
    {
        GET
    }

    public delegate void FacebookDelegate<T>(T result);

    public interface ILoginResult
    {
        string Error { get; }
        string RawResult { get; }
    }

    public interface IGraphResult
    {
        string Error { get; }
        string RawResult { get; }
    }

    public interface IAppRequestResult
    {
        string Error { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface IShareResult
    {
        string Error { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    /// <summary>
    /// The one answer the stand-in gives: an error, no data, not cancelled.
    /// </summary>
    internal class UnavailableResult : ILoginResult, IGraphResult, IAppRequestResult, IShareResult
    {
        public string Error { get { return "Facebook is not available in this build"; } }
        public string RawResult { get { return string.Empty; } }
        public bool Cancelled { get { return false; } }
    }

    public class AccessToken
    {
        /// <summary>
        /// Always null: nobody is logged in.
        /// </summary>
        public static AccessToken CurrentAccessToken { get { return null; } }

        public string TokenString { get; private set; }
        public string UserId { get; private set; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn { get { return false; } }

        /// <summary>
        /// Always empty here, whereas the SDK returns the app ID set in its Facebook settings.
        /// </summary>
        public static string AppId { get { return string.Empty; } }

        /// <summary>
        /// Marks the SDK initialized and calls onInitComplete at once; onHideUnity is never called.
        /// </summary>
        public static void Init(Action onInitComplete, Action<bool> onHideUnity)
        {
            IsInitialized = true;
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            Answer(callback);
        }

        /// <summary>
        /// Does nothing here; the SDK's LogOut clears the current access token, which in this stub
        /// is always null anyway.
        /// </summary>
        public static void LogOut()
        {
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, IDictionary<string, string> formData = null)
        {
            Answer(callback);
        }

        public static void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters, IEnumerable<string> excludeIds,
            int? maxRecipients, string data, string title, FacebookDelegate<IAppRequestResult> callback)
        {
            Answer(callback);
        }

        public static void FeedShare(string toId, Uri link, string linkName, string linkCaption, string linkDescription,
            Uri picture, string mediaSource, FacebookDelegate<IShareResult> callback)
        {
            Answer(callback);
        }

        private static void Answer<T>(FacebookDelegate<T> callback) where T : class
        {
            if (callback != null)
            {
                // The callback runs before the calling method returns, whereas the SDK answers
                // later, once the dialog or request finishes, so code that counts on a later
                // callback sees it at once here.
                callback(new UnavailableResult() as T);
            }
        }
    }
}

namespace Facebook.MiniJSON
{
    public static class Json
    {
        /// <summary>
        /// Objects become Dictionary&lt;string, object&gt;, arrays List&lt;object&gt;, integers long,
        /// other numbers double. Null text gives null.
        /// </summary>
        public static object Deserialize(string json)
        {
            if (json == null)
            {
                return null;
            }
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                return ToObject(doc.RootElement);
            }
        }

        private static object ToObject(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    var dict = new Dictionary<string, object>();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        dict[property.Name] = ToObject(property.Value);
                    }
                    return dict;
                case JsonValueKind.Array:
                    var list = new List<object>();
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        list.Add(ToObject(item));
                    }
                    return list;
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    long l;
                    if (element.TryGetInt64(out l))
                    {
                        return l;
                    }
                    return element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }
    }
}
