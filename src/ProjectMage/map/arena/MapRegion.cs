/*
 * A named map area: its rectangle comes from a segment's visible bounds, and its key is looked up
 * in DialogMgr.locStrings to get the matching index. IsWithin tests a character's location or a
 * point against the rectangle.
 */
using Common;
using ProjectMage.character;
using SalmonMaps.map;
using System;

namespace ProjectMage.map.arena
{
    public class MapRegion
    {
        public Rectangle rect;
        public string key;
        public int locStrIdx;

        public MapRegion(Seg seg, string key)
        {
            seg.UpdateVisRect();
            rect = new Rectangle((int)(seg.loc.X + seg.visTL.X), (int)(seg.loc.Y + seg.visTL.Y), (int)(seg.visBR.X - seg.visTL.X), (int)(seg.visBR.Y - seg.visTL.Y));
            this.key = key;
            this.locStrIdx = 390;
            // Later matches overwrite earlier ones, so the last entry whose orig equals key wins.
            // If nothing matches, the index stays 390 and the missing key is written to the
            // console.
            for (int i = 0; i < Chronicler.dialog.DialogMgr.locStrings.Count; i++)
            {
                if (Chronicler.dialog.DialogMgr.locStrings[i].orig == key)
                {
                    locStrIdx = i;
                }
            }
            if (locStrIdx == 390)
            {
                hud.GameConsole.WriteLine("Missing area string: " + key, true);
            }
        }

        internal bool IsWithin(Character c)
        {
            return rect.Contains(c.loc);
        }

        internal bool IsWithin(Vector2 v)
        {
            return rect.Contains(v);
        }
    }
}
