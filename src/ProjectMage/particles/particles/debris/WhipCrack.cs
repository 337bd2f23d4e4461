/*
 * Two whip-crack effects chosen by aux: spinning dust puffs and a thin streak aimed along the
 * trajectory. Init picks the cell, frame and spin for each kind. Update damps the trajectory each
 * time frame crosses a 1/30 step. Draw scales the sprite into a flat puff or a narrow line, always
 * with shading values of 1.
 */
using Common;
using ProjectMage.texturesheet;

namespace ProjectMage.particles.particles.debris
{
    public class WhipCrack : BaseParticle
    {
        public const int
            AUX_DUST = 0,
            AUX_BLAST = 1;
            


        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size,
                                   float rotation, int flags, int aux, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.aux = aux;
            switch (p.aux)
            {
                case AUX_DUST:
                    p.flags = hv.GetRandomIntIncl(1, 4);
                    p.frame = hv.GetRandomFloat(0.5f, 0.55f);
                    p.rDir = hv.GetRandomFloat(-1f, 1f);
                    break;
                case AUX_BLAST:
                    p.flags = hv.GetRandomIntIncl(120, 123);
                    p.frame = hv.GetRandomFloat(0.1f, 0.2f);
                    // The blast is rotated to the trajectory's angle and does not spin.
                    p.rotation = Trig.GetAngle(p.traj, Vector2.Zero);
                    p.rDir = 0;
                    break;
            }
            p.owner = owner;
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);

        }

        public override void Update(Particle p, float frameTime)
        {
            var oldFrame = p.frame;
            base.Update(p, frameTime);
            p.rotation += p.rDir * frameTime;
            if (!p.exists)
                return;
            switch (p.aux)
            {
                case AUX_DUST:
                    // Dust keeps 65% of its speed per 1/30 step of frame and the blast keeps 50%,
                    // so the blast slows sooner. For example, a frame change from 0.534 to 0.532
                    // moves frame×30 from 16 to 15 and fires once.
                    if ((int)(oldFrame * 30) != (int)(p.frame * 30))
                        p.traj *= 0.65f;
                    break;
                case AUX_BLAST:
                    if ((int)(oldFrame * 30) != (int)(p.frame * 30))
                        p.traj *= 0.5f;
                    break;
            }
        }

        public override void Draw(Particle p, float brite)
        {
            var frame = p.frame;

            Vector2 scale = ScrollManager.cannedDepth[0] * new Vector2(1.0f, 1.0f);
            // Nothing is drawn once frame reaches 1.
            if (p.frame >= 1.0f)
                return;

            float deep = 1;
            float fuzz = 1;
            float purp = 1;
            float wide = 1;
            float hi = 1;
           
            switch (p.aux)
            {
                case AUX_DUST:
                    wide = 0.65f;
                    hi = 0.5f;
                    break;
                case AUX_BLAST:
                    wide = 1.0f;
                    hi = 0.1f;
                    // The blast frame is multiplied by 10, so its 0.1–0.2 start becomes 1–2, drawn
                    // as a 1 by 0.1 streak.
                    frame = p.frame * 10f;
                    break;

            }


            Textures.tex[ParticleManager.spritesTexIdx].
                Draw(ScrollManager.GetScreenLoc(p.loc), p.flags, scale *
                     new Vector2(wide, hi),
                     p.rotation, fuzz, purp, deep,
                     frame, 0.65005004f);


        }

    }
}
