using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common;
using ProjectMage.gamestate;
using ProjectMage.player;
using ProjectMage.player.menu;
using ProjectMage.storage;

namespace ProjectMage.Tests.Jobs
{
	/// <summary>
	/// Keys as the platform hands them on: the keyboard state the game polls each frame (the real
	/// one with the held keys added) and typed characters through the window's text input.
	/// </summary>
	internal class UserKeys : IInput
	{
		static UserKeys instance;
		readonly IInput platform;
		readonly HashSet<Keys> held = new HashSet<Keys>();

		UserKeys(IInput platform) { this.platform = platform; }

		public KeyboardState GetKeyboardState()
		{
			return new KeyboardState(held.ToArray());
		}

		public MouseState GetMouseState() { return platform.GetMouseState(); }
		public GamePadState GetGamePadState(int index, GamePadDeadZone deadZone) { return platform.GetGamePadState(index, deadZone); }
		public void SetVibration(int index, float leftMotor, float rightMotor) { platform.SetVibration(index, leftMotor, rightMotor); }

		static void Install()
		{
			GameRun.Do(() =>
			{
				if (instance == null)
				{
					instance = new UserKeys(FrameworkImpl.input);
					FrameworkImpl.input = instance;
				}
			});
		}

		public static void Frames(int n)
		{
			int i = 0;
			GameRun.WaitFor(() => ++i > n, 60);
		}

		public static void Hold(Keys key, bool down)
		{
			Install();
			GameRun.Do(() => { if (down) instance.held.Add(key); else instance.held.Remove(key); });
		}

		/// <summary>
		/// Presses and lets go of each key in turn, a few frames each, as a user would.
		/// </summary>
		public static void Press(params Keys[] keys)
		{
			foreach (Keys key in keys)
			{
				Hold(key, true);
				Frames(3);
				Hold(key, false);
				// a screen fades in before it takes keys
				GameRun.Frames(0.4);
			}
		}

		/// <summary>
		/// Presses and releases the key until the condition holds (a screen that has just opened
		/// takes no input for a moment); false if it never did.
		/// </summary>
		public static bool PressUntil(Keys key, Func<bool> condition, int tries = 6)
		{
			for (int t = 0; t < tries; t++)
			{
				Hold(key, true);
				Frames(2);
				Hold(key, false);
				if (GameRun.WaitFor(condition, 1.5))
				{
					return true;
				}
			}
			return false;
		}

		public static void Type(Keys key, char c)
		{
			GameRun.Do(() => PlayerKeyboard.Instance.OnKey(key, c));
			Frames(2);
		}

		public static void Type(string text)
		{
			foreach (char c in text)
			{
				Type(c == ' ' ? Keys.Space : (Keys)char.ToUpperInvariant(c), c);
			}
		}

		public static ProjectMage.player.Player P0 { get { return PlayerMgr.player[0]; } }

		public static bool Screen(int idx)
		{
			return P0.menu.GetLevelByScreen(idx).IsActive();
		}

		/// <summary>
		/// From whatever state the game is in, back to "Press Start" on the title: a running game
		/// goes to the menu as System's quit does; the main menu's Cancel leads to the title.
		/// </summary>
		public static void ToTitle()
		{
			GameRun.Game.GetType();
			GameRun.WaitFor(() => !StorageJobMgr.busy, 10);
			if (GameRun.Do(() => GameState.state == GameState.STATE_PLAYING))
			{
				GameRun.Do(() => GameSessionMgr.gameSession.StartMenuTransition());
				GameRun.WaitFor(() => GameState.state == GameState.STATE_MENU && (Screen(5) || Screen(25)), 60);
			}
			if (!GameRun.Do(() => Screen(5) || Screen(25)))
			{
				GameRun.Do(() => { P0.menu.CloseAll(); P0.menu.GetLevelByScreen(25).Activate(); });
			}
			if (GameRun.Do(() => Screen(25)))
			{
				GameRun.WaitFor(() => P0.playerSaveList.readComplete, 10);
				PressUntil(Keys.Escape, () => Screen(5));
			}
			if (!GameRun.Do(() => Screen(5)))
			{
				GameRun.Do(() => { P0.menu.CloseAll(); P0.menu.GetLevelByScreen(5).Activate(); });
			}
		}

		/// <summary>
		/// The title's Accept: the keyboard is claimed, the save list read and the main menu up.
		/// </summary>
		public static void ToMainMenu()
		{
			ToTitle();
			PressUntil(Keys.Space, () => Screen(25) && P0.playerSaveList.readComplete && !StorageJobMgr.busy);
		}

		public static void ClearSaves()
		{
			GameRun.WaitFor(() => !StorageJobMgr.busy, 10);
			if (Directory.Exists(StorageJob.GetSaveDir()))
			{
				Directory.Delete(StorageJob.GetSaveDir(), true);
			}
		}
	}
}
