/*
 * Queues loot a player picks up and feeds it to the pickup screen level of the player's menu as
 * parallel lists of text, icon and resource-icon entries. AddItem and StockpileLatest append to or
 * adjust the tail of the queue, while Update drains it from the head. When the level is inactive,
 * Update fills it with up to six entries and activates it. While the level is active, Update adds
 * at most one more entry per call when there is room and restarts a two-second timer, then hides
 * the level once the timer runs out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using ProjectMage.player.menu;

namespace ProjectMage.player
{
    public class PlayerPickups
    {
        /// <summary>
        /// One queued pickup; resourceLootIdx is -1 when no secondary resource icon is shown.
        /// </summary>
        struct PickupLootDef
        {
            public int lootIdx;
            public int count;
            public bool stockpile;
            public int resourceLootIdx;
            public bool resourceLootStockpile;

            public PickupLootDef(int lootIdx, int count, bool stockpile)
            {
                this.lootIdx = lootIdx;
                this.count = count;
                this.stockpile = stockpile;
                this.resourceLootIdx = -1;
                this.resourceLootStockpile = false;
            }

            public PickupLootDef(int lootIdx, int count, bool stockpile, int resourceLootIdx, bool resourceLootStockpile)
            {
                this.lootIdx = lootIdx;
                this.count = count;
                this.stockpile = stockpile;
                this.resourceLootIdx = resourceLootIdx;
                this.resourceLootStockpile = resourceLootStockpile;
            }
        }

        Player p;
        /// <summary>
        /// Seconds left before the active pickup level is hidden; set back to 2 whenever entries
        /// are shown.
        /// </summary>
        float frame;
        List<PickupLootDef> pickupLootIdx;

        /// <summary>
        /// Marks count units of the newest entry as stockpiled, and does nothing on an empty queue.
        /// If count covers the whole entry, it is flagged in place. Otherwise it is split: an entry
        /// of 5 with count 2 becomes 3 unflagged plus a new tail entry of 2 flagged. Both paths
        /// rebuild entries with the three-argument constructor, so any resource index on the tail
        /// becomes -1.
        /// </summary>
        public void StockpileLatest(int count)
        {
            if (pickupLootIdx.Count > 0)
            {
                if (count >= pickupLootIdx[pickupLootIdx.Count - 1].count)
                {
                    pickupLootIdx[pickupLootIdx.Count - 1] = new PickupLootDef(pickupLootIdx[pickupLootIdx.Count - 1].lootIdx, pickupLootIdx[pickupLootIdx.Count - 1].count, true);
                }
                else
                {
                    pickupLootIdx[pickupLootIdx.Count - 1] = new PickupLootDef(pickupLootIdx[pickupLootIdx.Count - 1].lootIdx, pickupLootIdx[pickupLootIdx.Count - 1].count - count, false);
                    // Reads the tail that was just replaced, so the new entry keeps the same loot
                    // index.
                    pickupLootIdx.Add(new PickupLootDef(pickupLootIdx[pickupLootIdx.Count - 1].lootIdx, count, true));
                }
            }
        }

        public PlayerPickups(Player p)
        {
            this.p = p;
            this.pickupLootIdx = new List<PickupLootDef>();
        }

        public void Reset()
        {
            pickupLootIdx.Clear();
        }
        public void AddItem(int idx, int count)
        {
            pickupLootIdx.Add(new PickupLootDef(idx, count, false));
        }

        public void AddItem(int idx, int count, int resourceLootIdx, bool resourceStockpile)
        {
            pickupLootIdx.Add(new PickupLootDef(idx, count, false, resourceLootIdx, resourceStockpile));
        }

        public void Update(float frameTime)
        {
            int maxItems = 6;
            LevelBase lb = p.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_PICKUP);
            if (lb.IsActive())
            {
                frame -= frameTime;
                if (frame <= 0f)
                {
                    lb.Deactivate();
                }
                // Takes in new entries only while more than 0.1 seconds remain, so a level about
                // to close gets no new lines; resetting the timer keeps it open for the added
                // line.
                if (frame > 0.1f && lb.text.Count < maxItems && pickupLootIdx.Count > 0)
                {
                    LootHero.loot.LootDef lootDef = LootHero.loot.LootCatalog.lootDef[pickupLootIdx[0].lootIdx];
                    
                    // Title in the current language, with a count suffix only when the count is
                    // above 1 and a marker suffix for stockpiled entries.
                    lb.text.Add(new StringBuilder(lootDef.title[Game1.language] + (pickupLootIdx[0].count > 1 ? " x " + pickupLootIdx[0].count.ToString() : "") + (pickupLootIdx[0].stockpile? " ˼ ˄":"")));

                    lb.icons.Add(lootDef.img);
                    // The numbers list carries the resource loot's image index, or -1 when there
                    // is none.
                    lb.numbers.Add(pickupLootIdx[0].resourceLootIdx > -1? LootHero.loot.LootCatalog.lootDef[pickupLootIdx[0].resourceLootIdx].img: -1);

                    pickupLootIdx.RemoveAt(0);
                    frame = 2f;
                }
            }
            else
            {
                if (pickupLootIdx.Count > 0)
                {
                    // Fresh lists replace what the previous display held, so lines already shown
                    // are not repeated.
                    lb.text = new List<StringBuilder>();
                    lb.icons = new List<int>();
                    lb.numbers = new List<int>();

                    // Shows at most six entries at once, and the rest stay queued for a later
                    // batch.
                    int end = maxItems;
                    if (end > pickupLootIdx.Count)
                    {
                        end = pickupLootIdx.Count;
                    }

                    for (int i = 0; i < end; ++i)
                    {
                        if (i < pickupLootIdx.Count)
                        {
                            LootHero.loot.LootDef lootDef = LootHero.loot.LootCatalog.lootDef[pickupLootIdx[0].lootIdx];

                            lb.text.Add(new StringBuilder(lootDef.title[Game1.language] + (pickupLootIdx[0].count > 1 ? " x " + pickupLootIdx[0].count.ToString() : "") + (pickupLootIdx[0].stockpile? " ˼ ˄":"")));

                            lb.icons.Add(lootDef.img);
                            lb.numbers.Add(pickupLootIdx[0].resourceLootIdx > -1? LootHero.loot.LootCatalog.lootDef[pickupLootIdx[0].resourceLootIdx].img: -1);

                            // Removes the head each time, so index 0 gives the next queued entry
                            // on every pass.
                            pickupLootIdx.RemoveAt(0);
                        }
                    }

                    lb.Activate();
                    frame = 2f;
                }
            }
        }
    }
}
