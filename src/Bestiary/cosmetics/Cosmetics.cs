/*
 * Numbers the eleven cosmetic categories 0 to 10, with TOTAL_COSMETICS as their count, and
 * Initialize builds every cosmetic catalog by calling each Init.
 */
using Bestiary.cosmetics;
using ProjectMage.player.cosmetics;

namespace Bestiary.cosmetics
{
    public class Cosmetics
    {
        public const int COSMETIC_SEX = 0;
        public const int COSMETIC_ANCESTRY = 1;
        public const int COSMETIC_EYE_COLOR = 2;
        public const int COSMETIC_HAIR = 3;
        public const int COSMETIC_HAIR_COLOR = 4;
        public const int COSMETIC_BEARD = 5;
        public const int COSMETIC_BEARD_COLOR = 6;
        public const int COSMETIC_EYEBROW_COLOR = 7;
        public const int COSMETIC_CLASS = 8;
        public const int COSMETIC_CRIME = 9;
        public const int COSMETIC_UNUSED = 10;

        public const int TOTAL_COSMETICS = 11;

        /// <summary>
        /// Must run before any catalog list is read; the catalogs shown here allocate new lists in
        /// Init, so calling it again rebuilds them rather than appending.
        /// </summary>
        public static void Initialize()
        {
            HairCatalog.Init();
            BeardCatalog.Init();
            ColorCatalog.Init();
            AncestryCatalog.Init();
            SexCatalog.Init();
            EyeCatalog.Init();
            ClassCatalog.Init();

            CrimeCatalog.Init();
        }
    }
}
