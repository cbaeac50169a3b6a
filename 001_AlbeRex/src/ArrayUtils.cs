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
	}
}
