/*
 * Animates the trail particles left behind by an orbiting search item, with aux naming the item so
 * each kind gets its own sprites, motion and fade. Init overrides sprite, size, life and spin per
 * kind. Update passes half the frame time to base.Update, then adds rising, falling or jittering
 * motion. Draw shapes alpha as a short rise and fall over the life, and flags holds the sprite id
 * throughout.
 */
using System;

using Common;
using ProjectMage.player;
using ProjectMage.character;
using ProjectMage.texturesheet;

namespace ProjectMage.particles.particles.items
{
    public class QuickplaySearchTrail : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.aux = aux;
            p.frame = 0.5f;
            p.flags = flags;
            p.owner = owner;
            switch (p.aux)
            {
                case QuickplaySearchParticle.AUX_HOST_CANDLE:
                case QuickplaySearchParticle.AUX_JOIN_CANDLE:
                case QuickplaySearchParticle.AUX_BLUE_CANDLE:
                case QuickplaySearchParticle.AUX_GREEN_CANDLE:
                case QuickplaySearchParticle.AUX_GRAY_CANDLE:
                case QuickplaySearchParticle.AUX_INVASION_CANDLE:
                    // Candle embers use sprites 9–12 at size 0.3. With probability 0.3 they switch
                    // to spark sprites 120–123. For the blue candle they switch instead to sprite
                    // 88, placed up to 100 units sideways and 50–70 units lower, at half to full
                    // size.
                    p.flags = hv.GetRandomIntIncl(9, 12);
                    p.size = 0.3f;
                    if (hv.CoinToss(0.3f))
                    {
                        p.flags = hv.GetRandomIntIncl(120, 123);
                        if (p.aux == QuickplaySearchParticle.AUX_BLUE_CANDLE)
                        {
                            p.flags = 88;
                            p.loc += hv.GetRandomVec2(-100, 100, 50, 70);
                            p.size *= hv.GetRandomFloat(0.5f, 1.0f);
                        }
                    }
                    p.rDir = hv.GetRandomFloat(-2, 2);
                    // Candle pieces live 0.2 and start within 10 units of a point 20 units above
                    // the spawn point.
                    p.frame = 0.2f;
                    p.loc += hv.GetRandomVec2(-1, 1, -1, 1) * 10.0f + new Vector2(0, -20);
                    break;
                case QuickplaySearchParticle.AUX_SHROUD_PAGE:
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    p.rDir = hv.GetRandomFloat(-2, 2);
                    p.size = hv.GetRandomFloat(0.01f, 0.5f);
                    // Page scraps hang near a quarter turn, within ±0.5 rad.
                    p.rotation = (float)Math.PI * 0.5f + hv.GetRandomFloat(-0.5f, 0.5f);
                    p.rDir = hv.GetRandomFloat(-1, 1);
                    p.frame = 0.4f;
                    break;
                case QuickplaySearchParticle.AUX_CHAOS_TEETH:
                    p.flags = hv.GetRandomIntIncl(113, 115);
                    if (hv.CoinToss(0.3f))
                    {
                        p.flags = hv.GetRandomIntIncl(120, 123);
                    }
                    p.size = hv.GetRandomFloat(0.01f, 0.3f);
                    p.rotation = (float)Math.PI * 0.5f + hv.GetRandomFloat(-0.5f, 0.5f);
                    p.rDir = hv.GetRandomFloat(-1, 1);
                    p.frame = 0.4f;
                    // Teeth pieces start lower by ten times their size, so at most 3 units lower.
                    p.loc.Y += p.size * 10;
                    break;
            }
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }
        public override void Update(Particle p, float frameTime)
        {
            float oldFrame = p.frame;

            p.rotation += p.rDir * frameTime;
            // base.Update receives only half the frame time for every trail kind.
            base.Update(p, frameTime * 0.5f);
            if (p.exists)
            {
                switch (p.aux)
                {
                    case QuickplaySearchParticle.AUX_BLUE_CANDLE:
                        // The blue candle's sprite 88 drifts up at 100 units/s while frame is
                        // above 0.1.
                        if (p.flags == 88 && p.frame > 0.1f)
                        {
                            p.loc.Y -= 100 * frameTime;
                        }
                        break;
                    case QuickplaySearchParticle.AUX_SHROUD_PAGE:
                        p.traj.Y += 300 * frameTime;
                        break;
                    case QuickplaySearchParticle.AUX_CHAOS_TEETH:
                        if (p.flags >= 120 && p.flags <= 123)
                        {
                            // Teeth sparks jump to a new random velocity of up to 800 per axis at
                            // each 1/20 step; other teeth pieces fall at 400 units/s².
                            if ((int)(p.frame * 20) != (int)(oldFrame * 20))
                            {
                                p.traj = hv.GetRandomVec2(-1, 1, -1, 1) * 800;
                            }
                        }
                        else
                        {
                            p.traj.Y += 400 * frameTime;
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
            float b = 1.0f;
            float a = 1.0f;
            int id = p.flags;

            a = p.frame;
            switch (p.aux)
            {
                case QuickplaySearchParticle.AUX_CHAOS_TEETH:
                    // Teeth fade in and out around frame 0.2. Alpha is frame below 0.2 and 0.4 −
                    // frame above, then doubled, so it peaks at 0.4.
                    a = p.frame;
                    if (p.frame > 0.2f)
                    {
                        a = 0.4f - p.frame;
                    }
                    a *= 2;
                    b= 0; g = 1; r= 0;
                    // Teeth sparks are drawn white, smaller and five times brighter. Other teeth
                    // pieces are green, and below frame 0.2 their y scale shrinks toward zero: 0.5
                    // at frame 0.1.
                    if (p.flags >= 120 && p.flags <= 123)
                    {
                        scale *= 0.8f;
                        a *= 5;
                        b = 1; r= 1;
                    }
                    else if (p.frame < 0.2f)
                    {
                        scaley = p.frame * 5;
                    }
                    break;
                case QuickplaySearchParticle.AUX_HOST_CANDLE:
                case QuickplaySearchParticle.AUX_JOIN_CANDLE:
                case QuickplaySearchParticle.AUX_INVASION_CANDLE:
                case QuickplaySearchParticle.AUX_BLUE_CANDLE:
                case QuickplaySearchParticle.AUX_GREEN_CANDLE:
                case QuickplaySearchParticle.AUX_GRAY_CANDLE:
                    // Candle alpha peaks at frame 0.1. It is frame below 0.1 and 0.2 − frame
                    // above, then times five, for a peak of 0.5.
                    a = p.frame;
                    if (p.frame > 0.1f)
                    {
                        a = 0.2f - p.frame;
                    }
                    a *= 5;
                    // Aux 0 is the host candle, tinted orange; kinds not named here fall through
                    // to gray.
                    if (p.aux == 0)
                    {
                        b = 0;
                        g = 0.4f;
                        r = 0.7f;
                    }
                    else if (p.aux == QuickplaySearchParticle.AUX_BLUE_CANDLE)
                    {
                        b = 1;
                        g = 0.4f;
                        r = 0.4f;
                    }
                    else if (p.aux == QuickplaySearchParticle.AUX_INVASION_CANDLE)
                    {
                        r = 1;
                        g = 0.2f;
                        b = 0.2f;
                    }
                    else
                    {
                        b = 0.3f;
                        g = 0.3f;
                        r = 0.3f;
                    }              
                    if (p.flags == 88)
                    {
                        a *= 5;
                        // Sprite 88 draws five times brighter, and its rotation is reset here on
                        // each draw, overriding the spin Update adds.
                        p.rotation = 0;
                    }
                    if (p.flags >= 120 && p.flags <= 123)
                    {
                        // Spark sprites draw at half size and five times brighter.
                        scale *= 0.5f;
                        a *= 5;
                    }
                    break;
                case QuickplaySearchParticle.AUX_SHROUD_PAGE:
                    r = 0;
                    // Page scraps use the same peak at frame 0.2 as the teeth, without the
                    // doubling, and are tinted cyan.
                    a = p.frame;
                    if (p.frame > 0.2f)
                    {
                        a = 0.4f - p.frame;
                    }
                    if (p.frame < 0.2f)
                    {
                        // Below frame 0.2 the scrap flattens and widens: at frame 0.1 the y scale
                        // is 0.5 and the x scale is 2.
                        scaley = p.frame * 5;
                        scalex += (0.2f - p.frame) * 10;
                    }
                    break;
            }
            Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc), id, new Vector2(scalex, scaley) * scale * ScrollManager.cannedDepth[0], p.rotation, r, g, b, a);
        }
    }
}
