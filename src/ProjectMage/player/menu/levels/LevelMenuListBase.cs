/*
 * Base for list menus. CreateList turns a dictionary of icon number to label into parallel rows:
 * label i goes to blockText[dataIdx][i] and icon i to icons[i], following the dictionary's
 * enumeration order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ProjectMage.player.menu.levels
{
    public class LevelMenuListBase : LevelBase
    {
        public override void Init(string strScreen, Player player)
        {
            base.Init(strScreen, player);
        }

        public virtual void CreateList(int dataIdx, Dictionary<int, string> items)
        {
            icons = new List<int>();
            if (blockText == null)
            {
                blockText = new List<StringBuilder[]>();
            }
            // blockText is padded with empty arrays up to dataIdx; for example, dataIdx 2 on an
            // empty list adds three.
            while (blockText.Count <= dataIdx)
            {
                blockText.Add(new StringBuilder[0]);
            }
            blockText[dataIdx] = new StringBuilder[items.Count];
            foreach (KeyValuePair<int, string> data in items)
            {
                blockText[dataIdx][icons.Count] = new StringBuilder(data.Value);
                icons.Add(data.Key);
            }
        }
    }
}
