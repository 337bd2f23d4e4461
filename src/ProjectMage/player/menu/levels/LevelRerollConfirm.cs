/*
 * Confirms a reroll. SetItems loads the chosen catalyst and the material it costs. Entry 0 of
 * lootItem, lootCount and invCount is the material, with cost 1 and the amount owned; entry 1 is
 * the item itself, with count 1. Accepting spends one of that material, reseeds the item's
 * artifact data and opens the result screen. If the material is no longer in the inventory, accept
 * does nothing and this screen stays open.
 */
using System.Collections.Generic;

using LootHero;
using LootHero.loot;

using ProjectMage.character;
using ProjectMage.player.menu;
using ProjectMage.spell;

using Vec2 = Microsoft.Xna.Framework.Vector2;
using FMat = Seltenix.UIFormat;

namespace ProjectMage.player.menu.levels {
    public class LevelRerollConfirm : LevelBase {
        public int invItemIdx = 0;

        public LevelRerollConfirm(string strScreen, Player player) {
            Init(strScreen, player);
        }

        internal override int GetTipType() {
            return 43;
        }

        public override void Update(Character character, float frameTime) {
            if (CanInput()) {
                if (this.player.keys.keyCancel) {
                    PlayCancel();

                    LevelReroll levelReroll = (LevelReroll)player.menu.GetLevelByScreen(71);
                    // Unfreezes the list screen, which froze itself when it opened this one.
                    levelReroll.frozen = false;

                    Deactivate();
                }

                if (this.player.keys.keyAccept) {
                    PlayConfirm();

                    bool success = true;

                    // Finds the inventory slot holding the material; -1 means it is gone and the
                    // reroll is refused.
                    int re = this.player.equipment.GetItemIdx(lootItem[0]);
                    if (re > -1) {
                        this.player.equipment.RemoveItem(re, 1);
                    } else {
                        success = false;
                    }
                    
                    if(success) {
                        LevelRerollResult levelRerollResult = (LevelRerollResult)player.menu.GetLevelByScreen(74);
                        PlayerItem invItem = this.player.equipment.invItem[this.invItem[0]];
                        // The old description is captured before GetNextSeed changes the artifact
                        // data, so the result screen can show both the old and the new text.
                        levelRerollResult.SetOldText(invItem);

                        if(invItem.artifactData != null) {
                            invItem.artifactData.GetNextSeed(invItem, LootCatalog.lootDef[invItem.lootIdx]);
                        }

                        levelRerollResult.SetItem(this.invItem[0]);
                        levelRerollResult.Activate();
                        Deactivate();
                    }
                }
            }
        }

        internal void SetItems(int selInvItem, LevelReroll levelReroll) {
            PlayerItem invItem = this.player.equipment.invItem[selInvItem];
            LootDef lootDef = LootCatalog.lootDef[invItem.lootIdx];
            int rarity = lootDef.GetRarity(invItem);
            int itemCost = 1;
            int lootItemId = LevelReroll.GetLoot(rarity, levelReroll);
            // Set Loot Item info
            lootItem = new List<int>();
            lootCount = new List<int>();
            invCount = new List<int>();

            int heroItemCount = this.player.equipment.GetItemCount(lootItemId);
            lootItem.Add(lootItemId);
            lootCount.Add(itemCost);
            invCount.Add(heroItemCount);

            lootItem.Add(invItem.lootIdx);
            lootCount.Add(1);
            invCount.Add(1);

            this.invItem = new List<int>();
            this.invItem.Add(selInvItem);            
        }
    }
}
