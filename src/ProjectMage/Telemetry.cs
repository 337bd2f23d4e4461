/*
 * Collects gameplay analytics for the main local player and sends them as named events with
 * anonymous-object payloads through an ITelemetryImpl, created here as TelemetryPlayFab. A single
 * instance keeps per-mission counters, a sampled position path and an equipment snapshot.
 * StartMission resets them, hooks such as OnCharacterDeath, OnXpGain and OnSilverGain add to them,
 * MissionSuccess or MissionFailed record the outcome, and EndMission reports the totals. Update
 * must run every frame to mirror the network login state and to sample the path. Repeated errors
 * are merged into one counted event, which is sent only when a different error arrives or
 * OnExiting runs.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using NetworkingCommon;
using Common;
using Common.gamestate;
using ProjectMage.character;
using ProjectMage.gamestate;
using ProjectMage.hud;
using ProjectMage.map;
using ProjectMage.player;
using NetworkingPlayFab;

#endregion

namespace ProjectMage
{
    class Telemetry
    {
        /// <summary>
        /// Sent as its int value in end_reason, so ReturnHome is 0 and ExitToMenu is 1.
        /// </summary>
        public enum EndMissionReason
        {
            ReturnHome,
            ExitToMenu,
        }

        /// <summary>
        /// The severity an error logged through NetworkMgr.LogError carries as its aux data.
        /// </summary>
        public static class LogSeverities
        {
            public const string Error = "Error";
            public const string Fatal = "Fatal";
        }

        /// <summary>
        /// Built on first use of the class; the constructor reads PlatformMgr.Instance, so that
        /// singleton is initialized first.
        /// </summary>
        public static Telemetry Instance = new Telemetry();
        private ITelemetryImpl telemetryImpl;
        /// <summary>
        /// One id for the life of this instance, attached to most events to group them by run;
        /// missionGuid, by contrast, is replaced on each StartMission.
        /// </summary>
        private Guid sessionGuid = Guid.NewGuid();
        private Guid missionGuid = Guid.NewGuid();
        private DateTime missionStartTime;
        private int missionIdx;
        private int missionTime;
        private bool missionSuccess;
        private int faction;
        private bool isCoop;
        private int monsterKills;
        private int mageKills;
        private int bossKills;
        private int playerKills;
        private int playerDeaths;
        /// <summary>
        /// Flat buffer of x,y pairs: pair k sits at [2k] and [2k+1], and playerPathIndex counts
        /// pairs, not ints.
        /// </summary>
        private int[] playerPath = new int[360];
        private int playerPathIndex = 0;
        private float timeSincePlayerPathSnap = 0.0f;
        /// <summary>
        /// Seconds of field play between path samples.
        /// </summary>
        private static float playerPathSnapTimeInSeconds = 10.0f;
        private int playerXp;
        private int playerSilver;
        /// <summary>
        /// 31 slots, matching the loop in UpdatePlayerEquipment; both arrays hold -1 for an empty
        /// slot.
        /// </summary>
        private int[] playerEquipment = new int[31];
        private int[] playerEquipmentUpgrade = new int[31];
        private string platform;
        private string gameVersion;
        private bool potentialCharacterCreation;
        /// <summary>
        /// These fields hold the pending merged error: its text, the latest aux data, the account,
        /// session and mission it was counted under, and how many times it has repeated.
        /// </summary>
        private string lastError;
        private string lastErrorAuxData;
        private string lastErrorAccountName;
        private Guid lastErrorSessionGuid = Guid.Empty;
        private Guid lastErrorMissionGuid = Guid.Empty;
        private int lastErrorCount;

        public Telemetry()
        {
            telemetryImpl = new TelemetryPlayFab();
            platform = PlatformMgr.Instance.PlatformString;
            // Fixed string sent as game_version in every event.
            gameVersion = "2.0.0.0";
        }

        public void Update(float frameTime)
        {
            // Copied every frame so that the telemetry back end tracks NetworkMgr's login state.
            telemetryImpl.IsLoggedIn = NetworkMgr.Instance.IsLoggedIn;

            // Samples only while playing and in the field mission state, so time spent in menus or
            // in other mission states does not advance the sampling clock.
            if (GameState.state == GameState.STATE_PLAYING && GameSessionMgr.gameSession.missionState == GameSession.MISSION_STATE_FIELD)
            {
                timeSincePlayerPathSnap += frameTime;

                if (timeSincePlayerPathSnap >= playerPathSnapTimeInSeconds)
                {
                    // Subtracting keeps the leftover time; e.g. with 10 s spacing, reaching 10.3 s
                    // leaves 0.3 s, so samples stay on a steady 10 s rhythm instead of drifting by
                    // each frame's overshoot.
                    timeSincePlayerPathSnap -= playerPathSnapTimeInSeconds;

                    // With 360 ints the test passes only while playerPathIndex is below 179, so at
                    // most 179 pairs are kept (about 1790 s of field time at 10 s each) and later
                    // samples are dropped.
                    if (playerPathIndex * 2 < playerPath.Length - 2)
                    {
                        Vector2 playerLoc = PlayerMgr.GetMainPlayer().GetCharacter().loc;
                        // Positions are cast to int, which drops the fractional part.
                        playerPath[playerPathIndex * 2] = (int)playerLoc.X;
                        playerPath[playerPathIndex * 2 + 1] = (int)playerLoc.Y;

                        playerPathIndex++;
                    }
                }
            }
        }

        public void OnFileBug(string description)
        {
            // Flushes queued events first, so that they are sent ahead of the bug report.
            telemetryImpl.FlushTelemetry();

            // We have a max field size in telemetry per field (~10k), so we need to limit the length here.
            List<string> logList = GameLog.GetAllLogsDump();
            int totalLogLength = 0;
            // Budget for log text left after the description under the 9500-character limit; e.g.
            // a 500-character description leaves 9000.
            int totalPossibleLength = 9500 - description.Length;
            for (int i = 0; i < logList.Count; i++)
            {
                totalLogLength = totalLogLength + logList.ElementAt(i).Length;
                // Cuts from the first entry that pushes the running total over budget, dropping
                // that entry and all after it. For example, with a 9000 budget and entries of
                // 4000, 4000 and 2000 characters, the totals 4000, 8000 and 10000 keep the first
                // two. A description over 9500 characters makes the budget negative, which drops
                // every entry.
                if (totalLogLength > totalPossibleLength)
                {
                    logList.RemoveRange(i, logList.Count - i);
                    break;
                }
            }

            telemetryImpl.TelemetryEvent("game_bug", new
            {
                msg = description,
                log = logList,
                platform = platform,
                game_version = gameVersion,             
            });
            // Flushed again so the report is sent now rather than left in the queue.
            telemetryImpl.FlushTelemetry();
        }

        public void StartMission()
        {
            // Flushes events from before this mission, then resets every per-mission counter and
            // the path buffer.
            telemetryImpl.FlushTelemetry();

            // Local wall-clock time; all mission and gameplay durations are measured from here in
            // whole seconds.
            missionStartTime = DateTime.Now;
            missionIdx = GameSessionMgr.gameSession.activeMission;
            missionTime = 0;
            missionSuccess = false;
            // Faction and coop mode are captured once here, and every later event of this mission
            // reports these values unchanged.
            faction = (int)PlayerMgr.GetMainPlayer().faction.GetFaction();
            isCoop = PlayerMgr.IsLocalOrRemoteCoopMode();
            monsterKills = 0;
            mageKills = 0;
            bossKills = 0;
            playerKills = 0;
            playerDeaths = 0;
            // A new id per mission lets mission events be grouped; error merging also keys on it,
            // so the same error in a new mission starts a new count.
            missionGuid = Guid.NewGuid();
            Array.Clear(playerPath, 0, playerPath.Length);
            playerPathIndex = 0;
            timeSincePlayerPathSnap = 0.0f;
            playerXp = 0;
            playerSilver = 0;
        }
        
        public void EndMission(EndMissionReason reason)
        {
            // Trims the path to the pairs actually recorded, with a floor of two ints so the
            // payload is never empty; e.g. 5 samples give 10 ints, and no samples give [0, 0]
            // because StartMission cleared the buffer.
            int[] playerPathClone = new int[Math.Max(playerPathIndex * 2, 2)];
            // BlockCopy counts bytes, hence the sizeof(int) factor: 10 ints copy 40 bytes.
            Buffer.BlockCopy(playerPath, 0, playerPathClone, 0, playerPathClone.Length * sizeof(int));

            // total_mission_time runs up to now. mission_time is the value MissionDone stored, and
            // it stays 0 if neither MissionSuccess nor MissionFailed ran since StartMission.
            int totalMissionTime = (int)(DateTime.Now - missionStartTime).TotalSeconds;
            // The equipment arrays hold whatever UpdatePlayerEquipment last recorded, and only
            // MissionDone refreshes them.
            telemetryImpl.TelemetryEvent("game_end_mission", new
            {
                session_guid = sessionGuid.ToString(),
                mission_guid = missionGuid.ToString(),
                end_reason = (int)reason,
                mission_time = missionTime,
                total_mission_time = totalMissionTime,
                mission_idx = missionIdx,
                mission_success = missionSuccess,
                faction = faction,
                is_coop = isCoop,
                monster_kills = monsterKills,
                mage_kills = mageKills,
                boss_kills = bossKills,
                player_kills = playerKills,
                player_deaths = playerDeaths,
                equipment = playerEquipment,
                equipment_upgrade = playerEquipmentUpgrade,
                stats = PlayerMgr.GetMainPlayer().stats,
                player_xp = playerXp,
                player_silver = playerSilver,
                player_path = playerPathClone,
                platform = platform,
                game_version = gameVersion,
            });
            telemetryImpl.FlushTelemetry();
        }

        /// <summary>
        /// Snapshots the main player's 31 item slots into the two equipment arrays, writing -1 to
        /// both arrays for an empty slot.
        /// </summary>
        void UpdatePlayerEquipment()
        {
            Player player = PlayerMgr.GetMainPlayer();

            for (int i = 0; i < 31; ++i)
            {
                PlayerItem item = player.GetPlayerItem(i);
                if (item != null)
                {
                    playerEquipment[i] = item.lootIdx;
                    playerEquipmentUpgrade[i] = item.upgrade;
                }
                else
                {
                    playerEquipment[i] = -1;
                    playerEquipmentUpgrade[i] = -1;
                }
            }
        }

        public void MissionSuccess()
        {
            MissionDone(true);
        }

        public void MissionFailed()
        {
            MissionDone(false);
        }

        /// <summary>
        /// Shared by MissionSuccess and MissionFailed. The flag picks the event name and is kept
        /// for EndMission. Unlike EndMission, this does not flush.
        /// </summary>
        private void MissionDone(bool success)
        {
            missionSuccess = success;
            // Stored so that EndMission can later report it as mission_time.
            missionTime = (int)(DateTime.Now - missionStartTime).TotalSeconds;

            UpdatePlayerEquipment();

            int[] playerPathClone = new int[Math.Max(playerPathIndex * 2, 2)];
            Buffer.BlockCopy(playerPath, 0, playerPathClone, 0, playerPathClone.Length * sizeof(int));

            telemetryImpl.TelemetryEvent(success ? "game_mission_success" : "game_mission_failed", new
            {
                session_guid = sessionGuid.ToString(),
                mission_guid = missionGuid.ToString(),
                mission_time = missionTime,
                mission_idx = missionIdx,
                faction = faction,
                is_coop = isCoop,
                monster_kills = monsterKills,
                mage_kills = mageKills,
                boss_kills = bossKills,
                player_kills = playerKills,
                player_deaths = playerDeaths,
                equipment = playerEquipment,
                stats = PlayerMgr.GetMainPlayer().stats,
                player_xp = playerXp,
                player_silver = playerSilver,
                player_path = playerPathClone,
                platform = platform,
                game_version = gameVersion,
            });
        }

        public void OnCharacterDeath(Character character, Character killer, bool falling = false, int dotType = -1)
        {
            // Seconds since the last StartMission.
            int gameplayTime = (int)(DateTime.Now - missionStartTime).TotalSeconds;

            if (character.IsPlayer())
            {
                // -1 marks a missing value: no killer at all, or, for the faction, a killer that
                // is not a player.
                int killerMonsterIdx = -1;
                int killerFaction = -1;
                if (killer != null)
                {
                    killerMonsterIdx = killer.monsterIdx;
                    if (killer.IsPlayer())
                    {
                        killerFaction = (int)killer.GetPlayer().faction.GetFaction();
                    }
                }

                Player player = character.GetPlayer();
                // Counts deaths only for the local player. A remote player's death counts as a
                // kill only if the main player's faction is one-way hostile to theirs; otherwise
                // nothing is recorded.
                if (player.isLocal)
                {
                    playerDeaths++;
                    telemetryImpl.TelemetryEvent("game_player_death", new
                    {
                        session_guid = sessionGuid.ToString(),
                        mission_guid = missionGuid.ToString(),
                        gameplay_time = gameplayTime,
                        mission_idx = missionIdx,
                        faction = faction,
                        is_coop = isCoop,
                        player_deaths = playerDeaths,
                        location_x = (int)character.loc.X,
                        location_y = (int)character.loc.Y,
                        falling = falling,
                        killer_monster_idx = killerMonsterIdx,
                        killer_faction = killerFaction,
                        dot_type = dotType,
                        platform = platform,
                        game_version = gameVersion,
                    });
                    // Each reported case returns straight away, so a death is counted under one
                    // category only.
                    return;
                }
                else if (PlayerFaction.GetHostileOneWay(PlayerMgr.GetMainPlayer().faction.GetFaction(), player.faction.GetFaction()))
                {
                    playerKills++;
                    telemetryImpl.TelemetryEvent("game_player_kill", new
                    {
                        session_guid = sessionGuid.ToString(),
                        mission_guid = missionGuid.ToString(),
                        gameplay_time = gameplayTime,
                        mission_idx = missionIdx,
                        faction = faction,
                        is_coop = isCoop,
                        player_kills = playerKills,
                        killed_faction = player.faction.GetFaction(),
                        location_x = (int)character.loc.X,
                        location_y = (int)character.loc.Y,
                        platform = platform,
                        game_version = gameVersion,
                    });
                    return;
                }
            }
            else
            {
                // Mage is tested before boss, so a mage that carries the boss flag counts as a
                // mage kill.
                if (character.IsMage())
                {
                    mageKills++;
                    telemetryImpl.TelemetryEvent("game_mage_kill", new
                    {
                        session_guid = sessionGuid.ToString(),
                        mission_guid = missionGuid.ToString(),
                        gameplay_time = gameplayTime,
                        mission_idx = missionIdx,
                        faction = faction,
                        is_coop = isCoop,
                        mage_kills = mageKills,
                        monster_idx = character.monsterIdx,
                        location_x = (int)character.loc.X,
                        location_y = (int)character.loc.Y,
                        platform = platform,
                        game_version = gameVersion,
                    });
                    return;
                }
                else if (character.boss)
                {
                    bossKills++;
                    telemetryImpl.TelemetryEvent("game_boss_kill", new
                    {
                        session_guid = sessionGuid.ToString(),
                        mission_guid = missionGuid.ToString(),
                        gameplay_time = gameplayTime,
                        mission_idx = missionIdx,
                        faction = faction,
                        is_coop = isCoop,
                        boss_kills = bossKills,
                        monster_idx = character.monsterIdx,
                        location_x = (int)character.loc.X,
                        location_y = (int)character.loc.Y,
                        platform = platform,
                        game_version = gameVersion,
                    });
                    return;
                }

                // Ordinary monsters are counted without an event of their own; the total goes out
                // only in the mission events.
                monsterKills++;
            }
        }

        internal void OnXpGain(Player player, int xp)
        {
            // Compares by reference with the main player, so gains by any other player are
            // ignored.
            if (PlayerMgr.GetMainPlayer() == player) 
            {
                playerXp += xp;
            }
        }

        internal void OnSilverGain(Player player, int silver)
        {
            if (PlayerMgr.GetMainPlayer() == player)
            {
                playerSilver += silver;
            }
        }

        public void OnPotentialCharacterCreation(string className)
        {
            // Marks that the next confirmed venture forth follows a character creation; the class
            // name passed in is not stored.
            potentialCharacterCreation = true;
        }

        public void OnVentureForthCancel()
        {
            potentialCharacterCreation = false;
        }

        public void OnVentureForthConfirm()
        {
            // Reports at most once per OnPotentialCharacterCreation, because the flag is cleared
            // before the event is built.
            if (potentialCharacterCreation)
            {
                potentialCharacterCreation = false;
                Player player = PlayerMgr.GetMainPlayer();
                // Each cosmetic slot indexes its own catalog: slot 8 the class, 1 ancestry, 5
                // beard, 6 beard colour, 7 crest colour, 2 eye colour, 3 hair, 4 hair colour and 0
                // sex. Each is sent as the catalog entry's name.
                telemetryImpl.TelemetryEvent("game_create_character", new
                {
                    session_guid = sessionGuid.ToString(),
                    character_class = Bestiary.cosmetics.ClassCatalog.cosmeticClass[player.cosmetic[8]].name.ToString(),
                    ancestry = Bestiary.cosmetics.AncestryCatalog.ancestry[player.cosmetic[1]].name.ToString(),
                    beard = Bestiary.cosmetics.BeardCatalog.beard[player.cosmetic[5]].name.ToString(),
                    beardColor = Bestiary.cosmetics.ColorCatalog.color[player.cosmetic[6]].name.ToString(),
                    crestColor = Bestiary.cosmetics.ColorCatalog.color[player.cosmetic[7]].name.ToString(),
                    eyeColor = Bestiary.cosmetics.EyeCatalog.color[player.cosmetic[2]].name.ToString(),
                    hair = Bestiary.cosmetics.HairCatalog.hair[player.cosmetic[3]].name.ToString(),
                    hairColor = Bestiary.cosmetics.ColorCatalog.color[player.cosmetic[4]].name.ToString(),
                    gender = Bestiary.cosmetics.SexCatalog.sex[player.cosmetic[0]].name.ToString(),
                    platform = platform,
                    game_version = gameVersion,
                });
                telemetryImpl.FlushTelemetry();
            }
        }

        /// <summary>
        /// Buy, sell, craft, upgrade and enhance events carry the item index with the session,
        /// platform and version, but no mission id.
        /// </summary>
        public void OnPlayerBuyItem(int item)
        {
            telemetryImpl.TelemetryEvent("game_buy_item", new
            {
                session_guid = sessionGuid.ToString(),
                item = item,
                platform = platform,
                game_version = gameVersion,
            });
        }

        public void OnPlayerSellItem(int item)
        {
            telemetryImpl.TelemetryEvent("game_sell_item", new
            {
                session_guid = sessionGuid.ToString(),
                item = item,
                platform = platform,
                game_version = gameVersion,
            });
        }

        public void OnPlayerCraftItem(int item)
        {
            telemetryImpl.TelemetryEvent("game_craft_item", new
            {
                session_guid = sessionGuid.ToString(),
                item = item,
                platform = platform,
                game_version = gameVersion,
            });
        }

        public void OnPlayerUpgradeItem(int item, int upgrade)
        {
            telemetryImpl.TelemetryEvent("game_upgrade_item", new
            {
                session_guid = sessionGuid.ToString(),
                item = item,
                upgrade = upgrade,
                platform = platform,
                game_version = gameVersion,
            });
        }

        public void OnPlayerEnhanceItem(int item, int upgrade)
        {
            telemetryImpl.TelemetryEvent("game_enhance_item", new
            {
                session_guid = sessionGuid.ToString(),
                item = item,
                upgrade = upgrade,
                platform = platform,
                game_version = gameVersion,
            });
        }

        public void OnPlayerPetCritter(int monsterIdx)
        {
            // Unlike the other item events, this one carries no session id.
            telemetryImpl.TelemetryEvent("game_pet_critter", new
            {
                monster_idx = monsterIdx,
                platform = platform,
                game_version = gameVersion,
            });
        }

        public void OnCrash(System.Exception e)
        {
            // Reports is_host as true when NetworkMgr has no instance, and flushes at once so the
            // report is sent while the crash is being handled.
            telemetryImpl.TelemetryEvent("game_cash", new
            {
                session_guid = sessionGuid.ToString(),
                mission_guid = missionGuid.ToString(),
                exception_code = e.HResult,
                exception_message = e.Message,
                exception_stack = e.StackTrace,
                is_host = NetworkMgr.Instance != null ? NetworkMgr.Instance.IsHost() : true,
                platform = platform,
                game_version = gameVersion,
            });
            telemetryImpl.FlushTelemetry();
        }

        /// <summary>
        /// Sends the pending merged error, if there is one, tagged with the session and mission ids
        /// recorded when it first occurred, then clears the count so it is not sent twice.
        /// </summary>
        void LogLastError()
        {
            if (lastErrorCount > 0)
            {
                telemetryImpl.TelemetryEvent("game_error", new
                {
                    session_guid = lastErrorSessionGuid.ToString(),
                    mission_guid = lastErrorMissionGuid.ToString(),
                    error = lastError,
                    aux_data = lastErrorAuxData,
                    count = lastErrorCount,
                    platform = platform,
                    game_version = gameVersion,
                });

                lastErrorCount = 0;
            }
        }

        public void OnGameError(string error, string auxData)
        {
            // The account name is part of the merge key; it is empty without a main player, and
            // PlatformMgr also returns an empty name before platform startup.
            string accountName = PlayerMgr.GetMainPlayer() != null ? PlatformMgr.Instance.GetAccountName(PlayerMgr.GetMainPlayer()) : "";

            // A change in error text, account, session or mission starts a new group and sends the
            // previous one first. For example, errors A, A, B send A with count 2 when B arrives,
            // and B stays pending until the next change or OnExiting.
            if (lastError != error ||
                lastErrorAccountName != accountName ||
                lastErrorSessionGuid != sessionGuid ||
                lastErrorMissionGuid != missionGuid)
            {
                LogLastError();

                lastError = error;
                lastErrorAccountName = accountName;
                lastErrorSessionGuid = sessionGuid;
                lastErrorMissionGuid = missionGuid;
                lastErrorCount = 1;
            }
            else
            {
                lastErrorCount++;
            }

            // Only the latest aux data is kept, so a merged event reports the aux data of its last
            // occurrence.
            lastErrorAuxData = auxData;
        }

        public void OnExiting()
        {
            // Sends the pending error before the final flush so that it is not lost on exit.
            LogLastError();
            telemetryImpl.FlushTelemetry();
        }
    }
}
