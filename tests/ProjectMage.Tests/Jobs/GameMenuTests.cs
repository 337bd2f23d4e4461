using System.Linq;
using ProjectMage.player.menu;
using Xunit;
using K = Common.Keys;

namespace ProjectMage.Tests.Jobs
{
	/// <summary>
	/// The game menu (10) a character in the camp opens with the pause key, and its entries.
	/// </summary>
	[Collection("Game")]
	public class GameMenuTests : System.IDisposable
	{
		public void Dispose()
		{
			Camp.Leave();
		}

		[Fact]
		public void EachGameMenuEntryOpensItsScreen()
		{
			ProjectMage.player.Player p = Camp.Enter();
			// Equipment, inventory, player info, journal, bestiary, system.
			int[] screens = { 9, 16, 20, 46, 49, 54 };
			for (int item = 0; item < screens.Length; item++)
			{
				GameRun.Do(() =>
				{
					p.menu.CloseAllNonHud(false);
					// What the pause key does.
					p.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_GAME_MENU).Activate();
				});
				GameRun.Frames(0.5);
				UserKeys.Press(Enumerable.Repeat(K.Down, item).Append(K.Space).ToArray());
				GameRun.Frames(0.5);
				Assert.True(GameRun.Do(() => p.menu.GetLevelByScreen(screens[item]).IsActive()), "entry " + item + ": " + Camp.Screens(p));
			}
		}
	}
}
