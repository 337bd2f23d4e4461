/*
 * A rectangular trigger zone with a type code and an ID, built by MapTriggers.AddTrigger, which
 * uses the zone's position in the trigger list as the ID.
 */
using Common;

namespace ProjectMage.map.triggers
{
    public class MapTrigger
    {
        public Rectangle rect;
        public int type;
        public int ID;

        /// <summary>
        /// Codes 0–10 come from the named map trigger items, and the TYPE_ names below reuse the
        /// same values.
        /// </summary>
        public const int TRIGGER_CHEST = 0;
        public const int TRIGGER_RUNES = 1;
        public const int TRIGGER_DOOR = 2;
        public const int TRIGGER_SECRET_DOOR = 3;
        public const int TRIGGER_PORTAL = 4;
        public const int TRIGGER_LEV_UP = 5;
        public const int TRIGGER_CRAFTING = 6;
        public const int TRIGGER_UPGRADES = 7;
        public const int TRIGGER_ENHANCE = 8;
        public const int TRIGGER_EVIL_RUNES = 9;
        public const int TRIGGER_COOP_RUNES = 10;


        /// <summary>
        /// Tutorial zones use codes 11 to 17.
        /// </summary>
        public const int TRIGGER_TUT_LEDGE_CLIMB = 11;
        public const int TRIGGER_TUT_WALL_JUMP = 12;
        public const int TRIGGER_TUT_LEDGE_DROP = 13;
        public const int TRIGGER_TUT_LEDGE_UP = 14;
        public const int TRIGGER_TUT_ATTACK = 15;
        public const int TRIGGER_TUT_RANGED = 16;
        public const int TRIGGER_TUT_SPRINT = 17;

        /// <summary>
        /// The interaction names the prompts use for the trigger zones: the portal is the mission
        /// location, the rune zones open the arena (evil runes), the mission runes and the carved
        /// messages (co-op runes).
        /// </summary>
        public const int TYPE_STOCKPILE = TRIGGER_CHEST;
        /// <summary>
        /// The aliases share values with the trigger codes, so comparing against TYPE_MISSION is
        /// the same test as TRIGGER_PORTAL; the door, secret door and tutorial codes have no alias.
        /// </summary>
        public const int TYPE_SIDECHOICE = TRIGGER_RUNES;
        public const int TYPE_MISSION = TRIGGER_PORTAL;
        public const int TYPE_IDOL = TRIGGER_LEV_UP;
        public const int TYPE_CRAFTING = TRIGGER_CRAFTING;
        public const int TYPE_UPGRADE = TRIGGER_UPGRADES;
        public const int TYPE_STORAGECHEST = TRIGGER_ENHANCE;
        public const int TYPE_ARENA = TRIGGER_EVIL_RUNES;
        public const int TYPE_WORDCARVE = TRIGGER_COOP_RUNES;

        /// <summary>
        /// rect is in world units, taken from the segment's visible rectangle.
        /// </summary>
        public MapTrigger(int ID, int type, Rectangle rect)
        {
            this.ID = ID;
            this.type = type;
            this.rect = rect;
        }
    }
}
