/*
 * Holds the element ids shared by the particle code and converts other values into them. Element
 * ids are plain ints from 0 (none) to 45. GetMagicFromMonsterFlag and GetElemFromString map
 * monster flags and lowercase names to these ids, and the two glow lookups turn an id into a
 * colour vector. Every lookup returns a default for unknown input rather than failing: ELEM_NONE
 * for ids, and (1, 0, 1) for colours.
 */
using Common;

namespace ProjectMage.particles.particles.magic
{
    public class Magic
    {
        /// <summary>
        /// AuraBit reads aux % 128 as one of these ids, so an id must stay below 128 to fit its
        /// packing.
        /// </summary>
        public const int ELEM_NONE = 0;
        public const int ELEM_FIRE = 1;
        public const int ELEM_WATER = 2;
        public const int ELEM_LIT = 3;
        public const int ELEM_POISON = 4;
        public const int ELEM_EARTH = 5;
        public const int ELEM_TIME = 6;
        public const int ELEM_FLESH = 7;
        public const int ELEM_FUNGUS = 8;
        public const int ELEM_MECH = 9;
        public const int ELEM_DEMON = 10;
        public const int ELEM_DRAGON = 11;
        public const int ELEM_BOOKS = 12;
        public const int ELEM_AIR = 13;
        public const int ELEM_ICE = 14;
        public const int ELEM_FORCE = 15;
        public const int ELEM_DIVINE = 16;
        public const int ELEM_LIGHT = 17;
        public const int ELEM_BLOOD = 18;
        public const int ELEM_UNDEAD = 19;
        public const int ELEM_MIND = 20;
        public const int ELEM_DARK = 21;
        public const int ELEM_RED_LIT = 22;
        public const int ELEM_RED_FIRE = 23;
        public const int ELEM_MUMMY = 24;
        public const int ELEM_HAG = 25;
        public const int ELEM_GHOST = 26;
        public const int ELEM_BLUE_DRAGON = 27;
        public const int ELEM_HAZEWRAITH = 28;
        public const int ELEM_CHAOS = 29;
        public const int ELEM_SKY = 30;
        public const int ELEM_MESSIAH = 31;
        public const int ELEM_OWL = 32;
        public const int ELEM_SKY_LIT = 33;
        public const int ELEM_SHERIFF = 34;
        public const int ELEM_OATH = 35;
        public const int ELEM_DAWNLIGHT = 36;
        public const int ELEM_SHROUD = 37;
        public const int ELEM_HUNGER = 38;
        public const int ELEM_BLUEHEART = 39;
        public const int ELEM_PROTECT = 40;
        public const int ELEM_HEART = 41;
        public const int ELEM_HEALPOT = 42;
        public const int ELEM_MASKFACE = 43;
        public const int ELEM_TRAITOR = 44;
        public const int ELEM_GOLD = 45;

        public const int AUX_RUNIC_MAGIC_ADD = 100;

        /// <summary>
        /// Maps a monster flag number to an element. The flag numbers are not in element order; for
        /// example, flag 77 gives gold. Any flag not listed, including 0, gives ELEM_NONE.
        /// Hazewraith, chaos and maskface have no flag, so they are never returned.
        /// </summary>
        public static int GetMagicFromMonsterFlag(int flag)
        {
            switch(flag)
            {
                case 77:
                    return ELEM_GOLD;

                case 74:
                    return ELEM_TRAITOR;

                case 67:
                    return ELEM_HEALPOT;

                case 55:
                    return ELEM_PROTECT;

                case 54:
                    return ELEM_HEART;

                case 51:
                    return ELEM_SKY_LIT;

                case 50:
                    return ELEM_OWL;

                case 48:
                    return ELEM_MESSIAH;

                case 44:
                    return ELEM_BLUE_DRAGON;

                case 42:
                    return ELEM_GHOST;

                case 37:
                    return ELEM_HAG;

                case 35:
                    return ELEM_MUMMY;

                // Flags 5 through 25 map to elements 1 through 21 with flag = element + 4; for
                // example, flag 18 gives ice (14).
                case 5:
                    return ELEM_FIRE;

                case 6:
                    return ELEM_WATER;

                case 7:
                    return ELEM_LIT;

                case 32:
                    return ELEM_RED_LIT;

                case 33:
                    return ELEM_RED_FIRE;

                case 8:
                    return ELEM_POISON;

                case 9:
                    return ELEM_EARTH;

                case 10:
                    return ELEM_TIME;

                case 11:
                    return ELEM_FLESH;

                case 12:
                    return ELEM_FUNGUS;

                case 13:
                    return ELEM_MECH;

                case 14:
                    return ELEM_DEMON;

                case 15:
                    return ELEM_DRAGON;

                case 16:
                    return ELEM_BOOKS;

                case 17:
                    return ELEM_AIR;

                case 18:
                    return ELEM_ICE;

                case 19:
                    return ELEM_FORCE;

                case 20:
                    return ELEM_DIVINE;

                case 21:
                    return ELEM_LIGHT;

                case 22:
                    return ELEM_BLOOD;

                case 23:
                    return ELEM_UNDEAD;

                case 24:
                    return ELEM_MIND;

                case 25:
                    return ELEM_DARK;

                // The higher flags skip around: 46 gives sky (30), 57 to 61 give sheriff, oath,
                // shroud, hunger and blueheart, and 62 gives dawnlight (36).
                case 46:
                    return ELEM_SKY;

                case 62:
                    return ELEM_DAWNLIGHT;

                case 58:
                    return ELEM_OATH;

                case 57:
                    return ELEM_SHERIFF;

                case 59:
                    return ELEM_SHROUD;

                case 60:
                    return ELEM_HUNGER;

                case 61:
                    return ELEM_BLUEHEART;

                default:
                    return ELEM_NONE;
            }
        }

        /// <summary>
        /// Weapon glow colour per element as an RGB vector. Dark and dragon hold -1 components, so
        /// callers can receive values outside 0 to 1. Elements not listed, including ELEM_NONE,
        /// return (1, 0, 1).
        /// </summary>
        public static Vector3 GetGlowWeapRGB(int elem)
        {
            switch(elem)
            {
                case ELEM_FIRE: return new Vector3(1, 1, 0);
                case ELEM_ICE: return new Vector3(0.9f, 0.9f, 1);
                case ELEM_POISON: return new Vector3(0.8f, 1, 0.8f);
                case ELEM_LIT: return new Vector3(1, 1, 0.8f);
                case ELEM_DARK: return new Vector3(1, -1, 1);
                case ELEM_DRAGON: return new Vector3(1, -1, 0.2f);
                case ELEM_AIR: return new Vector3(0.5f, 0.5f, 1);
                case ELEM_WATER: return new Vector3(0.1f, 0.3f, 1);
                case ELEM_BOOKS: return new Vector3(0.7f, 0.65f, 0.5f);
            }

            return new Vector3(1, 0, 1);
        }

        /// <summary>
        /// A second colour set per element, with components up to 2. Dark, which has an entry in
        /// GetGlowWeapRGB, is not listed here and falls through to (1, 0, 1); dragon again holds a
        /// -1 component.
        /// </summary>
        public static Vector3 GetGlowWeapFRGB(int elem)
        {
            switch(elem)
            {
                case ELEM_FIRE: return new Vector3(2, 0, 0);
                case ELEM_ICE: return new Vector3(0, 0, 1);
                case ELEM_POISON: return new Vector3(0, 2, 0);
                case ELEM_LIT: return new Vector3(2, 2, 0);
                case ELEM_DRAGON: return new Vector3(1, -1, 0);
                case ELEM_AIR: return new Vector3(1, 1, 0.5f);
                case ELEM_WATER: return new Vector3(0, 0, 2);
                case ELEM_BOOKS: return new Vector3(1, 1, 0.9f);
            }

            return new Vector3(1, 0, 1);
        }

        /// <summary>
        /// Matching is exact and case-sensitive on lowercase names, covering fire through dark (ids
        /// 1 to 21). Any other string, such as "Fire" or "sky", and null as well, matches no case
        /// and returns ELEM_NONE.
        /// </summary>
        public static int GetElemFromString(string str)
        {
            switch(str)
            {
                case "fire": return ELEM_FIRE;
                case "water": return ELEM_WATER;
                case "lit": return ELEM_LIT;
                case "poison": return ELEM_POISON;
                case "earth": return ELEM_EARTH;
                case "time": return ELEM_TIME;
                case "flesh": return ELEM_FLESH;
                case "fungus": return ELEM_FUNGUS;
                case "mech": return ELEM_MECH;
                case "demon": return ELEM_DEMON;
                case "dragon": return ELEM_DRAGON;
                case "books": return ELEM_BOOKS;
                case "air": return ELEM_AIR;
                case "ice": return ELEM_ICE;
                case "force": return ELEM_FORCE;
                case "divine": return ELEM_DIVINE;
                case "light": return ELEM_LIGHT;
                case "blood": return ELEM_BLOOD;
                case "undead": return ELEM_UNDEAD;
                case "mind": return ELEM_MIND;
                case "dark": return ELEM_DARK;
            }

            return ELEM_NONE;
        }
    }
}
