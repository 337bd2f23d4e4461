/*
 * Acts as an invisible emitter that sprays MagicWarpBit sparks along a warp path. It lives one
 * unit of frame, and each time frame crosses an eighth boundary it spawns two sparks: a red Chaos
 * spark as a refraction particle, and a spark of its own element in that element's list. Draw does
 * nothing.
 */
using Bestiary.monsters;
using Common;

using ProjectMage.character;
using ProjectMage.hit;



namespace ProjectMage.particles.particles.magic
{
    public class MagicWarpTrail : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj,
                    float size, float rotation, int flags, int aux, int owner)
        {
            p.frame = 1;

            p.traj = traj;
            p.loc = loc;
            p.aux = aux;
            p.flags = flags;
            p.owner = owner;
            base.Init( p, loc, traj,
                        size, rotation, flags, aux, owner);

        }
        public override void Update(Particle p, float frameTime)
        {
            float prevFrame = p.frame;
            p.frame -= frameTime;
            if (p.frame <= 0.0f)
            {
                p.exists = false;
                return;
            }

            // particle time
            if ((int)(prevFrame * 8) != (int)(p.frame * 8))
            {
                // Bursts happen about eight times over the life; the target list comes from this
                // trail's own GetList for its element.
                int list = ParticleCatalog.particle[ParticleCatalog.MAGIC_WARP_TRAIL].GetList(p.aux);
                // Half the bursts go to the matching back list, so those sparks draw behind.
                if (hv.CoinToss(0.5f)) // put behind
                {
                    list = ParticleManager.GetBackList(list);
                }

                // add the base sparkle;
                ParticleManager.AddRefractParticle(ParticleCatalog.MAGIC_WARP_BIT,
                            p.loc + hv.GetRandomVec2(-1.0f, 1.0f, -1.0f, 1.0f) * 100.0f,
                            p.traj * 200.0f + hv.GetRandomVec2(-1.0f, 1.0f, -1.0f, 1.0f) * 40.0f,
                            1.0f, 0, 0, Magic.ELEM_CHAOS, p.owner);
                // Both sparks start within 100 units of the trail on each axis. They move at 200
                // times the trail's trajectory plus up to 40 of random spread. The refraction
                // spark always uses ELEM_CHAOS, whatever the trail's aux.
                ParticleManager.particleList[list].AddParticle(ParticleCatalog.MAGIC_WARP_BIT,
                            p.loc + hv.GetRandomVec2(-1.0f, 1.0f, -1.0f, 1.0f) * 100.0f,
                            p.traj * 200.0f + hv.GetRandomVec2(-1.0f, 1.0f, -1.0f, 1.0f) * 40.0f,
                            1.0f, 0, 0, p.aux, p.owner);

            }

        }
        public override void Draw(Particle p, float brite)
        {

        }
    }
}
