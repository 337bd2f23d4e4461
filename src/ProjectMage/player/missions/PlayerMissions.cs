using System;
using System.Collections.Generic;

using Common;
using Chronicler.missions;
using LootHero.loot;
using ProjectMage.gamestate;

namespace ProjectMage.player.missions
{
	/// <summary>
	/// A player's mission progress, rebuilt from the player's flags: which missions are done,
	/// which can be started from the rune box, which glyphs that unlocks, and the rewards of the
	/// last completed mission waiting to be shown.
	/// </summary>
	public class PlayerMissions
	{
		private Player p;

		public List<int> completedMissions;
		/// <summary>
		/// Missions the session can start, judged on both co-op players' flags.
		/// </summary>
		public List<int> availableMissions;
		/// <summary>
		/// Missions this player can start, judged on this player's flags alone.
		/// </summary>
		public List<int> localOnlyAvailableMissions;
		/// <summary>
		/// Positions in availableMissions and localOnlyAvailableMissions that the rune box
		/// currently lists.
		/// </summary>
		public List<int> filteredMissionList;
		public List<int> filteredLocalOnlyMissions;

		/// <summary>
		/// By rune index: whether the rune is used by an available mission, so the rune box offers
		/// it.
		/// </summary>
		public bool[] glyphUnlock;

		/// <summary>
		/// Completed main hunts: in the current area, in all areas, and in all areas on this
		/// player's own flags.
		/// </summary>
		public int namedMageKills;
		public int namedMageTotalKills;
		public int localOnlyNamedMageTotalKills;

		private List<int> rewardLoot;
		private List<int> rewardCount;

		private static Rand Rand = new Rand();

		public PlayerMissions(Player p)
		{
			this.p = p;
			completedMissions = new List<int>();
			availableMissions = new List<int>();
			localOnlyAvailableMissions = new List<int>();
			filteredMissionList = new List<int>();
			filteredLocalOnlyMissions = new List<int>();
			glyphUnlock = new bool[0];
			rewardLoot = new List<int>();
			rewardCount = new List<int>();
		}

		/// <summary>
		/// Rebuilds the completed list and the mage kill counts from the flags, then the available
		/// missions without announcing new glyphs.
		/// </summary>
		public void UpdateCompletedMissions()
		{
			completedMissions.Clear();
			namedMageKills = 0;
			namedMageTotalKills = 0;
			localOnlyNamedMageTotalKills = 0;
			for (int i = 0; i < MissionCatalog.mission.Count; i++)
			{
				Mission m = MissionCatalog.mission[i];
				bool main = m.GetMissionType() == Mission.MISSION_TYPE_MAIN;
				if (m.HasMissionFlag(p))
				{
					completedMissions.Add(i);
					if (main)
					{
						localOnlyNamedMageTotalKills++;
					}
				}
				if (main && PlayerMgr.HasMissionFlag(m))
				{
					namedMageTotalKills++;
					if (m.area == GameSessionMgr.gameSession.currentArea)
					{
						namedMageKills++;
					}
				}
			}
			UpdateAvailableMissions(false);
		}

		/// <summary>
		/// A mission (other than a bounty template) is available when a completed mission lists it
		/// among its unlocks, or when its unlocking flag is set, or, with no unlocking flag, when no
		/// mission lists it at all. With newGlyphs, runes that become usable are announced.
		/// </summary>
		public void UpdateAvailableMissions(bool newGlyphs)
		{
			availableMissions.Clear();
			localOnlyAvailableMissions.Clear();
			int runeCount = 0;
			for (int i = 0; i < MissionCatalog.mission.Count; i++)
			{
				Mission m = MissionCatalog.mission[i];
				if (IsAvailable(m, false))
				{
					availableMissions.Add(i);
					foreach (int rune in m.runes)
					{
						runeCount = Math.Max(runeCount, rune + 1);
					}
				}
				if (IsAvailable(m, true))
				{
					localOnlyAvailableMissions.Add(i);
				}
			}

			bool[] unlock = new bool[runeCount];
			foreach (int i in availableMissions)
			{
				foreach (int rune in MissionCatalog.mission[i].runes)
				{
					if (rune > -1)
					{
						unlock[rune] = true;
					}
				}
			}
			if (newGlyphs && p.isLocal)
			{
				for (int i = 0; i < unlock.Length; i++)
				{
					if (unlock[i] && (i >= glyphUnlock.Length || !glyphUnlock[i]))
					{
						GameSessionMgr.gameSession.bigGameMessage.AddNewGlyph(i);
					}
				}
			}
			glyphUnlock = unlock;
		}

		private bool IsAvailable(Mission m, bool localOnly)
		{
			if (m.GetMissionType() == Mission.MISSION_TYPE_BOUNTY_TEMPLATE)
			{
				return false;
			}
			bool listed = false;
			foreach (Mission other in MissionCatalog.mission)
			{
				if (other.unlocks.Contains(m.name))
				{
					listed = true;
					if (localOnly ? other.HasMissionFlag(p) : PlayerMgr.HasMissionFlag(other))
					{
						return true;
					}
				}
			}
			string flag = m.fields.missionField[MissionFields.FIELD_UNLOCKED_BY_FLAG].strData;
			if (flag != null && flag != "")
			{
				return localOnly ? p.flags.HasFlag(flag) : PlayerMgr.HasFlag(flag);
			}
			return !listed;
		}

		/// <summary>
		/// Called right after the flag is set. Announces each mission that flag unlocks and that
		/// was not available yet; true when there was one.
		/// </summary>
		public bool CheckIfFlagUnlocksAnyMissions(string flag)
		{
			bool unlocked = false;
			for (int i = 0; i < MissionCatalog.mission.Count; i++)
			{
				Mission m = MissionCatalog.mission[i];
				if (m.GetMissionType() != Mission.MISSION_TYPE_BOUNTY_TEMPLATE &&
					m.fields.missionField[MissionFields.FIELD_UNLOCKED_BY_FLAG].strData == flag &&
					!availableMissions.Contains(i) && !completedMissions.Contains(i))
				{
					unlocked = true;
					if (p.isLocal)
					{
						GameSessionMgr.gameSession.bigGameMessage.AddUnlock(i);
					}
				}
			}
			if (unlocked)
			{
				UpdateAvailableMissions(true);
			}
			return unlocked;
		}

		/// <summary>
		/// Marks the mission done and, for a local player, pays its rewards: XP and silver scaled
		/// by the tier adjustment, and each of the five items with its odds (percent) and 1 to max
		/// count. Items go straight into the inventory; DisplayRewards lists them later.
		/// </summary>
		public void CompleteMission(int missionIdx)
		{
			if (!completedMissions.Contains(missionIdx))
			{
				completedMissions.Add(missionIdx);
			}
			if (!p.isLocal)
			{
				return;
			}

			Mission m = MissionCatalog.mission[missionIdx];
			MissionTierAdjustor adjustor = GameSessionMgr.gameSession.missionTierAdjustor;
			float adjust = adjustor.GetXPAdjust(m, null);
			p.stats.xp += (long)(m.fields.missionField[MissionFields.FIELD_XP].iData * adjust);
			int silver = (int)(m.fields.missionField[MissionFields.FIELD_GOLD].iData * adjust);
			if (silver > 0)
			{
				p.stats.silver += silver;
				Telemetry.Instance.OnSilverGain(p, silver);
			}

			for (int i = 0; i < 5; i++)
			{
				int itemIdx = MissionFields.FIELD_ITEM_1 + i * 3;
				int lootIdx = LootCatalog.GetLootIdxOrNegative(m.fields.missionField[itemIdx].strData);
				if (lootIdx > -1 && Rand.GetRandomFloat(0f, 100f) < m.fields.missionField[itemIdx + 2].fData)
				{
					int count = Rand.GetRandomIntIncl(1, Math.Max(1, m.fields.missionField[itemIdx + 1].iData));
					if (adjustor.NeedsSplitUpgradeItemDrops(lootIdx))
					{
						lootIdx = adjustor.AdjustUpgradeItem(lootIdx, m, null, false, false, true);
					}
					p.AddItem(lootIdx, count, LootCatalog.GetBaseUpgrade(lootIdx), true);
					rewardLoot.Add(lootIdx);
					rewardCount.Add(count);
				}
			}
		}

		/// <summary>
		/// Lists the rewards of completed missions in the pickup list, once.
		/// </summary>
		public void DisplayRewards()
		{
			for (int i = 0; i < rewardLoot.Count; i++)
			{
				p.pickups.AddItem(rewardLoot[i], rewardCount[i]);
			}
			rewardLoot.Clear();
			rewardCount.Clear();
		}
	}
}
