/*
 * Drives a family of magic seeker particles in which each particle's aux code picks a variant.
 * Init sets the variant's lifetime in p.frame and its starting facing, velocity, position or
 * target. Update moves the particle, counts p.frame down, removes it at zero and hands the rest of
 * the step to a per-variant routine. Most routines spawn MAGIC_SEEKER, MAGIC_SEEKER_TRAIL,
 * MAGIC_BOMB or SMOKE particles through ParticleManager when the countdown crosses a fixed step,
 * then call AdoptHVals(p) on the child. PopulateHVals fills the hit values from the owner's weapon
 * or monster attack power, and Draw renders only the firestorm and books variants.
 */
using System;
using Common;
using ProjectMage.character;
using ProjectMage.hit;
using ProjectMage.player;
using ProjectMage.sfx;
using ProjectMage.texturesheet;
namespace ProjectMage.particles.particles.magic
{
    /// <summary>
    /// Every per-particle value lives on the Particle passed to each method, and some fields take
    /// on variant-specific meanings. p.face holds a target index for light and mech, a spawn
    /// countdown for blue heart, and a facing for books and hunger.
    /// </summary>
    public class MagicSeekerFarm : BaseParticle
    {
        /// <summary>
        /// Each constant is an aux code matched against p.aux in Init, Update, PopulateHVals,
        /// GetList, GetBigHit, GetPoiseAtk and Draw. A code not listed here, such as 2, reaches
        /// only the default paths: a lifetime of 1 and no per-variant update.
        /// </summary>
        private const int seeker_type_firestorm = 1;
        private const int seeker_type_lightning = 3;
        private const int seeker_type_fan = 4;
        private const int seeker_type_time = 6;
        private const int seeker_type_dirtwave = 7;
        private const int seeker_type_mech = 9;
        private const int seeker_type_demon = 10;
        private const int seeker_type_books = 12;
        private const int seeker_type_force = 15;
        private const int seeker_type_divine = 16;
        private const int seeker_type_hurt = 19;
        private const int seeker_type_dark = 21;
        private const int seeker_type_skeleton = 22;
        private const int seeker_type_release_fire = 24;
        private const int seeker_type_hurthard = 25;
        private const int seeker_type_fake_quake = 28;
        private const int seeker_type_goat = 33;
        private const int seeker_type_light = 34;
        private const int seeker_type_hunger = 38;
        private const int seeker_type_blue_heart = 39;
        private const int seeker_type_mask = 43;
        private const int seeker_type_traitor = 44;

        /// <summary>
        /// GetBigHit returns this value for the firestorm variant only; every other variant gets
        /// the base result.
        /// </summary>
        private const int hitType_firestorm = 1;

        public override void  Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.flags = flags;
            p.aux = aux;
            p.size = size;
            p.rotation = rotation;
            p.owner = owner;

            // Default lifetime of 1 for any variant whose case below leaves it alone, such as fan,
            // hurt, time and unlisted codes.
            p.frame = 1;
            // hv is replaced with a new Rand built from the integer sum of the spawn coordinates.
            // For example, loc (120.7, 45.2) gives 120 + 45 = 165, so spawns whose truncated
            // coordinates add up to the same number build Rand from the same value.
            hv = new Rand((int)loc.X + (int)loc.Y);
            switch (p.aux)
            {
                case seeker_type_traitor:
                    p.frame = 1f;
                    // An owner facing 0 flips the particle's rotation by half a turn. The guard on
                    // p.owner keeps an owner of -1 from indexing CharMgr.character.
                    if (p.owner > -1 && CharMgr.character[p.owner].face == 0)
                    {
                        p.rotation = (float)Math.PI;
                    }
                    break;

                case seeker_type_blue_heart:
                    p.frame = 1f;
                    // For blue heart, p.face is a countdown rather than a facing: UpdateBlueheart
                    // emits one child per step while it is above 0, so six children in total.
                    p.face = 6;
                    break;

                case seeker_type_hunger:
                    p.frame = 1f; 
                    // Only the sign of the horizontal velocity survives, and 0 counts as positive.
                    // For example, traj.X = -3.5 becomes -1 and then -1000, and traj.Y is forced
                    // to -200 regardless of input.
                    if (p.traj.X < 0)
                    {
                        p.traj.X = -1;
                    }
                    else
                    {
                        p.traj.X = 1;
                    }
                    p.traj.Y = -200f;
                    p.traj.X *= 1000f;

                    if (p.owner > -1)
                    {
                        Character c = CharMgr.character[p.owner];
                        // UpdateHunger mirrors its children's rotation when this face is 1 and
                        // copies the face onto each child.
                        p.face = c.face;
                    }
                    break;

                case seeker_type_light:
                    p.frame = 1.6f;
                    // p.face becomes the index of the character to aim at, or -1 if none is found.
                    // The AI's current target takes priority, and FindNearestTarget is the
                    // fallback when the AI is inactive or has no target. UpdateSheriff later
                    // passes this index as the children's flags.
                    p.face = -1;
                    if (p.owner > -1)
                    {
                        Character c = CharMgr.character[p.owner];
                        int target = -1;
                        if (c.charAI.active)
                        {
                            target = c.charAI.targetIdx;
                        }
                        if (target < 0)
                        {
                            target = FindNearestTarget(p);
                        }
                        if (target > -1)
                        {
                            p.face = target;
                        }
                    }
                    break;
                case seeker_type_mech:
                    // Same target selection as the light variant; only the spawn pattern in
                    // UpdateMech differs.
                    p.frame = 1.6f;
                    p.face = -1;
                    if (p.owner > -1)
                    {
                        Character c = CharMgr.character[p.owner];
                        int target = -1;
                        if (c.charAI.active)
                        {
                            target = c.charAI.targetIdx;
                        }
                        if (target < 0)
                        {
                            target = FindNearestTarget(p);
                        }
                        if (target > -1)
                        {
                            p.face = target;
                        }
                    }
                    break;
                case seeker_type_time:
                    // The time variant keeps the default lifetime of 1 and only moves when the
                    // owner's AI is active with a target. Otherwise it stays at the spawn
                    // location.
                    if (p.owner > -1)
                    {
                        Character c = CharMgr.character[p.owner];
                        int target = -1;
                        if (c.charAI.active)
                        {
                            target = c.charAI.targetIdx;
                        }
                        if (target > -1)
                        {
                            p.loc = CharMgr.character[target].loc;
                            
                            // The particle is placed 100 to 300 units from the target toward the
                            // owner's side and 100 to 110 units lower in Y. For example, a target
                            // at X 500 with the owner at X 800 puts it between X 600 and 800.
                            if(p.loc.X < c.loc.X)
                            {
                                p.loc.X += hv.GetRandomFloat(100f,300f);
                            }
                            else
                            {
                                p.loc.X -= hv.GetRandomFloat(100f,300f);
                            }
                            p.loc.Y -= hv.GetRandomFloat(100f, 110f);
                        }
                    }
                    break;
                case seeker_type_dark:
                    p.frame = 1f;
                    // The dark variant is stationary.
                    p.traj = new Vector2();
                    if (p.owner > -1 && CharMgr.character[p.owner].playerIdx > -1)
                    {
                        // Dark spawned by a player-controlled owner lives 0.9 instead of 1, which
                        // gives one fewer emission step in UpdateDark.
                        p.frame = 0.9f;
                    }
                    break;
                case seeker_type_demon:
                    p.frame = 1f;
                    break;
                case seeker_type_books:
                    // Books last 3 units: children spawn during the first 0.85, and Draw grows,
                    // holds and fades the sprite over the three units.
                    p.frame = 3f;
                    if (p.traj.X < 0)
                    {
                        p.face = 0;
                    }
                    else
                    {
                        p.face = 1;
                    }
                    if (p.owner > -1)
                    {
                        // The owner's facing, when there is an owner, overrides the facing taken
                        // from the velocity sign, and the velocity is then cleared so the book
                        // stays put.
                        p.face = CharMgr.character[p.owner].face;
                    }
                    p.traj = new Vector2();
                    break;
                case seeker_type_dirtwave:
                    // The dirtwave sound plays here once at spawn, because Update replaces the
                    // particle on its first step.
                    Sound.PlaySnd(Sound.sfxIdx, "flies", p.loc,false);
                    p.frame = 3f;
                    break;
                case seeker_type_firestorm:
                    // Firestorm gets a lifetime of 10, but UpdateFire explodes it once p.frame
                    // drops below 9, so it flies for at most 1 unit at five times the given speed.
                    p.frame = 10;
                    p.traj *= 5f;
                    break;
                case seeker_type_lightning:
                case seeker_type_skeleton:
                case seeker_type_goat:
                    // Rotation is derived from the velocity so that the child spawned in
                    // UpdateLightning points along the direction of travel.
                    p.rotation = Trig.GetAngle(p.traj, new Vector2());
                    break;
                case seeker_type_release_fire:
                    p.frame = 2f;
                    break;
                case seeker_type_hurthard:
                    // The hurthard variant is a stationary emitter with a short life of 0.5;
                    // UpdateHag ends it early if the owner is dying or being hit.
                    p.frame = (0.5f);
                    p.traj = new Vector2();
                    break;
                case seeker_type_divine:
                    // The divine variant is stationary with a lifetime of 0.6, which gives three
                    // emission steps in UpdateDivine.
                    p.frame = (0.6f);
                    p.traj = new Vector2();
                    break;
                case seeker_type_force:
                    p.frame = (1f);
                    break;
                case seeker_type_fake_quake:
                    p.frame = (1f);
                    break;
                case seeker_type_mask:
                    p.frame = (1f);
                    break;

            }
            
            // base.Init receives the original arguments, not the values adjusted above on p.
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            // pFrame keeps the pre-decrement lifetime. The routines compare (int)(pFrame * N) with
            // (int)(p.frame * N) to act when the countdown crosses a multiple of 1/N. For example,
            // with N = 10, going from 0.83 to 0.79 turns 8 into 7 and fires. A single step that
            // crosses several boundaries still fires only once.
            float pFrame = p.frame;
            p.loc += p.traj * frameTime;
            
            p.frame -= frameTime;
            

            // Expiry is checked before dispatch, so no variant routine ever runs with p.frame at
            // or below 0.
            if (p.frame <= 0)
            {
                p.exists = false;
                return;
            }

            switch (p.aux)
            {
                case seeker_type_force:
                    UpdateForce(p, frameTime, pFrame);
                    break;
                case seeker_type_lightning:
                case seeker_type_goat:
                case seeker_type_skeleton:
                    UpdateLightning(p,frameTime,pFrame);
                    break;
                case seeker_type_time:
                    UpdateTime(p, frameTime, pFrame);
                    break;
                case seeker_type_demon:
                    UpdateDemon(p, frameTime, pFrame);
                    break;
                case seeker_type_firestorm:
                    UpdateFire(p, frameTime, pFrame);
                    break;
                case seeker_type_blue_heart:
                    UpdateBlueheart(p, frameTime, pFrame);
                    break;
                case seeker_type_dark:
                    UpdateDark(p, frameTime, pFrame);
                    break;
                case seeker_type_mech:
                    UpdateMech(p, frameTime, pFrame);
                    break;
                case seeker_type_light:
                    UpdateSheriff(p, frameTime, pFrame);
                    break;
                case seeker_type_hunger:
                    UpdateHunger(p, frameTime, pFrame);
                    break;
                case seeker_type_books:
                    UpdateBooks(p, frameTime, pFrame);
                    break;
                case seeker_type_fake_quake:
                    UpdateHaze(p, frameTime, pFrame);
                    break;
                case seeker_type_mask:
                    UpdateMask(p, frameTime, pFrame);
                    break;
                case seeker_type_divine:
                    UpdateDivine(p, frameTime, pFrame);
                    break;
                case seeker_type_hurthard:
                    UpdateHag(p, frameTime, pFrame);
                    break;
                case seeker_type_dirtwave:
                case seeker_type_hurt:
                    // On their first update, dirtwave and hurt hand off to a normal-list
                    // MAGIC_SEEKER with the same aux and owner, size 0, flags 0, and this
                    // particle's moved position and velocity. The original then ends.
                    ParticleManager.AddNormalParticle(ParticleCatalog.MAGIC_SEEKER,
                        p.loc, p.traj, 0f, p.rotation, 0, p.aux, p.owner);
                    p.exists = false;
                    break;
                case seeker_type_release_fire:
                    // The release fire variant fires when 1.5 × frame changes its integer part.
                    // Starting from 2, the first step turns 3 into 2 and fires immediately, and it
                    // fires again below 4/3 and 2/3, so three children in total. Each is placed at
                    // a random offset from hv.GetRandomVec2(-500, 500, -300, 300).
                    if ((int)((pFrame * 1.5f)) != (int)((p.frame * 1.5f)))
                    {
                        Vector2 locTraj = new Vector2();

                        int part = ParticleManager.AddAdditiveParticle(
                            ParticleCatalog.MAGIC_SEEKER,
                            p.loc + hv.GetRandomVec2(-500, 500, -300, 300),
                            locTraj, 0f, 0f, p.flags, p.aux, p.owner);
                    }
                    break;
                case seeker_type_fan:
                    // Five children share the fan's velocity, with rotations offset by -1, -0.5,
                    // 0, 0.5 and 1 radian around p.rotation. The fan itself ends on its first
                    // update.
                    for(int i = 0; i < 5; i++)
                    {
                        ParticleManager.AddAdditiveParticle(
                        ParticleCatalog.MAGIC_SEEKER,
                        p.loc,
                        p.traj, 0f, p.rotation + ((float)i - 2f) * 0.5f,
                        0, p.aux, p.owner);
                    }
                    p.exists = false;
                    break;

                case seeker_type_traitor:
                    UpdateTraitor(p, frameTime, pFrame);
                    break;
        
            default:
                break;
            }
        }
        private void UpdateTraitor(Particle p, float frameTime, float pFrame)
        {
            // Starting from a lifetime of 1, the first step already crosses a tenth. That gives a
            // blast at about 0.99 and then at each tenth down to 0.6, each child rotated by up to
            // ±1 radian.
            if (p.frame > 0.5f)
            {
                if ((int)((pFrame * 10)) != (int)((p.frame * 10)))
                {
                    Sound.PlaySnd(Sound.sfxIdx, "chaosblast", p.loc);
                    ParticleManager.AddAdditiveParticle(
                        ParticleCatalog.MAGIC_SEEKER,
                        p.loc, p.traj, 1f, p.rotation + hv.GetRandomFloat(-1f, 1f), p.flags, p.aux, p.owner);
                }
            }
        }
        private void UpdateForce(Particle p, float frameTime, float pFrame)
        {
            if ((int)((pFrame * 10)) != (int)((p.frame * 10)))
            {
                // Only steps above 0.85 emit: the first update near 1.0 and the crossing at 0.9.
                // That makes two volleys of two mirrored bombs.
                if (p.frame > 0.85f)
                {
                    float frameMult = 1.0f - p.frame;
                    for (int i = 0; i < 2; i++)
                    {
                        Vector2 loc = new Vector2(i == 0 ? -1f : 1f, -1f);
                        // The horizontal spread grows as the lifetime drains. For example, at
                        // frame 0.9, frameMult is 0.1, so X = ±1200 × 0.2 = ±240; near 1.0 the
                        // spread is about ±120.
                        loc.X *= 1200f * (0.1f + frameMult);
                        loc.Y *= 100f;
                        loc += p.loc;
                        // Each bomb's Y is replaced by the ground height found by
                        // CharCols.GetGround, starting from 100 units above the seeker.
                        loc.Y = CharCols.GetGround(loc);

                        int part = ParticleManager.AddNormalParticle(
                            ParticleCatalog.MAGIC_BOMB,
                            loc,
                            new Vector2(), 1, 0, p.flags, p.aux, p.owner);
                        Sound.PlaySnd(Sound.sfxIdx, "forcebuild", loc);

                        if (part > -1)
                        {
                            // The index from AddNormalParticle belongs to the FORE_NORMAL list, so
                            // that list is where the bomb is looked up.
                            ParticleManager.particleList[ParticleManager.FORE_NORMAL].particle[part].AdoptHVals(p);
                        }
                    }
                }
            }
        }

        public override bool DestroyAfterOwnerDeath(Particle p)
        {
            // Release fire reports that it should be removed once its owner dies; every other
            // variant defers to the base rule.
            switch (p.aux)
            {
                case seeker_type_release_fire:
                    return true;
                default:
                    break;
            }
            
            return base.DestroyAfterOwnerDeath(p);
        }
        private void UpdateHag(Particle p, float frameTime, float pFrame)
        {
            if (p.owner > -1)
            {
                Character c = CharMgr.character[p.owner];
                // The hurthard emitter stops as soon as the owner has a dying frame or plays the
                // "fhit" animation.
                if (c.dyingFrame > 0 || c.anim.animName == "fhit")
                {
                    p.exists = false;
                    return;
                }
            }
            if ((int)((pFrame * 10)) != (int)((p.frame * 10)))
            {
                int part = ParticleManager.AddAdditiveParticle(
                    ParticleCatalog.MAGIC_SEEKER,
                    p.loc, p.traj, 0, p.rotation, 0, p.aux, p.owner);
            }
        }
        private void UpdateFire(Particle p, float frameTime, float pFrame)
        {
            // About 30 times per unit of lifetime, a trail spark is emitted within ±10 units of
            // the seeker with a random velocity of up to 100 per axis.
            if ((int)((pFrame * 30)) != (int)((p.frame * 30)))
            {
                int part = ParticleManager.AddAdditiveParticle(
                    ParticleCatalog.MAGIC_SEEKER_TRAIL,
                    p.loc + hv.GetRandomVec2(-1, 1, -1, 1) * 10,
                    hv.GetRandomVec2(-1, 1, -1, 1) * 100, hv.GetRandomFloat(0.5f, 1),
                    hv.GetRandomFloat(0, (float)Math.PI * 2f), 
                    p.flags, p.aux, p.owner);
                // Speed compounds with each trail spark. For example, 30 sparks multiply it by
                // 1.02^30, roughly 1.81.
                p.traj *= 1.02f;
            }

            // The explosion is triggered by whichever comes first: 1 unit of flight (frame below
            // 9), a collision at the current position, or HitManager.CheckHit reporting a hit.
            if (p.frame < 9f || CharCols.TestCol(p.loc) || HitManager.CheckHit(p))
            {
                Sound.PlaySnd(Sound.sfxIdx, "boom", p.loc);
                Sound.PlaySnd(Sound.sfxIdx, "firethunder", p.loc);
                // This undoes the movement Update applied this step, so the burst is centered at
                // the previous position rather than inside whatever was hit.
                p.loc -= p.traj * frameTime;
                // The 32 passes produce 32 fast sparks (2200 to 4000 speed) in random directions,
                // 16 smoke puffs on even passes, and 32 seekers at speed 900. p.rotation serves as
                // scratch for the angle because the particle is discarded right after.
                for (int i = 0; i < 32; i++)
                {
                    p.rotation = hv.GetRandomFloat(0, (float)Math.PI * 2f);
                    ParticleManager.AddAdditiveParticle(
                        ParticleCatalog.MAGIC_SEEKER_TRAIL,
                        p.loc,
                        new Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation)) * hv.GetRandomFloat(2200, 4000),
                        hv.GetRandomFloat(2, 2.5f),
                        hv.GetRandomFloat(0, (float)Math.PI * 2f),
                         p.flags, p.aux, p.owner);

                    if (i % 2 == 0)
                    {
                        p.rotation = hv.GetRandomFloat(0, (float)Math.PI * 2f);
                        ParticleManager.AddBackAdditiveParticle(
                            ParticleCatalog.SMOKE,
                            p.loc,
                        new Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation)) * hv.GetRandomFloat(0, 900),
                        hv.GetRandomFloat(2, 2.5f),
                            p.rotation,
                            p.flags,1,p.owner);
                    }


                    // The seekers form an even ring: pass i uses angle i/32 of a full turn. For
                    // example, pass 8 gets π/2.
                    p.rotation = (float)i / 32f * ((float)Math.PI * 2f);
                    ParticleManager.AddAdditiveParticle(
                        ParticleCatalog.MAGIC_SEEKER,
                        p.loc,
                        new Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation)) * 900,
                        hv.GetRandomFloat(2, 2.5f),
                        p.rotation,p.flags, p.aux, p.owner);
                }
                p.exists = false;
            }
        }
        private void UpdateBlueheart(Particle p, float frameTime, float pFrame)
        {
            if (p.owner > -1)
            {
                Character c = CharMgr.character[p.owner];
                // Every update pins the heart 40 units above the owner in Y.
                p.loc = c.loc + new Vector2(0f, -40f);

                // Each 1/30 step spends one unit of the p.face countdown. Children get sizes 6, 5,
                // 4, 3, 2 and 1 in turn, rotated π when the owner's face is 1, so the sequence
                // finishes within about 0.2 of lifetime.
                if ((int)((pFrame * 30)) != (int)((p.frame * 30)) && p.face > 0)
                {
                    int part = ParticleManager.AddAdditiveParticle(
                        ParticleCatalog.MAGIC_SEEKER,
                        p.loc,
                        new Vector2(),
                        p.face, c.face == 1 ? (float)Math.PI : 0f, p.flags, p.aux, p.owner);
                    p.face--;
                    if (part > -1)
                    {
                        ParticleManager.particleList[ParticleManager.FORE_ADD].particle[part].AdoptHVals(p);
                    }
                }
            }
        }
        private void UpdateHunger(Particle p, float frameTime, float pFrame)
        {
            // Each sound plays exactly once, on the step where the lifetime crosses its threshold.
            if (pFrame > 0.98f && p.frame <= 0.98f)
            {
                Sound.PlaySnd(Sound.sfxIdx, "maw", p.loc);
            }
            if (pFrame > 0.88f && p.frame <= 0.88f)
            {
                Sound.PlaySnd(Sound.sfxIdx, "maw4", p.loc);
            }

            if ((int)((pFrame * 30)) != (int)((p.frame * 30)))
            {
                // The rotation is a random value between 2 and 3.14 radians, mirrored for face 1
                // to π minus that value. For example, 2.5 becomes about 0.64.
                float rotation = hv.GetRandomFloat(2f, 3.14f);
                if (p.face == 1)
                {
                    rotation = -(rotation) + (float)Math.PI;
                }
                int part = ParticleManager.AddNormalParticle(
                    ParticleCatalog.MAGIC_SEEKER,
                    p.loc + hv.GetRandomVec2(-10, 10, -100, 0),
                    new Vector2(), 0, rotation, p.flags, p.aux, p.owner);
                if (part > -1)
                {
                    ParticleManager.particleList[ParticleManager.FORE_NORMAL].particle[part].face = p.face;
                    ParticleManager.particleList[ParticleManager.FORE_NORMAL].particle[part].AdoptHVals(p);
                }
            }
            // Hunger ends at frame 0.7, using only 0.3 of its lifetime of 1. That is about nine
            // 1/30 steps, each spitting a child from up to 100 units above the moving seeker.
            if (p.frame < 0.7f)
            {
                p.exists = false;
            }
        }
        private void UpdateLightning(Particle p, float frameTime, float pFrame)
        {
            // On the first update, lightning, goat and skeleton are replaced by an additive seeker
            // with the same velocity, rotation and aux at the already advanced position.
            int part = ParticleManager.AddAdditiveParticle(
                ParticleCatalog.MAGIC_SEEKER,
                p.loc,p.traj,0, p.rotation,0, p.aux, p.owner);
            if (part > -1)
            {
                ParticleManager.particleList[ParticleManager.FORE_ADD].particle[part].AdoptHVals(p);
            }
            p.exists = false;

        }
        private void UpdateDemon(Particle p, float frameTime, float pFrame)
        {
            // With a lifetime of 1, steps of 1/5 above 0.7 fire twice: on the first update and at
            // 0.8.
            if (p.frame > 0.7f && (int)((pFrame * 5)) != (int)((p.frame * 5)))
            {
                int target = -1;
                if (p.owner > -1 && CharMgr.character[p.owner].charAI.active)
                {
                    target = CharMgr.character[p.owner].charAI.targetIdx;
                }

                if (target == -1)
                {
                    target = FindNearestTarget(p, true);
                }
                Vector2 loc = p.loc;
                if (target > -1)
                {
                    loc = CharMgr.character[target].loc;
                }

                // The first strike, above 0.85, lands 0 to 800 units to the right of the target.
                // The second lands 0 to 800 to the left.
                bool right = p.frame > 0.85f;
                float leftLim = -800;
                float rightLim = 800;
                if (right)
                {
                    leftLim = 0;
                }
                else
                {
                    rightLim = 0;
                }

                // Both Y bounds are -500, so the vertical offset is always exactly -500 before the
                // ground lookup replaces it.
                loc += hv.GetRandomVec2(leftLim, rightLim, -500, -500);

                loc.Y = CharCols.GetGround(loc);

                // From the ground, the point climbs 32 to 40 units per pass, up to 12 passes. If
                // it hits a collision, it drops back 32 to 64 units, which keeps the strike below
                // a ceiling.
                for (int i = 0; i < 12; i++)
                {
                    loc.Y -= hv.GetRandomFloat(32, 40);
                    if (CharCols.TestCol(loc))
                    {
                        loc.Y += hv.GetRandomFloat(32, 64);
                        break;
                    }
                }

                // The strike's rotation is a quarter turn with up to 0.1 radian of jitter.
                int partIdx = ParticleManager.AddAdditiveParticle(
                   ParticleCatalog.MAGIC_SEEKER, loc, new Vector2(),
                   0, (float)(Math.PI / 2f) + hv.GetRandomFloat(-0.1f, 0.1f), p.flags, p.aux, p.owner);
                if (partIdx > -1)
                {
                    ParticleManager.particleList[ParticleManager.FORE_ADD].particle[partIdx].AdoptHVals(p);
                }
            }

        }
        private void UpdateMech(Particle p, float frameTime, float pFrame)
        {
            // Between lifetime 1.6 and 1 there are about twelve 1/20 steps. Each places a child
            // within 150 units on each axis, sized frame + 0.5 so the children shrink from about
            // 2.1 to 1.5. The target index from p.face is passed as flags.
            if (p.frame > 1f && (int)((pFrame * 20)) != (int)((p.frame * 20)) && p.owner > -1)
            {
                int part = ParticleManager.AddAdditiveParticle(
                    ParticleCatalog.MAGIC_SEEKER, p.loc + hv.GetRandomVec2(-1, 1, -1, 1) * 150,
                    new Vector2(), p.frame + 0.5f,
                        (CharMgr.character[p.owner].face > 0) ? 0 : (float)Math.PI, p.face, p.aux, p.owner);
                if (part > -1)
                {
                    ParticleManager.particleList[ParticleManager.FORE_ADD].particle[part].AdoptHVals(p);
                }
            }
        }
        private void UpdateTime(Particle p, float frameTime, float pFrame)
        {
            int part = -1;
            // On the first update, this places a refraction MAGIC_BOMB at the repositioned spot,
            // then the time particle ends.
            part = ParticleManager.AddRefractParticle(                    
                    ParticleCatalog.MAGIC_BOMB,p.loc,new Vector2(),0.5f,0,p.flags,p.aux,p.owner);
            if (part > -1)
            {
                // The size passed to AddRefractParticle is overwritten here to 0.75.
                ParticleManager.particleList[ParticleManager.FORE_REFRACT].particle[part].size = 0.75f;
                ParticleManager.particleList[ParticleManager.FORE_REFRACT].particle[part].AdoptHVals(p);
            }
            p.exists = false;
        }
        private void UpdateBooks(Particle p, float frameTime, float pFrame)
        {
            // Only the first 0.85 of the 3-unit lifetime emits. The sound repeats every 1/5 and
            // children spawn every 1/15, with size 3 - frame growing from about 0 to 0.85. The
            // book's facing is passed as flags.
            if (p.frame > 3f - 0.85f)
            {
                if ((int)((pFrame * 5)) != (int)((p.frame * 5)))
                {
                    Sound.PlaySnd(Sound.sfxIdx, "chaosloop", p.loc);

                }

                if ((int)(pFrame * 15) != (int)(p.frame * 15))
                {
                    int partIdx = ParticleManager.AddAdditiveParticle(
                        ParticleCatalog.MAGIC_SEEKER, p.loc, new Vector2(),
                        3f - p.frame, 0f, p.face, p.aux, p.owner);
                    if (partIdx > -1)
                    {
                        ParticleManager.particleList[ParticleManager.FORE_ADD].particle[partIdx].AdoptHVals(p);
                    }
                }

            }
        }
        private void UpdateDivine(Particle p, float frameTime, float pFrame)
        {
            // Starting at 0.6, 1/5 steps fire on the first update and at 0.4 and 0.2, so three
            // children carry the same velocity and rotation.
            if ((int)((pFrame * 5)) != (int)((p.frame * 5)))
            {
                int part = ParticleManager.AddAdditiveParticle(
                    ParticleCatalog.MAGIC_SEEKER, p.loc, p.traj, 0, p.rotation, 0, p.aux, p.owner);
                if (part > -1)
                {
                    ParticleManager.particleList[ParticleManager.FORE_ADD].particle[part].AdoptHVals(p);
                }
            }
        }
        private void UpdateHaze(Particle p, float frameTime, float pFrame)
        {
            // On the first update, this spawns three refraction seekers with a horizontal speed of
            // up to 170 and a vertical speed of 500 to 600, then ends. UpdateMask does the same
            // with two additive children.
            for (int i = 0; i < 3; i++)
            {
                int part = ParticleManager.AddRefractParticle(
                    ParticleCatalog.MAGIC_SEEKER, p.loc,
                    hv.GetRandomVec2(-170, 170, 500, 600),
                    0f, 0f, p.flags, p.aux, p.owner);
                if (part > -1)
                {
                    ParticleManager.particleList[ParticleManager.FORE_REFRACT].particle[part].AdoptHVals(p);
                }
            }
            p.exists = false;
        }
        private void UpdateMask(Particle p, float frameTime, float pFrame)
        {
            for (int i = 0; i < 2; i++)
            {
                int part = ParticleManager.AddAdditiveParticle(
                    ParticleCatalog.MAGIC_SEEKER, p.loc,
                    hv.GetRandomVec2(-170, 170, 500, 600),
                    0f, 0f, p.flags, p.aux, p.owner);
                if (part > -1)
                {
                    ParticleManager.particleList[ParticleManager.FORE_ADD].particle[part].AdoptHVals(p);
                }
            }
            p.exists = false;
        }

        private void UpdateSheriff(Particle p, float frameTime, float pFrame)
        {
            // This works like UpdateMech but with a tighter scatter (±100 in X, ±50 in Y) and 1/10
            // steps. That gives about six children between lifetime 1.6 and 1.
            if (p.frame > 1f && (int)((pFrame * 10)) != (int)((p.frame * 10)) && p.owner > -1)
            {
                int part = ParticleManager.AddAdditiveParticle(
                    ParticleCatalog.MAGIC_SEEKER, p.loc + hv.GetRandomVec2(-2, 2, -1, 1) * 50,
                    new Vector2(), p.frame + 0.5f,
                        CharMgr.character[p.owner].face > 0 ? 0 : (float)Math.PI,p.face, p.aux, p.owner);
                if (part > -1)
                {
                    ParticleManager.particleList[ParticleManager.FORE_ADD].particle[part].AdoptHVals(p);
                }
            }
        }
        private void UpdateDark(Particle p, float frameTime, float pFrame)
        {
            // The blast sound plays once, on the step where the remaining lifetime crosses 0.1.
            if (pFrame > 0.1f && p.frame <= 0.1f)
            {
                Sound.PlaySnd(Sound.sfxIdx, "blast", p.loc);
            }

            // Above 0.5, a refraction child spawns every 1/10 step with this particle's ID as
            // flags. From 1.0 that is five children (at about 0.99, 0.9, 0.8, 0.7 and 0.6); the
            // player's 0.9 lifetime gives four.
            if (p.frame > 0.5f && (int)((pFrame * 10)) != (int)((p.frame * 10)))
            {
                Sound.PlaySnd(Sound.sfxIdx, "shinebase", p.loc);

                int part = ParticleManager.AddRefractParticle(
                    ParticleCatalog.MAGIC_SEEKER, p.loc, new Vector2(), 0f, 0f, p.ID, p.aux, p.owner);
                if (part > -1)
                {
                    ParticleManager.particleList[ParticleManager.FORE_REFRACT].particle[part].AdoptHVals(p);
                }
            }
        }

        /// <summary>
        /// Firestorm goes to the additive list and dark to the refraction list; the base decides
        /// every other variant's list.
        /// </summary>
        public override int GetList(int elem)
        {
            switch (elem)
            {
                case seeker_type_firestorm:
                    return ParticleManager.FORE_ADD;
                case seeker_type_dark:
                    return ParticleManager.FORE_REFRACT;
            }

            return base.GetList(elem);
        }

        /// <summary>
        /// Every seeker variant asks for hit values.
        /// </summary>
        public override bool NeedsHVals(Particle p)
        {
            return true;
        }

        public override int GetBigHit(Particle p)
        {
            switch (p.aux)
            {
                case seeker_type_firestorm:
                    return hitType_firestorm;
            }
            return base.GetBigHit(p);
        }

        /// <summary>
        /// When the owner index is -1 or the owner no longer exists, nothing is written and hVals
        /// keeps its incoming values.
        /// </summary>
        public override void PopulateHVals(float[] hVals, Particle p)
        {
            if(p.owner > -1 && CharMgr.character[p.owner].exists)
            {
                Character c = CharMgr.character[p.owner];
                if(c.playerIdx > -1)
                {
                    Player pl = c.GetPlayer();
                    // For a player owner, the whole array comes from the equipment of the weapon
                    // in the current slot before the per-variant scale below is applied.
                    pl.equipment.PopulateHVals(hVals,
                        pl.equipment.GetWeaponSlotIdx(),true,true);
                    float mult = 1f;
                
                            // The scale is 1 for variants not listed. For example, a books seeker
                            // with 50 in hVals[0] ends up with 5.
                            switch (p.aux)
                            {
                                case seeker_type_demon:
                                    mult = 0.5f;
                                    break;
                                case seeker_type_hunger:
                                    mult = 0.2f;
                                    break;
                                case seeker_type_books:
                                    mult = 0.1f;
                                    break;
                                case seeker_type_dirtwave:
                                    mult = 0.2f;
                                    break;
                                case seeker_type_fan:
                                    mult *= 0.3f;
                                    break;
                                case seeker_type_light:
                                    mult *= 0.4f;
                                    break;
                                case seeker_type_blue_heart:
                                    mult *= 0.3f;
                                    break;
                                case seeker_type_dark:
                                    mult *= 0.25f;
                                    break;
                            }
            
                    for (int i = 0; i < hVals.Length; i++)
                        
                    {
                        
                        hVals[i] *= mult;
                    }
                }
                else
                {
                    // For a monster owner, only the slots named in the case are written, and any
                    // other slots keep their incoming values. For example, with mp 40, firestorm
                    // sets hVals[1] to 60.
                    Bestiary.monsters.MonsterDef def
                        = Bestiary.monsters.MonsterCatalog.monsterDef[c.monsterIdx];

                    float mp = GetMonsterAttackPower(c,def);

                    switch (p.aux)
                    {
                        case seeker_type_firestorm:
                            hVals[1] = mp *1.5f;
                            break;
                        case seeker_type_dirtwave:
                            hVals[2] = mp * 0.25f;
                            hVals[0] = mp * 0.25f;
                            break;
                        case seeker_type_hurt:
                            hVals[5] = mp * 0.5f;
                            hVals[0] = mp * 0.5f;
                            break;
                        case seeker_type_books:
                            hVals[5] = mp * 0.5f;
                            hVals[4] = mp * 0.5f;
                            break;
                        case seeker_type_release_fire:
                            hVals[5] = mp * 0.65f;
                            break;
                        case seeker_type_hurthard:
                            hVals[5] = mp * 0.5f;
                            hVals[3] = mp * 0.5f;
                            break;
                        case seeker_type_dark:
                            hVals[5] = mp;
                            break;
                        case seeker_type_fan:
                            hVals[3] = mp;
                            break;
                        case seeker_type_lightning:
                            hVals[4] = mp * 0.5f;
                            hVals[1] = mp * 0.5f;
                            break;
                        case seeker_type_goat:
                            hVals[2] = mp * 0.5f;
                            hVals[4] = mp * 0.5f;
                            break;
                        case seeker_type_divine:
                            hVals[4] = mp * 0.35f;
                            break;
                        case seeker_type_mech:
                            hVals[0] = mp * 0.5f;
                            hVals[3] = mp * 0.5f;
                            break;
                        // All monster variants without a case, such as demon, hunger, light,
                        // traitor and force, put the full attack power in hVals[0].
                        default:
                            hVals[0] = mp;

                            break;
                    }
                }                                                                  
            }
        }

        public override float GetPoiseAtk(Particle p)
        {
            // Firestorm reports a poise attack of 20; every other variant uses the base value.
            switch (p.aux)
            {
                case seeker_type_firestorm:
                    return 20f;
            }
            return base.GetPoiseAtk(p);
        }

        public override void Draw(Particle p, float brite)
        {
            Vector2 screenLoc = ScrollManager.GetScreenLoc(p.loc);

            // Only the first canned depth is used, as a uniform scale factor for every sprite
            // drawn here.
            float depth = ScrollManager.cannedDepth[0];
            switch (p.aux)
            {
                case seeker_type_firestorm:
                    // sz is frame × 10 capped at 1. Firestorm explodes before its frame falls
                    // below 9, so sz is 1 throughout its visible life.
                    float sz = p.frame * 10;
                    if (sz > 1)
                    {
                        sz = 1;
                    }

                    // A base sprite from cell 0 is drawn with the values 1, 0.6, 0.3 and half of
                    // sz, under four overlay cells drawn with 1, 1, 1 and sz.
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(screenLoc,
                        0,
                        new Vector2(1f,1f)*depth, 0f, 
                        1f, 0.6f, 0.3f, sz*0.5f, 0.65005f);

                        // Cells 150 to 153 rotate by frame × (i - 1.5), that is -1.5, -0.5, 0.5
                        // and 1.5 times the remaining lifetime, so they fan apart early and
                        // converge as it drains.
                        for (int i = 0; i < 4; i++)
                        {
                            Textures.tex[ParticleManager.spritesTexIdx].Draw(screenLoc, 
                            150 + i,
                            new Vector2(1f, 1f) * depth, p.frame*((float)i - 1.5f), 1, 1, 1, sz, 0.65005f);
                        }
                    break;
                case seeker_type_books:
                    // The books sprite scales up over the first unit (3 - frame), holds at 1
                    // through the middle unit, and shrinks with the frame over the last unit.
                    sz = 1f;
                    if (p.frame > 2f)
                    {
                        sz = 3f - p.frame;
                    }
                    else if (p.frame > 1)
                    {
                        sz = 1f;
                    }else
                    {
                        sz = p.frame;
                    }
                    for (int i = 0; i < 4; i++)
                    {
                        // Cells 9 to 12 rotate by frame² × 0.1 × (i - 1.5). For example, at frame
                        // 3 the outer cells are turned ±1.35 radians, and the spread closes
                        // quadratically toward 0.
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(screenLoc,
                        9 + i,
                        new Vector2(3f, 3f)*depth, p.frame * ((float)i - 1.5f)*0.1f*p.frame, 0.8f, 0.75f, 0.7f, sz,
                            0.65005f);
                    }
                    break;
            }
        }

    }
}
