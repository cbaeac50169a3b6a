namespace AlbeRex.Extensions
{
	using System;
	using System.Globalization;

	public static class DateTimeExtension
	{
		private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		private const string GeneralFormat = "yyyy-MM-dd HH:mm:ss";

		/// <summary>
		/// Whole seconds since 1970-01-01 UTC; a local time is turned to UTC first.
		/// </summary>
		public static long ToEpochTime(this DateTime dateTime)
		{
			return (long)Math.Floor((dateTime.ToUniversalTime() - Epoch).TotalSeconds);
		}

		/// <summary>
		/// Seconds since 1970-01-01 UTC as a date, in local time when toLocalTime, else in UTC.
		/// </summary>
		public static DateTime ToDateTimeFromEpoch(this long epochSeconds, bool toLocalTime = true)
		{
			DateTime utc = Epoch.AddSeconds(epochSeconds);
			return toLocalTime ? utc.ToLocalTime() : utc;
		}

		/// <summary>
		/// As above, but a value out of the date range is handed to onError and gives null.
		/// </summary>
		public static DateTime? ToDateTimeFromEpoch(this long epochSeconds, bool toLocalTime, Action<Exception> onError)
		{
			try {
				return ToDateTimeFromEpoch(epochSeconds, toLocalTime);
			} catch (ArgumentOutOfRangeException e) {
				if (onError != null) {
					onError(e);
				}
				return null;
			}
		}

		/// <summary>
		/// Milliseconds since 1970-01-01 UTC as a local date.
		/// </summary>
		public static DateTime ToDateTimeFromEpochMilliSecond(this long epochMilliseconds)
		{
			return Epoch.AddMilliseconds(epochMilliseconds).ToLocalTime();
		}

		/// <summary>
		/// The date as "yyyy-MM-dd HH:mm:ss".
		/// </summary>
		public static string ToGeneralString(this DateTime dateTime)
		{
			return dateTime.ToString(GeneralFormat, CultureInfo.InvariantCulture);
		}
	}
}
