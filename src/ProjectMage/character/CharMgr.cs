/*
 * Keeps one fixed pool of 320 game characters and 16 ambient characters, and sorts them each frame
 * into index lists that drive updating, drawing and network sync. UpdateLists must run first in a
 * frame. It spawns reserved map characters that are now off screen. It then does a coarse distance
 * pass that fills activeChars and the per-remote-player network lists. A second pass sorts the
 * active characters into draw lists by monster kind and state. Update advances only the active and
 * nearby ambient characters, while the Draw methods walk the lists in a fixed layer order and
 * re-check GetVis before each draw. PushCharacterState and PopCharacterState swap the whole pool
 * with a saved copy but keep the player slots in place.
 */
using System;
using System.Linq;
using Common;
using ProjectMage.particles.particles;
using ProjectMage.particles.particles.pac;
using Bestiary.monsters;
using Bestiary.monsters.types;
using SalmonMaps.map;
using ProjectMage.gamestate;
using ProjectMage.gamestate.outro;
using ProjectMage.gamestate.mage;
using ProjectMage.player;
using ProjectMage.hud;
using Cyrira.character.draw;

namespace ProjectMage.character
{
    public class CharMgr
    {
        /// <summary>
        /// Size of the main pool; every character DrawList is sized to it, so a list can hold each
        /// slot once.
        /// </summary>
        public const int MAX_CHARACTERS = 320;
        public const int MAX_AMBIENT = 16;

        /// <summary>
        /// Slots 0..6 belong to players. Monster-only logic starts at this index, and networkList
        /// gets one list for each of slots 1..6.
        /// </summary>
        public const int PLAYER_RESERVED_COUNT = 7;
        /// <summary>
        /// 7 + 308 = 315, the first slot above the general range.
        /// </summary>
        public const int HAZEPILE_RESERVED_START_IDX =  PLAYER_RESERVED_COUNT + 308;
        /// <summary>
        /// Works out to 315 + 320 - 315 = 320, equal to MAX_CHARACTERS, so the range above the
        /// general slots is 315..319 with an exclusive end.
        /// </summary>
        public const int HAZEPILE_RESERVED_END_IDX = HAZEPILE_RESERVED_START_IDX + MAX_CHARACTERS - HAZEPILE_RESERVED_START_IDX;
        /// <summary>
        /// AddCharacter and the map lookups scan only 7..314, so they never hand out a player slot
        /// or one of 315..319.
        /// </summary>
        public const int CHARACTER_START_IDX = PLAYER_RESERVED_COUNT;
        public const int CHARACTER_END_IDX = HAZEPILE_RESERVED_START_IDX;

        /// <summary>
        /// Capacity of reserveMapChar; AddToReserveMapCharList drops any entry past this count.
        /// </summary>
        public const int MAX_RESERVE_MAP_CHARACTERS = 16;

        // character list
        public static Character[] character;
        /// <summary>
        /// Second full set of characters that FlipCharacterState exchanges with character; its
        /// first seven entries are swapped back, so live players stay in character.
        /// </summary>
        public static Character[] savedCharacters;
        /// <summary>
        /// True between a PushCharacterState and its matching PopCharacterState.
        /// </summary>
        public static bool hasSavedCharState = false;
        /// <summary>
        /// Number of used entries in reserveMapChar. AddToReserveMapCharList raises it,
        /// CheckReturnReserveChars trims trailing consumed entries, and ClearReserve zeroes it.
        /// </summary>
        private static int maxReserveMapChar = 0;
        /// <summary>
        /// Map segment indices of characters waiting to be spawned; an entry becomes -1 once
        /// CheckReturnReserveChars has handled it.
        /// </summary>
        public static int[] reserveMapChar;

        // ambient character list
        public static Character[] ambientChar;

        // monster draw lists
        public class DrawList
        {
            /// <summary>
            /// Holds character indices. For the ambient lists these are indices into ambientChar,
            /// not character IDs.
            /// </summary>
            public int[] list;
            /// <summary>
            /// Count of valid entries. Setting it to 0 empties the list without clearing the array,
            /// which is how UpdateLists resets every list each frame.
            /// </summary>
            public int total;

            public DrawList(int max)
            {
                list = new int[max];
                total = 0;
            }

            // set this id in the list to be drawn.
            public void Set(int i)
            {
                // A full list ignores further ids without any warning, so anything past capacity
                // is neither drawn nor updated.
                if (total >= list.Length)
                {
                    return;
                }
                list[total] = i;
                total++;
            }

            // is character with given idx within this draw list?
            public bool Contains(int idx)
            {
                // Linear search over only the first total entries, so stale values past total are
                // never matched.
                for (int i = 0; i < total; i++)
                {
                    if (list[i] == idx)
                    {
                        return true;
                    }
                }
                return false;
            }
        }


        /// <summary>
        /// Every character that passed the coarse distance or forced checks this frame. Update
        /// advances these whether or not GetVis lets them be drawn.
        /// </summary>
        public static DrawList activeChars;             // active monsters
        public static DrawList npcDrawList;                // npcs
        public static DrawList monsterDrawList;            // non-giant monsters
        public static DrawList giantDrawList;              // giant monsters
        public static DrawList pcDrawList;                 // playable characters
        public static DrawList hoverLeapList;              // monsters in hover or leap state
        public static DrawList interactiveList;            // background impressions, chest, zip
        /// <summary>
        /// One list per remote-capable player slot 1..6, stored at index p-1; each holds the
        /// characters whose state goes to that player.
        /// </summary>
        public static DrawList[] networkList;       // network draw list per character
        public static DrawList refractList;                // refract wraiths
        public static DrawList prismList;                  // prism drawn ontop of refracts
        public static DrawList postGlowList;               // ontop of prims - glowing death 
        public static DrawList ambientList;                // ambient characters
        public static DrawList ambientDrawList;            // visible ambient characters
        public static DrawList behindMainLayerList;        // drawn behind fore layer
        /// <summary>
        /// Set in UpdateLists on the host only, when a boss or a non-optional mage exists.
        /// </summary>
        public static bool bossTargetExists = false;        // bosses switch targeting mechanic

        /// <summary>
        /// Allocates every pool and list; must run before any other member is used. Each main slot
        /// is built with its own index as ID, in both character and savedCharacters, so a slot
        /// keeps its ID after a swap. Ambient characters get IDs from 1000 up, which keeps them
        /// apart from main-pool IDs.
        /// </summary>
        public static void Init()
        {
            character = new Character[MAX_CHARACTERS];
            savedCharacters = new Character[MAX_CHARACTERS];
            for (int i = 0; i < character.Length; i++)
            {
                character[i] = new Character(i);
                savedCharacters[i] = new Character(i);
            }

            ambientChar = new Character[MAX_AMBIENT];
            for (int i = 0; i < ambientChar.Length; i++)
            {
                ambientChar[i] = new Character(1000 + i);
            }

            ambientDrawList = new DrawList(MAX_AMBIENT);
            ambientList = new DrawList(MAX_AMBIENT);

            activeChars = new DrawList(MAX_CHARACTERS);
            npcDrawList = new DrawList(MAX_CHARACTERS);
            monsterDrawList = new DrawList(MAX_CHARACTERS);
            giantDrawList = new DrawList(MAX_CHARACTERS);
            pcDrawList = new DrawList(MAX_CHARACTERS);
            hoverLeapList = new DrawList(MAX_CHARACTERS);
            interactiveList = new DrawList(MAX_CHARACTERS);
            refractList = new DrawList(MAX_CHARACTERS);
            prismList = new DrawList(MAX_CHARACTERS);
            postGlowList = new DrawList(MAX_CHARACTERS);
            behindMainLayerList = new DrawList(MAX_CHARACTERS);

            // 7 - 1 = 6 lists, indexed by player slot minus one, because slot 0 never receives
            // network lists.
            networkList = new DrawList[PLAYER_RESERVED_COUNT - 1];
            for (int i = 0; i < networkList.Length; i++)
            {
                networkList[i] = new DrawList(MAX_CHARACTERS);
            }
            maxReserveMapChar = 0;
            reserveMapChar = new int[MAX_RESERVE_MAP_CHARACTERS];
        }

        /// <summary>
        /// Appends a map segment index; once 16 are queued, later ones are silently dropped.
        /// </summary>
        public static void AddToReserveMapCharList(int mapIdx)
        {
            if(maxReserveMapChar < reserveMapChar.Length)
            {
                reserveMapChar[maxReserveMapChar] = mapIdx;
                maxReserveMapChar++;
            }
        }

        /// <summary>
        /// Only resets the count; old entries stay in the array until later adds overwrite them.
        /// </summary>
        public static void ClearReserve()
        {
            maxReserveMapChar = 0;
        }

        /// <summary>
        /// Host-side step that spawns queued map characters once their segment is far enough from
        /// the camera. Clients and the post-mission grace period skip it.
        /// </summary>
        private static void CheckReturnReserveChars(Map map)
        {
            if (!NetworkMgr.Instance.IsHost())
            {
                return;
            }
            if(GameSessionMgr.gameSession.postMissionGraceFrame > 0f)
            {
                return;
            }

            for (int i = 0; i < maxReserveMapChar; i++)
            {
                if (reserveMapChar[i] > -1)
                {
                    int segIdx = reserveMapChar[i];
                    // The queued value indexes a segment in map layer 19; its location, facing
                    // flag, string flag and texture name define the spawn.
                    Seg seg = map.layer[19].seg[segIdx];

                    // Half extents of the test box. A segment is spawned only when it lies outside
                    // 3200 by 2000 units centred on the scroll point, so characters never pop in
                    // on screen.
                    float screenWidthHalf = 1600f;
                    float screenHeightHalf = 1000f;

                    if ( seg.loc.X < ScrollManager.scroll.X - screenWidthHalf || seg.loc.X > ScrollManager.scroll.X + screenWidthHalf ||
                        seg.loc.Y < ScrollManager.scroll.Y - screenHeightHalf || seg.loc.Y > ScrollManager.scroll.Y + screenHeightHalf)
                    {
                        // Facing is 1 - intFlag, so a flag of 0 gives face 1 and 1 gives 0. The
                        // result is -1 when slots 7..314 are all in use.
                        int charIdx = CharMgr.AddCharacter(seg.loc, 1 - seg.intFlag, seg.texture);
                        if (charIdx > -1)
                        {
                            Character cha = CharMgr.character[charIdx];
                            // Links the live character back to its segment, which GetMapCharIdx
                            // and GetMapCharIdxOrAddCharacter match on.
                            cha.mapIdx = segIdx;
                            MonsterDef mon = MonsterCatalog.monsterDef[cha.monsterIdx];
                            GameConsole.WriteLine("Moving character [mapIdx=" + segIdx + "] (" + mon.name + ") to game.");

                            if (!mon.gameMonster.hover)
                            {
                                // Non-hovering monsters get their Y from CharCols.GetMinY at their
                                // location; hovering ones keep the segment's Y.
                                cha.loc.Y = CharCols.GetMinY(cha.loc);
                            }
                            if (seg.strFlag != null)
                            {
                                // The map script runs only for segments with a string flag, and it
                                // runs before the arena check because it may change boss or
                                // exists.
                                GameSessionMgr.gameSession.mapMgr.ProcessCharacterMapScript(cha, mon, seg, GameSessionMgr.gameSession.activeMission, false, false, false);
                                if (cha.boss && cha.exists)
                                {
                                    GameSessionMgr.gameSession.mapMgr.arenas.GetAddCharToArenaIdx(cha);
                                }
                            }
                            // Each spawned character is announced through
                            // NetworkEvents.OnCharacterAdd.
                            NetworkEvents.OnCharacterAdd(cha);
                        }
                        // Marked consumed even when AddCharacter failed, so a failed spawn is not
                        // retried.
                        reserveMapChar[i] = -1;
                    }
                }
            }
            // Trims at most one trailing consumed entry per call. Example: with entries [5, -1,
            // -1] and count 3, this call leaves count 2, the next leaves count 1, and entry 5
            // stays queued.
            if (maxReserveMapChar > 0 && reserveMapChar[maxReserveMapChar - 1] == -1)
            {
                maxReserveMapChar--;
            }
        }

        // if the character is visible on screen, make sure he doesn't
        // get removed by having him removed if he's not visible at 
        // certain points during the frame.
        internal static void TryRemove(int i)
        {
            if (GetVis(CharMgr.character[i]))
            {
                CharMgr.character[i].removeIfNotVis = true;
            }
            else
            {
                CharMgr.character[i].exists = false;
            }

        }

        // this creates a list of visible 
        // monsters. also culls some stuff from lists
        public static void UpdateLists()
        {
            // Reserved characters are spawned first, so the pass below can already place them in
            // this frame's lists.
            CheckReturnReserveChars(GameSessionMgr.gameSession.mapMgr.map);

            activeChars.total = 0;
            npcDrawList.total = 0;
            monsterDrawList.total = 0;
            giantDrawList.total = 0;
            pcDrawList.total = 0;
            hoverLeapList.total = 0;
            interactiveList.total = 0;
            refractList.total = 0;
            prismList.total = 0;
            postGlowList.total = 0;
            bossTargetExists = false;

            ambientList.total = 0;
            ambientDrawList.total = 0;

            behindMainLayerList.total = 0;
            // Grapple entries are rebuilt from scratch; characters with an active grapple stun are
            // added back below.
            GameSessionMgr.gameSession.mapMgr.entityMgr.grapples.ResetCharGrapples();

            // Half-width of the coarse square around the scroll point. The outro check comes after
            // the intro check, so if both are active the outro's 3000 applies.
            float mAXDIST = 2000.0f;
            if(IntroManager.active)
            {
                // -- if we're doing an intro, make a really big viewing area.
                mAXDIST = 100000f;
            }
            if (OutroManager.active)
            {
                mAXDIST = 3000f;
            }
            for(int j = 0; j < networkList.Length; j++)
            {
                networkList[j].total = 0;
            }
            // Advancing only when updateSendCount is 0 keeps the window moving once per frame,
            // even when updates are sent several times.
            if(NetworkMgr.Instance.updateSendCount == 0)        //let's do this only once a frame so that a 10x send update doesn't result in 10x more frequent 
            {
                // Steps through 7..319 and wraps. For example, 319 becomes 0 and the Max lifts it
                // back to 7, so player slots are never in the window.
                roundRobinNetworkUpdate = Math.Max((roundRobinNetworkUpdate + 1) % character.Length, PLAYER_RESERVED_COUNT);
            }
            for (int i = 0; i < character.Length; i++)
            {
                Character cha = character[i];
                if (cha.exists)
                {
                    // this character is 'exists' as true ... now let's work out if we
                    // should draw it.

                    bool assureDraw = false;
                    MonsterDef monsterDef = MonsterCatalog.monsterDef[cha.monsterIdx];
                    // Collision rects are cleared here except for masked monsters;
                    // DrawBehindMainLayerList clears those just before drawing them.
                    if (!monsterDef.gameMonster.maskArms && monsterDef.gameMonster.maskIdx <= -1)
                    {
                        cha.rects.Clear();
                    }
                    // Players always count as active. Others do if they are inside the mAXDIST
                    // square, are refract wraiths, are attacking or are bosses; the first match
                    // wins.
                    if(cha.IsPlayer())
                    {
                        assureDraw = true;
                    }
                    else if (cha.loc.X > ScrollManager.scroll.X - mAXDIST && cha.loc.X < ScrollManager.scroll.X + mAXDIST &&
                        cha.loc.Y > ScrollManager.scroll.Y - mAXDIST && cha.loc.Y < ScrollManager.scroll.Y + mAXDIST)
                    {
                        assureDraw = true;
                    }
                    else if (MonsterCatalog.monsterDef[cha.monsterIdx].gameMonster.refractWraith)
                    {
                        assureDraw = true;
                    }
                    else if (cha.charAI.active && cha.charAI.job.job == ai.CharAIJob.JOB_ATTACK || cha.boss)
                    {
                        assureDraw = true;                      //boss hack
                    }

                    // Only the host decides what goes to remote players, so a client never fills
                    // networkList here.
                    if (NetworkMgr.Instance.IsHost())
                    {
                        // host only logic
                        if (cha.boss)                                  //hack for boss
                        {
                            bossTargetExists = true;
                            // boss takes precedence for all players.
                            for (int p = 1; p < PLAYER_RESERVED_COUNT; p++)
                            {
                                // Players that are inactive or local are skipped, so network lists
                                // fill only for active remote players.
                                Player player = PlayerMgr.player[p];
                                if (player.active && !(player.isLocal))
                                {
                                    networkList[p-1].Set(i);
                                }
                            }
                        }
                        else if(cha.IsMage() && !cha.AsMage().optional)
                        {
                            bossTargetExists = true;
                        }
                    }

                    // Player slots 0..6 are never added to network lists by this loop.
                    if (i >= PLAYER_RESERVED_COUNT)             // select only monsters
                    {
                        for (int p = 1; p < PLAYER_RESERVED_COUNT; p++)
                        {
                            Player player = PlayerMgr.player[p];
                            // Read before the active check, but it is used only inside the active
                            // remote player branch.
                            Character playerCharacter = CharMgr.character[player.charIdx];
                            if (player.active && !(player.isLocal))
                            {
                                // check distance of monster to player's screen
                                // if it's visible to the player and it's a monster, update in network no matter wha)
                                if (cha.boss || cha.IsMage())                          //hack for boss and mage so that targeting is correct
                                {
                                    networkList[p - 1].Set(i);
                                }


                                float dist = 2000.0f;
                                //hacky - currently if we are on revive, we set the network list for the remote player as visible
                                if (NetworkMgr.Instance.IsRemoteCoopMode() && p == PlayerMgr.GetLocalOrRemoteCoopPlayer().ID && playerCharacter.dyingFrame >= 10f)
                                {
                                    // if this GUY is visible for another player ... cut him off.
                                    // visible monsters only.
                                    if (assureDraw && !cha.boss && !cha.IsMage())
                                    {
                                        networkList[p - 1].Set(i);
                                    }
                                }
                                else if (cha.loc.X > playerCharacter.loc.X - dist && cha.loc.X < playerCharacter.loc.X + dist &&
                               cha.loc.Y > playerCharacter.loc.Y - dist && cha.loc.Y < playerCharacter.loc.Y + dist)
                                {
                                    // if this GUY is visible for another player ... cut him off.
                                    // visible monsters only.
                                    assureDraw = true;
                                    if (!cha.boss && !cha.IsMage())
                                    {
                                        networkList[p - 1].Set(i);
                                    }
                                }
                                else if (i >= roundRobinNetworkUpdate && i < (roundRobinNetworkUpdate + 2) && !cha.boss && !cha.IsMage())                         //note: this is an "optimization" in order to send network updates on visible monsters infrequently
                                {
                                    // if the monster is visible for some player ... send out update for him to the other players every N frames
                                    // visible monsters only.
                                    networkList[p - 1].Set(i);
                                }
                            }
                        }
                    }

                    // Every candidate joins activeChars for updating, but the finer GetVis screen
                    // test decides whether it is also drawn.
                    if (assureDraw)     // monster is visible..
                    {
                        activeChars.Set(CharMgr.character[i].ID);
                        // but is he actually close enough to be drawn?
                        bool pleaseDraw = GetVis(cha);
                        if (pleaseDraw == false)
                        {
                            assureDraw = false;
                        }
                        if (cha.update.grappleStunFrame > 0f)
                        {
                            GameSessionMgr.gameSession.mapMgr.entityMgr.grapples.AddCharGrapple(cha.ID);
                        }

                    }
                    if (assureDraw)
                    {
                        // this character will be drawn this frame.
                        if (!cha.draw.drawnOnFrame)
                        {
                            cha.draw.newDraw = true;
                            cha.draw.drawnOnFrame = true;
                        }
                    }
                    else
                    {
                        // this means that this character is not being drawn this frame.
                        // even though he was here last frame... :(
                        cha.draw.drawnOnFrame = false;
                        // Completes a TryRemove deferral once the character is off screen; during
                        // an intro, removal waits.
                        if (cha.removeIfNotVis && !IntroManager.active)             //hack, exists set to false here only if character is not supposed to exist for multiple missions back and forth
                        {
                            cha.exists = false;
                            NetworkEvents.OnCharacterRemove(cha.ID);
                        }
                    }
                }
            }

            // now we've gone through the list,
            // the drawlists should be filled.
            for(int a = 0; a < activeChars.total; a++)
            {
                Character cha = CharMgr.character[activeChars.list[a]];
                MonsterDef monsterDef = MonsterCatalog.monsterDef[cha.monsterIdx];
                // Dying characters with a glowing death also go to postGlowList, drawn after the
                // refract pass.
                if (cha.dyingFrame > 0f && cha.death.glowingDeath)
                {
                    postGlowList.Set(cha.ID);
                }
                
                // Refract wraiths, shadows and any character whose buff slot 18 still has duration
                // are drawn in the refract pass.
                if (monsterDef.gameMonster.refractWraith ||
                    monsterDef.gameMonster.shadow ||
                    cha.buffs.buff[18].duration > 0f)
                {
                    refractList.Set(CharMgr.character[activeChars.list[a]].ID);
                }
                else if (monsterDef.gameMonster.maskArms || monsterDef.gameMonster.maskIdx > -1)
                {
                    behindMainLayerList.Set(CharMgr.character[activeChars.list[a]].ID);
                }
                else if (monsterDef.gameMonster.prism)
                {
                    prismList.Set(CharMgr.character[activeChars.list[a]].ID);
                }
                else if ((cha.playerIdx < 0 && cha.state == Character.STATE_LEAPING) || cha.state == Character.STATE_HOVER)
                {
                    hoverLeapList.Set(CharMgr.character[activeChars.list[a]].ID);
                }
                else if (CharMgr.character[activeChars.list[a]].playerIdx > -1)
                {
                    pcDrawList.Set(CharMgr.character[activeChars.list[a]].ID);
                }
                else if (monsterDef.gameMonster.giant)
                {
                    giantDrawList.Set(CharMgr.character[activeChars.list[a]].ID);
                }
                else
                {
                    switch (monsterDef.type)
                    {
                        case MonsterCategory.TYPE_NPC:
                        case MonsterCategory.TYPE_CRITTER:
                            npcDrawList.Set(CharMgr.character[activeChars.list[a]].ID);
                            break;
                        case MonsterCategory.TYPE_CHEST:
                        case MonsterCategory.TYPE_SWITCH:
                        case MonsterCategory.TYPE_TRAVEL:
                        case MonsterCategory.TYPE_HARVEST:
                        case MonsterCategory.TYPE_TRAP:
                            interactiveList.Set(CharMgr.character[activeChars.list[a]].ID);
                            // A zip partner is added too unless it is already listed, so a pair is
                            // drawn even when only one end is active.
                            if (cha.zipPairIdx > -1 && !interactiveList.Contains(cha.zipPairIdx))
                            {
                                interactiveList.Set(cha.zipPairIdx);
                            }
                            break;
                        default:
                            // MONSTER state or anything else
                            if (monsterDef.gameMonster.mimic && cha.anim.animName == "chest")
                            {
                                // mimics are drawn in the interactive list in their chest state
                                interactiveList.Set(CharMgr.character[activeChars.list[a]].ID);
                            }
                            else
                            {
                                monsterDrawList.Set(CharMgr.character[activeChars.list[a]].ID);
                            }
                            break;
                    }
                }
            }

            // visible ambient characters
            for (int i = 0; i < ambientChar.Length; i++)
            {
                Character cha = ambientChar[i];
                if (cha.exists)
                {
                    cha.rects.Clear();

                    if (cha.loc.X > ScrollManager.scroll.X - mAXDIST && cha.loc.X < ScrollManager.scroll.X + mAXDIST &&
                        cha.loc.Y > ScrollManager.scroll.Y - mAXDIST && cha.loc.Y < ScrollManager.scroll.Y + mAXDIST)
                    {
                        // ambient is visible..
                        ambientList.Set(i);


                        bool pleaseDraw = GetVis(cha);
                        if (pleaseDraw)
                        {
                            ambientDrawList.Set(i);
                        }
                    }
                }
            }

        }

        // behind-main-layer characters
        internal static void DrawBehindMainLayerList()
        {
            // Opens and closes its own alpha batch, separate from the batch in Draw.
            SpriteTools.BeginAlpha();

            // draw all visible monsters
            for (int i = 0; i < behindMainLayerList.total; i++)
            {
                Character cha = CharMgr.character[CharMgr.behindMainLayerList.list[i]];
                // Rects for masked monsters are cleared here instead of in UpdateLists, right
                // before Draw refills them.
                cha.rects.Clear();
                bool pleaseDraw = GetVis(cha);
                if (pleaseDraw)
                {
                    // draw the character
                    cha.Draw(0);
                }
            }
            SpriteTools.End();
        }

        // Get an active checkpoint if such a thing exists... else -1
        public static int GetCheckpoint()
        {
            for (int i = 0; i < CharMgr.character.Length; i++)
            {
                if (CharMgr.character[i].exists && CharMgr.character[i].monsterIdx > -1 &&
                    CharMgr.character[i].monsterIdx < Bestiary.monsters.MonsterCatalog.monsterDef.Count &&
                    Bestiary.monsters.MonsterCatalog.monsterDef[CharMgr.character[i].monsterIdx].type == MonsterCategory.TYPE_SWITCH &&
                    Bestiary.monsters.MonsterCatalog.monsterDef[CharMgr.character[i].monsterIdx].flags != null
                    && Bestiary.monsters.MonsterCatalog.monsterDef[CharMgr.character[i].monsterIdx].flags.Contains(
                        MonsterSwitch.FLAG_CHECKPOINT) &&
                     CharMgr.character[i].anim.animName == "activated")
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Requests texture loading for every existing character with a valid monster index,
        /// without drawing anything.
        /// </summary>
        public static void PreloadCharacters()
        {
            for (int i = 0; i < CharMgr.character.Length; i++)
            {
                if (CharMgr.character[i].exists && CharMgr.character[i].monsterIdx > -1 && CharMgr.character[i].monsterIdx < Bestiary.monsters.MonsterCatalog.monsterDef.Count)
                {
                    CharMgr.character[i].draw.GetTexturesLoading(CharMgr.character[i].GetPlayer(), Bestiary.monsters.MonsterCatalog.monsterDef[CharMgr.character[i].monsterIdx],false);
                }
            }
        }

        // src: this function goes through the character list and looks for a character
        // with a matching reserved map idx.  the idea there being:
        // if the character is in the reserve list and their map idx matches, they probably
        // didn't move in the two missions we've set aside for them.
        public static int GetMapCharIdxOrAddCharacter(int mapIdx, Vector2 loc, int face, string monster, ref bool createdNew)
        {
            // Despite its name, this holds the first slot that does not exist, meaning the first
            // free slot seen in the scan.
            int anyExists = -1;
            for (int i = CHARACTER_START_IDX; i < CHARACTER_END_IDX; i++)
            {
                if (CharMgr.character[i].exists)
                {
                    if (CharMgr.character[i].mapIdx == mapIdx)
                    {
                        // A match anywhere in the range wins over a free slot seen earlier.
                        // createdNew is left untouched on this path, so callers must preset it to
                        // false.
                        return i;
                    }
                }
                else if (anyExists == -1)
                {
                    anyExists = i;
                }
            }
            if (anyExists > -1)
            {
                int choiceForExist = anyExists;
                createdNew = true;
                CharMgr.character[choiceForExist].Init(loc, face, monster);
                return choiceForExist;
            }
            else
            {
                GameConsole.WriteLine("Couldn't add character: " + monster);
            }
            return -1;
        }

        /// <summary>
        /// Same lookup without adding; returns -1 when no existing character in 7..314 has this map
        /// index.
        /// </summary>
        public static int GetMapCharIdx(int mapIdx)
        {
            for (int i = CHARACTER_START_IDX; i < CHARACTER_END_IDX; i++)
            {
                if (CharMgr.character[i].exists)
                {
                    if (CharMgr.character[i].mapIdx == mapIdx)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Initialises the first free slot in 7..314 and returns its index, or logs and returns -1
        /// when all are taken.
        /// </summary>
        public static int AddCharacter(Vector2 loc, int face, string monster)
        {
            // add a monster
            for (int i = CHARACTER_START_IDX; i < CHARACTER_END_IDX; i++)
            {
                if (!CharMgr.character[i].exists)
                {
                    CharMgr.character[i].Init(loc, face, monster);
                    return i;
                }
            }
            GameConsole.WriteLine("Couldn't add character: " + monster);
            return -1;
        }

        /// <summary>
        /// Same first-free-slot search over the 16 ambient slots; the returned index is into
        /// ambientChar.
        /// </summary>
        public static int AddAmbientCharacter(Vector2 loc, int face, string monster)
        {
            // add a ambient character
            for (int i = 0; i < CharMgr.ambientChar.Length; i++)
            {
                if (!CharMgr.ambientChar[i].exists)
                {
                    CharMgr.ambientChar[i].Init(loc, face, monster);
                    return i;
                }
            }
            GameConsole.WriteLine("Couldn't add character: " + monster);
            return -1;
        }

        // draw the refract characters around and behind the
        // main layer..
        internal static void DrawRefract()
        {
            // For outro type 1, OutroManager draws its refract characters first, and the refract
            // list is still drawn after it.
            if (OutroManager.active && OutroManager.outroType == 1)
            {
                // the outro draws the statue characters for us
                OutroManager.DrawRefract();
            }
            for (int i = 0; i < CharMgr.refractList.total; i++)
            {
                Character cha = CharMgr.character[CharMgr.refractList.list[i]];
                bool pleaseDraw = GetVis(cha);
                if (pleaseDraw)
                {
                    cha.Draw(0);
                }
            }

            // Glowing deaths are drawn after the refract characters, so they appear above them.
            if(postGlowList.total > 0)
            {
                DrawPostGlow();
            }
        }


        // draw the prism refract drawn over the characters using the prism
        // effect
        internal static void DrawPrism()
        {
            SpriteTools.BeginAdditive();

            // prism shadows
            for (int i = 0; i < CharMgr.prismList.total; i++)
            {
                Character cha = CharMgr.character[CharMgr.prismList.list[i]];
                bool pleaseDraw = GetVis(cha);
                if (pleaseDraw)
                {
                    cha.DrawShadow(MonsterCatalog.monsterDef[cha.monsterIdx], true);
                }
            }

            // Starts true and nothing here clears it, so each visible prism ends the current batch
            // and begins a fresh one whose brite uses that prism's opacity.
            bool setup = true;

            // prisms
            for (int i = 0; i < CharMgr.prismList.total; i++)
            {
                Character cha = CharMgr.character[CharMgr.prismList.list[i]];
                bool pleaseDraw = GetVis(cha);
                if (pleaseDraw)
                {
                    float opacity = 1.0f;
                    // fade prism refracts orb
                    if (cha.dyingFrame > 0f)
                    {
                        // Fades out over the dying frames: dyingFrame 1 gives 1, 2 gives 0.5, 3
                        // gives 0, and the result is clamped to 0..1.
                        opacity *= (3f - cha.dyingFrame) / 2f;
                        if (opacity < 0f)
                        {
                            opacity = 0f;
                        }
                        if (opacity > 1f)
                        {
                            opacity = 1f;
                        }
                    }
                    if (cha.warp.active)
                    {
                        opacity *= (1f - cha.warp.GetWarpAlpha());
                    }

                    MonsterDef monsterDef = MonsterCatalog.monsterDef[cha.monsterIdx];

                    // lessen opacity if the target is further than a given distance
                    float dist = (ScrollManager.scroll - (cha.loc + new Vector2(0f, monsterDef.boxHeight * -0.5f))).Length();
                    if (dist >= 400f)
                    {
                        if (dist < 800f)
                        {
                            // Linear fade between 400 and 800 units. Example: at 600, opacity is
                            // (800 - 600) / 400 = 0.5; from 800 up it is 0.
                            opacity *= (800f - dist) / 400f;
                        }
                        else
                        {
                            opacity *= 0f;
                        }
                    }

                    // draw runes instead
                    if (cha.mageIdx > -1)
                    {
                        // Mages that can draw runes get an extra additive pass with the same
                        // lunaEffect, set to freq 50, brite 0.1 × opacity and rad 7.
                        Mage mage = GameSessionMgr.gameSession.mageMgr.mage[cha.mageIdx];
                        if (mage.canDrawRunes)
                        {
                            // -- end what was drawing the prism before
                            SpriteTools.End();

                            // -- aura texture (runes)
                            Effect auraEffect = SalmonMaps.director.RefractDraw.lunaEffect;
                            auraEffect.Parameters["delta"].SetValue(GameSessionMgr.gameSession.mapMgr.map.delta * 0.25f);
                            auraEffect.Parameters["texSize"].SetValue(new Vector2(1024f, 1024f));
                            auraEffect.Parameters["freq"].SetValue(50f);
                            auraEffect.Parameters["brite"].SetValue(0.1f * opacity);
                            auraEffect.Parameters["rad"].SetValue(7f);
                            SpriteTools.BeginAdditive(auraEffect);
                            mage.DrawRunes();
                        }
                    }

                    // initial spatial effect
                    if (setup)
                    {
                        // -- end what was drawing the prism before
                        SpriteTools.End();

                        // -- prism 
                        Effect prismEffect = SalmonMaps.director.RefractDraw.lunaEffect;
                        // The same effect object is set again for the prism body, with freq 30,
                        // brite 0.3 × opacity and rad 9, after any rune pass has been drawn.
                        prismEffect.Parameters["delta"].SetValue(GameSessionMgr.gameSession.mapMgr.map.delta * 0.25f);
                        prismEffect.Parameters["texSize"].SetValue(new Vector2(1024f, 1024f));
                        prismEffect.Parameters["freq"].SetValue(30f);
                        prismEffect.Parameters["brite"].SetValue(0.3f * opacity);
                        prismEffect.Parameters["rad"].SetValue(9f);
                        SpriteTools.BeginAdditive(prismEffect);
                    }

                    // draw with prism
                    cha.Draw(0);
                    if (cha.dyingFrame > 0f || cha.warp.active)
                    {
                        setup = true;
                    }
                }
            }
            
            // Closes whichever additive batch the last prism opened, or the first one if no prism
            // was visible.
            SpriteTools.End();
        }

        /// <summary>
        /// Draws the ambient characters on screen on the given layer; list entries index
        /// ambientChar.
        /// </summary>
        internal static void DrawAmbientChars(int layer)
        {
            // draw the visible ambient guys..
            for (int i = 0; i < CharMgr.ambientDrawList.total; i++)
            {
                Character cha = CharMgr.ambientChar[CharMgr.ambientDrawList.list[i]];
                bool pleaseDraw = GetVis(cha);
                if (pleaseDraw)
                {
                    cha.Draw(layer);
                }
            }
        }


        // forUI -- this is whether the char manager is to be drawn in
        // the UI (this is so that hurt indicator can be drawn using the coordinates of a character)
        internal static void Draw(bool forUI = false)
        {
            // Outside forUI, nothing is drawn while the game is in the menu state.
            if(GameState.state == GameState.STATE_MENU && !forUI)
            {
                return; // hack - not sure why intro needs drawn, something in GetVis that needs to be clarified
            }
            SpriteTools.BeginAlpha();

            if (forUI)
            {
                Vector2 guiSize = new Vector2(Game1.Instance.GraphicsDevice.Viewport.Width, Game1.Instance.GraphicsDevice.Viewport.Height);
                CharPhysicsSetSkirtDraw.SetProjection(guiSize);
                CharPhysicsSetClothDraw.SetProjection(guiSize);
            }
            else
            {
                CharPhysicsSetSkirtDraw.SetProjection(ScrollManager.screenSize);
                CharPhysicsSetClothDraw.SetProjection(ScrollManager.screenSize);
            }

            // draw the interactive guys first
            for (int i = 0; i < CharMgr.interactiveList.total; i++)
            {
                Character cha = CharMgr.character[CharMgr.interactiveList.list[i]];
                bool pleaseDraw = GetVis(cha);
                if (pleaseDraw)
                {
                    // draw the character
                    cha.Draw(0);
                }
            }

            // draw the npcs and impressions
            for (int i = 0; i < CharMgr.npcDrawList.total; i++)
            {
                Character cha = CharMgr.character[CharMgr.npcDrawList.list[i]];
                bool pleaseDraw = GetVis(cha);
                if (pleaseDraw)
                {
                    // draw the character
                    cha.Draw(0);
                }
            }

            // draw mages and player(s) grabbed by giant
            for (int i = 0; i < pcDrawList.total; i++)
            {
                Character cha = CharMgr.character[pcDrawList.list[i]];
                bool vis = GetVis(cha);
                if(vis && cha.IsGrabSatelliteOfForeMonster())
                {
                    cha.Draw(0);
                }
            }

            // draw giant monsters..
            for (int i = 0; i < CharMgr.giantDrawList.total; i++)
            {
                Character cha = CharMgr.character[CharMgr.giantDrawList.list[i]];
                bool pleaseDraw = GetVis(cha);
                if (pleaseDraw)
                {
                    // draw the character
                    cha.Draw(0);
                }
            }

            // draw other monsters
            for (int i = 0; i < CharMgr.monsterDrawList.total; i++)
            {
                Character cha = CharMgr.character[CharMgr.monsterDrawList.list[i]];
                
                bool pleaseDraw = GetVis(cha);
                if (pleaseDraw)
                {
                    // draw the character
                    cha.Draw(0);
                }
            }

            // draw the pickups and equippables
            GameSessionMgr.gameSession.mapMgr.pickups.Draw();

            // draw players
            bool afterForeSprites = false;
            bool hoverLeapPlayers = false;
            // janky - player x player graph will layer the two from different players the wrong way
            for (int i = 0; i < CharMgr.pcDrawList.total; i++)
            {
                Character cha = CharMgr.character[CharMgr.pcDrawList.list[i]];
                bool pleaseDraw = GetVis(cha);
                if (pleaseDraw)
                {
                    // Players grabbed by another player or by a fore monster, and leaping players,
                    // are left out here. The flags below make the later passes redraw only those
                    // that exist.
                    if (!cha.IsGrabSatelliteOfPlayer() && !cha.IsGrabSatelliteOfForeMonster() && cha.state != Character.STATE_LEAPING)
                    {
                        cha.Draw(0);
                    }
                    else if(cha.state == Character.STATE_LEAPING)
                    {
                        hoverLeapPlayers = true;
                    }
                    else
                    {

                        afterForeSprites = true;
                    }
                }
            }

            // Players grabbed by a player are drawn after every free player, so they appear on
            // top; those held by fore monsters were already drawn.
            if(afterForeSprites)
            {
                // draw anyone else grabbed by players
                for (int i = 0; i < CharMgr.pcDrawList.total; i++)
                {
                    Character cha = CharMgr.character[CharMgr.pcDrawList.list[i]];
                    bool pleaseDraw = GetVis(cha);
                    if (pleaseDraw && cha.IsGrabSatelliteOfPlayer() && !cha.IsGrabSatelliteOfForeMonster())      //player, although not satellite of giant
                    {
                        cha.Draw(0);
                    }
                }
            }


            GameSessionMgr.gameSession.messagePostMgr.Draw();
            GameSessionMgr.gameSession.chaosGiftMgr.Draw();

            // draw monsters that are hovering / leaping in
            for (int i = 0; i < CharMgr.hoverLeapList.total; i++)
            {
                Character cha = CharMgr.character[CharMgr.hoverLeapList.list[i]];
                bool pleaseDraw = GetVis(cha);
                if (pleaseDraw)
                {
                    // draw the character
                    cha.Draw(0);
                }
            }

            // Leaping players come after the hover/leap monsters, so they appear above them.
            if (hoverLeapPlayers)
            {
                for (int i = 0; i < CharMgr.pcDrawList.total; i++)
                {
                    Character cha = CharMgr.character[CharMgr.pcDrawList.list[i]];
                    bool pleaseDraw = GetVis(cha);
                    if (pleaseDraw && cha.state == Character.STATE_LEAPING)
                    {
                        cha.Draw(0);
                    }
                }
            }

            // The alpha batch must be closed here, because DrawPrism opens its own additive
            // batches.
            SpriteTools.End();


            // draw the refract vessels
            if (prismList.total > 0)
            {
                DrawPrism();
            }
        }

        /// <summary>
        /// Called from DrawRefract only when postGlowList has entries; draws each visible
        /// character's glowing death.
        /// </summary>
        private static void DrawPostGlow()
        {
            for (int i = 0; i < postGlowList.total; i++)
            {
                Character cha = CharMgr.character[CharMgr.postGlowList.list[i]];
                bool pleaseDraw = GetVis(cha);
                if (pleaseDraw)
                {
                    cha.death.DrawGlowDeath();
                }
            }
        }

        //is the player visible to the camera screen if the player were centered?..
        // used for split-screen co-op to figure out if the local player should reenlarge after downing a remote
        // player from one part of the screen to the other.
        internal static bool GetPlayerVis(Player p, Character character)
        {
            if (p.charIdx > -1)
            {
                Vector2 tmp = ScrollManager.scroll;
                ScrollManager.scroll = p.GetCharacter().loc;            //shift view to the player we're checking
                bool vis = GetVis(character);
                ScrollManager.scroll = tmp;
                return vis;
            }
            return GetVis(character);
        }

        /// <summary>
        /// Screen-space test: the monster box, scaled by cannedDepth[0], must overlap the screen.
        /// The box reaches boxHeight past the bottom edge and boxSubHeight past the top.
        /// </summary>
        internal static bool GetVis(Character character, bool wideVis = false)
        {
            Vector2 center = ScrollManager.GetScreenLoc(character.loc, 0);
            MonsterDef monDef = MonsterCatalog.monsterDef[character.monsterIdx];

            Vector2 boxSize = new Vector2(monDef.boxWidth, monDef.boxHeight) * ScrollManager.cannedDepth[0];
            float boxSubHeight = monDef.boxSubHeight * ScrollManager.cannedDepth[0];

            // Travel objects with a zip partner count as visible if any of 9 points at 10%..90%
            // along the line to the partner is on screen. Otherwise they fall through to the box
            // test.
            if (monDef.type == MonsterCategory.TYPE_TRAVEL)
            {
                if (character.zipPairIdx > -1)
                {
                    Character partner = CharMgr.character[character.zipPairIdx];
                    for (int pctn = 1; pctn < 10; pctn++)
                    {
                        Vector2 lookLoc = character.loc + (partner.loc - character.loc) * ((float)pctn / 10f);
                        lookLoc = ScrollManager.GetScreenLoc(lookLoc, 0);
                        if (lookLoc.X > 0f && lookLoc.Y > 0f && lookLoc.X < ScrollManager.screenSize.X && lookLoc.Y < ScrollManager.screenSize.Y)
                        {
                            return true;
                        }
                    }
                }
            }
            else if (character.playerIdx > -1 && character.grabAnchor > -1 && CharMgr.character[character.grabAnchor].monsterIdx > -1)
            {
                // make sure that grabbed characters are visible only until their anchor;
                // their anchor is likely not within the player's screen, but the monster telegraphed
                // segments can be inside the screen.
                MonsterDef anchorMonDef = MonsterCatalog.monsterDef[ CharMgr.character[character.grabAnchor].monsterIdx ];

                if( anchorMonDef.boxHeight > boxSize.Y )
                {
                    boxSize.Y = anchorMonDef.boxHeight;
                }
            }
            // wideVis enlarges the margins by 1000 units times the depth scale on each axis.
            if (wideVis)
            {
                // used for things such as health pickups, that might be
                // out of the screen bounds but we don't want them to pop.
                boxSize.X += ScrollManager.cannedDepth[0] * 1000f;
                boxSize.Y += ScrollManager.cannedDepth[0] * 1000f;
            }

            // Example: on a 1080-high screen with a scaled boxHeight of 200, a character stays
            // visible while its screen Y is below 1280.
            return center.X > -boxSize.X && center.X < ScrollManager.screenSize.X + boxSize.X &&
                center.Y > -boxSubHeight && center.Y < ScrollManager.screenSize.Y + boxSize.Y;

        }

        /// <summary>
        /// Advances every ambient character in ambientList and every existing character in
        /// activeChars. A boss during the boss splash and characters inside slowing circles each
        /// get their own time scale.
        /// </summary>
        internal static void Update(float frameTime, float realTime, ParticleAffectingCircles particleAffectingCircles)
        {
            float affectorScale;

            // Ambient characters update while inside the coarse square, even when they are not
            // drawn.
            for (int i = 0; i < CharMgr.ambientList.total; i++)
            {
                CharMgr.ambientChar[CharMgr.ambientList.list[i]].update.Update(frameTime, realTime);
            }

            for (int i = 0; i < CharMgr.activeChars.total; i++)
            {
                // Reset for each character, so one character's boost or slowdown never carries
                // over to the next.
                affectorScale = frameTime;
                Character cha = CharMgr.character[CharMgr.activeChars.list[i]];
                if (cha.exists)
                {
                    // During the boss splash a boss advances at least half real time, or full real
                    // time while warping. Example: frameTime 0.1 and realTime 1 gives 0.5.
                    if (GameSessionMgr.gameSession.bossSplash.active && cha.boss)
                    {
                        // the boss charm effect
                        if (affectorScale < realTime / 2f)
                        {
                            affectorScale = realTime / 2f;
                        }
                        if (cha.warp.active)
                        {
                            if (affectorScale < realTime)
                            {
                                affectorScale = realTime;
                            }
                        }
                    }

                    // Circle effects multiply whatever scale came before. Example: a boost of 0.5
                    // inside a stop circle becomes 0.01.
                    int refract = particleAffectingCircles.CheckWithin(cha);
                    if (refract > -1)
                    {
                        switch (refract)
                        {
                            case ParticleAffectingCircle.EFFECT_SLOW:
                                affectorScale *= 0.2f;       //void has lesser effect of slowing down time
                                break;
                            case ParticleAffectingCircle.EFFECT_STOP:
                                affectorScale *= 0.02f;         //void core nearly freezes the game for the character
                                break;
                        }
                    }

                    cha.update.Update(affectorScale, realTime);
                }
            }
        }
        /// <summary>
        /// Swaps in the saved character set. A second push without a pop only warns and still
        /// flips.
        /// </summary>
        public static void PushCharacterState()
        {
            if(hasSavedCharState)
            {
                GameConsole.WriteLine("Warning: Pushed character state twice without a pop!");
            }
            FlipCharacterState();
            hasSavedCharState = true;
        }

        /// <summary>
        /// Swaps the sets back only when a push is outstanding; otherwise it only warns.
        /// </summary>
        public static void PopCharacterState()
        {
            if (hasSavedCharState)
            {
                FlipCharacterState();
                hasSavedCharState = false;
            }
            else
            {
                GameConsole.WriteLine("Warning: Popped character state without a push!");
            }
        }

        /// <summary>
        /// Exchanges the two arrays, then swaps slots 0..6 back so player characters stay the live
        /// objects across both sets.
        /// </summary>
        private static void FlipCharacterState()
        {
            Character[] temp = CharMgr.character;
            CharMgr.character = CharMgr.savedCharacters;
            CharMgr.savedCharacters = temp;

            for (int i = 0; i < CharMgr.PLAYER_RESERVED_COUNT; i++)
            {
                Character tempPlayer = character[i];
                character[i] = savedCharacters[i];
                savedCharacters[i] = tempPlayer;
            }
            // Emptied so Update touches no indices from the other set before UpdateLists runs
            // again.
            activeChars.total = 0;
        }

        /// <summary>
        /// Start of the two-slot window used by UpdateLists for infrequent monster network updates;
        /// it stays within 7..319 once UpdateLists advances it.
        /// </summary>
        static int roundRobinNetworkUpdate = 0;
    }
}
