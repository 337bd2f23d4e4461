/*
 * Test helper that feeds hand-written loot defs into LootCatalog. A caller writes the def count,
 * then calls WriteDef once per def, then calls Load, which rewinds the stream and reads it into a
 * freshly reset catalog.
 */
using System.IO;

using LootHero.loot;

namespace ProjectMage.Tests.Player
{
	/// <summary>
	/// Writes loot defs in LootDef.Read's layout; fields are (ID, dataType, value) triples.
	/// </summary>
	internal static class LootFile
	{
		public static void WriteDef(BinaryWriter writer, string name, int type, int subType, params object[] fields)
		{
			writer.Write(name);
			// Writes one empty string for each of the MAX_TRANSLATIONS * 2 text slots.
			for (int i = 0; i < LootDef.MAX_TRANSLATIONS * 2; i++)
			{
				writer.Write("");
			}
			writer.Write(type);
			writer.Write(subType);
			writer.Write(0);
			writer.Write(10f);
			writer.Write(5f);
			writer.Write(0f);
			writer.Write("");
			writer.Write(0);
			writer.Write(0);
			writer.Write("");
			writer.Write(0);
			// The number of triples, so the fields must come in whole triples.
			writer.Write(fields.Length / 3);
			for (int i = 0; i < fields.Length; i += 3)
			{
				writer.Write((int)fields[i]);
				writer.Write((int)fields[i + 1]);
				// Writes the value by data type; any type other than float, int or bool is written
				// as a string.
				switch ((int)fields[i + 1])
				{
					case LootField.DATA_TYPE_FLOAT: writer.Write((float)fields[i + 2]); break;
					case LootField.DATA_TYPE_INT: writer.Write((int)fields[i + 2]); break;
					case LootField.DATA_TYPE_BOOL: writer.Write((bool)fields[i + 2]); break;
					default: writer.Write((string)fields[i + 2]); break;
				}
			}
			writer.Write(0);
		}

		public static void Load(MemoryStream stream)
		{
			// Rewinds first, because the writer left the position at the end. Init then clears the
			// catalog, so each Load replaces the previous defs.
			stream.Position = 0;
			LootCatalog.Init();
			LootCatalog.Read(new BinaryReader(stream));
		}
	}
}
