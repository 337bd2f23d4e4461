/*
 * Keeps per-player, per-monster records of kills, deaths and which of five drop slots have been
 * seen, indexed by position in MonsterCatalog.monsterDef. Write saves a count followed by one
 * fixed-size record per monster, and Read restores them while tolerating a catalog that has grown
 * or shrunk since saving. The static AddGlobalKill credits the main player and, in local co-op,
 * the co-op player. Each Add method credits the monster's linked entry as well.
 */
using ProjectMage.character;
using Bestiary.monsters;
using System.IO;

namespace ProjectMage.player
{
    /// <summary>
	/// Stores all the player monster statistics
	/// </summary>
	public class PlayerBestiary
	{
		/// <summary>
		/// As a struct inside an array, an expression like beastInfo[i].kills++ updates the stored
		/// element in place rather than a copy.
		/// </summary>
		public struct BeastInfo
		{
			public int kills;
			public int deaths;

			public bool[] drops;

			public const int TOTAL_DROPS = 5;

			public void Write(BinaryWriter writer)
			{
				writer.Write(kills);
				writer.Write(deaths);

				// Filling in a missing array keeps every record the same size: 4 bytes for kills,
				// 4 for deaths and 5 booleans, so 13 bytes. Read depends on that layout.
				if (drops == null)
				{
					drops = new bool[TOTAL_DROPS];
				}

				for (int i = 0; i < drops.Length; i++)
				{
					writer.Write(drops[i]);
				}
			}

			public void Read(BinaryReader reader)
			{
				kills = reader.ReadInt32();
				deaths = reader.ReadInt32();

				// Read always allocates a fresh array, so it never writes into an array taken from
				// another entry.
				drops = new bool[TOTAL_DROPS];
                for (int i = 0; i < drops.Length; i++)
				{
					drops[i] = reader.ReadBoolean();
				}
			}
		}

		private Player p;

		public BeastInfo[] beastInfo;

		public PlayerBestiary( Player p )
		{
			this.p = p;
			// The array size is fixed at construction from the catalog count. Read and CopyFrom
			// fit other sizes into it.
			beastInfo = new BeastInfo[ MonsterCatalog.monsterDef.Count ];
            for (int i = 0; i < beastInfo.Length; i++)
			{
				beastInfo[i].drops = new bool[BeastInfo.TOTAL_DROPS];
			}
		}

		public void Write(BinaryWriter writer)
		{
			// monster stats
			writer.Write(beastInfo.Length);
			for (int i = 0; i < beastInfo.Length; i++)
			{
				beastInfo[i].Write(writer);
			}
		}

		public void Read(BinaryReader reader)
		{
			// Clearing first means that when a save holds fewer monsters than the catalog, the
			// extra entries end up zeroed instead of keeping stale values.
			Reset();

			int monsterCount = reader.ReadInt32();
			for (int i = 0; i < monsterCount; i++)
			{
				if (i < beastInfo.Length)
				{
                    beastInfo[i].Read(reader);
                }
				else
				{
					// read more monsters than we have available, just gotta read past that part anyway
					BeastInfo temp = new BeastInfo();
					// The surplus record is read and discarded so the reader ends past the whole
					// block.
					temp.Read(reader);
				}
			}
		}

		public void CopyFrom( PlayerBestiary bestiary )
		{
			for (int i = 0; i < beastInfo.Length; i++)
			{
				if (i < bestiary.beastInfo.Length)
				{
					beastInfo[i].kills = bestiary.beastInfo[i].kills;
					beastInfo[i].deaths = bestiary.beastInfo[i].deaths;
					for (int j = 0; j < beastInfo[i].drops.Length; j++)
					{
						// Values are copied into this bestiary's own arrays, so the two objects
						// share no drop arrays.
						beastInfo[i].drops[j] = bestiary.beastInfo[i].drops[j];
					}
				}
				else
				{
					// doesn't exist on the reference side, zero everything out
					beastInfo[i].kills = 0;
					beastInfo[i].deaths = 0;
					for (int j = 0; j < beastInfo[i].drops.Length; j++)
					{
						beastInfo[i].drops[j] = false;
					}
				}
			}
		}

		public void Reset()
		{
			for (int i = 0; i < beastInfo.Length; i++)
			{
				beastInfo[i].kills = 0;
				beastInfo[i].deaths = 0;
				for (int j=0; j< beastInfo[i].drops.Length; j++)
				{
					beastInfo[i].drops[j] = false;
				}
			}
		}

		internal bool HasMonster(int i)
		{
			// A monster counts as known only after a kill or a death. Drop flags alone do not
			// count.
			return beastInfo[i].kills > 0 || beastInfo[i].deaths > 0;
		}

		#region Stat accumulators called globally

		/// <summary>
		/// Records a kill of the given character for the main player and,
		/// in local co-op, for the co-op player as well.
		/// </summary>
		/// <param name="c"></param>
		public static void AddGlobalKill(Character c )
		{
			Player mainPlay = PlayerMgr.GetMainPlayer();
			if ( mainPlay != null )
			{
				mainPlay.bestiary.AddKill( c );
			}

			if (PlayerMgr.IsLocalCoopMode() == true)
			{
				Player coopPlay = PlayerMgr.GetLocalCoopPlayer();
				if ( coopPlay != null )
				{
					coopPlay.bestiary.AddKill( c );
				}
			}
		}

		internal void AddKill( Character targ )
		{
            // Characters whose index is -1 or beyond the array are ignored.
            if (targ.monsterIdx > -1 && targ.monsterIdx < beastInfo.Length)
			{
				beastInfo[targ.monsterIdx].kills++;

				// need to increment the linked monster as well
				MonsterDef monster = MonsterCatalog.monsterDef[targ.monsterIdx];
                // For example, killing monster 3 whose linkedMonster is 7 increments entries 3 and
                // 7. The link on entry 7 is not followed further.
                if ( monster.gameMonster.linkedMonster > -1 && monster.gameMonster.linkedMonster < beastInfo.Length)
				{
					beastInfo[monster.gameMonster.linkedMonster].kills++;
				}
			}
		}

		internal void AddDeath( Character targ )
		{
            if (targ.monsterIdx > -1 && targ.monsterIdx < beastInfo.Length)
			{
				beastInfo[targ.monsterIdx].deaths++;

				MonsterDef monster = MonsterCatalog.monsterDef[targ.monsterIdx];
                if ( monster.gameMonster.linkedMonster > -1 && monster.gameMonster.linkedMonster < beastInfo.Length)
				{
					// need to increment the linked monster as well
					beastInfo[monster.gameMonster.linkedMonster].deaths++;
				}
			}
		}


		internal void AddDrop( Character targ, int slot )
		{
            if (targ.monsterIdx > -1 && targ.monsterIdx < beastInfo.Length)
			{
				// Drops are recorded as seen or not seen, never counted.
				beastInfo[targ.monsterIdx].drops[slot] = true;

				MonsterDef monster = MonsterCatalog.monsterDef[targ.monsterIdx];
                if ( monster.gameMonster.linkedMonster > -1 && monster.gameMonster.linkedMonster < beastInfo.Length)
				{
					// need to increment the linked monster as well
					beastInfo[monster.gameMonster.linkedMonster].drops[slot] = true;
				}
			}
		}

		#endregion
	}
}
