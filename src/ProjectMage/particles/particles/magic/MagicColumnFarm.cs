/*
 * Runs a family of scripted spell effects, mostly columns, beams and strikes, where the particle's
 * aux code picks the behaviour in every override. Init sets each kind's starting frame, heading
 * and often a target character index in flags. Update keeps the frame from before base.Update and
 * compares it with the new one, so spawns, sounds and hit checks fire on frame thresholds rather
 * than once per game tick. Draw renders the same kinds from the current frame. PopulateHVals,
 * GetBigHit and GetPoiseAtk give the hits these particles cause their damage numbers, scaled from
 * the owning character's stats.
 */
using System;
using ProjectMage.director;
using ProjectMage.gamestate;
using ProjectMage.character;
using ProjectMage.map;
using ProjectMage.map.arena;
using ProjectMage.sfx;
using ProjectMage.player;
using ProjectMage.hit;
using ProjectMage.texturesheet;
using Bestiary.monsters;
using Common;

namespace ProjectMage.particles.particles.magic
{
    /// <summary>
    /// A single shared instance of this behaviour serves many Particle objects, so every piece of
    /// per-effect state lives on the Particle passed in (frame, flags, face, rDir, grounded), never
    /// on this class.
    /// </summary>
    public class MagicColumnFarm : BaseParticle
    {
        /// <summary>
        /// Each constant is a value of p.aux. Init, Update, Draw, PopulateHVals, GetPoiseAtk,
        /// GetBigHit and GetList all switch on it, so a new kind must be added to every switch that
        /// should handle it. An aux value with no constant here falls through to the default
        /// branches and only runs base behaviour.
        /// </summary>
        const int GROUND_FIRE = 1;
        const int STONE_ANIMATIONS = 5;
        const int GOLEM_HAMMER = 6;
        const int SKY_FIRE_TGTED = 7;
        const int DRAGON_SPEAR_TELL = 11;
        const int AIR = 13;
        const int FORCE_BUILD = 15;
        const int ELEMENTALS_FURY = 16;
        const int GLEAM = 17;
        const int MOON_LASER_SLASH = 18;
        const int EMBERS = 20;
        const int FIREFLOWER = 23;
        const int HAD_TO_PUNCTUATE = 24;
        const int SKY_FIRE = 33;
        const int OATH = 35;
        const int DAWNLIGHT = 36;
        const int SHROUD = 37;
        const int BLUEHEART = 39;
        const int DRAGON_SPEAR_TELL_RGT_FACE = 43;
        const int TRAITORS_DESCENT = 44;

        /// <summary>
        /// Copies the arguments onto the particle and gives frame a default of 1. The switch then
        /// sets each kind's real starting frame, which is its lifetime budget for the thresholds in
        /// Update and Draw, plus any kind-specific heading or target. Owner lookups are guarded by
        /// owner &gt; -1, since -1 means no owning character.
        /// </summary>
        override public void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation,
            int flags, int aux, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.aux = aux;
            p.frame = 1;
            p.owner = owner;
            switch (p.aux)
            {
                // Targets the owner's AI target if its AI is active, otherwise the nearest target,
                // and stores that character index in flags for UpdateTraitor to chase. The initial
                // push is 50 units toward the side the owner faces, where face 1 gives +X.
                case TRAITORS_DESCENT:
                    p.frame = 5;
                    if (p.owner > -1)
                    {
                        Character c = CharMgr.character[p.owner];
                        if (c.charAI.active) p.flags = c.charAI.targetIdx;
                            else p.flags = FindNearestTarget(p);
                        if (c.face == 1) p.traj = new Vector2(50, 0);
                            else p.traj = new Vector2(-50, 0);
                    }
                    break;
                case FIREFLOWER:
                    // The FIREFLOWER frame starts at 20. Draw shapes its flare from 20 down to 10
                    // and removes the particle itself once frame drops below 10.
                    p.frame = 20f;
                    break;
                case AIR:
                    p.frame = 1f;
                    break;
                case EMBERS:
                    // For EMBERS, grounded serves only as a one-shot flag. The first Update that
                    // sees it true spawns the burst and clears it.
                    p.grounded = true;
                    break;
                case OATH:
                    // The three impact sounds play once here at spawn. UpdateOath adds the visual
                    // burst later, when frame crosses 2.95.
                    Sound.PlaySnd(Sound.sfxIdx, "boom", p.loc);
                    Sound.PlaySnd(Sound.sfxIdx, "thud", p.loc);
                    Sound.PlaySnd(Sound.sfxIdx, "holyhit", p.loc);
                    p.frame = 3;
                    break;
                case BLUEHEART:
                    p.frame = 1;
                    // Keeps only the sign of the horizontal heading and drops any vertical part.
                    // The result is a flat 700-unit-per-time sweep, so a traj of (-3, 40) becomes
                    // (-700, 0).
                    if (p.traj.X < 0) p.traj = new Vector2(-1, 0);
                        else p.traj = new Vector2(1, 0);
                    p.traj *= 700f;
                    break;
                case SHROUD:
                    p.frame = 1;
                    // Sets the SHROUD face to 4, a countdown of remaining spawns. UpdateShroud
                    // decrements it after each child, so each SHROUD makes exactly four children.
                    p.face = 4;
                    break;
                case DAWNLIGHT:
                    // DAWNLIGHT starts at 1.75. UpdateDawnlight's speed ramp is built around the
                    // 1.75, 1.5 and 1.25 marks.
                    p.frame = 1.75f;
                    break;
                case GROUND_FIRE:
                    p.frame = 1.5f;
                    if (p.owner > -1)
                        p.face = CharMgr.character[p.owner].face;
                    break;
                case SKY_FIRE:
                    p.frame = 1f;
                    // SKY_FIRE falls straight along +Y at 2500 units per time. UpdateSkyLit ends
                    // it on terrain contact or on the first hit.
                    p.traj = new Vector2(0, 2500f);
                    break;
                case DRAGON_SPEAR_TELL:
                case DRAGON_SPEAR_TELL_RGT_FACE:
                    // Both spear tells start at 0.5. UpdateDragonMaskFace fires when frame crosses
                    // 0.1, and Draw uses frame * 2 as alpha, so the tell starts at full alpha and
                    // fades.
                    p.frame = 0.5f;
                    break;
                case FORCE_BUILD:
                    p.frame = 1f;
                    break;
                case GOLEM_HAMMER:
                    // Re-centres the hammer 100 units above the owner. A heading of only ±10 is
                    // kept because Update reads just its sign to decide which side the ground
                    // strikes march toward. Face 0 gives the negative direction.
                    Sound.PlaySnd(Sound.sfxIdx, "timecolumn", p.loc);
                    if (p.owner > -1)
                    {
                        Character ownerChar = CharMgr.character[p.owner];
                        p.loc = ownerChar.loc + new Vector2(0, -100f);
                        if (ownerChar.face == 0) p.traj = new Vector2(-10f, 0);
                            else p.traj = new Vector2(10f, 0);
                    }
                    break;
                // flags starts at -1 (no target) so the tracking in Update is skipped unless a
                // target is found. With an AI target, flags takes the target's ID field; otherwise
                // it takes the index returned by FindNearestTarget. In both cases the column jumps
                // to the target, and p.loc.Y is then snapped to ground even when no target or
                // owner exists.
                case ELEMENTALS_FURY:
                    p.flags = -1;
                    if (p.owner > -1 && CharMgr.character[p.owner].exists)
                    {
                        if (CharMgr.character[p.owner].charAI.active && CharMgr.character[p.owner].charAI.targetIdx > -1)
                        {
                            Character target = CharMgr.character[CharMgr.character[p.owner].charAI.targetIdx];
                            p.loc = target.loc;
                            p.flags = target.ID;
                        } else {
                            p.flags = FindNearestTarget(p);
                            if (p.flags > -1) {
                                Character target = CharMgr.character[p.flags];
                                p.loc = target.loc;
                            }
                        }
                    }
                    p.loc.Y = CharCols.GetGround(p.loc);
                    p.frame = 1.5f;
                    Sound.PlaySnd(Sound.sfxIdx, "magicdartbuild15", p.loc);
                    break;
                case HAD_TO_PUNCTUATE:
                    p.frame = 1f;
                    break;
                case MOON_LASER_SLASH:
                    Sound.PlaySnd(Sound.sfxIdx, "lowlaser", p.loc);
                    // MOON_LASER_SLASH runs from frame 5. A zero heading gets a random one so that
                    // GetAngle has a direction to turn into rotation, which then drives the beam's
                    // orientation and travel.
                    p.frame = 5f;
                    if (p.traj.X == 0 && p.traj.Y == 0)
                        p.traj = hv.GetRandomVec2(-1, 1, -1, 1);
                    p.rotation = Trig.GetAngle(p.traj, new Vector2());
                    break;
                case SKY_FIRE_TGTED:
                    p.frame = 2f;
                    // Prefers the nearest target and falls back to the owner's AI target only when
                    // none is found. This is the opposite order from TRAITORS_DESCENT and
                    // ELEMENTALS_FURY.
                    p.flags = FindNearestTarget(p);
                    if (p.flags == -1 && p.owner > -1 && CharMgr.character[p.owner].exists)
                    {
                        Character ownerChar = CharMgr.character[p.owner];
                        if (ownerChar.charAI.active && ownerChar.charAI.targetIdx > -1)
                            p.flags = ownerChar.charAI.targetIdx;
                    }
                    break;
                case GLEAM:
                    // GLEAM lives 10 frame units. rDir picks a random spin direction of ±0.5
                    // radians per time unit, and Update adds it to rotation.
                    p.frame = 10;
                    if (hv.CoinToss(0.5f))
                        p.rDir = 0.5f;
                    else p.rDir = -0.5f;

                    int target1 = FindNearestTarget(p);
                    if (target1 == -1 && p.owner > -1 && CharMgr.character[p.owner].exists
                        && CharMgr.character[p.owner].charAI.active &&
                        CharMgr.character[p.owner].charAI.targetIdx > -1)
                        target1 = CharMgr.character[p.owner].charAI.targetIdx;
                    // Places the gleam 400 to 600 units above (negative Y) a target, with ±120
                    // horizontal jitter. With no target the spawn location is kept.
                    if (target1 > -1)
                        p.loc = CharMgr.character[target1].loc +
                            hv.GetRandomVec2(-120f, 120f, -600f, -400f);
                    p.traj = hv.GetRandomVec2(-50f, 50f, -10f, 10f);
                    break;
                case STONE_ANIMATIONS:
                    p.frame = 1f;
                    break;

                default:
                    break;
            }
            // base.Init receives the original arguments, not the p.loc, p.traj, p.flags or p.frame
            // values that the switch may have changed.
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        /// <summary>
        /// pFrame keeps frame from before base.Update. Most branches test either (int)(frame * N)
        /// != (int)(pFrame * N), which is true once each time frame crosses a multiple of 1/N (for
        /// example 0.81 to 0.79 with N = 5 gives 4 and 3), or pFrame &gt; T &amp;&amp; frame &lt;=
        /// T for a one-time event at T. This keeps spawn rates tied to elapsed frame rather than to
        /// the tick rate.
        /// </summary>
        override public void Update(Particle p, float frameTime)
        {
            float pFrame = p.frame;

            base.Update(p, frameTime);
            // Kind-specific work only runs while the particle still exists after base.Update. The
            // else branch below handles kinds that react to their own expiry.
            if (p.exists == true)
            {
                switch (p.aux)
                {
                    case TRAITORS_DESCENT:
                        UpdateTraitor(p, frameTime, pFrame);
                        break;
                    case FIREFLOWER:
                        UpdateRedFire(p, frameTime, pFrame);
                        break;

                    case AIR:
                        UpdateAir(p, frameTime, pFrame);
                        break;

                    case EMBERS:
                        // Runs once because grounded is cleared at the end. It makes one refract
                        // particle with frame forced to 0, then two mirrored fans (f = 0 and 1) of
                        // five particles each. The fans sit 400 units out at angles -0.8 to 0.8
                        // radians in 0.4 steps and are pushed outward at random speeds up to 200.
                        if (p.grounded == true)
                        {
                            int k = ParticleManager.AddRefractParticle(23,
                                p.loc, new Vector2(), 0, 0, p.flags, p.aux, p.owner);
                            if (k > -1)
                                ParticleManager.particleList[7].
                                    particle[k].frame = 0;
                            for (int f = 0; f < 2; f++)
                            {
                                // gHold carries the index of the previous fan particle. Each later
                                // particle stores it in face and gets frame 7 + g * 0.1, linking
                                // the fan into a chain. Because gHold is overwritten even with -1,
                                // a failed add leaves the next particle unlinked.
                                int gHold = -1;
                                for (int g = 0; g < 5; g++)
                                {
                                    Vector2 dir = new Vector2(
                                        (float)Math.Cos(g * 0.4f - 0.8f),
                                        (float)Math.Sin(g * 0.4f - 0.8f));
                                    if (f == 1) dir.X = -dir.X;
                                    k = ParticleManager.AddRefractParticle(
                                        89,
                                        p.loc + dir * 400, new Vector2(), 0, 0, 0, p.aux, p.owner);
                                    if (k > -1)
                                    {
                                        Particle g0 = ParticleManager.particleList[7].
                                            particle[k];
                                        g0.traj = dir * hv.GetRandomFloat(0, 200);
                                        if (gHold > -1)
                                        {
                                            g0.face = gHold;
                                            g0.frame = 7 + g * 0.1f;
                                        }
                                    }
                                    gHold = k;
                                }
                            }
                            p.grounded = false;
                        }
                        break;

                    case OATH:
                        UpdateOath(p, frameTime, pFrame);
                        break;

                    case BLUEHEART:
                        UpdateBlueheart(p, frameTime, pFrame);
                        break;
                    case SHROUD:
                        UpdateShroud(p, frameTime, pFrame);
                        break;
                    case DAWNLIGHT:

                        // Advances DAWNLIGHT in up to 12 sub-steps per update. The first uses the
                        // frame already stepped by base.Update, and each later pass subtracts
                        // frameTime itself, so it spends about 12 times frameTime of frame per
                        // update. On the last pass nothing is stepped, and reaching zero ends the
                        // loop early.
                        for (int j = 0, jEnd = 12; j < jEnd; j++)
                        {
                            UpdateDawnlight(p, frameTime, pFrame);
                            if (j < jEnd - 1)
                            {
                                pFrame = p.frame;
                                p.frame -= frameTime;
                                if (p.frame <= 0)
                                    p.exists = false;
                            }
                            if (p.exists == false) break;
                        }
                        break;

                    case GROUND_FIRE:
                        UpdateFire(p, frameTime, pFrame);
                        break;
                    case SKY_FIRE:
                        UpdateSkyLit(p, frameTime, pFrame);
                        break;

                    case DRAGON_SPEAR_TELL:
                    case DRAGON_SPEAR_TELL_RGT_FACE:
                        UpdateDragonMaskFace(p, frameTime, pFrame);
                        break;
                    case FORCE_BUILD:
                        UpdateForce(p, frameTime, pFrame);
                        break;

                    case GOLEM_HAMMER:
                        // GOLEM_HAMMER starts at the default frame of 1 and spawns a ground strike
                        // at each 0.2 boundary while frame > 0.5. The strike's horizontal offset
                        // is (1.15 - frame) * 2000 in the heading's direction, so crossings near
                        // 1.0, 0.8 and 0.6 land about 300, 700 and 1100 units out, each snapped to
                        // ground. A player-owned hammer removes itself after its first strike.
                        if ((int)(p.frame * 5) != (int)(pFrame * 5))
                        {
                            if (p.frame > 0.5f)
                            {
                                Vector2 loc1 = p.loc + new Vector2((p.traj.X > 0 ? 1 : -1) *
                                    (1.15f - p.frame) * 2000f,
                                    -500f);
                                loc1.Y = CharCols.GetGround(loc1);
                                ParticleManager.AddRefractParticle(89,
                                    loc1, new Vector2(), 0, 0, p.flags, p.aux, p.owner);
                                if (p.owner > -1 && CharMgr.character[p.owner].playerIdx > -1)
                                    p.exists = false;
                            }
                        }
                        break;

                    case STONE_ANIMATIONS:
                        // Drops debris at each 1/25 boundary once frame is below 0.95. The debris
                        // is scattered within ±50 of a point 50 units below the particle and
                        // drifts slowly along +Y.
                        if (p.frame < 0.95f && (int)(p.frame * 25) != (int)(pFrame * 25))
                        {
                            ParticleManager.AddBackNormalParticle(35,
                            p.loc + hv.GetRandomVec2(-1, 1, -1, 1) * 50f +
                            new Vector2(0, 50f),
                            new Vector2(0, 1f),
                            hv.GetRandomFloat(0.2f, 0.4f),
                            (float)(Math.PI / 2), p.flags, p.aux, p.owner);
                        }
                        break;

                    case SKY_FIRE_TGTED:
                        // At each 0.2 boundary over the 2-unit life, about ten in all, the column
                        // re-centres on the tracked character if there is one. It then drops a
                        // strike up to 600 units to either side and up to 100 units above.
                        // AdoptHVals copies this particle's damage values onto the strike so its
                        // hits use the same numbers.
                        if ((int)(p.frame * 5) != (int)(pFrame * 5))
                        {
                            if (p.flags > -1)
                                p.loc = CharMgr.character[p.flags].loc;
                            Vector2 loc2 = p.loc + hv.GetRandomVec2(-600f, 600f, -100f, 0);
                            int pNew = ParticleManager.AddNormalParticle(
                                89, loc2,
                                new Vector2(), 0, 0, p.flags, p.aux, p.owner);
                            if (pNew > -1)
                                ParticleManager.particleList[4].particle[pNew].AdoptHVals(p, 1);
                        }
                        break;
                    case MOON_LASER_SLASH:
                        // Three phases by frame. Above 4 the beam grows from length 0 to 1 in
                        // place. From 4 to 1 it slides along its rotation at 200 units per time.
                        // Below 1 it shrinks back to nothing. Draw repeats this same phase logic.
                        float size = 0;
                        if (p.frame > 4f)
                        {
                            p.traj = new Vector2();
                            size = 5f - p.frame;
                        } else if (p.frame > 1f)
                        {
                            p.traj = new Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation)) * 200f;
                            size = 1f;
                        } else
                        {
                            p.traj = new Vector2();
                            size = p.frame;
                        }
                        if ((int)(pFrame * 2) != (int)(p.frame * 2))
                            Sound.PlaySnd(Sound.sfxIdx, "laserloop", p.loc);
                        // Work at each 1/60 boundary: the first loop puts one particle at each end
                        // of the beam, which lies perpendicular to rotation at a half-length of
                        // size * 300. Another particle then appears at a random point between the
                        // two ends.
                        if ((int)(pFrame * 60) != (int)(p.frame * 60))
                        {
                            for (int i = 0; i < 2; i++)
                            {
                                float rotIncr = (i - 0.5f) * 2;
                                Vector2 end1 = p.loc + new Vector2((float)Math.Cos(p.rotation + (float)Math.PI / 2 * rotIncr),
                                    (float)Math.Sin(p.rotation + (float)Math.PI / 2 * rotIncr))
                                    * size * 300f;
                                ParticleManager.AddNormalParticle(
                                    89,
                                    end1, new Vector2(), 0, p.rotation,
                                    p.flags, p.aux, p.owner);
                            }
                            Vector2 end2 = p.loc + new Vector2((float)Math.Cos(p.rotation + (float)Math.PI / 2),
                                    (float)Math.Sin(p.rotation + (float)Math.PI / 2))
                                    * size * 300f;
                            Vector2 end3 = p.loc + new Vector2((float)Math.Cos(p.rotation + -(float)Math.PI / 2),
                                    (float)Math.Sin(p.rotation + -(float)Math.PI / 2))
                                    * size * 300f;
                            ParticleManager.AddAdditiveParticle(
                                90,
                                end2 + (end3 - end2) * hv.GetRandomFloat(0, 1),
                                p.traj * hv.GetRandomFloat(0.5f, 1f),
                                0, 0, p.flags, p.aux, p.owner);
                            // Once frame is under 4.5, hit tests are made at 10 evenly spaced
                            // points from one end of the beam to the other. CheckHit reads p.loc,
                            // so loc is moved temporarily and restored afterwards; skipping the
                            // restore would leave the particle at the far end.
                            if (p.frame < 4.5f)
                            {
                                Vector2 loc = p.loc;
                                for (int i = 0; i < 10; i++)
                                {
                                    float val = i / 9f;
                                    p.loc = end2 + (end3 - end2) * val;
                                    HitManager.CheckHit(p);
                                }
                                p.loc = loc;
                            }
                        }
                        break;
                    case HAD_TO_PUNCTUATE:
                        // Sprays particles only during the first 0.15 of frame. The owner's face
                        // turns into a sideways bias of (face - 0.5) * 3, so face 0 gives -1.5 and
                        // face 1 gives +1.5 on top of the random unit velocity.
                        if (p.frame > 0.85f && (int)(p.frame * 60) != (int)(pFrame * 60))
                        {
                            Vector2 dir = new Vector2();
                            if (p.owner > -1 && CharMgr.character[p.owner].exists)
                                dir.X = (CharMgr.character[p.owner].face - 0.5f) * 3;
                            ParticleManager.AddNormalParticle(27,
                                p.loc,
                                hv.GetRandomVec2(-1, 1, -1, 1) + dir, 0,
                            hv.GetRandomFloat(0, (float)(Math.PI * 2)),
                            0, p.aux, p.owner);
                        }
                        break;
                    case ELEMENTALS_FURY:
                        // From 1.5 down to 0.5 frame, sparks rise at each 0.1 boundary. For the
                        // first half-unit (frame > 1) the column follows the tracked character,
                        // taking ground measured from 100 units above it so the target's own
                        // position sets the column's footing.
                        if (p.frame > 0.5f && (int)(pFrame * 10) != (int)(p.frame * 10))
                            ParticleManager.AddAdditiveParticle(90, p.loc +
                                hv.GetRandomVec2(-40f, 40f,
                                -300f, -10f), hv.GetRandomVec2(
                                -1f, 1f,
                                -100f, -50f),
                                hv.GetRandomFloat(0.15f, 0.3f), 0, 0,
                                p.aux, p.owner);
                        if (p.frame > 1f && p.flags > -1)
                        {
                            p.loc = CharMgr.character[p.flags].loc;
                            p.loc.Y = CharCols.GetGround(p.loc + new Vector2(0, -100));
                        }
                        // The strike happens once, as frame crosses 0.5. It makes 32 rows of
                        // particles spaced 32 units apart, starting 48 units up with two layers
                        // per row, then 64 hit tests. The hit tests alternate between ±80 and ∓9
                        // horizontally and climb in 48-unit steps from 4 to 1492 units above the
                        // base. loc is restored afterwards because CheckHit reads p.loc.
                        if (pFrame > 0.5f && p.frame <= 0.5f)
                        {
                            Sound.PlaySnd(Sound.sfxIdx, "holyhit", p.loc);
                            Sound.PlaySnd(Sound.sfxIdx, "blast", p.loc);
                            QuakeManager.SetQuake(0.5f, p.loc + new Vector2(0, -100));
                            BlastMgr.SetBlast(p.loc,0.25f,0.25f);
                            for (int i = 0; i < 32; i++)
                            {
                                for (int j = 0; j < 2; j++)
                                {
                                    ParticleManager.AddParticle(
                                        j == 0 ? 5 : 2
                                        ,
                                        89,
                                        p.loc +
                                        hv.GetRandomVec2(-50f,
                                        50f,
                                        -20f,
                                        20f)
                                        + new Vector2(0, -48f +
                                        -32f * i),
                                        hv.GetRandomVec2(-1200f,
                                        1200f,
                                        -10f,
                                        10f),
                                        1f, 0,
                                        0,
                                        p.aux, p.owner);
                                }
                            }
                            Vector2 loc = p.loc;
                            for (int i = 0; i < 32; i++)
                            {
                                p.loc = loc + new Vector2(((i % 2) - 0.5f) * 160f,
                                i * -48f - 4f);
                                HitManager.CheckHit(p);
                                p.loc = loc + new Vector2(((i % 2) - 0.5f) * -18f,
                                i * -48f - 4f);
                                HitManager.CheckHit(p);
                            }
                            p.loc = loc;
                        }
                        break;
                    case GLEAM:
                        // The three beams sweep at rDir radians per unit time. The laser sounds
                        // start as frame crosses 8, and beams are active only while frame is
                        // between 2 and 8.
                        p.rotation += p.rDir * frameTime;
                        if (pFrame >= 8f && p.frame < 8f)
                        {
                            Sound.PlaySnd(Sound.sfxIdx, "laserstart", p.loc);
                            Sound.PlaySnd(Sound.sfxIdx, "basslaser", p.loc);
                        }
                        if (p.frame < 8f && p.frame > 2f)
                        {
                            if ((int)(pFrame * 2) != (int)(p.frame * 2))
                            {
                                Sound.PlaySnd(Sound.sfxIdx, "laserloop", p.loc);
                                Sound.PlaySnd(Sound.sfxIdx, "bassloop", p.loc);
                            }
                            if ((int)(pFrame * 30) != (int)(p.frame * 30))
                            {
                                // Three beams spaced 120° apart each march up to 32 steps of 64
                                // units, 2048 units in all. A step that lands in terrain spawns an
                                // impact particle and breaks before its hit check. Each other step
                                // has a 10% chance of a sparkle and then a hit test at that point,
                                // with p.loc restored after each test.
                                for (int i = 0; i < 3; i++)
                                {
                                    float dir = p.rotation + i / 3f * (float)(Math.PI * 2);
                                    Vector2 dirVec = new Vector2((float)Math.Cos(dir), (float)Math.Sin(dir));
                                    Vector2 loc = p.loc;
                                    for (int j = 0; j < 32; j++)
                                    {
                                        loc += dirVec * 64f;
                                        if (CharCols.TestCol(loc, false))
                                        {
                                            ParticleManager.AddAdditiveParticle(28,
                                                loc - dirVec * hv.GetRandomFloat(0,
                                                64f), p.traj, 0,
                                                dir, p.flags, p.aux, p.owner);
                                            break;
                                        }
                                        else
                                        {
                                            if (hv.CoinToss(0.1f))
                                            {
                                                ParticleManager.AddAdditiveParticle(28,
                                                loc, p.traj, 0,
                                                dir, p.flags, p.aux, p.owner);
                                            }
                                        }
                                        Vector2 loc2 = p.loc;
                                        p.loc = loc;
                                        HitManager.CheckHit(p);
                                        p.loc = loc2;
                                    }
                                }
                            }
                        }
                        break;
                }
            } else
            {
                // Reached when base.Update has just ended the particle. Only STONE_ANIMATIONS
                // reacts: it sets exists back to true while its death burst is spawned, then
                // clears it again.
                switch (p.aux)
                {
                    case STONE_ANIMATIONS:
                        Sound.PlaySnd(Sound.sfxIdx, "shot", p.loc);
                        Sound.PlaySnd(Sound.sfxIdx, "explode", p.loc);
                        BlastMgr.SetBlast(p.loc, 1f, 0.5f);
                        QuakeManager.SetQuake(1f, p.loc);
                        p.exists = true;
                        // Throws 24 shards in random directions at speeds of 600 to 1200. Each
                        // shard that is added inherits this particle's damage values through
                        // AdoptHVals with a factor of 1.5.
                        for (int i = 0; i < 24; i++)
                        {
                            float angle = hv.GetRandomFloat(0, (float)(Math.PI * 2));
                            float size = hv.GetRandomFloat(600f, 1200f);
                            int pNew;
                            pNew = ParticleManager.AddNormalParticle(
                                24,
                                p.loc,
                                new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle))
                                * size,
                                1, angle, p.flags, p.aux, p.owner);
                            if (pNew > -1)
                                ParticleManager.particleList[4]
                                    .particle[pNew].AdoptHVals(p,
                                    1.5f);
                        }
                        p.exists = false;
                        break;
                }
            }
        }

        /// <summary>
        /// Each 1/30 boundary above frame 1, steers toward a point lifted by the target monster's
        /// shadowHeight. The pull is capped at 500, and the blend keeps 8/9 of the old heading, so
        /// a traj of (50, 0) with a full pull of (500, 0) becomes (100, 0). Being within 60 units
        /// or inside terrain drops frame to 2, which triggers the burst early. Below frame 3 the
        /// pull is zero, so the heading decays.
        /// </summary>
        void UpdateTraitor(Particle p, float frameTime, float pFrame)
        {
            if (p.flags > -1)
            {
                Character target = CharMgr.character[p.flags];
                if (p.frame > 1f && (int)(p.frame * 30) != (int)(pFrame * 30))
                {
                    MonsterDef targetDef = MonsterCatalog.monsterDef[target.monsterIdx];
                    Vector2 dir = target.loc - new Vector2(0f, targetDef.shadowHeight * 1f) - p.loc;
                    float size = dir.Length();
                    if (size > 500f) size = 500f;
                    if (size < 60 || CharCols.TestCol(p.loc, false))
                    {
                        if (pFrame > 2)
                            p.frame = 2;
                    }
                    if (p.frame < 3)
                        size = 0;
                    dir.Normalize();
                    dir *= size;
                    p.traj = (p.traj * 8 + dir) / 9;
                }
            }
            // At or below frame 2 the descent stops. Crossing 2 fires the burst: ten particles
            // along each axis at speeds of -4500 to 4500 in steps of 1000, each taking this
            // particle's damage values. frame then jumps to 1, which Draw uses as its fade-out
            // window.
            if (p.frame <= 2) p.traj = new Vector2();
            if (pFrame > 2 && p.frame <= 2)
            {
                Sound.PlaySnd(Sound.sfxIdx, "zexlight", p.loc);

                for (int i = 0; i < 10; i++)
                {
                    int index = ParticleManager.AddAdditiveParticle(89, p.loc,
                        new Vector2(0, (i - 4.5f) * 1000f),
                        1, 0, p.flags, p.aux, p.owner);
                    if (index > -1)
                        ParticleManager.particleList[5].particle[index].AdoptHVals(p, 1);
                    index = ParticleManager.AddAdditiveParticle(89, p.loc,
                        new Vector2((i - 4.5f) * 1000f, 0),
                        1, 0, p.flags, p.aux, p.owner);
                    if (index > -1)
                        ParticleManager.particleList[5].particle[index].AdoptHVals(p, 1);
                }
                p.frame = 1f;
            }
        }
        void UpdateRedFire(Particle p, float frameTime, float pFrame)
        {
            // Quake and blast are reapplied on every update for as long as the flower exists, not
            // just once.
            QuakeManager.SetQuake(1.0f, p.loc);
            BlastMgr.SetBlast(p.loc, 1f, 1f);
            if (p.frame > 15f && (int)(p.frame * 2) != (int)(pFrame * 2))
            {

                Vector2 pos = p.loc;
                // The firestorm sound's position is clamped to within 300 units of the scroll
                // position, so it stays near the camera while the effect is far away.
                if (pos.X < ScrollManager.scroll.X - 300f)
                {
                    pos.X = ScrollManager.scroll.X - 300f;
                }

                if (pos.X > ScrollManager.scroll.X + 300f)
                {
                    pos.X = ScrollManager.scroll.X + 300f;
                }

                Sound.PlaySnd(Sound.sfxIdx, "firestorm", pos);
            }
            if (p.frame > 15 && (int)(p.frame * 10) != (int)(pFrame * 10))
            {
                float angle = hv.GetRandomFloat(5.2831855f, 4.141593f);
                Vector2 traj = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * 2000f;
                ParticleManager.AddBackAdditiveParticle(28,
                    p.loc + hv.GetRandomVec2(-300f, 300f,
                    -300f, -100f),
                    traj, 0, angle, p.flags, p.aux, p.owner);
            }
            // While frame is below 17, streaks fall at 2800 from a band 800 to 900 units above the
            // scroll position, spread 700 units to either side. They are tied to the camera, not
            // to the effect's location.
            if (p.frame < 17 && (int)(p.frame * 10) != (int)(pFrame * 10))
            {
                float angle = hv.GetRandomFloat(1.5f, 1.6415927f);
                Vector2 traj = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * 2800f;
                ParticleManager.AddBackAdditiveParticle(28,
                    hv.GetRandomVec2(ScrollManager.scroll.X - 700f, 
                    ScrollManager.scroll.X + 700f,
                    ScrollManager.scroll.Y - 900f,
                    ScrollManager.scroll.Y - 800f),
                    traj,
                    0, angle, p.flags, p.aux, p.owner);
            }
            if ((int)(p.frame * 30) != (int)(pFrame * 30))
            {
                Vector2 loc = p.loc;
                // dval grows as frame falls from 20, widening the spawn band. At frame 18, dval is
                // 2 and the X offset is drawn between -600 and 302.
                float dval = 20f - p.frame;
                loc += hv.GetRandomVec2(dval * -300f,
                    dval + 300f, 0, 50f);
                ParticleManager.AddAdditiveParticle(89,
                    loc, new Vector2(), 0, 0, p.flags, p.aux, p.owner);
            }
        }
        /// <summary>
        /// A one-shot emitter that plays its sound, spawns four type-31 particles and removes
        /// itself in its first update. The offsets step 10 units apart from -75 to -45. Horizontal
        /// speed spread is sin((i + 3) / 12 * π) * 400: about 283 for i = 0, rising to 400 at i =
        /// 3. Each child gets AIR as aux, a copy of the damage values and up to 0.5 less frame.
        /// </summary>
        void UpdateAir(Particle p, float frameTime, float pFrame)
        {
            Sound.PlaySnd(Sound.sfxIdx, "windblast", p.loc);
            for (int i = 0; i < 4; i++)
            {
                float mulx = (float)Math.Sin((i + 3) / 12f * (float)Math.PI) *
                    400f;
                int pNew = ParticleManager.AddAdditiveParticle(31,
                    p.loc + hv.GetRandomVec2(-10f, 10f,
                    -10f, 10f) +
                    new Vector2(0, (i - 7.5f) / 10 * 100f),
                    hv.GetRandomVec2(-mulx, mulx, -10f,
                    10f), 1, (float)Math.PI / 2, 0, AIR, p.owner);
                if (pNew > -1)
                {
                    ParticleManager.particleList[5]
                        .particle[pNew].AdoptHVals(p, 1);
                    ParticleManager.particleList[5]
                        .particle[pNew].frame -= hv.GetRandomFloat(
                        0,
                        0.5f);
                }
            }
            p.exists = false;
        }
        /// <summary>
        /// Takes seven passes per update. Every pass after the first calls base.Update again, so
        /// OATH advances its base state seven times per game update, and each pass re-checks the
        /// thresholds against the frame it just left. Passes after the particle expires do nothing.
        /// </summary>
        void UpdateOath(Particle p, float frameTime, float pFrame)
        {
            for(int j=0,jEnd=7;j<jEnd;j++)
            {
                if (j > 0)
                {
                    pFrame = p.frame;
                    base.Update(p, frameTime);
                }
                if (p.exists == true)
                {
                    if (pFrame > 2.95f &&
                        p.frame <= 2.95f)
                    {
                        BlastMgr.SetBlast(p.loc + new Vector2(0, -100), 1f, 1f);
                        QuakeManager.SetQuake(0.5f, p.loc);
                    }
                    if (p.frame > 1.5f && (int)(p.frame * 30) != (int)(pFrame * 30))
                    {
                        // The spawn area grows as frame falls from 3. At frame 2 the range is
                        // (160, 500). x is uniform in [-1, 1], and y is cut by 1 - |x|, so spawns
                        // thin out toward the sides into a peaked shape above the base.
                        Vector2 range = new Vector2(0.8f,
                            2.5f) *(3f - p.frame) *
                            200f;
                        for (int i = 0; i < 2; i++)
                        {
                            float x = hv.GetRandomFloat(-1, 1);
                            float y = hv.GetRandomFloat(-1, -0.5f);
                            if (x < 0) y *= 1 + x;
                            else y *= 1 - x;

                            ParticleManager.AddAdditiveParticle(89,
                                new Vector2(x, y) * range + p.loc,
                                hv.GetRandomVec2(-1f,
                                1f, -100f,
                                -50f),
                                0, 0, p.flags,
                                p.aux, p.owner);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Nine passes per update. After the first, each pass moves the particle by traj *
        /// frameTime and subtracts frameTime from frame itself, so BLUEHEART covers about nine
        /// times the distance and lifetime per update. Trail spawns shrink in spread as frame
        /// falls.
        /// </summary>
        void UpdateBlueheart(Particle p, float frameTime, float pFrame)
        {
            for (int i = 0, iEnd = 9; i < iEnd; i++)
            {
                if (i > 0)
                {
                    pFrame = p.frame;
                    p.loc += p.traj * frameTime;
                    p.frame -= frameTime;
                    if (p.frame <= 0)
                    {
                        p.exists = false;
                        break;
                    }
                }
                if ((int)(p.frame * 30) != (int)(pFrame * 30))
                {
                    ParticleManager.AddAdditiveParticle(89,
                        p.loc + hv.GetRandomVec2(-10f,
                        10f, -100f,
                        100f) * p.frame,
                        p.traj, 1, 0, p.flags, p.aux, p.owner);
                }
            }
        }
        /// <summary>
        /// Spawns when face &gt; 0 at a 1/30 boundary. Faces 4 and 3 spawn at once, while faces 2
        /// and 1 wait until frame drops below 0.85. The child face maps 4 to 2, 3 to 1, 2 to 2 and
        /// 1 to 1. Children with face 2 sit at no traj offset along the heading and the others at
        /// traj * 100. For p.face 2 and 1 an extra traj.X * 100 is added along X.
        /// </summary>
        void UpdateShroud(Particle p, float frameTime, float pFrame)
        {
            if ((int)(p.frame * 30) != (int)(pFrame * 30) && p.face > 0)
            {
                if (p.frame < 0.85f || p.face > 2)
                {
                    int face = p.face;
                    if (face > 2) face -= 2;

                    int pNew = ParticleManager.AddAdditiveParticle(89,
                        p.loc + p.traj * ((face == 2) ? 0 : 100) +
                        (p.face < 3 ? p.traj * new Vector2(100, 0) : new Vector2()),
                        p.traj, p.size, 0, p.flags, p.aux, p.owner);
                    if (pNew > -1)
                        ParticleManager.particleList[5].particle[pNew].face = face;
                    p.face--;
                }
            }
        }
        /// <summary>
        /// Places a short chord on an ellipse 500 wide and 80 tall, whose angle is π/2 + frame * 2,
        /// so the chord moves around the ellipse as frame falls. A negative heading mirrors it.
        /// Chords with negative Y go to particle list 2 and the rest to list 5.
        /// </summary>
        void UpdateDawnlight(Particle p, float frameTime, float pFrame)
        {
            if ((int)(pFrame * 30) != (int)(p.frame * 30))
            {
                float divideBys = (float)(Math.PI / 2);
                float end1Rot = divideBys + p.frame * 2 + 0.05f;
                float end2Rot = divideBys + p.frame * 2;
                Vector2 end1 = new Vector2((float)Math.Cos(end1Rot), (float)Math.Sin(end1Rot));
                Vector2 end2 = new Vector2((float)Math.Cos(end2Rot), (float)Math.Sin(end2Rot));
                if (p.traj.X < 0)
                {
                    end1.X = -end1.X;
                    end2.X = -end2.X;
                }
                end1 *= new Vector2(-500f, 80f);
                end2 *= new Vector2(-500f, 80f);

                int pClass = 5;
                if (end1.Y < 0)
                    pClass = 2;

                // Speed along the chord is 50, plus a ramp from 0 at frame 1.75 to 125 at 1.5 and
                // back to 0 at 1.25, plus up to 50 random. For example, frame 1.6 gives 50 + 75 +
                // random.
                float traj = 50f;
                if (p.frame > 1.5f)
                    traj += (1.75f - p.frame) * 500f;
                else if (p.frame > 1.25f)
                    traj += (p.frame - 1.25f) * 500f;
                traj += hv.GetRandomFloat(0, 50f);
                ParticleManager.AddParticle(pClass,
                    89,
                    (end2 + end1) / 2 + p.loc,
                    (end2 - end1) * traj,
                    2f + (2f - p.frame) *
                    0.5f,
                    Trig.GetAngle(end1, end2), 0,
                    p.aux, p.owner);

                if (hv.CoinToss(0.1f))
                {
                    // The sparkle's list comes from ParticleCatalog entry 14's own GetList for
                    // this aux, not from this class's GetList.
                    int pSparkle = ParticleCatalog.particle[14].
                        GetList(p.aux);
                    ParticleManager.particleList[pSparkle].AddParticle(14,
                        (end2 + end1) / 2 + p.loc,
                        (end2 - end1) * traj * 2,
                        1, 0, 0,
                        p.aux, p.owner);
                }
            }
        }
        /// <summary>
        /// Picks an intensity mode from the owner's HP. Below the percentage in field 26 of the
        /// monster's definition it uses mode 2; otherwise, below the percentage in field 25, mode
        /// 1; otherwise mode 0. Lower frame thresholds of 0.5, 0.7 and 0.8 give longer strike
        /// windows at higher modes. Nothing happens without an owner.
        /// </summary>
        void UpdateFire(Particle p, float frameTime, float pFrame)
        {
            int mode = 0;
            if (p.owner > -1)
            {
                Character owner = CharMgr.character[p.owner];
                MonsterDef ownerDef = MonsterCatalog.monsterDef[owner.monsterIdx];

                if (owner.hp < ownerDef.gameMonster.GetFieldFloat(26) / 100 * owner.stats.GetMaxHP())
                {
                    mode = 2;
                }
                else
                {
                    if (owner.hp < ownerDef.gameMonster.GetFieldFloat(25) / 100 * owner.stats.GetMaxHP())
                        mode = 1;
                }

                float frameThresh;
                if (mode == 2)
                    frameThresh = 0.5f;
                else if (mode == 1)
                    frameThresh = 0.7f;
                else frameThresh = 0.8f;

                // Strikes come at each 1/8 boundary between the threshold and frame 1. zoo turns
                // frame into a sweep position. In mode 0, (frame - 0.92) * 5 goes from 0.35 at
                // frame 0.99 to -0.55 at 0.81. That is measured in arena widths from the active
                // arena's centre, or in 2000-unit steps from the owner's X when no arena is
                // active.
                if (p.frame < 1 && p.frame > frameThresh && (int)(p.frame * 8) != (int)(pFrame * 8))
                {
                    float zoo = p.frame;
                    if (mode == 2)
                    {
                        zoo = (p.frame - 0.8f) * 2f;
                    } else if (mode == 1) {
                        zoo = (p.frame - 0.86f) * 3f;
                    } else {
                        zoo = (p.frame - 0.92f) * 5f;
                    }

                    Vector2 loc = p.loc;
                    if (GameSessionMgr.gameSession.mapMgr.arenas.active > -1)
                    {
                        MapArena arena = GameSessionMgr.gameSession.mapMgr.arenas.arena[GameSessionMgr.gameSession.mapMgr.arenas.active];
                        loc.X = arena.rect.Center.X + arena.rect.Width * zoo;
                        loc.X += hv.GetRandomFloat(-100f,
                        100f);
                    }
                    else
                    {
                        loc.X = owner.loc.X + 2000f * zoo;
                        loc.X += hv.GetRandomFloat(-100f,
                        100f);
                    }

                    loc.Y = CharCols.GetGround(loc);
                    ParticleManager.AddNormalParticle(89,
                        loc,
                        new Vector2(), 0, 0, p.flags, p.aux, p.owner);
                }
            }
        }
        void UpdateSkyLit(Particle p, float frameTime, float pFrame)
        {
            if ((int)(pFrame * 30) != (int)(p.frame * 30))
            {
                ParticleManager.AddAdditiveParticle(90,
                    p.loc + hv.GetRandomVec2(-1, 1, -1, 1) * 10f,
                    hv.GetRandomVec2(-1, 1, -1, 1) * 50f,
                    hv.GetRandomFloat(0.3f, 0.6f), (float)Math.PI / 2, p.flags,
                    p.aux, p.owner);
            }
            // Ends on terrain contact or on the first hit. The particle is pulled back by one
            // update's motion so the two horizontal splashes (±1000) start at the point before the
            // contact.
            if (CharCols.TestCol(p.loc, true) || HitManager.CheckHit(p))
            {
                Sound.PlaySnd(Sound.sfxIdx, "zexplode", p.loc);
                p.loc -= p.traj * frameTime;
                ParticleManager.AddAdditiveParticle(89, p.loc,
                    new Vector2(1000f, 0), 0, 0, p.flags, p.aux, p.owner);
                ParticleManager.AddAdditiveParticle(89, p.loc,
                    new Vector2(-1000f, 0), 0, 0, p.flags, p.aux, p.owner);
                p.exists = false;
            }
        }

        void UpdateDragonMaskFace(Particle p, float frameTime, float pFrame)
        {
            // Fires once as frame crosses 0.1. It spawns four upward bursts at random speeds up to
            // 4000 and one slower column particle at 1400.
            if (pFrame > 0.1f && p.frame <= 0.1f)
            {
                Sound.PlaySnd(Sound.sfxIdx, "laserbomb", p.loc);
                for (int i = 0; i < 4; i++)
                {
                    ParticleManager.AddAdditiveParticle(89,
                        p.loc + hv.GetRandomVec2(-40f,
                        40f, -10f,
                        10f),
                        hv.GetRandomVec2(-10f,
                        10f,
                        -4000f, -100f),
                        hv.GetRandomFloat(0.5f,
                        1f), 0, p.flags, p.aux, p.owner);
                }
                ParticleManager.AddAdditiveParticle(90, p.loc,
                    new Vector2(0, -1400f), 0, 0, p.flags, p.aux, p.owner);
            }
        }

        /// <summary>
        /// From frame 1 down to 0.7, each 0.1 boundary places one strike on each side at ±1800 *
        /// (0.1 + 1 - frame) units, snapped to ground. The crossings near 0.99, 0.9 and 0.8 land
        /// about 198, 360 and 540 units out, so the waves march outward.
        /// </summary>
        void UpdateForce(Particle p, float frameTime, float pFrame)
        {
            if ((int)(p.frame * 10) != (int)(pFrame * 10) && p.frame > 0.7f)
            {
                float distMul = 1f - p.frame;
                for (int i = 0; i < 2; i++)
                {
                    Vector2 loc = new Vector2(i == 0 ? -1 : 1, -1);
                    loc.X *= 1800f * (0.1f + distMul);
                    loc.Y *= 100f;
                    loc += p.loc;
                    loc.Y = CharCols.GetGround(loc);
                    int pNew = ParticleManager.AddNormalParticle(89, loc,
                        new Vector2(), 1, 0, p.flags, p.aux, p.owner);
                    Sound.PlaySnd(Sound.sfxIdx, "forcebuild", loc);
                    if (pNew > -1)
                        ParticleManager.particleList[4]
                            .particle[pNew].AdoptHVals(p, 1);
                }
            }
        }

        /// <summary>
        /// ELEMENTALS_FURY and SKY_FIRE report big hit level 2; every other kind defers to the base
        /// value.
        /// </summary>
        override public int GetBigHit(Particle p)
        {
            switch (p.aux)
            {
                case ELEMENTALS_FURY:
                case SKY_FIRE:
                    return 2;
                default:
                    return base.GetBigHit(p);
            }
        }



        override public bool NeedsHVals(Particle p)
        {
            return true;
        }
        /// <summary>
        /// Fills damage values only when the owner exists. A monster of type 1 scales its numbers
        /// by GetMonsterAttackPower, and any other owner uses 1. A player owner instead takes its
        /// equipped weapon's values and returns before the per-kind table. For example, SKY_FIRE
        /// with damageMul 2 writes 1 to slots 2 and 4. Kinds not listed leave hVals untouched.
        /// </summary>
        override public void PopulateHVals(float[] hVals, Particle p)
        {
            if (p.owner > -1 && CharMgr.character[p.owner].exists)
            {
                Character owner = CharMgr.character[p.owner];
                MonsterDef ownerDef = MonsterCatalog.monsterDef[owner.monsterIdx];

                float damageMul = 1;

                if (ownerDef.type == 1)
                    damageMul = GetMonsterAttackPower(owner, ownerDef);
                else if (owner.playerIdx > -1)
                {
                    Player o_player = owner.GetPlayer();
                    o_player.equipment.PopulateHVals(hVals,
                        o_player.equipment.GetWeaponSlotIdx(), true, true);
                    return;
                }
                switch (p.aux)
                {
                    case SKY_FIRE:
                        hVals[2] = damageMul * 0.5f;
                        hVals[4] = damageMul * 0.5f;
                        break;
                    case GLEAM:
                        hVals[4] = damageMul * 0.1f;
                        hVals[2] = damageMul * 0.1f;
                        break;
                    case ELEMENTALS_FURY:
                        hVals[4] = damageMul * 1.5f;
                        break;
                    case MOON_LASER_SLASH:
                        hVals[5] = damageMul * 0.2f;
                        hVals[3] = damageMul * 0.2f;
                        break;
                    case TRAITORS_DESCENT:
                        hVals[2] = damageMul * 5f;
                        hVals[4] = damageMul * 0.5f;
                        break;
                }
            }
        }

        /// <summary>
        /// Fixed poise attack for four kinds; the rest return base.GetProcFac(p).
        /// </summary>
        override public float GetPoiseAtk(Particle p)
        {
            switch (p.aux)
            {
                case MOON_LASER_SLASH:
                    return 9f;
                case ELEMENTALS_FURY:
                    return 12f;
                case GLEAM:
                    return 9f;
                case SKY_FIRE:
                    return 12f;
                default:
                    return base.GetProcFac(p);
            }
        }

        /// <summary>
        /// Chooses the particle list by aux: 4 for MOON_LASER_SLASH, STONE_ANIMATIONS and
        /// HAD_TO_PUNCTUATE, and 5 for all others.
        /// </summary>
        override public int GetList(int elem)
        {
            switch (elem)
            {
                case MOON_LASER_SLASH:
                    return 4;
                case STONE_ANIMATIONS:
                case HAD_TO_PUNCTUATE:
                    return 4;
                default:
                    return 5;
            }
        }

        /// <summary>
        /// From the Draw calls below, the argument order is screen position, sprite cell, scale,
        /// rotation, red, green, blue, alpha and depth. rscale is the depth-0 scale, and GLEAM and
        /// ELEMENTALS_FURY change it before drawing.
        /// </summary>
        override public void Draw(Particle p, float brite)
        {
            Vector2 drawLoc = ScrollManager.GetScreenLoc(p.loc, 0);
            float rscale = ScrollManager.cannedDepth[0];
            switch (p.aux)
            {
                case TRAITORS_DESCENT:
                    // The scale ramps in over the first 0.1 of frame from 5 and fades out below
                    // frame 1, the window set after the burst. Two sprites, one round and one tall
                    // and thin, make the pillar.
                    float mul = 1f;
                    if (p.frame > 4.9f)
                        mul = (5f - p.frame) *
                            10f;
                    if (p.frame < 1f)
                        mul = p.frame;
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(
                        drawLoc,
                        0, rscale * new Vector2(1f,
                        1f) *
                        hv.GetRandomFloat(0.9f,
                        1.1f) * mul, 0,
                        0.4f, 1, 0.7f,
                        1, 0.65005004f);

                    Textures.tex[ParticleManager.spritesTexIdx].Draw(
                        drawLoc,
                        0, rscale * new Vector2(0.3f,
                        2f) *
                        hv.GetRandomFloat(0.9f,
                        1.1f) * mul, 0,
                        0.4f, 1, 0.7f,
                        1, 0.65005004f);
                    break;
                case FIREFLOWER:
                    // The flare widens in stages: 0 to 1 over 20 to 19.9, 1 to 2 by 19, 2 to 3 by
                    // 18, then slowly wider. Alpha fades from 15 down to 10, and Draw removes the
                    // particle below 10, so this is where the particle's life ends.
                    float mulx = 1;
                    if (p.frame > 19.9f)
                    {
                        mulx = (20f - p.frame) * 10f;
                    } else if (p.frame > 19f)
                    {
                        mulx = 1 + (19.9f - p.frame) / 0.9f;
                    } else if (p.frame > 18f) {
                        mulx = 2 + (19f - p.frame);
                    } else mulx = 3 + (18f - p.frame) *
                        0.1f;
                    float fadein = 1;
                    if (p.frame < 15f)
                        fadein = (p.frame - 10f) / 5f;

                    Textures.tex[ParticleManager.spritesTexIdx].Draw(
                        drawLoc,
                        38,
                        rscale * new Vector2(1f,
                        1f) * 5f * mulx, -1 * (float)Math.PI / 2,
                        1, 0.5f,
                        0.5f, fadein,
                        0.65005004f);
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(
                        drawLoc,
                        0, rscale * new Vector2(1f,
                        0.4f) * 5f * mulx,
                        0, 1, 0.5f,
                        0.5f,
                        fadein, 0.65005004f);
                    if (p.frame < 10)
                        p.exists = false;
                    break;
                case OATH:
                    // Alpha ramps from 0 to 1 over frame 3 to 2.75, then falls in proportion to
                    // frame, and is halved at the end. The wide sprite at the base and the tall
                    // one 100 units above form a cross that grows as frame falls.
                    float mulpX = 1;
                    if (p.frame > 2.75f)
                    {
                        mulpX = (3f - p.frame) * 4f;
                    } else mulpX = p.frame / 2.75f;
                    mulpX *= 0.5f;
                    float mulpSize = 1f + (3f - p.frame)*0.1f;
                    
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(
                        drawLoc,
                        0, rscale * new Vector2(1f, 0.4f) * 2.95f *
                            mulpSize, 0, 1, 1, 1, mulpX,
                        0.65005004f);

                    Textures.tex[ParticleManager.spritesTexIdx].Draw(
                        ScrollManager.GetScreenLoc(p.loc + new Vector2(0, -100f), 0),
                        0, rscale * new Vector2(0.4f, 1f) * 2.95f *
                            mulpSize, 0, 1, 1, 1, mulpX,
                        0.65005004f);
                    break;
                case SKY_FIRE:
                    // Picks one of sprite cells 49 to 51 at random with a random rotation each
                    // draw, so the falling fire flickers.
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(
                        drawLoc,
                        hv.GetRandomIntIncl(49, 51),
                        rscale * new Vector2(1f, 1f) * 0.95f,
                        hv.GetRandomFloat(0,
                        (float)(2 * Math.PI)), 0.5f,
                        0.6f, 1, 1, 0.65005004f);
                    break;
                case DRAGON_SPEAR_TELL:
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(drawLoc,
                        0,
                        rscale * new Vector2(1f, 0.5f) * 0.5f,
                        0, 1, 0.6f, 0.6f, p.frame * 2f,
                        0.65005004f);
                    // The flash brightens as frame falls from 0.5 to 0.1 (alpha 0 up to 0.4) and
                    // then scales down to 0 at frame 0. The RGT_FACE variant below differs only in
                    // its red channel.
                    float flash = 0.5f - p.frame;
                    if (p.frame < 0.1f)
                        flash *= p.frame / 0.1f;
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(drawLoc,
                        0,
                        rscale * new Vector2(1.5f, 0.75f),
                        0, 1, 0.1f, 0.1f, flash,
                        0.65005004f);
                    break;
                case DRAGON_SPEAR_TELL_RGT_FACE:
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(drawLoc,
                        0,
                        rscale * new Vector2(1f, 0.5f) * 0.5f,
                        0, 1, 1, 0.6f, p.frame * 2f,
                        0.65005004f);
                    float flashRgt = 0.5f - p.frame;
                    if (p.frame < 0.1f)
                        flashRgt *= p.frame / 0.1f;
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(drawLoc,
                        0,
                        rscale * new Vector2(1.5f, 0.75f),
                        0, 1, 1, 0.1f, flashRgt,
                        0.65005004f);
                    break;
                case STONE_ANIMATIONS:
                    float fadeStone = 1;
                    // Fades in over frame 1 to 0.75 and shakes by up to 10 scaled units in its
                    // last 0.25. Rotation is the frame value itself, so the sprite turns as it
                    // ages.
                    if (p.frame > 0.75f)
                        fadeStone = (1f - p.frame) * 4f;
                    Vector2 shake;
                    if (p.frame < 0.25f)
                        shake = hv.GetRandomVec2(-10f, 10f, -10f, 10f) * rscale;
                    else shake = new Vector2();
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(
                            drawLoc + shake,
                            72, new Vector2(1, 1) * rscale * 0.5f,
                            p.frame,
                            0.7f, 0.7f, 0.7f, fadeStone,
                            0.65005004f);
                    break;
                case GLEAM:
                    // The scale ramps in over the first 2 units of frame and out over the last 2.
                    // The three sprites 9 to 11 each have one colour channel halved and rotate at
                    // rates set by their index.
                    float maxGL = 10f;
                    if (p.frame > maxGL - 2f)
                        rscale *= (maxGL - p.frame) / 2f;
                    if (p.frame < 2f)
                        rscale *= p.frame / 2f;
                    for (int i = 0; i < 3; i++)
                    {
                        float r2 = 1;
                        float g2 = 1;
                        float b2 = 1;

                        switch (i)
                        {
                            case 0:
                                r2 = 0.5f;
                                break;
                            case 1:
                                g2 = 0.5f;
                                break;
                            case 2:
                                b2 = 0.5f;
                                break;
                        }

                        Textures.tex[ParticleManager.spritesTexIdx].Draw(
                            drawLoc,
                            9 + i,
                            new Vector2(1, 1) * rscale, (i - 0.5f) * p.frame,
                            r2, g2, b2, 0.75f, 0.65005004f);
                    }
                    for (int i = 0; i < 3; i++)
                    {
                        float angle = p.rotation + i / 3f * (float)(Math.PI * 2);
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(
                            drawLoc,
                            38,
                            new Vector2(hv.GetRandomFloat(1.8f, 2f), 0.2f) * rscale,
                            angle,
                            1, 1, 1,
                            0.75f, 0.65005004f);

                        // Beam sprites repeat Update's 64-unit stepping and stop at the first
                        // terrain cell, so what is drawn matches the hit tests of that frame.
                        if (p.frame > 2f && p.frame < maxGL - 2f)
                        {
                            Vector2 dir = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));

                            Vector2 loc = p.loc;
                            for (int j = 0; j < 32; j++)
                            {
                                loc += dir * 64f;
                                Textures.tex[ParticleManager.spritesTexIdx].Draw(
                                    ScrollManager.GetScreenLoc(loc, 0),
                                    hv.GetRandomInt(9, 16),
                                    new Vector2(1, 0.3f) * rscale,
                                    angle,
                                    hv.GetRandomFloat(0.5f, 1f),
                                    hv.GetRandomFloat(0.5f, 1f),
                                    hv.GetRandomFloat(0.5f, 1f), 1,
                                    0.65005004f);
                                if (CharCols.TestCol(loc, false))
                                    break;
                            }
                        }
                    }

                    Textures.tex[ParticleManager.spritesTexIdx].Draw(
                        drawLoc,
                        0, new Vector2(1, 1) * rscale,
                        0, 1, 1, 1, 1, 0.65005004f);

                    // A refract particle is added on every Draw call. Its size rises over frame 10
                    // to 9, holds at 3, then falls with frame below 1.
                    ParticleManager.AddBackRefractParticle(39,
                        p.loc,
                        new Vector2(),
                        (p.frame > 9f ? 10f - p.frame :
                        (p.frame > 1f ? 1f :
                        p.frame)) * 3f, 0, 0, p.aux, p.owner);
                    break;
                case HAD_TO_PUNCTUATE:
                    // Alpha is frame * 2 capped at 1, then faded in over the first 0.1 of frame.
                    // The three backing sprites are drawn at 30% of it.
                    float fadeHTP = p.frame * 2;
                    if (fadeHTP > 1)
                        fadeHTP = 1;
                    if (p.frame > 0.9f)
                        fadeHTP *= (1 - p.frame) * 10;
                    for (int i = 0; i < 3; i++)
                    {
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(
                        drawLoc,
                        9 + i,
                        new Vector2(1, 1) * rscale, p.frame * (i + 0.15f - 0.2f),
                        0.6f, 0.6f, 0.6f,
                        fadeHTP * 0.3f, 0.65005004f);
                    }
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(
                        drawLoc,
                        0,
                        new Vector2(1, 1) * rscale, p.rotation,
                        0.6f, 0.6f, 0.6f,
                        fadeHTP, 0.65005004f);
                    break;
                case ELEMENTALS_FURY:
                    // Alpha climbs to 0.5 while the column tracks (frame 1.5 to 0.5), then falls
                    // with frame after the strike. Between frame 0.5 and 0.3 the scale swells from
                    // 3 back to 1 around the strike.
                    float mulEF = 1;
                    if (p.frame > 0.5f)
                        mulEF = (1.5f - p.frame) * 0.5f;
                    else mulEF = p.frame;
                    if (p.frame > 0.3f && p.frame <= 0.5f)
                        rscale *= 1 + (p.frame - 0.3f) * 10f;
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(drawLoc,
                        0,
                        new Vector2(2f, 0.5f) * rscale,
                        0, 1, 1, 1, mulEF, 0.65005004f);
                    break;
                case MOON_LASER_SLASH:
                    // Recomputes the same phase, length and heading as Update, and writes p.traj,
                    // so drawing also sets the beam's current velocity.
                    float size = 0;
                    if (p.frame > 4f)
                    {
                        p.traj = new Vector2();
                        size = 5f - p.frame;
                    }
                    else if (p.frame > 1f)
                    {
                        p.traj = new Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation)) * 200.0f;
                        size = 1f;
                    }
                    else
                    {
                        p.traj = new Vector2();
                        size = p.frame;
                    }
                    for (int i = 0; i < 2; i++)
                    {
                        float rotIncr = (i - 0.5f) * 2;
                        Vector2 end1 = p.loc + new Vector2((float)Math.Cos(p.rotation + (float)Math.PI / 2 * rotIncr),
                            (float)Math.Sin(p.rotation + (float)Math.PI / 2 * rotIncr))
                            * size * 300f;
                        Vector2 drawEnd1;
                        drawEnd1 = ScrollManager.GetScreenLoc(end1, 0);

                        Textures.tex[ParticleManager.spritesTexIdx].Draw(drawEnd1,
                            0, new Vector2(1,1) * rscale *
                            0.4f * hv.GetRandomFloat(0.9f,
                            1.1f),
                            1, 1,
                            0.1f,
                            0.1f,
                            p.frame * 2f, 0.65005004f);
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(drawEnd1,
                            22, new Vector2(1, 1) * rscale *
                            0.25f * 2 * hv.GetRandomFloat(0.9f,
                            1.1f),
                        1, 0,
                            0,
                            0,
                        p.frame * 2f, 0.65005004f);
                    }

                    // The beam is drawn only while it has length, once at full red and once at
                    // half red. The X scale comes from the screen-space distance between the ends
                    // times 0.0031.
                    if (size > 0)
                    {
                        Vector2 end2 = p.loc + new Vector2((float)Math.Cos(p.rotation + (float)Math.PI / 2),
                            (float)Math.Sin(p.rotation + (float)Math.PI / 2)) * size * 300f;
                        Vector2 end3 = p.loc + new Vector2((float)Math.Cos(p.rotation + -(float)Math.PI / 2),
                                (float)Math.Sin(p.rotation + -(float)Math.PI / 2))
                                * size * 300f;
                        end2 = ScrollManager.GetScreenLoc(end2, 0);
                        end3 = ScrollManager.GetScreenLoc(end3, 0);

                        for (int i = 0; i < 2; i++)
                        {
                            Textures.tex[ParticleManager.spritesTexIdx].Draw(
                                (end2 + end3) / 2,
                                hv.GetRandomIntIncl(43, 45),
                                new Vector2((end3 - end2).Length() * 0.0031f,
                                0.4f * rscale *
                                hv.GetRandomFloat(0.9f,
                                1.1f)),
                                p.rotation + (float)Math.PI / 2 + i * (float)Math.PI, i * 0.5f + 0.5f,
                                0.1f, 0.1f,
                                0.75f, 0.65005004f);
                        }
                    }
                    break;
            }
        }
    }
}
