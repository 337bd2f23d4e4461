/*
 * Draws a vertical list of rows for a level-up style menu. The row count is the length of the
 * level's blockText entry chosen by the Data Idx field. GetBounds and GetRect fall back to one row
 * when that entry is missing, but GetSelYMax falls back to zero. Draw gives each row a background
 * box, a highlight when this component is active and the row matches level.selY, the row text, a
 * number one column to the right, and a pointer on each side of that number. The number is a
 * player stat, a level.numbers entry, a buy/sell count or the player level, depending on the
 * boolean fields.
 */
namespace Seltenix.UIFormat.UIDefs
{
    using ProjectMage.player.menu;
    using ProjectMage.player.menu.levels;
    using System;
    using System.Collections.Generic;
    using System.Text;
    using Common;

    public class UIDefLevelUp : UIDefBase
    {
        /// <summary>
        /// Field identifiers. GetFieldName switches on these same integers, so renumbering one also
        /// means changing its matching case.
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

        public const int FIELD_ARROW_X = 10;

        public const int FIELD_ARROW_SIZE = 11;

        public const int FIELD_BOX_TYPE = 12;

        public const int FIELD_BOX_ALPHA = 13;

        public const int FIELD_SEL_BOX_TYPE = 14;

        public const int FIELD_SEL_BOX_ALPHA = 15;

        public const int FIELD_LEVEL_ONLY = 16;

        public const int FIELD_BUY_SELL = 17;

        public UIDefLevelUp()
        {
            this.name = "Level Up";
        }

        public override List<UIDefField> GetUIDefFields()
        {
            List<UIDefField> uiDefFields = new List<UIDefField>();
            // Each entry pairs a field id with a second value passed to UIDefField. The list order
            // differs from the numeric order of the ids.
            uiDefFields.Add(new UIDefField(FIELD_TEXT, 2));
            uiDefFields.Add(new UIDefField(FIELD_DATA_IDX, 0));
            uiDefFields.Add(new UIDefField(FIELD_SIZING_IDX, 0));
            uiDefFields.Add(new UIDefField(FIELD_BOX_TYPE, 4));
            uiDefFields.Add(new UIDefField(FIELD_BOX_ALPHA, 1));
            uiDefFields.Add(new UIDefField(FIELD_SEL_BOX_TYPE, 4));
            uiDefFields.Add(new UIDefField(FIELD_SEL_BOX_ALPHA, 1));
            uiDefFields.Add(new UIDefField(FIELD_ALIGN, 6));
            uiDefFields.Add(new UIDefField(FIELD_LOC_X, 1));
            uiDefFields.Add(new UIDefField(FIELD_LOC_Y, 1));
            uiDefFields.Add(new UIDefField(FIELD_WIDTH, 1));
            uiDefFields.Add(new UIDefField(FIELD_LINE, 1));
            uiDefFields.Add(new UIDefField(FIELD_LINE_COUNT, 0));
            uiDefFields.Add(new UIDefField(FIELD_COL_WIDTH, 1));
            uiDefFields.Add(new UIDefField(FIELD_ARROW_X, 1));
            uiDefFields.Add(new UIDefField(FIELD_ARROW_SIZE, 1));
            uiDefFields.Add(new UIDefField(FIELD_LEVEL_ONLY, 3));
            uiDefFields.Add(new UIDefField(FIELD_BUY_SELL, 3));
            return uiDefFields;
        }

        public override Common.Rectangle GetBounds(UIComponent uiComponent)
        {
            Common.Rectangle result = default(Common.Rectangle);
            int margin = 8;
            int idx = uiComponent.GetIntData(FIELD_DATA_IDX);
            LevelBase level = uiComponent.screen.level;
            // Falls back to one line when blockText is null, too short for the data index, or
            // holds null at it. An unfilled entry therefore still gets a height.
            int lineCount = ((level.blockText != null && level.blockText.Count > idx && level.blockText[idx] != null) ? level.blockText[idx].Length : 1);
            result.X = (int)uiComponent.GetFloatData(FIELD_LOC_X) - margin;
            result.Y = (int)uiComponent.GetFloatData(FIELD_LOC_Y) - margin;
            result.Width = (int)uiComponent.GetFloatData(FIELD_WIDTH) + margin * 2;
            result.Height = (int)(lineCount * uiComponent.GetFloatData(FIELD_LINE)) + margin * 2;
            return result;
        }

        public override bool CanResize()
        {
            return true;
        }

        /// <summary>
        /// Same layout as GetBounds but without the margin. Height is the line count times the line
        /// height, truncated to int after the multiply.
        /// </summary>
        public override Common.Rectangle GetRect(UIComponent uiComponent)
        {
            Common.Rectangle result = default(Common.Rectangle);
            int idx = uiComponent.GetIntData(FIELD_DATA_IDX);
            LevelBase level = uiComponent.screen.level;
            int num = ((level.blockText != null && level.blockText.Count > idx && level.blockText[idx] != null) ? level.blockText[idx].Length : 1);
            result.X = (int)uiComponent.GetFloatData(FIELD_LOC_X);
            result.Y = (int)uiComponent.GetFloatData(FIELD_LOC_Y);
            result.Width = (int)uiComponent.GetFloatData(FIELD_WIDTH);
            result.Height = (int)((float)num * uiComponent.GetFloatData(FIELD_LINE));
            return result;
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
        /// Only the location and width are written back. Height is always recomputed from the
        /// blockText line count, so a resize changes just the position and width.
        /// </summary>
        public override void SetRect(UIComponent uIComponent, Common.Rectangle rect)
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
        /// Unlike GetRect, a missing entry yields 0 here, so no row is selectable until blockText
        /// is filled.
        /// </summary>
        public override int GetSelYMax(UIComponent uiComponent)
        {
            int idx = uiComponent.GetIntData(FIELD_DATA_IDX);
            int result = 0;
            LevelBase level = uiComponent.screen.level;
            if (level.blockText != null && level.blockText.Count > idx && level.blockText[idx] != null)
            {
                result = level.blockText[idx].Length;
            }
            return result;
        }

        public override void Draw(Common.Texture2D interfaceTex, Common.Vector2 loc, float scale, UIComponent uiComponent, float alpha)
        {
            float floatData = uiComponent.GetFloatData(FIELD_WIDTH);
            float floatData2 = uiComponent.GetFloatData(FIELD_LINE);
            Common.Vector2 @new = new Common.Vector2(loc.X + uiComponent.GetFloatData(FIELD_LOC_X) * scale, loc.Y + uiComponent.GetFloatData(FIELD_LOC_Y) * scale);
            // Scaled width, used both for the row boxes and for the alignment offset of the text.
            float num = floatData * scale;
            float num2 = 0f;
            float num3 = 8f;
            // Alignment 1 anchors text at half the width with no inset. Alignment 2 anchors it at
            // the full width and negates the 8-unit inset so the text is pulled inward. Any other
            // value keeps the left edge with an 8-unit inset. The value is also passed on to
            // DrawText.
            int intData = uiComponent.GetIntData(FIELD_ALIGN);
            if (intData == 1)
            {
                num2 = 0.5f;
                num3 = 0f;
            }
            if (intData == 2)
            {
                num2 = 1f;
                num3 = 0f - num3;
            }
            int intData2 = uiComponent.GetIntData(FIELD_LINE_COUNT);
            int num4 = 0;
            int intData3 = uiComponent.GetIntData(FIELD_DATA_IDX);
            intData2 = 0;
            LevelBase level = uiComponent.screen.level;
            // The rows drawn are those of the blockText entry; with no entry, the loop below draws
            // nothing.
            if (level.blockText != null && level.blockText.Count > intData3 && level.blockText[intData3] != null)
            {
                intData2 = level.blockText[intData3].Length;
            }
            // Only the component the level reports as active shows a highlight. The value -1 never
            // equals a row index.
            if (level.IsActiveComponent(uiComponent))
            {
                num4 = level.selY;
            }
            else
            {
                num4 = -1;
            }
            for (int i = 0; i < intData2; i++)
            {
                Common.Vector2 vector = @new + new Common.Vector2(num2 * num, 0f) + new Common.Vector2(num3, 32f + floatData2 * (float)i) * scale;
                // Row background. The same rectangle is drawn again below in the selection style
                // when this is the selected row.
                UIRender.DrawRect(new Common.Rectangle((int)@new.X, (int)(@new.Y + floatData2 * (float)i * scale), (int)(floatData * scale), (int)(floatData2 * scale)), alpha * uiComponent.GetFloatData(FIELD_BOX_ALPHA), uiComponent.GetIntData(FIELD_BOX_TYPE), 1f, scale, interfaceTex);
                StringBuilder blockText = level.blockText[intData3][i];
                if (num4 == i)
                {
                    UIRender.DrawRect(new Common.Rectangle((int)@new.X, (int)(@new.Y + floatData2 * (float)i * scale), (int)(floatData * scale), (int)(floatData2 * scale)), alpha * uiComponent.GetFloatData(FIELD_SEL_BOX_ALPHA), uiComponent.GetIntData(FIELD_SEL_BOX_TYPE), 1f, scale, interfaceTex);
                }
                Seltenix.hud.Text.DrawText(blockText, vector, new Common.Color(1f, 1f, 1f, alpha), 0.6f * scale, intData);
                Common.Vector2 vector2 = vector;
                // The number is placed Col Width scaled units to the right of the text anchor.
                vector2.X += scale * uiComponent.GetFloatData(FIELD_COL_WIDTH);
                int num5 = i + 1;
                bool flag = false;
                // The default shown value is the player stat at the row index; the branches below
                // may replace it.
                num5 = level.player.stats.stat[i];
                // When level.numbers covers this row, buy/sell mode shows the level's count
                // instead. The cast requires the level to be a LevelBuySellConfirm and throws
                // otherwise.
                if (level.numbers != null && level.numbers.Count > i)
                {
                    if (uiComponent.GetBooleanData(FIELD_BUY_SELL))
                    {
                        num5 = ((LevelBuySellConfirm)level).count;
                    }
                    else
                    {
                        // Otherwise the row's number is shown and compared with the stat, or with
                        // the player level when Level Only is set. For example, a stat of 5
                        // against a number of 7 sets the flag, and 7 is drawn with red and blue
                        // halved.
                        if (uiComponent.GetBooleanData(FIELD_LEVEL_ONLY))
                        {
                            num5 = level.player.stats.level;
                        }
                        if (level.numbers[i] > num5)
                        {
                            flag = true;
                        }
                        num5 = level.numbers[i];
                    }
                }
                Seltenix.hud.Text.DrawScore(num5, vector2, new Common.Color((!flag) ? 1f : 0.5f, 1f, (!flag) ? 1f : 0.5f, alpha), 0.6f * scale, 1);
                // Two pointers sit Arrow X scaled units either side of the number, raised by a
                // fifth of the line height. The left one is rotated by pi so the two face opposite
                // ways.
                UIRender.DrawPointer(vector2 + new Common.Vector2(uiComponent.GetFloatData(FIELD_ARROW_X) * (0f - scale), (0f - floatData2) * scale * 0.2f), alpha, (float)Math.PI, scale * uiComponent.GetFloatData(FIELD_ARROW_SIZE), interfaceTex);
                UIRender.DrawPointer(vector2 + new Common.Vector2(uiComponent.GetFloatData(FIELD_ARROW_X) * scale, (0f - floatData2) * scale * 0.2f), alpha, 0f, scale * uiComponent.GetFloatData(FIELD_ARROW_SIZE), interfaceTex);
            }
        }

        /// <summary>
        /// Maps each field id from 0 to 17 to its editor label; any other id is passed to the base
        /// class.
        /// </summary>
        public override string GetFieldName(int field)
        {
            switch (field)
            {
                case 0:
                    return "Loc X";
                case 1:
                    return "Loc Y";
                case 2:
                    return "Width";
                case 3:
                    return "Line";
                case 4:
                    return "Alignment";
                case 5:
                    return "Text";
                case 6:
                    return "Line Count";
                case 7:
                    return "Data Idx";
                case 8:
                    return "Sizing Idx";
                case 9:
                    return "Col Width";
                case 10:
                    return "Arrow X";
                case 11:
                    return "Arrow Size";
                case 12:
                    return "Box Type";
                case 13:
                    return "Box Alpha";
                case 14:
                    return "Sel Box Type";
                case 15:
                    return "Sel Box Alpha";
                case 16:
                    return "Level Only";
                case 17:
                    return "Buy/Sell";
                default:
                    return base.GetFieldName(field);
            }
        }
    }
}
