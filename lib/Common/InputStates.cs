/*
 * Holds XNA-style snapshots of keyboard, mouse and pad input, and the static readers Keyboard,
 * Mouse and GamePad that fetch them. Each reader forwards to FrameworkImpl.input, so
 * FrameworkImpl.Init must have set that field before any GetState or SetVibration call; until then
 * the field is null and the call throws. The state structs are plain values compared field by
 * field, so a caller can keep last frame's state and use == or != against the new one to spot a
 * change.
 */
using System;

namespace Common
{
	/// <summary>
	/// The keys held down at one moment. A default state holds no key.
	/// </summary>
	public struct KeyboardState
	{
		/// <summary>
		/// Null in a default state; IsKeyDown and GetPressedKeys both treat null as no key held.
		/// </summary>
		private Keys[] keys;

		public KeyboardState(params Keys[] keys)
		{
			this.keys = keys;
		}

		public bool IsKeyDown(Keys key)
		{
			// A linear search of the held keys, so a key listed twice still reads as simply down.
			return keys != null && Array.IndexOf(keys, key) > -1;
		}

		public Keys[] GetPressedKeys()
		{
			// Gives back the stored array itself, so changes to it show through this state; a
			// default state gets a fresh empty array instead.
			return keys ?? new Keys[0];
		}
	}

	public struct MouseState : IEquatable<MouseState>
	{
		public int X;
		public int Y;
		public int ScrollWheelValue;
		public ButtonState LeftButton;
		public ButtonState MiddleButton;
		public ButtonState RightButton;
		public ButtonState XButton1;
		public ButtonState XButton2;

		public MouseState(int x, int y, int scrollWheel, ButtonState leftButton, ButtonState middleButton, ButtonState rightButton, ButtonState xButton1, ButtonState xButton2)
		{
			X = x;
			Y = y;
			ScrollWheelValue = scrollWheel;
			LeftButton = leftButton;
			MiddleButton = middleButton;
			RightButton = rightButton;
			XButton1 = xButton1;
			XButton2 = xButton2;
		}

		public Point Position
		{
			get { return new Point(X, Y); }
		}

		/// <summary>
		/// True only when position, wheel value and all five buttons match, so any movement or
		/// click makes two snapshots unequal.
		/// </summary>
		public static bool operator ==(MouseState a, MouseState b)
		{
			return a.X == b.X && a.Y == b.Y && a.ScrollWheelValue == b.ScrollWheelValue && a.LeftButton == b.LeftButton && a.MiddleButton == b.MiddleButton && a.RightButton == b.RightButton && a.XButton1 == b.XButton1 && a.XButton2 == b.XButton2;
		}

		public static bool operator !=(MouseState a, MouseState b)
		{
			return !(a == b);
		}

		public bool Equals(MouseState other)
		{
			return this == other;
		}

		public override bool Equals(object obj)
		{
			return obj is MouseState m && this == m;
		}

		public override int GetHashCode()
		{
			// Hashes the same eight fields that == compares, so equal states hash alike.
			return HashCode.Combine(X, Y, ScrollWheelValue, LeftButton, MiddleButton, RightButton, XButton1, XButton2);
		}
	}

	/// <summary>
	/// The face, shoulder, stick and menu buttons of a pad, held as Buttons flags.
	/// </summary>
	public struct GamePadButtons : IEquatable<GamePadButtons>
	{
		/// <summary>
		/// Every button of the pad packed into one Buttons flags value.
		/// </summary>
		private Buttons buttons;

		public GamePadButtons(Buttons buttons)
		{
			this.buttons = buttons;
		}

		private ButtonState Get(Buttons b)
		{
			// Pressed only when every bit of b is set; for example, with buttons A|Start,
			// Get(Buttons.A) is Pressed and Get(Buttons.B) is Released.
			return (buttons & b) == b ? ButtonState.Pressed : ButtonState.Released;
		}

		public ButtonState A { get { return Get(Buttons.A); } }
		public ButtonState B { get { return Get(Buttons.B); } }
		public ButtonState X { get { return Get(Buttons.X); } }
		public ButtonState Y { get { return Get(Buttons.Y); } }
		public ButtonState Back { get { return Get(Buttons.Back); } }
		public ButtonState Start { get { return Get(Buttons.Start); } }
		public ButtonState BigButton { get { return Get(Buttons.BigButton); } }
		public ButtonState LeftShoulder { get { return Get(Buttons.LeftShoulder); } }
		public ButtonState RightShoulder { get { return Get(Buttons.RightShoulder); } }
		public ButtonState LeftStick { get { return Get(Buttons.LeftStick); } }
		public ButtonState RightStick { get { return Get(Buttons.RightStick); } }

		public static bool operator ==(GamePadButtons a, GamePadButtons b)
		{
			return a.buttons == b.buttons;
		}

		public static bool operator !=(GamePadButtons a, GamePadButtons b)
		{
			return !(a == b);
		}

		public bool Equals(GamePadButtons other)
		{
			return this == other;
		}

		public override bool Equals(object obj)
		{
			return obj is GamePadButtons b && this == b;
		}

		public override int GetHashCode()
		{
			// The flag value itself serves as the hash, which agrees with == because == compares
			// only that value.
			return (int)buttons;
		}
	}

	/// <summary>
	/// The directional pad is held apart from the Buttons flags, as four separate states.
	/// </summary>
	public struct GamePadDPad : IEquatable<GamePadDPad>
	{
		public ButtonState Up;
		public ButtonState Down;
		public ButtonState Left;
		public ButtonState Right;

		public GamePadDPad(ButtonState upValue, ButtonState downValue, ButtonState leftValue, ButtonState rightValue)
		{
			Up = upValue;
			Down = downValue;
			Left = leftValue;
			Right = rightValue;
		}

		public static bool operator ==(GamePadDPad a, GamePadDPad b)
		{
			return a.Up == b.Up && a.Down == b.Down && a.Left == b.Left && a.Right == b.Right;
		}

		public static bool operator !=(GamePadDPad a, GamePadDPad b)
		{
			return !(a == b);
		}

		public bool Equals(GamePadDPad other)
		{
			return this == other;
		}

		public override bool Equals(object obj)
		{
			return obj is GamePadDPad d && this == d;
		}

		public override int GetHashCode()
		{
			return HashCode.Combine(Up, Down, Left, Right);
		}
	}

	public struct GamePadThumbSticks
	{
		public Vector2 Left;
		public Vector2 Right;

		public GamePadThumbSticks(Vector2 leftPosition, Vector2 rightPosition)
		{
			Left = leftPosition;
			Right = rightPosition;
		}
	}

	public struct GamePadTriggers
	{
		public float Left;
		public float Right;

		public GamePadTriggers(float leftTrigger, float rightTrigger)
		{
			Left = leftTrigger;
			Right = rightTrigger;
		}
	}

	/// <summary>
	/// One pad at one moment. A default state is a disconnected pad with nothing pressed and the
	/// sticks centred; a state built from its parts is connected, as in XNA.
	/// </summary>
	public struct GamePadState : IEquatable<GamePadState>
	{
		public GamePadThumbSticks ThumbSticks;
		public GamePadTriggers Triggers;
		public GamePadButtons Buttons;
		public GamePadDPad DPad;
		/// <summary>
		/// False in a default state; only the constructor below sets it.
		/// </summary>
		public bool IsConnected;

		public GamePadState(GamePadThumbSticks thumbSticks, GamePadTriggers triggers, GamePadButtons buttons, GamePadDPad dPad)
		{
			ThumbSticks = thumbSticks;
			Triggers = triggers;
			Buttons = buttons;
			DPad = dPad;
			// A state built from its parts always counts as connected, while default(GamePadState)
			// does not.
			IsConnected = true;
		}

		public static bool operator ==(GamePadState a, GamePadState b)
		{
			// The trigger floats are compared exactly, so even a tiny trigger movement makes two
			// states unequal.
			return a.IsConnected == b.IsConnected && a.Buttons == b.Buttons && a.DPad == b.DPad
				&& a.ThumbSticks.Left == b.ThumbSticks.Left && a.ThumbSticks.Right == b.ThumbSticks.Right
				&& a.Triggers.Left == b.Triggers.Left && a.Triggers.Right == b.Triggers.Right;
		}

		public static bool operator !=(GamePadState a, GamePadState b)
		{
			return !(a == b);
		}

		public bool Equals(GamePadState other)
		{
			return this == other;
		}

		public override bool Equals(object obj)
		{
			return obj is GamePadState s && this == s;
		}

		public override int GetHashCode()
		{
			// Hashes the same fields that == compares, connection included.
			return HashCode.Combine(IsConnected, Buttons, DPad, ThumbSticks.Left, ThumbSticks.Right, Triggers.Left, Triggers.Right);
		}
	}

	public static class Keyboard
	{
		/// <summary>
		/// Reads the platform's keyboard at the moment of the call; nothing is cached here.
		/// </summary>
		public static KeyboardState GetState()
		{
			return FrameworkImpl.input.GetKeyboardState();
		}
	}

	public static class Mouse
	{
		public static MouseState GetState()
		{
			return FrameworkImpl.input.GetMouseState();
		}
	}

	public static class GamePad
	{
		/// <summary>
		/// The pad index and dead-zone mode go to the platform unchanged.
		/// </summary>
		public static GamePadState GetState(int index, GamePadDeadZone deadZone)
		{
			return FrameworkImpl.input.GetGamePadState(index, deadZone);
		}

		/// <summary>
		/// Both motor values go to the platform unchanged, with no clamping here.
		/// </summary>
		public static void SetVibration(int index, float leftMotor, float rightMotor)
		{
			FrameworkImpl.input.SetVibration(index, leftMotor, rightMotor);
		}
	}
}
