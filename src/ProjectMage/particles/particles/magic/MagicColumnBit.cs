/*
 * Runs a family of spell particles that share one behaviour object, with the variant picked by the
 * particle's aux value. Init seeds each variant's timer in frame, a sprite index in flags, a spin
 * in rDir and one-shot markers in face. Update keeps the frame value from before base.Update and
 * dispatches on aux to a private routine. Each routine compares old and new frame to time sounds,
 * spawn child particles through ParticleManager and run HitManager.CheckHit. The hVals and poise
 * methods give per-variant combat numbers, MakeGore adds sword wounds, and Draw renders every
 * variant from the same fields.
 */
using System;
using Common;
using ProjectMage.character;
using ProjectMage.hit;
using ProjectMage.sfx;
using ProjectMage.texturesheet;
using ProjectMage.player;

namespace ProjectMage.particles.particles.magic {
    /// <summary>
    /// Each Particle carries its own state, so this object holds no fields and serves every
    /// particle whose aux picks one of the cases below. Values of aux with no case fall through to
    /// the base behaviour in each method.
    /// </summary>
    public class MagicColumnBit : BaseParticle {
        /// <summary>
        /// Copies the arguments onto the particle, then overrides frame, flags, size, face or rDir
        /// per variant. For several variants, flags becomes a sprite index that Draw passes
        /// straight to Textures.Draw.
        /// </summary>
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner) {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.rDir = 0;
            p.aux = aux;
            p.frame = 1;
            p.owner = owner;
            // frame sets how long each variant runs. The timed checks in the update routines are
            // written against these starting values, so changing one shifts every threshold of
            // that variant.
            switch (p.aux) {
                // grounded is cleared here and set by UpdateTraitor after the first successful
                // hit, so this variant damages at most once.
                case 44://traitorssweep
                    p.frame = hv.GetRandomFloat(0.4f, 0.6f);
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    p.rDir = hv.GetRandomFloat(-2f, 2f);
                    p.grounded = false;
                    break;
                case 23://redbookzelem
                    p.frame = 1;
                    p.size = hv.GetRandomFloat(0.5f, 1f);
                    break;
                // frame 5 is the starting point of the page fade in Draw case 12, which ramps in
                // between 5 and 4.8. flags gets a sprite variant that is passed on to the spawned
                // children.
                case 12://books
                    p.frame = 5;
                    p.flags = hv.GetRandomInt(0, 5);
                    break;
                // face = 1 marks a hit still pending. UpdateOath runs one hit check while face > 0
                // and then clears it.
                case 35://oath
                    p.frame = 0.25f;
                    p.face = 1;
                    break;
                case 39://bluheart
                    p.frame = 0.25f;
                    p.face = 1;
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    break;
                case 37://shroud
                    p.frame = 1.75f;
                    break;
                // Same one-shot hit pattern through face. flags is a sprite index from 150 to 153
                // used by Draw case 36.
                case 36://flesh
                    p.frame = hv.GetRandomFloat(0.1f, 0.5f);
                    p.flags = hv.GetRandomIntIncl(150, 153);
                    p.face = 1;
                    break;
                // Starts at 10 because UpdateFire and Draw case 1 are keyed to the range 10 down
                // to 0: fade-in above 9.5, sound at 9.1, active between 9 and 1.
                case 1://firecolumn
                    p.frame = 10;
                    p.size = 1;
                    break;
                case 33://skylit
                    p.frame = 3;
                    break;
                case 11://shatter
                case 43://redshatter
                    p.flags = hv.GetRandomIntIncl(57, 59);
                    p.frame = hv.GetRandomFloat(0.4f, 0.5f);
                    p.rDir = hv.GetRandomFloat(-1f, 1f);
                    break;
                case 15://force
                    p.frame = 2;
                    p.flags = hv.GetRandomInt(0, 100);
                    break;
                case 6://time
                    p.frame = 7;
                    break;
                // face = -1 tells UpdateMind there is no linked target particle. Beams only fire
                // once face is set to a valid index into particleList[7].
                case 20://mind
                    p.flags = 0;
                    p.size = 1;
                    p.rotation = 0;
                    p.frame = 7;
                    p.face = -1;
                    p.traj = hv.GetRandomVec2(-50f, 50f, -50f, 50f);
                    break;
                case 16://divine
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    p.size = hv.GetRandomFloat(0.5f, 1f);
                    break;
                case 18://scald
                    p.flags = hv.GetRandomIntIncl(49, 51);
                    p.frame = 0.25f;
                    p.rotation = hv.GetRandomFloat(0f, (float)Math.PI*2f);
                    p.size = hv.GetRandomFloat(0.25f, 1f);
                    break;
                // Starts at frame 2 to match the thresholds in UpdateFlesh and Draw case 7. face
                // picks Draw or DrawFlipped in Draw.
                case 7://flesh sword
                    Sound.PlaySnd(Sound.sfxIdx, "lowdartbuild", p.loc);
                    p.frame = 2;
                    p.face = hv.GetRandomInt(0, 2);
                    break;
            }
            // base.Init receives the original arguments, not the values adjusted in the switch
            // above.
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }
        #region Update stuff
        /// <summary>
        /// The update routines see frame both before (pFrame) and after base.Update. Edge tests of
        /// the form (int)(pFrame*k) != (int)(p.frame*k) fire once each time frame crosses a
        /// multiple of 1/k. Example with k = 30: going from 0.50 to 0.49 turns 15 into 14, so the
        /// test fires.
        /// </summary>
        public override void Update(Particle p, float frameTime) {
            // Must be read before base.Update, or old and new frame would be equal and no edge
            // test could ever fire.
            float pFrame = p.frame;
            // Applies to all variants. The traitor and shatter routines add rDir * frameTime
            // again, so those turn twice as far per step.
            p.rotation += p.rDir * frameTime;
            base.Update(p, frameTime);
            // base.Update may end the particle, and then no variant logic runs for it.
            if (p.exists) {
                int aux = p.aux;
                switch (aux) {
                    case 44:
                        this.UpdateTraitor(p, frameTime, pFrame);
                        break;
                    case 12:
                        this.UpdateBooks(p, frameTime, pFrame);
                        break;
                    case 20:
                        this.UpdateMind(p, frameTime, pFrame);
                        break;
                    case 35:
                        this.UpdateOath(p, frameTime, pFrame);
                        break;
                    case 36:
                        // The traj *= 0.7 step runs once per 1/30 of frame crossed, so slowing is
                        // tied to frame progress, not to the number of calls. The hit check runs
                        // once, on the first update, while face is still 1.
                        if ((int)(pFrame * 30f) != (int)(p.frame * 30f)) {
                            p.traj = p.traj * 0.7f;
                        }
                        if (p.face == 1) {
                            HitManager.CheckHit(p);
                            p.face = 0;
                        }
                        break;
                    case 37:
                        {
                            // Runs the shroud step 12 times per update to get a dense trail.
                            // Between runs, frame drops by another frameTime, so one update uses
                            // up 11 extra frameTimes on top of base.Update. Example: at frameTime
                            // 0.016, frame falls a further 0.176 per update.
                            int num = 12;
                            for (int i = 0; i < num; i++) {
                                this.UpdateShroud(p, frameTime, pFrame);
                                // The last pass skips the extra step, so the particle leaves at
                                // the frame value the final pass saw. Reaching zero mid-loop ends
                                // the particle and breaks out.
                                if (i < num - 1) {
                                    pFrame = p.frame;
                                    p.frame -= frameTime;
                                    if (p.frame <= 0f) {
                                        p.exists = false;
                                    }
                                }
                                if (!p.exists) {
                                    break;
                                }
                            }
                            break;
                        }
                    case 39:
                        this.UpdateBluheart(p, frameTime, pFrame);
                        break;
                    case 1:
                        this.UpdateFire(p, frameTime, pFrame);
                        break;
                    case 33:
                        this.UpdateSkylit(p, frameTime, pFrame);
                        break;
                    case 6:
                        this.UpdateTime(p, frameTime, pFrame);
                        break;
                    case 7:
                        this.UpdateFlesh(p, frameTime, pFrame);
                        break;
                    case 11:
                    case 43:
                        // Same 1/30-frame damping as the aux 36 case, plus a second rDir rotation.
                        if ((int)(pFrame * 30f) != (int)(p.frame * 30f)) {
                            p.traj = p.traj * 0.7f;
                        }
                        p.rotation += p.rDir * frameTime;
                        break;
                    case 15:
                        this.UpdateForce(p, frameTime, pFrame);
                        break;
                    case 16:
                        this.UpdateDivine(p, frameTime, pFrame);
                        break;
                }
            }
        }
        /// <summary>
        /// Damps speed by 0.7 per 1/30 of frame crossed and spins a second time.
        /// </summary>
        private void UpdateTraitor(Particle p, float frameTime, float pFrame) {
            p.rotation += p.rDir * frameTime;
            if ((int)(pFrame * 30f) != (int)(p.frame * 30f)) {
                p.traj = p.traj * 0.7f;
            }
            // Hits are tried only while frame > 0.25. The first successful CheckHit sets grounded,
            // which stops further checks.
            if (!p.grounded && p.frame>0.25f && HitManager.CheckHit(p)) {
                p.grounded = true;
            }
            // Touching terrain sets frame to -1, so the base update will see an expired timer on
            // the next step.
            if (CharCols.TestCol(p.loc,false,0)) {
                p.frame = -1;
            }
        }
        /// <summary>
        /// Has two cadences: spawning on each whole-number change of frame and hitting on each
        /// half-unit change. Both stop once frame reaches 0.5.
        /// </summary>
        private void UpdateBooks(Particle p, float frameTime, float pFrame) {
            // Sound timer 0 gates the splash to once per 0.5 s across all particles sharing that
            // timer. Each of the two children has its own coin toss, so zero, one or two may
            // spawn.
            if ( (int)p.frame != (int)pFrame && p.frame > 0.5f ) {
                if ( Sound.CanPlayTimerSnd( 0) ) {
                    Sound.PlaySnd(Sound.sfxIdx, "acidsplash", p.loc);
                    Sound.SetTimer(0, 0.5f);
                }
                if ( hv.CoinToss(0.5f) ) {
                    ParticleManager.AddRefractParticle(112, p.loc + hv.GetRandomVec2(-50f, 50f, 0f, 0f), hv.GetRandomVec2(-1f, 1f, -100f, -50f), 0f, 0f, p.flags, p.aux, p.owner);
                }
                if ( hv.CoinToss(0.5f) ) {
                    ParticleManager.AddAdditiveParticle(111, p.loc + hv.GetRandomVec2(-50f, 50f, 0f, 0f), hv.GetRandomVec2(-1f, 1f, -100f, -50f), 0f, 0f, p.flags, p.aux, p.owner);
                }
            }
            // Fires each time the integer part of frame*2 drops, i.e. about twice a second. The
            // hit checks run in the branch as written here.
            if ( (int)(p.frame*2f) != (int)(pFrame*2f) && p.frame>0.5f ) {
                // CheckHit reads p.loc, so the particle is moved to three points 10 up, at X -30,
                // 0 and +30, and then restored. Without the restore the particle would drift 60 to
                // the right per pulse.
                Vector2 origLoc = p.loc;
                p.loc.Y -= 10;
                p.loc.X -= 30;
                for ( int i=0; i<3; i++ ) {
                    HitManager.CheckHit(p);
                    p.loc.X += 30;
                }
                p.loc = origLoc;
            }
        }
        /// <summary>
        /// Does nothing until face holds an index into particleList[7]. That particle's loc and
        /// traj give the beam's far end.
        /// </summary>
        private void UpdateMind(Particle p, float frameTime, float pFrame) {
            if ( p.face > -1 ) {
                if (pFrame>6.7f && p.frame<=6.7f) {
                    Sound.PlaySnd(Sound.sfxIdx, "lowlaser", p.loc);
                }
                if ( (int)(p.frame) != (int)(pFrame) && p.frame<=6f && p.frame>=1f ) {
                    Sound.PlaySnd(Sound.sfxIdx, "laserloop", p.loc);
                    // face is used as a raw index, so it must point at a live slot in list 7 while
                    // frame is between 1 and 6.
                    Vector2 dotLoc = ParticleManager.particleList[7].particle[p.face].loc;
                    Vector2 dotTraj = ParticleManager.particleList[7].particle[p.face].traj;
                    // One segment per 50 units of distance, with a floor of 2. Example: a distance
                    // of 230 gives numParts 4, and segments sit at 1/4, 2/4 and 3/4 of the span.
                    int numParts = (int)(( dotLoc-p.loc ).Length()/50);
                    if ( numParts<2 )
                        numParts = 2;
                    float partAngle = Trig.GetAngle(dotLoc,p.loc);
                    // i runs from 1 to numParts-1, so the ends get no segment. Each segment's size
                    // is the distance from (i-1)/n to (i+1)/n, which is 2/n of the span, so
                    // neighbours overlap by half. Its traj is blended between the two ends'
                    // trajectories.
                    for ( int i=1; i<numParts; i++ ) {
                        Vector2 topLoc = p.loc + (dotLoc - p.loc)*((float)i/(float)(numParts));
                        Vector2 botLoc = p.loc + (dotLoc - p.loc) * ( (float)(i-1) / (float)(numParts) );
                        Vector2 topLoc2 = p.loc + (dotLoc - p.loc) * ( (float)(i+1) / (float)(numParts) );
                        ParticleManager.AddRefractParticle(28, topLoc, p.traj + (dotTraj - p.traj) * ((float)i / (float)(numParts)), (botLoc - topLoc2).Length(), partAngle, p.flags, p.aux, p.owner);
                    }
                }
            }
        }
        /// <summary>
        /// Runs once, while face is still 1 from Init. The spawn offset is scaled by frame, which
        /// starts at 0.25, so the spread is up to ±2.5 by ±25.
        /// </summary>
        private void UpdateOath(Particle p, float frameTime, float pFrame) {
            if ( p.face > 0 ) {
                HitManager.CheckHit(p);
                if ( hv.CoinToss(0.5f) ) {
                    ParticleManager.AddNormalParticle(90, p.loc + hv.GetRandomVec2(-10f, 10f, -100f, 100f) * p.frame, p.traj, 1f, 0f, p.flags, p.aux, p.owner);
                }
                p.face = 0;
            }
        }
        /// <summary>
        /// Same one-shot pattern as UpdateOath, but the child uses the additive list.
        /// </summary>
        private void UpdateBluheart(Particle p, float frameTime, float pFrame) {
            if ( p.face > 0 ) {
                HitManager.CheckHit(p);
                if ( hv.CoinToss(0.5f) ) {
                    ParticleManager.AddAdditiveParticle(90, p.loc + hv.GetRandomVec2(-10f, 10f, -100f, 100f) * p.frame, p.traj, 1f, 0f, p.flags, p.aux, p.owner);
                }
                p.face = 0;
            }
        }
        /// <summary>
        /// On each 1/30-frame edge, builds two points on an arc whose angle is π/2 + 2·frame, 0.1
        /// rad apart. It then spawns a particle at their midpoint, moving along the chord between
        /// them, so the children trace a sweeping curve as frame falls.
        /// </summary>
        private void UpdateShroud(Particle p, float frameTime, float pFrame) {
            if ( (int)(pFrame*30f) != (int)(p.frame*30f) ) {
                float rotOff = (float)Math.PI/2f;
                float wToShroud = rotOff + p.frame*2f + 0.1f;
                float hToShroud = rotOff + p.frame*2f;
                Vector2 toO = new Vector2((float)Math.Cos(wToShroud), (float)Math.Sin(wToShroud));
                Vector2 toOO = new Vector2((float)Math.Cos(hToShroud), (float)Math.Sin(hToShroud));
                // Mirrors the arc horizontally for particles moving left.
                if ( p.traj.X<0 ) {
                    toO.X = -toO.X;
                    toOO.X = -toOO.X;
                }
                // pushF starts at 1, flips for face == 1 and flips again for rightward traj. The
                // arc then slides sideways by 1.5·frame, which shrinks as frame falls.
                float pushF = 1;
                if ( p.face==1 ) {
                    pushF = -1;
                }
                if ( p.traj.X>0 ) {
                    pushF = -pushF;
                }
                toO.X += pushF*(p.frame+0.05f)*1.5f;
                toOO.X += pushF*p.frame*1.5f;
                toO *= new Vector2(-200f,280f);
                toOO *= new Vector2(-200f,280f);
                // Points with negative Y after scaling go to list type 2, the rest to type 5, so
                // the upper and lower halves of the arc land in different lists.
                int partType = 5;
                if ( toO.Y<0 )
                    partType = 2;
                // Speed peaks at frame 1.5. From 1.75 to 1.5 it adds (1.75-frame)·500, rising to
                // 125, and from 1.5 to 1.25 it adds (frame-1.25)·500, falling back. Example: frame
                // 1.6 gives 50+75 = 125, before the extra 0..50 term.
                float tSpeed = 50;
                if ( p.frame>1.5f ) {
                    tSpeed += ( 1.75f-p.frame )*500;
                } else if ( p.frame>1.25f ) {
                    tSpeed += ( p.frame-1.25f )*500;
                }
                tSpeed += hv.GetRandomFloat(0,50);
                float partAngle = Trig.GetAngle(toO,toOO);
                ParticleManager.AddParticle(partType, 90,
                    ( toOO + toO ) / 2f + p.loc, ( toOO - toO ) *tSpeed, 2f+( 2f-p.frame )*0.5f, partAngle, 0, p.aux, p.owner);

                // A tenth of the steps also add a type-14 particle at double speed into the list
                // that ParticleCatalog picks for this aux.
                if ( hv.CoinToss(0.1f) ) {
                    int jj = ParticleCatalog.particle[14].GetList(p.aux);
                    ParticleManager.particleList[jj].AddParticle(14, ( toOO + toO ) / 2f + p.loc, ( toOO - toO ) *tSpeed *2f, 1f, partAngle, 0, p.aux, p.owner);
                }
            }
        }
        /// <summary>
        /// Runs from frame 10. It plays a start sound at 9.1, then between 9 and 1 fires sounds
        /// every 0.5 frame, embers every 0.1 and hit checks every 0.05.
        /// </summary>
        private void UpdateFire(Particle p, float frameTime, float pFrame) {
            // Any frame between 5 and 7 is snapped to 5, so the span from 7 to 5 is skipped. The
            // jump itself crosses several edges at once, so the sound, ember and hit tests below
            // each fire once on that step.
            if ( p.frame<7f && p.frame>5f ) {
                p.frame = 5f;
            }
            if ( pFrame>9.1f && p.frame<=9.1f ) {
                Sound.PlaySnd(Sound.sfxIdx, "flamethrower", p.loc);
            }
            if ( p.frame<9f && p.frame>1 ) {
                if ( (int)(p.frame*2) != (int)(pFrame*2) ) {
                    Sound.PlaySnd(Sound.sfxIdx, "firethunder", p.loc);
                    Sound.PlaySnd(Sound.sfxIdx, "burn", p.loc);
                }
                // Each tick spawns one additive type-90 particle and one type-14 particle, both
                // above the base and moving upward fast.
                if ( (int)(p.frame*10f)!=(int)(pFrame*10) ) {
                    ParticleManager.AddAdditiveParticle(90, p.loc+hv.GetRandomVec2(-10,10,-100,-500), hv.GetRandomVec2(-10,10, -1000,-500), hv.GetRandomFloat(0.5f,1f), hv.GetRandomFloat(0,(float)Math.PI*2f), p.flags, p.aux, p.owner);
                    int list = ParticleCatalog.particle[14].GetList(p.aux);
                    ParticleManager.particleList[list].AddParticle(14, p.loc + hv.GetRandomVec2(-10, 10, -100, -200), hv.GetRandomVec2(-50, 50, -500, -1000), 1f, 0, 0, p.aux, p.owner);
                }
                // Checks ten points going up in 24-unit steps, alternating X between -20 and +20.
                // That covers a column 240 tall. loc is restored afterwards because CheckHit reads
                // it.
                if ( (int)(p.frame*20f)!=(int)((pFrame)*20f) ) {
                    Vector2 origLoc = p.loc;
                    for ( int i=0; i<10; i++ ) {
                        p.loc.Y -= 24;
                        p.loc.X = origLoc.X + ( ( i%2==0 ) ? -1f : 1 )*20;
                        HitManager.CheckHit(p);
                    }
                    p.loc = origLoc;
                }
            }
        }
        /// <summary>
        /// Projectile step: on each 1/30-frame edge it leaves one spark, then ends on the first hit
        /// or terrain contact.
        /// </summary>
        private void UpdateSkylit(Particle p, float frameTime, float pFrame) {
            if ( (int)(pFrame*30f) != (int)(p.frame*30f) ) {
                ParticleManager.AddAdditiveParticle(90, p.loc + hv.GetRandomVec2(-1f, 1f, -1f, 1f) * 10f, hv.GetRandomVec2(-1f, 1f, -1f, 1f) * 50f, hv.GetRandomFloat(0.3f,0.6f), 0f, p.flags, p.aux, p.owner);
                // Sound timer 2 throttles the impact sound to once per 0.2 s. The 12 burst
                // particles carry half the reversed trajectory plus a spread, and exists is
                // cleared so the projectile stops here.
                if ( HitManager.CheckHit(p) || CharCols.TestCol(p.loc,false,0) ) {
                    if ( Sound.CanPlayTimerSnd( 2 ) ) {
                        Sound.PlaySnd(Sound.sfxIdx, "zelem", p.loc);
                        Sound.SetTimer(2, 0.2f);
                    }
                    for ( int i=0; i<12; i++ ) {
                        ParticleManager.AddAdditiveParticle(90, p.loc, p.traj*-0.5f+hv.GetRandomVec2(-1f, 1f, -1f, 1f)*750f, hv.GetRandomFloat(0.3f,0.6f), hv.GetRandomFloat(0f,(float)Math.PI*2f), p.flags, p.aux, p.owner);
                    }
                    p.exists = false;
                }
            }
        }
        /// <summary>
        /// Fires once, when frame falls past 1.1 from its start at 2. Ten passes add three upward
        /// particles each, for 30 debris particles.
        /// </summary>
        private void UpdateForce(Particle p, float frameTime, float pFrame) {
            if ( pFrame>1.1f && p.frame<=1.1f ) {
                for ( int i=0; i<10; i++ ) {
                    ParticleManager.AddNormalParticle(32,
                        p.loc+hv.GetRandomVec2(-10,10,-100,-10),
                        new Vector2(0f,-2000f)*hv.GetRandomFloat(0.1f,1f)+hv.GetRandomVec2(-400f, 400f, -400f, 400f),
                        hv.GetRandomFloat(0.5f,2f), (float)Math.PI/2f,p.flags, p.aux, p.owner);
                    ParticleManager.AddNormalParticle(27,
                        p.loc+hv.GetRandomVec2(-10,10,-100,-10),
                        new Vector2(0f,-2000f)*hv.GetRandomFloat(0.1f,1f)+hv.GetRandomVec2(-400f, 400f, -400f, 400f),
                        hv.GetRandomFloat(0.5f,2f), (float)Math.PI/2f,p.flags, p.aux, p.owner);
                    ParticleManager.AddAdditiveParticle(28,
                        p.loc+hv.GetRandomVec2(-70,70,-100,-10),
                        new Vector2(0f,-2000f)*hv.GetRandomFloat(0.1f,1f)+hv.GetRandomVec2(-400f, 400f, -400f, 400f),
                        hv.GetRandomFloat(0.125f,0.35f), hv.GetRandomFloat(0,(float)Math.PI*2f),p.flags, p.aux, p.owner);
                }
                Sound.PlaySnd(Sound.sfxIdx, "forceblast", p.loc);
                // Four type-90 particles are placed at X offsets -60, -20, +20 and +60. The middle
                // two move at 1.5× speed. AdoptHVals runs only when the returned index is not -1,
                // and that index is read from particleList[4].
                for ( int i=0; i<4; i++ ) {
                    int iii = ParticleManager.AddNormalParticle(90,
                        p.loc+new Vector2((i-1.5f)*40f,-50f),new Vector2(0f,-2000f)*(i==2||i==1?1.5f:1f),
                        0f,(float)Math.PI/2f,p.flags,p.aux,p.owner);
                    if ( iii>-1 ) {
                        ParticleManager.particleList[4].particle[iii].AdoptHVals(p);
                    }
                }
            }
        }
        /// <summary>
        /// Damps speed by 0.7 per 1/30-frame edge, and traj.Y drops by 100 per unit of frameTime.
        /// </summary>
        private void UpdateDivine(Particle p, float frameTime, float pFrame) {
            if ( (int)(pFrame*30f) != (int)(p.frame*30f) ) {
                p.traj = p.traj*0.7f;
            }
            p.traj.Y -= 100f*frameTime;
        }
        /// <summary>
        /// Sword swing: from frame 2 down to 1 it drifts slowly. At 1 it gets a kick of -300 and a
        /// sound, and below 1 traj.Y falls by 1800 per unit of frameTime while the blade tip checks
        /// for hits.
        /// </summary>
        private void UpdateFlesh(Particle p, float frameTime, float pFrame) {
            if ( p.frame>1 ) {
                p.traj.Y = -15;
            }
            // Edge test on crossing 1, so the kick and sound happen once.
            if ( p.frame<1f && pFrame>=1 ) {
                p.traj.Y = -300f;
                Sound.PlaySnd(Sound.sfxIdx, "timesword", p.loc);
            }
            if ( p.frame<1 ) {
                p.traj.Y -= frameTime*1800;
                if ( (int)(p.frame*60f)!=(int)(pFrame*60f)) {
                    // The hit point is 630 above loc plus the blade direction times 840·0.82 =
                    // 688.8. This matches where Draw case 7 places its glow. p.rotation here is
                    // the value Draw case 7 last wrote.
                    Vector2 parLoc = p.loc+new Vector2(0f,-630f);
                    Vector2 distFromPar = new Vector2(-(float)Math.Sin(p.rotation),(float)Math.Cos(p.rotation))*210f*4;
                    distFromPar *= 0.82f;
                    Vector2 HVLoc = p.loc;
                    p.loc = parLoc+distFromPar;
                    HitManager.CheckHit(p);
                    ParticleManager.AddNormalParticle(90, p.loc + hv.GetRandomVec2(-5,5,-2,0), new Vector2(),0,0,p.flags,p.aux,p.owner);
                    p.loc = HVLoc;
                }
            }
        }
        #endregion

        #region ouch stings
        /// <summary>
        /// Only aux 7 adds its own gore: a stab, death spatter and slash sound on an unblocked hit
        /// (block == 0), sparks otherwise. The base gore runs for every aux after that.
        /// </summary>
        internal override void MakeGore(Particle p, Character targ, HitGore hitGore, int block) {
            int aux = p.aux;
            if (aux == 7) {
                if (block == 0) {
                    hitGore.MakeStab(p.loc, hv.GetRandomVec2(-300,300,-500,-50), p.owner, targ);
                    hitGore.MakeDeathSpatter(targ, p);
                    Sound.PlaySnd( Sound.sfxIdx, "slash", p.loc );
                } else {
                    hitGore.MakeSparks(p, targ, block);
                }
            }
            base.MakeGore(p, targ, hitGore, block);
        }
        #endregion

        /// <summary>
        /// Centred on frame 5. Crossing it starts the slow sound, a particle-affecting circle owned
        /// by the caster and a screen blast 300 above.
        /// </summary>
        private void UpdateTime(Particle p, float frameTime, float pFrame) {
            float theMiddle = 5;
            if ( pFrame>theMiddle && p.frame<=theMiddle ) {
                Sound.PlaySnd(Sound.sfxIdx, "timeslow", p.loc);
                ParticleManager.particleAffectingCircles.AddCircle(p.loc, 0, 90f, p.owner, 4.5f, true, 600 );
                ProjectMage.director.BlastMgr.SetBlast(p.loc+new Vector2(0,-300f),0.15f,0.5f);
            }
            // Between 5 and 0.5, each 1/30-frame edge adds a refract particle in a column up to
            // 600 units above loc.
            if ( p.frame<theMiddle && p.frame > 0.5f && (int)(p.frame*30f)!=(int)(pFrame*30f) ) {
                ParticleManager.AddRefractParticle(24, p.loc + hv.GetRandomVec2(-40, 40, -600, 0), new Vector2(),0f,p.rotation,p.flags,p.aux,p.owner);
            }
            // While frame > 0.95, each edge spawns a type-74 particle. Variant 4 goes to list 2
            // and variants 1 to 3 to list 5. The child's rDir gets this particle's current frame,
            // if the spawn returned an index.
            if ( p.frame > 0.95f && (int)(p.frame*30f)!=(int)(pFrame*30f) ) {
                int timeFrame = hv.GetRandomIntIncl( 1, 4 );
                int timePartType = ( timeFrame==4?2:5 );
                int newPart = ParticleManager.AddParticle(timePartType, 74,
                p.loc + hv.GetRandomVec2(-1, 1, -500, -100), new Vector2(), 1f, 0f, timeFrame, p.aux, p.owner);
                if ( newPart>-1 ) {
                    ParticleManager.particleList[timePartType].particle[newPart].rDir = p.frame;
                }
            }
        }

        #region hvals
        /// <summary>
        /// Every variant asks for hit values, so PopulateHVals is relevant for all aux values.
        /// </summary>
        public override bool NeedsHVals(Particle p) {
            return true;
        }

        /// <summary>
        /// Leaves hVals untouched when the owner index is -1 or the owner no longer exists.
        /// </summary>
        public override void PopulateHVals(float[] hVals, Particle p) {
            if ( p.owner>-1 && CharMgr.character[p.owner].exists ) {
                Character c = CharMgr.character[p.owner];
                Bestiary.monsters.MonsterDef mDef = Bestiary.monsters.MonsterCatalog.monsterDef[c.monsterIdx];

                float repower = 1;
                // Monster owners (type 1) get a power multiplier. A player owner takes the branch
                // below and returns early, so the aux table after it is used only for non-player
                // owners.
                if ( mDef.type==1 ) {
                    // monster.
                    repower = this.GetMonsterAttackPower(c,mDef);
                } else if ( c.playerIdx >-1 ) {
                    Player player = c.GetPlayer();
                    player.equipment.PopulateHVals(hVals,player.equipment.GetWeaponSlotIdx(),true,true);
                    float magicFac = 1;
                    // Player hits copy the equipped weapon's values and scale every entry.
                    // Example: a weapon entry of 10 becomes 15 for aux 35 and 11 for aux 36 or 39,
                    // while other aux keep 10.
                    switch ( p.aux ) {
                        case 36:
                            magicFac = 1.1f;
                            break;
                        case 39:
                            magicFac = 1.1f;
                            break;
                        case 35:
                            magicFac = 1.5f;
                            break;
                    }
                    for ( int i=0; i<hVals.Length; ++i ) {
                        hVals[i] *= magicFac;
                    }
                    return;
                }
                // Writes only the listed slots; other entries keep what the caller passed in.
                // Example: a books particle with repower 2 sets hVals[4] and hVals[5] to 0.3.
                switch ( p.aux ) {
                    case 12://books
                        hVals[4] = repower*0.15f;
                        hVals[5] = repower*0.15f;
                        break;
                    case 17:
                        hVals[4] = repower*1.4f;
                        break;
                    case 1://fire
                        hVals[1] = repower*0.4f;
                        break;
                    case 7://time sword
                        hVals[2] = repower*0.25f;
                        hVals[0] = repower*0.25f;
                        break;
                    case 33://skylit
                        hVals[2] = repower*0.5f;
                        hVals[4] = repower*0.5f;
                        break;
                    case 44://traitorssweep
                        hVals[2] = repower*0.5f;
                        hVals[4] = repower*0.5f;
                        break;
                }
            }
        }
        /// <summary>
        /// Only aux 1 is forced to count as a proc. GetProcFac gives it a factor of 1, and all
        /// other aux defer to the base class.
        /// </summary>
        public override bool IsProc(Particle p) {
            int aux = p.aux;
            if ( aux == 1 ) {
                return true;
            }
            return base.IsProc( p );
        }

        public override float GetProcFac(Particle p) {
            int aux = p.aux;
            if ( aux == 1 ) {
                return 1f;
            }
            return base.GetProcFac( p );
        }

        /// <summary>
        /// Per-variant poise attack. Variants not listed here, such as shroud or time, use the base
        /// value.
        /// </summary>
        public override float GetPoiseAtk(Particle p) {
            switch ( p.aux ) {
                case 36:
                    return 12f;
                case 35:
                    return 14f;
                case 39:
                    return 13f;
                case 12:
                    return 8f;
                case 1:
                    return 9f;
                case 33:
                    return 12f;
                case 7:
                    return 14f;
                default:
                    return base.GetPoiseAtk( p );
            }
        }

        /// <summary>
        /// Maps variants to big-hit tiers 1, 2 or 3. Unlisted aux use the base value.
        /// </summary>
        public override int GetBigHit(Particle p) {
            switch ( p.aux ) {
                case 36:
                case 39:
                    return 1;
                case 17:
                    return 2;
                case 44:
                case 7:
                case 1:
                case 33:
                case 35:
                    return 3;
                default:
                    return base.GetBigHit( p );
            }
        }
        #endregion
        /// <summary>
        /// Converts loc to screen space and scales sprites by layer-0 depth. Each variant derives
        /// fades from frame, so the fade thresholds must stay in step with that variant's update
        /// timings. aux 37 has no case, so a shroud particle draws nothing itself.
        /// </summary>
        public override void Draw(Particle p, float brite) {
            Vector2 sLoc = ScrollManager.GetScreenLoc(p.loc,0);
            float dep = ScrollManager.cannedDepth[0];
            float red = 0.8f;
            float green = 0.75f;
            float blue = 0.7f;
            float rota = p.rotation;
            float poopX = 1;
            float poopY = 1;

            int aux = p.aux;
            // The split is only by value. Cases 33, 35, 36, 39, 43 and 44 live in the second
            // switch.
            if (aux <= 23) {
                switch (aux) {
                    // dRRRar fades the core in from 10 to 9.5 as (10-frame)·2 and fades it out
                    // below 1. thing is the column alpha: 0 above 9.5, rising to 1 by 9, held
                    // until 1.5, then (frame-1)·2 down to 0 at 1.
                    case 1: {
                        float dRRRar = 1f;
                        if (p.frame > 9.5f) {
                            dRRRar = (10f-p.frame)*2f;
                        }
                        if (p.frame<1) {
                            dRRRar = p.frame;
                        }
                        float thing = 0f;
                        if ( p.frame>=9.5f ) {
                            thing = 0f;
                        } else if ( p.frame>=9f && p.frame<9.5f ) {
                            thing = (9.5f - p.frame)*2f;
                        } else if ( p.frame<=9f && p.frame>1.5f ) {
                            thing = 1f;
                        } else if ( p.frame>1f ) {
                            thing = (p.frame -1f)*2f;
                        } else {
                            thing = 0f;
                        }
                        if ( thing>0 ) {
                            Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, 38, dep*new Vector2((15f-p.frame)*0.5f,0.5f)*0.95f, -(float)Math.PI*0.5f, 1f, 0.8f, 0.6f,thing,0.65005f);
                        }
                        if ( p.frame<9f && p.frame>1 ) {
                            Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, 38, dep*new Vector2(hv.GetRandomFloat(5f,10f),0.65f)*0.95f, -(float)Math.PI*0.5f, 1f, 0.8f, 0.6f, thing, 0.65005f);
                        }
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, 177, dep*new Vector2(1,1)*0.95f, 0f, 1f, 0.90f, 0.8f, dRRRar, 0.65005f);
                        break;
                    }
                    // fadeness ramps over the first and last 0.25 of the 7-to-0 life.
                    case 6: {
                        float fadeness = 1;
                        if ( p.frame>6.75 ) {
                            fadeness = ( 7f-p.frame )*4;
                        } else if ( p.frame<0.25 ) {
                            fadeness = p.frame*4;
                        }
                        // Four rings offset in phase by a quarter of a frame cycle, each shrinking
                        // as its phase grows. Alpha is a triangle peaking mid-cycle. Example:
                        // frame 3.3 and i = 1 give a phase of 0.55 and alpha 0.45·4 = 1.8 times
                        // fadeness.
                        for ( int i=0; i<4; i++ ) {
                            float subFrame = i/4f;
                            subFrame += p.frame;
                            subFrame -= (int)subFrame;
                            Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, 9+i%8, dep*new Vector2(poopX*0.5f,poopY)*(1f-subFrame)*3f, -((float)Math.PI/2f), 0f, green, blue, (subFrame>0.5f ? 1f-subFrame : subFrame)*4f*fadeness, 0.65005f);
                        }
                        if ( p.frame<4.5f && p.frame>0.25f ) {
                            float fadeness2 = 1f;
                            if ( p.frame>4f ) {
                                fadeness2 = (4.5f-p.frame)*2f;
                            } else if ( p.frame<0.5f ) {
                                fadeness2 = p.frame*2f;
                            }
                            Textures.tex[ParticleManager.spritesTexIdx].Draw( sLoc, 38, new Vector2(poopX*2f, poopY*0.3f), -((float)Math.PI/2f), 0f, green, blue, fadeness2, 0.65005f );
                        }
                        break;
                    }
                    // The blade hangs from a point 630·dep above the particle, the same offset
                    // UpdateFlesh uses in world units.
                    case 7: {
                        Vector2 minderLoc = sLoc + new Vector2(0, -210f * dep * 3f);
                        // This write to p.rotation is read later by UpdateFlesh to place the hit
                        // point, so the hit follows the drawn sway.
                        p.rotation = (float)Math.Sin(p.frame * 5f) * 0.02f;
                        Vector2 dist = new Vector2(-(float)Math.Sin(p.rotation), (float)Math.Cos(p.rotation))*210*4;
                        float fadeness = 1f;
                        if ( p.frame > 1.9f ) {
                            fadeness = ( 2f - p.frame ) * 10f;
                        }
                        if ( p.frame < 0.5f ) {
                            fadeness = p.frame * 2f;
                        }
                        float turnOff = 0;
                        if ( p.frame < 1 ) {
                            turnOff = hv.GetRandomFloat(-0.03f, 0.03f);
                        }
                        // Recoil rises from 0 at frame 1 to 1 at 0.95, then falls back to 0 by
                        // 0.8. At its peak the blade is shortened by 5%.
                        if ( p.frame<1f && p.frame>0.8f ) {
                            float recoil = 0;
                            if ( p.frame>0.95f ) {
                                recoil = ( 1f-p.frame )*20;
                            } else {
                                recoil = ( p.frame-0.8f )/0.15f;
                            }
                            dist *= 1f-recoil*0.05f;
                        }
                        green = 1f;
                        if ( p.frame>1.4f ) {
                            green = ( 2f-p.frame )/0.6f;
                        }
                        if ( p.face == 1 ) {
                            Textures.tex[ParticleManager.spritesTexIdx].Draw( minderLoc+dist*dep*0.75f, 145, new Vector2( poopX, poopY )*dep, p.rotation + turnOff, green, green, green, fadeness, 0.65005f );
                        } else {
                            Textures.tex[ParticleManager.spritesTexIdx].DrawFlipped( minderLoc+dist*dep*0.75f, 145, new Vector2( poopX, poopY )*dep, p.rotation + turnOff, green, green, green, fadeness );
                        }
                        // Four segments at 3/4, 2/4, 1/4 and 0 of the blade length. The first
                        // three use sprite 143 and the last uses 144.
                        for ( int iy=0; iy<4; iy++ ) {
                            Textures.tex[ParticleManager.spritesTexIdx].Draw( minderLoc+dist*(dep*(3f-iy)/4f), ( iy<3?143:144), new Vector2( poopX, poopY )*dep, p.rotation + turnOff, green, green, green, fadeness, 0.65005f );
                        }
                        // A brief flash at the blade tip while frame passes from 1.25 to 1,
                        // growing with (frame-1)·5.
                        if ( p.frame<1.25f && p.frame>1 ) {
                            float fadeness2 = 1.25f-p.frame;
                            for ( int iy=0; iy<2; iy++ ) {
                                Textures.tex[ParticleManager.spritesTexIdx].Draw( minderLoc+dist*dep*0.82f, 0, new Vector2( poopX, poopY*0.1f )*dep*(p.frame-1f)*5f, 0f+(float)Math.PI/2f*iy+(float)p.frame*10f, 1f, 0.5f, 0.5f, fadeness2*4f, 0.65005f );
                            }
                            Textures.tex[ParticleManager.spritesTexIdx].Draw( minderLoc+dist*dep*0.82f, 0, new Vector2( poopX, poopY )*dep*(p.frame-1f)*5f, 0, 1f, 0.5f, 0.5f, fadeness2*1f, 0.65005f );
                        }
                        if ( p.frame< 1.25f ) {
                            float fadn = 1.25f-p.frame;
                            fadn *= 4;
                            if ( fadn>0.5f ) {
                                fadn = 0.5f;
                            }
                            Textures.tex[ParticleManager.spritesTexIdx].Draw( minderLoc+dist*dep*0.82f, 0, new Vector2( poopX, poopY )*dep*0.5f, 0, 1f, 0, 0, fadn*0.25f, 0.65005f );
                            Textures.tex[ParticleManager.spritesTexIdx].Draw( minderLoc+dist*dep*0.82f, 0, new Vector2( poopX, poopY )*dep*0.15f, 0, 1f, 0, 0, fadn*0.5f, 0.65005f );
                        }
                        break;
                    }
                    case 11:
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, p.flags, new Vector2(poopX, poopY) * dep * p.size, p.rotation, 1f, 0.4f, 0.4f, p.frame * 2f, 0.65005f);
                        break;
                    // bookFade is min(frame,1), further cut as (5-frame)/0.2 above 4.8 so the
                    // pages fade in from Init's frame 5. Three pages run one third of a cycle
                    // apart. Each brightens with its phase and fades over the last 0.2 of the
                    // cycle.
                    case 12: {
                        float bookFade = p.frame;
                        if ( bookFade>1f ) {
                            bookFade = 1f;
                        }
                        if ( p.frame>4.8f ) {
                            bookFade *= ( 5f-p.frame )/0.2f;
                        }
                        for ( int i=0; i<3; i++ ) {
                            float subFrame = p.frame + i/3f;
                            subFrame -= (int)subFrame;
                            float pageFade = subFrame;
                            if ( subFrame>0.8f ) {
                                pageFade *= ( 1f-subFrame )/0.2f;
                            }
                            Textures.tex[ParticleManager.spritesTexIdx].Draw( sLoc + hv.GetRandomVec2(-2f, 2f, -1f, 1f)*dep*3f, 34+i, new Vector2(1f, 0.5f)*dep*(2f-subFrame)*0.5f, p.rotation, 1f, 0.9f, 0.8f, pageFade*bookFade, 0.65005f );
                        }
                        break;
                    }
                    // fadeness drops over the last 0.13 before frame 2. The four side sprites show
                    // only after frame 1 and grow between 1.1 and 1. (flags + i) % 4 steps through
                    // sprites 195 to 198 from the flags value set in Init.
                    case 15: {
                        float fadeness = 1;
                        if (p.frame > 1.87f) {
                            fadeness = (2 - p.frame) * 10;
                        }
                        if (p.frame > 1) {
                            for (int i = 0; i < 4; i++) {
                                Textures.tex[ParticleManager.spritesTexIdx].Draw(
                                    ScrollManager.GetScreenLoc(p.loc + hv.GetRandomVec2(-1, 1, -1, 1) + new Vector2(i * 20 - 30, (-60f + ((i == 2 || i == 1) ? -20 : 20)) * fadeness), 0),
                                   195 + (p.flags + i) % 4
                                   , ScrollManager.cannedDepth[0] * new Vector2(poopX, poopY) * ((i == 0 || i == 3 ? 0.5f : 0.9f) * fadeness * (p.frame < 1.1f ? (p.frame - 1) * 10f : 1f)),
                                   (float)Math.PI * 0.5f + (i - 1.5f) * 0.25f, 1f, 1f, 1f, 1f, 0.65005f);
                            }
                        }
                        {
                            Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, 177, new Vector2(poopX, poopY) * 0.4f * fadeness, 0f, 1f, 1f, 1f, 0.8f * ( p.frame<1f ? p.frame : 1f ), 0.65005f);
                        }
                        break;
                    }
                    case 16:
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, p.flags, new Vector2(0.5f, 2) * dep,
                            0f, 1f, 1f, 0.75f, p.frame * p.frame, 0.65005f);
                        break;
                    case 18:
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, p.flags, new Vector2(1, 1) * dep * p.size,
                            p.rotation, 1, 0f, 0f, p.frame, 0.65005f);
                        break;
                    // mindFade and the drawing scale both shrink over the first 0.5 of frame from
                    // 7 and over the last 0.5 before 0.
                    case 20: {
                        float mindFade = p.frame;
                        if ( p.frame>7f ) {
                            mindFade = 0f;
                        }
                        if ( p.frame>6.5f ) {
                            mindFade = ( 7f-p.frame )*2f;
                            dep *= mindFade;
                        }
                        if ( p.frame<0.5f ) {
                            mindFade = p.frame*2f;
                            dep *= mindFade;
                        }
                        dep *= 0.3f;
                        Textures.tex[ParticleManager.spritesTexIdx].Draw( sLoc, hv.GetRandomIntIncl( 43, 45 ), hv.GetRandomVec2(0.5f, 1f, 0.5f, 1f)*dep, hv.GetRandomFloat( 0, (float)Math.PI*2f ), 1f, 1f, 1f, mindFade, 0.65005f );
                        Textures.tex[ParticleManager.spritesTexIdx].Draw( sLoc, p.flags, new Vector2( poopX, poopY )*dep, rota, red, green, blue, mindFade, 0.65005f );
                        break;
                    }
                    case 23:
                        DrawRedfire( p, sLoc, dep );
                        break;
                }
            } else {
                switch (aux) {
                    case 43:
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, p.flags, new Vector2(poopX, poopY) * dep * p.size, p.rotation, 1f, 1f, 0.4f, p.frame * 2f, 0.65005f);
                        break;
                    case 33:
                        Textures.tex[ParticleManager.spritesTexIdx].Draw( sLoc, hv.GetRandomIntIncl( 49, 51 ), dep * new Vector2( poopX, poopY ) * 0.95f, hv.GetRandomFloat( 0, (float)Math.PI*2f ), 0.5f, 0.6f, 1f, 1f, 0.65005f );
                        break;
                    case 36:
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, p.flags, new Vector2(1f, 0.3f) * dep * p.size,
                            p.rotation, 1f, 0.9f, 0.8f, p.frame * 2f, 0.65005f);
                        break;
                    // Alpha peaks at frame 0.15. It rises as frame/0.15 below that and falls as
                    // (0.25-frame)/0.1 above it, reaching 0 at Init's 0.25.
                    case 35: {
                        float fadeNe2 = 1;
                        if ( p.frame>0.15 ) {
                            fadeNe2 = ( 0.25f-p.frame )/0.1f;
                        } else {
                            fadeNe2 = p.frame/0.15f;
                        }
                        Textures.tex[ParticleManager.spritesTexIdx].Draw( sLoc, 0, new Vector2( 0.1f, 1 )*dep*0.4f, 0f, 1f, 1f, 1f, fadeNe2*2f, 0.65005f );
                        break;
                    }
                    // The first sprite's height is frame·8, so the streak shrinks along with its
                    // alpha as frame runs out.
                    case 39:
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, 193, new Vector2(1f, p.frame*8f) * dep * p.size,
                            p.rotation, 0.4f, 0.4f, 1f, p.frame*5f, 0.65005f);
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, p.flags, new Vector2(1.5f, 0.75f) * dep * p.size,
                            p.rotation, 0.4f, 0.4f, 1f, p.frame * 2f, 0.65005f);
                        break;
                    // The overlay sprite uses flags from Init at five times depth. Its alpha is
                    // frame·0.3, so it fades with the short timer.
                    case 44:
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, hv.GetRandomIntIncl(49, 51),
                                new Vector2(1, 1) * dep * p.frame*3, hv.GetRandomFloat(0,(float)Math.PI*2f), 0.6f, 0.8f, 1, 1, 0.65005f);
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, p.flags,
                            new Vector2(1, 1) * dep*5, p.rotation, 0.6f, 0.8f, 1f, p.frame*0.3f, 0.65005f);
                        break;
                }
            }
        }
        /// <summary>
        /// Used by aux 23, which starts at frame 1. Width grows as (1-frame)·15 while alpha frame·4
        /// falls, so the flame stretches as it fades.
        /// </summary>
        private void DrawRedfire( Particle p, Vector2 sLoc, float dep ) {
            Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, 38, dep*new Vector2((1f-p.frame)*15f,1f)*p.size, -(float)Math.PI*0.5f, 1f, 0.5f, 0.5f,p.frame*4f,0.65005f);
            Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, 0, dep*new Vector2(2f,1f)*p.size*( 1f-p.frame ), 0f, 1f, 0.5f,0.5f,p.frame*4,0.65005f);
        }
    }
}
