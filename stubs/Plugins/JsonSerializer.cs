// Stand-in for the backend client's JSON serializer: JSON text to and from Hashtable (objects), ArrayList (arrays),
// string, bool, long (whole numbers), double and null, on .NET's own JSON reader and writer. Malformed text
// decodes to null.
using System.Collections;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace HTTP
{
	public static class JsonSerializer
	{
		public static object Decode(string json)
		{
			try
			{
				using JsonDocument document = JsonDocument.Parse(json);
				return Read(document.RootElement);
			}
			catch (JsonException)
			{
				return null;
			}
		}

		public static string Encode(object value)
		{
			MemoryStream stream = new MemoryStream();
			using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				Write(writer, value);
			return Encoding.UTF8.GetString(stream.ToArray());
		}

		static object Read(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					Hashtable table = new Hashtable();
					foreach (JsonProperty property in element.EnumerateObject())
						table[property.Name] = Read(property.Value);
					return table;
				case JsonValueKind.Array:
					ArrayList list = new ArrayList();
					foreach (JsonElement item in element.EnumerateArray())
						list.Add(Read(item));
					return list;
				case JsonValueKind.String:
					return element.GetString();
				case JsonValueKind.Number:
					return element.TryGetInt64(out long whole) ? (object)whole : element.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}

		static void Write(Utf8JsonWriter writer, object value)
		{
			switch (value)
			{
				case null:
					writer.WriteNullValue();
					break;
				case string text:
					writer.WriteStringValue(text);
					break;
				case bool flag:
					writer.WriteBooleanValue(flag);
					break;
				case int or long:
					writer.WriteNumberValue(System.Convert.ToInt64(value));
					break;
				case float single:
					writer.WriteNumberValue(single);
					break;
				case double number:
					writer.WriteNumberValue(number);
					break;
				case IDictionary table:
					writer.WriteStartObject();
					foreach (DictionaryEntry entry in table)
					{
						writer.WritePropertyName(entry.Key.ToString());
						Write(writer, entry.Value);
					}
					writer.WriteEndObject();
					break;
				case IEnumerable list:
					writer.WriteStartArray();
					foreach (object item in list)
						Write(writer, item);
					writer.WriteEndArray();
					break;
				default:
					writer.WriteStringValue(value.ToString());
					break;
			}
		}
	}
}
