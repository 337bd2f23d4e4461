/*
 * Draws one icon from the interface texture, centred in the component's rectangle, with its own
 * scale, brightness and alpha. The rectangle is read from and written back to the location and
 * size fields, and GetBounds adds an 8-unit margin on every side.
 */
using System.Collections.Generic;
using Common;
using ProjectMage.player.menu;

namespace Seltenix.UIFormat.UIDefs
{
    /**
     * A formatting rule for an image
     */
    public class UIDefImage : UIDefBase
    {
        /// <summary>
        /// Ids used with GetIntData, GetFloatData and GetFieldIdx.
        /// </summary>
        public const int FIELD_LOC_X = 0;
        public const int FIELD_LOC_Y = 1;
        public const int FIELD_WIDTH = 2;
        public const int FIELD_HEIGHT = 3;
        public const int FIELD_IMG = 4;
        public const int FIELD_SCALE = 5;
        public const int FIELD_ALPHA = 6;
        public const int FIELD_BRITE = 7;

        public UIDefImage()
        {
            name = "Image";
        }

        public override List<UIDefField> GetUIDefFields()
        {
            return new List<UIDefField>(){new UIDefField(FIELD_IMG, UIDefField.TY_INT), 
                new UIDefField(FIELD_SCALE, UIDefField.TY_FLOAT),
                new UIDefField(FIELD_ALPHA, UIDefField.TY_FLOAT),
                new UIDefField(FIELD_BRITE, UIDefField.TY_FLOAT),
                new UIDefField(FIELD_LOC_X, UIDefField.TY_FLOAT),
                new UIDefField(FIELD_LOC_Y, UIDefField.TY_FLOAT),
                new UIDefField(FIELD_WIDTH, UIDefField.TY_FLOAT),
                new UIDefField(FIELD_HEIGHT, UIDefField.TY_FLOAT)};
        }

        /// <summary>
        /// Returns the stored rectangle grown by 8 units on every side.
        /// </summary>
        public override Rectangle GetBounds(UIComponent uiComponent)
        {
            int margin = 8;
            float tileHeight = uiComponent.GetFloatData(FIELD_LOC_Y);
            return new Rectangle((int)uiComponent.GetFloatData(FIELD_LOC_X) - margin, (int)tileHeight - margin, (int)uiComponent.GetFloatData(FIELD_WIDTH) + margin * 2, (int)uiComponent.GetFloatData(FIELD_HEIGHT) + margin * 2);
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

        public override void SetRect(UIComponent uIComponent, Rectangle rect)
        {
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_LOC_X)].fData = rect.X;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_LOC_Y)].fData = rect.Y;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_WIDTH)].fData = rect.Width;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_HEIGHT)].fData = rect.Height;
        }

        /// <summary>
        /// The rectangle only decides where the icon's centre goes. The drawn size comes from scale
        /// times the Scale field, not from width or height.
        /// </summary>
        public override void Draw(Texture2D interfaceTex, Vector2 loc, float scale, UIComponent uiComponent, float alpha)
        {
            float width = uiComponent.GetFloatData(FIELD_WIDTH);
            float height = uiComponent.GetFloatData(FIELD_HEIGHT);
            Vector2 textPos = new Vector2(loc.X + uiComponent.GetFloatData(FIELD_LOC_X) * scale, loc.Y + uiComponent.GetFloatData(FIELD_LOC_Y) * scale);
            Vector2 textRect = new Vector2(width * scale, height * scale);

            int imgType = uiComponent.GetIntData(FIELD_IMG);
            float brite = uiComponent.GetFloatData(FIELD_BRITE);
            float iAlpha = uiComponent.GetFloatData(FIELD_ALPHA);

            // The source rectangle comes from UIRender.GetIconRect for the image id. Origin (64,
            // 64) within that source is placed on the rectangle's centre. Brite sets all three
            // colour channels, and Alpha multiplies the incoming alpha.
            SpriteTools.sprite.Draw(interfaceTex, textPos + textRect * 0.5f, 
                UIRender.GetIconRect(imgType),
                new Color(brite, brite, brite, alpha * iAlpha), 
                0, new Vector2(64, 64), scale * uiComponent.GetFloatData(FIELD_SCALE), SpriteEffects.None, 0);
        }

        /// <summary>
        /// Maps each field id to the label shown for it. Ids not defined here fall through to the
        /// base class.
        /// </summary>
        public override string GetFieldName(int field)
        {
            switch (field)
            {
                case FIELD_LOC_X:
                    return ("Loc X");//fshrink
                case FIELD_LOC_Y:
                    return ("Loc Y");//fshrink
                case FIELD_WIDTH:
                    return ("Width");//fshrink
                case FIELD_HEIGHT:
                    return ("Height");//fshrink
                case FIELD_IMG:
                    return ("Img");
                case FIELD_ALPHA:
                    return ("Alpha");
                case FIELD_BRITE:
                    return ("Brite");
                case FIELD_SCALE:
                    return ("Scale");
                default:
                    return base.GetFieldName(field);
            }
        }
    }
}
