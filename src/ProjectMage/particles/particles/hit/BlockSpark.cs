/*
 * Spawns and animates the sparks shown when a hit is blocked, parried or breaks a guard, with aux
 * selecting one of four looks. Init sets the sprite, lifetime, spin and scatter for each look.
 * Update applies gravity or spin, moves the particle along its trajectory and, after base.Update,
 * damps sparks on fixed 1/30 steps of frame. Draw takes stretch, tint and fade from the same aux
 * value. Frame is both the remaining life and the clock those fixed steps are read from.
 */
using System;

using Common;
using ProjectMage.player;
using ProjectMage.character;
using ProjectMage.texturesheet;

namespace ProjectMage.particles.particles.hit
{
    public class BlockSpark : BaseParticle
    {
        /// <summary>
        /// Spark and break share their physics and differ only in colour; parry and mid-parry share
        /// everything but colour and fade.
        /// </summary>
        public const int AUX_SPARK = 0, AUX_PARRY = 1, AUX_MID_PARRY = 2, AUX_BREAK = 3;
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            // Sparks start with a frame of 0.3–0.4; the parry looks replace it with 0.2–0.3 below.
            p.frame = hv.GetRandomFloat(0.3f, 0.4f);
            // Draw uses p.flags as the sprite id, and Init sets it here rather than taking it from
            // the flags argument.
            p.flags = 0;
            p.aux = aux;
            switch (p.aux)
            {
                case AUX_SPARK: 
                    p.flags = 0;
                    break;
                case AUX_BREAK:
                    p.flags = 0;
                    break;
                case AUX_PARRY:
                    // Parry looks use sprite 94 turned half a turn, spin at up to 5 rad/s either
                    // way and scatter the trajectory by up to 50 on each axis.
                    p.flags = 94;
                    p.rotation += (float)Math.PI;
                    p.frame = hv.GetRandomFloat(0.2f, 0.3f);
                    p.rDir = hv.GetRandomFloat(-5, 5);
                    p.traj += hv.GetRandomVec2(-1, 1, -1, 1) * new Vector2(50, 50);
                    p.size = hv.GetRandomFloat(0.2f, 0.3f);
                    break;
                case AUX_MID_PARRY:
                    p.flags = 94;
                    p.rotation += (float)Math.PI;
                    p.frame = hv.GetRandomFloat(0.2f, 0.3f);
                    p.rDir = hv.GetRandomFloat(-5, 5);
                    p.traj += hv.GetRandomVec2(-1, 1, -1, 1) * new Vector2(50, 50);
                    p.size = hv.GetRandomFloat(0.2f, 0.3f);
                    break;
            }
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }
        public override void Update(Particle p, float frameTime)
        {
            float oldFrame = p.frame;

            switch (p.aux)
            {
                case AUX_SPARK:
                    // Gravity of 500 units/s² pulls sparks down before the position step.
                    p.traj.Y += frameTime * 500;
                    break;
                case AUX_BREAK:
                    p.traj.Y += frameTime * 500;
                    break;
                case AUX_MID_PARRY:
                case AUX_PARRY:
                    p.rotation += p.rDir * frameTime;
                    break;
            }
            // Position is integrated from the trajectory after gravity or spin has been applied.
            p.loc += p.traj * frameTime;
            base.Update(p, frameTime);
            if (p.exists)
            {
                switch (p.aux)
                {

                    case AUX_SPARK:
                        // This fires once each time frame crosses a multiple of 1/30: going from
                        // 0.35 to 0.33 gives 10 vs 9. Damping therefore runs at a fixed rate
                        // whatever the frame time. Speed drops to 60% and the spark turns to face
                        // its new direction.
                        if ((int)(oldFrame * 30) != (int)(p.frame * 30))
                        {
                            p.traj *= 0.6f;
                            p.rotation = Trig.GetAngle(p.traj, new Vector2());
                        }
                        break;
                    case AUX_BREAK:
                        if ((int)(oldFrame * 30) != (int)(p.frame * 30))
                        {
                            p.traj *= 0.6f;
                            p.rotation = Trig.GetAngle(p.traj, new Vector2());
                        }
                        break;
                    case AUX_MID_PARRY:
                    case AUX_PARRY:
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
            float b = 1.0f;
            float alpha = 1.0f;

            alpha = p.frame;

            switch (p.aux)
            {
                case AUX_SPARK:
                    // Sparks stretch along their motion: at speed 400 the x scale is 0.4 against a
                    // fixed y of 0.1, so they shrink to dots as damping slows them.
                    scalex = p.traj.Length() * 0.001f;
                    scaley = 0.1f;
                    g = 0.4f;
                    r = 0.2f;
                    // An alpha of frame*5 stays above 1 until frame falls below 0.2.
                    alpha = p.frame * 5;
                    break;
                case AUX_BREAK:
                    scalex = p.traj.Length() * 0.001f;
                    scaley = 0.1f;
                    r = 1;
                    g = 0.7f;
                    b= 0.5f;
                    alpha = p.frame * 5;
                    break;
                case AUX_PARRY:
                    r = 0.2f;
                    g = 0.7f;
                    alpha = p.frame * 5;
                    // Parry rings grow as they fade: at frame 0.3 the scale equals size, and at
                    // 0.1 it is size + 0.2.
                    scale = p.size + (0.3f - p.frame);
                    break;
                case AUX_MID_PARRY:
                    r = 0.7f;
                    g = 0.2f;
                    alpha = p.frame * 2;
                    scale = p.size + (0.3f - p.frame);
                    break;
            }
            // The sprite id comes from p.flags, so sparks draw sprite 0 and parries sprite 94.
            // Scale combines stretch, size and the shared depth factor.
            Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc), p.flags, ScrollManager.cannedDepth[0] * new Vector2(scalex, scaley) * scale, p.rotation, r, g, b, alpha);
        }
    }
}
