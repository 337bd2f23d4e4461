/*
 * Builds and queries the map's trigger zones. Process clears the list and rebuilds it from the
 * segments of layers 15 and 5. Each "Map Trigger" sub-flag on a segment's sprite cell becomes a
 * zone of the type its item name selects. GetTriggerIntersect then returns the list index of the
 * first zone containing a point. Zones are a snapshot taken by Process, so moving segments
 * afterwards does not move them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using SalmonMaps.map;

namespace ProjectMage.map.triggers
{
    public class MapTriggers
    {
        private Map map;
        public List<MapTrigger> trigger;

        public MapTriggers(Map map)
        {
            this.map = map;
            trigger = new List<MapTrigger>();
        }

        /// <summary>
        /// Returns the first matching index in list order, or -1. The index equals the trigger's ID
        /// while the list holds only what Process added.
        /// </summary>
        public int GetTriggerIntersect(Common.Vector2 loc)
        {
            for (int i = 0; i < trigger.Count; i++)
            {
                // The bounds are strict, so a point on the edge is outside.
                if (
                    loc.X > trigger[i].rect.X &&
                    loc.Y > trigger[i].rect.Y &&
                    loc.X < trigger[i].rect.Right &&
                    loc.Y < trigger[i].rect.Bottom)
                {
                    // While the session's closedRunes is set, rune and evil-rune zones are passed
                    // over, so an overlapping zone later in the list can still match.
                    if ((trigger[i].type == MapTrigger.TRIGGER_RUNES ||
                        trigger[i].type == MapTrigger.TRIGGER_EVIL_RUNES) &&
                        gamestate.GameSessionMgr.gameSession.closedRunes)
                    {
                        continue;
                    }
                    return i;
                }
            }

            return -1;
        }

        public void Process()
        {
            // Clearing first keeps IDs equal to list positions on each rebuild.
            trigger.Clear();
            // Layer 15 is scanned first, so its zones get the lower IDs and win overlaps in
            // GetTriggerIntersect.
            for (int i = 0; i < 2; i++)
            {
                SalmonMaps.map.Layer l;

                if (i == 0)
                {
                    l = map.layer[15];
                }
                else
                {
                    l = map.layer[5];
                }

                for (int sIdx = 0; sIdx < l.seg.Length; sIdx++)
                {
                    SalmonMaps.map.Seg seg = l.seg[sIdx];

                    // The sprite cell comes from the segment's own texture and image index.
                    Cartographer.TextureSheet.XSprite s = texturesheet.Textures.tex[seg.textureIdx].cell[seg.idx];

                    if (s.subFlags != null)
                    {
                        foreach (Cartographer.TextureSheet.subflags.XSpriteSubFlag f in s.subFlags)
                        {
                            Cartographer.TextureSheet.subflags.SubFlagDef fd = Cartographer.TextureSheet.subflags.SubFlagDefCatalog.flagDefs[f.flagDefIdx];

                            if (fd.name == "Map Trigger")
                            {
                                // Only item-list flags (indexType0 4) are read; index0 picks the
                                // item whose first string names the zone type, and unknown names
                                // add nothing.
                                if (fd.indexType0 == 4)
                                {
                                    switch (fd.itemList[f.index0][0])
                                    {
                                        case "Levup":
                                            AddTrigger(seg, MapTrigger.TRIGGER_LEV_UP);
                                            break;
                                        case "Smith":
                                            AddTrigger(seg, MapTrigger.TRIGGER_CRAFTING);
                                            break;
                                        case "Upgrade":
                                            AddTrigger(seg, MapTrigger.TRIGGER_UPGRADES);
                                            break;
                                        case "Enhance":
                                            AddTrigger(seg, MapTrigger.TRIGGER_ENHANCE);
                                            break;
                                        case "Chest":
                                            AddTrigger(seg, MapTrigger.TRIGGER_CHEST);
                                            break;
                                        case "Runes":
                                            AddTrigger(seg, MapTrigger.TRIGGER_RUNES);
                                            break;
                                        case "Evil Runes":
                                            AddTrigger(seg, MapTrigger.TRIGGER_EVIL_RUNES);
                                            break;
                                        case "Coop Runes":
                                            AddTrigger(seg, MapTrigger.TRIGGER_COOP_RUNES);
                                            break;
                                        case "Door":
                                            AddTrigger(seg, MapTrigger.TRIGGER_DOOR);
                                            break;
                                        case "Portal":
                                            AddTrigger(seg, MapTrigger.TRIGGER_PORTAL);
                                            break;
                                        case "Secret Door":
                                            AddTrigger(seg, MapTrigger.TRIGGER_SECRET_DOOR);
                                            break;

                                        case "Tut Ledge Climb":
                                            AddTrigger(seg, MapTrigger.TRIGGER_TUT_LEDGE_CLIMB);
                                            break;
                                        case "Tut Ledge Up":
                                            AddTrigger(seg, MapTrigger.TRIGGER_TUT_LEDGE_UP);
                                            break;
                                        case "Tut Ledge Drop":
                                            AddTrigger(seg, MapTrigger.TRIGGER_TUT_LEDGE_DROP);
                                            break;
                                        case "Tut Wall Jump":
                                            AddTrigger(seg, MapTrigger.TRIGGER_TUT_WALL_JUMP);
                                            break;
                                        case "Tut Attack":
                                            AddTrigger(seg, MapTrigger.TRIGGER_TUT_ATTACK);
                                            break;
                                        case "Tut Ranged":
                                            AddTrigger(seg, MapTrigger.TRIGGER_TUT_RANGED);
                                            break;
                                        case "Tut Sprint":
                                            AddTrigger(seg, MapTrigger.TRIGGER_TUT_SPRINT);
                                            break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private void AddTrigger(SalmonMaps.map.Seg seg, int type)
        {
            // Always refreshes the visible rectangle, unlike Smashable.Init.
            seg.UpdateVisRect();
            // Each coordinate is cast to int, truncating toward zero: loc (100.7, 50) with visTL
            // (-10, -20) and visBR (30, 40) gives X 90, Y 30, width 40 and height 60.
            Rectangle rect = new Rectangle(
                (int)(seg.loc.X + seg.visTL.X),
                (int)(seg.loc.Y + seg.visTL.Y),
                (int)(seg.visBR.X - seg.visTL.X),
                (int)(seg.visBR.Y - seg.visTL.Y));

            // The ID is the count before adding, which is the new zone's index.
            MapTrigger t = new MapTrigger(trigger.Count, type, rect);
            trigger.Add(t);
        }
    }
}
