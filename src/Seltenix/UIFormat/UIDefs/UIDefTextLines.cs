/*
 * Defines a block of text lines that draws the level's block text entry picked by Data Idx, one
 * entry per line at a fixed Line spacing. Height is not stored: GetBounds and GetRect derive it
 * from the current entry count times Line, using one line when no text exists. This is why SetRect
 * keeps only location and width. Draw can center the block vertically on Loc Y. Based on Max Len,
 * it chooses between a width-limited draw with a text effect and a plain draw.
 */
using Seltenix.hud;
using ProjectMage.player;
using ProjectMage.player.menu;
using System.Collections.Generic;
using System.Text;


using Common;

namespace Seltenix.UIFormat.UIDefs {
    public class UIDefTextLines : UIDefBase {

        public const int FIELD_LOC_X = 0;
        public const int FIELD_LOC_Y = 1;
        public const int FIELD_WIDTH = 2;
        public const int FIELD_LINE = 3;
        public const int FIELD_ALIGN = 4;
        public const int FIELD_TEXT = 5;
        public const int FIELD_LINE_COUNT = 6;
        public const int FIELD_DATA_IDX = 7;
        public const int FIELD_SIZING_IDX = 8;
        public const int FIELD_MAX_LEN = 9;
        public const int FIELD_ALLOW_SHAKE = 10;
        public const int FIELD_Y_CENTER = 11;

        public UIDefTextLines() : base() {
            name = "Text Lines";
        }

        public override List<UIDefField> GetUIDefFields() {
            return new List<UIDefField> {
                new UIDefField(FIELD_TEXT, UIDefField.TYPE_TEXT),
                new UIDefField(FIELD_DATA_IDX, UIDefField.TYPE_INT),
                new UIDefField(FIELD_SIZING_IDX, UIDefField.TYPE_INT),
                new UIDefField(FIELD_ALIGN, UIDefField.TYPE_SELECT_LIST),
                new UIDefField(FIELD_LOC_X, UIDefField.TYPE_FLOAT),
                new UIDefField(FIELD_LOC_Y, UIDefField.TYPE_FLOAT),
                new UIDefField(FIELD_WIDTH, UIDefField.TYPE_FLOAT),
                new UIDefField(FIELD_LINE, UIDefField.TYPE_FLOAT),
                new UIDefField(FIELD_LINE_COUNT, UIDefField.TYPE_INT),
                new UIDefField(FIELD_MAX_LEN, UIDefField.TYPE_BOOLEAN),
                new UIDefField(FIELD_ALLOW_SHAKE, UIDefField.TYPE_BOOLEAN),
                new UIDefField(FIELD_Y_CENTER, UIDefField.TYPE_BOOLEAN),
            };
        }

        public override Rectangle GetBounds(UIComponent uiComponent) {
            int margin = 8;
            int dataIdx = uiComponent.GetIntData(FIELD_DATA_IDX); 
            int lineCount = uiComponent.screen.level.blockText != null && uiComponent.screen.level.blockText.Count > dataIdx && uiComponent.screen.level.blockText[dataIdx] != null ? uiComponent.screen.level.blockText[dataIdx].Length : 1;
            return new Rectangle((int)uiComponent.GetFloatData(FIELD_LOC_X) - margin, (int)uiComponent.GetFloatData(FIELD_LOC_Y) - margin, (int)uiComponent.GetFloatData(FIELD_WIDTH) + margin * 2, (int)(lineCount * uiComponent.GetFloatData(FIELD_LINE)) + margin * 2);
        }

        public override bool CanResize() {
            return true;
        }

        /// <summary>
        /// Uses the same line count rule as GetBounds but without the margin. An out-of-range index
        /// and a null entry both count as one line.
        /// </summary>
        public override Rectangle GetRect(UIComponent uiComponent) {
            int dataIdx = uiComponent.GetIntData(FIELD_DATA_IDX);
            int lineCount = uiComponent.screen.level.blockText != null && uiComponent.screen.level.blockText.Count > dataIdx ? (uiComponent.screen.level.blockText[dataIdx] != null ? uiComponent.screen.level.blockText[dataIdx].Length : 1) : 1;
            return new Rectangle((int)uiComponent.GetFloatData(FIELD_LOC_X), (int)uiComponent.GetFloatData(FIELD_LOC_Y), (int)uiComponent.GetFloatData(FIELD_WIDTH), (int)(lineCount * uiComponent.GetFloatData(FIELD_LINE)));
        }

        public override int GetDataIdx(UIComponent uiComponent) {
            return uiComponent.GetIntData(FIELD_DATA_IDX);
        }

        public override int GetSizingIdx(UIComponent uiComponent) {
            return uiComponent.GetIntData(FIELD_SIZING_IDX);
        }

        /// <summary>
        /// Height is left out because it follows from the line count.
        /// </summary>
        public override void SetRect(UIComponent uIComponent, Rectangle rect) {
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_LOC_X)].fData = rect.X;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_LOC_Y)].fData = rect.Y;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_WIDTH)].fData = rect.Width;
        }

        public override void Draw(Texture2D interfaceTex, Vector2 loc, float scale, UIComponent uiComponent, float alpha) {
            float width = uiComponent.GetFloatData(FIELD_WIDTH);
            float line = uiComponent.GetFloatData(FIELD_LINE);
            Vector2 pos = new Vector2(loc.X + uiComponent.GetFloatData(FIELD_LOC_X) * scale, loc.Y + uiComponent.GetFloatData(FIELD_LOC_Y) * scale);
            float cellWidth = width * scale;
            float alignX = 0.0f;
            float alignMargin = 8f;
            // Align 1 centers with no margin, 2 right-aligns with the margin turned inward, and
            // any other value left-aligns with margin 8.
            int align = uiComponent.GetIntData(FIELD_ALIGN);
            if (align == 1) {
                alignX = 0.5f;
                alignMargin = 0.0f;
            }
            if (align == 2) {
                alignX = 1.0f;
                alignMargin = -alignMargin;
            }
            int lineCount = uiComponent.GetIntData(FIELD_LINE_COUNT);
            int dataIdx = uiComponent.GetIntData(FIELD_DATA_IDX);
            lineCount = 0;
            LevelBase level = uiComponent.screen.level;
            // Unlike GetRect, no text here means zero lines, so nothing is drawn.
            if (level.blockText != null && level.blockText.Count > dataIdx && level.blockText[dataIdx] != null) {
                lineCount = level.blockText[dataIdx].Length;
            }
            if (uiComponent.GetBooleanData(FIELD_Y_CENTER) && lineCount > 1) {
                pos.Y -= ((lineCount-1)/2f) * line * scale;
            }
            for (int l = 0; l < lineCount; l++) {
                // Line l sits 32 + Line*l units below the origin, plus the alignment offset.
                Vector2 textPos = pos + (new Vector2(alignX * cellWidth, 0f) + (new Vector2(alignMargin, 32f + line * l) * scale));
                StringBuilder lineText = level.blockText[dataIdx][l];
                // With Max Len, text wraps to the scaled Width and gets a text effect: 7 with
                // Allow Shake, switched to 8 while the level's specialTextMode is 1, and 0
                // otherwise. Without Max Len, the shorter overload is called without a width.
                if (uiComponent.GetBooleanData(FIELD_MAX_LEN)) {
                    int textEffect = uiComponent.GetBooleanData(FIELD_ALLOW_SHAKE) ? 7 : 0;
                    if ( textEffect == 7 && level.specialTextMode == 1) {
                        textEffect = 8;
                    }
                    Seltenix.hud.Text.DrawText(lineText, textPos, new Color(1f, 1f, 1f, alpha), 0.6f * scale, align, uiComponent.GetFloatData(FIELD_WIDTH) * scale, level.player, textEffect, false, false);
                }
                else {
                    Seltenix.hud.Text.DrawText(lineText, textPos, new Color(1f, 1f, 1f, alpha), 0.6f * scale, align);
                }
                // Set after every line and cleared after the loop, so only later lines of this
                // block see it true.
                Text.lineColorSave = true;
            }
            Text.lineColorSave = false;
        }

        public override string GetFieldName(int field) {
            switch (field) {
                case FIELD_Y_CENTER: return "Y Center";
                case FIELD_ALLOW_SHAKE: return "Allow Shake";
                case FIELD_MAX_LEN: return "Max Len";
                case FIELD_TEXT: return "Text";
                case FIELD_LOC_X: return "Loc X";
                case FIELD_LOC_Y: return "Loc Y";
                case FIELD_ALIGN: return "Alignment";
                case FIELD_WIDTH: return "Width";
                case FIELD_SIZING_IDX: return "Sizing Idx";
                case FIELD_LINE: return "Line";
                case FIELD_LINE_COUNT: return "Line Count";
                case FIELD_DATA_IDX: return "Data Idx";
                default: return base.GetFieldName(field);
            }
        }
    }
}
