/*
 * Defines the switch category's layout: one field, the required mage kills at index 0, and eight
 * flags from 0 to 7 with a name for each.
 */
using System;
using System.Collections.Generic;

namespace Bestiary.monsters.types
{
    // Data fields.
    //

    public class MonsterSwitch : MonsterCategory
    {
        public const int FIELD_REQUIRED_MAGE_KILLS = 0;

        // Set Flags.
        //
        public const int FLAG_CHECKPOINT = 0;
        public const int FLAG_GIVE_ITEM = 1;
        public const int FLAG_STONE_CIRCLE = 2;
        public const int FLAG_FIRE_DOOR = 3;
        public const int FLAG_SKY_DOOR = 4;
        public const int FLAG_ARENA_CHECK = 5;
        public const int FLAG_MAIN_CHECK = 6;
        public const int FLAG_ARENA_CHECK_RETURN = 7;
        /// <summary>
        /// One past the highest flag, 7. GetFlagCount returns it, and every index below it has a
        /// case in GetFlagName, so only out-of-range indices use the base name.
        /// </summary>
        public const int TOTAL_FLAGS = 8;

        public override List<MonsterField> CreateFields()
        {
            return new List<MonsterField>()
            {
                new MonsterField(FIELD_REQUIRED_MAGE_KILLS, 2),
            };
        }

        /// <summary>
        /// Unlike MonsterMonster, MonsterNPC and MonsterTrap, any index other than 0 gets the fixed
        /// text "Undefined Field" here and never reaches the base class.
        /// </summary>
        public override string GetFieldName(int idx)
        {
            if ( idx == FIELD_REQUIRED_MAGE_KILLS )
                return "Req Mage Kills";

            return "Undefined Field";
        }

        public override int GetFlagCount()
        {
            return TOTAL_FLAGS;
        }

        public override string GetFlagName(int idx)
        {
            switch (idx) {
                case FLAG_ARENA_CHECK_RETURN: return "Arena Check Return";
                case FLAG_MAIN_CHECK: return "Main Check";
                case FLAG_FIRE_DOOR: return "Fire Door";
                case FLAG_SKY_DOOR: return "Sky Door";
                case FLAG_STONE_CIRCLE: return "Stone Circle";
                case FLAG_CHECKPOINT: return "Checkpoint";
                case FLAG_GIVE_ITEM: return "Give Item";
                case FLAG_ARENA_CHECK: return "Arena Check";
                default:
                    return base.GetFlagName(idx);
            }
        }
    }
}
