/*
 * Holds one monster definition: localized titles and descriptions, a category type, art
 * references, bounding and shadow box sizes, the category's editable fields and a flag list. New
 * definitions come from the type constructor, which takes its field template from the category for
 * that type. Loaded definitions are constructed first and then filled by Read, which reads values
 * in exactly the order Write produces them. GetDescription combines the definition with one
 * player's bestiary knowledge to build the in-game text: element names, the lines for five loot
 * slots and the description. While doing so it records in Text.lootDefIdx which loot each
 * displayed loot character stands for.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using ProjectMage;
using ProjectMage.Monsters;
using ProjectMage.character;
using ProjectMage.player;
using Bestiary.monsters.types;
using LootHero.loot;
using Seltenix.hud;
using ProjectMage.gamestate;
using ProjectMage.hit;

namespace Bestiary.monsters
{
    /// <summary>
    /// Defines a monster.  This class controls how the monster looks and acts.  Also how loot may drop from it.
    /// </summary>
    public class MonsterDef
    {
        /// <summary>
        /// Name of the monster
        /// This is what shows up in editors.
        /// </summary>
        public string name;

        /// <summary>
        /// Titles for the monsters.  This is the in game title that shows up in bestiary
        /// </summary>
        public string[] title = new string[MAX_TRANSLATIONS];

        /// <summary>
        /// Description for the monster.  This is the in game description that shows up in bestiary
        /// </summary>
        public string[] description = new string[MAX_TRANSLATIONS];

        /// <summary>
        /// Maximum number of translations a monster can have
        /// </summary>
        public const int MAX_TRANSLATIONS = 20;        

        /// <summary>
        /// Defines what sort of Monster is being created.
        /// </summary>
        public int type;

        /// <summary>
        /// Category values (MonsterCategory) under the names the interaction code tests them by:
        /// checkpoints are switches, clues are harvestables and ziplines are travel points. NPCs
        /// and the player's "hero" are type 0; TYPE_PLAYER is the other interactable living kind,
        /// the critters.
        /// </summary>
        public const int TYPE_NPC = MonsterCategory.TYPE_NPC;
        public const int TYPE_PLAYER = MonsterCategory.TYPE_CRITTER;
        public const int TYPE_CHEST = MonsterCategory.TYPE_CHEST;
        public const int TYPE_CHECK_POINT = MonsterCategory.TYPE_SWITCH;
        public const int TYPE_CLUE = MonsterCategory.TYPE_HARVEST;
        public const int TYPE_ZIPLINE = MonsterCategory.TYPE_TRAVEL;

        /// <summary>
        /// Monster subtype
        /// </summary>
        public int subType;

        /// <summary>
        /// A cost.  Used for creating point buy monsters of a particular type.
        /// </summary>
        public float cost;

        /// <summary>
        /// Image defines what picture the monster will use.
        /// </summary>
        public int img;

        /// <summary>
        /// AltImage defines a monster altertive image.
        /// </summary>
        public int altImg;

        /// <summary>
        /// Texture is where to load the monster picture from
        /// </summary>
        public string texture;

        /// <summary>
        /// Texture Index.
        /// </summary>
        public int texIdx = -1;

        /// <summary>
        /// Def defines the monster
        /// </summary>
        public string def;

        /// <summary>
        /// Gamemonster is the monster describes the gameplay aspects of a monster (AI, loot?)
        /// </summary>
        public GameMonster gameMonster;

        /// <summary>        
        /// Monsterfield are castomizable fields that are inserted into the monster editor
        /// </summary>
        public List<MonsterField> monsterField;

        /// <summary>
        /// List of flags for a monster.
        /// </summary>
        public List<int> flags;

        /// <summary>
        /// Width of monster bounding box
        /// </summary>
        public int boxWidth;

        /// <summary>
        /// Height of monster bounding box
        /// </summary>
        public int boxHeight;

        /// <summary>
        /// Subheight of bounding box
        /// </summary>
        public int boxSubHeight;

        /// <summary>
        /// Width of shadow box
        /// </summary>
        public int shadowWidth;

        /// <summary>
        /// Height of shadow box
        /// </summary>
        public int shadowHeight;

        /// <summary>
        /// Constructor for monsterDef - doesn't really do anything.
        /// </summary>
        public MonsterDef()
        {
            // Unlike the type constructor, this one leaves monsterField as Init's empty list and
            // flags null, so the definition has no category fields or flags until Read assigns
            // them.
            name = "New Monster";
            Init();
        }

        /// <summary>
        /// Deep-copies another definition. The title and description arrays, the field list (each
        /// field through MonsterField's copy constructor) and the flag list are all new objects, so
        /// editing the copy leaves the source unchanged. The copied arrays take the source's
        /// lengths rather than MAX_TRANSLATIONS.
        /// </summary>
        public MonsterDef(MonsterDef copyDef)
        {
            name = copyDef.name;

            title = new string[copyDef.title.Length];
            description = new string[copyDef.description.Length];
            for(int i=0; i<title.Length; i++)
            {
                title[i] = copyDef.title[i];
            }

            for (int i = 0; i < description.Length; i++)
            {
                description[i] = copyDef.description[i];
            }

            type = copyDef.type;

            subType = copyDef.subType;
            cost = copyDef.cost;

            img = copyDef.img;
            altImg = copyDef.altImg;
            texture = copyDef.texture;
            // texIdx is not copied but set to -1, matching Init and Read, which also never carry a
            // texture index over.
            texIdx = -1;
            def = copyDef.def;

            monsterField = new List<MonsterField>();
            for(int i=0; i<copyDef.monsterField.Count; i++)
            {
                MonsterField field = new MonsterField(copyDef.monsterField[i]);
                monsterField.Add(field);
            }

            flags = new List<int>();
            for(int i=0; i<copyDef.flags.Count; i++)
            {
                flags.Add(copyDef.flags[i]);
            }

            boxWidth = copyDef.boxWidth;
            boxHeight = copyDef.boxHeight;
            boxSubHeight = copyDef.boxSubHeight;

            shadowWidth = copyDef.shadowWidth;
            shadowHeight = copyDef.shadowHeight;
        }

        /// <summary>
        /// Constructor for monster def - we specify what type of monster as an arg.
        /// </summary>
        /// <param name="type"></param>
        public MonsterDef(int type)
        {
            // The default name comes from the category name, so type 5 gives "New Harvest" and an
            // unknown type gives "New Undefined Type".
            name = "New " + MonsterCategory.GetTypeName(type);
            this.type = type;
            Init();
            // This must follow Init, because Init resets monsterField to an empty list.
            // MonsterCatalog.category is indexed by the type value, and that category's
            // CreateFields supplies the fields with their IDs and data types.
            monsterField = MonsterCatalog.category[type].CreateFields();
            flags = new List<int>();
        }

        /// <summary>
        /// Common init code used by all constructions of MonsterDef
        /// </summary>
        private void Init()
        {
            // Fresh arrays of MAX_TRANSLATIONS entries replace any existing ones. Read relies on
            // this because it reads exactly as many titles and descriptions as these arrays hold.
            title = new string[MAX_TRANSLATIONS];
            description = new string[MAX_TRANSLATIONS];
            subType = 0;
            // The default box is 50 wide and 200 tall with no sub-height, and the shadow box
            // starts at the same 50 by 200.
            boxHeight = 200;
            boxWidth = 50;
            boxSubHeight = 0;
            shadowWidth = 50;
            shadowHeight = 200;

            for (int i = 0; i < title.Length; i++)
            {
                title[i] = "New Monster";
            }

            for (int i=0; i<description.Length; i++)
            {
                description[i] = "New Description";
            }

            texture = "";
            texIdx = -1;
            def = "";
            monsterField = new List<MonsterField>();

            // GameMonster receives this definition. Read later sets its defIdx and monsterElem, so
            // Read can only follow a constructor that ran Init.
            gameMonster = new GameMonster(this);
        }

        /// <summary>
        /// Write this monster def out to the monster def file
        /// </summary>
        /// <param name="writer"></param>
        internal void Write(BinaryWriter writer)
        {
            // The values written here must match Read's reads value for value and in the same
            // order. texIdx and gameMonster are not stored; Read resets texIdx and derives
            // gameMonster's defIdx from def.
            writer.Write(name);

            // One string is written per translation slot, so the record length depends on the
            // array length, which Init sets to MAX_TRANSLATIONS.
            for(int i=0; i<title.Length; i++)
            {
                writer.Write(title[i]);
            }

            for (int i = 0; i < title.Length; i++)
            {
                writer.Write(description[i]);
            }

            writer.Write(type);
            writer.Write(subType);
            writer.Write(cost);

            writer.Write(img);
            writer.Write(altImg);
            writer.Write(texture);
            writer.Write(def);

            writer.Write(boxWidth);
            writer.Write(boxHeight);
            writer.Write(boxSubHeight);

            writer.Write(shadowWidth);
            writer.Write(shadowHeight);

            // Each list is prefixed with its count so Read knows how many entries follow.
            writer.Write(monsterField.Count);
            for(int i=0; i<monsterField.Count; i++)
            {
                monsterField[i].Write(writer);
            }

            writer.Write(flags.Count);
            for(int i=0; i<flags.Count; i++)
            {
                writer.Write(flags[i]);
            }
        }

        /// <summary>
        /// Builds the bestiary text for this definition as seen by player p, whose knowledge of
        /// monster ID decides which drops are shown by name. Only type 1
        /// (MonsterCategory.TYPE_MONSTER) gets any text; every other type returns an empty string.
        /// As side effects it overwrites HitManager.hVals and entries of Text.lootDefIdx.
        /// </summary>
        public string GetDescription(Player p, int ID, Character c)
        {
            string tempLoot = "";
            if (type == 1)
            {
                bool first = false;
                // The element line is built only when a character is given and gameMonster exists;
                // the loot part below runs either way.
                if (c != null)
                {
                    if (this.gameMonster != null)
                    {
                        this.gameMonster.GetElem(c);

                        // HitManager.hVals is a shared static array, so it is cleared before
                        // PopulateHVals fills it for this character and monster.
                        for (int i = 0; i < HitManager.hVals.Length; i++)
                        {
                            HitManager.hVals[i] = 0.0f;
                        }

                        this.gameMonster.PopulateHVals(HitManager.hVals, c);

                        int count = 0;
                        // Each positive entry adds one localized name wrapped in its own bracket
                        // tags. A fixed marker comes before the first name and "/" separates later
                        // ones. For hVals {0, 0.5, 0, 2, 0, 0} the line is the marker, the name
                        // for index 1, "/", the name for index 3, then a line break. Only indices
                        // 0 to 5 have names.
                        for (int i = 0; i < HitManager.hVals.Length; i++)
                        {
                            if (HitManager.hVals[i] > 0f)
                            {
                                if (count == 0) tempLoot += "ʫ˽ ˾ ";
                                if (count > 0) { tempLoot += "/"; }

                                count++;
                                switch (i)
                                {
                                    case 0:
                                        tempLoot += "[W]" + Chronicler.dialog.LocStrings.GetLocStr(868) + "[w]";
                                        break;
                                    case 1:
                                        tempLoot += "[O]" + Chronicler.dialog.LocStrings.GetLocStr(665) + "[o]";
                                        break;
                                    case 2:
                                        tempLoot += "[L]" + Chronicler.dialog.LocStrings.GetLocStr(562) + "[l]";
                                        break;
                                    case 3:
                                        tempLoot += "[E]" + Chronicler.dialog.LocStrings.GetLocStr(873) + "[e]";
                                        break;
                                    case 4:
                                        tempLoot += "[I]" + Chronicler.dialog.LocStrings.GetLocStr(811) + "[i]";
                                        break;
                                    case 5:
                                        tempLoot += "[P]" + Chronicler.dialog.LocStrings.GetLocStr(595) + "[p]";
                                        break;
                                }
                            }
                        }
                        if (count > 0)
                        {
                            tempLoot += "\r\n";
                        }
                    }
                }

                // lootChr is the running index of loot characters. Each slot advances it by one at
                // the end of the loop, and a split-upgrade slot can advance it further, which
                // shifts later slots to later characters. Local co-op players use indices offset
                // by 10.
                int lootChr = 0;
                    for (int i = 0; i < 5; i++)
                    {
                        // Slot i reads the monster field at list position 45 + 3*i (45, 48, 51,
                        // 54, 57). The list is indexed by position, which after Read's sort
                        // follows ascending field ID.
                        int monsterFieldID = 45;
                        char c1 = 'ʨ';
                        switch (i)
                        {
                            case 0:
                                monsterFieldID = 45;
                                break;
                            case 1:
                                monsterFieldID = 48;
                                break;
                            case 2:
                                monsterFieldID = 51;
                                break;
                            case 3:
                                monsterFieldID = 54;
                                break;
                            case 4:
                                monsterFieldID = 57;
                                break;
                        }
                        // c1 is computed for every slot, but only single-item and unidentified
                        // lines use it.
                        c1 = Text.GetLootCharFromInt(lootChr + (p.IsLocalCoopPlayer() ? 10 : 0));
                        // An empty string means the slot adds no line, though lootChr still
                        // advances for it.
                        if (this.monsterField[monsterFieldID].strData != "")
                        {
                            // Whether the player has identified this drop comes from their
                            // bestiary entry for monster ID, which holds one bool per slot.
                            bool lootIdentified = p.bestiary.beastInfo[ID].drops[i];
                            string lootItemStr = this.monsterField[monsterFieldID].strData;

                            // gear_up is from 1-5, but this needs to show level up versions of those gear up items.
                            switch (lootItemStr)
                            {
                                // "gear_up1" and any other name pass through unchanged.
                                case "gear_up2":
                                    lootItemStr = "gear_phys2";
                                    break;
                                case "gear_up3":
                                    lootItemStr = "gear_phys3";
                                    break;
                                case "gear_up4":
                                    lootItemStr = "gear_phys4";
                                    break;
                                case "gear_up5":
                                    lootItemStr = "gear_phys5";
                                    break;
                            }

                            // A name missing from the loot catalog gives a negative index, and the
                            // slot is skipped without a line.
                            int lootIdx = LootCatalog.GetLootIdxOrNegative(lootItemStr);
                            if (lootIdx > -1)
                            {
                                // ˯Loot˰
                                if (first == false)
                                {
                                    // The loot header is added once, before the first listed item.
                                    // Language 0 gets a localized heading line; other languages
                                    // get only a marker.
                                    if (Game1.language == 0)
                                    {
                                        tempLoot += "˯" + Chronicler.dialog.LocStrings.GetLocStr(620) + "˰\r\n";
                                        first = true;
                                    }
                                    else
                                    {
                                        tempLoot += "˱ " + "\r\n";
                                        first = true;
                                    }
                                }

                                LootDef loot = LootCatalog.lootDef[lootIdx];
                                // Identified drops show their names. Unidentified ones show "???"
                                // and map their character to -1.
                                if (lootIdentified == true)
                                {
                                    // unique items upgrade from 1-5 stars based on monster tier.
                                    if (GameSessionMgr.gameSession.missionTierAdjustor.NeedsSplitUpgradeItemDrops(lootIdx))
                                    {
                                        // For split-upgrade items, each of upgradeCount steps
                                        // calls AdjustUpgradeItem twice, differing only in which
                                        // of two flags is set, to get a low and a high loot ID.
                                        // When the high ID is larger, both are shown as a range
                                        // that uses two characters. Example, not co-op, with
                                        // lootChr 0, upgradeCount 2 and two ranges: step 0 uses
                                        // characters 0 and 1 and lootChr reaches 2; step 1 uses 2
                                        // and 3, lootChr reaches 3, and the loop end makes it 4
                                        // for the next slot.
                                        int upgradeCount = GameSessionMgr.gameSession.missionTierAdjustor.GetUpgradeElemCount(this);
                                        for (int j = 0; j < upgradeCount; j++)
                                        {
                                            int LootID1 = GameSessionMgr.gameSession.missionTierAdjustor.AdjustUpgradeItem(lootIdx, (Chronicler.missions.Mission)null, (Character)null, true, false, false, j, this);
                                            int LootID2 = GameSessionMgr.gameSession.missionTierAdjustor.AdjustUpgradeItem(lootIdx, (Chronicler.missions.Mission)null, (Character)null, false, true, false, j, this);

                                            // The displayed title is always the low ID's item.
                                            loot = LootCatalog.lootDef[LootID1];

                                            int charIdx = lootChr + (p.IsLocalCoopPlayer() ? 10 : 0);
                                            if (LootID2 > LootID1)
                                            {
                                                tempLoot += Text.GetLootCharFromInt(charIdx) + " -  " + Text.GetLootCharFromInt(charIdx + 1) + " " + loot.title[Game1.language] + "\r\n";
                                                // Text.lootDefIdx maps each shown character index to
                                                // the loot definition it stands for. The bounds
                                                // checks skip the write when the index falls outside
                                                // the array, and the next line's check keeps charIdx
                                                // + 1 inside it.
                                                if (charIdx < MAX_TRANSLATIONS && charIdx < Text.lootDefIdx.Length) { Text.lootDefIdx[charIdx] = LootID1; }
                                                if ((charIdx + 1) < MAX_TRANSLATIONS && charIdx < Text.lootDefIdx.Length - 1) { Text.lootDefIdx[charIdx + 1] = LootID2; }
                                                lootChr++;
                                            }
                                            else
                                            {
                                                tempLoot += Text.GetLootCharFromInt(charIdx) + " " + loot.title[Game1.language] + "\r\n";
                                                if (charIdx < Text.lootDefIdx.Length) { Text.lootDefIdx[charIdx] = LootID1; }
                                            }

                                            // The extra increment between steps is skipped after
                                            // the last step, because the slot's own increment at
                                            // the loop end covers it.
                                            if (upgradeCount > j + 1)
                                            {
                                                lootChr++;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Single items use c1, the character chosen at the start
                                        // of the slot, and record the catalog index.
                                        tempLoot += c1 + " " + loot.title[Game1.language] + "\r\n";
                                        int charIdx = lootChr + (p.IsLocalCoopPlayer() ? 10 : 0);
                                        if (charIdx < Text.lootDefIdx.Length) { Text.lootDefIdx[charIdx] = lootIdx; }
                                    }
                                }
                                else
                                {
                                    tempLoot += c1 + " ???" + "\r\n";
                                    int charIdx = lootChr + (p.IsLocalCoopPlayer() ? 10 : 0);
                                    if (charIdx < Text.lootDefIdx.Length) { Text.lootDefIdx[charIdx] = -1; }
                                }
                            }
                        }

                        lootChr++;
                    }

                // ˱ is end code
                if (first == true)
                {
                    // The closing marker appears only if a loot header was written.
                    tempLoot += "˱ " + "\r\n";
                }

                // Only the text before the first '>' of the current language's description is
                // shown, so "Grey wolf>notes" shows "Grey wolf". Without a '>' the whole
                // description is appended.
                if (this.description[Game1.language].Contains(">"))
                {
                    string[] ss = this.description[Game1.language].Split('>');
                    tempLoot = tempLoot + ss[0];
                }
                else
                {
                    tempLoot = tempLoot + this.description[Game1.language];
                }
            }

            return tempLoot;
        }

        /// <summary>
        /// Read the monster def from the monster def file
        /// </summary>
        /// <param name="reader"></param>
        internal void Read(BinaryReader reader)
        {
            // Fills a definition built by a constructor that ran Init. The title and description
            // loops read as many strings as those arrays hold, and gameMonster must already exist.
            // Values are read in exactly Write's order.
            name = reader.ReadString();

            for (int i = 0; i < title.Length; i++)
            {
                title[i] = reader.ReadString();
            }

            for (int i = 0; i < description.Length; i++)
            {
                description[i] = reader.ReadString();
            }

            this.type = reader.ReadInt32();

            // The category's full field template is created as soon as the type is known. Stored
            // fields then overwrite entries with matching IDs, so fields the file lacks keep
            // template defaults, and stored fields whose IDs are missing from the template are
            // discarded.
            this.monsterField = MonsterCatalog.category[this.type].CreateFields();            

            this.subType = reader.ReadInt32();            

            this.cost = reader.ReadSingle();

            this.img = reader.ReadInt32();
            this.altImg = reader.ReadInt32();
            this.texture = reader.ReadString();
            this.def = reader.ReadString();

            // texIdx is never stored, so it resets to -1.
            this.texIdx = -1;

            this.boxWidth = reader.ReadInt32();
            this.boxHeight = reader.ReadInt32();
            this.boxSubHeight = reader.ReadInt32();

            this.shadowWidth = reader.ReadInt32();
            this.shadowHeight = reader.ReadInt32();

            // The def string is resolved to an index in CharDefMgr, which ProcessFlags uses at the
            // end to pick the character definition.
            this.gameMonster.defIdx = ProjectMage.character.def.CharDefMgr.GetDefIdx(this.def);

            // Harvest definitions have their element set to -1.
            if (this.type == MonsterCategory.TYPE_HARVEST)
            {
                this.gameMonster.monsterElem = -1;
            }

            int count = reader.ReadInt32();
            for(int i=0; i<count; i++)
            {
                // Each stored field is read in full even when no template entry matches, so the
                // stream stays aligned for what follows.
                MonsterField field = new MonsterField(reader);

                for(int j=0; j<this.monsterField.Count; j++)
                {
                    if(this.monsterField[j].ID == field.ID)
                    {
                        this.monsterField[j] = field;
                        break;
                    }
                }


            }

            // The stored flags replace any previous list rather than being appended to it.
            this.flags = new List<int>();
            int flagCount = reader.ReadInt32();
            for(int i=0; i<flagCount; i++)
            {                
                this.flags.Add(reader.ReadInt32());
            }

            //we must sort monsterfield here to prevent cross platform sort differences
            this.monsterField.Sort(
                (x, y) =>
                {
                    // For example, the harvest template lists loot count (ID 2) before probability
                    // (ID 1); after sorting, the list runs 0, 1, 2 and so on.
                    return x.ID.CompareTo(y.ID);                    
                }
                );


            // ProcessFlags runs last, after the flags, fields and defIdx are all loaded.
            this.gameMonster.ProcessFlags(ProjectMage.character.def.CharDefMgr.charDefList[this.gameMonster.defIdx]);
        }

        
    }
}
