/*
 * Turns single lines of character script text into ScriptCommand values by matching each line
 * against a static table of command names. Init must run first: it builds the command table, with
 * one ScriptCommandDef per id constant, holding the text that starts a line and whether a String,
 * Int or no parameter follows. ParseString then scans that table by ascending id, takes the first
 * name that begins the line, and cuts the parameter from the rest of the line. Every matched id is
 * also noted in debugUsedCommands. A non-empty line that matches nothing is reported to the game
 * console, and null is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cyrira.character.script
{
    /// <summary>
    /// All members are static, so the command table and the debug list are shared by every caller
    /// in the process, and nothing needs an instance.
    /// </summary>
    public class ScriptCommandParser
    {
        /// <summary>
        /// Distinct ids of commands that ParseString has matched so far, in the order each was
        /// first seen. It is created on the first parse, only ever grows, and Init does not clear
        /// it.
        /// </summary>
        public static List<int> debugUsedCommands;

        /// <summary>
        /// Lookup table indexed by the COMMAND_ constants and sized by TOTAL_COMMANDS. It stays
        /// null until Init runs, and ParseString reads its length and its entries directly.
        /// </summary>
        public static ScriptCommandDef[] command;

        /// <summary>
        /// Each constant is both the slot in command that holds the definition and the id that
        /// ParseString passes to ScriptCommand. The values run from 0 to 170 without gaps or
        /// repeats. Because ParseString scans slots in this order, a lower value also gives a
        /// command priority when two names could both begin the same line.
        /// </summary>
        public const int COMMAND_SETANIM = 0;
        public const int COMMAND_GOTOFRAME = 1;
        public const int COMMAND_SETJUMP = 2;
        public const int COMMAND_SLIDE = 3;
        public const int COMMAND_BACKUP = 4;
        public const int COMMAND_SETATKGOTO = 5;
        public const int COMMAND_SETLOWERGOTO = 6;
        public const int COMMAND_SETUPPERGOTO = 7;
        public const int COMMAND_CLEARGOTOS = 8;
        public const int COMMAND_FLOAT = 9;
        public const int COMMAND_KILLME = 10;
        public const int COMMAND_ETHEREAL = 11;
        public const int COMMAND_SOLID = 12;
        public const int COMMAND_SETSTRONGGOTO = 13;
        public const int COMMAND_QUAKE = 14;
        public const int COMMAND_TRIGGER_TRAP = 15;
        public const int COMMAND_KEEP_STAM_GOTOFRAME = 16;
        public const int COMMAND_UNFLOAT = 17;
        public const int COMMAND_IFUPGOTO = 18;
        public const int COMMAND_IFDOWNGOTO = 19;
        public const int COMMAND_SLOW = 20;
        public const int COMMAND_SMOOTH_LERP = 21;
        public const int COMMAND_FIXED_LERP = 22;
        public const int COMMAND_ENDGRAB = 23;
        public const int COMMAND_SET_CONSUMABLE_ANIM = 24;
        public const int COMMAND_LADDERUP = 25;
        public const int COMMAND_LADDERDOWN = 26;
        public const int COMMAND_LADDER_UP_OFF = 27;
        public const int COMMAND_LADDER_DOWN_OFF = 28;
        public const int COMMAND_ONLADDERDOWN = 29;
        public const int COMMAND_PLAY = 30;
        public const int COMMAND_SNDMOVE = 31;
        public const int COMMAND_SETFALL = 32;
        public const int COMMAND_USEITEM = 33;
        public const int COMMAND_ACTIVATE_SWITCH = 34;
        public const int COMMAND_VOX_JAB = 35;
        public const int COMMAND_VOX_FIERCE = 36;
        public const int COMMAND_VOX_HIT = 37;
        public const int COMMAND_VOX_DIE = 38;
        public const int COMMAND_VOX_LAUGH = 39;
        public const int COMMAND_VOX_GROWL = 40;
        public const int COMMAND_VOX_SCREAM = 41;
        public const int COMMAND_RESET_SWIPES = 42;
        public const int COMMAND_HEAVY_CHECK = 43;
        public const int COMMAND_TRY_LEAP = 44;
        public const int COMMAND_AIM_ON = 45;
        public const int COMMAND_AIM_OFF = 46;
        public const int COMMAND_SET_STRONG_ONLY_GOTO = 47;
        public const int COMMAND_IF_AIRBORNE_GOTO = 48;
        public const int COMMAND_SET_ATK_ONLY_GOTO = 49;
        public const int COMMAND_SET_UPPER_ONLY_GOTO = 50;
        public const int COMMAND_ROLL_ATK = 51;
        public const int COMMAND_IF_R_25_GOTO = 52;
        public const int COMMAND_IF_R_50_GOTO = 53;
        public const int COMMAND_IF_R_75_GOTO = 54;
        public const int COMMAND_ATK_CHARGE = 55;
        public const int COMMAND_STRONG_CHARGE = 56;
        public const int COMMAND_MOUTH_YELL = 57;
        public const int COMMAND_KILL_DIALOG = 58;
        public const int COMMAND_IF_LIVING_GOTO = 59;
        public const int COMMAND_DMG_GRAB_SAT = 60;
        public const int COMMAND_SET_STRONG_LIGHT_GOTO = 61;
        public const int COMMAND_CANT_TURN = 62;
        public const int COMMAND_CAN_TURN = 63;
        public const int COMMAND_FRICTION_OFF = 64;
        public const int COMMAND_FRICTION_ON = 65;
        public const int COMMAND_IF_NO_ITEM_GOTO = 66;
        public const int COMMAND_SET_LOWER_ONLY_GOTO = 67;
        public const int COMMAND_IF_PHASE_GOTO = 68;
        public const int COMMAND_IF_CRAZE_GOTO = 69;
        public const int COMMAND_FACE_TARG = 70;
        public const int COMMAND_SET_MASH_THRESH_GOTO = 71;
        public const int COMMAND_ZOOM_BUMP = 72;
        public const int COMMAND_SET_HOLD_X_GOTO = 73;
        public const int COMMAND_SETSTRONGUPPERGOTO = 74;
        public const int COMMAND_SETSTRONGLOWERGOTO = 75;
        public const int COMMAND_AIM_LOCK = 76;
        public const int COMMAND_LADDER_UP_ON = 77;
        public const int COMMAND_MOUTH_ATTACK = 78;
        public const int COMMAND_CAN_ROLL = 79;
        public const int COMMAND_MOUTH_DIE = 80;
        public const int COMMAND_CAN_CONSUME = 81;
        public const int COMMAND_CANT_CONSUME = 82;
        public const int COMMAND_GRAB_DIST = 83;
        public const int COMMAND_RANGED_DRAW = 84;
        public const int COMMAND_IF_NO_RANGE_GOTO = 85;
        public const int COMMAND_ELEM = 86;
        public const int COMMAND_WARP = 87;
        public const int COMMAND_LADDER_SLIDE = 88;
        public const int COMMAND_MAGE_SUMMON = 89;
        public const int COMMAND_AIR_COMBO = 90;
        public const int COMMAND_DYINGFREEZE = 91;
        public const int COMMAND_GRABSATELLITE = 92;
        public const int COMMAND_GRABANCHOR = 93;
        public const int COMMAND_SETPHASEATKGOTO = 94;
        public const int COMMAND_SETCRAZEATKGOTO = 95;
        public const int COMMAND_PROCPERCENT = 96;
        public const int COMMAND_HARVEST = 97;
        public const int COMMAND_DEFAULT_CONSUMABLE = 98;
        public const int COMMAND_DMG_FAC = 99;
        public const int COMMAND_STAMINA_FAC = 100;
        public const int COMMAND_CAN_ACCELERATE = 101;
        public const int COMMAND_EYE_CLENCH = 102;
        public const int COMMAND_SET_ANY_GOTO = 103;
        public const int COMMAND_NORESET_GOTOFRAME = 104;
        public const int COMMAND_CAN_INTERACT = 105;
        public const int COMMAND_ALT_PROC = 106;
        public const int COMMAND_HIDE_ATTACHED_WEAP = 107;
        public const int COMMAND_NO_NPC_TURN = 108;
        public const int COMMAND_PARTIAL_BLUDGEON = 109;
        public const int COMMAND_FULL_BLUDGEON = 110;
        public const int COMMAND_MEGA_BLUDGEON = 111;
        public const int COMMAND_SET_AGGRO_GOTO = 112;
        public const int COMMAND_DISTRACTED = 113;
        public const int COMMAND_SET_RANGED_CONSUMABLE = 114;
        public const int COMMAND_INSTANT_WARP = 115;
        public const int COMMAND_CAN_PARRY = 116;
        public const int COMMAND_EASY_PARRY = 117;
        public const int COMMAND_INVISIBLE = 118;
        public const int COMMAND_REPLENISH = 119;
        public const int COMMAND_SET_REL_GOTO = 120;
        public const int COMMAND_INTRO_LOADOUT = 121;
        public const int COMMAND_SET_ITEM_GOTO = 122;
        public const int COMMAND_BLUDGEON_PLAY = 123;
        public const int COMMAND_BLADE_PLAY = 124;
        public const int COMMAND_POSSESS = 125;
        public const int COMMAND_DEPOSSESS = 126;
        public const int COMMAND_IF_R_25_NO_RESET_GOTO = 127;
        public const int COMMAND_IF_R_50_NO_RESET_GOTO = 128;
        public const int COMMAND_IF_R_75_NO_RESET_GOTO = 129;
        public const int COMMAND_HOVERLOCK = 130;
        public const int COMMAND_HOVERUNLOCK = 131;
        public const int COMMAND_FORE_GRAB = 132;
        public const int COMMAND_BACK_GRAB = 133;
        public const int COMMAND_TRY_RANGED_LEAP = 134;
        public const int COMMAND_HOVER_FLYBY = 135;
        public const int COMMAND_CHECK_QUEUED_MP = 136;
        public const int COMMAND_SET_NOTUP_GOTO = 137;
        public const int COMMAND_IF_FOE_NEAR_GOTO = 138;
        public const int COMMAND_IF_NO_FOE_NEAR_GOTO = 139;
        public const int COMMAND_IF_FOE_VERY_NEAR_GOTO = 140;
        public const int COMMAND_ARENA_LEAP = 141;
        public const int COMMAND_NO_FRIENDLY_COL = 142;
        public const int COMMAND_FRIENDLY_COL = 143;
        public const int COMMAND_SET_DAGGER = 144;
        public const int COMMAND_IFINVADEDGOTO = 145;
        public const int COMMAND_IFNOTINVADEDGOTO = 146;
        public const int COMMAND_FULL_RESTOCK = 147;
        public const int COMMAND_CHECK_TRUEDEVOUR = 148;
        public const int COMMAND_HELM_OFF = 149;
        public const int COMMAND_HELM_ON = 150;
        public const int COMMAND_GRAB_ANCHORBACKUP = 151;
        public const int COMMAND_GRAB_FLIP = 152;
        public const int COMMAND_TIMED_SFX = 153;
        public const int COMMAND_NORESET_SETANIM = 154;
        public const int COMMAND_IF_NOBEAM_GOTO = 155;
        public const int COMMAND_RESET_AIM_ON = 156;
        public const int COMMAND_MINJUMP = 157;
        public const int COMMAND_MOUTHSMILE = 158;
        public const int COMMAND_IF_FOE_NEAR_GOTO_NORESET = 159;
        public const int COMMAND_AIM_UNLOCK = 160;
        public const int COMMAND_IGNORE_ATTACK_TIMING = 161;
        public const int COMMAND_INVISPAWN = 162;
        public const int COMMAND_POISE_FAC = 163;

        /// <summary>
        /// The ids continue the same sequence after 163, so the table stays dense up to its last
        /// slot.
        /// </summary>
        public const int COMMAND_DROP_POT = 164;
        public const int COMMAND_PICKUP_POT = 165;
        public const int COMMAND_FACE_POT = 166;
        public const int COMMAND_IF_POT_NEAR_GOTO = 167;

        /// <summary>
        /// The next free id after the 164 to 167 block.
        /// </summary>
        public const int COMMAND_IF_HEALER_RECOUP_GOTO = 168;

        /// <summary>
        /// Takes id 169, one past the previous constant.
        /// </summary>
        public const int COMMAND_MAX_POISE = 169;

        /// <summary>
        /// Highest id in use. TOTAL_COMMANDS must stay exactly one above it.
        /// </summary>
        public const int COMMAND_DIE_TIER_BIG = 170;

        /// <summary>
        /// Size of the command array: the highest id, 170, plus one. A new command needs the next
        /// id, 171, with this raised to 172, because Init would throw IndexOutOfRangeException when
        /// writing to a slot at or past this size.
        /// </summary>
        public const int TOTAL_COMMANDS = 171;


        /// <summary>
        /// Fills command with one definition per id. Each statement writes its own slot, so the
        /// order of the statements here does not affect the matching priority. Only the id values
        /// decide that. Calling Init again swaps in a fresh table but leaves debugUsedCommands
        /// alone.
        /// </summary>
        public static void Init()
        {
            // A new array starts with every slot null. Any id that is never assigned below stays
            // null and is skipped by ParseString, so lines using that name would be reported as
            // unrecognized.
            command = new ScriptCommandDef[TOTAL_COMMANDS];


            // These two take no parameter. For such entries ParseString ignores any text that
            // follows the name.
            command[COMMAND_DIE_TIER_BIG] = new ScriptCommandDef("dietierbig", ScriptCommandDef.ParamType.None);
            command[COMMAND_MAX_POISE] = new ScriptCommandDef("maxpoise", ScriptCommandDef.ParamType.None);





            // Int entries such as ifpotneargoto need a decimal number after the name and one
            // separator character, for example "ifpotneargoto 4" yields an int parameter of 4.
            command[COMMAND_FACE_POT] = new ScriptCommandDef("facepot", ScriptCommandDef.ParamType.None);
            command[COMMAND_IF_POT_NEAR_GOTO] = new ScriptCommandDef("ifpotneargoto", ScriptCommandDef.ParamType.Int);
            command[COMMAND_IF_HEALER_RECOUP_GOTO] = new ScriptCommandDef("ifhealerrecoupgoto", ScriptCommandDef.ParamType.Int);


            // Registration order here differs from id order (164 and 165 come after 166 to 168
            // above). This does not matter, because each assignment writes a fixed slot.
            command[COMMAND_DROP_POT] = new ScriptCommandDef("droppot", ScriptCommandDef.ParamType.None);
            command[COMMAND_PICKUP_POT] = new ScriptCommandDef("pickuppot", ScriptCommandDef.ParamType.None);

            command[COMMAND_IGNORE_ATTACK_TIMING] = new ScriptCommandDef("ignoreatktiming", ScriptCommandDef.ParamType.None);
            command[COMMAND_GRAB_FLIP] = new ScriptCommandDef("grabflip", ScriptCommandDef.ParamType.None);
            command[COMMAND_INVISPAWN] = new ScriptCommandDef("invispawn", ScriptCommandDef.ParamType.None);

            // An Int parameter, read in the same way as the goto-style commands.
            command[COMMAND_GRAB_ANCHORBACKUP] = new ScriptCommandDef("ganchorbackup", ScriptCommandDef.ParamType.Int);
            command[COMMAND_IF_NOBEAM_GOTO] = new ScriptCommandDef("ifnobeamgoto", ScriptCommandDef.ParamType.Int);
            command[COMMAND_HELM_ON] = new ScriptCommandDef("helmon", ScriptCommandDef.ParamType.None);
            command[COMMAND_HELM_OFF] = new ScriptCommandDef("helmoff", ScriptCommandDef.ParamType.None);

            command[COMMAND_CHECK_TRUEDEVOUR] = new ScriptCommandDef("checktruedevour", ScriptCommandDef.ParamType.None);
            command[COMMAND_FULL_RESTOCK] = new ScriptCommandDef("fullrestock", ScriptCommandDef.ParamType.None);
            // Both names start with "if" but differ by the fifth character ("i" against "n"), so
            // neither can shadow the other under prefix matching.
            command[COMMAND_IFINVADEDGOTO] = new ScriptCommandDef("ifinvadedgoto", ScriptCommandDef.ParamType.Int);
            command[COMMAND_IFNOTINVADEDGOTO] = new ScriptCommandDef("ifnotinvadedgoto", ScriptCommandDef.ParamType.Int);

            command[COMMAND_SET_DAGGER] = new ScriptCommandDef("setdagger", ScriptCommandDef.ParamType.None);
            command[COMMAND_FRIENDLY_COL] = new ScriptCommandDef("friendlycol", ScriptCommandDef.ParamType.None);
            command[COMMAND_NO_FRIENDLY_COL] = new ScriptCommandDef("nofriendlycol", ScriptCommandDef.ParamType.None);
            command[COMMAND_ARENA_LEAP] = new ScriptCommandDef("arenaleap", ScriptCommandDef.ParamType.None);

            // These four names differ within their first characters after "iffoe" or "ifno":
            // "iffoeneargoto" and "iffoenearnoresetgoto" first differ at their tenth character.
            // Each therefore reaches its own slot, even though id 138 is scanned before id 159.
            command[COMMAND_IF_FOE_VERY_NEAR_GOTO] = new ScriptCommandDef("iffoeveryneargoto", ScriptCommandDef.ParamType.Int);
            command[COMMAND_IF_FOE_NEAR_GOTO] = new ScriptCommandDef("iffoeneargoto", ScriptCommandDef.ParamType.Int);
            command[COMMAND_IF_FOE_NEAR_GOTO_NORESET] = new ScriptCommandDef("iffoenearnoresetgoto", ScriptCommandDef.ParamType.Int);
            command[COMMAND_IF_NO_FOE_NEAR_GOTO] = new ScriptCommandDef("ifnofoeneargoto", ScriptCommandDef.ParamType.Int);

            command[COMMAND_CHECK_QUEUED_MP] = new ScriptCommandDef("checkqueuedmp", ScriptCommandDef.ParamType.None);

            command[COMMAND_HOVER_FLYBY] = new ScriptCommandDef("hoverflyby", ScriptCommandDef.ParamType.None);

            command[COMMAND_FORE_GRAB] = new ScriptCommandDef("foregrab", ScriptCommandDef.ParamType.None);
            command[COMMAND_BACK_GRAB] = new ScriptCommandDef("backgrab", ScriptCommandDef.ParamType.None);
            command[COMMAND_HOVERUNLOCK] = new ScriptCommandDef("hoverunlock", ScriptCommandDef.ParamType.None);
            command[COMMAND_HOVERLOCK] = new ScriptCommandDef("hoverlock", ScriptCommandDef.ParamType.None);

            // "depossess" does not begin with "possess", and matching only ever compares from the
            // start of the line, so the pair stays distinct.
            command[COMMAND_POSSESS] = new ScriptCommandDef("possess", ScriptCommandDef.ParamType.None);
            command[COMMAND_DEPOSSESS] = new ScriptCommandDef("depossess", ScriptCommandDef.ParamType.None);

            command[COMMAND_INTRO_LOADOUT] = new ScriptCommandDef("introloadout", ScriptCommandDef.ParamType.None);
            command[COMMAND_SET_REL_GOTO] = new ScriptCommandDef("setrelgoto", ScriptCommandDef.ParamType.Int);

            command[COMMAND_REPLENISH] = new ScriptCommandDef("replenish", ScriptCommandDef.ParamType.None);
            // "invisible" and "invispawn" share only "invis", so neither name is a prefix of the
            // other.
            command[COMMAND_INVISIBLE] = new ScriptCommandDef("invisible", ScriptCommandDef.ParamType.None);

            command[COMMAND_CAN_PARRY] = new ScriptCommandDef("canparry", ScriptCommandDef.ParamType.None);
            command[COMMAND_EASY_PARRY] = new ScriptCommandDef("easyparry", ScriptCommandDef.ParamType.None);

            command[COMMAND_INSTANT_WARP] = new ScriptCommandDef("instantwarp", ScriptCommandDef.ParamType.None);

            command[COMMAND_SET_RANGED_CONSUMABLE] = new ScriptCommandDef("setrangedconsumable", ScriptCommandDef.ParamType.None);

            command[COMMAND_DISTRACTED] = new ScriptCommandDef("distracted", ScriptCommandDef.ParamType.None);

            // Registered out of id order (111 before 109 and 110). The scan still tries 109, 110
            // and 111 in that order.
            command[COMMAND_MEGA_BLUDGEON] = new ScriptCommandDef("megabludgeon", ScriptCommandDef.ParamType.None);
            command[COMMAND_PARTIAL_BLUDGEON] = new ScriptCommandDef("partialbludgeon", ScriptCommandDef.ParamType.None);
            command[COMMAND_FULL_BLUDGEON] = new ScriptCommandDef("fullbludgeon", ScriptCommandDef.ParamType.None);

            command[COMMAND_NO_NPC_TURN] = new ScriptCommandDef("nonpcturn", ScriptCommandDef.ParamType.None);

            command[COMMAND_HIDE_ATTACHED_WEAP] = new ScriptCommandDef("hideattachedweap", ScriptCommandDef.ParamType.None);

            command[COMMAND_ALT_PROC] = new ScriptCommandDef("altproc", ScriptCommandDef.ParamType.None);

            command[COMMAND_CAN_INTERACT] = new ScriptCommandDef("caninteract", ScriptCommandDef.ParamType.None);
            command[COMMAND_CAN_ACCELERATE] = new ScriptCommandDef("canaccelerate", ScriptCommandDef.ParamType.None);

            command[COMMAND_TRIGGER_TRAP] = new ScriptCommandDef("triggertrap", ScriptCommandDef.ParamType.None);
            // Takes a whole-number Int parameter. Convert.ToInt32 accepts a leading sign, so
            // "dmgfac -10" yields -10, but a fractional value such as "1.5" throws
            // FormatException.
            command[COMMAND_DMG_FAC] = new ScriptCommandDef("dmgfac", ScriptCommandDef.ParamType.Int);
            command[COMMAND_POISE_FAC] = new ScriptCommandDef("poisefac", ScriptCommandDef.ParamType.Int);

            command[COMMAND_SET_AGGRO_GOTO] = new ScriptCommandDef("setaggrogoto", ScriptCommandDef.ParamType.Int);

            command[COMMAND_STAMINA_FAC] = new ScriptCommandDef("staminafac", ScriptCommandDef.ParamType.Int);
            command[COMMAND_PROCPERCENT] = new ScriptCommandDef("procpercent", ScriptCommandDef.ParamType.Int);

            command[COMMAND_DYINGFREEZE] = new ScriptCommandDef("dyingfreeze", ScriptCommandDef.ParamType.None);

            command[COMMAND_HARVEST] = new ScriptCommandDef("harvest", ScriptCommandDef.ParamType.None);

            command[COMMAND_DEFAULT_CONSUMABLE] = new ScriptCommandDef("defaultconsumable", ScriptCommandDef.ParamType.None);

            command[COMMAND_MAGE_SUMMON] = new ScriptCommandDef("magesummon", ScriptCommandDef.ParamType.None);

            // String entries keep the whole remainder of the line after one separator character,
            // untrimmed. "elem fire" yields "fire", and any trailing spaces stay in the value.
            command[COMMAND_ELEM] = new ScriptCommandDef("elem", ScriptCommandDef.ParamType.String);
            command[COMMAND_GRABSATELLITE] = new ScriptCommandDef("grabsatellite", ScriptCommandDef.ParamType.String);
            command[COMMAND_GRABANCHOR] = new ScriptCommandDef("grabanchor", ScriptCommandDef.ParamType.String);

            command[COMMAND_LADDER_SLIDE] = new ScriptCommandDef("ladderslide", ScriptCommandDef.ParamType.None);

            command[COMMAND_WARP] = new ScriptCommandDef("warp", ScriptCommandDef.ParamType.None);

            // "tryleap" and "tryrangedleap" differ at their fourth character, so a line starting
            // with either reaches its own slot.
            command[COMMAND_TRY_LEAP] = new ScriptCommandDef("tryleap", ScriptCommandDef.ParamType.None);
            command[COMMAND_TRY_RANGED_LEAP] = new ScriptCommandDef("tryrangedleap", ScriptCommandDef.ParamType.None);

            command[COMMAND_SET_HOLD_X_GOTO] = new ScriptCommandDef("setholdxgoto", ScriptCommandDef.ParamType.Int);
            // Unlike most Int commands, this name carries no "goto". It is parsed the same way:
            // the number after the name.
            command[COMMAND_SLOW] = new ScriptCommandDef("slow", ScriptCommandDef.ParamType.Int);

            command[COMMAND_IF_NO_RANGE_GOTO] = new ScriptCommandDef("ifnorangegoto", ScriptCommandDef.ParamType.Int);

            command[COMMAND_GRAB_DIST] = new ScriptCommandDef("grabdist", ScriptCommandDef.ParamType.Int);

            // "canconsume" (81) and "cantconsume" (82) part at "canc" against "cant", so the
            // earlier id cannot capture lines meant for the later one.
            command[COMMAND_CAN_CONSUME] = new ScriptCommandDef("canconsume", ScriptCommandDef.ParamType.None);
            command[COMMAND_EYE_CLENCH] = new ScriptCommandDef("eyeclench", ScriptCommandDef.ParamType.None);
            command[COMMAND_SET_ANY_GOTO] = new ScriptCommandDef("setanygoto", ScriptCommandDef.ParamType.Int);
            command[COMMAND_SET_NOTUP_GOTO] = new ScriptCommandDef("setnotupgoto", ScriptCommandDef.ParamType.Int);

            command[COMMAND_RANGED_DRAW] = new ScriptCommandDef("rangeddraw", ScriptCommandDef.ParamType.None);

            command[COMMAND_CANT_CONSUME] = new ScriptCommandDef("cantconsume", ScriptCommandDef.ParamType.None);

            // Four no-parameter commands sharing the "mouth" start. They differ right after it, so
            // each one matches only its own lines.
            command[COMMAND_MOUTHSMILE] = new ScriptCommandDef("mouthsmile", ScriptCommandDef.ParamType.None);
            command[COMMAND_MOUTH_ATTACK] = new ScriptCommandDef("mouthattack", ScriptCommandDef.ParamType.None);
            command[COMMAND_MOUTH_YELL] = new ScriptCommandDef("mouthyell", ScriptCommandDef.ParamType.None);
            command[COMMAND_MOUTH_DIE] = new ScriptCommandDef("mouthdie", ScriptCommandDef.ParamType.None);

            command[COMMAND_SMOOTH_LERP] = new ScriptCommandDef("smoothlerp", ScriptCommandDef.ParamType.None);

            command[COMMAND_FIXED_LERP] = new ScriptCommandDef("fixedlerp", ScriptCommandDef.ParamType.None);

            // "aimunlock" does not begin with "aimlock", so the lock and unlock pair never
            // collide.
            command[COMMAND_AIM_LOCK] = new ScriptCommandDef("aimlock", ScriptCommandDef.ParamType.None);
            command[COMMAND_AIM_UNLOCK] = new ScriptCommandDef("aimunlock", ScriptCommandDef.ParamType.None);

            command[COMMAND_IF_NO_ITEM_GOTO] = new ScriptCommandDef("ifnoitemgoto", ScriptCommandDef.ParamType.Int);

            command[COMMAND_LADDER_UP_ON] = new ScriptCommandDef("ladderonup", ScriptCommandDef.ParamType.None);

            command[COMMAND_ZOOM_BUMP] = new ScriptCommandDef("zoombump", ScriptCommandDef.ParamType.Int);

            command[COMMAND_SET_MASH_THRESH_GOTO] = new ScriptCommandDef("setmashthreshgoto", ScriptCommandDef.ParamType.Int);

            command[COMMAND_FACE_TARG] = new ScriptCommandDef("facetarg", ScriptCommandDef.ParamType.None);

            // The on and off variants differ only at the end ("off" against "on"). Neither is a
            // prefix of the other, because "frictionon" is not contained in "frictionoff".
            command[COMMAND_FRICTION_OFF] = new ScriptCommandDef("frictionoff", ScriptCommandDef.ParamType.None);

            command[COMMAND_FRICTION_ON] = new ScriptCommandDef("frictionon", ScriptCommandDef.ParamType.None);

            command[COMMAND_IF_LIVING_GOTO] = new ScriptCommandDef("iflivinggoto", ScriptCommandDef.ParamType.Int);

            command[COMMAND_DMG_GRAB_SAT] = new ScriptCommandDef("dmggrabsat", ScriptCommandDef.ParamType.Int);

            // "cantturn" and "canturn" differ at their fifth character ("t" against "u"), so the
            // prefix test keeps them apart.
            command[COMMAND_CANT_TURN] = new ScriptCommandDef("cantturn", ScriptCommandDef.ParamType.None);
            command[COMMAND_CAN_TURN] = new ScriptCommandDef("canturn", ScriptCommandDef.ParamType.None);

            command[COMMAND_KILL_DIALOG] = new ScriptCommandDef("killdialog", ScriptCommandDef.ParamType.None);

            command[COMMAND_ATK_CHARGE] = new ScriptCommandDef("atkcharge", ScriptCommandDef.ParamType.None);

            command[COMMAND_STRONG_CHARGE] = new ScriptCommandDef("strongcharge", ScriptCommandDef.ParamType.None);

            command[COMMAND_IF_PHASE_GOTO] = new ScriptCommandDef("ifphasegoto", ScriptCommandDef.ParamType.Int);
            command[COMMAND_IF_CRAZE_GOTO] = new ScriptCommandDef("ifcrazegoto", ScriptCommandDef.ParamType.Int);

            // The reset and no-reset variants below share "ifr25" and the like, but then differ at
            // "g" against "n", so id order never lets one shadow the other.
            command[COMMAND_IF_R_25_GOTO] = new ScriptCommandDef("ifr25goto", ScriptCommandDef.ParamType.Int);
            command[COMMAND_IF_R_50_GOTO] = new ScriptCommandDef("ifr50goto", ScriptCommandDef.ParamType.Int);
            command[COMMAND_IF_R_75_GOTO] = new ScriptCommandDef("ifr75goto", ScriptCommandDef.ParamType.Int);

            command[COMMAND_IF_R_25_NO_RESET_GOTO] = new ScriptCommandDef("ifr25noresetgoto", ScriptCommandDef.ParamType.Int);
            command[COMMAND_IF_R_50_NO_RESET_GOTO] = new ScriptCommandDef("ifr50noresetgoto", ScriptCommandDef.ParamType.Int);
            command[COMMAND_IF_R_75_NO_RESET_GOTO] = new ScriptCommandDef("ifr75noresetgoto", ScriptCommandDef.ParamType.Int);

            command[COMMAND_SET_UPPER_ONLY_GOTO] = new ScriptCommandDef("setupperonlygoto", ScriptCommandDef.ParamType.Int);
            command[COMMAND_SET_LOWER_ONLY_GOTO] = new ScriptCommandDef("setloweronlygoto", ScriptCommandDef.ParamType.Int);

            command[COMMAND_ROLL_ATK] = new ScriptCommandDef("rollatk", ScriptCommandDef.ParamType.None);

            command[COMMAND_SET_ATK_ONLY_GOTO] = new ScriptCommandDef("setatkonlygoto", ScriptCommandDef.ParamType.Int);
            command[COMMAND_SETPHASEATKGOTO] = new ScriptCommandDef("setphaseatkgoto", ScriptCommandDef.ParamType.Int);
            command[COMMAND_SETCRAZEATKGOTO] = new ScriptCommandDef("setcrazeatkgoto", ScriptCommandDef.ParamType.Int);

            // "resetaimon" does not start with "aimon", because matching is anchored at the start
            // of the line. The two are separate commands.
            command[COMMAND_RESET_AIM_ON] = new ScriptCommandDef("resetaimon", ScriptCommandDef.ParamType.None);
            command[COMMAND_AIM_ON] = new ScriptCommandDef("aimon", ScriptCommandDef.ParamType.None);
            command[COMMAND_AIM_OFF] = new ScriptCommandDef("aimoff", ScriptCommandDef.ParamType.None);

            command[COMMAND_HEAVY_CHECK] = new ScriptCommandDef("heavycheck", ScriptCommandDef.ParamType.None);

            command[COMMAND_RESET_SWIPES] = new ScriptCommandDef("resetswipes", ScriptCommandDef.ParamType.None);

            command[COMMAND_VOX_JAB] = new ScriptCommandDef("voxjab", ScriptCommandDef.ParamType.None);
            command[COMMAND_VOX_FIERCE] = new ScriptCommandDef("voxfierce", ScriptCommandDef.ParamType.None);
            command[COMMAND_VOX_HIT] = new ScriptCommandDef("voxhit", ScriptCommandDef.ParamType.None);
            command[COMMAND_VOX_DIE] = new ScriptCommandDef("voxdie", ScriptCommandDef.ParamType.None);
            command[COMMAND_VOX_LAUGH] = new ScriptCommandDef("voxlaugh", ScriptCommandDef.ParamType.None);
            command[COMMAND_VOX_GROWL] = new ScriptCommandDef("voxgrowl", ScriptCommandDef.ParamType.None);
            command[COMMAND_VOX_SCREAM] = new ScriptCommandDef("voxscream", ScriptCommandDef.ParamType.None);

            command[COMMAND_ACTIVATE_SWITCH] = new ScriptCommandDef("activateswitch", ScriptCommandDef.ParamType.None);

            command[COMMAND_USEITEM] = new ScriptCommandDef("useitem", ScriptCommandDef.ParamType.None);

            command[COMMAND_SNDMOVE] = new ScriptCommandDef("sndmove", ScriptCommandDef.ParamType.None);

            // The text after "play " is passed through as the string parameter, for example "play
            // swing" yields "swing".
            command[COMMAND_PLAY] = new ScriptCommandDef("play", ScriptCommandDef.ParamType.String);

            command[COMMAND_TIMED_SFX] = new ScriptCommandDef("timedsfx", ScriptCommandDef.ParamType.String);
            command[COMMAND_BLUDGEON_PLAY] = new ScriptCommandDef("bludgeonplay", ScriptCommandDef.ParamType.String);
            command[COMMAND_BLADE_PLAY] = new ScriptCommandDef("bladeplay", ScriptCommandDef.ParamType.String);

            // The up and down exit commands share "ladderoff" and differ only in their final word,
            // so each line reaches exactly one of them.
            command[COMMAND_LADDER_UP_OFF] = new ScriptCommandDef("ladderoffup", ScriptCommandDef.ParamType.None);
            command[COMMAND_LADDER_DOWN_OFF] = new ScriptCommandDef("ladderoffdown", ScriptCommandDef.ParamType.None);
            command[COMMAND_ONLADDERDOWN] = new ScriptCommandDef("onladderdown", ScriptCommandDef.ParamType.None);

            // "ladderup" and "ladderdown" share only "ladder". "ladderonup" (77) and
            // "onladderdown" (29) likewise do not begin with either name.
            command[COMMAND_LADDERUP] = new ScriptCommandDef("ladderup", ScriptCommandDef.ParamType.None);
            command[COMMAND_LADDERDOWN] = new ScriptCommandDef("ladderdown", ScriptCommandDef.ParamType.None);

            command[COMMAND_SET_CONSUMABLE_ANIM] = new ScriptCommandDef("setconsumableanim", ScriptCommandDef.ParamType.String);
            command[COMMAND_ENDGRAB] = new ScriptCommandDef("endgrab", ScriptCommandDef.ParamType.None);
            // "unfloat" does not begin with "float", so id 9 cannot swallow lines meant for id 17.
            command[COMMAND_FLOAT] = new ScriptCommandDef("float", ScriptCommandDef.ParamType.None);
            command[COMMAND_UNFLOAT] = new ScriptCommandDef("unfloat", ScriptCommandDef.ParamType.None);

            command[COMMAND_SETFALL] = new ScriptCommandDef("setfall", ScriptCommandDef.ParamType.Int);

            // "noresetsetanim" starts with "noreset", not "setanim", so slot 0 does not capture it
            // despite its lower id. The same holds for the gotoframe pair below.
            command[COMMAND_SETANIM] = new ScriptCommandDef("setanim", ScriptCommandDef.ParamType.String);
            command[COMMAND_NORESET_SETANIM] = new ScriptCommandDef("noresetsetanim", ScriptCommandDef.ParamType.String);
            command[COMMAND_GOTOFRAME] = new ScriptCommandDef("gotoframe", ScriptCommandDef.ParamType.Int);
            command[COMMAND_NORESET_GOTOFRAME] = new ScriptCommandDef("noresetgotoframe", ScriptCommandDef.ParamType.Int);

            // "minjump" takes its own Int parameter. It shares no leading text with "setjump".
            command[COMMAND_SETJUMP] = new ScriptCommandDef("setjump", ScriptCommandDef.ParamType.Int);
            command[COMMAND_MINJUMP] = new ScriptCommandDef("minjump", ScriptCommandDef.ParamType.Int);

            command[COMMAND_SLIDE] = new ScriptCommandDef("slide", ScriptCommandDef.ParamType.Int);

            command[COMMAND_IF_AIRBORNE_GOTO] = new ScriptCommandDef("ifairbornegoto", ScriptCommandDef.ParamType.Int);


            // "backup" and "backgrab" (133) differ at their fifth character, so neither shadows
            // the other.
            command[COMMAND_BACKUP] = new ScriptCommandDef("backup", ScriptCommandDef.ParamType.Int);

            // The goto setters all take an Int parameter. Names such as "setatkgoto" and
            // "setatkonlygoto" part at their seventh character, which keeps them distinct.
            command[COMMAND_SETATKGOTO] = new ScriptCommandDef("setatkgoto", ScriptCommandDef.ParamType.Int);
            command[COMMAND_SET_ITEM_GOTO] = new ScriptCommandDef("setitemgoto", ScriptCommandDef.ParamType.Int);
            command[COMMAND_SETUPPERGOTO] = new ScriptCommandDef("setuppergoto", ScriptCommandDef.ParamType.Int);
            command[COMMAND_SETLOWERGOTO] = new ScriptCommandDef("setlowergoto", ScriptCommandDef.ParamType.Int);
            command[COMMAND_SETSTRONGGOTO] = new ScriptCommandDef("setstronggoto", ScriptCommandDef.ParamType.Int);

            command[COMMAND_SETSTRONGUPPERGOTO] = new ScriptCommandDef("setstronguppergoto", ScriptCommandDef.ParamType.Int);
            command[COMMAND_SETSTRONGLOWERGOTO] = new ScriptCommandDef("setstronglowergoto", ScriptCommandDef.ParamType.Int);

            command[COMMAND_SET_STRONG_ONLY_GOTO] = new ScriptCommandDef("setstrongonlygoto", ScriptCommandDef.ParamType.Int);
            command[COMMAND_SET_STRONG_LIGHT_GOTO] = new ScriptCommandDef("setstronglightgoto", ScriptCommandDef.ParamType.Int);

            // Takes no parameter, so any trailing text on the line is dropped.
            command[COMMAND_CLEARGOTOS] = new ScriptCommandDef("cleargotos", ScriptCommandDef.ParamType.None);
            command[COMMAND_QUAKE] = new ScriptCommandDef("quake", ScriptCommandDef.ParamType.Int);
            command[COMMAND_KILLME] = new ScriptCommandDef("killme", ScriptCommandDef.ParamType.None);
            command[COMMAND_ETHEREAL] = new ScriptCommandDef("ethereal", ScriptCommandDef.ParamType.None);
            command[COMMAND_SOLID] = new ScriptCommandDef("solid", ScriptCommandDef.ParamType.None);
            // "keepstamgotoframe" starts with "keep", so it cannot be mistaken for "gotoframe" (1)
            // under prefix matching.
            command[COMMAND_KEEP_STAM_GOTOFRAME] = new ScriptCommandDef("keepstamgotoframe", ScriptCommandDef.ParamType.Int);
            command[COMMAND_IFUPGOTO] = new ScriptCommandDef("ifupgoto", ScriptCommandDef.ParamType.Int);
            command[COMMAND_IFDOWNGOTO] = new ScriptCommandDef("ifdowngoto", ScriptCommandDef.ParamType.Int);

            // Later commands can be registered anywhere in Init. They only need their own id
            // constant and a slot within TOTAL_COMMANDS.
            command[COMMAND_CAN_ROLL] = new ScriptCommandDef("canroll", ScriptCommandDef.ParamType.None);
            
            command[COMMAND_AIR_COMBO] = new ScriptCommandDef("aircombo", ScriptCommandDef.ParamType.None);


        }

        /// <summary>
        /// Parses one script line into a ScriptCommand, or returns null. It needs Init to have run,
        /// since command is read without a null check, and a null line throws at line.Length.
        /// Matching is an ordinal, case-sensitive prefix test against the very start of the line,
        /// so leading spaces or capital letters prevent a match. The name also does not have to be
        /// followed by a space: the first table name that begins the line wins.
        /// </summary>
        public static ScriptCommand ParseString(string line)
        {
            // Created lazily so that recording works without a separate setup call.
            if (debugUsedCommands == null)
            {
                debugUsedCommands = new List<int>();
            }

            // Scans ascending ids. For two names where one is a prefix of the other, the lower id
            // would always win, so a new name must not begin with an existing lower-id name.
            for (int i = 0; i < command.Length; i++)
            {
                // Unassigned slots are skipped rather than dereferenced.
                if (command[i] != null)
                {
                    // The length test comes first so that Substring never asks for more characters
                    // than the line has. For example, the line "play" against "playx" fails
                    // cleanly instead of throwing.
                    if (line.Length >= command[i].text.Length && line.Substring(0, command[i].text.Length) == command[i].text)
                    {
                        // Contains keeps each id in the list once, however many lines use it.
                        if (!debugUsedCommands.Contains(i))
                        {
                            debugUsedCommands.Add(i);
                        }


                        // The parameter always starts one character past the name: whatever that
                        // character is, it is dropped as a separator. A line that is exactly a
                        // String or Int name with nothing after it makes Substring throw
                        // ArgumentOutOfRangeException.
                        switch (command[i].paramType)
                        {
                            case ScriptCommandDef.ParamType.String:
                                // The int slot is -1 for string commands. Example: "setanim
                                // attack" has a name of length 7, Substring(8) gives "attack", and
                                // the result is ScriptCommand(0, -1, "attack").
                                return new ScriptCommand(i, -1, line.Substring(command[i].text.Length + 1));
                            case ScriptCommandDef.ParamType.Int:
                                // Example: "gotoframe 12" has a name of length 9, Substring(10)
                                // gives "12", so the result is ScriptCommand(1, 12, "").
                                // "setjump12" gives only "2", because one character is always
                                // skipped. Non-numeric text throws FormatException, and values
                                // outside the int range throw OverflowException.
                                return new ScriptCommand(i, Convert.ToInt32(line.Substring(command[i].text.Length + 1)), "");
                            default:
                                // No-parameter commands, and any other ParamType value, get -1 and
                                // "". For example, "killme now" still yields ScriptCommand(10, -1,
                                // "").
                                return new ScriptCommand(i, -1, "");
                        }
                    }
                }
            }
            // Empty lines fall through silently, so blank script lines produce null without a
            // console message.
            if (line.Length > 0)
            {
                // Reports the whole unmatched line. The second argument is passed as true.
                ProjectMage.hud.GameConsole.WriteLine("Unrecognized command: " + line, true);
            }
            // Null marks both blank and unrecognized lines, so callers must check for it before
            // using the result.
            return null;


        }
    }
}
