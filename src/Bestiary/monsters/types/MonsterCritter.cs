/*
 * Describes the critter category: two string fields, IDs 0 and 1, and eleven named flags, 0 to 10.
 * Field and flag names fall back to the base placeholders for other indices. Subtypes are not
 * overridden, so critters report none.
 */
using System.Collections.Generic;

namespace Bestiary.monsters.types
{
    public class MonsterCritter: MonsterCategory
    {
        // Monsterfield values
        public const int FIELD_SND_STEP    = 0;
        public const int FIELD_BOSS_FORM   = 1;

        // Monster flags
        public const int FLAG_CAN_PET      = 0;
        public const int FLAG_FLIES_AWAY   = 1;
        public const int FLAG_WRETCH       = 2;
        public const int FLAG_TALKING_TREE = 3;
        public const int FLAG_HAZEBURNT    = 4;
        public const int FLAG_DIVINE_TREE  = 5;
        public const int FLAG_WATCHER      = 6;
        public const int FLAG_HOVER        = 7;
        public const int FLAG_NO_TURN      = 8;
        public const int FLAG_AMBIENT      = 9;
        public const int FLAG_CANDELABRA   = 10;
        public const int TOTAL_FLAGS       = 11;

        public override List<MonsterField> CreateFields()
        {
            // The template order matches ID order, so Read's sort leaves it unchanged. Both fields
            // start with null strData.
            return new List<MonsterField>{
                new MonsterField(FIELD_SND_STEP, MonsterField.DATA_TYPE_STRING),
                new MonsterField(FIELD_BOSS_FORM, MonsterField.DATA_TYPE_STRING)
            };
        }

        public override string GetFieldName(int idx)
        {
            switch (idx)
            {
                case FIELD_SND_STEP: return "Snd Step";
                case FIELD_BOSS_FORM: return "Boss Form";
                default: return base.GetFieldName(idx);
            }
        }

        public override int GetFlagCount()
        {
            // TOTAL_FLAGS is one past the last flag, so the count covers flags 0 to 10.
            return TOTAL_FLAGS;
        }

        public override string GetFlagName(int idx)
        {
            switch (idx)
            {
                case FLAG_CAN_PET: return "Can Pet";
                case FLAG_FLIES_AWAY: return "Flies Away";
                case FLAG_WRETCH: return "Wretch";
                case FLAG_TALKING_TREE: return "Talking Tree";
                case FLAG_HAZEBURNT: return "Hazeburnt";
                case FLAG_DIVINE_TREE: return "Divine Tree";
                case FLAG_WATCHER: return "Watcher";
                case FLAG_HOVER: return "Hover";
                case FLAG_NO_TURN: return "No Turn";
                case FLAG_AMBIENT: return "Ambient";
                case FLAG_CANDELABRA: return "Candelabra";
                default: return base.GetFlagName(idx);
            }
        }
    }
}
