/*
 * Keeps the number of hazeburnt monsters near the players within a cap. Each time its frame
 * counter crosses a whole unit, Update counts hazeburnts in character slots 7–314. Below the cap
 * it spawns one at one of the four spawn points closest to the players; at or above the cap it
 * removes one that is more than 1600 units from every player. Update spawns nothing until
 * PopulateHazeburntMonsters has filled areaHazeburnts and hazeSpawns holds points. Haze piles live
 * in slots 315–319, placed near a player by SpawnHazepile and dropped by HazepileCleanup once no
 * player is near. A haze charge counter, raised by AutoAddCharges, sets mage hints and shakes the
 * camera when it reaches chargeToTrack.
 */
using Common;
using Steamworks;
using System;
using System.Collections.Generic;
using ProjectMage.player;
using Bestiary.monsters;
using ProjectMage.character;
using Common.gamestate;
using ProjectMage.gamestate.mage;
using Chronicler.missions;
using ProjectMage.hud;
using ProjectMage.Monsters;

namespace ProjectMage.gamestate.hazeburnt
{
    public class HazeburntMgr
    {
        /// <summary>
        /// Shared by all instances; it picks the area monster, the spawn point, the spawn's second
        /// AddCharacter argument and which removal candidate goes.
        /// </summary>
        static Rand Rand = new Rand();

        /// <summary>
        /// Accumulated frame time, wrapped into 0–10 at the end of Update; a change in its integer
        /// part starts the spawn and removal pass.
        /// </summary>
        float frame = 0f;

        /// <summary>
        /// Indexed by lair area type, each list holding indices into MonsterCatalog.monsterDef;
        /// list 0 stays empty because PopulateHazeburntMonsters only accepts types above 0.
        /// </summary>
        public List<List<int>> areaHazeburnts;
        /// <summary>
        /// With no points here Update never spawns, though it can still remove hazeburnts.
        /// </summary>
        public List<Vector2> hazeSpawns;
        /// <summary>
        /// AddHazeCharge raises this by one per call; its effects run only at the call that makes
        /// it equal chargeToTrack.
        /// </summary>
        public int hazeCharge;
        public int chargeToTrack;
        
        /// <summary>
        /// Scratch buffer for GetHazeDist; its length of four caps how many active players are
        /// measured.
        /// </summary>
        Vector2[] charLocs = new Vector2[4];

        /// <summary>
        /// Output of PopulateNearestSpawns: up to four spawn points in ascending order of squared
        /// distance to the nearest player, with nearestCount valid entries.
        /// </summary>
        int nearestCount = 0;
        float[] nearestDist = new float[4];
        Vector2[] nearestLocs = new Vector2[4];

        /// <summary>
        /// Output of PopulateFarthestHazeburnt: character slot IDs with their squared distances,
        /// ascending, farthestCount of them valid.
        /// </summary>
        int farthestCount = 0;
        int[] farthestHazeburnt = new int[4];
        float[] farthestDist = new float[4];

        /// <summary>
        /// Five, the same as the pile slots 315–319 that SpawnHazepile and HazepileCleanup walk.
        /// </summary>
        public const int HAZEPILE_MAX_COUNT = 5;

        public HazeburntMgr()
        {
            hazeSpawns = new List<Vector2>();
            areaHazeburnts = new List<List<int>>();
            chargeToTrack = 3;

            // Nine lists make area types 1–8 valid in PopulateHazeburntMonsters and
            // GetAreaHazeMonsterIdx.
            for (int i = 0; i < 9; i++)
            {
                areaHazeburnts.Add(new List<int>());
            }
        }

        public void PopulateHazeburntMonsters()
        {
            for (int m = 0; m < MonsterCatalog.monsterDef.Count; m++)
            {
                MonsterDef mDef = MonsterCatalog.monsterDef[m];

                // Only regular monsters flagged hazeBurnt qualify; a lair type of 0 or at least 9
                // is dropped without notice.
                if (mDef.type == Bestiary.monsters.types.MonsterCategory.TYPE_MONSTER && mDef.gameMonster.hazeBurnt)
                {
                    int areaType = mDef.monsterField[(int)GameMonster.MonsterFields.HazeburntLairType].iData;
                    if (areaType > 0 && areaType < areaHazeburnts.Count)
                    {
                        areaHazeburnts[areaType].Add(m);
                    }
                }
            }
        }

        public void AddHazeCharge()
        {
            hazeCharge++;
            // Equality means the hint and quake fire once as the count reaches chargeToTrack; with
            // the default 3, only the third call triggers them.
            if (hazeCharge == chargeToTrack)
            {
                for (int d = 0; d < GameSessionMgr.gameSession.mageMgr.mage.Length; d++)
                {
                    Mage aMage = GameSessionMgr.gameSession.mageMgr.mage[d];
                    if (aMage.exists && !aMage.missionInvisible && !aMage.optional)
                    {
                        aMage.megaHintFrame = 1f;
                        // The quake is set once for each qualifying mage, always at the main
                        // player's position.
                        PlayerMgr.GetMainPlayer().camMgr.quake.SetQuake(1f, PlayerMgr.GetMainPlayer().GetCharacter().loc);
                    }
                }
            }
        }

        /// <summary>
        /// Returns a random catalog index from the area's list, or -1 for area 0, an out-of-range
        /// area or an empty list; Update treats -1 as no spawn.
        /// </summary>
        int GetAreaHazeMonsterIdx(int area)
        {
            if (area > 0 && area < areaHazeburnts.Count && areaHazeburnts[area].Count > 0)
            {
                return areaHazeburnts[area][Rand.GetRandomInt(0, areaHazeburnts[area].Count)];
            }
            return -1;
        }

        void HazepileCleanup()
        {
            // Slots 315–319 are the haze pile slots.
            for (int c = 315; c < 320; c++)
            {
                Character aChar = CharMgr.character[c];
                if (aChar.exists)
                {
                    bool anyNear = false;

                    for (int p = 0; p < PlayerMgr.player.Length; p++)
                    {
                        if (PlayerMgr.player[p].active)
                        {
                            Vector2 pLoc = PlayerMgr.player[p].GetCharacter().loc;
                            // The test is an axis-aligned square 3000 units wide around the
                            // player, not a circle: a pile offset by (1400, 1400), about 1980
                            // units away, still counts as near.
                            if (aChar.loc.X > pLoc.X - 1500f && aChar.loc.X < pLoc.X + 1500f && aChar.loc.Y > pLoc.Y - 1500f && aChar.loc.Y < pLoc.Y + 1500f)
                            {
                                anyNear = true;
                                break;
                            }
                        }
                    }

                    if (!anyNear)
                    {
                        CharMgr.character[c].exists = false;
                        // The slot is cleared locally, then the removal goes out over the network
                        // so peers clear the same slot.
                        NetworkEvents.OnCharacterRemove(c);
                    }
                }
            }
        }

        public void AutoAddCharges()
        {
            // Charges come only from the host or in remote co-op, and not while the Start big
            // message shows or during a world warp in or out.
            if (NetworkMgr.Instance.IsHost() || NetworkMgr.Instance.IsRemoteCoopMode())
            {
                if (GameSessionMgr.gameSession.bigGameMessage.messageState.messageType != BigGameMessage.MessageType.Start)
                {
                    if (GameSessionMgr.gameSession.worldWarpFrame <= 0f && GameSessionMgr.gameSession.worldWarpOutFrame <= 0f)
                    {
                        // Stopping below chargeToTrack keeps the counter from passing it, so the
                        // hint trigger in AddHazeCharge fires once.
                        if (hazeCharge < chargeToTrack)
                        {
                            AddHazeCharge();
                        }
                    }
                }
            }
        }

        public void Update(float frameTime)
        {
            float prevFrame = frame;
            frame += frameTime;

            // One pass per whole-unit crossing; a frameTime above 1 still gives a single pass. For
            // 9.9 + 0.2 = 10.1 the integer part goes 9 to 10 and the pass runs before the wrap to
            // 0.1.
            if ((int)prevFrame != (int)frame)
            {
                int hazeburntCount = 0;
                Player optionalPlayer = null;
                // optionalPlayer ends as the last active, non-main BlueHeart player with a
                // character; its presence overrides the mission pause and raises the cap to 16.
                for (int p = 0; p < PlayerMgr.player.Length; p++)
                    if (PlayerMgr.player[p].active && GameSessionMgr.gameSession.mainPlayerIdx != p && PlayerMgr.player[p].charIdx > -1 && PlayerMgr.player[p].faction.GetFaction() == PlayerFactions.BlueHeart)
                    {
                        optionalPlayer = PlayerMgr.player[p];
                        Character optionalChar = PlayerMgr.player[p].GetCharacter();
                    }

                //count hazeburnts
                for (int c = 7; c < 315; c++)
                {
                    // Counts existing hazeburnt monsters whose death.hasHaze is set; other
                    // monsters in slots 7–314 do not use up the cap.
                    if (CharMgr.character[c].exists)
                    {
                        MonsterDef mDef = MonsterCatalog.monsterDef[CharMgr.character[c].monsterIdx];
                        if (mDef.type == Bestiary.monsters.types.MonsterCategory.TYPE_MONSTER && mDef.gameMonster.hazeBurnt && CharMgr.character[c].death.hasHaze)
                        {
                            hazeburntCount++;
                        }
                    }
                }

                // Piles are pruned every pass, before any arena or mission check.
                HazepileCleanup();
                bool pauseSpawns = false;
                // An active mission whose type is 0 pauses spawning.
                if (GameSessionMgr.gameSession.activeMission > -1 && Chronicler.missions.MissionCatalog.mission[GameSessionMgr.gameSession.activeMission].GetMissionType() == 0)
                    pauseSpawns = true;

                // While an arena is active nothing is spawned or removed.
                if (GameSessionMgr.gameSession.mapMgr.arenas.active <= -1)
                {
                    // The pass is skipped only when spawns are paused, no optional player exists
                    // and no counted hazeburnt remains to remove.
                    if (!pauseSpawns || optionalPlayer != null || hazeburntCount > 0)
                    {
                        int activeMages = 0;
                        for (int i = 0; i < GameSessionMgr.gameSession.mageMgr.mage.Length; i++)
                        {
                            if (GameSessionMgr.gameSession.mageMgr.mage[i].exists)
                            {
                                activeMages++;
                            }
                        }

                        // Cap is 2, or 0 when players are in the active arena or when spawns are
                        // paused or no mage exists and there is no optional player; an optional
                        // player sets 16. Example: paused mission, no optional player, one
                        // hazeburnt gives cap 0, so the removal branch runs.
                        int hazeburntCap = 2;
                        if (GameSessionMgr.gameSession.mapMgr.arenas.ArePlayersInActiveArena() || ((pauseSpawns || activeMages == 0) && optionalPlayer == null))
                            hazeburntCap = 0;

                        if (optionalPlayer != null)
                            hazeburntCap = 16;

                        if (hazeburntCount < hazeburntCap)
                        {
                            if (hazeSpawns.Count > 0)
                            {
                                int spawnIndex = Rand.GetRandomInt(0, hazeSpawns.Count);
                                int areaHazeburnt = GetAreaHazeMonsterIdx(GameSessionMgr.gameSession.currentArea);

                                if (areaHazeburnt > -1)
                                {
                                    // New hazeburnts appear at one of the four spawn points
                                    // closest to a player.
                                    PopulateNearestSpawns();
                                    if (nearestCount > 0)
                                    {
                                        int nearestIndex = Rand.GetRandomInt(0, nearestCount);
                                        int newIdx = CharMgr.AddCharacter(nearestLocs[nearestIndex], Rand.GetRandomInt(0, 2), MonsterCatalog.monsterDef[areaHazeburnt].name);

                                        // A negative index means no character was added, and the
                                        // attempt ends.
                                        if (newIdx > -1)
                                        {
                                            // A spawn that any active player can see is cleared at
                                            // once, before any network spawn event, so hazeburnts
                                            // only appear out of view; each pass makes one attempt
                                            // at most.
                                            CharMgr.character[newIdx].invispawnInFrame = 1f;
                                            bool aVis = false;
                                            for (int p = 0; p < PlayerMgr.player.Length; p++)
                                            {
                                                if (PlayerMgr.player[p].active)
                                                {
                                                    aVis = aVis || CharMgr.GetPlayerVis(PlayerMgr.player[p], CharMgr.character[newIdx]);
                                                }
                                            }
                                            if (aVis)
                                                CharMgr.character[newIdx].exists = false;
                                            else
                                                NetworkEvents.OnCharacterSpawn(newIdx, false, 0f);
                                        }
                                    }
                                }
                            }
                        }

                        // hazeburntCount was taken before this pass's spawn, so a pass either
                        // spawns or removes, never both.
                        if (hazeburntCount >= hazeburntCap)
                        {
                            // Removes one random candidate per pass, so an excess over the cap
                            // drains one at a time.
                            PopulateFarthestHazeburnt();

                            if (farthestCount > 0)
                            {
                                int farIndex = Rand.GetRandomInt(0, farthestCount);

                                int deleteIdx = farthestHazeburnt[farIndex];
                                CharMgr.character[deleteIdx].exists = false;
                                NetworkEvents.OnCharacterRemove(deleteIdx);
                            }
                        }
                    }
                }
            }

            // The wrap comes after the comparison above, so the crossing into 10 is still seen.
            if (frame > 10f)
            {
                frame -= 10f;
            }
        }

        /// <summary>
        /// Squared distance from a point to the nearest of up to four active players found in
        /// player slots 0–6, or -1 when none is active; squared values avoid a square root.
        /// </summary>
        float GetHazeDist(Vector2 hazeSpawn)
        {
            int charCount = 0;
            for (int p = 0; p < 7; p++)
            {
                if (PlayerMgr.player[p].active && charCount < charLocs.Length)
                {
                    charCount++;
                    charLocs[charCount - 1] = (PlayerMgr.player[p].GetCharacter().loc);
                }
            }

            float minLength = -1f;
            for (int i = 0; i < charCount; i++)
            {
                float tl = (charLocs[i] - hazeSpawn).LengthSquared();
                if (minLength < 0.0f || tl < minLength)
                {
                    minLength = tl;
                }
            }

            return minLength;
        }

        private void PopulateNearestSpawns()
        {
            nearestCount = 0;
            for (int n = 0; n < nearestDist.Length; n++)
            {
                nearestDist[n] = -1f;
            }

            // Sorted insertion into four slots: the first empty (-1) or larger entry takes the new
            // value, later entries shift down and the last drops. Example: [100, 400, 900, -1]
            // plus 250 gives [100, 250, 400, 900]; adding 50 then gives [50, 100, 250, 400].
            for (int h = 0; h < hazeSpawns.Count; h++)
            {
                // A -1 result, with no active player, sorts ahead of every stored distance.
                float lmin = GetHazeDist(hazeSpawns[h]);

                for (int n = 0; n < nearestDist.Length; n++)
                {
                    if (nearestDist[n] < 0f || lmin < nearestDist[n])
                    {
                        if (nearestCount < nearestDist.Length)
                        {
                            nearestCount++;
                        }

                        //remove the distance to the last element
                        for (int n2 = nearestDist.Length - 1; n2 > n; n2--)
                        {
                            nearestDist[n2] = nearestDist[n2 - 1];
                            nearestLocs[n2] = nearestLocs[n2 - 1];
                        }
                        //insert the distance at the correct place
                        nearestDist[n] = lmin;
                        nearestLocs[n] = hazeSpawns[h];
                        break;
                    }
                }
            }
        }
        
        /// <summary>
        /// Uses the same ascending insertion as PopulateNearestSpawns, so it keeps the four
        /// smallest squared distances among qualifying monsters beyond 1600 units.
        /// </summary>
        private void PopulateFarthestHazeburnt()
        {
            farthestCount = 0;
            for (int n = 0; n < nearestDist.Length; n++)
            {
                farthestDist[n] = -1f;
            }

            for (int hbnt = 7; hbnt < 315; hbnt++)
            {
                Character curMonster = CharMgr.character[hbnt];

                if (curMonster.exists)
                {
                    MonsterDef mDef = MonsterCatalog.monsterDef[curMonster.monsterIdx];
                    // Bosses are never removal candidates; unlike the count in Update,
                    // death.hasHaze is not checked here.
                    if (mDef.type == Bestiary.monsters.types.MonsterCategory.TYPE_MONSTER && mDef.gameMonster.hazeBurnt && !curMonster.boss)
                    {
                        float lmin = GetHazeDist(curMonster.loc);
                        // The threshold is squared to match lmin; a -1 result, with no active
                        // player, also fails it.
                        if (lmin > 1600 * 1600)
                        {
                            for (int n = 0; n < farthestDist.Length; n++)
                            {
                                if (farthestDist[n] < 0f || lmin < farthestDist[n])
                                {
                                    if (farthestCount < farthestDist.Length)
                                    {
                                        farthestCount++;
                                    }

                                    //remove the distance to the last element
                                    for (int n2 = farthestDist.Length - 1; n2 > n; n2--)
                                    {
                                        farthestDist[n2] = farthestDist[n2 - 1];
                                        farthestHazeburnt[n2] = farthestHazeburnt[n2 - 1];
                                    }
                                    //insert the distance at the correct place
                                    farthestDist[n] = lmin;
                                    // The stored ID is used directly as the CharMgr.character
                                    // index when Update removes it.
                                    farthestHazeburnt[n] = curMonster.ID;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Places a pile only within the same 1500-unit square test HazepileCleanup uses, so a new
        /// pile is not pruned on the next pass.
        /// </summary>
        public void SpawnHazepile(Vector2 loc, int face)
        {
            bool anyVis = false;
            for (int p = 0; p < PlayerMgr.player.Length; p++)
            {
                if (PlayerMgr.player[p].active)
                {
                    Vector2 pLoc = PlayerMgr.player[p].GetCharacter().loc;
                    if (loc.X > pLoc.X - 1500f && loc.X < pLoc.X + 1500f && loc.Y > pLoc.Y - 1500f && loc.Y < pLoc.Y + 1500f)
                    {
                        anyVis = true;
                        break;
                    }
                }
            }

            if (anyVis)
            {
                for (int c = 315; c < 320; c++)
                {
                    Character aChar = CharMgr.character[c];

                    // Takes the first free pile slot; when all five are taken it only logs to the
                    // console.
                    if (!aChar.exists)
                    {
                        aChar.Init(loc, face, "haze_pile", -1);
                        NetworkEvents.OnCharacterAdd(aChar);
                        return;
                    }
                }

                GameConsole.WriteLine("Can't spawn hazeburnt pile.");
            }
        }
    }
}
