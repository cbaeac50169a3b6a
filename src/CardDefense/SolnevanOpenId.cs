/*
 * Signs a player in through a web login page shown in a WebView and takes the player's id from the
 * page the login redirects to. Work only loads loginUrl; the result arrives through static WebView
 * events that OnEnable subscribes and OnDisable removes. After each finished load the page address
 * is read with JavaScript, and on the app, return or test host the body is read as an integer
 * code; for zero or above the id query value becomes UserId and RealIsDone is set. Failures set
 * Error, and closing the view before success records an error too.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VoxelBusters.DebugPRO;
using VoxelBusters.NativePlugins;

namespace CardDefense
{
    [RequireComponent(typeof(WebView))]
    public class SolnevanOpenId : AOpenId
    {
        /// <summary>
        /// Adds Unity console output to Log; messages always go to the DebugPRO console as
        /// warnings.
        /// </summary>
        public bool debug;
        /// <summary>
        /// In test mode a result page on the app or return host is reloaded on testHost before it
        /// is read.
        /// </summary>
        public bool test;
        public string loginUrl = "http://login.example/mobilelogin/mobilelogin.aspx?gameID=85&ServerID=1&LID=1";
        public string returnHost = "returnhost.example";
        public string testHost = "192.168.1.7";

        /// <summary>
        /// Set only when a result page yields an id query value; UserId returns null until then.
        /// </summary>
        string solnevanUserId;
        WebView webView;
        string webViewUrl;

        public override string UserId { get { return solnevanUserId; } }
        public override string AppId { get { return "85"; } }
        public override OpenIdType Type { get { return OpenIdType.Solnevan; } }

        bool IsEventAttached;
        /// <summary>
        /// WebView events are static, so every WebView raises them and each handler must filter by
        /// view; IsEventAttached keeps repeated enables from adding the handlers twice.
        /// </summary>
        void OnEnable()
        {
            webView = GetComponent<WebView>();

            if (!IsEventAttached)
            {
                WebView.DidHideEvent += WebViewHideEvent; // 这里是关闭事件
                WebView.DidFinishLoadEvent += WebViewFinishLoadEvent;
                WebView.DidFailLoadWithErrorEvent += WebViewFailLoadWithErrorEvent;
                IsEventAttached = true;
            }
        }

        void OnDisable()
        {
            if (IsEventAttached)
            {
                WebView.DidHideEvent -= WebViewHideEvent;
                WebView.DidFinishLoadEvent -= WebViewFinishLoadEvent;
                WebView.DidFailLoadWithErrorEvent -= WebViewFailLoadWithErrorEvent;
                IsEventAttached = false;
            }
        }

        void Log(string msg)
        {
            VoxelBusters.DebugPRO.Console.LogWarning("Solnevan", msg);
            if (debug)
                Debug.Log(msg);
        }

        void LogFormat(string format, params object[] args)
        {
            var msg = string.Format(format, args);
            Log(msg);
        }

        /// <summary>
        /// Matches either the bare host or the authority with its port, so a setting of host:8080
        /// also matches; a null uri or empty host never matches.
        /// </summary>
        private static bool IsHost(Uri uri, string host)
        {
            if (uri == null || string.IsNullOrEmpty(host))
                return false;
            return string.Equals(uri.Host, host, StringComparison.OrdinalIgnoreCase)
                || string.Equals(uri.Authority, host, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Each call adds a one-shot handler that removes itself once the result for this
        /// component's view arrives, then passes the cleaned result to action.
        /// </summary>
        void EvaluateJavaScriptFromString(string javaScript, Action<string> action = null)
        {
            WebView.WebViewFinishedEvaluatingJS del = null;
            del = (WebView webview, string result) =>
            {
                Log("EvaluateJavaScriptFromString webview '" + webview.UniqueID + "' result '" + result + "' " + javaScript);
                // Results from other views return before unsubscribing, so the handler keeps
                // waiting for this view's own result.
                if (webView == null || webView.UniqueID != webview.UniqueID) return;
                WebView.DidFinishEvaluatingJavaScriptEvent -= del;
                // Surrounding quotes are trimmed and literal backslash-n pairs become newlines, so
                // a returned "0" reaches action as 0.
                if (action != null)
                    action(result.Trim('\"').Replace("\\n", Environment.NewLine));
            };
            WebView.DidFinishEvaluatingJavaScriptEvent += del;
            if (webView == null)
            {
                Log("EvaluateJavaScriptFromString webview == null");
                return;
            }
            Log("EvaluateJavaScriptFromString " + javaScript);
            webView.EvaluateJavaScriptFromString(javaScript);
        }

        void WebViewHideEvent(WebView webview)
        {
            if (!IsPlaying) return;
            Log("WebViewHideEvent");
            // Success sets RealIsDone before hiding the view, so this records an error only when
            // the page is closed before an id was read and no other error is set.
            if (!RealIsDone && !IsError)
            {
                Error = "Close without success";
            }
        }

        /// <summary>
        /// Runs for every page load, the login form included; only pages on a known host go on to
        /// be read.
        /// </summary>
        void WebViewFinishLoadEvent(WebView webview)
        {
            if (!IsPlaying) return;
            EvaluateJavaScriptFromString("(function () {return window.location.href;}) ()", (href) =>
            {
					// Checked again inside the callback because the JavaScript result arrives
					// later; loads from other views stop here.
					if(webView == null || webView.UniqueID != webview.UniqueID){
						return;
					}
				string appHost = null;
				// With no app source appHost stays null and IsHost rejects it, leaving returnHost
				// and testHost to match.
				ServerSourceManager.ServerSource source = ServerSourceManager.Instance.Find("app");
				if(source != null){
					appHost = source.Host;
				}
                Log("href webview '" + webview.UniqueID + "' result '" + href + "' returnHost '" + returnHost + "' appHost '" + appHost + "'");
                webViewUrl = href;
				Uri hrefUri;
				// A relative or malformed address is ignored and the next load is awaited.
				if(!Uri.TryCreate(webViewUrl, UriKind.Absolute, out hrefUri)){
					return;
				}
					if(!IsHost(hrefUri, appHost) && !IsHost(hrefUri, returnHost) && !IsHost(hrefUri, testHost)){
					return;
				}
				
				// The builder swaps only the host and keeps scheme, port, path and query; the
				// reload then finishes on testHost and passes this check.
				if(test && !IsHost(hrefUri, testHost)){
					UriBuilder builder = new UriBuilder(webViewUrl);
					builder.Host = testHost;
					Debug.Log(string.Format("LoadRequest {0}", builder));
					webView.LoadRequest(builder.ToString());
					return;
				}
				
                // The result page's body is expected to hold only a status number, such as 0.
                EvaluateJavaScriptFromString("(function () {return document.body.textContent;}) ()", (textContent) =>
               {
                   Debug.Log("textContent '" + textContent + "'");
                   int code;
                   if (Int32.TryParse(textContent, out code))
                   {
                       // A body of -1 ends as Error "code=-1"; a non-numeric body ends as Error
                       // with that text.
                       if (code >= 0)
                       {
                               var queryUri = new Uri(webViewUrl);
                               // A pair without '=' gets an empty value; a repeated key keeps its last value.
                               var queryStringDictionary = new Dictionary<string, string>();
                               // For the query ?id=42&ok=1 this gives id 42 and ok 1, and id
                               // becomes the user id.
                               foreach (var c in queryUri.Query.TrimStart('?').Split('&'))
                               {
                                   var kv = c.Split('=');
                                   queryStringDictionary[kv[0]] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1]) : "";
                               }
                               string id;
                               if (queryStringDictionary.TryGetValue("id", out id))
                               {
                                   solnevanUserId = id;
                                   RealIsDone = true;
                               }
                               else
                                   Error = "webViewUrl=" + webViewUrl;
                       }
                       else
                           Error = "code=" + code;
                   }
                   else
                       Error = "textContent=" + textContent;

                   // A view missing by now is appended to any error so far, separated by a comma.
                   if (webView == null)
                   {
                       if (!string.IsNullOrEmpty(Error))
                           Error += ", ";
                       Error += "WebViewFinishLoadEvent webview == null";
                   }

                   // On any error the view stays shown; only success hides it.
                   if (!string.IsNullOrEmpty(Error))
                   {
                       Debug.LogError("Error " + Error);
                       return;
                   }

                   Debug.Log(string.Format("webView.Hide id '{0}'", solnevanUserId));
                   webView.Hide();
               });
            });
        }

        void WebViewFailLoadWithErrorEvent(WebView webview, string error)
        {
            if (!IsPlaying) return;
            Log("WebView.DidFailLoadWithErrorEvent " + error);
            // The plugin's message replaces any earlier Error.
            Error = error;
        }


        /// <summary>
        /// Only starts the login load and ends at once; the outcome comes later through the event
        /// handlers, which set RealIsDone or Error.
        /// </summary>
        protected override IEnumerator Work()
        {
            Debug.Log(string.Format("LoadRequest {0}", loginUrl));
            webView.LoadRequest(loginUrl);
            yield break;
        }
    }
}
