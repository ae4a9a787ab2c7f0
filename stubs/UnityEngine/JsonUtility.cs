// Stand-in for the Unity engine (UnityEngine): JsonUtility, JSON of an object's serialized fields
// (public ones and [SerializeField] ones, as Unity's serializer picks them).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
	public static class JsonUtility
	{
		public static string ToJson(object obj) { return ToJson(obj, false); }

		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return "";
			var stream = new MemoryStream();
			var options = new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
			using (var writer = new Utf8JsonWriter(stream, options)) WriteObject(writer, obj);
			return Encoding.UTF8.GetString(stream.ToArray());
		}

		public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

		public static object FromJson(string json, Type type)
		{
			// Any type is built here, engine-object types too, while Unity's FromJson throws an
			// ArgumentException for types derived from MonoBehaviour or ScriptableObject.
			var instance = type.IsValueType ? Activator.CreateInstance(type) : Create(type);
			FromJsonOverwrite(json, instance);
			return instance;
		}

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			if (string.IsNullOrEmpty(json)) return;
			using (var document = JsonDocument.Parse(json)) ReadInto(objectToOverwrite, document.RootElement);
		}

		// ---- field rules ----

		internal static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			var chain = new List<Type>();
			for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour)
				&& t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(ValueType); t = t.BaseType)
				chain.Insert(0, t);
			return chain.SelectMany(t => t.GetFields(UnityHost.InstanceFlags | BindingFlags.DeclaredOnly)).Where(IsSerialized);
		}

		static bool IsSerialized(FieldInfo field)
		{
			if (field.IsInitOnly || field.IsLiteral || field.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			if (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null) return false;
			var type = field.FieldType;
			if (type.IsArray) type = type.GetElementType();
			else if (IsList(type)) type = type.GetGenericArguments()[0];
			return IsSerializableType(type);
		}

		static bool IsSerializableType(Type type)
		{
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)) return true;
			if (type.IsArray || IsList(type) || type.IsAbstract || type.IsGenericType || typeof(Delegate).IsAssignableFrom(type)) return false;
			if (type.IsValueType && type.Assembly == typeof(Object).Assembly) return true;
			return type.IsDefined(typeof(SerializableAttribute), false) && type.Namespace?.StartsWith("System") != true;
		}

		static bool IsList(Type type) { return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>); }

		static object Create(Type type)
		{
			if (type.IsValueType) return Activator.CreateInstance(type);
			if (type.GetConstructor(UnityHost.InstanceFlags, null, Type.EmptyTypes, null) == null) return RuntimeHelpers.GetUninitializedObject(type);
			return Activator.CreateInstance(type, true);
		}

		// ---- writing ----

		static void WriteObject(Utf8JsonWriter writer, object obj)
		{
			(obj as ISerializationCallbackReceiver)?.OnBeforeSerialize();
			writer.WriteStartObject();
			foreach (var field in SerializedFields(obj.GetType()))
			{
				writer.WritePropertyName(field.Name);
				WriteValue(writer, field.FieldType, field.GetValue(obj));
			}
			writer.WriteEndObject();
		}

		static void WriteValue(Utf8JsonWriter writer, Type type, object value)
		{
			// Floats and doubles go through Utf8JsonWriter, so a whole value such as 1f is written
			// as 1, where Unity writes 1.0.
			if (type == typeof(string)) writer.WriteStringValue((string)value ?? "");
			else if (type == typeof(bool)) writer.WriteBooleanValue((bool)value);
			else if (type == typeof(float)) writer.WriteNumberValue((float)value);
			else if (type == typeof(double)) writer.WriteNumberValue((double)value);
			else if (type.IsEnum || type.IsPrimitive) writer.WriteNumberValue(Convert.ToDecimal(value, CultureInfo.InvariantCulture));
			else if (typeof(Object).IsAssignableFrom(type))
			{
				writer.WriteStartObject();
				writer.WriteNumber("instanceID", Object.IsNull((Object)value) ? 0 : ((Object)value)._id);
				writer.WriteEndObject();
			}
			else if (type.IsArray || IsList(type))
			{
				var elementType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				writer.WriteStartArray();
				if (value != null)
					foreach (var item in (IList)value) WriteValue(writer, elementType, item);
				writer.WriteEndArray();
			}
			else WriteObject(writer, value ?? Create(type));
		}

		// ---- reading ----

		static void ReadInto(object target, JsonElement json)
		{
			if (json.ValueKind != JsonValueKind.Object) return;
			foreach (var field in SerializedFields(target.GetType()))
				if (json.TryGetProperty(field.Name, out var element))
					field.SetValue(target, ReadValue(field.FieldType, element, field.GetValue(target)));
			(target as ISerializationCallbackReceiver)?.OnAfterDeserialize();
		}

		static object ReadValue(Type type, JsonElement json, object existing)
		{
			if (type == typeof(string)) return json.GetString();
			if (type == typeof(bool)) return json.GetBoolean();
			if (type.IsEnum) return Enum.ToObject(type, json.GetInt64());
			if (type.IsPrimitive)
				return Convert.ChangeType(json.TryGetInt64(out var whole) ? (object)whole : json.GetDouble(), type, CultureInfo.InvariantCulture);
			if (typeof(Object).IsAssignableFrom(type)) return Resources.ReadReference(type, json);
			if (type.IsArray || IsList(type))
			{
				var elementType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				var items = json.ValueKind == JsonValueKind.Array ? json.EnumerateArray().Select(item => ReadValue(elementType, item, null)).ToArray() : new object[0];
				if (type.IsArray)
				{
					var array = Array.CreateInstance(elementType, items.Length);
					for (int i = 0; i < items.Length; i++) array.SetValue(items[i], i);
					return array;
				}
				var list = (IList)Activator.CreateInstance(type);
				foreach (var item in items) list.Add(item);
				return list;
			}
			var instance = existing ?? Create(type);
			ReadInto(instance, json);
			return instance;
		}
	}
}
