/*
 * Sets up, moves and draws a single blood droplet sprite whose look is chosen by aux. Init picks a
 * sprite index into p.flags, a starting p.frame and a heading, and keeps aux so Update and Draw
 * branch the same way. Update adds downward pull and moves the drop, then slows it each time
 * p.frame crosses a step boundary. Draw turns p.frame, p.rDir and p.size into the scale and
 * shading values passed to the shared sprite sheet.
 */
using Common;
using ProjectMage.character;
using ProjectMage.particles;
using ProjectMage.texturesheet;

namespace ProjectMage.particles.particles.hit
{
    public class Blood : BaseParticle
    {
        /// <summary>
        /// The aux values select the variant. Init, Update and Draw each switch on them, so a new
        /// variant needs a case in all three.
        /// </summary>
        public const int AUX_NORMAL = 0;
        public const int AUX_GLOB = 1;
        public const int AUX_REFRACT = 2;
        public const int AUX_RED = 3;

        /// <summary>
        /// The flags argument is not used for the sprite, because each case writes its own sprite
        /// index into p.flags. An aux outside 0 to 3 leaves p.flags and p.frame unset here.
        /// </summary>
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;

            switch (aux)
            {
                case AUX_NORMAL:
                    p.flags = hv.GetRandomIntIncl(17, 20);
                    p.frame = hv.GetRandomFloat(0.15f, 0.3f);
                    // GetAngle(traj, origin) points the sprite along its flight, and this
                    // overrides the rotation argument stored above.
                    p.rotation = Trig.GetAngle(p.traj, new Vector2(0, 0));
                    p.rDir = hv.GetRandomFloat(0, 0.4f);
                    break;

                case AUX_GLOB:
                    p.flags = hv.GetRandomIntIncl(34, 36);
                    p.frame = hv.GetRandomFloat(0.15f, 0.3f);
                    p.rotation = Trig.GetAngle(p.traj, new Vector2(0, 0));
                    break;

                case AUX_REFRACT:
                    p.flags = hv.GetRandomIntIncl(34, 36);
                    p.frame = hv.GetRandomFloat(0.6f, 0.9f);
                    p.rotation = Trig.GetAngle(p.traj, new Vector2(0, 0));
                    break;

                case AUX_RED:
                    p.flags = hv.GetRandomIntIncl(113, 114);
                    p.frame = 0.7f;
                    p.rotation = Trig.GetAngle(p.traj, new Vector2(0, 0));
                    break;
            }

            // Update and Draw read p.aux later, so it is stored after the switch.
            p.aux = aux;
            p.owner = owner;
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        /// <summary>
        /// p.frame is captured before base.Update so the old and new values can be compared
        /// afterwards.
        /// </summary>
        public override void Update(Particle p, float frameTime)
        {
            float frame = p.frame;
            // Gravity of 500 units per second squared is added before the position step, so it
            // affects movement in the same frame.
            p.traj.Y += frameTime * 500;
            p.loc += p.traj * frameTime;
            base.Update(p, frameTime);
            if (p.exists == true)
            {
                switch (p.aux)
                {
                    case AUX_REFRACT:
                    case AUX_RED:
                        // The drag steps happen wherever frame*30 (or frame*10) changes its
                        // integer part. For example, a normal drop going from 0.25 to 0.19 gives 2
                        // then 1, so traj is cut to 60%. The refract and red variants are slowed
                        // three times as often.
                        if ((int)(frame * 30) != (int)(p.frame * 30))
                        {
                            p.traj *= 0.6f;
                        }
                        break;

                    default:
                        if ((int)(frame * 10) != (int)(p.frame * 10))
                        {
                            p.traj *= 0.6f;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// mod1 to mod3 go into the Draw colour slots, and mod4 and mod5 scale the sprite's X and
        /// Y. Both scale values are 1 unless the refract case changes them.
        /// </summary>
        public override void Draw(Particle p, float brite)
        {
            float mod1 = 1;
            float mod2 = 1;
            float mod3 = 1;
            float mod4 = 1;
            float mod5 = 1;

            float size = p.size;

            float altFrame = p.frame * 2;

            switch (p.aux)
            {
                case AUX_NORMAL:
                    // The normal drop keeps its p.rDir value until p.frame drops to 0.2, then it
                    // grows by 20 per unit of frame. At frame 0.3 with rDir 0.1, the result is
                    // 2.1.
                    mod1 = p.rDir;
                    if (p.frame > 0.2f)
                    {
                        mod1 += (p.frame - 0.2f) * 20;
                    }
                    mod2 = 0;
                    mod3 = 0;
                    altFrame *= 2;
                    break;

                case AUX_GLOB:
                    mod2 = 0;
                    mod3 = 0;
                    break;

                case AUX_REFRACT:
                    mod1 = 0;
                    mod2 = 0;
                    mod3 = 1;

                    // Refract draws the sprite at half width and 0.35 height, and caps altFrame at
                    // 0.35.
                    mod4 = 0.5f;
                    mod5 = 0.35f;

                    mod1 = 0.85f;
                    altFrame = p.frame * 0.6f;
                    if (altFrame > 0.35f)
                    {
                        altFrame = 0.35f;
                    }

                    break;

                case AUX_RED:
                    // Red starts with altFrame as frame*2 capped at 1, and mod1 capped at 0.2.
                    // Above frame 0.6, Init's value of 0.7 scales altFrame by (0.7-frame)/0.1. At
                    // frame 0.65 this gives 1*0.5*0.35 = 0.175, and mod1 becomes 0.2 + 0.05*20 =
                    // 1.2.
                    if (altFrame > 1)
                    {
                        altFrame = 1;
                    }
                    mod1 = p.frame;
                    if (mod1 > 0.2f)
                    {
                        mod1 = 0.2f;
                    }
                    if (p.frame > 0.6f)
                    {
                        mod1 += (p.frame - 0.6f) * 20;
                        altFrame *= (0.7f - p.frame) / 0.1f;
                    }
                    mod2 = 0;
                    mod3 = 0;
                    altFrame *= 0.35f;
                    break;
            }

            // The sprite is drawn at the scroll-adjusted screen position. Its size is
            // cannedDepth[0] times the mod4/mod5 scale times p.size.
            Textures.tex[ParticleManager.spritesTexIdx].Draw(
                ScrollManager.GetScreenLoc(p.loc, 0),
                p.flags,
                ScrollManager.cannedDepth[0] * new Vector2(mod4, mod5) * size,
                p.rotation,
                mod1, mod2, mod3,
                altFrame, 0.65005004f
            );
            base.Draw(p, brite);
        }

    } //End Blood
}
