/*
 * LevelFileBug:
 * File bug report
 */
using System.Collections.Generic;
using ProjectMage.character;
using ProjectMage.hud;
using Chronicler.dialog;
using Common;
using Seltenix;
using Seltenix.UIFormat;
using ProjectMage.config;
using System.Text;

namespace ProjectMage.player.menu.levels
{
    /// <summary>
    /// Bug-report screen. Block 0 holds the description and block 1 has send (selX 0) and Back
    /// (selX 1). Without an on-screen keyboard, the description is edited in place with a literal
    /// "|" character at cursorPos acting as the caret. The caret is inserted when text entry starts
    /// and stripped when option mode takes over, so the text sent normally has no caret. Sending
    /// hands the description to Telemetry and returns to the settings screen.
    /// </summary>
    public class LevelFileBug : LevelBase
    {
        // CONSTANTS
        private const int BLOCK_IDX_DROP = 0, BLOCK_IDX_OPTIONS = 1;

        // VARIABLES
        private string description;
        /// <summary>
        /// Index where typed characters are inserted; while cursorVisible is true it is also the
        /// index of the "|" caret inside description.
        /// </summary>
        private int cursorPos;
        /// <summary>
        /// Whether the "|" caret is currently part of description. Every insert or removal of the
        /// caret flips this flag, so the caret is added once and removed once.
        /// </summary>
        private bool cursorVisible;
        private bool selTextEntry;
        /// <summary>
        /// Set while the on-screen keyboard is open, so later frames poll for it closing instead of
        /// reopening it.
        /// </summary>
        private bool isEnteringDescription;

        // INIT CODE
        public LevelFileBug(string strScreen, Player player)
        {
            // INIT
            this.Init(strScreen, player);
        }

        // LEVEL CONTROL FUNCTIONS
        public override void Activate()
        {
            // SET TITLE
            text = new List<StringBuilder>();
            text.Add(DialogMgr.GetLocString(LocStrings.LOCSTR_FILE_BUG_DETAILS));

            // SET OPTIONS
            blockText = new List<StringBuilder[]>();
            // Block 0 has a single entry, which UpdateText replaces with the current description.
            blockText.Add(new StringBuilder[]
            {
                DialogMgr.GetLocString(LocStrings.LOCSTR_BUG_PLACEHOLDER)
            });
            // Option row: selX 0 sends the report and selX 1 goes back to settings.
            blockText.Add(new StringBuilder[]
            {
                DialogMgr.GetLocString(941),
                DialogMgr.GetLocString(LocStrings.LOCSTR_BACK)
            });

            // SET DROPDOWN
            dropText = new List<StringBuilder>();
            // dropText is not updated anywhere in this screen.
            dropText.Add(new StringBuilder(""));

            // SET SELECT TEXT ENTRY
            this.selTextEntry = true;
            // The caret starts absent; the first text-entry frame without an on-screen keyboard
            // inserts it.
            this.cursorVisible = false;
            this.description = DialogMgr.GetLocStr(LocStrings.LOCSTR_BUG_PLACEHOLDER);
            // The description starts as the placeholder text with the cursor at its end, e.g. a
            // 20-character placeholder gives cursorPos 20, so the caret is appended after it.
            this.cursorPos = this.description.Length;

            // UPDATE
            UpdateText();

            // PARENT FUNCTION - Activate
            base.Activate();
        }

        // UPDATE FUNCTIONS
        private void UpdateText()
        {
            // SET OPTION TEXT
            blockText[0][0] = new StringBuilder(description);
        }
        /// <summary>
        /// The character argument is unused; input handling is in UpdateKeys.
        /// </summary>
        public override void Update(Character character, float frameTime)
        {
            // UPDATE
            this.UpdateKeys(null, frameTime);
        }
        /// <summary>
        /// Text-entry mode edits the description; option mode first strips the caret, then handles
        /// row and option navigation. The uiComponent parameter is not read.
        /// </summary>
        private void UpdateKeys(UIComponent uiComponent, float frameTime)
        {
            // IF INPUTTING
            if (this.CanInput())
            {
                // IF SELECTING TEXT ENTRY AND MOUSE INACTIVE
                if (this.selTextEntry && (!MouseMgr.isActive || MouseMgr.preState.LeftButton != ButtonState.Pressed))
                {
                    // On-screen keyboard path: it opens the keyboard once, then polls until it
                    // closes, and never inserts the "|" caret.
                    if (PlatformMgr.Instance.HasOnScreenKeyboard())
                    {
                        if (isEnteringDescription)
                        {
                            if (!PlatformMgr.Instance.IsOnScreenKeyboardVisible(player))
                            {
                                // The keyboard text replaces the description and focus toggles to
                                // the other row, which is row 1 when entry began from row 0.
                                description = PlatformMgr.Instance.GetOnScreenKeyboardText(player);
                                isEnteringDescription = false;

                                UpdateText();

                                PlayAccept();
                                selTextEntry = false;
                                selComponent = 1 - selComponent;
                                selX = 0;
                            }
                        }
                        else
                        {
                            // Opens the keyboard with the current description as the starting text
                            // and a 1024-character limit.
                            isEnteringDescription = true;
                            PlatformMgr.Instance.ShowOnScreenKeyboard(player, OnScreenKeyboardType.Default,
                                DialogMgr.GetLocStr(LocStrings.LOCSTR_BUG_PLACEHOLDER), description, 
                                DialogMgr.GetLocStr(LocStrings.LOCSTR_BUG_PLACEHOLDER), 1024, true);
                        }
                    }
                    else
                    {
                        // IF NOT VISIBLE
                        if (!cursorVisible)
                        {
                            // INSERT VISIBLE
                            description = description.Insert(cursorPos, "|");
                            // Insert the caret at cursorPos; from here until option mode,
                            // description contains the extra "|" character.
                            cursorVisible = true;

                            // UPDATE TEXT
                            UpdateText();
                        }

                        // IF KEY
                        if (PlayerKeyboard.Instance.hasKey)
                        {
                            // IF LEFT
                            if (PlayerKeyboard.Instance.curKey == Keys.Left)
                            {
                                // IF NOT FRONT
                                if (cursorPos > 0)
                                {
                                    // REMOVE CURSOR
                                    description = description.Remove(cursorPos, 1);

                                    // ADD CURSOR
                                    description = description.Insert(cursorPos - 1, "|");
                                    // Left moves the caret by removing it and reinserting it one
                                    // place earlier, e.g. "ab|" (cursorPos 2) becomes "a|b"
                                    // (cursorPos 1).
                                    cursorPos--;
                                }
                            }
                            else if (PlayerKeyboard.Instance.curKey == Keys.Right)
                            {
                                // IF NOT END
                                if (cursorPos < description.Length - 1)
                                {
                                    // REMOVE CURSOR
                                    description = description.Remove(cursorPos, 1);

                                    // ADD CURSOR
                                    description = description.Insert(cursorPos + 1, "|");
                                    // The bound is Length - 1 because the caret itself occupies
                                    // one index. For example, "a|b" at cursorPos 1 becomes "ab"
                                    // after removal and "ab|" after reinsertion at 2.
                                    cursorPos++;
                                }
                            }
                            else if (PlayerKeyboard.Instance.curKey == Keys.Up)
                            {
                                // IF NOT FRONT
                                if (cursorPos > 0)
                                {
                                    // SET SEARCH POS
                                    int newPos = 0;

                                    // FOR BACKWARD INTERVAL
                                    for (int i = cursorPos - 1; i >= 0; i--)
                                    {
                                        // IF NEW LINE
                                        if (description[i] == '\n')
                                        {
                                            // MOVE TO LINE START
                                            newPos = i;
                                            // Up scans backward for the nearest newline before the
                                            // caret; newPos becomes that newline's index, or 0 if
                                            // none is found.
                                            break;
                                        }
                                    }

                                    // REMOVE CURSOR
                                    description = description.Remove(cursorPos, 1);

                                    // ADD CURSOR
                                    description = description.Insert(newPos, "|");
                                    // Example: "ab\ncd|" with cursorPos 5 finds '\n' at 2; after
                                    // the caret is removed and reinserted at 2 the text is
                                    // "ab|\ncd".
                                    cursorPos = newPos;
                                }
                            }
                            else if (PlayerKeyboard.Instance.curKey == Keys.Down)
                            {
                                // IF NOT END
                                if (cursorPos < description.Length - 1)
                                {
                                    // INIT POS
                                    int newPos = description.Length - 1;

                                    // FOR FORWARD INTERVAL
                                    for (int i = cursorPos + 1; i < description.Length; i++)
                                    {
                                        // IF NEW LINE
                                        if (description[i] == '\n')
                                        {
                                            // MOVE TO LINE START
                                            newPos = i;
                                            // Down scans forward for the next newline. The default
                                            // is Length - 1, which after the caret is removed is
                                            // the end of the text.
                                            break;
                                        }
                                    }

                                    // REMOVE CURSOR
                                    description = description.Remove(cursorPos, 1);

                                    // ADD CURSOR
                                    description = description.Insert(newPos, "|");
                                    // Example: "ab|\ncd" with cursorPos 2 finds '\n' at 3;
                                    // removing the caret gives "ab\ncd", and inserting at 3 gives
                                    // "ab\n|cd" with cursorPos 3.
                                    cursorPos = newPos;
                                }
                            }
                            // IF BACKSPACE
                            else if (PlayerKeyboard.Instance.curKey == Keys.Back)
                            {
                                // IF NOT FRONT
                                if (cursorPos > 0)
                                {
                                    // REMOVE CHARACTER
                                    description = description.Remove(cursorPos - 1, 1);
                                    // Backspace deletes the character just before the caret, e.g.
                                    // "ab|" (cursorPos 2) becomes "a|" (cursorPos 1).
                                    cursorPos--;
                                }
                            }
                            // IF ENTER
                            else if (PlayerKeyboard.Instance.curKey == Keys.Enter)
                            {
                                // ADD CHAR
                                description = description.Insert(cursorPos, '\n'.ToString());
                                // The newline goes in at cursorPos, before the caret, and the
                                // caret's index moves up by one.
                                cursorPos++;
                            }
                            // IF ESCAPE OR TAB
                            else if (PlayerKeyboard.Instance.curKey == Keys.Escape ||
                                PlayerKeyboard.Instance.curKey == Keys.Tab)
                            {
                                // PLAY SOUND
                                PlayAccept();

                                // SET SELECT TEXT ENTRY
                                selTextEntry = false;
                                // Escape or Tab leaves text entry and toggles to the other row;
                                // option mode strips the caret on the next frame.
                                selComponent = 1 - selComponent;
                                selX = 0;
                            }
                            else if (PlayerKeyboard.Instance.curKey == Keys.Space)
                            {
                                // ADD CHAR
                                description = description.Insert(cursorPos, " ");
                                cursorPos++;
                            }
                            // ELSE PASSED TEXT CHECK
                            else
                            {
                                // ADD CHAR
                                description = description.Insert(cursorPos, PlayerKeyboard.Instance.curChar.ToString());
                                // Any other key inserts its character before the caret. This path
                                // has no length limit and no character filter.
                                cursorPos++;
                            }

                            // UPDATE TEXT
                            UpdateText();
                        }
                        // IF CANCEL
                        else if (player.keys.keyCancel)
                        {
                            // PLAY SOUND
                            PlayAccept();

                            // SET SELECT TEXT ENTRY
                            selTextEntry = false;
                            // keyCancel is checked only on frames with no keyboard key, and it
                            // behaves like Escape.
                            selComponent = 1 - selComponent;
                            selX = 0;
                        }
                    }
                }
                // ELSE OPTION MENU
                else
                {
                    // IF VISIBLE
                    if (cursorVisible)
                    {
                        // REMOVE VISIBLE
                        description = description.Remove(cursorPos, 1);
                        // The caret is removed at cursorPos before any option is handled, so the
                        // text sent or kept has no "|". cursorPos is kept, so re-entering text
                        // entry puts the caret back in the same place.
                        cursorVisible = false;

                        // UPDATE TEXT
                        UpdateText();
                    }


                    // IF CANCEL
                    if (player.keys.keyCancel)
                    {
                        // PLAY SOUND
                        PlayCancel();

                        // EXIT
                        Deactivate();
                        // Cancel returns to the settings screen without sending.
                        player.menu.GetLevelByScreen(LocStrings.LOCSTR_NAME_LEVEL_SETTINGS).Activate();
                    }

                    // IF UP
                    if (player.keys.keyUp)
                    {
                        // PLAY SOUND
                        PlaySelect();

                        // Rows toggle between 0 and 1; unlike the name screen, landing on row 0
                        // does not restart text entry until Accept is pressed.
                        selComponent = 1 - selComponent;
                    }
                    // IF DOWN
                    if (player.keys.keyDown)
                    {
                        // PLAY SOUND
                        PlaySelect();

                        selComponent = 1 - selComponent;
                    }
                    // IF LEFT AND LEFT RIGHT
                    if (player.keys.keyLeft || player.keys.keyRight)
                    {
                        // IF SELECTING OPTIONS
                        if (selComponent == 1)
                        {
                            // PLAY SOUND
                            PlaySelect();

                            // selX toggles between send (0) and Back (1), only while on the option
                            // row.
                            selX = 1 - selX;
                        }
                    }
                    // IF ACCEPT
                    if (player.keys.keyAccept)
                    {
                        // PLAY SOUND
                        PlayAccept();

                        // IF TEXT ENTRY SELECTED
                        if (selComponent == 0)
                        {
                            // SELECT TEXT ENTRY
                            selTextEntry = true;
                        }
                        // ELSE IF NAVIGATION SELECTED
                        else if (selComponent == 1)
                        {
                            // IF CONFIRM
                            if (selX == 0)
                            {
                                // SEND
                                Telemetry.Instance.OnFileBug(description);

                                // PRINT MESSAGE
                                ProjectMage.hud.GameConsole.WriteLine("Bug details sent. Thank you.", 
                                    true);

                                // EXIT
                                Deactivate();
                                // Sends the caret-free description through Telemetry, prints a
                                // console confirmation, then returns to settings.
                                player.menu.GetLevelByScreen(LocStrings.LOCSTR_NAME_LEVEL_SETTINGS).Activate();
                            }
                            // ELSE IF CANCEL
                            else if (selX == 1)
                            {
                                // EXIT
                                Deactivate();
                                // Back discards the description and returns to settings.
                                player.menu.GetLevelByScreen(LocStrings.LOCSTR_NAME_LEVEL_SETTINGS).Activate();
                            }
                        }
                    }
                }
            }
        }
    }
}
