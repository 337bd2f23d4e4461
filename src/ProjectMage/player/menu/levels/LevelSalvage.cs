/*
 * Lists the unequipped inventory items that can be salvaged, and for the selected item shows its
 * title, a paged description, a stat preview and the material it yields. CreateList rebuilds
 * invItem and invCount, or sets fallback text when no item qualifies; UpdateSelected refreshes the
 * display for the grid cell at selX and selY. Accept freezes this screen and opens
 * LevelSalvageConfirm (screen 67) with the chosen item. After salvaging, the confirm screen
 * unfreezes screen 68 and calls CreateList again. Cancel finishes any active shop dialog and
 * closes the screen.
 */
using Seltenix;
using Seltenix.UIFormat;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using ProjectMage.character;
using ProjectMage.hud;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LootHero.loot;
using Chronicler.dialog;

namespace ProjectMage.player.menu.levels
{
    public class LevelSalvage : LevelBase
    {
        /// <summary>
        /// blockText slot 0 holds the description and DATA_IDX_NOGO holds the empty-list message.
        /// DATA_IDX_VALUES goes to the player value calls and DATA_IDX_ITEM_LIST to the item list
        /// scroll.
        /// </summary>
        public const int DATA_IDX_LOOT_ORIG = 0;
        public const int DATA_IDX_LOOT_DEST = 1;
        public const int DATA_IDX_VALUES = 1;
        public const int DATA_IDX_ITEM_LIST = 2;
        public const int DATA_IDX_NOGO = 3;

        public int textBoxComponentIdx;
        public int itemListComponentIdx;

        public LevelSalvage(string strScreen, Player player)
        {
            Init(strScreen, player);

            textBoxComponentIdx = GetComponentIdx("Description");
            itemListComponentIdx = GetComponentIdx("ItemList");
        }

        public override void Activate()
        {
            base.Activate();
        }

        public void CreateList()
        {
            // Resets paging and the upgrade preview and refreshes the value display before the
            // list is rebuilt.
            page = 0;
            player.upgrades.Reset(false);
            SetPlayerValues(DATA_IDX_VALUES);
            UpdatePlayerValues(DATA_IDX_VALUES, false);

            lootItem = new List<int>();
            invItem = new List<int>();
            lootCount = new List<int>();
            invCount = new List<int>();

            if (blockText == null)
                blockText = new List<StringBuilder[]>();
            // Ensures slots 0 to DATA_IDX_NOGO exist and clears any earlier empty-list message.
            while (blockText.Count <= DATA_IDX_NOGO)
                blockText.Add(null);
            blockText[DATA_IDX_NOGO] = null;

            // Skips null slots, entries with no catalog index and zero counts. Only type 6 items
            // with subType 3, 4 or 5 qualify, and only when no equipment slot holds this inventory
            // index.
            for (int ii = 0; ii < player.equipment.invItem.Count; ii++)
            {
                PlayerItem selUpgradableItem = player.equipment.invItem[ii];
                if (selUpgradableItem == null)
                    continue;
                if (selUpgradableItem.lootIdx <= -1)
                    continue;
                if (selUpgradableItem.count <= 0)
                    continue;
                LootDef lootItemDef = LootCatalog.lootDef[selUpgradableItem.lootIdx];
                int type = lootItemDef.type;
                switch (type)
                {
                    case 6:
                        if (lootItemDef.subType == 3 || lootItemDef.subType == 4 || lootItemDef.subType == 5)
                        {
                            bool isSelUpgradableItemEquipped = false;
                            for (int slot = 0; slot < player.equipment.equippedItem.Length; slot++)
                            {
                                if (player.equipment.equippedItem[slot] == ii)
                                    isSelUpgradableItemEquipped = true;
                            }
                            if (!isSelUpgradableItemEquipped)
                            {
                                // invItem stores inventory indexes, not loot indexes, so each
                                // selection maps back into player.equipment.invItem.
                                invItem.Add(ii);
                                invCount.Add(selUpgradableItem.count);
                            }
                        }
                        break;
                }
            }

            // When nothing qualifies, the fallback text is wrapped to the width of the description
            // box.
            if (invItem.Count <= 0)
            {
                int charsPerLine = screen.uiComponent[textBoxComponentIdx].GetCharsPerLine();
                blockText[DATA_IDX_NOGO] = WordWrap.Wrap(player, LocStrings.GetLocStr(846), charsPerLine, 2);
            }

            UpdateSelected();
        }

        internal override int GetTipType()
        {
            return 38;
        }

        public override void Update(Character character, float frameTime)
        {
            int initX = selX;
            int initY = selY;

            // Page keys cycle through the selected item's description pages. Example: with 3
            // pages, left from page 0 goes to page 2.
            if (totalPages > 0)
            {
                if (player.keys.keyPageRight || player.keys.keyPageLeft)
                {
                    if (player.keys.keyPageLeft)
                        page = (page + (totalPages - 1)) % totalPages;
                    if (player.keys.keyPageRight)
                        page = (page + 1) % totalPages;

                    PlaySelect();
                    UpdateSelected();
                }
            }
            if (player.keys.keyCancel)
            {
                PlayCancel();
                ReturnLevel();
            }
            else if (player.keys.keyXOption)
            {
                PlaySelect();
                player.menu.infoViewMode = (player.menu.infoViewMode + 1) % 2;
                UpdateSelected();
            }
            else if (player.keys.keyAccept)
            {
                UIComponent selComponent = screen.uiComponent[selComponentIdx[0]];
                // A grid cell maps to a list index as selX + selY times the component's int data
                // 2. Example: with a value of 4, cell (1, 2) gives 9.
                int selIdx = selX + selY * selComponent.GetIntData(2);

                if (invItem != null && selIdx > -1 && selIdx < invItem.Count && invItem[selIdx] > -1)
                {
                    int idx = invItem[selIdx];

                    PlayerItem selUpgradableItem = player.equipment.invItem[idx];

                    PlayAccept();

                    LevelSalvageConfirm levelSalvageConfirm = (LevelSalvageConfirm)player.menu.GetLevelByScreen(67);
                    // This screen is frozen before the confirm screen activates. If SetItems
                    // throws, the confirm screen is closed and this screen unfrozen so input
                    // returns here.
                    frozen = true;
                    levelSalvageConfirm.Activate();
                    try
                    {
                        levelSalvageConfirm.SetItems(invItem[selIdx], this);
                    }
                    catch (Exception)
                    {
                        levelSalvageConfirm.Deactivate();
                        frozen = false;
                    }
                }
            }
            // The base update may move selX or selY. A move, or a mouse hover change, resets
            // paging and refreshes the selected item.
            base.Update(character, frameTime);
            UpdateTextBoxScroll(frameTime, textBoxComponentIdx, 0);
            UpdateItemListScroll(frameTime, itemListComponentIdx, DATA_IDX_ITEM_LIST);
            if (selX != initX || selY != initY)
            {
                PlaySelect();
                page = 0;
                UpdateSelected();
                return;
            }
            if (mouseHoverChange)
            {
                page = 0;
                UpdateSelected();
                mouseHoverChange = false;
            }
        }

        private void ReturnLevel()
        {
            // An active dialog is closed through FinishShop before the screen deactivates.
            if (player.dialog.active)
                player.dialog.FinishShop();
            Deactivate();
        }

        private void UpdateSelected()
        {
            // Ensures slot 0 of blockText and of text exists, and clears the description.
            if (blockText == null)
                blockText = new List<StringBuilder[]>();
            if (blockText.Count < 1)
                blockText.Add(null);
            blockText[0] = null;
            if (text == null)
                text = new List<StringBuilder>();
            if (text.Count < 1)
                text.Add(null);

            if (selComponentIdx.Count <= 0)
                return;
            UIComponent selComponent = screen.uiComponent[selComponentIdx[0]];
            int selIdx = selX + selY * selComponent.GetIntData(2);
            // When selIdx is outside invItem, for example because the list is empty, the
            // description stays cleared.
            if (selIdx <= -1 || selIdx >= invItem.Count)
                return;

            int item = invItem[selIdx];
            PlayerItem selUpgradableItem = player.equipment.invItem[item];
            LootDef lootItemDef = LootCatalog.lootDef[selUpgradableItem.lootIdx];
            // totalPages comes from the item, and page selects which description page is wrapped.
            // The upgrade argument is one above the item's current upgrade.
            totalPages = selUpgradableItem.GetPageCount(player, lootItemDef);
            text[0] = new StringBuilder(lootItemDef.title[Game1.language]);
            int charsPerLine = screen.uiComponent[textBoxComponentIdx].GetCharsPerLine();
            blockText[0] = WordWrap.Wrap(player, selUpgradableItem.GetItemDesc(player, 1 + selUpgradableItem.upgrade, page), charsPerLine, 2);

            // The preview switch item is cleared before the base values are set from the
            // unmodified equipment.
            if (player.upgrades.switchItem != null)
                player.upgrades.switchItem = null;
            player.upgrades.switchLootIdx = -1;

            SetPlayerValues(DATA_IDX_VALUES);
            UpdatePlayerValues(DATA_IDX_VALUES, false);
            player.upgrades.active = true;
            player.upgrades.level = player.stats.level;
            // The upgrade is raised by one only while the preview values are computed with this
            // item as switchItem, then lowered again. switchItem keeps pointing at the item
            // afterwards.
            selUpgradableItem.upgrade++;
            player.upgrades.switchItem = selUpgradableItem;
            UpdatePlayerValues(DATA_IDX_VALUES, false);
            player.upgrades.active = false;
            selUpgradableItem.upgrade--;

            // Each list needs two entries: slot 0 is the item, and slot 1 is the material named
            // 'artmat_' plus 1 + rarity (rarity 2 gives 'artmat_3'). The confirm screen skips a
            // negative material index.
            while (lootItem.Count < 2)
                lootItem.Add(0);
            while (invCount.Count < 2)
                invCount.Add(0);
            while (lootCount.Count < 2)
                lootCount.Add(0);

            lootItem[0] = selUpgradableItem.lootIdx;
            int lootRarity = lootItemDef.GetRarity(selUpgradableItem);
            string lootItemName = "artmat_" + (1 + lootRarity);
            lootItem[1] = LootCatalog.GetLootIdxOrNegative(lootItemName);
            invCount[0] = invCount[1] = lootCount[0] = lootCount[1] = -1;
        }

    }
}
