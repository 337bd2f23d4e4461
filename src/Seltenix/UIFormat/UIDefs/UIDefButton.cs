/*
 * Defines a text button whose width is measured from its label and whose height is fixed at 64
 * layout units. GetBounds, GetRect and Draw each measure the Text field at text scale 0.6 and add
 * 30, so all three need the component's screen to be set. Only the location is editable, through
 * SetLoc.
 */
using Seltenix.UIFormat;
using Common;
using System.Collections.Generic;
using System.Text;
namespace Seltenix.UIFormat.UIDefs
{
    public class UIDefButton : UIDefBase
    {
        public const int FIELD_LOC_X = 0;
        public const int FIELD_LOC_Y = 1;
        public const int FIELD_IMG = 2;
        public const int FIELD_TEXT = 3;
        public UIDefButton()
        {
            this.name = "Button";
        }
        public override List<UIDefField> GetUIDefFields()
        {
            List<UIDefField> list = new List<UIDefField>();
            list.Add(new UIDefField(FIELD_TEXT, UIDefField.DATA_TYPE_STRING));
            list.Add(new UIDefField(FIELD_LOC_X, UIDefField.DATA_TYPE_FLOAT));
            list.Add(new UIDefField(FIELD_LOC_Y, UIDefField.DATA_TYPE_FLOAT));
            list.Add(new UIDefField(FIELD_IMG, UIDefField.DATA_TYPE_INT));
            return list;
        }

        public override Rectangle GetBounds(UIComponent uiComponent)
        {
            // A label 120 units wide gives a width of 150. With 4 units of padding on each side,
            // the bounds are (x - 4, y - 4, 158, 72).
            float num = (Seltenix.hud.Text.GetStringSpace(new StringBuilder(uiComponent.GetStringData(FIELD_TEXT)), 0.6f, uiComponent.screen.player, 0) + 30f);
            int num2 = 4;
            Vector2 vector = new Vector2(uiComponent.GetFloatData(FIELD_LOC_X), uiComponent.GetFloatData(FIELD_LOC_Y));
            Vector2 vector2 = new Vector2(num, 64f);
            return new Rectangle((int)(vector.X - num2), (int)(vector.Y - num2), (int)(vector2.X + num2 * 2), (int)(vector2.Y + num2 * 2));
        }
        public override Rectangle GetRect(UIComponent uiComponent)
        {
            float num = (Seltenix.hud.Text.GetStringSpace(new StringBuilder(uiComponent.GetStringData(FIELD_TEXT)), 0.6f, uiComponent.screen.player, 0) + 30f);
            Vector2 vector = new Vector2(uiComponent.GetFloatData(FIELD_LOC_X), uiComponent.GetFloatData(FIELD_LOC_Y));
            Vector2 vector2 = new Vector2(num, 64f);
            return new Rectangle((int)vector.X, (int)vector.Y, (int)vector2.X, (int)vector2.Y);
        }
        /// <summary>
        /// Only the location is stored, because the size always follows from the text.
        /// </summary>
        public override void SetLoc(UIComponent uiComponent, Vector2 loc)
        {
            uiComponent.field[uiComponent.GetFieldIdx(FIELD_LOC_X)].fData = loc.X;
            uiComponent.field[uiComponent.GetFieldIdx(FIELD_LOC_Y)].fData = loc.Y;
        }

        public override void Draw(Texture2D interfaceTex, Vector2 loc, float scale, UIComponent uiComponent, float alpha)
        {
            // The width is measured unscaled and then scaled, together with the fixed height, two
            // lines below.
            float num = (Seltenix.hud.Text.GetStringSpace(new StringBuilder(uiComponent.GetStringData(FIELD_TEXT)), 0.6f, uiComponent.screen.player, 0) + 30f);
            Vector2 vector = new Vector2(loc.X + uiComponent.GetFloatData(FIELD_LOC_X) * scale, loc.Y + uiComponent.GetFloatData(FIELD_LOC_Y) * scale);
            Vector2 vector2 = new Vector2(num * scale, 64 * scale);
            // Uses style 8 at brightness 0.6 with the caller's alpha unchanged; the button has no
            // alpha or style fields of its own.
            UIRender.DrawRect(new Rectangle((int)vector.X, (int)vector.Y, (int)vector2.X, (int)vector2.Y), alpha, 8, 0.6f, scale, interfaceTex);
            // The text anchor sits at the horizontal middle and 65% of the way down the scaled
            // box, and the text is drawn at 0.6 times the scale.
            Seltenix.hud.Text.DrawText(new StringBuilder(uiComponent.GetStringData(FIELD_TEXT)), vector + vector2 * new Vector2(0.5f, 0.65f), new Color(1f, 1f, 1f, alpha), 0.6f * scale, 1);
        }
        public override string GetFieldName(int field)
        {
            switch (field)
            {
                case FIELD_TEXT:
                    return "Text";
                case FIELD_LOC_X:
                    return "Loc X";
                case FIELD_LOC_Y:
                    return "Loc Y";
                case FIELD_IMG:
                    return "Img";
            }
            return base.GetFieldName(field);
        }
    }
}
