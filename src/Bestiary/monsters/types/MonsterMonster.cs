/*
 * Defines the data layout for the monster category: named indices for 68 fields and 78 flags, plus
 * a display name for each. CreateFields returns one MonsterField per field index, 0 through 67,
 * each exactly once, in a display order that groups related entries rather than following the
 * numbers. GetFieldName and GetFlagName have a case for every declared index, so their calls to
 * the base class happen only for indices outside these ranges. GetFlagCount reports TOTAL_FLAGS,
 * one past the highest flag index. The constants are local to this category; other categories
 * reuse some of the same names with different numbers.
 */
using System;
using System.Collections.Generic;

namespace Bestiary.monsters.types
{
    // Data fields.
    //

    public class MonsterMonster : MonsterCategory
    {
        /// <summary>
        /// Field indices run from 0 to 67 with no gaps; each number is what CreateFields passes as
        /// a MonsterField's first argument and what GetFieldName switches on, so changing a value
        /// changes which name and entry it maps to.
        /// </summary>
        public const int FIELD_HP = 0;
        public const int FIELD_ATTACK_POWER = 1;
        public const int FIELD_PHYS_DEF = 2;
        /// <summary>
        /// The six defense entries take consecutive indices 2 to 7 in the order phys, fire, cold,
        /// poison, light, dark.
        /// </summary>
        public const int FIELD_FIRE_DEF = 3;
        public const int FIELD_COLD_DEF = 4;
        public const int FIELD_POISON_DEF = 5;
        public const int FIELD_LIGHT_DEF = 6;
        public const int FIELD_DARK_DEF = 7;
        public const int FIELD_AI = 8;
        public const int FIELD_RUN_SPEED = 9;
        /// <summary>
        /// The animation entries occupy 10 to 16, and in CreateFields every one of them is created
        /// with the second argument 3.
        /// </summary>
        public const int FIELD_ANIM_IDLE = 10;
        public const int FIELD_ANIM_RUN_START = 11;
        public const int FIELD_ANIM_RUN_END = 12;
        public const int FIELD_ANIM_RUN = 13;
        public const int FIELD_ANIM_ATTACK = 14;
        public const int FIELD_ANIM_STRONG = 15;
        public const int FIELD_ANIM_SPECIAL = 16;
        public const int FIELD_STAMINA = 17;
        /// <summary>
        /// The voice entries occupy 18 to 24, and FIELD_SND_STEP at 40 shares their second argument
        /// of 1 in CreateFields.
        /// </summary>
        public const int FIELD_VOX_JAB = 18;
        public const int FIELD_VOX_FIERCE = 19;
        public const int FIELD_VOX_HIT = 20;
        public const int FIELD_VOX_DIE = 21;
        public const int FIELD_VOX_LAUGH = 22;
        public const int FIELD_VOX_SCREAM = 23;
        public const int FIELD_VOX_GROWL = 24;
        /// <summary>
        /// The two thresholds sit between the voice block and the move ranges and, like the ranges,
        /// are created with 0.
        /// </summary>
        public const int FIELD_PHASE_THRESH = 25;
        public const int FIELD_CRAZE_THRESH = 26;
        /// <summary>
        /// Each of the three moves has a block of four entries in the order min range, max range,
        /// vertical range, cooldown: attack at 27 to 30, strong at 31 to 34 and special at 35 to
        /// 38, so a move's block starts at 27 + 4 * n for n of 0, 1 or 2.
        /// </summary>
        public const int FIELD_ATTACK_MIN_RANGE = 27;
        public const int FIELD_ATTACK_MAX_RANGE = 28;
        public const int FIELD_ATTACK_VERT_RANGE = 29;
        public const int FIELD_ATTACK_COOLDOWN = 30;
        public const int FIELD_STRONG_MIN_RANGE = 31;
        public const int FIELD_STRONG_MAX_RANGE = 32;
        public const int FIELD_STRONG_VERT_RANGE = 33;
        public const int FIELD_STRONG_COOLDOWN = 34;
        public const int FIELD_SPECIAL_MIN_RANGE = 35;
        public const int FIELD_SPECIAL_MAX_RANGE = 36;
        public const int FIELD_SPECIAL_VERT_RANGE = 37;
        public const int FIELD_SPECIAL_COOLDOWN = 38;
        /// <summary>
        /// Indices from 39 on continue after the move blocks, so poise, the step sound and the
        /// hover entries sit numerically apart from the stats they appear beside in CreateFields.
        /// </summary>
        public const int FIELD_POISE = 39;
        public const int FIELD_SND_STEP = 40;
        public const int FIELD_POISE_ATK = 41;
        public const int FIELD_HOVER_SPEED = 42;
        public const int FIELD_HOVER_ACCEL = 43;
        public const int FIELD_SUMMONER = 44;
        /// <summary>
        /// The five loot slots are triples of type, probability and count starting at 45, so slot n
        /// uses 42 + 3n, 43 + 3n and 44 + 3n; slot 3, for example, is 51, 52 and 53. CreateFields
        /// lists each triple as type, count, probability instead.
        /// </summary>
        public const int FIELD_LOOT_1_TYPE = 45;
        public const int FIELD_LOOT_1_PROB = 46;
        public const int FIELD_LOOT_1_COUNT = 47;
        public const int FIELD_LOOT_2_TYPE = 48;
        public const int FIELD_LOOT_2_PROB = 49;
        public const int FIELD_LOOT_2_COUNT = 50;
        public const int FIELD_LOOT_3_TYPE = 51;
        public const int FIELD_LOOT_3_PROB = 52;
        public const int FIELD_LOOT_3_COUNT = 53;
        public const int FIELD_LOOT_4_TYPE = 54;
        public const int FIELD_LOOT_4_PROB = 55;
        public const int FIELD_LOOT_4_COUNT = 56;
        public const int FIELD_LOOT_5_TYPE = 57;
        public const int FIELD_LOOT_5_PROB = 58;
        public const int FIELD_LOOT_5_COUNT = 59;
        /// <summary>
        /// Entries 60 to 67 follow the loot block; a new field needs the next free index, 68, plus
        /// an entry in CreateFields and a case in GetFieldName.
        /// </summary>
        public const int FIELD_SHIELD_TIME = 60;
        public const int FIELD_SHIELD_COOLDOWN = 61;
        public const int FIELD_XP = 62;
        /// <summary>
        /// FIELD_MISSION_AREA is the only field created with 13, and FIELD_AI the only one created
        /// with 5.
        /// </summary>
        public const int FIELD_MISSION_AREA = 63;
        public const int FIELD_RIPOSTE_DIST = 64;
        public const int FIELD_DODGE_COOLDOWN = 65;
        public const int FIELD_DODGE_WINDOW = 66;
        /// <summary>
        /// FIELD_LINKED_MONSTER and FIELD_SUMMONER are the two entries CreateFields builds with the
        /// second argument 12.
        /// </summary>
        public const int FIELD_LINKED_MONSTER = 67;

        // Set Flags.
        //
        public const int FLAG_MAGE = 0;
        /// <summary>
        /// Flag indices run from 0 to 77 without gaps. The same names in other categories use other
        /// numbers, such as FLAG_HAZEBURNT, which is 30 here and 1 in MonsterNPC.
        /// </summary>
        public const int FLAG_MOB = 1;
        public const int FLAG_MINION = 2;
        public const int FLAG_HOVER = 3;
        public const int FLAG_GIANT = 4;

        /// <summary>
        /// The Elem flags are not contiguous: 5 to 25 form one run, and others are scattered among
        /// the remaining flags from 32 up to 77, so no single index range covers them all.
        /// </summary>
        public const int FLAG_ELEM_FIRE = 5;
        public const int FLAG_ELEM_WATER = 6;
        public const int FLAG_ELEM_LIT = 7;
        public const int FLAG_ELEM_POISON = 8;
        public const int FLAG_ELEM_EARTH = 9;
        public const int FLAG_ELEM_TIME = 10;
        public const int FLAG_ELEM_FLESH = 11;
        public const int FLAG_ELEM_FUNGUS = 12;
        public const int FLAG_ELEM_MECH = 13;
        public const int FLAG_ELEM_DEMON = 14;
        public const int FLAG_ELEM_DRAGON = 15;
        public const int FLAG_ELEM_BOOKS = 16;
        public const int FLAG_ELEM_AIR = 17;
        public const int FLAG_ELEM_ICE = 18;
        public const int FLAG_ELEM_FORCE = 19;
        public const int FLAG_ELEM_DIVINE = 20;
        public const int FLAG_ELEM_LIGHT = 21;
        public const int FLAG_ELEM_BLOOD = 22;
        public const int FLAG_ELEM_UNDEAD = 23;
        public const int FLAG_ELEM_MIND = 24;
        public const int FLAG_ELEM_DARK = 25;

        public const int FLAG_ELITE_MINION = 26;
        public const int FLAG_SPECIAL_MINION = 27;

        public const int FLAG_CAN_LEAP = 28;

        public const int FLAG_CAN_WARP = 29;

        public const int FLAG_HAZEBURNT = 30;

        public const int FLAG_REFRACTWRAITH = 31;

        /// <summary>
        /// The two Red flags, 32 and 33, are separate from the plain Lit (7) and Fire (5) flags.
        /// </summary>
        public const int FLAG_ELEM_RED_LIT = 32;
        public const int FLAG_ELEM_RED_FIRE = 33;


        /// <summary>
        /// FLAG_BOSS (34), FLAG_SYMBIOTIC_BOSS (45) and FLAG_NO_BOSS_COL (68) are three independent
        /// flags.
        /// </summary>
        public const int FLAG_BOSS = 34;
        public const int FLAG_ELEM_MUMMY = 35;
        /// <summary>
        /// FLAG_UNDEAD (36) is a separate flag from FLAG_ELEM_UNDEAD (23), and each has its own
        /// name in GetFlagName.
        /// </summary>
        public const int FLAG_UNDEAD = 36;
        public const int FLAG_ELEM_HAG = 37;
        public const int FLAG_SHADOW = 38;
        public const int FLAG_PRISM = 39;

        public const int FLAG_TREEHEART = 40;
        public const int FLAG_TREEGHOST = 41;
        public const int FLAG_ELEM_GHOST = 42;

        public const int FLAG_MIMIC = 43;

        public const int FLAG_ELEM_BLUE_DRAGON = 44;

        public const int FLAG_SYMBIOTIC_BOSS = 45;

        public const int FLAG_ELEM_SKY = 46;

        public const int FLAG_DEVOURABLE = 47;

        public const int FLAG_ELEM_MESSIAH = 48;

        public const int FLAG_PHANTOM_RECT = 49;

        public const int FLAG_ELEM_OWL = 50;
        /// <summary>
        /// FLAG_ELEM_SKY_LIT (51) is its own flag, apart from FLAG_ELEM_SKY (46) and FLAG_ELEM_LIT
        /// (7); its display name is written with a slash.
        /// </summary>
        public const int FLAG_ELEM_SKY_LIT = 51;

        public const int FLAG_BEAM_BUFF = 52;

        public const int FLAG_LONGDEATH = 53;

        public const int FLAG_ELEM_HEART = 54;
        public const int FLAG_ELEM_PROTECT = 55;

        public const int FLAG_CAN_GRAPPLE_ATK = 56;


        public const int FLAG_ELEM_SHERIFF = 57;
        public const int FLAG_ELEM_OATH = 58;

        public const int FLAG_ELEM_SHROUD = 59;
        public const int FLAG_ELEM_HUNGER = 60;

        public const int FLAG_ELEM_BLUEHEART = 61;

        public const int FLAG_ELEM_DAWNLIGHT = 62;
        public const int FLAG_FACING_INVIS = 63;
        public const int FLAG_DUMMY = 64;

        public const int FLAG_MINIMAL_HEIGHT = 65;
        public const int FLAG_CAN_FALL_OFF = 66;
        public const int FLAG_ELEM_HEALPOT = 67;

        public const int FLAG_NO_BOSS_COL = 68;

        /// <summary>
        /// The five mask flags take the consecutive indices 69 to 73, the arms mask first and then
        /// masks 1 through 4.
        /// </summary>
        public const int FLAG_MASK_ARMS = 69;
        public const int FLAG_MASK_1 = 70;
        public const int FLAG_MASK_2 = 71;
        public const int FLAG_MASK_3 = 72;
        public const int FLAG_MASK_4 = 73;
        public const int FLAG_ELEM_TRAITOR = 74;
        public const int FLAG_DIE_TIER_BIG = 75;
        public const int FLAG_SMOOTH_HOVER_ROPE = 76;
        public const int FLAG_ELEM_GOLD = 77;
        /// <summary>
        /// Must stay one more than the highest flag index, 77. GetFlagCount returns it, so a new
        /// flag takes 78, raises this to 79 and needs its own case in GetFlagName.
        /// </summary>
        public const int TOTAL_FLAGS = 78;

        /// <summary>
        /// Builds a new list with new MonsterField objects on every call. The 68 entries follow a
        /// display order: core stats, defenses, AI and area, movement, idle and run animations,
        /// shield, riposte and dodge entries, the three moves each with their anim and range block,
        /// voices, thresholds, summoner and linked monster, then the five loot triples. The second
        /// argument recurs by group: 0 for stats, ranges and loot probabilities, 3 for anims, 1 for
        /// sounds, 2 for XP, the shield, riposte and dodge entries and loot counts, and 4 for loot
        /// types.
        /// </summary>
        public override List<MonsterField> CreateFields()
        {
            return new List<MonsterField>()
            {
                new MonsterField(FIELD_HP, 0),
                new MonsterField(FIELD_STAMINA, 0),
                new MonsterField(FIELD_XP, 2),
                new MonsterField(FIELD_POISE, 0),
                new MonsterField(FIELD_ATTACK_POWER, 0),
                new MonsterField(FIELD_POISE_ATK, 0),
                new MonsterField(FIELD_PHYS_DEF, 0),
                new MonsterField(FIELD_FIRE_DEF, 0),
                new MonsterField(FIELD_COLD_DEF, 0),
                new MonsterField(FIELD_POISON_DEF, 0),
                new MonsterField(FIELD_LIGHT_DEF, 0),
                new MonsterField(FIELD_DARK_DEF, 0),
                new MonsterField(FIELD_AI, 5),
                new MonsterField(FIELD_MISSION_AREA, 13),
                new MonsterField(FIELD_RUN_SPEED, 0),
                new MonsterField(FIELD_HOVER_SPEED, 0),
                new MonsterField(FIELD_HOVER_ACCEL, 0),
                new MonsterField(FIELD_ANIM_IDLE, 3),
                new MonsterField(FIELD_ANIM_RUN_START, 3),
                new MonsterField(FIELD_ANIM_RUN_END, 3),
                new MonsterField(FIELD_ANIM_RUN, 3),
                new MonsterField(FIELD_SHIELD_TIME, 2),
                new MonsterField(FIELD_SHIELD_COOLDOWN, 2),
                new MonsterField(FIELD_RIPOSTE_DIST, 2),
                new MonsterField(FIELD_DODGE_COOLDOWN, 2),
                new MonsterField(FIELD_DODGE_WINDOW, 2),
                new MonsterField(FIELD_ANIM_ATTACK, 3),
                new MonsterField(FIELD_ATTACK_MIN_RANGE, 0),
                new MonsterField(FIELD_ATTACK_MAX_RANGE, 0),
                new MonsterField(FIELD_ATTACK_VERT_RANGE, 0),
                new MonsterField(FIELD_ATTACK_COOLDOWN, 0),
                new MonsterField(FIELD_ANIM_STRONG, 3),
                new MonsterField(FIELD_STRONG_MIN_RANGE, 0),
                new MonsterField(FIELD_STRONG_MAX_RANGE, 0),
                new MonsterField(FIELD_STRONG_VERT_RANGE, 0),
                new MonsterField(FIELD_STRONG_COOLDOWN, 0),
                new MonsterField(FIELD_ANIM_SPECIAL, 3),
                new MonsterField(FIELD_SPECIAL_MIN_RANGE, 0),
                new MonsterField(FIELD_SPECIAL_MAX_RANGE, 0),
                new MonsterField(FIELD_SPECIAL_VERT_RANGE, 0),
                new MonsterField(FIELD_SPECIAL_COOLDOWN, 0),
                new MonsterField(FIELD_VOX_JAB, 1),
                new MonsterField(FIELD_VOX_FIERCE, 1),
                new MonsterField(FIELD_VOX_GROWL, 1),
                new MonsterField(FIELD_VOX_HIT, 1),
                new MonsterField(FIELD_VOX_DIE, 1),
                new MonsterField(FIELD_VOX_SCREAM, 1),
                new MonsterField(FIELD_VOX_LAUGH, 1),
                new MonsterField(FIELD_SND_STEP, 1),
                new MonsterField(FIELD_PHASE_THRESH, 0),
                new MonsterField(FIELD_CRAZE_THRESH, 0),
                new MonsterField(FIELD_SUMMONER, 12),
                new MonsterField(FIELD_LINKED_MONSTER, 12),
                new MonsterField(FIELD_LOOT_1_TYPE, 4),
                new MonsterField(FIELD_LOOT_1_COUNT, 2),
                new MonsterField(FIELD_LOOT_1_PROB, 0),
                new MonsterField(FIELD_LOOT_2_TYPE, 4),
                new MonsterField(FIELD_LOOT_2_COUNT, 2),
                new MonsterField(FIELD_LOOT_2_PROB, 0),
                new MonsterField(FIELD_LOOT_3_TYPE, 4),
                new MonsterField(FIELD_LOOT_3_COUNT, 2),
                new MonsterField(FIELD_LOOT_3_PROB, 0),
                new MonsterField(FIELD_LOOT_4_TYPE, 4),
                new MonsterField(FIELD_LOOT_4_COUNT, 2),
                new MonsterField(FIELD_LOOT_4_PROB, 0),
                new MonsterField(FIELD_LOOT_5_TYPE, 4),
                new MonsterField(FIELD_LOOT_5_COUNT, 2),
                new MonsterField(FIELD_LOOT_5_PROB, 0)
            };
        }

        /// <summary>
        /// Has a case for every field index 0 to 67. The mission area and XP labels end in a colon,
        /// the anim labels put a vertical bar after "Anim", and the range and cooldown labels of
        /// the three moves start with a hyphen.
        /// </summary>
        public override string GetFieldName(int idx)
        {
            switch (idx) {
                case FIELD_LINKED_MONSTER: return "Linked Monster";
                case FIELD_DODGE_COOLDOWN: return "Dodge Cooldown";
                case FIELD_DODGE_WINDOW: return "Dodge Window";
                case FIELD_RIPOSTE_DIST: return "Riposte Dist";
                case FIELD_MISSION_AREA: return "Area:";
                case FIELD_XP: return "XP:";
                case FIELD_SHIELD_TIME: return "Shield Time";
                case FIELD_SHIELD_COOLDOWN: return "Shield Cooldown";
                case FIELD_LOOT_1_TYPE:  return "Loot 1 Type";
                case FIELD_LOOT_2_TYPE:  return "Loot 2 Type";
                case FIELD_LOOT_3_TYPE:  return "Loot 3 Type";
                case FIELD_LOOT_4_TYPE:  return "Loot 4 Type";
                case FIELD_LOOT_5_TYPE:  return "Loot 5 Type";
                case FIELD_LOOT_1_PROB:  return "Loot 1 Prob";
                case FIELD_LOOT_2_PROB:  return "Loot 2 Prob";
                case FIELD_LOOT_3_PROB:  return "Loot 3 Prob";
                case FIELD_LOOT_4_PROB:  return "Loot 4 Prob";
                case FIELD_LOOT_5_PROB:  return "Loot 5 Prob";
                case FIELD_LOOT_1_COUNT: return "Loot 1 Count";
                case FIELD_LOOT_2_COUNT: return "Loot 2 Count";
                case FIELD_LOOT_3_COUNT: return "Loot 3 Count";
                case FIELD_LOOT_4_COUNT: return "Loot 4 Count";
                case FIELD_LOOT_5_COUNT: return "Loot 5 Count";
                case FIELD_SUMMONER: return "Summoner";
                case FIELD_HOVER_SPEED: return "Hover Speed";
                case FIELD_HOVER_ACCEL: return "Hover Accel";
                case FIELD_POISE_ATK: return "Poise Atk";
                case FIELD_POISE: return "Poise";
                case FIELD_HP: return "HP";
                case FIELD_ATTACK_POWER: return "Attack Power";
                case FIELD_PHYS_DEF: return "Phys Def";
                case FIELD_FIRE_DEF: return "Fire Def";
                case FIELD_COLD_DEF: return "Cold Def";
                case FIELD_POISON_DEF: return "Poison Def";
                case FIELD_LIGHT_DEF: return "Light Def";
                case FIELD_DARK_DEF: return "Dark Def";
                case FIELD_AI: return "AI";
                case FIELD_RUN_SPEED: return "Run speed";
                case FIELD_ANIM_IDLE: return "Anim|Idle";
                case FIELD_ANIM_RUN: return "Anim|Run";
                case FIELD_ANIM_RUN_START: return "Anim|Runstart";
                case FIELD_ANIM_RUN_END: return "Anim|Runend";
                case FIELD_ANIM_ATTACK: return "Anim|Attack";
                case FIELD_ANIM_STRONG: return "Anim|Strong";
                case FIELD_ANIM_SPECIAL: return "Anim|Special";
                case FIELD_STAMINA: return "Stamina";
                case FIELD_VOX_JAB: return "Vox Jab";
                case FIELD_VOX_FIERCE: return "Vox Fierce";
                case FIELD_VOX_GROWL: return "Vox Growl";
                case FIELD_VOX_HIT: return "Vox Hit";
                case FIELD_VOX_DIE: return "Vox Die";
                case FIELD_VOX_SCREAM: return "Vox Scream";
                case FIELD_VOX_LAUGH: return "Vox Laugh";
                case FIELD_SND_STEP: return "Snd Step";
                case FIELD_PHASE_THRESH: return "Phase Thresh";
                case FIELD_CRAZE_THRESH: return "Craze Thresh";
                // The hyphenated labels keep the order min, max, vert, cooldown for each move,
                // matching the four-index blocks.
                case FIELD_ATTACK_MIN_RANGE: return "-Attack Min:";
                case FIELD_ATTACK_MAX_RANGE: return "-Attack Max:";
                case FIELD_ATTACK_VERT_RANGE: return "-Attack Vert:";
                case FIELD_ATTACK_COOLDOWN: return "-Attack Cooldown:";
                case FIELD_STRONG_MIN_RANGE: return "-Strong Min:";
                case FIELD_STRONG_MAX_RANGE: return "-Strong Max:";
                case FIELD_STRONG_VERT_RANGE: return "-Strong Vert:";
                case FIELD_STRONG_COOLDOWN: return "-Strong Cooldown:";
                case FIELD_SPECIAL_MIN_RANGE: return "-Special Min:";
                case FIELD_SPECIAL_MAX_RANGE: return "-Special Max:";
                case FIELD_SPECIAL_VERT_RANGE: return "-Special Vert:";
                case FIELD_SPECIAL_COOLDOWN: return "-Special Cooldown:";
                // Reached only for indices outside 0 to 67, whose name then comes from
                // MonsterCategory.
                default:
                    return base.GetFieldName(idx);
            }
        }

        /// <summary>
        /// Returns 78, which equals the number of flag constants and the number of cases in
        /// GetFlagName.
        /// </summary>
        public override int GetFlagCount()
	    {
                return TOTAL_FLAGS;
	    }

        /// <summary>
        /// Covers every flag from 0 to 77. The cases run mostly from high indices to low, but order
        /// has no effect on the result since each case is a distinct constant, and a duplicated
        /// value would not compile.
        /// </summary>
        public override string GetFlagName(int idx)
        {
            switch (idx) {
                case FLAG_ELEM_GOLD: return "Elem|Gold";
                case FLAG_SMOOTH_HOVER_ROPE: return "Smooth Hover Rope";
                case FLAG_DIE_TIER_BIG: return "Die Tier Big";
                case FLAG_ELEM_TRAITOR: return "Elem|Traitor";
                case FLAG_MASK_ARMS: return "Mask Arms";
                case FLAG_MASK_1: return "Mask 1";
                case FLAG_MASK_2: return "Mask 2";
                case FLAG_MASK_3: return "Mask 3";
                case FLAG_MASK_4: return "Mask 4";
                case FLAG_NO_BOSS_COL: return "No Boss Col";
                case FLAG_ELEM_HEALPOT: return "Elem|Healpot";
                case FLAG_CAN_FALL_OFF: return "Can Fall Off";
                case FLAG_MINIMAL_HEIGHT: return "Minimal Height";
                case FLAG_DUMMY: return "Dummy";
                case FLAG_FACING_INVIS: return "Facing Invis";
                case FLAG_ELEM_DAWNLIGHT: return "Elem|Dawnlight";
                case FLAG_ELEM_OATH: return "Elem|Oath";
                case FLAG_ELEM_SHERIFF: return "Elem|Sheriff";
                case FLAG_ELEM_BLUEHEART: return "Elem|Blueheart";
                case FLAG_ELEM_SHROUD: return "Elem|Shroud";
                case FLAG_ELEM_HUNGER: return "Elem|Hunger";
                case FLAG_CAN_GRAPPLE_ATK: return "Can Grapple Atk";
                case FLAG_ELEM_HEART: return "Elem|Heart";
                case FLAG_ELEM_PROTECT: return "Elem|Protect";
                case FLAG_BEAM_BUFF: return "Beam Buff";
                case FLAG_LONGDEATH: return "Long Death";
                case FLAG_ELEM_SKY_LIT: return "Elem|Sky/Lit";
                case FLAG_ELEM_OWL: return "Elem|Owl";
                case FLAG_DEVOURABLE: return "Devourable";
                case FLAG_ELEM_MESSIAH: return "Elem|Messiah";
                case FLAG_ELEM_SKY: return "Elem|Sky";
                case FLAG_SYMBIOTIC_BOSS: return "Symbiotic Boss";
                case FLAG_ELEM_BLUE_DRAGON: return "Elem|Blue Dragon";
                case FLAG_MIMIC: return "Mimic";
                case FLAG_TREEHEART: return "Treeheart";
                case FLAG_TREEGHOST: return "Treeghost";
                case FLAG_PRISM: return "Prism";
                case FLAG_SHADOW: return "Shadow";
                case FLAG_ELEM_HAG: return "Elem|Hag";
                case FLAG_UNDEAD: return "Undead";
                case FLAG_BOSS: return "Boss";
                case FLAG_ELEM_RED_LIT: return "Elem|Red Lit";
                case FLAG_ELEM_MUMMY: return "Elem|Mummy";
                case FLAG_REFRACTWRAITH: return "Refract Wraith";
                case FLAG_HAZEBURNT: return "Hazeburnt";
                case FLAG_CAN_LEAP: return "Can Leap";
                case FLAG_CAN_WARP: return "Can Warp";
                case FLAG_ELITE_MINION: return "Elite Minion";
                case FLAG_SPECIAL_MINION: return "Special Minion";
                case FLAG_MAGE: return "Mage";
                case FLAG_MOB: return "Mob";
                case FLAG_MINION: return "Minion";
                case FLAG_HOVER: return "Hover";
                case FLAG_GIANT: return "Giant";
                case FLAG_PHANTOM_RECT: return "Phantom Rect";
                case FLAG_ELEM_GHOST: return "Elem|Ghost";
                case FLAG_ELEM_FIRE: return "Elem|Fire";
                case FLAG_ELEM_WATER: return "Elem|Water";
                case FLAG_ELEM_LIT: return "Elem|Lit";
                case FLAG_ELEM_POISON: return "Elem|Poison";
                case FLAG_ELEM_EARTH: return "Elem|Earth";
                case FLAG_ELEM_TIME: return "Elem|Time";
                case FLAG_ELEM_FLESH: return "Elem|Flesh";
                case FLAG_ELEM_FUNGUS: return "Elem|Fungus";
                case FLAG_ELEM_MECH: return "Elem|Mech";
                case FLAG_ELEM_DEMON: return "Elem|Demon";
                case FLAG_ELEM_DRAGON: return "Elem|Dragon";
                case FLAG_ELEM_BOOKS: return "Elem|Books";
                case FLAG_ELEM_AIR: return "Elem|Air";
                case FLAG_ELEM_ICE: return "Elem|Ice";
                case FLAG_ELEM_FORCE: return "Elem|Force";
                case FLAG_ELEM_DIVINE: return "Elem|Divine";
                case FLAG_ELEM_LIGHT: return "Elem|Light";
                case FLAG_ELEM_BLOOD: return "Elem|Blood";
                case FLAG_ELEM_UNDEAD: return "Elem|Undead";
                case FLAG_ELEM_MIND: return "Elem|Mind";
                case FLAG_ELEM_DARK: return "Elem|Dark";
                case FLAG_ELEM_RED_FIRE: return "Elem|Red Fire";
                // Only indices outside 0 to 77 fall through to the base name.
                default:
                    return base.GetFlagName(idx);
            }
        }
    }
}
