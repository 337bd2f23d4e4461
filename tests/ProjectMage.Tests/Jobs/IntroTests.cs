using System.Linq;
using Common;
using Common.gamestate;
using ProjectMage.character;
using ProjectMage.gamestate;
using ProjectMage.particles;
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

		// A new swing of the hero's (its start clears the swing's hit list) and its point hit
		// (trigger 6) on the character, as the swing's hit part makes it.
		static void Strike(Character c)
		{
			GameRun.Do(() => Hero.update.hitSwipeCount = 0);
			GameRun.Do(() => ParticleManager.AddHiPriParticle(ParticleManager.FORE_NORMAL, ParticleCatalog.HIT, c.loc - new Vector2(0f, 20f), new Vector2(), 1f, 0f, 6, 0, Hero.ID));
			GameRun.Frames(0.5);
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
			// The hero's blow on the hellfiend's last health: it stays at 1 hp in introdie and gives
			// the gifts once; struck again while dying, it dies no more. The intro then obliterates
			// and wakes the hero in the camp.
			int from = Camp.LogCount();
			Character boss = GameRun.Do(() => CharMgr.character.First(b => b.exists && b.boss));
			Assert.True(GameRun.WaitFor(() => boss.state == Character.STATE_GROUNDED, 10));
			GameRun.Do(() => boss.hp = 1f);
			for (int i = 0; i < 3; i++)
			{
				Strike(boss);
			}
			Assert.Equal("introdie", GameRun.Do(() => boss.anim.animName));
			Assert.Single(Camp.LogSince(from), l => l.EndsWith("Char slain " + boss.ID));
			Assert.Equal(2, GameRun.Do(() => P0.equipment.GetItemCount("salt6") + P0.equipment.GetItemCount("salt7")));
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
