// Replacement for the SimpleJSON library: the plain JSON values (string, number, true/false,
// null) behind the implicit conversions.
using System.Globalization;
using System.Text.Json;

namespace SimpleJSON
{
	class JSONString : JSONNode
	{
		string data;

		public JSONString(string data)
		{
			this.data = data;
		}

		public override string Value
		{
			get { return data; }
		}

		internal override void Write(Utf8JsonWriter writer)
		{
			writer.WriteStringValue(data);
		}
	}

	class JSONNumber : JSONNode
	{
		double data;

		public JSONNumber(double data)
		{
			this.data = data;
		}

		public override string Value
		{
			get { return data.ToString("R", CultureInfo.InvariantCulture); }
		}

		internal override double Number
		{
			get { return data; }
		}

		public override bool AsBool
		{
			get { return data != 0; }
		}

		internal override void Write(Utf8JsonWriter writer)
		{
			writer.WriteNumberValue(data);
		}
	}

	class JSONBool : JSONNode
	{
		bool data;

		public JSONBool(bool data)
		{
			this.data = data;
		}

		public override string Value
		{
			get { return data ? "true" : "false"; }
		}

		internal override double Number
		{
			get { return data ? 1 : 0; }
		}

		internal override void Write(Utf8JsonWriter writer)
		{
			writer.WriteBooleanValue(data);
		}
	}

	/// <summary>
	/// JSON null, and what a missing key reads as. It holds nothing, so one instance serves.
	/// </summary>
	class JSONNull : JSONNode
	{
		public static readonly JSONNull instance = new JSONNull();

		internal override void Write(Utf8JsonWriter writer)
		{
			writer.WriteNullValue();
		}
	}
}
