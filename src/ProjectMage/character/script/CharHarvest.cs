/*
 * Decides what happens when a player harvests a monster, based on the monster definition's flags.
 * A clue monster can open a mission in the journal-choice menu, and the method ends there. A
 * hazeburnt monster either performs the BlueHeart haze ritual and ends, or adds a haze charge and
 * applies charm-driven buffs. After that buff path, and for every other monster, the method rolls
 * the definition's five loot slots and hands the totals to the players. The Character given at
 * construction supplies the mission flag and is passed to upgrade-item adjustment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bestiary.monsters;
using Bestiary.monsters.types;
using Chronicler.missions;
using Common;
using LootHero.loot;
using ProjectMage.character;
using ProjectMage.player;
using Cyrira.character;
using ProjectMage.gamestate;
using ProjectMage.player.menu.levels;
using Chronicler.dialog;

namespace ProjectMage.character.script
{
    public class CharHarvest
    {
        private Character c;
        private static Rand Rand = new Rand();
        public CharHarvest(Character c)
        {
            this.c = c;
        }

        public void DoHarvest(player.Player p, MonsterDef mDef)
        {
            // Clue monsters never drop loot: this branch returns whether or not a mission was
            // opened.
            if (mDef.flags.Contains(MonsterHarvest.FLAG_MAGECLUE) || mDef.flags.Contains(MonsterHarvest.FLAG_SIDECLUE))
            {
                if (c.flag != null)
                {
                    // A negative index means this flag unlocks no mission, and nothing happens.
                    int missionIdx = MissionCatalog.GetMissionIdxUnlockedByFlag(c.flag);
                    if (missionIdx > -1)
                    {
                        Mission m = MissionCatalog.mission[missionIdx];
                        bool process = true;
                        // An Event mission opens only if one of its ordinary targets (neither
                        // DontCompleteChapter nor MainMission) has the same target as an ordinary
                        // target of a mission the player has completed. All other mission types
                        // open directly.
                        if (m.GetMissionType() == Mission.eType.Event)
                        {
                            process = false;
                            foreach (MissionTarget t in m.target)
                            {
                                if (!t.targetFlags.Contains(MissionTarget.eTargetFlags.DontCompleteChapter) && !t.targetFlags.Contains(MissionTarget.eTargetFlags.MainMission))
                                {
                                    foreach (int completedIdx in p.missions.completedMissions)
                                    {
                                        foreach (MissionTarget ct in MissionCatalog.mission[completedIdx].target)
                                        {
                                            if (!ct.targetFlags.Contains(MissionTarget.eTargetFlags.DontCompleteChapter) && !ct.targetFlags.Contains(MissionTarget.eTargetFlags.MainMission) && ct.target == t.target)
                                            {
                                                process = true;
                                                break;
                                            }
                                        }
                                        // Once a match is found, the scan of completed missions
                                        // stops. The outer loop over targets keeps running but
                                        // cannot reset process to false.
                                        if (process)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        if (process)
                        {
                            // Sets the clue flag to 0 through PlayerMgr before the mission is
                            // shown.
                            PlayerMgr.SetPlayersFlags(c.flag, 0, false);
                            // The journal-choice screen is fetched by its screen id and cast. It
                            // receives the mission index and the mission before Activate. The
                            // platform's available-mission list is then refreshed.
                            LevelJournalChoice level = (LevelJournalChoice)p.menu.GetLevelByScreen(ProjectMage.player.menu.PlayerMenu.SCREEN_LEVEL_JOURNAL_CHOICE);
                            level.missionIdx = missionIdx;
                            if (m.GetMissionType() == Mission.eType.Journal)
                            {
                                DialogMgr.GetLocStr(LocStrings.STR_JOURNAL);
                            }
                            else
                            {
                                DialogMgr.GetLocStr(LocStrings.STR_0RUNE_QUEST);
                            }
                            level.SetMission(m);
                            level.Activate();

                            PlatformMgr.Instance.UpdateAvailableMissions();
                        }
                    }
                }
                return;
            }
            else if (mDef.flags.Contains(MonsterHarvest.FLAG_HAZEBURNT))
            {
                if (p.faction.GetFaction() == ProjectMage.player.PlayerFactions.BlueHeart)
                {
                    // A BlueHeart player uses the monster in the haze ritual and gets no loot.
                    p.faction.HazeRitual();
                    return;
                }
                else
                {
                    // A player of any other faction adds a session haze charge, gets the charm
                    // buffs, and then continues to the loot rolls below.
                    GameSessionMgr.gameSession.hazeburntMgr.AddHazeCharge();
                    // Charm values 21 to 23 scale the buffs below. A value of 0 turns each one
                    // off.
                    float cheaperHazeCharm = p.equipment.GetCharmVal(21);
                    float mpBoost = p.equipment.GetCharmVal(22);
                    float hpBoost = p.equipment.GetCharmVal(23);

                    Character c = p.GetCharacter();
                    if (c != null)
                    {
                        if (cheaperHazeCharm > 0)
                        {
                            // The healing buff is worth 10% of max HP per charm point. For
                            // example, max HP 200 with charm 1.5 gives 30. The buff's last
                            // argument is 5.
                            c.buffs.SetBuff(buffs.CharBuffs.BUFF_HEALING, p.stats.GetMaxHP(false) * 0.1f * cheaperHazeCharm, 5);
                        }

                        if (mpBoost > 0)
                        {
                            c.buffs.SetBuff(buffs.CharBuffs.BUFF_MP, p.stats.GetMaxMP(false) * 0.1f * mpBoost, 5);
                        }

                        if (hpBoost > 0)
                        {
                            // Rage recharge can only go up here. Charm 2 gives 6, which replaces a
                            // current value of 4 but not a current 8.
                            hpBoost *= 3;
                            if (hpBoost > c.rageRecharge)
                            {
                                c.rageRecharge = hpBoost;
                            }
                        }
                    }
                }
            }
            Dictionary<int, int> lootToGive = new Dictionary<int, int>();
            // Each of the five loot slots reads three fields of the definition: the loot name, a
            // percent chance and a roll count.
            for (int k = 0; k < 5; k++)
            {
                int start = 0;
                int prob = 1;
                int num = 2;
                switch (k)
                {
                    case 0:
                        start = MonsterHarvest.FIELD_LOOT_1_TYPE;
                        prob = MonsterHarvest.FIELD_LOOT_1_PROB;
                        num = MonsterHarvest.FIELD_LOOT_1_COUNT;
                        break;
                    case 1:
                        start = MonsterHarvest.FIELD_LOOT_2_TYPE;
                        prob = MonsterHarvest.FIELD_LOOT_2_PROB;
                        num = MonsterHarvest.FIELD_LOOT_2_COUNT;
                        break;
                    case 2:
                        start = MonsterHarvest.FIELD_LOOT_3_TYPE;
                        prob = MonsterHarvest.FIELD_LOOT_3_PROB;
                        num = MonsterHarvest.FIELD_LOOT_3_COUNT;
                        break;
                    case 3:
                        start = MonsterHarvest.FIELD_LOOT_4_TYPE;
                        prob = MonsterHarvest.FIELD_LOOT_4_PROB;
                        num = MonsterHarvest.FIELD_LOOT_4_COUNT;
                        break;
                    case 4:
                        start = MonsterHarvest.FIELD_LOOT_5_TYPE;
                        prob = MonsterHarvest.FIELD_LOOT_5_PROB;
                        num = MonsterHarvest.FIELD_LOOT_5_COUNT;
                        break;
                }
                // A slot with an empty name is unused. A name that matches no loot entry is
                // skipped as well.
                if (mDef.monsterField[start].strData != "")
                {
                    float probability = mDef.monsterField[prob].fData;
                    int maxLoot = mDef.monsterField[num].iData;
                    int lootType = 0;
                    int lootIdx = LootCatalog.GetLootIdxOrNegative(mDef.monsterField[start].strData);
                    if (lootIdx > -1)
                    {
                        // Split upgrade items roll one at a time, so each success is mapped
                        // through AdjustUpgradeItem and counted under the index it returns. That
                        // adjusted index is also the input for the next roll.
                        if (GameSessionMgr.gameSession.missionTierAdjustor.NeedsSplitUpgradeItemDrops(lootIdx))
                        {
                            for (int ml = 0; ml < maxLoot; ml++)
                            {
                                // The field holds a percent, so 25 becomes a 0.25 chance. With a
                                // count of 4, this yields 0 to 4 items, 1 on average.
                                if (Rand.CoinToss(probability/100))
                                {
                                    lootIdx = GameSessionMgr.gameSession.missionTierAdjustor.AdjustUpgradeItem(lootIdx, c, false, false, true);
                                    if (lootToGive.ContainsKey(lootIdx))
                                    {
                                        lootToGive[lootIdx] += 1;
                                    }
                                    else
                                    {
                                        lootToGive.Add(lootIdx, 1);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Ordinary loot counts its successes first and records them only when
                            // at least one roll hit, so a total of zero never creates an entry.
                            for (int ml = 0; ml < maxLoot; ml++)
                            {
                                if (Rand.CoinToss(probability / 100))
                                {
                                    lootType++;
                                }
                            }
                            if (lootType > 0)
                            {
                                if (lootToGive.ContainsKey(lootIdx))
                                {
                                    lootToGive[lootIdx] += lootType;
                                }
                                else
                                {
                                    lootToGive.Add(lootIdx, lootType);
                                }
                            }
                        }
                    }
                }
            }
            // Each entry goes to player 0 and, in local co-op, also to player 1. Each player
            // receives the full count.
            foreach (KeyValuePair<int, int> pair in lootToGive)
            {
                for (int playerIdx = 0; playerIdx < (PlayerMgr.IsLocalCoopMode() ? 2 : 1); playerIdx++)
                {
                    PlayerMgr.player[playerIdx].AddItem(pair.Key, pair.Value);
                }
            }
        }
    }
}
