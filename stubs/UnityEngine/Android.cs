// Stand-in for the Unity engine (UnityEngine): the Android Java bridge. There is no Java VM here: the device's
// activity runs a runnable at once and hands out one clipboard service, which keeps the clip set on it; a plain-text
// clip is its own one item, and its text is a char sequence that gives its string. Other calls do nothing and return
// default values.
using System;

namespace UnityEngine
{
	public delegate void AndroidJavaRunnable();

	public class AndroidJavaObject : IDisposable
	{
		internal static readonly AndroidJavaObject activity = new AndroidJavaObject(), clipboard = new AndroidJavaObject();
		// A char sequence's string; a clip's text; the clipboard's clip.
		internal object value;

		public T Call<T>(string methodName, params object[] args)
		{
			switch (methodName)
			{
				case "getSystemService": return (T)(object)(Equals(args[0], "clipboard") ? clipboard : null);
				case "getItemCount": return (T)(object)1;
				case "getItemAt": return (T)(object)this;
				case "getText": return (T)(object)new AndroidJavaObject { value = value };
				case "getPrimaryClip":
				case "toString": return (T)value;
			}
			return default(T);
		}

		public void Call(string methodName, params object[] args)
		{
			if (methodName == "runOnUiThread") ((AndroidJavaRunnable)args[0])();
			else if (methodName == "setPrimaryClip") value = args[0];
		}

		public void Dispose()
		{
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className)
		{
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			return methodName == "newPlainText" ? (T)(object)new AndroidJavaObject { value = args[1] } : default(T);
		}

		public T GetStatic<T>(string fieldName)
		{
			if (fieldName == "currentActivity") return (T)(object)activity;
			return fieldName == "CLIPBOARD_SERVICE" ? (T)(object)"clipboard" : default(T);
		}
	}

	public static class AndroidJNI
	{
		public static int AttachCurrentThread()
		{
			return 0;
		}
	}
}
