/*
 * Builds the list of crimes in a fixed order whose positions match the CRIME_ constants, each with
 * a localized name and a loot string that may carry a '/count' suffix. Init must run before crime
 * is read, and calling it again builds a fresh list.
 */
using System.Collections.Generic;
using Chronicler.dialog;

namespace ProjectMage.player.cosmetics {
    public class CrimeCatalog {
        public const int CRIME_ALCHEMY        = 0;
        public const int CRIME_ARSON          = 1;
        public const int CRIME_BLASPHEMY      = 2;
        public const int CRIME_BRIGANDRY      = 3;
        public const int CRIME_DRUNKENNESS    = 4;
        public const int CRIME_FORGERY        = 5;
        public const int CRIME_HERESY         = 6;
        public const int CRIME_LASCIVIOUSNESS = 7;
        public const int CRIME_SMUGGLING      = 8;
        public const int CRIME_SUMPTUOUSNESS  = 9;
        public const int CRIME_USURY          = 10;
        public const int CRIME_VAGRANCY       = 11;

        /// <summary>
        /// Twelve entries, 0 through 11. A new crime takes index 12, raises this to 13, and is
        /// added at the end of Init so that its position matches.
        /// </summary>
        public const int TOTAL_CRIMES = 12;

        public static List<Crime> crime;
        
        public static void Init() {
            crime = new List<Crime>();
            // The order of the Add calls sets each crime's index, so it must follow the constants;
            // the string ids rise from 579 to 590 in the same order.
            crime.Add(new Crime(LocStrings.GetLocStr(579), "alchemy_fire/3"));
            crime.Add(new Crime(LocStrings.GetLocStr(580), "firebomb/5"));
            crime.Add(new Crime(LocStrings.GetLocStr(581), "censer"));
            crime.Add(new Crime(LocStrings.GetLocStr(582), "dagger_brigand"));
            crime.Add(new Crime(LocStrings.GetLocStr(583), "wineskin/5"));
            crime.Add(new Crime(LocStrings.GetLocStr(584), "key_forged"));
            crime.Add(new Crime(LocStrings.GetLocStr(585), "key_fumie"));
            crime.Add(new Crime(LocStrings.GetLocStr(586), "key_hair"));
            crime.Add(new Crime(LocStrings.GetLocStr(587), "key_lantern"));
            crime.Add(new Crime(LocStrings.GetLocStr(588), "ring_signet"));
            crime.Add(new Crime(LocStrings.GetLocStr(589), "silverbag_1000"));
            crime.Add(new Crime(LocStrings.GetLocStr(590), "key_doll"));
        }
    }
}
