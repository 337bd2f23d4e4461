using System.Linq;
using Common.gamestate;
using ProjectMage.character;
using ProjectMage.gamestate;
using ProjectMage.player;

namespace ProjectMage.Tests.Jobs
{
	/// <summary>
	/// Brings the one running game to a character standing in the camp, through the game's own
	/// new-game call with the intro passed, from whatever state the game is in.
	/// </summary>
	internal static class Camp
	{
		public static ProjectMage.player.Player Enter()
		{
			GameRun.Game.GetType();
			bool there = GameRun.Do(() => GameState.state == GameState.STATE_PLAYING && GameSessionMgr.gameSession.currentArea == 0 && GameSessionMgr.gameSession.worldWarpFrame <= 0 && CharMgr.character[0].exists);
			if (!there)
			{
				// The debug start dresses the character after its new game; a second new game
				// hands out the tools and potions a character past the intro gets.
				GameRun.Do(() => GameSessionMgr.DebugNewGame("Edda", false, "", true));
				GameRun.Do(() =>
				{
					PlayerMgr.SetLocalPlayersFlags(GameSessionMgr.INTRO_FLAG, 0);
					PlayerMgr.SetLocalPlayersFlags("mdc_give_hp", 0);
					GameSessionMgr.NewGame();
				});
			}
			GameRun.WaitFor(() => GameSessionMgr.gameSession.worldWarpFrame <= 0 && CharMgr.character[0].exists, 20);
			// The debug start loads the camp's map but keeps the title's area: home as the game goes there.
			if (GameRun.Do(() => GameSessionMgr.gameSession.currentArea != 0))
			{
				GameRun.Do(() => GameSessionMgr.gameSession.StartHomeTransition());
			}
			GameRun.WaitFor(() => GameSessionMgr.gameSession.currentArea == 0 && !GameSessionMgr.gameSession.IsTransitionInProgress()
				&& GameSessionMgr.gameSession.worldWarpFrame <= 0 && GameSessionMgr.gameSession.worldWarpOutFrame <= 0 && CharMgr.character[0].exists, 30);
			GameRun.Do(() => PlayerMgr.GetMainPlayer().menu.CloseAllNonHud(false));
			GameRun.Do(() => PlayerMgr.GetMainPlayer().dialog.active = false);
			GameRun.Frames(0.3);
			return GameRun.Do(() => PlayerMgr.GetMainPlayer());
		}

		/// <summary>
		/// Back to "Press Start" on the title, through the game's own exit to the menu, for the
		/// tests that expect the game where it started.
		/// </summary>
		public static void Leave()
		{
			UserKeys.ToTitle();
		}

		/// <summary>
		/// Lines the game logged since the given count of lines.
		/// </summary>
		public static string[] LogSince(int from)
		{
			return GameRun.Do(() => GameLog.GetAllLogsDump().Skip(from).ToArray());
		}

		public static string Screens(ProjectMage.player.Player p)
		{
			return GameRun.Do(() => string.Join(",", Enumerable.Range(0, 81).Where(i => { try { return p.menu.GetLevelByScreen(i).IsActive(); } catch { return false; } })));
		}

		public static int LogCount()
		{
			return GameRun.Do(() => GameLog.GetAllLogsDump().Count());
		}
	}
}
