/*
 * Draws a horizontal progress bar inside a framed box, and describes the bar's editable fields for
 * the UI layout system. Draw reads the bar at Data Idx from the screen's level and turns its prog,
 * pProg and deProg values into fractions of max. It then draws the frame and passes those
 * fractions to DrawBox, which fills the inner area with colors chosen by Progress Type. When Auto
 * Resize is set, Draw and DrawBox both run the same search and place the box just under the lowest
 * matching component on the screen, so the frame and the fill move together. GetRect, SetRect and
 * GetBounds use only the stored location and size.
 */
using Common;
using ProjectMage.player.menu.levels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Seltenix.UIFormat.UIDefs
{
    /// <summary>
    /// The FIELD_* constants are field IDs, not positions in a component's field list;
    /// GetUIDefFields registers them in a different order, so reads and writes go through
    /// GetFieldIdx or the GetXData helpers.
    /// </summary>
    public class UIDefProgressBox : UIDefBase
    {
        /// <summary>
        /// Add static variables to include an indexed list of fields.
        /// </summary>
        public const int FIELD_LOC_X = 0;
        public const int FIELD_LOC_Y = 1;
        public const int FIELD_WIDTH = 2;
        public const int FIELD_HEIGHT = 3;
        public const int FIELD_TYPE = 4;
        public const int FIELD_BRITE = 5;
        public const int FIELD_ALPHA = 6;
        public const int FIELD_PROGRESS_TYPE = 7;
        public const int FIELD_DATA_IDX = 8;
        public const int FIELD_AUTO_RESIZE = 9;
        public const int FIELD_AUTO_RESIZE_IDX = 10;
        public const int FIELD_AUTO_RESIZE_VAL = 11;


        /// <summary>
        /// Initialize any components for your UI.
        /// </summary>
        public UIDefProgressBox()
        {
            name = "Progress Box";
        }

        /// <summary>
        /// Simple return of new list of UIDefFields defined by your entries
        /// </summary>
        /// <returns></returns>
        public override List<UIDefField> GetUIDefFields()
        {
            // Each entry pairs a field ID with its value type. Type is listed first, so a field's
            // place in this list is not its ID.
            List<UIDefField> retList = new List<UIDefField>();

            retList.Add(new UIDefField(FIELD_TYPE, UIDefField.TYPE_BOX_TYPE));
            retList.Add(new UIDefField(FIELD_PROGRESS_TYPE, UIDefField.TYPE_PROGRESS_TYPE));
            retList.Add(new UIDefField(FIELD_DATA_IDX, UIDefField.TYPE_INT));
            retList.Add(new UIDefField(FIELD_BRITE, UIDefField.TYPE_FLOAT));
            retList.Add(new UIDefField(FIELD_ALPHA, UIDefField.TYPE_FLOAT));
            retList.Add(new UIDefField(FIELD_LOC_X, UIDefField.TYPE_FLOAT));
            retList.Add(new UIDefField(FIELD_LOC_Y, UIDefField.TYPE_FLOAT));
            retList.Add(new UIDefField(FIELD_WIDTH, UIDefField.TYPE_FLOAT));
            retList.Add(new UIDefField(FIELD_HEIGHT, UIDefField.TYPE_FLOAT));
            retList.Add(new UIDefField(FIELD_AUTO_RESIZE, UIDefField.TYPE_RESIZE));
            retList.Add(new UIDefField(FIELD_AUTO_RESIZE_IDX, UIDefField.TYPE_INT));
            retList.Add(new UIDefField(FIELD_AUTO_RESIZE_VAL, UIDefField.TYPE_FLOAT));

            return retList;
        }

        /// <summary>
        /// Name of a field based on an index. 
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        public override string GetFieldName(int field)
        {
            // IDs not handled here fall through to the base class name.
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
                        
                case FIELD_TYPE: 
                    return "Type";
                case FIELD_BRITE: 
                    return "Brite";
                case FIELD_ALPHA: 
                    return "Alpha";
                case FIELD_PROGRESS_TYPE: 
                    return "Progress Type";
                case FIELD_DATA_IDX: 
                    return "Data Idx";
                case FIELD_AUTO_RESIZE: 
                    return "Auto Resize";
                case FIELD_AUTO_RESIZE_IDX: 
                    return "Auto Resize Idx";
                case FIELD_AUTO_RESIZE_VAL: 
                    return "Auto Resize Val";
            }

            return base.GetFieldName(field);
        }


        /// <summary>
        /// This function gets called once for each instance of a component you have. Scale is used 
        /// to scale the size of your UI. 
        /// </summary>
        public override void Draw(Texture2D interfaceTex, Vector2 loc, float scale, UIComponent uiComponent, float alpha)
        {
            // Starts from the stored Loc Y. Auto resize may replace it, and DrawBox repeats the
            // same search so that the fill lines up with this frame.
            float locY = uiComponent.GetFloatData(FIELD_LOC_Y);

            if (uiComponent.GetBooleanData(FIELD_AUTO_RESIZE))
            {
                int autoResizeIdx = uiComponent.GetIntData(FIELD_AUTO_RESIZE_IDX);
                UIScreen screen = uiComponent.screen;

                if (screen != null)
                {
                    // -1 means no match yet, so only bottoms above -1 can replace it. Example:
                    // matching components ending at 120 and 150, with Auto Resize Val 10, give
                    // locY = 160.
                    float foundY = -1;

                    for (int i = 0; i < screen.uiComponent.Count; i++)
                    {
                        if (screen.uiComponent[i].GetSizingIdx() == autoResizeIdx)
                        {
                            float bottom = screen.uiComponent[i].GetBounds().Bottom;
                            if (bottom > foundY)
                                foundY = bottom;
                        }
                    }

                    // If no component matches, or the screen is null, the stored Loc Y stays in
                    // use.
                    if (foundY > -1)
                    {
                        locY = foundY + uiComponent.GetFloatData(FIELD_AUTO_RESIZE_VAL);
                    }
                }
            }

            // The frame covers the whole box. Layout units are multiplied by scale, offset by loc
            // and cut to whole pixels; the opacity is the Alpha field times the incoming alpha.
            UIRender.DrawRect(new Common.Rectangle((int)(loc.X + uiComponent.GetFloatData(FIELD_LOC_X) * scale), (int)(loc.Y + (locY) * scale), (int)((uiComponent.GetFloatData(FIELD_WIDTH)) * scale), (int)((uiComponent.GetFloatData(FIELD_HEIGHT)) * scale)), uiComponent.GetFloatData(FIELD_ALPHA) * alpha, uiComponent.GetIntData(FIELD_TYPE), uiComponent.GetFloatData(FIELD_BRITE), scale, interfaceTex);

            // These zero defaults leave the bar empty when no usable bar data exists.
            float prog = 0;
            float pProg = 0;
            float deProg = 0;
            Color deProgColor = new Color();

            ProjectMage.player.menu.LevelBase level = uiComponent.screen.level;
            int idx = uiComponent.GetIntData(FIELD_DATA_IDX);

            // Needs a bar list, an index inside it, and a max above 0.0001 so the divisions cannot
            // divide by zero. Otherwise every fraction stays 0. Example: prog 30 with max 120
            // gives 0.25.
            if (level.bars != null && level.bars.Count > idx && level.bars[idx].max > 0.0001f)
            {
                prog = level.bars[idx].prog / level.bars[idx].max;
                pProg = level.bars[idx].pProg / level.bars[idx].max;
                deProg = (level.bars[idx].deProg) / level.bars[idx].max;
                deProgColor = level.bars[idx].deProgColor;
            }

            DrawBox(interfaceTex, loc, scale, uiComponent, prog, pProg, deProg, deProgColor, alpha);
        }

        /// <summary>
        /// Always used for proper mouseOver manipulations to detect collisions, if your UI is not properly sized and scaled
        /// your mouseOvers won't work properly
        /// </summary>
        /// <param name="uiComponent"></param>
        /// <returns></returns>
        public override Rectangle GetBounds(UIComponent uiComponent)
        {
            // Pads the stored rectangle by 8 units on every side for mouse hit testing, with no
            // scale applied. A 200x20 box at (10,50) becomes 216x36 at (2,42).
            int addSize = 8;
            return new Rectangle((int)uiComponent.GetFloatData(FIELD_LOC_X) - addSize, (int)uiComponent.GetFloatData(FIELD_LOC_Y) - addSize, (int)uiComponent.GetFloatData(FIELD_WIDTH) + addSize * 2, (int)uiComponent.GetFloatData(FIELD_HEIGHT) + addSize * 2);
        }

        /// <summary>
        /// Enables resizing by defining a rectangle that exists within the bounds of this component
        /// </summary>
        /// <returns></returns>
        public override bool CanResize()
        {
            return true;
        }

        /// <summary>
        /// This is required if you plan to resize your object with mouseovers, otherwise it is optional.
        /// </summary>
        /// <param name="uiComponent"></param>
        /// <returns></returns>
        public override Rectangle GetRect(UIComponent uiComponent)
        {
            // The unpadded rectangle from the stored fields, cut to ints; GetBounds adds the
            // 8-unit margin to this same area.
            return new Rectangle((int)uiComponent.GetFloatData(FIELD_LOC_X), (int)uiComponent.GetFloatData(FIELD_LOC_Y), (int)uiComponent.GetFloatData(FIELD_WIDTH), (int)uiComponent.GetFloatData(FIELD_HEIGHT));
        }

        public override void SetRect(UIComponent uIComponent, Common.Rectangle rect)
        {
            // Writes through GetFieldIdx because FIELD_* values are IDs, not positions in field.
            // The integer rect values are stored back as floats.
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_LOC_X)].fData = rect.X;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_LOC_Y)].fData = rect.Y;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_WIDTH)].fData = rect.Width;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_HEIGHT)].fData = rect.Height;
        }

        /// <summary>
        /// Function to draw the progress box. This is helpful as each box type could have different values
        /// for progress and pProg depending on how you want it to function. Just fill in what your prog and pProg vars mean.
        /// </summary>
        /// <param name="interfaceTex"></param>
        /// <param name="loc"></param>
        /// <param name="scale"></param>
        /// <param name="uiComponent"></param>
        /// <param name="prog"></param>
        /// <param name="pProg"></param>
        private void DrawBox(Texture2D interfaceTex, Common.Vector2 loc, float scale, UIComponent uiComponent, float prog, float pProg, float deProg, Color deProgColor, float alpha)
        {
            // Same auto-resize search as in Draw. The two copies must stay alike, or the fill will
            // drift away from the frame.
            float locY = uiComponent.GetFloatData(FIELD_LOC_Y);

            if (uiComponent.GetBooleanData(FIELD_AUTO_RESIZE))
            {
                int autoResizeIdx = uiComponent.GetIntData(FIELD_AUTO_RESIZE_IDX);
                UIScreen screen = uiComponent.screen;

                if (screen != null)
                {
                    float foundY = -1;

                    for (int i = 0; i < screen.uiComponent.Count; i++)
                    {
                        if (screen.uiComponent[i].GetSizingIdx() == autoResizeIdx)
                        {
                            float bottom = screen.uiComponent[i].GetBounds().Bottom;
                            if (bottom > foundY)
                                foundY = bottom;
                        }
                    }

                    if (foundY > -1)
                    {
                        locY = foundY + uiComponent.GetFloatData(FIELD_AUTO_RESIZE_VAL);
                    }
                }
            }

            // boxMin and boxMax are the scaled corners of the whole box in screen space, at the
            // possibly auto-resized Y.
            Vector2 boxMin = loc + new Vector2(uiComponent.GetFloatData(FIELD_LOC_X) * scale, (locY) * scale);
            Vector2 boxMax = boxMin + new Vector2((uiComponent.GetFloatData(FIELD_WIDTH)) * scale, (uiComponent.GetFloatData(FIELD_HEIGHT)) * scale);

            // Insets the fill inside the frame by 6 units on the left, right and bottom and 4
            // units on top, all times scale. Example: width 200 at scale 1 leaves 188 px of fill
            // width.
            int pad = 6;
            
            boxMin += new Vector2(pad, 4) * scale;
            boxMax -= new Vector2(pad, pad) * scale;

            // There are three color sets. b* is the back bar when pProg exceeds prog, i* is the
            // bar behind when pProg is below prog, and R/G/B/A is the main fill and the rounded
            // end. All start as opaque white, and any Progress Type without a case keeps them.
            float bR = 1;
            float bG = 1;
            float bB = 1;
            float bA = 1;

            float iR = 1;
            float iG = 1;
            float iB = 1;
            float iA = 1;

            float R = 1;
            float G = 1;
            float B = 1;
            float A = 1;

            // Clamps prog and pProg to 0..1 so the fill never leaves the box. deProg is not
            // clamped here.
            if (prog > 1)
                prog = 1;
            if (prog < 0)
                prog = 0;

            if (pProg > 1)
                pProg = 1;
            if (pProg < 0)
                pProg = 0;

            int progType = uiComponent.GetIntData(FIELD_PROGRESS_TYPE);

            // Progress Type picks the palette. Types 0 and 1 set fixed main colors, remove blue
            // from the back bar and make i* 0.1 brighter per channel than the main color; type 1
            // also makes the back bar 0.25 opaque.
            switch (progType)
            {
                case 0:
                    G = 0.3f;
                    B = 0.2f;
                    bB = 0;
                    iR = R + 0.1f;
                    iG = G + 0.1f;
                    iB = B + 0.1f;
                    iA = A;
                    break;
                case 1:
                    R = 0.25f;
                    B = 0.5f;
                    bB = 0;
                    bA = 0.25f;
                    iR = R + 0.1f;
                    iG = G + 0.1f;
                    iB = B + 0.1f;
                    iA = A;
                    break;
                // Sets R and G to 0.5 and leaves B at 1. If a character is selected and its
                // equipped weapon carries AFFIXED_FIRE, the color becomes 1, 0.5, 0.3.
                case 2:
                    R = 0.5f;
                    G = 0.5f;

                    ProjectMage.player.menu.LevelBase levelEx = uiComponent.screen.level;

                    if (levelEx.player.charIdx > -1)
                    {
                        ProjectMage.player.Player owner = levelEx.player;
                        LootHero.loot.LootDef weapon = owner.equipment.GetLoot(owner.equipment.GetWeaponSlotIdx());

                        if (weapon != null)
                        {
                            if (weapon.flags.Contains(LootHero.loot.LootFlags.AFFIXED_FIRE))
                            {
                                R = 1;
                                G = 0.5f;
                                B = 0.3f;
                            }
                        }
                    }
                    break;
                // Stays at 0.5 grey while the bar fills, and white once prog reaches 1.
                case 4:
                    if (prog < 1)
                    {
                        R = 0.5f;
                        G = 0.5f;
                        B = 0.5f;
                    }
                    break;
                // Uses 0.5, 1, 0.5 while the bar fills, and white when it is full.
                case 6:
                    R = 0.5f;
                    G = 1;
                    B = 0.5f;

                    if (prog >= 1)
                    {
                        R = 1;
                        G = 1;
                        B = 1;
                    }
                    break;
                // Takes the color from the buff whose index the level holds. The level must be a
                // LevelDebuff for the cast to succeed. The back bar uses half of each main
                // channel, and its alpha stays 1.
                case 5: // Buff
                    ProjectMage.player.menu.LevelBase level = uiComponent.screen.level;
                    if (level.player.charIdx > -1)
                    {
                        LevelDebuff levelDebuff = (LevelDebuff)level;
                        Vector4 col = level.player.GetCharacter().buffs.buff[levelDebuff.buffIdx].GetBarColor();
                        R = col.X;
                        G = col.Y;
                        B = col.Z;
                        A = col.W;

                        bR = R * 0.5f;
                        bG = G * 0.5f;
                        bB = B * 0.5f;
                    }
                    break;
            }

            Vector2 progMin = boxMin;
            Vector2 progMax = boxMax;

            // When pProg is below prog, the i* bar runs out to prog and the main color covers only
            // up to pProg. Example: with 188 px, prog 0.5 and pProg 0.25 give a 94-px bar behind a
            // 47-px one. progMax follows the main color's edge so the rounded end sits on it.
            if (pProg < prog)
            {
                Common.SpriteTools.sprite.Draw(interfaceTex, new Rectangle((int)(boxMin.X), (int)boxMin.Y, (int)((boxMax.X - boxMin.X) * prog), (int)(boxMax.Y - boxMin.Y)), new Rectangle(130, 2, 28, 28), new Common.Color(iR, iG, iB, iA * alpha));
                Common.SpriteTools.sprite.Draw(interfaceTex, new Rectangle((int)(boxMin.X), (int)boxMin.Y, (int)((boxMax.X - boxMin.X) * pProg), (int)(boxMax.Y - boxMin.Y)), new Rectangle(130, 2, 28, 28), new Common.Color(R, G, B, A * alpha));
                progMax.X = boxMin.X + (boxMax.X - boxMin.X) * pProg;
            }
            else if (pProg == prog)
            {
                // Equal fractions draw a single main-color bar.
                Common.SpriteTools.sprite.Draw(interfaceTex, new Rectangle((int)boxMin.X, (int)boxMin.Y, (int)((boxMax.X - boxMin.X) * prog), (int)(boxMax.Y - boxMin.Y)), new Rectangle(130, 2, 28, 28), new Common.Color(R, G, B, A * alpha));
                progMax.X = boxMin.X + (boxMax.X - boxMin.X) * prog;
            }
            else
            {
                // When pProg is above prog, the b* back bar runs out to pProg and the main color
                // goes on top out to prog.
                Common.SpriteTools.sprite.Draw(interfaceTex, new Rectangle((int)(boxMin.X), (int)boxMin.Y, (int)((boxMax.X - boxMin.X) * pProg), (int)(boxMax.Y - boxMin.Y)), new Rectangle(130, 2, 28, 28), new Common.Color(bR, bG, bB, bA * alpha));
                Common.SpriteTools.sprite.Draw(interfaceTex, new Rectangle((int)(boxMin.X), (int)boxMin.Y, (int)((boxMax.X - boxMin.X) * prog), (int)(boxMax.Y - boxMin.Y)), new Rectangle(130, 2, 28, 28), new Common.Color(R, G, B, A * alpha));

                progMax.X = boxMin.X + (boxMax.X - boxMin.X) * prog;
            }

            // Draw delayed progress
            if (deProg > 0)
            {
                // Rebuilds the same inset box so the delayed segment is measured from the full
                // fill width.
                boxMin = loc + new Vector2(uiComponent.GetFloatData(FIELD_LOC_X) * scale, (locY) * scale);
                boxMax = boxMin + new Vector2((uiComponent.GetFloatData(FIELD_WIDTH)) * scale, (uiComponent.GetFloatData(FIELD_HEIGHT)) * scale);
                boxMin += new Vector2(pad, 4) * scale;
                boxMax -= new Vector2(pad, pad) * scale;

                // The delayed segment grows leftward from the right edge; deProg 0.2 of 188 px
                // covers the last 37.6 px. deProgColor has byte channels, so alpha is applied by
                // multiplying A and casting back to byte.
                float reverseLeft = deProg * (boxMax.X - boxMin.X);

                boxMin.X = boxMax.X - reverseLeft;

                Common.SpriteTools.sprite.Draw(interfaceTex, new Rectangle((int)(boxMin.X), (int)boxMin.Y, (int)((boxMax.X - boxMin.X) * 1), (int)(boxMax.Y - boxMin.Y)), new Rectangle(130, 2, 28, 28), new Common.Color(deProgColor.R, deProgColor.G, deProgColor.B, (byte)(deProgColor.A * alpha)));
            }

            // Draw Rounded Corners
            Common.SpriteTools.sprite.Draw(interfaceTex, (progMin + progMax) / 2, new Rectangle(160, 0, 192, 192), new Common.Color(R, G, B, A * alpha), 0, new Vector2(96, 96), new Vector2((progMax.X - progMin.X) * 0.009f, (progMax.Y - progMin.Y) * 0.011f), SpriteEffects.None, 0);

            // Draws a second rounded overlay over the delayed segment, using the boxMin moved
            // above. Both overlays center the 192x192 atlas region (origin 96,96) on their segment
            // and scale it by width*0.009 and height*0.011.
            if (deProg > 0)
            {
                Common.SpriteTools.sprite.Draw(interfaceTex, (boxMin + boxMax) / 2, new Rectangle(160, 0, 192, 192), new Common.Color(deProgColor.R, deProgColor.G, deProgColor.B, (byte)(deProgColor.A * alpha)), 0, new Vector2(96, 96), new Vector2((boxMax.X - boxMin.X) * 0.009f, (boxMax.Y - boxMin.Y) * 0.011f), SpriteEffects.None, 0);
            }
        }
    }
}
