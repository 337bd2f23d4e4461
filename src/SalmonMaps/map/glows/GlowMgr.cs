using System;
using System.Collections.Generic;
using Common;
using Cartographer.TextureSheet;

namespace SalmonMaps.map.glows
{
	/// <summary>
	/// Collects the light glows that map segments, particles and characters add while they draw
	/// (screen locations), draws them into the glow map, the refraction map and additively over
	/// the scene, then is cleared for the next frame. type picks the sprite cell of the glow;
	/// flags 2 keeps a glow to the glow map only and 3 keeps it out of the glow map.
	/// </summary>
	public class GlowMgr
	{
		public const int FLAGS_GLOW_MAP_ONLY = 2;
		public const int FLAGS_NO_GLOW_MAP = 3;

		private struct Glow
		{
			public int type;
			public Vector2 loc;
			public float r, g, b;
			public float size;
			public int flags;
		}

		private List<Glow> glows = new List<Glow>();
		private float frame;

		/// <summary>
		/// Noise texture the character effects sample.
		/// </summary>
		public Texture2D cloudsTex;

		public GlowMgr(ContentManager Content)
		{
			cloudsTex = Content.Load<Texture2D>("gfx/clouds");
		}

		public void Add(int type, Vector2 loc, float r, float g, float b, float size, int flags = 0)
		{
			Glow glow = new Glow();
			glow.type = type;
			glow.loc = loc;
			glow.r = r;
			glow.g = g;
			glow.b = b;
			glow.size = size;
			glow.flags = flags;
			glows.Add(glow);
		}

		public void Clear()
		{
			glows.Clear();
		}

		public void Update(float frameTime)
		{
			frame += frameTime;
		}

		/// <summary>
		/// Each glow flickers slightly, out of step with the others.
		/// </summary>
		private void DrawGlow(XTexture tex, int i, float brite)
		{
			Glow glow = glows[i];
			float flicker = (0.95f + (float)Math.Sin(frame * 20f + i) * 0.05f) * brite;
			tex.Draw(glow.loc, glow.type, new Vector2(glow.size, glow.size), 0f, glow.r * flicker, glow.g * flicker, glow.b * flicker, 1f);
		}

		/// <summary>
		/// Draws the glow map into lightTarg, dimmed by the map's glow brightness; water reads it
		/// afterwards.
		/// </summary>
		public void Prepare(XTexture tex, RenderTarget2D lightTarg, Map map)
		{
			lightTarg.GraphicsDevice.SetRenderTarget(lightTarg);
			lightTarg.GraphicsDevice.Clear(new Color(0f, 0f, 0f, 1f));
			SpriteTools.BeginAdditive();
			for (int i = 0; i < glows.Count; i++)
			{
				if (glows[i].flags != FLAGS_NO_GLOW_MAP)
				{
					DrawGlow(tex, i, map.glowBrite);
				}
			}
			SpriteTools.End();
		}

		/// <summary>
		/// Draws the glows into the refraction batch the caller has begun, so light shimmers.
		/// </summary>
		public void PrepareSub(XTexture tex)
		{
			for (int i = 0; i < glows.Count; i++)
			{
				DrawGlow(tex, i, 0.5f);
			}
		}

		/// <summary>
		/// Draws the glows over the scene, in the additive batch the caller has begun.
		/// </summary>
		public void Draw(XTexture tex)
		{
			for (int i = 0; i < glows.Count; i++)
			{
				if (glows[i].flags != FLAGS_GLOW_MAP_ONLY)
				{
					DrawGlow(tex, i, 1f);
				}
			}
		}

		/// <summary>
		/// The bestiary draws a monster on its own target: its glows go there and are dropped so
		/// they do not show in the scene.
		/// </summary>
		public void DrawForBestiary(XTexture tex)
		{
			Draw(tex);
			Clear();
		}
	}
}
