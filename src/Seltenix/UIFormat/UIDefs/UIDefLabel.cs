/*
 * Draws one text string from the level's text list at the data index, either as runes or as
 * regular text, aligned inside its rectangle. Optional auto bump moves the label just below the
 * lowest component that shares a chosen sizing index. Optional auto resize widens it to reach the
 * rightmost such component. GetBounds applies the bump in layout units, while Draw repeats the
 * bump and the resize in screen units without changing the stored fields.
 */
using System.Collections.Generic;
using System.Text;

using Common;

using Seltenix;
using Seltenix.UIFormat;

namespace Seltenix.UIFormat.UIDefs
{
    public class UIDefLabel : UIDefBase
    {
        public const int FIELD_LOC_X = 0;
        public const int FIELD_LOC_Y = 1;
        public const int FIELD_WIDTH = 2;
        public const int FIELD_HEIGHT = 3;
        public const int FIELD_ALIGN = 4;
        public const int FIELD_TEXT = 5;
        public const int FIELD_DATA_IDX = 6;
        /// <summary>
        /// Flag, sizing index to follow, and extra gap for placing the label below the matching
        /// components.
        /// </summary>
        public const int FIELD_AUTO_Y_BUMP = 7;
        public const int FIELD_AUTO_Y_BUMP_IDX = 8;
        public const int FIELD_AUTO_Y_BUMP_VAL = 9;
        public const int FIELD_GLYPHS = 10;
        /// <summary>
        /// When set, text goes through the DrawText overload that takes a width limit of 99% of the
        /// drawn width.
        /// </summary>
        public const int FIELD_MAXLEN = 11;
        /// <summary>
        /// Flag, sizing index to reach, and extra width for stretching the label to the right edge
        /// of the matching components.
        /// </summary>
        public const int FIELD_AUTO_RESIZE_X = 12;
        public const int FIELD_AUTO_RESIZE_X_IDX = 13;
        public const int FIELD_AUTO_RESIZE_X_VAL = 14;
        /// <summary>
        /// When set, the default text path passes replace mode 0 instead of 2.
        /// </summary>
        public const int FIELD_NO_REPLACE_ICONS_GAME = 15;

        public UIDefLabel()
        {
            name = "Label";
         }
        public override List<UIDefField> GetUIDefFields()
        {
            return new List<UIDefField>()
            {
                new UIDefField(FIELD_TEXT, UIDefField.DATA_TYPE_STRING)
                , new UIDefField(FIELD_DATA_IDX, UIDefField.DATA_TYPE_INT)
                , new UIDefField(FIELD_ALIGN, UIDefField.DATA_TYPE_ALIGNMENT)
                , new UIDefField(FIELD_LOC_X, UIDefField.DATA_TYPE_FLOAT)
                , new UIDefField(FIELD_LOC_Y, UIDefField.DATA_TYPE_FLOAT)
                , new UIDefField(FIELD_WIDTH, UIDefField.DATA_TYPE_FLOAT)
                , new UIDefField(FIELD_HEIGHT, UIDefField.DATA_TYPE_FLOAT)
                , new UIDefField(FIELD_AUTO_Y_BUMP, UIDefField.DATA_TYPE_BOOLEAN)
                , new UIDefField(FIELD_AUTO_Y_BUMP_IDX, UIDefField.DATA_TYPE_INT)
                , new UIDefField(FIELD_AUTO_Y_BUMP_VAL, UIDefField.DATA_TYPE_FLOAT)
                , new UIDefField(FIELD_GLYPHS, UIDefField.DATA_TYPE_BOOLEAN)
                , new UIDefField(FIELD_MAXLEN, UIDefField.DATA_TYPE_BOOLEAN)
                , new UIDefField(FIELD_AUTO_RESIZE_X, UIDefField.DATA_TYPE_BOOLEAN)
                , new UIDefField(FIELD_AUTO_RESIZE_X_IDX, UIDefField.DATA_TYPE_INT)
                , new UIDefField(FIELD_AUTO_RESIZE_X_VAL, UIDefField.DATA_TYPE_FLOAT)
                , new UIDefField(FIELD_NO_REPLACE_ICONS_GAME, UIDefField.DATA_TYPE_BOOLEAN)
            };
        }
        /// <summary>
        /// With auto bump on, the top is placed below the lowest bottom of every component with the
        /// matching sizing index, plus the bump value. Nothing matching, or no screen, keeps the
        /// stored Y, and so does a label whose own sizing index is the bump index, since measuring
        /// its own group would call back into this bounds code.
        /// </summary>
        public override Rectangle GetBounds(UIComponent uiComponent)
        {
            int border = 8;
            float locY = uiComponent.GetFloatData(FIELD_LOC_Y);
            if (uiComponent.GetBooleanData(FIELD_AUTO_Y_BUMP))
            {
                int sizingIdx = uiComponent.GetIntData(FIELD_AUTO_Y_BUMP_IDX);
                UIScreen screen = uiComponent.screen;
                if (screen != null && uiComponent.GetSizingIdx() != sizingIdx)
                {
                    // -1 means nothing found, so matching components whose bottom is at -1 or
                    // above the origin are ignored.
                    float maxYFound = -1;
                    for (int c=0;c<screen.uiComponent.Count;c++)
                    {
                        if (screen.uiComponent[c].GetSizingIdx() == sizingIdx)
                        {
                            float blY = screen.uiComponent[c].GetBounds().Bottom;
                            if (blY > maxYFound)
                            {
                                maxYFound = blY;
                            }
                        }
                    }

                    if (maxYFound > -1)
                    {
                        // Example: matching bottoms of 120 and 180 and a bump value of 10 give a
                        // top of 190, so the bounds start at 182 after the border.
                        locY = maxYFound + uiComponent.GetFloatData(FIELD_AUTO_Y_BUMP_VAL);
                    }
                }
            }
            // Only the top moves; width and height still come from the stored fields.
            return new Rectangle((int)uiComponent.GetFloatData(FIELD_LOC_X) - border, (int)locY - border, (int)uiComponent.GetFloatData(FIELD_WIDTH) + border*2, (int)uiComponent.GetFloatData(FIELD_HEIGHT) + border * 2);
        }
        public override bool CanResize()
        {
            return true;
        }
        /// <summary>
        /// Returns the stored rectangle, without the auto bump that GetBounds applies and without
        /// the auto resize that Draw applies.
        /// </summary>
        public override Rectangle GetRect(UIComponent uiComponent)
        {
            return new Rectangle((int)uiComponent.GetFloatData(FIELD_LOC_X), (int)uiComponent.GetFloatData(FIELD_LOC_Y), (int)uiComponent.GetFloatData(FIELD_WIDTH), (int)uiComponent.GetFloatData(FIELD_HEIGHT));
        }
        public override void SetRect(UIComponent uIComponent, Rectangle rect) {
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_LOC_X)].fData = rect.X;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_LOC_Y)].fData = rect.Y;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_WIDTH)].fData = rect.Width;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_HEIGHT)].fData = rect.Height;
        }
        public override void Draw(Texture2D interfaceTex, Vector2 loc, float scale, UIComponent uiComponent, float alpha)
        {
            float rectWidth = uiComponent.GetFloatData(FIELD_WIDTH);
            float rectHeight = uiComponent.GetFloatData(FIELD_HEIGHT);
            // This mode is only used by the default text path, not by the rune path or the
            // max-length path.
            int stringReplaceMode = 2;
            if (uiComponent.GetBooleanData(FIELD_NO_REPLACE_ICONS_GAME))
            {
                stringReplaceMode = 0;
            }

            Vector2 drawsLoc = new Vector2(loc.X + uiComponent.GetFloatData(FIELD_LOC_X) * scale, loc.Y + uiComponent.GetFloatData(FIELD_LOC_Y) * scale);
            Vector2 rectSize = new Vector2(rectWidth * scale, rectHeight * scale);

            //override if do auto resize x
            if (uiComponent.GetBooleanData(FIELD_AUTO_RESIZE_X))
            {
                int sizingIdx = uiComponent.GetIntData(FIELD_AUTO_RESIZE_X_IDX);
                UIScreen screen = uiComponent.screen;
                if (screen != null)
                {
                    // startingX and the compared edges are screen coordinates: the parent location
                    // plus layout units times scale.
                    float startingX = loc.X + uiComponent.GetFloatData(FIELD_LOC_X) * scale;
                    float currentWidth = uiComponent.GetFloatData(FIELD_WIDTH) * scale;
                    float val = -1;
                    for (int c = 0; c < screen.uiComponent.Count; c++)
                    {
                        if (screen.uiComponent[c].GetSizingIdx() == sizingIdx)
                        {
                            // Other components report bounds in layout units, so they are scaled
                            // and offset by loc before the comparison. A component whose bounds
                            // include the border contributes its outer edge.
                            float blX = (float)(loc.X + screen.uiComponent[c].GetBounds().Right * scale);
                            if (blX > val)
                            {
                                val = blX;
                            }
                        }
                    }

                    if (val > -1)
                    {
                        // Example: loc.X 0, scale 1, Loc X 100, rightmost edge 300 and a resize
                        // value of 12 give a width of 212.
                        currentWidth = val - startingX + uiComponent.GetFloatData(FIELD_AUTO_RESIZE_X_VAL)*scale;
                        rectSize.X = currentWidth;
                    }
                }
            }

            //override if do auto bump
            if (uiComponent.GetBooleanData(FIELD_AUTO_Y_BUMP))
            {
                int sizingIdx = uiComponent.GetIntData(FIELD_AUTO_Y_BUMP_IDX);
                UIScreen screen = uiComponent.screen;
                // Same search as GetBounds, done in screen units, and only the drawing position
                // moves.
                if (screen != null && uiComponent.GetSizingIdx() != sizingIdx)
                {
                    float maxYFound = -1;
                    for (int c = 0; c < screen.uiComponent.Count; c++)
                    {
                        if (screen.uiComponent[c].GetSizingIdx() == sizingIdx)
                        {
                            float blY = (float)(loc.Y + screen.uiComponent[c].GetBounds().Bottom * scale);
                            if (blY > maxYFound)
                            {
                                maxYFound = blY;
                            }
                        }
                    }

                    if (maxYFound > -1)
                    {
                        drawsLoc.Y = maxYFound + uiComponent.GetFloatData(FIELD_AUTO_Y_BUMP_VAL)*scale;
                    }
                }
            }

            // Alignment 1 centres and 2 right-aligns across the rectangle; any other value anchors
            // at the left edge.
            float alignValue = 0;
            int cellAlign = uiComponent.GetIntData(FIELD_ALIGN);
            if (cellAlign == 1)
            {
                alignValue = 0.5f;
            }
            if (cellAlign == 2)
            {
                alignValue = 1;
            }

            StringBuilder text = null;
            // A null text list or an index past its end leaves the text null, and nothing is
            // drawn.
            ProjectMage.player.menu.LevelBase level = uiComponent.screen.level;
            int fieldBlockUser = uiComponent.GetIntData(FIELD_DATA_IDX);
            if (level.text != null && level.text.Count > fieldBlockUser)
            {
                text = level.text[fieldBlockUser];
            }
            if (text == null)
            {
                return;
            }
            if (uiComponent.GetBooleanData(FIELD_GLYPHS))
            {
                // The anchor is the aligned x at the vertical middle of the rectangle, moved 7.5
                // scaled units down.
                Seltenix.hud.TextRunes.DrawRunes(text, drawsLoc + rectSize*new Vector2(alignValue, 0.5f)+ new Vector2(0, 7.5f) * scale, new Color(1, 1, 1, alpha), 0.6f * scale, (int)cellAlign);
            }
            else
            {
                if (uiComponent.GetBooleanData(FIELD_MAXLEN))
                {
                    // The max-length path shifts the anchor 4 scaled units left and 8 up and
                    // passes 99% of the width. It does not use the player or stringReplaceMode.
                    Seltenix.hud.Text.DrawText(text, drawsLoc + rectSize * new Vector2(alignValue, 0.5f) + new Vector2(0, 7.5f) * scale + new Vector2(-4, -8f) * scale, new Color(1, 1, 1, alpha), 0.6f * scale, (int)cellAlign, rectSize.X*.99f, false, false);
                }
                else
                {
                    // The default path passes the level's player and the chosen replace mode to
                    // DrawText.
                    Seltenix.hud.Text.DrawText(text, drawsLoc + rectSize * new Vector2(alignValue, 0.5f) + new Vector2(0, 7.5f) * scale, new Color(1, 1, 1, alpha), 0.6f * scale, (int)cellAlign, uiComponent.screen.level.player, stringReplaceMode);
                }
            }
        }
        /// <summary>
        /// Maps each field id to its display label; unknown ids fall back to the base class.
        /// </summary>
        public override string GetFieldName(int field)
        {
            switch (field)
            {
                case (FIELD_NO_REPLACE_ICONS_GAME):
                    return "No Replace Icons";
                case (FIELD_AUTO_RESIZE_X):
                    return "Auto Resize X";
                case (FIELD_AUTO_RESIZE_X_IDX):
                    return "Auto Resize X Idx";
                case (FIELD_AUTO_RESIZE_X_VAL):
                    return "Auto Resize X Val";
                case (FIELD_MAXLEN):
                    return "Max Len";
                case (FIELD_GLYPHS):
                    return "Glyphs";
                case (FIELD_TEXT):
                    return "Text";
                case (FIELD_LOC_X):
                    return "Loc X";
                case (FIELD_LOC_Y):
                    return "Loc Y";
                case (FIELD_ALIGN):
                    return "Alignment";
                case (FIELD_WIDTH):
                    return "Width";
                case (FIELD_HEIGHT):
                    return "Height";
                case (FIELD_DATA_IDX):
                    return "Data Idx";
                case (FIELD_AUTO_Y_BUMP):
                    return "Auto Y Bump";
                case (FIELD_AUTO_Y_BUMP_VAL):
                    return "Auto Y Bump Val";
                case (FIELD_AUTO_Y_BUMP_IDX):
                    return "Auto Y Bump Idx";
                default:
                    return base.GetFieldName(field);
            }
        }
    }
}
