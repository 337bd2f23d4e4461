/*
 * Holds only a timeout tick constant and no other members.
 */
using ProjectMage.config;
using ProjectMage.gamestate;
using ProjectMage.hud;
using ProjectMage.player;

namespace ProjectMage.steam {
    public class SteamServiceMgr {
        public const int TIMEOUT_TICKS = 1000;
    }
}
