// Stand-in for the Prime31 plugins' JSON helper (Prime31.Json): the parsing and writing are handed
// to System.Text.Json. decode gives JsonObject (a Dictionary<string, object>), JsonArray (a
// List<object>), string, long (whole numbers), double, bool or null; decode<T> maps that onto T
// (dictionaries, lists, arrays, numbers, enums, and the public fields of plain classes); encode
// writes dictionaries, lists, primitives and the public fields of plain objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Prime31
{
	/// <summary>JSON decode and encode, as the Prime31 plugins provide them.</summary>
	public static class Json
	{
		static readonly JsonWriterOptions ms_WriterOptions = new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		/// <summary>The value the JSON text holds; null for empty text. Malformed text throws.</summary>
		public static object decode(string json)
		{
			if (string.IsNullOrWhiteSpace(json))
			{
				return null;
			}
			using (JsonDocument doc = JsonDocument.Parse(json))
			{
				return FromElement(doc.RootElement);
			}
		}

		/// <summary>The JSON text decoded into a T.</summary>
		public static T decode<T>(string json)
		{
			return (T)ConvertTo(decode(json), typeof(T));
		}

		/// <summary>The JSON text of a value.</summary>
		public static string encode(object obj)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, ms_WriterOptions))
				{
					Write(writer, obj);
				}
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		static object FromElement(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					JsonObject obj = new JsonObject();
					foreach (JsonProperty property in element.EnumerateObject())
					{
						obj[property.Name] = FromElement(property.Value);
					}
					return obj;
				case JsonValueKind.Array:
					JsonArray array = new JsonArray();
					foreach (JsonElement item in element.EnumerateArray())
					{
						array.Add(FromElement(item));
					}
					return array;
				case JsonValueKind.String:
					return element.GetString();
				case JsonValueKind.Number:
					long lValue;
					if (element.TryGetInt64(out lValue))
					{
						return lValue;
					}
					return element.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}

		static object ConvertTo(object value, Type type)
		{
			if (value == null)
			{
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			}
			if (type.IsInstanceOfType(value))
			{
				return value;
			}
			Type underlying = Nullable.GetUnderlyingType(type);
			if (underlying != null)
			{
				return ConvertTo(value, underlying);
			}
			if (type.IsEnum)
			{
				string sName = value as string;
				return sName != null ? Enum.Parse(type, sName) : Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
			}
			if (type == typeof(string))
			{
				return Convert.ToString(value, CultureInfo.InvariantCulture);
			}
			if (type.IsPrimitive || type == typeof(decimal))
			{
				return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
			}
			if (type.IsArray)
			{
				IList list = (IList)value;
				Array array = Array.CreateInstance(type.GetElementType(), list.Count);
				for (int i = 0; i < list.Count; i++)
				{
					array.SetValue(ConvertTo(list[i], type.GetElementType()), i);
				}
				return array;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList result = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
				{
					result.Add(ConvertTo(item, type.GetGenericArguments()[0]));
				}
				return result;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
			{
				IDictionary result = (IDictionary)Activator.CreateInstance(type);
				Type[] args = type.GetGenericArguments();
				foreach (KeyValuePair<string, object> entry in (JsonObject)value)
				{
					result[ConvertTo(entry.Key, args[0])] = ConvertTo(entry.Value, args[1]);
				}
				return result;
			}
			JsonObject fields = value as JsonObject;
			if (fields == null)
			{
				throw new InvalidCastException("Json: cannot decode " + value.GetType().Name + " as " + type.Name);
			}
			object instance = Activator.CreateInstance(type, true);
			foreach (KeyValuePair<string, object> entry in fields)
			{
				FieldInfo field = type.GetField(entry.Key, BindingFlags.Instance | BindingFlags.Public);
				if (field != null)
				{
					field.SetValue(instance, ConvertTo(entry.Value, field.FieldType));
				}
			}
			return instance;
		}

		static void Write(Utf8JsonWriter writer, object value)
		{
			if (value == null)
			{
				writer.WriteNullValue();
			}
			else if (value is string || value is char)
			{
				writer.WriteStringValue(value.ToString());
			}
			else if (value is bool)
			{
				writer.WriteBooleanValue((bool)value);
			}
			else if (value is float)
			{
				writer.WriteNumberValue((float)value);
			}
			else if (value is double)
			{
				writer.WriteNumberValue((double)value);
			}
			else if (value is decimal)
			{
				writer.WriteNumberValue((decimal)value);
			}
			else if (value is ulong)
			{
				writer.WriteNumberValue((ulong)value);
			}
			else if (value is Enum || value is IConvertible && value.GetType().IsPrimitive)
			{
				writer.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
			}
			else if (value is IDictionary)
			{
				writer.WriteStartObject();
				foreach (DictionaryEntry entry in (IDictionary)value)
				{
					writer.WritePropertyName(Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
					Write(writer, entry.Value);
				}
				writer.WriteEndObject();
			}
			else if (value is IEnumerable)
			{
				writer.WriteStartArray();
				foreach (object item in (IEnumerable)value)
				{
					Write(writer, item);
				}
				writer.WriteEndArray();
			}
			else
			{
				writer.WriteStartObject();
				foreach (FieldInfo field in value.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
				{
					writer.WritePropertyName(field.Name);
					Write(writer, field.GetValue(value));
				}
				writer.WriteEndObject();
			}
		}
	}
}
