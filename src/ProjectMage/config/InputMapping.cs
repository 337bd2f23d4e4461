/*
 * Represents one named input action bound to up to three keys, each held as an integer code where
 * non-negative values are keyboard key codes and negative values stand for mouse buttons and
 * gamepad inputs. The constructor builds a config key name from a player index and an identifier,
 * then fills all three slots through SetKey, which keeps the parallel keys and keyName arrays in
 * step by turning each code into display text with IntKeyToName. The single-slot SetKey overload
 * rebinds one slot later; pressed, prevPressed and pressedVal are public state for other code to
 * update.
 */
using Common;
using System;
using System.Text;

namespace ProjectMage.config
{
    public class InputMapping
    {
        /// <summary>
        /// To disable a key, set it to KEY_NONE
        /// </summary>
        public string configName;
        /// <summary>
        /// Three binding slots, matched by index to the display strings in keyName.
        /// </summary>
        public int[] keys;
        public bool pressed;
        public bool prevPressed;
        public float pressedVal;
        public StringBuilder[] keyName;

        /// <summary>
        /// Zero lies in the non-negative range, so IntKeyToName formats it as a keyboard key rather
        /// than as a special case.
        /// </summary>
        public const int KEY_NONE = 0;
        /// <summary>
        /// Mouse and gamepad codes are negative so they never overlap keyboard key codes: -1 to -5
        /// are mouse buttons and -6 to -29 are gamepad inputs.
        /// </summary>
        public const int KEY_LEFT_MOUSE = -2;
        public const int KEY_RIGHT_MOUSE = -1;
        public const int KEY_MIDDLE_MOUSE = -3;
        public const int KEY_MOUSE_X1 = -4;
        public const int KEY_MOUSE_X2 = -5;
        public const int KEY_GAMEPAD_L_ANALOG_LEFT = -6;
        public const int KEY_GAMEPAD_L_ANALOG_RIGHT = -7;
        public const int KEY_GAMEPAD_L_ANALOG_UP = -8;
        public const int KEY_GAMEPAD_L_ANALOG_DOWN = -9;
        public const int KEY_GAMEPAD_DPAD_LEFT = -10;
        public const int KEY_GAMEPAD_DPAD_RIGHT = -11;
        public const int KEY_GAMEPAD_DPAD_UP = -12;
        public const int KEY_GAMEPAD_DPAD_DOWN = -13;
        public const int KEY_GAMEPAD_BUTTON_A = -14;
        public const int KEY_GAMEPAD_BUTTON_B = -15;
        public const int KEY_GAMEPAD_BUTTON_X = -16;
        public const int KEY_GAMEPAD_BUTTON_Y = -17;
        public const int KEY_GAMEPAD_BUTTON_R1 = -18;
        public const int KEY_GAMEPAD_BUTTON_R2 = -19;
        public const int KEY_GAMEPAD_BUTTON_L1 = -20;
        public const int KEY_GAMEPAD_BUTTON_L2 = -21;
        public const int KEY_GAMEPAD_BUTTON_START = -22;
        public const int KEY_GAMEPAD_BUTTON_SELECT = -23;
        public const int KEY_GAMEPAD_R_ANALOG_LEFT = -24;
        public const int KEY_GAMEPAD_R_ANALOG_RIGHT = -25;
        public const int KEY_GAMEPAD_R_ANALOG_UP = -26;
        public const int KEY_GAMEPAD_R_ANALOG_DOWN = -27;
        public const int KEY_GAMEPAD_BUTTON_L3 = -28;
        public const int KEY_GAMEPAD_BUTTON_R3 = -29;

        private void SetConfigName(int idx, string idName)
        {
            // For example, idx 1 and idName "jump" give "key_p1_jump".
            configName = "key_p" + idx + "_" + idName;
        }

        public InputMapping(int idx, string idName, int button1, int button2, int button3)
        {
            // SetKey creates the keys and keyName arrays here, so the single-slot SetKey overload
            // only works on an instance built by this constructor.
            this.SetConfigName(idx, idName);
            this.SetKey(button1, IntKeyToName(button1), button2, IntKeyToName(button2), button3, IntKeyToName(button3));
        }

        /// <summary>
        /// Non-negative codes become the Keys enum name wrapped in two marker characters; negative
        /// codes are looked up in the switch below.
        /// </summary>
        public static string IntKeyToName(int keys)
        {
            string correctConsole;
            if (keys >= 0)
            {
                try
                {
                    // Casting an int to an enum does not check the value, so a code with no named
                    // Keys member still prints, as its decimal digits between the markers.
                    Keys input = (Keys)keys;
                    correctConsole = "˚" + input + "˙";
                }
                catch (Exception)
                {
                    correctConsole = "Err";
                }
            }
            else
            {
                // Mouse codes return a readable name wrapped in the same markers as keyboard keys,
                // while each gamepad code returns one special character with no markers.
                switch (keys)
                {
                    case KEY_LEFT_MOUSE:
                        return "˚Left Mouse˙";
                    case KEY_RIGHT_MOUSE:
                        return "˚Right Mouse˙";
                    case KEY_MIDDLE_MOUSE:
                        return "˚Middle Mouse˙";
                    case KEY_MOUSE_X1:
                        return "˚Mouse 4˙";
                    case KEY_MOUSE_X2:
                        return "˚Mouse 5˙";

                    case KEY_GAMEPAD_BUTTON_A:
                        return "ɀ";
                    case KEY_GAMEPAD_BUTTON_B:
                        return "Ɂ";
                    case KEY_GAMEPAD_BUTTON_X:
                        return "Ⱦ";
                    case KEY_GAMEPAD_BUTTON_Y:
                        return "ȿ";

                    case KEY_GAMEPAD_L_ANALOG_LEFT:
                        return "˧";
                    case KEY_GAMEPAD_L_ANALOG_RIGHT:
                        return "˨";
                    case KEY_GAMEPAD_L_ANALOG_UP:
                        return "˥";
                    case KEY_GAMEPAD_L_ANALOG_DOWN:
                        return "˦";

                    case KEY_GAMEPAD_R_ANALOG_LEFT:
                        return "ɉ";
                    case KEY_GAMEPAD_R_ANALOG_RIGHT:
                        return "Ɋ";
                    case KEY_GAMEPAD_R_ANALOG_UP:
                        return "ɇ";
                    case KEY_GAMEPAD_R_ANALOG_DOWN:
                        return "Ɉ";

                    case KEY_GAMEPAD_BUTTON_START:
                        return "Ƀ";
                    case KEY_GAMEPAD_BUTTON_SELECT:
                        return "ɂ";
                    case KEY_GAMEPAD_BUTTON_R3:
                        return "Ʌ";
                    case KEY_GAMEPAD_BUTTON_L3:
                        return "Ʉ";

                    case KEY_GAMEPAD_BUTTON_L2:
                        return "Ⱥ";
                    case KEY_GAMEPAD_BUTTON_R2:
                        return "Ȼ";
                    case KEY_GAMEPAD_BUTTON_L1:
                        return "ȼ";
                    case KEY_GAMEPAD_BUTTON_R1:
                        return "Ƚ";

                    case KEY_GAMEPAD_DPAD_LEFT:
                        return "Ɇ";
                    case KEY_GAMEPAD_DPAD_RIGHT:
                        return "ȷ";
                    case KEY_GAMEPAD_DPAD_UP:
                        return "ȸ";
                    case KEY_GAMEPAD_DPAD_DOWN:
                        return "ȹ";
                    // Reached by negative codes outside the defined range, such as -30.
                    default:
                        return "I am error";
                }
            }
            return correctConsole;
        }

        public void SetKey(int key1, String keyName1, int key2, String keyName2, int key3, String keyName3)
        {
            // Both arrays are replaced outright, so any earlier per-slot changes are discarded.
            this.keys = new int[] { key1, key2, key3 };
            this.keyName = new StringBuilder[] { new StringBuilder(keyName1), new StringBuilder(keyName2), new StringBuilder(keyName3) };
        }

        public void SetKey(int idx, int key)
        {
            // idx must be 0, 1 or 2, since the arrays always hold three slots; the name is rebuilt
            // from the code so the two arrays stay consistent.
            this.keys[idx] = key;
            this.keyName[idx] = new StringBuilder(InputMapping.IntKeyToName(key));
        }
    }
}
