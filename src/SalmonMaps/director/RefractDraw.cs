/*
 * Builds a screen-space refraction pass. Draw first renders the refracting sprites additively into
 * a private screen-sized target, then draws the scene from backTarg onto auxTarg through the
 * refraction effect, which receives both textures. Init has to run before Draw to set the device
 * and load the effects, and CreateTarg has to run before it to create the refraction target.
 * PreparePostTarg is a separate pass that fills auxTarg with particles and character refraction
 * over opaque black.
 */
using System;

namespace SalmonMaps.director
{
    public class RefractDraw
    {
        private static Common.GraphicsDevice GraphicsDevice;

        private static Common.RenderTarget2D refractTarg;
        private static Common.Effect refractEffect;
        public static Common.Effect lunaEffect;

        public static Common.Effect fogEffect;
        public static Common.Effect threshEffect;

        public RefractDraw() { }

        private static Common.Rand Rand = new Common.Rand();

        public static void Init(Common.GraphicsDevice gd, Common.ContentManager Content)
        {
            GraphicsDevice = gd;

            refractEffect = Content.Load<Common.Effect>("fx/refract");
            lunaEffect = Content.Load<Common.Effect>("fx/luna");
            fogEffect = Content.Load<Common.Effect>("fx/fog");
            threshEffect = Content.Load<Common.Effect>("fx/thresh");
        }

        /// <summary>
        /// Uses its own device parameter, which hides the static field. The target takes the screen
        /// size read at this call.
        /// </summary>
        public static void CreateTarg(Common.GraphicsDevice GraphicsDevice, Common.SurfaceFormat surfaceFormat)
        {
            refractTarg = Common.FrameworkImpl.CreateRenderTarget2D("refractTarg", GraphicsDevice,
                (int)Common.ScrollManager.screenSize.X, (int)Common.ScrollManager.screenSize.Y, false,
                surfaceFormat, Common.DepthFormat.None, 0, Common.RenderTargetUsage.DiscardContents);
        }

        public static void PreparePostTarg(Common.GraphicsDevice GraphicsDevice, Common.RenderTarget2D auxTarg)
        {
            GraphicsDevice.SetRenderTarget(auxTarg);
            // Alpha is 1, so auxTarg starts fully opaque before the additive sprites are added.
            GraphicsDevice.Clear(new Common.Color(0f, 0f, 0f, 1f));

            Common.SpriteTools.BeginAdditive();
            {
                ProjectMage.particles.ParticleManager.Draw(7);

                ProjectMage.character.CharMgr.DrawRefract();
            }
            Common.SpriteTools.End();
        }

        private static void DrawRefractElements(SalmonMaps.map.glows.GlowMgr glowMgr)
        {
            Common.SpriteTools.BeginAdditive();
            {
                ProjectMage.particles.ParticleManager.Draw(6);

                ProjectMage.gamestate.GameSessionMgr.gameSession.mageMgr.DrawMageRefract();

                glowMgr.PrepareSub(ProjectMage.texturesheet.Textures.tex[ProjectMage.particles.ParticleManager.spritesTexIdx]);

                ProjectMage.character.CharMgr.DrawRefract();

                if (ProjectMage.gamestate.GameSessionMgr.gameSession.bossSplash.active)
                {
                    ProjectMage.gamestate.GameSessionMgr.gameSession.bossSplash.DrawRefractWisps();
                }
            }
            Common.SpriteTools.End();

            // A new random vector is drawn on every call and scaled by 0.001, so the jitter
            // changes every frame.
            refractEffect.Parameters["desatJitter"].SetValue(Rand.GetRandomVec2(-1, 1, -1, 1) * 0.001f);

            // The offset moves around a circle of radius 0.001 as map delta grows. At delta 0 it
            // is (0.001, 0), and one full turn takes about 62.8 units of delta.
            refractEffect.Parameters["desatOffset"].SetValue(new Common.Vector2((float)Math.Cos(ProjectMage.gamestate.GameSessionMgr.gameSession.mapMgr.map.delta * 0.1f), (float)Math.Sin(ProjectMage.gamestate.GameSessionMgr.gameSession.mapMgr.map.delta * 0.1f)) * 0.001f);
        }

        internal static void Draw(Common.RenderTarget2D auxTarg, Common.RenderTarget2D backTarg, SalmonMaps.map.glows.GlowMgr glowMgr)
        {
            GraphicsDevice.SetRenderTarget(refractTarg);
            // Cleared to transparent black, so the target holds only what DrawRefractElements adds
            // during this call.
            GraphicsDevice.Clear(new Common.Color(0, 0, 0, 0));

            DrawRefractElements(glowMgr);

            GraphicsDevice.SetRenderTarget(auxTarg);
            GraphicsDevice.Clear(Common.Color.Black);

            // The textures are bound only after the render target is switched to auxTarg, so
            // refractTarg is no longer being drawn into when the effect samples it.
            refractEffect.Parameters["refractTexture"].SetValue(refractTarg);
            refractEffect.Parameters["baseTexture"].SetValue(backTarg);

            Common.SpriteTools.BeginOpaque(refractEffect);
            {
                // Covers the whole screen with a white tint, so every pixel of auxTarg passes
                // through the refraction effect.
                Common.SpriteTools.sprite.Draw(backTarg, new Common.Rectangle(0, 0,
                    (int)Common.ScrollManager.screenSize.X, (int)Common.ScrollManager.screenSize.Y), Common.Color.White);
            }
            Common.SpriteTools.End();
        }
    }
}
