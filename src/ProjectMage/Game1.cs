/*
 * Hosts the MonoGame game loop. The constructor and Initialize bring up the platform, framework,
 * logging, config, graphics and network, then optionally position the window from the first
 * command-line argument. Each Update handles graphics reinit, picks a timestep that is fixed while
 * the input recorder is on, and runs the game update a variable number of times for Slow, normal
 * and Fast playback. Any crash triggers a shutdown of subsystems and is rethrown unless a debugger
 * is attached. Draw mirrors the same Slow-playback skip and confines the mouse to the window after
 * a click while the game is focused.
 */
using Common;
using Common.gamestate;
using CommonMonoGame;
using Cartographer.TextureSheet.subflags;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectMage.config;
using ProjectMage.director;
using ProjectMage.gamestate;
using ProjectMage.hud;
using ProjectMage.loader;
using ProjectMage.player;
using ProjectMage.player.menu;
using ProjectMage.Testing;
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.IO;

namespace ProjectMage
{
	public class Game1 : Game
	{
		GraphicsDeviceManager graphics;
		private string[] args;
		public static Common.Texture2D nullTex;
		public static int language;
		public static bool shouldExit;
		/// <summary>
		/// Two Win32 ClipCursor overloads: one confines the cursor to a rectangle, and the one
		/// taking IntPtr.Zero releases it.
		/// </summary>
		[DllImport("user32.dll")]
		private static extern void ClipCursor(ref Common.Rectangle rect);
		[DllImport("user32.dll")]
		private static extern bool ClipCursor([In] IntPtr lpRect);
		/// <summary>
		/// Set when the cursor is confined and cleared on deactivation; Draw confines it again on
		/// the next left click.
		/// </summary>
		public static bool isClippingMouse;
		/// <summary>
		/// Toggled every Update; in Slow playback only ticks where it is true update and draw,
		/// halving speed.
		/// </summary>
		private bool playbackStopper;
		public static Game1 Instance;

		public Game1(string[] args)
			: base()
		{
			this.args = args;
			Instance = this;
			PlatformMgr.Instance.Initialize();
			graphics = new GraphicsDeviceManager(this);
			Content.RootDirectory = "Content";
			graphics.GraphicsProfile = GraphicsProfile.HiDef;
			// Zero sleep keeps updates running at full rate while the window is unfocused.
			InactiveSleepTime = new TimeSpan(0L);
		}

		private void ClipMouseCursor()
		{
			Common.Rectangle rectangle = new Common.Rectangle(Window.ClientBounds.X, Window.ClientBounds.Y, Window.ClientBounds.Width, Window.ClientBounds.Height);
			// Win32 expects right/bottom edges, not sizes: bounds at 100,50 sized 1280x720 become
			// 100,50,1380,770.
			rectangle.Width += rectangle.X;
			rectangle.Height += rectangle.Y;
			if (OperatingSystem.IsWindows()) { ClipCursor(ref rectangle); }
			isClippingMouse = true;
		}

		protected override void OnActivated(object sender, EventArgs e)
		{
			base.OnActivated(sender, e);
		}

		protected override void OnDeactivated(object sender, EventArgs e)
		{
			base.OnActivated(sender, e);
			if (OperatingSystem.IsWindows()) { ClipCursor(IntPtr.Zero); }
			isClippingMouse = false;
		}

		protected override void Initialize()
		{
			FrameworkMonoGame fwImpl = new FrameworkMonoGame(GraphicsDevice, Content);
			InputMonoGame inputImpl = new InputMonoGame();
			Common.FrameworkImpl.Init(fwImpl, inputImpl);
			GameLog.Init(Path.Combine(PlatformMgr.Instance.GetSavePath(), "logs"));
			GameLog.WriteLog("Game Version: 2.0.0.0");
			ConfigMgr.Read(FrameworkImpl.GraphicsDevice);
			InitGraphics();
			NetworkMgr.Instance.Initialize();
			Window.TextInput += this.Window_TextInput;
			// Arguments "0"-"3" place the window at a screen-size offset on each axis and "4" at
			// half an offset; other values are ignored.
			if (this.args.Length != 0)
			{
				switch (this.args[0])
				{
					case "0":
						this.Window.Position = new Microsoft.Xna.Framework.Point(0, 0);
						break;
					case "1":
						this.Window.Position = new Microsoft.Xna.Framework.Point((int)ScrollManager.screenSize.X, 0);
						break;
					case "2":
						this.Window.Position = new Microsoft.Xna.Framework.Point(0, (int)ScrollManager.screenSize.Y);
						break;
					case "3":
						this.Window.Position = new Microsoft.Xna.Framework.Point((int)ScrollManager.screenSize.X, (int)ScrollManager.screenSize.Y);
						break;
					case "4":
						this.Window.Position = new Microsoft.Xna.Framework.Point((int)ScrollManager.screenSize.X / 2, (int)ScrollManager.screenSize.Y / 2);
						break;
				}
			}
			base.Initialize();
		}

		/// <summary>
		/// Fullscreen mode 2 is borderless and mode 1 switches the hardware mode, both at the
		/// desktop resolution; mode 0 is windowed at the configured size. ScrollManager always gets
		/// the configured size. The frame time is 10,000,000 ticks per second divided by the lock,
		/// e.g. 60 gives 166666 ticks (about 16.67 ms).
		/// </summary>
		public void InitGraphics()
		{
			try
			{
				int num = ConfigMgr.displayWidth;
				int num2 = ConfigMgr.displayHeight;
				switch (ConfigMgr.fullScreen)
				{
					case 2:
						this.graphics.IsFullScreen = true;
						this.graphics.HardwareModeSwitch = false;
						num = this.graphics.GraphicsDevice.Adapter.CurrentDisplayMode.Width;
						num2 = this.graphics.GraphicsDevice.Adapter.CurrentDisplayMode.Height;
						break;
					case 1:
						this.graphics.HardwareModeSwitch = true;
						this.graphics.IsFullScreen = true;
						num = this.graphics.GraphicsDevice.Adapter.CurrentDisplayMode.Width;
						num2 = this.graphics.GraphicsDevice.Adapter.CurrentDisplayMode.Height;
						break;
					case 0:
						this.graphics.IsFullScreen = false;
						this.graphics.HardwareModeSwitch = true;
						break;
				}
				ScrollManager.Init(FrameworkImpl.GraphicsDevice, new Common.Vector2((float)ConfigMgr.displayWidth, (float)ConfigMgr.displayHeight));
				ScrollManager.UpdateCannedValues();
				this.graphics.PreferredBackBufferWidth = num;
				this.graphics.PreferredBackBufferHeight = num2;
				this.graphics.PreferredBackBufferFormat = Microsoft.Xna.Framework.Graphics.SurfaceFormat.Color;
				this.graphics.SynchronizeWithVerticalRetrace = ConfigMgr.vSync != 0;
				this.graphics.ApplyChanges();
				director.GameDraw.CreateTargets(FrameworkImpl.GraphicsDevice, ConfigMgr.surfaceFormat);
				base.TargetElapsedTime = TimeSpan.FromTicks(10000000L / (long)ConfigMgr.frameRateLock);
				base.IsFixedTimeStep = true;
				PlayerMgr.GraphicsReset();
			}
			catch (Exception)
			{
			}
		}

		protected override void LoadContent()
		{
			Common.SpriteTools.Init(FrameworkImpl.SpriteBatch);
			SubFlagDefCatalog.Read("Content/gfx/flagdefs.zfd");
			LogoDraw.Init(FrameworkImpl.ContentManager);
			Loader.StartLoad(FrameworkImpl.ContentManager, FrameworkImpl.GraphicsDevice);
		}

		protected override void UnloadContent()
		{
		}

		protected override void OnExiting(object sender, EventArgs args)
		{
			base.OnExiting(sender, args);
			GameLog.WriteLog("Game exiting...");
			Loader.OnExiting();
			Telemetry.Instance.OnExiting();
			NetworkMgr.Instance.OnExiting();
			GameLog.OnExiting();
		}

		protected override void Update(GameTime gameTime)
		{
			try
			{
				// The flag is cleared only after reinit, so config code can request it from
				// anywhere.
				if (ConfigMgr.needsReinitGraphics)
				{
					this.InitGraphics();
					ConfigMgr.needsReinitGraphics = false;
				}
				float num;
				// With the recorder enabled the step is a fixed 1/60 s, regardless of real elapsed
				// time.
				if (GameInputRecorder.IsEnabled())
				{
					num = 0.0166666675f;
				}
				else
				{
					TimeSpan elapsedGameTime = gameTime.ElapsedGameTime;
					num = (float)elapsedGameTime.TotalSeconds;
				}
				float realTime = num;
				this.playbackStopper = !this.playbackStopper;
				if (this.playbackStopper || GameInputRecorder.PlaybackSpeed != GameInputRecorder.PlaybackSpeeds.Slow)
				{
					this.Update(realTime);
				}
				// Fast playback runs a second game update after refreshing character lists and
				// drawing characters.
				if (GameInputRecorder.PlaybackSpeed == GameInputRecorder.PlaybackSpeeds.Fast)
				{
					ProjectMage.character.CharMgr.UpdateLists();
					ProjectMage.character.CharMgr.Draw(false);
					this.Update(realTime);
				}
				FrameworkImpl.Update();
				base.Update(gameTime);
			}
			catch (Exception exception) when (!Debugger.IsAttached)
			{
				Loader.OnExiting();
				Telemetry.Instance.OnCrash(exception);
				GameLog.WriteLog(exception.ToString());
				NetworkMgr.Instance.OnExiting();
				GameLog.OnExiting();
				throw exception;
			}
			if (shouldExit)
			{
				this.Exit();
			}
		}

		/// <summary>
		/// While a boss splash has shown for over a second, game time runs at 10% speed; realTime
		/// is still passed unscaled. Storage jobs only run once loading is complete.
		/// </summary>
		protected void Update(float realTime)
		{
			float num = realTime;
			if (GameSessionMgr.gameSession != null && GameSessionMgr.gameSession.bossSplash != null && GameSessionMgr.gameSession.bossSplash.active && GameSessionMgr.gameSession.bossSplash.frame > 1f)
			{
				num *= 0.1f;
			}
			if (Loader.isLoadComplete)
			{
				ProjectMage.storage.StorageJobMgr.Update(num);
			}
			PlayerKeyboard.Instance.Update();
			// Playback counts as focused so recorded input keeps driving the game when the window
			// is in the background.
			GameState.Update(num, realTime, base.IsActive || GameInputRecorder.isPlayingBack);
			PlatformMgr.Instance.Update(num);
			TestManager.Instance.Update();
		}

		protected override void Draw(GameTime gameTime)
		{
			FPSMeter.SetFrameTime((float)gameTime.ElapsedGameTime.TotalSeconds);
			if (this.playbackStopper || GameInputRecorder.PlaybackSpeed != GameInputRecorder.PlaybackSpeeds.Slow)
			{
				GameState.Draw(FrameworkImpl.GraphicsDevice);
			}
			base.Draw(gameTime);
			if (base.IsActive)
			{
				// The cursor is confined only once the player clicks inside the focused window,
				// not on focus alone.
				if (!isClippingMouse)
				{
					if (MouseMgr.preState.LeftButton == ButtonState.Pressed)
					{
						this.ClipMouseCursor();
					}
				}
			}
		}

		private void Window_TextInput(object sender, TextInputEventArgs e)
		{
			PlayerKeyboard.Instance.OnKey((Keys)e.Key, e.Character);
		}
	}
}
