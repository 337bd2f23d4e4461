/*
 * Draws a selectable list whose rows are the StringBuilder array at blockText[Data Idx] on the
 * screen's level. The row count comes from that array, not from any stored height. Rows can stack
 * vertically, run horizontally at a fixed pitch, or split into two columns. GetBounds and GetRect
 * each repeat the same row-count rules: halved and rounded up for columns, and one row for
 * horizontal lists. Draw marks the level's current selection only when the level reports this
 * component as active, and it passes every row's area to the level's mouse hover check. Draw can
 * also add per-row icons from level.icons and rune text. GetSelXMax and GetSelYMax report the row
 * count along the list's axis for selection movement.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Common;
using ConstVals = Seltenix.UIFormat.UIDefs.UIDefField;

using Seltenix;

namespace Seltenix.UIFormat.UIDefs
{
    // A list
    public class UIDefOptionList : UIDefBase
    {
        /// <summary>
        /// These are field ids, not array slots. The component's field array is reached through
        /// GetFieldIdx.
        /// </summary>
        public const int FIELD_LOC_X = 0, FIELD_LOC_Y = 1, FIELD_WIDTH = 2, FIELD_LINE = 3, FIELD_TEXT = 4, FIELD_DATA_IDX = 5, FIELD_LINE_COUNT = 6, FIELD_ALIGN = 7, FIELD_POINTER_SIZE = 8, FIELD_TEXT_MARGIN = 9, FIELD_SEL_BOX = 10, FIELD_SEL_ALPHA = 11, FIELD_POINTER_X = 12, FIELD_SIZING_IDX = 13, FIELD_SEL_ALPHA_ADD = 14, FIELD_USE_ICONS = 15, FIELD_ICON_SIZE = 16, FIELD_ICON_X = 17, FIELD_HORIZONTAL = 18, FIELD_USE_Y_ADJUST = 19, FIELD_Y_ADJUST_IDX = 20, FIELD_Y_ADJUST_VAL = 21, FIELD_HORIZONTAL_WIDTH = 22, FIELD_COLUMNS = 23, FIELD_RUNES = 24, FIELD_STRETCH_TEXT = 25;

        public UIDefOptionList()
        {
            this.name = "Option List";
        }

        /// <summary>
        /// Each entry pairs an id with its value type. The list order differs from the id order.
        /// </summary>
        public override List<UIDefField> GetUIDefFields()
        {
            return new List<UIDefField>
            {
                new UIDefField(UIDefOptionList.FIELD_TEXT, ConstVals.TYPE_TEXT),
                new UIDefField(UIDefOptionList.FIELD_USE_ICONS, ConstVals.TYPE_BOOLEAN), 
                new UIDefField(UIDefOptionList.FIELD_ICON_SIZE, ConstVals.TYPE_FLOAT), 
                new UIDefField(UIDefOptionList.FIELD_ICON_X, ConstVals.TYPE_FLOAT), 
                new UIDefField(UIDefOptionList.FIELD_DATA_IDX, ConstVals.TYPE_INT),
                new UIDefField(UIDefOptionList.FIELD_SIZING_IDX, ConstVals.TYPE_INT),
                new UIDefField(UIDefOptionList.FIELD_ALIGN, ConstVals.TY_ALIGNMENT),
                new UIDefField(UIDefOptionList.FIELD_TEXT_MARGIN, ConstVals.TYPE_FLOAT),
                new UIDefField(UIDefOptionList.FIELD_LOC_X, ConstVals.TYPE_FLOAT),
                new UIDefField(UIDefOptionList.FIELD_LOC_Y, ConstVals.TYPE_FLOAT),
                new UIDefField(UIDefOptionList.FIELD_WIDTH, ConstVals.TYPE_FLOAT),
                new UIDefField(UIDefOptionList.FIELD_STRETCH_TEXT, ConstVals.TYPE_BOOLEAN), 
                new UIDefField(UIDefOptionList.FIELD_LINE, ConstVals.TYPE_FLOAT),
                new UIDefField(UIDefOptionList.FIELD_LINE_COUNT, ConstVals.TYPE_INT),
                new UIDefField(UIDefOptionList.FIELD_POINTER_SIZE, ConstVals.TYPE_FLOAT),
                new UIDefField(UIDefOptionList.FIELD_POINTER_X, ConstVals.TYPE_FLOAT),
                new UIDefField(UIDefOptionList.FIELD_SEL_BOX, ConstVals.TYPE_BOX_TYPE),
                new UIDefField(UIDefOptionList.FIELD_SEL_ALPHA, ConstVals.TYPE_FLOAT),
                new UIDefField(UIDefOptionList.FIELD_SEL_ALPHA_ADD, ConstVals.TYPE_FLOAT), 
                new UIDefField(UIDefOptionList.FIELD_HORIZONTAL, ConstVals.TYPE_BOOLEAN), 
                new UIDefField(UIDefOptionList.FIELD_HORIZONTAL_WIDTH, ConstVals.TYPE_FLOAT), 
                new UIDefField(UIDefOptionList.FIELD_USE_Y_ADJUST, ConstVals.TYPE_BOOLEAN), 
                new UIDefField(UIDefOptionList.FIELD_Y_ADJUST_IDX, ConstVals.TYPE_INT), 
                new UIDefField(UIDefOptionList.FIELD_Y_ADJUST_VAL, ConstVals.TYPE_FLOAT), 
                new UIDefField(UIDefOptionList.FIELD_COLUMNS, ConstVals.TYPE_BOOLEAN), 
                new UIDefField(UIDefOptionList.FIELD_RUNES, ConstVals.TYPE_BOOLEAN), 
                
            };
        }

        /// <summary>
        /// Bounds widen to fit the widest row's text plus Text Margin, measured at the unscaled
        /// text size 0.6. Height is the number of lines times Line, and every side is padded by 8.
        /// </summary>
        public override Rectangle GetBounds(UIComponent uiComponent)
        {
            int pad = 8;
            float w = uiComponent.GetFloatData(UIDefOptionList.FIELD_WIDTH);
            ProjectMage.player.menu.LevelBase level = uiComponent.screen.level;
            int lines = 0;
            // A missing blockText list, a Data Idx at or past its count, or a null entry leaves
            // zero rows. The bounds box is then only 16 high, made up of padding alone.
            if (level.blockText != null && level.blockText.Count > uiComponent.GetDataIdx())
            if (level.blockText[uiComponent.GetDataIdx()] != null)
            {
                lines = level.blockText[uiComponent.GetDataIdx()].Length;
            }
            float textPad = 0;
            // Rows whose StringBuilder is null add nothing to the width.
            for (int i = 0; i < lines; i++)
            {
                if (level.blockText != null && level.blockText.Count > uiComponent.GetDataIdx())
                if (level.blockText[uiComponent.GetDataIdx()] != null)
                {
                    StringBuilder s;
                    s = level.blockText[uiComponent.GetDataIdx()][i];
                    if (s != null)
                    {
                        float ww;
                        ww = hud.Text.GetStringSpace(s, 0.6f, null, 0);
                        ww += uiComponent.GetFloatData(UIDefOptionList.FIELD_TEXT_MARGIN);
                        if (ww > textPad)
                        {
                            textPad = ww;
                        }
                    }
                }
            }
            // Width can only grow here. A stored width wider than every row is kept.
            if (textPad > w)
            {
                w = textPad;
            }

            if (uiComponent.GetBooleanData(UIDefOptionList.FIELD_COLUMNS))
            {
                float orgLen = (float)lines / 2;
                lines /= 2;
                if (orgLen > lines)
                {
                    lines++;
                }
            }
            // A horizontal list is one line high however many items it has. This is checked after
            // Columns, so Horizontal wins when both are set.
            if (uiComponent.GetBooleanData(UIDefOptionList.FIELD_HORIZONTAL))
            {
                lines = 1;
            }

            float yy;
            yy = uiComponent.GetFloatData(UIDefOptionList.FIELD_LOC_Y);
            // Y adjust moves the top below the lowest bottom edge among the screen's components
            // whose sizing index equals Y Adjust Idx, then adds Y Adjust Val.
            if (uiComponent.GetBooleanData(UIDefOptionList.FIELD_USE_Y_ADJUST))
            {
                int idx = uiComponent.GetIntData(UIDefOptionList.FIELD_Y_ADJUST_IDX);

                // The search is skipped when the list's own sizing index is the target. This keeps
                // the loop from asking this same component for its bounds while they are still
                // being computed.
                if (uiComponent.GetSizingIdx() != idx)
                {
                    UIScreen rUIScreen;
                    rUIScreen = uiComponent.screen;
                    if (rUIScreen != null)
                    {
                        // A value of -1 means no match. For example, matches with bottoms 200 and
                        // 240 and a Y Adjust Val of 12 give yy 252.
                        float mod = -1;
                        for (int toRet = 0; toRet < rUIScreen.uiComponent.Count; toRet++)
                        {
                            if (rUIScreen.uiComponent[toRet].GetSizingIdx() == idx)
                            {
                                float bot = rUIScreen.uiComponent[toRet].GetBounds().Bottom;
                                if (bot > mod)
                                {
                                    mod = bot;
                                }
                            }
                        }
                        // valid
                        if (mod > -1)
                        {
                            yy = mod + uiComponent.GetFloatData(FIELD_Y_ADJUST_VAL);
                        }
                    }
                }
            }

            // The bounds use the adjusted yy, whereas GetRect below uses the stored Loc Y.
            return new Rectangle((int)uiComponent.GetFloatData(UIDefOptionList.FIELD_LOC_X) - pad, (int)yy - pad, (int)w + (pad << 1), (int)(lines * uiComponent.GetFloatData(UIDefOptionList.FIELD_LINE)) + (pad << 1));
        }

        public override bool CanResize()
        {
            return true;
        }

        /// <summary>
        /// This is the unpadded edit rectangle. It uses the stored width, not widened to fit the
        /// text, and a height of lines times Line, with the same column and horizontal rules as
        /// GetBounds.
        /// </summary>
        public override Rectangle GetRect(UIComponent uiComponent)
        {
            float w = uiComponent.GetFloatData(UIDefOptionList.FIELD_WIDTH);
            ProjectMage.player.menu.LevelBase level = uiComponent.screen.level;
            int lines = 0;
            if (level.blockText != null && level.blockText.Count > uiComponent.GetDataIdx())
            if (level.blockText[uiComponent.GetDataIdx()] != null)
            {
                lines = level.blockText[uiComponent.GetDataIdx()].Length;
            }
            if (uiComponent.GetBooleanData(UIDefOptionList.FIELD_COLUMNS))
            {
                float orgLen = (float)lines / 2;
                lines /= 2;
                if (orgLen > lines)
                {
                    lines++;
                }
            }
            if (uiComponent.GetBooleanData(UIDefOptionList.FIELD_HORIZONTAL))
            {
                lines = 1;
            }
            return new Rectangle((int)uiComponent.GetFloatData(UIDefOptionList.FIELD_LOC_X), (int)uiComponent.GetFloatData(UIDefOptionList.FIELD_LOC_Y), (int)w, (int)(lines * uiComponent.GetFloatData(UIDefOptionList.FIELD_LINE)));
        }

        public override bool GetCanSel(UIComponent uiComponent)
        {
            // a menu is always sel-able since it is entirely composed of buttons
            return true;
        }

        /// <summary>
        /// A horizontal list reports its row count as the X range and 1 as the Y range. GetSelYMax
        /// mirrors this for vertical lists. A missing or null text entry gives 0.
        /// </summary>
        public override int GetSelXMax(UIComponent uiComponent)
        {
            if (!uiComponent.GetBooleanData(FIELD_HORIZONTAL))
            {
                return 1;
            }

            ProjectMage.player.menu.LevelBase level = uiComponent.screen.level;
            int lines = 0;
            if (level.blockText != null && level.blockText.Count > uiComponent.GetDataIdx())
            {
                if (level.blockText[uiComponent.GetDataIdx()] != null)
                {
                    lines = level.blockText[uiComponent.GetDataIdx()].Length;
                }
            }

            return lines;
        }

        /// <summary>
        /// A vertical list's Y range is its row count. A horizontal list has a Y range of 1.
        /// </summary>
        public override int GetSelYMax(UIComponent uiComponent)
        {
            if (uiComponent.GetBooleanData(FIELD_HORIZONTAL))
            {
                return 1;
            }
            ProjectMage.player.menu.LevelBase level = uiComponent.screen.level;
            int lines = 0;

            if (level.blockText != null && level.blockText.Count > uiComponent.GetDataIdx())
            {
                if (level.blockText[uiComponent.GetDataIdx()] != null)
                {
                    lines = level.blockText[uiComponent.GetDataIdx()].Length;
                }
            }

            return lines;
        }

        public override void SetRect(UIComponent uIComponent, Rectangle rect)
        {
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_LOC_X)].fData = (float)rect.X;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_LOC_Y)].fData = (float)rect.Y;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_WIDTH)].fData = (float)rect.Width;
            // we cannot set height (or width if horizontal) here...
            // Range of effect is unfortunately related to the amount of options in the menu itself...
        }

        /// <summary>
        /// Works in screen space: each position is loc plus a stored value times scale. The top,
        /// box width, alignment and highlighted row are computed once. Each row then gets its
        /// selection box, pointer, hover check, optional icon, text and optional runes, in that
        /// order.
        /// </summary>
        public override void Draw(Texture2D interfaceTex, Vector2 loc, float scale, UIComponent uiComponent, float alpha)
        {
            float w = uiComponent.GetFloatData(UIDefOptionList.FIELD_WIDTH);
            // Horizontal Width is the item pitch in horizontal mode and the x offset of the second
            // column in column mode.
            float guaranteedWidth = uiComponent.GetFloatData(UIDefOptionList.FIELD_HORIZONTAL_WIDTH);
            bool columns = uiComponent.GetBooleanData(UIDefOptionList.FIELD_COLUMNS);
            float yy = loc.Y + uiComponent.GetFloatData(UIDefOptionList.FIELD_LOC_Y) * scale;

            // This is the same search as in GetBounds, except that bottoms are converted to screen
            // space with loc.Y and scale, the value is scaled, and there is no check against the
            // list's own sizing index.
            if (uiComponent.GetBooleanData(UIDefOptionList.FIELD_USE_Y_ADJUST))
            {
                int idx = uiComponent.GetIntData(UIDefOptionList.FIELD_Y_ADJUST_IDX);

                UIScreen rUIScreen;
                rUIScreen = uiComponent.screen;
                if (rUIScreen != null)
                {
                    float mod = -1;
                    for (int toRet = 0; toRet < rUIScreen.uiComponent.Count; toRet++)
                    {
                        if (rUIScreen.uiComponent[toRet].GetSizingIdx() == idx)
                        {
                            float bot = loc.Y + rUIScreen.uiComponent[toRet].GetBounds().Bottom * scale;
                            if (bot > mod)
                            {
                                mod = (float)bot;
                            }
                        }
                    }
                    // valid
                    if (mod > -1)
                    {
                        yy = mod + uiComponent.GetFloatData(FIELD_Y_ADJUST_VAL) * scale;
                    }
                }
            }

            Vector2 offset = new Vector2(loc.X + uiComponent.GetFloatData(UIDefOptionList.FIELD_LOC_X) * scale, yy);
            float boxW = w * scale;
            float boxOffsetX = 0; // offset for the packing of numbers/icons
            float textPad = uiComponent.GetFloatData(UIDefOptionList.FIELD_TEXT_MARGIN) * scale;
            // Alignment 1 anchors the text at the box centre. Alignment 2 anchors it at the right
            // edge and negates the margin, so the text sits inside that edge.
            int align = uiComponent.GetIntData(UIDefOptionList.FIELD_ALIGN);
            if (align == 1)
            {
                boxOffsetX = 0.5f;
            }
            if (align == 2)
            {
                boxOffsetX = 1;
                textPad = -textPad;
            }
            StringBuilder s = null;

            ProjectMage.player.menu.LevelBase level;
            level = uiComponent.screen.level;
            
            // The row count stays zero, so nothing is drawn, unless blockText has a non-null entry
            // at Data Idx.
            int blockLines = 0;
            if (level.blockText != null)
            {
                if (level.blockText.Count > uiComponent.GetDataIdx())
                {
                    if (level.blockText[uiComponent.GetDataIdx()] != null)
                    {
                        blockLines = level.blockText[uiComponent.GetDataIdx()].Length;
                    }
                }
            }

            // The selection axis follows the layout: selX for horizontal lists and selY otherwise.
            // An inactive list uses -1, so no row gets the extra alpha or the pointer.
            int cLine;
            cLine = level.selY;
            if (uiComponent.GetBooleanData(FIELD_HORIZONTAL))
            {
                cLine = level.selX;
            }
            if (!level.IsActiveComponent(uiComponent))
            {
                cLine = -1;
            }

            // This measures the widest row at the drawn scale. In column mode it stays 0, so the
            // box keeps its stored width.
            float textWidth = 0;
            for (int i = 0; i < blockLines; i++)
            {
                if (level.blockText != null)
                {
                    if (level.blockText.Count > uiComponent.GetDataIdx())
                    {
                        if (level.blockText[uiComponent.GetDataIdx()] != null)
                        {
                            s = level.blockText[uiComponent.GetDataIdx()][i];
                            if (s != null)
                            {
                                float ww;
                                ww = hud.Text.GetStringSpace(s, 0.6f * scale, null, 0);

                                if (ww > textWidth && !columns)
                                {
                                    textWidth = ww;
                                }
                            }
                        }
                    }
                }
            }

            // The box width grows to the margin plus the widest text. With right alignment the
            // margin is negative, so it is subtracted here.
            if (textPad + textWidth > boxW)
            {
                boxW = textPad + textWidth;
            }
            for (int i = 0; i < blockLines; i++)
            {
                Vector2 xy;
                xy = offset;
                // Horizontal rows step right by Horizontal Width, and vertical rows step down by
                // Line, both scaled.
                if (uiComponent.GetBooleanData(UIDefOptionList.FIELD_HORIZONTAL))
                {
                    xy.X += i * guaranteedWidth * scale;
                }
                else
                {
                    xy.Y += i * uiComponent.GetFloatData(UIDefOptionList.FIELD_LINE) * scale;
                }

                // Column mode replaces the vertical position. With 5 rows orgLen is 3: rows 0 to 2
                // form the first column, and rows 3 and 4 land on rows 0 and 1, shifted right by
                // Horizontal Width.
                if (columns)
                {
                    int orgLen = blockLines;
                    float a = (float)orgLen / 2;
                    orgLen = orgLen / 2;
                    if (a > orgLen)
                    {
                        orgLen++;
                    }
                    xy.Y = offset.Y + (i % orgLen) * uiComponent.GetFloatData(UIDefOptionList.FIELD_LINE) * scale;
                    if (i >= orgLen)
                    {
                        xy.X += guaranteedWidth * scale;
                    }
                }

                // Stretch Text sizes every row box to the stored width instead of the widened box.
                // The hover area still uses boxW.
                float actualWidth = boxW;
                if (uiComponent.GetBooleanData(FIELD_STRETCH_TEXT))
                {
                    actualWidth = w * scale;
                }

                // Each row box uses Sel Alpha times alpha, plus Sel Alpha Add times alpha on the
                // highlighted row. Sel Box picks the box style.
                UIRender.DrawRect(new Rectangle((int)xy.X, (int)xy.Y, (int)actualWidth, (int)(uiComponent.GetFloatData(UIDefOptionList.FIELD_LINE) * scale)), uiComponent.GetFloatData(UIDefOptionList.FIELD_SEL_ALPHA) * alpha + (i == cLine ? uiComponent.GetFloatData(UIDefOptionList.FIELD_SEL_ALPHA_ADD) : 0) * alpha, uiComponent.GetIntData(UIDefOptionList.FIELD_SEL_BOX), scale, interfaceTex);
                if (i == cLine)
                {
                    // The pointer sits Pointer X from the row's left edge and at half the line
                    // height, both scaled, and its size is Pointer Size times scale.
                    UIRender.DrawPointer(xy + new Vector2(uiComponent.GetFloatData(UIDefOptionList.FIELD_POINTER_X), uiComponent.GetFloatData(UIDefOptionList.FIELD_LINE) * 0.5f) * scale, alpha, 0f, scale * uiComponent.GetFloatData(UIDefOptionList.FIELD_POINTER_SIZE), interfaceTex);
                }
                int iconIdx;
                iconIdx = -1;
                // Icons come from level.icons by row number, not by Data Idx. One is drawn only
                // when Use Icons is on and the list has an entry for that row.
                if (uiComponent.GetBooleanData(FIELD_USE_ICONS) && level.icons != null && level.icons.Count > i)
                {
                    iconIdx = level.icons[i];
                }

                // check mouse hover
                level.CheckMouseHover(uiComponent, xy, boxW, uiComponent.GetFloatData(UIDefOptionList.FIELD_LINE) * scale, uiComponent.GetBooleanData(FIELD_HORIZONTAL) ? i : -1, !uiComponent.GetBooleanData(FIELD_HORIZONTAL) ? i : -1, -1);

                // Re-reads this row's text, the same entry the width loop measured.
                if (level.blockText != null && level.blockText.Count > uiComponent.GetDataIdx())
                {
                    s = level.blockText[uiComponent.GetDataIdx()][i];
                }

                if (iconIdx > -1)
                {
                    // The icon is centred (origin 64,64) at Icon X from the row's left edge and
                    // half a line down, scaled by Icon Size.
                    SpriteTools.sprite.Draw(interfaceTex, xy + new Vector2(uiComponent.GetFloatData(UIDefOptionList.FIELD_ICON_X), 0) * scale + new Vector2(0, uiComponent.GetFloatData(UIDefOptionList.FIELD_LINE) * 0.5f) * scale, UIRender.GetIconRect(iconIdx), new Color(1f, 1f, 1f, alpha), 0f, new Vector2(64f, 64f), scale * uiComponent.GetFloatData(FIELD_ICON_SIZE), SpriteEffects.None, 0f);
                }

                if (s != null)
                {
                    if (uiComponent.GetBooleanData(FIELD_STRETCH_TEXT))
                    {
                        // Stretched text is limited to the stored width minus the margin and a
                        // further 16 scaled units.
                        hud.Text.DrawText(s, xy + new Vector2(boxOffsetX * boxW, 0) + new Vector2(textPad, 0) + new Vector2(0, uiComponent.GetFloatData(UIDefOptionList.FIELD_LINE) * 0.5f + 1) * scale, new Color(1f, 1f, 1f, alpha), 0.6f * scale, align, w * scale - (textPad + 16 * scale));
                    }
                    else
                    {
                        // Otherwise text is limited to the box width, or in column mode to the
                        // column pitch minus the margin and 22.
                        hud.Text.DrawText(s, xy + new Vector2(boxOffsetX * boxW, 0) + new Vector2(textPad, 0) + new Vector2(0, uiComponent.GetFloatData(UIDefOptionList.FIELD_LINE) * 0.5f + 1) * scale, new Color(1f, 1f, 1f, alpha), 0.6f * scale, align, columns ? (guaranteedWidth - textPad - 22) * scale : boxW);
                    }
                    if (uiComponent.GetBooleanData(UIDefOptionList.FIELD_RUNES))
                    {

                        // Runes are placed 4 scaled units in from the right end of the box and 7.5
                        // scaled units below mid-line, and drawn with alignment value 2.
                        hud.TextRunes.DrawRunes(s, xy + new Vector2(boxW - scale * 4, 0) + new Vector2(0, uiComponent.GetFloatData(UIDefOptionList.FIELD_LINE) * 0.5f + 7.5f) * scale, new Color(1f, 1f, 1f, alpha), 0.6f * scale, 2);
                    }
                }
            }
        }

        /// <summary>
        /// Data Idx selects which blockText entry supplies the rows.
        /// </summary>
        public override int GetDataIdx(UIComponent uiComponent)
        {
            return uiComponent.GetIntData(UIDefOptionList.FIELD_DATA_IDX);
        }

        /// <summary>
        /// Exposes Sizing Idx as this list's sizing index, the value that the Y adjust searches
        /// compare against.
        /// </summary>
        public override int GetSizingIdx(UIComponent uiComponent)
        {
            return uiComponent.GetIntData(UIDefOptionList.FIELD_SIZING_IDX);
        }

        /// <summary>
        /// These are the editor labels. Ids not handled here fall through to the base class.
        /// </summary>
        public override string GetFieldName(int field)
        {
            switch (field)
            {
                case FIELD_STRETCH_TEXT:
                    {
                        return "Stretch Text";
                    }
                case FIELD_RUNES:
                    {
                        return "Runes";
                    }
                case FIELD_Y_ADJUST_VAL:
                    {
                        return "Y Adjust Val";

                    }
                case FIELD_USE_Y_ADJUST:
                    {
                        return "Use Y Adjust";
                    }
                case FIELD_HORIZONTAL:
                    {
                        return "Horizontal";
                    }
                case FIELD_HORIZONTAL_WIDTH:
                    {
                        return "Horizontal Width";

                    }
                case FIELD_Y_ADJUST_IDX:
                    {
                        return "Y Adjust Idx";

                    }
                case FIELD_USE_ICONS:
                    {
                        return "Use Icons";
                    }
                case FIELD_ICON_SIZE:
                    {
                        return "Icon Size";
                    }
                case FIELD_ICON_X:
                    {
                        return "Icon X";
                    }
                case FIELD_TEXT:
                    {
                        return "Text";
                    }
                case FIELD_LOC_X:
                    {
                        return "Loc X";
                    }
                case FIELD_LOC_Y:
                    {
                        return "Loc Y";
                    }
                case FIELD_ALIGN:
                    {
                        return "Alignment";
                    }
                case FIELD_WIDTH:
                    {
                        return "Width";
                    }
                case FIELD_LINE:
                    {
                        return "Line";
                    }
                case FIELD_LINE_COUNT:
                    {
                        return "Line Count";
                    }
                case FIELD_DATA_IDX:
                    {
                        return "Data Idx";
                    }
                case FIELD_POINTER_X:
                    {
                        return "Pointer X";
                    }
                case FIELD_SEL_ALPHA:
                    {
                        return "Sel Alpha";
                    }
                case FIELD_SEL_BOX:
                    {
                        return "Sel Box";
                    }
                case FIELD_TEXT_MARGIN:
                    {
                        return "Text Margin";
                    }
                case FIELD_POINTER_SIZE:
                    {
                        return "Pointer Size";
                    }
                case FIELD_SIZING_IDX:
                    {
                        return "Sizing Idx";
                    }
                case FIELD_SEL_ALPHA_ADD:
                    {
                        return "Sel Alpha Add";
                    }
                case FIELD_COLUMNS:
                    {
                        return "Columns";
                    }
            }
            return base.GetFieldName(field);
        }
    }
}
