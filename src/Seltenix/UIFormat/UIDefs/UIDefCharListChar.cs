/*
 * Defines a selectable, resizable UI component that draws one slot of a character list. The slot
 * has a left box of a configurable character width, a right box filling the remaining width, and a
 * highlight over both when the component is active. If the matching player save exists, that save
 * is drawn inside the left box. GetRect, SetRect and GetBounds all read or write the same four
 * location and size fields, so resizing through SetRect directly changes what Draw paints. Draw
 * briefly overrides one shared scroll depth entry and restores it once the save has been drawn.
 */
namespace Seltenix.UIFormat.UIDefs
{
    public class UIDefCharListChar : UIDefBase
    {
        public UIDefCharListChar()
            : base()
        {
            name = "Charlist Char";
        }

        /// <summary>
        /// Field ids are keys for GetFloatData and GetIntData, not list positions. GetUIDefFields
        /// declares them in a different order, and SetRect resolves each id through GetFieldIdx.
        /// </summary>
        public const int FIELD_LOC_X = 0;
        public const int FIELD_LOC_Y = 1;
        public const int FIELD_WIDTH = 2;
        public const int FIELD_HEIGHT = 3;
        public const int FIELD_TYPE = 4;
        public const int FIELD_BRITE = 5;
        public const int FIELD_ALPHA = 6;
        public const int FIELD_SEL_BOX = 7;
        public const int FIELD_SEL_ALPHA = 8;
        public const int FIELD_CHAR_WIDTH = 9;

        public override bool GetCanSel(UIComponent uiComponent)
        {
            return true;
        }


        /// <summary>
        /// Declares the fields a component of this kind carries and how the editor should type
        /// them. The list order does not match the id values, so fields must always be looked up by
        /// id.
        /// </summary>
        public override System.Collections.Generic.List<UIDefField> GetUIDefFields()
        {
            return new System.Collections.Generic.List<UIDefField>()
                { new UIDefField(FIELD_TYPE, UIDefField.TYPE_BOX_TYPE), new UIDefField(FIELD_BRITE, UIDefField.TYPE_FLOAT),
                new UIDefField(FIELD_ALPHA, UIDefField.TYPE_FLOAT), new UIDefField(FIELD_LOC_X, UIDefField.TYPE_FLOAT),
                new UIDefField(FIELD_LOC_Y, UIDefField.TYPE_FLOAT),
                new UIDefField(FIELD_WIDTH, UIDefField.TYPE_FLOAT), new UIDefField(FIELD_HEIGHT, UIDefField.TYPE_FLOAT),
                new UIDefField(FIELD_SEL_BOX, UIDefField.TYPE_BOX_TYPE), new UIDefField(FIELD_SEL_ALPHA, UIDefField.TYPE_FLOAT),
                new UIDefField(FIELD_CHAR_WIDTH, UIDefField.TYPE_FLOAT) };
        }

        public override string GetFieldName(int field)
        {
            switch (field)
            {
                case (FIELD_ALPHA):
                    return "Alpha";
                case (FIELD_BRITE):
                    return "Brite";
                case (FIELD_TYPE):
                    return "Box Type";
                case (FIELD_LOC_X):
                    return "Loc X";
                case (FIELD_LOC_Y):
                    return "Loc Y";
                case (FIELD_WIDTH):
                    return "Width";
                case (FIELD_HEIGHT):
                    return "Height";
                case (FIELD_SEL_ALPHA):
                    return "Sel Alpha";
                case (FIELD_SEL_BOX):
                    return "Sel Box";
                case (FIELD_CHAR_WIDTH):
                    return "Char Width";
                default:
                    return base.GetFieldName(field);
            }
        }

        /// <summary>
        /// Editor bounds are the GetRect rectangle grown by 8 unscaled units on every side. For
        /// example, location (100, 50) with size 200×300 gives (92, 42, 216, 316).
        /// </summary>
        public override Common.Rectangle GetBounds(UIComponent uiComponent)
        {
            int reposition = 8;
            float y = uiComponent.GetFloatData(FIELD_LOC_Y);
            float height = uiComponent.GetFloatData(FIELD_HEIGHT);
            return new Common.Rectangle((int)uiComponent.GetFloatData(FIELD_LOC_X) - reposition,
                (int)uiComponent.GetFloatData(FIELD_LOC_Y) - reposition,
                (int)uiComponent.GetFloatData(FIELD_WIDTH) + reposition * 2,
                (int)height + reposition * 2);
        }

        public override bool CanResize()
        {
            return true;
        }


        public override void Draw(Common.Texture2D interfaceTex, Common.Vector2 loc, float scale, UIComponent uiComponent, float alpha)
        {
            // Layout fields are scaled and offset by loc. The drawing order is: left box, right
            // box, optional selection box, the save's character, and finally hover registration.
            float y = loc.Y + uiComponent.GetFloatData(FIELD_LOC_Y) * scale;
            float x = loc.X + uiComponent.GetFloatData(FIELD_LOC_X) * scale;
            float height = uiComponent.GetFloatData(FIELD_HEIGHT) * scale;
            float width = uiComponent.GetFloatData(FIELD_WIDTH) * scale;
            float charWidth = uiComponent.GetFloatData(FIELD_CHAR_WIDTH) * scale;

            UIRender.DrawRect(new Common.Rectangle((int)x, (int)y, (int)charWidth, (int)height),
                uiComponent.GetFloatData(FIELD_ALPHA) * alpha, uiComponent.GetIntData(FIELD_TYPE), uiComponent.GetFloatData(FIELD_BRITE), scale, interfaceTex);

            // The right box starts where the left box ends. With width 300 and charWidth 100 it
            // covers x+100 to x+300.
            UIRender.DrawRect(new Common.Rectangle((int)(x + charWidth), (int)y, (int)(width - charWidth), (int)height),
                uiComponent.GetFloatData(FIELD_ALPHA) * alpha, uiComponent.GetIntData(FIELD_TYPE), uiComponent.GetFloatData(FIELD_BRITE), scale, interfaceTex);

            bool active = false;

            ProjectMage.player.menu.LevelBase level = uiComponent.screen.level;
            if (level.IsActiveComponent(uiComponent))
            {
                active = true;
            }

            if (active)
            {
                // The selection overlay spans both boxes and uses FIELD_BRITE for its brightness.
                UIRender.DrawRect(new Common.Rectangle((int)x, (int)y, (int)width, (int)height), uiComponent.GetFloatData(FIELD_SEL_ALPHA) * alpha,
                    uiComponent.GetIntData(FIELD_SEL_BOX), uiComponent.GetFloatData(FIELD_BRITE), scale, interfaceTex);
            }

            ProjectMage.player.Player player = level.player;
            // Finds which entry of selComponentIdx refers to this component by name. If several
            // match, the last one wins; if none match, charIdx stays 0 and the first save is used.
            int charIdx = 0;
            for (int a = 0; a < level.selComponentIdx.Count; a++)
            {
                if (level.selComponentIdx[a] == level.GetComponentIdx(uiComponent.name))
                {
                    charIdx = a;
                }
            }

            // Only an existing save is drawn. charIdx indexes playerSave directly, so it has to
            // fall inside that list.
            if (player.playerSaveList.playerSave[charIdx].exists)
            {
                // Saves the shared CHARACTER_CREATE depth before overwriting it with a value
                // proportional to slot height. For example, height 200 gives 200 × 0.005 = 1.
                float oldCannedDepth = Common.ScrollManager.cannedDepth[(int)Common.ScrollManager.CANNED_SCROLLS.CHARACTER_CREATE];
                float dm = 0.005f;
                Common.Vector2 resolution = new Common.Vector2(ProjectMage.Game1.Instance.GraphicsDevice.Viewport.Width,
                    ProjectMage.Game1.Instance.GraphicsDevice.Viewport.Height);
                // Skirt and cloth projections are set to the current viewport size before the save
                // draws.
                Cyrira.character.draw.CharPhysicsSetSkirtDraw.SetProjection(resolution);
                Cyrira.character.draw.CharPhysicsSetClothDraw.SetProjection(resolution);
                Common.ScrollManager.cannedDepth[(int)Common.ScrollManager.CANNED_SCROLLS.CHARACTER_CREATE] = height * dm;
                // The anchor is the horizontal centre of the left box at 96% of the slot height.
                // With x 0, y 0, charWidth 100 and height 200 it is (50, 192).
                player.playerSaveList.playerSave[charIdx].Draw(new Common.Vector2(x + charWidth * 0.5f, y + height * 0.96f)
                    , height * dm);
                // Restoring the saved depth keeps this slot's value from leaking into later draws
                // that use the same entry.
                Common.ScrollManager.cannedDepth[(int)Common.ScrollManager.CANNED_SCROLLS.CHARACTER_CREATE] = oldCannedDepth;
            }

            // Registers the whole scaled slot for mouse hover. It passes -1 in the positions where
            // the crafting list passes a column and a row.
            uiComponent.screen.level.CheckMouseHover(uiComponent, new Common.Vector2(x, y), width, height, -1, -1, -1);
        }

        /// <summary>
        /// Returns the unscaled layout rectangle. SetRect writes the same four fields back, so the
        /// two round-trip apart from int truncation.
        /// </summary>
        public override Common.Rectangle GetRect(UIComponent uiComponent)
        {
            return new Common.Rectangle((int)uiComponent.GetFloatData(FIELD_LOC_X),
                (int)uiComponent.GetFloatData(FIELD_LOC_Y), (int)uiComponent.GetFloatData(FIELD_WIDTH),
                (int)uiComponent.GetFloatData(FIELD_HEIGHT));
        }

        /// <summary>
        /// Writes the rectangle into the stored field entries, resolving each id to its index in
        /// uIComponent.field.
        /// </summary>
        public override void SetRect(UIComponent uIComponent, Common.Rectangle rect)
        {
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_LOC_X)].fData = rect.X;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_LOC_Y)].fData = rect.Y;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_WIDTH)].fData = rect.Width;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_HEIGHT)].fData = rect.Height;
        }
    }
}
