/*
 * Keeps every arena of one map, built by Process from tagged segments, and tracks the active one
 * by index, with -1 meaning none. When an arena is active, Update runs it and, once its boss list
 * becomes null, completes it by showing a message, setting boss flags, and creating mages on the
 * host. When no arena is active, Update looks for an arena holding a boss. The host activates it
 * once a player who may trigger it is inside, and MoveLocalCoopPlayerIntoArena and GoToArena then
 * bring the other local players in. In some cases local players are pushed out to the arena's edge
 * instead. The lookup methods map characters or points to arena indices.
 */
using Common;
using ProjectMage.gamestate;
using ProjectMage.player;
using SalmonMaps.map;
using System;
using System.Collections.Generic;

namespace ProjectMage.map.arena
{
    public class MapArenas
    {
        /// <summary>
        /// An index into arena, or -1 for none. Several methods index arena through
        /// GameSessionMgr.gameSession.mapMgr.arenas.active, so they expect this instance to be that
        /// one.
        /// </summary>
        public int active;
        /// <summary>
        /// The arena that last pushed local players out. arenaBlockFrame counts down from 10, after
        /// which this goes back to -1, and ActivateArena also clears it.
        /// </summary>
        public int arenaBlockIdx;
        public float arenaBlockFrame;
        public Map map;
        public List<MapArena> arena;

        public MapArenas(Map map)
        {
            this.map = map;
            arena = new List<MapArena>();
            active = -1;
            arenaBlockIdx = -1;
        }

        /// <summary>
        /// Linear scan of the active arena's boss list for character.ID. It is false when no arena
        /// is active or that arena has no list.
        /// </summary>
        public bool IsActiveBoss(ProjectMage.character.Character character)
        {
            if (active > -1)
            {
                var a = arena[GameSessionMgr.gameSession.mapMgr.arenas.active];
                if (a.boss != null)
                {
                    foreach (int charID in a.boss)
                    {
                        if (charID == character.ID)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public bool ArePlayersInActiveArena()
        {
            return (active > -1 && arena[GameSessionMgr.gameSession.mapMgr.arenas.active].playersInActiveArena);
        }

        /// <summary>
        /// The first arena whose rect contains the character wins. Its boss list is created if
        /// null, and the ID is appended without a duplicate check, so two calls add it twice.
        /// </summary>
        public int GetAddCharToArenaIdx(character.Character c)
        {
            for (int i = 0; i < arena.Count; i++)
            {
                if (arena[i].IsInRect(c.loc))
                {
                    if (arena[i].boss == null)
                    {
                        arena[i].boss = new List<int>();
                    }
                    arena[i].boss.Add(c.ID);
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Only arenas with a non-null boss list match, even if that list is empty.
        /// </summary>
        public int GetArenaCharIsInIdx(character.Character c)
        {
            for (int i = 0; i < arena.Count; i++)
            {
                var a = arena[i];
                if (a.boss != null && a.IsInRect(c.loc))
                {
                    return i;
                }
            }
            return -1;
        }

        public int GetInArenaBounds(Vector2 loc)
        {
            for (int i = 0; i < arena.Count; i++)
            {
                var a = arena[i];
                if (a.IsInRect(loc))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Finds the arena by list membership, not by position, so it works wherever the character
        /// currently stands.
        /// </summary>
        public int GetArenaIdx(character.Character c)
        {
            for (int i = 0; i < arena.Count; i++)
            {
                var a = arena[i];
                if (a.boss != null)
                {
                    for (int j = 0; j < a.boss.Count; j++)
                    {
                        if (a.boss[j] == c.ID)
                        {
                            return i;
                        }
                    }
                }
            }
            return -1;
        }

        public void Update(float frameTime)
        {
            if (arenaBlockIdx > -1)
            {
                arenaBlockFrame -= frameTime;
                if (arenaBlockFrame <= 0)
                {
                    arenaBlockIdx = -1;
                }
            }
            if (active > -1)
            {
                // An out-of-range index, for example after Process rebuilt a shorter list, is
                // dropped without updating anything.
                if (active >= arena.Count)
                {
                    active = -1;
                    return;
                }
                arena[active].Update(frameTime);
                // A null boss list after the arena's Update means no boss remains, so the arena is
                // finished here and active is reset.
                if (active > -1 && arena[active].boss == null)
                {
                    bool complete = false;
                    if (arena[active].canVanquish)
                    {
                        GameSessionMgr.gameSession.bigGameMessage.Add(6, -1);
                        complete = true;
                    }
                    if (NetworkMgr.Instance.IsHost())
                    {
                        for (int k = 0; k < arena[active].bossFlags.Count; k++)
                        {
                            PlayerMgr.SetPlayersFlags(arena[active].bossFlags[k], 0, false);
                        }
                        if (complete && GameSessionMgr.gameSession.activeMission > -1)
                        {
                            GameSessionMgr.gameSession.mageMgr.CreateMages(Chronicler.missions.MissionCatalog.mission[GameSessionMgr.gameSession.activeMission], true);
                        }
                    }
                    active = -1;
                    return;
                }
            }
            else
            {
                bool mageBossMission = false;
                // Whether the mission is a mage boss mission changes whether players are pushed
                // out below.
                if (GameSessionMgr.gameSession.activeMission > -1 && Chronicler.missions.MissionCatalog.mission[GameSessionMgr.gameSession.activeMission].GetMissionType() == 0)
                {
                    mageBossMission = true;
                }
                bool isHost = NetworkMgr.Instance.IsHost();
                for (int i = 0; i < arena.Count; i++)
                {
                    if (arena[i].boss != null)
                    {
                        bool activatedArena = false;
                        bool hasMage = false;
                        character.Character activatingCharacter = null;
                        // Only the first listed boss that exists and stands inside rect is
                        // considered. The loop stops there whether or not that boss is a mage.
                        for (int j = 0; j < arena[i].boss.Count; j++)
                        {
                            activatingCharacter = ProjectMage.character.CharMgr.character[arena[i].boss[j]];
                            if (activatingCharacter.exists && activatingCharacter.boss && arena[i].IsInRect(activatingCharacter.loc))
                            {
                                activatedArena = true;
                                if (activatingCharacter.IsMage())
                                {
                                    hasMage = true;
                                    break;
                                }
                                break;
                            }
                        }
                        if (activatedArena)
                        {
                            bool blockPlayerMovement = false;
                            // When this is true, the arena is not activated. Nearby local players
                            // are pushed out instead.
                            if (!mageBossMission && !hasMage && !IntroManager.active)
                            {
                                blockPlayerMovement = true;
                            }
                            if (isHost && !blockPlayerMovement)
                            {
                                // Only the host activates. The first active player in the current
                                // area, or any active player during the intro, whose faction can
                                // trigger and whose character is inside, starts the arena. Only
                                // one arena can start per frame because of the return.
                                for (int j = 0; j < PlayerMgr.player.Length; j++)
                                {
                                    Player p = PlayerMgr.player[j];
                                    if (p.active)
                                    {
                                        if (p.currentArea == GameSessionMgr.gameSession.currentArea || IntroManager.active)
                                        {
                                            if (p.faction.CanTriggerArena())
                                            {
                                                character.Character c = ProjectMage.character.CharMgr.character[PlayerMgr.player[j].charIdx];
                                                if (c.exists && arena[i].IsInRect(c.loc))
                                                {
                                                    MoveLocalCoopPlayerIntoArena(j, c);
                                                    ActivateArena(i);
                                                    NetworkEvents.OnGoToArena(c.loc, i, activatingCharacter);
                                                    return;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // Each local player inside is snapped to the nearer side edge.
                            // Example: rect X 1000 with width 800 has its centre at 1400, so a
                            // player at 1300 goes to 1000.
                            if (blockPlayerMovement)
                            {
                                for (int j = 0; j < PlayerMgr.player.Length; j++)
                                {
                                    Player p = PlayerMgr.player[j];
                                    if (p.active && p.isLocal)
                                    {
                                        character.Character c = ProjectMage.character.CharMgr.character[PlayerMgr.player[j].charIdx];
                                        if (arena[i].IsInRect(c.loc))
                                        {
                                            if (c.loc.X < arena[i].rect.Center.X)
                                            {
                                                c.loc.X = arena[i].rect.X;
                                            }
                                            else
                                            {
                                                c.loc.X = arena[i].rect.Right;
                                            }
                                            arenaBlockIdx = i;
                                            arenaBlockFrame = 10;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        // Moves other players into the arena (used for both host and local coop).
        public void MoveLocalCoopPlayerIntoArena(int activatingPlayerID, character.Character activatingCharacter)
        {
            // No player is moved when there is no activating character.
            if (activatingCharacter == null)
            {
                return;
            }
            // Move the other local players into the arena.
            for (int j = 0; j < PlayerMgr.player.Length; j++)
            {
                Player p = PlayerMgr.player[j];
                if (j != activatingPlayerID && p.active && p.isLocal)
                {
                    GoToArena(activatingCharacter.loc, p);
                }
            }
        }

        /// <summary>
        /// Only the upper bound of the index is checked. Block state is cleared before Activate
        /// runs so a leftover push-out timer does not outlive the activation.
        /// </summary>
        public bool ActivateArena(int arenaIdx)
        {
            if (arenaIdx < arena.Count)
            {
                arenaBlockIdx = -1;
                arenaBlockFrame = 0;
                active = arenaIdx;
                arena[arenaIdx].Activate();
                return true;
            }
            return false;
        }

        /// <summary>
        /// The character is placed at loc snapped to the ground. lastGroundedY is set to match, and
        /// both scrolls jump there so the camera does not pan across.
        /// </summary>
        public void GoToArena(Vector2 loc, Player player)
        {
            character.Character c = player.GetCharacter();
            c.loc = loc;
            c.loc.Y = ProjectMage.character.CharCols.GetGround(c.loc);
            c.update.lastGroundedY = c.loc.Y;
            player.camMgr.scroll = c.loc;
            ScrollManager.scroll = c.loc;
            // A non-zero state is reset to 0, and the landing animation plays only if the
            // character is not dying.
            if (c.state != 0)
            {
                c.state = 0;
                if (c.dyingFrame <= 0)
                {
                    c.anim.SetAnim("land", false, true);
                }
            }
            // In co-op, a dying player who is brought into the arena is revived: hazeburnt is
            // marked, a revive timer starts, the event is sent over the network, and XP is
            // recovered.
            if (c.dyingFrame > 0)
            {
                if (PlayerMgr.IsLocalOrRemoteCoopMode())
                {
                    player.stats.hazeburnt = true;
                    player.GetCharacter().reviveFrame = 2f;
                    NetworkEvents.OnPlayerRevived(player.ID, false);
                    player.stats.RecoverXP();
                }
            }
        }

        /// <summary>
        /// Rebuilds all arenas, and the regions unless clearRegions is false, by scanning two fixed
        /// layers. Arenas on the first layer scanned get lower indices.
        /// </summary>
        public void Process(MapRegions regions, bool clearRegions = true)
        {
            arena.Clear();
            if (clearRegions)
            {
                regions.Clear();
            }
            for (int layer = 0; layer < 2; layer++)
            {
                Layer l = null;
                if (layer == 0)
                {
                    l = map.layer[15];
                }
                else
                {
                    l = map.layer[5];
                }
                for (int i = 0; i < l.seg.Length; i++)
                {
                    Seg seg = l.seg[i];
                    Cartographer.TextureSheet.XSprite s = ProjectMage.texturesheet.Textures.tex[seg.textureIdx].cell[seg.idx];
                    if (s.subFlags != null)
                    {
                        foreach (Cartographer.TextureSheet.subflags.XSpriteSubFlag f in s.subFlags)
                        {
                            Cartographer.TextureSheet.subflags.SubFlagDef def = Cartographer.TextureSheet.subflags.SubFlagDefCatalog.flagDefs[f.flagDefIdx];
                            string str = def.name;
                            switch (str)
                            {
                                case "Map Trigger":
                                    if (def.indexType0 == Cartographer.TextureSheet.subflags.SubFlagDef.Types.DynamicString)
                                    {
                                        // For dynamic-string flags, the first string of the chosen
                                        // item names the trigger type or the region key.
                                        str = def.itemList[f.index0][0];
                                        if (str == "Arena")
                                        {
                                            AddArena(seg);
                                        }
                                    }
                                    break;
                                case "Map Area":
                                    if (def.indexType0 == Cartographer.TextureSheet.subflags.SubFlagDef.Types.DynamicString)
                                    {
                                        regions.AddRegion(seg, def.itemList[f.index0][0]);
                                    }
                                    break;

                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The rect comes from the segment's visible bounds offset by its location. Existing,
        /// boss-marked characters inside it that are not flagged removeIfNotVis become its bosses.
        /// An empty result is passed as null so HasBoss is false, and the ID equals the arena's
        /// index in the list.
        /// </summary>
        private void AddArena(Seg seg)
        {
            seg.UpdateVisRect();
            Rectangle rect = new Rectangle((int)(seg.loc.X + seg.visTL.X), (int)(seg.loc.Y + seg.visTL.Y), (int)(seg.visBR.X - seg.visTL.X), (int)(seg.visBR.Y - seg.visTL.Y));
            List<int> bosses = new List<int>();
            for (int i = 0; i < character.CharMgr.character.Length; i++)
            {
                character.Character c = character.CharMgr.character[i];
                if (c.exists && !c.removeIfNotVis && c.boss && rect.Contains(c.loc))
                {
                    bosses.Add(i);
                }
            }
            MapArena a = new MapArena(arena.Count, rect, bosses.Count > 0 ? bosses : null);
            arena.Add(a);
        }

        /// <summary>
        /// The lists are emptied but left non-null. An active arena then finishes on its next
        /// Update, while inactive ones can no longer be activated and still match
        /// GetArenaCharIsInIdx.
        /// </summary>
        public void ClearBosses()
        {
            for (int i = 0; i < arena.Count; i++)
            {
                var ar = arena[i];
                if (ar.boss != null)
                {
                    ar.boss.Clear();
                }
            }
        }
    }
}
