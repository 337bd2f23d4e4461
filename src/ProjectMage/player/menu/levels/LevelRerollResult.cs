/*
 * Shows the outcome of a reroll with the item's description before and after. The confirm screen
 * first calls SetOldText with the item before it is reseeded, which fills blockText[1] from page
 * 0. It then calls SetItem with the item's inventory index, which fills the title, the page count
 * and blockText[0] from the item as it is now. Paging redraws only the new description. Accept or
 * cancel closes the screen, unfreezes the reroll list and rebuilds it.
 */
using System;
using System.Collections.Generic;
using System.Text;

using ProjectMage.character;
using ProjectMage.hud;
using ProjectMage.player.menu;
using ProjectMage.spell;

using LootHero.loot;

using Vec2 = Microsoft.Xna.Framework.Vector2;
using FMat = Seltenix.UIFormat;

namespace ProjectMage.player.menu.levels {

    public class LevelRerollResult : LevelBase {
        public const int DATA_IDX_NEW_DESC = 0;
        public const int DATA_IDX_OLD_DESC = 1;

        public int textBoxComponentIdx;
        public int oldTextBoxComponentIdx;

        int selInvItem;

        public LevelRerollResult(string strScreen, Player player) {
            Init(strScreen, player);

            textBoxComponentIdx = GetComponentIdx("Description");
            oldTextBoxComponentIdx = GetComponentIdx("OldDescription");
        }
        
        public override void Activate() {
            base.Activate();
        }
        
        
        public override void Update(Character character, float frameTime) {
            if (CanInput()) {
                // page
                if (totalPages > 0) {
                    if (this.player.keys.keyPageRight || this.player.keys.keyPageLeft) {
                        if (this.player.keys.keyPageLeft)
                            page = (page + totalPages - 1) % totalPages;
                        if (this.player.keys.keyPageRight)
                            page = (page + 1) % totalPages;

                        PlaySelect();
                        UpdateText();
                    }
                }

                if (this.player.keys.keyCancel || this.player.keys.keyAccept) {
                    LevelReroll levelReroll = (LevelReroll)player.menu.GetLevelByScreen(71);
                    levelReroll.frozen = false;
                    // Rebuilt because a material was spent, which can change the counts and
                    // entries the list shows.
                    levelReroll.CreateList();

                    Deactivate();
                }
            }

        }

        internal override int GetTipType() {
            return 44;
        }

        public override void Init(string strScreen, Player player) {
            base.Init(strScreen, player);
        }

        internal void SetItem(int itemIdx) {
            selInvItem = itemIdx;
            UpdateText();
        }

        internal void SetOldText(PlayerItem oldItem) {
            // Makes sure both description slots exist. The new-description slot stays cleared
            // until UpdateText fills it.
            while (blockText == null)
                blockText = new List<StringBuilder[]>();

            while (blockText.Count < 2)
                blockText.Add(null);

            blockText[DATA_IDX_NEW_DESC] = null;

            int maxCharsPerLine = screen.uiComponent[oldTextBoxComponentIdx].GetCharsPerLine();
            blockText[DATA_IDX_OLD_DESC] = WordWrap.Wrap(player, oldItem.GetItemDesc(player, oldItem.upgrade, 0), maxCharsPerLine, 2);
        }

        /// <summary>
        /// Reads the item at selInvItem, so SetItem must have set it first.
        /// </summary>
        internal void UpdateText() {
            PlayerItem invItem = this.player.equipment.invItem[selInvItem];
            while (blockText == null)
                blockText = new List<StringBuilder[]>();

            while (blockText.Count < 2)
                blockText.Add(null);

            blockText[DATA_IDX_NEW_DESC] = null;

            if (text == null)
                text = new List<StringBuilder>();

            if (text.Count < 1)
                text.Add(null);

            LootDef lootDef = LootCatalog.lootDef[invItem.lootIdx];
            totalPages = invItem.GetPageCount(this.player, lootDef);

            text[0] = new StringBuilder(lootDef.title[Game1.language]);

            int maxCharsPerLine = screen.uiComponent[textBoxComponentIdx].GetCharsPerLine();
            blockText[DATA_IDX_NEW_DESC] = WordWrap.Wrap(this.player, invItem.GetItemDesc(this.player, invItem.upgrade, page), maxCharsPerLine, 2);
        }

    }
}
