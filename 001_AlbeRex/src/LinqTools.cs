namespace LinqTools
{
	using System;
	using System.Collections.Generic;
	using L = System.Linq.Enumerable;

	/// <summary>
	/// The query operators of the files that import LinqTools; each hands on to System.Linq.
	/// </summary>
	public static class Enumerable
	{
		public static IEnumerable<T> Repeat<T>(T element, int count) { return L.Repeat(element, count); }
		public static IEnumerable<int> Range(int start, int count) { return L.Range(start, count); }
		public static IEnumerable<T> Concat<T>(this IEnumerable<T> first, IEnumerable<T> second) { return L.Concat(first, second); }
		public static IEnumerable<T> Distinct<T>(this IEnumerable<T> source) { return L.Distinct(source); }
		public static IEnumerable<T> Except<T>(this IEnumerable<T> first, IEnumerable<T> second) { return L.Except(first, second); }
		public static bool Contains<T>(this IEnumerable<T> source, T value) { return L.Contains(source, value); }
		public static T[] ToArray<T>(this IEnumerable<T> source) { return L.ToArray(source); }
		public static List<T> ToList<T>(this IEnumerable<T> source) { return L.ToList(source); }
	}
}
