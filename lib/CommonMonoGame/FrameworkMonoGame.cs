/*
 * Builds the Common graphics, content, sprite and mesh wrappers over a single MonoGame
 * GraphicsDevice and forwards music playback and state to MonoGame's static MediaPlayer. The
 * wrappers made here all share that device, and every mesh buffer it creates draws through the one
 * BasicEffect, whose texture and matrices each mesh draw rewrites.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace CommonMonoGame
{
	/// <summary>
	/// The engine layer's platform over MonoGame: the game's GraphicsDevice and ContentManager
	/// (Game1.Initialize), one sprite batch, render targets, mesh buffers and the music player.
	/// </summary>
	public class FrameworkMonoGame : Common.IFramework
	{
		private GraphicsDevice device;
		private GraphicsDeviceMonoGame graphicsDevice;
		private ContentManagerMonoGame contentManager;
		private SpriteBatchMonoGame spriteBatch;
		/// <summary>
		/// Shared fallback for every mesh buffer without a compiled shader; MeshBufferMonoGame.Draw
		/// writes its settings on each call.
		/// </summary>
		private BasicEffect basicEffect;

		public event EventHandler<EventArgs> MediaStateChanged;

		public FrameworkMonoGame(GraphicsDevice device, ContentManager content)
		{
			this.device = device;
			graphicsDevice = new GraphicsDeviceMonoGame(device);
			contentManager = new ContentManagerMonoGame(device, content);
			spriteBatch = new SpriteBatchMonoGame(device);
			basicEffect = new BasicEffect(device);
			// Re-raises MediaPlayer's static event with this framework as the sender, passing the
			// original arguments on.
			MediaPlayer.MediaStateChanged += (sender, e) => MediaStateChanged?.Invoke(this, e);
		}

		public Common.GraphicsDevice GraphicsDevice
		{
			get { return graphicsDevice; }
		}

		public Common.ContentManager ContentManager
		{
			get { return contentManager; }
		}

		public Common.SpriteBatch SpriteBatch
		{
			get { return spriteBatch; }
		}

		public Common.IMeshBuffer CreateMeshBuffer(int vertexCount, ushort[] indices)
		{
			return new MeshBufferMonoGame(device, basicEffect, vertexCount, indices);
		}

		public Common.RenderTarget2D CreateRenderTarget2D(string name, Common.GraphicsDevice graphicsDevice, int width, int height, bool mipMap, Common.SurfaceFormat preferredFormat, Common.DepthFormat preferredDepthFormat, int preferredMultiSampleCount, Common.RenderTargetUsage usage)
		{
			// The Common device must be a GraphicsDeviceMonoGame, or the cast throws; the enum
			// settings convert by value.
			RenderTarget2D target = new RenderTarget2D(((GraphicsDeviceMonoGame)graphicsDevice).device, width, height, mipMap,
				MonoGameConvert.ToXna(preferredFormat), MonoGameConvert.ToXna(preferredDepthFormat), preferredMultiSampleCount,
				MonoGameConvert.ToXna(usage));
			target.Name = name;
			return new RenderTargetMonoGame(graphicsDevice, target);
		}

		/// <summary>
		/// Pumps MonoGame's sound and music bookkeeping (finished voices, song state events).
		/// </summary>
		public void Update()
		{
			FrameworkDispatcher.Update();
		}

		public Common.MediaState MediaState
		{
			// Cast by value, which relies on Common.MediaState using MediaPlayer's numbers.
			get { return (Common.MediaState)MediaPlayer.State; }
		}

		public float MusicVolume
		{
			get { return MediaPlayer.Volume; }
			set { MediaPlayer.Volume = value; }
		}

		public void PlaySong(Common.Song song)
		{
			// Only songs wrapped as SongMonoGame, as ContentManagerMonoGame makes them, can be
			// played; any other type fails the cast.
			MediaPlayer.Play(((SongMonoGame)song).song);
		}

		public void StopSong()
		{
			MediaPlayer.Stop();
		}
	}
}
