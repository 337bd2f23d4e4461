/*
 * Menu level showing one line of interaction text; SetText replaces the whole text list with a
 * single entry holding the given string.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Common;
using ProjectMage.character;
using ProjectMage.player;

namespace ProjectMage.player.menu.levels
{
    public class LevelInteract : LevelBase
    {
        public LevelInteract(string strScreen, Player player)
        {
            Init(strScreen, player);
        }

        public void SetText(String text)
        {
            this.text = new List<StringBuilder>();
            this.text.Add(new StringBuilder(text));
        }
    }
}
