/*
 * Builds one JSON document from the game's loaded dialog, loot and monster catalogs and writes it
 * to disk. ExportAllData is the entry point. It calls one exporter per section; each walks a
 * static catalog, filters and cleans its entries, and returns a JSONArray that becomes a keyed
 * section of the root object. NPC, item and monster text all have bracketed markup stripped and
 * carriage returns turned into spaces. NPC export depends on the npcNames table, and dialog owners
 * missing from it are skipped with a console message.
 */
using Bestiary.monsters;
using Chronicler.dialog;
using LootHero.loot;
using SimpleJSON;
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace ProjectMage
{
    class GameDataExport
    {
        //tags from the loc file and their actual names
        static Dictionary<string, string> npcNames = new Dictionary<string, string>()
        {
            { "smith", "Warpsmith Zakiel" },
            { "paladin", "Champion Hera" },
            { "sage", "Verdantvoice Trista" },
            { "commoner", "Stablehand Bren" },
            { "merchant", "Shopkeeper Arnald" },
            { "crow", "Runereader Diedela" },
            { "dawnlight", "Sunlight Knight Beatrice" },
            { "chaos", "Eater Manrin" },
            { "oath", "Watcher Oman" },
            { "blueheart", "Merchant Raury" },
            { "sheriff", "Sheriff Inquisitor Kier" },
            { "shroud", "Blighttaker Zix" },
            { "medic", "Herbalist Shenna" },
            { "talkingtree", "Voice of the Village Talking Tree" },
            { "swampfolk", "Swampfolk" },
            { "elder", "Village Elder"},

            { "haunted", "Inquisitor Selet" },
            { "haunted_final", "Inquisitor Selet" },
            { "ambitious", "Inquisitor Amben" },
            { "ambitioushelm", "Inquisitor Amben" },
            { "guide", "Guide of Bol Gerahn" },
            { "king", "King Alnor" },
            { "hierophant", "Arch Hierophant Anomalis" },
            { "bluetree", "Hazeburnt Talking Tree" },
            { "soldier", "Kingdom Knight" },
            { "kingguard", "Royal Guard" },
            { "swamptree", "Voice of the Mire Talking Tree" },
            { "deserttree", "Voice of the Plains Talking Tree" },
            { "friendknown", "Keepers of the Elder Copse" },
            { "friend2known", "Keepers of the Elder Copse" },
            { "friend3known", "Keepers of the Elder Copse" },
            { "friend4known", "Keepers of the Elder Copse" },
            { "relic_head", "Talking Head" },
            { "mrelic_head", "Talking Head" },
            { "mystic", "Namekeeper Merchant " },
        };

        public static void ExportAllData()
        {
            JSONObject root = new JSONObject();

            // Each section key holds the array its exporter returns. The catalogs must already be
            // loaded, since the exporters read their static collections directly.
            root["npcs"] = ExportNPCData();
            root["items"] = ExportItemData();
            root["monsters"] = ExportMonsterData();
            root["missions"] = ExportMissionData();

            // ToString(3) pretty-prints with an indent of three, and WriteAllText replaces any
            // existing file at the path.
            System.IO.File.WriteAllText("D:/dataexport.json", root.ToString(3));
        }

        static JSONArray ExportNPCData()
        {
            JSONArray npcInfo = new JSONArray();
            foreach (NPCDialog d in DialogMgr.npcDialog)
            {
                // Contains is a substring test, so any name holding one of these fragments
                // anywhere is dropped before the name lookup and is never logged.
                if (d.name.Contains("wretch_") || d.name.Contains("shopbun") || d.name.Contains("hydro_npc"))
                    continue;

                string realName;
                // Names that pass the filter but have no table entry are reported and skipped
                // rather than exported under their raw name.
                if (!npcNames.TryGetValue(d.name, out realName))
                {
                    Console.WriteLine(d.name + " not exported!");
                    continue;
                }

                JSONObject npc = new JSONObject();
                npc["name"] = realName;

                JSONArray dialog = new JSONArray();
                // Each dialog node yields at most one string in the dialog array.
                foreach (DialogNode node in d.nodes)
                {
                    StringBuilder nodeString = new StringBuilder();
                    if(node.text[0].text != null)
                    {
                        // Only the first entry of node.text is read. Its lines are concatenated
                        // with no separator, so any spacing between them must come from the text
                        // itself.
                        foreach(string t in node.text[0].text)
                        {
                            // The lazy pattern removes each bracketed run separately, so "Go
                            // [b]now[/b]\r" becomes "Go now " and the word between the tags is
                            // kept. A greedy match would have removed "now" as well. Newline
                            // characters are left unchanged.
                            nodeString.Append(Regex.Replace(t, @"\[(.*?)\]", string.Empty).Replace("\r", " "));
                        }
                    }
                    // A node that is empty or whitespace after stripping, such as a line holding
                    // only "[pause]", is left out.
                    if (!string.IsNullOrWhiteSpace(nodeString.ToString()))
                    { 
                        dialog.Add(nodeString.ToString());
                    }
                }

                npc["dialog"] = dialog;

                npcInfo.Add(npc);
            }
            return npcInfo;
        }

        static JSONArray ExportItemData()
        {
            JSONArray itemInfo = new JSONArray();
            foreach (LootDef d in LootCatalog.lootDef)
            {
                JSONObject item = new JSONObject();
                // Only the first title and description entries are used; an empty array would
                // throw IndexOutOfRangeException.
                item["name"] = d.title[0];
                item["description"] = Regex.Replace(d.description[0], @"\[(.*?)\]", string.Empty).Replace("\r", " ");

                string itemType;
                // Codes 0 through 8 map to fixed labels, and anything else becomes "unknown"; for
                // example, 2 gives "ranged weapon" and 9 gives "unknown".
                switch (d.type)
                {
                    case 0:
                        itemType = "armor";
                        break;
                    case 1:
                        itemType = "melee weapon";
                        break;
                    case 2:
                        itemType = "ranged weapon";
                        break;
                    case 3:
                        itemType = "cosumable";
                        break;
                    case 4:
                        itemType = "material";
                        break;
                    case 5:
                        itemType = "key";
                        break;
                    case 6:
                        itemType = "charm";
                        break;
                    case 7:
                        itemType = "magic";
                        break;
                    case 8:
                        itemType = "gesture";
                        break;
                    default:
                        itemType = "unknown";
                        break;
                }

                item["type"] = itemType;

                itemInfo.Add(item);
            }
            return itemInfo;
        }

        static JSONArray ExportMonsterData()
        {
            JSONArray monsterInfo = new JSONArray();
            foreach ( MonsterDef d in MonsterCatalog.monsterDef)
            {               
                // A monster is exported only when all four conditions hold: type equals 1, neither
                // dummy nor maskArms is set, and linkedMonster is negative. Every other entry is
                // skipped silently.
                if(d.type == 1 && !d.gameMonster.dummy && !d.gameMonster.maskArms && d.gameMonster.linkedMonster < 0)
                {
                    JSONObject monster = new JSONObject();
                    monster["name"] = d.title[0];

                    monster["description"] = monster["description"] = Regex.Replace(d.description[0], @"\[(.*?)\]", string.Empty).Replace("\r", " ");

                    monsterInfo.Add(monster);
                }
            }
            return monsterInfo;
        }

        static JSONArray ExportMissionData()
        {
            // Returns an empty array, so the "missions" section is written as [].
            JSONArray questInfo = new JSONArray();

            return questInfo;
        }
    }
}
