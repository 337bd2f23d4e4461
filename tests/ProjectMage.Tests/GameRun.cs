using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;
using ProjectMage.gamestate;
using ProjectMage.player;
using Steamworks;

namespace ProjectMage.Tests
{
	/// <summary>
	/// The game itself, started once from behind the store's launch check on the data files the
	/// build copies beside it, running its own loop on one thread until the test run ends.
	/// MonoGame makes its graphics on the thread it first ran on, and the loader thread's textures
	/// are made in that loop, so every test that needs a graphics device or the game goes through it.
	/// Between its tests the game holds still in its Update, so the other tests may set the statics
	/// it keeps; the tests that use it run first (GameFirst).
	/// </summary>
	internal static class GameRun
	{
		static readonly object startLock = new object();
		static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
		static readonly Action nextFrame = () => { };
		static Game1 game;
		static Exception failure;

		/// <summary>
		/// In the game's own Update, before the game updates: runs the queued actions, and lets
		/// the frame go on only when asked to.
		/// </summary>
		class Hook : GameComponent
		{
			public Hook(Game game) : base(game) { UpdateOrder = -1; }

			public override void Update(GameTime gameTime)
			{
				for (Action action = queue.Take(); action != nextFrame; action = queue.Take())
				{
					action();
				}
			}
		}

		/// <summary>
		/// The game, once "Press Start" (screen 5) is up on the title (state 2).
		/// </summary>
		public static Game1 Game
		{
			get
			{
				lock (startLock)
				{
					if (game == null && failure == null)
					{
						Thread thread = new Thread(() =>
						{
							try
							{
								// MonoGame takes the first thread that touched it for its graphics thread;
								// in a test run that may have been another test's.
								typeof(Game).Assembly.GetType("Microsoft.Xna.Framework.Threading").GetField("_mainThreadId", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, Environment.CurrentManagedThreadId);
								SteamAPI.SetLaunchedThroughStoreForTests(true);
								game = new Game1(new string[0]);
								game.Components.Add(new Hook(game));
								game.Run();
							}
							catch (Exception e)
							{
								failure = e;
							}
						});
						thread.IsBackground = true;
						thread.Start();
						WaitFor(() => GameState.state == GameState.STATE_MENU && PlayerMgr.player[0].menu.GetLevelByScreen(5).IsActive(), 90);
					}
					if (failure != null)
					{
						throw new InvalidOperationException("The game stopped", failure);
					}
					return game;
				}
			}
		}

		/// <summary>
		/// Lets the game run the given seconds of frames.
		/// </summary>
		public static void Frames(double seconds)
		{
			WaitFor(() => false, seconds);
		}

		/// <summary>
		/// Runs the action on the game's thread between two frames and returns its result.
		/// </summary>
		public static T Do<T>(Func<T> action)
		{
			T result = default(T);
			Exception thrown = null;
			using (ManualResetEventSlim done = new ManualResetEventSlim())
			{
				queue.Add(() =>
				{
					try { result = action(); }
					catch (Exception e) { thrown = e; }
					done.Set();
				});
				while (!done.Wait(100))
				{
					if (failure != null)
					{
						throw new InvalidOperationException("The game stopped", failure);
					}
				}
			}
			if (thrown != null)
			{
				throw new AggregateException(thrown);
			}
			return result;
		}

		public static void Do(Action action)
		{
			Do(() => { action(); return true; });
		}

		/// <summary>
		/// Checks the condition on the game's thread once a frame until it holds, for at most the
		/// given seconds; false if it never held.
		/// </summary>
		public static bool WaitFor(Func<bool> condition, double seconds)
		{
			Stopwatch clock = Stopwatch.StartNew();
			while (clock.Elapsed.TotalSeconds < seconds)
			{
				if (failure != null)
				{
					return false;
				}
				if (game != null)
				{
					if (Do(condition))
					{
						return true;
					}
					queue.Add(nextFrame);
				}
				Thread.Sleep(15);
			}
			return false;
		}
	}
}
