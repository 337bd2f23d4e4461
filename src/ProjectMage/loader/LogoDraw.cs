/*
 * Draws the startup splash and the animated menu logo from one texture sheet that Init loads, so
 * Init must run before either draw. Update and Draw run the splash: frame counts seconds through
 * two fading logos, then the turning runes and IDX_MAGE_LOGO. After 6 s, once loading is done,
 * earlyOutFrame fades it out and sets complete. That step resets logoInFrame, which UpdateMenu
 * advances to time two sounds while DrawMenu layers the logos. DrawMenu also fades them with
 * gameSession.worldWarpFrame.
 */
using System;
using Common;
using Common.io;
using ProjectMage.gamestate;
using ProjectMage.texturesheet;
using ProjectMage.sfx;
using ProjectMage.particles;
using Cartographer.TextureSheet;

namespace ProjectMage.loader
{
    public class LogoDraw
    {
        /// <summary>
        /// One sheet shared by every draw here. The sprite indices are the IDX_ constants.
        /// </summary>
        private static XTexture xTex;
        public const int IDX_SKA_LOGO = 0;
        public const int IDX_DEV_LOGO = 1;
        public const int IDX_RUNES_1 = 2;

        public const int IDX_MAGE_LOGO = 3;

        public const int IDX_SHADOW = 4;

        public const int IDX_SALT_LOGO = 5;

        public const int IDX_SALT_BLOOM = 6;

        /// <summary>
        /// Update counts splash seconds in frame, and UpdateMenu keeps advancing it as a rotation
        /// angle wrapped at 20π.
        /// </summary>
        public static float frame = 0.0f;
        public static bool complete = false;
        /// <summary>
        /// Seconds since loading finished after the 6 s mark. Draw caps every fade at 1 -
        /// earlyOutFrame, so the splash fades out over one second.
        /// </summary>
        public static float earlyOutFrame = 0.0f;
        /// <summary>
        /// Menu timeline in seconds. UpdateMenu clamps it at 10.
        /// </summary>
        public static float logoInFrame = 0.0f;

        public static bool splashHidden = false;

        internal static void Init(ContentManager Content)
        {
            // The sprite layout is read from the .zsx file through FileMgr.reader before the file
            // is closed. The texture itself comes from the content manager.
            FileMgr.Open("Content/gfx/logos.zsx");
            xTex = new XTexture();
            xTex.ReadData(FileMgr.reader);
            xTex.texture = Content.Load<Texture2D>("gfx/logos");
            FileMgr.Close();
        }

        internal static void Update(float frameTime)
        {
            frame += frameTime;

            float logoCycle = 6.0f;
            // Nothing ends before the 6 s of splash logos have played, even if loading finished
            // earlier. The splash completes once more than one second has built up in
            // earlyOutFrame after both conditions hold.
            if (frame >= logoCycle)
            {
                if (Loader.isLoadComplete)
                {
                    earlyOutFrame += frameTime;
                    if (earlyOutFrame > 1.0f)
                    {
                        LogoDraw.complete = true;
                        // worldWarpOutFrame is set to 2 and logoInFrame restarts, so the menu
                        // animation begins at zero.
                        GameSessionMgr.gameSession.worldWarpOutFrame = 2.0f;
                        logoInFrame = 0f;
                    }
                }
            }


        }

        internal static void UpdateMenu(float frameTime)
        {
            float lastLogoInFrame = logoInFrame;
            logoInFrame += frameTime;
                

            
            // Comparing the old and new time plays each sound once, on the frame that crosses 0.1
            // s or 2.3 s, however long that frame is.
            if (logoInFrame > 0.1f && lastLogoInFrame <= 0.1f)
            {
                Sound.PlaySnd(Sound.sfxIdx, "logo", ScrollManager.scroll, false);
            }
            if (logoInFrame > 2.3f && lastLogoInFrame <= 2.3f)
            {
                Sound.PlaySnd(Sound.sfxIdx, "intro", ScrollManager.scroll, false);
            }

            // The last menu threshold is 9 s in GetVert, so clamping at 10 keeps every stage
            // reached.
            if (logoInFrame > 10.0f)
            {
                logoInFrame = 10.0f;
            }

            frame += frameTime;

            // Wraps frame by ten full turns. For the rune angle frame * 0.1 this equals exactly
            // one turn, so that rotation shows no jump.
            if (frame > 6.2831856f * 10.0f)
            {
                frame -= 6.2831856f * 10.0f;
            }


        }


        /// <summary>
        /// Returns 0 until 3.5 s, then eases from 0 to -1 along a half cosine by 9 s and stays at
        /// -1. For example, at 6.25 s, the midpoint, cos(π/2) = 0 gives -0.5.
        /// </summary>
        internal static float GetVert()
        {
            float waitVert = 0f;
            float logoFrame1 = 3.5f;
            float logoFrame2 = 9.0f;

            if (logoInFrame > logoFrame1 && logoInFrame < logoFrame2)
            {
                waitVert -= 0.5f - (float)System.Math.Cos((logoInFrame - logoFrame1) / (logoFrame2 - logoFrame1) * Math.PI) * 0.5f;
            }
            else if (logoInFrame >= logoFrame2)
            {
                waitVert = -1f;
            }

            return waitVert;
        }
        internal static void DrawMenu()
        {

            Vector2 scrSize = new Vector2((float)Game1.Instance.GraphicsDevice.Viewport.Width,
                                        (float)Game1.Instance.GraphicsDevice.Viewport.Height);

            Vector2 hsScrSize = scrSize * new Vector2(0.5f, 0.5f);

            float vert = GetVert();
            // As vert goes to -1, the logo centre moves from 40% to 25% of the screen height.
            Vector2 vLogoSize = scrSize * new Vector2(0.5f, 0.4f + (vert * 0.15f));

            // Half of the height ratio to 1080, for example 0.5 at 1080 lines. The next step
            // shrinks it by up to 10% as vert reaches -1.
            float scale = (float)Game1.Instance.GraphicsDevice.Viewport.Bounds.Height / 1080.0f;
            scale *= 0.5f;
            scale *= 1.0f + vert * 0.1f;

            float runeVis = 0.0f;
            if (logoInFrame > 3.0f)
            {
                // runeVis ramps from 0 to 1 between 3 s and 5 s. During a world warp it drops by
                // (3 - worldWarpFrame) / 2, so worldWarpFrame 2 removes 0.5.
                runeVis = (logoInFrame - 3.0f) * 0.5f;
                if (runeVis > 1.0f)
                {
                    runeVis = 1.0f;
                }
                if (GameSessionMgr.gameSession.worldWarpFrame > 0f)
                {
                    runeVis -= (3.0f - GameSessionMgr.gameSession.worldWarpFrame) / 2f;
                }

                Textures.tex[ParticleManager.spritesTexIdx].Draw(vLogoSize,
                    ParticleManager.liveOutlineIndex, new Vector2(20.0f, 8.0f) * scale, 0f, 0f, 0f, 0f, runeVis * 0.5f);

                for (int i = 0; i < 3; i++)
                {
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(vLogoSize,
                        ParticleManager.glyph[i], new Vector2(8.0f, 8.0f) * scale, ((float)i - 0.8f) * frame * 0.1f, 0f, 0f, 0f, runeVis * 0.5f);
                }
            }

            // Layers 0 to 2 each start after their own delay: 0.6 s, none, and 2.9 s at half
            // speed. After the halving below, each reaches full alpha when its ramp hits 2. For
            // example, layer 1 is at full alpha at 2 s, layer 0 at 2.6 s and layer 2 at 6.9 s.
            for (int i = 0; i < 3; i++)
            {
                float logoFall = logoInFrame;
                switch (i)
                {
                    case 0:
                        logoFall = logoInFrame - 0.6f;
                        break;
                    case 1:
                        logoFall = logoInFrame;
                        break;
                    case 2:
                        logoFall = (logoInFrame - 2.9f) * 0.5f;
                        break;
                    case 3:
                        logoFall = (logoInFrame - 2.8f) * 0.5f;
                        break;
                }
                logoFall *= 0.5f;

                if (logoFall > 0f)
                {
                    int tIdx = 2;
                    float tScale = 1.2f;
                    float tRot = 0f;
                    float tVis = 1.0f;
                    float tRed = 1.0f;
                    float tGreen = 1.0f;
                    float tBlue = 1.0f;

                    float tAlpha = logoFall;
                    if (tAlpha > 1.0f)
                    {
                        tAlpha = 1.0f;
                    }
                    switch (i)
                    {
                        // After 3 s tVis falls by 0.135 per second and only caps red and green
                        // once it drops below 0.2, at about 5.96 s, while blue stays 0.2. After 5
                        // s alpha falls at the same rate to a floor of 0.5, which the 0.25 factor
                        // then turns into 0.125.
                        case 0:
                            tIdx = IDX_RUNES_1;
                            tRot = frame * 0.1f;
                            tVis = 0.6f;
                            tRed = tGreen = tBlue = 0.2f;
                            if (logoInFrame > 3.0f)
                            {
                                tVis -= (logoInFrame - 3.0f) * 0.135f;
                                if (tVis < tRed)
                                {
                                    tRed = tVis;
                                }
                                if (tVis < tGreen)
                                {
                                    tGreen = tVis;
                                }

                                if (logoInFrame > 5.0f)
                                {
                                    tAlpha -= (logoInFrame - 5.0f) * 0.135f;
                                    if (tAlpha < 0.5f)
                                    {
                                        tAlpha = 0.5f;
                                    }
                                }
                            }
                            tAlpha *= 0.25f;
                            break;
                        // The same darkening as layer 0 on sprite 3, without rotation and with an
                        // alpha factor of 0.8.
                        case 1:
                            tIdx = 3;
                            tVis = 0.6f;
                            tRed = tGreen = tBlue = 0.2f;
                            if (logoInFrame > 3.0f)
                            {
                                tVis -= (logoInFrame - 3.0f) * 0.135f;
                                if (tVis < tRed)
                                {
                                    tRed = tVis;
                                }
                                if (tVis < tGreen)
                                {
                                    tGreen = tVis;
                                }
                                if (logoInFrame > 5.0f)
                                {
                                    tAlpha -= (logoInFrame - 5.0f) * 0.135f;
                                    if (tAlpha < 0.5f)
                                    {
                                        tAlpha = 0.5f;
                                    }
                                }
                            }
                            tAlpha *= 0.8f;
                            break;
                        case 2:
                            tIdx = 4;
                            tAlpha *= 0.35f;
                            break;
                        case 3:
                            tIdx = 5;
                            break;
                    }
                    // While warping, alpha is multiplied by worldWarpFrame - 2, so it halves at
                    // 2.5 and reaches zero at 2.
                    if (GameSessionMgr.gameSession.worldWarpFrame > 0f)
                    {
                        tAlpha *= GameSessionMgr.gameSession.worldWarpFrame - 2f;
                    }
                    xTex.Draw(vLogoSize,
                        tIdx, 
                        new Vector2(1f, 1f) * scale * tScale, tRot, tRed, tGreen, tBlue, tAlpha);



                    // Sprite 2 gets a second copy turned half a turn.
                    if (tIdx == 2)
                    {
                        xTex.Draw(vLogoSize,
                        tIdx, 
                        new Vector2(1f, 1f) * scale * tScale, tRot + (float)(Math.PI), tRed, tGreen, tBlue, tAlpha);
                    }

                   
                }
            }

            // Two more sprites start at 2 s. Sprite 6 rises from 0 at 2.25 s to 1 at 2.5 s, then
            // eases to 0.75 at 3 s and holds. Sprite 5 rises to 1 by 2.5 s, eases to 0.5 at 3.5 s
            // and holds.
            float subLogoFall = logoInFrame - 2.0f;
            if (subLogoFall > 0f)
            {
                float tScale = 1.2f;
                float tAlpha = 1.0f;

                float tVis = 1.0f;
                float tRed = 1.0f;
                float tGreen = 1.0f;
                float tBlue = 1.0f;

                tAlpha = subLogoFall;
                tAlpha = 0f;
                if (subLogoFall > 1.0f)
                {
                    tAlpha = 0.75f;
                }
                else if (subLogoFall > 0.5f)
                {
                    tAlpha = 1.0f - ((subLogoFall - 0.5f) * 0.50f);
                }
                else if (subLogoFall > 0.25f)
                {
                    tAlpha = ((subLogoFall - 0.25f) * 4.0f);
                }

                if (GameSessionMgr.gameSession.worldWarpFrame > 0f)
                {
                    tAlpha *= GameSessionMgr.gameSession.worldWarpFrame - 2f;
                    
                }

                // This check also hides the sprite once the warp factor brings alpha to zero or
                // below.
                if (tAlpha > 0f)
                {
                    xTex.Draw(vLogoSize, 6, new Vector2(1f, 1f) * scale * tScale * 1.35f, 0f, tVis, tRed, tGreen, tAlpha);
                }


                if (subLogoFall < 0.5f)
                {
                    tAlpha = subLogoFall * 2.0f;
                }
                else if (subLogoFall < 1.5f)
                {
                    tAlpha = 1.0f - ((subLogoFall - 0.5f) * 0.50f);
                }
                else
                {
                    tAlpha = 0.5f;
                }

                if (GameSessionMgr.gameSession.worldWarpFrame > 0f)
                {
                    tAlpha *= GameSessionMgr.gameSession.worldWarpFrame - 2f;

                }

                if (tAlpha > 0f)
                {
                    xTex.Draw(vLogoSize, 5, new Vector2(1f, 1f) * scale * tScale, 0f, tVis, tRed, tGreen, tAlpha);
                }
            }

        } 
        /// <summary>
        /// Splash drawing, driven only by Update's frame. It clears to black and, between
        /// BeginAlpha and End, draws one stage at the screen centre at half scale per 1080 lines.
        /// </summary>
        internal static void Draw(GraphicsDevice graphicsDevice)
        {
            Vector2 screenSize = new Vector2((float)Game1.Instance.GraphicsDevice.Viewport.Width,
                                        (float)Game1.Instance.GraphicsDevice.Viewport.Height);

            graphicsDevice.Clear(Color.Black);

            SpriteTools.BeginAlpha();

            float centerScroll = screenSize.Y / 1080.0f;
            centerScroll *= 0.5f;

            float transitionStart = 3.0f;
            float transitionMid = 6.0f;

            // Caps the fade in every stage. It only falls below 1 once frame has passed 6 s, so in
            // practice it fades the final stage out.
            float earlyOutFade = 1.0f - earlyOutFrame;

            if (frame < transitionStart)
            {
                float logoFade = 1.0f;

                // Each logo fades in over its first 0.5 s and out over its last 0.5 s. For
                // example, at 2.8 s the first logo is at (3 - 2.8) * 2 = 0.4. The logo also grows
                // by 1% per second.
                if (frame < 0.5f)
                {
                    logoFade = frame * 2.0f;
                }

                if (frame > transitionStart - 0.5f)
                {
                    logoFade = (transitionStart - frame) * 2.0f;
                }

                float logoScale = 1.0f + frame * 0.01f;

                if (logoFade > earlyOutFade)
                {
                    logoFade = earlyOutFade;
                }

                xTex.Draw(screenSize / 2,
                        IDX_SKA_LOGO, new Vector2(1f, 1f) * centerScroll * logoScale, 0f, 1f, 1f, 1f, logoFade);
            }
            else if (frame < transitionMid)
            {
                float logoFade = 1.0f;

                if (frame < transitionStart + 0.5f)
                {
                    logoFade = (frame - transitionStart) * 2.0f;
                }

                if (frame > transitionMid - 0.5f)
                {
                    logoFade = (transitionMid - frame) * 2.0f;
                }

                float logoScale = 1.0f + (frame - transitionStart) * 0.01f;

                if (logoFade > earlyOutFade)
                {
                    logoFade = earlyOutFade;
                }

                xTex.Draw(screenSize / 2,
                        IDX_DEV_LOGO, new Vector2(1f, 1f) * centerScroll * logoScale, 0f, 1f, 1f, 1f, logoFade);
            }
            else
            {
                float logoFade = 1.0f;

                if (frame < transitionMid + 0.5f)
                {
                    logoFade = (frame - transitionMid) * 2.0f;
                }

                // The final stage only fades in. Its scale pulses by 0.85% with sin(frame), and
                // both rune copies turn at frame radians, half a turn apart.
                float logoScale = 1.0f + (float)(Math.Sin((double)frame) * 0.0085);

                if (logoFade > earlyOutFade)
                {
                    logoFade = earlyOutFade;
                }

                xTex.Draw(screenSize / 2,
                        IDX_RUNES_1, new Vector2(1f, 1f) * centerScroll * logoScale, frame, 1f, 1f, 1f, logoFade);
                xTex.Draw(screenSize / 2,
                        IDX_RUNES_1, new Vector2(1f, 1f) * centerScroll * logoScale, frame + (float)(Math.PI), 1f, 1f, 1f, logoFade);

                // IDX_MAGE_LOGO fades through its colour channels with alpha held at 1, so it
                // darkens toward the black background instead of becoming transparent.
                xTex.Draw(screenSize / 2,
                        IDX_MAGE_LOGO, new Vector2(1f, 1f) * centerScroll * logoScale * 0.7f, 0, logoFade, logoFade, logoFade, 1f);

            }

            SpriteTools.End();
        }     


    }
}
