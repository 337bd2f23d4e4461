/*
 * Lays out a grid of item slots, fills each slot from the level's stock, inventory or loot id
 * lists, and draws the grid with scrolling, edge fading and a selection highlight. Each field id
 * is a key into the component's data, which is read through the typed getters, and GetUIDefFields
 * declares the data type of each id. Draw reads the scroll offset that the level keeps under the
 * data index and gets the scroll range from GetMaxScroll. For each slot it asks GetComponentItem
 * for an inventory item, then GetComponentLootDefIdx for a loot entry. GetSelXMax and GetSelYMax
 * use GetLootCount so that keyboard selection stops at the last filled slot.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Common;

using Seltenix;
using Seltenix.UIFormat;

namespace Seltenix.UIFormat.UIDefs
{
    /// <summary>
    /// Grid component whose size is the column count times the column width by the visible row
    /// count times the row height.
    /// </summary>
    public class UIDefItemList : UIDefBase
    {
        /// <summary>
        /// Field ids are keys into the component's data, resolved through GetFieldIdx; they are not
        /// positions in the list GetUIDefFields returns.
        /// </summary>
        public const int FIELD_LOC_X = 0;
        public const int FIELD_LOC_Y = 1;
        public const int FIELD_COLUMNS = 2;
        public const int FIELD_ROWS = 3;
        public const int FIELD_COLUMN_WIDTH = 4;
        public const int FIELD_ROW_HEIGHT = 5;
        public const int FIELD_BOX_TYPE = 6;
        public const int FIELD_SEL_BOX_TYPE = 7;
        public const int FIELD_BOX_ALPHA = 8;
        public const int FIELD_SEL_BOX_ALPHA = 9;
        /// <summary>
        /// Key into the level's componentScroll dictionary, where this list's scroll offset is
        /// kept.
        /// </summary>
        public const int FIELD_DATA_IDX = 10;
        /// <summary>
        /// When true, slots come from the level's stockItem list; when false, from invItem.
        /// </summary>
        public const int FIELD_STOCKPILE = 11;

        public UIDefItemList()
        {
            name = "Item List";
         }
        /// <summary>
        /// The list order differs from the numeric id order, so the id and not the position ties
        /// each entry to its constant.
        /// </summary>
        public override List<UIDefField> GetUIDefFields()
        {
            return new List<UIDefField>()
            {
                new UIDefField(FIELD_DATA_IDX, UIDefField.DATA_TYPE_INT)
                , new UIDefField(FIELD_STOCKPILE, UIDefField.DATA_TYPE_BOOLEAN)
                , new UIDefField(FIELD_LOC_X, UIDefField.DATA_TYPE_FLOAT)
                , new UIDefField(FIELD_LOC_Y, UIDefField.DATA_TYPE_FLOAT)
                , new UIDefField(FIELD_BOX_TYPE, UIDefField.DATA_TYPE_BOX_TYPE)
                , new UIDefField(FIELD_BOX_ALPHA, UIDefField.DATA_TYPE_FLOAT)
                , new UIDefField(FIELD_SEL_BOX_TYPE, UIDefField.DATA_TYPE_BOX_TYPE)
                , new UIDefField(FIELD_SEL_BOX_ALPHA, UIDefField.DATA_TYPE_FLOAT)
                , new UIDefField(FIELD_COLUMNS, UIDefField.DATA_TYPE_INT)
                , new UIDefField(FIELD_ROWS, UIDefField.DATA_TYPE_INT)
                , new UIDefField(FIELD_COLUMN_WIDTH, UIDefField.DATA_TYPE_FLOAT)
                , new UIDefField(FIELD_ROW_HEIGHT, UIDefField.DATA_TYPE_FLOAT)
            };
        }
        /// <summary>
        /// Grid rectangle grown by a 4-unit border on every side. Example: loc (100, 50), 4 columns
        /// of 40 and 2 rows of 30 give a 160 by 60 grid and bounds (96, 46, 168, 68).
        /// </summary>
        public override Rectangle GetBounds(UIComponent uiComponent)
        {
            int border = 4;
            Vector2 loc = new Vector2(uiComponent.GetFloatData(FIELD_LOC_X), uiComponent.GetFloatData(FIELD_LOC_Y));
            // Height uses the visible row count, not the number of item rows, so the bounds do not
            // grow with the list.
            Vector2 boxSize = new Vector2(uiComponent.GetIntData(FIELD_COLUMNS) * uiComponent.GetFloatData(FIELD_COLUMN_WIDTH), uiComponent.GetIntData(FIELD_ROWS) * uiComponent.GetFloatData(FIELD_ROW_HEIGHT));
            return new Rectangle((int)(loc.X - border), (int)(loc.Y - border), (int)(boxSize.X + border*2), (int)(boxSize.Y + border * 2));
        }
        /// <summary>
        /// Same grid rectangle without the border; the int casts truncate fractional location and
        /// size values.
        /// </summary>
        public override Rectangle GetRect(UIComponent uiComponent)
        {
            Vector2 loc = new Vector2(uiComponent.GetFloatData(FIELD_LOC_X), uiComponent.GetFloatData(FIELD_LOC_Y));
            Vector2 boxSize = new Vector2(uiComponent.GetIntData(FIELD_COLUMNS) * uiComponent.GetFloatData(FIELD_COLUMN_WIDTH), uiComponent.GetIntData(FIELD_ROWS) * uiComponent.GetFloatData(FIELD_ROW_HEIGHT));
            return new Rectangle((int)(loc.X), (int)(loc.Y), (int)(boxSize.X), (int)(boxSize.Y));
        }
        /// <summary>
        /// Writes straight into the two location slots found by id, so GetLoc, GetRect, GetBounds
        /// and Draw all see the new position.
        /// </summary>
        public override void SetLoc(UIComponent uiComponent, Vector2 loc)
        {
            uiComponent.field[uiComponent.GetFieldIdx(FIELD_LOC_X)].fData = loc.X;
            uiComponent.field[uiComponent.GetFieldIdx(FIELD_LOC_Y)].fData = loc.Y;
        }
        public override Vector2 GetLoc(UIComponent uiComponent)
        {
            return new Vector2(uiComponent.field[uiComponent.GetFieldIdx(FIELD_LOC_X)].fData, uiComponent.field[uiComponent.GetFieldIdx(FIELD_LOC_Y)].fData);
        }
        /// <summary>
        /// Scroll range covers the item rows that do not fit in the visible rows. Example: 10 items
        /// in 4 columns fill 3 rows; with 2 visible rows of height 50 the range is 50. It stays 10
        /// when everything fits, and the loot list is counted when the chosen list is null.
        /// </summary>
        public override float GetMaxScroll(UIComponent uiComponent)
        {
            float maxScroll = 10f; //make sure there is some scroll room or it will look weird

            int columns = uiComponent.GetIntData(FIELD_COLUMNS);
            int qtyDisplay = uiComponent.GetIntData(FIELD_ROWS);

            // Same list choice as Draw: stock or inventory by the flag, then the loot list only if
            // that list is null.
            List<int> inv = uiComponent.GetBooleanData(FIELD_STOCKPILE) ? uiComponent.screen.level.stockItem : uiComponent.screen.level.invItem;
            if (inv == null) { inv = uiComponent.screen.level.lootItem; }
            if (inv != null)
            {
                // Integer division gives the zero-based row of the last item. An empty list gives
                // (-1)/columns, which C# truncates to 0, so it still counts as one row. Columns
                // must be non-zero, or this division throws.
                int maxIdx = (inv.Count - 1) / columns;
                maxIdx++; //convert to qty
                if (maxIdx > qtyDisplay)
                {
                    maxScroll = (maxIdx - qtyDisplay) * uiComponent.GetFloatData(FIELD_ROW_HEIGHT);
                }
            }

            return maxScroll;
        }
        public override void Draw(Texture2D interfaceTex, Vector2 loc, float scale, UIComponent uiComponent, float alpha)
        {
            // The scroll offset is in unscaled units and stays 0 when the level has no entry for
            // this data index.
            float scroll = 0;
            float maxScroll = 10f; //make sure there is some scroll room or it will look weird

            ProjectMage.player.menu.LevelBase level = uiComponent.screen.level;
            int fieldBlockUser = uiComponent.GetIntData(FIELD_DATA_IDX);
            if (level.componentScroll != null)
            {
                if (level.componentScroll.ContainsKey(fieldBlockUser))
                {
                    scroll = level.componentScroll[fieldBlockUser];
                }
            }
            // The scroll range only feeds the scroll bar at the end and does not limit which cells
            // are drawn.
            maxScroll = GetMaxScroll(uiComponent);
            

            // Top-left corner of the grid on screen: the parent location plus the component's own
            // offset times scale.
            Vector2 drawsLoc = new Vector2(loc.X + uiComponent.GetFloatData(FIELD_LOC_X) * scale, loc.Y + uiComponent.GetFloatData(FIELD_LOC_Y) * scale);

            int columns = uiComponent.GetIntData(FIELD_COLUMNS);
            int qtyDisplay = uiComponent.GetIntData(FIELD_ROWS);
            // Cell sizes are already scaled, while scroll is multiplied by scale at each use.
            float columnWidth = uiComponent.GetFloatData(FIELD_COLUMN_WIDTH) * scale;
            float rowHeight = uiComponent.GetFloatData(FIELD_ROW_HEIGHT) * scale;
            
            // Starts at the visible row count and grows to cover every item, so rows that scroll
            // into view already exist to be drawn.
            int rows = qtyDisplay;

            int selX = uiComponent.screen.level.selX;
            int selY = uiComponent.screen.level.selY;
            // Selection only shows on the active component; -1 matches no cell.
            if (!level.IsActiveComponent(uiComponent))
            {
                selX = -1;
                selY = -1;
            }

            // Rows grow to fit the chosen list, or the loot list when the chosen list is null,
            // which keeps the drawn rows consistent with GetMaxScroll.
            List<int> inv = uiComponent.GetBooleanData(FIELD_STOCKPILE) ? uiComponent.screen.level.stockItem : uiComponent.screen.level.invItem;
            // Once a cell shows an inventory item, this stays true for the rest of the loop, so
            // later cells skip the loot lookup.
            bool foundItemFromInventory = false;
            if (inv != null)
            {
                int maxIdx = (inv.Count - 1) / columns;
                if (maxIdx + 1 > rows) { rows = maxIdx+1; }
            }
            else
            {
                List<int> lootList = uiComponent.screen.level.lootItem;
                if (lootList != null)
                {
                    int maxIdx = (lootList.Count - 1) / columns;
                    if (maxIdx + 1 > rows) { rows = maxIdx + 1; }
                }
            }
            //draw the boxes
            for (int col = 0; col < columns; col++)
            {
                for (int row = 0; row < rows; row++)
                {
                    float localAlpha = alpha;
                    // Cells above the visible top lose 0.05 alpha per unscaled unit. Example:
                    // scale 1, row height 50 and scroll 60 give row 0 an offset of -60, so alpha 1
                    // drops to -2 and the cell is skipped, while row 1 at -10 keeps 0.5.
                    if (row * rowHeight - scroll * scale < 0)
                    {
                        localAlpha += (row * rowHeight - scroll * scale) / scale * 0.05f;
                    }
                    // Cells below the last visible row slot, at (qtyDisplay-1) row heights, fade
                    // at the same 0.05 per unit past it.
                    if (row * rowHeight - scroll * scale > (qtyDisplay-1) * rowHeight)
                    {
                        localAlpha -= (row * rowHeight - scroll * scale - (qtyDisplay-1) * rowHeight) / scale * 0.05f;
                    }
                    // Cells faded to zero or below are neither drawn nor checked for mouse hover.
                    if (localAlpha > 0)
                    {
                        UIRender.DrawRect(new Rectangle((int)(drawsLoc.X + columnWidth * col), (int)(drawsLoc.Y + rowHeight * row - scroll * scale), (int)columnWidth, (int)rowHeight), uiComponent.GetFloatData(FIELD_BOX_ALPHA) * localAlpha, uiComponent.GetIntData(FIELD_BOX_TYPE), 1, scale, interfaceTex);
                        // selX and selY are grid column and row, counted over all rows including
                        // the ones scrolled out of view.
                        if (selX == col && selY == row)
                        {
                            UIRender.DrawRect(new Rectangle((int)(drawsLoc.X + columnWidth * col), (int)(drawsLoc.Y + rowHeight * row - scroll * scale), (int)columnWidth, (int)rowHeight), uiComponent.GetFloatData(FIELD_SEL_BOX_ALPHA) * localAlpha, uiComponent.GetIntData(FIELD_SEL_BOX_TYPE), 1, scale, interfaceTex);
                        }
                        Vector2 itemCenter = new Vector2(drawsLoc.X + columnWidth * col + columnWidth * 0.5f, drawsLoc.Y + rowHeight * row + rowHeight * 0.5f-scroll * scale);
                        // Item size follows the smaller cell side; a 50-unit cell at scale 1 gives
                        // 0.4.
                        float itemScale = Math.Min(columnWidth, rowHeight) * 0.008f;
                        float innerItemAlpha = 1;
                        bool displayedSomething = false;

                        //ok above was just basic setup, now show what we got in inventory or loot
                        //do inventory first because it will block loot
                        int itemId = GetComponentItem(uiComponent, col + row * columns);
                        // The slot index is row-major, col + row * columns; -1 means the slot is
                        // past the end of the list or the list is null.
                        if (itemId > -1)
                        {
                            //show inv item
                            UIRender.DrawPlayerItem(level.screen.player, itemId, itemCenter, innerItemAlpha, localAlpha, itemScale, true);
                            
                            displayedSomething = true;
                            foundItemFromInventory = true;
                        }

                        //no inv item - show loot?
                        if (!foundItemFromInventory)
                        {
                            // A non-negative result indexes LootCatalog.lootDef directly.
                            int lootIdx = GetComponentLootDefIdx(uiComponent, col + row * columns);
                            if (lootIdx > -1)
                            {
                                int lootCountForDraw = 1;
                                LootHero.loot.LootDef lootDefForDraw = LootHero.loot.LootCatalog.lootDef[lootIdx];
                                // Loot of type 3 whose field 40 is set, or whose flags contain 63,
                                // is drawn with count -1; all other loot uses 1.
                                if (lootDefForDraw.type == 3)
                                {
                                    if (lootDefForDraw.lootField[40].bData || lootDefForDraw.flags.Contains(63))
                                    {
                                        lootCountForDraw = -1;
                                    }
                                }
                                UIRender.DrawLootDef(LootHero.loot.LootCatalog.lootDef[lootIdx], lootCountForDraw, -1, itemCenter, innerItemAlpha, localAlpha, itemScale, true, level.screen.player);
                                displayedSomething = true;
                            }
                        }

                        //if we drew something, check mouse hover
                        if (displayedSomething)
                        {
                            // Hover is registered only for cells that drew something, using the
                            // scrolled cell position and size with the cell's column and row.
                            uiComponent.screen.level.CheckMouseHover(uiComponent, drawsLoc + new Vector2(columnWidth * col, rowHeight * row - scroll * scale), columnWidth, rowHeight, col, row, -1);
                        }
                    }
                }
            }

            // The scroll bar sits 3 scaled units right of the grid and 3 above it. Its length is
            // the unscaled visible height plus 6, and it is given both the total and the visible
            // row counts.
            UIRender.DrawScrollBar(drawsLoc + new Vector2(columns * columnWidth + 3 * scale, -3 * scale), qtyDisplay * uiComponent.GetFloatData(FIELD_ROW_HEIGHT) + 6, scale, scroll, maxScroll, rows, uiComponent.GetIntData(FIELD_ROWS), alpha, interfaceTex);

        }
        /// <summary>
        /// Returns the item id at a slot of the stock or inventory list, chosen by the flag.
        /// Returns -1 when the index is out of range or that list is null; it never falls back to
        /// the loot list.
        /// </summary>
        int GetComponentItem(UIComponent uiComponent, int itemIdx)
        {
            if (uiComponent.GetBooleanData(FIELD_STOCKPILE))
            {
                List<int> inv = uiComponent.screen.level.stockItem;
                if (inv != null)
                {
                    if (itemIdx > -1 && itemIdx < inv.Count)
                    {
                        return inv[itemIdx];
                    }
                    return -1;
                }
            }
            else
            {
                List<int> inv = uiComponent.screen.level.invItem;
                if (inv != null)
                {
                    if (itemIdx > -1 && itemIdx < inv.Count)
                    {
                        return inv[itemIdx];
                    }
                    return -1;
                }
            }
            
            return -1;
        }
        /// <summary>
        /// Returns the loot catalog index at a slot of the level's loot list, or -1 when the index
        /// is out of range or the list is null.
        /// </summary>
        int GetComponentLootDefIdx(UIComponent uiComponent, int itemIdx)
        {
            List<int> inv = uiComponent.screen.level.lootItem;
            if (inv != null)
            {
                if (itemIdx > -1 && itemIdx < inv.Count)
                {
                    return inv[itemIdx];
                }
                return -1;
            }

            return -1;
        }
        /// <summary>
        /// Counts the chosen stock or inventory list, or the loot list when that one is null, or
        /// returns 0 when both are null. Only the selection limits use this count.
        /// </summary>
        int GetLootCount(UIComponent uiComponent)
        {
            if (uiComponent.GetBooleanData(FIELD_STOCKPILE))
            {
                List<int> inv = uiComponent.screen.level.stockItem;
                if (inv != null)
                {
                    return inv.Count;
                }
            }
            else
            {
                List<int> inv = uiComponent.screen.level.invItem;
                if (inv != null)
                {
                    return inv.Count;
                }
            }

            List<int> lootList = uiComponent.screen.level.lootItem;
            if (lootList != null)
            {
                return lootList.Count;
            }

            return 0;
        }

        public override bool GetCanSel(UIComponent uiComponent)
        {
            return true;
        }
        /// <summary>
        /// Gives the selectable column count for the selected row: every column above the last
        /// filled row, and on that row only up to the last item. Example: 10 items in 4 columns put
        /// the last item at row 2, column 1, so rows 0 and 1 allow 4 columns and row 2 allows 2.
        /// </summary>
        public override int GetSelXMax(UIComponent uiComponent)
        {
            ProjectMage.player.menu.LevelBase level = uiComponent.screen.level;

            int columns = uiComponent.GetIntData(FIELD_COLUMNS);
            int rows = uiComponent.GetIntData(FIELD_ROWS);

            int lootCount = GetLootCount(uiComponent);
            if (lootCount > 0)
            {
                int idxLastItem = (lootCount - 1) % columns;
                int endCol = (lootCount-1) / columns;

                if (level.selY < endCol)
                {
                    return columns;
                }
                else
                {
                    return idxLastItem+1;
                }
            }

            return base.GetSelXMax(uiComponent);
        }
        /// <summary>
        /// The selectable row count is the number of filled rows, (count - 1) / columns + 1; for
        /// example 3 for 10 items in 4 columns. With no items, the base class decides.
        /// </summary>
        public override int GetSelYMax(UIComponent uiComponent)
        {
            int columns = uiComponent.GetIntData(FIELD_COLUMNS);
            int rows = uiComponent.GetIntData(FIELD_ROWS);

            int lootCount = GetLootCount(uiComponent);
            if (lootCount > 0)
            {
                int endCol = (lootCount - 1) / columns;

                return endCol+1;
            }

            return base.GetSelYMax(uiComponent);
        }

        /// <summary>
        /// Maps each field id to its display label; unknown ids fall back to the base class.
        /// </summary>
        public override string GetFieldName(int field)
        {
            switch (field)
            {
                case(FIELD_STOCKPILE):
                    return "Stockpile";
                case (FIELD_LOC_X):
                    return "Loc X";
                case (FIELD_LOC_Y):
                    return "Loc Y";
                case (FIELD_COLUMNS):
                    return "Columns";
                case (FIELD_ROWS):
                    return "Rows";
                case (FIELD_BOX_TYPE):
                    return "Box Type";
                case (FIELD_SEL_BOX_TYPE):
                    return "Sel Box Type";
                case (FIELD_BOX_ALPHA):
                    return "Box Alpha";
                case (FIELD_SEL_BOX_ALPHA):
                    return "Sel Box Alpha";
                case (FIELD_COLUMN_WIDTH):
                    return "Column Width";
                case (FIELD_ROW_HEIGHT):
                    return "Row Height";
                case (FIELD_DATA_IDX):
                    return "Data Idx";
                default:
                    return base.GetFieldName(field);
            }
        }
    }
}
