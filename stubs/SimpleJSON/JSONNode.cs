// Replacement for the SimpleJSON library: the JSON tree the game builds and reads (UI screen data,
// the TestMancer messages, the data export), written and parsed as real JSON on System.Text.Json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace SimpleJSON
{
	/// <summary>
	/// A JSON value. A key that is missing reads as JSON null: Value "", AsInt 0, AsFloat 0,
	/// AsBool false, and null through the implicit string conversion.
	/// </summary>
	public abstract class JSONNode
	{
		public virtual string Value
		{
			get { return ""; }
		}

		public virtual JSONNode this[string aKey]
		{
			get { return JSONNull.instance; }
			set { throw new InvalidOperationException("Only a JSONObject takes keys."); }
		}

		public int AsInt
		{
			get { return (int)Number; }
		}

		public float AsFloat
		{
			get { return (float)Number; }
		}

		/// <summary>
		/// "true"/"false" read as such; any other text is true when it is not empty.
		/// </summary>
		public virtual bool AsBool
		{
			get
			{
				bool b;
				if (bool.TryParse(Value, out b))
				{
					return b;
				}
				return !string.IsNullOrEmpty(Value);
			}
		}

		public JSONArray AsArray
		{
			get { return this as JSONArray; }
		}

		public JSONObject AsObject
		{
			get { return this as JSONObject; }
		}

		/// <summary>
		/// Text that is not a number reads as 0.
		/// </summary>
		internal virtual double Number
		{
			get
			{
				double d;
				if (double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
				{
					return d;
				}
				return 0;
			}
		}

		/// <summary>
		/// The children of an array or the values of an object; nothing for a plain value.
		/// </summary>
		public virtual IEnumerator<JSONNode> GetEnumerator()
		{
			return Enumerable.Empty<JSONNode>().GetEnumerator();
		}

		internal abstract void Write(Utf8JsonWriter writer);

		public override string ToString()
		{
			return ToString(0);
		}

		/// <summary>
		/// Indents nested values by aIndent spaces a level; 0 writes everything on one line.
		/// </summary>
		public string ToString(int aIndent)
		{
			JsonWriterOptions options = new JsonWriterOptions();
			options.Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping;
			if (aIndent > 0)
			{
				options.Indented = true;
				options.IndentSize = aIndent;
			}
			using (MemoryStream stream = new MemoryStream())
			{
				using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, options))
				{
					Write(writer);
				}
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		public static JSONNode Parse(string aJSON)
		{
			using (JsonDocument doc = JsonDocument.Parse(aJSON))
			{
				return FromElement(doc.RootElement);
			}
		}

		static JSONNode FromElement(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					JSONObject obj = new JSONObject();
					foreach (JsonProperty p in e.EnumerateObject())
					{
						obj[p.Name] = FromElement(p.Value);
					}
					return obj;
				case JsonValueKind.Array:
					JSONArray arr = new JSONArray();
					foreach (JsonElement item in e.EnumerateArray())
					{
						arr.Add(FromElement(item));
					}
					return arr;
				case JsonValueKind.String:
					return new JSONString(e.GetString());
				case JsonValueKind.Number:
					return new JSONNumber(e.GetDouble());
				case JsonValueKind.True:
					return new JSONBool(true);
				case JsonValueKind.False:
					return new JSONBool(false);
			}
			return JSONNull.instance;
		}

		public static implicit operator JSONNode(string s)
		{
			return (s == null) ? (JSONNode)JSONNull.instance : new JSONString(s);
		}

		public static implicit operator JSONNode(int n)
		{
			return new JSONNumber(n);
		}

		/// <summary>
		/// Kept as the float's shortest text, so 0.1f is written 0.1 and reads back as 0.1f.
		/// </summary>
		public static implicit operator JSONNode(float n)
		{
			return new JSONNumber(double.Parse(n.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture));
		}

		public static implicit operator JSONNode(bool b)
		{
			return new JSONBool(b);
		}

		public static implicit operator string(JSONNode d)
		{
			return (d == null || d is JSONNull) ? null : d.Value;
		}

		public static implicit operator int(JSONNode d)
		{
			return (d == null) ? 0 : d.AsInt;
		}

		public static implicit operator bool(JSONNode d)
		{
			return (d == null) ? false : d.AsBool;
		}
	}
}
