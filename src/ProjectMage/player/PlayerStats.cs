/*
 * Holds a player's level, nine attributes, XP, silver, unlock arrays and a dropped-XP pile, and
 * saves them in a fixed binary layout. Attribute values are rebuilt from skill-tree unlocks by
 * UpdateStats, which Read calls after loading. ScaleStats fills scaledLevel and scaledStat to fit
 * a target level. The getters read either the plain or the scaled set, unless PlayerUpgrades is
 * active, in which case its values take over. The static XP tables must be filled by
 * PopulateXPToLevel before GetXPTierAdjust is used. The pile is created on a drop, animated by
 * UpdateXPPile and DrawXPPile, and cleared by RecoverXP.
 */
using System;
using System.IO;

using Common;

using ProjectMage.character;
using ProjectMage.gamestate;
using ProjectMage.particles;
using ProjectMage.player;
using ProjectMage.texturesheet;

namespace ProjectMage.player
{
	public class PlayerStats
	{
		private Player p;
		public int level = 1;
		public int scaledLevel;
		public double timePlayed;
		public const int STAT_STRENGTH = 0;
		public const int STAT_DEXTERITY = 1;
		public const int STAT_VITALITY = 2;
		public const int STAT_WILL = 3;
		public const int STAT_ENDURANCE = 4;
		public const int STAT_ARCANA = 5;
		public const int STAT_CONVICTION = 6;
		public const int STAT_RESOLVE = 7;
		public const int STAT_LUCK = 8;
		public const int TOTAL_STATS = 9;
		/// <summary>
		/// The stat that scales the heal and poison runes, as RunicAttack's restore runes use it.
		/// </summary>
		public const int STAT_INFRA = STAT_ARCANA;
		/// <summary>
		/// Indexed by the STAT_ constants. scaledStat has the same layout and is filled by
		/// ScaleStats or UnscaleStats.
		/// </summary>
		public int[] stat;
		public int[] scaledStat;
		
		public long xp;
		public long silver;
		public Vector2 lastXPGroundVec;

		/// <summary>
		/// droppedXPArea of -1 means there is no pile. Any other value is the area the pile lies
		/// in.
		/// </summary>
		public long droppedXP;
		public int droppedXPArea;
		public Vector2 droppedXPVec;
		float droppedXPFrame;

		static Rand Rand = new Rand();

		public static long[] xpToLevel;//key for returning grand total xp needed to level to key
		public static float[] xpTierAdjust;
		public const int START_XP_TO_LEVEL = 400;
		public const int LEVELS_PER_TIER = 4;

		public static void PopulateXPToLevel()
		{
			// Index 0 is never assigned, so xpToLevel[0] and xpTierAdjust[0] stay 0.
			xpToLevel = new long[MAX_LEVEL];
			xpToLevel[1] = PlayerStats.START_XP_TO_LEVEL;
			for (int i=2; i<xpToLevel.Length; i++)
			{
				// Each step adds 5i+21. For example, [2] = 400+31 = 431, [3] = 467 and [4] = 508.
				// The sums are taken before rounding, so rounding errors do not build up.
				xpToLevel[i] = xpToLevel[i-1] + (i*5 + 21);
			}
			for (int i=1; i<xpToLevel.Length; i++)
			{
				if (xpToLevel[i] < 10000)
				{
					// Totals below 10000 round down to a multiple of 20 and larger ones to a
					// multiple of 200. For example, 431 becomes 420 and 508 becomes 500.
					xpToLevel[i] = (xpToLevel[i]/20)*20;
				}
				else
				{
					xpToLevel[i] = (xpToLevel[i]/200)*200;
				}
			}

			xpTierAdjust = new float[MAX_LEVEL];
			for (int i=0; i<xpTierAdjust.Length; i++)
			{
				// Gives the ratio to the first level's cost. For example, index 4 is 500/400 =
				// 1.25.
				xpTierAdjust[i] = (float)xpToLevel[i]/(float)START_XP_TO_LEVEL;
			}
		}

		public string GetTimePlayedStr()
		{
			return GetTimePlayedStr(timePlayed);
		}

		public static string GetTimePlayedStr(double timePlayed)
		{
			// Whole seconds only, and hours are not padded. For example, 3725 seconds gives
			// "1:02:05".
			int s = (int)(((long)timePlayed)%60);
			int afterM = (int)(((long)timePlayed)/60);
			int m = afterM%60;
			int h = afterM/60;

			return h+":"+(m<10?"0":"")+m+":"+(s<10?"0":"")+s;
		}

		public static float GetXPTierAdjust(int challengeTier)
		{
			// Each tier spans four levels of the table. For example, tier 1 reads index 4, which
			// is 1.25. Tiers past the table use the last entry.
			int t = challengeTier*PlayerStats.LEVELS_PER_TIER;
			if (t < PlayerStats.xpTierAdjust.Length)
			{
				return PlayerStats.xpTierAdjust[t];
			}
			return PlayerStats.xpTierAdjust[PlayerStats.xpTierAdjust.Length-1];
		}

		public void DrawXPPile()
		{
			if (droppedXPArea == GameSessionMgr.gameSession.currentArea)
			{
				Vector2 vec = Common.ScrollManager.GetScreenLoc(droppedXPVec, 0);
				// A 100-pixel margin keeps the pile drawn while partly off-screen.
				if (vec.X > -100 && vec.Y > -100 && vec.X < Common.ScrollManager.screenSize.X+100 && vec.Y < Common.ScrollManager.screenSize.Y+100)
				{
					bool lowerLeftP2 = (PlayerMgr.IsLocalCoopMode() && (p.ID == (1-GameSessionMgr.gameSession.mainPlayerIdx)));

					for (int i=0; i<4; i++)
					{
						// The four sprites are staggered by a quarter cycle. loc wraps back into
						// (0,1].
						float loc = droppedXPFrame+i*0.25f;

						while (loc > 1)
							loc--;

						// mag rises to 0.5 at loc 0.5 and falls back, forming a triangle pulse.
						// Until droppedXPFrame reaches 1 after creation, it is also scaled by
						// droppedXPFrame as a fade-in.
						float mag = loc;
						if (mag>0.5f)
							mag = 1f-mag;

						if (droppedXPFrame < 1)
						{
							mag *= droppedXPFrame;
						}

						float locX = 0.4f;
						float locY = 0.5f;
						float midV = 1;
						// The second local coop player is drawn with different anchor and middle
						// values.
						if (lowerLeftP2)
						{
							locX = 0.7f;
							locY = 0.5f;
							midV = 0.3f;
						}

						Textures.tex[ParticleManager.spritesTexIdx].Draw(
							vec,
							9+i, 
							new Vector2(1, 0.5f)*ScrollManager.cannedDepth[0]*loc, 
							0f,
							locX,
							locY,
							midV,
							mag*4,
							0.65005f);
					}
				}
			}
		}

		public void UpdateXPPile(float frameTime)
		{
			if (GameState.state != 1)
				return;

			float prevFrame = droppedXPFrame;

			// The counter climbs from 0 to 2 and after that cycles within 1..2, so the fade-in in
			// DrawXPPile happens only once per pile.
			droppedXPFrame+=frameTime;
			if (droppedXPFrame>2)
			{
				droppedXPFrame--;	
			}

			// Particles are emitted on each 1/30-second boundary, only while the pile is strictly
			// inside the screen.
			if (droppedXPArea > -1 && droppedXPArea == GameSessionMgr.gameSession.currentArea && (int)(prevFrame*30) != (int)(droppedXPFrame*30))	
			{
				Vector2 screenVec = Common.ScrollManager.GetScreenLoc(droppedXPVec, 0);
				if (screenVec.X > 0 && screenVec.Y > 0 && screenVec.X < Common.ScrollManager.screenSize.X && screenVec.Y < Common.ScrollManager.screenSize.Y)
				{
					ParticleManager.AddBackAdditiveParticle(61, droppedXPVec+Rand.GetRandomVec2(-30,30,-10,0), Rand.GetRandomVec2(-1f,1f, -200f,-50f), 1f, 0f, 0, 0, p.ID);
					ParticleManager.AddBackAdditiveParticle(61, droppedXPVec+Rand.GetRandomVec2(-30,30,-10,0), Rand.GetRandomVec2(-1f,1f, -200f,-50f), 1f, 0f, 0, 2, p.ID);
					ParticleManager.AddBackRefractParticle(61, droppedXPVec+Rand.GetRandomVec2(-30,30,-10,0), Rand.GetRandomVec2(-1f,1f, -200f,-50f), 1f, 0f, 0, 1, p.ID);
				}
			}
		}

		public void CreateXPPile(Character character)
		{
			droppedXPArea = GameSessionMgr.gameSession.currentArea;
			droppedXPVec = lastXPGroundVec;
			// The pile's height is snapped to the ground found from 32 units above the last
			// recorded ground position.
			droppedXPVec.Y = CharCols.GetGround(droppedXPVec+new Vector2(0,-32));
			long dropped = p.stats.xp;
			// The artifact 32 value acts as a percentage that is kept. For example, 1000 xp with a
			// value of 25 drops 750 and keeps 250. Any earlier pile's amount is overwritten, not
			// added to.
			dropped = (long)((double)(1-p.equipment.GetArtifactVal(32)*0.01f)*dropped);

			droppedXP = dropped;
			droppedXPFrame = 0;
			xp-=dropped;
		}

		public void RecoverXP()
		{
			if (p.stats.droppedXPArea > -1)
			{
				// The area is cleared before the xp is added back, so a second call adds nothing.
				p.stats.droppedXPArea = -1;
				p.stats.xp += p.stats.droppedXP;
			}
		}

		public const int MAX_LEVEL = 1000;

		public int[] treeUnlocks;
		public int[] classUnlocks;
		public int[] itemClass;//unlocks used to populate items

		public const int MAX_TREE_UNLOCKS = 500;
		public const int TOTAL_ITEM_CLASSES = 40;
		public const int TOTAL_CLASS_UNLOCKS = 3;

		public bool hazeburnt=false;

		public PlayerStats(Player p)
		{
			this.p = p;
			Reset();//initializes array
		}

		public void Reset()
		{
			// Fresh arrays are allocated, so callers holding the old arrays do not see the reset.
			// xp and silver are not changed here.
			treeUnlocks = new int[MAX_TREE_UNLOCKS];
			itemClass = new int[TOTAL_ITEM_CLASSES];
			classUnlocks = new int[TOTAL_CLASS_UNLOCKS];

			stat = new int[9];
			for (int i=0; i<stat.Length; i++)
				stat[i]=8;
			scaledStat = new int[9];

			droppedXP = 0;
			droppedXPArea = -1;
			level = 1;
			timePlayed = 0;
			hazeburnt = false;
		}

		/// <summary>
		/// Scaled values are not copied. Both objects must already have arrays of matching lengths.
		/// </summary>
		internal void CopyFrom(PlayerStats otherStats)
		{
			level = otherStats.level;
			for (int i=0; i<stat.Length; i++)
			{
				stat[i] = otherStats.stat[i];	
			}
			xp = otherStats.xp;
			silver = otherStats.silver;
			droppedXP = otherStats.droppedXP;
			droppedXPVec = otherStats.droppedXPVec;
			droppedXPArea = otherStats.droppedXPArea;
			timePlayed = otherStats.timePlayed;
			hazeburnt = otherStats.hazeburnt;

			for (int i=0; i<TOTAL_ITEM_CLASSES; i++)
				itemClass[i] = otherStats.itemClass[i];

			for (int i=0; i<MAX_TREE_UNLOCKS; i++)
				treeUnlocks[i] = otherStats.treeUnlocks[i];

			for (int i=0; i<TOTAL_CLASS_UNLOCKS; i++)
				classUnlocks[i] = otherStats.classUnlocks[i];
		}

		/// <summary>
		/// Read must consume these fields in exactly this order and with these types. Any change
		/// here needs the same change there.
		/// </summary>
		public void Write(BinaryWriter writer)
		{
			writer.Write(level);
			for (int i=0; i<stat.Length; i++)
			{
				writer.Write(stat[i]);	
			}
			writer.Write(xp);
			writer.Write(silver);
			writer.Write(droppedXP);
			writer.Write(droppedXPArea);
			writer.Write(droppedXPVec.X);
			writer.Write(droppedXPVec.Y);
			writer.Write(timePlayed);
			writer.Write(hazeburnt);

			for (int i=0; i<TOTAL_ITEM_CLASSES; i++)
				writer.Write(itemClass[i]);

			for (int i=0; i<MAX_TREE_UNLOCKS; i++)
				writer.Write(treeUnlocks[i]);

			for (int i=0; i<TOTAL_CLASS_UNLOCKS; i++)
				writer.Write(classUnlocks[i]);
		}

		public void Read(BinaryReader reader)
		{
			level = reader.ReadInt32();
			for (int i=0; i<stat.Length; i++)
			{
				stat[i] = reader.ReadInt32();	
			}
			xp = reader.ReadInt64();
			silver = reader.ReadInt64();
			droppedXP = reader.ReadInt64();
			droppedXPArea = reader.ReadInt32();
			droppedXPVec = new Vector2(reader.ReadSingle(), reader.ReadSingle());
			timePlayed = reader.ReadDouble();
			hazeburnt = reader.ReadBoolean();

			for (int i=0; i<TOTAL_ITEM_CLASSES; i++)
				itemClass[i] = reader.ReadInt32();

			for (int i=0; i<MAX_TREE_UNLOCKS; i++)
				treeUnlocks[i] = reader.ReadInt32();

			for (int i=0; i<TOTAL_CLASS_UNLOCKS; i++)
				classUnlocks[i] = reader.ReadInt32();

			// This rebuilds stat from the unlocks, replacing the stat values just read.
			UpdateStats();
		}

		public void UpdateStats()
		{
			// Every attribute starts at 5, and item-class levels start at 0, before the unlocks
			// add to them.
			for (int i=0; i<stat.Length; i++)
				stat[i]=5;

			for (int i=0; i<itemClass.Length; i++)
				itemClass[i]=0;

			// treeUnlocks is indexed by node number, so the tree must have no more than
			// MAX_TREE_UNLOCKS nodes. A node counts if it has an unlock count or is one of the
			// three class unlocks.
			for (int i=0; i<Chronicler.skilltree.SkillTree.nodes.Length; i++)
			{
				if (treeUnlocks[i] > 0 || classUnlocks[0]==i || classUnlocks[1]==i || classUnlocks[2]==i)
				{
					Chronicler.skilltree.SkillNode node = Chronicler.skilltree.SkillTree.nodes[i];

					if (node.type > -1)
					{
						switch (node.type)
						{
							case 0:
								// Node types 0..8 add to the matching attribute: node.value when
								// it is above 1, otherwise the unlock count or 1. For example,
								// value 1 unlocked 3 times adds 3.
								stat[STAT_STRENGTH]+=node.value>1?node.value:(treeUnlocks[i]>0?treeUnlocks[i]:1);
								break;
							case 1:
								stat[STAT_DEXTERITY]+=node.value>1?node.value:(treeUnlocks[i]>0?treeUnlocks[i]:1);
								break;
							case 2:
								stat[STAT_VITALITY]+=node.value>1?node.value:(treeUnlocks[i]>0?treeUnlocks[i]:1);
								break;
							case 3:
								stat[STAT_WILL]+=node.value>1?node.value:(treeUnlocks[i]>0?treeUnlocks[i]:1);
								break;
							case 4:
								stat[STAT_ENDURANCE]+=node.value>1?node.value:(treeUnlocks[i]>0?treeUnlocks[i]:1);
								break;
							case 6:
								stat[STAT_CONVICTION]+=node.value>1?node.value:(treeUnlocks[i]>0?treeUnlocks[i]:1);
								break;
							case 5:
								stat[STAT_ARCANA]+=node.value>1?node.value:(treeUnlocks[i]>0?treeUnlocks[i]:1);
								break;
							case 7:
								stat[STAT_RESOLVE]+=node.value>1?node.value:(treeUnlocks[i]>0?treeUnlocks[i]:1);
								break;
							case 8:
								stat[STAT_LUCK]+=node.value>1?node.value:(treeUnlocks[i]>0?treeUnlocks[i]:1);
								break;

							case 9:
							case 10:
							case 11:
							case 12:
							case 13:
							case 14:
							case 15:
							case 16:
							case 17:
							case 18:
							case 19:
							case 20:
							case 21:
							case 22:
							case 23:
							case 24:
							case 25:
							case 26:
							case 27:
							case 28:
							case 29:
							case 30:
							case 31:

								// Types 9..31 keep the highest value seen for that item class and
								// also add node.cost to the attribute chosen in the nested switch.
								if (node.value > itemClass[node.type])
									itemClass[node.type] = node.value;

								switch (node.type)
								{
									case 9:
									case 20:
									case 23:
									case 29:
										stat[STAT_STRENGTH]+=node.cost;
										break;
									case 10:
									case 22:
									case 30:
										stat[STAT_WILL]+=node.cost;
										break;
									case 11:
									case 16:
										stat[STAT_VITALITY]+=node.cost;
										break;
									case 12:
									case 13:
									case 15:
									case 19:
										stat[STAT_DEXTERITY]+=node.cost;
										break;
									case 18:
									case 25:
									case 26:
										stat[STAT_ENDURANCE]+=node.cost;
										break;
									case 14:
									case 28:
										stat[STAT_CONVICTION]+=node.cost;
										break;
									case 17:
									case 27:
										stat[STAT_ARCANA]+=node.cost;
										break;
									case 21:
										stat[STAT_RESOLVE]+=node.cost;
										break;
									case 24:
									case 31:
										stat[STAT_LUCK]+=node.cost;
										break;
								}

								break;
						}
					}
				}
			}
		}

		internal void Update(float frameTime)
		{
			if (GameState.state == 1)
			{
				timePlayed += frameTime;
			}
		}

		public float GetSoftCappedStat(int i, int cap, bool scaled)
		{
			// When upgrades are active, the upgrade stat replaces both the plain and the scaled
			// values.
			int s = scaled ? scaledStat[i] : stat[i];

			if (p.upgrades.active)
				s = p.upgrades.stat[i];			

            // Values up to cap are scaled so that cap maps to 40, and points above cap count a
            // quarter. For example, with cap 20 the factor is 2, so 10 gives 20 and 30 gives
            // (20+2.5)*2 = 45.
            float softTo20 = (40.0f / cap);
			if (s < cap)
				return (s * softTo20);

			return (cap + (s - cap)*.25f)*(softTo20);
        }

		public int GetStat(int i, bool scaled)
		{
			int s = scaled ? scaledStat[i] : stat[i];

			if (p.upgrades.active)
				s = p.upgrades.stat[i];
			
			return s;
		}

		public float GetSoftCappedStat(int i, bool scaled)
		{
			int s = scaled ? scaledStat[i] : stat[i];

			if (p.upgrades.active)
				s = p.upgrades.stat[i];

            float cap=40;
			// The threshold is TOTAL_ITEM_CLASSES, which is 40. Values below it pass through
			// unchanged, and above it each point counts a quarter. For example, 60 gives 40+5 =
			// 45.
			if (s < PlayerStats.TOTAL_ITEM_CLASSES)
				return (s);

			return (cap + (s - PlayerStats.TOTAL_ITEM_CLASSES)*.25f);
        }

		internal float GetMaxMP(bool scaled)
		{
			float scstats = GetSoftCappedStat(STAT_RESOLVE, scaled);

			// A non-positive resolve gives a tiny positive maximum instead of zero.
			if (scstats <= 0)
				return 0.000000001f;

			return 10 + scstats + p.equipment.GetArtifactVal(14) + (p.equipment.GetCharmVal(38) * 10);
		}

		internal float GetMaxRage()
		{
			return (15f) * (1f + 0.05f*p.equipment.GetCharmVal(37));
		}

		internal float GetMaxHP(bool scaled)
		{
            float baseHp = 83;

			float s = (scaled ? scaledLevel : level);
			float transformLevel = level;
			if (p.upgrades.active)
				s = p.upgrades.level;
			// Levels up to 50 count fully, levels 51..100 count 10%, and levels above 100 count
			// 1%. For example, level 80 gives 53 and level 200 gives 56.
			if (s > 100)
			{
				transformLevel = 55 + (s - 100)*0.01f;
			}
			else if (s > 50)
			{
				transformLevel = 50 + (s - 50)*0.1f;
			}
			else
			{
				transformLevel = s;
			}
			// For example, soft vitality 20 at level 80 gives 83+40+53 = 176 before the artifact
			// and the charm multiplier of 5% per charm point.
			baseHp += GetSoftCappedStat(STAT_VITALITY, scaled)*2 + transformLevel; //vit stats
			baseHp += p.equipment.GetArtifactVal(13);

			baseHp *= 1 + 0.05f*p.equipment.GetCharmVal(36);
            return baseHp;
		}

		internal float GetMaxStamina(bool scaled)
		{
			return ((62f + GetSoftCappedStat(STAT_WILL, scaled)*1f + p.equipment.GetArtifactVal(15))
				* (1f + 0.05f*p.equipment.GetCharmVal(39)));
		}

		internal float GetCarryCapacity()
		{
			float baseCapacity = 14f;
			float strStat = GetSoftCappedStat(STAT_ENDURANCE, false)*1f;

			// Endurance of 6 or more earns a bonus point, and 7 or more earns two.
			if (strStat >= 7)
				strStat += 2;
			else if (strStat >= 6)
				strStat += 1;

			return baseCapacity + strStat + p.equipment.GetCharmVal(29)*5;
		}

		internal float GetMaxPoise()
		{
			return 0 + p.equipment.GetArmorPoise() + p.equipment.GetArtifactVal(25);
		}


		internal bool HasUnlock(int p)
		{
			// This uses the same unlock test as UpdateStats. The parameter hides the player field
			// p.
			return treeUnlocks[p] > 0 || classUnlocks[0]==p || classUnlocks[1]==p || classUnlocks[2]==p;
		}

		internal void UnscaleStats()
		{
			scaledLevel = level;

			for (int i=0; i<stat.Length; i++)
			{
				scaledStat[i] = stat[i];
			}
		}

		internal void ScaleStats(int baseLevel, bool allowScaleUp, bool scaleExact=false)
		{
			int levelRange = 5;
			int scaledDistance = (int)(baseLevel*0.1f);

			// The window is 5 levels plus 10% of the base level either side. For example, base 30
			// gives 22..38. scaleExact narrows it to exactly the base level.
			int baseLevelUp = baseLevel + levelRange+scaledDistance;
			int baseLevelDown = baseLevel - levelRange-scaledDistance;

			int p2ClassIdx = p.cosmetic[8];
			Bestiary.cosmetics.CosmeticClass p2Class = Bestiary.cosmetics.ClassCatalog.cosmeticClass[p2ClassIdx];

			int totalStats = 0;

			// Counts only the points above the base of 5 per stat.
			for (int i=0; i<stat.Length; i++)
				totalStats += (stat[i]-5);

			if (scaleExact)
			{
				baseLevelUp = baseLevel;
				baseLevelDown = baseLevel;
			}

			if (level > baseLevelUp) //scale down
			{
				NetworkMgr.Instance.LogMessage("Player "+p.ID+" stats scaled down", true);
				// Stats are shrunk only if their points exceed the target level plus 2. Otherwise
				// the plain stats are copied but the level is still lowered.
				if (totalStats > baseLevelUp+2)
				{
					float statRatio = (float)(baseLevelUp+2)/(float)totalStats;
					NetworkMgr.Instance.LogMessage("Stat ratio: "+statRatio, true);

					int pointsLeft = totalStats - baseLevelUp - 2;

					int highStat = 0;
					int secondHighStat = 1;

					for (int i=0; i<stat.Length; i++)
					{
						int myOrigStat = (stat[i]-5);
						// Each stat's points are scaled and rounded up. pointsLeft then tracks how
						// many points still need removing.
						scaledStat[i] = 5+((int)Math.Ceiling(myOrigStat*statRatio));

						pointsLeft -= (stat[i] - scaledStat[i]);

						// highStat is the first index with the largest value. secondHighStat is
						// the index that held the largest value before it was replaced, or 1 if
						// stat 0 stays the largest.
						if (stat[i] > stat[highStat])
						{
							secondHighStat = highStat;
							highStat = i;
						}
					}

					if (pointsLeft > 0)
					{
						// Any remaining surplus is removed from those two stats, with the odd
						// point taken from secondHighStat.
						scaledStat[secondHighStat] -= (int)(Math.Ceiling(pointsLeft/2f));
						scaledStat[highStat] -= (int)(Math.Floor(pointsLeft/2f));
					}
				}
				else
				{//can't scale down
					for (int i=0; i<stat.Length; i++)
					{
						scaledStat[i] = stat[i];
					}
				}

				NetworkMgr.Instance.LogMessage("Level from "+level+" to "+baseLevelUp, true);

				scaledLevel = baseLevelUp;
			}
			else if (level < baseLevelDown && allowScaleUp) //scale up
			{
				// The ratio uses target level plus 2 over current level plus 2, rounded down. Any
				// points still owed are added to the two tracked stats, with the odd point given
				// to highStat.
				float statRatio = (float)(baseLevelDown+2)/(float)(level+2);

				NetworkMgr.Instance.LogMessage("Player "+p.ID+" stats scaled up "+statRatio, true);
				NetworkMgr.Instance.LogMessage("Stat ratio: "+statRatio, true);

				scaledLevel = baseLevelDown;

				int pointsLeft = baseLevelDown - level;

				int highStat = 0;
				int secondHighStat = 1;

				for (int i=0; i<stat.Length; i++)
				{
					int myOrigStat = (stat[i]-5);
					scaledStat[i] = 5+((int)Math.Floor(myOrigStat*statRatio));

					pointsLeft -= (scaledStat[i] - stat[i]);

					if (stat[i] > stat[highStat])
					{
						secondHighStat = highStat;
						highStat = i;
					}
				}

				if (pointsLeft > 0)
				{
					scaledStat[secondHighStat] += (int)(Math.Floor(pointsLeft/2f));
					scaledStat[highStat] += (int)(Math.Ceiling(pointsLeft/2f));
				}
			}
			else
			{
				NetworkMgr.Instance.LogMessage("Player "+p.ID+" stats not scaled.", true);
				UnscaleStats();
			}
		}
	}
}
