/*
 * Names two independent sets of cell numbers as int constants and holds nothing else. The SPRITE_
 * set runs from 0 to 224 with no gaps or repeats, and each family of variants sits in one
 * consecutive block. The THRESH_ set starts again at 0 and runs to 12. Because the two sets
 * overlap in value, an int alone cannot tell which set it came from.
 */
namespace ProjectMage.particles {
    
    public class Sprites {
        /// <summary>
        /// Cell 0, also used by ParticleManager.liveOutlineIndex.
        /// </summary>
        public const int SPRITE_GLOW = 0;
        /// <summary>
        /// Variants are consecutive, so SPRITE_SMOKE_1 + k for k from 0 to 3 picks SMOKE_1 to
        /// SMOKE_4. k = 4 already gives 5, which is SPRITE_DUST_1.
        /// </summary>
        public const int SPRITE_SMOKE_1 = 1;
        public const int SPRITE_SMOKE_2 = 2;
        public const int SPRITE_SMOKE_3 = 3;
        public const int SPRITE_SMOKE_4 = 4;
        public const int SPRITE_DUST_1 = 5;
        public const int SPRITE_DUST_2 = 6;
        public const int SPRITE_DUST_3 = 7;
        public const int SPRITE_DUST_4 = 8;
        /// <summary>
        /// Eight wisp cells, 9 to 16; SPRITE_WISP_1 + 7 is the last one.
        /// </summary>
        public const int SPRITE_WISP_1 = 9;
        public const int SPRITE_WISP_2 = 10;
        public const int SPRITE_WISP_3 = 11;
        public const int SPRITE_WISP_4 = 12;
        public const int SPRITE_WISP_5 = 13;
        public const int SPRITE_WISP_6 = 14;
        public const int SPRITE_WISP_7 = 15;
        public const int SPRITE_WISP_8 = 16;
        /// <summary>
        /// Plain spatter covers 17 to 20 only, so SPRITE_SPATTER_1 + 4 is 21, the portal door. The
        /// blurred and gob spatters are separate blocks of three at 31 and 34.
        /// </summary>
        public const int SPRITE_SPATTER_1 = 17;
        public const int SPRITE_SPATTER_2 = 18;
        public const int SPRITE_SPATTER_3 = 19;
        public const int SPRITE_SPATTER_4 = 20;
        public const int SPRITE_PORTAL_DOOR = 21;
        public const int SPRITE_PORTAL_SWIRL = 22;
        /// <summary>
        /// Flame, 23 to 26, lies apart from both flame lick sets, which start at 135 and 150.
        /// </summary>
        public const int SPRITE_FLAME_1 = 23;
        public const int SPRITE_FLAME_2 = 24;
        public const int SPRITE_FLAME_3 = 25;
        public const int SPRITE_FLAME_4 = 26;
        public const int SPRITE_SPARK_1 = 27;
        public const int SPRITE_SPARK_2 = 28;
        public const int SPRITE_SPARK_3 = 29;
        public const int SPRITE_SPARK_4 = 30;
        public const int SPRITE_BLUR_SPATTER_1 = 31;
        public const int SPRITE_BLUR_SPATTER_2 = 32;
        public const int SPRITE_BLUR_SPATTER_3 = 33;
        public const int SPRITE_SPATTER_GOBS_1 = 34;
        public const int SPRITE_SPATTER_GOBS_2 = 35;
        public const int SPRITE_SPATTER_GOBS_3 = 36;
        public const int SPRITE_ARROW = 37;
        public const int SPRITE_HALF_GLOW = 38;
        public const int SPRITE_BOLT = 39;
        /// <summary>
        /// Ice, lit, lit edge and lit ball are four blocks of three, so the same variant of each
        /// lit family is 3 apart: LIT_2, LIT_EDGE_2 and LIT_BALL_2 are 44, 47 and 50.
        /// </summary>
        public const int SPRITE_ICE_1 = 40;
        public const int SPRITE_ICE_2 = 41;
        public const int SPRITE_ICE_3 = 42;
        public const int SPRITE_LIT_1 = 43;
        public const int SPRITE_LIT_2 = 44;
        public const int SPRITE_LIT_3 = 45;
        public const int SPRITE_LIT_EDGE_1 = 46;
        public const int SPRITE_LIT_EDGE_2 = 47;
        public const int SPRITE_LIT_EDGE_3 = 48;
        public const int SPRITE_LIT_BALL_1 = 49;
        public const int SPRITE_LIT_BALL_2 = 50;
        public const int SPRITE_LIT_BALL_3 = 51;
        public const int SPRITE_ANGLE = 52;
        /// <summary>
        /// Silver, 53, is followed by its three down cells, 54 to 56.
        /// </summary>
        public const int SPRITE_SILVER = 53;
        public const int SPRITE_SILVER_DOWN1 = 54;
        public const int SPRITE_SILVER_DOWN2 = 55;
        public const int SPRITE_SILVER_DOWN3 = 56;
        public const int SPRITE_DOTS_1 = 57;
        public const int SPRITE_DOTS_2 = 58;
        public const int SPRITE_DOTS_3 = 59;
        /// <summary>
        /// The water base comes first, then two blobs and three splashes. The smaller blobs at 90
        /// and 91 are another block.
        /// </summary>
        public const int SPRITE_WATER_BASE = 60;
        public const int SPRITE_WATER_BLOB_1 = 61;
        public const int SPRITE_WATER_BLOB_2 = 62;
        public const int SPRITE_WATER_SPLASH_1 = 63;
        public const int SPRITE_WATER_SPLASH_2 = 64;
        public const int SPRITE_WATER_SPLASH_3 = 65;
        public const int SPRITE_BUBBLE = 66;
        /// <summary>
        /// Each boulder is followed by its four bits, so the big set is the small set moved by 5:
        /// BOULDER_BIT_2 is 69 = 67 + 2 and BIG_BOULDER_BIT_2 is 74 = 72 + 2.
        /// </summary>
        public const int SPRITE_BOULDER = 67;
        public const int SPRITE_BOULDER_BIT_1 = 68;
        public const int SPRITE_BOULDER_BIT_2 = 69;
        public const int SPRITE_BOULDER_BIT_3 = 70;
        public const int SPRITE_BOULDER_BIT_4 = 71;
        public const int SPRITE_BIG_BOULDER = 72;
        public const int SPRITE_BIG_BOULDER_BIT_1 = 73;
        public const int SPRITE_BIG_BOULDER_BIT_2 = 74;
        public const int SPRITE_BIG_BOULDER_BIT_3 = 75;
        public const int SPRITE_BIG_BOULDER_BIT_4 = 76;
        public const int SPRITE_VERTICAL_STONE_SPIKE = 77;
        public const int SPRITE_DIAGONAL_STONE_SPIKE = 78;
        /// <summary>
        /// Six rotwood cells, 79 to 84.
        /// </summary>
        public const int SPRITE_ROTWOOD_1 = 79;
        public const int SPRITE_ROTWOOD_2 = 80;
        public const int SPRITE_ROTWOOD_3 = 81;
        public const int SPRITE_ROTWOOD_4 = 82;
        public const int SPRITE_ROTWOOD_5 = 83;
        public const int SPRITE_ROTWOOD_6 = 84;
        public const int SPRITE_FEATHER_1 = 85;
        public const int SPRITE_FEATHER_2 = 86;
        public const int SPRITE_FEATHER_3 = 87;
        public const int SPRITE_RITUAL_CANDLE_BASE = 88;
        public const int SPRITE_RITUAL_CANDLE_TOP = 89;
        public const int SPRITE_LIL_WATER_BLOB_1 = 90;
        public const int SPRITE_LIL_WATER_BLOB_2 = 91;
        public const int SPRITE_LIL_BUBBLE = 92;
        /// <summary>
        /// The fungal pod sits at 93, apart from the cap, stalk and tendrils at 98 to 101, with the
        /// air slash cells between them.
        /// </summary>
        public const int SPRITE_FUNGAL_POD = 93;
        /// <summary>
        /// Two straight slashes at 94 and 95, then two diagonal ones at 96 and 97.
        /// </summary>
        public const int SPRITE_AIR_SLASH_1 = 94;
        public const int SPRITE_AIR_SLASH_2 = 95;
        public const int SPRITE_AIR_SLASH_DIAG_1 = 96;
        public const int SPRITE_AIR_SLASH_DIAG_2 = 97;
        public const int SPRITE_FUNGAL_CAP = 98;
        public const int SPRITE_FUNGAL_STALK = 99;
        public const int SPRITE_FUNGAL_TENDRIL_1 = 100;
        public const int SPRITE_FUNGAL_TENDRIL_2 = 101;
        public const int SPRITE_CROOKED_JAVELIN = 102;
        /// <summary>
        /// Three crooked skulls, 103 to 105.
        /// </summary>
        public const int SPRITE_CROOKED_SKULL_1 = 103;
        public const int SPRITE_CROOKED_SKULL_2 = 104;
        public const int SPRITE_CROOKED_SKULL_3 = 105;
        public const int SPRITE_SCYTHE = 106;
        public const int SPRITE_FLIES_1 = 107;
        public const int SPRITE_FLIES_2 = 108;
        public const int SPRITE_CHRONO = 109;
        public const int SPRITE_TRAP_1 = 110;
        public const int SPRITE_TRAP_2 = 111;
        public const int SPRITE_TRAP_3 = 112;
        public const int SPRITE_DRIPS_1 = 113;
        public const int SPRITE_DRIPS_2 = 114;
        public const int SPRITE_DRIPS_3 = 115;
        public const int SPRITE_CROOKED_DAGGER = 116;
        public const int SPRITE_POTION_GREEN = 117;
        public const int SPRITE_POTION_RED = 118;
        public const int SPRITE_MOON = 119;
        /// <summary>
        /// Snow (120 to 123) and leaf (124 to 127) are back to back, so SPRITE_SNOW_1 + 4 gives
        /// SPRITE_LEAF_1.
        /// </summary>
        public const int SPRITE_SNOW_1 = 120;
        public const int SPRITE_SNOW_2 = 121;
        public const int SPRITE_SNOW_3 = 122;
        public const int SPRITE_SNOW_4 = 123;
        public const int SPRITE_LEAF_1 = 124;
        public const int SPRITE_LEAF_2 = 125;
        public const int SPRITE_LEAF_3 = 126;
        public const int SPRITE_LEAF_4 = 127;
        /// <summary>
        /// Candle cells are spread over the numbering: white 128, golden 129, blue 132, red 194,
        /// green 223 and gray 224, so no offset walks through them.
        /// </summary>
        public const int SPRITE_WHITE_CANDLE = 128;
        public const int SPRITE_GOLDEN_CANDLE = 129;
        public const int SPRITE_CANDLELIGHT = 130;
        public const int SPRITE_SHROUD_PAGE = 131;
        public const int SPRITE_BLUE_CANDLE = 132;
        public const int SPRITE_DIVINE = 133;
        public const int SPRITE_MAGIC_WEAPON = 134;
        /// <summary>
        /// First flame lick set, 135 to 138. SPRITE_FLAME_LICK_1 + 4 is 139, SPRITE_EYE_1, not the
        /// second set at 150.
        /// </summary>
        public const int SPRITE_FLAME_LICK_1 = 135;
        public const int SPRITE_FLAME_LICK_2 = 136;
        public const int SPRITE_FLAME_LICK_3 = 137;
        public const int SPRITE_FLAME_LICK_4 = 138;
        public const int SPRITE_EYE_1 = 139;
        public const int SPRITE_EYE_2 = 140;
        public const int SPRITE_EYE_3 = 141;
        public const int SPRITE_RAPIER = 142;
        public const int SPRITE_CHAIN_1 = 143;
        public const int SPRITE_CHAIN_FADE = 144;
        public const int SPRITE_CHAIN_HOOK_1 = 145;
        public const int SPRITE_ROCKET = 146;
        public const int SPRITE_GRENADE = 147;
        public const int SPRITE_STRAIGHT_JAVELIN = 148;
        public const int SPRITE_PLANT = 149;
        /// <summary>
        /// Second flame lick set, 150 to 153, 15 after the first.
        /// </summary>
        public const int SPRITE_FLAME_LICK_2_1 = 150;
        public const int SPRITE_FLAME_LICK_2_2 = 151;
        public const int SPRITE_FLAME_LICK_2_3 = 152;
        public const int SPRITE_FLAME_LICK_2_4 = 153;
        /// <summary>
        /// Eighteen glyph cells, 154 to 171, so SPRITE_GLYPH_1 + 17 is SPRITE_GLYPH_18.
        /// ParticleManager.glyph holds only the first three.
        /// </summary>
        public const int SPRITE_GLYPH_1 = 154;
        public const int SPRITE_GLYPH_2 = 155;
        public const int SPRITE_GLYPH_3 = 156;
        public const int SPRITE_GLYPH_4 = 157;
        public const int SPRITE_GLYPH_5 = 158;
        public const int SPRITE_GLYPH_6 = 159;
        public const int SPRITE_GLYPH_7 = 160;
        public const int SPRITE_GLYPH_8 = 161;
        public const int SPRITE_GLYPH_9 = 162;
        public const int SPRITE_GLYPH_10 = 163;
        public const int SPRITE_GLYPH_11 = 164;
        public const int SPRITE_GLYPH_12 = 165;
        public const int SPRITE_GLYPH_13 = 166;
        public const int SPRITE_GLYPH_14 = 167;
        public const int SPRITE_GLYPH_15 = 168;
        public const int SPRITE_GLYPH_16 = 169;
        public const int SPRITE_GLYPH_17 = 170;
        public const int SPRITE_GLYPH_18 = 171;
        public const int SPRITE_SPIRAL = 172;
        /// <summary>
        /// Four rock bit cells, 173 to 176, then one crack cell.
        /// </summary>
        public const int SPRITE_ROCK_BITS_1 = 173;
        public const int SPRITE_ROCK_BITS_2 = 174;
        public const int SPRITE_ROCK_BITS_3 = 175;
        public const int SPRITE_ROCK_BITS_4 = 176;
        public const int SPRITE_ROCK_CRACKS = 177;
        /// <summary>
        /// Splinter cells form three blocks: spikes 178 to 180, loose splinters 181 to 186 and
        /// javelins 187 to 189.
        /// </summary>
        public const int SPRITE_SPLINTER_SPIKE_1 = 178;
        public const int SPRITE_SPLINTER_SPIKE_2 = 179;
        public const int SPRITE_SPLINTER_SPIKE_3 = 180;
        public const int SPRITE_SPLINTERS_1 = 181;
        public const int SPRITE_SPLINTERS_2 = 182;
        public const int SPRITE_SPLINTERS_3 = 183;
        public const int SPRITE_SPLINTERS_4 = 184;
        public const int SPRITE_SPLINTERS_5 = 185;
        public const int SPRITE_SPLINTERS_6 = 186;
        public const int SPRITE_SPLINTER_JAV_1 = 187;
        public const int SPRITE_SPLINTER_JAV_2 = 188;
        public const int SPRITE_SPLINTER_JAV_3 = 189;
        public const int SPRITE_PAGES_1 = 190;
        public const int SPRITE_PAGES_2 = 191;
        public const int SPRITE_PAGES_3 = 192;

        public const int SPRITE_JAGGED = 193;
        public const int SPRITE_RED_CANDLE = 194;

        /// <summary>
        /// Force (195 to 198) and force trail (199 to 202) are both blocks of four, so each trail
        /// is 4 past its force cell: FORCE_2 is 196 and FORCE_TRAIL_2 is 200.
        /// </summary>
        public const int SPRITE_FORCE_1 = 195;
        public const int SPRITE_FORCE_2 = 196;
        public const int SPRITE_FORCE_3 = 197;
        public const int SPRITE_FORCE_4 = 198;
        public const int SPRITE_FORCE_TRAIL_1 = 199;
        public const int SPRITE_FORCE_TRAIL_2 = 200;
        public const int SPRITE_FORCE_TRAIL_3 = 201;
        public const int SPRITE_FORCE_TRAIL_4 = 202;
        /// <summary>
        /// The ring and columns sit here, 94 cells after SPRITE_CHRONO at 109.
        /// </summary>
        public const int SPRITE_CHRONO_RING = 203;
        public const int SPRITE_CHRONO_COLUMN = 204;
        public const int SPRITE_CHRONO_COLUMN_F = 205;

        public const int SPRITE_WATER_POTION = 206;
        public const int SPRITE_FIRE_RING = 207;

        public const int SPRITE_BONES_1 = 208;
        public const int SPRITE_BONES_2 = 209;
        public const int SPRITE_BONECYCLE_1 = 210;
        public const int SPRITE_BONECYCLE_2 = 211;
        /// <summary>
        /// Three blood trail cells, 212 to 214. The THRESH_BLOOD_TRAIL_ cells with the same
        /// suffixes are 10 to 12, so the two names never share a value.
        /// </summary>
        public const int SPRITE_BLOOD_TRAIL_1 = 212;
        public const int SPRITE_BLOOD_TRAIL_2 = 213;
        public const int SPRITE_BLOOD_TRAIL_3 = 214;

        /// <summary>
        /// Only one hit number cell, 215, is named.
        /// </summary>
        public const int SPRITES_HITNUMBER_1 = 215;

        /// <summary>
        /// Six hit cells, 216 to 221, in the order phys, fire, cold, poison, light, dark;
        /// SPRITE_HIT_PHYS + 5 is SPRITE_HIT_DARK.
        /// </summary>
        public const int SPRITE_HIT_PHYS = 216;
        public const int SPRITE_HIT_FIRE = 217;
        public const int SPRITE_HIT_COLD = 218;
        public const int SPRITE_HIT_POISON = 219;
        public const int SPRITE_HIT_LIGHT = 220;
        public const int SPRITE_HIT_DARK = 221;
        public const int SPRITE_DARK_SWORD = 222;
        public const int SPRITE_GREEN_CANDLE = 223;
        /// <summary>
        /// 224 is the highest SPRITE_ value.
        /// </summary>
        public const int SPRITE_GRAY_CANDLE = 224;

        /// <summary>
        /// The THRESH_ numbering restarts at 0, so THRESH_BLOOD_1 has the same value as
        /// SPRITE_GLOW. Nothing in the type keeps the sets apart, and a THRESH_ value read as a
        /// SPRITE_ cell picks an unrelated one.
        /// </summary>
        public const int THRESH_BLOOD_1 = 0;
        public const int THRESH_BLOOD_2 = 1;
        public const int THRESH_BLOOD_3 = 2;
        public const int THRESH_BLOOD_4 = 3;

        /// <summary>
        /// Six map blood cells, 4 to 9, come right after the four blood cells, so THRESH_BLOOD_1 +
        /// 4 is THRESH_MAP_BLOOD_1.
        /// </summary>
        public const int THRESH_MAP_BLOOD_1 = 4;
        public const int THRESH_MAP_BLOOD_2 = 5;
        public const int THRESH_MAP_BLOOD_3 = 6;
        public const int THRESH_MAP_BLOOD_4 = 7;
        public const int THRESH_MAP_BLOOD_5 = 8;
        public const int THRESH_MAP_BLOOD_6 = 9;

        /// <summary>
        /// Three blood trail cells, 10 to 12, the last of the THRESH_ set.
        /// </summary>
        public const int THRESH_BLOOD_TRAIL_1 = 10;
        public const int THRESH_BLOOD_TRAIL_2 = 11;
        public const int THRESH_BLOOD_TRAIL_3 = 12;

        
    }
}
