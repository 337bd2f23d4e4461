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
                // The index moves forward before writing, so the eight-slot ring starts filling at
                // slot 1 and the oldest line is overwritten.
                curLine = (curLine + 1) % LINES;
                consoleText[curLine] = new StringBuilder(s);
                // This starts a 15 s on-screen timer, which Update counts down.
                frame = 15f;
            }
        }

        public static void Draw()
        {

        }
        

    }
}
