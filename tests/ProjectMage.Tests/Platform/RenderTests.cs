using System.IO;
using Common;
using CommonMonoGame;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Xunit;
using XnaColor = Microsoft.Xna.Framework.Color;
using XnaTexture2D = Microsoft.Xna.Framework.Graphics.Texture2D;

namespace ProjectMage.Tests.Platform
{
	/// <summary>
	/// Runs on a real GraphicsDevice, so it needs a display (xvfb-run in CI).
	/// </summary>
	[Collection("Game")]
	public class RenderTests
	{
		[Fact]
		public void DrawsPngTextureIntoRenderTarget()
		{
			string content = Path.Combine(Path.GetTempPath(), "platformtest" + System.Environment.ProcessId);
			Directory.CreateDirectory(Path.Combine(content, "gfx"));
			Game game = GameRun.Game;
			// On the running game's device, through a platform layer of its own over a content folder
			// of its own; the game's own is put back after.
			IFramework gameFramework = FrameworkImpl.framework;
			IInput gameInput = FrameworkImpl.input;
			SpriteBatch gameSprite = SpriteTools.sprite;
			GameRun.Do(() =>
			{
				try
				{
					// Opaque red, opaque green, half-transparent blue, fully transparent white.
					XnaTexture2D source = new XnaTexture2D(game.GraphicsDevice, 2, 2);
					source.SetData(new XnaColor[] { new XnaColor(255, 0, 0, 255), new XnaColor(0, 255, 0, 255), new XnaColor(0, 0, 255, 128), new XnaColor(255, 255, 255, 0) });
					using (FileStream file = File.Create(Path.Combine(content, "gfx", "test.png")))
					{
						source.SaveAsPng(file, 2, 2);
					}

					FrameworkImpl.Init(new FrameworkMonoGame(game.GraphicsDevice, new Microsoft.Xna.Framework.Content.ContentManager(game.Services, content)), new InputMonoGame());
					Common.Texture2D texture = FrameworkImpl.ContentManager.Load<Common.Texture2D>("gfx\\test");
					Assert.Same(texture, FrameworkImpl.ContentManager.Load<Common.Texture2D>("gfx/test"));
					Assert.Throws<ContentLoadException>(() => FrameworkImpl.ContentManager.Load<Common.Texture2D>("gfx/missing"));
					// No compiled shader: it draws as the plain sprite shader and keeps its values.
					Common.Effect effect = FrameworkImpl.ContentManager.Load<Common.Effect>("fx/post");
					effect.Parameters["brite"].SetValue(0.5f);
					Assert.Equal(0.5f, effect.Parameters["brite"].GetValueSingle());

					RenderTarget2D target = FrameworkImpl.CreateRenderTarget2D("test", FrameworkImpl.GraphicsDevice, 4, 2);
					FrameworkImpl.GraphicsDevice.SetRenderTarget(target);
					FrameworkImpl.GraphicsDevice.Clear(Common.Color.Black);
					SpriteTools.Init(FrameworkImpl.SpriteBatch);
					SpriteTools.BeginAlpha(effect);
					SpriteTools.sprite.Draw(texture, new Common.Rectangle(0, 0, 2, 2), Common.Color.White);
					SpriteTools.End();
					SpriteTools.BeginAdditive();
					SpriteTools.sprite.Draw(texture, new Common.Rectangle(2, 0, 2, 2), new Common.Rectangle(0, 0, 1, 1), new Common.Color(1f, 1f, 1f, 0.5f));
					SpriteTools.End();
					FrameworkImpl.GraphicsDevice.SetRenderTarget(null);

					XnaColor[] pixels = new XnaColor[8];
					((RenderTargetMonoGame)target).target.GetData(pixels);
					Assert.Equal(new XnaColor(255, 0, 0, 255), pixels[0]);
					Assert.Equal(new XnaColor(0, 255, 0, 255), pixels[1]);
					// Straight alpha: half the blue over black.
					Assert.InRange(pixels[4].B, 126, 130);
					Assert.Equal(0, pixels[4].R);
					Assert.Equal(new XnaColor(0, 0, 0, 255), pixels[5]);
					// Additive: half the red texel added to black.
					Assert.InRange(pixels[2].R, 126, 130);
					Assert.Equal(0, pixels[2].G);
				}
				finally
				{
					FrameworkImpl.Init(gameFramework, gameInput);
					SpriteTools.Init(gameSprite);
				}
			});
			Directory.Delete(content, true);
		}
	}
}
