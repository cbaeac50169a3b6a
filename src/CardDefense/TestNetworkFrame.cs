/*
 * Alternative frame implementations that post outBytes as a base64 "bin" form field and hand the
 * reply to the static `received` event as a BinaryReader. The constructor picks one of four
 * Send/Receive pairs from `type`, and any unlisted value falls back to pair 0. Pair 0 uses Unity
 * WWW and polls until it finishes. Pair 1 uploads synchronously inside Send. Pair 2 uploads
 * asynchronously and waits in Receive until the completion handler sets RunningDelegate. Pair 3
 * writes the body with HttpWebRequest and fetches the response during Receive.
 */
namespace CardDefense {

using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using System;

public class TestNetworkFrame : Network.Frame {
	public delegate void Received(BinaryReader reader);
	/// <summary>
	/// Static, so every test frame delivers its reply to the same subscribers.
	/// </summary>
	public static event Received received;

	internal delegate void SendDelegate();
	internal delegate void ReceiveDelegate();

	internal SendDelegate send;
	internal ReceiveDelegate receive;

	WWW www;
	HttpWebRequest request;
	WebClient client = new WebClient();

	protected TestNetworkFrame() {
		PickByType();
	}

	void PickByType() {
		// `default` is placed together with case 0, so any value other than 1 to 3 uses the WWW
		// pair.
		switch (type) {
		default:
		case 0: send = Send0; receive = Receive0; break;
		case 1: send = Send1; receive = Receive1; break;
		case 2: send = Send2; receive = Receive2; break;
		case 3: send = Send3; receive = Receive3; break;
		}
	}

	public TestNetworkFrame(byte[] bytes) : base(bytes) { PickByType(); }
	public TestNetworkFrame(Action<NetworkFrame> requestCallback, Action<NetworkFrame> responseCallback)
		: base(requestCallback, responseCallback) { PickByType(); }

	public override void Send() {
		this.send();
	}

	public override void Receive() {
		this.receive();
	}

	void Send0() {
		WWWForm form = new WWWForm();
		form.AddField("bin", System.Convert.ToBase64String(outBytes));
		www = new WWW(Network.url, form.data, Network.wwwHeaders);
	}

	void Receive0() {
		// Called repeatedly and returns until the download is complete; only then is the frame
		// marked done.
		if(www.progress < 1) return;
		if(!www.isDone) return;
		isDone = true;

		string cookie;
		// Stores the first cookie segment in the shared WWW headers so later Send0 requests carry
		// the session.
		if (www.responseHeaders.TryGetValue("SET-COOKIE", out cookie)) {
			string[] cookies = Regex.Split(cookie, ";");
			Network.wwwHeaders["Cookie"] = cookies[0];
		}

		// On error the frame is already done, so the response is logged and no event is raised.
		if(www.error != null) {
			Debug.LogError("www.error: " + www.error);
			return;
		} else {
			if(received != null) {
				BinaryReader reader = new BinaryReader(new MemoryStream(www.bytes));
				received(reader);
			}
		}

		www = null;
	}

	void Send1() {
		NameValueCollection inp = new NameValueCollection();
		inp["bin"] = System.Convert.ToBase64String(outBytes);
		// Blocks until the whole reply has arrived, so by the time Receive1 runs, inStream already
		// holds the body.
		byte[] resp = client.UploadValues(Network.url, inp);
		inStream = new MemoryStream(resp);
	}

	void Receive1() {
		isDone = true;

		if(received != null) {
			BinaryReader reader = new BinaryReader(inStream);
			received(reader);

			inStream.Close();
		}

		inStream = null;
	}

	void Send2() {
		// Handlers are attached to this frame's own WebClient, so only its completion events reach
		// them.
		client.UploadValuesCompleted += OnUploadValuesCompleted;
		client.DownloadStringCompleted += OnDownloadStringCompleted;
		client.UploadProgressChanged += OnUploadProgressChanged;
		client.DownloadProgressChanged += OnDownloadProgressChanged;
		NameValueCollection inp = new NameValueCollection();
		inp["bin"] = System.Convert.ToBase64String(outBytes);
		client.UploadValuesAsync(new System.Uri(Network.url), inp);
	}

	/// <summary>
	/// Runs when the async upload finishes. It stores either the error or the reply bytes, then
	/// sets RunningDelegate, which is the signal Receive2 waits for.
	/// </summary>
	void OnUploadValuesCompleted(object sender, UploadValuesCompletedEventArgs e) {
		DebugLog("OnUploadValuesCompleted " + id + " " + (e.Error == null ? (object)e.Result : e.Error));
		if(e.Error != null) {
			error = e.Error;
		} else {
			inStream = new MemoryStream(e.Result);
		}

		state = State.RunningDelegate;
	}

	void OnDownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e) {
		DebugLog("OnDownloadStringCompleted " + id + " " + e.Result);
	}

	void OnUploadProgressChanged(object sender, UploadProgressChangedEventArgs e) {
		DebugLog("OnUploadProgressChanged " + id + " " +  e.BytesReceived + " " + e.BytesSent);
	}

	void OnDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e) {
		DebugLog("OnDownloadProgressChanged " + id + " " + e.BytesReceived + "/" + e.TotalBytesToReceive);
	}

	void Receive2() {
		// Polls until OnUploadValuesCompleted has run.
		if(state != State.RunningDelegate) return;

		isDone = true;

		// On an upload error inStream is null, so the event is skipped.
		if(received != null && inStream != null) {
			BinaryReader reader = new BinaryReader(inStream);
			received(reader);

			inStream.Close();
		}

		inStream = null;

	}

	void Send3() {
		request = (HttpWebRequest)WebRequest.Create(Network.url);
		request.ContentType = "application/x-www-form-urlencoded";
		request.KeepAlive = Network.Frame.keepAlive;
		request.Method = "POST";
		request.ServicePoint.Expect100Continue = false;

		Stream stream = request.GetRequestStream();
		// The base64 is escaped because its '+', '/' and '=' characters would otherwise be misread
		// in a form-encoded body, where '+' decodes as a space.
		string inputData = "bin=" + System.Uri.EscapeDataString(Convert.ToBase64String(outBytes));
		byte[] byteData = Encoding.ASCII.GetBytes(inputData);
		stream.Write(byteData, 0, byteData.Length);
		stream.Close();
	}

	void Receive3() {
		// Returns only when state is not RunningDelegate and the request has no response yet.
		// Otherwise GetResponse below blocks until the reply arrives.
		if(state != State.RunningDelegate && !request.HaveResponse) return;

		isDone = true;

		HttpWebResponse response = (HttpWebResponse)request.GetResponse();
		inStream = response.GetResponseStream();

		if(received != null) {
			BinaryReader reader = new BinaryReader(inStream);
			received(reader);
			inStream.Close();
		}

		inStream = null;
	}
}

}
