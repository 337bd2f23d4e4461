namespace Common
{
	/// <summary>
	/// The game's one sprite batch and the blend modes it is begun with. Each Begin must be
	/// closed by End before the next Begin.
	/// </summary>
	public static class SpriteTools
	{
		public static SpriteBatch sprite;

		public static void Init(SpriteBatch spriteBatch)
		{
			sprite = spriteBatch;
		}

		public static void BeginAlpha()
		{
			sprite.Begin(SpriteBlend.Alpha, null);
		}

		public static void BeginAlpha(Effect effect)
		{
			sprite.Begin(SpriteBlend.Alpha, effect);
		}

		public static void BeginPMAlpha(Effect effect)
		{
			sprite.Begin(SpriteBlend.PMAlpha, effect);
		}

		public static void BeginAdditive()
		{
			sprite.Begin(SpriteBlend.Additive, null);
		}

		public static void BeginAdditive(Effect effect)
		{
			sprite.Begin(SpriteBlend.Additive, effect);
		}

		/// <summary>
		/// Additive for the foreground layers (drawn into auxTarg); blends as BeginAdditive.
		/// </summary>
		public static void BeginAdditiveForeground()
		{
			sprite.Begin(SpriteBlend.Additive, null);
		}

		public static void BeginSubtractive()
		{
			sprite.Begin(SpriteBlend.Subtractive, null);
		}

		public static void BeginSubtractive(Effect effect)
		{
			sprite.Begin(SpriteBlend.Subtractive, effect);
		}

		public static void BeginOpaque(Effect effect)
		{
			sprite.Begin(SpriteBlend.Opaque, effect);
		}

		public static void End()
		{
			sprite.End();
		}
	}
}
