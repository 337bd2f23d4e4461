/*
 * Drives a family of area spells as one particle behaviour, with p.aux choosing the variant (fire,
 * ice, time, flesh cage and the rest). Init gives each variant its lifetime in p.frame and its
 * velocity and start point, often taken from the owner's facing, the owner's AI target or the
 * nearest target. Update then moves the particle, counts its lifetime down, removes it at zero and
 * hands off to that variant's updater. Most updaters spawn child particles at fixed rates and pass
 * on their hit values with AdoptHVals, while fire and divine call HitManager.CheckHit themselves
 * at shifted points. Draw renders the variants that draw themselves and returns early for those
 * whose look comes only from their children; GetList, the proc queries, GetPoiseAtk and
 * PopulateHVals tell the particle and hit systems where each variant lives and how hard it hits.
 */
using ProjectMage.player;
using System;
using Common;
using ProjectMage.character;
using ProjectMage.sfx;
using ProjectMage.hit;
using ProjectMage.texturesheet;
using ProjectMage.gamestate;
using ProjectMage.director;
using Bestiary.monsters;
using ProjectMage.map.arena;

namespace ProjectMage.particles.particles.magic {
    /// <summary>
    /// Per-particle state lives in the Particle passed to every call, and some fields are reused
    /// per variant: face holds a character index for red fire, flesh and several others, size is
    /// the struggle cooldown of the flesh cage, and grounded is a one-shot flag for mind.
    /// Characters are reached by index through CharMgr.character, with -1 meaning none.
    /// </summary>
    public class MagicAreaFarm : BaseParticle {

        /// <summary>
        /// frame is the remaining lifetime in seconds that Update counts down. Any aux without a
        /// case here keeps frame 1.0, rDir 0 and the given trajectory, size and rotation.
        /// </summary>
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner) {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.aux = aux;
            p.frame = 1.0f;
            p.rDir = 0.0f;
            p.owner = owner;

            // Reseeds hv with a Rand seeded from the sum of the truncated coordinates, so loc
            // (120.7, 340.2) gives seed 460, and two spawns at the same integer point get the same
            // random sequence.
            hv = new Rand((int)loc.X + (int)loc.Y);

            switch (p.aux) {
            // Speed is forced to 1400 in the sign of the incoming X. A player-owned cast gets 0.7
            // s of lifetime instead of 1.0, and UpdateTraitor spends lifetime three times as fast.
            case 44:
                p.frame = 1.0f;
                if (p.traj.X < 0.0f) {
                    p.traj = new Vector2(-1400.0f, 0.0f);
                }
                else {
                    p.traj = new Vector2(1400.0f, 0.0f);
                }
                if (p.owner > -1 && CharMgr.character[p.owner].playerIdx > -1) {
                    p.frame = 0.7f;
                }
                break;
            // Lives 3 s and starts aimed along the owner's facing (face 1 gives 0 rad, any other
            // facing gives PI). face then holds the owner's AI target index; it stays -1 for
            // owners without active AI, so UpdateRedFire never homes for them.
            case 23:
                p.frame = 3.0f;
                p.face = -1;
                if (p.owner > -1) {
                    Character c = CharMgr.character[p.owner];
                    if (c.face == 1) {
                        p.rotation = 0.0f;
                    }
                    else {
                        p.rotation = Trig.PI;
                    }
                    if (c.charAI.active) {
                        p.face = c.charAI.targetIdx;
                    }
                }
                break;
            // Owl and sky light only need a 2 s lifetime and keep the given trajectory.
            case 33:
            case 32:
                p.frame = 2.0f;
                break;
            // Placed above and behind the owner and thrown forward and down. For a monster facing
            // 1 the offset is (-50, -500), the trajectory (1080, 840) and the rotation 1.5; facing
            // 0 mirrors all three. Player owners start from ±100 and -400 instead.
            case 15:
                p.frame = 0.4f;
                if (p.owner > -1) {
                    Character c = CharMgr.character[p.owner];
                    p.face = c.face;
                    p.loc = CharMgr.character[p.owner].loc + new Vector2((0.5f - p.face) * 100.0f, -500.0f);
                    if (c.playerIdx > -1) {
                        p.loc = CharMgr.character[p.owner].loc + new Vector2((0.5f - p.face) * 200.0f, -400.0f);
                    }
                    p.traj = new Vector2((p.face - 0.5f) * 1800.0f, 700.0f) * 1.2f;
                    p.rotation = (p.face - 0.5f) * 3.0f;
                }
                break;
            // Sits 600 above the owner and 300 behind it, since facing 1 gives -300, and is tilted
            // 0.3 rad off horizontal toward the facing side. The sound plays even when there is no
            // owner.
            case 6:
                p.frame = 3.0f;
                if (p.owner > -1) {
                    p.loc = CharMgr.character[p.owner].loc + new Vector2(0.0f, -600.0f) + new Vector2(CharMgr.character[p.owner].face == 1 ? -300.0f : 300.0f, 0.0f);
                    if (CharMgr.character[p.owner].face == 1) {
                        p.rotation = 0.3f;
                    }
                    else {
                        p.rotation = Trig.PI - 0.3f;
                    }
                }
                Sound.PlaySnd(Sound.sfxIdx, "timevoid", p.loc);
                break;
            case 10:
            case 12:
                p.frame = 1.0f;                
                break;
            case 31:
                p.frame = 5.0f;
                break;
            // Earth moves at 900 per second along the cast direction for 0.5 s. UpdateEarth
            // applies the X step a second time, so the quake line covers about 900 units.
            case 5:
                p.frame = 0.5f;
                if (p.traj.X < 0.0f) {
                    p.traj = new Vector2(-900.0f, 0.0f);
                }
                else {
                    p.traj = new Vector2(900.0f, 0.0f);
                }
                break;
            // face keeps the owner's facing, which sets the spin direction of the orbit in
            // UpdateFire and Draw. flags 27 is the sprite the shared draw path at the end of Draw
            // puts at the ring's center. The ring lives 7 s and drifts at 250 per second.
            case 1:
                if (p.owner > -1) {
                    Character c = CharMgr.character[p.owner];
                    p.face = c.face;
                }
                p.flags = 27;
                p.frame = 7.0f;
                if (p.traj.X < 0.0f) {
                    p.traj = new Vector2(-250.0f, 0.0f);
                }
                else {
                    p.traj = new Vector2(250.0f, 0.0f);
                }
                break;
            // Ice stays in place and keeps the default 1.0 s lifetime.
            case 14:
                p.traj = new Vector2();
                break;
            case 4:
                p.frame = 5.0f;
                break;
            // Lightning runs for 3 s at 300 per second. UpdateLightning doubles the X step, so an
            // unblocked bolt travels about 1800 units.
            case 3:
            case 22:
                p.frame = 3.0f;
                if (p.traj.X < 0.0f) {
                    p.traj = new Vector2(-300.0f, 0.0f);
                }
                else {
                    p.traj = new Vector2(300.0f, 0.0f);
                }
                break;
            // Water stays in place for 2 s and scatters splashes around its location.
            case 2:
            case 9:
                p.traj = new Vector2();
                p.frame = 2.0f;
                break;
            case 24:
                p.frame = 1.0f;
                break;
            // Air runs for 7 s at 300 per second in the cast direction.
            case 13:
                p.frame = 7.0f;
                if (p.traj.X < 0.0f) {
                    p.traj = new Vector2(-300.0f, 0.0f);
                }
                else {
                    p.traj = new Vector2(300.0f, 0.0f);
                }
                break;
            case 8:
                p.frame = 2.0f;
                break;
            case 19:
                p.frame = 0.5f;
                break;
            // The cage drops onto the ground under the nearest target, skipping a result equal to
            // the owner; failing that it goes under the owner's AI target, and with neither it
            // stays at loc. size 0 marks the struggle cooldown as idle for UpdateFlesh.
            case 7:
                p.frame = 5.0f;
                p.face = FindNearestTarget(p, true);
                if (p.face > -1 && p.face != p.owner) {
                    p.loc = CharMgr.character[p.face].loc;
                    p.loc.Y = CharCols.GetGround(p.loc);
                }
                else {
                    // Fallback for when no nearest target is found, or the only one found is the
                    // owner itself.
                    if (p.owner > -1 && CharMgr.character[p.owner].exists && CharMgr.character[p.owner].charAI.active && CharMgr.character[p.owner].charAI.targetIdx > -1) {
                        p.loc = CharMgr.character[CharMgr.character[p.owner].charAI.targetIdx].loc;
                        p.loc.Y = CharCols.GetGround(p.loc);
                    }
                }
                p.size = 0.0f;
                break;
            // Divine centers on the nearest target, or else the owner's AI target, and hangs 500
            // above the ground there; UpdateDivine casts its beam downward from this point.
            case 16:
                int t = FindNearestTarget(p);
                if (t > -1) {
                    p.loc = CharMgr.character[t].loc;
                }
                else if (p.owner > -1 && CharMgr.character[p.owner].exists && CharMgr.character[p.owner].charAI.active && CharMgr.character[p.owner].charAI.targetIdx > -1) {
                    p.loc = CharMgr.character[CharMgr.character[p.owner].charAI.targetIdx].loc;
                }
                p.frame = 6.0f;
                p.loc.Y = CharCols.GetGround(p.loc) - 500.0f;
                Sound.PlaySnd(Sound.sfxIdx, "magicdartbuild2", p.loc);
                break;
            // Blood starts 100 to the side its trajectory points and 10 up from the owner. The
            // trajectory is cut to unit length, so Update barely moves it and UpdateBlood supplies
            // the rise.
            case 18:
                if (p.owner > -1 && CharMgr.character[p.owner].exists) {
                    p.loc = CharMgr.character[p.owner].loc + new Vector2(p.traj.X < 0.0f ? -100.0f : 100.0f, -10.0f);
                }
                p.frame = 2.0f;
                if (p.traj.X < 0.0f) {
                    p.traj = new Vector2(-1.0f, 0.0f);
                }
                else {
                    p.traj = new Vector2(1.0f, 0.0f);
                }
                break;
            case 17:
                p.frame = 2.0f;
                break;
            // Mind keeps the 1.0 default lifetime; grounded false arms the one-time burst in
            // UpdateMind.
            case 20:
                p.exists = true;
                p.grounded = false;
                break;
            case 28:
                p.frame = 1.0f;
                break;
            }

            // Called last and with the original arguments, not with the fields of p adjusted
            // above.
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }
                

        /// <summary>
        /// Moving comes before aging, so a particle takes its last step in the same call that
        /// removes it. Any aux without a case here only moves and ages.
        /// </summary>
        public override void Update(Particle p, float frameTime) {
            // pFrame holds the lifetime from before this call. The updaters compare (int)(frame*R)
            // before and after to fire about R times per second whatever the frame rate. For R =
            // 30, pFrame 0.70 gives 21 and frame 0.6833 gives 20, so one emission happens; a long
            // frame that crosses several steps still emits only once.
            float pFrame = p.frame;
            p.loc += p.traj * frameTime;
            p.frame -= frameTime;
            // Updaters only run while frame is positive on entry.
            if (p.frame <= 0.0f) {
                p.exists = false;
                return;
            }
            switch (p.aux) {
            case 44: // traitor's foot
                UpdateTraitor(p, frameTime, pFrame);
                break;
            case 23: // red fire
                UpdateRedFire(p, frameTime, pFrame);
                break;
            case 20: // mind
                UpdateMind(p, frameTime, pFrame);
                break;
            case 33: // sky light
                UpdateSkyLit(p, frameTime, pFrame);
                break;
            case 32: // owl
                UpdateOwl(p, frameTime, pFrame);
                break;
            case 15: // force
                UpdateForce(p, frameTime, pFrame);
                break;
            case 6: // time
                UpdateTime(p, frameTime, pFrame);
                break;
            case 10: // demon
                UpdateDemon(p, frameTime, pFrame);
                break;
            case 12: // tomes
                UpdateBooks(p, frameTime, pFrame);
                break;
            case 31: // messiah
                UpdateMessiah(p, frameTime, pFrame);
                break;
            case 28: // haze
                UpdateHaze(p, frameTime, pFrame);
                break;
            case 17: // light
                UpdateLight(p, frameTime, pFrame);
                break;
            case 16: // divine
                UpdateDivine(p, frameTime, pFrame);
                break;
            case 7: // flesh
                UpdateFlesh(p, frameTime, pFrame);
                break;
            case 19: // undead
                UpdateUndead(p, frameTime, pFrame);
                break;
            case 8: // fungus
                UpdateFungus(p, frameTime, pFrame);
                break;
            case 13: // air
                UpdateAir(p, frameTime, pFrame);
                break;
            case 24:
                // Emits 60 times per second, but only while frame is above 0.75, which is the
                // first quarter second of the default 1.0 lifetime.
                if (p.frame <= 0.75f || (int)(p.frame * 60.0f) == (int)(pFrame * 60.0f)) {
                    break;
                }
                // The child keeps aux 24 and the owner, takes a random direction and spin, and the
                // index is looked up in FORE_NORMAL because AddNormalParticle writes to that list.
                int pIdx = ParticleManager.AddNormalParticle(27, p.loc, hv.GetRandomVec2(-1.0f, 1.0f, -1.0f, 1.0f), 0.0f, hv.GetRandomFloat(0.0f, Trig.PI * 2.0f), 0, p.aux, p.owner);
                if (pIdx > -1) {
                    ParticleManager.particleList[ParticleManager.FORE_NORMAL].particle[pIdx].AdoptHVals(p, 1.0f);
                }
                break;
            case 5: // earth
                UpdateEarth(p, frameTime, pFrame);
                break;
            case 3:
            case 22: // lightning
                UpdateLightning(p, frameTime, pFrame);
                break;
            case 2:
            case 9: // water
                UpdateWaterMech(p, frameTime, pFrame);
                break;
            case 4: // poison
                UpdatePoison(p, frameTime, pFrame);
                break;
            case 14: // ice
                UpdateIce(p, frameTime, pFrame);
                break;
            case 1://fire
                UpdateFire(p, frameTime, pFrame);
                break;
            case 18:
                UpdateBlood(p, frameTime, pFrame);
                break;
            }
        }

        /// <summary>
        /// Runs three substeps per call. Update has already done the first move, so the foot
        /// travels 3 × 1400 = 4200 units per second, and a 1.0 lifetime runs out after about a
        /// third of a second of play. frame can dip below zero inside the loop; removal waits for
        /// the next Update.
        /// </summary>
        private void UpdateTraitor(Particle p, float frameTime, float pFrame) {
            for (int i = 0; i < 3; ++i) {
                if (i > 0) {
                    p.loc += p.traj * frameTime;
                    p.frame -= frameTime;
                }
                // Each substep can drop one trail particle on a 1/30 s crossing, with a small
                // random offset and almost no velocity.
                if ((int)(pFrame * 30.0f) != (int)(p.frame * 30.0f)) {
                    int pIdx = ParticleManager.AddAdditiveParticle(27, p.loc + hv.GetRandomVec2(-10.0f, 10.0f, -20.0f, 20.0f),
                        p.traj * 0.01f, 1.0f, hv.GetRandomFloat(0.0f, Trig.PI * 2.0f), p.flags, p.aux, p.owner);
                    if (pIdx > -1) {
                        ParticleManager.particleList[ParticleManager.FORE_ADD].particle[pIdx].AdoptHVals(p, 1.0f);
                    }
                }
                // Carries this substep's lifetime forward so the next substep's crossing test
                // compares against it.
                pFrame = p.frame;
            }
        }

        /// <summary>
        /// Homes toward the target held in face 30 times per second, then clamps the aim on one
        /// side only. An owner facing 1 is held at or below 1.4 rad, and any other facing at or
        /// above PI - 1.4.
        /// </summary>
        private void UpdateRedFire(Particle p, float frameTime, float pFrame) {
            if ((int)(pFrame * 30.0f) != (int)(p.frame * 30.0f) && p.face > -1) {
                HomeOnTarget(p, CharMgr.character[p.face], 3.0f / 90.0f, 9.0f);
                if (p.owner > -1) {
                    Character c = CharMgr.character[p.owner];
                    float maxRot = 1.4f;
                    if (c.face == 1) {
                        if (p.rotation > maxRot) {
                            p.rotation = maxRot;
                        }
                    }
                    else {
                        if (p.rotation < Trig.PI - maxRot) {
                            p.rotation = Trig.PI - maxRot;
                        }
                    }
                }
            }
            // Fires only while frame is between 2.5 and 1.0, about 0.5 s to 2 s after spawn for a
            // 3 s life, at 10 shots per second, so roughly 15 shots. No shots are fired without an
            // owner.
            if (p.frame < 2.5f && p.frame > 1.0f && (int)(pFrame * 10.0f) != (int)(p.frame * 10.0f) && p.owner > -1) {
                Vector2 traj = new Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation));
                // Subtracting 0.4 to -0.1 from Y tilts most shots slightly upward, since negative
                // Y is up in this map space.
                traj.Y -= hv.GetRandomFloat(-0.1f, 0.4f);
                ParticleManager.AddAdditiveParticle(55, p.loc,
                    traj * 2000.0f + hv.GetRandomVec2(0.0f, 0.0f, -100.0f, 100.0f), 0.0f, 0.0f, p.flags, p.aux, p.owner);
            }
        }

        /// <summary>
        /// Does all its work on the first Update: grounded is set at once, so later calls do
        /// nothing until the 1.0 s lifetime ends.
        /// </summary>
        private void UpdateMind(Particle p, float frameTime, float pFrame) {
            if (!p.grounded) {
                p.grounded = true;
                int t = FindNearestTarget(p);

                // Falls back to the owner's AI target when no nearest target exists; with neither,
                // the burst happens at the particle's own location.
                if (t < 0 && p.owner > -1 && CharMgr.character[p.owner].exists && CharMgr.character[p.owner].charAI.active && CharMgr.character[p.owner].charAI.targetIdx > -1) {
                    t = CharMgr.character[p.owner].charAI.targetIdx;
                }

                if (t > -1) {
                    p.loc = CharMgr.character[t].loc;
                }
                int pIdxParent = -1;
                for (int i = 0; i < 8; ++i) {
                    // Lays eight refract particles in a row spaced 300 apart and alternating
                    // height. i = 0 gives (-1050, 0), i = 1 gives (-750, -400), and i = 7 gives
                    // (1050, -400), each with up to ±100 of random offset.
                    Vector2 trajAdj = new Vector2((i - 3.5f) * 300.0f, ((i % 2) == 0 ? 0 : -1) * 400.0f);
                    int pIdx = ParticleManager.AddRefractParticle(27, p.loc + trajAdj + hv.GetRandomVec2(-100.0f, 100.0f, -100.0f, 100.0f),
                        new Vector2(), 0.0f, 0.0f, 0, p.aux, p.owner);
                    // Each child after the first is linked through face to the one spawned before
                    // it, gets a lifetime staggered by 0.1 per step (7.1 to 7.7) and adopts the
                    // hit values. The first child, and any child after a failed spawn, gets no
                    // link and keeps its spawn defaults.
                    if (pIdx > -1 && pIdxParent > -1) {
                        ParticleManager.particleList[ParticleManager.FORE_REFRACT].particle[pIdx].face = pIdxParent;
                        ParticleManager.particleList[ParticleManager.FORE_REFRACT].particle[pIdx].frame = 7.0f + i * 0.1f;
                        ParticleManager.particleList[ParticleManager.FORE_REFRACT].particle[pIdx].AdoptHVals(p, 1);
                    }
                    // A failed spawn (-1) becomes the parent index, which breaks the chain at that
                    // point.
                    pIdxParent = pIdx;
                }
            }
        }

        private void UpdateWaterMech(Particle p, float frameTime, float pFrame) {
            // Three times per second, drops a splash somewhere within ±1000 horizontally and up to
            // 1000 above, then snaps it to the ground at that X.
            if ((int)(p.frame * 3.0f) != (int)(pFrame * 3.0f)) {
                Vector2 aveloc = p.loc + hv.GetRandomVec2(-1000.0f, 1000.0f, -1000.0f, 00.0f);
                aveloc.Y = CharCols.GetGround(aveloc);
                int pIdx = ParticleManager.AddNormalParticle(27, aveloc,
                            new Vector2(0, 0), 1.5f, 0.0f, p.flags, p.aux, p.owner);
                if (pIdx > -1) {
                    ParticleManager.particleList[ParticleManager.FORE_NORMAL].particle[pIdx].AdoptHVals(p, 1);
                }
            }
        }

        private void UpdateHaze(Particle p, float frameTime, float pFrame) {
            // Ten times per second during the first half second, leaves a refract puff whose size
            // shrinks with lifetime: frame 1.0 gives size 1.0 and frame 0.6 gives 0.2.
            if (p.frame > 0.5f && (int)(p.frame * 10.0f) != (int)(pFrame * 10.0f)) {
                int pIdx = ParticleManager.AddRefractParticle(27, p.loc, p.traj, p.frame * 2.0f - 1.0f, 0.0f, p.flags, p.aux, p.owner);
                if (pIdx > -1) {
                    ParticleManager.particleList[ParticleManager.FORE_REFRACT].particle[pIdx].AdoptHVals(p, 1);
                }
            }
        }

        private void UpdateSkyLit(Particle p, float frameTime, float pFrame) {
            // Five times per second, re-centers on the owner's AI target when it has one and
            // throws a spark upward at 1400 to 2200 per second with up to ±1200 of sideways speed.
            if ((int)(pFrame * 5.0f) != (int)(p.frame * 5.0f)) {
                if (p.owner > -1) {
                    Character c = CharMgr.character[p.owner];
                    if (c.charAI.active && c.charAI.targetIdx > -1) {
                        p.loc = CharMgr.character[c.charAI.targetIdx].loc;
                    }
                }
                int pIdx = ParticleManager.AddAdditiveParticle(27, p.loc,
                            hv.GetRandomVec2(-1200.0f, 1200.0f,-2200.0f, -1400.0f), 0.0f, 0.0f, p.flags, p.aux, p.owner);
                if (pIdx > -1) {
                    ParticleManager.particleList[ParticleManager.FORE_ADD].particle[pIdx].AdoptHVals(p, 1);
                }
            }
        }

        /// <summary>
        /// Sparks fly outward until lifetime reaches 1.25, then a single blast fires on the call
        /// that crosses it.
        /// </summary>
        private void UpdateOwl(Particle p, float frameTime, float pFrame) {
            float blastFrame = 1.25f;
            // Spawns one back-layer spark 30 times per second in a random direction at 1000 to
            // 2000 per second.
            if (p.frame > blastFrame && (int)(p.frame * 30.0f) != (int)(pFrame * 30.0f)) {
                float angle = hv.GetRandomFloat(0.0f, Trig.PI * 2.0f);
                ParticleManager.AddBackAdditiveParticle(27, p.loc, new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * hv.GetRandomFloat(1000.0f, 2000.0f), hv.GetRandomFloat(0.25f, 0.5f), angle, p.flags, p.aux, p.owner);
            }
            // True on exactly one call, since pFrame is above 1.25 and frame is at or below it
            // only once per particle.
            if (pFrame > blastFrame && p.frame <= blastFrame) {
                Sound.PlaySnd(Sound.sfxIdx, "blast", p.loc);
                ParticleManager.AddAdditiveParticle(30, p.loc, new Vector2(-100.0f, hv.GetRandomFloat(-10.0f, -40.0f)), 1.0f, 0.0f, p.flags, p.aux, p.owner);
                ParticleManager.AddAdditiveParticle(30, p.loc, new Vector2(100.0f, hv.GetRandomFloat(-10.0f, -40.0f)), 1.0f, 0.0f, p.flags, p.aux, p.owner);
                // Ten back-layer sparks fan upward at -0.2 to -0.6 rad. Odd i mirrors the X
                // velocity and negates the rotation, so the spray goes to both sides evenly.
                for (int i = 0; i < 10; ++i) {
                    float angle = hv.GetRandomFloat(-0.2f, -0.6f);
                    ParticleManager.AddBackAdditiveParticle(27, p.loc, new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * hv.GetRandomFloat(1000.0f, 5000.0f) *
                        ((i % 2) == 0 ? new Vector2(1, 1) : new Vector2(-1, 1)), hv.GetRandomFloat(1.0f, 2.0f), ((i % 2) == 0 ? angle : -angle), p.flags, p.aux, p.owner);
                }
            }
        }

        private void UpdateForce(Particle p, float frameTime, float pFrame) {
            // Thirteen times per second, stamps a force-hit particle whose rotation sweeps with
            // the remaining lifetime. For traj.X > 0 the offset is -frame*4 + 1, going from -0.6
            // at frame 0.4 to +1 at frame 0, a 1.6 rad sweep; leftward casts mirror it. The
            // children adopt the hit values with factor 2.
            if ((int)(pFrame * 13.0f) != (int)(p.frame * 13.0f)) {
                int pIdx = ParticleManager.AddNormalParticle(24, p.loc,
                    new Vector2(), 1.0f, p.rotation + hv.GetRandomFloat(-0.2f, 0.2f) + (p.traj.X > 0.0f ? -p.frame : p.frame) * 4.0f + ((p.traj.X > 0.0f) ? 1.0f : -1.0f), p.flags, p.aux, p.owner);
                if (pIdx > -1) {
                    ParticleManager.particleList[ParticleManager.FORE_NORMAL].particle[pIdx].AdoptHVals(p, 2);
                }
            }
        }

        private void UpdateDivine(Particle p, float frameTime, float pFrame) {
            // Twice per second while frame is between 3 and 1, drops a type 34 additive particle
            // pointed straight down.
            if (p.frame < 3.0f && p.frame > 1.0f && (int)(p.frame * 2.0f) != (int)(pFrame * 2.0f)) {
                int pIdx = ParticleManager.AddAdditiveParticle(34, p.loc, p.traj,
                    0.0f, Trig.PI/2.0f, 0, p.aux, p.owner);
                if (pIdx > -1) {
                    ParticleManager.particleList[ParticleManager.FORE_ADD].particle[pIdx].AdoptHVals(p, 1);
                }
            }
            // Between 5 s and 0.5 s of remaining life the beam is active: a sound every half
            // second and a hit sweep 30 times per second.
            if (p.frame < 5.0f && p.frame > 0.5f) {
                if ((int)(p.frame * 2.0f) != (int)(pFrame * 2.0f)) {
                    Sound.PlaySnd(Sound.sfxIdx, "holylaser", p.loc);
                }
                if ((int)(p.frame * 30.0f) != (int)(pFrame * 30.0f)) {
                    // Walks down from the particle in 32-unit steps, up to 64 steps (2048 units).
                    // At each step p.loc is moved there so HitManager.CheckHit tests that point,
                    // then p.loc is restored, so the beam hits everything down to the first solid
                    // tile.
                    Vector2 initial = p.loc;
                    for (int i = 0; i < 64; ++i) {
                        Vector2 hitloc = p.loc;
                        initial += new Vector2(0.0f, 32.0f);
                        p.loc = initial;
                        HitManager.CheckHit(p);
                        p.loc = hitloc;
                        // The hit test runs before this check, so the step that first lands in
                        // solid ground is also tested. A spark is placed on the ground surface
                        // there and the walk stops.
                        if (CharCols.TestCol(initial, false)) {
                            ParticleManager.AddAdditiveParticle(90, new Vector2(initial.X, CharCols.GetGround(initial)),
                                hv.GetRandomVec2(-10.0f, 120.0f, -200.0f, -10.0f), hv.GetRandomFloat(0.15f, 0.5f), 0.0f, p.flags, p.aux, p.owner);
                            break;
                        }
                    }
                }
            }
        }

        private void UpdateMessiah(Particle p, float frameTime, float pFrame) {
            // With a 5 s life, (int)(frame*1.95) falls from 9 to 0, so about nine strikes land
            // roughly every half second.
            if ((int)(pFrame * 1.95f) != (int)(p.frame * 1.95f)) {
                int t = FindNearestTarget(p, true);
                if (t > -1) {
                    p.loc = CharMgr.character[t].loc;
                }
                else {
                    // Without a target it drifts by up to ±100 sideways from its last spot before
                    // the ground snap below pulls it down again.
                    p.loc += hv.GetRandomVec2(-100.0f, 100.0f, -500.0f, -500.0f);
                }
                p.loc.Y = CharCols.GetGround(p.loc);
                int pIdx = ParticleManager.AddNormalParticle(27, p.loc,
                            new Vector2(), 0.0f, 0.0f, p.flags, p.aux, p.owner);
                if (pIdx > -1) {
                    ParticleManager.particleList[ParticleManager.FORE_NORMAL].particle[pIdx].AdoptHVals(p, 1);
                }
            }
            // Called on every update, not only on strike ticks.
            DespawnIfOwnerStaggered(p);
        }

        /// <summary>
        /// Update already moved X once, so this second step doubles the bolt's horizontal speed.
        /// </summary>
        private void UpdateLightning(Particle p, float frameTime, float pFrame) {
            p.loc.X += p.traj.X * frameTime;
            // Lifting by 32 before the collision test lets the bolt climb steps shorter than 32
            // units. A taller wall leaves the lifted point inside solid ground and ends the bolt;
            // otherwise it is dropped back onto the ground at its new X.
            p.loc.Y -= 32.0f;

            if (CharCols.TestCol(p.loc)) {
                p.exists = false;
                return;
            }

            p.loc.Y = CharCols.GetGround(p.loc);
            // Three times per second, leaves a stationary glow on the back additive layer, looked
            // up in BACK_ADD to match the add call.
            if ((int)(p.frame * 3.0f) != (int)(pFrame * 3.0f)) {
                int pIdx = ParticleManager.AddBackAdditiveParticle(27, p.loc,
                            new Vector2(0, 0), 1.5f, 0.0f, p.flags, p.aux, p.owner);
                if (pIdx > -1) {
                    ParticleManager.particleList[ParticleManager.BACK_ADD].particle[pIdx].AdoptHVals(p, 1);
                }
            }
        }

        private void UpdatePoison(Particle p, float frameTime, float pFrame) {
            // About 1.7 times per second, which is eight puffs over the 5 s life.
            if ((int)(pFrame * 1.7f) != (int)(p.frame * 1.7f)) {
                if (p.owner > -1 && CharMgr.character[p.owner].exists) {
                    Character c = CharMgr.character[p.owner];
                    if (c.charAI.active && c.charAI.targetIdx > -1) {
                        Character t = CharMgr.character[c.charAI.targetIdx];
                        // A target with a monster index pulls the cloud to half its shadow height
                        // above its feet. A target without one makes the particle end, though this
                        // tick's puff is still spawned.
                        if (t.monsterIdx > -1) {
                            MonsterDef def = MonsterCatalog.monsterDef[t.monsterIdx];
                            p.loc = t.loc + new Vector2(0.0f, def.shadowHeight * -0.5f);
                        }
                        else {
                            p.exists = false;
                        }
                    }
                }

                // The jitter builds up from tick to tick whenever nothing re-centers the cloud, so
                // the cloud wanders in a random walk.
                p.loc += hv.GetRandomVec2(-100.0f, 100.0f, -100.0f, 100.0f);
                int pIdx = ParticleManager.AddNormalParticle(28, p.loc,
                            new Vector2(0, 0), 0.0f, 0.0f, 0, p.aux, p.owner);
                if (pIdx > -1) {
                    ParticleManager.particleList[ParticleManager.FORE_NORMAL].particle[pIdx].AdoptHVals(p, 1);
                }
            }
        }

        private void UpdateBlood(Particle p, float frameTime, float pFrame) {
            // Rises 300 per second on its own, because Init cut the trajectory to unit length.
            p.loc.Y -= frameTime * 300.0f;
            // About 1.9 times per second, three drips over the 2 s life, each drifting 20 per
            // second in the cast direction.
            if ((int)(p.frame * 1.9f) != (int)(pFrame * 1.9f)) {
                Vector2 traj = new Vector2((p.traj.X < 0.0f ? -1.0f : 1.0f), 0.0f) * 20.0f;
                int pIdx = ParticleManager.AddNormalParticle(27, p.loc, traj,
                    0.0f, 0.0f, p.flags, p.aux, p.owner);
                if (pIdx > -1) {
                    ParticleManager.particleList[ParticleManager.FORE_NORMAL].particle[pIdx].AdoptHVals(p, 1);
                }
            }
        }

        private void UpdateIce(Particle p, float frameTime, float pFrame) {
            // Five times per second during the first half second, spawns a shard up to 600 to
            // either side of and up to 600 above the owner's AI target, or the particle itself
            // when there is none. p.owner must be a valid index, because the owner record is read
            // without a check.
            if (p.frame > 0.5f && (int)(pFrame * 5.0f) != (int)(p.frame * 5.0f)) {
                Vector2 loc = p.loc;
                Character c = CharMgr.character[p.owner];
                if (c.charAI.active && c.charAI.targetIdx > -1) {
                    loc = CharMgr.character[c.charAI.targetIdx].loc;
                }
                int pIdx = ParticleManager.AddAdditiveParticle(27, loc + hv.GetRandomVec2(-600.0f, 600.0f, -600.0f, 0.0f), 
                    new Vector2(), 0.0f, 0.0f, p.flags, p.aux, p.owner);
                if (pIdx > -1) {
                    ParticleManager.particleList[ParticleManager.FORE_ADD].particle[pIdx].AdoptHVals(p, 1);
                }
            }
        }

        private void UpdateEarth(Particle p, float frameTime, float pFrame) {
            // Same terrain-following as UpdateLightning: doubled X step, a 32-unit climb
            // allowance, and removal on hitting a wall.
            p.loc.X += p.traj.X * frameTime;
            p.loc.Y -= 32.0f;

            if (CharCols.TestCol(p.loc)) {
                p.exists = false;
                return;
            }

            p.loc.Y = CharCols.GetGround(p.loc);
            // The spawn point is jittered ±30 sideways and snapped to the ground under the
            // jittered X.
            Vector2 aveloc = p.loc + hv.GetRandomVec2(-30.0f, 30.0f, 0.0f, 0.0f);
            aveloc.Y = CharCols.GetGround(aveloc);
            // Ten thumps per second, each with a screen quake, a bomb sound and a debris particle,
            // so five over the 0.5 s life.
            if ((int)(p.frame * 10.0f) != (int)(pFrame * 10.0f)) {
                QuakeManager.SetQuake(0.5f, p.loc);
                Sound.PlaySnd(Sound.sfxIdx, "bomb", p.loc);
                int pIdx = ParticleManager.AddNormalParticle(27, aveloc,
                            new Vector2(0, 0), 1.5f, 0.0f, p.flags, p.aux, p.owner);
                if (pIdx > -1) {
                    ParticleManager.particleList[ParticleManager.FORE_NORMAL].particle[pIdx].AdoptHVals(p, 1);
                }
            }
        }

        private void UpdateAir(Particle p, float frameTime, float pFrame) {
            // (int)(frame*0.6) steps from 4 to 0 over the 7 s life, so the cyclone sound plays
            // about every 1.67 s, at frames 6.67, 5, 3.33 and 1.67.
            if ((int)(p.frame * (0.6f)) != (int)(pFrame * (0.6f))) {
                Sound.PlaySnd(Sound.sfxIdx, "windcyclone", p.loc);
            }
            // Sixty times per second, shakes the screen and lays 18 particles up a swaying column.
            if ((int)(p.frame * 60.0f) != (int)(pFrame * 60.0f)) {
                QuakeManager.SetQuake(0.5f, p.loc);
                for (int i = 0; i < 18; ++i) {
                    // Column point i sits i*60 above the base and sways by cos(frame*7 +
                    // i*0.6)*i*7, so the top sways most. Draw uses the same formula so the sprites
                    // and the particles line up.
                    Vector2 loc = p.loc + new Vector2((float)Math.Cos(p.frame * 7.0f + i * 0.6f) * i * 7.0f, i * -60.0f);
                    // The side alternates on each 1/60 s tick, with half-width 16 + 8i: 16 at the
                    // base and 152 at i = 17.
                    int flip = ((int)(p.frame * 60.0f)) % 2;
                    Vector2 aveloc = loc + new Vector2((flip - 0.5f) * (32.0f + i * 16.0f), 0.0f);
                    int pIdx = ParticleManager.AddAdditiveParticle(27, aveloc,
                        new Vector2(), 1.0f, 0.0f, p.flags, p.aux, p.owner);
                    if (pIdx > -1) {
                        ParticleManager.particleList[ParticleManager.FORE_ADD].particle[pIdx].AdoptHVals(p, 1.0f);
                    }
                }
            }
        }

        private void UpdateFungus(Particle p, float frameTime, float pFrame) {
            // Twice per second, sprouts a mushroom up to 300 from the cast point in each axis,
            // shifted 300 to one side by flip.
            if ((int)(pFrame * 2.0f) != (int)(p.frame * 2.0f)) {
                Vector2 aveloc = p.loc;                
                // flip starts from the cast direction, then the owner's facing overrides it, and
                // an AI target overrides both (0 when the target is to the left, 1 otherwise).
                // flip 1 shifts the sprout 300 left and flip 0 shifts it 300 right, and flip is
                // also passed as the child's flags.
                int flip = (p.traj.X > 0.0f) ? 1 : 0;
                if (p.owner > -1 && CharMgr.character[p.owner].exists) {
                    Character c = CharMgr.character[p.owner];
                    flip = c.face;
                    if (c.charAI.active && c.charAI.targetIdx > -1) {
                        flip = CharMgr.character[c.charAI.targetIdx].loc.X < p.loc.X ? 0 : 1;
                    }
                }
                aveloc += hv.GetRandomVec2(-300.0f, 300.0f, -300.0f, 300.0f);
                aveloc.X -= (flip - 0.5f) * 600.0f;
                Sound.PlaySnd(Sound.sfxIdx, "fungusgrow", aveloc);
                int pIdx = ParticleManager.AddNormalParticle(27, aveloc,
                     new Vector2(), 0.0f, 0.0f, flip, p.aux, p.owner);
                if (pIdx > -1) {
                    ParticleManager.particleList[ParticleManager.FORE_NORMAL].particle[pIdx].AdoptHVals(p, 1);
                }
            }
        }

        private void UpdateUndead(Particle p, float frameTime, float pFrame) {
            // Fifteen times per second over the 0.5 s life, so about seven spirits.
            if ((int)(pFrame * 15) != (int)(p.frame * 15)) {
                Vector2 aveloc = p.loc;
                // An angle between PI and 2PI puts the spawn point in the upper half of a 700-unit
                // circle around the target's draw center. The child's rotation ang + PI points
                // back toward that center, and the target index travels in the child's flags.
                float ang = hv.GetRandomFloat(Trig.PI, 2.0f * Trig.PI);
                int priTarget = -1;
                // Only an owner that exists picks a target: its AI target when the AI is active,
                // otherwise the nearest target. With no owner the circle is centered on the
                // particle itself.
                if (p.owner > -1 && CharMgr.character[p.owner].exists) {
                    if (CharMgr.character[p.owner].charAI.active) {
                        priTarget = CharMgr.character[p.owner].charAI.targetIdx;
                    }
                    else {
                        priTarget = FindNearestTarget(p);
                    }
                }
                if (priTarget > -1) {
                    aveloc = CharMgr.character[priTarget].draw.drawCenter;
                }
                aveloc += new Vector2((float)Math.Cos(ang), (float)Math.Sin(ang)) * 700.0f;
                int pIdx = ParticleManager.AddNormalParticle(27, aveloc,
                     new Vector2(), 0.0f, ang + Trig.PI , priTarget, p.aux, p.owner);
                if (pIdx > -1) {
                    ParticleManager.particleList[ParticleManager.FORE_NORMAL].particle[pIdx].AdoptHVals(p, 1);
                }
            }
        }

        private void UpdateLight(Particle p, float frameTime, float pFrame) {
            // The integer part of frame changes only at 1.0 on a 2 s life, since at 0 the particle
            // is already gone, so one strike lands one second in.
            if ((int)p.frame != (int)pFrame) {
                int priTarget = FindNearestTarget(p);
                if (priTarget == -1 && p.owner > -1 && CharMgr.character[p.owner].exists && CharMgr.character[p.owner].charAI.active && CharMgr.character[p.owner].charAI.targetIdx > -1) {
                    priTarget = CharMgr.character[p.owner].charAI.targetIdx;
                }
                if (priTarget > -1) {
                    // The strike point is just above the target's feet, within ±20 sideways and 20
                    // to 100 up.
                    p.loc = CharMgr.character[priTarget].loc + hv.GetRandomVec2(-20.0f, 20.0f, -100.0f, -20.0f);
                }
                // The bolt spawns 400 to 500 above and up to 500 to the side, rotated to face the
                // strike point.
                Vector2 aveloc = p.loc + hv.GetRandomVec2(-500.0f, 500.0f, -500.0f, -400.0f);
                int pIdx = ParticleManager.AddAdditiveParticle(27, aveloc,
                     hv.GetRandomVec2(-50.0f, 50.0f, -20.0f, 20.0f), 0.0f, Trig.GetAngle(p.loc, aveloc), p.flags, p.aux, p.owner);
                if (pIdx > -1) {
                    ParticleManager.particleList[ParticleManager.FORE_ADD].particle[pIdx].AdoptHVals(p, 1);
                }
            }
        }

        private void UpdateFlesh(Particle p, float frameTime, float pFrame) {
            // The cage never drifts. Its lifetime runs at three speeds: double from 5 to 4 (0.5
            // s), normal from 4 to 3 (1 s), and half below 3 (6 s), for about 7.5 s in total.
            p.traj.X = p.traj.Y = 0.0f;
            if (p.frame > 4.0f) {
                p.frame -= frameTime;
            }
            if (p.frame < 3.0f) {
                p.frame += frameTime * 0.5f;
            }
            // During the first 0.1 s after the cage closes, bone chips spray upward 60 times per
            // second.
            if (p.frame > 3.9f && p.frame <= 4.0f) {
                if ((int)(p.frame * 60.0f) != (int)(pFrame * 60.0f)) {
                    ParticleManager.AddNormalParticle(12, p.loc + hv.GetRandomVec2(-50.0f, 50.0f, -50.0f, -50.0f),
                         hv.GetRandomVec2(-10.0f, 10.0f, -500.0f, -200.0f), 1.0f, hv.GetRandomFloat(0.0f, Trig.PI * 2.0f), 0, 0, p.owner);
                }
            }
            else if (p.frame < 0.25f) {
                if ((int)(p.frame * 60.0f) != (int)(pFrame * 60.0f)) {
                    ParticleManager.AddNormalParticle(12, p.loc + hv.GetRandomVec2(-50.0f, 50.0f, -150.0f, -50.0f),
                     hv.GetRandomVec2(-10.0f, 10.0f, -50.0f, 0.0f), 1.0f, hv.GetRandomFloat(0.0f, Trig.PI * 2.0f), 0, 0, p.owner);
                }
            }
            // True on exactly one call, when the cage closes.
            if (pFrame >= 4.0f && p.frame < 4.0f) {
                Sound.PlaySnd(Sound.sfxIdx, "bonecage", p.loc);
                p.face = FindNearestTarget(p, true);
                // Only the nearest target taken at the moment of closing can be caught. It must
                // lie within 100 sideways and 50 vertically of the cage, exist, not be in state 2
                // and not be warping. Otherwise face becomes -1 and the cage holds nobody.
                if (p.face > -1 && p.face < 320) {
                    float deathRadius = 100.0f;
                    Character c = CharMgr.character[p.face];
                    // Setting "hit" and then "hshrug" leaves the caught character in the hshrug
                    // animation.
                    if (c.exists && c.state != 2 && !c.warp.active && c.loc.X > p.loc.X - deathRadius && c.loc.X < p.loc.X + deathRadius && c.loc.Y > p.loc.Y - 50.0f && c.loc.Y < p.loc.Y + 50.0f) {
                        c.anim.SetAnim("hit");
                        c.anim.SetAnim("hshrug");
                    }
                    else {
                        p.face = -1;
                    }
                }
            }
            // Hold phase, from closing until frame drops to 0.25.
            if (p.face > -1 && p.frame < 4.0f && p.frame > 0.25f) {
                Character c = CharMgr.character[p.face];
                // An attack or strong press while the cooldown is idle shaves 0.2 off the
                // lifetime, about 0.4 s of the half-speed phase, and starts a 0.2 s cooldown. The
                // cooldown also feeds the shake in Draw.
                if (p.size <= 0.0f) {
                    if (c.keys.keyAttack || c.keys.keyStrong) {
                        p.size = 0.2f;
                        p.frame -= 0.2f;
                    }
                }
                if (p.size > 0.0f) {
                    p.size -= frameTime;
                }
                
                // The caught character is moved only by the machine that owns it: the local
                // player's own client, or the host for anything that is not a player.
                if (c.IsLocalPlayer() || (!c.IsPlayer() && NetworkMgr.Instance.IsHost())) { // move a coop player with monster or only do this for host, and for AI.
                    Vector2 lastLoc = c.loc;

                    MapArena arena;
                    bool inArena = false;
                    float leftEdge = -1.0f;
                    float rightEdge = -1.0f;
                    // The clamps below apply only when an arena is active and the caught character
                    // starts this frame inside it.
                    if (GameSessionMgr.gameSession.mapMgr.arenas.active > -1) {
                        arena = GameSessionMgr.gameSession.mapMgr.arenas.arena[GameSessionMgr.gameSession.mapMgr.arenas.active];
                        if (arena.IsInRect(c.loc)) {
                            inArena = true;
                            leftEdge = arena.rect.X;
                            rightEdge = arena.rect.Right;
                        }
                    }

                    // Pulls the character 10*frameTime of the remaining gap toward the cage each
                    // frame, a quarter of the gap per frame at 40 fps.
                    c.loc.X += (p.loc.X - c.loc.X) * 10.0f * frameTime;
                    // Keeps the cage one unit inside the arena, and cancels this frame's pull if
                    // it would carry the character onto or past an edge.
                    if (inArena) {
                        if (p.loc.X >= rightEdge) {
                            p.loc.X = rightEdge - 1.0f;
                        }
                        if (p.loc.X <= leftEdge) {
                            p.loc.X = leftEdge + 1.0f;
                        }
                        if (c.loc.X <= leftEdge) {
                            c.loc.X = lastLoc.X;
                        }
                        if (c.loc.X >= rightEdge) {
                            c.loc.X = lastLoc.X;
                        }
                    }

                    // State 3 cancels the leap, sets state 1 and drops the character 10 above the
                    // cage floor. In state 1 the character may sit lower but not rise above that
                    // height; in any other state it is pinned to the floor.
                    if (CharMgr.character[p.face].state == 3) {
                        c.leap.active = false;
                        c.state = 1;
                        c.loc.Y = p.loc.Y - 10.0f;
                    }
                    else {
                        if (c.state == 1) {
                            if (c.loc.Y < p.loc.Y - 10.0f) {
                                c.loc.Y = p.loc.Y - 10.0f;
                            }
                        }
                        else {
                            c.loc.Y = p.loc.Y;
                        }
                    }
                    // Keeps the character solid and forces a stagger: ground and hit animations
                    // are left as they are, air-hit animations become "hit", and anything else
                    // becomes "hshrug" by way of "hit".
                    c.ethereal = false;
                    switch (c.anim.animName) {
                    case "idle":
                    case "uidle":
                    case "runstart":
                    case "runend":
                    case "run":
                    case "hit":
                    case "hshrug":
                        break;
                    case "jlift":
                    case "jhit":
                    case "hitland":
                        c.anim.SetAnim("hit");
                        break;
                    default:
                        c.anim.SetAnim("hit");
                        c.anim.SetAnim("hshrug");
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The fire ring is four orbs on a 200-unit circle, a quarter turn apart. The circle spins
        /// at one radian per second of lifetime, counter to angle growth when face is nonzero.
        /// </summary>
        private void UpdateFire(Particle p, float frameTime, float pFrame) {
            if (p.frame > 0.5f && (int)(p.frame * 10.0f) != (int)(pFrame * 10.0f)) {
                // Ten times per second during all but the last half second, drops an ember near
                // one orb, picked at random.
                float ang = (hv.GetRandomInt(0, 4) / 4.0f * Trig.PI * 2.0f + p.frame) * ((p.face == 0) ? 1 : -1);
                Vector2 adjLoc = new Vector2((float)Math.Cos(ang), (float)Math.Sin(ang)) * 200.0f;
                ParticleManager.AddBackAdditiveParticle(28, p.loc + adjLoc,
                     new Vector2(), hv.GetRandomFloat(-0.4f, 0.4f), 0, p.flags, p.aux, p.owner);
            }
            for (int i = 0; i < 4; ++i) {
                float ang = (i / 4.0f * Trig.PI * 2.0f + p.frame) * ((p.face == 0) ? 1 : -1);
                Vector2 loc = p.loc;
                Vector2 adjLoc = new Vector2((float)Math.Cos(ang), (float)Math.Sin(ang)) * 200.0f;               
                // Each orb sheds a back-layer spark 30 times per second.
                if ((int)(p.frame * 30.0f) != (int)(pFrame * 30.0f)) {
                    ParticleManager.AddBackAdditiveParticle(27, p.loc + adjLoc,
                        hv.GetRandomVec2(-1.0f, 1.0f, -1.0f, 1.0f) * 10.0f,
                        hv.GetRandomFloat(0.4f, 0.5f), 0.0f, p.flags, p.aux, p.owner);
                }
                // The hit check runs every call at each orb center by moving p.loc there and back,
                // so the ring damages along its orbit rather than at its middle.
                p.loc = p.loc + adjLoc;                
                HitManager.CheckHit(p);
                p.loc = loc;
            }
        }

        private void UpdateBooks(Particle p, float frameTime, float pFrame) {
            // Thirty times per second for the first 0.3 s, places a tome near the owner's AI
            // target, or else near the nearest target or the particle itself.
            if (p.frame > 0.7f && (int)(p.frame * 30.0f) != (int)(pFrame * 30.0f)) {
                int priTarget = -1;
                if (p.owner > -1 && CharMgr.character[p.owner].charAI.active) {
                    priTarget = CharMgr.character[p.owner].charAI.targetIdx;
                }
                if (priTarget == -1) {
                    priTarget = FindNearestTarget(p, true);
                }
                Vector2 aveloc = p.loc;
                if (priTarget > -1) {
                    aveloc = CharMgr.character[priTarget].loc;
                }
                // Within ±500 sideways the ground is found, then the tome rises in 32 to 40 unit
                // steps, up to 20 steps (at most 800). If a step hits a ceiling it is pushed back
                // down by 32 to 64 so it hangs just under it.
                aveloc += hv.GetRandomVec2(-500.0f, 500.0f, -500.0f, -500.0f);
                aveloc.Y = CharCols.GetGround(aveloc);
                for (int i = 0; i < 20; ++i) {
                    aveloc.Y -= hv.GetRandomFloat(32.0f, 40.0f);
                    if (CharCols.TestCol(aveloc, false)) {
                        aveloc.Y += hv.GetRandomFloat(32.0f, 64.0f);
                        break;
                    }
                }
                int pIdx = ParticleManager.AddNormalParticle(27, aveloc,
                     new Vector2(), 0.0f, Trig.PI / 2.0f + hv.GetRandomFloat(-0.1f, 0.1f), p.flags, p.aux, p.owner);
                if (pIdx > -1) {
                    ParticleManager.particleList[ParticleManager.FORE_NORMAL].particle[pIdx].AdoptHVals(p, 1);
                }
            }
        }

        private void UpdateTime(Particle p, float frameTime, float pFrame) {
            // The void sound plays on whole-second crossings, at frames 2 and 1 of the 3 s life.
            if ((int)(p.frame) != (int)(pFrame) && p.frame > 0.5f) {
                Sound.PlaySnd(Sound.sfxIdx, "timevoid", p.loc);
            }
            // From frame 2.0 down to 0.5, fires ten arrows per second, each with a sound.
            if (p.frame > 0.5f && p.frame < 2.0f && (int)(pFrame * 10.0f) != (int)(p.frame * 10.0f)) {
                Sound.PlaySnd(Sound.sfxIdx, "timearrow", p.loc);
                Vector2 dir = new Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation));
                // Arrows start up to 180 to either side of the aim line (dir.Y, -dir.X is the
                // perpendicular) and fly along the aim at about 1500, with ±10% per axis and up to
                // ±0.75 rad of visual spin.
                int pIdx = ParticleManager.AddAdditiveParticle(27, p.loc + new Vector2(dir.Y, -dir.X) * hv.GetRandomFloat(-180.0f, 180.0f),
                     dir * 1500.0f * hv.GetRandomVec2(0.9f, 1.1f, 0.9f, 1.1f), 1.0f, p.rotation + hv.GetRandomFloat(-0.75f, 0.75f), p.flags, p.aux, p.owner);
                if (pIdx > -1) {
                    ParticleManager.particleList[ParticleManager.FORE_ADD].particle[pIdx].AdoptHVals(p, 1);
                }
            }
        }

        private void UpdateDemon(Particle p, float frameTime, float pFrame) {
            // Five times per second during the first 0.3 s, raises a demon near the owner's AI
            // target, or else near the nearest target or the particle.
            if (p.frame > 0.7f && (int)(p.frame * 5.0f) != (int)(pFrame * 5.0f)) {
                int priTarget = -1;
                if (p.owner > -1 && CharMgr.character[p.owner].charAI.active) {
                    priTarget = CharMgr.character[p.owner].charAI.targetIdx;
                }
                if (priTarget == -1) {
                    priTarget = FindNearestTarget(p, true);
                }
                Vector2 aveloc = p.loc;
                if (priTarget > -1) {
                    aveloc = CharMgr.character[priTarget].loc;
                }
                // The first 0.15 s after spawn places demons 0 to 800 to the right; after that
                // they appear 0 to 800 to the left.
                bool action = p.frame > 0.85f;
                float xOffLeft = -800.0f;
                float xOffRight = 800.0f;
                if (action) {
                    xOffLeft = 0.0f;
                }
                else {
                    xOffRight = 0.0f;
                }

                aveloc += hv.GetRandomVec2(xOffLeft, xOffRight, -500.0f, -500.0f);
                aveloc.Y = CharCols.GetGround(aveloc);
                // Same ground-then-rise search as UpdateBooks, capped at 16 steps (at most 640
                // above ground).
                for (int i = 0; i < 16; ++i) {
                    aveloc.Y -= hv.GetRandomFloat(32.0f, 40.0f);
                    if (CharCols.TestCol(aveloc, false)) {
                        aveloc.Y += hv.GetRandomFloat(32.0f, 64.0f);
                        break;
                    }
                }
                int pIdx = ParticleManager.AddAdditiveParticle(27, aveloc,
                     new Vector2(), 0.0f, Trig.PI / 2.0f + hv.GetRandomFloat(-0.1f, 0.1f), p.flags, p.aux, p.owner);
                if (pIdx > -1) {
                    ParticleManager.particleList[ParticleManager.FORE_ADD].particle[pIdx].AdoptHVals(p, 1);
                }
            }
        }

        /* Is this particle a valid procedural target to appear cast target style */
        public override bool IsProc(Particle p) {
            // Fire and ice are the only variants that qualify.
            switch (p.aux) {
                case 1://fire
                case 14://ice
                    return true;
            }
            return false;
        }

        /* Define how to draw a subset of particles for effects like cast target */
        public override float GetProcFac(Particle p) {
            // Weights for the two proc variants; any other aux gets 0.
            switch (p.aux) {
                case 1://fire
                    return 1.0f;
                case 14://ice
                    return 0.5f;
                    
            }
            return 0.0f;
        }

        /// <summary>
        /// Each case picks shading, alpha and scale. Cases that break fall through to the shared
        /// sprite draw at the end, which uses p.flags as the sprite index; cases that return have
        /// drawn everything themselves or leave their look to their children.
        /// </summary>
        public override void Draw(Particle p, float brite) {            
            // Both the base scale and the screen position come from ScrollManager, so world units
            // become screen pixels at the first canned depth.
            float scale = ScrollManager.cannedDepth[0];
            Vector2 loc = ScrollManager.GetScreenLoc(p.loc);
            float shade1 = 1.0f;
            float shade2 = 1.0f;
            float shade3 = 1.0f;
            float alpha = 1.0f;
            float glow = 0.0f;
            float dscale = 0.0f;
            float uvX = 1.0f;
            float uvY = 1.0f;
            switch (p.aux) {
            case 44://traitor
                shade1 = 1.0f;
                shade2 = 1.0f;
                shade3 = 1.0f;
                alpha = 1.0f;
                // Flags are cleared and nothing is drawn here; the foot's look comes from the
                // trail particles spawned in UpdateTraitor.
                p.flags = 0;
                return;
            case 23://redfire
                shade1 = 1.0f;
                shade2 = 0.5f;
                shade3 = 0.5f;
                // Grows in during the first second and fades out in the last: scale is 0 at frame
                // 3, 0.5 at 2.5 and full at 2; alpha equals frame below 1.
                if (p.frame > 2.0f) {
                    scale *= 3.0f - p.frame;
                }
                else if (p.frame <= 1.0f) {
                    alpha = p.frame;
                }
                break;
            case 32: // owl
                p.flags = 0;
                // Alpha rises from 0 at frame 2 to 1 at 0.75 (0.5 at 1.375), falls back to 0 at
                // frame 0, and is then capped at 0.45. The two counter-rotating glows are drawn
                // here; flags 0 then sends sprite 0 through the shared draw at the tripled scale
                // and orange tint.
                if (p.frame > 0.75f) {
                    alpha = (2.0f - p.frame) / 1.25f;
                }
                else {
                    alpha = p.frame / 0.75f;
                }
                alpha *= 0.45f;
                scale *= 3.0f;
                shade1 = 1.0f;
                shade2 = 0.8f;
                shade3 = 0.5f;
                for (int i = 0; i < 2; ++i) {
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(loc, 9 + i,
                        new Vector2(1, 1) * scale, (i == 0 ? p.frame : -p.frame), shade1, shade2, shade3, alpha); 
                }
                break;
            case 6://time
                float time_fade = 1.0f;
                // time_fade ramps in over the first 0.25 s and out over the last 0.25 s.
                if (p.frame > 2.75f) {
                    time_fade = (3.0f - p.frame) * 4;
                }
                else if (p.frame < 0.25f) {
                    time_fade = p.frame * 4;
                }
                // Four rings cycle with phases a quarter apart. A phase t of 0 draws at four times
                // scale and shrinks to nothing at t = 1. Alpha peaks mid-cycle: t = 0.25 gives 1.0
                // and t = 0.5 gives 2.0 before the fade factor.
                for (int i = 0; i < 4; ++i) {
                    float time_frame = (i / 4.0f);
                    time_frame += p.frame;
                    time_frame -= (int)time_frame;
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(loc, 9 + i % 8,
                        new Vector2(uvX * 0.5f, uvY) * scale * (1.0f - time_frame) * 4.0f, p.rotation, 
                        0.5f, shade2, shade3, (time_frame > 0.5f ? 1.0f - time_frame : time_frame) * 4.0f * time_fade);
                }
                // The bar sprite 38 is visible from 2.5 down to 0.25: it fades in by frame 2.0,
                // holds, then fades out from 0.75.
                if (p.frame < 2.5f && p.frame > 0.25f) {
                    alpha = 1.0f;
                        if (p.frame > 2.0f) {
                            alpha = (2.5f - p.frame) * 2.0f;
                        }
                        else if (p.frame < 0.75f) {
                            alpha = (p.frame - 0.25f) * 2.0f;
                        }
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(loc, 38,
                            new Vector2(uvX * 2.0f, uvY * 0.3f), p.rotation, 0.0f, shade2, shade3, alpha);
                    }
                return;
            case 16://Divine
                // Fades in over the first 0.5 s and out over the last 0.5 s. Flags 0 makes the
                // shared draw add sprite 0 at the center after the two spinning glows.
                if (p.frame > 5.5f) {
                    alpha = (6.0f - p.frame) * 2.0f;
                }
                if (p.frame < 0.5f) {
                    alpha = p.frame * 2.0f;
                }
                p.flags = 0;
                for (int i = 0; i < 2; ++i) {
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(loc, 133,
                        new Vector2(1, 1) * scale * hv.GetRandomFloat(0.9f, 1.0f), p.frame + i * Trig.PI / 2.0f, shade1, shade2, shade3, alpha);
                }
                // Draws the beam with the same 32-unit steps as UpdateDivine, stopping at the
                // first solid step, so the picture matches the hit sweep. Unlike the sweep, the
                // solid step itself gets no sprite.
                if (p.frame < 5.0f && p.frame > 0.5f) {
                    Vector2 initial = p.loc;
                    for (int j = 0; j < 64; ++j) {
                        initial += new Vector2(0.0f, 32.0f);                        
                        if (CharCols.TestCol(initial, false)) {
                            break;
                        }
                    
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(initial), 133,
                            new Vector2(0.35f, 0.5f) * scale * hv.GetRandomFloat(0.9f, 1.0f), Trig.PI / 2.0f + hv.GetRandomFloat(-0.2f, 0.2f), shade1, shade2, shade3, alpha);
                    }
                }
                break;
            case 7://flesh
                float angle = -Trig.PI / 2.0f;
                uvX = 0.6f;
                uvY = 0.6f;
                float xOff = 40.0f;
                int flesh_tex = 110;
                float angleAdj = 0.0f;
                // Fades out over the last quarter unit of lifetime, while the cage crumbles.
                if (p.frame < 0.25f) {
                    alpha = p.frame / 0.25f;
                }
                // Three sprites mark the phases. Before closing (frame 4 or more) sprite 110 is
                // drawn tilted and wider apart, and narrows to nothing as frame nears 5 (at 4.9
                // uvX is 0.3). The 0.1 s right after closing uses 111, stretching from 0.48 to
                // 0.96. After that 112 holds, with a brief bulge to 1.1 times between 3.9 and 3.8.
                if (p.frame >= 4.0f) {
                    angle += 0.2f;
                    xOff = 60.0f;
                    if (p.frame > 4.8f) {
                        uvX *= (5.0f - p.frame) * 5.0f;
                        angleAdj = 0.3f;
                    }
                }
                if (p.frame < 4.0f) {
                    flesh_tex = 111;
                    if(p.frame > 3.9f) {
                        uvX *= (4.1f - p.frame) * 8.0f;
                        angleAdj = 0.2f;
                    }
                }
                if (p.frame < 3.9f) {
                    flesh_tex = 112;
                    if (p.frame > 3.8f) {
                        uvX *= 1.0f + (p.frame - 3.8f);
                        angleAdj = 0.1f;
                    }
                }
                // The struggle cooldown adds extra random shake, so each press rattles the cage.
                if (p.size > 0) {
                    angleAdj += p.size;
                }
                // Two halves are drawn, the right one flipped and with the angle negated, so the
                // cage closes symmetrically around the trapped spot.
                Textures.tex[ParticleManager.spritesTexIdx].Draw(loc + new Vector2(-xOff, 10.0f) * scale,
                    flesh_tex, new Vector2(uvX, uvY) * scale, angle + hv.GetRandomFloat(-angleAdj, angleAdj), 1.0f, 1.0f, 1.0f, alpha);
                Textures.tex[ParticleManager.spritesTexIdx].DrawFlipped(loc + new Vector2(xOff, 10.0f) * scale,
                    flesh_tex, new Vector2(uvX, uvY) * scale, -angle + hv.GetRandomFloat(-angleAdj, angleAdj), 1.0f, 1.0f, 1.0f, alpha);
                 return;
            case 13://air
                alpha = 1.0f;
                // Fades in over the first 0.5 s and out over the last 0.5 s.
                if (p.frame > 6.5f) {
                    alpha = (7.0f - p.frame) * 2.0f;
                }
                if (p.frame < 0.5f) {
                    alpha = p.frame * 2.0f;
                }
                // Starts at i = 1, so the base point the particles use is not drawn here, and the
                // bottom and top layers are drawn at half alpha.
                for (int i = 1; i < 18; ++i) {
                    float ialpha = alpha;
                    if (i == 1 || i == 17) {
                        ialpha *= 0.5f;
                    }
                    loc = ScrollManager.GetScreenLoc(p.loc + new Vector2((float)Math.Cos(p.frame * 7.0f + i * 0.6f) * i * 7.0f, i * -60.0f));
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(loc, 9 + i % 8,
                        new Vector2(uvX, uvY) * (0.6f + i * 0.2f) * scale,
                        (p.frame + ((i + 0.15f - 0.2f))) * 4.0f * 3.0f,
                        0.7f, 0.7f, 0.7f, ialpha * 0.6f);

                    // Picks one of eight streak frames from lifetime and layer. Even frames use
                    // sprite 96 and odd ones 94, and a coin toss moves to the next sprite. Each
                    // pair of frames turns a quarter more, and the squash axis switches between
                    // pairs.
                    int frameIdx = (int)((p.frame + i * 0.15f) * 40.0f);
                    int tex = 94;
                    dscale = 0.0f;
                    float xmod = 1.0f;
                    float ymod = 1.0f;
                    frameIdx %= 8;
                    if ((frameIdx % 2) == 0) {
                        tex = 96;
                    }
                    dscale = (frameIdx / 2) * Trig.PI/2f;
                    if(frameIdx == 0 || frameIdx == 1 || frameIdx == 4 || frameIdx == 5) {
                        xmod = 0.5f;
                    }
                    else {
                        ymod = 0.5f;
                    }
                    if (hv.CoinToss(0.5f)) {
                        ++tex;
                    }
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(loc, tex,
                        ScrollManager.cannedDepth[0] * (0.65f) * new Vector2(ymod, xmod) * (0.2f + i * 0.15f),
                        p.rotation + dscale,
                        0.8f, 0.8f, 0.8f, ialpha * 0.3f);
                }
                return;
            case 24://force hit
                // Alpha rises at twice lifetime and is capped at 1. Above 0.9 it is scaled by (1 -
                // frame)*10, so it is 0 at 1.0 and half at 0.95; the shared draw then adds sprite
                // p.flags.
                alpha = p.frame * 2.0f;
                if (alpha > 1.0f) {
                    alpha = 1.0f;
                }
                if (p.frame > 0.9f) {
                    alpha *= (1.0f - p.frame) * 10.0f;
                }
                for (int i = 0; i < 3; ++i) {
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(loc, 9 + i,
                        new Vector2(1, 1) * scale, (p.frame * (i + 0.15f - 0.2f)),
                        0.6f, 0.6f, 0.6f, alpha * 0.3f);
                }
                break;
            case 1:
                alpha = 1.0f;
                // Fades in over the first 0.1 s (7.0 to 6.9) and out over the last 0.5 s.
                if (p.frame > 6.9f) {
                    alpha = (7.0f - p.frame) * 10.0f;
                }
                if (p.frame < 0.5f) {
                    alpha = p.frame / 0.5f;
                }
                // The orb angle matches UpdateFire exactly, so each drawn orb sits where that
                // orb's hit check ran, give or take ±4 of jitter.
                for (int i = 0; i < 4; ++i) {
                    float ang = (i / 4.0f * Trig.PI * 2.0f + p.frame) * ((p.face == 0) ? 1 : -1);
                    Vector2 loc2 = new Vector2((float)Math.Cos(ang), (float)Math.Sin(ang)) * 200.0f;
                    Vector2 dloc = ScrollManager.GetScreenLoc(p.loc + loc2 + hv.GetRandomVec2(-1.0f, 1.0f, -1.0f, 1.0f) * 4.0f);
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(dloc, 27,
                        new Vector2(1, 1) * scale, p.frame, 1.0f, 1.0f, 1.0f, alpha);
                    for (int j = 0; j < 2; ++j) {
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(dloc, 23 + i,
                            new Vector2(1, 1) * scale * hv.GetRandomFloat(1.4f, 1.5f), p.frame * (j - 1.5f), 1.0f, 1.0f, 1.0f, alpha * 0.5f);
                    }
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(loc, 23 + i,
                        new Vector2(1, 1) * scale * 2.0f * hv.GetRandomFloat(1.4f, 1.5f), p.frame * (i - 1.5f), 1.0f, 1.0f, 1.0f, alpha * 0.1f);
                }
                // The center glow follows alpha; the shared draw then adds sprite 27 from p.flags
                // at the center.
                GameSessionMgr.gameSession.mapMgr.glowMgr.Add(0, loc, alpha, alpha, alpha, scale * 9.0f, 0);
                break;
            // These variants draw nothing; their look comes from the particles they spawn.
            case 2:
            case 3:
            case 4:
            case 5:
            case 8:
            case 9:
            case 10:
            case 12:
            case 14:
            case 15:
            case 17://light
            case 18://blood
            case 19://undead              
            case 20: // mind (manages adding particles, refract and fx itself)
            case 22:
            case 28://haze
            case 31:
            case 33://skylight
                return;
            }
            // The shared draw for cases that break: a single sprite with index p.flags at the
            // particle, using the scale, shade and alpha the case left.
            Textures.tex[ParticleManager.spritesTexIdx].Draw(loc, p.flags, new Vector2(1, 1) * scale, p.rotation,
                shade1, shade2, shade3, alpha);
            if (glow > 0.0f) {
                GameSessionMgr.gameSession.mapMgr.glowMgr.Add(0, loc, glow, glow, glow, ScrollManager.cannedDepth[0] * dscale, 0);
            }
        }

        /// <summary>
        /// Chooses the list a variant's particle goes into. The Add*Particle calls and the
        /// particleList lookups elsewhere in this class always pair the same way (normal with
        /// FORE_NORMAL, additive with FORE_ADD, refract with FORE_REFRACT, back additive with
        /// BACK_ADD).
        /// </summary>
        public override int GetList(int elem) {
            switch (elem) {
                case 32://owl
                    return ParticleManager.BACK_ADD;
                case 1: // fire
                case 3: // lightning
                case 22:
                case 23: // redfire
                    return ParticleManager.FORE_ADD;
                case 5: // earth
                case 7: // flesh
                case 13: // air
                case 15: // force
                case 19: // undead
                case 24: // force hit
                    return ParticleManager.FORE_NORMAL;
                case 6://time
                    return ParticleManager.FORE_REFRACT;
                default:
                    return ParticleManager.FORE_ADD;
            }
        }

        /// <summary>
        /// Every variant carries hit values, whether it hits directly or passes them to its
        /// children with AdoptHVals.
        /// </summary>
        public override bool NeedsHVals(Particle p) {
            return true;
        }

        /// <summary>
        /// Only player-owned fire and divine get a fixed poise value; every other case uses the
        /// base value.
        /// </summary>
        public override float GetPoiseAtk(Particle p) {
            if (p.owner > -1 && CharMgr.character[p.owner].playerIdx > -1) {
                switch(p.aux) {
                    case 1://fire
                        return 2.0f;
                    case 16://divine
                        return 4.0f;
                }
            }
            return base.GetPoiseAtk(p);
        }

        /// <summary>
        /// Fills hVals only when the owner exists, and leaves the array as it is otherwise.
        /// </summary>
        public override void PopulateHVals(float[] hVals, Particle p) {
            if (p.owner > -1 && CharMgr.character[p.owner].exists) {
                Character c = CharMgr.character[p.owner];
                MonsterDef def = MonsterCatalog.monsterDef[c.monsterIdx];
                // Attack power is computed for every owner but is used only in the monster branch
                // below.
                float effPower = GetMonsterAttackPower(c, def);
                if (c.playerIdx > -1) {
                    Player pl = c.GetPlayer();
                    // For players the weapon slot's values are loaded and then scaled by one
                    // factor per variant. A weapon value of 40 becomes 10 for fire, 18 for time
                    // and tomes, and 20 for the rest.
                    pl.equipment.PopulateHVals(hVals, pl.equipment.GetWeaponSlotIdx());
                    float mult = 1.0f;
                    switch(p.aux) {
                        case 1://fire
                            mult = 0.25f;
                            break;
                        case 6://time
                            mult = 0.45f;
                            break;
                        case 12://books
                            mult = 0.45f;
                            break;
                        default://general player formula
                            mult = 0.5f;
                            break;
                    }
                    for (int i = 0; i < hVals.Length; ++i) {
                        hVals[i] *= mult;
                    }
                }
                else {
                    // For monsters only the named slots are written, and any other slot keeps its
                    // earlier value. With an attack power of 80, divine and fire write 20 to light
                    // or fire, traitor writes 20 to both, and every other variant writes the full
                    // 80 to physical.
                    switch (p.aux) {
                        case 16://divine
                            hVals[HitManager.HVAL_LIGHT] = effPower * 0.25f;
                            break;
                        case 1://fire
                            hVals[HitManager.HVAL_FIRE] = effPower * 0.25f;
                            break;
                        case 44://traitor
                            hVals[HitManager.HVAL_LIGHT] = effPower * 0.25f;
                            hVals[HitManager.HVAL_FIRE] = effPower * 0.25f;
                            break;
                        default:
                            hVals[HitManager.HVAL_PHYS] = effPower;
                            break;
                    }
                }
            }
        }
    }
}
