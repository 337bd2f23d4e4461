/*
 * Builds the single text block a dialog-choice menu shows, one wrapped line per option, and plays
 * the select sound whenever the highlighted row changes. Each option first has its gender
 * placeholders resolved for the player. An optional item requirement written after a '|' is then
 * removed and replaced by a localized suffix that names the item. If the player holds none of that
 * item, the line also starts with a fixed marker character.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Chronicler.dialog;
using Common;
using ProjectMage.character;
using ProjectMage.hud;
using LootHero.loot;
using ProjectMage.player;

namespace ProjectMage.player.menu.levels
{
    public class LevelDialogOptions : LevelBase
    {
        public LevelDialogOptions(string strScreen, Player player)
        {
            Init(strScreen, player);
        }

        /// <summary>
        /// Overwrites the caller's array entries in place with the gender-processed text, so the
        /// caller sees the processed strings afterwards.
        /// </summary>
        public void SetText(string[] options)
        {
            blockText = new List<StringBuilder[]>();
            blockText.Add(new StringBuilder[options.Length]);

            for (int i = 0; i < options.Length; i++)
            {
                options[i] = WordWrap.ProcessGender(options[i], player); // player gender stuff
            }

            for (int i = 0; i < options.Length; i++)
            {
                bool lootCriteriaMet = false;
                int lootIdx = -1;
                string displayOption = options[i];

                // handle requirements
                if (displayOption.Contains('|'))
                {
                    var pieces = displayOption.Split('|');
                    displayOption = pieces[0];

                    // Only a single "text|item" split counts as a requirement; with more pipes the
                    // text before the first pipe is kept and no suffix is added.
                    if (2 == pieces.Length)
                    { // we have a requirement
                        // An item name the catalog does not know yields a negative index, which
                        // leaves the option as plain text with no suffix.
                        lootIdx = LootCatalog.GetLootIdxOrNegative(pieces[1]);
                        if (lootIdx > -1)
                        {
                            if (player.equipment.GetItemCount(pieces[1], false) > 0)
                            {
                                lootCriteriaMet = true;
                            }
                        }
                    }
                }
                if (lootIdx > -1)
                {
                    if (lootCriteriaMet == true)
                    {
                        displayOption = displayOption + " " + LocStrings.GetLocStr(674).Replace("*", LootCatalog.lootDef[lootIdx].title[Game1.language]);
                    }
                    else
                    {
                        displayOption = "˜" + displayOption + " " + LocStrings.GetLocStr(830).Replace("*", LootCatalog.lootDef[lootIdx].title[Game1.language]);
                    }
                }

                // The very wide limit of 5000 keeps each option on one line, so only the first
                // wrapped element is stored.
                StringBuilder[] sentences = WordWrap.Wrap(player, displayOption, 5000, 0);
                blockText[0][i] = sentences[0]; // only 1 sentence, ever
            }
        }

        public override void Update(Character character, float frameTime)
        {
            // Captured before the base update so a cursor move made there can be detected and
            // answered with the select sound.
            int lastSelY = selY;

            base.Update(character, frameTime);

            if (lastSelY != selY)
            {
                PlaySelect();
            }
        }
    }
}
