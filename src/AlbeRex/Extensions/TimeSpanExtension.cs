namespace AlbeRex.Extensions
{
	using System;

	public static class TimeSpanExtension
	{
		public static bool IsNegative(this TimeSpan ts)
		{
			return ts < TimeSpan.Zero;
		}

		public static bool IsZero(this TimeSpan ts)
		{
			return ts == TimeSpan.Zero;
		}

		/// <summary>
		/// Minutes and seconds as "mm:ss" (whole minutes past the hour are kept: 75 minutes give "75:00");
		/// a negative span shows as "00:00".
		/// </summary>
		public static string ToMinSecString(this TimeSpan ts)
		{
			if (ts < TimeSpan.Zero) {
				ts = TimeSpan.Zero;
			}
			return string.Format("{0:00}:{1:00}", (long)ts.TotalMinutes, ts.Seconds);
		}
	}
}
