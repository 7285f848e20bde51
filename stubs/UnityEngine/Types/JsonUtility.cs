// Stand-in for UnityEngine.JsonUtility (Unity engine API), written for this port: Unity's serialization
// rules (public or [SerializeField] fields, no properties, [Serializable] nested classes, arrays and
// List<T>, enums as ints, null strings/objects written as ""/empty objects), over System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static string ToJson(object obj, bool prettyPrint = false)
        {
            if (obj == null)
                return "";
            using var ms = new MemoryStream();
            using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint }))
                WriteObject(w, obj, obj.GetType());
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        // an empty text gives null; a broken one throws ArgumentException, as Unity
        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
                return default;
            JsonDocument doc;
            try { doc = JsonDocument.Parse(json); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
            // For a T derived from UnityEngine.Object this stub makes a new instance through
            // Activator and fills its fields; Unity's FromJson throws ArgumentException for such
            // types and expects FromJsonOverwrite instead.
            using (doc)
                return (T)ReadValue(doc.RootElement, typeof(T), null);
        }

        // the fields Unity serializes, base class fields first
        static IEnumerable<FieldInfo> SerializedFields(Type t)
        {
            var chain = new List<Type>();
            for (; t != null && t != typeof(object); t = t.BaseType)
                chain.Insert(0, t);
            foreach (var c in chain)
                foreach (var f in c.GetFields(Fields | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute))
                        && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && IsSupported(f.FieldType))
                        yield return f;
        }

        static bool IsComposite(Type t) =>
            !t.IsPrimitive && !t.IsEnum && t != typeof(string) && !typeof(Object).IsAssignableFrom(t)
            && (t.IsDefined(typeof(SerializableAttribute), false) || (t.IsValueType && t.Namespace == "UnityEngine")) && !typeof(IEnumerable).IsAssignableFrom(t);

        static Type ElementType(Type t) =>
            t.IsArray ? t.GetElementType()
            : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        static bool IsSupported(Type t)
        {
            Type e = ElementType(t);
            if (e != null)
                return ElementType(e) == null && IsSupported(e);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || IsComposite(t);
        }

        static void WriteObject(Utf8JsonWriter w, object obj, Type t)
        {
            w.WriteStartObject();
            foreach (var f in SerializedFields(t))
            {
                w.WritePropertyName(f.Name);
                WriteValue(w, f.GetValue(obj), f.FieldType);
            }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, object v, Type t)
        {
            Type e = ElementType(t);
            if (e != null)
            {
                w.WriteStartArray();
                if (v != null)
                    foreach (var item in (IEnumerable)v)
                        WriteValue(w, item, e);
                w.WriteEndArray();
            }
            else if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
            else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
            else if (t == typeof(float)) w.WriteNumberValue((float)v);
            else if (t == typeof(double)) w.WriteNumberValue((double)v);
            else if (t == typeof(char)) w.WriteNumberValue((char)v);
            else if (t.IsEnum || t.IsPrimitive) w.WriteNumberValue(Convert.ToDecimal(v));
            else WriteObject(w, v ?? Activator.CreateInstance(t, true), t);
        }

        static void ReadFields(JsonElement el, object obj)
        {
            foreach (var f in SerializedFields(obj.GetType()))
                if (el.TryGetProperty(f.Name, out var v))
                    f.SetValue(obj, ReadValue(v, f.FieldType, f.GetValue(obj)));
        }

        static object ReadValue(JsonElement v, Type t, object current)
        {
            Type e = ElementType(t);
            if (e != null)
            {
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(e));
                if (v.ValueKind == JsonValueKind.Array)
                    foreach (var item in v.EnumerateArray())
                        list.Add(ReadValue(item, e, null));
                if (!t.IsArray)
                    return list;
                var arr = Array.CreateInstance(e, list.Count);
                list.CopyTo(arr, 0);
                return arr;
            }
            if (t == typeof(string))
                return v.ValueKind == JsonValueKind.String ? v.GetString() : v.ValueKind == JsonValueKind.Null ? "" : v.GetRawText();
            if (t == typeof(bool))
                return v.ValueKind == JsonValueKind.True || (v.ValueKind == JsonValueKind.Number && v.GetDouble() != 0);
            if (t.IsPrimitive || t.IsEnum)
            {
                double d = v.ValueKind == JsonValueKind.Number ? v.GetDouble()
                    : v.ValueKind == JsonValueKind.String && double.TryParse(v.GetString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var p) ? p : 0;
                if (t.IsEnum)
                    return Enum.ToObject(t, (long)d);
                if (t == typeof(float) || t == typeof(double))
                    return Convert.ChangeType(d, t);
                // integers from their exact text where possible (longs beyond a double's precision)
                if (v.ValueKind == JsonValueKind.Number && v.TryGetInt64(out long l))
                    return Convert.ChangeType(l, t);
                return Convert.ChangeType(Math.Truncate(d), t);
            }
            object obj = current ?? Activator.CreateInstance(t, true);
            if (v.ValueKind == JsonValueKind.Object)
            {
                if (t.IsValueType)
                {
                    object boxed = obj;
                    ReadFields(v, boxed);
                    return boxed;
                }
                ReadFields(v, obj);
            }
            return obj;
        }
    }
}
