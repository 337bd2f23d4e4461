/*
 * Draws the colosseum countdown during combat once TimeRamining is 10 or less: a ring of six
 * spinning sprites near the top centre with the number drawn over it, all scaled by viewport
 * height over 1080.
 */
using Common;
using Seltenix;
using ProjectMage.hud;
using ProjectMage.particles;
using ProjectMage.texturesheet;
using SalmonMaps.map;

namespace ProjectMage.gamestate.arenastate
{
	public class ColosseumDraw
	{
		private float pDrawTime = 0;
		private Rand Rand = new Rand();

		public void Draw()
		{
			if (ColosseumMgr.State == ColosseumMgr.ColosseumState.Combat)
			{
				SpriteTools.BeginAlpha();
				float w = Game1.Instance.GraphicsDevice.Viewport.Width, h = Game1.Instance.GraphicsDevice.Viewport.Height;

				Vector2 sLoc = new Vector2(w / 2, h * 0.1f);

				float scale = h / 1080.0f;
				int showTime = ColosseumMgr.TimeRamining;
				if (showTime <= 10)
				{
                    // extra is the exact remaining time minus the shown integer, plus 0.2. When it
                    // is positive, the ring shakes by up to 20 times extra, and green and blue
                    // drop by 5 times extra, tinting the number red.
                    float extra = ColosseumMgr.GetTimeRemaining() - showTime;
                    extra += 0.2f;
                    float r = 1, g = 1, b = 1;

                    if (extra > 0.0f)
                    {
                        sLoc += Rand.GetRandomVec2(-1f, 1f, -1f, 1f) * extra * 20f;
                        g -= extra * 5f;
                        b -= extra * 5f;
                    }

                    // Sprite frames 9 to 14 spin at rates of i - 2.5, from -2.5 to 2.5 times a
                    // quarter of the map delta, so some turn each way.
                    for (int i = 0; i < 6; i++)
                    {
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(
                            sLoc,
                            9 + i, new Vector2(1f, 1f) * scale * 1.2f,
                                (i - 2.5f) * ((float)GameSessionMgr.gameSession.mapMgr.map.delta * 0.25f),
                            extra > 0.0f ? (extra * 2.0f) : 0.0f, 0.0f, 0.0f, 0.5f, 0.65005004f);
                    }
                    Seltenix.hud.Text.DrawScore(showTime, sLoc + new Vector2(-8 * scale, 16.0f * scale), new Color(r, g, b, 1), scale * 2f, 1);
                }

				Common.SpriteTools.End();
			}
		}
	}
}
