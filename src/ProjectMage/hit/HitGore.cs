/*
 * Spawns particle bursts for hits, stabs, slams, spatter and deaths by pushing particles into
 * ParticleManager, adding sounds, blasts and camera zoom bumps for the heavier block values in
 * MakeSparks. Bludgeon levels 0 to 3 map to short slow times through GetBludgeonSlowTime. All the
 * effect methods draw from one static Rand, so every call advances the same random sequence. The
 * ConfigMgr.blood flag switches between blood particles and back-refract particles, and targets
 * whose monster definition is a dummy get no gore.
 */
namespace ProjectMage.hit
{
    using System;
    using Common;
    using ProjectMage.character;
    using ProjectMage.config;
    using ProjectMage.particles;
    using ProjectMage.sfx;
    using Bestiary.monsters;
    using ProjectMage.director;

    public class HitGore
    {
        /// <summary>
        /// Static, so it is shared by every HitGore instance rather than seeded per object.
        /// </summary>
        private static Rand Rand = new Rand();

        /// <summary>
        /// Levels are ordered by strength; MakeSparks reuses BLUDGEON_MEGA as a block value and
        /// also handles 4 and 5 above this range.
        /// </summary>
        public const int BLUDGEON_NONE = 0;
        public const int BLUDGEON_PARTIAL = 1;
        public const int BLUDGEON_FULL = 2;
        public const int BLUDGEON_MEGA = 3;

        public const float BLUDGEON_PARTIAL_TIME = 0.05f;
        public const float BLUDGEON_FULL_TIME = 0.1f;
        public const float BLUDGEON_MEGA_TIME = 0.15f;
        /// <summary>
        /// Used by MakeSparks as the blast time for block values 4 and 5.
        /// </summary>
        public const float BLUDGEON_MAGE_TIME = 0.25f;
        public const float BLUDGEON_BOSS_TIME = 2f;

        /// <summary>
        /// BLUDGEON_NONE and any unlisted value, including 4, 5 or negatives, fall through and
        /// return 0.
        /// </summary>
        public static float GetBludgeonSlowTime(int bludgeon)
        {
            float value = 0f;

            switch (bludgeon)
            {
                case BLUDGEON_PARTIAL:
                    value = BLUDGEON_PARTIAL_TIME;
                    break;
                case BLUDGEON_FULL:
                    value = BLUDGEON_FULL_TIME;
                    break;
                case BLUDGEON_MEGA:
                    value = BLUDGEON_MEGA_TIME;
                    break;
            }

            return value;
        }

        /// <summary>
        /// Block values 4 and 5 play thunder with a mage-time blast and a 0.5 zoom bump, MEGA plays
        /// bass with a mega-time blast and a 0.3 bump, and any other value only makes sparks; targ
        /// is read in those three cases, so it must be non-null there.
        /// </summary>
        internal void MakeSparks(Particle p, Character targ, int block)
        {
            Vector2 traj = p.traj;
            Vector2 loc = p.loc;
            int owner = p.owner;

            switch (block)
            {
                case 5:
                    Sound.PlaySnd(Sound.sfxIdx, "thunder", loc, false, -1);
                    BlastMgr.SetBlast(p.loc, HitGore.BLUDGEON_MAGE_TIME, 0.5f);
                    // Only player-controlled characters (playerIdx above -1) have a camera to
                    // bump.
                    if (targ.playerIdx > -1)
                        targ.GetPlayer().camMgr.ZoomBump(0.5f);
                    break;
                case 4:
                    Sound.PlaySnd(Sound.sfxIdx, "thunder", loc, false, -1);
                    BlastMgr.SetBlast(p.loc, HitGore.BLUDGEON_MAGE_TIME, 0.5f);
                    if (targ.playerIdx > -1)
                        targ.GetPlayer().camMgr.ZoomBump(0.5f);
                    break;
                case HitGore.BLUDGEON_MEGA:
                    Sound.PlaySnd(Sound.sfxIdx, "bass", loc, false, -1);
                    BlastMgr.SetBlast(p.loc, HitGore.BLUDGEON_MEGA_TIME, 0.5f);
                    if (targ.playerIdx > -1)
                        targ.GetPlayer().camMgr.ZoomBump(0.3f);
                    break;
            }

            // A zero trajectory would give no angle, so the fractional part of loc supplies a
            // direction, e.g. loc (10.8, 4.25) gives traj (0.3, 0.25).
            if (traj.X == 0 && traj.Y == 0)
            {
                traj.X = loc.X - (int)loc.X - 0.5f;
                traj.Y = (loc.Y - (int)loc.Y) * 1f;
            }

            float angle = Trig.GetAngle(default(Vector2), traj);
            // Ten fast sparks spread up to one radian either side of the angle at speed 500 to
            // 2000; for blocks 4, 5 and MEGA each also gets a slow 10 to 15 speed particle whose
            // seventh argument differs (1, 3, 2).
            for (int i = 0; i < 10; i++)
            {
                float spangle = angle + Rand.GetRandomFloat(-1, 1);
                ParticleManager.AddAdditiveParticle(77, loc, new Vector2((float)Math.Cos(spangle), (float)Math.Sin(spangle)) * Rand.GetRandomFloat(500, 2000), 1, spangle, -1, 0, owner);
                switch (block)
                {
                    case 5:
                        spangle = angle + Rand.GetRandomFloat(-1, 1);
                        ParticleManager.AddAdditiveParticle(77, loc, new Vector2((float)Math.Cos(spangle), (float)Math.Sin(spangle)) * Rand.GetRandomFloat(10, 15), 1, spangle, -1, 3, owner);
                        break;
                    case 4:
                        spangle = angle + Rand.GetRandomFloat(-1, 1);
                        ParticleManager.AddAdditiveParticle(77, loc, new Vector2((float)Math.Cos(spangle), (float)Math.Sin(spangle)) * Rand.GetRandomFloat(10, 15), 1, spangle, -1, 1, owner);
                        break;
                    case HitGore.BLUDGEON_MEGA:
                        spangle = angle + Rand.GetRandomFloat(-1, 1);
                        ParticleManager.AddAdditiveParticle(77, loc, new Vector2((float)Math.Cos(spangle), (float)Math.Sin(spangle)) * Rand.GetRandomFloat(10, 15), 1, spangle, -1, 2, owner);
                        break;
                }
            }
        }

        /// <summary>
        /// Both targ and p are read, and only a dead target (hp at or below 0) with blood enabled
        /// gets the two particles.
        /// </summary>
        internal void MakeDeathSpatter(Character targ, Particle p)
        {
            if (targ != null && MonsterCatalog.monsterDef[targ.monsterIdx].gameMonster.dummy)
                return;

            if (ProjectMage.config.ConfigMgr.blood)
            {
                if (targ != null && targ.hp <= 0)
                {
                    for (int i = 0; i < 2; i++)
                    {
                        // Thrown at 2000 horizontally toward the side of p.traj.X, with zero or
                        // negative X counting as left, plus jitter of up to 800 sideways and up to
                        // 1000 upward.
                        ParticleManager.AddThreshParticle(117, new Vector2(targ.loc.X, p.loc.Y), new Vector2((p.traj.X > 0 ? 1 : -1) * 2000, 0) + Rand.GetRandomVec2(-800, 800, -1000, 0), 0, 0, -1, 0, p.owner);
                    }
                }
            }
        }

        internal void MakeStab(Vector2 loc, Vector2 traj, int owner, Character targ)
        {
            if (targ != null && MonsterCatalog.monsterDef[targ.monsterIdx].gameMonster.dummy)
                return;

            // Each of six passes adds particles 19 and 97 with blood on, or one back-refract
            // particle 19 instead.
            for (int i = 0; i < 6; i++)
            {
                if (ProjectMage.config.ConfigMgr.blood)
                {
                    ParticleManager.AddNormalParticle(19, loc, traj * Rand.GetRandomFloat(0.1f, 1f) + Rand.GetRandomVec2(-1, 1, -1, 1) * 100, Rand.GetRandomFloat(0.4f, 0.8f), 0, -1, 0, owner);
                    ParticleManager.AddThreshParticle(97, loc, traj * Rand.GetRandomVec2(0, 1, 0, 1) * 5, Rand.GetRandomFloat(0.3f, 0.5f), 0, -1, 1, owner);
                }
                else
                {
                    ParticleManager.AddBackRefractParticle(19, loc, traj * Rand.GetRandomFloat(0.1f, 1f) + Rand.GetRandomVec2(-1, 1, -1, 1) * 100, Rand.GetRandomFloat(0.5f, 0.9f), 0, -1, 2, owner);
                }
            }
        }

        internal void MakeSlam(Vector2 loc, int owner)
        {
            for (int i = 0; i < 16; i++)
            {
                // Sixteen evenly spaced base angles, 22.5 degrees apart, each jittered by up to
                // 0.2 radians.
                float angle = i / 16.0f * ((float)Math.PI * 2f);
                angle += Rand.GetRandomFloat(-0.2f, 0.2f);
                Vector2 slamDir = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
                // The first argument is 1 for directions with negative Y and 4 otherwise; the (1,
                // 0.5) factor halves vertical speed.
                ParticleManager.AddParticle(slamDir.Y < 0 ? 1 : 4, 99, loc, slamDir * Rand.GetRandomFloat(1400, 1600) * new Vector2(1, 0.5f), 1, 0, 0, 0, owner);
                // This jitter adds to the first one, so the outer ring can sit up to 0.4 radians
                // off the base angle.
                angle += Rand.GetRandomFloat(-0.2f, 0.2f);
                slamDir = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
                ParticleManager.AddParticle(slamDir.Y < 0 ? 1 : 4, 99, loc, slamDir * Rand.GetRandomFloat(2400, 2600) * new Vector2(1, 0.5f), 1, 0, 0, 1, owner);
            }
        }

        internal void MakeSpatter(Vector2 loc, Vector2 traj, int owner, Character targ)
        {
            if(targ != null)
            {
                MonsterDef md = MonsterCatalog.monsterDef[targ.monsterIdx];
                if (md.gameMonster.dummy)
                {
                    // A dummy gets one small puff at half its box height above its location, owned
                    // by targ.ID, and skips the spatter.
                    ParticleManager.AddNormalParticle(0, targ.loc + new Vector2(0, md.boxHeight * -0.5f), Rand.GetRandomVec2(-10, 10, -50, -10), 0.1f, 0, 0, 3, targ.ID);
                    return;
                }
            }
            for (int i = 0; i < 6; i++)
            {
                if (ProjectMage.config.ConfigMgr.blood)
                {
                    // Random scale is per axis, 0 to 1 each, so the spray direction skews away
                    // from traj as well as varying in speed.
                    ParticleManager.AddNormalParticle(9, loc, traj * Rand.GetRandomVec2(0, 1, 0, 1) * 500, Rand.GetRandomFloat(0.8f, 1.2f), 0, -1, 1, owner);
                    ParticleManager.AddThreshParticle(97, loc, traj * Rand.GetRandomVec2(0, 1, 0, 1) * 2500, Rand.GetRandomFloat(0.3f, 0.5f), 0, -1, 1, owner);
                }
                else
                {
                    ParticleManager.AddBackRefractParticle(9, loc, traj * Rand.GetRandomVec2(0, 1, 0, 1) * 500, Rand.GetRandomFloat(0.8f, 1.2f), 0, -1, 0, owner);
                }
            }
        }
    }
}
