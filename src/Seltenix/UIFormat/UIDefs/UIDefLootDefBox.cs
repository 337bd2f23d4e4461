/*
 * Draws a box sized by its fields with an item centred inside it, chosen by the Data Idx field.
 * When the level has lootItem, invCount and lootCount lists, the item is a loot definition with
 * its two counts; otherwise it is a player inventory item from invItem. Position and size live in
 * four float fields that GetRect and GetBounds read and SetRect writes, so a resize keeps both
 * dimensions.
 */
namespace Seltenix.UIFormat.UIDefs
{
    using ProjectMage.player.menu;
    using System;
    using System.Collections.Generic;
    using Common;

    public class UIDefLootDefBox : UIDefBase
    {
        /// <summary>
        /// Field identifiers, matched one to one by the cases in GetFieldName.
        /// </summary>
        public const int FIELD_LOC_X = 0;

        public const int FIELD_LOC_Y = 1;

        public const int FIELD_WIDTH = 2;

        public const int FIELD_HEIGHT = 3;

        public const int FIELD_TYPE = 4;

        public const int FIELD_BRITE = 5;

        public const int FIELD_ALPHA = 6;

        public const int FIELD_LOOT_ALPHA = 7;

        public const int FIELD_DATA_IDX = 8;

        public UIDefLootDefBox()
        {
            this.name = "LootDef Box";
        }

        public override List<UIDefField> GetUIDefFields()
        {
            return new List<UIDefField>
            {
                new UIDefField(FIELD_TYPE, 4),
                new UIDefField(FIELD_DATA_IDX, 0),
                new UIDefField(FIELD_BRITE, 1),
                new UIDefField(FIELD_ALPHA, 1),
                new UIDefField(FIELD_LOOT_ALPHA, 1),
                new UIDefField(FIELD_LOC_X, 1),
                new UIDefField(FIELD_LOC_Y, 1),
                new UIDefField(FIELD_WIDTH, 1),
                new UIDefField(FIELD_HEIGHT, 1)
            };
        }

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
                    return "Height";
                case 4:
                    return "Type";
                case 5:
                    return "Brite";
                case 6:
                    return "Alpha";
                case 7:
                    return "Loot Alpha";
                case 8:
                    return "Data Idx";
                default:
                    return base.GetFieldName(field);
            }
        }

        public override void Draw(Common.Texture2D interfaceTex, Common.Vector2 loc, float scale, UIComponent uiComponent, float alpha)
        {
            // Screen-space top-left and size: field values multiplied by scale and offset by loc.
            float num = loc.Y + uiComponent.GetFloatData(FIELD_LOC_Y) * scale;
            float num2 = loc.X + uiComponent.GetFloatData(FIELD_LOC_X) * scale;
            float num3 = uiComponent.GetFloatData(FIELD_HEIGHT) * scale;
            float num4 = uiComponent.GetFloatData(FIELD_WIDTH) * scale;
            float floatData = uiComponent.GetFloatData(FIELD_ALPHA);
            uiComponent.GetFloatData(FIELD_LOOT_ALPHA);
            float floatData2 = uiComponent.GetFloatData(FIELD_BRITE);
            // The Brite value is passed both to the box and to the item drawing.
            UIRender.DrawRect(new Common.Rectangle((int)num2, (int)num, (int)num4, (int)num3), floatData * alpha, uiComponent.GetIntData(FIELD_TYPE), floatData2, scale, interfaceTex);
            Common.Vector2 top = new Common.Vector2(num2 + num4 * 0.5f, num + num3 * 0.5f);
            // Item size factor is the smaller scaled side times 0.008. For example, a 100 by 80
            // box at scale 1 gives 0.64.
            float num5 = Math.Min(num4, num3) * 0.008f;
            int intData = uiComponent.GetIntData(FIELD_DATA_IDX);
            LevelBase level = uiComponent.screen.level;
            // The loot path is chosen whenever all three lists exist, even if the index is out of
            // range for them. In that case nothing is drawn and invItem is not tried.
            if (level.lootItem != null && level.invCount != null && level.lootCount != null)
            {
                // The index must be inside every list, and the loot id must be 0 or more before it
                // indexes the loot catalogue's lootDef.
                if (level.lootItem.Count > intData && level.invCount.Count > intData && level.lootCount.Count > intData && level.lootItem[intData] > -1)
                {
                    UIRender.DrawLootDef(LootHero.loot.LootCatalog.lootDef[level.lootItem[intData]], level.invCount[intData], level.lootCount[intData], top, floatData2, alpha, num5, true, level.screen.player);
                }
            }
            else if (level.invItem != null && level.invItem.Count > intData && level.invItem[intData] > -1)
            {
                // Fallback when any loot list is null: an invItem entry of -1 or below is skipped.
                UIRender.DrawPlayerItem(level.player, level.invItem[intData], top, floatData2, alpha, num5, false);
            }
        }

        /// <summary>
        /// Stored rectangle widened by 8 units on every side. Width 100 and height 60 become 116 by
        /// 76.
        /// </summary>
        public override Common.Rectangle GetBounds(UIComponent uiComponent)
        {
            Common.Rectangle result = default(Common.Rectangle);
            int num = 8;
            uiComponent.GetFloatData(FIELD_LOC_Y);
            float floatData = uiComponent.GetFloatData(FIELD_HEIGHT);
            result.X = (int)uiComponent.GetFloatData(FIELD_LOC_X) - num;
            result.Y = (int)uiComponent.GetFloatData(FIELD_LOC_Y) - num;
            result.Width = (int)uiComponent.GetFloatData(FIELD_WIDTH) + num * 2;
            result.Height = (int)floatData + num * 2;
            return result;
        }

        public override bool CanResize()
        {
            return true;
        }

        public override Common.Rectangle GetRect(UIComponent uiComponent)
        {
            return new Common.Rectangle((int)uiComponent.GetFloatData(FIELD_LOC_X), (int)uiComponent.GetFloatData(FIELD_LOC_Y), (int)uiComponent.GetFloatData(FIELD_WIDTH), (int)uiComponent.GetFloatData(FIELD_HEIGHT));
        }

        /// <summary>
        /// All four values are written back, so a resize keeps both the new width and the new
        /// height.
        /// </summary>
        public override void SetRect(UIComponent uIComponent, Common.Rectangle rect)
        {
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_LOC_X)].fData = rect.X;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_LOC_Y)].fData = rect.Y;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_WIDTH)].fData = rect.Width;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_HEIGHT)].fData = rect.Height;
        }
    }
}
