/*
 * A fixed pool of 128 MapPickup objects, with the live ones packed into slots 0 to totalPickups-1.
 * Adding fills the next slot, and removing swaps the removed pickup with the last live one, so
 * slot order changes. Draw renders free pickups in an additive sprite pass and then returns to
 * alpha blending.
 */
using Common;
using ProjectMage.character;

namespace ProjectMage.map.pickups
{
    public class MapPickups
    {
        public MapPickup[] pickup;
        public int         totalPickups;
        public const int   MAX_PICKUPS = 128;

		public MapPickups()
        {
            pickup = new MapPickup[MAX_PICKUPS];
            for (int i = 0; i < pickup.Length; i++)
            {
                pickup[i] = new MapPickup();
            }
		}

		/// <summary>
		/// Parses an optional "/count" suffix (a bad count becomes 0) and adds the pickup without a
		/// starburst. Unlike MapPickup.AddLoot, it does not rename gear_up items.
		/// </summary>
		public int AddUnparsedPickup(Vector2 loc, string loot, int targTier = 0)
        {
            //loot is <string>
            //loot is <string>/<count>

			int count = 1;
			if (loot.Contains("/"))
            {
				string[] split = loot.Split('/');
				if (split.Length > 1)
                {
					loot = split[0];
					System.Int32.TryParse(split[1], out count);
				}
			}

			return AddPickup(loc, loot, count, targTier, false);
		}

        public int AddPickup(Vector2 loc, string loot, int count, int targTier = 0, bool starburst = true)
        {
            int lootIdx = LootHero.loot.LootCatalog.GetLootIdx(loot);

            if (lootIdx > -1)
            {
                return AddPickup(loc, lootIdx, count, targTier, starburst);
            }
            return -1;
        }

        /// <summary>
        /// At most 127 pickups can be added this way; at totalPickups 127 the method returns -1. On
        /// success it returns the new slot index.
        /// </summary>
        public int AddPickup(Vector2 loc, int lDefIdx, int count, int targTier = 0, bool starburst = true)
        {
            if (totalPickups < pickup.Length-1)    // Reserve last one for flying
            {
                pickup[totalPickups].Init(loc, lDefIdx, count, targTier, starburst);
                totalPickups++;
                return totalPickups-1;
            }
            return -1;
        }

        public void RemovePickup(int idx)
        {
            // The last live pickup moves into idx, and the freed object moves to the end to be
            // reused later.
            MapPickup temp  = pickup[idx];
            pickup[idx]     = pickup[totalPickups-1];
            pickup[totalPickups-1] = temp;
            totalPickups--;
        }

        public void Draw()
        {
            SpriteTools.End();
            SpriteTools.BeginAdditive();
            for (int i = 0; i < totalPickups; i++)
            {
                if (pickup[i].charIdx < 0)
                {
                    pickup[i].Draw();
                }
            }
            SpriteTools.End();
            SpriteTools.BeginAlpha();
        }

        public void Update(float frameTime)
        {
            // Only the highest-index pickup whose character no longer points back at it is removed
            // on each call. Any others wait for later frames.
            int delIdx = -1;

            for (int i = 0; i < totalPickups; i++)
            {
                pickup[i].Update(frameTime);

				if (pickup[i].charIdx > -1)
                {
                    if (CharMgr.character[pickup[i].charIdx].pickupIdx != i)
                    {
                        delIdx = i;
                    }
                }
            }

            if (delIdx > -1)
            {
                RemovePickup(delIdx);
            }
        }

        public void RecheckGrounded()
        {
            for (int i = 0; i < totalPickups; i++)
            {
                if (pickup[i].grounded)
                {
                    pickup[i].RecheckGrounded();
                }
            }
        }
    }
}
