/*
 * Drives the checkpoint menu with restock, travel, return and cancel options. Init(strScreen,
 * player) builds the default labels, icons and title. Init(checkpointIdx) then primes the travel
 * menu to learn whether travel is possible, marks the travel label when it is not, and switches
 * the title and cancel description for beacon checkpoints. Update moves the cursor and acts on
 * accept: restock closes the menu and calls the static Restock, while travel and return open child
 * menus and freeze this one.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Common;
using ProjectMage.hud;
using ProjectMage.player;
using ProjectMage.character;
using ProjectMage.map;
using ProjectMage.map.arena;
using ProjectMage.gamestate;
using Chronicler.dialog;
using Chronicler.missions;
using Bestiary.monsters;
using LootHero.loot;
using NetworkingCommon;

namespace ProjectMage.player.menu.levels
{
    public class LevelCheckpoint : LevelBase
    {
        public int textBoxComponentIdx;
        private int optionListComponentIdx;
        private const int ITEM_RESTOCK = 0;
        private const int ITEM_TRAVEL = 1;
        private const int ITEM_RETURN = 2;
        private const int ITEM_CANCEL = 3;
        /// <summary>
        /// Character index of the checkpoint, handed to the travel and confirmation menus.
        /// </summary>
        int checkpointIdx;
        float checkInFrame = 0;
        /// <summary>
        /// Set when the checkpoint's monster definition contains flag 6; this changes the title and
        /// the cancel description.
        /// </summary>
        bool isBeacon;
        /// <summary>
        /// True once Init(checkpointIdx) finds a travel destination other than this checkpoint.
        /// </summary>
        bool canTravel;

        public LevelCheckpoint(string strScreen, Player player)
        {
            Init(strScreen, player);
        }

        public override void Init(string strScreen, Player player)
        {
            base.Init(strScreen, player);

            textBoxComponentIdx = GetComponentIdx("Description");
            optionListComponentIdx = GetComponentIdx("Options");

            // Default labels, one per ITEM_ constant in order; Init(checkpointIdx) replaces them.
            blockText = new List<StringBuilder[]>();
            blockText.Add(new StringBuilder[]
                    {
                            LocStrings.GetLocString(853),
                            LocStrings.GetLocString(660),
                            LocStrings.GetLocString(925),
                            LocStrings.GetLocString(479)
                      });

            // Icons line up with the four labels above.
            icons = new List<int>();
            icons.Add(14);
            icons.Add(25);
            icons.Add(29);
            icons.Add(23);

            blockText.Add(new StringBuilder[0]);

            componentScroll = new Dictionary<int, float>();
            componentScroll.Add(0, 0);
            componentScroll.Add(1, 0);

            text = new List<StringBuilder>();
            text.Add(new StringBuilder(LocStrings.GetLocStr(850)));
            UpdateText();
        }
        public void UpdateText()
        {
            int textIdx = -1;
            switch (selY)
            {
                case ITEM_RESTOCK:
                    textIdx = 854;
                    break;
                case ITEM_TRAVEL:
                    textIdx = 661;
                    break;
                case ITEM_RETURN:
                    textIdx = 855;
                    // With no active mission, missionType stays -1 and 855 is kept; an active
                    // mission of any type other than 0 switches to 856.
                    int missionType = -1;
                    if (GameSessionMgr.gameSession.activeMission > -1)
                        missionType = MissionCatalog.mission[GameSessionMgr.gameSession.activeMission].GetMissionType();
                    if (missionType != 0 && missionType != -1)
                    {
                        textIdx = 856;
                    }
                    break;
                case ITEM_CANCEL:
                    // Beacon checkpoints use a different cancel description.
                    if (isBeacon)
                    {
                        textIdx = 454;
                    }
                    else
                    {
                        textIdx = 851;
                    }
                    break;
            }

            int charsPerLine = screen.uiComponent[textBoxComponentIdx].GetCharsPerLine();
            // When no case matched, an empty string is wrapped, clearing the description.
            blockText[1] = WordWrap.Wrap(player, (textIdx > -1 ? LocStrings.GetLocStr(textIdx) : ""), charsPerLine, 8);
        }

        public override void Activate()
        {
            base.Activate();
            // Starts the 0.55 s transparent delay and resets the cursor to the first item.
            checkInFrame = 0.55f;
            selY = 0;

            UpdateText();
        }

        public void Init(int checkpointIdx)
        {
            // The travel level for screen 78 is given this checkpoint and asked for destinations,
            // so its table can be inspected before it is ever opened.
            LevelTravel levelTravel = (LevelTravel)player.menu.GetLevelByScreen(78);

            levelTravel.checkpointCharIdx = checkpointIdx;
            levelTravel.SetDestinations();
            canTravel = false;
            if (levelTravel.chkCharsAndRegions.Count > 0)
            {
                // Travel is possible only if some destination key differs from this checkpoint; a
                // table holding only this checkpoint, or an empty one, leaves canTravel false.
                foreach (KeyValuePair<int, int> kvp in levelTravel.chkCharsAndRegions)
                {
                    if (kvp.Key != checkpointIdx)
                        canTravel = true;
                }
            }

            // When travel is unavailable, the travel label is wrapped in a pair of marker
            // characters.
            this.blockText[0] = new StringBuilder[]
                        {
                            LocStrings.GetLocString(853),
                            new StringBuilder((canTravel ? "" : "˴") + LocStrings.GetLocStr(660) + (canTravel ? "" : "˵")),
                            LocStrings.GetLocString(925),
                            LocStrings.GetLocString(479)
                        };
            this.checkpointIdx = checkpointIdx;
            isBeacon = false;
            // With a negative index, the title is left as it was and isBeacon stays false.
            if (checkpointIdx > -1)
            {
                Character c = CharMgr.character[checkpointIdx];
                MonsterDef md = MonsterCatalog.monsterDef[c.monsterIdx];

                // Makes sure text[0] exists before it is assigned.
                if (text == null) text = new List<StringBuilder>();
                while (text.Count < 1)
                    text.Add(null);

                if (md.flags.Contains(6))
                {
                    text[0] = new StringBuilder(LocStrings.GetLocStr(453));
                    isBeacon = true;
                }
                else
                    text[0] = new StringBuilder(LocStrings.GetLocStr(850));
            }
        }

        public override void Update(Character character, float frameTime)
        {
            // A language change rebuilds labels, icons and title from Init(screen.name, player).
            if (pGameLanguage != Game1.language)
                Init(screen.name, player);
            if (checkInFrame > 0)
            {
                checkInFrame -= frameTime;
                alpha = 0;
            }
            if (CanInput())
            {
                // The cursor wraps: with 4 items, up from 0 gives (0+3)%4 = 3, and down from 3
                // gives 0.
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
                if (selY != old)
                {
                    PlaySelect();
                    UpdateText();
                }
                if (player.keys.keyAccept)
                {
                    switch (selY)
                    {
                        case ITEM_TRAVEL:
                            // With destinations available, the travel level is activated, given
                            // the checkpoint, then initialized; otherwise a cancel sound plays and
                            // the notification level for screen 52 explains.
                            if (canTravel)
                            {
                                PlayAccept();
                                LevelTravel levelTravel = (LevelTravel)player.menu.GetLevelByScreen(78);
                                levelTravel.Activate();
                                levelTravel.checkpointCharIdx = checkpointIdx;
                                levelTravel.Init();
                                frozen = true;
                            }
                            else
                            {
                                PlayCancel();
                                LevelModalNotification levelNotification = (LevelModalNotification)player.menu.GetLevelByScreen(52);
                                levelNotification.SetNotification(LocStrings.GetLocStr(1144),
                                    LocStrings.GetLocStr(858), 65);
                                levelNotification.Activate();
                                frozen = true;
                            }
                            break;
                        case ITEM_RESTOCK:
                            PlayAccept();
                            ReturnLevel();
                            // The menu closes first. The network event gets a point 200 units
                            // ahead of the character, with face 1 sent as 0 and any other face as
                            // 1.
                            Restock(character.loc, character.face);
                            NetworkEvents.OnPlayerRestock(character.loc + new Vector2(200 * (character.face == 1 ? 1 : -1), 0),
                                character.face == 1 ? 0 : 1);
                            break;
                        case ITEM_RETURN:
                            PlayAccept();
                            LevelMidChoice levelMidChoice = (LevelMidChoice)player.menu.GetLevelByScreen(26);

                            int missionType = -1;
                            if (GameSessionMgr.gameSession.activeMission > -1)
                                missionType = MissionCatalog.mission[GameSessionMgr.gameSession.activeMission].GetMissionType();
                            // The same mission-type test as UpdateText chooses the confirmation
                            // prompt; both branches use reason 12 and the same two answers.
                            if (missionType == 0 || missionType == -1)
                                levelMidChoice.SetChoice(12,
                                    DialogMgr.GetLocStr(924),
                                    DialogMgr.GetLocStr(1070),
                                    DialogMgr.GetLocStr(479));
                            else
                                levelMidChoice.SetChoice(12,
                                    DialogMgr.GetLocStr(332),
                                    DialogMgr.GetLocStr(1070),
                                    DialogMgr.GetLocStr(479));

                            levelMidChoice.Activate();
                            levelMidChoice.checkpointCharIdx = checkpointIdx;
                            frozen = true;
                            break;
                        case ITEM_CANCEL:
                            PlayAccept();
                            ReturnLevel();
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Refills the local players at a checkpoint: one player, or two in local co-op. With
        /// useAnim false it also replenishes each player's materials and consumables and plays the
        /// pray animation instead of the full restock one; the accept handler here uses the default
        /// true. The session fields at the end record the checkpoint's location, facing and warp
        /// flag.
        /// </summary>
        public static void Restock(Vector2 loc, int face, bool useAnim = true)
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
                    c.hp = md.gameMonster.GetMaxHP(c);
                    c.mp = md.gameMonster.GetMaxMP(c);
                    c.buffs.Cleanse(true);
                    if (useAnim)
                        c.anim.SetAnim("fullrestock", false, true);
                    else
                    {
                        p.equipment.ReplenishMaterialsAndConsumables();
                        c.anim.SetAnim("pray", false, true);
                    }
                    // Clears the grab link on both characters so neither still refers to the
                    // other.
                    if (c.grabAnchor > -1)
                    {
                        CharMgr.character[c.grabAnchor].grabSatellite = -1;
                        c.grabAnchor = -1;
                    }
                }
            }
            // The frame counter is set to 3, and the warp target is the loc and face passed in.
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
