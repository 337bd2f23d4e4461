/*
 * Runs one player's conversation with an NPC character, using that NPC's dialog nodes and the
 * player's dialog, option and shop menu screens. Activate picks a starting node and calls
 * DoDialog, which follows node prechecks and then shows the node's text lines or its options.
 * Update runs every frame: it steers the player beside the NPC, angles both speakers toward each
 * other, and reads input. Input does not act at once: it sets a goal line or goal node and a short
 * countdown (transFrame), and the goal is applied when the countdown ends. When a node runs out,
 * FinishDialog or FinishShop gives items, opens a shop, follows the node's postGoto, or ends the
 * talk through KillDialog. The static TryBossForm replaces the NPC with its boss form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LootHero.loot;
using Common;
using Chronicler.dialog;
using ProjectMage.player.menu.levels;

namespace ProjectMage.player.menu
{
    /// <summary>
    /// One instance belongs to one Player; all conversation state lives in the fields below and is
    /// shared by Update, DoDialog, FinishDialog and the shop callbacks.
    /// </summary>
    public class PlayerDialog
    {
        /// <summary>
        /// The owning player, whose menu screens, keys, equipment and flags every step reads or
        /// changes.
        /// </summary>
        Player p;
        public bool active;
        /// <summary>
        /// otherIdx indexes CharMgr.character for the conversation partner; nodeIdx indexes the
        /// nodes of that partner's NPCDialog.
        /// </summary>
        internal int otherIdx, nodeIdx;
        /// <summary>
        /// Index into the current node's text lines for Game1.language; reset to 0 whenever a node
        /// with text is entered.
        /// </summary>
        public int talkLineIdx = 0;
        /// <summary>
        /// Picks which menu screen Update reads input from: the dialog screen while talking, the
        /// options screen while choosing. It also holds the options state while a shop screen is
        /// open, so talking input is ignored then.
        /// </summary>
        public int nodeState = 0;
        public const int NODE_STATE_TALKING = 0;
        public const int NODE_STATE_OPTIONS = 1;
        /// <summary>
        /// Seconds left before the pending goal is applied; input sets it to 0.1, and while it is
        /// above 0 Update only counts down.
        /// </summary>
        public float transFrame = 0;
        /// <summary>
        /// Goal fields use -1 for none. A line goal wins over a node goal, and if both are -1 when
        /// the countdown ends, FinishDialog runs.
        /// </summary>
        public int transGoalLineIdx;
        public int transGoalNodeIdx;

        public PlayerDialog(Player p)
        {
            this.p = p;
        }

        /// <summary>
        /// True only while a conversation is active and its partner is the character at charIdx.
        /// </summary>
        public bool IsTalkingToCharIdx(int charIdx)
        {
            if (active && otherIdx == charIdx)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Does nothing while inactive. Otherwise each frame it either applies a finished
        /// transition or turns input into a new goal; it never does both in the same frame.
        /// </summary>
        internal void Update(float frameTime, float realTime)
        {
            if (active)
            {
                ProjectMage.character.Character other = ProjectMage.character.CharMgr.character[otherIdx];
                // The partner was removed or has no NPC dialog. The talk ends with the same field
                // resets as KillDialog, but without the collapse animation or the network message.
                if (!other.exists || other.npcIdx < 0)
                {
                    //abort
                    active = false;
                    talkLineIdx = 0;
                    transFrame = 0;
                    transGoalLineIdx = -1;
                    transGoalNodeIdx = -1;
                    return;
                }
                ProjectMage.character.Character player_char = ProjectMage.character.CharMgr.character[p.charIdx];
                NPCDialog npcd = DialogMgr.npcDialog[other.npcIdx];

                Bestiary.monsters.MonsterDef monsterDef = Bestiary.monsters.MonsterCatalog.monsterDef[other.monsterIdx];
                // Monster type 6 with flag 8, or type 0 with flag 2, marks an NPC that is not
                // turned toward the player. The player stands on the side it faces instead.
                bool noBackupNPC = false;
                if (monsterDef.type == 6)
                {
                    if (monsterDef.flags.Contains(8))
                    {
                        noBackupNPC = true;
                    }
                }
                else if (monsterDef.type == 0 && monsterDef.flags.Contains(2))
                {
                    noBackupNPC = true;
                }


                // Horizontal gap kept between the two characters. Wide type 6 monsters use half
                // their box width once that exceeds 300; a boxWidth of 800, for example, gives
                // 400.
                float dialog_dist = 140f;

                if (monsterDef.type == 6)
                {
                    if (monsterDef.flags.Contains(2))
                    {
                        dialog_dist = 140f;
                    }
                    if (monsterDef.boxWidth / 2f > 300)
                    {
                        dialog_dist = monsterDef.boxWidth / 2f;
                    }
                }

                // Target spot at dialog_dist from the NPC, on whichever side the player already
                // stands.
                Vector2 v2_dialog = player_char.loc.X < other.loc.X ? other.loc - new Vector2(dialog_dist, 0) : other.loc + new Vector2(dialog_dist, 0);

                if (other.anim.npcNoTurn || noBackupNPC)
                {
                    // For NPCs that don't turn, the target is in front of the NPC: to its left
                    // when face is 0 and to its right when face is 1.
                    v2_dialog = other.loc + new Vector2((other.face == 0 ? -1f : 1f) * dialog_dist, 0);
                }


                // Velocity is proportional to the remaining gap and recomputed every frame, so the
                // player slows as they arrive. For example, 50 units away gives traj.X 500, and 5
                // units away gives 50.
                player_char.traj.X = (v2_dialog.X - player_char.loc.X) * 10f;

                if (ProjectMage.gamestate.IntroManager.active && ProjectMage.gamestate.IntroManager.phase == 6)
                {
                    // In intro phase 6 the player is held in place rather than walked to the spot.
                    player_char.traj.X = 0;
                }


                // The top points of each character's rects serve as the anchors the speech angle
                // is measured between.
                Vector2 other_dialog_loc = other.rects.topVal;
                Vector2 player_dialog_loc = player_char.rects.topVal;

                if (monsterDef.type == 6 && monsterDef.flags.Contains(3))
                {
                    // For type 6 with flag 3, the NPC anchor is set 30 units above the player's
                    // anchor, whatever the NPC's real height.
                    other_dialog_loc.Y = player_dialog_loc.Y - 30;
                }
                // When the player faces away from the NPC, the two X values are swapped, so the
                // angle is measured as if the player faced it.
                if ((other_dialog_loc.X > player_dialog_loc.X && player_char.face == 0)
                    || (other_dialog_loc.X < player_dialog_loc.X && player_char.face == 1))
                {
                    other_dialog_loc.X = player_char.rects.topVal.X;
                    player_dialog_loc.X = other.rects.topVal.X;
                }

                float dialog_angle = Trig.GetAngle(other_dialog_loc, player_dialog_loc);

                // First folding step: the angle is moved halfway toward the nearest horizontal
                // direction (2π, π or 0). For example, 5.0 rad becomes 2π − (2π − 5.0)·0.5 ≈ 5.64,
                // and 0.4 becomes 0.2.
                if (dialog_angle > Math.PI * 1.5)
                {
                    dialog_angle = (float)(Math.PI * 2) - ((float)(Math.PI * 2) - dialog_angle) * 0.5f;
                }
                else if (dialog_angle > Math.PI / 2)
                {
                    dialog_angle = (float)(Math.PI) + (dialog_angle - (float)(Math.PI)) * 0.5f;
                }
                else
                {
                    dialog_angle *= 0.5f;
                }

                if (player_char.face == 0)
                {
                    // A character facing left (face 0) gets the angle turned by π. The loop then
                    // brings it down to at most π.
                    dialog_angle += (float)(Math.PI);
                }
                while (dialog_angle > Math.PI)
                {
                    dialog_angle -= (float)(Math.PI * 2);
                }
                // Second folding step on the wrapped value: angles above π/2 move halfway toward π
                // (3.0 becomes about 3.07), and the rest are halved.
                if (dialog_angle > Math.PI / 2 && dialog_angle < Math.PI * 1.5)
                {
                    dialog_angle = (float)(Math.PI) + (dialog_angle - (float)(Math.PI)) * 0.5f;
                }
                else
                {
                    dialog_angle *= 0.5f;
                }

                // Both speakers get the same angle, and their active frame is set to 0.5 again
                // every frame while the talk lasts.
                player_char.draw.charDrawAttached.dialogAngle = dialog_angle;
                other.draw.charDrawAttached.dialogAngle = dialog_angle;
                player_char.draw.charDrawAttached.dialogActiveFrame = 0.5f;
                other.draw.charDrawAttached.dialogActiveFrame = 0.5f;

                // Refreshed every frame, so the NPC's last-hit time stays at the present for as
                // long as the talk goes on.
                other.lastLocalHit = DateTime.Now;

                if (!other.anim.npcNoTurn && !noBackupNPC)
                {
                    // The NPC turns toward the player: face 0 when the player is to its left. The
                    // player then always takes the opposite face value.
                    other.face = player_char.loc.X < other.loc.X ? 0 : 1;
                }
                player_char.face = (1 - other.face);


                // The countdown expired on this frame, so the stored goal is applied now.
                if (transFrame > 0)
                {
                    transFrame -= frameTime;
                    if (transFrame <= 0)
                    {
                        // Next line of the same node: the options screen is closed, the dialog
                        // screen is opened, and the line is shown and sent over the network.
                        if (transGoalLineIdx > -1)
                        {
                            talkLineIdx = transGoalLineIdx;
                            p.menu.GetLevelByScreen(PlayerMenu.SCREEN_DIALOG_OPTIONS).Deactivate();
                            p.menu.GetLevelByScreen(PlayerMenu.SCREEN_DIALOG).Activate();
                            nodeState = NODE_STATE_TALKING;
                            SetDialogLevelText();
                        }
                        else if (transGoalNodeIdx > -1)
                        {
                            // This is the node being left (nodeIdx still holds it, not the goal).
                            // Its give script runs before any shop or jump.
                            DialogNode node = npcd.nodes[nodeIdx];
                            if (node.giveScript != null)
                            {
                                for (int i = 0; i < node.giveScript.Length; i++)
                                {
                                    GiveItem(p, node.giveScript[i], node.coopGive);
                                }
                            }
                            if (node.storeScript != null)
                            {
                                // The shop screen is chosen by the first store entry's prefix,
                                // checked in this order: salvage, then split, then reroll. Any
                                // other value, including an empty array, opens buy/sell with the
                                // whole store script. In every case the dialog screen closes and
                                // nodeState becomes options.
                                if (node.storeScript.Length > 0 && node.storeScript[0].StartsWith("salvage"))
                                {
                                    // salvage

                                    LevelSalvage ls = (LevelSalvage)p.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_SALVAGE);
                                    ls.Activate();
                                    ls.CreateList();
                                    p.menu.GetLevelByScreen(PlayerMenu.SCREEN_DIALOG).Deactivate();
                                    nodeState = NODE_STATE_OPTIONS;

                                }
                                else if (node.storeScript.Length > 0 && node.storeScript[0].StartsWith("split"))
                                {
                                    // split

                                    LevelSplit ls = (LevelSplit)p.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_SPLIT);
                                    ls.Activate();
                                    ls.CreateList();
                                    p.menu.GetLevelByScreen(PlayerMenu.SCREEN_DIALOG).Deactivate();
                                    nodeState = NODE_STATE_OPTIONS;

                                }
                                else if (node.storeScript.Length > 0 && node.storeScript[0].StartsWith("reroll"))
                                {
                                    // reroll

                                    LevelReroll ls = (LevelReroll)p.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_REROLL);
                                    ls.Activate();
                                    ls.CreateList();
                                    p.menu.GetLevelByScreen(PlayerMenu.SCREEN_DIALOG).Deactivate();
                                    nodeState = NODE_STATE_OPTIONS;

                                }
                                else
                                {
                                    ((ProjectMage.player.menu.levels.LevelBuySell)p.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_BUY_SELL))
                                        .Activate(node.storeScript);
                                    p.menu.GetLevelByScreen(PlayerMenu.SCREEN_DIALOG).Deactivate();
                                    nodeState = NODE_STATE_OPTIONS;
                                }
                            }
                            else
                            {
                                // With no store on the node being left, the talk moves to the goal
                                // node, whose prechecks may redirect it again inside DoDialog.
                                nodeIdx = transGoalNodeIdx;
                                DoDialog(npcd);
                            }
                        }
                        else
                        {
                            // No goal was set (last line with no valid postGoto, or no option
                            // chosen), so the node is finished.
                            FinishDialog();
                        }
                    }
                }
                else
                {
                    switch (nodeState)
                    {
                        case NODE_STATE_TALKING:
                            // A click, accept or cancel each advance the text, but only once the
                            // dialog screen is ready for input.
                            if (p.menu.GetLevelByScreen(PlayerMenu.SCREEN_DIALOG).CanInput() &&
                                (ProjectMage.config.MouseMgr.IsClick(p)
                                || p.keys.keyAccept
                                || p.keys.keyCancel))
                            {
                                transGoalLineIdx = -1;
                                transGoalNodeIdx = -1;
                                DialogNode node = npcd.nodes[nodeIdx];
                                // Lines remain: go to the next one. On the last line, jump to the
                                // node named by postGoto. For example, with 3 lines and
                                // talkLineIdx 2, 3 < 3 fails, so postGoto is used; if it names no
                                // node, both goals stay -1 and FinishDialog follows.
                                if (talkLineIdx + 1 < node.text[Game1.language].text.Length)
                                {
                                    transGoalLineIdx = talkLineIdx + 1;
                                }
                                else
                                {
                                    int goto_idx = npcd.GetNodeIdx(node.postGoto);
                                    if (goto_idx > -1)
                                    {
                                        transGoalNodeIdx = goto_idx;
                                    }
                                }
                                // The screen closes at once, and the goal waits for the 0.1 s
                                // countdown.
                                p.menu.GetLevelByScreen(PlayerMenu.SCREEN_DIALOG).Deactivate();
                                transFrame = 0.1f;
                            }
                            break;
                        case NODE_STATE_OPTIONS:
                            if (p.menu.GetLevelByScreen(PlayerMenu.SCREEN_DIALOG_OPTIONS).CanInput())
                            {
                                // On a node marked as leavable, cancel selects the last option and
                                // is turned into an accept, so the check below takes that option.
                                if (p.keys.keyCancel
                                    && npcd.nodes[nodeIdx].bLeave)
                                {
                                    p.menu.GetLevelByScreen(PlayerMenu.SCREEN_DIALOG_OPTIONS).selY = npcd.nodes[nodeIdx].nodeOption.Count - 1;
                                    p.keys.keyCancel = false;
                                    p.keys.keyAccept = true;
                                }

                                if (p.menu.GetLevelByScreen(PlayerMenu.SCREEN_DIALOG_OPTIONS).queueClick ||
                                    p.keys.keyAccept ||
                                    p.keys.keyStart
                                    )
                                {
                                    bool bDeactivate = true;

                                    transGoalLineIdx = -1;
                                    transGoalNodeIdx = -1;

                                    LevelBase diaOptLvl = p.menu.GetLevelByScreen(PlayerMenu.SCREEN_DIALOG_OPTIONS);

                                    // A selection outside the option list sets no goal; after the
                                    // countdown that leads to FinishDialog.
                                    if (diaOptLvl.selY > -1 && diaOptLvl.selY < npcd.nodes[nodeIdx].nodeOption.Count)
                                    {
                                        int lootIdx = -1;
                                        bool removeLoot = false;
                                        // Option text runs through gender processing first. A text
                                        // of the form "label|lootname" is a paid option whose cost
                                        // is one of that loot.
                                        string diaOptHTML = ProjectMage.hud.WordWrap.ProcessGender(npcd.nodes[nodeIdx].nodeOption[diaOptLvl.selY].text[Game1.language], p);

                                        // A paid option keeps the options screen open unless the
                                        // item is actually taken.
                                        if (diaOptHTML.Contains('|'))
                                        {
                                            bDeactivate = false;
                                            string[] spl_act = diaOptHTML.Split('|');
                                            if (spl_act.Length == 2)
                                            {
                                                lootIdx = LootHero.loot.LootCatalog.GetLootIdxOrNegative(spl_act[1]);
                                                if (lootIdx > -1)
                                                {
                                                    LootDef lootDef = LootHero.loot.LootCatalog.lootDef[lootIdx];
                                                    int itemIdx = p.equipment.GetItemIdx(spl_act[1]);
                                                    // The player must hold at least one of the item.
                                                    // Items of any loot type other than 3 are first
                                                    // removed from every equipped slot holding that item
                                                    // index, and equipChanged is flagged. Then one is
                                                    // removed from inventory.
                                                    if (itemIdx >= 0 && p.equipment.invItem[itemIdx].count > 0 && itemIdx > -1)
                                                    {
                                                        if (lootDef.type != 3)
                                                        {
                                                            for (int i = 0; i < p.equipment.equippedItem.Length; i++)
                                                            {
                                                                if (p.equipment.equippedItem[i] == itemIdx)
                                                                {
                                                                    p.equipment.equippedItem[i] = -1;
                                                                    p.equipment.equipChanged = true;
                                                                }
                                                            }

                                                        }
                                                        p.equipment.RemoveItem(itemIdx, 1);
                                                        removeLoot = true;
                                                        bDeactivate = true;
                                                    }

                                                }
                                            }
                                        }

                                        // A known loot the player lacks plays the cancel sound and
                                        // sets no goal, and since bDeactivate is false, the menu
                                        // stays up.
                                        if (lootIdx > -1 && !removeLoot)
                                        {
                                            diaOptLvl.PlayCancel();
                                        }
                                        else
                                        {
                                            diaOptLvl.PlayAccept();
                                            // Otherwise the accept sound plays, and the option's
                                            // action names the node to jump to; an unknown name
                                            // leaves the goal at -1.
                                            int goto_idx = npcd.GetNodeIdx(npcd.nodes[nodeIdx].nodeOption[diaOptLvl.selY].action);
                                            if (goto_idx > -1)
                                            {
                                                transGoalNodeIdx = goto_idx;
                                            }
                                        }
                                    }
                                    // Closing the options screen starts the same 0.1 s delay used
                                    // for text lines.
                                    if (bDeactivate)
                                    {

                                        p.menu.GetLevelByScreen(PlayerMenu.SCREEN_DIALOG_OPTIONS).Deactivate();
                                        transFrame = 0.1f;
                                    }

                                }
                            }
                            break;
                    }


                }
            }
        }

        /// <summary>
        /// Called when a shop screen closes. It follows the current node's postGoto if that names a
        /// node, and otherwise ends the talk; an empty postGoto ends it too.
        /// </summary>
        public void FinishShop()
        {
            ProjectMage.character.Character other = ProjectMage.character.CharMgr.character[otherIdx];
            NPCDialog npcd = DialogMgr.npcDialog[other.npcIdx];
            DialogNode node = npcd.nodes[nodeIdx];
            //after closing shop, next dialog
            if (node.postGoto != "")
            {
                int idx = npcd.GetNodeIdx(node.postGoto);
                if (idx > -1)
                {
                    nodeIdx = idx;
                    DoDialog(npcd);
                    return;
                }
            }
            //otherwise skip
            KillDialog();
        }

        /// <summary>
        /// Runs the end of the current node in a fixed order: give items, then store, then
        /// postGoto, then options, then end. The first of these that applies returns.
        /// </summary>
        public void FinishDialog()
        {
            ProjectMage.character.Character other = ProjectMage.character.CharMgr.character[otherIdx];
            NPCDialog npcd = DialogMgr.npcDialog[other.npcIdx];
            // Only the NPC's talk animation frame is reset here; the player's is reset in
            // Activate.
            other.draw.talkFrame = 0f;
            DialogNode node = npcd.nodes[nodeIdx];

            if (node.giveScript != null)
            {
                for (int i = 0; i < node.giveScript.Length; i++)
                {
                    GiveItem(p, node.giveScript[i], node.coopGive);
                }
            }
            if (node.storeScript != null)
            {
                LevelBuySell buySellLevel = (LevelBuySell)p.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_BUY_SELL);
                // If buy/sell is already open, this call comes from a node that already opened its
                // shop, so the talk ends instead of reopening the shop. Otherwise buy/sell opens
                // with the node's store script.
                if (buySellLevel.IsActive())
                {
                    KillDialog();
                    return;
                }
                else
                {
                    buySellLevel.Activate(node.storeScript);
                    p.menu.GetLevelByScreen(PlayerMenu.SCREEN_DIALOG).Deactivate();
                    nodeState = NODE_STATE_OPTIONS;
                    return;
                }
            }

            // A postGoto that names a node continues into it through DoDialog, which runs that
            // node's prechecks and post flag.
            if (node.postGoto != "")
            {
                int idx = npcd.GetNodeIdx(node.postGoto);
                if (idx > -1)
                {
                    nodeIdx = idx;
                    DoDialog(npcd);
                    return;
                }
            }
            else
            {
                // Options are offered only once: if options are already showing, reaching here
                // ends the talk instead.
                if (node.nodeOption.Count > 0 && nodeState != NODE_STATE_OPTIONS)
                {
                    nodeState = NODE_STATE_OPTIONS;
                    p.menu.GetLevelByScreen(PlayerMenu.SCREEN_DIALOG_OPTIONS).Activate();
                    p.menu.GetLevelByScreen(PlayerMenu.SCREEN_DIALOG).Deactivate();
                    SetDialogLevelOptions();
                    return;
                }
                KillDialog();
            }
        }
        /// <summary>
        /// Carries out one give-script entry. "name/count" gives count copies; for example
        /// "potion/3" gives 3. A count that isn't a number falls back to 1, and an entry with more
        /// than one '/' is used whole with count 1. Four keywords run actions instead of giving
        /// loot.
        /// </summary>
        private void GiveItem(Player p, string item, bool coopGive)
        {
            int count = 1;
            if (item.Contains('/'))
            {
                string[] spl = item.Split('/');
                if (spl.Length == 2)
                {
                    if (!int.TryParse(spl[1], out count))
                    {
                        count = 1;
                    }
                    item = spl[0];
                }
            }
            if (item == "useshard")
            {
                ProjectMage.character.Character oCharTemp = ProjectMage.character.CharMgr.character[otherIdx];
                // Flags the partner's NPC dialog as needing a shard use; nothing is given.
                DialogMgr.npcDialog[oCharTemp.npcIdx].needsUseShard = true;
            }
            else if (item == "savegame")
            {
                ProjectMage.storage.StorageJobMgr.SaveAllLocal();
            }
            else if (item == "bossform")
            {
                // The host performs the boss form change locally and sends the new character out.
                // Other peers send the request with null.
                if (NetworkMgr.Instance.IsHost())
                {
                    ProjectMage.character.Character newBoss = null;
                    newBoss = TryBossForm(p, otherIdx);
                    if (newBoss != null)
                    {
                        NetworkEvents.OnTryBossForm(p, otherIdx, newBoss);
                    }
                }
                else
                {
                    NetworkEvents.OnTryBossForm(p, otherIdx, null);
                }
            }
            else if (item == "repcon")
            {
                p.equipment.ReplenishMaterialsAndConsumables();
            }
            else
            {
                // The loot goes to this player only if its flags report the current new-game;
                // other players receive nothing here.
                if (p.flags.IsCurrentNG())
                {
                    p.AddItem(item, count);
                }

                // With coopGive in coop mode, the partner also gets the loot if the same current
                // new-game check passes for them. In local coop, the recipient is the other local
                // player; online, it is sent as a loot index over the network.
                if (coopGive && PlayerMgr.IsLocalOrRemoteCoopMode() && PlayerMgr.GetOtherPlayer(p).flags.IsCurrentNG())
                {
                    if (PlayerMgr.IsLocalCoopMode())
                    {
                        if (gamestate.GameSessionMgr.gameSession.mainPlayerIdx == p.ID)
                        {
                            PlayerMgr.GetLocalCoopPlayer().AddItem(item, count);
                        }
                        else
                        {
                            PlayerMgr.GetMainPlayer().AddItem(item, count);
                        }
                    }
                    else
                    {
                        NetworkEvents.OnDialogGiveItem(LootCatalog.GetLootIdx(item), count);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the NPC with its boss form character, named in monsterField 1 for type 6 or
        /// monsterField 12 for type 0. It returns null when there is no name or no character slot.
        /// With newIdx below 0 a new character is added; otherwise that slot is reinitialised with
        /// the given iteration.
        /// </summary>
        public static ProjectMage.character.Character TryBossForm(Player p, int otherIdx, int newIdx = -1, byte iteration = 0)
        {
            ProjectMage.character.Character other = ProjectMage.character.CharMgr.character[otherIdx];
            Bestiary.monsters.MonsterDef monsterDef = Bestiary.monsters.MonsterCatalog.monsterDef[other.monsterIdx];
            string bossFormChar = null;
            if (monsterDef.type == 6)
            {
                if (monsterDef.monsterField[1].strData != null)
                {
                    bossFormChar = monsterDef.monsterField[1].strData;
                }
            }
            else if (monsterDef.type == 0)
            {
                if (monsterDef.monsterField[12].strData != null)
                {
                    bossFormChar = monsterDef.monsterField[12].strData;
                }
            }
            if (bossFormChar != null)
            {
                if (newIdx < 0)
                {
                    newIdx = character.CharMgr.AddCharacter(other.loc, other.face, bossFormChar);
                }
                else
                {
                    ProjectMage.character.CharMgr.character[newIdx].Init(other.loc, other.face, bossFormChar, -1);
                    ProjectMage.character.CharMgr.character[newIdx].iteration = iteration;
                }
                if (newIdx > -1)
                {
                    ProjectMage.character.Character ch = ProjectMage.character.CharMgr.character[newIdx];
                    Bestiary.monsters.MonsterDef md = Bestiary.monsters.MonsterCatalog.monsterDef[ch.monsterIdx];
                    // The boss inherits the NPC's tier and starts at full HP for that tier.
                    ch.upTier = other.upTier;
                    ch.hp = md.gameMonster.GetMaxHP(ch);
                    // Type 1 bosses with flag 0 are registered as mages. If the mage list is full,
                    // the existing mage whose character is farthest (squared distance) from
                    // ScrollManager.scroll is removed, character included, and registration is
                    // tried once more.
                    if (md.type == 1 && md.flags.Contains(0))
                    {
                        int addMageIdx = ProjectMage.gamestate.GameSessionMgr.gameSession.mageMgr.AddMage(ch);
                        if (addMageIdx < 0)
                        {
                            //mage list is full, find a mage to remove
                            int remIdx = -1;
                            float remDist = 0;
                            for (int i = 0; i < ProjectMage.gamestate.GameSessionMgr.gameSession.mageMgr.mage.Length; i++)
                            {
                                gamestate.mage.Mage m = ProjectMage.gamestate.GameSessionMgr.gameSession.mageMgr.mage[i];
                                if (m.exists && m.charIdx > -1 && m.charIdx != ch.ID)
                                {
                                    float dist = (ProjectMage.character.CharMgr.character[m.charIdx].loc - ScrollManager.scroll).LengthSquared();
                                    // remIdx == -1 lets the first candidate win even when its
                                    // distance is 0, so any live mage other than ch can be chosen.
                                    if (dist > remDist || remIdx == -1)
                                    {
                                        remDist = dist;
                                        remIdx = i;
                                    }
                                }
                            }
                            if (remIdx > -1)
                            {
                                gamestate.mage.Mage removeMage = ProjectMage.gamestate.GameSessionMgr.gameSession.mageMgr.mage[remIdx];
                                if (removeMage.charIdx > -1)
                                {
                                    character.CharMgr.character[removeMage.charIdx].exists = false;
                                }
                                removeMage.exists = false;
                                addMageIdx = ProjectMage.gamestate.GameSessionMgr.gameSession.mageMgr.AddMage(ch);
                            }
                        }
                        if (addMageIdx > -1)
                        {
                            ch.mageIdx = addMageIdx;
                        }
                        // Mage-type bosses start at half HP, whether or not registration
                        // succeeded.
                        ch.hp /= 2;
                    }
                    ch.anim.SetAnim("warpin");
                    ch.warp.SetWarpIn(2f, ch.loc, 3f, 1, true);
                    // The flag and a fresh copy of the drop list move to the boss. The NPC's own
                    // references are cleared below, so the drops exist on one character only.
                    ch.flag = other.flag;
                    if (other.drops != null)
                    {
                        ch.drops = new List<string>();
                        for (int i = 0; i < other.drops.Count; i++)
                        {
                            ch.drops.Add(other.drops[i]);
                        }
                    }
                    if (md.flags != null && md.flags.Contains(34))
                    {
                        // Bosses with flag 34 are placed into an arena if one accepts them. The
                        // local player, or local coop player, is moved in, the arena is activated,
                        // the host sends the arena move, and the boss splash is hidden.
                        int addToArena = ProjectMage.gamestate.GameSessionMgr.gameSession.mapMgr.arenas.GetAddCharToArenaIdx(ch);
                        if (addToArena > -1)
                        {
                            ch.boss = true;
                            ProjectMage.player.Player localListener = p;
                            ProjectMage.gamestate.GameSession game = ProjectMage.gamestate.GameSessionMgr.gameSession;
                            ProjectMage.map.arena.MapArenas arenas = game.mapMgr.arenas;
                            ProjectMage.character.Character localChar = localListener.GetCharacter();

                            arenas.MoveLocalCoopPlayerIntoArena(localListener.ID, localChar);
                            arenas.ActivateArena(addToArena);
                            if (NetworkMgr.Instance.IsHost())
                            {
                                NetworkEvents.OnGoToArena(localChar.loc, addToArena, ch);
                            }
                            game.bossSplash.active = false;
                        }

                    }
                    other.flag = null;
                    other.drops = null;
                    // The original NPC warps out over 3 s and is marked dying with the warp
                    // animation in place of its death animation.
                    other.warp.SetWarpOut(3f);
                    other.dyingFrame = 1f;
                    other.warpDieAnimOverride = true;

                    return ch;
                }
            }
            return null;
        }

        /// <summary>
        /// Ends the talk and resets the same fields as the abort in Update; it does nothing if no
        /// talk is active. Type 6 monsters with flag 2 play their collapse animation.
        /// </summary>
        public void KillDialog()
        {
            if (active)
            {
                ProjectMage.character.Character other = ProjectMage.character.CharMgr.character[otherIdx];
                Bestiary.monsters.MonsterDef monsterDef = Bestiary.monsters.MonsterCatalog.monsterDef[other.monsterIdx];
                if (monsterDef.type == 6 && monsterDef.flags.Contains(2))
                {
                    other.anim.SetAnim("collapse");
                }
                active = false;
                talkLineIdx = 0;
                transFrame = 0f;
                transGoalLineIdx = -1;
                transGoalNodeIdx = -1;

                if (p.isLocal)
                {
                    // Sending node -1 tells peers the talk has ended; only local players send it.
                    NetworkEvents.OnDialogText(otherIdx, -1, talkLineIdx);
                }
            }
        }

        /// <summary>
        /// Starts a talk with other. Players whose flags don't report the current new-game only
        /// shrug, except with the merchant or elder in area 0. In that case otherIdx is already set
        /// but active stays false.
        /// </summary>
        internal void Activate(ProjectMage.character.Character other)
        {
            otherIdx = other.ID;
            ProjectMage.character.Character player = ProjectMage.character.CharMgr.character[p.charIdx];
            ProjectMage.character.Character other_char = other;
            NPCDialog npcd = DialogMgr.npcDialog[other_char.npcIdx];

            if (!p.flags.IsCurrentNG())
            {
                bool npcException = false;
                if (gamestate.GameSessionMgr.gameSession.currentArea == 0)
                {
                    switch (npcd.name)
                    {
                        case "merchant":
                        case "elder":
                            npcException = true;
                            break;
                    }

                }

                if (!npcException)
                {
                    player.anim.SetAnim("shrug");
                    return;
                }

            }

            // Talk frames, mouth angles and dialog angles of both speakers start from zero for the
            // new talk.
            player.draw.talkFrame = 0f;
            other_char.draw.talkFrame = 0f;
            player.draw.charDrawAttached.mouthAngle = 0f;
            other_char.draw.charDrawAttached.mouthAngle = 0f;
            player.draw.charDrawAttached.dialogAngle = 0f;
            other_char.draw.charDrawAttached.dialogAngle = 0f;


            int tryNode_talk = -1;
            int tryNode_cooptalk = -1;
            int tryNode_hometalk = -1;
            int tryNode_hurttalk = -1;
            int tryNode_wastestalk = -1;
            int tryNode_swamptalk = -1;
            int tryNode_mountalk = -1;
            int tryNode_copsetalk = -1;
            int tryNode_arenatalk = -1;
            // Node 0 is the fallback when no named start node matches. If a name appears on
            // several nodes, the scan keeps the last one.
            nodeIdx = 0;
            for (int i = 0; i < npcd.nodes.Count; i++)
            {
                switch (npcd.nodes[i].name)
                {
                    case "talk":
                        tryNode_talk = i;
                        break;
                    case "cooptalk":
                        tryNode_cooptalk = i;
                        break;
                    case "hometalk":
                        tryNode_hometalk = i;
                        break;
                    case "hurttalk":
                        tryNode_hurttalk = i;
                        break;
                    case "wastestalk":
                        tryNode_wastestalk = i;
                        break;
                    case "mountaintalk":
                        tryNode_mountalk = i;
                        break;
                    case "swamptalk":
                        tryNode_swamptalk = i;
                        break;
                    case "copsetalk":
                        tryNode_copsetalk = i;
                        break;
                    case "arenatalk":
                        tryNode_arenatalk = i;
                        break;
                }
            }

            // Start node priority: intro phase 6 hurt talk, then the node for the current area (0,
            // 2, 3, 4, 5 or 7), then coop talk for a player other than the main one, then plain
            // talk.
            if (ProjectMage.gamestate.IntroManager.active && ProjectMage.gamestate.IntroManager.phase == 6 && tryNode_hurttalk > -1)
            {
                nodeIdx = tryNode_hurttalk;
            }
            else if (gamestate.GameSessionMgr.gameSession.currentArea == 0 && tryNode_hometalk > -1)
            {
                nodeIdx = tryNode_hometalk;
            }
            else if (gamestate.GameSessionMgr.gameSession.currentArea == 2 && tryNode_wastestalk > -1)
            {
                nodeIdx = tryNode_wastestalk;
            }
            else if (gamestate.GameSessionMgr.gameSession.currentArea == 3 && tryNode_swamptalk > -1)
            {
                nodeIdx = tryNode_swamptalk;
            }
            else if (gamestate.GameSessionMgr.gameSession.currentArea == 4 && tryNode_mountalk > -1)
            {
                nodeIdx = tryNode_mountalk;
            }
            else if (gamestate.GameSessionMgr.gameSession.currentArea == 5 && tryNode_copsetalk > -1)
            {
                nodeIdx = tryNode_copsetalk;
            }
            else if (gamestate.GameSessionMgr.gameSession.currentArea == 7 && tryNode_arenatalk > -1)
            {
                nodeIdx = tryNode_arenatalk;
            }

            else if (p.ID != gamestate.GameSessionMgr.gameSession.mainPlayerIdx && tryNode_cooptalk > -1)
            {
                nodeIdx = tryNode_cooptalk;
            }
            else if (tryNode_talk > -1)
            {
                nodeIdx = tryNode_talk;
            }

            // DoDialog runs before active is set, so the first node's prechecks and text are
            // handled while the talk is still marked inactive.
            DoDialog(npcd);
            active = true;
        }
        /// <summary>
        /// Returns true only if every condition that is set on the precheck holds; the first
        /// failure returns false. Null lists and false flags are skipped, so an empty precheck
        /// passes.
        /// </summary>
        internal bool CheckDialogConditions(Chronicler.dialog.NodePrecheck nodePrecheck)
        {
            //must have flag
            if (nodePrecheck.mustHaveFlag != null)
            {
                for (int j = 0; j < nodePrecheck.mustHaveFlag.Count; j++)
                {
                    // bothPlayersRequired checks flags through PlayerMgr across players; otherwise
                    // only this player's flags count.
                    if (nodePrecheck.bothPlayersRequired)
                    {
                        if (!PlayerMgr.HasFlag(nodePrecheck.mustHaveFlag[j]))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (!p.flags.HasFlag(nodePrecheck.mustHaveFlag[j]))
                        {
                            return false;
                        }
                    }
                }
            }
            //must have hazeburnt
            if (nodePrecheck.hazeburntRequired)
            {
                if (!p.stats.hazeburnt)
                {
                    return false;
                }
            }
            //must not have hazeburnt
            if (nodePrecheck.notHazeburntRequired)
            {
                if (p.stats.hazeburnt)
                {
                    return false;
                }
            }
            //must not have flag
            if (nodePrecheck.mustNotHaveFlag != null)
            {
                for (int j = 0; j < nodePrecheck.mustNotHaveFlag.Count; j++)
                {
                    // An entry "M:n" is a kill cap rather than a flag: it fails once total named
                    // mage kills reach n, so "M:5" fails at 5 kills. If n isn't a number, the
                    // entry is ignored.
                    if (nodePrecheck.mustNotHaveFlag[j].Length > 2
                        && nodePrecheck.mustNotHaveFlag[j].StartsWith("M:"))
                    {
                        int num = 0;
                        if (int.TryParse(nodePrecheck.mustNotHaveFlag[j].Substring(2), out num))
                        {

                            int totalmages = PlayerMgr.GetTotalNamedMageKills();
                            if (totalmages >= num)
                            {
                                return false;
                            }
                        }
                    }
                    else if (nodePrecheck.bothPlayersRequired)
                    {
                        if (PlayerMgr.HasFlag(nodePrecheck.mustNotHaveFlag[j]))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (p.flags.HasFlag(nodePrecheck.mustNotHaveFlag[j]))
                        {
                            return false;
                        }
                    }

                }
            }

            // has any unlocked trophy
            if (nodePrecheck.hasAnyTrophy)
            {
                if (!ProjectMage.gamestate.GameSessionMgr.gameSession.mapTrophies.IsAnyUnlocked())
                {
                    return false;
                }
            }

            //must have loot
            if (nodePrecheck.mustHaveLoot != null)
            {
                for (int j = 0; j < nodePrecheck.mustHaveLoot.Count; j++)
                {
                    // Each listed loot must be in inventory with a count above 0. A missing item
                    // or a zero stack both fail.
                    int itemIdx = p.equipment.GetItemIdx(nodePrecheck.mustHaveLoot[j]);
                    if (itemIdx < 0)
                    {
                        return false;
                    }
                    if (p.equipment.invItem[itemIdx].count <= 0)
                    {
                        return false;
                    }
                }
            }
            //must not have loot
            if (nodePrecheck.mustNotHaveLoot != null)
            {
                for (int j = 0; j < nodePrecheck.mustNotHaveLoot.Count; j++)
                {
                    int itemIdx = p.equipment.GetItemIdx(nodePrecheck.mustNotHaveLoot[j]);
                    // Any listed loot held with a count above 0 fails the check; held items with a
                    // zero count don't.
                    if (itemIdx >= 0 && p.equipment.invItem[itemIdx].count > 0)
                    {
                        return false;
                    }
                }
            }

            //must have mage killed
            if (nodePrecheck.mustHaveMageKills != null)
            {
                for (int j = 0; j < nodePrecheck.mustHaveMageKills.Count; j++)
                {
                    // Every listed threshold must be met. bothPlayersRequired counts kills through
                    // GetTotalNamedMageKills(p), and otherwise local-only kills are counted.
                    if (nodePrecheck.bothPlayersRequired)
                    {
                        if (PlayerMgr.GetTotalNamedMageKills(p) < nodePrecheck.mustHaveMageKills[j])
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (PlayerMgr.GetTotalLocalOnlyNamedMageKills(p) < nodePrecheck.mustHaveMageKills[j])
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// An empty flag string sets nothing. A coop flag is set on the players through PlayerMgr;
        /// otherwise it is set on this player and sent over the network.
        /// </summary>
        internal void PostSetFlag(DialogNode node)
        {
            if (node.postSetFlagStr != "")
            {
                if (node.postSetCoop)
                {
                    PlayerMgr.SetPlayersFlags(node.postSetFlagStr);
                }
                else
                {
                    p.flags.SetFlag(node.postSetFlagStr);
                    NetworkEvents.OnFlagSet(node.postSetFlagStr);
                }
            }
        }

        /// <summary>
        /// Enters nodeIdx. Prechecks with a non-empty precheckFlag can redirect to another node;
        /// only the node finally reached shows text or options.
        /// </summary>
        internal void DoDialog(NPCDialog npcd)
        {
            DialogNode curNode = npcd.nodes[nodeIdx];
            for (int i = 0; i < curNode.nodePrecheck.Count; i++)
            {
                NodePrecheck nodePrecheck = curNode.nodePrecheck[i];

                if (nodePrecheck.precheckFlag != "")
                {
                    if (CheckDialogConditions(nodePrecheck))
                    {
                        // On a passing precheck with a valid target, the post flag of the node
                        // being left is set, the talk jumps, and i = -1 restarts the scan on the
                        // new node's prechecks.
                        int goto_idx = npcd.GetNodeIdx(nodePrecheck.precheckGoto);
                        if (goto_idx > -1)
                        {
                            PostSetFlag(npcd.nodes[nodeIdx]);
                            nodeIdx = goto_idx;
                            curNode = npcd.nodes[nodeIdx];
                            i = -1;
                        }
                    }
                }
            }

            // The final node's post flag is set on entry, before any of its text is shown.
            PostSetFlag(curNode);

            if (curNode.text[Game1.language].text != null)
            {
                talkLineIdx = 0;
                p.menu.GetLevelByScreen(PlayerMenu.SCREEN_DIALOG_OPTIONS).Deactivate();
                p.menu.GetLevelByScreen(PlayerMenu.SCREEN_DIALOG).Activate();
                nodeState = NODE_STATE_TALKING;
                SetDialogLevelText();
            }
            else
            {
                if (curNode.nodeOption.Count > 0)
                {
                    nodeState = NODE_STATE_OPTIONS;
                    p.menu.GetLevelByScreen(PlayerMenu.SCREEN_DIALOG_OPTIONS).Activate();
                    p.menu.GetLevelByScreen(PlayerMenu.SCREEN_DIALOG).Deactivate();
                    SetDialogLevelOptions();
                }
                else
                {
                    FinishDialog();
                    return;
                }
            }

        }

        /// <summary>
        /// Shows line talkLineIdx of the current node on the dialog screen and sends the node and
        /// line indices to peers.
        /// </summary>
        private void SetDialogLevelText()
        {
            player.menu.levels.LevelDialog ld = (player.menu.levels.LevelDialog)p.menu.GetLevelByScreen(PlayerMenu.SCREEN_DIALOG);
            ProjectMage.character.Character other = ProjectMage.character.CharMgr.character[otherIdx];
            DialogNode node = DialogMgr.npcDialog[other.npcIdx].nodes[nodeIdx];
            ld.SetText(node.text[Game1.language].text[talkLineIdx], other);
            NetworkEvents.OnDialogText(otherIdx, nodeIdx, talkLineIdx);
        }
        /// <summary>
        /// Option texts are passed in nodeOption order, so the screen's selY indexes nodeOption
        /// directly in Update.
        /// </summary>
        private void SetDialogLevelOptions()
        {
            ProjectMage.character.Character other = ProjectMage.character.CharMgr.character[otherIdx];
            DialogNode node = DialogMgr.npcDialog[other.npcIdx].nodes[nodeIdx];
            player.menu.levels.LevelDialogOptions ld = (player.menu.levels.LevelDialogOptions)p.menu.GetLevelByScreen(PlayerMenu.SCREEN_DIALOG_OPTIONS);
            List<string> textList = new List<string>();
            for (int i = 0; i < node.nodeOption.Count; i++)
            {
                textList.Add(node.nodeOption[i].text[Game1.language]);
            }
            ld.SetText(textList.ToArray());
        }
    }
}
