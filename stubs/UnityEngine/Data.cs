// Stand-in for Unity's PlayerPrefs, Resources, TextAsset and JsonUtility (file-backed prefs, files beside the game, a small JSON mapper; not Unity's code).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    // In memory; loaded lazily from playerprefs.prefs in the current directory; Save writes it.
    public static class PlayerPrefs
    {
        private const string FileName = "playerprefs.prefs";
        private static Dictionary<string, object> values;

        private static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, object>();
                    if (File.Exists(FileName))
                    {
                        var raw = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FileName));
                        foreach (var kv in raw)
                        {
                            string v = kv.Value.Substring(2);
                            values[kv.Key] = kv.Value[0] == 'i' ? int.Parse(v, CultureInfo.InvariantCulture)
                                : kv.Value[0] == 'f' ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
                        }
                    }
                }
                return values;
            }
        }

        internal static void Reload()
        {
            values = null;
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value;
        public static void SetFloat(string key, float value) => Values[key] = value;
        public static void SetString(string key, string value) => Values[key] = value ?? "";

        public static void DeleteAll()
        {
            values = new Dictionary<string, object>();
            if (File.Exists(FileName))
            {
                File.Delete(FileName);
            }
        }

        /// <summary>
        /// Only this call writes the file here; Unity also writes prefs to disk on its own when the
        /// application quits.
        /// </summary>
        public static void Save()
        {
            var raw = new Dictionary<string, string>();
            foreach (var kv in Values)
            {
                raw[kv.Key] = kv.Value is int i ? "i:" + i.ToString(CultureInfo.InvariantCulture)
                    : kv.Value is float f ? "f:" + f.ToString("R", CultureInfo.InvariantCulture) : "s:" + kv.Value;
            }
            File.WriteAllText(FileName, JsonSerializer.Serialize(raw));
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    public static class Resources
    {
        // Resources/<path>.json or .txt beside the running assembly.
        public static T Load<T>(string path) where T : Object
        {
            // Any type that a TextAsset cannot be cast to gives null here, while Unity also loads
            // sprites, prefabs and other asset types from Resources.
            if (!typeof(T).IsAssignableFrom(typeof(TextAsset)))
            {
                return null;
            }
            // Only .json and .txt files are found here; Unity also loads text assets from other
            // extensions such as .xml, .csv and .bytes.
            foreach (var ext in new[] { ".json", ".txt" })
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
                if (File.Exists(file))
                {
                    return (T)(Object)new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
                }
            }
            return null;
        }
    }

    // Public fields and [SerializeField] fields (base classes first): numbers, strings, bools, enums, arrays, List<T>,
    // [Serializable] classes and structs. Engine object references are left out.
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return "";
            }
            var options = new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
            using (var stream = new MemoryStream())
            {
                using (var w = new Utf8JsonWriter(stream, options))
                {
                    // A top-level array or list is written as a JSON array here, while Unity's
                    // ToJson handles only objects and gives {} for an array.
                    Write(w, obj, obj.GetType());
                }
                return System.Text.Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public static T FromJson<T>(string json)
        {
            using (var doc = JsonDocument.Parse(json))
            {
                // Any target type is built here; Unity's FromJson throws for MonoBehaviour and
                // ScriptableObject types, which it fills only through FromJsonOverwrite.
                return (T)Read(doc.RootElement, typeof(T), null);
            }
        }

        private static IEnumerable<FieldInfo> Fields(Type type)
        {
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            foreach (var t in chain)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && Supported(f.FieldType))
                    {
                        yield return f;
                    }
                }
            }
        }

        private static Type ElementType(Type t)
        {
            if (t.IsArray && t.GetArrayRank() == 1)
            {
                return t.GetElementType();
            }
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
        }

        private static bool Supported(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string))
            {
                return true;
            }
            var e = ElementType(t);
            if (e != null)
            {
                return ElementType(e) == null && Supported(e);
            }
            // Engine object fields are left out here, while Unity's ToJson writes such a reference
            // as an object holding its instance ID.
            if (typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface)
            {
                return false;
            }
            return (t.IsValueType && t.Namespace == "UnityEngine") || t.IsDefined(typeof(SerializableAttribute), false)
                && !(t.Namespace ?? "").StartsWith("System", StringComparison.Ordinal);
        }

        private static void Write(Utf8JsonWriter w, object v, Type t)
        {
            if (t == typeof(string))
            {
                w.WriteStringValue((string)v ?? "");
            }
            else if (t == typeof(bool))
            {
                w.WriteBooleanValue((bool)v);
            }
            else if (t.IsEnum)
            {
                w.WriteNumberValue(Convert.ToInt64(v));
            }
            else if (t == typeof(float) || t == typeof(double))
            {
                double d = Convert.ToDouble(v);
                if (double.IsNaN(d) || double.IsInfinity(d))
                {
                    w.WriteNumberValue(0);
                }
                else if (t == typeof(float))
                {
                    w.WriteNumberValue((float)v);
                }
                else
                {
                    w.WriteNumberValue(d);
                }
            }
            else if (t.IsPrimitive)
            {
                w.WriteNumberValue(Convert.ToDecimal(v));
            }
            else if (ElementType(t) != null)
            {
                w.WriteStartArray();
                if (v != null)
                {
                    foreach (var item in (IEnumerable)v)
                    {
                        Write(w, item, ElementType(t));
                    }
                }
                w.WriteEndArray();
            }
            else
            {
                v = v ?? Create(t);
                w.WriteStartObject();
                foreach (var f in Fields(t))
                {
                    w.WritePropertyName(f.Name);
                    Write(w, f.GetValue(v), f.FieldType);
                }
                w.WriteEndObject();
            }
        }

        private static object Create(Type t)
        {
            return t.IsValueType ? Activator.CreateInstance(t) : Activator.CreateInstance(t, true);
        }

        private static object Read(JsonElement e, Type t, object existing)
        {
            if (e.ValueKind == JsonValueKind.Null)
            {
                return t.IsValueType ? Create(t) : null;
            }
            if (t == typeof(string))
            {
                return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            }
            if (t == typeof(bool))
            {
                return e.ValueKind == JsonValueKind.True || (e.ValueKind == JsonValueKind.Number && e.GetDouble() != 0);
            }
            if (t.IsEnum)
            {
                return Enum.ToObject(t, e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString()) : (object)e.GetInt64());
            }
            if (t.IsPrimitive)
            {
                double d = e.ValueKind == JsonValueKind.String ? double.Parse(e.GetString(), CultureInfo.InvariantCulture) : e.GetDouble();
                return t == typeof(float) || t == typeof(double) ? Convert.ChangeType(d, t) : Convert.ChangeType(Math.Round(d), t);
            }
            var elementType = ElementType(t);
            if (elementType != null)
            {
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType));
                if (e.ValueKind == JsonValueKind.Array)
                {
                    foreach (var item in e.EnumerateArray())
                    {
                        list.Add(Read(item, elementType, null));
                    }
                }
                if (!t.IsArray)
                {
                    return list;
                }
                var a = Array.CreateInstance(elementType, list.Count);
                list.CopyTo(a, 0);
                return a;
            }
            object target = existing ?? Create(t);
            if (e.ValueKind == JsonValueKind.Object)
            {
                foreach (var f in Fields(t))
                {
                    if (e.TryGetProperty(f.Name, out var fe))
                    {
                        f.SetValue(target, Read(fe, f.FieldType, f.GetValue(target)));
                    }
                }
            }
            return target;
        }
    }
}
