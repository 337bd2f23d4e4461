using System.Linq;
using Chronicler.missions;
using Common.gamestate;
using ProjectMage.character;
using ProjectMage.gamestate;
using ProjectMage.missions;
using ProjectMage.player;
using ProjectMage.player.menu;
using ProjectMage.player.menu.levels;
using Xunit;
using GamePlayer = ProjectMage.player.Player;

namespace ProjectMage.Tests.Jobs
{
	/// <summary>
	/// A bounty from the camp's rune box, from a character in the camp of the one running game.
	/// </summary>
	[Collection("Game")]
	public class BountyTests
	{
		/// <summary>
		/// A character standing in the camp, through the game's own new game with the intro passed.
		/// </summary>
		static GamePlayer InCamp()
		{
			GameRun.Game.GetType();
			if (GameRun.Do(() => GameState.state != GameState.STATE_PLAYING))
			{
				GameRun.Do(() => GameSessionMgr.DebugNewGame("j25", false, "", true));
				GameRun.Do(() =>
				{
					PlayerMgr.SetLocalPlayersFlags(GameSessionMgr.INTRO_FLAG, 0);
					PlayerMgr.SetLocalPlayersFlags("mdc_give_hp", 0);
					GameSessionMgr.NewGame();
				});
			}
			// The debug start reads the camp map but leaves the area the title's menu map set.
			if (GameRun.Do(() => GameSessionMgr.gameSession.currentArea != 0))
			{
				GameRun.Do(() => GameSessionMgr.gameSession.StartHomeTransition());
			}
			Assert.True(GameRun.WaitFor(() => GameState.state == GameState.STATE_PLAYING && GameSessionMgr.gameSession.worldWarpFrame <= 0 && GameSessionMgr.gameSession.worldWarpOutFrame <= 0 && GameSessionMgr.gameSession.currentArea == 0 && CharMgr.character[0].exists, 90));
			GameRun.Do(() => { PlayerMgr.GetMainPlayer().menu.CloseAllNonHud(false); PlayerMgr.GetMainPlayer().dialog.active = false; IntroManager.active = false; });
			return GameRun.Do(() => PlayerMgr.GetMainPlayer());
		}

		/// <summary>
		/// Back on the title, as quitting a running game leads there, for the tests that start from it.
		/// </summary>
		static void ToTitle()
		{
			GameRun.Do(() => GameSessionMgr.gameSession.StartMenuTransition());
			Assert.True(GameRun.WaitFor(() => GameState.state == GameState.STATE_MENU && GameSessionMgr.gameSession.worldWarpFrame <= 0 && GameSessionMgr.gameSession.worldWarpOutFrame <= 0 && (PlayerMgr.player[0].menu.GetLevelByScreen(5).IsActive() || PlayerMgr.player[0].menu.GetLevelByScreen(25).IsActive()), 60));
			GameRun.Do(() =>
			{
				PlayerMgr.player[0].menu.CloseAll();
				PlayerMgr.player[0].menu.GetLevelByScreen(5).Activate();
			});
		}

		/// <summary>
		/// The rune box sets the mission's runes, the camp portal opens for it, and the warp lands
		/// in the field of its area.
		/// </summary>
		static void EnterFromRuneBox(GamePlayer p, int missionIdx)
		{
			GameRun.Do(() =>
			{
				// As the Runes trigger does: fill the board before it opens.
				LevelRuneBox box = (LevelRuneBox)p.menu.GetLevelByScreen(PlayerMenu.SCREEN_RUNE_BOX);
				box.CreateMissions(true);
				box.Activate();
				Mission m = MissionCatalog.mission[missionIdx];
				for (int i = 0; i < p.runes.runeSlot.Length; i++)
				{
					p.runes.AssignRune(i, m.runes[i]);
				}
				box.Deactivate();
			});
			Assert.True(GameRun.WaitFor(() => GameSessionMgr.gameSession.missionState == GameSession.MISSION_STATE_CHOSEN && GameSessionMgr.gameSession.activeMission == missionIdx, 5));
			GameRun.Do(() => GameSessionMgr.gameSession.StartTransition(GameSessionMgr.gameSession.activeMission, GameSession.GameStateAction.None));
			Mission mission = MissionCatalog.mission[missionIdx];
			Assert.True(GameRun.WaitFor(() => GameSessionMgr.gameSession.worldWarpFrame <= 0 && GameSessionMgr.gameSession.worldWarpOutFrame <= 0 && GameSessionMgr.gameSession.currentArea == mission.area && GameSessionMgr.gameSession.missionState == GameSession.MISSION_STATE_FIELD, 90));
			// The way to the target takes a user a few seconds.
			GameRun.Frames(3);
		}

		[Fact]
		public void TheDaysBountiesFillTheBountySlotsAndOneRunsLikeAHunt()
		{
			GamePlayer p = InCamp();
			GameRun.Do(() => BountyGenerator.PopulateBounties(2026001));
			int bounty = GameRun.Do(() => MissionCatalog.mission.FindIndex(m => m.GetMissionType() == Mission.MISSION_TYPE_BOUNTY && m.name.StartsWith("b_")));
			Assert.True(bounty > -1);
			GameRun.Do(() => p.missions.UpdateCompletedMissions());
			Assert.Contains(bounty, GameRun.Do(() => p.missions.availableMissions));
			EnterFromRuneBox(p, bounty);

			GameRun.Do(() => { MissionCatalog.mission[bounty].target.ForEach(t => t.targetKillCount = t.targetCount); });
			Assert.True(GameRun.WaitFor(() => GameSessionMgr.gameSession.missionState == GameSession.MISSION_STATE_COMPLETE || GameSessionMgr.gameSession.activeMission != bounty, 60));
			Assert.True(GameRun.Do(() => MissionCatalog.mission[bounty].HasMissionFlag(p)));
			ToTitle();
		}
	}
}
