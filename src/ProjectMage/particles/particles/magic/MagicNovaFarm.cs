/*
 * A charge-up particle that stays on its owner and, when its timer ends, bursts into a ring of
 * type 101 and 102 particles. Unlike the other particles here, Update never calls base.Update. It
 * takes frameTime off p.frame itself and ends the particle once the owner plays the "hit",
 * "subdued" or "die" animation. Otherwise it keeps p.loc at the owner's location plus the offset
 * stored in p.traj by Init. Aux 1 is its own variant: it starts at frame 2, launches two sideways
 * type 101 particles at 1.2, and vanishes without a blast. Each ring particle of type 101 copies
 * this particle's hit values through AdoptHVals.
 */
using System;
using Common;

using ProjectMage.character;
using ProjectMage.director;
using ProjectMage.particles;
using ProjectMage.particles.particles;
using ProjectMage.player;
using ProjectMage.sfx;
using ProjectMage.texturesheet;

namespace ProjectMage.particles.particles.magic {
    public class MagicNovaFarm : BaseParticle {

        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner) {
            p.loc = loc;
            p.traj = traj;
            p.flags = flags;
            p.aux = aux;
            p.size = size;
            p.rotation = rotation;
            p.owner = owner;
            p.frame = 1f;
            // The trajectory is cleared here. It is refilled only as the offset from a living
            // owner, which Update adds back to the owner's location each step.
            p.traj = new Vector2();

            switch( aux ) {
                case 1:
                    // Aux 1 runs from 2 down to 0. Crossing 1.2 triggers its launch, and Draw
                    // fades it in over 2 to 1.
                    p.frame = 2f;
                    break;
                default:
                    if( p.owner > -1 && CharMgr.character[p.owner].exists ) {
                        p.traj = p.loc - CharMgr.character[p.owner].loc;
                    }

                    // The build sound plays only for aux 12 cast by a player.
                    if( p.aux == 12 && p.owner > -1 && CharMgr.character[p.owner].playerIdx > -1 ) {
                        Sound.PlaySnd( Sound.sfxIdx, "bibliobuild", p.loc, false, -1 );
                    }
                    break;
            }

            // The base receives the caller's traj argument, not the owner offset kept in p.traj.
            base.Init( p, loc, traj, size, rotation, flags, aux, owner );
        }

        public override bool NeedsHVals( Particle p ) {
            return true;
        }

        /// <summary>
        /// The same scheme as MagicNova's hit values, except that aux 12 writes half power here
        /// instead of .65.
        /// </summary>
        public override void PopulateHVals( float[] hVals, Particle p ) {
            if( p.owner > -1 && CharMgr.character[p.owner].exists ) {
                Character c = CharMgr.character[p.owner];
                Bestiary.monsters.MonsterDef md = Bestiary.monsters.MonsterCatalog.monsterDef[c.monsterIdx];

                float pwr = 1f;

                if( md.type == 1 )
                    pwr = GetMonsterAttackPower( c, md );
                else if( c.playerIdx > -1 ) {
                    Player pl = c.GetPlayer();

                    // make sure the player's weapons are ok
                    pl.equipment.PopulateHVals( hVals, pl.equipment.GetWeaponSlotIdx(), true, true );
                    return;
                }

                switch( p.aux ) {
                    case 1:
                        hVals[1] = pwr * .5f;
                        break;
                    case 11:
                        hVals[1] = pwr * .5f;
                        hVals[3] = pwr * .5f;
                        break;
                    case 20:
                        hVals[4] = pwr * .5f;
                        hVals[3] = pwr * .5f;
                        break;
                    case 22:
                        hVals[4] = pwr * .5f;
                        hVals[1] = pwr * .5f;
                        break;
                    case 33:
                        hVals[4] = pwr * .5f;
                        hVals[2] = pwr * .5f;
                        break;
                    case 12:
                        hVals[4] = pwr * .5f;
                        hVals[5] = pwr * .5f;
                        break;
                    case 13:
                        hVals[2] = pwr * .5f;
                        hVals[1] = pwr * .5f;
                        break;
                }
            }
        }

        public override void Update( Particle p, float frameTime ) {
            float oldFrame = p.frame;
            // The owner's animation is read without checking exists. Clearing exists does not stop
            // the rest of this call.
            if( p.owner > -1 ) {
                string animName = CharMgr.character[p.owner].anim.animName;
                if( animName == "hit" ||
                    animName == "subdued" ||
                    animName == "die" )
                    p.exists = false;
            }

            // Aux 11 runs at 70% speed for monsters and at 1.96 times speed (.7 * 2.8) for
            // players. A full charge from frame 1 therefore lasts about 1.43 time units for a
            // monster and about 0.51 for a player.
            if( p.aux == 11 ) {
                frameTime *= .7f;

                if( p.owner > -1 && CharMgr.character[p.owner].playerIdx > -1 ) {
                    frameTime *= 2.8f;
                }
            }

            // frame falls linearly here. The burst below happens once, because the particle is
            // removed in that same step.
            p.frame -= frameTime;

            if( p.aux == 1 ) {
                // Fires only on the update that crosses 1.2, adding one particle at −2000 and one
                // at +2000 on x, both with flags 0 and aux 1.
                if( oldFrame > 1.2f && p.frame <= 1.2f ) {
                    for( int i = 0; i < 2; i++ )
                        ParticleManager.AddAdditiveParticle( 101, p.loc, new Vector2( ( i == 0 ) ? -2000f : 2000f, 0f ), 0f, 0f, 0, p.aux, p.owner );
                }
            }

            // Every aux is removed at 0, but only aux other than 1 makes the blast.
            if( p.frame <= 0f ) {
                if( p.aux != 1 ) {
                    switch( p.aux ) {
                        case 22:
                        case 33:
                            Sound.PlaySnd( Sound.sfxIdx, "zexplode", p.loc, false, -1 );
                            break;
                        case 12:
                            if( p.owner > -1 && CharMgr.character[p.owner].playerIdx > -1 ) {
                                Sound.PlaySnd( Sound.sfxIdx, "bomb", p.loc, false, -1 );
                                Sound.PlaySnd( Sound.sfxIdx, "biblioblast", p.loc, false, -1 );
                            }
                            break;
                        case 11:
                            if( p.owner > -1 && CharMgr.character[p.owner].playerIdx > -1 ) {
                                Sound.PlaySnd( Sound.sfxIdx, "bomb", p.loc, false, -1 );
                            }
                            break;
                    }

                    // do blast
                    BlastMgr.SetBlast( p.loc, 1f, 1f );
                    QuakeManager.SetQuake( 1f, p.loc );

                    // The burst goes to the list that particle type 101 reports for this aux.
                    // downList is its back list, used for part of aux 11.
                    int list = ParticleCatalog.particle[101].GetList( p.aux );
                    int downList = ParticleManager.GetBackList( list );

                    // Flags −1 selects the central burst drawing.
                    ParticleManager.AddParticle( list, 101, p.loc, new Vector2(), 1, 0f, -1, p.aux, p.owner );

                    float brite = 1f;
                    // brite only speeds the type 102 shards, by 1.5 times for aux 22 and 33.
                    if( p.aux == 22 || p.aux == 33 ) {
                        brite = 1.5f;
                    }

                    float spd = 2000f;
                    // Aux 26 makes the type 101 ring move at 3000 instead of 2000.
                    if( p.aux == 26 ) {
                        spd = 3000f;
                    }

                    switch( p.aux ) {
                        case 13:
                            Sound.PlaySnd( Sound.sfxIdx, "windblast", p.loc, false, -1 );
                            Sound.PlaySnd( Sound.sfxIdx, "boom", p.loc, false, -1 );
                            break;
                        case 20:
                            Sound.PlaySnd( Sound.sfxIdx, "mindblast2", p.loc, false, -1 );
                            break;
                    }

                    // 32 spokes. Each shard's angle is jittered by ±.1, for example i = 8 gives
                    // about π/2. Adding π to the rotation turns each sprite to face back toward
                    // the centre.
                    for( int i = 0; i < 32; i++ ) {
                        float angle = ( (float)i / 32f ) * (float)( Math.PI * 2.0 ) + hv.GetRandomFloat( -.1f, .1f );

                        Vector2 fTraj = new Vector2( (float)Math.Cos( angle ), (float)Math.Sin( angle ) );

                        int myList = list;

                        // Aux 11 flattens the ring: x is scaled by 1.5 and y by .75. Spokes with
                        // negative y go to the back list.
                        if( p.aux == 11 ) {
                            fTraj *= 1.5f;
                            fTraj.Y *= .5f;

                            if( fTraj.Y < 0f ) {
                                myList = downList;
                            }
                        }

                        ParticleManager.AddParticle( myList, 102, p.loc, fTraj * hv.GetRandomFloat( 1000f, 3000f ) * brite, 1, angle + (float)Math.PI, p.flags, p.aux, p.owner );

                        // The ring particle uses the exact spoke angle without jitter, a random
                        // image from 9 to 16, and the same unit direction at speed spd.
                        angle = ( (float)i / 32f ) * (float)( Math.PI * 2.0 );
                        int ret = ParticleManager.AddParticle( myList, 101, p.loc, fTraj * spd, 1f, angle + (float)Math.PI, hv.GetRandomIntIncl( 9, 16 ), p.aux, p.owner );

                        // Hit values are copied only when AddParticle returned a slot; a −1 return
                        // means no particle was added.
                        if( ret > -1 )
                            ParticleManager.particleList[myList].particle[ret].AdoptHVals( p, 1f );
                    }
                }

                p.exists = false;
            }
            else if( p.aux != 1 && p.owner > -1 && CharMgr.character[p.owner].exists ) {
                // Follows the owner using the offset stored by Init. Aux 1 stays where it spawned.
                p.loc = CharMgr.character[p.owner].loc + p.traj;
            }
        }

        public override int GetList( int elem ) {
            // Aux 1 goes to list 2, and every other aux to list 5.
            switch( elem ) {
                case 1:
                    return 2;
                case 11:
                case 22:
                case 33:
                    return 5;
                default:
                    return 5;
            }
        }

        public override void Draw( Particle p, float brite ) {
            float r = 1f;
            float g = 1f;
            float b = 1f;
            float glow = 0f;
            float glowDepth = 0f;

            switch( p.aux ) {
                case 1:
                    // Alpha rises from 0 at frame 2 to 1 at frame 1, then equals frame. For
                    // example, frame 1.5 gives .5.
                    float a = 1f;
                    if( p.frame > 1f ) {
                        a = 2f - p.frame;
                    }
                    else
                        a = p.frame;

                    Vector2 loc = ScrollManager.GetScreenLoc( p.loc, 0 );
                    float depth = ScrollManager.cannedDepth[0];
                    // Four image-207 sprites circle at a radius of one depth unit, with their
                    // angle advanced by frame.
                    for( int i = 0; i < 4; i++ ) {
                        float angle = ( (float)i / 4f ) * (float)( Math.PI * 2.0 ) + p.frame;
                        Textures.tex[ParticleManager.spritesTexIdx].Draw( loc + new Vector2( (float)Math.Cos( angle ), (float)Math.Sin( angle ) ) * depth * 1f,
                            207, new Vector2( 1f, 1f ) * depth, angle + (float)Math.PI / 2f, 1f, .8f, .6f, a,
                            .65005004f );
                    }

                    // Seven stretched image-193 sprites circle at radius 60, turning at .3 of the
                    // inner ring's rate.
                    for( int i = 0; i < 7; i++ ) {
                        float angle = ( (float)i / 7f ) * (float)( Math.PI * 2.0 ) + p.frame * .3f;
                        Textures.tex[ParticleManager.spritesTexIdx].Draw( loc + new Vector2( (float)Math.Cos( angle ), (float)Math.Sin( angle ) ) * depth * 60f,
                            193, new Vector2( 3.5f, .5f ) * depth, angle + (float)Math.PI / 2f, 1f, .8f, .6f, a,
                            .65005004f );
                    }

                    break;

                default:
                    switch( p.aux ) {
                        case 13:
                            r = .3f;
                            g = .3f;
                            b = .3f;
                            break;
                        case 22:
                            r = 1f;
                            g = .3f;
                            b = .3f;
                            break;
                        case 33:
                            r = .5f;
                            g = .6f;
                            b = 1f;
                            break;
                        case 11:
                            r = 1f;
                            g = .5f;
                            b = .5f;
                            break;
                        default:
                            r = .2f;
                            g = .2f;
                            b = .2f;
                            break;
                    }

                    // Aux 20 fades in as 1 - frame until frame reaches .5. Other aux fade in over
                    // frames 1.5 to 1 as (1.5 - frame)*2, for example 1.25 gives .5, and use 1
                    // below that.
                    float alpha = 1f;
                    if( p.aux == 20 ) {
                        if( p.frame > .5f ) {
                            alpha = 1f - p.frame;
                        }
                    }
                    else if( p.frame > 1f ) {
                        alpha = ( 1.5f - p.frame ) * 2f;
                    }

                    float depthMul = 1f;
                    float depthMul2 = 1f;
                    // offset is the fractional part of i*.1 + frame, so each of the 20 sprites
                    // cycles through 0 to 1 as frame changes. For example, i = 3 at frame .85
                    // gives 1.15, which becomes .15.
                    for( int i = 0; i < 20; i++ ) {
                        float offset = i * .1f + p.frame;
                        offset -= (int)offset;

                        // Full weight while offset is up to .5, then fading as 1 - offset.
                        float xMul = ( offset > .5f ) ? 1f - offset : 1f;

                        // Size stays at 1 until frame reaches .5, then follows cos((.5 - frame)π)
                        // down to 0 at frame 0.
                        float frplus = ( p.frame > .5f ) ? 1f : (float)Math.Cos( ( .5f - p.frame ) * (float)Math.PI );

                        // The default image is 94 to 97. Aux without a case below keep every
                        // sprite at p.loc.
                        int img = 94 + i % 4;
                        Vector2 fLoc = p.loc;

                        switch( p.aux ) {
                            case 13:
                                img = 9 + i % 8;
                                // Each index i has a fixed direction (cos 2i, sin 2i), and the
                                // sprite moves out along it to offset*800*xMul.
                                fLoc += new Vector2( (float)Math.Cos( i * 2f ), (float)Math.Sin( i * 2f ) ) * offset * 800f * xMul;
                                depthMul = 1.3f;
                                break;
                            case 11:
                                img = 193;
                                depthMul2 = .7f;
                                fLoc += new Vector2( (float)Math.Cos( i * 2f ), (float)Math.Sin( i * 2f ) ) * offset * 800f * xMul;
                                if( p.frame > .5f ) {
                                    // Above frame .5 these aux are scaled by (1 - frame)*2, so
                                    // they are invisible at frame 1 and full at .5.
                                    xMul *= ( 1f - p.frame ) * 2f;
                                }
                                xMul *= .1f;
                                break;
                            case 22:
                            case 33:
                                img = 0;
                                depthMul2 = .1f;
                                fLoc += new Vector2( (float)Math.Cos( i * 2f ), (float)Math.Sin( i * 2f ) ) * offset * 800f * xMul;
                                if( p.frame > .5f ) {
                                    xMul *= ( 1f - p.frame ) * 2f;
                                }
                                break;
                            case 12:
                                // (94 to 97) mod 18 gives 4 to 7, so aux 12 uses images 158 to
                                // 161.
                                img = 154 + ( img % 18 );
                                fLoc += new Vector2( (float)Math.Cos( i * 2f ), (float)Math.Sin( i * 2f ) ) * offset * 800f * xMul;
                                break;
                        }

                        // Sprites with zero weight are skipped. Alpha is weight * alpha * 10, and
                        // scale grows with offset and frplus.
                        if( xMul > 0f ) {
                            Textures.tex[ParticleManager.spritesTexIdx].Draw( ScrollManager.GetScreenLoc( fLoc, 0 ), img,
                                ScrollManager.cannedDepth[0] * new Vector2( depthMul, depthMul2 ) * offset * 2f * frplus, i * 2f, r, g, b, xMul * alpha * 10f,
                                .65005004f );
                        }
                    }
                    break;
            }

            if( glow > 0f ) {
                ProjectMage.gamestate.GameSessionMgr.gameSession.mapMgr.glowMgr.Add( 0,
                    ScrollManager.GetScreenLoc( p.loc, 0 ),
                    glow, glow, glow,
                    ScrollManager.cannedDepth[0] * glowDepth, 0 );
            }
        }

    }
}
