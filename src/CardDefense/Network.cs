/*
 * Queues HTTP requests as frames and moves them forward one step per Unity frame. Each Send
 * overload copies the shared static URI builder and HTTP method into a new NetworkFrame and
 * appends it to the frames list. Update then sends the frame at outFrame and passes its response
 * to the frame at inFrame once that frame reaches RunningDelegate, so requests go out and
 * responses are handled in queue order. lastCompleted and lastError mark how far completion and
 * error logging have got, and IsDone, IsError, Retry and the debug overlay only look at frames
 * past lastCompleted. The protobuf Send wraps a request proto and response callback into frame
 * delegates, and a command table routes streams to registered handlers.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Net;
using AlbeRex;
using ProtoBuf.Meta;


namespace CardDefense {
	public class Network : MonoSingleton<Network>, IWaitProcessor {
		// HTTP statuses that services compare a frame's statusCode with (AService.Update).
		public static class ServerStatusCode {
			public const HttpStatusCode Success = HttpStatusCode.OK;
			public const HttpStatusCode CurentVersionNeedUpdate = HttpStatusCode.UpgradeRequired;
		}
		/// <summary>
		/// Base for a queued request: holds the target URI, the outgoing bytes or request/response
		/// delegates, the response stream, the HTTP status and any error, plus a state that
		/// Network.Update polls to decide when to call Receive.
		/// </summary>
		public abstract class Frame {
			const string NetworkFrameTag = "NetworkFrame";

			public enum State {
				Null,
				Started,
				WaitingForRequest,
				WaitingForResponse,
				RunningDelegate,
				Done,
			}
			[System.NonSerialized] public static int type = 4;
			[System.NonSerialized] public static bool keepAlive = true;

			/// <summary>
			/// Keeps the HTTP status from a WebException that carries an HttpWebResponse, so
			/// IsError can see non-OK statuses too, and logs the frame, the message and the stored
			/// stackTrace. Setting error makes isError true, which Update then logs and Retry
			/// treats as resendable.
			/// </summary>
			protected virtual void HandleException(System.Exception ex) {
				string exMsg;
				if(ex is WebException) {
					WebException webException = (WebException)ex;
					if(webException.Response is HttpWebResponse) {
						HttpWebResponse response = (HttpWebResponse)webException.Response;
						statusCode = response.StatusCode;
					}

					exMsg = string.Format("{0}\n{1}", webException.Message, UnityEngine.StackTraceUtility.ExtractStackTrace());
				}
				else exMsg = ex.ToString();
				Debug.LogError(string.Format("{0}\n{1}\n{2}", this, exMsg, stackTrace));
				error = ex;
			}

			public int id;

			public System.UriBuilder uriBuilder;
			public abstract void Send();

			public abstract void Receive();

			/// <summary>
			/// Copied from the static Network.method when the frame is built; the Send helpers
			/// assign it again right after construction.
			/// </summary>
			public string networkMethod = Network.method;

			/// <summary>
			/// Reads the singleton's flag, so DebugLog always writes to the DebugPRO console under
			/// NetworkFrameTag but only echoes to the Unity log while Network.debug is on.
			/// </summary>
			static bool debug { get { return Instance.debug; } }

			protected void DebugLog(string msg) {
				VoxelBusters.DebugPRO.Console.Log(NetworkFrameTag, msg);
				if(debug) {
					Debug.Log(msg);
				}
			}

			public bool noCache;

			public void PrintInfo() {
				Debug.Log(string.Format("{0} - state:{1} done:{2}, error:{3}, status:{4}({5}), url '{6}'", this, state, isDone, isError, statusCode, (int)statusCode, networkUrl));
			}

			public string networkUrl { get { return uriBuilder.ToString(); } }

			State mState;

			public System.Net.HttpStatusCode statusCode { get; protected set; }

			/// <summary>
			/// The setter only acts on a real change, so finishedTime records the first moment the
			/// frame became Done; the overlay compares it with GREEN_TEXT_TIME to decide how long
			/// to show the frame in green.
			/// </summary>
			public State state { get { return mState; }
				protected set { if(mState != value) {
						mState = value;
						if(mState == State.Done) finishedTime = Time.realtimeSinceStartup;
					}
				}
			}
			public float finishedTime;
			public bool isDone { get; protected set; }
			/// <summary>
			/// Marks the frame done without touching state or error, which is enough for IsDone to
			/// stop waiting on it.
			/// </summary>
			public void Skip() { isDone = true; }

			public System.IO.Stream inStream { get; protected set; }
			protected byte[] outBytes;

			public System.Exception error;
			public bool isError { get { return error != null; } }

			public System.Action<NetworkFrame> requestCallback, responseCallback;

			protected string stackTrace;
			public Frame(System.Action<NetworkFrame> requestCallback, System.Action<NetworkFrame> responseCallback) : this() {
				this.requestCallback = requestCallback;
				this.responseCallback = responseCallback;
			}

			/// <summary>
			/// Used by the byte-based sends: outBytes is the body as it was when the frame was
			/// queued, because the shared out stream is cleared straight after.
			/// </summary>
			public Frame(byte[] bytes) : this() {
				outBytes = bytes;
			}

			protected Frame() {
			}
		}

		/// <summary>
		/// Seconds after a file load or frame finishes during which the overlay still lists its
		/// name in green.
		/// </summary>
		const float GREEN_TEXT_TIME = 3f;
		public bool debug = false;

		void Awake() {
			Init();
		}

		static System.UriBuilder _CurrentUriBuilder;
		/// <summary>
		/// Lazily created with only the http scheme set; host, port and path are filled in later
		/// through the static setters, and every one of those rebuilds url.
		/// </summary>
		public static System.UriBuilder CurrentUriBuilder {
			get {
				if(_CurrentUriBuilder == null) {
					_CurrentUriBuilder = new System.UriBuilder();
					_CurrentUriBuilder.Scheme = "http";
				}
				return _CurrentUriBuilder;
			}
			set {
				_CurrentUriBuilder = value;
			}
		}
		public static string url;

		public static NetworkFrame lastRequestFrame { get; private set; }

		public static string scheme { get { return CurrentUriBuilder.Scheme; }
			set {
				CurrentUriBuilder.Scheme = value; UpdateUrl();
			}
		}

		public static string host { get { return CurrentUriBuilder.Host; }
			set {
				CurrentUriBuilder.Host = value; UpdateUrl();
			}
		}
		public static int port { get { return CurrentUriBuilder.Port; }
			set {
				CurrentUriBuilder.Port = value; UpdateUrl();
			}
		}
		public static string path { get { return CurrentUriBuilder.Path; }
			set {
				CurrentUriBuilder.Path = value; UpdateUrl();
			}
		}
		/// <summary>
		/// Like the other setters, this writes into the shared builder, so the value applies to
		/// every frame sent afterwards. Frames already queued keep their own copy of the URI.
		/// </summary>
		public static string Query { get { return CurrentUriBuilder.Query; }
			set {
				CurrentUriBuilder.Query = value;
				UpdateUrl();
			}
		}

		static void UpdateUrl() {
			url = CurrentUriBuilder.ToString();
		}
		/// <summary>
		/// Points the shared builder at the "app" server source. Scheme, port and host are set one
		/// at a time, and url is rebuilt after each one. If the source is missing, the builder
		/// keeps its previous values and an error is logged.
		/// </summary>
		void Start() {
			ServerSourceManager.ServerSource serverSource = ServerSourceManager.Instance.Find("app");
			if(serverSource != null) {
				scheme = serverSource.Scheme;
				port = serverSource.Port;
				host = serverSource.Host;
			}
			else {
				Debug.LogError(string.Format("{0} - missing '{1}' connect source.", this, "app"));
			}
		}

		private bool DoCheckUserAlive;
		public static bool UseCheckUserAlive;
		/// <summary>
		/// DoCheckUserAlive stays true for the whole coroutine, so OnApplicationFocus cannot start
		/// a second check. A negative answer opens a modal dialog whose click quits the
		/// application. The wait ends when the frame is done or has an error; a null frame ends it
		/// at once.
		/// </summary>
		System.Collections.IEnumerator CheckUserAlive() {
			DoCheckUserAlive = true;
			NetworkFrame frame = Renmeto.UnityEngine.AMonoSingleton<ServiceFactory>.Instance.GetService<AuthService>().CheckAlive((alive) => {
				if(!alive) {
					expireDialogueWindow = UIDialogueWindow.Create(DialogueWindowTable.FrameType.Message, 1);
					expireDialogueWindow.TitleText = "error";
					expireDialogueWindow.MessageText = "session expire";
					expireDialogueWindow.UseMaskScene = true;
					expireDialogueWindow.AddEventClick(UIDialogueWindow.EventUsage.Self, () => { Application.Quit(); });
				}
			});
			if(frame != null)
				while(!frame.isDone && !frame.isError) {
					yield return new WaitForEndOfFrame();
				}

			DoCheckUserAlive = false;
		}
		UIDialogueWindow expireDialogueWindow;
		/// <summary>
		/// Starts a session check only when the feature is on, no check is running, no expiry
		/// dialog is open and the application has just gained focus. The coroutine is started by
		/// name, so renaming CheckUserAlive means changing this string too.
		/// </summary>
		void OnApplicationFocus(bool focusStatus) {
			if(UseCheckUserAlive && !DoCheckUserAlive) {
				if(expireDialogueWindow == null) {
					if(focusStatus) {
						StartCoroutine("CheckUserAlive");
					}
				}
			}
		}

		private Texture displayButtonTex;
		private GUIStyle greenStyle, redStyle;

		readonly string btnTexName = "AppIcon/app_lorletia_logo_144";
		
		/// <summary>
		/// Draws a progress overlay for FileLoader requests and the first queued frames. If
		/// anything is unfinished or has failed, a logo button is shown. A click clears the listed
		/// errors only when every file request has reached a finished state or every sent frame has
		/// been received. This second case is checked by comparing outFrame with inFrame. The lists
		/// show failures in red, recently finished items in green and pending items plain.
		/// </summary>
		void OnGUI0() {
			// Without a FileLoader there is nothing to report; the error is logged only once,
			// guarded by promptMissingFileLoader.
			if(MonoSingleton<FileLoader>.IsNull()) {
				if(!this.promptMissingFileLoader) {
					Debug.LogError(string.Format("{0}::OnGUI - missing [FileLoader]", this));
					this.promptMissingFileLoader = true;
				}
				return;
			}
			if(displayButtonTex == null) {
				displayButtonTex = Resources.Load<Texture>(this.btnTexName);
			}
			if(greenStyle == null) {
				greenStyle = new GUIStyle(GUI.skin.label);
				greenStyle.normal.textColor = new Color(0, .5f, 0);
			}
			if(redStyle == null) {
				redStyle = new GUIStyle(GUI.skin.label);
				redStyle.normal.textColor = Color.red;
			}
			bool finishedFileLoad = true;
			bool finishedNetworkFrame = true;
			var requests = MonoSingleton<FileLoader>.Instance.requests;
			for(int i = 0; i < requests.Count; i++) {
				FileLoader.LoadRequest loadRequest = requests[i];
				if(loadRequest.loadState != LoadState.Finished || loadRequest.error != null) {
					finishedFileLoad = false;
					break;
				}
			}
			if(!MonoSingleton<Network>.IsNull())
			for(int i = 0; i < MonoSingleton<Network>.Instance.outFrame; i++) {
				if(i >= MonoSingleton<Network>.Instance.frameCount)
					continue;
				NetworkFrame frame = MonoSingleton<Network>.Instance[i];
				if(frame.state != Network.Frame.State.Done || frame.isError) {
					finishedNetworkFrame = false;
					break;
				}
			}
			bool overrideError = false;
			// overrideError is set only in the frame where the button is clicked; the loops below
			// then clear errors instead of drawing them.
			if(!finishedFileLoad || !finishedNetworkFrame)
				if(displayButtonTex != null && GUILayout.Button(displayButtonTex, GUILayout.Width(displayButtonTex.width))) {
					if(!finishedFileLoad && requests.Count == FileLoader.finishedStateCount) {
						overrideError = true;
					}

					if(!finishedNetworkFrame && Network.Instance.outFrame == Network.Instance.inFrame) {
						overrideError = true;
					}
				}
			if(!finishedNetworkFrame) {
				// Uses <=, so the next unsent frame at index outFrame is listed too (as pending)
				// when it exists; the frameCount check skips indexes past the list.
				for(int i = 0; i <= MonoSingleton<Network>.Instance.outFrame; i++) {
					if(i >= MonoSingleton<Network>.Instance.frameCount)
						continue;
					NetworkFrame frame = MonoSingleton<Network>.Instance[i];
					string filename = System.IO.Path.GetFileNameWithoutExtension(frame.uriBuilder.Path);
					if(frame.isDone || frame.error != null) {
						if(frame.error != null) {
							if(overrideError) {
								frame.error = null;
							}
							else {
								GUILayout.Label(filename + " " + frame.error.Message, redStyle);
							}
						}
						else if(Time.realtimeSinceStartup < frame.finishedTime + GREEN_TEXT_TIME)
							GUILayout.Label(filename, greenStyle);
					}
					else {
						GUILayout.Label(filename);
					}
				}
			}
			if(!finishedFileLoad) {
				for(int i = 0; i < requests.Count; i++) {
					FileLoader.LoadRequest loadRequest = requests[i];
					string filename = System.IO.Path.GetFileNameWithoutExtension(loadRequest.path);
					if(loadRequest.loadState == LoadState.Finished) {
						if(loadRequest.error != null) {
							if(overrideError) {
								loadRequest.error = null;
							}
							else {
								GUILayout.Label(filename + " " + loadRequest.error, redStyle);
							}
						}
						else if(Time.realtimeSinceStartup < loadRequest.loadStateChanged + GREEN_TEXT_TIME)
							GUILayout.Label(filename, greenStyle);
					}
					else {
						GUILayout.Label(filename);
					}
				}
			}
		}
		
		private bool promptMissingFileLoader;

		/// <summary>
		/// Set by AddCustomProto and cleared by RefreshCustomProto; it records that the list holds
		/// entries not yet applied to the model.
		/// </summary>
		bool playRefreshCustomProto;
		[SerializeField]
		private List<CustomProto> CustomProtoList;
		
		
		[System.Serializable]
		public class CustomProto {
			public string typeName;
			public int fieldNumber;
			/// <summary>
			/// Resolves typeName through ClassUtils.GetType each time it is read. An empty name
			/// gives null, and so does a lookup that throws; the throw is logged.
			/// </summary>
			public System.Type type {
				get {
					if(!string.IsNullOrEmpty(this.typeName)) {
						try {
							return ClassUtils.GetType(this.typeName);
						}
						catch(System.Exception ex) {
							Debug.LogError(string.Format("{0}::type - exception=>{1}", this, ex.Message));
						}
					}
					return null;
				}
			}
			public override string ToString() {
				return string.Format("[CustomProto: type={0}, numer={1}]", typeName, fieldNumber);
			}
		}
		
		public CustomProto[] GetCustomProtoArr() {
			return this.CustomProtoList != null ? this.CustomProtoList.ToArray() : new CustomProto[0];
		}
		
		/// <summary>
		/// Rejects the entry when the list is null or when any existing entry already uses the same
		/// full type name or the same field number. For example, adding field 12 when another type
		/// holds 12 returns false.
		/// </summary>
		public bool AddCustomProto(System.Type t, int fieldNumber) {
			if(this.CustomProtoList != null) {
				CustomProto cp = this.CustomProtoList.Find((CustomProto c) => { return c.typeName == t.FullName || c.fieldNumber == fieldNumber; });
				if(cp == null) {
					this.CustomProtoList.Add(new CustomProto() {
						typeName = t.FullName,
						fieldNumber = fieldNumber
					});
					this.playRefreshCustomProto = true;
					return true;
				}
			}
			return false;
		}
		
		private ProtoBuf.Meta.RuntimeTypeModel _TypeModel;
		/// <summary>
		/// Builds a separate RuntimeTypeModel once and reuses it; RefreshCustomProto works on the
		/// default model instead.
		/// </summary>
		protected ProtoBuf.Meta.RuntimeTypeModel GetTypeModel() {
			if(_TypeModel == null) {
				_TypeModel = ProtoBuf.Meta.TypeModel.Create();
			}
			return _TypeModel;
		}
		
		/// <summary>
		/// Adds the DataProto meta type to the default model if ProtoUtils cannot find it. It then
		/// registers each listed type as a subtype under its field number. Entries are skipped when
		/// they have no name, have field number 0, resolve to no type, or would collide with an
		/// existing subtype's type or number. AddSubType failures are logged and the loop
		/// continues.
		/// </summary>
		public void RefreshCustomProto() {
			System.Type protoType = typeof(DataProto);
			MetaType metaType = ProtoUtils.FindProto(protoType);
			if(metaType == null) metaType = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(protoType, true);
			if(this.CustomProtoList != null) {
				for(int i = 0, n = CustomProtoList.Count; i < n; i++) {
					CustomProto cp = CustomProtoList[i];
					if(string.IsNullOrEmpty(cp.typeName) || cp.fieldNumber == 0) {
						continue;
					}
					System.Type t = cp.type;
					if(t != null) {
						SubType subType = ProtoUtils.FindProtoSub(metaType, (SubType s) => { return s.DerivedType.Type == t || s.FieldNumber == cp.fieldNumber; });
						if(subType != null) {
							continue;
						}
						try {
							metaType.AddSubType(cp.fieldNumber, t);
						}
						catch(System.Exception ex) {
							Debug.LogError(string.Format("{0}::DoCustomProto exception=>{1}", this, ex.Message));
						}
					}
				}
			}
			this.playRefreshCustomProto = false;
		}
		
		
		/// <summary>
		/// Sets the shared Network.path before queuing, so the path stays in CurrentUriBuilder for
		/// later sends. Returns null only when neither a request model nor a response callback is
		/// given.
		/// </summary>
		public static NetworkFrame Send(string path, ClientRequestProto protoRequestModel, System.Action<ClientResponseProto> protoResponseCallback) {
			System.Action<NetworkFrame> requestCallback = null;
			System.Action<NetworkFrame> responseCallback = null;
			if(protoRequestModel != null) {
				// The delegate runs later with the frame. It serializes the model into the frame's
				// request stream and closes it, which finishes the body.
				requestCallback = delegate(NetworkFrame request) {
					var s = request.requestStream;
					SerialUtils.ProtoBufSerialize(s, protoRequestModel);
					s.Close();
				};
			}

			if(protoResponseCallback != null) {
				responseCallback = delegate(NetworkFrame frame) {
					ClientResponseProto response = null;
					try {
					// With no response stream, the caller is still called, with a null response.
					if(frame.inStream == null) {
						if(protoResponseCallback != null)
							protoResponseCallback(response);
							return;
						}
					
						System.IO.Stream s = frame.inStream;
						// An empty body reads as a success with nothing set (success is the omitted
						// default), as does a body with only defaults.
						response = SerialUtils.ProtoBufDeserialize<ClientResponseProto>(s);

						if(response == null) {
							if(!(frame.response is HttpWebResponse)) {
								Debug.LogError(string.Format("{0} is not http", frame));
							}
							else {
								HttpWebResponse httpResponse = (HttpWebResponse)frame.response;
								Debug.LogWarning(string.Format("Network::Send - parser response proto is null. {0} => {1}", httpResponse.ResponseUri != null ? httpResponse.ResponseUri.AbsoluteUri : null, httpResponse.StatusDescription));
							}
						}
						
						// For a failed result whose message is an ExceptionWithMessageIdProto and
						// whose dialog opens, the callback is held back until the dialog is
						// closed. Otherwise it runs at once, including for a null response.
						if(CheckAndShowFailedResultDialog(response, protoResponseCallback) == null) {
							if(protoResponseCallback != null)
								protoResponseCallback(response);
						}
					}
					catch(Exception ex) {
						// Exceptions from parsing or from the caller's callback are logged here,
						// so they never reach the frame's Receive.
						Debug.LogException(ex);
					}
				};
			}
			if(requestCallback != null || responseCallback != null) {
				Network.path = path;
				NetworkFrame frame = Network.Send(requestCallback, responseCallback);
				frame.contentType = "application/x-protobuf";
				return frame;
			}
			Debug.LogError(string.Format("Network::Send - unexpect error."));
			return null;
		}

		/// <summary>
		/// Returns the opened dialog, or null when there is nothing to show: a null response,
		/// success, no message, a message of another type, or no dialog for that id. Confirm,
		/// cancel and a click on the dialog all close it and then call the callback. Override
		/// strings replace placeholders in the title and text.
		/// </summary>
		static UIDialogueWindow CheckAndShowFailedResultDialog(ClientResponseProto response, System.Action<ClientResponseProto> dialogCallback) {
			if(response == null) return null;
			if(response.CurrentResult == ClientResponseProto.Result.Success) return null;
			if(response.Message == null) return null;
			if(response.Message is ExceptionWithMessageIdProto == false) return null;
			var exceptionMessage = response.Message as ExceptionWithMessageIdProto;
			UIDialogueWindow messageDialog = DialogueWindowTable.ShowDialogue(System.Convert.ToInt32(exceptionMessage.messageId));
			if(messageDialog == null) return null;
			UIDialogueWindow.DialogueEventDelegate closeDialogueDelegate = delegate(UIDialogueWindow dialogue) {
				dialogue.Close();
				if(dialogCallback != null) dialogCallback(response);
			};
			messageDialog.AddEventClick(UIDialogueWindow.EventUsage.Confirm, closeDialogueDelegate);
			messageDialog.AddEventClick(UIDialogueWindow.EventUsage.Cancel, closeDialogueDelegate);
			messageDialog.AddEventClick(UIDialogueWindow.EventUsage.Self, closeDialogueDelegate);
			if(exceptionMessage.overrideTitleStrs != null) messageDialog.ReplaceSymbolOfTitleText(exceptionMessage.overrideTitleStrs.ToArray());
			if(exceptionMessage.overrideContentStrs != null) messageDialog.ReplaceSymbolOfMessageText(exceptionMessage.overrideContentStrs.ToArray());
			return messageDialog;
		}

		/// <summary>
		/// True when every frame after lastCompleted reports isDone; with nothing queued past it,
		/// the result is true.
		/// </summary>
		public bool IsDone { get {
				for(int i = lastCompleted + 1; i < this.frames.Count; i++) {
					NetworkFrame frame = this.frames[i];
					if(!frame.isDone) {
						return false;
					}
				}
				return true;
			}
		}
		/// <summary>
		/// True only when some frame after lastCompleted has failed and no other frame is still in
		/// flight. A frame counts as failed if it has an error or a status that is neither OK nor 0
		/// (unset). A frame is in flight if it is neither Done nor RunningDelegate. For example, an
		/// errored frame 5 with frame 6 still WaitingForResponse gives false until 6 settles.
		/// </summary>
		public bool IsError { get {
				bool hasError = false;
				bool finished = true;
				for(int i = lastCompleted + 1; i < this.frames.Count; i++) {
					NetworkFrame frame = this.frames[i];
					if(frame.isError || (frame.statusCode != System.Net.HttpStatusCode.OK && frame.statusCode != 0)) {
						hasError = true;
					}
					else if(frame.state != Frame.State.Done && frame.state != Frame.State.RunningDelegate) {
						finished = false;
					}
				}
				return hasError && finished;
			}
		}

		List<NetworkFrame> frames = new List<NetworkFrame>();

		/// <summary>
		/// Indexes into frames: lastCompleted is where the scans start, and lastError is the last
		/// frame Update has already logged as failed.
		/// </summary>
		[System.NonSerialized] int lastCompleted = -1;
		[System.NonSerialized] int lastError = -1;
		/** out stream of requests */
		[System.NonSerialized] public int outFrame;
		/** in stream of responses */
		[System.NonSerialized] public int inFrame;

		/// <summary>
		/// Resetting lastError to lastCompleted makes Update log errors again for the resent range.
		/// Only frames already sent (below outFrame) that have an error and are not Done are sent
		/// again.
		/// </summary>
		public void Retry() {
			lastError = lastCompleted;
			for(int i = lastCompleted + 1; i < outFrame; i++) {
				NetworkFrame frame = this.frames[i];
				if(frame.state != Frame.State.Done && frame.isError) {
					frame.Send();
				}
			}
		}
		/// <summary>
		/// Lists the same frames that Retry would resend, one line each with state and error.
		/// </summary>
		public string LogRetry() {
			StringBuilder sb = new StringBuilder();
			for(int i = lastCompleted + 1; i < outFrame; i++) {
				NetworkFrame frame = this.frames[i];
				if(frame.state != Frame.State.Done && frame.isError) {
					sb.AppendFormat("NeedToRetry {0} {1} {2}\n", frame, frame.state, frame.error);
				}
			}
			return sb.ToString();
		}

		public int frameCount { get { return this.frames.Count; } }
		public NetworkFrame this[int index] { get { return this.frames[index]; } }


		/// <summary>
		/// Does at most one send and one receive per Unity frame. Receive is only called for the
		/// frame at inFrame, so a slow frame holds back the responses behind it even if those have
		/// arrived.
		/// </summary>
		void Update() {
			if(outFrame < this.frames.Count) {
				NetworkFrame frame = this.frames[outFrame];
				frame.id = this.outFrame;
				frame.Send();
				outFrame++;
			}
			if(outFrame > inFrame) {
				NetworkFrame frame = this.frames[inFrame];
				if(frame.state == Frame.State.RunningDelegate) {
					frame.Receive();
					inFrame++;
				}
			}


			// lastCompleted ends on the highest index below inFrame whose state is Done; the loop
			// bound is fixed at entry, so updating lastCompleted inside it does not shorten the
			// scan.
			for(int i = lastCompleted + 1; i < inFrame; i++) {
				NetworkFrame frame = this.frames[i];
				if(frame.state == Frame.State.Done) {
					lastCompleted = i;
				}
			}

			// Starts past both markers, so each failed frame is logged once until Retry or a later
			// completion resets the range.
			for(int i = Mathf.Max(lastCompleted + 1, lastError + 1); i < outFrame; i++) {
				NetworkFrame frame = this.frames[i];
				if(frame.isError) {
					lastError = i;
					string errorText = string.Format("{0} {1}\n{2}", frame, frame.state, frame.error);
					if(frame.error.InnerException != null) {
						errorText += string.Format("\n{0}", frame.error.InnerException);
					}
					Debug.LogError(errorText);
				}
			}
		}

		public delegate void MessageReceived(Stream stream);
		/// <summary>
		/// The numeric values are indexes into the handler table used by Register and Receive.
		/// </summary>
		public enum Command {
			LOGIN = 1,
			ADDPROPS = 2,
			REMOVEPROPS = 3,
			SHOWPROPS = 4,
			DOWNLOAD = 5,
			FIGHT = 6,
			LOGINRT = 7,
			VerChecker = 8,
			AppParameter = 9,
		}
		public class ResponseDialog {
			public int MsgId;
		}

		/// <summary>
		/// Shared buffer that Send() and the LoginCl overload turn into a frame body; any
		/// internalSend empties it.
		/// </summary>
		public static MemoryStream outStream { get { return mOutStream; } }

		public static NetworkFrame Send() {
			return Instance.internalSend();
		}

		static MemoryStream mOutStream = new MemoryStream();
		public static NetworkFrame Send(ProtobufNetProto.LoginCl message) {
			ProtoBuf.Serializer.Serialize(mOutStream, message);
			return Instance.internalSend();
		}
		/// <summary>
		/// Takes a copy of whatever has been written to the shared stream as the frame body, then
		/// clears the stream for the next message. The frame gets its own copy of the current URI.
		/// </summary>
		NetworkFrame internalSend() {
			byte[] bytes = mOutStream.ToArray();
			NetworkFrame frame = new NetworkFrame(bytes);
			frame.uriBuilder = new System.UriBuilder(CurrentUriBuilder.Uri);
			frame.networkMethod = method;
			this.frames.Add(frame);
			lastRequestFrame = frame;
			mOutStream.SetLength(0L);
			return frame;
		}

		public static NetworkFrame Send(Command command, byte[] bytes) {
			return Send((int)command, bytes);
		}
		static NetworkFrame Send(int command, byte[] bytes) {
			return Instance.internalSend(command, bytes);
		}
		/// <summary>
		/// Also clears the shared out stream, so bytes written there but not yet sent are dropped.
		/// </summary>
		NetworkFrame internalSend(int command, byte[] bytes) {
			NetworkFrame frame = new NetworkFrame(bytes);
			frame.cmd = command;
			frame.uriBuilder = new System.UriBuilder(CurrentUriBuilder.Uri);
			frame.networkMethod = method;
			this.frames.Add(frame);
			lastRequestFrame = frame;
			mOutStream.SetLength(0L);
			return frame;
		}

		/// <summary>
		/// Queues a delegate-driven frame: the frame itself calls the request and response
		/// callbacks, and no shared stream is used.
		/// </summary>
		public static NetworkFrame Send(System.Action<NetworkFrame> requestCallback, System.Action<NetworkFrame> responseCallback) {
			NetworkFrame frame = new NetworkFrame(requestCallback, responseCallback);
			frame.uriBuilder = new System.UriBuilder(CurrentUriBuilder.Uri);
			frame.networkMethod = method;
			Instance.frames.Add(frame);
			lastRequestFrame = frame;
			return frame;
		}

		private static List<MessageReceived> messageDelegates = new List<MessageReceived>();
		public static void Register(Command command, MessageReceived received) {
			Register((int)command, received);
		}
		/// <summary>
		/// Grows the table with null slots up to the command index and replaces any earlier
		/// handler. For example, registering FIGHT (6) on an empty table makes seven slots.
		/// </summary>
		static void Register(int command, MessageReceived bytesReceived) {
			while(messageDelegates.Count <= command) {
				messageDelegates.Add(null);
			}
			messageDelegates[command] = bytesReceived;
		}
		/// <summary>
		/// Commands that are negative, outside the table or have no handler are ignored without
		/// error.
		/// </summary>
		public static void Receive(int command, Stream stream) {
			if(command >= 0 && command < messageDelegates.Count) {
				MessageReceived messageReceived = messageDelegates[command];
				if(messageReceived != null) {
					messageReceived(stream);
				}
			}
		}

		internal static Dictionary<string, string> wwwHeaders = new Dictionary<string, string>();
		/// <summary>
		/// Read when each frame is queued, so a change only affects frames sent afterwards.
		/// </summary>
		public static string method = "POST";
	}
}
