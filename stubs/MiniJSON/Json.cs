// Stand-in for MiniJSON: Deserialize parses with System.Text.Json into dictionaries, lists, strings, longs, doubles and bools.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		/// <summary>Objects become Dictionary&lt;string, object&gt;, arrays List&lt;object&gt;, whole numbers long;
		/// text that is not JSON gives null.</summary>
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(json))
					return Convert(doc.RootElement);
			}
			catch (JsonException)
			{
				return null;
			}
		}

		static object Convert(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> d = new Dictionary<string, object>();
					foreach (JsonProperty p in e.EnumerateObject()) d[p.Name] = Convert(p.Value);
					return d;
				case JsonValueKind.Array:
					return e.EnumerateArray().Select(Convert).ToList();
				case JsonValueKind.String:
					return e.GetString();
				case JsonValueKind.Number:
					return e.TryGetInt64(out long l) ? l : (object)e.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}
	}
}
