// Stand-in for the Unity engine (UnityEngine): WWW (real HTTP GET/POST on a background task), WWWForm and AssetBundle.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler { UseCookies = false, AllowAutoRedirect = true });
		static int s_Pending;

		volatile bool m_Done;
		string m_Error;
		byte[] m_Bytes = new byte[0];
		Dictionary<string, string> m_Headers = new Dictionary<string, string>();
		Texture2D m_Texture;

		public WWW(string url) : this(url, null, null)
		{
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			Interlocked.Increment(ref s_Pending);
			Task.Run(() => Send(url, postData, headers));
		}

		/// <summary>
		/// Ignores version and caches nothing, so every call downloads again, unlike Unity.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			return new WWW(url);
		}

		internal static void WaitWhilePending(float seconds)
		{
			if (Volatile.Read(ref s_Pending) > 0)
				Thread.Sleep((int)(seconds * 1000f));
		}

		async Task Send(string url, byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				using (HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url))
				{
					if (postData != null)
					{
						request.Content = new ByteArrayContent(postData);
						request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
					}
					if (headers != null)
					{
						foreach (KeyValuePair<string, string> h in headers)
						{
							if (request.Content != null && h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
							{
								request.Content.Headers.Remove(h.Key);
								request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
							}
							else
								request.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
					}
					using (HttpResponseMessage response = await s_Client.SendAsync(request).ConfigureAwait(false))
					{
						byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
						Dictionary<string, string> result = new Dictionary<string, string>();
						result["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
						foreach (var h in response.Headers)
							result[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
						foreach (var h in response.Content.Headers)
							result[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
						m_Bytes = body;
						m_Headers = result;
						if (!response.IsSuccessStatusCode)
							m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			}
			catch (Exception e)
			{
				m_Error = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
			finally
			{
				Interlocked.Decrement(ref s_Pending);
				m_Done = true;
			}
		}

		public bool isDone
		{
			get { return m_Done; }
		}

		/// <summary>
		/// Only 0 or 1 here, never the partial progress Unity reports.
		/// </summary>
		public float progress
		{
			get { return m_Done ? 1f : 0f; }
		}

		public string error
		{
			get { return m_Done ? m_Error : null; }
		}

		public byte[] bytes
		{
			get { return m_Done ? m_Bytes : new byte[0]; }
		}

		public string text
		{
			get { return m_Done ? Encoding.UTF8.GetString(m_Bytes) : ""; }
		}

		public Dictionary<string, string> responseHeaders
		{
			get { return m_Done ? m_Headers : new Dictionary<string, string>(); }
		}

		/// <summary>
		/// Gives a blank 2x2 texture that is never decoded from the downloaded bytes, as Unity's
		/// would be.
		/// </summary>
		public Texture2D texture
		{
			get
			{
				if (m_Texture == null)
					m_Texture = new Texture2D(2, 2);
				return m_Texture;
			}
		}

		/// <summary>
		/// Always null here, while Unity builds the downloaded bundle.
		/// </summary>
		public AssetBundle assetBundle
		{
			get { return null; }
		}

		/// <summary>
		/// Does nothing, so the request is not aborted as it is by Unity's Dispose.
		/// </summary>
		public void Dispose()
		{
		}
	}

	public sealed class WWWForm
	{
		readonly StringBuilder m_Data = new StringBuilder();

		public void AddField(string fieldName, string value)
		{
			if (m_Data.Length > 0)
				m_Data.Append('&');
			m_Data.Append(WebUtility.UrlEncode(fieldName)).Append('=').Append(WebUtility.UrlEncode(value ?? ""));
		}

		public byte[] data
		{
			get { return Encoding.UTF8.GetBytes(m_Data.ToString()); }
		}
	}

	public sealed class AssetBundle : Object
	{
		public Object mainAsset
		{
			get { return null; }
		}

		/// <summary>
		/// Does nothing here, unlike Unity, which unloads the bundle.
		/// </summary>
		public void Unload(bool unloadAllLoadedObjects)
		{
		}
	}
}
