/*
 * Draws a floating damage number for one time unit. p.size is the number shown, and p.flags is a
 * bit set of damage types. Update lifts the number for the first 0.4 of its life, then lets
 * p.frame run out. Draw breaks the flags into at most two types, from highest bit to lowest. For
 * each type it draws a small icon beside the number and takes a tint, with special tints for
 * certain pairs. It then draws the number in the single or averaged tint, fading over the last 0.2
 * of its life.
 */
using Common;
using ProjectMage.character;
using ProjectMage.particles;
using ProjectMage.texturesheet;

namespace ProjectMage.particles.particles.hit
{
    public class HitNumber : BaseParticle
    {
        /// <summary>
        /// Only AUX_NORMAL and AUX_DEBUFF are named. Init only stores aux, and Draw never reads it.
        /// </summary>
        public const int AUX_NORMAL = 0;
        public const int AUX_DEBUFF = 1;

        /// <summary>
        /// Draw reads these as powers of two, and a sum of two of them stands for a pair. For
        /// example, FLAG_FIRE + FLAG_COLD is 6.
        /// </summary>
        public const int FLAG_PHYS = 1;
        public const int FLAG_FIRE = 2;
        public const int FLAG_COLD = 4;
        public const int FLAG_POISON = 8;
        public const int FLAG_LIGHT = 16;
        public const int FLAG_DARK = 32;

        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.flags = flags;
            p.aux = aux;
            p.owner = owner;
            p.frame = 1;
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        public override bool IsAffectedByParticleReflect(Particle p)
        {
            return false;
        }

        public override void Update(Particle p, float frameTime)
        {
            // At 50 units per time unit for the 0.4 of frame above 0.6, the number rises 20 units,
            // then holds still.
            if (p.frame > 0.6f)
            {
                p.loc.Y -= frameTime * 50;
            }
            p.frame -= frameTime;
            if (p.frame <= 0)
            {
                p.exists = false;
            }
        }

        public override void Draw(Particle p, float brite)
        {
            float trans = 0.8f;
            float depth = ScrollManager.cannedDepth[0];
            Vector2 screenLoc = ScrollManager.GetScreenLoc(p.loc, 0);
            int flags = p.flags;
            float r = 1;
            float g = 1;
            float b = 1;
            // A negative p.flags skips icons and tint entirely, and the number is drawn in plain
            // grey.
            if (flags > -1)
            {
                int flagNum = 0;
                int flags1 = 0;                
                int flags2 = 0;

                // Each step removes the highest remaining flag. The first one found goes to
                // flags1. Any later one goes to flags2, where the last and lowest one found stays.
                // For example, 36 gives flags1 = DARK and flags2 = COLD with flagNum 2.
                if (flags >= FLAG_DARK)
                {
                    flags %= FLAG_DARK;
                    flagNum++;
                    if (flagNum == 1)
                    {
                        flags1 = FLAG_DARK;
                    }
                    else
                    {
                        flags2 = FLAG_DARK;
                    }
                }
                if (flags >= FLAG_LIGHT)
                {
                    flags %= FLAG_LIGHT;
                    flagNum++;
                    if (flagNum == 1)
                    {
                        flags1 = FLAG_LIGHT;
                    }
                    else
                    {
                        flags2 = FLAG_LIGHT;
                    }
                }
                if (flags >= FLAG_POISON)
                {
                    flags %= FLAG_POISON;
                    flagNum++;
                    if (flagNum == 1)
                    {
                        flags1 = FLAG_POISON;
                    }
                    else
                    {
                        flags2 = FLAG_POISON;
                    }
                }
                if (flags >= FLAG_COLD)
                {
                    flags %= FLAG_COLD;
                    flagNum++;
                    if (flagNum == 1)
                    {
                        flags1 = FLAG_COLD;
                    }
                    else
                    {
                        flags2 = FLAG_COLD;
                    }
                }
                if (flags >= FLAG_FIRE)
                {
                    flags %= FLAG_FIRE;
                    flagNum++;
                    if (flagNum == 1)
                    {
                        flags1 = FLAG_FIRE;
                    }
                    else
                    {
                        flags2 = FLAG_FIRE;
                    }
                }
                if (flags >= FLAG_PHYS)
                {
                    flags %= FLAG_PHYS;
                    flagNum++;
                    if (flagNum == 1)
                    {
                        flags1 = FLAG_PHYS;
                    }
                    else
                    {
                        flags2 = FLAG_PHYS;
                    }
                }

                // Icons move further out for wider numbers: 20 for values under 10, 28 up to 99,
                // and 36 from 100. At size 250, a PHYS icon sits 32 out, because its case takes 4
                // off.
                int bitNum = 0;
                float dist = 20;
                if (p.size >= 10)
                {
                    dist = 28;
                }
                if (p.size >= 100)
                {
                    dist = 36;
                }

                // A hit that is only physical shows no icon and keeps the default tint.
                if (flagNum == 1 && flags1 == FLAG_PHYS)
                {
                    flagNum = 0;
                }

                for (int i = 0; i < flagNum; i++)
                {
                    float curDist = dist;
                    float colorR = 1;
                    float colorG = 1;
                    float colorB = 1;
                    int bitTex = -1;

                    // flags1 is handled first and flags2 second. Each case sets the base tint and
                    // icon for its type, and the checks on flags1 + flags2 replace the tint for
                    // specific pairs. For example, 33 is PHYS+DARK, 10 is POISON+FIRE and 48 is
                    // DARK+LIGHT.
                    switch (i == 0 ? flags1 : flags2)
                    {
                        case FLAG_PHYS:
                            bitTex = 216;
                            curDist -= 4;
                            if (flags1 + flags2 == 33)
                            {
                                colorR = 0.4f;
                                colorG = 0.8f;
                                colorB = 0.4f;
                            }
                            break;
                        case FLAG_FIRE:
                            colorG = 0.7f;
                            colorB = 0.3f;
                            bitTex = 217;
                            if (flags1 + flags2 == 6)
                            {
                                colorR = 1;
                                colorG = 1;
                                colorB = 0.7f;
                            }
                            break;
                        case FLAG_POISON:
                            colorR = 0.5f;
                            colorB = 0.5f;
                            bitTex = 219;
                            if (flags1 + flags2 == 10)
                            {
                                colorR = 0.8f;
                                colorG = 0;
                                colorB = 0;
                            }
                            if (flags1 + flags2 == 12)
                            {
                                colorR = 0.6f;
                                colorG = 0.8f;
                                colorB = 0.6f;
                            }
                            if (flags1 + flags2 == 24)
                            {
                                colorR = 0.9f;
                                colorG = 0.5f;
                                colorB = 0.9f;
                            }
                            break;
                        case FLAG_COLD:
                            colorR = 0.5f;
                            colorG = 0.6f;
                            bitTex = 218;
                            if (flags1 + flags2 == 5)
                            {
                                colorR = 0.6f;
                                colorG = 0.5f;
                                colorB = 0.4f;
                            }
                            if (flags1 + flags2 == 12)
                            {
                                colorR = 0.8f;
                                colorG = 0.4f;
                                colorB = 0.6f;
                            }
                            break;
                        case FLAG_LIGHT:
                            colorB = 0.5f;
                            bitTex = 220;
                            if (flags1 + flags2 == 17)
                            {
                                colorR = 0.6f;
                                colorG = 0.5f;
                                colorB = 1;
                            }
                            break;
                        case FLAG_DARK:
                            colorR = 0.7f;
                            colorB = 0.7f;
                            colorG = 0.3f;
                            bitTex = 221;
                            if (flags1 + flags2 == 48)
                            {
                                colorR = 0.5f;
                                colorG = 0.4f;
                                colorB = 0.3f;
                            }
                            if (flags1 + flags2 == 36)
                            {
                                colorR = 0.1f;
                                colorG = 0.1f;
                                colorB = 0.8f;
                            }
                            break;
                    }

                    if (bitTex > -1)
                    {
                        // p.frame, capped at 0.85, goes into the same Draw argument slot that
                        // other particles use for altFrame.
                        float bitRotation = p.frame;
                        if (bitRotation > 0.85f)
                        {
                            bitRotation = 0.85f;
                        }
                        Vector2 bitLoc = screenLoc;
                        // The first icon drawn goes left of the number and the second goes right.
                        // Both sit 8 up, scaled by depth.
                        if (bitNum == 0)
                        {
                            bitLoc += new Vector2(-curDist, -8) * depth;
                        }
                        else
                        {
                            bitLoc += new Vector2(curDist, -8) * depth;
                        }
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(
                            bitLoc,
                            bitTex,
                            new Vector2(1, 1) * ScrollManager.cannedDepth[0] * 0.5f,
                            p.rotation,
                            colorR, colorG, colorB,
                            bitRotation, 0.65005004f
                        );
                        bitNum++;
                    }

                    // bitNum has already been increased. The first icon's tint becomes the
                    // number's colour, and the second icon's tint is averaged into it.
                    if (bitNum == 1)
                    {
                        r = colorR;
                        g = colorG;
                        b = colorB;
                    }
                    else
                    {
                        if (bitNum == 2)
                        {
                            r = (colorR + r) / 2;
                            g = (colorG + g) / 2;
                            b = (colorB + b) / 2;
                        }
                    }
                }
            }

            // The alpha stays at 1 until p.frame falls to 0.2, then drops linearly. At frame 0.1,
            // alpha is 0.5.
            float fadeMod = p.frame * 5;
            if (fadeMod > 1)
            {
                fadeMod = 1;
            }
            r *= 0.8f;
            g *= 0.8f;
            b *= 0.8f;
            screenLoc += new Vector2(-5, 0) * depth;

            // Sizes below 1 are shown as 1, and the value is cut to an integer before drawing.
            Seltenix.hud.Text.DrawScore((int)(p.size < 1 ? 1 : p.size), screenLoc, new Common.Color(r, g, b, fadeMod), 
                ScrollManager.cannedDepth[0] * trans, 1
            );
            base.Draw(p, brite);
        }

    } //End HitNumber
}
