using Common;

namespace SalmonMaps.director.bloom
{
	/// <summary>
	/// Bloom over the finished scene: the bright parts are extracted into the light target, blurred
	/// across and down at half size, and the scene is drawn to the screen combined with them.
	/// LayerTintCatalog.PrepareMainEffect resets the values every frame and the session then scales
	/// them; bloomBase and finalVignette tint the scene itself (bloomBase 0 is black), the others
	/// feed the combine effect.
	/// </summary>
	public class BloomComponent
	{
		public static float bloomBase = 1f;
		public static float bloomIntensity = 1f;
		public static float baseSat = 1f;
		public static float bloomSat = 1f;
		public static float brite = 1f;
		public static Vector3 finalVignette = new Vector3(1f, 1f, 1f);

		public const float BLOOM_THRESHOLD = 0.25f;

		private static GraphicsDevice GraphicsDevice;
		private static Effect extractEffect;
		private static Effect blurEffect;
		private static Effect combineEffect;
		private static RenderTarget2D blurTargA;
		private static RenderTarget2D blurTargB;

		public static void Init(GraphicsDevice gd, ContentManager Content)
		{
			GraphicsDevice = gd;
			extractEffect = Content.Load<Effect>("fx/bloomextract");
			blurEffect = Content.Load<Effect>("fx/gaussianblur");
			combineEffect = Content.Load<Effect>("fx/bloomcombine");
		}

		/// <summary>
		/// Half the screen size, so call again after a resolution change.
		/// </summary>
		public static void CreateTargs(GraphicsDevice gd, SurfaceFormat surfaceFormat)
		{
			int w = (int)ScrollManager.screenSize.X / 2;
			int h = (int)ScrollManager.screenSize.Y / 2;
			blurTargA = FrameworkImpl.CreateRenderTarget2D("blurTargA", gd, w, h, false, surfaceFormat, DepthFormat.None, 0, RenderTargetUsage.DiscardContents);
			blurTargB = FrameworkImpl.CreateRenderTarget2D("blurTargB", gd, w, h, false, surfaceFormat, DepthFormat.None, 0, RenderTargetUsage.DiscardContents);
		}

		private static void DrawInto(RenderTarget2D target, Effect effect, Texture2D source, int width, int height)
		{
			GraphicsDevice.SetRenderTarget(target);
			GraphicsDevice.Clear(new Color(0f, 0f, 0f, 1f));
			SpriteTools.BeginOpaque(effect);
			SpriteTools.sprite.Draw(source, new Rectangle(0, 0, width, height), new Color(1f, 1f, 1f, 1f));
			SpriteTools.End();
		}

		/// <summary>
		/// Draws sceneTarg to the screen with its bloom; lightTarg holds the extracted light
		/// afterwards. A null effect uses the component's own combine effect.
		/// </summary>
		public static void Draw(Effect effect, RenderTarget2D sceneTarg, RenderTarget2D lightTarg)
		{
			int w = (int)ScrollManager.screenSize.X;
			int h = (int)ScrollManager.screenSize.Y;

			extractEffect.Parameters["threshold"].SetValue(BLOOM_THRESHOLD);
			DrawInto(lightTarg, extractEffect, sceneTarg, w, h);

			blurEffect.Parameters["offset"].SetValue(new Vector2(2f / w, 0f));
			DrawInto(blurTargA, blurEffect, lightTarg, w / 2, h / 2);
			blurEffect.Parameters["offset"].SetValue(new Vector2(0f, 2f / h));
			DrawInto(blurTargB, blurEffect, blurTargA, w / 2, h / 2);

			if (effect == null)
			{
				effect = combineEffect;
			}
			effect.Parameters["bloomTexture"].SetValue(blurTargB);
			effect.Parameters["bloomIntensity"].SetValue(bloomIntensity);
			effect.Parameters["bloomSaturation"].SetValue(bloomSat);
			effect.Parameters["baseSaturation"].SetValue(baseSat);

			GraphicsDevice.SetRenderTarget(null);
			GraphicsDevice.Clear(new Color(0f, 0f, 0f, 1f));
			SpriteTools.BeginOpaque(effect);
			SpriteTools.sprite.Draw(sceneTarg, new Rectangle(0, 0, w, h),
				new Color(bloomBase * finalVignette.X, bloomBase * finalVignette.Y, bloomBase * finalVignette.Z, 1f));
			SpriteTools.End();
		}
	}
}
