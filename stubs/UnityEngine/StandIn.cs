// Stand-in for the Unity engine (UnityEngine): StandIn is NOT a Unity API. It exists only in this stand-in, for the
// start program and the tests: it runs frames of the player loop, resets the engine state, and holds stand-in settings.
using System;
using System.Threading;

namespace UnityEngine
{
	public static class StandIn
	{
		static bool s_QuitRequested;

		/// <summary>Folder that Resources.Load reads; when null, the first `Resources` folder found
		/// searching upward from AppContext.BaseDirectory (then from the working directory) is used.</summary>
		public static string ResourcesFolder { get; set; }

		/// <summary>True once Application.Quit was called; RunFrames and RunUntil then run no more frames.</summary>
		public static bool QuitRequested
		{
			get { return s_QuitRequested; }
		}

		internal static void RequestQuit()
		{
			if (s_QuitRequested)
				return;
			s_QuitRequested = true;
			Engine.CallQuit();
		}

		/// <summary>Runs n frames (Start, FixedUpdate, Update, Invoke, coroutines, LateUpdate, end of frame, Destroy).</summary>
		public static void RunFrames(int n)
		{
			for (int i = 0; i < n && !s_QuitRequested; i++)
				Engine.RunFrame();
		}

		/// <summary>Runs frames until condition holds (checked before each frame), at most maxFrames; returns whether it held.
		/// Sleeps 1 ms after each frame so that work on other threads (HTTP replies) can arrive meanwhile.</summary>
		public static bool RunUntil(Func<bool> condition, int maxFrames)
		{
			for (int i = 0; i < maxFrames && !s_QuitRequested; i++)
			{
				if (condition())
					return true;
				Engine.RunFrame();
				Thread.Sleep(1);
			}
			return condition();
		}

		/// <summary>Destroys every object and clears time, PlayerPrefs, loaded resources and the quit flag.</summary>
		public static void Reset()
		{
			Engine.Reset();
			Time.Reset();
			PlayerPrefs.Clear();
			Resources.ClearCache();
			s_QuitRequested = false;
		}
	}
}
