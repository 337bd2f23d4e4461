/*
 * Describes a kind of sprite subflag: which optional fields its instances carry (vector, rotation,
 * flip, two indices, options), plus a list of named items. XSpriteSubFlag reads and writes exactly
 * the fields these settings enable. Read and Write use the same order, so a written definition
 * reads back unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.IO;
using Common;

namespace Cartographer.TextureSheet.subflags
{
    public class SubFlagDef
    {

        /// <summary>
        /// Index types. Any value above NONE makes a subflag carry that index; LIST makes
        /// GetDrawSpecial treat index0 as a position in itemList.
        /// </summary>
        public const int INT_DATA_TYPE_NONE = 0;
        public const int INT_DATA_TYPE_INDEX_4 = 1;
        public const int INT_DATA_TYPE_INDEX_8 = 2;
        public const int INT_DATA_TYPE_CELL_REF = 3;
        public const int INT_DATA_TYPE_LIST = 4;

        public static class Types
        {
            /// <summary>
            /// An index into the definition's named item list.
            /// </summary>
            public const int DynamicString = INT_DATA_TYPE_LIST;
        }

        public const int META_NONE = 0;
        public const int META_MAP_TILE = 1;

        public const int META_CLOTH_LINK = 2;
        public const int META_CLOTH_LEFT = 3;
        public const int META_CLOTH_MID = 4;
        public const int META_CLOTH_RIGHT = 5;
        public const int META_DRAW_OVERLAY = 6;
        public const int META_DRAW_IF_SELECTED = 7;

        public const int META_BOB_LINK = 8;
        public const int META_DANGLE_LINK = 9;

        public const int META_TETHER_LINK = 10;
        public const int META_TETHER_2X_BEGIN = 11;
        public const int META_TETHER_2X_END = 12;

        public const int META_SKIRT_LINK = 13;

        public const int META_ATTACH_WEAP = 14;
        public const int META_ATTACH_WEAP_SIDE = 15;

        public const int OPTIONS_NONE = 0;
        public const int OPTIONS_NORMAL_BACK = 1;
        public const int OPTIONS_NORMAL_BACK_PANTS = 2;
        public const int OPTIONS_NORMAL_BACK_PANTS_FRONT = 3;


        public String name;
        /// <summary>
        /// These flags, and indexType above 0 or options above 0, each add one field to every
        /// subflag using this definition.
        /// </summary>
        public bool hasVec;
        public bool hasRotation;
        public bool hasFlip;
        public int indexType0;
        public int indexType1;
        public int meta;
        public int options;
        /// <summary>
        /// Pairs of strings; the first is the key GetDrawSpecial matches. It stays null when the
        /// stream's count is 0 or less.
        /// </summary>
        public List<String[]> itemList;

        public void Read(BinaryReader reader)
        {
            name = reader.ReadString();
            hasVec = reader.ReadBoolean();
            hasRotation = reader.ReadBoolean();
            hasFlip = reader.ReadBoolean();
            indexType0 = reader.ReadInt32();
            indexType1 = reader.ReadInt32();
            meta = reader.ReadInt32();
            options = reader.ReadInt32();
            int count = reader.ReadInt32();
            if (count > 0)
            {
                itemList = new List<String[]>();
                for (int i = 0; i < count; i++)
                {
                    String[] s = new String[2];
                    s[0] = reader.ReadString();
                    s[1] = reader.ReadString();
                    itemList.Add(s);
                }
            }
        }

        public void Write(BinaryWriter writer)
        {
            writer.Write(name);
            writer.Write(hasVec);
            writer.Write(hasRotation);
            writer.Write(hasFlip);
            writer.Write(indexType0);
            writer.Write(indexType1);
            writer.Write(meta);
            writer.Write(options);
            if (itemList != null)
            {
                writer.Write(itemList.Count);
                for (int i = 0; i < itemList.Count; i++)
                {
                    writer.Write(itemList[i][0]);
                    writer.Write(itemList[i][1]);
                }
            }
            else
            {
                // A null list is written as count 0, matching Read's handling of an empty list.
                writer.Write(0);
            }
        }
    }
}
