using System;
using System.IO;
using Common;
using Common.gamestate;
using ProjectMage.config;
using Steamworks;
using Xunit;

namespace ProjectMage.Tests.Start
{
	/// <summary>
	/// Runs the game itself on a real window (xvfb-run in CI), from behind the store's launch check.
	/// </summary>
	public class GameStartTests
	{
		[Fact]
		public void StartRunsInitializeThroughToLoadContent()
		{
			SteamAPI.SetLaunchedThroughStoreForTests(true);
			try
			{
				using (Game1 game = new Game1(new string[0]))
				{
					Exception thrown = Record.Exception(() => game.RunOneFrame());
					// Initialize: the framework layer, the log, the config and the graphics mode.
					Assert.NotNull(FrameworkImpl.GraphicsDevice);
					Assert.Contains(GameLog.GetAllLogsDump(), line => line.Contains("Game Version: 2.0.0.0"));
					Assert.Equal(ConfigMgr.displayWidth, (int)ScrollManager.screenSize.X);
					// LoadContent: the sprite batch is set, then the first data file is asked for.
					Assert.NotNull(SpriteTools.sprite);
					Assert.IsAssignableFrom<IOException>(thrown);
					Assert.Contains("flagdefs.zfd", thrown.Message);
				}
			}
			finally
			{
				SteamAPI.SetLaunchedThroughStoreForTests(false);
			}
		}
	}
}
