/*
 * Describes the consumable item category to the shared LootCategory machinery. It fixes the index
 * space for 90 flags, 3 subtypes and 42 fields, and maps each index to a display label. Callers
 * get the sizes from GetFlagCount and GetSubtypeCount, build the field set with CreateFields, and
 * turn any index into text with GetFlagName, GetSubtypeName or GetFieldName. The constants are the
 * only link between these methods, so one index must agree across its constant, the count, its
 * CreateFields entry and its name case. Out-of-range flag and subtype indices go to the base
 * class, while unknown fields fall back to a fixed string.
 */
using System.Collections.Generic;

namespace LootHero.loot.types {

    /// <summary>
    /// Holds no instance state of its own; every override here is a pure lookup over the constants
    /// below, so any two instances answer identically.
    /// </summary>
    public class LootConsumable : LootCategory {

        /// <summary>
        /// Flag indices run contiguously from 0 to 89 with no gaps or repeats, and GetFlagName
        /// matches on these numeric values, not on declaration order. A new flag needs the next
        /// free value, a matching case in GetFlagName and a raised TOTAL_FLAGS.
        /// </summary>
        public const int FLAG_HEALTH = 0;
        public const int FLAG_ANTIVENOM = 1;
        public const int FLAG_DRINKABLE = 2;
        public const int FLAG_THROWABLE = 3;
        public const int FLAG_INCENSE = 4;
        public const int FLAG_FIREBOMB = 5;
        public const int FLAG_SALT_POUCH = 6;
        public const int FLAG_ETCHED_BONES = 7;
        public const int FLAG_HAWTHORN_INCENSE = 8;
        public const int FLAG_PORTAL_STONE = 9;
        public const int FLAG_ARTIFACT = 10;
        public const int FLAG_RARE = 11;
        public const int FLAG_VERY_RARE = 12;
        public const int FLAG_LEGENDARY = 13;
        public const int FLAG_INCENDIARY_AMMO = 14;
        public const int FLAG_EXPLOSIVE_AMMO = 15;
        public const int FLAG_POISON_AMMO = 16;
        public const int FLAG_CRYO_AMMO = 17;
        public const int FLAG_DIVINE_AMMO = 18;
        public const int FLAG_CURSED_AMMO = 19;
        public const int FLAG_FOCUS = 20;
        public const int FLAG_TINY_HEAL = 21;
        public const int FLAG_EDIBLE = 22;
        public const int FLAG_ANTITOXIN = 23;
        public const int FLAG_RESTORE_REVIVE = 24;
        public const int FLAG_KEY_ITEM = 25;
        public const int FLAG_HOST_COOP = 26;
        public const int FLAG_JOIN_COOP = 27;
        public const int FLAG_SHROUD_INVASION = 28;
        public const int FLAG_CHAOS_INVASION = 29;
        public const int FLAG_CANDLE = 30;
        public const int FLAG_PAGE = 31;
        public const int FLAG_BLUEHEART_INVASION = 32;
        public const int FLAG_CRUSHABLE = 33;
        public const int FLAG_ALCHEMY = 34;
        public const int FLAG_CENSER = 35;
        public const int FLAG_SNUFFER = 36;
        public const int FLAG_RESET_QP_TIMER = 37;
        public const int FLAG_CANCEL_QP_SEARCH = 38;
        /// <summary>
        /// The eight salt flags are consecutive, so Salt n sits at 38 + n; for example Salt 5 is 38
        /// + 5 = 43.
        /// </summary>
        public const int FLAG_SALT_1 = 39;
        public const int FLAG_SALT_2 = 40;
        public const int FLAG_SALT_3 = 41;
        public const int FLAG_SALT_4 = 42;
        public const int FLAG_SALT_5 = 43;
        public const int FLAG_SALT_6 = 44;
        public const int FLAG_SALT_7 = 45;
        public const int FLAG_SALT_8 = 46;
        public const int FLAG_SILVER_BAG = 47;
        public const int FLAG_SILVER_100 = 48;
        public const int FLAG_SILVER_500 = 49;
        public const int FLAG_SILVER_1000 = 50;
        public const int FLAG_CHAOSGIFT_GOOD = 51;
        public const int FLAG_CHAOSGIFT_BAD = 52;
        public const int FLAG_CHAOSGIFT_SURPRISE = 53;
        public const int FLAG_MESSAGE_POST = 54;
        public const int FLAG_CHAOS_GIFT = 55;
        public const int FLAG_FIELD_REPLENISHABLE = 56;
        public const int FLAG_HOST_INVASION = 57;
        public const int FLAG_CHAMELEON = 58;
        public const int FLAG_SIGHT = 59;
        public const int FLAG_BLIND = 60;
        public const int FLAG_NOSHOW = 61;
        public const int FLAG_NO_SELL = 62;
        public const int FLAG_STAB_BLADE = 63;
        public const int FLAG_TAR_CLOTH = 64;
        public const int FLAG_BURNER = 65;
        public const int FLAG_INC_HEAL = 66;
        public const int FLAG_INC_RAGE = 67;
        public const int FLAG_INC_BLESS = 68;
        public const int FLAG_INC_STAMINA = 69;
        public const int FLAG_STAB_RAGE = 70;
        public const int FLAG_TAR_FIRE = 71;
        public const int FLAG_TAR_COLD = 72;
        public const int FLAG_TAR_POISON = 73;
        public const int FLAG_TAR_LIGHT = 74;
        public const int FLAG_TAR_DARK = 75;
        public const int FLAG_RESET_ROAMING = 76;
        public const int FLAG_INC_FOCUS = 77;
        public const int FLAG_STAB_AMMO = 78;
        public const int FLAG_BREATH = 79;
        public const int FLAG_BREATH_NECRO = 80;
        public const int FLAG_BREATH_AERO = 81;
        public const int FLAG_BREATH_DRACO = 82;
        public const int FLAG_BREATH_TERRA = 83;
        public const int FLAG_BREATH_KINETO = 84;
        public const int FLAG_STAB_FOCUS = 85;
        public const int FLAG_PVP_EGG = 86;
        public const int FLAG_SHOW_MAGE_LOCS = 87;
        public const int FLAG_SHERIFF_CANDLE = 88;
        public const int FLAG_OATH_CANDLE = 89;
        /// <summary>
        /// One past the highest flag index (89 + 1), so it equals the number of flags; a flag given
        /// a value at or above it would fall outside the count that GetFlagCount reports.
        /// </summary>
        public const int TOTAL_FLAGS = 90;

        /// <summary>
        /// Subtype indices run 0 to 2, and TOTAL_SUBTYPES is again one past the last;
        /// GetSubtypeName has a case for each of the three.
        /// </summary>
        public const int SUBTYPE_TOOL = 0;
        public const int SUBTYPE_AMMUNITION = 1;
        public const int SUBTYPE_KEY = 2;
        public const int TOTAL_SUBTYPES = 3;

        /// <summary>
        /// Field indices run 0 to 41 in groups: replenish settings at 0 to 2, expansion settings at
        /// 3 to 5, the eight expansion tiers at 6 to 37, and four further settings at 38 to 41.
        /// </summary>
        public const int FIELD_REPLENISHABLE = 0;
        public const int FIELD_BASE_REPLENISH_COUNT = 1;
        public const int FIELD_REPLENISH_LOOT = 2;
        public const int FIELD_EXPANDABLE = 3;
        public const int FIELD_EXPANSION_MAX = 4;
        public const int FIELD_EXPANSION_COUNT_PER_TIER = 5;
        /// <summary>
        /// Each tier takes four consecutive indices: loot 1, its count, loot 2, its count. For tier
        /// t and slot s the loot index is 6 + 4(t-1) + 2(s-1) and its count is the next index; tier
        /// 3, slot 2 gives 6 + 8 + 2 = 16 with the count at 17, matching the constants here.
        /// </summary>
        public const int FIELD_EXPANSION_1_LOOT_1 = 6;
        public const int FIELD_EXPANSION_1_LOOT_1_COUNT = 7;
        public const int FIELD_EXPANSION_1_LOOT_2 = 8;
        public const int FIELD_EXPANSION_1_LOOT_2_COUNT = 9;
        public const int FIELD_EXPANSION_2_LOOT_1 = 10;
        public const int FIELD_EXPANSION_2_LOOT_1_COUNT = 11;
        public const int FIELD_EXPANSION_2_LOOT_2 = 12;
        public const int FIELD_EXPANSION_2_LOOT_2_COUNT = 13;
        public const int FIELD_EXPANSION_3_LOOT_1 = 14;
        public const int FIELD_EXPANSION_3_LOOT_1_COUNT = 15;
        public const int FIELD_EXPANSION_3_LOOT_2 = 16;
        public const int FIELD_EXPANSION_3_LOOT_2_COUNT = 17;
        public const int FIELD_EXPANSION_4_LOOT_1 = 18;
        public const int FIELD_EXPANSION_4_LOOT_1_COUNT = 19;
        public const int FIELD_EXPANSION_4_LOOT_2 = 20;
        public const int FIELD_EXPANSION_4_LOOT_2_COUNT = 21;
        public const int FIELD_EXPANSION_5_LOOT_1 = 22;
        public const int FIELD_EXPANSION_5_LOOT_1_COUNT = 23;
        public const int FIELD_EXPANSION_5_LOOT_2 = 24;
        public const int FIELD_EXPANSION_5_LOOT_2_COUNT = 25;
        public const int FIELD_EXPANSION_6_LOOT_1 = 26;
        public const int FIELD_EXPANSION_6_LOOT_1_COUNT = 27;
        public const int FIELD_EXPANSION_6_LOOT_2 = 28;
        public const int FIELD_EXPANSION_6_LOOT_2_COUNT = 29;
        public const int FIELD_EXPANSION_7_LOOT_1 = 30;
        public const int FIELD_EXPANSION_7_LOOT_1_COUNT = 31;
        public const int FIELD_EXPANSION_7_LOOT_2 = 32;
        public const int FIELD_EXPANSION_7_LOOT_2_COUNT = 33;
        public const int FIELD_EXPANSION_8_LOOT_1 = 34;
        public const int FIELD_EXPANSION_8_LOOT_1_COUNT = 35;
        public const int FIELD_EXPANSION_8_LOOT_2 = 36;
        public const int FIELD_EXPANSION_8_LOOT_2_COUNT = 37;
        /// <summary>
        /// These four come after the tier block numerically, yet CreateFields lists them near the
        /// top, so a field's position in that list differs from its index.
        /// </summary>
        public const int FIELD_MAX = 38;
        public const int FIELD_AUTO_MINIMUM = 39;
        public const int FIELD_USES_AMMO = 40;
        public const int FIELD_AMMO_PER_USE = 41;

        /// <summary>
        /// Returns TOTAL_FLAGS, so a caller iterating 0 to 89 and asking GetFlagName for each index
        /// always hits a dedicated case.
        /// </summary>
        public override int GetFlagCount() {
            return TOTAL_FLAGS;
        }

        /// <summary>
        /// Returns 3, covering the subtype constants 0 to 2.
        /// </summary>
        public override int GetSubtypeCount() {
            return TOTAL_SUBTYPES;
        }

        /// <summary>
        /// Cases appear out of numeric order, which has no effect because the switch matches by
        /// value.
        /// </summary>
        public override string GetSubtypeName(int idx) {
            switch (idx) {
                case SUBTYPE_AMMUNITION: return "Ammunition";
                case SUBTYPE_TOOL: return "Tool";
                case SUBTYPE_KEY: return "Key";
            }
            // Reached only for indices outside 0 to 2; whatever the base class returns is passed
            // through unchanged.
            return base.GetSubtypeName(idx);
        }

        /// <summary>
        /// Builds a new list on every call, so each caller gets its own LootField objects. All 42
        /// field indices appear exactly once, each passed as the first LootField argument.
        /// </summary>
        public override List<LootField> CreateFields() {
            // List order is not index order: FIELD_MAX (38) comes second, and FIELD_AUTO_MINIMUM,
            // FIELD_USES_AMMO and FIELD_AMMO_PER_USE (39 to 41) come before FIELD_EXPANDABLE (3),
            // so code walking this list by position sees a different sequence than by index. The
            // second argument follows the field names: 4 for every loot field, 2 for every count
            // or maximum, and 3 for Replenishable, Expandable, Auto Minimum and Uses Ammo.
            return new List<LootField> {
                new LootField(FIELD_REPLENISHABLE, 3),
                new LootField(FIELD_MAX, 2),
                new LootField(FIELD_BASE_REPLENISH_COUNT, 2),
                new LootField(FIELD_REPLENISH_LOOT, 4),
                new LootField(FIELD_AUTO_MINIMUM, 3),
                new LootField(FIELD_USES_AMMO, 3),
                new LootField(FIELD_AMMO_PER_USE, 2),
                new LootField(FIELD_EXPANDABLE, 3),
                new LootField(FIELD_EXPANSION_MAX, 2),
                new LootField(FIELD_EXPANSION_COUNT_PER_TIER, 2),
                new LootField(FIELD_EXPANSION_1_LOOT_1, 4),
                new LootField(FIELD_EXPANSION_1_LOOT_1_COUNT, 2),
                new LootField(FIELD_EXPANSION_1_LOOT_2, 4),
                new LootField(FIELD_EXPANSION_1_LOOT_2_COUNT, 2),
                new LootField(FIELD_EXPANSION_2_LOOT_1, 4),
                new LootField(FIELD_EXPANSION_2_LOOT_1_COUNT, 2),
                new LootField(FIELD_EXPANSION_2_LOOT_2, 4),
                new LootField(FIELD_EXPANSION_2_LOOT_2_COUNT, 2),
                new LootField(FIELD_EXPANSION_3_LOOT_1, 4),
                new LootField(FIELD_EXPANSION_3_LOOT_1_COUNT, 2),
                new LootField(FIELD_EXPANSION_3_LOOT_2, 4),
                new LootField(FIELD_EXPANSION_3_LOOT_2_COUNT, 2),
                new LootField(FIELD_EXPANSION_4_LOOT_1, 4),
                new LootField(FIELD_EXPANSION_4_LOOT_1_COUNT, 2),
                new LootField(FIELD_EXPANSION_4_LOOT_2, 4),
                new LootField(FIELD_EXPANSION_4_LOOT_2_COUNT, 2),
                new LootField(FIELD_EXPANSION_5_LOOT_1, 4),
                new LootField(FIELD_EXPANSION_5_LOOT_1_COUNT, 2),
                new LootField(FIELD_EXPANSION_5_LOOT_2, 4),
                new LootField(FIELD_EXPANSION_5_LOOT_2_COUNT, 2),
                new LootField(FIELD_EXPANSION_6_LOOT_1, 4),
                new LootField(FIELD_EXPANSION_6_LOOT_1_COUNT, 2),
                new LootField(FIELD_EXPANSION_6_LOOT_2, 4),
                new LootField(FIELD_EXPANSION_6_LOOT_2_COUNT, 2),
                new LootField(FIELD_EXPANSION_7_LOOT_1, 4),
                new LootField(FIELD_EXPANSION_7_LOOT_1_COUNT, 2),
                new LootField(FIELD_EXPANSION_7_LOOT_2, 4),
                new LootField(FIELD_EXPANSION_7_LOOT_2_COUNT, 2),
                new LootField(FIELD_EXPANSION_8_LOOT_1, 4),
                new LootField(FIELD_EXPANSION_8_LOOT_1_COUNT, 2),
                new LootField(FIELD_EXPANSION_8_LOOT_2, 4),
                new LootField(FIELD_EXPANSION_8_LOOT_2_COUNT, 2)
            };
        }

        /// <summary>
        /// Gives every one of the 42 field indices a label. Unlike the flag and subtype lookups, it
        /// never calls the base class.
        /// </summary>
        public override string GetFieldName(int idx) {
            switch (idx) {
                case FIELD_REPLENISHABLE: return "Replenishable";
                case FIELD_BASE_REPLENISH_COUNT: return "Base Replenish Count";
                case FIELD_REPLENISH_LOOT: return "Replenish Loot";
                case FIELD_EXPANDABLE: return "Expandable";
                case FIELD_EXPANSION_MAX: return "Expansion Max";
                case FIELD_EXPANSION_COUNT_PER_TIER: return "Expansion Count/Tier";
                // Only the Loot 1 label of each tier carries the tier number; the other three
                // labels read the same in all eight tiers, so the strings alone cannot tell index
                // 9 from index 13, both returning "- Count".
                case FIELD_EXPANSION_1_LOOT_1: return "Expand 1/Loot 1";
                case FIELD_EXPANSION_1_LOOT_1_COUNT: return "- Count";
                case FIELD_EXPANSION_1_LOOT_2: return "-Loot 2";
                case FIELD_EXPANSION_1_LOOT_2_COUNT: return "- Count";
                case FIELD_EXPANSION_2_LOOT_1: return "Expand 2/Loot 1";
                case FIELD_EXPANSION_2_LOOT_1_COUNT: return "- Count";
                case FIELD_EXPANSION_2_LOOT_2: return "-Loot 2";
                case FIELD_EXPANSION_2_LOOT_2_COUNT: return "- Count";
                case FIELD_EXPANSION_3_LOOT_1: return "Expand 3/Loot 1";
                case FIELD_EXPANSION_3_LOOT_1_COUNT: return "- Count";
                case FIELD_EXPANSION_3_LOOT_2: return "-Loot 2";
                case FIELD_EXPANSION_3_LOOT_2_COUNT: return "- Count";
                case FIELD_EXPANSION_4_LOOT_1: return "Expand 4/Loot 1";
                case FIELD_EXPANSION_4_LOOT_1_COUNT: return "- Count";
                case FIELD_EXPANSION_4_LOOT_2: return "-Loot 2";
                case FIELD_EXPANSION_4_LOOT_2_COUNT: return "- Count";
                case FIELD_EXPANSION_5_LOOT_1: return "Expand 5/Loot 1";
                case FIELD_EXPANSION_5_LOOT_1_COUNT: return "- Count";
                case FIELD_EXPANSION_5_LOOT_2: return "-Loot 2";
                case FIELD_EXPANSION_5_LOOT_2_COUNT: return "- Count";
                case FIELD_EXPANSION_6_LOOT_1: return "Expand 6/Loot 1";
                case FIELD_EXPANSION_6_LOOT_1_COUNT: return "- Count";
                case FIELD_EXPANSION_6_LOOT_2: return "-Loot 2";
                case FIELD_EXPANSION_6_LOOT_2_COUNT: return "- Count";
                case FIELD_EXPANSION_7_LOOT_1: return "Expand 7/Loot 1";
                case FIELD_EXPANSION_7_LOOT_1_COUNT: return "- Count";
                case FIELD_EXPANSION_7_LOOT_2: return "-Loot 2";
                case FIELD_EXPANSION_7_LOOT_2_COUNT: return "- Count";
                case FIELD_EXPANSION_8_LOOT_1: return "Expand 8/Loot 1";
                case FIELD_EXPANSION_8_LOOT_1_COUNT: return "- Count";
                case FIELD_EXPANSION_8_LOOT_2: return "-Loot 2";
                case FIELD_EXPANSION_8_LOOT_2_COUNT: return "- Count";
                case FIELD_MAX: return "Max";
                case FIELD_AUTO_MINIMUM: return "Auto Minimum";
                case FIELD_USES_AMMO: return "Uses Ammo";
                case FIELD_AMMO_PER_USE: return "Ammo Per Use";
            }
            // Returned for any index outside 0 to 41, including negative ones.
            return "Undefined field";
        }

        /// <summary>
        /// Every index from 0 to 89 has its own case, so the base implementation handles only
        /// out-of-range values. Cases are grouped loosely rather than in numeric order, which is
        /// harmless since matching is by value.
        /// </summary>
        public override string GetFlagName(int idx) {
            switch (idx) {
                case FLAG_HEALTH: return "Health";
                case FLAG_ANTIVENOM: return "Antivenom";
                // Several labels begin with a marker such as "+", ">" or "Ammo|"; the marker is
                // part of the returned string, so any caller comparing or sorting by name sees it
                // too.
                case FLAG_DRINKABLE: return "+Drinkable";
                case FLAG_EDIBLE: return "+Edible";
                case FLAG_THROWABLE: return "+Throwable";
                case FLAG_ARTIFACT: return "+Artifact";
                case FLAG_CRUSHABLE: return "+Crushable";
                case FLAG_INCENSE: return "+Incense";
                case FLAG_FIREBOMB: return "Firebomb";
                case FLAG_SALT_POUCH: return "Salt Pouch";
                case FLAG_ETCHED_BONES: return "Etched Bones";
                case FLAG_HAWTHORN_INCENSE: return "Hawthorn Incense";

                case FLAG_STAB_BLADE: return "+Stab Blade";
                case FLAG_BURNER: return "+Burner";
                case FLAG_TAR_CLOTH: return "+Tar Cloth";
                case FLAG_INC_FOCUS: return "Inc Focus";
                case FLAG_STAB_RAGE: return "Stab Rage";
                case FLAG_TAR_FIRE: return "Tar Fire";
                case FLAG_TAR_COLD: return "Tar Cold";
                case FLAG_TAR_POISON: return "Tar Poison";
                case FLAG_TAR_LIGHT: return "Tar Light";
                case FLAG_TAR_DARK: return "Tar Dark";
                case FLAG_INC_BLESS: return "Inc Bless";
                case FLAG_INC_HEAL: return "Inc Heal";
                case FLAG_INC_RAGE: return "Inc Rage";
                case FLAG_INC_STAMINA: return "Inc Stamina";
                case FLAG_STAB_AMMO: return "Stab Ammo";


                case FLAG_RARE: return "Rare";
                case FLAG_VERY_RARE: return "Very Rare";
                case FLAG_LEGENDARY: return "Legendary";
                case FLAG_PORTAL_STONE: return "Portal Stone";
                // The six ammo flags at 14 to 19 all share the "Ammo|" prefix followed by the
                // kind.
                case FLAG_INCENDIARY_AMMO: return "Ammo|Incendiary";
                case FLAG_EXPLOSIVE_AMMO: return "Ammo|Explosive";
                case FLAG_POISON_AMMO: return "Ammo|Poison";
                case FLAG_CRYO_AMMO: return "Ammo|Cryo";
                case FLAG_DIVINE_AMMO: return "Ammo|Divine";
                case FLAG_CURSED_AMMO: return "Ammo|Cursed";
                case FLAG_BREATH: return "+Breath";
                case FLAG_BREATH_NECRO: return "Breath Necro";
                case FLAG_BREATH_AERO: return "Breath Aero";
                case FLAG_BREATH_DRACO: return "Breath Draco";
                case FLAG_BREATH_TERRA: return "Breath Terra";
                case FLAG_BREATH_KINETO: return "Breath Kineto";
                case FLAG_FOCUS: return "Focus";
                case FLAG_TINY_HEAL: return "Tiny Heal";
                case FLAG_ANTITOXIN: return "Antitoxin";
                case FLAG_RESTORE_REVIVE: return "Restore Revive";
                case FLAG_KEY_ITEM: return "Key Item";
                case FLAG_HOST_COOP: return ">Host Coop";
                case FLAG_JOIN_COOP: return ">Join Coop";
                case FLAG_SHROUD_INVASION: return ">Shroud Invasion";
                case FLAG_CHAOS_INVASION: return ">Chaos Invasion";
                case FLAG_CANDLE: return "+Candle";
                case FLAG_PAGE: return "+Page";
                case FLAG_BLUEHEART_INVASION: return ">Blueheart Invasion";
                case FLAG_ALCHEMY: return "+Alchemy";
                case FLAG_CENSER: return "Censer";
                case FLAG_SNUFFER: return "+Snuffer";
                case FLAG_RESET_QP_TIMER: return "Reset QP Timer";
                case FLAG_CANCEL_QP_SEARCH: return "Cancel QP Search";
                case FLAG_SALT_1: return "Salt 1";
                case FLAG_SALT_2: return "Salt 2";
                case FLAG_SALT_3: return "Salt 3";
                case FLAG_SALT_4: return "Salt 4";
                case FLAG_SALT_5: return "Salt 5";
                case FLAG_SALT_6: return "Salt 6";
                case FLAG_SALT_7: return "Salt 7";
                case FLAG_SALT_8: return "Salt 8";
                case FLAG_SILVER_BAG: return "+Silverbag";
                case FLAG_SILVER_100: return "Silver 100";
                case FLAG_SILVER_500: return "Silver 500";
                case FLAG_SILVER_1000: return "Silver 1000";
                case FLAG_CHAOSGIFT_GOOD: return "Chaos Gift (Good)";
                case FLAG_CHAOSGIFT_BAD: return "Chaos Gift (Bad)";
                case FLAG_CHAOSGIFT_SURPRISE: return "Chaos Gift (Surprise)";
                case FLAG_MESSAGE_POST: return "+Message Post";
                case FLAG_CHAOS_GIFT: return "+Chaos Gift";
                case FLAG_FIELD_REPLENISHABLE: return "Field Replenishable";
                case FLAG_HOST_INVASION: return ">Host Invasion";
                case FLAG_CHAMELEON: return "Chameleon";
                case FLAG_SIGHT: return "Sight";
                case FLAG_BLIND: return "Blind";
                case FLAG_NOSHOW: return "Nowshow";
                case FLAG_NO_SELL: return "No Sell";

                case FLAG_RESET_ROAMING: return "Reset roaming";
                case FLAG_STAB_FOCUS: return "Stab focus";
                case FLAG_PVP_EGG: return "PvP egg";
                case FLAG_SHOW_MAGE_LOCS: return "Show Mage Locs";
                case FLAG_SHERIFF_CANDLE: return ">Sheriff Candle";
                case FLAG_OATH_CANDLE: return ">Oath Candle";
            }
            // Reached only for indices below 0 or at or above TOTAL_FLAGS.
            return base.GetFlagName(idx);
        }

    }
}
