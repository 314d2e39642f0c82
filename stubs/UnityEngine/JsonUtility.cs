// Stand-in for Unity's JsonUtility: (de)serialises the public and [SerializeField] fields of [Serializable] types
// (numbers, bools, strings, enums, nested serializable classes, lists and arrays), as Unity does. Properties are
// left out, fields missing from the text keep their defaults, and a text that is not JSON throws.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static IEnumerable<FieldInfo> Fields(Type t)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                    yield return f;
        }

        public static T FromJson<T>(string json)
        {
            JsonElement root;
            try { root = JsonDocument.Parse(json).RootElement; }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
            // Any T is read here, including arrays, lists and plain values, while Unity's FromJson
            // accepts only JSON objects for a class or struct and throws for a top-level array.
            return (T)Read(typeof(T), root);
        }

        static object Read(Type t, JsonElement e)
        {
            if (e.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            if (t == typeof(bool)) return e.ValueKind == JsonValueKind.True || (e.ValueKind == JsonValueKind.Number && e.GetDouble() != 0);
            if (t.IsEnum) return Enum.ToObject(t, e.GetInt64());
            if (t.IsPrimitive) return Convert.ChangeType(e.ValueKind == JsonValueKind.String ? double.Parse(e.GetString(), CultureInfo.InvariantCulture) : e.GetDouble(), t, CultureInfo.InvariantCulture);
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type item = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(item));
                if (e.ValueKind == JsonValueKind.Array)
                    foreach (JsonElement x in e.EnumerateArray()) list.Add(Read(item, x));
                if (!t.IsArray) return list;
                Array a = Array.CreateInstance(item, list.Count);
                list.CopyTo(a, 0);
                return a;
            }
            object o = Activator.CreateInstance(t, true);
            if (e.ValueKind != JsonValueKind.Object) return o;
            foreach (FieldInfo f in Fields(t))
            {
                JsonElement v;
                if (e.TryGetProperty(f.Name, out v)) f.SetValue(o, Read(f.FieldType, v));
            }
            return o;
        }

        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return string.Empty;
            MemoryStream ms = new MemoryStream();
            using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                Write(w, obj.GetType(), obj);
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        static void Write(Utf8JsonWriter w, Type t, object v)
        {
            if (t == typeof(string)) { w.WriteStringValue((string)v ?? string.Empty); return; }
            if (t == typeof(bool)) { w.WriteBooleanValue((bool)v); return; }
            if (t.IsEnum) { w.WriteNumberValue(Convert.ToInt64(v)); return; }
            if (t == typeof(float)) { w.WriteNumberValue((float)v); return; }
            if (t == typeof(double)) { w.WriteNumberValue((double)v); return; }
            if (t.IsPrimitive) { w.WriteNumberValue(Convert.ToInt64(v)); return; }
            if (v is IList)
            {
                Type item = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                w.WriteStartArray();
                foreach (object x in (IList)v) Write(w, item, x);
                w.WriteEndArray();
                return;
            }
            w.WriteStartObject();
            if (v != null)
                foreach (FieldInfo f in Fields(t))
                {
                    w.WritePropertyName(f.Name);
                    Write(w, f.FieldType, f.GetValue(v));
                }
            w.WriteEndObject();
        }
    }
}
