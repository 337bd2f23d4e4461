using System.Collections.Generic;
using System.IO;

namespace Chronicler.dialog
{
	/// <summary>
	/// One node of an NPC's dialog. Read takes, in order: the name; for each of the 13 languages an
	/// Int32 line count and the lines; the options (Int32 count, NodeOption each); the prechecks
	/// (Int32 count, NodePrecheck each); postGoto and postSetFlagStr ("" for none); postSetCoop and
	/// bLeave; the give script (Int32 count, strings) and coopGive; the store script (Int32 count,
	/// strings).
	/// </summary>
	public class DialogNode
	{
		public string name;
		/// <summary>
		/// One series per language. A series with no lines keeps text null, which makes the node
		/// go straight to its options.
		/// </summary>
		public TextSeries[] text;
		public List<NodeOption> nodeOption;
		public List<NodePrecheck> nodePrecheck;
		public string postGoto;
		public string postSetFlagStr;
		public bool postSetCoop;
		public bool bLeave;
		/// <summary>
		/// Item names handed to the player; null when the node gives nothing.
		/// </summary>
		public string[] giveScript;
		public bool coopGive;
		/// <summary>
		/// Goods the NPC sells, or one entry starting "salvage", "split", "reroll" or "sell"; null
		/// when the node opens no store.
		/// </summary>
		public string[] storeScript;

		internal void Read(BinaryReader reader)
		{
			name = reader.ReadString();
			text = new TextSeries[13];
			for (int l = 0; l < text.Length; l++)
			{
				text[l] = new TextSeries();
				text[l].text = ReadStrings(reader);
			}
			int count = reader.ReadInt32();
			nodeOption = new List<NodeOption>();
			for (int i = 0; i < count; i++)
			{
				nodeOption.Add(new NodeOption(reader));
			}
			count = reader.ReadInt32();
			nodePrecheck = new List<NodePrecheck>();
			for (int i = 0; i < count; i++)
			{
				nodePrecheck.Add(new NodePrecheck(reader));
			}
			postGoto = reader.ReadString();
			postSetFlagStr = reader.ReadString();
			postSetCoop = reader.ReadBoolean();
			bLeave = reader.ReadBoolean();
			giveScript = ReadStrings(reader);
			coopGive = reader.ReadBoolean();
			storeScript = ReadStrings(reader);
		}

		/// <summary>
		/// An Int32 count and that many strings; a count of 0 gives null.
		/// </summary>
		private static string[] ReadStrings(BinaryReader reader)
		{
			int count = reader.ReadInt32();
			if (count <= 0)
			{
				return null;
			}
			string[] strings = new string[count];
			for (int i = 0; i < count; i++)
			{
				strings[i] = reader.ReadString();
			}
			return strings;
		}
	}
}
