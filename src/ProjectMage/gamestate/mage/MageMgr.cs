/*
 * Keeps a fixed pool of mage slots tied to map characters and decides which magic haze is shown
 * and how strongly. ProcessMap must run for a map first: it frees all slots and collects mage
 * zones and haze spawn points from sprite flags. When the host runs a mission, CreateMages places
 * mission-target mages at those zones. Update runs each frame: it updates live mages, picks the
 * haze from several sources and fades magicHazeAlpha toward it. KillMage frees a slot and, during
 * a main hunt mission, calls CreateMages again to refill it, while the draw methods render runes
 * and a refract marker for characters bound to a mage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SalmonMaps.map;
using Cartographer.TextureSheet;
using Cartographer.TextureSheet.subflags;
using Common;
using Chronicler.missions;
using Bestiary.monsters;
using ProjectMage.character;
using ProjectMage.gamestate.hazeburnt;
using ProjectMage.particles;
using ProjectMage.sfx;
using ProjectMage.map.arena;
using ProjectMage.player;

namespace ProjectMage.gamestate.mage
{
    public class MageMgr
    {
        /// <summary>
        /// Shared random source for zone choice and ambush timers.
        /// </summary>
        static Rand Rand = new Rand();

        public const bool verbose = false;
        public const bool hudVerbose = false;
        /// <summary>
        /// Fixed pool of MAGE_MAX slots, built once in the constructor and reused by toggling
        /// exists; a character's mageIdx indexes this array.
        /// </summary>
        public Mage[] mage;
        /// <summary>
        /// Ground-snapped spawn points filled by ProcessMap; FindClosestZone, FindClosestZoneOfN
        /// and mageCurrentZone all hold indexes into this list.
        /// </summary>
        public List<Vector2> mageZones;
        /// <summary>
        /// Haze strength from 0 to 1; Update fades it out before a new haze may replace the shown
        /// one, then fades it back in.
        /// </summary>
        public float magicHazeAlpha;

        /// <summary>
        /// Haze id shown this frame, or -1 for none; rebuilt on every Update.
        /// </summary>
        public int activeMagicHaze;

        /// <summary>
        /// Above -1 this forces a haze id, though the later sources in Update still overwrite it.
        /// </summary>
        public int debugActiveMagic = -1;
        public const int MAGE_MAX = 4;

        public MageMgr()
        {
            mageZones = new List<Vector2>();

            mage = new Mage[MAGE_MAX];
            for (int i = 0; i < mage.Length; i++)
            {
                mage[i] = new Mage(i, this);
            }
        }

        public void Update(float frameTime)
        {
            // The previous id is kept so a change can be held back until the old haze has faded
            // out.
            int lastMagicHaze = activeMagicHaze;
            // Reset so that if no source below claims the haze it ends up -1 and the haze fades
            // away.
            activeMagicHaze = -1;
            // Counts down the window in which invisible mission mages hint freely (see
            // MageParticles.UpdateHintEffects).
            if (GameSessionMgr.gameSession.roamingMageHintFrame > 0)
            {
                GameSessionMgr.gameSession.roamingMageHintFrame -= frameTime;
            }

            for (int m = 0; m < MAGE_MAX; m++)
            {
                if (mage[m].exists)
                {
                    mage[m].Update(frameTime);
                }
            }

            // Sources are applied in order, each overwriting the earlier: debug, PvP, haze phase
            // or lobby faction, then an arena boss.
            if (debugActiveMagic > -1)
            {
                activeMagicHaze = debugActiveMagic;
            }
            if (GameSessionMgr.gameSession.pvpMode)
            {
                activeMagicHaze = 37;
            }

            if (GameSessionMgr.gameSession.HazePhaseFrame > 5f)
            {
                switch (GameSessionMgr.gameSession.HazeMode) 
                {
                    case GameSession.HazePhaseMode.BlueHeart:
                        activeMagicHaze = 28;
                        break;
                    case GameSession.HazePhaseMode.Chaos:
                        activeMagicHaze = 29;
                        break;
                }
            }
            else
            {
                // Only while HazePhaseFrame is at most 5 and currentArea is 0 does the faction
                // being searched for choose the haze.
                if (GameSessionMgr.gameSession.currentArea == 0)
                {
                    switch (NetworkMgr.Instance.FindingLobbyAsFaction)
                    {
                        case PlayerFactions.Dawnlight:
                            activeMagicHaze = 36;
                            break;
                        case PlayerFactions.Shroud:
                            activeMagicHaze = 37; 
                            break;
                        case PlayerFactions.Shadow:
                            activeMagicHaze = 21; 
                            break;
                        case PlayerFactions.BlueHeart:
                            activeMagicHaze = 39;
                            break;
                        case PlayerFactions.Sheriff:
                            activeMagicHaze = 34; 
                            break;
                        case PlayerFactions.Oathbound:
                            activeMagicHaze = 35; 
                            break;
                        case PlayerFactions.ChaosEater:
                            activeMagicHaze = 29;
                            break;
                    }
                }
            }

            // Each living boss of the active arena overwrites the haze with its element in turn,
            // so the last living boss in the list wins; element values 35 and 36 become 0.
            if (GameSessionMgr.gameSession.mapMgr.arenas.active > -1)
            {
                MapArena arenaWannaBe = GameSessionMgr.gameSession.mapMgr.arenas.arena[GameSessionMgr.gameSession.mapMgr.arenas.active];
                if (arenaWannaBe.boss != null)
                {
                    for (int i = 0; i < arenaWannaBe.boss.Count; i++)
                    {
                        Character arenaWannaBeBoss = CharMgr.character[arenaWannaBe.boss[i]];
                        MonsterDef wannaBeDef = MonsterCatalog.monsterDef[arenaWannaBeBoss.monsterIdx];
                        if (arenaWannaBeBoss.dyingFrame <= 0)
                        {
                            int arenaWannaBeMagic = wannaBeDef.gameMonster.GetElem(arenaWannaBeBoss);
                            if (arenaWannaBeMagic >= 35 && arenaWannaBeMagic <= 36)
                            {
                                arenaWannaBeMagic = 0;
                            }
                            activeMagicHaze = arenaWannaBeMagic;
                        }
                    }
                }

            }

            // While alpha is above 0 the previous id is put back and alpha drops by 0.2 per unit
            // of frameTime. Once alpha is at or below 0 the new id is kept, and from the next
            // frame the ids match and it fades in. With frameTime 1 and alpha 1, the switch comes
            // after five updates.
            if (activeMagicHaze != lastMagicHaze)
            {
                if (magicHazeAlpha > 0f)
                {
                    activeMagicHaze = lastMagicHaze;
                    magicHazeAlpha -= frameTime * 0.2f;
                }
            }
            else
            {
                // Same id as last frame: fade in and clamp at 1, or with no haze fade out and
                // clamp at 0.
                if (activeMagicHaze > -1)
                {
                    if (magicHazeAlpha < 1f)
                    {
                        magicHazeAlpha += frameTime * 0.2f;
                        if (magicHazeAlpha > 1) 
                        {
                            magicHazeAlpha = 1f;
                        }
                    }
                }
                else
                {
                    if (magicHazeAlpha > 0f)
                    {
                        magicHazeAlpha -= frameTime * 0.2f;
                        if (magicHazeAlpha < 0)
                        {
                            magicHazeAlpha = 0;
                        }
                    }
                }
                
            }
        }

        /// <summary>
        /// Returns the index of the zone nearest location, or -1 when there are none; ties keep the
        /// lower index because only a strictly smaller distance replaces the pick.
        /// </summary>
        public int FindClosestZone(Vector2 location)
        {
            float distance = 0;
            int idx = -1;
            for (int i = 0; i < mageZones.Count; i++)
            {
                float distanceWannaBe = (mageZones[i] - location).Length();
                if (i == 0 || distanceWannaBe < distance)
                {
                    idx = i;
                    distance = distanceWannaBe;
                }
            }

            return idx;
        }

        /// <summary>
        /// Among existing mages whose character is a boss inside an arena, returns the arena whose
        /// centre is nearest the scroll position, or -1. Squared lengths order the same as real
        /// distances without a square root.
        /// </summary>
        internal int GetNearestActiveArenaIdx()
        {
            int idx = -1;
            float distance = 0;

            for (int i = 0; i < mage.Length; i++)
            {
                if (mage[i].exists && mage[i].charIdx > -1)
                {
                    Character character = CharMgr.character[mage[i].charIdx];
                    if (character.boss)
                    {
                        int arenaIdx = GameSessionMgr.gameSession.mapMgr.arenas.GetArenaCharIsInIdx(character);
                        if (arenaIdx > -1)
                        {
                            float distanceSqd = (new Vector2(GameSessionMgr.gameSession.mapMgr.arenas.arena[arenaIdx].rect.Center.X,
                                                            GameSessionMgr.gameSession.mapMgr.arenas.arena[arenaIdx].rect.Center.Y) -
                                                            ScrollManager.scroll).LengthSquared();
                            if (idx < 0 || distanceSqd < distance) 
                            {
                                idx = arenaIdx;
                                distance = distanceSqd;
                            }
                        }
                    }
                }
            }

            return idx;
        }


        /// <summary>
        /// Goes through CharMgr.TryRemove for each existing character in the scanned range whose
        /// monster type is 1 and that is a mage, a minion or hazeburnt. It then marks every mage
        /// slot free.
        /// </summary>
        internal void RemoveMagesAndHazeburnt()
        {
            for (int i = 7; i < 315; i++)
            {
                if (CharMgr.character[i].exists)
                {
                    Character character = CharMgr.character[i];
                    MonsterDef monsterDef = MonsterCatalog.monsterDef[character.monsterIdx];
                    if (monsterDef.type == 1)
                    {
                        if (character.mageIdx > -1 || character.minionParentIdx > -1 || monsterDef.gameMonster.hazeBurnt)
                        {
                            CharMgr.TryRemove(i);
                        }
                    }
                }
            }
            for (int m = 0; m < MAGE_MAX; m++)
            {
                if (mage[m].exists)
                {
                    mage[m].exists = false;
                }

            }

        }
        /// <summary>
        /// Draws runes for each live mage except shadow and prism ones; shadow mages draw theirs in
        /// DrawMageRefract instead.
        /// </summary>
        public void DrawMageAdditive()
        {
            for (int m = 0; m < MAGE_MAX; m++)
            {
                if (mage[m].exists && mage[m].charIdx > -1)
                {
                    Character character = CharMgr.character[mage[m].charIdx];
                    MonsterDef monsterDef = MonsterCatalog.monsterDef[character.monsterIdx];
                    if (!monsterDef.gameMonster.shadow && !monsterDef.gameMonster.prism)
                    {
                        mage[m].DrawRunes();
                    }
                }
            }
        }

        /// <summary>
        /// For each active character bound to a mage, draws a blue-only sprite at its centre on the
        /// refract pass, skipping characters whose padded box lies off screen.
        /// </summary>
        public void DrawMageRefract()
        {

            
            for (int i = 0; i < CharMgr.activeChars.total; i++)
            {
                int charIdx = CharMgr.activeChars.list[i];
                Character character = CharMgr.character[charIdx];
                if (character.exists && character.mageIdx > -1)
                {
                    MonsterDef monsterDef = MonsterCatalog.monsterDef[character.monsterIdx];
                    // Centre is lifted half the shadow height above the feet; width both pads the
                    // on-screen test and sizes the sprite.
                    Vector2 loc = character.loc + new Vector2(0, monsterDef.shadowHeight * -0.5f);
                    float width = (monsterDef.shadowWidth + monsterDef.shadowHeight) * ScrollManager.cannedDepth[0];
                    Vector2 realLoc = ScrollManager.GetScreenLoc(loc, 0);
                    if (realLoc.X + width > 0f && realLoc.Y + width > 0f && realLoc.X - width < ScrollManager.screenSize.X && realLoc.Y - width < ScrollManager.screenSize.Y)
                    {
                        float alpha = 1f;
                        // Fades while dying: dyingFrame 1.5 gives alpha 0.75, and 3 gives 0.
                        if (character.dyingFrame > 1)
                        {
                            alpha -= (character.dyingFrame - 1f) * 0.5f;
                        }
                        if (character.warp.active)
                        {
                            alpha *= 1f - character.warp.GetWarpAlpha();
                        }
                        // Shadow mages draw their runes here, and their sprite uses a quarter of
                        // the alpha.
                        if (monsterDef.gameMonster.shadow)
                        {
                            alpha *= 0.25f;
                            mage[character.mageIdx].DrawRunes();
                        }
                        ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(realLoc, 0, new Vector2(width, width) * 0.006f, 0, r: 0, g: 0f, b: 1f, a: alpha, depth: 0.65005004f);
                    }
                    
                }
            }
        }

        internal void TestDraw()
        {
            for (int m = 0; m < MAGE_MAX; m++)
            {
                if (mage[m].exists)
                {
                    mage[m].TestDraw();
                }
            }

        }

        /// <summary>
        /// Precondition: character.mageIdx must be a valid slot index; returns true once that
        /// mage's phase is past 0.
        /// </summary>
        internal bool IsMageBeyondWaiting(Character character)
        {
            return mage[character.mageIdx].GetPhase() > 0;
        }

        /// <summary>
        /// Maps flags 1 to 9 onto a 3 by 3 grid of fractions read row by row, from (0,0) for 1
        /// through (0.5,0.5) for 5 to (1,1) for 9. Any other flag returns adjust unchanged, so
        /// folding over a target's flags keeps the last grid flag seen.
        /// </summary>
        public Vector2 GetSpawnAdjustFromFlag(int flag, Vector2 adjust)
        {
            switch (flag)
            {
                case 1:
                    return new Vector2(0, 0);
                case 2:
                    return new Vector2(0.5f, 0);
                case 3:
                    return new Vector2(1, 0);
                case 4:
                    return new Vector2(0, 0.5f);
                case 5:
                    return new Vector2(0.5f, 0.5f);
                case 6:
                    return new Vector2(1, 0.5f);
                case 7:
                    return new Vector2(0, 1);
                case 8:
                    return new Vector2(0.5f, 1);
                case 9:
                    return new Vector2(1, 1);
                default:
                    return adjust;
            }
        }

        /// <summary>
        /// Same grid as GetSpawnAdjustFromFlag, but for flags 10 to 18; 14 gives the centre.
        /// </summary>
        public Vector2 GetLairAdjustFromFlag(int flag, Vector2 adjust)
        {
            switch (flag)
            {
                case 10:
                    return new Vector2(0, 0);
                case 11:
                    return new Vector2(0.5f, 0);
                case 12:
                    return new Vector2(1, 0);
                case 13:
                    return new Vector2(0, 0.5f);
                case 14:
                    return new Vector2(0.5f, 0.5f);
                case 15:
                    return new Vector2(1, 0.5f);
                case 16:
                    return new Vector2(0, 1);
                case 17:
                    return new Vector2(0.5f, 1);
                case 18:
                    return new Vector2(1, 1);
                default:
                    return adjust;
            }
        }

        /// <summary>
        /// Takes the heart from each live mage whose character plays the subduedie animation.
        /// </summary>
        internal void HeartCrush()
        {
            for (int i = 0; i < MAGE_MAX; i++)
            {
                if (mage[i].exists && mage[i].charIdx > -1 && CharMgr.character[mage[i].charIdx].anim.animName == "subduedie")
                {
                    mage[i].hasHeart = false;
                }
            }
        }

        /// <summary>
        /// Host only: spawns characters for mission targets whose monster is a mage. A non-empty
        /// mission field 23 names a player flag that must already be set, or nothing spawns.
        /// </summary>
        internal void CreateMages(Mission mission, bool networkAddEvent)
        {
            if (!NetworkMgr.Instance.IsHost())
            {
                return;
            }
            if (mission.fields.missionField[23].strData != null && 
                mission.fields.missionField[23].strData != "" && 
                !PlayerMgr.HasFlag(mission.fields.missionField[23].strData, false))
            {
                return;
            }

            // Counted once, then raised per spawn so the slot-full check holds across targets
            // within this call.
            int magesActive = 0;
            for (int i = 0; i < mage.Length; i++)
            {
                if (mage[i].exists)
                {
                    magesActive++;
                }
            }
            if (GameSessionMgr.gameSession.activeMission > -1 && GameSessionMgr.gameSession.activeMission < MissionCatalog.mission.Count)
            {
                // The gates below apply only to main hunt missions (type 0); for other types
                // addWannaBeMage stays true.
                bool isMainHuntMission = mission.GetMissionType() == 0;
                for (int j = 0; j < mission.target.Count; j++)
                {
                    MissionTarget target = mission.target[j];
                    int monsterIdx = MonsterCatalog.GetMonsterIdx(target.target);
                    if (monsterIdx > -1)
                    {
                        MonsterDef monsterDef = MonsterCatalog.monsterDef[monsterIdx];
                        if (monsterDef.gameMonster.mage)
                        {
                            bool addWannaBeMage = true;
                            if (isMainHuntMission)
                            {
                                // Skip the most recent main hunt target monster, a target whose
                                // world flag from GetWorldTargetFlag is set, or any spawn when
                                // every slot is taken.
                                if (GameSessionMgr.gameSession.mostRecentMainHuntMissionIdx > -1 &&
                                    monsterIdx == GameSessionMgr.gameSession.mostRecentMainHuntTargetMonsterIdx)    
                                {
                                    addWannaBeMage = false;
                                }
                                if (addWannaBeMage && 
                                    (PlayerMgr.HasFlag(GetWorldTargetFlag(mission, j), false) || 
                                    magesActive >= mage.Length))
                                {
                                    addWannaBeMage = false;
                                }
                                if (addWannaBeMage)
                                {
                                    // Skip when a live mage already covers this target index or
                                    // already uses the same monster.
                                    for (int m = 0; m < mage.Length; m++)
                                    {
                                        if (mage[m].exists)
                                        {
                                            if (mage[m].missionTargetIdx == j)
                                            {
                                                addWannaBeMage = false;
                                            }
                                            if (CharMgr.character[mage[m].charIdx].monsterIdx == monsterIdx)
                                            {
                                                addWannaBeMage = false;
                                            }
                                        }
                                    }
                                }
                                // Last gate: allowed when PlayerMgr.GetNgLevel() is above 0,
                                // otherwise only if some completed mission listed this monster as
                                // a target without flag 20 or 19.
                                if (addWannaBeMage)
                                {
                                    addWannaBeMage = false;
                                    if (PlayerMgr.GetNgLevel() > 0)
                                    {
                                        addWannaBeMage = true;
                                    }
                                    else
                                    {
                                        foreach (int missionIdx in PlayerMgr.GetMainPlayer().missions.completedMissions)
                                        {
                                            Mission tryMission = MissionCatalog.mission[missionIdx];
                                            foreach (MissionTarget mTarget in tryMission.target)
                                            {
                                                if (mTarget.target == monsterDef.name && !mTarget.targetFlags.Contains(20) && 
                                                    !mTarget.targetFlags.Contains(19))
                                                {
                                                    addWannaBeMage = true;
                                                    break;
                                                }
                                            }
                                            if (addWannaBeMage)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                    if (!addWannaBeMage)
                                    {
                                        hud.GameConsole.WriteLine("Canceling spawn: " + monsterDef.name, true);
                                    }
                                }
                                // A custom path starting within 1200 horizontally and 1000
                                // vertically of the scroll position cancels the spawn, whatever
                                // the earlier gates decided.
                                if (target.HasCustomPath())
                                {
                                    Vector2 customLocation = target.customPath[0];
                                    float viewWidth = 1200;
                                    float viewHeight = 1000;
                                    if (customLocation.X > ScrollManager.scroll.X - viewWidth && customLocation.X < ScrollManager.scroll.X + viewWidth && 
                                        customLocation.Y > ScrollManager.scroll.Y - viewHeight && customLocation.Y < ScrollManager.scroll.Y + viewHeight)
                                    {
                                        addWannaBeMage = false;
                                    }
                                }
                                
                            }
                            if (addWannaBeMage)
                            {
                                // Map size in world units is xUnits times 64 by yUnits times 48. A
                                // 100 by 50 map gives (6400, 2400), and flag 5 picks (3200, 1200);
                                // one of the two zones nearest that point is then chosen at
                                // random. A custom path instead starts at its first point, dropped
                                // to the ground.
                                Vector2 spawnArea = new Vector2(GameSessionMgr.gameSession.mapMgr.map.xUnits * 64f,
                                                    GameSessionMgr.gameSession.mapMgr.map.yUnits * 48f);
                                Vector2 spawnVecAdjust = new Vector2();
                                int zoneIdx = -1;
                                bool useCustomPath = target.HasCustomPath();
                                Vector2 zoneTarget = useCustomPath ? target.customPath[0] : default(Vector2);
                                if (useCustomPath)
                                {
                                    zoneTarget.Y = CharCols.GetGround(zoneTarget);
                                    
                                }
                                else
                                {
                                    foreach (int flag in target.targetFlags)
                                    {
                                        spawnVecAdjust = GetSpawnAdjustFromFlag(flag, spawnVecAdjust);
                                    }
                                    zoneIdx = FindClosestZoneOfN(spawnArea * spawnVecAdjust, 2, -1);
                                }
                                // With no zones and no custom path nothing is spawned.
                                if (zoneIdx > -1 || useCustomPath)
                                {
                                    int charIdx = CharMgr.AddCharacter(useCustomPath ? zoneTarget: mageZones[zoneIdx], 1, monsterDef.name);
                                    if (charIdx > -1)
                                    {
                                        //We good, spawn that wanna be mage.
                                        int mageIdx = AddMage(CharMgr.character[charIdx]);
                                        // If no mage slot can be taken, the new character is
                                        // dropped again by clearing exists.
                                        if (mageIdx > -1)
                                        {
                                            magesActive++;
                                            Character character = CharMgr.character[charIdx];
                                            character.mageIdx = mageIdx;
                                            character.hp = monsterDef.gameMonster.GetMaxHP(CharMgr.character[charIdx]);
                                            mage[mageIdx].monsterHP = character.hp;
                                            // Custom-path spawns store -1 here.
                                            mage[mageIdx].mageCurrentZone = zoneIdx;
                                            mage[mageIdx].missionTargetIdx = j;
                                            CharMgr.character[charIdx].upTier = target.targetChallengeAdjust;
                                            SetMissionTarget(target, mageIdx);

                                            // Only a visible spawn plays the warp-in animation and
                                            // effect.
                                            if (CharMgr.GetVis(character, false))
                                            {
                                                character.anim.SetAnim("warpin", false, true);
                                                character.warp.SetWarpIn(2f, character.loc, 3f, 1, false);
                                            }
                                            if (networkAddEvent)
                                            {
                                                NetworkEvents.OnCharacterAdd(character);
                                            }
                                            
                                        }
                                        else
                                        {
                                            CharMgr.character[charIdx].exists = false;
                                        }
                                    }
                                }
                            }
                        }
                    }

                }

            }
        }

        /// <summary>
        /// Binds a target to a mage slot and resets its kill count. Flag 20 sets optional; 19 or 0
        /// sets missionInvisible; 21 and 22 arm ambushes with a random start between 100 and 300;
        /// 34 and 35 set the seeker options. SetPath runs last, after these options are set.
        /// </summary>
        public void SetMissionTarget(MissionTarget target, int mageIdx)
        {
            target.targetKillCount = 0;
            target.targetMageIdx = mageIdx;
            if (target.targetFlags.Contains(20))
            {
                mage[mageIdx].optional = true;
            }
            if (target.targetFlags.Contains(19))
            {
                mage[mageIdx].missionInvisible = true;
            }

            if (target.targetFlags.Contains(0))
            {
                mage[mageIdx].missionInvisible = true;
            }

            if (target.targetFlags.Contains(21))
            {
                mage[mageIdx].ambushSummon = true;
                mage[mageIdx].ambushSummonFrame = Rand.GetRandomFloat(100f, 300f);
            }

            if (target.targetFlags.Contains(22))
            {
                mage[mageIdx].ambushRage = true;
                mage[mageIdx].ambushRageFrame = Rand.GetRandomFloat(100f, 300f);
            }
            if (target.targetFlags.Contains(34))
            {
                mage[mageIdx].eyeSeeker = true;
            }
            if (target.targetFlags.Contains(35))
            {
                mage[mageIdx].heartSeeker = true;
            }
            mage[mageIdx].SetPath(target);
        }

        /// <summary>
        /// Builds the player flag for target i of a mission: mission A, target 2 gives "&gt;A$2";
        /// once it is set, CreateMages skips that main hunt target.
        /// </summary>
        public string GetWorldTargetFlag(Mission mission, int i)
        {
            return ">" + mission.name + "$" + i;
        }


        /// <summary>
        /// Collects up to n distinct zones nearest location, never origin, by repeating a nearest
        /// search that skips zones already picked. Returns one of them at random, or -1 when none
        /// qualify. With zones at distances 10, 30 and 20 and n = 2, the result is zone 0 or zone
        /// 2.
        /// </summary>
        public int FindClosestZoneOfN(Vector2 location, int n, int origin)
        {
            List<int> validList = new List<int>();
            for (int j = 0; j < n; j++)
            {
                float minDistance = 0;
                int minIdx = -1;

                for (int i = 0; i < mageZones.Count; i++)
                {
                    if (!validList.Contains(i) && i != origin)
                    {
                        float distance = (mageZones[i] - location).Length();
                        if (minIdx == -1 || distance < minDistance)
                        {
                            minIdx = i;
                            minDistance = distance;
                        }
                    }
                }
                if (minIdx != -1)
                {
                    validList.Add(minIdx);
                }
            }

            if (validList.Count <= 0)
            {
                return -1;
            }

            return validList[Rand.GetRandomInt(0, validList.Count)];
        }

        /// <summary>
        /// Resets for a new map, then scans layers 15 and 5 for sprites with a Map Flag sub-flag.
        /// MageZone and HazeSpawn entries add the segment's x with the ground height under it. Must
        /// run before CreateMages, which places mages at these zones.
        /// </summary>
        public void ProcessMap(Map map, HazeburntMgr hazeburntMgr)
        {
            for (int i = 0; i < mage.Length; i++)
            {
                mage[i].exists = false;
            }
            mageZones.Clear();

            hazeburntMgr.hazeCharge = 0;
            hazeburntMgr.hazeSpawns.Clear();

            for (int a = 0; a < 2; a++)
            {
                Layer sprites = map.layer[a == 0 ? 15 : 5];
                for (int i = 0; i < sprites.seg.Length; i++)
                {
                    Seg seg = sprites.seg[i];
                    Cartographer.TextureSheet.XSprite xSprite = ProjectMage.texturesheet.Textures.tex[seg.textureIdx].cell[seg.idx];
                    if (xSprite.subFlags != null)
                    {
                        foreach (XSpriteSubFlag xSpriteFlag in xSprite.subFlags)
                        {
                            SubFlagDef flagDef = SubFlagDefCatalog.flagDefs[xSpriteFlag.flagDefIdx];
                            if (flagDef.name == "Map Flag" && flagDef.indexType0 == 4)
                            {
                                // The first entry of the selected item list is the flag's name.
                                String mapFlag = flagDef.itemList[xSpriteFlag.index0][0];
                                Vector2 spawnLoc;
                                switch (mapFlag)
                                {
                                    case "MageZone":
                                        spawnLoc = new Vector2(seg.loc.X, CharCols.GetGround(seg.loc));
                                        mageZones.Add(spawnLoc);
                                        break;
                                    case "HazeSpawn":
                                        Vector2 hazeSpawn = new Vector2(seg.loc.X, CharCols.GetGround(seg.loc));
                                        hazeburntMgr.hazeSpawns.Add(hazeSpawn);
                                        break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Kills each live mage bound to this character. During a main hunt mission it then runs
        /// CreateMages with a network add event so a replacement can spawn.
        /// </summary>
        public void KillMage(Character character)
        {
            for (int i = 0; i < mage.Length; i++)
            {
                if (mage[i].exists && mage[i].charIdx == character.ID)
                {
                    mage[i].Kill();
                }
            }

            if (GameSessionMgr.gameSession.activeMission > -1)
            {
                Mission mission = MissionCatalog.mission[GameSessionMgr.gameSession.activeMission];
                if (mission.GetMissionType() == 0)
                {
                    CreateMages(mission, true);
                }

            }

        }

        /// <summary>
        /// Claims the first free slot for the character and returns its index, or -1 when all
        /// MAGE_MAX slots are in use.
        /// </summary>
        public int AddMage(Character character)
        {
            for (int i = 0; i < mage.Length; i++)
            {
                if (!mage[i].exists)
                {
                    mage[i].Activate(character.ID);
                    return i;
                }
            }
            return -1;
        }
    }
}
