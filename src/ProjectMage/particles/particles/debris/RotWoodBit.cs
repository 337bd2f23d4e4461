/*
 * Spinning debris chip. Init keeps the caller's sprite cell and size but starts unrotated with a
 * random spin and frame. Update adds spin and a strong acceleration toward positive Y. Draw
 * renders it with fixed shading of 1 and a doubled frame.
 */
using Common;
using ProjectMage.texturesheet;

namespace ProjectMage.particles.particles.debris
{
    public class RotWoodBit : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj,
                                   float size, float rotation, int flags,
                                   int aux, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.rotation = 0;
            p.rDir = hv.GetRandomFloat(-3f, 3f);
            p.size = size;
            p.flags = flags;
            p.frame = hv.GetRandomFloat(0.4f, 0.8f);
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            p.rotation += p.rDir * frameTime;
            // Acceleration of 2000 units per second toward positive Y is added before the base
            // update runs, so that update sees the new trajectory.
            p.traj.Y += frameTime * 2000f;
            base.Update(p, frameTime);

        }

        public override void Draw(Particle p, float brite)
        {
            Textures.tex[ParticleManager.spritesTexIdx].
                        Draw(ScrollManager.GetScreenLoc(p.loc), p.flags,
                         p.size * new Vector2(1.0f, 1.0f) * 
                         ScrollManager.cannedDepth[0]
                        , p.rotation, 1f, 1f, 1f,
                        p.frame * 2,0.65005004f);
           

        }
    }
}
