using System.Linq;
using Bestiary.monsters;
using LootHero.loot;
using ProjectMage.character;
using ProjectMage.player.menu;
using ProjectMage.player.menu.levels;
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
		KeptPlayer kept;

		public void Dispose()
		{
			kept?.Give();
			Camp.Leave();
		}

		[Fact]
		public void EachGameMenuEntryOpensItsScreen()
		{
			ProjectMage.player.Player p = Camp.Enter();
			kept = KeptPlayer.Take(p);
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

		/// <summary>
		/// Closing the menus leaves both boss bars up; closing them with the boss bar takes the
		/// boss bar down but leaves the interact prompt.
		/// </summary>
		[Fact]
		public void ClosingTheMenusLeavesTheBossBarsAndTheInteractPrompt()
		{
			ProjectMage.player.Player p = Camp.Enter();
			GameRun.Do(() =>
			{
				LevelBase boss = p.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_BOSS_HEALTH), boss2 = p.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_2X_BOSS_HEALTH);
				LevelBase interact = p.menu.GetLevelByScreen(PlayerMenu.SCREEN_INTERACT);
				bool interactUp = interact.IsActive();
				boss.Activate();
				boss2.Activate();
				interact.Activate();
				p.menu.CloseAllNonHud(false);
				Assert.True(boss.IsActive() && boss2.IsActive());
				p.menu.CloseAllNonHud(true);
				Assert.False(boss.IsActive());
				Assert.True(interact.IsActive());
				boss2.Deactivate();
				if (!interactUp) interact.Deactivate();
			});
		}

		/// <summary>
		/// The pause key's game menu, then the entry's accept.
		/// </summary>
		static void Open(ProjectMage.player.Player p, int item, int screen)
		{
			GameRun.Do(() =>
			{
				p.menu.CloseAllNonHud(false);
				p.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_GAME_MENU).Activate();
			});
			GameRun.Frames(0.5);
			UserKeys.Press(Enumerable.Repeat(K.Down, item).Append(K.Space).ToArray());
			Assert.True(GameRun.WaitFor(() => p.menu.GetLevelByScreen(screen).CanInput(), 3), Camp.Screens(p));
		}

		/// <summary>
		/// The cursor on the cell of the given inventory index in a grid level, as the arrows
		/// would put it.
		/// </summary>
		static void SelectCell(LevelBase level, int component, int invIdx)
		{
			int cell = level.invItem.IndexOf(invIdx);
			Assert.True(cell > -1);
			int columns = level.screen.uiComponent[component].GetIntData(2);
			level.selComponent = level.selComponentIdx.IndexOf(component);
			level.selX = cell % columns;
			level.selY = cell / columns;
		}

		[Fact]
		public void ArmourPutOnInTheLoadoutChangesTheLookAndDefenceAndComesOffAgain()
		{
			ProjectMage.player.Player p = Camp.Enter();
			kept = KeptPlayer.Take(p);
			const int BODY = 1;
			int armour = GameRun.Do(() =>
			{
				p.equipment.EquipItem(BODY, -1);
				p.AddItem("fencer_armor", 1);
				return p.equipment.GetItemIdx("fencer_armor");
			});
			System.Func<object> look = () => p.GetCharacter().draw.charTexture.GetEquipmentXTexture(BODY, p, MonsterCatalog.monsterDef[p.GetCharacter().monsterIdx]);
			object bare = GameRun.Do(look);
			float bareDefence = GameRun.Do(() => p.equipment.GetDefense(0, false));
			Open(p, 0, PlayerMenu.SCREEN_LOADOUT);
			// The body slot, then the armour in the picker.
			GameRun.Do(() =>
			{
				LevelLoadout loadout = (LevelLoadout)p.menu.GetLevelByScreen(PlayerMenu.SCREEN_LOADOUT);
				Seltenix.UIFormat.UIComponent slot = loadout.screen.uiComponent.First(u => u.type == 12 && u.GetIntData(12) == BODY);
				loadout.selX = slot.GetIntData(9);
				loadout.selY = slot.GetIntData(10);
			});
			UserKeys.Press(K.Space);
			Assert.True(GameRun.WaitFor(() => p.menu.GetLevelByScreen(PlayerMenu.SCREEN_INVENTORY_PICKER).CanInput(), 3), Camp.Screens(p));
			GameRun.Do(() =>
			{
				LevelBase picker = p.menu.GetLevelByScreen(PlayerMenu.SCREEN_INVENTORY_PICKER);
				SelectCell(picker, picker.selComponentIdx[0], armour);
			});
			UserKeys.Press(K.Space);
			GameRun.Do(() =>
			{
				Assert.Equal(armour, p.equipment.equippedItem[BODY]);
				Assert.NotSame(bare, look());
				Assert.True(p.equipment.GetDefense(0, false) > bareDefence);
			});
			// Back in the loadout on the body slot: the remove key takes it off.
			Assert.True(GameRun.WaitFor(() => p.menu.GetLevelByScreen(PlayerMenu.SCREEN_LOADOUT).CanInput(), 3), Camp.Screens(p));
			UserKeys.Press(K.Tab);
			GameRun.Do(() =>
			{
				Assert.Equal(-1, p.equipment.equippedItem[BODY]);
				Assert.Same(bare, look());
				Assert.Equal(bareDefence, p.equipment.GetDefense(0, false));
			});
		}

		/// <summary>
		/// The selected tool, in the ninth tool slot, moved to the first through the loadout's
		/// picker and then as the inventory's Equip hands it to the loadout: the selection steps
		/// forward to the next tool, the one in the tenth slot.
		/// </summary>
		[Fact]
		public void AToolMovedInTheLoadoutLeavesTheSelectionOnTheNextToolInTheLastSlot()
		{
			ProjectMage.player.Player p = Camp.Enter();
			kept = KeptPlayer.Take(p);
			const int FIRST = ProjectMage.player.PlayerEquipment.EQUIPMENT_TOOL_1, LAST = ProjectMage.player.PlayerEquipment.EQUIPMENT_TOOL_10;
			int potion = GameRun.Do(() => p.equipment.GetItemIdx("health_potion", true)), gift = GameRun.Do(() => p.AddItem("chaos_gift", 1));
			System.Action ready = () => GameRun.Do(() =>
			{
				System.Array.Fill(p.equipment.equippedItem, -1, FIRST, LAST - FIRST - 1);
				p.equipment.equippedItem[LAST - 1] = potion;
				p.equipment.equippedItem[LAST] = gift;
				p.equipment.selTool = LAST - 1 - ProjectMage.player.PlayerEquipment.TOOLS_IDX;
				LevelLoadout loadout = (LevelLoadout)p.menu.GetLevelByScreen(PlayerMenu.SCREEN_LOADOUT);
				Seltenix.UIFormat.UIComponent slot = loadout.screen.uiComponent.First(u => u.type == 12 && u.GetIntData(12) == FIRST);
				loadout.selX = slot.GetIntData(9);
				loadout.selY = slot.GetIntData(10);
			});
			Open(p, 0, PlayerMenu.SCREEN_LOADOUT);
			ready();
			UserKeys.Press(K.Space);
			Assert.True(GameRun.WaitFor(() => p.menu.GetLevelByScreen(PlayerMenu.SCREEN_INVENTORY_PICKER).CanInput(), 3), Camp.Screens(p));
			GameRun.Do(() =>
			{
				LevelBase picker = p.menu.GetLevelByScreen(PlayerMenu.SCREEN_INVENTORY_PICKER);
				SelectCell(picker, picker.selComponentIdx[0], potion);
			});
			UserKeys.Press(K.Space);
			Assert.Equal((potion, 10), GameRun.Do(() => (p.equipment.equippedItem[FIRST], p.equipment.selTool)));
			Assert.True(GameRun.WaitFor(() => p.menu.GetLevelByScreen(PlayerMenu.SCREEN_LOADOUT).CanInput(), 3), Camp.Screens(p));
			// Again, the potion handed to the loadout as the inventory's Equip does for a tool.
			ready();
			GameRun.Do(() =>
			{
				((LevelInventoryOptions)p.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_INVENTORY_OPTIONS)).itemIdx = potion;
				p.menu.GetLevelByScreen(PlayerMenu.SCREEN_LOADOUT).equipMode = 6;
			});
			UserKeys.Press(K.Space);
			Assert.Equal((potion, 10), GameRun.Do(() => (p.equipment.equippedItem[FIRST], p.equipment.selTool)));
		}

		[Fact]
		public void APotionUsedFromTheInventoryIsDrunk()
		{
			ProjectMage.player.Player p = Camp.Enter();
			kept = KeptPlayer.Take(p);
			int potion = GameRun.Do(() =>
			{
				Character c = p.GetCharacter();
				c.hp = c.stats.GetMaxHP() / 2;
				return p.equipment.GetItemInActiveInventoryIdx("health_potion");
			});
			int count = GameRun.Do(() => p.equipment.invItem[potion].count);
			float hp = GameRun.Do(() => p.GetCharacter().hp);
			Open(p, 1, PlayerMenu.SCREEN_LEVEL_INVENTORY);
			GameRun.Do(() =>
			{
				LevelInventory inventory = (LevelInventory)p.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_INVENTORY);
				inventory.selCategory = LevelInventory.CATEGORY_CONSUMABLES;
				inventory.CreateList();
				SelectCell(inventory, inventory.itemListComponentIdx, potion);
			});
			UserKeys.Press(K.Space);
			Assert.True(GameRun.WaitFor(() => p.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_INVENTORY_OPTIONS).CanInput(), 3), Camp.Screens(p));
			// Equip, use: the second.
			UserKeys.Press(K.Down, K.Space);
			Assert.True(GameRun.WaitFor(() => p.equipment.invItem[potion].count == count - 1 && p.GetCharacter().hp > hp, 5), GameRun.Do(() => p.equipment.invItem[potion].count + " " + p.GetCharacter().hp + " " + p.GetCharacter().anim.animName));
		}

		[Fact]
		public void ASkelblingKilledIsListedInTheBestiary()
		{
			ProjectMage.player.Player p = Camp.Enter();
			kept = KeptPlayer.Take(p);
			int skelbling = GameRun.Do(() =>
			{
				Character c = p.GetCharacter();
				Character skel = CharMgr.character[CharMgr.AddCharacter(c.loc + new Common.Vector2(300, 0), 0, "skelbling")];
				// What the player's killing blow does.
				skel.localPlayerHit = true;
				skel.lastHitBy = c.ID;
				ProjectMage.hit.HitManager.DoDeath(skel, c);
				return skel.monsterIdx;
			});
			Open(p, 4, PlayerMenu.SCREEN_LEVEL_BESTIARY);
			GameRun.Do(() =>
			{
				Assert.True(p.bestiary.beastInfo[skelbling].kills > 0);
				Assert.True(p.bestiary.HasMonster(skelbling));
			});
		}

		[Fact]
		public void TheHuntChosenOnTheRuneStonesIsTheJournalsEntry()
		{
			ProjectMage.player.Player p = Camp.Enter();
			kept = KeptPlayer.Take(p);
			// As the Runes trigger and the rune board do: the hunt's runes set in their slots.
			int hunt = GameRun.Do(() =>
			{
				p.missions.UpdateCompletedMissions();
				int m = p.missions.availableMissions.First(i => Chronicler.missions.MissionCatalog.mission[i].GetMissionType() == Chronicler.missions.Mission.MISSION_TYPE_MAIN);
				LevelRuneBox box = (LevelRuneBox)p.menu.GetLevelByScreen(PlayerMenu.SCREEN_RUNE_BOX);
				box.CreateMissions(true);
				box.Activate();
				for (int i = 0; i < p.runes.runeSlot.Length; i++)
				{
					p.runes.AssignRune(i, Chronicler.missions.MissionCatalog.mission[m].runes[i]);
				}
				box.Deactivate();
				return m;
			});
			try
			{
				Assert.True(GameRun.WaitFor(() => ProjectMage.gamestate.GameSessionMgr.gameSession.activeMission == hunt, 5));
				Open(p, 3, PlayerMenu.SCREEN_LEVEL_JOURNAL);
				Assert.Equal(GameRun.Do(() => Chronicler.missions.MissionCatalog.mission[hunt].GetTitleStr().ToString()),
					GameRun.Do(() => p.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_JOURNAL).text[0].ToString()));
			}
			finally
			{
				// The runes taken off again: no hunt chosen.
				GameRun.Do(() => { for (int i = 0; i < p.runes.runeSlot.Length; i++) p.runes.AssignRune(i, -1); });
				GameRun.WaitFor(() => ProjectMage.gamestate.GameSessionMgr.gameSession.activeMission == -1, 5);
			}
		}
	}
}
