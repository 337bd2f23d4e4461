/*
 * Writes four loot defs in the layout LootDef.Read takes, loads them into LootCatalog and checks
 * how LevelUpgrades picks the materials for an item's next expansion tier. The bomb's upgrade
 * level selects the tier after it: the first tier's fields before any upgrade, the second after
 * one, and none at the expansion max. A material slot with no loot set gives index -1. The flask
 * has no FIELD_EXPANDABLE and ore is a material, and both also give -1.
 */
using System.IO;
using LootHero.loot;
using LootHero.loot.types;
using ProjectMage.player;
using ProjectMage.player.menu.levels;
using Xunit;

namespace ProjectMage.Tests.Menus
{
	public class UpgradeTests
	{
		/// <summary>
		/// One loot def as LootDef.Read takes it; fields are (ID, value) with the value's type
		/// picking the data type.
		/// </summary>
		private static void WriteLoot(BinaryWriter w, string name, int type, params object[] fields)
		{
			w.Write(name);
			for (int l = 0; l < LootDef.MAX_TRANSLATIONS * 2; l++)
			{
				w.Write(name);
			}
			w.Write(type);
			w.Write(0);
			w.Write(0);
			w.Write(1f);
			w.Write(1f);
			w.Write(0f);
			w.Write("");
			w.Write(0);
			w.Write(0);
			w.Write("consumables");
			w.Write(0);
			// Fields arrive as ID and value pairs, so the count is half the array length.
			w.Write(fields.Length / 2);
			for (int i = 0; i < fields.Length; i += 2)
			{
				w.Write((int)fields[i]);
				// The boxed value's type picks the data type; a loot reference is written as the
				// loot's name, which comes back as its catalog index.
				switch (fields[i + 1])
				{
					case bool b:
						w.Write(LootField.DATA_TYPE_BOOL);
						w.Write(b);
						break;
					case int n:
						w.Write(LootField.DATA_TYPE_INT);
						w.Write(n);
						break;
					case string s:
						w.Write(LootField.DATA_TYPE_LOOT);
						w.Write(s);
						break;
				}
			}
			w.Write(0);
		}

		[Fact]
		public void MaterialsFollowTheNextExpansionTier()
		{
			string path = Path.GetTempFileName();
			try
			{
				using (BinaryWriter w = new BinaryWriter(File.Create(path)))
				{
					// ore and hide come first, so their catalog indexes are 0 and 1.
					w.Write(4);
					WriteLoot(w, "ore", LootDef.TYPE_MATERIAL);
					WriteLoot(w, "hide", LootDef.TYPE_MATERIAL);
					WriteLoot(w, "bomb", LootDef.TYPE_CONSUMABLE,
						LootConsumable.FIELD_EXPANDABLE, true, LootConsumable.FIELD_EXPANSION_MAX, 2,
						LootConsumable.FIELD_EXPANSION_1_LOOT_1, "ore", LootConsumable.FIELD_EXPANSION_1_LOOT_1_COUNT, 3,
						LootConsumable.FIELD_EXPANSION_1_LOOT_2, "hide", LootConsumable.FIELD_EXPANSION_1_LOOT_2_COUNT, 1,
						LootConsumable.FIELD_EXPANSION_2_LOOT_1, "hide", LootConsumable.FIELD_EXPANSION_2_LOOT_1_COUNT, 5);
					// The flask sets an expansion max and a material but not FIELD_EXPANDABLE.
					WriteLoot(w, "flask", LootDef.TYPE_CONSUMABLE,
						LootConsumable.FIELD_EXPANSION_MAX, 2, LootConsumable.FIELD_EXPANSION_1_LOOT_1, "ore");
				}
				LootCatalog.Init();
				LootCatalog.Read(path);
			}
			finally
			{
				File.Delete(path);
			}

			// Loot index 2 is the bomb; at its starting upgrade the first tier's materials are
			// returned.
			PlayerItem bomb = new PlayerItem(2, 1, 0);
			Assert.Equal(0, LevelUpgrades.GetMatLootIdx(bomb, 0));
			Assert.Equal(3, LevelUpgrades.GetMatLootCount(bomb, 0));
			Assert.Equal(1, LevelUpgrades.GetMatLootIdx(bomb, 1));
			Assert.Equal(1, LevelUpgrades.GetMatLootCount(bomb, 1));
			// No third material is set, so slot 2 gives -1.
			Assert.Equal(-1, LevelUpgrades.GetMatLootIdx(bomb, 2));

			// The second tier's second slot is blank.
			bomb.upgrade = 1;
			Assert.Equal(1, LevelUpgrades.GetMatLootIdx(bomb, 0));
			Assert.Equal(5, LevelUpgrades.GetMatLootCount(bomb, 0));
			Assert.Equal(-1, LevelUpgrades.GetMatLootIdx(bomb, 1));

			// At the expansion max there is no next tier.
			bomb.upgrade = 2;
			Assert.Equal(-1, LevelUpgrades.GetMatLootIdx(bomb, 0));
			// With no next tier, the count is 0 as well.
			Assert.Equal(0, LevelUpgrades.GetMatLootCount(bomb, 0));

			// Not expandable, and not a consumable.
			Assert.Equal(-1, LevelUpgrades.GetMatLootIdx(new PlayerItem(3, 1, 0), 0));
			Assert.Equal(-1, LevelUpgrades.GetMatLootIdx(new PlayerItem(0, 1, 0), 0));
		}
	}
}
