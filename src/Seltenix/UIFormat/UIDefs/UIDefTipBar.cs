/*
 * Defines the "Tip Bar" UI element, which draws a styled box with one line of control-hint text
 * chosen by the current level's tip type. All of its settings (position, size, box style,
 * brightness, alpha and the auto Y bump options) are stored as typed fields on the UIComponent
 * passed into each call. Draw reads those fields and can move the bar below other components that
 * share a sizing index. It then draws the box through UIRender. Finally it fills a static
 * tip-string cache on LevelBase, which every tip bar shares and which is rebuilt when the game
 * language changes, and draws the entry for the level's tip type. GetBounds, GetRect and SetRect
 * convert between the stored fields and rectangles in unscaled units.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ProjectMage;
using Common;
using Chronicler.dialog;
using Seltenix.hud;
using Seltenix;

namespace Seltenix.UIFormat.UIDefs
{
    public class UIDefTipBar : UIDefBase
    {
        /// <summary>
        /// Field ids are keys looked up through GetFloatData/GetIntData/GetBooleanData and
        /// GetFieldIdx, not list positions; GetUIDefFields lists them in a different order than
        /// these values.
        /// </summary>
        public const int FIELD_LOC_X = 0;
        public const int FIELD_LOC_Y = 1;
        public const int FIELD_WIDTH = 2;
        public const int FIELD_HEIGHT = 3;
        public const int FIELD_BOX_TYPE = 4;
        public const int FIELD_BRITE = 5;
        public const int FIELD_ALPHA = 6;
        public const int FIELD_AUTO_Y_BUMP = 7;
        public const int FIELD_AUTO_Y_BUMP_IDX = 8;
        public const int FIELD_AUTO_Y_BUMP_VAL = 9;

        /// <summary>
        /// Language seen on the last draw; when Game1.language differs, Draw clears the shared tip
        /// cache so it is rebuilt with strings for the new language. Set in the constructor so the
        /// first draw does not clear a cache that is already current.
        /// </summary>
        int pLanguage;

        public UIDefTipBar()
        {
            name = "Tip Bar";
            pLanguage = ProjectMage.Game1.language;
        }

        /// <summary>
        /// Builds a new list on each call; the type given with each id says how its value is stored
        /// and read back (box type, float, boolean or int), and the list order here is not the id
        /// order.
        /// </summary>
        public override List<UIDefField> GetUIDefFields()
        {
            List<UIDefField> rtn = new List<UIDefField> {
                new UIDefField(FIELD_BOX_TYPE, UIDefField.TYPE_BOX_TYPE),
                new UIDefField(FIELD_BRITE, UIDefField.TYPE_FLOAT),
                new UIDefField(FIELD_ALPHA, UIDefField.TYPE_FLOAT),

                new UIDefField(FIELD_LOC_X, UIDefField.TYPE_FLOAT),
                new UIDefField(FIELD_LOC_Y, UIDefField.TYPE_FLOAT),
                new UIDefField(FIELD_WIDTH, UIDefField.TYPE_FLOAT),
                new UIDefField(FIELD_HEIGHT, UIDefField.TYPE_FLOAT),

                new UIDefField(FIELD_AUTO_Y_BUMP, UIDefField.TYPE_BOOLEAN),
                new UIDefField(FIELD_AUTO_Y_BUMP_IDX, UIDefField.TYPE_INT),
                new UIDefField(FIELD_AUTO_Y_BUMP_VAL, UIDefField.TYPE_FLOAT),
                };
            return rtn;
        }

        /// <summary>
        /// Display labels for this element's ids; any other id falls through to the base class.
        /// </summary>
        public override string GetFieldName(int field)
        {
            switch (field) {
                case FIELD_AUTO_Y_BUMP: return "Auto Y Bump";
                case FIELD_AUTO_Y_BUMP_VAL: return "Auto Y Bump Val";
                case FIELD_AUTO_Y_BUMP_IDX: return "Auto Y Bump Idx";
                case FIELD_ALPHA: return "Alpha";
                case FIELD_BRITE: return "Brite";
                case FIELD_BOX_TYPE: return "Type";
                case FIELD_LOC_X: return "Loc X";
                case FIELD_LOC_Y: return "Loc Y";
                case FIELD_WIDTH: return "Width";
                case FIELD_HEIGHT: return "Height";
            }

            return base.GetFieldName(field);
        }

        /// <summary>
        /// Stored values are in unscaled units: loc is the origin they are offset from and scale
        /// multiplies both positions and sizes. The alpha argument is an outer fade that is
        /// multiplied with the element's own Alpha field.
        /// </summary>
        public override void Draw(Texture2D interfaceTex, Vector2 loc, float scale, UIComponent uiComponent, float alpha)
        {
            // Example: loc.X 10, Loc X 100, scale 2 gives x = 10 + 100 * 2 = 210; width and height
            // are scaled the same way but not offset.
            float y = loc.Y + uiComponent.GetFloatData(FIELD_LOC_Y) * scale;
            float x = loc.X + uiComponent.GetFloatData(FIELD_LOC_X) * scale;
            float height = uiComponent.GetFloatData(FIELD_HEIGHT) * scale;
            float width = uiComponent.GetFloatData(FIELD_WIDTH) * scale;
            float alphaIntended = uiComponent.GetFloatData(FIELD_ALPHA);

            // With Auto Y Bump on, the bar's stored Loc Y is replaced by a position just below the
            // lowest component on the same screen whose sizing index matches Auto Y Bump Idx. The
            // bar itself takes part in the search if its own sizing index matches.
            if(uiComponent.GetBooleanData(FIELD_AUTO_Y_BUMP)) {
                int sizingIdx = uiComponent.GetIntData( FIELD_AUTO_Y_BUMP_IDX);
                var screen = uiComponent.screen;
                if (screen != null) {
                    // -1 marks "nothing found": if no component matches, y keeps the Loc Y value.
                    // Example: scale 1, loc.Y 0, matching bottoms 300 and 340, bump 12 gives y =
                    // 340 + 12 = 352.
                    float maxLowest = -1;
                    for (int i = 0; i < screen.uiComponent.Count; i++) {
                        if (screen.uiComponent[i].GetSizingIdx() == sizingIdx) {
                            // Bottom comes from each component's GetBounds, so for tip bars it
                            // includes their 8-unit padding; it is scaled and offset by loc.Y just
                            // like y.
                            float lowest = (float)(loc.Y + screen.uiComponent[i].GetBounds().Bottom * scale);
                            if (lowest > maxLowest) {
                                maxLowest = lowest;
                            }
                        }
                    }
                    if(maxLowest > -1) {
                        y = maxLowest + uiComponent.GetFloatData(FIELD_AUTO_Y_BUMP_VAL) * scale;
                    }
                }
            }

            // The box is drawn before the text so the text lands on top; coordinates are truncated
            // to whole pixels and the opacity is field alpha times the outer fade.
            UIRender.DrawRect(new Rectangle((int)x,(int) y, (int)width, (int)height),
                alphaIntended * alpha, 
                uiComponent.GetIntData(FIELD_BOX_TYPE), uiComponent.GetFloatData(FIELD_BRITE), 
                scale, interfaceTex);

            
            // The text needs a level both for the tip type and for the player passed to DrawText;
            // without a screen or level only the box is drawn.
            ProjectMage.player.menu.LevelBase level = uiComponent.screen != null ? uiComponent.screen.level : null;
            if (level != null)
            {
                int tipType = level.GetTipType();

                // Resetting the shared array here makes the block below rebuild every entry,
                // because the strings are fixed when they are built and would otherwise keep the
                // previous language's text.
                if (pLanguage != ProjectMage.Game1.language) {
                    pLanguage = ProjectMage.Game1.language;
                    ProjectMage.player.menu.LevelBase.tipString = null;
                }

                // The cache is built lazily and only once, until it is nulled again: a 45-slot
                // array indexed by tip type. Entries are assigned out of order and some indexes
                // are never assigned, so those stay null and show no text. Each entry joins glyph
                // prefixes with strings from LocStrings, separated by two spaces. Because the
                // array is static on LevelBase, every tip bar reads and rebuilds the same cache.
                if (ProjectMage.player.menu.LevelBase.tipString == null) {
                    ProjectMage.player.menu.LevelBase.tipString = new StringBuilder[45];
                    ProjectMage.player.menu.LevelBase.tipString[ 0] = new StringBuilder("ɀ " + LocStrings.GetLocStr(335) + "  Ɂ " + LocStrings.GetLocStr(479) + "");
                    ProjectMage.player.menu.LevelBase.tipString[ 3] = new StringBuilder("ȼ / Ƚ " + LocStrings.GetLocStr(494) + "  ɀ " + LocStrings.GetLocStr(335) + "  ȿ " + LocStrings.GetLocStr(606) + "  Ɂ " + LocStrings.GetLocStr(561) + "");
                    ProjectMage.player.menu.LevelBase.tipString[ 1] = new StringBuilder("ɀ " + LocStrings.GetLocStr(938) + "  Ɂ " + LocStrings.GetLocStr(561) + "");
                    ProjectMage.player.menu.LevelBase.tipString[ 4] = new StringBuilder("ɀ " + LocStrings.GetLocStr(866) + "  ȿ " + LocStrings.GetLocStr(903) + "  Ɂ " + LocStrings.GetLocStr(561) + "");
                    ProjectMage.player.menu.LevelBase.tipString[ 2] = new StringBuilder("ɀ " + LocStrings.GetLocStr(938) + "  ȿ " + LocStrings.GetLocStr(1099) + "  Ⱦ " + LocStrings.GetLocStr(750) + "  Ɂ " + LocStrings.GetLocStr(561) + "");
                    ProjectMage.player.menu.LevelBase.tipString[ 5] = new StringBuilder("ȼ / Ƚ " + LocStrings.GetLocStr(494) + "  ɀ " + LocStrings.GetLocStr(938) + "  Ɂ " + LocStrings.GetLocStr(561) + "");
                    ProjectMage.player.menu.LevelBase.tipString[ 6] = new StringBuilder("ɀ " + LocStrings.GetLocStr(631) + "  Ɂ " + LocStrings.GetLocStr(479) + "");
                    ProjectMage.player.menu.LevelBase.tipString[ 7] = new StringBuilder("ȼ / Ƚ " + LocStrings.GetLocStr(494) + "  Ɂ " + LocStrings.GetLocStr(561) + "");
                    ProjectMage.player.menu.LevelBase.tipString[ 8] = new StringBuilder("₡ " + LocStrings.GetLocStr(934) + "  Ɂ " + LocStrings.GetLocStr(561) + "");
                    ProjectMage.player.menu.LevelBase.tipString[ 9] = new StringBuilder("ɀ " + LocStrings.GetLocStr(631) + "  Ⱦ " + LocStrings.GetLocStr(750) + "  ₡ " + LocStrings.GetLocStr(934) + "  Ɂ " + LocStrings.GetLocStr(561) + "");
                    ProjectMage.player.menu.LevelBase.tipString[10] = new StringBuilder("ȼ / Ƚ " + LocStrings.GetLocStr(494) + "  ₡ " + LocStrings.GetLocStr(934) + "  Ɂ " + LocStrings.GetLocStr(561) + "");
                    ProjectMage.player.menu.LevelBase.tipString[17] = new StringBuilder("ȼ / Ƚ " + LocStrings.GetLocStr(494) + "  ₡ " + LocStrings.GetLocStr(934) + "  ɀ " + LocStrings.GetLocStr(938) + "  Ɂ " + LocStrings.GetLocStr(561) + "");
                    ProjectMage.player.menu.LevelBase.tipString[11] = new StringBuilder("ɀ " + LocStrings.GetLocStr(631) + "  Ɂ " + LocStrings.GetLocStr(561) + "");
                    ProjectMage.player.menu.LevelBase.tipString[12] = new StringBuilder("ɀ " + LocStrings.GetLocStr(576) + "  ₡ " + LocStrings.GetLocStr(934) + "  Ɂ " + LocStrings.GetLocStr(561) + "");
                    ProjectMage.player.menu.LevelBase.tipString[26] = new StringBuilder("ɀ " + LocStrings.GetLocStr(576) + "  Ɂ " + LocStrings.GetLocStr(561) + "");
                    ProjectMage.player.menu.LevelBase.tipString[14] = new StringBuilder("ȼ / Ƚ " + LocStrings.GetLocStr(494) + "  ɀ " + LocStrings.GetLocStr(625) + "  Ⱦ " + LocStrings.GetLocStr(750) + "  ₡ " + LocStrings.GetLocStr(934) + "  Ɂ " + LocStrings.GetLocStr(561) + "");
                    ProjectMage.player.menu.LevelBase.tipString[38] = new StringBuilder("ɀ " + LocStrings.GetLocStr(928) + "  Ⱦ " + LocStrings.GetLocStr(750) + "  ₡ " + LocStrings.GetLocStr(934) + "  Ɂ " + LocStrings.GetLocStr(561) + "");
                    ProjectMage.player.menu.LevelBase.tipString[40] = new StringBuilder("ɀ " + LocStrings.GetLocStr(1060) + "  Ⱦ " + LocStrings.GetLocStr(750) + "  ₡ " + LocStrings.GetLocStr(934) + "  Ɂ " + LocStrings.GetLocStr(561) + "");
                    ProjectMage.player.menu.LevelBase.tipString[42] = new StringBuilder("ɀ " + LocStrings.GetLocStr(913) + "  Ⱦ " + LocStrings.GetLocStr(750) + "  ₡ " + LocStrings.GetLocStr(934) + "  Ɂ " + LocStrings.GetLocStr(561) + "");
                    ProjectMage.player.menu.LevelBase.tipString[31] = new StringBuilder("ɀ " + LocStrings.GetLocStr(625) + "  Ɂ " + LocStrings.GetLocStr(479) + "");
                    ProjectMage.player.menu.LevelBase.tipString[39] = new StringBuilder("ɀ " + LocStrings.GetLocStr(928) + "  Ɂ " + LocStrings.GetLocStr(479) + "");
                    ProjectMage.player.menu.LevelBase.tipString[41] = new StringBuilder("ɀ " + LocStrings.GetLocStr(1060) + "  Ɂ " + LocStrings.GetLocStr(479) + "");
                    ProjectMage.player.menu.LevelBase.tipString[43] = new StringBuilder("ɀ " + LocStrings.GetLocStr(913) + "  Ɂ " + LocStrings.GetLocStr(479) + "");
                    ProjectMage.player.menu.LevelBase.tipString[44] = new StringBuilder("ɀ / Ɂ " + LocStrings.GetLocStr(561) + "");
                    ProjectMage.player.menu.LevelBase.tipString[13] = new StringBuilder("ɀ " + LocStrings.GetLocStr(1101) + "  Ɂ " + LocStrings.GetLocStr(479) + "");
                    ProjectMage.player.menu.LevelBase.tipString[15] = new StringBuilder("˧ / ˨ " + LocStrings.GetLocStr(337) + "  ɀ " + LocStrings.GetLocStr(809) + "  Ⱦ " + LocStrings.GetLocStr(750) + "  Ɂ " + LocStrings.GetLocStr(561) + "");
                    ProjectMage.player.menu.LevelBase.tipString[16] = new StringBuilder("ɀ " + LocStrings.GetLocStr(563) + "  ȿ " + LocStrings.GetLocStr(605) + "  Ɂ " + LocStrings.GetLocStr(561) + "");
                    ProjectMage.player.menu.LevelBase.tipString[18] = new StringBuilder("ɀ " + LocStrings.GetLocStr(1101) + "  ȿ " + LocStrings.GetLocStr(904) + "  Ⱦ " + LocStrings.GetLocStr(1124) + "  Ɂ " + LocStrings.GetLocStr(561) + "");
                    // Entries 32 to 37 reuse the localized strings of entry 18 but insert an extra
                    // glyph before the text; 34 and 35 drop the ȿ action, and 36 and 37 drop the ɀ
                    // action.
                    ProjectMage.player.menu.LevelBase.tipString[32] = new StringBuilder("ɀ  ʸ" + LocStrings.GetLocStr(1101) + "  ȿ  ʹ" + LocStrings.GetLocStr(904) + "  Ⱦ " + LocStrings.GetLocStr(1124) + "  Ɂ " + LocStrings.GetLocStr(561) + "");
                    ProjectMage.player.menu.LevelBase.tipString[33] = new StringBuilder("ɀ  ʻ" + LocStrings.GetLocStr(1101) + "  ȿ  ʼ" + LocStrings.GetLocStr(904) + "  Ⱦ " + LocStrings.GetLocStr(1124) + "  Ɂ " + LocStrings.GetLocStr(561) + "");
                    ProjectMage.player.menu.LevelBase.tipString[34] = new StringBuilder("ɀ  ʸ" + LocStrings.GetLocStr(1101) + "  Ⱦ " + LocStrings.GetLocStr(1124) + "  Ɂ " + LocStrings.GetLocStr(561) + "");
                    ProjectMage.player.menu.LevelBase.tipString[35] = new StringBuilder("ɀ  ʻ" + LocStrings.GetLocStr(1101) + "  Ⱦ " + LocStrings.GetLocStr(1124) + "  Ɂ " + LocStrings.GetLocStr(561) + "");
                    ProjectMage.player.menu.LevelBase.tipString[36] = new StringBuilder("ȿ  ʹ" + LocStrings.GetLocStr(904) + "  Ⱦ " + LocStrings.GetLocStr(1124) + "  Ɂ " + LocStrings.GetLocStr(561) + "");
                    ProjectMage.player.menu.LevelBase.tipString[37] = new StringBuilder("ȿ  ʼ" + LocStrings.GetLocStr(904) + "  Ⱦ " + LocStrings.GetLocStr(1124) + "  Ɂ " + LocStrings.GetLocStr(561) + "");
                    ProjectMage.player.menu.LevelBase.tipString[19] = new StringBuilder("Ⱦ " + LocStrings.GetLocStr(1124) + "  Ɂ " + LocStrings.GetLocStr(561) + "");
                    ProjectMage.player.menu.LevelBase.tipString[20] = new StringBuilder("ɀ " + LocStrings.GetLocStr(1101) + "  Ⱦ " + LocStrings.GetLocStr(1124) + "  Ɂ " + LocStrings.GetLocStr(561) + "");
                    ProjectMage.player.menu.LevelBase.tipString[21] = new StringBuilder("ȿ " + LocStrings.GetLocStr(904) + "  Ⱦ " + LocStrings.GetLocStr(1124) + "  Ɂ " + LocStrings.GetLocStr(561) + "");
                    ProjectMage.player.menu.LevelBase.tipString[22] = new StringBuilder("ɀ " + LocStrings.GetLocStr(1119) + "  Ⱦ " + LocStrings.GetLocStr(633) + "  ȿ " + LocStrings.GetLocStr(664) + "  Ɂ " + LocStrings.GetLocStr(479) + "  ȼ / Ƚ " + LocStrings.GetLocStr(494) + "");
                    ProjectMage.player.menu.LevelBase.tipString[23] = new StringBuilder("ȼ / Ƚ " + LocStrings.GetLocStr(494) + "  ɀ " + LocStrings.GetLocStr(478) + "  Ɂ " + LocStrings.GetLocStr(561) + "");
                    ProjectMage.player.menu.LevelBase.tipString[24] = new StringBuilder("ȼ / Ƚ " + LocStrings.GetLocStr(494) + "  ɀ " + LocStrings.GetLocStr(940) + "  Ɂ " + LocStrings.GetLocStr(561) + "");
                    ProjectMage.player.menu.LevelBase.tipString[25] = new StringBuilder("Ɂ " + LocStrings.GetLocStr(561) + "");
                    ProjectMage.player.menu.LevelBase.tipString[27] = new StringBuilder("˧ / ˨ " + LocStrings.GetLocStr(575) + "  ɀ " + LocStrings.GetLocStr(478) + "  Ɂ " + LocStrings.GetLocStr(479) + "");
                    ProjectMage.player.menu.LevelBase.tipString[28] = new StringBuilder("˧ / ˨ " + LocStrings.GetLocStr(575) + "  ɀ " + LocStrings.GetLocStr(940) + "  Ɂ " + LocStrings.GetLocStr(479) + "");
                    ProjectMage.player.menu.LevelBase.tipString[29] = new StringBuilder("ɀ " + LocStrings.GetLocStr(478) + "  Ɂ " + LocStrings.GetLocStr(479) + "");
                    ProjectMage.player.menu.LevelBase.tipString[30] = new StringBuilder("ɀ " + LocStrings.GetLocStr(940) + "  Ɂ " + LocStrings.GetLocStr(479) + "");
                }

                // When fading, the text fades faster than the box: alpha loses twice its shortfall
                // from 1. For example, 0.8 becomes 0.8 - 0.4 = 0.4, and from 2/3 downward the
                // result is zero or below. The change only affects the text, because the box has
                // already been drawn.
                if (alpha < 1) {
                    alpha -= (1 - alpha) * 2;
                }
                // Null entries, either never assigned above or not yet built, are skipped, so that
                // tip type shows only the box.
                if (ProjectMage.player.menu.LevelBase.tipString[tipType] != null) {
                    // The text is anchored at the bar's horizontal middle and 20 scaled units
                    // below its top. It uses 0.6 of the scale as text size and width minus 20
                    // scaled units as the width limit. Its opacity is the adjusted fade times the
                    // field alpha times 0.8.
                    Text.DrawText(ProjectMage.player.menu.LevelBase.tipString[tipType], new Vector2(x + width * 0.5f, y + scale * 20), new Color(1f, 1f, 1f, alpha * alphaIntended * 0.8f), scale * 0.6f, 1, width - 20 * scale, level.player, 1, false, false);
                }
            }
        }

        /// <summary>
        /// Bounds are unscaled and padded by 8 on every side. Example: Loc 100,50 with size 200x30
        /// gives X 92, Y 42, width 216, height 46. These bounds, not the bare rectangle, are what
        /// other bars use for the auto Y bump, and they ignore any bump applied at draw time.
        /// </summary>
        public override Rectangle GetBounds(UIComponent uiComponent)
        {
            int expand = 8;
            float y = uiComponent.GetFloatData(FIELD_LOC_Y);
            float height = uiComponent.GetFloatData(FIELD_HEIGHT);
            return new Rectangle((int)(uiComponent.GetFloatData(FIELD_LOC_X)) - expand, (int)(y) - expand,(int)(uiComponent.GetFloatData(FIELD_WIDTH)) + expand * 2, (int)(height) + expand * 2);
        }

        /// <summary>
        /// Allows resizing, which works together with the GetRect/SetRect pair below.
        /// </summary>
        public override bool CanResize()
        {
            return true;
        }

        /// <summary>
        /// Same rectangle as GetBounds without the padding: stored Loc X/Y and Width/Height
        /// truncated to ints, unscaled and not moved by the auto Y bump.
        /// </summary>
        public override Rectangle GetRect(UIComponent uiComponent)
        {
            return new Rectangle((int)(uiComponent.GetFloatData(FIELD_LOC_X)), (int)(uiComponent.GetFloatData(FIELD_LOC_Y)), (int)(uiComponent.GetFloatData(FIELD_WIDTH)), (int)(uiComponent.GetFloatData(FIELD_HEIGHT)));
        }

        /// <summary>
        /// Writes the rectangle back into the component's stored float fields, using GetFieldIdx to
        /// turn each field id into an index into uiComponent.field. Because Rectangle holds ints,
        /// the stored values become whole numbers. The Y written here is the stored Loc Y, which
        /// the auto Y bump can still override when drawing.
        /// </summary>
        public override void SetRect(UIComponent uiComponent, Rectangle rect)
        {
            uiComponent.field[uiComponent.GetFieldIdx(UIDefTipBar.FIELD_LOC_X)].fData = rect.X;
            uiComponent.field[uiComponent.GetFieldIdx(UIDefTipBar.FIELD_LOC_Y)].fData = rect.Y;
            uiComponent.field[uiComponent.GetFieldIdx(UIDefTipBar.FIELD_WIDTH)].fData = rect.Width;
            uiComponent.field[uiComponent.GetFieldIdx(UIDefTipBar.FIELD_HEIGHT)].fData = rect.Height;
        }
    }
}
