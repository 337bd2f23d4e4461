/*
 * Defines a scrolling text panel that shows the level's block text entry chosen by Data Idx, with
 * an optional page strip along the bottom. GetMaxScroll counts display lines from the number of
 * entries plus their embedded newlines, and turns any overflow into a scroll distance in 32-unit
 * lines. Draw reads the current scroll from the level's table keyed by Data Idx and lays each
 * entry out at 32-unit spacing, shifted by newlines in earlier entries. It fades text near the top
 * and bottom edges, then draws a scroll bar. When Pages is set, it also draws page markers and two
 * captions, taking the page numbers from the level.
 */
using Seltenix.hud;
using ProjectMage.player;
using System;
using System.Collections.Generic;
using System.Text;


using Common;
using ProjectMage.player.menu;

namespace Seltenix.UIFormat.UIDefs {
    public class UIDefTextBox : UIDefBase {

        /// <summary>
        /// Field ids are keys for each component's stored values; GetUIDefFields lists the ones
        /// this kind carries and their types.
        /// </summary>
        public const int FIELD_LOC_X = 0;
        public const int FIELD_LOC_Y = 1;
        public const int FIELD_WIDTH = 2;
        public const int FIELD_HEIGHT = 3;
        public const int FIELD_ALIGN = 4;
        public const int FIELD_TEXT = 5;
        public const int FIELD_BOX_TYPE = 6;
        public const int FIELD_DATA_IDX = 7;
        public const int FIELD_PAGES = 8;

        public UIDefTextBox() : base() {
            name = "Text Box";
        }

        public override List<UIDefField> GetUIDefFields() {
            return new List<UIDefField> {
                new UIDefField(FIELD_TEXT, UIDefField.TYPE_TEXT),
                new UIDefField(FIELD_DATA_IDX, UIDefField.TYPE_INT),
                new UIDefField(FIELD_BOX_TYPE, UIDefField.TYPE_SELECT_LIST),
                new UIDefField(FIELD_ALIGN, UIDefField.TYPE_SELECT_LIST),
                new UIDefField(FIELD_LOC_X, UIDefField.TYPE_FLOAT),
                new UIDefField(FIELD_LOC_Y, UIDefField.TYPE_FLOAT),
                new UIDefField(FIELD_WIDTH, UIDefField.TYPE_FLOAT),
                new UIDefField(FIELD_HEIGHT, UIDefField.TYPE_FLOAT),
                new UIDefField(FIELD_PAGES, UIDefField.TYPE_BOOLEAN),
            };
        }

        public override Rectangle GetBounds(UIComponent uiComponent) {
            int margin = 8;
            return new Rectangle((int)uiComponent.GetFloatData(FIELD_LOC_X) - margin, (int)uiComponent.GetFloatData(FIELD_LOC_Y) - margin, (int)uiComponent.GetFloatData(FIELD_WIDTH) + margin * 2, (int)uiComponent.GetFloatData(FIELD_HEIGHT) + margin * 2);
        }

        public override bool CanResize() {
            return true;
        }

        public override Rectangle GetRect(UIComponent uiComponent) {
            return new Rectangle((int)uiComponent.GetFloatData(FIELD_LOC_X), (int)uiComponent.GetFloatData(FIELD_LOC_Y), (int)uiComponent.GetFloatData(FIELD_WIDTH), (int)uiComponent.GetFloatData(FIELD_HEIGHT));
        }

        public override void SetRect(UIComponent uIComponent, Rectangle rect) {
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_LOC_X)].fData = rect.X;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_LOC_Y)].fData = rect.Y;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_WIDTH)].fData = rect.Width;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_HEIGHT)].fData = rect.Height;
        }

        /// <summary>
        /// Each entry counts as one line plus one for each '\n' it holds, and one extra line is
        /// added. Visible lines are floor(Height / 32), or one fewer with Pages. Example: 10
        /// entries with 2 newlines and Height 200 give 13 lines against 6 visible, so the result is
        /// 224 (256 with Pages).
        /// </summary>
        public override float GetMaxScroll(UIComponent uiComponent) {
            LevelBase level = uiComponent.screen.level;
            int lineCount = 0;
            int dataIdx = uiComponent.GetIntData(FIELD_DATA_IDX);
            float height = uiComponent.GetFloatData(FIELD_HEIGHT);
            int breakCount = 0;
            // A missing list, a list too short for Data Idx, or a null entry leaves the count at
            // zero before the extra line is added.
            if (level.blockText != null && level.blockText.Count > dataIdx && level.blockText[dataIdx] != null) {
                lineCount = level.blockText[dataIdx].Length;
                for (int l = 0; l < level.blockText[dataIdx].Length; l++) {

                    StringBuilder str = level.blockText[dataIdx][l];

                    for (int i = 0; i < str.Length; i++) {
                        if (str[i] == '\n') {
                            breakCount++;
                        }
                    }
                }
            }
            if (breakCount > 0) {
                lineCount += breakCount;
            }
            lineCount += 1;
            int maxLines = (int)(height / 32.0f);
            if (uiComponent.GetBooleanData(FIELD_PAGES)) {
                maxLines -= 1;
            }
            float maxScroll = 0.0f;
            if (lineCount > maxLines) {
                maxScroll = (lineCount - maxLines) * 32.0f;
            }
            return maxScroll;
        }

        /// <summary>
        /// Caption buffers are created on first use in Draw and reused by this instance on later
        /// frames.
        /// </summary>
        StringBuilder ltStr;
        StringBuilder rtStr;

        public override void Draw(Texture2D interfaceTex, Vector2 loc, float scale, UIComponent uiComponent, float alpha) {
            float scrollPos = 0f;
            float maxScroll = 10f;
            LevelBase level = uiComponent.screen.level;
            int dataIdx = uiComponent.GetIntData(FIELD_DATA_IDX);
            // Scroll offsets are looked up by Data Idx, so text boxes sharing an index share one
            // scroll position. With nothing stored, the offset is 0.
            if (level.componentScroll != null && level.componentScroll.ContainsKey(dataIdx)) {
                scrollPos = level.componentScroll[dataIdx];
            }
            float width = uiComponent.GetFloatData(FIELD_WIDTH);
            float height = uiComponent.GetFloatData(FIELD_HEIGHT);
            float heightOffset = 32f;

            Vector2 pos = new Vector2(loc.X + uiComponent.GetFloatData(FIELD_LOC_X) * scale, loc.Y + uiComponent.GetFloatData(FIELD_LOC_Y) * scale);
            Vector2 cellSize = new Vector2(width * scale, height * scale);
            
            // The background box uses a fixed Brite of 0.6 and the caller's alpha.
            UIRender.DrawRect(new Rectangle((int)pos.X, (int)pos.Y, (int)cellSize.X, (int)cellSize.Y), alpha, uiComponent.GetIntData(FIELD_BOX_TYPE), 0.6f, scale, interfaceTex);
            float alignX = 0.0f;
            float alignMargin = 8f;
            int align = uiComponent.GetIntData(FIELD_ALIGN);
            // Align 1 centers the text on the box with no margin. Align 2 anchors it at the right
            // edge with the 8-unit margin turned inward. Any other value gives left alignment with
            // margin 8.
            if ( align == 1 ) {
                alignX = 0.5f;
                alignMargin = 0.0f;
            }
            if (align == 2) {
                alignX = 1.0f;
                alignMargin = -alignMargin;
            }
            int lineCount = 0;
            if (level.blockText != null && level.blockText.Count > dataIdx && level.blockText[dataIdx] != null) {
                lineCount = level.blockText[dataIdx].Length;
            }
            int maxLines = (int)(height / 32f);
            maxScroll = GetMaxScroll(uiComponent);
            int breakCount = 0;
            for ( int l = 0; l < lineCount; l++ ) {
                // Entry l starts 32 + 32*l - scrollPos units below the box top, then moves down 32
                // for each newline found in earlier entries. breakCount is updated after this
                // entry is placed, so its own newlines only push later entries.
                Vector2 textPos = pos + (cellSize * new Vector2(alignX, 0f) + new Vector2(alignMargin, heightOffset + 32f * l - scrollPos) * scale);
                if (breakCount > 0) {
                    textPos.Y += breakCount * 32f * scale;
                }
                
                StringBuilder str = level.blockText[dataIdx][l];

                for ( int i = 0; i < str.Length; i++ ) {
                    if (str[i] == '\n') {
                        breakCount++;
                    }
                }

                float alphaVal = alpha;
                // Above the first line slot, alpha drops by 0.1 per unscaled unit; e.g. 5 units
                // above leaves alpha - 0.5.
                if ( textPos.Y < pos.Y + 32f * scale ) {
                    alphaVal -= ((pos.Y + 32f * scale) - textPos.Y)/scale * 0.1f;
                }
                // The bottom fade starts 10 screen pixels (not scaled) above the box bottom and
                // also drops 0.1 per unscaled unit.
                if (textPos.Y > pos.Y + cellSize.Y - 10f) {
                    alphaVal -= (textPos.Y - (pos.Y + cellSize.Y - 10f)) / scale * 0.1f;
                }

                // Text wraps at 95% of the scaled width.
                Seltenix.hud.Text.DrawText(str, textPos, new Color(1f, 1f, 1f, alphaVal), 0.6f * scale, align, uiComponent.GetFloatData(FIELD_WIDTH) * 0.95f * scale, level.player, 2, false, false);
                // The flag is set after each line and cleared once after the loop. Following lines
                // of this box see it true, and text drawn afterwards starts with it false.
                Text.lineColorSave = true;
            }
            Text.lineColorSave = false;
            // The scroll bar sits 3 units right of and above the box, and is 6 units taller than
            // Height to match.
            UIRender.DrawScrollBar(pos + new Vector2(cellSize.X + 3 * scale, -3 * scale), uiComponent.GetFloatData(FIELD_HEIGHT) + 6, scale, scrollPos, maxScroll, lineCount, maxLines, alpha, interfaceTex);
            if (uiComponent.GetBooleanData(FIELD_PAGES)) {
                int page = 0;
                int totalPages = 5;
                page = level.page;
                totalPages = level.totalPages;
                // The page strip covers the bottom 30 units of the box, drawn with box type 3 at
                // Brite 0.5. This is the row that GetMaxScroll gives up a line for.
                UIRender.DrawRect(new Rectangle((int)pos.X, (int)(pos.Y + cellSize.Y - 30f * scale), (int)cellSize.X, (int)(30f * scale)), alpha, 3, 0.5f, scale, interfaceTex);
                for (int p = 0; p < totalPages; p++) {
                    // Markers are spaced 40 units apart and centered, so with 5 pages the first
                    // sits 80 units left of center. The current page uses source x 896 and all
                    // others use 1024.
                    Vector2 pageLoc = pos + new Vector2(cellSize.X * 0.5f, cellSize.Y - 16f * scale);
                    float pageWidth = 40f * scale;
                    pageLoc.X -= pageWidth * (totalPages- 1) * 0.5f;
                    pageLoc.X += pageWidth * p;
                    SpriteTools.sprite.Draw(interfaceTex, pageLoc, new Rectangle(896 + (p != page ? 128 : 0), 704, 128, 128), new Color(1f, 1f, 1f, alpha), 0f, new Vector2(64f, 64f), scale * 0.225f, SpriteEffects.None, 0f);
                }

                if (ltStr == null) {
                    ltStr = new StringBuilder("Ⱥ");
                }
                if (rtStr == null) {
                    rtStr = new StringBuilder("Ȼ");
                }

                // Captions sit 10 units in from the bottom corners. The left one is left-aligned
                // and the right one is right-aligned.
                Text.DrawText(ltStr, pos + new Vector2(0f, cellSize.Y) + new Vector2(10f, -9) * scale, new Color(1f, 1f, 1f, alpha), 0.6f * scale * 0.8f, 0, level.player, 1);
                Text.DrawText(rtStr, pos + new Vector2(cellSize.X, cellSize.Y) + new Vector2(-10f, -9) * scale, new Color(1f, 1f, 1f, alpha), 0.6f * scale * 0.8f, 2, level.player, 1);

            }
        }

        public override string GetFieldName(int field) {
            switch (field) {
                case FIELD_TEXT: return "Text";
                case FIELD_LOC_X: return "Loc X";
                case FIELD_LOC_Y: return "Loc Y";
                case FIELD_ALIGN: return "Alignment";
                case FIELD_WIDTH: return "Width";
                case FIELD_HEIGHT: return "Height";
                case FIELD_BOX_TYPE: return "Box Type";
                case FIELD_DATA_IDX: return "Data Idx";
                case FIELD_PAGES: return "Pages";
                default: return base.GetFieldName(field);
            }
        }
    }
}
