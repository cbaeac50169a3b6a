// Stand-in for the Unity engine (UnityEngine): Application, SystemInfo, Screen, Caching, Handheld and Profiler for a desktop run.
using System;
using System.IO;

namespace UnityEngine
{
	/// <summary>
	/// Gives desktop values for paths, device data, screen and memory. Reading persistentDataPath
	/// or temporaryCachePath creates that folder under the working directory each time.
	/// </summary>
	public class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		internal static LogCallback s_LogCallback;

		public static string absoluteURL
		{
			get { return ""; }
		}

		public static string dataPath
		{
			get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); }
		}

		public static bool isPlaying
		{
			get { return true; }
		}

		public static string persistentDataPath
		{
			get { return LocalFolder(".persistent"); }
		}

		public static string temporaryCachePath
		{
			get { return LocalFolder(Path.Combine(".persistent", "Cache")); }
		}

		static string LocalFolder(string name)
		{
			string path = Path.Combine(Directory.GetCurrentDirectory(), name);
			Directory.CreateDirectory(path);
			return path;
		}

		public static string platform
		{
			get { return "LinuxPlayer"; }
		}

		/// <summary>
		/// Opens nothing here; Unity opens the URL in the system browser.
		/// </summary>
		public static void OpenURL(string url)
		{
		}

		public static void Quit()
		{
			StandIn.RequestQuit();
		}

		public static void RegisterLogCallback(LogCallback handler)
		{
			s_LogCallback = handler;
		}
	}

	public sealed class SystemInfo
	{
		public static string deviceModel { get { return "StandIn"; } }
		public static string deviceName { get { return Environment.MachineName; } }
		public static string deviceType { get { return "Desktop"; } }
		public static string deviceUniqueIdentifier { get { return "standin-" + Environment.MachineName.ToLowerInvariant(); } }
		public static string graphicsDeviceName { get { return "Null Device"; } }
		public static string graphicsDeviceVendor { get { return "None"; } }
		public static string graphicsDeviceVersion { get { return "NULL 1.0"; } }
		public static int graphicsMemorySize { get { return 0; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
	}

	public static class Screen
	{
		/// <summary>
		/// These sizes are fixed; Unity reports the current screen resolution.
		/// </summary>
		public static int width { get { return 960; } }
		public static int height { get { return 640; } }
	}

	public static class Caching
	{
		public static bool CleanCache()
		{
			return true;
		}
	}

	public enum FullScreenMovieControlMode
	{
		Full,
		Minimal,
		CancelOnInput,
		Hidden,
	}

	public static class Handheld
	{
		public static void PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
		{
		}
	}

	public static class Profiler
	{
		public static long GetMonoHeapSize() { return GC.GetTotalMemory(false); }
		public static long GetMonoUsedSize() { return GC.GetTotalMemory(false); }
		public static long GetTotalAllocatedMemory() { return GC.GetTotalAllocatedBytes(); }
		public static long GetTotalReservedMemory() { return GC.GetGCMemoryInfo().HeapSizeBytes; }
		public static long GetTotalUnusedReservedMemory() { return 0; }
	}
}
