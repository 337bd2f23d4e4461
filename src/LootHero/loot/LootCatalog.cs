using System;
using System.Collections.Generic;
using System.IO;

using Common;
using LootHero.loot.types;
using ProjectMage.loader;
using ProjectMage.texturesheet;

namespace LootHero.loot
{
	/// <summary>
	/// Every loot def from Loot/data/loot.zls, with a lookup from name to list position and the
	/// indices other code asks for by name.
	/// </summary>
	public class LootCatalog
	{
		public static List<LootDef> lootDef;
		public static Dictionary<string, int> indexLookup;
		public static LootCategory[] category;

		public static int consumablesTexIdx = -1;
		public static int unarmedIdx = -1;
		public static int smallClothesArmorIdx = -1;
		public static int smallClothesBootsIdx = -1;

		/// <summary>
		/// How many consumables are replenishable, the count ReplenishConsumables compares against.
		/// </summary>
		public static int totalReplenishTypes;

		private static List<int> artifactIdx;
		private static Rand Rand = new Rand();

		/// <summary>
		/// Category slots are the loot types; types without a category of their own get the base
		/// one, with no default fields.
		/// </summary>
		public static void Init()
		{
			category = new LootCategory[LootDef.TOTAL_TYPES];
			for (int i = 0; i < category.Length; i++)
			{
				category[i] = new LootCategory();
			}
			category[LootDef.TYPE_CONSUMABLE] = new LootConsumable();
			category[LootDef.TYPE_KEY] = new LootKey();

			consumablesTexIdx = Textures.GetTextureIdx("consumables");
		}

		public static void Read(String path)
		{
			BinaryReader reader = Loader.GetReader(path);
			Read(reader);
			reader.Close();
		}

		/// <summary>
		/// Layout: int count, then count defs (LootDef.Read). Names that refer to other defs are
		/// resolved once all are read.
		/// </summary>
		public static void Read(BinaryReader reader)
		{
			int count = reader.ReadInt32();
			lootDef = new List<LootDef>(count);
			indexLookup = new Dictionary<string, int>(count);
			for (int i = 0; i < count; i++)
			{
				LootDef def = new LootDef();
				def.Read(reader);
				lootDef.Add(def);
				indexLookup[def.name] = i;
			}

			totalReplenishTypes = 0;
			artifactIdx = new List<int>();
			for (int i = 0; i < lootDef.Count; i++)
			{
				LootDef def = lootDef[i];
				if (def.magic.Count > 0)
				{
					def.magicIdx = new int[def.magic.Count];
					for (int j = 0; j < def.magic.Count; j++)
					{
						def.magicIdx[j] = GetLootIdxOrNegative(def.magic[j]);
					}
				}
				if (def.type == LootDef.TYPE_CONSUMABLE)
				{
					def.replenishIdx = GetLootIdxOrNegative(def.lootField[LootConsumable.FIELD_REPLENISH_LOOT].strData);
					if (def.lootField[LootConsumable.FIELD_REPLENISHABLE].bData)
					{
						totalReplenishTypes++;
					}
				}
				if (def.type == LootDef.TYPE_ARTIFACT && def.subType >= LootDef.SUBTYPE_LAMP && def.subType <= LootDef.SUBTYPE_RING)
				{
					artifactIdx.Add(i);
				}
			}

			unarmedIdx = GetLootIdxOrNegative("unarmed");
			smallClothesArmorIdx = GetLootIdxOrNegative("small_clothes_armor");
			smallClothesBootsIdx = GetLootIdxOrNegative("small_clothes_boots");
		}

		public static int GetLootIdxOrNegative(string loot)
		{
			int ret;
			if (loot != null && indexLookup.TryGetValue(loot, out ret))
			{
				return ret;
			}
			return -1;
		}

		/// <summary>
		/// Like GetLootIdxOrNegative, but a name that is not in the catalog is reported on the
		/// console.
		/// </summary>
		public static int GetLootIdx(string loot)
		{
			int ret = GetLootIdxOrNegative(loot);
			if (ret < 0)
			{
				ProjectMage.hud.GameConsole.WriteLine("Loot not found: " + loot, true);
			}
			return ret;
		}

		public static LootDef GetLoot(string loot)
		{
			int idx = GetLootIdx(loot);
			if (idx > -1)
			{
				return lootDef[idx];
			}
			return null;
		}

		/// <summary>
		/// The upgrade an item starts at: armour keeps it in field 15, weapons and ranged weapons
		/// in field 13. Other types start at 0.
		/// </summary>
		public static int GetBaseUpgrade(int lootIdx)
		{
			if (lootIdx < 0)
			{
				return 0;
			}
			LootDef def = lootDef[lootIdx];
			switch (def.type)
			{
				case LootDef.TYPE_ARMOR:
					return def.lootField[15].iData;
				case LootDef.TYPE_WEAPON:
				case LootDef.TYPE_RANGED:
					return def.lootField[13].iData;
			}
			return 0;
		}

		/// <summary>
		/// Name of a random artifact (type 6, subtypes 3 to 5), or null when the catalog has none.
		/// </summary>
		public static string GetRandomArtifact()
		{
			if (artifactIdx.Count < 1)
			{
				return null;
			}
			return lootDef[artifactIdx[Rand.GetRandomInt(0, artifactIdx.Count)]].name;
		}
	}
}
