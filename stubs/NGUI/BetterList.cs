// Stand-in for NGUI (BetterList<T>): a growable list whose buffer and size are open to callers.
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Keeps items in buffer[0..size), doubling the array from eight slots when full; Clear keeps the
/// array, Release drops it.
/// </summary>
public class BetterList<T> : IEnumerable<T>
{
	public delegate int CompareFunc(T left, T right);

	public T[] buffer;
	public int size = 0;

	public T this[int i]
	{
		get { return buffer[i]; }
		set { buffer[i] = value; }
	}

	public IEnumerator<T> GetEnumerator()
	{
		for (int i = 0; i < size; ++i) yield return buffer[i];
	}

	IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

	public void Add(T item)
	{
		if (buffer == null || size == buffer.Length)
		{
			T[] newList = new T[buffer == null ? 8 : buffer.Length * 2];
			if (buffer != null) System.Array.Copy(buffer, newList, size);
			buffer = newList;
		}
		buffer[size++] = item;
	}

	public bool Contains(T item)
	{
		if (buffer == null) return false;
		var cmp = EqualityComparer<T>.Default;
		for (int i = 0; i < size; ++i) if (cmp.Equals(buffer[i], item)) return true;
		return false;
	}

	public void Clear() { size = 0; }

	public void Release() { size = 0; buffer = null; }

	public T[] ToArray()
	{
		T[] ret = new T[size];
		if (size > 0) System.Array.Copy(buffer, ret, size);
		return ret;
	}
}
