/*
 * Confirms salvaging one inventory item chosen on LevelSalvage. SetItems records the inventory
 * index and copies the item and material loot indexes from the salvage screen. Accept adds one
 * unit of the material when its index is valid, removes one unit of the item, unfreezes screen 68
 * and rebuilds its list. Cancel only unfreezes screen 68 and closes.
 */
using Microsoft.Xna.Framework.Input;
using ProjectMage.character;
using System;
using System.Collections.Generic;
using System.Linq;
using Seltenix;
using Seltenix.UIFormat;
using LootHero.loot;
using Microsoft.Xna.Framework;
using Chronicler.dialog;
using ProjectMage.particles;

namespace ProjectMage.player.menu.levels
{
    public class LevelSalvageConfirm : LevelBase
    {
        /// <summary>
        /// Index into player.equipment.invItem, set by SetItems when the salvage screen opens this
        /// one.
        /// </summary>
        public int invItemIdx;

        public LevelSalvageConfirm(string strScreen, Player player)
        {
            Init(strScreen, player);
        }

        internal override int GetTipType()
        {
            return 39;
        }

        public override void Update(Character character, float frameTime)
        {
            if (CanInput())
            {
                if (player.keys.keyCancel)
                {
                    PlayCancel();

                    LevelBase levelBase = player.menu.GetLevelByScreen(68);
                    levelBase.frozen = false;

                    Deactivate();
                }
                if (player.keys.keyAccept)
                {
                    PlayConfirm();

                    PlayerItem selUpgradableItem = player.equipment.invItem[invItemIdx];

                    // The material is granted only for a non-negative loot index, but the item is
                    // removed either way.
                    if (lootItem[1] > -1)
                        player.AddItem(lootItem[1], 1);
                    player.equipment.RemoveItem(invItemIdx, 1);

                    LevelSalvage levelSalvage = (LevelSalvage)player.menu.GetLevelByScreen(68);
                    levelSalvage.frozen = false;
                    // CreateList runs after the removal, so the rebuilt list reflects the salvaged
                    // unit.
                    levelSalvage.CreateList();
                    
                    Deactivate();
                }
            }
        }

        internal void SetItems(int selInvItem, LevelSalvage levelSalvage)
        {
            PlayerItem selUpgradableItem = player.equipment.invItem[selInvItem];

            lootItem = new List<int>();
            invItem = new List<int>();
            lootCount = new List<int>();
            invCount = new List<int>();
            invItemIdx = selInvItem;

            // Two entries each, matching LevelSalvage.UpdateSelected: slot 0 is the item and slot
            // 1 the material.
            while (lootItem.Count < 2)
                lootItem.Add(0);
            while (invCount.Count < 2)
                invCount.Add(0);
            while (lootCount.Count < 2)
                lootCount.Add(0);

            lootItem[0] = levelSalvage.lootItem[0];
            lootItem[1] = levelSalvage.lootItem[1];
            invCount[0] = invCount[1] = lootCount[0] = lootCount[1] = -1;
        }
    }
}
