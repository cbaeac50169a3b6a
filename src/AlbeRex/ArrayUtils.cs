namespace AlbeRex
{
	using System;

	public static class ArrayUtils
	{
		public static TOut[] ConvertAll<TIn, TOut>(TIn[] array, Converter<TIn, TOut> converter)
		{
			if (array == null) {
				return null;
			}
			return Array.ConvertAll(array, converter);
		}

		/// <summary>
		/// The first element the predicate accepts (the first element for no predicate), else default(T).
		/// </summary>
		public static T FirstOrDefault<T>(this T[] array, Predicate<T> predicate)
		{
			return GenericUtils.FirstOrDefault(array, predicate);
		}

		public static bool Contains<T>(this T[] array, T value)
		{
			return array != null && Array.IndexOf(array, value) >= 0;
		}
	}
}
