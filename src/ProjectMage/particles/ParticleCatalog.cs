/*
 * Builds one lookup table of particle kinds. Each public int constant names a slot, and Init
 * creates one instance per slot from the particle classes in the imported sub-namespaces, storing
 * it in the static particle array. Callers look up a kind by indexing particle with a constant, so
 * Init has to run before any lookup, and the constants have to match the slots Init fills. The
 * array and its instances are static and shared by every caller. PIN_AWAKE and ELEM_BURST are
 * offsets taken from MagicBuild and are not used as slots here.
 */
using ProjectMage.particles.particles;
using ProjectMage.particles.particles.debris;
using ProjectMage.particles.particles.dying;
using ProjectMage.particles.particles.hit;
using ProjectMage.particles.particles.magic;
using ProjectMage.particles.particles.map;
using ProjectMage.particles.particles.ranged;
using ProjectMage.particles.particles.items;
using ProjectMage.particles.particles.buff;
using ProjectMage.particles.particles.runic;
using ProjectMage.particles.particles.thresh;

namespace ProjectMage.particles {
    /// <summary>
    /// Every member is static and the class holds no per-instance state, so it serves only as a
    /// home for the table and its indexes.
    /// </summary>
    public class ParticleCatalog {
        /// <summary>
        /// Null until Init runs, after which it has TOTAL_PARTICLES slots. Each slot holds one
        /// object created in Init, so every lookup of the same constant returns that same shared
        /// instance.
        /// </summary>
        public static BaseParticle[] particle;

        /// <summary>
        /// Slot indexes start at 0 and rise by one with no gaps through 125, which lets them index
        /// particle directly. A skipped value would leave a slot null, and a repeated value would
        /// make two names share one object. Because these are const fields, callers compiled
        /// against them embed the numbers, so renumbering means rebuilding those callers.
        /// </summary>
        public const int SMOKE                    = 0;
        public const int FOOTSTEP                 = 1;
        public const int HIT                      = 2;
        public const int HIT_ARC                  = 3;
        public const int ARC_BIT                  = 4;
        public const int DYING_WISP               = 5;
        public const int DYING_NEGATIVE           = 6;     
        public const int BLOOD_ARC                = 7;
        public const int BLOOD_ARC_BIT            = 8;
        public const int BLOOD_SPATTER            = 9;
        public const int HIT_NUMBER               = 10;
        /// <summary>
        /// CRASH_FARM and CRASH_BIT take neighbouring slots, but Init assigns each name by its own
        /// value rather than as an offset from a neighbour, so adjacency is a naming habit, not
        /// something the table needs.
        /// </summary>
        public const int CRASH_FARM               = 11;
        public const int CRASH_BIT                = 12;
        /// <summary>
        /// MagicBuild, the class stored in this slot, also supplies AUX_SECOND_HAND, the value
        /// PIN_AWAKE and ELEM_BURST are set to below.
        /// </summary>
        public const int MAGIC_BUILD              = 13;
        public const int MAGIC_FLASH              = 14;
        public const int MAGIC_BIT                = 15;
        public const int MAGE_GORE                = 16;
        public const int RANGED                   = 17;
        public const int RANGED_TRAIL             = 18;
        public const int BLOOD                    = 19;
        public const int AURA_BIT                 = 20;
        public const int PICKUP                   = 21;
        public const int MAGIC_STREAM             = 22;
        /// <summary>
        /// MAGIC_BOMB_FARM and MAGIC_BOMB sit at 23 and 24, while MAGIC_BOMB_TRAIL is at 74, so the
        /// members of a named set are not always neighbouring indexes.
        /// </summary>
        public const int MAGIC_BOMB_FARM          = 23;
        public const int MAGIC_BOMB               = 24;
        public const int MAGE_HINT                = 25;
        /// <summary>
        /// MAGIC_AREA_FARM, _BIT and _TRAIL take three consecutive slots, 26 to 28. The blast,
        /// seeker, mega smash, column, nova and meteor sets keep the same farm, middle, trail order
        /// in consecutive slots.
        /// </summary>
        public const int MAGIC_AREA_FARM          = 26;
        public const int MAGIC_AREA_BIT           = 27;
        public const int MAGIC_AREA_TRAIL         = 28;
        public const int MAGE_BASE                = 29;
        public const int MAGIC_BLAST_FARM         = 30;
        public const int MAGIC_BLAST_BIT          = 31;
        public const int MAGIC_BLAST_TRAIL        = 32;
        public const int MAGIC_SEEKER_FARM        = 33;
        public const int MAGIC_SEEKER             = 34;
        public const int MAGIC_SEEKER_TRAIL       = 35;
        public const int MEGA_SMASH_FARM          = 36;
        public const int MEGA_SMASH_BIT           = 37;
        public const int MEGA_SMASH_TRAIL         = 38;
        public const int MAGIC_DEBUFF             = 39;
        public const int PORTAL_GLOW              = 40;
        public const int CHAOS_WISP               = 41;
        public const int SILVER                   = 42;
        public const int SILVER_TRAIL             = 43;
        public const int HARVEST_BIT              = 44;
        public const int HAZE_BURN                = 45;
        public const int RUNIC_BUILD              = 46;
        public const int RUNIC_BUILD_BIT          = 47;
        public const int RUNIC_ATTACK             = 48;
        public const int RUNIC_ATTACK_BIT         = 49;
        /// <summary>
        /// RUNIC_MAGIC_FARM and RUNIC_MAGIC_BIT are at 50 and 51, but RUNIC_MAGIC_PROJECTILE and
        /// RUNIC_MAGIC_TRAIL are at 67 and 68, and RUNIC_MAGIC_ORB_FARM is at 75.
        /// </summary>
        public const int RUNIC_MAGIC_FARM         = 50;
        public const int RUNIC_MAGIC_BIT          = 51;
        /// <summary>
        /// FIREBOMB maps to the class Firebomb, while FIREBOMB_BIT, FIREBOMB_DEBRIS and
        /// FIREBOMB_SPLASH map to FireBomb-spelled classes, so a class name can't be derived from
        /// its constant by casing alone.
        /// </summary>
        public const int FIREBOMB                 = 52;
        public const int FIREBOMB_BIT             = 53;
        public const int FIREBOMB_DEBRIS          = 54;
        public const int MAGIC_RANGED             = 55;
        public const int MAGIC_RANGED_TRAIL       = 56;
        public const int FACTION_SMOKE            = 57;
        /// <summary>
        /// MAGIC_WARP_TRAIL (58) comes before MAGIC_WARP_BIT (59), the reverse of the
        /// bit-then-trail order used by the sets above.
        /// </summary>
        public const int MAGIC_WARP_TRAIL         = 58;
        public const int MAGIC_WARP_BIT           = 59;
        public const int FACTION_HINT             = 60;
        public const int XP_WISP                  = 61;
        public const int ROT_WOOD_BIT             = 62;
        public const int REVIVE_FEATHER           = 63;
        public const int REVIVE_FEATHER_BIT       = 64;
        public const int HAZE_RITUAL              = 65;
        public const int REFRACT_TRICKLE          = 66;
        public const int RUNIC_MAGIC_PROJECTILE   = 67;
        public const int RUNIC_MAGIC_TRAIL        = 68;
        /// <summary>
        /// BUFF_EFFECT at 69 is the first buff-named kind; BUFF_PROC, BUFF_BEAM and BUFF_SHIELD
        /// come later at 113, 115 and 116.
        /// </summary>
        public const int BUFF_EFFECT              = 69;
        public const int CHAR_PARTICLE            = 70;
        public const int MAGIC_LOBBED             = 71;
        public const int MAGIC_LOBBED_BIT         = 72;
        public const int MAGIC_LOBBED_TRAIL       = 73;
        public const int MAGIC_BOMB_TRAIL         = 74;
        public const int RUNIC_MAGIC_ORB_FARM     = 75;
        public const int MAGE_DOOR                = 76;
        public const int BLOCK_SPARK              = 77;
        public const int RIPOSTE_GORE             = 78;
        public const int SMASH_BIT                = 79;
        public const int SMASH_DUST               = 80;
        public const int GRAPPLE_GLINT            = 81;
        public const int THROW_POTION             = 82;
        public const int THROW_POTION_BIT         = 83;
        public const int THROW_POTION_TRAIL       = 84;
        public const int QUICKPLAY_SEARCH_PARTICLE= 85;
        public const int QUICKPLAY_SEARCH_TRAIL   = 86;
        public const int QUICKPLAY_SEARCH_SUCCESS = 87;
        public const int MAGIC_COLUMN_FARM        = 88;
        public const int MAGIC_COLUMN_BIT         = 89;
        public const int MAGIC_COLUMN_TRAIL       = 90;
        public const int CHANNEL_POWDER           = 91;
        public const int CHANNEL_DOT              = 92;
        public const int FIREBOMB_SPLASH          = 93;
        public const int BOSS_GORE                = 94;
        public const int BURNER                   = 95;
        public const int CHAOS_GIFT_BIT           = 96;
        /// <summary>
        /// The thresh-named kinds are spread out at 97, 103 and 117 rather than kept together.
        /// </summary>
        public const int THRESH_BLOOD             = 97;
        public const int ETHER_VENT               = 98;
        public const int SLAM_BIT                 = 99;
        public const int MAGIC_NOVA_FARM          = 100;
        public const int MAGIC_NOVA               = 101;
        public const int MAGIC_NOVA_TRAIL         = 102;
        public const int THRESH_GORE              = 103;
        public const int REST_WISP                = 104;
        public const int SWAPPER                  = 105;
        public const int MAGIC_LASER              = 106;
        public const int LEVEL_UP_GLOWS           = 107;
        public const int WHIP_CRACK               = 108;
        public const int OUTRO_PARTICLE           = 109;
        public const int MAGIC_METEOR_FARM        = 110;
        public const int MAGIC_METEOR             = 111;
        public const int MAGIC_METEOR_TRAIL       = 112;
        public const int BUFF_PROC                = 113;
        public const int RUNIC_STREAM_SOURCE      = 114;
        public const int BUFF_BEAM                = 115;
        public const int BUFF_SHIELD              = 116;
        public const int THRESH_TRAIL             = 117;
        /// <summary>
        /// RUNIC_RUNE (118) precedes RUNIC_RUNE_FARM (119), the reverse of the farm-first order of
        /// the other sets.
        /// </summary>
        public const int RUNIC_RUNE               = 118;
        public const int RUNIC_RUNE_FARM          = 119;
        /// <summary>
        /// BREATH, BREATH_TRAIL and BREATH_SPIT take 120 to 122, a set whose third member is a spit
        /// rather than a farm or bit.
        /// </summary>
        public const int BREATH                   = 120;
        public const int BREATH_TRAIL             = 121;
        public const int BREATH_SPIT              = 122;
        /// <summary>
        /// MAGIC_HIT_ARC (123) comes before MAGIC_HIT (124), whereas HIT and HIT_ARC run the other
        /// way at 2 and 3.
        /// </summary>
        public const int MAGIC_HIT_ARC            = 123;
        public const int MAGIC_HIT                = 124;
        /// <summary>
        /// MAGIC_SLASH_BIT holds the highest index, 125, and TOTAL_PARTICLES must stay one above
        /// whichever constant is highest.
        /// </summary>
        public const int MAGIC_SLASH_BIT          = 125;

        /// <summary>
        /// Sizes the array in Init as the highest index plus one (125 + 1 = 126). A new kind takes
        /// 126 as its index, this becomes 127, and Init gains a matching assignment. Without the
        /// raise, indexing the new constant throws IndexOutOfRangeException.
        /// </summary>
        public const int TOTAL_PARTICLES = 126;

        /// <summary>
        /// Added to an element aux: a pin at or above PIN_AWAKE is awake, and ELEM_BURST picks the
        /// burst of the element. Both are MagicBuild's second-hand offset, which its variants are
        /// read modulo.
        /// </summary>
        public const int PIN_AWAKE = MagicBuild.AUX_SECOND_HAND;
        /// <summary>
        /// Equal to PIN_AWAKE by construction, so a change to MagicBuild.AUX_SECOND_HAND shifts
        /// both together and neither can be tuned on its own here.
        /// </summary>
        public const int ELEM_BURST = MagicBuild.AUX_SECOND_HAND;
        
        /// <summary>
        /// Must run before anything reads particle. It allocates a new array on each call, so
        /// calling it again replaces every instance in the table with a new one.
        /// </summary>
        public static void Init() {
            // The length comes from TOTAL_PARTICLES, and any slot Init doesn't assign stays null.
            particle = new BaseParticle[TOTAL_PARTICLES];

            // The 126 assignments follow constant order and use each constant exactly once, so all
            // slots from 0 through 125 are filled.
            particle[SMOKE] = new Smoke();
            particle[FOOTSTEP] = new FootStep();
            particle[HIT] = new Hit();
            particle[HIT_ARC] = new HitArc();
            particle[ARC_BIT] = new ArcBit();
			particle[DYING_WISP] = new DyingWisp();
			particle[DYING_NEGATIVE] = new DyingNegative();
            particle[BLOOD_ARC] = new BloodArc();
            particle[BLOOD_ARC_BIT] = new BloodArcBit();
            particle[BLOOD_SPATTER] = new BloodSpatter();
            particle[HIT_NUMBER] = new HitNumber();
            particle[CRASH_FARM] = new CrashFarm();
            particle[CRASH_BIT] = new CrashBit();
            particle[MAGIC_BUILD] = new MagicBuild();
            particle[MAGIC_FLASH] = new MagicFlash();
            particle[MAGIC_BIT] = new MagicBit();
            particle[MAGE_GORE] = new MageGore();
            particle[RANGED] = new Ranged();
            particle[RANGED_TRAIL] = new RangedTrail();
            particle[BLOOD] = new Blood();
            particle[AURA_BIT] = new AuraBit();
            particle[PICKUP] = new Pickup();
            particle[MAGIC_STREAM] = new MagicStream();
            particle[MAGIC_BOMB_FARM] = new MagicBombFarm();
            particle[MAGIC_BOMB] = new MagicBomb();
            particle[MAGE_HINT] = new MageHint();
            particle[MAGIC_AREA_FARM] = new MagicAreaFarm();
            particle[MAGIC_AREA_BIT] = new MagicAreaBit();
            particle[MAGIC_AREA_TRAIL] = new MagicAreaTrail();
            particle[MAGE_BASE] = new MageBase();
            particle[MAGIC_BLAST_FARM] = new MagicBlastFarm();
            particle[MAGIC_BLAST_BIT] = new MagicBlastBit();
            particle[MAGIC_BLAST_TRAIL] = new MagicBlastTrail();
            particle[MAGIC_SEEKER_FARM] = new MagicSeekerFarm();
            particle[MAGIC_SEEKER] = new MagicSeeker();
            particle[MAGIC_SEEKER_TRAIL] = new MagicSeekerTrail();
            particle[MEGA_SMASH_FARM] = new MegaSmashFarm();
            particle[MEGA_SMASH_BIT] = new MegaSmashBit();
            particle[MEGA_SMASH_TRAIL] = new MegaSmashTrail();
            particle[MAGIC_DEBUFF] = new MagicDebuff();
            particle[PORTAL_GLOW] = new PortalGlow();
            particle[CHAOS_WISP] = new ChaosWisp();
            particle[SILVER] = new Silver();
            particle[SILVER_TRAIL] = new SilverTrail();
            particle[HARVEST_BIT] = new HarvestBit();
            particle[HAZE_BURN] = new HazeBurn();
            particle[RUNIC_BUILD] = new RunicBuild();
            particle[RUNIC_BUILD_BIT] = new RunicBuildBit();
            particle[RUNIC_ATTACK] = new RunicAttack();
            particle[RUNIC_ATTACK_BIT] = new RunicAttackBit();
            particle[RUNIC_MAGIC_FARM] = new RunicMagicFarm();
            particle[RUNIC_MAGIC_BIT] = new RunicMagicBit();
            particle[FIREBOMB] = new Firebomb();
            particle[FIREBOMB_BIT] = new FireBombBit();
            particle[FIREBOMB_DEBRIS] = new FireBombDebris();
            particle[MAGIC_RANGED] = new MagicRanged();
            particle[MAGIC_RANGED_TRAIL] = new MagicRangedTrail();
            particle[FACTION_SMOKE] = new FactionSmoke();
            particle[MAGIC_WARP_TRAIL] = new MagicWarpTrail();
            particle[MAGIC_WARP_BIT] = new MagicWarpBit();
            particle[FACTION_HINT] = new FactionHint();
            particle[XP_WISP] = new XPWisp();
            particle[ROT_WOOD_BIT] = new RotWoodBit();
            particle[REVIVE_FEATHER] = new ReviveFeather();
            particle[REVIVE_FEATHER_BIT] = new ReviveFeatherBit();
            particle[HAZE_RITUAL] = new HazeRitual();
            particle[REFRACT_TRICKLE] = new RefractTrickle();
            particle[RUNIC_MAGIC_PROJECTILE] = new RunicMagicProjectile();
            particle[RUNIC_MAGIC_TRAIL] = new RunicMagicTrail();
            particle[BUFF_EFFECT] = new BuffEffect();
            particle[CHAR_PARTICLE] = new CharParticle();
            particle[MAGIC_LOBBED] = new MagicLobbed();
            particle[MAGIC_LOBBED_BIT] = new MagicLobbedBit();
            particle[MAGIC_LOBBED_TRAIL] = new MagicLobbedTrail();
            particle[MAGIC_BOMB_TRAIL] = new MagicBombTrail();
            particle[RUNIC_MAGIC_ORB_FARM] = new RunicMagicOrbFarm();
            particle[MAGE_DOOR] = new MageDoor();
            particle[BLOCK_SPARK] = new BlockSpark();
            particle[RIPOSTE_GORE] = new RiposteGore();
            // Smashbit, and Slambit further down, use a lowercase b, unlike MagicBit or CrashBit;
            // the constants SMASH_BIT and SLAM_BIT don't show that difference.
            particle[SMASH_BIT] = new Smashbit();
            particle[SMASH_DUST] = new SmashDust();
            particle[GRAPPLE_GLINT] = new GrappleGlint();
            particle[THROW_POTION] = new ThrowPotion();
            particle[THROW_POTION_BIT] = new ThrowPotionBit();
            particle[THROW_POTION_TRAIL] = new ThrowPotionTrail();
            particle[QUICKPLAY_SEARCH_PARTICLE] = new QuickplaySearchParticle();
            particle[QUICKPLAY_SEARCH_TRAIL] = new QuickplaySearchTrail();
            particle[QUICKPLAY_SEARCH_SUCCESS] = new QuickplaySearchSuccess();
            particle[MAGIC_COLUMN_FARM] = new MagicColumnFarm();
            particle[MAGIC_COLUMN_BIT] = new MagicColumnBit();
            particle[MAGIC_COLUMN_TRAIL] = new MagicColumnTrail();
            particle[CHANNEL_POWDER] = new ChannelPowder();
            particle[CHANNEL_DOT] = new ChannelDot();
            particle[FIREBOMB_SPLASH] = new FireBombSplash();
            particle[BOSS_GORE] = new BossGore();
            particle[BURNER] = new Burner();
            particle[CHAOS_GIFT_BIT] = new ChaosGiftBit();
            particle[THRESH_BLOOD] = new ThreshBlood();
            particle[ETHER_VENT] = new EtherVent();
            particle[SLAM_BIT] = new Slambit();
            particle[MAGIC_NOVA_FARM] = new MagicNovaFarm();
            particle[MAGIC_NOVA] = new MagicNova();
            particle[MAGIC_NOVA_TRAIL] = new MagicNovaTrail();
            particle[THRESH_GORE] = new ThreshGore();
            particle[REST_WISP] = new RestWisp();
            particle[SWAPPER] = new Swapper();
            particle[MAGIC_LASER] = new MagicLaser();
            particle[LEVEL_UP_GLOWS] = new LevelUpGlows();
            particle[WHIP_CRACK] = new WhipCrack();
            particle[OUTRO_PARTICLE] = new OutroParticle();
            particle[MAGIC_METEOR_FARM] = new MagicMeteorFarm();
            particle[MAGIC_METEOR] = new MagicMeteor();
            particle[MAGIC_METEOR_TRAIL] = new MagicMeteorTrail();
            particle[BUFF_PROC] = new BuffProc();
            particle[RUNIC_STREAM_SOURCE] = new RunicStreamSource();
            particle[BUFF_BEAM] = new BuffBeam();
            particle[BUFF_SHIELD] = new BuffShield();
            particle[THRESH_TRAIL] = new ThreshTrail();
            particle[RUNIC_RUNE] = new RunicRune();
            particle[RUNIC_RUNE_FARM] = new RunicRuneFarm();
            particle[BREATH] = new Breath();
            particle[BREATH_TRAIL] = new BreathTrail();
            particle[BREATH_SPIT] = new BreathSpit();
            particle[MAGIC_HIT_ARC] = new MagicHitArc();
            particle[MAGIC_HIT] = new MagicHit();
            // This last assignment fills slot 125, which is TOTAL_PARTICLES - 1. The number of
            // assignments here must equal TOTAL_PARTICLES for no slot to be left null.
            particle[MAGIC_SLASH_BIT] = new MagicSlashBit();
        }
    }
}
