/*
 * Writes three defs through LootFile and checks how LootCatalog.Read lays out their fields. It
 * covers category defaults, saved values put at their IDs, and padding for a category that has no
 * defaults.
 */
using System.IO;

using LootHero.loot;
using LootHero.loot.types;
using Xunit;

namespace ProjectMage.Tests.Player
{
	public class LootCatalogTests
	{
		[Fact]
		public void ReadPutsEachSavedFieldAtItsIdOverTheCategoryDefaults()
		{
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream);
			// The def count, which the reader takes before the defs.
			writer.Write(3);
			LootFile.WriteDef(writer, "salt_potion", LootDef.TYPE_CONSUMABLE, 0,
				LootConsumable.FIELD_REPLENISH_LOOT, LootField.DATA_TYPE_LOOT, "salt_refill",
				LootConsumable.FIELD_REPLENISHABLE, LootField.DATA_TYPE_BOOL, true);
			LootFile.WriteDef(writer, "salt_refill", LootDef.TYPE_MATERIAL, 0);
			LootFile.WriteDef(writer, "axe", LootDef.TYPE_WEAPON, 0, 13, LootField.DATA_TYPE_INT, 4);
			LootFile.Load(stream);

			LootDef potion = LootCatalog.GetLoot("salt_potion");
			for (int i = 0; i < potion.lootField.Count; i++)
			{
				// Every field sits at the list index equal to its ID.
				Assert.Equal(i, potion.lootField[i].ID);
			}
			// Only two fields were saved, yet the list runs up to FIELD_AMMO_PER_USE from the
			// consumable defaults, with FIELD_MAX still an int.
			Assert.Equal(LootConsumable.FIELD_AMMO_PER_USE + 1, potion.lootField.Count);
			Assert.Equal(LootField.DATA_TYPE_INT, potion.lootField[LootConsumable.FIELD_MAX].dataType);
			Assert.True(potion.lootField[LootConsumable.FIELD_REPLENISHABLE].bData);
			Assert.Equal(1, potion.replenishIdx);
			Assert.Equal(1, LootCatalog.totalReplenishTypes);
			// A category without defaults pads the list up to the saved field's ID.
			Assert.Equal(14, LootCatalog.lootDef[2].lootField.Count);
			// The base upgrade for def 2 is the int saved in the axe's field 13.
			Assert.Equal(4, LootCatalog.GetBaseUpgrade(2));
		}
	}
}
