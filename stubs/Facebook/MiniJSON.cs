// Stand-in for the MiniJSON bundled with the Facebook SDK: JSON text to Dictionary<string,object>, List<object>, string, long, double, bool, null and back.
using System.Collections.Generic;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Facebook.MiniJSON
{
	public static class Json
	{
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		// Answers null for text that is not JSON.
		public static object Deserialize(string json)
		{
			if (json == null)
				return null;
			try {
				using (var doc = JsonDocument.Parse(json))
					return ToObject(doc.RootElement);
			} catch (JsonException) {
				return null;
			}
		}

		public static string Serialize(object obj)
		{
			return JsonSerializer.Serialize(obj, options);
		}

		static object ToObject(JsonElement e)
		{
			switch (e.ValueKind) {
			case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => ToObject(p.Value));
			case JsonValueKind.Array: return e.EnumerateArray().Select(ToObject).ToList();
			case JsonValueKind.String: return e.GetString();
			case JsonValueKind.Number: return e.TryGetInt64(out long l) ? (object)l : e.GetDouble();
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
			default: return null;
			}
		}
	}
}
