/*
 * Defines an arrow element for the UI layout format. It declares its typed data slots, converts
 * the stored location and size floats to and from rectangles for the editor, and draws one texture
 * region centered in that rectangle. Draw turns the arrow by a half turn when the Right flag is
 * off. It tints the arrow grey by Brite and multiplies the field alpha into the caller's alpha.
 * GetBounds pads the stored rectangle by 8 units on each side, while GetRect and SetRect use it
 * unpadded.
 */
using Seltenix.UIFormat;
using Common;
using System.Collections.Generic;
namespace Seltenix.UIFormat.UIDefs
{
    public class UIDefArrow : UIDefBase
    {
        public const int FIELD_LOC_X = 0;
        public const int FIELD_LOC_Y = 1;
        public const int FIELD_WIDTH = 2;
        public const int FIELD_HEIGHT = 3;
        public const int FIELD_RIGHT = 4;
        public const int FIELD_SCALE = 5;
        public const int FIELD_ALPHA = 6;
        public const int FIELD_BRITE = 7;
        public UIDefArrow()
        {
            this.name = "Arrow";
        }
        /// <summary>
        /// The list order is not the id order. Values are found by id, not by list position:
        /// SetRect turns each id into an array slot through GetFieldIdx.
        /// </summary>
        public override List<UIDefField> GetUIDefFields()
        {
            List<UIDefField> list = new List<UIDefField>();
            list.Add(new UIDefField(FIELD_RIGHT, UIDefField.DATA_TYPE_BOOLEAN));
            list.Add(new UIDefField(FIELD_SCALE, UIDefField.DATA_TYPE_FLOAT));
            list.Add(new UIDefField(FIELD_ALPHA, UIDefField.DATA_TYPE_FLOAT));
            list.Add(new UIDefField(FIELD_BRITE, UIDefField.DATA_TYPE_FLOAT));
            list.Add(new UIDefField(FIELD_LOC_X, UIDefField.DATA_TYPE_FLOAT));
            list.Add(new UIDefField(FIELD_LOC_Y, UIDefField.DATA_TYPE_FLOAT));
            list.Add(new UIDefField(FIELD_WIDTH, UIDefField.DATA_TYPE_FLOAT));
            list.Add(new UIDefField(FIELD_HEIGHT, UIDefField.DATA_TYPE_FLOAT));
            return list;
        }

        public override Rectangle GetBounds(UIComponent uiComponent)
        {
            // Pads 8 units on every side: Loc (100, 50) with size 40 x 20 gives Rectangle(92, 42,
            // 56, 36). The float-to-int casts truncate toward zero.
            int num = 8;
            float floatData = uiComponent.GetFloatData(FIELD_LOC_Y);
            return new Rectangle((int)uiComponent.GetFloatData(FIELD_LOC_X) - num, (int)floatData - num, (int)uiComponent.GetFloatData(FIELD_WIDTH) + num * 2, (int)uiComponent.GetFloatData(FIELD_HEIGHT) + num * 2);
        }
        public override bool CanResize()
        {
            return true;
        }
        public override Rectangle GetRect(UIComponent uiComponent)
        {
            return new Rectangle((int)uiComponent.GetFloatData(FIELD_LOC_X), (int)uiComponent.GetFloatData(FIELD_LOC_Y), (int)uiComponent.GetFloatData(FIELD_WIDTH), (int)uiComponent.GetFloatData(FIELD_HEIGHT));
        }
        public override void SetRect(UIComponent uIComponent, Rectangle rect)
        {
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_LOC_X)].fData = (float)rect.X;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_LOC_Y)].fData = (float)rect.Y;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_WIDTH)].fData = (float)rect.Width;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_HEIGHT)].fData = (float)rect.Height;
        }

        public override void Draw(Texture2D interfaceTex, Vector2 loc, float scale, UIComponent uiComponent, float alpha)
        {
            float floatData = uiComponent.GetFloatData(FIELD_WIDTH);
            float floatData2 = uiComponent.GetFloatData(FIELD_HEIGHT);
            // Top-left corner on screen. The stored location is scaled and then offset by loc, so
            // Loc X 100 at scale 0.5 with loc.X 20 lands at x 70.
            Vector2 vector = new Vector2(loc.X + uiComponent.GetFloatData(FIELD_LOC_X) * scale, loc.Y + uiComponent.GetFloatData(FIELD_LOC_Y) * scale);
            Vector2 vector2 = new Vector2(floatData * scale, floatData2 * scale);
            bool booleanData = uiComponent.GetBooleanData(FIELD_RIGHT);
            float floatData3 = uiComponent.GetFloatData(FIELD_BRITE);
            float floatData4 = uiComponent.GetFloatData(FIELD_ALPHA);
            // The sprite sits at the rectangle's center with origin (64, 64), the middle of the
            // 128 x 128 source cell, so the half turn for Right = false spins it in place. Width
            // and Height only place the arrow; its drawn size is scale times the Scale field.
            SpriteTools.sprite.Draw(interfaceTex, vector + vector2 * 0.5f, new Rectangle(128, 320, 128, 128), new Color(floatData3, floatData3, floatData3, alpha * floatData4), booleanData ? 0f : 3.14159274f, new Vector2(64f, 64f), scale * uiComponent.GetFloatData(FIELD_SCALE), SpriteEffects.None, 0f);
        }
        public override string GetFieldName(int field)
        {
            switch (field)
            {
                case FIELD_LOC_X:
                    return "Loc X";
                case FIELD_LOC_Y:
                    return "Loc Y";
                case FIELD_WIDTH:
                    return "Width";
                case FIELD_HEIGHT:
                    return "Height";
                case FIELD_RIGHT:
                    return "Right";
                case FIELD_ALPHA:
                    return "Alpha";
                case FIELD_BRITE:
                    return "Brite";
                case FIELD_SCALE:
                    return "Scale";
            }
            // Ids not named above take the label the base definition gives.
            return base.GetFieldName(field);
        }
    }
}
