/*
 * Spawns blood along an arc rather than drawing anything itself. Each update, p.frame is run down
 * from 1 in four passes. Each time frame*20 crosses an integer, the code takes two points on an
 * arc from Cyrira.Triggers.GetArcPoint. It then emits short blood pieces between those points into
 * the front or back particle lists. ConfigMgr.blood picks coloured or refract output, and the
 * particle removes itself once p.frame reaches 0.
 */
using Common;
using ProjectMage.character;
using ProjectMage.particles;
using ProjectMage.texturesheet;

namespace ProjectMage.particles.particles.hit
{
    public class BloodArc : BaseParticle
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
            // p.frame is arc progress. The arc point used is 1 - p.frame, so it runs from 0 toward
            // 1 as p.frame falls.
            p.frame = 1;
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        public override bool IsAffectedByParticleReflect(Particle p)
        {
            return false;
        }

        public override void Update(Particle p, float frameTime)
        {
            // Each of the four passes subtracts frameTime*3, so one Update moves p.frame by
            // frameTime*12. With frameTime 1/60, each pass moves frame by exactly 0.05, so every
            // pass crosses one boundary of frame*20 and spawns once.
            for (int i = 0; i < 4; i++)
            {
                float frame = p.frame;
                p.frame -= frameTime * 3;

                if ((int)(frame * 20) != (int)(p.frame * 20))
                {
                    Vector2 loc1 = Cyrira.Triggers.GetArcPoint(p.loc, p.rotation, p.traj, p.aux == 1, 1 - p.frame);
                    // loc2 sits 0.1 further along the arc than loc1. The segment between them
                    // gives the spawned piece's direction, angle and length-based size.
                    Vector2 loc2 = Cyrira.Triggers.GetArcPoint(p.loc, p.rotation, p.traj, p.aux == 1, 1.1f - p.frame);

                    // Both factors grow as the arc advances. At frame 0.75, speed is 5 times the
                    // random factor and size is 0.5 times its own.
                    float speedFactor = (1.25f - p.frame) * 10 * hv.GetRandomFloat(0.6f, 1.6f);
                    float sizeFactor = (1.25f - p.frame) * hv.GetRandomFloat(0.6f, 1);

                    bool enableBackground = false;
                    // With flags 2, pieces go to the front lists while frame is above 0.5, which
                    // is the first half of the arc. With any other flags, the second half is in
                    // front.
                    switch (p.flags)
                    {
                        case 2:
                            if (p.frame > 0.5f)
                            {
                                enableBackground = true;
                            }
                            break;

                        default:
                            if (p.frame < 0.5f)
                            {
                                enableBackground = true;
                            }
                            break;
                    }

                    if (enableBackground == true)
                    {
                        if (ProjectMage.config.ConfigMgr.blood == true)
                        {
                            // With blood enabled, each front step adds a coloured piece and also a
                            // Thresh particle with three times the speed and 1% of the size.
                            ParticleManager.AddNormalParticle(8, loc1, (loc2 - loc1) * speedFactor, (loc2 - loc1).Length() * sizeFactor, Trig.GetAngle(loc2, loc1), p.flags, p.aux, p.owner);
                            ParticleManager.AddThreshParticle(97, loc1, (loc2 - loc1) * speedFactor * 3, (loc2 - loc1).Length() * sizeFactor * 0.01f, Trig.GetAngle(loc2, loc1), p.flags, p.aux, p.owner);
                        }
                        else
                        {
                            ParticleManager.AddRefractParticle(8, loc1, (loc2 - loc1) * speedFactor, (loc2 - loc1).Length() * sizeFactor, Trig.GetAngle(loc2, loc1), p.flags, p.aux, p.owner);
                        }
                    }
                    else
                    {
                        if (ProjectMage.config.ConfigMgr.blood == true)
                        {
                            // With blood disabled, back-half steps spawn nothing.
                            ParticleManager.AddBackNormalParticle(8, loc1, (loc2 - loc1) * speedFactor, (loc2 - loc1).Length() * sizeFactor, Trig.GetAngle(loc2, loc1), p.flags, p.aux, p.owner);
                        }
                    }
                }

                // The break stops the remaining passes once the arc is finished, so nothing spawns
                // past progress 1.
                if (p.frame <= 0)
                {
                    p.exists = false;
                    break;
                }
            }
        }
    }
}
