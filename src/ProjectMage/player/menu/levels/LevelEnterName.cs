/*
 * LevelEnterName:
 * Enter name menu.
 */
using System.Collections.Generic;
using Chronicler.dialog;
using Common;
using Seltenix.UIFormat;
using ProjectMage.character;
using ProjectMage.config;
using System.Text;

namespace ProjectMage.player.menu.levels
{
    /// <summary>
    /// Name-entry menu screen. Block 0 is the name row: a label plus the typed name. Block 1 is the
    /// option row, with Confirm at selX 0 and Back at selX 1. selTextEntry decides whether key
    /// input edits the name or moves around the options, and Update hands each frame to UpdateKeys.
    /// Confirming with a non-empty name stores it on the player and opens the portrait level.
    /// </summary>
    public class LevelEnterName : LevelBase
    {
        // CONSTANTS
        internal const int MAX_NAME_LENGTH = 16;
        /// <summary>
        /// Block indices into blockText: 0 is the name row and 1 is the option row, the same values
        /// that selComponent takes below.
        /// </summary>
        private const int BLOCK_IDX_DROP = 0, BLOCK_IDX_OPTIONS = 1;

        // VARIABLES
        private string name;
        /// <summary>
        /// True while key input edits the name; false while the option row handles input.
        /// UpdateText also reads it to show or hide the trailing "_" cursor on the name row.
        /// </summary>
        private bool selTextEntry;
        /// <summary>
        /// Set while the platform on-screen keyboard is open, so later frames poll for it closing
        /// instead of opening it again.
        /// </summary>
        private bool isEnteringName;

        // INIT CODE
        public LevelEnterName(string strScreen, Player player)
        {
            // INIT
            this.Init(strScreen, player);
        }

        // LEVEL CONTROL FUNCTIONS
        public override void Activate()
        {
            // RESET
            player.Reset();

            // SET TITLE
            text = new List<StringBuilder>();
            text.Add(DialogMgr.GetLocString(LocStrings.LOCSTR_ENTER_NAME));

            // SET OPTIONS
            blockText = new List<StringBuilder[]>();
            // The second entry starts empty; UpdateText replaces it with the name plus cursor at
            // the end of Activate.
            blockText.Add(new StringBuilder[]
            {
                new StringBuilder(DialogMgr.GetLocStr(LocStrings.LOCSTR_NAME) + ":"),
                new StringBuilder("")
            });
            // Option row: in UpdateKeys selX 0 is Confirm and selX 1 is Back.
            blockText.Add(new StringBuilder[]
            {
                DialogMgr.GetLocString(LocStrings.LOCSTR_CONFIRM),
                DialogMgr.GetLocString(LocStrings.LOCSTR_BACK)
            });

            // SET DROPDOWN
            dropText = new List<StringBuilder>();
            // Placeholder only; UpdateText overwrites dropText[0] with the name and a cursor.
            dropText.Add(new StringBuilder(""));

            // GET PLAYER NAME
            name = PlatformMgr.Instance.GetAccountName(this.player);
            // An empty account name falls back to a default so the entry row is never blank on
            // first show.
            if (name == "")
            {
                name = "New Player";
            }
            // PARENT FUNCTION - Activate
            base.Activate();

            // SET SELECT TEXT ENRTY
            selTextEntry = true;

            // UPDATE
            UpdateText();
        }

        // UPDATE FUNCTIONS
        private void UpdateText()
        {
            // SET OPTION TEXT
            blockText[0][1] = new StringBuilder(name + (selTextEntry ? "_" : ""));
            // The drop text always carries the "_" cursor, whatever the value of selTextEntry.
            dropText[0] = new StringBuilder(name + "_");
        }
        /// <summary>
        /// The character argument is not used; all work is key polling in UpdateKeys.
        /// </summary>
        public override void Update(Character character, float frameTime)
        {
            // UPDATE
            this.UpdateKeys(null, frameTime);
        }
        /// <summary>
        /// Two modes per frame: text entry (on-screen keyboard or typed keys) while selTextEntry is
        /// true, otherwise up/down/left/right over the two rows. If selComponent changed during the
        /// frame, the text is rebuilt at the end. The uiComponent parameter is not read.
        /// </summary>
        private void UpdateKeys(UIComponent uiComponent, float frameTime)
        {
            // IF INPUTTING
            if (this.CanInput())
            {
                // SET COMPONENT PREVIOUS
                int selComponentPrev = selComponent;

                // IF SELECTING TEXT ENTRY AND MOUSE INACTIVE
                if (selTextEntry && (!MouseMgr.isActive || MouseMgr.preState.LeftButton != ButtonState.Pressed))
                {
                    // On-screen keyboard path: the first frame opens the keyboard, and later
                    // frames only wait for it to close.
                    if (PlatformMgr.Instance.HasOnScreenKeyboard())
                    {
                        if (isEnteringName)
                        {
                            // When the keyboard closes, its text becomes the name as returned,
                            // with no letter filter or trimming, and focus moves to Confirm (row
                            // 1, selX 0).
                            if (!PlatformMgr.Instance.IsOnScreenKeyboardVisible(player))
                            {
                                name = PlatformMgr.Instance.GetOnScreenKeyboardText(player);
                                isEnteringName = false;

                                UpdateText();

                                PlayAccept();
                                selTextEntry = false;
                                selComponent = 1;
                                selX = 0;
                            }
                        }
                        else
                        {
                            // The current name is passed as the starting text and MAX_NAME_LENGTH
                            // as the length limit.
                            isEnteringName = true;
                            PlatformMgr.Instance.ShowOnScreenKeyboard(player, OnScreenKeyboardType.Alphanumeric,
                                DialogMgr.GetLocStr(LocStrings.LOCSTR_NAME), name, DialogMgr.GetLocStr(LocStrings.LOCSTR_NAME), MAX_NAME_LENGTH,
                                false);
                        }
                    }
                    else
                    {
                        // IF KEYS TO ACCEPT
                        if (!(PlayerKeyboard.Instance.hasKey && PlayerKeyboard.Instance.curKey == Keys.Space) &&
                            (player.keys.keyStart || player.keys.keyAccept))
                        {
                            // PLAY SOUND
                            PlayAccept();

                            // SET SELECT TEXT ENTRY
                            selTextEntry = false;
                            // When the current key is Space, keyStart and keyAccept are ignored so
                            // the space is typed into the name below instead of ending entry;
                            // otherwise entry ends with Confirm highlighted.
                            selComponent = 1;
                            selX = 0;
                        }
                        // IF SWITCHING
                        else if (player.keys.keyUp || player.keys.keyDown)
                        {
                            // PLAY SOUND
                            PlaySelect();

                            // SET SELECT TEXT ENTRY
                            selTextEntry = false;
                            // With only two rows, both Up and Down leave the name row and land on
                            // Confirm.
                            selComponent = 1;
                            selX = 0;
                        }
                        // IF CANCEL
                        else if (player.keys.keyCancel)
                        {
                            // PLAY SOUND
                            PlayCancel();

                            // SET SELECT TEXT ENTRY
                            selTextEntry = false;
                            selComponent = 1;
                            // Cancel inside text entry does not leave the screen; it highlights
                            // Back (selX 1), and a second cancel in option mode exits.
                            selX = 1;
                        }

                        // IF KEY
                        if (PlayerKeyboard.Instance.hasKey)
                        {
                            // IF BACKSPACE
                            if (PlayerKeyboard.Instance.curKey == Keys.Back)
                            {
                                // REMOVE CHARACTER
                                if (name.Length > 0)
                                {
                                    // Backspace on an empty name does nothing.
                                    name = name.Substring(0, name.Length - 1);
                                }
                            }
                            // IF ENTER
                            else if (PlayerKeyboard.Instance.curKey == Keys.Enter)
                            {
                                // PLAY SOUND
                                PlayAccept();

                                // TRIM
                                name = name.Trim();

                                // SET SELECT TEXT ENTRY
                                selTextEntry = false;
                                // Enter trims outer spaces before moving to Confirm, e.g. " Ann "
                                // becomes "Ann".
                                selComponent = 1;
                                selX = 0;
                            }
                            // IF ESCAPE
                            else if (PlayerKeyboard.Instance.curKey == Keys.Escape)
                            {
                                // PLAY SOUND
                                PlayAccept();

                                // SET SELECT TEXT ENTRY
                                selTextEntry = false;
                                selComponent = 1;
                                // Escape behaves like cancel and highlights Back, but plays the
                                // accept sound.
                                selX = 1;
                            }
                            // ELSE PASSED TEXT CHECK
                            else if (PlayerKeyboard.Instance.curKey != Keys.OemPeriod) // NOT PERIOD
                            {
                                // IF ALPHABET (DON'T ALLOW NUMBERS)
                                if (PlayerKeyboard.Instance.curKey == Keys.Space || char.IsLetter(PlayerKeyboard.Instance.curChar))
                                {
                                    // IF NAME NOT OVER MAX LENGTH
                                    if (name.Length < MAX_NAME_LENGTH)
                                    {
                                        // ADD CHARACTER
                                        name += PlayerKeyboard.Instance.curChar.ToString();
                                    }
                                }
                            }

                            // UPDATE TEXT
                            UpdateText();
                        }
                    }
                }
                // ELSE DEFULT OPTION MENU
                else
                {
                    // IF CANCEL
                    if (player.keys.keyCancel)
                    {
                        // PLAY SOUND
                        PlayCancel();

                        // EXIT
                        Deactivate();
                        // Cancel in option mode clears the player's active save index to -1 before
                        // switching to screen 25.
                        player.playerSaveList.activeDataIdx = -1;
                        player.menu.GetLevelByScreen(25).Activate();


                    }
                    // IF UP
                    if (player.keys.keyUp)
                    {
                        // PLAY SOUND
                        PlaySelect();

                        // With two rows, 1 - selComponent toggles between 0 and 1. Landing on row
                        // 0 re-enters text editing at once, e.g. Up from row 1 gives 0 and sets
                        // selTextEntry to true.
                        selComponent = 1 - selComponent;
                        if (selComponent == 0)
                        {
                            selTextEntry = true;
                        }
                    }
                    // IF DOWN
                    if (player.keys.keyDown)
                    {
                        // PLAY SOUND
                        PlaySelect();

                        // Down uses the same toggle as Up, so either key swaps rows.
                        selComponent = 1 - selComponent;
                        if (selComponent == 0)
                        {
                            selTextEntry = true;
                        }
                    }
                    // IF LEFT AND LEFT RIGHT
                    if (player.keys.keyLeft || player.keys.keyRight)
                    {
                        // IF SELECTING OPTIONS
                        if (selComponent == 1)
                        {
                            // PLAY SOUND
                            PlaySelect();

                            // Left and Right only act on the option row, toggling selX between
                            // Confirm (0) and Back (1).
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
                            // PLAY SOUND
                            PlayAccept();

                            // IF CONFIRM
                            if (selX == 0)
                            {
                                // IF NAME NOT NULL
                                if (name != null && name.Length > 0)
                                {
                                    // EXIT
                                    Deactivate();

                                    // SET NAME
                                    player.name = name;
                                    // Confirm does nothing when the name is empty. Otherwise this
                                    // screen deactivates and the name is written to player.name
                                    // before the portrait level activates.
                                    player.menu.GetLevelByScreen(LocStrings.LOCSTR_NAME_LEVEL_ENTERPORTRAIT).Activate();
                                }
                            }
                            // ELSE IF CANCEL
                            else if (selX == 1)
                            {
                                // EXIT
                                Deactivate();
                                // Back leaves without setting player.name and, unlike cancel,
                                // leaves activeDataIdx unchanged.
                                player.menu.GetLevelByScreen(25).Activate();
                            }
                        }
                    }
                }

                // IF COMPONENT CHANGED
                if (selComponentPrev != selComponent)
                {
                    // UPDATE TEXT
                    UpdateText();
                }
            }
        }
    }
}
