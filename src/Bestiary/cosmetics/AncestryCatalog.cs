/*
 * Builds the fixed list of character ancestries and a flat table of texture indices for every
 * ancestry and sex pair, then maps a sex and ancestry to one of those textures. Init must run
 * first, and SexCatalog.sex must hold at least two entries, before CreateTextureList reads both to
 * build the table. GetTexIdx relies on the table's layout: two entries per ancestry in list order,
 * followed by the male and female Hazeburnt textures at the end.
 */
using Chronicler.dialog;
using ProjectMage;
using ProjectMage.player;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Bestiary.cosmetics
{
    public class AncestryCatalog
    {
        public static List<Ancestry> ancestry;
        #region Variables
        public const int ANCESTRY_DUSK = 0;
        public const int ANCESTRY_GULCHMIRE = 8;
        public const int ANCESTRY_HIGHLANDER = 1;
        public const int ANCESTRY_JINDEREN = 7;
        public const int ANCESTRY_MOUNTAIN = 2;
        public const int ANCESTRY_OASIS = 3;
        public const int ANCESTRY_SUN = 4;
        public const int ANCESTRY_VALLEY = 6;
        public const int ANCESTRY_WOOD = 5;
        public const int HAZE_OVERRIDE_HAZEBURNT = 1;
        public const int HAZE_OVERRIDE_HUMAN = 0;
        public const int TOTAL_ANCESTRIES = 9;
        public const int TOTAL_CLASSIC_ANCESTRIES = 7;
        /// <summary>
        /// Holds TOTAL_ANCESTRIES * 2 = 18 ancestry entries at ancestry * 2 + sex, then the two
        /// Hazeburnt entries at 18 and 19, for 20 in all.
        /// </summary>
        public static List<int> textureList;
        #endregion
        public static void Init()
        {
            // Entries are added in the order of the ANCESTRY_ constant values, so list position
            // equals the constant. The constants are declared alphabetically, so it is the values,
            // not the declaration order, that this list must follow.
            ancestry = new List<Ancestry>();
            ancestry.Add(new Ancestry(LocStrings.GetLocStr(341), "hero2")); // Dusk.
            ancestry.Add(new Ancestry(LocStrings.GetLocStr(343), "hero")); // Highlander.
            ancestry.Add(new Ancestry(LocStrings.GetLocStr(345), "hero6")); // Mountain.
            ancestry.Add(new Ancestry(LocStrings.GetLocStr(346), "hero7")); // Oasis.
            ancestry.Add(new Ancestry(LocStrings.GetLocStr(347), "hero4")); // Sun.
            ancestry.Add(new Ancestry(LocStrings.GetLocStr(349), "hero3")); // Wood.
            ancestry.Add(new Ancestry(LocStrings.GetLocStr(348), "hero5")); // Valley.
            ancestry.Add(new Ancestry(LocStrings.GetLocStr(344), "hero8")); // Jinderen.
            ancestry.Add(new Ancestry(LocStrings.GetLocStr(342), "hero9")); // Gulchmire.
        }

        public static void CreateTextureList()
        {
            textureList = new List<int>();
            for (int i = 0; i < TOTAL_ANCESTRIES; i++) {
                for (int x = 0; x < 2; x++) {
                    // Ancestry+Sex pairing.
                    textureList.Add(ProjectMage.texturesheet.Textures.GetTextureIdx(ancestry[i].path + "_" + SexCatalog.sex[x].path));
                }
            }

            // Hazeburnt.
            textureList.Add(ProjectMage.texturesheet.Textures.GetTextureIdx("herox_male"));
            textureList.Add(ProjectMage.texturesheet.Textures.GetTextureIdx("herox_female"));
        }

        public static int GetTexIdx(int sex, int ancestry)
        {
            return GetTexIdx(sex, ancestry, null, -1);
        }

        public static int GetTexIdx(int sex, int ancestry, Player p, int hazeburntOverride = -1)
        {
            // For example, Oasis (3) with sex 1 gives 7, the texture for "hero7" joined with sex
            // 1's path.
            int idx = (ancestry * 2) + (sex);
            
            // Override for Hazeburnt.
            if ( hazeburntOverride > -1 ) {
                if ( hazeburntOverride == HAZE_OVERRIDE_HAZEBURNT ) {
                    idx = textureList.Count - 2 + sex;
                } 
            } else if ( p != null ) {
                if ( p.stats.hazeburnt ) {
                    idx = textureList.Count - 2 + sex;
                }
            }

            // A negative or too-large index returns 0 instead of throwing.
            if ( idx > -1 && idx < textureList.Count ) {
                return textureList[idx];
            }

            return 0; // null texture default.
        }
    }
}
