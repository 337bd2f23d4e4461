using System.Linq;
using Common;
using Common.gamestate;
using ProjectMage.character;
using ProjectMage.gamestate;
using ProjectMage.hit;
using ProjectMage.player;
using Xunit;
using static ProjectMage.Tests.Jobs.UserKeys;

namespace ProjectMage.Tests.Jobs
{
	/// <summary>
	/// The intro played to its end: the gallop, the pitch off the mount, the hero freed on landing,
	/// the walk west to the arena, the hellfiend, and the wake-up talk in the camp.
	/// </summary>
	[Collection("Game")]
	public class IntroTests : System.IDisposable
	{
		public void Dispose()
		{
			Hold(Keys.A, false);
			Camp.Leave();
		}

		static Character Hero { get { return P0.GetCharacter(); } }

		static string Weapon()
		{
			LootHero.loot.LootDef def = P0.equipment.GetLoot(P0.equipment.GetWeaponSlotIdx());
			return def == null ? null : def.name;
		}

		[Fact]
		public void NewCharacterPlaysTheIntroToTheCampAndKeepsItsFlag()
		{
			// A new character from the creator, without the intro flag, ventures forth.
			Assert.NotNull(GameRun.Game);
			ToMainMenu();
			GameRun.Do(() =>
			{
				P0.menu.CloseAll();
				P0.Reset();
				P0.name = "Ilse";
				P0.playerSaveList.activeDataIdx = -1;
				P0.menu.GetLevelByScreen(18).Activate();
			});
			GameRun.Do(() =>
			{
				P0.menu.GetLevelByScreen(18).Deactivate();
				GameSessionMgr.gameSession.StartHomeTransition();
			});
			Assert.True(GameRun.WaitFor(() => GameState.state == GameState.STATE_PLAYING && IntroManager.active && Hero.grabAnchor > -1, 30));
			Assert.Equal("bound", GameRun.Do(() => Weapon()));
			Assert.False(GameRun.Do(() => P0.flags.HasFlag(GameSessionMgr.INTRO_FLAG)));

			// The fireball pitches the rider off the galloping mount; the landing takes the bonds
			// off and hands over the class weapon.
			Assert.True(GameRun.WaitFor(() => IntroManager.phase == IntroManager.PHASE_TUTORIAL, 50));
			Assert.True(GameRun.WaitFor(() => Weapon() != "bound", 5));
			Assert.True(GameRun.Do(() => P0.flags.HasFlag(GameSessionMgr.INTRO_FLAG)));
			// Unbound, the tutorial gives the HUD back.
			Assert.True(GameRun.WaitFor(() => Screen(0), 3));

			// West to the arena, where the hellfiend comes; its fight ends the intro.
			Hold(Keys.A, true);
			Assert.True(GameRun.WaitFor(() => IntroManager.phase >= IntroManager.PHASE_BOSS, 40));
			Hold(Keys.A, false);
			Assert.True(GameRun.WaitFor(() => IntroManager.phase == IntroManager.PHASE_BOSS_FIGHT, 20));
			// The hellfiend's blow that takes the hero's last health: the hero dies, the intro
			// obliterates and wakes the hero in the camp.
			GameRun.Do(() =>
			{
				Hero.hp = 0f;
				HitManager.DoDeath(Hero, CharMgr.character.First(b => b.exists && b.boss));
			});
			Assert.True(GameRun.WaitFor(() => IntroManager.phase == IntroManager.PHASE_TALK, 20));

			// The camp: the medic talks, the hero gets up and the intro is over.
			Assert.Contains(GameRun.Do(() => GameLog.GetAllLogsDump().ToArray()), line => line.Contains("ReadMap Map/data/camp.zax"));
			Assert.True(GameRun.WaitFor(() => Screen(7), 10));
			for (int i = 0; i < 10 && GameRun.Do(() => IntroManager.active); i++)
			{
				PressUntil(Keys.Space, () => !Screen(7) || !IntroManager.active, 1);
			}
			Assert.True(GameRun.WaitFor(() => !IntroManager.active, 20));
			Assert.True(GameRun.Do(() => Screen(0) && P0.flags.HasFlag(GameSessionMgr.INTRO_FLAG) && P0.flags.HasFlag("mdc_give_hp")));
		}
	}
}
