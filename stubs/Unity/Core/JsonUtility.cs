// Stand-in of the Unity engine: JsonUtility, reading and writing the serialized fields (public or [SerializeField]) as the engine does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public static partial class JsonUtility
	{
		public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) return null;
			using var doc = JsonDocument.Parse(json);
			object target = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : Activator.CreateInstance(type, true);
			target = ReadObject(target, type, doc.RootElement, null);
			return target;
		}
		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			using var doc = JsonDocument.Parse(json);
			ReadObject(objectToOverwrite, objectToOverwrite.GetType(), doc.RootElement, null);
		}
		public static string ToJson(object obj) => ToJson(obj, false);
		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return "";
			var sb = new StringBuilder();
			WriteObject(sb, obj, 0);
			if (!prettyPrint) return sb.ToString();
			using var doc = JsonDocument.Parse(sb.ToString());
			return JsonSerializer.Serialize(doc.RootElement, new JsonSerializerOptions { WriteIndented = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
		}

		static IEnumerable<FieldInfo> SerializedFields(Type t)
		{
			bool engine = Engine.IsEngineType(t);
			return Engine.Fields(t).Where(f => Engine.IsSerialized(f, engine) && f.DeclaringType != typeof(Object));
		}
		static string JsonName(FieldInfo f) => f.Name.Contains("k__BackingField") ? f.Name.Substring(1, f.Name.IndexOf('>') - 1) : f.Name;

		/// <summary>Reads a JSON object into target's serialized fields; resolve turns a "@name" string into an object reference.</summary>
		internal static object ReadObject(object target, Type t, JsonElement e, Func<Type, string, object> resolve)
		{
			if (e.ValueKind != JsonValueKind.Object) return target;
			var fields = SerializedFields(t).GroupBy(JsonName).ToDictionary(g => g.Key, g => g.First());
			foreach (var p in e.EnumerateObject())
			{
				if (!fields.TryGetValue(p.Name, out var f)) continue;
				var cur = f.GetValue(target);
				f.SetValue(target, ReadValue(f.FieldType, p.Value, cur, resolve));
			}
			(target as ISerializationCallbackReceiver)?.OnAfterDeserialize();
			return target;
		}
		internal static object ReadValue(Type t, JsonElement e, object current, Func<Type, string, object> resolve)
		{
			if (e.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
			if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
			if (t.IsEnum)
			{
				if (e.ValueKind == JsonValueKind.String) return Enum.Parse(t, e.GetString(), true);
				return Enum.ToObject(t, e.GetInt64());
			}
			if (t == typeof(bool)) return e.ValueKind == JsonValueKind.True || (e.ValueKind == JsonValueKind.Number && e.GetInt32() != 0);
			if (t.IsPrimitive || t == typeof(decimal))
			{
				if (e.ValueKind == JsonValueKind.String) return Convert.ChangeType(e.GetString(), t, CultureInfo.InvariantCulture);
				if (t == typeof(float)) return e.GetSingle();
				if (t == typeof(double)) return e.GetDouble();
				if (t == typeof(char)) return (char)e.GetInt32();
				if (t == typeof(ulong)) return e.GetUInt64();
				return Convert.ChangeType(e.GetDecimal(), t, CultureInfo.InvariantCulture);
			}
			if (typeof(Object).IsAssignableFrom(t))
			{
				if (e.ValueKind == JsonValueKind.String && resolve != null) return resolve(t, e.GetString());
				// A sub-asset written in place (a ScriptableObject held by an asset, e.g. the tables of a master set, or an animator's controller).
				if (e.ValueKind == JsonValueKind.Object && (typeof(ScriptableObject).IsAssignableFrom(t) || t == typeof(RuntimeAnimatorController)) && !t.IsAbstract)
					return ReadObject(current ?? Engine.BlankAsset(t, t.Name), t, e, resolve);
				// A clip written in place in its controller, named by its "name".
				if (e.ValueKind == JsonValueKind.Object && typeof(Motion).IsAssignableFrom(t))
					return ReadObject(current ?? Engine.BlankAsset(t, e.TryGetProperty("name", out var n) ? n.GetString() : t.Name), t, e, resolve);
				return current;
			}
			if (t.IsArray)
			{
				var et = t.GetElementType();
				var items = e.EnumerateArray().Select(x => ReadValue(et, x, null, resolve)).ToArray();
				var a = Array.CreateInstance(et, items.Length);
				for (int i = 0; i < items.Length; i++) a.SetValue(items[i], i);
				return a;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var et = t.GetGenericArguments()[0];
				var l = (IList)Activator.CreateInstance(t);
				foreach (var x in e.EnumerateArray()) l.Add(ReadValue(et, x, null, resolve));
				return l;
			}
			if (e.ValueKind != JsonValueKind.Object) return current;
			var obj = current ?? (t.IsValueType ? Activator.CreateInstance(t) : CreateOrNull(t));
			if (obj == null) return null;
			return ReadObject(obj, t, e, resolve);
		}
		static object CreateOrNull(Type t)
		{
			// As the engine does, a class without a parameterless constructor is made without running one.
			try { return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); } catch { return null; }
		}

		static void WriteObject(StringBuilder sb, object obj, int depth)
		{
			(obj as ISerializationCallbackReceiver)?.OnBeforeSerialize();
			sb.Append('{');
			bool first = true;
			foreach (var f in SerializedFields(obj.GetType()))
			{
				var v = f.GetValue(obj);
				if (!Writable(f.FieldType)) continue;
				if (!first) sb.Append(',');
				first = false;
				WriteString(sb, JsonName(f));
				sb.Append(':');
				WriteValue(sb, v, f.FieldType, depth + 1);
			}
			sb.Append('}');
		}
		static bool Writable(Type t)
		{
			if (typeof(Delegate).IsAssignableFrom(t)) return false;
			if (t.IsGenericType && t.GetGenericTypeDefinition() != typeof(List<>)) return false;
			if (t.IsInterface) return false;
			return true;
		}
		static void WriteValue(StringBuilder sb, object v, Type t, int depth)
		{
			if (depth > 10) { sb.Append("{}"); return; }
			switch (v)
			{
				case null:
					if (t == typeof(string)) sb.Append("\"\"");
					else if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))) sb.Append("[]");
					else if (typeof(Object).IsAssignableFrom(t)) sb.Append("{\"instanceID\":0}");
					else if (t.IsClass && CreateOrNull(t) is object o) WriteObject(sb, o, depth);
					else sb.Append("{}");
					return;
				case string s: WriteString(sb, s); return;
				case bool b: sb.Append(b ? "true" : "false"); return;
				case Enum en: sb.Append(Convert.ToInt64(en).ToString(CultureInfo.InvariantCulture)); return;
				case float fl: sb.Append(fl.ToString("R", CultureInfo.InvariantCulture)); return;
				case double d: sb.Append(d.ToString("R", CultureInfo.InvariantCulture)); return;
				case char c: sb.Append((int)c); return;
				case Object uo: sb.Append("{\"instanceID\":").Append(uo.GetInstanceID()).Append('}'); return;
			}
			var vt = v.GetType();
			if (vt.IsPrimitive || v is decimal) { sb.Append(Convert.ToString(v, CultureInfo.InvariantCulture)); return; }
			if (v is IList list)
			{
				var et = vt.IsArray ? vt.GetElementType() : vt.GetGenericArguments().FirstOrDefault() ?? typeof(object);
				sb.Append('[');
				for (int i = 0; i < list.Count; i++) { if (i > 0) sb.Append(','); WriteValue(sb, list[i], et, depth + 1); }
				sb.Append(']');
				return;
			}
			WriteObject(sb, v, depth);
		}
		static void WriteString(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (var c in s)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					default:
						if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4")); else sb.Append(c);
						break;
				}
			}
			sb.Append('"');
		}
	}
}
