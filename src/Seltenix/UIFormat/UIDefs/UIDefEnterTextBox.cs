/*
 * Describes a multi-line text entry box. Its rectangle comes straight from the location, width and
 * height fields, and its lines come from level.blockText[dataIdx]. Lines are laid out 32 units
 * apart and shifted up by the level's componentScroll entry for the same data index. GetMaxScroll
 * gives the largest shift that still shows the last line plus a cursor line. Draw fades lines that
 * pass the top or bottom of the box, overlays the selection style when the level reports the
 * component as active, and registers the whole box for mouse hover.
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
     * A formatting rule for a text entry box
     */
    public class UIDefEnterTextBox : UIDefBase
    {
        /// <summary>
        /// Ids used with GetIntData, GetFloatData and GetFieldIdx; GetUIDefFields, GetFieldName and
        /// the drawing code must agree on them.
        /// </summary>
        public const int FIELD_LOC_X = 0;
        public const int FIELD_LOC_Y = 1;
        public const int FIELD_WIDTH = 2;
        public const int FIELD_HEIGHT = 3;
        public const int FIELD_ALIGN= 4;
        public const int FIELD_TEXT = 5;
        public const int FIELD_BOX_TYPE = 6;
        public const int FIELD_DATA_IDX = 7;
        public const int FIELD_SIZING_IDX = 8;
        public const int FIELD_SEL_BOX = 9;
        public const int FIELD_SEL_ALPHA = 10;
        public const int FIELD_SEL_ALPHA_ADD = 11;

        public UIDefEnterTextBox()
        {
            name = "Enter Text Box";
        }

        public override bool GetCanSel(UIComponent uiComponent)
        {
            return true;
        }

        public override List<UIDefField> GetUIDefFields()
        {
            return new List<UIDefField>(){new UIDefField(FIELD_TEXT, UIDefField.TY_STRING), 
                new UIDefField(FIELD_DATA_IDX, UIDefField.TY_INT), new UIDefField(FIELD_SIZING_IDX, UIDefField.TY_INT),
                new UIDefField(FIELD_BOX_TYPE, UIDefField.TY_STYLE),
                new UIDefField(FIELD_ALIGN, UIDefField.TY_ALIGNMENT),
                new UIDefField(FIELD_LOC_X, UIDefField.TY_FLOAT),
                new UIDefField(FIELD_LOC_Y, UIDefField.TY_FLOAT),
                new UIDefField(FIELD_WIDTH, UIDefField.TY_FLOAT),
                new UIDefField(FIELD_HEIGHT, UIDefField.TY_FLOAT), new UIDefField(FIELD_SEL_BOX, UIDefField.TY_STYLE), 
                new UIDefField(FIELD_SEL_ALPHA, UIDefField.TY_FLOAT), new UIDefField(FIELD_SEL_ALPHA_ADD, UIDefField.TY_FLOAT)};
        }

        /// <summary>
        /// Returns the stored rectangle grown by 8 units on every side.
        /// </summary>
        public override Rectangle GetBounds(UIComponent uiComponent)
        {
            int margin = 8;
            return new Rectangle((int)uiComponent.GetFloatData(FIELD_LOC_X) - margin, (int)uiComponent.GetFloatData(FIELD_LOC_Y) - margin, (int)uiComponent.GetFloatData(FIELD_WIDTH) + margin * 2, (int)uiComponent.GetFloatData(FIELD_HEIGHT) + margin * 2);
        }

        public override bool CanResize()
        {
            return true;
        }

        public override Rectangle GetRect(UIComponent uiComponent)
        {
            return new Rectangle((int)uiComponent.GetFloatData(FIELD_LOC_X), 
                (int)uiComponent.GetFloatData(FIELD_LOC_Y), 
                (int)uiComponent.GetFloatData(FIELD_WIDTH), (int)uiComponent.GetFloatData(FIELD_HEIGHT));
        }

        /// <summary>
        /// All four values are stored, so the box keeps whatever height it is resized to, unlike a
        /// list whose height follows its content.
        /// </summary>
        public override void SetRect(UIComponent uIComponent, Rectangle rect)
        {
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_LOC_X)].fData = rect.X;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_LOC_Y)].fData = rect.Y;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_WIDTH)].fData = rect.Width;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_HEIGHT)].fData = rect.Height;
        }

        public override int GetSizingIdx(UIComponent uiComponent)
        {
            return uiComponent.GetIntData(FIELD_SIZING_IDX);
        }

        /// <summary>
        /// Counts one extra line so the cursor can sit below the last text line. The visible line
        /// count truncates height / 32. Example: height 100 shows 3 lines; 5 text lines make 6,
        /// giving (6 - 3) * 32 = 96.
        /// </summary>
        public override float GetMaxScroll(UIComponent uiComponent)
        {
            ProjectMage.player.menu.LevelBase level = uiComponent.screen.level;

            int textElements = 0;
            int dataIdx = uiComponent.GetIntData(FIELD_DATA_IDX);
            float height = uiComponent.GetFloatData(FIELD_HEIGHT);
            if (level.blockText != null && level.blockText.Count > dataIdx && 
                level.blockText[dataIdx] != null)
            {
                textElements = level.blockText[dataIdx].Length;
            }
            textElements++; //space for cursor too
            int visLines = (int)(height / 32);
            float maxScroll = 0;
            if (textElements > visLines)
            {
                maxScroll = (textElements - visLines) * 32;
            }

            return maxScroll;
        }

        /// <summary>
        /// Draws the box, then each text line offset by the current scroll, then the
        /// active-selection overlay, and finally registers the box for hover.
        /// </summary>
        public override void Draw(Texture2D interfaceTex, Vector2 loc, float scale, UIComponent uiComponent, float alpha)
        {
            float lift = 0;
            float width = uiComponent.GetFloatData(FIELD_WIDTH);
            float height = uiComponent.GetFloatData(FIELD_HEIGHT);
            Vector2 textPos = new Vector2(loc.X + uiComponent.GetFloatData(FIELD_LOC_X) * scale, loc.Y + uiComponent.GetFloatData(FIELD_LOC_Y) * scale);
            Vector2 textRect = new Vector2(width * scale, height * scale);
            ProjectMage.player.menu.LevelBase level = uiComponent.screen.level;
            int dataIdx = uiComponent.GetIntData(FIELD_DATA_IDX);
            // The scroll offset is keyed by the data index, not by the component. Two boxes
            // sharing a data index therefore scroll together, and a missing entry means no scroll.
            if (level.componentScroll != null && level.componentScroll.ContainsKey(dataIdx))
            {
                lift = level.componentScroll[dataIdx];
            }
            float pixelHeight = 32;
            UIRender.DrawRect(new Rectangle((int)textPos.X, (int)textPos.Y, (int)textRect.X, (int)textRect.Y), alpha, uiComponent.GetIntData(FIELD_BOX_TYPE), 0.6f, scale, interfaceTex);
            float moveX = 0;
            float moveY = 8;
            // Alignment 1 centres text with no inset; 2 anchors it at the right edge with an
            // 8-unit inset pulling it back in; other values keep it left with an 8-unit inset.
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
            // When the level's selDropDown is 0, a second box of style 3 is drawn over the same
            // area.
            if (level.selDropDown == 0)
            {
                UIRender.DrawRect(new Rectangle((int)textPos.X, (int)textPos.Y, (int)textRect.X, (int)textRect.Y), alpha, 3, 0.6f, scale, interfaceTex);
            }
            int textElements = 0;
            if (level.blockText != null && level.blockText.Count > dataIdx && 
                level.blockText[dataIdx] != null)
            {
                textElements = level.blockText[dataIdx].Length;
            }
            float maxScroll = GetMaxScroll(uiComponent);
            for (int i = 0; i < textElements; i++)
            {
                // Line i sits 32 + 32 * i units below the top, minus the scroll, all scaled.
                Vector2 drawPos = textPos + textRect * new Vector2(moveX, 0) + new Vector2(moveY, 32 + pixelHeight * i - lift) * scale;

                StringBuilder txt = level.blockText[dataIdx][i];
                float txtAlpha = alpha;
                // A line above the first text slot loses 0.1 alpha per unscaled unit it is above
                // it. The bottom check compares against 10 screen pixels above the box's bottom
                // edge. Lines whose alpha drops to 0 or below are skipped.
                if (drawPos.Y < textPos.Y + 32 * scale)
                {
                    txtAlpha -= (textPos.Y + 32 * scale - drawPos.Y) / scale * 0.1f;
                }
                if (drawPos.Y > textPos.Y + textRect.Y - 10)
                {
                    txtAlpha -= (drawPos.Y - (textPos.Y + textRect.Y - 10)) / scale * 0.1f;
                }
                if (txtAlpha > 0)
                {
                    // Text is wrapped at 95% of the box width.
                    Seltenix.hud.Text.DrawText(txt, drawPos, new Color(1f, 1f, 1f, txtAlpha), 0.6f * scale, align, width * 0.95f * scale, true);
                }
                // The static flag is set after each line is drawn, so only the first line draws
                // with the flag as it was on entry. It is cleared after the loop so later text
                // drawing does not see it.
                Seltenix.hud.Text.lineColorSave = true;
            }
            Seltenix.hud.Text.lineColorSave = false;
            if (level.IsActiveComponent(uiComponent))
            {
                // The selection overlay's alpha is the sum of the Sel Alpha and Sel Alpha Add
                // fields, both scaled by the incoming alpha.
                UIRender.DrawRect(new Rectangle((int)textPos.X, (int)textPos.Y, (int)textRect.X, (int)textRect.Y), uiComponent.GetFloatData(FIELD_SEL_ALPHA) * alpha + uiComponent.GetFloatData(FIELD_SEL_ALPHA_ADD) * alpha, uiComponent.GetIntData(FIELD_SEL_BOX), scale, interfaceTex);
            }
            level.CheckMouseHover(uiComponent, textPos, textRect.X, textRect.Y, -1, -1, -1);
        }

        /// <summary>
        /// Maps each field id to the label shown for it. Ids not defined here fall through to the
        /// base class.
        /// </summary>
        public override string GetFieldName(int field)
        {
            switch (field)
            {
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
                case FIELD_HEIGHT:
                    return ("Height");//fshrink
                case FIELD_BOX_TYPE:
                    return ("Box Type");//listInt
                case FIELD_DATA_IDX:
                    return ("Data Idx");//int
                case FIELD_SIZING_IDX:
                    return ("Sizing Idx");//int
                case FIELD_SEL_ALPHA:
                    return ("Sel Alpha");//fshrink
                case FIELD_SEL_BOX:
                    return ("Sel Box");//listInt
                case FIELD_SEL_ALPHA_ADD:
                    return ("Sel Alpha Add");
                default:
                    return base.GetFieldName(field);
            }
        }

    }
}
