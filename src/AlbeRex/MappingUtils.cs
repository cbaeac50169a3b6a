namespace AlbeRex
{
	using System;
	using System.Reflection;

	public static class MappingUtils
	{
		/// <summary>
		/// Copies every public instance field of the source into the target field of the same name, where
		/// the target has one that can hold the value (e.g. a proto into the data class built on it, and
		/// back). Fields the other side lacks are left alone.
		/// </summary>
		public static void BindMappingFields(object target, object source)
		{
			if (target == null || source == null) {
				return;
			}
			Type targetType = target.GetType();
			FieldInfo[] sourceFields = source.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public);
			for (int idx = 0; idx < sourceFields.Length; idx++) {
				FieldInfo sourceField = sourceFields[idx];
				FieldInfo targetField = targetType.GetField(sourceField.Name, BindingFlags.Instance | BindingFlags.Public);
				if (targetField != null && !targetField.IsInitOnly && targetField.FieldType.IsAssignableFrom(sourceField.FieldType)) {
					targetField.SetValue(target, sourceField.GetValue(source));
				}
			}
		}
	}
}
