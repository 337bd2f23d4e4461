/*
 * Draws one integer taken from the screen level's numbers list, chosen by the Data Idx field and
 * placed inside a stored box. With Auto Y Bump on, GetBounds and Draw both move the element's top
 * below the lowest bottom edge among the screen's components whose sizing index equals Auto Y Bump
 * Idx, then add Auto Y Bump Val. GetRect and SetRect keep working on the stored Loc Y. The
 * Alignment value both positions the number inside the box and is passed on to the score renderer.
 */
using System.Collections.Generic;

using Common;
using ConstVals = Seltenix.UIFormat.UIDefs.UIDefField;

using Seltenix;

namespace Seltenix.UIFormat.UIDefs
{
    // Renders the value of a number
    public class UIDefNumber : UIDefBase
    {
        /// <summary>
        /// These are field ids, not array slots. SetRect maps them to slots through GetFieldIdx.
        /// </summary>
        public const int FIELD_LOC_X = 0, FIELD_LOC_Y = 1, FIELD_WIDTH = 2, FIELD_HEIGHT = 3, FIELD_ALIGN = 4, FIELD_NUMBER = 5, FIELD_DATA_IDX = 6, FIELD_AUTO_Y_BUMP = 7, FIELD_AUTO_Y_BUMP_IDX = 8, FIELD_AUTO_Y_BUMP_VAL = 9;

        public UIDefNumber()
        {
            this.name = "Number";
        }

        /// <summary>
        /// Each entry pairs an id with its value type. The list order is not the id order.
        /// </summary>
        public override List<UIDefField> GetUIDefFields()
        {
            return new List<UIDefField>
            {
                new UIDefField(FIELD_NUMBER, ConstVals.TYPE_INT),
                new UIDefField(UIDefNumber.FIELD_DATA_IDX, ConstVals.TYPE_INT),
                new UIDefField(UIDefNumber.FIELD_ALIGN, ConstVals.TY_ALIGNMENT),
                new UIDefField(UIDefNumber.FIELD_LOC_X, ConstVals.TYPE_FLOAT),
                new UIDefField(UIDefNumber.FIELD_LOC_Y, ConstVals.TYPE_FLOAT),
                new UIDefField(UIDefNumber.FIELD_WIDTH, ConstVals.TYPE_FLOAT),
                new UIDefField(UIDefNumber.FIELD_HEIGHT, ConstVals.TYPE_FLOAT),
                new UIDefField(UIDefNumber.FIELD_AUTO_Y_BUMP, ConstVals.TYPE_BOOLEAN), 
                new UIDefField(UIDefNumber.FIELD_AUTO_Y_BUMP_IDX, ConstVals.TYPE_INT), 
                new UIDefField(UIDefNumber.FIELD_AUTO_Y_BUMP_VAL, ConstVals.TYPE_FLOAT), 
            };
        }

        /// <summary>
        /// Bounds are the stored box padded by 8 on each side, but they use the possibly bumped y
        /// rather than the stored Loc Y.
        /// </summary>
        public override Rectangle GetBounds(UIComponent uiComponent)
        {
            int pad = 8;
            float y = uiComponent.GetFloatData(UIDefNumber.FIELD_LOC_Y);
            // Without Auto Y Bump, or with no screen, y stays at the stored Loc Y.
            if (uiComponent.GetBooleanData(UIDefNumber.FIELD_AUTO_Y_BUMP))
            {   
                int idx = uiComponent.GetIntData(UIDefNumber.FIELD_AUTO_Y_BUMP_IDX);
                
                UIScreen rUIScreen;
                rUIScreen = uiComponent.screen;
                if (rUIScreen != null)
                {
                    // A value of -1 means no match was found. Because each bottom is compared
                    // against it, a match whose bottom is -1 or less also counts as no match. For
                    // example, matches with bottoms 120 and 180 and a bump value of 10 give y =
                    // 190.
                    float mod = -1;
                    for (int toRet = 0; toRet < rUIScreen.uiComponent.Count; toRet++)
                    {
                        if (rUIScreen.uiComponent[toRet].GetSizingIdx() == idx)
                        {
                            float bot = rUIScreen.uiComponent[toRet].GetBounds().Bottom;
                            if (bot > mod)
                            {
                                mod = bot;
                            }
                        }
                    }
                    // valid
                    if (mod > -1)
                    {
                        y = mod + uiComponent.GetFloatData(FIELD_AUTO_Y_BUMP_VAL);
                    }
                }
            }
            // The x position, width and height come straight from the stored fields. Only y may
            // have been replaced above.
            return new Rectangle((int)uiComponent.GetFloatData(UIDefNumber.FIELD_LOC_X) - pad, (int)y - pad, (int)uiComponent.GetFloatData(UIDefNumber.FIELD_WIDTH) + (pad << 1), (int)uiComponent.GetFloatData(UIDefNumber.FIELD_HEIGHT) + (pad << 1));
        }

        public override bool CanResize()
        {
            return true;
        }

        /// <summary>
        /// The unpadded edit rectangle uses the stored Loc Y and ignores any bump.
        /// </summary>
        public override Rectangle GetRect(UIComponent uiComponent)
        {
            return new Rectangle((int)uiComponent.GetFloatData(UIDefNumber.FIELD_LOC_X), (int)uiComponent.GetFloatData(UIDefNumber.FIELD_LOC_Y), (int)uiComponent.GetFloatData(UIDefNumber.FIELD_WIDTH), (int)uiComponent.GetFloatData(UIDefNumber.FIELD_HEIGHT));
        }

        public override void SetRect(UIComponent uIComponent, Rectangle rect)
        {
            // Writes go through GetFieldIdx because the field array is indexed by slot rather than
            // by id.
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_LOC_X)].fData = (float)rect.X;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_LOC_Y)].fData = (float)rect.Y;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_WIDTH)].fData = (float)rect.Width;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_HEIGHT)].fData = (float)rect.Height;
        }

        public override void Draw(Texture2D interfaceTex, Vector2 loc, float scale, UIComponent uiComponent, float alpha)
        {
            // The literal indices 0 to 3 are FIELD_LOC_X, FIELD_LOC_Y, FIELD_WIDTH and
            // FIELD_HEIGHT.
            float w = uiComponent.GetFloatData(2);
            float h = uiComponent.GetFloatData(3);
            Vector2 pt = new Vector2(loc.X + uiComponent.GetFloatData(0) * scale, loc.Y + uiComponent.GetFloatData(1) * scale);
            Vector2 sz = new Vector2(w * scale, h * scale);
            if (uiComponent.GetBooleanData(UIDefNumber.FIELD_AUTO_Y_BUMP))
            {
                int idx = uiComponent.GetIntData(UIDefNumber.FIELD_AUTO_Y_BUMP_IDX);

                UIScreen rUIScreen;
                rUIScreen = uiComponent.screen;
                if (rUIScreen != null)
                {
                    float mod = -1;
                    for (int toRet = 0; toRet < rUIScreen.uiComponent.Count; toRet++)
                    {
                        if (rUIScreen.uiComponent[toRet].GetSizingIdx() == idx)
                        {
                            // This is the same search as in GetBounds but in screen space. Each
                            // bottom is scaled and offset by loc.Y, and the bump value is scaled
                            // too, so the result can replace pt.Y directly.
                            float bot = loc.Y + rUIScreen.uiComponent[toRet].GetBounds().Bottom * scale;
                            if (bot > mod)
                            {
                                mod = (float)bot;
                            }
                        }
                    }
                    // valid
                    if (mod > -1)
                    {
                        pt.Y = mod + uiComponent.GetFloatData(FIELD_AUTO_Y_BUMP_VAL) * scale;
                    }
                }
            }

            float displace = 0;
            // Alignment 1 puts the anchor at the box centre and 2 at its right edge. Any other
            // value leaves the anchor at the left edge, with a displacement of 0.
            int align = uiComponent.GetIntData(UIDefNumber.FIELD_ALIGN);
            if (align == 1)
            {
                displace = 0.5f;
            }
            if (align == 2)
            {
                displace = 1;
            }

            // Shows 0 when there is no screen, no level, no numbers list, or when Data Idx is not
            // below the list's count.
            int value = 0;
            ProjectMage.player.menu.LevelBase level;
            level = uiComponent.screen != null ? uiComponent.screen.level : null;

            int number = uiComponent.GetIntData(UIDefNumber.FIELD_DATA_IDX);
            if (level != null && level.numbers != null && level.numbers.Count > number)
            {
                value = level.numbers[number];
            }

            // The anchor is pt plus the alignment fraction of the scaled width and half the scaled
            // height, moved down 7.5 scaled units. For example, loc (0,0), scale 1, Loc X 100,
            // width 40 and alignment 1 give x 120. The number is drawn at 0.6 times scale.
            Seltenix.hud.Text.DrawScore(value, pt + (sz * new Vector2(displace, 0.5f)) + new Vector2(0, 7.5f) * scale, new Color(1f, 1f, 1f, alpha), 0.6f * scale, align);
        }

        /// <summary>
        /// These are the editor labels. Ids not listed here fall back to the base class.
        /// </summary>
        public override string GetFieldName(int field)
        {
            switch (field)
            {
                case FIELD_NUMBER:
                    {
                        return "Number";
                    }
                case FIELD_LOC_X:
                    {
                        return "Loc X";
                    }
                case FIELD_LOC_Y:
                    {
                        return "Loc Y";
                    }
                case FIELD_ALIGN:
                    {
                        return "Alignment";
                    }
                case FIELD_WIDTH:
                    {
                        return "Width";
                    }
                case FIELD_HEIGHT:
                    {
                        return "Height";
                    }
                case FIELD_DATA_IDX:
                    {
                        return "Data Idx";
                    }
                case FIELD_AUTO_Y_BUMP:
                    {
                        return "Auto Y Bump";
                    }
                case FIELD_AUTO_Y_BUMP_VAL:
                    {
                        return "Auto Y Bump Val";
                    }
                case FIELD_AUTO_Y_BUMP_IDX:
                    {
                        return "Auto Y Bump Idx";
                    }
            }
            return base.GetFieldName(field);
        }
    }
}
