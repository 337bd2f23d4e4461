/*
 * Lists travel destinations: the other checkpoint characters the player has unlocked, each
 * labelled with its region's name, plus a final leave option. SetDestinations rebuilds
 * chkCharsAndRegions and the option labels together. Update maps the chosen row back to a key by
 * walking that same dictionary. Choosing a destination starts the travel transition, plays the
 * pray and warp effect for the user (and for a local co-op partner), saves locally and closes the
 * menu. Cancel, or the last row, closes the menu and unfreezes screen 65.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Chronicler.dialog;
using ProjectMage.character;
using ProjectMage.gamestate;
using ProjectMage.map;
using ProjectMage.texturesheet;
using ProjectMage.particles;
using ProjectMage.hud;
using ProjectMage.player;
using ProjectMage.sfx;
using ProjectMage.storage;
using Common;

namespace ProjectMage.player.menu.levels
{
    public class LevelTravel : LevelBase
    {
        /// <summary>
        /// Character index of the checkpoint in use; it is left out of the destinations and, when
        /// in range, its grab link with the user is cleared on travel.
        /// </summary>
        public int checkpointCharIdx;
        /// <summary>
        /// Maps checkpoint character ID to region index. Option k is the k-th pair enumerated, and
        /// Update uses the same enumeration order to find the chosen ID.
        /// </summary>
        public Dictionary<int, int> chkCharsAndRegions;

        public LevelTravel(string strScreen, Player player)
        {
            chkCharsAndRegions = new Dictionary<int, int>();

            Init(strScreen, player);
        }

        /// <summary>
        /// Resets text to a single header string (loc 660), then rebuilds the destination options.
        /// </summary>
        public void Init()
        {
            this.text = new List<StringBuilder>();

            this.text.Add(DialogMgr.GetLocString(660));

            SetDestinations();
        }

        public void SetDestinations()
        {
            List<int> chkPtCandidates = new List<int>();

            chkCharsAndRegions.Clear();

            // A character qualifies when it exists, is not the current checkpoint, its monster
            // type is 3 with flag 6, and the player holds its flag.
            for (int i = 0; i < CharMgr.character.Length; i++)
            {
                if (i != checkpointCharIdx && CharMgr.character[i].exists)
                {
                    Character c = CharMgr.character[i];
                    Bestiary.monsters.MonsterDef md = Bestiary.monsters.MonsterCatalog.monsterDef[c.monsterIdx];
                    if (md.type == 3 && md.flags.Contains(6) && c.flag != null && PlayerMgr.HasFlag(c.flag, false))
                    {
                        chkPtCandidates.Add(c.ID);
                    }
                }
            }

            if (chkPtCandidates.Count > 0)
            {
                foreach (int chkId in chkPtCandidates)
                {
                    // The ID is used as an index into CharMgr.character; Add throws if the same ID
                    // appears twice.
                    Character c = CharMgr.character[chkId];
                    int regionIdx = GameSessionMgr.gameSession.mapMgr.regions.GetRegion(c.loc);
                    chkCharsAndRegions.Add(chkId, regionIdx);
                }
            }

            if (this.blockText == null)
            {
                this.blockText = new List<StringBuilder[]>();
            }
            while (this.blockText.Count < 1)
            {
                this.blockText.Add(null);
            }
            if (icons == null)
            {
                icons = new List<int>();
            }
            icons.Clear();

            List<StringBuilder> opts = new List<StringBuilder>();
            foreach (KeyValuePair<int, int> chkRegions in chkCharsAndRegions)
            {
                string regionStr = DialogMgr.GetLocStr(GameSessionMgr.gameSession.mapMgr.regions.GetRegionLocStringIdx(chkRegions.Value));
                // A region name that starts with a three-character bracket tag, ends with ']' and
                // is longer than 10 characters loses three characters at each end: a 16-character
                // string keeps characters 3 to 12.
                if (regionStr[0] == '[' && regionStr[2] == ']' && regionStr.EndsWith("]") && regionStr.Length > 10)
                    regionStr = regionStr.Substring(3, regionStr.Length - 6);
                opts.Add(new StringBuilder(regionStr));
                // Icon 25 marks a destination; the final row uses icon 23 and loc 479.
                icons.Add(25);
            }
            opts.Add(DialogMgr.GetLocString(479));
            icons.Add(23);

            this.blockText[0] = opts.ToArray();
        }

        public override void Update(Character character, float frameTime)
        {
            // Any change that base.Update makes to selY plays the select sound once.
            int oldSelY = this.selY;

            base.Update(character, frameTime);

            if (this.selY != oldSelY)
            {
                PlaySelect();
            }

            if (CanInput() == true)
            {
                if (this.player.keys.keyCancel == true)
                {
                    PlayCancel();

                    Deactivate();

                    LevelBase menuLevel = this.player.menu.GetLevelByScreen(65);
                    menuLevel.frozen = false;

                }
                else if (this.player.keys.keyAccept == true)
                {
                    PlayAccept();

                    // The last row, at index Count, is the leave option and closes the menu the
                    // same way cancel does.
                    if (this.selY == chkCharsAndRegions.Count)
                    {
                        PlayCancel();

                        Deactivate();

                        LevelBase menuLevel = this.player.menu.GetLevelByScreen(65);
                        menuLevel.frozen = false;
                    }
                    else
                    {
                        // Walks the dictionary in the order used to build the labels, to find the
                        // key at position selY.
                        int cntr = 0;
                        int chkId = -1;
                        foreach (KeyValuePair<int, int> chkRegions in chkCharsAndRegions)
                        {
                            if (cntr == this.selY)
                            {
                                chkId = chkRegions.Key;
                            }
                            cntr++;
                        }
                        if (chkId > -1)
                            GameSessionMgr.gameSession.StartTravelTransition(chkId);

                        Character user = CharMgr.character[this.player.charIdx];
                        // Only with a valid checkpoint index: the grab link between checkpoint and
                        // user is cleared, the user turns to 1 - chk.face, prays and starts a warp
                        // at their location.
                        if (checkpointCharIdx > -1 && checkpointCharIdx < CharMgr.character.Length)
                        {
                            Character chk = CharMgr.character[checkpointCharIdx];
                            chk.grabSatellite = -1;
                            user.grabAnchor = -1;
                            chk.grabLockImAnchor = false;
                            user.grabLockImAnchor = false;
                            user.face = 1 - chk.face;
                            user.anim.SetAnim("pray", false, true);
                            user.warp.SetWarp(6f, user.loc, 0, true);

                            // In local co-op, the other player's non-HUD menus close, and their
                            // character prays and gets the same warp call with the user's
                            // location.
                            if (PlayerMgr.IsLocalCoopMode())
                            {
                                Player other = this.player.IsLocalCoopPlayer() ? PlayerMgr.GetMainPlayer() : PlayerMgr.GetLocalCoopPlayer();
                                if (other != null)
                                {
                                    other.menu.CloseAllNonHud(false);
                                    Character otherUser = other.GetCharacter();
                                    if (otherUser != null)
                                    {
                                        otherUser.anim.SetAnim("pray", false, true);
                                        otherUser.warp.SetWarp(6f, user.loc, 0, true);
                                    }
                                }
                            }
                            Sound.PlaySnd(Sound.sfxIdx, "pwarpout", user.loc, false, -1);

                        }

                        StorageJobMgr.SaveAllLocal();//this is so they won't get lost at this new region->area->map
                        this.Deactivate();

                    }
                }
            }
        }
    }
}
