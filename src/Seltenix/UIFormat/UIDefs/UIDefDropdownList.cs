/*
 * Describes how a two-column dropdown list component is measured, drawn and scrolled. It reads its
 * layout and style settings from the component's field values and its content from the screen's
 * level. Each row's label comes from the first half of level.blockText[dataIdx] and its value from
 * the second half, so row counts are that array's length halved. The level's selY, selDropDown,
 * dropText and dropdownScroll fields hold the highlighted row and the open list. GetSelYMax and
 * Draw switch to the open list when selDropDown is above -1, and GetMaxScroll limits scrolling to
 * match the eight entries Draw shows at once.
 */
using System;
using System.Collections.Generic;
using Common;
using System.Text;
using ProjectMage.player.menu;
using Steamworks;
using static Common.Constants;
using static Common.ScrollManager;


namespace Seltenix.UIFormat.UIDefs
{
    /**
     * A formatting rule for a dropdown list
     */
    public class UIDefDropdownList : UIDefBase
    {
        /// <summary>
        /// The FIELD_ constants are the ids passed to GetIntData, GetFloatData and GetFieldIdx to
        /// read a component's settings. GetUIDefFields, GetFieldName and the measuring and drawing
        /// code must all use the same id for the same setting.
        /// </summary>
        public const int FIELD_LOC_X = 0;
        public const int FIELD_LOC_Y = 1;
        public const int FIELD_WIDTH = 2;
        public const int FIELD_LINE = 3;
        public const int FIELD_ALIGN = 4;
        public const int FIELD_TEXT = 5;
        public const int FIELD_LINE_COUNT = 6;
        public const int FIELD_DATA_IDX = 7;
        public const int FIELD_SIZING_IDX = 8;
        public const int FIELD_COL_WIDTH = 9;
        public const int FIELD_BOX_TYPE = 10;
        public const int FIELD_BOX_ALPHA = 11;
        public const int FIELD_SEL_BOX_TYPE = 12;
        public const int FIELD_SEL_BOX_ALPHA = 13;
        public const int FIELD_DROP_BOX_TYPE = 14;
        public const int FIELD_DROP_BOX_ALPHA = 15;
        public const int FIELD_DROP_BACK_BOX_TYPE = 16;
        public const int FIELD_DROP_BACK_BOX_ALPHA = 17;

        public UIDefDropdownList()
        {
            name = "Dropdown List";
        }

        /// <summary>
        /// Each entry pairs a field id with the kind of value stored for it. Every id read
        /// elsewhere in this class appears here exactly once.
        /// </summary>
        public override List<UIDefField> GetUIDefFields()
        {
            return new List<UIDefField>(){new UIDefField(FIELD_TEXT, UIDefField.TY_STRING), 
                new UIDefField(FIELD_DATA_IDX, UIDefField.TY_INT), new UIDefField(FIELD_SIZING_IDX, UIDefField.TY_INT),
                new UIDefField(FIELD_BOX_TYPE, UIDefField.TY_STYLE), new UIDefField(FIELD_BOX_ALPHA, UIDefField.TY_FLOAT), 
                new UIDefField(FIELD_SEL_BOX_TYPE, UIDefField.TY_STYLE), new UIDefField(FIELD_SEL_BOX_ALPHA, UIDefField.TY_FLOAT),
                new UIDefField(FIELD_DROP_BOX_TYPE, UIDefField.TY_STYLE), new UIDefField(FIELD_DROP_BOX_ALPHA, UIDefField.TY_FLOAT),
                new UIDefField(FIELD_DROP_BACK_BOX_TYPE, UIDefField.TY_STYLE), new UIDefField(FIELD_DROP_BACK_BOX_ALPHA, UIDefField.TY_FLOAT),
                new UIDefField(FIELD_ALIGN, UIDefField.TY_ALIGNMENT),
                new UIDefField(FIELD_LOC_X, UIDefField.TY_FLOAT),
                new UIDefField(FIELD_LOC_Y, UIDefField.TY_FLOAT),
                new UIDefField(FIELD_WIDTH, UIDefField.TY_FLOAT),
                new UIDefField(FIELD_LINE, UIDefField.TY_FLOAT),
                new UIDefField(FIELD_LINE_COUNT, UIDefField.TY_INT), 
                new UIDefField(FIELD_COL_WIDTH, UIDefField.TY_FLOAT)};
        }

        public override Rectangle GetBounds(UIComponent uiComponent)
        {
            int margin = 8;
            int dataIdx = uiComponent.GetIntData(FIELD_DATA_IDX);
            ProjectMage.player.menu.LevelBase level = uiComponent.screen.level;

            // Labels and values share one array, so rows are half its length: 6 entries give 3
            // rows. With no array for this data index the list still reserves one row.
            int lineCount = (level.blockText != null && level.blockText.Count > dataIdx && level.blockText[dataIdx] != null) ? level.blockText[dataIdx].Length / 2 : 1;
            return new Rectangle((int)uiComponent.GetFloatData(FIELD_LOC_X) - margin, (int)uiComponent.GetFloatData(FIELD_LOC_Y) - margin, (int)uiComponent.GetFloatData(FIELD_WIDTH) + margin * 2, (int)(lineCount * uiComponent.GetFloatData(FIELD_LINE)) + margin * 2);
        }

        public override bool CanResize()
        {
            return true;
        }

        /// <summary>
        /// The height is never stored; it is the row count times the line height. A list therefore
        /// grows or shrinks as the level's text changes.
        /// </summary>
        public override Rectangle GetRect(UIComponent uiComponent)
        {
            int dataIdx = uiComponent.GetIntData(FIELD_DATA_IDX);
            ProjectMage.player.menu.LevelBase level = uiComponent.screen.level;

            int lineCount = (level.blockText != null && level.blockText.Count > dataIdx && level.blockText[dataIdx] != null) ? level.blockText[dataIdx].Length / 2 : 1;
            return new Rectangle((int)uiComponent.GetFloatData(FIELD_LOC_X), 
                (int)uiComponent.GetFloatData(FIELD_LOC_Y), 
                (int)uiComponent.GetFloatData(FIELD_WIDTH), (int)(lineCount * uiComponent.GetFloatData(FIELD_LINE)));
        }

        public override int GetDataIdx(UIComponent uiComponent)
        {
            return uiComponent.GetIntData(FIELD_DATA_IDX);
        }

        public override int GetSizingIdx(UIComponent uiComponent)
        {
            return uiComponent.GetIntData(FIELD_SIZING_IDX);
        }

        /// <summary>
        /// Only position and width are written back; rect.Height is ignored because GetRect derives
        /// the height from the row count.
        /// </summary>
        public override void SetRect(UIComponent uIComponent, Rectangle rect)
        {
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_LOC_X)].fData = rect.X;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_LOC_Y)].fData = rect.Y;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_WIDTH)].fData = rect.Width;
        }

        public override bool GetCanSel(UIComponent uiComponent)
        {
            return true;
        }

        /// <summary>
        /// While a dropdown is open and dropText exists, the selectable range is the open list's
        /// entry count instead of the row count. Otherwise it is the number of rows, or 0 with no
        /// text.
        /// </summary>
        public override int GetSelYMax(UIComponent uiComponent)
        {
            int dataIdx = uiComponent.GetIntData(FIELD_DATA_IDX);
            int elements = 0;
            ProjectMage.player.menu.LevelBase level = uiComponent.screen.level;
            if (level.blockText != null && level.blockText.Count > dataIdx && level.blockText[dataIdx] != null)
            {
                elements = level.blockText[dataIdx].Length / 2;
            }
            if (level.dropText != null && level.selDropDown > -1)
            {
                elements = level.dropText.Count;
            }

            return elements;
        }

        /// <summary>
        /// First draws every row as a label box and a value box, then, if a dropdown is open, draws
        /// its entries over the value column starting at the selected row. Hover regions are
        /// registered for whichever set currently takes input.
        /// </summary>
        public override void Draw(Texture2D interfaceTex, Vector2 loc, float scale, UIComponent uiComponent, float alpha)
        {
            float width = uiComponent.GetFloatData(FIELD_WIDTH);
            float colWidth = uiComponent.GetFloatData(FIELD_COL_WIDTH);
            float line = uiComponent.GetFloatData(FIELD_LINE);
            Vector2 linePos = new Vector2(loc.X + uiComponent.GetFloatData(FIELD_LOC_X) * scale, loc.Y + uiComponent.GetFloatData(FIELD_LOC_Y) * scale);
            float textWidth = width * scale;
            float moveX = 0;
            float moveY = 8;
            // Alignment 1 centres text (half the width, no inset). Alignment 2 anchors it at the
            // right edge with an 8-unit inset pulling it back in. Any other value keeps it at the
            // left edge with an 8-unit inset.
            int align = uiComponent.GetIntData(FIELD_ALIGN);
            if (align == 1)
            {
                moveX = 0.5f;
                moveY = 0;
            }
            if (align == 2)
            {
                moveX = 1;
                moveY = -moveY;
            }
            // The Line Count field only seeds dropElements, as half its value, for when no
            // dropText list exists. The row count is then taken from the level's text instead.
            int elements = uiComponent.GetIntData(FIELD_LINE_COUNT);
            int selY = 0;
            int selDropDown = 1;
            int dropElements = elements / 2;
            float dropdownScroll = 0;
            int dataIdx = uiComponent.GetIntData(FIELD_DATA_IDX);
            elements = 0;
            ProjectMage.player.menu.LevelBase level = uiComponent.screen.level;
            if (level.blockText != null && level.blockText.Count > dataIdx && level.blockText[dataIdx] != null)
            {
                elements = level.blockText[dataIdx].Length / 2;
            }
            // Only the active component shows a highlighted row; -1 matches no row index, so
            // inactive lists draw every row dimmed.
            if (level.IsActiveComponent(uiComponent))
            {
                selY = level.selY;
            }
            else
            {
                selY = -1;
            }
            selDropDown = level.selDropDown;

            if (level.selDropDown > -1 && level.dropText != null)
            {
                dropElements = level.dropText.Count;
            }
            dropdownScroll = level.dropdownScroll;
            // Each row sits line * i units below the list's top.
            for (int i = 0; i < elements; i++)
            {
                Vector2 textPos = linePos + new Vector2(moveX * textWidth, 0) + new Vector2(moveY, 32 + (line * i)) * scale;

                // The left box spans colWidth and uses the Box style. The right box fills the rest
                // of the width and uses the Drop Box style.
                UIRender.DrawRect(new Rectangle((int)linePos.X, (int)(linePos.Y + line * i * scale), (int)(colWidth * scale), (int)(line * scale)), alpha * uiComponent.GetFloatData(FIELD_BOX_ALPHA), uiComponent.GetIntData(FIELD_BOX_TYPE), 1f, scale, interfaceTex);
                UIRender.DrawRect(new Rectangle((int)(linePos.X + colWidth * scale), (int)(linePos.Y + line * i * scale), (int)((width - colWidth) * scale), (int)(line * scale)), alpha * uiComponent.GetFloatData(FIELD_DROP_BOX_ALPHA), uiComponent.GetIntData(FIELD_DROP_BOX_TYPE), 1f, scale, interfaceTex);

                StringBuilder txt = level.blockText[dataIdx][i];
                // The value for row i lives elements entries further on. If the array is too
                // short, the row draws without a value.
                StringBuilder txt2 = (level.blockText[dataIdx] != null && level.blockText[dataIdx].Length > i + elements) ? level.blockText[dataIdx][i + elements] : null;
                if (selY == i)
                {
                    UIRender.DrawRect(new Rectangle((int)linePos.X, (int)(linePos.Y + line * i * scale), (int)(width * scale), (int)(line * scale)), alpha * uiComponent.GetFloatData(FIELD_SEL_BOX_ALPHA), uiComponent.GetIntData(FIELD_SEL_BOX_TYPE), 1f, scale, interfaceTex);
                }

                // The highlighted row draws its text at full alpha and the others at half.
                float thisAlpha = 1;
                if (selY == i)
                {
                    thisAlpha = 1;
                }
                else
                {
                    thisAlpha = 0.5f;
                }
                // Label text is wrapped to the left column less 16 units, and the value text to
                // the right column less 16. The value is always drawn with alignment 0, whatever
                // the Alignment field says.
                Seltenix.hud.Text.DrawText(txt, textPos + new Vector2(-4, -8) * scale, new Color(1f, 1f, 1f, alpha * thisAlpha), 0.6f * scale, align, scale * (colWidth - 16));
                Vector2 textPos2 = textPos;
                textPos2.X += scale * colWidth;
                if (txt2 != null)
                {
                    Seltenix.hud.Text.DrawText(txt2, textPos2 + new Vector2(-4, -8) * scale, new Color(1f, 1f, 1f, alpha * thisAlpha), 0.6f * scale, 0, scale * (width - colWidth - 16));
                }
                // Rows only react to the mouse while no dropdown is open. The row index goes in
                // the second index argument, while open-list entries later use the third.
                if (selDropDown == -1)
                {
                    uiComponent.screen.level.CheckMouseHover(uiComponent, linePos + new Vector2(0, line * i * scale), width * scale, line * scale, -1, i, -1);
                }

            }
            // The open list is drawn over the value column, starting at the selected row's height.
            if (selDropDown > -1)
            {
                // At most 8 entries are visible at once; GetMaxScroll uses the same limit.
                int dVis = dropElements;
                if (dVis > 8)
                {
                    dVis = 8;
                }
                Vector2 dropLoc = new Vector2(5,5) * scale;
                float yMax = linePos.Y + line * selY * scale + dVis * line * scale;
                float dataMax = ScrollManager.screenSize.Y * 0.9f;
                float offset = yMax - dataMax;
                if (offset > 0)
                {
                    dropLoc.Y -= offset;
                }
                // The backing box covers exactly the visible entries and uses the Drop Back Box
                // style.
                UIRender.DrawRect(new Rectangle((int)(linePos.X + colWidth * scale + dropLoc.X), (int)(linePos.Y + line * selY * scale + dropLoc.Y), (int)((width - colWidth) * scale), (int)(dVis * line * scale)), alpha * uiComponent.GetFloatData(FIELD_DROP_BACK_BOX_ALPHA), uiComponent.GetIntData(FIELD_DROP_BACK_BOX_TYPE), 1f, scale, interfaceTex);

                for (int i = 0; i < dropElements; i++)
                {
                    // Entries move up by dropdownScroll, which is in unscaled units like line and
                    // is multiplied by scale with it.
                    Vector2 textPos = linePos + new Vector2(moveX * textWidth + colWidth * scale, 0) + new Vector2(moveY, 32 + (line * (i + selY) - dropdownScroll)) * scale + dropLoc;

                    float lineAlpha = 1;
                    if (dropdownScroll > line * i)
                    {
                        lineAlpha -= (dropdownScroll - line * i) * 0.1f;
                        if (lineAlpha < 0)
                        {
                            lineAlpha = 0;
                        }
                    }
                    // Entries below the last visible slot fade the same way, by 0.1 per unit past
                    // its position.
                    if (i * line > dropdownScroll + (dVis - 1) * line)
                    {
                        lineAlpha -= (i * line - (dropdownScroll + (dVis - 1) * line)) * 0.1f;
                        if (lineAlpha < 0)
                        {
                            lineAlpha = 0;
                        }
                    }

                    // Entries with no alpha left are neither drawn nor registered for hover, so
                    // hidden entries cannot be picked with the mouse.
                    if (lineAlpha > 0)
                    {
                        UIRender.DrawRect(new Rectangle((int)(linePos.X + colWidth * scale + dropLoc.X), (int)(linePos.Y + line * (i + selY) * scale - (dropdownScroll * scale) + dropLoc.Y), (int)((width - colWidth) * scale), (int)(line * scale)), alpha * uiComponent.GetFloatData(FIELD_BOX_ALPHA) * lineAlpha, uiComponent.GetIntData(FIELD_BOX_TYPE), 1f, scale, interfaceTex);

                        StringBuilder txt = (level.dropText != null && level.dropText.Count > i) ? level.dropText[i] : null;
                        if (txt != null)
                        {
                            Seltenix.hud.Text.DrawText(txt, textPos, new Color(1f, 1f, 1f, alpha * lineAlpha), 0.6f * scale, align);
                        }
                        // selDropDown is the highlighted index within the open list, so only that
                        // entry gets the selection box.
                        if (selDropDown == i)
                        {
                            UIRender.DrawRect(new Rectangle((int)(linePos.X + colWidth * scale + dropLoc.X), (int)(linePos.Y + line * (i + selY) * scale - (dropdownScroll * scale) + dropLoc.Y), (int)((width - colWidth) * scale), (int)(line * scale)), alpha * uiComponent.GetFloatData(FIELD_SEL_BOX_ALPHA) * lineAlpha, uiComponent.GetIntData(FIELD_SEL_BOX_TYPE), 1f, scale, interfaceTex);
                        }
                        // The third index argument carries the open-list entry index, with the row
                        // index left at -1.
                        uiComponent.screen.level.CheckMouseHover(uiComponent, linePos + new Vector2(colWidth * scale + dropLoc.X, line * (i + selY) * scale - (dropdownScroll * scale) + dropLoc.Y), (width - colWidth) * scale, line * scale, -1, -1, i);
                    }

                }
            }
        }

        public override float GetMaxScroll(UIComponent uiComponent)
        {
            int dropElements = 1;
            ProjectMage.player.menu.LevelBase level = uiComponent.screen.level;

            if (level.dropText != null && level.dropText.Count > 0)
            {
                dropElements = level.dropText.Count;
            }
            float line = uiComponent.GetFloatData(FIELD_LINE);
            if (dropElements > 8)
            {
                dropElements -= 8;
                return line * dropElements;
            }
            return 0;
        }

        /// <summary>
        /// Maps each field id to the label shown for it. Ids not defined here fall through to the
        /// base class.
        /// </summary>
        public override string GetFieldName(int field)
        {
            switch (field)
            {
                case FIELD_DROP_BOX_ALPHA:
                    return ("Drop Box Alpha");
                case FIELD_DROP_BOX_TYPE:
                    return ("Drop Box Type");
                case FIELD_DROP_BACK_BOX_ALPHA:
                    return ("Drop Back Box Alpha");
                case FIELD_DROP_BACK_BOX_TYPE:
                    return ("Drop Back Box Type");
                case FIELD_BOX_ALPHA:
                    return ("Box Alpha");
                case FIELD_BOX_TYPE:
                    return ("Box Type");
                case FIELD_SEL_BOX_ALPHA:
                    return ("Sel Box Alpha");
                case FIELD_SEL_BOX_TYPE:
                    return ("Sel Box Type");
                case FIELD_TEXT:
                    return ("Text");
                case FIELD_LOC_X:
                    return ("Loc X");//fshrink
                case FIELD_LOC_Y:
                    return ("Loc Y");//fshrink
                case FIELD_ALIGN:
                    return ("Alignment");//listInt
                case FIELD_WIDTH:
                    return ("Width");//fshrink
                case FIELD_SIZING_IDX:
                    return ("Sizing Idx");//int
                case FIELD_LINE:
                    return ("Line");//fshrink
                case FIELD_LINE_COUNT:
                    return ("Line Count");//int
                case FIELD_DATA_IDX:
                    return ("Data Idx");//int
                case FIELD_COL_WIDTH:
                    return ("Col Width");//fshrink
                default:
                    return base.GetFieldName(field);
            }
        }

    }
}
