/*
 * Animates boss gore in two kinds. Aux 0 gives red streaking chunks that leave a refract trail;
 * aux 1 gives falling blue-green dots. Init picks a random sprite and lifetime per kind, Update
 * moves the particle and applies per-kind drag on fixed frame steps after base.Update, and Draw
 * tints and stretches by kind.
 */
using Common;
using ProjectMage.player;
using ProjectMage.character;
using ProjectMage.texturesheet;

namespace ProjectMage.particles.particles.hit
{
    public class BossGore : BaseParticle
    {
        public const int AUX_BASE = 0, AUX_DOTS = 1;

        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.aux = aux;
            switch (p.aux)
            {
                // Chunks use sprites 31–33 with a life of 0.6–0.8; dots use sprites 113–115 with a
                // life of 0.7–0.8.
                case AUX_BASE: p.frame = hv.GetRandomFloat(0.6f, 0.8f); p.flags = hv.GetRandomIntIncl(31, 33); break;
                case AUX_DOTS: p.frame = hv.GetRandomFloat(0.7f, 0.8f); p.flags = hv.GetRandomIntIncl(113, 115); break;
            }
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }
        public override void Update(Particle p, float frameTime)
        {
            float oldFrame = p.frame;

            p.loc += p.traj * frameTime;
            base.Update(p, frameTime);
            if (p.exists)
            {
                switch (p.aux)
                {
                    case AUX_BASE:
                        // This fires each time frame crosses a multiple of 1/15, cutting speed to
                        // 80% at a fixed rate regardless of frame time.
                        if ((int)(oldFrame * 15) != (int)(p.frame * 15))
                        {
                            p.traj *= 0.8f;
                        }
                        // While frame is above 0.4, each such step also spawns a refract particle
                        // (type 94, aux 1). It copies this chunk's position, motion, size,
                        // rotation and sprite, so the trail stops during the last part of the
                        // life.
                        if (p.frame > 0.4f)
                        {
                            if ((int)(oldFrame * 15) != (int)(p.frame * 15))
                            {
                                ParticleManager.AddRefractParticle(94, p.loc, p.traj, p.size, p.rotation, p.flags, 1, p.owner);
                            }
                        }
                        break;
                    case AUX_DOTS:
                        // Dots fall under 500 units/s² and lose 10% of their speed at each 1/25
                        // step.
                        p.traj.Y += frameTime * 500;
                        if ((int)(oldFrame * 25) != (int)(p.frame * 25))
                        {
                            p.traj *= 0.9f;
                        }
                        break;
                }
            }
        }
        public override void Draw(Particle p, float brite)
        {
            float scalex = 1.0f;
            float scaley = 1.0f;
            float scale = p.size;

            float r = 1.0f;
            float g = 1.0f;
            float b = 0.0f;
            float alpha = p.frame;

            alpha = p.frame * 2;

            switch (p.aux)
            {
                case AUX_BASE:
                    g = 0;
                    b = 0;
                    // Chunks stretch with speed: at 1000 the x scale is 1.5.
                    scalex = 1.0f + p.traj.Length() * 0.0005f;
                    scaley = 1.0f;
                    alpha = p.frame;
                    break;
                case AUX_DOTS:
                    r = 0;
                    b = 1;
                    // An alpha of frame*0.5 keeps dots at most 0.4 opaque, given their starting
                    // life.
                    alpha = p.frame * 0.5f;
                    break;
            }
            Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc), p.flags, ScrollManager.cannedDepth[0] * new Vector2(scalex, scaley) * scale, p.rotation, r, g, b, alpha);
        }
    }
}
