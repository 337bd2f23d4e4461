/*
 * Draws a framed list with one line for each group of five numbers in the screen level's numbers
 * list, and reports the list's size for layout and hit testing. A group holds a loot index, its
 * level and star level, then an alternate loot index and its star level. Draw places the first
 * item left of center, the alternate right of center, and a pointer between them. Draw, GetRect
 * and GetBounds all compute the frame height as Bottom Margin plus line count times Line, so the
 * box grows with the list. With no numbers list, one line is counted.
 */
using Common;
using ProjectMage.player.menu;
using System;
using System.Collections.Generic;

namespace Seltenix.UIFormat.UIDefs
{
    public class UIDefReplenish : UIDefBase
    {
        public const int FIELD_LOC_X = 0;
        public const int FIELD_LOC_Y = 1;
        public const int FIELD_WIDTH = 2;
        public const int FIELD_HEIGHT = 3;
        public const int FIELD_LINE_COUNT = 4;
        public const int FIELD_LINE = 5;
        public const int FIELD_ALPHA = 6;
        public const int FIELD_TYPE = 7; 
        public const int FIELD_BRITE = 8;
        public const int FIELD_SIZING_IDX = 9;
        public const int FIELD_DATA_IDX = 10;
        public const int FIELD_TOP_MARGIN = 11;
        public const int FIELD_BOTTOM_MARGIN = 12;

        /// <summary>
        /// Initialize any components for your UI.
        /// </summary>
        public UIDefReplenish()
        {
            name = "Replenish";
        }

        /// <summary>
        /// Simple return of new list of UIDefFields defined by your entries
        /// </summary>
        /// <returns></returns>
        public override List<UIDefField> GetUIDefFields()
        {
            List<UIDefField> retList = new List<UIDefField>();

            // Registers each field ID with its value type. The list order differs from the ID
            // values, so lookups go through GetFieldIdx.
            retList.Add(new UIDefField(FIELD_TYPE, UIDefField.TYPE_BOX_TYPE));
            retList.Add(new UIDefField(FIELD_BRITE, UIDefField.TYPE_FLOAT));
            retList.Add(new UIDefField(FIELD_ALPHA, UIDefField.TYPE_FLOAT));
            retList.Add(new UIDefField(FIELD_SIZING_IDX, UIDefField.TYPE_INT));
            retList.Add(new UIDefField(FIELD_DATA_IDX, UIDefField.TYPE_INT));
            retList.Add(new UIDefField(FIELD_LOC_X, UIDefField.TYPE_FLOAT));
            retList.Add(new UIDefField(FIELD_LOC_Y, UIDefField.TYPE_FLOAT));
            retList.Add(new UIDefField(FIELD_WIDTH, UIDefField.TYPE_FLOAT));
            retList.Add(new UIDefField(FIELD_HEIGHT, UIDefField.TYPE_FLOAT));
            retList.Add(new UIDefField(FIELD_LINE, UIDefField.TYPE_FLOAT));
            retList.Add(new UIDefField(FIELD_LINE_COUNT, UIDefField.TYPE_INT));
            retList.Add(new UIDefField(FIELD_TOP_MARGIN, UIDefField.TYPE_FLOAT));
            retList.Add(new UIDefField(FIELD_BOTTOM_MARGIN, UIDefField.TYPE_FLOAT));
            
            return retList;
        }

        public override string GetFieldName(int field)
        {
            // IDs not handled here fall through to the base class name.
            switch (field)
            {
                case FIELD_TOP_MARGIN:
                    return "Top Margin";
                case FIELD_BOTTOM_MARGIN:
                    return "Bottom Margin";
                case FIELD_DATA_IDX:
                    return "Data Idx";
                case FIELD_SIZING_IDX:
                    return "Sizing Idx";
                case FIELD_ALPHA:
                    return "Alpha";
                case FIELD_BRITE:
                    return "Brite";
                case FIELD_TYPE:
                    return "Type";
                case FIELD_LOC_X:
                    return "Loc X";
                case FIELD_LOC_Y:
                    return "Loc Y";
                case FIELD_WIDTH:
                    return "Width";
                case FIELD_HEIGHT:
                    return "Height";
                case FIELD_LINE:
                    return "Line";
                case FIELD_LINE_COUNT:
                    return "Line Count";
            }

            return base.GetFieldName(field);
        }

        /// <summary>
        /// Exposes Data Idx and Sizing Idx to the base class. The progress box's auto-resize search
        /// matches components by their sizing index.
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
        /// Stores the rect in Loc X/Y and Width/Height through GetFieldIdx; Draw sets the frame
        /// height from the line count, not from Height.
        /// </summary>
        public override void SetRect(UIComponent uIComponent, Common.Rectangle rect)
        {
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_LOC_X)].fData = rect.X;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_LOC_Y)].fData = rect.Y;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_WIDTH)].fData = rect.Width;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_HEIGHT)].fData = rect.Height;
        }

        public override bool CanResize()
        {
            return true;
        }

        /// <summary>
        /// This function gets called once for each instance of a component you have. Scale is used 
        /// to scale the size of your UI. 
        /// </summary>
        public override void Draw(Texture2D interfaceTex, Common.Vector2 loc, float scale, UIComponent uiComponent, float alpha)
        {
            // Position and width are scaled to screen space here.
            float lineY = loc.Y + uiComponent.GetFloatData(FIELD_LOC_Y) * scale;
            float lineX = loc.X + uiComponent.GetFloatData(FIELD_LOC_X) * scale;
            float height = uiComponent.GetFloatData(FIELD_HEIGHT);
            float width = uiComponent.GetFloatData(FIELD_WIDTH) * scale;

            int dataIdx = uiComponent.GetIntData(FIELD_DATA_IDX);

            LevelBase level = uiComponent.screen.level;

            // Integer division drops a partial group: 11 numbers give 2 lines.
            int lineCount = level.numbers != null ? level.numbers.Count / 5 : 1;

            UIRender.DrawRect(new Common.Rectangle((int)(lineX), (int)(lineY), (int)(width), (int)(uiComponent.GetFloatData(FIELD_BOTTOM_MARGIN) * scale) + (int)(lineCount * uiComponent.GetFloatData(FIELD_LINE) * scale)), uiComponent.GetFloatData(FIELD_ALPHA) * alpha, uiComponent.GetIntData(FIELD_TYPE), uiComponent.GetFloatData(FIELD_BRITE), scale, interfaceTex);

            int lineCountF = uiComponent.field[uiComponent.GetFieldIdx(FIELD_LINE_COUNT)].iData;
            float line = uiComponent.GetFloatData(FIELD_LINE);
            float topMargin = uiComponent.GetFloatData(FIELD_TOP_MARGIN);

            // The Line Count field's value is replaced by the same rule as lineCount, so the
            // stored field does not limit the lines drawn.
            if (level.numbers != null)
            {
                lineCountF = level.numbers.Count / 5;
            }
            else
            {
                lineCountF = 1;
            }

            for (int i = 0; i < lineCountF; i++)
            {
                // This is all custom to the drawing that I need.
                float pad = 42;

                // The center of the box's top edge. Items sit 42 scaled units to either side of
                // it.
                Vector2 locN = new Common.Vector2(lineX, lineY) + new Vector2(width * 0.5f, 0);

                // Reads five entries in a row for line i: loot index, level, star level, alternate
                // loot index, alternate star level. The loot indexes go straight into
                // LootCatalog.lootDef.
                if (level.numbers != null && level.numbers.Count >= i * 5)
                {
                    int lootIdx = level.numbers[i * 5 + 0];
                    int loot_level = level.numbers[i * 5 + 1];
                    int star_level = level.numbers[i * 5 + 2];
                    int alt_lootIdx = level.numbers[i * 5 + 3];
                    int alt_star_level = level.numbers[i * 5 + 4];
                    UIRender.DrawLootDef(LootHero.loot.LootCatalog.lootDef[lootIdx], loot_level, star_level, locN + new Vector2(-pad, line * i + topMargin) * scale, 1, alpha, scale * 0.45f, false, null);
                    UIRender.DrawLootDef(LootHero.loot.LootCatalog.lootDef[alt_lootIdx], alt_star_level, -1, locN + new Vector2(pad, line * i + topMargin) * scale, 1, alpha, scale * 0.45f, true, null);
                }

                // The pointer is drawn on every line, including the single line counted when
                // numbers is null.
                UIRender.DrawPointer(locN + new Vector2(0, line * i + topMargin) * scale, alpha, 0, scale * 0.25f, interfaceTex);
            }
        }

        public override Rectangle GetRect(UIComponent uiComponent)
        {
            // The rect is unscaled, with the same height rule as Draw's frame, so mouse resizing
            // sees the list's real height.
            int dataIdx = uiComponent.GetIntData(FIELD_DATA_IDX);
            LevelBase level = uiComponent.screen.level;
            int lineCount = level.numbers != null ? level.numbers.Count / 5 : 1;
            return new Rectangle((int)uiComponent.GetFloatData(FIELD_LOC_X), (int)uiComponent.GetFloatData(FIELD_LOC_Y), (int)uiComponent.GetFloatData(FIELD_WIDTH), (int)uiComponent.GetFloatData(FIELD_BOTTOM_MARGIN) + (int)(lineCount * uiComponent.GetFloatData(FIELD_LINE)));
        }

        /// <summary>
        /// Always used for proper mouseOver manipulations to detect collisions, if your UI is not properly sized and scaled
        /// your mouseOvers won't work properly
        /// </summary>
        /// <param name="uiComponent"></param>
        /// <returns></returns>
        public override Rectangle GetBounds(UIComponent uiComponent)
        {
            // Uses the same height as GetRect plus 8 units above and below. X and Y shift up and
            // left by 8, while the width stays the stored width.
            int addSize = 8;
            int dataIdx = uiComponent.GetIntData(FIELD_DATA_IDX);
            LevelBase level = uiComponent.screen.level;
            int lineCount = level.numbers != null ? level.numbers.Count / 5 : 1;
            return new Rectangle((int)uiComponent.GetFloatData(FIELD_LOC_X) - addSize, (int)uiComponent.GetFloatData(FIELD_LOC_Y) - addSize, (int)uiComponent.GetFloatData(FIELD_WIDTH), (int)uiComponent.GetFloatData(FIELD_BOTTOM_MARGIN) + (int)(lineCount * uiComponent.GetFloatData(FIELD_LINE)) + addSize * 2);
        }
    }
}
