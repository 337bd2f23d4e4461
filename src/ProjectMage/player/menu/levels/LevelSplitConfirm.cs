/*
 * Confirms a split. SetItems copies the three loot indices prepared by the split list (the item,
 * then the two parts) and remembers the item's inventory slot. Accepting adds one of each part
 * whose index is not negative, removes one of the item, then unfreezes the split list and rebuilds
 * it. Cancelling only unfreezes the list and closes this screen.
 */
using System;
using System.Collections.Generic;

using LootHero;
using LootHero.loot;

using ProjectMage.character;
using ProjectMage.player.menu;
using ProjectMage.spell;

using Vec2 = Microsoft.Xna.Framework.Vector2;
using FMat = Seltenix.UIFormat;

namespace ProjectMage.player.menu.levels {
    public class LevelSplitConfirm : LevelBase {
        public int invItemIdx = 0;

        public LevelSplitConfirm(string strScreen, Player player) {
            Init(strScreen, player);
        }

        internal override int GetTipType() {
            return 41;
        }

        public override void Update(Character character, float frameTime) {
            if (CanInput()) {
                if (this.player.keys.keyCancel) {
                    PlayCancel();

                    LevelSplit levelSplit = (LevelSplit)player.menu.GetLevelByScreen(69);
                    levelSplit.frozen = false;

                    Deactivate();
                }

                if (this.player.keys.keyAccept) {
                    PlayConfirm();

                    PlayerItem invItem = this.player.equipment.invItem[invItemIdx];
                    // For example, a rarity-2 fire item grants gear_fire2 and gear_fire1. A
                    // negative index is skipped and adds nothing.
                    if (lootItem[1] > -1)
                        this.player.AddItem(lootItem[1], 1);
                    if (lootItem[2] > -1)
                        this.player.AddItem(lootItem[2], 1);

                    this.player.equipment.RemoveItem(invItemIdx, 1);

                    LevelSplit levelSplit = (LevelSplit)player.menu.GetLevelByScreen(69);
                    levelSplit.frozen = false;
                    // Rebuilt so that the list reflects the removed item and the parts just added.
                    levelSplit.CreateList();
                    Deactivate();
                }
            }
        }

        internal void SetItems(int selInvItem, LevelSplit levelSplit) {
            PlayerItem invItem = this.player.equipment.invItem[selInvItem];
            
            // Set Loot Item info
            lootItem = new List<int>();
            this.invItem = new List<int>();
            lootCount = new List<int>();
            invCount = new List<int>();

            invItemIdx = selInvItem;

            while (lootItem.Count < 3)
                lootItem.Add(0);

            while (invCount.Count < 3)
                invCount.Add(0);

            while (lootCount.Count < 3)
                lootCount.Add(0);

            lootItem[0] = levelSplit.lootItem[0];
            
            lootItem[1] = levelSplit.lootItem[1];
            lootItem[2] = levelSplit.lootItem[2];

            invCount[2] = invCount[1] = invCount[0] = lootCount[2] = lootCount[1] = lootCount[0] = -1;
        }
    }
}
