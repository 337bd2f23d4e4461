/*
 * Holds the seven eye colours as CosmeticColor entries in a static list, added in the order of the
 * named constants so each constant is a list position and TOTAL_EYE_COLORS is the count. Each
 * entry also gets a burnt grey variant, but ColorCatalog.GetColor reads only its own list, not
 * this one.
 */
using System.Collections.Generic;

namespace Bestiary.cosmetics
{
    public class EyeCatalog
    {
        /// <summary>
        /// Null until Init; rebuilt on each call.
        /// </summary>
        public static List<CosmeticColor> color;

        public const int AMBER = 0;
        public const int BLUE = 1;
        public const int BROWN = 2;
        public const int EMERALD = 3;
        public const int GOLD = 4;
        public const int SAPPHIRE = 5;
        public const int SILVER = 6;

        public const int TOTAL_EYE_COLORS = 7;

        public static void Init()
        {
            color = new List<CosmeticColor>();

            color.Add(new CosmeticColor(118, 112, 47, Chronicler.dialog.LocStrings.GetLocStr(650)));
            color.Add(new CosmeticColor(0, 144, 255, Chronicler.dialog.LocStrings.GetLocStr(651)));
            color.Add(new CosmeticColor(137, 100, 56, Chronicler.dialog.LocStrings.GetLocStr(652)));
            color.Add(new CosmeticColor(62, 188, 98, Chronicler.dialog.LocStrings.GetLocStr(654)));
            color.Add(new CosmeticColor(255, 234, 0, Chronicler.dialog.LocStrings.GetLocStr(655)));
            color.Add(new CosmeticColor(0, 228, 255, Chronicler.dialog.LocStrings.GetLocStr(656)));
            color.Add(new CosmeticColor(157, 157, 157, Chronicler.dialog.LocStrings.GetLocStr(657)));
        }
    }
}
