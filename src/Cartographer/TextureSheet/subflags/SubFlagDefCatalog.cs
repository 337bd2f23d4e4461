/*
 * Loads and saves the global list of subflag definitions as a versioned file: version, count, then
 * each definition. The position in flagDefs is the index stored in every XSpriteSubFlag, so this
 * must be read before any sheet data.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.IO;

using Common.io;
using Common;
using ProjectMage.loader;
using Common.gamestate;
using ProjectMage.hud;

namespace Cartographer.TextureSheet.subflags
{
    public class SubFlagDefCatalog
    {
        private const int VERSION = 100;

        /// <summary>
        /// The meta values that attach a weapon to a character cell, front and side.
        /// </summary>
        public const int WEAPON = SubFlagDef.META_ATTACH_WEAP;
        public const int WEAPON_SIDE = SubFlagDef.META_ATTACH_WEAP_SIDE;

        public static string path;
        public static List<SubFlagDef> flagDefs;

        public static void Read(String path)
        {
            // The list is replaced before the version check, so a mismatched version leaves it
            // empty rather than stale.
            flagDefs = new List<SubFlagDef>();
            
            BinaryReader reader = Loader.GetReader(path);
            int version = reader.ReadInt32();
            if (version == VERSION)
            {
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    SubFlagDef tmpSFD = new SubFlagDef();
                    tmpSFD.Read(reader);
                    flagDefs.Add(tmpSFD);
                }

            }
            reader.Close();
            GameConsole.WriteLine("Flag def file read: " + path, true);
        }

        public static void Write(String path)
        {
            // FileMode.Create overwrites an existing file; the version written lets Read accept it
            // back.
            BinaryWriter writer = new BinaryWriter(File.Open(path, FileMode.Create, FileAccess.Write));
            writer.Write(VERSION);
            writer.Write(flagDefs.Count);
            for (int i = 0; i < flagDefs.Count; i++)
            {
                flagDefs[i].Write(writer);
            }
            writer.Close();
            GameConsole.WriteLine("Flag def file written: " + path, true);
        }
    }
}
