using System.Collections.Generic;
using Common;

namespace ProjectMage.Tests.Jobs
{
	/// <summary>
	/// The platform's keyboard as the game reads it, with keys a test holds down added to it.
	/// </summary>
	internal class KeyInput : IInput
	{
		static KeyInput installed;
		readonly IInput platform;
		readonly HashSet<Common.Keys> down = new HashSet<Common.Keys>();

		KeyInput(IInput platform) { this.platform = platform; }

		public KeyboardState GetKeyboardState()
		{
			List<Common.Keys> keys = new List<Common.Keys>(down);
			keys.AddRange(platform.GetKeyboardState().GetPressedKeys());
			return new KeyboardState(keys.ToArray());
		}

		public MouseState GetMouseState() { return platform.GetMouseState(); }
		public GamePadState GetGamePadState(int index, GamePadDeadZone deadZone) { return platform.GetGamePadState(index, deadZone); }
		public void SetVibration(int index, float leftMotor, float rightMotor) { platform.SetVibration(index, leftMotor, rightMotor); }

		/// <summary>
		/// Presses and lets go of each key in turn, a few frames each, as a user would.
		/// </summary>
		public static void Press(params Common.Keys[] keys)
		{
			GameRun.Do(() =>
			{
				if (installed == null)
				{
					installed = new KeyInput(FrameworkImpl.input);
					FrameworkImpl.input = installed;
				}
			});
			foreach (Common.Keys key in keys)
			{
				GameRun.Do(() => installed.down.Add(key));
				FrameCount(3);
				GameRun.Do(() => installed.down.Remove(key));
				// a screen fades in before it takes keys
				GameRun.Frames(0.4);
			}
		}

		public static void FrameCount(int frames)
		{
			int n = 0;
			GameRun.WaitFor(() => ++n > frames, 10);
		}
	}
}
