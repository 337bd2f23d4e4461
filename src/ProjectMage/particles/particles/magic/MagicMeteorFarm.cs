/*
 * Runs a family of spell effects chosen by the particle's aux value, and six of the eight handled
 * values draw nothing and only emit other particles. Init sets each aux's starting frame, face and
 * trajectory. Update calls base.Update first and then compares the frame saved beforehand with the
 * new one, so each branch fires once when the frame crosses a fixed value or a 1/10, 1/20, 1/30 or
 * 1/60 step. face and flags double as counters, phase markers and, for aux 44, a target index. Hit
 * values from PopulateHVals pass on to spawned particles through AdoptHVals.
 */
using System;
using Common;
using ProjectMage.director;
using ProjectMage.character;
using ProjectMage.sfx;
using ProjectMage.player;
using ProjectMage.texturesheet;
using Bestiary.monsters;

namespace ProjectMage.particles.particles.magic
{
    public class MagicMeteorFarm : BaseParticle
    {
        /// <summary>
        /// Copies the arguments onto the particle and applies the per-aux setup. It then calls
        /// base.Init with the original arguments, not the adjusted fields.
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
            p.frame = 1f;
                    
            switch (p.aux)
            {
                // Frame 5 leaves room for UpdateTraitor's phases at 4.95, 3 and 2. Without an
                // owner (owner -1 or lower), flags and traj keep the caller's values and
                // PopulateHVals writes nothing.
                case 44:
                    p.frame = 5f;
                    if (p.owner > -1)
                    {
                        Character c = CharMgr.character[p.owner];
                        if (c.charAI.active == true)
                        {
                            // flags now holds the character index that UpdateTraitor steers
                            // toward, taken from the AI when it is active and otherwise from
                            // FindNearestTarget; a value of -1 or lower turns steering off. Facing
                            // 1 launches along +X at 500, and any other facing along -X.
                            p.flags = c.charAI.targetIdx;
                        }
                        else
                        {
                            p.flags = FindNearestTarget(p);
                        }
                        if (c.face == 1)
                        {
                            p.traj = new Vector2(500, 0);
                        }
                        else
                        {
                            p.traj = new Vector2(-500, 0);
                        }
                    }
                    PopulateHVals(p.hVals, p);
                    break;
                // traj becomes a unit vector along the owner's facing, with rotation 0 or pi;
                // UpdateGold later scales its X by 300.
                case 45:
                    p.frame = 1f;
                    if (p.owner > -1)
                    {
                        p.face = CharMgr.character[p.owner].face;
                        if (p.face == 1) { p.traj = new Vector2(1, 0); p.rotation = 0; } else { p.traj = new Vector2(-1, 0); p.rotation = (float)Math.PI; }
                    }
                    break;
                // face 3 counts the seekers still to spawn. Update lowers it after each successful
                // spawn and removes the particle at 0.
                case 19:
                    p.frame = 1f;
                    Sound.PlaySnd(Sound.sfxIdx, "skull1", p.loc);
                    p.face = 3;
                    break;
                case 7:
                    p.frame = 3f;
                    break;
                // face 10 is the number of meteors UpdateSkyLit spends. Rotation sits half a
                // radian off pi/2: facing 1 gives pi/2 - 0.5, and facing 0 gives pi/2 + 0.5.
                case 33:
                    p.frame = 1f;
                    p.face = 10;
                    if (p.owner > -1) { Character c = CharMgr.character[p.owner]; p.rotation = (float)(Math.PI / 2) + (float)(c.face - .5f) * -1f; }
                    break;
                // traj snaps to horizontal by the sign of its X, with an X of 0 counting as
                // positive, and then gets speed 900.
                case 17:
                    p.frame = 1f;
                    if (p.traj.X < 0) { p.traj = new Vector2(-1, 0); } else { p.traj = new Vector2(1, 0); }
                    p.traj *= 900f;
                    break;
                case 35:
                    p.frame = 3f;
                    p.face = -1;
                    break;
                // Update mirrors meteor angles when the copied facing is 0. Frame 3 matches the
                // fade ramp in Draw.
                case 1:
                    p.frame = 3f;
                    if (p.owner > -1)
                    {
                        p.face = CharMgr.character[p.owner].face;
                    }
                    break;
                default:
                    break;
            }
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        /// <summary>
        /// Returns true for aux 44; every other aux value defers to the base class.
        /// </summary>
        public override bool NeverOverrideWithBackList(int aux)
        {
 	        if (aux == 44) { return true; }
            return base.NeverOverrideWithBackList(aux);
        }

        /// <summary>
        /// pFrame is taken before base.Update so the branches can detect crossings during this
        /// update. Nothing below runs once exists is false.
        /// </summary>
        public override void Update(Particle p, float frameTime)
        {
            Vector2 loc = p.loc;
            float pFrame = p.frame;
            base.Update(p, frameTime);

            if (p.exists == true)
            {
                switch (p.aux)
                {
                    case 44:
                        UpdateTraitor(p, frameTime, pFrame);
                        break;
                    case 45:
                        UpdateGold(p, frameTime, pFrame);
                        break;
                    case 19:
                        // Fires whenever the integer part of frame*30 changes, e.g. frame 0.72 to
                        // 0.65 gives 21 then 19. Each seeker turns (1 - frame) radians from
                        // p.rotation, added when the rotation is above pi/2 and subtracted
                        // otherwise; rotation 2.0 at frame 0.9 gives 2.1. A failed add leaves face
                        // unchanged, so the next crossing retries. Each spawned seeker's hit
                        // values are halved.
                        if ((int)(p.frame * 30) != (int)(pFrame * 30))
                        {
                            int incr = ParticleManager.AddNormalParticle(ParticleCatalog.MAGIC_SEEKER, p.loc, p.traj, 0f, p.rotation + (1f - p.frame) * (p.rotation > Math.PI / 2 ? 1 : -1), 0, p.aux, p.owner);
                            if (incr > -1)
                            {
                                p.face--;
                                Particle skull = ParticleManager.particleList[ParticleManager.FORE_NORMAL].particle[incr];
                                skull.frame = 3f;
                                if (skull.hasHVals == true)
                                {
                                    for (int i = 0; i < skull.hVals.Length; i++)
                                    {
                                        skull.hVals[i] *= .5f;
                                    }
                                }
                            }
                        }

                        if (p.face <= 0)
                        {
                            p.exists = false;
                        }
                        break;
                    case 7:
                        // Acts as a one-shot relay: one seeker with frame 3 spawns here, and this
                        // particle removes itself on the same update whether or not the add
                        // succeeded.
                        int incrStar = ParticleManager.AddNormalParticle(ParticleCatalog.MAGIC_SEEKER, p.loc, p.traj, 0f, p.rotation, 0, p.aux, p.owner);
                        if (incrStar > -1)
                        {
                            Particle star = ParticleManager.particleList[ParticleManager.FORE_NORMAL].particle[incrStar];
                            star.frame = 3f;
                        }
                        p.exists = false;
                        break;
                    case 33:
                        UpdateSkyLit(p, frameTime, pFrame);
                        break;
                    case 17:
                        UpdateLight(p, frameTime, pFrame);
                        break;
                    case 35:
                        UpdateOath(p, frameTime, pFrame);
                        break;
                    case 1:
                        // Each 1/60 step places two trail particles around loc. The first has its
                        // 200–210 radius scaled by hv.GetRandomFloat(0, 1), which puts it inside
                        // the ring; the second sits on the ring. Size is halved only when a radius
                        // is exactly 0.
                        if ((int)(p.frame * 60) != (int)(pFrame * 60))
                        {
                            for (int i = 0; i < 2; i++)
                            {
                                float theta = hv.GetRandomFloat(0, (float)Math.PI * 2);
                                float radius = hv.GetRandomFloat(200f, 210f);

                                if (i == 0)
                                {
                                    radius *= hv.GetRandomFloat(0, 1);
                                }

                                ParticleManager.AddAdditiveParticle(
                                    ParticleCatalog.MAGIC_METEOR_TRAIL,
                                    p.loc + new Vector2((float)Math.Cos(theta), (float)Math.Sin(theta)) * radius,
                                    new Vector2(),
                                    hv.GetRandomFloat(.7f, .8f) * (radius == 0 ? .5f : 1f),
                                    0,
                                    p.flags,
                                    p.aux,
                                    p.owner);
                            }
                        }

                        // Between frame 0.35 and 1.7, each 1/10 step launches a meteor at speed
                        // 1800 from a point 50–150 from loc and plays a sound there. The angle
                        // tracks the frame within ±0.2, so the volley sweeps as the frame changes.
                        // Facing 0 mirrors it as pi - angle: frame 1.0 gives about 1.0 rad, or
                        // 2.14 mirrored.
                        if ((p.frame < 1.7f) && (p.frame > .35f) && (int)(p.frame * 10) != (int)(pFrame * 10))
                        {
                            float theta = hv.GetRandomFloat(0, (float)Math.PI * 2);
                            float radius = hv.GetRandomFloat(50f, 150f);
                            float angle = hv.GetRandomFloat(-.2f, .2f) + p.frame;

                            if (p.face == 0)
                            {
                                angle = (float)Math.PI - angle;
                            }

                            Vector2 offset = p.loc + new Vector2((float)Math.Cos(theta), (float)Math.Sin(theta)) * radius;
                            Sound.PlaySnd(Sound.sfxIdx, "firebase", offset);

                            int incrLit = ParticleManager.AddAdditiveParticle(
                                ParticleCatalog.MAGIC_METEOR,
                                offset,
                                new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * 1800f,
                                0f,
                                angle, 
                                p.flags,
                                p.aux,
                                p.owner);
                            if (incrLit > -1)
                            {
                                ParticleManager.particleList[ParticleManager.FORE_ADD].particle[incrLit].AdoptHVals(p, 1f);
                            }
                        }
                        
                        break;
                    default:
                        break;
                }
            }
        }
        
        /// <summary>
        /// Each 1/10 step above frame 0.75 emits a meteor. With traj.X at ±1 from Init, the base
        /// velocity is (±300, -300), shifted up to 150 per axis by hv.GetRandomVec2.
        /// </summary>
        private void UpdateGold(Particle p, float frameTime, float pFrame)
        {
            if ((int)(pFrame * 10) != (int)(p.frame * 10) && p.frame > .75f)
            {
                ParticleManager.AddAdditiveParticle
                    (ParticleCatalog.MAGIC_METEOR,
                    p.loc,
                    new Vector2(p.traj.X * 300, -300) + hv.GetRandomVec2(-150, 150, -150, 150),
                    0,
                    p.rotation,
                    0,
                    p.aux,
                    p.owner);
            }
        }

        /// <summary>
        /// Acts only for an owner that exists. A type-1 monster supplies val through
        /// GetMonsterAttackPower. A player character hands the whole array to its equipment for the
        /// weapon slot and returns. Anything else keeps val at 1. Only aux 44 then writes, putting
        /// half of val in indices 2 and 4 (val 8 gives 4); other aux values leave the array
        /// unchanged.
        /// </summary>
        public override void PopulateHVals(float[] hVals, Particle p)
        {
            if (p.owner > -1)
            {
                if (CharMgr.character[p.owner].exists == true)
                {
                    Character c = CharMgr.character[p.owner];
                    MonsterDef m = MonsterCatalog.monsterDef[c.monsterIdx];

                    float val = 1f;
                    if (m.type == 1)
                    {
                        val = GetMonsterAttackPower(c, m);
                    }
                    else
                    {
                        if (c.playerIdx > -1)
                        {
                            Player pl = c.GetPlayer();
                            pl.equipment.PopulateHVals(hVals, pl.equipment.GetWeaponSlotIdx(), true, true);
                            return;
                        }
                    }

                    switch (p.aux)
                    {
                        case 44:
                            hVals[2] = val * .5f;
                            hVals[4] = val * .5f;
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Runs in phases as frame falls from 5. Crossing 4.95 spawns one MAGIC_BOMB with the same
        /// arguments and hit values. Above frame 1 the particle steers on each 1/30 step. Crossing
        /// 2 bursts into 20 streaks and resets frame to 1, which ends steering.
        /// </summary>
        private void UpdateTraitor(Particle p, float frameTime, float pFrame)
        {
            if (pFrame >= 4.95f && p.frame < 4.95f)
            {
                int incrFireStorm = ParticleManager.AddAdditiveParticle(ParticleCatalog.MAGIC_BOMB, p.loc, p.traj, p.size, p.rotation, p.flags, p.aux, p.owner);
                if (incrFireStorm > -1)
                {
                    ParticleManager.particleList[ParticleManager.FORE_ADD].particle[incrFireStorm].AdoptHVals(p, 1f);
                }
            }

            if (p.flags > -1)
            {
                Character c = CharMgr.character[p.flags];
                if (p.frame > 1f && (int)(p.frame * 30) != (int)(pFrame * 30))
                {
                    MonsterDef m = MonsterCatalog.monsterDef[c.monsterIdx];
                    // The aim point is the target's loc shifted on Y by half its shadowHeight.
                    // Speed is twice the distance, capped at 1000, so a target 300 away gives 600.
                    Vector2 offset = c.loc - new Vector2(0, m.shadowHeight * .5f) - p.loc;
                    float speed = offset.Length() * 2f;
                    if (speed > 1000)
                    {
                        speed = 1000;
                    }
                    // Being within 30 units (speed under 60), or getting a CharCols.TestCol hit at
                    // loc, clamps frame to 2 if it was above 2. That triggers the burst below in
                    // this same call.
                    if (speed < 60f || CharCols.TestCol(p.loc, false) == true)
                    {
                        if (pFrame > 2)
                        {
                            p.frame = 2;
                        }
                    }

                    // Below frame 3 the aimed speed is 0, so the blend only slows the particle.
                    if (p.frame < 3)
                    {
                        speed = 0;
                    }

                    offset.Normalize();
                    offset *= speed;
                    // Keeps 8/9 of the old velocity and adds 1/9 of the aimed one: traj (500,0)
                    // with aim (0,900) gives about (444,100).
                    p.traj = (p.traj * 8 + offset) / 9;
                }
            }

            if (p.frame <= 2)
            {
                p.traj = new Vector2();
            }

            // The burst runs once. Ten passes each add a vertical and a horizontal
            // MAGIC_BLAST_FARM at speed (i - 4.5)*1000, from -4500 to 4500 in steps of 1000, so
            // none is still. Setting frame to 1 keeps the pFrame > 2 test false on the next
            // update.
            if (pFrame > 2 && p.frame <= 2)
            {
                Sound.PlaySnd(Sound.sfxIdx, "zexlight", p.loc);
                for (int i = 0; i < 10; i++)
                {
                    int incrStreak = ParticleManager.AddAdditiveParticle(ParticleCatalog.MAGIC_BLAST_FARM, p.loc, new Vector2(0, (i - 4.5f) * 1000f), 1f, 0, p.flags, p.aux, p.owner);
                    if (incrStreak > -1)
                    {
                        ParticleManager.particleList[ParticleManager.FORE_ADD].particle[incrStreak].AdoptHVals(p, 1f);
                    }

                    incrStreak = ParticleManager.AddAdditiveParticle(ParticleCatalog.MAGIC_BLAST_FARM, p.loc, new Vector2((i - 4.5f) * 1000f, 0), 1f, 0, p.flags, p.aux, p.owner);
                    if (incrStreak > -1)
                    {
                        ParticleManager.particleList[ParticleManager.FORE_ADD].particle[incrStreak].AdoptHVals(p, 1f);
                    }
                }
                p.frame = 1;
            }
        }

        /// <summary>
        /// While face (10 from Init) is positive, each 1/30 step spends one count on a still meteor
        /// rotated up to ±1.25 from the emitter. Each sound check fires only on the update where
        /// frame passes 0.1 or 0.09.
        /// </summary>
        private void UpdateSkyLit(Particle p, float frameTime, float pFrame)
        {
            if ((int)(pFrame * 30) != (int)(p.frame * 30) && p.face > 0)
            {
                p.face--;
                ParticleManager.AddAdditiveParticle
                    (ParticleCatalog.MAGIC_METEOR,
                    p.loc,
                    new Vector2(),
                    0,
                    p.rotation + hv.GetRandomFloat(-1.25f, 1.25f),
                    p.flags,
                    p.aux,
                    p.owner);
            }

            if (pFrame > .1f && p.frame <= .1f)
            {
                Sound.PlaySnd(Sound.sfxIdx, "zexplode", p.loc);
                Sound.PlaySnd(Sound.sfxIdx, "thunder", p.loc);
            }

            if (pFrame > .09f && p.frame <= .09f)
            {
                Sound.PlaySnd(Sound.sfxIdx, "zelem", p.loc);
            }
        }

        /// <summary>
        /// The face of -1 set in Init runs this burst once: a blast, two sounds and 64 trail
        /// particles within ±100 by ±200 of loc at velocity scale 2000. Afterwards face becomes 0.
        /// </summary>
        private void UpdateOath(Particle p, float frameTime, float pFrame)
        {
            if (p.face == -1)
            {
                BlastMgr.SetBlast(p.loc, .5f, .25f);
                Sound.PlaySnd(Sound.sfxIdx, "holyhit", p.loc);
                Sound.PlaySnd(Sound.sfxIdx, "firethunder", p.loc);
                for (int i = 0; i < 64; i++)
                {
                    ParticleManager.AddRefractParticle(
                        ParticleCatalog.MAGIC_METEOR_TRAIL,
                        p.loc + hv.GetRandomVec2(-100, 100, -200, 200),
                        hv.GetRandomVec2(-1, 1, -.5f, .5f) * 2000f,
                        0,
                        0,
                        p.flags,
                        p.aux,
                        p.owner);
                }
                p.face = 0;
            }

            // face then counts 1/20 steps. For face 1 to 7, a column at x = (face + 1.5)*100, from
            // 250 to 850 on both sides, gets five rows from y -100 to -500. Each row spawns a
            // mirrored meteor pair when hv.CoinToss(.8f) is true.
            if ((int)(p.frame * 20) != (int)(pFrame * 20))
            {
                p.face++;
                if (p.face < 8)
                {
                    float x = (p.face + 1.5f) * 100;

                    for (int i = 0; i < 5; i++)
                    {
                        float y = i * -100 - 100;
                        if (hv.CoinToss(.8f) == true)
                        {
                            ParticleManager.AddRefractParticle(
                                ParticleCatalog.MAGIC_METEOR,
                                p.loc + new Vector2(x, y),
                                new Vector2(),
                                0,
                                0,
                                p.flags,
                                p.aux,
                                p.owner);

                            ParticleManager.AddRefractParticle(
                                ParticleCatalog.MAGIC_METEOR,
                                p.loc + new Vector2(-x, y),
                                new Vector2(),
                                0,
                                0,
                                p.flags,
                                p.aux,
                                p.owner);
                        }
                    }
                }
            }

            if (p.frame < 2)
            {
                p.exists = false;
            }
        }

        /// <summary>
        /// Splits the update into nine sub-steps for a denser trail. The first uses the state left
        /// by base.Update; each later one moves loc by traj*frameTime and lowers frame by
        /// frameTime, ending the particle once frame reaches 0. Each sub-step that crosses a 1/30
        /// step emits a meteor whose offset, up to ±10 by ±100, shrinks with frame.
        /// </summary>
        private void UpdateLight(Particle p, float frameTime, float pFrame)
        {
            for (int i = 0, to = 9; i < to; i++)
            {
                if (i > 0)
                {
                    // pFrame is refreshed so the 1/30 test sees only this sub-step's change.
                    pFrame = p.frame;
                    p.loc += p.traj * frameTime;
                    p.frame -= frameTime;
                    if (p.frame <= 0)
                    {
                        p.exists = false;
                        return;
                    }
                }

                if ((int)(p.frame * 30) != (int)(pFrame * 30))
                {
                    ParticleManager.AddAdditiveParticle(
                        ParticleCatalog.MAGIC_METEOR,
                        p.loc + hv.GetRandomVec2(-10, 10, -100, 100) * p.frame,
                        p.traj,
                        1,
                        0,
                        p.flags,
                        p.aux,
                        p.owner);
                }
            }
        }

        /// <summary>
        /// elem 1 maps to FORE_NORMAL, and any other value to FORE_ADD.
        /// </summary>
        public override int GetList(int elem)
        {
            if (elem == 1)
            {
                return ParticleManager.FORE_NORMAL;
            }
            else
            {
                return ParticleManager.FORE_ADD;
            }
        }

        public override void Draw(Particle p, float brite)
        {
            // Only aux 44 and 1 render; the other cases are emitters only.
            switch (p.aux)
            {
                case 44:
                    Vector2 drawLoc = ScrollManager.GetScreenLoc(p.loc, 0);
                    float screenScale = ScrollManager.cannedDepth[0];
                    float alpha = 1f;
                    // The local alpha scales size. It rises from 0 at frame 5 to 1 at 4.9 (4.95
                    // gives 0.5), stays at 1 down to frame 1, then equals frame. Sprite 0 draws
                    // once as a square and once as a narrow 0.3 by 2 bar, both jittered by
                    // 0.9–1.1.
                    if (p.frame > 4.9f) { alpha = (5f - p.frame) * 10f; }
                    if (p.frame < 1) { alpha = p.frame; }
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(drawLoc, 0, screenScale * new Vector2(1, 1) * hv.GetRandomFloat(.9f, 1.1f) * alpha, 0, .4f, .7f, 1, 1, .65005f);
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(drawLoc, 0, screenScale * new Vector2(.3f, 2) * hv.GetRandomFloat(.9f, 1.1f) * alpha, 0, .4f, .7f, 1, 1, .65005f);
                    break;
                case 45:
                    break;
                case 19:
                    break;
                case 7:
                    break;
                case 33:
                    break;
                case 17:
                    break;
                case 35:
                    break;
                case 1:
                    // Works out a fade factor: twice the frame capped at 1, but (3 - frame)*2
                    // above 2.5. Starting from Init's 3, it rises to 1 by 2.5, holds, and falls
                    // below frame 0.5; 2.8 gives 0.4 and 0.25 gives 0.5.
                    float frame = p.frame * 2f;
                    if (p.frame > 2.5f) { frame = (3f - p.frame) * 2f; }
                    if (frame > 1) { frame = 1; }
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), 0, ScrollManager.cannedDepth[0] * new Vector2(1, 1) * 3f, p.frame, 0, 0, 0, frame, .65005f);
                    for (int i = 0; i < 8; i++)
                    {
                        // Eight extra sprites cycle through indices 94–97 twice. rnd and rnd2 are
                        // fractional parts of fixed products of i, so each sprite keeps the same
                        // 1–1.5 scale and spin rate every frame. Shifting rnd2 to -0.5..0.5 spins
                        // some of them the other way.
                        int sprite = 94 + i % 4;
                        float rnd = (float)(i + .3f) * 7317.318f; rnd -= (int)rnd;
                        float rnd2 = (float)(i + .3f) * 13.13f; rnd2 -= (int)rnd2;
                        rnd2 -= .5f;
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), sprite, ScrollManager.cannedDepth[0] * new Vector2(1, 1) * (1 + rnd * .5f), (p.frame + 10f) * rnd2 * 2f, 1, .8f, .6f, frame * 1, .65005f);
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
