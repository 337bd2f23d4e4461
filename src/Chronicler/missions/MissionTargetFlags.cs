/*
 * Names the mission target flags as integer positions 0 to 35 and maps each one to a display
 * label. The values are consecutive and each is used once, and TOTAL_FLAGS is one past the last,
 * so it fits as a count for per-flag loops or arrays. GetFlagName is the only method. It switches
 * on the value and returns the label, or an empty string for anything outside 0 to 35.
 */
namespace Chronicler.missions
{
    public class MissionTargetFlags
    {
        public const int FLAGS_AGGRESSIVE = 0;
        /// <summary>
        /// The nine spawn positions run in row order over a 3 by 3 compass grid, from northwest to
        /// southeast, so FLAGS_SPAWN_CENTER is 1 + 4 = 5.
        /// </summary>
        public const int FLAGS_SPAWN_NORTHWEST = 1;
        public const int FLAGS_SPAWN_NORTH = 2;
        public const int FLAGS_SPAWN_NORTHEAST = 3;
        public const int FLAGS_SPAWN_WEST = 4;
        public const int FLAGS_SPAWN_CENTER = 5;
        public const int FLAGS_SPAWN_EAST = 6;
        public const int FLAGS_SPAWN_SOUTHWEST = 7;
        public const int FLAGS_SPAWN_SOUTH = 8;
        public const int FLAGS_SPAWN_SOUTHEAST = 9;
        /// <summary>
        /// Lair positions follow the same grid order, each nine above its spawn counterpart; for
        /// example, FLAGS_SPAWN_EAST 6 + 9 = 15 = FLAGS_LAIR_EAST.
        /// </summary>
        public const int FLAGS_LAIR_NORTHWEST = 10;
        public const int FLAGS_LAIR_NORTH = 11;
        public const int FLAGS_LAIR_NORTHEAST = 12;
        public const int FLAGS_LAIR_WEST = 13;
        public const int FLAGS_LAIR_CENTER = 14;
        public const int FLAGS_LAIR_EAST = 15;
        public const int FLAGS_LAIR_SOUTHWEST = 16;
        public const int FLAGS_LAIR_SOUTH = 17;
        public const int FLAGS_LAIR_SOUTHEAST = 18;
        public const int FLAG_MISSION_INVISIBLE = 19;
        public const int FLAG_OPTIONAL = 20;
        public const int FLAGS_AMBUSH_SUMMON = 21;
        public const int FLAGS_AMBUSH_RAGE = 22;
        /// <summary>
        /// Custom path n takes the value n + 20, so path 3 is 23 and path 12 is 32; no constants
        /// exist here for paths 1 and 2.
        /// </summary>
        public const int FLAGS_CUSTOM_PATH_3 = 23;
        public const int FLAGS_CUSTOM_PATH_4 = 24;
        public const int FLAGS_CUSTOM_PATH_5 = 25;
        public const int FLAGS_CUSTOM_PATH_6 = 26;
        public const int FLAGS_CUSTOM_PATH_7 = 27;
        public const int FLAGS_CUSTOM_PATH_8 = 28;
        public const int FLAGS_CUSTOM_PATH_9 = 29;
        public const int FLAGS_CUSTOM_PATH_10 = 30;
        public const int FLAGS_CUSTOM_PATH_11 = 31;
        public const int FLAGS_CUSTOM_PATH_12 = 32;
        /// <summary>
        /// Values 33 to 35 follow the custom paths. A new flag placed after them would take 36,
        /// with TOTAL_FLAGS raised to 37 so it stays one past the highest value.
        /// </summary>
        public const int FLAGS_FLAG_TARGET = 33;
        public const int FLAGS_SUMMONS_EYESEEKER = 34;
        public const int FLAGS_SUMMONS_HEARTSEEKER = 35;
        public const int TOTAL_FLAGS = 36;

        /// <summary>
        /// The cases are not in numeric order, but switch matching is by value, so the order has no
        /// effect. Each defined constant has its own case.
        /// </summary>
        public static string GetFlagName(int idx)
        {
            switch (idx)
            {
                case MissionTargetFlags.FLAGS_SUMMONS_EYESEEKER:
                    return "Summons Eyeseeker";
                case MissionTargetFlags.FLAGS_SUMMONS_HEARTSEEKER:
                    return "Summons Heartseeker";
                case MissionTargetFlags.FLAGS_FLAG_TARGET:
                    return "Flag Target";
                case MissionTargetFlags.FLAGS_CUSTOM_PATH_3:
                    return "Custom Path 3";
                case MissionTargetFlags.FLAGS_CUSTOM_PATH_4:
                    return "Custom Path 4";
                case MissionTargetFlags.FLAGS_CUSTOM_PATH_5:
                    return "Custom Path 5";
                case MissionTargetFlags.FLAGS_CUSTOM_PATH_6:
                    return "Custom Path 6";
                case MissionTargetFlags.FLAGS_CUSTOM_PATH_7:
                    return "Custom Path 7";
                case MissionTargetFlags.FLAGS_CUSTOM_PATH_8:
                    return "Custom Path 8";
                case MissionTargetFlags.FLAGS_CUSTOM_PATH_9:
                    return "Custom Path 9";
                case MissionTargetFlags.FLAGS_CUSTOM_PATH_10:
                    return "Custom Path 10";
                case MissionTargetFlags.FLAGS_CUSTOM_PATH_11:
                    return "Custom Path 11";
                case MissionTargetFlags.FLAGS_CUSTOM_PATH_12:
                    return "Custom Path 12";
                // Labels use title case, and grid positions carry a "Spawn: " or "Lair: " prefix
                // before the compass direction.
                case MissionTargetFlags.FLAG_MISSION_INVISIBLE:
                    return "Mission Invisible";
                case MissionTargetFlags.FLAG_OPTIONAL:
                    return "Optional";
                case MissionTargetFlags.FLAGS_AGGRESSIVE:
                    return "Aggressive";
                case MissionTargetFlags.FLAGS_AMBUSH_SUMMON:
                    return "Ambush Summon";
                case MissionTargetFlags.FLAGS_AMBUSH_RAGE:
                    return "Ambush Rage";
                case MissionTargetFlags.FLAGS_SPAWN_NORTHWEST:
                    return "Spawn: Northwest";
                case MissionTargetFlags.FLAGS_SPAWN_NORTH:
                    return "Spawn: North";
                case MissionTargetFlags.FLAGS_SPAWN_NORTHEAST:
                    return "Spawn: Northeast";
                case MissionTargetFlags.FLAGS_SPAWN_WEST:
                    return "Spawn: West";
                case MissionTargetFlags.FLAGS_SPAWN_CENTER:
                    return "Spawn: Center";
                case MissionTargetFlags.FLAGS_SPAWN_EAST:
                    return "Spawn: East";
                case MissionTargetFlags.FLAGS_SPAWN_SOUTHWEST:
                    return "Spawn: Southwest";
                case MissionTargetFlags.FLAGS_SPAWN_SOUTH:
                    return "Spawn: South";
                case MissionTargetFlags.FLAGS_SPAWN_SOUTHEAST:
                    return "Spawn: Southeast";
                case MissionTargetFlags.FLAGS_LAIR_NORTHWEST:
                    return "Lair: Northwest";
                case MissionTargetFlags.FLAGS_LAIR_NORTH:
                    return "Lair: North";
                case MissionTargetFlags.FLAGS_LAIR_NORTHEAST:
                    return "Lair: Northeast";
                case MissionTargetFlags.FLAGS_LAIR_WEST:
                    return "Lair: West";
                case MissionTargetFlags.FLAGS_LAIR_CENTER:
                    return "Lair: Center";
                case MissionTargetFlags.FLAGS_LAIR_EAST:
                    return "Lair: East";
                case MissionTargetFlags.FLAGS_LAIR_SOUTHWEST:
                    return "Lair: Southwest";
                case MissionTargetFlags.FLAGS_LAIR_SOUTH:
                    return "Lair: South";
                case MissionTargetFlags.FLAGS_LAIR_SOUTHEAST:
                    return "Lair: Southeast";
            }
            // Reached for negative values, for TOTAL_FLAGS itself and for anything larger, so
            // callers get an empty label rather than an exception.
            return "";
        }
    }    
}
