/*
 * Gives each named text entry a fixed integer and turns those integers into text through
 * DialogMgr. The STR_ constants run from 0 to 1150 with no gaps or repeats, and each is one more
 * than the one before it. The LOCSTR_ constants reuse either one of those numbers or a screen or
 * choice number taken from the ProjectMage menu classes. GetLocStr and GetLocString pass an
 * integer straight to DialogMgr and return its result unchanged. GetWords calls GetLocStr once for
 * each STR_0RUNE_ constant and gathers the results into a new dictionary keyed by those same
 * integers.
 */
using System.Collections.Generic;
using System.Text;

namespace Chronicler.dialog {
	/// <summary>
	/// Holds only constants and static methods, and no instance state. Every member here is a
	/// public const, so the C# compiler copies each number into any code that uses it. A changed
	/// value therefore reaches a caller only when that caller is recompiled, and that includes
	/// callers in other assemblies. Since the number, not the name, is what reaches DialogMgr, any
	/// edit to a value changes which integer every user of that name sends.
	/// </summary>
	public class LocStrings {

		/// <summary>
		/// The STR_0RUNE_ run has 329 constants, from 0 to 328, sorted by name, and these are the
		/// only keys GetWords returns. Each value is the name's rank in that sorted list and
		/// carries no meaning of its own. STR_0RUNE_ONE is 208, STR_0RUNE_TWO is 296 and
		/// STR_0RUNE_FIVE is 95, so code must not treat these values as counts or do arithmetic on
		/// them to step from one name to the next.
		/// </summary>
		public const int  STR_0RUNE_ABANDON	= 0;
		public const int  STR_0RUNE_ACROSS	= 1;
		public const int  STR_0RUNE_ADVANCE	= 2;
		public const int  STR_0RUNE_AFRAID	= 3;
		public const int  STR_0RUNE_AHEAD	= 4;
		public const int  STR_0RUNE_ALL	= 5;
		public const int  STR_0RUNE_ALLY	= 6;
		public const int  STR_0RUNE_ALONE	= 7;
		public const int  STR_0RUNE_ALSO	= 8;
		public const int  STR_0RUNE_AMAZING	= 9;
		public const int  STR_0RUNE_AMBUSH	= 10;
		public const int  STR_0RUNE_AMMUNITION	= 11;
		public const int  STR_0RUNE_AND	= 12;
		public const int  STR_0RUNE_APPROACH	= 13;
		public const int  STR_0RUNE_ARCANE	= 14;
		public const int  STR_0RUNE_ARCHER	= 15;
		public const int  STR_0RUNE_ARCHERY	= 16;
		public const int  STR_0RUNE_ARMOR	= 17;
		public const int  STR_0RUNE_ATONED	= 18;
		public const int  STR_0RUNE_ATTACK	= 19;
		public const int  STR_0RUNE_AWAIT	= 20;
		public const int  STR_0RUNE_AWAY	= 21;
		public const int  STR_0RUNE_BACK	= 22;
		public const int  STR_0RUNE_BAG	= 23;
		public const int  STR_0RUNE_BELOW	= 24;
		public const int  STR_0RUNE_BEWARE	= 25;
		public const int  STR_0RUNE_BLACKSMITH	= 26;
		public const int  STR_0RUNE_BLEED	= 27;
		public const int  STR_0RUNE_BLEEDING	= 28;
		public const int  STR_0RUNE_BLESSED	= 29;
		public const int  STR_0RUNE_BLOOD	= 30;
		public const int  STR_0RUNE_BODY	= 31;
		public const int  STR_0RUNE_BOOTS	= 32;
		public const int  STR_0RUNE_BOTHER	= 33;
		public const int  STR_0RUNE_BOUND	= 34;
		public const int  STR_0RUNE_BOW	= 35;
		public const int  STR_0RUNE_BRING	= 36;
		public const int  STR_0RUNE_BUNDLE	= 37;
		public const int  STR_0RUNE_CANDLE	= 38;
		/// <summary>
		/// STR_0RUNE_COLON (47) and STR_0RUNE_COMMA (48) are ordinary members of the sorted run.
		/// STR_0RUNE_EXCLAMATION (86), STR_0RUNE_PERIOD (216), STR_0RUNE_QUESTION (231) and
		/// STR_0RUNE_SLASH (264) are also placed purely by name. No contiguous sub-range holds just
		/// these six, so a range check cannot pick them out.
		/// </summary>
		public const int  STR_0RUNE_CARELESS	= 39;
		public const int  STR_0RUNE_CARELESSNESS	= 40;
		public const int  STR_0RUNE_CASTLE	= 41;
		public const int  STR_0RUNE_CAUTION	= 42;
		public const int  STR_0RUNE_CELESTIAL	= 43;
		public const int  STR_0RUNE_CHEST	= 44;
		public const int  STR_0RUNE_CLERIC	= 45;
		public const int  STR_0RUNE_CODEX	= 46;
		public const int  STR_0RUNE_COLON	= 47;
		public const int  STR_0RUNE_COMMA	= 48;
		public const int  STR_0RUNE_CRAZY	= 49;
		public const int  STR_0RUNE_CREATURE	= 50;
		public const int  STR_0RUNE_CRUSHING	= 51;
		/// <summary>
		/// STR_0RUNE_DEVOUR (60) and STR_DEVOUR (607) are separate constants with separate numbers.
		/// The same holds for STR_0RUNE_HORDE (142) and STR_HORDE (741), STR_0RUNE_NO (201) and
		/// STR_NO (834), and STR_0RUNE_YES (326) and STR_YES (1121). Only the STR_0RUNE_ member of
		/// each pair is a key in GetWords, so swapping one for the other decides whether the number
		/// shows up in that dictionary.
		/// </summary>
		public const int  STR_0RUNE_DAMAGE	= 52;
		public const int  STR_0RUNE_DARK	= 53;
		public const int  STR_0RUNE_DARKNESS	= 54;
		public const int  STR_0RUNE_DEAD	= 55;
		public const int  STR_0RUNE_DEADLY	= 56;
		public const int  STR_0RUNE_DEATH	= 57;
		public const int  STR_0RUNE_DESIRE	= 58;
		public const int  STR_0RUNE_DESPAIR	= 59;
		public const int  STR_0RUNE_DEVOUR	= 60;
		public const int  STR_0RUNE_DEVOURED	= 61;
		public const int  STR_0RUNE_DODGE	= 62;
		public const int  STR_0RUNE_DODGING	= 63;
		public const int  STR_0RUNE_DOOM	= 64;
		public const int  STR_0RUNE_DOOR	= 65;
		public const int  STR_0RUNE_DOUBT	= 66;
		public const int  STR_0RUNE_DOWN	= 67;
		public const int  STR_0RUNE_DRAGON	= 68;
		public const int  STR_0RUNE_DREAD	= 69;
		public const int  STR_0RUNE_DROP	= 70;
		public const int  STR_0RUNE_EARTH	= 71;
		public const int  STR_0RUNE_EAST	= 72;
		public const int  STR_0RUNE_ELEMENT	= 73;
		public const int  STR_0RUNE_ELEMENTAL	= 74;
		public const int  STR_0RUNE_ELIXIR	= 75;
		public const int  STR_0RUNE_END	= 76;
		public const int  STR_0RUNE_ENTER	= 77;
		public const int  STR_0RUNE_EPIC	= 78;
		public const int  STR_0RUNE_EQUIP	= 79;
		public const int  STR_0RUNE_EQUIPMENT	= 80;
		public const int  STR_0RUNE_EVADE	= 81;
		public const int  STR_0RUNE_EVADING	= 82;
		public const int  STR_0RUNE_EVERYBODY	= 83;
		public const int  STR_0RUNE_EVERYTHING	= 84;
		public const int  STR_0RUNE_EXAMINE	= 85;
		public const int  STR_0RUNE_EXCLAMATION	= 86;
		public const int  STR_0RUNE_EXIT	= 87;
		public const int  STR_0RUNE_EXPECT	= 88;
		public const int  STR_0RUNE_FALL	= 89;
		public const int  STR_0RUNE_FAMILY	= 90;
		public const int  STR_0RUNE_FAR	= 91;
		public const int  STR_0RUNE_FEAR	= 92;
		public const int  STR_0RUNE_FIND	= 93;
		public const int  STR_0RUNE_FIRE	= 94;
		public const int  STR_0RUNE_FIVE	= 95;
		public const int  STR_0RUNE_FLAME	= 96;
		public const int  STR_0RUNE_FLESH	= 97;
		public const int  STR_0RUNE_FLYING	= 98;
		public const int  STR_0RUNE_FOOL	= 99;
		public const int  STR_0RUNE_FORCE	= 100;
		public const int  STR_0RUNE_FOREST	= 101;
		public const int  STR_0RUNE_FOUR	= 102;
		/// <summary>
		/// When one name is a prefix of another, the shorter name sorts first. GOD (111) comes
		/// before GODDESS (112), GODDESSES (113) and GODS (114), because the comparison goes letter
		/// by letter and D ranks before S.
		/// </summary>
		public const int  STR_0RUNE_FRIEND	= 103;
		public const int  STR_0RUNE_FRIENDLY	= 104;
		public const int  STR_0RUNE_FROZEN	= 105;
		public const int  STR_0RUNE_FUN	= 106;
		public const int  STR_0RUNE_FUNGAL	= 107;
		public const int  STR_0RUNE_GAUNTLETS	= 108;
		public const int  STR_0RUNE_GIANT	= 109;
		public const int  STR_0RUNE_GLOVES	= 110;
		public const int  STR_0RUNE_GOD	= 111;
		public const int  STR_0RUNE_GODDESS	= 112;
		public const int  STR_0RUNE_GODDESSES	= 113;
		public const int  STR_0RUNE_GODS	= 114;
		public const int  STR_0RUNE_GOOD	= 115;
		public const int  STR_0RUNE_GREAT	= 116;
		public const int  STR_0RUNE_GREATAXE	= 117;
		public const int  STR_0RUNE_GREATHAMMER	= 118;
		public const int  STR_0RUNE_GREATSWORD	= 119;
		/// <summary>
		/// STR_0RUNE_HAZEBURNT (128) and STR_ARTIFACT_DAMAGE_VS_HAZEBURNT (415) share a word but
		/// nothing else. Each has its own number and its own place in the order.
		/// </summary>
		public const int  STR_0RUNE_GREAVES	= 120;
		public const int  STR_0RUNE_GUARDIAN	= 121;
		public const int  STR_0RUNE_GUILTLESS	= 122;
		public const int  STR_0RUNE_HALBERD	= 123;
		public const int  STR_0RUNE_HAMMER	= 124;
		public const int  STR_0RUNE_HAUNT	= 125;
		public const int  STR_0RUNE_HAUNTED	= 126;
		public const int  STR_0RUNE_HAUNTING	= 127;
		public const int  STR_0RUNE_HAZEBURNT	= 128;
		public const int  STR_0RUNE_HEAD	= 129;
		public const int  STR_0RUNE_HEART	= 130;
		public const int  STR_0RUNE_HELM	= 131;
		/// <summary>
		/// HOPE (139), HOPEFUL (140) and HOPING (141) show the same prefix rule. HOPE is a prefix
		/// of HOPEFUL and so comes first. HOPEF then ranks before HOPI because F ranks before I.
		/// </summary>
		public const int  STR_0RUNE_HELP	= 132;
		public const int  STR_0RUNE_HERE	= 133;
		public const int  STR_0RUNE_HOARD	= 134;
		public const int  STR_0RUNE_HOLE	= 135;
		public const int  STR_0RUNE_HOLY	= 136;
		public const int  STR_0RUNE_HONOR	= 137;
		public const int  STR_0RUNE_HOOK	= 138;
		public const int  STR_0RUNE_HOPE	= 139;
		public const int  STR_0RUNE_HOPEFUL	= 140;
		public const int  STR_0RUNE_HOPING	= 141;
		public const int  STR_0RUNE_HORDE	= 142;
		public const int  STR_0RUNE_HOW	= 143;
		public const int  STR_0RUNE_HUGE	= 144;
		public const int  STR_0RUNE_HUMBLE	= 145;
		public const int  STR_0RUNE_HUNT	= 146;
		public const int  STR_0RUNE_HUNTED	= 147;
		public const int  STR_0RUNE_HUNTER	= 148;
		public const int  STR_0RUNE_HURT	= 149;
		public const int  STR_0RUNE_HURTING	= 150;
		public const int  STR_0RUNE_ICE	= 151;
		public const int  STR_0RUNE_IGNORE	= 152;
		public const int  STR_0RUNE_IMPOSSIBLE	= 153;
		public const int  STR_0RUNE_INQUISITOR	= 154;
		public const int  STR_0RUNE_INSANE	= 155;
		public const int  STR_0RUNE_INSANITY	= 156;
		public const int  STR_0RUNE_INSIDE	= 157;
		public const int  STR_0RUNE_ITEM	= 158;
		public const int  STR_0RUNE_JEST	= 159;
		public const int  STR_0RUNE_JUMP	= 160;
		public const int  STR_0RUNE_KEEP	= 161;
		public const int  STR_0RUNE_KEY	= 162;
		public const int  STR_0RUNE_KILL	= 163;
		public const int  STR_0RUNE_KILLING	= 164;
		public const int  STR_0RUNE_KNIGHT	= 165;
		public const int  STR_0RUNE_KNOW	= 166;
		public const int  STR_0RUNE_LADDER	= 167;
		public const int  STR_0RUNE_LIGHT	= 168;
		public const int  STR_0RUNE_LIGHTNING	= 169;
		public const int  STR_0RUNE_LISTEN	= 170;
		public const int  STR_0RUNE_LOOK	= 171;
		public const int  STR_0RUNE_LOOT	= 172;
		public const int  STR_0RUNE_LOST	= 173;
		public const int  STR_0RUNE_LOVE	= 174;
		public const int  STR_0RUNE_LUCK	= 175;
		public const int  STR_0RUNE_MACE	= 176;
		public const int  STR_0RUNE_MAGE	= 177;
		public const int  STR_0RUNE_MAGEBANE	= 178;
		public const int  STR_0RUNE_MAGESALT	= 179;
		public const int  STR_0RUNE_MAGIC	= 180;
		public const int  STR_0RUNE_MAGICAL	= 181;
		public const int  STR_0RUNE_MAIM	= 182;
		public const int  STR_0RUNE_MAIN	= 183;
		public const int  STR_0RUNE_MANY	= 184;
		public const int  STR_0RUNE_MATERIALS	= 185;
		public const int  STR_0RUNE_MECHANICAL	= 186;
		public const int  STR_0RUNE_MEET	= 187;
		public const int  STR_0RUNE_MELEE	= 188;
		public const int  STR_0RUNE_MERCHANT	= 189;
		public const int  STR_0RUNE_MESSAGE	= 190;
		public const int  STR_0RUNE_MIRE	= 191;
		public const int  STR_0RUNE_MONSTER	= 192;
		public const int  STR_0RUNE_MOON	= 193;
		public const int  STR_0RUNE_MUST	= 194;
		public const int  STR_0RUNE_MUSTER	= 195;
		public const int  STR_0RUNE_NEAR	= 196;
		public const int  STR_0RUNE_NEED	= 197;
		public const int  STR_0RUNE_NEVER	= 198;
		public const int  STR_0RUNE_NIGH	= 199;
		public const int  STR_0RUNE_NIGHT	= 200;
		public const int  STR_0RUNE_NO	= 201;
		public const int  STR_0RUNE_NOT	= 202;
		public const int  STR_0RUNE_NOW	= 203;
		public const int  STR_0RUNE_OF	= 204;
		public const int  STR_0RUNE_OFF	= 205;
		public const int  STR_0RUNE_OLD	= 206;
		public const int  STR_0RUNE_ON	= 207;
		public const int  STR_0RUNE_ONE	= 208;
		public const int  STR_0RUNE_OR	= 209;
		public const int  STR_0RUNE_ORDER	= 210;
		public const int  STR_0RUNE_OUT	= 211;
		public const int  STR_0RUNE_OUTSIDE	= 212;
		public const int  STR_0RUNE_OVER	= 213;
		public const int  STR_0RUNE_PAIN	= 214;
		public const int  STR_0RUNE_PALADIN	= 215;
		public const int  STR_0RUNE_PERIOD	= 216;
		public const int  STR_0RUNE_PHYSICAL	= 217;
		public const int  STR_0RUNE_PIT	= 218;
		public const int  STR_0RUNE_PLACE	= 219;
		public const int  STR_0RUNE_POISON	= 220;
		public const int  STR_0RUNE_POTION	= 221;
		public const int  STR_0RUNE_PRAISE	= 222;
		public const int  STR_0RUNE_PRAISED	= 223;
		public const int  STR_0RUNE_PRAY	= 224;
		public const int  STR_0RUNE_PRAYER	= 225;
		public const int  STR_0RUNE_PRIDE	= 226;
		public const int  STR_0RUNE_PRIEST	= 227;
		public const int  STR_0RUNE_PROCEED	= 228;
		public const int  STR_0RUNE_PROTECT	= 229;
		public const int  STR_0RUNE_QUEST	= 230;
		public const int  STR_0RUNE_QUESTION	= 231;
		public const int  STR_0RUNE_QUIT	= 232;
		public const int  STR_0RUNE_QUITTING	= 233;
		public const int  STR_0RUNE_RANGED	= 234;
		public const int  STR_0RUNE_RARE	= 235;
		public const int  STR_0RUNE_REMEMBER	= 236;
		public const int  STR_0RUNE_REQUIRED	= 237;
		public const int  STR_0RUNE_RETREAT	= 238;
		public const int  STR_0RUNE_RIGHT	= 239;
		public const int  STR_0RUNE_RING	= 240;
		public const int  STR_0RUNE_ROLLING	= 241;
		public const int  STR_0RUNE_RUN	= 242;
		public const int  STR_0RUNE_RUNIC	= 243;
		public const int  STR_0RUNE_RUNNING	= 244;
		public const int  STR_0RUNE_SACRIFICE	= 245;
		public const int  STR_0RUNE_SACRILEGE	= 246;
		public const int  STR_0RUNE_SAD	= 247;
		public const int  STR_0RUNE_SADNESS	= 248;
		public const int  STR_0RUNE_SAFE	= 249;
		public const int  STR_0RUNE_SALT	= 250;
		public const int  STR_0RUNE_SANCTUARY	= 251;
		public const int  STR_0RUNE_SCARED	= 252;
		public const int  STR_0RUNE_SCARS	= 253;
		public const int  STR_0RUNE_SCARY	= 254;
		public const int  STR_0RUNE_SEARCH	= 255;
		public const int  STR_0RUNE_SECRET	= 256;
		public const int  STR_0RUNE_SERIOUS	= 257;
		public const int  STR_0RUNE_SHIELD	= 258;
		public const int  STR_0RUNE_SHIP	= 259;
		public const int  STR_0RUNE_SHORTCUT	= 260;
		public const int  STR_0RUNE_SHRINE	= 261;
		public const int  STR_0RUNE_SIN	= 262;
		public const int  STR_0RUNE_SKY	= 263;
		public const int  STR_0RUNE_SLASH	= 264;
		public const int  STR_0RUNE_SNEAK	= 265;
		public const int  STR_0RUNE_SOLDIER	= 266;
		public const int  STR_0RUNE_SOUL	= 267;
		public const int  STR_0RUNE_SPARK	= 268;
		public const int  STR_0RUNE_SPEAK	= 269;
		public const int  STR_0RUNE_SPELL	= 270;
		public const int  STR_0RUNE_SPELLMARKED	= 271;
		public const int  STR_0RUNE_SPIRIT	= 272;
		public const int  STR_0RUNE_STAFF	= 273;
		public const int  STR_0RUNE_STAIRS	= 274;
		public const int  STR_0RUNE_STAR	= 275;
		public const int  STR_0RUNE_STONE	= 276;
		public const int  STR_0RUNE_SURPRISE	= 277;
		public const int  STR_0RUNE_SURROUNDINGS	= 278;
		public const int  STR_0RUNE_SWORD	= 279;
		public const int  STR_0RUNE_TERRAIN	= 280;
		public const int  STR_0RUNE_TERRIFYING	= 281;
		public const int  STR_0RUNE_THERE	= 282;
		public const int  STR_0RUNE_THIEF	= 283;
		public const int  STR_0RUNE_THIS	= 284;
		public const int  STR_0RUNE_THREE	= 285;
		public const int  STR_0RUNE_TIME	= 286;
		public const int  STR_0RUNE_TORTURE	= 287;
		public const int  STR_0RUNE_TOWER	= 288;
		public const int  STR_0RUNE_TOXIC	= 289;
		public const int  STR_0RUNE_TRAP	= 290;
		public const int  STR_0RUNE_TRAPPED	= 291;
		public const int  STR_0RUNE_TRUST	= 292;
		public const int  STR_0RUNE_TRY	= 293;
		public const int  STR_0RUNE_TRYING	= 294;
		public const int  STR_0RUNE_TUNNEL	= 295;
		public const int  STR_0RUNE_TWO	= 296;
		public const int  STR_0RUNE_UNDEAD	= 297;
		public const int  STR_0RUNE_UNDER	= 298;
		public const int  STR_0RUNE_UNITY	= 299;
		public const int  STR_0RUNE_UP	= 300;
		public const int  STR_0RUNE_USE	= 301;
		public const int  STR_0RUNE_USING	= 302;
		public const int  STR_0RUNE_VENOM	= 303;
		public const int  STR_0RUNE_VERY	= 304;
		public const int  STR_0RUNE_VILLAGE	= 305;
		public const int  STR_0RUNE_VILLAIN	= 306;
		public const int  STR_0RUNE_VOID	= 307;
		public const int  STR_0RUNE_WARNING	= 308;
		public const int  STR_0RUNE_WATER	= 309;
		public const int  STR_0RUNE_WAY	= 310;
		public const int  STR_0RUNE_WEAK	= 311;
		public const int  STR_0RUNE_WEAKNESS	= 312;
		public const int  STR_0RUNE_WELCOME	= 313;
		public const int  STR_0RUNE_WEST	= 314;
		public const int  STR_0RUNE_WHAT	= 315;
		public const int  STR_0RUNE_WHEN	= 316;
		public const int  STR_0RUNE_WHERE	= 317;
		public const int  STR_0RUNE_WHO	= 318;
		public const int  STR_0RUNE_WHY	= 319;
		/// <summary>
		/// STR_0RUNE_ZOO is the last STR_0RUNE_ value and the last key GetWords adds. The next
		/// number, 329, belongs to STR_ABANDON. A check such as i &lt;= STR_0RUNE_ZOO therefore
		/// splits the two groups only while no other constant sits between them.
		/// </summary>
		public const int  STR_0RUNE_WIND	= 320;
		public const int  STR_0RUNE_WISH	= 321;
		public const int  STR_0RUNE_WONDERFUL	= 322;
		public const int  STR_0RUNE_WORTHLESS	= 323;
		public const int  STR_0RUNE_WRECKED	= 324;
		public const int  STR_0RUNE_YEARN	= 325;
		public const int  STR_0RUNE_YES	= 326;
		public const int  STR_0RUNE_YIELD	= 327;
		public const int  STR_0RUNE_ZOO	= 328;
		/// <summary>
		/// From 329 to 1124 the STR_ names keep the same sorted order, and an underscore ranks
		/// ahead of any letter. STR_AREA_VIL_VILLAGE (399) comes before STR_AREA_VILLAGE (400), and
		/// STR_NO_SPLIT_AVAILABLE (848) comes before STR_NOTES (849). Putting a new name in sorted
		/// place would move every later number up by one, so each of those names would then send
		/// DialogMgr a different integer. STR_ABANDON and its four longer forms fill 329 to 333.
		/// </summary>
		public const int  STR_ABANDON	= 329;
		public const int  STR_ABANDON_HUNT	= 330;
		public const int  STR_ABANDON_MESSAGE	= 331;
		public const int  STR_ABANDON_MISSION_RETURN	= 332;
		public const int  STR_ABANDON_MSG	= 333;
		/// <summary>
		/// STR_ABILITIES (334) through STR_AMMUNITION_USE (339) are single entries that share no
		/// prefix with each other. STR_ACCEPT (335) and STR_ACCESSIBLE_FONT (336) are adjacent
		/// because ACCE is common to both, and at the next letter P ranks before S.
		/// </summary>
		public const int  STR_ABILITIES	= 334;
		public const int  STR_ACCEPT	= 335;
		public const int  STR_ACCESSIBLE_FONT	= 336;
		public const int  STR_ALLOCATE	= 337;
		public const int  STR_ALWAYS_ON	= 338;
		public const int  STR_AMMUNITION_USE	= 339;
		/// <summary>
		/// The bare STR_ANCESTRY (340) comes first, followed by nine STR_ANCESTRY_ entries from 341
		/// to 349. The first of the nine is STR_ANCESTRY + 1, and the count is 349 - 341 + 1 = 9.
		/// </summary>
		public const int  STR_ANCESTRY	= 340;
		public const int  STR_ANCESTRY_DUSK	= 341;
		public const int  STR_ANCESTRY_GULCHMIRE	= 342;
		public const int  STR_ANCESTRY_HIGHLANDER	= 343;
		public const int  STR_ANCESTRY_JINDEREN	= 344;
		public const int  STR_ANCESTRY_MOUNTAIN	= 345;
		public const int  STR_ANCESTRY_OASIS	= 346;
		public const int  STR_ANCESTRY_SUN	= 347;
		public const int  STR_ANCESTRY_VALLEY	= 348;
		public const int  STR_ANCESTRY_WOOD	= 349;
		public const int  STR_ARCANA	= 350;
		/// <summary>
		/// The STR_AREA_ names fill 351 to 407. A bare name and the prefixed names next to it are
		/// neighbours only through sort order. STR_AREA_SWAMP (381) comes before its eight
		/// STR_AREA_SWAMP_ entries (382–389), but STR_AREA_VILLAGE (400) comes after its eight
		/// STR_AREA_VIL_ entries (392–399). STR_AREA_ELDER_ (365–369) has no bare form. Code that
		/// walks one of these groups needs that group's own bounds.
		/// </summary>
		public const int  STR_AREA	= 351;
		public const int  STR_AREA_ARENA	= 352;
		public const int  STR_AREA_ARENA_ARENA	= 353;
		public const int  STR_AREA_ARENA_CELLS	= 354;
		public const int  STR_AREA_ARENA_COURTYARD	= 355;
		public const int  STR_AREA_ARENA_CULT	= 356;
		public const int  STR_AREA_ARENA_HUB	= 357;
		public const int  STR_AREA_ARENA_LAB	= 358;
		public const int  STR_AREA_ARENA_RATS	= 359;
		public const int  STR_AREA_ARENA_VILLAGE	= 360;
		public const int  STR_AREA_CAMP	= 361;
		public const int  STR_AREA_CMP_CAVES	= 362;
		public const int  STR_AREA_CMP_TOP	= 363;
		public const int  STR_AREA_COPSE	= 364;
		public const int  STR_AREA_ELDER_BLUETOWER	= 365;
		public const int  STR_AREA_ELDER_DIVINETOWER	= 366;
		public const int  STR_AREA_ELDER_PLAIN	= 367;
		public const int  STR_AREA_ELDER_POOL	= 368;
		public const int  STR_AREA_ELDER_REDTOWER	= 369;
		/// <summary>
		/// STR_AREA_NOWHERE (378) is followed by only two STR_AREA_NWHR_ entries (379–380). Those
		/// two sort after it because NO ranks before NW.
		/// </summary>
		public const int  STR_AREA_MOUNTAIN	= 370;
		public const int  STR_AREA_MTN_CAVE	= 371;
		public const int  STR_AREA_MTN_CELLAR	= 372;
		public const int  STR_AREA_MTN_PATH	= 373;
		public const int  STR_AREA_MTN_RISE	= 374;
		public const int  STR_AREA_MTN_SHIP	= 375;
		public const int  STR_AREA_MTN_TEMPLE	= 376;
		public const int  STR_AREA_MTN_VAULT	= 377;
		public const int  STR_AREA_NOWHERE	= 378;
		public const int  STR_AREA_NWHR_DNGN	= 379;
		public const int  STR_AREA_NWHR_TOWER	= 380;
		public const int  STR_AREA_SWAMP	= 381;
		public const int  STR_AREA_SWAMP_BELOW	= 382;
		public const int  STR_AREA_SWAMP_BENEATH	= 383;
		public const int  STR_AREA_SWAMP_CAVES	= 384;
		public const int  STR_AREA_SWAMP_CENTRAL	= 385;
		public const int  STR_AREA_SWAMP_CLIFFS	= 386;
		public const int  STR_AREA_SWAMP_RUINS	= 387;
		public const int  STR_AREA_SWAMP_TEMPLE	= 388;
		public const int  STR_AREA_SWAMP_TREE	= 389;
		/// <summary>
		/// STR_AREA_UNKNOWN (390) and STR_AREA_UNLOCKED (391) fall between the SWAMP_ and VIL_
		/// groups. The span 351–407 therefore mixes them in with the other STR_AREA_ names and is
		/// not a set of one kind.
		/// </summary>
		public const int  STR_AREA_UNKNOWN	= 390;
		public const int  STR_AREA_UNLOCKED	= 391;
		public const int  STR_AREA_VIL_CASTLE	= 392;
		public const int  STR_AREA_VIL_CAVE	= 393;
		public const int  STR_AREA_VIL_DNGN	= 394;
		public const int  STR_AREA_VIL_HOMES	= 395;
		public const int  STR_AREA_VIL_MINES	= 396;
		public const int  STR_AREA_VIL_SQUARE	= 397;
		public const int  STR_AREA_VIL_SWAMP	= 398;
		public const int  STR_AREA_VIL_VILLAGE	= 399;
		public const int  STR_AREA_VILLAGE	= 400;
		/// <summary>
		/// STR_AREA_WASTES (401) is followed by six STR_AREA_WST_ entries (402–407). This closes
		/// the STR_AREA_ span, and STR_ARENA_OBELISK (408) comes next.
		/// </summary>
		public const int  STR_AREA_WASTES	= 401;
		public const int  STR_AREA_WST_CAVES	= 402;
		public const int  STR_AREA_WST_OASIS	= 403;
		public const int  STR_AREA_WST_PLAIN	= 404;
		public const int  STR_AREA_WST_TEMPLE	= 405;
		public const int  STR_AREA_WST_TREES	= 406;
		public const int  STR_AREA_WST_UNDER	= 407;
		/// <summary>
		/// STR_ARENA_OBELISK (408) sits here by name. The STR_ARENA_STARTING through
		/// STR_ARENA_STARTED names (1125–1141) come after the sorted run, so the STR_ARENA_ names
		/// do not share one range. STR_OBELISK (850) is a separate number again.
		/// </summary>
		public const int  STR_ARENA_OBELISK	= 408;
		/// <summary>
		/// The STR_ARTIFACT_ entries fill 409 to 447, which is 39 constants. The seven DAMAGE_VS_
		/// names make a contiguous block from 414 to 420. The three SUB_ names (444–446) and
		/// UNKNOWN (447) close the group.
		/// </summary>
		public const int  STR_ARTIFACT_ALCHEMY_DAMAGE	= 409;
		public const int  STR_ARTIFACT_ATTACK_SPEED	= 410;
		public const int  STR_ARTIFACT_CHANCE_OF_FREE_AMMO	= 411;
		public const int  STR_ARTIFACT_COLD_DEFENSE	= 412;
		public const int  STR_ARTIFACT_DAMAGE_RECEIVED	= 413;
		public const int  STR_ARTIFACT_DAMAGE_VS_GUARDIANS	= 414;
		public const int  STR_ARTIFACT_DAMAGE_VS_HAZEBURNT	= 415;
		public const int  STR_ARTIFACT_DAMAGE_VS_INQUISITORS	= 416;
		public const int  STR_ARTIFACT_DAMAGE_VS_MAGES	= 417;
		public const int  STR_ARTIFACT_DAMAGE_VS_MINIONS	= 418;
		public const int  STR_ARTIFACT_DAMAGE_VS_SCAVENGERS	= 419;
		public const int  STR_ARTIFACT_DAMAGE_VS_UNDEAD	= 420;
		/// <summary>
		/// The DEFENSE-ending artifact names are spread out by their first word: COLD 412, DARK
		/// 421, FIRE 422, LIGHT 424, PHYSICAL 431 and POISON 434. A fixed offset from one to the
		/// next does not exist.
		/// </summary>
		public const int  STR_ARTIFACT_DARK_DEFENSE	= 421;
		public const int  STR_ARTIFACT_FIRE_DEFENSE	= 422;
		public const int  STR_ARTIFACT_ITEM_FIND	= 423;
		public const int  STR_ARTIFACT_LIGHT_DEFENSE	= 424;
		public const int  STR_ARTIFACT_MAX_FOCUS	= 425;
		public const int  STR_ARTIFACT_MAX_HP	= 426;
		public const int  STR_ARTIFACT_MAX_POISE	= 427;
		public const int  STR_ARTIFACT_MAX_STAMINA	= 428;
		public const int  STR_ARTIFACT_MELEE_DAMAGE	= 429;
		public const int  STR_ARTIFACT_MELEE_REACH	= 430;
		public const int  STR_ARTIFACT_PHYSICAL_DEFENSE	= 431;
		public const int  STR_ARTIFACT_POISE_DAMAGE	= 432;
		public const int  STR_ARTIFACT_POISE_RECOVERY	= 433;
		public const int  STR_ARTIFACT_POISON_DEFENSE	= 434;
		public const int  STR_ARTIFACT_RAGE_BUILDUP	= 435;
		public const int  STR_ARTIFACT_RANGED_DAMAGE	= 436;
		public const int  STR_ARTIFACT_RUNIC_ARTS	= 437;
		public const int  STR_ARTIFACT_SALT_FIND	= 438;
		public const int  STR_ARTIFACT_SALT_RETAINED_ON_DEATH	= 439;
		public const int  STR_ARTIFACT_SILVER_FIND	= 440;
		public const int  STR_ARTIFACT_SILVER_RETAINED_ON_DEATH	= 441;
		public const int  STR_ARTIFACT_STAMINA_RECOVERY	= 442;
		public const int  STR_ARTIFACT_STAMINA_REDUCTION	= 443;
		public const int  STR_ARTIFACT_SUB_ATTACK	= 444;
		public const int  STR_ARTIFACT_SUB_DEFENSE	= 445;
		public const int  STR_ARTIFACT_SUB_UTILITY	= 446;
		public const int  STR_ARTIFACT_UNKNOWN	= 447;
		/// <summary>
		/// STR_ATTACK (448) and STR_ATTACK_POWER (449) have no link to STR_0RUNE_ATTACK (19) or
		/// STR_KEY_ATTACK (771). Each of these is its own number.
		/// </summary>
		public const int  STR_ATTACK	= 448;
		public const int  STR_ATTACK_POWER	= 449;
		public const int  STR_AVAILABLE	= 450;
		/// <summary>
		/// STR_AWAITING_A_COOPERATOR_DESC (451) comes before STR_AWAITING_COOPERATOR (452) because
		/// A ranks before C at the first letter where the names differ.
		/// </summary>
		public const int  STR_AWAITING_A_COOPERATOR_DESC	= 451;
		public const int  STR_AWAITING_COOPERATOR	= 452;
		public const int  STR_BEACON	= 453;
		public const int  STR_BEACON_CANCEL	= 454;
		/// <summary>
		/// The fourteen STR_BEARD_ entries fill 455 to 468. STR_BEARD_BEARD (456) is an ordinary
		/// member that sorts between ANTHEMIC and BRIGAND, and no bare STR_BEARD exists.
		/// </summary>
		public const int  STR_BEARD_ANTHEMIC	= 455;
		public const int  STR_BEARD_BEARD	= 456;
		public const int  STR_BEARD_BRIGAND	= 457;
		public const int  STR_BEARD_BUSHY	= 458;
		public const int  STR_BEARD_CHOPS	= 459;
		public const int  STR_BEARD_GOATEE	= 460;
		public const int  STR_BEARD_MARTYR	= 461;
		public const int  STR_BEARD_MOUSTACHE	= 462;
		public const int  STR_BEARD_NOMAD	= 463;
		public const int  STR_BEARD_ONLYGOAT	= 464;
		public const int  STR_BEARD_ORATOR	= 465;
		public const int  STR_BEARD_SMOOTH	= 466;
		public const int  STR_BEARD_THESPIAN	= 467;
		public const int  STR_BEARD_TRIMMED	= 468;
		/// <summary>
		/// STR_BEGIN (469) comes before STR_BEGIN_NAMED_HUNT (470) and STR_BEGIN_NAMELESS_HUNT
		/// (471). NAMED sorts ahead of NAMELESS because D ranks before L.
		/// </summary>
		public const int  STR_BEGIN	= 469;
		public const int  STR_BEGIN_NAMED_HUNT	= 470;
		public const int  STR_BEGIN_NAMELESS_HUNT	= 471;
		public const int  STR_BESTIARY	= 472;
		public const int  STR_BGM	= 473;
		public const int  STR_BLOCK_STAMINA_COST	= 474;
		public const int  STR_BLOOD	= 475;
		public const int  STR_BORDERLESS	= 476;
		public const int  STR_BOUNTY_UNLOCKED	= 477;
		public const int  STR_BUY	= 478;
		/// <summary>
		/// STR_CANCEL and its nine longer forms fill 479 to 488. The four STR_CANT_ entries follow
		/// at 489–492, because CANC ranks before CANT.
		/// </summary>
		public const int  STR_CANCEL	= 479;
		public const int  STR_CANCEL_ARENA	= 480;
		public const int  STR_CANCEL_ARENA_C	= 481;
		public const int  STR_CANCEL_ARENA_DESC	= 482;
		public const int  STR_CANCEL_CREATION	= 483;
		public const int  STR_CANCEL_CREATION_Q	= 484;
		public const int  STR_CANCEL_KEY_ASSIGNMENT	= 485;
		public const int  STR_CANCEL_SEARCH	= 486;
		public const int  STR_CANCEL_SETTINGS	= 487;
		public const int  STR_CANCEL_THE_SEARCH	= 488;
		public const int  STR_CANT_CREATE_NO_SLOTS	= 489;
		public const int  STR_CANT_DELETE_WHILE_COOP	= 490;
		public const int  STR_CANT_JOIN_WHILE_DELETING	= 491;
		public const int  STR_CANT_SELECT_SAME_CHAR	= 492;
		public const int  STR_CARRY	= 493;
		public const int  STR_CATEGORY	= 494;
		public const int  STR_CHALLENGE_TIER	= 495;
		public const int  STR_CHANGE_EQUIPMENT	= 496;
		/// <summary>
		/// STR_CHANGE_EQUIPMENT (496) comes before STR_CHANGES_TAKE (497) because the underscore
		/// ranks ahead of S.
		/// </summary>
		public const int  STR_CHANGES_TAKE	= 497;
		/// <summary>
		/// The fifty-one STR_CHARM_ entries fill 498 to 548. Where an _ATK form exists it comes
		/// right after its base: COLD 502/503, DARK 506/507, FIRE 511/512, LIGHT 522/523 and POISON
		/// 533/534. Each of these is base + 1, but only for these five pairs.
		/// </summary>
		public const int  STR_CHARM_AMULET	= 498;
		public const int  STR_CHARM_BLOCK_STAMINA_CHEAP	= 499;
		public const int  STR_CHARM_CARRY	= 500;
		public const int  STR_CHARM_CHARM	= 501;
		public const int  STR_CHARM_COLD	= 502;
		public const int  STR_CHARM_COLD_ATK	= 503;
		public const int  STR_CHARM_DAGGER	= 504;
		public const int  STR_CHARM_DAMAGE	= 505;
		public const int  STR_CHARM_DARK	= 506;
		public const int  STR_CHARM_DARK_ATK	= 507;
		public const int  STR_CHARM_DEF	= 508;
		public const int  STR_CHARM_DYING_BOOST	= 509;
		public const int  STR_CHARM_FASTER_DRINKING	= 510;
		public const int  STR_CHARM_FIRE	= 511;
		public const int  STR_CHARM_FIRE_ATK	= 512;
		public const int  STR_CHARM_FOCUS_GAIN	= 513;
		public const int  STR_CHARM_FOCUS_WINDOW	= 514;
		public const int  STR_CHARM_GOLD	= 515;
		public const int  STR_CHARM_HAZE_HP	= 516;
		public const int  STR_CHARM_HAZE_MP	= 517;
		public const int  STR_CHARM_HAZE_RAGE	= 518;
		public const int  STR_CHARM_HP_BOOST	= 519;
		public const int  STR_CHARM_HP_KILL	= 520;
		public const int  STR_CHARM_ITEM	= 521;
		public const int  STR_CHARM_LIGHT	= 522;
		public const int  STR_CHARM_LIGHT_ATK	= 523;
		public const int  STR_CHARM_MP_BOOST	= 524;
		public const int  STR_CHARM_MP_KILL	= 525;
		public const int  STR_CHARM_MP_REGAIN	= 526;
		public const int  STR_CHARM_OVERALL_DEF	= 527;
		public const int  STR_CHARM_PARRY	= 528;
		public const int  STR_CHARM_PARRY_HP	= 529;
		public const int  STR_CHARM_PARRY_MP	= 530;
		public const int  STR_CHARM_PARRY_RAGE	= 531;
		public const int  STR_CHARM_POISE	= 532;
		public const int  STR_CHARM_POISON	= 533;
		public const int  STR_CHARM_POISON_ATK	= 534;
		public const int  STR_CHARM_RAGE_BOOST	= 535;
		/// <summary>
		/// STR_CHARM_SP_BOOST (544) comes before STR_CHARM_SPIDER (545), again because the
		/// underscore ranks ahead of the letter I.
		/// </summary>
		public const int  STR_CHARM_RESTOCK_SPEED	= 536;
		public const int  STR_CHARM_RING	= 537;
		public const int  STR_CHARM_RIPOSTE	= 538;
		public const int  STR_CHARM_RIPOSTE_HP	= 539;
		public const int  STR_CHARM_RIPOSTE_MP	= 540;
		public const int  STR_CHARM_RIPOSTE_RAGE	= 541;
		public const int  STR_CHARM_RUNIC_ATTACK	= 542;
		public const int  STR_CHARM_SILVER_FIND	= 543;
		public const int  STR_CHARM_SP_BOOST	= 544;
		public const int  STR_CHARM_SPIDER	= 545;
		public const int  STR_CHARM_STACK	= 546;
		public const int  STR_CHARM_STAMINA_COVERAGE	= 547;
		public const int  STR_CHARM_STAMINA_REGEN	= 548;
		/// <summary>
		/// The bare STR_CLASS (549) is followed by ten STR_CLASS_ entries from 550 to 559. These
		/// include STR_CLASS_ABILITY (550) and STR_CLASS_N_T (556), so counting from 550 does not
		/// give only the names that follow a single pattern.
		/// </summary>
		public const int  STR_CLASS	= 549;
		public const int  STR_CLASS_ABILITY	= 550;
		public const int  STR_CLASS_ASSASSIN	= 551;
		public const int  STR_CLASS_CLERIC	= 552;
		public const int  STR_CLASS_DUELIST	= 553;
		public const int  STR_CLASS_FIGHTER	= 554;
		public const int  STR_CLASS_HIGHBLADE	= 555;
		public const int  STR_CLASS_N_T	= 556;
		public const int  STR_CLASS_PALADIN	= 557;
		public const int  STR_CLASS_RANGER	= 558;
		public const int  STR_CLASS_SAGE	= 559;
		public const int  STR_CLIMB	= 560;
		public const int  STR_CLOSE	= 561;
		public const int  STR_COLD	= 562;
		public const int  STR_CONFIRM	= 563;
		public const int  STR_CONFIRM_ASSIGNMENT	= 564;
		public const int  STR_CONSOLE_ONLY	= 565;
		public const int  STR_CONTINUE	= 566;
		public const int  STR_CONTINUE_HUNT	= 567;
		public const int  STR_CONVICTION	= 568;
		/// <summary>
		/// STR_COOLDOWN (569) comes before STR_COOP_DESC (570) because L ranks before P.
		/// STR_COOP_ONLY (571) comes before STR_COOPERATION_ACTIVE (572) because the underscore
		/// ranks ahead of E.
		/// </summary>
		public const int  STR_COOLDOWN	= 569;
		public const int  STR_COOP_DESC	= 570;
		public const int  STR_COOP_ONLY	= 571;
		public const int  STR_COOPERATION_ACTIVE	= 572;
		public const int  STR_COOPERATION_BOARD	= 573;
		public const int  STR_COST	= 574;
		/// <summary>
		/// STR_COUNT is 575, which is simply its place in the sorted run. It is not the number of
		/// constants here, which is 1151 (0 to 1150).
		/// </summary>
		public const int  STR_COUNT	= 575;
		public const int  STR_CRAFT	= 576;
		public const int  STR_CRAFT_EQUIPMENT	= 577;
		/// <summary>
		/// The bare STR_CRIME (578) is followed by twelve STR_CRIME_ entries from 579 to 590.
		/// </summary>
		public const int  STR_CRIME	= 578;
		public const int  STR_CRIME_ALCHEMY	= 579;
		public const int  STR_CRIME_ARSON	= 580;
		public const int  STR_CRIME_BLASPHEMY	= 581;
		public const int  STR_CRIME_BRIGANDRY	= 582;
		public const int  STR_CRIME_DRUNKENNESS	= 583;
		public const int  STR_CRIME_FORGERY	= 584;
		public const int  STR_CRIME_HERESY	= 585;
		public const int  STR_CRIME_LASCIVIOUSNESS	= 586;
		public const int  STR_CRIME_SMUGGLING	= 587;
		public const int  STR_CRIME_SUMPTUOUSNESS	= 588;
		public const int  STR_CRIME_USURY	= 589;
		public const int  STR_CRIME_VAGRANCY	= 590;
		public const int  STR_CROSSPLAY	= 591;
		public const int  STR_DAMAGE_BLOCKED	= 592;
		public const int  STR_DAMAGE_ELEMENTAL	= 593;
		public const int  STR_DAMAGE_PHYSICAL	= 594;
		public const int  STR_DARK	= 595;
		public const int  STR_DEATHMATCH	= 596;
		public const int  STR_DEATHMATCH_DESC	= 597;
		/// <summary>
		/// The bare STR_DEFENSE (598) is followed by six STR_DEFENSE_ entries from 599 to 604.
		/// These share no numbers with the STR_ARTIFACT_ or STR_CHARM_ names that contain similar
		/// words.
		/// </summary>
		public const int  STR_DEFENSE	= 598;
		public const int  STR_DEFENSE_COLD	= 599;
		public const int  STR_DEFENSE_DARK	= 600;
		public const int  STR_DEFENSE_FIRE	= 601;
		public const int  STR_DEFENSE_LIGHT	= 602;
		public const int  STR_DEFENSE_PHYS	= 603;
		public const int  STR_DEFENSE_POISON	= 604;
		public const int  STR_DELETE	= 605;
		public const int  STR_DETAILS	= 606;
		public const int  STR_DEVOUR	= 607;
		/// <summary>
		/// In STR_DEVOUR_1_NAMED_MAGE (608) through STR_DEVOUR_X_NAMED_MAGES_ADDL (611), the digit
		/// 1 sorts before the letter X. Each _ADDL name is its base + 1.
		/// </summary>
		public const int  STR_DEVOUR_1_NAMED_MAGE	= 608;
		public const int  STR_DEVOUR_1_NAMED_MAGE_ADDL	= 609;
		public const int  STR_DEVOUR_X_NAMED_MAGES	= 610;
		public const int  STR_DEVOUR_X_NAMED_MAGES_ADDL	= 611;
		public const int  STR_DEXTERITY	= 612;
		public const int  STR_DISABLED	= 613;
		public const int  STR_DISPLAY_MODE	= 614;
		public const int  STR_DISPLAY_TROPHY	= 615;
		public const int  STR_DISPLAY_TROPHY_DESC	= 616;
		public const int  STR_DO_NOTHING	= 617;
		public const int  STR_DOES_NOT_OPEN	= 618;
		public const int  STR_DONE	= 619;
		public const int  STR_DROPS	= 620;
		public const int  STR_ENABLED	= 621;
		public const int  STR_END_GAME	= 622;
		public const int  STR_END_GAME_SAVE_PROGRESS	= 623;
		public const int  STR_ENDURANCE	= 624;
		public const int  STR_ENHANCE	= 625;
		public const int  STR_ENHANCE_EQUIPMENT	= 626;
		public const int  STR_ENTER_BUG_DETAILS	= 627;
		public const int  STR_ENTER_KEY	= 628;
		public const int  STR_ENTER_NAME	= 629;
		public const int  STR_ENTER_PORTAL	= 630;
		public const int  STR_EQUIP	= 631;
		public const int  STR_EQUIPMENT	= 632;
		public const int  STR_ERASE	= 633;
		/// <summary>
		/// The fourteen STR_ERR_ entries fill 634 to 647. STR_ERROR (648) comes after all of them
		/// because the underscore in ERR_ ranks ahead of the O in ERRO.
		/// </summary>
		public const int  STR_ERR_AGE_RESTRICTIONS	= 634;
		public const int  STR_ERR_NETWORK	= 635;
		public const int  STR_ERR_NETWORK_GENERIC	= 636;
		public const int  STR_ERR_NETWORK_MSG	= 637;
		public const int  STR_ERR_STORAGE	= 638;
		public const int  STR_ERR_STORE_BAD_MOUNT	= 639;
		public const int  STR_ERR_STORE_CORRUPT	= 640;
		public const int  STR_ERR_STORE_CORRUPT_NO_MAKE	= 641;
		public const int  STR_ERR_STORE_MAYBE_CORRUPT	= 642;
		public const int  STR_ERR_STORE_NO_SPACE	= 643;
		public const int  STR_ERR_STORE_OUT_OF_MEMORY	= 644;
		public const int  STR_ERR_STORE_USER_NOT_INITED	= 645;
		public const int  STR_ERR_UPDATE_REQD	= 646;
		public const int  STR_ERR_UPDATE_REQD_MSG	= 647;
		public const int  STR_ERROR	= 648;
		public const int  STR_EXIT	= 649;
		/// <summary>
		/// The STR_EYE_ entries fill 650 to 657, and STR_EYE_COLOR (653) sits in the middle of them
		/// by name. STR_EYEBROW_COLOR (658) comes after the whole group because the underscore
		/// ranks ahead of B.
		/// </summary>
		public const int  STR_EYE_AMBER	= 650;
		public const int  STR_EYE_BLUE	= 651;
		public const int  STR_EYE_BROWN	= 652;
		public const int  STR_EYE_COLOR	= 653;
		public const int  STR_EYE_EMERALD	= 654;
		public const int  STR_EYE_GOLD	= 655;
		public const int  STR_EYE_SAPPHIRE	= 656;
		public const int  STR_EYE_SILVER	= 657;
		public const int  STR_EYEBROW_COLOR	= 658;
		public const int  STR_FACTION_UNLOCKED	= 659;
		public const int  STR_FAST_TRAVEL	= 660;
		public const int  STR_FAST_TRAVEL_DESC	= 661;
		public const int  STR_FILE_A_BUG	= 662;
		public const int  STR_FILE_BUG	= 663;
		public const int  STR_FINISH	= 664;
		public const int  STR_FIRE	= 665;
		public const int  STR_FOCUS	= 666;
		public const int  STR_FRAME_RATE_LOCK	= 667;
		public const int  STR_FULL_SCREEN	= 668;
		/// <summary>
		/// The five STR_GAUNTLET_PHASE_ entries can be reached by offset. Phase n maps to
		/// STR_GAUNTLET_PHASE_1 + (n - 1), so phase 3 gives 669 + 2 = 671. This works only for n
		/// from 1 to 5, because 674 is STR_GIVE_ITEM.
		/// </summary>
		public const int  STR_GAUNTLET_PHASE_1	= 669;
		public const int  STR_GAUNTLET_PHASE_2	= 670;
		public const int  STR_GAUNTLET_PHASE_3	= 671;
		public const int  STR_GAUNTLET_PHASE_4	= 672;
		public const int  STR_GAUNTLET_PHASE_5	= 673;
		public const int  STR_GIVE_ITEM	= 674;
		public const int  STR_GLYPH_UNLOCKED	= 675;
		/// <summary>
		/// The bare STR_HAIR (676) is followed by thirty-two STR_HAIR_ entries from 677 to 708, and
		/// STR_HAIR_COLOR (683) sits among them by name. The twenty-seven STR_HAIRSTYLE_ entries
		/// follow at 709–735.
		/// </summary>
		public const int  STR_HAIR	= 676;
		public const int  STR_HAIR_BEELINE_HONEY	= 677;
		public const int  STR_HAIR_BLOWOUT_BURGUNDY	= 678;
		public const int  STR_HAIR_BLUE	= 679;
		public const int  STR_HAIR_CARAMEL	= 680;
		public const int  STR_HAIR_CHOCOLATE_BROWN	= 681;
		public const int  STR_HAIR_CHOCOLATE_CHERRY	= 682;
		public const int  STR_HAIR_COLOR	= 683;
		public const int  STR_HAIR_COPPER_SHIMMER	= 684;
		public const int  STR_HAIR_CRUSHED_GARNET	= 685;
		public const int  STR_HAIR_DARK_GOLDEN_BROWN	= 686;
		public const int  STR_HAIR_ESPRESSO	= 687;
		public const int  STR_HAIR_FRENCH_ROAST	= 688;
		public const int  STR_HAIR_GREEN	= 689;
		public const int  STR_HAIR_HAVANA_BROWN	= 690;
		public const int  STR_HAIR_HOT_TOFFEE	= 691;
		public const int  STR_HAIR_LEATHER_BLACK	= 692;
		public const int  STR_HAIR_LIGHT_ASH_BLONDE	= 693;
		public const int  STR_HAIR_LIGHT_AUBURN	= 694;
		public const int  STR_HAIR_LIGHT_BLONDE	= 695;
		public const int  STR_HAIR_LIGHT_BROWN	= 696;
		public const int  STR_HAIR_LIGHT_COOL_BROWN	= 697;
		public const int  STR_HAIR_MEDIUM_CHAMPAGNE	= 698;
		public const int  STR_HAIR_MIDNIGHT_RUBY	= 699;
		public const int  STR_HAIR_PINK	= 700;
		public const int  STR_HAIR_PURE_DIAMOND	= 701;
		public const int  STR_HAIR_PURPLE	= 702;
		public const int  STR_HAIR_RED	= 703;
		public const int  STR_HAIR_REDDISH_BLONDE	= 704;
		public const int  STR_HAIR_RUBY_FUSION	= 705;
		public const int  STR_HAIR_SPARKLING_AMBER	= 706;
		public const int  STR_HAIR_SUNFLOWER_BLONDE	= 707;
		public const int  STR_HAIR_TEAL	= 708;
		public const int  STR_HAIRSTYLE_BALD	= 709;
		public const int  STR_HAIRSTYLE_BALDING	= 710;
		public const int  STR_HAIRSTYLE_BUN	= 711;
		public const int  STR_HAIRSTYLE_CAVALIER	= 712;
		public const int  STR_HAIRSTYLE_CLEANFADE	= 713;
		public const int  STR_HAIRSTYLE_CURLY	= 714;
		public const int  STR_HAIRSTYLE_CURLYHAWK	= 715;
		public const int  STR_HAIRSTYLE_DEVOTED	= 716;
		public const int  STR_HAIRSTYLE_FADE	= 717;
		public const int  STR_HAIRSTYLE_FADEHAWK	= 718;
		public const int  STR_HAIRSTYLE_FATED	= 719;
		public const int  STR_HAIRSTYLE_MESSY	= 720;
		public const int  STR_HAIRSTYLE_MOHAWK	= 721;
		public const int  STR_HAIRSTYLE_MONASTIC	= 722;
		public const int  STR_HAIRSTYLE_NATURAL	= 723;
		public const int  STR_HAIRSTYLE_NOVEL	= 724;
		public const int  STR_HAIRSTYLE_OMEN	= 725;
		public const int  STR_HAIRSTYLE_PRINCESS	= 726;
		public const int  STR_HAIRSTYLE_REMNANT	= 727;
		/// <summary>
		/// STR_HDR (736) and STR_HEALTH (737) come right after the hairstyle names. STR_HP (745) is
		/// a separate entry and has no numeric link to STR_HEALTH.
		/// </summary>
		public const int  STR_HAIRSTYLE_SCHOLAR	= 728;
		public const int  STR_HAIRSTYLE_SHAGGY	= 729;
		public const int  STR_HAIRSTYLE_SHORT	= 730;
		public const int  STR_HAIRSTYLE_SHORTFADE	= 731;
		public const int  STR_HAIRSTYLE_SLICK	= 732;
		public const int  STR_HAIRSTYLE_TWISTFADE	= 733;
		public const int  STR_HAIRSTYLE_VISIONARY	= 734;
		public const int  STR_HAIRSTYLE_WINNOWER	= 735;
		/// <summary>
		/// STR_HOST (743) and STR_HOST_DESC (744) are base and base + 1. The same pattern holds for
		/// STR_HORDE/STR_HORDE_DESC (741–742) and STR_JOIN/STR_JOIN_DESC (766–767).
		/// </summary>
		public const int  STR_HDR	= 736;
		public const int  STR_HEALTH	= 737;
		public const int  STR_HIDE_HELM	= 738;
		public const int  STR_HOLD_B_SKIP	= 739;
		public const int  STR_HOLD_B_TO_REPLENISH	= 740;
		public const int  STR_HORDE	= 741;
		public const int  STR_HORDE_DESC	= 742;
		public const int  STR_HOST	= 743;
		public const int  STR_HOST_DESC	= 744;
		public const int  STR_HP	= 745;
		public const int  STR_HUD_SCALE	= 746;
		public const int  STR_HUNT_COMMENCED	= 747;
		public const int  STR_HUNT_NOT_AVAIL_TO_ALLY	= 748;
		public const int  STR_HUNT_UNLOCKED	= 749;
		public const int  STR_INFO	= 750;
		public const int  STR_INSUFFICIENT_SALT	= 751;
		/// <summary>
		/// The six STR_INTRO_TEXT_ entries follow the same offset rule. Text n is 751 + n, so text
		/// 4 gives 755. STR_INTRO_TITLE (758) and STR_INTRO_TITLE_COOP (759) follow, because TEXT
		/// ranks before TITLE.
		/// </summary>
		public const int  STR_INTRO_TEXT_1	= 752;
		public const int  STR_INTRO_TEXT_2	= 753;
		public const int  STR_INTRO_TEXT_3	= 754;
		public const int  STR_INTRO_TEXT_4	= 755;
		public const int  STR_INTRO_TEXT_5	= 756;
		public const int  STR_INTRO_TEXT_6	= 757;
		public const int  STR_INTRO_TITLE	= 758;
		public const int  STR_INTRO_TITLE_COOP	= 759;
		/// <summary>
		/// The STR_INV_ entries (760–763) come before STR_INVENTORY (764) because the underscore
		/// ranks ahead of E.
		/// </summary>
		public const int  STR_INV_DROP	= 760;
		public const int  STR_INV_EQUIP	= 761;
		public const int  STR_INV_NONE	= 762;
		public const int  STR_INV_USE	= 763;
		public const int  STR_INVENTORY	= 764;
		public const int  STR_ITEM_FIND	= 765;
		public const int  STR_JOIN	= 766;
		public const int  STR_JOIN_DESC	= 767;
		public const int  STR_JOURNAL	= 768;
		public const int  STR_KEEP_SEARCHING	= 769;
		/// <summary>
		/// The twenty-four STR_KEY_ entries fill 770 to 793. STR_KEY_ALREADY_ASSIGNED (770) and
		/// STR_KEY_RESERVED (786) are inside that span by name, so the span is not just one entry
		/// per key.
		/// </summary>
		public const int  STR_KEY_ALREADY_ASSIGNED	= 770;
		public const int  STR_KEY_ATTACK	= 771;
		public const int  STR_KEY_BLOCK	= 772;
		public const int  STR_KEY_DODGE	= 773;
		public const int  STR_KEY_DOWN	= 774;
		public const int  STR_KEY_GESTURES	= 775;
		public const int  STR_KEY_INVENTORY	= 776;
		public const int  STR_KEY_ITEM_LEFT	= 777;
		public const int  STR_KEY_ITEM_RIGHT	= 778;
		public const int  STR_KEY_JUMP	= 779;
		public const int  STR_KEY_LEFT	= 780;
		public const int  STR_KEY_LOOK_DOWN	= 781;
		public const int  STR_KEY_LOOK_LEFT	= 782;
		public const int  STR_KEY_LOOK_RIGHT	= 783;
		public const int  STR_KEY_LOOK_UP	= 784;
		public const int  STR_KEY_RANGED	= 785;
		public const int  STR_KEY_RESERVED	= 786;
		public const int  STR_KEY_RIGHT	= 787;
		public const int  STR_KEY_SPRINT	= 788;
		public const int  STR_KEY_STRONG	= 789;
		public const int  STR_KEY_SWITCH_WEAPON	= 790;
		public const int  STR_KEY_UP	= 791;
		public const int  STR_KEY_USE	= 792;
		public const int  STR_KEY_USE_ITEM	= 793;
		/// <summary>
		/// The bare STR_LANGUAGE (794) is followed by twelve STR_LANGUAGE_ entries from 795 to 806,
		/// ordered by the name after the prefix.
		/// </summary>
		public const int  STR_LANGUAGE	= 794;
		public const int  STR_LANGUAGE_CHINESE_SIMPLIFIED	= 795;
		public const int  STR_LANGUAGE_CHINESE_TRADITIONAL	= 796;
		public const int  STR_LANGUAGE_ENGLISH	= 797;
		public const int  STR_LANGUAGE_FRENCH	= 798;
		public const int  STR_LANGUAGE_GERMAN	= 799;
		public const int  STR_LANGUAGE_ITALIAN	= 800;
		public const int  STR_LANGUAGE_JAPANESE	= 801;
		public const int  STR_LANGUAGE_KOREAN	= 802;
		public const int  STR_LANGUAGE_POLISH	= 803;
		public const int  STR_LANGUAGE_PORTUGUESE	= 804;
		public const int  STR_LANGUAGE_RUSSIAN	= 805;
		public const int  STR_LANGUAGE_SPANISH	= 806;
		public const int  STR_LEAVE_PORTAL	= 807;
		public const int  STR_LEVEL	= 808;
		public const int  STR_LEVEL_UP	= 809;
		public const int  STR_LEVEL_UP_Q	= 810;
		public const int  STR_LIGHT	= 811;
		public const int  STR_LOADOUT	= 812;
		public const int  STR_LOCAL_COOP_ONLY	= 813;
		public const int  STR_LOCKED	= 814;
		public const int  STR_LUCK	= 815;
		public const int  STR_MAGE_KILL	= 816;
		public const int  STR_MAIN_MENU	= 817;
		public const int  STR_MAX_CAPACITY	= 818;
		public const int  STR_MENU_SCALE	= 819;
		/// <summary>
		/// The eight STR_MSG_ entries fill 820 to 827.
		/// </summary>
		public const int  STR_MSG_CONNECTING	= 820;
		public const int  STR_MSG_FAILED_TO_CONNECT_NETWORK	= 821;
		public const int  STR_MSG_FAILED_TO_CONNECT_SERVER	= 822;
		public const int  STR_MSG_NOT_SIGNED_IN	= 823;
		public const int  STR_MSG_OFFLINE	= 824;
		public const int  STR_MSG_OFFLINE_MODE	= 825;
		public const int  STR_MSG_ONLINE	= 826;
		public const int  STR_MSG_SIGNING_IN	= 827;
		public const int  STR_MUST_FIRST_ATONE	= 828;
		public const int  STR_NAME	= 829;
		public const int  STR_NEEDS_ITEM	= 830;
		public const int  STR_NETWORK_ENABLE	= 831;
		public const int  STR_NEW_GAME	= 832;
		public const int  STR_NEXT	= 833;
		/// <summary>
		/// The bare STR_NO (834) is followed by fourteen STR_NO_ entries from 835 to 848, and
		/// STR_NOTES (849) comes after them.
		/// </summary>
		public const int  STR_NO	= 834;
		public const int  STR_NO_ACTIVE_MISSION	= 835;
		public const int  STR_NO_ACTIVE_MISSION_2	= 836;
		public const int  STR_NO_BOUNTIES_AVAILABLE	= 837;
		public const int  STR_NO_CRAFTING_AVAILABLE	= 838;
		public const int  STR_NO_ENHANCE_AVAILABLE	= 839;
		public const int  STR_NO_HUNTS_AVAILABLE	= 840;
		public const int  STR_NO_MISSIONS_AVAILABLE	= 841;
		public const int  STR_NO_MONSTERS_DISCOVERED	= 842;
		public const int  STR_NO_QP_AVAILABLE	= 843;
		public const int  STR_NO_REROLL_AVAILABLE	= 844;
		public const int  STR_NO_REROLL_MAXTIER	= 845;
		public const int  STR_NO_SALVAGE_AVAILABLE	= 846;
		public const int  STR_NO_SIDE_HUNTS_AVAILABLE	= 847;
		public const int  STR_NO_SPLIT_AVAILABLE	= 848;
		public const int  STR_NOTES	= 849;
		/// <summary>
		/// The bare STR_OBELISK (850) is followed by six STR_OBELISK_ entries from 851 to 856.
		/// </summary>
		public const int  STR_OBELISK	= 850;
		public const int  STR_OBELISK_CANCEL	= 851;
		public const int  STR_OBELISK_CANT_REPLENISH	= 852;
		public const int  STR_OBELISK_REST_AND_RESUPPLY	= 853;
		public const int  STR_OBELISK_REST_AND_RESUPPLY_DESC	= 854;
		public const int  STR_OBELISK_RETURN_TO_CAMP_DESC	= 855;
		public const int  STR_OBELISK_RETURN_TO_CAMP_DESC_ABANDON	= 856;
		public const int  STR_OFF	= 857;
		public const int  STR_OK	= 858;
		public const int  STR_ON	= 859;
		public const int  STR_OPEN_DOOR	= 860;
		public const int  STR_OPEN_STOCKPILE	= 861;
		public const int  STR_OVERALL	= 862;
		public const int  STR_PARTIAL_AREA	= 863;
		public const int  STR_PARTIAL_UNLOCK	= 864;
		public const int  STR_PASSWORD	= 865;
		public const int  STR_PERFORM_GESTURE	= 866;
		public const int  STR_PERMANENTLY_DELETE_CHAR	= 867;
		public const int  STR_PHYSICAL	= 868;
		public const int  STR_PICK_UP	= 869;
		public const int  STR_PLAYER_INFO	= 870;
		public const int  STR_PLAYER_MARKERS	= 871;
		public const int  STR_POISE	= 872;
		public const int  STR_POISON	= 873;
		public const int  STR_PRESS_A	= 874;
		public const int  STR_PRESS_X_TO_LEVEL	= 875;
		/// <summary>
		/// The sixteen STR_QP_ entries fill 876 to 891. STR_QP_OATH_JOINED (886) and
		/// STR_QP_SHERIFF_JOINED (889) are inside this span. STR_QP_SHERIFF (1145) and STR_QP_OATH
		/// (1146) are outside it, so the STR_QP_ names do not make one range.
		/// </summary>
		public const int  STR_QP_BLUEHEART_INVASION	= 876;
		public const int  STR_QP_BLUEHEART_JOINED	= 877;
		public const int  STR_QP_CHAOS_INVASION	= 878;
		public const int  STR_QP_CHAOS_JOINED	= 879;
		public const int  STR_QP_DAWN_JOINED	= 880;
		public const int  STR_QP_FAILED_TO_CONNECT	= 881;
		public const int  STR_QP_HOST_CONNECTING	= 882;
		public const int  STR_QP_HOST_COOP	= 883;
		public const int  STR_QP_HOST_INVASION	= 884;
		public const int  STR_QP_JOIN_COOP	= 885;
		public const int  STR_QP_OATH_JOINED	= 886;
		public const int  STR_QP_PLAYER_CONNECTING	= 887;
		public const int  STR_QP_PLAYER_LEFT	= 888;
		public const int  STR_QP_SHERIFF_JOINED	= 889;
		public const int  STR_QP_SHROUD_INVASION	= 890;
		public const int  STR_QP_SHROUD_JOINED	= 891;
		public const int  STR_RANGED	= 892;
		public const int  STR_RANGED_DEFAULT	= 893;
		public const int  STR_RANGED_MODE	= 894;
		public const int  STR_RANGED_RELEASE	= 895;
		public const int  STR_RANGED_TOGGLE	= 896;
		/// <summary>
		/// The six STR_RARITY_ entries are in sorted order, not in any order of rank.
		/// STR_RARITY_LEGENDARY is 898 and STR_RARITY_RARE is 901, so comparing these numbers says
		/// nothing about which one outranks the other.
		/// </summary>
		public const int  STR_RARITY_EPIC	= 897;
		public const int  STR_RARITY_LEGENDARY	= 898;
		public const int  STR_RARITY_MATERIAL	= 899;
		public const int  STR_RARITY_MUNDANE	= 900;
		public const int  STR_RARITY_RARE	= 901;
		public const int  STR_RARITY_VERY_RARE	= 902;
		public const int  STR_REASSIGN	= 903;
		public const int  STR_REFUND	= 904;
		public const int  STR_REMAIN_IN_FIELD	= 905;
		public const int  STR_REMOVE_SKILL	= 906;
		public const int  STR_REPLENISH	= 907;
		/// <summary>
		/// STR_REQ_ (908–912) and STR_SCALE_ (929–933) each list ARCANA, CONVICTION, DEX, LUCK and
		/// STRENGTH in the same order. Because of that, SCALE_x equals REQ_x + 21; for example
		/// REQ_DEX 910 maps to SCALE_DEX 931. The offset holds only while both groups keep five
		/// entries in this order with nothing added between them.
		/// </summary>
		public const int  STR_REQ_ARCANA	= 908;
		public const int  STR_REQ_CONVICTION	= 909;
		public const int  STR_REQ_DEX	= 910;
		public const int  STR_REQ_LUCK	= 911;
		public const int  STR_REQ_STRENGTH	= 912;
		public const int  STR_REROLL	= 913;
		public const int  STR_RESET	= 914;
		public const int  STR_RESET_DEFAULT_KEYS	= 915;
		public const int  STR_RESET_MAGES	= 916;
		public const int  STR_RESET_MAGES_S	= 917;
		public const int  STR_RESOLUTION	= 918;
		public const int  STR_RESOLVE	= 919;
		public const int  STR_RESTART	= 920;
		public const int  STR_RETRY	= 921;
		public const int  STR_RETRY_MISSION	= 922;
		public const int  STR_RETURN	= 923;
		public const int  STR_RETURN_TO_CAMP	= 924;
		public const int  STR_RETURN_TO_CAMP_C	= 925;
		public const int  STR_REVIVE	= 926;
		public const int  STR_RUNIC_ARTS	= 927;
		public const int  STR_SALVAGE	= 928;
		public const int  STR_SCALE_ARCANA	= 929;
		public const int  STR_SCALE_CONVICTION	= 930;
		public const int  STR_SCALE_DEX	= 931;
		public const int  STR_SCALE_LUCK	= 932;
		public const int  STR_SCALE_STRENGTH	= 933;
		public const int  STR_SCROLL	= 934;
		/// <summary>
		/// The bare STR_SETTINGS (943) is followed by five STR_SETTINGS_ entries from 944 to 948.
		/// STR_SET_RUNES (942) comes before STR_SETTINGS because the underscore ranks ahead of T.
		/// </summary>
		public const int  STR_SEALED	= 935;
		public const int  STR_SEARCHING_FOR_A_HOST_DESC	= 936;
		public const int  STR_SEARCHING_FOR_HOST	= 937;
		public const int  STR_SELECT	= 938;
		public const int  STR_SELECT_CHARACTER	= 939;
		public const int  STR_SELL	= 940;
		public const int  STR_SEND	= 941;
		public const int  STR_SET_RUNES	= 942;
		public const int  STR_SETTINGS	= 943;
		public const int  STR_SETTINGS_AUDIO	= 944;
		public const int  STR_SETTINGS_GAMEPLAY	= 945;
		public const int  STR_SETTINGS_GRAPHICS	= 946;
		public const int  STR_SETTINGS_KEY_CONFIG	= 947;
		public const int  STR_SETTINGS_NETWORK	= 948;
		public const int  STR_SEX	= 949;
		public const int  STR_SEX_FEMALE	= 950;
		public const int  STR_SEX_MALE	= 951;
		public const int  STR_SFX	= 952;
		public const int  STR_SIDE_HUNT_UNLOCKED	= 953;
		/// <summary>
		/// From 954 to 1004 the STR_SKILL_ names come in seventeen sets of three: the bare name,
		/// _CLASS at name + 1, and _DESC_1 at name + 2. For example STR_SKILL_KATANA 987 is
		/// followed by _CLASS 988 and _DESC_1 989. The count is (1004 - 954 + 1) / 3 = 17.
		/// </summary>
		public const int  STR_SKILL_AXE	= 954;
		public const int  STR_SKILL_AXE_CLASS	= 955;
		public const int  STR_SKILL_AXE_DESC_1	= 956;
		public const int  STR_SKILL_CHANNELING	= 957;
		public const int  STR_SKILL_CHANNELING_CLASS	= 958;
		public const int  STR_SKILL_CHANNELING_DESC_1	= 959;
		public const int  STR_SKILL_CROSSBOW	= 960;
		public const int  STR_SKILL_CROSSBOW_CLASS	= 961;
		public const int  STR_SKILL_CROSSBOW_DESC_1	= 962;
		public const int  STR_SKILL_DAGGER	= 963;
		public const int  STR_SKILL_DAGGER_CLASS	= 964;
		public const int  STR_SKILL_DAGGER_DESC_1	= 965;
		public const int  STR_SKILL_DARK_GLYPHS	= 966;
		public const int  STR_SKILL_DARK_GLYPHS_CLASS	= 967;
		public const int  STR_SKILL_DARK_GLYPHS_DESC_1	= 968;
		public const int  STR_SKILL_GLAIVE	= 969;
		public const int  STR_SKILL_GLAIVE_CLASS	= 970;
		public const int  STR_SKILL_GLAIVE_DESC_1	= 971;
		public const int  STR_SKILL_GREATBLADE	= 972;
		public const int  STR_SKILL_GREATBLADE_CLASS	= 973;
		public const int  STR_SKILL_GREATBLADE_DESC_1	= 974;
		public const int  STR_SKILL_GREATHAMMER	= 975;
		public const int  STR_SKILL_GREATHAMMER_CLASS	= 976;
		public const int  STR_SKILL_GREATHAMMER_DESC_1	= 977;
		public const int  STR_SKILL_GREATSWORD	= 978;
		public const int  STR_SKILL_GREATSWORD_CLASS	= 979;
		public const int  STR_SKILL_GREATSWORD_DESC_1	= 980;
		public const int  STR_SKILL_HALFSPEAR	= 981;
		public const int  STR_SKILL_HALFSPEAR_CLASS	= 982;
		public const int  STR_SKILL_HALFSPEAR_DESC_1	= 983;
		public const int  STR_SKILL_HEAVY_ARMOR	= 984;
		public const int  STR_SKILL_HEAVY_ARMOR_CLASS	= 985;
		public const int  STR_SKILL_HEAVY_ARMOR_DESC_1	= 986;
		public const int  STR_SKILL_KATANA	= 987;
		public const int  STR_SKILL_KATANA_CLASS	= 988;
		public const int  STR_SKILL_KATANA_DESC_1	= 989;
		public const int  STR_SKILL_LIGHT_ARMOR	= 990;
		public const int  STR_SKILL_LIGHT_ARMOR_CLASS	= 991;
		public const int  STR_SKILL_LIGHT_ARMOR_DESC_1	= 992;
		public const int  STR_SKILL_LIGHT_GLYPHS	= 993;
		public const int  STR_SKILL_LIGHT_GLYPHS_CLASS	= 994;
		public const int  STR_SKILL_LIGHT_GLYPHS_DESC_1	= 995;
		public const int  STR_SKILL_LONGBOW	= 996;
		public const int  STR_SKILL_LONGBOW_CLASS	= 997;
		public const int  STR_SKILL_LONGBOW_DESC_1	= 998;
		public const int  STR_SKILL_RAPIER	= 999;
		public const int  STR_SKILL_RAPIER_CLASS	= 1000;
		public const int  STR_SKILL_RAPIER_DESC_1	= 1001;
		public const int  STR_SKILL_SCYTHE	= 1002;
		public const int  STR_SKILL_SCYTHE_CLASS	= 1003;
		public const int  STR_SKILL_SCYTHE_DESC_1	= 1004;
		/// <summary>
		/// From 1005 to 1040 the STR_SKILL_STAT_ names come in nine sets of four with no bare name:
		/// _CLASS, then _DESC_1, _DESC_2 and _DESC_3 at +1, +2 and +3. For example STAT_DEX_CLASS
		/// 1013 leads to DESC_3 1016, and (1040 - 1005 + 1) / 4 = 9.
		/// </summary>
		public const int  STR_SKILL_STAT_ARC_CLASS	= 1005;
		public const int  STR_SKILL_STAT_ARC_DESC_1	= 1006;
		public const int  STR_SKILL_STAT_ARC_DESC_2	= 1007;
		public const int  STR_SKILL_STAT_ARC_DESC_3	= 1008;
		public const int  STR_SKILL_STAT_CON_CLASS	= 1009;
		public const int  STR_SKILL_STAT_CON_DESC_1	= 1010;
		public const int  STR_SKILL_STAT_CON_DESC_2	= 1011;
		public const int  STR_SKILL_STAT_CON_DESC_3	= 1012;
		public const int  STR_SKILL_STAT_DEX_CLASS	= 1013;
		public const int  STR_SKILL_STAT_DEX_DESC_1	= 1014;
		public const int  STR_SKILL_STAT_DEX_DESC_2	= 1015;
		public const int  STR_SKILL_STAT_DEX_DESC_3	= 1016;
		public const int  STR_SKILL_STAT_END_CLASS	= 1017;
		public const int  STR_SKILL_STAT_END_DESC_1	= 1018;
		public const int  STR_SKILL_STAT_END_DESC_2	= 1019;
		public const int  STR_SKILL_STAT_END_DESC_3	= 1020;
		public const int  STR_SKILL_STAT_LCK_CLASS	= 1021;
		public const int  STR_SKILL_STAT_LCK_DESC_1	= 1022;
		public const int  STR_SKILL_STAT_LCK_DESC_2	= 1023;
		public const int  STR_SKILL_STAT_LCK_DESC_3	= 1024;
		public const int  STR_SKILL_STAT_RES_CLASS	= 1025;
		public const int  STR_SKILL_STAT_RES_DESC_1	= 1026;
		public const int  STR_SKILL_STAT_RES_DESC_2	= 1027;
		public const int  STR_SKILL_STAT_RES_DESC_3	= 1028;
		public const int  STR_SKILL_STAT_STR_CLASS	= 1029;
		public const int  STR_SKILL_STAT_STR_DESC_1	= 1030;
		public const int  STR_SKILL_STAT_STR_DESC_2	= 1031;
		public const int  STR_SKILL_STAT_STR_DESC_3	= 1032;
		public const int  STR_SKILL_STAT_VIT_CLASS	= 1033;
		public const int  STR_SKILL_STAT_VIT_DESC_1	= 1034;
		public const int  STR_SKILL_STAT_VIT_DESC_2	= 1035;
		public const int  STR_SKILL_STAT_VIT_DESC_3	= 1036;
		public const int  STR_SKILL_STAT_WILL_CLASS	= 1037;
		public const int  STR_SKILL_STAT_WILL_DESC_1	= 1038;
		public const int  STR_SKILL_STAT_WILL_DESC_2	= 1039;
		public const int  STR_SKILL_STAT_WILL_DESC_3	= 1040;
		/// <summary>
		/// From 1041 to 1058 the sets of three start again: STAVE, THROW_AXE, THROWN, TWINDAGGER,
		/// VANGUARD and WHIP. That is six more sets, with _CLASS at name + 1 and _DESC_1 at name +
		/// 2. THROW_AXE comes before THROWN because the underscore ranks ahead of N.
		/// </summary>
		public const int  STR_SKILL_STAVE	= 1041;
		public const int  STR_SKILL_STAVE_CLASS	= 1042;
		public const int  STR_SKILL_STAVE_DESC_1	= 1043;
		public const int  STR_SKILL_THROW_AXE	= 1044;
		public const int  STR_SKILL_THROW_AXE_CLASS	= 1045;
		public const int  STR_SKILL_THROW_AXE_DESC_1	= 1046;
		public const int  STR_SKILL_THROWN	= 1047;
		public const int  STR_SKILL_THROWN_CLASS	= 1048;
		public const int  STR_SKILL_THROWN_DESC_1	= 1049;
		public const int  STR_SKILL_TWINDAGGER	= 1050;
		public const int  STR_SKILL_TWINDAGGER_CLASS	= 1051;
		public const int  STR_SKILL_TWINDAGGER_DESC_1	= 1052;
		public const int  STR_SKILL_VANGUARD	= 1053;
		public const int  STR_SKILL_VANGUARD_CLASS	= 1054;
		public const int  STR_SKILL_VANGUARD_DESC_1	= 1055;
		public const int  STR_SKILL_WHIP	= 1056;
		public const int  STR_SKILL_WHIP_CLASS	= 1057;
		public const int  STR_SKILL_WHIP_DESC_1	= 1058;
		public const int  STR_SPEAK_WITH	= 1059;
		public const int  STR_SPLIT	= 1060;
		public const int  STR_STAMINA	= 1061;
		public const int  STR_START_MATCHMAKING	= 1062;
		public const int  STR_STRENGTH	= 1063;
		public const int  STR_SYSTEM	= 1064;
		public const int  STR_TIER	= 1065;
		/// <summary>
		/// STR_TIER (1065) comes before STR_TIERN_N (1066) because the shorter name sorts first.
		/// </summary>
		public const int  STR_TIERN_N	= 1066;
		public const int  STR_TIME_PLAYED	= 1067;
		public const int  STR_TOOL_UNLOCKED	= 1068;
		public const int  STR_TOTAL_COST	= 1069;
		public const int  STR_TRAVEL	= 1070;
		public const int  STR_TREE_OF_SKILL	= 1071;
		/// <summary>
		/// The twenty-seven STR_TUT_ entries fill 1072 to 1098, but their sets have different
		/// sizes. RANGED has four, ANCHOR_STONE, ATTACK and MOVEMENT have three, and the rest have
		/// two. An offset from one set cannot be reused for another.
		/// </summary>
		public const int  STR_TUT_ANCHOR_STONE	= 1072;
		public const int  STR_TUT_ANCHOR_STONE_DESC	= 1073;
		public const int  STR_TUT_ANCHOR_STONE_DESC_2	= 1074;
		public const int  STR_TUT_ATTACK	= 1075;
		public const int  STR_TUT_ATTACK_DESC	= 1076;
		public const int  STR_TUT_ATTACK_DESC_2	= 1077;
		public const int  STR_TUT_DEVOUR	= 1078;
		public const int  STR_TUT_DEVOUR_DESC	= 1079;
		public const int  STR_TUT_EQUIPMENT	= 1080;
		public const int  STR_TUT_EQUIPMENT_DESC	= 1081;
		public const int  STR_TUT_GRAPPLE	= 1082;
		public const int  STR_TUT_GRAPPLE_DESC	= 1083;
		public const int  STR_TUT_LEDGE_CLIMB	= 1084;
		public const int  STR_TUT_LEDGE_CLIMB_DESC	= 1085;
		/// <summary>
		/// STR_TUT_LEDGE_CLIMB (1084) and its _DESC come before STR_TUT_LEDGE_CLIMBUP (1086)
		/// because the underscore ranks ahead of U.
		/// </summary>
		public const int  STR_TUT_LEDGE_CLIMBUP	= 1086;
		public const int  STR_TUT_LEDGE_CLIMBUP_DESC	= 1087;
		public const int  STR_TUT_LEDGE_DROP_DOWN	= 1088;
		public const int  STR_TUT_LEDGE_DROP_DOWN_DESC	= 1089;
		public const int  STR_TUT_MOVEMENT	= 1090;
		public const int  STR_TUT_MOVEMENT_DESC	= 1091;
		public const int  STR_TUT_MOVEMENT_DESC_2	= 1092;
		public const int  STR_TUT_RANGED	= 1093;
		public const int  STR_TUT_RANGED_DESC	= 1094;
		public const int  STR_TUT_RANGED_DESC_2	= 1095;
		public const int  STR_TUT_RANGED_DESC_3	= 1096;
		public const int  STR_TUT_WALL_JUMP	= 1097;
		public const int  STR_TUT_WALL_JUMP_DESC	= 1098;
		public const int  STR_UNEQUIP	= 1099;
		public const int  STR_UNLOCK_SKILL	= 1100;
		public const int  STR_UPGRADE	= 1101;
		public const int  STR_UPGRADE_HUNTER_TOOLS	= 1102;
		/// <summary>
		/// STR_USED_KEY (1103) comes before the STR_USES_ entries (1104–1106) because D ranks
		/// before S.
		/// </summary>
		public const int  STR_USED_KEY	= 1103;
		public const int  STR_USES_AMMUNITION	= 1104;
		public const int  STR_USES_FOCUS	= 1105;
		public const int  STR_USES_RAGE	= 1106;
		public const int  STR_VENTURE_FORTH	= 1107;
		public const int  STR_VENTURE_FORTH_Q	= 1108;
		public const int  STR_VIBRATION	= 1109;
		public const int  STR_VITALITY	= 1110;
		/// <summary>
		/// STR_WEAP_TYPE_MP (1111) and STR_WEAP_TYPE_RAGE (1112) come before STR_WEIGHT (1113)
		/// because A ranks before I.
		/// </summary>
		public const int  STR_WEAP_TYPE_MP	= 1111;
		public const int  STR_WEAP_TYPE_RAGE	= 1112;
		public const int  STR_WEIGHT	= 1113;
		public const int  STR_WHAT_IS_YOUR_NAME	= 1114;
		public const int  STR_WHISKERS	= 1115;
		public const int  STR_WHISKERS_COLOR	= 1116;
		public const int  STR_WILL	= 1117;
		public const int  STR_WINDOWED	= 1118;
		public const int  STR_WRITE	= 1119;
		public const int  STR_WRITE_MESSAGE	= 1120;
		public const int  STR_YES	= 1121;
		/// <summary>
		/// STR_YOU_HAVE_PERISHED_RETRY (1122) comes before STR_YOUR_MESSAGE_MUST_CONTAIN (1123)
		/// because the underscore ranks ahead of R.
		/// </summary>
		public const int  STR_YOU_HAVE_PERISHED_RETRY	= 1122;
		public const int  STR_YOUR_MESSAGE_MUST_CONTAIN	= 1123;
		/// <summary>
		/// STR_ZOOM (1124) is the last name in the sorted run. It has no numeric link to
		/// STR_CAMERA_ZOOM (1143).
		/// </summary>
		public const int  STR_ZOOM	= 1124;
		/// <summary>
		/// From 1125 to 1150 the sorted order stops: STR_ARENA_STARTING (1125) follows STR_ZOOM
		/// (1124). These twenty-six constants go up by one in the order they are listed, so finding
		/// a name's place by sorting does not work here.
		/// </summary>
		public const int  STR_ARENA_STARTING	= 1125;
		public const int  STR_ARENA_HAS_SLAIN	= 1126;
		public const int  STR_ARENA_SLAIN_BY	= 1127;
		public const int  STR_ARENA_FINDING_PLAYERS	= 1128;
		public const int  STR_ARENA_FIND_MATCH	= 1129;
		public const int  STR_ARENA_VICTORY	= 1130;
		public const int  STR_ARENA_DEFEAT	= 1131;
		public const int  STR_ARENA_FLED	= 1132;
		public const int  STR_ARENA_SECONDS_REMAINING	= 1133;
		/// <summary>
		/// The seven STR_ARENA_KILLSTREAK_ entries fill 1134 to 1140. The number inside each name
		/// cannot be worked out from its value: KILLSTREAK_10 is 1136, the third entry. Code that
		/// picks one by streak length needs an explicit mapping.
		/// </summary>
		public const int  STR_ARENA_KILLSTREAK_02	= 1134;
		public const int  STR_ARENA_KILLSTREAK_05	= 1135;
		public const int  STR_ARENA_KILLSTREAK_10	= 1136;
		public const int  STR_ARENA_KILLSTREAK_15	= 1137;
		public const int  STR_ARENA_KILLSTREAK_20	= 1138;
		public const int  STR_ARENA_KILLSTREAK_25	= 1139;
		public const int  STR_ARENA_KILLSTREAK_30	= 1140;
		public const int  STR_ARENA_STARTED	= 1141;
		/// <summary>
		/// STR_ENTER_TRIALS (1142) and STR_CAMERA_ZOOM (1143) are single entries in this unsorted
		/// tail.
		/// </summary>
		public const int  STR_ENTER_TRIALS	= 1142;
		public const int  STR_CAMERA_ZOOM	= 1143;
		public const int  STR_NO_BEACON_DESTINATIONS	= 1144;
		/// <summary>
		/// STR_QP_SHERIFF (1145) and STR_QP_OATH (1146) are far from STR_QP_SHERIFF_JOINED (889)
		/// and STR_QP_OATH_JOINED (886), so no offset links each name to its _JOINED form.
		/// </summary>
		public const int  STR_QP_SHERIFF	= 1145;
		public const int  STR_QP_OATH	= 1146;
		public const int  STR_SCREEN_SHAKE	= 1147;
		public const int  STR_LOCAL_COOP_MODE	= 1148;
		public const int  STR_COOP_CANT_ARENA	= 1149;
		/// <summary>
		/// STR_DRINK_FROM_CHALICE holds the highest value here, 1150, which makes 1151 STR_
		/// constants in total counting from 0. The next unused number is 1151.
		/// </summary>
		public const int  STR_DRINK_FROM_CHALICE	= 1150;

		/// <summary>
		/// Names some menus use. The text ones point at the STR_ entry that LevelSettings shows for
		/// the same item, so they add no entry. LOCSTR_NAME_LEVEL_ and LOCSTR_MENU_ names are
		/// PlayerMenu screens and LOCSTR_MID_END_GAME_CHOICE is a LevelMidChoice choice.
		/// </summary>
		public const int  LOCSTR_NAME	= STR_NAME;
		/// <summary>
		/// Each of these names takes the number of its target when compiled. LOCSTR_ENTER_NAME is
		/// therefore 629, the same as STR_ENTER_NAME, and passing either one to GetLocStr sends
		/// DialogMgr the same integer. Renumbering the target moves the alias with it.
		/// </summary>
		public const int  LOCSTR_ENTER_NAME	= STR_ENTER_NAME;
		public const int  LOCSTR_CONFIRM	= STR_CONFIRM;
		/// <summary>
		/// LOCSTR_BACK takes STR_RETURN (923), not STR_0RUNE_BACK (22). Because alias names do not
		/// always match their targets, search for uses by the target name.
		/// </summary>
		public const int  LOCSTR_BACK	= STR_RETURN;
		/// <summary>
		/// LOCSTR_OPTIONS takes STR_SETTINGS (943), not one of the STR_SETTINGS_ entries after it.
		/// </summary>
		public const int  LOCSTR_OPTIONS	= STR_SETTINGS;
		public const int  LOCSTR_FILE_BUG	= STR_FILE_BUG;
		/// <summary>
		/// LOCSTR_FILE_BUG_DETAILS takes STR_FILE_A_BUG (662), while LOCSTR_FILE_BUG takes
		/// STR_FILE_BUG (663). The numbers sit next to each other, but in the reverse order of the
		/// alias lines.
		/// </summary>
		public const int  LOCSTR_FILE_BUG_DETAILS	= STR_FILE_A_BUG;
		/// <summary>
		/// LOCSTR_BUG_PLACEHOLDER takes STR_ENTER_BUG_DETAILS (627).
		/// </summary>
		public const int  LOCSTR_BUG_PLACEHOLDER	= STR_ENTER_BUG_DETAILS;
		/// <summary>
		/// LOCSTR_OPTION_QUIT takes STR_END_GAME (622), and LOCSTR_END_PLAY_SESSION on the next
		/// line takes STR_END_GAME_SAVE_PROGRESS (623).
		/// </summary>
		public const int  LOCSTR_OPTION_QUIT	= STR_END_GAME;
		public const int  LOCSTR_END_PLAY_SESSION	= STR_END_GAME_SAVE_PROGRESS;
		/// <summary>
		/// LOCSTR_END_PLAY_SESSION_EXPLAIN takes STR_YES, so its value is 1121.
		/// </summary>
		public const int  LOCSTR_END_PLAY_SESSION_EXPLAIN	= STR_YES;
		/// <summary>
		/// These values come from PlayerMenu. A const initializer must be a compile-time constant,
		/// so each SCREEN_ member named here has to be a const as well. The number is whatever
		/// PlayerMenu assigns, and a change there reaches this class only when it is recompiled.
		/// Nothing in this file ties these numbers to the STR_ numbering.
		/// </summary>
		public const int  LOCSTR_MENU_GAMEMENU	= ProjectMage.player.menu.PlayerMenu.SCREEN_LEVEL_GAME_MENU;
		public const int  LOCSTR_NAME_LEVEL_SETTINGS	= ProjectMage.player.menu.PlayerMenu.SCREEN_LEVEL_SETTINGS;
		public const int  LOCSTR_NAME_LEVEL_GAMEMENU_SYSTEM	= ProjectMage.player.menu.PlayerMenu.SCREEN_LEVEL_GAME_SYSTEM_MENU;
		public const int  LOCSTR_NAME_LEVEL_FILEBUG	= ProjectMage.player.menu.PlayerMenu.SCREEN_LEVEL_FILE_BUG;
		public const int  LOCSTR_NAME_LEVEL_MIDCHOICE	= ProjectMage.player.menu.PlayerMenu.SCREEN_LEVEL_MID_CHOICE;
		/// <summary>
		/// LOCSTR_NAME_LEVEL_ENTERPORTRAIT takes PlayerMenu.SCREEN_LEVEL_CHARACTER_CREATOR. The
		/// alias name and the target name differ, so search by the target.
		/// </summary>
		public const int  LOCSTR_NAME_LEVEL_ENTERPORTRAIT	= ProjectMage.player.menu.PlayerMenu.SCREEN_LEVEL_CHARACTER_CREATOR;
		/// <summary>
		/// The value comes from LevelMidChoice.CHOICE_END_GAME, which must also be a const for this
		/// line to compile. Its number follows that class, not the STR_ run.
		/// </summary>
		public const int  LOCSTR_MID_END_GAME_CHOICE	= ProjectMage.player.menu.levels.LevelMidChoice.CHOICE_END_GAME;


		/// <summary>
		/// Passes i to DialogMgr.GetLocStr unchanged and returns its string. This method does no
		/// range check. Values outside 0–1150, and the LOCSTR_ values taken from PlayerMenu or
		/// LevelMidChoice, are handled however DialogMgr handles them.
		/// </summary>
		public static string GetLocStr(int i) {
			return DialogMgr.GetLocStr(i);
		}

		/// <summary>
		/// Takes the same integer as GetLocStr but returns DialogMgr's StringBuilder result. This
		/// method neither copies nor wraps that builder, so a caller gets exactly what DialogMgr
		/// hands back.
		/// </summary>
		public static StringBuilder GetLocString(int i) {
			return DialogMgr.GetLocString(i);
		}


		/// <summary>
		/// Builds a new dictionary on each call, with 329 GetLocStr lookups. Nothing is cached
		/// here, so the strings are whatever DialogMgr returns at the time of the call. The caller
		/// receives its own dictionary and can change it. Keys run from 0 to 328. Dictionary does
		/// not promise an enumeration order, so code that needs the declared order should sort the
		/// keys.
		/// </summary>
		public static Dictionary<int, string> GetWords() {

			// A collection initializer calls Add for each pair, so a repeated key would throw
			// ArgumentException at run time. Each key must be a distinct constant. A null returned
			// by GetLocStr is stored as it is, because Dictionary accepts null values. A newly
			// declared STR_0RUNE_ constant does not appear in this dictionary until a pair for it
			// is added here.
			return new Dictionary<int, string>() {
				{STR_0RUNE_ABANDON,GetLocStr(STR_0RUNE_ABANDON)},
				{STR_0RUNE_ACROSS,GetLocStr(STR_0RUNE_ACROSS)},
				{STR_0RUNE_ADVANCE,GetLocStr(STR_0RUNE_ADVANCE)},
				{STR_0RUNE_AFRAID,GetLocStr(STR_0RUNE_AFRAID)},
				{STR_0RUNE_AHEAD,GetLocStr(STR_0RUNE_AHEAD)},
				{STR_0RUNE_ALL,GetLocStr(STR_0RUNE_ALL)},
				{STR_0RUNE_ALLY,GetLocStr(STR_0RUNE_ALLY)},
				{STR_0RUNE_ALONE,GetLocStr(STR_0RUNE_ALONE)},
				{STR_0RUNE_ALSO,GetLocStr(STR_0RUNE_ALSO)},
				{STR_0RUNE_AMAZING,GetLocStr(STR_0RUNE_AMAZING)},
				{STR_0RUNE_AMBUSH,GetLocStr(STR_0RUNE_AMBUSH)},
				{STR_0RUNE_AMMUNITION,GetLocStr(STR_0RUNE_AMMUNITION)},
				{STR_0RUNE_AND,GetLocStr(STR_0RUNE_AND)},
				{STR_0RUNE_APPROACH,GetLocStr(STR_0RUNE_APPROACH)},
				{STR_0RUNE_ARCANE,GetLocStr(STR_0RUNE_ARCANE)},
				{STR_0RUNE_ARCHER,GetLocStr(STR_0RUNE_ARCHER)},
				{STR_0RUNE_ARCHERY,GetLocStr(STR_0RUNE_ARCHERY)},
				{STR_0RUNE_ARMOR,GetLocStr(STR_0RUNE_ARMOR)},
				{STR_0RUNE_ATONED,GetLocStr(STR_0RUNE_ATONED)},
				{STR_0RUNE_ATTACK,GetLocStr(STR_0RUNE_ATTACK)},
				{STR_0RUNE_AWAIT,GetLocStr(STR_0RUNE_AWAIT)},
				{STR_0RUNE_AWAY,GetLocStr(STR_0RUNE_AWAY)},
				{STR_0RUNE_BACK,GetLocStr(STR_0RUNE_BACK)},
				{STR_0RUNE_BAG,GetLocStr(STR_0RUNE_BAG)},
				{STR_0RUNE_BELOW,GetLocStr(STR_0RUNE_BELOW)},
				{STR_0RUNE_BEWARE,GetLocStr(STR_0RUNE_BEWARE)},
				{STR_0RUNE_BLACKSMITH,GetLocStr(STR_0RUNE_BLACKSMITH)},
				{STR_0RUNE_BLEED,GetLocStr(STR_0RUNE_BLEED)},
				{STR_0RUNE_BLEEDING,GetLocStr(STR_0RUNE_BLEEDING)},
				{STR_0RUNE_BLESSED,GetLocStr(STR_0RUNE_BLESSED)},
				{STR_0RUNE_BLOOD,GetLocStr(STR_0RUNE_BLOOD)},
				{STR_0RUNE_BODY,GetLocStr(STR_0RUNE_BODY)},
				{STR_0RUNE_BOOTS,GetLocStr(STR_0RUNE_BOOTS)},
				{STR_0RUNE_BOTHER,GetLocStr(STR_0RUNE_BOTHER)},
				{STR_0RUNE_BOUND,GetLocStr(STR_0RUNE_BOUND)},
				{STR_0RUNE_BOW,GetLocStr(STR_0RUNE_BOW)},
				{STR_0RUNE_BRING,GetLocStr(STR_0RUNE_BRING)},
				{STR_0RUNE_BUNDLE,GetLocStr(STR_0RUNE_BUNDLE)},
				{STR_0RUNE_CANDLE,GetLocStr(STR_0RUNE_CANDLE)},
				{STR_0RUNE_CARELESS,GetLocStr(STR_0RUNE_CARELESS)},
				{STR_0RUNE_CARELESSNESS,GetLocStr(STR_0RUNE_CARELESSNESS)},
				{STR_0RUNE_CASTLE,GetLocStr(STR_0RUNE_CASTLE)},
				{STR_0RUNE_CAUTION,GetLocStr(STR_0RUNE_CAUTION)},
				{STR_0RUNE_CELESTIAL,GetLocStr(STR_0RUNE_CELESTIAL)},
				{STR_0RUNE_CHEST,GetLocStr(STR_0RUNE_CHEST)},
				{STR_0RUNE_CLERIC,GetLocStr(STR_0RUNE_CLERIC)},
				{STR_0RUNE_CODEX,GetLocStr(STR_0RUNE_CODEX)},
				{STR_0RUNE_COLON,GetLocStr(STR_0RUNE_COLON)},
				{STR_0RUNE_COMMA,GetLocStr(STR_0RUNE_COMMA)},
				{STR_0RUNE_CRAZY,GetLocStr(STR_0RUNE_CRAZY)},
				{STR_0RUNE_CREATURE,GetLocStr(STR_0RUNE_CREATURE)},
				{STR_0RUNE_CRUSHING,GetLocStr(STR_0RUNE_CRUSHING)},
				{STR_0RUNE_DAMAGE,GetLocStr(STR_0RUNE_DAMAGE)},
				{STR_0RUNE_DARK,GetLocStr(STR_0RUNE_DARK)},
				{STR_0RUNE_DARKNESS,GetLocStr(STR_0RUNE_DARKNESS)},
				{STR_0RUNE_DEAD,GetLocStr(STR_0RUNE_DEAD)},
				{STR_0RUNE_DEADLY,GetLocStr(STR_0RUNE_DEADLY)},
				{STR_0RUNE_DEATH,GetLocStr(STR_0RUNE_DEATH)},
				{STR_0RUNE_DESIRE,GetLocStr(STR_0RUNE_DESIRE)},
				{STR_0RUNE_DESPAIR,GetLocStr(STR_0RUNE_DESPAIR)},
				{STR_0RUNE_DEVOUR,GetLocStr(STR_0RUNE_DEVOUR)},
				{STR_0RUNE_DEVOURED,GetLocStr(STR_0RUNE_DEVOURED)},
				{STR_0RUNE_DODGE,GetLocStr(STR_0RUNE_DODGE)},
				{STR_0RUNE_DODGING,GetLocStr(STR_0RUNE_DODGING)},
				{STR_0RUNE_DOOM,GetLocStr(STR_0RUNE_DOOM)},
				{STR_0RUNE_DOOR,GetLocStr(STR_0RUNE_DOOR)},
				{STR_0RUNE_DOUBT,GetLocStr(STR_0RUNE_DOUBT)},
				{STR_0RUNE_DOWN,GetLocStr(STR_0RUNE_DOWN)},
				{STR_0RUNE_DRAGON,GetLocStr(STR_0RUNE_DRAGON)},
				{STR_0RUNE_DREAD,GetLocStr(STR_0RUNE_DREAD)},
				{STR_0RUNE_DROP,GetLocStr(STR_0RUNE_DROP)},
				{STR_0RUNE_EARTH,GetLocStr(STR_0RUNE_EARTH)},
				{STR_0RUNE_EAST,GetLocStr(STR_0RUNE_EAST)},
				{STR_0RUNE_ELEMENT,GetLocStr(STR_0RUNE_ELEMENT)},
				{STR_0RUNE_ELEMENTAL,GetLocStr(STR_0RUNE_ELEMENTAL)},
				{STR_0RUNE_ELIXIR,GetLocStr(STR_0RUNE_ELIXIR)},
				{STR_0RUNE_END,GetLocStr(STR_0RUNE_END)},
				{STR_0RUNE_ENTER,GetLocStr(STR_0RUNE_ENTER)},
				{STR_0RUNE_EPIC,GetLocStr(STR_0RUNE_EPIC)},
				{STR_0RUNE_EQUIP,GetLocStr(STR_0RUNE_EQUIP)},
				{STR_0RUNE_EQUIPMENT,GetLocStr(STR_0RUNE_EQUIPMENT)},
				{STR_0RUNE_EVADE,GetLocStr(STR_0RUNE_EVADE)},
				{STR_0RUNE_EVADING,GetLocStr(STR_0RUNE_EVADING)},
				{STR_0RUNE_EVERYBODY,GetLocStr(STR_0RUNE_EVERYBODY)},
				{STR_0RUNE_EVERYTHING,GetLocStr(STR_0RUNE_EVERYTHING)},
				{STR_0RUNE_EXAMINE,GetLocStr(STR_0RUNE_EXAMINE)},
				{STR_0RUNE_EXCLAMATION,GetLocStr(STR_0RUNE_EXCLAMATION)},
				{STR_0RUNE_EXIT,GetLocStr(STR_0RUNE_EXIT)},
				{STR_0RUNE_EXPECT,GetLocStr(STR_0RUNE_EXPECT)},
				{STR_0RUNE_FALL,GetLocStr(STR_0RUNE_FALL)},
				{STR_0RUNE_FAMILY,GetLocStr(STR_0RUNE_FAMILY)},
				{STR_0RUNE_FAR,GetLocStr(STR_0RUNE_FAR)},
				{STR_0RUNE_FEAR,GetLocStr(STR_0RUNE_FEAR)},
				{STR_0RUNE_FIND,GetLocStr(STR_0RUNE_FIND)},
				{STR_0RUNE_FIRE,GetLocStr(STR_0RUNE_FIRE)},
				{STR_0RUNE_FIVE,GetLocStr(STR_0RUNE_FIVE)},
				{STR_0RUNE_FLAME,GetLocStr(STR_0RUNE_FLAME)},
				{STR_0RUNE_FLESH,GetLocStr(STR_0RUNE_FLESH)},
				{STR_0RUNE_FLYING,GetLocStr(STR_0RUNE_FLYING)},
				{STR_0RUNE_FOOL,GetLocStr(STR_0RUNE_FOOL)},
				{STR_0RUNE_FORCE,GetLocStr(STR_0RUNE_FORCE)},
				{STR_0RUNE_FOREST,GetLocStr(STR_0RUNE_FOREST)},
				{STR_0RUNE_FOUR,GetLocStr(STR_0RUNE_FOUR)},
				{STR_0RUNE_FRIEND,GetLocStr(STR_0RUNE_FRIEND)},
				{STR_0RUNE_FRIENDLY,GetLocStr(STR_0RUNE_FRIENDLY)},
				{STR_0RUNE_FROZEN,GetLocStr(STR_0RUNE_FROZEN)},
				{STR_0RUNE_FUN,GetLocStr(STR_0RUNE_FUN)},
				{STR_0RUNE_FUNGAL,GetLocStr(STR_0RUNE_FUNGAL)},
				{STR_0RUNE_GAUNTLETS,GetLocStr(STR_0RUNE_GAUNTLETS)},
				{STR_0RUNE_GIANT,GetLocStr(STR_0RUNE_GIANT)},
				{STR_0RUNE_GLOVES,GetLocStr(STR_0RUNE_GLOVES)},
				{STR_0RUNE_GOD,GetLocStr(STR_0RUNE_GOD)},
				{STR_0RUNE_GODDESS,GetLocStr(STR_0RUNE_GODDESS)},
				{STR_0RUNE_GODDESSES,GetLocStr(STR_0RUNE_GODDESSES)},
				{STR_0RUNE_GODS,GetLocStr(STR_0RUNE_GODS)},
				{STR_0RUNE_GOOD,GetLocStr(STR_0RUNE_GOOD)},
				{STR_0RUNE_GREAT,GetLocStr(STR_0RUNE_GREAT)},
				{STR_0RUNE_GREATAXE,GetLocStr(STR_0RUNE_GREATAXE)},
				{STR_0RUNE_GREATHAMMER,GetLocStr(STR_0RUNE_GREATHAMMER)},
				{STR_0RUNE_GREATSWORD,GetLocStr(STR_0RUNE_GREATSWORD)},
				{STR_0RUNE_GREAVES,GetLocStr(STR_0RUNE_GREAVES)},
				{STR_0RUNE_GUARDIAN,GetLocStr(STR_0RUNE_GUARDIAN)},
				{STR_0RUNE_GUILTLESS,GetLocStr(STR_0RUNE_GUILTLESS)},
				{STR_0RUNE_HALBERD,GetLocStr(STR_0RUNE_HALBERD)},
				{STR_0RUNE_HAMMER,GetLocStr(STR_0RUNE_HAMMER)},
				{STR_0RUNE_HAUNT,GetLocStr(STR_0RUNE_HAUNT)},
				{STR_0RUNE_HAUNTED,GetLocStr(STR_0RUNE_HAUNTED)},
				{STR_0RUNE_HAUNTING,GetLocStr(STR_0RUNE_HAUNTING)},
				{STR_0RUNE_HAZEBURNT,GetLocStr(STR_0RUNE_HAZEBURNT)},
				{STR_0RUNE_HEAD,GetLocStr(STR_0RUNE_HEAD)},
				{STR_0RUNE_HEART,GetLocStr(STR_0RUNE_HEART)},
				{STR_0RUNE_HELM,GetLocStr(STR_0RUNE_HELM)},
				{STR_0RUNE_HELP,GetLocStr(STR_0RUNE_HELP)},
				{STR_0RUNE_HERE,GetLocStr(STR_0RUNE_HERE)},
				{STR_0RUNE_HOARD,GetLocStr(STR_0RUNE_HOARD)},
				{STR_0RUNE_HOLE,GetLocStr(STR_0RUNE_HOLE)},
				{STR_0RUNE_HOLY,GetLocStr(STR_0RUNE_HOLY)},
				{STR_0RUNE_HONOR,GetLocStr(STR_0RUNE_HONOR)},
				{STR_0RUNE_HOOK,GetLocStr(STR_0RUNE_HOOK)},
				{STR_0RUNE_HOPE,GetLocStr(STR_0RUNE_HOPE)},
				{STR_0RUNE_HOPEFUL,GetLocStr(STR_0RUNE_HOPEFUL)},
				{STR_0RUNE_HOPING,GetLocStr(STR_0RUNE_HOPING)},
				{STR_0RUNE_HORDE,GetLocStr(STR_0RUNE_HORDE)},
				{STR_0RUNE_HOW,GetLocStr(STR_0RUNE_HOW)},
				{STR_0RUNE_HUGE,GetLocStr(STR_0RUNE_HUGE)},
				{STR_0RUNE_HUMBLE,GetLocStr(STR_0RUNE_HUMBLE)},
				{STR_0RUNE_HUNT,GetLocStr(STR_0RUNE_HUNT)},
				{STR_0RUNE_HUNTED,GetLocStr(STR_0RUNE_HUNTED)},
				{STR_0RUNE_HUNTER,GetLocStr(STR_0RUNE_HUNTER)},
				{STR_0RUNE_HURT,GetLocStr(STR_0RUNE_HURT)},
				{STR_0RUNE_HURTING,GetLocStr(STR_0RUNE_HURTING)},
				{STR_0RUNE_ICE,GetLocStr(STR_0RUNE_ICE)},
				{STR_0RUNE_IGNORE,GetLocStr(STR_0RUNE_IGNORE)},
				{STR_0RUNE_IMPOSSIBLE,GetLocStr(STR_0RUNE_IMPOSSIBLE)},
				{STR_0RUNE_INQUISITOR,GetLocStr(STR_0RUNE_INQUISITOR)},
				{STR_0RUNE_INSANE,GetLocStr(STR_0RUNE_INSANE)},
				{STR_0RUNE_INSANITY,GetLocStr(STR_0RUNE_INSANITY)},
				{STR_0RUNE_INSIDE,GetLocStr(STR_0RUNE_INSIDE)},
				{STR_0RUNE_ITEM,GetLocStr(STR_0RUNE_ITEM)},
				{STR_0RUNE_JEST,GetLocStr(STR_0RUNE_JEST)},
				{STR_0RUNE_JUMP,GetLocStr(STR_0RUNE_JUMP)},
				{STR_0RUNE_KEEP,GetLocStr(STR_0RUNE_KEEP)},
				{STR_0RUNE_KEY,GetLocStr(STR_0RUNE_KEY)},
				{STR_0RUNE_KILL,GetLocStr(STR_0RUNE_KILL)},
				{STR_0RUNE_KILLING,GetLocStr(STR_0RUNE_KILLING)},
				{STR_0RUNE_KNIGHT,GetLocStr(STR_0RUNE_KNIGHT)},
				{STR_0RUNE_KNOW,GetLocStr(STR_0RUNE_KNOW)},
				{STR_0RUNE_LADDER,GetLocStr(STR_0RUNE_LADDER)},
				{STR_0RUNE_LIGHT,GetLocStr(STR_0RUNE_LIGHT)},
				{STR_0RUNE_LIGHTNING,GetLocStr(STR_0RUNE_LIGHTNING)},
				{STR_0RUNE_LISTEN,GetLocStr(STR_0RUNE_LISTEN)},
				{STR_0RUNE_LOOK,GetLocStr(STR_0RUNE_LOOK)},
				{STR_0RUNE_LOOT,GetLocStr(STR_0RUNE_LOOT)},
				{STR_0RUNE_LOST,GetLocStr(STR_0RUNE_LOST)},
				{STR_0RUNE_LOVE,GetLocStr(STR_0RUNE_LOVE)},
				{STR_0RUNE_LUCK,GetLocStr(STR_0RUNE_LUCK)},
				{STR_0RUNE_MACE,GetLocStr(STR_0RUNE_MACE)},
				{STR_0RUNE_MAGE,GetLocStr(STR_0RUNE_MAGE)},
				{STR_0RUNE_MAGEBANE,GetLocStr(STR_0RUNE_MAGEBANE)},
				{STR_0RUNE_MAGESALT,GetLocStr(STR_0RUNE_MAGESALT)},
				{STR_0RUNE_MAGIC,GetLocStr(STR_0RUNE_MAGIC)},
				{STR_0RUNE_MAGICAL,GetLocStr(STR_0RUNE_MAGICAL)},
				{STR_0RUNE_MAIM,GetLocStr(STR_0RUNE_MAIM)},
				{STR_0RUNE_MAIN,GetLocStr(STR_0RUNE_MAIN)},
				{STR_0RUNE_MANY,GetLocStr(STR_0RUNE_MANY)},
				{STR_0RUNE_MATERIALS,GetLocStr(STR_0RUNE_MATERIALS)},
				{STR_0RUNE_MECHANICAL,GetLocStr(STR_0RUNE_MECHANICAL)},
				{STR_0RUNE_MEET,GetLocStr(STR_0RUNE_MEET)},
				{STR_0RUNE_MELEE,GetLocStr(STR_0RUNE_MELEE)},
				{STR_0RUNE_MERCHANT,GetLocStr(STR_0RUNE_MERCHANT)},
				{STR_0RUNE_MESSAGE,GetLocStr(STR_0RUNE_MESSAGE)},
				{STR_0RUNE_MIRE,GetLocStr(STR_0RUNE_MIRE)},
				{STR_0RUNE_MONSTER,GetLocStr(STR_0RUNE_MONSTER)},
				{STR_0RUNE_MOON,GetLocStr(STR_0RUNE_MOON)},
				{STR_0RUNE_MUST,GetLocStr(STR_0RUNE_MUST)},
				{STR_0RUNE_MUSTER,GetLocStr(STR_0RUNE_MUSTER)},
				{STR_0RUNE_NEAR,GetLocStr(STR_0RUNE_NEAR)},
				{STR_0RUNE_NEED,GetLocStr(STR_0RUNE_NEED)},
				{STR_0RUNE_NEVER,GetLocStr(STR_0RUNE_NEVER)},
				{STR_0RUNE_NIGH,GetLocStr(STR_0RUNE_NIGH)},
				{STR_0RUNE_NIGHT,GetLocStr(STR_0RUNE_NIGHT)},
				{STR_0RUNE_NO,GetLocStr(STR_0RUNE_NO)},
				{STR_0RUNE_NOT,GetLocStr(STR_0RUNE_NOT)},
				{STR_0RUNE_NOW,GetLocStr(STR_0RUNE_NOW)},
				{STR_0RUNE_OF,GetLocStr(STR_0RUNE_OF)},
				{STR_0RUNE_OFF,GetLocStr(STR_0RUNE_OFF)},
				{STR_0RUNE_OLD,GetLocStr(STR_0RUNE_OLD)},
				{STR_0RUNE_ON,GetLocStr(STR_0RUNE_ON)},
				{STR_0RUNE_ONE,GetLocStr(STR_0RUNE_ONE)},
				{STR_0RUNE_OR,GetLocStr(STR_0RUNE_OR)},
				{STR_0RUNE_ORDER,GetLocStr(STR_0RUNE_ORDER)},
				{STR_0RUNE_OUT,GetLocStr(STR_0RUNE_OUT)},
				{STR_0RUNE_OUTSIDE,GetLocStr(STR_0RUNE_OUTSIDE)},
				{STR_0RUNE_OVER,GetLocStr(STR_0RUNE_OVER)},
				{STR_0RUNE_PAIN,GetLocStr(STR_0RUNE_PAIN)},
				{STR_0RUNE_PALADIN,GetLocStr(STR_0RUNE_PALADIN)},
				{STR_0RUNE_PERIOD,GetLocStr(STR_0RUNE_PERIOD)},
				{STR_0RUNE_PHYSICAL,GetLocStr(STR_0RUNE_PHYSICAL)},
				{STR_0RUNE_PIT,GetLocStr(STR_0RUNE_PIT)},
				{STR_0RUNE_PLACE,GetLocStr(STR_0RUNE_PLACE)},
				{STR_0RUNE_POISON,GetLocStr(STR_0RUNE_POISON)},
				{STR_0RUNE_POTION,GetLocStr(STR_0RUNE_POTION)},
				{STR_0RUNE_PRAISE,GetLocStr(STR_0RUNE_PRAISE)},
				{STR_0RUNE_PRAISED,GetLocStr(STR_0RUNE_PRAISED)},
				{STR_0RUNE_PRAY,GetLocStr(STR_0RUNE_PRAY)},
				{STR_0RUNE_PRAYER,GetLocStr(STR_0RUNE_PRAYER)},
				{STR_0RUNE_PRIDE,GetLocStr(STR_0RUNE_PRIDE)},
				{STR_0RUNE_PRIEST,GetLocStr(STR_0RUNE_PRIEST)},
				{STR_0RUNE_PROCEED,GetLocStr(STR_0RUNE_PROCEED)},
				{STR_0RUNE_PROTECT,GetLocStr(STR_0RUNE_PROTECT)},
				{STR_0RUNE_QUEST,GetLocStr(STR_0RUNE_QUEST)},
				{STR_0RUNE_QUESTION,GetLocStr(STR_0RUNE_QUESTION)},
				{STR_0RUNE_QUIT,GetLocStr(STR_0RUNE_QUIT)},
				{STR_0RUNE_QUITTING,GetLocStr(STR_0RUNE_QUITTING)},
				{STR_0RUNE_RANGED,GetLocStr(STR_0RUNE_RANGED)},
				{STR_0RUNE_RARE,GetLocStr(STR_0RUNE_RARE)},
				{STR_0RUNE_REMEMBER,GetLocStr(STR_0RUNE_REMEMBER)},
				{STR_0RUNE_REQUIRED,GetLocStr(STR_0RUNE_REQUIRED)},
				{STR_0RUNE_RETREAT,GetLocStr(STR_0RUNE_RETREAT)},
				{STR_0RUNE_RIGHT,GetLocStr(STR_0RUNE_RIGHT)},
				{STR_0RUNE_RING,GetLocStr(STR_0RUNE_RING)},
				{STR_0RUNE_ROLLING,GetLocStr(STR_0RUNE_ROLLING)},
				{STR_0RUNE_RUN,GetLocStr(STR_0RUNE_RUN)},
				{STR_0RUNE_RUNIC,GetLocStr(STR_0RUNE_RUNIC)},
				{STR_0RUNE_RUNNING,GetLocStr(STR_0RUNE_RUNNING)},
				{STR_0RUNE_SACRIFICE,GetLocStr(STR_0RUNE_SACRIFICE)},
				{STR_0RUNE_SACRILEGE,GetLocStr(STR_0RUNE_SACRILEGE)},
				{STR_0RUNE_SAD,GetLocStr(STR_0RUNE_SAD)},
				{STR_0RUNE_SADNESS,GetLocStr(STR_0RUNE_SADNESS)},
				{STR_0RUNE_SAFE,GetLocStr(STR_0RUNE_SAFE)},
				{STR_0RUNE_SALT,GetLocStr(STR_0RUNE_SALT)},
				{STR_0RUNE_SANCTUARY,GetLocStr(STR_0RUNE_SANCTUARY)},
				{STR_0RUNE_SCARED,GetLocStr(STR_0RUNE_SCARED)},
				{STR_0RUNE_SCARS,GetLocStr(STR_0RUNE_SCARS)},
				{STR_0RUNE_SCARY,GetLocStr(STR_0RUNE_SCARY)},
				{STR_0RUNE_SEARCH,GetLocStr(STR_0RUNE_SEARCH)},
				{STR_0RUNE_SECRET,GetLocStr(STR_0RUNE_SECRET)},
				{STR_0RUNE_SERIOUS,GetLocStr(STR_0RUNE_SERIOUS)},
				{STR_0RUNE_SHIELD,GetLocStr(STR_0RUNE_SHIELD)},
				{STR_0RUNE_SHIP,GetLocStr(STR_0RUNE_SHIP)},
				{STR_0RUNE_SHORTCUT,GetLocStr(STR_0RUNE_SHORTCUT)},
				{STR_0RUNE_SHRINE,GetLocStr(STR_0RUNE_SHRINE)},
				{STR_0RUNE_SIN,GetLocStr(STR_0RUNE_SIN)},
				{STR_0RUNE_SKY,GetLocStr(STR_0RUNE_SKY)},
				{STR_0RUNE_SLASH,GetLocStr(STR_0RUNE_SLASH)},
				{STR_0RUNE_SNEAK,GetLocStr(STR_0RUNE_SNEAK)},
				{STR_0RUNE_SOLDIER,GetLocStr(STR_0RUNE_SOLDIER)},
				{STR_0RUNE_SOUL,GetLocStr(STR_0RUNE_SOUL)},
				{STR_0RUNE_SPARK,GetLocStr(STR_0RUNE_SPARK)},
				{STR_0RUNE_SPEAK,GetLocStr(STR_0RUNE_SPEAK)},
				{STR_0RUNE_SPELL,GetLocStr(STR_0RUNE_SPELL)},
				{STR_0RUNE_SPELLMARKED,GetLocStr(STR_0RUNE_SPELLMARKED)},
				{STR_0RUNE_SPIRIT,GetLocStr(STR_0RUNE_SPIRIT)},
				{STR_0RUNE_STAFF,GetLocStr(STR_0RUNE_STAFF)},
				{STR_0RUNE_STAIRS,GetLocStr(STR_0RUNE_STAIRS)},
				{STR_0RUNE_STAR,GetLocStr(STR_0RUNE_STAR)},
				{STR_0RUNE_STONE,GetLocStr(STR_0RUNE_STONE)},
				{STR_0RUNE_SURPRISE,GetLocStr(STR_0RUNE_SURPRISE)},
				{STR_0RUNE_SURROUNDINGS,GetLocStr(STR_0RUNE_SURROUNDINGS)},
				{STR_0RUNE_SWORD,GetLocStr(STR_0RUNE_SWORD)},
				{STR_0RUNE_TERRAIN,GetLocStr(STR_0RUNE_TERRAIN)},
				{STR_0RUNE_TERRIFYING,GetLocStr(STR_0RUNE_TERRIFYING)},
				{STR_0RUNE_THERE,GetLocStr(STR_0RUNE_THERE)},
				{STR_0RUNE_THIEF,GetLocStr(STR_0RUNE_THIEF)},
				{STR_0RUNE_THIS,GetLocStr(STR_0RUNE_THIS)},
				{STR_0RUNE_THREE,GetLocStr(STR_0RUNE_THREE)},
				{STR_0RUNE_TIME,GetLocStr(STR_0RUNE_TIME)},
				{STR_0RUNE_TORTURE,GetLocStr(STR_0RUNE_TORTURE)},
				{STR_0RUNE_TOWER,GetLocStr(STR_0RUNE_TOWER)},
				{STR_0RUNE_TOXIC,GetLocStr(STR_0RUNE_TOXIC)},
				{STR_0RUNE_TRAP,GetLocStr(STR_0RUNE_TRAP)},
				{STR_0RUNE_TRAPPED,GetLocStr(STR_0RUNE_TRAPPED)},
				{STR_0RUNE_TRUST,GetLocStr(STR_0RUNE_TRUST)},
				{STR_0RUNE_TRY,GetLocStr(STR_0RUNE_TRY)},
				{STR_0RUNE_TRYING,GetLocStr(STR_0RUNE_TRYING)},
				{STR_0RUNE_TUNNEL,GetLocStr(STR_0RUNE_TUNNEL)},
				{STR_0RUNE_TWO,GetLocStr(STR_0RUNE_TWO)},
				{STR_0RUNE_UNDEAD,GetLocStr(STR_0RUNE_UNDEAD)},
				{STR_0RUNE_UNDER,GetLocStr(STR_0RUNE_UNDER)},
				{STR_0RUNE_UNITY,GetLocStr(STR_0RUNE_UNITY)},
				{STR_0RUNE_UP,GetLocStr(STR_0RUNE_UP)},
				{STR_0RUNE_USE,GetLocStr(STR_0RUNE_USE)},
				{STR_0RUNE_USING,GetLocStr(STR_0RUNE_USING)},
				{STR_0RUNE_VENOM,GetLocStr(STR_0RUNE_VENOM)},
				{STR_0RUNE_VERY,GetLocStr(STR_0RUNE_VERY)},
				{STR_0RUNE_VILLAGE,GetLocStr(STR_0RUNE_VILLAGE)},
				{STR_0RUNE_VILLAIN,GetLocStr(STR_0RUNE_VILLAIN)},
				{STR_0RUNE_VOID,GetLocStr(STR_0RUNE_VOID)},
				{STR_0RUNE_WARNING,GetLocStr(STR_0RUNE_WARNING)},
				{STR_0RUNE_WATER,GetLocStr(STR_0RUNE_WATER)},
				{STR_0RUNE_WAY,GetLocStr(STR_0RUNE_WAY)},
				{STR_0RUNE_WEAK,GetLocStr(STR_0RUNE_WEAK)},
				{STR_0RUNE_WEAKNESS,GetLocStr(STR_0RUNE_WEAKNESS)},
				{STR_0RUNE_WELCOME,GetLocStr(STR_0RUNE_WELCOME)},
				{STR_0RUNE_WEST,GetLocStr(STR_0RUNE_WEST)},
				{STR_0RUNE_WHAT,GetLocStr(STR_0RUNE_WHAT)},
				{STR_0RUNE_WHEN,GetLocStr(STR_0RUNE_WHEN)},
				{STR_0RUNE_WHERE,GetLocStr(STR_0RUNE_WHERE)},
				{STR_0RUNE_WHO,GetLocStr(STR_0RUNE_WHO)},
				{STR_0RUNE_WHY,GetLocStr(STR_0RUNE_WHY)},
				{STR_0RUNE_WIND,GetLocStr(STR_0RUNE_WIND)},
				{STR_0RUNE_WISH,GetLocStr(STR_0RUNE_WISH)},
				{STR_0RUNE_WONDERFUL,GetLocStr(STR_0RUNE_WONDERFUL)},
				{STR_0RUNE_WORTHLESS,GetLocStr(STR_0RUNE_WORTHLESS)},
				{STR_0RUNE_WRECKED,GetLocStr(STR_0RUNE_WRECKED)},
				{STR_0RUNE_YEARN,GetLocStr(STR_0RUNE_YEARN)},
				{STR_0RUNE_YES,GetLocStr(STR_0RUNE_YES)},
				{STR_0RUNE_YIELD,GetLocStr(STR_0RUNE_YIELD)},
				{STR_0RUNE_ZOO,GetLocStr(STR_0RUNE_ZOO)}
			};
		}

	}
}
