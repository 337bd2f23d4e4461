/*
 * Draws a controller button prompt glyph centred in the component's rectangle, chosen by the
 * component's type field. The glyph strings are built once in the constructor and indexed by the
 * private BUTTON_ constants. For two types the prompt fades with a key-frame value read from the
 * player's equipment. That player is reached through the component's screen and level, so it must
 * be present when Draw runs. The rectangle, bounds and resize methods simply read and write the
 * location and size fields.
 */
using System;
using System.Collections.Generic;
using Common;
using System.Text;
using ProjectMage;

namespace Seltenix.UIFormat.UIDefs
{
    /**
     * A formatting rule for a controller button prompt
     */
    public class UIDefHUDButton : UIDefBase
    {
        /// <summary>
        /// Ids used with GetIntData, GetFloatData and GetFieldIdx.
        /// </summary>
        public const int FIELD_LOC_X = 0;
        public const int FIELD_LOC_Y = 1;
        public const int FIELD_WIDTH = 2;
        public const int FIELD_HEIGHT = 3;
        public const int FIELD_TYPE = 4;
        public const int FIELD_BRITE = 5;
        public const int FIELD_ALPHA = 6;

        /// <summary>
        /// Indexes into buttonStrings. TOTAL_BUTTONS sizes the array and must stay one past the
        /// highest index.
        /// </summary>
        private const int BUTTON_DPAD_LEFT = 0;
        private const int BUTTON_DPAD_RIGHT = 1;
        private const int BUTTON_DPAD_UP = 2;
        private const int BUTTON_X = 3;
        private const int BUTTON_B = 4;
        private const int BUTTON_Y = 5;
        private const int BUTTON_LB = 6;
        private const int BUTTON_RB = 7;
        private const int BUTTON_LT = 8;
        private const int BUTTON_RT = 9;
        private const int BUTTON_X_Y = 10;
        private const int BUTTON_X_Y_B = 11;
        private const int TOTAL_BUTTONS = 12;

        private StringBuilder[] buttonStrings;

        /// <summary>
        /// Fills every slot of buttonStrings once, so Draw never meets an empty entry for any index
        /// below TOTAL_BUTTONS.
        /// </summary>
        public UIDefHUDButton()
        {
            name = "HUD Button";
            buttonStrings = new StringBuilder[TOTAL_BUTTONS];
            buttonStrings[BUTTON_DPAD_LEFT] = new StringBuilder("Ɇ");
            buttonStrings[BUTTON_DPAD_RIGHT] = new StringBuilder("ȷ");
            buttonStrings[BUTTON_LB] = new StringBuilder("ȼ");
            buttonStrings[BUTTON_RB] = new StringBuilder("Ƚ");
            buttonStrings[BUTTON_DPAD_UP] = new StringBuilder("ȸ");
            buttonStrings[BUTTON_X] = new StringBuilder("Ⱦ");
            buttonStrings[BUTTON_Y] = new StringBuilder("ȿ");
            buttonStrings[BUTTON_B] = new StringBuilder("Ɂ");
            buttonStrings[BUTTON_LT] = new StringBuilder("Ⱥ");
            buttonStrings[BUTTON_RT] = new StringBuilder("Ȼ");
            buttonStrings[BUTTON_X_Y] = new StringBuilder("Ⱦ/ȿ");
            buttonStrings[BUTTON_X_Y_B] = new StringBuilder("Ⱦ/ȿ/Ɂ");
        }

        public override List<UIDefField> GetUIDefFields()
        {
            return new List<UIDefField>(){
                new UIDefField(FIELD_TYPE, UIDefField.TY_HUD_BUTTON),
                new UIDefField(FIELD_BRITE, UIDefField.TY_FLOAT),
                new UIDefField(FIELD_ALPHA, UIDefField.TY_FLOAT),
                new UIDefField(FIELD_LOC_X, UIDefField.TY_FLOAT),
                new UIDefField(FIELD_LOC_Y, UIDefField.TY_FLOAT),
                new UIDefField(FIELD_WIDTH, UIDefField.TY_FLOAT),
                new UIDefField(FIELD_HEIGHT, UIDefField.TY_FLOAT)};
        }

        public override string GetFieldName(int field)
        {
            switch (field)
            {
                case FIELD_ALPHA:
                    return ("Alpha");
                case FIELD_BRITE:
                    return ("Brite");
                case FIELD_TYPE:
                    return ("Type");
                case FIELD_LOC_X:
                    return ("Loc X");//fshrink
                case FIELD_LOC_Y:
                    return ("Loc Y");//fshrink
                case FIELD_WIDTH:
                    return ("Width");//fshrink
                case FIELD_HEIGHT:
                    return ("Height");//fshrink
                default:
                    return base.GetFieldName(field);
            }
        }

        /// <summary>
        /// The glyph is placed at the rectangle's centre plus 6 units down. The whole offset is
        /// scaled before loc is added, so loc is in screen units.
        /// </summary>
        public override void Draw(Texture2D interfaceTex, Vector2 loc, float scale, UIComponent uiComponent, float alpha)
        {
            float brite = uiComponent.GetFloatData(FIELD_BRITE);
            float x_alpha = uiComponent.GetFloatData(FIELD_ALPHA);
            Vector2 buttonPos = new Vector2(uiComponent.GetFloatData(FIELD_LOC_X), uiComponent.GetFloatData(FIELD_LOC_Y));
            Vector2 buttonSize = new Vector2(uiComponent.GetFloatData(FIELD_WIDTH), uiComponent.GetFloatData(FIELD_HEIGHT));
            int type = uiComponent.GetIntData(FIELD_TYPE);

            ProjectMage.player.Player player = uiComponent.screen.level.player;
            float xAlpha = 1f;
            // Types with no case below show the B glyph.
            int index = BUTTON_B;
            switch (type)
            {
                // Types 4 and 5 both show the same glyph.
                case 4:
                    index = BUTTON_DPAD_LEFT;
                    break;
                case 5:
                    index = BUTTON_DPAD_LEFT;
                    break;
                case 3:
                    index = BUTTON_LB;
                    player.GetCharacter(); //hack to set range key frame
                    // The LB prompt dims as rangeKeyFrame rises, while the X glyph is drawn at the
                    // same spot, brightening by the same amount. Example: rangeKeyFrame 0.25 draws
                    // LB at 0.75 brightness and alpha, and X at 0.25.
                    xAlpha *= 1 - player.equipment.rangeKeyFrame;
                    if (player.equipment.rangeKeyFrame > 0)
                    {
                        Seltenix.hud.Text.DrawText(buttonStrings[BUTTON_X], loc + (buttonPos + buttonSize * 0.5f + new Vector2(0, 6)) * scale, new Color(player.equipment.rangeKeyFrame, player.equipment.rangeKeyFrame, player.equipment.rangeKeyFrame, alpha * player.equipment.rangeKeyFrame), 0.6f * scale, 1, player, 3);
                    }
                    break;
                case 0:
                    index = BUTTON_RB;
                    break;
                case 2:
                    index = BUTTON_DPAD_UP;
                    break;
                case 1:
                    index = BUTTON_X;
                    break;
                case 6:
                    index = BUTTON_LT;
                    player.GetCharacter(); //hack to set the block key frame
                    // The LT prompt dims as blockKeyFrame rises, with nothing drawn in its place.
                    xAlpha *= 1f - player.equipment.blockKeyFrame;
                    break;
            }
            if (index > -1)
            {
                // xAlpha scales both the colour and the alpha, so a fading glyph also darkens.
                Seltenix.hud.Text.DrawText(buttonStrings[index], loc + (buttonPos + buttonSize * 0.5f + new Vector2(0, 6)) * scale, new Color(xAlpha, xAlpha, xAlpha, alpha * xAlpha), 0.6f * scale, 1, player, 3);
            }
        }

        /// <summary>
        /// Returns the stored rectangle grown by 8 units on every side.
        /// </summary>
        public override Rectangle GetBounds(UIComponent uiComponent)
        {
            int margin = 8;
            return new Rectangle((int)uiComponent.GetFloatData(FIELD_LOC_X) - margin, (int)uiComponent.GetFloatData(FIELD_LOC_Y) - margin, (int)uiComponent.GetFloatData(FIELD_WIDTH) + margin * 2, (int)uiComponent.GetFloatData(FIELD_HEIGHT) + margin * 2);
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

        /// <summary>
        /// Stores the rectangle's position and size back into the component's fields.
        /// </summary>
        public override void SetRect(UIComponent uIComponent, Rectangle rect)
        {
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_LOC_X)].fData = rect.X;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_LOC_Y)].fData = rect.Y;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_WIDTH)].fData = rect.Width;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_HEIGHT)].fData = rect.Height;
        }
    }
}
