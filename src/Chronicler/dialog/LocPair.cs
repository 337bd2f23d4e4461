/*
 * Holds the dialog data model: localized text pairs, dialog options with thirteen text slots,
 * visibility prechecks and an NPC's list of dialog nodes. NodeOption and NodePrecheck each pair a
 * Write method with a BinaryReader constructor, so a record is read back by calling that
 * constructor on a stream positioned where Write began. NPCDialog.Read reads a name, a count and
 * then that many DialogNode records in turn. NodePrecheck stores its conditions as one
 * '&'-separated string and expands it into typed fields when it is read or copied.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Chronicler.dialog
{
    public class LocPair
    {
        public string orig;
        public string[] locStr;
        public StringBuilder[] locString;
        public string notes;

        /// <summary>
        /// Seeds orig as "NEW_" plus the ID, so ID 7 gives "NEW_7". Every locStr slot starts as an
        /// empty string, but locString gets 13 null slots, so each StringBuilder must be created
        /// before use.
        /// </summary>
        public LocPair(int ID)
        {
            orig = "NEW_" + ID.ToString();
            locStr = new string[13];
            for (int i = 0; i < locStr.Length; i++)
            {
                locStr[i] = "";
            }
            locString = new StringBuilder[13];
            notes = "";
        }

        public LocPair(string p)
        {
            orig = p;
            locStr = new string[13];
            for (int i = 0; i < locStr.Length; i++)
            {
                locStr[i] = "";
            }
            locString = new StringBuilder[13];
            notes = "";
        }
    }

    public class TextSeries
    {
        public string[] text;
    }

    public class NodeOption
    {
        /// <summary>
        /// One entry per language slot; the default constructor and the reader constructor both
        /// size it at 13.
        /// </summary>
        public string[] text;
        public string action;
        public string coopAction;
        public NodeOption()
        {
            text = new string[13];
            for (int i = 0; i < text.Length; i++)
            {
                text[i] = "";
            }
            action = "";
            coopAction = "";
        }
        /// <summary>
        /// Copies into a new array of the source's length, so replacing an entry in the copy leaves
        /// the source untouched; a source that is not 13 long keeps its own length.
        /// </summary>
        public NodeOption(NodeOption nodeOption)
        {
            text = new string[nodeOption.text.Length];
            for (int i = 0; i < text.Length; i++)
            {
                text[i] = nodeOption.text[i];
            }
            action = nodeOption.action;
            coopAction = nodeOption.coopAction;
        }


        /// <summary>
        /// Writes exactly 13 strings, then action and coopAction, which is the layout the
        /// BinaryReader constructor reads back. BinaryWriter rejects null strings, so none of these
        /// values may be null.
        /// </summary>
        internal void Write(System.IO.BinaryWriter writer)
        {
            for(int a = 0; a < 13; a++)
            {
                if (a < text.Length)
                {
                    writer.Write(text[a]);
                }
                else
                {
                    // When text holds fewer than 13 entries, each missing slot is written as
                    // text[0], " - " and the name of that slot's Language, so text needs at
                    // least one entry; entries past 13 are dropped.
                    writer.Write(text[0] + " - " + (ProjectMage.Language)a);
                }                
            }
            writer.Write(action);
            writer.Write(coopAction);
        }

        public NodeOption(System.IO.BinaryReader reader)
        {
            text = new string[13];
            for (int a = 0; a < text.Length; a++)
            {
                text[a] = reader.ReadString();
            }
            action = reader.ReadString();
            coopAction = reader.ReadString();
        }
    }

    public class NodePrecheck
    {
        /// <summary>
        /// The only persisted state; the lists and booleans below are derived from precheckFlag by
        /// ProcessConditions.
        /// </summary>
        public string precheckFlag;
        public string precheckGoto;
        public List<string> mustHaveFlag;
        public List<string> mustNotHaveFlag;
        public List<string> mustHaveLoot;
        public List<string> mustNotHaveLoot;
        public List<int> mustHaveMageKills;
        public bool bothPlayersRequired;
        public bool hazeburntRequired;
        public bool notHazeburntRequired;
        public bool hasAnyTrophy;

        /// <summary>
        /// ProcessConditions is not called here, so the derived fields keep their defaults: null
        /// lists and false booleans.
        /// </summary>
        public NodePrecheck()
        {
            precheckFlag = "";
            precheckGoto = "";
        }

        public NodePrecheck(System.IO.BinaryReader reader)
        {
            precheckFlag = reader.ReadString();
            precheckGoto = reader.ReadString();
            ProcessConditions();
        }

        /// <summary>
        /// Re-parses the copied string rather than sharing the source's lists, so the copy gets
        /// lists of its own.
        /// </summary>
        public NodePrecheck(NodePrecheck copyPrecheck)
        {
            precheckFlag = copyPrecheck.precheckFlag;
            precheckGoto = copyPrecheck.precheckGoto;
            ProcessConditions();
        }

        public void Write(System.IO.BinaryWriter writer)
        {
            writer.Write(precheckFlag);
            writer.Write(precheckGoto);
        }

        /// <summary>
        /// Splits on '&amp;' and sorts each token by its prefix. For example,
        /// "BOTH&amp;M:3&amp;!L:key&amp;door" sets bothPlayersRequired, adds 3 to
        /// mustHaveMageKills, "key" to mustNotHaveLoot and "door" to mustHaveFlag. A list stays
        /// null unless a token of its kind appears.
        /// </summary>
        private void ProcessConditions()
        {
            if (precheckFlag != "")
            {
                foreach (string str in precheckFlag.Split('&'))
                {
                    if (str == "BOTH")
                    {
                        bothPlayersRequired = true;
                    }
                    else if (str.StartsWith("M:"))
                    {
                        if (mustHaveMageKills == null)
                        {
                            mustHaveMageKills = new List<int>();
                        }
                        int idx = 0;
                        // A non-numeric value such as "M:x" is skipped, although the list has
                        // already been created by then.
                        if (int.TryParse(str.Substring(2), out idx))
                        {
                            mustHaveMageKills.Add(idx);
                        }                        
                    }
                    else if (str.StartsWith(("!H:")))
                    {
                        notHazeburntRequired = true;
                    }
                    else if (str.StartsWith(("H:")))
                    {
                        hazeburntRequired = true;
                    }
                    else if (str.StartsWith("!L:"))
                    {
                        if (mustNotHaveLoot == null)
                        {
                            mustNotHaveLoot = new List<string>();
                        }
                        mustNotHaveLoot.Add(str.Substring(3));
                    }
                    else if (str.StartsWith("!"))
                    {
                        if (mustNotHaveFlag == null)
                        {
                            mustNotHaveFlag = new List<string>();
                        }
                        mustNotHaveFlag.Add(str.Substring(1));
                    }
                    else if (str.StartsWith("L:"))
                    {
                        if (mustHaveLoot == null)
                        {
                            mustHaveLoot = new List<string>();
                        }
                        mustHaveLoot.Add(str.Substring(2));
                    }
                    else if (str == "anytrophy")
                    {
                        hasAnyTrophy = true;
                    }
                    else
                    {
                        // Any token that no earlier test claims becomes a required flag, including
                        // an empty one produced by "a&&b".
                        if (mustHaveFlag == null)
                        {
                            mustHaveFlag = new List<string>();
                        }
                        mustHaveFlag.Add(str);
                    }
                }
            }
        }
    }

    public class NPCDialog
    {
        public string name;
        public List<DialogNode> nodes;
        public bool hazeburnt;
        public bool needsUseShard;
        public bool needsMageTransform;
        /// <summary>
        /// Replaces nodes with a fresh list and leaves the three boolean fields untouched.
        /// </summary>
        internal void Read(System.IO.BinaryReader reader)
        {
            name = reader.ReadString();
            int cnt = reader.ReadInt32();
            nodes = new List<DialogNode>();
            for (int n = 0; n < cnt; n++)
            {
                DialogNode node = new DialogNode();
                node.Read(reader);
                nodes.Add(node);
            }
        }
        /// <summary>
        /// Linear search by name that returns the first match, or -1 when no node matches.
        /// </summary>
        internal int GetNodeIdx(string p)
        {
            for (int a = 0; a < nodes.Count; a++)
            {
                if (nodes[a].name == p)
                {
                    return a;
                }
            }
            return -1;
        }

        /// <summary>
        /// Clears only the three runtime booleans; name and nodes stay as they are.
        /// </summary>
        internal void Reset()
        {
            needsUseShard = false;
            hazeburnt = false;
            needsMageTransform = false;
        }
    }
}
