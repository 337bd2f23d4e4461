/*
 * Describes one character class: its display name, a loot index for each of sixteen equipment and
 * consumable slots, nine base stats and three unlock values. The constructor turns every loot name
 * into an index through LootCatalog.GetLootIdxOrNegative once, at construction, so later reads of
 * lootIdx do no lookups. The LOOT_ constants index lootIdx, and stat follows the constructor's
 * parameter order from statStr to statLck.
 */
using System.Text;

namespace Bestiary.cosmetics
{
    public class CosmeticClass
    {
        /// <summary>
        /// A copy of the passed name, so later changes to it do not reach the caller's string.
        /// </summary>
        public StringBuilder name;

        public const int LOOT_HELM = 0;
        public const int LOOT_ARMOR = 1;
        public const int LOOT_GLOVES = 2;
        public const int LOOT_BOOTS = 3;
        public const int LOOT_WEAPON = 4;
        public const int LOOT_RANGED = 5;
        public const int LOOT_AMMUNITION = 6;
        public const int LOOT_RING_1 = 7;
        public const int LOOT_RING_2 = 8;
        public const int LOOT_AMULET = 9;
        public const int LOOT_DAGGER = 10;
        public const int LOOT_CONSUMABLE_1 = 11;
        public const int LOOT_CONSUMABLE_2 = 12;
        public const int LOOT_CONSUMABLE_3 = 13;
        public const int LOOT_CONSUMABLE_4 = 14;
        public const int LOOT_CONSUMABLE_5 = 15;

        public const int LOOT_TOTAL = 16;

        /// <summary>
        /// Sized LOOT_TOTAL by the constructor; each slot holds whatever GetLootIdxOrNegative
        /// returned for that slot's name.
        /// </summary>
        public int[] lootIdx;
        /// <summary>
        /// Filled at indices 0 to 8 from statStr, statDex, statVit, statWill, statEnd, statArcana,
        /// statConviction, statResolve and statLck; the constructor overwrites all nine.
        /// </summary>
        public int[] stat = new int[9];

        /// <summary>
        /// Stored exactly as passed; nothing in this class reads or checks them.
        /// </summary>
        public int statUnlock1;
        public int statUnlock2;
        public int statUnlock3;

        public CosmeticClass(string name, string helm, string armor, string gloves, string boots, string weapon, string ranged,
                             string ammunition, string ring1, string ring2, string amulet, string dagger, string consumable1,
                             string consumable2, string consumable3, string consumable4, string consumable5, int statStr, int statDex, 
                             int statVit, int statWill, int statEnd, int statArcana, int statConviction, int statResolve, int statLck,
                             int statUnlock1, int statUnlock2, int statUnlock3)
        {
            this.name = new StringBuilder(name);

            lootIdx = new int[LOOT_TOTAL];
            lootIdx[LOOT_HELM] = LootHero.loot.LootCatalog.GetLootIdxOrNegative(helm);
            lootIdx[LOOT_ARMOR] = LootHero.loot.LootCatalog.GetLootIdxOrNegative(armor);
            lootIdx[LOOT_GLOVES] = LootHero.loot.LootCatalog.GetLootIdxOrNegative(gloves);
            lootIdx[LOOT_BOOTS] = LootHero.loot.LootCatalog.GetLootIdxOrNegative(boots);
            lootIdx[LOOT_WEAPON] = LootHero.loot.LootCatalog.GetLootIdxOrNegative(weapon);
            lootIdx[LOOT_RANGED] = LootHero.loot.LootCatalog.GetLootIdxOrNegative(ranged);
            lootIdx[LOOT_AMMUNITION] = LootHero.loot.LootCatalog.GetLootIdxOrNegative(ammunition);
            lootIdx[LOOT_RING_1] = LootHero.loot.LootCatalog.GetLootIdxOrNegative(ring1);
            lootIdx[LOOT_RING_2] = LootHero.loot.LootCatalog.GetLootIdxOrNegative(ring2);
            lootIdx[LOOT_AMULET] = LootHero.loot.LootCatalog.GetLootIdxOrNegative(amulet);
            lootIdx[LOOT_DAGGER] = LootHero.loot.LootCatalog.GetLootIdxOrNegative(dagger);
            lootIdx[LOOT_CONSUMABLE_1] = LootHero.loot.LootCatalog.GetLootIdxOrNegative(consumable1);
            lootIdx[LOOT_CONSUMABLE_2] = LootHero.loot.LootCatalog.GetLootIdxOrNegative(consumable2);
            lootIdx[LOOT_CONSUMABLE_3] = LootHero.loot.LootCatalog.GetLootIdxOrNegative(consumable3);
            lootIdx[LOOT_CONSUMABLE_4] = LootHero.loot.LootCatalog.GetLootIdxOrNegative(consumable4);
            lootIdx[LOOT_CONSUMABLE_5] = LootHero.loot.LootCatalog.GetLootIdxOrNegative(consumable5);

            // Example: the CLASS_FIGHTER entry passes 12, 6, 12, 6, 12, 5, 5, 5, 7, so stat[0] is
            // 12, stat[4] is 12 and stat[8] is 7.
            stat[0] = statStr;
            stat[1] = statDex;
            stat[2] = statVit;
            stat[3] = statWill;
            stat[4] = statEnd;
            stat[5] = statArcana;
            stat[6] = statConviction;
            stat[7] = statResolve;
            stat[8] = statLck;

            this.statUnlock1 = statUnlock1;
            this.statUnlock2 = statUnlock2;
            this.statUnlock3 = statUnlock3;
        }
    }
}
