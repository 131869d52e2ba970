// Stand-in for MiniJSON, the small JSON class of the Unity community wiki: objects decode to Hashtable,
// arrays to ArrayList, numbers to double; the parsing and writing are handed on to System.Text.Json.
using System.Collections;
using System.Text.Json;

public class MiniJSON
{
	// Null for text that is not JSON.
	public static object jsonDecode (string json)
	{
		try {
			using (JsonDocument document = JsonDocument.Parse (json)) return Decode (document.RootElement);
		} catch (JsonException) {
			return null;
		}
	}

	static object Decode (JsonElement e)
	{
		switch (e.ValueKind) {
		case JsonValueKind.Object:
			Hashtable table = new Hashtable ();
			foreach (JsonProperty p in e.EnumerateObject ()) table [p.Name] = Decode (p.Value);
			return table;
		case JsonValueKind.Array:
			ArrayList list = new ArrayList ();
			foreach (JsonElement item in e.EnumerateArray ()) list.Add (Decode (item));
			return list;
		case JsonValueKind.String:
			return e.GetString ();
		case JsonValueKind.Number:
			return e.GetDouble ();
		case JsonValueKind.True:
			return true;
		case JsonValueKind.False:
			return false;
		default:
			return null;
		}
	}

	public static string jsonEncode (object json) { return JsonSerializer.Serialize (json); }
}
