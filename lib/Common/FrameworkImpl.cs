using System;

namespace Common
{
	/// <summary>
	/// The platform the engine layer draws, loads and plays through (CommonMonoGame's
	/// FrameworkMonoGame).
	/// </summary>
	public interface IFramework
	{
		GraphicsDevice GraphicsDevice { get; }
		ContentManager ContentManager { get; }
		SpriteBatch SpriteBatch { get; }

		IMeshBuffer CreateMeshBuffer(int vertexCount, ushort[] indices);
		RenderTarget2D CreateRenderTarget2D(string name, GraphicsDevice graphicsDevice, int width, int height, bool mipMap, SurfaceFormat preferredFormat, DepthFormat preferredDepthFormat, int preferredMultiSampleCount, RenderTargetUsage usage);

		/// <summary>
		/// Once a frame, after the game's update.
		/// </summary>
		void Update();

		event EventHandler<EventArgs> MediaStateChanged;
		MediaState MediaState { get; }
		float MusicVolume { get; set; }
		void PlaySong(Song song);
		void StopSong();
	}

	/// <summary>
	/// The platform's keyboard, mouse and pads (CommonMonoGame's InputMonoGame).
	/// </summary>
	public interface IInput
	{
		KeyboardState GetKeyboardState();
		MouseState GetMouseState();
		GamePadState GetGamePadState(int index, GamePadDeadZone deadZone);
		void SetVibration(int index, float leftMotor, float rightMotor);
	}

	/// <summary>
	/// The engine layer's entry to the platform: Init once at start (Game1.Initialize), before
	/// anything draws, loads or reads input.
	/// </summary>
	public static class FrameworkImpl
	{
		public static IFramework framework;
		public static IInput input;

		public static GraphicsDevice GraphicsDevice;
		public static ContentManager ContentManager;
		public static SpriteBatch SpriteBatch;

		public static void Init(IFramework framework, IInput input)
		{
			FrameworkImpl.framework = framework;
			FrameworkImpl.input = input;
			GraphicsDevice = framework.GraphicsDevice;
			ContentManager = framework.ContentManager;
			SpriteBatch = framework.SpriteBatch;
		}

		public static void Update()
		{
			framework.Update();
		}

		public static IMeshBuffer CreateMeshBuffer(int vertexCount, ushort[] indices)
		{
			return framework.CreateMeshBuffer(vertexCount, indices);
		}

		/// <summary>
		/// A colour target with no depth buffer whose contents are discarded when it is set.
		/// </summary>
		public static RenderTarget2D CreateRenderTarget2D(string name, GraphicsDevice graphicsDevice, int width, int height)
		{
			return framework.CreateRenderTarget2D(name, graphicsDevice, width, height, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.DiscardContents);
		}

		public static RenderTarget2D CreateRenderTarget2D(string name, GraphicsDevice graphicsDevice, int width, int height, bool mipMap, SurfaceFormat preferredFormat, DepthFormat preferredDepthFormat, int preferredMultiSampleCount, RenderTargetUsage usage)
		{
			return framework.CreateRenderTarget2D(name, graphicsDevice, width, height, mipMap, preferredFormat, preferredDepthFormat, preferredMultiSampleCount, usage);
		}
	}
}
