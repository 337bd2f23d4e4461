/*
 * Moves single items between the carried inventory and a stockpile. Both live in one list,
 * player.equipment.invItem, and differ only by each entry's stockPiled flag. CreateList filters
 * that list by the chosen category into two index grids, stockItem and invItem. UpdateKeys turns
 * key presses into category changes, one-item transfers and cursor moves, and rebuilds the grids
 * after any change. The cursor is a selectable component plus a selX/selY cell, and the grids are
 * row-major, with the column count read from GetIntData(2).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Common;
using Bestiary.monsters;
using Cyrira.character.def;
using ProjectMage.character;
using ProjectMage.gamestate;
using LootHero.loot;
using Chronicler.missions;
using ProjectMage.player.menu.levels;
using Seltenix;
using Seltenix.UIFormat;

namespace ProjectMage.player.menu.levels {
    public class LevelStockpile : LevelBase {
        /// <summary>
        /// Component indices looked up by name in the constructor and compared with selComponentIdx
        /// entries to tell which part has focus.
        /// </summary>
        public int categoryBarComponentIdx;
        public int stockListComponentIdx;
        public int invListComponentIdx;
        
        /// <summary>
        /// Category numbers double as positions in the icons list built in the constructor, so both
        /// must keep the same order.
        /// </summary>
        public const int CATEGORY_HELM                  = 0;
        public const int CATEGORY_ARMOR                 = 1;
        public const int CATEGORY_GLOVES                = 2;
        public const int CATEGORY_BOOTS                 = 3;
        public const int CATEGORY_WEAPON                = 4;
        public const int CATEGORY_RANGED                = 5;
        public const int CATEGORY_RINGS_AMULETS_DAGGERS = 6;
        public const int CATEGORY_CONSUMABLES           = 7;
        public const int CATEGORY_MATERIAL              = 8;
        public const int CATEGORY_KEYS                  = 9;

        /// <summary>
        /// Keys into componentScroll, also passed to UpdateItemListScroll for the matching grid.
        /// </summary>
        public const int STOCKPILE_DATA_IDX = 0;
        public const int INVENTORY_DATA_IDX = 1;
        /// <summary>
        /// Slots in the text list for each grid's item title; these are the reverse of the scroll
        /// keys.
        /// </summary>
        public const int STOCK_LABEL_DATA_IDX = 1;
        public const int INV_LABEL_DATA_IDX = 0;

        public const int DATA_IDX_VALUES = 1;

        /// <summary>
        /// Remembered cursor columns, restored when focus moves back onto the category bar or a
        /// grid.
        /// </summary>
        private int lastSelCat;
        private int lastSelItemX;

        public LevelStockpile(string strScreen, Player player) {
            Init(strScreen, player);

            categoryBarComponentIdx = GetComponentIdx("Category Bar");
            stockListComponentIdx = GetComponentIdx("Stock List");
            invListComponentIdx = GetComponentIdx("Inv List");

            icons = new List<int>();

            // Ten icons, one per CATEGORY_ constant, so category cycling wraps at ten.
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

            // Creates the scroll map only when none exists yet, so an existing map keeps its
            // offsets.
            if (componentScroll == null) {
                componentScroll = new Dictionary<int,float>();
                componentScroll.Add(STOCKPILE_DATA_IDX, 0);
                componentScroll.Add(INVENTORY_DATA_IDX, 0);
            }
            selCategory = 0;
        }

        internal override int GetTipType() {
            return 5;
        }

        private void ReturnLevel() {
            Deactivate();
        }

        public override void Update(Character character, float frameTime) {
            // Key handling runs only while selComponent points inside selComponentIdx.
            if (selComponent < selComponentIdx.Count) {
                UIComponent uiComponent = screen.uiComponent[selComponentIdx[selComponent]];
                UpdateKeys(uiComponent, frameTime);
            }
        }

        /// <summary>
        /// uiComponent is the component focused at the start of the frame, and its limits are still
        /// the ones used after focus moves.
        /// </summary>
        private void UpdateKeys(UIComponent uiComponent, float frameTime) {
            int selLastCategory = selCategory;

            if (icons != null && icons.Count > 0) {
                if (player.keys.keyCatLeft) {
                    PlaySelect();
                    // Adding icons.Count before the modulo keeps the result non-negative: from 0,
                    // (0 - 1 + 10) % 10 gives 9.
                    selCategory = (selCategory - 1 + icons.Count) % icons.Count;
                    lastSelCat = selCategory;
                    // On a grid, the cursor returns to the first cell, since the old cell may lie
                    // past the end of the new category's list.
                    if (selComponentIdx[selComponent] == invListComponentIdx || selComponentIdx[selComponent] == stockListComponentIdx) {
                        selX = 0;
                        selY = 0;
                    }
                    CreateList();
                }
                if (player.keys.keyCatRight) {
                    PlaySelect();
                    selCategory = (selCategory + 1) % icons.Count;
                    lastSelCat = selCategory;
                    if (selComponentIdx[selComponent] == invListComponentIdx || selComponentIdx[selComponent] == stockListComponentIdx) {
                        selX = 0;
                        selY = 0;
                    }
                    CreateList();
                }
            }

            if (player.keys.keyCancel) {
                PlayCancel();
                ReturnLevel();
            } else if (player.keys.keyAccept) {
                if (selComponentIdx[selComponent] == categoryBarComponentIdx) {
                    PlayAccept();
                    // On the category bar, the highlighted column is the category.
                    selCategory = selX;
                    CreateList();
                } else {
                    UIComponent listComponent = screen.uiComponent[selComponentIdx[selComponent]];
                    // Row-major cell index: with 5 columns, selX 2 and selY 1 give item 7.
                    int itemIdx = selX + selY * listComponent.GetIntData(2);
                    int inventoryIdx = -1;
                    if (selComponentIdx[selComponent] == stockListComponentIdx) {
                        if (itemIdx > -1 && itemIdx < stockItem.Count) {
                            inventoryIdx = stockItem[itemIdx];
                        }
                    } else {
                        if (itemIdx > -1 && itemIdx < invItem.Count) {
                            inventoryIdx = invItem[itemIdx];
                        }
                    }

                    if (inventoryIdx > -1) {
                        PlayerItem item = player.equipment.invItem[inventoryIdx];
                        // Withdrawing: one unit leaves the stockpile entry, and a fresh unit added
                        // to the inventory takes over the stored upgrade.
                        if (item.stockPiled) {
                            if (item.count > 0) {
                                PlayAccept();
                                item.count--;
                                int result = player.AddItem(item.lootIdx, 1);
                                if (result > -1) {
                                    player.equipment.invItem[result].upgrade = item.upgrade;

                                    LootDef lootDef = LootCatalog.lootDef[item.lootIdx];

                                    // Type 6 items of subtypes 3 to 5 also get SetArtifactData on
                                    // the new entry.
                                    if (lootDef.type == 6) {
                                        switch (lootDef.subType) {
                                            case 3:
                                            case 4:
                                            case 5:
                                                player.equipment.invItem[result].SetArtifactData(); 
                                                break;
                                        }
                                    }
                                }

                                // The grids are rebuilt after each transfer, since counts changed
                                // and emptied entries drop out.
                                CreateList();

                                UpdateSelected();
                            } else {
                                PlayCancel();
                            }
                        } else {
                            if (item.count > 0) {
                                bool equipped = false;
                                // Every equipment slot is checked; an equipped item cannot be
                                // stored.
                                for (int i = 0; i < player.equipment.equippedItem.Length; i++) {
                                    if (player.equipment.equippedItem[i] == inventoryIdx) {
                                        equipped = true;
                                    }
                                }
                                if (equipped) {
                                    PlayCancel();
                                } else {
                                    bool canStockPile = true;
                                    bool stackable = false;
                                    LootDef lootDef = LootCatalog.lootDef[item.lootIdx];
                                    // Type 4 always stacks. Type 3 stacks, but is refused when it
                                    // has flag 25 or its first loot field's bData is set. Type 5
                                    // is refused. Any other type is stored as its own entry.
                                    switch (lootDef.type) {
                                        case 4:
                                            stackable = true;
                                            break;
                                        case 3:
                                            stackable = true;
                                            if (lootDef.flags.Contains(25) || lootDef.lootField[0].bData) {
                                                canStockPile = false;
                                            }
                                            break;
                                        case 5:
                                            canStockPile = false;
                                            break;
                                    }

                                    if (canStockPile) {
                                        bool stashed = false;
                                        if (stackable) {
                                            // A stackable item joins the first stockpile entry
                                            // with the same lootIdx, even one already emptied to
                                            // zero.
                                            for (int i = 0; i < player.equipment.invItem.Count; i++) {
                                                PlayerItem stockPilePlayerItem = player.equipment.invItem[i];
                                                if (stockPilePlayerItem.stockPiled && stockPilePlayerItem.lootIdx == item.lootIdx) {
                                                    stockPilePlayerItem.count++;
                                                    item.count--;
                                                    stashed = true;
                                                    break;
                                                }
                                            }
                                        }

                                        PlayAccept();

                                        if (!stashed) {
                                            item.count--;

                                            // The new stockpile entry holds one unit and keeps the
                                            // item's upgrade.
                                            PlayerItem newStockPilePlayerItem = new PlayerItem(item.lootIdx);
                                            newStockPilePlayerItem.stockPiled = true;
                                            newStockPilePlayerItem.count = 1;

                                            newStockPilePlayerItem.upgrade = item.upgrade;

                                            stashed = false;
                                            // Reusing the first stockpile entry whose count is
                                            // zero or less keeps the shared list from growing with
                                            // each deposit; a new entry is appended only when no
                                            // such entry exists.
                                            for (int i = 0; i < player.equipment.invItem.Count; i++) {
                                                if (player.equipment.invItem[i].stockPiled && player.equipment.invItem[i].count <= 0) {
                                                    player.equipment.invItem[i] = newStockPilePlayerItem;
                                                    stashed = true;
                                                    break;
                                                }
                                            }
                                            if (!stashed) {
                                                player.equipment.invItem.Add(newStockPilePlayerItem);
                                            }
                                        }
                                        CreateList();

                                        UpdateSelected();
                                    } else {
                                        PlayCancel();
                                    }
                                }
                            } else {
                                PlayCancel();
                            }
                        }
                    } else {
                        PlayCancel();
                    }

                    // If the transfer shrank the grid, the cursor steps back one cell when it lies
                    // past the new row or column limit.
                    if (selY >= uiComponent.GetSelYMax() && selY > 0) {
                        selY--;
                    }
                    if (selX >= uiComponent.GetSelXMax() && selX > 0) {
                        selX--;
                    }
                }
            }
            // Position after any transfer, used below to detect movement and play the select
            // sound.
            int lastX = selX;
            int lastY = selY;

            if (selComponentIdx[selComponent] == categoryBarComponentIdx) {
                lastSelCat = selX;
            }
            // Only the inventory grid's column is remembered; the stockpile grid does not update
            // lastSelItemX.
            if (selComponentIdx[selComponent] == invListComponentIdx) {
                lastSelItemX = selX;
            }

            // Left and right wrap within the focused component's column limit.
            if (player.keys.keyRight) {
                selX++;
                if (selX >= uiComponent.GetSelXMax()) {
                    selX = 0;
                }
            }
            if (player.keys.keyLeft) {
                selX--;
                if (selX < 0) {
                    selX = uiComponent.GetSelXMax() - 1;
                }
            }

            // Both grids update their scroll every frame, not just the focused one.
            UpdateItemListScroll(frameTime, invListComponentIdx, LevelStockpile.INVENTORY_DATA_IDX);
            UpdateItemListScroll(frameTime, stockListComponentIdx, LevelStockpile.STOCKPILE_DATA_IDX);

            uiComponent.GetSelXMax();
            int lastComp = selComponent;

            // Moving down off the last row passes focus to the next selectable component, wrapping
            // to the first, and puts the cursor on its top row.
            if (player.keys.keyDown) {
                selY++;
                if (selY >= uiComponent.GetSelYMax()) {
                    selComponent++;
                    if (selComponent >= selComponentIdx.Count) {
                        selComponent = 0;
                    }
                    selY = 0;

                    // Entering a grid restores the remembered item column, clamped to that grid's
                    // limit; entering the bar restores the remembered category column.
                    if (selComponentIdx[selComponent] == invListComponentIdx || selComponentIdx[selComponent] == stockListComponentIdx) {
                        selX = lastSelItemX;

                        int selUse = screen.uiComponent[selComponentIdx[selComponent]].GetSelXMax();
                        if (selX > selUse - 1) {
                            selX = selUse - 1;
                        }
                    } else {
                        selX = lastSelCat;
                    }
                } else if (selX >= uiComponent.GetSelXMax()) {
                    selX = uiComponent.GetSelXMax() - 1;
                }
            }
            // Moving up off the top row passes focus to the previous component, wrapping to the
            // last.
            if (player.keys.keyUp) {
                selY--;
                if (selY < 0) {
                    selComponent--;
                    if (selComponent < 0) {
                        selComponent = selComponentIdx.Count - 1;
                    }
                    int selUse = screen.uiComponent[selComponentIdx[selComponent]].GetSelYMax();
                    int selCompUse = screen.uiComponent[selComponentIdx[selComponent]].GetSelXMax();
                    selY = selUse - 1;
                    if (selY < 0) {
                        selY = 0;
                    }

                    if (selComponentIdx[selComponent] == invListComponentIdx || selComponentIdx[selComponent] == stockListComponentIdx) {
                        selX = lastSelItemX;

                        if (selX > selCompUse - 1) {
                            selX = selCompUse - 1;
                        }

                        selX = 0;
                        // Entering a grid from below puts the cursor on its last item. With 7
                        // items in 5 columns, GetItemXMax gives 6 % 5 = 1 and GetItemYMax gives 6
                        // / 5 = 1. An empty grid gives -1 and 0, and the clamps below turn both
                        // into 0.
                        selX = GetItemXMax();
                        selY = GetItemYMax();

                        if (selX < 0) {
                            selX = 0;
                        }
                        if (selY < 0) {
                            selY = 0;
                        }
                    } else {
                        selX = lastSelCat;
                        selY = 0;
                    }
                }
            }
            
            // Any change of cell or component plays the select sound once.
            if (selX !=lastX || selY != lastY || selComponent != lastComp) {
                PlaySelect();
            }

            // Entering the category bar from another component skips the refresh, so the labels
            // and preview keep showing the last item. Otherwise, any move, category change or
            // mouse hover change refreshes them.
            if (selComponentIdx[selComponent] != categoryBarComponentIdx || selComponentIdx[lastComp] == categoryBarComponentIdx) {
                if (lastX != selX || lastY != selY || lastComp != selComponent || selCategory != selLastCategory || mouseHoverChange) {
                    // A category change blanks both labels first, since UpdateSelected rewrites
                    // only the focused grid's label.
                    if (selCategory != selLastCategory) {
                        ClearSelected();
                    }

                    UpdateSelected();
                }
            }

            // The hover flag is consumed each frame.
            mouseHoverChange = false;
        }

        /// <summary>
        /// Column of the last entry in the focused grid; 0 when the focus is not on a grid.
        /// </summary>
        private int GetItemXMax() {
            int selX = 0;
            if (selComponentIdx[selComponent] == stockListComponentIdx) {
                int selUse = screen.uiComponent[selComponentIdx[selComponent]].GetIntData(2);
                selX = (stockItem.Count - 1) % selUse;
            } else if (selComponentIdx[selComponent] == invListComponentIdx) {
                int selUse = screen.uiComponent[selComponentIdx[selComponent]].GetIntData(2);
                selX = (invItem.Count - 1) % selUse;
            }
            return selX;
        }

        /// <summary>
        /// Row of the last entry in the focused grid, using the same column count; 0 when the focus
        /// is not on a grid.
        /// </summary>
        private int GetItemYMax() {
            int selY = 0;
            if (selComponentIdx[selComponent] == stockListComponentIdx) {
                int selUse = screen.uiComponent[selComponentIdx[selComponent]].GetIntData(2);
                selY = (stockItem.Count - 1) / selUse;
            } else if (selComponentIdx[selComponent] == invListComponentIdx) {
                int selUse = screen.uiComponent[selComponentIdx[selComponent]].GetIntData(2);
                selY = (invItem.Count - 1) / selUse;
            }
            return selY;
        }

        private void ClearSelected() {
            // Each label is blanked only when the text list already has its slot.
            if (text.Count > 1) {
                text[STOCK_LABEL_DATA_IDX] = new StringBuilder();
            }
            if (text.Count > 0) {
                text[INV_LABEL_DATA_IDX] = new StringBuilder();
            }
        }

        /// <summary>
        /// Rebuilds the label and value preview for the cell under the cursor. blockText slot 0 is
        /// cleared, and text is padded to two slots so both label indices are valid.
        /// </summary>
        private void UpdateSelected() {
            if (blockText == null) {
                blockText = new List<StringBuilder[]>();
            }
            if (blockText.Count < 1) {
                blockText.Add(null);
            }
            blockText[0] = null;

            if (text == null) {
                text = new List<StringBuilder>();
            }
            while (text.Count < 2) {
                text.Add(null);
            }

            if (selComponentIdx.Count > 0) {
                if (selComponentIdx[selComponent] == stockListComponentIdx || selComponentIdx[selComponent] == invListComponentIdx) {
                    UIComponent listComponent = screen.uiComponent[selComponentIdx[selComponent]];
                    // Same cell-to-entry lookup as the accept handler in UpdateKeys.
                    int itemIdx = selX + selY * listComponent.GetIntData(2);
                    int inventoryIdx = -1;
                    if (selComponentIdx[selComponent] == stockListComponentIdx) {
                        if (itemIdx > -1 && itemIdx < stockItem.Count) {
                            inventoryIdx = stockItem[itemIdx];
                        }
                    } else {
                        if (itemIdx > -1 && itemIdx < invItem.Count) {
                            inventoryIdx = invItem[itemIdx];
                        }
                    }

                    // Values are first computed without a switch item, so an empty cell shows only
                    // the current setup.
                    SetPlayerValues(1);

                    UpdatePlayerValues(1, false);

                    if (inventoryIdx > -1) {
                        PlayerItem item = player.equipment.invItem[inventoryIdx];
                        LootDef lootDef = LootCatalog.lootDef[item.lootIdx];

                        if (selComponentIdx[selComponent] == stockListComponentIdx) {
                            text[STOCK_LABEL_DATA_IDX] = new StringBuilder(lootDef.title[Game1.language]);
                        } else {
                            text[INV_LABEL_DATA_IDX] = new StringBuilder(lootDef.title[Game1.language]);
                        }

                        // The selected entry is installed as upgrades.switchItem, with
                        // switchLootIdx cleared and level set to the player's level.
                        // upgrades.active is raised only around the second UpdatePlayerValues
                        // call.
                        if (player.upgrades.switchItem != null) {
                            player.upgrades.switchItem = null;
                        }
                        player.upgrades.switchLootIdx = -1;

                        player.upgrades.active = true;

                        player.upgrades.level = player.stats.level;
                        player.upgrades.switchItem = item;

                        UpdatePlayerValues(1, false);

                        player.upgrades.active = false;
                    } else {
                        // An empty cell blanks only the focused grid's label.
                        if (selComponentIdx[selComponent] == stockListComponentIdx) {
                            text[STOCK_LABEL_DATA_IDX] = new StringBuilder("");
                        } else {
                            text[INV_LABEL_DATA_IDX] = new StringBuilder("");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds both grids for selCategory after resetting the upgrade state and recomputing
        /// player values. Helm, armor, gloves and boots share loot type 0 and differ by subtype 0
        /// to 3; the other categories match on loot type alone.
        /// </summary>
        public void CreateList() {
            player.upgrades.Reset(false);
            SetPlayerValues(1);
            UpdatePlayerValues(1, false);

            int lootType = -1;
            int subType = -1;
            int subType2 = -1;

            switch (selCategory) {
                case CATEGORY_HELM:
                    lootType = 0;
                    subType = 0;
                    break;
                case CATEGORY_ARMOR:
                    lootType = 0;
                    subType = 1;
                    break;
                case CATEGORY_BOOTS:
                    lootType = 0;
                    subType = 3;
                    break;
                case CATEGORY_GLOVES:
                    lootType = 0;
                    subType = 2;
                    break;
                case CATEGORY_RINGS_AMULETS_DAGGERS:
                    lootType = 6;
                    break;
                case CATEGORY_WEAPON:
                    lootType = 1;
                    break;
                case CATEGORY_RANGED:
                    lootType = 2;
                    break;
                case CATEGORY_MATERIAL:
                    lootType = 4;
                    break;
                case CATEGORY_KEYS:
                    lootType = 5;
                    break;
                case CATEGORY_CONSUMABLES:
                    lootType = 3;
                    break;
            }

            // New lists are made each time, so no entries from the previous category remain.
            invItem = new List<int>();
            invCount = new List<int>();
            stockItem = new List<int>();
            stockCount = new List<int>();

            for (int i = 0; i < player.equipment.invItem.Count; i++) {
                PlayerItem playerItem = player.equipment.invItem[i];
                if (playerItem.lootIdx > -1) {
                    // Consumables (type 3) pass here even at zero count, so used-up ones stay in
                    // the inventory grid; other types need a positive count.
                    if (player.equipment.invItem[i].count > 0 || lootType == 3) {
                        LootDef lootDef = LootCatalog.lootDef[playerItem.lootIdx];
                        if (lootDef.type == lootType) {
                            if (subType == -1 || lootDef.subType == subType) {
                                if (subType2 == -1 || lootDef.subType == subType2) {
                                    // Consumables with flag 61 are left out of both grids.
                                    if (lootType != 3 || !lootDef.flags.Contains(61)) {
                                        // Stockpile entries need a positive count to appear. Each
                                        // grid stores the entry's index in
                                        // player.equipment.invItem, which UpdateKeys and
                                        // UpdateSelected use to reach the item.
                                        if (playerItem.stockPiled) {
                                            if (playerItem.count > 0) {
                                                stockItem.Add(i);
                                                stockCount.Add(playerItem.count);
                                            }
                                        } else {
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
}
