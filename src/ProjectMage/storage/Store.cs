/*
 * Declares an empty Store class with no members.
 */
using Common;

using ProjectMage.gamestate;
using ProjectMage.player;
using ProjectMage.player.save;
using ProjectMage.texturesheet;
using ProjectMage.hud;

namespace ProjectMage.storage {
    public class Store {
    }	
}
