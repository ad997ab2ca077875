// Stand-in for the engine: JsonUtility, the engine's field rules (public and [SerializeField] fields, no properties) over System.Text.Json.
using System;
using System.Collections;
using System.Collections.Concurrent;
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
        static readonly ConcurrentDictionary<Type, FieldInfo[]> fields = new ConcurrentDictionary<Type, FieldInfo[]>();
        static readonly CultureInfo I = CultureInfo.InvariantCulture;
        const NumberStyles F = NumberStyles.Float;

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var ms = new MemoryStream();
            using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                WriteObject(w, obj, obj.GetType(), 0);
            return Encoding.UTF8.GetString(ms.ToArray());
        }
        /// <summary>Empty text gives null; invalid text or anything but an object throws ArgumentException.</summary>
        public static T FromJson<T>(string json) => FromJson(json, typeof(T)) is T t ? t : default;
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException($"Cannot deserialize JSON to new instances of type '{type.Name}.'");
            var o = Create(type);
            FromJsonOverwrite(json, o);
            return o;
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            JsonDocument d;
            try { d = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
            using (d)
            {
                if (d.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
                Fill(objectToOverwrite, d.RootElement);
            }
        }

        /// <summary>Fields the engine writes: instance, not readonly, public or [SerializeField], not [NonSerialized], of a type it can write; base class first.</summary>
        static FieldInfo[] Fields(Type t) => fields.GetOrAdd(t, ty =>
        {
            var chain = new List<Type>();
            for (var b = ty; b != null && b != typeof(object); b = b.BaseType) chain.Insert(0, b);
            return chain.Where(b => !(b.Assembly == typeof(Object).Assembly && typeof(Object).IsAssignableFrom(b)))
                .SelectMany(b => b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Supported(f.FieldType, false)).ToArray();
        });
        static Type Elem(Type t) => t.IsArray ? (t.GetArrayRank() == 1 ? t.GetElementType() : typeof(void))
            : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
        static bool Supported(Type t, bool inList)
        {
            if (t.IsPrimitive) return t != typeof(IntPtr) && t != typeof(UIntPtr);
            if (t == typeof(string) || t.IsEnum || typeof(Object).IsAssignableFrom(t)) return true;
            var e = Elem(t);
            if (e != null) return !inList && Supported(e, true) && Elem(e) == null;
            return !t.IsAbstract && !t.IsInterface && !t.ContainsGenericParameters && !typeof(Delegate).IsAssignableFrom(t)
                && (t.IsValueType && t.Namespace == "UnityEngine" || t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System"));
        }
        static object Create(Type t) => t.IsValueType ? Activator.CreateInstance(t)
            : t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) is ConstructorInfo c
                ? c.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);

        static void WriteObject(Utf8JsonWriter w, object v, Type t, int depth)
        {
            w.WriteStartObject();
            if (depth <= 10)
            {
                v ??= Create(t);
                foreach (var f in Fields(t)) { w.WritePropertyName(f.Name); Write(w, f.GetValue(v), f.FieldType, depth + 1); }
            }
            w.WriteEndObject();
        }
        static void Write(Utf8JsonWriter w, object v, Type t, int depth)
        {
            if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
            else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
            else if (t == typeof(float) || t == typeof(double))
            {
                var d = Convert.ToDouble(v);
                if (double.IsFinite(d)) { if (t == typeof(float)) w.WriteNumberValue((float)v); else w.WriteNumberValue(d); }
                else w.WriteStringValue(d.ToString(I));
            }
            else if (t == typeof(ulong)) w.WriteNumberValue((ulong)v);
            else if (t.IsPrimitive || t.IsEnum) w.WriteNumberValue(Convert.ToInt64(v, I));
            else if (typeof(Object).IsAssignableFrom(t))
            {
                w.WriteStartObject();
                w.WriteNumber("instanceID", v is Object o && o ? o.GetInstanceID() : 0);
                w.WriteEndObject();
            }
            else if (Elem(t) is Type e)
            {
                w.WriteStartArray();
                if (v != null) foreach (var x in (IList)v) Write(w, x, e, depth);
                w.WriteEndArray();
            }
            else WriteObject(w, v, t, depth);
        }

        static void Fill(object o, JsonElement e)
        {
            foreach (var f in Fields(o.GetType()))
                if (e.TryGetProperty(f.Name, out var v) && Read(v, f.FieldType, f.GetValue(o), out var r)) f.SetValue(o, r);
        }
        /// <summary>Reads a value for a field of type t; false leaves the field as it was. Lenient: numbers in strings, numbers into text.</summary>
        static bool Read(JsonElement v, Type t, object cur, out object r)
        {
            r = null;
            var k = v.ValueKind;
            var s = k == JsonValueKind.String ? v.GetString()
                : k == JsonValueKind.Number || k == JsonValueKind.True || k == JsonValueKind.False ? v.GetRawText() : null;
            if (t == typeof(string)) return (r = s) != null;
            if (t == typeof(bool))
            {
                if (bool.TryParse(s, out var b)) r = b;
                else if (decimal.TryParse(s, F, I, out var m)) r = m != 0;
                return r != null;
            }
            if (t.IsEnum && s != null && Enum.TryParse(t, s, true, out r)) return true;
            if (t.IsPrimitive || t.IsEnum)
            {
                var u = t.IsEnum ? Enum.GetUnderlyingType(t) : t;
                try
                {
                    if (u == typeof(float) || u == typeof(double))
                    {
                        if (!double.TryParse(s, F, I, out var d)) return false;
                        r = u == typeof(float) ? (object)(float)d : d;
                        return true;
                    }
                    if (!decimal.TryParse(s, F, I, out var m)) return false;
                    r = Convert.ChangeType(decimal.Truncate(m), u, I);
                    if (t.IsEnum) r = Enum.ToObject(t, r);
                    return true;
                }
                catch { r = null; return false; }
            }
            if (typeof(Object).IsAssignableFrom(t)) return false;
            var e = Elem(t);
            if (e != null)
            {
                if (k != JsonValueKind.Array) return false;
                var items = v.EnumerateArray().Select(x => Read(x, e, null, out var o) ? o : e == typeof(string) || typeof(Object).IsAssignableFrom(e) ? null : Create(e)).ToList();
                if (t.IsArray) { var a = Array.CreateInstance(e, items.Count); for (var i = 0; i < items.Count; i++) a.SetValue(items[i], i); r = a; }
                else { var l = (IList)Activator.CreateInstance(t); foreach (var x in items) l.Add(x); r = l; }
                return true;
            }
            if (k != JsonValueKind.Object) return false;
            r = cur ?? Create(t);
            Fill(r, v);
            return true;
        }
    }
}
