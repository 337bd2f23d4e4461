using System.Linq;
using Bestiary.monsters;
using Chronicler.missions;
using ProjectMage.character;
using ProjectMage.gamestate;
using ProjectMage.hit;
using ProjectMage.missions;
using ProjectMage.player;
using ProjectMage.player.menu;
using ProjectMage.player.menu.levels;
using Xunit;
using GamePlayer = ProjectMage.player.Player;
using K = Common.Keys;

namespace ProjectMage.Tests.Jobs
{
	/// <summary>
	/// Missions from the camp's rune box, from a character in the camp of the one running game:
	/// a hunt to its completion, a hunt failed and abandoned, a day's bounty.
	/// </summary>
	[Collection("Game")]
	public class BountyTests : System.IDisposable
	{
		readonly KeptPlayer kept = KeptPlayer.Take(null);

		public void Dispose()
		{
			kept.Give();
			Camp.Leave();
		}

		/// <summary>
		/// The rune box sets the mission's runes, the camp portal opens for it, and the warp lands
		/// in the field of its area.
		/// </summary>
		internal static void EnterFromRuneBox(GamePlayer p, int missionIdx)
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
		}

		/// <summary>
		/// A character in the camp, arrived there by the way home (the portal reads the runes only
		/// in a camp reached so).
		/// </summary>
		internal static GamePlayer Home()
		{
			GamePlayer p = Camp.Enter();
			GameRun.Do(() => GameSessionMgr.gameSession.StartHomeTransition());
			Assert.True(GameRun.WaitFor(() => GameSessionMgr.gameSession.currentArea == 0 && GameSessionMgr.gameSession.worldWarpFrame <= 0 && GameSessionMgr.gameSession.worldWarpOutFrame <= 0 && GameSessionMgr.gameSession.missionState == GameSession.MISSION_STATE_NONE && CharMgr.character[0].exists, 60), ArenaEndingTests.Where());
			return p;
		}

		/// <summary>
		/// The village hunt, not yet completed by this character (a completed hunt leaves the board).
		/// </summary>
		static int NotYetHunted(GamePlayer p)
		{
			return GameRun.Do(() =>
			{
				int hunt = MissionCatalog.GetMissionIdxFromStr("h_village_skelbling");
				p.flags.flags.RemoveAll(f => f == MissionCatalog.mission[hunt].GetMissionFlag());
				p.missions.UpdateCompletedMissions();
				return hunt;
			});
		}

		/// <summary>
		/// Into a hunt's field as the portal warps there once the board has chosen it.
		/// </summary>
		static void EnterHunt(int hunt)
		{
			GameRun.Do(() => GameSessionMgr.gameSession.StartTransition(hunt, GameSession.GameStateAction.None));
			Assert.True(GameRun.WaitFor(() => GameSessionMgr.gameSession.activeMission == hunt && GameSessionMgr.gameSession.worldWarpFrame <= 0 && GameSessionMgr.gameSession.worldWarpOutFrame <= 0 && GameSessionMgr.gameSession.missionState == GameSession.MISSION_STATE_FIELD && CharMgr.character[0].exists, 90), ArenaEndingTests.Where());
		}

		[Fact]
		public void TheDaysBountiesFillTheBountySlotsAndOneRunsLikeAHunt()
		{
			GamePlayer p = Home();
			GameRun.Do(() => BountyGenerator.PopulateBounties(2026001));
			int bounty = GameRun.Do(() => MissionCatalog.mission.FindIndex(m => m.GetMissionType() == Mission.MISSION_TYPE_BOUNTY && m.name.StartsWith("b_")));
			Assert.True(bounty > -1);
			GameRun.Do(() => p.missions.UpdateCompletedMissions());
			Assert.Contains(bounty, GameRun.Do(() => p.missions.availableMissions));
			EnterFromRuneBox(p, bounty);

			GameRun.Do(() => { MissionCatalog.mission[bounty].target.ForEach(t => t.targetKillCount = t.targetCount); });
			Assert.True(GameRun.WaitFor(() => GameSessionMgr.gameSession.missionState == GameSession.MISSION_STATE_COMPLETE || GameSessionMgr.gameSession.activeMission != bounty, 60));
			Assert.True(GameRun.Do(() => MissionCatalog.mission[bounty].HasMissionFlag(p)));
		}

		[Fact]
		public void AHuntsTargetKilledCompletesItAndItsFlagOutlivesTheWayHome()
		{
			GamePlayer p = Home();
			int hunt = NotYetHunted(p);
			Mission mission = MissionCatalog.mission[hunt];
			EnterHunt(hunt);
			int from = Camp.LogCount();

			// The hero walks up to the target and fells it.
			Assert.True(GameRun.WaitFor(() => CharMgr.character.Any(c => c.exists && c.playerIdx < 0 && MonsterCatalog.monsterDef[c.monsterIdx].name == mission.target[0].target), 10), ArenaEndingTests.Where());
			GameRun.Do(() =>
			{
				Character target = CharMgr.character.First(c => c.exists && c.playerIdx < 0 && MonsterCatalog.monsterDef[c.monsterIdx].name == mission.target[0].target);
				Character hero = p.GetCharacter();
				hero.loc = target.loc - new Common.Vector2(150, 0);
				target.hp = 0;
				HitManager.DoDeath(target, hero);
			});
			// Completed, the hunt hands back to its area's open world.
			Assert.True(GameRun.WaitFor(() => mission.HasMissionFlag(p) && GameSessionMgr.gameSession.activeMission != hunt && GameSessionMgr.gameSession.worldWarpFrame <= 0 && GameSessionMgr.gameSession.worldWarpOutFrame <= 0, 60));
			Assert.Contains(Camp.LogSince(from), l => l.Contains("game_mission_success"));

			GameRun.Do(() => GameSessionMgr.gameSession.StartHomeTransition());
			Assert.True(GameRun.WaitFor(() => GameSessionMgr.gameSession.currentArea == 0 && GameSessionMgr.gameSession.worldWarpFrame <= 0 && GameSessionMgr.gameSession.worldWarpOutFrame <= 0 && CharMgr.character[0].exists, 60));
			Assert.True(GameRun.Do(() => mission.HasMissionFlag(p)));
			Assert.Contains(hunt, GameRun.Do(() => p.missions.completedMissions));
		}

		[Fact]
		public void DeathInAHuntOffersRetryOrAbandonAndAbandonLeavesTheHuntForItsArea()
		{
			GamePlayer p = Home();
			int hunt = NotYetHunted(p);
			EnterHunt(hunt);
			int from = Camp.LogCount();
			GameRun.Do(() => { Character hero = p.GetCharacter(); hero.hp = 0; HitManager.DoDeath(hero, null); });

			// The obliterated choice comes up after its message: retry (left) or abandon (right).
			Assert.True(GameRun.WaitFor(() => UserKeys.Screen(PlayerMenu.SCREEN_LEVEL_CHOICE), 15));
			Assert.True(UserKeys.PressUntil(K.Right, () => p.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_CHOICE).selX == 1));
			Assert.True(UserKeys.PressUntil(K.Space, () => !UserKeys.Screen(PlayerMenu.SCREEN_LEVEL_CHOICE)));

			Mission village = MissionCatalog.mission[GameRun.Do(() => MissionCatalog.GetMissionIdxFromStr("w_village"))];
			Assert.True(GameRun.WaitFor(() => GameSessionMgr.gameSession.activeMission != hunt && GameSessionMgr.gameSession.worldWarpFrame <= 0 && GameSessionMgr.gameSession.worldWarpOutFrame <= 0 && CharMgr.character[0].exists, 60));
			GameRun.Do(() =>
			{
				Assert.Equal("w_village", MissionCatalog.mission[GameSessionMgr.gameSession.activeMission].name);
				Assert.Equal(village.area, GameSessionMgr.gameSession.currentArea);
				Assert.True(p.GetCharacter().hp > 0);
			});
			Assert.Contains(Camp.LogSince(from), l => l.Contains("game_mission_failed"));
		}
	}
}
