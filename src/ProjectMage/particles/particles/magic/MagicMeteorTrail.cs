/*
 * Drives short-lived debris and streak particles whose behaviour is chosen by aux. Init gives each
 * aux its own lifetime, sprite index (stored in flags, which Draw passes as the sprite), spin
 * rate, size and sometimes speed. Update, after base.Update, adds spin, lowers traj.Y or damps
 * velocity on 1/30 steps of the frame. Draw renders the chosen sprite scaled by size and screen
 * depth, with the frame feeding its eighth argument. GetList puts every one of them in FORE_ADD.
 */
using Common;
using ProjectMage.texturesheet;

namespace ProjectMage.particles.particles.magic
{
    public class MagicMeteorTrail : BaseParticle
    {
        /// <summary>
        /// Every handled aux overwrites the caller's flags with a sprite index, while base.Init
        /// still receives the original arguments.
        /// </summary>
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.flags = flags;
            p.aux = aux;
            p.size = size;
            p.rotation = rotation;
            p.owner = owner;
            p.frame = 1f;
                    
            switch (p.aux)
            {
                // The incoming flags picks the variant. A value of 0 gives sprites 31–33 with a
                // slow spin within ±0.1. Anything else gives sprites 9–16 spinning within ±4 and a
                // life 0.2 shorter: 0.3–0.4 instead of 0.5–0.6.
                case 45:
                    p.frame = hv.GetRandomFloat(.5f, .6f);
                    if (p.flags == 0)
                    {
                        p.flags = hv.GetRandomIntIncl(31, 33);
                        p.rDir = hv.GetRandomFloat(-.1f, .1f);
                    }
                    else
                    {
                        p.flags = hv.GetRandomIntIncl(9, 16);
                        p.rDir = hv.GetRandomFloat(-4f, 4f);
                        p.frame -= .2f;
                    }
                    break;
                case 12:
                    p.frame = 2f;
                    p.rotation = hv.GetRandomFloat(-1, 1);
                    p.size = hv.GetRandomFloat(.75f, 1.25f);
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    break;
                case 33:
                    p.frame = .5f;
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    p.rDir = hv.GetRandomFloat(-1, 1);
                    p.size = hv.GetRandomFloat(.5f, 1f);
                    break;
                // Set up like aux 33 but with a 0.4–0.6 life and a tripled starting velocity.
                case 17:
                    p.frame = hv.GetRandomFloat(.4f, .6f);
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    p.rDir = hv.GetRandomFloat(-1, 1);
                    p.size = hv.GetRandomFloat(.5f, 1f);
                    p.traj *= 3;
                    break;
                case 1:
                    p.flags = hv.GetRandomIntIncl(1, 4);
                    p.rDir = hv.GetRandomFloat(-1f, 1);
                    p.frame = hv.GetRandomFloat(.3f, .6f);
                    break;
                // Rotation comes from the angle of traj, so the streak points along its motion;
                // Draw then stretches it lengthwise by frame.
                case 35:
                    p.flags = hv.GetRandomIntIncl(27, 30);
                    p.frame = .5f;
                    p.rotation = Trig.GetAngle(p.traj, new Vector2());
                    p.size = hv.GetRandomFloat(.25f, .4f);
                    break;
                default:
                    break;
            }

            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        /// <summary>
        /// pFrame is saved before base.Update so the 1/30 tests fire once per step of frame*30,
        /// e.g. frame 0.5 to 0.48 changes 15 to 14.
        /// </summary>
        public override void Update(Particle p, float frameTime)
        {
            Vector2 loc = p.loc;
            float pFrame = p.frame;
            base.Update(p, frameTime);

            if (p.exists == true)
            {
                switch (p.aux)
                {
                    case 45:
                        p.rotation += p.rDir * frameTime;
                        
                        // Each 1/30 step keeps 70% of the velocity, so after three steps a speed
                        // of 100 drops to about 34.
                        if ((int)(p.frame * 30) != (int)(pFrame * 30))
                        {
                            p.traj *= .7f;
                        }
                        break;
                    case 12:
                        p.rotation += p.rDir * frameTime;
                        break;
                    case 33:
                        // traj.Y drops by 300 per unit of frameTime, and both velocity and spin
                        // damp by 0.7 on each 1/30 step. When frame passes 0.45, about 0.05 into
                        // its 0.5 life, a one-time kick of up to 500 per axis is added.
                        p.traj.Y -= frameTime * 300;

                        if ((int)(p.frame * 30) != (int)(pFrame * 30))
                        {
                            p.traj *= .7f;
                            p.rDir *= .7f;
                        }

                        p.rotation += p.rDir * frameTime;
                        if (pFrame > .45f && p.frame <= .45f)
                        {
                            p.traj += hv.GetRandomVec2(-1f, 1f, -1f, 1f) * 500;
                        }
                        break;
                    case 17:
                        p.traj.Y -= frameTime * 300;
                        p.rotation += p.rDir * frameTime;
                        if ((int)(p.frame * 30) != (int)(pFrame * 30))
                        {
                            p.traj *= .7f;
                        }
                        break;
                    case 1:
                        p.rotation += p.rDir * frameTime;
                        // Spin continues and traj.Y falls by 100 per unit of frameTime, with no
                        // damping.
                        p.traj.Y -= frameTime * 100;
                        break;
                    case 35:
                        if ((int)(p.frame * 30) != (int)(pFrame * 30))
                        {
                            p.traj *= .7f;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        public override int GetList(int elem)
        {
            // Returns FORE_ADD whatever elem is.
            return ParticleManager.FORE_ADD;
        }

        public override void Draw(Particle p, float brite)
        {
            switch (p.aux)
            {
                case 45:
                    // Sprites 31–33 draw as thin 0.6 by 0.1 streaks, while sprites 9–16 from the
                    // nonzero-flags variant draw at 0.6 by 0.6.
                    float sx = .6f;
                    float sy = .1f;
                    if (p.flags >= 9 && p.flags <= 16) { sy = .6f; }
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(
                        ScrollManager.GetScreenLoc(p.loc, 0),
                        p.flags,
                        ScrollManager.cannedDepth[0] * new Vector2(sx, sy) * p.size,
                        p.rotation,
                        1,
                        1,
                        .4f,
                        p.frame * 2f,
                        .65005f);
                    break;
                case 12:
                    // The draw location is shifted up to 2 per axis on each draw.
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(
                        ScrollManager.GetScreenLoc(p.loc + hv.GetRandomVec2(-2f, 2f, -2f, 2f), 0),
                        p.flags,
                        ScrollManager.cannedDepth[0] * new Vector2(1, 1) * p.size,
                        p.rotation,
                        .2f,
                        1,
                        .2f,
                        p.frame * 2f,
                        .65005f);
                    break;
                case 33:
                    Vector2 screenLoc = ScrollManager.GetScreenLoc(p.loc, 0);
                    float screenScale = ScrollManager.cannedDepth[0];
                    // Scale grows as frame falls, through (2 - frame), so a 0.5 life widens from
                    // 1.5 to 2 times size.
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(
                        screenLoc,
                        p.flags,
                        (2 - p.frame) * screenScale * p.size * new Vector2(1, .5f),
                        p.rotation,
                        .6f,
                        .6f,
                        .95f,
                        p.frame * 1.9f,
                        .65005f);

                    // Only while frame is above 0.45, the first 0.05 of the life, two extra layers
                    // draw: a wide sprite 0 and one of sprites 43–45. The eighth argument, (frame
                    // - 0.45)*15, runs from 0.75 at frame 0.5 down to 0.
                    if (p.frame > .45f)
                    {
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(
                            screenLoc,
                            0,
                            (2 - p.frame) * screenScale * p.size * new Vector2(2, .5f),
                            p.rotation,
                            .6f,
                            .6f,
                            .95f,
                            (p.frame - .45f) * 3.0f,
                            .65005f);
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(
                            screenLoc,
                            hv.GetRandomIntIncl(43, 45),
                            screenScale * .5f * new Vector2(1, 1),
                            p.rotation,
                            .6f,
                            .6f,
                            .95f,
                            (p.frame - .45f) * 15.0f,
                            .65005f);
                    }
                    
                    break;
                case 17:
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(
                        ScrollManager.GetScreenLoc(p.loc, 0),
                        p.flags,
                        (2 - p.frame) * ScrollManager.cannedDepth[0] * p.size * new Vector2(1, .5f),
                        p.rotation,
                        .6f,
                        .6f,
                        .95f,
                        p.frame * 1.9f,
                        .65005f);
                    break;
                case 1:
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(
                        ScrollManager.GetScreenLoc(p.loc, 0),
                        p.flags,
                        ScrollManager.cannedDepth[0] * new Vector2(1.5f, 1) * p.size,
                        p.rotation,
                        1,
                        .8f,
                        .6f,
                        p.frame * 2f,
                        .65005f);
                    break;
                case 35:
                    // Length 1 + frame*3 goes from 2.5 at frame 0.5 to 1 at frame 0, and the same
                    // frame term also drives the eighth argument.
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(
                        ScrollManager.GetScreenLoc(p.loc, 0),
                        p.flags,
                        ScrollManager.cannedDepth[0] * new Vector2(1f + p.frame * 3, 1) * p.size,
                        p.rotation,
                        1,
                        .8f,
                        .6f,
                        p.frame * 3,
                        .65005f);
                    break;
                default:
                    break;
            }
        }
    }
}
