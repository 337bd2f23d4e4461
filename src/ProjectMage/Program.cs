using System;

namespace ProjectMage
{
#if WINDOWS || XBOX
    public static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            using (Game1 game = new Game1(args))
            {
                game.Run();
            }
        }
    }
#endif
}
