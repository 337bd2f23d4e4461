/*
 * Particle effects for death and revival, built from the shared Particle fields, with p.frame used
 * as a clock that Update moves and Draw turns into scale and alpha. ReviveFeather is the central
 * piece: when its frame drops from 3 to below 3 it bursts into sixteen fast blast shards, and as
 * it goes on it keeps shedding sparkles and small feathers. It spawns all of these as
 * ReviveFeatherBit particles through ParticleManager.AddAdditiveParticle, passing the role as aux
 * and its own owner. DyingNegative and DyingWisp are self-contained dying puffs. In every class
 * p.flags is the image index handed to the sprite sheet's Draw.
 */
using System;
using Common;
using ProjectMage.texturesheet;
using ProjectMage.gamestate;
using ProjectMage.sfx;
using ProjectMage.character;


namespace ProjectMage.particles.particles.dying
{
    /// <summary>
    /// One particle class that plays three roles chosen by aux: a falling feather, a sparkle and a
    /// stretched blast shard. Each role has its own image range, start frame and size envelope.
    /// </summary>
    public class ReviveFeatherBit : BaseParticle
    {
        /// <summary>
        /// Values for p.aux. ReviveFeather passes AUX_SPARKLE and AUX_FEATHER for its trail and
        /// AUX_BLAST for its burst.
        /// </summary>
        public const int AUX_FEATHER = 0;
        public const int AUX_SPARKLE = 1;
        public const int AUX_BLAST = 2;

        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            // The spin range of -1 to 2 leans toward positive spin. Blast shards reset it to 0 so
            // they keep the launch angle that ReviveFeather gives them as rotation.
            p.rDir = hv.GetRandomFloat(-1f, 2f);
            p.aux = aux;
            switch (p.aux)
            {
                case AUX_FEATHER:
                    p.flags = hv.GetRandomIntIncl(85, 87);
                    p.frame = .5f;
                    break;
                case AUX_SPARKLE:
                    p.flags = 0;
                    p.frame = .5f;
                    break;
                case AUX_BLAST:
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    p.frame = hv.GetRandomFloat(.2f, .3f);
                    p.rDir = 0f;
                    break;
            }
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }
        public override void Update(Particle p, float frameTime)
        {
            // Saved before base.Update so blast shards can detect when frame crosses a multiple of
            // 1/15.
            float oldFrame = p.frame;

            p.rotation += p.rDir * frameTime;

            base.Update(p, frameTime);

            switch (p.aux)
            {
                case AUX_FEATHER:
                    // Feathers accelerate toward positive Y, which is downward, at 300 per unit of
                    // frameTime.
                    p.traj.Y += frameTime * 300f;
                    break;
                case AUX_BLAST:
                    // Halves the shard's speed each time frame crosses a multiple of 1/15. For
                    // example, frame 0.27 gives (int)4.05 = 4 and 0.26 gives (int)3.9 = 3, so that
                    // step halves traj. Shards start between 0.2 and 0.3, so they brake in steps.
                    if ((int)(oldFrame * 15) != (int)(p.frame * 15))
                    {
                        p.traj *= .5f;
                    }
                    if (p.frame < .3f)
                    {
                    //gravity
                        p.traj.Y += frameTime * 300f;
                    }
                    break;
            }
        }
        public override void Draw(Particle p, float brite)
        {
            float r = 1f;
            float g = 1f;
            float b = 1f;
            // The default alpha is frame, but each role below replaces it with frame * 5.
            float alpha = p.frame;
            float sizeX = 1f;
            float sizeY = 1f;
            float normCoeff = 1f;

            switch (p.aux)
            {
                case AUX_SPARKLE:
                    // Sparkle size rises and then falls. It starts from (0.5 - frame) and is
                    // scaled by frame/0.25 below 0.25: frame 0.5 gives 0, frame 0.25 gives 0.25,
                    // and frame 0.1 gives 0.4 * 0.4 = 0.16, all before the final 0.25 factor.
                    normCoeff = .5f - p.frame;
                    if (p.frame < .25f)
                    {
                        normCoeff *= p.frame / .25f;
                    }
                    b = .8f;
                    normCoeff *= .25f;
                    alpha = p.frame * 5f;
                    break;

                case AUX_FEATHER:
                    if (p.frame > .4f)
                    {
                        // Feathers grow in over their first 0.1 of frame. (0.5 - frame) * 10 is 0
                        // at 0.5 and 1 at 0.4, and the coefficient stays 1 after that.
                        normCoeff = (.5f - p.frame) * 10f;
                    }
                    alpha = p.frame * 5f;
                    normCoeff *= .2f;
                    break;
                case AUX_BLAST:
                    // The shard is four times wider than tall. Because its rDir is 0, the long
                    // axis stays on the launch angle.
                    sizeX = 4f;
                    alpha = p.frame * 5f;
                    normCoeff *= .3f;
                    break;

            }
            // Size is the unit vector times the role's coefficient times
            // ScrollManager.cannedDepth[0]; p.size plays no part in it.
            Textures.tex[ParticleManager.spritesTexIdx].Draw(Common.ScrollManager.GetScreenLoc(p.loc, 0), p.flags,
                new Vector2(sizeX , sizeY) * normCoeff * Common.ScrollManager.cannedDepth[0], p.rotation, r, g, b, alpha);
        }
    }

    /// <summary>
    /// Central feather that ages from frame 3, fires the blast burst once and sheds trail bits as
    /// it goes.
    /// </summary>
    public class ReviveFeather : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.rDir = hv.GetRandomFloat(-1f, 2f);
            p.aux = aux;
            p.flags = 0;
            // Starting at exactly 3 means the burst check in Update fires on the first update that
            // lowers frame.
            p.frame = 3f;
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }
        public override void Update(Particle p, float frameTime)
        {
            p.rotation += p.rDir * frameTime;
            float oldFrame = p.frame;
            base.Update(p, frameTime);
            // Crossing from 3 or above to below 3 triggers the burst: 16 blast bits at random
            // angles with speeds of 1500 to 2000. Each bit gets its angle as rotation, so its
            // stretched sprite lines up with its path.
            if (oldFrame >= 3f && p.frame < 3f)
            {
                for (int i = 0; i < 16; i++)
                {
                    float angle = hv.GetRandomFloat(0f, MathHelper.TwoPi);
                    ParticleManager.AddAdditiveParticle(64, p.loc, new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * hv.GetRandomFloat(1500f, 2000f), 1f, angle, -1, ReviveFeatherBit.AUX_BLAST, p.owner);
                }
            }
            // Each time frame crosses a multiple of 1/15, one sparkle and one feather bit spawn.
            // Each gets a random offset of up to 100 on each axis and a random velocity of up to
            // 100 per axis.
            if ((int)(oldFrame * 15) != (int)(p.frame * 15))
            {
                ParticleManager.AddAdditiveParticle(64, p.loc + hv.GetRandomVec2(-1f, 1f, -1f, 1f) * 100f, hv.GetRandomVec2(-1f, 1f, -1f, 1f) * 100f, 1f, 0f, -1, ReviveFeatherBit.AUX_SPARKLE, p.owner);
                ParticleManager.AddAdditiveParticle(64, p.loc + hv.GetRandomVec2(-1f, 1f, -1f, 1f) * 100f, hv.GetRandomVec2(-1f, 1f, -1f, 1f) * 100f, 1f, 0f, -1, ReviveFeatherBit.AUX_FEATHER, p.owner);
            }

        }
        public override void Draw(Particle p, float brite)
        {
            float r = 1f;
            float g = 1f;
            float b = 1f;
            // Alpha is frame/3 with a fade-in over the first 0.2 of frame. At frame 2.9 it is
            // 0.967 * 0.5 = 0.48, and at 2.8 it reaches 0.93. The drawn alpha is then quartered.
            float alpha = p.frame / 3f;
            float sizeX = 1f;
            float sizeY = 1f;
            float normCoeff = 1f;
            if (p.frame > 2.8f)
            {
                alpha *= (3f - p.frame) * (5f);
            }

            Textures.tex[ParticleManager.spritesTexIdx].Draw(Common.ScrollManager.GetScreenLoc(p.loc, 0), p.flags,
                new Vector2(sizeX, sizeY) * normCoeff * Common.ScrollManager.cannedDepth[0], p.rotation, r, g, b, alpha*.25f);
        }
    }



    /// <summary>
    /// Dying puff whose aux picks the tint and alpha. AUX_ADD has no case, so it uses the default
    /// white with alpha frame * 0.25.
    /// </summary>
    public class DyingNegative : BaseParticle
    {

        public const int AUX_DESAT = 0;
        public const int AUX_SUB = 1;
        public const int AUX_ADD = 2;
        public const int AUX_REFRACT = 3;

        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.traj = traj;
            // Ignores the rotation argument and uses a random start angle. The flags argument is
            // likewise replaced by an image index from GetRandomInt(9, 17).
            p.rotation = hv.GetRandomFloat(0f, MathHelper.TwoPi);
            p.flags = hv.GetRandomInt(9, 17);
            p.aux = aux;
            p.owner = owner;
            // The start frame, between 0.6 and 1.5, sets both the life span and the brightness.
            p.frame = hv.GetRandomFloat(.6f, 1.5f);
            p.rDir = hv.GetRandomFloat(-1f, 1f) * 2f;
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            p.rotation += p.rDir * frameTime;

            // While frame is above 0.5 the puff runs two movement steps per call, so it travels
            // and ages twice as fast early on. Steps is fixed before the loop, so a call that
            // crosses 0.5 still takes both steps.
            int steps = p.frame > .5f ? 2 : 1;
            for (int i = 0; i < steps; i++)
            {
                float lastFrame = p.frame;

                p.loc += p.traj * frameTime;

                p.frame -= frameTime;
                // Each crossing of a multiple of 0.2 halves the speed and cuts the spin to 75%.
                // For example, with frame 1.02 and frameTime 0.05 the first step reaches 0.97;
                // (int)5.1 = 5 differs from (int)4.85 = 4, so the puff brakes.
                if ((int)(lastFrame * 5) != (int)(p.frame * 5))
                {
                    p.traj *= .5f;
                    p.rDir *= .75f;
                }
            }

            // Checked after all steps, so frame can go below zero within one call before the puff
            // is removed.
            if (p.frame <= 0f)
            {
                p.exists = false;
            }
        }
        public override void Draw(Particle p, float brite)
        {
            float r = 1f;
            float g = 1f;
            float b = 1f;
            float alpha = p.frame * .25f;
            switch (p.aux)
            {
                case AUX_SUB:
                    g = .95f;
                    b = .9f;
                    break;
                case AUX_DESAT:
                    r = 0f;
                    g = 0f;
                    alpha = p.frame * 3f;
                    // DESAT keeps only blue and caps alpha at 0.5. REFRACT keeps only green with
                    // no cap, so its frame * 3 can exceed 1 early in life.
                    if (alpha > .5f)
                    {
                        alpha = .5f;
                    }
                    break;
                case AUX_REFRACT:
                    r = 0f;
                    b = 0f;
                    alpha = p.frame * 3f;
                    break;
            }

            // Unlike the revive bits, this draw scales by p.size.
            Textures.tex[ParticleManager.spritesTexIdx].Draw(Common.ScrollManager.GetScreenLoc(p.loc, 0), p.flags,
                new Vector2(1f, 1f) * Common.ScrollManager.cannedDepth[0] * p.size, p.rotation, r, g, b, alpha);
            base.Draw(p, brite);
        }
    }

    /// <summary>
    /// Black puff drawn as a streak that grows taller and thinner and slides downward as frame
    /// falls from its starting 0.5.
    /// </summary>
    public class DyingWisp : BaseParticle
    {

        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = 0f;
            p.flags = hv.GetRandomInt(9, 17);
            p.owner = owner;
            p.frame = .5f;
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            base.Update(p, frameTime);
        }

        public override void Draw(Particle p, float brite)
        {
            float scalex = 1f;
            float scaley = 1f;

            // With d = 0.5 - frame, height is 1 + 12d and width is 1 - 1.95d. At frame 0.25 that
            // is 4 by 0.51, and at frame 0 it is 7 by 0.025. The draw point also moves down by
            // 100d, up to 50, and alpha is frame * 8.
            scaley += (.5f - p.frame) * 12f;
            scalex -= (.5f - p.frame) * 1.95f;

            Textures.tex[ParticleManager.spritesTexIdx].Draw(Common.ScrollManager.GetScreenLoc(p.loc + new Vector2(0f, (.5f - p.frame) * 100f), 0), p.flags,
                new Vector2(scalex, scaley) * Common.ScrollManager.cannedDepth[0] * p.size, p.rotation, 0f, 0f , 0f, p.frame * 8f);

            base.Draw(p, brite);
        }
    }
}
