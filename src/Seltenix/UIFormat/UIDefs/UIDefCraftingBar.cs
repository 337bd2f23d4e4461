/*
 * Draws a row or column of cells showing materials for whatever is selected in a companion list on
 * the same screen. Draw scans the screen for an item list, a crafting list and an upgrade list.
 * The item list takes priority over the crafting list, and the crafting list over the upgrade
 * list; the mode found first decides what each cell shows. All selection state comes from the
 * level that owns the screen: selX, selY, lastItemSelX/Y, lootItem and invItem. Those lists must
 * therefore be filled before drawing. In vertical mode each cell also gets a side panel with two
 * text lines taken from the level's blockText.
 */
using LootHero.loot;
using Seltenix.UIFormat;

namespace Seltenix.UIFormat.UIDefs
{
    //color
    //alpha
    //cells
    //x,y start
    //cell width, height

    public class UIDefCraftingBar : UIDefBase
    {
        public UIDefCraftingBar()
            : base()
        {
            name = "Crafting Bar";
        }

        /// <summary>
        /// Field ids are keys into the component's data, separate from the order GetUIDefFields
        /// lists them in. FIELD_WIDTH and FIELD_HEIGHT give the size of a single cell, not of the
        /// whole bar.
        /// </summary>
        public const int FIELD_LOC_X = 0;
        public const int FIELD_LOC_Y = 1;
        public const int FIELD_WIDTH = 2;
        public const int FIELD_HEIGHT = 3;
        public const int FIELD_BOX_TYPE = 4;
        public const int FIELD_BRITE = 5;
        public const int FIELD_ALPHA = 6;
        public const int FIELD_ITEMS = 7;
        public const int FIELD_BOX_ALPHA = 8;
        public const int FIELD_SEL_ALPHA = 9;
        public const int FIELD_SEL_BOX = 10;
        public const int FIELD_VERTICAL = 11;
        public const int FIELD_VERT_WIDTH = 12;
        public const int FIELD_DATA_IDX = 13;

        /// <summary>
        /// Declares the editor fields. FIELD_DATA_IDX selects which blockText entry feeds the
        /// vertical panels' text.
        /// </summary>
        public override System.Collections.Generic.List<UIDefField> GetUIDefFields()
        {
            return new System.Collections.Generic.List<UIDefField>()
                { new UIDefField(FIELD_BOX_TYPE, UIDefField.TYPE_BOX_TYPE),
                    new UIDefField(FIELD_DATA_IDX,UIDefField.TYPE_INT),
                    new UIDefField(FIELD_SEL_BOX, UIDefField.TYPE_BOX_TYPE),
                    new UIDefField(FIELD_BRITE, UIDefField.TYPE_FLOAT),
                    new UIDefField(FIELD_ALPHA, UIDefField.TYPE_FLOAT),
                    new UIDefField(FIELD_BOX_ALPHA, UIDefField.TYPE_FLOAT), new UIDefField(FIELD_SEL_ALPHA, UIDefField.TYPE_FLOAT),
                    new UIDefField(FIELD_LOC_X, UIDefField.TYPE_FLOAT),
                    new UIDefField(FIELD_LOC_Y, UIDefField.TYPE_FLOAT),
                    new UIDefField(FIELD_WIDTH, UIDefField.TYPE_FLOAT),
                    new UIDefField(FIELD_HEIGHT, UIDefField.TYPE_FLOAT),
                    new UIDefField(FIELD_ITEMS, UIDefField.TYPE_INT), new UIDefField(FIELD_VERTICAL, UIDefField.TYPE_BOOLEAN),
                    new UIDefField(FIELD_VERT_WIDTH, UIDefField.TYPE_FLOAT)
                };
        }

        public override string GetFieldName(int field)
        {
            switch (field)
            {
                case (FIELD_VERT_WIDTH):
                    return "Vert Width";
                case (FIELD_SEL_BOX):
                    return "Sel Box";
                case (FIELD_BOX_ALPHA):
                    return "Box Alpha";
                case (FIELD_SEL_ALPHA):
                    return "Sel Alpha";
                case (FIELD_ALPHA):
                    return "Alpha";
                case (FIELD_BRITE):
                    return "Brite";
                case (FIELD_BOX_TYPE):
                    return "Type";
                case (FIELD_LOC_X):
                    return "Loc X";
                case (FIELD_LOC_Y):
                    return "Loc Y";
                case (FIELD_WIDTH):
                    return "Cell Width";
                case (FIELD_HEIGHT):
                    return "Cell Height";
                case (FIELD_ITEMS):
                    return "Items";
                case (FIELD_VERTICAL):
                    return "Vertical";
                case (FIELD_DATA_IDX):
                    return "Data Idx";
                default:
                    return base.GetFieldName(field);
            }
        }

        public override bool GetCanSel(UIComponent uiComponent)
        {
            return true;
        }

        /// <summary>
        /// The horizontal selection limit is the cell count, so selX ranges over the bar's cells.
        /// </summary>
        public override int GetSelXMax(UIComponent uiComponent)
        {
            return uiComponent.GetIntData(FIELD_ITEMS);
        }


        public override void Draw(Common.Texture2D interfaceTex, Common.Vector2 loc, float scale, UIComponent uiComponent, float alpha)
        {
            // Each cell's origin is loc + pos·scale plus a·cell size along one axis only. For
            // example, cell 2 of a horizontal bar with cell width 64 at scale 1 starts 128 units
            // right of pos.
            int colls = uiComponent.GetIntData(FIELD_ITEMS);
            Common.Vector2 pos = new Common.Vector2(uiComponent.GetFloatData(FIELD_LOC_X), uiComponent.GetFloatData(FIELD_LOC_Y));
            Common.Vector2 len = new Common.Vector2(uiComponent.GetFloatData(FIELD_WIDTH), uiComponent.GetFloatData(FIELD_HEIGHT));

            float brite = uiComponent.GetFloatData(FIELD_BRITE);
            float itemAlpha = uiComponent.GetFloatData(FIELD_ALPHA);
            float vertWidth = uiComponent.GetFloatData(FIELD_VERT_WIDTH);
            bool vertical = uiComponent.GetBooleanData(FIELD_VERTICAL);

            // horiz and vert act as 1/0 multipliers. Horizontal bars step along X, and vertical
            // bars step along Y by the cell height.
            float horiz = 1f;
            float vert = 0;
            if (vertical == true)
            {
                horiz = 0f;
                vert = 1f;
            }
            ProjectMage.player.menu.LevelBase level = uiComponent.screen.level;

            int selX = 0;

            // Only the active component shows a highlighted cell. The value -1 matches no cell
            // index, so an inactive bar highlights nothing.
            if (level.IsActiveComponent(uiComponent))
            {
                selX = level.selX;
            }
            else
            {
                selX = -1;
            }

            int craftIdx = -1;
            int invUpgradeIdx = -1;
            int vertIdx = -1;

            // Locates companion lists by type. If several components share a type, the last one in
            // the list wins.
            for (int a = 0; a < level.screen.uiComponent.Count; a++)
            {
                if (level.screen.uiComponent[a].type == UIDefCatalog.TYPE_CRAFTING_LIST)
                {
                    craftIdx = a;
                }
                else if (level.screen.uiComponent[a].type == UIDefCatalog.TYPE_UPGRADE_LIST)
                {
                    invUpgradeIdx = a;
                }
                else if (level.screen.uiComponent[a].type == UIDefCatalog.TYPE_ITEM_LIST)
                {
                    vertIdx = a;
                }
            }

            for (int a = 0; a < colls; a++)
            {
                if (vertical == true)
                {
                    // The side panel is vertWidth wide and starts one cell width right of pos, at
                    // the cell's row. It is drawn at 0.8 brightness. A diamond strip then covers
                    // its lower half at half the box alpha.
                    UIRender.DrawRect(new Common.Rectangle((int)(loc.X + pos.X * scale + len.X * scale), (int)(loc.Y + pos.Y * scale + len.Y * scale * a * vert), (int)((vertWidth)  * scale), (int)(len.Y * scale)),
                        alpha * itemAlpha * uiComponent.GetFloatData(FIELD_BOX_ALPHA), uiComponent.GetIntData(FIELD_BOX_TYPE), brite * 0.8f, scale, interfaceTex);
                    UIRender.DrawRect(new Common.Rectangle((int)(loc.X + pos.X * scale + len.X * scale),
                        (int)(loc.Y + pos.Y * scale + len.Y * scale * a * vert + len.Y * 0.5f * scale),
                        (int)(vertWidth * scale),
                        (int)(len.Y * scale * 0.5f)),
                        alpha * itemAlpha * uiComponent.GetFloatData(FIELD_BOX_ALPHA) * 0.5f, 
                        UIRender.BOX_DIAMONDS, brite, scale, interfaceTex);
                }
                // The cell background is drawn for every cell, whether or not that cell ends up
                // showing a material.
                UIRender.DrawRect(new Common.Rectangle((int)(loc.X + pos.X * scale + len.X * scale * a * horiz), (int)(loc.Y + pos.Y * scale + len.Y * scale * a * vert), (int)(len.X * scale), (int)(len.Y * scale)), alpha * itemAlpha * uiComponent.GetFloatData(FIELD_BOX_ALPHA),
                    uiComponent.GetIntData(FIELD_BOX_TYPE),
                    brite, scale, interfaceTex);
                // The selection overlay uses the same rectangle as the background, but with its
                // own box type and alpha.
                if (a == selX)
                {
                    UIRender.DrawRect(new Common.Rectangle((int)(loc.X + pos.X * scale + len.X * scale * a * horiz), (int)(loc.Y + pos.Y * scale + len.Y * scale * a * vert), (int)(len.X * scale), (int)(len.Y * scale)), alpha * itemAlpha * uiComponent.GetFloatData(FIELD_SEL_ALPHA),
                        uiComponent.GetIntData(FIELD_SEL_BOX),
                        brite, scale, interfaceTex);
                }

                //center
                Common.Vector2 center = new Common.Vector2(loc.X + pos.X * scale + len.X * scale * a * horiz, loc.Y + pos.Y * scale + len.Y * scale * a * vert) +
                    new Common.Vector2(len.X * scale * 0.5f, len.Y * scale * 0.5f);

                // yDiff scales with the smaller cell side and is passed to DrawLootDef. For
                // example, a 64×80 cell at scale 1 gives 64 × 0.008 = 0.512.
                float yDiff = System.Math.Min(len.X, len.Y) * scale * 0.008f;
                if (vertical == true)
                {
                    // blockText[dataIdx] holds two strings per cell. Entry a*2 is drawn above the
                    // centre and entry a*2+1 below it, both 56 units right of centre. The length
                    // check requires both entries to exist before either one is drawn.
                    int dataIdx = uiComponent.GetIntData(FIELD_DATA_IDX);
                    // The text wraps at the panel width minus the cell width plus 64. For example,
                    // vertWidth 300 and cell width 64 give 300 at scale 1.
                    float maxWidth = (vertWidth - len.X + 64f) * scale;
                    if (uiComponent.screen.level.blockText.Count > dataIdx)
                    {
                        if (uiComponent.screen.level.blockText[dataIdx] != null)
                        {
                            if (uiComponent.screen.level.blockText[dataIdx].Length > a * 2 + 1)
                            {
                                if (uiComponent.screen.level.blockText[dataIdx][a * 2] != null)
                                {
                                    Seltenix.hud.Text.DrawText(uiComponent.screen.level.blockText[dataIdx][a * 2],
                                    center + new Common.Vector2(48 + 8, -18) * scale, new Common.Color(1f, 1f, 1f, alpha), 0.6f * scale, 0,
                                    maxWidth, false, false);
                                }
                                if (uiComponent.screen.level.blockText[dataIdx][a * 2 + 1] != null)
                                {
                                    Seltenix.hud.Text.DrawText(uiComponent.screen.level.blockText[dataIdx][a * 2 + 1],
                                    center + new Common.Vector2(48 + 8, 20) * scale, new Common.Color(1f, 1f, 1f, alpha), 0.6f * scale, 0,
                                    maxWidth, false, false);
                                }
                            }
                        }
                    }
                }

                if (vertIdx > -1)
                {
                    // Item-list mode uses a row-major index: selX + selY × the item list's column
                    // count. With 5 columns, selX 2 and selY 1 this is 7. A remembered lastItemSel
                    // position overrides the live selection when either of its coordinates is set.
                    int cols2 = level.screen.uiComponent[vertIdx].GetIntData(UIDefCraftingList.FIELD_COLUMNS);
                    int selected = level.selX + level.selY * cols2;
                    if (level.lastItemSelX > -1 || level.lastItemSelY > -1)
                    {
                        selected = level.lastItemSelX + level.lastItemSelY * cols2;
                    }
                    if (selected < level.invItem.Count)
                    {
                        if (level.invItem[selected] > -1)
                        {
                            // Every cell shows the first lootItem entry. The two counts come from
                            // the player's stock of that entry and from LevelEnhance.GetMatCount
                            // for the selected item's upgrade.
                            if (level.lootItem.Count > 0)
                            {
                                int matHave = ProjectMage.player.menu.levels.LevelEnhance.GetMatCount(level.player.equipment.invItem[level.invItem[selected]].upgrade);
                                int lootIdx = level.lootItem[0];
                                if (lootIdx > -1)
                                {
                                    LootDef lootDef = LootCatalog.lootDef[lootIdx];
                                    int matCount = level.player.equipment.GetItemCount(lootIdx);
                                    // Vertical bars pass -1 for both counts, as the crafting
                                    // branch also does.
                                    if (vertical == true)
                                    {
                                        matCount = -1;
                                        matHave = -1;
                                    }

                                    UIRender.DrawLootDef(lootDef, matCount, matHave, center, brite, alpha, yDiff, true, level.screen.player);
                                }
                            }
                        }
                    }
                }
                else if (craftIdx > -1)
                {
                    // Crafting mode uses the same row-major index into lootItem to pick the
                    // recipe, and cell a shows material a of it. Only cells 0 to 2 are checked. A
                    // matLootIdx of -1 leaves a cell with just its background.
                    int cols2 = level.screen.uiComponent[craftIdx].GetIntData(UIDefCraftingList.FIELD_COLUMNS);
                    int selected = level.selX + level.selY * cols2;
                    if (selected > -1 && selected < level.lootItem.Count)
                    {

                        if (level.lootItem[selected] > -1)
                        {
                            LootDef lootDef = LootCatalog.lootDef[level.lootItem[selected]];
                            if (a < 3)
                            {
                                int matLootIdx = ProjectMage.player.menu.levels.LevelCrafting.GetMatLootIdx(lootDef, a);
                                if (matLootIdx > -1)
                                {
                                    // matCount is the amount the recipe requires, and playerCount
                                    // is what the player holds. Note that they are passed to
                                    // DrawLootDef in the reverse order from the item-list branch.
                                    int matCount = ProjectMage.player.menu.levels.LevelCrafting.GetMatLootCount(lootDef, a);
                                    int playerCount = level.player.equipment.GetItemCount(matLootIdx);

                                    if (vertical == true)
                                    {
                                        playerCount = -1;
                                        matCount = -1;
                                    }

                                    UIRender.DrawLootDef(LootCatalog.lootDef[matLootIdx], playerCount, matCount, center, brite, alpha, yDiff, true, null);
                                }
                            }
                        }
                    }
                }
                else if (invUpgradeIdx > -1)
                {
                    // Upgrade mode maps the selected slot through invItem to the player's
                    // PlayerItem, and cell a shows upgrade material a. Unlike the other two modes,
                    // vertical bars keep both counts here, and every cell index is checked rather
                    // than only the first three.
                    int cols2 = level.screen.uiComponent[invUpgradeIdx].GetIntData(UIDefCraftingList.FIELD_COLUMNS);
                    int selected = level.selX + level.selY * cols2;
                    if (selected > -1 && selected < level.invItem.Count)
                    {
                        ProjectMage.player.PlayerItem item = level.player.equipment.invItem[level.invItem[selected]];
                        int matLootIdx = ProjectMage.player.menu.levels.LevelUpgrades.GetMatLootIdx(item, a);
                        if (matLootIdx > -1)
                        {
                            int matCount = ProjectMage.player.menu.levels.LevelUpgrades.GetMatLootCount(item, a);
                            int playerCount = level.player.equipment.GetItemCount(matLootIdx);

                            UIRender.DrawLootDef(LootCatalog.lootDef[matLootIdx], playerCount, matCount, center, brite, alpha, yDiff, true, null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Bounds assume a horizontal layout: cell width × cell count plus an 8-unit margin per
        /// side. For example, 4 cells of 64 give a width of 272.
        /// </summary>
        public override Common.Rectangle GetBounds(UIComponent uiComponent)
        {
            int reposition = 8;
            int colls = uiComponent.GetIntData(FIELD_ITEMS);
            return new Common.Rectangle((int)uiComponent.GetFloatData(FIELD_LOC_X) - reposition,
                (int)uiComponent.GetFloatData(FIELD_LOC_Y) - reposition,
                (int)uiComponent.GetFloatData(FIELD_WIDTH) * colls + reposition * 2,
                (int)uiComponent.GetFloatData(FIELD_HEIGHT) + reposition * 2);
        }

        /// <summary>
        /// Resizing is off because the bar's size follows from its cell size and cell count; SetLoc
        /// only moves it.
        /// </summary>
        public override bool CanResize()
        {
            return false;
        }

        /// <summary>
        /// Moves the bar by writing the two location fields. The cell size fields are left
        /// untouched.
        /// </summary>
        public override void SetLoc(UIComponent uiComponent, Common.Vector2 loc)
        {
            uiComponent.field[uiComponent.GetFieldIdx(FIELD_LOC_X)].fData = loc.X;
            uiComponent.field[uiComponent.GetFieldIdx(FIELD_LOC_Y)].fData = loc.Y;
        }

        /// <summary>
        /// Returns the same horizontal extent as GetBounds, without the margin.
        /// </summary>
        public override Common.Rectangle GetRect(UIComponent uiComponent)
        {
            int colls = uiComponent.GetIntData(FIELD_ITEMS);
            return new Common.Rectangle((int)uiComponent.GetFloatData(FIELD_LOC_X), (int)uiComponent.GetFloatData(FIELD_LOC_Y),
                (int)uiComponent.GetFloatData(FIELD_WIDTH) * colls, (int)uiComponent.GetFloatData(FIELD_HEIGHT));
        }

    }
}
