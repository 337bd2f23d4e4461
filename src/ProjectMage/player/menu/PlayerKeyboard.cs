/*
 * Turns keyboard input into at most one key per Update. A key queued by OnKey wins and is reported
 * on the next Update; otherwise an arrow key newly pressed this frame is reported, with '#' as its
 * character.
 */
using Common;
using ProjectMage.gamestate;

namespace ProjectMage.player.menu
{
    public class PlayerKeyboard
    {
        public static PlayerKeyboard Instance = new PlayerKeyboard();

        public Common.Keys curKey;
        public char curChar = '\0';
        public bool hasKey = false;

        private Common.Keys[] arrowKeys = new Common.Keys[]{
            Keys.Up,
            Keys.Down,
            Keys.Left,
            Keys.Right
        };
        private bool[] arrowPressed = new bool[4];

        private bool newPress = false;
        private Common.Keys queuedKey;
        private char queuedChar = '\0';

        /// <summary>
        /// hasKey is cleared on every call, so each key is reported for one Update only. If several
        /// arrows go down together, the last one in Up, Down, Left, Right order is kept.
        /// </summary>
        public void Update()
        {
            hasKey = false;
            if (newPress)
            {
                hasKey = true;
                curKey = queuedKey;
                curChar = queuedChar;
                newPress = false;
            }
            else
            {
                Common.KeyboardState ks = GlobalInputMgr.GetKeyboardState();
                for (int i = 0; i < arrowKeys.Length; i++)
                {
                    if (ks.IsKeyDown(arrowKeys[i]))
                    {
                        // An arrow fires only on the frame it goes down; arrowPressed stays true
                        // until the key is released.
                        if (!arrowPressed[i])
                        {
                            arrowPressed[i] = true;
                            curKey = arrowKeys[i];
                            curChar = '#';
                            hasKey = true;
                        }
                    }
                    else
                    {
                        arrowPressed[i] = false;
                    }
                }
            }
        }

        /// <summary>
        /// Only the last key queued before the next Update is kept; earlier ones are overwritten.
        /// </summary>
        public void OnKey(Keys key, char c)
        {
            newPress = true;
            queuedKey = key;
            queuedChar = c;
        }
    }
}
