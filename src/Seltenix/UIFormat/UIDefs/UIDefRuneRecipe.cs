/*
 * Defines a row of rune slots for the UI layout system. A component stores its location, cell
 * size, column count and styling values, and Draw lays out one box per column from them. Each
 * frame Draw also writes every cell's screen center and icon scale back into the player's rune
 * state. It then draws the rune held in each slot, unless an active travel entry targets that
 * slot, and registers mouse hover for each cell. The Alphabet flag chooses which set of slot
 * arrays the row reads and writes: the coop set or the regular set. GetSelXMax ties the horizontal
 * selection range to the column count.
 */
using Seltenix.hud;
using ProjectMage.player;
using ProjectMage.player.menu;
using System;
using System.Collections.Generic;
using System.Text;

using Common;

namespace Seltenix.UIFormat.UIDefs {
    public class UIDefRuneRecipe : UIDefBase {

        /// <summary>
        /// Field ids are the keys for each component's stored values. GetUIDefFields declares which
        /// ids this kind carries and their value types, and its list order differs from the id
        /// numbers.
        /// </summary>
        public const int FIELD_LOC_X = 0;
        public const int FIELD_LOC_Y = 1;
        public const int FIELD_WIDTH = 2;
        public const int FIELD_HEIGHT = 3;
        public const int FIELD_BOX_TYPE = 4;
        public const int FIELD_BRITE = 5;
        public const int FIELD_ALPHA = 6;
        public const int FIELD_COLUMNS = 7;
        public const int FIELD_BOX_ALPHA = 8;
        public const int FIELD_SEL_ALPHA = 9;
        public const int FIELD_SEL_BOX = 10;
        public const int FIELD_ALPHABET = 11;

        public UIDefRuneRecipe() : base() {
            name = "Rune Recipe";
        }

        public override List<UIDefField> GetUIDefFields() {
            return new List<UIDefField> {
                new UIDefField(FIELD_BOX_TYPE, UIDefField.TYPE_SELECT_LIST),
                new UIDefField(FIELD_SEL_BOX, UIDefField.TYPE_SELECT_LIST),
                new UIDefField(FIELD_ALPHABET, UIDefField.TYPE_BOOLEAN),
                new UIDefField(FIELD_BRITE, UIDefField.TYPE_FLOAT),
                new UIDefField(FIELD_ALPHA, UIDefField.TYPE_FLOAT),
                new UIDefField(FIELD_BOX_ALPHA, UIDefField.TYPE_FLOAT),
                new UIDefField(FIELD_SEL_ALPHA, UIDefField.TYPE_FLOAT),
                new UIDefField(FIELD_LOC_X, UIDefField.TYPE_FLOAT),
                new UIDefField(FIELD_LOC_Y, UIDefField.TYPE_FLOAT),
                new UIDefField(FIELD_WIDTH, UIDefField.TYPE_FLOAT),
                new UIDefField(FIELD_HEIGHT, UIDefField.TYPE_FLOAT),
                new UIDefField(FIELD_COLUMNS, UIDefField.TYPE_INT),
            };
        }

        public override string GetFieldName(int field) {
            switch ( field ) {
                case FIELD_ALPHABET: return "Alphabet";
                case FIELD_SEL_BOX: return "Sel Box";
                case FIELD_BOX_ALPHA: return "Box Alpha";
                case FIELD_SEL_ALPHA: return "Sel Alpha";
                case FIELD_ALPHA: return "Alpha";
                case FIELD_BRITE: return "Brite";
                case FIELD_BOX_TYPE: return "Type";
                case FIELD_LOC_X: return "Loc X";
                case FIELD_LOC_Y: return "Loc Y";
                case FIELD_WIDTH: return "Cell Width";
                case FIELD_HEIGHT: return "Cell Height";
                case FIELD_COLUMNS: return "Columns";
                default: return base.GetFieldName(field);
            }
        }

        /// <summary>
        /// Always reports true, so level selection can land on this row.
        /// </summary>
        public override bool GetCanSel(UIComponent uiComponent) {
            return true;
        }

        /// <summary>
        /// The horizontal selection range is the column count, e.g. 5 for five cells. Draw
        /// highlights the cell whose index equals level.selX.
        /// </summary>
        public override int GetSelXMax(UIComponent uiComponent) {
            return uiComponent.GetIntData(FIELD_COLUMNS); 
        }

        /// <summary>
        /// Stores the rectangle straight into the location and per-cell size fields. Width and
        /// height here are one cell's, not the whole-row width that GetRect reports.
        /// </summary>
        public override void SetRect(UIComponent uIComponent, Common.Rectangle rect) {
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_LOC_X)].fData = rect.X;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_LOC_Y)].fData = rect.Y;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_WIDTH)].fData = rect.Width;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_HEIGHT)].fData = rect.Height;
        }

        public override Vector2 GetLoc(UIComponent uiComponent) {
            return new Vector2(uiComponent.field[uiComponent.GetFieldIdx(FIELD_LOC_X)].fData, uiComponent.field[uiComponent.GetFieldIdx(FIELD_LOC_Y)].fData);
        }

        public override void Draw(Texture2D interfaceTex, Vector2 loc, float scale, UIComponent uiComponent, float alpha) {
            int columns = uiComponent.GetIntData(FIELD_COLUMNS);
            Vector2 pos = new Vector2(uiComponent.GetFloatData(FIELD_LOC_X), uiComponent.GetFloatData(FIELD_LOC_Y));
            Vector2 cellSize = new Vector2(uiComponent.GetFloatData(FIELD_WIDTH), uiComponent.GetFloatData(FIELD_HEIGHT));
            float brite = uiComponent.GetFloatData(FIELD_BRITE);
            float alphaVal = uiComponent.GetFloatData(FIELD_ALPHA);
            int selX = 0;
            LevelBase level = uiComponent.screen.level;
            // Only the active component shows a selection. Others use -1, which no column index
            // matches, so no cell gets the highlight box.
            if ( level.IsActiveComponent(uiComponent) ) {
                selX = level.selX;
            }
            else {
                selX = -1;
            }

            // Cell c starts at X = loc.X + (LocX + Width*c)*scale, and all cells share one row Y.
            // For example, LocX 100, Width 40, scale 1.5 and c 2 give loc.X + 270.
            for (int c = 0; c < columns; c++) {
                UIRender.DrawRect(new Rectangle((int)(loc.X + pos.X * scale + cellSize.X * scale * c), (int)(loc.Y + pos.Y * scale), (int)(cellSize.X * scale), (int)(cellSize.Y * scale)), alpha * alphaVal * uiComponent.GetFloatData(FIELD_BOX_ALPHA), uiComponent.GetIntData(FIELD_BOX_TYPE), brite, scale, interfaceTex);
                // The highlight box is drawn over the normal box with its own type and alpha. It
                // comes before the rune icon, so the icon stays on top.
                if (c == selX) {
                    UIRender.DrawRect(new Rectangle((int)(loc.X + pos.X * scale + cellSize.X * scale * c), (int)(loc.Y + pos.Y * scale), (int)(cellSize.X * scale), (int)(cellSize.Y * scale)), alpha * alphaVal * uiComponent.GetFloatData(FIELD_SEL_ALPHA), uiComponent.GetIntData(FIELD_SEL_BOX), brite, scale, interfaceTex);
                }

                Vector2 center = new Vector2(loc.X + pos.X * scale + cellSize.X * scale * c, loc.Y + pos.Y * scale) + new Vector2(cellSize.X*scale*0.5f, cellSize.Y * scale * 0.5f);
                // Sets the icon scale for a 128-pixel sprite cell. A 100x80 cell at scale 1 gives
                // 0.64, so the icon is about 82 pixels wide, centered by the (64,64) origin.
                float size = Math.Min(cellSize.X, cellSize.Y) * scale * 0.008f;
                if (uiComponent.GetBooleanData(FIELD_ALPHABET)) {
                    PlayerRunes runes = level.player.runes;
                    // Center and size are written every frame, before the empty-slot check, so
                    // they stay current even for empty slots. Columns must not exceed the length
                    // of these arrays, because c indexes them directly.
                    runes.coopRuneSlotVec[c] = center;
                    runes.coopRuneSlotSize[c] = size;
                    // A negative slot value means empty. Otherwise the value selects a 128-pixel
                    // column of the source sheet; e.g. value 2 reads x = 128 + 256 = 384 at y
                    // 1024.
                    if (runes.coopRuneSlot[c] > -1) {
                        bool anim = false;
                        // While any active travel entry targets this slot, the static icon is
                        // skipped.
                        for (int i = 0; i < runes.coopRuneTravel.Length; i++) {
                            if (runes.coopRuneTravel[i].active && runes.coopRuneTravel[i].slot == c) {
                                anim = true;
                            }
                        }
                        if (!anim) {
                            SpriteTools.sprite.Draw(UIRender.itemsTex, center, new Rectangle(128 + runes.coopRuneSlot[c] * 128, 1024, 128, 128), new Color(brite, brite, brite, alpha * alphaVal), 0f, new Vector2(64f, 64f), size, SpriteEffects.None, 1f);
                        }
                    }
                }
                else {
                    // Mirrors the alphabet branch but uses the regular slot arrays, with source x
                    // = 1024 + value*128 on row 0.
                    PlayerRunes runes = level.player.runes;
                    runes.runeSlotVec[c] = center;
                    runes.runeSlotSize[c] = size;
                    if (runes.runeSlot[c] > -1) {
                        bool anim = false;
                        for (int i = 0; i < runes.runeTravel.Length; i++) {
                            if (runes.runeTravel[i].active && runes.runeTravel[i].slot == c) {
                                anim = true;
                            }
                        }
                        if (!anim) {
                            SpriteTools.sprite.Draw(UIRender.itemsTex, center, new Rectangle(1024 + runes.runeSlot[c] * 128, 0, 128, 128), new Color(brite, brite, brite, alpha * alphaVal), 0f, new Vector2(64f, 64f), size, SpriteEffects.None, 1f);
                        }
                    }
                }

                // Hover is registered for each cell, with c as the x index and -1 for the other
                // two indices.
                uiComponent.screen.level.CheckMouseHover(uiComponent, new Vector2(loc.X + pos.X * scale + cellSize.X * scale * c, loc.Y + pos.Y * scale), cellSize.X * scale, cellSize.Y * scale, c, -1, -1);
            }
        }

        /// <summary>
        /// Adds an 8-unit margin on every side of the full row. Width is truncated before the
        /// multiply, so LocX 100, LocY 50, Width 40.6, Height 40 and Columns 5 give (92, 42, 216,
        /// 56).
        /// </summary>
        public override Common.Rectangle GetBounds(UIComponent uiComponent) {
            int margin = 8;
            int columns = uiComponent.GetIntData(FIELD_COLUMNS);
            return new Rectangle((int)uiComponent.GetFloatData(FIELD_LOC_X) - margin, (int)uiComponent.GetFloatData(FIELD_LOC_Y) - margin, (int)uiComponent.GetFloatData(FIELD_WIDTH) * columns + margin * 2, (int)uiComponent.GetFloatData(FIELD_HEIGHT) + margin * 2);
        }

        /// <summary>
        /// Resizing is off. SetLoc below moves the row without touching the cell size.
        /// </summary>
        public override bool CanResize() {
            return false;
        }

        public override void SetLoc(UIComponent uiComponent, Vector2 loc) {
            uiComponent.field[uiComponent.GetFieldIdx(FIELD_LOC_X)].fData = loc.X;
            uiComponent.field[uiComponent.GetFieldIdx(FIELD_LOC_Y)].fData = loc.Y;
        }

        /// <summary>
        /// Returns the whole-row rectangle without margin; its width is cell width times Columns.
        /// </summary>
        public override Rectangle GetRect(UIComponent uiComponent) {
            int columns = uiComponent.GetIntData(FIELD_COLUMNS);
            return new Rectangle((int)uiComponent.GetFloatData(FIELD_LOC_X), (int)uiComponent.GetFloatData(FIELD_LOC_Y), (int)uiComponent.GetFloatData(FIELD_WIDTH) * columns, (int)uiComponent.GetFloatData(FIELD_HEIGHT));
        }
    }
}
