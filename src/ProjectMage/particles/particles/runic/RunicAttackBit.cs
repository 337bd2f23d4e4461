/*
 * Defines a runic attack particle whose aux value sets its sprite range, spin, size and trajectory
 * tweaks in Init, its trajectory damping in Update and its tint and scale in Draw. Init stores the
 * spawn values on the particle and picks a random sprite index into p.flags, which Draw later
 * passes as the sprite to render. Update spins the particle by rDir and, after the base update,
 * damps its trajectory whenever frame crosses a tenth. Draw derives alpha and scale from frame, so
 * the look follows whatever the base update does to frame.
 */
using System;

using Common;

namespace ProjectMage.particles.particles.runic
{
    public class RunicAttackBit : BaseParticle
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
            // Frame starts at 0.25, which makes Draw's alpha (frame * 4) exactly 1 and its scale
            // factor exactly 1 at spawn.
            p.frame = 0.25f;
            // Zero spin is kept for aux 15 and for any aux without its own case; the other cases
            // pick a rate in [-1, 1].
            p.rDir = 0;
            // Every branch, the default included, replaces p.flags with a sprite index, so this
            // switch does not keep the caller's flags value on p.
            switch (p.aux)
            {
                case 37:
                    p.rDir = hv.GetRandomFloat(-1, 1);
                    p.flags = hv.GetRandomIntIncl(150, 153);
                    break;

                case 0:
                    p.rDir = hv.GetRandomFloat(-1, 1);
                    p.flags = hv.GetRandomIntIncl(57, 59);
                    break;

                case 4:
                    p.rDir = hv.GetRandomFloat(-1, 1);
                    p.flags = hv.GetRandomIntIncl(1, 4);
                    break;

                case 13:
                    p.rDir = hv.GetRandomFloat(-1, 1);
                    p.size *= 0.5f;
                    // Aux 13 doubles the speed but halves the size; Update later damps this aux
                    // harder.
                    p.traj = p.traj * 2;
                    p.flags = hv.GetRandomIntIncl(40, 42);
                    break;

                case 3:
                    p.rDir = hv.GetRandomFloat(-1, 1);
                    p.size *= 0.35f;
                    p.flags = hv.GetRandomIntIncl(57, 59);
                    break;

                case 20:
                    p.rDir = hv.GetRandomFloat(-1, 1);
                    p.flags = hv.GetRandomIntIncl(57, 59);
                    break;

                case 1:
                    p.rDir = hv.GetRandomFloat(-1, 1);
                    p.flags = hv.GetRandomIntIncl(63, 65);
                    break;

                case 2:
                    p.flags = hv.GetRandomIntIncl(43, 45);
                    p.rDir = hv.GetRandomFloat(-1, 1);
                    break;

                case 15:
                    p.flags = 0;
                    // Aux 15 uses sprite 0 and a random size from 1x to 3x; that size scales the
                    // two crossed sprites Draw adds for this aux.
                    p.size *= hv.GetRandomFloat(1,3);
                    break;
                default:
                    // Unlisted aux values pick from sprites 9 to 16 and get no spin.
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    break;
            }
            // base.Init receives the original arguments, not the traj, size and flags adjusted on
            // p above.
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        public override void Update(Particle p,float frameTime)
        {
            // Frame is saved before the base update so that a change in its tenths digit can be
            // detected afterwards.
            float OldFrame = p.frame;
            p.rotation += p.rDir * frameTime;
            base.Update(p, frameTime);
            if (p.exists == true)
            {
                // Truncating frame * 10 detects crossing a multiple of 0.1. Going from 0.21 to
                // 0.19 gives 2 then 1, so the trajectory halves. Going from 0.19 to 0.11 gives 1
                // both times, so nothing changes.
                if ((int)(OldFrame * 10) != (int)(p.frame * 10))
                {
                    p.traj = p.traj * 0.5f;
                }
                // Aux 13 and aux 3 stack an extra factor on the same crossing, leaving 0.5 * 0.25
                // = 0.125 and 0.5 * 0.55 = 0.275 of the previous speed.
                if ((p.aux == 13) && ((int)(OldFrame * 10) != (int)(p.frame * 10)))
                {
                    p.traj = p.traj * 0.25f;
                }
                if ((p.aux == 3) && ((int)(OldFrame * 10) != (int)(p.frame * 10)))
                {
                    p.traj = p.traj * 0.55f;
                }
            }
        }

        /// <summary>
        /// Maps elements 3 and 20 to list 3, elements 4, 6, 8, 18 and 28 to list 4, and any other
        /// value to list 5.
        /// </summary>
        public override int GetList(int elem)
        {
            switch (elem)
            {
                case 3:
                case 20:
                    return 3;
                case 4:
                case 6:
                case 8:
                case 18:
                case 28:
                    return 4;
                default:
                    return 5;
            }
        }

        public override void Draw(Particle p, float brite)
        {
            float red = 1;
            float green = 1;
            float blue = 1;
            float alpha = 1;

            // Alpha is 1 at the starting frame of 0.25 and scales linearly with frame, so frame
            // 0.1 gives 0.4.
            alpha = p.frame * 4;

            // Scale grows as frame falls below 0.25, so frame 0.1 gives 1.15.
            float sscale=1 + ((0.25f - p.frame) * 1);

            Vector2 touse = ScrollManager.GetScreenLoc(p.loc, 0);

            // Aux values with no case here keep the white tint and the unmodified alpha and scale.
            switch (p.aux)
            {
                case 145:
                    red = 1;
                    green = 1;
                    blue = 0.4f;
                    break;

                case 38:
                    red = 0.4f;
                    green = 0.4f;
                    blue = 1;
                    break;

                case 41:
                    red = 1;
                    green = 0.1f;
                    blue = 0.1f;
                    break;

                case 37:
                    red = 1;
                    green = 0.8f;
                    blue = 0.6f;
                    break;

                case 9:
                    red = 1;
                    green = 0.5f;
                    blue = 0.7f;
                    break;

                case 6:
                    red = 0.6f;
                    green = 0.5f;
                    blue = 0.4f;
                    break;

                case 8:
                    red = 0.1f;
                    green = 0.4f;
                    blue = 0.1f;
                    break;

                case 28:
                    red = 0.6f;
                    green = 0.6f;
                    blue = 0.6f;
                    break;

                case 5:
                    red = 1;
                    green = 0.8f;
                    blue = 0.5f;
                    break;

                case 15:
                    // Aux 15 first draws sprite 133 twice, at 0 and 90 degrees, as a cross two
                    // units tall whose width is re-randomised on each draw, at alpha frame * 10.
                    // The main sprite is then dimmed to a tenth.
                    for (int i = 0; i < 2; i++)
                    {
                        ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(touse, 133, sscale * p.size * new Vector2(hv.GetRandomFloat(0.5f,0.6f), 2), (float)(Math.PI / 2) * i, 0.5f, 0.5f, 0.5f, p.frame * 10, 0.65005004f);
                    }
                    alpha *= 0.1f;
            break;

                case 10:
                    red = 1;
                    green = 0.1f;
                    blue = 0.1f;
                    break;

                case 17:
                    red = 1;
                    green = 0;
                    blue = 0;
                    break;

                case 4:
                    red = 0.6f;
                    green = 0.55f;
                    blue = 0.5f;
                    break;

                case 1:
                    red = 0.2f;
                    green = 0.3f;
                    blue = 0.5f;
                    break;

                case 0:
                    red = 1;
                    green = 0.5f;
                    blue = 0;
                    break;

                case 13:
                    // Red and green are 0.8 and 0.9 at frame 0.25 and drop with frame, so the tint
                    // drifts toward pure blue.
                    red = 0.8f * p.frame * 4;
                    green = 0.9f * p.frame * 4;
                    blue = 1;
                    sscale *= 0.6f;
                    // Below frame 0.2 this aux shrinks linearly toward zero, so frame 0.1 halves
                    // the already 0.6-scaled size.
                    if (p.frame < 0.2f)
                    {
                        sscale *= (p.frame / 0.2f);
                    }
                    break;

                case 3:
                    red = 1;
                    // Green equals frame, so it is at most 0.25 at the starting frame.
                    green = p.frame;
                    blue = 1;
                    sscale *= 0.6f;
                    break;

                case 16:
                    red = 1;
                    green = 0.9f;
                    blue = 0.8f;
                    break;

                case 20:
                    red = 0.5f;
                    green = 1;
                    blue = 0.5f;
                    break;

                case 54:
                    red = 0.5f;
                    green = 0.8f;
                    blue = 1;
                    break;

                case 55:
                    red = 1;
                    green = 0.8f;
                    blue = 0;
                    break;

                case 2:
                    red = 1;
                    green = 1;
                    blue = 0;
                    sscale *= 0.2f;
                    // The sprite is re-picked from 43 to 45 on every draw, so aux 2 switches
                    // between these sprites each frame. Alpha becomes frame * 20 at a fifth of the
                    // size.
                    p.flags = hv.GetRandomIntIncl(43, 45);
                    alpha *= 5;
                    break;

                case 18:
                    red = 0.6f;
                    green = 0.4f;
                    blue = 0.6f;
                    break;

            }

            // p.flags is the sprite index chosen in Init, or re-picked above for aux 2. The scale
            // is sscale times the layer-0 depth factor, and p.size is not applied to this draw.
            ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(touse, p.flags,
                new Vector2(1, 1) * sscale * ScrollManager.cannedDepth[0], p.rotation, red, green, blue, alpha, 0.65005004f);


        }

    }
}
