using Microsoft.Xna.Framework.Graphics;
using Xna = Microsoft.Xna.Framework;

namespace CommonMonoGame
{
	/// <summary>
	/// Common's values as MonoGame's. Common's enums carry MonoGame's numbers, so they convert by
	/// value.
	/// </summary>
	public static class MonoGameConvert
	{
		/// <summary>
		/// Takes the sprite's colour, weighted by its alpha, away from the target's colour; the
		/// target's alpha is kept.
		/// </summary>
		public static readonly BlendState Subtractive = new BlendState
		{
			ColorSourceBlend = Blend.SourceAlpha,
			ColorDestinationBlend = Blend.One,
			ColorBlendFunction = BlendFunction.ReverseSubtract,
			AlphaSourceBlend = Blend.Zero,
			AlphaDestinationBlend = Blend.One,
			AlphaBlendFunction = BlendFunction.Add
		};

		public static Xna.Color ToXna(Common.Color c)
		{
			return new Xna.Color(c.R, c.G, c.B, c.A);
		}

		public static Xna.Vector2 ToXna(Common.Vector2 v)
		{
			return new Xna.Vector2(v.X, v.Y);
		}

		public static Xna.Vector3 ToXna(Common.Vector3 v)
		{
			return new Xna.Vector3(v.X, v.Y, v.Z);
		}

		public static Xna.Rectangle ToXna(Common.Rectangle r)
		{
			return new Xna.Rectangle(r.X, r.Y, r.Width, r.Height);
		}

		public static Xna.Rectangle? ToXna(Common.Rectangle? r)
		{
			return r.HasValue ? ToXna(r.Value) : (Xna.Rectangle?)null;
		}

		public static Xna.Matrix ToXna(Common.Matrix m)
		{
			return new Xna.Matrix(m.M11, m.M12, m.M13, m.M14, m.M21, m.M22, m.M23, m.M24, m.M31, m.M32, m.M33, m.M34, m.M41, m.M42, m.M43, m.M44);
		}

		public static Texture2D ToXna(Common.Texture2D texture)
		{
			if (texture == null)
			{
				return null;
			}
			if (texture is RenderTargetMonoGame renderTarget)
			{
				return renderTarget.target;
			}
			return ((TextureMonoGame)texture).texture;
		}

		/// <summary>
		/// null when the effect has no compiled shader: the caller then draws with MonoGame's own.
		/// </summary>
		public static Effect ToXna(Common.Effect effect)
		{
			return (effect as EffectMonoGame)?.effect;
		}

		public static BlendState ToXna(Common.SpriteBlend blend)
		{
			switch (blend)
			{
				case Common.SpriteBlend.PMAlpha:
					return BlendState.AlphaBlend;
				case Common.SpriteBlend.Additive:
					return BlendState.Additive;
				case Common.SpriteBlend.Subtractive:
					return Subtractive;
				case Common.SpriteBlend.Opaque:
					return BlendState.Opaque;
				default:
					// Straight alpha: the PNG art is not premultiplied.
					return BlendState.NonPremultiplied;
			}
		}

		public static SurfaceFormat ToXna(Common.SurfaceFormat format)
		{
			return (SurfaceFormat)format;
		}

		public static DepthFormat ToXna(Common.DepthFormat format)
		{
			return (DepthFormat)format;
		}

		public static RenderTargetUsage ToXna(Common.RenderTargetUsage usage)
		{
			return (RenderTargetUsage)usage;
		}

		public static SpriteEffects ToXna(Common.SpriteEffects effects)
		{
			return (SpriteEffects)effects;
		}
	}
}
