using System.Collections.Generic;
using System.IO;
using System.Text;

using LootHero.loot.types;
using ProjectMage;
using ProjectMage.player;
using ProjectMage.map.pickups;
using Seltenix.hud;
using Chronicler.dialog;

namespace LootHero.loot
{
	/// <summary>
	/// One item definition from loot.zls: its names, type, prices, images, fields and flags.
	/// </summary>
	public class LootDef
	{
		/// <summary>
		/// Loot types, the value of type. Types 0 to 2 are gear, 6 holds charms (subtypes 0 to 2)
		/// and artifacts (subtypes 3 to 5), and 8 gestures.
		/// </summary>
		public const int TYPE_ARMOR = 0;
		public const int TYPE_WEAPON = 1;
		public const int TYPE_RANGED = 2;
		public const int TYPE_CONSUMABLE = 3;
		public const int TYPE_MATERIAL = 4;
		public const int TYPE_KEY = 5;
		public const int TYPE_ARTIFACT = 6;
		public const int TYPE_UPGRADE = 7;
		public const int TYPE_GESTURE = 8;
		public const int TOTAL_TYPES = 9;
		/// <summary>
		/// The item kinds the character creator hands out: crime evidence is a key, an animated
		/// item an artifact whose subtype picks its slot, a consumable a stack of its base count.
		/// </summary>
		public enum LootType { CRIMESCENE_EVIDENCE = TYPE_KEY, ANIMATEDITEM = TYPE_ARTIFACT, CONSUMABLE = TYPE_CONSUMABLE }
		public enum InfoField { AMOUNT = LootConsumable.FIELD_BASE_REPLENISH_COUNT }
		public enum ItemSubType { SINGLE, SINGLE_ACTIVE, RANGED, OFF = SUBTYPE_LAMP, SINGLE_COSMETIC = SUBTYPE_NECKLACE, POTION = SUBTYPE_RING, HELM, ARMOR, GLOVES, BOOTS, WEAPON }
		/// <summary>
		/// MapPickup names the third gear type a shield and CharUpdateAnim names consumables the
		/// use type.
		/// </summary>
		public const int TYPE_SHIELD = TYPE_RANGED;
		public const int TYPE__USE = TYPE_CONSUMABLE;

		/// <summary>
		/// Weapon subtypes: 7 is the stave, 12 the conduit that neither attacks nor switches.
		/// </summary>
		public const int ST_STAFF = 7;
		public const int SUBTYPE_AC_CONDUIT = 12;
		/// <summary>
		/// The artifact subtypes that carry PlayerArtifactData.
		/// </summary>
		public const int SUBTYPE_LAMP = 3;
		public const int SUBTYPE_NECKLACE = 4;
		public const int SUBTYPE_RING = 5;

		/// <summary>
		/// Field 0 of a gesture holds its animation; consumables spend ammunition through their
		/// Uses Ammo and Ammo Per Use fields.
		/// </summary>
		public const int LOOT_FIELD_TAUNTANIM = 0;
		public const int LOOT_FIELD_PULSE = LootConsumable.FIELD_USES_AMMO;
		public const int LOOT_FIELD_PULSE_COST = LootConsumable.FIELD_AMMO_PER_USE;

		public const int MAX_TRANSLATIONS = 20;

		public string name;
		public string[] title = new string[MAX_TRANSLATIONS];
		public string[] description = new string[MAX_TRANSLATIONS];
		private StringBuilder[] titleStr = new StringBuilder[MAX_TRANSLATIONS];

		public int type;
		public int subType;
		/// <summary>
		/// MapPickup.RARITY_COMMON to RARITY_EPIC. Artifacts take theirs from the rolled data.
		/// </summary>
		public int rarity;

		/// <summary>
		/// Silver price in shops, and what the shop pays when the item is sold.
		/// </summary>
		public float cost;
		public float sellValue;

		/// <summary>
		/// A nonzero token cost replaces the silver cost; tokenLootIdx is resolved by the shop on
		/// first use.
		/// </summary>
		public float tokenCost;
		public string tokenLoot;
		public int tokenLootIdx = -1;

		public int img;
		public int altImg;
		public string texture;
		public int texIdx = -1;
		public int tex2Idx = -1;

		/// <summary>
		/// Runic arts of a weapon as loot indices, -1 for a name not in the catalog; null when the
		/// def names none.
		/// </summary>
		public int[] magicIdx;
		internal List<string> magic;

		/// <summary>
		/// For consumables, the loot index named by the Replenish Loot field, or -1.
		/// </summary>
		public int replenishIdx = -1;

		public List<LootField> lootField;
		public List<int> flags;

		public bool HasFlag(int flag)
		{
			return flags.Contains(flag);
		}

		public StringBuilder GetTitleStr()
		{
			return titleStr[Game1.language];
		}

		public float GetSellValue()
		{
			return sellValue;
		}

		public int GetRarity(PlayerItem playerItem)
		{
			if (playerItem != null && playerItem.artifactData != null)
			{
				return playerItem.artifactData.rarity;
			}
			return rarity;
		}

		public string GetRarityString(int rarity)
		{
			switch (rarity)
			{
				case MapPickup.RARITY_RARE: return LocStrings.GetLocStr(LocStrings.STR_RARITY_RARE);
				case MapPickup.RARITY_VERY_RARE: return LocStrings.GetLocStr(LocStrings.STR_RARITY_VERY_RARE);
				case MapPickup.RARITY_LEGENDARY: return LocStrings.GetLocStr(LocStrings.STR_RARITY_LEGENDARY);
				case MapPickup.RARITY_EPIC: return LocStrings.GetLocStr(LocStrings.STR_RARITY_EPIC);
			}
			return LocStrings.GetLocStr(LocStrings.STR_RARITY_MUNDANE);
		}

		/// <summary>
		/// Text colour of a rarity, the same colours MapPickup glows in: grey, blue, purple,
		/// yellow and orange.
		/// </summary>
		public char GetColorOnRarity(int rarity)
		{
			switch (rarity)
			{
				case MapPickup.RARITY_RARE: return Text.CHAR_BLUE_ON;
				case MapPickup.RARITY_VERY_RARE: return Text.CHAR_PURPLE_ON;
				case MapPickup.RARITY_LEGENDARY: return Text.CHAR_YELLOW_ON;
				case MapPickup.RARITY_EPIC: return Text.CHAR_ORANGE_ON;
			}
			return Text.CHAR_GRAY_ON;
		}

		public char GetColorOffRarity(int rarity)
		{
			switch (rarity)
			{
				case MapPickup.RARITY_RARE: return Text.CHAR_BLUE_OFF;
				case MapPickup.RARITY_VERY_RARE: return Text.CHAR_PURPLE_OFF;
				case MapPickup.RARITY_LEGENDARY: return Text.CHAR_YELLOW_OFF;
				case MapPickup.RARITY_EPIC: return Text.CHAR_ORANGE_OFF;
			}
			return Text.CHAR_GRAY_OFF;
		}

		/// <summary>
		/// Reads one def. Layout: name; MAX_TRANSLATIONS titles; MAX_TRANSLATIONS descriptions;
		/// int type; int subType; int rarity; float cost; float sellValue; float tokenCost;
		/// string tokenLoot; int img; int altImg; string texture; int magicCount, magicCount loot
		/// names; int fieldCount, fieldCount LootFields; int flagCount, flagCount ints.
		/// </summary>
		internal void Read(BinaryReader reader)
		{
			name = reader.ReadString();
			for (int i = 0; i < MAX_TRANSLATIONS; i++)
			{
				title[i] = reader.ReadString();
				titleStr[i] = new StringBuilder(title[i]);
			}
			for (int i = 0; i < MAX_TRANSLATIONS; i++)
			{
				description[i] = reader.ReadString();
			}

			type = reader.ReadInt32();
			subType = reader.ReadInt32();
			rarity = reader.ReadInt32();

			cost = reader.ReadSingle();
			sellValue = reader.ReadSingle();
			tokenCost = reader.ReadSingle();
			tokenLoot = reader.ReadString();

			img = reader.ReadInt32();
			altImg = reader.ReadInt32();
			texture = reader.ReadString();

			magic = new List<string>();
			int magicCount = reader.ReadInt32();
			for (int i = 0; i < magicCount; i++)
			{
				magic.Add(reader.ReadString());
			}

			// Starts from the category defaults; each saved field then takes the slot of its ID,
			// so lootField[ID] is always that field.
			lootField = new List<LootField>();
			foreach (LootField field in LootCatalog.category[type].CreateFields())
			{
				SetField(field);
			}
			int fieldCount = reader.ReadInt32();
			for (int i = 0; i < fieldCount; i++)
			{
				SetField(new LootField(reader));
			}

			flags = new List<int>();
			int flagCount = reader.ReadInt32();
			for (int i = 0; i < flagCount; i++)
			{
				flags.Add(reader.ReadInt32());
			}
		}

		private void SetField(LootField field)
		{
			while (lootField.Count <= field.ID)
			{
				lootField.Add(new LootField(lootField.Count, LootField.DATA_TYPE_INT));
			}
			lootField[field.ID] = field;
		}
	}
}
