/*
 * Shows the equipment slots as UI components of type 12 on a grid. Data 9 and 10 give a slot's
 * column and row, and data 12 its equippedItem index. The player can move between slots, empty
 * them or change them. With equipMode at -1 the screen browses slots, and Accept opens the
 * inventory picker for the highlighted slot. With equipMode set to an EQUIP_MODE_ value, only
 * slots GetValidSlot accepts for that mode can be reached, and Accept equips the item chosen on
 * the inventory options screen into the highlighted slot, then returns to browsing. Cancel leaves
 * equip mode first, then closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Common;
using LootHero.loot;
using ProjectMage.character;

namespace ProjectMage.player.menu.levels
{
    public class LevelLoadout : LevelBase
    {
        /// <summary>
        /// Equip modes name item kinds, not slot numbers: EQUIP_MODE_RANGED is 4, while slot 4 maps
        /// to EQUIP_MODE_WEAPON. GetValidSlot maps slot numbers onto modes.
        /// </summary>
        public const int EQUIP_MODE_HELM = 0;
        public const int EQUIP_MODE_ARMOR = 1;
        public const int EQUIP_MODE_GLOVES = 2;
        public const int EQUIP_MODE_BOOTS = 3;
        public const int EQUIP_MODE_RANGED = 4;
        public const int EQUIP_MODE_WEAPON = 5;
        public const int EQUIP_MODE_CONSUMABLE = 6;
        public const int EQUIP_MODE_DAGGER = 7;
        public const int EQUIP_MODE_RING = 8;
        public const int EQUIP_MODE_AMULET = 9;
        public const int EQUIP_MODE_ARTIFACT_ATTACK = 10;
        public const int EQUIP_MODE_ARTIFACT_DEFENSE = 11;
        public const int EQUIP_MODE_ARTIFACT_UTILITY = 12;
        
        private int pSelX;
        private int pSelY;
        /// <summary>
        /// When true, the inventory key also closes the screen, and closing does not reopen screen
        /// 10. LevelGameMenu sets it false before opening this screen.
        /// </summary>
        public bool quickVersion = false;

        /// <summary>
        /// Returns true only when the slot accepts the mode. For example, slot 15 is valid only for
        /// EQUIP_MODE_CONSUMABLE (as is the whole 10-19 range), slots 4 and 5 only for WEAPON, 6
        /// for RANGED and 20 for DAGGER. Slots with no case and outside 10-19, such as 21, are
        /// never valid.
        /// </summary>
        public bool GetValidSlot(int slot, int mode)
        {
            switch (slot)
            {
                case 9:
                    return mode == EQUIP_MODE_AMULET;
                case 1:
                    return mode == EQUIP_MODE_ARMOR;
                case 0:
                    return mode == EQUIP_MODE_HELM;
                case 3:
                    return mode == EQUIP_MODE_GLOVES;
                case 2:
                    return mode == EQUIP_MODE_BOOTS;
                case 4:
                case 5:
                    return mode == EQUIP_MODE_WEAPON;
                case 22:
                    return mode == EQUIP_MODE_ARTIFACT_ATTACK;
                case 23:
                    return mode == EQUIP_MODE_ARTIFACT_DEFENSE;
                case 24:
                    return mode == EQUIP_MODE_ARTIFACT_UTILITY;
                case 6:
                    return mode == EQUIP_MODE_RANGED;
                case 7:
                case 8:
                    return mode == EQUIP_MODE_RING;
                case 20:
                    return mode == EQUIP_MODE_DAGGER;
                default:
                    if (slot >= 10 && slot <= 19)
                    {
                        return mode == EQUIP_MODE_CONSUMABLE;
                    }
                    break;
            }
            return false;
        }

        public void SelectFirstValidComponent()
        {
            // Moves the cursor to the first type-12 component, in component list order, whose slot
            // accepts the current equipMode. If none does, the cursor stays where it is.
            for (int i = 0; i < screen.uiComponent.Count; i++)
            {
                Seltenix.UIFormat.UIComponent component = screen.uiComponent[i];
                if (component.type == 12 &&
                    GetValidSlot(component.GetIntData(12), equipMode))
                {
                    selX = component.GetIntData(9);
                    selY = component.GetIntData(10);
                    pSelX = selX;
                    pSelY = selY;
                    break;
                }
            }
        }

        public LevelLoadout(string strScreen, Player player)
        {
            Init(strScreen, player);
        }

        public override void Activate()
        {
            // text gets a fresh one-entry list before base activation, so UpdateText can write
            // text[0].
            infoDraw = -1;
            SetPlayerValues(2);
            text = new List<StringBuilder>();
            text.Add(new StringBuilder());
            base.Activate();
        }

        /// <summary>
        /// Returns the first type-12 component on the cursor's cell, or null when no slot sits
        /// there. Callers read its data 12 as the slot index.
        /// </summary>
        public Seltenix.UIFormat.UIComponent GetSelComponent()
        {
            for (int i = 0; i < screen.uiComponent.Count; i++)
            {
                Seltenix.UIFormat.UIComponent component = screen.uiComponent[i];
                if (component.type == 12 &&
                    component.GetIntData(9) == selX &&
                    component.GetIntData(10) == selY)
                {
                    return component;
                }
            }
            return null;
        }

        internal override int GetTipType()
        {
            // Tip 6 while choosing a target slot, 2 while browsing.
            if (equipMode > -1)
                return 6;
            else
                return 2;
        }

        private bool CanRemoveOrSwap()
        {
            // Returns false while the weapon slot holds an item of subType 12. That blocks both
            // emptying any slot with Y and opening the picker with Accept while browsing.
            if (player.equipment.equippedItem[
                player.equipment.GetWeaponSlotIdx()] > -1)
            {
                PlayerItem weapon = player.equipment.invItem[
                    player.equipment.equippedItem[
                    player.equipment.GetWeaponSlotIdx()]];
                if (LootCatalog.lootDef[weapon.lootIdx].subType == 12)
                    return false;
            }
            return true;
        }

        private bool CanRemove(Seltenix.UIFormat.UIComponent loadoutItem)
        {
            // Slot 20 cannot be emptied with Y, though Accept can still open the picker for it. A
            // null component passes this check.
            if (loadoutItem != null && loadoutItem.GetIntData(12) == 20)
                return false;
            return true;
        }

        public override void Update(Character character, float frameTime)
        {
            if (CanInput())
            {   
                // Player values are refreshed with both flag settings on every frame that input is
                // allowed.
                UpdatePlayerValues(2, false);
                UpdatePlayerValues(2, true);

                // && binds tighter than ||, so this reads as keyCancel, or keyInv only in the
                // quick version. In equip mode the first press only returns to browsing. In browse
                // mode it closes the screen and reopens screen 10 unless quickVersion is set. Both
                // branches return before navigation.
                if (player.keys.keyCancel || player.keys.keyInv && quickVersion)
                {
                    if (equipMode > -1)
                    {
                        PlayCancel();
                        equipMode = -1;
                        return;
                    }
                    else
                    {
                        this.Deactivate();
                        PlayCancel();
                        if (!quickVersion)
                            player.menu.GetLevelByScreen(10).Activate();
                        return;
                    }
                }
                else if (player.keys.keyXOption)
                {
                    PlaySelect();
                    // The same 0/1 toggle as the picker's X option, followed by a value refresh.
                    player.menu.infoViewMode = (player.menu.infoViewMode + 1) % 2;
                    SetPlayerValues(2);
                }
                else if (player.keys.keyYOption)
                {
                    // Y empties the highlighted slot only while browsing. The cancel sound plays
                    // even when CanRemoveOrSwap or CanRemove refuses. The slot index is
                    // bounds-checked against equippedItem before EquipItem(slot, -1).
                    if (equipMode <= -1)
                    {
                        PlayCancel();
                        Seltenix.UIFormat.UIComponent loadoutItem = GetSelComponent();
                        if (loadoutItem != null && CanRemoveOrSwap() && CanRemove(loadoutItem))
                        {
                            int slotIdx = loadoutItem.GetIntData(12);
                            if (slotIdx > -1 && slotIdx < player.equipment.equippedItem.Length)
                            {
                                if (player.equipment.CanSetAnimationFromMenu(character))
                                {
                                    character.anim.SetAnim("equip", false, true);
                                }
                                player.equipment.EquipItem(slotIdx, -1);
                            }
                        }
                    }
                }
                else if (player.keys.keyAccept)
                {
                    PlayAccept();
                    if (equipMode > -1)
                    {
                        // Captured before EquipItem, so the equip animation plays if either the
                        // state before equipping or the state after allows it.
                        bool bForceRespawn = player.equipment.CanSetAnimationFromMenu(character);
                        // The item to equip is read from itemIdx on the inventory options screen
                        // (73). The target slot is data 12 of the highlighted component.
                        int invIdx = ((LevelInventoryOptions)player.menu.GetLevelByScreen(73)).itemIdx;
                        LevelInventoryPicker pickerMenu = ((LevelInventoryPicker)player.menu.GetLevelByScreen(8));
                        int targetIdx = GetSelComponent().GetIntData(12);

                        // Uses the picker's CheckRemove, so an item moved within slots 4-5, 7-8 or
                        // 10-19 leaves its old slot empty instead of sitting in two.
                        pickerMenu.CheckRemove(targetIdx, 4, 5, invIdx);
                        pickerMenu.CheckRemove(targetIdx, 7, 8, invIdx);
                        pickerMenu.CheckRemove(targetIdx, 10, 19, invIdx);

                        player.equipment.EquipItem(targetIdx, invIdx);
                        if (player.equipment.CanSetAnimationFromMenu(character) || bForceRespawn)
                        {
                            character.anim.SetAnim("equip", false, true);
                        }

                        if (targetIdx == 4 || targetIdx == 5)
                        {
                            player.equipment.ResetWeaponBuffsAndCooldowns(character);
                        }

                        // Tool selection indexes slots selTool+9, selTool running 1 to 10. If that slot is now
                        // empty, step forward through up to 10 positions (wrapping from 10 to 1) to the next
                        // filled one; if all are empty, selTool ends where it started.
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
                        // Back to browsing once the item is equipped.
                        equipMode = -1;
                    }
                    else
                    {
                        // Hands the highlighted slot component to the picker (screen 8), which
                        // reads its slot number and builds the filtered list. The picker is
                        // activated before CreateList, and this screen closes afterwards.
                        Seltenix.UIFormat.UIComponent loadoutItem = GetSelComponent();
                        if (loadoutItem != null && CanRemoveOrSwap())
                        {
                            LevelInventoryPicker pickerMenu = ((LevelInventoryPicker)player.menu.GetLevelByScreen(8));
                            pickerMenu.Activate();
                            pickerMenu.CreateList(loadoutItem);
                            Deactivate();
                        }
                    }
                }

                // The browse-mode Accept deactivates this screen, and navigation is skipped in
                // that case.
                if (!IsActive())
                    return;

                if (player.keys.keyLeft || player.keys.keyRight ||
                    player.keys.keyUp || player.keys.keyDown)
                {
                    PlaySelect();
                    // Navigation aims at a point 1.1 cells past the cursor in each pressed
                    // direction, with diagonals combined. The point is wrapped across the grid
                    // edges, and then the nearest reachable slot is picked.
                    float findX = selX;
                    float findY = selY;
                    if (player.keys.keyLeft) findX -= 1.1f;
                    if (player.keys.keyRight) findX += 1.1f;
                    if (player.keys.keyUp) findY -= 1.1f;
                    if (player.keys.keyDown) findY += 1.1f;

                    int closeIdx = -1;
                    float closeDist = 0.0f;

                    // The grid extent comes from every type-12 component, whatever the equip mode.
                    int maxX = 0;
                    int maxY = 0;
                    for (int i = 0; i < screen.uiComponent.Count; i++)
                    {
                        Seltenix.UIFormat.UIComponent component = screen.uiComponent[i];
                        if (component.type == 12)
                        {
                            int closeX = component.GetIntData(9);
                            int closeY = component.GetIntData(10);
                            if (closeX > maxX)
                                maxX = closeX;
                            if (closeY > maxY)
                                maxY = closeY;
                        }
                    }
                    // Wrapping: from column 0, left gives -1.1, which is below -0.5, so the target
                    // jumps to maxX. Going beyond maxX + 0.5 jumps to 0.
                    if (findX < -0.5f) findX = maxX;
                    if (findY < -0.5f) findY = maxY;

                    if (findX > maxX + 0.5f) findX = 0;
                    if (findY > maxY + 0.5f) findY = 0;
                    // Picks the nearest slot by Manhattan distance, skipping the current cell and,
                    // in equip mode, slots invalid for it; <= lets a later component win a tie.
                    // For example, from (1,1) pressing right aims at (2.1,1): a slot at (2,1)
                    // scores 0.1 and one at (2,0) scores 1.1, so (2,1) is chosen. With no other
                    // candidate the cursor stays, though the select sound has already played.
                    for (int i = 0; i < screen.uiComponent.Count; i++)
                    {
                        Seltenix.UIFormat.UIComponent component = screen.uiComponent[i];
                        if (component.type == 12)
                        {
                            bool bUse = true;
                            if (equipMode > -1)
                            {
                                bUse = false;
                                if (GetValidSlot(component.GetIntData(12), equipMode))
                                {
                                    bUse = true;
                                }
                            }
                            if (bUse)
                            {

                                int closeX = component.GetIntData(9);
                                int closeY = component.GetIntData(10);
                                if (closeX != selX || closeY != selY)
                                {
                                    Vector2 dir = new Vector2(closeX, closeY);
                                    float tdist = Math.Abs(dir.X - findX) + Math.Abs(dir.Y - findY);
                                    if (closeIdx == -1 || tdist <= closeDist)
                                    {
                                        closeDist = tdist;
                                        closeIdx = i;
                                    }
                                }
                            }
                        }
                    }

                    if (closeIdx > -1)
                    {
                        Seltenix.UIFormat.UIComponent component = screen.uiComponent[closeIdx];
                        int closeX = component.GetIntData(9);
                        int closeY = component.GetIntData(10);
                        selX = closeX;
                        selY = closeY;


                        pSelX = closeX;
                        pSelY = closeY;

                        // The title is refreshed only after a move lands on a new slot.
                        UpdateText();
                    }
                }
            }
        }

        private void UpdateText()
        {
            // Sets text[0] to the title, in the current language, of the item equipped in the slot
            // under the cursor. It stays null when the slot is empty or its inventory index is out
            // of range.
            text[0] = null;
            for (int i = 0; i < screen.uiComponent.Count; i++)
            {
                Seltenix.UIFormat.UIComponent component = screen.uiComponent[i];
                if (component.type == 12)
                {
                    int closeX = component.GetIntData(9);
                    int closeY = component.GetIntData(10);
                    if (closeX == selX && closeY == selY)
                    {
                        int slotIdx = component.GetIntData(12);
                        if (player.equipment.equippedItem[slotIdx] > -1)
                        {
                            int invIdx = player.equipment.equippedItem[slotIdx];
                            if (invIdx > -1 && invIdx < player.equipment.invItem.Count)
                            {
                                PlayerItem invItem = player.equipment.invItem[invIdx];
                                LootDef def = LootCatalog.lootDef[invItem.lootIdx];
                                text[0] = new StringBuilder(def.title[Game1.language]);
                            }
                        }
                    }
                }
            }
        }
    }
}
