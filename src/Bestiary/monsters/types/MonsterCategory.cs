/*
 * Numbers and names the eight monster categories, and gives the base behaviour for a category: no
 * fields, no flags, no subtypes and placeholder names. Subclasses override CreateFields and the
 * name and count methods for their own category.
 */
using System;
using System.Collections.Generic;

namespace Bestiary.monsters.types
{
    /// <summary>
    /// Monster category defines a type of monster  This has the monsterfields that
    /// you can tweak in the monster editor.    
    /// </summary>
    public class MonsterCategory
    {
        public const int TYPE_NPC        = 0;
        public const int TYPE_MONSTER    = 1;
        public const int TYPE_CHEST      = 2;
        public const int TYPE_SWITCH     = 3;
        public const int TYPE_TRAP       = 4;
        public const int TYPE_HARVEST    = 5;
        public const int TYPE_CRITTER    = 6;
        public const int TYPE_TRAVEL     = 7;
        public const int TOTAL_TYPES     = 8;

        /// <summary>
        /// Unknown values, including TOTAL_TYPES itself, return "Undefined Type".
        /// </summary>
        public static string GetTypeName(int type)
        {
            switch(type)
            {
                case TYPE_TRAVEL: return "Travel";
                case TYPE_NPC: return "NPC";
                case TYPE_MONSTER: return "Monster";
                case TYPE_CHEST: return "Chest";
                case TYPE_SWITCH: return "Switch";
                case TYPE_TRAP: return "Trap";
                case TYPE_HARVEST: return "Harvest";
                case TYPE_CRITTER: return "Critter";
            }

            return "Undefined Type";
        }

        /// <summary>
        /// The base returns a new empty list on each call. MonsterDef assigns the result directly
        /// as a definition's field list, so each definition gets its own list.
        /// </summary>
        public virtual List<MonsterField> CreateFields() 
        {
            return new List<MonsterField>();
        }
        
        /// <summary>
        /// GetFieldName returns a the name of a particular field by Integer index
        /// </summary>
        /// <param name="idx"></param>
        /// <returns></returns>
        public virtual string GetFieldName(int idx)
        {


            return "Undefined Field";
        }

        public virtual string GetFlagName(int idx)
        {
            return "Undefined Flag";
        }

        /// <summary>
        /// Categories that do not override this report no flags; the subtype count below works the
        /// same way.
        /// </summary>
        public virtual int GetFlagCount()
        {
            return 0;
        }

        public virtual string GetSubtypeName(int idx)
        {
            return "Undefined Subtype";
        }

        public virtual int GetSubtypeCount()
        {
            return 0;
        }

    }
}
