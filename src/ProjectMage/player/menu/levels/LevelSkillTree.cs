/*
 * Runs the skill tree menu. It renders the tree into a per-player render target, moves a cursor
 * over tree space by mouse, d-pad or stick, snaps the selection to the nearest node in range, and
 * builds the node's title, description and pearl costs for the panels. Pearls are counted from the
 * inventory (loot type 4, flag 4 black, flag 5 gray); black totals gate unlocks and gray totals
 * gate graying, each confirmed on a separate choice screen while this one is frozen. Prepare must
 * run with a graphics device before the tree renderer exists; until then UpdateKeys only handles
 * cancel. Each frame, the selected node's stat gain is previewed by raising its rank temporarily
 * and then restoring it.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Common;
using ProjectMage.character;
using ProjectMage.hud;
using Seltenix;
using Chronicler.skilltree;
namespace ProjectMage.player.menu.levels
{
    public class LevelSkillTree : LevelBase
    {
        #region ────────  CONSTANTS  ────────
        /// <summary>
        /// These are indexes into the base level's text and value lists. TEXT and TEXTBOX share
        /// slot 0, and slot 3 (DATA_IDX_PEARLS) is the pearl panel that UpdatePearlCounts fills
        /// using a literal 3.
        /// </summary>
        public const int DATA_IDX_TEXT       = 0;
        public const int DATA_IDX_TEXTBOX    = 0;
        public const int DATA_IDX_VALUES     = 1;
        public const int DATA_IDX_STATS      = 2;
        public const int DATA_IDX_PEARLS     = 3;
        public const int DATA_IDX_PEARL_LOOT = 0;
        public const int DATA_IDX_GRAYPEARL_LOOT = 1;

        /// <summary>
        /// These are the positions in the numbers list where UpdatePearlCounts stores the black and
        /// gray pearl totals.
        /// </summary>
        public const int DATA_IDX_BLACK_NUMBERS = 0;
        public const int DATA_IDX_GRAY_NUMBERS  = 1;
        #endregion

        #region ────────  PUBLIC  ────────
        /// <summary>
        /// Both stay null until CreateTarget runs from Prepare, and they stay null if the screen
        /// has no "Skill Tree" component.
        /// </summary>
        public SkillTreeDraw   skillTreeDraw;
        public RenderTarget2D  skillTreeTarg;

        /// <summary>
        /// This is an index into SkillTree.nodes for the highlighted node. UpdateKeys reads
        /// nodes[selItem] directly, so it has to stay a valid index.
        /// </summary>
        public int      selItem;
        /// <summary>
        /// Holds the stat values after a one-rank raise of the selected node, filled by
        /// PopulateNewStats. It has 9 entries, matching tempStats.
        /// </summary>
        public int[]    newStats;
        #endregion

        #region ────────  PRIVATE  ────────
        /// <summary>
        /// Snapshot of player.stats.stat taken before the preview, so the values can be copied back
        /// afterwards.
        /// </summary>
        private int[] tempStats;
        /// <summary>
        /// Holds the per-node result of SkillTree.GetCanUnlock. UpdateCanUnlocks refreshes it, and
        /// UpdateText, Prepare and the accept handler read it.
        /// </summary>
        private bool[] nodeCanUnlock;

        /// <summary>
        /// These are totals over every positive stack of each pearl kind, recomputed by
        /// UpdatePearlCounts.
        /// </summary>
        private int  blackPearlCount = 0;
        private int  grayPearlCount  = 0;
        /// <summary>
        /// Inventory index of the first positive stack of each kind, or -1 when there is none.
        /// UseBlackPearls and UseGrayPearls remove items from these stacks.
        /// </summary>
        private int  blackPearlInvItemIdx;
        private int  grayPearlInvItemIdx;
        /// <summary>
        /// Catalog indexes of the pearl loot definitions found in Activate. GetTipType writes them
        /// into the HUD tip icon table.
        /// </summary>
        private int  blackPearlLootIdx;
        private int  grayPearlLootIdx;

        /// <summary>
        /// Cost of the node last acted on by accept or Y, set just before the confirmation screen
        /// opens.
        /// </summary>
        public  int  cost;

        /// <summary>
        /// Cursor position in tree space. Movement clamps it to ±4500 on each axis, and the camera
        /// scroll eases toward it.
        /// </summary>
        public Vector2 cursor;

        //the current selected node cost
        private int curNodeCost;

        /// <summary>
        /// Holds 0 or 1 and is toggled by X. Mode 0 zooms toward 0.35 and mode 1 toward 0.15, each
        /// multiplied by skillTreeDraw.scale.
        /// </summary>
        private int zoomMode;

        //the top left and bottom right corners of the skill tree
        public Vector2 topLeft;
        public Vector2 bottomRight;

        /// <summary>
        /// While this is positive, UpdateKeys ignores all input; Update counts it down by
        /// frameTime.
        /// </summary>
        public float cooldownFrame;

        /// <summary>
        /// Each starts at -1. The component indexes stay -1 when the screen lacks a component with
        /// that name, and treeTexIdx is looked up in CreateTarget.
        /// </summary>
        private int skillTreeComponentIdx = -1;
        private int textBoxComponentIdx   = -1;
        private int treeTexIdx            = -1;
        #endregion

        #region ────────  ctor/init  ────────
        public LevelSkillTree(string strScreen, Player player)
        {
            // Init runs before the component lookups below, which read the screen's UI components.
            Init(strScreen, player);
            newStats       = new int[9];
            tempStats      = new int[9];
            // There is one flag per tree node, so the array length follows the static node table.
            nodeCanUnlock  = new bool[Chronicler.skilltree.SkillTree.nodes.Length];

            // GetComponentIdx yields -1 when no component has that name, and later code tests for
            // that before indexing uiComponent.
            skillTreeComponentIdx = GetComponentIdx("Skill Tree");
            textBoxComponentIdx   = GetComponentIdx("Description");
        }
        #endregion
        #region ---- Target prep -----
        public void Prepare(GraphicsDevice GraphicsDevice)
        {
            // The target and renderer are created on the first call, once a graphics device is
            // available.
            if (skillTreeTarg == null) { CreateTarget(GraphicsDevice); }

            if (skillTreeDraw != null)
            {
                // The whole tree is redrawn into the offscreen target on each call, cleared to
                // opaque black first. The draw uses the current selection, black pearl count,
                // unlock flags and cursor.
                GraphicsDevice.SetRenderTarget(skillTreeTarg);
                GraphicsDevice.Clear(new Color(0, 0, 0, 1f));
                SpriteTools.BeginAlpha();
                skillTreeDraw.Draw(Seltenix.UIFormat.UIRender.interfaceTex, ProjectMage.texturesheet.Textures.tex[treeTexIdx], selItem, player.stats, blackPearlCount, nodeCanUnlock, cursor);
                SpriteTools.End();
            }
        }

        /// <summary>
        /// Static, so it needs no instance. It is true in local co-op or when the screen's width
        /// divided by its height is below 1.7.
        /// </summary>
        public static bool UseSingleNarrowTree()
        {
            if(PlayerMgr.IsLocalCoopMode()) { return true; }
            if(Common.ScrollManager.screenSize.X / Common.ScrollManager.screenSize.Y < 1.7f)
            {
                return true;
            }
            return false;
        }
        #endregion

        #region ---- Text helpers -----
        /// <summary>
        /// Rebuilds the description block (blockText[0]) and the title line (text[0]) for the
        /// selected node, then refreshes the pearl counts. With an out-of-range selection, only the
        /// pearl refresh runs.
        /// </summary>
        public void UpdateText()
        {

            if (selItem > -1 && selItem < SkillTree.nodes.Length)
            {
                // A description box taller than 500 px fits both description parts on one page. So
                // page is forced to 0 here, and the text is rewrapped narrower below.
                bool block = false;
                if(textBoxComponentIdx > -1)
                {
                    if(screen.uiComponent[textBoxComponentIdx].GetRect().Height > 500)
                    {
                        block = true;
                        page = 0;
                    }
                }

                var node = Chronicler.skilltree.SkillTree.nodes[selItem];
                if (blockText == null) { blockText = new List<StringBuilder[]>(); }
                while (blockText.Count < 1) { blockText.Add(new StringBuilder[0]); }
                //--------------
                if (numbers   == null) { numbers    = new List<int>(); }
                // Remote means this local player is not the session's main player (ID equals 1
                // minus mainPlayerIdx). It selects the other glyph in each pearl-icon pair.
                bool remote   = player.ID == 1 - ProjectMage.gamestate.GameSessionMgr.gameSession.mainPlayerIdx && player.isLocal;
                string addedText = "";
                // Affordability picks which glyph pair wraps the cost. For example, node.cost 3
                // with 5 black pearls uses the first pair, and with 2 pearls the second.
                bool black = blackPearlCount >= node.cost;
                bool unlocked = false;
                // A node listed in classUnlocks is granted by the class and gets a fixed label
                // instead of cost lines.
                for(int i = 0; i < player.stats.classUnlocks.Length; i++)
                {
                    if(player.stats.classUnlocks[i] == selItem)
                    {
                        unlocked = true;
                    }
                }
                bool addedEitherText = false;
                if(page == 0)
                {
                    if(unlocked)
                    {
                        // Language 6 gets no trailing period.
                        addedText = "˯" + Chronicler.dialog.LocStrings.GetLocStr(550) + (Game1.language == 6 ? "" : ".") + "˰";
                        addedEitherText = true;
                    }
                    else
                    {
                        // The black pearl cost line shows when the node can be unlocked now, or
                        // whenever its rank is 0 even if it can't be unlocked yet.
                        if(nodeCanUnlock[selItem] || player.stats.treeUnlocks[selItem] == 0)
                        {
                            addedText = "˴" + Chronicler.dialog.LocStrings.GetLocStr(574) + ":˵" + (black ? '˯' : 'ˬ') + node.cost + " " + (black ? '˰' : '˭') + (remote ? 'ʻ' : 'ʸ');
                            addedEitherText = true;
                        }
                        

                        // Nodes with at least one rank also show the gray pearl cost. It is joined
                        // by "/ " when the black line is shown too, which at this point happens
                        // only if nodeCanUnlock is set.
                        if(player.stats.treeUnlocks[selItem] > 0) //maybe can gray
                        {
                            if(nodeCanUnlock[selItem])
                            {
                                addedText += "/ ";
                            }
                            bool gray = this.grayPearlCount >= node.cost;
                            addedText += "˴" + Chronicler.dialog.LocStrings.GetLocStr(904) + ":˵" + (gray ? '˯' : 'ˬ') + node.cost + " " + (gray ? '˰' : '˭') + (remote ? 'ʼ' : 'ʹ');
                            addedEitherText = true;
                        }
                    }
                    if (addedEitherText)
                    {
                        addedText += "\r\n";
                    }
                    // Page 0 is the cost line plus baseDesc. In block mode it is replaced by cost,
                    // baseDesc, a blank line and desc, wrapped with 36 instead of 50.
                    blockText[0] = ProjectMage.hud.WordWrap.Wrap(this.player, addedText + node.baseDesc[Game1.language] + "\r\n", 50, 4);
                    if(block)
                    {
                        blockText[0] = ProjectMage.hud.WordWrap.Wrap(this.player, addedText + node.baseDesc[Game1.language] + "\r\n" + "\r\n" + node.desc[Game1.language], 36, 4);
                    }
                    
                }
                else
                {
                    // Page 1 shows only the full desc.
                    blockText[0] = ProjectMage.hud.WordWrap.Wrap(this.player, node.desc[Game1.language], 50, 4);
                }
                
                //--------------
                if (text == null) { text = new List<StringBuilder>(); }
                while (text.Count < 1) { text.Add(new StringBuilder()); }
                // Maps node.type to the glyph shown before the title; types not listed keep this
                // first glyph.
                char icon = 'ฆ';
                switch (node.type)
                {
                    case 5: icon = 'ฆ'; break; //str
                    case 6: icon = 'ง'; break; //vit
                    case 1: icon = 'ข'; break; //agi
                    case 4: icon = 'ฃ'; break; //int
                    case 8: icon = 'ฉ'; break; //lck
                    case 7: icon = 'จ'; break; //cha
                    
                    case 0: icon = 'ก'; break; //abilities
                    case 2: icon = 'ค'; break;//spirit
                    case 3: icon = 'ฅ'; break; //sanctity
                    
                    case 9: icon = 'ช'; break; //oaf
                    case 10: icon = 'ซ'; break; //bru
                    case 11: icon = 'ฌ'; break; //acr
                    case 12: icon = 'ญ'; break; //kno
                    case 13: icon = 'ฎ'; break; //cre
                    case 14: icon = 'ฏ'; break; //en
                    case 15: icon = 'ฐ'; break; //sag
                    case 16: icon = 'ฑ'; break; //fel
                    case 17: icon = 'ฒ'; break; //int
                    case 18: icon = 'ณ'; break; //bal
                    
                    case 30: icon = 'ด'; break; //str
                    case 31: icon = 'ถ'; break; //vit
                    case 29: icon = 'ต'; break; //agi
                    case 24: icon = 'ผ'; break; //int
                    case 19: icon = 'ท'; break; //lck
                    case 23: icon = 'ป'; break; //cha
                    case 22: icon = 'บ'; break; //spirit
                    case 21: icon = 'น'; break; //cha
                    case 20: icon = 'ธ'; break; //sanctity
                } 

                text[0] = new StringBuilder(icon + " " + node.title[Game1.language]);
                // Cached for UpdateSkillCost, which runs from UpdatePearlCounts just after.
                this.curNodeCost= node.cost;
                SetPlayerValues(1);
            }
            // Runs even without a valid selection, so the pearl totals and blockVals[3] stay
            // current.
            UpdatePearlCounts();
        }
        /// <summary>
        /// Takes count items from the first black pearl stack that UpdatePearlCounts found, and
        /// does nothing when no stack was found. The index is only as current as the last
        /// UpdatePearlCounts call.
        /// </summary>
        public void UseBlackPearls(int count)
        {
            if(blackPearlInvItemIdx > -1)
            {
                player.equipment.RemoveItem(blackPearlInvItemIdx, count);
            }
        }
        /// <summary>
        /// Gray counterpart of UseBlackPearls, relying in the same way on grayPearlInvItemIdx.
        /// </summary>
        public void UseGrayPearls(int count)
        {
            if (grayPearlInvItemIdx > -1)
            {
                player.equipment.RemoveItem(grayPearlInvItemIdx, count);
            }
        }

        /// <summary>
        /// Recounts both pearl kinds from the inventory, records the first stack of each, and
        /// publishes the totals to numbers and blockVals[3].
        /// </summary>
        private void UpdatePearlCounts()
        {
            blackPearlInvItemIdx = -1;
            grayPearlInvItemIdx  = -1;
            blackPearlCount      = 0;
            grayPearlCount       = 0;
            for(int i = 0; i < player.equipment.invItem.Count; i++)
            {
                var invItem = player.equipment.invItem[i];
                var lootDef = LootHero.loot.LootCatalog.lootDef[invItem.lootIdx];
                // Type 4 items with flag 4 are black pearls and those with flag 5 are gray. An
                // item with both flags counts toward both totals, while items with null flags and
                // empty stacks are skipped.
                if (lootDef.type == 4)
                {
                    if(lootDef.flags != null)
                    {
                        if (lootDef.flags.Contains(4))
                        {
                            if (invItem.count > 0)
                            {
                                blackPearlCount += invItem.count;
                                // Only the first stack is kept. With stacks at indexes 2 and 7,
                                // blackPearlInvItemIdx is 2 and the total sums both.
                                if (blackPearlInvItemIdx < 0)
                                {
                                    blackPearlInvItemIdx = i;
                                }
                            }
                        }
                        if (lootDef.flags.Contains(5))
                        {
                            if (invItem.count > 0)
                            {
                                grayPearlCount += invItem.count;
                                if (grayPearlInvItemIdx < 0)
                                {
                                    grayPearlInvItemIdx = i;
                                }
                            }
                        }
                    }
                }
            }
            // Pads both lists so slot 3 exists. blockText[3] is then replaced by two empty
            // builders and two nulls on every call, while blockVals[3] is allocated once with 8
            // entries.
            while (blockText.Count <= 3) { blockText.Add(null); }
            while (blockVals.Count <= 3) { blockVals.Add(null); }
            if(blockText[3] == null){blockText[3]  = new StringBuilder[4];  }

            blockText[3] = new StringBuilder[] { new StringBuilder(""), new StringBuilder("") , null, null };
            if(blockVals[3] == null) { blockVals[3] =  new float[8]; }
            // numbers is only created in UpdateText's valid-selection branch, so it can still be
            // null here. The empty catch lets the method go on to UpdateSkillCost.
            try
            {
                while(numbers.Count <= 1) { numbers.Add(0); }
                numbers[DATA_IDX_BLACK_NUMBERS] = blackPearlCount;
                numbers[DATA_IDX_GRAY_NUMBERS]  = grayPearlCount;
            }
            catch
            {

            }
            UpdateSkillCost();
        }
        #endregion
        #region ---- Tip helpers -----
        /// <summary>
        /// Chooses the button-tip set for the selected node. Class-granted nodes and unaffordable
        /// actions fall back to the zoom/close tips.
        /// </summary>
        internal override int GetTipType()
        {
            if (selItem > -1 && selItem < SkillTree.nodes.Length)
            {
                var node = SkillTree.nodes[selItem];
                bool remote = player.ID == 1 - ProjectMage.gamestate.GameSessionMgr.gameSession.mainPlayerIdx && player.isLocal;
                for (int i = 0; i < player.stats.classUnlocks.Length; i++)
                {
                    if (player.stats.classUnlocks[i] == selItem)
                    {
                        return TIP_TYPE_ZOOM_CLOSE; //lol
                    }
                }
                bool canGray = this.CanGray(node);
                // The main player's tips read pearl icons from lootDefIdx slots 8 and 9, and the
                // remote player's tips read slots 18 and 19.
                if(!remote)
                {
                    Seltenix.hud.Text.lootDefIdx[8] = blackPearlLootIdx;
                    Seltenix.hud.Text.lootDefIdx[9] = grayPearlLootIdx;
                    // The checks run in order. The first requires both actions to be possible
                    // (black and gray affordable, node already ranked, grayable). The second is
                    // upgrade on black pearls alone, and the third is refund on gray pearls alone
                    // when grayable.
                    if(blackPearlCount >= node.cost && grayPearlCount >= node.cost && player.stats.treeUnlocks[this.selItem] > 0 && canGray)
                    {
                        return TIP_TYPE_ICONS1_UPGRADE_REFUND_ZOOM_CLOSE;
                    }
                    else if(blackPearlCount >= node.cost)
                    {
                        return TIP_TYPE_ICONS1_UPGRADE_ZOOM_CLOSE;
                    }
                    else if(grayPearlCount >= node.cost && canGray)
                    {
                        return TIP_TYPE_ICONS1_REFUND_ZOOM_CLOSE;
                    }
                }
                else
                {
                    Seltenix.hud.Text.lootDefIdx[18] = blackPearlLootIdx;
                    Seltenix.hud.Text.lootDefIdx[19] = grayPearlLootIdx;
                    if (blackPearlCount >= node.cost && grayPearlCount >= node.cost && player.stats.treeUnlocks[this.selItem] > 0 && canGray)
                    {
                        return TIP_TYPE_ICONS2_UPGRADE_REFUND_ZOOM_CLOSE;
                    }
                    else if (blackPearlCount >= node.cost)
                    {
                        return TIP_TYPE_ICONS2_UPGRADE_ZOOM_CLOSE;
                    }
                    else if (grayPearlCount >= node.cost && canGray)
                    {
                        return TIP_TYPE_ICONS2_REFUND_ZOOM_CLOSE;
                    }
                }
            }
            return TIP_TYPE_ZOOM_CLOSE; //lol
        }
        #endregion

        /// <summary>
        /// With 2 gray, 5 black and cost 3, slots 0–5 become [2, 5, 3, 3, 1, -1], so gray shows as
        /// unaffordable. Slots 6 and 7 are not written here.
        /// </summary>
        private void UpdateSkillCost()
        {
            blockVals[3][0] = grayPearlCount;  //gp current
            blockVals[3][1] = blackPearlCount; //bp current
            blockVals[3][2] = curNodeCost;     //bp cost
            blockVals[3][3] = curNodeCost;     //gp cost
            blockVals[3][4] = grayPearlCount >= curNodeCost ? -1 : 1;  //gp affordable
            blockVals[3][5] = blackPearlCount >= curNodeCost ? -1 : 1; //bp affordable
        }

        #region ---- Draw helpers -----
        /// <summary>
        /// Sizes the target to the "Skill Tree" component scaled by viewport height over 1080. An
        /// 800x600 component on a 720-pixel-high viewport gives quality 0.667 and a 533x400 target.
        /// </summary>
        public void CreateTarget(GraphicsDevice GraphicsDevice)
        {
            treeTexIdx = ProjectMage.texturesheet.Textures.GetTextureIdxOrNegative("logos");
            if (skillTreeComponentIdx > -1)
            {
                var rect = screen.uiComponent[skillTreeComponentIdx].GetRect();
                float quality = GraphicsDevice.Viewport.Height / 1080f;
                Rectangle newRect = new Rectangle(0, 0, (int)(rect.Width * quality), (int)(rect.Height * quality));
                // The target name includes player.ID, so each player's tree gets its own target.
                skillTreeTarg = Common.FrameworkImpl.CreateRenderTarget2D("skilltree" + player.ID.ToString(), GraphicsDevice, newRect.Width, newRect.Height);
                skillTreeDraw = new SkillTreeDraw(new Vector2(newRect.Width, newRect.Height), quality);
            }
        }
        #endregion

        /// <summary>
        /// anyUnlocks becomes true once any node has a rank. It is passed to GetCanUnlock for every
        /// node along with false, whereas PopulateNewStats passes true for both.
        /// </summary>
        internal void UpdateCanUnlocks()
        {
            bool anyUnlocks = false;
            for (int i = 0; i < player.stats.treeUnlocks.Length; i++)
            {
                if (player.stats.treeUnlocks[i] > 0)
                {
                    anyUnlocks = true;
                    break;
                }
            }

            for (int i = 0; i < Chronicler.skilltree.SkillTree.nodes.Length; i++)
            {
                nodeCanUnlock[i] = Chronicler.skilltree.SkillTree.GetCanUnlock(Chronicler.skilltree.SkillTree.nodes[i], player.stats, anyUnlocks, false);
            }
        }

        #region ────────  Activate  ────────
        public override void Activate()
        {
            // Starts with two pages (summary with costs, then full description), cut to one at the
            // end if the description box is taller than 500 px.
            page          = 0;
            totalPages    = 2;
            if (skillTreeDraw != null)
                skillTreeDraw.scroll = new Vector2();

            // The cursor and scroll restart at the tree origin on each activation.
            cursor = new Vector2();
            player.upgrades.Reset(false);
            // Seeds newStats with the current stats before any preview has run.
            for (int i = 0; i < newStats.Length; i++)
            {
                newStats[i] = player.stats.stat[i];
            }
            SetPlayerValues(1);
            SetPlayerAbilityScores(2, false);
            // UpdateCanUnlocks must come before UpdateText, which reads nodeCanUnlock for the cost
            // lines.
            UpdateCanUnlocks();
            UpdateText();

            // The base lists get two entries each: slot 0 for black pearls and slot 1 for gray.
            if (lootItem == null) { lootItem = new List<int>(); }
            while (lootItem.Count < 2) { lootItem.Add(0); }
            if (invCount == null) { invCount = new List<int>(); }
            while (invCount.Count < 2) { invCount.Add(0); }
            if (lootCount == null) { lootCount = new List<int>(); }
            while (lootCount.Count < 2) { lootCount.Add(0); }
            // Scans the whole catalog; when several definitions match, the last one wins.
            for (int i = 0; i < LootHero.loot.LootCatalog.lootDef.Count; i++)
            {
                LootHero.loot.LootDef lootDef = LootHero.loot.LootCatalog.lootDef[i];
                if (lootDef.type == 4)
                {
                    if (lootDef.flags.Contains(4))
                    {
                        blackPearlLootIdx = i;
                    }
                    if (lootDef.flags.Contains(5))
                    {
                        grayPearlLootIdx = i;
                    }
                }
            }
            if (blackPearlLootIdx > -1) { lootItem[0] = blackPearlLootIdx; }
            if (grayPearlLootIdx  > -1) { lootItem[1] = grayPearlLootIdx; }
            //only show one item each
            //only show one inv item each
            invCount[0] = -1;
            lootCount[0] = -1;
            invCount[1] = -1;
            lootCount[1] = -1;
            if(textBoxComponentIdx > -1)
            {
                if(screen.uiComponent[textBoxComponentIdx].GetRect().Height > 500)
                {
                    this.totalPages = 1;
                }
            }
            // base.Activate runs last, after the pages, text and pearl lists are set.
            base.Activate();
        }
        /// <summary>
        /// Computes newStats as the stats with the selected node raised by one rank, if
        /// GetCanUnlock allows it. It then puts the rank back and copies the saved stat values back
        /// into player.stats.stat.
        /// </summary>
        private void PopulateNewStats()
        {
            if (selItem > -1 && selItem < SkillTree.nodes.Length)
            {
                player.stats.UpdateStats();
                int tempIdx;
                // The stat array must have at most 9 entries, the size of tempStats and newStats.
                for (int i = 0; i < player.stats.stat.Length; i++)
                {
                    tempStats[i] = player.stats.stat[i];
                }

                var node      = SkillTree.nodes[selItem];
                tempIdx       = player.stats.treeUnlocks[selItem];
                if(Chronicler.skilltree.SkillTree.GetCanUnlock(node, player.stats, true, true))
                {
                    player.stats.treeUnlocks[selItem]++;
                }
                player.stats.UpdateStats();

                for (int i = 0; i < player.stats.stat.Length; i++)
                {
                    newStats[i] = player.stats.stat[i];
                }
                player.stats.treeUnlocks[selItem] = tempIdx;
                for (int i = 0; i < player.stats.stat.Length; i++)
                {
                    player.stats.stat[i] = tempStats[i];
                }
            }
        }
        #endregion
        #region ────────  MAIN UPDATE  ────────
        /// <summary>
        /// Each frame this counts down the cooldown, handles input, and eases camera scroll and
        /// zoom. It then fills the stat panel with current values and, while active, the preview
        /// differences.
        /// </summary>
        public override void Update(Character character, float frameTime)
        {
            if(cooldownFrame > 0)
            {
                cooldownFrame -= frameTime;
            }
            base.Update(character, frameTime);
            UpdateKeys(frameTime, character);

            if (skillTreeDraw == null) return;

            // smooth camera
            skillTreeDraw.scroll += (cursor - skillTreeDraw.scroll) * frameTime;
            // Zoom eases ten times faster than scroll. With zoomMode 1 and scale 2, the target is
            // 0.3.
            float zoomTo = zoomMode == 0 ? .35f : .15f;
            zoomTo *= skillTreeDraw.scale;
            skillTreeDraw.zoom   += (zoomTo - skillTreeDraw.zoom) * frameTime * 10;

            player.menu.infoViewMode = PlayerMenu.INFO_VIEW_MODE_ABILITIES;
            UpdatePlayerValues(DATA_IDX_VALUES, false);
            UpdatePlayerAbilityScores(DATA_IDX_STATS);
            // Copies the first 9 stat values into slots 18–26 (the array needs at least 27 values)
            // as the baseline for the preview difference.
            for(int i = 0; i < newStats.Length; i++)
            {
                if(blockVals.Count < 2 || blockVals[DATA_IDX_STATS].Length < 27) continue;
                blockVals[DATA_IDX_STATS][i + 18] = blockVals[DATA_IDX_STATS][i];
            }

            if (IsActive())   // preview new node stats
            {

                // For the preview, the one-rank-up stats are loaded into player.upgrades so the
                // recompute below reflects them, and the active flag is cleared afterwards.
                PopulateNewStats();
                player.upgrades.active = true;
                for (int i = 0; i < newStats.Length; i++)
                {
                    player.upgrades.stat[i] = newStats[i];
                }
                player.upgrades.level = player.stats.level;
                UpdatePlayerValues(DATA_IDX_VALUES, false);
                UpdatePlayerAbilityScores(DATA_IDX_STATS);
                // Slots 18–26 become new minus baseline: a stat at 10 now and 12 after the rank
                // gives 2.
                for (int i = 0; i < newStats.Length; i++)
                {
                    if(blockVals.Count < 2 || blockVals[DATA_IDX_STATS].Length < 27) continue;
                    blockVals[DATA_IDX_STATS][i + 18] = blockVals[DATA_IDX_STATS][i] - blockVals[DATA_IDX_STATS][i + 18];
                }
                player.upgrades.active = false;
            }
        }

        /// <summary>
        /// A class-granted node can't be grayed; for class nodes (type above 8) the answer depends
        /// on the item class value against the node value. In that case a class-granted node still
        /// stays ungrayable.
        /// </summary>
        bool CanGray(Chronicler.skilltree.SkillNode node)
        {
            // Example of the class check: node type 10, value 3 and itemClass[10] of 2 gives true.
            // itemClass[10] of 4, or an itemClass array with 10 or fewer entries, gives false.
            bool canBeGrayed = true;
            for (int i = 0; i < player.stats.classUnlocks.Length; i++)
            {
                if (player.stats.classUnlocks[i] == selItem)
                {
                    canBeGrayed = false;
                    break;
                }
            }
            if (canBeGrayed && node.type > 8) //class requirements
            {
                if (player.stats.itemClass.Length > node.type)
                {
                    if (player.stats.itemClass[node.type] <= node.value)
                    {
                        canBeGrayed = true;
                    }
                    else
                    {
                        canBeGrayed = false;
                    }
                }
                else
                {
                    canBeGrayed = false;
                }
            }
            return canBeGrayed;
        }
        #endregion
        #region Input
        private void UpdateKeys(float frameTime, Character character)
        {
            // The cooldown and the base input gate block everything here, including cancel.
            if (!CanInput() || cooldownFrame > 0) { return; }

            // disabled tree view → handle exit
            if (skillTreeDraw == null)
            {
                if (player.keys.keyCancel)
                {
                    // Stats are recomputed from the current unlocks before the idol main screen
                    // takes over.
                    player.stats.UpdateStats();
                    PlayCancel();
                    Deactivate();
                    player.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_IDOL_MAIN).Activate();
                }
                return;
            }
            
            float cursorSpeed = 5f;
            float cursorMaxDelta = 1500f;
            // A mouse inside the tree rectangle (topLeft to bottomRight) pulls the cursor toward
            // the mapped tree point by 5 times frameTime of the gap. A left click counts as accept
            // for the handler below.
            if (ProjectMage.config.MouseMgr.isActive && ProjectMage.config.MouseMgr.mLoc.X > topLeft.X && ProjectMage.config.MouseMgr.mLoc.X < bottomRight.X
                && ProjectMage.config.MouseMgr.mLoc.Y > topLeft.Y && ProjectMage.config.MouseMgr.mLoc.Y < bottomRight.Y)
            {
                var realLoc = skillTreeDraw.GetRealLoc((ProjectMage.config.MouseMgr.mLoc - topLeft) * skillTreeDraw.scale);
                cursor += (realLoc - cursor) * frameTime * cursorSpeed;
                if (ProjectMage.config.MouseMgr.isLeftClick) { player.keys.keyAccept = true; }
            }
            //smooth camera
            int tempSel = selItem;
            var node = Chronicler.skilltree.SkillTree.nodes[selItem];

            skillTreeDraw.Update(frameTime);
            // Scroll also eases toward the selected node here, in addition to the ease toward the
            // cursor in Update.
            skillTreeDraw.scroll += (SkillTree.nodes[selItem].loc  - skillTreeDraw.scroll) * frameTime;

            // closestIdx == -1 lets the first in-range node win before any distance comparison.
            int closestIdx = -1;
            float closestDist = -1;
            Vector2 dir = new Vector2();
            if (player.keys.keyLeft) dir.X = -1;
            if (player.keys.keyRight) dir.X = 1;
            // Up is negative Y in tree space, as on screen (SkillTreeDraw.GetScreenLoc) and on the stick.
            if (player.keys.keyUp) dir.Y = -1;
            if (player.keys.keyDown) dir.Y = 1;

            // tab‑switching
            if (totalPages > 0)
            {
                // Page changes wrap around. With 2 pages, left from page 0 gives (0+2-1)%2 = 1.
                if (player.keys.keyPageRight || player.keys.keyPageLeft)
                {
                    if (player.keys.keyPageLeft)
                        page = (page + totalPages - 1) % totalPages;
                    if (player.keys.keyPageRight)
                        page = (page + 1) % totalPages;
                    PlaySelect();
                    UpdateText();
                }
            }

            // ===== 2. analog stick path =====
            if (player.keys.keyLAnalog.X != 0 || player.keys.keyLAnalog.Y != 0)
            {
                // A non-zero stick replaces the d-pad direction entirely and keeps its analog
                // magnitude.
                dir = player.keys.keyLAnalog;
            }

            // ===== 3. move cursor =====
            cursor += dir * frameTime * cursorMaxDelta;

            // clamp
            float maxClamp = 4500f;
            // Keeps the cursor inside a 9000-unit square centred on the tree origin.
            if (cursor.X < -maxClamp) cursor.X = -maxClamp;
            if (cursor.Y < -maxClamp) cursor.Y = -maxClamp;
            if (cursor.X > maxClamp) cursor.X = maxClamp;
            if (cursor.Y > maxClamp) cursor.Y = maxClamp;

            // ===== 4. closest node =====
            for (int i = 0; i < Chronicler.skilltree.SkillTree.nodes.Length; i++)
            {
                // Only nodes within 200 units (40000 squared) qualify; if none do, the selection
                // stays where it was.
                float distSq = (SkillTree.nodes[i].loc - cursor).LengthSquared();
                if (distSq < 40000f)
                {
                    if (distSq < closestDist || closestIdx == -1)
                    {
                        closestIdx = i;
                        closestDist = distSq;
                    }
                }
            }
            if (closestIdx > -1)
            {
                selItem = closestIdx;
                // A new selection resets to page 0 and rebuilds the text.
                if (selItem != tempSel)
                {
                    page = 0;
                    PlaySelect();
                    UpdateText();
                }
            }
            if (selItem > -1 && closestIdx > -1)
            {
                // NaN coordinates are reset to 0 before the pull toward the selected node.
                if (float.IsNaN(cursor.X)) cursor.X = 0.0f; 
                if (float.IsNaN(cursor.Y)) cursor.Y = 0.0f;
                // While a node is in range, the cursor moves toward it by 2 times frameTime of the
                // gap, so it settles onto the node.
                cursor += (SkillTree.nodes[selItem].loc - cursor) * frameTime * 2;
            }

            //update desc text scroll box
            if (textBoxComponentIdx > -1)
            {
                // Scrolls the description box that is fed from blockText[0].
                UpdateTextBoxScroll(frameTime, textBoxComponentIdx, DATA_IDX_TEXTBOX);
            }

            // Y grays the selected node. It needs enough gray pearls, a grayable node and at least
            // one rank; otherwise the cancel sound plays.
            if (player.keys.keyYOption)
            {
                // Exceptions inside are swallowed, so a failing lookup just ignores the press.
                try
                {
                    if (selItem > -1 && selItem < nodeCanUnlock.Length)
                    {
                        Chronicler.skilltree.SkillNode selNode = Chronicler.skilltree.SkillTree.nodes[selItem];
                        bool canBeGrayed = CanGray(selNode);
                        cost = selNode.cost;
                        if (grayPearlCount >= cost && canBeGrayed)
                        {
                            if(player.stats.treeUnlocks[this.selItem] > 0)
                            {
                                PlayConfirm();
                                // The single-page layout confirms through LevelChoice with key 15,
                                // and the two-page layout through LevelMidChoice with key 13.
                                // Either way, this level is marked frozen.
                                if (totalPages == 1)
                                {
                                    LevelChoice level = ((LevelChoice)player.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_CHOICE));
                                    level.SetChoice(15, Chronicler.dialog.LocStrings.GetLocStr(906), Chronicler.dialog.LocStrings.GetLocStr(335), Chronicler.dialog.LocStrings.GetLocStr(479), false);
                                    level.Activate();
                                }
                                else
                                {
                                    LevelMidChoice level = (LevelMidChoice)player.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_MID_CHOICE);
                                    level.SetChoice(13, Chronicler.dialog.LocStrings.GetLocStr(906), Chronicler.dialog.LocStrings.GetLocStr(335), Chronicler.dialog.LocStrings.GetLocStr(479));
                                    level.Activate();
                                }
                                frozen = true;
                            }
                            else
                            {
                                PlayCancel();
                            }
                        }
                        else
                        {
                            PlayCancel();
                        }
                    }
                }
                catch
                {
                }
            }

            // Accept unlocks the node. It needs nodeCanUnlock, enough black pearls and a node not
            // granted by the class. The confirmation uses key 14 on LevelChoice or key 10 on
            // LevelMidChoice, and an empty catch below drops the press if anything throws.
            if (player.keys.keyAccept)
            {
                try
                {
                    if (selItem > -1 && selItem < nodeCanUnlock.Length)
                    {
                        if (nodeCanUnlock[selItem])
                        {
                            cost = Chronicler.skilltree.SkillTree.nodes[selItem].cost;
                            if (blackPearlCount >= cost)
                            {
                                bool canUnlock = true;
                                for (int i = 0; i < player.stats.classUnlocks.Length; i++)
                                {
                                    if (player.stats.classUnlocks[i] == selItem)
                                    {
                                        canUnlock = false;
                                    }
                                }
                                if (canUnlock)
                                {
                                    PlayConfirm();
                                    if (totalPages == 1)
                                    {
                                        LevelChoice level = ((LevelChoice)player.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_CHOICE));
                                        level.SetChoice(14, Chronicler.dialog.LocStrings.GetLocStr(1100), Chronicler.dialog.LocStrings.GetLocStr(335), Chronicler.dialog.LocStrings.GetLocStr(479), false);
                                        level.Activate();
                                    }
                                    else
                                    {
                                        LevelMidChoice level = (LevelMidChoice)player.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_MID_CHOICE);
                                        level.SetChoice(10, Chronicler.dialog.LocStrings.GetLocStr(1100), Chronicler.dialog.LocStrings.GetLocStr(335), Chronicler.dialog.LocStrings.GetLocStr(479));
                                        level.Activate();
                                    }
                                    frozen = true;
                                    
                                }
                                else
                                {
                                    PlayCancel();
                                }
                            }
                            else
                            {
                                PlayCancel();
                            }
                        }
                        else
                        {
                            PlayCancel();
                        }
                    }
                    else
                    {
                        PlayCancel();
                    }
                }
                catch(Exception)
                {
                }
            }


            // zoom toggle (X)
            if (player.keys.keyXOption)
            {
                PlaySelect();
                // Toggles zoomMode between 0 and 1.
                zoomMode = (zoomMode + 1) % 2;
            }


            if (player.keys.keyCancel)
            {
                // Recomputes stats from the current unlocks before leaving for the idol main
                // screen.
                player.stats.UpdateStats();
                PlayCancel();
                Deactivate();
                player.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_IDOL_MAIN).Activate();
            }
        }
        #endregion
    }
}
