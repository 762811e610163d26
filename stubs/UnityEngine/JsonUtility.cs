// Stand-in for UnityEngine (JSON serialization module): JsonUtility over the serialized fields, written with System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
	/// <summary>
	/// Writes and reads the fields Unity serializes (public or [SerializeField], not [NonSerialized]) of
	/// [Serializable] types, scripts and assets. Enums are numbers; object references are instance IDs.
	/// </summary>
	public static class JsonUtility
	{
		public static string ToJson(object inObj) => ToJson(inObj, false);
		public static string ToJson(object inObj, bool inPrettyPrint)
		{
			if (inObj == null) return "";
			// Indented output uses System.Text.Json's two-space indent, whereas Unity's pretty
			// print indents by four spaces.
			return WriteObject(inObj, 0).ToJsonString(new JsonSerializerOptions { WriteIndented = inPrettyPrint });
		}


		public static void FromJsonOverwrite(string inJson, object inObjectToOverwrite) => Overwrite(inJson, inObjectToOverwrite);

		static object Overwrite(string inJson, object inTarget)
		{
			if (string.IsNullOrEmpty(inJson)) return inTarget;
			// Malformed text throws System.Text.Json's JsonException here, whereas Unity reports a
			// JSON parse error as an ArgumentException.
			JsonNode node = JsonNode.Parse(inJson);
			if (!(node is JsonObject o)) throw new ArgumentException("JSON parse error: the root is not an object.");
			ReadFields(o, inTarget);
			return inTarget;
		}

		#region Write
		static JsonObject WriteObject(object inObj, int inDepth)
		{
			JsonObject o = new JsonObject();
			foreach (FieldInfo f in StubEngine.SerializedFields(inObj.GetType()))
			{
				if (!IsSupported(f.FieldType) || f.DeclaringType == typeof(Behaviour)) continue;
				o[f.Name] = WriteValue(f.GetValue(inObj), f.FieldType, inDepth + 1);
			}
			return o;
		}

		static JsonNode WriteValue(object v, Type inType, int inDepth)
		{
			if (inType == typeof(string)) return JsonValue.Create((string)v ?? "");
			if (typeof(Object).IsAssignableFrom(inType)) return new JsonObject { ["instanceID"] = v is Object u && u ? u.GetInstanceID() : 0 };
			if (inType.IsEnum) return JsonValue.Create(Convert.ToInt64(v, CultureInfo.InvariantCulture));
			if (inType == typeof(bool)) return JsonValue.Create((bool)v);
			if (inType == typeof(float)) return JsonValue.Create((float)v);
			if (inType == typeof(double)) return JsonValue.Create((double)v);
			if (inType.IsPrimitive) return JsonValue.Create(Convert.ToInt64(v, CultureInfo.InvariantCulture));
			Type element = ElementType(inType);
			if (element != null)
			{
				JsonArray a = new JsonArray();
				if (v != null && inDepth <= 10) foreach (object item in (IEnumerable)v) a.Add(WriteValue(item, element, inDepth + 1));
				return a;
			}
			if (v == null)
			{
				if (inDepth > 10) return new JsonObject();
				v = inType.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(inType) : RuntimeHelpers.GetUninitializedObject(inType);
			}
			return inDepth > 10 ? new JsonObject() : WriteObject(v, inDepth);
		}
		#endregion

		#region Read
		static void ReadFields(JsonObject inJson, object inTarget)
		{
			foreach (FieldInfo f in StubEngine.SerializedFields(inTarget.GetType()))
			{
				if (!IsSupported(f.FieldType) || f.DeclaringType == typeof(Behaviour) || !inJson.TryGetPropertyValue(f.Name, out JsonNode n)) continue;
				if (typeof(Object).IsAssignableFrom(f.FieldType)) continue;
				f.SetValue(inTarget, ReadValue(n, f.FieldType, f.GetValue(inTarget)));
			}
		}

		static object ReadValue(JsonNode n, Type inType, object inExisting)
		{
			if (n == null) return inType.IsValueType ? Activator.CreateInstance(inType) : null;
			if (inType == typeof(string)) return n.GetValueKind() == JsonValueKind.String ? n.GetValue<string>() : n.ToJsonString();
			if (inType.IsEnum) return Enum.ToObject(inType, n.GetValue<long>());
			if (inType == typeof(bool)) return n.GetValueKind() == JsonValueKind.True;
			if (inType.IsPrimitive) return Convert.ChangeType(n.GetValue<double>(), inType, CultureInfo.InvariantCulture);
			Type element = ElementType(inType);
			if (element != null)
			{
				List<object> items = new List<object>();
				if (n is JsonArray a) foreach (JsonNode item in a) items.Add(ReadValue(item, element, null));
				if (inType.IsArray)
				{
					Array arr = Array.CreateInstance(element, items.Count);
					for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
					return arr;
				}
				IList list = (IList)Activator.CreateInstance(inType);
				foreach (object item in items) list.Add(item);
				return list;
			}
			object target = inExisting ?? (inType.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(inType) : RuntimeHelpers.GetUninitializedObject(inType));
			if (n is JsonObject o) ReadFields(o, target);
			return target;
		}
		#endregion

		static Type ElementType(Type inType)
		{
			if (inType.IsArray) return inType.GetElementType();
			if (inType.IsGenericType && inType.GetGenericTypeDefinition() == typeof(List<>)) return inType.GetGenericArguments()[0];
			return null;
		}

		static bool IsSupported(Type inType)
		{
			if (inType.IsPrimitive || inType.IsEnum || inType == typeof(string) || typeof(Object).IsAssignableFrom(inType)) return true;
			Type element = ElementType(inType);
			if (element != null) return ElementType(element) == null && IsSupported(element);
			if (inType.IsGenericTypeDefinition || inType.IsInterface || inType.IsAbstract) return false;
			return inType.IsDefined(typeof(SerializableAttribute), false) || inType.IsValueType && inType.Namespace == "UnityEngine";
		}
	}
}
