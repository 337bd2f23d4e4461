/*
 * Renders one game frame through a chain of full-screen render targets. Init loads the shader
 * effects and CreateTargets builds the targets at screen size; both must run before DrawGame.
 * DrawGame first writes depth, then draws the background, back map layers, particles, entities and
 * characters into backTarg. RefractDraw then receives both targets, and from then on water,
 * foreground particles, front map layers and glows are drawn into auxTarg. DrawPost reads auxTarg
 * through the post effect into sceneTarg and adds the BlastMgr shockwave. Bloom then draws from
 * sceneTarg before the player, meter, version and session overlays.
 */
using System;
using System.Linq;
using Common;
using ProjectMage.player;
using SalmonMaps.director;
using ProjectMage.particles;
using ProjectMage.gamestate;
using SalmonMaps.map.glows;
using ProjectMage.character;
using SalmonMaps.director.bloom;
using ProjectMage.gamestate.outro;
using SalmonMaps.map;

namespace ProjectMage.director
{
    public class GameDraw
    {
        /// <summary>
        /// Full-screen targets made by CreateTargets. lightTarg receives glows and bloom, sceneTarg
        /// the post-processed frame, backTarg the back half of the scene and auxTarg the front
        /// half. postTarg is handed to the post effect as its refraction texture.
        /// </summary>
        public static RenderTarget2D lightTarg;
        public static RenderTarget2D sceneTarg;
        public static RenderTarget2D backTarg;
        public static RenderTarget2D auxTarg;
        public static RenderTarget2D postTarg;
        public static RenderTarget2D paletteTarget;
        
        /// <summary>
        /// Effects loaded by Init. They stay null until it runs, so DrawGame and DrawPost must not
        /// be called earlier.
        /// </summary>
        public static Common.Effect alphaClipEffect;
        public static Common.Effect bloomTintEffect;
        public static Common.Effect bloomTintGradientEffect;
        public static Common.Effect depthOnlyEffect;
        public static Common.Effect postEffect;
        public static Common.Effect characterEffect;
        public static Common.Effect characterClothEffect;
        public static Common.Effect glowWeapEffect;
        public static Common.Effect weaponEffect;

        /// <summary>
        /// Device stored by Init and used by DrawGame. CreateTargets takes its own device
        /// parameter, which hides this field inside that method.
        /// </summary>
        private static GraphicsDevice GraphicsDevice;
        public static void Init(GraphicsDevice dev, ContentManager Content)
        {
            GraphicsDevice = dev;

            alphaClipEffect = Content.Load<Common.Effect>("fx/alphaclip");
            bloomTintEffect = Content.Load<Common.Effect>("fx/bloomtint");
            depthOnlyEffect = Content.Load<Common.Effect>("fx/depthonly");
            postEffect = Content.Load<Common.Effect>("fx/post");
            bloomTintGradientEffect = Content.Load<Common.Effect>("fx/bloomtintgradient");
            characterEffect = Content.Load<Common.Effect>("fx/character");
            characterClothEffect = Content.Load<Common.Effect>("fx/charactercloth");
            glowWeapEffect = Content.Load<Common.Effect>("fx/glowweap");
            weaponEffect = Content.Load<Common.Effect>("fx/weapon");
        }
        public static void CreateTargets(
            GraphicsDevice GraphicsDevice, SurfaceFormat surfaceFormat)
        {
            // Targets take the size of ScrollManager.screenSize at the moment of the call only,
            // and the int casts truncate any fractional size.
            float wid = ScrollManager.screenSize.X;
            float hei = ScrollManager.screenSize.Y;
            
            // backTarg is the only target here with a depth buffer, and the DrawDepth passes in
            // DrawGame write into it before any colour is drawn.
            backTarg = FrameworkImpl.CreateRenderTarget2D("backTarg",GraphicsDevice, (int)wid, (int)hei, 
                false, surfaceFormat, DepthFormat.Depth16, 0, 
                RenderTargetUsage.DiscardContents);
            // auxTarg uses PreserveContents so what is drawn into it survives being unbound and
            // bound again; the other targets use DiscardContents.
            auxTarg = FrameworkImpl.CreateRenderTarget2D("auxTarg",GraphicsDevice, (int)wid, (int)hei,
                false, surfaceFormat, DepthFormat.None, 0, 
                RenderTargetUsage.PreserveContents);
            lightTarg = FrameworkImpl.CreateRenderTarget2D("lightTarg",GraphicsDevice, (int)wid, (int)hei,
                false, surfaceFormat, DepthFormat.None, 0,
                RenderTargetUsage.DiscardContents);
            sceneTarg = FrameworkImpl.CreateRenderTarget2D("sceneTarg",GraphicsDevice, (int)wid, (int)hei,
                false, surfaceFormat, DepthFormat.None, 0, 
                RenderTargetUsage.DiscardContents);
            postTarg = FrameworkImpl.CreateRenderTarget2D("postTarg", GraphicsDevice, (int)wid, (int)hei,
                false, surfaceFormat, DepthFormat.None, 0, RenderTargetUsage.DiscardContents);

            // Bloom, water and refraction build their own targets with the same surface format.
            BloomComponent.CreateTargs(GraphicsDevice, surfaceFormat);
            Water.CreateTarg(GraphicsDevice, surfaceFormat);
            RefractDraw.CreateTarg(GraphicsDevice, surfaceFormat);
        }

        public static void DrawGame()
        {
            // Only player 0 supplies the camera, layer and indoor state used for the whole frame.
            Map map = GameSessionMgr.gameSession.mapMgr.map;
            GlowMgr glowMgr = GameSessionMgr.gameSession.mapMgr.glowMgr;
            Player player = PlayerMgr.player[0];
            
            // Background and water level are reset every frame, and DrawBackground then chooses
            // the background again from the current layer.
            map.background = (int)MapCatalog.MapBackgrounds.BLACK;
            Water.waterLev = -1;

            //Before the normal draw, blead any smashmgr input into the mapmgr
            //(we can't blead it in during update because it changes loop order)
            GameSessionMgr.gameSession.mapMgr.smashMgr.BeforeDraw();
            
            //Setup players for begin of draw loop
            PlayerMgr.Prepare(GraphicsDevice);
            //Everything below goes to the back target

            GraphicsDevice.SetRenderTarget(backTarg);
            
            CharMgr.UpdateLists();

            // Depth is written back to front, higher layer numbers first. At indoors 1 or above
            // the indoor layers 18 to 11 are written, at 0 or below the outdoor layers 10 to 0. A
            // value strictly between 0 and 1 writes no depth at all.
            if (!GameState.disableDepthDraw)
            {
                if (player.camMgr.indoors >= 1)
                {
                    map.DrawDepth(18, true, alphaClipEffect, player);
                    map.DrawDepth(17, true, alphaClipEffect, player);
                    map.DrawDepth(16, true, alphaClipEffect, player);
                    map.DrawDepth(15, true, alphaClipEffect, player);
                    map.DrawDepth(14, true, alphaClipEffect, player);
                    map.DrawDepth(13, true, alphaClipEffect, player);
                    map.DrawDepth(12, true, alphaClipEffect, player);
                    map.DrawDepth(11, true, alphaClipEffect, player);
                }
                if (player.camMgr.indoors <= 0)
                {
                    map.DrawDepth(10, false, alphaClipEffect, player);
                    map.DrawDepth(9, false, alphaClipEffect, player);
                    map.DrawDepth(8, false, alphaClipEffect, player);
                    map.DrawDepth(7, false, alphaClipEffect, player);
                    map.DrawDepth(6, false, alphaClipEffect, player);
                    // Water depth is written between outdoor map layers 6 and 5.
                    Water.DrawDepth(depthOnlyEffect, 5);
                    map.DrawDepth(5, false, alphaClipEffect, player);
                    map.DrawDepth(4, false, alphaClipEffect, player);
                    map.DrawDepth(3, false, alphaClipEffect, player);
                    map.DrawDepth(2, false, alphaClipEffect, player);
                    map.DrawDepth(1, false, alphaClipEffect, player);
                    map.DrawDepth(0, false, alphaClipEffect, player);
                }
            }

            // The background comes after depth but before any map colour layer.
            DrawBackground(map, player);

            map.mapDraw.DrawMoon(player.camMgr.curLayer, player.camMgr.prevLayer, player.camMgr.layerTransitionFrame);
            
            //now the main layers
            if (player.camMgr.indoors > 0)
            {
                // Back layers are weighted by how far indoors the camera is. At indoors 0.25 the
                // indoor layers 11 to 15 draw with 0.25 and the outdoor layers 0 to 5 with 0.75.
                // Both sets draw during a blend, and only one set draws at exactly 0 or 1.
                map.Draw(
                    11, true, glowMgr, bloomTintGradientEffect, player.camMgr.indoors,player);
                map.Draw(
                    12, true, glowMgr, bloomTintGradientEffect, player.camMgr.indoors,player);
                map.Draw(
                    13, true, glowMgr, bloomTintGradientEffect, player.camMgr.indoors, player);
                map.Draw(
                    14, true, glowMgr, bloomTintGradientEffect, player.camMgr.indoors, player);
                map.Draw(
                    15, true, glowMgr, bloomTintGradientEffect, player.camMgr.indoors, player);
            }
            if (player.camMgr.indoors < 1)
            {
                map.Draw(
                    0, false, glowMgr, bloomTintGradientEffect, 1 - player.camMgr.indoors, player);
                map.Draw(
                    1, false, glowMgr, bloomTintGradientEffect, 1 - player.camMgr.indoors,player);
                map.Draw(
                    2, false, glowMgr, bloomTintGradientEffect, 1 - player.camMgr.indoors,player);
                map.Draw(
                    3, false, glowMgr, bloomTintGradientEffect, 1 - player.camMgr.indoors, player);
                map.Draw(
                    4, false, glowMgr, bloomTintGradientEffect, 1 - player.camMgr.indoors, player);
                map.Draw(
                    5, false, glowMgr, bloomTintGradientEffect, 1 - player.camMgr.indoors, player);
            }
            //everything before here is fixed, afterwards sorted by Y position

            SpriteTools.BeginSubtractive(null);
            // Subtractive back particles and, when the blood option is on, map blood share one
            // subtractive batch before entities are drawn.
            ParticleManager.Draw(ParticleManager.BACK_SUB);
            if (ProjectMage.config.ConfigMgr.blood)
            {
                ParticleManager.mapBloodMgr.Draw();
            }
            SpriteTools.End();

            //now draw everything else together, mixing dots in with the entities and particles
            SpriteTools.BeginAlpha();
            
            // Entities, normal back particles and back dots share one alpha batch.
            GameSessionMgr.gameSession.mapMgr.entityMgr.Draw(player.camMgr.indoors);
            ParticleManager.Draw(ParticleManager.BACK_NORMAL);
            player.camMgr.dotsMgr.DrawBackNormal();
            SpriteTools.End();

            SpriteTools.BeginAdditive();
            ParticleManager.Draw(ParticleManager.BACK_ADD);
            player.camMgr.dotsMgr.DrawBackAdditive();
            SpriteTools.End();

            // Refraction runs only after every back element has been drawn to backTarg.
            RefractDraw.Draw(auxTarg, backTarg, GameSessionMgr.gameSession.mapMgr.glowMgr);

            //create waterMap, which must be created after everything else is drawn because it pokes into the glowMap
            SpriteTools.BeginAdditive();
            GameSessionMgr.gameSession.mageMgr.DrawMageAdditive();
            PlayerMgr.DrawXPPiles();
            SpriteTools.End();

            CharMgr.Draw(false);

            // Glows are prepared against lightTarg before Water.Prepare runs and before auxTarg is
            // bound.
            glowMgr.Prepare(ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx], lightTarg, map);
            Water.Prepare(auxTarg);
            // From here every draw goes to auxTarg, which DrawPost later reads as its source.
            GraphicsDevice.SetRenderTarget(auxTarg);
            Water.Draw(auxTarg,5.99f);
            SpriteTools.BeginSubtractive(null);
            ParticleManager.Draw(ParticleManager.FORE_SUB);
            SpriteTools.End();

            SpriteTools.BeginAlpha();
            ParticleManager.Draw(ParticleManager.FORE_NORMAL);
            player.camMgr.dotsMgr.DrawForeNormal();
            SpriteTools.End();
            SpriteTools.BeginAdditiveForeground();
            ParticleManager.Draw(ParticleManager.FORE_ADD);
            SpriteTools.End();

            // Threshold particles are drawn outside any SpriteTools batch opened here.
            ParticleManager.Draw(ParticleManager.THRESH);

            // Front layers use the same indoors weighting as the back layers, and they are drawn
            // after characters and particles so they cover them.
            if (player.camMgr.indoors > 0)
            {
                map.Draw(
                    16, true, glowMgr, bloomTintGradientEffect, player.camMgr.indoors, player);
                map.Draw(
                    17, true, glowMgr, bloomTintGradientEffect, player.camMgr.indoors, player);
                map.Draw(
                    18, true, glowMgr, bloomTintGradientEffect, player.camMgr.indoors, player);
            }
            if (player.camMgr.indoors < 1)
            {
                map.Draw(
                    6, false, glowMgr, bloomTintGradientEffect, 1 - player.camMgr.indoors, player);
                map.Draw(
                    7, false, glowMgr, bloomTintGradientEffect, 1 - player.camMgr.indoors, player);
                map.Draw(
                    8, false, glowMgr, bloomTintGradientEffect, 1 - player.camMgr.indoors, player);
                map.Draw(
                    9, false, glowMgr, bloomTintGradientEffect, 1 - player.camMgr.indoors, player);
                map.Draw(
                    10, false, glowMgr, bloomTintGradientEffect, 1 - player.camMgr.indoors, player);
            }

            // Fore additive dots and every collected glow go into one additive batch, and glowMgr
            // is cleared right after its Draw.
            SpriteTools.BeginAdditiveForeground();
            player.camMgr.dotsMgr.DrawForeAdditive();
            glowMgr.Draw(ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx]);
            glowMgr.Clear();
            SpriteTools.End();

            //Apply screen tint
            LayerTintCatalog.PrepareMainEffect(player.camMgr.curLayer,player.camMgr.prevLayer,
                player.camMgr.layerTransitionFrame, player);

            // Sampler slot 1 is emptied before the post pass, since a render target cannot be
            // bound for output while it is still set as a texture input.
            GraphicsDevice.Textures[1] = null;

            // RefractDraw prepares postTarg before DrawPost binds it as the post effect's
            // refractTexture.
            RefractDraw.PreparePostTarg(GraphicsDevice, postTarg);
            DrawPost(GraphicsDevice, auxTarg,postTarg, sceneTarg);
            //Push light up onto lightTarg
            BloomComponent.Draw(null, sceneTarg, lightTarg);
            
            // These overlays are drawn after the post and bloom passes have run.
            SpriteTools.BeginAlpha();
            PlayerMgr.Draw();
            ProjectMage.hud.FPSMeter.Draw();
            GameVersion.Draw();
            SpriteTools.End();
            GameSessionMgr.Draw();
        }
        /// <summary>
        /// Random source for the per-frame desaturation jitter in DrawPost.
        /// </summary>
        private static Rand Rand = new Rand();
        /// <summary>
        /// Draws srcTarg full screen into destTarg through postEffect. Before drawing it sets
        /// jitter, a circling offset, the refraction texture, the blast parameters, two fixed
        /// constants and bloom brightness.
        /// </summary>
        private static void DrawPost(
            GraphicsDevice GraphicsDevice, RenderTarget2D srcTarg, RenderTarget2D auxTarget, RenderTarget2D destTarg)
        {
            
            GraphicsDevice.SetRenderTarget(destTarg);
            GraphicsDevice.Clear(new Color(0, 0, 0, 1));
            
            // A fresh random vector each frame, with each axis in -1..1 scaled to ±0.001.
            postEffect.Parameters["desatJitter"].SetValue(Rand.GetRandomVec2(-1, 1, -1, 1) * 0.001f);
            // The offset circles with radius 0.001 as map.delta grows: at delta 10π the angle is
            // π, which gives (-0.001, 0).
            postEffect.Parameters["desatOffset"].SetValue(new Vector2((float)
                Math.Cos(GameSessionMgr.gameSession.mapMgr.map.delta * 0.1f),
                (float)Math.Sin(GameSessionMgr.gameSession.mapMgr.map.delta * 0.1f)) * 0.001f);
            postEffect.Parameters["refractTexture"].SetValue(auxTarget);
            
            // As long as only SetBlast writes maxFrame, frame > 0 implies maxFrame > 0. SetBlast
            // sets both to the same value and Update only lowers frame, so the divisions below
            // never divide by zero.
            if (BlastMgr.frame > 0)
            {
                // The blast's screen position divided by screen size, so 0..1 across the visible
                // screen.
                postEffect.Parameters["center"].SetValue(
                    Common.ScrollManager.GetScreenLoc(BlastMgr.loc,0) / Common.ScrollManager.screenSize);
                // With maxFrame 2 and frame 0.5, progress is 1 - 0.25 = 0.75, giving outFac =
                // (0.01575, scale + 0.00075, 0.25). The z component falls from 1 to 0 as the blast
                // ends.
                postEffect.Parameters["outFac"].SetValue(new Vector3(
                    0.015f + (1 - BlastMgr.frame / BlastMgr.maxFrame) * 0.001f,
                    BlastMgr.scale + (1 - BlastMgr.frame / BlastMgr.maxFrame) * 0.001f,
                    BlastMgr.frame / BlastMgr.maxFrame));
            }
            else
            {
                // With no active blast outFac is zeroed, and center keeps whatever value was last
                // set.
                postEffect.Parameters["outFac"].SetValue(new Vector3(
                    0, 0, 0));
            }

            postEffect.Parameters["k"].SetValue(-0.001f);
            postEffect.Parameters["kcube"].SetValue(0.04f);

            postEffect.Parameters["brite"].SetValue(SalmonMaps.director.bloom.BloomComponent.brite);

            // Opaque batch, so the source replaces destTarg's cleared contents rather than
            // blending with them.
            SpriteTools.BeginOpaque(postEffect);
            SpriteTools.sprite.Draw(srcTarg, 
                new Rectangle(0, 0, (int)ScrollManager.screenSize.X, (int)ScrollManager.screenSize.Y),
                new Color(1, 1, 1, 1));
            SpriteTools.End();
        }
        /// <summary>
        /// Picks the background index from the current layer's tint data. While a transition from
        /// an outdoor layer to an indoor layer is under way it keeps the previous layer's
        /// background, and the starry outro overrides both. The chosen background is drawn full
        /// screen through the bloom tint gradient.
        /// </summary>
        private static void DrawBackground(Map map, Player p)
        {
            int curLayer = p.camMgr.curLayer;
            int prevLayer = p.camMgr.prevLayer;
            float transitionFrame = p.camMgr.layerTransitionFrame;

            if (LayerTintCatalog.layerTintData != null && curLayer < LayerTintCatalog.layerTintData.Count)
            {
                map.background = (int)LayerTintCatalog.layerTintData[curLayer].backgroundImg;
            }

            // Example: moving from an outdoor layer to an indoor one at transitionFrame 0.4 keeps
            // the outdoor background until the transition reaches 1.
            if (transitionFrame > 0 && transitionFrame < 1 &&
                !LayerTintCatalog.layerTintData[prevLayer].indoors &&
                LayerTintCatalog.layerTintData[curLayer].indoors)
            {
                map.background = (int)LayerTintCatalog.layerTintData[prevLayer].backgroundImg;
            }

            if (OutroManager.active && OutroManager.starryBackground)
            {
                map.background = (int)MapCatalog.MapBackgrounds.STARRY;
            }
            // An index of -1 or one past the end of mapBack skips drawing, so the frame has no
            // background.
            if (map.background > -1 && ProjectMage.map.MapMgr.mapBack.Count > map.background)
            {
                // Any exception from the tint setup or the draw is swallowed, and the frame
                // continues without the background.
                try
                {
                    // Tint is set for layer 19, a number above every map layer drawn in DrawGame.
                    map.mapDraw.SetBloomTint(bloomTintGradientEffect,
                        p, 19, curLayer, prevLayer, transitionFrame, 1.0f);
                    SpriteTools.BeginOpaque(bloomTintGradientEffect);
                    SpriteTools.sprite.Draw(ProjectMage.map.MapMgr.mapBack[map.background],
                        new Rectangle(0, 0,
                        (int)ScrollManager.screenSize.X,
                        (int)ScrollManager.screenSize.Y),
                        null,
                        new Color(1, 1, 1, 1),0,new Vector2(),SpriteEffects.None,0.999f);
                    SpriteTools.End();
                }
                catch
                {
                }
            }
        }
    }
}
