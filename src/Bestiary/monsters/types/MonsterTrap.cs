/*
 * Defines the trap category's layout: two fields and seven flags with display names. CreateFields
 * builds both fields with the second argument 0, and each name lookup falls back to the base class
 * only for undeclared indices.
 */
using System;
using System.Collections.Generic;

namespace Bestiary.monsters.types
{
    // Data fields.
    //

    public class MonsterTrap : MonsterCategory
    {
        /// <summary>
        /// The numbers are local to this category: attack power is 0 and poise atk 1 here, but 1
        /// and 41 in MonsterMonster.
        /// </summary>
        public const int FIELD_ATTACK_POWER = 0;
        public const int FIELD_POISE_ATK = 1;

        // Set Flags.
        //
        public const int FLAG_TRIPWIRE = 0;
        public const int FLAG_FIXED_POS = 1;
        public const int FLAG_FUNGAL = 2;
        public const int FLAG_MECHANO = 3;
        /// <summary>
        /// FLAG_STONE_CIRCLE is 4 here and 2 in MonsterSwitch.
        /// </summary>
        public const int FLAG_STONE_CIRCLE = 4;
        public const int FLAG_FRIENDLY_TO_MONSTERS = 5;
        public const int FLAG_MASK_LASERS = 6;
        /// <summary>
        /// One past the highest flag, 6, returned by GetFlagCount.
        /// </summary>
        public const int TOTAL_FLAGS = 7;

        public override List<MonsterField> CreateFields()
        {
            return new List<MonsterField>()
            {
                new MonsterField(FIELD_ATTACK_POWER, 0),
                new MonsterField(FIELD_POISE_ATK, 0),
            };
        }

        public override int GetFlagCount()
        {
            return TOTAL_FLAGS;
        }

        public override string GetFlagName(int idx)
        {
            switch (idx) {
                case FLAG_MASK_LASERS: return "Mask Lasers";
                case FLAG_FRIENDLY_TO_MONSTERS: return "Friendly to Monsters";
                case FLAG_STONE_CIRCLE: return "Stone Circle";
                case FLAG_MECHANO: return "Mechano";
                case FLAG_FUNGAL: return "Fungal";
                case FLAG_TRIPWIRE: return "Tripwire";
                case FLAG_FIXED_POS: return "Fixed Pos";
                default:
                    return base.GetFlagName(idx);
            }
        }

        public override string GetFieldName(int idx)
        {
            switch (idx) {
                case FIELD_ATTACK_POWER: return "Attack Power";
                case FIELD_POISE_ATK: return "Poise Atk";
                default:
                    return base.GetFieldName(idx);
            }
        }
    }
}
