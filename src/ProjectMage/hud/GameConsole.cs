/*
 * Echoes each message to standard output and GameLog. Unless showInHud is false, it also stores
 * the message in an eight-slot ring of StringBuilders that Draw reads. WriteLine resets a
 * 15-second countdown that Update lowers by each frame's time. Init creates every slot and zeroes
 * the position and timer.
 */
using System;
using System.Text;
using Common;

namespace ProjectMage.hud
{
    public class GameConsole
    {
        const int LINES = 8;

        static StringBuilder[] consoleText = new StringBuilder[LINES];

        static int curLine = 0;

        static float frame = 0;

        public static void Init()
        {
            for (int i = 0; i < LINES; i++)
            {
                consoleText[i] = new StringBuilder();
            }
            curLine = 0;
            frame = 0;
        }
        
        public static void Update(float frameTime)
        {
            if (frame > 0)
                frame -= frameTime;
        }

        public static void WriteLine(string s, bool showInHud = true)
        {
            System.Console.WriteLine(s);

            Common.gamestate.GameLog.WriteLog(s);

            if (showInHud)
            {
                // Advancing before storing keeps curLine on the newest line, so the slot after it
                // is always the oldest, which Draw depends on.
                curLine = (curLine + 1) % LINES;
                consoleText[curLine] = new StringBuilder(s);
                frame = 15f;
            }
        }

        /// <summary>
        /// With showconsole set, the kept lines are drawn oldest first at the top left until 15 s
        /// after the last one came, fading over the last second.
        /// </summary>
        public static void Draw()
        {
            if (frame <= 0 || config.ConfigMgr.showConsole == 0)
            {
                return;
            }
            float scale = Game1.Instance.GraphicsDevice.Viewport.Height / 1080f;
            float alpha = frame < 1f ? frame : 1f;
            int row = 0;
            // i from 1 to 8 starts just after curLine and ends on curLine itself, giving oldest to
            // newest. Empty or null slots are skipped, and row only counts drawn lines, so there
            // are no gaps.
            for (int i = 1; i <= LINES; i++)
            {
                StringBuilder line = consoleText[(curLine + i) % LINES];
                if (line != null && line.Length > 0)
                {
                    // Lines sit 30 units apart at half text size, and both are scaled by viewport
                    // height over 1080.
                    Seltenix.hud.Text.DrawText(line, new Vector2(50f * scale, (50f + row * 30f) * scale), new Color(1f, 1f, 1f, alpha), 0.5f * scale, 0);
                    row++;
                }
            }
        }
        

    }
}
