namespace AlbeRex.Extensions
{
	using System;
	using System.Collections.Generic;

	public static class TypeExtension
	{
		/// <summary>
		/// The base classes (up to, not including, object) and every interface of the type, each once.
		/// </summary>
		public static IEnumerable<Type> GetBaseClassesAndInterfaces(this Type type)
		{
			return ClassUtils.GetInheritedTypes(type);
		}

		/// <summary>
		/// The first base class or interface of the type that the predicate accepts, else null.
		/// </summary>
		public static Type FindBase(this Type type, Predicate<Type> predicate)
		{
			return ClassUtils.FindBaseType(type, predicate);
		}
	}
}
