/*
 * Draws a grid of rune cells, highlights the cell the level has selected, and stores each cell's
 * glyph position and size on the player's rune travel entries. Columns run along X and rows along
 * Y, and a cell's rune number is column + row * Columns. In Alphabet mode every cell shows its
 * glyph and fills coopRuneTravel. Otherwise the cell fills runeTravel and hides a glyph that is
 * slotted, travelling or still locked. Each cell is also passed to the level's mouse hover check,
 * and GetSelXMax/GetSelYMax give the level the column and row counts for moving the selection.
 */
using Common;
using ProjectMage.player.menu;
using ProjectMage.player.menu.levels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Seltenix.UIFormat.UIDefs
{
    public class UIDefRuneBox : UIDefBase
    {
        /// <summary>
        /// Add static variables to include an indexed list of fields.
        /// </summary>
        /// 
        public const int FIELD_LOC_X = 0;
        public const int FIELD_LOC_Y = 1;
        public const int FIELD_WIDTH = 2;
        public const int FIELD_HEIGHT = 3;
        public const int FIELD_BOX_TYPE = 4;
        public const int FIELD_BRITE = 5;
        public const int FIELD_ALPHA = 6;
        public const int FIELD_COLUMNS = 7;
        public const int FIELD_ROWS = 8;
        public const int FIELD_SEL_BOX = 9;
        public const int FIELD_SEL_ALPHA = 10;
        public const int FIELD_BOX_ALPHA = 11;
        public const int FIELD_ALPHABET = 12;
        
        /// <summary>
        /// Initialize any components for your UI.
        /// </summary>
        public UIDefRuneBox()
        {
            name = "Rune Box";
        }

        /// <summary>
        /// Simple return of new list of UIDefFields defined by your entries
        /// </summary>
        /// <returns></returns>
        public override List<UIDefField> GetUIDefFields()
        {
            List<UIDefField> retList = new List<UIDefField>();

            // Registers each field ID with its value type. Alphabet is registered with type 3 and
            // read through GetBooleanData.
            retList.Add(new UIDefField(FIELD_BOX_TYPE, UIDefField.TYPE_BOX_TYPE));
            retList.Add(new UIDefField(FIELD_SEL_BOX, UIDefField.TYPE_BOX_TYPE));
            retList.Add(new UIDefField(FIELD_ALPHABET, 3));
            retList.Add(new UIDefField(FIELD_BRITE, UIDefField.TYPE_FLOAT));
            retList.Add(new UIDefField(FIELD_ALPHA, UIDefField.TYPE_FLOAT));
            retList.Add(new UIDefField(FIELD_BOX_ALPHA, UIDefField.TYPE_FLOAT));
            retList.Add(new UIDefField(FIELD_SEL_ALPHA, UIDefField.TYPE_FLOAT));
            retList.Add(new UIDefField(FIELD_LOC_X, UIDefField.TYPE_FLOAT));
            retList.Add(new UIDefField(FIELD_LOC_Y, UIDefField.TYPE_FLOAT));
            retList.Add(new UIDefField(FIELD_WIDTH, UIDefField.TYPE_FLOAT));
            retList.Add(new UIDefField(FIELD_HEIGHT, UIDefField.TYPE_FLOAT));
            retList.Add(new UIDefField(FIELD_COLUMNS, UIDefField.TYPE_INT));
            retList.Add(new UIDefField(FIELD_ROWS, UIDefField.TYPE_INT));
            
            return retList;
        }

        /// <summary>
        /// Name of a field based on an index. 
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        public override string GetFieldName(int field)
        {
            switch (field)
            {
                case FIELD_ALPHABET:
                    return "Alphabet";
                case FIELD_SEL_BOX:
                    return "Sel Box";
                case FIELD_BOX_ALPHA:
                    return "Box Alpha";
                case FIELD_SEL_ALPHA:
                    return "Sel Alpha";
                case FIELD_ALPHA: 
                    return "Alpha";
                case FIELD_BRITE: 
                    return "Brite";
                case FIELD_BOX_TYPE: 
                    return "Type";
                case FIELD_LOC_X: 
                    return "Loc X";
                case FIELD_LOC_Y: 
                    return "Loc Y";
                case FIELD_WIDTH: 
                    // Width and Height hold the size of one cell; the grid spans that size times
                    // Columns and Rows.
                    return "Cell Width";
                case FIELD_HEIGHT: 
                    return "Cell Height";
                case FIELD_COLUMNS: 
                    return "Columns";
                case FIELD_ROWS: 
                    return "Rows";
            }

            return base.GetFieldName(field);
        }

        public override void SetRect(UIComponent uIComponent, Common.Rectangle rect)
        {
            // Writes the rect's position into Loc X/Y and its size into the per-cell Width/Height
            // fields.
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_LOC_X)].fData = rect.X;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_LOC_Y)].fData = rect.Y;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_WIDTH)].fData = rect.Width;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_HEIGHT)].fData = rect.Height;
        }

        /// <summary>
        /// This function gets called once for each instance of a component you have. Scale is used 
        /// to scale the size of your UI. 
        /// </summary>
        public override void Draw(Texture2D interfaceTex, Common.Vector2 loc, float scale, UIComponent uiComponent, float alpha)
        {
            int rows = uiComponent.GetIntData(FIELD_ROWS);
            int cols = uiComponent.GetIntData(FIELD_COLUMNS);

            Vector2 cellSize = new Vector2(uiComponent.GetFloatData(FIELD_WIDTH), uiComponent.GetFloatData(FIELD_HEIGHT));
            float brite = uiComponent.GetFloatData(FIELD_BRITE);
            float boxAlpha = uiComponent.GetFloatData(FIELD_ALPHA);
            Vector2 boxPos = new Vector2();
            boxPos.X = uiComponent.GetFloatData(FIELD_LOC_X);
            boxPos.Y = uiComponent.GetFloatData(FIELD_LOC_Y);

            int selX = 0;
            int selY = 0;

            LevelBase level = uiComponent.screen.level;

            // Outside the active component both indexes are -1, which matches no cell, so no
            // highlight is drawn.
            if (level.IsActiveComponent(uiComponent))
            {
                selY = level.selY;
                selX = level.selX;
            }
            else
            {
                selY = -1;
                selX = -1;
            }

            // iy walks columns (X) and ix walks rows (Y). The cell index is iy + ix*cols, so with
            // 4 columns, column 1 of row 2 is rune 9.
            for (int iy = 0; iy < cols; iy++)
            {
                for (int ix = 0; ix < rows; ix++)
                {
                    // Each cell gets its own frame at its scaled offset. Its opacity is the
                    // incoming alpha times Alpha times Box Alpha.
                    UIRender.DrawRect(new Common.Rectangle((int)(loc.X + boxPos.X * scale + cellSize.X * scale * iy), (int)(loc.Y + boxPos.Y * scale + cellSize.Y * scale * ix), (int)((cellSize.X) * scale), (int)((cellSize.Y) * scale)), alpha * boxAlpha * uiComponent.GetFloatData(FIELD_BOX_ALPHA), uiComponent.GetIntData(FIELD_BOX_TYPE), brite, scale, interfaceTex);

                    // selX is compared to the column and selY to the row. The selected cell gets a
                    // second frame in the Sel Box style at Sel Alpha.
                    if (selX == iy && selY == ix)
                    {
                        UIRender.DrawRect(new Common.Rectangle((int)(loc.X + boxPos.X * scale + cellSize.X * scale * iy), (int)(loc.Y + boxPos.Y * scale + cellSize.Y * scale * ix), (int)((cellSize.X) * scale), (int)((cellSize.Y) * scale)), alpha * boxAlpha * uiComponent.GetFloatData(FIELD_SEL_ALPHA), uiComponent.GetIntData(FIELD_SEL_BOX), brite, scale, interfaceTex);
                    }

                    // The cell's center in screen space. It is used to draw the glyph and is
                    // stored as the travel location.
                    Vector2 rLoc = new Vector2(loc.X + boxPos.X * scale + cellSize.X * scale * iy, loc.Y + boxPos.Y * scale + cellSize.Y * scale * ix) + new Vector2(cellSize.X * scale * 0.5f, cellSize.Y * scale * 0.5f);
                    // The glyph scale for a 128-px sprite: a 50-unit cell at scale 1 gives 0.4, so
                    // the glyph is drawn 51.2 px wide.
                    float size = (Math.Min(cellSize.X, cellSize.Y) * scale) * 0.008f;

                    if (uiComponent.GetBooleanData(FIELD_ALPHABET))
                    {
                        // Stores the position and size on this cell's co-op travel entry, then
                        // draws the glyph from the itemsTex row at y 1024, stepping 128 px per
                        // rune from x 128.
                        level.player.runes.coopRuneTravel[iy + ix * cols].boxLoc = rLoc;
                        level.player.runes.coopRuneTravel[iy + ix * cols].boxSize = size;

                        Common.SpriteTools.sprite.Draw(UIRender.itemsTex, rLoc, new Rectangle(128 + (iy + ix * cols) * 128, 1024,  128, 128),
                            new Common.Color(brite, brite, brite, alpha * boxAlpha), 0, new Vector2(64, 64), size, SpriteEffects.None, 1);
                    }
                    else
                    {
                        ProjectMage.player.PlayerRunes playerRunes = level.player.runes;


                        // The location is stored even when the glyph is hidden below.
                        playerRunes.runeTravel[iy + ix * cols].boxLoc = rLoc;
                        playerRunes.runeTravel[iy + ix * cols].boxSize = size;

                        bool active = false;

                        // A rune already placed in any rune slot counts as active.
                        for (int i = 0; i < playerRunes.runeSlot.Length; i++)
                        {
                            if (playerRunes.runeSlot[i] == iy + ix * cols)
                            {
                                active = true;
                            }
                        }

                        // A rune that is travelling right now also counts as active.
                        for (int i = 0; i < playerRunes.runeTravel.Length; i++)
                        {
                            if (playerRunes.runeTravel[i].active && playerRunes.runeTravel[i].img == iy + ix * cols)
                            {
                                active = true;
                            }
                        }

                        // Locked runes count as active too. Indexes past the end of glyphUnlock
                        // are treated as unlocked.
                        if (iy + ix * cols < level.player.missions.glyphUnlock.Length && !level.player.missions.glyphUnlock[iy + ix * cols])
                        {
                            active = true;
                        }

                        // Only runes that are free, not travelling and unlocked show their glyph,
                        // taken from itemsTex at y 0, starting at x 1024.
                        if (!active)
                        {
                            Common.SpriteTools.sprite.Draw(UIRender.itemsTex, rLoc, new Rectangle(1024 + (iy + ix * cols) * 128, 0, 128, 128),
                            new Common.Color(brite, brite, brite, alpha * boxAlpha), 0, new Vector2(64, 64), size, SpriteEffects.None, 1);
                        }
                    }

                    // Runs the hover check for each cell with its scaled top-left corner, its
                    // scaled size, and its column and row.
                    uiComponent.screen.level.CheckMouseHover(uiComponent, new Vector2(loc.X + boxPos.X * scale + cellSize.X * scale * iy, loc.Y + boxPos.Y * scale + cellSize.Y * scale * ix), cellSize.X * scale, cellSize.Y * scale, iy, ix, -1);
                }
            }
        }

        public override bool GetCanSel(UIComponent uiComponent)
        {
            return true;
        }
        /// <summary>
        /// The selection range matches the grid: X covers the Columns and Y covers the Rows.
        /// </summary>
        public override int GetSelXMax(UIComponent uiComponent)
        {
            return uiComponent.GetIntData(FIELD_COLUMNS);
        }
        public override int GetSelYMax(UIComponent uiComponent)
        {
            return uiComponent.GetIntData(FIELD_ROWS);
        }

        /// <summary>
        /// Always used for proper mouseOver manipulations to detect collisions, if your UI is not properly sized and scaled
        /// your mouseOvers won't work properly
        /// </summary>
        /// <param name="uiComponent"></param>
        /// <returns></returns>
        public override Rectangle GetBounds(UIComponent uiComponent)
        {
            int addSize = 8;
            int rows = uiComponent.GetIntData(FIELD_ROWS);
            int cols = uiComponent.GetIntData(FIELD_COLUMNS);
            // Returns the grid size plus 8 units on each side. The cell size is cut to an int
            // before multiplying, so 40.7 with 4 columns gives 160, plus 16 = 176.
            return new Rectangle((int)uiComponent.GetFloatData(FIELD_LOC_X) - addSize, (int)uiComponent.GetFloatData(FIELD_LOC_Y) - addSize, (int)uiComponent.GetFloatData(FIELD_WIDTH) * cols + addSize * 2, (int)uiComponent.GetFloatData(FIELD_HEIGHT) * rows + addSize * 2);
        }

        /// <summary>
        /// Enables resizing by defining a rectangle that exists within the bounds of this component
        /// </summary>
        /// <returns></returns>
        public override bool CanResize()
        {
            // Resizing is off. SetLoc and GetLoc below move the grid by its Loc fields only,
            // leaving cell size and counts unchanged.
            return false;
        }

        public override void SetLoc(UIComponent uiComponent, Common.Vector2 loc)
        {
            uiComponent.field[uiComponent.GetFieldIdx(FIELD_LOC_X)].fData = loc.X;
            uiComponent.field[uiComponent.GetFieldIdx(FIELD_LOC_Y)].fData = loc.Y;
        }

        public override Common.Vector2 GetLoc(UIComponent uiComponent)
        {
            // Reads Loc X/Y straight from the field list via GetFieldIdx.
            return new Common.Vector2(uiComponent.field[uiComponent.GetFieldIdx(FIELD_LOC_X)].fData, uiComponent.field[uiComponent.GetFieldIdx(FIELD_LOC_Y)].fData);
        }

        /// <summary>
        /// This is required if you plan to resize your object with mouseovers, otherwise it is optional.
        /// </summary>
        /// <param name="uiComponent"></param>
        /// <returns></returns>
        public override Rectangle GetRect(UIComponent uiComponent)
        {
            int rows = uiComponent.GetIntData(FIELD_ROWS);
            int cols = uiComponent.GetIntData(FIELD_COLUMNS);
            // The whole grid rectangle, without the 8-unit margin that GetBounds adds.
            return new Rectangle((int)uiComponent.GetFloatData(FIELD_LOC_X), (int)uiComponent.GetFloatData(FIELD_LOC_Y), (int)uiComponent.GetFloatData(FIELD_WIDTH) * cols, (int)uiComponent.GetFloatData(FIELD_HEIGHT) * rows);
        }
    }
}
