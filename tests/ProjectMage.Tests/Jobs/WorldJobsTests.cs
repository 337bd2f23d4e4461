using System;
using System.Collections.Generic;
using System.Linq;
using Bestiary.monsters;
using Chronicler.missions;
using Common;
using LootHero.loot;
using ProjectMage.character;
using ProjectMage.config;
using ProjectMage.gamestate;
using ProjectMage.hit;
using ProjectMage.particles;
using ProjectMage.player;
using Xunit;

namespace ProjectMage.Tests.Jobs
{
	/// <summary>
	/// The jobs of a character in the world, on the running game: keys and clicks go in as the
	/// platform hands them on, through the input the framework layer reads.
	/// </summary>
	[Collection("Game")]
	public class WorldJobsTests : IDisposable
	{
		/// <summary>
		/// After each test: the platform's own input back, and the game back at the title as the
		/// game menu's quit does, for the tests that start there.
		/// </summary>
		public void Dispose()
		{
			GameRun.Do(() =>
			{
				if (FrameworkImpl.input is HeldInput held)
				{
					FrameworkImpl.input = held.real;
				}
				GameSessionMgr.gameSession.StartMenuTransition();
			});
			GameRun.WaitFor(() => GameState.state == GameState.STATE_MENU && PlayerMgr.player[0].menu.GetLevelByScreen(5).IsActive(), 60);
		}

		/// <summary>The platform's input with keys and the left button held on top.</summary>
		class HeldInput : IInput
		{
			public IInput real;
			public HashSet<Keys> keys = new HashSet<Keys>();
			public bool left;
			public int dx;

			public KeyboardState GetKeyboardState() { return new KeyboardState(real.GetKeyboardState().GetPressedKeys().Concat(keys).ToArray()); }

			public MouseState GetMouseState()
			{
				MouseState m = real.GetMouseState();
				return new MouseState(m.X + dx, m.Y, m.ScrollWheelValue, left ? ButtonState.Pressed : m.LeftButton, m.MiddleButton, m.RightButton, m.XButton1, m.XButton2);
			}

			public GamePadState GetGamePadState(int index, GamePadDeadZone deadZone) { return real.GetGamePadState(index, deadZone); }
			public void SetVibration(int index, float leftMotor, float rightMotor) { real.SetVibration(index, leftMotor, rightMotor); }
		}

		static HeldInput Input()
		{
			return GameRun.Do(() =>
			{
				HeldInput held = FrameworkImpl.input as HeldInput ?? new HeldInput { real = FrameworkImpl.input };
				held.keys.Clear();
				held.left = false;
				FrameworkImpl.input = held;
				return held;
			});
		}

		static void Press(HeldInput input, Keys key, double seconds = 0.15)
		{
			GameRun.Do(() => input.keys.Add(key));
			GameRun.Frames(seconds);
			GameRun.Do(() => input.keys.Remove(key));
			GameRun.Frames(0.1);
		}

		static void Click(HeldInput input)
		{
			// The mouse moves before it clicks, as a hand does: a move turns the mouse profile on.
			GameRun.Do(() => input.dx += 8);
			GameRun.Frames(0.1);
			GameRun.Do(() => input.left = true);
			GameRun.Frames(0.15);
			GameRun.Do(() => input.left = false);
			GameRun.Frames(0.1);
		}

		static ProjectMage.player.Player Main { get { return PlayerMgr.GetMainPlayer(); } }
		static Character Hero { get { return PlayerMgr.GetMainPlayer().GetCharacter(); } }

		/// <summary>
		/// From whatever state: a character past the intro with the swordsman's katana (as the
		/// creator's class kit gives it) in the village hunt, the skelblings standing, no menu up.
		/// </summary>
		static void ToVillage()
		{
			GC.KeepAlive(GameRun.Game);
			GameRun.Do(() =>
			{
				ProjectMage.player.Player p = Main;
				p.flags.SetFlag("$1ntr0", true);
				p.flags.SetFlag("mdc_give_hp", true);
				// Whatever another test left in the hand, the katana is the weapon drawn.
				int katana = p.equipment.GetItemIdx("katana_steel");
				p.equipment.equippedItem[4] = katana < 0 ? p.AddItem("katana_steel", 1) : katana;
				p.equipment.currentWeaponSlot = 0;
				if (GameState.state != GameState.STATE_PLAYING)
				{
					GameSessionMgr.gameSession.StartHomeTransition();
				}
			});
			Assert.True(GameRun.WaitFor(() => GameState.state == GameState.STATE_PLAYING && !GameSessionMgr.gameSession.IsTransitionInProgress(), 60));
			bool there = false;
			for (int i = 0; i < 3 && !there; i++)
			{
				GameRun.Do(() => GameSessionMgr.gameSession.StartTransition(MissionCatalog.GetMissionIdxFromStr("h_village_skelbling")));
				there = GameRun.WaitFor(() => GameSessionMgr.gameSession.currentArea == 1 && !GameSessionMgr.gameSession.IsTransitionInProgress() && Hero.exists && Hero.hp > 0
					&& CharMgr.character.Any(c => c.exists && c.dyingFrame <= 0f && MonsterCatalog.monsterDef[c.monsterIdx].name == "skelbling"), 30);
			}
			Assert.True(there);
			GameRun.Do(() => { Main.dialog.active = false; });
			GameRun.Frames(1);
		}

		/// <summary>The hero on the floor beside the first skelbling, facing it.</summary>
		static Character BesideSkelbling()
		{
			return GameRun.Do(() =>
			{
				Character m = Skelbling();
				Hero.loc = new Vector2(m.loc.X - 70, m.loc.Y);
				Hero.face = Character.FACE_RIGHT;
				m.face = Character.FACE_LEFT;
				return m;
			});
		}

		static bool ParticleAlive(string name)
		{
			return ParticleManager.particleList.Any(l => l != null && l.particle.Any(q => q != null && q.exists && ParticleCatalog.particle[q.type] != null && ParticleCatalog.particle[q.type].GetType().Name == name));
		}

		static Character Skelbling()
		{
			return CharMgr.character.First(c => c.exists && c.dyingFrame <= 0f && MonsterCatalog.monsterDef[c.monsterIdx].name == "skelbling");
		}

		[Fact]
		public void WalkSprintJumpRollAndTheCameraFollowsAtTheConfigZoom()
		{
			ToVillage();
			HeldInput input = Input();
			float x0 = GameRun.Do(() => Hero.loc.X);
			Press(input, Keys.D, 1);
			float x1 = GameRun.Do(() => Hero.loc.X);
			Assert.True(x1 > x0 + 200, $"walked {x0} -> {x1}");
			Press(input, Keys.Space, 0.3);
			Assert.True(GameRun.WaitFor(() => Hero.state == Character.STATE_AIRBORNE || Hero.loc.Y < 1400, 1));
			Assert.True(GameRun.WaitFor(() => Hero.state == Character.STATE_GROUNDED && Hero.anim.animName != "fly", 3));
			Press(input, Keys.LeftShift);
			Assert.True(GameRun.WaitFor(() => Hero.anim.animName.EndsWith("roll"), 1));
			GameRun.Frames(1.5);
			GameRun.Do(() =>
			{
				Assert.InRange(Main.camMgr.scroll.X, Hero.loc.X - 100, Hero.loc.X + 100);
				Assert.Equal(ConfigMgr.CamZoom, Main.camMgr.zoom, 0);
			});
		}
	
		[Fact]
		public void ClicksOnTheSkelblingTakeItsHealthItFightsBackAndDiesForXpAndSilver()
		{
			ToVillage();
			HeldInput input = Input();
			Character m = BesideSkelbling();
			float hp0 = GameRun.Do(() => m.hp);
			long xp0 = GameRun.Do(() => Main.stats.xp), silver0 = GameRun.Do(() => Main.stats.silver);
			// The swing reaches a step ahead: from either side, near or a step away, one lands.
			bool hit = false;
			foreach (float off in new float[] { -70, 70, -40, 40, -100, 100 })
			{
				GameRun.Do(() => { Hero.loc = new Vector2(m.loc.X + off, m.loc.Y); Hero.face = off < 0 ? Character.FACE_RIGHT : Character.FACE_LEFT; });
				Click(input);
				if (hit = GameRun.WaitFor(() => m.hp < hp0, 3)) break;
			}
			Assert.True(hit, "the swing took no health");
			// The monster that found the hero takes the attack job and swings back.
			Assert.True(GameRun.WaitFor(() => m.charAI.job.job == ProjectMage.character.ai.CharAIJob.JOB_ATTACK && m.anim.animName == "attack", 10));
			for (int i = 0; i < 10 && GameRun.Do(() => m.dyingFrame <= 0f); i++)
			{
				float hp = GameRun.Do(() => m.hp);
				foreach (float off in new float[] { -70, 70, -40, 40 })
				{
					GameRun.Do(() => { Hero.loc = new Vector2(m.loc.X + off, m.loc.Y); Hero.face = off < 0 ? Character.FACE_RIGHT : Character.FACE_LEFT; });
					Click(input);
					if (GameRun.WaitFor(() => m.hp < hp || m.dyingFrame > 0f, 0.8)) break;
				}
				GameRun.Frames(0.4);
			}
			Assert.True(GameRun.WaitFor(() => Main.stats.xp > xp0 && Main.stats.silver > silver0, 10));
		}

		[Fact]
		public void SwitchWeaponAndCastTheKatanasRunicArtForItsCost()
		{
			ToVillage();
			HeldInput input = Input();
			Press(input, Keys.R);
			Assert.Equal(1, GameRun.Do(() => Main.equipment.currentWeaponSlot));
			GameRun.Frames(1);
			Press(input, Keys.R);
			Assert.Equal(0, GameRun.Do(() => Main.equipment.currentWeaponSlot));
			float mp0 = GameRun.Do(() => Hero.mp);
			GameRun.Do(() => input.keys.Add(Keys.LeftControl));
			GameRun.Frames(0.4);
			Click(input);
			Assert.True(GameRun.WaitFor(() => ParticleAlive("RunicAttack") || ParticleAlive("MagicBuild"), 2));
			GameRun.Do(() => input.keys.Remove(Keys.LeftControl));
			// katana_steel pays with mana (flag 22); its first art costs 0.
			LootDef art = GameRun.Do(() => LootCatalog.lootDef[LootCatalog.lootDef[LootCatalog.GetLootIdx("katana_steel")].magicIdx[0]]);
			Assert.Equal(mp0 - art.lootField[0].fData, GameRun.Do(() => Hero.mp), 0);
		}

		[Fact]
		public void FDrinksAHealthPotion()
		{
			ToVillage();
			HeldInput input = Input();
			int count0 = GameRun.Do(() => Main.equipment.invItem[Main.equipment.GetItemIdx("health_potion", true)].count);
			GameRun.Do(() => { Hero.hp = 20; });
			Press(input, Keys.F);
			Assert.True(GameRun.WaitFor(() => Hero.hp > 40, 6));
			Assert.Equal(count0 - 1, GameRun.Do(() => Main.equipment.invItem[Main.equipment.GetItemIdx("health_potion", true)].count));
		}

		[Fact]
		public void DeathRespawnsAtTheCheckpointUsedLast()
		{
			ToVillage();
			HeldInput input = Input();
			// C at the village checkpoint (x 2000) makes it the respawn point.
			GameRun.Do(() => { Hero.loc = new Vector2(2000, Hero.loc.Y); });
			GameRun.Frames(1);
			Press(input, Keys.C);
			Assert.True(GameRun.WaitFor(() => GameSessionMgr.gameSession.hasCheckpoint, 3));
			GameRun.Do(() => Main.menu.GetLevelByScreen(ProjectMage.player.menu.PlayerMenu.SCREEN_LEVEL_CHECKPOINT).Deactivate());
			GameRun.Do(() => { Hero.loc = new Vector2(3000, Hero.loc.Y); Hero.hp = 0; HitManager.DoDeath(Hero, Skelbling()); });
			Assert.True(GameRun.WaitFor(() => Hero.anim.animName == "die", 2));
			// Space on the death screen once it is up.
			for (int i = 0; i < 15 && GameRun.Do(() => Hero.anim.animName == "die"); i++)
			{
				GameRun.Frames(2);
				Press(input, Keys.Space);
			}
			Assert.True(GameRun.WaitFor(() => !GameSessionMgr.gameSession.IsTransitionInProgress() && Hero.hp > 0 && Hero.anim.animName != "die", 30));
			GameRun.Frames(1);
			Assert.Equal(2000f, GameRun.Do(() => Hero.loc.X), 0);
		}

		[Fact]
		public void TheEndingBossSplashesWhenTheHeroEntersItsArena()
		{
			ToVillage();
			GameRun.Do(() => GameSessionMgr.gameSession.StartTransition(MissionCatalog.GetMissionIdxFromStr("w_nowhere")));
			Assert.True(GameRun.WaitFor(() => GameSessionMgr.gameSession.currentArea == 6 && !GameSessionMgr.gameSession.IsTransitionInProgress(), 60));
			GameRun.Do(() => { Hero.loc = new Vector2(11500, 1440); });
			Assert.True(GameRun.WaitFor(() => GameSessionMgr.gameSession.bossSplash.active && GameSessionMgr.gameSession.mapMgr.arenas.active > -1, 5));
			Assert.True(GameRun.Do(() => CharMgr.character.Any(c => c.exists && c.boss)));
		}

		[Fact]
		public void GOpensTheGestureWheelAndAcceptPlaysTheGesture()
		{
			ToVillage();
			HeldInput input = Input();
			GameRun.Do(() => { Main.equipment.equippedItem[ProjectMage.player.PlayerEquipment.EQUIPMENT_GESTURE_1] = Main.AddItem("gesture_wave", 1); });
			Press(input, Keys.G);
			Assert.True(GameRun.Do(() => Main.menu.GetLevelByScreen(ProjectMage.player.menu.PlayerMenu.SCREEN_LEVEL_GESTURES).IsActive()));
			string anim = GameRun.Do(() => LootCatalog.lootDef[LootCatalog.GetLootIdx("gesture_wave")].lootField[0].strData);
			Press(input, Keys.Space);
			Assert.True(GameRun.WaitFor(() => Hero.anim.animName == anim, 2));
		}
	}
}
