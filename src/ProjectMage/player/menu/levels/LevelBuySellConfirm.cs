/*
 * Runs a buy-or-sell confirmation menu level. Activate loads an item name, a per-unit cost, and
 * either an inventory index (sell) or a loot definition index (buy), and each Update then reads
 * the player's keys. With isCount set, left and right cycle the unit count, and accept hands that
 * count to the LevelBuySellConfirm on screen 33 through its Activate. Without isCount, accept
 * carries out the trade in silver or in token items. ReturnLevel closes the level and hands input
 * back to the list on screen 32, or to screen 63 when that one is open. Index 0 of the inherited
 * lists numbers, text, invCount, invItem and lootItem holds the current item.
 */
using System;
using System.Collections.Generic;
using System.Text;
using LootHero.loot;
using Seltenix;
using Seltenix.UIFormat;
using Microsoft.Xna.Framework;
using ProjectMage.character;
using ProjectMage.player.menu;
using Steamworks;

namespace ProjectMage.player.menu.levels
{
    public class LevelBuySellConfirm : LevelBase
    {
        public const int DATA_IDX_LOOT = 1;

        /// <summary>
        /// Icon values written to field 4 of the Silver Icon component; the token constants enter
        /// the icon arithmetic in Activate.
        /// </summary>
        private const int ICON_SILVER = 22;
        private const int ICON_TOKENS = 144;
        private const int LOOTDEF_TOKEN_BASE = 314;
        private const int TOKEN_SUB_MEMORY = 654;

        /// <summary>
        /// Index of the Silver Icon UI component, or negative when the screen has none; every icon
        /// write checks it first.
        /// </summary>
        public int silverIconComponentIdx;

        /// <summary>
        /// Selects count-picking mode; it decides the tip type, whether left and right change the
        /// count, what accept does, and which levels ReturnLevel restores.
        /// </summary>
        public bool isCount;
        /// <summary>
        /// Units in the trade; the left/right handling keeps it between 1 and the computed maximum.
        /// </summary>
        public int count;
        /// <summary>
        /// Per-unit price, truncated from the float passed to Activate, so a cost of 12.7 becomes
        /// 12.
        /// </summary>
        private int itemCost;
        
        public LevelBuySellConfirm( string strScreen, Player player, bool isCount )
        {
            this.isCount = isCount;

            this.Init( strScreen, player );
        }

        

        #region Menu Level Tip Functions
        /// <summary>
        /// Picks one of four tip types from the pair of count mode and whether a loot item (a
        /// purchase) is loaded.
        /// </summary>
        internal override int GetTipType()
        {
            if (this.isCount)
            {
                if (this.lootItem != null)
                {
                    return 27;
                }
                else
                {
                    return 28;
                }
            }
            else
            {
                if (this.lootItem != null)
                {
                    return 29;
                }
                else
                {
                    return 30;
                }
            }
        }
        #endregion
        /// <summary>
        /// Loads one trade and then activates the level: name is shown, cost times count fills
        /// numbers[0], and a non-negative invItemIdx means selling while otherwise a non-negative
        /// lootDefIdx means buying. If both are negative, the previous invItem and lootItem lists
        /// stay as they were.
        /// </summary>
        public void Activate( string name, float cost, int invItemIdx, int lootDefIdx, int count )
        {

            // Each list needs an element at index 0 before the assignments below write to it, so a
            // null or empty list is given one placeholder.
            if (this.invCount == null)
            {
                this.invCount = new List<int>();
            }
            if (this.invCount.Count < 1)
            {
                this.invCount.Add(0);
            }

            if (this.numbers == null)
            {
                this.numbers = new List<int>();
            }
            if (this.numbers.Count < 1)
            {
                this.numbers.Add( 0 );
            }

            this.itemCost = (int)cost;
            // The cast binds before the multiply: cost 12.7 and count 3 give 12 * 3 = 36.
            this.numbers[0] = (int)cost * count;
            this.count = count;

            if (this.text == null)
            {
                this.text = new List<StringBuilder>();
            }
            if (this.text.Count < 1)
            {
                this.text.Add( null );
            }
            // Only count mode needs a block-text entry; it is a single empty line.
            if (this.isCount)
            {
                if (this.blockText == null)
                {
                    this.blockText = new List<StringBuilder[]>();
                }
                if (this.blockText.Count < 1)
                {
                    this.blockText.Add( new StringBuilder[] { new StringBuilder( "" ) } );
                }
            }

            this.text[0] = new StringBuilder( name );

            // Starts with the silver icon; a token-priced purchase overwrites it below.
            this.silverIconComponentIdx = this.GetComponentIdx( "Silver Icon" );
            if (this.silverIconComponentIdx > -1)
            {
                this.screen.uiComponent[silverIconComponentIdx].field[4].iData = ICON_SILVER;
            }

            // Selling: a fresh single-entry invItem list, and lootItem cleared so UpdateKeys and
            // GetTipType treat this as a sale.
            if (invItemIdx > -1)
            {
                this.invItem = new List<int>();
                this.invItem.Add( invItemIdx );

                this.lootItem = null;
            }
            else if (lootDefIdx > -1)
            {
                // Buying: new lists replace the old ones, including the invCount prepared above,
                // so invCount[0] holds count; invItem is cleared.
                this.lootItem = new List<int>();
                this.lootCount = new List<int>();
                this.invCount = new List<int>();
                this.invItem = null;

                this.lootItem.Add( lootDefIdx );
                this.lootCount.Add( -1 );
                this.invCount.Add(count);

                LootDef lootDef = LootCatalog.lootDef[lootDefIdx];
                if (lootDef.tokenCost > 0)
                {
                    // The token's catalog index is looked up from tokenLoot once and cached on the
                    // shared LootDef; if it stays negative, the silver icon is kept.
                    if (lootDef.tokenLootIdx < 0)
                    {
                        lootDef.tokenLootIdx = LootCatalog.GetLootIdx( lootDef.tokenLoot );
                    }
                    if (lootDef.tokenLootIdx > -1)
                    {
                        LootDef lootToken = LootCatalog.lootDef[lootDef.tokenLootIdx];
                        if (this.silverIconComponentIdx > -1)
                        {
                            // Icon arithmetic on the token's image: img 320 gives 320 - 314 + 144
                            // = 150, an img above 654 gives img - 654 (700 gives 46), and images
                            // 123 and 132 map to 155 and 156 since those checks come last.
                            int icon = lootToken.img - LOOTDEF_TOKEN_BASE + ICON_TOKENS;
                            if (lootToken.img > TOKEN_SUB_MEMORY)
                            {
                                icon = lootToken.img - TOKEN_SUB_MEMORY;
                            }
                            if (lootToken.img == 123)
                            {
                                icon = 155;
                            }
                            if (lootToken.img == 132)
                            {
                                icon = 156;
                            }
                            this.screen.uiComponent[this.silverIconComponentIdx].field[4].iData = icon;
                        }
                    }

                }

            }

            // Base activation runs only after all lists and the icon are set.
            base.Activate();
        }

        #region Update & Render

        public override void Update( ProjectMage.character.Character character, float frameTime )
        {
            // The character is not used and no UI component is passed.
            UpdateKeys( null, frameTime );
        }

        private void UpdateKeys( UIComponent uiComponent, float frameTime )
        {
            if (this.CanInput())
            {
                if (this.player.keys.keyRight || this.player.keys.keyLeft)
                {
                    if (this.isCount)
                    {
                        // countMax is the most units the player can trade: a token stack's count
                        // over itemCost, silver over itemCost, or the whole stack being sold. When
                        // several inventory stacks hold the token, the loop leaves the value from
                        // the last matching one.
                        int countMax = 0;
                        if (this.lootItem != null)
                        {
                            LootDef lootDef = LootCatalog.lootDef[this.lootItem[0]];
                            if (lootDef.tokenCost > 0)
                            {
                                if (lootDef.tokenLootIdx < 0)
                                {
                                    lootDef.tokenLootIdx = LootCatalog.GetLootIdx( lootDef.tokenLoot );
                                }
                                if (lootDef.tokenLootIdx > -1)
                                {
                                    LootDef lootToken = LootCatalog.lootDef[lootDef.tokenLootIdx];
                                    for (int i = 0; i < this.player.equipment.invItem.Count; i++)
                                    {
                                        if (this.player.equipment.invItem[i].lootIdx == lootDef.tokenLootIdx)
                                        {
                                            countMax = this.player.equipment.invItem[i].count / this.itemCost;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Integer result: 100 silver at cost 30 allows 3.
                                countMax = (int)(this.player.stats.silver / this.itemCost);
                            }
                        }
                        else
                        {
                            countMax = this.player.equipment.invItem[this.invItem[0]].count;
                        }
                        
                        if (this.player.keys.keyRight)
                        {
                            // Shifting count to 0-based, stepping and shifting back wraps it
                            // within 1..countMax: with countMax 5, right from 5 gives 1 and left
                            // from 1 gives 5. With countMax of 1 or less, count stays put and the
                            // cancel sound plays.
                            if (countMax > 1)
                            {
                                this.count--;
                                this.count = (this.count + 1) % countMax;
                                this.count++;
                                this.PlaySelect( );
                            }
                            else
                            {
                                this.PlayCancel();
                            }
                        }
                        if (this.player.keys.keyLeft)
                        {
                            if (countMax > 1)
                            {
                                this.count--;
                                // Adding countMax - 1 steps back by one without going negative
                                // before the modulo.
                                this.count = (this.count + (countMax - 1)) % countMax;
                                this.count++;
                                this.PlaySelect( );
                            }
                            else
                            {
                                this.PlayCancel();
                            }
                        }
                        // Refreshes the shown total and the count stored for the purchase.
                        this.numbers[0] = this.itemCost * this.count;
                        this.invCount[0] = this.count;
                    }
                }

                if (this.player.keys.keyAccept)
                {
                    if (this.lootItem != null)
                    {
                        LootDef lootDef = LootCatalog.lootDef[this.lootItem[0]];
                        // In count mode accept does not trade: this level freezes and the confirm
                        // level on screen 33 is activated with the chosen count.
                        if (this.isCount)
                        {
                            this.PlayConfirm( );
                            this.frozen = true;
                            LevelBuySellConfirm levelBuySellConfirm = (LevelBuySellConfirm)this.player.menu.GetLevelByScreen( 33 );
                            levelBuySellConfirm.Activate( lootDef.title[Game1.language], this.itemCost, -1, this.lootItem[0], this.count );
                        }
                        else if (lootDef.tokenCost > 0)
                        {
                            if (lootDef.tokenLootIdx < 0)
                            {
                                lootDef.tokenLootIdx = LootCatalog.GetLootIdx( lootDef.tokenLoot );
                            }
                            if (lootDef.tokenLootIdx > -1)
                            {
                                LootDef lootToken = LootCatalog.lootDef[lootDef.tokenLootIdx];
                                
                                // Tokens may be split over several stacks, so the total across all
                                // matching stacks is checked before any are removed.
                                int totalTokenCount = 0;
                                int reqTokenCount;
                                for (int i = 0; i < this.player.equipment.invItem.Count; i++)
                                {
                                    if (this.player.equipment.invItem[i].lootIdx == lootDef.tokenLootIdx)
                                    {
                                        totalTokenCount += this.player.equipment.invItem[i].count;
                                    }
                                }
                                reqTokenCount = this.itemCost * this.count;
                                if (totalTokenCount >= reqTokenCount)
                                {
                                    // Consumes stacks in order: a stack that covers the rest of
                                    // the cost pays it and completes the purchase; a smaller stack
                                    // is emptied and its count taken off the remainder. With
                                    // stacks of 3 and 5 and a cost of 6, the first is emptied,
                                    // leaving 3, which the second covers.
                                    for (int i = 0; i < this.player.equipment.invItem.Count; i++)
                                    {
                                        if (this.player.equipment.invItem[i].lootIdx == lootDef.tokenLootIdx)
                                        {
                                            if (this.player.equipment.invItem[i].count >= reqTokenCount)
                                            {
                                                this.player.equipment.RemoveItem(i, reqTokenCount);
                                                this.player.AddItem( this.lootItem[0], this.count, LootCatalog.GetBaseUpgrade( this.lootItem[0] ) );
                                                Telemetry.Instance.OnPlayerBuyItem(this.lootItem[0]);
                                                this.PlayConfirm( );
                                                this.ReturnLevel( true );
                                                break;
                                            }
                                            else
                                            {
                                                reqTokenCount -= this.player.equipment.invItem[i].count;
                                                // RemoveItem on a whole stack sets its count to 0; the
                                                // entry stays, so the following stacks keep their index.
                                                this.player.equipment.RemoveItem( i, this.player.equipment.invItem[i].count );
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Too few tokens cancels and returns without a purchase.
                                    this.PlayCancel( );
                                    this.ReturnLevel( false );
                                }
                            }
                        }
                        else if ((this.player.stats.silver >= (this.itemCost * this.count)))
                        {
                            // Silver purchase; with too little silver this branch is skipped,
                            // accept does nothing and the screen stays open.
                            this.player.stats.silver -= (this.itemCost * this.count);
                            this.player.AddItem( this.lootItem[0], this.count, LootCatalog.GetBaseUpgrade( this.lootItem[0] ) );
                            Telemetry.Instance.OnPlayerBuyItem(this.lootItem[0]);
                            this.PlayConfirm( );
                            this.ReturnLevel( true );
                        }
                    }
                    else if (this.invItem != null)
                    {
                        if (this.isCount)
                        {
                            this.PlayConfirm( );
                            this.frozen = true;
                            LevelBuySellConfirm levelBuySellConfirm = (LevelBuySellConfirm)this.player.menu.GetLevelByScreen( 33 );
                            // The title comes from the loot definition of the inventory stack
                            // being sold.
                            LootDef lootDef = LootCatalog.lootDef[this.player.equipment.invItem[invItem[0]].lootIdx];
                            levelBuySellConfirm.Activate( lootDef.title[Game1.language], this.itemCost, this.invItem[0], -1, this.count );

                        }
                        else
                        {
                            // Selling pays cost times count in silver and removes that many units
                            // from the stack.
                            this.player.stats.silver += (this.itemCost * this.count);
                            this.player.equipment.RemoveItem( this.invItem[0], this.count );
                            Telemetry.Instance.OnPlayerSellItem(this.invItem[0]);
                            this.PlayConfirm( );
                            this.ReturnLevel( true );


                            // After ReturnLevel, the list on screen 32 is rebuilt and its
                            // selection refreshed to match the changed inventory.
                            LevelBuySell levelListBuySell = (LevelBuySell)this.player.menu.GetLevelByScreen( 32 );
                            levelListBuySell.CreateList( );
                            levelListBuySell.UpdateSelected( );
                        }
                    }
                }

                if (this.player.keys.keyCancel)
                {
                    this.PlayCancel( );
                    this.ReturnLevel( false );
                }
            }
        }

        /// <summary>
        /// Closes this level and restores the one underneath: the count picker returns to the list
        /// on screen 32 with its selection refreshed. The confirm level goes back to screen 63 on
        /// failure, closes 63 as well on success, and when 63 is not active returns to the list on
        /// 32 and rebuilds it.
        /// </summary>
        private void ReturnLevel( bool success )
        {
            this.Deactivate();

            if (this.isCount)
            {
                this.player.menu.GetLevelByScreen( 32 ).frozen = false;
                ((LevelBuySell)this.player.menu.GetLevelByScreen( 32 )).UpdateSelected();
            }
            else
            {
                if (this.player.menu.GetLevelByScreen( 63 ).IsActive())
                {
                    if (success)
                    {
                        this.player.menu.GetLevelByScreen( 63 ).Deactivate();
                        this.player.menu.GetLevelByScreen( 32 ).frozen = false;
                        ((LevelBuySell)this.player.menu.GetLevelByScreen( 32 )).CreateList();
                    }
                    else
                    {
                        this.player.menu.GetLevelByScreen( 63 ).frozen = false;
                    }
                }
                else
                {
                    this.player.menu.GetLevelByScreen( 32 ).frozen = false;
                    ((LevelBuySell)this.player.menu.GetLevelByScreen( 32 )).CreateList();
                }
            }

            if (success)
            {
                // Only a completed trade refreshes the equipment's has-item list.
                this.player.equipment.UpdateHasItemList();
            }
        }
        #endregion
    } // class LevelBuySellConfirm
} // namespace ProjectMage.player.menu.levels
