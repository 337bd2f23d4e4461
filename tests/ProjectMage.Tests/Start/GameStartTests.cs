using Common;
using Common.gamestate;
using ProjectMage.config;
using ProjectMage.gamestate;
using ProjectMage.loader;
using ProjectMage.player;
using Xunit;

namespace ProjectMage.Tests.Start
{
	/// <summary>
	/// The game itself on a real window (xvfb-run in CI), from behind the store's launch check.
	/// </summary>
	[Collection("Game")]
	public class GameStartTests
	{
		[Fact]
		public void StartLoadsEveryFileAndReachesTheTitle()
		{
			GameRun.Do(() =>
			{
				// Initialize: the framework layer, the log, the config and the graphics mode.
				Assert.NotNull(FrameworkImpl.GraphicsDevice);
				Assert.Contains(GameLog.GetAllLogsDump(), line => line.Contains("Game Version: 2.0.0.0"));
				Assert.Equal(ConfigMgr.displayWidth, (int)ScrollManager.screenSize.X);
				// The loader read every file, the menu map is read and "Press Start" (screen 5) is up.
				Assert.True(Loader.isLoadComplete);
				Assert.Equal(GameState.STATE_MENU, GameState.state);
				Assert.Contains(GameLog.GetAllLogsDump(), line => line.Contains("ReadMap Map/data/menu.zax"));
				Assert.True(PlayerMgr.player[0].menu.GetLevelByScreen(5).IsActive());
			});
		}
	}
}
