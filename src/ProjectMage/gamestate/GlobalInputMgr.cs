/*
 * Polls the keyboard and four gamepads once per Update and keeps the states for the rest of the
 * frame. The keyboard state and gamepad 0 are passed by reference to the input recorder. Keyboard
 * reads go through a config switch that can blank them.
 */
using Common;
using ProjectMage.config;

namespace ProjectMage.gamestate
{
    public class GlobalInputMgr
    {
        public static GamePadState[] gps = new GamePadState[4];

        public static KeyboardState ks;

        public static void Update() {
            ks = Keyboard.GetState();
            GameInputRecorder.UpdateKeys(ref ks);
            for (int i = 0; i < gps.Length; i++) {
                gps[i] = GamePad.GetState(i, GamePadDeadZone.Circular);
            }
            GameInputRecorder.UpdateGamePad(ref gps[0]);
        }

        internal static KeyboardState GetKeyboardState() {
            if (ConfigMgr.disableInput == 1 || ConfigMgr.disableInput == 2) {
                // Input disable modes 1 and 2 return an empty state, so no key reads as pressed;
                // gamepad reads are not affected.
                return new KeyboardState();
            }
            return ks;
        }

        internal static bool GetKeyboardEnter()
        {
            KeyboardState ks = GetKeyboardState();
            return (ks.IsKeyDown(Keys.Enter) || ks.IsKeyDown(Keys.Space));
        }

        internal static int GetKeyPressedCount() {
            return GetKeyboardState().GetPressedKeys().Length;
        }

        internal static GamePadState GetGamePadState(int i) {
            return gps[i];
        }
    }
}
