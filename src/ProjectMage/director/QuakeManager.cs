/*
 * Sends a quake of strength v at loc to player 0's camera; the short overload passes -1 for both
 * index arguments.
 */
using Common;
using ProjectMage.player;
using ProjectMage.character;
using ProjectMage.missions;

namespace ProjectMage.director
{
    public class QuakeManager
    {
        public static float quake;
        public static void SetQuake(float v, int cIdx, int otherIdx, Vector2 loc)
        {

            PlayerMgr.player[0].camMgr.quake.SetQuake(v, loc);
        }
        public static void SetQuake(float v, Vector2 loc)
        {
            SetQuake(v, -1, -1, loc);
        }
    }
}
