/*
 * Join screen for one player slot. Init builds the press-start prompt, using a keyboard variant
 * when keyboard and mouse input is on, plus a second line for players with ID above 0. Update adds
 * the player either through the accept key, which assigns gamepad index 0, or through a fresh
 * Start, A or B press on one of four gamepads not owned by an active player. On success it loads
 * save data and opens screen 25. If the other player's screen 26 is active, it instead shows a
 * modal notification and freezes this screen. With no gamepad connected it enables keyboard and
 * mouse input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Common;
using Chronicler.dialog;
using ProjectMage.character;
using ProjectMage.gamestate;
using ProjectMage.storage;

namespace ProjectMage.player.menu.levels
{
    public class LevelPressStart : LevelBase
    {
        /// <summary>
        /// Starts true so that a button already held on the first update is not taken as a new
        /// press. After that, each update records whether Start, A or B was down on the pads
        /// checked.
        /// </summary>
        private bool buttonPressed = true;
        private const int DATA_IDX_PRESS_START = 0;
        private const int DATA_IDX_LOCAL_COOP = 1;
        /// <summary>
        /// Last seen keyMouseEnable, compared on every update so the prompt is rebuilt when it
        /// changes.
        /// </summary>
        bool pkeyMouseEnable;
        private StringBuilder sbPressSpace;

        public LevelPressStart(string strScreen, Player player)
        {
            Init(strScreen, player);
        }

        public override void Init(string strScreen, Player player)
        {
            // text is filled before base.Init and needs two entries, one for each DATA_IDX_
            // constant.
            if (text == null)
                text = new List<StringBuilder>();
            while (text.Count < 2)
            {
                text.Add(null);
            }
            // Variant of string 874 with its [a] placeholder replaced by a Space key tag. It is
            // used whenever keyboard and mouse input is on.
            sbPressSpace = new StringBuilder(
                DialogMgr.GetLocString(874).ToString().Replace("[a]", "˯[Space]˰"));
            pkeyMouseEnable = player.inputProfile.keyMouseEnable;
            if (pkeyMouseEnable)
            {
                text[DATA_IDX_PRESS_START] = sbPressSpace;
            }
            else
            {
                text[DATA_IDX_PRESS_START] = DialogMgr.GetLocString(874);
            }
            // Only players after the first get the second line, string 1148 between the marker
            // characters. Player 0's entry stays null.
            if (player.ID > 0)
            {
                text[DATA_IDX_LOCAL_COOP] = new StringBuilder("˴" +
                    DialogMgr.GetLocStr(1148) + "˵");
            }
            else
            {
                text[DATA_IDX_LOCAL_COOP] = null;
            }
            base.Init(strScreen, player);
        }

        public override void Activate()
        {
            base.Activate();
        }
        public override void Update(Character character, float frameTime)
        {
            if (CanInput())
            {
                // While frozenFrame is positive, the method returns before base.Update as well.
                if (frozenFrame > 0)
                {
                    return;
                }
                // Switching input mode swaps the prompt and re-runs base.Init with the same screen
                // name, so the new text is laid out.
                if (pkeyMouseEnable != player.inputProfile.keyMouseEnable)
                {
                    pkeyMouseEnable = player.inputProfile.keyMouseEnable;
                    if (pkeyMouseEnable)
                    {
                        text[DATA_IDX_PRESS_START] = sbPressSpace;
                    }
                    else
                    {
                        text[DATA_IDX_PRESS_START] = DialogMgr.GetLocString(874);
                    }
                    base.Init(screen.name, player);
                }

                if (player.keys.keyAccept)
                {
                    // Accept joins on gamepad index 0 with no save entry selected (-1). On success
                    // the screen closes, the save and last character for that pad are read, and
                    // screen 25 opens. On failure the pad index goes back to -1.
                    player.active = true;
                    player.inputProfile.gamepadIdx = 0;
                    player.playerSaveList.activeDataIdx = -1;
                    if (PlatformMgr.Instance.AddPlayer(player))
                    {
                        Deactivate();
                        StorageJobMgr.ReadCharSave(player);
                        StorageJobMgr.ReadLastChar(player.inputProfile.gamepadIdx);
                        player.menu.GetLevelByScreen(25).Activate();
                        PlayConfirm();
                    }
                    else
                    {
                        player.inputProfile.gamepadIdx = -1;
                        PlayCancel();
                    }
                }
                else
                {
                    bool gamePadFound = false;
                    // Edge detection: a press counts only if no pad had a button down on the
                    // previous update, which bPressedAlready holds.
                    bool bPressedAlready = buttonPressed;
                    buttonPressed = false;
                    for (int i = 0; i < 4; i++)
                    {
                        GamePadState cgamepadState = GlobalInputMgr.GetGamePadState(i);
                        if (cgamepadState.IsConnected)
                        {
                            gamePadFound = true;
                        }
                        if (cgamepadState.Buttons.Start == ButtonState.Pressed ||
                            cgamepadState.Buttons.A == ButtonState.Pressed ||
                            cgamepadState.Buttons.B == ButtonState.Pressed)
                        {
                            buttonPressed = true;
                        }
                        if (!bPressedAlready && buttonPressed)
                        {
                            //check if selectedPlayer already has this pad slot
                            bool bSkipCheck = false;
                            // A pad already used by an active player is ignored. buttonPressed is
                            // reset so the remaining pads can still be checked this frame.
                            for (int p = 0; p < PlayerMgr.player.Length; p++)
                            {
                                Player checkPlayer = PlayerMgr.player[p];
                                if (checkPlayer.active && checkPlayer.inputProfile.gamepadIdx == i)
                                {
                                    bSkipCheck = true;
                                }
                            }
                            if (bSkipCheck)
                            {
                                //if so skip logic to see if able to slot gamepad
                                buttonPressed = false;
                                continue;
                            }
                            else if (PlayerMgr.player[1 - player.ID].menu.GetLevelByScreen(26).IsActive())
                            {
                                //Able to load character into play screen
                                player.active = true;
                                // Reached when the other player, index 1 - player.ID, has screen
                                // 26 open. This player joins on pad i but stays on this screen:
                                // success opens modal notification screen 52 and freezes this
                                // screen.
                                player.inputProfile.gamepadIdx = i;
                                player.playerSaveList.activeDataIdx = -1;

                                // successfully activated
                                if (PlatformMgr.Instance.AddPlayer(player))
                                {
                                    LevelModalNotification note = (LevelModalNotification)player.menu.GetLevelByScreen(52);
                                    note.SetNotification(
                                        LocStrings.GetLocStr(491),
                                        LocStrings.GetLocStr(858),
                                        5);

                                    note.Activate();
                                    frozen = true;
                                }
                                // failed
                                else
                                {
                                    // Setting buttonPressed to true on failure makes the next
                                    // update see the button as already held, so the player must
                                    // release it and press again before another attempt.
                                    bPressedAlready = buttonPressed = true;
                                    player.inputProfile.gamepadIdx = -1;
                                    PlayCancel();
                                }


                                break;
                            }
                            //Able to load character into play screen
                            player.active = true;
                            // Normal join on pad i, following the same steps as the accept-key
                            // path.
                            player.inputProfile.gamepadIdx = i;
                            player.playerSaveList.activeDataIdx = -1;
                            // successfully activated
                            if (PlatformMgr.Instance.AddPlayer(player))
                            {
                                Deactivate();
                                StorageJobMgr.ReadCharSave(player);
                                StorageJobMgr.ReadLastChar(player.inputProfile.gamepadIdx);
                                player.menu.GetLevelByScreen(25).Activate();
                                PlayConfirm();
                                // When player 0 joins and player 1 is inactive, player 1 is
                                // activated with character index 1 and no gamepad (-1), and screen
                                // 5 opens on its own menu.
                                if (player.ID == 0)
                                {
                                    Player player2 = PlayerMgr.player[1];
                                    if (!player2.active)
                                    {
                                        player2.charIdx = 1;

                                        player2.active = true;
                                        player2.inputProfile.gamepadIdx = -1;
                                        player2.menu.GetLevelByScreen(5).Activate();
                                    }
                                }
                            }
                            // failed
                            else
                            {
                                // As in the path above, the press must be released before another
                                // try.
                                bPressedAlready = buttonPressed = true;
                                player.inputProfile.gamepadIdx = -1;
                                PlayCancel();
                            }
                            break;
                        }
                    }
                    // With none of the four pads connected, keyboard and mouse input is switched
                    // on. The next update then sees the change and swaps in the Space prompt.
                    if (!gamePadFound)
                    {
                        player.inputProfile.keyMouseEnable = true;
                    }

                }
            }
            base.Update(character, frameTime);
        }
    }
}
