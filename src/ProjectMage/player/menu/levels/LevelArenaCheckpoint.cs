/*
 * Drives the menu at an arena checkpoint in one of two modes. Normal mode offers deathmatch,
 * co-op, rest-and-resupply and cancel; return mode offers rest-and-resupply, cancel-matchmaking
 * and cancel. Init(strScreen, player) builds the default labels, icons and title, and
 * Init(checkpointIdx, returnMode) sets the mode and rebuilds the labels. UpdateText and the accept
 * handler both read returnMode to turn selY into a description or an action. Accepting an item
 * closes the menu, restocks the players through the static Restock, or opens a child menu and
 * freezes this one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Common;
using ProjectMage.hud;
using ProjectMage.player;
using ProjectMage.character;
using ProjectMage.map;
using ProjectMage.map.arena;
using ProjectMage.gamestate;
using Chronicler.dialog;
using Bestiary.monsters;
using LootHero.loot;
using NetworkingCommon;

namespace ProjectMage.player.menu.levels
{
    public class LevelArenaCheckpoint : LevelBase
    {
        public int textBoxComponentIdx;
        int optionListComponentIdx;
        /// <summary>
        /// Positions in the four-item normal list; the RETURN_ constants index the three-item
        /// return list, so the same selY means a different action depending on returnMode.
        /// </summary>
        const int ITEM_DEATHMATCH = 0;
        const int ITEM_COOP = 1;
        const int ITEM_REST_AND_RESUPPLY = 2;
        const int ITEM_CANCEL = 3;
        const int RETURN_ITEM_REST_AND_RESUPPLY = 0;
        const int RETURN_ITEM_CANCEL_MATCHMAKING = 1;
        const int RETURN_ITEM_CANCEL = 2;
        /// <summary>
        /// Character index of the checkpoint, handed to whichever child menu is opened.
        /// </summary>
        int checkpointIdx;
        /// <summary>
        /// Seconds left during which the menu is held fully transparent after activation.
        /// </summary>
        float checkInFrame = 0;
        bool returnMode;
        /// <summary>
        /// Cached by Init(checkpointIdx, returnMode); decides both the co-op label marker and
        /// whether accepting co-op opens the gauntlet selector.
        /// </summary>
        bool gauntletAllowed;

        public LevelArenaCheckpoint(string strScreen, Player player)
        {
            Init(strScreen, player);
        }

        public override void Init(string strScreen, Player player)
        {
            base.Init(strScreen, player);

            textBoxComponentIdx = GetComponentIdx("Description");
            optionListComponentIdx = GetComponentIdx("Options");

            // blockText[0] holds the option labels and blockText[1] the wrapped description; this
            // default label list matches normal mode.
            blockText = new List<StringBuilder[]>();
            blockText.Add(new StringBuilder[]
                    {
                            LocStrings.GetLocString(596),
                            LocStrings.GetLocString(741),
                            LocStrings.GetLocString(853),
                            LocStrings.GetLocString(479)
                      });

            // One icon per default option, in the same order as the labels.
            icons = new List<int>();
            icons.Add(60);
            icons.Add(15);
            icons.Add(14);
            icons.Add(23);

            // Empty description slot, filled by UpdateText below.
            blockText.Add(new StringBuilder[0]);

            // Scroll offsets for the two text blocks, both starting at the top.
            componentScroll = new Dictionary<int, float>();
            componentScroll.Add(0, 0);
            componentScroll.Add(1, 0);

            text = new List<StringBuilder>();
            text.Add(new StringBuilder(LocStrings.GetLocStr(408)));
            UpdateText();
        }
        public void UpdateText()
        {
            // Stays -1 when selY matches no case, which produces an empty description.
            int textIdx = -1;
            if (returnMode)
            {
                switch (selY)
                {
                    case RETURN_ITEM_REST_AND_RESUPPLY:
                        textIdx = 854;
                        break;
                    case RETURN_ITEM_CANCEL:
                        textIdx = 851;
                        break;
                    case RETURN_ITEM_CANCEL_MATCHMAKING:
                        textIdx = 482;
                        break;
                }
            }
            else
            {
                switch (selY)
                {
                    case ITEM_DEATHMATCH:
                        textIdx = 597;
                        break;
                    case ITEM_COOP:
                        textIdx = 742;
                        break;
                    case ITEM_REST_AND_RESUPPLY:
                        textIdx = 854;
                        break;
                    case ITEM_CANCEL:
                        textIdx = 851;
                        break;
                }
            }

            int charsPerLine = screen.uiComponent[textBoxComponentIdx].GetCharsPerLine();
            // Wraps the chosen string to the width the description box reports and replaces
            // blockText[1].
            blockText[1] = WordWrap.Wrap(player, (textIdx > -1 ? LocStrings.GetLocStr(textIdx) : ""), charsPerLine, 8);
        }

        public override void Activate()
        {
            base.Activate();
            // Starts the 0.55 s transparent delay and resets the cursor to the first item.
            checkInFrame = 0.55f;
            selY = 0;

            UpdateText();
            // Any exception raised while relabeling is swallowed, so activation still completes.
            try
            {
                if (blockText != null && blockText.Count > 0)
                {
                    // In solo play with no remote players, slot 0 keeps its plain label; otherwise
                    // a marker character is prefixed. The deathmatch accept branch tests the same
                    // condition.
                    if (!PlayerMgr.IsLocalOrRemoteCoopMode() && NetworkMgr.Instance.RemotePlayers.Count() == 0)
                    {
                        blockText[0][ITEM_DEATHMATCH] = LocStrings.GetLocString(596);
                    }
                    else
                    {
                        blockText[0][ITEM_DEATHMATCH] = new StringBuilder("˜ " + LocStrings.GetLocStr(596));
                    }
                }
            }
            catch { }
        }

        public void Init(int checkpointIdx, bool returnMode)
        {
            // Queried once per call, so the co-op label and its accept check reflect the gauntlet
            // state at this moment.
            gauntletAllowed = GameSessionMgr.gameSession.gauntletMgr.CanActivate();
            this.returnMode = returnMode;
            // Return mode uses three labels, lined up with the RETURN_ constants.
            if (returnMode)
            {
                this.blockText[0] = new StringBuilder[]
                        {
                            LocStrings.GetLocString(853),
                            LocStrings.GetLocString(480),
                            LocStrings.GetLocString(479)
                        };
            }
            else
            {
                // In normal mode, the co-op label gets a marker character prefix when the gauntlet
                // cannot start.
                this.blockText[0] = new StringBuilder[]
                        {
                            LocStrings.GetLocString(596),
                            new StringBuilder((gauntletAllowed ? "" : "˜") + LocStrings.GetLocStr(741)),
                            LocStrings.GetLocString(853),
                            LocStrings.GetLocString(479)
                        };
            }
            this.checkpointIdx = checkpointIdx;

        }

        public override void Update(Character character, float frameTime)
        {
            // A language change rebuilds labels, icons and title from Init(screen.name, player)
            // using the new strings.
            if (pGameLanguage != Game1.language)
                Init(screen.name, player);
            // While the delay runs, alpha is forced to 0 every frame.
            if (checkInFrame > 0)
            {
                checkInFrame -= frameTime;
                alpha = 0;
            }
            if (CanInput())
            {
                // The item count comes from the option list component, and the cursor wraps: with
                // 4 items, up from 0 gives (0+3)%4 = 3, and down from 3 gives 0.
                int maxItem = screen.uiComponent[optionListComponentIdx].GetSelYMax();

                if (player.keys.keyCancel)
                {
                    PlayCancel();
                    ReturnLevel();
                }

                int old = selY;
                if (player.keys.keyUp)
                {
                    selY = (selY + (maxItem - 1)) % maxItem;
                }
                if (player.keys.keyDown)
                {
                    selY = (selY + 1) % maxItem;
                }
                // Only an actual move plays the cursor sound and rewrites the description.
                if (selY != old)
                {
                    PlaySelect();
                    UpdateText();
                }
                if (player.keys.keyAccept)
                {
                    if (returnMode)
                    {
                        switch (selY)
                        {
                            case RETURN_ITEM_REST_AND_RESUPPLY:
                                PlayAccept();
                                ReturnLevel();
                                // The menu closes before restocking. The network event then gets a
                                // point 200 units in front of the character, with face 1 sent as 0
                                // and any other face as 1.
                                Restock(character.loc, character.face);
                                NetworkEvents.OnPlayerRestock(character.loc + new Vector2(200 * (character.face == 1 ? 1 : -1), 0),
                                    character.face == 1 ? 0 : 1);
                                break;
                            case RETURN_ITEM_CANCEL_MATCHMAKING:
                                // Opens the confirmation level for screen 26 with reason 15 and
                                // freezes this menu beneath it; the checkpoint index is set after
                                // activation.
                                LevelMidChoice levelMidChoice = (LevelMidChoice)player.menu.GetLevelByScreen(26);
                                levelMidChoice.SetChoice(15,
                                    DialogMgr.GetLocStr(481),
                                    DialogMgr.GetLocStr(1121),
                                    DialogMgr.GetLocStr(834));
                                levelMidChoice.Activate();
                                levelMidChoice.checkpointCharIdx = checkpointIdx;
                                frozen = true;
                                break;
                            case RETURN_ITEM_CANCEL:
                                PlayAccept();
                                ReturnLevel();
                                break;
                        }
                    }
                    else
                    {
                        switch (selY)
                        {
                            case ITEM_DEATHMATCH:
                                // Deathmatch starts only in solo play without remote players;
                                // otherwise a cancel sound plays and the notification level for
                                // screen 52 is shown, again freezing this menu.
                                if (!PlayerMgr.IsLocalOrRemoteCoopMode() && NetworkMgr.Instance.RemotePlayers.Count() == 0)
                                {
                                    PlayAccept();
                                    int midChoiceReason = 16;

                                    LevelMidChoice levelMidChoice = (LevelMidChoice)player.menu.GetLevelByScreen(26);
                                    levelMidChoice.SetChoice(midChoiceReason,
                                                    DialogMgr.GetLocStr(1062),
                                                    DialogMgr.GetLocStr(1121),
                                                    DialogMgr.GetLocStr(834));
                                    levelMidChoice.Activate();
                                    levelMidChoice.checkpointCharIdx = checkpointIdx;
                                    frozen = true;
                                }
                                else
                                {
                                    PlayCancel();
                                    LevelModalNotification levelNotification =
                                        (LevelModalNotification)player.menu.GetLevelByScreen(52);
                                    levelNotification.SetNotification(
                                        LocStrings.GetLocStr(1149),
                                        LocStrings.GetLocStr(858),
                                        76);
                                    levelNotification.Activate();
                                    frozen = true;
                                }
                                break;
                            case ITEM_COOP:
                                // Without gauntlet permission, the item only plays the cancel
                                // sound.
                                if (gauntletAllowed)
                                {
                                    PlayAccept();
                                    // The gauntlet selector is activated, then initialized, then
                                    // given the checkpoint index.
                                    LevelGauntletSelect levelGauntletSelect = 
                                        (LevelGauntletSelect)player.menu.GetLevelByScreen(79);
                                    levelGauntletSelect.Activate();
                                    levelGauntletSelect.Init();
                                    levelGauntletSelect.checkpointCharIdx = checkpointIdx;
                                    frozen = true;
                                }
                                else
                                {
                                    PlayCancel();
                                }
                                break;
                            case ITEM_REST_AND_RESUPPLY:
                                PlayAccept();
                                ReturnLevel();
                                Restock(character.loc, character.face);
                                NetworkEvents.OnPlayerRestock(character.loc + new Vector2(200 * (character.face == 1 ? 1 : -1), 0), 
                                    character.face == 1 ? 0 : 1);
                                break;
                            case ITEM_CANCEL:
                                PlayAccept();
                                ReturnLevel();
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Refills the local players at a checkpoint. It plays the rest sound and lets the map
        /// manager process the rest, then loops over one player, or two in local co-op. Each
        /// existing character is revived if dying, filled to max HP and MP, cleansed of buffs,
        /// played the full restock animation and released from any grab. The session fields at the
        /// end record the checkpoint's location and facing and whether a warp is needed.
        /// </summary>
        public static void Restock(Vector2 loc, int face)
        {
            sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "rest", ScrollManager.scroll, false);
            GameSessionMgr.gameSession.mapMgr.ProcessRest();

            bool chkWarp = false;
            for (int n = 0; n < (PlayerMgr.IsLocalCoopMode() ? 2 : 1); n++)
            {
                Player p = PlayerMgr.player[n];
                Character c = p.GetCharacter();
                if (c != null)
                {
                    MonsterDef md = MonsterCatalog.monsterDef[c.monsterIdx];
                    // Any one character more than 1000 units from loc, or in a state other than 0,
                    // sets the warp flag for the whole restock.
                    if (Vector2.Distance(c.loc, loc) > 1000 || c.state != 0) chkWarp = true;
                    // A dying character is revived: its dying timer is cleared, hazeburnt is set,
                    // the revive is sent over the network and its XP is recovered.
                    if (c.dyingFrame > 0)
                    {
                        c.dyingFrame = 0;
                        p.stats.hazeburnt = true;
                        NetworkEvents.OnPlayerRevived(p.ID, false);
                        p.stats.RecoverXP();
                    }
                    // Maximums come from the character's monster definition, computed for this
                    // character.
                    c.hp = md.gameMonster.GetMaxHP(c);
                    c.mp = md.gameMonster.GetMaxMP(c);
                    c.buffs.Cleanse(true);
                    c.anim.SetAnim("fullrestock", false, true);
                    // Clears the grab link on both characters so neither still refers to the
                    // other.
                    if (c.grabAnchor > -1)
                    {
                        CharMgr.character[c.grabAnchor].grabSatellite = -1;
                        c.grabAnchor = -1;
                    }
                }
            }

            // The frame counter is set to 3, and the warp target is the checkpoint's loc and face
            // passed in, not the character's own.
            GameSessionMgr.gameSession.checkpointRestockFrame = 3;
            GameSessionMgr.gameSession.warpPlayerOnRestock = chkWarp;
            GameSessionMgr.gameSession.checkpointWarpLoc = loc;
            GameSessionMgr.gameSession.checkpointWarpFace = face;
        }

        public void ReturnLevel()
        {
            Deactivate();
        }
    }
}
