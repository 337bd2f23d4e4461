/*
 * Checks the conversions between MonoGame's types and the game's Common types.
 * InputMonoGame.ToCommon turns keyboard, mouse and gamepad states into Common states, and
 * MonoGameConvert.ToXna turns colours, rectangles, matrices, enums and blend modes into MonoGame
 * values. Each test builds a value on one side, converts it, and then compares single fields or
 * whole values.
 */
using Common;
using CommonMonoGame;
using Xunit;
using Xna = Microsoft.Xna.Framework;
using XnaGraphics = Microsoft.Xna.Framework.Graphics;
using XnaInput = Microsoft.Xna.Framework.Input;

namespace ProjectMage.Tests.Platform
{
	public class ConversionTests
	{
		[Fact]
		public void KeyboardKeepsKeyNumbers()
		{
			// Three keys are held, and the converted state reports exactly those three and no
			// other key, such as Space.
			KeyboardState ks = InputMonoGame.ToCommon(new XnaInput.KeyboardState(XnaInput.Keys.A, XnaInput.Keys.OemPeriod, XnaInput.Keys.F10));
			Assert.True(ks.IsKeyDown(Keys.A));
			Assert.True(ks.IsKeyDown(Keys.OemPeriod));
			Assert.True(ks.IsKeyDown(Keys.F10));
			Assert.False(ks.IsKeyDown(Keys.Space));
			Assert.Equal(3, ks.GetPressedKeys().Length);
			// The config stores bindings as these numbers.
			Assert.Equal((int)XnaInput.Keys.LeftShift, (int)Keys.LeftShift);
			// A default state gives an empty array of pressed keys, not null.
			Assert.Empty(new KeyboardState().GetPressedKeys());
		}

		[Fact]
		public void MouseButtonsAndPosition()
		{
			// MonoGame's argument order is x, y, scroll wheel, then the left, middle, right,
			// XButton1 and XButton2 buttons, so only the left button and XButton2 are pressed.
			MouseState ms = InputMonoGame.ToCommon(new XnaInput.MouseState(10, 20, 120, XnaInput.ButtonState.Pressed, XnaInput.ButtonState.Released,
				XnaInput.ButtonState.Released, XnaInput.ButtonState.Released, XnaInput.ButtonState.Pressed));
			Assert.Equal(new Point(10, 20), ms.Position);
			Assert.Equal(120, ms.ScrollWheelValue);
			Assert.Equal(ButtonState.Pressed, ms.LeftButton);
			Assert.Equal(ButtonState.Released, ms.RightButton);
			Assert.Equal(ButtonState.Pressed, ms.XButton2);
			// The Common MouseState takes its arguments in the same order, and == compares every
			// part.
			Assert.True(ms == new MouseState(10, 20, 120, ButtonState.Pressed, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Pressed));
		}

		[Fact]
		public void GamePadButtonsSticksTriggersDPad()
		{
			// DPadLeft goes in as a button flag, and the converted state reports it through
			// DPad.Left.
			XnaInput.GamePadState xs = new XnaInput.GamePadState(new Xna.Vector2(0.5f, -1f), new Xna.Vector2(0f, 0.25f), 0.75f, 0f,
				XnaInput.Buttons.A | XnaInput.Buttons.Start | XnaInput.Buttons.RightShoulder | XnaInput.Buttons.DPadLeft);
			GamePadState gs = InputMonoGame.ToCommon(xs);
			Assert.True(gs.IsConnected);
			Assert.Equal(ButtonState.Pressed, gs.Buttons.A);
			Assert.Equal(ButtonState.Pressed, gs.Buttons.Start);
			Assert.Equal(ButtonState.Pressed, gs.Buttons.RightShoulder);
			Assert.Equal(ButtonState.Released, gs.Buttons.B);
			Assert.Equal(ButtonState.Pressed, gs.DPad.Left);
			Assert.Equal(ButtonState.Released, gs.DPad.Up);
			Assert.Equal(new Vector2(0.5f, -1f), gs.ThumbSticks.Left);
			Assert.Equal(new Vector2(0f, 0.25f), gs.ThumbSticks.Right);
			Assert.Equal(0.75f, gs.Triggers.Left);
			// The recorder rebuilds a state from its parts and compares it with the live one.
			GamePadState rebuilt = new GamePadState(gs.ThumbSticks, gs.Triggers,
				new GamePadButtons(Buttons.A | Buttons.Start | Buttons.RightShoulder), gs.DPad);
			// The rebuilt buttons leave out DPadLeft, which comes back through gs.DPad, and the
			// two states still compare equal.
			Assert.True(rebuilt == gs);
			// MonoGame's default gamepad state converts to a disconnected state.
			Assert.False(InputMonoGame.ToCommon(XnaInput.GamePadState.Default).IsConnected);
			Assert.Equal(ButtonState.Released, new GamePadState().Buttons.A);
		}

		[Fact]
		public void CommonValuesAsMonoGame()
		{
			// All four byte channels keep their order: red, green, blue, alpha.
			Assert.Equal(new Xna.Color(10, 20, 30, 40), MonoGameConvert.ToXna(new Color(10, 20, 30, 40)));
			Assert.Equal(new Xna.Rectangle(1, 2, 3, 4), MonoGameConvert.ToXna(new Rectangle(1, 2, 3, 4)));
			// A null rectangle stays null, so an optional source rectangle passes through
			// unchanged.
			Assert.Null(MonoGameConvert.ToXna((Rectangle?)null));
			Matrix m = Matrix.CreateLookAt(new Vector3(0f, 0f, 10f), default(Vector3), Vector3.Up);
			// Compares the result with MonoGame's own CreateLookAt for the same eye, origin target
			// and up vector, which checks the layout element by element.
			Assert.Equal(Xna.Matrix.CreateLookAt(new Xna.Vector3(0f, 0f, 10f), Xna.Vector3.Zero, Xna.Vector3.Up), MonoGameConvert.ToXna(m));
			Assert.Equal(XnaGraphics.SpriteEffects.FlipHorizontally, MonoGameConvert.ToXna(SpriteEffects.FlipHorizontally));
			Assert.Equal(XnaGraphics.DepthFormat.Depth16, MonoGameConvert.ToXna(DepthFormat.Depth16));
			Assert.Equal(XnaGraphics.RenderTargetUsage.PreserveContents, MonoGameConvert.ToXna(RenderTargetUsage.PreserveContents));
			// hdrrendertargets=0 gives Null, the plain colour format; the menu's HDR is HdrBlendable.
			Assert.Equal(XnaGraphics.SurfaceFormat.Color, MonoGameConvert.ToXna(SurfaceFormat.Null));
			Assert.Equal(XnaGraphics.SurfaceFormat.HdrBlendable, MonoGameConvert.ToXna(SurfaceFormat.HDR));
			// Assert.Same shows that MonoGame's shared built-in blend states are returned. Alpha
			// maps to NonPremultiplied, and PMAlpha maps to AlphaBlend, the premultiplied mode.
			Assert.Same(XnaGraphics.BlendState.NonPremultiplied, MonoGameConvert.ToXna(SpriteBlend.Alpha));
			Assert.Same(XnaGraphics.BlendState.AlphaBlend, MonoGameConvert.ToXna(SpriteBlend.PMAlpha));
			// Subtractive gives a blend state that uses reverse subtract for colour.
			Assert.Equal(XnaGraphics.BlendFunction.ReverseSubtract, MonoGameConvert.ToXna(SpriteBlend.Subtractive).ColorBlendFunction);
		}
	}
}
