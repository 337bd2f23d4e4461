using System;
using System.Linq;
using Bestiary.monsters;
using Chronicler.missions;
using Common;
using LootHero.loot;
using ProjectMage.character;
using ProjectMage.config;
using ProjectMage.gamestate;
using ProjectMage.gamestate.chaosgifts;
using ProjectMage.hit;
using ProjectMage.particles;
using ProjectMage.particles.particles.debris;
using ProjectMage.player;
using ProjectMage.player.menu;
using ProjectMage.player.menu.levels;
using Xunit;

namespace ProjectMage.Tests.Jobs
{
	/// <summary>
	/// The jobs of a character in the world, on the running game: keys through UserKeys, the left
	/// button through the small mouse below, each test from a character new in the camp.
	/// </summary>
	[Collection("Game")]
	public class WorldJobsTests : IDisposable
	{
		Mouse mouse;

		/// <summary>
		/// The platform's input back as it was (UserKeys), and the game back at the title.
		/// </summary>
		public void Dispose()
		{
			if (mouse != null)
			{
				GameRun.Do(() => { if (FrameworkImpl.input == mouse) FrameworkImpl.input = mouse.inner; });
			}
			Camp.Leave();
		}

		/// <summary>
		/// The mouse as the platform hands it on, over the keys: the left button held, the pointer
		/// moved by dx. UserKeys has no mouse; this sits on top of it only while a test clicks.
		/// </summary>
		class Mouse : IInput
		{
			public IInput inner;
			public bool left;
			public int dx;

			public KeyboardState GetKeyboardState() { return inner.GetKeyboardState(); }

			public MouseState GetMouseState()
			{
				MouseState m = inner.GetMouseState();
				return new MouseState(m.X + dx, m.Y, m.ScrollWheelValue, left ? ButtonState.Pressed : m.LeftButton, m.MiddleButton, m.RightButton, m.XButton1, m.XButton2);
			}

			public GamePadState GetGamePadState(int index, GamePadDeadZone deadZone) { return inner.GetGamePadState(index, deadZone); }
			public void SetVibration(int index, float leftMotor, float rightMotor) { inner.SetVibration(index, leftMotor, rightMotor); }
		}

		void Click()
		{
			if (mouse == null)
			{
				// UserKeys first, so the mouse sits on top of it and Dispose gives it back.
				UserKeys.Hold(Keys.None, false);
				mouse = GameRun.Do(() => { Mouse m = new Mouse { inner = FrameworkImpl.input }; FrameworkImpl.input = m; return m; });
			}
			// The mouse moves before it clicks, as a hand does: a move turns the mouse profile on.
			GameRun.Do(() => mouse.dx += 8);
			GameRun.Frames(0.1);
			GameRun.Do(() => mouse.left = true);
			GameRun.Frames(0.15);
			GameRun.Do(() => mouse.left = false);
			GameRun.Frames(0.1);
		}

		static void Hold(Keys key, double seconds)
		{
			UserKeys.Hold(key, true);
			GameRun.Frames(seconds);
			UserKeys.Hold(key, false);
			GameRun.Frames(0.1);
		}

		static ProjectMage.player.Player Main { get { return PlayerMgr.GetMainPlayer(); } }
		static Character Hero { get { return PlayerMgr.GetMainPlayer().GetCharacter(); } }

		/// <summary>
		/// A character new in the camp with the swordsman's katana (as the creator's class kit
		/// gives it) drawn.
		/// </summary>
		static void ToCamp()
		{
			Camp.Enter();
			// Keys count once the camp has faded in.
			GameRun.WaitFor(() => GameSessionMgr.gameSession.worldWarpOutFrame <= 0f, 10);
			GameRun.Do(() =>
			{
				ProjectMage.player.Player p = Main;
				int katana = p.equipment.GetItemIdx("katana_steel");
				p.equipment.equippedItem[4] = katana < 0 ? p.AddItem("katana_steel", 1) : katana;
				p.equipment.currentWeaponSlot = 0;
			});
		}

		/// <summary>
		/// From the camp into the village hunt through the game's own mission transition, the
		/// skelblings standing.
		/// </summary>
		static void ToVillage()
		{
			ToCamp();
			// The camp's fade-in first: a transition begun during it loads a map without its monsters.
			GameRun.WaitFor(() => GameSessionMgr.gameSession.worldWarpOutFrame <= 0f, 5);
			GameRun.Do(() => GameSessionMgr.gameSession.StartTransition(MissionCatalog.GetMissionIdxFromStr("h_village_skelbling")));
			// Keys count once the village has faded in.
			Assert.True(GameRun.WaitFor(() => GameSessionMgr.gameSession.currentArea == 1 && !GameSessionMgr.gameSession.IsTransitionInProgress() && GameSessionMgr.gameSession.worldWarpOutFrame <= 0f
				&& Hero.exists && Hero.hp > 0 && CharMgr.character.Any(c => c.exists && c.dyingFrame <= 0f && MonsterCatalog.monsterDef[c.monsterIdx].name == "skelbling"), 30));
			GameRun.Do(() => { Main.dialog.active = false; });
			GameRun.Frames(0.5);
		}

		static bool ParticleAlive(string name)
		{
			return ParticleManager.particleList.Any(l => l != null && l.particle.Any(q => q != null && q.exists && ParticleCatalog.particle[q.type] != null && ParticleCatalog.particle[q.type].GetType().Name == name));
		}

		static Character Skelbling()
		{
			return CharMgr.character.First(c => c.exists && c.dyingFrame <= 0f && MonsterCatalog.monsterDef[c.monsterIdx].name == "skelbling");
		}

		static LevelBase.Bar HudBar(int bar)
		{
			return Main.menu.GetLevelByScreen(PlayerMenu.SCREEN_HEALTH_BARS).bars[bar];
		}

		[Fact]
		public void WalkSprintJumpRollAndTheCameraFollowsAtTheConfigZoom()
		{
			ToVillage();
			float x0 = GameRun.Do(() => Hero.loc.X);
			Hold(Keys.D, 1);
			float x1 = GameRun.Do(() => Hero.loc.X);
			Assert.True(x1 > x0 + 200, $"walked {x0} -> {x1}");
			Hold(Keys.Space, 0.3);
			Assert.True(GameRun.WaitFor(() => Hero.state == Character.STATE_AIRBORNE || Hero.loc.Y < 1400, 1));
			Assert.True(GameRun.WaitFor(() => Hero.state == Character.STATE_GROUNDED && Hero.anim.animName != "fly", 3));
			Hold(Keys.LeftShift, 0.15);
			Assert.True(GameRun.WaitFor(() => Hero.anim.animName.EndsWith("roll"), 1));
			GameRun.Frames(1.5);
			GameRun.Do(() =>
			{
				Assert.InRange(Main.camMgr.scroll.X, Hero.loc.X - 100, Hero.loc.X + 100);
				Assert.Equal(ConfigMgr.CamZoom, Main.camMgr.zoom, 0);
			});
		}

		/// <summary>
		/// The skelbling sees the hero, comes up and swings where it stands: the hero's health
		/// and the HUD's health bar drop. Clicks facing it kill it for xp and silver.
		/// </summary>
		[Fact]
		public void TheSkelblingComesAndItsSwingLandsThenClicksKillItForXpAndSilver()
		{
			ToVillage();
			Character m = GameRun.Do(() => Skelbling());
			float hp0 = GameRun.Do(() => { Hero.loc = new Vector2(m.loc.X - 300, m.loc.Y); Hero.face = Character.FACE_RIGHT; return Hero.hp; });
			Assert.True(GameRun.WaitFor(() => Hero.hp < hp0, 20), "the skelbling's swing never landed");
			Assert.InRange(GameRun.Do(() => Math.Abs(m.loc.X - Hero.loc.X)), 0f, GameRun.Do(() => m.charAI.job.attackRangeMax) + 30f);
			Assert.True(GameRun.WaitFor(() => HudBar(0).prog == Hero.hp && HudBar(0).prog < hp0, 2));

			GameRun.Do(() => { Hero.hp = Hero.stats.GetMaxHP(); });
			long xp0 = GameRun.Do(() => Main.stats.xp), silver0 = GameRun.Do(() => Main.stats.silver);
			float mhp0 = GameRun.Do(() => m.hp);
			for (int i = 0; i < 20 && GameRun.Do(() => m.dyingFrame <= 0f); i++)
			{
				GameRun.Do(() => { Hero.face = m.loc.X > Hero.loc.X ? Character.FACE_RIGHT : Character.FACE_LEFT; });
				Click();
				GameRun.Frames(0.3);
			}
			Assert.True(GameRun.Do(() => m.dyingFrame > 0f || m.hp < mhp0), "the clicks took no health");
			Assert.True(GameRun.WaitFor(() => Main.stats.xp > xp0 && Main.stats.silver > silver0, 10));
		}

		/// <summary>
		/// The guard (Ctrl) and a click, as a user casts the weapon's first runic art, once the
		/// last cast is over; true when a cast came of it.
		/// </summary>
		bool Cast()
		{
			GameRun.WaitFor(() => !ParticleAlive("RunicAttack") && !ParticleAlive("MagicBuild"), 3);
			GameRun.Frames(0.3);
			UserKeys.Hold(Keys.LeftControl, true);
			GameRun.Frames(0.4);
			Click();
			bool cast = GameRun.WaitFor(() => ParticleAlive("RunicAttack") || ParticleAlive("MagicBuild"), 2);
			UserKeys.Hold(Keys.LeftControl, false);
			return cast;
		}

		/// <summary>
		/// R switches to the offhand and back; the katana's first art spends its focus cost (the
		/// HUD's focus bar shows it), and once the focus left is under the cost a cast is refused.
		/// </summary>
		[Fact]
		public void SwitchWeaponAndCastTheKatanasRunicArtForItsFocusUntilTooLittleIsRefused()
		{
			ToVillage();
			Hold(Keys.R, 0.15);
			Assert.Equal(1, GameRun.Do(() => Main.equipment.currentWeaponSlot));
			GameRun.Frames(1);
			Hold(Keys.R, 0.15);
			Assert.Equal(0, GameRun.Do(() => Main.equipment.currentWeaponSlot));
			float mp0 = GameRun.Do(() => Hero.mp);
			Assert.True(Cast());
			// katana_steel pays with focus (flag 22).
			LootDef art = GameRun.Do(() => LootCatalog.lootDef[LootCatalog.lootDef[LootCatalog.GetLootIdx("katana_steel")].magicIdx[0]]);
			float cost = art.lootField[0].fData;
			Assert.True(cost > 0);
			Assert.Equal(mp0 - cost, GameRun.Do(() => Hero.mp), 0);
			Assert.True(GameRun.WaitFor(() => HudBar(2).prog == Hero.mp, 2));
			for (int i = 0; i < 10 && GameRun.Do(() => Hero.mp >= cost); i++)
			{
				Assert.True(Cast());
			}
			float left = GameRun.Do(() => Hero.mp);
			Assert.InRange(left, 0f, cost);
			Assert.False(Cast(), "a cast with too little focus");
			Assert.Equal(left, GameRun.Do(() => Hero.mp));
		}

		/// <summary>
		/// Tab readies the offhand (a class kit's throwing axe), a click throws it: the axe
		/// flies, an ammo is paid, stamina is spent and the HUD's stamina bar shows it.
		/// </summary>
		[Fact]
		public void TabReadiesTheOffhandAndAClickThrowsItForAmmoAndStamina()
		{
			ToCamp();
			// The heavy class kit's offhand, whatever class the new character drew, and its arrows.
			GameRun.Do(() =>
			{
				int axe = Main.equipment.GetItemIdx("throwing_axe");
				Main.equipment.equippedItem[PlayerEquipment.SLOT_WEAPON_RNG] = axe < 0 ? Main.AddItem("throwing_axe", 1) : axe;
				if (Main.equipment.equippedItem[PlayerEquipment.SLOT_AMMO] < 0)
				{
					Main.equipment.equippedItem[PlayerEquipment.SLOT_AMMO] = Main.AddItem("arrow", 20);
				}
			});
			int ammo0 = GameRun.Do(() => Main.equipment.invItem[Main.equipment.equippedItem[PlayerEquipment.SLOT_AMMO]].count);
			float sta0 = GameRun.Do(() => Hero.stamina);
			UserKeys.Hold(Keys.Tab, true);
			GameRun.Frames(0.5);
			Click();
			Assert.True(GameRun.WaitFor(() => ParticleAlive("Ranged"), 2));
			Assert.True(GameRun.WaitFor(() => HudBar(1).prog < sta0 && HudBar(1).prog == Hero.stamina, 2));
			UserKeys.Hold(Keys.Tab, false);
			Assert.Equal(ammo0 - 1, GameRun.Do(() => Main.equipment.invItem[Main.equipment.equippedItem[PlayerEquipment.SLOT_AMMO]].count));
		}

		/// <summary>
		/// A parried hit that has no owner (a hazard's): only the hero's parry stamina is spent.
		/// </summary>
		[Fact]
		public void AParriedHitWithNoOwnerCostsTheHeroOnlyItsParryStamina()
		{
			ToCamp();
			float lost = GameRun.Do(() => { float s = Hero.stamina; HitManager.ProcessBlock(null, Hero, 10f, HitManager.BLOCK_PARRY); return s - Hero.stamina; });
			Assert.True(lost > 0);
		}

		[Fact]
		public void FDrinksAHealthPotion()
		{
			ToVillage();
			// The potion is the selected tool, as Q/E would pick it among what the class kit equips.
			GameRun.Do(() =>
			{
				int potion = Main.equipment.GetItemIdx("health_potion", true);
				int slot = Array.IndexOf(Main.equipment.equippedItem, potion, PlayerEquipment.EQUIPMENT_TOOL_1, 10);
				if (slot > -1)
				{
					Main.equipment.equippedItem[slot] = Main.equipment.equippedItem[PlayerEquipment.EQUIPMENT_TOOL_1];
				}
				Main.equipment.equippedItem[PlayerEquipment.EQUIPMENT_TOOL_1] = potion;
				Main.equipment.selTool = 0;
			});
			int count0 = GameRun.Do(() => Main.equipment.invItem[Main.equipment.GetItemIdx("health_potion", true)].count);
			GameRun.Do(() => { Hero.hp = 20; });
			Assert.True(UserKeys.PressUntil(Keys.F, () => Main.equipment.invItem[Main.equipment.GetItemIdx("health_potion", true)].count < count0, 3));
			Assert.True(GameRun.WaitFor(() => Hero.hp > 20, 6));
			Assert.Equal(count0 - 1, GameRun.Do(() => Main.equipment.invItem[Main.equipment.GetItemIdx("health_potion", true)].count));
		}

		/// <summary>
		/// The chaos gift (the merchant's goods) as the selected tool: F drops it, and a gift lies
		/// before the hero for the taking, one spent; C at it opens it (dropprize): the good chaos
		/// burst and the prize, an upgrade item.
		/// </summary>
		[Fact]
		public void FDropsAChaosGiftBeforeTheHeroAndCOpensItsPrize()
		{
			ToCamp();
			ChaosGift[] gifts = GameRun.Do(() => GameSessionMgr.gameSession.chaosGiftMgr.chaosGift);
			GameRun.Do(() =>
			{
				Array.ForEach(gifts, g => g.exists = false);
				Main.equipment.equippedItem[PlayerEquipment.EQUIPMENT_TOOL_1] = Main.AddItem("chaos_gift", 2);
				Main.equipment.selTool = 0;
				Hero.face = Character.FACE_LEFT;
			});
			try
			{
				Assert.True(UserKeys.PressUntil(Keys.F, () => gifts.Any(g => g.exists), 3));
				GameRun.Do(() =>
				{
					Assert.Equal(1, Main.equipment.GetItemCount("chaos_gift"));
					ChaosGift gift = gifts.Single(g => g.exists);
					Assert.Equal(ChaosGiftType.Good, gift.type);
					Assert.Equal(Character.FACE_LEFT, gift.face);
					Assert.Equal(0, GameSessionMgr.gameSession.chaosGiftMgr.GetGiftPickup(Hero));
				});
				Func<int> gear = () => Main.equipment.invItem.Where(i => LootCatalog.lootDef[i.lootIdx].name.StartsWith("gear_")).Sum(i => i.count);
				int gear0 = GameRun.Do(gear);
				Assert.True(UserKeys.PressUntil(Keys.C, () => !gifts.Any(g => g.exists), 3));
				Assert.True(GameRun.WaitFor(() => gear() == gear0 + 1 && ParticleManager.particleList.Any(l => l != null && l.particle.Any(q => q != null && q.exists
					&& q.type == ParticleCatalog.CHAOS_GIFT_BIT && q.owner == Hero.ID && q.face == ChaosGiftBit.FACE_BLAST && q.aux == ChaosGiftBit.AUX_GOOD)), 2));
			}
			finally
			{
				GameRun.Do(() => Array.ForEach(gifts, g => g.exists = false));
			}
		}

		/// <summary>
		/// A drop at the hero's feet, as a monster's death leaves one (CharDeath): C picks it up
		/// and the pickup HUD lists it by its title.
		/// </summary>
		[Fact]
		public void CPicksUpADropAndThePickupHudListsIt()
		{
			ToCamp();
			int herbs0 = GameRun.Do(() => Main.equipment.GetItemCount("valley_herb"));
			GameRun.Do(() => GameSessionMgr.gameSession.mapMgr.pickups.AddPickup(Hero.loc + new Vector2(0, -90), "valley_herb", 1, 0));
			GameRun.Frames(1);
			Assert.True(UserKeys.PressUntil(Keys.C, () => Main.equipment.GetItemCount("valley_herb") > herbs0));
			string title = GameRun.Do(() => LootCatalog.GetLoot("valley_herb").title[Game1.language]);
			Assert.True(GameRun.WaitFor(() => Main.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_PICKUP).IsActive()
				&& Main.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_PICKUP).text.Any(t => t.ToString() == title), 2));
		}

		/// <summary>
		/// A hunt accepted from the journal choice a clue opens (CharHarvest) starts with the
		/// big start message; in the hunt's map the haze charges up to the count that is tracked.
		/// </summary>
		[Fact]
		public void AHuntAcceptedFromItsClueStartsWithTheBigMessageAndTheHazeChargesInItsMap()
		{
			ToCamp();
			int hunt = GameRun.Do(() => MissionCatalog.GetMissionIdxFromStr("h_village_skelbling"));
			GameRun.Do(() =>
			{
				LevelJournalChoice level = (LevelJournalChoice)Main.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_JOURNAL_CHOICE);
				level.missionIdx = hunt;
				level.SetMission(MissionCatalog.mission[hunt]);
				level.Activate();
			});
			Assert.True(UserKeys.PressUntil(Keys.Space, () => GameSessionMgr.gameSession.activeMission == hunt));
			Assert.True(GameRun.WaitFor(() => GameSessionMgr.gameSession.bigGameMessage.messageState.messageType == BigGameMessage.MessageType.Start, 5));
			Assert.True(GameRun.WaitFor(() => GameSessionMgr.gameSession.currentArea == 1 && !GameSessionMgr.gameSession.IsTransitionInProgress()
				&& GameSessionMgr.gameSession.hazeburntMgr.hazeCharge == GameSessionMgr.gameSession.hazeburntMgr.chargeToTrack, 40));
		}

		/// <summary>
		/// The mage hunt from the rune box: hazeburnt monsters come out in the village while the
		/// mage lives; clicks push each cycle's damage past its cap and it flees to its path's
		/// next node, twice; at the last it falls subdued, Use consumes it and the hunt completes.
		/// </summary>
		[Fact]
		public void AMageHuntFleesNodeToNodeFallsToClicksAndUseAndHazeburntsComeOut()
		{
			KeptPlayer kept = KeptPlayer.Take(null);
			ToCamp();
			ProjectMage.player.Player p = BountyTests.Home();
			int hunt = GameRun.Do(() => MissionCatalog.GetMissionIdxFromStr("h_village_cryomancer"));
			BountyTests.EnterFromRuneBox(p, hunt);
			Assert.True(GameRun.WaitFor(() => CharMgr.character.Any(c => c.exists && c.playerIdx < 0 && MonsterCatalog.monsterDef[c.monsterIdx].gameMonster.hazeBurnt), 10));
			Character m = GameRun.Do(() => CharMgr.character.First(c => c.exists && c.mageIdx > -1));
			ProjectMage.gamestate.mage.Mage mage = GameRun.Do(() => GameSessionMgr.gameSession.mageMgr.mage[m.mageIdx]);
			MissionTarget target = MissionCatalog.mission[hunt].target[0];
			int from = Camp.LogCount();
			for (int i = 0; i < 150 && GameRun.Do(() => m.anim.animName != "subdued"); i++)
			{
				int cycle = GameRun.Do(() => mage.cycle);
				GameRun.Do(() =>
				{
					Hero.hp = Hero.stats.GetMaxHP();
					Hero.loc = m.loc - new Vector2(120, 0);
					Hero.face = Character.FACE_RIGHT;
				});
				Click();
				GameRun.Frames(0.3);
				if (GameRun.Do(() => mage.cycle) > cycle)
				{
					// Fled at the cap: warped to the next node of its path.
					Assert.Equal(target.customPath[cycle + 1].X, GameRun.Do(() => m.loc.X));
				}
			}
			Assert.Equal(2, GameRun.Do(() => mage.totalCycles));
			Assert.Equal(2, GameRun.Do(() => mage.cycle));
			Assert.True(UserKeys.PressUntil(Keys.C, () => m.dyingFrame > 0));
			Assert.True(GameRun.WaitFor(() => MissionCatalog.mission[hunt].HasMissionFlag(p), 30));
			Assert.Contains(Camp.LogSince(from), l => l.Contains("game_mission_success"));
			kept.Give();
		}

		/// <summary>
		/// A holy bolt (kind 30, the Holy Champion's) that strikes a skelbling bursts and is gone,
		/// well before its second of flight is over.
		/// </summary>
		[Fact]
		public void AHolyBoltThatStrikesASkelblingIsGone()
		{
			ToVillage();
			// The hero near, the camera after it: the skelbling is among the characters the game ticks.
			Character m = GameRun.Do(() => Skelbling());
			GameRun.Do(() => { Hero.loc = new Vector2(m.loc.X - 300, m.loc.Y); });
			Assert.True(GameRun.WaitFor(() => Enumerable.Range(0, CharMgr.activeChars.total).Any(j => CharMgr.activeChars.list[j] == m.ID), 5));
			float hp0 = GameRun.Do(() =>
			{
				ParticleManager.AddHiPriParticle(ParticleManager.FORE_NORMAL, ParticleCatalog.MAGIC_RANGED, m.loc - new Vector2(0, 60), new Vector2(1, 0), 1f, 0f, 0, 30, Hero.ID);
				return m.hp;
			});
			GameRun.Frames(0.2);
			Assert.True(GameRun.Do(() => m.hp < hp0), "the bolt never struck");
			Assert.False(GameRun.Do(() => ParticleAlive("MagicRanged")), "the bolt flies on");
		}

		[Fact]
		public void DeathRespawnsAtTheCheckpointUsedLast()
		{
			ToVillage();
			// C at the village checkpoint (x 2000) makes it the respawn point.
			GameRun.Do(() => { Hero.loc = new Vector2(2000, Hero.loc.Y); });
			GameRun.Frames(1);
			UserKeys.Press(Keys.C);
			Assert.True(GameRun.WaitFor(() => GameSessionMgr.gameSession.hasCheckpoint, 3));
			GameRun.Do(() => Main.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_CHECKPOINT).Deactivate());
			GameRun.Do(() => { Hero.loc = new Vector2(3000, Hero.loc.Y); Hero.hp = 0; HitManager.DoDeath(Hero, Skelbling()); });
			Assert.True(GameRun.WaitFor(() => Hero.anim.animName == "die", 2));
			// Space on the death screen once it is up.
			for (int i = 0; i < 15 && GameRun.Do(() => Hero.anim.animName == "die"); i++)
			{
				GameRun.Frames(2);
				UserKeys.Press(Keys.Space);
			}
			Assert.True(GameRun.WaitFor(() => !GameSessionMgr.gameSession.IsTransitionInProgress() && Hero.hp > 0 && Hero.anim.animName != "die", 30));
			GameRun.Frames(1);
			Assert.Equal(2000f, GameRun.Do(() => Hero.loc.X), 0);
		}

		[Fact]
		public void TheEndingBossSplashesWhenTheHeroEntersItsArena()
		{
			ToCamp();
			GameRun.Do(() => GameSessionMgr.gameSession.StartTransition(MissionCatalog.GetMissionIdxFromStr("w_nowhere")));
			Assert.True(GameRun.WaitFor(() => GameSessionMgr.gameSession.currentArea == 6 && !GameSessionMgr.gameSession.IsTransitionInProgress(), 60));
			GameRun.Do(() => { Hero.loc = new Vector2(11500, 1440); });
			Assert.True(GameRun.WaitFor(() => GameSessionMgr.gameSession.bossSplash.active && GameSessionMgr.gameSession.mapMgr.arenas.active > -1, 5));
			Assert.True(GameRun.Do(() => CharMgr.character.Any(c => c.exists && c.boss)));
		}

		/// <summary>
		/// A new character owns the six gestures in its gesture slots (the creator gives them
		/// with every class kit); G opens the wheel and Accept plays the first.
		/// </summary>
		[Fact]
		public void GOpensTheGestureWheelAndAcceptPlaysTheGesture()
		{
			ToCamp();
			string[] owned = GameRun.Do(() => Enumerable.Range(PlayerEquipment.EQUIPMENT_GESTURE_1, 6)
				.Select(s => Main.equipment.equippedItem[s] < 0 ? "" : LootCatalog.lootDef[Main.equipment.invItem[Main.equipment.equippedItem[s]].lootIdx].name).ToArray());
			Assert.Equal(new[] { "gesture_point", "gesture_wave", "gesture_whistle", "gesture_sit", "gesture_shrug", "gesture_shake" }, owned);
			UserKeys.Press(Keys.G);
			Assert.True(GameRun.Do(() => Main.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_GESTURES).IsActive()));
			string anim = GameRun.Do(() => LootCatalog.lootDef[LootCatalog.GetLootIdx("gesture_point")].lootField[0].strData);
			// (watched for from the press on: the gesture can be over within the pause Press makes)
			Assert.True(UserKeys.PressUntil(Keys.Space, () => Hero.anim.animName == anim, 1));
		}
	}
}
