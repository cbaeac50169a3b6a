// Stand-in for the Unity engine (UnityEngine): Debug logging to the console, LogType, StackTraceUtility, UnityException.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Log prints to standard output, and the other levels print to standard error with their type
	/// in brackets. Each message then reaches the registered log callback, and a per-thread flag
	/// drops messages logged from inside that callback.
	/// </summary>
	public enum LogType
	{
		Error,
		Assert,
		Warning,
		Log,
		Exception,
	}

	public static class Debug
	{
		[ThreadStatic]
		static bool s_InCallback;

		public static void Log(object message)
		{
			Write(LogType.Log, message);
		}

		public static void Log(object message, Object context)
		{
			Write(LogType.Log, message);
		}

		public static void LogWarning(object message)
		{
			Write(LogType.Warning, message);
		}

		public static void LogWarning(object message, Object context)
		{
			Write(LogType.Warning, message);
		}

		public static void LogError(object message)
		{
			Write(LogType.Error, message);
		}

		public static void LogError(object message, Object context)
		{
			Write(LogType.Error, message);
		}

		public static void LogException(Exception exception)
		{
			LogException(exception, null);
		}

		internal static void LogException(Exception exception, Object context)
		{
			string text = exception == null ? "null" : exception.GetType().FullName + ": " + exception.Message;
			string stack = exception == null ? "" : (exception.StackTrace ?? "");
			lock (typeof(Debug))
				Console.Error.WriteLine("[Exception] " + (exception == null ? "null" : exception.ToString()));
			Notify(text, stack, LogType.Exception);
		}

		static void Write(LogType type, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			lock (typeof(Debug))
			{
				if (type == LogType.Log)
					Console.Out.WriteLine(text);
				else
					Console.Error.WriteLine("[" + type + "] " + text);
			}
			Notify(text, type == LogType.Log ? "" : Environment.StackTrace, type);
		}

		static void Notify(string text, string stack, LogType type)
		{
			Application.LogCallback cb = Application.s_LogCallback;
			if (cb == null || s_InCallback)
				return;
			s_InCallback = true;
			try
			{
				cb(text, stack, type);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("[Exception] " + e);
			}
			finally
			{
				s_InCallback = false;
			}
		}
	}

	public static class StackTraceUtility
	{
		public static string ExtractStackTrace()
		{
			return Environment.StackTrace;
		}
	}

	public class UnityException : Exception
	{
		public UnityException(string message) : base(message)
		{
		}
	}
}
