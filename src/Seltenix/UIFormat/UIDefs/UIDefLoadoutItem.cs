/*
 * Draws one fixed-size loadout slot. It draws a box, an icon chosen by the Loadout Icon field, a
 * highlight when the level's selX/selY equal this slot's X/Y index fields, and whatever the player
 * has equipped in the slot's loadout type. While the level's equipMode is 0 or more, the selected
 * slot gets a dark overlay with text. Hover is then registered only for slots that LevelLoadout
 * accepts for that mode. Position is edited through GetLoc/SetLoc, and CanResize returns false.
 */
namespace Seltenix.UIFormat.UIDefs
{
    using ProjectMage.player.menu;
    using ProjectMage.player.menu.levels;
    using System;
    using System.Collections.Generic;
    using System.Text;
    using Common;

    public class UIDefLoadoutItem : UIDefBase
    {
        /// <summary>
        /// Overlay text for equip mode. It is created on first use in Draw and then reused by this
        /// instance.
        /// </summary>
        private StringBuilder aStr;

        /// <summary>
        /// Field identifiers, matched one to one by the cases in GetFieldName.
        /// </summary>
        public const int FIELD_LOC_X = 0;

        public const int FIELD_LOC_Y = 1;

        public const int FIELD_WIDTH = 2;

        public const int FIELD_HEIGHT = 3;

        public const int FIELD_DATA_IDX = 4;

        public const int FIELD_BOX_TYPE = 5;

        public const int FIELD_BOX_ALPHA = 6;

        public const int FIELD_SEL_BOX_TYPE = 7;

        public const int FIELD_SEL_BOX_ALPHA = 8;

        public const int FIELD_X_IDX = 9;

        public const int FIELD_Y_IDX = 10;

        public const int FIELD_ICON = 11;

        public const int FIELD_LOADOUT_TYPE = 12;

        public const int FIELD_ICON_ALPHA = 13;

        public UIDefLoadoutItem()
        {
            this.name = "Loadout Item";
        }

        public override List<UIDefField> GetUIDefFields()
        {
            List<UIDefField> uiDefFields = new List<UIDefField>();
            uiDefFields.Add(new UIDefField(FIELD_DATA_IDX, 0));
            uiDefFields.Add(new UIDefField(FIELD_X_IDX, 0));
            uiDefFields.Add(new UIDefField(FIELD_Y_IDX, 0));
            uiDefFields.Add(new UIDefField(FIELD_ICON, 0));
            uiDefFields.Add(new UIDefField(FIELD_ICON_ALPHA, 1));
            uiDefFields.Add(new UIDefField(FIELD_LOADOUT_TYPE, 8));
            uiDefFields.Add(new UIDefField(FIELD_LOC_X, 1));
            uiDefFields.Add(new UIDefField(FIELD_LOC_Y, 1));
            uiDefFields.Add(new UIDefField(FIELD_WIDTH, 1));
            uiDefFields.Add(new UIDefField(FIELD_HEIGHT, 1));
            uiDefFields.Add(new UIDefField(FIELD_BOX_TYPE, 4));
            uiDefFields.Add(new UIDefField(FIELD_BOX_ALPHA, 1));
            uiDefFields.Add(new UIDefField(FIELD_SEL_BOX_TYPE, 4));
            uiDefFields.Add(new UIDefField(FIELD_SEL_BOX_ALPHA, 1));
            return uiDefFields;
        }

        /// <summary>
        /// Stored rectangle widened by 4 units on every side. For example, (10, 10, 100, 100)
        /// becomes (6, 6, 108, 108).
        /// </summary>
        public override Common.Rectangle GetBounds(UIComponent uiComponent)
        {
            Common.Rectangle result = default(Common.Rectangle);
            int num = 4;
            result.X = (int)uiComponent.GetFloatData(FIELD_LOC_X) - num;
            result.Y = (int)uiComponent.GetFloatData(FIELD_LOC_Y) - num;
            result.Width = (int)uiComponent.GetFloatData(FIELD_WIDTH) + num * 2;
            result.Height = (int)uiComponent.GetFloatData(FIELD_HEIGHT) + num * 2;
            return result;
        }

        public override bool CanResize()
        {
            return false;
        }

        public override Common.Rectangle GetRect(UIComponent uiComponent)
        {
            Common.Rectangle result = default(Common.Rectangle);
            result.X = (int)uiComponent.GetFloatData(FIELD_LOC_X);
            result.Y = (int)uiComponent.GetFloatData(FIELD_LOC_Y);
            result.Width = (int)uiComponent.GetFloatData(FIELD_WIDTH);
            result.Height = (int)uiComponent.GetFloatData(FIELD_HEIGHT);
            return result;
        }

        /// <summary>
        /// Location is read straight from the two float fields, and SetLoc writes the same pair
        /// back. Width and height are left untouched.
        /// </summary>
        public override Common.Vector2 GetLoc(UIComponent uiComponent)
        {
            return new Common.Vector2(uiComponent.GetFloatData(FIELD_LOC_X), uiComponent.GetFloatData(FIELD_LOC_Y));
        }

        public override void SetLoc(UIComponent uiComponent, Common.Vector2 loc)
        {
            uiComponent.field[uiComponent.GetFieldIdx(FIELD_LOC_X)].fData = loc.X;
            uiComponent.field[uiComponent.GetFieldIdx(FIELD_LOC_Y)].fData = loc.Y;
        }

        public override void Draw(Common.Texture2D interfaceTex, Common.Vector2 loc, float scale, UIComponent uiComponent, float alpha)
        {
            float floatData = uiComponent.GetFloatData(FIELD_WIDTH);
            float floatData2 = uiComponent.GetFloatData(FIELD_HEIGHT);
            Common.Vector2 @new = new Common.Vector2(loc.X + uiComponent.GetFloatData(FIELD_LOC_X) * scale, loc.Y + uiComponent.GetFloatData(FIELD_LOC_Y) * scale);
            Common.Vector2 vector = new Common.Vector2(floatData * scale, floatData2 * scale);
            // Size factor for the icon and the equipped item: the smaller side times 0.008. A 100
            // by 120 slot gives 0.8, which is then multiplied by scale and by 0.8 for the icon or
            // 1.1 for the item.
            float num = Math.Min(floatData, floatData2) * 0.008f;
            UIRender.DrawRect(new Common.Rectangle((int)@new.X, (int)@new.Y, (int)vector.X, (int)vector.Y), uiComponent.GetFloatData(FIELD_BOX_ALPHA) * alpha, uiComponent.GetIntData(FIELD_BOX_TYPE), 1f, scale, interfaceTex);
            // Centre of the scaled box. The icon, the equipped item and the overlay are all drawn
            // around this point.
            Common.Vector2 vector2 = @new + vector * 0.5f;
            float num2 = 1f;
            SpriteTools.sprite.Draw(UIRender.interfaceTex, vector2, new Common.Rectangle?(UIRender.GetIconRect(uiComponent.GetIntData(FIELD_ICON))), new Common.Color(num2, num2, num2, alpha * uiComponent.GetFloatData(FIELD_ICON_ALPHA)), 0f, new Common.Vector2(64f, 64f), num * scale * 0.8f, SpriteEffects.None, 1f);
            int selX = uiComponent.screen.level.selX;
            int selY = uiComponent.screen.level.selY;
            bool insideBox = false;
            // Selection is decided by grid coordinates, not by the active component, so any slot
            // whose index fields equal the level's selX and selY is highlighted.
            if (selX == uiComponent.GetIntData(FIELD_X_IDX) && selY == uiComponent.GetIntData(FIELD_Y_IDX))
            {
                insideBox = true;
                UIRender.DrawRect(new Common.Rectangle((int)@new.X, (int)@new.Y, (int)vector.X, (int)vector.Y), uiComponent.GetFloatData(FIELD_SEL_BOX_ALPHA) * alpha, uiComponent.GetIntData(FIELD_SEL_BOX_TYPE), 1f, scale, interfaceTex);
            }
            ProjectMage.player.Player player = uiComponent.screen.player;
            int num3 = uiComponent.GetIntData(FIELD_LOADOUT_TYPE);
            // Loadout Type indexes equippedItem, where -1 or below means nothing is equipped. The
            // inner check also keeps the index within invItem before drawing.
            if (player.equipment.equippedItem[num3] > -1)
            {
                int num4 = player.equipment.equippedItem[num3];
                if (num4 > -1 && num4 < player.equipment.invItem.Count)
                {
                    _ = player.equipment.invItem[num4];
                    UIRender.DrawPlayerItem(player, num4, vector2, num2, alpha, num * scale * 1.1f, false);
                }
            }
            // The overlay appears only on the selected slot, and only while equipMode is 0 or
            // more.
            if (insideBox && uiComponent.screen.level.equipMode > -1)
            {
                if (aStr == null)
                {
                    aStr = new StringBuilder("ɀ");
                }
                SpriteTools.sprite.Draw(UIRender.interfaceTex, vector2, new Common.Rectangle?(new Common.Rectangle(256, 448, 128, 128)), new Common.Color(0f, 0f, 0f, alpha * 0.8f), 0f, new Common.Vector2(64f, 64f), scale * 0.7f, SpriteEffects.None, 0f);
                Seltenix.hud.Text.DrawText(aStr, vector2 + new Common.Vector2(0f, 8f) * scale, new Common.Color(1f, 1f, 1f, 1f), 0.6f * scale, 1, uiComponent.screen.level.player, 1);
            }
            // Outside equip mode, every slot accepts hover. Inside it, the level is cast to
            // LevelLoadout, and any other level type throws. The level is asked whether this
            // loadout type fits the current equip mode.
            bool flag = true;
            if (uiComponent.screen.level.equipMode > -1)
            {
                flag = ((LevelLoadout)uiComponent.screen.level).GetValidSlot(uiComponent.GetIntData(FIELD_LOADOUT_TYPE), uiComponent.screen.level.equipMode);
            }
            if (flag)
            {
                // Hover is registered during drawing, using the slot's on-screen position and
                // scaled size plus its grid indices.
                uiComponent.screen.level.CheckMouseHover(uiComponent, @new, vector.X, vector.Y, uiComponent.GetIntData(FIELD_X_IDX), uiComponent.GetIntData(FIELD_Y_IDX), -1);
            }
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
                    return "Data Idx";
                case 5:
                    return "Box Type";
                case 6:
                    return "Box Alpha";
                case 7:
                    return "Sel Box Type";
                case 8:
                    return "Sel Box Alpha";
                case 9:
                    return "X Idx";
                case 10:
                    return "Y Idx";
                case 11:
                    return "Loadout Icon";
                case 12:
                    return "Loadout Type";
                case 13:
                    return "Icon Alpha";
                default:
                    return base.GetFieldName(field);
            }
        }
    }
}
