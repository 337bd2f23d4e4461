/*
 * Draws a list of pickup entries whose rows come from the screen level's text list. Item sprites
 * are picked from the level's numbers and icons lists at the same row index. GetBounds sizes the
 * box from the widest row, with extra room when a row has an item picture, while GetRect uses the
 * stored width; both use Line times the row count as height. SetRect stores only position and
 * width, because height follows the level's data. Draw lays rows out 32 scaled units below the top
 * and Line apart, drawing an optional framed item picture, the row text and a second item sprite
 * for each row.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Common;
using ConstVals = Seltenix.UIFormat.UIDefs.UIDefField;

using Seltenix;

namespace Seltenix.UIFormat.UIDefs
{
    // A adjectve list
    public class UIDefPickupList : UIDefBase
    {
        /// <summary>
        /// These are field ids, not array slots. SetRect reaches the slots through GetFieldIdx.
        /// </summary>
        public const int FIELD_LOC_X = 0, FIELD_LOC_Y = 1, FIELD_WIDTH = 2, FIELD_LINE = 3, FIELD_ALIGN = 4, FIELD_TEXT = 5, FIELD_TEXT_MARGIN = 6, FIELD_LINE_COUNT = 7, FIELD_DATA_IDX = 8, FIELD_SIZING_IDX = 9, FIELD_IMG_SIZE = 10, FIELD_IMG_X = 11, FIELD_IMG_Y = 12;

        public UIDefPickupList()
        {
            this.name = "Pickup List";
        }

        /// <summary>
        /// Each entry pairs an id with its value type. The list order is not the id order.
        /// </summary>
        public override List<UIDefField> GetUIDefFields()
        {
            return new List<UIDefField>
            {
                new UIDefField(UIDefPickupList.FIELD_TEXT, ConstVals.TYPE_TEXT),
                new UIDefField(UIDefPickupList.FIELD_DATA_IDX, ConstVals.TYPE_INT),
                new UIDefField(UIDefPickupList.FIELD_SIZING_IDX, ConstVals.TYPE_INT),
                new UIDefField(UIDefPickupList.FIELD_ALIGN, ConstVals.TY_ALIGNMENT),
                new UIDefField(UIDefPickupList.FIELD_TEXT_MARGIN, ConstVals.TYPE_FLOAT),
                new UIDefField(UIDefPickupList.FIELD_LOC_X, ConstVals.TYPE_FLOAT),
                new UIDefField(UIDefPickupList.FIELD_LOC_Y, ConstVals.TYPE_FLOAT),
                new UIDefField(UIDefPickupList.FIELD_WIDTH, ConstVals.TYPE_FLOAT),
                new UIDefField(UIDefPickupList.FIELD_LINE, ConstVals.TYPE_FLOAT),
                new UIDefField(UIDefPickupList.FIELD_LINE_COUNT, ConstVals.TYPE_INT), 
                new UIDefField(UIDefPickupList.FIELD_IMG_SIZE, ConstVals.TYPE_FLOAT), 
                new UIDefField(UIDefPickupList.FIELD_IMG_X, ConstVals.TYPE_FLOAT), 
                new UIDefField(UIDefPickupList.FIELD_IMG_Y, ConstVals.TYPE_FLOAT), 

            };
        }

        /// <summary>
        /// Height follows the level's text count, or 1 line when there is no list. Width ignores
        /// the stored Width and is the widest row plus Text Margin, padded by 8 on each side.
        /// </summary>
        public override Rectangle GetBounds(UIComponent uiComponent)
        {
            int pad = 8;

            ProjectMage.player.menu.LevelBase level;
            level = uiComponent.screen.level;
            int lines;
            lines = 1;
            if (level.text != null)
            {
                lines = level.text.Count;
            }
            float w = 0;
            for (int i = 0; i < lines; i++)
            {
                float ww;
                // Text is measured at the unscaled size 0.6, with the level's player passed to the
                // measurer.
                ww = hud.Text.GetStringSpace(level.text[i],
                       0.6f, level.player, 0);
                // A row whose numbers entry is above -1 gets 48 extra width for the item picture
                // drawn beside its text. For example, a 120-wide string becomes 168.
                if (level.numbers != null)
                if (i < level.numbers.Count)
                    {
                        // there should be a data element
                        if (level.numbers[i] > -1)
                        {
                            // there is an icon displayed as well
                            // add a large buffer for the simple art
                            ww += 48;
                        }
                    }
                if (ww > w)
                {
                    w = ww;
                }
            }
            // The margin is added once, after the widest row has been found.
            w += uiComponent.GetFloatData(UIDefPickupList.FIELD_TEXT_MARGIN);

            return new Rectangle((int)uiComponent.GetFloatData(UIDefPickupList.FIELD_LOC_X) - pad, (int)uiComponent.GetFloatData(UIDefPickupList.FIELD_LOC_Y) - pad, (int)w + (pad << 1), (int)(lines * uiComponent.GetFloatData(UIDefPickupList.FIELD_LINE)) + (pad << 1));
        }

        public override bool CanResize()
        {
            return true;
        }

        /// <summary>
        /// This is the edit rectangle: the stored position and width, with a height of Line times
        /// the text count, or 1 line without a list.
        /// </summary>
        public override Rectangle GetRect(UIComponent uiComponent)
        {
            ProjectMage.player.menu.LevelBase level;
            level = uiComponent.screen.level;
            int lines = 1;
            if (level.text != null)
            {
                lines = level.text.Count;
            }
            return new Rectangle((int)uiComponent.GetFloatData(UIDefPickupList.FIELD_LOC_X), (int)uiComponent.GetFloatData(UIDefPickupList.FIELD_LOC_Y), (int)uiComponent.GetFloatData(UIDefPickupList.FIELD_WIDTH), (int)(lines * uiComponent.GetFloatData(UIDefPickupList.FIELD_LINE)));
        }

        public override int GetDataIdx(UIComponent uiComponent)
        {
            return uiComponent.GetIntData(UIDefPickupList.FIELD_DATA_IDX);
        }

        public override int GetSizingIdx(UIComponent uiComponent)
        {
            return uiComponent.GetIntData(UIDefPickupList.FIELD_SIZING_IDX);
        }

        /// <summary>
        /// Height is left alone because GetRect derives it from the text count.
        /// </summary>
        public override void SetRect(UIComponent uIComponent, Rectangle rect)
        {
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_LOC_X)].fData = (float)rect.X;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_LOC_Y)].fData = (float)rect.Y;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_WIDTH)].fData = (float)rect.Width;
        }

        public override void Draw(Texture2D interfaceTex, Vector2 loc, float scale, UIComponent uiComponent, float alpha)
        {
            float w, h;
            w = uiComponent.GetFloatData(UIDefPickupList.FIELD_WIDTH);
            h = uiComponent.GetFloatData(UIDefPickupList.FIELD_LINE);
            Vector2 pt;
            // The top-left corner in screen space is loc plus the stored position times scale.
            pt = new Vector2(loc.X + uiComponent.GetFloatData(UIDefPickupList.FIELD_LOC_X) * scale, loc.Y + uiComponent.GetFloatData(UIDefPickupList.FIELD_LOC_Y) * scale);
            float boxW;
            boxW = w * scale;
            float boxOffsetX;
            boxOffsetX = 0;
            // offset for the packing of numbers/icons
            float textPad;
            // Left alignment uses a text offset of 8. Centre alignment drops it and right
            // alignment negates it. The offset is multiplied by scale together with the row offset
            // below.
            textPad = 8;
            int align;
            align = uiComponent.GetIntData(UIDefPickupList.FIELD_ALIGN);
            // Alignment 1 anchors rows at the box centre and alignment 2 at its right edge.
            if (align == 1)
            {
                boxOffsetX = 0.5f;
                textPad = 0;
            }
            if (align == 2)
            {
                boxOffsetX = 1;
                textPad = -textPad;
            }

            int lines;
            // Line Count is the fallback row count. The level's text count replaces it only when
            // the list has more entries than Data Idx.
            lines = uiComponent.GetIntData(UIDefPickupList.FIELD_LINE_COUNT);

            int idx;
            idx = uiComponent.GetIntData(UIDefPickupList.FIELD_DATA_IDX);

            ProjectMage.player.menu.LevelBase level;
            level = uiComponent.screen.level;
            if (level.text != null && level.text.Count > idx)
            {
                lines = level.text.Count;
            }

            for (int i = 0; i < lines; i++)
            {
                Vector2 xy;
                // Row i starts 32 + Line times i scaled units below the top.
                xy = pt + new Vector2(boxOffsetX * boxW, 0) + new Vector2(textPad, 32 + h * i) * scale;
                float pad;
                // Text Margin is applied to the text only, scaled, after any picture shift.
                pad = uiComponent.GetFloatData(UIDefPickupList.FIELD_TEXT_MARGIN);

                StringBuilder s;
                s = level.text[i];

                float iconSz = uiComponent.GetFloatData(UIDefPickupList.FIELD_IMG_SIZE) * scale;
                float xx = uiComponent.GetFloatData(UIDefPickupList.FIELD_IMG_X);
                float yy = uiComponent.GetFloatData(UIDefPickupList.FIELD_IMG_Y);
                int data = -1;
                if (level.numbers != null)
                if (level.numbers.Count > i)
                    {
                        data = level.numbers[i];
                        // A numbers value above -1 selects an item cell. A 64 by 64 frame from the
                        // interface texture is drawn at half scale, 32 units right of Img X, and
                        // the item itself is drawn at Img X, Img Y with Img Size.
                        if (data > -1)
                        {

                            SpriteTools.sprite.Draw(UIRender.interfaceTex, xy + new Vector2((xx + 32) * scale, yy * scale), new Rectangle(128, 256, 64, 64), new Color(1f, 1f, 1f, alpha), 0f, new Vector2(32, 32), scale * 0.5f, SpriteEffects.None, 0f);

                            // Items are 128-pixel cells in rows of 32. For example, data 37 gives
                            // column 5, row 1, so the source rectangle starts at (640, 128).
                            SpriteTools.sprite.Draw(UIRender.itemsTex, xy + new Vector2(xx * scale, yy * scale), new Rectangle(data % 32 * 128, (data / 32) * 128, 128, 128), new Color(1f, 1f, 1f, alpha), 0f, new Vector2(64, 64), iconSz, SpriteEffects.None, 1f);
                            // The text and the trailing sprite shift right by 64 scaled units to
                            // clear the picture.
                            xy.X += 64 * scale;
                        }
                    }
                hud.Text.DrawText(s, xy + new Vector2(pad * scale, 0), new Color(1f, 1f, 1f, alpha), 0.6f * scale, align);

                int data2;
                // The second sprite uses level.icons[i] when that entry exists, and otherwise the
                // row index itself as the item cell.
                data2 = i;
                if (level.icons != null)
                if (level.icons.Count > i)
                    {
                        data2 = level.icons[i];
                    }

                // Drawn at Img X, Img Y from the row origin, which may already have been shifted,
                // using the same 32-per-row cell math as above.
                SpriteTools.sprite.Draw(UIRender.itemsTex, xy + new Vector2(xx * scale, yy * scale), new Rectangle(data2 % 32 * 128, (data2 / 32) * 128, 128, 128), new Color(1f, 1f, 1f, alpha), 0f, new Vector2(64, 64), iconSz, SpriteEffects.None, 1f);
            }
        }

        /// <summary>
        /// These are the editor labels. Ids not listed here fall back to the base class.
        /// </summary>
        public override string GetFieldName(int field)
        {
            switch (field)
            {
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
                case FIELD_SIZING_IDX:
                {
                    return "Sizing Idx";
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
                case FIELD_TEXT_MARGIN:
                {
                    return "Text Margin";
                }
                case FIELD_IMG_SIZE:
                {
                    return "Img Size";
                }
                case FIELD_IMG_X:
                {
                    return "Img X";
                }
                case FIELD_IMG_Y:
                {
                    return "Img Y";
                }
            }
            return base.GetFieldName(field);
        }
    }
}
