/*
 * Drives magic projectiles whose kind is the integer in p.aux. Init sets each kind's speed, frame,
 * sound and target. Update then moves the projectile each tick and tests it against characters
 * (HitManager.CheckHit), then against terrain (CharCols.TestCol). A hit becomes a burst of trail
 * particles, a bounce or a stop. After a hit, Update may add multiples of MOD_VAL to aux, so aux %
 * MOD_VAL keeps the kind and aux / MOD_VAL the post-hit state; Draw and the burst code read aux
 * that way. Homing kinds keep a target character index in flags or face, set in Init and read in
 * UpdateRangedFlight, while PopulateHVals, GetPoiseAtk, GetBigHit and MakeGore supply the per-kind
 * damage side.
 */
using System;

namespace ProjectMage.particles.particles.magic
{
    /// <summary>
    /// Overrides BaseParticle hooks. Each override branches on p.aux: Init, Update and Draw use
    /// literal kind numbers, and the damage and list hooks use ParticleManager.magicRangedAux
    /// members cast to int.
    /// </summary>
    public class MagicRanged : BaseParticle
    {

        /// <summary>
        /// Aux values below 64 are live projectile kinds. Update adds 64 (terrain bounce or daemon
        /// sword hit) or 128 (stopped on a character), and later code splits the value back with %
        /// and /. For example, aux 3 after a character hit becomes 131, and 131 % 64 = 3 while 131
        /// / 64 = 2. Kinds must stay below 64 for this split to hold.
        /// </summary>
        private const int MOD_VAL = 64; // you can have up to this many aux values

        private const int MOD_DISCARD = 1;

        private const int MOD_FADE = 2;

        /// <summary>
        /// Copies the arguments into p, points rotation along traj, then adjusts per kind. Each
        /// case ends in base.Init except kind 13, which returns before reaching it.
        /// </summary>
        public override void Init(Particle p, Common.Vector2 loc, Common.Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.flags = flags;
            p.aux = aux;
            p.owner = owner;
            // Default frame for kinds the switch leaves alone; some cases below set it again to 1,
            // others to 2, 3 or 5.
            p.frame = 1.0f;
            // Replaces the rotation argument copied two lines up; kinds below may change it again.
            p.rotation = Common.Trig.GetAngle(new Common.Vector2(0, 0), p.traj); // rotate to the angle of flight
            switch (p.aux)
            {
                case 1: // fire missile
                    p.frame = 1.0f;
                    break;

                case 27: // blue dragon missile
                    p.frame = 1.0f;
                    break;

                case 14: // blizzard (from Weevil Queen)
                    ProjectMage.sfx.Sound.PlaySnd(ProjectMage.sfx.Sound.sfxIdx, "ice2", p.loc, false, -1);
                    // Inclusive call, so 40, 41 or 42. Draw uses flags directly as the tile for
                    // kind 14, so this picks which of three sprites the shard shows.
                    p.flags = hv.GetRandomIntIncl(40, 42);
                    p.frame = 3.0f;
                    break;

                case 17: // holy light (Golden Worm)
                    ProjectMage.sfx.Sound.PlaySnd(ProjectMage.sfx.Sound.sfxIdx, "sprite", p.loc, false, -1);
                    p.frame = 1.0f;
                    p.traj = p.traj * 1.5f; // travels at 1.5 times normal speed
                    break;

                case 6: // spark missile
                    ProjectMage.sfx.Sound.PlaySnd(ProjectMage.sfx.Sound.sfxIdx, "magicdart", p.loc, false, -1);
                    p.frame = 1.0f;
                    p.traj = p.traj * 1.5f; // travels at 1.5 times normal speed
                    break;

                case 36: // laser bomb
                    ProjectMage.sfx.Sound.PlaySnd(ProjectMage.sfx.Sound.sfxIdx, "laserbomb", p.loc, false, -1);
                    p.frame = 1.0f;
                    p.traj = p.traj * 1.5f; // travels at 1.5 times normal speed
                    p.face = -1; // no target
                    // Recomputes rotation with the GetAngle arguments swapped relative to the line
                    // above; UpdateRangedFlight rebuilds traj from p.rotation while this bomb
                    // homes.
                    p.rotation = Common.Trig.GetAngle(p.traj, new Common.Vector2(0, 0));
                    // The target is stored in face, not flags, and only when the owner index is
                    // valid and its AI is active with a target; UpdateRangedFlight homes only
                    // while face > -1.
                    if (p.owner > -1 && ProjectMage.character.CharMgr.character[p.owner].charAI.active)
                    {
                        if (ProjectMage.character.CharMgr.character[p.owner].charAI.targetIdx > -1)
                        {
                            p.face = ProjectMage.character.CharMgr.character[p.owner].charAI.targetIdx;
                        }
                    }
                    break;

                case 30: // holy bolt (Holy Champion)
                    ProjectMage.sfx.Sound.PlaySnd(ProjectMage.sfx.Sound.sfxIdx, "holybolt", p.loc, false, -1);
                    p.frame = 1.0f;
                    p.traj = p.traj * 1.5f; // travels at 1.5 times normal speed
                    break;

                case 12: // holy bolt (Holy Knight)
                    ProjectMage.sfx.Sound.PlaySnd(ProjectMage.sfx.Sound.sfxIdx, "holybolt", p.loc, false, -1);
                    p.frame = 1.0f;
                    p.traj = p.traj * 1.5f; // travels at 1.5 times normal speed
                    break;

                case 26: // red missile
                    p.flags = -1; // no target
                    // flags ends as the owner's AI target index, or stays -1 when the owner index
                    // is -1, the owner no longer exists, or it has no active target;
                    // UpdateRangedFlight homes the orb on that index.
                    if (p.owner > -1 && ProjectMage.character.CharMgr.character[p.owner].exists)
                    {
                        ProjectMage.character.Character c = ProjectMage.character.CharMgr.character[p.owner];
                        if (c.charAI.active && c.charAI.targetIdx > -1)
                        {
                            p.flags = c.charAI.targetIdx;
                        }
                    }
                    // Turns the orb half a circle from the flight angle set at the top.
                    p.rotation += (float)Math.PI;
                    p.frame = 2.0f;
                    break;

                case 5: // daemon sword
                    p.frame = 5.0f;
                    // Random speed scale: a traj of (800, 0) ends between (400, 0) and (800, 0).
                    p.traj = p.traj * hv.GetRandomFloat(0.50f, 1.0f);
                    break;

                case 19: // daemon bomb
                    p.frame = 5.0f;
                    p.flags = -1; // no target
                    if (p.owner > -1 && ProjectMage.character.CharMgr.character[p.owner].exists)
                    {
                        ProjectMage.character.Character c = ProjectMage.character.CharMgr.character[p.owner];
                        if (c.charAI.active)
                        {
                            if (c.charAI.targetIdx > -1)
                            {
                                p.flags = c.charAI.targetIdx;
                            }
                            // Only with an active AI: rotation comes from the owner's face value
                            // rather than the travel direction, so face 0 gives π and face 1 gives
                            // 2π.
                            p.rotation = (float)c.face * (float)Math.PI + (float)Math.PI;
                        }
                    }
                    p.size = 1.0f;
                    break;


                case 13: // dragon wind (Wind Dragon skill)

                    ProjectMage.sfx.Sound.PlaySnd(ProjectMage.sfx.Sound.sfxIdx, "windblast", p.loc, false, -1);
                   
                    // Splits the wind into four blast bits with traj scaled by 1, 1.5, 2 and 2.5,
                    // each nudged by a random vector of up to 400 per axis. The parent is then
                    // removed, and base.Init is never reached.
                    for (int i = 0; i < 4; i++)
                    {
                        ParticleManager.AddAdditiveParticle(ParticleCatalog.MAGIC_BLAST_BIT, p.loc,
                            (p.traj * (i * 0.5f + 1f)) + hv.GetRandomVec2(-1, 1, -1, 1) * 400, 1.0f,
                            p.rotation, 0, p.aux, p.owner);
                    }
                    p.exists = false;
                    return;

                case 20: // sonic blast

                    // Starts at half size; UpdateRangedFlight grows it by frameTime each tick and
                    // scales its sampled hit line with it.
                    p.size = 0.5f;
                    break;
            }
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        /// <summary>
        /// Kinds 18 and 27 return -1 here and 2 from GetRangedArrayMax; every other kind defers to
        /// BaseParticle, where the caller that uses this range lives.
        /// </summary>
        internal override int GetRangedArrayMin(int elem)
        {
            if (elem == 18 // spiralling dark shots
                || elem == 27 // blue dragon bomb
                )
            {
                return -1;
            }
            else
            {
                return base.GetRangedArrayMin(elem);
            }
        }

        /// <summary>
        /// Upper end paired with the -1 from GetRangedArrayMin for kinds 18 and 27.
        /// </summary>
        internal override int GetRangedArrayMax(int elem)
        {
            if (elem == 18 // spiralling dark shots
                || elem == 27 // blue dragon bomb
                )
            {
                return 2;
            }
            else
            {
                return base.GetRangedArrayMax(elem);
            }
        }

        /// <summary>
        /// Spread for the same two kinds as the min and max overrides, 0.4 for 18 and 0.3 for 27;
        /// others use the base value.
        /// </summary>
        internal override float GetRangedArraySpread(int elem)
        {
            switch (elem)
            {
                case 18: // spiralling dark shots
                    return 0.4f;

                case 27: // blue dragon bomb
                    return 0.3f;
            }
            return base.GetRangedArraySpread(elem);
        }

        /// <summary>
        /// Returns true for every particle of this class.
        /// </summary>
        public override bool SetHitFaceFromTraj(Particle p)
        {
            return true;
        }
        /// <summary>
        /// Runs base.Update, then for live kinds (aux &lt; 64) tests a character hit, else a
        /// terrain hit, applies per-kind reactions, and finishes with a shared burst switch keyed
        /// on aux % 64. With no contact it hands off to UpdateRangedFlight. Post-hit states (aux
        /// &gt;= 64) only get simple motion here.
        /// </summary>
        public override void Update(Particle p, float frameTime)
        {
            float pFrame = p.frame; // we store this so that we can compare changes in frame
            base.Update(p, frameTime);
            // Nothing below runs unless the particle is still alive after base.Update.
            if (p.exists == true)
            {
                if (p.aux < MOD_VAL)
                { // normal behavior
                    // Records whether either contact test fired this tick, choosing between the
                    // burst switch and flight further down.
                    bool hit = false;
                    // Characters are tested before terrain, so a projectile touching both in one
                    // tick takes only the character branch.
                    if (ProjectMage.hit.HitManager.CheckHit(p) == true)
                    { // MonsterMgr / PersonMgr
                        hit = true;
                        switch (p.aux)
                        {
                            case 5: // daemon sword
                                ProjectMage.sfx.Sound.PlaySnd(ProjectMage.sfx.Sound.sfxIdx, "thud", p.loc, false, -1);
                                // Puts the sword in post-hit state 1 (aux / 64 = 1), which the
                                // final else branch of Update turns into a falling, spinning drop.
                                p.aux += MOD_VAL;
                                p.frame = 1.0f;
                                // Bounce: keeps a tenth of the velocity reversed and adds a
                                // negative-Y kick, opposite to the gravity added in flight. For
                                // example, traj (1000, 0) becomes about (-100±20, -600..-200), and
                                // rDir gets a random spin of up to ±4.
                                p.traj = -p.traj * 0.1f + hv.GetRandomVec2(-20, 20, -600, -200);
                                p.rDir = hv.GetRandomFloat(-1, 1) * 4;
                                break;

                            case 36: // laser bomb
                                ProjectMage.sfx.Sound.PlaySnd(ProjectMage.sfx.Sound.sfxIdx, "boom", p.loc, false, -1);
                                ProjectMage.sfx.Sound.PlaySnd(ProjectMage.sfx.Sound.sfxIdx, "firebase", p.loc, false, -1);
                                for (int i = 0; i < 10; i++)
                                { // fire
                                    // r is the flight rotation plus π with up to ±1 radian of
                                    // jitter; the negative speed below flips it back, so the ten
                                    // trail bits fly forward within a radian of p.rotation at
                                    // speeds of 0 to 1500.
                                    float r = p.rotation + (float)Math.PI + hv.GetRandomFloat(-1, 1);
                                    // correct formula: x = cos(angle) * dist, y = sin(angle) * dist
                                    ParticleManager.AddAdditiveParticle(ParticleCatalog.MAGIC_RANGED_TRAIL,
                                        p.loc,
                                        new Common.Vector2((float)Math.Cos(r), (float)Math.Sin(r)) * -hv.GetRandomFloat(0, 1500),
                                        0.0f, r, p.flags, p.aux, p.owner);
                                }
                                // Removed on impact; the burst switch further down has no case 36,
                                // so nothing more fires for it.
                                p.exists = false;
                                break;

                            case 30:
                                // Same forward burst as the laser bomb but slower, 0 to 500, with
                                // only the burn sound.
                                ProjectMage.sfx.Sound.PlaySnd(ProjectMage.sfx.Sound.sfxIdx, "burn", p.loc, false, -1);
                                for (int i = 0; i < 10; i++)
                                { // fire
                                    float r = p.rotation + (float)Math.PI + hv.GetRandomFloat(-1, 1);
                                    // correct formula: x = cos(angle) * dist, y = sin(angle) * dist
                                    ParticleManager.AddAdditiveParticle(ParticleCatalog.MAGIC_RANGED_TRAIL,
                                        p.loc,
                                        new Common.Vector2((float)Math.Cos(r), (float)Math.Sin(r)) * -hv.GetRandomFloat(0, 500),
                                        0.0f, r, p.flags, p.aux, p.owner);
                                }
                                p.exists = false;
                                break;

                            case 12:
                            // Kinds 12 and 10 share this branch; they differ from 30 above only by
                            // the extra holyhit sound.
                            case 10: // holy bolt
                                ProjectMage.sfx.Sound.PlaySnd(ProjectMage.sfx.Sound.sfxIdx, "burn", p.loc, false, -1);
                                ProjectMage.sfx.Sound.PlaySnd(ProjectMage.sfx.Sound.sfxIdx, "holyhit", p.loc, false, -1);
                                for (int i = 0; i < 10; i++)
                                { // fire
                                    float r = p.rotation + (float)Math.PI + hv.GetRandomFloat(-1, 1);
                                    // correct formula: x = cos(angle) * dist, y = sin(angle) * dist
                                    ParticleManager.AddAdditiveParticle(ParticleCatalog.MAGIC_RANGED_TRAIL,
                                        p.loc,
                                        new Common.Vector2((float)Math.Cos(r), (float)Math.Sin(r)) * -hv.GetRandomFloat(0, 500),
                                        0.0f, r, p.flags, p.aux, p.owner);
                                }
                                p.exists = false;
                                break;

                            case 6: // spark
                                // The spark only plays a sound here and stays alive; the burst
                                // switch below spawns its pieces and removes it.
                                ProjectMage.sfx.Sound.PlaySnd(ProjectMage.sfx.Sound.sfxIdx, "shine", p.loc, false, -1);
                                break;

                            case 1: // fire
                                ProjectMage.sfx.Sound.PlaySnd(ProjectMage.sfx.Sound.sfxIdx, "firebase", p.loc, false, -1);
                                ProjectMage.sfx.Sound.PlaySnd(ProjectMage.sfx.Sound.sfxIdx, "burn", p.loc, false, -1);
                                for (int i = 0; i < 10; i++)
                                { // fire
                                    // Fire bursts use speeds of 1000 to 2000; the other impact
                                    // bursts here start at 0.
                                    float r = p.rotation + (float)Math.PI + hv.GetRandomFloat(-1, 1);
                                    // correct formula: x = cos(angle) * dist, y = sin(angle) * dist
                                    ParticleManager.AddAdditiveParticle(ParticleCatalog.MAGIC_RANGED_TRAIL,
                                        p.loc,
                                        new Common.Vector2((float)Math.Cos(r), (float)Math.Sin(r)) * -hv.GetRandomFloat(1000, 2000),
                                        0.0f, r, p.flags, p.aux, p.owner);
                                }
                                p.exists = false;
                                break;

                            default:
                                // Any other kind stops on the character: aux gains 128 (state 2),
                                // frame drops to 0.5 and velocity is zeroed. Kinds with a case in
                                // the burst switch below are still burst and removed there. For
                                // example, aux 18 becomes 146, and 146 % 64 = 18, so the dark shot
                                // bursts; aux 3 becomes 131, has no burst case, and stays as a
                                // still state-2 particle.
                                p.aux += MOD_VAL * 2;
                                p.frame = 0.5f;
                                p.traj.X = p.traj.Y = 0;
                                break;
                        }
                    }
                    else if (ProjectMage.character.CharCols.TestCol(p.loc) == true)
                    { // DetectCollision
                        // Terrain hit: the first switch below makes sounds and bursts, and the
                        // second decides whether the projectile is removed, kept or bounced.
                        hit = true;
                        switch (p.aux)
                        {
                            case 36: // laser bomb
                                ProjectMage.sfx.Sound.PlaySnd(ProjectMage.sfx.Sound.sfxIdx, "boom", p.loc, false, -1);
                                ProjectMage.sfx.Sound.PlaySnd(ProjectMage.sfx.Sound.sfxIdx, "firebase", p.loc, false, -1);
                                for (int i = 0; i < 10; i++)
                                { // fire
                                    float r = p.rotation + (float)Math.PI + hv.GetRandomFloat(-1, 1);
                                    // correct formula: x = cos(angle) * dist, y = sin(angle) * dist
                                    ParticleManager.AddAdditiveParticle(ParticleCatalog.MAGIC_RANGED_TRAIL,
                                        p.loc,
                                        new Common.Vector2((float)Math.Cos(r), (float)Math.Sin(r)) * -hv.GetRandomFloat(0, 1500),
                                        0.0f, r, p.flags, p.aux, p.owner);
                                }
                                // Unlike the character branch, the laser bomb is not removed here;
                                // the second switch removes it.
                                break;

                            // Spark and daemon sword only make sound here; the second switch
                            // removes the spark and bounces the sword.
                            case 6: // spark
                                ProjectMage.sfx.Sound.PlaySnd(ProjectMage.sfx.Sound.sfxIdx, "shine", p.loc, false, -1);
                                break;

                            case 5: // daemon sword
                                ProjectMage.sfx.Sound.PlaySnd(ProjectMage.sfx.Sound.sfxIdx, "thud", p.loc, false, -1);
                                break;

                            case 1: // fire
                                ProjectMage.sfx.Sound.PlaySnd(ProjectMage.sfx.Sound.sfxIdx, "firebase", p.loc, false, -1);
                                ProjectMage.sfx.Sound.PlaySnd(ProjectMage.sfx.Sound.sfxIdx, "burn", p.loc, false, -1);
                                for (int i = 0; i < 10; i++)
                                { // fire
                                    float r = p.rotation + (float)Math.PI + hv.GetRandomFloat(-1, 1);
                                    // correct formula: x = cos(angle) * dist, y = sin(angle) * dist
                                    ParticleManager.AddAdditiveParticle(ParticleCatalog.MAGIC_RANGED_TRAIL,
                                        p.loc,
                                        new Common.Vector2((float)Math.Cos(r), (float)Math.Sin(r)) * -hv.GetRandomFloat(1000, 2000),
                                        0.0f, r, p.flags, p.aux, p.owner);
                                }
                                break;

                            case 10: // holy bolt
                            case 12:
                            case 30:
                                ProjectMage.sfx.Sound.PlaySnd(ProjectMage.sfx.Sound.sfxIdx, "burn", p.loc, false, -1);
                                for (int i = 0; i < 10; i++)
                                { // fire
                                    float r = p.rotation + (float)Math.PI + hv.GetRandomFloat(-1, 1);
                                    ParticleManager.AddAdditiveParticle(ParticleCatalog.MAGIC_RANGED_TRAIL,
                                        p.loc,
                                        new Common.Vector2((float)Math.Cos(r), (float)Math.Sin(r)) * -hv.GetRandomFloat(0, 500),
                                        0.0f, r, p.flags, p.aux, p.owner);
                                }
                                break;

                            case 23: // transspatial
                                // Both sounds are placed at a random offset of 0 to 100 along X
                                // from the impact point.
                                ProjectMage.sfx.Sound.PlaySnd(ProjectMage.sfx.Sound.sfxIdx, "firebase", p.loc + hv.GetRandomVec2(0, 100, 0, 0), false, -1);
                                ProjectMage.sfx.Sound.PlaySnd(ProjectMage.sfx.Sound.sfxIdx, "burn", p.loc + hv.GetRandomVec2(0, 100, 0, 0), false, -1);
                                for (int i = 0; i < 10; i++)
                                { // fire
                                    // Transspatial bursts reach speeds up to 2000, the widest
                                    // range among these bursts.
                                    float r = p.rotation + (float)Math.PI + hv.GetRandomFloat(-1, 1);
                                    ParticleManager.AddAdditiveParticle(ParticleCatalog.MAGIC_RANGED_TRAIL,
                                        p.loc,
                                        new Common.Vector2((float)Math.Cos(r), (float)Math.Sin(r)) * -hv.GetRandomFloat(0, 2000),
                                        0.0f, r, p.flags, p.aux, p.owner);
                                }
                                break;
                        }
                        // Decides the projectile's fate on terrain, after the effects above.
                        switch (p.aux)
                        {
                            // Kind 19 is kept as is here; the burst switch below spawns its
                            // fragments and removes it.
                            case 19: // fire bomb
                                break;

                            case 1:
                            case 6:
                            case 10: // holy bolt
                            case 12:
                            case 14:
                            case 18:
                            case 21:
                            case 23:
                            case 26: // red orb
                            case 30: // holy bolt
                            case 36: // laser bomb
                                // Removed on contact. Kinds 14, 18, 21 and 26 still get their
                                // bursts in the switch below, which runs whatever the value of
                                // exists.
                                p.exists = false;
                                break;

                            default:
                                // Everything else bounces into state 1, like the daemon sword.
                                // Kinds 17 and 27 land here, yet the burst switch still calls
                                // HitLight or HitBlueDragon and removes them. An unlisted kind
                                // such as 3 becomes 67, and 67 / 64 = 1, so it falls.
                                p.aux += MOD_VAL;
                                p.frame = 1.0f;
                                p.traj = -p.traj * 0.1f + hv.GetRandomVec2(-20, 20, -600, -200);
                                p.rDir = hv.GetRandomFloat(-1, 1) * 4;
                                break;
                        }
                    }
                    if (hit == true)
                    {
                        // aux % 64 recovers the kind after the +64 or +128 added above, so these
                        // bursts fire after both character and terrain hits.
                        switch (p.aux % MOD_VAL)
                        {
                            case 6: // spark
                                for (int i = 0; i < 4; i++)
                                {
                                    // Four scattered trail bits tagged with the bare kind number,
                                    // then four refraction bombs that carry p.aux unchanged; the
                                    // spark is removed after both.
                                    ParticleManager.AddNormalParticle(ParticleCatalog.MAGIC_RANGED_TRAIL, p.loc, hv.GetRandomVec2(-100, 100, -200, 200),
                                        0.0f, p.rotation + hv.GetRandomFloat(-1, 1), 0, p.aux % MOD_VAL, p.owner);
                                }
                                for (int i = 0; i < 4; i++)
                                {
                                    ParticleManager.AddRefractParticle(ParticleCatalog.MAGIC_BOMB, p.loc, hv.GetRandomVec2(-100, 100, -100, 100),
                                        0.0f, p.rotation, p.flags, p.aux, p.owner);
                                }
                                p.exists = false;
                                break;

                            case 26: // red orb
                                // Red orb and dark shots each make four scattered trail bits,
                                // tagged aux % 64, then are removed.
                                for (int i = 0; i < 4; i++)
                                {
                                    ParticleManager.AddNormalParticle(ParticleCatalog.MAGIC_RANGED_TRAIL, p.loc, hv.GetRandomVec2(-100, 100, -200, 200),
                                        0.0f, p.rotation + hv.GetRandomFloat(-1, 1), 0, p.aux % MOD_VAL, p.owner);
                                }
                                p.exists = false;
                                break;

                            case 18: // dark shots
                                for (int i = 0; i < 4; i++)
                                {
                                    ParticleManager.AddNormalParticle(ParticleCatalog.MAGIC_RANGED_TRAIL, p.loc, hv.GetRandomVec2(-100, 100, -200, 200),
                                        0.0f, p.rotation + hv.GetRandomFloat(-1, 1), 0, p.aux % MOD_VAL, p.owner);
                                }
                                p.exists = false;
                                break;

                            case 19: // fire bomb
                                for (int i = 0; i < 10; i++)
                                {
                                    // Ten fragments, all at p.rotation without the ±1 jitter the
                                    // other kinds add.
                                    ParticleManager.AddNormalParticle(ParticleCatalog.MAGIC_RANGED_TRAIL, p.loc, hv.GetRandomVec2(-100, 100, -200, 200),
                                        0.0f, p.rotation, 0, p.aux % MOD_VAL, p.owner);
                                }
                                p.exists = false;
                                break;

                            case 21: // spiral singredient
                                for (int i = 0; i < 4; i++)
                                {
                                    // Each of four rounds adds one additive and one refractive
                                    // trail bit of kind 21. The returned handle indexes
                                    // particleList[5] for the additive one and particleList[7] for
                                    // the refractive one, and face is set to 1 or 2 on them. A
                                    // handle of -1 (no particle made) is skipped.
                                    int handle = ParticleManager.AddAdditiveParticle(ParticleCatalog.MAGIC_RANGED_TRAIL, p.loc,
                                        hv.GetRandomVec2(-500, 500, -500, 500),
                                        0.0f, p.rotation + hv.GetRandomFloat(-1, 1), 0, 21, p.owner);
                                    if (handle > -1)
                                    {
                                        ParticleManager.particleList[5].particle[handle].face = 1;
                                    }
                                    handle = ParticleManager.AddRefractParticle(ParticleCatalog.MAGIC_RANGED_TRAIL, p.loc,
                                        hv.GetRandomVec2(-500, 500, -500, 500),
                                        0.0f, p.rotation + hv.GetRandomFloat(-1, 1), 0, 21, p.owner);
                                    if (handle > -1)
                                    {
                                        ParticleManager.particleList[7].particle[handle].face = 2;
                                    }
                                }
                                p.exists = false;
                                break;

                            case 27: // blue dragon bomb
                                // The bursts for 27, 14 and 17 live in helpers that also remove
                                // the projectile.
                                HitBlueDragon(p, frameTime);
                                break;

                            case 14: // blizzard (from Weevil Queen)
                                HitIce(p, frameTime);
                                break;

                            case 17: // holy light (Golden Worm)
                                HitLight(p, frameTime);
                                break;
                        }
                    }
                    else
                    { // no hit
                        // No contact this tick: per-kind steering, speed and trail spawning.
                        UpdateRangedFlight(p, frameTime, pFrame);
                    }
                }
                else
                { // MOD_VAL or above
                    // State 1 comes from the daemon sword's character hit or a terrain bounce, and
                    // state 2 from the default character-hit branch. Any quotient other than 1 is
                    // held still.
                    switch (p.aux / MOD_VAL) // 1 = hit dead character, 2 = hit floor time out
                    {
                        case 1:
                            // Falls under gravity of 2000 per second while spinning at the rDir
                            // set on the bounce; with frameTime 0.016 this adds 32 to traj.Y each
                            // tick.
                            p.traj.Y += 2000 * frameTime;
                            p.rotation += p.rDir * frameTime;
                            break;
                        default:
                            // Zeroed every tick, so a stopped particle stays where it is.
                            p.traj.X = p.traj.Y = 0;
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Ten forward trail bits at 0 to 1500 speed, using the same angle rule as the Update
        /// bursts and tagged with the blue_dragon_fire_ranged aux, then removal.
        /// </summary>
        private void HitBlueDragon(Particle p, float frameTime)
        {
            ProjectMage.sfx.Sound.PlaySnd(ProjectMage.sfx.Sound.sfxIdx, "burn", p.loc, false, -1);
            for (int i = 0; i < 10; i++)
            { // fire
                float r = p.rotation + (float)Math.PI + hv.GetRandomFloat(-1, 1);
                // correct formula: x = cos(angle) * dist, y = sin(angle) * dist
                ParticleManager.AddAdditiveParticle(ParticleCatalog.MAGIC_RANGED_TRAIL,
                    p.loc,
                    new Common.Vector2((float)Math.Cos(r), (float)Math.Sin(r)) * -hv.GetRandomFloat(0, 1500),
                    0.0f, r, p.flags, (int)ParticleManager.magicRangedAux.blue_dragon_fire_ranged, p.owner);
            }
            p.exists = false;
        }
        /// <summary>
        /// Chooses per kind how the projectile steers and when it drops trail particles. Most
        /// branches spawn one trail when the frame crosses a 1/60 or 1/30 step relative to pFrame,
        /// taken before base.Update. With the factor 60, pFrame 0.49 and frame 0.51 give 29 and 30,
        /// so one trail is spawned.
        /// </summary>
        private void UpdateRangedFlight(Particle p, float frameTime, float pFrame)
        {
            switch (p.aux)
            {
                // magicRangedAux members cast to int are mixed with literal kinds in this switch;
                // every label must be a distinct value or the switch does not compile.
                case (int)ParticleManager.magicRangedAux.blue_dragon_fire_ranged: // blue dragon bomb
                    {
                        if ((int)(p.frame * 60) != (int)(pFrame * 60))
                        {
                            // Trail velocity is random up to ±550 per axis, and trail size runs
                            // 0.5 to 0.6.
                            ParticleManager.AddAdditiveParticle(ParticleCatalog.MAGIC_RANGED_TRAIL, p.loc,
                                hv.GetRandomVec2(-1, 1, -1, 1) * new Common.Vector2(550, 550),
                                hv.GetRandomFloat(0.5f, 0.6f), p.rotation, 0, (int)ParticleManager.magicRangedAux.blue_dragon_fire_ranged, p.owner);
                        }
                        break;
                    }

                case (int)ParticleManager.magicRangedAux.blizzard: // blizzard (from Weevil Queen)
                    {
                        if ((int)(p.frame * 60) != (int)(pFrame * 60))
                        {
                            // Same trail rule as the branch above, tagged blizzard.
                            ParticleManager.AddAdditiveParticle(ParticleCatalog.MAGIC_RANGED_TRAIL, p.loc,
                                hv.GetRandomVec2(-1, 1, -1, 1) * new Common.Vector2(550, 550),
                                hv.GetRandomFloat(0.5f, 0.6f), p.rotation, 0, (int)ParticleManager.magicRangedAux.blizzard, p.owner);
                        }
                        break;
                    }

                case 36: // laser bomb
                    {
                        // face holds the target index set in Init; the bomb homes only when it is
                        // set.
                        if (p.face > -1)
                        { // has a target
                            HomeOnTarget(p, ProjectMage.character.CharMgr.character[p.face], frameTime, 2.0f);
                            // Speed is rebuilt as 2400 along p.rotation, so this bomb's speed
                            // stays fixed whatever HomeOnTarget did to traj.
                            p.traj = new Common.Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation)) * 2400;
                        }
                        if ((int)(p.frame * 60) != (int)(pFrame * 60))
                        {
                            ParticleManager.AddAdditiveParticle(ParticleCatalog.MAGIC_RANGED_TRAIL, p.loc,
                                hv.GetRandomVec2(-1, 1, -1, 1) * new Common.Vector2(150, 150),
                                0.0f, p.rotation, 0, (int)ParticleManager.magicRangedAux.laser_bomb_ranged, p.owner);
                        }
                        break;
                    }

                // The three holy bolt kinds, 12, 30 and 10, each drop a small trail (±50) tagged
                // with their own kind at each 1/60 step.
                case 12: // holy bolt
                    {
                        if ((int)(p.frame * 60) != (int)(pFrame * 60))
                        {
                            ParticleManager.AddAdditiveParticle(ParticleCatalog.MAGIC_RANGED_TRAIL, p.loc,
                                hv.GetRandomVec2(-1, 1, -1, 1) * new Common.Vector2(50, 50),
                                0.0f, p.rotation, 0, 12, p.owner);
                        }
                        break;
                    }
                case 30: // holy bolt
                    {
                        if ((int)(p.frame * 60) != (int)(pFrame * 60))
                        {
                            ParticleManager.AddAdditiveParticle(ParticleCatalog.MAGIC_RANGED_TRAIL, p.loc,
                                hv.GetRandomVec2(-1, 1, -1, 1) * new Common.Vector2(50, 50),
                                0.0f, p.rotation, 0, 30, p.owner);
                        }
                        break;
                    }
                case 10: // holy bolt
                    {
                        if ((int)(p.frame * 60) != (int)(pFrame * 60))
                        {
                            ParticleManager.AddAdditiveParticle(ParticleCatalog.MAGIC_RANGED_TRAIL, p.loc,
                                hv.GetRandomVec2(-1, 1, -1, 1) * new Common.Vector2(50, 50),
                                0.0f, p.rotation, 0, 10, p.owner);
                        }
                        break;
                    }

                case 26: // red orb
                    {
                        // flags holds the target index from Init; homing runs only while that
                        // character exists.
                        if (p.flags > -1)
                        {
                            ProjectMage.character.Character c = ProjectMage.character.CharMgr.character[p.flags];
                            if (c.exists)
                            {
                                HomeOnTarget(p, c, frameTime, 1.0f);
                            }
                        }
                        // Constant speed of 1200 along p.rotation every tick, whether homing or
                        // not.
                        float f = 1200.0f;
                        p.traj = new Common.Vector2((float)Math.Cos(p.rotation) * f, (float)Math.Sin(p.rotation) * f);
                        // Trails at 1/30 steps, half the rate of the 1/60 kinds above.
                        if ((int)(p.frame * 30) != (int)(pFrame * 30))
                        {
                            ParticleManager.AddNormalParticle(ParticleCatalog.MAGIC_RANGED_TRAIL, p.loc,
                                hv.GetRandomVec2(-1, 1, -1, 1) * new Common.Vector2(20, 20),
                                0.0f, p.rotation, 0, (int)ParticleManager.magicRangedAux.red_orb, p.owner);
                        }
                        break;
                    }

                case 20: // sonic blast
                    {
                        // Grows by 1 per second of frameTime, which widens and pushes out the
                        // sampled line below.
                        p.size += frameTime;
                        if ((int)(p.frame * 30) != (int)(pFrame * 30))
                        {
                            Common.Vector2 dir = new Common.Vector2((float)Math.Cos(p.rotation + (float)Math.PI),
                                (float)Math.Sin(p.rotation + (float)Math.PI));
                            // Reach factor: 1 until frame passes 0.75, then (1 - frame) * 4, so
                            // frame 0.875 gives 0.5 and frame 1 gives 0.
                            float pow = 1.0f;
                            if (p.frame > 0.75f)
                            {
                                pow = (1.0f - p.frame) * 4.0f;
                            }
                            bool hit = false;
                            // Tests seven points on a line across dir, centred 170 * pow * size
                            // along dir and spaced 32 * size apart. With size 0.5 and pow 1, that
                            // is 85 out, 16 apart and ±48 wide.
                            for (int i = -3; i <= 3; i++)
                            {
                                Common.Vector2 loc = p.loc + dir * 170 * pow * p.size + (float)i * (new Common.Vector2(-dir.Y, dir.X) * p.size * 32);
                                // p.loc is moved to each point only for the CheckHit call and
                                // restored right after; without the restore the blast itself would
                                // jump to the last sampled point.
                                Common.Vector2 lold = p.loc;
                                p.loc = loc;
                                // || short-circuits, so once one point hits, the later points skip
                                // CheckHit.
                                hit = hit || (ProjectMage.hit.HitManager.CheckHit(p) == true);
                                p.loc = lold;
                            }
                            // One refraction trail per step, facing back along the rotation,
                            // carries the blast's visible shape.
                            ParticleManager.AddRefractParticle(ParticleCatalog.MAGIC_RANGED_TRAIL, p.loc,
                                p.traj * 0.1f,
                                p.size, p.rotation + (float)Math.PI, 0, (int)ParticleManager.magicRangedAux.sonic, p.owner);
                            // This break leaves the switch; the break after the if covers steps
                            // without a hit.
                            if (hit == true)
                            {
                                p.exists = false;
                                break;
                            }
                        }
                        break;
                    }

                case 18: // spiraling dark shots
                    {
                        if ((int)(p.frame * 30) != (int)(pFrame * 30))
                        {
                            ParticleManager.AddNormalParticle(ParticleCatalog.MAGIC_RANGED_TRAIL, p.loc,
                                hv.GetRandomVec2(-1, 1, -1, 1) * new Common.Vector2(20, 20),
                                0.0f, p.rotation, 0, (int)ParticleManager.magicRangedAux.dark_spiral, p.owner);
                        }
                        break;
                    }

                // Same 1/30 trail rule as kind 18, but kind 21 spawns refraction particles.
                case 21: // spiraling dark shots
                    {
                        if ((int)(p.frame * 30) != (int)(pFrame * 30))
                        {
                            ParticleManager.AddRefractParticle(ParticleCatalog.MAGIC_RANGED_TRAIL, p.loc,
                                hv.GetRandomVec2(-1, 1, -1, 1) * new Common.Vector2(20, 20),
                                0.0f, p.rotation, 0, (int)ParticleManager.magicRangedAux.dark_singredient, p.owner);
                        }
                        break;
                    }

                case 19: // fire bomb
                    {
                        if ((int)(p.frame * 30) != (int)(pFrame * 30))
                        {
                            ParticleManager.AddNormalParticle(ParticleCatalog.MAGIC_RANGED_TRAIL, p.loc,
                                hv.GetRandomVec2(-1, 1, -1, 1) * new Common.Vector2(100, 100),
                                0.0f, p.rotation, 0, (int)ParticleManager.magicRangedAux.fire_bomb, p.owner);
                        }
                        // flags target from Init; homes with 3.0 where the red orb passes 1.0 and
                        // the laser bomb 2.0.
                        if (p.flags > -1)
                        {
                            ProjectMage.character.Character c = ProjectMage.character.CharMgr.character[p.flags];
                            if (c.exists)
                            {
                                HomeOnTarget(p, c, frameTime, 3.0f);
                            }
                        }
                        // Speed is 700 at frame 4 or below and drops by 600 per frame unit above
                        // that. Frame 5, the value Init sets, gives 100, and 4.5 gives 400. Above
                        // about 5.17 the speed turns negative and traj reverses.
                        float f = 700.0f;
                        if (p.frame > 4.0f)
                        {
                            f -= ((p.frame - 4.0f) * 600.0f);
                        }
                        p.traj = new Common.Vector2((float)Math.Cos(p.rotation) * f, (float)Math.Sin(p.rotation) * f);
                        break;
                    }

                case 5: // daemon sword
                    {
                        // Heavier gravity than the default 1200, plus a spin of 10 radians per
                        // second whose sign follows the horizontal direction of travel.
                        p.traj.Y += 2400 * frameTime;
                        p.rotation += ((p.traj.X > 0) ? 1 : -1) * 10 * frameTime;
                        if ((int)(pFrame * 30) != (int)(p.frame * 30))
                        {
                            ParticleManager.AddNormalParticle(ParticleCatalog.MAGIC_RANGED_TRAIL, p.loc, hv.GetRandomVec2(-1, 1, -1, 1) * 10,
                                hv.GetRandomFloat(0.9f, 1.1f), p.rotation, p.flags, (int)ParticleManager.magicRangedAux.daemon_sword, p.owner);
                        }
                        break;
                    }

                default:
                    {
                        // Default arc: gravity of 1200 per second, with rotation re-aimed along
                        // the new velocity each tick.
                        p.traj.Y += 1200 * frameTime;
                        p.rotation = Common.Trig.GetAngle(new Common.Vector2(0, 0), p.traj);
                        // Asks the trail type which list this kind belongs in, then spawns through
                        // the generic AddParticle.
                        int list = ParticleCatalog.particle[ParticleCatalog.MAGIC_RANGED_TRAIL].GetList(p.aux);
                        if ((int)(pFrame * 30) != (int)(p.frame * 30))
                        {
                            ParticleManager.AddParticle(list, ParticleCatalog.MAGIC_RANGED_TRAIL, p.loc, hv.GetRandomVec2(-1, 1, -1, 1) * 10,
                                hv.GetRandomFloat(0.9f, 1.1f), p.rotation, p.flags, p.aux, p.owner);
                        }
                        break;
                    }
            }
        }
        /// <summary>
        /// Spawns 24 shards in random directions at 0 to 3000 speed, placed one frame's travel back
        /// along traj from p.loc. On a character hit, the default branch has already zeroed traj,
        /// so the shards start at p.loc. Removes the projectile afterwards.
        /// </summary>
        private void HitIce(Particle p, float frameTime)
        {
            ProjectMage.sfx.Sound.PlaySnd(ProjectMage.sfx.Sound.sfxIdx, "ice3small", p.loc, false, -1);
            for (int i = 0; i < 24; i++)
            {
                float r = hv.GetRandomFloat(0, (float)Math.PI * 2);
                ParticleManager.AddAdditiveParticle(ParticleCatalog.MAGIC_RANGED_TRAIL, p.loc - p.traj * frameTime,
                    new Common.Vector2((float)Math.Cos(r), (float)Math.Sin(r)) * hv.GetRandomFloat(0, 3000), 1.0f,
                    r, p.flags, (int)ParticleManager.magicRangedAux.blizzard, p.owner);
            }
            p.exists = false;
        }
        /// <summary>
        /// A single MAGIC_BOMB flash plus 24 rays at 2000 to 3000 speed, all at p.loc minus one
        /// frame of traj, then removal.
        /// </summary>
        private void HitLight(Particle p, float frameTime)
        {
            ProjectMage.sfx.Sound.PlaySnd(ProjectMage.sfx.Sound.sfxIdx, "spritehit", p.loc, false, -1);
            int handle = ParticleManager.AddAdditiveParticle(ParticleCatalog.MAGIC_BOMB, p.loc - p.traj * frameTime,
                new Common.Vector2(), 1.0f,
                0f, p.flags, (int)ParticleManager.magicRangedAux.holy_light, p.owner);
            if (handle > -1)
            {
                // Starts the flash at frame 4.95; the handle indexes particleList[5] and is
                // skipped when -1.
                ParticleManager.particleList[5].particle[handle].frame = 4.95f;
            }
            for (int i = 0; i < 24; i++)
            {
                float r = hv.GetRandomFloat(0, (float)Math.PI * 2);
                ParticleManager.AddAdditiveParticle(ParticleCatalog.MAGIC_RANGED_TRAIL, p.loc - p.traj * frameTime,
                    new Common.Vector2((float)Math.Cos(r), (float)Math.Sin(r)) * hv.GetRandomFloat(2000, 3000), 1.0f,
                    r, p.flags, (int)ParticleManager.magicRangedAux.holy_light, p.owner);
            }
            p.exists = false;
        }
        /// <summary>
        /// Maps kinds to particle list numbers: 7 for sonic, 4 for daemon_sword and red_orb, and 5
        /// for the listed kinds; everything else defers to BaseParticle. This agrees with the
        /// file's use of list 5 for handles from AddAdditiveParticle and list 7 for handles from
        /// AddRefractParticle.
        /// </summary>
        public override int GetList(int elem)
        {
            switch (elem)
            {
                case (int)ParticleManager.magicRangedAux.sonic: // sonic blast
                    return 7;

                case (int)ParticleManager.magicRangedAux.daemon_sword: // daemon sword
                case (int)ParticleManager.magicRangedAux.red_orb: // red orb
                    return 4;

                case (int)ParticleManager.magicRangedAux.fire:
                case (int)ParticleManager.magicRangedAux.golden_shot:
                case (int)ParticleManager.magicRangedAux.spark:
                case (int)ParticleManager.magicRangedAux.holy_veteran:
                case (int)ParticleManager.magicRangedAux.dark_singredient:
                case (int)ParticleManager.magicRangedAux.transspatial:
                case (int)ParticleManager.magicRangedAux.holy:
                case (int)ParticleManager.magicRangedAux.laser_bomb_ranged:
                    return 5;

            }
            return base.GetList(elem);
        }

        /// <summary>
        /// Starts from defaults (tile 37, unit scale, white, frame 1) that each kind overrides,
        /// then draws once at the end and calls base.Draw. Kind 20, kind 10 and a rightward-moving
        /// kind 19 return early and skip both. The local frame is passed in the argument after r,
        /// g, b.
        /// </summary>
        public override void Draw(Particle p, float brite)
        {
            float a = p.rotation;
            float s = 1.0f;
            float frame = 1.0f;
            int tile = 37;
            float r = 1.0f;
            float g = 1.0f;
            float b = 1.0f;
            float sx = 1.0f;
            float sy = 1.0f;
            // Any kind from 1 up, including post-hit values, starts from the particle's own frame;
            // aux 0 keeps 1.
            if (p.aux >= 1)
            {
                frame = p.frame;
            }
            else if (p.aux >= 2)
            {
                frame = p.frame * 2;
            }
            float glow = 0.0f;
            float glowalpha = 0.0f;
            // Switches on aux % 64 so bounced and stopped particles keep their kind's look.
            switch (p.aux % MOD_VAL)
            {
                case 27:
                    // The tile is taken from flags; for kind 14 Init picked 40 to 42. frame * 10
                    // is capped at 1, so p.frame 0.05 gives 0.5 and anything from 0.1 up gives 1.
                    tile = p.flags;
                    frame = p.frame * 10;
                    if (frame > 1)
                    {
                        frame = 1;
                    }
                    sx = 0.8f;
                    sy = 0.8f;
                    break;

                case 14:
                    tile = p.flags;
                    frame = p.frame * 10;
                    if (frame > 1)
                    {
                        frame = 1;
                    }
                    sx = 0.8f;
                    sy = 0.8f;
                    break;

                case 36: // laser bomb
                    tile = 0;
                    // Scale jitters between 0.9 and 1.1 on every draw, making a flicker; frame * 4
                    // is capped at 1, so p.frame 0.25 and up give full value.
                    sx = hv.GetRandomFloat(0.9f, 1.1f);
                    sy = hv.GetRandomFloat(0.9f, 1.1f);
                    frame = p.frame * 4;
                    if (frame > 1)
                    {
                        frame = 1;
                    }
                    break;

                case 17:
                    tile = 0;
                    sx = hv.GetRandomFloat(0.9f, 1.1f);
                    sy = hv.GetRandomFloat(0.9f, 1.1f);
                    frame = p.frame * 4;
                    if (frame > 1)
                    {
                        frame = 1;
                    }
                    break;


                case 10: // holy bolt
                    // Draws two sprites directly and returns, skipping the shared draw and
                    // base.Draw. Tile 52 is drawn at half height, then tile 38 with a random flat
                    // squash when grounded, or tile 193 at unit scale when airborne.
                    ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(Common.ScrollManager.GetScreenLoc(p.loc, 0),
                        52, Common.ScrollManager.cannedDepth[0] * new Common.Vector2(1.0f, 0.5f), p.rotation,
                        1.0f, 0.7f, 0.7f, 1.0f, 0.65005f);


                    ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(Common.ScrollManager.GetScreenLoc(p.loc, 0),
                        (p.grounded == true ? 38 : 193), Common.ScrollManager.cannedDepth[0] *
                        (p.grounded == true ? hv.GetRandomVec2(1.0f, 2.0f, 0.1f, 0.15f) : new Common.Vector2(1.0f, 1.0f)),
                        p.rotation, 1.0f, 0.7f, 0.7f, 1.0f, 0.65005f);

                    return;

                case 5: // daemon sword
                    tile = 67;
                    s = 0.5f;
                    break;


                case 6: // spark
                    // dtile 0 and 1 draw a wide, flat spark, with 1 turned by π. Any higher value
                    // draws a tall one turned by π/2, and 3 is turned a further π.
                    int dtile = hv.GetRandomInt(0, 4);
                    if (dtile < 2)
                    {
                        sx = hv.GetRandomFloat(0.7f, 0.8f);
                        sy = hv.GetRandomFloat(0.35f, 0.4f);
                        if (dtile == 1)
                        {
                            a += (float)Math.PI;
                        }
                    }
                    else
                    {
                        sy = hv.GetRandomFloat(0.7f, 0.8f);
                        sx = hv.GetRandomFloat(0.35f, 0.4f);
                        a += (float)(Math.PI * 0.5);
                        if (dtile == 3)
                        {
                            a += (float)Math.PI;
                        }
                    }
                    r = 1.0f;
                    g = 0.8f;
                    b = 0.5f;
                    tile = 109;
                    break;

                case 12: // holy bolt
                case 30: // holy bolt
                    tile = 0;
                    // frame * 20 capped at 0.6: p.frame 0.02 gives 0.4, and 0.03 and up give 0.6.
                    frame = p.frame * 20;
                    if (frame > 0.6f)
                    {
                        frame = 0.6f;
                    }
                    sy = 0.5f;
                    break;

                case 26: // red orb
                    tile = 0;
                    sx = 1.0f;
                    sy = 0.4f;
                    r = 0.7f;
                    g = 0.7f;
                    b = 0.8f;
                    // Uncapped: frame is scaled by 10 for a thin streak (scale 1.5 by 0.1) drawn
                    // first, then halved for the orb body. For example, p.frame 0.05 gives 0.5 for
                    // the streak and 0.25 for the body.
                    frame *= 10;
                    ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(Common.ScrollManager.GetScreenLoc(p.loc, 0),
                        0, s * (new Common.Vector2(1.5f, 0.1f) * Common.ScrollManager.cannedDepth[0]), a,
                        0.7f, 0.7f, 0.7f, frame, 0.65005f);
                    frame *= 0.5f;
                    break;

                // Same two-pass streak as the red orb, with the streak tinted 1, 0.5, 1 and the
                // body 1, 0.2, 1.
                case 21: // spiral positive
                    tile = 0;
                    sx = 1.0f;
                    sy = 0.4f;
                    g = 0.2f;
                    frame *= 10;
                    ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(Common.ScrollManager.GetScreenLoc(p.loc, 0),
                        0, s * (new Common.Vector2(1.5f, 0.1f) * Common.ScrollManager.cannedDepth[0]), a,
                        1.0f, 0.5f, 1.0f, frame, 0.65005f);
                    frame *= 0.5f;
                    break;

                case 20: // sonic hood
                    // Nothing is drawn and base.Draw is skipped; the visible shape comes from the
                    // refraction trails spawned in UpdateRangedFlight.
                    return;

                case 18: // spiraling dark shots
                    r = 1.0f;
                    g = 0.5f;
                    b = 0.5f;
                    s = 0.5f;
                    tile = 0;
                    break;

                case 19: // fire bomb
                    // Tiles cycle 103, 104, 105, 105 as p.frame * 20 steps. p.frame 0.5 gives 10 %
                    // 4 = 2, which is tile 105; 0.75 gives 15 % 4 = 3, mapped to 2, which is also
                    // tile 105.
                    int frm = (int)(p.frame * 20) % 4;
                    if (frm == 3)
                    {
                        frm = 2;
                    }
                    tile = frm + 103;
                    s *= 0.7f;
                    // frame * 5 is capped at 0.65, so the frame of 5 set by Init gives 0.65.
                    frame *= 5;
                    if (frame > 0.65f)
                    {
                        frame = 0.65f;
                    }
                    r = 0.35f;
                    g = 0.35f;
                    b = 0.35f;
                    // Moving right (traj.X > 0) draws the mirrored sprite and returns, skipping
                    // base.Draw; moving left adds π to the angle and goes through the shared draw.
                    if (p.traj.X > 0)
                    {
                        ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].DrawFlipped(Common.ScrollManager.GetScreenLoc(p.loc, 0),
                            tile, s * (new Common.Vector2(sx, sy) * Common.ScrollManager.cannedDepth[0]), a,
                            r, g, b, frame);
                        return;
                    }
                    else
                    {
                        a += (float)Math.PI;
                    }
                    break;


                case 1: // fire
                    tile = 0;
                    sy = 0.5f;
                    g = 0.9f;
                    b = 0.8f;
                    break;

                case 23: // transspatial
                    tile = 0;
                    sy = 0.5f;
                    g = 0.9f;
                    b = 0.8f;
                    r = 1.0f;
                    g = 0.5f;
                    b = 0.5f;
                    break;

                // Draws the thin streak at the unscaled frame value; the shared draw then adds
                // tile 37 at 0.8 scale, tinted yellow.
                case 3:
                    s = 0.8f;
                    tile = 37;
                    r = 1.0f;
                    g = 1.0f;
                    b = 0.5f;
                    ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(Common.ScrollManager.GetScreenLoc(p.loc, 0),
                        0, s * (new Common.Vector2(1.5f, 0.1f) * Common.ScrollManager.cannedDepth[0]), a,
                        r, g, b, frame, 0.65005f);
                    break;
                // These kinds, like any kind not listed, use the defaults set at the top.
                case 2:
                    break;
                case 4:
                    break;
                case 7:
                    break;
                case 8:
                    break;
                case 9:
                    break;
                case 11:
                    break;
                case 13:
                    break;
                case 15:
                    break;
                case 16:
                    break;
                case 22:
                    break;
                case 24:
                    break;
                case 25:
                    break;
                case 28:
                    break;
                case 29:
                    break;
            }
            if (glow > 0)
            {
                ProjectMage.gamestate.GameSessionMgr.gameSession.mapMgr.glowMgr.Add(0, Common.ScrollManager.GetScreenLoc(p.loc, 0),
                    glow, glow, glow, Common.ScrollManager.cannedDepth[0] * glowalpha, 0);
            }
            // Shared draw: scale is s times (sx, sy) times the depth factor cannedDepth[0].
            ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(Common.ScrollManager.GetScreenLoc(p.loc, 0),
                tile, s * (new Common.Vector2(sx, sy) * Common.ScrollManager.cannedDepth[0]), a,
                r, g, b, frame, 0.65005f);
            base.Draw(p, brite);
        }
        /// <summary>
        /// Returns true for every particle of this class.
        /// </summary>
        public override bool DestroyAfterOwnerDeath(Particle p)
        {
            return true;
        }
        /// <summary>
        /// A player-owned projectile returns 6; monster-owned or ownerless ones defer to
        /// BaseParticle.
        /// </summary>
        public override int UseOwnerStats(Particle p)
        {
            if (p.owner > -1 && ProjectMage.character.CharMgr.character[p.owner].playerIdx > -1)
            {
                return 6;
            }
            return base.UseOwnerStats(p);
        }
        /// <summary>
        /// Returns true for every particle; PopulateHVals below supplies the values.
        /// </summary>
        public override bool NeedsHVals(Particle p)
        {
            return true;
        }
        /// <summary>
        /// Writes damage values into hVals from the owner. Monsters whose definition has type 1 or
        /// 4 scale by GetMonsterAttackPower, player owners copy their equipped weapon's values and
        /// return, and other owners use a power of 1. Only the slots named for the kind are
        /// written, and unmatched kinds put pow in slot 0. Nothing is written when the owner index
        /// is -1 or the owner no longer exists. For example, a type 1 monster with attack power 20
        /// firing a spark writes 10 into slots 0 and 1.
        /// </summary>
        public override void PopulateHVals(float[] hVals, Particle p)
        {
            if (p.owner > -1 && ProjectMage.character.CharMgr.character[p.owner].exists)
            {
                ProjectMage.character.Character c = ProjectMage.character.CharMgr.character[p.owner];
                // monsterDef is indexed by monsterIdx before the player check, so player
                // characters also need an index that is in range here.
                Bestiary.monsters.MonsterDef def = Bestiary.monsters.MonsterCatalog.monsterDef[c.monsterIdx];
                float pow = 1.0f;
                // A type 1 or 4 definition takes this branch even when playerIdx is set, so the
                // equipment path is skipped for it.
                if (def.type == 1 || def.type == 4)
                {
                    pow = GetMonsterAttackPower(c, def);
                }
                else if (c.playerIdx > -1)
                {
                    ProjectMage.player.Player pc = c.GetPlayer();
                    pc.equipment.PopulateHVals(hVals, pc.equipment.GetWeaponSlotIdx(), true, true);
                    return;
                }
                // Each case writes its fractions of pow and returns; slots it does not name keep
                // whatever the caller left in hVals.
                switch (p.aux)
                {
                    case (int)ParticleManager.magicRangedAux.spark: // spark
                        hVals[0] = pow * 0.5f;
                        hVals[1] = pow * 0.5f;
                        return;

                    case (int)ParticleManager.magicRangedAux.blue_dragon_fire_ranged: // blue dragon bomb
                        hVals[4] = pow * 0.5f;
                        hVals[2] = pow * 0.5f;
                        return;

                    case (int)ParticleManager.magicRangedAux.holy_light: // holy light
                    case (int)ParticleManager.magicRangedAux.light:
                        hVals[4] = pow * 0.1f;
                        hVals[2] = pow * 0.1f;
                        return;

                    case (int)ParticleManager.magicRangedAux.fire_bomb: // fire bomb
                        hVals[0] = pow * 0.25f;
                        hVals[5] = pow * 0.25f;
                        return;

                    case (int)ParticleManager.magicRangedAux.daemon_missile: // daemon missile
                        hVals[3] = pow * 0.25f;
                        hVals[2] = pow * 0.75f;
                        return;

                    case (int)ParticleManager.magicRangedAux.dragon_wind: // dragon wind
                        hVals[1] = pow * 0.1f;
                        hVals[2] = pow * 0.1f;
                        return;

                    case (int)ParticleManager.magicRangedAux.dark_spiral: // spiraling dark shots
                        hVals[5] = pow;
                        hVals[3] = pow;
                        return;

                    case (int)ParticleManager.magicRangedAux.spit: // spit
                        hVals[5] = pow * 0.5f;
                        return;

                    case (int)ParticleManager.magicRangedAux.lightning:
                        hVals[3] = pow;
                        return;

                    case (int)ParticleManager.magicRangedAux.fire: // fire
                        hVals[1] = pow * 0.8f;
                        return;

                    case (int)ParticleManager.magicRangedAux.blizzard: // blizzard
                        hVals[2] = pow;
                        return;

                    case (int)ParticleManager.magicRangedAux.golden_shot:
                    case (int)ParticleManager.magicRangedAux.ghoul: // ghoul
                        hVals[1] = pow * 0.5f;
                        hVals[4] = pow * 0.5f;
                        return;

                    case (int)ParticleManager.magicRangedAux.holy_veteran: // holy bolt from veteran knight
                        hVals[5] = pow * 0.5f;
                        hVals[4] = pow * 0.5f;
                        return;

                    case (int)ParticleManager.magicRangedAux.sonic: // sonic blast
                        hVals[3] = pow * 0.5f;
                        hVals[4] = pow * 0.5f;
                        return;

                    case (int)ParticleManager.magicRangedAux.red_orb: // red orb from Red Archmage
                        hVals[5] = pow;
                        return;

                    case (int)ParticleManager.magicRangedAux.transspatial: // transspatial
                        hVals[1] = pow;
                        return;
                }
                // Fallback for kinds with no case: full power into slot 0.
                hVals[0] = pow;
            }
        }
        /// <summary>
        /// Fixed poise attack per listed kind, highest for blue dragon fire at 16; other kinds use
        /// the base value.
        /// </summary>
        public override float GetPoiseAtk(Particle p)
        {
            switch (p.aux)
            {
                case (int)ParticleManager.magicRangedAux.daemon_sword: // daemon sword
                    return 14;

                case (int)ParticleManager.magicRangedAux.blue_dragon_fire_ranged: // blue dragon fire
                    return 16;

                case (int)ParticleManager.magicRangedAux.blizzard: // blizzard
                    return 12;

                case (int)ParticleManager.magicRangedAux.sonic: // sonic wave
                    return 11;
            }
            return base.GetPoiseAtk(p);
        }
        /// <summary>
        /// Only the daemon sword reports 1; every other kind uses BaseParticle's value.
        /// </summary>
        public override int GetBigHit(Particle p)
        {
            switch (p.aux)
            {
                case (int)ParticleManager.magicRangedAux.daemon_sword: // daemon sword
                    return 1;
            }
            return base.GetBigHit(p);
        }

        /// <summary>
        /// A blocked hit makes sparks and returns without calling base.MakeGore. Unblocked, the
        /// listed kinds add nothing of their own. The rest play a hit sound, make a stab pushed
        /// along a quarter of the reversed velocity, and add a death spatter. Either way, the
        /// unblocked path ends in base.MakeGore.
        /// </summary>
        internal override void MakeGore(Particle p, ProjectMage.character.Character targ, ProjectMage.hit.HitGore hitGore, int block)
        {
            if (block > 0)
            {
                hitGore.MakeSparks(p, targ, block);
                return;
            }
            else
            {
                switch (p.aux)
                {
                    case (int)ParticleManager.magicRangedAux.fire:
                    case (int)ParticleManager.magicRangedAux.daemon_sword: // daemon sword
                    case (int)ParticleManager.magicRangedAux.sonic: // sonic
                    case (int)ParticleManager.magicRangedAux.transspatial: // transspatial
                    case (int)ParticleManager.magicRangedAux.red_orb: // red orb
                        break;

                    default:
                        ProjectMage.sfx.Sound.PlaySnd(ProjectMage.sfx.Sound.sfxIdx, "arrowhit", p.loc, false, -1);
                        hitGore.MakeStab(p.loc, p.traj * -0.25f, p.owner, targ);
                        hitGore.MakeDeathSpatter(targ, p);
                        break;
                }
            }
            base.MakeGore(p, targ, hitGore, block);
        }
    }
}
