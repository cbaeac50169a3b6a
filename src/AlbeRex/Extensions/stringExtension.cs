namespace AlbeRex.Extensions
{
	public static class stringExtension
	{
		/// <summary>
		/// Whether the string ends with one of the finds; null for an empty string or no finds.
		/// </summary>
		public static bool? LastContains(this string s, params string[] finds)
		{
			return StringUtils.LastContains(s, finds);
		}

		/// <summary>
		/// The part after the last separator ("a/b/c" gives "c"); the whole string when there is none.
		/// </summary>
		public static string LastSplit(this string s, char separator)
		{
			if (string.IsNullOrEmpty(s)) {
				return s;
			}
			return s.Substring(s.LastIndexOf(separator) + 1);
		}
	}
}
