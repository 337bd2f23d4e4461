/*
 * Holds every UI screen in one static list, moves that list to and from a binary stream, and
 * defines the component record that screens carry. Reading starts from a path, fills the
 * UIDefCatalog type table, then reads an Int32 count followed by that many screen records. Writing
 * emits the same count and hands each screen's bytes to UIScreen. A UIComponent keeps only a name,
 * a type code and its field list. Layout, sizing, selection and drawing are all forwarded to the
 * UIDefCatalog.category entry for that code, so that table must be filled before any component is
 * built or queried.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Common;
using SimpleJSON;

namespace Seltenix.UIFormat
{
    public class UICatalog
    {
        /// <summary>
        /// Shared static state that is null until Init or Read runs, so calling Write or WriteShort
        /// first throws a NullReferenceException on Count.
        /// </summary>
        public static List<UIScreen> uiScreen;

        public static void Init()
        {
            uiScreen = new List<UIScreen>();
        }

        /// <summary>
        /// The layout is an Int32 screen count followed by each screen's full record, which is the
        /// shape Read(BinaryReader) parses back.
        /// </summary>
        public static void Write(BinaryWriter writer)
        {
            writer.Write(uiScreen.Count);
            for (int a = 0; a < uiScreen.Count; a++)
            {
                uiScreen[a].Write(writer);
            }
        }

        /// <summary>
        /// Uses the same count prefix as Write, but each screen emits its WriteShort form instead
        /// of its full record.
        /// </summary>
        public static void WriteShort(BinaryWriter writer)
        {
            writer.Write(uiScreen.Count);
            for (int a = 0; a < uiScreen.Count; a++)
            {
                uiScreen[a].WriteShort(writer);
            }
        }

        public static void Read(string path)
        {
            // The type table is rebuilt first because UIComponent's constructors and FromJson
            // index UIDefCatalog.category by type code.
            UIDefCatalog.Init();
            BinaryReader reader = ProjectMage.loader.Loader.GetReader(path);
            Read(reader);
            reader.Close();
        }

        public static void Read(BinaryReader reader)
        {
            // The count is not checked, so zero or a negative value leaves an empty list. The
            // previous list is always replaced, never appended to.
            int num = reader.ReadInt32();
            uiScreen = new List<UIScreen>();
            for (int a = 0; a < num; a++)
            {
                UIScreen item = new UIScreen(reader);
                uiScreen.Add(item);
            }
        }
    }

    /// <summary>
    /// Owns a name, a type code that indexes UIDefCatalog.category, and a field list. The screen
    /// link is null after the parameterless constructor or FromJson.
    /// </summary>
    public class UIComponent
    {
        public string name;
        public int type;
        public List<UIDefs.UIDefField> field;

        public UIScreen screen;

        public UIComponent()
        {
            field = new List<UIDefs.UIDefField>();
        }

        public UIComponent(UIScreen screen)
        {
            this.screen = screen;
            field = new List<UIDefs.UIDefField>();
        }

        /// <summary>
        /// Each field becomes a new UIDefField built from the source's field. The result is
        /// attached to the screen passed in, which can differ from the source's screen.
        /// </summary>
        public UIComponent(UIComponent copyComponent, UIScreen screen)
        {
            name = copyComponent.name;
            type = copyComponent.type;
            field = new List<UIDefs.UIDefField>();
            for (int a = 0; a < copyComponent.field.Count; a++)
            {
                UIDefs.UIDefField newField = new UIDefs.UIDefField(copyComponent.field[a]);
                field.Add(newField);
            }
            this.screen = screen;
        }

        /// <summary>
        /// Starts from the type's default fields. For type 1, the name becomes "New " followed by
        /// category[1].name.
        /// </summary>
        public UIComponent(int type, UIScreen screen)
        {
            name = "New " + UIDefCatalog.category[type].name;
            this.type = type;
            field = UIDefCatalog.category[type].GetUIDefFields();
            this.screen = screen;
        }

        /// <summary>
        /// Writes a length-prefixed name, an Int32 type, an Int32 field count, then each field, in
        /// the order the reading constructor consumes them.
        /// </summary>
        public void Write(BinaryWriter writer)
        {
            writer.Write(name);
            writer.Write(type);

            writer.Write(field.Count);
            for (int a = 0; a < field.Count; a++)
            {
                field[a].Write(writer);
            }
        }

        internal JSONNode GetJson()
        {
            JSONObject obj = new JSONObject();
            obj["name"] = name;
            obj["type"] = type;
            JSONArray arr = new JSONArray();
            for (int a = 0; a < field.Count; a++)
            {
                arr.Add(field[a].GetJson());
            }
            obj["fields"] = arr;
            return obj;
        }

        /// <summary>
        /// Starts from the type's default fields and overwrites each one whose ID matches a stored
        /// field. Stored IDs with no match are dropped, and missing ones keep their defaults. No
        /// sort follows, unlike the binary constructor, and screen stays null.
        /// </summary>
        internal static UIComponent FromJson(JSONNode jsonNode)
        {
            UIComponent comp = new UIComponent();
            comp.name = jsonNode["name"];
            comp.type = jsonNode["type"].AsInt;
            comp.field = UIDefCatalog.category[comp.type].GetUIDefFields();
            JSONArray arr = jsonNode["fields"].AsArray;
            for (int a = 0; a < arr.Count; a++)
            {
                UIDefs.UIDefField field = UIDefs.UIDefField.FromJson(arr[a]);
                for (int b = 0; b < comp.field.Count; b++)
                {
                    if (comp.field[b].ID == field.ID)
                    {
                        comp.field[b] = field;
                    }
                }
            }
            return comp;
        }

        /// <summary>
        /// Mirrors Write. The type's defaults load first, then each stored field replaces the
        /// default with the same ID; a stored ID absent from the defaults is read and discarded.
        /// </summary>
        public UIComponent(BinaryReader reader, UIScreen screen)
        {
            this.screen = screen;
            name = reader.ReadString();
            type = reader.ReadInt32();
            field = UIDefCatalog.category[type].GetUIDefFields();
            int count = reader.ReadInt32();
            for (int a = 0; a < count; a++)
            {
                UIDefs.UIDefField uidf = new UIDefs.UIDefField(reader);
                for (int b = 0; b < field.Count; b++)
                {
                    if (field[b].ID == uidf.ID)
                    {
                        field[b] = uidf;
                    }
                }
            }
            // Sorting by ID makes position equal ID when the IDs run 0 to n-1, which the
            // index-based Get*Data accessors below rely on.
            field.Sort((UIDefs.UIDefField x, UIDefs.UIDefField y) => { return x.ID.CompareTo(y.ID); });
        }

        /// <summary>
        /// A linear search that returns null when no field has the ID. Unlike the Get*Data
        /// accessors, it does not assume position equals ID.
        /// </summary>
        public UIDefs.UIDefField GetField(int ID)
        {
            for (int a = 0; a < field.Count; a++)
            {
                if (field[a].ID == ID)
                {
                    return field[a];
                }
            }
            return null;
        }

        public Rectangle GetBounds()
        {
            return UIDefCatalog.category[type].GetBounds(this);
        }

        public Rectangle GetRect()
        {
            return UIDefCatalog.category[type].GetRect(this);
        }

        /// <summary>
        /// Truncates width divided by 10.8. For example, a rect 100 wide gives 100 / 10.8 = 9.26,
        /// so 9 characters.
        /// </summary>
        public int GetCharsPerLine()
        {
            return (int)(GetRect().Width / 10.8f);
        }

        public void SetRect(Rectangle rect)
        {
            UIDefCatalog.category[type].SetRect(this, rect);
        }

        public Vector2 GetLoc()
        {
            return UIDefCatalog.category[type].GetLoc(this);
        }

        public int GetSizingIdx()
        {
            return UIDefCatalog.category[type].GetSizingIdx(this);
        }

        public int GetDataIdx()
        {
            return UIDefCatalog.category[type].GetDataIdx(this);
        }

        public void SetLoc(Vector2 loc)
        {
            UIDefCatalog.category[type].SetLoc(this, loc);
        }

        public bool CanResize()
        {
            return UIDefCatalog.category[type].CanResize();
        }

        public bool GetCanSel()
        {
            return UIDefCatalog.category[type].GetCanSel(this);
        }
        public int GetSelXMax()
        {
            return UIDefCatalog.category[type].GetSelXMax(this);
        }
        public float GetMaxScroll()
        {
            return UIDefCatalog.category[type].GetMaxScroll(this);
        }

        public int GetSelYMax()
        {
            return UIDefCatalog.category[type].GetSelYMax(this);
        }
        /// <summary>
        /// Indexes by position rather than searching IDs, so it returns the intended field only
        /// while field[ID].ID == ID. An ID past the end of the list throws.
        /// </summary>
        public float GetFloatData(int ID)
        {
            return field[ID].fData;
        }
        
        public int GetIntData(int ID)
        {
            return field[ID].iData;
        }

        public bool GetBooleanData(int ID)
        {
            return field[ID].bData;
        }

        public string GetStringData(int ID)
        {
            return field[ID].strData;
        }

        /// <summary>
        /// Treats position and ID as the same value, matching the indexing used by the Get*Data
        /// accessors.
        /// </summary>
        public int GetFieldIdx(int ID)
        {
            return ID;
        }

        /// <summary>
        /// Drawing is done by the type definition, which receives this component along with the
        /// texture, location, scale and alpha.
        /// </summary>
        public void Draw(Texture2D interfaceTex, Vector2 loc, float scale, float alpha)
        {
            UIDefCatalog.category[type].Draw(interfaceTex, loc, scale, this, alpha);
        }
    }
}
