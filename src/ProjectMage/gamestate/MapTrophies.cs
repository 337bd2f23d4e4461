/*
 * Tracks which map trophy items the players currently hold. Init builds one entry per item listed
 * under every sub-flag definition named "Map Trophy". UpdateUnlocks recomputes each entry's flag
 * from the main player's equipment and, in co-op, the partner's. IsUnlocked and IsAnyUnlocked only
 * read those cached flags, so UpdateUnlocks must run for them to reflect current holdings. Each
 * public method runs Init first if it has not run yet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;

namespace ProjectMage.gamestate
{
    public class MapTrophies
    {
        public bool initialized;
        /// <summary>
        /// Entries follow catalog order, and a position in this list is the idx that IsUnlocked
        /// takes.
        /// </summary>
        List<MapTrophy> mapTrophy;
        public MapTrophies()
        {
            initialized = false;
        }
        public void Init()
        {
            // Init builds a fresh list on each call, so running it again discards any unlock flags
            // set so far.
            mapTrophy = new List<MapTrophy>();
            foreach (Cartographer.TextureSheet.subflags.SubFlagDef sfDef in Cartographer.TextureSheet.subflags.SubFlagDefCatalog.flagDefs)
            {
                if(sfDef.name == "Map Trophy")
                {
                    if(sfDef.itemList != null && sfDef.itemList.Count > 0)
                    {
                        for(int i=0;i<sfDef.itemList.Count;i++)
                        {
                            // The first field of each item entry is looked up by name in the loot
                            // catalog.
                            int lootIdx = LootHero.loot.LootCatalog.GetLootIdxOrNegative(sfDef.itemList[i][0]);
                            mapTrophy.Add(new MapTrophy(lootIdx, false));
                        }
                    }
                }
            }
            initialized = true;
        }
        public void UpdateUnlocks()
        {
            if(!initialized)
            {
                Init();
            }
            for(int i=0;i<mapTrophy.Count;i++)
            {
                // The flag is cleared first, so an item that neither player still holds relocks on
                // this pass. A trophy counts as unlocked if either player holds at least one.
                mapTrophy[i].unlocked = false;
                if (ProjectMage.player.PlayerMgr.GetMainPlayer().equipment.GetItemCount(mapTrophy[i].lootIdx) > 0)
                {
                    mapTrophy[i].unlocked = true;
                }
                else if(ProjectMage.player.PlayerMgr.IsLocalOrRemoteCoopMode() && ProjectMage.player.PlayerMgr.GetLocalOrRemoteCoopPlayer().equipment.GetItemCount(mapTrophy[i].lootIdx) > 0)
                {
                    mapTrophy[i].unlocked = true;
                }
            }
        }
        public bool IsUnlocked(int idx)
        {
            if(!initialized)
            {
                Init();
            }
            // Out-of-range indices, including negatives, return false rather than throwing.
            if(idx >= 0 && idx < mapTrophy.Count)
            {
                return mapTrophy[idx].unlocked == true;
            }
            return false;
        }
        public bool IsAnyUnlocked()
        {
            if(!initialized)
            {
                Init();
            }
            for(int i=0;i<mapTrophy.Count;i++)
            {
                if(mapTrophy[i].unlocked)
                {
                    return true;
                }
            }
            return false;
        }

        class MapTrophy
        {
            public int lootIdx;
            public bool unlocked;
            public MapTrophy(int lootIdx, bool unlocked)
            {
                this.lootIdx = lootIdx;
                this.unlocked = false;
            }
        }
    }
}
