namespace AlbeRex.Extensions
{
	using System;

	public static class objectExtension
	{
		/// <summary>
		/// The object as T: itself when it is a T, else converted (for numbers, strings and other
		/// IConvertible values); default(T) for null or an object that can't be turned into a T.
		/// </summary>
		public static T ChangeType<T>(this object o)
		{
			if (o == null) {
				return default(T);
			}
			if (o is T) {
				return (T)o;
			}
			Type targetType = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
			if (o is IConvertible) {
				try {
					return (T)Convert.ChangeType(o, targetType);
				} catch (InvalidCastException) {
				} catch (FormatException) {
				} catch (OverflowException) {
				}
			}
			return default(T);
		}
	}
}
