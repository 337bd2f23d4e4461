/*
 * Keeps one grapple point, either fixed at a map position by Set or taken from a character's head
 * position by SetChar, and drives its on-screen effects. While the point is near the scroll
 * position, Update emits a glint particle every 0.6–0.8 time units and fades visFrame toward the
 * visible flag. Update clears visible at its end every time, so other code must set it again
 * before each Update to keep the marker showing. Draw converts the point to viewport pixels and
 * draws a blinking, turning cross over a stunned attached character. It then draws the marker
 * glow, pinned inside screen margins with an arrow sprite whenever it had to be pulled in.
 */
using System;
using Common;
using ProjectMage.particles;
using Cartographer.TextureSheet;
using ProjectMage.character;
using Seltenix.UIFormat;
using ProjectMage.gamestate;

namespace ProjectMage.map.entities
{
    public class Grapple
    {
        /// <summary>
        /// Shared by every grapple and used only to vary the glint timing.
        /// </summary>
        private static Rand Rand = new Rand();

        public Vector2 point;
        public int x, y;
        /// <summary>
        /// Index into CharMgr.character of the attached character, or -1 for a map point; Draw uses
        /// it to read the character's stun timer.
        /// </summary>
        public int charIdx;
        /// <summary>
        /// Glint timer in frameTime units; it is reduced by a random 0.6–0.8 rather than zeroed, so
        /// the gap between glints varies.
        /// </summary>
        public float frame;

        public bool visible;
        /// <summary>
        /// Marker fade amount from 0 to 1; it moves by 10 per time unit, so a full fade in or out
        /// takes 0.1 units.
        /// </summary>
        public float visFrame;

        /// <summary>
        /// Collision code the point came from; SetChar forces 21.
        /// </summary>
        public int col;

        public void Update(float frameTime)
        {
            // Horizontal window around the scroll position. It doubles when zoomed out past -25,
            // while the vertical window stays at 1000.
            float range = 1000f;

            if (ScrollManager.zoom < -25f)
            {
                range = 2000f;
            }

            if (point.X > ScrollManager.scroll.X - range && point.X < ScrollManager.scroll.X + range &&
                point.Y > ScrollManager.scroll.Y - 1000 && point.Y < ScrollManager.scroll.Y + 1000)
            {
                frame += frameTime;

                // Subtracting instead of zeroing keeps the overshoot: with frame 1.05 and a roll
                // of 0.7, the next glint comes after 0.65 more units.
                if (frame > 1f)
                {
                    frame -= Rand.GetRandomFloat(0.6f, 0.8f);
                    // Code 22 points glint only while the session's lunaFrame is positive; points
                    // with any other code always glint.
                    if (col != 22 || GameSessionMgr.gameSession.lunaFrame > 0f)
                    {
                        ParticleManager.AddAdditiveParticle(ParticleCatalog.GRAPPLE_GLINT,
                            point, Vector2.Zero, 0f, 0f, 0, 0, -1);
                    }
                }

                if (visible)
                {
                    if (visFrame < 1f)
                    {
                        visFrame += frameTime * 10f;

                        if (visFrame > 1f)
                        {
                            visFrame = 1f;
                        }
                    }
                }
                else
                {
                    if (visFrame > 0f)
                    {
                        visFrame -= frameTime * 10f;

                        if (visFrame < 0f)
                        {
                            visFrame = 0f;
                        }
                    }
                }


                // Cleared on every update, so visibility lasts only until the next Update unless
                // something sets it again in between, and the fade-in above advances only while it
                // keeps being set.
                visible = false;
            }
            else
            {
                // Out of range, the marker is hidden at once with no fade-out.
                visible = false;
                visFrame = 0f;
            }
        }

        public void Draw()
        {
            // Only character-attached grapples draw the stun cross.
            if (charIdx > -1)
            {
                Character c = CharMgr.character[charIdx];

                if (c.update.grappleStunFrame > 1f)
                {
                    // fr fades the cross in over the first unit after the stun timer passes 1,
                    // then holds at 1.
                    float fr = c.update.grappleStunFrame - 1f;

                    if (fr > 1f)
                    {
                        fr = 1f;
                    }

                    float width = Game1.Instance.GraphicsDevice.Viewport.Width;
                    float height = Game1.Instance.GraphicsDevice.Viewport.Height;

                    Vector2 viewPort = new Vector2(width, height);
                    Vector2 loc = ScrollManager.GetScreenLoc(point, 0);
                    // Maps from ScrollManager's virtual screenSize to real viewport pixels,
                    // scaling about the centre, so a point at the virtual centre lands on the
                    // viewport centre.
                    loc = viewPort / 2f + (loc - ScrollManager.screenSize / 2f) * (viewPort / ScrollManager.screenSize);

                    float scale = height / ScrollManager.screenSize.Y;
                    scale *= 0.3f;

                    // a blinks with a period of 0.1 stun units. Within each cycle it is off for
                    // the first half, ramps up over 0.5–0.6, holds full over 0.6–0.9 and ramps
                    // down to 0 at 1.0. For a stun timer of 1.57 the cycle position is 0.7, so a =
                    // 1.
                    float a = c.update.grappleStunFrame * (1f / 0.1f);

                    a = a - (int)a;

                    if (a < 0.5f)
                    {
                        a = 0f;
                    }
                    else if (a < 0.6f)
                    {
                        a = (a - 0.5f) * 10f;
                    }
                    else if (a < 0.9f)
                    {
                        a = 1f;
                    }
                    else
                    {
                        a = 1f - a;
                        a *= 10f;
                    }

                    if (a > 0f)
                    {
                        // Two stretched bars at right angles form a cross that turns as the stun
                        // timer grows.
                        for (int i = 0; i < 2; i++)
                        {
                            texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(
                                loc,
                                0, // cell 0, the bar GrappleGlint also makes its cross from
                                ScrollManager.cannedDepth[0] * new Vector2(2f, 0.5f) * scale,
                                c.update.grappleStunFrame + ((float)i * MathHelper.PiOver2),
                                1f, 1f, 1f, a * fr, 0.65005004f);
                        }
                    }
                }
            }

            if (visFrame > 0f)
            {
                float width = Game1.Instance.GraphicsDevice.Viewport.Width;
                float height = Game1.Instance.GraphicsDevice.Viewport.Height;

                Vector2 viewPort = new Vector2(width, height);
                Vector2 loc = ScrollManager.GetScreenLoc(point, 0);
                loc = viewPort / 2f + (loc - ScrollManager.screenSize / 2f) * (viewPort / ScrollManager.screenSize);

                for (int i = 0; i < 3; i++)
                {
                    // The sine term adds a pop mid-fade: at visFrame 0.5 the scale is half the
                    // base plus 0.45, and at 1 it is the base alone.
                    float scale = height / ScrollManager.screenSize.Y * visFrame + (float)Math.Sin(visFrame * MathHelper.Pi) * 0.45f;
                    scale *= 0.3f;

                    bool arrowDraw = false;

                    // Clamps the marker inside the top 20% and the left and right 15% margins; the
                    // bottom is not clamped. loc keeps its clamped value into the next loop pass.
                    if (loc.Y < height * 0.2f)
                    {
                        loc.Y = height * 0.2f;
                        arrowDraw = true;
                    }

                    if (loc.X < width * 0.15f)
                    {
                        loc.X = width * 0.15f;
                        arrowDraw = true;
                    }

                    if (loc.X > width * 0.85f)
                    {
                        loc.X = width * 0.85f;
                        arrowDraw = true;
                    }


                    // Three glow copies turned 2.0943952 radians, a third of a turn, apart,
                    // spinning as visFrame changes.
                    texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(
                        loc,
                        0, // cell 0, the soft round glow
                        ScrollManager.cannedDepth[0] * new Vector2(1f, 1f) * scale,
                        (float)visFrame + ((float)i * 2.0943952f),
                        1f, 1f, 1f, 0.5f, 0.65005004f);

                    // The arrow is the 64-pixel interface cell at column 2, row 8, centred on the
                    // clamped point at twice the glow scale.
                    if (arrowDraw)
                    {
                        SpriteTools.sprite.Draw(UIRender.interfaceTex, loc,
                            new Common.Rectangle(2 * 64, 8 * 64,
                            1 * 64, 1 * 64), new Color(1f, 1f, 1f, 1f),
                            -MathHelper.PiOver2, new Vector2(32, 32), ScrollManager.cannedDepth[0] * new Vector2(1f, 1f) * scale * 2f, SpriteEffects.None, 0.0f);
                    }
                }
            }
        }

        public void Set(int x, int y, Vector2 point, int col)
        {
            this.x = x;
            this.y = y;

            // -1 stops Draw from reading a character for this point.
            charIdx = -1;
            this.point = point;
            this.col = col;
        }

        public void SetChar(int charIdx)
        {
            // x and y of -1 mark that the grapple has no tile.
            this.x = -1;
            this.y = -1;
            this.charIdx = charIdx;
            point = new Vector2();
            // Tile code 21, the plain grapple point (22 works only under luna).
            col = 21;

            Character c = CharMgr.character[charIdx];
            // Only this call reads headVec; Update and Draw use point as stored here.
            point = c.draw.headVec;
        }
    }
}
