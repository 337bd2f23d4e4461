/*
 * Describes the harvest category: five loot slots of three fields each, an associated monster
 * field, and three named flags. Slot n (1 to 5) uses ID 3(n-1) for the loot name, the next ID for
 * probability and the one after for count, so slot 3 uses 6, 7 and 8. MonsterDef.Read also sets
 * the element to -1 for this category.
 */
using System;
using System.Collections.Generic;

namespace Bestiary.monsters.types
{
    public class MonsterHarvest: MonsterCategory
    {
        /// <summary>
        /// First monster loot type
        /// </summary>
        public const int FIELD_LOOT_1_TYPE    = 0;
        public const int FIELD_LOOT_1_PROB    = 1;
        public const int FIELD_LOOT_1_COUNT   = 2;

        public const int FIELD_LOOT_2_TYPE    = 3;
        public const int FIELD_LOOT_2_PROB    = 4;
        public const int FIELD_LOOT_2_COUNT   = 5;

        public const int FIELD_LOOT_3_TYPE    = 6;
        public const int FIELD_LOOT_3_PROB    = 7;
        public const int FIELD_LOOT_3_COUNT   = 8;

        public const int FIELD_LOOT_4_TYPE    = 9;
        public const int FIELD_LOOT_4_PROB    = 10;
        public const int FIELD_LOOT_4_COUNT   = 11;

        public const int FIELD_LOOT_5_TYPE    = 12;
        public const int FIELD_LOOT_5_PROB    = 13;
        public const int FIELD_LOOT_5_COUNT   = 14;

        /// <summary>
        /// This ID follows the last slot's 14, giving sixteen fields numbered 0 to 15.
        /// </summary>
        public const int FIELD_ASSOCIATED_MONSTER = 15;
        
        // Monster flags
        public const int FLAG_HAZEBURNT    = 0;
        public const int FLAG_MAGECLUE     = 1;
        public const int FLAG_SIDECLUE     = 2;

        public const int TOTAL_FLAGS       = 3;

        /// <summary>
        /// This operates like the default constructor of a monsterfield
        /// </summary>
        /// <returns></returns>
        public override List<MonsterField> CreateFields()
        {
            // Within each slot the template lists count before probability, which is not ID order.
            // MonsterDef.Read sorts the fields by ID after loading, so loaded lists end up in
            // order 0 to 15. Loot names and the associated monster use string-valued data types,
            // counts are ints and probabilities are floats.
            return new List<MonsterField>{
                new MonsterField( FIELD_LOOT_1_TYPE, MonsterField.DATA_TYPE_LOOT ),
                new MonsterField( FIELD_LOOT_1_COUNT, MonsterField.DATA_TYPE_INT),
                new MonsterField( FIELD_LOOT_1_PROB, MonsterField.DATA_TYPE_FLOAT),

                new MonsterField( FIELD_LOOT_2_TYPE, MonsterField.DATA_TYPE_LOOT ),
                new MonsterField( FIELD_LOOT_2_COUNT, MonsterField.DATA_TYPE_INT),
                new MonsterField( FIELD_LOOT_2_PROB, MonsterField.DATA_TYPE_FLOAT),

                new MonsterField( FIELD_LOOT_3_TYPE, MonsterField.DATA_TYPE_LOOT ),
                new MonsterField( FIELD_LOOT_3_COUNT, MonsterField.DATA_TYPE_INT),
                new MonsterField( FIELD_LOOT_3_PROB, MonsterField.DATA_TYPE_FLOAT),

                new MonsterField( FIELD_LOOT_4_TYPE, MonsterField.DATA_TYPE_LOOT ),
                new MonsterField( FIELD_LOOT_4_COUNT, MonsterField.DATA_TYPE_INT),
                new MonsterField( FIELD_LOOT_4_PROB, MonsterField.DATA_TYPE_FLOAT),

                new MonsterField( FIELD_LOOT_5_TYPE, MonsterField.DATA_TYPE_LOOT ),
                new MonsterField( FIELD_LOOT_5_COUNT, MonsterField.DATA_TYPE_INT),
                new MonsterField( FIELD_LOOT_5_PROB, MonsterField.DATA_TYPE_FLOAT),

                new MonsterField( FIELD_ASSOCIATED_MONSTER, MonsterField.DATA_TYPE_MONSTER ),
            };
        }

        public override int GetFlagCount()
        {
            // Flags 0 to 2 are counted.
            return TOTAL_FLAGS;
        }

        public override string GetFlagName(int idx)
        {
            switch (idx)
            {
                case FLAG_HAZEBURNT: return "Hazeburnt";
                case FLAG_MAGECLUE: return "Mage Clue";
                case FLAG_SIDECLUE: return "Side Clue";

                default: return base.GetFlagName(idx);
            }
        }

        public override string GetFieldName(int idx)
        {
            switch (idx)
            {
                // Every field ID from 0 to 15 has a name; other indices get the base placeholder.
                case FIELD_ASSOCIATED_MONSTER: return "Associated Monster";

                case FIELD_LOOT_1_TYPE: return "Loot 1 Type";
                case FIELD_LOOT_2_TYPE: return "Loot 2 Type";
                case FIELD_LOOT_3_TYPE: return "Loot 3 Type";
                case FIELD_LOOT_4_TYPE: return "Loot 4 Type";
                case FIELD_LOOT_5_TYPE: return "Loot 5 Type";

                case FIELD_LOOT_1_PROB: return "Loot 1 Prob";
                case FIELD_LOOT_2_PROB: return "Loot 2 Prob";
                case FIELD_LOOT_3_PROB: return "Loot 3 Prob";
                case FIELD_LOOT_4_PROB: return "Loot 4 Prob";
                case FIELD_LOOT_5_PROB: return "Loot 5 Prob";            

                case FIELD_LOOT_1_COUNT: return "Loot 1 Count";
                case FIELD_LOOT_2_COUNT: return "Loot 2 Count";
                case FIELD_LOOT_3_COUNT: return "Loot 3 Count";
                case FIELD_LOOT_4_COUNT: return "Loot 4 Count";
                case FIELD_LOOT_5_COUNT: return "Loot 5 Count";

                default: return base.GetFieldName(idx);
            }
        }
    }
}
