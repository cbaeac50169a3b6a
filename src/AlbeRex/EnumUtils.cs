namespace AlbeRex
{
	using System;
	using System.Collections.Generic;

	public static class EnumUtils
	{
		/// <summary>
		/// The number as the enum T, as a cast would give it (a number that names no member is kept as is).
		/// </summary>
		public static T GetEnumValue<T>(this int value)
		{
			return (T)Enum.ToObject(typeof(T), value);
		}

		/// <summary>
		/// The member of T named so (ignoring case); an unknown name throws ArgumentException.
		/// </summary>
		public static T GetEnumValue<T>(string name)
		{
			return (T)GetEnumValue(typeof(T), name);
		}

		/// <summary>
		/// The number as the enum, as a cast would give it (a number that names no member is kept as is).
		/// </summary>
		public static object GetEnumValue(Type enumType, int value)
		{
			return Enum.ToObject(enumType, value);
		}

		public static object GetEnumValue(Type enumType, string name)
		{
			return Enum.Parse(enumType, name.Trim(), true);
		}

		/// <summary>
		/// True and the member when the number names a member of T; else false and default(T).
		/// </summary>
		public static bool TryGetEnumValue<T>(this int value, out T result)
		{
			Type enumType = typeof(T);
			if (enumType.IsEnum) {
				object enumValue = Enum.ToObject(enumType, value);
				if (Enum.IsDefined(enumType, enumValue)) {
					result = (T)enumValue;
					return true;
				}
			}
			result = default(T);
			return false;
		}

		/// <summary>
		/// Every value of the enum T once (a value with several names comes once), in order of value.
		/// </summary>
		public static T[] GetEnumValues<T>()
		{
			List<object> values = DistinctValues(typeof(T));
			T[] result = new T[values.Count];
			for (int i = 0; i < result.Length; i++) {
				result[i] = (T)values[i];
			}
			return result;
		}

		private static List<object> DistinctValues(Type enumType)
		{
			List<object> values = new List<object>();
			foreach (object value in Enum.GetValues(enumType)) {
				if (!values.Contains(value)) {
					values.Add(value);
				}
			}
			return values;
		}
	}
}
