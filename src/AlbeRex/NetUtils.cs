namespace AlbeRex
{
	using System;

	public static class NetUtils
	{
		/// <summary>
		/// Reads a host or address ("example", "example:8080", "http://example/path") into a UriBuilder;
		/// an address without a scheme is taken as http. False and null when it can't be read.
		/// </summary>
		public static bool TryParseUri(string uriString, out UriBuilder uriBuilder)
		{
			uriBuilder = null;
			if (string.IsNullOrEmpty(uriString) || uriString.Trim().Length == 0) {
				return false;
			}
			Uri uri;
			if (Uri.TryCreate(StringUtils.CorrectedAbsoluteUri(uriString.Trim()), UriKind.Absolute, out uri)) {
				uriBuilder = new UriBuilder(uri);
				return true;
			}
			return false;
		}
	}
}
