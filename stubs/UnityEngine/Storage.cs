// Stand-in for the engine's storage (UnityEngine): PlayerPrefs in a file, Resources from the folder beside the game, JsonUtility over System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>Kept in Engine.DataPath/PlayerPrefs.json, written on every change; a new DataPath reads its own file.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;

        static string FilePath { get { return Path.Combine(Engine.DataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                string file = FilePath;
                if (loadedFrom != file)
                {
                    loadedFrom = file;
                    values = File.Exists(file)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file))
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out var v) ? v : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value ?? "";
            // In this stub every change is written to the file at once, while Unity's PlayerPrefs
            // keeps changes in memory until PlayerPrefs.Save or a normal quit.
            Write();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Write();
        }

        static void Write()
        {
            var v = Values;
            Directory.CreateDirectory(Engine.DataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(v));
        }
    }

    public sealed class TextAsset : Object
    {
        internal string content;

        public string text { get { return content; } }
    }

    /// <summary>
    /// Files under AppContext.BaseDirectory/Resources, path without extension. Text comes as TextAsset; art
    /// (Sprite, Texture, AudioClip, Material) is a blank placeholder named after the file; prefabs are not found.
    /// </summary>
    public static class Resources
    {
        static readonly Dictionary<(Type, string), Object> cache = new Dictionary<(Type, string), Object>();

        static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var list = new List<T>();
            string dir = Path.Combine(Root, path);
            if (Directory.Exists(dir))
            {
                var files = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
                Array.Sort(files, StringComparer.Ordinal);
                foreach (var f in files)
                {
                    string rel = Path.GetRelativePath(Root, f).Replace('\\', '/');
                    var o = Load(rel.Substring(0, rel.Length - Path.GetExtension(rel).Length), typeof(T));
                    if (o != null)
                        list.Add((T)o);
                }
            }
            return list.ToArray();
        }

        static Object Load(string path, Type type)
        {
            if (cache.TryGetValue((type, path), out var hit))
                return hit;
            string name = Path.GetFileName(path);
            Object o = null;
            // Here a Sprite, Texture, AudioClip or Material request gives a new placeholder even
            // when no file exists at the path, while Unity's Resources.Load returns null for a
            // missing asset. A GameObject request always gives null here, while Unity loads
            // prefabs.
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                string dir = Path.GetDirectoryName(Path.Combine(Root, path));
                string[] files = Directory.Exists(dir) ? Directory.GetFiles(dir, name + ".*") : new string[0];
                if (files.Length > 0)
                    o = new TextAsset { objName = name, content = File.ReadAllText(files[0]) };
            }
            else if (type == typeof(Sprite))
                o = new Sprite { objName = name };
            else if (type == typeof(Texture) || type == typeof(Texture2D))
                o = new Texture2D(1, 1) { objName = name };
            else if (type == typeof(AudioClip))
                o = new AudioClip { objName = name };
            else if (type == typeof(Material))
                o = new Material { objName = name };
            if (o != null)
                cache[(type, path)] = o;
            return o;
        }
    }

    /// <summary>
    /// Public fields in declaration order, base class fields first; null strings as "", null lists and arrays as [],
    /// UnityEngine.Object fields skipped. FromJson constructs T, then sets the fields present.
    /// </summary>
    public static class JsonUtility
    {
        const int MaxDepth = 10;

        public static string ToJson(object obj)
        {
            if (obj == null)
                return "";
            var ms = new MemoryStream();
            using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                Write(w, obj, obj.GetType(), 0);
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        public static T FromJson<T>(string json)
        {
            object obj = New(typeof(T));
            using (var doc = JsonDocument.Parse(json))
                Fill(obj, doc.RootElement, 0);
            return (T)obj;
        }

        /// <summary>
        /// Only public fields are taken here. Unity's JsonUtility also serializes private fields
        /// marked SerializeField, and it takes a field of a custom class only when that class is
        /// marked Serializable, which Supported does not check.
        /// </summary>
        static List<FieldInfo> Fields(Type type)
        {
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                chain.Insert(0, t);
            var list = new List<FieldInfo>();
            foreach (var t in chain)
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && Supported(f.FieldType))
                        list.Add(f);
            return list;
        }

        static bool Supported(Type t)
        {
            if (t.IsArray)
                return t.GetArrayRank() == 1 && Supported(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return Supported(t.GetGenericArguments()[0]);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string))
                return t != typeof(IntPtr) && t != typeof(UIntPtr);
            return !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface
                && !t.IsGenericType && !t.IsPointer && t.Assembly != typeof(object).Assembly;
        }

        static object New(Type t)
        {
            if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            return RuntimeHelpers.GetUninitializedObject(t);
        }

        static void Write(Utf8JsonWriter w, object v, Type t, int depth)
        {
            if (t == typeof(string))
                w.WriteStringValue((string)v ?? "");
            else if (t == typeof(bool))
                w.WriteBooleanValue((bool)v);
            else if (t == typeof(float) || t == typeof(double))
            {
                double d = Convert.ToDouble(v);
                if (t == typeof(float))
                    w.WriteNumberValue(double.IsFinite(d) ? (float)v : 0f);
                else
                    w.WriteNumberValue(double.IsFinite(d) ? d : 0d);
            }
            else if (t == typeof(ulong))
                w.WriteNumberValue((ulong)v);
            else if (t.IsPrimitive || t.IsEnum)
                w.WriteNumberValue(Convert.ToInt64(v));
            else if (t.IsArray || t.IsGenericType)
            {
                var element = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                w.WriteStartArray();
                if (v != null)
                    foreach (var item in (IList)v)
                        Write(w, item, element, depth);
                w.WriteEndArray();
            }
            else
            {
                w.WriteStartObject();
                if (depth < MaxDepth)
                {
                    v = v ?? (t.IsValueType ? Activator.CreateInstance(t) : RuntimeHelpers.GetUninitializedObject(t));
                    foreach (var f in Fields(t))
                    {
                        w.WritePropertyName(f.Name);
                        Write(w, f.GetValue(v), f.FieldType, depth + 1);
                    }
                }
                w.WriteEndObject();
            }
        }

        static void Fill(object obj, JsonElement e, int depth)
        {
            if (e.ValueKind != JsonValueKind.Object || depth > MaxDepth)
                return;
            foreach (var f in Fields(obj.GetType()))
                if (e.TryGetProperty(f.Name, out var p))
                    f.SetValue(obj, Read(p, f.FieldType, f.GetValue(obj), depth));
        }

        static object Read(JsonElement e, Type t, object existing, int depth)
        {
            try
            {
                switch (e.ValueKind)
                {
                    case JsonValueKind.String:
                        if (t == typeof(string))
                            return e.GetString();
                        if (t.IsEnum)
                            return Enum.Parse(t, e.GetString());
                        return existing;
                    case JsonValueKind.Number:
                        if (t == typeof(string))
                            return e.GetRawText();
                        if (t.IsEnum)
                            return Enum.ToObject(t, e.TryGetInt64(out long n) ? n : (long)e.GetDouble());
                        if (t == typeof(float) || t == typeof(double))
                            return Convert.ChangeType(e.GetDouble(), t);
                        if (t == typeof(bool))
                            return e.GetDouble() != 0;
                        if (t == typeof(ulong))
                            return e.GetUInt64();
                        if (t.IsPrimitive)
                            return Convert.ChangeType(e.TryGetInt64(out long l) ? l : (long)e.GetDouble(), t);
                        return existing;
                    case JsonValueKind.True:
                    case JsonValueKind.False:
                        return t == typeof(bool) ? e.GetBoolean() : existing;
                    case JsonValueKind.Array:
                        if (!t.IsArray && !t.IsGenericType)
                            return existing;
                        var element = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                        var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                        foreach (var item in e.EnumerateArray())
                            list.Add(Read(item, element, element.IsValueType ? Activator.CreateInstance(element) : null, depth + 1));
                        if (!t.IsArray)
                            return list;
                        var array = Array.CreateInstance(element, list.Count);
                        list.CopyTo(array, 0);
                        return array;
                    case JsonValueKind.Object:
                        if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsArray || t.IsGenericType)
                            return existing;
                        var obj = existing ?? New(t);
                        Fill(obj, e, depth + 1);
                        return obj;
                    default:
                        return t.IsValueType ? existing : null;
                }
            }
            catch (FormatException)
            {
                return existing;
            }
            catch (OverflowException)
            {
                return existing;
            }
        }
    }
}
