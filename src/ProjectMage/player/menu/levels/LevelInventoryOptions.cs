/*
 * Builds and runs the small options popup for one inventory item. SetText picks which option
 * string ids to offer from the item's loot type and flags, whether it is equipped, and the intro
 * state, and stores their labels. Update acts on the id under the cursor. Closing unfreezes the
 * level for screen 16, while equipping or a successful destroy deactivates that level instead;
 * equipping also opens the loadout level in a matching equip mode.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using ProjectMage.character;
using ProjectMage.map;
using ProjectMage.map.arena;
using ProjectMage.gamestate;
using Chronicler.dialog;
using Chronicler.missions;
using Bestiary.monsters;
using LootHero.loot;

namespace ProjectMage.player.menu.levels
{
    public class LevelInventoryOptions : LevelBase
    {
        /// <summary>
        /// Localized string ids of the offered options; each id also selects the action in Update.
        /// </summary>
        List<int> options;
        /// <summary>
        /// Inventory index of the item; SetText must run before Update acts on it.
        /// </summary>
        public int itemIdx;
        public LevelInventoryOptions(string strScreen, Player player)
        {
            Init(strScreen, player);
        }
        public void SetText(int itemIdx)
        {
            this.itemIdx = itemIdx;
            PlayerItem pi = player.equipment.invItem[itemIdx];

            blockText = new List<StringBuilder[]>();
            invItem = new List<int>();
            invItem.Add(itemIdx);

            options = new List<int>();
            LootDef ld = LootCatalog.lootDef[pi.lootIdx];

            // Set when the item occupies any equipped slot; for types 0, 1, 2 and 6 it leaves only
            // option 762.
            bool namingNC = false;
            for (int n = 0; n < player.equipment.equippedItem.Length; n++)
            {
                if (player.equipment.equippedItem[n] == itemIdx)
                {
                    namingNC = true;
                }
            }

            // During the intro, phase 0 or a weapon with subType 12 in the weapon slot also sets
            // it.
            if (IntroManager.active)
            {
                if (IntroManager.phase == 0)
                    namingNC = true;
                else if (!CanRemoveOrSwap())
                    namingNC = true;
            }

            switch (ld.type)
            {
                case 0:
                case 1:
                case 2:
                case 6:
                    if (namingNC)
                        options.Add(762);
                    else
                        options.Add(761);
                    break;
                // Type 3 ignores namingNC: flag 25 offers only 762; otherwise 761 is offered, plus
                // 763 unless flag 3 is set.
                case 3:
                    if (ld.flags.Contains(25))
                    {
                        options.Add(762);
                    }
                    else
                    {
                        options.Add(761);
                        if (!ld.flags.Contains(3))
                            options.Add(763);
                    }
                    break;
                case 4:
                    options.Add(762);
                    break;
            }
            // Any type without a case leaves the list empty, so 762 is added and the list is never
            // empty.
            if (options.Count == 0)
                options.Add(762);
            // One label per option in the same order, so selY indexes both lists.
            blockText.Add(new StringBuilder[options.Count]);
            for (int n = 0; n < options.Count; n++)
            {
                blockText[0][n] = LocStrings.GetLocString(options[n]);
            }
        }

        private bool CanRemoveOrSwap()
        {
            // Returns false only when the weapon slot holds an item whose loot subType is 12; an
            // empty slot (-1) allows removing or swapping.
            if (player.equipment.equippedItem[player.equipment.GetWeaponSlotIdx()] > -1)
            {
                PlayerItem pi = player.equipment.invItem[player.equipment.equippedItem[player.equipment.GetWeaponSlotIdx()]];
                if (LootCatalog.lootDef[pi.lootIdx].subType == 12)
                    return false;
            }
            return true;
        }

        private void ReturnLevel()
        {
            // Unfreezes the level for screen 16 beneath before closing this popup.
            player.menu.GetLevelByScreen(16).frozen = false;
            Deactivate();
        }

        public override void Update(Character character, float frameTime)
        {
            // base.Update moves selY; comparing with the old value plays the cursor sound only on
            // an actual move.
            int oldSelY = selY;
            base.Update(character, frameTime);
            if (selY != oldSelY)
                PlaySelect();
            if (CanInput())
            {
                if (player.keys.keyCancel)
                {
                    PlayCancel();
                    ReturnLevel();
                }
                if (player.keys.keyAccept)
                {
                    // Ignores accept when selY lies beyond the built option list.
                    if (options != null && selY < options.Count)
                    {
                        switch (options[selY])
                        {
                            case  762: //no
                                PlayCancel();
                                ReturnLevel();
                                break;

                            case 760: //remove
                                PlayConfirm();
                                ReturnLevel();
                                break;

                            case 761: //equip                        
                                PlayConfirm();
                                // The screen 16 level is deactivated outright, not unfrozen,
                                // because the loadout level takes its place.
                                player.menu.GetLevelByScreen(16).Deactivate();
                                LevelLoadout levelLoadout = (LevelLoadout)player.menu.GetLevelByScreen(9);
                                levelLoadout.quickVersion = false;

                                PlayerItem pi = player.equipment.invItem[itemIdx];
                                LootDef ld = LootCatalog.lootDef[pi.lootIdx];
                                // equipMode stays -1 for any type/subType pair without a case,
                                // such as type 0 with subType 4. Type 6 subTypes 0 through 5 map
                                // to 8, 9, 7, 10, 11 and 12.
                                levelLoadout.equipMode = -1;
                                switch (ld.type)
                                {
                                    case 0:
                                        switch (ld.subType)
                                        {
                                            case 0:
                                                levelLoadout.equipMode = 0;
                                                break;
                                            case 1:
                                                levelLoadout.equipMode = 1;
                                                break;
                                            case 3:
                                                levelLoadout.equipMode = 3;
                                                break;
                                            case 2:
                                                levelLoadout.equipMode = 2;
                                                break;
                                        }
                                        break;
                                    case 6:
                                        switch (ld.subType)
                                        {
                                            case 0:
                                                levelLoadout.equipMode = 8;
                                                break;
                                            case 2:
                                                levelLoadout.equipMode = 7;
                                                break;
                                            case 1:
                                                levelLoadout.equipMode = 9;
                                                break;
                                            case 3:
                                                levelLoadout.equipMode = 10;
                                                break;
                                            case 4:
                                                levelLoadout.equipMode = 11;
                                                break;
                                            case 5:
                                                levelLoadout.equipMode = 12;
                                                break;
                                        }
                                        break;
                                    case 1:
                                        levelLoadout.equipMode = 5;
                                        break;
                                    case 2:
                                        levelLoadout.equipMode = 4;
                                        break;
                                    case 3:
                                        levelLoadout.equipMode = 6;
                                        break;
                                }
                                
                                // The loadout level is activated, then its first valid component
                                // is selected, then this popup closes.
                                levelLoadout.Activate();
                                levelLoadout.SelectFirstValidComponent();
                                Deactivate();
                                break;

                            case 763: //destroy                       
                                // Destroying works only while GetIdleOrRunning reports true for
                                // the character; otherwise only the cancel sound plays.
                                if (MonsterCatalog.monsterDef[character.monsterIdx].gameMonster.GetIdleOrRunning(character))
                                {
                                    PlayConfirm();
                                    // A successful UseItem closes both the screen 16 level and
                                    // this popup; a failure returns to the screen 16 level.
                                    if (player.equipment.UseItem(character, itemIdx, true, false))
                                    {
                                        player.menu.GetLevelByScreen(16).Deactivate();
                                        Deactivate();
                                    }
                                    else
                                        ReturnLevel();
                                }
                                else
                                    PlayCancel();
                                break;
                        }
                    }
                }
            }
        }
    }
}
