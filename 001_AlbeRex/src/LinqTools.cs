namespace LinqTools
{
	using System;
	using System.Collections;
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
		public static Dictionary<TKey, TElement> ToDictionary<T, TKey, TElement>(this IEnumerable<T> source, Func<T, TKey> keySelector, Func<T, TElement> elementSelector) { return L.ToDictionary(source, keySelector, elementSelector); }
		public static IEnumerable<T> Cast<T>(this IEnumerable source) { return L.Cast<T>(source); }
		public static IEnumerable<T> Where<T>(this IEnumerable<T> source, Func<T, bool> predicate) { return L.Where(source, predicate); }
		public static IEnumerable<TResult> Select<T, TResult>(this IEnumerable<T> source, Func<T, TResult> selector) { return L.Select(source, selector); }
		public static IEnumerable<T> OrderBy<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector) { return L.OrderBy(source, keySelector); }
		public static IEnumerable<T> OrderByDescending<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector) { return L.OrderByDescending(source, keySelector); }
		public static int Count<T>(this IEnumerable<T> source) { return L.Count(source); }
		public static int Sum<T>(this IEnumerable<T> source, Func<T, int> selector) { return L.Sum(source, selector); }
		public static T FirstOrDefault<T>(this IEnumerable<T> source, Func<T, bool> predicate) { return L.FirstOrDefault(source, predicate); }
		public static T SingleOrDefault<T>(this IEnumerable<T> source) { return L.SingleOrDefault(source); }
		public static T ElementAt<T>(this IEnumerable<T> source, int index) { return L.ElementAt(source, index); }
		public static T ElementAtOrDefault<T>(this IEnumerable<T> source, int index) { return L.ElementAtOrDefault(source, index); }
	}
}
