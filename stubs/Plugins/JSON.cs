// Stand-in for the JSON object plug-in the game saves its progress and reads its news with: the
// global class JSON, a set of named values (string, number, bool, enum, JSON, lists of them) that
// serializes to JSON text and parses it back. Enums are written by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

public class JSON
{
	private readonly Dictionary<string, object> fields = new Dictionary<string, object>();

	public object this[string fieldName]
	{
		get
		{
			object value;
			return fields.TryGetValue(fieldName, out value) ? value : null;
		}
		set { fields[fieldName] = value; }
	}

	public bool ContainsJSON(string fieldName)
	{
		return fields.ContainsKey(fieldName);
	}

	public string ToString(string fieldName)
	{
		object value = this[fieldName];
		if (value == null) return null;
		if (value is string s) return s;
		return Convert.ToString(value, CultureInfo.InvariantCulture);
	}

	public int ToInt(string fieldName)
	{
		object value = this[fieldName];
		if (value == null) return 0;
		if (value is Enum) return Convert.ToInt32(value);
		return Convert.ToInt32(value, CultureInfo.InvariantCulture);
	}

	public bool ToBoolean(string fieldName)
	{
		object value = this[fieldName];
		if (value == null) return false;
		return Convert.ToBoolean(value, CultureInfo.InvariantCulture);
	}

	public JSON ToJSON(string fieldName)
	{
		return this[fieldName] as JSON ?? new JSON();
	}

	public T[] ToArray<T>(string fieldName)
	{
		List<T> result = new List<T>();
		if (this[fieldName] is IEnumerable list && !(this[fieldName] is string))
		{
			foreach (object item in list)
			{
				if (item is T t)
					result.Add(t);
				else if (typeof(T) == typeof(string))
					result.Add((T)(object)Convert.ToString(item, CultureInfo.InvariantCulture));
				else
					result.Add((T)Convert.ChangeType(item, typeof(T), CultureInfo.InvariantCulture));
			}
		}
		return result.ToArray();
	}

	public string serialized
	{
		get
		{
			using (MemoryStream stream = new MemoryStream())
			{
				using (Utf8JsonWriter writer = new Utf8JsonWriter(stream))
				{
					Write(writer, this);
				}
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}
		set
		{
			fields.Clear();
			using (JsonDocument document = JsonDocument.Parse(value ?? "{}"))
			{
				if (document.RootElement.ValueKind != JsonValueKind.Object)
					throw new FormatException("JSON text is not an object");
				foreach (JsonProperty property in document.RootElement.EnumerateObject())
					fields[property.Name] = Read(property.Value);
			}
		}
	}

	private static void Write(Utf8JsonWriter writer, object value)
	{
		switch (value)
		{
			case null: writer.WriteNullValue(); break;
			case JSON json:
				writer.WriteStartObject();
				foreach (KeyValuePair<string, object> field in json.fields)
				{
					writer.WritePropertyName(field.Key);
					Write(writer, field.Value);
				}
				writer.WriteEndObject();
				break;
			case string s: writer.WriteStringValue(s); break;
			case bool b: writer.WriteBooleanValue(b); break;
			case Enum e: writer.WriteStringValue(e.ToString()); break;
			case int i: writer.WriteNumberValue(i); break;
			case long l: writer.WriteNumberValue(l); break;
			case float f: writer.WriteNumberValue(f); break;
			case double d: writer.WriteNumberValue(d); break;
			case IEnumerable list:
				writer.WriteStartArray();
				foreach (object item in list)
					Write(writer, item);
				writer.WriteEndArray();
				break;
			default:
				writer.WriteNumberValue(Convert.ToDouble(value, CultureInfo.InvariantCulture));
				break;
		}
	}

	private static object Read(JsonElement element)
	{
		switch (element.ValueKind)
		{
			case JsonValueKind.Object:
				JSON json = new JSON();
				foreach (JsonProperty property in element.EnumerateObject())
					json.fields[property.Name] = Read(property.Value);
				return json;
			case JsonValueKind.Array:
				List<object> list = new List<object>();
				foreach (JsonElement item in element.EnumerateArray())
					list.Add(Read(item));
				return list;
			case JsonValueKind.String: return element.GetString();
			case JsonValueKind.Number:
				if (element.TryGetInt32(out int i)) return i;
				if (element.TryGetInt64(out long l)) return l;
				return element.GetDouble();
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
			default: return null;
		}
	}
}
