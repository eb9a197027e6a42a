// Stand-in for Unity's PlayerPrefs (kept in a file under persistentDataPath) and JsonUtility (System.Text.Json).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> _values;
        private static string _loadedFrom;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        private static Dictionary<string, string> Values
        {
            get
            {
                if (_values != null && _loadedFrom == FilePath) return _values;
                _loadedFrom = FilePath;
                _values = File.Exists(FilePath)
                    ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                    : new Dictionary<string, string>();
                return _values;
            }
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static string GetString(string key) => Values.TryGetValue(key, out var value) ? value : "";

        public static void SetString(string key, string value) => Set(key, value);

        public static int GetInt(string key) => Values.TryGetValue(key, out var value) ? int.Parse(value) : 0;

        public static void SetInt(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));

        private static void Set(string key, string value)
        {
            Values[key] = value;
            // Every set writes the file at once here, whereas Unity's PlayerPrefs keep changes in
            // memory and write them to disk on PlayerPrefs.Save or when the application quits.
            Save();
        }

        private static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }

    /// <summary>Public and [SerializeField] fields, lists, arrays and nested classes; unknown names are ignored.</summary>
    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            using var document = JsonDocument.Parse(json);
            // A top-level JSON array is read into a list or array here, while Unity's JsonUtility
            // accepts only an object at the top level.
            return (T)Read(document.RootElement, typeof(T));
        }

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            using var stream = new MemoryStream();
            using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint }))
            {
                Write(writer, obj, obj.GetType());
            }

            return System.Text.Encoding.UTF8.GetString(stream.ToArray());
        }

        private static IEnumerable<FieldInfo> Fields(Type type) =>
            type.BaseType == null || type.BaseType == typeof(object)
                ? Declared(type)
                : Fields(type.BaseType).Concat(Declared(type));

        private static IEnumerable<FieldInfo> Declared(Type type) =>
            type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                .Where(Player.IsSerialized);

        private static Type ElementType(Type type) =>
            type.IsArray ? type.GetElementType() :
            type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;

        private static object Read(JsonElement e, Type type)
        {
            if (type == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            if (type == typeof(bool)) return e.GetBoolean();
            if (type.IsEnum) return Enum.ToObject(type, e.GetInt32());
            if (type.IsPrimitive) return Convert.ChangeType(e.GetDouble(), type, CultureInfo.InvariantCulture);
            var elementType = ElementType(type);
            if (elementType != null)
            {
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType));
                foreach (var item in e.EnumerateArray()) list.Add(Read(item, elementType));
                if (!type.IsArray) return list;
                var array = Array.CreateInstance(elementType, list.Count);
                list.CopyTo(array, 0);
                return array;
            }

            var obj = Activator.CreateInstance(type, true);
            foreach (var field in Fields(type))
            {
                if (e.TryGetProperty(field.Name, out var value) && value.ValueKind != JsonValueKind.Null)
                {
                    field.SetValue(obj, Read(value, field.FieldType));
                }
            }

            return obj;
        }

        private static void Write(Utf8JsonWriter writer, object value, Type type)
        {
            if (type == typeof(string)) writer.WriteStringValue((string)value ?? "");
            else if (type == typeof(bool)) writer.WriteBooleanValue((bool)value);
            else if (type.IsEnum) writer.WriteNumberValue(Convert.ToInt32(value));
            else if (type.IsPrimitive) writer.WriteRawValue(Convert.ToString(value, CultureInfo.InvariantCulture));
            else if (ElementType(type) is Type elementType)
            {
                writer.WriteStartArray();
                foreach (var item in (IEnumerable)value ?? Array.Empty<object>()) Write(writer, item, elementType);
                writer.WriteEndArray();
            }
            else
            {
                value ??= Activator.CreateInstance(type, true);
                writer.WriteStartObject();
                foreach (var field in Fields(type))
                {
                    writer.WritePropertyName(field.Name);
                    Write(writer, field.GetValue(value), field.FieldType);
                }

                writer.WriteEndObject();
            }
        }
    }
}
