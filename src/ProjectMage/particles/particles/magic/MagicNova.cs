/*
 * A damaging magic particle whose behaviour is chosen by p.aux. Aux 1 is a fire nova built from
 * three roles kept in p.flags. A base adds spawners at ground level, spawners play a sound and
 * emit fire, and fire particles test for hits. Other aux values are shards that call
 * HitManager.CheckHit while frame is at least .25, and after that they slow down. PopulateHVals
 * fills the hit values from the owner's monster attack power or, for players, from their equipped
 * weapon. GetBigHit, GetPoiseAtk and Draw also branch on aux.
 */
using System;
using Common;

using ProjectMage.character;
using ProjectMage.hit;
using ProjectMage.player;
using ProjectMage.sfx;
using ProjectMage.texturesheet;

namespace ProjectMage.particles.particles.magic {
    public class MagicNova : BaseParticle {
        /// <summary>
        /// When aux is 1, these are the roles stored in p.flags.
        /// </summary>
        public const int FIRENOVA_BASE = 0;
        public const int FIRENOVA_SPAWNER = 1;
        public const int FIRENOVA_FIRE = 2;

        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner) {
            p.loc = loc;
            p.traj = traj;
            p.flags = flags;
            p.aux = aux;
            p.size = size;
            p.rotation = rotation;
            p.owner = owner;
            p.frame = 1f;

            // For aux 1, the base starts at frame .35 and uses face 3 as a countdown. A spawner's
            // random rotation becomes a vertical offset of up to ±30 in Draw, and fire uses face
            // 31 to 33 as its image. Aux 11, 13 and 12 replace the caller's flags with random
            // images. The default keeps the caller's flags, so -1 reaches Draw's burst branch.
            switch( p.aux ) {
                case 1:
                    p.grounded = false;
                    switch( p.flags ) {
                        case FIRENOVA_BASE:
                            p.frame = .35f;
                            p.face = 3;
                            break;
                        case FIRENOVA_SPAWNER:
                            p.frame = 1f;
                            p.rotation = hv.GetRandomFloat( -1f, 1f );
                            break;
                        case FIRENOVA_FIRE:
                            p.frame = .25f;
                            p.face = hv.GetRandomIntIncl( 31, 33 );
                            break;
                    }
                    break;

                case 11:
                    p.flags = hv.GetRandomIntIncl( 1, 4 );
                    p.frame = .5f;
                    break;

                case 13:
                    p.flags = hv.GetRandomIntIncl( 94, 95 );
                    p.frame = .5f;
                    break;

                case 12:
                    p.flags = hv.GetRandomIntIncl( 154, 171 );
                    p.frame = .5f;
                    break;

                default:
                    p.frame = .5f;
                    break;
            }

            // The base receives the original arguments, not the values adjusted above.
            base.Init( p, loc, traj, size, rotation, flags, aux, owner );
        }

        public override bool NeedsHVals( Particle p ) {
            return true;
        }

        public override void PopulateHVals( float[] hVals, Particle p ) {
            // With no owner (-1) or an owner that no longer exists, hVals is left untouched.
            if( p.owner > -1 && CharMgr.character[p.owner].exists ) {
                Character c = CharMgr.character[p.owner];
                Bestiary.monsters.MonsterDef md = Bestiary.monsters.MonsterCatalog.monsterDef[c.monsterIdx];

                float pwr = 1f;

                // Monster type 1 scales by attack power. A player owner instead gets the equipped
                // weapon slot's values and returns before the aux table. Any other owner keeps pwr
                // at 1.
                if( md.type == 1 )
                    pwr = GetMonsterAttackPower( c, md );
                else if( c.playerIdx > -1 ) {
                    Player pl = c.GetPlayer();

                    // make sure the player's weapons are ok
                    pl.equipment.PopulateHVals( hVals, pl.equipment.GetWeaponSlotIdx(), true, true );
                    return;
                }

                // Each listed aux writes two slots, at half power, or .65 for aux 12. For example,
                // pwr 2 with aux 11 sets hVals[1] and hVals[3] to 1. Aux values not listed leave
                // the array as it was.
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
                        hVals[4] = pwr * .65f;
                        hVals[5] = pwr * .65f;
                        break;
                    case 13:
                        hVals[2] = pwr * .5f;
                        hVals[1] = pwr * .5f;
                        break;
                }
            }
        }

        /// <summary>
        /// Aux 1 returns 0, and every other aux returns 4.
        /// </summary>
        public override int GetBigHit( Particle p ) {
            switch( p.aux ) {
                case 1:
                    return 0;
                default:
                    return 4;
            }
        }

        /// <summary>
        /// Ignores elem, so every aux goes to list 5.
        /// </summary>
        public override int GetList(int elem) {
            return 5;
        }

        public override void Update( Particle p, float frameTime ) {
            float oldFrame = p.frame;

            base.Update( p, frameTime );

            if( p.exists ) {
                switch( p.aux ) {
                    case 1:
                        switch( p.flags ) {
                            case FIRENOVA_BASE:
                                // Each time frame*30 changes its whole number, a spawner is added
                                // at ground height below the base. Because this happens after the
                                // spawner's Init, which cleared grounded, setting grounded here is
                                // not undone.
                                if( (int)( p.frame * 30f ) != (int)( oldFrame * 30f ) ) {
                                    int idx = ParticleManager.AddBackAdditiveParticle( 101, new Vector2( p.loc.X, CharCols.GetGround( p.loc ) ), new Vector2(), 0f, 0f, FIRENOVA_SPAWNER, p.aux, p.owner );
                                    // Face counts down from 3, so a spawner is marked grounded
                                    // when frame first drops below .3, then .2, then .1. That is
                                    // at most three spawners, and only those play the sound.
                                    if( idx > -1 && ( p.frame * 10f ) < p.face ) {
                                        p.face--;
                                        ParticleManager.particleList[2].particle[idx].grounded = true;
                                    }
                                }
                                break;
                            case FIRENOVA_SPAWNER:
                                // Spawners act only while frame is between .3 and .8. The sound
                                // plays once because grounded is cleared straight after.
                                if( p.frame < .8f && p.frame > .3f ) {
                                    if( p.grounded == true ) {
                                        Sound.PlaySnd( Sound.sfxIdx, "firestorm", p.loc, false, -1 );
                                        p.grounded = false;
                                    }

                                    if( (int)( p.frame * 30f ) != (int)( oldFrame * 30f ) ) {
                                        // Each 1/30 step adds a fire particle at a random offset
                                        // (x ±40, y −140 to 40) with trajectory (0, −2000).
                                        ParticleManager.AddAdditiveParticle( 101, p.loc + hv.GetRandomVec2( -40, 40, -140, 40 ), new Vector2( 0, -2000 ), 0f, 0f, FIRENOVA_FIRE, p.aux, p.owner );
                                    }
                                }

                                break;
                            case FIRENOVA_FIRE:
                                // Fire tests for hits once per 1/30 step while frame is above .1,
                                // and removes itself on the first hit it reports.
                                if( p.frame > .1f && (int)( p.frame * 30f ) != (int)( oldFrame * 30f ) ) {
                                    if( HitManager.CheckHit( p ) == true ) {
                                        p.exists = false;
                                    }
                                }
                                break;
                        }
                        break;
                    case 12:
                        // While frame is above .35, each 1/30 step has a 10% chance of adding a
                        // type 15 trail particle with the same trajectory, flags and aux.
                        if( p.frame > .35f && (int)( p.frame * 30f ) != (int)( oldFrame * 30f ) && hv.CoinToss( .1f ) ) {
                            ParticleManager.AddNormalParticle( 15, p.loc, p.traj * 1f, 1, p.rotation, p.flags, p.aux, p.owner );
                        }

                        // Below frame .25 the shard stops testing hits and its trajectory shrinks
                        // by 20% each 1/30 step. Above that, it tests every update and ignores the
                        // result, so it keeps going after a hit.
                        if( p.frame < .25f ) {
                            if( (int)( p.frame * 30f ) != (int)( oldFrame * 30f ) ) {
                                p.traj *= .8f;
                            }
                        }
                        else {
                            HitManager.CheckHit( p );
                        }
                        break;
                    default:
                        if( p.frame < .25f ) {
                            if( (int)( p.frame * 30f ) != (int)( oldFrame * 30f ) ) {
                                p.traj *= .8f;
                            }
                        }
                        else {
                            HitManager.CheckHit( p );
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Poise attack is 5 for the fire nova (aux 1) and 20 for every other aux.
        /// </summary>
        public override float GetPoiseAtk( Particle p ) {
            switch( p.aux ) {
                case 1:
                    return 5f;
                default:
                    return 20f;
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
                    switch( p.flags ) {
                        case FIRENOVA_BASE:
                            break;
                        case FIRENOVA_SPAWNER:
                            // Alpha equals frame up to .8. Above .8 it is scaled by (1 -
                            // frame)/.2, so frame .9 gives .45 and frame 1 gives 0.
                            float spAlpha = p.frame;
                            if( spAlpha > .8f )
                                spAlpha *= ( 1f - spAlpha ) / .2f;

                            Textures.tex[ParticleManager.spritesTexIdx].Draw(
                                ScrollManager.GetScreenLoc( p.loc + new Vector2( 0, p.rotation * 30f ), 0 ), 0,
                                ScrollManager.cannedDepth[0] *
                                    new Vector2( 1f, .4f ),
                                0, 1f, .8f, .6f, spAlpha, 
                                .65005004f );
                            break;
                        case FIRENOVA_FIRE:
                            float fAlpha = 1f;
                            // Fire is hidden below .1 and ramps up between .1 and .2. The factor
                            // dims green and blue while red stays at 1, so a fading flame shifts
                            // toward red. frame*3 goes in the alpha slot.
                            if( p.frame < .1f )
                                fAlpha = 0f;
                            else if( p.frame < .2f )
                                fAlpha = ( p.frame - .1f ) / .1f;

                            Textures.tex[ParticleManager.spritesTexIdx].Draw(
                                ScrollManager.GetScreenLoc( p.loc, 0 ), p.face,
                                ScrollManager.cannedDepth[0] *
                                    new Vector2( 1f, 1f ), 
                                (float)( Math.PI / 2.0 ), 1f,
                                .8f * fAlpha, .6f * fAlpha, p.frame * 3f,
                                .65005004f );
                            break;
                    }
                    break;
                case 13:
                    // Aux 13 is drawn 500 units out along its rotation, at three times size, with
                    // alpha frame*.1.
                    Vector2 loc = ScrollManager.GetScreenLoc( p.loc + new Vector2( (float)Math.Cos( p.rotation ), (float)Math.Sin( p.rotation ) ) * 500f, 0 );
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(
                        loc, p.flags,
                        ScrollManager.cannedDepth[0] * new Vector2( 1f, 1f ) * 3f,
                        p.rotation, r, g, b, p.frame * .1f, .65005004f );
                    break;
                default:
                    // Tints by aux: 11 halves green and blue, 22 keeps almost only red, and 33
                    // leans blue.
                    switch( p.aux ) {
                        case 11:
                            g = .5f;
                            b = .5f;
                            break;
                        case 22:
                            g = .1f;
                            b = .1f;
                            break;
                        case 33:
                            r = .5f;
                            g = .6f;
                            b = 1f;
                            break;
                    }

                    // Flags of −1 marks the central burst that MagicNovaFarm adds. Its scale rises
                    // as frame/.4*10 while frame falls below .4 and (.5 - frame)/.1*10 above it.
                    // It is 0 at frame .5, peaks at 10 at .4, and frame .2 gives 5.
                    if( p.flags == -1 ) {
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(
                            ScrollManager.GetScreenLoc( p.loc, 0 ), 0,
                            ScrollManager.cannedDepth[0] * new Vector2( 1f, 1f ) *
                                ( p.frame > .4f ? ( .5f - p.frame ) / .1f : p.frame / .4f ) * 10f,
                            p.rotation, r, g, b, p.frame,
                            .65005004f );
                    }
                    else {
                        // Shards are stretched along their rotation: width (frame + .1)*3 and
                        // height .3.
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(
                            ScrollManager.GetScreenLoc( p.loc, 0 ), p.flags,
                            ScrollManager.cannedDepth[0] * new Vector2( p.frame + .1f, .1f ) * 3f,
                            p.rotation, r, g, b, p.frame, .65005004f );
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
