// Replacement for the SimpleJSON library: a JSON array.
using System.Collections.Generic;
using System.Text.Json;

namespace SimpleJSON
{
	public class JSONArray : JSONNode
	{
		List<JSONNode> list = new List<JSONNode>();

		public JSONNode this[int aIndex]
		{
			get { return list[aIndex]; }
		}

		public int Count
		{
			get { return list.Count; }
		}

		/// <summary>
		/// Adding null stores JSON null.
		/// </summary>
		public void Add(JSONNode aItem)
		{
			list.Add(aItem ?? JSONNull.instance);
		}

		public override IEnumerator<JSONNode> GetEnumerator()
		{
			return list.GetEnumerator();
		}

		internal override void Write(Utf8JsonWriter writer)
		{
			writer.WriteStartArray();
			for (int a = 0; a < list.Count; a++)
			{
				list[a].Write(writer);
			}
			writer.WriteEndArray();
		}
	}
}
