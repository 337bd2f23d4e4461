/*
 * Draws a scrollable grid of loot entries from the owning level's lootItem list, with per-cell
 * selection, mouse hover and a scroll bar. The scroll offset comes from level.componentScroll,
 * keyed by the component's data index. GetMaxScroll turns the rows that lootItem needs beyond the
 * visible ROWS into a scroll limit. GetSelXMax and GetSelYMax keep selection on cells that hold
 * entries. Draw, GetComponentItem and the selection limits all share one row-major index, column +
 * row × columns. The crafting bar reads this component's COLUMNS field to rebuild that same index.
 */
using LootHero.loot;
using Seltenix.UIFormat;

namespace Seltenix.UIFormat.UIDefs
{
    //color
    //alpha
    //cells
    //x,y start
    //cell width, height
    //scrolls

    public class UIDefCraftingList : UIDefBase
    {
        public UIDefCraftingList()
            : base()
        {
            name = "Crafting List";
        }

        /// <summary>
        /// Field ids are keys into the component's data. The order in which GetUIDefFields lists
        /// them is independent of these values.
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
        public const int FIELD_DATA_IDX = 10;

        public override System.Collections.Generic.List<UIDefField> GetUIDefFields()
        {
            return new System.Collections.Generic.List<UIDefField>()
                { new UIDefField(FIELD_DATA_IDX, UIDefField.TYPE_INT), new UIDefField(FIELD_LOC_X, UIDefField.TYPE_FLOAT), new UIDefField(FIELD_LOC_Y, UIDefField.TYPE_FLOAT), 
                    new UIDefField(FIELD_BOX_TYPE, UIDefField.TYPE_BOX_TYPE), new UIDefField(FIELD_BOX_ALPHA, UIDefField.TYPE_FLOAT),
                    new UIDefField(FIELD_SEL_BOX_TYPE, UIDefField.TYPE_BOX_TYPE), new UIDefField(FIELD_SEL_BOX_ALPHA, UIDefField.TYPE_FLOAT), 
                    new UIDefField(FIELD_COLUMNS, UIDefField.TYPE_INT), new UIDefField(FIELD_ROWS, UIDefField.TYPE_INT),
                    new UIDefField(FIELD_COLUMN_WIDTH, UIDefField.TYPE_FLOAT), new UIDefField(FIELD_ROW_HEIGHT, UIDefField.TYPE_FLOAT)
                };
        }

        /// <summary>
        /// Bounds are the full grid extent plus a 4-unit margin. For example, 5 columns of 64 and 3
        /// rows of 80 at (10, 20) give (6, 16, 328, 248).
        /// </summary>
        public override Common.Rectangle GetBounds(UIComponent uiComponent)
        {
            int reposition = 4;
            Common.Vector2 pos = new Common.Vector2(uiComponent.GetFloatData(FIELD_LOC_X),
                uiComponent.GetFloatData(FIELD_LOC_Y));
            Common.Vector2 len = new Common.Vector2(uiComponent.GetIntData(FIELD_COLUMNS) * uiComponent.GetFloatData(FIELD_COLUMN_WIDTH),
                uiComponent.GetIntData(FIELD_ROWS) * uiComponent.GetFloatData(FIELD_ROW_HEIGHT));
            return new Common.Rectangle((int)(pos.X - reposition),
                (int)(pos.Y - reposition),
                (int)(len.X + reposition * 2),
                (int)(len.Y + reposition * 2));
        }

        public override Common.Rectangle GetRect(UIComponent uiComponent)
        {
            Common.Vector2 pos = new Common.Vector2(uiComponent.GetFloatData(FIELD_LOC_X),
                uiComponent.GetFloatData(FIELD_LOC_Y));
            Common.Vector2 len = new Common.Vector2(uiComponent.GetIntData(FIELD_COLUMNS) * uiComponent.GetFloatData(FIELD_COLUMN_WIDTH),
                uiComponent.GetIntData(FIELD_ROWS) * uiComponent.GetFloatData(FIELD_ROW_HEIGHT));
            return new Common.Rectangle((int)pos.X,
                (int)pos.Y,
                (int)len.X,
                (int)len.Y);
        }

        /// <summary>
        /// Returns the data index, which keys this list's scroll offset in level.componentScroll.
        /// </summary>
        public override int GetDataIdx(UIComponent uiComponent)
        {
            return uiComponent.GetIntData(FIELD_DATA_IDX);
        }

        public override void SetLoc(UIComponent uiComponent, Common.Vector2 loc)
        {
            uiComponent.field[uiComponent.GetFieldIdx(FIELD_LOC_X)].fData = loc.X;
            uiComponent.field[uiComponent.GetFieldIdx(FIELD_LOC_Y)].fData = loc.Y;
        }

        /// <summary>
        /// The needed rows are count / columns rounded up. For example, 11 entries in 5 columns
        /// give (10 / 5) + 1 = 3. With 2 visible rows of height 80, the limit is 80. When
        /// everything fits, or lootItem is null, the default of 10 is returned.
        /// </summary>
        public override float GetMaxScroll(UIComponent uiComponent)
        {
            float maxScroll = 10f;
            int columns = uiComponent.GetIntData(FIELD_COLUMNS);
            int rows = uiComponent.GetIntData(FIELD_ROWS);
            ProjectMage.player.Player player = uiComponent.screen.level.player;
            System.Collections.Generic.List<int> lootItem = uiComponent.screen.level.lootItem;
            if (lootItem != null)
            {
                // An empty list still counts as one row, because integer division truncates -1 /
                // columns toward zero.
                int lootRows = (lootItem.Count - 1) / columns;
                lootRows++;
                if (lootRows > rows)
                {
                    maxScroll = (lootRows - rows) * uiComponent.GetFloatData(FIELD_ROW_HEIGHT);
                }
            }
            return maxScroll;
        }

        /// <summary>
        /// Visits every column and every row the entries need, not only the visible rows. Cells
        /// outside the window are faded by their distance from it rather than being clipped.
        /// </summary>
        public override void Draw(Common.Texture2D interfaceTex, Common.Vector2 loc, float scale, UIComponent uiComponent, float alpha)
        {
            float scroll = 0;
            float maxScroll = 10f;
            Common.Vector2 pos = new Common.Vector2(loc.X + uiComponent.GetFloatData(FIELD_LOC_X) * scale,
                loc.Y + uiComponent.GetFloatData(FIELD_LOC_Y) * scale);
            int columns = uiComponent.GetIntData(FIELD_COLUMNS);
            int rows = uiComponent.GetIntData(FIELD_ROWS);
            float len = uiComponent.GetFloatData(FIELD_COLUMN_WIDTH) * scale;
            float height = uiComponent.GetFloatData(FIELD_ROW_HEIGHT) * scale;
            int actualRows = rows;

            ProjectMage.player.menu.LevelBase level = uiComponent.screen.level;

            int listIdx = uiComponent.GetIntData(FIELD_DATA_IDX);
            if (level.componentScroll != null)
            {
                if (level.componentScroll.ContainsKey(listIdx))
                {
                    scroll = level.componentScroll[listIdx];
                }
            }
            int selX = uiComponent.screen.level.selX;
            int selY = uiComponent.screen.level.selY;

            System.Collections.Generic.List<int> lootItem = uiComponent.screen.level.lootItem;
            if (lootItem != null)
            {
                // actualRows grows to cover all entries, so scrolled-out rows are still visited
                // and faded. The scroll bar also receives actualRows.
                int tempRows = (lootItem.Count - 1) / columns;
                if (tempRows + 1 > actualRows)
                {
                    actualRows = tempRows + 1;
                }
            }

            maxScroll = GetMaxScroll(uiComponent);


            for (int a = 0; a < columns; a++)
            {
                for (int b = 0; b < actualRows; b++)
                {
                    float myAlpha = alpha;
                    // A cell above the window loses 0.05 alpha per unscaled unit it sits above the
                    // top, so a cell 10 units above drops by 0.5. The next check fades cells below
                    // the last visible row in the same way.
                    if (b * height - scroll * scale < 0)
                    {
                        myAlpha = myAlpha + (b * height - scroll * scale) / scale * 0.05f;
                    }
                    if (b * height - scroll * scale > (rows - 1) * height)
                    {
                        myAlpha = myAlpha - (b * height - scroll * scale - (rows - 1) * height) / scale * 0.05f;
                    }

                    float customAlpha = uiComponent.GetFloatData(FIELD_BOX_ALPHA);

                    // Looked up by row-major index a + b × columns. A cell with no entry still
                    // draws, but at one eighth of the box alpha.
                    LootDef lootDef = GetComponentItem(uiComponent, a + b * columns);

                    if (lootDef == null)
                    {
                        customAlpha = customAlpha * 0.125f;
                    }

                    // A cell whose alpha has faded to zero or below skips its box, selection
                    // overlay, loot and hover registration.
                    if (myAlpha > 0)
                    {
                        UIRender.DrawRect(new Common.Rectangle((int)(pos.X + len * a), (int)(pos.Y + height * b - scroll * scale),
                            (int)len, (int)height), customAlpha * myAlpha, uiComponent.GetIntData(FIELD_BOX_TYPE), 1, scale,
                            interfaceTex);

                        // selY is compared with the unscrolled row index b. Selection is therefore
                        // counted in grid rows, not in visible rows.
                        if (selX == a && selY == b)
                        {
                            UIRender.DrawRect(new Common.Rectangle((int)(pos.X + len * a), (int)(pos.Y + height * b - scroll * scale),
                                (int)len, (int)height), uiComponent.GetFloatData(FIELD_SEL_BOX_ALPHA) * myAlpha, uiComponent.GetIntData(FIELD_SEL_BOX_TYPE), 1, scale,
                                interfaceTex);
                        }

                        Common.Vector2 lootLoc = new Common.Vector2(pos.X + (len) * a + len * 0.5f,
                            pos.Y + height * b + height * 0.5f - scroll * scale);

                        float yDiff = System.Math.Min(len, height) * 0.008f;
                        float maxWidth = 1f;

                        if (lootDef != null)
                        {
                            // The loot is drawn centred in the cell. Only cells with an entry
                            // register for hover, passing their column and row.
                            UIRender.DrawLootDef(lootDef, 1, -1, lootLoc, maxWidth, myAlpha, yDiff, true, uiComponent.screen.player);
                            uiComponent.screen.level.CheckMouseHover(uiComponent, pos + new Common.Vector2(len * a, height * b - scroll * scale), len, height, a, b, -1);
                        }
                    }
                }
            }

            // The scroll bar sits 3 scaled units right of the last column and 3 above the grid.
            // Its length is the visible rows' unscaled height plus 6.
            UIRender.DrawScrollBar(pos + new Common.Vector2(columns * len + 3 * scale, -3 * scale),
                rows * uiComponent.GetFloatData(FIELD_ROW_HEIGHT) + 6,
                scale, scroll, maxScroll, actualRows, uiComponent.GetIntData(FIELD_ROWS), alpha, interfaceTex);
        }

        /// <summary>
        /// Maps a row-major cell index to its LootCatalog entry. Returns null when lootItem is
        /// null, when the index is outside lootItem, or when the entry is negative, which marks an
        /// empty slot.
        /// </summary>
        private LootDef GetComponentItem(UIComponent uiComponent, int itemIdx)
        {

            ProjectMage.player.Player player = uiComponent.screen.level.player;

            System.Collections.Generic.List<int> lootItem = uiComponent.screen.level.lootItem;    
            
            if (lootItem != null)
            {
                if (itemIdx > -1 && itemIdx < lootItem.Count)
                {
                    if (lootItem[itemIdx] > -1)
                    {                        
                        return LootHero.loot.LootCatalog.lootDef[lootItem[itemIdx]];
                    }
                    return null;
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Returns the entry count used by GetSelYMax, or 0 when lootItem is null.
        /// </summary>
        private int GetLootCount(UIComponent uiComponent)
        {
            ProjectMage.player.Player player = uiComponent.screen.level.player;

            System.Collections.Generic.List<int> lootItem = uiComponent.screen.level.lootItem;

            if (lootItem != null)
            {
                return lootItem.Count;
            }

            return 0;
        }

        public override bool GetCanSel(UIComponent uiComponent)
        {
            return true;
        }

        /// <summary>
        /// Counts the leading filled cells in the selected row. It returns the first empty column,
        /// or columns when the row is full. For example, with 11 entries in 5 columns and selY 2,
        /// it returns 1.
        /// </summary>
        public override int GetSelXMax(UIComponent uiComponent)
        {
            ProjectMage.player.menu.LevelBase level = uiComponent.screen.level;
            int columns = uiComponent.GetIntData(FIELD_COLUMNS);
            int rows = uiComponent.GetIntData(FIELD_ROWS);
            
            for (int a = 0; a < columns; a++)
            {
                if (GetComponentItem(uiComponent, a + level.selY* columns) == null)
                {
                    return a;
                }
            }

            return columns;
        }

        /// <summary>
        /// Returns the number of rows holding entries, using the same rounding-up division as
        /// GetMaxScroll. Eleven entries in 5 columns give 3. With no entries, the base class limit
        /// applies.
        /// </summary>
        public override int GetSelYMax(UIComponent uiComponent)
        {
            ProjectMage.player.menu.LevelBase level = uiComponent.screen.level;
            int columns = uiComponent.GetIntData(FIELD_COLUMNS);
            int rows = uiComponent.GetIntData(FIELD_ROWS);
            int count = GetLootCount(uiComponent);
            if (count > 0)
            {
                return ((count - 1) / columns) + 1;
            }
            return base.GetSelYMax(uiComponent);
        }

        public override string GetFieldName(int field)
        {
            switch(field)
            {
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
