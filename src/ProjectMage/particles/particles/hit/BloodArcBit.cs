/*
 * A small blood streak that moves in a straight line at its start velocity, with no gravity. Its
 * drawn length and width are derived from p.frame and the random p.rDir set at spawn.
 */
using Common;
using ProjectMage.character;
using ProjectMage.particles;
using ProjectMage.texturesheet;

namespace ProjectMage.particles.particles.hit
{
    public class BloodArcBit : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.flags = hv.GetRandomInt(17, 21);
            p.aux = aux;
            p.owner = owner;
            // p.frame sets when the streak starts shrinking in Draw, and p.rDir adds a random base
            // length.
            p.frame = hv.GetRandomFloat(0.15f, 0.3f);
            p.rDir = hv.GetRandomFloat(0, 0.4f);
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            p.loc += p.traj * frameTime;
            base.Update(p, frameTime);
        }

        public override bool IsAffectedByParticleReflect(Particle p)
        {
            return false;
        }

        public override void Draw(Particle p, float brite)
        {            
            float mod2 = 1;
            // Below frame 0.15, the Y scale shrinks linearly to 0. At frame 0.075, it is drawn at
            // half width.
            if (p.frame < 0.15f)
            {
                mod2 = p.frame / 0.15f;
            }
            float mod1 = p.rDir;
            // Above 0.2, length grows by 20 per unit of frame. At frame 0.25 with rDir 0.2, mod1
            // is 1.2.
            if (p.frame > 0.2f)
            {
                mod1 += (p.frame - 0.2f) * 20;
            }
            float mod3 = 0;
            float mod4 = 0;

            float altFrame = p.frame * 5;
            // p.size is scaled by 0.02, so callers pass sizes about fifty times larger than the
            // other blood sprites use.
            Textures.tex[ParticleManager.spritesTexIdx].Draw(
                ScrollManager.GetScreenLoc(p.loc, 0),
                p.flags,
                ScrollManager.cannedDepth[0] * new Vector2(1, mod2) * p.size * 0.02f,
                p.rotation,
                mod1, mod3, mod4,
                altFrame, 0.65005004f
            );

            base.Draw(p, brite);
        }
    } // End BloodArcBit
}
