/*
 * Drives the title and main-menu scene. InitMenu loads the menu map, sets game state 2, and gives
 * slot 0 the menu while closing and deactivating slot 1. InitPressStart does the same and also
 * resets every player's gamepad index to -1. Update then advances three looping phase counters
 * each frame. While the state is still 2, it steers the main player's camera and ScrollManager
 * from those counters and the logo's vertical value.
 */
using System;
using Common;
using ProjectMage.player;
using ProjectMage.loader;
using ProjectMage.character;

namespace ProjectMage.gamestate
{
    public class MenuMgr
    {
        /// <summary>
        /// These are phases in radians, advanced at rates 1, 0.6 and 0.3 per unit of frameTime.
        /// Each wraps by subtracting 2π, so the sine and cosine motion built on it stays
        /// continuous.
        /// </summary>
        public static float frame;
        public static float scrollFrame;
        public static float zoomFrame;
        public static void InitPressStart()
        {
            InitMenu(false);

            for (int i = 0; i < PlayerMgr.player.Length; i++)
            {
                PlayerMgr.player[i].inputProfile.gamepadIdx = -1;
            }

            LogoDraw.logoInFrame = 0f;
        }
        public static void InitMenu(bool mainMenu)
        {
            GameSessionMgr.gameSession.mapMgr.ReadMap("Map/data/menu.zax", true);
            GameState.state = 2;
            GameSessionMgr.gameSession.mainPlayerIdx = 0;

            ProjectMage.player.Player player = ProjectMage.player.PlayerMgr.player[GameSessionMgr.gameSession.mainPlayerIdx];
            player.active = true;
            player.menu.CloseAll();
            player.menu.GetLevelByScreen(5).Activate();

            // Taking 1 minus the main index picks the other of slots 0 and 1; with the main player
            // at 0, this is slot 1.
            ProjectMage.player.Player utilPlayer = ProjectMage.player.PlayerMgr.player[1 - GameSessionMgr.gameSession.mainPlayerIdx];
            utilPlayer.menu.CloseAll();
            utilPlayer.active = false;
        }
        public static void Update(float frameTime)
        {
            LogoDraw.UpdateMenu(frameTime);

            frame += frameTime;
            if (frame > MathHelper.PI * 2f)
            {
                frame -= MathHelper.PI * 2f;
            }

            scrollFrame += frameTime * 0.6f;
            if (scrollFrame > MathHelper.PI * 2f)
            {
                scrollFrame -= MathHelper.PI * 2f;
            }

            zoomFrame += frameTime * 0.3f;
            if (zoomFrame > MathHelper.PI * 2f)
            {
                zoomFrame -= MathHelper.PI * 2f;
            }

            Player player = PlayerMgr.GetMainPlayer();
            if (GameState.state == 2)
            {
                float vert = LogoDraw.GetVert();
                // With vert 0 the camera centres at (1450, 1380), and with vert 1 at (1450, 1180).
                // It then drifts around that point on a 16 by 4 ellipse.
                player.camMgr.scroll = new Vector2(1450f, 1580f + (-200f + vert * -200f)) + new Vector2((float)Math.Cos(scrollFrame), (float)Math.Sin(scrollFrame)) * new Vector2(16f, 4f);
                // Example: vert 1 gives a zoom of -16 ± 0.3, and vert 0 gives -17 ± 0.3.
                player.camMgr.zoom = -16f + (float)Math.Cos(zoomFrame) * 0.3f - (1f - vert);
                ScrollManager.scroll = player.camMgr.scroll;
                ScrollManager.zoom = player.camMgr.zoom;
            }
        }
    }
}
