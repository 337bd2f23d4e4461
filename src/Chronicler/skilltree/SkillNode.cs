using System.IO;
using Common;

namespace Chronicler.skilltree
{
	/// <summary>
	/// One node of the skill tree, as skilltree.zsx stores it: Int32 type, value, cost and max, the
	/// location as two Singles, the two parent node indexes (-1 for none), then the title, desc and
	/// baseDesc texts, 13 strings each, one per language. A type of -1 or below is an empty slot.
	/// </summary>
	public class SkillNode
	{
		/// <summary>
		/// Interface-sheet cell of the first skill icon. The icons follow in the order of the
		/// Text.CHAR_SKILL_ characters, so the text glyph and the tree node share a cell.
		/// </summary>
		public const int SKILL_IMG_START = 128;

		/// <summary>
		/// The interface-sheet cell each node type draws with: the cell of the skill character
		/// that LevelSkillTree titles that type with (type 0 strength, 4 endurance, 9 to 31 the
		/// weapon, armour and glyph classes).
		/// </summary>
		public static int[] skillImg = new int[]
		{
			SKILL_IMG_START + 0, SKILL_IMG_START + 1, SKILL_IMG_START + 3, SKILL_IMG_START + 4,
			SKILL_IMG_START + 2, SKILL_IMG_START + 5, SKILL_IMG_START + 6, SKILL_IMG_START + 7,
			SKILL_IMG_START + 8, SKILL_IMG_START + 9, SKILL_IMG_START + 10, SKILL_IMG_START + 11,
			SKILL_IMG_START + 12, SKILL_IMG_START + 13, SKILL_IMG_START + 14, SKILL_IMG_START + 15,
			SKILL_IMG_START + 16, SKILL_IMG_START + 17, SKILL_IMG_START + 18, SKILL_IMG_START + 22,
			SKILL_IMG_START + 23, SKILL_IMG_START + 24, SKILL_IMG_START + 25, SKILL_IMG_START + 26,
			SKILL_IMG_START + 27, SKILL_IMG_START + 28, SKILL_IMG_START + 29, SKILL_IMG_START + 30,
			SKILL_IMG_START + 31, SKILL_IMG_START + 20, SKILL_IMG_START + 19, SKILL_IMG_START + 21
		};

		public int ID;
		public int type;
		public int value;
		public int cost;
		public int max;
		public Vector2 loc;
		public int[] parent;
		public string[] title;
		public string[] desc;
		public string[] baseDesc;

		public SkillNode(BinaryReader reader, int ID)
		{
			this.ID = ID;
			type = reader.ReadInt32();
			value = reader.ReadInt32();
			cost = reader.ReadInt32();
			max = reader.ReadInt32();
			loc = new Vector2(reader.ReadSingle(), reader.ReadSingle());
			parent = new int[] { reader.ReadInt32(), reader.ReadInt32() };
			title = ReadTexts(reader);
			desc = ReadTexts(reader);
			baseDesc = ReadTexts(reader);
		}

		private static string[] ReadTexts(BinaryReader reader)
		{
			string[] texts = new string[13];
			for (int i = 0; i < texts.Length; i++)
			{
				texts[i] = reader.ReadString();
			}
			return texts;
		}
	}
}
