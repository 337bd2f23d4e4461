/*
 * Defines a selectable row of category cells. Draw lays out Columns cells of Item Width by Item
 * Height from the stored location; each cell gets a styled box, an icon, and a selection box when
 * the level's cursor is on it. Each cell is also passed to the level's hover check. A column's
 * icon comes from the level's icons list when that list has an entry for it. The level's selected
 * category is drawn at full brightness and the rest are dimmed. Width and Height only set the
 * editor rectangle and bounds; the cells do not depend on them.
 */
using Common;
using Seltenix.hud;
using ProjectMage.player.menu;
using System.Collections.Generic;
namespace Seltenix.UIFormat.UIDefs
{
    public class UIDefCategoryBar : UIDefBase
    {
        public const int FIELD_LOC_X = 0;
        public const int FIELD_LOC_Y = 1;
        public const int FIELD_WIDTH = 2;
        public const int FIELD_HEIGHT = 3;
        public const int FIELD_BOX_TYPE = 4;
        public const int FIELD_BRITE = 5;
        public const int FIELD_ALPHA = 6;
        public const int FIELD_LOOT_ALPHA = 7;
        public const int FIELD_IDX = 8;
        public const int FIELD_COLUMNS = 9;
        public const int FIELD_ITEM_WIDTH = 10;
        public const int FIELD_ITEM_HEIGHT = 11;
        public const int FIELD_SEL_BOX_ALPHA = 12;
        public const int FIELD_SEL_BOX_TYPE = 13;
        public UIDefCategoryBar()
        {
            this.name = "Category Bar";
        }
        public override List<UIDefField> GetUIDefFields()
        {
            List<UIDefField> list = new List<UIDefField>();
            list.Add(new UIDefField(FIELD_BOX_TYPE, UIDefField.DATA_TYPE_BOX_TYPE));
            list.Add(new UIDefField(FIELD_ALPHA, UIDefField.DATA_TYPE_FLOAT));
            list.Add(new UIDefField(FIELD_IDX, UIDefField.DATA_TYPE_INT));
            list.Add(new UIDefField(FIELD_BRITE, UIDefField.DATA_TYPE_FLOAT));
            list.Add(new UIDefField(FIELD_LOOT_ALPHA, UIDefField.DATA_TYPE_FLOAT));
            list.Add(new UIDefField(FIELD_LOC_X, UIDefField.DATA_TYPE_FLOAT));
            list.Add(new UIDefField(FIELD_LOC_Y, UIDefField.DATA_TYPE_FLOAT));
            list.Add(new UIDefField(FIELD_WIDTH, UIDefField.DATA_TYPE_FLOAT));
            list.Add(new UIDefField(FIELD_HEIGHT, UIDefField.DATA_TYPE_FLOAT));
            list.Add(new UIDefField(FIELD_COLUMNS, UIDefField.DATA_TYPE_INT));
            list.Add(new UIDefField(FIELD_ITEM_WIDTH, UIDefField.DATA_TYPE_FLOAT));
            list.Add(new UIDefField(FIELD_ITEM_HEIGHT, UIDefField.DATA_TYPE_FLOAT));
            list.Add(new UIDefField(FIELD_SEL_BOX_TYPE, UIDefField.DATA_TYPE_BOX_TYPE));
            list.Add(new UIDefField(FIELD_SEL_BOX_ALPHA, UIDefField.DATA_TYPE_FLOAT));
            return list;
        }
        public override string GetFieldName(int field)
        {
            switch (field)
            {
                case FIELD_SEL_BOX_ALPHA:
                    return "Sel Box Alpha";
                case FIELD_SEL_BOX_TYPE:
                    return "Sel Box Type";
                case FIELD_COLUMNS:
                    return "Columns";
                case FIELD_ITEM_WIDTH:
                    return "Item Width";
                case FIELD_ITEM_HEIGHT:
                    return "Item Height";
                case FIELD_ALPHA:
                    return "Alpha";
                case FIELD_BRITE:
                    return "Brite";
                case FIELD_BOX_TYPE:
                    return "Box Type";
                case FIELD_LOC_X:
                    return "Loc X";
                case FIELD_LOC_Y:
                    return "Loc Y";
                case FIELD_WIDTH:
                    return "Width";
                case FIELD_HEIGHT:
                    return "Height";
                case FIELD_LOOT_ALPHA:
                    return "Loot Alpha";
                case FIELD_IDX:
                    return "Idx";
            }
            return base.GetFieldName(field);
        }
        /// <summary>
        /// Always selectable. The cursor's x range is the column count, and Draw compares the
        /// level's selX with each column index.
        /// </summary>
        public override bool GetCanSel(UIComponent uiComponent)
        {
            return true;
        }
        public override int GetSelXMax(UIComponent uiComponent)
        {
            return uiComponent.GetIntData(FIELD_COLUMNS);
        }

        public override void Draw(Texture2D interfaceTex, Vector2 loc, float scale, UIComponent uiComponent, float alpha)
        {
            Vector2 vector = new Vector2(loc.X + uiComponent.GetFloatData(FIELD_LOC_X) * scale, loc.Y + uiComponent.GetFloatData(FIELD_LOC_Y) * scale);
            int intData = uiComponent.GetIntData(FIELD_COLUMNS);
            float num = uiComponent.GetFloatData(FIELD_ITEM_WIDTH) * scale;
            float num2 = uiComponent.GetFloatData(FIELD_ITEM_HEIGHT) * scale;
            float floatData = uiComponent.GetFloatData(FIELD_ALPHA);
            float floatData2 = uiComponent.GetFloatData(FIELD_LOOT_ALPHA);
            float floatData3 = uiComponent.GetFloatData(FIELD_BRITE);
            // -1 matches no column, so the selection box is drawn only while the level reports
            // this component as active.
            int num3 = -1;
            // The screen and its level must both be set before Draw runs.
            LevelBase level = uiComponent.screen.level;
            if (level.IsActiveComponent(uiComponent))
            {
                num3 = level.selX;
            }
            // Cells run left to right from the start point: start x 100 with Item Width 60 at
            // scale 1 puts three cells at 100, 160 and 220.
            for (int i = 0; i < intData; i++)
            {
                UIRender.DrawRect(new Rectangle((int)(vector.X + num * i), (int)vector.Y, (int)num, (int)num2), uiComponent.GetFloatData(FIELD_ALPHA) * alpha, uiComponent.GetIntData(FIELD_BOX_TYPE), 1f, scale, interfaceTex);
                // The icon id defaults to the column index. It is replaced by the level's icon
                // list entry when the list has one for this column.
                int num4 = i;
                // Icon tint: 0.25 dims the unselected categories, and the level's selected
                // category gets 1.
                float num5 = 0.25f;
                if (level.icons != null && level.icons.Count > i)
                {
                    num4 = level.icons[i];
                }
                if (level.selCategory == i)
                {
                    num5 = 1f;
                }
                // Icon scale follows the smaller cell side: a 60 x 80 cell gives 0.4044, so the
                // 128-unit icon cell draws about 52 units across.
                float num7 = System.Math.Min(num, num2) * 0.00674f;
                // Icons take their alpha from Loot Alpha, not from Alpha.
                SpriteTools.sprite.Draw(interfaceTex, new Vector2(vector.X + num * i + num * 0.5f, vector.Y + num2 * 0.5f), UIRender.GetIconRect(num4), new Color(num5, num5, num5, alpha * uiComponent.GetFloatData(FIELD_LOOT_ALPHA)), 0f, new Vector2(64f, 64f), num7, SpriteEffects.None, 0f);
                if (num3 == i)
                {
                    // Drawn after the icon, so the selection box lies over it.
                    UIRender.DrawRect(new Rectangle((int)(vector.X + num * i), (int)vector.Y, (int)num, (int)num2), uiComponent.GetFloatData(FIELD_SEL_BOX_ALPHA) * alpha, uiComponent.GetIntData(FIELD_SEL_BOX_TYPE), 1f, scale, interfaceTex);
                }
                // One hover check per cell, using the same screen origin and size the cell was
                // drawn with, plus the column index i.
                uiComponent.screen.level.CheckMouseHover(uiComponent, vector + new Vector2(num * i, 0), num, num2, i, -1, -1);
            }
        }
        /// <summary>
        /// Editor bounds pad the stored rectangle by 8 units on each side and ignore the cell
        /// layout.
        /// </summary>
        public override Rectangle GetBounds(UIComponent uiComponent)
        {
            int num = 8;
            uiComponent.GetFloatData(FIELD_LOC_Y);
            float floatData = uiComponent.GetFloatData(FIELD_HEIGHT);
            return new Rectangle((int)uiComponent.GetFloatData(FIELD_LOC_X) - num, (int)uiComponent.GetFloatData(FIELD_LOC_Y) - num, (int)uiComponent.GetFloatData(FIELD_WIDTH) + num * 2, (int)floatData + num * 2);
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
        /// Writes only the stored rectangle; the column count and item size stay as they are.
        /// </summary>
        public override void SetRect(UIComponent uIComponent, Rectangle rect)
        {
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_LOC_X)].fData = (float)rect.X;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_LOC_Y)].fData = (float)rect.Y;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_WIDTH)].fData = (float)rect.Width;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_HEIGHT)].fData = (float)rect.Height;
        }
    }
}
