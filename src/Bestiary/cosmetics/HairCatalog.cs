/*
 * Builds the nineteen hair styles in a static list whose positions match the HAIR_ constants, then
 * derives hairIdx, the same indices ordered by each style's localized name. Init must run before
 * either list is read, and each run rebuilds both, so the sorted order follows the localized names
 * current at that time.
 */
using Chronicler.dialog;
using System.Collections.Generic;
using System.Linq;

namespace Bestiary.cosmetics
{
    public class HairCatalog
    {
        public static List<Hair> hair;
        /// <summary>
        /// Holds every hair index exactly once, in ascending name order; hair[hairIdx[0]] is the
        /// alphabetically first style.
        /// </summary>
        public static List<int> hairIdx;

        public const int HAIR_BALD = 0;
        public const int HAIR_SHORT = 1;
        public const int HAIR_SHAGGY = 2;
        public const int HAIR_BUN = 3;
        public const int HAIR_FADE = 4;
        public const int HAIR_PRINCESS = 5;
        public const int HAIR_MONASTIC = 6;
        public const int HAIR_MOHAWK = 7;
        public const int HAIR_MESSY = 8;
        public const int HAIR_SLICK = 9;
        public const int HAIR_CURLY = 10;
        public const int HAIR_NATURAL = 11;
        public const int HAIR_BALDING = 12;
        public const int HAIR_NOVEL = 13;
        public const int HAIR_TWISTFADE = 14;
        public const int HAIR_SHORTFADE = 15;
        public const int HAIR_CLEANFADE = 16;
        public const int HAIR_FADEHAWK = 17;
        public const int HAIR_CURLYHAWK = 18;

        public const int TOTAL_HAIR_TYPES = 19;

        public static void Init()
        {
            hair = new List<Hair>();
            // HAIR_BALD passes null for every image, so all its texture indices are -1.
            hair.Add(new Hair( null,            LocStrings.GetLocStr(709), null, null));
            hair.Add(new Hair( "hair_short",    LocStrings.GetLocStr(730), null, null));
            hair.Add(new Hair( "hair_shaggy",   LocStrings.GetLocStr(729), null, null));
            hair.Add(new Hair( "hair_bun",      LocStrings.GetLocStr(711), null, null));
            hair.Add(new Hair( "hair_fade",     LocStrings.GetLocStr(717), null, null));
            hair.Add(new Hair( "hair_princess", LocStrings.GetLocStr(726), null, null));
            hair.Add(new Hair( "hair_monastic", LocStrings.GetLocStr(722), null, null));
            hair.Add(new Hair( "hair_mohawk",   LocStrings.GetLocStr(721), null, null));
            hair.Add(new Hair( "hair_messy",    LocStrings.GetLocStr(720), null, null));
            hair.Add(new Hair( "hair_slick",    LocStrings.GetLocStr(732), null, null));
            hair.Add(new Hair( "hair_curly",    LocStrings.GetLocStr(714), null, null));
            hair.Add(new Hair( "hair_natural",  LocStrings.GetLocStr(723), null, null));
            hair.Add(new Hair( "hair_balding",  LocStrings.GetLocStr(710), null, null));
            hair.Add(new Hair( "hair_novel",    LocStrings.GetLocStr(724), null, null));
            hair.Add(new Hair( "hair_twistfade",LocStrings.GetLocStr(733), null, null));
            hair.Add(new Hair( "hair_shortfade",LocStrings.GetLocStr(731), null, null));
            hair.Add(new Hair( "hair_cleanfade",LocStrings.GetLocStr(713), null, null));
            hair.Add(new Hair( "hair_fadehawk", LocStrings.GetLocStr(718), null, null));
            hair.Add(new Hair( "hair_curlyhawk",LocStrings.GetLocStr(715), null, null));

            // Must follow the Adds, because the ordering reads hair.Count and every name.
            MakeOrderedHairList();
        }

        /// <summary>
        /// Maps each index to its name, sorts the pairs by name with LINQ orderby using the default
        /// string comparer, copies them into a new dictionary and appends the keys in enumeration
        /// order. orderby is stable, so styles with identical names keep ascending index order.
        /// Example: names B, A, C at indices 0, 1, 2 give hairIdx 1, 0, 2.
        /// </summary>
        private static void MakeOrderedHairList()
        {
            hairIdx = new List<int>();

            Dictionary<int, string> dict = new Dictionary<int, string>();
            for(int i = 0; i < hair.Count; i++)
            {
                dict.Add(i, hair[i].name.ToString());
            }
            var sortedDict = from entry in dict orderby entry.Value ascending select entry;
            dict = sortedDict.ToDictionary(x => x.Key, x => x.Value);

            foreach(KeyValuePair<int, string> kvp in dict)
            {
                hairIdx.Add(kvp.Key);
            }
        }
    }
}
