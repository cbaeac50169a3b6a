namespace AlbeRex.Extensions
{
	using System;

	public static class UriExtension
	{
		/// <summary>
		/// The scheme and authority of the address, e.g. "http://example:8080".
		/// </summary>
		public static string IndexPath(this Uri uri)
		{
			return StringUtils.GetIndexPath(uri);
		}
	}
}
