/*
 * Implements the ranged projectile kinds named by the AUX constants as a single particle behavior,
 * and the particle's aux value selects the kind. Init copies the spawn values, picks the kind and
 * scales the trajectory. Depending on the owning player's equipped ranged element, Init may
 * instead spawn a different particle at once and remove this one. Update lets the base class
 * advance the shot, then tests for a character hit, then for terrain, and otherwise applies
 * per-kind gravity, spin and trails. A hit or terrain contact adds a multiple of MOD_VAL to aux,
 * so later code that needs the kind uses aux % MOD_VAL. Draw and the combat queries read aux and
 * face, the element cached in Init.
 */
using System;
using Common;
using ProjectMage.texturesheet;
namespace ProjectMage.particles.particles.ranged {
    /// <summary>
    /// Declares no instance fields, so all per-shot state lives in the Particle passed to each
    /// call; owners are looked up in the global character table by p.owner, and -1 means no owner.
    /// </summary>
    public class Ranged : BaseParticle  {
        // particle flags
            public const int FLAG_NORMAL_AMMO = 0;
            /// <summary>
            /// Init copies the flag value into p.flags, and most trail and burst particles spawned
            /// here pass it on; no branch in this class tests it.
            /// </summary>
            public const int FLAG_INCENDIARY_AMMO = 1;
            public const int FLAG_EXPLOSIVE_AMMO = 2;
            public const int FLAG_POISON_AMMO = 3;
            public const int FLAG_CRYO_AMMO = 4;
            public const int FLAG_DIVINE_AMMO = 5;
            public const int FLAG_CURSED_AMMO = 6;
        // particle auxillary
            public const int AUX_ARROW = 0;
            /// <summary>
            /// Aux values 0 to 12 pick the kind while the shot is in flight. Some spawn calls also
            /// reuse these numbers as the aux of other particle types, for example AUX_FLINT and
            /// AUX_THROWN passed to type 55.
            /// </summary>
            public const int AUX_BALLISTA = 1;
            public const int AUX_BOLT = 2;
            public const int AUX_FLINT = 3;
            public const int AUX_RIFLE = 4;
            public const int AUX_DAGGERS = 5;
            public const int AUX_THROW_AXE = 6;
            public const int AUX_GIANT_ARROW = 7;
            public const int AUX_CROOKED_JAVELIN = 8;
            public const int AUX_CROOKED_DAGGER = 9;
            public const int AUX_CHANNEL_BLAST = 10;
            public const int AUX_BLOWGUN = 11;
            public const int AUX_THROWN = 12;
        // private
            const int MOD_VAL = 32;
            /// <summary>
            /// MOD_VAL is the stride of the aux state encoding and is larger than every AUX value.
            /// aux / MOD_VAL is 0 in flight, MOD_DISCARD after terrain and MOD_FADE after a
            /// character hit. For example a bolt (2) becomes 34 on terrain and 66 on a hit, and
            /// both give 2 for aux % 32.
            /// </summary>
            const int MOD_DISCARD = 1;
            const int MOD_FADE = 2;
        /// <summary>
        /// Either finishes setting up the shot and calls base.Init, or spawns a replacement
        /// particle, sets p.exists to false and returns before base.Init. The element comes from
        /// player equipment, so replacements only happen for shots owned by a player character.
        /// </summary>
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner) {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.flags = flags;
            p.aux = aux;
            p.owner = owner;
            // Update's trail timing compares frame before and after base.Update. The default
            // channel blast burst also keys on frame still being exactly this 3.
            p.frame = 3;

            // Any existing owner whose monster definition is flagged giant turns every kind except
            // the crooked javelin into a giant arrow. Daggers or axes from such an owner therefore
            // fly and draw as giant arrows.
            if ((p.owner > -1) && character.CharMgr.character[p.owner].exists) {
                if ((p.aux != AUX_CROOKED_JAVELIN) 
                    && Bestiary.monsters.MonsterCatalog.monsterDef[character.CharMgr.character[p.owner].monsterIdx].gameMonster.giant)
                    p.aux = AUX_GIANT_ARROW;
            }

            switch (p.aux) {
                // face starts at 0 and holds the element only for player owners. Update, Draw,
                // GetPoiseAtk and MakeGore single out face 8.
                case AUX_BOLT:
                    // This scales the local traj only, which is what the element 5 replacement and
                    // base.Init receive; p.traj keeps the value copied above.
                    traj *= 1.5f;
                    p.face = 0;
                    if ((p.owner > -1) && character.CharMgr.character[p.owner].exists 
                          && (character.CharMgr.character[p.owner].playerIdx > -1)) {
                        int elem = character.CharMgr.character[p.owner].GetPlayer().equipment.GetRangedElem();
                        p.face = elem;
                        if (elem > -1) {
                            if (elem == 5) {
                                // Element 5 swaps the bolt for a type 27 additive particle aimed
                                // along the scaled traj, with aux 6.
                                ParticleManager.AddAdditiveParticle(27, p.loc, traj, 0, Trig.GetAngle(traj, new Vector2()), 0, 6, p.owner);
                                p.exists = false;
                                return;
                            } else if (elem == 8) {
                                // Element 8 scales the local traj again, giving 2.25 times the
                                // argument in total.
                                traj *= 1.5f;
                            }
                        }
                    }
                    break;
                case AUX_ARROW:
                    if ((p.owner > -1) && character.CharMgr.character[p.owner].exists
                       && (character.CharMgr.character[p.owner].playerIdx > -1)) {
                        int elem = character.CharMgr.character[p.owner].GetPlayer().equipment.GetRangedElem();
                        // Element 2 arrows become a type 55 additive particle that keeps this
                        // shot's location, trajectory, size, rotation and flags, with AUX_FLINT as
                        // its aux.
                        if ((elem > -1)
                          && (elem == 2)) {
                            sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "zelem", p.loc, false, -1);
                            ParticleManager.AddAdditiveParticle(55, p.loc, p.traj, p.size, p.rotation, p.flags, AUX_FLINT, p.owner);
                            p.exists = false;
                            return;
                        }
                    }
                    break;
                case AUX_CROOKED_DAGGER:
                    // Crooked daggers and blowgun darts fly at double speed, while javelins and
                    // giant arrows fly at 1.6 times.
                    p.traj *= 2;
                    break;
                case AUX_BLOWGUN:
                    p.traj *= 2;
                    break;
                case AUX_CROOKED_JAVELIN:
                    p.traj *= 1.6f;
                    break;
                case AUX_GIANT_ARROW:
                    p.traj *= 1.6f;
                    break;
                case AUX_THROW_AXE:
                    p.traj *= 0.9f;
                    // The thrown axe loses a tenth of its speed and gets an upward kick of 300.
                    // Update's gravity of 2000 per second then bends its path into an arc.
                    p.traj.Y -= 300;
                    p.frame = 3;
                    break;
                case AUX_THROWN:
                    p.traj *= 0.9f;
                    p.traj.Y -= 300;
                    p.frame = 3;
                    p.exists = true;
                    // fallBack is set to true and never changed, so this kind always removes
                    // itself below. Only a player owner first gets a type 71 particle added, so a
                    // thrown shot from any other owner leaves nothing behind.
                    bool fallBack = true;
                    if ((p.owner > -1) && character.CharMgr.character[p.owner].exists
                     && (character.CharMgr.character[p.owner].playerIdx > -1)) {
                        int elem = character.CharMgr.character[p.owner].GetPlayer().equipment.GetRangedElem();
                        // A few elements are shifted before becoming the new particle's aux and
                        // list selector. A switch runs one case only, so 7 becomes 8 and an
                        // original 8 becomes 9, with no chaining.
                        switch (elem) {
                            case 7: elem = 8; break;
                            case 8: elem = 9; break;
                            case 1: elem = 2; break;
                            case 16: elem = 17; break;
                            case 15: elem = 16; break;
                        }

                        if (fallBack)
                            ParticleManager.AddParticle(ParticleCatalog.particle[71].GetList(elem), 71, 
                                p.loc, p.traj, p.size, p.rotation, p.flags, elem, p.owner);
                    }
                    if (fallBack) {
                        p.exists = false;
                        return;
                    }
                    break;
                case AUX_DAGGERS:
                    p.traj *= 0.95f;
                    p.traj.Y -= 200;
                    p.frame = 3;
                    break;
                case AUX_CHANNEL_BLAST:
                    p.frame = 3;
                    // Non-player owners keep face -1, which sends Update, MakeChannelBlast and
                    // Draw down their default channel blast paths.
                    p.face = -1;
                    if ((p.owner > -1) && character.CharMgr.character[p.owner].exists
                       && (character.CharMgr.character[p.owner].playerIdx > -1)) {
                        int elem = character.CharMgr.character[p.owner].GetPlayer().equipment.GetRangedElem();
                        p.face = elem;
                        if (elem > -1) {
                            // Elements 13 and 12 only play a sound and keep the particle, whose
                            // face then selects the ice and wind paths later. Elements 11, 9 and
                            // 19 replace it and return.
                            if (elem == 13) {
                                sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "ice2", p.loc, false, -1);
                            } else if (elem == 12) {
                                sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "windblast", p.loc, false, -1);
                            } else if (elem == 11) {
                                // These type 55 replacements receive the numeric values of
                                // AUX_THROWN and AUX_CHANNEL_BLAST as their own aux.
                                ParticleManager.AddAdditiveParticle(55, p.loc, traj, 0, Trig.GetAngle(traj, new Vector2()), 0, AUX_THROWN, p.owner);
                                p.exists = false;
                                return;
                            } else if (elem == 9) {
                                ParticleManager.AddAdditiveParticle(55, p.loc, traj, 0, Trig.GetAngle(traj, new Vector2()), 0, AUX_CHANNEL_BLAST, p.owner);
                                p.exists = false;
                                return;
                            } 
                            else if ( elem == 19)
                            {
                                // Element 19 spawns a refract particle with aux 20 and a blast
                                // sound instead of an additive one.
                                ParticleManager.AddRefractParticle(55, p.loc, traj, 0, Trig.GetAngle(traj, new Vector2()), 0, 20, p.owner);
                                sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "blast", p.loc, false, -1);
                                p.exists = false;
                                return;
                            }
                        }
                    }
                    break;
            }

            // Rotation is recomputed from p.traj after the per-kind scaling, replacing the copied
            // rotation argument for every kind that gets this far. base.Init still receives the
            // original arguments.
            p.rotation = Trig.GetAngle(new Vector2(), p.traj);

            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }
        public override bool NeedsHVals(Particle p) { return true; }
        /// <summary>
        /// Returns false only for a shot whose owner is a character with no player index. Unowned
        /// shots and player shots return true, and the owner's exists flag is not checked here.
        /// </summary>
        internal override bool IgnoreEtherealFrame(Particle p) {
            if ((p.owner > -1) &&
                (character.CharMgr.character[p.owner].playerIdx < 0))
                return false;
            return true;
        }
       
        public override bool SetHitFaceFromTraj(Particle p) { return true; }
        public override int GetBludgeon(Particle p) {
            return base.GetBludgeon(p);
        }
        /// <summary>
        /// Owned crooked daggers and blowgun darts let the owner's monster definition fill hVals
        /// through ConcentrateHVals with 3, skipping the base values. That lookup uses monsterIdx
        /// even for a player owner. Raw aux is tested, so this only matches before aux is offset.
        /// </summary>
        public override void PopulateHVals(float[] hVals, Particle p) {
            if ((p.aux == AUX_CROOKED_DAGGER) || (p.aux == AUX_BLOWGUN)) { //Crooked/blowgun: debuff focus.
                if (p.owner > -1) {
                    character.Character inflicter = character.CharMgr.character[p.owner];
                    Bestiary.monsters.MonsterCatalog.monsterDef[inflicter.monsterIdx].gameMonster.ConcentrateHVals(hVals, 3, inflicter);
                    return;
                }
            }
            base.PopulateHVals(hVals, p);
        }
        /// <summary>
        /// Only owned blowgun darts report the alternate proc; crooked daggers share the other
        /// debuff overrides but not this one.
        /// </summary>
        public override bool GetAltProc(Particle p) {
            if ((p.aux == AUX_BLOWGUN) && (p.owner > -1))
                return true;
            return base.GetAltProc(p);
        }
        /// <summary>
        /// IsProc, GetProcFac and GetDebuffBuild cover the same cases. An ice channel blast (face
        /// 13) procs at factor 1. Owned crooked daggers and blowgun darts proc at 0.75 with a
        /// debuff build of 12.
        /// </summary>
        public override bool IsProc(Particle p) {
            if ((p.aux == AUX_CHANNEL_BLAST) && (p.face == 13))
                return true;
            if ((p.aux == AUX_CROOKED_DAGGER) || (p.aux == AUX_BLOWGUN)) { //Crooked/blowgun: debuff focus.
                if (p.owner > -1)
                    return true;
            }
            return base.IsProc(p);
        }
        public override float GetProcFac(Particle p) {
            if ((p.aux == AUX_CHANNEL_BLAST) && (p.face == 13))
                return 1f;
            if ((p.aux == AUX_CROOKED_DAGGER) || (p.aux == AUX_BLOWGUN)) { //Crooked/blowgun: debuff focus.
                if (p.owner > -1)
                    return 0.75f;
            }
            return base.GetProcFac(p);
        }
        /// <summary>
        /// Only a wind channel blast (face 12) overrides the big-hit value, with 5; other faces
        /// break out to the base value.
        /// </summary>
        public override int GetBigHit(Particle p) {
            switch (p.aux) {
                case AUX_CHANNEL_BLAST:
                    switch (p.face) {
                        case 12:
                            return 5;
                    }
                    break;
            }
            return base.GetBigHit(p);
        }
        /// <summary>
        /// Face-8 bolts give 15, wind and ice channel blasts give 8 and 12, and daggers and arrows
        /// give 5. Other bolts and channel blasts break out to the base value.
        /// </summary>
        public override float GetPoiseAtk(Particle p) {
            switch (p.aux) {
                case AUX_BOLT:
                    switch (p.face) {
                        case 8:
                            return 15;
                    }
                    break;
                case AUX_CHANNEL_BLAST:
                    switch (p.face) {
                        case 12:
                            return 8;
                        case 13:
                            return 12;
                    }
                    break;
                case AUX_DAGGERS:
                case AUX_ARROW:
                    return 5;
            }
            return base.GetPoiseAtk(p);
        }
        public override float GetDebuffBuild(Particle p) {
            if ((p.aux == AUX_CROOKED_DAGGER) || (p.aux == AUX_BLOWGUN)) { //Crooked/blowgun: debuff focus.
                if (p.owner > -1)
                    return 12;
            }
            return base.GetDebuffBuild(p);
        }
        /// <summary>
        /// Ends a channel blast where it hit a character or terrain, spawning a burst chosen by
        /// face, then removes it. Unlike other kinds it never enters the discard or fade states,
        /// and its aux stays 10.
        /// </summary>
        void MakeChannelBlast(Particle p) {
            switch (p.face) {
                case 12: //Wind: make lots of small windblasts.
                    sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "windhit", p.loc, false, -1);
                    // Five type 32 particles with aux 13 scatter up to 5 per axis, plus a tenth of
                    // the reversed trajectory, and are sized by the current frame.
                    for (int i = 0; i < 5; i++)
                        ParticleManager.AddNormalParticle(32, p.loc, hv.GetRandomVec2(-1f, 1f, -1f, 1f) * new Vector2(5f, 5f) + p.traj * -0.1f, p.frame, 
                            p.rotation + hv.GetRandomFloat(-0.75f, 0.75f), -1, 13, p.owner);
                    break;
                case 13: //Lots of ice pierces.
                    sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "ice3small", p.loc, false, -1);
                    // Six type 32 particles with aux 14 launch with vertical speed between -600
                    // and 0 and horizontal speed up to 100 either way.
                    for (int i = 0; i < 6; i++)
                        ParticleManager.AddBackAdditiveParticle(32, p.loc, hv.GetRandomVec2(-100, 100, -600, 0), hv.GetRandomFloat(0.5f, 1f), 0f, 0, 14, p.owner);
                    break;
                default:
                    for (int i = 0; i < 10; i++) {
                        // The default burst sends ten type 18 particles back along the reversed
                        // trajectory, with up to 1200 of random spread per axis.
                        Vector2 traj = -p.traj + hv.GetRandomVec2(-1200, 1200, -1200, 1200);
                        ParticleManager.AddAdditiveParticle(18, p.loc, traj, hv.GetRandomFloat(0.5f, 0.7f),
                                Trig.GetAngle(traj, new Vector2()), p.flags, p.aux, p.owner);
                    }
                    break;
            }
            p.exists = false;
        }
        public override void Update(Particle p, float frameTime) {
            // The frame before base.Update is kept so each emitter below can tell when frame
            // crossed one of its step boundaries.
            float lastFrame = p.frame;

            base.Update(p, frameTime);
            if (p.exists) {
                // Hit and terrain tests run only in flight, so a discarded or fading shot can no
                // longer hit anything. When CheckHit returns true, the terrain test is skipped for
                // this update.
                if (p.aux < MOD_VAL) {
                    if (ProjectMage.hit.HitManager.CheckHit(p)) {
                        switch (p.aux) {
                            case AUX_CHANNEL_BLAST:
                                MakeChannelBlast(p);
                                break;
                            default:
                                // CheckRangedBlast has to run before aux is offset, because it
                                // compares aux against the raw axe and dagger values.
                                CheckRangedBlast(p);
                                // Adding 2 * MOD_VAL enters the fade state; an arrow, 0, becomes
                                // 64 and 64 / 32 is MOD_FADE. Frame 0.5 and a zero trajectory
                                // freeze it where it struck.
                                p.aux += MOD_VAL * MOD_FADE;
                                p.frame = .5f;
                                p.traj.X = p.traj.Y = 0; 
                                break;
                        }
                        // aux was just offset, so the kind is recovered with the modulo. Element
                        // 17 bolts read HitManager.hVals[3] right after CheckHit to set buff 0 on
                        // the owner with 5.
                        if (p.aux % MOD_VAL == AUX_BOLT) {
                            if (p.owner > -1) {
                                character.Character owner = character.CharMgr.character[p.owner];
                                if (owner.playerIdx > -1) { 
                                    int elem = owner.GetPlayer().equipment.GetRangedElem();
                                    if (elem == 17) {
                                        owner.buffs.SetBuff(0, ProjectMage.hit.HitManager.hVals[3], 5);
                                    }
                                }
                            }
                        }

                        // Element 7 arrows make a fungus bomb on a character hit. The terrain
                        // branch does the same, so the bomb fires on either kind of impact.
                        if (p.aux % MOD_VAL == AUX_ARROW) {
                            if (p.owner > -1) {
                                character.Character owner = character.CharMgr.character[p.owner];
                                if ((owner.playerIdx > -1)
                                   && (owner.GetPlayer().equipment.GetRangedElem() == 7))
                                    MakeFungusBomb(p);
                            }
                        }
                    } else if (character.CharCols.TestCol(p.loc, false)) {
                        switch (p.aux) {
                            case AUX_CHANNEL_BLAST:
                                MakeChannelBlast(p);
                                break;
                            default:
                                // Adding MOD_VAL enters the discard state; an arrow becomes 32.
                                // The shot bounces back at a tenth of its speed with an upward
                                // kick of 200 to 600, plus random spin up to 4 either way.
                                p.aux += MOD_VAL;
                                p.frame = 1;
                                p.traj = -p.traj * .1f + hv.GetRandomVec2(-20, 20, -600, -200);
                                p.rDir = hv.GetRandomFloat(-1f, 1f) * 4f;
                                // Crooked daggers spin ten times harder, up to 40 either way.
                                if (p.aux % MOD_VAL == AUX_CROOKED_DAGGER)
                                    p.rDir *= 10;
                                break;
                        }
                        // After the single offset an arrow equals exactly 32; a channel blast
                        // keeps 10 and never matches.
                        if (p.aux == AUX_ARROW + MOD_VAL) {
                            if (p.owner > -1) {
                                character.Character owner = character.CharMgr.character[p.owner];
                                if ((owner.playerIdx > -1)
                                    && (owner.GetPlayer().equipment.GetRangedElem() == 7))
                                    MakeFungusBomb(p);
                            }
                        }
                    } else {
                        switch (p.aux) {
                            case AUX_ARROW:
                            case AUX_BOLT:
                            case AUX_GIANT_ARROW:
                            case AUX_CROOKED_JAVELIN:
                            case AUX_CROOKED_DAGGER:
                            case AUX_BLOWGUN: //Drops and adds grime.
                                // Gravity of 1200 per second is applied, and rotation then follows
                                // the new direction. Face-8 bolts fall another 600 per second, and
                                // only bolts from a player with element 8 get that face.
                                p.traj.Y += 1200 * frameTime;
                                p.rotation = Trig.GetAngle(new Vector2(), p.traj);
                                if ((p.aux == AUX_BOLT) && (p.face == 8))
                                    p.traj.Y += 600 * frameTime;
                                // A trail particle is emitted when frame crosses a multiple of
                                // 1/30, as from 2.98 (89) to 2.95 (88). At most one is emitted per
                                // update, however far frame moved.
                                if ((int)(lastFrame * 30f) != (int)((p.frame) * 30f)) {
                                    ParticleManager.AddNormalParticle(18,
                                        p.loc,
                                        hv.GetRandomVec2(-1f, 1f, -1f, 1f) * 10f,
                                        hv.GetRandomFloat(0.9f, 1.1f), p.rotation,
                                        p.flags,
                                        p.aux, p.owner);
                                    // Aux is still below MOD_VAL here, so the modulo equals aux.
                                    // Element 17 bolts add a small type 32 particle with aux 18,
                                    // and element 10 arrows add a type 28 additive particle with
                                    // aux 11.
                                    if (p.aux % MOD_VAL == AUX_BOLT) {
                                        if (p.owner > -1) {
                                            character.Character owner = character.CharMgr.character[p.owner];
                                            if (owner.playerIdx > -1) {
                                                int elem = owner.GetPlayer().equipment.GetRangedElem();
                                                if (elem == 17) {
                                                    ParticleManager.AddNormalParticle(32, p.loc,
                                                        hv.GetRandomVec2(-1f, 1f, -1f, 1f) * 10f,
                                                        hv.GetRandomFloat(.4f, .5f), p.rotation,
                                                        p.flags,
                                                        18, p.owner);
                                                }
                                            }
                                        }
                                    }
                                    if (p.aux % MOD_VAL == AUX_ARROW) {
                                        if (p.owner > -1) {
                                            character.Character owner = character.CharMgr.character[p.owner];
                                            if ((owner.playerIdx > -1)
                                               && (owner.GetPlayer().equipment.GetRangedElem() == 10)) {
                                                ParticleManager.AddAdditiveParticle(28, p.loc, 
                                                    hv.GetRandomVec2(-1, 1, -1, 1) * 10, hv.GetRandomFloat(.4f, .5f), p.rotation, p.flags, 11, p.owner);
                                            }
                                        }
                                    }

                                }
                                break;
                            case AUX_CHANNEL_BLAST:
                                switch (p.face) {
                                    // Wind and ice hand off to their own emitters. The default
                                    // emits type 18 trail particles at 1/60 steps.
                                    case 12:          UpdateChannelingAir(p, frameTime, lastFrame); break;
                                    case 13:               UpdateChannelingIce(p, frameTime, lastFrame); break;
                                    default:
                                        if ((int)(lastFrame * 60) != (int)(p.frame * 60))
                                            ParticleManager.AddAdditiveParticle(18, p.loc,
                                                hv.GetRandomVec2(-1f, 1f, -1f, 1f) * 10f,
                                                hv.GetRandomFloat(.35f, .4f), p.rotation,
                                                p.flags,
                                                p.aux, p.owner);
                                        // Init sets frame to 3, so these ten type 18 particles
                                        // burst along the trajectory on any update that starts
                                        // with frame still exactly 3.
                                        if (lastFrame == 3f)
                                            for (int i = 0; i < 10; i++) {
                                                Vector2 traj = p.traj + hv.GetRandomVec2(-1200, 1200, -1200, 1200);
                                                ParticleManager.AddAdditiveParticle(18, p.loc, traj, hv.GetRandomFloat(0.5f, 0.7f),
                                                        Trig.GetAngle(traj, new Vector2()), p.flags, p.aux, p.owner);
                                            }
                                        break;
                                }
                                break;
                            case AUX_THROW_AXE:
                                // Axes fall faster than arrows, at 2000 per second, and spin at 30
                                // radians per second with the sign of the horizontal speed, rather
                                // than facing their travel direction.
                                p.traj.Y += 2000 * frameTime;
                                if (p.traj.X > 0)
                                    p.rotation += frameTime * 30;
                                else
                                    p.rotation -= frameTime * 30;
                                // Element 14 axes emit type 32 particles with aux 15 within 10 of
                                // the axe, at 1/30 frame steps.
                                if (((int)(lastFrame * 30) != (int)((p.frame) * 30))
                                    && (p.owner > -1)) {
                                    character.Character owner = character.CharMgr.character[p.owner];
                                    if ((owner.playerIdx > -1)
                                        && (owner.GetPlayer().equipment.GetRangedElem() == 14)) {
                                        ParticleManager.AddNormalParticle(32, p.loc + hv.GetRandomVec2(-1f, 1f, -1f, 1f) * 10f,
                                            hv.GetRandomVec2(-1f, 1f, -1f, 1f) * 10f,
                                            hv.GetRandomFloat(.4f, .5f), p.rotation,
                                            p.flags,
                                            15, p.owner);
                                    }
                                }
                                break;
                            case AUX_THROWN:
                                // Plain thrown items fall and spin like axes but emit no trail.
                                p.traj.Y += 2000 * frameTime;
                                if (p.traj.X > 0)
                                    p.rotation += frameTime * 30;
                                else
                                    p.rotation -= frameTime * 30;
                                break;
                            case AUX_DAGGERS:
                                // Daggers fall like arrows and face their travel direction, with a
                                // smaller trail and the same element 14 particles as axes.
                                p.traj.Y += 1200 * frameTime;
                                p.rotation = Trig.GetAngle(new Vector2(), p.traj);
                                if ((int)(lastFrame * 30f) != (int)((p.frame) * 30f)) {
                                    ParticleManager.AddNormalParticle(18,
                                        p.loc,
                                        hv.GetRandomVec2(-1f, 1f, -1f, 1f) * 10f,
                                        hv.GetRandomFloat(.35f, .46f), p.rotation,
                                        p.flags,
                                        p.aux, p.owner);
                                    if (p.owner > -1) {
                                        character.Character owner = character.CharMgr.character[p.owner];
                                        if ((owner.playerIdx > -1)
                                            && (owner.GetPlayer().equipment.GetRangedElem() == 14)) {
                                            ParticleManager.AddNormalParticle(32, p.loc + hv.GetRandomVec2(-1f, 1f, -1f, 1f) * 10f,
                                                hv.GetRandomVec2(-1f, 1f, -1f, 1f) * 10f,
                                                hv.GetRandomFloat(.3f, .4f), p.rotation,
                                                p.flags,
                                                15, p.owner);
                                        }
                                    }
                                }
                                // Past frame 2.7 the dagger turns away from its heading by (frame
                                // - 2.7) * 20 radians. Rotation was reset from the trajectory
                                // above, so this is an offset, not accumulated spin; frame 2.8
                                // gives 2 radians.
                                if (p.frame > 2.7f) {
                                    float fac = (p.frame - 2.7f) * 20;
                                    if (p.traj.X > 0)
                                        p.rotation -= fac;
                                    else
                                        p.rotation += fac;
                                }
                                break;
                        }
                    }
                } else if (p.aux / MOD_VAL == MOD_DISCARD) {
                    // Discarded shots keep falling at 2000 per second and spin at the rDir set on
                    // terrain contact.
                    p.traj.Y += 2000 * frameTime;
                    p.rotation += p.rDir * frameTime;
                } else {
                    p.traj.X = p.traj.Y = 0; //Stop the traj when fading.
                }
            }
        }

        /// <summary>
        /// Bursts chunk particles from a thrown axe or dagger hit, depending on the owner's ranged element.
        /// </summary>
        /// <param name="p">particle that hit</param>
        void CheckRangedBlast(Particle p) {
            // Only axes and daggers from a player with element 14 burst: 14 type 32 particles with
            // aux 15, placed within 10 of the hit point, moving up to 350 per axis.
            if ((p.aux == AUX_THROW_AXE) || (p.aux == AUX_DAGGERS)) {
                if (p.owner > -1) {
                    character.Character owner = character.CharMgr.character[p.owner];
                    if ((owner.playerIdx > -1)
                      && (owner.GetPlayer().equipment.GetRangedElem() == 14)) {
                        for (int i = 0; i < 14; i++) {
                            Vector2 traj = hv.GetRandomVec2(-1f, 1f, -1f, 1f) * 350;
                            ParticleManager.AddNormalParticle(32, p.loc + hv.GetRandomVec2(-1f, 1f, -1f, 1f) * 10f,
                                                            traj,
                                                            hv.GetRandomFloat(.9f, .5f), Trig.GetAngle(traj, new Vector2()), p.flags,
                                                            15, p.owner);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Plays the sound and places a stationary type 72 particle with aux 8. It then throws 13
        /// type 73 particles in random directions at 500 to 1500 speed and removes the arrow.
        /// </summary>
        void MakeFungusBomb(Particle p) {
            sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "fungusbomb", p.loc, false, -1);
            
            int bombIdx = ParticleManager.AddNormalParticle(72, p.loc, new Vector2(), 0, 0, p.flags, 8, p.owner);
            // The returned index is looked up in particleList[4] to set the bomb's frame to 2. A
            // -1 result skips that step.
            if (bombIdx > -1)
                ParticleManager.particleList[4].particle[bombIdx].frame = 2;

            for (int i = 0; i < 13; i++) {
                // 6.2831855 is 2π in float precision, so the fragments cover a full circle.
                float ang = hv.GetRandomFloat(0, 6.2831855f);
                ParticleManager.AddNormalParticle(73, p.loc, 
                    new Vector2((float)Math.Cos(ang), (float)Math.Sin(ang)) * hv.GetRandomFloat(500, 1500), 0, 0, p.flags, 8, p.owner);
            }

            p.exists = false;
        }

        /// <summary>
        /// Draws a channel blast by face: flickering wind flashes, the ice sprite 40, or a
        /// half-scale sprite 0 whose frame argument is capped at 1. The locals set first only
        /// matter to the default case.
        /// </summary>
        void DrawChannelingBlast(Particle p) {
            int elem = p.face;

            int textureIdx = 37; float w = 1f; 
            Vector2 loc = ScrollManager.GetScreenLoc(p.loc);
            float alpha = 1f, red = 1f, green = 1f;
            float frame = p.frame;
            if (frame > 1)
                frame = 1;
            float rot = p.rotation;
            float xScale = 1, yScale = 1;

            switch (elem) {
                case 12:
                    int flashIdx = (int)(p.frame * 40); //1 frame per 0.025 sec.
                    int newFlashIdx = 94;
                    float z = 0;
                    float xFac = 1f, yFac = 1f;
                    // For example, frame 0.3 gives 12, then 4 after the modulo. 4 is even, so
                    // sprite 96; z is two quarter turns (π); and 4 is in the first group, so the
                    // height halves. Odd indices use 94, and the coin toss may add one to either.
                    flashIdx %= 8; //max 8.
                    if (flashIdx % 2 == 0)
                        newFlashIdx = 96;
                    // Each pair of indices rotates a further quarter turn, so the eight indices
                    // cover a full turn.
                    z = (flashIdx / 2) * ((float)Math.PI / 2.0f);
                    if ((flashIdx == 0) || (flashIdx == 1) || (flashIdx == 4) || (flashIdx == 5))
                        yFac = .5f;
                    else
                        xFac = .5f;
                    if (hv.CoinToss(.5f))
                        newFlashIdx++;
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc), newFlashIdx, 
                        new Vector2(xFac, yFac) * ScrollManager.cannedDepth[0] * .65f, 
                        p.rotation + z,
                        .8f, .8f, .8f, 1f, 0.65005004f);
                    return;
                case 13:
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc), 40,
                        ScrollManager.cannedDepth[0] * new Vector2(1f, 1f), p.rotation,
                        1f, 1f, 1f, 1f, 0.65005004f);
                    return;
                default:
                    textureIdx = 0;
                    w = .5f;
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(loc, textureIdx, new Vector2(xScale, yScale) * w * ScrollManager.cannedDepth[0], rot, alpha, red, green, frame, 0.65005004f);
                    break;
            }
        }
        /// <summary>
        /// Emits a type 14 back-additive particle with aux 14 whenever frame crosses a 1/30 step,
        /// drifting at a tenth of the blast's trajectory.
        /// </summary>
        void UpdateChannelingIce(Particle p, float frameTime, float pFrame) {
            if ((int)(pFrame * 30) != (int)((p.frame) * 30)) {
                ParticleManager.AddBackAdditiveParticle(14, p.loc,
                    p.traj * .1f,
                    hv.GetRandomFloat(0, 1f), p.rotation, -1, 14, p.owner);
            }
        }
        /// <summary>
        /// Same pattern at 1/38 steps for wind, spawning the type 32, aux 13 particles that
        /// MakeChannelBlast also uses, drifting forward at a tenth of the trajectory.
        /// </summary>
        void UpdateChannelingAir(Particle p, float frameTime, float pFrame) {
            if ((int)(p.frame * 38) != (int)((pFrame) * 38))
                ParticleManager.AddNormalParticle(32, p.loc,
                                                    hv.GetRandomVec2(-1f, 1f, -1f, 1f) * new Vector2(5f, 5f) + p.traj * .1f,
                                                    p.frame, p.rotation, -1, 13, p.owner);
        }

        /// <summary>
        /// Picks texture index, scale and tint from aux % MOD_VAL, so discarded and fading shots
        /// keep their look, then draws once.
        /// </summary>
        public override void Draw(Particle p, float brite) {
            float rot = p.rotation;
            float w = 1;
            int textureIdx = 37;
            bool xFlip = false, yFlip = false;

            float alpha = 1.0f;
            float red = 1f;
            float green = 1f;

            switch (p.aux % MOD_VAL) {
                case AUX_CHANNEL_BLAST:
                    DrawChannelingBlast(p);
                    return;
                case AUX_CROOKED_DAGGER:
                    w = .5f;
                    textureIdx = 116;
                    break;
                case AUX_BLOWGUN:
                    // Blowgun darts reuse sprite 40, the ice blast sprite, at a fifth of the scale
                    // with red cut to 0.4.
                    w = .2f;
                    textureIdx = 40;
                    alpha = 1.0f;
                    red = .4f;
                    green = 1f;
                    break;
                case AUX_CROOKED_JAVELIN:
                    w = .5f;
                    textureIdx = 102;
                    // A giant owner's javelin switches to sprite 148; Init never turns javelins
                    // into giant arrows, so size only shows here.
                    if ((p.owner > -1) && character.CharMgr.character[p.owner].exists
                        && Bestiary.monsters.MonsterCatalog.monsterDef[character.CharMgr.character[p.owner].monsterIdx].gameMonster.giant)
                        textureIdx = 148;
                    break;
                case AUX_ARROW:
                    w = .5f;
                    textureIdx = 37;
                    break;
                case AUX_GIANT_ARROW:
                    w = 1f;
                    textureIdx = 37;
                    break;
                case AUX_BOLT:
                    w = .5f;
                    textureIdx = 39;
                    break;
                case AUX_DAGGERS:
                case AUX_THROW_AXE:
                    // yFlip does not flip the sprite in this method; it only switches drawing to
                    // the consumables texture sheet, so the equipped item's altImg indexes that
                    // sheet. A player with nothing in slot 6 keeps sprite 37 from the particle
                    // sheet.
                    if (p.traj.X > 0)
                        xFlip = true;
                    if ((p.owner > -1) && character.CharMgr.character[p.owner].exists) {
                        character.Character owner = character.CharMgr.character[p.owner];
                        if (owner.playerIdx > -1) {
                            LootHero.loot.LootDef slot0 = owner.GetPlayer().equipment.GetLoot(6);
                            if (slot0 != null) {
                                textureIdx = slot0.altImg;
                                w = .5f;
                                yFlip = true;
                            }
                        } else {
                            // Non-player owners draw consumables sprite 51.
                            textureIdx = 51;
                            w = .5f;
                            yFlip = true;
                        }

                    }
                    break;
                case AUX_THROWN:
                    if (p.traj.X > 0)
                        xFlip = true;
                    // Same as axes and daggers but with no non-player branch, so those shots keep
                    // sprite 37 from the particle sheet.
                    if ((p.owner > -1) && character.CharMgr.character[p.owner].exists) {
                        character.Character owner = character.CharMgr.character[p.owner];
                        if (owner.playerIdx > -1) {
                            LootHero.loot.LootDef slot0 = owner.GetPlayer().equipment.GetLoot(6);
                            if (slot0 != null) {
                                textureIdx = slot0.altImg;
                                w = .5f;
                                yFlip = true;
                            }
                        }
                    }
                    break;
            }

            float h2 = 1;
            // Only an arrow still in flight (aux 0) draws with h2 of 1. Every other aux, including
            // offset states such as 32 or 64, passes the current frame.
            if (p.aux >= AUX_BALLISTA)
                h2 = p.frame;
            else if (p.aux >= AUX_BOLT)
                h2 = p.frame * 2;

            // The flipped path adds π to the rotation.
            if (xFlip)
                Textures.tex[(yFlip) ? LootHero.loot.LootCatalog.consumablesTexIdx : ParticleManager.spritesTexIdx].DrawFlipped(ScrollManager.GetScreenLoc(p.loc),
                    textureIdx, w * new Vector2(1, 1) * ScrollManager.cannedDepth[0], rot + 3.1415927f,
                    alpha, red, green, h2);
            else
                Textures.tex[(yFlip) ? LootHero.loot.LootCatalog.consumablesTexIdx : ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc),
                    textureIdx, w * new Vector2(1, 1) * ScrollManager.cannedDepth[0], rot,
                    alpha, red, green, h2, 0.65005004f);
            int aux = p.aux % MOD_VAL;
            // Face-8 bolts get a second sprite, 147, offset 10 back along the rotation, with alpha
            // and green at 75 percent.
            if ((aux == AUX_BOLT) && (p.face == 8)) {
                Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc + new Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation)) * -10),
                    147, w * new Vector2(.6f, .7f) * ScrollManager.cannedDepth[0], rot + 3.1415927f,
                    alpha * .75f, red, green * .75f, h2, 0.65005004f);
            }
        }
        /// <summary>
        /// Returns -1 for owned crooked daggers and blowgun darts, and for arrows from a player
        /// with element 7; everything else returns 6. Raw aux is tested.
        /// </summary>
        public override int UseOwnerStats(Particle p) {
            if (p.owner > -1) {
                switch (p.aux) {
                    case AUX_CROOKED_DAGGER: case AUX_BLOWGUN:
                        return -1;
                }
            }
            if ((p.owner > -1) && character.CharMgr.character[p.owner].exists
               && (character.CharMgr.character[p.owner].playerIdx > -1)) {
                switch (p.aux) {
                    case AUX_ARROW:
                        if (character.CharMgr.character[p.owner].GetPlayer().equipment.GetRangedElem() == 7)
                            return -1;
                        break;
                }
            }

            return 6;
        }
        internal override void MakeGore(Particle p, character.Character targ, ProjectMage.hit.HitGore hitGore, int block) {
            // A positive block only makes sparks. Otherwise the hit plays sounds, two more for
            // face-8 bolts, then makes a stab effect along a quarter of the reversed trajectory
            // and a death spatter.
            if (block > 0)
                hitGore.MakeSparks(p, targ, block);
            else {
                if ((p.aux == AUX_BOLT) && (p.face == 8)) {
                    sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "crunch", p.loc, false, -1);
                    sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "slash", p.loc, false, -1);
                }
                sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "arrowhit", p.loc, false, -1);
                hitGore.MakeStab(p.loc, p.traj * -.25f, p.owner, targ);
                hitGore.MakeDeathSpatter(targ, p);
            }
        }
    }
}
