/*
 * Scales monster health, attack, poise damage, XP and upgrade-item drops by difficulty tier. Each
 * calculation starts from a base tier, usually from GetCurrentMissionTier, which reads the active
 * mission in the shared GameSession and the character's upTier. Some calculations instead use an
 * explicit mission's challengeTier. Either base tier then passes through GetNGAdjustedTier for the
 * level that PlayerMgr.GetNgLevel reports. AdjustUpgradeItem swaps a generic upgrade loot entry
 * for an element- and tier-specific one, with GetUpgradeTier choosing the tier and GetUpgradeElem
 * the element; one static Rand serves all instances.
 */
using System;
using System.Linq;
using Common;
using ProjectMage.player;

namespace ProjectMage.gamestate
{
    public class MissionTierAdjustor
    {
        static Rand Rand = new Rand();
        GameSession gameSession;
        
        /// <summary>
        /// NG levels 1 to 10 compress the tier toward a fixed base using integer division. Levels
        /// above 10 act as 10, and any other level returns the tier unchanged. Example: tier 10
        /// becomes 21 at level 1 (16 + 10/2) and 27 at level 2 (24 + 10/3).
        /// </summary>
        public int GetNGAdjustedTier(int tier)
        {
            int ngLevel = PlayerMgr.GetNgLevel();
            if(ngLevel > 10)
            {
                ngLevel = 10;
            }
            switch(ngLevel)
            {
                case 1:
                    {
                        tier = 16 + tier / 2;
                        break;
                    }
                case 2:
                    {
                        tier = 24 + tier / 3;
                        break;
                    }
                case 3:
                    {
                        tier = 28 + tier / 4;
                        break;
                    }
                case 4:
                    {
                        tier = 30 + tier / 5;
                        break;
                    }
                case 5:
                    {
                        tier = 32 + tier / 6;
                        break;
                    }
                case 6:
                    {
                        tier = 34 + tier / 7;
                        break;
                    }
                case 7:
                    {
                        tier = 36 + tier / 8;
                        break;
                    }
                case 8:
                    {
                        tier = 37 + tier / 9;
                        break;
                    }
                case 9:
                    {
                        tier = 38 + tier / 10;
                        break;
                    }
                case 10:
                    {
                        tier = 39 + tier / 11;
                        break;
                    }
            }
            return tier;
        }
        
        public MissionTierAdjustor(GameSession gameSession)
        {
            this.gameSession = gameSession;
        }
        /// <summary>
        /// hpAdjust is 1 + tier × winc. winc grows by 0.015 per tier from tier 5, is capped at
        /// 0.32, and only after the cap shrinks by 0.004 per tier above 10. Example: tier 10 gives
        /// winc 0.275 and hpAdjust 3.75; tier 21 gives winc 0.32 - 0.044 = 0.276 and about 6.8.
        /// </summary>
        public float GetHPAdjust(ProjectMage.character.Character targ)
        {
            float hpAdjust = 1f;
            float tier = GetNGAdjustedTier(GetCurrentMissionTier(targ));
            float winc = 0.2f;
            if(tier >= 5)
            {
                winc += (tier - 5) * 0.015f;
            }
            if(winc > 0.32f)
            {
                winc = 0.32f;
            }
            if(tier > 10)
            {
                winc -= (tier - 10) * 0.004f;
            }
            hpAdjust += tier * winc;
            // At tier 0 only, characters with a mage or minion-parent index get 25% less.
            if(tier == 0f && targ != null)
            {
                if(targ.mageIdx > -1 || targ.minionParentIdx > -1)
                {
                    hpAdjust *= 0.75f;
                }
            }
            return hpAdjust;
        }
        /// <summary>
        /// Maps attack power to a poise multiplier of 0.75 + power/10, clamped between 1 and 2.5.
        /// Example: tier 0 power 1.5 gives 0.9, which is raised to 1; tier 10 power 3.9375 gives
        /// about 1.14.
        /// </summary>
        public float GetPoiseAttackAdjust(ProjectMage.character.Character attacker)
        {
            float poiseAdj = 1f;
            float power = GetAttackAdjust(attacker);
            power = 0.75f + power / 10f;
            if(power > 2.5f)
            {
                power = 2.5f;
            }
            if(power > poiseAdj)
            {
                poiseAdj = power;
            }
            return poiseAdj;
        }
        /// <summary>
        /// power is (2 + tier × pinc) × 0.75. pinc grows by 0.025 per tier from tier 3 and shrinks
        /// by 0.004 per tier above 15, and the 0.6 cap is applied last. Example: tier 0 gives 1.5,
        /// and tier 10 gives (2 + 10 × 0.325) × 0.75 = 3.9375.
        /// </summary>
        public float GetAttackAdjust(ProjectMage.character.Character attacker)
        {
            float power = 2f;
            float tier = GetNGAdjustedTier(GetCurrentMissionTier(attacker));
            float pinc = 0.15f;
            if(tier >= 3)
            {
                pinc += (tier - 3) * 0.025f;
            }
            if(tier > 15)
            {
                pinc -= (tier - 15) * 0.004f;
            }
            if(pinc > 0.6f)
            {
                pinc = 0.6f;
            }
            power += tier * pinc;
            power *= 0.75f;
            if(tier == 0f && attacker != null)
            {
                if(attacker.mageIdx > -1 || attacker.minionParentIdx > -1)
                {
                    power *= 0.75f;
                }
            }
            return power;
        }
        
        /// <summary>
        /// Only the loot entry of type 4 named "gear_up1" gets replaced by a specific upgrade.
        /// Every other entry passes through AdjustUpgradeItem unchanged.
        /// </summary>
        public bool NeedsSplitUpgradeItemDrops(int lDefIdx)
        {
            LootHero.loot.LootDef ldef = LootHero.loot.LootCatalog.lootDef[lDefIdx];
            if(ldef.type == 4 && ldef.name == "gear_up1")
            {
                return true;
            }
            return false;
        }
        public int AdjustUpgradeItem(int lDefIdx, ProjectMage.character.Character targ, bool min, bool max, bool rand)
        {
            return AdjustUpgradeItem(lDefIdx, null, targ, min, max, rand, -1, null);
        }
        public int AdjustUpgradeItem(
            int lDefIdx,
            Chronicler.missions.Mission mission, ProjectMage.character.Character targ, bool min, bool max, bool rand,
            int idx = -1, Bestiary.monsters.MonsterDef mDef = null)
        {
            // idx only chooses between the two results of a paired element in GetUpgradeElem: 0
            // selects one, and any other value selects the other. Passing -1 asks for a random
            // draw.
            if(idx == -1)
            {
                idx = Rand.GetRandomInt(0, 2);
            }
            if(NeedsSplitUpgradeItemDrops(lDefIdx))
            {
                int tier = GetUpgradeTier(mission, targ, min, max, rand);
                // Without an explicit monster definition, the target character's monster is used,
                // or else the mission's first eligible target. A null result still works, because
                // GetUpgradeElem then returns 6.
                if(mDef == null)
                {
                    if(targ != null)
                    {
                        mDef = Bestiary.monsters.MonsterCatalog.monsterDef[targ.monsterIdx];
                    }
                    else
                    {
                        mDef = GetMissionMonsterDef(mission);
                    }
                }
                int nlDefIdx = GetUpgradeLDefIdxFromTier(tier, mDef, idx);
                // If the built name has no loot entry, the generic item is kept.
                if(nlDefIdx > -1)
                {
                    lDefIdx = nlDefIdx;
                }
            }
            return lDefIdx;
        }
        /// <summary>
        /// Builds "gear_" + element name + (tier + 1), with tier capped at 4, so suffixes run from
        /// 1 to 5. Elements 6 to 11 map to phys, fire, cold, poison, light and dark. Example: tier
        /// 2 with element 7 looks up "gear_fire3".
        /// </summary>
        int GetUpgradeLDefIdxFromTier(int tier, Bestiary.monsters.MonsterDef mDef, int idx)
        {
            if(tier > 4)
            {
                tier = 4;
            }
            int upElem = GetUpgradeElem(mDef, idx);
            string name = "up";
            switch(upElem)
            {
                case 6:
                {
                    name = "phys";
                    break;
                }
                case 7:
                {
                    name = "fire";
                    break;
                }
                case 8:
                {
                    name = "cold";
                    break;
                }
                case 9:
                {
                    name = "poison";
                    break;
                }
                case 10:
                {
                    name = "light";
                    break;
                }
                case 11:
                {
                    name = "dark";
                    break;
                }
            }
            name = "gear_" + name + (tier + 1).ToString();
            return LootHero.loot.LootCatalog.GetLootIdxOrNegative(name);
        }
        public int GetUpgradeTier(ProjectMage.character.Character targ, bool min, bool max, bool rand)
        {
            return GetUpgradeTier(null, targ, min, max, rand);
        }
        /// <summary>
        /// A null mission, or a mission with no resolvable target, counts as one element.
        /// </summary>
        public int GetUpgradeElemCount(Chronicler.missions.Mission mission)
        {
            if(mission != null)
            {
                Bestiary.monsters.MonsterDef mDef = GetMissionMonsterDef(mission);
                return GetUpgradeElemCount(mDef);
            }
            return 1;
        }
        /// <summary>
        /// Returns the definition of the first target that lacks flag 0x13 and whose name resolves
        /// in the monster catalog. Returns null when no target qualifies.
        /// </summary>
        public Bestiary.monsters.MonsterDef GetMissionMonsterDef(Chronicler.missions.Mission mission)
        {
            if(mission != null && mission.target.Count > 0)
            {
                foreach(Chronicler.missions.MissionTarget mt in mission.target)
                {
                    if(!mt.targetFlags.Contains(0x13))
                    {
                        int mIdx = Bestiary.monsters.MonsterCatalog.GetMonsterIdx(mt.target);
                        if(mIdx > -1)
                        {
                            return Bestiary.monsters.MonsterCatalog.monsterDef[mIdx];
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Returns 1 for a null definition and for the eight listed element values, each of which
        /// GetUpgradeElem maps to one result whatever idx is. Returns 2 for any other value.
        /// </summary>
        public int GetUpgradeElemCount(Bestiary.monsters.MonsterDef mDef)
        {
            if(mDef != null)
            {
                int elem = mDef.gameMonster.GetElem(null);
                switch(elem)
                {
                    case 0:
                    case 0x1:
                    case 0x4:
                    case 0x5:
                    case 0xe:
                    case 0x10:
                    case 0x15:
                    case 0x1a:
                    {
                        return 1;
                    }
                    default:
                    {
                        return 2;
                    }
                }
            }
            return 1;
        }
        /// <summary>
        /// Maps a monster's element value to an upgrade element from 6 to 11. For the paired cases,
        /// idx 0 picks the first result and any other idx the second; unlisted values and a null
        /// definition give 6. Example: element 0x3 gives 7 for idx 0 and 10 otherwise.
        /// </summary>
        public int GetUpgradeElem(Bestiary.monsters.MonsterDef mDef, int idx)
        {
            if(mDef != null)
            {
                int elem = mDef.gameMonster.GetElem(null);
                switch(elem)
                {
                    case 0x1:
                    {
                        return 7;
                    }
                    case 0x5:
                    {
                        return 6;
                    }
                    case 0xe:
                    {
                        return 8;
                    }
                    case 0x4:
                    {
                        return 9;
                    }
                    case 0x10:
                    {
                        return 10;
                    }
                    case 0x15:
                    case 0x1a:
                    {
                        return 11;
                    }
                    case 0x3:
                    case 0x16:
                    {
                        if(idx != 0)
                        {
                            return 10;
                        }
                        return 7;
                    }
                    case 0xa:
                    case 0x17:
                    {
                        if(idx != 0)
                        {
                            return 11;
                        }
                        return 7;
                    }
                    case 0xb:
                    {
                        if(idx != 0)
                        {
                            return 9;
                        }
                        return 7;
                    }
                    case 0x2:
                    {
                        if(idx != 0)
                        {
                            return 11;
                        }
                        return 8;
                    }
                    case 0xf:
                    {
                        if(idx != 0)
                        {
                            return 10;
                        }
                        return 6;
                    }
                    case 0x11:
                    case 0x1b:
                    case 0x1e:
                    {
                        if(idx != 0)
                        {
                            return 10;
                        }
                        return 8;
                    }
                    case 0x12:
                    case 0x19:
                    {
                        if(idx != 0)
                        {
                            return 9;
                        }
                        return 11;
                    }
                    case 0x14:
                    {
                        if(idx != 0)
                        {
                            return 10;
                        }
                        return 9;
                    }
                    case 0x7:
                    {
                        if(idx != 0)
                        {
                            return 6;
                        }
                        return 8;
                    }
                    case 0xc:
                    case 0x18:
                    {
                        if(idx != 0)
                        {
                            return 10;
                        }
                        return 11;
                    }
                    case 0x6:
                    {
                        if(idx != 0)
                        {
                            return 6;
                        }
                        return 7;
                    }
                    case 0x9:
                    {
                        if(idx != 0)
                        {
                            return 6;
                        }
                        return 9;
                    }
                    case 0x13:
                    {
                        if(idx != 0)
                        {
                            return 6;
                        }
                        return 11;
                    }
                    case 0x8:
                    {
                        if(idx != 0)
                        {
                            return 9;
                        }
                        return 8;
                    }
                    case 0xd:
                    {
                        if(idx != 0)
                        {
                            return 8;
                        }
                        return 7;
                    }
                    default:
                    {
                        return 6;
                    }
                }
            }
            return 6;
        }

        /// <summary>
        /// ftier is tier × 0.19, plus 0.1 for tiers 6 to 25, plus another 0.1 for tiers 11 to 20,
        /// plus 0.3, capped at 4.5. The rand, min and max factors then shrink it, and truncation
        /// gives a result capped at 4. Example: tier 10 gives 2.3, so tier 2, or tier 0 with min
        /// (0.805).
        /// </summary>
        public int GetUpgradeTier(Chronicler.missions.Mission mission, ProjectMage.character.Character targ, bool min, bool max, bool rand)
        {
            int tier = 0;
            float ftier = 0f;
            float tierMult = 0.19f;
            if(mission != null)
            {
                tier = GetNGAdjustedTier(mission.challengeTier);
            }
            else
            {
                tier = GetNGAdjustedTier(GetCurrentMissionTier(targ));
            }
            ftier = (float)tier * tierMult;
            if(tier > 5 && tier <= 25)
            {
                ftier += 0.1f;
            }
            if(tier > 10 && tier <= 20)
            {
                ftier += 0.1f;
            }
            ftier += 0.3f;
            if (ftier > 4.5f)
            {
                ftier = 4.5f;
            }
            if (rand)
            {
                // Half the time the value drops by only 1%; otherwise it is scaled by a factor
                // from GetRandomFloat(0.35, 0.99).
                if (Rand.CoinToss(0.5f))
                {
                    ftier *= 0.99f;
                }
                else
                {
                    ftier *= Rand.GetRandomFloat(0.35f, 0.99f);
                }
            }
            if (min)
            {
                ftier *= 0.35f;
            }
            if (max)
            {
                ftier *= 0.99f;
            }
            tier = (int)ftier;
            if(tier > 4)
            {
                tier = 4;
            }
            return tier;
        }
        public float GetXPAdjust(ProjectMage.character.Character targ)
        {
            return GetXPAdjust(null, targ);
        }
        public float GetXPAdjust(Chronicler.missions.Mission mission, ProjectMage.character.Character targ)
        {
            float xpAdjust = 1f;
            int missionTier = 0;
            if(mission != null)
            {
                missionTier = mission.challengeTier;
            }
            else
            {
                missionTier = GetCurrentMissionTier(targ);
            }
            missionTier = GetNGAdjustedTier(missionTier);
            if(mission != null)
            {
                // For mission type 6, gauntletMgr.startTier + 5 replaces the tier after NG
                // adjustment, so that value is used as is.
                if(mission.GetMissionType() == 6)
                {
                    missionTier = GameSessionMgr.gameSession.gauntletMgr.startTier + 5;
                }
            }
            return xpAdjust + player.PlayerStats.GetXPTierAdjust(missionTier);
        }
        /// <summary>
        /// targ must not be null, since its upTier is read directly. The NG-adjusted value of the
        /// larger of upTier and the current mission tier is returned.
        /// </summary>
        public int GetTargTier(ProjectMage.character.Character targ)
        {
            int curTier = GetCurrentMissionTier(targ);
            if(targ.upTier > curTier)
            {
                return GetNGAdjustedTier(targ.upTier);
            }
            return GetNGAdjustedTier(curTier);
        }
        /// <summary>
        /// With an active mission, a null targ gets the area tier, a mage or minion gets
        /// challengeTier + upTier, and any other character gets areaTier + upTier. Without an
        /// active mission, the result is targ's upTier, or 0 for null. Example: areaTier 3 and
        /// upTier 1 give 4 for an ordinary monster.
        /// </summary>
        int GetCurrentMissionTier(ProjectMage.character.Character targ)
        {
            if(gameSession.activeMission > -1)
            {
                if(targ == null)
                {
                    return Chronicler.missions.MissionCatalog.mission[gameSession.activeMission].areaTier;
                }
                if(targ.minionParentIdx > -1 || targ.mageIdx > -1)
                {
                    return Chronicler.missions.MissionCatalog.mission[gameSession.activeMission].challengeTier + targ.upTier;
                }
                return Chronicler.missions.MissionCatalog.mission[gameSession.activeMission].areaTier + targ.upTier;
            }
            if(targ != null)
            {
                return targ.upTier;
            }
            return 0;
        }
    }
}
