using System;
using Common;
using ProjectMage.player;
using SalmonMaps.map;

namespace SalmonMaps.particles.env
{
	/// <summary>
	/// The ambient motes around one player's camera: dust drawn normally and glowing motes drawn
	/// additively, some behind the playfield and some in front of it. Motes drifting out of the
	/// view come back in on the other side. dotsAlpha and glowsAlpha fade the two kinds, and
	/// arcaneAlpha shows violet arcane motes; glowing motes stay out of indoor areas.
	/// </summary>
	public class DotsMgr
	{
		public float arcaneAlpha;
		public float dotsAlpha = 1f;
		public float glowsAlpha = 1f;

		public const int MAX_DOTS = 64;

		private const float BACK_DEPTH = 2f;
		private const float FORE_DEPTH = -2f;

		private struct Dot
		{
			public Vector2 loc;
			public Vector2 traj;
			public float size;
			public float phase;
			public bool fore;
			public bool glow;
		}

		private static Rand Rand = new Rand();

		private Dot[] dot;
		private bool indoors;

		public DotsMgr(Player player)
		{
			dot = new Dot[MAX_DOTS];
			for (int i = 0; i < dot.Length; i++)
			{
				dot[i].loc = Rand.GetRandomVec2(-1000f, 1000f, -600f, 600f);
				dot[i].traj = Rand.GetRandomVec2(-20f, 20f, -15f, 5f);
				dot[i].size = Rand.GetRandomFloat(0.02f, 0.06f);
				dot[i].phase = Rand.GetRandomFloat(0f, 6.28f);
				dot[i].fore = i % 4 == 0;
				dot[i].glow = i % 2 == 0;
			}
		}

		public void Update(float frameTime, int curLayer)
		{
			indoors = LayerTintCatalog.layerTintData != null && curLayer >= 0 && curLayer < LayerTintCatalog.layerTintData.Count
				&& LayerTintCatalog.layerTintData[curLayer].indoors;

			for (int i = 0; i < dot.Length; i++)
			{
				dot[i].loc += dot[i].traj * frameTime;
				dot[i].phase += frameTime;

				// The view at the mote's depth, with a fifth of margin so motes re-enter unseen.
				Vector2 half = ScrollManager.halfScreenSize / ScrollManager.GetSize(dot[i].fore ? FORE_DEPTH : BACK_DEPTH) * 1.2f;
				Vector2 center = ScrollManager.scroll;
				if (dot[i].loc.X < center.X - half.X)
				{
					dot[i].loc.X += half.X * 2f;
				}
				if (dot[i].loc.X > center.X + half.X)
				{
					dot[i].loc.X -= half.X * 2f;
				}
				if (dot[i].loc.Y < center.Y - half.Y)
				{
					dot[i].loc.Y += half.Y * 2f;
				}
				if (dot[i].loc.Y > center.Y + half.Y)
				{
					dot[i].loc.Y -= half.Y * 2f;
				}
			}
		}

		private void Draw(bool fore, bool glow)
		{
			Cartographer.TextureSheet.XTexture tex = ProjectMage.texturesheet.Textures.tex[ProjectMage.particles.ParticleManager.spritesTexIdx];
			float depth = fore ? FORE_DEPTH : BACK_DEPTH;
			float size = ScrollManager.GetSize(depth);
			for (int i = 0; i < dot.Length; i++)
			{
				if (dot[i].fore != fore || dot[i].glow != glow)
				{
					continue;
				}
				Vector2 loc = ScrollManager.GetScreenLoc(dot[i].loc, depth);
				// Each mote twinkles on its own phase.
				float twinkle = 0.5f + (float)Math.Sin(dot[i].phase * 2f) * 0.5f;
				Vector2 scale = new Vector2(1f, 1f) * dot[i].size * size;
				if (glow)
				{
					if (!indoors && glowsAlpha > 0f)
					{
						tex.Draw(loc, 0, scale, 0f, 1f, 0.9f, 0.6f, twinkle * glowsAlpha * 0.5f);
					}
					if (arcaneAlpha > 0f)
					{
						tex.Draw(loc, 0, scale * 1.5f, 0f, 0.6f, 0.3f, 1f, twinkle * arcaneAlpha);
					}
				}
				else if (dotsAlpha > 0f)
				{
					tex.Draw(loc, 0, scale, 0f, 0.6f, 0.55f, 0.5f, twinkle * dotsAlpha * 0.3f);
				}
			}
		}

		public void DrawBackNormal()
		{
			Draw(false, false);
		}

		public void DrawBackAdditive()
		{
			Draw(false, true);
		}

		public void DrawForeNormal()
		{
			Draw(true, false);
		}

		public void DrawForeAdditive()
		{
			Draw(true, true);
		}
	}
}
