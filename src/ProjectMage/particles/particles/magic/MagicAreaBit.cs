/*
 * Runs one particle class whose behavior is chosen by p.aux. Init sets each aux's lifetime
 * (p.frame), sprite (p.flags), size, spin and sometimes a sound or a target. Update moves the
 * particle, counts p.frame down by frameTime and hands off to an aux-specific helper; Draw renders
 * from the same countdown. Helpers spawn follow-up particles through ParticleManager and test
 * damage by moving p.loc, calling HitManager.CheckHit and then putting p.loc back. The other
 * overrides answer per-aux questions about poise, hit values, proc, big hits, gore and owner
 * death, all keyed on the same aux numbers.
 */
using System;
using Bestiary.monsters;
using ProjectMage.character;
using ProjectMage.director;
using ProjectMage.gamestate;
using ProjectMage.hit;
using ProjectMage.particles;
using ProjectMage.player;
using ProjectMage.sfx;
using ProjectMage.texturesheet;
using Common;

namespace ProjectMage.particles.particles.magic
{
    /// <summary>
    /// One class serves every aux variant. It holds no per-particle state of its own: everything
    /// lives on the Particle passed in, so the Init, Update and Draw calls for one particle must
    /// all see the same p.aux.
    /// </summary>
    public class MagicAreaBit : BaseParticle
    {
        /// <summary>
        /// Passed to the sprite Draw calls in this class so that these sprites sit on one layer
        /// depth.
        /// </summary>
        private const float DrawDepth = 0.65005004f;

        /// <summary>
        /// Copies the spawn arguments onto p, with frame defaulting to 1 and spin to 0, then lets
        /// the aux switch override them. frame is the remaining lifetime that Update counts down;
        /// flags is mostly the sprite index for the final Draw call. The switch runs before
        /// base.Init, which gets the caller's original arguments and not the values the switch
        /// wrote. An aux with no case keeps the defaults.
        /// </summary>
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.aux = aux;
            p.frame = 1.0f;
            p.rDir = 0.0f;
            p.owner = owner;
            switch (p.aux)
            {
                case 44:
                    p.frame = 1f;
                    break;

                case 33:
                    p.frame = 2f;
                    p.grounded = false;
                    p.size = 1f;
                    break;

                case 32:
                    // Lives between 0.3 and 0.5 frame units. p.flags picks one of the sprites 9 to
                    // 16, which Draw's shared call uses because case 32 does not return early.
                    p.frame = hv.GetRandomFloat(0.3f, 0.5f);
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    break;

                case 15:
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    // Case 15 differs from case 32 in lifetime (0.6 to 0.8) and in spin, and
                    // Update damps its speed more gently.
                    p.rDir = hv.GetRandomFloat(-1.0f, 1.0f);
                    p.frame = hv.GetRandomFloat(0.6f, 0.8f);
                    break;

                case 6:
                    p.frame = 1f;
                    p.size = 1f;
                    p.flags = 37;
                    p.rDir = 0.0f;
                    // Points the sprite along the launch direction. UpdateTime keeps re-aiming it
                    // while gravity bends traj.
                    p.rotation = Trig.GetAngle(new Vector2(), p.traj);
                    p.grounded = false;
                    break;

                case 10:
                    // Case 10 starts a 3-unit rune circle. traj is capped at 10 per axis, so the
                    // runes barely drift. p.flags, from hv.GetRandomInt(0, 100), offsets which
                    // rune sprites DrawDemonRunes uses.
                    Sound.PlaySnd(Sound.sfxIdx, "glassbuild", p.loc, false, -1);
                    p.frame = 3f;
                    p.size = 1f;
                    p.traj = hv.GetRandomVec2(-1f, 1f, -1f, 1f) * 10f;
                    p.flags = hv.GetRandomInt(0, 100);
                    p.rDir = hv.GetRandomFloat(-0.3f, 0.3f);
                    break;

                case 12:
                    Sound.PlaySnd(Sound.sfxIdx, "chaosloop", p.loc, false, -1);
                    p.frame = 1.0f;
                    p.size = 1f;
                    // Case 12 stays put. Its rotation is kept because UpdateBook later fires a
                    // projectile along it.
                    p.traj = new Vector2();
                    break;

                case 31:
                    p.frame = 1.0f;
                    p.size = 1f;
                    // This seed picks the sprites, widths and tilts of the bolts drawn in Draw
                    // case 31.
                    p.flags = hv.GetRandomInt(0, 1000);
                    break;

                case 19:
                    // For case 19 the caller's flags argument is reused as a target character
                    // index. UpdateUndead homes on it when it is above -1.
                    p.face = flags;
                    p.frame = 5f;
                    p.size = 1f;
                    break;

                case 5:
                    // Case 5 shakes the screen once at spawn. Its 1-unit life is split by
                    // UpdateEarth into a rising phase above 0.9 and a collapse at 0.2.
                    QuakeManager.SetQuake(0.5f, p.loc);
                    p.rotation = hv.GetRandomFloat(-0.1f, 0.1f);
                    p.frame = 1.0f;
                    p.flags = 77;
                    break;

                case 2:
                    // Cases 2 and 9 share sprite 60 but differ in lifetime (2 and 3 units), which
                    // sets the timing of their emission windows in UpdateWater and UpdateMech.
                    p.flags = 60;
                    p.frame = 2f;
                    break;

                case 9:
                    p.flags = 60;
                    p.frame = 3f;
                    break;

                case 1:
                    // Case 1 takes a full random turn (0 to 2π) and a spin of up to 1 radian per
                    // frame unit. It lives 0.45 to 0.5 units, and Draw keeps it fully opaque until
                    // the last 0.25.
                    p.flags = hv.GetRandomIntIncl(27, 30);
                    p.rotation = hv.GetRandomFloat(0.0f, 6.2831855f);
                    p.rDir = hv.GetRandomFloat(-1f, 1f);
                    p.frame = hv.GetRandomFloat(0.45f, 0.5f);
                    break;

                case 14:
                    p.flags = 0;
                    // Case 14 lives 10 units. UpdateIce only allows contact between 9.5 and 0.5,
                    // and Draw grows and shrinks it in those first and last half units.
                    p.frame = 10f;
                    p.rDir = hv.GetRandomFloat(-1f, 1f);
                    p.size = 1f;
                    Sound.PlaySnd(Sound.sfxIdx, "ice2", p.loc, false, -1);
                    break;

                case 4:
                    p.frame = 0.8f;
                    // Case 4 waits from 0.8 down to 0.1 before UpdatePoison launches it. The
                    // sprite is one of 40 to 42.
                    p.flags = hv.GetRandomIntIncl(40, 42);
                    p.size = 0.7f;
                    break;

                case 3:
                case 22:
                    p.frame = 1f;
                    p.flags = 0;
                    break;

                case 24:
                    // Case 24 flies at 500 along rotation. UpdateMummy rebuilds this vector every
                    // update, so only the direction matters here.
                    p.traj = new Vector2((float)Math.Cos((double)p.rotation), (float)Math.Sin((double)p.rotation)) * 500f;
                    // p.face ends up as a target character index or -1. An active AI owner passes
                    // its current target, a player-controlled owner gets FindNearestTarget's
                    // result, and any other owner leaves -1.
                    p.face = -1;
                    if (p.owner > -1 && CharMgr.character[p.owner].exists)
                    {
                        Character character = CharMgr.character[p.owner];
                        if (character.charAI.active)
                        {
                            if (character.charAI.targetIdx > -1)
                            {
                                p.face = character.charAI.targetIdx;
                            }
                        }
                        else if (character.playerIdx > -1)
                        {
                            int num = this.FindNearestTarget(p);
                            if (num > -1)
                            {
                                p.face = num;
                            }
                        }
                    }
                    // The small size scales only the drawn sprite. Speed comes from UpdateMummy's
                    // formula.
                    p.size = 0.3f;
                    p.flags = 0;
                    p.frame = 2f;
                    break;

                case 13:
                    p.frame = 0.25f;
                    break;

                case 8:
                    p.frame = 10f;
                    // UpdateFungus mirrors horizontal motion when p.face is 0. The size from 0.8
                    // to 1.2 scales its horizontal speed; Draw case 8 ignores p.size.
                    p.face = flags;
                    p.size = hv.GetRandomFloat(0.8f, 1.2f);
                    break;

                case 18:
                    p.frame = 10f;
                    p.flags = 119;
                    // Draw case 18 overwrites p.flags before its shared draw, so size and the
                    // 10-unit lifetime are what this case keeps.
                    p.size = 0.45f;
                    break;

                case 17:
                    Sound.PlaySnd(Sound.sfxIdx, "basslaser", p.loc, false, -1);
                    p.size = 1f;
                    p.frame = 5f;
                    p.rDir = hv.GetRandomFloat(-0.5f, 0.5f);
                    // After two frame units of spin, rotation returns to the requested angle plus
                    // jitter. Example: rDir 0.4 starts at rotation − 0.8 and reaches rotation at
                    // frame 3, which is when UpdateLight's beam starts; it then sweeps another 0.8
                    // by frame 1.
                    p.rotation = rotation - p.rDir * 2f + hv.GetRandomFloat(-0.15f, 0.15f);
                    break;

                case 20:
                    p.flags = 0;
                    p.size = 1f;
                    p.rotation = 0.0f;
                    p.frame = 7f;
                    p.face = -1;
                    // Case 20 starts with no linked particle (face -1), drifts up to 50 per axis,
                    // and lives 7 units. UpdateMind does nothing until p.face is set above -1.
                    p.traj = hv.GetRandomVec2(-50f, 50f, -50f, 50f);
                    break;

                case 28:
                    p.frame = 5f;
                    if (p.owner > -1 && CharMgr.character[p.owner].exists)
                    {
                        // Starts facing the same way as the owner. UpdateHaze recopies it while
                        // the owner exists and frame is above 3.
                        p.face = CharMgr.character[p.owner].face;
                    }
                    break;
            }

            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        /// <summary>
        /// Only aux 24, a homing shot that may carry a target from its owner, asks to be removed
        /// when its owner dies. Every other aux uses the base rule.
        /// </summary>
        public override bool DestroyAfterOwnerDeath(Particle p)
        {
            int num = p.aux;
            switch (num)
            {
                case 24:
                    return true;
            }
            return base.DestroyAfterOwnerDeath(p);
        }

        /// <summary>
        /// Poise damage per aux. Aux 13 depends on who cast it: 4 when the owner is
        /// player-controlled, 15 otherwise. The p.owner &gt; -1 test comes first, so index -1 never
        /// reaches CharMgr. Unlisted aux values use the base value.
        /// </summary>
        public override float GetPoiseAtk(Particle p)
        {
            int num = p.aux;
            switch (num)
            {
                case 13:
                    if (p.owner > -1 && CharMgr.character[p.owner].playerIdx > -1) { return 4f; }
                    return 15f;
                case 19:
                    return 8f;
                case 18:
                    return 20f;
                case 44:
                    return 20f;
                case 5:
                    return 20f;
                case 14:
                    return 14f;
                case 3:
                case 22:
                    return 12f;
                case 24:
                    return 4f;
                case 8:
                    return 12f;
                case 17:
                    return 6f;
                case 28:
                    return 12f;
            }
            return base.GetPoiseAtk(p);
        }

        /// <summary>
        /// pFrame keeps the value from before the decrement so helpers can detect crossings. pFrame
        /// &gt; x &amp;&amp; p.frame &lt;= x fires on exactly one update. (int)(p.frame*N) !=
        /// (int)(pFrame*N) fires each time frame crosses a multiple of 1/N, about N times per frame
        /// unit, but only once per update even if a long frameTime skips several boundaries.
        /// </summary>
        public override void Update(Particle p, float frameTime)
        {
            float pFrame = p.frame;
            // Movement is applied before the helper runs, so a helper that rewrites traj only
            // affects the next update's step.
            p.loc += p.traj * frameTime;
            p.frame -= frameTime;

            switch (p.aux)
            {
                case 44: this.UpdateTraitor(p, frameTime, pFrame); break;
                case 33: this.UpdateSkyLit(p, frameTime, pFrame); break;
                case 32:
                    // Drag is tied to frame boundaries, not to frameTime, so decay per frame unit
                    // is fixed. Example: after 0.1 unit (3 boundaries) speed is 0.7³ ≈ 0.34 of the
                    // start for case 32, and 0.9³ ≈ 0.73 for case 15.
                    if ((int)(p.frame * 30f) != (int)(pFrame * 30f))
                    {
                        p.traj *= 0.7f;
                    }
                    p.rotation += p.rDir * frameTime;
                    break;
                case 15:
                    if ((int)(p.frame * 30f) != (int)(pFrame * 30f))
                    {
                        p.traj *= 0.9f;
                    }
                    p.rotation += p.rDir * frameTime;
                    break;
                case 6: this.UpdateTime(p, frameTime, pFrame); break;
                case 10: this.UpdateDemon(p, frameTime, pFrame); break;
                case 12: this.UpdateBook(p, frameTime, pFrame); break;
                case 31: this.UpdateMessiah(p, frameTime, pFrame); break;
                case 28: this.UpdateHaze(p, frameTime, pFrame); break;
                case 17: this.UpdateLight(p, frameTime, pFrame); break;
                case 19: this.UpdateUndead(p, frameTime, pFrame); break;
                case 8: this.UpdateFungus(p, frameTime, pFrame); break;
                case 13:
                    // Case 13 lives for exactly one update: one contact test, then removal,
                    // whatever its 0.25 lifetime says.
                    HitManager.CheckHit(p);
                    p.exists = false;
                    break;
                case 24: this.UpdateMummy(p, frameTime, pFrame); break;
                case 5: this.UpdateEarth(p, frameTime, pFrame); break;
                case 2: this.UpdateWater(p, frameTime, pFrame); break;
                case 9: this.UpdateMech(p, frameTime, pFrame); break;
                case 3:
                case 22: this.UpdateLightning(p, frameTime, pFrame); break;
                case 4: this.UpdatePoison(p, frameTime, pFrame); break;
                case 1: p.rotation += p.rDir * frameTime; break;
                case 14: this.UpdateIce(p, frameTime, pFrame); break;
                case 18: this.UpdateBlood(p, frameTime, pFrame); break;
                case 20: this.UpdateMind(p, frameTime, pFrame); break;
            }

            // Runs after the helper, so a helper that stretched p.frame (UpdateMessiah) or capped
            // it (UpdateTime) changes when this fires.
            if (p.frame <= 0.0f)
            {
                p.exists = false;
            }
        }

        /// <summary>
        /// Fires once, as frame crosses 0.4 out of its starting 1. It tests five points: the
        /// center, then the four diagonal corners 60 units away on each axis. Saving v and
        /// restoring it keeps the particle's real position unchanged. The same crossing starts the
        /// first phase of DrawTraitorSlash.
        /// </summary>
        private void UpdateTraitor(Particle p, float frameTime, float pFrame)
        {
            if (pFrame > 0.4f && p.frame <= 0.4f)
            {
                Sound.PlaySnd(Sound.sfxIdx, "sword", p.loc, false, -1);
                Vector2 v = p.loc;
                HitManager.CheckHit(p);
                float dif = 60f;
                p.loc = v + new Vector2(dif, dif);

                HitManager.CheckHit(p);
                p.loc = v + new Vector2(-dif, dif);
                HitManager.CheckHit(p);
                p.loc = v + new Vector2(dif, -dif);
                HitManager.CheckHit(p);
                p.loc = v + new Vector2(-dif, -dif);
                HitManager.CheckHit(p);
                p.loc = v;
            }
        }

        private void UpdateSkyLit(Particle p, float frameTime, float pFrame)
        {
            // Init leaves case 33 ungrounded. On its first update it is snapped toward the ground
            // instead of moved normally.
            if (!p.grounded)
            {
                // Probes up to 20 steps of 0.02·traj, so 0.4·traj in total. On the first step that
                // hits terrain it backs off two steps, stops there, and then freezes with traj
                // zeroed. If nothing is hit it stays at the full 0.4·traj offset.
                for (int i = 0; i < 20; i++)
                {
                    p.loc += p.traj * 0.02f;
                    if (CharCols.TestCol(p.loc, true, 0f))
                    {
                        p.loc -= p.traj * 0.04f;
                        break;
                    }
                }
                p.grounded = true;
                p.traj = new Vector2();
            }
            else
            {
                // Fires once at frame 1, halfway through its 2-unit life, and spawns a follow-up
                // moving along +Y at 1000 with the same flags, aux and owner.
                if (pFrame > 1f && p.frame <= 1f)
                {
                    ParticleManager.AddAdditiveParticle(33, p.loc, new Vector2(0f, 1000f), 0f, 0f, p.flags, p.aux, p.owner);
                }
            }
        }

        /// <summary>
        /// Case 6 falls under gravity of 1200 per frame unit along +Y until a hit or terrain
        /// contact pins it. Pinning zeroes traj and caps the remaining life at 0.5, so it vanishes
        /// shortly after landing.
        /// </summary>
        private void UpdateTime(Particle p, float frameTime, float pFrame)
        {
            if (!p.grounded)
            {
                p.traj.Y += frameTime * 1200f;

                // About 15 times per unit the sprite is re-aimed along the bent path, and
                // hv.CoinToss(0.4f) decides whether a trail particle is left.
                if ((int)(pFrame * 15f) != (int)(p.frame * 15f))
                {
                    p.rotation = Trig.GetAngle(new Vector2(), p.traj);
                    if (hv.CoinToss(0.4f))
                    {
                        ParticleManager.AddRefractParticle(
                            28, p.loc, p.traj * 0.1f, hv.GetRandomFloat(0.5f, 0.6f),
                            p.rotation, p.flags, p.aux, p.owner
                        );
                    }
                }

                // Checked every update while airborne. A character hit also pins it in place, not
                // only terrain.
                if (HitManager.CheckHit(p) || CharCols.TestCol(p.loc, false, 0f))
                {
                    p.grounded = true;
                    p.traj = new Vector2();
                }
            }
            else
            {
                if (p.frame > 0.5f) { p.frame = 0.5f; }
            }
        }

        private void UpdateMind(Particle p, float frameTime, float pFrame)
        {
            // Here p.face is an index into ParticleManager.particleList[7].particle, not a
            // character. The chain is drawn from this particle to that one.
            if (p.face > -1)
            {
                if (pFrame > 6.7f && p.frame <= 6.7f)
                {
                    Sound.PlaySnd(Sound.sfxIdx, "lowlaser", p.loc, false, -1);
                }

                // Fires when frame crosses a whole number while between 6 and 1, which happens at
                // the crossings of 6, 5, 4, 3 and 2: five pulses. Crossing 1 does not count
                // because the new frame is already below 1.
                if ((int)p.frame != (int)pFrame && p.frame <= 6f && p.frame >= 1f)
                {
                    Sound.PlaySnd(Sound.sfxIdx, "laserloop", p.loc, false, -1);
                    Vector2 endLoc = ParticleManager.particleList[7].particle[p.face].loc;
                    Vector2 endTraj = ParticleManager.particleList[7].particle[p.face].traj;
                    // One segment per 50 units of distance, at least 2. Example: 300 apart gives 6
                    // steps, so 5 particles at 50, 100 … 250 along the line. Each is sized by its
                    // neighbours' spacing, 2/6 of 300 = 100, and given a velocity blended from
                    // both ends.
                    int steps = (int)((endLoc - p.loc).Length() / 50f);
                    if (steps < 2) { steps = 2; }
                    float angle = Trig.GetAngle(endLoc, p.loc);
                    for (int i = 1; i < steps; i++)
                    {
                        Vector2 v = p.loc + (endLoc - p.loc) * ((float)i / (float)steps);
                        Vector2 pv = p.loc + (endLoc - p.loc) * ((float)(i - 1) / (float)steps);
                        Vector2 nv = p.loc + (endLoc - p.loc) * ((float)(i + 1) / (float)steps);
                        int newP = ParticleManager.AddRefractParticle(
                            28, v, p.traj + (endTraj - p.traj) * ((float)i / (float)steps), (pv - nv).Length(), angle, p.flags, p.aux, p.owner
                        );
                        if (newP > -1)
                        {
                            // Only a non-negative returned index is used to copy this particle's
                            // hit values onto the new segment.
                            ParticleManager.particleList[7].particle[newP].AdoptHVals(p, 1f);
                        }
                    }
                }
            }
        }

        private void UpdateBlood(Particle p, float frameTime, float pFrame)
        {
            // The loop sound repeats on every half-unit boundary, and the trail spawns on every
            // 1/30 boundary.
            if ((int)(p.frame * 2f) != (int)(pFrame * 2f))
            {
                Sound.PlaySnd(Sound.sfxIdx, "laserloop", p.loc, false, -1);
            }
            if ((int)(pFrame * 30f) != (int)(p.frame * 30f))
            {
                // Horizontal speed grows 5% per boundary, up to ±800. Example: 100 becomes
                // 100·1.05³⁰ ≈ 432 after one frame unit.
                p.traj.X *= 1.05f;
                if (p.traj.X > 800f) { p.traj.X = 800f; }
                if (p.traj.X < -800f) { p.traj.X = -800f; }
                ParticleManager.AddSubtractiveParticle(
                    28, p.loc, p.traj * 0.1f, hv.GetRandomFloat(0.4f, 0.5f),
                    hv.GetRandomFloat(0f, 6.2831855f), 0, p.aux, p.owner
                );

                float rotation = hv.GetRandomFloat(0f, 6.2831855f);
                ParticleManager.AddAdditiveParticle(
                    28, p.loc + new Vector2((float)Math.Cos(rotation), (float)Math.Sin(rotation)) * 51f, p.traj * 0.9f, hv.GetRandomFloat(0.4f, 0.5f),
                    hv.GetRandomFloat(0f, 6.2831855f), 0, p.aux, p.owner
                );
            }
            Vector2 sLoc = p.loc;
            float radius = 48f;
            bool hit = false;

            // Init gives case 18 a life of 10 units, so the first half unit has no character
            // contact, only terrain. After that six points on a 48-unit ring around the center are
            // tested, each with p.loc moved and then restored.
            if (p.frame < 9.5f)
            {
                for (int i = 0; i < 6; i++)
                {
                    float rotation = i / 6f * 6.2831855f;
                    p.loc = sLoc + new Vector2((float)Math.Cos(rotation), (float)Math.Sin(rotation)) * radius;
                    if (HitManager.CheckHit(p))
                    {
                        hit = true;
                    }
                }
            }
            p.loc = sLoc;
            if (CharCols.TestCol(p.loc, false, 0f))
            {
                hit = true;
            }
            // Any contact, ring or terrain, removes it and sets off the blast plus 32 burst
            // particles at the center.
            if (hit)
            {
                p.exists = false;
                BlastMgr.SetBlast(p.loc, 0.5f, 0.5f);
                Sound.PlaySnd(Sound.sfxIdx, "blast", p.loc, false, -1);
                for (int j = 0; j < 16; j++)
                {
                    float rotation = hv.GetRandomFloat(0f, 6.2831855f);
                    ParticleManager.AddAdditiveParticle(
                        102, p.loc, new Vector2((float)Math.Cos(rotation), (float)Math.Sin(rotation)) * hv.GetRandomFloat(1000f, 2000f),
                        hv.GetRandomFloat(0.8f, 1f), rotation, 0, p.aux, p.owner
                    );
                }
                for (int k = 0; k < 16; k++)
                {
                    ParticleManager.AddSubtractiveParticle(
                        28, p.loc, p.traj * 0.1f + hv.GetRandomVec2(-1f, 1f, -1f, 1f) * 50f, hv.GetRandomFloat(0.4f, 0.5f),
                        hv.GetRandomFloat(0f, 6.2831855f), 0, p.aux, p.owner
                    );
                }
            }
        }

        private void UpdateIce(Particle p, float frameTime, float pFrame)
        {
            // Spins every update. Contact is only tested inside 9.5 to 0.5, so the 10-unit life
            // opens and closes with half a unit of harmless scaling.
            p.rotation += p.rDir * frameTime;
            if (p.frame < 9.5f && p.frame > 0.5f)
            {
                // On a hit or terrain contact it shatters into six back-layer particles and is
                // removed. The frost trail below still runs in that same update.
                if (HitManager.CheckHit(p) || CharCols.TestCol(p.loc, false, 0f))
                {
                    Sound.PlaySnd(Sound.sfxIdx, "ice3small", p.loc, false, -1);
                    for (int i = 0; i < 6; i++)
                    {
                        ParticleManager.AddBackAdditiveParticle(
                            28, p.loc,
                            hv.GetRandomVec2(-1f, 1f, -1f, 1f) * new Vector2(400f, 400f), hv.GetRandomFloat(1.5f, 1.9f),
                            0f, 0, p.aux, p.owner);
                    }
                    p.exists = false;
                }
            }
            // A stationary frost mote is left four times per frame unit.
            if ((int)(pFrame * 4f) != (int)(p.frame * 4f))
            {
                ParticleManager.AddBackAdditiveParticle(28, p.loc, new Vector2(), hv.GetRandomFloat(0.4f, 0.5f), 0f, 0, p.aux, p.owner);
            }
        }

        private void UpdatePoison(Particle p, float frameTime, float pFrame)
        {
            // At frame 0.1 it stops drifting and is launched along rotation at 1200. That speed is
            // used from the next update on.
            if (pFrame > 0.1f && p.frame <= 0.1f)
            {
                p.traj = new Vector2((float)Math.Cos((double)p.rotation), (float)Math.Sin((double)p.rotation)) * 1200f;
            }

            // The frame test comes first, so no hit check runs before launch. The first hit
            // removes it. Without a hit it expires when frame reaches 0.
            if (p.frame <= 0.1f && HitManager.CheckHit(p))
            {
                p.exists = false;
            }
        }

        private void UpdateLightning(Particle p, float frameTime, float pFrame)
        {
            // Uses a strict < 0.5, so an update landing exactly on 0.5 does not fire; the next one
            // will. Init starts cases 3 and 22 at frame 1, so the strike comes halfway through.
            if (pFrame > 0.5f && p.frame < 0.5f)
            {
                Sound.PlaySnd(Sound.sfxIdx, "zexlight", p.loc, false, -1);
                QuakeManager.SetQuake(0.5f, p.loc);
                for (int i = 0; i < 3; i++)
                {
                    float rad = 1.5707964f + hv.GetRandomFloat(-1f, 1f);
                    // Three sparks with angles within ±1 radian of π/2. The sine is negated, so
                    // their direction has a negative Y component.
                    Vector2 trajDir = new Vector2((float)Math.Cos(rad), -(float)Math.Sin(rad));
                    ParticleManager.AddAdditiveParticle(
                        28,
                        p.loc + trajDir * hv.GetRandomFloat(20f, 80f),
                        trajDir * 100f,
                        0.25f,
                        -rad,
                        p.flags,
                        p.aux,
                        p.owner
                    );
                }

                // Ten segments are stacked at −120, −240 … −1200 on Y above the particle. Each
                // gets a drawn piece and four contact points at ±30 on X and ±60 on Y, so 40
                // checks in all. p.loc is restored after each segment.
                for (int i = 0; i < 10; i++)
                {
                    Vector2 spawnLoc = p.loc + new Vector2(0f, -120f + i * -120f);
                    ParticleManager.AddAdditiveParticle(
                        28,
                        spawnLoc,
                        new Vector2(),
                        0.5f,
                        1.5707964f + hv.GetRandomFloat(-0.2f, 0.2f),
                        p.flags,
                        p.aux,
                        p.owner
                    );

                    Vector2 temp = p.loc;
                    p.loc = spawnLoc + new Vector2(-30f, -60f);
                    HitManager.CheckHit(p);
                    p.loc = spawnLoc + new Vector2(-30f, 60f);
                    HitManager.CheckHit(p);
                    p.loc = spawnLoc + new Vector2(30f, -60f);
                    HitManager.CheckHit(p);
                    p.loc = spawnLoc + new Vector2(30f, 60f);
                    HitManager.CheckHit(p);
                    p.loc = temp;
                }
            }
        }

        private void UpdateWater(Particle p, float frameTime, float pFrame)
        {
            if (pFrame > 1.2f && p.frame <= 1.2f)
            {
                Sound.PlaySnd(Sound.sfxIdx, "geyser", p.loc, false, -1);
            }

            // Between 1.2 and 0.1 (init starts case 2 at 2), a pair of particles shoots out 15
            // units above it on every 1/30 boundary. Their Y speed runs from −1800 to −1400.
            if (p.frame > 0.1f && p.frame < 1.2f && (int)(p.frame * 30f) != (int)(pFrame * 30f))
            {
                // Both the refract and the additive particle inherit full hit values through
                // AdoptHVals(p, 1f), and each one's index is checked before use.
                int num = ParticleManager.AddRefractParticle(
                    28, p.loc + new Vector2(0f, -15f), hv.GetRandomVec2(-100f, 100f, -1800f, -1400f),
                    1f, 0f, 0, p.aux, p.owner
                );
                if (num > -1)
                {
                    ParticleManager.particleList[7].particle[num].AdoptHVals(p, 1f);
                }
                num = ParticleManager.AddAdditiveParticle(
                    28, p.loc + new Vector2(0f, -15f), hv.GetRandomVec2(-100f, 100f, -1800f, -1400f),
                    1f, 0f, 0, p.aux, p.owner
                );
                if (num > -1)
                {
                    ParticleManager.particleList[5].particle[num].AdoptHVals(p, 1f);
                }
            }
        }

        private void UpdateMech(Particle p, float frameTime, float pFrame)
        {
            if (pFrame > 2.2f && p.frame <= 2.2f)
            {
                Sound.PlaySnd(Sound.sfxIdx, "geyser", p.loc, false, -1);
            }

            // Case 9 lives 3 units. It emits only between 2.2 and 1.1, one particle per 1/30
            // boundary, with half hit values (0.5f).
            if (p.frame > 1.1f && p.frame < 2.2f && (int)(p.frame * 30f) != (int)(pFrame * 30f))
            {
                int num = ParticleManager.AddNormalParticle(
                    28,
                    p.loc + new Vector2(0f, -15f),
                    hv.GetRandomVec2(-300f, 300f, -1800f, -1400f),
                    1f, 0f, 0, p.aux, p.owner
                );
                if (num > -1)
                {
                    ParticleManager.particleList[4].particle[num].AdoptHVals(p, 0.5f);
                }
            }
        }

        private void UpdateEarth(Particle p, float frameTime, float pFrame)
        {
            // Runs during the first 0.1 unit of the 1-unit life. The column height grows with (1 −
            // frame). Example: at frame 0.95 the debris spawns 150 units up and the contact points
            // sit at 100 and 150 up.
            if (p.frame > 0.9f)
            {
                if ((int)(p.frame * 60f) != (int)(pFrame * 60f))
                {
                    ParticleManager.AddNormalParticle(
                        28,
                        p.loc + new Vector2(hv.GetRandomFloat(-40f, 40f), (1f - p.frame) * -3000f),
                        hv.GetRandomVec2(-50f, 50f, -600f, 0f),
                        1f, 0f, p.flags, p.aux, p.owner
                    );
                }

                Vector2 sLoc = p.loc;
                // Two columns at x −50 and +50, each tested at two heights, so four checks per
                // update, with p.loc restored afterward.
                for (int i = 0; i < 2; i++)
                {
                    p.loc = sLoc + new Vector2(i * 100f - 50f, (1f - p.frame) * -2000f);
                    HitManager.CheckHit(p);
                    p.loc = sLoc + new Vector2(i * 100f - 50f, (1f - p.frame) * -3000f);
                    HitManager.CheckHit(p);
                }
                p.loc = sLoc;
            }

            if (pFrame > 0.2f && p.frame <= 0.2f)
            {
                // At frame 0.2 eight debris pieces are dropped, stacked 35 units apart going up.
                for (int i = 0; i < 8; i++)
                {
                    ParticleManager.AddNormalParticle(
                        28,
                        p.loc + new Vector2(hv.GetRandomFloat(-40f, 40f), i * -35f),
                        hv.GetRandomVec2(-50f, 50f, -10f, 0f),
                        1f, 0f, p.flags, p.aux, p.owner
                    );
                }
            }
        }

        private void UpdateMummy(Particle p, float frameTime, float pFrame)
        {
            // p.face comes from Init's target choice. Any homing has to work through p.rotation,
            // because traj is rebuilt from rotation right after this call.
            if (p.face > -1)
            {
                this.HomeOnTarget(p, CharMgr.character[p.face], frameTime, 4f);
            }
            // Speed ramps from the start frame of 2. Example: frame 2 gives 500, frame 1.5 gives
            // 1000, and from frame 0.5 down it stays at 2000.
            float speed = 500f + (2f - p.frame) * 1000f;
            if (speed > 2000f) { speed = 2000f; }

            p.traj = new Vector2((float)Math.Cos((double)p.rotation), (float)Math.Sin((double)p.rotation)) * speed;
            if ((int)(pFrame * 30f) != (int)(p.frame * 30f))
            {
                ParticleManager.AddNormalParticle(28, p.loc, new Vector2(), 0f, p.rotation, 0, p.aux, p.owner);
            }

            if (HitManager.CheckHit(p) || CharCols.TestCol(p.loc, false, 0f))
            {
                for (int i = 0; i < 5; i++)
                {
                    // Five debris pieces fly back along the path, because the traj is scaled by
                    // factors between −0.25 and −0.5.
                    ParticleManager.AddNormalParticle(28, p.loc, p.traj * hv.GetRandomVec2(-0.25f, -0.5f, -0.25f, -0.5f), 0f, p.rotation, 0, p.aux, p.owner);
                }
                p.exists = false;
            }
        }

        private void UpdateFungus(Particle p, float frameTime, float pFrame)
        {
            // A back-layer trail particle is left 15 times per frame unit.
            if ((int)(pFrame * 15f) != (int)(p.frame * 15f))
            {
                ParticleManager.AddBackNormalParticle(39, p.loc, new Vector2(), 0f, 0f, p.flags, p.aux, p.owner);
            }
            // Phase in 0 to 2π, repeating every 0.625 frame units (1/1.6). Example: frame 10 gives
            // 16, fraction 0, so rad 0.
            float rad = p.frame * 1.6f;
            rad -= (int)rad;
            rad *= 6.2831855f;

            // Horizontal speed follows the phase between 0 and 500·size. It is rewritten every
            // update, which is why the mirror for face 0 has to come after it.
            p.traj.X = (((float)Math.Cos(rad) * 0.5f) + 0.5f) * 500f * p.size;
            float heightTrajMod = 1f - (float)Math.Cos(rad);
            float useTrajMod = 5000f;
            // An AI owner's target changes the push strength: 4000 when the target is more than
            // 300 units further down in Y, 8000 when it is less than 100 below or above, otherwise
            // 5000.
            if (p.owner > -1 && CharMgr.character[p.owner].exists && CharMgr.character[p.owner].charAI.active && CharMgr.character[p.owner].charAI.targetIdx > -1)
            {
                Character targ = CharMgr.character[CharMgr.character[p.owner].charAI.targetIdx];
                if (targ.loc.Y > p.loc.Y + 300f)
                {
                    useTrajMod = 4000f;
                }
                if (targ.loc.Y < p.loc.Y + 100f)
                {
                    useTrajMod = 8000f;
                }
            }
            // Upward push happens only when 1 − cos(rad) is strictly between 0 and 0.5, that is
            // near phase 0 (within about ±π/3), giving a hop once per cycle. At rad 0 exactly
            // there is no push.
            if (heightTrajMod > 0f && heightTrajMod < 0.5f)
            {
                p.traj.Y -= heightTrajMod * frameTime * useTrajMod;
            }
            // Constant downward pull of 300 per frame unit, added after the push.
            p.traj.Y += 300f * frameTime;

            if (p.face == 0)
            {
                p.traj.X = -p.traj.X;
            }

            // Only a character hit bursts it. There is no terrain test here, so it can pass
            // through the ground until it expires.
            if (HitManager.CheckHit(p))
            {
                Sound.PlaySnd(Sound.sfxIdx, "fungusbomb", p.loc, false, -1);
                for (int i = 0; i < 13; i++)
                {
                    float rotation = hv.GetRandomFloat(0f, 6.2831855f);
                    ParticleManager.AddNormalParticle(73, p.loc, new Vector2((float)Math.Cos(rotation), (float)Math.Sin(rotation)) * hv.GetRandomFloat(350f, 1000f), 0f, 0f, p.flags, p.aux, p.owner);
                }
                p.exists = false;
            }
        }

        private void UpdateUndead(Particle p, float frameTime, float pFrame)
        {
            // The trail uses aux 19 explicitly rather than p.aux.
            if ((int)(p.frame * 30f) != (int)(pFrame * 30f))
            {
                ParticleManager.AddNormalParticle(56, p.loc, hv.GetRandomVec2(-1f, 1f, -1f, 1f) * new Vector2(100f, 100f), 0f, p.rotation, 0, 19, p.owner);
            }

            if (p.face > -1)
            {
                Character targ = CharMgr.character[p.face];
                // Homes only on a target that still exists. p.face comes from the caller's flags
                // in Init.
                if (targ.exists)
                {
                    this.HomeOnTarget(p, targ, frameTime, 3f);
                }
            }
            // Speed ramps up from a stop. Init frame 5 gives 700 − 2·350 = 0; frame 4 gives 350;
            // from frame 3 on it is 700.
            float speed = 700f;
            if (p.frame > 3f) { speed -= (p.frame - 3f) * 350f; }

            p.traj = new Vector2((float)Math.Cos(p.rotation) * speed, (float)Math.Sin(p.rotation) * speed);

            if (HitManager.CheckHit(p) || CharCols.TestCol(p.loc, false, 0f))
            {
                for (int i = 0; i < 5; i++)
                {
                    ParticleManager.AddNormalParticle(56, p.loc, p.traj * hv.GetRandomVec2(-0.25f, -0.5f, -0.25f, -0.5f), 0f, p.rotation, 0, p.aux, p.owner);
                }
                p.exists = false;
            }
        }

        private void UpdateLight(Particle p, float frameTime, float pFrame)
        {
            // The spin swings the beam through the requested angle (see Init case 17).
            p.rotation += p.rDir * frameTime;
            if (pFrame >= 3f && p.frame < 3f)
            {
                Sound.PlaySnd(Sound.sfxIdx, "laserstart", p.loc, false, -1);
            }

            // The beam is live only between 3 and 1. The loop sound plays on each half-unit
            // boundary, and the ray is cast on each 1/30 boundary.
            if (p.frame < 3f && p.frame > 1f)
            {
                if ((int)(p.frame * 2f) != (int)(pFrame * 2f))
                {
                    Sound.PlaySnd(Sound.sfxIdx, "laserloop", p.loc, false, -1);
                }
                if ((int)(p.frame * 30f) != (int)(pFrame * 30f))
                {
                    Vector2 dir = new Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation));
                    Vector2 stepLoc = p.loc;
                    // Marches up to 32 steps of 64 units, 2048 in all. On terrain it drops an
                    // impact particle somewhere within the last step and stops. That step gets no
                    // hit check, because the collision test comes first.
                    for (int i = 0; i < 32; i++)
                    {
                        stepLoc += dir * 64f;
                        if (CharCols.TestCol(stepLoc, false, 0f))
                        {
                            ParticleManager.AddAdditiveParticle(28, stepLoc - dir * hv.GetRandomFloat(0f, 64f), p.traj, 0f, p.rotation, p.flags, p.aux, p.owner);
                            break;
                        }
                        // hv.CoinToss(0.1f) decides whether a spark is left at this step.
                        if (hv.CoinToss(0.1f))
                        {
                            ParticleManager.AddAdditiveParticle(28, stepLoc, p.traj, 0f, p.rotation, p.flags, p.aux, p.owner);
                        }
                        Vector2 temp = p.loc;
                        p.loc = stepLoc;
                        HitManager.CheckHit(p);
                        p.loc = temp;
                    }
                }
            }
        }

        private void UpdateHaze(Particle p, float frameTime, float pFrame)
        {
            if ((int)(p.frame * 30f) != (int)(pFrame * 30f))
            {
                ParticleManager.AddRefractParticle(32, p.loc, p.traj * 0.1f + hv.GetRandomVec2(-1f, 1f, -1f, 1f) * 200f, 0f, p.rotation, p.flags, p.aux, p.owner);
            }
            // Nothing below runs without an existing owner. The particle then just drifts on its
            // last traj until frame runs out.
            if (p.owner > -1 && CharMgr.character[p.owner].exists)
            {
                Character chOwner = CharMgr.character[p.owner];
                if (p.frame > 3f)
                {
                    // While frame is above 3 it hovers beside the owner. p.size serves as the
                    // hover angle here, and off sets the radius: (350, −350), or (210, −315) for a
                    // player-controlled owner.
                    Vector2 tLoc = chOwner.loc;
                    Vector2 off = new Vector2(350f, -350f);
                    if (chOwner.playerIdx > -1)
                    {
                        off *= new Vector2(0.6f, 0.9f);
                    }
                    Vector2 toTravelTarg = new Vector2((float)Math.Cos((double)p.size), (float)Math.Sin((double)p.size)) * off;
                    p.face = chOwner.face;
                    // The hover point is mirrored on X whenever the owner's face is not 0.
                    if (p.face != 0)
                    {
                        toTravelTarg.X *= -1f;
                    }
                    if ((int)(p.frame * 60f) != (int)(pFrame * 60f))
                    {
                        // Re-aimed on 60ths of a frame unit toward the hover point, at 4× the gap
                        // per frame unit. HomeOnTarget acts in between, and the rate of 15 is used
                        // on every update.
                        p.traj = (tLoc + toTravelTarg - p.loc) * 4f;
                    }
                    int target = chOwner.charAI.targetIdx;
                    if (target == -1)
                    {
                        target = this.FindNearestTarget(p);
                    }
                    if (target > -1)
                    {
                        this.HomeOnTarget(p, CharMgr.character[target], frameTime, 15f);
                    }
                }

                // At frame 3 (init starts at 5) it stops hovering and is shot along its rotation,
                // jittered by up to ±0.5 radian, at 1400.
                if (pFrame > 3f && p.frame <= 3f)
                {
                    Sound.PlaySnd(Sound.sfxIdx, "chaosbase", p.loc, false, -1);
                    p.rotation += hv.GetRandomFloat(-0.5f, 0.5f);
                    p.traj = new Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation)) * 1400f;
                }

                // Contact counts only after launch. Hitting a character or terrain bursts it into
                // 12 particles and removes it.
                if (p.frame <= 3f)
                {
                    if (HitManager.CheckHit(p) || CharCols.TestCol(p.loc, false, 0f))
                    {
                        Sound.PlaySnd(Sound.sfxIdx, "chaoslow", p.loc, false, -1);
                        for (int i = 0; i < 12; i++)
                        {
                            ParticleManager.AddRefractParticle(32, p.loc, hv.GetRandomVec2(-1f, 1f, -1f, 1f) * 400f, 0f, p.rotation, p.flags, p.aux, p.owner);
                        }
                        p.exists = false;
                    }
                }
            }
        }

        private void UpdateMessiah(Particle p, float frameTime, float pFrame)
        {
            // Fires at frame 0.5 of its 1-unit life: two sounds, a strong quake and 23 spawned
            // particles.
            if (pFrame > 0.5f && p.frame <= 0.5f)
            {
                Sound.PlaySnd(Sound.sfxIdx, "treestab", p.loc, false, -1);
                Sound.PlaySnd(Sound.sfxIdx, "skullhit", p.loc, false, -1);
                QuakeManager.SetQuake(1f, p.loc);
                for (int i = 0; i < 16; i++)
                {
                    ParticleManager.AddNormalParticle(28, p.loc + hv.GetRandomVec2(-50f, 50f, -100f, 0f), hv.GetRandomVec2(-50f, 50f, -2000f, 0f), 0f, 1.5707964f, p.flags, p.aux, p.owner);
                }
                for (int i = 0; i < 7; i++)
                {
                    ParticleManager.AddNormalParticle(80, p.loc + hv.GetRandomVec2(-50f, 50f, -100f, 0f), hv.GetRandomVec2(-50f, 50f, -200f, 0f), 1f, 1.5707964f, p.flags, p.aux, p.owner);
                }
            }

            // Below 0.1 the countdown runs at a tenth of its speed. The decrement is undone and
            // frameTime·0.1 is subtracted instead, so the last 0.1 of frame takes 1.0 frame unit.
            // Draw fades through that slowed tail.
            if (p.frame < 0.1f)
            {
                p.frame = pFrame;
                p.frame -= frameTime * 0.1f;
            }
        }

        private void UpdateBook(Particle p, float frameTime, float pFrame)
        {
            // Fires once at frame 0.5, launching a projectile along rotation at 2000 that copies
            // this particle's hit values in full.
            if (pFrame > 0.5f && p.frame <= 0.5f)
            {
                Sound.PlaySnd(Sound.sfxIdx, "biblioblast2", p.loc, false, -1);
                Sound.PlaySnd(Sound.sfxIdx, "holybolt", p.loc, false, -1);
                int i = ParticleManager.AddNormalParticle(31, p.loc, new Vector2((float)Math.Cos((double)p.rotation), (float)Math.Sin((double)p.rotation)) * 2000f, 1f, p.rotation, p.flags, p.aux, p.owner);
                if (i > -1)
                {
                    ParticleManager.particleList[4].particle[i].AdoptHVals(p, 1f);
                }
            }
        }

        private void UpdateDemon(Particle p, float frameTime, float pFrame)
        {
            // Spins continuously. While retargeting (frame above 1.25) each retarget sets rotation
            // directly, so the spin only shows as drift between 1.25 and 1.
            p.rotation += p.rDir * frameTime;

            if (pFrame > 2.5f && p.frame <= 2.5f)
            {
                Sound.PlaySnd(Sound.sfxIdx, "magicdartbuild2", p.loc, false, -1);
            }

            // Retargets 10 times per frame unit, from frame 3 down to 1.25. An active AI owner's
            // target wins; otherwise FindNearestTarget(p, true) is used.
            if (p.frame > 1.25f && (int)(p.frame * 10f) != (int)(pFrame * 10f))
            {
                p.face = -1;
                if (p.owner > -1 && CharMgr.character[p.owner].charAI.active && CharMgr.character[p.owner].charAI.targetIdx > -1)
                {
                    p.face = CharMgr.character[p.owner].charAI.targetIdx;
                }
                if (p.face == -1)
                {
                    p.face = FindNearestTarget(p, true);
                }
                if (p.face > -1)
                {
                    Character targ = CharMgr.character[p.face];
                    // A target with a monsterIdx is aimed at half its shadowHeight above its loc.
                    // Any other target removes the circle.
                    if (targ.monsterIdx > -1)
                    {
                        MonsterDef tMon = MonsterCatalog.monsterDef[targ.monsterIdx];
                        p.rotation = Trig.GetAngle(targ.loc + new Vector2(0f, tMon.shadowHeight * -0.5f), p.loc);
                    }
                    else
                    {
                        p.exists = false;
                    }
                }
            }

            // At frame 1 it fires 16 pairs: fast shards within ±0.1 radian of rotation at 2800,
            // and slower back-layer pieces spread ±0.3 radian further.
            if (pFrame > 1f && p.frame <= 1f)
            {
                Sound.PlaySnd(Sound.sfxIdx, "glassbomb", p.loc, false, -1);
                for (int i = 0; i < 16; i++)
                {
                    float rad = p.rotation;
                    rad += hv.GetRandomFloat(-0.1f, 0.1f);
                    ParticleManager.AddAdditiveParticle(28, p.loc + hv.GetRandomVec2(-1f, 1f, -1f, 1f) * 100f, new Vector2((float)Math.Cos(rad), (float)Math.Sin(rad)) * 2800f, 0f, p.rotation, p.flags, p.aux, p.owner);
                    rad += hv.GetRandomFloat(-0.3f, 0.3f);
                    ParticleManager.AddBackAdditiveParticle(15, p.loc + hv.GetRandomVec2(-1f, 1f, -1f, 1f) * 100f, new Vector2((float)Math.Cos(rad), (float)Math.Sin(rad)) * hv.GetRandomFloat(500f, 3000f), hv.GetRandomFloat(0.25f, 0.7f), p.rotation, p.flags, p.aux, p.owner);
                }
            }
        }

        /// <summary>
        /// Every aux asks for hit values, so PopulateHVals runs for all of them.
        /// </summary>
        public override bool NeedsHVals(Particle p)
        {
            return true;
        }

        /// <summary>
        /// Fills hit values only when the owner exists. Otherwise hVals is left as passed in.
        /// </summary>
        public override void PopulateHVals(float[] hVals, Particle p)
        {
            if (p.owner > -1 && CharMgr.character[p.owner].exists)
            {
                Character owner = CharMgr.character[p.owner];
                MonsterDef def = MonsterCatalog.monsterDef[owner.monsterIdx];
                float atk = GetMonsterAttackPower(owner, def);
                // Player-controlled owner: values come from the equipped weapon slot, then every
                // entry is scaled by mod. Example: aux 5 scales by 1.5; aux 2 keeps a quarter;
                // unlisted aux values keep half.
                if (owner.playerIdx > -1)
                {
                    Player ownerPlayer = owner.GetPlayer();
                    ownerPlayer.equipment.PopulateHVals(hVals, ownerPlayer.equipment.GetWeaponSlotIdx(), true, true);
                    float mod = 0.5f;
                    switch (p.aux)
                    {
                        case 6:
                            // Aux 6 calls PopulateHVals again with slot 6 before scaling, and uses
                            // mod 1.
                            ownerPlayer.equipment.PopulateHVals(hVals, 6, true, true);
                            mod = 1f;
                            break;
                        case 5:
                            mod = 1.5f;
                            break;
                        case 3:
                            mod = 1.5f;
                            break;
                        case 2:
                            mod = 0.25f;
                            break;
                        case 18:
                            mod = 1.1f;
                            break;
                    }
                    for (int i = 0; i < hVals.Length; i++)
                    {
                        hVals[i] *= mod;
                    }
                }
                else
                {
                    // Non-player owner: chosen entries are set from atk, from
                    // GetMonsterAttackPower, with per-aux splits. Example: atk 40 on aux 8 gives
                    // hVals[3] = 10 and hVals[2] = 30. Entries not named keep their incoming
                    // values.
                    switch (p.aux)
                    {
                        case 6:
                            hVals[0] = atk * 0.5f;
                            hVals[1] = atk * 0.5f;
                            break;
                        case 17:
                            hVals[4] = atk * 0.1f;
                            hVals[2] = atk * 0.1f;
                            break;
                        case 19:
                            hVals[0] = atk * 0.5f;
                            hVals[5] = atk * 0.5f;
                            break;
                        case 8:
                            hVals[3] = atk * 0.25f;
                            hVals[2] = atk * 0.75f;
                            break;
                        case 13:
                            hVals[1] = atk * 0.1f;
                            hVals[2] = atk * 0.1f;
                            break;
                        case 18:
                            hVals[5] = atk;
                            hVals[3] = atk;
                            break;
                        case 24:
                            hVals[5] = atk * 0.5f;
                            break;
                        case 4:
                            hVals[3] = atk;
                            break;
                        case 1:
                            hVals[1] = atk * 0.25f;
                            break;
                        case 14:
                            hVals[2] = atk;
                            break;
                        case 3:
                        case 22:
                            hVals[1] = atk * 0.5f;
                            hVals[4] = atk * 0.5f;
                            break;
                        // Any aux not listed puts the full atk into hVals[0].
                        default:
                            hVals[0] = atk;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Only aux 4 and aux 24 report true. GetProcFac pairs with this and gives 1 for the same
        /// two values.
        /// </summary>
        public override bool IsProc(Particle p)
        {
            int aux = p.aux;
            switch (aux)
            {
                case 4:
                case 24:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// 1 for the same two aux values IsProc accepts, 0 for all others.
        /// </summary>
        public override float GetProcFac(Particle p)
        {
            int aux = p.aux;
            switch (aux)
            {
                case 4:
                case 24:
                    return 1f;
                default:
                    return 0f;
            }
        }

        /// <summary>
        /// Level 1 for aux 14, 18 and 44; level 3 for 3, 5, 13 and 22; the rest defer to base.
        /// </summary>
        public override int GetBigHit(Particle p)
        {
            int aux = p.aux;
            switch (aux)
            {
                case 14:
                case 18:
                case 44:
                    return 1;
                case 3:
                case 5:
                case 13:
                case 22:
                    return 3;
                default:
                    return base.GetBigHit(p);
            }
        }

        /// <summary>
        /// Aux 6 and 44 add their own effects. When block is above 0, sparks are made and the
        /// method returns before base.MakeGore. Otherwise the stab sound, stab (pushed back along
        /// −0.25·traj) and death spatter are added, and base.MakeGore still runs. Other aux values
        /// get only base.
        /// </summary>
        internal override void MakeGore(Particle p, Character targ, HitGore hitGore, int block)
        {
            int aux = p.aux;
            switch (aux)
            {
                case 6:
                case 44:
                    if (block > 0)
                    {
                        hitGore.MakeSparks(p, targ, block);
                        return;
                    }
                    Sound.PlaySnd(Sound.sfxIdx, "arrowhit", p.loc, false, -1);
                    hitGore.MakeStab(p.loc, p.traj * -0.25f, p.owner, targ);
                    hitGore.MakeDeathSpatter(targ, p);
                    break;
            }
            base.MakeGore(p, targ, hitGore, block);
        }

        /// <summary>
        /// Draws in two layers. A flickering cross-slash appears only in the last 0.4 of frame, and
        /// a stretched slash sprite is drawn for the whole life.
        /// </summary>
        private void DrawTraitorSlash(Particle p, Vector2 sLoc, float size)
        {
            float fade = 1f;

            // fade rises from 0 at frame 0.4 to 0.2 at frame 0.2, then falls back to 0. It is
            // multiplied by 8 when drawn.
            if (p.frame < 0.4f)
            {
                if (p.frame > 0.2f)
                {
                    fade = 0.4f - p.frame;
                }
                else
                {
                    fade = p.frame;
                }
                // 40 stages per frame unit, cycled through 8. Even stages use sprite 96 and odd
                // stages 94, and hv.CoinToss(0.5f) may bump either by 1.
                int frameStage = (int)(p.frame * 40f);
                int spriteIdx = 94;
                float rDraw = 0f;
                float red = 1f;
                float blue = 1f;
                frameStage %= 8;
                if (frameStage % 2 == 0)
                {
                    spriteIdx = 96;
                }
                // Integer division pairs the stages: 0–1 give 0, 2–3 give π/2, 4–5 give π, 6–7
                // give 3π/2 of extra rotation.
                rDraw = frameStage / 2 * 1.5707964f;
                if (frameStage == 0 || frameStage == 1 || frameStage == 4 || frameStage == 5)
                {
                    blue = 0.5f;
                }
                else
                {
                    red = 0.5f;
                }
                if (hv.CoinToss(0.5f))
                {
                    spriteIdx++;
                }

                if (p.owner > -1 && CharMgr.character[p.owner].playerIdx > -1)
                {
                    red *= 0.6f;
                    blue *= 0.6f;
                }

                // The values named red and blue go into the size vector, so they set width and
                // height; the tint is the fixed 0.6, 0.8, 1. Example: stage 0 gives (1,
                // 0.5)·1.25·cannedDepth[0], or 0.6 of that for a player-controlled owner.
                Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), spriteIdx,
                    ScrollManager.cannedDepth[0] * new Vector2(red, blue) * 1.25f,
                    p.rotation + rDraw + 1.5707964f, 0.6f, 0.8f, 1f, fade * 8f,
                    DrawDepth);
            }

            // The slash sprite is 9 + flags mod 8. Height grows as frame drops: (1.2 − frame)·2·2,
            // so 0.8 at frame 1 and 4.8 at frame 0. Width ramps from 0 over the first 0.05 and is
            // then fixed at 2.
            int slashSprite = 9 + p.flags % 8;
            float pSizeX = 1f;
            float pSizeY = (1.2f - p.frame) * 2f;
            fade = p.frame * 0.1f;
            if (p.frame > 0.95f)
            {
                pSizeX = (1f - p.frame) * 20f;
            }
            float red2 = 0.6f;
            float green2 = 0.8f;
            float blue2 = 1f;
            pSizeX *= 2f;
            pSizeY *= 2f;
            if (p.owner > -1 && CharMgr.character[p.owner].playerIdx > -1)
            {
                // Only the long slash is halved for player-controlled owners. The cross-slash
                // above is dimmed instead.
                size *= 0.5f;
            }
            Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, slashSprite,
                new Vector2(pSizeX, pSizeY) * size, p.rotation, red2, green2, blue2, fade, DrawDepth);
        }

        /// <summary>
        /// Each case sets scale, tint and alpha, then falls through to the shared draw at the end
        /// using p.flags as the sprite. Cases that draw everything themselves return early. Several
        /// cases also write p.flags or p.rotation here, so Draw changes particle state.
        /// </summary>
        public override void Draw(Particle p, float brite)
        {
            float size = ScrollManager.cannedDepth[0] * p.size;
            Vector2 sLoc = ScrollManager.GetScreenLoc(p.loc, 0);
            float pSizeX = 1f;
            float pSizeY = 1f;
            float alpha = 1f;
            float red = 1f;
            float green = 1f;
            float blue = 1f;
            float rotation = p.rotation;
            float depth = 0f;
            float glowSize = 0f;
            int area = p.aux;
            switch (area)
            {
                case 44:
                    this.DrawTraitorSlash(p, sLoc, size);
                    return;
                case 33:
                    // Size grows from 0 at frame 2 to full at frame 1 and shrinks back to 0. It
                    // jitters by ±10% on each draw.
                    if (p.frame > 1f) { pSizeX = 2f - p.frame; }
                    else { pSizeX = p.frame; }
                    pSizeY = pSizeX;
                    pSizeX *= hv.GetRandomFloat(0.9f, 1.1f);
                    pSizeY *= hv.GetRandomFloat(0.9f, 1.1f);
                    red = 0.5f;
                    green = 0.6f;
                    blue = 1f;
                    // The new sprite index and rotation are stored on p. The sprite-0 draw below
                    // uses the rotation copied at the top of Draw, while the shared draw uses the
                    // new sprite.
                    p.flags = hv.GetRandomIntIncl(49, 51);
                    p.rotation = hv.GetRandomFloat(0f, 6.2831855f);
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, 0, new Vector2(pSizeX, pSizeY) * size, rotation, red, green, blue, alpha, DrawDepth);
                    break;
                case 32:
                    red = 1f;
                    green = 0.8f;
                    blue = 0.5f;
                    pSizeX = 2f;
                    pSizeY = 0.5f;
                    // Begins at 0.45 to 0.75 opacity, depending on the lifetime from Init, and
                    // fades to 0.
                    alpha = p.frame * 1.5f;
                    break;
                case 15:
                    red = 0.7f;
                    green = 0.5f;
                    blue = 0.9f;
                    alpha = p.frame * 0.5f;
                    break;
                case 6:
                    pSizeX = 0.5f;
                    pSizeY = 0.5f;
                    // Width opens from 0 over the first 0.1 of frame. alpha = 2·frame, so it only
                    // drops below 1 in the last half unit.
                    if (p.frame > 0.9f) { pSizeX *= (1f - p.frame) * 10f; }
                    alpha = p.frame * 2f;
                    break;
                case 10:
                    this.DrawDemonRunes(p, sLoc, pSizeX, pSizeY, size, rotation);
                    return;
                case 12:
                    float bookFade = 1f;
                    // bookFade ramps in over the first quarter unit and out over the last quarter.
                    if (p.frame > 0.75f)
                    {
                        bookFade = (1f - p.frame) * 4f;
                    }
                    else if (p.frame < 0.25f)
                    {
                        bookFade = p.frame * 4f;
                    }
                    red = 0.8f;
                    green = 0.75f;
                    blue = 0.7f;
                    for (int i = 0; i < 30; i++)
                    {
                        // Slash i is visible while i·0.05 minus the elapsed time lies strictly
                        // between 0 and 0.5. Example: at frame 0.8 (0.2 elapsed) slashes 5 to 13
                        // show, each shrinking and brightening as its own slashFrame rises.
                        float slashFrame = i * 0.05f - (1f - p.frame);
                        if (slashFrame > 0f && slashFrame < 0.5f)
                        {
                            Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, 9 + i % 8, new Vector2(pSizeX * 0.5f, pSizeY) * size * (0.5f - slashFrame) * 4f, rotation, red, green, blue, slashFrame * 2f * bookFade, DrawDepth);
                        }
                    }
                    // Between 0.5 and 0.25 sprite 38 flashes. Its alpha grows as frame falls from
                    // 0.5 and, below 0.3, falls again to 0 at 0.25.
                    if (p.frame < 0.5f && p.frame > 0.25f)
                    {
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, 38, new Vector2(pSizeX * 2f, pSizeY * 0.3f), rotation, red, green, blue, p.frame > 0.3f ? (0.5f - p.frame) * 10f : (p.frame - 0.25f) * 20f, DrawDepth);
                    }
                    return;
                case 31:
                    // First half: a warm glow whose alpha rises from 0 at frame 1 to 0.5. Second
                    // half: a black glow at half alpha, fading out in the last 0.1.
                    if (p.frame > 0.5f)
                    {
                        red = 1f;
                        green = 0.75f;
                        blue = 0.5f;
                        alpha = 1f - p.frame;
                    }
                    else
                    {
                        red = 0f;
                        green = 0f;
                        blue = 0f;
                        alpha = 1f;
                        if (p.frame < 0.1f) { alpha = p.frame * 10f; }
                        alpha *= 0.5f;
                    }
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, 0, new Vector2(pSizeX, pSizeY * 0.4f) * size, 0f, red, green, blue, alpha, DrawDepth);
                    if (p.frame < 0.55f && p.frame > 0.5f)
                    {
                        // Brief flash between 0.55 and 0.5. The tilt stays within ±0.25 radian of
                        // −π/2, set by flags mod 100.
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, 46 + p.flags % 3, new Vector2(pSizeX, pSizeY * 0.4f) * size, (p.flags % 100 - 50) * 0.005f - 1.5707964f, 1f, 0.75f, 0.5f, 1f, DrawDepth);
                    }
                    if (p.frame < 0.5f)
                    {
                        for (int i = 0; i < 3; i++)
                        {
                            // Three bolts start 0.05 frame units apart. Offsets of −10, 0 and +10
                            // times cannedDepth[0] on X spread them, and shade 0.8, 0.9 and 1.0
                            // tells them apart.
                            float boltFrame = 0.5f - i * 0.05f - p.frame;
                            float boltOffset = ScrollManager.cannedDepth[0] * (i - 1f);
                            if (boltFrame > 0f)
                            {
                                if (boltFrame < 0.1f) { pSizeX = boltFrame * 11f; }
                                else { pSizeX = 1f; }
                                // Each bolt's seed (flags + 37·i) mod 50 picks one of the sprites
                                // 178 to 180, a width factor from 0.5 to 0.99 and a tilt within
                                // ±0.25 radian of −π/2. Example: flags 100, i 1 gives bolt 37,
                                // sprite 179, width 0.87 and tilt +0.12.
                                int bolt = (p.flags + i * 37) % 50;
                                pSizeX *= bolt / 100f + 0.5f;
                                alpha = 1f;
                                if (p.frame < 0.1f) { alpha = p.frame * 10f; }
                                float shade = 0.8f + i * 0.1f;
                                Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc + new Vector2(boltOffset * 10f, 0f), 178 + bolt % 3, new Vector2(pSizeX, pSizeY) * size, (bolt - 25) * 0.01f - 1.5707964f, 1f * shade, 0.75f * shade, 0.5f * shade, alpha, DrawDepth);
                            }
                        }
                    }
                    if (p.frame < 0.5f)
                    {
                        alpha = 1f;
                        if (p.frame < 0.1f) { alpha = p.frame * 10f; }
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, 0, new Vector2(pSizeX, pSizeY * 0.4f) * size, 0f, 0f, 0f, 0f, alpha * 0.5f, DrawDepth);
                    }
                    return;
                case 28:
                    // Ignores p.size, because UpdateHaze uses p.size as its hover angle. Fades in
                    // over the first 0.1 of the 5-unit life.
                    size = ScrollManager.cannedDepth[0];
                    red = 1f;
                    green = 1f;
                    blue = 0f;
                    if (p.frame > 4.9f)
                    {
                        alpha = (5f - p.frame) * 10f;
                    }
                    pSizeX = 0.5f;
                    pSizeY = 0.25f;
                    p.flags = 0;
                    break;
                case 20:
                    // Fades and grows in between 7 and 6.5, and out in the last half unit. Two
                    // draws follow: a random sprite from 43 to 45 here, and the shared draw with
                    // p.flags.
                    if (p.frame > 7f) { alpha = 0f; }
                    if (p.frame > 6.5f)
                    {
                        alpha = (7f - p.frame) * 2f;
                        size *= alpha;
                    }
                    if (p.frame < 0.5f)
                    {
                        alpha = p.frame * 2f;
                        size *= alpha;
                    }
                    size *= 0.3f;
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, hv.GetRandomIntIncl(43, 45), hv.GetRandomVec2(0.5f, 1f, 0.5f, 1f) * size, hv.GetRandomFloat(0f, 6.2831855f), red, green, blue, alpha, DrawDepth);
                    break;
                case 17:
                    // Grows over the first unit (5 to 4) and shrinks over the last. These size
                    // factors also apply to the beam core and segments.
                    if (p.frame > 4f) { size *= 5f - p.frame; }
                    if (p.frame < 1f) { size *= p.frame; }
                    for (int i = 0; i < 3; i++)
                    {
                        red = 1f;
                        green = 1f;
                        blue = 1f;
                        // Three stacked sprites, 9 to 11, each with one color channel halved and a
                        // rotation that fans out by (i − 0.5)·frame.
                        switch (i)
                        {
                            case 0:
                                red = 0.5f;
                                break;
                            case 1:
                                green = 0.5f;
                                break;
                            case 2:
                                blue = 0.5f;
                                break;
                        }
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, 9 + i, new Vector2(pSizeX, pSizeY) * size, (i - 0.5f) * p.frame, red, green, blue, alpha * 0.75f, DrawDepth);
                    }
                    red = 1f;
                    green = 1f;
                    blue = 1f;
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, 38, new Vector2(hv.GetRandomFloat(1.8f, 2f), 0.2f) * size, p.rotation, red, green, blue, alpha * 0.75f, DrawDepth);
                    // Uses the same 32 × 64-unit march as UpdateLight, but the segment is drawn
                    // before the terrain test, so the blocked step is drawn too.
                    if (p.frame > 1f && p.frame < 3f)
                    {
                        Vector2 direction = new Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation));
                        Vector2 stepLoc = p.loc;
                        for (int i = 0; i < 32; i++)
                        {
                            stepLoc += direction * 64f;
                            Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(stepLoc, 0), hv.GetRandomInt(9, 16), new Vector2(pSizeX, pSizeY * 0.3f) * size, p.rotation, hv.GetRandomFloat(0.5f, 1f), hv.GetRandomFloat(0.5f, 1f), hv.GetRandomFloat(0.5f, 1f), alpha, DrawDepth);
                            if (CharCols.TestCol(stepLoc, false, 0f))
                            {
                                break;
                            }
                        }
                    }
                    p.flags = 0;
                    alpha *= 0.1f;
                    // Spawns a back-layer particle on every Draw call, sized by the same
                    // grow-hold-shrink curve times 2, so the count depends on how often Draw runs.
                    ParticleManager.AddBackRefractParticle(39, p.loc, new Vector2(), (p.frame > 4f ? 5f - p.frame : p.frame > 1f ? 1f : p.frame) * 2f, 0f, 0, p.aux, p.owner);
                    break;
                case 19:
                    // Cycles through four steps per 0.2 frame unit, with step 3 reusing step 2.
                    // The pattern 0, 1, 2, 2 selects sprites 103 to 105.
                    int undeadFrame = (int)(p.frame * 20f) % 4;
                    if (undeadFrame == 3)
                    {
                        undeadFrame = 2;
                    }
                    p.flags = undeadFrame + 103;
                    size *= 0.7f;
                    // alpha starts at 1 for this case, so the cap makes it a constant 0.65.
                    alpha *= 5f;
                    if (alpha > 0.65f)
                    {
                        alpha = 0.65f;
                    }
                    red = 0.35f;
                    green = 0.35f;
                    blue = 0.35f;
                    // Moving toward +X draws mirrored and returns. Otherwise the sprite is turned
                    // by π and drawn in the shared draw.
                    if (p.traj.X > 0f)
                    {
                        Textures.tex[ParticleManager.spritesTexIdx].DrawFlipped(ScrollManager.GetScreenLoc(p.loc, 0), p.flags, size * new Vector2(pSizeX, pSizeY), rotation, red, green, blue, alpha);
                        return;
                    }
                    rotation += 3.1415927f;
                    break;
                case 8:
                    // Uses half of cannedDepth[0] and ignores p.size, which UpdateFungus uses for
                    // speed. The wobble phase matches UpdateFungus's hop cycle.
                    size = ScrollManager.cannedDepth[0] * 0.5f;
                    float fungusCycle = p.frame * 1.6f;
                    float fungusRad = (fungusCycle - (int)fungusCycle) * 6.2831855f;
                    float wobbleX = (float)Math.Cos(fungusRad);
                    float wobbleY = (float)Math.Sin(fungusRad);
                    // Scales in over the first half unit of the 10-unit life. In the last half
                    // unit alpha and all three colors darken together.
                    if (p.frame > 9.5f)
                    {
                        pSizeX *= (10f - p.frame) * 2f;
                        pSizeY *= (10f - p.frame) * 2f;
                    }
                    if (p.frame < 0.5f)
                    {
                        alpha = p.frame * 2f;
                        red = alpha;
                        green = alpha;
                        blue = alpha;
                    }
                    for (int i = 0; i < 2; i++)
                    {
                        // Two side sprites, 100 and 101, sit ±0.5 radian around rotation + π/2 and
                        // wobble in opposite directions; sprite 98 is drawn on top.
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, 100 + i, new Vector2(pSizeX * (0.9f + wobbleX * 0.1f), pSizeY * (0.9f + wobbleY * 0.1f)) * size, p.rotation + (i - 0.5f) + 1.5707964f + wobbleX * (i == 1 ? -1f : 1f) * 0.2f, red, green, blue, alpha, DrawDepth);
                    }
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, 98, new Vector2(pSizeX * (0.9f + wobbleX * 0.1f), pSizeY * (0.9f + wobbleY * 0.1f)) * size, p.rotation, red, green, blue, alpha, DrawDepth);
                    return;
                case 13:
                    p.flags = 0;
                    // Starts at 1.25 alpha from frame 0.25. Since UpdateHaze is not involved, the
                    // aux 13 particle is drawn at most once before Update removes it.
                    alpha = p.frame * 5f;
                    pSizeX = 0.15f;
                    pSizeY = 0.15f;
                    break;
                case 24:
                    pSizeY = 0.25f;
                    red = 0.7f;
                    green = 0.7f;
                    blue = 0.75f;
                    break;
                case 5:
                    size *= 0.5f;
                    // Height rises from 0 at frame 1 to 1.1 at 0.9, settles to 1.0 at 0.8 and
                    // stays there. Width follows at 0.9 plus a tenth of height.
                    if (p.frame > 0.9f)
                    {
                        pSizeY = (1f - p.frame) * 11f;
                    }
                    else if (p.frame > 0.8f)
                    {
                        pSizeY = 1f + (p.frame - 0.8f);
                    }
                    pSizeX = 0.9f + pSizeY / 10f;
                    // In the last 0.2 it fades out and shakes by up to 5 units.
                    if (p.frame < 0.2f)
                    {
                        alpha = p.frame * 5f;
                        sLoc = ScrollManager.GetScreenLoc(p.loc + hv.GetRandomVec2(-1f, 1f, -1f, 1f) * 5f, 0);
                    }
                    break;
                case 9:
                    float portalFade = 1f;
                    // portalFade rises from 0 at 3 to 1 at 2.75 and falls over the last half unit.
                    if (p.frame > 2.75f)
                    {
                        portalFade = (3f - p.frame) * 4f;
                    }
                    if (p.frame < 0.5f)
                    {
                        portalFade = p.frame * 2f;
                    }
                    // reach is 0 above 2.75, rises to 1 by 2.5, holds until 1, falls to 0 by 0.5
                    // and stays 0. The beam's length (5 − frame)·0.5 grows as frame drops.
                    float reach = 0f;
                    if (p.frame >= 2.75f)
                    {
                        reach = 0f;
                    }
                    else if (p.frame >= 2.5f && p.frame < 2.75f)
                    {
                        reach = (2.75f - p.frame) * 4f;
                    }
                    else if (p.frame <= 2.5f && p.frame > 1f)
                    {
                        reach = 1f;
                    }
                    else if (p.frame > 0.5f)
                    {
                        reach = (p.frame - 0.5f) * 2f;
                    }
                    else
                    {
                        reach = 0f;
                    }
                    if (reach > 0f)
                    {
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, 38, size * new Vector2((5f - p.frame) * 0.5f, 0.5f) * 0.95f, -1.5707964f, 0.2f, 1f, 0.2f, reach, DrawDepth);
                    }
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, 177, size * new Vector2(1f, 1f) * 0.95f, 0f, 0.9f, 1f, 0.9f, portalFade, DrawDepth);
                    return;
                case 2:
                    p.flags = 60;
                    // Grows in over the first 0.1 unit of its 2-unit life and fades over the last
                    // half unit. It shakes within the same 1.2 to 0.1 window in which UpdateWater
                    // emits.
                    if (p.frame > 1.9f)
                    {
                        size *= (2f - p.frame) * 10f;
                    }
                    if (p.frame < 0.5f)
                    {
                        alpha = p.frame * 2f;
                    }
                    size *= 0.5f;
                    Vector2 shake = new Vector2();
                    if (p.frame > 0.1f && p.frame < 1.2f)
                    {
                        shake = hv.GetRandomVec2(-1f, 1f, -1f, 1f) * 1f;
                    }
                    sLoc = ScrollManager.GetScreenLoc(p.loc + new Vector2(0f, 22f) + shake, 0);
                    break;
                case 3:
                case 22:
                    red = 1f;
                    green = 1f;
                    blue = 0.5f;
                    if (p.aux == 22)
                    {
                        green = 0.4f;
                        blue = 0.4f;
                    }
                    p.flags = 0;
                    pSizeY = 0.25f;
                    // Fades in over the first 0.2 of frame (1 down to 0.8), then fades linearly to
                    // 0.
                    if (p.frame > 0.8f)
                    {
                        alpha = (1f - p.frame) * 5f;
                    }
                    else
                    {
                        alpha = p.frame / 0.8f;
                    }
                    break;
                case 4:
                    // alpha grows as frame falls from 0.8. Below 0.05 it is pushed down further.
                    // Example: frame 0.78 gives 0.026, then 0.026·0.52 ≈ 0.0135. The sprite widens
                    // and flattens as time runs, and red and blue are zeroed.
                    alpha = (0.8f - p.frame) * 1.3f;
                    if (alpha < 0.05f)
                    {
                        alpha *= alpha / 0.05f;
                    }
                    red = 0f;
                    blue = 0f;
                    pSizeX = 1f - p.frame;
                    pSizeY = 0.2f + p.frame;
                    break;
                case 1:
                    alpha = p.frame * 4f;
                    if (alpha > 1f)
                    {
                        alpha = 1f;
                    }
                    pSizeX = 4f;
                    pSizeY = 0.5f;
                    break;
                case 14:
                    for (int i = 0; i < 4; i++)
                    {
                        // Four layers use sprites 40, 41, 42 and 40 again. Width pulses between
                        // 0.35 and 0.45. Height opens over the first half unit and width closes
                        // over the last. Layer 0 follows p.rotation and the rest turn with frame.
                        pSizeX = (float)Math.Cos((double)(i * 2f + p.frame * 4f)) * 0.05f + 0.4f;
                        if (p.frame > 9.5f)
                        {
                            pSizeY = (10f - p.frame) * 2f;
                        }
                        if (p.frame < 0.5f)
                        {
                            pSizeX *= p.frame / 0.5f;
                        }
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, 40 + i % 3, new Vector2(pSizeX, pSizeY) * size, i == 0 ? p.rotation : p.frame * (i - 0.5f) + i, 1f, 1f, 1f, alpha, DrawDepth);
                    }
                    break;
                case 18:
                    if (alpha > 1f)
                    {
                        alpha = 1f;
                    }
                    // Fades in over the first 0.2 of its 10-unit life. A jittered red glow at 3.5×
                    // is drawn under the black main sprite 22, which is twice the size.
                    if (p.frame > 9.8f)
                    {
                        alpha *= (10f - p.frame) * 5f;
                    }
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, 0, new Vector2(pSizeX, pSizeY) * size * 3.5f * hv.GetRandomFloat(0.95f, 1.05f), rotation, 1f, 0f, 0f, alpha, DrawDepth);
                    size *= hv.GetRandomFloat(0.95f, 1.05f);
                    p.flags = 22;
                    red = 0f;
                    green = 0f;
                    blue = 0f;
                    size *= 2f;
                    break;
            }
            // Shared draw for every case that did not return, with p.flags as the sprite index.
            Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, p.flags, new Vector2(pSizeX, pSizeY) * size, rotation, red, green, blue, alpha, DrawDepth);
            if (depth > 0f)
            {
                GameSessionMgr.gameSession.mapMgr.glowMgr.Add(0, sLoc, depth, depth, depth, ScrollManager.cannedDepth[0] * glowSize, 0);
            }
        }

        /// <summary>
        /// Draws 19 rune sprites in four rings around p.loc, all turning with p.rotation and
        /// jittered by up to range units. fade and range are tied to the frame crossings that
        /// UpdateDemon acts on.
        /// </summary>
        private void DrawDemonRunes(Particle p, Vector2 sLoc, float w, float h, float size, float rotation)
        {
            float reg = 0.9f;
            float fade = 1f;

            /// Core rune set.
            if (p.frame > 2.5f)
            {
                // Fades in over the first half unit (3 to 2.5) and out over the last half, at most
                // 0.8.
                fade = (3f - p.frame) * 2f;
            }
            if (p.frame < 0.5f)
            {
                fade = p.frame * 2f;
            }
            fade *= 0.8f;
            float range = 2f;
            // Near frame 1, when UpdateDemon fires its burst, fade peaks at 0.96 and the jitter
            // grows. Example: at frame 1, (0.96 − 0.8)·50 + 1 = 9, so range reaches 18.
            if (p.frame < 1.1f && p.frame > 0.9f)
            {
                if (p.frame > 1f) { fade *= 1f + (1.1f - p.frame) * 2f; }
                else { fade *= 1f + (p.frame - 0.9f) * 2f; }
                range *= (fade - 0.8f) * 50f + 1f;
            }

            for (int i = 0; i < 2; i++)
            {
                // Two runes at π/2 and 3π/2 from rotation, radius 45·0.9 = 40.5. Sprites come from
                // the 18 starting at 154, offset by p.flags.
                float runeDistOff = i * 3.1415927f + 1.5707964f;
                sLoc = ScrollManager.GetScreenLoc(p.loc + new Vector2((float)Math.Cos(p.rotation + runeDistOff), (float)Math.Sin(p.rotation + runeDistOff)) * 45f * reg + hv.GetRandomVec2(-1f, 1f, -1f, 1f) * range, 0);
                Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, 154 + (p.flags + i) % 18, new Vector2(w * 1f, h) * size * 1.1f, rotation / 8f, 1f, 0.8f, 0.8f, fade * hv.GetRandomFloat(0.95f, 1f), DrawDepth);
            }

            /// Outer rune set.
            for (int i = 0; i < 7; i++)
            {
                // Seven copies of sprite 52 spaced 2π/7 apart at radius 135, each turned by π from
                // its own direction.
                float runeDistOff = i / 7f * 6.2831855f;
                sLoc = ScrollManager.GetScreenLoc(p.loc + new Vector2((float)Math.Cos(p.rotation + runeDistOff), (float)Math.Sin(p.rotation + runeDistOff)) * 150f * reg + hv.GetRandomVec2(-1f, 1f, -1f, 1f) * range, 0);
                Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, 52, new Vector2(w, h * 0.75f) * size * 1.5f, rotation + runeDistOff + 3.1415927f, 1f, 0.8f, 0.8f, fade * hv.GetRandomFloat(0.95f, 1f), DrawDepth);
            }

            /// Prime rune set.
            for (int i = 0; i < 4; i++)
            {
                // Three runes at radius 67 spaced 2π/3, starting at π. The fourth is set at radius
                // 0 in the center.
                float runeDistOff = i / 3f * 6.2831855f + 3.1415927f;
                if (i == 3)
                {
                    runeDistOff = 1.5707964f;
                }
                sLoc = ScrollManager.GetScreenLoc(p.loc + new Vector2((float)Math.Cos(p.rotation + runeDistOff), (float)Math.Sin(p.rotation + runeDistOff)) * (i == 3 ? 0f : 67f) + hv.GetRandomVec2(-1f, 1f, -1f, 1f) * range, 0);
                Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, 193, new Vector2(w * hv.GetRandomFloat(1.4f, 1.5f), h * 0.6f) * size * 1.5f, rotation + runeDistOff + 1.5707964f, 1f, 0.8f, 0.8f, fade * hv.GetRandomFloat(0.95f, 1f), DrawDepth);
            }

            /// Exterior rune set.
            for (int i = 0; i < 6; i++)
            {
                // Six runes at radius 116·0.9 = 104.4, spaced 2π/6 and shifted by π/6 so they sit
                // between the spokes. Their sprite offsets are 2 more than the core set's, and
                // their rotation is quartered.
                float runeDistOff = i / 6f * 6.2831855f + 0.5235988f;
                sLoc = ScrollManager.GetScreenLoc(p.loc + new Vector2((float)Math.Cos(p.rotation + runeDistOff), (float)Math.Sin(p.rotation + runeDistOff)) * 116f * reg + hv.GetRandomVec2(-1f, 1f, -1f, 1f) * range, 0);
                Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, 154 + (i + p.flags + 2) % 18, new Vector2(w * 1f, h) * size * 0.9f * reg, (rotation + runeDistOff + 1.5707964f) / 4f, 1f, 0.8f, 0.8f, fade * hv.GetRandomFloat(0.95f, 1f), DrawDepth);
            }
        }

    }
}
