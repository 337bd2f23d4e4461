/*
 * Keeps a static catalog of monster definitions read from a binary stream, plus a name-to-position
 * lookup and a fixed table of category objects. Read(BinaryReader) refills both the list and the
 * lookup together, and Write emits the same layout: a count, then each definition. The path
 * overload also repopulates the game session's hazeburnt monsters, so the session must already
 * exist when it runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using Microsoft.Xna.Framework;

using ProjectMage.loader;
using Common;
using Bestiary.monsters.types;

namespace Bestiary.monsters
{
    public class MonsterCatalog
    {

        /// <summary>
        /// Filled by Read in stream order; position in this list is the index indexLookup returns.
        /// </summary>
        public static List<MonsterDef> monsterDef;
        public static Dictionary<String, int> indexLookup;
        public static MonsterCategory[] category;

        /// <summary>
        /// The mage kills a checkpoint switch requires (MonsterSwitch field).
        /// </summary>
        public const int FIELD_POINT_MAGE_KILLS = MonsterSwitch.FIELD_REQUIRED_MAGE_KILLS;

        public static void Init()
        {
            // Slot 2 holds a plain MonsterCategory rather than a subclass.
            category = new MonsterCategory[8];
            category[0] = new MonsterNPC();
            category[1] = new MonsterMonster();
            category[2] = new MonsterCategory();
            category[3] = new MonsterSwitch();
            category[4] = new MonsterTrap();
            category[5] = new MonsterHarvest();
            category[6] = new MonsterCritter();
            category[7] = new MonsterTravel();
        }

        public static void Write(BinaryWriter writer)
        {
            writer.Write(monsterDef.Count);
            foreach (MonsterDef md in monsterDef)
            {
                md.Write(writer);
            }
        }


        public static void Read(String path)
        {
            BinaryReader reader = Loader.GetReader(path);
            Read(reader);
            reader.Close();

            // Runs after the reader is closed, so it sees the freshly loaded definitions.
            ProjectMage.gamestate.GameSessionMgr.gameSession.hazeburntMgr.PopulateHazeburntMonsters();
        }

        /// <summary>
        /// Returns -1 for unknown names; needs Read to have created indexLookup first.
        /// </summary>
        internal static int GetMonsterIdx(string monster)
        {
            int ret;
            if (indexLookup.TryGetValue(monster, out ret))
            {
                return ret;
            }
            return -1;
        }

        public static void Read(BinaryReader reader)
        {
            int count = reader.ReadInt32();
            // The first load allocates both collections at the stream's count; later loads clear
            // and reuse them.
            if (monsterDef == null)
            {
                monsterDef = new List<MonsterDef>(count);
                indexLookup = new Dictionary<string, int>(count);
            }
            else
            {
                monsterDef.Clear();
                indexLookup.Clear();
            }
            for (int i = 0; i < count; i++)
            {
                MonsterDef tmpMD = new MonsterDef();
                tmpMD.Read(reader);
                monsterDef.Add(tmpMD);
                // A repeated name keeps the position of its last occurrence.
                indexLookup[tmpMD.name] = i;
            }
        }
    }
}
