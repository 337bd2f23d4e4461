/*
 * Holds a single global screen blast. SetBlast stores its location, scale and duration, and
 * vibrates players at half the scale unless the boss splash is active. Update counts the frame
 * down, and GameDraw reads the values.
 */
using Common;
using ProjectMage.particles;

namespace ProjectMage.director
{
    public class BlastMgr
    {
        public static Vector2 loc;
        public static float scale;
        public static float frame, maxFrame;

        public static void Update(float frameTime)
        {
            frame -= frameTime;
        }
        public static void SetBlast(Vector2 blastLoc, float blastScale,float blastFrame)
        {
            BlastMgr.maxFrame = BlastMgr.frame = blastFrame;
            BlastMgr.scale = blastScale;
            BlastMgr.loc = blastLoc;

            if (!ProjectMage.gamestate.GameSessionMgr.gameSession.bossSplash.active)
            {
                ProjectMage.player.PlayerMgr.SetVibration(BlastMgr.loc, BlastMgr.scale * 0.5f);
            }
        }
    }
}
