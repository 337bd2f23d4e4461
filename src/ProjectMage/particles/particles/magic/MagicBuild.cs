/*
 * Drives magic-effect particles through three stages: Init seeds state from the owner and the
 * style code in aux, Update counts the particle's life down, and Draw renders a per-style sprite
 * recipe. p.frame is shared by all three: Init sets it to 1, Update subtracts frameTime and
 * retires the particle at zero, and Draw uses the remaining value as a fade factor or animation
 * phase. Init and Draw pick behaviour from aux modulo AUX_SECOND_HAND, so an aux above 1000 reuses
 * the style of its low part. When an owner index is given, Init stores the spawn offset in traj
 * and Draw re-reads the owner's position every frame so the effect travels with that character.
 * GetList separately maps an element number to one of a few list values.
 */
using Common;
using Microsoft.Xna.Framework;
using ProjectMage.character;
using ProjectMage.gamestate;
using ProjectMage.texturesheet;
using System;
using Vector2 = Common.Vector2;
using MathHelper = Common.MathHelper;

namespace ProjectMage.particles.particles.magic
{
    public class MagicBuild : BaseParticle
    {        // Auxes greater than a 1000 are colliding with those that occur less than a 1000.
        /// <summary>
        /// Init and Draw reduce aux modulo this value before choosing a style, so aux 1022 gives
        /// 1022 % 1000 = 22 and draws exactly like aux 22.
        /// </summary>
        public const int AUX_SECOND_HAND = 1000;

        /// <summary>
        /// The fields are filled first and adjusted per style, then base.Init is called last with
        /// the original arguments. loc and traj are rewritten to an owner-relative form when an
        /// owner is given.
        /// </summary>
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {            
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.aux = aux;
            // Update subtracts frameTime from this each call, so with a frameTime of 0.02 the
            // particle lives for 50 updates.
            p.frame = 1;             // "frame" is used as an update timer in this case.
            // Default spin rate, between -2 and 2; Update adds rDir * frameTime to rotation every
            // call, so styles that do not override it drift at a random speed and direction.
            p.rDir = hv.GetRandomFloat(-2f, 2);

            // Only the low part of aux matters here. Styles not listed keep the rotation passed in
            // and the random rDir set above.
            switch (p.aux % AUX_SECOND_HAND)
            {
                case 2:
                    // A random starting angle is also chosen so that several particles of this
                    // style do not line up.
                    p.flags = hv.GetRandomIntIncl(61, 62);
                    p.rotation = hv.GetRandomFloat(0, MathHelper.TwoPi);
                    break;

                case 3: // "frame" is used as a rotation timer
                case 22:
                case 33:
                    p.rotation = hv.GetRandomFloat(0, MathHelper.TwoPi);
                    // flags is reused as an integer added to the sprite index in Draw for styles
                    // 3, 22 and 33, so each particle picks a different set of sprites; rotation is
                    // random because Update rerolls it anyway.
                    p.flags = hv.GetRandomInt(0, 3);
                    break;

                case 7: //704 properly calibrated
                case 9:
                case 13:
                case 19:  
                    // Starting at angle 0 with rDir 1 makes rotation equal the elapsed life. For
                    // aux exactly 7, Update adds 10 more per unit of frameTime, giving 11 in
                    // total, and style 13 in Draw relies on this steady growth as a phase.
                    p.rotation = 0;                    
                    p.rDir = 1f;
                    break;

                case 8: //70 properly calibrated
                    // rDir 2 makes rotation equal twice the elapsed life, which style 8 in Draw
                    // multiplies per layer.
                    p.rotation = 0;                    
                    p.rDir = 2f;
                    break;

                case 20:
                    // With rDir 0, rotation grows only through the style-20 branch in Update, at
                    // one unit per unit of frameTime. Draw uses it as a phase for the sparkle
                    // ring.
                    p.rDir = 0;
                    p.rotation = 0;
                    break;
            }

            p.owner = owner;

            // A negative owner means the particle is free-standing at loc. Otherwise the owner
            // value indexes CharMgr.character.
            if (p.owner > -1)
            {
                Character c = CharMgr.character[p.owner];

                // The offset is kept from the owner to the spawn point. For example, spawning at
                // (110, 50) beside a character at (100, 50) stores traj (10, 0) and loc (100, 50),
                // and Draw later places the effect at the owner's current position plus (10, 0).
                p.traj = p.loc - c.loc;
                p.loc = c.loc;
            }

            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        /// <summary>
        /// Spins the particle, counts frame down and retires it; the per-style extra motion below
        /// runs only while the particle still exists.
        /// </summary>
        public override void Update(Particle p, float frameTime)
        {
            // Every style gets the base spin first; the style switch below adds to it or replaces
            // it.
            p.rotation += p.rDir * frameTime;
                  
            // The value before this step is kept so the tenth-boundary test below can detect a
            // crossing.
            float oldFrame = p.frame;
            p.frame -= frameTime;

            // The exists flag is cleared once frame reaches or passes zero, so a frameTime larger
            // than the remaining frame still ends the particle in that call.
            if (p.frame <= 0)
            {
                p.exists = false;
            }
            if (p.exists)
            {
                switch (p.aux)
                {
                    case 7:
                        p.rotation += frameTime * 10;
                        break;

                    case 20:
                        p.rotation += frameTime;
                        break;

                    case 3:
                    case 22:
                    case 33:
                        // (int)(frame * 10) changes each time frame crosses a multiple of 0.1, so
                        // the angle is rerolled about ten times over a life of 1. For example,
                        // oldFrame 0.705 gives 7 and frame 0.688 gives 6, which triggers a reroll;
                        // 0.695 to 0.690 does not.
                        if ((int)(p.frame * 10) != (int)(oldFrame * 10))
                            p.rotation = hv.GetRandomFloat(0, MathHelper.TwoPi);
                        break;
                }
            }
        }

        /// <summary>
        /// Computes one screen position and depth factor and draws the sprites for the style in aux
        /// % 1000. If the style requested a glow, a single glow is added at the end.
        /// </summary>
        public override void Draw(Particle p, float brite)
        {
            // The owned position is refreshed every draw, so the effect follows the character with
            // the offset that Init stored in traj.
            if (p.owner > -1)
            {
                Character c = CharMgr.character[p.owner];
                p.loc = c.loc;
            }

            // traj is added to loc here as an offset rather than used as a velocity; for owned
            // particles it is the owner-relative offset.
            Vector2 loc = p.loc + p.traj;
            Vector2 vector = ScrollManager.GetScreenLoc(loc);
            // factor multiplies every sprite size below and is the only scale for styles 8 and 24.
            float factor = ScrollManager.cannedDepth[0];
            // Both stay 0 unless style 1, 3, 22 or 33 sets them, and a glow is added after the
            // switch only when glowBrightness is above 0.
            float dR = 0;
            float glowBrightness = 0;                 
            float a;

            switch (p.aux % AUX_SECOND_HAND)
            {
                case 26:
                    {
                        // The random scale vector is re-drawn on every call, so the sprite jitters
                        // in size each frame. The last argument p.frame * 0.5 runs from 0.5 at
                        // spawn down to 0.
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, 0, factor * p.size * hv.GetRandomVec2(0.5f, 0.5f, 1f, 1.1f), 0f, 0.6f, 0.65f, 0.7f,p.frame*0.5f);
                        // This sprite's rotation comes from p.frame, so it turns slowly backward
                        // as the particle ages.
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, 9, factor * p.size * hv.GetRandomVec2(1f, 1.1f, 1f, 1.1f) * 0.5f, p.frame, 0.6f, 0.65f, 0.7f,p.frame*0.5f);
                    }
                    break;
                case 27:
                    {
                        // Styles 27, 40, 41 and 32 share one layout and differ only in tint. Style
                        // 27 adds a steady, unjittered core at half size.
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, 0, factor * p.size * new Vector2(0.5f, 0.5f), 0f, 1f, 1f, 1f, p.frame * 0.5f);
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, 0, factor * p.size * hv.GetRandomVec2(1f, 1.1f, 1f, 1.1f) * 0.7f, 0, 1f, 1f, 1,p.frame*0.5f);
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, 9, factor * p.size * hv.GetRandomVec2(1f, 1.1f, 1f, 1.1f) * 0.7f, p.frame, 0.3f, 0.6f, 1f,p.frame*0.5f);
                    }
                    break;
                case 40:
                    {
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, 0, factor * p.size * hv.GetRandomVec2(1f, 1.1f, 1f, 1.1f) * 0.7f, 0, 1f, 1f, 1, p.frame * 0.5f);
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, 9, factor * p.size * hv.GetRandomVec2(1f, 1.1f, 1f, 1.1f) * 0.7f, p.frame, 1f, 1f, 1f, p.frame * 0.5f);
                    }
                    break;

                case 41:
                    {
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, 0, factor * p.size * hv.GetRandomVec2(1f, 1.1f, 1f, 1.1f) * 0.7f, 0, 1f, 0.6f, 0.6f, p.frame * 0.5f);
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, 9, factor * p.size * hv.GetRandomVec2(1f, 1.1f, 1f, 1.1f) * 0.7f, p.frame, 1f, 0.6f, 0.6f, p.frame * 0.5f);
                    }
                    break;

                case 32:
                    {
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, 0, factor * p.size * hv.GetRandomVec2(1f, 1.1f, 1f, 1.1f) * 0.7f, 0, 1f, 1f, 0.8f, p.frame * 0.5f);
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, 9, factor * p.size * hv.GetRandomVec2(1f, 1.1f, 1f, 1.1f) * 0.7f, p.frame, 1f, 0.8f, 0.3f, p.frame * 0.5f);
                    }
                    break;

                case 11: // 111 - burn
                    // Fade envelope shared by styles 11, 43, 44, 15, 12, 30 and 13. a is frame
                    // capped at 1, then scaled by (1 - frame) * 5 while frame is above 0.8, so it
                    // ramps up over the first 0.2 of life and then fades linearly.
                    a = p.frame;
                    if (a > 1f)
                    {
                        a = 1f;
                    }
                    // Worked values: frame 1 gives 0, frame 0.9 gives 0.9 * 0.5 = 0.45, frame 0.8
                    // gives 0.8, and frame 0.5 gives 0.5.
                    if (p.frame > 0.8f)
                    {
                        a *= (1f - p.frame) * 5f;
                    }

                    
                    // The two round layers spin in the opposite direction to rotation at twice its
                    // rate. The flat 2 by 0.25 layer stays unrotated as a horizontal streak.
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, 0, new Vector2(1f, 1f) * 0.25f * factor * p.size, p.rotation * -2f, 1f, 0.8f, 0.8f, a);                  
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, 0, new Vector2(1f, 1f) * factor * p.size, p.rotation * -2f, 1f, 0.4f, 0.4f, a);                  
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, 0, new Vector2(2, 0.25f) * factor *p.size, 0,  1f,0.4f,0.4f,a);
                    break;

                case 43: // 704v2
                    a = p.frame;
                    if (a > 1f)
                    {
                        a = 1f;
                    }
                    if (p.frame > 0.8f)
                    {
                        a *= (1f - p.frame) * 5f;
                    }

                    Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, 0, new Vector2(1f, 1f) * 0.25f * factor * p.size, p.rotation * -2f, 1f, 1f, 0.8f, a);
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, 0, new Vector2(1f, 1f) * factor * p.size, p.rotation * -2f, 1f, 1f, 0.4f, a);
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, 0, new Vector2(2, 0.25f) * factor * p.size, 0,  1f, 1f, 0.4f, a);                    
                   break;

                case 44: // 707
                    a = p.frame;
                    if (a > 1f)
                    {
                        a = 1f;
                    }
                    if (p.frame > 0.8f)
                    {
                        a *= (1f - p.frame) * 5f;
                    }

                    Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, 0, new Vector2(1f, 1f) * 0.25f * factor * p.size, p.rotation * -2f, 0.3f, 0.7f, 1f, a);
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, 0, new Vector2(1f, 1f) * factor * p.size, p.rotation * -2f, 0.3f, 0.7f, 1f, a);
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, 0, new Vector2(2, 0.25f) * factor * p.size, 0, 0.3f, 0.7f, 1f, a);
                    break;

                case 15: // 151 - frostburnglow
                    a = p.frame;
                    if (a > 1f)
                    {
                        a = 1f;
                    }
                    if (p.frame > 0.8f)
                    {
                        a *= (1f - p.frame) * 5f;
                    }

                    // This style draws no sprite and only adds a glow whose three brightness
                    // values all follow the envelope a, sized at 0.7 of the particle size.
                    GameSessionMgr.gameSession.mapMgr.glowMgr.Add(1, vector, a, a, a, factor * p.size * 0.7f, 2);
                    break;

                case 12: // 121 - frostburn
                    a = p.frame;
                    if (a > 1f)
                    {
                        a = 1f;
                    }
                    if (p.frame > 0.8f)
                    {
                        a *= (1f - p.frame) * 5f;
                    }

                    // Two copies of sprite 9 turn in opposite directions at twice the rotation
                    // rate, under a smaller core at 0.3 size; all are tinted alike and scaled by
                    // the envelope.
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, 9, new Vector2(1f, 1f) * factor * p.size, p.rotation * 2f, 0.7f, 0.65f, 0.6f, 0.4f * a);
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, 9, new Vector2(1f, 1f) * factor * p.size, p.rotation * -2f, 0.7f, 0.65f, 0.6f, 0.4f * a);
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, 0, new Vector2(1f, 1f) * factor * p.size * 0.3f, p.rotation * -2f, 0.7f, 0.65f, 0.6f, 0.75f * a);

                    break;
                case 30: //301
                    a = p.frame;
                    if (a > 1f)
                    {
                        a = 1f;
                    }
                    if (p.frame > 0.8f)
                    {
                        a *= (1f - p.frame) * 5f;
                    }

                    // Same layout as style 12, but the two spinning layers use different tints.
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, 9, new Vector2(1f, 1f) * factor * p.size, p.rotation * 2f, 0.4f, 0.6f, 1f, 0.4f * a);
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, 9, new Vector2(1f, 1f) * factor * p.size, p.rotation * -2f, 1f, 0.6f, 0.4f, 0.4f * a);
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, 0, new Vector2(1f, 1f) * factor * p.size * 0.3f, p.rotation * -2f, 1f, 0.8f, 0.8f, 0.75f * a);

                    break;

                case 20:

                    // Ten sprites are drawn, each at its own phase offset n / 7 along one
                    // repeating cycle driven by rotation.
                    for (int n = 0; n < 10; n++)
                    {
                        // The phase is the fractional part of (rotation + n / 7) * 3.8. For
                        // example, rotation 0 and n = 1 give 3.8 / 7 = 0.543, so f = 0.543.
                        float f = p.rotation + (float)n / 7;
                        f *= 3.8f;
                        f -= (int)f;
                        float q = f;
                        // q folds the phase into a triangle that rises to 0.5 and falls back, so
                        // each sprite fades in and out; f = 0.543 gives q = 0.457.
                        if (f > 0.5f)
                        {
                            q = 1f - f;
                        }

                        // The size grows with the index n and with the phase f, and the angle
                        // steps by 5.3 per index so the sprites spread around the centre.
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, 94, factor * p.size * new Vector2(1f, 1f) * (0.5f + n * 0.1f + f * 0.3f) * 0.2f, n * 5.3f + p.rotation, 0.75f, 1f, 0f, q);
                    }

                    // p.frame * 1.5 starts at 1.5 and only falls below 1 once frame drops under
                    // about 0.67, so these two layers stay at their strongest for the first third
                    // of life.
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, 0, factor * p.size * new Vector2(2, 0.1f), 0, 0.75f, 1, 0, p.frame * 1.5f);
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, 0, factor * p.size * new Vector2(0.3f, 0.3f), 0, 0.75f, 1, 0, p.frame * 1.5f);

                    break;

                case 17: // 171 burn flame
                    // Three sprites are drawn, each with one colour channel halved. A random width
                    // from 0.5 to 0.6 is chosen every draw, which makes the tall flame flicker.
                    for (int i = 0; i < 3; i++)
                    {
                        float r = 1;
                        float g = 1;
                        float b = 1;

                        switch (i)
                        {
                            case 0:
                                r = 0.5f;
                                break;

                            case 1:
                                g = 0.5f;
                                break;

                            case 2:
                                b = 0.5f;
                                break;
                        }

                        Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, 9 + i, factor * p.size * new Vector2(hv.GetRandomFloat(0.5f, 0.6f), 2), 0, r, g, b, p.frame * 0.25f);
                    }

                    break;

                case 16: // 16x, 17x, 25x frostburn ... 161
                    // A round base is drawn, then two sprite-133 strips at angles 0 and pi / 2,
                    // which cross at right angles.
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, 0, factor * p.size * new Vector2(1f, 1f), 0, 0.5f, 0.5f, 0.5f, p.frame);
                    for (int i = 0; i < 2; i++)
                    {
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, 133, factor * p.size * new Vector2(hv.GetRandomFloat(0.5f, 0.6f), 2), ((float)Math.PI / 2) * i, 0.5f, 0.5f, 0.5f, p.frame);
                    }
                    break;

                case 21: // 213, 214 SWAP regular lightning impact
                    // Styles 21, 18, 36 and 23 draw a round core plus a long 7 by 0.4 horizontal
                    // streak, fading linearly with frame. Style 21 draws at half size; the others
                    // differ only in tint.
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, 0, new Vector2(1f, 1f) * factor * p.size * 0.5f, p.rotation, 1f, 0.5f, 1f, p.frame * 1f);
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, 0, new Vector2(7, 0.4f) * factor * p.size * 0.5f, 0, 1f, 0.5f, 1f, p.frame * 1f);
                    break;

                case 18: // 182, 184, 186 SWAP lightning bolt
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, 0, new Vector2(1f, 1f) * factor * p.size * 1f, p.rotation, 1f, 0.5f, 0.5f, p.frame * 1f);
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, 0, new Vector2(7, 0.4f) * factor * p.size * 1f, 0, 1f, 0.5f, 0.5f, p.frame * 1f);
                    break;

                case 36: // SWAP icebbolt 
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, 0, new Vector2(1f, 1f) * factor * p.size * 1f, p.rotation, 1f, 0.95f, 0.5f, p.frame * 1f);
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, 0, new Vector2(7, 0.4f) * factor * p.size * 1f, 0, 1f, 0.95f, 0.5f, p.frame * 1f);
                    break;

                case 35:
                    // Here the streak is vertical, 1 by 7, and the alpha is capped at 0.2 of
                    // frame.
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, 0, new Vector2(1f, 1f) * factor * p.size * 1f, p.rotation, 1f, 1f, 1f, p.frame * 0.2f);
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, 0, new Vector2(1f, 7) * factor * p.size * 1f, 0, 1f, 1f, 1f, p.frame * 0.2f);
                    break;

                case 25: // 251 storm bolt
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, 0, new Vector2(1f, 1f) * factor * p.size * 1f, p.rotation, 0.5f, 1f, 0.5f, p.frame * 1f);
                    // The streak is vertical, 0.4 by 7, and shortened to 0.35 of the size.
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, 0, new Vector2(0.4f, 7) * factor * p.size * 0.35f, 0, 0.5f, 1f, 0.5f, p.frame * 1f);
                    break;

                case 6: // 60
                    // Faster envelope shared by styles 6, 7, 19, 42, 8 and 24. a is twice frame
                    // capped at 1, and while frame is above 0.9 it is scaled by (1 - frame) * 10.
                    a = p.frame * 2;
                    if (a > 1f)
                    {
                        a = 1f;
                    }
                    // Worked values: frame 0.95 gives 1 * 0.5 = 0.5, frame 0.7 gives 1, and frame
                    // 0.3 gives 0.6. The effect is full from 0.9 down to 0.5 and fades after that.
                    if (p.frame > 0.9f)
                    {
                        a *= (1f - p.frame) * 10f;
                    }

                    for (int i = 0; i < 2; i++)
                    {
                        // Both layers use the same sprite; the second turns 1.3 times as fast as
                        // the first.
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, 106 + 3, new Vector2(1, 1) * (factor * p.size * 0.9f), p.rotation * ((i * 0.3f + 1)), 1f, 0.8f, 0.6f, (a * 0.5f));
                    }
                    break;

                case 7:
                    a = p.frame * 2;
                    if (a > 1f)
                    {
                        a = 1f;
                    }
                    if (p.frame > 0.9f)
                    {
                        a *= (1f - p.frame) * 10f;
                    }

                    for (int i = 0; i < 4; i++)
                    {
                        // Sprites 107 and 108 alternate, at sizes 1, 1.3, 1.6 and 1.9 times 0.4.
                        // Every call picks a new random scale and angle, so this style flickers
                        // instead of spinning smoothly.
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, 106 + 1 + (i % 2), hv.GetRandomVec2(0.75f, 1.25f, 0.75f, 1.25f) * (factor * p.size * 0.4f * (1 + i * 0.3f)),
                            hv.GetRandomFloat(0, MathHelper.TwoPi) * ((i * 0.15f - 0.2f) * 4f), 1f, 1f, 1f, (a * 0.5f));
                    }
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, 0, new Vector2(1f, 1f) * factor * p.size * 1f, p.rotation, 1f, 1f, 1f, p.frame * 1f);
                    break;

                case 19:
                    a = p.frame * 2;
                    if (a > 1f)
                    {
                        a = 1f;
                    }
                    if (p.frame > 0.9f)
                    {
                        a *= (1f - p.frame) * 10f;
                    }

                    for (int i = 0; i < 4; i++)
                    {
                        // Even layers take the second tint and odd layers keep the first.
                        float rr = 0.8f; float gg = 0.3f; float bb = 0.8f;

                        if (i % 2 == 0)
                        {
                            rr = 0.3f; bb = 0.3f; gg = 0.8f;
                        }

                        // The rotation multiplier (i * 0.15 - 0.2) * 4 is -0.8, -0.2, 0.4 and 1.0
                        // for i = 0 to 3. The layers therefore counter-rotate at different speeds
                        // while growing by 0.3 per layer.
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, 9 + i, new Vector2(1f, 1f) * (factor * p.size * 0.6f * (1 + i * 0.3f)),
                            p.rotation * ((i * 0.15f - 0.2f) * 4f), rr, gg, bb, (a * 0.5f));
                    }

                    break;

                case 42: // 704
                    a = p.frame * 2;
                    if (a > 1f)
                    {
                        a = 1f;
                    }
                    if (p.frame > 0.9f)
                    {
                        a *= (1f - p.frame) * 10f;
                    }

                    for (int i = 0; i < 4; i++)
                    {
                        float rr = 0.8f; float gg = 0.3f; float bb = 0.2f;

                        if (i % 2 == 0)
                        {
                            rr = 0.3f; bb = 0.8f; gg = 0.3f;
                        }

                        // Same layout as style 19, with a different colour pair.
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, 9 + i, new Vector2(1f, 1f) * (factor * p.size * 0.6f * (1 + i * 0.3f)),
                            p.rotation * ((i * 0.15f - 0.2f) * 4f), rr, gg, bb, (a * 0.5f));
                    }
                    break;

                case 8:
                    a = p.frame * 2;
                    if (a > 1f)
                    {
                        a = 1f;
                    }
                    if (p.frame > 0.9f)
                    {
                        a *= (1f - p.frame) * 10f;
                    }

                    for (int i = 0; i < 3; i++)
                    {
                        // The scale here depends only on factor and i, not on p.size. The
                        // multipliers i - 0.05 give layer speeds of -0.05, 0.95 and 1.95 times
                        // rotation.
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, 9 + i, new Vector2(1f, 1f) * (factor + i * 0.3f),
                            p.rotation * (i + 0.15f - 0.2f), 0.8f, 0.6f, 0.8f, (a * 0.3f));
                    }

                    break;

                case 24: // 241 frost ring  
                    a = p.frame * 2;
                    if (a > 1f)
                    {
                        a = 1f;
                    }
                    if (p.frame > 0.9f)
                    {
                        a *= (1 - p.frame) * 10f;
                    }

                    for (int i = 0; i < 3; i++)
                    {
                        // All three layers share one scale and turn with p.frame instead of
                        // rotation, so they slow relative to each other as the particle ages.
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, 9 + i, new Vector2(1f, 1f) * factor,
                            p.frame * (i + 0.15f - 0.2f), 0.6f, 0.6f, 0.6f, (a * 0.3f));
                    }

                    break;

                case 13:
                    a = p.frame;
                    if (a > 1f)
                    {
                        a = 1f;
                    }
                    if (p.frame > 0.8f)
                    {
                        a *= (1f - p.frame) * 5f;
                    }

                    // Forty candidate sprites are checked, but only those whose phase f lies
                    // strictly between 0 and 1 are drawn.
                    for (int i = 0; i < 40; i++)
                    {
                        // Draw wraps the particle's stored rotation back by 1 whenever it exceeds
                        // 1, so the band of visible sprites keeps cycling. This changes particle
                        // state from inside Draw.
                        if (p.rotation > 1)
                        {
                            p.rotation -= 1f;
                        }

                        // With rotation 0.5, f = i * 0.2 - 1.5, which falls inside (0, 1) only for
                        // i = 8 to 12. About five sprites show at a time, sliding to higher
                        // indices as rotation grows.
                        float f = (i * 0.2f) - (p.rotation * 3);
                        if (f > 0 && f < 1)
                        {
                            // The shared vector is overwritten with a random position within 10
                            // units of loc, so the final sprite after the loop uses the last
                            // jittered position, or the original one if no sprite was drawn.
                            vector = ScrollManager.GetScreenLoc(loc + hv.GetRandomVec2(-1f, 1f, -1f, 1f) * 10);

                            float m = 1f;

                            // m fades each sprite in over the first quarter of its phase and out
                            // over the last quarter. For example, f = 0.1 gives 0.4, f = 0.5 gives
                            // 1 and f = 0.9 gives 0.4.
                            if (f < 0.25f)
                            {
                                m = f * 4f;
                            }
                            if (f > 0.75f)
                            {
                                m = (1f - f) * 4f;
                            }

                            Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, 94 + (i % 4), new Vector2(1f, 1f) * factor * p.size * f * 0.75f, (-f + (i * -4)) * -8, 0.8f, 0.8f, 0.8f, m * 0.75f * a);
                        }
                    }
                    // A fast spinning cap is drawn at ten times rotation, scaled by the same
                    // envelope a.
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, 9, new Vector2(1f, 1f) * factor * p.size, p.rotation * 10, 0.8f, 0.8f, 0.8f, (1) * a);

                    break;

                case 23: // 231 bruiser lightning
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, 0, new Vector2(1f, 1f) * factor * p.size * 1f, p.rotation, 1f, 0.5f, 0.5f, p.frame * 1f);
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, 0, new Vector2(7, 0.4f) * factor * p.size * 1f, 0, 1f, 0.5f, 0.5f, p.frame * 1f);
                    break;

                case 5: // 511, 512, 513
                    for (int i = 0; i < 3; i++)
                    {
                        // Sprites 1, 2 and 3 are drawn, because i % 4 never wraps for i below 3.
                        // They turn at 0.5, 1 and 1.5 times rotation.
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, 1 + (i % 4), new Vector2(1f, 1f) * factor * p.size * 1f,
                            p.rotation * (i * 0.5f + 0.5f), 0.6f, 0.5f, 0.3f, p.frame * 1f);
                    }
                    break;

                case 2: // 21X
                    for (int i = 0; i < 3; i++)
                    {
                        // i % 2 alternates sprites 61, 62 and 61 with rising spin rates; flags is
                        // not read here.
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, 61 + (i % 2), new Vector2(1f, 1f) * factor * p.size * 0.5f,
                            p.rotation * (i * 0.5f + 0.5f), 0, 1f, 1f, p.frame * 1f);
                    }
                    break;

                case 1: // IN THE SHADOWS
                    for (int i = 0; i < 4; i++)
                    {
                        float size1 = 1f;
                        float size2 = 1f;

                        // Layers 0 and 2 are flat 1 by 0.1 bars, layer 1 is a 0.1 by 1 bar and
                        // layer 3 is a half-size square.
                        if (i == 0 || i == 2)
                        {
                            size2 = 0.1f;
                        }
                        if (i == 1)
                        {
                            size1 = 0.1f;
                        }
                        if (i == 3)
                        {
                            size1 = 0.5f;
                            size2 = 0.5f;
                        }

                        // The rotation multiplier i - 1.5 gives -1.5, -0.5, 0.5 and 1.5, so the
                        // bars turn against each other.
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, 23 + (i % 4), new Vector2(size1, size2) * factor * p.size * 2f,
                            p.rotation * (i - 1.5f), 1, 1f, 1f, p.frame * 1f);
                    }

                    // These values request a glow after the switch. The glow's size comes from dR
                    // and the depth factor, not from p.size.
                    glowBrightness = 0.5f;
                    dR = 2f;
                    break;

                case 14: // 14x
                    for (int i = 0; i < 4; i++)
                    {
                        // The phase of each layer is the fractional part of i * 0.25 + p.frame, so
                        // the four rings sit a quarter apart and grow as the phase rises. For
                        // example, p.frame 0.6 gives phases 0.6, 0.85, 0.1 and 0.35.
                        float frame = i * 0.25f + p.frame; frame -= (int)frame;
                        float rr = frame;
                        if (rr > 0.5f) rr = 1f - rr;
                        // The alpha rr is a triangle peaking at phase 0.5 (phase 0.85 gives 0.15).
                        // In the last quarter of life it is scaled by p.frame / 0.25, so p.frame
                        // 0.1 multiplies it by 0.4.
                        if (p.frame < 0.25f) rr *= p.frame / 0.25f;

                        Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, 9 + i, new Vector2(1f, 1f) * factor * p.size * frame,
                            p.rotation, 1f, 1f, 1f, rr);
                    }
                    break;

                case 10:
                    for (int i = 0; i < 4; i++)
                    {
                        float frame = i * 0.25f + p.frame; frame -= (int)frame;
                        float rr = frame;
                        if (rr > 0.5f) rr = 1f - rr;
                        if (p.frame < 0.25f) rr *= p.frame / 0.25f;

                        Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, 9 + i, new Vector2(1f, 1f) * factor * p.size * frame,
                            p.rotation, 1f, 0.8f, 0.8f, rr);
                    }
                    break;

                case 4:
                    for (int i = 0; i < 4; i++)
                    {
                        float frame = i * 0.25f + p.frame; frame -= (int)frame;
                        float rr = frame;
                        if (rr > 0.5f) rr = 1f - rr;
                        if (p.frame < 0.25f) rr *= p.frame / 0.25f;

                        Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, 9 + i, new Vector2(1f, 1f) * factor * p.size * frame,
                            p.rotation, 0f, 1f, 0.1f, rr);
                    }
                    break;

                case 3:
                case 22: // 222
                case 33:
                    for (int i = 0; i < 3; i++)
                    {
                        float size1 = 1;
                        float size2 = 1;
                        float rr = p.rotation;
                        // Layer 0 uses sprite 0; layer 1 picks at random among 49 to 51 at a
                        // random angle and size; layer 2 uses sprite 46 with its height shrinking
                        // as p.frame falls. The flags offset from Init is added to each index.
                        int frame = 49;

                        if (i == 1)
                        {
                            rr = hv.GetRandomFloat(0, MathHelper.TwoPi); size1 = hv.GetRandomFloat(1, 1.3f);
                            frame = hv.GetRandomIntIncl(49, 51);
                        }
                        else if (i == 2)
                        {
                            size1 = 1; size2 = p.frame;
                            frame = 46;
                        }
                        else
                        {
                            frame = 0;
                        }

                        // The tint is chosen by the low part of aux, so the 1000-plus variants of
                        // 22 and 33 keep their colours.
                        if (p.aux % AUX_SECOND_HAND == 22)
                            Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, frame + p.flags, new Vector2(size1, size2) * 0.5f * factor * p.size,
                                rr, 1, 0.4f, 0.4f, 1f);
                        else if (p.aux % AUX_SECOND_HAND == 33)
                            Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, frame + p.flags, new Vector2(size1, size2) * 0.5f * factor * p.size,
                                rr, 0.6f, 0.7f, 1f, 1f);

                        else
                            Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, frame + p.flags, new Vector2(size1, size2) * 0.5f * factor * p.size,
                                rr, 1, 1f, 0.4f, 1f);
                    }
                    // Requests the same post-switch glow as style 1.
                    glowBrightness = 0.5f;
                    dR = 2f;
                    break;

                case 9: // 90
                    for (int i = 0; i < 6; i++)
                    {
                        // The first three layers use sprites 9 to 11 at 1/3, 2/3 and 1 of the
                        // size. The last three use sprite 94 at a tenth of (i + 1) / 3. Even
                        // layers spin backward, odd layers forward.
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(vector, (i < 3 ? 9 + i : 94), new Vector2(1f, 1f) * factor * p.size * ((i + 1f) / 3f) * (i < 3 ? 1f : 0.1f),
                            p.rotation * (i * 0.5f + 0.5f) * (i % 2 == 0 ? -1f : 1f), 0.3f, 1f, 0.3f, p.frame * 1f);
                    }
                    break;
            }

            // A single glow of fixed brightness is added at the final screen position; styles that
            // never set glowBrightness skip this step.
            if (glowBrightness > 0)
            {
                GameSessionMgr.gameSession.mapMgr.glowMgr.Add(0, vector, glowBrightness, glowBrightness, glowBrightness,
                                ScrollManager.cannedDepth[0] * dR, 0);
            }
        }

        /// <summary>
        /// Returns 3, 4, 5 or 7 for an element number; the calling code decides what the value
        /// selects.
        /// </summary>
        public override int GetList(int elem)
        {
            switch (elem)
            {
                case 7: return 3;
                case 2:
                case 20://200  
                    return 7;
                case 1:
                case 3:
                case 6://60
                case 14:
                case 18://183, 184
                case 25:
                case 33: 
                case 35:
                case 36: return 5;
                case 4:
                case 5:
                case 8:
                case 9://90
                case 13:
                case 19://190
                case 24:
                case 26:
                    return 4;

                // Elements not listed fall to 5, the same value as the explicit group above.
                default: return 5;
            }
        }
    }
}
