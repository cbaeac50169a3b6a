namespace AlbeRex
{
	using System;
	using System.Collections.Generic;
	using System.Reflection;

	public static class FieldUtils
	{
		private const BindingFlags DefaultFlags = BindingFlags.Instance | BindingFlags.Public;

		public static FieldInfo FindField(Type type, Predicate<FieldInfo> predicate)
		{
			return FindField(type, DefaultFlags, predicate);
		}

		/// <summary>
		/// The first field of the type (with the given binding) that the predicate accepts, else null.
		/// </summary>
		public static FieldInfo FindField(Type type, BindingFlags flags, Predicate<FieldInfo> predicate)
		{
			if (type != null && predicate != null) {
				FieldInfo[] fields = type.GetFields(flags);
				for (int idx = 0; idx < fields.Length; idx++) {
					if (predicate(fields[idx])) {
						return fields[idx];
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Every public instance field the predicate accepts, in declaration order; null for no type or predicate.
		/// </summary>
		public static FieldInfo[] FindAllField(Type type, Predicate<FieldInfo> predicate)
		{
			if (type != null && predicate != null) {
				return Array.FindAll(type.GetFields(DefaultFlags), predicate);
			}
			return null;
		}

		/// <summary>
		/// Every public instance field whose name matches (ignoring case) at the given place.
		/// </summary>
		public static FieldInfo[] FindAllField(Type type, string matchName, ContainAlignment alignment)
		{
			if (string.IsNullOrEmpty(matchName)) {
				return null;
			}
			return FindAllField(type, delegate(FieldInfo f)
			{
				switch (alignment) {
					case ContainAlignment.StartsWith:
						return f.Name.StartsWith(matchName, StringComparison.OrdinalIgnoreCase);
					case ContainAlignment.EndsWith:
						return f.Name.EndsWith(matchName, StringComparison.OrdinalIgnoreCase);
					case ContainAlignment.AnyContains:
						return f.Name.IndexOf(matchName, StringComparison.OrdinalIgnoreCase) >= 0;
				}
				return false;
			});
		}
	}
}
