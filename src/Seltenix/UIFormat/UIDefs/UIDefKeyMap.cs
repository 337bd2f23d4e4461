/*
 * Draws a scrolling table with one action name and three key cells per line, taking its strings
 * from the level's blockText entry at the data index. The component's rectangle comes straight
 * from the location, width and height fields, which SetRect writes back after a resize. Draw reads
 * the per-data-index scroll offset from the level and counts lines through GetSelYMax. It fades
 * lines near the top and bottom edges and marks the selected line and key cell from the level's
 * selY and selX. GetSelXMax fixes three selectable columns, one for each key cell.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Common;

using Seltenix;
using Seltenix.UIFormat;

namespace Seltenix.UIFormat.UIDefs
{
    /// <summary>
    /// Key-binding table: one action column and three key columns, read from the level's text block
    /// at the data index, four entries per line.
    /// </summary>
    public class UIDefKeyMap : UIDefBase
    {
        /// <summary>
        /// Field ids are keys into the component's data, resolved through GetFieldIdx; they are not
        /// positions in the GetUIDefFields list.
        /// </summary>
        public const int FIELD_LOC_X = 0;
        public const int FIELD_LOC_Y = 1;
        public const int FIELD_WIDTH = 2;
        /// <summary>
        /// Height of one table line, in unscaled units; Draw offsets each line by it and
        /// GetMaxScroll multiplies it by the line count.
        /// </summary>
        public const int FIELD_LINE = 3;
        public const int FIELD_ALIGN = 4;
        public const int FIELD_TEXT = 5;
        /// <summary>
        /// Read only by GetMaxScroll; Draw works from the count taken from the text block instead.
        /// </summary>
        public const int FIELD_LINE_COUNT = 6;
        public const int FIELD_DATA_IDX = 7;
        public const int FIELD_SIZING_IDX = 8;
        /// <summary>
        /// Width of the action column; the three key columns, each FIELD_KEY_COL_WIDTH wide, start
        /// right after it.
        /// </summary>
        public const int FIELD_COL_WIDTH = 9;
        public const int FIELD_BOX_TYPE = 10;
        public const int FIELD_BOX_ALPHA = 11;
        public const int FIELD_SEL_BOX_TYPE = 12;
        public const int FIELD_SEL_BOX_ALPHA = 13;
        public const int FIELD_KEY_COL_WIDTH = 14;
        public const int FIELD_KEY_BOX_TYPE = 15;
        public const int FIELD_HEIGHT = 16;
        public const int FIELD_SEL_CELL_ALPHA = 17;
        public const int FIELD_SEL_CELL_TYPE = 18;

        public UIDefKeyMap()
        {
            name = "Key Map";
         }
        public override List<UIDefField> GetUIDefFields()
        {
            return new List<UIDefField>()
            {
                new UIDefField(FIELD_TEXT, UIDefField.DATA_TYPE_STRING)
                , new UIDefField(FIELD_DATA_IDX, UIDefField.DATA_TYPE_INT)
                , new UIDefField(FIELD_SIZING_IDX, UIDefField.DATA_TYPE_INT)
                , new UIDefField(FIELD_BOX_TYPE, UIDefField.DATA_TYPE_BOX_TYPE)
                , new UIDefField(FIELD_BOX_ALPHA, UIDefField.DATA_TYPE_FLOAT)
                , new UIDefField(FIELD_SEL_BOX_TYPE, UIDefField.DATA_TYPE_BOX_TYPE)
                , new UIDefField(FIELD_SEL_BOX_ALPHA, UIDefField.DATA_TYPE_FLOAT)
                , new UIDefField(FIELD_KEY_BOX_TYPE, UIDefField.DATA_TYPE_BOX_TYPE)
                , new UIDefField(FIELD_ALIGN, UIDefField.DATA_TYPE_ALIGNMENT)
                , new UIDefField(FIELD_LOC_X, UIDefField.DATA_TYPE_FLOAT)
                , new UIDefField(FIELD_LOC_Y, UIDefField.DATA_TYPE_FLOAT)
                , new UIDefField(FIELD_WIDTH, UIDefField.DATA_TYPE_FLOAT)
                , new UIDefField(FIELD_HEIGHT, UIDefField.DATA_TYPE_FLOAT)
                , new UIDefField(FIELD_LINE, UIDefField.DATA_TYPE_FLOAT)
                , new UIDefField(FIELD_LINE_COUNT, UIDefField.DATA_TYPE_INT)
                , new UIDefField(FIELD_COL_WIDTH, UIDefField.DATA_TYPE_FLOAT)
                , new UIDefField(FIELD_KEY_COL_WIDTH, UIDefField.DATA_TYPE_FLOAT)
                , new UIDefField(FIELD_SEL_CELL_TYPE, UIDefField.DATA_TYPE_BOX_TYPE)
                , new UIDefField(FIELD_SEL_CELL_ALPHA, UIDefField.DATA_TYPE_FLOAT)
            };
        }
        /// <summary>
        /// The stored rectangle grown by an 8-unit border on each side.
        /// </summary>
        public override Rectangle GetBounds(UIComponent uiComponent)
        {
            int border = 8;

            return new Rectangle((int)uiComponent.GetFloatData(FIELD_LOC_X) - border, (int)uiComponent.GetFloatData(FIELD_LOC_Y) - border, (int)uiComponent.GetFloatData(FIELD_WIDTH) + border*2, (int)uiComponent.GetFloatData(FIELD_HEIGHT) + border * 2);
        }
        public override bool CanResize()
        {
            return true;
        }
        public override Rectangle GetRect(UIComponent uiComponent)
        {
            return new Rectangle((int)uiComponent.GetFloatData(FIELD_LOC_X), (int)uiComponent.GetFloatData(FIELD_LOC_Y), (int)uiComponent.GetFloatData(FIELD_WIDTH), (int)uiComponent.GetFloatData(FIELD_HEIGHT));
        }
        /// <summary>
        /// The data index selects both the text block and the scroll offset entry on the level.
        /// </summary>
        public override int GetDataIdx(UIComponent uiComponent)
        {
            return uiComponent.GetIntData(FIELD_DATA_IDX);
        }
        public override int GetSizingIdx(UIComponent uiComponent)
        {
            return uiComponent.GetIntData(FIELD_SIZING_IDX);
        }
        /// <summary>
        /// Writes X, Y, width and height back into their float fields so GetRect, GetBounds and
        /// Draw use the new rectangle.
        /// </summary>
        public override void SetRect(UIComponent uIComponent, Rectangle rect) {
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_LOC_X)].fData = rect.X;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_LOC_Y)].fData = rect.Y;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_WIDTH)].fData = rect.Width;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_HEIGHT)].fData = rect.Height;
        }
        public override bool GetCanSel(UIComponent uiComponent)
        {
            return true;
        }
        /// <summary>
        /// Four block entries make one line, and the division rounds down, so a trailing group of
        /// fewer than four entries is dropped; for example, 14 entries give 3 lines. A null block
        /// list, an index past its end or a null block gives 0.
        /// </summary>
        public override int GetSelYMax(UIComponent uiComponent)
        {
            int fieldBlockUser = uiComponent.GetIntData(FIELD_DATA_IDX);

            ProjectMage.player.menu.LevelBase level = uiComponent.screen.level;
            if (level.blockText != null && level.blockText.Count > fieldBlockUser)
            {
                if (level.blockText[fieldBlockUser] != null)
                {
                    return level.blockText[fieldBlockUser].Length / 4;
                }
            }

            return 0;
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

            float cellWidth = uiComponent.GetFloatData(FIELD_WIDTH);
            float keyColWidth = uiComponent.GetFloatData(FIELD_KEY_COL_WIDTH);
            float height = uiComponent.GetFloatData(FIELD_HEIGHT);
            float colWidth = uiComponent.GetFloatData(FIELD_COL_WIDTH);
            float cellLine = uiComponent.GetFloatData(FIELD_LINE);
            Vector2 drawsLoc = new Vector2(loc.X + uiComponent.GetFloatData(FIELD_LOC_X) * scale, loc.Y + uiComponent.GetFloatData(FIELD_LOC_Y) * scale);
            
            float fieldWidthScale = cellWidth * scale;
            // Only the scaled height of this vector is used below, for the bottom fade edge.
            Vector2 rectSize = new Vector2(cellWidth * scale, height * scale);

            // Alignment 1 centres the text with no padding, and 2 right-aligns it with the padding
            // negated. Any other value left-aligns it with 8 units of padding.
            float alignValue = 0;
            float cellTextPadding = 8;
            int cellAlign = uiComponent.GetIntData(FIELD_ALIGN);
            if (cellAlign == 1)
            {
                alignValue = 0.5f;
                cellTextPadding = 0;
            }
            if (cellAlign == 2)
            {
                alignValue = 1;
                cellTextPadding = -cellTextPadding;
            }

            int idCount = uiComponent.GetIntData(FIELD_LINE_COUNT);
            int selY = 0;
            int selX = 0;
            // The line count field is overwritten here; drawing uses the text block at the data
            // index, and draws no lines if that block is missing.
            idCount = GetSelYMax(uiComponent);
            // The level's selection applies only while this component is active; otherwise -1
            // matches no line or key cell.
            selY = level.selY;
            selX = level.selX;
            if (!level.IsActiveComponent(uiComponent))
            {
                selY = -1;
                selX = -1;
            }
            // The scroll range comes from the stored line count field, not from the count just
            // taken from the block.
            maxScroll = GetMaxScroll(uiComponent);

            for (int id = 0; id < idCount; id++)
            {
                // Text anchor: the aligned point across the cell width, then padding and a 32-unit
                // header offset plus the line offset minus scroll, all scaled.
                Vector2 textLoc = drawsLoc + new Vector2(alignValue * fieldWidthScale, 0) + new Vector2(cellTextPadding, 32f + cellLine * id - scroll) * scale;
                //scroll limits
                float localAlpha = alpha;
                // Lines above the 32-unit header band lose 0.1 alpha per unscaled unit. Lines
                // within 10 screen units of the bottom edge or past it fade at the same rate.
                if (textLoc.Y < drawsLoc.Y + 32f * scale)
                {
                    localAlpha -= (drawsLoc.Y + 32f * scale - textLoc.Y) / scale * 0.1f;
                }
                if (textLoc.Y > drawsLoc.Y + rectSize.Y - 10f)
                {
                    localAlpha -= (textLoc.Y - (drawsLoc.Y + rectSize.Y -10f)) / scale * 0.1f;
                }
                // Lines are drawn while alpha is above -4, then remapped by (a + 5) / 5, so -4
                // becomes 0.2, -1 becomes 0.8 and 1 becomes 1.2.
                if (localAlpha > -4f)
                {
                    localAlpha = (localAlpha + 5f) / 5f;

                    // Box tops use the line offset minus scroll without the 32-unit text offset,
                    // so each line's text is drawn lower than its box top.
                    UIRender.DrawRect(new Rectangle((int)drawsLoc.X, (int)(drawsLoc.Y + cellLine * id * scale - scroll*scale), (int)(colWidth * scale), (int)(cellLine * scale)), alpha * uiComponent.GetFloatData(FIELD_BOX_ALPHA) * localAlpha, uiComponent.GetIntData(FIELD_BOX_TYPE), 1, scale, interfaceTex);
                    // Each key cell registers hover with its column, 0 to 2, and the line number
                    // as coordinates.
                    for (int dx = 0; dx < 3; dx++)
                    {
                        UIRender.DrawRect(new Rectangle((int)(drawsLoc.X + colWidth*scale + dx * keyColWidth * scale), (int)(drawsLoc.Y + cellLine * id * scale - scroll * scale), (int)(keyColWidth * scale), (int)(cellLine * scale)), alpha * uiComponent.GetFloatData(FIELD_BOX_ALPHA) * localAlpha, uiComponent.GetIntData(FIELD_KEY_BOX_TYPE), 1, scale, interfaceTex);
                        uiComponent.screen.level.CheckMouseHover(uiComponent, new Vector2(drawsLoc.X + colWidth * scale + dx * keyColWidth * scale, drawsLoc.Y + cellLine * id * scale - scroll * scale), keyColWidth * scale, cellLine * scale, dx, id, -1);
                    }

                    // The action is entry id*4 and the three keys are the next three entries. The
                    // loop only runs when GetSelYMax found a non-null block, and every id it
                    // reaches has a complete group of four.
                    StringBuilder action = level.blockText[fieldBlockUser].Length > id*4 ? level.blockText[fieldBlockUser][id*4] : null;
                    StringBuilder key1 = level.blockText[fieldBlockUser].Length > id * 4 +1 ? level.blockText[fieldBlockUser][id * 4 + 1] : null;
                    StringBuilder key2 = level.blockText[fieldBlockUser].Length > id * 4 + 2 ? level.blockText[fieldBlockUser][id * 4 + 2] : null;
                    StringBuilder key3 = level.blockText[fieldBlockUser].Length > id * 4 + 3 ? level.blockText[fieldBlockUser][id * 4 + 3] : null;
                    if (selY == id)
                    {
                        // The selected-line highlight spans the full component width rather than a
                        // single column.
                        UIRender.DrawRect(new Rectangle((int)drawsLoc.X, (int)(drawsLoc.Y + cellLine * id * scale - scroll * scale), (int)(cellWidth * scale), (int)(cellLine * scale)), alpha * uiComponent.GetFloatData(FIELD_SEL_BOX_ALPHA) * localAlpha, uiComponent.GetIntData(FIELD_SEL_BOX_TYPE), 1, scale, interfaceTex);
                    }
                    // The selected line draws text at full alpha; other lines draw at half.
                    float textAlpha = 1;
                    if (selY == id)
                    {
                        textAlpha = 1;
                    }
                    else
                    {
                        textAlpha = 0.5f;
                    }
                    if (action != null)
                    {
                        // The action text is raised 8 scaled units and given the action column
                        // width less 20 as its width argument.
                        Seltenix.hud.Text.DrawText(action, textLoc + new Vector2(0, -8f * scale), new Color(1, 1, 1, alpha * textAlpha * localAlpha), 0.6f * scale, cellAlign, colWidth * scale - 20 * scale, false, false);
                    }
                    // The factor of 0 makes the key-cell highlight fill its whole cell.
                    float selHighlightPad = 4f * scale * 0;
                    if (selY == id)
                    {
                        // The key-cell highlight needs a column as well; inactive components have
                        // selX -1 and show only the line highlight.
                        if (selX > -1)
                        {
                            Rectangle selRect = new Rectangle((int)(drawsLoc.X + colWidth * scale + selX * keyColWidth * scale + selHighlightPad), (int)(drawsLoc.Y + cellLine * id * scale - scroll * scale + selHighlightPad), (int)(keyColWidth * scale - selHighlightPad*2), (int)(cellLine * scale - selHighlightPad*2));
                            UIRender.DrawRect(selRect, alpha * uiComponent.GetFloatData(FIELD_SEL_CELL_ALPHA) * localAlpha, uiComponent.GetIntData(FIELD_SEL_CELL_TYPE), 1, scale, interfaceTex);
                        }
                    }
                    for (int dx=0;dx<3;dx++)
                    {
                        StringBuilder keyText = dx == 0 ? key1 : dx == 1 ? key2: key3;
                        if (keyText != null)
                        {
                            // Key text always uses alignment 0, whatever the alignment field says,
                            // and starts at the left of its key column.
                            Seltenix.hud.Text.DrawText(keyText, new Vector2(textLoc.X + scale * colWidth + keyColWidth * scale * dx, textLoc.Y - 8f * scale), new Color(1, 1, 1, alpha * textAlpha * localAlpha), 0.6f * scale, 0, keyColWidth * scale - 20 * scale, false, false);
                        }
                    }
                }
            }

            // The scroll bar sits right of the width, with a length of the unscaled height plus 6.
            // It is given the line count and the number of lines that fit, which is height divided
            // by line height.
            UIRender.DrawScrollBar(drawsLoc + new Vector2(uiComponent.GetFloatData(FIELD_WIDTH) * scale + 3 * scale, -3 * scale), uiComponent.GetFloatData(FIELD_HEIGHT) + 6, scale, scroll, maxScroll, idCount, (float)uiComponent.GetFloatData(FIELD_HEIGHT) / (float)uiComponent.GetFloatData(FIELD_LINE), alpha, interfaceTex);

        }
        /// <summary>
        /// One selectable column for each of the three key cells; the action column cannot be
        /// selected.
        /// </summary>
        public override int GetSelXMax(UIComponent uiComponent)
        {
            return 3;
        }

        /// <summary>
        /// The scroll range covers the stored line count beyond the first 7, times the line height
        /// held in the Line field. Example: 10 lines of height 40 give 120, and 7 or fewer give 0.
        /// </summary>
        public override float GetMaxScroll(UIComponent uiComponent)
        {
            float colWidth = uiComponent.GetFloatData(FIELD_LINE);
            int idCount = uiComponent.GetIntData(FIELD_LINE_COUNT);
            if (idCount > 7)
            {
                idCount -= 7;
                return colWidth * idCount;
            }
            return 0;
        }

        /// <summary>
        /// Maps each field id to its display label; unknown ids fall back to the base class.
        /// </summary>
        public override string GetFieldName(int field)
        {
            switch (field)
            {
                case (FIELD_HEIGHT):
                    return "Height";
                case (FIELD_SEL_CELL_ALPHA):
                    return "Sel Cell Alpha";
                case (FIELD_SEL_CELL_TYPE):
                    return "Sel Cell Type";
                case (FIELD_KEY_COL_WIDTH):
                    return "Key Column Width";
                case (FIELD_KEY_BOX_TYPE):
                    return "Key Box Type";
                case (FIELD_BOX_ALPHA):
                    return "Box Alpha";
                case (FIELD_BOX_TYPE):
                    return "Box Type";
                case (FIELD_SEL_BOX_ALPHA):
                    return "Sel Box Alpha";
                case (FIELD_SEL_BOX_TYPE):
                    return "Sel Box Type";
                case (FIELD_TEXT):
                    return "Text";
                case (FIELD_LOC_X):
                    return "Loc X";
                case (FIELD_LOC_Y):
                    return "Loc Y";
                case (FIELD_ALIGN):
                    return "Alignment";
                case (FIELD_WIDTH):
                    return "Width";
                case (FIELD_SIZING_IDX):
                    return "Sizing Idx";
                case (FIELD_LINE):
                    return "Line";
                case (FIELD_LINE_COUNT):
                    return "Line Count";
                case (FIELD_DATA_IDX):
                    return "Data Idx";
                case (FIELD_COL_WIDTH):
                    return "Col Width";
                default:
                    return base.GetFieldName(field);
            }
        }
    }
}
