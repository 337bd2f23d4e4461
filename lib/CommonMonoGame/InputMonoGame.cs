/*
 * Turns MonoGame's keyboard, mouse and gamepad readings into Common's state types and passes
 * vibration straight through. Enums convert by casting their numbers, so each Common enum must
 * carry MonoGame's values.
 */
using System;
using Microsoft.Xna.Framework.Input;

namespace CommonMonoGame
{
	/// <summary>
	/// MonoGame's keyboard, mouse and pads as Common's states.
	/// </summary>
	public class InputMonoGame : Common.IInput
	{
		/// <summary>
		/// Every named Common.Buttons value, read once and tested one by one in the gamepad
		/// conversion.
		/// </summary>
		private static readonly Common.Buttons[] buttons = (Common.Buttons[])Enum.GetValues(typeof(Common.Buttons));

		public Common.KeyboardState GetKeyboardState()
		{
			return ToCommon(Keyboard.GetState());
		}

		public Common.MouseState GetMouseState()
		{
			return ToCommon(Mouse.GetState());
		}

		public Common.GamePadState GetGamePadState(int index, Common.GamePadDeadZone deadZone)
		{
			return ToCommon(GamePad.GetState(index, (GamePadDeadZone)deadZone));
		}

		public void SetVibration(int index, float leftMotor, float rightMotor)
		{
			GamePad.SetVibration(index, leftMotor, rightMotor);
		}

		public static Common.KeyboardState ToCommon(KeyboardState state)
		{
			// Only keys currently down are listed, in the order MonoGame returns them.
			Keys[] pressed = state.GetPressedKeys();
			Common.Keys[] keys = new Common.Keys[pressed.Length];
			for (int i = 0; i < pressed.Length; i++)
			{
				keys[i] = (Common.Keys)pressed[i];
			}
			return new Common.KeyboardState(keys);
		}

		public static Common.MouseState ToCommon(MouseState state)
		{
			// ScrollWheelValue is MonoGame's running total, not the change since the last reading.
			return new Common.MouseState(state.X, state.Y, state.ScrollWheelValue, (Common.ButtonState)state.LeftButton, (Common.ButtonState)state.MiddleButton,
				(Common.ButtonState)state.RightButton, (Common.ButtonState)state.XButton1, (Common.ButtonState)state.XButton2);
		}

		public static Common.GamePadState ToCommon(GamePadState state)
		{
			// Builds a flag set, e.g. A and B held give Buttons.A | Buttons.B; nothing held leaves
			// 0.
			Common.Buttons down = 0;
			foreach (Common.Buttons b in buttons)
			{
				if (state.IsButtonDown((Buttons)b))
				{
					down |= b;
				}
			}
			Common.GamePadState result = new Common.GamePadState(
				new Common.GamePadThumbSticks(new Common.Vector2(state.ThumbSticks.Left.X, state.ThumbSticks.Left.Y), new Common.Vector2(state.ThumbSticks.Right.X, state.ThumbSticks.Right.Y)),
				new Common.GamePadTriggers(state.Triggers.Left, state.Triggers.Right),
				new Common.GamePadButtons(down),
				new Common.GamePadDPad((Common.ButtonState)state.DPad.Up, (Common.ButtonState)state.DPad.Down, (Common.ButtonState)state.DPad.Left, (Common.ButtonState)state.DPad.Right));
			// The constructor takes no connection flag, so it is copied separately.
			result.IsConnected = state.IsConnected;
			return result;
		}
	}
}
