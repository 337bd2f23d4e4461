/*
 * Runs a shop screen in one of two modes. In buy mode it lists goods from a given set of loot
 * names; in sell mode it lists items from the player's inventory. Both are grouped into ten
 * categories. Activate chooses the mode, turns the goods strings into catalog indices in
 * buyLootIdx, picks the first category with goods and calls CreateList. CreateList fills either
 * lootItem/lootCount or invItem/invCount and sets the other pair to null. UpdateSelected checks
 * which pair is non-null to fill the title, description and price texts and to set canAfford.
 * UpdateKeys moves the cursor between components, and on accept freezes this level and opens a
 * confirmation level.
 */
using System;
using System.Collections.Generic;
using Common;
using Seltenix;
using Seltenix.UIFormat;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using ProjectMage.hud;
using LootHero.loot;

namespace ProjectMage.player.menu.levels
{
	public class LevelBuySell : LevelBase
	{
		/// <summary>
		/// Category ids are positions in the icons list built in the constructor and are turned
		/// into loot type filters by GetCategoryItemTypes.
		/// </summary>
		public const int CATEGORY_HELM = 0;
		public const int CATEGORY_ARMOR = 1;
		public const int CATEGORY_GLOVES = 2;
		public const int CATEGORY_BOOTS = 3;
		public const int CATEGORY_WEAPON = 4;
		public const int CATEGORY_RANGED = 5;
		public const int CATEGORY_RINGS_AMULETS_DAGGERS = 6;
		public const int CATEGORY_CONSUMABLES = 7;
		public const int CATEGORY_MATERIAL = 8;
		public const int CATEGORY_KEYS = 9;

		/// <summary>
		/// Category bar column to restore when focus moves back onto the bar from another
		/// component.
		/// </summary>
		int lastSelCat = 0;

		public int categoryBarComponentIdx;
		public int itemListComponentIdx;
		public int textBoxComponentIdx;
		/// <summary>
		/// Item list column to restore when focus moves back onto the list.
		/// </summary>
		int lastSelItemX = 0;

		const int TEXT_DATA_IDX = 0;
		const int INVENTORY_DATA_IDX = 1;
		/// <summary>
		/// Icon written into the price icon component whenever the price is shown in silver.
		/// </summary>
		const int ICON_SILVER = 22;
		const int ICON_TOKENS = 144;
		/// <summary>
		/// Token icon is computed as token image minus LOOTDEF_TOKEN_BASE plus ICON_TOKENS, so
		/// image 320 gives icon 150; images above TOKEN_SUB_MEMORY use image minus TOKEN_SUB_MEMORY
		/// instead.
		/// </summary>
		const int LOOTDEF_TOKEN_BASE = 314;
		const int TOKEN_SUB_MEMORY = 654;
		public const int TOKEN_NAMELESS = 123;
		public const int TOKEN_NAMELESS_ADD = 11;
		public const int TOKEN_SAND = 132;
		public const int TOKEN_SAND_ADD = 12;
		const int UI_FIELD_ICON = 4;
		const int LINE_SIZE = 32;
		const int SCREEN_BUY_SELL_CONFIRM = 33;
		const int SCREEN_BUY_SELL_CONFIRM_COUNT = 63;
		int silverIconComponentIdx = 0;
		/// <summary>
		/// Catalog indices of the goods on offer, or null in sell mode; HasItem and the buy branch
		/// of CreateList read it without a null check, so they must only run in buy mode.
		/// </summary>
		int[] buyLootIdx;
		bool sell = false;
		/// <summary>
		/// Set by UpdateSelected for the highlighted buy entry and checked on accept; an
		/// unaffordable entry only plays the cancel sound.
		/// </summary>
		bool canAfford = false;
		PlayerItem tItem;

		/// <summary>
		/// The ten icon ids are in category order, so icons[CATEGORY_KEYS] is the keys tab;
		/// GetNextCategory wraps over icons.Count.
		/// </summary>
		public LevelBuySell(string strScreen, Player player)
			: base()
		{
			Init(strScreen, player);
			categoryBarComponentIdx = GetComponentIdx("Category Bar");
			itemListComponentIdx = GetComponentIdx("Item List");
			textBoxComponentIdx = GetComponentIdx("Description");

			icons = new List<int>();
			icons.Add(0);
			icons.Add(1);
			icons.Add(2);
			icons.Add(3);
			icons.Add(4);
			icons.Add(6);
			icons.Add(20);
			icons.Add(9);
			icons.Add(18);
			icons.Add(19);

			selCategory = 0;
		}

		/// <summary>
		/// A first entry starting with "sell" switches to sell mode whatever the parameter says.
		/// Any other entry of the form "f:x" offers x only when the player has flag f; entries
		/// without a colon are offered as is.
		/// </summary>
		public void Activate(string[] buy, bool sell = false)
		{
			page = 0;
			if (buy != null && buy.Length >= 1
			&& buy[0].StartsWith("sell"))
			{
				buy = null;
				sell = true;
			}
			this.sell = sell;
			if (buy != null)
			{
				List<string> goodsList = new List<string>();
				foreach (string good in buy)
				{
					if (good.Contains(":"))
					{
						// Only the first two colon-separated parts are used; any further parts are
						// ignored.
						string[] goodidtoken = good.Split(':');
						if (player.flags.HasFlag(goodidtoken[0]))
						{
							goodsList.Add(goodidtoken[1]);
						}
					}
					else
					{
						goodsList.Add(good);
					}
				}
				buyLootIdx = new int[goodsList.Count];
				for (int i=0;i<goodsList.Count;i++)
				{
					buyLootIdx[i] = LootCatalog.GetLootIdx(goodsList[i]);
				}

			}
			else
			{
				buyLootIdx = null;
			}
			// Base activation runs before the component lookup and the icon write that read the
			// screen.
			base.Activate();
			silverIconComponentIdx = GetComponentIdx("Silver Icon");
			if (silverIconComponentIdx > -1)
			{
				screen.uiComponent[silverIconComponentIdx].field[UI_FIELD_ICON].iData = ICON_SILVER;
			}
			// Starting from -1, the first candidate is (−1+1)%10 = 0, so the search begins at the
			// helm tab and moves forward to the first tab that has goods.
			selCategory = GetNextCategory(-1);
			CreateList();
			player.equipment.UpdateHasItemList();
		}

		/// <summary>
		/// Picks a different tip id for selling than for buying.
		/// </summary>
		internal override int GetTipType()
		{
			if (sell)
			{
				return 24;
			}
			else
			{
				return 23;
			}
		}

		/// <summary>
		/// Returns -1 for "no filter". None of the cases sets subType2, so it stays -1 and its
		/// check in the callers always passes. An unknown category leaves type at -1.
		/// </summary>
		void GetCategoryItemTypes(int selCategory, out int type, out int subType, out int subType2)
		{
			type = -1;
			subType = -1;
			subType2 = -1;

			switch (selCategory)
			{
				case CATEGORY_HELM:
					type = 0;
					subType = 0;
					break;
				case CATEGORY_ARMOR:
					type = 0;
					subType = 1;
					break;
				case CATEGORY_BOOTS:
					type = 0;
					subType = 3;
					break;
				case CATEGORY_GLOVES:
					type = 0;
					subType = 2;
					break;
				case CATEGORY_RINGS_AMULETS_DAGGERS:
					type = 6;
					break;
				case CATEGORY_WEAPON:
					type = 1;
					break;
				case CATEGORY_RANGED:
					type = 2;
					break;
				case CATEGORY_MATERIAL:
					type = 4;
					break;
				case CATEGORY_KEYS:
					type = 5;
					break;
				case CATEGORY_CONSUMABLES:
					type = 3;
					break;
			}
		}

		/// <summary>
		/// Tells whether any offered good falls in the category. Only called in buy mode, because
		/// GetNextCategory short-circuits on sell first.
		/// </summary>
		bool HasItem(int selCategory)
		{
			int cType, cSubType, cSubType2;
			GetCategoryItemTypes(selCategory, out cType,out cSubType,out cSubType2);

			for (int i = 0; i < buyLootIdx.Length; i++)
			{
				LootDef lDef = LootCatalog.lootDef[buyLootIdx[i]];
				if (lDef.type == cType)
				{
					if (cSubType == -1 || lDef.subType == cSubType)
					{
						if (cSubType2 == -1 || lDef.subType == cSubType2)
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Steps through categories in a circle, excluding curSel itself. Example with ten icons:
		/// curSel 0 going back gives (0+9)%10 = 9. In sell mode the first step is always taken; in
		/// buy mode empty categories are skipped. If nothing matches, the current selection is
		/// returned, with -1 raised to 0.
		/// </summary>
		int GetNextCategory(int curSel, bool back = false)
		{
			if (icons != null)
			{
				for (int i = 1; i < icons.Count; i++)
				{
					int c = (curSel + (back ? icons.Count-i:i)) % icons.Count;
					if (sell || HasItem(c))
					{
						return c;
					}
				}
				return Math.Min(Math.Max(0, curSel), (icons.Count - 0));
			}
			return 0;
		}

		/// <summary>
		/// Rebuilds the entry list for selCategory and leaves the list for the other mode null,
		/// which UpdateSelected uses to tell the modes apart.
		/// </summary>
		public void CreateList()
		{
			int cType, cSubType, cSubType2;
			GetCategoryItemTypes(selCategory, out cType, out cSubType, out cSubType2);

			if (sell)
			{
				lootItem = null;
				lootCount = null;

				invItem = new List<int>();
				invCount = new List<int>();
				// Entries hold inventory positions rather than loot indices, so the confirmation
				// level and UpdateSelected can reach the exact stack.
				for (int i=0;i<player.equipment.invItem.Count; i++)
				{
					bool add = true;
					for (int eIdx = 0; eIdx < player.equipment.equippedItem.Length; eIdx++)
					{
						if (player.equipment.equippedItem[eIdx] == i)
						{
							add = false;
						}
					}
					// Empty and stockpiled stacks are never offered for sale.
					if ((player.equipment.invItem[i].count <= 0) || (player.equipment.invItem[i].stockPiled))
					{
						add = false;
					}
					if (add)
					{
						PlayerItem pItem = player.equipment.invItem[i];
						// Items with no catalog entry are skipped because the category test needs
						// their LootDef.
						if (pItem.lootIdx > -1)
						{
							LootDef lDef = LootCatalog.lootDef[pItem.lootIdx];
							// Some types are held back by specific fields and flags, and type 5 is
							// never sellable.
							switch (lDef.type)
							{
								case 3:
									if (lDef.lootField[0].bData)
									{
										add = false;
									}
									if (lDef.HasFlag(9)
									|| lDef.HasFlag(25)
									|| lDef.HasFlag(62))
									{
										add = false;
									}

									break;
								case 4:
									if (lDef.HasFlag(4)
									||  lDef.HasFlag(5))
									{
										add = false;
									}
									break;
								case 5:
									add = false;
									break;
							}
							if (add && (lDef.type == cType))
							{
								if ((cSubType == -1) || (lDef.subType == cSubType))
								{
									if ((cSubType2 == -1) || (lDef.subType == cSubType2))
									{
										invItem.Add(i);
										// Stores the whole stack count next to each listed
										// inventory position.
										invCount.Add(pItem.count);
									}
								}
							}
						}
					}
				}
			}
			else
			{
				invItem = null;
				invCount = null;

				lootItem = new List<int>();
				lootCount = new List<int>();
				for (int i = 0; i < buyLootIdx.Length; i++)
				{
					LootDef lDef = LootCatalog.lootDef[buyLootIdx[i]];
					if (lDef.type == cType)
					{
						if (cSubType == -1 || lDef.subType == cSubType)
						{
							if (cSubType2 == -1 || lDef.subType == cSubType2)
							{
								bool add = true;
								// Type-3 goods that meet the same condition as IsCount's non-count
								// case are hidden once the player owns at least one of them by
								// name.
								if (lDef.type == 3)
								{
									if (lDef.lootField[40].bData || lDef.flags.Contains(63) || lDef.flags.Contains(89)|| lDef.flags.Contains(88))
									{
										if (player.equipment.GetItemCount(lDef.name) > 0)
										{
											add = false;
										}
									}
								}
								if (add)
								{
									lootItem.Add(buyLootIdx[i]);
									// Each shop entry is listed with a count of one.
									lootCount.Add(1);
								}
							}
						}
					}
				}
				// Only the buy branch refreshes the details here; in sell mode the caller's later
				// navigation refreshes them.
				UpdateSelected();
			}
		}

		/// <summary>
		/// Closes the shop dialog first when one is active, so leaving the menu also ends the
		/// conversation.
		/// </summary>
		private void ReturnLevel()
		{
			if (player.dialog.active)
			{
				player.dialog.FinishShop();
			}
			Deactivate();
		}

		public override void Update(ProjectMage.character.Character character, float frameTime)
		{
			if (selComponent < selComponentIdx.Count)
			{
				UIComponent uiComponent = screen.uiComponent[selComponentIdx[selComponent]];
				UpdateKeys(uiComponent, frameTime);
			}
		}

		/// <summary>
		/// Decides which confirmation screen opens. Type 4 always uses the count screen; type 3
		/// uses it unless the item is one of the kind hidden from repeat purchase; every other type
		/// uses the plain screen.
		/// </summary>
		bool IsCount(LootDef lDef)
		{
			switch (lDef.type)
			{
				case 3:
					if (lDef.lootField[40].bData || (lDef.flags.Contains(63) || lDef.flags.Contains(89) || lDef.flags.Contains(88)))
					{
						return false;
					}
					return true;
				case 4:
					return true;
			}
			return false;
		}

		private void UpdateKeys(UIComponent uiComponent, float frameTime)
		{
			// Snapshot used at the end to detect a category change that needs a details refresh.
			int curSelCategory = selCategory;
			if (icons != null)
			{
				if (icons.Count > 0)
				{
					if (player.keys.keyCatLeft)
					{
						PlaySelect();
						// Moving to another category resets the cursor to the list origin when the
						// list has focus, because the old position may lie past the end of the new
						// list.
						selCategory = GetNextCategory(selCategory, true);
						lastSelCat = selCategory;
						if (selComponentIdx[selComponent] == itemListComponentIdx)
						{
							selX = 0;
							selY = 0;
						}
						CreateList();
					}
					if (player.keys.keyCatRight)
					{
						PlaySelect();
						selCategory = GetNextCategory(selCategory, false);
						lastSelCat = selCategory;
						if(selComponentIdx[selComponent] == itemListComponentIdx)
						{
							selX = 0;
							selY = 0;
						}
						CreateList();
					}
				}
			}
			if (player.keys.keyCancel)
			{
				PlayCancel();
				ReturnLevel();
			}
			else if (player.keys.keyAccept)
			{
				if (selComponentIdx[selComponent] == categoryBarComponentIdx)
				{
					PlayAccept();
					// Choosing a tab directly takes the cursor column as the category, without the
					// empty-tab skipping used by the shoulder keys.
					selCategory = selX;
					CreateList();
				}
				else
				{
					UIComponent itemListComponent = screen.uiComponent[selComponentIdx[0]];
					// The list is row-major with its row width in data field 2 of the first
					// selectable component; for example, column 2, row 1 with width 5 gives entry
					// 7.
					int idx = selX + (selY * itemListComponent.GetIntData(2));

					if (sell)
					{
						if (idx < invItem.Count)
						{
							PlayAccept();
							PlayerItem pItem = player.equipment.invItem[invItem[idx]];
							LootDef lDef = LootCatalog.lootDef[pItem.lootIdx];
							// This level is marked frozen before control passes to the
							// confirmation level, which is given the sell value, the inventory
							// position and -1 for the loot index.
							frozen = true;
							bool count = IsCount(lDef);
							((LevelBuySellConfirm)player.menu.GetLevelByScreen(count ? SCREEN_BUY_SELL_CONFIRM_COUNT : SCREEN_BUY_SELL_CONFIRM)).Activate(lDef.title[Game1.language], lDef.GetSellValue(), invItem[idx], -1, 1);
						}
					}
					else
					{
						if ((idx > -1) && (idx < lootItem.Count))
						{
							if (canAfford)
							{
								PlayAccept();
								LootDef lDef = LootCatalog.lootDef[lootItem[idx]];
								frozen = true;
								bool count = IsCount(lDef);
								LevelBuySellConfirm levelBuySellConfirm = (LevelBuySellConfirm)player.menu.GetLevelByScreen(count ? SCREEN_BUY_SELL_CONFIRM_COUNT : SCREEN_BUY_SELL_CONFIRM);
								// When a token cost is set it replaces the silver cost; in that
								// case -1 stands for the inventory position and the catalog index
								// is passed.
								float cost = lDef.cost;
								if (lDef.tokenCost > 0)
								{
									cost = lDef.tokenCost;
								}
								levelBuySellConfirm.Activate(lDef.title[Game1.language], cost, -1, lootItem[idx], 1);
							}
							else
							{
								PlayCancel();
							}
						}
					}
				}
			}
			// Snapshot taken after accept handling, used to decide on the select sound and the
			// details refresh.
			int oldX = selX;
			int oldY = selY;
			if (selComponentIdx[selComponent] == categoryBarComponentIdx)
			{
				lastSelCat = selX;
			}
			if (selComponentIdx[selComponent] == itemListComponentIdx)
			{
				lastSelItemX = selX;
			}
			if (totalPages > 0)
			{
				if (
				   player.keys.keyPageRight
				|| player.keys.keyPageLeft)
				{

					if (player.keys.keyPageLeft)
					{
						// Adding totalPages-1 steps back with wrap-around; with three pages, page
						// 0 becomes 2.
						page = (page + (totalPages - 1)) % totalPages;
					}
					if (player.keys.keyPageRight)
					{
						page = (page + 1) % totalPages;
					}
					PlaySelect();
					UpdateSelected();
				}
			}
			// Horizontal movement wraps within the focused component's width.
			if (player.keys.keyRight)
			{
				selX++;
				if (selX >= uiComponent.GetSelXMax())
				{
					selX = 0;
				}
			}
			if (player.keys.keyLeft)
			{
				selX--;
				if (selX < 0)
				{
					selX = uiComponent.GetSelXMax() - 1;
				}
			}
			UpdateTextBoxScroll(frameTime, textBoxComponentIdx, 0);
			UpdateItemListScroll(frameTime, itemListComponentIdx, INVENTORY_DATA_IDX);

			int selXMax = screen.uiComponent[selComponentIdx[selComponent]].GetSelXMax();
			int oldComponent = selComponent;
			// Moving down past the last row moves focus to the next component, wrapping to the
			// first. It starts on row 0 and restores that component's remembered column, clamped
			// to the list width.
			if (player.keys.keyDown)
			{
				selY++;
				if (selY >= uiComponent.GetSelYMax())
				{
					selComponent++;
					if (selComponent >= selComponentIdx.Count)
					{
						selComponent = 0;
					}
					selY = 0;
					if (selComponentIdx[selComponent] == itemListComponentIdx)
					{
						selX = lastSelItemX;
						int selXmax = screen.uiComponent[itemListComponentIdx].GetSelXMax();
						if (selX > selXmax - 1)
						{
							selX = selXmax - 1;
						}
					}
					else
					{
						selX = lastSelCat;
					}

				}
				// The column is clamped against the width of the component that had focus at the
				// start of the frame.
				if (selX >= uiComponent.GetSelXMax())
				{
					selX = uiComponent.GetSelXMax() - 1;
					if (selX < 0)
					{
						selX = 0;
					}
				}
			}
			// Moving up past the first row moves focus to the previous component's last row. A
			// list with no rows gives row -1, which is reset to 0,0.
			if (player.keys.keyUp)
			{
				selY--;
				if (selY < 0)
				{
					selComponent--;
					if (selComponent < 0)
					{
						selComponent = selComponentIdx.Count - 1;
					}
					selY = screen.uiComponent[selComponentIdx[selComponent]].GetSelYMax() - 1;
					if (selComponentIdx[selComponent] == itemListComponentIdx)
					{
						selX = lastSelItemX;
						int selXmax = screen.uiComponent[itemListComponentIdx].GetSelXMax();
						if (selX>selXmax-1)
						{
							selX = selXmax - 1;
						}
						if (selY < 0)
						{
							selX = 0;
							selY = 0;
						}
					}
					else
					{
						selX = lastSelCat;
					}
				}
			}
			if ((selX != oldX) || (selY != oldY))
			{
				PlaySelect();
			}
			// Every change is refreshed and the page is reset to 0, except when focus has just
			// moved from another component onto the category bar; in that case the previous
			// description stays visible.
			if ((selComponentIdx[selComponent] != categoryBarComponentIdx)
			 || (selComponentIdx[oldComponent] == categoryBarComponentIdx))
			{
				if ((oldX != selX) || (oldY != selY) || (oldComponent != selComponent) || (selCategory != curSelCategory))
				{
					page = 0;
					UpdateSelected();
				}
			}
		}
		/// <summary>
		/// Makes sure the text slots exist, then fills text[0] with the title, blockText[0] with
		/// the wrapped description page and text[1] with the price. When the index is out of range,
		/// the title is empty and the price text is blank.
		/// </summary>
		public void UpdateSelected()
		{
			if (blockText == null)
			{
				blockText = new List<System.Text.StringBuilder[]>();
			}
			if (blockText.Count < 1)
			{
				blockText.Add(null);
			}
			blockText[0] = null;
			if (text == null)
			{
				text = new List<System.Text.StringBuilder>();
			}
			while (text.Count < 2)
			{
				text.Add(null);
			}
			text[1] = new System.Text.StringBuilder();
			if (silverIconComponentIdx > -1)
			{
				screen.uiComponent[silverIconComponentIdx].field[UI_FIELD_ICON].iData = ICON_SILVER;
			}
			if (selComponentIdx.Count > 0)
			{
				UIComponent itemListComponent = screen.uiComponent[selComponentIdx[0]];
				int idx = selX + (selY * itemListComponent.GetIntData(2));
				// With the category bar focused, the first entry of the list is previewed.
				if (selComponentIdx[selComponent]==categoryBarComponentIdx)
				{
					idx = 0;
				}
				if (invItem != null)
				{
					if ((idx > -1) && (idx < invItem.Count))
					{
						int invIdx = invItem[idx];
						PlayerItem pItem = player.equipment.invItem[invIdx];
						LootDef lDef = LootCatalog.lootDef[pItem.lootIdx];
						totalPages = pItem.GetPageCount(player, lDef);
						text[0] = new System.Text.StringBuilder(lDef.title[Game1.language]);
						blockText[0] = WordWrap.Wrap(player, pItem.GetItemDesc(player, pItem.upgrade, page), LINE_SIZE, 2);
						// Sell price is the item's sell value truncated to an integer.
						text[1] = new System.Text.StringBuilder("" + ((int)lDef.GetSellValue()));
					}
					else
					{
						text[0] = new System.Text.StringBuilder("");
					}
				}
				else if (lootItem != null)
				{
					if ((idx > -1) && (idx < lootItem.Count))
					{
						int invIdx = lootItem[idx];
						LootDef lDef = LootCatalog.lootDef[invIdx];
						//tItem is a temporary item used to pull the description of the selected shop item
						tItem = new PlayerItem(invIdx);
						totalPages = tItem.GetPageCount(player, lDef);
						text[0] = new System.Text.StringBuilder(lDef.title[Game1.language]);
						blockText[0] = WordWrap.Wrap(player, tItem.GetItemDesc(player, 0, page), LINE_SIZE, 2);
						if (lDef.tokenCost > 0)
						{
							// The catalog index of the token item is looked up on first use and
							// cached on the shared LootDef, so later calls skip the name lookup.
							if (lDef.tokenLootIdx < 0)
							{
								lDef.tokenLootIdx = LootCatalog.GetLootIdx(lDef.tokenLoot);
							}
							if (lDef.tokenLootIdx > -1)
							{
								LootDef lootDef = LootCatalog.lootDef[lDef.tokenLootIdx];
								if (silverIconComponentIdx > -1)
								{
									int iconIdx = (lootDef.img - LOOTDEF_TOKEN_BASE) + ICON_TOKENS;
									if (lootDef.img > TOKEN_SUB_MEMORY)
									{
										iconIdx = lootDef.img - TOKEN_SUB_MEMORY;
									}
									// The nameless and sand token images override the computed
									// icon with fixed offsets from ICON_TOKENS.
									if (lootDef.img == TOKEN_NAMELESS)
									{
										iconIdx = TOKEN_NAMELESS_ADD + ICON_TOKENS;
									}
									if (lootDef.img == TOKEN_SAND)
									{
										iconIdx = TOKEN_SAND_ADD + ICON_TOKENS;
									}
									screen.uiComponent[silverIconComponentIdx].field[UI_FIELD_ICON].iData = iconIdx;
								}
								int invCount = 0;
								// Token stacks can be split, so all inventory stacks of that token
								// are summed before comparing against the cost.
								for (int i = 0; i < player.equipment.invItem.Count; i++)
								{
									if (player.equipment.invItem[i].lootIdx == lDef.tokenLootIdx)
									{
										invCount += player.equipment.invItem[i].count;
									}
								}
								canAfford = lDef.tokenCost <= invCount;
								// Unaffordable prices are prefixed with a marker character; both
								// forms show owned amount over cost.
								if (!canAfford)
								{
									text[1] = new System.Text.StringBuilder("ˬ" + invCount + " / " + lDef.tokenCost);
								}
								else
								{
									text[1] = new System.Text.StringBuilder(invCount + " / " + lDef.tokenCost);
								}
							}
						}
						else
						{
							text[1] = new System.Text.StringBuilder(player.stats.silver + " / " + (int)lDef.cost);
							canAfford = lDef.cost <= player.stats.silver;
							if (!canAfford)
							{
								text[1] = new System.Text.StringBuilder("ˬ" + player.stats.silver + " / " + ((int)lDef.cost));
							}
							else
							{
								text[1] = new System.Text.StringBuilder(player.stats.silver + " / " + ((int)lDef.cost));
							}
							if (silverIconComponentIdx > -1)
							{
								// Resets the icon to silver, since an earlier token-priced entry
								// may have changed it.
								screen.uiComponent[silverIconComponentIdx].field[UI_FIELD_ICON].iData = ICON_SILVER;
							}
						}
					}
					else
					{
						text[0] = new System.Text.StringBuilder("");
					}
				}
			}
		}
	}
}
