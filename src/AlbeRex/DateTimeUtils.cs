namespace AlbeRex
{
	using System;

	public static class DateTimeUtils
	{
		/// <summary>
		/// The date the text holds, or null for a blank or unreadable text.
		/// </summary>
		public static DateTime? TryParseDateTime(string s)
		{
			DateTime result;
			if (!string.IsNullOrEmpty(s) && DateTime.TryParse(s.Trim(), out result)) {
				return result;
			}
			return null;
		}
	}
}
