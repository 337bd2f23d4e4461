/*
 * Plays environment and footstep effects for animation trigger IDs. TryTrigs switches on the trig
 * number and, for each known ID, spawns particles through ParticleManager, plays sounds, shakes
 * cameras or sets blasts at the given location. A few IDs also change game state, such as a
 * character's pickup, the session's luna state or a grabbed player's flag. The shared static Rand
 * supplies every random angle, speed and spread. Unlisted IDs return false and handled ones return
 * true, so the result says whether this activator acted on the trigger.
 */
using System;

using Common;
using Cyrira.character.def;
using Bestiary.monsters;
using Chronicler.missions;
using Chronicler.dialog;
using LootHero.loot;
using ProjectMage.director;
using ProjectMage.gamestate;
using ProjectMage.gamestate.chaosgifts;
using ProjectMage.map;
using ProjectMage.map.arena;
using ProjectMage.particles;
using ProjectMage.particles.particles.debris;
using ProjectMage.player;
using ProjectMage.player.menu.levels;
using ProjectMage.character.buffs;
using ProjectMage.sfx;

namespace ProjectMage.character.trigs.activators
{
    public class CharTrigEnv : CharTrigActivator
    {
        /// <summary>
        /// One generator shared by all instances; every random angle, speed and offset in this
        /// class comes from it.
        /// </summary>
        private static Rand Rand = new Rand();

        /// <summary>
        /// Only trig, location, rotation, straj, c and mDef are read here; where a facing is
        /// needed, c.face is used instead of the face argument.
        /// </summary>
        override public bool TryTrigs(int trig, Vector2 location, float rotation, int face, Vector2 straj, Character c, Part part, bool continuous, MonsterDef mDef, Vector2 scaling, bool flip, int lastFlame)
        {
            switch (trig)
            {
                case 113:
                    {
                        ParticleManager.AddBackAdditiveParticle(61, location, Rand.GetRandomVec2(-10, 10, -100, -200), 1f, 0f, 0, 27, c.ID);
                        break;
                    }
                case 96:
                    {
                        // Only the local player's camera is refocused; the same trigger on a
                        // remote player's character leaves this machine's view alone.
                        if (c.IsLocalPlayer())
                        {
                            PlayerMgr.GetMainPlayer().camMgr.SetFocus(location, -10f, 1f);
                        }
                        break;
                    }
                case 52:
                    {
                        // The particle variant defaults to 4. Consumable 193 selects 15 and 194
                        // selects 16; any other value, including -1 for none, keeps 4.
                        int idx = 4;
                        if (c.draw.consumableIdx > -1)
                        {
                            if (c.draw.consumableIdx == 193)
                            {
                                idx = 15;
                            }
                            else if (c.draw.consumableIdx == 194)
                            {
                                idx = 16;
                            }
                        }

                        // The two consumable variants get a blast and a full-circle burst on the
                        // front layer only, with a wider speed range of 1000 to 2300.
                        if (idx == 15 || idx == 16)
                        {
                            BlastMgr.SetBlast(location, 0.5f, 0.5f);
                            for (int jj = 0; jj < 48; jj++)
                            {
                                float theta = Rand.GetRandomFloat(0, (float)Math.PI * 2f);
                                // Multiplying by (1, 2) doubles the vertical component: theta =
                                // π/2 at speed 2000 gives a velocity of (0, 4000).
                                ParticleManager.AddAdditiveParticle(61, location, new Vector2((float)Math.Cos(theta), (float)Math.Sin(theta)) * Rand.GetRandomFloat(1000, 2300) * new Vector2(1, 2), 0f, 0f, 0, idx, c.ID);
                            }
                        }
                        else
                        {
                            for (int jj = 0; jj < 48; jj++)
                            {
                                float targRot = Rand.GetRandomFloat(0, (float)Math.PI * 2f);
                                // Angles below π go to the front additive layer and the rest to
                                // the back layer, so the 48 particles split roughly in half by
                                // direction.
                                if (targRot < (float)Math.PI)
                                {
                                    ParticleManager.AddAdditiveParticle(61, location, new Vector2((float)Math.Cos(targRot), (float)Math.Sin(targRot)) * Rand.GetRandomFloat(1900, 2300) * new Vector2(1, 2), 0f, 0f, 0, 4, c.ID);
                                }
                                else
                                {
                                    ParticleManager.AddBackAdditiveParticle(61, location, new Vector2((float)Math.Cos(targRot), (float)Math.Sin(targRot)) * Rand.GetRandomFloat(1900, 2300) * new Vector2(1, 2), 0f, 0f, 0, 4, c.ID);
                                }
                            }
                        }
                        break;
                    }
                case 62:
                    {
                        // SetLuna runs whether or not a satellite is grabbed. The quake, blast and
                        // flag below apply only when the grabbed character belongs to a player.
                        GameSessionMgr.gameSession.SetLuna();
                        if (c.grabSatellite > -1)
                        {
                            Character satChar = CharMgr.character[c.grabSatellite];
                            if (satChar.playerIdx > -1)
                            {
                                Player targPlayer = satChar.GetPlayer();
                                targPlayer.camMgr.quake.SetQuake(0.5f, location);
                                BlastMgr.SetBlast(location, 0.5f, 0.5f);
                                // The flag is set on the grabbed player's flags, not on c, and
                                // this step is skipped when c carries no flag.
                                if (c.flag != null)
                                {
                                    targPlayer.flags.SetFlag(c.flag, true);
                                }
                            }
                        }
                        // This sound plays at the character's own position c.loc, not at the
                        // trigger location.
                        Sound.PlaySnd(Sound.sfxIdx, "retrieve", c.loc, false, -1);
                        break;
                    }
                case 57:
                    {
                        // Five back-layer copies plus two front-layer particles (variants 5 and 6)
                        // stack at the same spot with zero velocity.
                        for (int ii = 0; ii < 5; ii++)
                        {
                            ParticleManager.AddBackAdditiveParticle(61, location, new Vector2(), 1f, rotation, -1, 5, c.ID);
                        }
                        ParticleManager.AddAdditiveParticle(61, location, new Vector2(), 1f, rotation, -1, 5, c.ID);
                        ParticleManager.AddAdditiveParticle(61, location, new Vector2(), 1f, rotation, -1, 6, c.ID);
                        Sound.PlaySnd(Sound.sfxIdx, "power_up", location, false, -1);
                        if (c.grabSatellite > -1)
                        {
                            Character satChar = CharMgr.character[c.grabSatellite];
                            if (satChar.playerIdx > -1)
                            {
                                satChar.GetPlayer().camMgr.quake.SetQuake(0.5f, c.loc);
                                BlastMgr.SetBlast(location, 0.5f, 0.5f);
                            }
                        }
                        break;
                    }
                case 35:
                    {
                        // straj is scaled by 32 and its Y is negated, so a straj of (1, 1) becomes
                        // a velocity of (32, -32).
                        ParticleManager.AddAdditiveParticle(44, location, straj * 32 * new Vector2(1, -1), 1f, rotation, -1, 1, c.ID);
                        break;
                    }
                case 34:
                    {
                        for (int ii = 0; ii < 3; ii++)
                        {
                            // Each of the three particles scales straj by its own random vector
                            // before the Y flip, so they fan out around the same direction.
                            ParticleManager.AddAdditiveParticle(44, location, straj * Rand.GetRandomVec2(0, 20, 0, 20) * new Vector2(1, -1), 1f, rotation, -1, 0, c.ID);
                        }
                        break;
                    }
                case 36:
                    {
                        ParticleManager.AddNormalParticle(44, location, straj, 1f, rotation, -1, 2, c.ID);
                        break;
                    }
                case 98:
                    {
                        ParticleManager.AddNormalParticle(0, location, new Vector2(0, 0), 1f, rotation, -1, 1, c.ID);
                        break;
                    }
                case 33:
                    {
                        // The whole pickup step is skipped when the network manager does not allow
                        // chest use.
                        if (NetworkMgr.Instance.CanUseChest())
                        {
                            // A stored pickup index is dropped when that pickup now belongs to
                            // another character. This character then spawns a fresh pickup instead
                            // of moving someone else's.
                            if (c.pickupIdx > -1 && GameSessionMgr.gameSession.mapMgr.pickups.pickup[c.pickupIdx].charIdx != c.ID)
                            {
                                c.pickupIdx = -1;
                            }
                            if (c.pickupIdx == -1)
                            {
                                if (c.drops != null && c.drops.Count > 0)
                                {
                                    // The first drop creates the pickup at the tier the adjustor
                                    // picks for c. If AddUnparsedPickup returns -1, c.pickupIdx
                                    // stays -1 and the next trigger tries again.
                                    int pickupIdx = GameSessionMgr.gameSession.mapMgr.pickups.AddUnparsedPickup(location, c.drops[0], GameSessionMgr.gameSession.missionTierAdjustor.GetTargTier(c));
                                    if (pickupIdx > -1)
                                    {
                                        c.pickupIdx = pickupIdx;
                                        GameSessionMgr.gameSession.mapMgr.pickups.pickup[pickupIdx].charIdx = c.ID;
                                        if (c.drops.Count > 1)
                                        {
                                            // The remaining drops are added as extra loot to the
                                            // same pickup, with the tier recomputed for c on each
                                            // one.
                                            for (int jj = 1; jj < c.drops.Count; jj++)
                                            {
                                                GameSessionMgr.gameSession.mapMgr.pickups.pickup[pickupIdx].AddLoot(c.drops[jj], GameSessionMgr.gameSession.missionTierAdjustor.GetTargTier(c));
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // A pickup that is already owned just moves to the trigger
                                // location, so repeated triggers drag it along instead of spawning
                                // more.
                                GameSessionMgr.gameSession.mapMgr.pickups.pickup[c.pickupIdx].loc = location;
                            }
                        }
                        break;
                    }
                case 0:
                    {
                        // States 0 and 4 both play the monster's step sound, but only state 0 adds
                        // dust and tries a water splash.
                        if (c.state == 0 || c.state == 4)
                        {
                            mDef.gameMonster.PlayStep(location, c);
                            if (c.state == 0)
                            {
                                ParticleManager.AddNormalParticle(1, location, new Vector2(), 1f, 0f, -1, 0, c.ID);
                                //CheckWaterSplash
                                SalmonMaps.director.Water.TrySplash(c, location, 1f);
                            }

                        }
                        break;
                    }
                case 75:
                    {
                        // Unlike trigger 0, only state 0 counts here, and the dust is half scale
                        // on the back layer.
                        if (c.state == 0)
                        {
                            mDef.gameMonster.PlayStep(location, c);
                            ParticleManager.AddBackNormalParticle(1, location, new Vector2(), 0.5f, 0f, -1, 0, c.ID);
                        }
                        break;
                    }
                case 103:
                    {
                        ParticleManager.AddNormalParticle(0, location, new Vector2(), 0.5f, 0f, -1, 2, c.ID);
                        break;
                    }
                case 10:
                case 11:
                case 20:
                case 76:
                case 89:
                case 90:
                    {
                        int idx = 0;
                        // The base push is horizontal and taken from c.face: face 0 gives (-500,
                        // 0) and face 1 gives (500, 0).
                        Vector2 size = new Vector2((c.face - 0.5f) * 1000, 0f);
                        switch (trig)
                        {
                            case 10:
                                idx = 0;
                                break;
                            case 11:
                                idx = 1;
                                break;
                            case 20:
                                idx = 1;
                                // A negative scale flips and lengthens the push: with face 1,
                                // (500, 0) × -1.75 becomes (-875, 0).
                                size *= -1.75f;
                                break;
                            case 76:
                                idx = 2;
                                size *= -1.75f;
                                break;
                            case 89:
                                idx = 3;
                                size *= -1.5f;
                                break;
                            case 90:
                                idx = 4;
                                size *= -1.5f;
                                break;
                        }
                        // Variant 1 (trigs 11 and 20) plays the big crash and variants 3 and 4
                        // (trigs 89 and 90) play no sound. The rest, trigs 10 and 76, play the
                        // normal crash.
                        if (idx == 1)
                        {
                            Sound.PlaySnd(Sound.sfxIdx, "crashbig", location, false, -1);
                        }
                        else if (idx != 3 && idx != 4)
                        {
                            Sound.PlaySnd(Sound.sfxIdx, "crash", location, false, -1);
                        }
                        // The computed push goes in as the velocity, and idx takes the argument
                        // position where most calls in this class pass 0 or -1.
                        ParticleManager.AddNormalParticle(11, location, size, 1f, 0f, idx, -1, c.ID);
                        break;
                    }
                default:
                    {
                        return false;
                    }
            }
            return true;
        }
    }
}
