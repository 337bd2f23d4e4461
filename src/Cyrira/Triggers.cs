/*
 * Gives each trigger kind a fixed integer id from 0 to 113 and a display name, and computes points
 * along a rotated arc. TOTAL_TRIGGERS is the count of ids. The names array holds one string per
 * id, in the same order as the constants, so a trigger id can be used directly as the index into
 * names. GetArcPoint is separate from the ids. It maps a progress value onto a half-circle of base
 * radius 52, scaled by scale, rotated by rotation and placed at loc. The flip flag mirrors that
 * arc across its local vertical axis.
 */
using System;
using Common;

namespace Cyrira
{
    public class Triggers
    {
        /// <summary>
        /// Ids are consecutive with no gaps, and the names array relies on that because each id is
        /// read as an array index.
        /// </summary>
        public const int TRIGGER_STEP = 0;
        public const int TRIGGER_SLASH_FORE = 1;
        public const int TRIGGER_SLASH_BACK = 2;
        public const int TRIGGER_SLASH_SLAM = 3;
        public const int TRIGGER_SLASH_UPPER = 4;
        public const int TRIGGER_SLASH_BLAST = 5;
        public const int TRIGGER_SLASH_STAB = 6;
        public const int TRIGGER_SLASH_BIT = 7;
        public const int TRIGGER_SLASH_MEGABIT = 8;
        public const int TRIGGER_ITEM = 9;
        public const int TRIGGER_CRASH = 10;
        public const int TRIGGER_BIG_CRASH = 11;
        public const int TRIGGER_MAGIC_BUILD = 12;
        public const int TRIGGER_MAGIC_ATK_STREAM = 13;
        public const int TRIGGER_MAGIC_ATK_BLAST = 14;
        public const int TRIGGER_MAGIC_ATK_SEEKER = 15;
        public const int TRIGGER_MAGIC_FLASH = 16;
        public const int TRIGGER_MAGIC_ATK_AREA = 17;
        public const int TRIGGER_MAGIC_ATK_BOMBS = 18;
        public const int TRIGGER_MAGIC_BUILD_2 = 19;
        public const int TRIGGER_BACK_CRASH = 20;
        public const int TRIGGER_MAGE_STAB_BLAST = 21;
        public const int TRIGGER_MAGE_STAB_BLEED = 22;
        public const int TRIGGER_MAGE_HEART_CRUSH = 23;
        public const int TRIGGER_MAGE_HEART_RIP = 24;
        public const int TRIGGER_MAGE_HEART_DRIP = 25;
        public const int TRIGGER_ARROW = 26;
        public const int TRIGGER_AURA_FARM = 27;
        public const int TRIGGER_SLASH_FALLING = 28;
        public const int TRIGGER_SLASH_MEGASTAB = 29;
        public const int TRIGGER_MEGA_SMASH = 30;
        public const int TRIGGER_MEGA_SMASH_SMALL = 31;
        public const int TRIGGER_MEGA_SMASH_FORWARD = 32;
        public const int TRIGGER_PICKUP = 33;
        public const int TRIGGER_MINE_DUST = 34;
        public const int TRIGGER_MINE_CRASH = 35;
        public const int TRIGGER_PLANT = 36;
        public const int TRIGGER_GRAB = 37;
        public const int TRIGGER_BLOOD = 38;
        public const int TRIGGER_RUNIC_BUILD = 39;
        public const int TRIGGER_RUNIC_ATTACK = 40;
        public const int TRIGGER_CROSSBOW = 41;
        public const int TRIGGER_THROW_DAGGERS = 42;
        public const int TRIGGER_FLINTLOCK = 43;
        public const int TRIGGER_ARBALEST = 44;
        public const int TRIGGER_RIFLE = 45;
        public const int TRIGGER_MAGIC_RANGED = 46;
        public const int TRIGGER_PICKUP_GLOW = 47;
        public const int TRIGGER_MAGIC_BUILD_NONCONTINUOUS = 48;
        public const int TRIGGER_THROWING_AXE = 49;
        public const int TRIGGER_MAGIC_LOBBED = 50;
        public const int TRIGGER_CROOKED_JAVELIN = 51;
        public const int TRIGGER_MAGE_DOOR = 52;
        public const int TRIGGER_RIPOSTE_HIT = 53;
        public const int TRIGGER_RIPOSTE_FINAL = 54;
        public const int TRIGGER_RIPOSTE_BLEED = 55;
        public const int TRIGGER_ROLL_HIT = 56;
        public const int TRIGGER_ZIP_ACTIVATE = 57;
        public const int TRIGGER_CROOKED_DAGGER = 58;
        public const int TRIGGER_GREEN_POTION = 59;
        public const int TRIGGER_RED_POTION = 60;
        public const int TRIGGER_SPECIAL_SUMMON = 61;
        public const int TRIGGER_MOONSTONE = 62;
        public const int TRIGGER_CANDLE = 63;
        public const int TRIGGER_PAGE = 64;
        public const int TRIGGER_MAGIC_ATK_COLUMN = 65;
        public const int TRIGGER_MAGIC_ATK_LASER = 66;
        public const int TRIGGER_CHANNEL_POWDER = 67;
        public const int TRIGGER_CHANNEL_BLAST = 68;
        public const int TRIGGER_RESTORE_REVIVE = 69;
        public const int TRIGGER_CHECKPOINT = 70;
        public const int TRIGGER_CENSER = 71;
        public const int TRIGGER_INCENSE_SMOKE = 72;
        public const int TRIGGER_SNUFF = 73;
        public const int TRIGGER_INCENSE_RESET = 74;
        public const int TRIGGER_LITTLE_STEP = 75;
        public const int TRIGGER_BACK_BACK_CRASH = 76;
        public const int TRIGGER_BLOWGUN = 77;
        public const int TRIGGER_MAGIC_STREAM_NONCONTINUOUS = 78;
        public const int TRIGGER_RANGED_THROW = 79;
        public const int TRIGGER_MESSAGE_POST = 80;
        public const int TRIGGER_DROPGIFT_GOOD = 81;
        public const int TRIGGER_DROPGIFT_BAD = 82;
        public const int TRIGGER_LEAVE_DROPGIFT = 83;
        public const int TRIGGER_DROPGIFT_PRIZE = 84;
        public const int TRIGGER_MESSAGE_POST_BASE = 85;
        public const int TRIGGER_DROPGIFT_HARM = 86;
        public const int TRIGGER_DROPGIFT_LEECH = 87;
        public const int TRIGGER_EXPLODE = 88;
        public const int TRIGGER_LIL_BACK_CRASH = 89;
        public const int TRIGGER_LIL_BACK_BACK_CRASH = 90;
        public const int TRIGGER_LIL_CHECKPOINT = 91;
        public const int TRIGGER_MAGIC_ATK_NOVA = 92;
        public const int TRIGGER_SWAPPER = 93;
        public const int TRIGGER_SWAP_DEST = 94;
        public const int TRIGGER_WHIP_CRACK = 95;
        public const int TRIGGER_FOCUS_CAMERA = 96;
        public const int TRIGGER_MAGIC_ATK_METEORS = 97;
        public const int TRIGGER_SMOKE = 98;
        public const int TRIGGER_BUFF_BEAM = 99;
        public const int TRIGGER_GRAPPLE_DAGGER = 100;
        public const int TRIGGER_SLASH_KNOCKBACK = 101;
        public const int TRIGGER_SLASH_KNOCKBIT = 102;
        public const int TRIGGER_DIGBIT = 103;
        public const int TRIGGER_LADDERSTEP = 104;
        public const int TRIGGER_MESSIAH_GRAPPLE_HIT = 105;
        public const int TRIGGER_MESSIAH_GRAPPLE_PULL = 106;
        public const int TRIGGER_BURNER_SMOKE = 107;
        public const int TRIGGER_BURNER_BURST = 108;
        public const int TRIGGER_BREATH = 109;
        public const int TRIGGER_START_BREATH = 110;
        public const int TRIGGER_CREATE_POT = 111;
        public const int TRIGGER_PICKUP_POT = 112;
        public const int TRIGGER_CHECKPOINT_FLAME = 113;
        /// <summary>
        /// This is one past the highest id and equals the length of names. A new trigger needs the
        /// next id, a matching entry appended to names and this value raised by one. Otherwise an
        /// index drawn from the constants can run past the end of the array or pick up the wrong
        /// name.
        /// </summary>
        public const int TOTAL_TRIGGERS = 114;


        /// <summary>
        /// Order matters: entry i is the label for the trigger whose constant equals i. For
        /// example, index 30 gives "Megasmash" for TRIGGER_MEGA_SMASH.
        /// </summary>
        public static string[] names = new string[]{
		"Step",
		"Slash Fore",
		"Slash Back",
		"Slash Slam",
		"Slash Upper",
		"Slash Blast",
		"Slash Stab",
		"Slash Bit",
		"Slash Megabit",
		"Item",
		"Crash",
		"Big Crash",
		"Magic Build",
		"Magic Atk Stream",
		"Magic Atk Blast",
		"Magic Atk Seeker",
		"Magic Flash",
		"Magic Atk Area",
		"Magic Atk Bombs",
		"Magic Build 2",
		"Back Crash",
		"Mage Stab Blast",
		"Mage Stab Bleed",
		"Mage Heart Crush",
		"Mage Heart Rip",
		"Mage Heart Drip",
		"Arrow",
		"Aura Farm",
		"Slash Falling",
		"Slash Megastab",
		"Megasmash",
		"Megasmash Short",
		"Megasmash Forward",
		"Pickup",
		"Mine Dust",
		"Mine Crash",
		"Plant",
		"Grab",
		"Blood",
		"Runic Build",
		"Runic Atk",
		"Crossbow",
		"Throw Daggers",
		"Flintlock",
		"Arbalest",
		"Rifle",
		"Magic Ranged",
		"Pickup Glow",
		"Magic Build Noncontinuous",
		"Throwing Axe",
		"Magic Lobbed",
		"Crooked Javelin",
		"Mage Door",
		"Riposte Hit",
		"Riposte Final",
		"Riposte Bleed",
		"Roll Hit",
		"Zip Activate",
		"Crooked Dagger",
		"Green Potion",
		"Red Potion",
		"Special Summon",
		"Moon Stone",
		"Candle",
		"Page",
		"Magic Atk Column",
		"Magic Atk Laser",
		"Channel Powder",
		"Channel Blast",
		"Restore Revive",
		"Checkpoint",
		"Censer",
		"Incense Smoke",
		"Snuff",
		"Incense Reset",
		"Little Step",
		"Back-Back Crash",
		"Blowgun",
		"Magic Stream Noncontinuous",
		"Ranged Throw",
		"Message Post",
		"Dropgift (Good)",
		"Dropgift (Bad)",
		"Leave Dropgift",
		"Dropgift Prize",
		"Message Post Base",
		"Dropgift Harm",
		"Dropgift Leech",
		"Explode",
		"Lil back crash",
		"Lil back back crash",
		"Lil checkpoint",
		"Magic Atk Nova",
		"Swapper",
		"Swap Dest",
		"Whip Crack",
		"Focus Camera",
		"Magic Atk Meteors",
		"Smoke",
		"Buff Beam",
		"Grapple Dagger",
		"Slash Knockback",
		"Slash Knockbit",
		"Digbit",
		"Ladder Step",
		"Messiah Grapple Hit",
		"Messiah Grapple Pull",
		"Burner Smoke",
		"Burner Burst",
		"Breath",
		"Start Breath",
		"Create Pot",
		"Pickup Pot",
		"Checkpoint Flame"
	};

        /// <summary>
        /// Returns loc plus an offset that lies on an arc, with prog as the position along it. A
        /// prog range of 0 to 1 covers a half turn (pi radians). rotation is in radians because it
        /// goes straight into Math.Cos and Math.Sin.
        /// </summary>
        public static Vector2 GetArcPoint(Vector2 loc, float rotation, Vector2 scale, bool flip, float prog)
        {
            // Starts from loc so the arc offset computed below is added to this location.
            Vector2 result = loc;

            // The two branches give mirror images. With flip the angle is (prog - 0.45) * pi, and
            // without it the angle is pi minus that same amount. Because cos(pi - a) = -cos a and
            // sin(pi - a) = sin a, only the local X component changes sign.
            if (flip)
            {
                // Flipped sweep: prog 0 gives -0.45 pi, about (0.156, -0.988) on the unit circle,
                // and prog 1 gives 0.55 pi, about (-0.156, 0.988). The angle rises as prog grows.
                prog -= 0.45f;
            }
            else
            {
                // Unflipped sweep: prog 0 gives 1.45 pi, about (-0.156, -0.988), and prog 1 gives
                // 0.45 pi, about (0.156, 0.988). The angle falls as prog grows, so the motion runs
                // the opposite way round from the flipped case.
                prog = 1.45f - prog;
            }

            // Turns the adjusted progress into radians. A full unit of prog is half a circle.
            float radians = prog * (float)Math.PI;
            // Builds the unrotated arc point on a circle of radius 52, multiplied by scale. At
            // prog 0.5 unflipped, the angle is 0.95 pi and the point is about (-0.988, 0.156) *
            // scale * 52.
            Vector2 point = new Vector2((float)Math.Cos(radians), (float)Math.Sin(radians)) * scale * 52f;

            // Rotates the local point by rotation. point.X runs along the direction (cos r, sin r)
            // and point.Y along the perpendicular (cos(r + pi/2), sin(r + pi/2)). With r = 0 the
            // point is unchanged. With r = pi/2, (x, y) becomes (-y, x).
            Vector2 rotPoint = new Vector2((float)Math.Cos(rotation), (float)Math.Sin(rotation)) * point.X + new Vector2((float)Math.Cos((rotation + (float)(Math.PI * 0.5))), (float)Math.Sin((rotation + (float)(Math.PI * 0.5)))) * point.Y;

            // The rotated offset is applied last, so loc is the centre of the arc.
            result += rotPoint;

            return result;
        }
    }
}
