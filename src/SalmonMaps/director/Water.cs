using System;
using Common;
using SalmonMaps.map;

namespace SalmonMaps.director
{
	/// <summary>
	/// The water surface of the map: a segment flagged -WaterLevel sets waterLev (world Y) while
	/// the map draws, and -1 means no water this frame. Below the surface the scene above it is
	/// drawn mirrored, with the glow map mirrored over it, through the water effect.
	/// </summary>
	public class Water
	{
		public static float waterLev = -1;

		private static GraphicsDevice GraphicsDevice;
		private static Effect waterEffect;
		private static RenderTarget2D waterTarg;
		private static float frame;

		public static void Init(GraphicsDevice gd, ContentManager Content)
		{
			GraphicsDevice = gd;
			waterEffect = Content.Load<Effect>("fx/water");
		}

		/// <summary>
		/// Sized to the screen, so call again after a resolution change.
		/// </summary>
		public static void CreateTarg(GraphicsDevice gd, SurfaceFormat surfaceFormat)
		{
			waterTarg = FrameworkImpl.CreateRenderTarget2D("waterTarg", gd, (int)ScrollManager.screenSize.X, (int)ScrollManager.screenSize.Y,
				false, surfaceFormat, DepthFormat.None, 0, RenderTargetUsage.DiscardContents);
		}

		public static void Update(Layer layer, float frameTime)
		{
			frame += frameTime;
		}

		/// <summary>
		/// The surface's screen row, or the screen height when the water is off or below the
		/// screen.
		/// </summary>
		private static int GetSurfaceY()
		{
			if (waterLev < 0)
			{
				return (int)ScrollManager.screenSize.Y;
			}
			float y = ScrollManager.GetScreenLoc(new Vector2(0, waterLev)).Y;
			if (y < 0)
			{
				y = 0;
			}
			if (y > ScrollManager.screenSize.Y)
			{
				y = ScrollManager.screenSize.Y;
			}
			return (int)y;
		}

		/// <summary>
		/// Mirrors the part of the scene just above the surface into the water target.
		/// </summary>
		public static void Prepare(RenderTarget2D auxTarg)
		{
			int surfaceY = GetSurfaceY();
			int height = (int)ScrollManager.screenSize.Y - surfaceY;
			if (height <= 0)
			{
				return;
			}
			int width = (int)ScrollManager.screenSize.X;
			GraphicsDevice.SetRenderTarget(waterTarg);
			GraphicsDevice.Clear(new Color(0f, 0f, 0f, 1f));
			SpriteTools.BeginOpaque(null);
			SpriteTools.sprite.Draw(auxTarg, new Rectangle(0, surfaceY, width, height), new Rectangle(0, surfaceY - height, width, height),
				new Color(1f, 1f, 1f, 1f), 0f, new Vector2(), SpriteEffects.FlipVertically, 0f);
			SpriteTools.End();
		}

		/// <summary>
		/// Draws the reflection and the mirrored glow map below the surface, into the target the
		/// caller has set. depth is a map layer depth, as the map layers use it.
		/// </summary>
		public static void Draw(RenderTarget2D auxTarg, float depth)
		{
			int surfaceY = GetSurfaceY();
			int height = (int)ScrollManager.screenSize.Y - surfaceY;
			if (height <= 0)
			{
				return;
			}
			int width = (int)ScrollManager.screenSize.X;
			float layerDepth = ((20 - depth) - 1f) / 20f;
			Rectangle rect = new Rectangle(0, surfaceY, width, height);

			waterEffect.Parameters["delta"].SetValue(frame);
			waterEffect.Parameters["surface"].SetValue(surfaceY / ScrollManager.screenSize.Y);
			SpriteTools.BeginAlpha(waterEffect);
			SpriteTools.sprite.Draw(waterTarg, rect, rect, new Color(0.6f, 0.7f, 0.8f, 0.6f), 0f, new Vector2(), SpriteEffects.None, layerDepth);
			SpriteTools.End();

			SpriteTools.BeginAdditive();
			SpriteTools.sprite.Draw(ProjectMage.director.GameDraw.lightTarg, rect, new Rectangle(0, surfaceY - height, width, height),
				new Color(0.5f, 0.5f, 0.5f, 1f), 0f, new Vector2(), SpriteEffects.FlipVertically, layerDepth);
			SpriteTools.End();
		}

		/// <summary>
		/// Fills the depth buffer below the surface, in the slot of the given map layer.
		/// </summary>
		public static void DrawDepth(Effect depthOnlyEffect, int layer)
		{
			int surfaceY = GetSurfaceY();
			int height = (int)ScrollManager.screenSize.Y - surfaceY;
			if (height <= 0)
			{
				return;
			}
			SpriteTools.BeginOpaque(depthOnlyEffect);
			SpriteTools.sprite.Draw(ProjectMage.Game1.nullTex, new Rectangle(0, surfaceY, (int)ScrollManager.screenSize.X, height), null,
				new Color(1f, 1f, 1f, 1f), 0f, new Vector2(), SpriteEffects.None, ((20 - layer) - 1f) / 20f);
			SpriteTools.End();
		}

		/// <summary>
		/// A step or landing at loc splashes when loc is at or under the surface: a full splash
		/// for landings (size above 1), a small one for steps.
		/// </summary>
		public static void TrySplash(ProjectMage.character.Character c, Vector2 loc, float size)
		{
			if (waterLev < 0 || loc.Y < waterLev)
			{
				return;
			}
			ProjectMage.sfx.Sound.PlaySnd(ProjectMage.sfx.Sound.sfxIdx, size > 1f ? "splash" : "splashbit", new Vector2(loc.X, waterLev), false, -1);
		}
	}
}
