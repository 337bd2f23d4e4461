/*
 * Handles the melee animation triggers for a character: swing effects, stamina use, hit particles,
 * a smash probe and ground shockwaves. TryTrigs switches on the trigger number, spawns the
 * particles for that trigger and returns true. Trigger numbers not listed return false to report
 * that they were not handled.
 */
using System;
using Common;
using Cyrira.character;
using Cyrira.character.def;
using Cyrira.character.script;
using Cyrira.character.draw;
using ProjectMage.player;
using ProjectMage.particles;
using Bestiary.monsters;
using ProjectMage.gamestate;
using ProjectMage.map;

namespace ProjectMage.character.trigs.activators
{
    public class CharTrigMelee : CharTrigActivator
    {
        private static Rand Rand = new Rand();
        public override bool TryTrigs(int trig, Vector2 location, float rotation, int face, Vector2 straj, Character c, Cyrira.character.def.Part part, bool continuous, MonsterDef mDef, Vector2 scaling, bool flip, int lastFlame)
        {
            switch (trig)
            {
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                    // Stamina is charged once per attack. Later triggers see burnedStamina already
                    // set and skip the charge.
                    if(!c.update.burnedStamina)
                    {
                        mDef.gameMonster.BurnStamina(c);
                        c.update.burnedStamina = true;
                    }
                    // Particle 3 receives scaling where other cases pass a velocity. It also takes
                    // the trigger number as its variant and the flip state as 0 or 1.
                    if (ParticleManager.AddHiPriParticle(ParticleManager.FORE_NORMAL, 3, location, scaling, 1, rotation, trig, flip ? 1 : 0, c.ID) < 0)
                    {
                        break;
                    }
                    break;
                case 95:
                    // The direction is reduced to unit length with Y inverted. Three slow debris
                    // particles (speed 100 to 800, jitter up to 20) and seven fast additive ones
                    // (speed 1000, jitter up to 400) fly along it.
                    straj.Normalize();
                    straj.Y *= -1;
                    for (int i = 0; i < 3; i++)
                    {
                        ParticleManager.AddNormalParticle(108, location, straj * Rand.GetRandomFloat(100, 800) + Rand.GetRandomVec2(-1f, 1f, -1f, 1f) * 20, 1f, rotation, 0, 0, c.ID);
                    }
                    for (int i = 0; i < 7; i++)
                    {
                        ParticleManager.AddAdditiveParticle(108, location, straj * 1000f + Rand.GetRandomVec2(-1f, 1f, -1f, 1f) * 400f, 1f, rotation, 0, 1, c.ID);
                    }
                    break;
                case 6:
                case 7:
                case 8:
                case 28:
                case 29:
                case 37:
                case 101:
                case 102:
                    // Reach widens with artifact 11, read as a percent, and only the horizontal
                    // offset from the character is stretched. Artifact 20 gives width 1.2, so an
                    // offset of (50, -30) becomes (60, -30).
                    float width = 1;
                    if (c.playerIdx > -1)
                    {
                        Player player = c.GetPlayer();
                        width += player.equipment.GetArtifactVal(11) * 0.01f;
                        location = c.loc + (location - c.loc) * new Vector2(width, 1);
                        if (player.equipment.GetWeaponWideGlaive())
                        {
                            // A wide glaive adds two hits 80 units to either side, perpendicular
                            // to the swing rotation. The factor (i * 2 - 1) gives -1 and then +1.
                            Vector2 addVec = new Vector2((float)Math.Cos(rotation + (float)Math.PI * 0.5f), (float)Math.Sin(rotation + (float)Math.PI * 0.5f)) * 80f;
                            for (int i = 0; i < 2; i++)
                            {
                                ParticleManager.AddHiPriParticle(ParticleManager.FORE_NORMAL, ParticleCatalog.HIT, location + (i * 2 - 1) * addVec, straj, 1, rotation, trig, flip ? 1 : 0, c.ID);
                            }
                        }
                    }

                    if (!c.update.burnedStamina)
                    {
                        mDef.gameMonster.BurnStamina(c);
                        c.update.burnedStamina = true;
                    }
                    // The main hit goes at the possibly widened location, with straj as its
                    // velocity and the trigger number as its variant.
                    if (ParticleManager.AddHiPriParticle(ParticleManager.FORE_NORMAL, ParticleCatalog.HIT, location, straj, 1, rotation, trig, flip ? 1 : 0, c.ID) < 0)
                    {
                        break;
                    }
                    break;
                case 56:
                    // This particle is a short-lived probe: it is created only to test smashable
                    // objects through smashMgr and is removed at once. Its index is read from the
                    // FORE_NORMAL list, and -1 means no particle was created.
                    int i2 = ParticleManager.AddNormalParticle(2, location, straj, 0, rotation, trig, flip ? 1 : 0, c.ID);
                    if (i2 > -1)
                    {
                        Particle p = ParticleManager.particleList[ParticleManager.FORE_NORMAL].particle[i2];
                        GameSessionMgr.gameSession.mapMgr.smashMgr.CheckHit(p);
                        p.exists = false;
                    }
                    break;
                case 30:
                    {
                        // Two shockwaves travel both ways at 500 and carry the monster's element.
                        // Trigger 31 is the same but at half the scale.
                        int elem = mDef.gameMonster.GetElem(c);
                        ParticleManager.AddHiPriParticle(ParticleManager.FORE_NORMAL, ParticleCatalog.MEGA_SMASH_FARM, location, new Vector2(500, 0), 0.5f, 0, 0, elem, c.ID);
                        ParticleManager.AddHiPriParticle(ParticleManager.FORE_NORMAL, ParticleCatalog.MEGA_SMASH_FARM, location, new Vector2(-500, 0), 0.5f, 0, 0, elem, c.ID);
                        break;
                    }
                case 31:
                    {
                        int elem = mDef.gameMonster.GetElem(c);
                        ParticleManager.AddHiPriParticle(ParticleManager.FORE_NORMAL, ParticleCatalog.MEGA_SMASH_FARM, location, new Vector2(500, 0), 0.25f, 0, 0, elem, c.ID);
                        ParticleManager.AddHiPriParticle(ParticleManager.FORE_NORMAL, ParticleCatalog.MEGA_SMASH_FARM, location, new Vector2(-500, 0), 0.25f, 0, 0, elem, c.ID);
                        break;
                    }
                case 32:
                    {
                        int elem = mDef.gameMonster.GetElem(c);
                        // A single shockwave at 600. It moves toward negative X when the character
                        // faces right, and toward positive X otherwise.
                        ParticleManager.AddHiPriParticle(ParticleManager.FORE_NORMAL, ParticleCatalog.MEGA_SMASH_FARM, location,
                            new Vector2(600 * (c.face == Character.FACE_RIGHT ? -1 : 1), 0), 
                            0.5f, 0, 0, elem, c.ID);
                        break;
                    }
                default:
                    return false;
            }
            return true;
        }
    }
}
