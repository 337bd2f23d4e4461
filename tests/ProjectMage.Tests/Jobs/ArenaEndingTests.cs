using System.Linq;
using System.Reflection;
using Bestiary.monsters;
using Chronicler.missions;
using ProjectMage.character;
using ProjectMage.gamestate;
using ProjectMage.gamestate.arenastate;
using ProjectMage.gamestate.mage;
using ProjectMage.gamestate.outro;
using ProjectMage.gamestate.outro.credits;
using ProjectMage.hit;
using ProjectMage.particles;
using ProjectMage.player;
using ProjectMage.player.menu;
using ProjectMage.sfx;
using Xunit;
using GamePlayer = ProjectMage.player.Player;
using K = Common.Keys;

namespace ProjectMage.Tests.Jobs
{
	/// <summary>
	/// The arena's gauntlet and the ending, from a character in the camp of the one running game.
	/// </summary>
	[Collection("Game")]
	public class ArenaEndingTests : System.IDisposable
	{
		readonly KeptPlayer kept = KeptPlayer.Take(null);

		public void Dispose()
		{
			kept.Give();
			Camp.Leave();
		}

		static bool Settled(int missionIdx)
		{
			GameSession gs = GameSessionMgr.gameSession;
			return gs.activeMission == missionIdx && gs.worldWarpFrame <= 0 && gs.worldWarpOutFrame <= 0 && gs.missionState == GameSession.MISSION_STATE_FIELD && CharMgr.character[0].exists;
		}

		/// <summary>
		/// Warps to a world mission as the portal does and waits until the hero stands in it.
		/// </summary>
		static int Go(string mission)
		{
			int idx = GameRun.Do(() => MissionCatalog.GetMissionIdxFromStr(mission));
			GameRun.Do(() => GameSessionMgr.gameSession.StartTransition(idx, GameSession.GameStateAction.None));
			Assert.True(GameRun.WaitFor(() => Settled(idx), 60));
			return idx;
		}

		/// <summary>
		/// Where the game stands, for a failed wait's message.
		/// </summary>
		internal static string Where()
		{
			return GameRun.Do(() =>
			{
				GameSession gs = GameSessionMgr.gameSession;
				return "state " + GameState.state + " area " + gs.currentArea + " mission " + gs.activeMission + " missionState " + gs.missionState +
					" obliterated " + gs.obliteratedState + " warp " + gs.worldWarpFrame + "/" + gs.worldWarpOutFrame + " outro " + OutroManager.active +
					" colosseum " + ProjectMage.ColosseumMgr.State + " transitioning " + NetworkMgr.Instance.TransitioningMaps + " hero hp " + CharMgr.character[0].hp +
					" dying " + CharMgr.character[0].dyingFrame + " screens " + string.Join(",", Enumerable.Range(0, 81).Where(i => { try { return PlayerMgr.player[0].menu.GetLevelByScreen(i).IsActive(); } catch { return false; } }));
			});
		}

		static Character Named(string name)
		{
			return CharMgr.character.FirstOrDefault(c => c.exists && c.playerIdx < 0 && c.monsterIdx > -1 && MonsterCatalog.monsterDef[c.monsterIdx].name == name);
		}

		static Character LivingMage()
		{
			return CharMgr.character.FirstOrDefault(c => c.exists && c.playerIdx < 0 && c.mageIdx > -1 && c.dyingFrame <= 0);
		}

		[Fact]
		public void TheGauntletFromTheArenaCheckpointRunsMageByMageToTheNextTierAndBackToTheArena()
		{
			GamePlayer p = Camp.Enter();
			GameRun.Do(() =>
			{
				p.flags.flags.RemoveAll(f => f.StartsWith(GauntletMgr.GAUNTLET_PREFIX));
				p.flags.SetFlag(ArenaStateMgr.ARENA_INTRO_SEEN_FLAG, true, false);
			});
			int arena = Go("w_arena");
			GameRun.Do(() => PlayerPrompts.UseCharacter(p, Named("arena_checkpoint")));
			Assert.True(GameRun.WaitFor(() => UserKeys.Screen(PlayerMenu.SCREEN_LEVEL_ARENA_CHECKPOINT), 5));
			// The second row opens the tiers (screen 79), the first tier asks to confirm.
			Assert.True(UserKeys.PressUntil(K.Down, () => p.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_ARENA_CHECKPOINT).selY == 1));
			Assert.True(UserKeys.PressUntil(K.Space, () => UserKeys.Screen(79)));
			Assert.True(UserKeys.PressUntil(K.Space, () => UserKeys.Screen(PlayerMenu.SCREEN_LEVEL_MID_CHOICE)));
			Assert.True(UserKeys.PressUntil(K.Space, () => !UserKeys.Screen(PlayerMenu.SCREEN_LEVEL_MID_CHOICE)));
			int gauntlet = GameRun.Do(() => MissionCatalog.GetMissionIdxFromStr("w_arena_gauntlet"));
			Assert.True(GameRun.WaitFor(() => Settled(gauntlet) && GauntletMgr.IsActive, 60));

			// The mages come one at a time (two for the fifth); the run is not over while one stands.
			// Each is struck with the hit the hero's swing makes: past each cycle's cap it flees and
			// warps on to the next cycle, in the last it falls subdued and the use key devours it.
			for (int kill = 0; kill < GauntletMgr.MAGES_PER_TIER; kill++)
			{
				Assert.True(GameRun.WaitFor(() => LivingMage() != null, 30));
				Character mage = GameRun.Do(() =>
				{
					Assert.Equal(GauntletMgr.PHASE_BATTLING, GameSessionMgr.gameSession.gauntletMgr.phase);
					Assert.InRange(GameSessionMgr.gameSession.gauntletMgr.currentTier - kill, 1, 2);
					return LivingMage();
				});
				Mage cycles = GameRun.Do(() => GameSessionMgr.gameSession.mageMgr.mage[mage.mageIdx]);
				// No swing while it flees: struck, it stands in its hit and never leaves.
				for (int t = 0; t < 300 && !GameRun.Do(() => mage.canConsume); t++)
				{
					GameRun.Do(() =>
					{
						Character hero = p.GetCharacter();
						// The hero stands up to the mage's swings.
						hero.hp = hero.stats.GetMaxHP();
						hero.loc = mage.loc - new Common.Vector2(100, 0);
						hero.face = Character.FACE_RIGHT;
						if (cycles.phase != Mage.MAGE_PHASE_FLEE)
						{
							hero.update.hitSwipeCount = 0;
							ParticleManager.AddHiPriParticle(ParticleManager.FORE_NORMAL, ParticleCatalog.HIT, mage.loc - new Common.Vector2(0, 90), new Common.Vector2(1, 0), 1, 0, 6, 0, hero.ID);
						}
					});
					GameRun.Frames(0.2);
				}
				Assert.True(GameRun.Do(() => mage.canConsume && cycles.cycle == cycles.totalCycles), Where());
				bool[] was = GameRun.Do(() => CharMgr.character.Select(c => c.exists).ToArray());
				Common.Vector2 fell = GameRun.Do(() => mage.loc);
				Common.Vector2 rose = fell;
				Assert.True(UserKeys.PressUntil(K.C, () => mage.dyingFrame > 0));
				// Its wretch rises where it fell (the first character added since, frame by frame,
				// as slots are reused), and its long death runs out where the hero can see it.
				Assert.True(GameRun.WaitFor(() =>
				{
					Character wretch = CharMgr.character.Where((c, i) => c.exists && !was[i] && c.mageIdx < 0).FirstOrDefault();
					was = CharMgr.character.Select(c => c.exists).ToArray();
					rose = wretch != null ? wretch.loc : rose;
					return wretch != null;
				}, 30));
				Assert.InRange(Common.Vector2.Distance(rose, fell), 0, 250);
				Assert.True(GameRun.WaitFor(() => !cycles.exists, 30));
			}
			Assert.True(GameRun.WaitFor(() => GameSessionMgr.gameSession.gauntletMgr.phase != GauntletMgr.PHASE_BATTLING, 30));
			Assert.Equal(2 * GauntletMgr.MAGES_PER_TIER, GameRun.Do(() => GauntletMgr.GetGauntletTier()));
			Assert.True(GameRun.WaitFor(() => Settled(arena), 60));
		}

		[Fact]
		public void DeathInTheGauntletSendsTheHeroBackToTheArena()
		{
			GamePlayer p = Camp.Enter();
			GameRun.Do(() => p.flags.SetFlag(ArenaStateMgr.ARENA_INTRO_SEEN_FLAG, true, false));
			int arena = GameRun.Do(() => MissionCatalog.GetMissionIdxFromStr("w_arena"));
			// As the tier's confirm does.
			GameRun.Do(() => GameSessionMgr.gameSession.gauntletMgr.startTier = 0);
			Go("w_arena_gauntlet");
			Assert.True(GameRun.Do(() => GauntletMgr.IsActive));
			int from = Camp.LogCount();
			GameRun.Do(() => { Character hero = p.GetCharacter(); hero.hp = 0; HitManager.DoDeath(hero, null); });
			Assert.True(GameRun.WaitFor(() => Settled(arena), 60), Where());
			Assert.Contains(Camp.LogSince(from), l => l.Contains("game_mission_failed"));
			Assert.True(GameRun.Do(() => p.GetCharacter().hp > 0 && !GauntletMgr.IsActive));
		}

		static int MusicGoal()
		{
			return (int)typeof(Music).GetField("goalTrack", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		}

		[Theory]
		[InlineData(0, OutroManager.TYPE_CLIMB, Music.TRACK_END_ASCEND)]
		[InlineData(1, OutroManager.TYPE_DEVOUR, Music.TRACK_END_DEVOUR)]
		public void TheSideChoiceAtTheDyingBossPlaysItsOutroAndTheCreditsEndOnTheTitle(int row, int outroType, int track)
		{
			GamePlayer p = Camp.Enter();
			GameRun.Do(() => p.flags.flags.RemoveAll(f => f == "end_boss"));
			Go("w_nowhere");
			GameRun.Do(() =>
			{
				Character elder = Named("elder");
				// Just before the elder, on the side it faces.
				p.GetCharacter().loc = elder.loc + new Common.Vector2(elder.face == 1 ? -25 : 25, 0);
			});
			Assert.True(GameRun.WaitFor(() => GameSessionMgr.gameSession.mapMgr.arenas.active > -1 && Named("elder").anim.canInteract, 10));
			GameRun.Do(() =>
			{
				Character boss = CharMgr.character.First(c => c.exists && c.boss);
				boss.hp = 0;
				HitManager.DoDeath(boss, p.GetCharacter());
			});
			// Use at the elder while the boss dies.
			Assert.True(UserKeys.PressUntil(K.C, () => UserKeys.Screen(PlayerMenu.SCREEN_LEVEL_SIDE_CHOICE)));
			// Down to devour, and for ascend back up.
			Assert.True(UserKeys.PressUntil(K.Down, () => p.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_SIDE_CHOICE).selY == 1));
			if (row == 0)
			{
				Assert.True(UserKeys.PressUntil(K.Up, () => p.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_SIDE_CHOICE).selY == 0));
			}
			Assert.True(UserKeys.PressUntil(K.Space, () => OutroManager.active), Where());
			Assert.Equal(outroType, GameRun.Do(() => OutroManager.outroType));
			Assert.True(GameRun.WaitFor(() => MusicGoal() == track, 20));

			// The outro's time up to the credits, then the credits' whole roll, in one step each.
			GameRun.Do(() => OutroManager.Update(OutroManager.maxFrame - 6));
			Assert.True(GameRun.Do(() => Credits.active));
			GameRun.Do(() => Credits.Update(1000f));
			Assert.True(GameRun.WaitFor(() => GameState.state == GameState.STATE_MENU && UserKeys.Screen(5), 60), Where());
		}
	}

}
