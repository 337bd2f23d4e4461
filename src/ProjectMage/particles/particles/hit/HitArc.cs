/*
 * Sweeps a melee arc over about a twelfth of a second of frame time. Frame falls from 1 in four
 * sub-steps per update. Each time it crosses a tenth, the arc spawns a list-5 type-4 segment
 * between two points on the arc, copies its hit values to the segment and runs a hit check at
 * once. On its first update, an arc owned by a player also checks a body hit near the character
 * and may spawn list-4 type-123 element particles, depending on buffs and weapon element.
 */
using System;
using Common;
using ProjectMage.character;
using ProjectMage.hit;
using ProjectMage.particles.particles.magic;
using ProjectMage.player;
using Cyrira;
namespace ProjectMage.particles.particles.hit
{
    public class HitArc : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.flags = flags;
            p.aux = aux;
            p.owner = owner;
            // Frame 1 marks the first update. The one-time checks in Update test for exactly this
            // value.
            p.frame = 1f;
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        public override bool IsAffectedByParticleReflect(Particle p)
        {
            return false;
        }

        internal override bool IgnoreEtherealFrame(Particle p)
        {
            return true;
        }

        public override bool CanParryStagger(Particle p)
        {
            return true;
        }

        public override bool NeedsHVals(Particle p)
        {
            return true;
        }

        public override int UseOwnerStats(Particle p)
        {
            return 32;
        }

        public override void Update(Particle p, float frameTime)
        {
            // This value stretches the arc horizontally. Artifact value 11 adds one percent per
            // point, so a value of 20 gives 1.2.
            float num = 1f;
            if (p.owner > -1 && CharMgr.character[p.owner].exists)
            {
                Character character = CharMgr.character[p.owner];
                if (character.playerIdx > -1)
                {
                    Player player = character.GetPlayer();
                    num += player.equipment.GetArtifactVal(11) * 0.01f;
                    // Frame is still exactly 1 only before any step has been taken, so this runs
                    // once. The segment 50 units above the character is checked and then removed,
                    // so it exists only for that check.
                    if (p.frame == 1f)
                    {
                        int particle = ParticleManager.AddHiPriParticle(5, 4, character.loc + new Vector2(0f, -50f), new Vector2(character.face - 0.5f, 0f), 0.1f, character.face * (float)Math.PI, p.flags, p.ID, p.owner);
                        if (particle > -1)
                        {
                            ParticleManager.particleList[5].particle[particle].AdoptHVals(p, 1f);
                            HitManager.CheckHit(ParticleManager.particleList[5].particle[particle]);
                            ParticleManager.particleList[5].particle[particle].exists = false;
                        }
                    }

                    if (p.frame >= 1f)
                    {
                        bool flag = false;
                        // Buff 5 spawns an element copy of the arc with the weapon element. A
                        // weapon element of 5 also forces the second copy below.
                        if (character.buffs.buff[5].duration > 0f)
                        {
                            int weaponElem = player.equipment.GetWeaponElem();
                            if (weaponElem == 5)
                            {
                                flag = true;
                            }

                            int particle2 = ParticleManager.AddHiPriParticle(4, 123, p.loc, p.traj, p.size, p.rotation, p.flags, p.aux, p.owner);
                            if (particle2 > -1)
                            {
                                MagicHit.SetParticleElem(character, ParticleManager.particleList[4].particle[particle2], weaponElem, p);
                            }
                        }

                        // Later buff checks overwrite earlier ones. When several buffs are active,
                        // the winner among 25, 24, 28, 26 and 27 is the last one checked, buff 27,
                        // which sets element 2.
                        int num2 = -1;
                        if (character.buffs.buff[25].duration > 0f)
                        {
                            num2 = 13;
                        }

                        if (character.buffs.buff[24].duration > 0f)
                        {
                            num2 = 0;
                        }

                        if (character.buffs.buff[28].duration > 0f)
                        {
                            num2 = 20;
                        }

                        if (character.buffs.buff[26].duration > 0f)
                        {
                            num2 = 3;
                        }

                        if (character.buffs.buff[27].duration > 0f)
                        {
                            num2 = 2;
                        }

                        if (((character.buffs.buff[7].duration > 0f) | flag) || num2 > -1)
                        {
                            int num3 = player.equipment.GetWeaponElem();
                            if (num2 > -1)
                            {
                                num3 = num2;
                            }

                            int particle3 = ParticleManager.AddHiPriParticle(4, 123, p.loc, p.traj, p.size, p.rotation, p.flags, p.aux, p.owner);
                            if (particle3 > -1)
                            {
                                // The element is stored in face, offset by 1000. For example, buff
                                // 24 alone gives face 1000.
                                ParticleManager.particleList[4].particle[particle3].face = num3 + 1000;
                            }
                        }
                    }
                }
            }

            // Each sub-step takes 3*frameTime, which is 12*frameTime per update. At 60 updates a
            // second, that is 0.05 per sub-step, so a segment spawns every second sub-step and the
            // arc ends after five updates.
            for (int i = 0; i < 4; i++)
            {
                float frame = p.frame;
                p.frame -= frameTime * 3f;
                if ((int)(frame * 10f) != (int)(p.frame * 10f))
                {
                    // The segment joins the arc point at progress 1-frame to the point 0.1 further
                    // along. aux 1 sets GetArcPoint's bool argument.
                    Vector2 arcPoint = Triggers.GetArcPoint(p.loc, p.rotation, p.traj, p.aux == 1, 1f - p.frame);
                    Vector2 arcPoint2 = Triggers.GetArcPoint(p.loc, p.rotation, p.traj, p.aux == 1, 1.1f - p.frame);
                    if (num > 1f)
                    {
                        // Only X is scaled, about p.loc, so a stretch widens the sweep without
                        // making it taller.
                        arcPoint = p.loc + (arcPoint - p.loc) * new Vector2(num, 1f);
                        arcPoint2 = p.loc + (arcPoint2 - p.loc) * new Vector2(num, 1f);
                    }

                    // The segment's aux is this arc's ID. Its size is the gap length and its
                    // velocity is five times the gap.
                    int particle4 = ParticleManager.AddHiPriParticle(5, 4, arcPoint, (arcPoint2 - arcPoint) * 5f, (arcPoint2 - arcPoint).Length(), Trig.GetAngle(arcPoint2, arcPoint), p.flags, p.ID, p.owner);
                    if (particle4 > -1)
                    {
                        ParticleManager.particleList[5].particle[particle4].AdoptHVals(p, 1f);
                        HitManager.CheckHit(ParticleManager.particleList[5].particle[particle4]);
                    }
                }

                // The loop stops once frame reaches 0, so no segment is spawned past the end of
                // the arc.
                if (p.frame <= 0f)
                {
                    p.exists = false;
                    break;
                }
            }
        }
    }
}
