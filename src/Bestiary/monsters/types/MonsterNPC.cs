/*
 * Defines the NPC category's data layout: 13 field indices, 0 to 12, covering four equipment
 * slots, the cosmetic choices and a boss form, plus three flags, each with its display name.
 * CreateFields lists the fields in index order, and both name lookups have a case for every
 * declared index, so the base class names only indices outside those ranges.
 */
using System;
using System.Collections.Generic;

namespace Bestiary.monsters.types
{
    // Data fields.
    //

    public class MonsterNPC : MonsterCategory
    {
        public const int FIELD_ARMOR = 0;
        public const int FIELD_HELM = 1;
        public const int FIELD_BOOTS = 2;
        public const int FIELD_GLOVES = 3;
        /// <summary>
        /// The cosmetic fields take 4 to 11; in CreateFields sex, ancestry, eye color, hair and
        /// beard each get their own second argument (6, 7, 8, 9 and 11), while hair, beard and
        /// eyebrow color share 10.
        /// </summary>
        public const int FIELD_COSMETIC_SEX = 4;
        public const int FIELD_COSMETIC_ANCESTRY = 5;
        public const int FIELD_COSMETIC_EYE_COLOR = 6;
        public const int FIELD_COSMETIC_HAIR = 7;
        public const int FIELD_COSMETIC_HAIR_COLOR = 8;
        public const int FIELD_COSMETIC_BEARD = 9;
        public const int FIELD_COSMETIC_BEARD_COLOR = 10;
        public const int FIELD_COSMETIC_EYEBROW_COLOR = 11;

        /// <summary>
        /// FIELD_BOSS_FORM is created with 12, the same second argument that MonsterMonster uses
        /// for its summoner and linked-monster fields.
        /// </summary>
        public const int FIELD_BOSS_FORM = 12;

        // Set Flags.
        //
        public const int FLAG_INTRO_GUARD = 0;
        /// <summary>
        /// This flag is 1 here but FLAG_HAZEBURNT is 30 in MonsterMonster, so flag numbers must be
        /// read against the category they belong to.
        /// </summary>
        public const int FLAG_HAZEBURNT = 1;

        public const int FLAG_NOTURN = 2;
        /// <summary>
        /// Stays one past the highest flag, 2, and is what GetFlagCount returns.
        /// </summary>
        public const int TOTAL_FLAGS = 3;
        public override List<MonsterField> CreateFields()
        {
            return new List<MonsterField>()
            {
                new MonsterField(FIELD_ARMOR, 4),
                new MonsterField(FIELD_HELM, 4),
                new MonsterField(FIELD_BOOTS, 4),
                new MonsterField(FIELD_GLOVES, 4),
                new MonsterField(FIELD_COSMETIC_SEX, 6),
                new MonsterField(FIELD_COSMETIC_ANCESTRY, 7),
                new MonsterField(FIELD_COSMETIC_EYE_COLOR, 8),
                new MonsterField(FIELD_COSMETIC_HAIR, 9),
                new MonsterField(FIELD_COSMETIC_HAIR_COLOR, 10),
                new MonsterField(FIELD_COSMETIC_BEARD, 11),
                new MonsterField(FIELD_COSMETIC_BEARD_COLOR, 10),
                new MonsterField(FIELD_COSMETIC_EYEBROW_COLOR, 10),
                new MonsterField(FIELD_BOSS_FORM, 12)
            };
        }

        public override int GetFlagCount()
        {
            return TOTAL_FLAGS;
        }

        public override string GetFlagName(int idx)
        {
            switch (idx) {
                case FLAG_HAZEBURNT: return "Hazeburnt";
                case FLAG_INTRO_GUARD: return "Intro Guard";
                case FLAG_NOTURN: return "No Turn";
                default:
                    return base.GetFlagName(idx);
            }
        }

        public override string GetFieldName(int idx)
        {
            switch (idx) {
                case FIELD_BOSS_FORM: return "Boss Form";
                case FIELD_ARMOR: return "Armor";
                case FIELD_HELM: return "Helm";
                case FIELD_BOOTS: return "Boots";
                case FIELD_GLOVES: return "Gloves";
                case FIELD_COSMETIC_SEX: return "Sex";
                case FIELD_COSMETIC_ANCESTRY: return "Ancestry";
                case FIELD_COSMETIC_EYE_COLOR: return "Eye Color";
                case FIELD_COSMETIC_HAIR: return "Hair";
                case FIELD_COSMETIC_HAIR_COLOR: return "Hair Color";
                case FIELD_COSMETIC_BEARD: return "Beard";
                case FIELD_COSMETIC_BEARD_COLOR: return "Beard Color";
                case FIELD_COSMETIC_EYEBROW_COLOR: return "Eyebrow Color";
                default:
                    return base.GetFieldName(idx);
            }
        }
    }
}
