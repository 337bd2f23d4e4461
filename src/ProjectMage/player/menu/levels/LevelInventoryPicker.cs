/*
 * Lets the player pick an inventory item for one loadout slot. LevelLoadout hands CreateList the
 * slot's UI component, and the slot number read from it selects a type/subType filter. The
 * matching inventory positions go into invItem, and the grid cursor starts on the item already in
 * that slot. Update pages through the highlighted item's description and toggles the info view. On
 * Accept it equips the item, clears duplicates in grouped slots, repairs the tool selection and
 * returns to the loadout with its cursor kept. UpdateSelected refreshes title, wrapped description
 * and player values whenever the cursor or page changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LootHero.loot;
using ProjectMage.character;
using ProjectMage.hud;

namespace ProjectMage.player.menu.levels
{
    public class LevelInventoryPicker : LevelBase
    {
        private const int TEXT_DATA_IDX = 0;
        private const int INVENTORY_DATA_IDX = 1;
        private const int PLAYER_VALUES_DATA_IDX = 2;
        /// <summary>
        /// Both indices are looked up once by component name in the constructor. Update passes them
        /// to the scroll helpers, and UpdateSelected reads the description box width through the
        /// second.
        /// </summary>
        public int itemListComponentIdx;
        public int textBoxComponentIdx;
        /// <summary>
        /// Slot number taken from the component given to CreateList. It is also the equippedItem
        /// index written on Accept and the value handed to player.upgrades.selLoadout.
        /// </summary>
        int loadoutType;

        public LevelInventoryPicker(string strScreen, Player player)
        {
            Init(strScreen, player);
            itemListComponentIdx = GetComponentIdx("Item List");
            textBoxComponentIdx = GetComponentIdx("Item Description");
        }

        /// <summary>
        /// Prepares the inventory list
        /// </summary>
        public void CreateList(Seltenix.UIFormat.UIComponent uiComponent)
        {
            // Starts on page 0 with no title. Entry 0 of text is created if missing so later code
            // can index it.
            infoDraw = -1;
            page = 0;
            if (text == null)
                text = new List<StringBuilder>();
            if (text.Count < 1)
                text.Add(null);
            text[0] = null;

            player.upgrades.Reset(true);
            SetPlayerValues(2);
            UpdatePlayerValues(2, true);
            // Data entry 12 of a loadout slot component is its equippedItem slot number, the same
            // value LevelLoadout.GetValidSlot switches on.
            loadoutType = uiComponent.GetIntData(12);
            int type = -1;
            int subType = -1;
            int flag = -1;

            invItem = new List<int>();

            // Slot number to item filter: slots 0, 1, 3 and 2 take type 0 with subTypes 0, 1, 2
            // and 3 in that order. Slots 4 and 5 take any type 1 item, 10 to 19 take type 3
            // subType 0, and 7 and 8 take type 6 subType 0. A slot with no case keeps type and
            // subType at -1.
            switch (loadoutType)
            {
                case 0:
                    {
                        type = 0;
                        subType = 0;
                    }
                    break;
                case 1:
                    {
                        type = 0;
                        subType = 1;
                    }
                    break;
                case 3:
                    {
                        type = 0;
                        subType = 2;
                    }
                    break;
                case 2:
                    {
                        type = 0;
                        subType = 3;
                    }
                    break;
                case 4:
                case 5:
                    {
                        type = 1;
                        subType = -1;
                    }
                    break;
                case 6:
                    {
                        type = 2;
                        subType = -1;
                    }
                    break;
                case 9:
                    {
                        type = 6;
                        subType = 1;
                    }
                    break;
                case 10:
                case 11:
                case 12:
                case 13:
                case 14:
                case 15:
                case 16:
                case 17:
                case 18:
                case 19:
                    {
                        type = 3;
                        subType = 0;
                    }
                    break;
                case 20:
                    {
                        type = 6;
                        subType = 2;
                    }
                    break;

                case 22:
                    {
                        type = 6;
                        subType = 3;
                    }
                    break;
                case 23:
                    {
                        type = 6;
                        subType = 4;
                    }
                    break;
                case 24:
                    {
                        type = 6;
                        subType = 5;
                    }
                    break;
                case 7:
                case 8:
                    {
                        type = 6;
                        subType = 0;
                    }
                    break;
                case 21:
                    {
                        type = 3;
                        subType = 1;
                    }
                    break;
            }
            // invItem stores positions in player.equipment.invItem, not loot indices. Stockpiled
            // entries are skipped. Stacks with count 0 are skipped too, unless the filter type is
            // 3, in which case they are listed as well. A subType of -1 accepts any subtype.
            for (int i = 0; i < player.equipment.invItem.Count; i++)
            {
                PlayerItem pItem = player.equipment.invItem[i];
                LootDef def = LootCatalog.lootDef[pItem.lootIdx];
                if (!pItem.stockPiled)
                {
                    if (pItem.count > 0 || type == 3)
                    {
                        if (def.type == type)
                        {
                            if (def.subType == subType || subType == -1)
                            {
                                if (flag == -1 ||
                                    def.flags.Contains(flag))
                                {
                                    invItem.Add(i);
                                }
                            }
                        }
                    }
                }
            }
            // If the slot already holds an item, the cursor moves to that item's cell using the
            // list component's width (data 2). For example, width 5 and list position 7 give selX
            // 2 and selY 1. Otherwise the cursor keeps its earlier position. loadoutType must be a
            // valid equippedItem index here.
            int equippedIdx = player.equipment.equippedItem[loadoutType];
            if (equippedIdx > -1)
            {
                if (selComponentIdx.Count > 0)
                {
                    Seltenix.UIFormat.UIComponent itemListComponent =
                        screen.uiComponent[selComponentIdx[0]];
                    for (int i = 0; i < invItem.Count; i++)
                    {
                        if (invItem[i] == equippedIdx)
                        {
                            int invWidth = itemListComponent.GetIntData(2);
                            selX = i % invWidth;
                            selY = i / invWidth;
                        }
                    }
                }
            }
            UpdateSelected();
        }

        /// <summary>
        /// Closes the picker and reopens screen 9. The loadout cursor is saved before Activate and
        /// written back after, so the player lands on the slot they opened whatever Activate does
        /// to selX and selY.
        /// </summary>
        private void ReturnLevel()
        {
            Deactivate();
            LevelLoadout loadout = ((LevelLoadout)player.menu.GetLevelByScreen(9));
            int storeX = loadout.selX;
            int storeY = loadout.selY;
            loadout.Activate();
            loadout.selX = storeX;
            loadout.selY = storeY;
        }

        internal override int GetTipType()
        {
            return 9;
        }

        public override void Update(Character character, float frameTime)
        {
            if (CanInput())
            {
                // The guard keeps the modulo away from zero pages. Left steps back with
                // wraparound: with 3 pages, page 0 becomes (0 + 2) % 3 = 2. Pressing both keys in
                // one frame leaves the page unchanged.
                if (totalPages > 0)
                {
                    if (player.keys.keyPageRight || player.keys.keyPageLeft)
                    {
                        if (player.keys.keyPageLeft)
                            page = ((page + (totalPages - 1)) % totalPages);
                        if (player.keys.keyPageRight)
                            page = ((page + 1) % totalPages);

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
                    // infoViewMode alternates between 0 and 1 and lives on player.menu, so the
                    // loadout screen's X option toggles the same value.
                    player.menu.infoViewMode = (player.menu.infoViewMode + 1) % 2;
                    UpdateSelected();
                }
                else if (player.keys.keyAccept)
                {
                    // While the equipment refuses a menu-driven animation, Accept does nothing,
                    // not even the accept sound.
                    if (player.equipment.CanSetAnimationFromMenu(character))
                    {
                        PlayAccept();
                        if (selComponentIdx.Count > 0)
                        {
                            Seltenix.UIFormat.UIComponent itemListComponent =
                                screen.uiComponent[selComponentIdx[0]];

                            int invWidth = itemListComponent.GetIntData(2);

                            // Cell to list position is the inverse of CreateList: width 5, selX 2,
                            // selY 1 gives 7. Cells past the end of invItem are ignored.
                            int checkIdx = selX + selY * invWidth;
                            if (checkIdx > -1 && checkIdx < invItem.Count)
                            {
                                // Slots 4-5, 7-8 and 10-19 form groups. If the target slot is in
                                // one, every slot of that group holding this same inventory item
                                // is emptied before EquipItem, so one item is not equipped twice
                                // within a group.
                                CheckRemove(loadoutType, 4, 5, invItem[checkIdx]);
                                CheckRemove(loadoutType, 7, 8, invItem[checkIdx]);
                                CheckRemove(loadoutType, 10, 19, invItem[checkIdx]);

                                player.equipment.EquipItem(loadoutType, invItem[checkIdx]);
                                // The equip animation starts only in character state 0 and not
                                // while the portal animation plays.
                                if (character.state == 0 && character.anim.animName != "portal")
                                {
                                    character.anim.SetAnim("equip", false, true);
                                }

                                // Changing either weapon slot resets weapon buffs and cooldowns.
                                if (loadoutType == 4 || loadoutType == 5)
                                {
                                    player.equipment.ResetWeaponBuffsAndCooldowns(character);
                                }

                                // If the selected tool's slot is now empty, selTool steps by
                                // selTool % 10 + 1 (3 becomes 4, 10 becomes 1) until it reaches a
                                // filled slot or has tried 10 positions.
                                if (player.equipment.equippedItem[player.equipment.selTool +
                                PlayerEquipment.TOOLS_IDX] < 0)
                                {
                                    for (int i = 0; i < 10; i++)
                                    {
                                        player.equipment.selTool = player.equipment.selTool % 10 + 1;
                                        if (player.equipment.equippedItem[player.equipment.selTool +
                                            PlayerEquipment.TOOLS_IDX] > -1)
                                        {
                                            break;
                                        }
                                    }
                                }
                                ReturnLevel();
                            }
                        }
                    }
                }
            }
            // The cursor is saved before the scroll helpers and base.Update, which may move it.
            // Any change resets the page to 0 and refreshes the description, and a mouse hover
            // change does the same and clears its flag.
            int tmpSelX = selX;
            int tmpSelY = selY;
            UpdateTextBoxScroll(frameTime, textBoxComponentIdx, TEXT_DATA_IDX);
            UpdateItemListScroll(frameTime, itemListComponentIdx, INVENTORY_DATA_IDX);
            base.Update(character, frameTime);
            if (tmpSelX != selX || tmpSelY != selY)
            {
                page = 0;
                PlaySelect();
                UpdateSelected();
            }
            else if (mouseHoverChange)
            {
                page = 0;
                PlaySelect();
                UpdateSelected();
                mouseHoverChange = false;
            }
        }
        private void UpdateSelected()
        {
            // blockText entry 0 is cleared on every call. An out-of-range cursor therefore leaves
            // an empty description, while text[0] keeps the previous title and totalPages its
            // previous count.
            if (blockText == null)
            {
                blockText = new List<StringBuilder[]>();
            }
            if (blockText.Count < 1)
            {
                blockText.Add(null);
            }
            blockText[0] = null;

            if (text == null)
            {
                text = new List<StringBuilder>();
            }
            if (text.Count < 1)
            {
                text.Add(null);
            }

            if (selComponentIdx.Count > 0)
            {
                Seltenix.UIFormat.UIComponent itemListComponent =
                    screen.uiComponent[selComponentIdx[0]];
                int invWidth = itemListComponent.GetIntData(2);
                int checkIdx = selX + selY * invWidth;
                if (checkIdx > -1 && checkIdx < invItem.Count)
                {
                    int invIdx = invItem[checkIdx];

                    PlayerItem pItem = player.equipment.invItem[invIdx];
                    LootDef def = LootCatalog.lootDef[pItem.lootIdx];

                    // totalPages and the description page both come from the item. Callers set
                    // page to 0 before calling after a cursor move, so the page fits the new item.
                    totalPages = pItem.GetPageCount(player, def);
                    text[0] = new StringBuilder(def.title[Game1.language]);

                    int width = screen.uiComponent[textBoxComponentIdx].GetCharsPerLine();
                    blockText[0] = WordWrap.Wrap(player, pItem.GetItemDesc(player, page), width, 2);
                    // UpdatePlayerValues runs twice. The second call runs with player.upgrades
                    // active and set to this item, the player's scaled level and this slot. active
                    // is true only around that second call.
                    SetPlayerValues(2);
                    UpdatePlayerValues(2, true);
                    player.upgrades.active = true;
                    player.upgrades.level = player.stats.scaledLevel;
                    player.upgrades.switchItem = pItem;
                    player.upgrades.selLoadout = loadoutType;
                    UpdatePlayerValues(2, true);
                    player.upgrades.active = false;
                }
            }
        }

        /// <summary>
        /// Does nothing unless loadoutType lies in [min, max]. Otherwise every slot from min to max
        /// holding invItemIdx, the target slot included, is set to -1. For example, equipping
        /// inventory item 4 into slot 8 while slot 7 holds it empties slot 7. LevelLoadout calls
        /// this too.
        /// </summary>
        public void CheckRemove(int loadoutType, int min, int max, int invItemIdx)
        {
            if (loadoutType >= min && loadoutType <= max)
            {
                for (int i = min; i <= max; i++)
                {
                    if (player.equipment.equippedItem[i] == invItemIdx)
                    {
                        player.equipment.equippedItem[i] = -1;
                    }
                }
            }
        }
    }
}
