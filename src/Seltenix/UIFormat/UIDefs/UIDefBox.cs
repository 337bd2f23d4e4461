/*
 * Defines a box element drawn with UIRender.DrawRect in a chosen style. It can stretch to enclose
 * other components on the same screen and can carry an icon in a small box at its top edge. With
 * Auto Resize on, the height grows to reach the lowest bottom edge among the screen's components
 * whose GetSizingIdx equals Auto Resize Idx, plus Auto Resize Val; Auto Resize X does the same for
 * width using right edges. Draw applies both in screen space, GetBounds applies only the vertical
 * one in layout units, and GetRect and SetRect touch only the stored fields.
 */
using Seltenix.UIFormat;
using Common;
using System.Collections.Generic;
namespace Seltenix.UIFormat.UIDefs
{
    public class UIDefBox : UIDefBase
    {
        public const int FIELD_LOC_X = 0;
        public const int FIELD_LOC_Y = 1;
        public const int FIELD_WIDTH = 2;
        public const int FIELD_HEIGHT = 3;
        public const int FIELD_TYPE = 4;
        public const int FIELD_BRITE = 5;
        public const int FIELD_ALPHA = 6;
        public const int FIELD_AUTO_RESIZE = 7;
        public const int FIELD_AUTO_RESIZE_IDX = 8;
        public const int FIELD_AUTO_RESIZE_VAL = 9;
        public const int FIELD_USE_ICON = 10;
        public const int FIELD_ICON = 11;
        public const int FIELD_ICON_BOX = 12;
        public const int FIELD_ICON_BOX_SIZE = 13;
        public const int FIELD_ICON_BOX_Y = 14;
        public const int FIELD_ICON_ALPHA = 15;
        public const int FIELD_ICON_SIZE = 16;
        public const int FIELD_AUTO_RESIZE_X = 17;
        public const int FIELD_AUTO_RESIZE_X_IDX = 18;
        public const int FIELD_AUTO_RESIZE_X_VAL = 19;
        public UIDefBox()
        {
            this.name = "Box";
        }
        /// <summary>
        /// Twenty slots: style and brightness, location and size, the two auto-resize groups and
        /// the icon group. A boolean switches each group on, and each Idx field holds the sizing
        /// index to match.
        /// </summary>
        public override List<UIDefField> GetUIDefFields()
        {
            List<UIDefField> list = new List<UIDefField>();
            list.Add(new UIDefField(FIELD_TYPE, UIDefField.DATA_TYPE_BOX_TYPE));
            list.Add(new UIDefField(FIELD_BRITE, UIDefField.DATA_TYPE_FLOAT));
            list.Add(new UIDefField(FIELD_ALPHA, UIDefField.DATA_TYPE_FLOAT));
            list.Add(new UIDefField(FIELD_LOC_X, UIDefField.DATA_TYPE_FLOAT));
            list.Add(new UIDefField(FIELD_LOC_Y, UIDefField.DATA_TYPE_FLOAT));
            list.Add(new UIDefField(FIELD_WIDTH, UIDefField.DATA_TYPE_FLOAT));
            list.Add(new UIDefField(FIELD_HEIGHT, UIDefField.DATA_TYPE_FLOAT));
            list.Add(new UIDefField(FIELD_AUTO_RESIZE, UIDefField.DATA_TYPE_BOOLEAN));
            list.Add(new UIDefField(FIELD_AUTO_RESIZE_IDX, UIDefField.DATA_TYPE_INT));
            list.Add(new UIDefField(FIELD_AUTO_RESIZE_VAL, UIDefField.DATA_TYPE_FLOAT));
            list.Add(new UIDefField(FIELD_USE_ICON, UIDefField.DATA_TYPE_BOOLEAN));
            list.Add(new UIDefField(FIELD_ICON, UIDefField.DATA_TYPE_INT));
            list.Add(new UIDefField(FIELD_ICON_BOX, UIDefField.DATA_TYPE_BOX_TYPE));
            list.Add(new UIDefField(FIELD_ICON_BOX_SIZE, UIDefField.DATA_TYPE_FLOAT));
            list.Add(new UIDefField(FIELD_ICON_BOX_Y, UIDefField.DATA_TYPE_FLOAT));
            list.Add(new UIDefField(FIELD_ICON_ALPHA, UIDefField.DATA_TYPE_FLOAT));
            list.Add(new UIDefField(FIELD_ICON_SIZE, UIDefField.DATA_TYPE_FLOAT));
            list.Add(new UIDefField(FIELD_AUTO_RESIZE_X, UIDefField.DATA_TYPE_BOOLEAN));
            list.Add(new UIDefField(FIELD_AUTO_RESIZE_X_IDX, UIDefField.DATA_TYPE_INT));
            list.Add(new UIDefField(FIELD_AUTO_RESIZE_X_VAL, UIDefField.DATA_TYPE_FLOAT));
            return list;
        }
        public override string GetFieldName(int field)
        {
            switch (field)
            {
                case FIELD_ICON_BOX_Y:
                    return "Icon Box Y";
                case FIELD_ICON_ALPHA:
                    return "Icon Alpha";
                case FIELD_ICON_SIZE:
                    return "Icon Size";
                case FIELD_ICON_BOX_SIZE:
                    return "Icon Box Size";
                case FIELD_ICON_BOX:
                    return "Icon Box";
                case FIELD_ICON:
                    return "Icon";
                case FIELD_USE_ICON:
                    return "Use Icon";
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
                case FIELD_AUTO_RESIZE:
                    return "Auto Resize";
                case FIELD_AUTO_RESIZE_IDX:
                    return "Auto Resize Idx";
                case FIELD_AUTO_RESIZE_VAL:
                    return "Auto Resize Val";
                case FIELD_AUTO_RESIZE_X:
                    return "Auto Resize X";
                case FIELD_AUTO_RESIZE_X_IDX:
                    return "Auto Resize X Idx";
                case FIELD_AUTO_RESIZE_X_VAL:
                    return "Auto Resize X Val";
            }
            return base.GetFieldName(field);
        }
        public override void Draw(Texture2D interfaceTex, Vector2 loc, float scale, UIComponent uiComponent, float alpha)
        {
            // Converts the stored layout to screen space: positions are scaled and then offset by
            // loc, while sizes are only scaled.
            float num = loc.Y + uiComponent.GetFloatData(FIELD_LOC_Y) * scale;
            float num2 = loc.X + uiComponent.GetFloatData(FIELD_LOC_X) * scale;
            float num3 = uiComponent.GetFloatData(FIELD_HEIGHT) * scale;
            float num4 = uiComponent.GetFloatData(FIELD_WIDTH) * scale;
            if (uiComponent.GetBooleanData(FIELD_AUTO_RESIZE))
            {
                int intData = uiComponent.GetIntData(FIELD_AUTO_RESIZE_IDX);
                UIScreen screen = uiComponent.screen;
                if (screen != null)
                {
                    // Stays -1 when no component on the screen has the matching sizing index, and
                    // then the stored height is kept.
                    float num5 = -1f;
                    for (int i = 0; i < screen.uiComponent.Count; i++)
                    {
                        if (screen.uiComponent[i].GetSizingIdx() == intData)
                        {
                            // Each match's bounds bottom is treated as a layout value and moved to
                            // screen space the same way as the box's own top, so both ends of the
                            // subtraction below are in the same units.
                            float num6 = (loc.Y + screen.uiComponent[i].GetBounds().Bottom * scale);
                            if (num6 > num5)
                            {
                                num5 = num6;
                            }
                        }
                    }
                    if (num5 > -1f)
                    {
                        // Height runs from the box's top to the lowest matched bottom, plus the
                        // scaled margin. For example, top 100, matched bottom 300 and Auto Resize
                        // Val 10 at scale 1 give a height of 210.
                        num3 = num5 - num + uiComponent.GetFloatData(FIELD_AUTO_RESIZE_VAL) * scale;
                    }
                }
            }
            // The width search mirrors the height search, using right edges and Auto Resize X Idx.
            if (uiComponent.GetBooleanData(FIELD_AUTO_RESIZE_X))
            {
                int intData = uiComponent.GetIntData(FIELD_AUTO_RESIZE_X_IDX);
                UIScreen screen = uiComponent.screen;
                if (screen != null)
                {
                    float num5 = -1f;
                    for (int i = 0; i < screen.uiComponent.Count; i++)
                    {
                        if (screen.uiComponent[i].GetSizingIdx() == intData)
                        {
                            float num6 = (loc.X + screen.uiComponent[i].GetBounds().Right * scale);
                            if (num6 > num5)
                            {
                                num5 = num6;
                            }
                        }
                    }
                    if (num5 > -1f)
                    {
                        // Left edge 50, rightmost matched edge 250 and Auto Resize X Val 5 at
                        // scale 1 give a width of 205.
                        num4 = num5 - num2 + uiComponent.GetFloatData(FIELD_AUTO_RESIZE_X_VAL) * scale;
                    }
                }
            }
            // Coordinates are truncated to ints. The field alpha is multiplied into the caller's
            // alpha, and Type picks the box style.
            UIRender.DrawRect(new Rectangle((int)num2, (int)num, (int)num4, (int)num3), uiComponent.GetFloatData(FIELD_ALPHA) * alpha, uiComponent.GetIntData(FIELD_TYPE), uiComponent.GetFloatData(FIELD_BRITE), scale, interfaceTex);
            if (uiComponent.GetBooleanData(FIELD_USE_ICON))
            {
                float floatData = uiComponent.GetFloatData(FIELD_ICON_BOX_SIZE);
                int num7 = uiComponent.GetIntData(FIELD_ICON);
                // The icon id comes from the Icon field unless the screen has a level whose icon
                // is above -1; in that case the level's icon wins.
                ProjectMage.player.menu.LevelBase level = uiComponent.screen != null ? uiComponent.screen.level : null;
                if (level != null && level.icon > -1)
                {
                    num7 = level.icon;
                }
                // The icon box is a square Icon Box Size wide, centered on the box horizontally.
                // Its bottom edge sits Icon Box Y below the box top: size 40, Icon Box Y 20, box
                // top 100 and scale 1 put it at y 80 to 120, straddling the edge.
                Rectangle rectangle = new Rectangle((int)(num2 + num4 / 2f - floatData * scale * 0.5f), (int)(num + (uiComponent.GetFloatData(FIELD_ICON_BOX_Y) - floatData) * scale), (int)(floatData * scale), (int)(floatData * scale));
                // Uses the outer box's alpha and brightness but its own Icon Box style.
                UIRender.DrawRect(rectangle, uiComponent.GetFloatData(FIELD_ALPHA) * alpha, uiComponent.GetIntData(FIELD_ICON_BOX), uiComponent.GetFloatData(FIELD_BRITE), scale, interfaceTex);
                // The icon is centered in the icon box with origin (64, 64) and tinted only by
                // alpha. Its size is scale times Icon Size, independent of Icon Box Size.
                SpriteTools.sprite.Draw(interfaceTex, new Vector2((float)rectangle.Center.X, (float)rectangle.Center.Y), UIRender.GetIconRect(num7), new Color(1f, 1f, 1f, alpha * uiComponent.GetFloatData(FIELD_ICON_ALPHA)), 0f, new Vector2(64f, 64f), scale * uiComponent.GetFloatData(FIELD_ICON_SIZE), SpriteEffects.None, 0f);
                return;
            }
        }
        /// <summary>
        /// Editor bounds repeat only the vertical auto-resize, in unscaled layout units. A box
        /// widened by Auto Resize X still reports its stored width here.
        /// </summary>
        public override Rectangle GetBounds(UIComponent uiComponent)
        {
            int num = 8;
            float floatData = uiComponent.GetFloatData(FIELD_LOC_Y);
            float floatData2 = uiComponent.GetFloatData(FIELD_HEIGHT);
            if (uiComponent.GetBooleanData(FIELD_AUTO_RESIZE))
            {
                int intData = uiComponent.GetIntData(FIELD_AUTO_RESIZE_IDX);
                UIScreen screen = uiComponent.screen;
                if (screen != null)
                {
                    float num2 = -1f;
                    for (int i = 0; i < screen.uiComponent.Count; i++)
                    {
                        if (screen.uiComponent[i].GetSizingIdx() == intData)
                        {
                            float bottom = screen.uiComponent[i].GetBounds().Bottom;
                            if (bottom > num2)
                            {
                                num2 = bottom;
                            }
                        }
                    }
                    if (num2 > -1f)
                    {
                        // Stored Loc Y 100, matched bottom 300 and Val 10 give a height of 210.
                        // The 8-unit padding then adds 16, for a bounds height of 226.
                        floatData2 = num2 - floatData + uiComponent.GetFloatData(FIELD_AUTO_RESIZE_VAL);
                    }
                }
            }
            return new Rectangle((int)uiComponent.GetFloatData(FIELD_LOC_X) - num, (int)uiComponent.GetFloatData(FIELD_LOC_Y) - num, (int)uiComponent.GetFloatData(FIELD_WIDTH) + num * 2, (int)floatData2 + num * 2);
        }
        public override bool CanResize()
        {
            return true;
        }
        /// <summary>
        /// Returns the stored rectangle without any auto-resize, so editor resizing changes the
        /// stored values even when the drawn box is stretched.
        /// </summary>
        public override Rectangle GetRect(UIComponent uiComponent)
        {
            return new Rectangle((int)uiComponent.GetFloatData(FIELD_LOC_X), (int)uiComponent.GetFloatData(FIELD_LOC_Y), (int)uiComponent.GetFloatData(FIELD_WIDTH), (int)uiComponent.GetFloatData(FIELD_HEIGHT));
        }
        public override void SetRect(UIComponent uIComponent, Rectangle rect)
        {
            // GetFieldIdx turns each id into its slot in the component's field array before the
            // write.
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_LOC_X)].fData = (float)rect.X;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_LOC_Y)].fData = (float)rect.Y;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_WIDTH)].fData = (float)rect.Width;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_HEIGHT)].fData = (float)rect.Height;
        }
    }
}
