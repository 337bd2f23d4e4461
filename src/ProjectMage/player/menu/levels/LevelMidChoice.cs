/*
 * A two-option confirmation dialog. SetChoice stores a CHOICE_* code along with the prompt and the
 * option labels, and Update carries out the confirmed or declined action for that code. The opener
 * freezes its own screen; on close, this screen unfreezes that screen or moves to a new one. While
 * the dialog is open, Update also keeps the character-creator preview or the save-slot entries
 * ticking. On accept, a switch on choice does the work; cancel, start, and some accept paths set a
 * flag, and a second switch then returns control to the screen that opened the dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Chronicler.dialog;
using Chronicler.missions;
using Common;
using NetworkingCommon;
using NetworkingPlayFab;
using ProjectMage.character;
using ProjectMage.gamestate;
using ProjectMage.hud;
using ProjectMage.sfx;
using ProjectMage.storage;

namespace ProjectMage.player.menu.levels
{
    public class LevelMidChoice : LevelBase
    {
        /// <summary>
        /// CHOICE_* code set by SetChoice. It picks both the accept action and the screen unfrozen
        /// when the dialog is dismissed.
        /// </summary>
        public int choice;

        /// <summary>
        /// Not read or written anywhere in this class.
        /// </summary>
        public int consumableIdx;

        /// <summary>
        /// Character index of the checkpoint used for warp-out animations. The value is checked
        /// against CharMgr.character bounds before use, so -1 skips those animations.
        /// </summary>
        public int checkpointCharIdx;

        public const int CHOICE_VENTURE_FORTH = 0;

        public const int CHOICE_CANCEL_CREATION = 1;

        public const int CHOICE_END_GAME = 2;

        public const int CHOICE_CONTINUE_VENTURE = 3;

        public const int CHOICE_DELETE_CHARACTER = 4;

        public const int CHOICE_RESET_KEYS = 5;

        public const int CHOICE_CANCEL_KEYS = 6;

        public const int CHOICE_OVERWRITE_KEY = 7;

        public const int CHOICE_WRITE_MESSAGE = 8;

        public const int CHOICE_CANCEL_MESSAGE = 9;

        public const int CHOICE_CONFIRM_TREE = 10;

        public const int CHOICE_ATONE_FOR_MULTIPLAYER = 11;

        public const int CHOICE_CHECKPOINT_TRAVEL = 12;

        public const int CHOICE_CONFIRM_GRAY_TREE = 13;

        public const int CHOICE_CANCEL_SETTINGS = 14;

        public const int CHOICE_CANCEL_MATCHMAKING = 15;

        public const int CHOICE_START_MATCHMAKING_ARENA = 16;

        public const int CHOICE_START_MATCHMAKING_COOP = 17;

        public const int CHOICE_COLOSSEUM_COMPLETE = 18;

        public LevelMidChoice(string strScreen, Player player)
        {
            this.Init(strScreen, player);
        }

        /// <summary>
        /// Replaces blockText with two entries: [0] is the prompt wrapped at 40 characters, and [1]
        /// holds the two option labels. Update treats selX 0 as the confirming option and selX 1 as
        /// the declining one for every code, so option1 should be the confirm label.
        /// </summary>
        public void SetChoice(int choice, string text, string option1, string option2)
        {
            this.choice = choice;
            this.blockText = new List<StringBuilder[]>();
            this.blockText.Add(WordWrap.Wrap(this.player, text, 40, 0));
            this.blockText.Add(new StringBuilder[]
            {
                new StringBuilder(option1),
                new StringBuilder(option2)
            });
        }

        public override void Update(Character character, float frameTime)
        {
            // selX is captured before base.Update so that a cursor move made during this frame can
            // be detected below and given the select sound.
            int selX = this.selX;
            base.Update(character, frameTime);
            // For the character-creation choices, the creator's preview character is pinned at the
            // origin and updated every frame, so it keeps animating behind the dialog.
            if (this.choice == 0 || this.choice == 1)
            {
                LevelCharacterCreator characterCreator = (LevelCharacterCreator)this.player.menu.GetLevelByScreen(18);
                if (characterCreator.character != null)
                {
                    characterCreator.character.loc = new Vector2(0f, 0f);
                    characterCreator.character.draw.updatePhysicsDraw = true;
                    characterCreator.character.update.Update(frameTime);
                }
            }
            // For CHOICE_CONTINUE_VENTURE, each save entry whose exists flag is set keeps updating
            // while the prompt is shown.
            if (this.choice == 3)
            {
                for (int i = 0; i < this.player.playerSaveList.playerSave.Length; i++)
                {
                    if (this.player.playerSaveList.playerSave[i].exists)
                    {
                        this.player.playerSaveList.playerSave[i].Update(frameTime);
                    }
                }
            }
            // Set when the dialog should close and hand control back to its parent screen; it is
            // handled by the second switch at the end.
            bool flag = false;
            if (this.CanInput())
            {
                if (selX != this.selX)
                {
                    this.PlaySelect();
                }
                // Cancel and start both count as declining, whatever the selection.
                if (this.player.keys.keyCancel || this.player.keys.keyStart)
                {
                    flag = true;
                }
                else if (this.player.keys.keyAccept)
                {
                    switch (this.choice)
                    {
                    // Matchmaking starts for arena (16) or gauntlet (17). selX 1 unfreezes the
                    // screen that opened the dialog (79 for gauntlet, 76 for arena) and closes the
                    // dialog.
                    case 16:
                    case 17:
                        {
                            int selX2 = this.selX;
                            if (selX2 != 0)
                            {
                                if (selX2 == 1)
                                {
                                    if (this.choice == 17)
                                    {
                                        ((LevelGauntletSelect)this.player.menu.GetLevelByScreen(79)).frozen = false;
                                        this.Deactivate();
                                    }
                                    else
                                    {
                                        ((LevelArenaCheckpoint)this.player.menu.GetLevelByScreen(76)).frozen = false;
                                        this.Deactivate();
                                    }
                                }
                            }
                            else
                            {
                                // num stays -1 unless a mission is found. For choice 16 in local
                                // or remote co-op, or with any remote player present, only the
                                // cancel sound plays, no transition happens, and the dialog stays
                                // open.
                                int num = -1;
                                if (this.choice == 17)
                                {
                                    num = MissionCatalog.GetMissionIdxFromStr("w_arena_gauntlet");
                                    // Resets the gauntlet spawn progress before the gauntlet
                                    // mission is entered.
                                    GameSessionMgr.gameSession.gauntletMgr.highestSpawned = 0;
                                }
                                else if (!PlayerMgr.IsLocalOrRemoteCoopMode() && NetworkMgr.Instance.RemotePlayers.Count() == 0)
                                {
                                    num = MissionCatalog.GetMissionIdxFromStr("w_arena_fight");
                                }
                                else
                                {
                                    this.PlayCancel();
                                }
                                if (num > -1)
                                {
                                    // Peers are told of the portal transition first; only the host
                                    // starts the local transition itself.
                                    NetworkEvents.OnGoToMission(num, NetworkEvents.MissionTransitionType.Portal);
                                    if (NetworkMgr.Instance.IsHost())
                                    {
                                        GameSessionMgr.gameSession.StartTransition(num, GameSession.GameStateAction.None);
                                    }
                                    Character playerCharacter = CharMgr.character[this.player.charIdx];
                                    // Detaches any grab link between the player and the
                                    // checkpoint, turns the player to face it, and starts the pray
                                    // animation, warp effect, and warp-out sound. With faces 0/1,
                                    // a checkpoint facing 0 gives a player face of 1.
                                    if (this.checkpointCharIdx > -1 && this.checkpointCharIdx < CharMgr.character.Length)
                                    {
                                        Character checkpointChar = CharMgr.character[this.checkpointCharIdx];
                                        checkpointChar.grabSatellite = -1;
                                        playerCharacter.grabAnchor = -1;
                                        checkpointChar.grabLockImAnchor = false;
                                        playerCharacter.grabLockImAnchor = false;
                                        playerCharacter.face = 1 - checkpointChar.face;
                                        playerCharacter.anim.SetAnim("pray", false, true);
                                        playerCharacter.warp.SetWarp(6f, playerCharacter.loc, 0, true);
                                        Sound.PlaySnd(Sound.sfxIdx, "pwarpout", playerCharacter.loc, false, -1);
                                    }
                                    // All local saves are written once the transition is under
                                    // way.
                                    StorageJobMgr.SaveAllLocal();
                                }
                            }
                            break;
                        }
                    // Cancel matchmaking: selX 1 returns to the arena checkpoint screen (76). selX
                    // 0 deactivates the colosseum, leaves the lobby, and transitions to the
                    // "w_arena" mission.
                    case 15:
                        {
                            int selX3 = this.selX;
                            if (selX3 != 0)
                            {
                                if (selX3 == 1)
                                {
                                    ((LevelArenaCheckpoint)this.player.menu.GetLevelByScreen(76)).frozen = false;
                                    this.Deactivate();
                                }
                            }
                            else
                            {
                                ColosseumMgr.Deactivate();
                                if (NetworkMgr.Instance.CurrentLobby != null)
                                {
                                    // When a lobby exists, shouldntWarpAfterLeave is set before
                                    // leaving it, so the later transition below is the one that
                                    // moves the player.
                                    NetworkMgr.Instance.shouldntWarpAfterLeave = true;
                                    NetworkMgr.Instance.LeaveLobby(false);
                                }
                                NetworkMgr.Instance.LeaveLobby(false);
                                GameConsole.WriteLine("TODO: Cancel matchmaking in LevelMidChoice.cs", true);
                                int num2 = -1;
                                num2 = MissionCatalog.GetMissionIdxFromStr("w_arena");
                                if (num2 > -1)
                                {
                                    GameSessionMgr.gameSession.StartTransition(num2, GameSession.GameStateAction.None);
                                    // Same warp-out sequence as the matchmaking branch: grab links
                                    // cleared, player faces the checkpoint, pray animation, warp,
                                    // and sound.
                                    Character playerCharacter = CharMgr.character[this.player.charIdx];
                                    if (this.checkpointCharIdx > -1 && this.checkpointCharIdx < CharMgr.character.Length)
                                    {
                                        Character checkpointChar = CharMgr.character[this.checkpointCharIdx];
                                        checkpointChar.grabSatellite = -1;
                                        playerCharacter.grabAnchor = -1;
                                        checkpointChar.grabLockImAnchor = false;
                                        playerCharacter.grabLockImAnchor = false;
                                        playerCharacter.face = 1 - checkpointChar.face;
                                        playerCharacter.anim.SetAnim("pray", false, true);
                                        playerCharacter.warp.SetWarp(6f, playerCharacter.loc, 0, true);
                                        Sound.PlaySnd(Sound.sfxIdx, "pwarpout", playerCharacter.loc, false, -1);
                                    }
                                    StorageJobMgr.SaveAllLocal();
                                }
                            }
                            break;
                        }
                    // Checkpoint travel home. selX 1 returns to the checkpoint screen (65). selX 0
                    // starts the return, and the path depends on the network role.
                    case 12:
                        {
                            int selX4 = this.selX;
                            if (selX4 != 0)
                            {
                                if (selX4 == 1)
                                {
                                    ((LevelCheckpoint)this.player.menu.GetLevelByScreen(65)).frozen = false;
                                    this.Deactivate();
                                }
                            }
                            else
                            {
                                // The host starts the home transition and tells peers. A remote
                                // co-op client only sends the ReturnHome event. Any other player
                                // leaves the lobby.
                                if (NetworkMgr.Instance.IsHost())
                                {
                                    GameSessionMgr.gameSession.StartHomeTransition();
                                    NetworkEvents.OnGoToMission(-1, NetworkEvents.MissionTransitionType.ReturnHome);
                                }
                                else if (NetworkMgr.Instance.IsRemoteCoopMode())
                                {
                                    NetworkEvents.OnGoToMission(-1, NetworkEvents.MissionTransitionType.ReturnHome);
                                }
                                else
                                {
                                    NetworkMgr.Instance.LeaveLobby(false);
                                }
                                Character playerCharacter = CharMgr.character[this.player.charIdx];
                                if (this.checkpointCharIdx > -1 && this.checkpointCharIdx < CharMgr.character.Length)
                                {
                                    Character checkpointChar = CharMgr.character[this.checkpointCharIdx];
                                    // Unlike the arena branches, this links the player to the
                                    // checkpoint (satellite and anchor set to each other's IDs)
                                    // and plays the checkpoint's activate animation instead of the
                                    // player's pray animation.
                                    checkpointChar.grabSatellite = playerCharacter.ID;
                                    playerCharacter.grabAnchor = checkpointChar.ID;
                                    checkpointChar.grabLockImAnchor = false;
                                    playerCharacter.grabLockImAnchor = false;
                                    playerCharacter.face = 1 - checkpointChar.face;
                                    checkpointChar.anim.SetAnim("checkactivate", false, true);
                                    playerCharacter.warp.SetWarp(6f, playerCharacter.loc, 0, true);
                                    Sound.PlaySnd(Sound.sfxIdx, "pwarpout", playerCharacter.loc, false, -1);
                                }
                                StorageJobMgr.SaveAllLocal();
                                this.Deactivate();
                            }
                            break;
                        }
                    // Confirm a skill-tree unlock. The tree screen is 59 or 80, depending on
                    // UseSingleNarrowTree. Either answer sets flag, so the tree is always unfrozen
                    // and given a short input cooldown afterwards.
                    case 10:
                        {
                            LevelSkillTree skillTree = (LevelSkillTree)this.player.menu.GetLevelByScreen(LevelSkillTree.UseSingleNarrowTree() ? 59 : 80);
                            int selX5 = this.selX;
                            if (selX5 != 0)
                            {
                                if (selX5 == 1)
                                {
                                    this.PlayCancel();
                                }
                            }
                            else
                            {
                                // The unlock count for the selected tree item goes up by one
                                // before black pearls are spent. Stats are recalculated, the
                                // tree's unlock state and text are refreshed, and the change is
                                // broadcast over the network.
                                this.player.stats.treeUnlocks[skillTree.selItem]++;
                                skillTree.UseBlackPearls(skillTree.cost);
                                this.player.stats.UpdateStats();
                                skillTree.UpdateCanUnlocks();
                                skillTree.UpdateText();
                                NetworkEvents.OnPlayerStatsChanged(this.player);
                                this.PlayConfirm();
                            }
                            flag = true;
                            break;
                        }
                    // Gray-tree refund: the reverse of case 10. The unlock count for the selected
                    // item goes down, gray pearls are spent, and the same cost comes back as black
                    // pearls.
                    case 13:
                        {
                            LevelSkillTree skillTree = (LevelSkillTree)this.player.menu.GetLevelByScreen(LevelSkillTree.UseSingleNarrowTree() ? 59 : 80);
                            int selX5 = this.selX;
                            if (selX5 != 0)
                            {
                                if (selX5 == 1)
                                {
                                    this.PlayCancel();
                                }
                            }
                            else
                            {
                                this.player.stats.treeUnlocks[skillTree.selItem]--;
                                skillTree.UseGrayPearls(skillTree.cost);
                                this.player.AddItem("black_pearl", skillTree.cost, false);
                                this.player.stats.UpdateStats();
                                skillTree.UpdateCanUnlocks();
                                skillTree.UpdateText();
                                NetworkEvents.OnPlayerStatsChanged(this.player);
                                this.PlayConfirm();
                            }
                            flag = true;
                            break;
                        }
                    // Write (8) or cancel (9) a message. selX 1 only closes the dialog through
                    // flag. selX 0 closes both this dialog and screen 57.
                    case 8:
                    case 9:
                        {
                            int selX6 = this.selX;
                            if (selX6 != 0)
                            {
                                if (selX6 == 1)
                                {
                                    flag = true;
                                }
                            }
                            else
                            {
                                Character playerCharacter = this.player.GetCharacter();
                                // The post animation is switched only if the character is still in
                                // "writepost": "cancelpost" for choice 9, "finishpost" for choice
                                // 8.
                                if (playerCharacter != null && playerCharacter.anim.animName == "writepost")
                                {
                                    playerCharacter.anim.SetAnim((this.choice == 9) ? "cancelpost" : "finishpost", false, true);
                                }
                                this.Deactivate();
                                this.player.menu.GetLevelByScreen(57).Deactivate();
                            }
                            break;
                        }
                    // Reset key bindings. The key-remap screen (55) is unfrozen and this dialog
                    // closed before the answer is checked. On confirm, the input profile is reset
                    // and the remap list rebuilt from it.
                    case 5:
                        {
                            LevelKeyRemap keyRemap = (LevelKeyRemap)this.player.menu.GetLevelByScreen(55);
                            keyRemap.frozen = false;
                            this.Deactivate();
                            int selX7 = this.selX;
                            if (selX7 != 0)
                            {
                                if (selX7 == 1)
                                {
                                    this.PlayCancel();
                                }
                            }
                            else
                            {
                                this.PlayConfirm();
                                this.player.inputProfile.Reset();
                                keyRemap.SetList();
                            }
                            break;
                        }
                    // Discard key changes. On confirm, the remap screen is closed, screen 54 is
                    // reactivated with its selY preserved, and the input profile is restored from
                    // the remap screen's backupProfile.
                    case 6:
                        {
                            LevelKeyRemap keyRemap = (LevelKeyRemap)this.player.menu.GetLevelByScreen(55);
                            keyRemap.frozen = false;
                            this.Deactivate();
                            int selX9 = this.selX;
                            if (selX9 != 0)
                            {
                                if (selX9 == 1)
                                {
                                    this.PlayCancel();
                                }
                            }
                            else
                            {
                                this.PlayConfirm();
                                keyRemap.Deactivate();
                                // selY is read before Activate and written back after it, so
                                // screen 54 reopens on the same row.
                                int selY = this.player.menu.GetLevelByScreen(54).selY;
                                this.player.menu.GetLevelByScreen(54).Activate();
                                this.player.menu.GetLevelByScreen(54).selY = selY;
                                this.player.inputProfile.CopyFrom(keyRemap.backupProfile);
                            }
                            break;
                        }
                    // Overwrite a bound key. The key-change screen (56) and the remap screen (55)
                    // are unfrozen, and the key-change screen is closed whatever the answer. On
                    // confirm, the key is applied, the list rebuilt, and changeMade recorded.
                    case 7:
                        {
                            LevelKeyRemap keyRemap = (LevelKeyRemap)this.player.menu.GetLevelByScreen(55);
                            keyRemap.frozen = false;
                            LevelKeyChange keyChange = (LevelKeyChange)this.player.menu.GetLevelByScreen(56);
                            keyChange.frozen = false;
                            keyChange.Deactivate();
                            this.Deactivate();
                            int selX8 = this.selX;
                            if (selX8 != 0)
                            {
                                if (selX8 == 1)
                                {
                                    this.PlayCancel();
                                }
                            }
                            else
                            {
                                this.PlayConfirm();
                                keyChange.SetKey();
                                keyRemap.SetList();
                                keyRemap.changeMade = true;
                            }
                            break;
                        }
                    // Discard settings changes. The settings list (64) is unfrozen. On confirm,
                    // its values are restored and it returns to its previous menu.
                    case 14:
                        {
                            LevelSettingsList settingsList = (LevelSettingsList)this.player.menu.GetLevelByScreen(64);
                            settingsList.frozen = false;
                            this.Deactivate();
                            int selX10 = this.selX;
                            if (selX10 != 0)
                            {
                                if (selX10 == 1)
                                {
                                    this.PlayCancel();
                                }
                            }
                            else
                            {
                                this.PlayConfirm();
                                settingsList.RestoreValues();
                                settingsList.ReturnToPreviousMenu();
                            }
                            break;
                        }
                    // After a colosseum match: selX 0 transitions to "w_arena_fight" and selX 1 to
                    // "w_arena". Neither path closes the dialog here.
                    case 18:
                        {
                            int selX11 = this.selX;
                            if (selX11 != 0)
                            {
                                if (selX11 == 1)
                                {
                                    GameSessionMgr.gameSession.StartTransition(MissionCatalog.GetMissionIdxFromStr("w_arena"), GameSession.GameStateAction.None);
                                }
                            }
                            else
                            {
                                GameSessionMgr.gameSession.StartTransition(MissionCatalog.GetMissionIdxFromStr("w_arena_fight"), GameSession.GameStateAction.None);
                            }
                            break;
                        }
                    // Venture forth from character creation. selX 1 records a telemetry cancel and
                    // goes back to the creator via flag.
                    case 0:
                        {
                            int selX13 = this.selX;
                            if (selX13 != 0)
                            {
                                if (selX13 == 1)
                                {
                                    flag = true;
                                    Telemetry.Instance.OnVentureForthCancel();
                                }
                            }
                            else
                            {
                                this.PlayConfirm();
                                // On confirm: home transition, creator screen (18) closed, this
                                // player's save written, and the last-used character stored
                                // against the player's gamepad index.
                                GameSessionMgr.gameSession.StartHomeTransition();
                                this.player.menu.GetLevelByScreen(18).Deactivate();
                                StorageJobMgr.SaveOneLocal(this.player, true);
                                Telemetry.Instance.OnVentureForthConfirm();
                                StorageJobMgr.SaveLastChar(this.player.inputProfile.gamepadIdx, this.player.playerSaveList.activeDataIdx);
                                this.Deactivate();
                            }
                            break;
                        }
                    // Cancel character creation. On confirm, the creator (18) is closed, screen 25
                    // opened, and activeDataIdx cleared to -1 so no save slot stays selected.
                    case 1:
                        {
                            int selX14 = this.selX;
                            if (selX14 != 0)
                            {
                                if (selX14 == 1)
                                {
                                    flag = true;
                                }
                            }
                            else
                            {
                                this.PlayAccept();
                                this.Deactivate();
                                this.player.menu.GetLevelByScreen(18).Deactivate();
                                this.player.menu.GetLevelByScreen(25).Activate();
                                this.player.playerSaveList.activeDataIdx = -1;
                            }
                            break;
                        }
                    // End the game. On confirm, screen 54 is closed for this player and, in local
                    // co-op, for the other player too. All local saves are written before the menu
                    // transition starts.
                    case 2:
                        {
                            int selX15 = this.selX;
                            if (selX15 != 0)
                            {
                                if (selX15 == 1)
                                {
                                    flag = true;
                                }
                            }
                            else
                            {
                                this.PlayConfirm();
                                this.Deactivate();
                                this.player.menu.GetLevelByScreen(54).Deactivate();
                                if (PlayerMgr.IsLocalCoopMode())
                                {
                                    PlayerMgr.GetOtherPlayer(this.player).menu.GetLevelByScreen(54).Deactivate();
                                }
                                StorageJobMgr.SaveAllLocal();
                                GameSessionMgr.gameSession.StartMenuTransition();
                            }
                            break;
                        }
                    // Continue with the selected saved character. The save at activeDataIdx is
                    // copied into the player under the save-list lock, the last-used character is
                    // recorded, and the home transition starts.
                    case 3:
                        {
                            int selX16 = this.selX;
                            if (selX16 != 0)
                            {
                                if (selX16 == 1)
                                {
                                    flag = true;
                                }
                            }
                            else
                            {
                                this.PlayConfirm();
                                this.player.menu.GetLevelByScreen(24).Deactivate();
                                // Waits up to 1000 ms for the save-list lock. If the lock isn't
                                // obtained, the copy is skipped, while the remaining steps still
                                // run.
                                if (Monitor.TryEnter(this.player.playerSaveList.playerSaveSemaphore, 1000))
                                {
                                    try
                                    {
                                        this.player.playerSaveList.playerSave[this.player.playerSaveList.activeDataIdx].CopyToPlayer(this.player, false);
                                    }
                                    finally
                                    {
                                        Monitor.Exit(this.player.playerSaveList.playerSaveSemaphore);
                                    }
                                }
                                StorageJobMgr.SaveLastChar(this.player.inputProfile.gamepadIdx, this.player.playerSaveList.activeDataIdx);
                                GameSessionMgr.gameSession.StartHomeTransition();
                                this.Deactivate();
                            }
                            break;
                        }
                    // Delete the selected character. On confirm, the save is deleted and its entry
                    // marked as not existing under the same 1000 ms lock. flag is then set, so the
                    // save screen (24) is unfrozen.
                    case 4:
                        {
                            int selX17 = this.selX;
                            if (selX17 != 0)
                            {
                                if (selX17 == 1)
                                {
                                    flag = true;
                                }
                            }
                            else
                            {
                                this.PlayConfirm();
                                if (Monitor.TryEnter(this.player.playerSaveList.playerSaveSemaphore, 1000))
                                {
                                    try
                                    {
                                        StorageJobMgr.DeleteOne(this.player);
                                        this.player.playerSaveList.playerSave[this.player.playerSaveList.activeDataIdx].exists = false;
                                    }
                                    finally
                                    {
                                        Monitor.Exit(this.player.playerSaveList.playerSaveSemaphore);
                                    }
                                }
                                flag = true;
                            }
                            break;
                        }
                    }
                }
                // Dismissal path, reached through cancel or start, a selX 1 answer on some codes,
                // or codes that always set flag. The cancel sound plays, and then the screen that
                // opened the dialog for this code is unfrozen.
                if (flag)
                {
                    this.PlayCancel();
                    // For these front-end codes, the other player slot is offered a join prompt
                    // when it is inactive.
                    if (this.choice == 0 || this.choice == 3 || this.choice == 4)
                    {
                        this.ShowCoopPressStartIfNeeded();
                    }
                    switch (this.choice)
                    {
                    case 0:
                    case 1:
                        this.Deactivate();
                        this.player.menu.GetLevelByScreen(18).frozen = false;
                        break;
                    case 2:
                        this.Deactivate();
                        this.player.menu.GetLevelByScreen(54).frozen = false;
                        break;
                    case 3:
                    case 4:
                        this.Deactivate();
                        this.player.menu.GetLevelByScreen(24).frozen = false;
                        break;
                    case 5:
                    case 6:
                        ((LevelKeyRemap)this.player.menu.GetLevelByScreen(55)).frozen = false;
                        this.Deactivate();
                        break;
                    case 7:
                        {
                            ((LevelKeyRemap)this.player.menu.GetLevelByScreen(55)).frozen = false;
                            LevelKeyChange keyChange = (LevelKeyChange)this.player.menu.GetLevelByScreen(56);
                            keyChange.frozen = false;
                            keyChange.Deactivate();
                            this.Deactivate();
                            break;
                        }
                    case 8:
                    case 9:
                        ((LevelWriteMessage)this.player.menu.GetLevelByScreen(57)).frozen = false;
                        this.Deactivate();
                        break;
                    case 10:
                    case 13:
                        {
                            LevelSkillTree skillTree = (LevelSkillTree)this.player.menu.GetLevelByScreen(LevelSkillTree.UseSingleNarrowTree() ? 59 : 80);
                            skillTree.frozen = false;
                            this.Deactivate();
                            // A 0.25 cooldown is set on the tree after unfreezing it, presumably
                            // so the same accept press doesn't act on the tree straight away.
                            skillTree.cooldownFrame = 0.25f;
                            break;
                        }
                    case 12:
                        ((LevelCheckpoint)this.player.menu.GetLevelByScreen(65)).frozen = false;
                        this.Deactivate();
                        break;
                    case 14:
                        ((LevelSettingsList)this.player.menu.GetLevelByScreen(64)).frozen = false;
                        this.Deactivate();
                        break;
                    case 15:
                    case 16:
                        ((LevelArenaCheckpoint)this.player.menu.GetLevelByScreen(76)).frozen = false;
                        this.Deactivate();
                        break;
                    case 17:
                        ((LevelGauntletSelect)this.player.menu.GetLevelByScreen(79)).frozen = false;
                        this.Deactivate();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Indexes the other player as 1 - ID, which holds for player IDs 0 and 1: player 0 checks
        /// slot 1. If that slot is inactive, it is activated, all its menus are closed, and its
        /// screen 5 is opened.
        /// </summary>
        private void ShowCoopPressStartIfNeeded()
        {
            if (!PlayerMgr.player[1 - this.player.ID].active)
            {
                PlayerMgr.player[1 - this.player.ID].active = true;
                PlayerMgr.player[1 - this.player.ID].menu.CloseAll();
                PlayerMgr.player[1 - this.player.ID].menu.GetLevelByScreen(5).Activate();
            }
        }
    }
}
