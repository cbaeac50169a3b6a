namespace AlbeRex
{
	using System;
	using System.Globalization;

	public static partial class StringUtils
	{
		/// <summary>
		/// The strings that start with the match (ignoring case).
		/// </summary>
		public static string[] MatchAllString(string[] source, string match)
		{
			return MatchAllString(source, match, ContainAlignment.StartsWith);
		}

		/// <summary>
		/// A duration for logs: "850 ms", "12.345 s", or "1:02:03.456" from a minute on.
		/// </summary>
		public static string ToBetterString(TimeSpan ts)
		{
			if (ts.TotalSeconds < 1d) {
				return ((long)ts.TotalMilliseconds).ToString(CultureInfo.InvariantCulture) + " ms";
			}
			if (ts.TotalMinutes < 1d) {
				return ts.TotalSeconds.ToString("0.000", CultureInfo.InvariantCulture) + " s";
			}
			return string.Format(CultureInfo.InvariantCulture, "{0}:{1:00}:{2:00}.{3:000}", (long)ts.TotalHours, ts.Minutes, ts.Seconds, ts.Milliseconds);
		}
	}
}
