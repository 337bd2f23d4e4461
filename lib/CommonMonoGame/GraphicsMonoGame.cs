/*
 * Wraps MonoGame textures, render targets, the graphics device, sprite batch, effects and mesh
 * drawing behind Common's abstract types. Each wrapper keeps its MonoGame object in a public
 * field, which MonoGameConvert.ToXna reads back when a Common object is handed to MonoGame. Effect
 * values are forwarded to a compiled shader when one exists; without one, sprites draw with
 * MonoGame's SpriteEffect and meshes copy the matrices into the shared BasicEffect.
 */
using Microsoft.Xna.Framework.Graphics;

namespace CommonMonoGame
{
	public class TextureMonoGame : Common.Texture2D
	{
		public Texture2D texture;

		public TextureMonoGame(Texture2D texture)
			: base(texture.Width, texture.Height)
		{
			this.texture = texture;
		}
	}

	public class RenderTargetMonoGame : Common.RenderTarget2D
	{
		/// <summary>
		/// MonoGameConvert.ToXna checks for this type before TextureMonoGame, so a render target
		/// can be drawn or bound like any texture.
		/// </summary>
		public RenderTarget2D target;

		public RenderTargetMonoGame(Common.GraphicsDevice graphicsDevice, RenderTarget2D target)
			: base(graphicsDevice, target.Width, target.Height)
		{
			this.target = target;
		}
	}

	public class GraphicsDeviceMonoGame : Common.GraphicsDevice
	{
		public GraphicsDevice device;
		private TextureCollectionMonoGame textures;

		public GraphicsDeviceMonoGame(GraphicsDevice device)
		{
			this.device = device;
			textures = new TextureCollectionMonoGame(device);
		}

		public override Common.TextureCollection Textures
		{
			get { return textures; }
		}

		public override Common.Viewport Viewport
		{
			get
			{
				// Rebuilt on every read; only position and size are copied, so MinDepth and
				// MaxDepth are always the Common constructor's 0 and 1, whatever the device holds.
				Viewport v = device.Viewport;
				return new Common.Viewport(v.X, v.Y, v.Width, v.Height);
			}
		}

		public override void Clear(Common.Color color)
		{
			device.Clear(MonoGameConvert.ToXna(color));
		}

		public override void SetRenderTarget(Common.RenderTarget2D renderTarget)
		{
			// null selects the back buffer again; any other value must be a RenderTargetMonoGame.
			device.SetRenderTarget(renderTarget == null ? null : ((RenderTargetMonoGame)renderTarget).target);
		}
	}

	public class TextureCollectionMonoGame : Common.TextureCollection
	{
		private GraphicsDevice device;

		public TextureCollectionMonoGame(GraphicsDevice device)
		{
			this.device = device;
		}

		public override Common.Texture2D this[int index]
		{
			// Write-only; the value goes through ToXna, so null is passed on as null and a render
			// target binds as its MonoGame target.
			set { device.Textures[index] = MonoGameConvert.ToXna(value); }
		}
	}

	/// <summary>
	/// MonoGame's SpriteBatch, sprites kept in call order (Deferred). An effect without a compiled
	/// shader draws with MonoGame's own sprite effect.
	/// </summary>
	public class SpriteBatchMonoGame : Common.SpriteBatch
	{
		public SpriteBatch spriteBatch;

		public SpriteBatchMonoGame(GraphicsDevice device)
		{
			spriteBatch = new SpriteBatch(device);
		}

		public override void Begin(Common.SpriteBlend blend, Common.Effect effect)
		{
			// The three nulls leave sampler, depth-stencil and rasterizer state at MonoGame's
			// defaults; an effect without a compiled shader converts to null, so SpriteBatch uses
			// its own SpriteEffect.
			spriteBatch.Begin(SpriteSortMode.Deferred, MonoGameConvert.ToXna(blend), null, null, null, MonoGameConvert.ToXna(effect));
		}

		public override void End()
		{
			spriteBatch.End();
		}

		public override void Draw(Common.Texture2D texture, Common.Vector2 position, Common.Rectangle? sourceRectangle, Common.Color color, float rotation, Common.Vector2 origin, Common.Vector2 scale, Common.SpriteEffects effects, float layerDepth = 0f)
		{
			spriteBatch.Draw(MonoGameConvert.ToXna(texture), MonoGameConvert.ToXna(position), MonoGameConvert.ToXna(sourceRectangle), MonoGameConvert.ToXna(color), rotation, MonoGameConvert.ToXna(origin), MonoGameConvert.ToXna(scale), MonoGameConvert.ToXna(effects), layerDepth);
		}

		public override void Draw(Common.Texture2D texture, Common.Rectangle destinationRectangle, Common.Rectangle? sourceRectangle, Common.Color color, float rotation, Common.Vector2 origin, Common.SpriteEffects effects, float layerDepth)
		{
			spriteBatch.Draw(MonoGameConvert.ToXna(texture), MonoGameConvert.ToXna(destinationRectangle), MonoGameConvert.ToXna(sourceRectangle), MonoGameConvert.ToXna(color), rotation, MonoGameConvert.ToXna(origin), MonoGameConvert.ToXna(effects), layerDepth);
		}
	}

	/// <summary>
	/// A game effect: the compiled shader if its file was found (effect), otherwise null and the
	/// drawing falls back to MonoGame's SpriteEffect (sprites) or BasicEffect (meshes). The values
	/// the game sets stay in Parameters either way and are passed on to the compiled shader.
	/// </summary>
	public class EffectMonoGame : Common.Effect
	{
		public Effect effect;

		public EffectMonoGame(Effect effect)
		{
			this.effect = effect;
		}

		public override void OnParameterSet(Common.EffectParameter parameter)
		{
			// Nothing is sent when there is no compiled shader or the shader has no parameter of
			// that name.
			EffectParameter p = effect?.Parameters[parameter.Name];
			if (p == null)
			{
				return;
			}
			switch (parameter.Value)
			{
				case float f:
					p.SetValue(f);
					break;
				case Common.Vector2 v2:
					p.SetValue(MonoGameConvert.ToXna(v2));
					break;
				case Common.Vector3 v3:
					p.SetValue(MonoGameConvert.ToXna(v3));
					break;
				case Common.Matrix m:
					p.SetValue(MonoGameConvert.ToXna(m));
					break;
				default:
					// Any value not matched above is taken as a texture: a null value lands here
					// and is passed as a null texture, and a value of another type fails the cast.
					p.SetValue(MonoGameConvert.ToXna((Common.Texture2D)parameter.Value));
					break;
			}
		}
	}

	/// <summary>
	/// A triangle list of VertexData drawn with the device's current blending, both faces, no
	/// depth test. Without a compiled shader it draws through a BasicEffect with vertex colours,
	/// the texture and the World, View and Projection matrices the game set on its effect.
	/// </summary>
	public class MeshBufferMonoGame : Common.IMeshBuffer
	{
		private GraphicsDevice device;
		private BasicEffect basicEffect;
		private VertexPositionColorTexture[] vertices;
		private short[] indices;

		public MeshBufferMonoGame(GraphicsDevice device, BasicEffect basicEffect, int vertexCount, ushort[] indices)
		{
			this.device = device;
			this.basicEffect = basicEffect;
			vertices = new VertexPositionColorTexture[vertexCount];
			this.indices = new short[indices.Length];
			for (int i = 0; i < indices.Length; i++)
			{
				// Unchecked narrowing keeps the 16 bits, so an index above 32767 is stored as a
				// negative short, e.g. 40000 becomes -25536.
				this.indices[i] = (short)indices[i];
			}
		}

		public void SetVertexData(Common.VertexData[] vertexData)
		{
			// Reads one entry per vertex the buffer was made with, so vertexData needs at least
			// that many entries; extras are ignored.
			for (int i = 0; i < vertices.Length; i++)
			{
				vertices[i].Position = MonoGameConvert.ToXna(vertexData[i].pos);
				vertices[i].Color = MonoGameConvert.ToXna(vertexData[i].color);
				vertices[i].TextureCoordinate = new Microsoft.Xna.Framework.Vector2(vertexData[i].uv.X, vertexData[i].uv.Y);
			}
		}

		public void Draw(Common.Texture2D texture, Common.Effect effect)
		{
			Effect xnaEffect = MonoGameConvert.ToXna(effect);
			if (xnaEffect == null)
			{
				// These settings are written on every draw, so values left on the shared
				// BasicEffect by another buffer are replaced.
				basicEffect.VertexColorEnabled = true;
				basicEffect.TextureEnabled = true;
				basicEffect.Texture = MonoGameConvert.ToXna(texture);
				// effect must not be null here, since GetMatrix reads its Parameters.
				basicEffect.World = GetMatrix(effect, "World");
				basicEffect.View = GetMatrix(effect, "View");
				basicEffect.Projection = GetMatrix(effect, "Projection");
				xnaEffect = basicEffect;
			}
			else
			{
				device.Textures[0] = MonoGameConvert.ToXna(texture);
			}
			device.RasterizerState = RasterizerState.CullNone;
			device.DepthStencilState = DepthStencilState.None;
			foreach (EffectPass pass in xnaEffect.CurrentTechnique.Passes)
			{
				pass.Apply();
				// Each pass draws the whole buffer; the triangle count is indices.Length / 3, e.g.
				// 6 indices give 2 triangles, and a leftover 1 or 2 indices are not drawn.
				device.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, vertices, 0, vertices.Length, indices, 0, indices.Length / 3);
			}
		}

		private static Microsoft.Xna.Framework.Matrix GetMatrix(Common.Effect effect, string name)
		{
			object value = effect.Parameters[name].Value;
			// An unset parameter gives the identity matrix, so a mesh drawn before the game sets
			// World, View or Projection is not transformed by that matrix.
			return value == null ? Microsoft.Xna.Framework.Matrix.Identity : MonoGameConvert.ToXna((Common.Matrix)value);
		}
	}
}
