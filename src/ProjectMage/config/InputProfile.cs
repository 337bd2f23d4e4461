/*
 * Turns raw keyboard, mouse and gamepad state into per-action pressed flags and analog strengths
 * for one player's input profile, and holds the bindings that drive that translation. Reset fills
 * a fixed table of 38 action mappings, each holding three binding codes, and ReadConfig and
 * WriteConfig move those codes to and from "name=a|b|c" text lines. Each frame Update clears the
 * flags, then for each of the three binding slots checks the keyboard and mouse (profile 0 only)
 * and the assigned gamepad, and records which device family was used last. It then gives the
 * LevelKeyChange menu level the one input newly pressed this frame, and finally stores this
 * frame's keyboard and gamepad state, which GetInputPressed compares against on the next call.
 * GetKeyName picks which bound code's display name to show, based on that last-used device family.
 */
using Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ProjectMage.config
{
    /// <summary>
    /// The ID given at construction decides device access: only a profile with ID 0 reads the
    /// keyboard and mouse, and a profile reads its gamepad only when GameStateManager reports that
    /// no co-op player is using that pad.
    /// </summary>
    public class InputProfile
    {
        /// <summary>
        /// Owning player; used to reach its menu, for the mouse-in-rect test and the key-change
        /// level, and passed to MouseMgr.GetInput.
        /// </summary>
        private ProjectMage.player.Player p;

        /// <summary>
        /// Indices into inputMapping, one per action. TOTAL_KEYS is the table length, so a new
        /// action needs an index below it, a larger TOTAL_KEYS and an entry in Reset, because
        /// Update and WriteConfig walk every index up to TOTAL_KEYS.
        /// </summary>
        public const int KEY_LEFT = 0, KEY_RIGHT = 1, KEY_UP = 2, KEY_DOWN = 3, KEY_ATTACK = 4, KEY_STRONG = 5, KEY_JUMP = 6,
            KEY_USE = 7, KEY_DODGE = 8, KEY_OFFHAND = 9, KEY_RANGED = 10, KEY_INVENTORY = 11, KEY_USE_ITEM = 12, KEY_ITEM_LEFT = 13,
            KEY_ITEM_RIGHT = 14, KEY_GESTURES = 15,
            KEY_LOOK_LEFT = 16, KEY_LOOK_RIGHT = 17, KEY_LOOK_UP = 18, KEY_LOOK_DOWN = 19,
            KEY_ACCEPT = 20, KEY_CANCEL = 21, KEY_Y_OPTION = 22, KEY_X_OPTION = 23, KEY_START = 24, KEY_GESTURE_QUICK_1 = 25,
            KEY_GESTURE_QUICK_2 = 26, KEY_GESTURE_QUICK_3 = 27, KEY_CAT_LEFT = 28, KEY_CAT_RIGHT = 29,
            KEY_MENU_LEFT = 30, KEY_MENU_RIGHT = 31, KEY_MENU_UP = 32, KEY_MENU_DOWN = 33,
            KEY_SWITCH_WEAPON = 34, KEY_PAGE_LEFT = 35, KEY_PAGE_RIGHT = 36, KEY_SPRINT=37, TOTAL_KEYS = 38;

        /// <summary>
        /// Indices above TOTAL_KEYS so they never clash with a mapping index; GetKeyName returns
        /// early for SPECIAL_KEY_SCROLL before it indexes inputMapping.
        /// </summary>
        public const int SPECIAL_KEY_MAGIC_X = 100, SPECIAL_KEY_MAGIC_Y = 101, SPECIAL_KEY_MAGIC_B = 102, SPECIAL_KEY_RANGED = 103, SPECIAL_KEY_SCROLL = 104;
        /// <summary>
        /// One entry per KEY_ constant, rebuilt from defaults by Reset; each entry's keys array has
        /// three binding slots that Update, WriteConfig and ReadConfig all treat as slots 0, 1 and
        /// 2.
        /// </summary>
        public InputMapping[] inputMapping;
        public int gamepadIdx;
        public bool mouseEnable, showMouse;
        public bool keysEnable, keyMouseEnable;
        public Vector2 mouseVec;
        /// <summary>
        /// Mouse button states that Update reads but this class never assigns, so the caller must
        /// store the current mouse state here before calling Update for it to see clicks.
        /// </summary>
        public ButtonState msLeftButton, msRightButton, msMiddleButton, msXButton1, msXButton2;

        /// <summary>
        /// Keyboard and gamepad states from the previous Update; GetInputPressed compares against
        /// them to find inputs that went down this frame. Before the first Update they hold default
        /// struct values.
        /// </summary>
        KeyboardState prevKeyState;
        private GamePadState pgs;
        /// <summary>
        /// Profile number; 0 marks the profile that also reads keyboard and mouse. It is passed to
        /// every InputMapping and to the co-op gamepad check.
        /// </summary>
        private int ID;

        /// <summary>
        /// Values for rangedMode; this class only stores and persists the chosen value.
        /// </summary>
        public const int RANGED_DEFAULT = 0, RANGED_TOGGLE=1, RANGED_RELEASE=2;

        /// <summary>
        /// Both get defaults in Reset and are read back from config under the two key strings
        /// below.
        /// </summary>
        public int rangedMode, vibration;
        private const string RANGED_MODE_STRING = "ranged_mode";
        private const string VIBRATION_STRING = "player_vibration";
        public const int VIBRATION_OFF = 0, VIBRATION_ON = 1;

        /// <summary>
        /// Display text for SPECIAL_KEY_SCROLL in keyboard mode: the up and down key names joined
        /// with " / ", rebuilt whenever Reset or ReadConfig runs.
        /// </summary>
        private System.Text.StringBuilder sbKeyScroll = new System.Text.StringBuilder();
        /// <summary>
        /// Display text for SPECIAL_KEY_SCROLL in gamepad mode: a fixed one-character string built
        /// from a Unicode code point, never rebuilt.
        /// </summary>
        private System.Text.StringBuilder sbGamepadScroll = new System.Text.StringBuilder(char.ConvertFromUtf32(0x20A1));
        /// <summary>
        /// ID is stored before Reset because Reset passes it into every new InputMapping;
        /// mouseEnable is turned on only after the defaults are built.
        /// </summary>
        public InputProfile(ProjectMage.player.Player p, int idx)
        {
            this.p = p;
            this.ID = idx;
            Reset();
            mouseEnable = true;
        }

        /// <summary>
        /// Casts the Keys enum value to its integer code, the form stored in the binding slots;
        /// Keys.A becomes 65.
        /// </summary>
        static int GetKeyFromScancode(Keys key)
        {
            return (int)key;
        }

        /// <summary>
        /// Copies only the bound codes, slot by slot through SetKey; this profile's rangedMode,
        /// vibration and device flags stay as they were.
        /// </summary>
        public void CopyFrom(InputProfile copy)
        {
            // The bounds come from the source profile, so this profile's table and slot arrays
            // must be at least as large.
            for (int i = 0; i < copy.inputMapping.Length; i++)
            {
                for (int j = 0; j < copy.inputMapping[i].keys.Length; j++)
                {
                    inputMapping[i].SetKey(j, copy.inputMapping[i].keys[j]);
                }
            }

            // Assigns the reference, so afterwards both profiles share one StringBuilder for the
            // scroll text.
            this.sbKeyScroll = copy.sbKeyScroll;
        }

        /// <summary>
        /// Replaces the whole table with new defaults, so bindings loaded earlier are discarded and
        /// references to the old InputMapping objects no longer affect this profile.
        /// </summary>
        public void Reset()
        {
            int id = ID;
            // Every index from 0 to TOTAL_KEYS - 1 gets an entry below; Update dereferences each
            // one without a null check.
            inputMapping = new InputMapping[TOTAL_KEYS];
            rangedMode = RANGED_DEFAULT;
            vibration = VIBRATION_ON;

            // Each entry takes the profile ID, the config name used as the key in saved lines,
            // then three binding codes. In these defaults the first is a keyboard key or mouse
            // constant and the second a gamepad constant.
            inputMapping[KEY_LEFT] = new InputMapping(id, "left", GetKeyFromScancode(Keys.A), InputMapping.KEY_GAMEPAD_L_ANALOG_LEFT, 0);
            inputMapping[KEY_RIGHT] = new InputMapping(id, "right", GetKeyFromScancode(Keys.D), InputMapping.KEY_GAMEPAD_L_ANALOG_RIGHT, 0);
            inputMapping[KEY_UP] = new InputMapping(id, "up", GetKeyFromScancode(Keys.W), InputMapping.KEY_GAMEPAD_L_ANALOG_UP, 0);
            inputMapping[KEY_DOWN] = new InputMapping(id, "down", GetKeyFromScancode(Keys.S), InputMapping.KEY_GAMEPAD_L_ANALOG_DOWN, 0);
            inputMapping[KEY_ATTACK] = new InputMapping(id, "attack", MouseMgr.INPUT_MOUSE_LEFT, InputMapping.KEY_GAMEPAD_BUTTON_X, 0);
            inputMapping[KEY_STRONG] = new InputMapping(id, "strong", MouseMgr.INPUT_MOUSE_RIGHT, InputMapping.KEY_GAMEPAD_BUTTON_Y, 0);
            inputMapping[KEY_USE] = new InputMapping(id, "use", GetKeyFromScancode(Keys.C), InputMapping.KEY_GAMEPAD_BUTTON_B, 0);
            // Some codes are shared across entries: Space is both jump and accept, and Tab is both
            // switch_loadout and y_option. Update sets every mapping whose slot matches, so one
            // press raises both actions.
            inputMapping[KEY_JUMP] = new InputMapping(id, "jump", GetKeyFromScancode(Keys.Space), InputMapping.KEY_GAMEPAD_BUTTON_A, 0);
            inputMapping[KEY_DODGE] = new InputMapping(id, "dodge", GetKeyFromScancode(Keys.LeftShift), InputMapping.KEY_GAMEPAD_BUTTON_R2, 0);
            inputMapping[KEY_OFFHAND] = new InputMapping(id, "offhand", GetKeyFromScancode(Keys.LeftControl), InputMapping.KEY_GAMEPAD_BUTTON_L2, 0);
            inputMapping[KEY_RANGED] = new InputMapping(id, "switch_loadout", GetKeyFromScancode(Keys.Tab), InputMapping.KEY_GAMEPAD_BUTTON_L1, 0);
            inputMapping[KEY_INVENTORY] = new InputMapping(id, "inventory", GetKeyFromScancode(Keys.I), InputMapping.KEY_GAMEPAD_BUTTON_SELECT, 0);
            inputMapping[KEY_USE_ITEM] = new InputMapping(id, "use_item", GetKeyFromScancode(Keys.F), InputMapping.KEY_GAMEPAD_BUTTON_R1, 0);
            inputMapping[KEY_ITEM_LEFT] = new InputMapping(id, "item_left", GetKeyFromScancode(Keys.Q), InputMapping.KEY_GAMEPAD_DPAD_LEFT, 0);
            inputMapping[KEY_ITEM_RIGHT] = new InputMapping(id, "item_right", GetKeyFromScancode(Keys.E), InputMapping.KEY_GAMEPAD_DPAD_RIGHT, 0);
            inputMapping[KEY_LOOK_LEFT] = new InputMapping(id, "look_left", GetKeyFromScancode(Keys.Left), InputMapping.KEY_GAMEPAD_R_ANALOG_LEFT, 0);
            inputMapping[KEY_LOOK_RIGHT] = new InputMapping(id, "look_right", GetKeyFromScancode(Keys.Right), InputMapping.KEY_GAMEPAD_R_ANALOG_RIGHT, 0);
            inputMapping[KEY_LOOK_UP] = new InputMapping(id, "look_up", GetKeyFromScancode(Keys.Up), InputMapping.KEY_GAMEPAD_R_ANALOG_UP, 0);
            inputMapping[KEY_LOOK_DOWN] = new InputMapping(id, "look_down", GetKeyFromScancode(Keys.Down), InputMapping.KEY_GAMEPAD_R_ANALOG_DOWN, 0);

            // The third slot here adds a second keyboard/mouse-side binding: left click for accept
            // and right click for y_option.
            inputMapping[KEY_ACCEPT] = new InputMapping(id, "accept", GetKeyFromScancode(Keys.Space), InputMapping.KEY_GAMEPAD_BUTTON_A, MouseMgr.INPUT_MOUSE_LEFT);
            inputMapping[KEY_CANCEL] = new InputMapping(id, "cancel", GetKeyFromScancode(Keys.Escape), InputMapping.KEY_GAMEPAD_BUTTON_B, 0);
            inputMapping[KEY_Y_OPTION] = new InputMapping(id, "y_option", GetKeyFromScancode(Keys.Tab), InputMapping.KEY_GAMEPAD_BUTTON_Y, MouseMgr.INPUT_MOUSE_RIGHT);
            inputMapping[KEY_X_OPTION] = new InputMapping(id, "x_option", GetKeyFromScancode(Keys.Back), InputMapping.KEY_GAMEPAD_BUTTON_X, GetKeyFromScancode(Keys.Back));
            inputMapping[KEY_START] = new InputMapping(id, "menu", GetKeyFromScancode(Keys.Escape), InputMapping.KEY_GAMEPAD_BUTTON_START, 0);
            inputMapping[KEY_GESTURES] = new InputMapping(id, "gestures", GetKeyFromScancode(Keys.G), InputMapping.KEY_GAMEPAD_DPAD_DOWN, 0);
            inputMapping[KEY_SWITCH_WEAPON] = new InputMapping(id, "switch_weapon", GetKeyFromScancode(Keys.R), InputMapping.KEY_GAMEPAD_DPAD_UP, 0);
            // Codes of 0 leave these quick gestures unbound until config supplies codes.
            inputMapping[KEY_GESTURE_QUICK_1] = new InputMapping(id, "gesture1", 0, 0, 0);
            inputMapping[KEY_GESTURE_QUICK_2] = new InputMapping(id, "gesture2", 0, 0, 0);
            inputMapping[KEY_GESTURE_QUICK_3] = new InputMapping(id, "gesture3", 0, 0, 0);
            inputMapping[KEY_CAT_LEFT] = new InputMapping(id, "cat_left", GetKeyFromScancode(Keys.Z), InputMapping.KEY_GAMEPAD_BUTTON_L1, 0);
            inputMapping[KEY_CAT_RIGHT] = new InputMapping(id, "cat_right", GetKeyFromScancode(Keys.X), InputMapping.KEY_GAMEPAD_BUTTON_R1, 0);

            // Menu navigation binds both the left stick and the D-pad, one in the second slot and
            // one in the third.
            inputMapping[KEY_MENU_LEFT] = new InputMapping(id, "menu_left", GetKeyFromScancode(Keys.Left), InputMapping.KEY_GAMEPAD_L_ANALOG_LEFT, InputMapping.KEY_GAMEPAD_DPAD_LEFT);
            inputMapping[KEY_MENU_RIGHT] = new InputMapping(id, "menu_right", GetKeyFromScancode(Keys.Right), InputMapping.KEY_GAMEPAD_L_ANALOG_RIGHT, InputMapping.KEY_GAMEPAD_DPAD_RIGHT);
            inputMapping[KEY_MENU_UP] = new InputMapping(id, "menu_up", GetKeyFromScancode(Keys.Up), InputMapping.KEY_GAMEPAD_L_ANALOG_UP, InputMapping.KEY_GAMEPAD_DPAD_UP);
            inputMapping[KEY_MENU_DOWN] = new InputMapping(id, "menu_down", GetKeyFromScancode(Keys.Down), InputMapping.KEY_GAMEPAD_L_ANALOG_DOWN, InputMapping.KEY_GAMEPAD_DPAD_DOWN);
            inputMapping[KEY_PAGE_LEFT] = new InputMapping(id, "page_left", GetKeyFromScancode(Keys.C), InputMapping.KEY_GAMEPAD_BUTTON_L2, 0);
            inputMapping[KEY_PAGE_RIGHT] = new InputMapping(id, "page_right", GetKeyFromScancode(Keys.V), InputMapping.KEY_GAMEPAD_BUTTON_R2, 0);
            inputMapping[KEY_SPRINT] = new InputMapping(id, "sprint", GetKeyFromScancode(Keys.LeftAlt), InputMapping.KEY_GAMEPAD_BUTTON_L3, 0);

            // Built with forceKeyboard so keyboard names are used even when the last input came
            // from a gamepad.
            sbKeyScroll = new System.Text.StringBuilder(GetKeyName(KEY_UP,true) + " / " + GetKeyName(KEY_DOWN, true));
        }

        /// <summary>
        /// Call once per frame after the mouse fields are set. A gamepadIdx of -1 or less means no
        /// pad, and a default GamePadState with nothing pressed is used.
        /// </summary>
        public void Update(int gamepadIdx)
        {
            KeyboardState ks = ProjectMage.gamestate.GlobalInputMgr.GetKeyboardState();
            GamePadState gs ;
            if (gamepadIdx <= -1)
            {
                gs = new GamePadState();
            }
            else
            {
                gs = ProjectMage.gamestate.GlobalInputMgr.GetGamePadState(gamepadIdx);
            }

            //first we check for stuff pressed now and store the previous value.
            for (int i = 0; i < TOTAL_KEYS; i++)
            {
                // Moving pressed into prevPressed before clearing lets callers compare the two for
                // edges; pressedVal restarts at 0 so the Math.Max logic below sees only this
                // frame's inputs.
                inputMapping[i].prevPressed = inputMapping[i].pressed;
                inputMapping[i].pressed = false;
                inputMapping[i].pressedVal = 0;
            }

            //now go through keys in config.
            for (int a = 0; a < 3; a++)
            {

            
            //check keyboard
            if (ID == 0)
            {
                // This runs inside the outer loop over binding slots a = 0, 1, 2, so a key bound
                // in any slot of a mapping presses it. Keyboard use sets both device flags, which
                // switches GetKeyName to keyboard names.
                var keys = ks.GetPressedKeys();
                foreach (var item in keys)
                {
                    for (int i = 0; i < TOTAL_KEYS; i++)
                    {
                        if (inputMapping[i].keys[a] == (int)item)
                        {
                            inputMapping[i].pressed = true;
                            inputMapping[i].pressedVal = 1;
                            keysEnable = true;
                            keyMouseEnable = true;
                        }
                    }
                    
                }
            }

            // A pad claimed by another co-op player is ignored for this profile, though gs is
            // still kept as pgs at the end of Update.
            if (gamepadIdx > -1 && !ProjectMage.gamestate.GameStateManager.IsGamepadUsedByCoopPlayer(ID, gamepadIdx))
            {

                //check gamepad
                for (int i = 0; i < TOTAL_KEYS; i++)
                {
                    // buttonVal stays -1 for digital buttons and D-pad directions; the analog
                    // cases overwrite it with the axis value, signed so that pushing in the named
                    // direction is positive.
                    bool isButtonPressed = false;
                    float buttonVal = -1;
                    var idx = inputMapping[i].keys[a];
                    switch (idx)
                    {

                        // Buttons normal
                        case InputMapping.KEY_GAMEPAD_BUTTON_A:
                            if (gs.Buttons.A == ButtonState.Pressed)
                            {
                                isButtonPressed = true;
                            }
                            break;
                        case InputMapping.KEY_GAMEPAD_BUTTON_B:
                            if (gs.Buttons.B == ButtonState.Pressed)
                            {
                                isButtonPressed = true;
                            }
                            break;
                        case InputMapping.KEY_GAMEPAD_BUTTON_X:
                            if (gs.Buttons.X == ButtonState.Pressed)
                            {
                                isButtonPressed = true;
                            }
                            break;
                        case InputMapping.KEY_GAMEPAD_BUTTON_Y:
                            if (gs.Buttons.Y == ButtonState.Pressed)
                            {
                                isButtonPressed = true;
                            }
                            break;

                        // Buttons special
                        case InputMapping.KEY_GAMEPAD_BUTTON_L3:
                            if (gs.Buttons.LeftStick == ButtonState.Pressed)
                            {
                                isButtonPressed = true;
                            }
                            break;
                        case InputMapping.KEY_GAMEPAD_BUTTON_R3:
                            if (gs.Buttons.RightStick == ButtonState.Pressed)
                            {
                                isButtonPressed = true;
                            }
                            break;
                        case InputMapping.KEY_GAMEPAD_BUTTON_SELECT:
                            if (gs.Buttons.Back == ButtonState.Pressed)
                            {
                                isButtonPressed = true;
                            }
                            break;

                        case InputMapping.KEY_GAMEPAD_BUTTON_START:
                            if (gs.Buttons.Start == ButtonState.Pressed)
                            {
                                isButtonPressed = true;
                            }
                            break;
                        case InputMapping.KEY_GAMEPAD_BUTTON_L1:
                            if (gs.Buttons.LeftShoulder == ButtonState.Pressed)
                            {
                                isButtonPressed = true;
                            }
                            break;
                        case InputMapping.KEY_GAMEPAD_BUTTON_R1:
                            if (gs.Buttons.RightShoulder == ButtonState.Pressed)
                            {
                                isButtonPressed = true;
                            }
                            break;


                        // Stick directions count as pressed beyond 0.3. Left stick X at -0.5 gives
                        // pressed with buttonVal 0.5; X at -0.2 gives not pressed but buttonVal
                        // 0.2, which still reaches pressedVal through the else branch.
                        case InputMapping.KEY_GAMEPAD_L_ANALOG_LEFT:
                            if (gs.ThumbSticks.Left.X < -.3) { isButtonPressed = true; }
                            buttonVal = -gs.ThumbSticks.Left.X;
                            break;
                        case InputMapping.KEY_GAMEPAD_L_ANALOG_RIGHT:
                            if (gs.ThumbSticks.Left.X > .3) { isButtonPressed = true; }
                            buttonVal = gs.ThumbSticks.Left.X;
                            break;
                        case InputMapping.KEY_GAMEPAD_L_ANALOG_DOWN:
                            if (gs.ThumbSticks.Left.Y < -.3) { isButtonPressed = true; }
                            buttonVal = -gs.ThumbSticks.Left.Y;
                            break;
                        case InputMapping.KEY_GAMEPAD_L_ANALOG_UP:
                            if (gs.ThumbSticks.Left.Y > .3) { isButtonPressed = true; }
                            buttonVal = gs.ThumbSticks.Left.Y;
                            break;
                        case InputMapping.KEY_GAMEPAD_R_ANALOG_LEFT:
                            if (gs.ThumbSticks.Right.X < -.3) { isButtonPressed = true; }
                            buttonVal = -gs.ThumbSticks.Right.X;
                            break;
                        case InputMapping.KEY_GAMEPAD_R_ANALOG_RIGHT:
                            if (gs.ThumbSticks.Right.X > .3) { isButtonPressed = true; }
                            buttonVal = gs.ThumbSticks.Right.X;
                            break;
                        case InputMapping.KEY_GAMEPAD_R_ANALOG_DOWN:
                            if (gs.ThumbSticks.Right.Y < -.3) { isButtonPressed = true; }
                            buttonVal = -gs.ThumbSticks.Right.Y;
                            break;
                        case InputMapping.KEY_GAMEPAD_R_ANALOG_UP:
                            if (gs.ThumbSticks.Right.Y > .3) { isButtonPressed = true; }
                            buttonVal = gs.ThumbSticks.Right.Y;
                            break;


                        // Triggers use the same 0.3 threshold, with the raw trigger value from 0
                        // to 1 as buttonVal.
                        case InputMapping.KEY_GAMEPAD_BUTTON_L2:
                            if (gs.Triggers.Left > .3) { isButtonPressed = true; }
                            buttonVal = gs.Triggers.Left;
                            break;
                        case InputMapping.KEY_GAMEPAD_BUTTON_R2:
                            if (gs.Triggers.Right > .3) { isButtonPressed = true; }
                            buttonVal = gs.Triggers.Right;
                            break;
                        case InputMapping.KEY_GAMEPAD_DPAD_LEFT:
                            if (gs.DPad.Left == ButtonState.Pressed)
                            {
                                isButtonPressed = true;
                            }
                            break;
                        case InputMapping.KEY_GAMEPAD_DPAD_RIGHT:
                            if (gs.DPad.Right == ButtonState.Pressed)
                            {
                                isButtonPressed = true;
                            }
                            break;
                        case InputMapping.KEY_GAMEPAD_DPAD_UP:
                            if (gs.DPad.Up == ButtonState.Pressed)
                            {
                                isButtonPressed = true;
                            }
                            break;
                        case InputMapping.KEY_GAMEPAD_DPAD_DOWN:
                            if (gs.DPad.Down == ButtonState.Pressed)
                            {
                                isButtonPressed = true;
                            }
                            break;
                    }

                    // A mapping already pressed by the keyboard this frame keeps pressedVal 1,
                    // because Math.Max(1, stickValue) stays 1 for any stick value up to 1.
                    if (isButtonPressed)
                    {
                        inputMapping[i].pressed = true;
                        // Negative buttonVal means a digital input, reported at full strength 1.
                        if (buttonVal < 0)
                        {
                            inputMapping[i].pressedVal = 1;
                        }
                        else
                        {
                            inputMapping[i].pressedVal = Math.Max(inputMapping[i].pressedVal, buttonVal);
                        }
                        // Gamepad use clears keyMouseEnable. Keyboard, pad and mouse are checked
                        // again for each slot, so whichever check writes the flag last across
                        // these passes decides it.
                        keyMouseEnable = false;
                    }
                    else
                    {
                        // For an unpressed analog input this keeps the sub-threshold strength. For
                        // a digital input buttonVal is -1, so pressedVal keeps its current
                        // non-negative value.
                        inputMapping[i].pressedVal = Math.Max(inputMapping[i].pressedVal, buttonVal);
                        if (inputMapping[i].pressedVal < 0)
                            inputMapping[i].pressedVal = 0;
                    }
                }
                
            }

                //check mouse
                if (ProjectMage.gamestate.GameStateManager.activeFocus && ID == 0)
                {
                    // Mouse input is read only for profile 0 while GameStateManager.activeFocus is
                    // true. Any held mouse button turns keyMouseEnable on, even when no mapping
                    // uses that button.
                    if (msLeftButton == ButtonState.Pressed)
                    {
                        keyMouseEnable = true;
                        for (int i = 0; i < TOTAL_KEYS; i++)
                        {
                            if (inputMapping[i].keys[a] == MouseMgr.INPUT_MOUSE_LEFT)
                            {
                                inputMapping[i].pressed = true;
                                inputMapping[i].pressedVal = 1;
                                // A left click presses accept only while the menu reports the
                                // mouse inside its rect, so clicks elsewhere do not confirm.
                                if (i == KEY_ACCEPT && !p.menu.mouseInRect)
                                {
                                    inputMapping[i].pressed = false;
                                    inputMapping[i].pressedVal = 0;
                                }
                            }
                        }
                    }

                    // Right, middle and the two extra buttons follow the same pattern, without the
                    // accept check.
                    if (msRightButton == ButtonState.Pressed)
                    {
                        keyMouseEnable = true;
                        for (int i = 0; i < TOTAL_KEYS; i++)
                        {
                            if (inputMapping[i].keys[a] == MouseMgr.INPUT_MOUSE_RIGHT)
                            {
                                inputMapping[i].pressed = true;
                                inputMapping[i].pressedVal = 1;
                            }
                        }
                    }

                    if (msMiddleButton == ButtonState.Pressed)
                    {
                        keyMouseEnable = true;
                        for (int i = 0; i < TOTAL_KEYS; i++)
                        {
                            if (inputMapping[i].keys[a] == MouseMgr.INPUT_MOUSE_MIDDLE)
                            {
                                inputMapping[i].pressed = true;
                                inputMapping[i].pressedVal = 1;
                            }
                        }
                    }

                    if (msXButton1 == ButtonState.Pressed)
                    {
                        keyMouseEnable = true;
                        for (int i = 0; i < TOTAL_KEYS; i++)
                        {
                            if (inputMapping[i].keys[a] == MouseMgr.INPUT_MOUSE_X1)
                            {
                                inputMapping[i].pressed = true;
                                inputMapping[i].pressedVal = 1;
                            }
                        }
                    }

                    if (msXButton2 == ButtonState.Pressed)
                    {
                        keyMouseEnable = true;
                        for (int i = 0; i < TOTAL_KEYS; i++)
                        {
                            if (inputMapping[i].keys[a] == MouseMgr.INPUT_MOUSE_X2)
                            {
                                inputMapping[i].pressed = true;
                                inputMapping[i].pressedVal = 1;
                            }
                        }
                    }
                }
            }

            // The menu level for screen 56 is cast to LevelKeyChange and given the one input code
            // newly pressed this frame, or 0 when there is none. This must run before prevKeyState
            // and pgs are overwritten, or no input would ever appear new.
            if (p.menu.GetLevelByScreen(56).IsActive())
            {
                ((ProjectMage.player.menu.levels.LevelKeyChange)p.menu.GetLevelByScreen(56)).SendInput(GetInputPressed(ks, gs));
            }
            

            // Saved last so that the next call's GetInputPressed sees this frame as the previous
            // one.
            prevKeyState = ks;
            pgs = gs;
        }

        /// <summary>
        /// Returns the code of one input that went down since the previous Update, checked in a
        /// fixed priority: gamepad buttons, stick directions, triggers, D-pad, then mouse clicks,
        /// then keyboard keys. The first match wins and 0 means nothing new. Gamepad results are
        /// InputMapping constants, mouse results MouseMgr constants and keyboard results the
        /// integer Keys value.
        /// </summary>
        private int GetInputPressed(KeyboardState ks, GamePadState gs)
        {
            // Each digital check needs Pressed now and Released in pgs, so a held button is
            // reported only on its first frame.
            if (gs.Buttons.A == ButtonState.Pressed)
            {
                if (pgs.Buttons.A == ButtonState.Released)
                {
                    return InputMapping.KEY_GAMEPAD_BUTTON_A;
                }
            }
            if (gs.Buttons.B == ButtonState.Pressed)
            {
                if (pgs.Buttons.B == ButtonState.Released)
                {
                    return InputMapping.KEY_GAMEPAD_BUTTON_B;
                }
            }
            if (gs.Buttons.X == ButtonState.Pressed)
            {
                if (pgs.Buttons.X == ButtonState.Released)
                {
                    return InputMapping.KEY_GAMEPAD_BUTTON_X;
                }
            }
            if (gs.Buttons.Y == ButtonState.Pressed)
            {
                if (pgs.Buttons.Y == ButtonState.Released)
                {
                    return InputMapping.KEY_GAMEPAD_BUTTON_Y;
                }
            }

            if (gs.Buttons.LeftStick == ButtonState.Pressed)
            {
                if (pgs.Buttons.LeftStick == ButtonState.Released)
                {
                    return InputMapping.KEY_GAMEPAD_BUTTON_L3;
                }
            }
            if (gs.Buttons.RightStick == ButtonState.Pressed)
            {
                if (pgs.Buttons.RightStick == ButtonState.Released)
                {
                    return InputMapping.KEY_GAMEPAD_BUTTON_R3;
                }
            }
            if (gs.Buttons.Back == ButtonState.Pressed)
            {
                if (pgs.Buttons.Back == ButtonState.Released)
                {
                    return InputMapping.KEY_GAMEPAD_BUTTON_SELECT;
                }
            }
            if (gs.Buttons.Start == ButtonState.Pressed)
            {
                if (pgs.Buttons.Start == ButtonState.Released)
                {
                    return InputMapping.KEY_GAMEPAD_BUTTON_START;
                }
            }
            if (gs.Buttons.LeftShoulder == ButtonState.Pressed)
            {
                if (pgs.Buttons.LeftShoulder == ButtonState.Released)
                {
                    return InputMapping.KEY_GAMEPAD_BUTTON_L1;
                }
            }
            if (gs.Buttons.RightShoulder == ButtonState.Pressed)
            {
                if (pgs.Buttons.RightShoulder == ButtonState.Released)
                {
                    return InputMapping.KEY_GAMEPAD_BUTTON_R1;
                }
            }

            // Stick edges use the same 0.3 threshold as Update. Previous X -0.1 and current -0.5
            // returns L_ANALOG_LEFT; previous -0.4 and current -0.5 returns nothing for this
            // direction.
            if (gs.ThumbSticks.Left.X < -.3)
            {
                if (pgs.ThumbSticks.Left.X >= -.3)
                {
                    return InputMapping.KEY_GAMEPAD_L_ANALOG_LEFT;
                }
            }
            if (gs.ThumbSticks.Left.X > .3)
            {
                if (pgs.ThumbSticks.Left.X <= .3)
                {
                    return InputMapping.KEY_GAMEPAD_L_ANALOG_RIGHT;
                }
            }
            if (gs.ThumbSticks.Left.Y < -.3)
            {
                if (pgs.ThumbSticks.Left.Y >= -.3)
                {
                    return InputMapping.KEY_GAMEPAD_L_ANALOG_DOWN;
                }
            }
            if (gs.ThumbSticks.Left.Y > .3)
            {
                if (pgs.ThumbSticks.Left.Y <= .3)
                {
                    return InputMapping.KEY_GAMEPAD_L_ANALOG_UP;
                }
            }

            if (gs.ThumbSticks.Right.X < -.3)
            {
                if (pgs.ThumbSticks.Right.X >= -.3)
                {
                    return InputMapping.KEY_GAMEPAD_R_ANALOG_LEFT;
                }
            }
            if (gs.ThumbSticks.Right.X > .3)
            {
                if (pgs.ThumbSticks.Right.X <= .3)
                {
                    return InputMapping.KEY_GAMEPAD_R_ANALOG_RIGHT;
                }
            }
            if (gs.ThumbSticks.Right.Y < -.3)
            {
                if (pgs.ThumbSticks.Right.Y >= -.3)
                {
                    return InputMapping.KEY_GAMEPAD_R_ANALOG_DOWN;
                }
            }
            if (gs.ThumbSticks.Right.Y > .3)
            {
                if (pgs.ThumbSticks.Right.Y <= .3)
                {
                    return InputMapping.KEY_GAMEPAD_R_ANALOG_UP;
                }
            }
            
            // Trigger edges fire when a trigger crosses above 0.3 from 0.3 or below.
            if (gs.Triggers.Left > .3)
            {
                if (pgs.Triggers.Left <= .3)
                {
                    return InputMapping.KEY_GAMEPAD_BUTTON_L2;
                }
            }
            if (gs.Triggers.Right > .3)
            {
                if (pgs.Triggers.Right <= .3)
                {
                    return InputMapping.KEY_GAMEPAD_BUTTON_R2;
                }
            }


            if (gs.DPad.Left == ButtonState.Pressed)
            {
                if (pgs.DPad.Left == ButtonState.Released)
                {
                    return InputMapping.KEY_GAMEPAD_DPAD_LEFT;
                }
            }
            if (gs.DPad.Right == ButtonState.Pressed)
            {
                if (pgs.DPad.Right == ButtonState.Released)
                {
                    return InputMapping.KEY_GAMEPAD_DPAD_RIGHT;
                }
            }
            if (gs.DPad.Up == ButtonState.Pressed)
            {
                if (pgs.DPad.Up == ButtonState.Released)
                {
                    return InputMapping.KEY_GAMEPAD_DPAD_UP;
                }
            }
            if (gs.DPad.Down == ButtonState.Pressed)
            {
                if (pgs.DPad.Down == ButtonState.Released)
                {
                    return InputMapping.KEY_GAMEPAD_DPAD_DOWN;
                }
            }

            bool leftClick, rightClick, middleClick, xButton1Click, xButton2Click, scrollUp, scrollDown;
            // Mouse input here comes from MouseMgr.GetInput, not from the ms button fields that
            // Update reads.
            MouseMgr.GetInput(p, out leftClick, out rightClick, out middleClick, out xButton1Click, out xButton2Click, out scrollUp, out scrollDown);
            if (leftClick)
            {
                return MouseMgr.INPUT_MOUSE_LEFT;
            }
            if (rightClick)
            {
                return MouseMgr.INPUT_MOUSE_RIGHT;
            }
            if (middleClick)
            {
                return MouseMgr.INPUT_MOUSE_MIDDLE;
            }
            if (xButton1Click)
            {
                return MouseMgr.INPUT_MOUSE_X1;
            }
            if (xButton2Click)
            {
                return MouseMgr.INPUT_MOUSE_X2;
            }

            // A key counts as new when it is down now but absent from prevKeyState; the first such
            // key in GetPressedKeys order is returned.
            var keys = ks.GetPressedKeys();
            foreach (var item in keys)
            {
                bool isTrueInput = false;
                var pressedKeys = prevKeyState.GetPressedKeys();
                foreach (var subItem in pressedKeys)
                {
                    if (subItem == item)
                        isTrueInput = true;
                }
                if (!isTrueInput)
                {
                    return (int)item;
                }
            }

            // 0 doubles as the code for no input, the same value the unbound gesture slots hold.
            return 0;
        }

        /// <summary>
        /// Appends the ranged and vibration settings, then one line per mapping in index order in
        /// the form configName=slot0|slot1|slot2. The default ranged mode writes "ranged_mode=0".
        /// </summary>
        internal void WriteConfig(List<string> config)
        {
            config.Add(RANGED_MODE_STRING + "=" + rangedMode);
            config.Add(VIBRATION_STRING + "=" + vibration);
            for (int i = 0; i < InputProfile.TOTAL_KEYS; i++)
            {
                config.Add(inputMapping[i].configName + "=" + inputMapping[i].keys[0] + "|" + inputMapping[i].keys[1] + "|" + inputMapping[i].keys[2]);
            }
        }

        /// <summary>
        /// Handles one name/value pair; a name matching neither setting nor any mapping is ignored.
        /// int.TryParse sets the field to 0 when parsing fails.
        /// </summary>
        internal void ReadConfig(string name, string val)
        {
            switch (name)
            {
                case RANGED_MODE_STRING:int.TryParse(val, out this.rangedMode); break;
                case VIBRATION_STRING: int.TryParse(val, out this.vibration); break;
            }
            // Scans every mapping, so a saved line applies to each entry whose configName matches.
            // Values without '|' never change a binding.
            for (int i = 0; i < InputProfile.TOTAL_KEYS; i++)
            {
                if (inputMapping[i].configName == name && val.Contains("|"))
                {
                    try
                    {
                        var list = val.Split('|');
                        // Two fields fill slots 0 and 1 and clear slot 2 to 0: "32|5" gives slots
                        // 32, 5 and 0, with names from InputMapping.IntKeyToName.
                        if (list.Length == 2)
                        {
                            int a = System.Convert.ToInt32(list[0]);
                            int b = System.Convert.ToInt32(list[1]);
                            inputMapping[i].SetKey(a, InputMapping.IntKeyToName(a), b, InputMapping.IntKeyToName(b), 0, InputMapping.IntKeyToName(0));
                        }
                        else if (list.Length == 3)
                        {
                            int a = System.Convert.ToInt32(list[0]);
                            int b = System.Convert.ToInt32(list[1]);
                            int c = System.Convert.ToInt32(list[2]);
                            inputMapping[i].SetKey(a, InputMapping.IntKeyToName(a), b, InputMapping.IntKeyToName(b), c, InputMapping.IntKeyToName(c));
                        }
                        else
                        {
                            // Any other field count clears all three slots to 0.
                            inputMapping[i].SetKey(0, InputMapping.IntKeyToName(0), 0, InputMapping.IntKeyToName(0), 0, InputMapping.IntKeyToName(0));
                        }
                    }
                    catch (Exception)
                    {
                        // A field that is not a valid int, or that overflows, clears the whole
                        // binding instead of keeping the old or default codes.
                        inputMapping[i].SetKey(0, InputMapping.IntKeyToName(0), 0, InputMapping.IntKeyToName(0), 0, InputMapping.IntKeyToName(0));
                    }
                }
            }
            // Rebuilt on every call, since an up or down binding may have just changed.
            sbKeyScroll = new System.Text.StringBuilder(GetKeyName(KEY_UP, true) + " / " + GetKeyName(KEY_DOWN, true));
        }

        /// <summary>
        /// True only for profile 0, when the most recent input Update saw came from the keyboard or
        /// mouse.
        /// </summary>
        internal bool IsMouseKeyActive()
        {
            if (this.keyMouseEnable && ID == 0)
                return true;
            return false;
        }

        /// <summary>
        /// Chooses which slot's display name to show for an action. Keyboard/mouse names are used
        /// when profile 0 last used keyboard or mouse, or when forceKeyboard is set; gamepad names
        /// are used otherwise. Codes above -6 count as the keyboard/mouse side and codes of -6 or
        /// lower as the gamepad side.
        /// </summary>
        internal System.Text.StringBuilder GetKeyName(int inputIdx, bool forceKeyboard = false)
        {
            if ((keyMouseEnable && ID == 0) || forceKeyboard)
            {
                if (inputIdx == SPECIAL_KEY_SCROLL)
                    return this.sbKeyScroll;
                // Slot 2 wins when mouseEnable is on and its code is between -5 and -1. With the
                // default left binding, slot 2 holds 0, so slot 0 is checked next; its code 65 is
                // above -6, so its name is returned.
                if (this.mouseEnable && inputMapping[inputIdx].keys[2] > -6 && inputMapping[inputIdx].keys[2] < 0)
                    return inputMapping[inputIdx].keyName[2];
                else if (inputMapping[inputIdx].keys[0] > -6)
                    return inputMapping[inputIdx].keyName[0];
                else if (inputMapping[inputIdx].keys[1] > -6)
                    return inputMapping[inputIdx].keyName[1];
            }
            else
            {
                if (inputIdx == SPECIAL_KEY_SCROLL)
                    return this.sbGamepadScroll;
                // The gamepad side takes the first of slots 0 and 1 with a code of -6 or lower;
                // slot 2 is not checked here.
                if (inputMapping[inputIdx].keys[0] <= -6)
                    return inputMapping[inputIdx].keyName[0];
                else if (inputMapping[inputIdx].keys[1] <= -6)
                    return inputMapping[inputIdx].keyName[1];
            }
            // When no slot fits the chosen branch, slot 0's name is the fallback.
            return inputMapping[inputIdx].keyName[0];
        }

        /// <summary>
        /// Looks for another binding already using keyEnter and returns the index of the first
        /// mapping that holds it, or -1 when none does. The slot being edited, given by keyIdx and
        /// mapIdx, is skipped, so re-entering its own code is not a conflict.
        /// </summary>
        internal int CheckConflict(int keyEnter, int keyIdx, int mapIdx)
        {
            // Only mappings 0 to 19 (KEY_LEFT to KEY_LOOK_DOWN) and slots 0 and 1 are searched, so
            // menu actions and slot 2 never report a conflict. With the defaults, entering 65 for
            // KEY_RIGHT slot 0 returns 0, since KEY_LEFT slot 0 holds Keys.A.
            for (int i = 0; i < 20; i++)
            {
                for (int j = 0; j < 2; j++)
                {
                    if (i != keyIdx || j != mapIdx)
                    {
                        if (inputMapping[i].keys[j] == keyEnter)
                        {
                            return i;
                        }
                    }
                }
            }
            return -1;
        }
    }
}
