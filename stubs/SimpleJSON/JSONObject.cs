// Replacement for the SimpleJSON library: a JSON object, its keys kept in the order they were
// first set.
using System.Collections.Generic;
using System.Text.Json;

namespace SimpleJSON
{
	public class JSONObject : JSONNode
	{
		OrderedDictionary<string, JSONNode> dict = new OrderedDictionary<string, JSONNode>();

		/// <summary>
		/// Setting a key again replaces its value in place; setting null stores JSON null.
		/// </summary>
		public override JSONNode this[string aKey]
		{
			get
			{
				JSONNode node;
				if (dict.TryGetValue(aKey, out node))
				{
					return node;
				}
				return JSONNull.instance;
			}
			set { dict[aKey] = value ?? JSONNull.instance; }
		}

		public override IEnumerator<JSONNode> GetEnumerator()
		{
			return dict.Values.GetEnumerator();
		}

		internal override void Write(Utf8JsonWriter writer)
		{
			writer.WriteStartObject();
			foreach (KeyValuePair<string, JSONNode> kv in dict)
			{
				writer.WritePropertyName(kv.Key);
				kv.Value.Write(writer);
			}
			writer.WriteEndObject();
		}
	}
}
