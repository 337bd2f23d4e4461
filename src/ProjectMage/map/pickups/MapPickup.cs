/*
 * A single loot pickup on the map: one or more loot entries with a rarity, shown as a tinted coin
 * with rotating rays and sparks. Init fills the pickup and sets its rarity, and optionally plays a
 * pickup sound and a burst of particles. Update lets a free pickup hang for a short while, then
 * fall until it lands, and emits sparks while it is near the scroll position. A pickup attached to
 * a character (charIdx > -1) does not fall, is not drawn by MapPickups, and emits comet sparks.
 */
using System;
using System.Collections.Generic;
using LootHero.loot;
using ProjectMage.sfx;
using Common;
using ProjectMage.character;
using ProjectMage.director;
using ProjectMage.gamestate;
using ProjectMage.particles;
using ProjectMage.texturesheet;
using ProjectMage.player;

namespace ProjectMage.map.pickups
{
    public class MapPickup
    {
		/// <summary>
		/// One PlayerItem is shared by all pickups and reused on each artifact Init to work out an
		/// artifact's upgrade and rarity, so its contents come from whichever Init ran last.
		/// </summary>
		private static PlayerItem playerItem;

        public struct LootPickup
        {
            public int count;
            public int lDefIdx;
            public int upgrade;
            public LootPickup(int lDefIdx, int count, int upgrade)
            {
                this.lDefIdx  = lDefIdx;
                this.count    = count;
                this.upgrade  = upgrade;
            }
        }

        public const int RARITY_COMMON     = 0;
        public const int RARITY_RARE       = 1;
        public const int RARITY_VERY_RARE  = 2;
        public const int RARITY_LEGENDARY  = 3;
        public const int RARITY_EPIC       = 4;

        private const int SPRITE_RAY     = 17;
        private const int SPRITE_SPARK   = 21;
        private const int PARTICLE_STAR  = 2;
        private const int PARTICLE_COMET = 5;

        public Vector2 loc;
        public Vector2 traj;
        public float   hangTime;
        public bool    grounded;
        public int     rarity;
        public List<LootPickup> lootPickup;

        /// <summary>
        /// The animation phase, kept in the range 0 to 1; it drives both the ray cycle and the
        /// spark timing.
        /// </summary>
        private float frame;

		public int charIdx; // if >-1 we are an item "dropped" from a character

		private static Rand Rand = new Rand();
    
        public MapPickup()
        {
            lootPickup = new List<LootPickup>();
        }

        public void Draw()
        {
            // Rarity tints the coin and rays: common is grey, rare keeps only red at full, very
            // rare and legendary each dim one channel, and epic dims two and draws at 1.5 times
            // the size.
            float r = 1.0f;
            float g = 1.0f;
            float b = 1.0f;
            float scale = 1.0f;

            switch (rarity)
            {
            case RARITY_COMMON:
                r = 0.75f;
                g = 0.75f;
                b = 0.75f;
                break;
            case RARITY_RARE:
                r = 0.25f;
                g = 0.25f;
                break;
            case RARITY_VERY_RARE:
                g = 0.25f;
                break;
            case RARITY_LEGENDARY:
                b = 0.25f;
                break;
            case RARITY_EPIC:
                g = 0.5f;
                b = 0.25f;
                scale = 1.5f;
                break;
            }

            Vector2 sLoc = ScrollManager.GetScreenLoc(loc);
            float colDepth = ScrollManager.cannedDepth[0] * 0.1f * scale;
            Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, (int) Particle.SPRITE_COIN, new Vector2(1, 1) * colDepth, 0, r, g, b, 1, 0.65005f);
            
            // Eight rays each take a phase offset of i/8. Sprites repeat 17 to 20, and a ray is
            // drawn only in the upper half of its triangle-wave cycle, fading in up to 0.75. For
            // example, with i=3 and frame=0.2, f=0.575 and hoo=0.85, so the ray is drawn at full
            // alpha 0.25 and width 5.1 times colDepth.
            for (int i = 0; i < 8; i++)
            {
                int    sprite = SPRITE_RAY + (i % 4);
                float  f      = i / 8f + frame;
                f -= (int) f;

                float  hoo    = f < 0.5f ? f : 1 - f;
                hoo *= 2;

                float a = 0.25f;
                if (hoo > 0.5f)
                {
                    if (hoo < 0.75f)
                    {
                        a *= (hoo - 0.5f) * 4;
                    }

                    Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, sprite, colDepth * new Vector2(hoo * 6, 5), (float) -Math.PI / 2.0f + (f - 0.5f) * 0.2f, r * a, g * a, b * a, 1, 0.65005f);
                }
            }
        }

        /// <summary>
        /// Appends another loot entry from "name" or "name/count". Only in the "/" form are
        /// gear_up1 to gear_up5 renamed to gear_phys1 to gear_phys5, so "gear_up2/3" adds three
        /// gear_phys2. A count that fails to parse becomes 0. Lamp, necklace and ring artifacts are
        /// rejected here with a console message.
        /// </summary>
        internal void AddLoot(string loot, int targTier)
        {
            int lootIdx = -1;
            int count   = 1;
			if (loot.Contains("/"))
            {
				string[] split = loot.Split('/');
				if (split.Length > 1)
                {
					loot = split[0];
					Int32.TryParse(split[1], out count);

					switch (loot)
                    {
					case "gear_up1":
						loot = "gear_phys1";
						break;
					case "gear_up2":
						loot = "gear_phys2";
						break;
					case "gear_up3":
						loot = "gear_phys3";
						break;
					case "gear_up4":
						loot = "gear_phys4";
						break;
					case "gear_up5":
						loot = "gear_phys5";
						break;
					}

					lootIdx = LootCatalog.GetLootIdx(loot);
				}
			}
			else
            {
				lootIdx = LootCatalog.GetLootIdx(loot);
			}

			if (lootIdx > -1)
            {
                int upgrade = LootCatalog.GetBaseUpgrade(lootIdx);

                LootDef lootDef = LootCatalog.lootDef[lootIdx];
                if (lootDef.type == LootDef.TYPE_ARTIFACT)
                {
                    if (lootDef.subType == LootDef.SUBTYPE_LAMP || 
                        lootDef.subType == LootDef.SUBTYPE_NECKLACE || 
                        lootDef.subType == LootDef.SUBTYPE_RING)
                    {
                        ProjectMage.hud.GameConsole.WriteLine("Artifact must be first item.", true);
                        return;
                    }
                }

				lootPickup.Add(new LootPickup(lootIdx, count, upgrade));
			}
		}

        /// <summary>
        /// Resets the pickup to hold a single loot entry. Rarity stays common except for armor,
        /// shields, weapons and artifacts.
        /// </summary>
        public void Init(Vector2 loc, int lDefIdx, int count, int targTier = 0, bool starburst = true)
        {
            frame    = 0;
            grounded = false;
            this.loc = loc;
            traj     = new Vector2();

            // A random hang of 0 to 1 seconds before the pickup starts to fall.
            hangTime = Rand.GetRandomFloat(0, 1);

            lootPickup.Clear();
            int upgrade = LootCatalog.GetBaseUpgrade(lDefIdx);
            lootPickup.Add(new LootPickup(lDefIdx, count, upgrade));

            rarity   = RARITY_COMMON;

			LootDef lootDef = LootCatalog.lootDef[lDefIdx];
			charIdx = -1;

			switch (lootDef.type)
            {
			    case LootDef.TYPE_ARMOR:
			    case LootDef.TYPE_SHIELD:
			    case LootDef.TYPE_WEAPON:
				    {
					    rarity = lootDef.GetRarity(null);
				    }
				    break;
                case LootDef.TYPE_ARTIFACT:
               {
                if (playerItem == null)
                    playerItem = new PlayerItem(lDefIdx);


                // The shared item is re-aimed at this loot, and its upgrade is zeroed before
                // Populate rolls values for targTier. The resulting upgrade then replaces the base
                // upgrade in the entry just added.
                playerItem.lootIdx = lDefIdx;
                playerItem.upgrade = 0;

                if (playerItem.artifactData != null)
                    playerItem.artifactData.Populate(playerItem, Rand, targTier);

                upgrade = playerItem.upgrade;
                lootPickup[lootPickup.Count - 1] = new LootPickup(lDefIdx, count, upgrade);

                rarity  = lootDef.GetRarity(playerItem);

               }
                break;
			}

			if (starburst)
            {
                // Timer 4 limits the pickup sound to at most one every 0.1 seconds, however many
                // pickups spawn at once.
                if (Sound.CanPlayTimerSnd(4))
                {
                    Sound.PlaySnd(Sound.sfxIdx, "pickup", loc);
			        Sound.SetTimer(4, 0.1f);
                }

                // Twenty sparks, alternating comet and star, fly out in random directions at 1800
                // to 3200 units per second.
                for (int i = 0; i < 20; i++)
                {
                    float theta = Rand.GetRandomFloat(0, (float) Math.PI * 2);

                    ParticleManager.AddParticle(i % 2 == 0 ? PARTICLE_COMET : PARTICLE_STAR, SPRITE_SPARK, loc, new Vector2((float) Math.Cos(theta), (float) Math.Sin(theta)) * Rand.GetRandomFloat(1800, 3200), 1, theta, rarity, 100, -1);
                }
            }
        }

        public void Update(float frameTime)
        {
            // Only free, ungrounded pickups move. A free pickup falls only after hangTime runs
            // out, speeding up by 200 per second to a top speed of 200. For example, a frameTime
            // of 0.5 right after the hang gives traj.Y 100 and a drop of 50.
            if (!grounded && charIdx < 0)
            {
                // The probe 10 units below is tested before moving, so grounded is set only when
                // the probe goes from free to colliding during this frame. A pickup that starts
                // inside collision keeps falling.
                bool topCol = false;

                if (CharCols.TestCol(loc + new Vector2(0, 10), true))
                {
                    topCol = true;
                }

                if (hangTime > 0)
                {
                    hangTime -= frameTime;
                }
                else if (traj.Y < 200)
                {
                    traj.Y += frameTime * 200;
                    if (traj.Y > 200)
                    {
                        traj.Y = 200;
                    }
                }

                loc.Y += frameTime * traj.Y;
                
                if (!topCol && CharCols.TestCol(loc + new Vector2(0, 10), true))
                {
                    grounded = true;
                }
            }

            // Animation and sparks run only within 1200 units horizontally and 1000 vertically of
            // the scroll position.
            if (loc.X > ScrollManager.scroll.X - 1200 && loc.X < ScrollManager.scroll.X + 1200 &&
            loc.Y > ScrollManager.scroll.Y -1000 && loc.Y < ScrollManager.scroll.Y + 1000)
            {
                float oldFrame = frame;

                frame += frameTime;

                if (frame > 1)
                {
                    frame--;
                }

                // A spark is emitted each time frame*20 crosses a whole number, which is about 20
                // per unit of frameTime.
                if ((int) (oldFrame * 20) != (int) (frame * 20))
                {
                    int part = PARTICLE_STAR;

                    if (charIdx > -1)
                    {
                        part = PARTICLE_COMET;
                    }

                    ParticleManager.AddParticle(part, SPRITE_SPARK, loc, Rand.GetRandomVec2(-20, 20, -200, -80), 
                        Rand.GetRandomFloat(0.15f, 0.25f), 0, rarity, 0, -1);
                }
            }
        }

		/// <summary>
		/// Re-tests the floor probe, so a grounded pickup starts falling again if the ground under
		/// it is gone.
		/// </summary>
		public void RecheckGrounded()
		{
			grounded = CharCols.TestCol(loc + new Vector2(0, 10), true);
		}
    }
}
