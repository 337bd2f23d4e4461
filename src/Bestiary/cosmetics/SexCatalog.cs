/*
 * Builds the two-entry sex list in Init; SEX_MALE and SEX_FEMALE are list positions, with names
 * localized at that time and paths "male" and "female".
 */
using ProjectMage.gamestate;
using System.Collections.Generic;

namespace Bestiary.cosmetics
{
    public class SexCatalog
    {
        public static List<Sex> sex;

        public const int SEX_MALE = 0;
        public const int SEX_FEMALE = 1;

        public const int TOTAL_SEXES = 2;

        public static void Init()
        {
            sex = new List<Sex>();

            sex.Add(new Sex(Chronicler.dialog.LocStrings.GetLocStr(951), "male"));
            sex.Add(new Sex(Chronicler.dialog.LocStrings.GetLocStr(950), "female"));
        }
    }
}
