/*
 * Lists the equipment that can be split into lower-level parts and starts the split flow.
 * CreateList keeps only items whose definition name is one of the gear_ up, phys, fire, cold,
 * poison, light or dark entries of levels 2 to 5, storing their inventory indices in invItem.
 * UpdateSelected shows the item's description one upgrade ahead and compares the player's stats
 * with and without that upgrade. It also fills a three-entry table: the item, the part matching
 * its rarity and a level-1 part of the same element. Accepting freezes this screen and passes the
 * selection to the confirm screen, which copies that table.
 */
using System;
using System.Collections.Generic;
using System.Text;


using LootHero;
using LootHero.loot;

using ProjectMage.character;
using ProjectMage.hud;
using ProjectMage.player.menu;
using ProjectMage.spell;

using Vec2 = Microsoft.Xna.Framework.Vector2;
using FMat = Seltenix.UIFormat;

namespace ProjectMage.player.menu.levels {

    public class LevelSplit : LevelBase {
        public const int DATA_IDX_LOOT_ORIG = 0;
        public const int DATA_IDX_LOOT_DEST = 1;

        public const int DATA_IDX_VALUES = 1;
        
        public const int DATA_IDX_ITEM_LIST = 2;
        public const int DATA_IDX_NOGO = 3;

        public int textBoxComponentIdx;
        public int itemListComponentIdx;

        public LevelSplit(string strScreen, Player player) {
            Init(strScreen, player);

            textBoxComponentIdx = GetComponentIdx("Description");
            itemListComponentIdx = GetComponentIdx("ItemList");
        }
        
        public override void Activate() {
            base.Activate();
        }

        public void CreateList() {
            page = 0;

            player.upgrades.Reset(true);
            SetPlayerValues(DATA_IDX_VALUES);
            UpdatePlayerValues(DATA_IDX_VALUES, true); // replace right value with item hovered over (or hovered stat if present)

            // ITEM LIST AREA
            lootItem = new List<int>();
            invItem = new List<int>();
            lootCount = new List<int>();
            invCount = new List<int>();

            while (blockText == null)
                blockText = new List<StringBuilder[]>();

            // Pads blockText so that slot DATA_IDX_NOGO (3) exists for the empty-list message.
            while (blockText.Count <= DATA_IDX_NOGO)
                blockText.Add(null);
            
            blockText[DATA_IDX_NOGO] = null;

            for (int i = 0; i < player.equipment.invItem.Count; ++i) {
                PlayerItem invItem = player.equipment.invItem[i];

                if (invItem != null && invItem.lootIdx > -1 && invItem.count > 0) {
                    LootDef lootDef = LootCatalog.lootDef[invItem.lootIdx];

                    switch (lootDef.type) {
                        case 4: // Equipment
                            // Matching names are added. break leaves only the inner switch, and
                            // continue then moves to the next inventory slot either way.
                            switch(lootDef.name) {
                            case "gear_up2":
                            case "gear_up3":
                            case "gear_up4":
                            case "gear_up5":
                            case "gear_phys2":
                            case "gear_phys3":
                            case "gear_phys4":
                            case "gear_phys5":
                            case "gear_fire2":
                            case "gear_fire3":
                            case "gear_fire4":
                            case "gear_fire5":
                            case "gear_cold2":
                            case "gear_cold3":
                            case "gear_cold4":
                            case "gear_cold5":
                            case "gear_poison2":
                            case "gear_poison3":
                            case "gear_poison4":
                            case "gear_poison5":
                            case "gear_light2":
                            case "gear_light3":
                            case "gear_light4":
                            case "gear_light5":
                            case "gear_dark2":
                            case "gear_dark3":
                            case "gear_dark4":
                            case "gear_dark5":
                                this.invItem.Add(i);
                                invCount.Add(invItem.count);
                                break;
                                

                            }
                            continue;

                        default:
                            continue;
                    }
                }
            }

            // Nothing to split: shows the empty-list message in slot 3.
            if(invItem.Count == 0) {
                int maxCharsPerLine = screen.uiComponent[textBoxComponentIdx].GetCharsPerLine();
                blockText[3] = WordWrap.Wrap(this.player, Chronicler.dialog.LocStrings.GetLocStr(848), maxCharsPerLine, 2);
            }

            UpdateSelected();
        }// CreateList


        internal override int GetTipType() {
            return 40;
        }

        public override void Update(Character character, float frameTime) {
            int oldSelX = selX;
            int oldSelY = selY;

            // page
            if (totalPages > 0) {
                if (this.player.keys.keyPageRight || this.player.keys.keyPageLeft) {
                    if (this.player.keys.keyPageLeft)
                        page = (page + totalPages - 1) % totalPages;
                    if (this.player.keys.keyPageRight)
                        page = (page + 1) % totalPages;

                    PlaySelect();
                    UpdateSelected();
                }
            }

            if (this.player.keys.keyCancel) {
                PlayCancel();
                ReturnLevel();

            } else if (this.player.keys.keyXOption) {
                PlaySelect();
                this.player.menu.infoViewMode = (this.player.menu.infoViewMode + 1) % 2;
                UpdateSelected();

            } else if (this.player.keys.keyAccept) {
                FMat.UIComponent comp = screen.uiComponent[selComponentIdx[0]];
                // Row-major index, using the item list's stored row width.
                int selIdx = selX + selY * comp.GetIntData(DATA_IDX_ITEM_LIST);
                // No material is checked here, so any valid entry opens confirm screen 70 and
                // freezes this screen until that one closes.
                if (invItem != null && selIdx > -1 && selIdx < invItem.Count && invItem[selIdx] > -1) {
                    PlayerItem invItem = this.player.equipment.invItem[this.invItem[selIdx]];
                    
                    PlayAccept();
                    LevelSplitConfirm splitConfirm = (LevelSplitConfirm)player.menu.GetLevelByScreen(70);
                    frozen = true;
                    splitConfirm.Activate();
                    splitConfirm.SetItems(this.invItem[selIdx], this);
                }
            }

            base.Update(character, frameTime);

            UpdateTextBoxScroll(frameTime, textBoxComponentIdx, 0);
            UpdateItemListScroll(frameTime, itemListComponentIdx, DATA_IDX_ITEM_LIST);

            // The selection moved or the mouse hover changed, so the view returns to the first
            // page and refreshes.
            if (selX != oldSelX || selY != oldSelY) {
                PlaySelect();

                page = 0;

                UpdateSelected();
            } else if (mouseHoverChange) {
                page = 0;

                UpdateSelected();
                mouseHoverChange = false;
            }



        }

        void ReturnLevel() {
            if (player.dialog.active)
                player.dialog.FinishShop();

            Deactivate();
        }

        /// <summary>
        /// Refreshes the title, the page count and the wrapped description for the highlighted
        /// item. The description is drawn for upgrade + 1, so it shows the next level. With no
        /// valid selection, only the cleared slots remain.
        /// </summary>
        void UpdateSelected() {
            if (blockText == null)
                blockText = new List<StringBuilder[]>();

            if (blockText.Count < 1)
                blockText.Add(null);

            blockText[0] = null;

            if (text == null)
                text = new List<StringBuilder>();

            if (text.Count < 1)
                text.Add(null);

            if (selComponentIdx.Count > 0) {
                FMat.UIComponent comp = screen.uiComponent[selComponentIdx[0]];

                int selIdx = selX + selY * comp.GetIntData(DATA_IDX_ITEM_LIST);
                if (selIdx > -1 && selIdx < invItem.Count) {
                    int subInvIdx = this.invItem[selIdx];
                    PlayerItem invItem = this.player.equipment.invItem[subInvIdx];
                    LootDef lootDef = LootCatalog.lootDef[invItem.lootIdx];
                    totalPages = invItem.GetPageCount(this.player, lootDef);

                    text[0] = new StringBuilder(lootDef.title[Game1.language]);

                    int maxCharsPerLine = this.screen.uiComponent[textBoxComponentIdx].GetCharsPerLine();
                    blockText[0] = WordWrap.Wrap(this.player, invItem.GetItemDesc(this.player, invItem.upgrade + 1, page), maxCharsPerLine, 2);

                    // Set player values to base (lvl 0)
                    if(this.player.upgrades.switchItem != null) {
                        this.player.upgrades.switchItem = null;
                    }
                    this.player.upgrades.switchLootIdx = -1;
                    SetPlayerValues(DATA_IDX_VALUES);
                    UpdatePlayerValues(DATA_IDX_VALUES, false);

                    // Update player to upgraded equipment and set values
                    this.player.upgrades.active = true;
                    this.player.upgrades.level = this.player.stats.scaledLevel;
                    invItem.upgrade++;
                    this.player.upgrades.switchItem = invItem;
                    UpdatePlayerValues(DATA_IDX_VALUES, false);
                    this.player.upgrades.active = false;
                    invItem.upgrade--;
                    
                    // Set Loot Item info
                    while (lootItem.Count < 3)
                        lootItem.Add(0);

                    while (invCount.Count < 3)
                        invCount.Add(0);

                    while (lootCount.Count < 3)
                        lootCount.Add(0);

                    lootItem[0] = invItem.lootIdx;

                    int rarity = lootDef.GetRarity(invItem);
                    string originalLootItemName = null;
                    string destinationLootItemname = null;

                    // The first matching affix flag, checked in the order fire, cold, poison,
                    // lightning, dark, picks the element. If none matches, phys is used.
                    string element = "phys";
                    if (lootDef.flags.Contains((int)LootFlags.AFFIXED_FIRE)) {
                        element = "fire";
                    } else if (lootDef.flags.Contains((int)LootFlags.AFFIXED_COLD)) {
                        element = "cold";
                    } else if (lootDef.flags.Contains((int)LootFlags.AFFIXED_POISON)) {
                        element = "poison";
                    }else if (lootDef.flags.Contains((int)LootFlags.AFFIXED_LIGHTNING)) {
                        element = "light";
                    }else if (lootDef.flags.Contains((int)LootFlags.AFFIXED_DARK)) {
                        element = "dark";
                    }
                    // Rarity picks the names. For example, a fire item of rarity 3 gives
                    // gear_fire3 and gear_fire1, while rarity 1 gives gear_fire1 twice. Any other
                    // rarity leaves both names null.
                    switch (rarity) {
                        case 1:
                            originalLootItemName = "gear_"+element+"1";
                            destinationLootItemname = "gear_"+element+"1";
                            break;
                        case 2:
                            originalLootItemName = "gear_"+element+"2";
                            destinationLootItemname = "gear_"+element+"1";
                            break;
                        case 3:
                            originalLootItemName = "gear_"+element+"3";
                            destinationLootItemname = "gear_"+element+"1";
                            break;
                        case 4:
                            originalLootItemName = "gear_"+element+"4";
                            destinationLootItemname = "gear_"+element+"1";
                            break;
                    }

                    lootItem[1] = LootCatalog.GetLootIdxOrNegative(originalLootItemName);
                    lootItem[2] = LootCatalog.GetLootIdxOrNegative(destinationLootItemname);
                    
                    // Sets all three counts to -1; the confirm screen sets the same values on its
                    // own copy.
                    invCount[2] = invCount[1] = invCount[0] = lootCount[2] = lootCount[1] = lootCount[0] = -1;
                }
            }
        }

    }
}
