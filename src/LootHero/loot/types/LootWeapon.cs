namespace LootHero.loot.types {
    /// <summary>
    /// Weapon lookups shared by the equipment and the magic activators.
    /// </summary>
    public class LootWeapon {

        /// <summary>
        /// The element flag of a weapon: the first of its flags that PlayerEquipment.
        /// PopulateElemVals maps to an element (0 to 20, 28, 37 to 42, 54 and 55), or -1 when it
        /// has none.
        /// </summary>
        public static int GetElem(LootDef lDef) {
            foreach (int flag in lDef.flags) {
                if ((flag >= 0 && flag <= 20) || flag == 28 || (flag >= 37 && flag <= 42) || flag == 54 || flag == 55) {
                    return flag;
                }
            }
            return -1;
        }

        /// <summary>
        /// The goal attack of the weapon's type: the mean base attack (field 0) of every catalog
        /// weapon of the same type and subtype. 80, which leaves runic arts unchanged, when there
        /// is none.
        /// </summary>
        public static float GetTypeGoal(LootDef lDef) {
            float total = 0;
            int count = 0;
            foreach (LootDef def in LootCatalog.lootDef) {
                if (def.type == lDef.type && def.subType == lDef.subType) {
                    total += def.lootField[0].fData;
                    count++;
                }
            }
            if (count < 1 || total <= 0) {
                return 80f;
            }
            return total / count;
        }
    }
}
