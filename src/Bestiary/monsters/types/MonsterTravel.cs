/*
 * Declares the travel category's two flags, start point at 0 and end point at 1, with their names;
 * it declares no fields of its own.
 */
using System;

namespace Bestiary.monsters.types
{
    // Data fields.
    //

    public class MonsterTravel : MonsterCategory
    {

        // Set Flags.
        //
        public const int FLAG_START_POINT = 0;
        public const int FLAG_END_POINT = 1;
        /// <summary>
        /// GetFlagCount returns this, one past the end-point flag.
        /// </summary>
        public const int TOTAL_FLAGS = 2;


        public override int GetFlagCount()
        {
            return TOTAL_FLAGS;
        }

        public override string GetFlagName(int idx)
        {
            switch (idx) {
                case FLAG_START_POINT: return "Start Point";
                case FLAG_END_POINT: return "End Point";
                default:
                    return base.GetFlagName(idx);
            }
        }
    }
}
