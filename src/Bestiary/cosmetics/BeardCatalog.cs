/*
 * Builds the static list of beard styles in the order of the BEARD_ constant values, so each
 * constant is that style's index in the list and TOTAL_BEARD_TYPES matches its length of 8.
 */
using System.Collections.Generic;

using Chronicler.dialog;

namespace Bestiary.cosmetics
{
    public class BeardCatalog
    {
        public const int BEARD_BEARD = 1;
        public const int BEARD_BUSHY = 2;
        public const int BEARD_CHOPS = 7;
        public const int BEARD_GOATEE = 5;
        public const int BEARD_MOUSTACHE = 4;
        public const int BEARD_NONE = 0;
        public const int BEARD_ONLY_GOAT = 6;
        public const int BEARD_TRIMMED = 3;
        public const int TOTAL_BEARD_TYPES = 8;

        public static List<Beard> beard;

        public static void Init()
        {
            // Each Beard resolves its textures at construction, so the texture sheet is consulted
            // during Init. None has both slots at -1, Chops has no helm-cover image, and Bushy is
            // the only style whose helm-cover texture differs from its normal one.
            beard = new List<Beard>();
            beard.Add(new Beard(null, LocStrings.GetLocStr(466), null)); // None.
            beard.Add(new Beard("beard_beard", LocStrings.GetLocStr(456), "beard_beard")); // Beard.
            beard.Add(new Beard("beard_bushy", LocStrings.GetLocStr(458), "beard_bushy_hood")); // Bushy.
            beard.Add(new Beard("beard_trimmed", LocStrings.GetLocStr(468), "beard_trimmed")); // Trimmed.
            beard.Add(new Beard("beard_moustache", LocStrings.GetLocStr(462), "beard_moustache")); // Moustache.
            beard.Add(new Beard("beard_goatee", LocStrings.GetLocStr(460), "beard_goatee")); // Goatee.
            beard.Add(new Beard("beard_onlygoat", LocStrings.GetLocStr(464), "beard_onlygoat")); // Only Goat.
            beard.Add(new Beard("beard_chops", LocStrings.GetLocStr(459), null)); // Chops.
        }
    }
}
