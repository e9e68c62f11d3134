// Stand-in for Unity's JsonUtility, written for this project: public (and [SerializeField]) fields, enums as
// numbers, nested [Serializable] classes, arrays and lists; a class without a parameterless constructor still
// loads; bad JSON throws ArgumentException, as Unity's does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine {
    public static class JsonUtility {
        /// <summary>
        /// Writes only the compact form; Unity also offers ToJson(obj, prettyPrint).
        /// </summary>
        public static string ToJson(object obj) {
            if (obj == null) return "";
            MemoryStream stream = new MemoryStream();
            using (Utf8JsonWriter writer = new Utf8JsonWriter(stream)) {
                WriteObject(writer, obj);
            }
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        public static T FromJson<T>(string json) {
            try {
                using (JsonDocument doc = JsonDocument.Parse(json)) {
                    if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
                    return (T)ReadObject(doc.RootElement, typeof(T));
                }
            } catch (JsonException e) {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            } catch (InvalidOperationException e) {
                throw new ArgumentException("JSON value of the wrong kind: " + e.Message, e);
            } catch (FormatException e) {
                throw new ArgumentException("JSON number out of range: " + e.Message, e);
            }
        }

        static void WriteObject(Utf8JsonWriter w, object obj) {
            w.WriteStartObject();
            foreach (FieldInfo f in Host.SerializedFields(obj.GetType())) {
                w.WritePropertyName(f.Name);
                WriteValue(w, f.GetValue(obj), f.FieldType);
            }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, object value, Type type) {
            if (type.IsEnum) w.WriteNumberValue(Convert.ToInt64(value));
            else if (type == typeof(bool)) w.WriteBooleanValue((bool)value);
            else if (type == typeof(string)) w.WriteStringValue((string)value ?? "");
            else if (type == typeof(float)) w.WriteNumberValue((float)value);
            else if (type == typeof(double)) w.WriteNumberValue((double)value);
            else if (type.IsPrimitive) w.WriteNumberValue(Convert.ToInt64(value));
            else if (typeof(IList).IsAssignableFrom(type)) {
                w.WriteStartArray();
                if (value != null) {
                    foreach (object item in (IList)value) WriteValue(w, item, ElementType(type));
                }
                w.WriteEndArray();
            } else if (value == null) {
                // A null nested object is written as {}, where Unity writes a default instance
                // with all its fields.
                w.WriteStartObject();
                w.WriteEndObject();
            } else WriteObject(w, value);
        }

        static Type ElementType(Type listType) {
            return listType.IsArray ? listType.GetElementType() : listType.GetGenericArguments()[0];
        }

        static object ReadObject(JsonElement e, Type type) {
            object obj = Host.NewSerializable(type);
            foreach (FieldInfo f in Host.SerializedFields(type)) {
                JsonElement value;
                if (e.TryGetProperty(f.Name, out value)) f.SetValue(obj, ReadValue(value, f.FieldType));
            }
            return obj;
        }

        static object ReadValue(JsonElement e, Type type) {
            if (type.IsEnum) return Enum.ToObject(type, e.GetInt64());
            if (type == typeof(bool)) return e.GetBoolean();
            if (type == typeof(string)) return e.GetString();
            if (type == typeof(float)) return e.GetSingle();
            if (type == typeof(double)) return e.GetDouble();
            if (type.IsPrimitive) return Convert.ChangeType(e.GetInt64(), type);
            if (typeof(IList).IsAssignableFrom(type)) {
                Type element = ElementType(type);
                List<object> items = new List<object>();
                foreach (JsonElement item in e.EnumerateArray()) items.Add(ReadValue(item, element));
                IList list = type.IsArray ? (IList)Array.CreateInstance(element, items.Count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < items.Count; i++) {
                    if (type.IsArray) list[i] = items[i];
                    else list.Add(items[i]);
                }
                return list;
            }
            if (e.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON object expected for " + type.Name);
            return ReadObject(e, type);
        }
    }
}
