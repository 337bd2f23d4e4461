/*
 * Creates riposte gore and effect particles in eight styles, chosen by aux through the AUX_
 * constants. Init ignores the flags argument and picks a sprite range, life and spin for each
 * style. Update moves the particle along traj, calls base.Update, then applies the style's drag
 * and gravity. The spatter styles also release refract particles as frame passes 0.15, and the
 * final spatter also at 0.1. Draw sets stretch, tint and fade for each style.
 */
using System;
using Common;
using ProjectMage.texturesheet;
namespace ProjectMage.particles.particles.hit
{
    public class RiposteGore : BaseParticle
    {
        public const int AUX_SPATTER = 0;

        public const int AUX_REFRACT_SPATTER = 1;

        public const int AUX_DRIP = 2;

        public const int AUX_WOUND = 3;

        public const int AUX_HAZE = 4;

        public const int AUX_SPARKLE = 5;

        public const int AUX_FINAL_SPATTER = 6;

        public const int AUX_REFRACT_FINAL_SPATTER = 7;

        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            // Flags is reset to sprite 0. Only aux values 0 to 7 replace it below.
            p.flags = 0;
            p.aux = aux;
            p.owner = owner;
            p.frame = hv.GetRandomFloat(0.15f, 0.3f);
            p.rotation = rotation;
            switch (p.aux)
            {
                case 0:
                case 1:
                case 6:
                case 7:
                    // Spatters start 0.075 seconds ahead along their velocity and use sprites 31
                    // to 33.
                    p.loc += p.traj * 0.075f;
                    p.frame = hv.GetRandomFloat(0.2f, 0.3f);
                    p.flags = hv.GetRandomIntIncl(31, 33);
                    break;
                case 2:
                    p.flags = hv.GetRandomIntIncl(17, 20);
                    break;
                case 3:
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    p.rDir = hv.GetRandomFloat(-1f, 1f);
                    p.frame = hv.GetRandomFloat(0.15f, 0.2f);
                    break;
                case 4:
                    p.frame = 1f;
                    p.rDir = hv.GetRandomFloat(-0.5f, 0.5f);
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    break;
                case 5:
                    p.frame = 1f;
                    p.flags = hv.GetRandomIntIncl(113, 115);
                    break;
            }

            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            float frame = p.frame;
            p.loc += p.traj * frameTime;
            base.Update(p, frameTime);
            // If base.Update has ended the particle, the style effects are skipped.
            if (!p.exists)
            {
                return;
            }

            switch (p.aux)
            {
                case 5:
                    // Drag is applied each time frame crosses a 1/30 step, not on every update, so
                    // the slowing follows the particle's life rather than the frame rate. Sparkle
                    // keeps 80% of its speed per step.
                    if ((int)(frame * 30f) != (int)(p.frame * 30f))
                    {
                        p.traj *= 0.8f;
                    }

                    p.traj.Y += 400f * frameTime;
                    p.rotation += p.rDir * frameTime;
                    break;
                case 4:
                    if ((int)(frame * 30f) != (int)(p.frame * 30f))
                    {
                        p.traj *= 0.9f;
                    }

                    p.traj.Y += 100f * frameTime;
                    p.rotation += p.rDir * frameTime;
                    break;
                case 0:
                case 1:
                case 6:
                case 7:
                    if ((int)(frame * 30f) != (int)(p.frame * 30f))
                    {
                        p.traj *= 0.7f;
                    }

                    p.traj.Y += 300f * frameTime;
                    if (p.aux == 6)
                    {
                        // The final spatter releases extra refract particles with aux 4 at frame
                        // 0.15 and at 0.1. Every spatter style releases one with aux 5 at 0.15.
                        if ((frame > 0.15f && p.frame <= 0.15f) || (frame > 0.1f && p.frame <= 0.1f))
                        {
                            ParticleManager.AddRefractParticle(78, p.loc + hv.GetRandomVec2(-50f, 50f, -50f, 50f), p.traj * hv.GetRandomFloat(0.25f, 1.4f), 0f, p.rotation, 0, 4, p.owner);
                        }
                    }

                    if (frame > 0.15f && p.frame <= 0.15f)
                    {
                        ParticleManager.AddRefractParticle(78, p.loc + hv.GetRandomVec2(-50f, 50f, -50f, 50f), p.traj * hv.GetRandomFloat(0.25f, 2f), 0f, p.rotation, 0, 5, p.owner);
                    }

                    break;
                case 3:
                    p.rotation += p.rDir * frameTime;
                    break;
                case 2:
                    p.traj.Y += 500f * frameTime;
                    break;
            }
        }

        public override void Draw(Particle p, float brite)
        {
            float num = 0f;
            float num2 = 0f;
            float num3 = 0f;
            float num4 = 1f;
            float num5 = 1f;
            float num6 = 1f;
            float num7 = 1f;
            switch (p.aux)
            {
                case 0:
                case 6:
                    // Spatter width grows with speed. A speed of 1000 gives a width of 0.8.
                    num4 = 0.3f + p.traj.Length() * 0.0005f;
                    num5 = 0.3f;
                    break;
                case 1:
                    num4 = 0.3f + p.traj.Length() * 0.0005f;
                    num5 = 0.3f;
                    // The refract spatters tint from frame, so they dim as frame falls. The final
                    // variant uses twice the first channel.
                    num = p.frame * 1f;
                    num3 = p.frame * 10f;
                    break;
                case 7:
                    num4 = 0.3f + p.traj.Length() * 0.0005f;
                    num5 = 0.3f;
                    num = p.frame * 2f;
                    num3 = p.frame * 10f;
                    break;
                case 2:
                    // A drip is always drawn vertical. It widens as frame falls, and the fourth
                    // value is frame*20.
                    p.rotation = (float)Math.PI / 2f;
                    num4 = (0.2f - p.frame) * 2f;
                    num5 = 0.2f;
                    num6 = p.frame * 20f;
                    break;
                case 3:
                    // A wound grows as frame falls. At frame 0.2 its scale is 0.2.
                    num7 = (0.3f - p.frame) * 2f;
                    break;
                case 4:
                    num5 = 0.5f;
                    // Haze fades in over the first quarter of its life and then out. Frame 0.875
                    // gives 0.5, and frame 0.375 also gives 0.5.
                    if (p.frame > 0.75f)
                    {
                        num6 = (1f - p.frame) * 4f;
                    }
                    else
                    {
                        num6 = p.frame / 0.75f;
                    }

                    num3 = 1f;
                    num7 = num7 * 1.5f + (1f - p.frame) * 0.5f;
                    break;
                case 5:
                    // Sparkle uses the same shape as haze, with the fade-in over the first tenth
                    // of its life.
                    if (p.frame > 0.9f)
                    {
                        num6 = (1f - p.frame) * 10f;
                    }
                    else
                    {
                        num6 = p.frame / 0.9f;
                    }

                    num7 = 0.65f;
                    num = 0.2f;
                    num3 = 0.4f;
                    break;
            }

            Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), p.flags, ScrollManager.cannedDepth[0] * new Vector2(num4, num5) * num7, p.rotation, num, num2, num3, num6, 0.65005f);
        }
    }
}
