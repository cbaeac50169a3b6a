// Stand-in for JsonFx as bundled under Pathfinding.Serialization.JsonFx: a small working replacement
// that hands the work on to System.Text.Json (public fields and properties; [JsonOptIn] types keep
// only their [JsonMember] members).
using System;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace Pathfinding.Serialization.JsonFx
{
    /// <summary>
    /// On a type: only members marked [JsonMember] are read and written.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = true)]
    public class JsonOptInAttribute : Attribute
    {
    }

    /// <summary>
    /// Marks a field or property that a [JsonOptIn] type reads and writes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class JsonMemberAttribute : Attribute
    {
    }

    public class JsonReader
    {
        /// <summary>
        /// Null or blank text gives default(T), as an empty store reads back as nothing.
        /// </summary>
        public static T Deserialize<T>(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return default(T);
            }
            return JsonSerializer.Deserialize<T>(value, JsonWriter.Options);
        }
    }

    public class JsonWriter
    {
        internal static readonly JsonSerializerOptions Options = CreateOptions();

        public static string Serialize(object value)
        {
            if (value == null)
            {
                return "null";
            }
            return JsonSerializer.Serialize(value, value.GetType(), Options);
        }

        private static JsonSerializerOptions CreateOptions()
        {
            var resolver = new DefaultJsonTypeInfoResolver();
            resolver.Modifiers.Add(KeepOnlyJsonMembers);
            return new JsonSerializerOptions
            {
                IncludeFields = true,
                // Quotes inside strings are written as \" rather than \u0022.
                Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
                TypeInfoResolver = resolver
            };
        }

        private static void KeepOnlyJsonMembers(JsonTypeInfo typeInfo)
        {
            if (typeInfo.Kind != JsonTypeInfoKind.Object || !typeInfo.Type.IsDefined(typeof(JsonOptInAttribute), true))
            {
                return;
            }
            for (int i = typeInfo.Properties.Count - 1; i >= 0; i--)
            {
                var member = typeInfo.Properties[i].AttributeProvider as MemberInfo;
                if (member == null || !member.IsDefined(typeof(JsonMemberAttribute), true))
                {
                    typeInfo.Properties.RemoveAt(i);
                }
            }
        }
    }
}
