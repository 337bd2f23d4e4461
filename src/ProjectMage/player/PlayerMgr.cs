/*
 * Manages the fixed set of player slots and everything that depends on comparing them. Init builds
 * the slots and links each to the character with the same index, then feeds cached config to every
 * slot's input profile. Each frame, Update advances the session, game state and players, then,
 * while playing, spawns faction hint particles that point toward off-screen remote players and
 * keeps a shadow-hunt session's two characters tied together. The remaining helpers answer co-op
 * questions by comparing the main player with the partner slot (1 minus the main index). Most of
 * them require Init to have run and a valid main player index.
 */
using System;

using Common;

using ProjectMage.config;
using ProjectMage.particles;

using ProjectMage.character;
using ProjectMage.gamestate;
using ProjectMage.Networking;
using ProjectMage.player.menu;
using ProjectMage.player.menu.levels;
using NetworkingCommon;
using System.Collections.Generic;
using System.Linq;

namespace ProjectMage.player
{
    /// <summary>
    /// container for 7 Players. Handles creation, updating and drawing of Players and shared co-op state
    /// </summary>
    public class PlayerMgr
    {
        #region Fields
        /// <summary>
        /// Role codes are plain ints numbered 0 to 5 rather than an enum.
        /// </summary>
        public const int PLAYER_ROLE_HERO = 0;
        public const int PLAYER_ROLE_ALLY = 1;
        public const int PLAYER_ROLE_INVADER = 2;
        public const int PLAYER_ROLE_GUARDIAN = 3;
        public const int PLAYER_ROLE_CHAOS = 4;
        public const int PLAYER_ROLE_GLADIATOR = 5;


        /// <summary>
        /// Sets the length of both the player array and the playerPool scratch buffer.
        /// </summary>
        public const int MAX_PLAYERS = 7;
        /// <summary>
        /// Null until Init runs; GetMainPlayer and GraphicsReset both check for that before
        /// touching it.
        /// </summary>
        public static Player[] player;

        /// <summary>
        /// Shared random source for target picking and for every random offset, scale and speed in
        /// the hint particles.
        /// </summary>
        static Rand Rand = new Rand();
        /// <summary>
        /// Set only at the end of Init, so GraphicsReset does nothing before the players exist.
        /// </summary>
        static bool isInitialized = false;
        #endregion

        #region Methods
        /// <summary>
        /// Scratch list of candidate player indices for GetRandomActivePlayerCharacterTarg, reused
        /// on every call rather than allocated each time; MAX_PLAYERS entries are enough because
        /// each player adds at most one.
        /// </summary>
        static int[] playerPool;

        /// <summary>
        /// load global player data and create Players
        /// </summary>
        public static void Init()
        {
            // Global tables are filled before any Player is constructed.
            PlayerStats.PopulateXPToLevel();

            Bestiary.cosmetics.Cosmetics.Initialize();

            player = new Player[MAX_PLAYERS];

            for (int i = 0; i < player.Length; i++)
            {
                // Slot i, its charIdx and CharMgr.character[i] are linked one to one, so
                // CharMgr.character must already hold at least MAX_PLAYERS characters when Init
                // runs.
                player[i] = new Player(i);

                player[i].charIdx = i;
                CharMgr.character[i].playerIdx = i;
            }


            // Sized to MAX_PLAYERS so every player can be a candidate at once.
            playerPool = new int[MAX_PLAYERS];

            Bestiary.cosmetics.AncestryCatalog.CreateTextureList();



			//Read config here.
			if (ConfigMgr.cachedConfig != null)
				foreach (KeyValuePair<string, string> pair in ConfigMgr.cachedConfig)
					ReadConfigLine(pair.Key, pair.Value);


            // Set last, so a graphics reset arriving mid-Init still finds the flag false.
            isInitialized = true;
        }

        /// <summary>
        /// randomly chooses an active player to attack
        /// </summary>
        public static int GetRandomActivePlayerCharacterTarg(bool isBoss)
        {
            // Counts candidates written to the front of playerPool; stale entries past count are
            // never read.
            int count = 0;

            for (int i = 0; i < MAX_PLAYERS; i++)
            {
                // A candidate must be active, hostile to monsters for this boss setting, and not
                // already dying (dyingFrame above zero means dying).
                if (player[i].active && player[i].faction.GetIsHostileToMonsters(isBoss) && CharMgr.character[player[i].charIdx].dyingFrame <= 0)
                {
                    playerPool[count] = i;
                    count++;
                }
            }

            if (count > 0)
            {
                // rand indexes into the first count entries of playerPool. Example: if only
                // players 0 and 3 qualify, playerPool starts [0, 3], count is 2, and either slot
                // can be chosen.
                int rand = Rand.GetRandomInt(0, count);

                // Returns the character index of the chosen player, not the player index.
                return player[playerPool[rand]].charIdx;
            }
            else
            {
                // Callers get -1 when no player qualifies and must handle having no target.
                return -1;
            }
        }

		/// <summary>
		/// perform player specific settings by reading config lines
		/// </summary>
		public static void ReadConfigLine(string name, string val)
		{			
			// Every key is offered to every slot's input profile, so each profile picks out the
			// settings it knows; the player array must already be filled, which is why Init reads
			// the config after creating the players.
			for (int i = 0; i < player.Length; i++)
                player[i].inputProfile.ReadConfig(name, val);
		}

		internal static void WriteInputConfig(List<string> config)
		{
			// Each profile appends its own lines to the same list, in slot order.
			for (int i = 0; i < player.Length; i++)
			{
				player[i].inputProfile.WriteConfig(config);
			}
		}

        /// <summary>
        /// update all Players
        /// </summary>
        internal static void Update(float frameTime, float realTime)
		{
			// Session and game state advance before the players, so players see this frame's
			// state.
			GameSessionMgr.Update(frameTime);

            GameStateManager.Update(frameTime);
			
			for (int i = 0; i < player.Length; i++)
				player[i].Update(frameTime, realTime);

            // Hints and shadow-hunt syncing happen only while playing, never in menus.
            if (GameState.state == GameState.STATE_PLAYING)
            {
                CreateMultiplayerHints(frameTime);
            }
		}

        /// <summary>
        /// Fraction of the hint cycle, kept in [0, 1) by subtracting one each time it passes 1;
        /// CreateMultiplayerHints uses it to spawn hints only five times per cycle.
        /// </summary>
        static float frame;
        static void CreateMultiplayerHints(float frameTime)
        {
            // The shadow-hunt sync runs every playing frame, before the particle throttle and
            // before the null-character early exit.
            int umbraCharIdx = GameSessionMgr.gameSession.GetUmbraHuntCharIdx();
            if (umbraCharIdx > -1)
            {
                UpdateUmbraSession(umbraCharIdx);
            }


            float oldFrame = frame;
            frame += frameTime;
            if (frame > 1)
            {
                frame--;
            }


            Player mainPlayer = PlayerMgr.GetMainPlayer();
            PlayerFactions faction = mainPlayer.faction.GetFaction();
         
            Character targChar = mainPlayer.GetCharacter();

            if (targChar == null)
                return;


            // A hint is spawned only when frame*5 crosses an integer. Example: oldFrame 0.19 and
            // frame 0.21 give 0 and 1, so a hint spawns; 0.21 to 0.23 gives 1 and 1, so none. A
            // single very long frame still spawns only one.
            if ((int)(oldFrame * 5) != (int)(frame * 5))//evenly spaced particle creation, should halve max particle
            {
                //dynamic haze burnt particle
                if (mainPlayer.faction.GetFaction() == PlayerFactions.BlueHeart)
                {
                    // Nearest non-player hazeBurnt monster by Manhattan distance (|dx| + |dy|); -1
                    // means none found.
                    int hazeBurntCharIdx = -1;
                    float dist = 0;

                    for (int i = 0; i < CharMgr.activeChars.total; i++)
                    {
                        int charIdx = CharMgr.activeChars.list[i];
                        Character c = CharMgr.character[charIdx];

                        if (c.playerIdx < 0 && Bestiary.monsters.MonsterCatalog.monsterDef[c.monsterIdx].gameMonster.hazeBurnt)
                        {
                            float cDist = (c.loc.X > targChar.loc.X ? c.loc.X - targChar.loc.X : targChar.loc.X - c.loc.X) + (c.loc.Y > targChar.loc.Y ? c.loc.Y - targChar.loc.Y : targChar.loc.Y - c.loc.Y);

                            // The first match is always taken, then replaced by any strictly
                            // closer one.
                            if (hazeBurntCharIdx == -1 || cDist < dist)
                            {
                                hazeBurntCharIdx = charIdx;
                                dist = cDist;
                            }
                        }
                    }

                    if (hazeBurntCharIdx > -1)
                    {
                        Character hazeBurnt = CharMgr.character[hazeBurntCharIdx];

                        // Offset from the main player's character to that monster.
                        Vector2 targOff = hazeBurnt.loc - targChar.loc;


                        //clamp this to the visible area
                        float farthestOffX = 800;
                        // Each clamp scales the whole vector, keeping its direction, until the
                        // axis that overshot sits on the bound. Example: (1600, 200) exceeds 800
                        // on X, so it is scaled by 0.5 to (800, 100), and 100 is already inside
                        // the 400 Y limit.
                        float farthestOffY = farthestOffX * 0.5f;
                        //clamp targOff to one of these properties if too tall or wide
                        if (targOff.X > farthestOffX)
                        {
                            targOff *= farthestOffX / targOff.X;
                        }
                        if (targOff.X < -farthestOffX)
                        {
                            targOff *= -farthestOffX / targOff.X;
                        }
                        if (targOff.Y > farthestOffY)
                        {
                            targOff *= farthestOffY / targOff.Y;
                        }
                        if (targOff.Y < -farthestOffY)
                        {
                            targOff *= -farthestOffY / targOff.Y;
                        }

                        // The clamped offset is randomly stretched from 0.2 to 1.6 times, then
                        // moved up to 50 units on each axis, so hints scatter along the monster's
                        // direction.
                        targOff *= Rand.GetRandomFloat(0.2f, 1.6f);
                        targOff += (Rand.GetRandomVec2(-1, 1, -1, 1) * 50);

                        Vector2 particleLoc = targChar.loc + targOff;

                        // A stationary hint (zero velocity) owned by the main player's character.
                        ParticleManager.AddBackAdditiveParticle(ParticleCatalog.FACTION_HINT, particleLoc, new Vector2(), Rand.GetRandomFloat(0.25f, 0.5f), 0, 0, 4, targChar.ID);
                    }
                }

                // Only active remote players can get a hint; local co-op partners are skipped.
                for (int i = 0; i < PlayerMgr.player.Length; i++)
                {
                    Player other = PlayerMgr.player[i];

                    if (other.active && !other.isLocal)
                    {
                        PlayerFactions otherFaction = other.faction.GetFaction();

                        bool doIt = false;

                        #region Check If Conditions Are Met
                        // Table of which factions the main player is hinted toward: None sees
                        // BlueHeart, Dawnlight sees None, Sheriff sees BlueHeart, Oathbound sees
                        // Shroud, Shroud sees None or Dawnlight, ChaosEater sees everyone, and
                        // BlueHeart sees None only once its haze rituals reach RITUALS_TO_HUNT.
                        // Any faction without a case, such as Shadow, leaves doIt false.
                        switch (faction)
                        {
                            case PlayerFactions.None:
                                if (otherFaction == PlayerFactions.BlueHeart)
                                {
                                    doIt = true;
                                }
                                break;
                            case PlayerFactions.Dawnlight:
                                if (otherFaction == PlayerFactions.None)
                                {
                                    doIt = true;
                                }
                                break;
                            case PlayerFactions.Sheriff:
                                if (otherFaction == PlayerFactions.BlueHeart)
                                {
                                    doIt = true;
                                }
                                break;
                            case PlayerFactions.Oathbound:
                                if (otherFaction == PlayerFactions.Shroud)
                                {
                                    doIt = true;
                                }
                                break;
                            case PlayerFactions.Shroud:
                                if (otherFaction == PlayerFactions.None || otherFaction == PlayerFactions.Dawnlight)
                                {
                                    doIt = true;
                                }
                                break;
                            case PlayerFactions.ChaosEater:
                                doIt = true;
                                break;
                            case PlayerFactions.BlueHeart:
                                if (otherFaction == PlayerFactions.None && mainPlayer.faction.hazeRituals >= PlayerFaction.RITUALS_TO_HUNT)
                                {
                                    doIt = true;
                                }
                                else
                                {
                                    doIt = false;
                                }
                                break;
                        }
                        #endregion
                        
                        if (doIt)
                        {
                            //Determine type
                            PlayerFactions type = faction;
                            // The hint is styled by the main player's faction, except that a
                            // BlueHeart target is shown in BlueHeart style unless the viewer is a
                            // Sheriff. Example: a None main player seeing a BlueHeart player gets
                            // type BlueHeart.
                            if (faction != PlayerFactions.Sheriff && otherFaction == PlayerFactions.BlueHeart)
                            {
                                type = otherFaction;
                            }

                            Character otherChar = other.GetCharacter();
                            Bestiary.monsters.MonsterDef otherMonster = Bestiary.monsters.MonsterCatalog.monsterDef[otherChar.monsterIdx];
                            Bestiary.monsters.MonsterDef targetMonster = Bestiary.monsters.MonsterCatalog.monsterDef[targChar.monsterIdx];

                            // Both points are shifted by half their monster's box height in
                            // negative Y, so the offset runs between body midpoints rather than
                            // base locations.
                            Vector2 targLoc = targChar.loc + new Vector2(0, targetMonster.boxHeight * -0.5f);
                            Vector2 otherLoc = otherChar.loc + new Vector2(0, otherMonster.boxHeight * -0.5f);


                            //Don't bother spamming realllly common blue heart hints for every other player, only create them for blue hearts
                            if (type == PlayerFactions.BlueHeart || mainPlayer.faction.hintFrame <= 0)
                            {
                                // Two particles per hint: j = 0 adds an additive particle and j =
                                // 1 a refract particle, each with its own random values, so they
                                // land at different spots.
                                for (int j = 0; j < 2; j++)
                                {
                                    // targOff is kept unclamped for the visibility test below,
                                    // while offCopy is clamped and used to place the particle.
                                    Vector2 targOff = otherLoc - targLoc;


                                    //clamp this to the visible area
                                    Vector2 offCopy = targOff;
                                    float farthestOffX = 800;
                                    float farthestOffY = farthestOffX * 0.5f;
                                    //clamp targOff to one of these properties if too tall or wide
                                    if (offCopy.X > farthestOffX)
                                    {
                                        offCopy *= farthestOffX / offCopy.X;
                                    }
                                    if (offCopy.X < -farthestOffX)
                                    {
                                        offCopy *= -farthestOffX / offCopy.X;
                                    }
                                    if (offCopy.Y > farthestOffY)
                                    {
                                        offCopy *= farthestOffY / offCopy.Y;
                                    }
                                    if (offCopy.Y < -farthestOffY)
                                    {
                                        offCopy *= -farthestOffY / offCopy.Y;
                                    }



                                    // Hints appear only when the other player lies outside the 800
                                    // by 400 box around the main player; nearer players get none.
                                    if (!(targOff.X > -farthestOffX && targOff.X < farthestOffX && targOff.Y > -farthestOffY && targOff.Y < farthestOffY))
                                    {
                                        // BlueHeart leaves speed at 0, so its hints do not move;
                                        // the other types drift along the angle at 100 to 300.
                                        float speed = 0;
                                        // Types that hit the default case keep particleDef at
                                        // None, so their refract particle uses None while their
                                        // additive particle still uses the type.
                                        int particleDef = (int)PlayerFactions.None;
                                        float angle = Trig.GetAngle(targOff, new Vector2());

                                        switch (type)
                                        {

                                            case PlayerFactions.BlueHeart:
                                                // BlueHeart hints sit farther out (0.6 to 1.1 of the
                                                // clamped offset) than the other types (0.2 to 0.6).
                                                offCopy *= Rand.GetRandomFloat(0.6f, 1.1f);
                                                particleDef = (int)PlayerFactions.BlueHeart;
                                                break;
                                            case PlayerFactions.Shroud:
                                                offCopy *= Rand.GetRandomFloat(0.2f, 0.6f);
                                                speed = Rand.GetRandomFloat(100, 300);
                                                particleDef = (int)PlayerFactions.Shroud;
                                                break;
                                            case PlayerFactions.ChaosEater:
                                                offCopy *= Rand.GetRandomFloat(0.2f, 0.6f);
                                                speed = Rand.GetRandomFloat(100, 300);
                                                particleDef = (int)PlayerFactions.ChaosEater;
                                                // Only ChaosEater hints get a random angle wobble of
                                                // up to 0.15 either way.
                                                angle += Rand.GetRandomFloat(-0.15f, 0.15f);
                                                break;
                                            default:
                                                offCopy *= Rand.GetRandomFloat(0.2f, 0.6f);
                                                speed = Rand.GetRandomFloat(100, 300);
                                                break;
                                        }

                                        offCopy += (Rand.GetRandomVec2(-1, 1, -1, 1) * 50);
                                        
                                        Vector2 particleLoc = targLoc + offCopy;

                                        if (j == 0)
                                        {
                                            // Velocity is the unit vector for angle times speed.
                                            Vector2 vel = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * speed;
                                            // The owner is the other player's character, not the
                                            // main one's.
                                            ParticleManager.AddAdditiveParticle(ParticleCatalog.FACTION_HINT, particleLoc, vel, Rand.GetRandomFloat(1, 2), angle, 0, (int)type, otherChar.ID);
                                        }
                                        else
                                        {
                                            Vector2 vel = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * speed;
                                            ParticleManager.AddRefractParticle(ParticleCatalog.FACTION_HINT, particleLoc, vel, Rand.GetRandomFloat(1, 2), angle, 0, particleDef, otherChar.ID);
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
        /// Finds the first active player in the Shadow faction and binds that player's character to
        /// the hunted character so they move as one.
        /// </summary>
        static void UpdateUmbraSession(int umbraMageCharIdx)
        {
            int userCharIdx = -1;

            // Any active Shroud player met before a Shadow player is switched to Shadow; the scan
            // stops at the first player that reports Shadow, so slots after it are not converted
            // in this pass.
            for (int i = 0; i < player.Length; i++)
            {
                Player p = player[i];

                if (p.active)
                {
                    if (p.faction.GetFaction() == PlayerFactions.Shroud)
                    {
                        // The Shadow check below is a separate if, so a player switched here is
                        // picked up in the same pass whenever GetFaction then reports Shadow.
                        p.faction.SetNetworkFaction(PlayerFactions.Shadow);
                    }
                    if (p.faction.GetFaction() == PlayerFactions.Shadow)
                    {
                        userCharIdx = p.charIdx;
                        break;
                    }
                }
            }

            // With no Shadow player, nothing is changed.
            if (userCharIdx > -1)
            {
                _ = Chronicler.missions.MissionCatalog.mission[GameSessionMgr.gameSession.activeMission];
                Character user = CharMgr.character[userCharIdx];
                Character targ = CharMgr.character[umbraMageCharIdx];

                // Topped back up to 2 whenever it drops below 1, so the shadow buff cannot lapse
                // while the hunt runs each frame.
                if (user.buffs.buff[ProjectMage.character.buffs.CharBuffs.BUFF_SHADOW].duration < 1)
                {
                    user.buffs.buff[ProjectMage.character.buffs.CharBuffs.BUFF_SHADOW].duration = 2;
                }


                //reset warp timer, as warps are pretty boring for shadows
                if (targ.mageIdx > -1)
                {
                    _ = GameSessionMgr.gameSession.mageMgr.mage[targ.mageIdx];

                    // A boss target follows the user, while a non-boss target pulls the user to
                    // itself.
                    if (targ.boss)
                    {
                        // The boss is moved onto the user, made ethereal, and given the user's hp
                        // each frame.
                        targ.loc = user.loc;

                        if (targ.etherealFrame < 1)
                        {
                            targ.etherealFrame = 1;
                        }

                        targ.hp = user.hp;

                        // A fresh warp starts at its end frame (2 of 2); a running warp past its
                        // first half is held at the midpoint with a 0.5 lock.
                        if (!targ.warp.active)
                        {
                            targ.warp.active = true;
                            targ.warp.warpDuration = 2;
                            targ.warp.warpFrame = 2;
                            targ.warp.warpPoint = 1;
                            targ.warp.warpDest = targ.loc;
                        }
                        else
                        {
                            if (targ.warp.warpFrame < targ.warp.warpDuration * 0.5f)
                            {
                                targ.warp.warpLockFrame = 0.5f;
                                targ.warp.warpFrame = targ.warp.warpDuration * 0.5f;
                            }
                        }
                    }
                    else
                    {
                        // The user is moved onto the target, made ethereal, and its warp restarted
                        // at frame 1 of 2 with a 0.5 lock every frame.
                        user.loc = targ.loc;

                        if (user.etherealFrame < 1)
                        {
                            user.etherealFrame = 1;
                        }

                        if (!user.warp.active)
                        {
                            user.warp.active = true;
                            user.warp.warpDuration = 2;
                            user.warp.warpFrame = 1;
                            user.warp.warpPoint = 1;
                            user.warp.warpLockFrame = 0.5f;
                            user.warp.warpDest = user.loc;
                        }
                        else
                        {
                            // The already-active branch sets the same timer fields as the fresh
                            // one, so the warp is re-pinned to its midpoint every frame.
                            user.warp.warpDuration = 2;
                            user.warp.warpFrame = 1;
                            user.warp.warpPoint = 1;
                            user.warp.warpLockFrame = 0.5f;
                            user.warp.warpDest = user.loc;
                        }
                    }
                }
            }
            
        }

		/// <summary>
		/// draw all players
		/// </summary>
		internal static void Draw()
		{
            // Layering follows call order: the menu logo, then HUD elements, then per-player
            // markers, then players, then intro and outro, then regions, and the game state
            // screens last.
            if (GameState.state == GameState.STATE_MENU)
            {
                ProjectMage.loader.LogoDraw.DrawMenu();
            }

			GameSessionMgr.gameSession.mapMgr.entityMgr.DrawHUDElements();

			// Markers and nameplates are drawn only while playing, while the players themselves
			// are drawn in any state.
			if (GameState.state == GameState.STATE_PLAYING)
			{
				for (int i = 0; i < player.Length; i++)
				{
					if (player[i].active)
					{
						player[i].DrawMarkers();

						player[i].DrawNameplate();
					}
				}
			}

			for (int i = 0; i < player.Length; i++)
			{
				if (player[i].active)
				{
					player[i].Draw();
				}
			}


            if (IntroManager.active)
            {
                IntroManager.Draw();
            }

            if (ProjectMage.gamestate.outro.OutroManager.active)
            {
                ProjectMage.gamestate.outro.OutroManager.Draw();
            }


            GameSessionMgr.gameSession.mapMgr.regions.Draw();


            // Drawn after everything above, using the interface texture.
            GameStateManager.Draw(Seltenix.UIFormat.UIRender.interfaceTex);
        }

        internal static void GraphicsReset()
        {
            // Skipped before Init, when player is still null.
            if (isInitialized)
            {
                for (int i = 0; i < player.Length; i++)
                {
                    // Clears cached targets on the three menu screens for each slot. Any
                    // exception, such as from a screen that is not of the cast type so the as-cast
                    // yields null, is swallowed and the loop moves on to the next slot.
                    try
                    {
                        (player[i].menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_SKILL_TREE) as LevelSkillTree).skillTreeTarg = null;
                        (player[i].menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_SKILL_TREE_SINGLE) as LevelSkillTree).skillTreeTarg = null;
                        (player[i].menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_BESTIARY) as LevelBestiary).beastTarg = null;
                    }
                    catch
                    {

                    }
                }
            }
        }

        internal static void Prepare(GraphicsDevice graphicsDevice)
		{
			// Only active players or the local co-op player are prepared, and only for those of
			// the three screens that are active.
			for (int i = 0; i < player.Length; i++)
			{
                if (player[i].active || player[i].IsLocalCoopPlayer())
                {
                    PlayerMenu menu = player[i].menu;

                    if (menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_SKILL_TREE).IsActive())
                    {
                        (player[i].menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_SKILL_TREE) as LevelSkillTree).Prepare(graphicsDevice);
                    }
                    if (menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_SKILL_TREE_SINGLE).IsActive())
                    {
                        (player[i].menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_SKILL_TREE_SINGLE) as LevelSkillTree).Prepare(graphicsDevice);
                    }
                    if (menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_BESTIARY).IsActive())
                    {
                        (player[i].menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_BESTIARY) as LevelBestiary).Prepare(graphicsDevice);
                    }
                }
			}
		}

		internal static void DrawXPPiles()
		{
            // XP piles are drawn only while playing.
            if (GameState.state != GameState.STATE_PLAYING)
                return;

			for (int i = 0; i < player.Length; i++)
			{
				// droppedXPArea of -1 means the player has no dropped pile.
				if (player[i].active && player[i].stats.droppedXPArea > -1)
				{
					player[i].stats.DrawXPPile();
				}
			}
		}

        internal static void ReplenishAllConsumables()
        {
            // Only the main player and a local co-op partner are refilled; a remote partner is
            // left alone.
            GetMainPlayer().equipment.ReplenishMaterialsAndConsumables();
            if (IsLocalCoopMode())
            {
                GetLocalCoopPlayer().equipment.ReplenishMaterialsAndConsumables();
            }
        }

        internal static void SetMainPlayerFlag(string flag, bool dontSendPacket = false)
        {
            // With no main player, neither the flag nor the network event is set.
            if (GameSessionMgr.gameSession.mainPlayerIdx > -1)
            {
                player[GameSessionMgr.gameSession.mainPlayerIdx].flags.SetFlag(flag);

                if (!dontSendPacket)
                {
                    NetworkEvents.OnFlagSet(flag);
                }
            }
        }

        /// <summary>
        /// Sets a flag on the main player and on whichever partner applies, then always raises the
        /// flag network event; localOnly keeps a remote partner untouched and is passed to the
        /// event as its inverse.
        /// </summary>
        internal static void SetPlayersFlags(string flag, int itemCount = 0, bool localOnly = false)
        {
			bool setRemote = false;
			if (GameSessionMgr.gameSession.mainPlayerIdx > -1)
                setRemote = player[GameSessionMgr.gameSession.mainPlayerIdx].flags.SetFlag(flag);

			if (IsLocalCoopMode())
				setRemote |= GetLocalCoopPlayer().flags.SetFlag(flag, !setRemote);
			else if (!localOnly && IsRemoteCoopMode())
				GetLocalOrRemoteCoopPlayer().flags.SetFlag(flag, false);

			NetworkEvents.OnFlagSet(flag, !localOnly, itemCount);
        }

        internal static void SetPlayersMissionFlags(Chronicler.missions.Mission mission, int itemCount = 0, bool localOnly = false)
        {
			// Gauntlet missions send no network event and never set the remote partner's flag;
			// local players still get the mission flag.
			bool dontSendPacket = mission.GetMissionType() == Chronicler.missions.Mission.MISSION_TYPE_GAUNTLET;

            if (GameSessionMgr.gameSession.mainPlayerIdx > -1)
                mission.SetMissionFlag(player[GameSessionMgr.gameSession.mainPlayerIdx]);

			if (IsLocalCoopMode())
				mission.SetMissionFlag(GetLocalCoopPlayer());
			else if (!localOnly && IsRemoteCoopMode() && !dontSendPacket)
				GetLocalOrRemoteCoopPlayer().flags.SetFlag(mission.GetMissionFlag(), false);

			if (!dontSendPacket)
				NetworkEvents.OnFlagSet(mission.GetMissionFlag(), !localOnly, itemCount);
        }


        /// <summary>
        /// Same as SetPlayersFlags but never touches a remote partner.
        /// </summary>
        internal static void SetLocalPlayersFlags(string flag, int itemCount = 0)
        {
            SetPlayersFlags(flag, itemCount, true);
        }

        internal static Player GetMainPlayer()
        {
            // Returns null only before Init; after it, mainPlayerIdx must be a valid index because
            // it is not checked here.
            if (player != null)
            {
                return player[GameSessionMgr.gameSession.mainPlayerIdx];
            }

            return null;
        }

        internal static bool HasFlag(string flag, bool localOnly = false)
        {
            // localOnly drops the remote co-op case but keeps local co-op; this uses NetworkMgr's
            // own check, not the playing-state wrapper below.
            if (IsLocalCoopMode() || (!localOnly && NetworkMgr.Instance.IsRemoteCoopMode()))
            {
                Player player1 = GetMainPlayer();
                Player player2 = GetLocalOrRemoteCoopPlayer();

                // In co-op the player on the lower ngLevel decides, and equal levels need both.
                // Example: main at ng 2 and partner at ng 1 means only the partner's flag counts.
                if (player1.flags.ngLevel > player2.flags.ngLevel)
                {
                    return player2.flags.HasFlag(flag);
                }
                else if (player1.flags.ngLevel < player2.flags.ngLevel)
                {
                    return player1.flags.HasFlag(flag);
                }
                else
                {
                    return GetLocalOrRemoteCoopPlayer().flags.HasFlag(flag) && GetMainPlayer().flags.HasFlag(flag);
                }
            }
            else
            {
                return GetMainPlayer().flags.HasFlag(flag);
            }
        }

        /// <summary>
        /// Same ngLevel rule as HasFlag, applied to the mission's own flag check.
        /// </summary>
        internal static bool HasMissionFlag(Chronicler.missions.Mission mission, bool localOnly = false)
        {
			if (IsLocalCoopMode() || (!localOnly && NetworkMgr.Instance.IsRemoteCoopMode()))
			{
				Player player1 = GetMainPlayer();
				Player player2 = GetLocalOrRemoteCoopPlayer();

				if (player1.flags.ngLevel > player2.flags.ngLevel)
				{
					return mission.HasMissionFlag(player2);
				}
				else if (player1.flags.ngLevel < player2.flags.ngLevel)
				{
					return mission.HasMissionFlag(player1);
				}
				else
				{
					return mission.HasMissionFlag(player2) && mission.HasMissionFlag(player1);
				}
			}
			else
			{
				return mission.HasMissionFlag(GetMainPlayer());
			}
        }

        internal static bool HasLocalFlag(string flag)
        {
            return HasFlag(flag, true);
        }

        internal static List<string> GetLocalFlags()
        {
            // Without local co-op this returns the main player's own list object, so changes to
            // the result change that player's flags; in co-op Union builds a new list with
            // duplicates removed.
            List<string> list = GetMainPlayer().flags.flags;
            if (IsLocalCoopMode())
            {
                list = list.Union(GetLocalCoopPlayer().flags.flags).ToList();
            }

            return list;
        }

        internal static void CompleteMission(int mission)
        {
            // The partner completes the mission before the main player, then the platform is told
            // to refresh the available missions.
            if (IsLocalOrRemoteCoopMode())
            {
                GetLocalOrRemoteCoopPlayer().missions.CompleteMission(mission);
            }
            GetMainPlayer().missions.CompleteMission(mission);
            PlatformMgr.Instance.UpdateAvailableMissions();
        }

        internal static void FinishAwardingItems()
        {
            if (IsLocalCoopMode())
            {
                // The local partner's rewards are shown before the main player's.
                GetLocalCoopPlayer().missions.DisplayRewards();
            }
            GetMainPlayer().missions.DisplayRewards();
        }

        internal static bool IsLocalOrRemoteCoopMode()
        {
            // Unlike IsLocalCoopMode, both this and IsRemoteCoopMode require the playing state.
            return GameState.state == GameState.STATE_PLAYING && (IsLocalCoopMode() || NetworkMgr.Instance.IsRemoteCoopMode());
        }

        internal static bool IsRemoteCoopMode()
        {
            return GameState.state == GameState.STATE_PLAYING && NetworkMgr.Instance.IsRemoteCoopMode();
        }

        internal static bool IsLocalCoopMode()
        {
            // The partner slot is 1 minus mainPlayerIdx, so this assumes the main player is in
            // slot 0 or 1. Example: main 0 gives partner 1; main 1 gives partner 0.
            if (GameSessionMgr.gameSession.mainPlayerIdx > -1)
            {
                Player player2 = player[1 - GameSessionMgr.gameSession.mainPlayerIdx];
                // The partner counts only if it is both active and local.
                if (player2.active && player2.isLocal)
                {
                    return true;
                }
            }

            return false;
        }


        internal static bool IsDialogActive()
        {
            // True if either the main player or a local partner has a dialog open.
            if (IsLocalCoopMode() && GetLocalCoopPlayer().dialog.active)
            {
                return true;
            }
            return GetMainPlayer().dialog.active;
        }

        internal static void CloseAllMenus()
        {
            // Only active players have their non-HUD menus closed and dialogs killed.
            for (int i = 0; i < player.Length; i++)
            {
                if (player[i].active)
                {

                    player[i].menu.CloseAllNonHud(true);
                    player[i].dialog.KillDialog();
                }
            }
        }

        /// <summary>
        /// Returns the partner slot if it is local, whether or not it is active; otherwise it falls
        /// back to player[0], which can be the main player itself, so callers check IsLocalCoopMode
        /// first.
        /// </summary>
        internal static Player GetLocalCoopPlayer()
        {
            if (GameSessionMgr.gameSession.mainPlayerIdx > -1)
            {
                Player player2 = player[1 - GameSessionMgr.gameSession.mainPlayerIdx];
                if (player2.isLocal)
                {
                    return player2;
                }
            }

            return player[0];
        }

        /// <summary>
        /// Returns the partner slot whether or not it is local or active; player[0] when there is
        /// no main player.
        /// </summary>
        internal static Player GetLocalOrRemoteCoopPlayer()
        {
            if (GameSessionMgr.gameSession.mainPlayerIdx > -1)
            {
                return player[1 - GameSessionMgr.gameSession.mainPlayerIdx];
            }
            return player[0];
        }

        internal static Player GetOtherPlayer(Player me)
        {
            // For ID 0 or 1 returns the other of the two; any other ID gets player[0].
            if (me.ID > -1 && me.ID < 2)
            {
                return player[1 - me.ID];
            }
            return player[0];
        }

        /// <summary>
        /// Finds the lowest level and upgrade caps among the co-op participants and scales every
        /// slot down to them, or removes scaling when nobody needs it.
        /// </summary>
        internal static void UpdateCoopScaling()
        {
            bool scale = false;
            int minLevel = int.MaxValue;
            int minMaxUpgrade = int.MaxValue;
            int minItemMaxUpgrade = int.MaxValue;

            bool scalingForMissionOrColosseum = false;
            // The colosseum overrides everything with fixed caps of level 100 and upgrade 5 and
            // marks the scaling as mission or colosseum scaling.
            if (ColosseumMgr.IsActive)
            {
                scale = true;
                minLevel = 100;
                minMaxUpgrade = 5;
                minItemMaxUpgrade = 5;

                scalingForMissionOrColosseum = true;
            }
            else
            {
                if ((NetworkMgr.Instance.IsInLobby() && NetworkMgr.Instance.RemotePlayers.Count > 0) || IsLocalCoopMode())
                {
                    // The main player and a local partner seed the minimums only for a host or a
                    // remote co-op player in a shared game.
                    if (NetworkMgr.Instance.IsHost() || NetworkMgr.Instance.IsRemoteCoopMode())
                    {
                        scale = true;

                        minLevel = GetMainPlayer().stats.level;
                        minMaxUpgrade = GetMainPlayer().equipment.GetMaxItemUpgrade(out minItemMaxUpgrade);

                        if (IsLocalCoopMode())
                        {
                            Player localPlayer = GetLocalCoopPlayer();

                            int localLevel = localPlayer.stats.level;
                            int localMaxUpg = localPlayer.equipment.GetMaxItemUpgrade(out int localMaxItemUpg);

                            if (localLevel < minLevel)
                            {
                                minLevel = localLevel;
                            }
                            if (localMaxUpg < minMaxUpgrade)
                            {
                                minMaxUpgrade = localMaxUpg;
                            }
                            if (localMaxItemUpg < minItemMaxUpgrade)
                            {
                                minItemMaxUpgrade = localMaxItemUpg;
                            }
                        }
                    }
                }

                // Remote players in the None faction also lower the minimums, even when the block
                // above did not run, in which case only they count. Example: main 40, local
                // partner 25 and remote 30 give minLevel 25.
                foreach (KeyValuePair<INetworkPlayer, NetworkMgr.RemotePlayerData> pair in NetworkMgr.Instance.RemotePlayers)
                {
                    NetworkMgr.RemotePlayerData remotePlayer = pair.Value;

                    if (remotePlayer.faction == PlayerFactions.None)
                    {
                        for (int i = 0; i < 2; i++)
                        {
                            Player p;

                            // Slot 0 is never taken from a remote entry, and a player2Id counts
                            // only for the host; the inner loop stops at the first slot that does
                            // not apply.
                            if (i == 0 && remotePlayer.playerId > 0)
                            {
                                p = player[remotePlayer.playerId];
                            }
                            else if (i == 1 && pair.Key.IsHost && remotePlayer.player2Id > 0)
                            {
                                p = player[remotePlayer.player2Id];
                            }
                            else
                            {
                                break;
                            }

                            int level = p.stats.level;
                            int maxUpg = p.equipment.GetMaxItemUpgrade(out int maxItemUpg);
                            if (level < minLevel)
                            {
                                minLevel = level;
                            }
                            if (maxUpg < minMaxUpgrade)
                            {
                                minMaxUpgrade = maxUpg;
                            }
                            if (maxItemUpg < minItemMaxUpgrade)
                            {
                                minItemMaxUpgrade = maxItemUpg;
                            }
                            scale = true;
                        }
                    }
                }
            }

            if (scale)
            {
                // Scaling is applied to all MAX_PLAYERS slots, including inactive ones.
                for (int i = 0; i < MAX_PLAYERS; i++)
                {
                    Player p = player[i];

                    p.stats.ScaleStats(minLevel, true, scalingForMissionOrColosseum);
                    p.equipment.ScaleMaxUpgrade(minMaxUpgrade, minItemMaxUpgrade, scalingForMissionOrColosseum);
                }
            }
            else
            {
                for (int i = 0; i < MAX_PLAYERS; i++)
                {
                    Player p = player[i];

                    p.stats.UnscaleStats();
                    p.equipment.UnscaleMaxUpgrade();
                }
            }
        }

        internal static void SetVibration(Vector2 loc, float scale)
        {
            for (int i = 0; i < player.Length; i++)
            {
                // Only active local players vibrate, each from the same location and strength.
                if (player[i].active && player[i].isLocal)
                {
                    player[i].vibration.SetVibration(scale, loc);
                }
            }
        }

        internal static void ResetFactionStats()
        {
            // Resets every slot, active or not.
            for (int i = 0; i < player.Length; i++)
            {
                player[i].faction.ResetStats();
            }
        }

        /// <summary>
        /// Gets damage multiplier that the target will apply to damage the player does to it
        /// </summary>
        public static float GetDamageMultiplier(Character targ)
        {
            float mult = 1;

            // Reduced only on the host and only for non-player targets. Example: 1 ally gives 1 /
            // 1.6 = 0.625 and 2 allies give 1 / 2.2, about 0.45; without allies or off the host it
            // stays 1.
            if (NetworkMgr.Instance.IsHost() && !targ.IsPlayer())
            {
                int allyCount = NetworkMgr.Instance.GetAllyCount();
                if (allyCount > 0)
                {
                    mult = 1 / (1 + 0.6f * allyCount);
                }
            }

            return mult;
        }

        internal static int GetNamedMageKills()
        {
            // The host or a remote co-op player uses the lower count of the two partners while
            // playing; any other client uses the count reported by the host.
            if (NetworkMgr.Instance.IsHost() || IsRemoteCoopMode())
            {
                int mainKills = GetMainPlayer().missions.namedMageKills;

                if (IsLocalOrRemoteCoopMode())
                {
                    int coopKills = GetLocalOrRemoteCoopPlayer().missions.namedMageKills;

                    if (coopKills < mainKills)
                    {
                        mainKills = coopKills;
                    }
                }

                return mainKills;
            }
            else
            {
                return NetworkMgr.Instance.hostNamedMageKills;
            }
        }

        internal static int GetTotalNamedMageKills()
        {
            // The lower of the two totals in co-op, with no host fallback.
            int mainKills = GetMainPlayer().missions.namedMageTotalKills;

            if (IsLocalOrRemoteCoopMode())
            {
                int coopKills = GetLocalOrRemoteCoopPlayer().missions.namedMageTotalKills;

                if (coopKills < mainKills)
                {
                    mainKills = coopKills;
                }
            }

            return mainKills;
        }

        internal static int GetTotalLocalOnlyNamedMageKills(Player p)
        {
            return p.missions.localOnlyNamedMageTotalKills;
        }

        internal static int GetNamedMageKills(Player p)
        {
            return p.missions.namedMageKills;
        }

        internal static int GetTotalNamedMageKills(Player p)
        {
            return p.missions.namedMageTotalKills;
        }

        internal static bool GetAllCoopPlayersHazeburntOrDead()
        {
            // A player counts if hazeburnt or already dying; in co-op both partners must count.
            bool corrupted = (GetMainPlayer().stats.hazeburnt || GetMainPlayer().GetCharacter().dyingFrame > 0);

            if (IsLocalOrRemoteCoopMode())
            {
                corrupted = corrupted && (GetLocalOrRemoteCoopPlayer().stats.hazeburnt || GetLocalOrRemoteCoopPlayer().GetCharacter().dyingFrame > 0);
            }

            return corrupted;
        }

        internal static bool GetLocalOrCoopPlayerHazeburnt()
        {
            // In co-op it is enough for either partner to be hazeburnt.
            bool corrupted = GetMainPlayer().stats.hazeburnt;

            if (IsLocalOrRemoteCoopMode())
            {
                corrupted = corrupted || GetLocalOrRemoteCoopPlayer().stats.hazeburnt;
            }

            return corrupted;
        }

        internal static int GetNgLevel()
        {
            // In co-op the lower ng level wins; a client accepted into a host's lobby without
            // co-op play takes the host's level instead.
            int ng = GetMainPlayer().flags.ngLevel;

            if (IsLocalOrRemoteCoopMode())
            {
                if (GetLocalOrRemoteCoopPlayer().flags.ngLevel < ng)
                {
                    ng = GetLocalOrRemoteCoopPlayer().flags.ngLevel;
                }
            }
            else if (NetworkMgr.Instance.IsInLobby() && !NetworkMgr.Instance.IsHost() && NetworkMgr.Instance.HostAccepted)
            {
                ng = NetworkMgr.Instance.hostNgLevel;//equal the host player
            }

            return ng;
        }

        internal static void TryCancelQP(Character character)
        {
			// A host or remote co-op player kicks non-co-op, non-invader players with the item-use
			// reason, stops searching, and removes co-op runes before deciding whether to stay in
			// the lobby.
			if (NetworkMgr.Instance.IsHost() || NetworkMgr.Instance.IsRemoteCoopMode())
			{
				NetworkMgr.Instance.KickNonCoopNonInvaderPlayers(KickPlayerPacket.KICK_REASON_ITEMUSE);
				NetworkMgr.Instance.ResetFindLobby(false);

                PlayerMgr.GetMainPlayer().runes.KillCoopRunes();

                NetworkMgr.Instance.CancelFindLobbyOrPlayer();
				// The lobby is left only when no mission is active and there is no remote co-op;
				// otherwise it is kept and updated with an empty string.
				if (NetworkMgr.Instance.IsInLobby() && GameSessionMgr.gameSession.activeMission < 0 && !NetworkMgr.Instance.IsRemoteCoopMode())
					NetworkMgr.Instance.LeaveLobby(false);
				else NetworkMgr.Instance.UpdateLobby("");
			}
			else if (NetworkMgr.Instance.IsInLobby())
			{
				// A client that is not co-op simply leaves any lobby it is in.
				NetworkMgr.Instance.LeaveLobby(false);
			}
        }

		internal static Player FindNextAvailablePlayer()
		{
			// Slot 0 is never returned; the lowest free slot above it wins.
			for (int i = 1; i < MAX_PLAYERS; i++)
			{
				if (!player[i].active)
				{
					bool playerExists = false;

					foreach (KeyValuePair<INetworkPlayer, NetworkMgr.RemotePlayerData> pair in NetworkMgr.Instance.RemotePlayers)
					{
						NetworkMgr.RemotePlayerData remotePlayer = pair.Value;

						// A slot counts as taken if any remote player claims it as its playerId or
						// player2Id, even while it is inactive.
						if (remotePlayer.playerId == i || remotePlayer.player2Id == i)
						{
							playerExists = true;
							break;
						}
					}

					if (!playerExists)
					{
						return player[i];
					}
				}
			}

			// Null when every slot from 1 upward is active or claimed.
			return null;
		}
		#endregion
	}
}
