/*
 * Reads and writes the Android system clipboard from Unity through Java interop calls. Both
 * operations run their work inside CallOnUIThreadInUnityActivity and look up the clipboard service
 * from the Unity activity again on every call. Writing wraps the text in a plain-text clip.
 * Reading takes only the first item of the primary clip and passes its text, or null, to the
 * callback.
 */
using System;
using UnityEngine;

public class TextClipboardAndroidBinding : BaseAndroidBinding, ITextClipboard
{
	public TextClipboardAndroidBinding()
	{

	}

	/// <summary>
	/// Empty override, so the supplied gameObjectName is ignored.
	/// </summary>
	public override void BindGameObject(string gameObjectName)
	{

	}

	protected AndroidJavaObject GetClipboardService()
	{
		// Get the Clipboard Service
		AndroidJavaClass ContextClass = new AndroidJavaClass("android.content.Context");
		// The service key comes from Context.CLIPBOARD_SERVICE instead of a literal.
		string CLIPBOARD_SERVICE = ContextClass.GetStatic<string>("CLIPBOARD_SERVICE");
		AndroidJavaObject clipboardService = UnityActivity.Call<AndroidJavaObject>("getSystemService", CLIPBOARD_SERVICE);
		return clipboardService;
	}

	public void SetClipboard(string text)
	{
		CallOnUIThreadInUnityActivity(() =>
		{
			AndroidJavaObject clipboardService = GetClipboardService();
			
			// Set the clipboard
			AndroidJavaClass clipDataClass = new AndroidJavaClass("android.content.ClipData");
			clipboardService.Call("setPrimaryClip", clipDataClass.CallStatic<AndroidJavaObject>("newPlainText", null, text));
		});
	}

	public void GetClipboard(Action<string> callback)
	{
		CallOnUIThreadInUnityActivity(() =>
		{
			// Stays null when there is no clip, the clip has zero items, or the first item has no
			// text.
			string resultString = null;
			
			// Get the Clipboard Service
			AndroidJavaObject clipboardService = GetClipboardService();
			
			// Get the Clip
			AndroidJavaObject clipData = clipboardService.Call<AndroidJavaObject>("getPrimaryClip");
			if (clipData != null)
			{
				// Grab a clip from the content if exists
				int itemCount = clipData.Call<int>("getItemCount");
				if (itemCount > 0)
				{
					// get our first pasted item
					AndroidJavaObject item = clipData.Call<AndroidJavaObject>("getItemAt", 0);
					AndroidJavaObject itemText = item.Call<AndroidJavaObject>("getText");
					if (itemText != null)
						resultString = itemText.Call<string>("toString");
				}
			}
			
			// Run the callback
			if (callback != null)
			{
				// The callback runs inside the same UI-thread action, not on the caller's thread.
				callback(resultString);
			}
		});
	}
}
