/*
 * Holds the thirty-one selectable colours in a static list; Init adds them in the order of the
 * named constants, so each constant is a list position and TOTAL_COLORS matches the count. Each
 * entry carries an RGB colour, its burnt grey variant and a localized name resolved at Init time.
 * GetColor picks between the two variants from the player's hazeburnt flag, so a colour is
 * requested by index and player rather than by reading the list.
 */
using ProjectMage.player;
using System.Collections.Generic;

namespace Bestiary.cosmetics
{
    public class ColorCatalog
    {
        /// <summary>
        /// Null until Init runs, and rebuilt from scratch on every Init call.
        /// </summary>
        public static List<CosmeticColor> color;

        /// <summary>
        /// These indices follow the Add order in Init; inserting or moving an Add shifts every
        /// constant after it.
        /// </summary>
        public const int SUNFLOWER_BLONDE = 0;
        public const int PURE_DIAMOND = 1;
        public const int CARAMEL = 2;
        public const int LIGHT_ASH_BLONDE = 3;
        public const int LIGHT_BLONDE = 4;
        public const int HOT_TOFFEE = 5;
        public const int SPARKLING_AMBER = 6;
        public const int HAVANA_BROWN = 7;
        public const int BEELINE_HONEY = 8;
        public const int MEDIUM_CHAMPAGNE = 9;

        public const int ESPRESSO = 10;
        public const int FRENCH_ROAST = 11;
        public const int COPPER_SHIMMER = 12;
        public const int LIGHT_COOL_BROWN = 13;
        public const int LIGHT_BROWN = 14;
        public const int RUBY_FUSION = 15;
        public const int CRUSHED_GARNET = 16;
        public const int BLOWOUT_BURGUNDY = 17;
        public const int CHOCOLATE_BROWN = 18;
        public const int DARK_GOLDEN_BROWN = 19;

        public const int CHOCOLATE_CHERRY = 20;
        public const int MIDNIGHT_RUBY = 21;
        public const int LEATHER_BLACK = 22;
        public const int REDDISH_BLONDE = 23;
        public const int LIGHT_AUBURN = 24;
        public const int RED = 25;
        public const int PURPLE = 26;
        public const int PINK = 27;
        public const int BLUE = 28;
        public const int TEAL = 29;

        public const int GREEN = 30;

        public const int TOTAL_COLORS = 31;

        public static void Init()
        {
            color = new List<CosmeticColor>();

            // Channels are given as 0 to 255 and divided by 255 in CosmeticColor; the names come
            // from the localization table when Init runs.
            color.Add(new CosmeticColor(242, 212, 176, Chronicler.dialog.LocStrings.GetLocStr(707)));
            color.Add(new CosmeticColor(242, 226, 201, Chronicler.dialog.LocStrings.GetLocStr(701)));
            color.Add(new CosmeticColor(186, 141, 112, Chronicler.dialog.LocStrings.GetLocStr(680)));
            color.Add(new CosmeticColor(241, 212, 182, Chronicler.dialog.LocStrings.GetLocStr(693)));
            color.Add(new CosmeticColor(249, 222, 177, Chronicler.dialog.LocStrings.GetLocStr(695)));
            color.Add(new CosmeticColor(160, 115, 86, Chronicler.dialog.LocStrings.GetLocStr(691)));
            color.Add(new CosmeticColor(178, 133, 102, Chronicler.dialog.LocStrings.GetLocStr(706)));
            color.Add(new CosmeticColor(160, 129, 111, Chronicler.dialog.LocStrings.GetLocStr(690)));
            color.Add(new CosmeticColor(219, 180, 141, Chronicler.dialog.LocStrings.GetLocStr(677)));
            color.Add(new CosmeticColor(181, 137, 108, Chronicler.dialog.LocStrings.GetLocStr(698)));

            color.Add(new CosmeticColor(118, 88, 78, Chronicler.dialog.LocStrings.GetLocStr(687)));
            color.Add(new CosmeticColor(102, 68, 58, Chronicler.dialog.LocStrings.GetLocStr(688)));
            color.Add(new CosmeticColor(204, 128, 79, Chronicler.dialog.LocStrings.GetLocStr(684)));
            color.Add(new CosmeticColor(113, 95, 73, Chronicler.dialog.LocStrings.GetLocStr(697)));
            color.Add(new CosmeticColor(96, 74, 60, Chronicler.dialog.LocStrings.GetLocStr(696)));
            color.Add(new CosmeticColor(160, 81, 84, Chronicler.dialog.LocStrings.GetLocStr(705)));
            color.Add(new CosmeticColor(134, 84, 83, Chronicler.dialog.LocStrings.GetLocStr(685)));
            color.Add(new CosmeticColor(111, 63, 77, Chronicler.dialog.LocStrings.GetLocStr(678)));
            color.Add(new CosmeticColor(90, 67, 53, Chronicler.dialog.LocStrings.GetLocStr(681)));
            color.Add(new CosmeticColor(88, 65, 47, Chronicler.dialog.LocStrings.GetLocStr(686)));

            color.Add(new CosmeticColor(125, 87, 100, Chronicler.dialog.LocStrings.GetLocStr(682)));
            color.Add(new CosmeticColor(108, 81, 88, Chronicler.dialog.LocStrings.GetLocStr(699)));
            color.Add(new CosmeticColor(52, 55, 64, Chronicler.dialog.LocStrings.GetLocStr(692)));
            color.Add(new CosmeticColor(220, 161, 129, Chronicler.dialog.LocStrings.GetLocStr(704)));
            color.Add(new CosmeticColor(135, 79, 54, Chronicler.dialog.LocStrings.GetLocStr(694)));
            // Saturated entries like this one still get a grey burnt variant: (255, 0, 0) averages
            // to 1/3, giving burnt channels of about 0.233, 0.25 and 0.267.
            color.Add(new CosmeticColor(255, 0, 0, Chronicler.dialog.LocStrings.GetLocStr(703)));
            color.Add(new CosmeticColor(255, 0, 255, Chronicler.dialog.LocStrings.GetLocStr(702)));
            color.Add(new CosmeticColor(255, 150, 255, Chronicler.dialog.LocStrings.GetLocStr(700)));
            color.Add(new CosmeticColor(50, 70, 255, Chronicler.dialog.LocStrings.GetLocStr(679)));
            color.Add(new CosmeticColor(0, 200, 255, Chronicler.dialog.LocStrings.GetLocStr(708)));

            color.Add(new CosmeticColor(0, 255, 0, Chronicler.dialog.LocStrings.GetLocStr(689)));
        }

        /// <summary>
        /// A null pStats counts as not hazeburnt and yields the normal colour. idx is not
        /// range-checked here, so a value outside 0 to TOTAL_COLORS - 1 makes the List indexer
        /// throw ArgumentOutOfRangeException. For CARAMEL (186, 141, 112) a hazeburnt player gets
        /// about (0.402, 0.430, 0.459) instead of (0.729, 0.553, 0.439).
        /// </summary>
        public static Common.Color GetColor(int idx, PlayerStats pStats)
        {
            if (pStats != null && pStats.hazeburnt)
                return color[idx].burntColor;
            else
                return color[idx].color;
        }
    }

}
