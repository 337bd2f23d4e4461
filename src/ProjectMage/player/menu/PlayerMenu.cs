/*
 * Owns one player's menu and HUD screens, and each frame fades, updates, places and draws them.
 * The constructor builds the screens into a list and stores each one's list position in screenIdx,
 * keyed by the SCREEN_ constants, so callers reach screens through GetLevelByScreen rather than by
 * list position. Update moves each screen's alpha toward 1 while it is active and toward 0
 * otherwise, runs the active local ones and clears their queued mouse flags. Draw then places
 * every visible screen using its uiFlag list and draws it. Helpers close screens in bulk, report
 * whether a modal screen is open, and keep the two local co-op characters together and marked on
 * screen.
 */
using ProjectMage.character;
using ProjectMage.config;
using ProjectMage.gamestate;
using ProjectMage.gamestate.arenastate;
using ProjectMage.gamestate.outro;
using ProjectMage.player.menu.levels;
using Seltenix.hud;
using Common;
using System;
using System.Collections.Generic;
using LootHero.loot;
using Seltenix.UIFormat;

namespace ProjectMage.player.menu
{
	public class PlayerMenu
	{
		/// <summary>
		/// The owning player; its isLocal, ID, dialog and prompts decide what this menu draws and
		/// updates.
		/// </summary>
		public Player player;
		/// <summary>
		/// Screens in construction order. HUD_END, Draw's hideHUD skip and CloseAllNonHud's start
		/// index all count list positions, not SCREEN_ values, and the first five entries
		/// (currency, health bars, pickup, interact, boss health) form the HUD block.
		/// </summary>
		List<LevelBase> level;
		/// <summary>
		/// These values are keys into screenIdx, not list positions: SCREEN_LEVEL_2X_BOSS_HEALTH is
		/// 77 but is added sixth, at list position 5, and SCREEN_LEVEL_PRESS_START (5) lands at
		/// position 6. Any new constant has to stay below TOTAL_SCREENS.
		/// </summary>
		public const int
			SCREEN_CURRENCY            = 0, SCREEN_HEALTH_BARS            = 1,
			SCREEN_LEVEL_PICKUP        = 2, SCREEN_INTERACT               = 3,
			SCREEN_LEVEL_BOSS_HEALTH   = 4, SCREEN_LEVEL_PRESS_START      = 5,
			SCREEN_DIALOG_OPTIONS = 6, SCREEN_DIALOG          = 7,
			SCREEN_INVENTORY_PICKER    = 8, SCREEN_LOADOUT                = 9,
			SCREEN_LEVEL_GAME_MENU     = 10, SCREEN_LEVEL_CHOICE          = 11,
			SCREEN_LEVEL_CRAFTING      = 12, SCREEN_LEVEL_CRAFT_CONFIRM   = 13,
			SCREEN_LEVEL_UPGRADES      = 14, SCREEN_LEVEL_UPGRADE_CONFIRM = 15,
			SCREEN_LEVEL_INVENTORY     = 16, SCREEN_LEVEL_UP              = 17,
			SCREEN_LEVEL_CHARACTER_CREATOR = 18, SCREEN_RUNE_BOX          = 19,
			SCREEN_PLAYER_INFO = 20, SCREEN_ENHANCE = 21, SCREEN_ENHANCE_CONFIRM = 22,
			SCREEN_LEVEL_UP_CONFIRM = 23, SCREEN_LEVEL_CHAR_LIST = 24,
			SCREEN_LEVEL_MAIN_MENU = 25, SCREEN_LEVEL_MID_CHOICE = 26,
			SCREEN_LEVEL_GAME_SYSTEM_MENU = 27, SCREEN_LEVEL_ENTER_NAME = 28,
			SCREEN_LEVEL_MENU_WAITING = 29, SCREEN_LEVEL_COOP_BOX = 30,
			SCREEN_LEVEL_CANCEL_COOP = 31, SCREEN_LEVEL_BUY_SELL = 32,
			SCREEN_LEVEL_BUY_SELL_CONFIRM = 33, SCREEN_LEVEL_NOTIFICATION = 34,
			SCREEN_LEVEL_GESTURES = 35, SCREEN_LEVEL_GESTURE_PICKER = 36,
			SCREEN_LEVEL_DEBUFF_POISON = 37, SCREEN_LEVEL_DEBUFF_SHOCKED = 38,
			SCREEN_LEVEL_DEBUFF_FROZEN = 39, SCREEN_LEVEL_DEBUFF_CONFUSED = 40,
			SCREEN_LEVEL_DEBUFF_BLEEDING = 41, SCREEN_LEVEL_DEBUFF_FUNGUSED = 42,
			SCREEN_LEVEL_DEBUFF_CURSED = 43, SCREEN_LEVEL_DEBUFF_CENSER = 44,
			SCREEN_LEVEL_FILE_BUG = 45, SCREEN_LEVEL_JOURNAL = 46,
			SCREEN_LEVEL_MISSION_DETAILS = 47, SCREEN_LEVEL_THREE_CHOICE = 48,
			SCREEN_LEVEL_BESTIARY = 49, SCREEN_LEVEL_STOCKPILE = 50, 
			SCREEN_LEVEL_REPLENISH = 51, SCREEN_LEVEL_MODAL_NOTIFICATION = 52,
			SCREEN_LEVEL_JOURNAL_CHOICE = 53, SCREEN_LEVEL_SETTINGS = 54,
			SCREEN_LEVEL_KEY_REMAP = 55, SCREEN_LEVEL_KEY_CHANGE = 56,
			SCREEN_LEVEL_WRITE_MESSAGE = 57, SCREEN_LEVEL_READ_MESSAGE = 58,
			SCREEN_LEVEL_SKILL_TREE = 59, SCREEN_LEVEL_IDOL_MAIN = 60,
			SCREEN_LEVEL_UP_ONLY = 61, SCREEN_LEVEL_UP_ONLY_CONFIRM = 62,
			SCREEN_LEVEL_BUY_SELL_COUNT = 63, SCREEN_LEVEL_SETTINGS_LIST = 64,
			SCREEN_LEVEL_CHECKPOINT = 65, SCREEN_LEVEL_SIDE_CHOICE = 66,
			SCREEN_LEVEL_SALVAGE_CONFIRM = 67, SCREEN_LEVEL_SALVAGE = 68,
			SCREEN_LEVEL_SPLIT = 69, SCREEN_LEVEL_SPLIT_CONFIRM = 70,
			SCREEN_LEVEL_REROLL = 71, SCREEN_LEVEL_REROLL_CONFIRM = 72,
			SCREEN_LEVEL_INVENTORY_OPTIONS = 73, SCREEN_LEVEL_REROLL_RESULT = 74,
			SCREEN_LEVEL_NOTES = 75, SCREEN_LEVEL_ARENA_CHECKPOINT = 76,
			SCREEN_LEVEL_2X_BOSS_HEALTH = 77, SCREEN_LEVEL_TRAVEL = 78,
			SCREEN_LEVEL_GAUNTLET_SELECT = 79, SCREEN_LEVEL_SKILL_TREE_SINGLE = 80;
		/// <summary>
		/// The debuff screens use the unbroken run of values 37 through 44, so MIN and MAX bound
		/// them as a range; a debuff added outside that run falls outside the range.
		/// </summary>
		public const int SCREEN_LEVEL_DEBUFF_MIN = SCREEN_LEVEL_DEBUFF_POISON;
		public const int SCREEN_LEVEL_DEBUFF_MAX = SCREEN_LEVEL_DEBUFF_CENSER;
		/// <summary>
		/// Length of screenIdx; it has to be one more than the largest SCREEN_ value (80), or the
		/// constructor's assignment for a larger value throws IndexOutOfRangeException.
		/// </summary>
		private const int TOTAL_SCREENS          = 81;
		public const int INFO_VIEW_MODE_STANDARD = 0;
		public const int INFO_VIEW_MODE_ABILITIES = 1;
		public const int TOTAL_INFO_VIEWS = 2;
		public const int INFO_VIEW_MODE_LEVEL_ABILITIES = 2;
		public int infoViewMode;
		public int[] screenIdx;
		/// <summary>
		/// List positions below 5 are the HUD block: Draw scales them by hudScale and skips them
		/// when GameState.hideHUD is set, and CloseAllNonHud starts at or one below this value.
		/// </summary>
		private const int HUD_END = 5;
		/// <summary>
		/// Cleared at the start of each Draw; nothing in this class sets it, so any true value
		/// comes from code run during that draw.
		/// </summary>
		public bool mouseInRect;

		/// <summary>
		/// Both counters are kept as fields so Update can put one or the other into list position
		/// 0, depending on whether the colosseum is running.
		/// </summary>
		private LevelCurrency levelCurrency;
		private LevelColosseumKills levelColosseumKills;
		/// <summary>
		/// Insertion order fixes list positions: the currency screen has to be added first because
		/// Update writes list position 0 directly, and the five HUD screens have to come first so
		/// HUD_END covers them.
		/// </summary>
		public PlayerMenu(Player player)
		{			
			this.player = player;
			level = new List<LevelBase>();
			screenIdx = new int[TOTAL_SCREENS];
			levelCurrency = new LevelCurrency("Currency", player);
			levelColosseumKills = new LevelColosseumKills("ColosseumKills", player);
			screenIdx[SCREEN_CURRENCY]              = AddLevel(levelCurrency);
			screenIdx[SCREEN_HEALTH_BARS]           = AddLevel(new LevelHealthBars("Healthbars", player));
			screenIdx[SCREEN_LEVEL_PICKUP]          = AddLevel(new LevelPickup("Pickup", player));
			screenIdx[SCREEN_INTERACT]              = AddLevel(new LevelInteract("Interact", player));
			screenIdx[SCREEN_LEVEL_BOSS_HEALTH]     = AddLevel(new LevelBossHealth("Bossbar", player));
			// Added right after the HUD block at position 5, so Draw and CloseAllNonHud pick it
			// out through screenIdx instead of through HUD_END.
			screenIdx[SCREEN_LEVEL_2X_BOSS_HEALTH]  = AddLevel(new Level2xBossHealth("2xBossbar", player));
			screenIdx[SCREEN_LEVEL_PRESS_START]     = AddLevel(new LevelPressStart("Press Start", player));
			screenIdx[SCREEN_DIALOG_OPTIONS]        = AddLevel(new LevelDialogOptions("Dialog Options",  player));
			screenIdx[SCREEN_DIALOG]                = AddLevel(new LevelDialog("Dialog", player));
			screenIdx[SCREEN_RUNE_BOX]              = AddLevel(new LevelRuneBox("Rune Box", player));
			screenIdx[SCREEN_INVENTORY_PICKER]      = AddLevel(new LevelInventoryPicker("Inventory Picker", player));
			screenIdx[SCREEN_LOADOUT]               = AddLevel(new LevelLoadout("Loadout", player));
			screenIdx[SCREEN_LEVEL_GAME_MENU]       = AddLevel(new LevelGameMenu("Menu", player));
			screenIdx[SCREEN_LEVEL_THREE_CHOICE]    = AddLevel(new LevelThreeChoice("Three Choice", player));
			screenIdx[SCREEN_LEVEL_CRAFTING]        = AddLevel(new LevelCrafting("Crafting", player));
			screenIdx[SCREEN_LEVEL_CRAFT_CONFIRM]   = AddLevel(new LevelCraftConfirm("Craft Confirm", player));
			screenIdx[SCREEN_LEVEL_UPGRADES]        = AddLevel(new LevelUpgrades("Upgrades", player));
			screenIdx[SCREEN_LEVEL_UPGRADE_CONFIRM] = AddLevel(new LevelUpgradeConfirm("Upgrade Confirm", player));
			screenIdx[SCREEN_LEVEL_INVENTORY]       = AddLevel(new LevelInventory("Inventory", player));
			screenIdx[SCREEN_LEVEL_UP]              = AddLevel(new LevelLevelUp("Level Up", player));
			screenIdx[SCREEN_LEVEL_UP_ONLY]         = AddLevel(new LevelLevelUpOnly("Level Only", player));
			screenIdx[SCREEN_LEVEL_SKILL_TREE]         = AddLevel(new LevelSkillTree("Skill Tree", player));
			// A second LevelSkillTree with its own slot; Draw exempts only the
			// SCREEN_LEVEL_SKILL_TREE slot from layout scaling, so this one gets layoutScale.
			screenIdx[SCREEN_LEVEL_SKILL_TREE_SINGLE] = AddLevel(new LevelSkillTree("Skill Tree Single", player));
			screenIdx[SCREEN_LEVEL_CHOICE]          = AddLevel(new LevelChoice("Choice", player));
			screenIdx[SCREEN_LEVEL_CHARACTER_CREATOR] = AddLevel(new LevelCharacterCreator("Character Creator", player));
			screenIdx[SCREEN_PLAYER_INFO]           = AddLevel(new LevelPlayerInfo("Player Info", player));
			screenIdx[SCREEN_ENHANCE]               = AddLevel(new LevelEnhance("Enhance", player));
			screenIdx[SCREEN_ENHANCE_CONFIRM]       = AddLevel(new LevelEnhanceConfirm("Enhance Confirm", player));
			screenIdx[SCREEN_LEVEL_SALVAGE]         = AddLevel(new LevelSalvage("Salvage", player));
			screenIdx[SCREEN_LEVEL_SALVAGE_CONFIRM] = AddLevel(new LevelSalvageConfirm("SalvageConfirm", player));
			screenIdx[SCREEN_LEVEL_SPLIT]           = AddLevel(new LevelSplit("Split", player));
			screenIdx[SCREEN_LEVEL_SPLIT_CONFIRM]   = AddLevel(new LevelSplitConfirm("SplitConfirm", player));
			screenIdx[SCREEN_LEVEL_REROLL]          = AddLevel(new LevelReroll("Reroll", player));
			screenIdx[SCREEN_LEVEL_REROLL_CONFIRM]  = AddLevel(new LevelRerollConfirm("RerollConfirm", player));
			screenIdx[SCREEN_LEVEL_REROLL_RESULT]   = AddLevel(new LevelRerollResult("RerollResult", player));
			screenIdx[SCREEN_LEVEL_UP_CONFIRM]      = AddLevel(new LevelLevelUpConfirm("Level Confirm", player));
			screenIdx[SCREEN_LEVEL_UP_ONLY_CONFIRM] = AddLevel(new LevelLevelUpOnlyConfirm("Level Confirm", player));			
			screenIdx[SCREEN_LEVEL_CHAR_LIST]       = AddLevel(new LevelCharList("Character Select", player));
			screenIdx[SCREEN_LEVEL_MAIN_MENU]       = AddLevel(new LevelMainMenu("Main Menu", player));
			screenIdx[SCREEN_LEVEL_IDOL_MAIN]       = AddLevel(new LevelIdolMain("Main Menu", player));
			screenIdx[SCREEN_LEVEL_GAME_SYSTEM_MENU]= AddLevel(new LevelGameSystemMenu("Menu", player));
			screenIdx[SCREEN_LEVEL_ENTER_NAME]      = AddLevel(new LevelEnterName("Enter Name", player));
			screenIdx[SCREEN_LEVEL_MENU_WAITING]    = AddLevel(new LevelMenuWaiting("Menu Waiting", player));
			screenIdx[SCREEN_LEVEL_COOP_BOX]        = AddLevel(new LevelCoopBox("Coop Box", player));
			screenIdx[SCREEN_LEVEL_CANCEL_COOP]     = AddLevel(new LevelCancelCoop("Cancel Coop", player));
			screenIdx[SCREEN_LEVEL_BUY_SELL]        = AddLevel(new LevelBuySell("Buy/Sell", player));
			// One class serves both buy/sell slots; the bool is the only difference, true for the
			// count screen and false for the plain confirm.
			screenIdx[SCREEN_LEVEL_BUY_SELL_COUNT]  = AddLevel(new LevelBuySellConfirm("Buy/Sell Multiple", player, true));
			screenIdx[SCREEN_LEVEL_BUY_SELL_CONFIRM] = AddLevel(new LevelBuySellConfirm("Buy/Sell Confirm", player, false));
			screenIdx[SCREEN_LEVEL_NOTIFICATION] = AddLevel(new LevelNotification("Notification", player));
			screenIdx[SCREEN_LEVEL_GESTURES] = AddLevel(new LevelGestures("Gestures", player));
			screenIdx[SCREEN_LEVEL_GESTURE_PICKER] = AddLevel(new LevelGesturePicker("Gesture Picker", player));
			screenIdx[SCREEN_LEVEL_JOURNAL]       = AddLevel(new LevelJournal("Journal", player));
			screenIdx[SCREEN_LEVEL_WRITE_MESSAGE] = AddLevel(new LevelWriteMessage("WriteMessage", player));
			screenIdx[SCREEN_LEVEL_READ_MESSAGE] = AddLevel(new LevelReadMessage("ReadMessage", player));
			screenIdx[SCREEN_LEVEL_MISSION_DETAILS]  = AddLevel(new LevelMissionDetails("Journal", player));
			screenIdx[SCREEN_LEVEL_BESTIARY] = AddLevel(new LevelBestiary("Bestiary", player));
			screenIdx[SCREEN_LEVEL_STOCKPILE] = AddLevel(new LevelStockpile("Stockpile", player));
			screenIdx[SCREEN_LEVEL_REPLENISH] = AddLevel(new LevelReplenish("Replenish", player));
			screenIdx[SCREEN_LEVEL_JOURNAL_CHOICE]  = AddLevel(new LevelJournalChoice("JournalChoice", player));
			screenIdx[SCREEN_LEVEL_SETTINGS]        = AddLevel(new LevelSettings("Main Menu", player));
			screenIdx[SCREEN_LEVEL_CHECKPOINT]      = AddLevel(new LevelCheckpoint("Main Menu Desc", player));
			screenIdx[SCREEN_LEVEL_ARENA_CHECKPOINT] = AddLevel(new LevelArenaCheckpoint("Main Menu Desc", player));
			screenIdx[SCREEN_LEVEL_GAUNTLET_SELECT] = AddLevel(new LevelGauntletSelect("Main Menu", player));
			screenIdx[SCREEN_LEVEL_TRAVEL] = AddLevel(new LevelTravel("Main Menu", player));
			screenIdx[SCREEN_LEVEL_SETTINGS_LIST]   = AddLevel(new LevelSettingsList("Settings", player));
			screenIdx[SCREEN_LEVEL_MODAL_NOTIFICATION] = AddLevel(new LevelModalNotification("ModalNotification", player));
			screenIdx[SCREEN_LEVEL_KEY_REMAP]       = AddLevel(new LevelKeyRemap("Key Remap", player));
			screenIdx[SCREEN_LEVEL_KEY_CHANGE]      = AddLevel(new LevelKeyChange("Key Change", player));
			screenIdx[SCREEN_LEVEL_MID_CHOICE]      = AddLevel(new LevelMidChoice("Middle Choice", player));
			screenIdx[SCREEN_LEVEL_SIDE_CHOICE]     = AddLevel(new LevelSideChoice("Side Choice", player));
			screenIdx[SCREEN_LEVEL_INVENTORY_OPTIONS] = AddLevel(new LevelInventoryOptions("Inventory Options", player));
			screenIdx[SCREEN_LEVEL_NOTES]           = AddLevel(new LevelNotes("Notes", player));

			// Each debuff screen is given a debuff number, and GetDebuffLevelByDebuff maps the
			// same numbers back to these slots, so a new debuff needs a matching case there.
			screenIdx[SCREEN_LEVEL_DEBUFF_POISON]   = AddLevel(new LevelDebuff("Debuff", player, 1));
			screenIdx[SCREEN_LEVEL_DEBUFF_SHOCKED]   = AddLevel(new LevelDebuff("Debuff", player, 12));
			screenIdx[SCREEN_LEVEL_DEBUFF_FROZEN]   = AddLevel(new LevelDebuff("Debuff", player, 3));
			screenIdx[SCREEN_LEVEL_DEBUFF_CONFUSED]   = AddLevel(new LevelDebuff("Debuff", player, 8));
			screenIdx[SCREEN_LEVEL_DEBUFF_BLEEDING]   = AddLevel(new LevelDebuff("Debuff", player, 9));
			screenIdx[SCREEN_LEVEL_DEBUFF_FUNGUSED]   = AddLevel(new LevelDebuff("Debuff", player, 10));
			screenIdx[SCREEN_LEVEL_DEBUFF_CURSED]   = AddLevel(new LevelDebuff("Debuff", player, 13));
			screenIdx[SCREEN_LEVEL_DEBUFF_CENSER]   = AddLevel(new LevelDebuff("Debuff", player, 14));
			screenIdx[SCREEN_LEVEL_FILE_BUG]        = AddLevel(new LevelFileBug("File Bug", player));
		}

		/// <summary>
		/// Reports a modal as open when the player's dialog is active or any active screen carries
		/// uiFlag 9; the scan returns at the first hit.
		/// </summary>
		internal bool IsModalActive()
		{
			if (player.dialog.active)
			{
				return true;
			}
			for (int i = 0; i < level.Count; i++)
			{
				if (level[i].IsActive())
				{
					for (int j = 0; j < level[i].screen.uiFlag.Count; j++)
					{
						if (level[i].screen.uiFlag[j] == 9)
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Same test as IsModalActive, except a flag-9 screen whose screen name equals "Gestures"
		/// does not count, so the gestures overlay on its own gives false.
		/// </summary>
		internal bool IsModalNonGesturesActive()
		{
			if (player.dialog.active)
			{
				return true;
			}
			for (int i = 0; i < level.Count; i++)
			{
				if (level[i].IsActive())
				{
					for (int j = 0; j < level[i].screen.uiFlag.Count; j++)
					{
						if (level[i].screen.uiFlag[j] == 9 &&
							level[i].screen.name != "Gestures")
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// No bounds check: an idx outside 0 to TOTAL_SCREENS-1 throws IndexOutOfRangeException
		/// from screenIdx.
		/// </summary>
		public LevelBase GetLevelByScreen(int idx)
		{
			return level[screenIdx[idx]];
		}

		/// <summary>
		/// Uses the same numbers passed to the LevelDebuff constructors; any other number returns
		/// null, which callers have to handle.
		/// </summary>
		public LevelBase GetDebuffLevelByDebuff(int debuff)
		{
			switch (debuff)
			{
				case 1:
					return GetLevelByScreen(SCREEN_LEVEL_DEBUFF_POISON);
				case 12:
					return GetLevelByScreen(SCREEN_LEVEL_DEBUFF_SHOCKED);
				case 3:
					return GetLevelByScreen(SCREEN_LEVEL_DEBUFF_FROZEN);
				case 8:
					return GetLevelByScreen(SCREEN_LEVEL_DEBUFF_CONFUSED);
				case 9:
					return GetLevelByScreen(SCREEN_LEVEL_DEBUFF_BLEEDING);
				case 10:
					return GetLevelByScreen(SCREEN_LEVEL_DEBUFF_FUNGUSED);
				case 13:
					return GetLevelByScreen(SCREEN_LEVEL_DEBUFF_CURSED);
				case 14:
					return GetLevelByScreen(SCREEN_LEVEL_DEBUFF_CENSER);
			}
			return null;
		}

		/// <summary>
		/// Appends the screen and returns its new list position, which the constructor stores in
		/// screenIdx; the first call returns 0.
		/// </summary>
		private int AddLevel(LevelBase level)
		{
			this.level.Add(level);
			return this.level.Count - 1;
		}

		/// <summary>
		/// Draws each screen whose alpha is above zero, in list order, so later entries draw over
		/// earlier ones. A remote player's screens are drawn only when the screen sets
		/// remotePlayerDraw.
		/// </summary>
		internal void Draw()
		{
			if (OutroManager.active)
			{
				return;
			}
			mouseInRect = false;
			if (player.prompts.drawActive && !GameState.hideHUD)
			{
				player.prompts.Draw();
			}
			// mult scales 1080p layout numbers to the viewport; at 720 pixels high it is 0.667.
			float width = Game1.Instance.GraphicsDevice.Viewport.Width;
			float height = Game1.Instance.GraphicsDevice.Viewport.Height;
			float mult = height / 1080;
			// HudScale 0 gives 0.8 + 4 * 0.05 = 1.0, HudScale -4 gives 0.8 and HudScale 2 gives
			// 1.1; MenuScale 2 gives a layoutScale of 1.1.
			float hudScale = 0.8f + ((ConfigMgr.HudScale + 4) * 0.05f);
			float layoutScale = 1.0f + ((ConfigMgr.MenuScale) * 0.05f);
			// With the HUD hidden the loop starts at position 5 and skips the five HUD entries;
			// the double boss bar at position 5 is still drawn.
			for (int i = GameState.hideHUD ? HUD_END : 0; i < player.menu.level.Count; i++)
			{
				// Selects the screen column: player ID 1 uses the right third of the safe area
				// (column 2), every other ID the left third (column 0).
				float specificModi = player.ID == 1 ? 2 : 0;
				LevelBase l = player.menu.level[i];
				if (l.alpha > 0)
				{
					if (player.isLocal || l.remotePlayerDraw)
					{
						// True in local co-op mode and for any remote player; this moves centred
						// layouts into the player's own column.
						bool wasInCoopScreen = PlayerMgr.IsLocalCoopMode() ? true : false;
						if (!player.isLocal)
						{
							wasInCoopScreen = true;
						}
						// Zeroing alpha makes this screen draw fully transparent this frame, and
						// Update restarts its fade from 0.
						if (l.cancelDraw)
						{
							l.alpha = 0;
						}
						float postMult = mult;						
						// Fade scale: at alpha 0 the factor is 0.9, and at alpha 0.5 it is 0.9 +
						// 0.05 + 0.07 = 1.02. The screen overshoots slightly, then settles at
						// plain mult once alpha reaches 1.
						if (l.alpha < 1)
						{
							float bounceAmt = 0.07f;
							postMult = mult * (0.9f + l.alpha * 0.1f + ((float)Math.Sin(l.alpha * Math.PI) * bounceAmt));
						}
						Vector2 size = l.screen.GetSize();
						Vector2 loc = new Vector2();
						// critTR is the safe-area inset, 96 by 80 pixels at 1080p. It is divided
						// by the screen's extra scale, so a larger scale shrinks the margin:
						// layoutScale 1.1 gives about 87 by 73.
						Vector2 critTR = new Vector2(96, 80) * mult;
						// HUD entries and the double boss bar take hudScale; their margin shrinks
						// only when hudScale exceeds 1.
						if (i < HUD_END || i == screenIdx[SCREEN_LEVEL_2X_BOSS_HEALTH])
						{
							postMult *= hudScale;
							critTR = new Vector2(96, 80) * mult;
							if (hudScale > 1.0f)
							{
								critTR /= hudScale;
							}
						}
						else if (screenIdx[PlayerMenu.SCREEN_LEVEL_SKILL_TREE] != i)
						{
							// The SCREEN_LEVEL_SKILL_TREE slot takes neither scale. These four
							// screens get a third of the menu scale increase: layoutScale 1.15
							// gives mi = 1 + 0.15 / 3 = 1.05.
							if (screenIdx[SCREEN_LEVEL_JOURNAL_CHOICE] == i 
								|| screenIdx[SCREEN_LEVEL_CHARACTER_CREATOR] == i
								|| screenIdx[SCREEN_LEVEL_CHAR_LIST] == i
								|| screenIdx[SCREEN_RUNE_BOX] == i)
							{
								float mi = 1.0f + (layoutScale - 1.0f) / 3.0f;
								postMult *= mi;
								critTR = new Vector2(96, 80) * mult / mi;
							}
							else
							{
								// Every other menu screen takes the full layoutScale.
								postMult *= layoutScale;
								critTR = new Vector2(96, 80) * mult / layoutScale;
							}
						}
						// critBL and critBR are the top-left and bottom-right corners of the safe
						// area. At 1920x1080 with scale 1 they are (96,80) and (1824,1000),
						// critSize is (1728,920) and oneThird is 576, so column 0 is centred at x
						// 384 and column 2 at x 1536.
						Vector2 critBL = critTR;
						Vector2 critBR = (new Vector2(width, height) - critTR);
						Vector2 critSize = critBR - critBL;
						float oneThird = critSize.X / 3;
						// Each flag sets either X or Y of loc. Flags apply in list order, so a
						// later flag on the same axis overrides an earlier one, and an axis that
						// no flag sets stays 0.
						for (int j = 0; j < l.screen.uiFlag.Count; j++)
						{
							switch (l.screen.uiFlag[j])
							{
								// Debuff row: only LevelDebuff screens may carry flag 13, or the
								// cast throws. Icons start four 60-unit steps left of the column
								// centre and move one step right per rowIdx, so rowIdx 4 sits
								// centred.
								case 13:
									loc.X = critBL.X + oneThird * specificModi + oneThird / 2 - (size.X * postMult) * 0.5f;
									LevelDebuff ld = (LevelDebuff)l;
										float xOffStep = 60;
										loc.X -= postMult * xOffStep * 4f;
										loc.X += ld.rowIdx * postMult * xOffStep;
									break;
								// Flag 12 pins the screen to the safe area's left edge, or
								// right-aligns it to the right edge for player ID 1.
								case 12:
									loc.X = (specificModi < 1) ? critBL.X : (critBR.X - size.X * postMult);
									break;
								case 11:
									loc.X = width * 0.5f - (size.X * postMult) * 0.5f;
									break;
								// Flag 0 centres on the viewport, but in co-op outside the intro
								// it centres in the player's column and is then pushed back inside
								// the safe area on either side.
								case 0:
									loc.X = width * 0.5f - (size.X * postMult) * 0.5f;
									if (wasInCoopScreen && !IntroManager.active)
									{
										loc.X = critBL.X + oneThird * specificModi + oneThird / 2 - (size.X * postMult) * 0.5f;
										if (loc.X < critBL.X)
										{
											loc.X += critBL.X - loc.X;
										}
										if (loc.X + (size.X * postMult) > critBR.X)
										{
											loc.X -= (loc.X + (size.X * postMult)) - critBR.X;
										}
									}
									break;
								// Flag 8 starts at 60% of the width, or at the column centre in
								// co-op, and is clamped only against the right edge.
								case 8:
									loc.X = width * 0.6f;
									if (wasInCoopScreen && !IntroManager.active)
									{
										loc.X = critBL.X + oneThird * specificModi + oneThird / 2 - (size.X * postMult) * 0.5f;
									}
									if (loc.X + (size.X * postMult) > critBR.X)
									{
										loc.X -= (loc.X + (size.X * postMult)) - critBR.X;
									}
									break;
								// Flag 7 puts the bottom edge at 40% of the height.
								case 7:
									loc.Y = height * 0.4f - size.Y * postMult;
									break;
								// Flag 1 aligns to the left edge of the player's column.
								case 1:
									loc.X = critBL.X + oneThird * specificModi;
									break;
								case 2:
									loc.Y = critBL.Y;
									break;
								// Flag 3 sits 10% of the safe height below its top.
								case 3:
									loc.Y = critBL.Y + critSize.Y * 0.1f;
									break;
								// Flag 4 aligns the bottom edge with the safe area's bottom.
								case 4:
									loc.Y = critBR.Y - size.Y * postMult;
									break;
								// Flag 10 centres vertically on 75% of the height.
								case 10:
									loc.Y = height * 0.75f - size.Y * 0.5f * postMult;
									break;
								// Flag 5 does flag 0's column centring and clamping without the
								// co-op condition.
								case 5:
									loc.X = critBL.X + oneThird * specificModi + oneThird / 2 - (size.X * postMult) * 0.5f;
									if (loc.X < critBL.X)
									{
										loc.X += critBL.X - loc.X;
									}
									if (loc.X + (size.X * postMult) > critBR.X)
									{
										loc.X -= (loc.X + (size.X * postMult)) - critBR.X;
									}
									break;
								case 6:									
									loc.Y = height * 0.5f - size.Y * postMult * 0.5f;
									break;
								// Flag 16 is vertical centring moved 105 pixels (at 1080p) down.
								case 16:
									loc.Y = height * 0.5f - size.Y * postMult * 0.5f + mult * 105f;
									break;
								// Flag 15 follows the character: ScrollManager converts its world
								// position, which is rescaled from ScrollManager.screenSize to the
								// viewport and then centred horizontally; Y stays at the
								// character's screen height.
								case 15:
									Vector2 screenSize = new Vector2(Game1.Instance.GraphicsDevice.Viewport.Width, Game1.Instance.GraphicsDevice.Viewport.Height);									
									Vector2 screenLoc = ScrollManager.GetScreenLoc(player.GetCharacter().loc, 0);
									loc.X = screenLoc.X * screenSize.X / ScrollManager.screenSize.X;
									loc.Y = screenLoc.Y * screenSize.Y / ScrollManager.screenSize.Y;
									loc.X -= (size.X * postMult) * 0.5f;
									break;
							}
						}
						float realAlpha = l.alpha;
						// frozenFrame runs from 0 to 1 in Update, so a fully frozen screen draws
						// at its alpha minus 0.4 and 5 pixels higher.
						if (l.frozen)
						{
							realAlpha -= l.frozenFrame * 0.4f;
							loc.Y -= l.frozenFrame * 5.0f;
						}
						// Publishes the last described loot definition's entries into
						// Text.lootDefIdx before the screens draw. The local co-op player writes
						// from slot 10, so the two players' entries do not overwrite each other.
						if (player.equipment.lastDescribedLootDef >= 0 && player.equipment.lastDescribedLootDef < LootCatalog.lootDef.Count)
						{
							LootDef lootDefGlobal = LootCatalog.lootDef[player.equipment.lastDescribedLootDef];
							int lastDescMod = 0;
							if (player.IsLocalCoopPlayer())
							{
								lastDescMod = 10;
							}
							// Type 1 clears three slots to -1, then copies each magicIdx entry
							// above -1 into the slot with the same index (k always equals j).
							if (lootDefGlobal.type == 1)
							{
								for (int j = 0; j < 3; j++)
								{
									Text.lootDefIdx[lastDescMod + j] = -1;
								}
								for (int j = 0; j < 3; j++)
								{
									int k = 0;
									if (j == 1)
									{
										k = 1;
									}
									if (j == 2)
									{
										k = 2;
									}
									if (lootDefGlobal.magicIdx[k] > -1)
									{
										Text.lootDefIdx[lastDescMod + j] = lootDefGlobal.magicIdx[k];
									}
								}
							}
							else if (lootDefGlobal.type == 3)
							{
								// Type 3 writes replenishIdx into the first slot only and leaves
								// the other slots as they were.
								if (lootDefGlobal.replenishIdx > -1)
								{
									Text.lootDefIdx[lastDescMod] = lootDefGlobal.replenishIdx;
								}
							}
						}
						// A screen carrying flag 14 gets a half-alpha black backing, scaled by its
						// size over 96 and by postMult, drawn before the screen itself.
						if (l.screen.uiFlag.Contains(PlayerMenu.SCREEN_LEVEL_UPGRADES))
						{
                            SpriteTools.sprite.Draw(UIRender.interfaceTex, loc, new Common.Rectangle(4 * 64, 7 * 64, 128, 128),
								new Common.Color(0, 0, 0, realAlpha * 0.5f), 0.0f, new Vector2(16, 16), new Vector2(size.X / 96, size.Y / 96) * postMult, SpriteEffects.None, 0);
						}
						// The screen frame draws first, then the level's own content on top.
						l.screen.Draw(UIRender.interfaceTex, loc, postMult, realAlpha);						
						l.Draw();
					}
				}
			}			
			// Mouse drawing runs once, after every screen of this menu has drawn.
			MouseMgr.Draw(player);
			MouseMgr.EndDraw();
		}

		/// <summary>
		/// Draws the co-op marker only in game state 1, and not during the outro, the arena or
		/// intro phases below 2. When the character is on screen it draws a marker above the
		/// smoothed markerDrawLoc; otherwise it draws an arrow at the screen edge pointing at the
		/// character.
		/// </summary>
		public void DrawCoopMarker(float scale)
		{
			if (GameState.state != 1)
			{
				return;
			}
			if (IntroManager.active && IntroManager.phase < 2)
			{
				return;
			}
			if (ArenaStateMgr.active)
			{
				return;
			}
			if (OutroManager.active)
			{
				return;
			}
			// True when this player is not the main player; that picks the reddish tint, and the
			// main player gets the bluish one.
			bool primary = player == PlayerMgr.GetMainPlayer() ? false : true;
			float width = Game1.Instance.GraphicsDevice.Viewport.Width;
			float height = Game1.Instance.GraphicsDevice.Viewport.Height;
			Vector2 size = new Vector2(width, height);
			Character c = player.GetCharacter();
			// The character position 70 units up, converted by ScrollManager and scaled by height
			// over ScrollManager.screenSize.Y on both axes.
			Vector2 screenLoc = height / ScrollManager.screenSize.Y * ScrollManager.GetScreenLoc(c.loc + new Vector2(0, -70), 0);
			// Inset of 120 pixels at 1080p; a point inside this margin counts as off screen.
			float r = 120f * (height / 1080f);
			float left = r;
			float right = width - r;
			float up = r;
			float down = height - r;
			if (screenLoc.X > right || screenLoc.X < left ||
				screenLoc.Y > down || screenLoc.Y < up)
			{
				// angle is measured against the viewport centre, and d is shrunk as a whole vector
				// so the arrow keeps its direction while staying inside the inset. At 1920x1080,
				// maxWidth is 840 and maxHeight 420, so d = (1680, 210) becomes (840, 105).
				float angle = Trig.GetAngle(screenLoc, size * 0.5f);				
				Vector2 d = screenLoc - size * 0.5f;
				float maxWidth = width * 0.5f - r;
				float maxHeight = height * 0.5f - r;
				if (d.X > maxWidth)
				{
					d *= maxWidth / d.X;
				}
				if (d.X < -maxWidth)
				{
					d *= -maxWidth / d.X;
				}
				if (d.Y > maxHeight)
				{
					d *= maxHeight / d.Y;
				}
				if (d.Y < -maxHeight)
				{
					d *= -maxHeight / d.Y;
				}
                SpriteTools.sprite.Draw(UIRender.interfaceTex, size * 0.5f + d, new Rectangle(2 * 64, 8 * 64, 64, 64), primary ? new Color(1f, 0.5f, 0.4f, 1f) : new Color(0.4f, 0.5f, 1f, 1f),
					angle, new Vector2(32, 32), height / 1080f * 0.75f, SpriteEffects.None, 0);
				// A character with dyingFrame above 0 gets a small black icon beside the arrow,
				// offset by a vector that turns with the arrow angle.
				if (player.GetCharacter().dyingFrame > 0)
				{
                    SpriteTools.sprite.Draw(UIRender.interfaceTex, size * 0.5f + d - new Vector2(8.5f + 6.5f * (float)Math.Cos(angle + Math.PI), 6 + 4 * (float)Math.Sin(angle + Math.PI)),
						UIRender.GetIconRect(PlayerMenu.SCREEN_LEVEL_IDOL_MAIN), new Color(0, 0, 0, 1f),
						0, new Vector2(32, 32), height / 1080f * 0.25f, SpriteEffects.None, 0);
				}
			} else
			{
                // On-screen marker 140 units above the smoothed markerDrawLoc, anchored at its
                // bottom centre by the (64, 128) origin; the scale comes from the caller.
                SpriteTools.sprite.Draw(UIRender.interfaceTex, height / ScrollManager.screenSize.Y * ScrollManager.GetScreenLoc(player.markerDrawLoc + new Vector2(0, -140), 0), new Rectangle(1792, 834, 128, 126), primary ? new Color(1f, 0.5f, 0.4f, 1f) : new Color(0.4f, 0.5f, 1f, 1f),
					0.0f, new Vector2(64, 128), scale * 0.6f, SpriteEffects.None, 0);
				if (player.GetCharacter().dyingFrame > 0)
				{
                    SpriteTools.sprite.Draw(UIRender.interfaceTex, 
						height / ScrollManager.screenSize.Y * ScrollManager.GetScreenLoc(player.markerDrawLoc + new Vector2(0, -140) - new Vector2(10, 42), 0), UIRender.GetIconRect(PlayerMenu.SCREEN_LEVEL_IDOL_MAIN), new Color(0, 0, 0, 1f),
						0, new Vector2(32, 32), height / 1080f * 0.25f, SpriteEffects.None, 0);
				}
			}
		}

		/// <summary>
		/// Deactivates every active screen, HUD entries included.
		/// </summary>
		public void CloseAll()
		{
			for (int i = 0; i < level.Count; i++)
			{
				if (level[i].IsActive())
				{
					level[i].Deactivate();
				}			
			}
		}

		/// <summary>
		/// Besides the notification screen, the double boss bar at position 5 is also skipped, and
		/// positions below 4 (currency, health bars, pickup, interact) are never touched.
		/// </summary>
		public void CloseAllNonHud(bool closeBossHealth)
		{
			int lockScreen = screenIdx[SCREEN_LEVEL_NOTIFICATION];
			// closeBossHealth true starts at slot 4 and false at slot 5. The notification screen
			// is always left open.
			int start = HUD_END - (closeBossHealth ? 1 : 0);
			for (int i = start; i < level.Count; i++)
			{
				if (level[i].IsActive() && i != lockScreen && i != screenIdx[PlayerMenu.SCREEN_LEVEL_2X_BOSS_HEALTH])
				{
					level[i].Deactivate();
				}
			}
		}

		/// <summary>
		/// Closes non-HUD screens for the main player and, in local co-op, for the second local
		/// player, passing false so boss bars stay open.
		/// </summary>
		public static void CloseAllNonHudBothPlayers()
		{
			PlayerMgr.GetMainPlayer().menu.CloseAllNonHud(false);
			if (PlayerMgr.IsLocalCoopMode())
			{
				PlayerMgr.GetLocalCoopPlayer().menu.CloseAllNonHud(false);
			}
		}

		/// <summary>
		/// The game menu and loadout state is sampled before the screens update, so a menu closed
		/// during this Update is caught at the end.
		/// </summary>
		public void Update(float frameTime, Character character)
		{
			bool gmOpen = player.menu.GetLevelByScreen(SCREEN_LEVEL_GAME_MENU).IsActive() || player.menu.GetLevelByScreen(SCREEN_LOADOUT).IsActive();
			bool bossSplashOpen = GameSessionMgr.gameSession.bossSplash.active;
			// Writes list position 0 directly, which is the currency slot only because the
			// currency screen is added first. Once the colosseum ends, the currency screen goes
			// back in; the kills screen is then out of the list and is neither updated nor drawn.
			if (ColosseumMgr.IsActive)
			{
				level[SCREEN_CURRENCY] = levelColosseumKills;
				if (!levelColosseumKills.IsActive())
				{					
					levelColosseumKills.Activate();
				}
			} else
			{
				level[SCREEN_CURRENCY] = levelCurrency;
			}
			for (int j = 0; j < level.Count; j++)
			{
				// During a boss splash every screen fades out and none update, even active ones.
				if (level[j].IsActive() && !bossSplashOpen)
				{
					// Alpha moves 10 per unit of frameTime, so a full fade in or out takes
					// frameTime adding up to 0.1.
					level[j].alpha += frameTime * 10;
					if (level[j].alpha > 1.0f)
					{
						level[j].alpha = 1.0f;
					}
					// Only unfrozen screens of a local player run Update. A frozen screen, or a
					// remote player's screen, ramps frozenFrame toward 1 instead, and frozenFrame
					// ramps back to 0 once updates resume.
					if (!level[j].frozen && player.isLocal)
					{
						if (level[j].queueScrollUp)
						{
							player.keys.keyDown = true;
						}
						if (level[j].queueScrollDown)
						{
							player.keys.keyUp = true;
						}
						level[j].Update(character, frameTime);
						if (level[j].frozenFrame > 0.0f)
						{
							level[j].frozenFrame -= frameTime * 10;
							if (level[j].frozenFrame < 0.0f)
							{
								level[j].frozenFrame = 0.0f;
							}
						}
					} else
					{
						if (level[j].frozenFrame < 1.0f)
						{
							level[j].frozenFrame += frameTime * 10;
							if (level[j].frozenFrame > 1.0f)
							{
								level[j].frozenFrame = 1.0f;
							}
						}
					}
				} else
				{
					level[j].alpha -= frameTime * 10;
					if (level[j].alpha < 0.0f)
					{
						level[j].alpha = 0.0f;
					}
				}
				// Queued mouse input is cleared for every screen each frame, updated or not, so a
				// queued click counts for one Update only.
				level[j].queueClick = false;
				level[j].queueRightClick = false;
				level[j].queueScrollUp = false;
				level[j].queueScrollDown = false;
			}
			// If the game menu or loadout was open at the start and both are now closed, this
			// character is pulled to the co-op partner unless invaders are present.
			if (gmOpen)
			{
				if (!player.menu.GetLevelByScreen(SCREEN_LEVEL_GAME_MENU).IsActive() &&
					!player.menu.GetLevelByScreen(SCREEN_LOADOUT).IsActive() &&
					!NetworkMgr.Instance.HasInvaders())
				{
					MoveMeToCoopPlayer();
				}
			}
		}

		/// <summary>
		/// In local co-op, teleports this player's character onto the other local character. That
		/// needs both to be alive, and either on different collision layers (sampled 4 units above
		/// the feet) or more than 1000 units apart (squared 1000000).
		/// </summary>
		public void MoveMeToCoopPlayer()
		{
			if (PlayerMgr.IsLocalCoopMode())
			{
				Character me = player.GetCharacter();
				Character other = null;
				if (PlayerMgr.GetMainPlayer().ID == player.ID)
				{
					other = PlayerMgr.GetLocalCoopPlayer().GetCharacter();
				} else
				{
					other = PlayerMgr.GetMainPlayer().GetCharacter();
				}
				if (other != null)
				{
					if (other.dyingFrame <= 0 && me.dyingFrame <= 0)
					{
						if (CharCols.GetLayer(me.loc + new Vector2(0, -4)) != CharCols.GetLayer(other.loc + new Vector2(0, -4)) ||
							(me.loc - other.loc).LengthSquared() > 1000000)
						{
							me.loc = other.loc;
							// Lands on the ground under the partner's position; a character in any
							// state other than 0 is reset to 0 and plays the land animation.
							me.loc.Y = CharCols.GetGround(me.loc);
							if (me.state != 0)
							{
								me.state = 0;
								me.anim.SetAnim("land", false, true);
							}
							// The partner's zipline is copied when it is in state 5; otherwise
							// this character's zipline is switched off.
							if (other.state == 5)
							{
								me.zipline.SetFromOther(other);
							} else
							{
								me.zipline.active = false;
							}
							// The warp starts and ends at the new location, with warpPoint and
							// warpFrame 0.5 and a duration of 1.
							me.warp.active = true;
							me.warp.warpDest = me.loc;
							me.warp.warpOrig = me.loc;
							me.warp.warpPoint = 0.5f;
							me.warp.warpDuration = 1f;
							me.warp.warpFrame = 0.5f;
						}
					}
				}
			}
		}

		/// <summary>
		/// Smooths the marker toward the character's draw centre: beyond sqrt(100000), about 316
		/// units, it snaps there, otherwise it closes frameTime * 20 of the gap, e.g. 0.32 of it at
		/// frameTime 0.016.
		/// </summary>
		public void UpdateCoopMarker(float frameTime, Character character)
		{
			if ((character.draw.drawCenter - player.markerDrawLoc).LengthSquared() > 100000)
			{
				player.markerDrawLoc = character.draw.drawCenter;
			} else
			{
				player.markerDrawLoc += (character.draw.drawCenter - player.markerDrawLoc) * frameTime * 20.0f;
			}
		}
	}
}
