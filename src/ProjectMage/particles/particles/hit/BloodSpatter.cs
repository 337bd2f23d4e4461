/*
 * A blood spatter sprite that flies along its start velocity. As p.frame passes 0.15, it hands off
 * to a follow-up particle 19 with the same position, size, rotation and sprite, and 1.2 times its
 * velocity. aux 0 sends the follow-up to the refract list with aux 2, and aux 1 sends it to the
 * normal list with aux 3.
 */
using Common;
using ProjectMage.character;
using ProjectMage.particles;
using ProjectMage.texturesheet;

namespace ProjectMage.particles.particles.hit
{
    public class BloodSpatter : BaseParticle
    {
        //aux: 0 = refract, 1 = red
        public const int AUX_REFRACT = 0;
        public const int AUX_RED = 1;

        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            // The rotation argument is ignored, and the sprite faces along traj.
            p.rotation = Trig.GetAngle(traj, new Vector2(0, 0));
            p.flags = hv.GetRandomInt(17, 21);
            if (aux == 1)
            {
                // The red variant uses sprites 113 and up and a 60% size. It also starts offset
                // along traj by one hundredth of a second's travel.
                p.flags = hv.GetRandomIntIncl(113, 115);
                p.size *= 0.6f;
                p.loc += p.traj * 0.01f;
            }
            p.aux = aux;
            p.owner = owner;
            p.frame = hv.GetRandomFloat(0.15f, 0.3f);
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            if (p.aux == 1)
            {
                // Doubling frameTime for red makes it move twice as far. It also passes the
                // doubled time to base.Update, so it moves through its frames at twice the speed.
                frameTime *= 2;
            }
            p.loc += p.traj * frameTime;
            float frame = p.frame;
            base.Update(p, frameTime);

            // The follow-up spawns only when this update crosses 0.15, so each spatter spawns at
            // most once. The aux values 2 and 3 equal Blood.AUX_REFRACT and Blood.AUX_RED.
            if (frame >= 0.15f && p.frame < 0.15f)
            {
                switch (p.aux)
                {
                    case 0:
                        ParticleManager.AddRefractParticle(19, p.loc, p.traj * 1.2f, p.size, p.rotation, p.flags, 2, p.owner);
                        break;

                    case 1:
                        ParticleManager.AddNormalParticle(19, p.loc, p.traj * 1.2f, p.size, p.rotation, p.flags, 3, p.owner);
                        break;
                }
            }
        }

        public override void Draw(Particle p, float brite)
        {
            float mod1 = 1;
            float mod2 = 1;
            float mod3 = 1;
            float altFrame = p.frame * 2;

            if (p.aux == 1)
            {
                // Red stretches with frame above 0.15. At frame 0.25, mod1 is 0.25 + 1.0 = 1.25,
                // while altFrame drops to frame*0.2.
                mod1 = p.frame;
                if (p.frame > 0.15f)
                {
                    mod1 += (p.frame - 0.15f) * 10;
                }
                mod2 = 0;
                mod3 = 0;
                altFrame *= .1f;
            }

            Textures.tex[ParticleManager.spritesTexIdx].Draw(
                ScrollManager.GetScreenLoc(p.loc, 0),
                p.flags,
                ScrollManager.cannedDepth[0] * new Vector2(1, 1) * p.size,
                p.rotation,
                mod1, mod2, mod3,
                altFrame, 0.65005004f
            );

            base.Draw(p, brite);
        }
    } // End BloodSpatter
}
