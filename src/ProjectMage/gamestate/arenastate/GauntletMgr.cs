/*
 * Runs a gauntlet arena mission. Activate resets the run and builds a shuffled list of mage
 * monster names, and Update, called every frame, spawns the next name whenever too few mages are
 * alive. Each spawned character takes the current tier as its upTier and advances it. Once five
 * tiers past the start have spawned and every mage is gone, the host completes the mission and
 * records the new tier in a player flag, which GetGauntletTier and SetGauntletTier read and write.
 * Only the host spawns, completes or transitions; other peers only track time and highestSpawned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using ProjectMage.character;
using ProjectMage.player;
using ProjectMage.gamestate.mage;
using Chronicler.missions;

namespace ProjectMage.gamestate.arenastate
{
    public class GauntletMgr
    {
        /// <summary>
        /// Tiers advance in steps of this size: a run spawns this many characters, and
        /// GetGauntletTier only checks flags at multiples of it.
        /// </summary>
        public const int MAGES_PER_TIER = 5;
        public const int MAX_TIER = 40;
        /// <summary>
        /// Prefix of the player flags that record gauntlet progress, e.g. $gnt_10.
        /// </summary>
        public const string GAUNTLET_PREFIX = "$gnt_";
        public float gauntletFrame;
        
        /// <summary>
        /// Tier of the first spawn in this run. currentTier is the tier the next spawn will get and
        /// rises by one per spawn.
        /// </summary>
        public int startTier;
        public int currentTier;
        /// <summary>
        /// Names still to spawn, taken from the front and refilled by CreateList when empty.
        /// </summary>
        public List<string> monsters;
        /// <summary>
        /// Highest upTier % 5 among existing mages, recomputed from 0 on every Update.
        /// </summary>
        public int highestSpawned;

        private Rand Rand = new Rand();

        /// <summary>
        /// Sets the progress flag for tier: tier 10 sets $gnt_10.
        /// </summary>
        public static void SetGauntletTier(int tier)
        {
            PlayerMgr.SetPlayersFlags(GAUNTLET_PREFIX + tier.ToString(),0,false);
        }
        /// <summary>
        /// True when a mission is active and its catalog entry is of the gauntlet type.
        /// </summary>
        public static bool IsActive
        {
            get
            {
                return GameSessionMgr.gameSession.activeMission > -1 && Chronicler
                    .missions.MissionCatalog.mission[GameSessionMgr
                    .gameSession.activeMission].GetMissionType() == 
                    Chronicler.missions.Mission.MISSION_TYPE_GAUNTLET;
            }
        }
        /// <summary>
        /// Checks flags at 0, 5, ..., 35 and returns the highest set one plus MAGES_PER_TIER. With
        /// $gnt_0 and $gnt_5 set it returns 10; with none set it returns 5. Flags at 40 or above
        /// are not examined.
        /// </summary>
        public static int GetGauntletTier()
        {
            int maxTier = 0;
            for (int a = 0; a < MAX_TIER; a += MAGES_PER_TIER)
            {
                if (PlayerMgr.HasFlag(GAUNTLET_PREFIX + a, false))
                {
                    maxTier = a;
                }
            }
            return maxTier + MAGES_PER_TIER;
        }

        /// <summary>
        /// Resets timers and the spawn count, starts battling at startTier and builds a fresh
        /// monster list. It must run before Update, so that monsters is not null.
        /// </summary>
        public void Activate(int startTier)
        {
            gauntletFrame = 0;
            this.startTier = startTier;
            this.currentTier = startTier;
            this.phase = PHASE_BATTLING;

            this.highestSpawned = 0;

            CreateList();
        }

        /// <summary>
        /// Collects the mages whose mission outcome flag the player has and adds the four base
        /// mages if missing, so the list holds at least four names. It then shuffles them into
        /// monsters.
        /// </summary>
        public void CreateList()
        {
            monsters = new List<string>();

            List<string> tempList = new List<string>();

            // Each of the 21 cases maps an outcome flag to the monster name spawned for it. The
            // defaults before the switch are always overwritten, because a stays within 0 to 20.
            for (int a = 0; a < 21; a++)
            {
                string monsterOutcome = "m_pyro";
                string monoster = "pyromancer";
                switch (a)
                {
                    case 0:
                        monsterOutcome = "@misn_m_pyro";
                        monoster = "pyromancer";
                        break;
                    case 1:
                        monsterOutcome = "@misn_m_cryo";
                        monoster = "cryomancer";
                        break;
                    case 2:
                        monsterOutcome = "@misn_m_veno";
                        monoster = "venomancer";
                        break;
                    case 3:
                        monsterOutcome = "@misn_m_hydro";
                        monoster = "hydromancer";
                        break;
                    case 4:
                        monsterOutcome = "@misn_m_electro";
                        monoster = "electromancer";
                        break;
                    case 5:
                        monsterOutcome = "@misn_m_aero";
                        monoster = "aeromancer";
                        break;
                    case 6:
                        monsterOutcome = "@misn_m_terra";
                        monoster = "terramancer";
                        break;
                    case 7:
                        monsterOutcome = "@misn_m_necro";
                        monoster = "necromancer";
                        break;
                    case 8:
                        monsterOutcome = "@misn_m_thauma";
                        monoster = "thaumamancer";
                        break;
                    case 9:
                        monsterOutcome = "@misn_m_sangui";
                        monoster = "sanguimancer";
                        break;
                    case 10:
                        monsterOutcome = "@misn_m_fungal";
                        monoster = "fungalmancer";
                        break;
                    case 11:
                        monsterOutcome = "@misn_m_corpu";
                        monoster = "corpumancer";
                        break;
                    case 12:
                        monsterOutcome = "@misn_m_mechano";
                        monoster = "mechanomancer";
                        break;
                    case 13:
                        monsterOutcome = "@misn_m_lumini";
                        monoster = "luminimancer";
                        break;
                    case 14:
                        monsterOutcome = "@misn_m_neuro";
                        monoster = "neuromancer";
                        break;
                    case 15:
                        monsterOutcome = "@misn_m_chrono";
                        monoster = "chronomancer";
                        break;
                    case 16:
                        monsterOutcome = "@misn_m_draco";
                        monoster = "dracomancer";
                        break;
                    case 17:
                        monsterOutcome = "@misn_m_diablo";
                        monoster = "diablomancer";
                        break;
                    case 18:
                        monsterOutcome = "@misn_m_umbra";
                        monoster = "umbramancer";
                        break;
                    case 19:
                        monsterOutcome = "@misn_m_kineto";
                        monoster = "kinetomancer";
                        break;
                    case 20:
                        monsterOutcome = "@misn_m_biblio";
                        monoster = "bibliomancer";
                        break;
                }
                if (PlayerMgr.HasFlag(monsterOutcome,false))
                {
                    tempList.Add(monoster);
                }
            }

            if(!tempList.Contains("pyromancer"))
            {
                tempList.Add("pyromancer");
            }
            if (!tempList.Contains("cryomancer"))
            {
                tempList.Add("cryomancer");
            }
            if (!tempList.Contains("venomancer"))
            {
                tempList.Add("venomancer");
            }
            if (!tempList.Contains("hydromancer"))
            {
                tempList.Add("hydromancer");
            }
           
            // Shuffles by repeatedly moving a randomly chosen remaining name to the end of
            // monsters until tempList is empty.
            while (tempList.Count > 0)
            {
                int rand = this.Rand.GetRandomInt(0, tempList.Count);
                monsters.Add(tempList[rand]);
                tempList.RemoveAt(rand);
            }
        }

        /// <summary>
        /// Rebuilds and reshuffles monsters as a side effect, then reports whether more than two
        /// names are available.
        /// </summary>
        internal bool CanActivate()
        {
            CreateList();
            if (monsters.Count > 2)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Phase values. Update only spawns in PHASE_BATTLING and only advances outFrame in
        /// PHASE_COMPLETE or PHASE_RETURNING.
        /// </summary>
        public const int PHASE_BATTLING = 0;
        public const int PHASE_COMPLETE = 1;
        public const int PHASE_RETURNING = 2;
        public const int PHASE_TRANSITIONING = 3;
        public int phase;
        public float outFrame;
        /// <summary>
        /// Called every frame: advances gauntletFrame, recomputes highestSpawned, and on the host
        /// drives the return transition and spawning.
        /// </summary>
        public void Update(float frameTime)
        {
            gauntletFrame += frameTime;

            this.highestSpawned = 0;
            // Until gauntletFrame passes 3, nothing is counted or spawned.
            if (gauntletFrame > 3 && phase == PHASE_BATTLING)
            {
                for (int a = 0; a < GameSessionMgr.gameSession.mageMgr.mage.Length; a++)
                {
                    Mage mage = GameSessionMgr.gameSession.mageMgr.mage[a];
                    if (mage.exists && mage.charIdx > -1)
                    {
                        // upTier % 5 is the position within a block of five tiers: upTier 7 gives
                        // 2.
                        int comboCount = CharMgr.character[mage.charIdx].upTier % 5;
                        if (comboCount > highestSpawned)
                        {
                            highestSpawned = comboCount;
                        }
                    }
                }
            }
            
            
            // Everything below runs only on the host, and peers learn of results through the
            // NetworkEvents calls.
            if(NetworkMgr.Instance.IsHost())
            {
                if (phase == PHASE_COMPLETE || phase == PHASE_RETURNING)
                {
                    outFrame += frameTime;
                    // Once outFrame passes 12 in PHASE_RETURNING, each world mission in area 7 is
                    // started as a portal transition. The phase then moves to PHASE_TRANSITIONING,
                    // which stops this branch from running again.
                    if (phase == PHASE_RETURNING && outFrame > 12)
                    {
                        for (int a = 0; a < Chronicler.missions.MissionCatalog.mission.Count; a++)
                        {
                            Mission mison = Chronicler.missions.MissionCatalog.mission[a];
                            if (mison.GetMissionType() ==
                                Chronicler.missions.Mission.MISSION_TYPE_WORLD &&
                                mison.area == 7)
                            {
                                GameSessionMgr.gameSession.StartTransition(a, GameSession.GameStateAction.None);
                                NetworkEvents.OnGoToMission(a, NetworkEvents.MissionTransitionType.Portal);
                                phase = PHASE_TRANSITIONING;
                            }
                        }
                    }

                }
                // Spawning is considered only after the 3-unit delay, while no arena is active and
                // while battling.
                if (gauntletFrame > 3 && 
                    GameSessionMgr.gameSession.mapMgr.arenas.active < 0 &&
                    phase == PHASE_BATTLING)
                {
                    // This loop counts existing mages and repeats the highestSpawned scan.
                    int aliveCount = 0;
                    for (int a = 0; a < GameSessionMgr.gameSession.mageMgr.mage.Length; a++)
                    {
                        Mage mage = GameSessionMgr.gameSession.mageMgr.mage[a];
                        if (mage.exists)
                        {
                            aliveCount++;
                            if (mage.charIdx > -1)
                            {
                                int comboCount = CharMgr.character[mage.charIdx].upTier % 5;
                                if (comboCount > highestSpawned)
                                {
                                    highestSpawned = comboCount;
                                }
                            }
                        }
                    }
                    // Normally one mage must stay alive, and two on the last tier of a block of
                    // five: currentTier 4 gives (4+1) % 5 == 0, so minCount is 2.
                    int minCount = 1;
                    if ((this.currentTier + 1) % 5 == 0)
                    {
                        minCount = 2;
                    }
                    // After five spawns since startTier (e.g. startTier 10, currentTier 15), the
                    // mission completes when the last mage dies, and flag startTier + 5 is set.
                    // The phase change stops this from repeating.
                    if (this.currentTier >= this.startTier + GauntletMgr.MAGES_PER_TIER)
                    {
                        if (aliveCount == 0)
                        {
                            if (GameSessionMgr.gameSession.activeMission > -1)
                            {
                                PlayerMgr.CompleteMission(GameSessionMgr.gameSession.activeMission);
                                NetworkEvents.OnMissionComplete(
                                    GameSessionMgr.gameSession.activeMission);
                            }

                            phase = PHASE_COMPLETE;
                            outFrame = 0;

                            SetGauntletTier(startTier + GauntletMgr.MAGES_PER_TIER);
                        }
                        // With minCount at 0, aliveCount < minCount can never be true, so spawning
                        // stops.
                        minCount = 0;
                    }
                    if (aliveCount < minCount)
                    {
                        // An empty list is refilled instead of spawning, and the spawn then
                        // happens on a later frame.
                        if (this.monsters.Count > 0)
                        {
                            // With no mage zones nothing spawns and the tier does not advance.
                            if (GameSessionMgr.gameSession.mageMgr.mageZones.Count > 0)
                            {
                                int rand = Rand.GetRandomInt(0, GameSessionMgr.gameSession.mageMgr.mageZones.Count);
                                int newCharIdx = CharMgr.AddCharacter(
                                    GameSessionMgr.gameSession.mageMgr.mageZones[rand],
                                    Rand.GetRandomInt(0,2),
                                    this.monsters[0]);
                                // A failed AddCharacter (-1) leaves the list and tier unchanged,
                                // so the same name is tried again next frame.
                                if (newCharIdx > -1)
                                {
                                    Character newChar = CharMgr.character[newCharIdx];
                                    // The tier is stored before currentTier advances, so the first
                                    // spawn of a run gets startTier.
                                    newChar.upTier = this.currentTier;
                                    // The warp-in animation and effect are used only if the
                                    // monster has a warpin animation.
                                    if (newChar.anim.CheckAnim("warpin") > -1)
                                    {
                                        newChar.anim.SetAnim("warpin", false, true);
                                        newChar.warp.SetWarpIn(1, newChar.loc, 0, 2, false);
                                    }

                                    Bestiary.monsters.MonsterDef monsterDef =
                                            Bestiary.monsters.MonsterCatalog.monsterDef[newChar.monsterIdx];


                                    // Mage monsters are also registered with mageMgr, with 3
                                    // cycles and cycleMaxDamage at 20% of max HP: 100 HP gives 20.
                                    if (monsterDef.gameMonster.mage)
                                    {

                                        int mageIdx = GameSessionMgr.gameSession.mageMgr.AddMage(newChar);
                                        if (mageIdx > -1)
                                        {
                                            newChar.mageIdx = mageIdx;
                                            Mage newMage = GameSessionMgr.gameSession.mageMgr.mage[mageIdx];
                                            newMage.totalCycles = 3;
                                            newMage.cycleMaxDamage = monsterDef.gameMonster.GetMaxHP(newChar) * 0.2f;
                                        }
                                    }
                                    // HP is set to the max HP computed for the character as now
                                    // configured.
                                    newChar.hp = monsterDef.gameMonster.GetMaxHP(newChar);
                                    this.currentTier++;
                                    this.monsters.RemoveAt(0);
                                    
                                    // Peers are told of the spawn only after all its state is set.
                                    NetworkEvents.OnCharacterSpawn(
                                        newCharIdx, true, 0);
                                }
                            }
                        }
                        else
                        {
                            CreateList();
                        }
                    }
                }
            }
        }
    }
}
