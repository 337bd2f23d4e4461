/*
 * Sets up and starts a game session that the rest of the game reads through the static
 * gameSession, which Init must create before any other method here runs. NewGame places the main
 * player and, if available, a local co-op player on the loaded map's spawn point. It picks an
 * intro stage from the player flags and gives out the starting loadout, then raises levels to
 * account for black pearls. DebugNewGame wraps NewGame: it loads the camp map and sets flags
 * first, then fills in the character-creator data. TransitionCoopPlayers either queues a save job
 * or loads a stored save for each of the two players.
 */
using System;
using System.Linq;

using Common;
using ProjectMage.character;
using ProjectMage.hud;
using ProjectMage.player;
using ProjectMage.player.menu;
using ProjectMage.storage;
using ProjectMage.particles;
using ProjectMage.player.menu.levels;

namespace ProjectMage.gamestate
{
    /// <summary>
    /// Manages read/write of game session data
    /// </summary>
    public class GameSessionMgr
    {
        public static GameSession gameSession;

        public const string INTRO_FLAG = "$1ntr0";

        public const int OBLITERATED_NO = GameSession.OBLITERATED_STATE_NONE;

        private static Rand Rand = new Rand();

        /// <summary>
        /// Replaces any existing session, so anything still holding the old gameSession no longer
        /// sees current data.
        /// </summary>
        public static void Init(ContentManager content) {
            gameSession = new GameSession();
            gameSession.Init(content);
        }

        /// <summary>
        /// The map is read and the flags set before NewGame so its spawn lookup and intro checks
        /// see them; with bypassIntro both flags exist and NewGame takes the intro-completed
        /// branch.
        /// </summary>
        public static void DebugNewGame(string name = "", bool isLocalCoop = false, string name2 =  "", bool bypassIntro = false) {
            //Make test map active
            gameSession.mapMgr.ReadMap("Map/data/camp.zax");

            Player player = PlayerMgr.player[gameSession.mainPlayerIdx];
            player.inputProfile.gamepadIdx = 0;

            Player player2 = null;
            if (isLocalCoop) {
                // 1 - mainPlayerIdx picks the other of the two player slots (0 gives 1, 1 gives
                // 0).
                player2 = PlayerMgr.player[1 - gameSession.mainPlayerIdx];
                player2.active = true;
                player2.inputProfile.gamepadIdx = 1;
            }
            else {
                PlayerMgr.player[1 - gameSession.mainPlayerIdx].active = false;
            }

            if (bypassIntro) {
                PlayerMgr.SetLocalPlayersFlags(INTRO_FLAG, 0);
                PlayerMgr.SetLocalPlayersFlags("mdc_give_hp", 0);
            }

            NewGame();

            player.name = name;
            // Index -1 marks that no stored save slot is selected for this player.
            player.playerSaveList.activeDataIdx = -1;
            ((LevelCharacterCreator)player.menu.GetLevelByScreen(18)).character.Init(new Vector2(), 1, "hero", player.ID);
            ((LevelCharacterCreator)player.menu.GetLevelByScreen(18)).SetDefaultValues();
            player.cosmetic[3] = Rand.GetRandomInt(0, 19);
            player.cosmetic[5] = Rand.GetRandomInt(0, 8);
            ((LevelCharacterCreator)player.menu.GetLevelByScreen(18)).UpdatePlayerEquipment(player.cosmetic[8]);

            if (player2 != null) {
                player2.name = name2;
                player2.playerSaveList.activeDataIdx = -1;
                ((LevelCharacterCreator)player2.menu.GetLevelByScreen(18)).character.Init(new Vector2(), 1, "hero", player2.ID);
                ((LevelCharacterCreator)player2.menu.GetLevelByScreen(18)).SetDefaultValues();
                player2.cosmetic[3] = Rand.GetRandomInt(0, 19);
                player2.cosmetic[5] = Rand.GetRandomInt(0, 8);
                ((LevelCharacterCreator)player2.menu.GetLevelByScreen(18)).UpdatePlayerEquipment(player2.cosmetic[8]);
            }
        }

        /// <summary>
        /// Marks the game as playing and requests a new-game warp, then places the players and
        /// restores their intro stage and items. The main player is always slot 0 and uses
        /// character 0; the co-op player uses character 1.
        /// </summary>
        public static void NewGame() {
            GameState.state = GameState.STATE_PLAYING;
            GameState.lastSavedTime = DateTime.Now;
            gameSession.newGameWarp = true;

            gameSession.mainPlayerIdx = 0;
            int localCoopPlayerIdx = 1 - gameSession.mainPlayerIdx;
            // The co-op slot is dropped, and marked inactive, unless it is already active and has
            // a gamepad index of 0 or more.
            if (!PlayerMgr.player[localCoopPlayerIdx].active || PlayerMgr.player[localCoopPlayerIdx].inputProfile.gamepadIdx < 0) {
                PlayerMgr.player[localCoopPlayerIdx].active = false;
                localCoopPlayerIdx = -1;
            }
            PlayerMgr.player[gameSession.mainPlayerIdx].active = true;

            // Fallback spawn used when the map defines no spawn points; otherwise the first map
            // spawn is used.
            Vector2 playerSpawn = new Vector2(4500.0f, 3253.0f);
            if (gameSession.mapMgr.playerSpawn != null && gameSession.mapMgr.playerSpawn.Count > 0) {
                playerSpawn = gameSession.mapMgr.playerSpawn[0];
            }

            //Clear existing characters
            for (int i = 0; i < 7; i++) {
                // Only the first seven characters are checked, and only those owned by a player
                // (playerIdx above -1) are removed; other characters stay.
                if (CharMgr.character[i].playerIdx > -1) {
                    CharMgr.character[i].exists = false;
                }
            }

            int characterIdx = 0;
            CharMgr.character[characterIdx].Init(playerSpawn, 1, "hero", gameSession.mainPlayerIdx);
            // Snaps the new character down to the ground height at its spawn location.
            CharMgr.character[characterIdx].loc.Y = CharCols.GetGround(CharMgr.character[characterIdx].loc);
            Player player = PlayerMgr.player[gameSession.mainPlayerIdx];
            player.menu.GetLevelByScreen(1).Activate();
            player.menu.GetLevelByScreen(0).Activate();
            player.charIdx = characterIdx;
            bool hasPlayedIntro = true;
            if (!PlayerMgr.HasFlag(INTRO_FLAG, false) || !PlayerMgr.HasFlag("mdc_give_hp", false)) {
                hasPlayedIntro = false;
            }
            hasPlayedIntro = false;
            if (hasPlayedIntro) {
                player.SetWarpIn();
            }

            //Setup local co-op player
            if (localCoopPlayerIdx > -1) {
                characterIdx = 1;
                CharMgr.character[characterIdx].Init(playerSpawn, 1, "hero", localCoopPlayerIdx);
                CharMgr.character[characterIdx].loc.Y = CharCols.GetGround(CharMgr.character[characterIdx].loc);
                Player localCoopPlayer = PlayerMgr.player[localCoopPlayerIdx];
                localCoopPlayer.menu.GetLevelByScreen(1).Activate();
                localCoopPlayer.menu.GetLevelByScreen(0).Activate();
                localCoopPlayer.charIdx = characterIdx;
                if (hasPlayedIntro) {
                    localCoopPlayer.SetWarpIn();
                }
            }

            //Check intro progress
            if (!PlayerMgr.HasFlag(INTRO_FLAG, false)) {
                //Start new intro
                IntroManager.active = true;
                IntroManager.phase = 0;

                // With two co-op players where exactly one already has the intro flag, the talk is
                // started and both get the intro loadout.
                if (IsOneOfTwoLocalCoopPlayerPastIntro()) {
                    IntroManager.Init();
                    IntroManager.InitTalk();
                    PlayerMgr.GetMainPlayer().equipment.SetIntroLoadout();
                    PlayerMgr.GetLocalCoopPlayer().equipment.SetIntroLoadout();
                }
            }
            else if (!PlayerMgr.HasFlag("mdc_give_hp", false)) {
                //Skip tent, resume start of day 1
                IntroManager.Init();
                IntroManager.InitTalk();
                PlayerMgr.GetMainPlayer().equipment.SetIntroLoadout();
                if (PlayerMgr.IsLocalCoopMode()) {
                    PlayerMgr.GetLocalCoopPlayer().equipment.SetIntroLoadout();
                }
            }
            else {
                //Intro was completed.  Make sure player has basic tools
                PlayerMgr.GetMainPlayer().equipment.SetIntroLoadout();
                // A negative index means no health potion is held, so five are given; a player who
                // already has any keeps their count.
                if (PlayerMgr.GetMainPlayer().equipment.GetItemIdx("health_potion", true) < 0) {
                    PlayerMgr.GetMainPlayer().AddItem("health_potion", 5);
                }
                if (PlayerMgr.IsLocalCoopMode()) {
                    PlayerMgr.GetLocalCoopPlayer().equipment.SetIntroLoadout();
                    if (PlayerMgr.GetLocalCoopPlayer().equipment.GetItemIdx("health_potion", true) < 0) {
                        PlayerMgr.GetLocalCoopPlayer().AddItem("health_potion", 5);
                    }
                }
            }

            //Set some initial values if testing alternate mission
            if (PlayerMgr.GetMainPlayer().flags.flags.Contains("blueheart_saved") ||
                PlayerMgr.GetMainPlayer().flags.flags.Contains("shroud_saved") ||
                PlayerMgr.GetMainPlayer().flags.flags.Contains("chaos_saved")) {
                // The Contains check keeps the flag from being added twice when NewGame runs
                // again.
                if (!PlayerMgr.GetMainPlayer().flags.flags.Contains("invader_jointalk")) {
                    PlayerMgr.GetMainPlayer().flags.flags.Add("invader_jointalk");
                }
            }

            // Runs after both players are set up so scaling sees the final co-op state.
            PlayerMgr.UpdateCoopScaling();

            gameSession.needsCheckClosed = true;
            NetworkMgr.Instance.Jail = false;

            // Runs after the loadouts above, so pearls given there are counted.
            ValidateSkills(PlayerMgr.GetMainPlayer()); //for black pearl increases
            if (PlayerMgr.IsLocalCoopMode()) {
                ValidateSkills(PlayerMgr.GetLocalCoopPlayer());
            }
        }

        /// <summary>
        /// True only in local co-op when exactly one of the two players has the intro flag; if both
        /// or neither have it, or outside co-op, the result is false.
        /// </summary>
        internal static bool IsOneOfTwoLocalCoopPlayerPastIntro() {
            if (PlayerMgr.IsLocalCoopMode()) {
                int count = 0;
                for (int i = 0; i < 2; i++) {
                    Player player = (i == 0) ? PlayerMgr.GetMainPlayer() : PlayerMgr.GetLocalCoopPlayer();
                    if (player.flags.flags.Contains(INTRO_FLAG)) {
                        count++;
                    }
                }
                if (count == 1) {
                    //one of the two local coop players has already passed into the game.
                    return true;
                }
            }
            return false;
        }

        internal static void StartCheckpointTransition() {
            gameSession.StartTransition(gameSession.activeMission, GameSession.GameStateAction.None);
            gameSession.usingCheckpoint = true;
        }

        public static void TransitionCoopPlayers() {
            for (int p = 0; p < 2; p++) {
                Player player = PlayerMgr.player[p];
                //Main player has room for a co-op character.  Save it
                if (((LevelMenuWaiting)player.menu.GetLevelByScreen(29)).parentLevel == 18) {
                    GameConsole.WriteLine("Player " + p + " creating character, slot " + player.playerSaveList.activeDataIdx, true);
                    StorageJobMgr.AddJob(0, player.ID, player.playerSaveList.activeDataIdx, player);
                }
                    //Main player has important data.  Continue transition as though single-player
                else {
                    GameConsole.WriteLine("Player " + p + " loading character, slot " + player.playerSaveList.activeDataIdx, true);
                    // Loads from the stored save at activeDataIdx, so that index must point at an
                    // existing entry here; -1 would be out of range.
                    player.playerSaveList.playerSave[player.playerSaveList.activeDataIdx].CopyToPlayer(player);
                }
            }
        }

        internal static void Update(float frameTime) {
            gameSession.Update(frameTime);
        }

        internal static void Draw() {
            gameSession.Draw();
        }

        /// <summary>
        /// Raises the level so it covers the pearls held plus the stat points spent. Each stat
        /// counts as its value minus 5, with 3 taken off the total. Example: level 4, stats 7, 6,
        /// 8, 5 give 6, minus 3 is 3; with 2 pearls the adjustment is 2 + 3 - 3 = 2, so the level
        /// becomes 6. The level is never lowered.
        /// </summary>
        private static void ValidateSkills(Player player) {
            //Sets the skill points for any black pearls in inventory
            int expectedLevel = player.stats.level;
            int addedValue = 0;
            for (int i = 0; i < player.stats.stat.Length; i++) {
                addedValue += player.stats.stat[i] - 5;
            }
            addedValue -= 3; //eyes/hair coloring
            int adjustment = player.equipment.GetItemCount("black_pearl", false) + addedValue - (expectedLevel - 1);
            if (adjustment > 0) {
                player.stats.level += adjustment;
            }
        }
    }
}
