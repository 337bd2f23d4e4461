/*
 * Builds the static list of eight character classes, each a CosmeticClass holding a localized
 * name, the loot names for its starting equipment slots and its base stats. Init adds the classes
 * in the order of the CLASS_ constants, so those constants double as list positions and
 * TOTAL_CLASSES equals the final count. Names and loot indices are resolved while Init runs, so
 * the list reflects the localized strings and the loot catalog as they stand at that moment.
 */
using Chronicler.dialog;
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace Bestiary.cosmetics
{
    public class ClassCatalog
    {
        /// <summary>
        /// Null until Init runs; each call to Init replaces it with a new list, so a reference
        /// taken earlier still points at the old entries.
        /// </summary>
        public static List<CosmeticClass> cosmeticClass;

        /// <summary>
        /// Each CLASS_ value is the list position of the matching Add in Init; reordering those
        /// calls changes which class a constant selects.
        /// </summary>
        public const int CLASS_ASSASSIN = 0;
        public const int CLASS_CLERIC = 1;
        public const int CLASS_DUELIST = 2;
        public const int CLASS_FIGHTER = 3;
        public const int CLASS_HIGHBLADE = 4;
        public const int CLASS_PALADIN = 5;
        public const int CLASS_RANGER = 6;
        public const int CLASS_SAGE = 7;

        public const int TOTAL_CLASSES = 8;

        /// <summary>
        /// Must run before cosmeticClass is read; Cosmetics.Initialize calls it after the other
        /// visual catalogs and before CrimeCatalog.
        /// </summary>
        public static void Init()
        {
            cosmeticClass = new List<CosmeticClass>();

            // Arguments run name, sixteen loot names in LOOT_ slot order, nine stats, then three
            // unlock values. For this entry stat[0] is 5, stat[1] is 14, stat[8] is 9, and the
            // unlocks are 0, 18 and 31. Every class uses dagger_base for the dagger slot.
            cosmeticClass.Add(new CosmeticClass(DialogMgr.GetLocStr(551), "assassin_helm", "assassin_armor", "assassin_gloves",
                                                "assassin_boots", "daggers_hunter", "throwing_dagger", "arrow",
                                                "", "", "", "dagger_base", "", "", "",
                                                "", "", 5, 14, 7, 11, 9,
                                                5, 5, 5, 9, 0, 18, 31));
            // The cleric and sage entries also fill the first consumable slot with focus_potion;
            // the other classes leave every consumable slot as an empty string.
            cosmeticClass.Add(new CosmeticClass(DialogMgr.GetLocStr(552), "cleric_helm", "cleric_armor", "cleric_gloves",
                                                "cleric_boots", "mace_simple", "crossbow_simple", "arrow",
                                                "", "", "", "dagger_base", "focus_potion", "", "",
                                                "", "", 7, 6, 8, 6, 7,
                                                5, 13, 10, 8, 17, 308, 48));
            cosmeticClass.Add(new CosmeticClass(DialogMgr.GetLocStr(553), "fencer_helm", "fencer_armor", "fencer_gloves",
                                                "fencer_boots", "rapier_steel", "crossbow_wood", "arrow",
                                                "", "", "", "dagger_base", "", "", "",
                                                "", "", 6, 13, 9, 11, 6,
                                                5, 5, 5, 10, 0, 21, 33));
            cosmeticClass.Add(new CosmeticClass(DialogMgr.GetLocStr(554), "heavy_helm", "heavy_armor", "heavy_gloves",
                                                "heavy_boots", "vanguard_battleaxe", "throwing_axe", "arrow",
                                                "", "", "", "dagger_base", "", "", "",
                                                "", "", 12, 6, 12, 6, 12,
                                                5, 5, 5, 7, 12, 2, 215));
            cosmeticClass.Add(new CosmeticClass(DialogMgr.GetLocStr(555), "swordsman_helm", "swordsman_armor", "swordsman_gloves",
                                                "swordsman_boots", "katana_steel", "bow_simple", "arrow",
                                                "", "", "", "dagger_base", "", "", "",
                                                "", "", 6, 12, 12, 10, 8,
                                                5, 5, 5, 7, 47, 20, 10));
            cosmeticClass.Add(new CosmeticClass(DialogMgr.GetLocStr(557), "paladin_helm", "paladin_armor", "paladin_gloves",
                                                "paladin_boots", "vanguard_paladin", "throwing_axe", "arrow",
                                                "", "", "", "dagger_base", "", "", "",
                                                "", "", 10, 5, 9, 6, 10,
                                                5, 10, 10, 5, 10, 215, 308));
            cosmeticClass.Add(new CosmeticClass(DialogMgr.GetLocStr(558), "thief_helm", "thief_armor", "thief_gloves",
                                                "thief_boots", "spear_wood", "bow_wood", "arrow",
                                                "", "", "", "dagger_base", "", "", "",
                                                "", "", 9, 12, 9, 10, 9,
                                                5, 5, 5, 6, 24, 23, 28));
            cosmeticClass.Add(new CosmeticClass(DialogMgr.GetLocStr(559), "sage_helm", "sage_armor", "sage_gloves",
                                                "sage_boots", "stave_iron", "channeler_sage", "arrow",
                                                "", "", "", "dagger_base", "focus_potion", "", "",
                                                "", "", 6, 8, 7, 7, 8,
                                                13, 5, 10, 6, 321, 26, 30));
        }
    }
}
