/*
 * Enhancement menu for gear. CreateList filters inventory by the selected category into invItem.
 * UpdateSelected shows the selected item's description and stat preview at its next upgrade, plus
 * the material needed and owned. UpdateKeys moves the cursor across the category bar and the item
 * list and flips description pages. On accept with enough material, it freezes this level and
 * opens the confirm level on screen 22 for the chosen inventory slot. GetMatCount, GetLootTier and
 * GetLootStr are static, so the confirm level derives the same material and count.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Seltenix.UIFormat;

using Chronicler.dialog;
using LootHero.loot;

using ProjectMage.character;
using ProjectMage.hud;

namespace ProjectMage.player.menu.levels
{
	public class LevelEnhance : LevelBase
	{
		/// <summary>
		/// DATA_IDX_ITEM_LIST is read through GetIntData as the item list's row width and drives
		/// its scrolling. DATA_IDX_NOGO and DATA_IDX_CRAFT_TEXT are slots in blockText, and
		/// DATA_IDX_VALUES is the slot for the upgraded stat preview.
		/// </summary>
		public const int DATA_IDX_VALUES = 1;
		public const int DATA_IDX_ITEM_LIST = 2;
		public const int DATA_IDX_NOGO = 3;
		public const int DATA_IDX_CRAFT_TEXT = 4;

		/// <summary>
		/// Component positions on the screen, looked up by name in the constructor; they are
		/// compared against selComponentIdx entries to see where the cursor is.
		/// </summary>
		public int textBoxComponentIdx = 0;
		public int itemListComponentIdx = 0;
		public int categoryComponentIdx = 0;

		/// <summary>
		/// Category values match the category bar's columns, since accepting on the bar copies selX
		/// straight into selCategory.
		/// </summary>
		public const int CATEGORY_HELM = 0;
		public const int CATEGORY_ARMOR = 1;
		public const int CATEGORY_GLOVES = 2;
		public const int CATEGORY_BOOTS = 3;
		public const int CATEGORY_WEAPONS = 4;
		public const int CATEGORY_RANGED = 5;
		public const int MAX_CATEGORIES = 6;

		/// <summary>
		/// Last column used in the category bar and in the item list, restored when up or down
		/// moves the cursor between the two.
		/// </summary>
		int lastSelCat = 0, lastSelItemX = 0;

		public LevelEnhance(String strScreen, Player player)
		{
			Init(strScreen, player);

			textBoxComponentIdx = GetComponentIdx("Description");
			itemListComponentIdx = GetComponentIdx("Item List");
			categoryComponentIdx = GetComponentIdx("Category");

			// Six icons, one per category; their count sets where the category keys wrap around.
			icons = new List<int>();
			icons.Add(0);
			icons.Add(1);
			icons.Add(2);
			icons.Add(3);
			icons.Add(4);
			icons.Add(6);
		}

		override public void Activate()
		{

			// Every activation starts on the first category.
			selCategory = 0;
			base.Activate();

		}

		/// <summary>
		/// Material units needed to go from the given upgrade level to the next, e.g. 3 at level 2,
		/// 2 at level 4, and 1 for any unlisted level.
		/// </summary>
		public static int GetMatCount(int upgrade)
		{
			switch (upgrade)
			{
				case 0: case 3: case 5: case 7: case 9:
					return 1;
				case 1: case 4: case 6: case 8:
					return 2;
				case 2:
					return 3;
				default: return 1;
			}
		}

		/// <summary>
		/// Groups upgrade levels 0–2, 3–4, 5–6, 7–8 and 9 into tiers 0 to 4; other levels fall back
		/// to tier 0.
		/// </summary>
		public static int GetLootTier(int upgrade)
		{
			switch (upgrade)
			{
				case 0: case 1: case 2:
					return 0;
				case 3: case 4:
					return 1;
				case 5: case 6:
					return 2;
				case 7: case 8:
					return 3;
				case 9:
					return 4;
				default:
					return 0;
			}
		}

		/// <summary>
		/// Builds the catalog name of the enhancement material as "gear_" + element + tier number.
		/// Item types 0 to 2 scan the item's flags, and each matching flag overwrites resMatType,
		/// so the last matching flag wins. Paired entries alternate element by upgrade parity.
		/// Types outside 0–2, or items with no matching flag, stay "phys". Example: a type 0 item
		/// with flag 8 at upgrade 3 has odd parity, so it gets type 7, which is "fire", and tier 1,
		/// giving "gear_fire2".
		/// </summary>
		public static string GetLootStr(LootDef lDef, int upgrade)
		{
			string baseStr = "gear_";
			string resType = "phys";
			int tier = GetLootTier(upgrade);
			int resMatType = 6;
			// Upgrade parity: 0 on even levels, 1 on odd, selecting the first or second element of
			// each paired flag.
			int resMatDivitor = (upgrade % 2);
			switch (lDef.type)
			{
				case 0:
					foreach (int i in lDef.flags)
					{
						switch (i)
						{
							case 6:
								resMatType = 7;
								break;
							case 10:
								resMatType = 6;
								break;
							case 19:
								resMatType = 8;
								break;
							case 9:
								resMatType = 9;
								break;
							case 21:
								resMatType = 10;
								break;
							case 26:
								resMatType = 11;
								break;
							case 8:
								resMatType = resMatDivitor == 0 ? 10 : 7;
								break;
							case 15:
								resMatType = resMatDivitor == 0 ? 7 : 11;
								break;
							case 16:
								resMatType = resMatDivitor == 0 ? 7 : 9;
								break;
							case 7:
								resMatType = resMatDivitor == 0 ? 8 : 11;
								break;
							case 20:
								resMatType = resMatDivitor == 0 ? 6 : 10;
								break;
							case 22:
								resMatType = resMatDivitor == 0 ? 10 : 8;
								break;
							case 23:
								resMatType = resMatDivitor == 0 ? 11 : 9;
								break;
							case 25:
								resMatType = resMatDivitor == 0 ? 9 : 10;
								break;
							case 12:
								resMatType = resMatDivitor == 0 ? 6 : 8;
								break;
							case 17:
								resMatType = resMatDivitor == 0 ? 11 : 10;
								break;
							case 11:
								resMatType = resMatDivitor == 0 ? 6 : 7;
								break;
							case 14:
								resMatType = resMatDivitor == 0 ? 9 : 6;
								break;
							case 24:
								resMatType = resMatDivitor == 0 ? 11 : 6;
								break;
							case 13:
								resMatType = resMatDivitor == 0 ? 8 : 9;
								break;
							case 18:
								resMatType = resMatDivitor == 0 ? 7 : 8;
								break;
						}
					}
					break;
				case 1:
					foreach (int i in lDef.flags)
					{
						switch (i)
						{
							case 0: case 37:
								resMatType = 7;
								break;
							case 4: case 40:
								resMatType = 6;
								break;
							case 13: case 38:
								resMatType = 8;
								break;
							case 3: case 42:
								resMatType = 9;
								break;
							case 15: case 34: case 39: case 55:
								resMatType = 10;
								break;
							case 20: case 35: case 41: case 54:
								resMatType = 11;
								break;
							case 2: case 30:
								resMatType = resMatDivitor == 0 ? 10 : 7;
								break;
							case 9:
								resMatType = resMatDivitor == 0 ? 7 : 11;
								break;
							case 10:
								resMatType = resMatDivitor == 0 ? 7 : 9;
								break;
							case 1:
								resMatType = resMatDivitor == 0 ? 8 : 11;
								break;
							case 14:
								resMatType = resMatDivitor == 0 ? 6 : 10;
								break;
							case 16: case 32: case 33:
								resMatType = resMatDivitor == 0 ? 10 : 8;
								break;
							case 17: case 36:
								resMatType = resMatDivitor == 0 ? 11 : 9;
								break;
							case 19:
								resMatType = resMatDivitor == 0 ? 9 : 10;
								break;
							case 6:
								resMatType = resMatDivitor == 0 ? 6 : 8;
								break;
							case 11: case 28:
								resMatType = resMatDivitor == 0 ? 11 : 10;
								break;
							case 5:
								resMatType = resMatDivitor == 0 ? 6 : 7;
								break;
							case 8:
								resMatType = resMatDivitor == 0 ? 9 : 6;
								break;
							case 18:
								resMatType = resMatDivitor == 0 ? 11 : 6;
								break;
							case 7:
								resMatType = resMatDivitor == 0 ? 8 : 9;
								break;
							case 12:
								resMatType = resMatDivitor == 0 ? 7 : 8;
								break;
						}
					}
					break;
				case 2:
					foreach (int i in lDef.flags)
					{
						switch (i)
						{
							case 0:
								resMatType = 7;
								break;
							case 4:
								resMatType = 6;
								break;
							case 13:
								resMatType = 8;
								break;
							case 3:
								resMatType = 9;
								break;
							case 15:
								resMatType = 10;
								break;
							case 20:
								resMatType = 11;
								break;
							case 2:
								resMatType = resMatDivitor == 0 ? 10 : 7;
								break;
							case 9:
								resMatType = resMatDivitor == 0 ? 7 : 11;
								break;
							case 10:
								resMatType = resMatDivitor == 0 ? 7 : 9;
								break;
							case 1:
								resMatType = resMatDivitor == 0 ? 8 : 11;
								break;
							case 14:
								resMatType = resMatDivitor == 0 ? 6 : 10;
								break;
							case 16:
								resMatType = resMatDivitor == 0 ? 10 : 8;
								break;
							case 17:
								resMatType = resMatDivitor == 0 ? 11 : 9;
								break;
							case 19:
								resMatType = resMatDivitor == 0 ? 9 : 10;
								break;
							case 6:
								resMatType = resMatDivitor == 0 ? 6 : 8;
								break;
							case 11:
								resMatType = resMatDivitor == 0 ? 11 : 10;
								break;
							case 5:
								resMatType = resMatDivitor == 0 ? 6 : 7;
								break;
							case 8:
								resMatType = resMatDivitor == 0 ? 9 : 6;
								break;
							case 18:
								resMatType = resMatDivitor == 0 ? 11 : 6;
								break;
							case 7:
								resMatType = resMatDivitor == 0 ? 8 : 9;
								break;
							case 12:
								resMatType = resMatDivitor == 0 ? 7 : 8;
								break;
						}
					}
					break;
			}
			// Type 6 and any other unmapped value keep the "phys" default.
			switch (resMatType)
			{
				case 7:
					resType = "fire";
					break;
				case 8:
					resType = "cold";
					break;
				case 9:
					resType = "poison";
					break;
				case 10:
					resType = "light";
					break;
				case 11:
					resType = "dark";
					break;
			}

			// Tier plus one, so names run from 1 to 5.
			return baseStr + resType + (tier + 1);
		}

		/// <summary>
		/// Rebuilds the item list for selCategory and resets the page. Stats are reset and
		/// recomputed first, so later previews start from the unmodified player.
		/// </summary>
		public void CreateList()
		{
			page = 0;

			// Reset Player for proper character stat simulation
			player.upgrades.Reset(false);
			SetPlayerValues(1);
			UpdatePlayerValues(1, false);

			// lootItem is emptied here and refilled by UpdateSelected; the accept handler relies
			// on that refill because it requires lootItem to be non-empty.
			lootItem = new List<int>();
			invItem = new List<int>();
			lootCount = new List<int>();
			invCount = new List<int>();

			if (blockText == null)
				blockText = new List<StringBuilder[]>();
			// Makes sure every blockText slot up to the craft text exists. The no-items message is
			// cleared so it only reappears when this category turns out empty.
			while (blockText.Count <= DATA_IDX_CRAFT_TEXT)
				blockText.Add(null);
			blockText[DATA_IDX_NOGO] = null;
			for (int i = 0; i < player.equipment.invItem.Count; i++)
			{
				PlayerItem pItem = player.equipment.invItem[i];
				// Skips empty slots, items without loot, empty stacks and stockpiled items.
				if (pItem != null && pItem.lootIdx > -1 && pItem.count > 0 && !pItem.stockPiled)
				{
					LootDef lDef = LootCatalog.lootDef[pItem.lootIdx];
					if (lDef.type >= 0 && lDef.type <= 2)
					{
						// Weapons of subType 12 and items already at upgrade 10 or higher are
						// never listed; the confirm level raises its max-upgrade flag at 10.
						if (lDef.type == 1 && lDef.subType == 12)
							continue;
						if (pItem.upgrade >= 10)
							continue;
						bool allowed = false;
						switch (selCategory)
						{
							case CATEGORY_HELM:
								if (lDef.type == 0 && lDef.subType == 0)
									allowed = true;
								break;
							case CATEGORY_ARMOR:
								if (lDef.type == 0 && lDef.subType == 1)
									allowed = true;
								break;
							case CATEGORY_GLOVES:
								if (lDef.type == 0 && lDef.subType == 2)
									allowed = true;
								break;
							case CATEGORY_BOOTS:
								if (lDef.type == 0 && lDef.subType == 3)
									allowed = true;
								break;
							case CATEGORY_WEAPONS:
								if (lDef.type == 1)
									allowed = true;
								break;
							case CATEGORY_RANGED:
								if (lDef.type == 2)
									allowed = true;
								break;
						}
						// invItem holds inventory slot indices, not loot indices, with invCount as
						// a parallel list of stack sizes.
						if (allowed)
						{
							invItem.Add(i);
							invCount.Add(pItem.count);
						}
					}
				}
			}

			// Empty category: clears the title and material text and shows a wrapped localized
			// message instead.
			if (invItem.Count <= 0)
			{
				if (text == null)
					text = new List<StringBuilder>();
				if (text.Count < 1)
					text.Add(null);
				text[0] = null;
				blockText[DATA_IDX_CRAFT_TEXT] = null;

				int charsPerLine = screen.uiComponent[textBoxComponentIdx].GetCharsPerLine();
				blockText[DATA_IDX_NOGO] = WordWrap.Wrap(player, LocStrings.GetLocStr(839), charsPerLine, 2);
			}

			UpdateSelected();
		}

		internal override int GetTipType()
		{
			return 14;
		}

		public override void Update(Character character, float frameTime)
		{
			// Input is only handled while selComponent points at a valid entry in selComponentIdx.
			if (selComponent < selComponentIdx.Count)
			{
				UIComponent uiComponent = screen.uiComponent[selComponentIdx[selComponent]];
				UpdateKeys(uiComponent, character, frameTime);
			}
		}

		private void UpdateKeys(UIComponent uiComponent, Character character, float frameTime)
		{
			// Snapshot of the cursor, compared at the end to decide which sound to play and
			// whether to refresh the text.
			int oldSelComponent = selComponent;
			int oldSelCategory = selCategory;
			int oldSelX = selX;
			int oldSelY = selY;

			if (selComponentIdx[selComponent] == categoryComponentIdx)
				lastSelCat = selX;

			if (selComponentIdx[selComponent] == itemListComponentIdx)
			{
				lastSelItemX = selX;
				lastItemSelX = selX;
				lastItemSelY = selY;
			}

			// Only do page flipping if we have page flips to find
			if (totalPages > 0)
			{
				if (player.keys.keyPageRight || player.keys.keyPageLeft)
				{
					// Wraps backwards, e.g. with 3 pages, page 0 goes to 2; with one page, both
					// directions stay on page 0.
					if (player.keys.keyPageLeft)
						page = (page + (totalPages - 1)) % totalPages;
					if (player.keys.keyPageRight)
						page = (page + (1 % totalPages)) % totalPages;

					PlaySelect();
					UpdateSelected();
				}
			}

			if (icons != null && icons.Count > 0)
			{
				if (player.keys.keyCatRight)
				{
					PlaySelect();
					// Changing category resets the item cursor if it was in the list, since the
					// old position may not exist in the rebuilt list.
					selCategory = (selCategory + 1) % icons.Count;

					if (selComponentIdx[selComponent] == itemListComponentIdx)
					{
						lastItemSelX = selX = 0;
						lastItemSelY = selY = 0;
					}

					CreateList();
				}
				if (player.keys.keyCatLeft)
				{
					PlaySelect();
					selCategory = (selCategory + (icons.Count - 1)) % icons.Count;

					if (selComponentIdx[selComponent] == itemListComponentIdx)
					{
						lastItemSelX = selX = 0;
						lastItemSelY = selY = 0;
					}

					CreateList();
				}
			}

			// Cancel, the X option and accept exclude each other, and cancel wins if several are
			// pressed in the same frame.
			if (player.keys.keyCancel)
			{
				PlayCancel();
				Deactivate();
			}
			else if (player.keys.keyXOption)
			{
				PlaySelect();
				// Toggles the shared info view mode between 0 and 1 and redraws the description in
				// the new mode.
				player.menu.infoViewMode = (player.menu.infoViewMode + 1) % 2;
				UpdateSelected();
			}
			else if (player.keys.keyAccept)
			{
				if (selComponentIdx[selComponent] == categoryComponentIdx)
				{
					PlayAccept();
					selCategory = selX;

					lastItemSelX = 0;
					lastItemSelY = 0;

					CreateList();
				}
				else
				{
					// Flat item index from the grid, e.g. a row width of 5 with selX 2 and selY 1
					// gives 7.
					UIComponent uiComponentItemAndPages = screen.uiComponent[selComponentIdx[0]];
					int itemIdx = selX + (selY * uiComponentItemAndPages.GetIntData(DATA_IDX_ITEM_LIST));

					// The material and owned count are recomputed here so the confirm level only
					// opens when the player really holds enough.
					if (itemIdx > -1 && itemIdx < invItem.Count && invItem[itemIdx] > -1 &&
						lootItem.Count > 0)
					{
						PlayerItem tryPItem = player.equipment.invItem[invItem[itemIdx]];
						int upgrade = tryPItem.upgrade;
						int matCount = GetMatCount(upgrade);
						int lootIdx = LootCatalog.GetLootIdxOrNegative(GetLootStr(LootCatalog.lootDef[tryPItem.lootIdx], upgrade));
						if (lootIdx > -1 && player.equipment.GetItemCount(lootIdx) >= matCount)
						{
							PlayAccept();

							// This level stays frozen until the confirm level clears the flag on
							// cancel or accept. SetItems runs after Activate, so the dialog's
							// lists are filled from the chosen slot.
							LevelEnhanceConfirm levelEnhanceConfirm = (LevelEnhanceConfirm)player.menu.GetLevelByScreen(22);
							frozen = true;
							levelEnhanceConfirm.Activate();
							levelEnhanceConfirm.SetItems(invItem[itemIdx], this);
						}
					}
				}
			}

			// Left and right wrap within the current component's column count.
			if (player.keys.keyRight)
			{
				selX++;
				if (selX >= uiComponent.GetSelXMax())
					selX = 0;
			}

			if (player.keys.keyLeft)
			{
				selX--;
				if (selX < 0)
					selX = uiComponent.GetSelXMax() - 1;
			}

			// Moving down past the last row changes component: from 0 or 2 it toggles to the
			// other, and from any other component it goes to 2. The column is then restored from
			// the remembered value for the new component.
			if (player.keys.keyDown)
			{
				selY++;
				if (selY >= uiComponent.GetSelYMax())
				{
					selY = 0;
					if (selComponent == 0 || selComponent == 2)
						selComponent = 2 - selComponent;
					else
						selComponent = 2;
					uiComponent = screen.uiComponent[selComponentIdx[selComponent]];
					if (selComponentIdx[selComponent] == itemListComponentIdx)
						selX = lastSelItemX;
					else
						selX = lastSelCat;
				}

				// The restored or current column is reset to 0 if the new component has fewer
				// columns.
				if (selX >= uiComponent.GetSelXMax())
					selX = 0;
			}

			// Moving up past the top follows the same component switching as moving down, but
			// lands on the new component's bottom row.
			if (player.keys.keyUp)
			{
				selY--;
				if (selY < 0)
				{
					if (selComponent == 0 || selComponent == 2)
						selComponent = 2 - selComponent;
					else
						selComponent = 2;
					uiComponent = screen.uiComponent[selComponentIdx[selComponent]];
					selY = uiComponent.GetSelYMax() - 1;
					if (selComponentIdx[selComponent] == itemListComponentIdx)
						selX = lastSelItemX;
					else
						selX = lastSelCat;
				}

				if (selX >= uiComponent.GetSelXMax())
					selX = 0;
			}

			UpdateTextBoxScroll(frameTime, textBoxComponentIdx, 0);
			UpdateItemListScroll(frameTime, itemListComponentIdx, DATA_IDX_ITEM_LIST);

			// A cursor move only refreshes the text when it lands in the item list, and the
			// description goes back to its first page.
			if (selX != oldSelX || selY != oldSelY)
			{
				PlaySelect();
				if (selComponentIdx[selComponent] == itemListComponentIdx)
				{
					lastItemSelX = selX;
					lastItemSelY = selY;
					page = 0;
					UpdateSelected();
				}
			}
			else if (selComponent != oldSelComponent)
			{
				PlaySelect();
			}
			else if(mouseHoverChange)
			{
				page = 0;
				if (selComponentIdx[selComponent] == itemListComponentIdx)
				{
					UpdateSelected();
					mouseHoverChange = false;
				}
			}
		}

		/// <summary>
		/// Refreshes the title, description, stat preview and material line for the item at the
		/// last list position. Any exception inside is swallowed, leaving the fields as far as they
		/// were updated.
		/// </summary>
		private void UpdateSelected()
		{
			if (blockText == null)
				blockText = new List<StringBuilder[]>();
			while (blockText.Count < (DATA_IDX_CRAFT_TEXT + 1))
				blockText.Add(null);
			blockText[0] = null;
			if (text == null)
				text = new List<StringBuilder>();
			if (text.Count < 1)
				text.Add(null);

			if (selComponentIdx != null && selComponentIdx.Count > 0 && invItem != null)
			{
				try
				{
					UIComponent uiComponentItemAndPages = screen.uiComponent[selComponentIdx[0]];
					int itemIdx = lastItemSelX + (lastItemSelY * uiComponentItemAndPages.GetIntData(DATA_IDX_ITEM_LIST));

					if (itemIdx > -1 && itemIdx < invItem.Count)
					{
						int idx = invItem[itemIdx];
						PlayerItem pItem = player.equipment.invItem[idx];
						LootDef lDef = LootCatalog.lootDef[pItem.lootIdx];

						totalPages = pItem.GetPageCount(player, lDef);

						text[0] = new StringBuilder(lDef.title[Game1.language]);
						int charsPerLine = screen.uiComponent[textBoxComponentIdx].GetCharsPerLine();
						// The description is built for the next upgrade level and the current
						// page.
						blockText[0] = WordWrap.Wrap(player, pItem.GetItemDesc(player, pItem.upgrade + 1, page), charsPerLine, 2);

						if (player.upgrades.switchItem != null)
						{
							player.upgrades.switchItem = null;
						}
						player.upgrades.switchLootIdx = -1;

						// Baseline values are computed with no switch item, then recomputed with
						// upgrades active and the item temporarily raised one level, which gives
						// the upgraded preview.
						SetPlayerValues(1);
						UpdatePlayerValues(1, false);

						player.upgrades.active = true;
						player.upgrades.level = player.stats.level;

						pItem.upgrade++;

						player.upgrades.switchItem = pItem;

						UpdatePlayerValues(LevelEnhance.DATA_IDX_VALUES, false);

						player.upgrades.active = false;

						// The upgrade is restored before GetMatCount and GetLootStr run, so the
						// material shown is the cost from the item's current level.
						pItem.upgrade--;

						if (blockText[DATA_IDX_CRAFT_TEXT] == null)
							blockText[DATA_IDX_CRAFT_TEXT] = new StringBuilder[2];
						int matCount = GetMatCount(pItem.upgrade);

						while (lootItem.Count < 1)
							lootItem.Add(0);
						lootItem[0] = LootCatalog.GetLootIdxOrNegative(GetLootStr(lDef, pItem.upgrade));

						if (lootItem[0] > -1)
						{
							int lootIdx = lootItem[0];
							LootDef lootDef = LootCatalog.lootDef[lootIdx];
							blockText[DATA_IDX_CRAFT_TEXT][0] = new StringBuilder(lootDef.title[Game1.language]);
							int invCount = player.equipment.GetItemCount(lootIdx);
							// Shows owned/needed between marker characters that differ depending
							// on whether the player has enough, e.g. 2 owned of 3 needed uses the
							// "not enough" pair.
							blockText[DATA_IDX_CRAFT_TEXT][1] = new StringBuilder((invCount >= matCount ? '˪' : 'ˬ').ToString() + invCount + "/" + matCount + (invCount >= matCount ? '˫' : '˭').ToString());
						}
						else
						{
							blockText[DATA_IDX_CRAFT_TEXT][0] = null;
							blockText[DATA_IDX_CRAFT_TEXT][1] = null;
						}
					}
					else
					{
						// With no item at the cursor, the material line is blanked.
						if (blockText[DATA_IDX_CRAFT_TEXT] == null)
							blockText[DATA_IDX_CRAFT_TEXT] = new StringBuilder[2];
						blockText[DATA_IDX_CRAFT_TEXT][0] = null;
						blockText[DATA_IDX_CRAFT_TEXT][1] = null;
					}
				}
				catch
				{
				}
			}
		}
	}
}
