namespace AlbeRex
{
	using System;

	public static class DelegateUtils
	{
		/// <summary>
		/// The source with the handler added at the end, once: an earlier copy of the same handler is
		/// taken out first, so combining twice leaves one call.
		/// </summary>
		public static Delegate CombineDistinctDelegate(this Delegate source, Delegate handler)
		{
			if (handler == null) {
				return source;
			}
			return Delegate.Combine(Delegate.Remove(source, handler), handler);
		}
	}
}
