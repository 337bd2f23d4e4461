/*
 * One subflag on a sprite cell. Its definition index picks an entry in SubFlagDefCatalog.flagDefs,
 * and that definition decides which fields appear in the stream. Read and Write test the same
 * conditions in the same order, so the stream stays aligned. Fields the definition omits keep
 * their defaults.
 */
using Common;
using System.IO;

namespace Cartographer.TextureSheet.subflags
{
    public class XSpriteSubFlag
    {

        public const int OPTIONS_NONE = 0;
        public const int OPTIONS_BACK = 1;
        public const int OPTIONS_PANTS = 2;
        public const int OPTIONS_FRONT = 3;


        public int flagDefIdx;
        public Vector2 vector;
        public float rotation;
        public bool flip;
        public int index0;
        public int index1;
        public int options;

        /// <summary>
        /// Sets only the definition index; other fields start at defaults.
        /// </summary>
        public XSpriteSubFlag(int flagDefIdx)
        {
            this.flagDefIdx = flagDefIdx;
        }
        public XSpriteSubFlag(BinaryReader reader)
        {
            Read(reader);
        }
        /// <summary>
        /// Copies every field, so edits to the copy leave the source unchanged.
        /// </summary>
        public XSpriteSubFlag(XSpriteSubFlag xssf)
        {
            flagDefIdx = xssf.flagDefIdx;
            vector = new Vector2(xssf.vector.X, xssf.vector.Y);
            rotation = xssf.rotation;
            index0 = xssf.index0;
            index1 = xssf.index1;
            flip = xssf.flip;
            options = xssf.options;
        }

        /// <summary>
        /// Writes the index first so Read can find the definition before the optional fields.
        /// </summary>
        public void Write(BinaryWriter writer)
        {
            writer.Write(flagDefIdx);
            if (SubFlagDefCatalog.flagDefs[flagDefIdx].hasVec)
            {
                writer.Write(vector.X);
                writer.Write(vector.Y);
            }
            if (SubFlagDefCatalog.flagDefs[flagDefIdx].hasRotation)
            {
                writer.Write(rotation);
            }
            if (SubFlagDefCatalog.flagDefs[flagDefIdx].hasFlip)
            {
                writer.Write(flip);
            }
            if (SubFlagDefCatalog.flagDefs[flagDefIdx].indexType0 > 0)
            {
                writer.Write(index0);
            }
            if (SubFlagDefCatalog.flagDefs[flagDefIdx].indexType1 > 0)
            {
                writer.Write(index1);
            }
            if (SubFlagDefCatalog.flagDefs[flagDefIdx].options > 0)
            {
                writer.Write(options);
            }
        }
        public void Read(BinaryReader reader)
        {
            flagDefIdx = reader.ReadInt32();
            // Every check needs flagDefIdx to be a valid position in the loaded definitions.
            if (SubFlagDefCatalog.flagDefs[flagDefIdx].hasVec)
            {
                vector = new Vector2(reader.ReadSingle(), reader.ReadSingle());
            }
            if (SubFlagDefCatalog.flagDefs[flagDefIdx].hasRotation)
            {
                rotation = reader.ReadSingle();
            }
            if (SubFlagDefCatalog.flagDefs[flagDefIdx].hasFlip)
            {
                flip = reader.ReadBoolean();
            }
            if (SubFlagDefCatalog.flagDefs[flagDefIdx].indexType0 > 0)
            {
                index0 = reader.ReadInt32();
            }
            if (SubFlagDefCatalog.flagDefs[flagDefIdx].indexType1 > 0)
            {
                index1 = reader.ReadInt32();
            }
            if (SubFlagDefCatalog.flagDefs[flagDefIdx].options > 0)
            {
                options = reader.ReadInt32();
            }
        }
    }
}
