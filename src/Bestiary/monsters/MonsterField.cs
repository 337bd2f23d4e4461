/*
 * Stores one editable value of a monster definition: an ID, a data type, and the value in
 * whichever of strData, fData or iData that type uses. Write and Read serialize the ID, the type
 * and then a single payload chosen by the type. The payload is a float for type 0, a string for
 * types 1, 3, 4 and 12, an int for types 2, 5 to 11 and 13, and nothing for any other type. The
 * two switches must therefore be changed together.
 */
using System;
using System.IO;


namespace Bestiary.monsters
{
    /// <summary>
    /// Specific field for a monster in a monster def
    /// </summary>
    public class MonsterField
    {
        /// <summary>
        /// ID of the monster field.
        /// </summary>
        public int ID;        

        /// <summary>
        /// Type of data
        /// </summary>
        public int dataType;
        public const int DATA_TYPE_FLOAT = 0;
        public const int DATA_TYPE_STRING = 1;
        public const int DATA_TYPE_INT = 2;
        public const int DATA_TYPE_ANIMATION = 3;
        public const int DATA_TYPE_LOOT = 4;
        public const int DATA_TYPE_AI = 5;
        public const int DATA_TYPE_COSMETIC_SEX = 6;
        public const int DATA_TYPE_COSMETIC_ANCESTRY = 7;
        public const int DATA_TYPE_COSMETIC_EYE_COLOR = 8;
        public const int DATA_TYPE_COSMETIC_HAIR = 9;
        public const int DATA_TYPE_COSMETIC_HAIR_COLOR = 10;
        public const int DATA_TYPE_COSMETIC_BEARD = 11;
        public const int DATA_TYPE_MONSTER = 12;
        public const int DATA_TYPE_AREA = 13;

        /// <summary>
        /// String data
        /// </summary>
        public string strData;

        /// <summary>
        /// Float data
        /// </summary>
        public float fData;

        /// <summary>
        /// Int data
        /// </summary>
        public int iData;

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="ID"></param>
        /// <param name="dataType"></param>
        public MonsterField(int ID, int dataType)
        {
            // All three value slots keep their defaults here: strData is null, and fData and iData
            // are 0.
            this.ID = ID;
            this.dataType = dataType;
        }

        /// <summary>
        /// Copies every member. Strings are immutable, so the copy shares nothing that can change.
        /// </summary>
        public MonsterField(MonsterField copyField)
        {
            this.ID = copyField.ID;
            this.dataType = copyField.dataType;

            this.strData = copyField.strData;
            this.fData = copyField.fData;
            this.iData = copyField.iData;
        }

        public MonsterField(BinaryReader reader)
        {            
         // Constructing from a reader consumes exactly one stored field.
         Read(reader);
        }

        public void Write(BinaryWriter writer)
        {
            // The case numbers equal the DATA_TYPE_ constants. A null string is written as "", so
            // it reads back as an empty string, not null.
            writer.Write(ID);
            writer.Write(dataType);
            switch (dataType)
            {
                // An unknown data type writes no payload, matching Read, which reads none for it.
                default:
                    break;
                case 0:
                    writer.Write(fData);
                    break;
                case 1:
                    writer.Write((strData != null) ? strData : "");
                    break;
                case 2:
                    writer.Write(iData);
                    break;                
                case 3:
                    writer.Write((strData != null) ? strData : "");
                    break;
                case 4:
                    writer.Write((strData != null) ? strData : "");
                    break;                
                case 5:
                    writer.Write(iData);
                    break;
                case 6:
                    writer.Write(iData);
                    break;
                case 7:
                    writer.Write(iData);
                    break;
                case 8:
                    writer.Write(iData);
                    break;
                case 9:
                    writer.Write(iData);
                    break;
                case 10:
                    writer.Write(iData);
                    break;
                case 11:
                    writer.Write(iData);
                    break;
                case 12:
                    writer.Write((strData != null) ? strData : "");
                    break;
                case 13:
                    writer.Write(iData);
                    break;
            }
        }

        public void Read(BinaryReader reader)
        {
            // Only the value slot that dataType selects is read, and the others keep their
            // defaults. For example, a type 4 (loot) field gets strData and leaves iData at 0.
            ID = reader.ReadInt32();
            dataType = reader.ReadInt32();
            switch (dataType)
            {
                default:
                    break;
                case 0:
                    fData = reader.ReadSingle();
                    break;
                case 1:
                    strData = reader.ReadString();
                    break;
                case 2:
                    iData = reader.ReadInt32();
                    break;                
                case 3:
                    strData = reader.ReadString();
                    break;
                case 4:
                    strData = reader.ReadString();
                    break;                
                case 5:
                    iData = reader.ReadInt32();
                    break;
                case 6:
                    iData = reader.ReadInt32();
                    break;
                case 7:
                    iData = reader.ReadInt32();
                    break;
                case 8:
                    iData = reader.ReadInt32();
                    break;
                case 9:
                    iData = reader.ReadInt32();
                    break;
                case 10:
                    iData = reader.ReadInt32();
                    break;
                case 11:
                    iData = reader.ReadInt32();
                    break;
                case 12:
                    strData = reader.ReadString();
                    break;
                case 13:
                    iData = reader.ReadInt32();
                    break;
            }
        }
    }
}
