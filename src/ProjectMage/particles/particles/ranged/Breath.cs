/*
 * Particle behaviours for a breath attack. Breath is the particle that tests for hits on
 * characters and fills in their hit values. BreathTrail and BreathSpit are the puffs it sheds
 * while it flies, and ChannelDot is a spinning dot whose vertical velocity grows each step. Every
 * Breath method switches on p.aux to choose one of the seven kinds, so a new kind needs cases in
 * Init, Update, PopulateHVals and Draw at least. Breath.Update compares p.frame before and after
 * base.Update and spawns children at each step crossing; they carry its aux and owner and then
 * slow themselves in the same step-wise way. p.flags, seeded in Init, picks sprite variants, tints
 * and draw offsets.
 */
using Common;
using ProjectMage.character;
using ProjectMage.hit;
using ProjectMage.player;
using ProjectMage.sfx;

namespace ProjectMage.particles.particles.ranged
{
    public class Breath : BaseParticle
    {
        /// <summary>
        /// Breath kinds (aux); BreathTrail and BreathSpit take the kind of the breath that sheds them.
        /// </summary>
        public const int
            AUX_SPITE = 0,
            AUX_SPITE_EXPLOSIVE = 1,
            AUX_SPITE_INFLAMMABLE = 2,
            AUX_INFLAME_TOUCH = 3,
            AUX_GFADORN = 4,
            AUX_BFADORN = 5,
            AUX_BGFADORN = 6;

        /// <summary>
        /// Sets up a breath from its launch velocity. Rotation is taken from the heading of traj
        /// rather than from the rotation argument, and the flags argument is dropped so that
        /// p.flags can be reseeded below. p.frame starts at 0.5, and the Draw ramps are built
        /// around that value: for example bigLight = (0.6 - frame) * 2 gives 0.2 at the start.
        /// </summary>
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = Trig.GetAngle(traj, new Common.Vector2(0,0));

            p.flags = 0;
            p.aux = aux;
            p.grounded = false;

            // Five kinds take a seed from hv.GetRandomInt(0, 100). BFADORN and BGFADORN keep flags
            // at 0, so their sprite variant and offsets never vary.
            switch (p.aux)
            {
                case Breath.AUX_SPITE_EXPLOSIVE:
                    p.flags = hv.GetRandomInt(0, 100);
                    break;
                case Breath.AUX_SPITE:
                    p.flags = hv.GetRandomInt(0, 100);
                    break;
                case Breath.AUX_SPITE_INFLAMMABLE:
                    p.flags = hv.GetRandomInt(0, 100);
                    break;
                case Breath.AUX_INFLAME_TOUCH:
                    p.flags = hv.GetRandomInt(0, 100);
                    break;
                case Breath.AUX_GFADORN:
                    p.flags = hv.GetRandomInt(0, 100);
                    break;
                case Breath.AUX_BFADORN:
                    break;
                case Breath.AUX_BGFADORN:
                    break;
            }

            p.owner = owner;
            p.frame = 0.5f;
            // p.rDir is the spin rate; Update adds rDir * frameTime to rotation each call.
            p.rDir = hv.GetRandomFloat(-1f, 1f);

            // base.Init receives the original arguments, not the values just written into p.
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        /// <summary>
        /// Only the two spite kinds add gore of their own. An unblocked hit (block equal to
        /// HitManager.BLOCK_NONE) makes a stab with velocity hv.GetRandomVec2(-300, 300, -500,
        /// -50), a death spatter on the target and two sounds; any other block value makes sparks
        /// instead. Every kind, these two included, then runs base.MakeGore.
        /// </summary>
        internal override void MakeGore(Particle p, Character targ, HitGore hitGore, int block)
        {
            switch (p.aux)
            {
                case Breath.AUX_SPITE:
                case Breath.AUX_SPITE_EXPLOSIVE:
                    if (block == HitManager.BLOCK_NONE)
                    {
                        hitGore.MakeStab(p.loc, hv.GetRandomVec2(-300, 300, -500, -50), p.owner, targ);
                        hitGore.MakeDeathSpatter(targ, p);
                        Sound.PlaySnd(Sound.sfxIdx, "slash", p.loc, false);
                        Sound.PlaySnd(Sound.sfxIdx, "crush", p.loc, false);
                    }
                    else
                    {
                        hitGore.MakeSparks(p, targ, block);
                    }
                    break;
            }
            base.MakeGore(p, targ, hitGore, block);
        }

        /// <summary>
        /// SPITE is forced to BLUDGEON_NONE and SPITE_EXPLOSIVE to BLUDGEON_MEGA; every other kind
        /// takes the base value.
        /// </summary>
        public override int GetBludgeon(Particle p)
        {
            switch (p.aux)
            {
                case Breath.AUX_SPITE:
                    return HitGore.BLUDGEON_NONE;
                case Breath.AUX_SPITE_EXPLOSIVE:
                    return HitGore.BLUDGEON_MEGA;
            }
            return base.GetBludgeon(p);
        }
        /// <summary>
        /// Callers pass an aux here, as Update does with GetList(p.aux) for trail children. Only
        /// SPITE_INFLAMMABLE maps to FORE_ADD; the listed cases and the fallback all return
        /// FORE_NORMAL.
        /// </summary>
        public override int GetList(int elem)
        {
            switch (elem)
            {
                case Breath.AUX_SPITE_INFLAMMABLE:
                    return ParticleManager.FORE_ADD;
                case Breath.AUX_BFADORN:
                case Breath.AUX_BGFADORN:
                case Breath.AUX_INFLAME_TOUCH:
                case Breath.AUX_SPITE_EXPLOSIVE:
                    return ParticleManager.FORE_NORMAL;
            }
            return ParticleManager.FORE_NORMAL;
        }


        public override void Update(Particle p, float frameTime)
        {
            p.rotation += p.rDir * frameTime;

            // Hit testing runs only while the breath is not grounded and its frame is above 0.1.
            // Once HitManager.CheckHit returns true, grounded stays set and later calls skip the
            // test, so this path registers at most one hit per breath.
            if (!p.grounded)
            {
                if (p.frame > 0.1f)
                {
                    if (HitManager.CheckHit(p))
                    {
                        p.grounded = true;
                    }
                }
            }

            // lastFrame is read before base.Update so that the emission checks below can tell when
            // frame crossed a step boundary during this call.
            float lastFrame = p.frame;
            base.Update(p, frameTime);

            // Children are spawned, and SPITE's arc is applied, only if the breath still exists
            // after base.Update.
            if (p.exists)
            {
                switch (p.aux)
                {
                    case Breath.AUX_SPITE_EXPLOSIVE:
                        // The explosive kind emits on each crossing of a multiple of 0.2 in frame.
                        // Going from 0.41 to 0.39 gives (int)2.05 = 2 and (int)1.95 = 1, so a
                        // spawn happens. The trail goes to FORE_NORMAL with 0.4 of the breath's
                        // velocity plus a jitter scaled by 600, and it inherits size, rotation,
                        // flags, aux and owner.
                        if ((int)(p.frame * 5) != (int)(lastFrame * 5))
                        {
                            ParticleManager.AddParticle(ParticleManager.FORE_NORMAL,
                                ParticleCatalog.BREATH_TRAIL,
                                p.loc,
                                p.traj * 0.4f + hv.GetRandomVec2(-1, 1, -1, 1) * 600f,
                                p.size,
                                p.rotation,
                                p.flags, p.aux, p.owner);
                        }
                        // This is the same test as above, so every explosive step emits a trail
                        // and a spit together. The spit goes to FORE_ADD, gets a smaller jitter
                        // scaled by 300, and takes its size from hv.GetRandomFloat(0.1f, 0.2f).
                        if ((int)(p.frame * 5) != (int)(lastFrame * 5))
                        {
                            ParticleManager.AddParticle(ParticleManager.FORE_ADD,
                                ParticleCatalog.BREATH_SPIT,
                                p.loc,
                                p.traj * 0.4f + hv.GetRandomVec2(-1, 1, -1, 1) * 300f,
                                hv.GetRandomFloat(0.1f, 0.2f),
                                p.rotation,
                                p.flags, p.aux, p.owner);
                        }
                        break;
                    default:
                        // Other kinds emit one trail per 0.1 of frame into the list GetList gives
                        // for their aux, with a jitter scaled by 200. BreathTrail.Init reseeds
                        // p.flags, so the flags passed here reach only its base.Init.
                        if ((int)(p.frame * 10) != (int)(lastFrame * 10))
                        {
                            ParticleManager.AddParticle(GetList(p.aux),
                                ParticleCatalog.BREATH_TRAIL,
                                p.loc,
                                p.traj*0.4f + hv.GetRandomVec2(-1, 1, -1, 1) * 200f,
                                p.size,
                                p.rotation,
                                p.flags, p.aux, p.owner);
                        }
                        break;
                }

                switch (p.aux)
                {
                    case Breath.AUX_SPITE:
                        // Only SPITE arcs: 700 * frameTime is added to traj.Y after movement, so
                        // its path bends each call while the other kinds keep their velocity.
                        p.traj.Y += 700 * frameTime;
                        break;
                }
            }
        }


        /// <summary>
        /// Poise values are fixed per kind with no base fallback: 10 for SPITE, 8 for INFLAME_TOUCH
        /// and 4 for the rest.
        /// </summary>
        public override float GetPoiseAtk(Particle p)
        {
            switch (p.aux)
            {
                case Breath.AUX_SPITE:
                    return 10f;
                case Breath.AUX_INFLAME_TOUCH:
                    return 8f;
                default:
                    return 4f;
            }
        }

        /// <summary>
        /// SPITE and INFLAME_TOUCH count as blast big hits; other kinds defer to the base.
        /// </summary>
        public override int GetBigHit(Particle p)
        {
            switch (p.aux)
            {
                case Breath.AUX_SPITE:
                case Breath.AUX_INFLAME_TOUCH:
                    return HitManager.BIG_HIT_BLAST;
            }
            return base.GetBigHit(p);
        }

        /// <summary>
        /// GFADORN is the only kind that procs here. Together with GetProcFac (0.5) and
        /// GetDamageProcBuildVal (0.3) below, these overrides set its proc behaviour, and every
        /// other kind falls through to the base values.
        /// </summary>
        public override bool IsProc(Particle p)
        {
            switch (p.aux)
            {
                case Breath.AUX_GFADORN:
                    return true;
            }
            return base.IsProc(p);
        }

        public override float GetProcFac(Particle p)
        {
            switch (p.aux)
            {
                case Breath.AUX_GFADORN:
                    return 0.5f;
            }
            return base.GetProcFac(p);
        }

        /// <summary>
        /// Forwards unchanged for every kind.
        /// </summary>
        public override float GetDamageProcFac(Particle p, int damageType)
        {
            return base.GetDamageProcFac(p, damageType);
        }

        public override float GetDamageProcBuildVal(Particle p, int damageType)
        {
            switch (p.aux)
            {
                case Breath.AUX_GFADORN:
                    return 0.3f;
            }
            return base.GetDamageProcBuildVal(p, damageType);
        }

        /// <summary>
        /// Damage is written only for breaths whose owner is above -1 and whose owning character
        /// has playerIdx above -1. Any other owner leaves hVals to base.PopulateHVals, which runs
        /// last in every case.
        /// </summary>
        public override void PopulateHVals(float[] hVals, Particle p)
        {         
            if (p.owner > -1)
            {
                Character ch = CharMgr.character[p.owner];
                if (ch.playerIdx > -1)
                {
                    Player pla = ch.GetPlayer();
                    // bonus stays 1 for BFADORN and BGFADORN. SPITE and INFLAME_TOUCH scale with
                    // soft-capped arcana, and SPITE_INFLAMMABLE, SPITE_EXPLOSIVE and GFADORN scale
                    // with soft-capped conviction.
                    float bonus = 1;
                    switch (p.aux)
                    {
                        case Breath.AUX_SPITE:
                        case Breath.AUX_INFLAME_TOUCH:
                            bonus = pla.stats.GetSoftCappedStat(PlayerStats.STAT_ARCANA, true);
                            break;
                        case Breath.AUX_SPITE_INFLAMMABLE:
                        case Breath.AUX_SPITE_EXPLOSIVE:
                        case Breath.AUX_GFADORN:
                            bonus = pla.stats.GetSoftCappedStat(PlayerStats.STAT_CONVICTION, true);
                            break;
                        case Breath.AUX_BFADORN:
                        case Breath.AUX_BGFADORN:
                            break;
                    }
                    // dmgVal = 10 + 0.45 * bonus, so a soft-capped stat of 20 gives 19 and the
                    // default bonus of 1 gives 10.45. The switches below split it: SPITE is all
                    // physical; SPITE_EXPLOSIVE is half physical and half poison;
                    // SPITE_INFLAMMABLE and INFLAME_TOUCH are half dark and half fire; GFADORN is
                    // all fire. BFADORN and BGFADORN write nothing.
                    float dmgVal = 10f + bonus * 0.45f;
                    switch (p.aux)
                    {
                        case Breath.AUX_SPITE:
                            hVals[HitManager.HVAL_PHYS] = dmgVal * 1f;
                            break;
                        case Breath.AUX_SPITE_EXPLOSIVE:
                            hVals[HitManager.HVAL_PHYS] = dmgVal * 0.5f;
                            hVals[HitManager.HVAL_POISON] = dmgVal * 0.5f;
                            break;
                    }
                    switch (p.aux)
                    {
                        case Breath.AUX_SPITE_INFLAMMABLE:
                            hVals[HitManager.HVAL_DARK] = dmgVal * 0.5f;
                            hVals[HitManager.HVAL_FIRE] = dmgVal * 0.5f;
                            break;
                        case Breath.AUX_INFLAME_TOUCH:
                            hVals[HitManager.HVAL_DARK] = dmgVal * 0.5f;
                            hVals[HitManager.HVAL_FIRE] = dmgVal * 0.5f;
                            break;
                    }
                    switch (p.aux)
                    {
                        case Breath.AUX_GFADORN:
                            hVals[HitManager.HVAL_FIRE] = dmgVal * 1f;
                            break;
                    }
                }
            }
            base.PopulateHVals(hVals, p);
        }

        public override void Draw(Particle p, float brite)
        {
            // Breath draws ignore p.size; every scale is the light pair times the INTERFACE depth
            // factor layer. The final call after the switch always runs, using whatever sprite,
            // scale, tint and frame value the case left behind.
            Common.Vector2 spot = ScrollManager.GetScreenLoc(p.loc, ScrollManager.INTERFACE);
            float layer = ScrollManager.cannedDepth[ScrollManager.INTERFACE];


            int frameIdx = 0;
            float littleLight = 1;
            float r = 1;
            float g = 1;
            float b = 1;
            float bigLight = 1; float rotation = p.rotation;
            float frame = 1;

            switch (p.aux)
            {
                case Breath.AUX_SPITE_EXPLOSIVE:
                    r = 0.6f;
                    g = 0.4f;b = 0.6f;
                    // The core sprite index is 9 + flags % 7. bigLight rises as frame drops below
                    // 0.6: it is 0.2 at 0.5 and 1.2 at 0. littleLight is (0.5 - frame) * 20 only
                    // above 0.45, so it grows from 0 at 0.5 to 1 at 0.45 and keeps its default of
                    // 1 below that.
                    frameIdx = 9 + p.flags % 7;
                    bigLight = (0.6f - p.frame)*2;
                    frame = p.frame*6;
                    if (p.frame > 0.45f)
                    {
                        littleLight = (0.5f - p.frame) * 20;
                    }
                    // Draws the core here with a quarter of the frame value, because the variables
                    // are then reused for a second sprite that the final call draws.
                    ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(spot, frameIdx,
                        new Vector2(littleLight, bigLight) * layer, rotation, r, g, b, frame*0.25f,
                        0.65005f);
                    
                    // The second sprite is 199 + flags % 4. Both scale components are multiplied
                    // by a value from hv.GetRandomFloat(1f, 1.4f) on each draw.
                    frameIdx = 199 + p.flags % 4;
                    littleLight *= hv.GetRandomFloat(1f, 1.4f);
                    bigLight *= hv.GetRandomFloat(1f, 1.4f);

                    // The second sprite drifts from the core along a fixed per-particle direction.
                    // The Y offset uses flags - 50 and the X offset uses (flags * 17) % 100 - 50,
                    // both scaled by (0.5 - frame) * 2 * layer. With flags 60 and frame 0.3,
                    // shiftX is 1020 % 100 = 20, so Y moves by 4 * layer and X by -12 * layer.
                    spot.Y += layer*(0.5f - p.frame) *(p.flags - 50)*2;
                    int shiftX = ((p.flags * 17) % 100);
                    spot.X += layer * (0.5f - p.frame) * (shiftX - 50) * 2;
                    // White tint for the final draw of the second sprite, which uses frame =
                    // p.frame * 6 rather than the quarter used for the core.
                    r = 1;
                    g = 1;
                    b = 1;
                    break;
                case Breath.AUX_SPITE:
                    r = 0.6f;
                    g = 0.5f;
                    b = 0.4f;
                    // This follows the same two-sprite pattern as the explosive kind. It uses a
                    // brown core (sprite 1 + flags % 4) at the full frame value, then a second
                    // sprite 73 + flags % 4 at a quarter of the scale.
                    frameIdx = 1 + p.flags % 4;
                    bigLight = (0.6f - p.frame) * 2;
                    frame = p.frame * 6;
                    if (p.frame > 0.45f)
                    {
                        littleLight = (0.5f - p.frame) * 20;
                    }
                    ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(spot, frameIdx,
                        new Vector2(littleLight, bigLight) * layer, rotation, r, g, b, frame,
                        0.65005f);

                    frameIdx = 73 + p.flags % 4;
                    littleLight *= 0.25f;
                    bigLight *= 0.25f;

                    spot.Y += layer * (0.5f - p.frame) * (p.flags - 50) * 2;
                    // shiftX has no declaration here because switch sections share one scope with
                    // the explosive section, where it was declared.
                    shiftX = ((p.flags * 17) % 100);
                    spot.X += layer * (0.5f - p.frame) * (shiftX - 50) * 2;
                    r = 1;
                    g = 1;
                    b = 1;

                    break;
                case Breath.AUX_SPITE_INFLAMMABLE:
                    r = 1;
                    g = 0.4f;b = 0.4f;
                    // One reddish sprite, 150 + flags % 4, drawn only by the final call and using
                    // the same light ramps as the spite kinds.
                    frameIdx = 150 + p.flags % 4;
                    bigLight = (0.6f - p.frame) * 2;
                    frame = p.frame * 6;
                    if (p.frame > 0.45f)
                    {
                        littleLight = (0.5f - p.frame) * 20;
                    }
                    break;
                case Breath.AUX_GFADORN:
                    frameIdx = 9 + p.flags % 7;
                    // Even and odd seeds give two tints, (0.6, 0.4, 0.6) or (0.4, 0.6, 0.4), and
                    // the frame value is doubled.
                    if (p.flags % 2 == 0)
                    {
                        r = 0.6f;
                        g = 0.4f;
                        b = 0.6f;
                    }
                    else
                    {
                        r = 0.4f;
                        g = 0.6f;
                        b = 0.4f;
                    }
                    bigLight = (0.6f - p.frame) * 2;
                    frame = p.frame * 2;
                    if (p.frame > 0.45f)
                    {
                        littleLight = (0.5f - p.frame) * 20;
                    }
                    break;
                case Breath.AUX_INFLAME_TOUCH:
                    // For p.frame between 0 and 0.5, frame becomes a tent that peaks at 0.25: both
                    // 0.4 and 0.1 give 0.1. ff = 0.75 + frame then scales the slash sprite from
                    // 0.75 up to 1.0 at the peak.
                    if (p.frame > 0.25f)
                    {
                        frame = 0.5f - p.frame;
                    }
                    else
                    {
                        frame = p.frame;
                    }

                    float ff = 1; ff = 0.75f + frame;

                    // The slash cycles through eight orientations, one per 0.025 of frame. Even
                    // facings use the diagonal sprite, facing / 2 rotates it in quarter turns, and
                    // facings 0, 1, 4 and 5 halve the height while the others halve the width. For
                    // p.frame 0.33, facing is 13 % 8 = 5: the straight sprite, a half turn and shY
                    // 0.5.
                    int facing = (int)(p.frame*40f);
                    int fac = Sprites.SPRITE_AIR_SLASH_1;
                    float off = 0;
                    float shX = 1;
                    float shY = 1;

                    facing %= 8;

                    if (facing % 2 == 0)
                    {
                        fac = Sprites.SPRITE_AIR_SLASH_DIAG_1;
                    }

                    off = (facing / 2)*MathHelper.PiOver2;


                    if (facing <= 1 || (facing >= 4 && facing <= 5))
                    {
                        shY = 0.5f;
                    }
                    else
                    {
                        shX = 0.5f;
                    }

                    // hv.CoinToss(0.5f) chooses, on each draw, between the base slash sprite and
                    // the next index.
                    if (hv.CoinToss(0.5f))
                    {
                        fac++;
                    }

                    // The slash is drawn at its own screen position and depth, with an extra
                    // quarter turn on top of the facing offset. The grey core set up below is then
                    // drawn by the final call.
                    ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(
                        ScrollManager.GetScreenLoc(p.loc, ScrollManager.INTERFACE), fac,
                        ScrollManager.cannedDepth[ScrollManager.INTERFACE] * new Vector2(shX, shY) * 0.65f * ff, p.rotation +  off + MathHelper.PiOver2, 0.8f, 0.8f, 0.8f, frame * 2,
                        0.65005f);

                    // The core sprite is 9 + flags % 8, one more variant than the other kinds use.
                    frameIdx = 9 + p.flags % 8;
                    bigLight = (0.6f - p.frame) * 2;
                    frame = p.frame * 2;
                    if (p.frame > 0.45f)
                    {
                        littleLight = (0.5f - p.frame) * 20;
                    }
                    r = 0.8f;
                    g = 0.8f;
                    b = 0.8f;
                    break;
                // BFADORN and BGFADORN set nothing, so the final call draws sprite 0 with the
                // default scale of 1, white tint and a frame value of 1.
                case Breath.AUX_BFADORN:
                    break;
                case Breath.AUX_BGFADORN:
                    break;
            }

          
            // The first scale component is littleLight and the second is bigLight; BreathTrail
            // passes them the other way round.
            ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(spot, frameIdx,
                new Vector2(littleLight, bigLight) * layer, rotation, r, g, b, frame,
                0.65005f);
           
        }
    }

    /// <summary>
    /// Spit puffs, which Breath.Update spawns only for the explosive kind. They have no hit
    /// overrides of their own: they drift, slow down and draw a sprite for their kind.
    /// </summary>
    public class BreathSpit : BaseParticle
    {

        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = Trig.GetAngle(traj, new Common.Vector2(0, 0));

            p.flags = 0;
            p.aux = aux;

            p.owner = owner;
            p.frame = 1;
            // Only INFLAMMABLE, INFLAME_TOUCH and GFADORN get a seed and a start of 0.5. The
            // others keep flags 0 and frame 1, so a spit from an explosive breath always uses
            // sprite 40.
            switch (p.aux)
            {
                case Breath.AUX_SPITE_INFLAMMABLE:
                    p.flags = hv.GetRandomInt(0, 100);
                    p.frame = 0.5f;
                    break;
                case Breath.AUX_INFLAME_TOUCH:
                    p.flags = hv.GetRandomInt(0, 100);
                    p.frame = 0.5f;
                    break;
                case Breath.AUX_GFADORN:
                    p.flags = hv.GetRandomInt(0, 100);
                    p.frame = 0.5f;
                    break;
            }



            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            float lastFrame = p.frame;
            p.rotation += p.rDir * frameTime;
            base.Update(p, frameTime);
            if (p.exists)
            {
                // Drag is applied in steps of 1/30 of frame, not per call. Each crossing
                // multiplies traj by 0.9, so ten crossings leave about 0.35 of the launch speed.
                if ((int)(p.frame * 30) != (int)(lastFrame *30))
                {
                    p.traj *= 0.9f;
                }
                
            }
        }

        /// <summary>
        /// Unlike Breath.GetList, both SPITE_INFLAMMABLE and SPITE_EXPLOSIVE map to FORE_ADD here;
        /// everything else goes to FORE_NORMAL.
        /// </summary>
        public override int GetList(int elem)
        {
            switch (elem)
            {
                case Breath.AUX_SPITE_INFLAMMABLE:
                case Breath.AUX_SPITE_EXPLOSIVE:
                    return ParticleManager.FORE_ADD;
                case Breath.AUX_BFADORN:
                case Breath.AUX_BGFADORN:
                case Breath.AUX_INFLAME_TOUCH:
                    return ParticleManager.FORE_NORMAL;
            }
            return ParticleManager.FORE_NORMAL;
        }

        /// <summary>
        /// Sizes are fixed per kind and scaled only by the INTERFACE depth. p.size is not read, so
        /// the size Breath passes in does not change this drawing.
        /// </summary>
        public override void Draw(Particle p, float brite)
        {
            Common.Vector2 spot = ScrollManager.GetScreenLoc(p.loc, ScrollManager.INTERFACE);
            float layer = ScrollManager.cannedDepth[ScrollManager.INTERFACE];


            int frameIdx = 0;
            float littleLight = 1;
            float r = 1;
            float g = 1;
            float b = 1;
            float bigLight = 1; float frame = 1;

            switch (p.aux)
            {
                case Breath.AUX_SPITE_EXPLOSIVE:
                    r = 1;
                    g = 0.6f;
                    b = 1;
                    frameIdx = 40 + p.flags % 3;
                    // Explosive spit is pink-tinted and small, 0.15 on both axes, and passes half
                    // the frame value.
                    frame = p.frame * 0.5f;
                    littleLight = 0.15f;
                    bigLight = 0.15f;
                    break;
                case Breath.AUX_SPITE:
                    r = 0.6f;
                    g = 0.5f;
                    b = 0.4f;
                    frameIdx = 1 + p.flags % 4;
                    frame = p.frame;
                    littleLight = 0.5f;
                    bigLight = 0.1f;
                    break;
                case Breath.AUX_SPITE_INFLAMMABLE:
                    frameIdx = 150 + p.flags % 3;
                    frame = p.frame*5;
                    littleLight = 0.5f;
                    bigLight = 0.1f;
                    r = 1;
                    g = 0.4f;
                    b = 0.4f;
                    break;
                case Breath.AUX_GFADORN:
                    frameIdx = 9 + p.flags % 7;
                    if (p.flags % 2 == 0)
                    {
                        r = 0.6f;
                        g = 0.4f;
                        b = 0.6f;
                    }
                    else
                    {
                        r = 0.4f;
                        g = 0.6f;
                        b = 0.4f;
                    }
                    frame = p.frame*5;
                    littleLight = 0.5f;
                    bigLight = 0.1f;
                    break;
                case Breath.AUX_INFLAME_TOUCH:
                    // INFLAME_TOUCH keeps the default white tint with sprite 9 + flags % 7.
                    frameIdx = 9 + p.flags % 7;
                    frame = p.frame*5;
                    littleLight = 0.5f;
                    bigLight = 0.1f;
                    break;
                case Breath.AUX_BFADORN:

                    break;
                case Breath.AUX_BGFADORN:

                    break;
            }

            ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(spot, frameIdx,
                new Vector2(littleLight, bigLight) * layer, p.rotation, r, g, b, frame,
                0.65005f);
            

        }
    }

    /// <summary>
    /// Trail puffs that Breath.Update sheds. Init reseeds flags for every kind except BFADORN and
    /// BGFADORN, and gives INFLAMMABLE and INFLAME_TOUCH wider spin ranges.
    /// </summary>
    public class BreathTrail : BaseParticle
    {

        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = Trig.GetAngle(traj, new Common.Vector2(0, 0));

            p.flags = 0;
            p.aux = aux;

            p.owner = owner;
            p.frame = 1;
            // Default spin comes from hv.GetRandomFloat(-1, 1). INFLAMMABLE widens the range to
            // -2..2 and INFLAME_TOUCH to -10..10 below.
            p.rDir = hv.GetRandomFloat(-1, 1);

            switch (p.aux)
            {
                case Breath.AUX_SPITE_INFLAMMABLE:
                    p.flags = hv.GetRandomInt(0, 100);
                    p.rDir = hv.GetRandomFloat(-2, 2);
                    break;
                case Breath.AUX_INFLAME_TOUCH:
                    p.flags = hv.GetRandomInt(0, 100);
                    p.rDir = hv.GetRandomFloat(-10, 10);
                    break;
                case Breath.AUX_SPITE:
                    p.flags = hv.GetRandomInt(0, 100);
                    break;
                case Breath.AUX_SPITE_EXPLOSIVE:
                    p.flags = hv.GetRandomInt(0, 100);
                    break;
                case Breath.AUX_GFADORN:
                    p.flags = hv.GetRandomInt(0, 100);
                    break;
                case Breath.AUX_BFADORN:
                    break;
                case Breath.AUX_BGFADORN:
                    break;
            }

            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            // INFLAME_TOUCH and INFLAMMABLE trails run at 1.95 times the elapsed time. This speeds
            // their spin, their base.Update and the frame steps used for drag.
            switch (p.aux)
            {
                case Breath.AUX_INFLAME_TOUCH:
                    frameTime *= 1.95f;
                    break;
                case Breath.AUX_SPITE_INFLAMMABLE:
                    frameTime *= 1.95f;
                    break;
            }

            // lastFrame is taken after the time scaling but before base.Update, so the step tests
            // below see the whole change this call made to frame.
            float lastFrame = p.frame;
            p.rotation += p.rDir * frameTime;
            base.Update(p, frameTime);
            if (p.exists)
            {
                switch (p.aux)
                {
                    case Breath.AUX_BFADORN:
                    case Breath.AUX_BGFADORN:
                        break;
                    case Breath.AUX_SPITE_EXPLOSIVE:
                    

                        // Drag per 1/30 step of frame is 0.8 for the explosive kind and 0.9 for
                        // SPITE, GFADORN and INFLAMMABLE; BFADORN and BGFADORN keep their
                        // velocity.
                        if ((int)(p.frame * 30) != (int)(lastFrame * 30))
                        {
                            p.traj *= 0.8f;
                        }
                        break;
                    case Breath.AUX_SPITE:

                        if ((int)(p.frame * 30) != (int)(lastFrame * 30))
                        {
                            p.traj *= 0.9f;
                        }
                        
                        break;
                    case Breath.AUX_GFADORN:
                        if ((int)(p.frame * 30) != (int)(lastFrame * 30))
                        {
                            p.traj *= 0.9f;
                        }
                        break;
                    case Breath.AUX_SPITE_INFLAMMABLE:

                        if ((int)(p.frame * 30) != (int)(lastFrame * 30))
                        {
                            p.traj *= 0.9f;
                        }
                        break;
                    case Breath.AUX_INFLAME_TOUCH:

                        // While frame is below 0.7, INFLAME_TOUCH slows with 0.8 drag per 1/30
                        // step. From 0.7 up it instead gets a velocity kick scaled by 200 on each
                        // 0.1 step, so it jitters in one part of its life and settles in the
                        // other.
                        if (p.frame < 0.7f)
                        {
                            if ((int)(p.frame * 30) != (int)(lastFrame * 30))
                            {
                                p.traj *= 0.8f;
                            }
                        }
                        else if ((int)(p.frame * 10) != (int)(lastFrame * 10))
                        {
                            p.traj += hv.GetRandomVec2(-1, 1, -1, 1)*200f;
                        }
                        break;
                }
            }
        }

        public override void Draw(Particle p, float brite)
        {
            Common.Vector2 spot = ScrollManager.GetScreenLoc(p.loc, ScrollManager.INTERFACE);
            float layer = ScrollManager.cannedDepth[ScrollManager.INTERFACE];


            int frameIdx = 0;
            float littleLight = 1;
            float r = 1;
            float g = 1;
            float b = 1;
            float bigLight = 1; float frame = 1;

            switch (p.aux)
            {
                case Breath.AUX_SPITE_EXPLOSIVE:
                    r = 0.8f;
                    g = 0.6f;
                    b = 0.8f;
                    frameIdx = 9 + p.flags % 7;
                    // Most kinds use a tent that peaks at frame 0.5, so frames 0.8 and 0.2 both
                    // give 0.2. The lights add 1 - frame to their default of 1, so at frame 0.8
                    // both scale components are 1.2.
                    if (p.frame > 0.5f)
                    {
                        frame = 1 - p.frame;
                    }
                    else
                    {
                        frame = p.frame;
                    }
                    bigLight += 1 - p.frame;
                    littleLight += 1 - p.frame;
                    break;
                case Breath.AUX_SPITE:
                    if (p.frame > 0.5f)
                    {
                        frame = 1 - p.frame;
                    }
                    else
                    {
                        frame = p.frame;
                    }
                    r = 0.7f;
                    g = 0.6f;
                    b = 0.5f;
                    frameIdx = 1 + p.flags % 4;
                    bigLight += 1 - p.frame;
                    littleLight += 1 - p.frame;
                    break;
                case Breath.AUX_SPITE_INFLAMMABLE:
                    r = 1;
                    g = 0.4f;
                    b = 0.4f;
                    if (p.frame > 0.5f)
                    {
                        frame = 1 - p.frame;
                    }
                    else
                    {
                        frame = p.frame;
                    }
                    // The tent is doubled, so the INFLAMMABLE puff reaches 1.0 at frame 0.5, and
                    // its scale is fixed at half size.
                    frame*=2;
                    frameIdx = 150 + p.flags % 4;
                    bigLight = 0.5f;
                    littleLight = 0.5f;
                    break;
                case Breath.AUX_GFADORN:
                    if (p.frame > 0.5f)
                    {
                        frame = 1 - p.frame;
                    }
                    else
                    {
                        frame = p.frame;
                    }
                    // GFADORN uses sprite 1 + flags % 4 with the same parity tints as Breath, and
                    // a doubled tent.
                    frameIdx = 1 + p.flags % 4;
                    if (p.flags % 2 == 0)
                    {
                        r = 0.6f;
                        g = 0.4f;
                        b = 0.6f;
                    }
                    else
                    {
                        r = 0.4f;
                        g = 0.6f;
                        b = 0.4f;
                    }
                    frame *= 2;
                    bigLight += 1 - p.frame;
                    littleLight += 1 - p.frame;
                    break;
                case Breath.AUX_INFLAME_TOUCH:
                    // The slash overlay is drawn only above frame 0.3. Its value rises as frame -
                    // 0.3 up to 0.35 at frame 0.65 and falls as 1 - frame after that, so the two
                    // pieces meet at 0.35; it is then scaled by 0.4.
                    if (p.frame > 0.3f)
                    {
                        if (p.frame > 0.65f)
                        {
                            frame = 1 - p.frame;
                        }
                        else
                        {
                            frame = p.frame - 0.3f;
                        }

                        frame *= 0.4f;
                        // This is the same eight-way slash cycle as in Breath.Draw, but without
                        // the extra quarter turn or the ff scale.
                        int facing = (int)(p.frame * 40);
                        int fac = Sprites.SPRITE_AIR_SLASH_1;
                        float off = 0;
                        float shX = 1;
                        float shY = 1;

                        facing %= 8;

                        if (facing % 2 == 0)
                        {
                            fac = Sprites.SPRITE_AIR_SLASH_DIAG_1;
                        }

                        off = (facing / 2) * MathHelper.PiOver2;


                        if (facing <= 1 || (facing >= 4 && facing <= 5))
                        {
                            shY = 0.5f;
                        }
                        else
                        {
                            shX = 0.5f;
                        }

                        if (hv.CoinToss(0.5f))
                        {
                            fac++;
                        }

                        ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(
                            ScrollManager.GetScreenLoc(p.loc, ScrollManager.INTERFACE), fac,
                            ScrollManager.cannedDepth[ScrollManager.INTERFACE] * new Vector2(shX, shY) * 0.65f, p.rotation + off, 0.8f, 0.8f, 0.8f, frame,
                            0.65005f);
                    }

                    // The grey core is drawn for every INFLAME_TOUCH trail, with a half-strength
                    // tent and a fixed 1.5 scale.
                    frameIdx = 9 + p.flags % 8;
                    r = 0.8f;
                    g = 0.8f;
                    b = 0.8f;
                    if (p.frame > 0.5f)
                    {
                        frame = 1 - p.frame;
                    }
                    else
                    {
                        frame = p.frame;
                    }
                    frame *= 0.5f;
                    bigLight = 1.5f;
                    littleLight = 1.5f;
                    break;
                case Breath.AUX_BFADORN:
                    break;
                case Breath.AUX_BGFADORN:
                    break;
            }


            // Here the first scale component is bigLight and the second is littleLight.
            ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(spot, frameIdx,
                new Vector2(bigLight, littleLight) * layer, p.rotation, r, g, b, frame,
                0.65005f);
        }
    }

    /// <summary>
    /// A spinning dot whose vertical velocity grows: Update adds 800 * frameTime to traj.Y before
    /// base.Update moves it.
    /// </summary>
    public class ChannelDot : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = Trig.GetAngle(traj, new Common.Vector2(0, 0));
            // p.flags is zeroed here, and Draw passes p.flags as the sprite index.
            p.flags = 0;
            p.aux = aux;

            p.owner = owner;
            // Draw turns frame into twit = frame * 40, so this start value gives 2.
            p.frame = 0.05f;
            p.rDir = hv.GetRandomFloat(-1, 1);

            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            p.traj.Y += frameTime*800;
            p.rotation += p.rDir * frameTime;
            base.Update(p, frameTime);
        }

        public override void Draw(Particle p, float brite)
        {
            float twit = p.frame * 40;



            // Unlike the breath particles, the scale here is multiplied by p.size.
            ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, ScrollManager.INTERFACE), p.flags,
                new Vector2(1, 1) * p.size * ScrollManager.cannedDepth[ScrollManager.INTERFACE]
                , p.rotation, 1, 1, 1, twit,
                0.65005f);

        }
    }
}
