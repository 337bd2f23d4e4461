/*
 * Defines a framed panel for the skill tree screen. Draw paints a styled box, overlays the level's
 * skill tree target texture with additive blending, and can draw an icon in a box centered on the
 * panel. Draw casts the screen's level to LevelSkillTree, so the component only works on such
 * screens. While that texture exists, Draw also writes the panel's screen corners back onto the
 * level each frame. The remaining methods map the stored location and size fields to and from
 * rectangles and bounds.
 */
using Seltenix.hud;
using ProjectMage.player.menu.levels;
using Seltenix.UIFormat.UIDefs;
using System;
using System.Collections.Generic;


using Common;

namespace Seltenix.UIFormat.UIDefs
{
    public class UIDefSkillTree : UIDefBase
    {
        /// <summary>
        /// Field ids are keys for each component's stored values; GetUIDefFields says which ones
        /// this kind carries and their types.
        /// </summary>
        public const int FIELD_LOC_X = 0;
        public const int FIELD_LOC_Y = 1;
        public const int FIELD_WIDTH = 2;
        public const int FIELD_HEIGHT = 3;
        public const int FIELD_TYPE = 4;
        public const int FIELD_BRITE = 5;
        public const int FIELD_ALPHA = 6;
        public const int FIELD_USE_ICON = 7;
        public const int FIELD_ICON = 8;
        public const int FIELD_ICON_BOX = 9;
        public const int FIELD_ICON_BOX_SIZE = 10;
        public const int FIELD_ICON_BOX_Y = 11;
        public const int FIELD_ICON_ALPHA = 12;
        public const int FIELD_ICON_SIZE = 13;

        public UIDefSkillTree() : base() {
            name = "Skill Tree";
        }

        public override List<UIDefField> GetUIDefFields()
        {
            return new List<UIDefField> {
                new UIDefField(FIELD_TYPE, UIDefField.TYPE_SELECT_LIST),
                new UIDefField(FIELD_BRITE, UIDefField.TYPE_FLOAT),
                new UIDefField(FIELD_ALPHA, UIDefField.TYPE_FLOAT),
                new UIDefField(FIELD_LOC_X, UIDefField.TYPE_FLOAT),
                new UIDefField(FIELD_LOC_Y, UIDefField.TYPE_FLOAT),
                new UIDefField(FIELD_WIDTH, UIDefField.TYPE_FLOAT),
                new UIDefField(FIELD_HEIGHT, UIDefField.TYPE_FLOAT),
                new UIDefField(FIELD_USE_ICON, UIDefField.TYPE_BOOLEAN),
                new UIDefField(FIELD_ICON, UIDefField.TYPE_INT),
                new UIDefField(FIELD_ICON_BOX, UIDefField.TYPE_SELECT_LIST),
                new UIDefField(FIELD_ICON_BOX_SIZE, UIDefField.TYPE_FLOAT),
                new UIDefField(FIELD_ICON_BOX_Y, UIDefField.TYPE_FLOAT),
                new UIDefField(FIELD_ICON_ALPHA, UIDefField.TYPE_FLOAT),
                new UIDefField(FIELD_ICON_SIZE, UIDefField.TYPE_FLOAT),
            };
        }

        public override string GetFieldName(int field) {
            switch ( field ) {
                case FIELD_ICON_BOX_Y: return "Icon Box Y";
                case FIELD_ICON_ALPHA: return "Icon Alpha";
                case FIELD_ICON_SIZE: return "Icon Size";
                case FIELD_ICON_BOX_SIZE: return "Icon Box Size";
                case FIELD_ICON_BOX: return "Icon Box";
                case FIELD_ICON: return "Icon";
                case FIELD_USE_ICON: return "Use Icon";
                case FIELD_ALPHA: return "Alpha";
                case FIELD_BRITE: return "Brite";
                case FIELD_TYPE: return "Type";
                case FIELD_LOC_X: return "Loc X";
                case FIELD_LOC_Y: return "Loc Y";
                case FIELD_WIDTH: return "Width";
                case FIELD_HEIGHT: return "Height";
                default: return base.GetFieldName(field);
            }
        }

        public override void Draw(Texture2D interfaceTex, Vector2 loc, float scale, UIComponent uiComponent, float alpha)
        {
            // Computes the panel edges in screen space. Stored values are unscaled and offset by
            // loc; e.g. LocX 50 at scale 2 with loc.X 10 gives left 110.
            float top = loc.Y + uiComponent.GetFloatData(FIELD_LOC_Y) * scale;
            float left = loc.X + uiComponent.GetFloatData(FIELD_LOC_X) * scale;
            float height = uiComponent.GetFloatData(FIELD_HEIGHT) * scale;
            float width = uiComponent.GetFloatData(FIELD_WIDTH) * scale;
            UIRender.DrawRect(new Rectangle((int)left, (int)top, (int)width, (int)height), uiComponent.GetFloatData(FIELD_ALPHA) * alpha, uiComponent.GetIntData(FIELD_TYPE), uiComponent.GetFloatData(FIELD_BRITE), scale, interfaceTex);

            // This is a direct cast, so a level of any other type throws InvalidCastException
            // here.
            var s = (LevelSkillTree)uiComponent.screen.level;
            if (s.skillTreeTarg != null) {
                Vector2 realLoc = uiComponent.GetLoc();
                // Corners are recorded in screen space for the current frame. They are only
                // updated while the target texture exists.
                s.topLeft = loc + realLoc * scale;
                s.bottomRight = loc + realLoc * scale + new Vector2(width, height);

                // The sprite batch must end before switching to additive blending, and it is
                // restarted in alpha mode afterwards. That way, later draws in this pass keep
                // normal blending.
                SpriteTools.End();
                SpriteTools.BeginAdditive();
                // The texture is stretched over the panel rectangle and tinted only by the
                // caller's alpha, not by the Alpha field.
                SpriteTools.sprite.Draw(s.skillTreeTarg, new Rectangle((int)left, (int)top, (int)width, (int)height), new Color(1f, 1f, 1f, alpha));
                SpriteTools.End();
                SpriteTools.BeginAlpha();
            }

            if (uiComponent.GetBooleanData(FIELD_USE_ICON)) {
                float boxSize = uiComponent.GetFloatData(FIELD_ICON_BOX_SIZE);
                int icon = uiComponent.GetIntData(FIELD_ICON);
                if (uiComponent.screen.level.icon > -1) { // overrides GetIntData(FIELD_ICON)
                    icon = uiComponent.screen.level.icon;
                }
                // The box is centered horizontally on the panel, and its bottom edge sits IconBoxY
                // units below the panel top. For example, box size 100, IconBoxY 0 and scale 1
                // place the box from top-100 to top.
                Rectangle boxRect = new Rectangle((int)(left + width / 2 - boxSize * scale * 0.5f), (int)(top + (uiComponent.GetFloatData(FIELD_ICON_BOX_Y) - boxSize) * scale), (int)(boxSize * scale), (int)(boxSize * scale));
                // The icon box reuses the panel's Alpha and Brite but has its own box type.
                UIRender.DrawRect(boxRect, uiComponent.GetFloatData(FIELD_ALPHA) * alpha, uiComponent.GetIntData(FIELD_ICON_BOX), uiComponent.GetFloatData(FIELD_BRITE), scale, interfaceTex);
                // The icon is centered in the box through the (64,64) origin. It is scaled by
                // scale times Icon Size and faded by Icon Alpha.
                SpriteTools.sprite.Draw(interfaceTex, new Vector2(boxRect.Center.X, boxRect.Center.Y), UIRender.GetIconRect(icon), new Color(1f, 1f, 1f, alpha * uiComponent.GetFloatData(FIELD_ICON_ALPHA)), 0f, new Vector2(64f, 64f), scale * uiComponent.GetFloatData(FIELD_ICON_SIZE), SpriteEffects.None, 0f);
            }
        }

        public override Vector2 GetLoc(UIComponent uiComponent) {
            float yOffset = uiComponent.GetFloatData(FIELD_LOC_Y);
            return new Vector2(uiComponent.GetFloatData(FIELD_LOC_X), yOffset);
        }

        /// <summary>
        /// Adds 8 units on each side, so LocX 20, LocY 30, Width 200 and Height 100 give (12, 22,
        /// 216, 116).
        /// </summary>
        public override Rectangle GetBounds(UIComponent uiComponent) {
            int margin = 8;
            float yOffset = uiComponent.GetFloatData(FIELD_LOC_Y);
            float height = uiComponent.GetFloatData(FIELD_HEIGHT);
            return new Rectangle((int)uiComponent.GetFloatData(FIELD_LOC_X) - margin, (int)uiComponent.GetFloatData(FIELD_LOC_Y) - margin, (int)uiComponent.GetFloatData(FIELD_WIDTH) + margin * 2, (int)height + margin * 2);
        }

        public override bool CanResize()
        {
            return true;
        }

        /// <summary>
        /// Returns the unpadded rectangle. SetRect below is its inverse and stores all four values
        /// back.
        /// </summary>
        public override Rectangle GetRect(UIComponent uiComponent) {
            return new Rectangle((int)uiComponent.GetFloatData(FIELD_LOC_X), (int)uiComponent.GetFloatData(FIELD_LOC_Y), (int)uiComponent.GetFloatData(FIELD_WIDTH), (int)uiComponent.GetFloatData(FIELD_HEIGHT));
        }

        public override void SetRect(UIComponent uIComponent, Common.Rectangle rect) {
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_LOC_X)].fData = rect.X;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_LOC_Y)].fData = rect.Y;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_WIDTH)].fData = rect.Width;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_HEIGHT)].fData = rect.Height;
        }
    }
}
