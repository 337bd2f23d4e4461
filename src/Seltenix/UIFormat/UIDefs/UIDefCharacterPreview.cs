/*
 * Defines a framed preview panel. It draws a styled box, a faint glow centered in it, and the
 * character held by the screen's character-creator level, scaled to the panel's height. Draw needs
 * screen.level to be a LevelCharacterCreator, because it casts it directly. While the character
 * draws, ScrollManager.cannedDepth[0] is set to a height-based value, and the old value is put
 * back afterwards. GetBounds, GetRect and SetRect use only the stored location and size.
 */
using Seltenix.UIFormat;
using Common;
using ProjectMage.player.menu.levels;
using System.Collections.Generic;
namespace Seltenix.UIFormat.UIDefs
{
    public class UIDefCharacterPreview : UIDefBase
    {
        public const int FIELD_LOC_X = 0;
        public const int FIELD_LOC_Y = 1;
        public const int FIELD_WIDTH = 2;
        public const int FIELD_HEIGHT = 3;
        public const int FIELD_TYPE = 4;
        public const int FIELD_BRITE = 5;
        public const int FIELD_ALPHA = 6;
        public UIDefCharacterPreview()
        {
            this.name = "Character Preview";
        }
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
            return list;
        }
        public override string GetFieldName(int field)
        {
            switch (field)
            {
                case FIELD_ALPHA:
                    return "Alpha";
                case FIELD_BRITE:
                    return "Brite";
                case FIELD_TYPE:
                    return "Box Type";
                case FIELD_LOC_X:
                    return "Loc X";
                case FIELD_LOC_Y:
                    return "Loc Y";
                case FIELD_WIDTH:
                    return "Width";
                case FIELD_HEIGHT:
                    return "Height";
            }
            return base.GetFieldName(field);
        }
        /// <summary>
        /// Pads the stored rectangle by 8 units on each side for the editor.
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

        public override void Draw(Texture2D interfaceTex, Vector2 loc, float scale, UIComponent uiComponent, float alpha)
        {
            float num = loc.Y + uiComponent.GetFloatData(FIELD_LOC_Y) * scale;
            float num2 = loc.X + uiComponent.GetFloatData(FIELD_LOC_X) * scale;
            float num3 = uiComponent.GetFloatData(FIELD_HEIGHT) * scale;
            float num4 = uiComponent.GetFloatData(FIELD_WIDTH) * scale;
            UIRender.DrawRect(new Rectangle((int)num2, (int)num, (int)num4, (int)num3), uiComponent.GetFloatData(FIELD_ALPHA) * alpha, uiComponent.GetIntData(FIELD_TYPE), uiComponent.GetFloatData(FIELD_BRITE), scale, interfaceTex);
            // Glow size follows the smaller panel side: 200 x 300 on screen gives 1.4, so the
            // 128-unit source cell covers about 179 units. The glow is tinted yellowish at 15% of
            // the caller's alpha.
            SpriteTools.sprite.Draw(interfaceTex, new Vector2(num2 + num4 * 0.5f, num + num3 * 0.5f), new Rectangle(640, 704, 128, 128), new Color(1f, 1f, 0.75f, 0.15f * alpha), 0f, new Vector2(64f, 64f), ((num4 > num3) ? num3 : num4) * 0.007f, SpriteEffects.None, 0f);
            // This is a direct cast, so a level of any other type throws InvalidCastException
            // here.
            LevelCharacterCreator levelCharacterCreator = (LevelCharacterCreator)uiComponent.screen.level;
            // One factor sets both the depth and the character scale: a panel 400 units high gives
            // 1.8.
            float num5 = 0.0045f;
            // Saves the shared depth slot so it can be restored after the character draws, leaving
            // later drawing with the old value.
            float num6 = ScrollManager.cannedDepth[0];
            ScrollManager.cannedDepth[0] = num3 * num5;
            if (levelCharacterCreator.character != null)
            {
                // The current viewport size is handed to the skirt and cloth drawing before the
                // character draws.
                Vector2 dst = new Vector2((float)ProjectMage.Game1.Instance.GraphicsDevice.Viewport.Width, (float)ProjectMage.Game1.Instance.GraphicsDevice.Viewport.Height);
                Cyrira.character.draw.CharPhysicsSetSkirtDraw.SetProjection(dst);
                Cyrira.character.draw.CharPhysicsSetClothDraw.SetProjection(dst);
                // The character is anchored at the panel's horizontal center and 93% of the way
                // down, scaled by panel height times 0.0045.
                levelCharacterCreator.character.Draw(new Vector2(num2 + num4 * 0.5f, num + num3 * 0.93f), num3 * num5);
            }
            ScrollManager.cannedDepth[0] = num6;
        }
        public override Rectangle GetRect(UIComponent uiComponent)
        {
            return new Rectangle((int)uiComponent.GetFloatData(FIELD_LOC_X), (int)uiComponent.GetFloatData(FIELD_LOC_Y), (int)uiComponent.GetFloatData(FIELD_WIDTH), (int)uiComponent.GetFloatData(FIELD_HEIGHT));
        }
        /// <summary>
        /// Stores the editor rectangle back into the four location and size fields, each found by
        /// id through GetFieldIdx.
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
