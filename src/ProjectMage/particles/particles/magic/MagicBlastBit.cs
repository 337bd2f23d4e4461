/*
 * Drives a family of magic effect particles whose variant is chosen by p.aux. Init seeds
 * per-variant state, Update advances it, and the hit-data overrides and Draw switch on the same
 * aux. No fields are kept here; state lives in generic Particle fields whose meaning shifts with
 * aux, so flags may be a sprite or target index, face a facing or a target or parent index, size a
 * scale, seed or sign, and grounded a phase flag. Update saves the old frame, runs
 * BaseParticle.Update, then compares old and new frame to detect ticks and one-time threshold
 * crossings. Hit probes often move p.loc for a moment and put it back.
 */
using System;
using System.Linq;

using Common;
using ProjectMage.character;
using ProjectMage.director;
using ProjectMage.gamestate;
using ProjectMage.hit;
using ProjectMage.sfx;
using ProjectMage.texturesheet;
using ProjectMage.player;
using Bestiary.monsters;

/// <summary>
/// Magic blast bits.
/// Aux of 1 = deals proc damage.
/// </summary>
namespace ProjectMage.particles.particles.magic
{
    /// <summary>
    /// All per-particle state is read from and written to the Particle argument. Each override
    /// switches on p.aux, and an aux value with no case falls back to BaseParticle or, in Init,
    /// Update and Draw, simply gets no variant-specific handling.
    /// </summary>
    public class MagicBlastBit : BaseParticle
    {
        #region Virtual functions

        /// <summary>
        /// Copies the arguments into p first so each variant case can read and adjust them. The
        /// matching case then overwrites frame, flags, face, size, rotation or rDir with its own
        /// starting values. base.Init at the end is handed the original arguments, not the adjusted
        /// fields of p.
        /// </summary>
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation,
            int flags, int aux, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.flags = flags;
            p.aux = aux;

            // frame acts as the particle's life clock; every threshold in Update and Draw is
            // measured against it, so 1.0 is the starting value for any variant whose case does
            // not set its own.
            p.frame = 1.0f;
            p.owner = owner;

            // Aux values without a case here, such as 1, keep the values copied above unchanged.
            switch(p.aux)
            {
                // owl;
                case 32:
                    p.frame = 1.0f;
                    // Owl: flags becomes a random number that Draw uses both to pick one of three
                    // sprites (85 + flags % 3) and, by its parity, to turn the sprite half a
                    // revolution.
                    p.flags = hv.GetRandomInt(0, 100);
                    {
                        // minFrame is the same 1 - size point that UpdateOwl calls contFrame. With
                        // frame fixed at 1.0 the test only passes when size is negative: size -0.2
                        // gives minFrame 1.2 and frame becomes 1.3, leaving a 0.1 stretch of frame
                        // before the dive point.
                        float minFrame = 1.0f - p.size;

                        if (p.frame < minFrame)
                        {
                            p.frame = minFrame + 0.1f;      // + 0.1f to give a sense of motion.
                        }
                    }
                    break;
                // messiah;
                case 31:
                    // Messiah: frame starts at 2.0, and size is replaced by a random 0 to 1 value
                    // that UpdateMessiah hashes into per-particle angles and a radius that stay
                    // fixed because size is not changed again for this aux.
                    p.frame = 2.0f;
                    p.flags = hv.GetRandomInt(0, 100);
                    p.size = hv.GetRandomFloat(0f, 1f);
                    break;
                // great sword;
                case 15:
                    p.frame = 2.0f;
                    // Great sword: size is reduced to the sign of the horizontal trajectory, -1 or
                    // 1, and Draw uses DrawFlipped whenever size is not positive.
                    if (p.traj.X < 0f)
                    {
                        p.size = -1f;
                    }
                    else
                    {
                        p.size = 1f;
                    }
                    // rDir keeps the size argument as this blade's orbit phase; UpdateForce adds
                    // it to the parent's frame so blades with different phases sit at different
                    // angles on the circle.
                    p.rDir = size;
                    // flags is a sprite index from 195 to 198 inclusive, and grounded = true marks
                    // the orbiting phase; UpdateForce clears it when the blade is launched.
                    p.flags = hv.GetRandomIntIncl(195, 198);
                    p.grounded = true;
                    break;
                    
                // time;
                case 6:
                    {
                        // Time: a 0.5 frame life. face is drawn at random and the else branch
                        // covers every non-zero value, so the slash starts 1.5 radians to one side
                        // and sweeps back at 7 radians per second, or the mirror of that.
                        p.frame = 0.5f;
                        p.face = hv.GetRandomInt(0, 2);
                        if (p.face == 0)
                        {
                            p.rotation -= 1.5f;
                            p.rDir = 7.0f;
                        }
                        else
                        {
                            p.rotation += 1.5f;
                            p.rDir = -7.0f;
                        }
                    }
                    break;

                // demons;
                case 10:
                    // Demons: life runs from 5.0. The spin direction is chosen from the launch
                    // rotation, negative below a quarter turn and positive otherwise, with a
                    // magnitude of 2 to 6 radians per second.
                    p.frame = 5.0f;
                    p.rDir = 0.0f;
                    if (p.rotation < (float)(Math.PI * 0.5))
                    {
                        p.rDir = hv.GetRandomFloat(-2.0f, -6.0f);
                    }
                    else
                    {
                        p.rDir = hv.GetRandomFloat(2.0f, 6.0f);
                    }
                    // size starts at 0 so the glint drawn in Draw stays hidden until UpdateDemon
                    // sets size to 0.3 on landing.
                    p.size = 0f;
                    break;

                // books;
                case 12:
                    // Books: flags is a random sprite index from 154 to 171 inclusive.
                    p.flags = hv.GetRandomIntIncl(154, 171);
                    p.frame = 1.0f;
                    break;

                // shurrikin;
                case 5:
                    // Shuriken: the launch angle is jittered by up to 0.12 radians, flags becomes
                    // the fixed sprite 78, and the incoming flags argument moves to face as the
                    // side used to mirror drift and drawing. size becomes a random 0.5 to 1 scale.
                    p.rotation = rotation + hv.GetRandomFloat(-.12f, .12f);
                    p.frame = 1.0f;
                    p.flags = 78;
                    p.face = flags;
                    p.size = hv.GetRandomFloat(0.5f, 1.0f);
                    break;

                // ice crystal;
                case 14:
                    // Ice crystal: flags is a random sprite index from 40 to 42 inclusive.
                    p.flags = hv.GetRandomIntIncl(40, 42);
                    break;

                // lightning;
                case 3:
                // Emperor's Meteor.
                case 33:
                {
                    // flags -1 means no target; otherwise it holds a CharMgr.character index that
                    // UpdateLightning homes on. An owner index of -1 or an owner that no longer
                    // exists leaves the bolt untargeted.
                    p.flags = -1;
                    if ((p.owner > -1) && CharMgr.character[p.owner].exists)
                    {
                        Character ownerChar = CharMgr.character[p.owner];

                        // An owner with active AI lends its current target. Only an owner without
                        // active AI searches for the nearest target, so an AI owner with no target
                        // launches the bolt untargeted.
                        if (ownerChar.charAI.active)
                        {
                            if (ownerChar.charAI.targetIdx > -1)
                            {
                                p.flags = ownerChar.charAI.targetIdx;
                            }
                        }
                        else
                        {
                            int targetIdx = this.FindNearestTarget(p, true);

                            if (targetIdx > -1)
                            {
                                p.flags = targetIdx;
                            }
                        }
                    }
                    // Life starts at 5.0; UpdateLightning slows the bolt while frame is above 4.0.
                    p.frame = 5.0f;
                    break;
                }
                // magic;
                case 13:
                    // Magic: the sprite is pointed along the launch trajectory.
                    p.rotation = Trig.GetAngle(p.traj, new Vector2());
                    break;

                // necro sword;
                case 19:
                    // Necro sword: the flags argument becomes face. The trajectory is reset to a
                    // unit horizontal vector, -1 when face is 1 and +1 otherwise, which
                    // UpdateUndead then multiplies up to its speed cap.
                    Sound.PlaySnd(Sound.sfxIdx, "necrosword", p.loc, false);
                    p.face = flags;
                    p.frame = 3.0f;
                    p.traj.Y = 0f;
                    if (p.face == 1)
                    {
                        p.traj.X = -1f;
                    }
                    else
                    {
                        p.traj.X = 1f;
                    }
                    break;

                // flies;
                case 7:
                    {
                        Sound.PlaySnd(Sound.sfxIdx, "flies", p.loc, false);

                        p.frame = 4.0f;
                        // Flies: face is used as the target character index, -1 until one is
                        // found; UpdateFlesh keeps searching while it stays -1.
                        p.face = -1;

                        if (p.owner > -1 && CharMgr.character[p.owner].exists)
                        {
                            Character ownerChar = CharMgr.character[p.owner];

                            if (ownerChar.charAI.active)
                            {
                                if (ownerChar.charAI.targetIdx > -1)
                                {
                                    p.face = ownerChar.charAI.targetIdx;
                                }
                            }
                            else
                            {
                                // Unlike the lightning case, the search result is stored as-is,
                                // including -1 when nothing is found.
                                p.face = this.FindNearestTarget(p, true);
                            }
                        }
                    }
                    break;

                // sand impact;
                case 25:
                case 9:
                    // Sand and claw impacts share one setup and differ only in the sprite range
                    // (63 to 65 against 57 to 59). Each gets a short random life of 0.8 to 1.0, a
                    // small random spin and a 1.0 to 1.5 scale.
                    p.frame = hv.GetRandomFloat(0.8f, 1.0f);
                    p.rDir = hv.GetRandomFloat(-1f, 1f);
                    p.flags = hv.GetRandomIntIncl(63, 65);
                    p.size = hv.GetRandomFloat(1.0f, 1.5f);
                    break;

                // claw impact;
                case 11:
                    p.frame = hv.GetRandomFloat(0.8f, 1.0f);
                    p.rDir = hv.GetRandomFloat(-1f, 1f);
                    p.flags = hv.GetRandomIntIncl(57, 59);
                    p.size = hv.GetRandomFloat(1.0f, 1.5f);
                    break;

                // refract;
                case 17:
                    // Refract: lives for a single Update, which makes one hit check and removes
                    // it.
                    p.frame = 1.0f;
                    break;

                // purple bolt;
                case 20:
                    // Purple bolt: a short random life, one of two sprites and a slow random spin;
                    // Update moves it itself.
                    p.frame = hv.GetRandomFloat(0.4f, 0.6f);
                    p.flags = hv.GetRandomIntIncl(94, 95);
                    p.rDir = hv.GetRandomFloat(-0.5f, 0.5f);
                    break;
                
                // hazewraith bolt;
                case 28:
                    p.frame = 1f;
                    // Hazewraith bolt: pointed along its launch trajectory like the magic case.
                    p.rotation = Trig.GetAngle(p.traj, new Vector2());
                    break;

                // basic;
                case 2:
                    // Basic: nothing to seed; Draw renders it once and removes it.
                    break;
            }

            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        /// <summary>
        /// Gets the current damage mod adjuster for the current frame.
        /// </summary>
        public override float GetBossDamageAdjuster(Particle p)
        {
            // Returns the adjuster value per variant: time slashes 0.3, books 0.5 and ice crystals
            // 0.25, while all others defer to BaseParticle.
            switch (p.aux)
            {
                case 6:
                    return 0.3f;
                case 12:
                    return 0.5f;
                case 14:
                    return 0.25f;
                default:
                    return base.GetBossDamageAdjuster(p);
            }
        }

        internal override bool IgnoreEtherealFrame(Particle p)
        {
            // Lightning (3) and books (12) report true. Emperor's Meteor shares lightning's update
            // but not this override, and defers to BaseParticle.
            switch (p.aux)
            {
                case 3:
                case 12:
                    return true;
                default:
                    return base.IgnoreEtherealFrame(p);
            }
        }

        /// <summary>
        /// Updates the particle.
        /// </summary>
        /// <param name="p"></param>
        /// <param name="frameTime"></param>
        public override void Update(Particle p, float frameTime)
        {
            // record;
            Vector2 pLoc = p.loc;
            // pFrame and pLoc capture the state before base.Update advances the particle, and the
            // variant updates compare them with the new values. A test like (int)(frame * 30) !=
            // (int)(pFrame * 30) fires once per 1/30 of frame crossed, e.g. 0.50 to 0.48 gives 15
            // against 14.
            float pFrame = p.frame;

            base.Update(p, frameTime);

            // Variant logic is skipped once the particle no longer exists after base.Update.
            if (p.exists)
            {
                switch (p.aux)
                {
                    // owl;
                    case 32:
                        this.UpdateOwl(p, frameTime, pFrame);
                        break;

                    // messiah;
                    case 31:
                        this.UpdateMessiah(p, frameTime, pFrame);
                        break;

                    // great sword;
                    case 15:
                        this.UpdateForce(p, frameTime, pFrame);
                        break;

                    // time;
                    case 6:
                        this.UpdateTime(p, frameTime, pFrame);
                        break;

                    // demons;
                    case 10:
                        this.UpdateDemon(p, pLoc, frameTime, pFrame);
                        break;

                    // books;
                    case 12:
                        this.UpdateBooks(p, frameTime, pFrame);
                        break;

                    // hazewraith bolt;
                    case 28:
                        this.UpdateHazewraith(p, frameTime, pFrame);
                        break;

                    // purple bolt;
                    case 20:
                        // Purple bolt integrates its own movement and spin here; this class makes
                        // no hit check for it.
                        p.loc += p.traj * frameTime;
                        p.rotation += p.rDir * frameTime;
                        break;

                    // refract;
                    case 17:
                        // Refract hits at most once: a single check on its first Update, then it
                        // is removed whether or not it connected.
                        HitManager.CheckHit(p);
                        p.exists = false;
                        break;

                    // flies;
                    case 7:
                        this.UpdateFlesh(p, frameTime, pFrame);
                        break;

                    // necro sword;
                    case 19:
                        this.UpdateUndead(p, frameTime, pFrame);
                        break;

                    // air;
                    case 13:
                        this.UpdateAir(p, frameTime, pFrame);
                        break;

                    // shurrikin;
                    case 5:
                        // hit many times!
                        if (p.frame > 0.9f)
                        {
                            // While frame is above 0.9, each 1/30 tick drops a type-28 particle
                            // that rises and drifts toward the face side as frame falls. At frame
                            // 0.95 with face 1 the spawn sits 50 units sideways of the particle
                            // and 150 units toward -Y, plus up to 40 random in X.
                            if (((int)(p.frame * 30)) != ((int)(pFrame * 30)))
                            {
                                ParticleManager.AddNormalParticle(28, p.loc + new Vector2(hv.GetRandomFloat(-40f, 40f)
                                    + (1f - p.frame) * 2000f * (p.face - 0.5f), (1f - p.frame) * -3000f), hv.GetRandomVec2(-50f, 50f,
                                    -600f, 0f) + new Vector2((p.face - 0.5f) * 200f, 0f), p.size, 0f, p.flags, p.aux, p.owner);
                            }

                            // Four hit probes per update: two columns at -50 and +50 in X, each
                            // tested at two heights that grow as frame falls. At frame 0.95, face
                            // 1 and size 1 the columns shift by 25 and the heights are -100 and
                            // -150, giving probes at (-25, -100), (-25, -150), (75, -100) and (75,
                            // -150) relative to the saved location.
                            Vector2 tempLoc = p.loc;

                            for (int i = 0; i < 2; i++)
                            {
                                p.loc = tempLoc + new Vector2(i * 100f - 50f + (1f - p.frame)
                                          * (p.face - 0.5f) * 1000f, (1f - p.frame) * -2000f * p.size);
                                HitManager.CheckHit(p);
                                p.loc = tempLoc + new Vector2(i * 100f - 50f + (1f - p.frame)
                                                        * (p.face - 0.5f) * 1000f, (1f - p.frame) * -3000f * p.size);
                                HitManager.CheckHit(p);
                            }

                            // The saved location is restored so the probes do not move the
                            // particle.
                            p.loc = tempLoc;
                        }

                        // Fires once, on the update where frame drops past 0.2, leaving a short
                        // column of four type-28 particles whose spacing scales with size.
                        if (pFrame > 0.2f && p.frame <= 0.2f)
                        {
                            for (int i = 0; i < 4; i++)
                            {
                                ParticleManager.AddNormalParticle(28, p.loc + new Vector2(hv.GetRandomFloat(-40f, 40f) + i
                                    * (p.face - 0.5f) * 30f * p.size, i * -90f * p.size), hv.GetRandomVec2(-50f, 50f,
                                        -10f, 0f), p.size, 0f, p.flags, p.aux, p.owner);
                            }
                        }
                        break;

                    // lightning;
                    case 3:
                    // Emperor's Meteor.
                    case 33:
                        // Lightning and Emperor's Meteor share all update logic; they differ only
                        // in the hit data and drawing chosen by the other overrides.
                        this.UpdateLightning(p, frameTime, pFrame);
                        break;
                    
                    // ice crystal;
                    case 14:
                        this.UpdateIce(p, frameTime, pFrame);
                        break;

                    // sand impact;
                    case 25:
                    case 9:
                    // claw impact;
                    case 11:
                        // if on new frame...
                        if (((int)(p.frame * 30)) != ((int)(pFrame * 30)))
                        {
                            // Each 1/30 tick keeps 80% of the velocity, so this drag is tied to
                            // frame ticks, while the Y change below is scaled by frameTime.
                            p.traj *= 0.8f;
                        }

                        // A steady 300 per second change toward -Y, and a spin at rDir radians per
                        // second.
                        p.traj.Y -= (300f * frameTime);
                        p.rotation += (p.rDir * frameTime);
                        break;
                }
            }
        }

        /// <summary>
        /// Owl.
        /// </summary>
        /// <param name="p"></param>
        /// <param name="frameTime"></param>
        /// <param name="pFrame"></param>
        private void UpdateOwl(Particle p, float frameTime, float pFrame)
        {
            // contFrame splits the owl's life: above it the owl coasts, slows and turns; at it the
            // owl dives; below it the owl can hit. With size 0.6 the dive happens at frame 0.4.
            float contFrame = 1.0f - p.size;

            // if on new frame...
            if (p.frame > contFrame)
            {
                if (((int)(pFrame * 30)) != ((int)(p.frame * 30)))
                {
                    // Velocity drops by 20% on each 1/30 tick before the dive point.
                    p.traj *= 0.8f;
                }
            }

            // During the 0.1 of frame just before the dive, rotation eases toward 1.5π. The
            // difference is first wrapped into -π..π so it turns the short way: rotation 0.2 gives
            // a raw diff of 4.51, wrapped to -1.77.
            if (p.frame > contFrame && p.frame < (contFrame + 0.1f))
            {
                float diff = ((float)(Math.PI* 1.5)) - p.rotation;
                while (diff > (float)(Math.PI))
                {
                    diff -= 2 * (float)(Math.PI);
                }
                while (diff < (float)(-Math.PI))
                {
                    diff += 2 * (float)(Math.PI);
                }
                // Turns at 10 times the remaining wrapped difference per second, so the turn slows
                // as the rotation nears its goal.
                p.rotation += (diff * frameTime * 10f);
            }

            // Runs once, on the update where frame falls past contFrame. Sound timer 5 gates the
            // paired sounds and is set to 0.05 after they play. The owl is launched at 2000 in +Y
            // with a random X of up to 500 either way.
            if (pFrame > contFrame && p.frame <= contFrame)
            {
                if (Sound.CanPlayTimerSnd(5))
                {
                    Sound.PlaySnd(Sound.sfxIdx, "shinebase", p.loc, false);
                    Sound.PlaySnd(Sound.sfxIdx, "feathers", p.loc, false);
                    Sound.SetTimer(5, 0.05f);
                }

                p.traj.Y = 2000f;
                p.traj.X = hv.GetRandomFloat(-500f, 500f);

                // GetAngle is called here with the origin first, the reverse of the order used in
                // Init.
                p.rotation = Trig.GetAngle(new Vector2(), p.traj);
            }

            // This class only checks the owl for hits and collisions after the dive.
            if (p.frame < contFrame)
            {
                // trailing sparkle;
                if (((int)(p.frame * 30)) != ((int)(pFrame * 30)) && hv.CoinToss(0.1f))
                {
                    // A 0.1 coin toss on each 1/30 tick leaves a sparkle moving with the owl at
                    // half to full its speed.
                    ParticleManager.AddAdditiveParticle(32, p.loc, p.traj * hv.GetRandomFloat(0.5f, 1.0f)
                        + hv.GetRandomVec2(-1f, 1f, -1f, 1f) * 100f, hv.GetRandomFloat(0.5f, 1.0f),
                        p.rotation, p.flags, p.aux, p.owner);
                }

                // A hit or a wall collision ends the owl with the gated sound pair and four
                // sparkles thrown back against the travel direction.
                if (HitManager.CheckHit(p) || CharCols.TestCol(p.loc, false))
                {
                    if (Sound.CanPlayTimerSnd(5))
                    {
                        Sound.PlaySnd(Sound.sfxIdx, "shinebase", p.loc, false);
                        Sound.PlaySnd(Sound.sfxIdx, "feathers", p.loc, false);
                        Sound.SetTimer(5, 0.05f);
                    }

                    for (int i = 0; i < 4; i++)
                    {
                        ParticleManager.AddAdditiveParticle(32, p.loc, p.traj * hv.GetRandomFloat(0.0f, -0.5f)
                        + hv.GetRandomVec2(-1f, 1f, -1f, 1f) * 800f, hv.GetRandomFloat(0.5f, 1.0f),
                        p.rotation, p.flags, p.aux, p.owner);
                    }

                    p.exists = false;
                }
            }
        }

        /// <summary>
        /// Shuriken and messiah report 2; all others defer to BaseParticle.
        /// </summary>
        public override int GetBludgeon(Particle p)
        {
            switch (p.aux)
            {
                case 5:
                case 31:
                    return 2;
                default:
                    return base.GetBludgeon(p);
            }
        }

        /// <summary>
        /// Messiah.
        /// </summary>
        /// <param name="p"></param>
        /// <param name="frameTime"></param>
        /// <param name="pFrame"></param>
        private void UpdateMessiah(Particle p, float frameTime, float pFrame)
        {
            // randomized per particle angles;
            float rand0 = p.size * 5819347f;
            // The fractional parts of size times large constants give values that stay fixed for
            // this particle. rand0 lies in -0.5..0.5. rand1 is an angle in 0..2π that also drifts
            // with frame at a rate set by rand0. rand2 is a 0..1 radius factor.
            rand0 -= (int)rand0;
            rand0 -= 0.5f;
            float rand1 = p.size * 1731.128f;
            rand1 -= (int)rand1;
            rand1 *= 2.0f * (float)(Math.PI);
            rand1 += (p.frame * rand0 * 10.0f);
            float rand2 = p.size * 3713.1802f;
            rand2 -= (int)rand2;

            // if the character exists...;
            if (p.face > -1)
            {
                // face is used as an index into ParticleManager.particleList[5], the particle this
                // blade gathers around; a face of -1 leaves the blade untouched here.
                Particle chargePar = ParticleManager.particleList[5].particle[p.face];

                if (!p.grounded)
                {
                    // move towards player;
                    Vector2 targetLoc = chargePar.loc + new Vector2((float)Math.Cos(rand1), (float)Math.Sin(rand1)) * rand2 * 200f;
                    targetLoc += hv.GetRandomVec2(-10f, 10f, -10f, 10f);

                    // The target point sits on a circle of up to 200 units around that particle at
                    // this blade's own angle, jittered by 10. traj is set to 20 times the offset,
                    // so the blade closes in faster the farther away it is.
                    p.traj = (targetLoc - p.loc) * 20f;

                    // angle tow;
                    if (((int)(pFrame * 10)) != ((int)(p.frame * 10)))
                    {
                        // Every tenth of frame the blade re-aims; the target angle depends on the
                        // followed particle's face and is shifted by rand0 so blades fan out.
                        float targetRot;

                        if (chargePar.face == 1)
                        {
                            targetRot = 0.5707964f - rand0;
                        }
                        else
                        {
                            targetRot = 2.5707965f + rand0;
                        }

                        // The difference is wrapped into -π..π, clamped to ±0.5, and only 25% to
                        // 50% of it is applied, so each re-aim turns at most 0.25 radians.
                        float diff = targetRot - p.rotation;
                        while (diff > (float)(Math.PI))
                        {
                            diff -= 2 * (float)(Math.PI);
                        }
                        while (diff < (float)(-Math.PI))
                        {
                            diff += 2 * (float)(Math.PI);
                        }
                        if (diff > 0.5f)
                        {
                            diff = 0.5f;
                        }
                        if (diff < -0.5f)
                        {
                            diff = -0.5f;
                        }
                        p.rotation += (diff * hv.GetRandomFloat(0.25f, 0.5f));
                    }

                    // if close, start descending;
                    if (chargePar.frame < (0.5f - rand0 * 0.1f))
                    {
                        // Once the followed particle's frame drops below 0.5 minus a tenth of
                        // rand0 (rand0 0.2 gives 0.48), the blade shakes the screen. It then
                        // switches to its launched phase via grounded and flies along its current
                        // rotation at 3600.
                        QuakeManager.SetQuake(1f, p.loc);
                        p.grounded = true;
                        p.traj = new Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation)) * 3600f;
                    }

                    this.DespawnIfOwnerStaggered(p);
                }
                else
                {
                    // trailing sparkle;
                    if (((int)(p.frame * 30)) != ((int)(pFrame * 30)) && hv.CoinToss(0.1f))
                    {
                        // In the launched phase, a 0.1 coin toss on each 1/30 tick leaves a
                        // sparkle behind the blade.
                        ParticleManager.AddNormalParticle(32, p.loc, p.traj * hv.GetRandomFloat(0.0f, 0.1f)
                            + hv.GetRandomVec2(-1f, 1f, -1f, 1f) * 300f, hv.GetRandomFloat(0.5f, 1.0f),
                            p.rotation, p.flags, p.aux, p.owner);
                    }

                    // A hit or a wall collision removes the blade with a sound and eight particles
                    // thrown back along its path.
                    if (HitManager.CheckHit(p) || CharCols.TestCol(p.loc, false))
                    {
                        Sound.PlaySnd(Sound.sfxIdx, "treehit", p.loc, false);

                        for (int i = 0; i < 8; i++)
                        {
                            ParticleManager.AddNormalParticle(32, p.loc, p.traj * hv.GetRandomFloat(0.0f, -0.5f)
                            + hv.GetRandomVec2(-1f, 1f, -1f, 1f) * 500f, hv.GetRandomFloat(0.5f, 1.0f),
                            p.rotation, p.flags, p.aux, p.owner);
                        }

                        p.exists = false;
                    }
                }
            }
        }

        /// <summary>
        /// Force.
        /// </summary>
        /// <param name="p"></param>
        /// <param name="frameTime"></param>
        /// <param name="pFrame"></param>
        private void UpdateForce(Particle p, float frameTime, float pFrame)
        {
            // Not grounded means launched: the blade flies on until a hit or a wall collision
            // removes it with six particles.
            if (!p.grounded)
            {
                if (ProjectMage.hit.HitManager.CheckHit(p) || CharCols.TestCol(p.loc, false))
                {
                    for (int i = 0; i < 6; i++)
                    {
                        ParticleManager.AddNormalParticle(32, p.loc, p.traj * hv.GetRandomFloat(-0.1f, 0.51f)
                            + hv.GetRandomVec2(-400f, 400f, -400f, 400f), hv.GetRandomFloat(0.95f, 2.5f),
                            p.rotation, p.flags, p.aux, p.owner);
                    }

                    p.exists = false;
                }
            }
            else
            {
                // face is the index of the parent particle in ParticleManager.particleList[4]. The
                // orbit logic only runs while that slot holds a live type-30 particle with the
                // same owner, so a reused or dead slot stops it.
                int targIdx = p.face;

                // parent exists;
                if (targIdx > -1)
                {
                    Particle charPar = ParticleManager.particleList[4].particle[targIdx];

                    if ((charPar.type == 30) && (charPar.owner == p.owner) && charPar.exists)
                    {
                        // orbit towards player;
                        float circleProgress = ((p.rDir + charPar.frame * 0.15f) / 0.8f) * (float)(2 * (float)(Math.PI));
                        // The orbit angle is rDir plus 0.15 of the parent's frame, scaled so 0.8
                        // is a full turn. rDir 0.2 and parent frame 1.0 give 0.35 / 0.8 × 2π ≈
                        // 2.75 radians, 180 units from the parent.
                        Vector2 targetLoc = charPar.loc + new Vector2((float)Math.Cos(circleProgress),
                            (float)Math.Sin(circleProgress)) * 180f;

                        // offset force loc so that even with the same circleProgress angle, they're two different locations;
                        if (((int)(targetLoc.X / 10f) % 3) == 0)
                        {
                            // Both offsets are chosen from the target X, bucketed by 10 and by 17,
                            // pushing blades that share an angle apart by 30 in each axis.
                            targetLoc.X += 30f;
                        }
                        else
                        {
                            targetLoc.X -= 30f;
                        }

                        if (((int)(targetLoc.X / 17f) % 3) == 0)
                        {
                            targetLoc.Y += 30f;
                        }
                        else
                        {
                            targetLoc.Y -= 30f;
                        }

                        // The blade eases 10 × frameTime of the way to the target each update
                        // instead of snapping to it.
                        p.loc += (targetLoc - p.loc) * frameTime * 10f;

                        // Four times per unit of frame the blade re-aims. It takes the owner AI's
                        // target when AI is active, or the nearest target when AI is inactive or
                        // has none. With no target found, it faces along the parent's horizontal
                        // travel.
                        if (((int)(p.frame * 4f)) != ((int)(pFrame * 4f)))
                        {
                            // check owner's ai;
                            int targetIdx = -1;

                            if (p.owner > -1)
                            {
                                Character owner = CharMgr.character[p.owner];

                                if (owner.charAI.active)
                                {
                                    targetIdx = owner.charAI.targetIdx;
                                }

                                if (targetIdx < 0)
                                {
                                    targetIdx = this.FindNearestTarget(p, true);
                                }

                                if (targetIdx > -1)
                                {
                                    // The aim point is the target's location shifted in Y by minus
                                    // half its monster shadow height; GetAngle takes the aim point
                                    // first and the blade second.
                                    Vector2 targetCenter = CharMgr.character[targetIdx].loc + new Vector2(0f,
                                        MonsterCatalog.monsterDef[CharMgr.character[targetIdx].monsterIdx].shadowHeight * -0.5f);

                                    p.rotation = Trig.GetAngle(targetCenter, p.loc);
                                }
                                else
                                {
                                    if (charPar.traj.X > 0f)
                                    {
                                        p.rotation = 0f;
                                    }
                                    else
                                    {
                                        p.rotation = (float)(Math.PI);
                                    }
                                }
                            }
                        }

                        // sync fade-out to particle fade-out;
                        if (charPar.frame < (1.0f - (int)(p.loc.X * 2f) % 10 * 0.02f))
                        {
                            // The enclosing test launches the blade once the parent's frame drops
                            // below 1 minus 0.02 per unit of ((int)(X × 2)) % 10, so blades at
                            // different X fire at slightly different moments. X 103.4 gives 206,
                            // remainder 6, threshold 0.88.
                            p.traj = new Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation)) * 2000f;
                            for (int i = 0; i < 6; i++)
                            {
                                int idx = ParticleManager.AddNormalParticle(32, p.loc, p.traj * hv.GetRandomFloat(0.1f,
                                    1f) + hv.GetRandomVec2(-400f, 400f, -400f, 400f), hv.GetRandomFloat(0.5f, 1.5f),
                                    p.rotation, p.flags, p.aux, p.owner);

                                // AddNormalParticle returns -1 when no shard was added; otherwise
                                // the index is looked up in list 4, and AdoptHVals with 1.0 gives
                                // the shard the blade's hit values.
                                if (idx > -1)
                                {
                                    ParticleManager.particleList[4].particle[idx].AdoptHVals(p, 1.0f);
                                }

                                ParticleManager.AddAdditiveParticle(28,
                                    p.loc + hv.GetRandomVec2(-70f, 70f, -70f, 70f),
                                    p.traj * hv.GetRandomFloat(0.1f, 1f) + hv.GetRandomVec2(-400f, 400f, -400f, 400f),
                                    hv.GetRandomFloat(0.125f, 0.35f),
                                    hv.GetRandomFloat(0f, 2f * (float)(Math.PI)),
                                    p.flags, p.aux, p.owner);
                            }
                            // Clearing grounded hands the blade to the launched branch at the top
                            // on the next update.
                            p.grounded = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Time.
        /// </summary>
        /// <param name="p"></param>
        /// <param name="frameTime"></param>
        /// <param name="pFrame"></param>
        private void UpdateTime(Particle p, float frameTime, float pFrame)
        {
            // The slash is a line of hit probes. While frame is between 0.1 and 0.4, each 1/30
            // tick steps 48 units along the rotation twelve times, covering 576 units, then
            // restores the location.
            Vector2 ogLoc = p.loc;

            p.rotation += (p.rDir * frameTime);

            // make 12 attacks;
            if (p.frame < 0.4f && p.frame > 0.1f && ((int)(pFrame * 30)) != ((int)(p.frame * 30)))
            {
                Vector2 tempTraj = new Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation));
                tempTraj *= 48f;

                for (int i = 0; i < 12; i++)
                {
                    p.loc += tempTraj;
                    HitManager.CheckHit(p);
                }

                p.loc = ogLoc;
            }
        }

        /// <summary>
        /// Demon (Claymore).
        /// </summary>
        /// <param name="p"></param>
        /// <param name="pLoc"></param>
        /// <param name="frameTime"></param>
        /// <param name="pFrame"></param>
        private void UpdateDemon(Particle p, Vector2 pLoc, float frameTime, float pFrame)
        {
            // WINDUP;
            if ((pFrame > 4.0f) && (p.frame <= 4.0f))
            {
                // On the update where frame drops past 4.0, the demon is launched along its
                // rotation at 2500.
                p.traj = new Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation)) * 2500f;
            }

            // DIE;
            if (p.frame <= 4.8f)
            {
                // SPIN;
                if (p.frame > 4.6f)
                {
                    // Between 4.8 and 4.6 it spins at rDir; between 4.6 and 4.0 this method leaves
                    // it alone; from 4.0 down it moves.
                    p.rotation += (p.rDir * frameTime);
                }
                // MOVE;
                else if (p.frame <= 4.0f)
                {
                    // if in the air...
                    if (!p.grounded)
                    {
                        // Airborne demons accelerate by 7000 per second in +Y, and each 1/30 tick
                        // points them along their velocity and leaves a sparkle.
                        p.traj.Y += frameTime * 7000f;

                        if (((int)(p.frame * 30f)) != ((int)(pFrame * 30f)))
                        {
                            p.rotation = Trig.GetAngle(p.traj, new Vector2());

                            ParticleManager.AddAdditiveParticle(32, p.loc, new Vector2(), 1.0f,
                                p.rotation, p.flags, p.aux, p.owner);
                        }

                        // On touching ground, size 0.3 starts the glint and motion stops. The
                        // location goes back to the pre-update position shifted 100 toward -Y,
                        // then to 10 toward -Y from the ground found there. Rotation is averaged
                        // with a quarter turn.
                        if (CharCols.TestCol(p.loc, true))
                        {
                            Sound.PlaySnd(Sound.sfxIdx, "shinebase", p.loc, false);
                            p.size = 0.3f;
                            p.grounded = true;
                            p.traj = new Vector2();
                            p.loc = pLoc + new Vector2(0f, -100f);
                            p.loc.Y = CharCols.GetGround(p.loc) - 10f;
                            float targetRot = (float)(Math.PI * 0.5);
                            p.rotation = (p.rotation + targetRot) * 0.5f;
                        }
                    }
                    else
                    {
                        // wind-down;
                        if (p.size > 0f)
                        {
                            // Grounded demons count the glint down by one unit per second; size
                            // can dip just below 0, which Draw treats as hidden.
                            p.size -= frameTime;
                        }
                    }
                }
            }

            // DEAL DAMAGE;
            if ((p.frame < 4.3f) && HitManager.CheckHit(p))
            {
                // Once frame is below 4.3, hits are checked every update, grounded or not; &&
                // skips CheckHit above that. On a hit the demon bursts into twelve type-15
                // particles thrown back along its rotation at up to 2500 and is removed.
                Sound.PlaySnd(Sound.sfxIdx, "blast", p.loc, false);

                Vector2 backVec = new Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation)) * -2500f;
                for (int i = 0; i < 12; i++)
                {
                    ParticleManager.AddAdditiveParticle(15, p.loc, backVec * hv.GetRandomFloat(0.0f, 1.0f)
                        + hv.GetRandomVec2(-200f, 200f, -200f, 200f), hv.GetRandomFloat(0.25f, 0.5f),
                        p.rotation + hv.GetRandomFloat(-2f, 2f), p.flags, p.aux, p.owner);
                }

                p.exists = false;
            }
        }

        /// <summary>
        /// Lightning.
        /// </summary>
        /// <param name="p"></param>
        /// <param name="frameTime"></param>
        /// <param name="pFrame"></param>
        private void UpdateLightning(Particle p, float frameTime, float pFrame)
        {
            // Every 1/20 of frame a trail particle is left at the bolt.
            if (((int)(pFrame * 20.0f)) != ((int)(p.frame * 20.0f)))
            {
                ParticleManager.AddAdditiveParticle(32, p.loc, new Vector2(), hv.GetRandomFloat(0f, 1f), p.rotation,
                    -1, p.aux, p.owner);
            }

            // home on target;
            if (p.flags > -1)
            {
                // flags is a character index here; homing only runs while that character still
                // exists, otherwise the bolt keeps its rotation.
                Character target = CharMgr.character[p.flags];

                if (target.exists)
                {
                    this.HomeOnTarget(p, target, frameTime, 4f);
                }
            }

            // move twoards player
            float speed = 1400f;

            // slow down during ending frames;
            if (p.frame > 4f)
            {
                // Speed is 1400 but drops by 800 per unit of frame above 4: frame 5.0 gives 600,
                // 4.5 gives 1000, and from 4.0 down it stays at 1400.
                speed -= (p.frame - 4f) * 800f;
            }

            // traj is rebuilt from rotation every update, so steering only works through rotation
            // and any other change to traj is overwritten.
            p.traj = new Vector2((float)Math.Cos(p.rotation) * speed, (float)Math.Sin(p.rotation) * speed);

            // TestCol runs first, so a bolt that reaches terrain ends without a hit check that
            // update.
            if (CharCols.TestCol(p.loc, true) || HitManager.CheckHit(p))
            {
                Sound.PlaySnd(Sound.sfxIdx, "zelem", p.loc, false);

                for (int i = 0; i < 4; i++)
                {
                    // Four fizzle particles spread within 1 radian of the reverse direction at
                    // speeds of 100 to 500.
                    float fizzleRot = p.rotation + (float)(Math.PI) + hv.GetRandomFloat(-1f, 1f);

                    ParticleManager.AddAdditiveParticle(32, p.loc, new Vector2((float)Math.Cos(fizzleRot),
                        (float)Math.Sin(fizzleRot)) * hv.GetRandomFloat(100f, 500f), hv.GetRandomFloat(0f, 1f),
                        fizzleRot, -1, p.aux, p.owner);
                }

                p.exists = false;
            }
        }

        /// <summary>
        /// Hazewraith bolt;
        /// </summary>
        /// <param name="p"></param>
        /// <param name="frameTime"></param>
        /// <param name="pFrame"></param>
        private void UpdateHazewraith(Particle p, float frameTime, float pFrame)
        {
            // if on new frame...
            if (((int)(p.frame * 30)) != ((int)(pFrame * 30)))
            {
                // Each 1/30 tick leaves a refract particle drifting at a tenth of the bolt's
                // velocity plus up to 200 random.
                ParticleManager.AddRefractParticle(32, p.loc, p.traj * 0.1f
                    + hv.GetRandomVec2(-1f, 1f, -1f, 1f) * 200f,
                    0f, p.rotation, p.flags, p.aux, p.owner);
            }

            // A hit or a collision removes the bolt with twelve refract particles scattered up to
            // 400 in each axis.
            if (HitManager.CheckHit(p) || CharCols.TestCol(p.loc, false))
            {
                for (int i = 0; i < 12; i++)
                {
                    ParticleManager.AddRefractParticle(32, p.loc, hv.GetRandomVec2(-1f, 1f, -1f, 1f) * 400f,
                        0f, p.rotation, p.flags, p.aux, p.owner);
                }

                p.exists = false;
            }
        }

        /// <summary>
        /// Air;
        /// </summary>
        /// <param name="p"></param>
        /// <param name="frameTime"></param>
        /// <param name="pFrame"></param>
        private void UpdateAir(Particle p, float frameTime, float pFrame)
        {
            // if on new frame...
            if (((int)(p.frame * 38)) != ((int)(pFrame * 38)))
            {
                // A trail particle every 1/38 of frame, with its size argument taken from the
                // current frame.
                ParticleManager.AddNormalParticle(32, p.loc, hv.GetRandomVec2(-1f, 1f, -1f, 1f)
                    * new Vector2(5f, 5f) + (p.traj * 0.1f),
                    p.frame, p.rotation, -1, p.aux, p.owner);
            }

            // Wall collision is tested before CheckHit, so hitting terrain ends the bolt without a
            // hit check.
            if (CharCols.TestCol(p.loc, false) || HitManager.CheckHit(p))
            {
                Sound.PlaySnd(Sound.sfxIdx, "windhit", p.loc, false);

                for (int i = 0; i < 5; i++)
                {
                    ParticleManager.AddNormalParticle(32, p.loc, hv.GetRandomVec2(-1f, 1f, -1f, 1f)
                        * new Vector2(5f, 5f) + (p.traj * -0.1f),
                        p.frame, p.rotation + hv.GetRandomFloat(-0.75f, 0.75f), -1, p.aux, p.owner);
                }

                p.exists = false;
            }
        }

        /// <summary>
        /// Undead;
        /// </summary>
        /// <param name="p"></param>
        /// <param name="frameTime"></param>
        /// <param name="pFrame"></param>
        private void UpdateUndead(Particle p, float frameTime, float pFrame)
        {
            // if on new frame...
            if (((int)(p.frame * 30)) != ((int)(pFrame * 30)))
            {
                // Each 1/30 tick multiplies horizontal speed by 1.5, clamped below to ±2000.
                // Starting from the unit speed set in Init, 1.5^18 ≈ 1478 and 1.5^19 ≈ 2217, so
                // the blade reaches the cap on its 19th tick.
                p.traj.X *= 1.5f;

                ParticleManager.AddSubtractiveParticle(32, p.loc, new Vector2(),
                    0f, 0f, p.flags, p.aux, p.owner);
            }


            if (p.traj.X > 2000f)
            {
                p.traj.X = 2000f;
            }
            if (p.traj.X < -2000f)
            {
                p.traj.X = -2000f;
            }

            // Keeps the blade on the ground: Y is moved 32 toward -Y before the ground query, so
            // the query starts from that point and not the current one.
            p.loc.Y -= 32f;
            p.loc.Y = CharCols.GetGround(p.loc);

            // tempLoc is the grounded position that the hit probes below offset from and return
            // to.
            Vector2 tempLoc = p.loc;

            // sound effect;
            if (((int)(p.frame * 6f)) != ((int)(pFrame * 6f)))
            {
                // Six sound cues per unit of frame.
                Sound.PlaySnd(Sound.sfxIdx, "necroblade", p.loc, false);
            }

            // many attacks;
            if (((int)(p.frame * 60f)) != ((int)(pFrame * 60f)))
            {
                // Each 1/60 of frame, six probes step 32 units at a time toward -Y from the ground
                // point and alternate 16 units either side in X (i = 0 gives -16, i = 1 gives
                // +16), making a zigzag column 192 units tall.
                for (int i = 0; i < 6; i++)
                {
                    p.loc.Y -= 32f;
                    p.loc.X = tempLoc.X + (((i % 2) - 0.5f) * 32f);
                    HitManager.CheckHit(p);
                }
            }


            p.loc = tempLoc;
        }

        /// <summary>
        /// Ice;
        /// </summary>
        /// <param name="p"></param>
        /// <param name="frameTime"></param>
        /// <param name="pFrame"></param>
        private void UpdateIce(Particle p, float frameTime, float pFrame)
        {
            // if on new frame...
            if (((int)(pFrame * 30)) != ((int)(p.frame * 30)))
            {
                // Each 1/30 tick leaves a back-additive trail particle.
                ParticleManager.AddBackAdditiveParticle(14, p.loc, p.traj * 0.1f,
                    hv.GetRandomFloat(0f, 1f), p.rotation, -1, p.aux, p.owner);
            }

            // A hit or a collision removes the crystal with a sound and six particles.
            if (HitManager.CheckHit(p) || CharCols.TestCol(p.loc, false))
            {
                Sound.PlaySnd(Sound.sfxIdx, "ice3small", p.loc, false);

                for (int i = 0; i < 6; i++)
                {
                    ParticleManager.AddBackAdditiveParticle(32, p.loc,
                        hv.GetRandomVec2(-100f, 100f, -600f, 0f), hv.GetRandomFloat(0.5f, 1.0f),
                        0f, 0, p.aux, p.owner);
                }

                p.exists = false;
            }
        }

        /// <summary>
        /// Flesh.
        /// </summary>
        /// <param name="p"></param>
        /// <param name="frameTime"></param>
        /// <param name="pFrame"></param>
        private void UpdateFlesh(Particle p, float frameTime, float pFrame)
        {
            // if on new frame...
            if (((int)(p.frame * 0.8f)) != ((int)(pFrame * 0.8f)))
            {
                // The loop sound plays whenever (int)(frame × 0.8) changes: starting from frame
                // 4.0, that happens at 3.75, 2.5 and 1.25.
                Sound.PlaySnd(Sound.sfxIdx, "flyloop", p.loc, false);
            }

            // if target exists...
            if (p.face > -1)
            {
                // The swarm steers toward a point 30 to 90 units toward -Y from the target. Its
                // desired speed is 100 plus 300 per unit of frame used: frame 3 gives 400, frame 1
                // gives 1000.
                Vector2 targLoc = CharMgr.character[p.face].loc + new Vector2(0.0f, hv.GetRandomFloat(-30f, -90f));
                Vector2 deltaVec = targLoc - p.loc;
                deltaVec.Normalize();
                deltaVec *= (100f + (4.0f - p.frame) * 300f);

                // if on new frame...
                if (((int)(p.frame * 30)) != ((int)(pFrame * 30)))
                {
                    // Each 1/30 tick closes 3% of the gap between velocity and desired velocity,
                    // giving a gradual turn.
                    p.traj += (deltaVec - p.traj) * 0.03f;
                }
            }
            else
            {
                // Without a target, the search repeats on every update until one is found.
                p.face = this.FindNearestTarget(p, true);
            }

            // if on new frame...
            if (((int)(p.frame * 30)) != ((int)(pFrame * 30)))
            {
                // Each tick leaves a trail particle; below frame 0.5 the same tick also keeps only
                // 60% of velocity, braking the swarm.
                ParticleManager.AddNormalParticle(32, p.loc, new Vector2(), 1.0f, 0.0f, p.flags,
                    p.aux, p.owner);

                // slow down on entrance;
                if (p.frame < 0.5f)
                {
                    p.traj *= 0.6f;
                }
            }

            // Hits only count between frames 3.5 and 0.5. A hit or collision plays a sound, sheds
            // five particles and sets frame to 0.5, which ends the hit window and jumps straight
            // to the braking tail.
            if (p.frame > 0.5f && p.frame < 3.5f)
            {
                if (HitManager.CheckHit(p) || CharCols.TestCol(p.loc, false))
                {
                    Sound.PlaySnd(Sound.sfxIdx, "flies", p.loc, false);

                    for (int i = 0; i < 5; i++)
                    {
                        ParticleManager.AddNormalParticle(32, p.loc, p.traj * hv.GetRandomVec2(-0.25f, -0.5f, -0.25f, -0.5f),
                            0f, p.rotation, 0, p.aux, p.owner);
                    }

                    p.frame = 0.5f;
                }
            }
        }

        /// <summary>
        /// Books;
        /// </summary>
        /// <param name="p"></param>
        /// <param name="frameTime"></param>
        /// <param name="pFrame"></param>
        private void UpdateBooks(Particle p, float frameTime, float pFrame)
        {
            // if on new frame and coin toss
            if (((int)(p.frame * 30)) != ((int)(pFrame * 30)) && hv.CoinToss(0.2f))
            {
                // A 0.2 coin toss on each 1/30 tick leaves a trail particle.
                ParticleManager.AddNormalParticle(32, p.loc, (p.traj * 0.1f) + hv.GetRandomVec2(-1f, 1f, -1f, 1f)
                    * 50f, 0f, p.rotation, p.flags, p.aux, p.owner);
            }

            // A hit or collision removes the book with a sound and five particles of each of two
            // types thrown back along its path.
            if (HitManager.CheckHit(p) || CharCols.TestCol(p.loc, false))
            {
                Sound.PlaySnd(Sound.sfxIdx, "arrowhit", p.loc, false);

                for (int i = 0; i < 5; i++)
                {
                    ParticleManager.AddNormalParticle(35, p.loc, p.traj * hv.GetRandomFloat(0.0f, -0.5f)
                        + hv.GetRandomVec2(-1f, 1f, -1f, 1f) * new Vector2(300f, 300f),
                        1f, p.rotation, p.flags, p.aux, p.owner);
                    ParticleManager.AddNormalParticle(15, p.loc, p.traj * hv.GetRandomFloat(0.0f, -0.75f)
                        + hv.GetRandomVec2(-1f, 1f, -1f, 1f) * new Vector2(900f, 900f),
                        1f, p.rotation, p.flags, p.aux, p.owner);
                }

                p.exists = false;
            }
        }

        /// <summary>
        /// Fire (1) and ice crystal (14) are the only variants reported as proc, matching
        /// GetProcFac below, which gives them 1 and everything else 0.
        /// </summary>
        public override bool IsProc(Particle p)
        {
            switch(p.aux)
            {
                case 1:     // fire
                case 14:     // ice
                    return true;
                default:
                    return false;
            }
        }

        public override float GetProcFac(Particle p)
        {
            switch (p.aux)
            {
                case 1:     // fire
                case 14:     // ice
                    return 1f;
                default:
                    return 0f;
            }
        }

        public override bool NeedsHVals(Particle p)
        {
            return true;
        }
        /// <summary>
        /// hVals is left untouched when the owner index is -1 or the owner no longer exists. Player
        /// owners copy their weapon slot's values through their equipment, scaled per variant, and
        /// return. Everyone else fills chosen entries from baseFac in the switch below.
        /// </summary>
        public override void PopulateHVals(float[] hVals, Particle p)
        {
            // from a character;
            if ((p.owner > -1) && CharMgr.character[p.owner].exists)
            {
                Character owner = CharMgr.character[p.owner];
                MonsterDef ownerMDef = MonsterCatalog.monsterDef[owner.monsterIdx];
                // baseFac stays 1 for an owner that is neither a monster-type definition nor a
                // player, so such owners still reach the switch below at unit strength.
                float baseFac = 1f;

                // monster;
                if (ownerMDef.type == 1)
                {
                    // Monster owners scale every entry by their attack power; e.g. power 2 with
                    // claw impact sets entries 1 and 3 to 1 each.
                    baseFac = this.GetMonsterAttackPower(owner, ownerMDef);
                }
                // player;
                else if (owner.playerIdx > -1)
                {
                    Player ownerPlayer = owner.GetPlayer();

                    switch (p.aux)
                    {
                        // air and ice crystal;
                        case 13:
                        case 14:
                            ownerPlayer.equipment.PopulateHVals(hVals, ownerPlayer.equipment.GetWeaponSlotIdx(), true);
                            break;

                        // refract;
                        case 17:
                            ownerPlayer.equipment.PopulateHVals(hVals, ownerPlayer.equipment.GetWeaponSlotIdx(), true);

                            // Refract keeps a tenth of the weapon's values, great sword and book
                            // 0.6, and lightning 0.25. Air, ice crystal and all other variants
                            // take them unscaled.
                            for (int i = 0; i < hVals.Length; i++)
                            {
                                hVals[i] *= 0.1f;
                            }
                            break;

                        // great sword;
                        case 15:
                            ownerPlayer.equipment.PopulateHVals(hVals, ownerPlayer.equipment.GetWeaponSlotIdx(), true);

                            for (int i = 0; i < hVals.Length; i++)
                            {
                                hVals[i] *= 0.6f;
                            }
                            break;

                        // book;
                        case 12:
                            ownerPlayer.equipment.PopulateHVals(hVals, ownerPlayer.equipment.GetWeaponSlotIdx(), true);

                            for (int i = 0; i < hVals.Length; i++)
                            {
                                hVals[i] *= 0.6f;
                            }
                            break;

                        // lightning;
                        case 3:
                            ownerPlayer.equipment.PopulateHVals(hVals, ownerPlayer.equipment.GetWeaponSlotIdx(), true);

                            for (int i = 0; i < hVals.Length; i++)
                            {
                                hVals[i] *= 0.25f;
                            }
                            break;

                        default:
                            ownerPlayer.equipment.PopulateHVals(hVals, ownerPlayer.equipment.GetWeaponSlotIdx(), true);
                            break;
                    }
                    // Player owners stop here, so the per-variant entries below apply only to
                    // non-player owners.
                    return;
                }

                // from a spell;
                switch (p.aux)
                {
                    // owl;
                    case 32:
                        // Each case writes only its listed entries and leaves the rest of hVals as
                        // passed in. Most cases split baseFac evenly over two entries; owl puts
                        // 0.95 of it into entry 5, and fire and ice put all of it into one entry.
                        hVals[5] = baseFac * 0.95f;
                        break;

                    // claw impact;
                    case 11:
                        hVals[1] = baseFac * 0.5f;
                        hVals[3] = baseFac * 0.5f;
                        break;

                    // great sword;
                    case 15:
                        hVals[4] = baseFac * 0.5f;
                        hVals[0] = baseFac * 0.5f;
                        break;

                    // time;
                    case 6:
                        hVals[1] = baseFac * 0.5f;
                        hVals[0] = baseFac * 0.5f;
                        break;

                    // demons;
                    case 10:
                        hVals[1] = baseFac * 0.5f;
                        hVals[5] = baseFac * 0.5f;
                        break;

                    // books;
                    case 12:
                        hVals[4] = baseFac * 0.5f;
                        hVals[5] = baseFac * 0.5f;
                        break;

                    // flies;
                    case 7:
                        hVals[2] = baseFac * 0.5f;
                        hVals[0] = baseFac * 0.5f;
                        break;

                    // refract;
                    case 17:
                        hVals[2] = baseFac * 0.25f;
                        hVals[4] = baseFac * 0.25f;
                        break;

                    // air;
                    case 13:
                        hVals[2] = baseFac * 0.5f;
                        hVals[1] = baseFac * 0.5f;
                        break;

                    // fire;
                    case 1:
                        hVals[1] = baseFac;
                        break;

                    // ice;
                    case 14:
                        hVals[2] = baseFac;
                        break;

                    // lightning;
                    case 3:
                        hVals[1] = baseFac * 0.5f;
                        hVals[4] = baseFac * 0.5f;
                        break;

                    // Emperor's Meteor;
                    case 33:
                        hVals[2] = baseFac * 0.5f;
                        hVals[4] = baseFac * 0.5f;
                        break;

                    case 2:
                    case 4:
                    case 5:
                    case 8:
                    default:
                        // Any aux not listed, such as 2, 4, 5, 8 or the purple and hazewraith
                        // bolts, puts all of baseFac into entry 0.
                        hVals[0] = baseFac;
                        break;
                }
            }
        }

        /// <summary>
        /// Makes gore.
        /// </summary>
        internal override void MakeGore(Particle p, Character targ, HitGore hitGore,
            int block)
        {
            // Shuriken, great sword and messiah play crush and slash, while time, necro sword and
            // owl play only slash. A positive block makes sparks instead, and other aux values
            // make no gore here.
            switch (p.aux)
            {
                case 5:
                case 15:
                case 31:
                    {
                        if (block > 0)
                        {
                            hitGore.MakeSparks(p, targ, block);
                        }
                        else
                        {
                            Sound.PlaySnd(Sound.sfxIdx, "crush", p.loc, false);
                            Sound.PlaySnd(Sound.sfxIdx, "slash", p.loc, false);
                            hitGore.MakeSpatter(p.loc, hv.GetRandomVec2(-1f, 1f, -1.5f, -1f), p.owner, targ);
                        }
                    }
                    break;

                case 6:
                case 19:
                case 32:
                    {
                        if (block > 0)
                        {
                            hitGore.MakeSparks(p, targ, block);
                        }
                        else
                        {
                            Sound.PlaySnd(Sound.sfxIdx, "slash", p.loc, false);
                            hitGore.MakeSpatter(p.loc, hv.GetRandomVec2(-1f, 1f, -1.5f, -1f), p.owner, targ);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Poise attack per variant; lightning and ice crystal give less when their owner is a
        /// player (6 against 10, and 4 against 12). Aux values not listed defer to BaseParticle.
        /// </summary>
        public override float GetPoiseAtk(Particle p)
        {
            switch (p.aux)
            {
                case 17:
                    return 2f;

                case 5:
                    return 20f;

                case 32:
                    return 12f;

                case 31:
                    return 15f;

                case 15:
                    return 16f;

                case 6:
                    return 12f;

                case 19:
                    return 13f;

                case 10:
                    return 8f;

                // lightning follows on from players!;
                case 3:
                    if ((p.owner > -1) && (CharMgr.character[p.owner].playerIdx > -1))
                    {
                        return 6f;
                    }
                    return 10f;

                // emperor's meteor;
                case 33:
                    return 13f;

                // hazewraith bolt;
                case 28:
                    return 16f;

                case 13:
                    return 8f;

                // ice doesn't stun as much if it comes from a player;
                case 14:
                    if ((p.owner > -1) && (CharMgr.character[p.owner].playerIdx > -1))
                    {
                        return 4f;
                    }
                    return 12f;

                case 7:
                    return 8f;

                case 12:
                    return 14f;

                default:
                    return base.GetPoiseAtk(p);
            }
        }

        /// <summary>
        /// Lightning and ice crystal force 0, and air, great sword, shuriken, necro sword and
        /// messiah force 1. Emperor's Meteor and the rest defer to BaseParticle.
        /// </summary>
        public override int GetBigHit(Particle p)
        {
            switch(p.aux)
            {
                case 3:
                case 14:
                    return 0;

                case 13:
                case 15:
                case 5:
                case 19:
                case 31:
                    return 1;

                default:
                    return base.GetBigHit(p);
            }
        }

        /// <summary>
        /// Draws the particle to the given screen.
        /// </summary>
        /// <param name="p"></param>
        /// <param name="brite"></param>
        public override void Draw(Particle p, float brite)
        {
            float glowRad = 0f;
            float glowBrite = 0f;
            switch (p.aux)
            {
                case 32:
                    {
                        // Owl: squashFrame is the dive point. In the 0.25 of frame before it the
                        // sprite narrows from 1 to 0.75. In the 0.1 after it, width grows from 1.1
                        // to 1.5, then returns to 1; e.g. 0.05 past the dive gives 1.3.
                        float squashFrame = 1.0f - p.size;
                        float xAdjust = 1f;
                        float diff = p.frame - squashFrame;
                        if (diff > 0f && diff < 0.25f)
                        {
                            xAdjust -= 0.25f - diff;
                        }
                        else if (diff < 0f && diff > -0.1f)
                        {
                            xAdjust = 1.5f + (diff - (-0.1f)) * -4f;
                        }
                        float opacity = 1f;
                        if (p.frame > 0.9f)
                        {
                            // Above frame 0.9, the value named opacity falls to 0 at frame 1.0. It
                            // is applied as the Y component of the scale vector, so the owl grows
                            // in height from nothing over its first 0.1.
                            opacity *= (1f - p.frame) * 10f;
                        }
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc),
                            85 + (p.flags % 3), ScrollManager.cannedDepth[0] * new Vector2(xAdjust, opacity),
                            p.rotation + (p.flags % 2 == 0 ? (float)Math.PI : 0f), 1f,
                            0.7f, 0.7f, 1f);
                    }
                    break;

                case 31:
                    {
                        float xAdjust = 1f;
                        // Messiah: width grows from 0 at frame 2.0 to full at 1.5, e.g. frame 1.75
                        // gives 0.5. The sprite is 187 + flags % 3, turned half a revolution for
                        // even flags.
                        if (p.frame > 1.5f)
                        {
                            xAdjust = (2 - p.frame) * 2f;
                        }
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc),
                            187 + (p.flags % 3), ScrollManager.cannedDepth[0] * new Vector2(xAdjust, 1f),
                            p.rotation + (p.flags % 2 == 0 ? (float)Math.PI : 0f), 1f,
                            1f, 1f, 1f);
                    }
                    break;

                case 15:
                    {
                        float xAdjust = 1f;
                        // Great sword: width grows from 0 at frame 2.0 to full at 1.8, with a
                        // random 10% size flicker on each draw. A non-positive size, set for a
                        // leftward launch, selects DrawFlipped.
                        if (p.frame > 1.8f)
                        {
                            xAdjust = (2 - p.frame) * 5f;
                        }
                        if (p.size > 0f)
                        {
                            Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc),
                                p.flags, ScrollManager.cannedDepth[0] * xAdjust * hv.GetRandomVec2(0.9f, 1.1f, 0.9f, 1.1f),
                                p.rotation, 1f, 1f, 1f, 1f);
                        }
                        else
                        {
                            Textures.tex[ParticleManager.spritesTexIdx].DrawFlipped(ScrollManager.GetScreenLoc(p.loc),
                                p.flags, ScrollManager.cannedDepth[0] * xAdjust * hv.GetRandomVec2(0.9f, 1.1f, 0.9f, 1.1f),
                                p.rotation, 1f, 1f, 1f, 1f);
                        }
                    }
                    break;

                case 6:
                    // cross up;
                    if (p.face == 0)
                    {
                        // Time: the last argument rises from 0 at frame 0.5 to a peak of 0.5 at
                        // frame 0.25, then falls back to 0 at frame 0; e.g. frame 0.4 gives (0.5 -
                        // 0.4) × 2 = 0.2.
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc),
                            106, ScrollManager.cannedDepth[0] * new Vector2(0.45f, 0.95f),
                            p.rotation + 1.5708f, 1f, 1f, 1f, (p.frame > 0.25f ? 0.5f - p.frame : p.frame) * 2f);
                    }
                    else
                    {
                        Textures.tex[ParticleManager.spritesTexIdx].DrawFlipped(ScrollManager.GetScreenLoc(p.loc),
                            106, ScrollManager.cannedDepth[0] * new Vector2(0.45f, 0.95f),
                            p.rotation + 1.5708f, 1f, 1f, 1f, (p.frame > 0.25f ? 0.5f - p.frame : p.frame) * 2f);
                    }
                    break;

                case 10:
                    {
                        float opacity = 1f;
                        // Demons: the last argument ramps in over frames 5.0 to 4.8 (4.9 gives
                        // 0.5) and out below 0.5. Width grows from 0 at 5.0 to 1 at 4.3, e.g. 4.65
                        // gives 0.5.
                        if (p.frame > 4.8f)
                        {
                            opacity = (5f - p.frame) * 5;
                        }
                        else if (p.frame < 0.5f)
                        {
                            opacity = p.frame * 2f;
                        }

                        float xAdjust = 1f;
                        if (p.frame > 4.3f)
                        {
                            xAdjust = (5f - p.frame) / 0.7f;
                        }

                        Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc),
                            52, ScrollManager.cannedDepth[0] * new Vector2(xAdjust, 0.5f),
                            (p.rotation + ((float)(Math.PI))), 1f, 0.7f, 0.7f, opacity);

                        // The body sprite is 193 in flight, and 38 once grounded, with a jittered
                        // wide, flat scale.
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc),
                            p.grounded ? 38 : 193,
                            ScrollManager.cannedDepth[0] * (p.grounded ? hv.GetRandomVec2(1f, 2f, 0.1f, 0.15f)
                            : new Vector2(xAdjust, 1f)), (p.rotation + ((float)(Math.PI)))
                            , 1f, 0.7f, 0.7f, opacity);

                        // chaching!;
                        if (p.grounded && p.size > 0f)
                        {
                            // The glint shows only while grounded with size above 0, using size as
                            // its last argument as UpdateDemon counts it down from 0.3.
                            Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc),
                                0, ScrollManager.cannedDepth[0] * new Vector2(xAdjust, 1f), (p.rotation + ((float)(Math.PI))), 1f,
                                    0.7f, 0.7f, p.size);
                        }
                    }
                    break;

                case 12:
                    {
                        float xAdjust = 3f;
                        // Books: width is 3 for most of the life but ramps up from 0 over the
                        // first 0.05 of frame (0.97 gives 1.8); the last argument is frame × 10.
                        if (p.frame > 0.95f)
                        {
                            xAdjust = (1f - p.frame) * 60f;
                        }
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc),
                            p.flags, ScrollManager.cannedDepth[0] * new Vector2(xAdjust, 0.5f),
                            p.rotation + ((float)(Math.PI)), 1f, 1f, 1f, p.frame * 10f);
                    }
                    break;

                case 28:
                    {
                        // Hazewraith bolt: sprite 0 at a quarter height and half width, with frame
                        // × 10 as its last argument.
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc),
                            0, ScrollManager.cannedDepth[0] * new Vector2(1f, 0.5f) * 0.5f,
                            p.rotation + ((float)(Math.PI)), 1f, 1f, 0.0f, p.frame * 10f);
                    }
                    break;

                case 20:
                    // Purple bolt: its Init-chosen sprite, scaled by size and turned half a
                    // revolution.
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc),
                        p.flags, ScrollManager.cannedDepth[0] * new Vector2(1f, 1f) * p.size,
                        p.rotation + ((float)(Math.PI)), 0.25f, 1f, 0.0f, p.frame * 4f);
                    break;

                case 9:
                case 25:
                    {
                        float xAdjust = 0.0f;
                        // Sand impacts: xAdjust is 0 below frame 1/3 and rises to 2 at 1.0 (0.8
                        // gives 1.4), and it feeds three middle arguments. Above frame 0.5, width
                        // grows by frame - 0.5.
                        xAdjust = (p.frame * 3.0f) - 1.0f;
                        if (xAdjust < 0f)
                        {
                            xAdjust = 0f;
                        }

                        float width = 1f;
                        float height = 1f;

                        if (p.frame > 0.5f)
                        {
                            width += (p.frame - 0.5f);
                        }

                        Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc),
                            p.flags, ScrollManager.cannedDepth[0] * new Vector2(width, height) * p.size, p.rotation,
                            0.5f * xAdjust, xAdjust, 0.5f * xAdjust, p.frame * 1.5f);
                    }
                    break;

                case 11:
                    {
                        float xAdjust = 0.0f;
                        xAdjust = (p.frame * 3.0f) - 1.0f;
                        if (xAdjust < 0f)
                        {
                            xAdjust = 0f;
                        }

                        float width = 1f;
                        float height = 1f;

                        if (p.frame > 0.5f)
                        {
                            width += (p.frame - 0.5f);
                        }

                        // Claw impacts use the same math as sand and differ only in the order of
                        // the three xAdjust arguments.
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc),
                            p.flags, ScrollManager.cannedDepth[0] * new Vector2(width, height) * p.size, p.rotation,
                            xAdjust, 0.5f * xAdjust, 0.5f * xAdjust, p.frame * 1.5f);
                    }
                    break;

                case 7:
                    {
                        float opacity = 1f;

                        // Flies: the last argument ramps from 0 at frame 4 to 1 at 3, and back
                        // down below 0.5. Two sprites get a random scale and rotation on each
                        // draw, and three more spin at 2, 2.5 and 3 times frame; none is scaled by
                        // cannedDepth.
                        if (p.frame > 3f)
                        {
                            opacity = 4f - p.frame;
                        }
                        if (p.frame < 0.5f)
                        {
                            opacity = p.frame * 2f;
                        }

                        for (int i = 0; i < 2; i++)
                        {
                            Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc),
                                107 + i, hv.GetRandomVec2(1f, 2f, 1f, 2f) * 0.5f, hv.GetRandomFloat(0f, 2f * (float)Math.PI),
                                0f, 0f, 0f, opacity);
                        }

                        for (int i = 0; i < 3; i++)
                        {
                            Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc),
                                63 + i, new Vector2(1f, 1f) * 1.0f, p.frame * (((float)i) * 0.5f + 2f), 0f, 0f, 0f, opacity * 0.5f);
                        }
                    }
                    break;

                case 19:
                    {
                        // Necro sword: the last argument falls from 1 to 0 over the final 0.1 of
                        // frame, and height grows from 0 at frame 3 to 1 at 2.8.
                        float xAdjust = p.frame * 10f;
                        if (xAdjust > 1f)
                        {
                            xAdjust = 1f;
                        }

                        float yAdjust = 1f;

                        if (p.frame > 2.8f)
                        {
                            yAdjust = (3-p.frame) * 5f;
                        }

                        if (p.face == 1)
                        {
                            Textures.tex[ParticleManager.spritesTexIdx].DrawFlipped(ScrollManager.GetScreenLoc(p.loc),
                                106, ScrollManager.cannedDepth[0] * new Vector2(1f, yAdjust) * 0.5f, 0f,
                                1f, 1f, 1f, xAdjust);
                        }
                        else
                        {
                            Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc),
                                106, ScrollManager.cannedDepth[0] * new Vector2(1f, yAdjust) * 0.5f, 0f,
                                1f, 1f, 1f, xAdjust);
                        }
                    }
                    break;

                case 13:
                    {
                        // Air: (int)(frame × 40) % 8 picks a step. Even steps use sprite 96 and
                        // odd ones 94, each +1 on a coin toss. bottomFrame / 2 is integer division
                        // giving a quarter-turn count; steps 0, 1, 4 and 5 halve height, and the
                        // rest halve width. Frame 0.3 gives 12 % 8 = 4: sprite 96 or 97, half a
                        // turn, height 0.5.
                        int bottomFrame = ((int)(p.frame * 40));

                        int frameIcon = 94;
                        float bottomAngle = 0f;
                        float width = 1f;
                        float height = 1f;
                        bottomFrame = bottomFrame % 8;

                        if (bottomFrame % 2 == 0)
                        {
                            frameIcon = 96;
                        }
                        bottomAngle = (((float)Math.PI * 0.5f) * (bottomFrame / 2));
                        if ((bottomFrame == 0) || (bottomFrame == 1) || (bottomFrame == 4) || (bottomFrame == 5))
                        {
                            height = 0.5f;
                        }
                        else
                        {
                            width = 0.5f;
                        }

                        if (hv.CoinToss(0.5f))
                        {
                            frameIcon += 1;
                        }

                        // draw the magic bit;
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc),
                            frameIcon, ScrollManager.cannedDepth[0] * new Vector2(width, height) * 0.65f,
                            p.rotation + bottomAngle,
                            0.8f, 0.8f, 0.8f, 1f);
                    }
                    break;

                case 5:
                    // shurrikin;
                    {
                        Vector2 drawVec = ScrollManager.GetScreenLoc(p.loc);

                        float width = 1f;
                        float height = 1f;
                        float opacity = 1f;

                        if (p.frame > 0.9f)
                        {
                            // Shuriken: height opens from 0 at frame 1.0 to 1.1 at 0.9, eases back
                            // to 1.0 by 0.8, and width follows as 0.3 + 0.7 × height. Frame 0.95
                            // gives height 0.55 and width 0.685.
                            height = ((1f - p.frame) * 11f);
                        }
                        else if (p.frame > 0.8f)
                        {
                            height = 1f + (p.frame - 0.8f);
                        }
                        width = 0.3f + (height * 0.7f);

                        if (p.frame < 0.2f)
                        {
                            // Below frame 0.2 the last argument fades as frame × 5, and the draw
                            // position shakes by up to 5 units.
                            opacity = p.frame * 5f;
                            drawVec = ScrollManager.GetScreenLoc(p.loc + hv.GetRandomVec2(-1f, 1f, -1f, 1f) * 5f);
                        }

                        if (p.face == 0)
                        {
                            Textures.tex[ParticleManager.spritesTexIdx].Draw(drawVec,
                                p.flags, ScrollManager.cannedDepth[0] * new Vector2(width, height) * p.size, p.rotation, 1f, 1f, 1f, opacity);
                        }
                        else
                        {
                            Textures.tex[ParticleManager.spritesTexIdx].DrawFlipped(drawVec,
                                p.flags, ScrollManager.cannedDepth[0] * new Vector2(width, height) * p.size, p.rotation, 1f, 1f, 1f, opacity);
                        }
                    }
                    break;

                // magic burst;
                case 2:
                    {
                        // Basic burst: size drives a slight cos/sin wobble around 0.95 with 1%
                        // jitter. Above size 4.8 the scale shrinks toward 0 at 5.0, and flags 1
                        // cuts it to 60%. Three layered sprites are drawn.
                        float width = ((float)Math.Cos(p.size * 6f)) * 0.05f + 0.95f;
                        float height = ((float)Math.Sin(p.size * 6f)) * 0.05f + 0.95f;
                        width *= hv.GetRandomFloat(0.99f, 1.01f);
                        height *= hv.GetRandomFloat(0.99f, 1.01f);

                        float opacity = 1f;
                        if (p.size > 4.8f)
                        {
                            opacity *= (5f - p.size) * 5;
                        }
                        if (p.flags == 1)
                        {
                            opacity *= 0.6f;
                        }

                        // matrix;
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc),
                            66, ScrollManager.cannedDepth[0] * new Vector2(width, height) * opacity,
                            0.0f, 0.0f, 1f, 0.0f, 1f);
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc),
                            hv.GetRandomIntIncl(61, 62),
                            ScrollManager.cannedDepth[0] * new Vector2(width, height) * opacity * 1.05f,
                            hv.GetRandomFloat(0f, 2f * (float)Math.PI),
                            0.0f, 1f, 0.0f, 1f);
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc),
                            0, ScrollManager.cannedDepth[0] * new Vector2(width, height) * opacity * 2f,
                            0.0f, 0.0f, 0f, 1f, 1f);

                        // The particle is removed right after its first draw, and return skips the
                        // rest of Draw.
                        p.exists = false;
                        return;
                    }

                case 3:
                    // lightning;
                    {
                        // Lightning and Emperor's Meteor draw the same sprite 0 at the same scale
                        // and differ only in the three middle arguments.
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc),
                            0, ScrollManager.cannedDepth[0] * new Vector2(0.5f, 0.25f),
                            p.rotation, 1f, 1f, 0.5f, 1f);
                    }
                    break;

                case 33:
                    // Emperor's Meteor;
                    {
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc),
                            0, ScrollManager.cannedDepth[0] * new Vector2(0.5f, 0.25f),
                            p.rotation, 0.5f, 0.6f, 1f, 1f);
                    }
                    break;

                case 14:
                    // ice;
                    {
                        // Ice crystal: its Init-chosen sprite at full scale.
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc),
                            p.flags, ScrollManager.cannedDepth[0] * new Vector2(1f, 1f),
                            p.rotation, 1f, 1f, 1f, 1f);
                    }
                    break;
            }
            if (glowRad > 0f)
            {
                GameSessionMgr.gameSession.mapMgr.glowMgr.Add(0, ScrollManager.GetScreenLoc(p.loc),
                    glowRad, glowRad, glowRad, ScrollManager.cannedDepth[0] * glowBrite, 0);
            }
        }

        /// <summary>
        /// Maps elem 5 to 4, and every other value, 1 included, to 5.
        /// </summary>
        public override int GetList(int elem)
        {
            switch (elem)
            {
                case 1:
                    return 5;

                case 5:
                    return 4;

                default:
                    return 5;
            }
        }

        #endregion;
    }
}
