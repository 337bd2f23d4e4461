/*
 * Holds one typed value of a UI component field and converts it to and from binary and JSON. The
 * dataType code picks which of the four value slots is meaningful. The list-like codes (box,
 * progress, alignment, tool, loadout and HUD button) share the int slot with plain ints. Write and
 * the BinaryReader constructor read and write the same shape in the same order, as do GetJson and
 * FromJson. A code added to one switch must therefore be added to its partner.
 */
using Common;
using Seltenix.hud;
using SimpleJSON;
namespace Seltenix.UIFormat.UIDefs
{
    public class UIDefField
    {
        /// <summary>
        /// The owning definition uses this id to find the field. dataType holds one of the
        /// DATA_TYPE_ codes below.
        /// </summary>
        public int ID;
        public int dataType;
        public const int DATA_TYPE_INT = 0;
        public const int DATA_TYPE_FLOAT = 1;
        public const int DATA_TYPE_STRING = 2;
        public const int DATA_TYPE_BOOLEAN = 3;
        public const int DATA_TYPE_BOX_TYPE = 4;
        public const int DATA_TYPE_PROGRESS_TYPE = 5;
        public const int DATA_TYPE_ALIGNMENT = 6;
        public const int DATA_TYPE_TOOL = 7;
        public const int DATA_TYPE_LOADOUT_TYPE = 8;
        public const int DATA_TYPE_HUD_BUTTON = 9;
        /// <summary>
        /// The names the component definitions declare their default fields with. A select list
        /// (box style or alignment picked from a list) and a resize switch are stored as an int
        /// and a bool.
        /// </summary>
        public const int TYPE_INT = DATA_TYPE_INT, TY_INT = DATA_TYPE_INT;
        /// <summary>
        /// These are aliases for existing codes and add no new type, so serialized values are
        /// always DATA_TYPE_ numbers.
        /// </summary>
        public const int TYPE_FLOAT = DATA_TYPE_FLOAT, TY_FLOAT = DATA_TYPE_FLOAT;
        public const int TYPE_TEXT = DATA_TYPE_STRING, TY_STRING = DATA_TYPE_STRING;
        public const int TYPE_BOOLEAN = DATA_TYPE_BOOLEAN, TYPE_RESIZE = DATA_TYPE_BOOLEAN;
        public const int TYPE_BOX_TYPE = DATA_TYPE_BOX_TYPE, TY_STYLE = DATA_TYPE_BOX_TYPE, TYPE_SELECT_LIST = DATA_TYPE_BOX_TYPE;
        public const int TYPE_PROGRESS_TYPE = DATA_TYPE_PROGRESS_TYPE;
        public const int TY_ALIGNMENT = DATA_TYPE_ALIGNMENT;
        public const int TY_HUD_BUTTON = DATA_TYPE_HUD_BUTTON;
        /// <summary>
        /// Value slots. Only the one that matches dataType is written or read; the others keep
        /// whatever they hold.
        /// </summary>
        public string strData;
        public float fData;
        public int iData;
        public bool bData;
        /// <summary>
        /// Leaves every value slot at its default: a null string, 0 and false.
        /// </summary>
        public UIDefField(int ID, int dataType)
        {
            this.ID = ID;
            this.dataType = dataType;
        }
        /// <summary>
        /// Copying the string reference is enough, because .NET strings are immutable.
        /// </summary>
        public UIDefField(UIDefField copyField)
        {
            this.ID = copyField.ID;
            this.dataType = copyField.dataType;
            this.strData = copyField.strData;
            this.fData = copyField.fData;
            this.iData = copyField.iData;
            this.bData = copyField.bData;
        }
        /// <summary>
        /// Binary layout: the id, then the type code, then the value. A code outside the switch
        /// writes no value, and the reader constructor reads none for it, so the stream stays
        /// aligned.
        /// </summary>
        public void Write(System.IO.BinaryWriter writer)
        {
            writer.Write(ID);
            writer.Write(dataType);
            switch (dataType)
            {
                case DATA_TYPE_INT:
                case DATA_TYPE_BOX_TYPE:
                case DATA_TYPE_PROGRESS_TYPE:
                case DATA_TYPE_ALIGNMENT:
                case DATA_TYPE_TOOL:
                case DATA_TYPE_LOADOUT_TYPE:
                case DATA_TYPE_HUD_BUTTON:
                    writer.Write(iData);
                    break;
                case DATA_TYPE_FLOAT:
                    writer.Write(fData);
                    break;
                case DATA_TYPE_STRING:
                    // Null is written as an empty string, so a null text reads back as empty.
                    // BinaryWriter prefixes each string with its length.
                    writer.Write((strData != null) ? strData : "");
                    break;
                case DATA_TYPE_BOOLEAN:
                    writer.Write(bData);
                    break;
            }
        }
        /// <summary>
        /// The JSON form is {id, dataType, data}. data is left out for a code outside the switch.
        /// </summary>
        internal JSONNode GetJson()
        {
            JSONObject obj = new JSONObject();
            obj["id"] = ID;
            obj["dataType"] = dataType;
            switch (dataType)
            {
                case DATA_TYPE_INT:
                case DATA_TYPE_BOX_TYPE:
                case DATA_TYPE_PROGRESS_TYPE:
                case DATA_TYPE_ALIGNMENT:
                case DATA_TYPE_TOOL:
                case DATA_TYPE_LOADOUT_TYPE:
                case DATA_TYPE_HUD_BUTTON:
                    obj["data"] = ((int)iData);
                    break;
                case DATA_TYPE_FLOAT:
                    obj["data"] = ((float)fData);
                    break;
                case DATA_TYPE_STRING:
                    obj["data"] = ((strData != null) ? strData : "");
                    break;
                case DATA_TYPE_BOOLEAN:
                    obj["data"] = ((bool)bData);
                    break;
            }
            return obj;
        }
        internal static UIDefField FromJson(JSONNode node)
        {
            // Builds the field from id and dataType first, then fills only the slot that type
            // uses.
            UIDefField result = new UIDefField(node["id"].AsInt, node["dataType"].AsInt);
            switch (result.dataType)
            {
                case DATA_TYPE_INT:
                case DATA_TYPE_BOX_TYPE:
                case DATA_TYPE_PROGRESS_TYPE:
                case DATA_TYPE_ALIGNMENT:
                case DATA_TYPE_TOOL:
                case DATA_TYPE_LOADOUT_TYPE:
                case DATA_TYPE_HUD_BUTTON:
                    result.iData = node["data"].AsInt;
                    break;
                case DATA_TYPE_FLOAT:
                    result.fData = node["data"].AsFloat;
                    break;
                case DATA_TYPE_STRING:
                    result.strData = node["data"];
                    break;
                case DATA_TYPE_BOOLEAN:
                    result.bData = node["data"].AsBool;
                    break;
            }
            return result;
        }
        /// <summary>
        /// C# evaluates constructor arguments left to right, so the id is read before the type
        /// code, matching the order Write uses.
        /// </summary>
        public UIDefField(System.IO.BinaryReader reader) : this(reader.ReadInt32(), reader.ReadInt32())
        {
            switch (dataType)
            {
                case DATA_TYPE_INT:
                case DATA_TYPE_BOX_TYPE:
                case DATA_TYPE_PROGRESS_TYPE:
                case DATA_TYPE_ALIGNMENT:
                case DATA_TYPE_TOOL:
                case DATA_TYPE_LOADOUT_TYPE:
                case DATA_TYPE_HUD_BUTTON:
                    iData = reader.ReadInt32();
                    break;
                case DATA_TYPE_FLOAT:
                    fData = reader.ReadSingle();
                    break;
                case DATA_TYPE_STRING:
                    strData = reader.ReadString();
                    break;
                case DATA_TYPE_BOOLEAN:
                    bData = reader.ReadBoolean();
                    break;
            }
        }
    }
}
