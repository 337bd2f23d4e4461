/*
 * Lists the catalyst items the player can reroll and starts the reroll flow. CreateList scans the
 * inventory for catalysts of subtypes 3 to 5 that are still below the highest mission tier
 * reached, and stores their inventory indices in invItem. It also builds a material table in
 * lootItem: a placeholder at slot 0 followed by the loot indices of artmat_1 to artmat_5. GetLoot
 * picks an item's material by rarity, and UpdateSelected refreshes the description and cost of the
 * highlighted entry. Accepting an item the player can pay for freezes this screen and hands the
 * item to the confirm screen, which unfreezes it later.
 */
using System;
using System.Collections.Generic;
using System.Text;


using LootHero;
using LootHero.loot;

using ProjectMage.character;
using ProjectMage.gamestate;
using ProjectMage.hud;
using ProjectMage.player.menu;
using ProjectMage.spell;

using Chronicler;
using Chronicler.missions;

using Vec2 = Microsoft.Xna.Framework.Vector2;
using FMat = Seltenix.UIFormat;

namespace ProjectMage.player.menu.levels {

    public class LevelReroll : LevelBase {
        public const int DATA_IDX_VALUES = 1;
        public const int DATA_IDX_ITEM_LIST = 2;
        public const int DATA_IDX_NOGO = 3;

        public int textBoxComponentIdx;
        public int itemListComponentIdx;

        public LevelReroll(string strScreen, Player player) {
            Init(strScreen, player);

            textBoxComponentIdx = GetComponentIdx("Description");
            itemListComponentIdx = GetComponentIdx("Item List");
        }
        
        public override void Activate() {
            base.Activate();
        }

        /// <summary>
        /// Maps an upgrade step to a material count. Step 2 needs 3; steps 1, 4, 6 and 8 need 2;
        /// every other value, including negatives and anything past 9, needs 1.
        /// </summary>
        public static int GetMatCount(int upgrade) {
            switch (upgrade) {
                case 0:
                case 3:
                case 5:
                case 7:
                case 9:
                    return 1;
                case 1:
                case 4:
                case 6:
                case 8:
                    return 2;
                case 2:
                    return 3;
                default:
                    return 1;
            }
        }

        /// <summary>
        /// Returns the material loot index for a rarity by offsetting past slot 0 of
        /// level.lootItem; for example, rarity 2 reads slot 3, which CreateList fills with
        /// artmat_3. A table shorter than six entries yields -1, and a rarity whose slot lies past
        /// the end falls back to whatever slot 0 holds.
        /// </summary>
        public static int GetLoot(int upgrade, LevelBase level) {
            if (level.lootItem == null || level.lootItem.Count < 6)
                return -1;

            if (upgrade + 1 < level.lootItem.Count)
                return level.lootItem[upgrade + 1];

            return level.lootItem[0];
        }

        public void CreateList() {
            // Highest tier the player may reroll up to. It starts at the NG-adjusted value of tier
            // 1 and is raised to the highest NG-adjusted challenge tier among completed missions.
            int maxTier = 1;
            maxTier = GameSessionMgr.gameSession.missionTierAdjustor.GetNGAdjustedTier(maxTier);
            for(int i = 0; i < player.missions.completedMissions.Count; i++) {
                Mission m = MissionCatalog.mission[player.missions.completedMissions[i]];
                int missTier = GameSessionMgr.gameSession.missionTierAdjustor.GetNGAdjustedTier(m.challengeTier);

                if(missTier > maxTier) {
                    maxTier = missTier;
                }
            }
            
            page = 0;

            player.upgrades.Reset(false);
            SetPlayerValues(DATA_IDX_VALUES);
            UpdatePlayerValues(DATA_IDX_VALUES, false); // replace right value with item hovered over (or hovered stat if present)

            // ITEM LIST AREA
            lootItem = new List<int>();
            invItem = new List<int>();
            lootCount = new List<int>();
            invCount = new List<int>();

            while (blockText == null)
                blockText = new List<StringBuilder[]>();

            // Pads blockText so that index DATA_IDX_NOGO (3) exists before it is cleared and
            // possibly filled below.
            while (blockText.Count <= DATA_IDX_NOGO)
                blockText.Add(null);

            blockText[DATA_IDX_NOGO] = null;

            for (int i = 0; i < player.equipment.invItem.Count; ++i) {
                PlayerItem invItem = player.equipment.invItem[i];

                if (invItem != null && invItem.lootIdx > -1 && invItem.count > 0) {
                    LootDef lootDef = LootCatalog.lootDef[invItem.lootIdx];

                    switch (lootDef.type) {
                        case 6: // Catalyst
                            if (lootDef.subType == 3 || lootDef.subType == 4 || lootDef.subType == 5) {
                                // Integer division by 2000 turns the stored upgrade value into a
                                // tier. For example, upgrade 4000 with maxTier 2 gives 2, so the
                                // item is left out as already at the cap.
                                if(invItem.upgrade / 2000 >= maxTier) {
                                    continue;
                                }
                                
                                this.invItem.Add(i);
                                invCount.Add(invItem.count);
                                // break leaves only the switch: the item has been added and the
                                // loop moves on, while every other branch skips the item through
                                // continue.
                                break;

                            }
                            continue;

                        default:
                            continue;
                    }
                }
            }

            if (this.invItem.Count > 0) {
                // Slot 0 is a placeholder so that GetLoot's rarity + 1 offset lands on artmat_1
                // for rarity 0.
                lootItem.Add(-1); // dummy entry

                // one entry for each material needed to upgrade, the amount is determined by setting the itemCost value.
                for (int i = 0; i < 5; ++i)
                    lootItem.Add(LootCatalog.GetLootIdx("artmat_" + (i + 1)));

            } else {
                // No eligible items: shows the empty-list message with its * placeholder replaced
                // by maxTier - 1.
                int maxCharsPerLine = screen.uiComponent[textBoxComponentIdx].GetCharsPerLine();
                blockText[DATA_IDX_NOGO] = WordWrap.Wrap(this.player, Chronicler.dialog.LocStrings.GetLocStr(845).Replace("*", ""+(maxTier - 1)), maxCharsPerLine, 2);
            }

            UpdateSelected();
        }// CreateList


        internal override int GetTipType() {
            return 42;
        }

        void ReturnLevel() {
            if (player.dialog.active)
                player.dialog.FinishShop();

            Deactivate();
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
                // Toggles the info view between modes 0 and 1.
                this.player.menu.infoViewMode = (this.player.menu.infoViewMode + 1) % 2;
                UpdateSelected();

            } else if (this.player.keys.keyAccept) {
                FMat.UIComponent comp = screen.uiComponent[selComponentIdx[0]];
                // Row-major index into the item list, using the row width stored in the
                // component's int data.
                int selIdx = selX + selY * comp.GetIntData(DATA_IDX_ITEM_LIST);
                // Requires a valid entry and the material table built by CreateList. The player
                // must also own at least itemCost (1) of the material chosen by the item's rarity
                // before the confirm screen opens.
                if (selIdx > -1 && selIdx < invItem.Count && invItem[selIdx] > -1 && lootItem.Count >= 5) {
                    PlayerItem invItem = this.player.equipment.invItem[this.invItem[selIdx]];
                    LootDef lootDef = LootCatalog.lootDef[invItem.lootIdx];
                    int rarity = lootDef.GetRarity(invItem);
                    int itemCost = 1;
                    int lootItemId = GetLoot(rarity, this);

                    int heroItemCount = this.player.equipment.GetItemCount(lootItemId);
                    if (heroItemCount >= itemCost) {
                        PlayAccept();
                        LevelRerollConfirm levelRerollConfirm = (LevelRerollConfirm)player.menu.GetLevelByScreen(72);
                        // Stays frozen while the confirm screen is up; the confirm and result
                        // screens clear frozen when they close.
                        frozen = true;
                        levelRerollConfirm.Activate();
                        levelRerollConfirm.SetItems(this.invItem[selIdx], this);
                    }
                }
            }

            base.Update(character, frameTime);

            UpdateTextBoxScroll(frameTime, textBoxComponentIdx, 0);
            UpdateItemListScroll(frameTime, itemListComponentIdx, DATA_IDX_ITEM_LIST);

            // A new selection, whether by keys or mouse hover, resets to the first description
            // page before refreshing.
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

        /// <summary>
        /// Refreshes the title in text[0], the wrapped description for the current page in
        /// blockText[0] and the page count for the highlighted item. It then writes that item's
        /// reroll material into slot 0 of lootItem, lootCount and invCount, with a cost of 1 and
        /// the amount the player holds. With no valid selection, the description stays null.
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
                    blockText[0] = WordWrap.Wrap(this.player, invItem.GetItemDesc(this.player, invItem.upgrade, page), maxCharsPerLine, 2);

                    // Set Loot Item info
                    if (lootItem == null)
                        lootItem = new List<int>();

                    if (lootItem.Count < 1)
                        lootItem.Add(0);

                    if (invCount == null)
                        invCount = new List<int>();

                    if (invCount.Count < 1)
                        invCount.Add(0);

                    if (lootCount == null)
                        lootCount = new List<int>();

                    if (lootCount.Count < 1)
                        lootCount.Add(0);

                    // Overwrites the placeholder in slot 0, which is also GetLoot's fallback for
                    // rarities past the table.
                    lootItem[0] = GetLoot(lootDef.GetRarity(invItem), this);
                    lootCount[0] = 1;
                    invCount[0] = player.equipment.GetItemCount(lootItem[0]);
                }
            }
        }

    }
}
