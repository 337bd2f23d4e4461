/*
 * Drives the inventory screen, which has a category bar, a grid of items filtered by category, and
 * a description panel with the player's stat values. CreateList rebuilds the invItem and invCount
 * lists of equipment indices for the selected category. UpdateSelected then fills the title, the
 * paged description and the stat preview for the highlighted entry. UpdateKeys handles category
 * cycling, paging, moving between components, and opening the item options screen, which leaves
 * this level frozen. Stat previews turn player.upgrades on with the highlighted item as switchItem
 * and turn it off again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Chronicler.dialog;
using Common;
using ProjectMage.character;
using ProjectMage.gamestate;
using LootHero.loot;
using Seltenix;
using Seltenix.UIFormat;
using ProjectMage.hud;

namespace ProjectMage.player.menu.levels
{
    public class LevelInventory : LevelBase
    {
        /// <summary>
        /// Category indices follow the category bar's order; the icons list built in the
        /// constructor holds one entry per category in the same order.
        /// </summary>
        public const int CATEGORY_HELM = 0;
        public const int CATEGORY_ARMOR = 1;
        public const int CATEGORY_GLOVES = 2;
        public const int CATEGORY_BOOTS = 3;
        public const int CATEGORY_WEAPON = 4;
        public const int CATEGORY_RANGED = 5;
        public const int CATEGORY_RINGS_AMULETS_DAGGERS = 6;
        public const int CATEGORY_CONSUMABLES =7;
		public const int CATEGORY_MATERIAL = 8;
		public const int CATEGORY_KEYS = 9;

        /// <summary>
        /// Indices into screen.uiComponent, looked up by name in the constructor; selComponentIdx
        /// entries are compared against them to tell which component has the cursor.
        /// </summary>
        public int categoryBarComponentIdx;
        public int itemListComponentIdx;
        public int textBoxComponentIdx;

        /// <summary>
        /// Remembered cursor columns, so moving between the bar and the grid restores where the
        /// cursor was in each.
        /// </summary>
        int lastSelCat;
        int lastSelItemX;

        const int TEXT_DATA_IDX = 0;
        const int INVENTORY_DATA_IDX = 1;
        const int PLAYER_VALUES_DATA_IDX = 2;

        /// <summary>
        /// Index of the item list's int data holding the number of tiles per grid row, used to turn
        /// selX and selY into a list position.
        /// </summary>
        const int ITEM_LIST_TILES_PER_ROW_IDX = 2;

        const int LOOT_TYPE_ARMOR = 0;
        const int LOOT_TYPE_WEAPON = 1;
        const int LOOT_TYPE_RANGED = 2;
        const int LOOT_TYPE_CONSUMABLE = 3;
        const int LOOT_TYPE_MATERIAL = 4;
        const int LOOT_TYPE_KEY = 5;
        const int LOOT_TYPE_ACCESSORY = 6;

        const int SUBTYPE_ARMOR_HELM = 0;
        const int SUBTYPE_ARMOR_CHEST = 1;
        const int SUBTYPE_ARMOR_GLOVES = 2;
        const int SUBTYPE_ARMOR_BOOTS = 3;

        /// <summary>
        /// Gold is a consumable subtype, but CreateList files it under the key category.
        /// </summary>
        const int SUBTYPE_CONSUMABLE_GOLD = 2;

        const int SUBTYPE_ACCESSORY_AXE = 3;
        const int SUBTYPE_ACCESSORY_KNIFE = 4;
        const int SUBTYPE_ACCESSORY_STAR = 5;

        const int FLAG_HIDE_WHEN_EMPTY = 25;
        const int FLAG_HIDDEN_IN_INVENTORY = 61;

        /// <summary>
        /// Values given to player.upgrades.selLoadout when the highlighted accessory has the axe,
        /// knife or star subtype.
        /// </summary>
        const int LDO_THROW_1 = 22;
        const int LDO_THROW_2 = 23;
        const int LDO_THROW_3 = 24;

        const int SCREEN_GAMEMENU = 10;
        const int SCREEN_INVENTORYOPTIONS = 73;
        const int TIP_INVENTORY = 10;

        public LevelInventory(string strScreen, Player player) : base()
        {
            Init(strScreen, player);
            categoryBarComponentIdx = GetComponentIdx("Category Bar");
            itemListComponentIdx = GetComponentIdx("Item List");
            textBoxComponentIdx = GetComponentIdx("Description");

            // One icon id per category in bar order; UpdateKeys wraps category cycling on this
            // list's count, which is ten.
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

            selCategory = CATEGORY_HELM;
        }

        /// <summary>
        /// Rebuilds the visible item list for selCategory and always returns to page 0. Category
        /// switching from the keys passes false so the cursor position is kept.
        /// </summary>
        public void CreateList(bool resetSel=true)
        {
            page = 0;

            int searchCategory = -1;
            int searchSubType = -1;
            int searchSubTypeGuaranteed = -1;
            totalPages = 1;
            // Upgrades are reset and the stat values drawn without any preview before filtering;
            // UpdateSelected adds the preview for the highlighted item afterwards.
            player.upgrades.Reset(true);
            SetPlayerValues(PLAYER_VALUES_DATA_IDX);
            UpdatePlayerValues(PLAYER_VALUES_DATA_IDX, true);
            // Armor categories also filter by subtype; every other category accepts all subtypes
            // of its loot type.
            switch (selCategory)
            {
                case CATEGORY_HELM: searchCategory = LOOT_TYPE_ARMOR; searchSubType = SUBTYPE_ARMOR_HELM; break;
                case CATEGORY_ARMOR: searchCategory = LOOT_TYPE_ARMOR; searchSubType = SUBTYPE_ARMOR_CHEST; break;
                case CATEGORY_BOOTS: searchCategory = LOOT_TYPE_ARMOR; searchSubType = SUBTYPE_ARMOR_BOOTS; break;
                case CATEGORY_GLOVES: searchCategory = LOOT_TYPE_ARMOR; searchSubType = SUBTYPE_ARMOR_GLOVES; break;
                case CATEGORY_RINGS_AMULETS_DAGGERS: searchCategory = LOOT_TYPE_ACCESSORY; break;
                case CATEGORY_WEAPON: searchCategory = LOOT_TYPE_WEAPON; break;
                case CATEGORY_RANGED: searchCategory = LOOT_TYPE_RANGED; break;
                case CATEGORY_MATERIAL: searchCategory = LOOT_TYPE_MATERIAL; break;
                case CATEGORY_KEYS: searchCategory = LOOT_TYPE_KEY; break;
                case CATEGORY_CONSUMABLES: searchCategory = LOOT_TYPE_CONSUMABLE; break;
            }

            invItem = new List<int>();
            invCount = new List<int>();
            // invItem stores indices into player.equipment.invItem, not loot indices, and invCount
            // stores the count at build time; the two lists stay parallel.
            for (int i = 0; i < player.equipment.invItem.Count; i++)
            {
                PlayerItem playerItem = player.equipment.invItem[i];
                // Empty slots (negative loot index) and stockpiled items are skipped.
                if (playerItem.lootIdx > -1 && playerItem.stockPiled == false)
                {
                    // Zero-count items are considered only when browsing consumables, so used-up
                    // consumables can still be listed.
                    if (player.equipment.invItem[i].count > 0 || searchCategory == LOOT_TYPE_CONSUMABLE)
                    {
                        LootDef def = LootCatalog.lootDef[playerItem.lootIdx];
                        int invCategory = def.type;

                        // gold is listed with the keys
                        if (LOOT_TYPE_CONSUMABLE == def.type &&
                            SUBTYPE_CONSUMABLE_GOLD == def.subType)
                        {
                            // Re-filed before the category test, so gold never shows among
                            // consumables and needs a positive count to show among keys.
                            invCategory = LOOT_TYPE_KEY;
                        }

                        if (invCategory == searchCategory)
                        {
                            if (searchSubType == -1 || def.subType == searchSubType)
                            {
                                if (searchSubTypeGuaranteed == -1 || def.subType == searchSubTypeGuaranteed)
                                {
                                    // These filters apply only to consumables. Items with the
                                    // hidden flag never appear, and items with the hide-when-empty
                                    // flag appear only with a positive count. Example: a potion at
                                    // count 0 is listed unless it has the hide-when-empty flag.
                                    if (searchCategory != LOOT_TYPE_CONSUMABLE || (def.flags.Contains(FLAG_HIDDEN_IN_INVENTORY) == false))
                                    {
                                        if (searchCategory != LOOT_TYPE_CONSUMABLE || def.flags.Contains(FLAG_HIDE_WHEN_EMPTY) == false ||
                                            player.equipment.invItem[i].count > 0)
                                        {
                                            if (searchCategory != LOOT_TYPE_KEY || player.equipment.invItem[i].count > 0)
                                            {
                                                if (invCategory != LOOT_TYPE_KEY || player.equipment.invItem[i].count > 0)
                                                {
                                                    invItem.Add(i);
                                                    invCount.Add(playerItem.count);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // With resetSel true the cursor goes to the first tile.
            if (resetSel == true)
            {
                selX = 0;
                selY = 0;
            }

            // Called last so the title, description and preview match the rebuilt list.
            UpdateSelected();
        }

        internal override int GetTipType()
        {
            return TIP_INVENTORY;
        }

        /// <summary>
        /// Returns control to the game menu. Its row is saved before Activate and restored
        /// afterwards, so the menu reopens on the same entry.
        /// </summary>
        void ReturnLevel()
        {
            Deactivate();
            LevelGameMenu levelGameMenu = (LevelGameMenu)player.menu.GetLevelByScreen(SCREEN_GAMEMENU);
            int old = levelGameMenu.selY;
            levelGameMenu.Activate();
            levelGameMenu.selY = old;
        }

        /// <summary>
        /// The base update is not called here; all input goes through UpdateKeys, and only while
        /// the current component index is within selComponentIdx.
        /// </summary>
        public override void Update(Character character, float frameTime)
        {
            if (selComponent < selComponentIdx.Count)
            {
                UIComponent uiComponent = screen.uiComponent[selComponentIdx[selComponent]];
                UpdateKeys(uiComponent, frameTime);
            }
        }

        void UpdateKeys(UIComponent uiComponent, float frameTime)
        {
            int oldSelCat = selCategory;
            if (icons != null && icons.Count > 0)
            {
                if (player.keys.keyCatLeft)
                {
                    PlaySelect();
                    // Adding icons.Count - 1 steps back one category with wrap-around. With 10
                    // icons, from category 0 this gives (0 + 9) % 10 = 9.
                    selCategory = (selCategory + icons.Count - 1) % icons.Count;
                    lastSelCat = selCategory;
                    // In the grid the cursor returns to the first tile, because the new list may
                    // be shorter.
                    if (selComponentIdx[selComponent] == itemListComponentIdx)
                    {
                        selX = selY = 0;
                    }
                    CreateList(false);
                }
                if (player.keys.keyCatRight)
                {
                    PlaySelect();
                    selCategory = (selCategory + 1) % icons.Count;
                    lastSelCat = selCategory;
                    if (selComponentIdx[selComponent] == itemListComponentIdx)
                    {
                        selX = selY = 0;
                    }
                    CreateList(false);
                }
            }

            // Pages wrap in both directions. totalPages comes from the highlighted item in
            // UpdateSelected, which is rerun to show the new page.
            if (totalPages > 0)
            {
                if (player.keys.keyPageRight || player.keys.keyPageLeft)
                {
                    if (totalPages > 0)
                    {
                        if (player.keys.keyPageLeft)
                        {
                            page = (page + totalPages - 1) % totalPages;
                        }
                        if (player.keys.keyPageRight)
                        {
                            page = (page + 1) % totalPages;
                        }
                    }
                    PlaySelect();
                    UpdateSelected();
                }
            }

            if (CanInput())
            {
                if (player.keys.keyCancel)
                {
                    PlayCancel();
                    ReturnLevel();
                }
                else if (player.keys.keyAccept)
                {
                    // On the bar, accept picks the category under the cursor column.
                    if (selComponentIdx[selComponent] == categoryBarComponentIdx)
                    {
                        PlayAccept();
                        selCategory = selX;

                        CreateList(false);
                    }
                    else
                    {
                        // The first selectable component's row width converts the cursor into a
                        // list index, e.g. selX 2 and selY 1 with 4 tiles per row give 6.
                        UIComponent itemListComponent = screen.uiComponent[selComponentIdx[0]];
                        int idx = selX + (selY * itemListComponent.GetIntData(ITEM_LIST_TILES_PER_ROW_IDX));
                        if (idx > -1)
                        {
                            if (idx < invItem.Count)
                            {
                                PlayerItem playerItem = player.equipment.invItem[invItem[idx]];
                                LootDef def = LootCatalog.lootDef[playerItem.lootIdx];
                                {
                                    PlayConfirm();
                                    // The frozen flag stays set while the options screen is
                                    // active. SetText receives the equipment index, not the grid
                                    // position.
                                    frozen = true; // freeze player here...leaving level and activating submenu
                                    LevelInventoryOptions levelInvOptions = (LevelInventoryOptions)player.menu.GetLevelByScreen(SCREEN_INVENTORYOPTIONS);
                                    levelInvOptions.Activate();
                                    levelInvOptions.SetText(invItem[idx]);
                                }
                            }
                        }
                    }
                }
            }

            int lastSelX = selX;
            int lastSelY = selY;
            // Column positions are remembered before moving, so switching components can restore
            // them.
            if (selComponentIdx[selComponent] == categoryBarComponentIdx)
            {
                lastSelCat = selX;
            }
            if (selComponentIdx[selComponent] == itemListComponentIdx)
            {
                lastSelItemX = selX;
            }
            if (player.keys.keyRight)
            {
                selX++;
                // Horizontal moves wrap within the current component's column count.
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
            // Both scroll updates run every frame, whichever component has the cursor.
            UpdateTextBoxScroll(frameTime, textBoxComponentIdx, TEXT_DATA_IDX);
            UpdateItemListScroll(frameTime, itemListComponentIdx, INVENTORY_DATA_IDX);


            int selXMax = screen.uiComponent[selComponentIdx[selComponent]].GetSelXMax();


            int oldComponent = selComponent;
            // Moving past a component's last row goes to row 0 of the next component, wrapping to
            // the first. The column is restored from the remembered value and clamped to the grid
            // width, e.g. lastSelItemX 5 in a 4-wide grid becomes 3.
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
                        int max = screen.uiComponent[itemListComponentIdx].GetSelXMax();
                        if (selX > max - 1)
                        {
                            selX = max - 1;
                        }
                    }
                    else
                    {
                        selX = lastSelCat;
                    }
                }
            }
            if (player.keys.keyUp)
            {
                // Moving above row 0 goes to the last row of the previous component, wrapping to
                // the last component, with the same column restore as moving down.
                selY--;
                if (selY < 0)
                {
                    selComponent--;
                    if (selComponent < 0)
                    {
                        selComponent = selComponentIdx.Count - 1;
                    }
                    selY = (screen.uiComponent[selComponentIdx[selComponent]].GetSelYMax() - 1);
                    if (selComponentIdx[selComponent] == itemListComponentIdx)
                    {
                        selX = lastSelItemX;
                        int max = screen.uiComponent[itemListComponentIdx].GetSelXMax();
                        if (selX > max - 1)
                        {
                            selX = max - 1;
                        }
                    }
                    else
                    {
                        selX = lastSelCat;
                    }
                }
            }

            // One select sound covers any cursor move made this frame.
            if (selX != lastSelX || selY != lastSelY)
            {
                PlaySelect();
            }

            // only recreate list when actually switching into (or between) item categories
            if ((selComponentIdx[selComponent] != categoryBarComponentIdx) || (selComponentIdx[oldComponent] == categoryBarComponentIdx))
            {
                // Any change of cursor, component, category or mouse hover resets the page to the
                // first and refreshes the description.
                if (lastSelX != selX || lastSelY != selY || oldComponent != selComponent || oldSelCat != selCategory || mouseHoverChange == true)
                {
                    page = 0;
                    UpdateSelected();
                }
            }

            // The hover flag is consumed here so it triggers only one refresh.
            mouseHoverChange = false;
        }

        /// <summary>
        /// Fills the title (text[0]), the wrapped description (blockText[0]) and the stat preview
        /// for the highlighted entry. When no item is highlighted, the title is emptied and the
        /// description stays null.
        /// </summary>
        void UpdateSelected()
        {
            int selItemIdx;

            // The lists are padded so index 0 exists. The description is cleared first, so an old
            // one never remains when no item matches.
            if (blockText == null)
            {
                blockText = new List<StringBuilder[]>();
            }
            if (blockText.Count < 1)
            {
                blockText.Add(null);
            }
            blockText[TEXT_DATA_IDX] = null;
            if (text == null)
            {
                text = new List<StringBuilder>();
            }
            if (text.Count < 1)
            {
                text.Add(null);
            }
            if (selComponentIdx.Count > 0)
            {
                UIComponent itemListComponent = screen.uiComponent[selComponentIdx[0]];
                selItemIdx = selX + (selY * itemListComponent.GetIntData(ITEM_LIST_TILES_PER_ROW_IDX));

                // While the cursor is on the category bar, the first item of the list is
                // previewed.
                if (selComponentIdx[selComponent] == categoryBarComponentIdx)
                {
                    selItemIdx = 0;
                }

                if (selItemIdx > -1)
                {
                    if (selItemIdx < invItem.Count)
                    {
                        int equipmentIdx = invItem[selItemIdx];
                        PlayerItem playerItem = player.equipment.invItem[equipmentIdx];
                        LootDef def = LootCatalog.lootDef[playerItem.lootIdx];

                        // The page count comes from the item, so the paging keys cycle only
                        // through that item's description pages.
                        totalPages = playerItem.GetPageCount(player, def);

                        text[TEXT_DATA_IDX] = new StringBuilder(def.title[Game1.language]);
                        int maxCharWidth = screen.uiComponent[textBoxComponentIdx].GetCharsPerLine();

                        // Wrapped to the description box's characters per line, showing the
                        // current page.
                        blockText[TEXT_DATA_IDX] = WordWrap.Wrap(player, playerItem.GetItemDesc(player, 0, page), maxCharWidth, 2);

                        // Values are first drawn for the current gear. Upgrades is then turned on
                        // with this item as switchItem for the second update call, and turned off
                        // before returning so later stat reads are unaffected.
                        SetPlayerValues(PLAYER_VALUES_DATA_IDX);
                        UpdatePlayerValues(PLAYER_VALUES_DATA_IDX, true);
                        player.upgrades.active = true;
                        player.upgrades.level = player.stats.scaledLevel;
                        player.upgrades.switchItem = playerItem;
                        player.upgrades.selLoadout = -1;
                        // Throwing accessories also set a loadout value; every other item keeps
                        // -1.
                        if (def.type == LOOT_TYPE_ACCESSORY)
                        {
                            switch (def.subType)
                            {
                                case SUBTYPE_ACCESSORY_AXE: player.upgrades.selLoadout = LDO_THROW_1; break;
                                case SUBTYPE_ACCESSORY_KNIFE: player.upgrades.selLoadout = LDO_THROW_2; break;
                                case SUBTYPE_ACCESSORY_STAR: player.upgrades.selLoadout = LDO_THROW_3; break;
                            }
                        }
                        UpdatePlayerValues(PLAYER_VALUES_DATA_IDX, true);
                        player.upgrades.active = false;
                        return;
                    }
                }
                // Reached when the index is out of range, e.g. in an empty category, leaving a
                // blank title and no description.
                text[TEXT_DATA_IDX] = new StringBuilder("");
            }
        }

    }
}
