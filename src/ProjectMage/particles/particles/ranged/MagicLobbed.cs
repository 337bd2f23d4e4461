/*
 * Drives a lobbed magic projectile whose behaviour, hit stats and look are all chosen by p.aux.
 * Init sets a speed, spin and fuse for each subtype. Update advances the particle through the base
 * class, then applies gravity, bouncing, collision and fuse rules, and spawns spray particles when
 * it ends. On impact it restores the location saved before the step, so the spray starts outside
 * the wall or target. The stat overrides give the hit system per-subtype poise, procs and damage
 * values, and Draw picks a sprite sheet, image and scale for each subtype.
 */
using Common;
using ProjectMage.character;
using ProjectMage.texturesheet;
using System;
using LootHero.loot;
using ProjectMage.hit;

namespace ProjectMage.particles.particles.ranged {

    public class MagicLobbed : BaseParticle {

        /// <summary>
        /// Stored in p.face for aux 9. They let the grenade bounce off a character only once.
        /// </summary>
        private const int FACE_GRENADE_HAS_NOT_HIT = 0;
        private const int FACE_GRENADE_HAS_HIT = 1;
        /// <summary>
        /// Image indices on the consumables sheet. Draw uses this sheet for aux 16 and 17.
        /// </summary>
        private const int IMG_LUMI_POD = 191;
        private const int IMG_THAUMA_POD = 192;

        //	═══════════════════════════════> LIFECYCLE ══════════════════════════════

        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner) {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.flags = flags;
            p.aux = aux;
            p.owner = owner;
            // Default life value. Some subtypes replace it below, such as 5 for the thrown pots
            // and 3 for the aux 9 fuse.
            p.frame = 1f;
            p.grounded = false;

            switch (p.aux) {
                case 4: p.frame = 5f;
                    p.traj *= 1.5f;
                    // Spin follows the horizontal direction of travel. For example, traj.X = -200
                    // gives rDir = -5.
                    p.rDir = (p.traj.X < 0f ? -1f : 1f) * 5f;
                    // Points the sprite along the launch direction, after the speed change above.
                    p.rotation = Trig.GetAngle(new Vector2(0f, 0f), p.traj);
                    break;

                case 2:
                case 8:
                    p.frame = 5f;
                    // Player-owned throws always keep 80% of the given speed. Other owners get a
                    // random 60% to 150%, so their throws vary in range.
                    if (p.owner > -1 && CharMgr.character[p.owner].playerIdx > -1)
                        p.traj *= 0.8f; else p.traj *= hv.GetRandomFloat(0.6f, 1.5f);
                    p.rDir = (p.traj.X < 0f ? -1f : 1f) * 5f;
                    p.rotation = Trig.GetAngle(new Vector2(0f, 0f), p.traj);
                    break;

                case 16:
                case 17:
                    p.frame = 5f;
                    if (p.owner > -1 && CharMgr.character[p.owner].playerIdx > -1)
                        p.traj *= 0.8f; else p.traj *= hv.GetRandomFloat(0.6f, 1.5f);
                    p.rDir = (p.traj.X < 0f ? -1f : 1f) * 5f;
                    p.rotation = Trig.GetAngle(new Vector2(0f, 0f), p.traj);
                    // Uses the same image index that Draw uses for aux 17.
                    p.flags = IMG_LUMI_POD;
                    break;

                case 9:
                    p.face = FACE_GRENADE_HAS_NOT_HIT;
                    // Acts as the fuse: Update explodes the grenade once frame falls to 0.6 or
                    // below.
                    p.frame = 3f;
                    // A player's throw keeps its aimed trajectory at 60% speed. Other owners
                    // ignore the given trajectory and rebuild it from rotation at a speed of 1000.
                    if (p.owner > -1 && CharMgr.character[p.owner].playerIdx > -1) {
                        p.traj *= 0.6f;
                        p.rDir = (p.traj.X < 0f ? -1f : 1f) * 5f;
                    } else {
                        p.traj = new Vector2(
                            (float)Math.Cos(p.rotation), (float)Math.Sin(
                            p.rotation)) * 1000f;
                        // Flips the throw when the owner exists with face == 1, so it travels to
                        // the other side.
                        if (p.owner > -1 && CharMgr.character[p.owner].exists &&
                            CharMgr.character[p.owner].face == 1) {
                            p.traj = -p.traj;
                        }
                        p.rDir = hv.GetRandomFloat(-5f, 5f);
                    }
                    break;
            }
            // Called after the subtype setup, passing the original arguments.
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        /// <summary>
        /// Maps a subtype to the particle list it is added to. Aux 2, 8 and 9 use list 4, aux 17
        /// uses list 5, and all others defer to the base class.
        /// </summary>
        public override int GetList(int elem) {
            switch (elem) {
                case 2:
                case 8:
                case 9: return 4;
                case 17: return 5;
            }
            return base.GetList(elem);
        }

        public override void Update(Particle p, float frameTime) {
            // Location and frame from before the base step. Collision code rolls back to pLoc, and
            // the frame checks compare against pFrame.
            Vector2 pLoc = p.loc;
            float pFrame = p.frame;
            base.Update(p, frameTime);
            if (p.exists) {
                switch (p.aux) {
                    case 4:
                        // Spawns a trail particle at the old location each time frame crosses a
                        // multiple of 1/30. For example, 0.50 (15) to 0.49 (14.7, truncated to 14)
                        // adds one.
                        if ((int)(p.frame * 30f) != (int)(pFrame * 30f))
                            ParticleManager.AddRefractParticle(72, pLoc, new Vector2(0f, 0f), 0f, p.rotation, p.flags, p.aux, p.owner);
                        // Hitting terrain or a character ends the bolt with 13 fragments spread
                        // within ±0.5 rad of its heading, each at speed 100–500.
                        if (CharCols.TestCol(p.loc, false, 0f) || HitManager.CheckHit(p)) {
                            for (int i = 0; i < 13; ++i) {
                                float sprayRotation = p.rotation + hv.GetRandomFloat(-0.5f, 0.5f);
                                ParticleManager.AddRefractParticle(72, pLoc, new Vector2(
                                    (float)Math.Cos(sprayRotation), (float)Math.Sin(sprayRotation))
                                    * hv.GetRandomFloat(100f, 500f),
                                    0f, sprayRotation, p.flags, p.aux, p.owner);
                            }
                            p.exists = false;
                        }
                        break;
                    case 9:
                        // Only an airborne grenade that has not yet hit can rebound, which stops
                        // it from hitting the same target every frame.
                        if (!p.grounded && p.face == FACE_GRENADE_HAS_NOT_HIT &&
                            HitManager.CheckHit(p)) {
                            p.face = FACE_GRENADE_HAS_HIT;
                            // Reverses and halves the horizontal speed and kicks it upward. For
                            // example, traj (400, 100) becomes (-200, -200).
                            p.traj.X *= -0.5f;
                            p.traj.Y -= 300f;
                        }
                        break;
                    case 2:
                    case 8:
                    case 16:
                    case 17:
                        // Thrown pots spin at rDir and fall with 2000 units/s² of gravity.
                        p.rotation += p.rDir * frameTime;
                        p.traj.Y += 2000f * frameTime;
                        if (CharCols.TestCol(p.loc, false, 0f) || HitManager.CheckHit(p)) {
                            // Moves back to the pre-step position so the blast and spray are not
                            // spawned inside the surface that was hit.
                            p.loc = pLoc;
                            switch (p.aux) {
                                case 16:
                                    director.BlastMgr.SetBlast(p.loc, 0.5f, 0.25f);
                                    sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "pottery", p.loc, false, -1);
                                    sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "holyhit", p.loc, false, -1);
                                    for (int i = 0; i < 16; ++i) {
                                        float sprayRotation = hv.GetRandomFloat(0f, (float)(Math.PI * 2));
                                        Vector2 sprayTraj = new Vector2(
                                            (float)Math.Cos(sprayRotation), (float)Math.Sin(sprayRotation))
                                            * hv.GetRandomFloat(500f, 3500f);
                                        // Alternates the first argument between 5 and 2, and
                                        // passes i % 2 as flags, so half the spray goes each way.
                                        ParticleManager.AddParticle((i % 2 == 0) ? 5 : 2, 73, p.loc, sprayTraj, 1f, sprayRotation, (i % 2), p.aux, p.owner);
                                    }
                                    p.exists = false;
                                    break;
                                case 17:
                                    director.BlastMgr.SetBlast(p.loc, 0.5f, 0.25f);
                                    sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "pottery", p.loc, false, -1);
                                    // Same as aux 16 but with 24 slower fragments (500–1500) and
                                    // no second sound.
                                    for (int i = 0; i < 24; ++i) {
                                        float sprayRotation = hv.GetRandomFloat(0f, (float)(Math.PI * 2));
                                        Vector2 sprayTraj = new Vector2(
                                            (float)Math.Cos(sprayRotation), (float)Math.Sin(sprayRotation))
                                            * hv.GetRandomFloat(500f, 1500f);
                                        ParticleManager.AddParticle((i % 2 == 0) ? 5 : 2, 73, p.loc, sprayTraj, 1f, sprayRotation, (i % 2), p.aux, p.owner);
                                    }
                                    p.exists = false;
                                    break;
                                case 2:
                                    director.BlastMgr.SetBlast(p.loc, 0.5f, 0.25f);
                                    sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "splashbit", p.loc, false, -1);
                                    sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "pottery", p.loc, false, -1);
                                    for (int i = 0; i < 24; ++i) {
                                        float sprayRotation = hv.GetRandomFloat(0f, (float)(Math.PI * 2));
                                        Vector2 sprayTraj = new Vector2(
                                            (float)Math.Cos(sprayRotation), (float)Math.Sin(sprayRotation))
                                            * hv.GetRandomFloat(500f, 1500f);
                                        // Same pattern with the first argument alternating between
                                        // 7 and 6.
                                        ParticleManager.AddParticle((i % 2 == 0) ? 7 : 6, 73, p.loc, sprayTraj, 1f, sprayRotation, (i % 2), p.aux, p.owner);
                                    }
                                    p.exists = false;
                                    break;
                                case 8:
                                    sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "fungusbomb", p.loc, false, -1);
                                    // Unlike the other pots, spawns one still particle plus 13
                                    // scattered ones with the Normal adder and sets no blast.
                                    ParticleManager.AddNormalParticle(72, pLoc, new Vector2(0f, 0f), 0f, 0f, p.flags, p.aux, p.owner);
                                    for (int i = 0; i < 13; ++i) {
                                        float sprayRotation = hv.GetRandomFloat(0f, (float)(Math.PI * 2));
                                        ParticleManager.AddNormalParticle(73, pLoc, new Vector2(
                                        (float)Math.Cos(sprayRotation), (float)Math.Sin(sprayRotation))
                                        * hv.GetRandomFloat(500f, 1500f),
                                        0f, 0f, p.flags, p.aux, p.owner);
                                    }
                                    p.exists = false;
                                    break;
                            }
                        }
                        break;
                }
                // A second switch, so the grenade's character rebound above is already applied
                // before gravity and ground handling run.
                switch (p.aux) {
                    case 9:
                        // Gravity and spin act every frame, even after grounding. A grounded
                        // grenade has rDir 0 and zeroes traj on the next branch.
                        p.rotation += p.rDir * frameTime;
                        p.traj.Y += 2000f * frameTime;
                        if (!p.grounded) {
                            p.rotation += p.rDir * frameTime;
                            // Keeps rotation in [-π, π], which the grounded settling below relies
                            // on to choose the nearest flat side.
                            while (p.rotation > (float)Math.PI) {
                                p.rotation -= (float)(Math.PI * 2);
                            }
                            while (p.rotation < -(float)Math.PI) {
                                p.rotation += (float)(Math.PI * 2);
                            }
                            // Ground test with true as the second argument, unlike the other
                            // collision checks in this class. On contact the vertical position
                            // rolls back.
                            if (CharCols.TestCol(p.loc, true, 0f)) {
                                p.loc.Y = pLoc.Y;
                                // Fast falls bounce, losing 40% of horizontal speed and half of
                                // the vertical speed. For example, traj.Y 600 becomes -300. A fall
                                // of 300 or less settles the grenade.
                                if (p.traj.Y > 300f) {
                                    p.traj.X *= 0.6f;
                                    p.traj.Y *= -0.5f;
                                    p.rDir = hv.GetRandomFloat(-5f, 5f);
                                } else {
                                    p.grounded = true;
                                    p.rDir = 0f;
                                    p.traj = new Vector2(0f, 0f);
                                }
                            }
                        } else {
                            p.traj = new Vector2(0f, 0f);
                            // Each time frame crosses a 1/60 step, the grenade eases 25% toward
                            // lying flat. For example, rotation 2.0 exceeds π/2, so the target is
                            // π and rotation becomes 2.0 + (3.14 - 2.0) × 0.25 ≈ 2.29.
                            if ((int)(p.frame * 60f) != (int)(pFrame * 60f)) {
                                float tRot = 0f;
                                if (p.rotation > (float)Math.PI / 2f) {
                                    tRot = (float)Math.PI;
                                }
                                if (p.rotation < -(float)Math.PI / 2f) {
                                    tRot = -(float)Math.PI;
                                }
                                p.rotation += (tRot - p.rotation) * 0.25f;
                            }
                        }
                        // Fuse end. With the fuse started at 3 in Init, this fires whether the
                        // grenade is airborne or grounded.
                        if (p.frame <= 0.6f) {
                            director.BlastMgr.SetBlast(p.loc, 1f, 0.5f);
                            sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "bomb", p.loc, false, -1);
                            for (int i = 0; i < 16; ++i) {
                                // Sixteen evenly spaced directions, 2π/16 ≈ 0.39 rad apart, each
                                // at a fixed speed of 800.
                                float sprayRotation = i / 16f * (float)(Math.PI * 2);
                                ParticleManager.AddAdditiveParticle(72, p.loc,
                                    new Vector2((float)Math.Cos(sprayRotation), (float)Math.Sin(sprayRotation)) * 800f,
                                    0f, sprayRotation, p.flags, p.aux, p.owner);
                            }
                            // Each of the 8 passes adds three randomly aimed particles: a front
                            // one, a back one, and a type-14 particle.
                            for (int i = 0; i < 8; ++i) {
                                float sprayRotation = hv.GetRandomFloat(0f, (float)(Math.PI * 2));
                                ParticleManager.AddNormalParticle(31, p.loc,
                                    new Vector2((float)Math.Cos(sprayRotation), (float)Math.Sin(sprayRotation))
                                    * hv.GetRandomFloat(500f, 2500f), 0f, sprayRotation, p.flags, p.aux, p.owner);
                                sprayRotation = hv.GetRandomFloat(0f, (float)(Math.PI * 2));
                                ParticleManager.AddBackNormalParticle(31, p.loc,
                                    new Vector2((float)Math.Cos(sprayRotation), (float)Math.Sin(sprayRotation))
                                    * hv.GetRandomFloat(500f, 2500f), 0f, sprayRotation, p.flags, p.aux, p.owner);
                                // Asks type 14 which list it uses for this aux, then adds the
                                // particle straight to that list.
                                sprayRotation = hv.GetRandomFloat(0f, (float)(Math.PI * 2)); int particleType = ParticleCatalog.particle[14].GetList(p.aux);
                                ParticleManager.particleList[particleType].AddParticle(14, p.loc,
                                    new Vector2((float)Math.Cos(sprayRotation), (float)Math.Sin(sprayRotation))
                                    * hv.GetRandomFloat(500f, 4500f),
                                    1f, 0f, 0, p.aux, p.owner);
                            }
                            p.exists = false;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Poise damage per subtype. The thrown pots hit hardest at 14.
        /// </summary>
        public override float GetPoiseAtk(Particle p) {
            switch (p.aux) {
                case 4: return 9f;
                case 9: return 8f;
                case 2:
                case 8:
                case 16:
                case 17: return 14f;
                default: return base.GetPoiseAtk(p);
            }
        }

        public override bool NeedsHVals(Particle p) {
            return true;
        }

        public override void PopulateHVals(float[] hVals, Particle p) {
            // Sets no values unless the owner slot is valid and the character exists.
            if (p.owner > -1 && CharMgr.character[p.owner].exists) {
                Character tempChar = CharMgr.character[p.owner];
                Bestiary.monsters.MonsterDef monsterDef =
                    Bestiary.monsters.MonsterCatalog.monsterDef[tempChar.monsterIdx];
                // Owner's attack power, split across hVals slots by subtype. For example, aux 2
                // with stat 40 sets hVals[2] = 20 and hVals[5] = 20.
                float stat = GetMonsterAttackPower(tempChar, monsterDef);
                switch (p.aux) {
                    // Aux 8 leaves hVals untouched. Aux 9 falls through to the default and puts
                    // the whole stat in slot 0.
                    case 8: break;
                    case 4: hVals[3] = stat; break;
                    case 2: hVals[2] = stat * 0.5f; hVals[5] = stat * 0.5f; break;
                    case 16: hVals[4] = stat * 1f; break;
                    case 17: hVals[4] = stat * 0.5f; hVals[2] = stat * 0.5f; break;
                    default: hVals[0] = stat; break;
                }
            }
        }

        public override int UseOwnerStats(Particle p) {
            // Base it off of owner player's stats when appropiate
            if (p.owner > -1 && CharMgr.character[p.owner].playerIdx > -1) {
                switch (p.aux) {
                    case 8: return -1;
                    default: return 6;
                }
            }
            return base.UseOwnerStats(p);
        }

        /// <summary>
        /// Only aux 4 procs. Every other subtype returns false here without consulting the base
        /// class.
        /// </summary>
        public override bool IsProc(Particle p) {
            switch (p.aux) {
                case 4: return true;
            }
            return false;
        }

        public override float GetDebuffBuild(Particle p) {
            switch (p.aux) {
                case 4: return 10f;
            }
            return base.GetDebuffBuild(p);
        }

        /// <summary>
        /// Returns 0 instead of the base value for every subtype other than aux 4.
        /// </summary>
        public override float GetProcFac(Particle p) {
            switch (p.aux) {
                case 4: return 0.6f;
            }
            return 0f;
        }

        // Blunt depends on the type of bomb instead of the element used
        public override int GetBludgeon(Particle p) {
            // Only the aux 9 grenade overrides the bludgeon value.
            switch (p.aux) {
                case 9: return 2;
            }
            return base.GetBludgeon(p);
        }

        internal override void MakeGore(Particle p, Character targ, HitGore hitGore, int block) {
            switch (p.aux) {
                case 9:
                    // A blocked grenade makes sparks and returns early, skipping the base gore.
                    if (block > 0) {
                        hitGore.MakeSparks(p, targ, block);
                        return;
                    } else {
                        sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "axehit", p.loc, false, -1);
                        // An unblocked hit adds a stab effect pushed back against the travel
                        // direction at 35% speed, plus death spatter, then also runs the base
                        // gore.
                        hitGore.MakeStab(p.loc, p.traj * -0.35f, p.owner, targ);
                        hitGore.MakeDeathSpatter(targ, p);
                    } break;
            }
            base.MakeGore(p, targ, hitGore, block);
        }

        //	═══════════════════════════════════> DRAW ═══════════════════════════════════

        public override void Draw(Particle p, float brite) {
            // Defaults for the final shared draw call. Each case overrides only what differs.
            float rotation = p.rotation;
            float fac = 1f;
            int imgIdx = 37;
            float tranR = 1f;
            float tranG = 1f;
            float tranB = 1f;
            float tranA = 1f;
            float vecX = 1f;
            float vecY = 1f;
            bool lootTex = false;
            switch (p.aux) {
                case 17:
                    lootTex = true;
                    imgIdx = IMG_LUMI_POD;
                    vecX = 0.5f;
                    vecY = 0.5f;
                    // Before the pod itself, draws sprite 0 twice at (-8, -8): once at 0.2 scale,
                    // and once flattened to 0.5 × 0.05.
                    for (int i = 0; i < 2; ++i) {
                        Textures.tex[ParticleManager.spritesTexIdx].
                            Draw(ScrollManager.GetScreenLoc(p.loc + new Vector2(-8f, -8f), 0), 0,
                            fac * ((i == 0) ? new Vector2(0.2f, 0.2f) :
                            new Vector2(0.5f, 0.05f)) * ScrollManager.cannedDepth[0],
                            0f, tranR, tranG, tranB, tranA, 0.65005004f);
                    } break;
                case 16:
                    lootTex = true;
                    imgIdx = IMG_THAUMA_POD;
                    vecX = 0.5f;
                    vecY = 0.5f;
                    break;
                case 4:
                    imgIdx = 107;
                    vecX = 1f;
                    vecY = 0.2f;
                    tranR = 1f;
                    tranG = 1f;
                    tranB = 1f;
                    // Combined with vecX/vecY, the bolt is drawn at 0.2 × 0.04, a thin streak
                    // along its rotation.
                    fac = 0.2f;
                    break;
                case 8:
                    imgIdx = 93;
                    vecX = 0.5f;
                    vecY = 0.5f;
                    tranG = 0.9f;
                    tranB = 0.8f;
                    break;
                case 2:
                    imgIdx = 206;
                    vecX = 0.5f;
                    vecY = 0.5f;
                    tranG = 0.9f;
                    tranB = 0.8f;
                    break;
                case 9:
                    // The grenade draws itself fully here and returns, so the shared draw and
                    // base.Draw are skipped.
                    Vector2 screenLoc = ScrollManager.GetScreenLoc(p.loc, 0);
                    float layerPara = ScrollManager.cannedDepth[0];
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(screenLoc,
                        147, layerPara * 0.5f * new Vector2(1f, 1f),
                            p.rotation,
                            1f, 1f, 1f, 1f,
                        0.65005004f);
                    // The offset point is 40.5 screen units along the grenade's heading. Three
                    // randomly sized and rotated green sprites flicker there.
                    Vector2 screenLocOff = screenLoc + new Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation)) * 81f * 0.5f;
                    for (int i = 0; i < 3; ++i) {
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(screenLocOff,
                            0,
                            layerPara * hv.GetRandomVec2(0.15f, 0.5f, 0f, 0.1f),
                            hv.GetRandomFloat(0f, (float)(Math.PI * 2)),
                            0.4f, 1f, 0.4f, 1f,
                            0.65005004f);
                    } return;
            }
            // Aux 16 and 17 draw from the consumables sheet, and all other subtypes use the
            // particle sprite sheet.
            Textures.tex[lootTex ? LootCatalog.consumablesTexIdx :
                ParticleManager.spritesTexIdx].Draw(
                ScrollManager.GetScreenLoc(p.loc, 0), imgIdx,
                fac * new Vector2(vecX, vecY) * ScrollManager.cannedDepth[0],
                rotation,
                tranR,
                tranG,
                tranB,
                tranA,
                0.65005004f);
            // Runs only for subtypes that reach the shared draw path.
            base.Draw(p, brite);
        }
    }
}
