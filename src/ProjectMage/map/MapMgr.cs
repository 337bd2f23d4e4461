/*
 * Loads a map file and turns its segments into game state: characters from the level layer, spawn
 * points and rot wood from the background and foreground layers, and per-segment text scripts that
 * change each character. ReadMap sets the order: reset per-map state, read the file, build
 * entities, then process triggers and arenas once characters exist. ProcessRest and
 * ProcessSwitchToMission rebuild characters on the host; on other peers they only reset harvested
 * pickups. The segment indices kept in ambientMapIdx during a load decide which segments a later
 * repopulation skips. Update advances every owned subsystem once per frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bestiary.monsters;
using ProjectMage.map.ambient;
using ProjectMage.map.arena;
using ProjectMage.map.entities;
using ProjectMage.map.glows;
using ProjectMage.map.pickups;
using ProjectMage.map.smash;
using ProjectMage.map.triggers;
using SalmonMaps.map;
using SalmonMaps.map.glows;
using LootHero.loot;
using Common;
using ProjectMage.character;
using ProjectMage.gamestate;
using ProjectMage.hud;
using ProjectMage.player;
using ProjectMage.texturesheet;
using SalmonMaps.director;
using Cartographer.TextureSheet;
using Cartographer.TextureSheet.subflags;
using Chronicler.missions;

namespace ProjectMage.map
{
    public class MapMgr
    {

        /// <summary>
        /// A spawn marker's location, snapped to the ground, plus the strFlag text of the marker
        /// segment.
        /// </summary>
        public struct SpecialSpawn
        {
            public Vector2 loc;
            public string flag;
            public SpecialSpawn(Vector2 loc, string flag)
            {
                this.loc = loc;
                this.flag = flag;
            }
        }

        public MapEntityMgr entityMgr;

        public Map           map;
        public string        path;
        public GlowMgr       glowMgr; 

        public MapTriggers   triggers;
        public MapArenas     arenas;
        public PortalGlowMgr portalGlowMgr;
        public MapPickups    pickups;
        public MapAmbient    ambient;
        public SmashMgr      smashMgr;
        public MapRegions    regions;

        /// <summary>
        /// These five spawn lists are built fresh on each entity pass, so they are empty when the
        /// map has no matching markers.
        /// </summary>
        public List<Vector2>      playerSpawn;
        public List<Vector2>      arenaSpawn;
        public List<Vector2>      introSpawn;
        public List<SpecialSpawn> invaderSpawn;
        public List<SpecialSpawn> allySpawn;

        /// <summary>
        /// Indices into the level layer's segments that became ambient growing-plant characters. It
        /// is cleared in ReadMap and checked by RepopulateCharacters so these segments are not
        /// added again as regular characters.
        /// </summary>
        public List<int> ambientMapIdx;

        public static List<Texture2D> mapBack = new List<Texture2D>();

        public const int MAX_MAP_FLAGS = 256;

        /// <summary>
        /// Layer indices into map.layer: LAYER_LEVEL holds the character placements, and the
        /// background and foreground layers are scanned for map-flag markers.
        /// </summary>
        private const int LAYER_FOREGROUND = 5;
        private const int LAYER_BACKGROUND = 15;
        public const int LAYER_LEVEL      = 19;

        /// <summary>
        /// A sub-flag definition with this index type keeps its values as strings in itemList,
        /// which the spawn-marker switch reads.
        /// </summary>
        private const int SUBFLAG_INDEX_STRING = 4;

        /// <summary>
        /// Type codes compared with MonsterDef.type.
        /// </summary>
        private const int MONSTER_TYPE_BOX               = 1;
        private const int MONSTER_TYPE_POINT_OF_INTEREST = 2;
        private const int MONSTER_TYPE_SWITCH            = 3;
        private const int MONSTER_TYPE_PLACED_ITEM       = 4;
        private const int MONSTER_TYPE_PICKUP            = 5;
        private const int MONSTER_TYPE_AMBIENT           = 6;
        private const int MONSTER_TYPE_SERVANT           = 7;

        /// <summary>
        /// Values looked for in MonsterDef.flags. Several share a number, so a value's meaning
        /// depends on the monster type tested with it: on a switch 1 is flip and 2 is no-restore,
        /// on a pickup 1 and 2 are the unlock rules.
        /// </summary>
        private const int MONSTER_FLAG_HANDHELD                  = 1;
        private const int MONSTER_FLAG_FLIP                      = 1;
        private const int MONSTER_FLAG_SKIP_PICKUP_IF_UNLOCKED   = 1;
        private const int MONSTER_FLAG_ALWAYS_DELETE_IF_UNLOCKED = 2;
        private const int MONSTER_FLAG_NO_RESTORE                = 2;
        private const int MONSTER_FLAG_GROWING_PLANTS            = 9;

        /// <summary>
        /// Every subsystem that takes the map gets this one Map instance. The class never reassigns
        /// it, and ReadMap reloads it in place, so those references stay valid across loads.
        /// </summary>
        public MapMgr(ContentManager Content)
        {
            ambientMapIdx = new List<int>();
            map     = new Map();
            glowMgr = new GlowMgr(Content);

            pickups       = new MapPickups();
            ambient       = new MapAmbient(map);
            entityMgr = new MapEntityMgr(map);
            portalGlowMgr = new PortalGlowMgr(map);
            triggers      = new MapTriggers(map);
            arenas        = new MapArenas(map);
            smashMgr      = new SmashMgr();
            regions       = new MapRegions();
        }

        /// <summary>
        /// With newMap false the live pickups are kept, because ProcessEntities zeroes totalPickups
        /// only for a new map.
        /// </summary>
        public void ReadMap(string mapPath, bool newMap = true)
        {
            ambientMapIdx.Clear();
            // Per-map state is reset before the read so nothing from the previous map carries into
            // the new entity pass.
            smashMgr.Reset();
            entityMgr.grapples.Reset();
GameConsole.WriteLine("ReadMap " + mapPath);
            path = mapPath;

            map.Read(mapPath);

            // Entities are built before triggers and arenas are processed, so those steps see this
            // map's characters and flags.
            ProcessEntities(newMap);

            triggers.Process();
            arenas.Process(regions, true);
        }

/// <summary>
/// Returns harvested pickup characters to their "material" animation, but only those in the
/// "consumed" animation that are more than 3000 units from the main player. For example, a consumed
/// pickup 3200 units away is reset, while one 2500 units away stays consumed.
/// </summary>
public void ResetHarvests()
{
	Vector2 playerLoc = ProjectMage.player.PlayerMgr.GetMainPlayer().GetCharacter().loc;

	for (int i = 0; i < CharMgr.character.Length; i++)
	{
		if (CharMgr.character[i].exists)
		{
			if (Bestiary.monsters.MonsterCatalog.monsterDef[CharMgr.character[i].monsterIdx].type == MONSTER_TYPE_PICKUP)
			{
				if (CharMgr.character[i].anim.animName == "consumed")
				{
					if (Vector2.Distance(playerLoc, CharMgr.character[i].loc) > 3000)
					{
						CharMgr.character[i].anim.SetAnim("material", false, true);
					}
				}
			}
		}
	}
}

/// <summary>
/// The host rebuilds characters, and RepopulateCharacters resets harvests itself. Other peers only
/// reset harvests locally.
/// </summary>
public void ProcessRest()
{
	if (NetworkMgr.Instance.IsHost())
	{
		RepopulateCharacters();
	}
	else
	{
		ResetHarvests();
	}
}

/// <summary>
/// Walks the level segments again and restores each non-ambient segment's character, reusing the
/// existing one or creating it again. A newly created character for which GetVis returns true is
/// not placed; its segment index goes into the reserve list and the character is hidden. Every
/// other character gets the same setup as in ProcessEntities, and the pass ends by raising a
/// repopulate character-sync event.
/// </summary>
private void RepopulateCharacters()
{
	CharMgr.ClearReserve();

	ResetHarvests();

	Layer level = map.layer[LAYER_LEVEL];
	for (int i = 0; i < level.seg.Length; i++)
	{
		Seg seg = level.seg[i];

		if (!ambientMapIdx.Contains(i))
		{
			bool isNew = false;
			// intFlag is turned into 1 - intFlag here in the same way as in ProcessEntities.
			int characterIdx = CharMgr.GetMapCharIdxOrAddCharacter(i, seg.loc, 1 - seg.intFlag, seg.texture, ref isNew);

			if (characterIdx > -1)
			{
				Character c = CharMgr.character[characterIdx];

				if (isNew)
				{
					// Only a new character needs its segment index; a reused one keeps the index
					// it already has.
					c.mapIdx = i;
				}

				if (isNew && CharMgr.GetVis(c, true))
				{
					CharMgr.AddToReserveMapCharList(i);
					c.exists = false;
				}
				else
				{
					MonsterDef monsterDef = MonsterCatalog.monsterDef[c.monsterIdx];
					if (monsterDef.gameMonster.maskIdx > -1)
					{
						// Characters with a mask index are reset to the "closed" animation on
						// every repopulation.
						c.anim.SetAnim("closed", true, true);
					}

					if (!monsterDef.gameMonster.hover)
					{
						c.loc.Y = CharCols.GetMinY(c.loc);
					}

					if (seg.strFlag != null)
					{
						if (c.drops != null)
						{
							// Drops are cleared before the script runs again, because the "drop"
							// command appends; without this, an existing character would collect
							// duplicate drop entries on each rest.
							c.drops.Clear();
						}

						ProcessCharacterMapScript(c, monsterDef, seg, GameSessionMgr.gameSession.activeMission);
					}
				}
			}
		}
	}

	NetworkEvents.OnCharacterSync(NetworkEvents.CharacterSyncReason.Repopulate, null);
}

public void ProcessSwitchToMission()
{
	// The haze charge is reset on every peer before the host-only rebuild.
	GameSessionMgr.gameSession.hazeburntMgr.hazeCharge = 0;

	if (NetworkMgr.Instance.IsHost())
	{
		// The host removes mages and hazeburnt before rebuilding characters. After that, every
		// peer reprocesses triggers and arenas.
		GameSessionMgr.gameSession.mageMgr.RemoveMagesAndHazeburnt();        
		RepopulateCharacters();
	}
	else
	{
		ResetHarvests();
	}

	triggers.Process();
	arenas.Process(regions, false);
}

        private static void PrintOutCharacterList()
        {
            int inUse = 0;
            for (int i = 0; i < CharMgr.character.Length; i++)
            {
                if (CharMgr.character[i].exists)
                {
                    Character c = CharMgr.character[i];
                    inUse++;

                    Console.WriteLine(MonsterCatalog.monsterDef[c.monsterIdx].name + " mapIdx: " + c.mapIdx + " loc: " + c.loc.ToString());
                }
            }
            Console.WriteLine("Total chars: " + inUse);
        }

        /// <summary>
        /// Clears characters and ambient characters, then builds one character per level segment
        /// and runs its script. After that, the host activates switch sequences, spawn markers are
        /// gathered from the background and foreground layers, mages are processed, and characters
        /// are preloaded. Players always survive the clear, and mages survive it only when
        /// skipMageReset is set.
        /// </summary>
        private void ProcessEntities(bool newMap)
        {
			if (newMap)
			{
				// Re-reading a map with newMap false leaves the existing pickups in place.
				pickups.totalPickups = 0;
			}

			entityMgr.rotWoodCount = 0;

			arenas.active = -1;

			CharMgr.ClearReserve();

			for (int i = 0; i < CharMgr.character.Length; i++)
			{
				if (CharMgr.character[i].exists)
				{
					if (CharMgr.character[i].playerIdx > -1)
					{
						// Player characters are kept, and only their drawn-this-frame flag is
						// reset.
						CharMgr.character[i].draw.drawnOnFrame = false;
					}
					else if (CharMgr.character[i].mageIdx > -1 && GameSessionMgr.gameSession.skipMageReset)
					{
						// Keep mages
					}
					else
					{
						CharMgr.character[i].exists = false;
					}
				}

				// iteration is zeroed for every slot, including slots that are no longer in use.
				CharMgr.character[i].iteration = 0;
			}

			for (int i = 0; i < CharMgr.ambientChar.Length; i++)
			{
				if (CharMgr.ambientChar[i].exists)
				{
					CharMgr.ambientChar[i].exists = false;
				}
			}

			Layer level = map.layer[LAYER_LEVEL];
            for (int i = 0; i < level.seg.Length; i++)
            {
                Seg seg = level.seg[i];

                // When the texture matches no monster (-1), the segment still goes to AddCharacter
                // below, and a -1 result from that call is skipped.
                int monsterIdx = MonsterCatalog.GetMonsterIdx(seg.texture);
                bool done = false;
                if (monsterIdx > -1)
                {
                    MonsterDef monsterDef = MonsterCatalog.monsterDef[monsterIdx];
                    if (monsterDef.type == MONSTER_TYPE_AMBIENT && monsterDef.flags.Contains(MONSTER_FLAG_GROWING_PLANTS))
                    {
                        // The index is recorded before AddAmbientCharacter runs, so the segment is
                        // left out of repopulation even if no ambient slot is free.
                        ambientMapIdx.Add(i);

                        done = true;

                        int characterIdx = CharMgr.AddAmbientCharacter(seg.loc, 1 - seg.intFlag, seg.texture);

                        if (characterIdx > -1 && seg.strFlag != null)
                        {
                            Character c = CharMgr.ambientChar[characterIdx];

                            ProcessCharacterMapScript(c, monsterDef, seg, GameSessionMgr.gameSession.activeMission);
                        }
                    }
                }

                if (!done)
                {
                    int characterIdx = CharMgr.AddCharacter(seg.loc, 1 - seg.intFlag, seg.texture);

                    if (characterIdx > -1)
                    {
                        Character c = CharMgr.character[characterIdx];
                        c.mapIdx = i;

                        MonsterDef monsterDef = MonsterCatalog.monsterDef[c.monsterIdx];

                        if (!monsterDef.gameMonster.hover)
                        {
                            // Handheld placed items keep their authored Y position. Other
                            // non-hovering characters are dropped to the nearest floor below them.
                            if (monsterDef.type == MONSTER_TYPE_PLACED_ITEM && monsterDef.flags.Contains(MONSTER_FLAG_HANDHELD))
                            {
                                // Skip setting the y coord for held items
                            }
                            else
                            {
                                c.loc.Y = CharCols.GetMinY(c.loc);
                            }
                        }

                        if (seg.strFlag != null)
                        {
                            ProcessCharacterMapScript(c, monsterDef, seg, GameSessionMgr.gameSession.activeMission);
                        }
                    }
                }
            }
            // This runs after every script on the map has run, because a "flag" script line may
            // have just set a switch to "activated".
            if (NetworkMgr.Instance.IsHost())
            {
                ActivateSequences();
            }
            GameSessionMgr.gameSession.bossCandles.UpdateCharacterData();
          
			arenaSpawn   = new List<Vector2>();
			playerSpawn  = new List<Vector2>();
			allySpawn    = new List<SpecialSpawn>();
			invaderSpawn = new List<SpecialSpawn>();
			introSpawn   = new List<Vector2>();
			// Pass 0 reads the background layer and pass 1 the foreground layer; RotWood is given
			// the layer it came from.
			for (int i = 0; i < 2; i++)
			{
				Layer tri = map.layer[i == 0 ? LAYER_BACKGROUND : LAYER_FOREGROUND];

				for (int j = 0; j < tri.seg.Length; j++)
				{
					Seg            seg  = tri.seg[j];
					XSprite        tSeg = Textures.tex[seg.textureIdx].cell[seg.idx];

					if (tSeg.subFlags == null)
					{
						continue;
					}

					foreach (XSpriteSubFlag subFlag in tSeg.subFlags)
					{
						SubFlagDef flagDef = SubFlagDefCatalog.flagDefs[subFlag.flagDefIdx];

						// A marker's name is the first string of the item its index0 selects. Each
						// spawn uses the segment's X and the ground height found below that point.
						if (flagDef.name == "Map Flag" && flagDef.indexType0 == SUBFLAG_INDEX_STRING)
						{
							switch (flagDef.itemList[subFlag.index0][0])
							{
							case "ArenaSpawn":
								arenaSpawn.Add(new Vector2(seg.loc.X, CharCols.GetGround(seg.loc)));
								break;
							case "PlayerSpawn":
								playerSpawn.Add(new Vector2(seg.loc.X, CharCols.GetGround(seg.loc)));
								break;
							case "IntroSpawn":
								introSpawn.Add(new Vector2(seg.loc.X, CharCols.GetGround(seg.loc)));
								break;
							case "InvaderSpawn":
								invaderSpawn.Add(new SpecialSpawn(new Vector2(seg.loc.X, CharCols.GetGround(seg.loc)), seg.strFlag));
								break;
							case "AllySpawn":
								allySpawn.Add(new SpecialSpawn(new Vector2(seg.loc.X, CharCols.GetGround(seg.loc)), seg.strFlag));
								break;
							case "RotWood":
								entityMgr.AddRotWood(seg, i == 0 ? LAYER_BACKGROUND : LAYER_FOREGROUND);
								break;
							}
						}
					}
				}
			}

			// Mages are processed only when they were cleared above. When skipMageReset kept them,
			// this step is skipped.
			if (!GameSessionMgr.gameSession.skipMageReset)
			{
				GameSessionMgr.gameSession.mageMgr.ProcessMap(map, GameSessionMgr.gameSession.hazeburntMgr);
			}

			CharMgr.PreloadCharacters();
        }

        /// <summary>
        /// For each existing switch without the flip flag whose animation is "activated", turns on
        /// every sequence named in its drop list. On switches, "drop" lines therefore name
        /// sequences.
        /// </summary>
        public void ActivateSequences()
        {
            for (int i = 0; i < CharMgr.character.Length; i++)
            {
                Character c = CharMgr.character[i];
                if (c.exists)
                {
                    MonsterDef monsterDef = MonsterCatalog.monsterDef[c.monsterIdx];

                    if (monsterDef.type == MONSTER_TYPE_SWITCH && !monsterDef.flags.Contains(MONSTER_FLAG_FLIP) && c.anim.animName == "activated")
                    {

                        if (c.drops != null)
                        {
                            foreach (string drop in c.drops)
                            {
                                map.sequenceMgr.SetToOn(drop);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs a segment's script against a character. strFlag is split into lines with any
        /// trailing carriage return removed, then each line is split on spaces into a keyword and
        /// one argument. Lines with fewer than two tokens and unknown keywords are ignored, and
        /// extra tokens are dropped. forceExists blocks removal, forceActivated treats flags as
        /// held, and forceDeactivated stops activation. seg.strFlag must be non-null, and every
        /// caller here checks this.
        /// </summary>
        public void ProcessCharacterMapScript(Character c, MonsterDef monsterDef, Seg seg, int activeMission, bool forceExists = false, bool forceActivated = false, bool forceDeactivated = false)
        {
            string[] cmdLine = seg.strFlag.Split('\n');
            for (int i = 0; i < cmdLine.Length; i++)
            {
                if (cmdLine[i].EndsWith("\r"))
                {
                    cmdLine[i] = cmdLine[i].Substring(0, cmdLine[i].Length - 1);
                }

                string[] cmd = cmdLine[i].Split(' ');
                if (cmd.Length <= 1)
                    continue;

                switch (cmd[0])
                {
                case "uptier":
                    {
                        // TryParse writes c.upTier even when it fails, setting it to 0, but HP is
                        // recomputed only when it succeeds. For example, "uptier 2" sets tier 2
                        // and refills HP to the new maximum.
                        if (Int32.TryParse(cmd[1], out c.upTier))
                        {
                            c.hp = monsterDef.gameMonster.GetMaxHP(c);
                        }
                    }
                    break;
                // Pairs this character with each other existing servant character that has the
                // same flag, storing the IDs both ways. If several match, the last one found is
                // kept. Both are set to "activated" when the flag is held or forced, unless
                // deactivation is forced.
                case "zip":
                    c.flag = cmd[1];
                    for (int j = 0; j < CharMgr.character.Length; j++)
                    {
                        if (CharMgr.character[j].exists)
                        {
                            Character testC = CharMgr.character[j];
                            if (MonsterCatalog.monsterDef[testC.monsterIdx].type == MONSTER_TYPE_SERVANT)
                            {
                                if (testC.flag == c.flag)
                                {
                                    if (testC.ID != c.ID)
                                    {
                                        testC.zipPairIdx = c.ID;
                                        c.zipPairIdx     = testC.ID;

                                        if (ProjectMage.player.PlayerMgr.HasFlag(c.flag) | forceActivated)
                                        {
                                            if (!forceDeactivated)
                                            {
                                                c.anim.SetAnim("activated", false, true);
                                                testC.anim.SetAnim("activated", false, true);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    break;
                // A boss whose flag is already held is removed. When its monster has maskArms,
                // every existing boss character with a mask index is removed as well, which covers
                // only characters already created at this point.
                case "boss":
                    c.boss = true;

                    c.flag = cmd[1];
                    if (ProjectMage.player.PlayerMgr.HasFlag(c.flag) && !forceExists)
                    {
                        c.exists = false;

                        if (monsterDef.gameMonster.maskArms)
                        {
                            for (int j = 0; j < CharMgr.character.Length; j++)
                            {
                                if (CharMgr.character[j].exists)
                                {
                                    if (CharMgr.character[j].boss)
                                    {
                                        if (MonsterCatalog.monsterDef[CharMgr.character[j].monsterIdx].gameMonster.maskIdx > -1)
                                        {
                                            CharMgr.character[j].exists = false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    break;
                case "candelabra":
                    c.flag = cmd[1];
                    break;
                // With no active mission, the character is removed at once unless forced. For
                // example, "missionshow X" while mission Y is active marks it for removal, and
                // while X is active it is left alone.
                case "missionshow":
                    if (activeMission > -1 || forceExists)
                    {
                        if (!forceExists)
                        {
                            if (MissionCatalog.mission[activeMission].name != cmd[1])
                            {
                                c.removeIfNotVis = true;
                            }
                        }
                    }
                    else
                    {
                        c.exists = false;
                    }
                    break;
                case "missionhide":
                    // This is the reverse of missionshow: the character is marked for removal only
                    // while the named mission is active.
                    if (activeMission > -1 && !forceExists)
                    {
                        if (MissionCatalog.mission[activeMission].name == cmd[1])
                        {
                            c.removeIfNotVis = true;
                        }
                    }
                    break;
                // The character is marked for removal while the player lacks the flag.
                case "enabledflag":
                    if (!ProjectMage.player.PlayerMgr.HasFlag(cmd[1]) && !forceExists)
                    {
                        c.removeIfNotVis = true;
                    }
                    break;
                case "disabledflag":
                    {
                        // An argument joined with '&' marks the character only when every listed
                        // flag is held. For example, "disabledflag a&b" with only a held leaves it
                        // in place. A plain argument marks it when that one flag is held.
                        if (cmd[1].Contains("&") && !forceExists)
                        {
                            string[] flags = cmd[1].Split('&');

                            bool removeIt = true;

                            for (int j = 0; j < flags.Length; j++)
                            {
                                if (!ProjectMage.player.PlayerMgr.HasFlag(flags[j]))
                                {
                                    removeIt = false;
                                    break;
                                }
                            }

                            if (removeIt)
                            {
                                c.removeIfNotVis = true;
                            }
                        }
                        else if (ProjectMage.player.PlayerMgr.HasFlag(cmd[1]) && !forceExists)
                        {
                            c.removeIfNotVis = true;
                        }
                    }
                    break;
                case "flag":
                    c.flag = cmd[1];

                    // For a pickup with either unlock rule, if the flag unlocks a mission and the
                    // player holds that mission's "@misn_" flag (or activation is forced), the
                    // pickup's flag is cleared.
                    if (monsterDef.type == MONSTER_TYPE_PICKUP)
                    {
                        if (monsterDef.flags.Contains(MONSTER_FLAG_SKIP_PICKUP_IF_UNLOCKED) || monsterDef.flags.Contains(MONSTER_FLAG_ALWAYS_DELETE_IF_UNLOCKED))
                        {
                            int missionIdx = MissionCatalog.GetMissionIdxUnlockedByFlag(c.flag);
                            if (missionIdx > -1)
                            {
                                Mission m = MissionCatalog.mission[missionIdx];
                                if (ProjectMage.player.PlayerMgr.HasFlag("@misn_" + m.name) || forceActivated)
                                {
                                    if (!forceDeactivated)
                                    {
                                        c.flag = null;
                                    }
                                }
                            }
                        }
                    }
                    else if (monsterDef.type == MONSTER_TYPE_POINT_OF_INTEREST)
                    {
                        if (ProjectMage.player.PlayerMgr.HasFlag(c.flag) || forceActivated)
                        {
                            if (!forceDeactivated)
                            {
                                c.anim.SetAnim("empty", false, true);
                            }
                        }
                    }
                    else
                    {
                        // Within this nested switch, continue moves on to the next script line, so
                        // unheld flags and forced deactivation skip the per-type effects.
                        if (!(ProjectMage.player.PlayerMgr.HasFlag(c.flag) | forceActivated))
                        {
                            continue;
                        }

                        if (forceDeactivated)
                        {
                            continue;
                        }

                        switch (monsterDef.type)
                        {
                        case MONSTER_TYPE_PLACED_ITEM:
                        case MONSTER_TYPE_PICKUP:
                            break;
                        case MONSTER_TYPE_BOX:
                            // A box whose flag is held is removed, and a switch is shown as
                            // activated unless it has the no-restore flag.
                            c.exists = false;
                            break;
                        case MONSTER_TYPE_SWITCH:
                            if (!monsterDef.flags.Contains(MONSTER_FLAG_NO_RESTORE))
                            {
                                c.anim.SetAnim("activated", false, true);
                            }
                            break;
                        }
                    }
                    break;
                case "drop":
                    // The list is created on first use, and entries are appended without removing
                    // duplicates.
                    if (c.drops == null)
                    {
                        c.drops = new List<string>();
                    }
                    c.drops.Add(cmd[1]);
                    break;
                case "lock":
                    // A loot name is tried first, so "nokey" is used only when no loot of that
                    // name exists. An unknown name leaves lockIdx as it was.
                    int lootIdx = LootCatalog.GetLootIdxOrNegative(cmd[1]);
                    if (lootIdx > -1)
                    {
                        c.lockIdx = lootIdx;
                    }
                    else if (cmd[1] == "nokey")
                    {
                        c.lockIdx = 9999;
                    }
                    break;
                case "idle":
                    c.anim.SetAnim(cmd[1], true, true);
                    break;
                }
            }

            // Characters marked for removal are removed here only when worldWarpOutFrame is above
            // 1. Otherwise the mark stays on the character.
            if (c.removeIfNotVis)
            {
                if (ProjectMage.gamestate.GameSessionMgr.gameSession.worldWarpOutFrame > 1.0f)
                {
                    c.exists = false;
                }
            }

            if (monsterDef.type == MONSTER_TYPE_BOX)
            {
                // Box characters never keep haze on death, whatever the script set.
                if (c.death.hasHaze)
                {
                    c.death.hasHaze = false;
                }
            }
        }

        public void Update(float frameTime)
        {
            pickups.Update(frameTime);
            map.mapUpdate.Update(frameTime);
            arenas.Update(frameTime);
            glowMgr.Update(frameTime);
            portalGlowMgr.Update(frameTime);
            ambient.Update(frameTime);
            entityMgr.Update(frameTime);
            regions.Update(frameTime);
            ProjectMage.director.BlastMgr.Update(frameTime);
            // Water is updated on the foreground layer only.
            SalmonMaps.director.Water.Update(map.layer[LAYER_FOREGROUND], frameTime);
        }

        /// <summary>
        /// Maps the screen's top-left and bottom-right corners to world coordinates at the given
        /// depth, halves both, and returns (x, y, width, height) divided by the screen size. For
        /// example, with a 1280x720 screen and corners at (0,0) and (2560,1440), halving gives
        /// (0,0) and (1280,720), so the result is (0,0,1,1).
        /// </summary>
        public static Vector4 GetScreenRect(float depth)
        {
            Vector2 v0 = ScrollManager.GetRealLoc(new Vector2(), depth);
            Vector2 v1 = ScrollManager.GetRealLoc(ScrollManager.screenSize, depth);

            v0 /= 2;
            v1 /= 2;

            return new Vector4(v0.X / ScrollManager.screenSize.X, v0.Y / ScrollManager.screenSize.Y, (v1.X - v0.X) / ScrollManager.screenSize.X, (v1.Y - v0.Y) / ScrollManager.screenSize.Y);
        }

    }
}
