using System.IO;

namespace LootHero.loot
{
	/// <summary>
	/// One editable value of a loot def. LootDef keeps its fields in a list where the position is
	/// the field ID, so callers index lootField[ID] directly.
	/// </summary>
	public class LootField
	{
		public int ID;
		public int dataType;

		/// <summary>
		/// Stored in loot.zls and decide which payload follows the ID and type.
		/// </summary>
		public const int DATA_TYPE_FLOAT = 0;
		public const int DATA_TYPE_STRING = 1;
		public const int DATA_TYPE_INT = 2;
		public const int DATA_TYPE_BOOL = 3;
		public const int DATA_TYPE_LOOT = 4;

		public float fData;
		public int iData;
		public bool bData;
		/// <summary>
		/// Empty rather than null when unset; callers compare it with "".
		/// </summary>
		public string strData = "";

		public LootField(int ID, int dataType)
		{
			this.ID = ID;
			this.dataType = dataType;
		}

		public LootField(BinaryReader reader)
		{
			ID = reader.ReadInt32();
			dataType = reader.ReadInt32();
			switch (dataType)
			{
				case DATA_TYPE_FLOAT:
					fData = reader.ReadSingle();
					break;
				case DATA_TYPE_STRING:
				case DATA_TYPE_LOOT:
					strData = reader.ReadString();
					break;
				case DATA_TYPE_INT:
					iData = reader.ReadInt32();
					break;
				case DATA_TYPE_BOOL:
					bData = reader.ReadBoolean();
					break;
			}
		}
	}
}
