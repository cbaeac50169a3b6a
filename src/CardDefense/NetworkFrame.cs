/*
 * Runs one network request as a chain of asynchronous callbacks and collects the response body
 * into a pooled memory stream. Send builds the request, then goes through RequestCallback if there
 * is a body or a request callback, then BeginGetResponse, then RespCallback, and ReadCallback
 * repeats until the stream ends. Each step moves `state` forward, from Started through
 * WaitingForRequest and WaitingForResponse to RunningDelegate. Receive then passes the buffered
 * body to Network.Receive, runs the response callback and sets Done. Any failure goes to
 * HandleException, which aborts the request and releases the pooled buffers and streams.
 */
namespace CardDefense {

using System.Net;
using UnityEngine;
using System.IO;
using System;
using System.Net.Cache;

public class NetworkFrame : Network.Frame {

	/// <summary>
	/// Bytes asked for per BeginRead call, and the size requested for the pooled stream whose
	/// internal array serves as the read buffer.
	/// </summary>
	private const int READ_BUFFER = 4096;
	/// <summary>
	/// Size requested from the pool for the stream that collects the whole response body.
	/// </summary>
	private const int STREAM_SIZE = 524288;

	public int cmd;
	public string contentType;
	/// <summary>
	/// Kept after RespCallback so InvokeResponseCallback can tell a response arrived, and so
	/// HandleException can close it.
	/// </summary>
	public WebResponse response;

	public Stream requestStream;
	private RequestState requestState;

	/// <summary>
	/// Per-request data passed as AsyncState through every Begin/End pair, so each callback gets
	/// back the request, response stream and read buffer.
	/// </summary>
	public class RequestState {
		public byte[] bufferRead;
		public MemoryStream streamRead;
		public int bufferOffset;

		public WebRequest request;
		public Stream responseStream;
	}

	public NetworkFrame() {}
	public NetworkFrame(byte[] bytes) : base(bytes) {}
	public NetworkFrame(Action<NetworkFrame> requestCallback, Action<NetworkFrame> responseCallback)
		: base(requestCallback, responseCallback) {}

	public override string ToString() {
		return string.Format("{0} {1} {2}", id, networkMethod, networkUrl);
	}
	
	/// <summary>
	/// Static, so every frame sends the same header collection; RespCallback stores the server's
	/// session cookie here and later requests send it back.
	/// </summary>
	static WebHeaderCollection webHeaders = new WebHeaderCollection();
	
	public override void Send() {
		state = State.Started;
		isDone = false;
		error = null;

		// Fails through HandleException instead of throwing, so the caller sees the error on the
		// frame.
		if (string.IsNullOrEmpty(networkUrl)) {
			Debug.LogError(string.Format("{0} - request url is null", ToString()));
			HandleException(new ArgumentException("request url is null or empty"));
			return;
		}

		WebRequest request = WebRequest.Create(networkUrl);
		if (request is HttpWebRequest) {
			HttpWebRequest httpRequest = (request as HttpWebRequest);
			httpRequest.Headers = webHeaders;
			httpRequest.ContentType = string.IsNullOrEmpty(contentType) ?
				"application/x-www-form-urlencoded" : contentType;
			httpRequest.KeepAlive = false;
			httpRequest.Method = networkMethod;
			// Sends the body at once rather than waiting for a 100-Continue reply from the server.
			httpRequest.ServicePoint.Expect100Continue = false;

			if (noCache) {
				HttpRequestCachePolicy noCachePolicy = new HttpRequestCachePolicy(
					HttpCacheAgeControl.MaxAge, TimeSpan.FromMinutes(5));
				request.CachePolicy = noCachePolicy;
			}
		} else {
			Debug.LogWarning(string.Format("{0} request type {1}", this, request.GetType()));
		}

		DebugLog(string.Format("{0}\n{1}", this, stackTrace));

		try {
			requestState = new RequestState();
			requestState.request = request;

			// The request-stream stage is needed only when there is something to write, either
			// outBytes or whatever requestCallback writes; otherwise the response is requested
			// directly.
			if (requestCallback != null ||
			    outBytes != null && outBytes.Length > 0) {
				state = State.WaitingForRequest;
				request.BeginGetRequestStream(RequestCallback, requestState);
			} else {
				BeginGetResponse();
			}
		} catch (Exception ex) {
			HandleException(ex);
		}
	}

	void RequestCallback(IAsyncResult asyncResult) {
		try {
			RequestState oldRequestState = requestState;
			// Takes the state back from the async result; the log below fires if it no longer
			// matches the field.
			requestState = (RequestState)asyncResult.AsyncState;

			if (oldRequestState != requestState) {
				Debug.LogError(string.Format("old != requestState {0} {1}",
				                             oldRequestState, requestState));
			}

			requestStream = requestState.request.EndGetRequestStream(asyncResult);

			DebugLog(string.Format("{0} RequestCallback\n{1}", this, stackTrace));

			// The callback may write its own data to requestStream before outBytes is appended.
			if (requestCallback != null) {
				requestCallback(this);
			}

			if (outBytes!=null && outBytes.Length>0) {
				requestStream.Write(outBytes, 0, outBytes.Length);
				requestStream.Close();
			}

			BeginGetResponse();
		} catch (Exception ex) {
			HandleException(ex);
		}
	}

	/// <summary>
	/// Shared last step of both paths through Send.
	/// </summary>
	void BeginGetResponse() {
		state = State.WaitingForResponse;
		requestState.request.BeginGetResponse(RespCallback, requestState);
	}

	void RespCallback(IAsyncResult asyncResult) {
		try {
			DebugLog(string.Format("{0} RespCallback\n{1}", this,
			                       UnityEngine.StackTraceUtility.ExtractStackTrace()));
			requestState = (RequestState)asyncResult.AsyncState;

			response = requestState.request.EndGetResponse(asyncResult);
			if (response is HttpWebResponse) {
				HttpWebResponse resp = (response as HttpWebResponse);
				statusCode = resp.StatusCode;

				// Keeps only the part before the first ';', so "sid=abc; Path=/" stores "sid=abc"
				// as the Cookie header for later requests.
				string cookie = response.Headers.Get("SET-COOKIE");
				if (cookie != null) {
					string[] cookies = System.Text.RegularExpressions.Regex.Split(cookie, ";");
					webHeaders.Set("Cookie", cookies[0]);
				}

				if (noCache) {
					System.Text.StringBuilder builder = new System.Text.StringBuilder();
					builder.AppendFormat("ResponseUri: {0}\n{1}\n", response.ResponseUri,
					                     UnityEngine.StackTraceUtility.ExtractStackTrace());

					WebHeaderCollection headers = response.Headers;
					for (int i = 0; i < headers.Count; ++i) {
						string headerName = headers.GetKey(i);
						string[] headerValue = headers.GetValues(i);
						// Set-Cookie values are masked as "***" in this diagnostic dump, while
						// every other header is printed joined with commas.
						builder.AppendFormat("Header {0}: {1}\n", headerName,
						                     string.Equals(headerName, "Set-Cookie", StringComparison.OrdinalIgnoreCase) ?
						                     "***" : string.Join(",", headerValue));
					}

					Debug.Log(builder.ToString());
				}
			} else {
				Debug.Log(string.Format("response type {0}\n{1}", response.GetType(),
				                        UnityEngine.StackTraceUtility.ExtractStackTrace()));
			}

			Stream stream = response.GetResponseStream();
			requestState.responseStream = stream;

			DebugLog(string.Format("{0} BeginRead", id));

			requestState.streamRead = Memory.GetStream(READ_BUFFER);
			requestState.bufferRead = requestState.streamRead.GetBuffer();
			// Chunks are copied from the small read buffer into this larger pooled stream until
			// the response ends.
			inStream = Memory.GetStream(STREAM_SIZE);

			stream.BeginRead(requestState.bufferRead, 0, READ_BUFFER, ReadCallback, requestState);
		} catch (Exception ex) {
			HandleException(ex);
		}
	}

	void ReadCallback(IAsyncResult asyncResult) {
		try {
			requestState = (RequestState)asyncResult.AsyncState;
			Stream stream = requestState.responseStream;

			int bytesRead = stream.EndRead(asyncResult);
			// Running total of body bytes received, used only in the log line.
			requestState.bufferOffset += bytesRead;

			// The lock covers the buffer copy and the end-of-stream transition, keeping them whole
			// against other code that locks this frame.
			lock(this) {
			DebugLog(string.Format("{0} EndRead {1} {2}", id, bytesRead, requestState.bufferOffset));

			// A positive count means more data may follow, so the next read is queued and this
			// call returns without closing the stream. A count of zero means end of body: inStream
			// is rewound for reading, the read buffer is returned to the pool, and the frame is
			// marked ready for Receive.
			if (bytesRead > 0) {
				inStream.Write(requestState.bufferRead, 0, bytesRead);

				//Continue downloading
				stream.BeginRead(requestState.bufferRead, 0, READ_BUFFER, ReadCallback, requestState);
				return;
			} else {
				// bytesRead = 0

				inStream.Position = 0;

				Memory.ReturnStream(requestState.streamRead);
				requestState.streamRead = null;
				requestState.bufferRead = null;

				state = State.RunningDelegate;
			}
			}

			stream.Close();
		} catch (Exception ex) {
			HandleException(ex);
		}
	}

	/// <summary>
	/// Runs after the download is complete. Network.Receive reads the body first, then the response
	/// callback runs, then the stream goes back to the pool. State becomes Done even when an
	/// exception was handled.
	/// </summary>
	public override void Receive() {
		try {
			if (inStream != null) {
				Network.Receive(cmd, inStream);
				InvokeResponseCallback();

				Memory.ReturnStream(inStream as MemoryStream);
				inStream = null;
			}
		} catch (Exception ex) {
			HandleException(ex);
		}

		state = State.Done;
		isDone = true;
	}

	public void InvokeResponseCallback() {
		// Skipped when no response was received, for example after an early failure.
		if (responseCallback != null && response != null) {
			responseCallback(this);
		}
	}

	/// <summary>
	/// Base handling runs first, then every resource this frame may hold is released and cleared,
	/// so calling it at any stage of the chain is fine.
	/// </summary>
	protected override void HandleException(Exception ex) {
		base.HandleException(ex);

		if (requestState != null) {
			if (requestState.request != null) {
				requestState.request.Abort();
				requestState.request = null;
			}
			if (requestState.streamRead != null) {
				Memory.ReturnStream(requestState.streamRead);
				requestState.streamRead = null;
				requestState.bufferRead = null;
			}
			requestState = null;
		}
		if (requestStream != null) {
			requestStream.Close();
			requestStream = null;
		}
		if (response != null) {
			response.Close();
			response = null;
		}
	}
}

}
