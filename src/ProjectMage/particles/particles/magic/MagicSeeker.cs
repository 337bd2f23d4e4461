/*
 * Drives spell projectiles of many kinds through one particle class, choosing each kind's
 * behaviour from p.aux, an element constant from Magic. Init copies the spawn arguments and seeds
 * per-element state. Update moves the particle by traj in each sub-step and counts p.frame down as
 * remaining lifetime, then hands off to one helper per element; the helper steers, leaves trail
 * particles, tests hits and walls, and clears p.exists when the projectile is done. Draw renders
 * the element. The Particle fields take element-specific meanings: flags or face often hold a
 * target character index with -1 for none, size serves as a phase, cooldown or orbit offset, and
 * grounded marks a holding phase. PopulateHVals, MakeGore and the small table overrides give the
 * hit code its values, gore and per-element constants.
 */
using Common;
using ProjectMage.character.ai;
using ProjectMage.hit;
using ProjectMage.player;
using ProjectMage.sfx;
using System;

namespace ProjectMage.particles.particles.magic
{
    /// <summary>
    /// Every override switches on p.aux, and no code here writes p.aux after Init, so a particle
    /// keeps one element for its whole life. Elements without a case fall through to defaults: a
    /// lifetime of one unit, list 5, and the base-class answers.
    /// </summary>
    public class MagicSeeker : BaseParticle
    {
        /// <summary>
        /// Fields are assigned before the switch so each case can read and overwrite them. The base
        /// Init runs last with the parameters as passed, not with the p fields changed here; the
        /// one exception is size, which the sheriff and mech cases jitter first.
        /// </summary>
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.flags = flags;
            p.aux = aux;
            p.size = size;
            p.rotation = rotation;
            p.owner = owner;
            // Default lifetime. Update subtracts frameTime per sub-step, so at frameTime 1/60 a
            // one-step element lasts 60 calls and a five-step lightning element about 12.
            p.frame = 1f;
            switch (p.aux)
            {
                case Magic.ELEM_TRAITOR:
                    {
                        // The traitor bolt keeps its homing target in flags; UpdateTraitor treats
                        // a value of -1 or below as no target and skips homing.
                        p.flags = FindNearestTarget(p, true);

                        // Scatters the heading up to one radian either way, so bolts spawned with
                        // the same rotation leave on different headings.
                        p.rotation = rotation + hv.GetRandomFloat(-1, 1);

                        break;
                    }
                case Magic.ELEM_FIRE:
                    {
                        // Half-unit lifetime. Fire runs three sub-steps per Update call, so at
                        // frameTime 1/60 it lasts about 10 calls, and Update removes it early once
                        // frame drops under 0.05.
                        p.frame = 0.5f;

                        break;
                    }
                case Magic.ELEM_BLUEHEART:
                    {
                        p.frame = 5;
                        // face 1 marks the hover phase, in which UpdateBlueheart keeps the orb
                        // beside its owner; it becomes 0 at launch, and Draw picks its sprites
                        // from the same value.
                        p.face = 1;

                        break;
                    }
                case Magic.ELEM_HUNGER:
                    {
                        // Hunger waits until frame falls to 2 before launching. size starts at 0
                        // and later serves as a decaying wiggle after the fang sticks.
                        p.frame = 4;
                        p.size = 0;

                        break;
                    }
                case Magic.ELEM_SHERIFF:
                    {
                        // For sheriff and mech, face takes the flags argument as a target
                        // character index, which the update homes on when it is above -1.
                        p.face = p.flags;
                        // The jittered local size sets the lifetime, so bolts from one cast
                        // release slightly apart, and it is also the size that reaches base.Init.
                        // p.size keeps the unjittered value.
                        size = size + hv.GetRandomFloat(0, 0.1f);
                        p.frame = size;
                        p.rotation = p.rotation + hv.GetRandomFloat(-1, 1);
                        // grounded marks the hold phase; UpdateSheriff releases the bolt once
                        // frame drops below 0.8.
                        p.grounded = true;

                        break;
                    }
                case Magic.ELEM_MECH:
                    {
                        p.face = p.flags;
                        // Same setup as the sheriff case; here the gap between p.size and the
                        // jittered frame drives the width ramp in Draw.
                        size = size + hv.GetRandomFloat(0, 0.1f);
                        p.frame = size;
                        p.rotation = p.rotation + hv.GetRandomFloat(-1, 1);
                        // Hold phase; UpdateMech releases it below frame 0.8.
                        p.grounded = true;

                        break;
                    }
                case Magic.ELEM_DARK:
                    {
                        p.frame = 2;
                        p.rotation = hv.GetRandomFloat(0, (float)Trig.twoPI);
                        // Random direction at 0 to 1000 units per second, plus 700 toward negative
                        // Y, the direction of the upward kicks elsewhere in this class. UpdateDark
                        // lets this drift act only while frame is above 1.8.
                        p.traj = new Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation)) * hv.GetRandomFloat(0, 1000) + new Vector2(0, -700);
                        // grounded holds the shard until the particle indexed by flags in list 7
                        // is about to expire.
                        p.grounded = true;

                        break;
                    }
                case Magic.ELEM_DEMON:
                    {
                        sfx.Sound.PlaySnd(Sound.sfxIdx, "glassbuild", p.loc, false, -1);
                        p.frame = 5f;
                        p.size = 1f;
                        // A slight random drift of at most 10 per axis. UpdateDemon never
                        // reassigns traj, so the rune circle barely moves and attacks through the
                        // particles it spawns.
                        p.traj = hv.GetRandomVec2(-1f, 1f, -1f, 1f) * 10;
                        // flags picks the rune sprites, 154 plus an offset modulo 18, in
                        // DrawDemonRunes.
                        p.flags = hv.GetRandomInt(0, 100);
                        p.rDir = hv.GetRandomFloat(-0.3f, 0.3f);
                        // face -1 means no target yet; UpdateDemon picks one every tenth of a
                        // frame unit.
                        p.face = -1;

                        break;
                    }
                case Magic.ELEM_BOOKS:
                    {
                        p.frame = 3;
                        // The random flags selects the book sprite, 154 + flags % 18, in Draw.
                        p.flags = hv.GetRandomInt(0, 100);
                        // face takes the flags argument, not the random value above. UpdateBooks
                        // treats face above 0 as firing toward +X and face 0 as toward -X.
                        p.face = flags;

                        break;
                    }
                case Magic.ELEM_POISON:
                    {
                        p.frame = 5f;
                        // -1 means no target. An owner with active AI supplies its AI target, and
                        // an active AI with no target leaves -1 rather than falling back. Only an
                        // owner whose AI is inactive gets the nearest-target search.
                        p.flags = -1;

                        if (p.owner > -1 && character.CharMgr.character[p.owner].exists)
                        {
                            character.Character pChar = character.CharMgr.character[p.owner];
                            if (pChar.charAI.active)
                            {
                                if (pChar.charAI.targetIdx > -1) p.flags = pChar.charAI.targetIdx;
                            }
                            else
                            {
                                int targ = FindNearestTarget(p, true);
                                if (targ > -1)
                                {
                                    p.flags = targ;
                                }
                            }
                        }
                        // size 1 arms the dart; UpdatePoison moves it and tests hits only while
                        // size is at least 1, and zeroes size on impact.
                        p.size = 1;

                        break;
                    }
                case Magic.ELEM_EARTH:
                    {
                        p.frame = 5;
                        // flags 0 means the rock has not bounced yet; UpdateEarth sets it to 1 on
                        // the first impact and tests no more hits after that.
                        p.flags = 0;

                        break;
                    }
                case Magic.ELEM_MUMMY:
                    {
                        p.frame = 4;
                        // face holds the owner AI's target index, or -1, in which case UpdateMummy
                        // leaves the spawn trajectory unchanged.
                        p.face = -1;

                        if (p.owner > -1 && character.CharMgr.character[p.owner].exists)
                        {
                            character.Character pChar = character.CharMgr.character[p.owner];
                            if (pChar.charAI.active && pChar.charAI.targetIdx > -1)
                            {
                                p.face = pChar.charAI.targetIdx;
                            }
                        }

                        break;
                    }
                case Magic.ELEM_UNDEAD:
                    {
                        p.frame = 3;
                        // Scatters the start point up to 100 units on each axis.
                        p.loc = p.loc + hv.GetRandomVec2(-1, 1, -1, 1) * 100;

                        break;
                    }
                case Magic.ELEM_FLESH:
                    {
                        // A fifteen-unit lifetime. The swarm does not die on a hit, so it can land
                        // repeated hits until this runs out or its owner disappears.
                        p.frame = 15f;
                        // The nearest target comes first and the owner's AI target is only a
                        // fallback, the reverse of the order in the poison case.
                        p.flags = FindNearestTarget(p);

                        if (p.flags == -1 && p.owner > -1 && character.CharMgr.character[p.owner].exists)
                        {
                            character.Character pChar = character.CharMgr.character[p.owner];
                            if (pChar.charAI.active)
                            {
                                if (pChar.charAI.targetIdx > -1) p.flags = pChar.charAI.targetIdx;
                            }
                        }
                        // size is a hit cooldown. UpdateFlesh tests hits only once size counts
                        // down to zero, so no bite lands in the first half unit.
                        p.size = 0.5f;

                        break;
                    }
                case Magic.ELEM_HAG:
                    {
                        p.frame = 4;
                        // flags becomes the homing target for UpdateHag, which skips homing while
                        // it is -1.
                        p.flags = FindNearestTarget(p);
                        p.loc = p.loc + hv.GetRandomVec2(-1, 1, -1, 1) * 100;
                        // Up to two radians of heading scatter, twice the traitor's.
                        p.rotation = p.rotation + hv.GetRandomFloat(-2, 2);

                        break;
                    }
                case Magic.ELEM_DIVINE:
                    {
                        sfx.Sound.PlaySnd(Sound.sfxIdx, "holybolt", p.loc, false, -1);
                        p.frame = 4;
                        // flags becomes the homing target; UpdateDivine can still fill it later
                        // from the owner's AI if the search found nothing.
                        p.flags = FindNearestTarget(p);
                        p.loc = p.loc + hv.GetRandomVec2(-1, 1, -1, 1) * 100;
                        p.rotation = p.rotation + hv.GetRandomFloat(-2, 2);

                        break;
                    }
                case Magic.ELEM_HAZEWRAITH:
                    {
                        // A lifetime between 4.8 and 5 staggers the moment each of several spawned
                        // together crosses the speed thresholds at 4 and 3.9.
                        p.frame = hv.GetRandomFloat(4.8f, 5f);
                        p.face = -1;

                        if (p.owner > -1 && character.CharMgr.character[p.owner].exists)
                        {
                            character.Character pChar = character.CharMgr.character[p.owner];
                            if (pChar.charAI.active && pChar.charAI.targetIdx > -1)
                            {
                                p.face = pChar.charAI.targetIdx;
                            }
                        }

                        // Aligns rotation with the spawn trajectory, because UpdateHaze rebuilds
                        // traj from rotation on its first step.
                        p.rotation = Trig.GetAngle(p.traj, new Vector2());

                        break;
                    }
                case Magic.ELEM_MASKFACE:
                    {
                        // Set up exactly like the hazewraith case; the update and draw for the two
                        // differ only in the kind of particle they spawn.
                        p.frame = hv.GetRandomFloat(4.8f, 5f);
                        p.face = -1;

                        if (p.owner > -1 && character.CharMgr.character[p.owner].exists)
                        {
                            character.Character pChar = character.CharMgr.character[p.owner];
                            if (pChar.charAI.active && pChar.charAI.targetIdx > -1)
                            {
                                p.face = pChar.charAI.targetIdx;
                            }
                        }

                        p.rotation = Trig.GetAngle(p.traj, new Vector2());

                        break;
                    }
            }
            // Runs after the per-element setup, with the original parameters apart from a possibly
            // jittered size.
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        /// <summary>
        /// Maps an element to the index of its particle list: 7 for dark, 3 for poison, 4 for earth
        /// and flesh, and 5 for the rest. The same numbers 7 and 5 appear as literal list indices
        /// in UpdateDark and UpdateDemon.
        /// </summary>
        public override int GetList(int elem)
        {
            switch (elem)
            {
                case Magic.ELEM_DARK:
                    {
                        return 7;
                    }
                case Magic.ELEM_POISON:
                    {
                        return 3;
                    }
                case Magic.ELEM_EARTH:
                case Magic.ELEM_FLESH:
                    {
                        return 4;
                    }
            }
            return 5;
        }

        /// <summary>
        /// Fire returns 4 and earth 1; every other element defers to the base class.
        /// </summary>
        public override int GetBigHit(Particle p)
        {
            switch (p.aux)
            {
                case Magic.ELEM_FIRE:
                    {
                        return 4;
                    }
                case Magic.ELEM_EARTH:
                    {
                        return 1;
                    }
                default:
                    {
                        return base.GetBigHit(p);
                    }
            }
        }

        /// <summary>
        /// Advances the particle in one or more equal sub-steps. Each sub-step moves it by traj *
        /// frameTime and ages frame by frameTime before the element helper runs. Lightning takes
        /// five sub-steps, fire and hunger three, so they move and age that many times per call and
        /// test hits after every short move. For example, lightning at 1200 units per second and
        /// frameTime 1/60 moves 20 units per sub-step and 100 per call.
        /// </summary>
        public override void Update(Particle p, float frameTime)
        {
            int steps = 1;
            switch (p.aux)
            {
                case Magic.ELEM_LIT:
                case Magic.ELEM_RED_LIT:
                case Magic.ELEM_SKY_LIT:
                    {
                        steps = 5;
                        break;
                    }
                case Magic.ELEM_HUNGER:
                    {
                        steps = 3;
                        break;
                    }
                case Magic.ELEM_FIRE:
                    {
                        steps = 3;
                        break;
                    }
            }
            for (int s = 0; s < steps; s++)
            {

                // The pre-step frame and location go to the helpers, which compare pFrame with
                // frame to detect threshold crossings and restore pLoc when a particle must stay
                // put.
                float pFrame = p.frame;
                Vector2 pLoc = p.loc;
                p.loc = p.loc + p.traj * frameTime;
                p.frame = p.frame - frameTime;
                // A spent particle is removed before its helper runs, and the loop ends here.
                if (p.frame <= 0)
                {
                    p.exists = false;
                    break;
                }

                switch (p.aux)
                {
                    case Magic.ELEM_TRAITOR:
                        {
                            UpdateTraitor(p, frameTime, pFrame);
                            break;
                        }
                    case Magic.ELEM_FIRE:
                        {
                            // Fire has no helper: it flies straight and dies on a character hit, a
                            // wall, or with under 0.05 of life left. The frame test comes first,
                            // so in that last 0.05 the bolt no longer calls CheckHit.
                            if (p.frame < 0.05f || ProjectMage.hit.HitManager.CheckHit(p) || character.CharCols.TestCol(p.loc, false))
                            {
                                p.exists = false;
                            }

                            break;
                        }
                    case Magic.ELEM_BLUEHEART:
                        {
                            UpdateBlueheart(p, frameTime, pFrame);
                            break;
                        }
                    case Magic.ELEM_HUNGER:
                        {
                            UpdateHunger(p, frameTime, pFrame);
                            break;
                        }
                    case Magic.ELEM_SHERIFF:
                        {
                            UpdateSheriff(p, pLoc, frameTime, pFrame);

                            break;
                        }
                    case Magic.ELEM_MECH:
                        {
                            UpdateMech(p, pLoc, frameTime, pFrame);

                            break;
                        }
                    case Magic.ELEM_DARK:
                        {
                            UpdateDark(p, pLoc, frameTime, pFrame);

                            break;
                        }
                    case Magic.ELEM_DEMON:
                        {
                            UpdateDemon(p, pLoc, frameTime, pFrame);

                            break;
                        }
                    case Magic.ELEM_BOOKS:
                        {
                            UpdateBooks(p, pLoc, pFrame);

                            break;
                        }
                    case Magic.ELEM_HAZEWRAITH:
                        {
                            UpdateHaze(p, pLoc, frameTime, pFrame);

                            break;
                        }
                    case Magic.ELEM_MASKFACE:
                        {
                            UpdateMask(p, pLoc, frameTime, pFrame);

                            break;
                        }
                    case Magic.ELEM_DIVINE:
                        {
                            UpdateDivine(p, pLoc, frameTime, pFrame);

                            break;
                        }
                    case Magic.ELEM_FLESH:
                        {
                            UpdateFlesh(p, pLoc, frameTime, pFrame);

                            break;
                        }
                    case Magic.ELEM_UNDEAD:
                        {
                            UpdateUndead(p, pLoc, frameTime, pFrame);

                            break;
                        }
                    case Magic.ELEM_MUMMY:
                        {
                            UpdateMummy(p, pLoc, frameTime, pFrame);

                            break;
                        }
                    case Magic.ELEM_EARTH:
                        {
                            UpdateEarth(p, pLoc, frameTime, pFrame);

                            break;
                        }
                    case Magic.ELEM_LIT:
                    case Magic.ELEM_RED_LIT:
                    case Magic.ELEM_SKY_LIT:
                        {
                            UpdateLightning(p, pLoc, frameTime, pFrame);

                            break;
                        }
                    case Magic.ELEM_POISON:
                        {
                            UpdatePoison(p, pLoc, frameTime, pFrame);

                            break;
                        }
                    case Magic.ELEM_HAG:
                        {
                            UpdateHag(p, pLoc, frameTime, pFrame);

                            break;
                        }
                }
                // Stops sub-stepping as soon as a helper removes the particle, so it neither moves
                // nor hits again within this call.
                if (!p.exists) break;
            }
        }

        /// <summary>
        /// Flies at a constant 1800 along rotation, homes on flags at rate 10 when a target is set,
        /// leaves a trail and dies on the first hit or wall.
        /// </summary>
        private void UpdateTraitor(Particle p, float frameTime, float pFrame)
        {
            // traj is rebuilt from rotation at the start of every step, so the speed stays 1800
            // whatever HomeOnTarget does.
            p.traj = new Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation)) * 1800f;
            if (p.flags > -1)
            {
                HomeOnTarget(p, character.CharMgr.character[p.flags], frameTime, 10f);
            }
            // Spawns a trail particle whenever frame crosses a multiple of 1/30, about 30 per unit
            // of lifetime regardless of frameTime. For example, pFrame 0.500 and frame 0.483 give
            // 15 and 14, so one spawns. The same test with 10, 12, 15 or 0.8 sets other rates
            // below.
            if ((int)(p.frame * 30f) != (int)(pFrame * 30f))
            {
                ParticleManager.AddAdditiveParticle(35, p.loc, new Vector2(), 1f, p.rotation, p.flags, p.aux, p.owner);
            }
            if (ProjectMage.hit.HitManager.CheckHit(p) || character.CharCols.TestCol(p.loc, false))
            {
                p.exists = false;
            }
        }

        /// <summary>
        /// Does nothing without an owner, so the orb drifts on its spawn traj until it expires.
        /// While face is 1 the orb hovers beside its owner; after one unit it looks for a target
        /// and launches once aimed. With face 0 it is a straight shot that dies on contact.
        /// </summary>
        private void UpdateBlueheart(Particle p, float frameTime, float pFrame)
        {
            if (p.owner > -1)
            {
                if (p.face == 1)
                {
                    character.Character pChar = character.CharMgr.character[p.owner];
                    // size sets the angle of the hover point on the arc, a quarter radian per unit
                    // of size, so orbs spawned with different sizes sit at different spots.
                    float fac = p.size * 0.25f;
                    Vector2 traj = new Vector2((float)Math.Cos(fac), -(float)Math.Sin(fac));
                    // Y is negated so a positive angle lifts the point, and an owner with face 0
                    // mirrors it to negative X. The point lies 170 units out from a spot 60 above
                    // the owner's loc.
                    if (pChar.face == 0) traj.X = traj.X * -1f;
                    traj = pChar.loc + new Vector2(0f, -60f) + traj * 170f;
                    // Chases the hover point at three times the remaining gap per second. For
                    // example, 90 units away gives a speed of 270, so the orb eases in and follows
                    // its owner as the owner moves.
                    p.traj = (traj - p.loc) * 3f;
                    // Frame starts at 5, so targeting begins after one unit of hovering.
                    if (p.frame < 4f)
                    {
                        int targ = FindNearestTarget(p);
                        if (targ > -1)
                        {
                            // The return value of HomeOnTarget decides the launch: within ±0.15 of
                            // zero, the orb fires.
                            float targetFac = HomeOnTarget(p, character.CharMgr.character[targ], frameTime, 5f);
                            if (p.frame < 3f)
                            {
                                // Below frame 1 the orb stops waiting: rotation snaps to the
                                // owner's facing, and targetFac is forced to 0 so it fires this
                                // step.
                                if (p.frame < 1f)
                                {
                                    if (pChar.face == 0)
                                    {
                                        p.rotation = 0;
                                    }
                                    else
                                    {
                                        p.rotation = (float)Math.PI;
                                    }
                                    targetFac = 0;
                                }
                                if (targetFac < 0.15f && targetFac > -0.15f)
                                {
                                    sfx.Sound.PlaySnd(Sound.sfxIdx, "shinebase", p.loc, false, -1);
                                    p.rotation = p.rotation + hv.GetRandomFloat(-0.02f, 0.02f);
                                    p.face = 0;
                                    // Launches at 1800 along rotation with a small jitter; face 0
                                    // sends later steps to the straight-shot branch.
                                    p.traj = new Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation)) * 1800f;
                                    return;
                                }
                            }
                        }
                        else
                        {
                            // No target: the orb aims by the owner's facing, 0 radians for face 0
                            // and pi otherwise, and fires only once frame drops below 1.
                            if (pChar.face == 0)
                            {
                                p.rotation = 0;
                            }
                            else
                            {
                                p.rotation = (float)Math.PI;
                            }
                            if (p.frame < 1f)
                            {
                                p.face = 0;
                                p.rotation = p.rotation + hv.GetRandomFloat(-0.1f, 0.1f);
                                p.traj = new Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation)) * 1800f;
                                return;
                            }
                        }
                    }
                }
                else
                {
                    // Straight-shot phase: a trail at about 30 per unit, then the wall or hit test
                    // ends the orb with a sound.
                    if ((int)(pFrame * 30f) != (int)(p.frame * 30f))
                    {
                        ParticleManager.AddAdditiveParticle(35, p.loc, p.traj * hv.GetRandomFloat(0, 0.2f), hv.GetRandomFloat(0.5f, 1f), p.rotation, p.flags, p.aux, p.owner);
                    }
                    if (character.CharCols.TestCol(p.loc, false) || ProjectMage.hit.HitManager.CheckHit(p))
                    {
                        sfx.Sound.PlaySnd(Sound.sfxIdx, "shinebase", p.loc, false, -1);
                        p.exists = false;
                    }
                }
            }
        }

        /// <summary>
        /// Hunger rides its spawn trajectory until frame crosses 2, then bursts forward at 1000
        /// along rotation. Frame starts at 4, and with three sub-steps per call that wait is about
        /// 40 calls at frameTime 1/60. It never tests hits before the burst.
        /// </summary>
        private void UpdateHunger(Particle p, float frameTime, float pFrame)
        {
            float burstT = 2f;
            //Speed
            if (pFrame > burstT && p.frame <= burstT)
            {
                // The crossing test is true in exactly one step, so the burst sound and velocity
                // are set once.
                sfx.Sound.PlaySnd(Sound.sfxIdx, "swash", p.loc, false, -1);
                p.traj = new Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation)) * 1000f;
            }
            // From the burst on, the fang flies until it sticks; after that, grounded means stuck.
            if (p.frame <= burstT)
            {
                if (!p.grounded)
                {
                    if ((int)(p.frame * 30f) != (int)(pFrame * 30f))
                    {
                        ParticleManager.AddNormalParticle(35, p.loc, p.traj * 0.1f, hv.GetRandomFloat(0.1f, 0.2f), p.rotation, p.flags, p.aux, p.owner);
                    }
                    if (character.CharCols.TestCol(p.loc, false))
                    {
                        sfx.Sound.PlaySnd(Sound.sfxIdx, "crunch", p.loc, false, -1);
                        // On a wall the fang stops dead and starts a 0.5 wiggle, which Draw uses
                        // to scale its rotation jitter.
                        p.grounded = true;
                        p.traj = new Vector2();
                        p.size = 0.5f;
                    }
                    else if (ProjectMage.hit.HitManager.CheckHit(p))
                    {
                        p.grounded = true;
                        p.traj = new Vector2();
                        p.size = 0.5f;
                        // A character hit also sticks the fang but cuts its remaining life to 0.5,
                        // so Draw's fade-out over the last half unit starts at once.
                        p.frame = 0.5f;
                    }
                }
                else if (p.size > 0)
                {
                    // Once stuck, size counts down to zero and is clamped there, so the wiggle
                    // never goes negative.
                    p.size = p.size - frameTime;
                    if (p.size < 0) p.size = 0;
                }
            }
        }

        /// <summary>
        /// Holds while grounded until frame drops below 0.8, then flies along rotation with a
        /// rising speed, leaves a trail, and bursts into five particles on a hit or wall.
        /// </summary>
        private void UpdateMech(Particle p, Vector2 pLoc, float frameTime, float pFrame)
        {
            // While held, the bolt still drifts on its spawn traj, because Update moves it before
            // this runs.
            if (p.grounded && p.frame < 0.8f)
            {
                p.grounded = false;
            }
            if (!p.grounded)
            {
                float pSpeed = 1000f;
                if (p.frame > 0.6f)
                {
                    // Speed ramps linearly from 1000 at frame 0.8 to 2500 at 0.6 and then stays at
                    // 2500. For example, frame 0.7 gives 1000 + 0.1 * 5 * 1500 = 1750.
                    pSpeed = pSpeed + (0.8f - p.frame) * 5f * 1500f;
                }
                else
                {
                    pSpeed = 2500f;
                }

                p.traj = new Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation)) * pSpeed;
                if ((int)(p.frame * 30f) != (int)(pFrame * 30f))
                {
                    // Trail particles are spawned with size 0.
                    ParticleManager.AddAdditiveParticle(35, p.loc, new Vector2(), 0f, p.rotation, p.flags, p.aux, p.owner);
                }
                if (ProjectMage.hit.HitManager.CheckHit(p) || character.CharCols.TestCol(p.loc, false))
                {
                    for (int i = 0; i < 5; i++)
                    {
                        ParticleManager.AddAdditiveParticle(35, p.loc, hv.GetRandomVec2(-1, 1, -1, 1) * 100, 0f, p.rotation, p.flags, p.aux, p.owner);
                    }

                    p.exists = false;
                }
            }
            // Homing runs at rate 1 in every step, held or flying, whenever face holds a target
            // index.
            if (p.face > -1)
            {
                character.Character target = character.CharMgr.character[p.face];
                HomeOnTarget(p, target, frameTime, 1);
            }
        }

        /// <summary>
        /// Same hold, speed ramp and burst as UpdateMech, except that the held bolt also rises and
        /// a sound plays at the moment of release.
        /// </summary>
        private void UpdateSheriff(Particle p, Vector2 pLoc, float frameTime, float pFrame)
        {
            // Rises 100 units per second toward negative Y while held, on top of Update's move
            // along traj.
            if (p.grounded) p.loc.Y -= frameTime * 100;
            if (p.grounded && p.frame < 0.8f)
            {
                sfx.Sound.PlaySnd(Sound.sfxIdx, "shinebase", p.loc, false, -1);
                p.grounded = false;
            }
            if (!p.grounded)
            {
                float pSpeed = 1000f;
                if (p.frame > 0.6f)
                {
                    pSpeed = pSpeed + (0.8f - p.frame) * 5f * 1500f;
                }
                else
                {
                    pSpeed = 2500f;
                }

                p.traj = new Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation)) * pSpeed;
                if ((int)(p.frame * 30f) != (int)(pFrame * 30f))
                {
                    ParticleManager.AddAdditiveParticle(35, p.loc, new Vector2(), 0f, p.rotation, p.flags, p.aux, p.owner);
                }
                if (ProjectMage.hit.HitManager.CheckHit(p) || character.CharCols.TestCol(p.loc, false))
                {
                    for (int g = 0; g < 5; g++)
                    {
                        ParticleManager.AddAdditiveParticle(35, p.loc, hv.GetRandomVec2(-1, 1, -1, 1) * 100f, 0f, p.rotation, p.flags, p.aux, p.owner);
                    }
                    p.exists = false;
                }
            }
            if (p.face > -1)
            {
                character.Character target = character.CharMgr.character[p.face];
                HomeOnTarget(p, target, frameTime, 1f);
            }
        }

        /// <summary>
        /// A dark shard drifts briefly after spawning, then hangs in place until a partner particle
        /// signals release. It then flies at 2000 toward a target or along its owner's facing,
        /// leaving a refract trail and bursting on impact.
        /// </summary>
        private void UpdateDark(Particle p, Vector2 pLoc, float frameTime, float pFrame)
        {
            if (p.grounded)
            {
                // Undoes Update's move and reapplies it only while frame is above 1.8, so the
                // shard drifts for its first 0.2 of life and then holds still.
                p.loc = pLoc;
                if (p.frame > 1.8f) p.loc = p.loc + p.traj * frameTime;
                // flags, passed in at spawn, indexes a particle in list 7; if it is -1, the shard
                // never releases and expires while held.
                if (p.flags > -1)
                {
                    Particle part = ParticleManager.particleList[7].particle[p.flags];
                    // Releases once that particle is of type 33 and within 0.1 of its end.
                    if (part.type == 33 && part.frame < 0.1f)
                    {
                        // grounded and face are cleared before the owner check, so a shard with no
                        // owner is released on its spawn drift, with no homing.
                        p.grounded = false;
                        p.face = -1;
                        if (p.owner > -1)
                        {
                            int targ = -1;
                            character.Character owner = character.CharMgr.character[p.owner];
                            // An owner with active AI supplies its AI target even when that is -1,
                            // in which case the shard flies by facing. Only an owner without
                            // active AI triggers the nearest-target search.
                            if (owner.charAI.active)
                            {
                                targ = owner.charAI.targetIdx;
                            }
                            else
                            {
                                targ = FindNearestTarget(p, true);
                            }
                            if (targ > -1)
                            {
                                character.Character target = character.CharMgr.character[targ];
                                // Aims at the target's mid-height, half its shadowHeight above
                                // loc, with up to a radian of scatter; a target with no monsterIdx
                                // removes the shard.
                                if (target.monsterIdx > -1)
                                {
                                    Bestiary.monsters.MonsterDef mDef = Bestiary.monsters.MonsterCatalog.monsterDef[target.monsterIdx];
                                    p.rotation = Trig.GetAngle(target.loc + new Vector2(0, mDef.shadowHeight * -0.5f), p.loc) + hv.GetRandomFloat(-1, 1);
                                    p.face = targ;
                                }
                                else
                                {
                                    p.exists = false;
                                }
                            }
                            else
                            {
                                // No target: owner face 1 aims at pi, any other face at 0, then
                                // scatter is added.
                                if (owner.face == 1)
                                {
                                    p.rotation = (float)Math.PI;
                                }
                                else
                                {
                                    p.rotation = 0;
                                }
                                p.rotation = p.rotation + hv.GetRandomFloat(-1, 1);

                            }
                            p.traj = new Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation)) * 2000f;
                        }
                    }
                }
            }
            if (!p.grounded)
            {
                // Homing works only while frame exceeds 1, so the shard flies straight in its last
                // unit. traj is rebuilt at 2000 after homing, which fixes the speed.
                if (p.face > -1 && p.frame > 1f)
                {
                    HomeOnTarget(p, character.CharMgr.character[p.face], frameTime, 4f);
                    p.traj = new Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation)) * 2000f;
                }

                // About 15 refract trail particles per unit of lifetime.
                if ((int)(p.frame * 15f) != (int)(pFrame * 15f))
                {
                    ParticleManager.AddRefractParticle(35, p.loc, new Vector2(), hv.GetRandomFloat(0.5f, 1f), p.rotation, p.flags, p.aux, p.owner);
                }
                if (ProjectMage.hit.HitManager.CheckHit(p) || character.CharCols.TestCol(p.loc, false))
                {
                    sfx.Sound.PlaySnd(Sound.sfxIdx, "spritehit", p.loc, false, -1);
                    for (int i = 0; i < 4; i++)
                    {
                        // The four shards fly back against the motion at a tenth of its speed,
                        // plus up to 500 of scatter per axis.
                        ParticleManager.AddRefractParticle(35, p.loc, p.traj * -0.1f + hv.GetRandomVec2(-1, 1, -1, 1) * 500f, hv.GetRandomFloat(0.5f, 1f), hv.GetRandomFloat(0, (float)Trig.twoPI), p.flags, p.aux, p.owner);
                    }
                    p.exists = false;
                }
            }
        }

        /// <summary>
        /// The rune circle hardly moves. It turns rotation toward a point above its target and
        /// fires a type-31 particle along rotation as frame crosses 3, 2 and 1. The target is
        /// picked again every tenth of a frame unit from the owner's AI, with the nearest-target
        /// search as fallback.
        /// </summary>
        private void UpdateDemon(Particle p, Vector2 pLoc, float frameTime, float pFrame)
        {
            if ((int)(p.frame * 10f) != (int)(pFrame * 10f))
            {
                p.face = -1;
                if (p.owner > -1 && character.CharMgr.character[p.owner].charAI.active && character.CharMgr.character[p.owner].charAI.targetIdx > -1)
                {
                    p.face = character.CharMgr.character[p.owner].charAI.targetIdx;
                }
                if (p.face == -1)
                {
                    p.face = FindNearestTarget(p, true);
                }
            }
            // Steering happens only above 3.5, between 2.5 and 3, and between 1.5 and 2, so the
            // aim holds still for the half unit before each shot.
            if (p.frame > 3.5f || (p.frame > 2.5f && p.frame < 3f) || (p.frame > 1.5f && p.frame < 2f))
            {
                if (p.face > -1)
                {
                    character.Character target = character.CharMgr.character[p.face];
                    if (target.monsterIdx > -1)
                    {
                        Bestiary.monsters.MonsterDef mDef = Bestiary.monsters.MonsterCatalog.monsterDef[target.monsterIdx];
                        // The aim point rises 300 units above the target's mid-height for each
                        // unit of elapsed life. For example, frame 3.8 aims 60 above it and frame
                        // 1.8 aims 660 above. Rotation turns toward it at one radian per unit of
                        // frame time, with a 0.2 radian band inside which it stops turning.
                        float e = Trig.GetAngle(target.loc + new Vector2(0, mDef.shadowHeight * -0.5f - ((4f - p.frame) * 300f)), p.loc);
                        if (e > p.rotation + 0.2f) p.rotation = p.rotation + frameTime;
                        if (e < p.rotation - 0.2f) p.rotation = p.rotation - frameTime;
                    }
                    else
                    {
                        // A target that is not a monster removes the circle.
                        p.exists = false;
                    }
                }
                else
                {
                    // No target: rotation sways one way or the other depending on the parity of
                    // the 10-unit column that p.loc.X falls in.
                    if ((int)(p.loc.X / 10f) % 2 == 0)
                    {
                        p.rotation = p.rotation + frameTime;
                    }
                    else
                    {
                        p.rotation = p.rotation - frameTime;
                    }
                }
            }

            // Fires once as frame crosses each of 3, 2 and 1, three shots in all.
            if ((pFrame > 3f && p.frame <= 3f) || (pFrame > 2f && p.frame <= 2f) || (pFrame > 1f && p.frame <= 1f))
            {
                int index = ParticleManager.AddAdditiveParticle(31, p.loc, new Vector2(), 0f, p.rotation, p.flags, p.aux, p.owner);
                if (index > -1)
                {
                    sfx.Sound.PlaySnd(Sound.sfxIdx, "spritehit", p.loc, false, -1);
                    // The new particle is read from list 5 at the returned index; when the index
                    // is -1, nothing further happens. The shot gets frame 4.1 and is passed this
                    // particle through AdoptHVals.
                    ParticleManager.particleList[5].particle[index].frame = 4.1f;
                    ParticleManager.particleList[5].particle[index].AdoptHVals(p, 1);
                }
            }
        }

        /// <summary>
        /// A thrown rock under gravity: traj.Y grows by 2400 per unit of time, the rock spins by
        /// rDir, and it trails dust. It can hit only after its first unit of life (frame starts at
        /// 5) and only once; on impact it bounces up and has one unit left.
        /// </summary>
        private void UpdateEarth(Particle p, Vector2 pLoc, float frameTime, float pFrame)
        {
            p.traj.Y += 2400f * frameTime;
            p.rotation = p.rotation + p.rDir * frameTime;
            if ((int)(pFrame * 30f) != (int)(p.frame * 30f))
            {
                // Trail particles are forced to the earth element and aligned with the current
                // travel direction.
                ParticleManager.AddNormalParticle(35, p.loc, hv.GetRandomVec2(-1, 1, -1, 1) * 10f, hv.GetRandomFloat(0.9f, 1.1f), Trig.GetAngle(p.traj, new Vector2()), p.flags, Magic.ELEM_EARTH, p.owner);
            }
            if (p.frame < 4f && p.flags == 0)
            {
                if (ProjectMage.hit.HitManager.CheckHit(p) || character.CharCols.TestCol(p.loc, false))
                {
                    sfx.Sound.PlaySnd(Sound.sfxIdx, "thud", p.loc, false, -1);
                    p.flags = 1;
                    p.frame = 1;
                    // The bounce reverses the motion at a tenth of its speed and adds 200 to 600
                    // upward and up to 20 sideways. For example, traj (300, 900) becomes (-30,
                    // -90) plus that kick.
                    p.traj = -p.traj * 0.1f + hv.GetRandomVec2(-20f, 20f, -600f, -200f);
                    // Spin of up to 4 radians per unit, either way, during the last unit.
                    p.rDir = hv.GetRandomFloat(-1f, 1f) * 4f;
                }
            }
        }

        /// <summary>
        /// While armed (size at least 1), the dart homes on flags at rate 2 and flies along
        /// rotation. After a hit it is disarmed, stops, and lingers for one unit.
        /// </summary>
        private void UpdatePoison(Particle p, Vector2 pLoc, float frameTime, float pFrame)
        {
            if (p.size >= 1f)
            {
                if ((int)(p.frame * 15f) != (int)(pFrame * 15f))
                {
                    ParticleManager.AddNormalParticle(35, p.loc, new Vector2(), 0f, p.rotation, 0, Magic.ELEM_POISON, p.owner);
                }

                float pSpeed;
                if (p.flags > -1)
                {
                    character.Character target = character.CharMgr.character[p.flags];
                    if (target.exists)
                    {
                        HomeOnTarget(p, target, frameTime, 2f);
                    }
                }
                pSpeed = 1500f;

                // Speed ramps from 700 at frame 5 to 1500 at frame 4 and then stays there. For
                // example, frame 4.5 gives 1500 - 0.5 * 800 = 1100.
                if (p.frame > 4f)
                {
                    pSpeed = pSpeed - (p.frame - 4f) * 800f;
                }

                p.traj = new Vector2((float)Math.Cos(p.rotation) * pSpeed, (float)Math.Sin(p.rotation) * pSpeed);
                if (character.CharCols.TestCol(p.loc, false) || ProjectMage.hit.HitManager.CheckHit(p))
                {
                    sfx.Sound.PlaySnd(Sound.sfxIdx, "arrowhit", p.loc, false, -1);
                    for (int i = 0; i < 5; i++)
                    {
                        // Five fragments fly back with up to a fifth of the speed.
                        ParticleManager.AddNormalParticle(35, p.loc, p.traj * hv.GetRandomFloat(0, -0.2f), 1, p.rotation, p.flags, p.aux, p.owner);
                    }
                    // Disarms the dart and keeps one unit of life; the else branch below holds it
                    // still for that time.
                    p.size = 0;
                    p.frame = 1f;
                }
            }
            else p.traj = new Vector2();
        }

        /// <summary>
        /// Skulls move in pulses. Speed is 500 times a factor that grows with age up to 1.5 and is
        /// multiplied by a sine of frame mapped to 0 to 1, so the skull surges and pauses about
        /// every 0.63 of frame time. For example, at frame 3.5 the growth part is 0.5 and sin(35)
        /// is about -0.43, which gives a factor near 0.14 and a speed near 72.
        /// </summary>
        private void UpdateHag(Particle p, Vector2 pLoc, float frameTime, float pFrame)
        {
            float fac = 4f - p.frame;
            if (fac > 1.5f) fac = 1.5f;
            fac = fac * ((float)Math.Sin(p.frame * 10f) * 0.5f + 0.5f);
            if (p.flags > -1)
            {
                character.Character target = character.CharMgr.character[p.flags];
                if (target.exists)
                {
                    HomeOnTarget(p, target, frameTime, 2f);
                }
            }
            p.traj = new Vector2((float)Math.Cos(p.rotation) * 500f * fac, (float)Math.Sin(p.rotation) * 500f * fac);
            if (ProjectMage.hit.HitManager.CheckHit(p) || character.CharCols.TestCol(p.loc, false))
            {
                sfx.Sound.PlaySnd(Sound.sfxIdx, "lskullshort", p.loc, false, -1);
                for (int i = 0; i < 6; i++)
                {
                    // Six shards spread up to 1000 sideways and 1800 vertically, sized by the
                    // impact speed; for example, 600 units per second gives 0.3.
                    ParticleManager.AddAdditiveParticle(35, p.loc, hv.GetRandomVec2(-1, 1, -1, 1) * new Vector2(1000f, 1800f), p.traj.Length() * 0.0005f, p.rotation, 0, Magic.ELEM_HAG, p.owner);
                }
                p.exists = false;
            }
        }

        /// <summary>
        /// Lightning wanders: twelve times per unit of frame it turns by up to 0.35 radians, leaves
        /// a segment particle at the bend, and resets its speed to 1200. Those segments are all
        /// that shows, since Draw returns early for the lightning elements.
        /// </summary>
        private void UpdateLightning(Particle p, Vector2 pLoc, float frameTime, float pFrame)
        {
            if ((int)(p.frame * 12f) != (int)(pFrame * 12f))
            {
                p.rotation = p.rotation + hv.GetRandomFloat(-1, 1) * 0.35f;
                ParticleManager.AddAdditiveParticle(35, p.loc, new Vector2(), 0f, p.rotation, 0, p.aux, p.owner);
                p.traj = new Vector2((float)Math.Cos(p.rotation) * 1200f, (float)Math.Sin(p.rotation) * 1200f);
            }
            if (character.CharCols.TestCol(p.loc, true) || ProjectMage.hit.HitManager.CheckHit(p))
            {
                // Timer slot 2 limits the hit sound to once per 0.2, so bolts that hit close
                // together play it once.
                if (sfx.Sound.CanPlayTimerSnd(2))
                {
                    sfx.Sound.PlaySnd(Sound.sfxIdx, "zelem", p.loc, false, -1);
                    sfx.Sound.SetTimer(2, 0.2f);
                }
                p.exists = false;
            }
        }

        /// <summary>
        /// With a target in face, traj is blended toward a seek velocity aimed 30 to 90 units above
        /// the target's loc, 30 times per unit of frame. The seek speed grows from 100 at frame 4
        /// to 1000 at frame 1.
        /// </summary>
        private void UpdateMummy(Particle p, Vector2 pLoc, float frameTime, float pFrame)
        {
            if (p.face > -1)
            {
                Vector2 seek = character.CharMgr.character[p.face].loc + new Vector2(0, hv.GetRandomFloat(-30f, -90f)) - p.loc;
                seek.Normalize();
                // For example, frame 2.5 gives 100 + 1.5 * 300 = 550.
                seek = seek * (100f + (4f - p.frame) * 300f);
                // Each blend closes 3% of the gap, 2.5% below frame 2 and 2% below 1, so the mummy
                // turns more slowly as it ages.
                float blend = 0.03f;
                if (p.frame < 1f)
                {
                    blend = 0.02f;
                }
                else if (p.frame < 2f)
                {
                    blend = 0.025f;
                }
                if ((int)(p.frame * 30f) != (int)(pFrame * 30f))
                {
                    p.traj = p.traj + (seek - p.traj) * blend;
                }
            }
            if ((int)(p.frame * 30f) != (int)(pFrame * 30f))
            {
                ParticleManager.AddNormalParticle(35, p.loc, new Vector2(), 1f, 0f, p.flags, p.aux, p.owner);
            }
            // No hits during the first half unit of life, from frame 4 to 3.5.
            if (p.frame < 3.5f)
            {
                if (ProjectMage.hit.HitManager.CheckHit(p) || character.CharCols.TestCol(p.loc, false))
                {
                    for (int i = 0; i < 5; i++)
                    {
                        // Fragments fly back at a quarter to a half of the speed on each axis.
                        ParticleManager.AddNormalParticle(35, p.loc, p.traj * hv.GetRandomVec2(-0.25f, -0.5f, -0.25f, -0.5f), 0f, p.rotation, 0, p.aux, p.owner);
                    }
                    p.exists = false;
                }
            }
        }

        /// <summary>
        /// Speed grows with age up to a cap: fac is 3 - frame, at most 1.5, so speed rises from 0
        /// at spawn to 1800 once frame reaches 1.5. For example, frame 2.5 gives 600. There is no
        /// homing; the skull keeps its spawn rotation.
        /// </summary>
        private void UpdateUndead(Particle p, Vector2 pLoc, float frameTime, float pFrame)
        {
            float fac = 3f - p.frame;
            if (fac > 1.5f) fac = 1.5f;
            p.traj = new Vector2((float)Math.Cos(p.rotation) * 1200f * fac, (float)Math.Sin(p.rotation) * 1200f * fac);
            if ((int)(p.frame * 30f) != (int)(pFrame * 30f))
            {
                // Trail particle size scales with speed at 0.0005 per unit, so it is 0.9 at full
                // speed.
                ParticleManager.AddNormalParticle(35, p.loc, hv.GetRandomVec2(-1, 1, -1, 1) * new Vector2(100f, 100f), p.traj.Length() * 0.0005f, p.rotation, 0, Magic.ELEM_UNDEAD, p.owner);
            }
            if (ProjectMage.hit.HitManager.CheckHit(p) || character.CharCols.TestCol(p.loc, false))
            {
                for (int i = 0; i < 6; i++)
                {
                    ParticleManager.AddNormalParticle(35, p.loc, hv.GetRandomVec2(-1, 1, -1, 1) * new Vector2(500f, 500f), p.traj.Length() * 0.0005f, p.rotation, 0, Magic.ELEM_UNDEAD, p.owner);
                }
                p.exists = false;
            }
        }

        /// <summary>
        /// The fly swarm homes on flags at up to 300 units per second and bounces off walls.
        /// Instead of dying on a hit, it restarts a half-unit cooldown in size. It ends when frame
        /// runs out, or within half a unit of its owner disappearing.
        /// </summary>
        private void UpdateFlesh(Particle p, Vector2 pLoc, float frameTime, float pFrame)
        {
            // A loop sound plays every 1.25 units of frame, whenever frame * 0.8 crosses a whole
            // number.
            if ((int)(p.frame * 0.8f) != (int)(pFrame * 0.8f))
            {
                sfx.Sound.PlaySnd(Sound.sfxIdx, "flyloop", p.loc, false, -1);
            }
            // Speed grows from 0 to 300 over the first 1.5 units.
            float fac = 15f - p.frame;
            if (fac > 1.5f) fac = 1.5f;
            if (p.flags > -1)
            {
                character.Character target = character.CharMgr.character[p.flags];
                if (target.exists)
                {
                    HomeOnTarget(p, target, frameTime, 2f);
                }
            }
            p.traj = new Vector2((float)Math.Cos(p.rotation) * 200f * fac, (float)Math.Sin(p.rotation) * 200f * fac);
            if ((int)(p.frame * 30f) != (int)(pFrame * 30f))
            {
                ParticleManager.AddNormalParticle(35, p.loc, hv.GetRandomVec2(-1, 1, -1, 1) * new Vector2(100f, 100f), p.traj.Length() * 0.0005f, p.rotation, 0, Magic.ELEM_FLESH, p.owner);
            }
            if (p.size > 0) p.size = p.size - frameTime;
            // An owner that no longer exists caps the remaining life at 0.5, which also stops the
            // hit tests below.
            if (p.frame > 0.5f && p.owner > -1 && !character.CharMgr.character[p.owner].exists)
            {
                p.frame = 0.5f;
            }
            // Hits are tested only with the cooldown spent and more than 0.5 life left, and the
            // test comes before the wall bounce moves the particle.
            bool struck = p.size <= 0 && p.frame > 0.5f ? ProjectMage.hit.HitManager.CheckHit(p) : false;
            if (character.CharCols.TestCol(p.loc, false))
            {
                // Bounce: step back one move behind the pre-step position, reverse at half speed,
                // and turn by 90 to 270 degrees. traj is rebuilt from the new rotation on the next
                // step.
                p.loc = pLoc - p.traj * frameTime;
                p.traj = p.traj * -0.5f;
                p.rotation = p.rotation + hv.GetRandomFloat((float)Trig.halfPI, 4.712389f);
            }
            if (struck)
            {
                for (int i = 0; i < 6; i++)
                {
                    ParticleManager.AddNormalParticle(35, p.loc, hv.GetRandomVec2(-1, 1, -1, 1) * new Vector2(500f, 500f), p.traj.Length() * 0.0005f, p.rotation, 0, Magic.ELEM_FLESH, p.owner);
                }
                p.size = 0.5f;
            }
        }

        /// <summary>
        /// Holds still for its first half unit, then speeds up to 1000 over the next unit while
        /// trailing and homing on flags. If flags holds no target, it takes the owner's AI target.
        /// </summary>
        private void UpdateDivine(Particle p, Vector2 pLoc, float frameTime, float pFrame)
        {
            float pSpeed = 1000f;
            // For example, frame 3 gives 1000 * 0.5 = 500.
            if (p.frame > 3.5f)
            {
                pSpeed = 0;
            }
            else if (p.frame > 2.5f)
            {
                pSpeed = pSpeed * (3.5f - p.frame);
            }
            if ((int)(p.frame * 15f) != (int)(pFrame * 15f))
            {
                // The trail particle's size argument carries the current speed.
                ParticleManager.AddNormalParticle(35, p.loc, new Vector2(), pSpeed, p.rotation, 0, p.aux, p.owner);
            }
            if (p.flags > -1)
            {
                character.Character target = character.CharMgr.character[p.flags];
                if (target.exists)
                {
                    HomeOnTarget(p, target, frameTime, 2f);
                }
            }
            else if (p.owner > -1 && character.CharMgr.character[p.owner].exists && character.CharMgr.character[p.owner].charAI.active && character.CharMgr.character[p.owner].charAI.targetIdx > -1)
            {
                p.flags = character.CharMgr.character[p.owner].charAI.targetIdx;
            }
            p.traj = new Vector2((float)Math.Cos(p.rotation) * pSpeed, (float)Math.Sin(p.rotation) * pSpeed);
            if (character.CharCols.TestCol(p.loc, true) || ProjectMage.hit.HitManager.CheckHit(p))
            {
                sfx.Sound.PlaySnd(Sound.sfxIdx, "holyhit", p.loc, false, -1);
                for (int i = 0; i < 5; i++)
                {
                    Vector2 burst = p.traj * -1f + hv.GetRandomVec2(-500f, 500f, -500f, 500f);
                    // Each of the five bursts adds a normal particle sized and rotated by its
                    // velocity, and a type-90 additive spark at a fraction of that velocity. Each
                    // velocity is the reverse of the motion plus up to 500 of scatter per axis.
                    ParticleManager.AddNormalParticle(35, p.loc, burst, burst.Length(), Trig.GetAngle(new Vector2(), burst), p.flags, p.aux, p.owner);
                    ParticleManager.AddAdditiveParticle(90, p.loc + hv.GetRandomVec2(-1, 1, -1, 1) * 20f, burst * hv.GetRandomFloat(0.1f, 1f), hv.GetRandomFloat(0.15f, 0.3f), 0f, p.flags, p.aux, p.owner);
                }
                p.exists = false;
            }
        }

        /// <summary>
        /// Homes at rate 10 only while frame is above 4, its first 0.8 to 1 unit, and can pick up
        /// the owner's AI target during that time. Speed is 400, ramps to 1000 between frame 4 and
        /// 3.9, then stays at 1000.
        /// </summary>
        private void UpdateHaze(Particle p, Vector2 pLoc, float frameTime, float pFrame)
        {
            if (p.frame > 4f)
            {
                if (p.face > -1)
                {
                    character.Character target = character.CharMgr.character[p.face];
                    if (target.exists)
                    {
                        HomeOnTarget(p, target, frameTime, 10f);
                    }
                }
                else if (p.owner > -1 && character.CharMgr.character[p.owner].exists && character.CharMgr.character[p.owner].charAI.active && character.CharMgr.character[p.owner].charAI.targetIdx > -1)
                {
                    p.face = character.CharMgr.character[p.owner].charAI.targetIdx;
                }
            }
            float fac = 400f;
            if (p.frame < 3.9f)
            {
                fac = 1000f;
            }
            else if (p.frame < 4f)
            {
                // For example, frame 3.95 gives 400 + 0.05 * 10 * 600 = 700.
                fac = 400f + (4f - p.frame) * 10f * 600f;
            }
            p.traj = new Vector2((float)Math.Cos(p.rotation) * fac, (float)Math.Sin(p.rotation) * fac);
            if ((int)(p.frame * 30f) != (int)(pFrame * 30f))
            {
                ParticleManager.AddRefractParticle(35, p.loc, p.traj * 0.1f + hv.GetRandomVec2(-1, 1, -1, 1) * 200f, 0f, p.rotation, p.flags, p.aux, p.owner);
            }
            if (ProjectMage.hit.HitManager.CheckHit(p) || character.CharCols.TestCol(p.loc, false))
            {
                // Twelve type-32 refract particles burst out at up to 400 per axis.
                for (int i = 0; i < 12; i++)
                {
                    ParticleManager.AddRefractParticle(32, p.loc, hv.GetRandomVec2(-1, 1, -1, 1) * 400f, 0f, p.rotation, p.flags, p.aux, p.owner);
                }
                p.exists = false;
            }
        }

        /// <summary>
        /// Same homing, speed and burst rules as UpdateHaze, with additive particles in place of
        /// refract ones.
        /// </summary>
        private void UpdateMask(Particle p, Vector2 pLoc, float frameTime, float pFrame)
        {
            if (p.frame > 4f)
            {
                if (p.face > -1)
                {
                    character.Character target = character.CharMgr.character[p.face];
                    if (target.exists)
                    {
                        HomeOnTarget(p, target, frameTime, 10f);
                    }
                }
                else if (p.owner > -1 && character.CharMgr.character[p.owner].exists && character.CharMgr.character[p.owner].charAI.active && character.CharMgr.character[p.owner].charAI.targetIdx > -1)
                {
                    p.face = character.CharMgr.character[p.owner].charAI.targetIdx;
                }
            }
            float fac = 400f;
            if (p.frame < 3.9f)
            {
                fac = 1000f;
            }
            else if (p.frame < 4f)
            {
                fac = 400f + (4f - p.frame) * 10f * 600f;
            }
            p.traj = new Vector2((float)Math.Cos(p.rotation) * fac, (float)Math.Sin(p.rotation) * fac);
            if ((int)(p.frame * 30f) != (int)(pFrame * 30f))
            {
                ParticleManager.AddAdditiveParticle(35, p.loc, p.traj * 0.1f + hv.GetRandomVec2(-1, 1, -1, 1) * 200f, 0f, p.rotation, p.flags, p.aux, p.owner);
            }
            if (ProjectMage.hit.HitManager.CheckHit(p) || character.CharCols.TestCol(p.loc, false))
            {
                for (int i = 0; i < 12; i++)
                {
                    ParticleManager.AddAdditiveParticle(32, p.loc, hv.GetRandomVec2(-1, 1, -1, 1) * 400f, 0f, p.rotation, p.flags, p.aux, p.owner);
                }
                p.exists = false;
            }
        }

        /// <summary>
        /// While frame is above 1, the book circles 200 units around p.loc, which is pinned to pLoc
        /// so Update's move is undone. The orbit angle is frame + size * 2 pi, so it sweeps one
        /// radian per unit and size spaces the books around the ring. At frame 1 the book jumps to
        /// its orbit point, picks a target, and fires at 2800.
        /// </summary>
        private void UpdateBooks(Particle p, Vector2 pLoc, float pFrame)
        {
            bool struck = false;
            Vector2 oldLoc = p.loc;
            if (p.frame > 1f)
            {
                // Hit-tests at the orbit point, then puts p.loc back; Draw computes the same
                // point, so sprite and hit agree.
                oldLoc = p.loc + new Vector2((float)Math.Cos(p.frame + p.size * (float)Trig.twoPI), (float)Math.Sin(p.frame + p.size * (float)Trig.twoPI)) * 200f;
                p.loc = oldLoc;
                if (ProjectMage.hit.HitManager.CheckHit(p)) struck = true;
                p.loc = pLoc;
            }
            else if (character.CharCols.TestCol(p.loc, false) || ProjectMage.hit.HitManager.CheckHit(p))
            {
                // After launch, walls as well as characters stop the book.
                struck = true;
            }
            // The launch happens in exactly one step, as frame crosses 1.
            if (pFrame > 1f && p.frame <= 1f)
            {
                sfx.Sound.PlaySnd(Sound.sfxIdx, "biblioblast2", p.loc, false, -1);
                sfx.Sound.PlaySnd(Sound.sfxIdx, "holybolt", p.loc, false, -1);
                oldLoc = p.loc + new Vector2((float)Math.Cos(p.frame + p.size * (float)Trig.twoPI), (float)Math.Sin(p.frame + p.size * (float)Trig.twoPI)) * 200f;
                p.loc = oldLoc;
                int targ = -1;
                if (p.owner > -1)
                {
                    character.Character owner = character.CharMgr.character[p.owner];
                    // An owner with active AI decides the target; a -1 from it, or no owner, falls
                    // back to the nearest-target search.
                    if (owner.charAI.active)
                    {
                        targ = owner.charAI.targetIdx;
                    }
                }
                if (targ == -1)
                {
                    targ = FindNearestTarget(p, true);
                }
                if (targ > -1)
                {
                    character.Character target = character.CharMgr.character[targ];
                    if (target.monsterIdx > -1)
                    {
                        Bestiary.monsters.MonsterDef mDef = Bestiary.monsters.MonsterCatalog.monsterDef[target.monsterIdx];
                        // Aims at the target's mid-height; a target that is not a monster removes
                        // the book.
                        p.traj = target.loc + new Vector2(0, mDef.shadowHeight * -0.5f) - p.loc;
                    }
                    else
                    {
                        p.exists = false;
                    }
                }
                else
                {
                    // No target: a small random vector plus 100 toward +X for face above 0,
                    // otherwise toward -X.
                    p.traj = hv.GetRandomVec2(-1, 1, -1, 1) + (p.face > 0 ? new Vector2(100f, 0) : new Vector2(-100f, 0));
                }
                // Keeps the shot on the facing's side. For face above 0, an X below half of Y
                // becomes 0.4 to 0.6 of Y, so traj (50, 400) becomes about (200, 400). Face 0
                // mirrors this with negative X, and negative faces skip both branches.
                if (p.face > 0 && p.traj.X < p.traj.Y * 0.5f)
                {
                    p.traj.X = p.traj.Y * hv.GetRandomFloat(0.4f, 0.6f);
                }
                else if (p.face == 0 && p.traj.X > p.traj.Y * -0.5f)
                {
                    p.traj.X = p.traj.Y * -hv.GetRandomFloat(0.4f, 0.6f);
                }
                // Normalizing before scaling makes the launch speed 2800 whatever the aim
                // distance, and rotation then follows traj for Draw.
                p.traj.Normalize();
                p.traj = p.traj * 2800f;
                p.rotation = Trig.GetAngle(p.traj, new Vector2());
            }
            if (struck)
            {
                sfx.Sound.PlaySnd(Sound.sfxIdx, "arrowhit", p.loc, false, -1);
                for (int i = 0; i < 5; i++)
                {
                    // The burst appears at oldLoc, which is the orbit point when the book is
                    // struck while circling.
                    ParticleManager.AddNormalParticle(35, oldLoc, p.traj * hv.GetRandomFloat(0, -0.5f) + hv.GetRandomVec2(-1, 1, -1, 1) * new Vector2(300f, 300f), 1, p.rotation, p.flags, p.aux, p.owner);
                    ParticleManager.AddNormalParticle(15, oldLoc, p.traj * hv.GetRandomFloat(0, -0.75f) + hv.GetRandomVec2(-1, 1, -1, 1) * new Vector2(900f, 900f), 1, p.rotation, p.flags, p.aux, p.owner);
                }
                p.size = 0;
                p.exists = false;
            }
        }

        /// <summary>
        /// Fire, poison and mummy answer true; every other element answers false.
        /// </summary>
        public override bool IsProc(Particle p)
        {
            switch (p.aux)
            {
                case Magic.ELEM_FIRE:
                case Magic.ELEM_POISON:
                    {
                        return true;
                    }
                case Magic.ELEM_MUMMY:
                    {
                        return true;
                    }
            }
            return false;
        }


        /// <summary>
        /// Fire gives 0.5, poison and mummy 1, all others 0. The elements with a non-zero factor
        /// are the same ones IsProc reports.
        /// </summary>
        public override float GetProcFac(Particle p)
        {
            switch (p.aux)
            {
                case Magic.ELEM_FIRE:
                    {
                        return 0.5f;
                    }
                case Magic.ELEM_POISON:
                case Magic.ELEM_MUMMY:
                    {
                        return 1f;
                    }
            }
            return 0;
        }

        /// <summary>
        /// False only when the owner index points at a character with playerIdx below 0;
        /// player-owned and ownerless particles answer true.
        /// </summary>
        internal override bool IgnoreEtherealFrame(Particle p)
        {
            if (p.owner > -1 && character.CharMgr.character[p.owner].playerIdx < 0) return false;
            return true;
        }

        /// <summary>
        /// Every element asks for hit values, which PopulateHVals fills.
        /// </summary>
        public override bool NeedsHVals(Particle p)
        {
            return true;
        }

        /// <summary>
        /// Leaves hVals unchanged when the owner index is -1 or the owner no longer exists. A
        /// player owner's values come from the equipped weapon slot and are scaled down per
        /// element. A monster owner's values come from its attack power, split across damage types.
        /// </summary>
        public override void PopulateHVals(float[] hVals, Particle p)
        {
            if (p.owner > -1 && character.CharMgr.character[p.owner].exists)
            {
                character.Character pChar = character.CharMgr.character[p.owner];
                if (pChar.playerIdx > -1)
                {
                    Player pPlayer = pChar.GetPlayer();
                    pPlayer.equipment.PopulateHVals(hVals, pPlayer.equipment.GetWeaponSlotIdx(), true, true);
                    // Elements not listed keep the full weapon values. For example, books at 0.1
                    // turn a weapon value of 50 into 5.
                    float wpnFac = 1f;

                    switch (p.aux)
                    {
                        case Magic.ELEM_HUNGER:
                            {
                                wpnFac = wpnFac * 0.3f;
                                break;
                            }
                        case Magic.ELEM_BOOKS:
                            {
                                wpnFac = wpnFac * 0.1f;
                                break;
                            }
                        case Magic.ELEM_FLESH:
                            {
                                wpnFac = wpnFac * 0.2f;
                                break;
                            }
                        case Magic.ELEM_POISON:
                            {
                                wpnFac = wpnFac * 0.3f;
                                break;
                            }
                        case Magic.ELEM_SHERIFF:
                            {
                                wpnFac = wpnFac * 0.5f;
                                break;
                            }
                        case Magic.ELEM_BLUEHEART:
                            {
                                wpnFac = wpnFac * 0.3f;
                                break;
                            }
                        case Magic.ELEM_LIT:
                            {
                                wpnFac = wpnFac * 0.2f;
                                break;
                            }
                        case Magic.ELEM_RED_LIT:
                            {
                                wpnFac = wpnFac * 0.2f;
                                break;
                            }
                    }

                    // Every slot is scaled, so the factor applies equally to each damage type.
                    for (int i = 0; i < hVals.Length; i++)
                    {
                        hVals[i] = hVals[i] * wpnFac;
                    }
                }
                else
                {
                    Bestiary.monsters.MonsterDef mDef = Bestiary.monsters.MonsterCatalog.monsterDef[pChar.monsterIdx];
                    // Each case writes only its own slots, and the other slots keep whatever the
                    // array held. For example, mPower 40 gives a hag 20 dark and 20 poison, fire
                    // 60 fire, and any element without a case 40 physical.
                    float mPower = GetMonsterAttackPower(pChar, mDef);
                    switch (p.aux)
                    {
                        case Magic.ELEM_FIRE:
                            {
                                hVals[HitManager.HVAL_FIRE] = mPower * 1.5f;
                                break;
                            }
                        case Magic.ELEM_FLESH:
                            {
                                hVals[HitManager.HVAL_COLD] = mPower * 0.25f;
                                hVals[HitManager.HVAL_PHYS] = mPower * 0.25f;
                                break;
                            }
                        case Magic.ELEM_UNDEAD:
                            {
                                hVals[HitManager.HVAL_DARK] = mPower * 0.5f;
                                hVals[HitManager.HVAL_PHYS] = mPower * 0.5f;
                                break;
                            }
                        case Magic.ELEM_BOOKS:
                            {
                                hVals[HitManager.HVAL_DARK] = mPower * 0.5f;
                                hVals[HitManager.HVAL_LIGHT] = mPower * 0.5f;
                                break;
                            }
                        case Magic.ELEM_MUMMY:
                            {
                                hVals[HitManager.HVAL_DARK] = mPower * 0.65f;
                                break;
                            }
                        case Magic.ELEM_TRAITOR:
                            {
                                hVals[HitManager.HVAL_DARK] = mPower * 0.75f;
                                break;
                            }
                        case Magic.ELEM_HAG:
                            {
                                hVals[HitManager.HVAL_DARK] = mPower * 0.5f;
                                hVals[HitManager.HVAL_POISON] = mPower * 0.5f;
                                break;
                            }
                        case Magic.ELEM_DARK:
                            {
                                hVals[HitManager.HVAL_DARK] = mPower;
                                break;
                            }
                        case Magic.ELEM_POISON:
                            {
                                hVals[HitManager.HVAL_POISON] = mPower;
                                break;
                            }
                        case Magic.ELEM_LIT:
                            {
                                hVals[HitManager.HVAL_LIGHT] = mPower * 0.5f;
                                hVals[HitManager.HVAL_FIRE] = mPower * 0.5f;
                                break;
                            }
                        case Magic.ELEM_SKY_LIT:
                            {
                                hVals[HitManager.HVAL_COLD] = mPower * 0.5f;
                                hVals[HitManager.HVAL_LIGHT] = mPower * 0.5f;
                                break;
                            }
                        case Magic.ELEM_DIVINE:
                            {
                                hVals[HitManager.HVAL_LIGHT] = mPower * 0.35f;
                                break;
                            }
                        case Magic.ELEM_MECH:
                            {
                                hVals[HitManager.HVAL_PHYS] = mPower * 0.5f;
                                hVals[HitManager.HVAL_POISON] = mPower * 0.5f;
                                break;
                            }
                        default:
                            {
                                hVals[HitManager.HVAL_PHYS] = mPower;
                                break;
                            }
                    }
                }
            }
        }

        /// <summary>
        /// Flesh and hunger add their own effects: sparks on a blocked hit (block above 0), and a
        /// stab and spatter otherwise. The base gore runs afterwards for every element, these two
        /// included.
        /// </summary>
        internal override void MakeGore(Particle p, character.Character targ, HitGore hitGore, int block)
        {
            switch (p.aux)
            {
                case Magic.ELEM_FLESH:
                    {
                        if (block > 0)
                        {
                            hitGore.MakeSparks(p, targ, block);
                        }
                        else
                        {
                            hitGore.MakeStab(p.loc, hv.GetRandomVec2(-300f, 300f, -300f, 300f), p.owner, targ);
                            hitGore.MakeDeathSpatter(targ, p);
                            sfx.Sound.PlaySnd(Sound.sfxIdx, "slash", p.loc, false, -1);
                        }
                        break;
                    }
                case Magic.ELEM_HUNGER:
                    {
                        if (block > 0)
                        {
                            HitManager.hitGore.MakeSparks(p, targ, block);
                        }
                        else
                        {
                            sfx.Sound.PlaySnd(Sound.sfxIdx, "crunch", p.loc, false, -1);
                            sfx.Sound.PlaySnd(Sound.sfxIdx, "slash", p.loc, false, -1);
                            // The spatter's X opposes the direction of travel: a fang moving
                            // toward -X throws it toward +X.
                            hitGore.MakeSpatter(p.loc, hv.GetRandomVec2(0.8f, 1.4f, -1.5f, -0.5f) * new Vector2(p.traj.X < 0 ? 1 : -1, 1), p.owner, targ);
                            hitGore.MakeStab(p.loc, p.traj * 0.3f, p.owner, targ);
                            hitGore.MakeDeathSpatter(targ, p);
                        }
                        break;
                    }
            }
            base.MakeGore(p, targ, hitGore, block);
        }

        /// <summary>
        /// Computes the midwall screen position and each element's sprite, scale, tint and
        /// rotation, then draws once at the end; several elements draw themselves and return early.
        /// idx defaults to p.flags. pFrame, the value passed to Draw after the tint (the hunger
        /// case labels it fade), defaults to frame.
        /// </summary>
        public override void Draw(Particle p, float brite)
        {
            Vector2 sLoc = ScrollManager.GetScreenLoc(p.loc, (int)ScrollManager.Depth.Midwall);
            float sDepth = ScrollManager.cannedDepth[(int)ScrollManager.Depth.Midwall];
            float uAdj = 1;
            float vAdj = 1;
            float rAdj = 1;
            float gAdj = 1;
            float bAdj = 1;
            float pFrame = p.frame;
            float rot = p.rotation;
            int idx = p.flags;
            float lightSize = 0;
            float lightAdj = 0;
            switch (p.aux)
            {
                case Magic.ELEM_TRAITOR:
                    {
                        idx = 0;
                        vAdj = 0.1f;
                        rAdj = 0.4f;
                        gAdj = 0.6f;
                        bAdj = 1f;
                        pFrame = p.frame * 10f;
                        break;
                    }
                case Magic.ELEM_FIRE:
                    {
                        idx = 0;
                        rAdj = 1f;
                        gAdj = 0.8f;
                        bAdj = 0.6f;
                        vAdj = 0.1f;
                        uAdj = 0.5f;
                        pFrame = p.frame * 20f;
                        break;
                    }
                case Magic.ELEM_BLUEHEART:
                    {
                        rAdj = 0.4f;
                        gAdj = 0.4f;
                        bAdj = 1f;
                        idx = 193;
                        if (p.face == 1)
                        {
                            // While hovering, three copies spin at different rates: rot plus frame
                            // times -0.75, 0.25 and 1.25.
                            for (int i = 0; i < 3; i++)
                            {
                                ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, idx, sDepth * new Vector2(uAdj * 0.2f, vAdj), rot + p.frame * (i - 0.75f), rAdj, gAdj, bAdj, pFrame, 0.65005004f);
                            }
                            return;
                        }
                        else
                        {
                            // Once launched, the value is frame * 10 capped at 1, so it stays full
                            // until the last 0.1 of life.
                            pFrame = pFrame * 10f;
                            if (pFrame > 1f) pFrame = 1f;
                            ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, idx, sDepth * new Vector2(uAdj, vAdj) * 0.7f, rot, rAdj, gAdj, bAdj, pFrame, 0.65005004f);
                            ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, 52, sDepth * new Vector2(uAdj, vAdj * 0.175f) * 0.7f, rot + (float)Math.PI, rAdj, gAdj, bAdj, pFrame, 0.65005004f);
                            ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, 0, sDepth * new Vector2(uAdj, vAdj * 0.25f), rot + (float)Math.PI, rAdj, gAdj, bAdj, pFrame, 0.65005004f);
                            return;
                        }
                    }
                case Magic.ELEM_HUNGER:
                    {
                        uAdj = 0.6f;
                        vAdj = 0.6f;
                        idx = 208;
                        if (p.grounded)
                        {
                            idx = 209;
                        }
                        //Fade
                        if (p.frame > 3.5f)
                        {
                            // For example, frame 3.75 gives (4 - 3.75) * 2 = 0.5, and on the way
                            // out frame 0.25 also gives 0.5.
                            pFrame = (4f - p.frame) * 2f;
                        }
                        else if (p.frame > 0.5f)
                        {
                            pFrame = 1;
                        }
                        else
                        {
                            pFrame = p.frame * 2f;
                        }
                        //Wiggle
                        if (p.size > 0)
                        {
                            // Rotation jitter scales with size, so a stuck fang wiggles less as
                            // UpdateHunger counts size down.
                            rot = rot + hv.GetRandomFloat(-1, 1) * p.size;
                        }
                        //Offset
                        if (!p.grounded)
                        {
                            sLoc = ScrollManager.GetScreenLoc(p.loc + hv.GetRandomVec2(-1, 1, -1, 1) * 2f, (int)ScrollManager.Depth.Midwall);
                        }

                        if (p.face == 1)
                        {
                            ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].DrawFlipped(sLoc, idx, sDepth * new Vector2(uAdj, vAdj), rot, rAdj, gAdj, bAdj, pFrame);
                            return;
                        }
                        else
                        {
                            ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, idx, sDepth * new Vector2(uAdj, vAdj), rot + (float)Math.PI, rAdj, gAdj, bAdj, pFrame, 0.65005004f);
                            return;
                        }
                    }
                case Magic.ELEM_SHERIFF:
                    {
                        idx = 193;
                        rAdj = 0.8f;
                        gAdj = 1f;
                        bAdj = 0.9f;
                        uAdj = 0.5f;
                        vAdj = 0.5f;
                        break;
                    }
                case Magic.ELEM_MECH:
                    {
                        rAdj = 0.5f;
                        gAdj = 1f;
                        bAdj = 0.6f;
                        idx = 193;
                        pFrame = p.frame * 4f;
                        if (p.frame > p.size - 0.2f)
                        {
                            // Width ramps with how far frame has fallen below p.size, reaching
                            // full width 0.2 below it. For example, size 1 and frame 0.9 give 0.5,
                            // which the next line halves to 0.25.
                            uAdj = (p.size - p.frame) * 5f;
                        }
                        uAdj = uAdj * 0.5f;
                        break;
                    }
                case Magic.ELEM_DARK:
                    {
                        idx = 0;
                        pFrame = p.frame * 10f;
                        // A red core is drawn first, with uAdj 5 once the shard flies; the main
                        // sprite after the switch is blue with a flickering green.
                        float rAd = hv.GetRandomFloat(0.1f, 0.15f);
                        if (!p.grounded)
                        {
                            uAdj = 5f;
                        }
                        ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, idx, sDepth * new Vector2(uAdj * rAd, vAdj * rAd), rot, 1, 0, 0, pFrame, 0.65005004f);
                        uAdj = 1;
                        rAdj = 0;
                        gAdj = hv.GetRandomFloat(0.3f, 0.6f);
                        bAdj = 1;
                        break;
                    }
                case Magic.ELEM_DEMON:
                    {
                        DrawDemonRunes(p, sLoc, uAdj, vAdj, sDepth, rot);
                        return;
                    }
                case Magic.ELEM_BOOKS:
                    {
                        if (p.frame > 1f)
                        {
                            // The same orbit point UpdateBooks hit-tests, so the sprite matches
                            // where hits land.
                            sLoc = ScrollManager.GetScreenLoc(p.loc + new Vector2((float)Math.Cos(p.frame + p.size * (float)Trig.twoPI), (float)Math.Sin(p.frame + p.size * (float)Trig.twoPI)) * 200f, (int)ScrollManager.Depth.Midwall);
                        }
                        else
                        {
                            // After launch the book is drawn with uAdj 3.
                            uAdj = 3f;
                        }
                        // One of 18 book sprites, chosen by flags.
                        idx = 154 + p.flags % 18;
                        break;
                    }
                case Magic.ELEM_HAZEWRAITH:
                    {
                        // Drawn directly in yellow at half width and a quarter height of the depth
                        // scale, with frame * 10 as the value after the tint.
                        ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, (int)ScrollManager.Depth.Midwall), 0, ScrollManager.cannedDepth[(int)ScrollManager.Depth.Midwall] * new Vector2(1, 0.5f) * 0.5f, p.rotation + (float)Math.PI, 1, 1, 0, p.frame * 10, 0.65005004f);
                        return;
                    }
                case Magic.ELEM_MASKFACE:
                    {
                        // Drawn the same way as the hazewraith.
                        ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, (int)ScrollManager.Depth.Midwall), 0, ScrollManager.cannedDepth[(int)ScrollManager.Depth.Midwall] * new Vector2(1, 0.5f) * 0.5f, p.rotation + (float)Math.PI, 1, 1, 0, p.frame * 10, 0.65005004f);
                        return;
                    }
                case Magic.ELEM_DIVINE:
                    {
                        rot = 0;
                        idx = 133;
                        rAdj = 1;
                        gAdj = 1;
                        bAdj = 1;
                        sDepth = sDepth * 0.5f;
                        vAdj = vAdj * 2f;
                        // Width flickers randomly between 0.35 and 0.6.
                        uAdj = uAdj * hv.GetRandomFloat(0.35f, 0.6f);
                        if (p.frame > 3.5f)
                        {
                            // Grows in over the first half unit; at frame 3.75 both axes are half
                            // size.
                            uAdj = uAdj * (4f - p.frame) * 2;
                            vAdj = vAdj * (4f - p.frame) * 2;
                        }
                        // This draw, rotated a quarter turn, and the shared one after the switch,
                        // at rotation 0, give two crossed sprites.
                        ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, idx, sDepth * new Vector2(uAdj, vAdj), rot + (float)Math.PI / 2, rAdj, gAdj, bAdj, pFrame, 0.65005004f);
                        break;
                    }
                case Magic.ELEM_FLESH:
                    {
                        pFrame = 1;
                        // Fades in over the first 0.5 of its 15-unit life and out over the last
                        // 0.5.
                        if (p.frame > 14.5f)
                        {
                            pFrame = (15f - p.frame) * 2f;
                        }
                        if (p.frame < 0.5f)
                        {
                            pFrame = p.frame * 2f;
                        }
                        for (int i = 0; i < 2; i++)
                        {
                            // Two black sprites and three dim red ones at random size and angle,
                            // chosen afresh on each Draw call.
                            ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, (int)ScrollManager.Depth.Midwall), 107 + i, hv.GetRandomVec2(0.5f, 2f, 1f, 2f) * 0.45f, hv.GetRandomFloat(0, (float)Trig.twoPI), 0, 0, 0, pFrame, 0.65005004f);
                        }
                        for (int i = 0; i < 3; i++)
                        {
                            ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, (int)ScrollManager.Depth.Midwall), 9 + i, new Vector2(1, 1) * 1.25f, hv.GetRandomFloat(0, (float)Trig.twoPI), 0.2f, 0, 0, pFrame * 0.5f, 0.65005004f);
                        }
                        return;
                    }
                case Magic.ELEM_UNDEAD:
                    {
                        // Cycles through sprites 103, 104, 105, 105 at 20 steps per unit of frame,
                        // with the mod-4 value 3 mapped to 2.
                        int skIdx = (int)(p.frame * 20f) % 4;
                        if (skIdx == 3) skIdx = 2;
                        idx = skIdx + 103;
                        sDepth = sDepth * 0.7f;
                        // The value after the tint is frame * 5 capped at 0.65, so the skull dims
                        // only in its last 0.13.
                        pFrame = pFrame * 5f;
                        if (pFrame > 0.65f)
                        {
                            pFrame = 0.65f;
                        }
                        bAdj = 0.35f;
                        gAdj = 0.35f;
                        rAdj = 0.35f;
                        // A skull moving toward +X uses the flipped sprite; otherwise the shared
                        // draw turns it half a turn.
                        if (p.traj.X > 0)
                        {
                            ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].DrawFlipped(sLoc, idx, sDepth * new Vector2(uAdj, vAdj), rot, rAdj, gAdj, bAdj, pFrame);
                            return;
                        }
                        else
                        {
                            rot = rot + (float)Math.PI;
                        }
                        break;
                    }
                case Magic.ELEM_HAG:
                    {
                        // Same animation and flip as the undead case, with a green tint and a
                        // slightly larger depth factor.
                        int skIdx = (int)(p.frame * 20f) % 4;
                        if (skIdx == 3) skIdx = 2;
                        idx = skIdx + 103;
                        sDepth = sDepth * 0.9f;
                        pFrame = pFrame * 5f;
                        if (pFrame > 0.65f)
                        {
                            pFrame = 0.65f;
                        }
                        rAdj = 0.35f;
                        gAdj = 1f;
                        bAdj = 0.35f;
                        if (p.traj.X > 0)
                        {
                            ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].DrawFlipped(sLoc, idx, sDepth * new Vector2(uAdj, vAdj), rot, rAdj, gAdj, bAdj, pFrame);
                            return;
                        }
                        else
                        {
                            rot = rot + (float)Math.PI;
                        }
                        break;
                    }
                case Magic.ELEM_MUMMY:
                    {
                        pFrame = 1;
                        // Fades in over the first 0.1 and out over the last 0.1; two small sprites
                        // sit 32 units apart horizontally.
                        if (p.frame > 3.9f)
                        {
                            pFrame = (4 - p.frame) * 10f;
                        }
                        if (p.frame < 0.1f)
                        {
                            pFrame = p.frame * 10f;
                        }
                        for (int i = 0; i < 2; i++)
                        {
                            Vector2 sLoc2 = ScrollManager.GetScreenLoc(p.loc + new Vector2(-16f + i * 32f, 0), (int)ScrollManager.Depth.Midwall);
                            ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc2, 0, sDepth * new Vector2(uAdj, vAdj) * 0.125f, rot, 0.3f, 0.4f, 0.5f, pFrame, 0.65005004f);
                        }
                        return;
                    }
                case Magic.ELEM_EARTH:
                    {
                        idx = 67;
                        sDepth = 0.5f;
                        // Grows during its first unit: frame 4.5 gives depth 0.25, and from frame
                        // 4 on it is 0.5.
                        if (p.frame > 4f)
                        {
                            sDepth = (5f - p.frame) * 0.5f;
                        }
                        break;
                    }
                case Magic.ELEM_LIT:
                case Magic.ELEM_RED_LIT:
                case Magic.ELEM_SKY_LIT:
                    {
                        // Lightning draws nothing itself; only the trail segments from
                        // UpdateLightning show.
                        return;
                    }
                case Magic.ELEM_POISON:
                    {
                        // Green tint, half height, turned half a turn, with frame * 5 as the value
                        // after the tint.
                        rAdj = 0f;
                        bAdj = 0.1f;

                        vAdj = 0.5f;
                        rot = rot + (float)Math.PI;
                        sDepth = sDepth * 0.6f;
                        pFrame = p.frame * 5f;
                        idx = 40;
                        break;
                    }
            }

            if (lightSize > 0)
            {
                gamestate.GameSessionMgr.gameSession.mapMgr.glowMgr.Add(0, sLoc, lightSize, lightSize, lightSize, ScrollManager.cannedDepth[(int)ScrollManager.Depth.Midwall] * lightAdj, 0);
            }
            // Shared draw for every case that breaks out of the switch.
            ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, idx, sDepth * new Vector2(uAdj, vAdj), rot, rAdj, gAdj, bAdj, pFrame, 0.65005004f);
        }

        /// <summary>
        /// Mummy particles answer true; all others use the base rule.
        /// </summary>
        public override bool DestroyAfterOwnerDeath(Particle p)
        {
            int r = p.aux;
            if (r == Magic.ELEM_MUMMY)
            {
                return true;
            }
            return base.DestroyAfterOwnerDeath(p);
        }

        /// <summary>
        /// Per-element constants; elements not listed use the base value.
        /// </summary>
        public override float GetPoiseAtk(Particle p)
        {
            switch (p.aux)
            {
                case Magic.ELEM_FLESH:
                    {
                        return 2f;
                    }
                case Magic.ELEM_MECH:
                case Magic.ELEM_DARK:
                case Magic.ELEM_SHERIFF:
                case Magic.ELEM_HUNGER:
                case Magic.ELEM_BLUEHEART:
                    {
                        return 8f;
                    }
                case Magic.ELEM_BOOKS:
                    {
                        return 7f;
                    }
                case Magic.ELEM_FIRE:
                    {
                        return 18f;
                    }
                case Magic.ELEM_EARTH:
                    {
                        return 14f;
                    }
                case Magic.ELEM_HAG:
                    {
                        return 11f;
                    }
                case Magic.ELEM_LIT:
                case Magic.ELEM_RED_LIT:
                case Magic.ELEM_SKY_LIT:
                    {
                        return 12f;
                    }
                case Magic.ELEM_HAZEWRAITH:
                    {
                        return 18f;
                    }
                case Magic.ELEM_MASKFACE:
                    {
                        return 18f;
                    }
            }
            return base.GetPoiseAtk(p);
        }

        /// <summary>
        /// Draws the demon's rune circle as four rings of sprites around p.loc, each jittered by
        /// distort. Brightness fades in over the first 0.5 of life and out over the last 0.5, is
        /// scaled by 0.8, and flares as frame passes 3, 2 and 1, the moments UpdateDemon fires.
        /// </summary>
        private void DrawDemonRunes(Particle p, Vector2 sLoc, float w, float h, float size, float rotation)
        {
            float rot = p.rotation + (float)Math.PI;

            float fac = 0.5f;
            float bright = 1f;
            if (p.frame > 4.5f)
            {
                bright = (5f - p.frame) * 2f;
            }
            if (p.frame < 0.5f)
            {
                bright = p.frame * 2f;
            }
            bright = bright * 0.8f;
            float distort = 2f;
            float pFrame = p.frame;
            // Between 3.5 and 0.5, frame is mapped to its fraction shifted into 0.5 to 1.5, so
            // each whole number lands on 1. For example, 2.95 becomes 0.95 and 2.05 becomes 1.05.
            if (pFrame < 3.5f && pFrame > 0.5f)
            {
                pFrame = pFrame - (int)pFrame;
                if (pFrame < 0.5f) pFrame = pFrame + 1f;
            }
            // Within 0.1 of that point, brightness rises by up to 20% and distort rises with it.
            // For example, 0.95 gives bright 0.88 and distort 2 * (0.08 * 30 + 1) = 6.8.
            if (pFrame < 1.1f && pFrame > 0.9f)
            {
                if (pFrame > 1f)
                {
                    bright = bright * (1f + (1.1f - pFrame) * 2f);
                }
                else
                {
                    bright = bright * (1f + (pFrame - 0.9f) * 2f);
                }
                distort = distort * ((bright - 0.8f) * 30f + 1f);
            }
            // Two runes on opposite sides, 22.5 units out (45 * fac), a quarter turn from
            // rotation.
            for (int i = 0; i < 2; i++)
            {
                float offset = i * (float)Math.PI + (float)Trig.halfPI;
                sLoc = ScrollManager.GetScreenLoc(p.loc + new Vector2((float)Math.Cos(rot + offset), (float)Math.Sin(rot + offset)) * 45f * fac + hv.GetRandomVec2(-1, 1, -1, 1) * distort, (int)ScrollManager.Depth.Midwall);
                ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, 154 + (p.flags + i) % 18, new Vector2(w * 1f, h) * size * 1.1f * fac, rotation / 8f, 1, 0.8f, 0.8f, bright * hv.GetRandomFloat(0.95f, 1), 0.65005004f);
            }
            // Three sprite-52 marks at 37.5 units (75 * fac), at sevenths of a turn for i = 2 to
            // 4, plus 0.4 radians.
            for (int i = 2; i < 5; i++)
            {
                float offset = i / 7f * (float)Trig.twoPI + 0.4f;
                sLoc = ScrollManager.GetScreenLoc(p.loc + new Vector2((float)Math.Cos(rot + offset), (float)Math.Sin(rot + offset)) * 150f * fac + hv.GetRandomVec2(-1, 1, -1, 1) * distort, (int)ScrollManager.Depth.Midwall);
                ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, 52, new Vector2(w, h * 0.75f) * size * 1.5f * fac, rotation + offset, 1, 0.8f, 0.8f, bright * hv.GetRandomFloat(0.95f, 1), 0.65005004f);
            }
            // Three sprite-193 strokes a third of a turn apart at 37.5 units, and a fourth at the
            // centre.
            for (int i = 0; i < 4; i++)
            {
                float offset = i / 3f * (float)Trig.twoPI + (float)Math.PI;
                if (i == 3)
                {
                    offset = (float)Trig.halfPI;
                }
                sLoc = ScrollManager.GetScreenLoc(p.loc + new Vector2((float)Math.Cos(rot + offset), (float)Math.Sin(rot + offset)) * (i == 3 ? 0f : 75f) * fac + hv.GetRandomVec2(-1, 1, -1, 1) * distort, (int)ScrollManager.Depth.Midwall);
                ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, 193, new Vector2(w * hv.GetRandomFloat(1.9f, 1.5f), h * 0.6f) * size * 1.5f * fac, rotation + offset + (float)Trig.halfPI, 1, 0.8f, 0.8f, bright * hv.GetRandomFloat(0.95f, 1), 0.65005004f);
            }
            // Six runes every 60 degrees, starting at a 30-degree offset, at 59.5 units; their
            // sprites continue the flags sequence.
            for (int i = 0; i < 6; i++)
            {
                float offset = i / 6f * (float)Trig.twoPI + 0.5235988f;
                sLoc = ScrollManager.GetScreenLoc(p.loc + new Vector2((float)Math.Cos(rot + offset), (float)Math.Sin(rot + offset)) * 119f * fac + hv.GetRandomVec2(-1, 1, -1, 1) * distort, (int)ScrollManager.Depth.Midwall);
                ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, 154 + (i + p.flags + 2) % 18, new Vector2(w * 1f, h) * size * 0.9f * fac, (rotation + offset + (float)Trig.halfPI) / 4f, 1, 0.8f, 0.8f, bright * hv.GetRandomFloat(0.95f, 1), 0.65005004f);
            }
        }
    }
}
