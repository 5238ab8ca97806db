using System.Collections.Generic;
using System.Text.Json;

namespace LanbeTia.Unity.Json
{
	/// <summary>
	/// Reads JSON text into JsonObjects. The text is tokenised by System.Text.Json.
	/// </summary>
	public static class JsonDecoder
	{
		/// <summary>
		/// Parses one JSON document; throws a JsonException when the text is not JSON.
		/// </summary>
		public static JsonObject Decode(string text)
		{
			using (var document = JsonDocument.Parse(text))
			{
				return Convert(document.RootElement);
			}
		}

		private static JsonObject Convert(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					var dict = new Dictionary<string, JsonObject>();
					foreach (var property in element.EnumerateObject())
					{
						// A repeated key keeps its last value.
						dict[property.Name] = Convert(property.Value);
					}
					return new JsonObject(dict);

				case JsonValueKind.Array:
					var list = new List<JsonObject>(element.GetArrayLength());
					foreach (var item in element.EnumerateArray())
					{
						list.Add(Convert(item));
					}
					return new JsonObject(list);

				case JsonValueKind.String:
					return new JsonObject(element.GetString());

				case JsonValueKind.Number:
					// Whole numbers stay whole so large values such as DateTime ticks keep every digit.
					long whole;
					if (element.TryGetInt64(out whole))
					{
						return new JsonObject(whole);
					}
					return new JsonObject(element.GetDouble());

				case JsonValueKind.True:
					return new JsonObject(true);

				case JsonValueKind.False:
					return new JsonObject(false);

				default:
					return new JsonObject();
			}
		}
	}
}
