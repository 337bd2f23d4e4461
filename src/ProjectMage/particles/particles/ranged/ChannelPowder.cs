/*
 * Simulates one falling, spinning powder mote. Init fixes its size and picks a random cell among
 * 113–115 and a spin rate. Update applies gravity and spin around the base update and sheds small
 * additive sparkles in mid-life. Draw renders it from the shared sprite sheet with a frame value
 * that is capped and later halved.
 */
using Common;
using ProjectMage;
using ProjectMage.hit;
using ProjectMage.character;

namespace ProjectMage.particles.particles.ranged
{
    public class ChannelPowder : BaseParticle
    {

        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = 0.35f;
            // Ignores the rotation argument and points the sprite along the incoming trajectory
            // instead.
            p.rotation = Trig.GetAngle(traj, new Vector2());
            p.flags = hv.GetRandomIntIncl(113, 115);
            p.aux = aux;
            p.owner = owner;
            p.frame = hv.GetRandomFloat(0.95f, 1f);
            p.rDir = hv.GetRandomFloat(-1f, 1f);
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            float oldFrame = p.frame;

            // Positive Y is the downward pull here, at 800 per unit of frameTime, and it is added
            // before base.Update runs.
            p.traj.Y += frameTime * 800f;
            p.rotation += p.rDir * frameTime;

            base.Update(p, frameTime);

            //random sparkle
            if (p.frame > 0.4f && p.frame < 0.6f && (int)(p.frame * 60) != (int)(oldFrame * 60))
            {
                // A sparkle spawns only while frame is between 0.4 and 0.6 and frame*60 crossed an
                // integer during base.Update, e.g. 0.51 (30) to 0.49 (29); it lands within 40
                // units of the mote on each axis.
                ParticleManager.AddAdditiveParticle(92,
                    p.loc + hv.GetRandomVec2(-1, 1, -1, 1) * 40, 
                    new Vector2(), 
                    hv.GetRandomFloat(0.05f, 0.1f), 0f, p.flags, p.aux, p.owner);
            }
        }

        public override void Draw(Particle p, float brite)
        {
            float frame = p.frame;
            // The value passed on is capped at 0.1 and halved once p.frame drops below 0.4, so
            // p.frame 0.3 draws with 0.05.
            if (frame > 0.1f) { frame = 0.1f; }

            if (p.frame < 0.4f)
            {
                frame *= 0.5f;
            }
            
            ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc), p.flags, 
                new Vector2(1f, 1f) * (p.size * ScrollManager.cannedDepth[0]), 
                p.rotation, 1f, 1f, 1f, frame, 0.65005004f);
        }
    }
}
