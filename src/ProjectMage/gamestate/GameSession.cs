/*
 * Runs one play session as a state machine: choosing a mission at the home portal, warping between
 * map areas, running field missions, completing them, and the obliterated (death) flow. Update
 * advances shared timers, then runs UpdateWarp, then UpdateObliterated, then a switch on
 * missionState. The Start*Transition methods only arm a warp by setting worldWarpFrame to 3 and
 * choosing worldWarpArea. UpdateWarp later counts that down, loads the map, resets characters and
 * places the spawn, so a transition takes effect some updates after it is requested. A Save action
 * swaps the live map, mage and hazeburnt managers with saved copies, and a later Restore swaps
 * them back. Init must run before Update or Draw because it builds every manager.
 */
using Bestiary.monsters;
using Chronicler.dialog;
using Chronicler.missions;
using Common;
using ProjectMage.character;
using ProjectMage.gamestate.arenastate;
using ProjectMage.gamestate.chaosgifts;
using ProjectMage.gamestate.hazeburnt;
using ProjectMage.gamestate.mage;
using ProjectMage.gamestate.messageposts;
using ProjectMage.gamestate.outro;
using ProjectMage.gamestate.outro.credits;
using ProjectMage.hud;
using ProjectMage.loader;
using ProjectMage.map;
using ProjectMage.particles;
using ProjectMage.player;
using ProjectMage.player.menu;
using ProjectMage.player.menu.levels;
using ProjectMage.sfx;
using ProjectMage.storage;
using System;

namespace ProjectMage.gamestate
{
    /// <summary>
    /// Most state is in public fields that other code changes directly. Several methods reach the
    /// session through GameSessionMgr.gameSession instead of this, and those two refer to the same
    /// object only when that static field points at this instance.
    /// </summary>
    public class GameSession
    {
        /// <summary>
        /// One entry per rune slot, filled by UpdatePortal. It keeps the last rune seen in a slot,
        /// so a slot that empties to -1 can still draw that rune while its alpha fades out.
        /// </summary>
        public int[] runeSlotDraw;
        /// <summary>
        /// Alpha for each rune slot, kept in 0..1. UpdatePortal raises it at twice frameTime while
        /// the slot holds a rune and lowers it at the same rate once the slot is empty, so a full
        /// fade takes 0.5.
        /// </summary>
        public float[] runeSlotAlpha;
        /// <summary>
        /// Portal fade, clamped to 0..1. It rises while a mission is chosen or a warp is running
        /// and falls when no mission matches the runes.
        /// </summary>
        public float portalAlpha;
        /// <summary>
        /// Accumulates while the portal is active; each time it passes 0.5 it drops by 0.5 and the
        /// "portal" sound plays once at portalVec.
        /// </summary>
        public float portalSndFrame;
        /// <summary>
        /// Fades toward 1 while the main player's runes.coopState is non-zero and toward 0
        /// otherwise, at one unit per frameTime unit.
        /// </summary>
        public float coopPostAlpha;
        /// <summary>
        /// Index into PlayerMgr.player for the main player, used by the portal and obliterate
        /// logic.
        /// </summary>
        public int mainPlayerIdx;
        /// <summary>
        /// Index into MissionCatalog.mission, or -1 for no mission. In the NONE and CHOSEN states
        /// UpdatePortal overwrites it on every update from the current rune selection.
        /// </summary>
        public int activeMission;
        /// <summary>
        /// Holds one of the MISSION_STATE_* values and picks which per-state update runs in Update.
        /// </summary>
        public int missionState;
        /// <summary>
        /// Set when a warp lands in a mission whose completion flags the players already hold.
        /// Cleared at the start of every warp landing.
        /// </summary>
        private bool alreadyComplete;
        /// <summary>
        /// Destination for checkpoint travel, copied from a character's location by
        /// StartTravelTransition.
        /// </summary>
        public Vector2 checkpointTravel;
        /// <summary>
        /// Set to 30 by CompleteMission and counted down in Update without a floor clamp, so it can
        /// end slightly below zero.
        /// </summary>
        public float postMissionGraceFrame;
        public const int MISSION_STATE_NONE = 0;
        public const int MISSION_STATE_CHOSEN = 1;
        public const int MISSION_STATE_FIELD = 2;
        public const int MISSION_STATE_COMPLETE = 3;
        public const int MISSION_STATE_ENTER_PORTAL = 4;
        public const int MISSION_STATE_QUICKPLAY_SEARCHING = 5;
        /// <summary>
        /// These aliases give the same numbers as the state constants, so comparing against either
        /// name gives the same result.
        /// </summary>
        public const int MISSION_READY_TO_ACTIVATE = MISSION_STATE_CHOSEN;
        public const int MISSION_ACTIVATE_PORTAL = MISSION_STATE_ENTER_PORTAL;
        public const int MISSION_ACTIVATE_QUICKPLAY = MISSION_STATE_QUICKPLAY_SEARCHING;
        /// <summary>
        /// Warp countdown, armed at 3 by the transition methods. When it reaches 0 or below,
        /// UpdateWarp does the map switch. Checkpoint travel counts down at double rate, so it
        /// takes 1.5 instead of 3.
        /// </summary>
        public float worldWarpFrame;
        /// <summary>
        /// Fade-in after a warp lands. It is set to 2 and counted down in UpdateWarp, and when it
        /// runs out the parent mission for returning is picked.
        /// </summary>
        public float worldWarpOutFrame;
        /// <summary>
        /// Area of the map loaded last. UpdateWarp compares it to worldWarpArea to decide clearMap.
        /// Checkpoint travel copies it back into worldWarpArea so travel does not count as an area
        /// change.
        /// </summary>
        public int pWorldWarpArea;
        /// <summary>
        /// Destination area: 0 is home, other values are mission areas, and the two sentinels below
        /// are set by the menu and checkpoint travel transitions. The intro path in
        /// UpdateObliterated sets -1 directly.
        /// </summary>
        public int worldWarpArea;
        public int currentArea;
        public bool newGameWarp;
        /// <summary>
        /// Both sentinels are above any mission area number used here, so the switch in UpdateWarp
        /// can tell them apart from real areas.
        /// </summary>
        public const int WORLD_WARP_MENU = 100;
        public const int WORLD_WARP_CHECKPOINT_TRAVEL = 101;
        public MapMgr mapMgr;
        public MageMgr mageMgr;
        public GauntletMgr gauntletMgr;
        public HazeburntMgr hazeburntMgr;
        public MissionTierAdjustor missionTierAdjustor;
        public MapTrophies mapTrophies;
        public GameSessionBloom gameSessionBloom;
        public BossCandles bossCandles;
        /// <summary>
        /// Counts time spent in MISSION_STATE_COMPLETE. CompleteMission sets it back to 0.
        /// </summary>
        private float stateFrame;
        /// <summary>
        /// When true, the next warp landing keeps the mission's existing mages, refills their
        /// health and warps them back in, instead of resetting the mission and creating new mages.
        /// Transition methods clear it, so callers set it after starting the transition.
        /// </summary>
        public bool skipMageReset;
        public BigGameMessage bigGameMessage;
        public ArchMessage archMessage;
        /// <summary>
        /// Obliterate sets it to its start value and UpdateObliterated advances it. A negative
        /// start delays the death message until the value crosses zero.
        /// </summary>
        public float obliteratedFrame;
        /// <summary>
        /// One of the OBLITERATED_STATE_* values. Any value above NONE makes Update call
        /// UpdateObliterated, and every warp landing sets it back to NONE.
        /// </summary>
        public int obliteratedState;
        public float kickOthersFrame;
        /// <summary>
        /// Starts at the same value as obliteratedFrame. It advances only while invaders are
        /// present on a host or remote co-op peer, and drives the kick at 15 and the lobby leave at
        /// 20.
        /// </summary>
        public float waitingForInvadersFrame;
        public const int OBLITERATED_STATE_NONE = 0;
        public const int OBLITERATED_STATE_START = 1;
        public const int OBLITERATED_STATE_DEAD = 2;
        /// <summary>
        /// World position used for the portal sounds and as the pull target for characters in the
        /// "portal" animation.
        /// </summary>
        public Vector2 portalVec;
        /// <summary>
        /// Drives the camera pull-out while entering a portal. It grows with frameTime and stops
        /// growing once it reaches 3.
        /// </summary>
        public float portalFrame;
        /// <summary>
        /// Worked out once after each warp in UpdatePortal: true when the "swamp_unlock" flag is
        /// held and "hiero_talk1" is not.
        /// </summary>
        public bool closedRunes;
        /// <summary>
        /// Set at the end of every warp landing, so closedRunes is worked out again on the next
        /// portal update.
        /// </summary>
        public bool needsCheckClosed;
        /// <summary>
        /// Cleared on every warp landing.
        /// </summary>
        public bool pvpMode;
        public float roamingMageHintFrame;
        public int revives;
        public Tutorial gameSessionTutorial;
        /// <summary>
        /// When true, the next warp landing spawns at checkpointLoc and keeps faction stats. Every
        /// Start*Transition method clears it, so callers set it after starting the transition.
        /// </summary>
        public bool usingCheckpoint;
        /// <summary>
        /// Cleared when a warp loads a map path that differs from the one already loaded, so a
        /// checkpoint only lasts on its own map.
        /// </summary>
        public bool hasCheckpoint;
        public Vector2 checkpointLoc;
        /// <summary>
        /// Restock countdown. While it is above 0, Update lowers it, spawns particles above 1.5,
        /// and may move the player when it crosses 1.5.
        /// </summary>
        public float checkpointRestockFrame;
        /// <summary>
        /// Value of checkpointRestockFrame before this update's decrement. Comparing the two
        /// detects the 1.5 crossing exactly once.
        /// </summary>
        public float pCheckpointRestockFrame;
        /// <summary>
        /// When set, the main character (and a local co-op partner) is moved to checkpointWarpLoc
        /// as the restock timer passes 1.5.
        /// </summary>
        public bool warpPlayerOnRestock;
        public Vector2 checkpointWarpLoc;
        public int checkpointWarpFace;
        /// <summary>
        /// Luna countdown, started at 7 by SetLuna. Its end triggers the character pass in Update,
        /// and GetLunaAlpha derives the overlay alpha from it.
        /// </summary>
        public float lunaFrame;
        private ColosseumDraw colosseumDraw = new ColosseumDraw();
        /// <summary>
        /// Pending Save/Restore action. StartTransition records it and UpdateWarp consumes it when
        /// the warp lands, then sets it back to None.
        /// </summary>
        private GameStateAction gameStateAction;
        /// <summary>
        /// Main character location captured at Save. On Restore it becomes the spawn point for host
        /// and remote co-op peers.
        /// </summary>
        private Vector2 savedLoc;
        private int savedMissionState;
        public int savedActiveMission;
        private int savedSwitchMissionParentIdx;
        /// <summary>
        /// The saved managers swap places with the live ones. After a Save these fields hold the
        /// world that was left, and the live fields hold the newly loaded map.
        /// </summary>
        private MapMgr savedMapMgr;
        private MageMgr savedMageMgr;
        private HazeburntMgr savedHazeburntMgr;
        public MessagePostMgr messagePostMgr;
        public ChaosGiftMgr chaosGiftMgr;
        /// <summary>
        /// Set when a warp lands in a mission of type 1 or 2. It stays -1 until then.
        /// </summary>
        public int mostRecentMainHuntMissionIdx = -1;
        /// <summary>
        /// Monster index of the last target in that mission that is not flagged 19 or 20, or -1 if
        /// none qualifies.
        /// </summary>
        public int mostRecentMainHuntTargetMonsterIdx = -1;
        /// <summary>
        /// Parent mission to return to when a side mission finishes, or -1. While it is set, a warp
        /// landing leaves the players' health and position alone unless a checkpoint is in use.
        /// </summary>
        public int switchMissionParentIdx = -1;
        public BossSplash bossSplash;
        /// <summary>
        /// Exchanges the values of the two variables. The Save and Restore paths use it to swap a
        /// live manager with its saved counterpart.
        /// </summary>
        private void SwapStates<T>(ref T state, ref T state2)
        {
            T temp = state;
            state = state2;
            state2 = temp;
        }

        /// <summary>
        /// Changed only through SetHazePhase.
        /// </summary>
        public GameSession.HazePhaseMode HazeMode { get; private set; }

        /// <summary>
        /// Set by SetHazePhase. Only the host counts it down in Update and broadcasts the change
        /// once when it reaches 0.
        /// </summary>
        public float HazePhaseFrame { get; private set; }

        /// <summary>
        /// Builds every manager and array that Update, Draw and UpdateWarp use without null checks,
        /// so it must run first.
        /// </summary>
        public void Init(ContentManager content)
        {
            // Five entries. UpdatePortal indexes these by the player's runeSlot positions, so
            // runeSlot must not have more than five entries.
            runeSlotDraw = new int[5];
            runeSlotAlpha = new float[5];
            mapMgr = new MapMgr(content);
            mageMgr = new MageMgr();
            bigGameMessage = new BigGameMessage();
            bossSplash = new BossSplash();
            archMessage = new ArchMessage();
            hazeburntMgr = new HazeburntMgr();
            missionTierAdjustor = new MissionTierAdjustor(this);
            gameSessionTutorial = new Tutorial(1);
            gameSessionBloom = new GameSessionBloom(this);
            bossCandles = new BossCandles();
            // The saved managers are built up front so the first Save has objects to swap with the
            // live ones.
            savedMapMgr = new MapMgr(content);
            savedMageMgr = new MageMgr();
            savedHazeburntMgr = new HazeburntMgr();
            messagePostMgr = new MessagePostMgr();
            chaosGiftMgr = new ChaosGiftMgr();
            mapTrophies = new MapTrophies();
            gauntletMgr = new GauntletMgr();
        }

        /// <summary>
        /// Follows a full cosine cycle over 3 units of checkpointRestockFrame: 0 at 3, 0.5 at 2.25,
        /// 1 at 1.5, back to 0.5 at 0.75 and 0 at 0. The peak at 1.5 is the same moment Update uses
        /// to move the player.
        /// </summary>
        public float GetRestockProgress()
        {
            return 0.5f - (float)Math.Cos((double)(checkpointRestockFrame / 3f * 6.2831855f)) * 0.5f;
        }

        /// <summary>
        /// Half a sine cycle over the same 3 units: 0 at 3 and 0, 1 at 1.5. For example a frame of
        /// 0.75 gives about 0.707.
        /// </summary>
        public float GetRestockSpeed()
        {
            return (float)Math.Sin((double)(checkpointRestockFrame / 3f * 3.1415927f));
        }

        /// <summary>
        /// Draws the overlay layers in a fixed order: big message, boss splash, arch message,
        /// tutorial, then the colosseum. Later layers draw over earlier ones.
        /// </summary>
        public void Draw()
        {
            Player mainPlayer = PlayerMgr.GetMainPlayer();

            if (bigGameMessage.messageState.messageType != BigGameMessage.MessageType.None)
            {
                // A main player with no faction gets the Dawnlight styling for the big message.
                bigGameMessage.Draw((int)mainPlayer.faction.GetFaction() == (int)PlayerFactions.None ? PlayerFactions.Dawnlight : mainPlayer.faction.GetFaction());
            }
            if (bossSplash.active)
            {
                bossSplash.DrawFore();
            }
            if (archMessage.active)
            {
                archMessage.Draw();
            }
            // The tutorial is drawn only while its message alpha is above zero, inside its own
            // alpha sprite batch that is ended right after.
            if ((double)gameSessionTutorial.messageAlpha > 0.0)
            {
                SpriteTools.BeginAlpha();
                gameSessionTutorial.Draw();
                SpriteTools.End();
            }
            if (ColosseumMgr.IsActive)
            {
                colosseumDraw.Draw();
            }
        }

        /// <summary>
        /// Starts the death flow only from OBLITERATED_STATE_NONE, so further calls during an
        /// obliteration are ignored until a warp resets the state. A frame of zero or more shows
        /// the message at once. A negative frame, such as -2, enters START, and the message waits
        /// until UpdateObliterated carries the frame above zero.
        /// </summary>
        public void Obliterate(float frame = 0f)
        {
            if (obliteratedState == OBLITERATED_STATE_NONE)
            {
                // Menus for both players are closed before the failure message appears.
                PlayerMenu.CloseAllNonHudBothPlayers();
                obliteratedFrame = frame;
                waitingForInvadersFrame = frame;
                if (frame >= 0)
                {
                    bigGameMessage.Add(3, -1);
                    obliteratedState = OBLITERATED_STATE_DEAD;
                }
                else
                {
                    obliteratedState = OBLITERATED_STATE_START;

                }
                // Any pending lobby or player search is cancelled, and the failure is reported to
                // telemetry.
                NetworkMgr.Instance.CancelFindLobbyOrPlayer();

                Telemetry.Instance.MissionFailed();
                GameConsole.WriteLine("Obliterate");
            }
        }

        /// <summary>
        /// Every timed step compares the value before and after adding frameTime (last &lt; T and
        /// now &gt;= T), so each step fires on exactly one update however large frameTime is.
        /// </summary>
        private void UpdateObliterated(float frameTime)
        {
            float lastObliteratedFrame = obliteratedFrame;
            obliteratedFrame += frameTime;
            // Only the host or a remote co-op peer deals with invaders that are still connected.
            if (NetworkMgr.Instance.IsHost() || NetworkMgr.Instance.IsRemoteCoopMode())
            {
                if (NetworkMgr.Instance.HasInvaders())
                {
                    float lastWaitingForInvaderFrame = waitingForInvadersFrame;
                    waitingForInvadersFrame += frameTime;
                    // After 15 the non-co-op players are kicked. If invaders remain at 20 the
                    // lobby is left.
                    if (lastWaitingForInvaderFrame < 15f && waitingForInvadersFrame >= 15f)
                    {
                        NetworkMgr.Instance.LogError("Invader hasn't left after oblierate. Kicking.", Telemetry.LogSeverities.Error);
                        
                        NetworkMgr.Instance.KickNonCoopPlayers(0);
                    }
                    if (lastWaitingForInvaderFrame < 20f && waitingForInvadersFrame >= 20f)
                    {
                        NetworkMgr.Instance.LogError("Invader still hasn't left after oblierate. Leaving network.", Telemetry.LogSeverities.Fatal);
                        NetworkMgr.Instance.LeaveLobby(false);
                    }

                    // While invaders remain, a frame that reaches or crosses 0 is pinned back to
                    // 0. The START transition below needs the frame above 0, and the 4 threshold
                    // is never reached, so the message and outcome wait until the invaders are
                    // gone. Obliterate(0), for example, stays at 0 until HasInvaders is false.
                    if (lastObliteratedFrame <= 0f && obliteratedFrame >= 0f)
                    {
                        obliteratedFrame = lastObliteratedFrame = 0f;
                    }
                }
            }
            // A delayed obliteration shows the death message when the frame first rises above 0.
            if (obliteratedState == OBLITERATED_STATE_START && lastObliteratedFrame <= 0f && obliteratedFrame > 0f)
            {
                bigGameMessage.Add(3, -1);
                obliteratedState = OBLITERATED_STATE_DEAD;
            }
            // The outcome is decided once, 4 units after the frame passed 0.
            if (lastObliteratedFrame < 4f && obliteratedFrame >= 4f)
            {
                Player p = PlayerMgr.player[GameSessionMgr.gameSession.mainPlayerIdx];
                // Menu screens 11 and 48 are fetched by screen number and cast to their level
                // types.
                LevelChoice levelObliterateChoice = (LevelChoice)p.menu.GetLevelByScreen(11);
                LevelThreeChoice levelObliterateThreeChoice = (LevelThreeChoice)p.menu.GetLevelByScreen(48);
                bool showMenu = true;
                bool showThreeMenu = false;

                // During the intro the warp is armed directly, without StartTransition, so
                // activeMission and the checkpoint fields are left as they are. Phase below 3
                // warps to area -1. Later phases warp home and mark the player hazeburnt.
                if (IntroManager.active)
                {
                    if (IntroManager.phase < 3)
                    {
                        worldWarpFrame = 3.0f;
                        worldWarpArea = -1;
                    }
                    else
                    {
                        worldWarpFrame = 3.0f;
                        worldWarpArea = 0;
                        SetHazeburnt(p);
                    }
                    showMenu = false;
                }
                else if (!NetworkMgr.Instance.IsHost() && !NetworkMgr.Instance.IsRemoteCoopMode() ||
                    PlayerMgr.GetMainPlayer().GetCharacter().dyingFrame == 0f)
                {
                    showMenu = false;
                }
                else
                {
                    // In a field mission the outcome depends on the mission type: type 0 revives
                    // through a transition, type 6 abandons to a parent hunt, and any other type
                    // shows a three-option choice menu.
                    if (this.activeMission > -1 && missionState == MISSION_STATE_FIELD)
                    {
                        Mission currentMission = MissionCatalog.mission[activeMission];
                        bool missionIsStory = currentMission.GetMissionType() == 0;
                        bool missionIsArenaStory = (currentMission.GetMissionType() == 6);

                        if (missionIsStory)
                        {
                            if (NetworkMgr.Instance.IsHost() )
                            {
                                ReviveAfterObliterate();
                                // After starting the revive, a host in a lobby that is not remote
                                // co-op leaves it once every co-op player is hazeburnt or dead.
                                if (NetworkMgr.Instance.IsInLobby() && !NetworkMgr.Instance.IsRemoteCoopMode() && PlayerMgr.GetAllCoopPlayersHazeburntOrDead())
                                {
                                    NetworkMgr.Instance.LeaveLobby(false);
                                }
                            }
                            if (NetworkMgr.Instance.IsRemoteCoopMode() )
                            {
                                // A remote co-op peer sends the same transition to the other side
                                // instead of running it locally.
                                NetworkEvents.OnGoToMission(GameSessionMgr.gameSession.activeMission, NetworkEvents.MissionTransitionType.ReviveAfterObliterate);
                            }
                            showMenu = false;
                        }
                        else if (missionIsArenaStory)
                        {
                            int huntIdx = -1;
                            // The loop has no break, so the last mission in the catalog with area
                            // 7 and type 0 is used as the hunt to return to.
                            for (int i = 0; i < MissionCatalog.mission.Count; i++)
                            {
                                Mission temp = MissionCatalog.mission[i];
                                if (temp.area == 7 && temp.GetMissionType() == 0)
                                {
                                    huntIdx = i;
                                }
                            }
                            if (huntIdx > -1)
                            {
                                if (NetworkMgr.Instance.IsHost())
                                {
                                    GameSessionMgr.gameSession.AbandonHunt(huntIdx);
                                }
                                if (NetworkMgr.Instance.IsRemoteCoopMode() )
                                {
                                    NetworkEvents.OnGoToMission(huntIdx, NetworkEvents.MissionTransitionType.AbandonHunt);
                                }
                            }
                            showMenu = false;
                        }
                        else
                        {
                            // Only this branch leaves showMenu true, so the choice menu is
                            // activated after the menus are closed below.
                            levelObliterateChoice.SetChoice(1, DialogMgr.GetLocStr(1122), DialogMgr.GetLocStr(567), DialogMgr.GetLocStr(330));
                        }

                        // In every field-mission branch the player, and any co-op partner, ends up
                        // hazeburnt.
                        SetHazeburnt(p);
                    }
                    else
                    {
                        // Outside a field mission the host sends everyone home and saves, and a
                        // remote co-op peer forwards the ReturnHome transition.
                        if (NetworkMgr.Instance.IsHost())
                        {
                            GameSessionMgr.gameSession.StartHomeTransition();
                            StorageJobMgr.SaveAllLocal();
                        }
                        if (NetworkMgr.Instance.IsRemoteCoopMode())
                        {
                            NetworkEvents.OnGoToMission(GameSessionMgr.gameSession.activeMission, NetworkEvents.MissionTransitionType.ReturnHome);
                        }

                        showMenu = false;
                        SetHazeburnt(p);
                    }
                }
                                
                // Menus are closed again right before activation, so the choice menu opens with no
                // other non-HUD menu on top of it.
                PlayerMenu.CloseAllNonHudBothPlayers();
                if (showMenu)
                {
                    levelObliterateChoice.Activate();
                }
                else if (showThreeMenu)
                {
                    levelObliterateThreeChoice.Activate();
                }
            }

            // In the field state (2 is MISSION_STATE_FIELD) a frame above 10 is pulled back to 9,
            // so the value stays between 9 and 10 and cannot cross any threshold again. Outside
            // that state it keeps growing.
            if (this.obliteratedFrame > 10f && missionState == 2)
            {
                this.obliteratedFrame = 9f;
            }
        }

        /// <summary>
        /// Sets the hazeburnt stat on the given player and, in local or remote co-op, on the co-op
        /// partner too.
        /// </summary>
        private void SetHazeburnt (Player p)
        {
            p.stats.hazeburnt = true;
            if (PlayerMgr.IsLocalOrRemoteCoopMode())
            {
                PlayerMgr.GetLocalOrRemoteCoopPlayer().stats.hazeburnt = true;
            }
        }
        public bool IsLuna()
        {
            return lunaFrame > 0f;
        }

        /// <summary>
        /// Starts a 7-unit luna period. Update counts it down and runs the end-of-luna character
        /// pass when it reaches 0.
        /// </summary>
        public void SetLuna()
        {
            lunaFrame = 7f;
        }
        /// <summary>
        /// Folds the countdown so both ends of the 7-unit span give the same curve: time is the
        /// distance from the nearer end. It climbs to 2 by 0.5, drops back to 1 by 1, stays at 1,
        /// and is then scaled by 0.3. For example, lunaFrame 6.75 gives time 0.25, alpha 1, result
        /// 0.3. A time of exactly 0.5 gives the peak of 0.6.
        /// </summary>
        public float GetLunaAlpha()
        {
            float fullTime = 7f;
            float alpha = 1f;
            float time = this.lunaFrame > fullTime / 2f ? fullTime - this.lunaFrame : this.lunaFrame;
            if (time < 0.5f)
            {
                alpha = time * 4f;
            }
            else if (time < 1f)
            {
                alpha = 2f - (time - 0.5f) * 2f;
            }
            else
            {
                alpha = 1f;
            }
            return alpha * 0.3f;
        }
        /// <summary>
        /// Shared managers update first, then the warp, then the obliterated flow, the timers, the
        /// portal sound and the per-state work. Only the host runs the hazeburnt update and the
        /// haze countdown.
        /// </summary>
        public void Update(float frameTime)
        {
            int keyToClose = -1;
            mageMgr.Update(frameTime);
            // Hazeburnt charges are topped up on every peer, while the hazeburnt manager's full
            // update runs only on the host.
            hazeburntMgr.AutoAddCharges();
            if (NetworkMgr.Instance.IsHost())
            {
                hazeburntMgr.Update(frameTime);
                if (HazePhaseFrame > 0)
                {
                    HazePhaseFrame -= frameTime;
                    if (HazePhaseFrame <= 0)
                    {
                        NetworkEvents.OnHazeHuntChanged();
                    }
                }
            }

            archMessage.Update(frameTime);
            bigGameMessage.Update(frameTime);
            messagePostMgr.Update(frameTime);
            chaosGiftMgr.Update(frameTime);

            // UpdateWarp runs before the obliterated check because a warp landing sets
            // obliteratedState to NONE, so a map change during a death stops UpdateObliterated on
            // that same update.
            UpdateWarp(frameTime);
            if (obliteratedState > OBLITERATED_STATE_NONE)
            {
                UpdateObliterated(frameTime);
            }
            
            if (postMissionGraceFrame > 0)
            {
                postMissionGraceFrame -= frameTime;
            }

            float lastFrame;
            // The restock timer counts down to 0. At the 1.5 crossing the main character is placed
            // at the checkpoint warp location, with its state and camera reset.
            if (checkpointRestockFrame > 0f)
            {
                lastFrame = checkpointRestockFrame;
                pCheckpointRestockFrame = checkpointRestockFrame;
                checkpointRestockFrame -= frameTime;
                if (warpPlayerOnRestock && pCheckpointRestockFrame > 1.5f && checkpointRestockFrame <= 1.5f)
                {
                    Character c = PlayerMgr.GetMainPlayer().GetCharacter();
                    c.loc = checkpointWarpLoc;
                    c.face = checkpointWarpFace;
                    c.state = 0;
                    PlayerMgr.GetMainPlayer().camMgr.scroll = c.loc;
                    ScrollManager.scroll = c.loc;
                    // A character already in the "fullrestock" animation keeps it; any other is
                    // switched to "land".
                    if (c.anim.animName != "fullrestock")
                    {
                        c.anim.SetAnim("land", false, true);
                    }

                    if (PlayerMgr.IsLocalCoopMode())
                    {
                        Character d = PlayerMgr.GetLocalCoopPlayer().GetCharacter();
                        // The local co-op partner lands 200 units to one side of the checkpoint,
                        // on the side chosen by the main character's face value, and gets the
                        // other face value.
                        d.loc = checkpointWarpLoc + new Vector2(200 * (c.face == 1 ? 1 : -1), 0);
                        d.face = c.face == 1 ? 0 : 1;
                        d.state = 0;
                        if (d.anim.animName != "fullrestock")
                        {
                            d.anim.SetAnim("land", false, true);
                        }
                    }
                }
                // One particle spawns each time the timer times 30 drops to a new integer, about
                // 30 per unit while above 1.5. For example, 2.00 gives 60 and 1.98 gives 59, so
                // one spawns.
                if (checkpointRestockFrame > 1.5f && (int)(lastFrame * 30f) != (int)(checkpointRestockFrame * 30f))
                {
                    ParticleManager.AddNormalParticle(104, ScrollManager.scroll + Rand.GetRandomVec2(-500f, 1500f, -500f, 500f), Rand.GetRandomVec2(-1000f, -500f, -10f, 10f), 0f, 0f, 0, 0, -1);
                }
            }
            float gameSpeedFactor;

            if (lunaFrame > 0)                
            {
                gameSpeedFactor = 1f;

                // While a partial-unlock message is queued or showing, the luna countdown runs at
                // half speed, so the 7-unit period lasts longer.
                if ( (GameSessionMgr.gameSession.bigGameMessage.queuedPartialUnlock != null && GameSessionMgr.gameSession.bigGameMessage.queuedPartialUnlock.Count > 0) ||
                    GameSessionMgr.gameSession.bigGameMessage.messageState.messageType == BigGameMessage.MessageType.PartialUnlock)
                {
                    gameSpeedFactor = 0.5f;
                }
                else
                {
                    gameSpeedFactor = 1f;
                }

                lunaFrame -= frameTime * gameSpeedFactor;
                // When luna ends, every existing character is checked: type 3 monsters with flag 2
                // play "switch", and type 0 or 1 monsters in state 0 run their falloff check.
                if (lunaFrame <= 0f)
                {
                    for (int i = 0; i < CharMgr.character.Length; i++)
                    {
                        if (CharMgr.character[i].exists)
                        {
                            Character c = CharMgr.character[i];
                            MonsterDef def = MonsterCatalog.monsterDef[c.monsterIdx];
                            if (def.type == 3)
                            {
                                if (def.flags.Contains(2))
                                {
                                    c.anim.SetAnim("switch", false, true);
                                }
                            }
                            else if (def.type == 1 || def.type == 0)
                            {
                                if (c.state == 0)
                                {
                                    c.update.CheckFalloff(def);
                                }
                            }
                        }
                    }
                }
            }
            // While a mission is chosen, the portal is being entered, or quickplay is searching,
            // the portal sound repeats every 0.5 at portalVec.
            int state = missionState;
            if (state == MISSION_STATE_CHOSEN || state == MISSION_STATE_ENTER_PORTAL || state == MISSION_STATE_QUICKPLAY_SEARCHING)
            {
                portalSndFrame += frameTime;
                if (portalSndFrame > 0.5f)
                {
                    portalSndFrame -= 0.5f;
                    Sound.PlaySnd(Sound.sfxIdx, "portal", portalVec);
                }
                // A portal entry goes back to NONE once no warp countdown is running.
                if (missionState == MISSION_STATE_ENTER_PORTAL && worldWarpFrame <= 0f)
                {
                    missionState = MISSION_STATE_NONE;
                }
            }
            // During a warp, during the warp-out fade, or while quickplay searches, the per-state
            // switch below is skipped, so field missions cannot complete and the portal selection
            // stays frozen.
            if (worldWarpFrame > 0 || worldWarpOutFrame > 0 || missionState == MISSION_STATE_QUICKPLAY_SEARCHING)
            {
                if (missionState == MISSION_STATE_ENTER_PORTAL || missionState == MISSION_STATE_QUICKPLAY_SEARCHING)
                {
                    // Each active player's camera pulls up 50 units and zooms out by 1 for every
                    // unit of portalFrame. For example, at portalFrame 2 the focus sits 200 above
                    // the character with zoom -13.
                    float lastPt = portalFrame;
                    if (portalFrame < 3f)
                    {
                        portalFrame += frameTime;
                    }
                    // The warp-out sound plays once, when portalFrame crosses 1.5 during a portal
                    // entry.
                    if (missionState == MISSION_STATE_ENTER_PORTAL && lastPt < 1.5f && portalFrame >= 1.5f)
                    {
                        Sound.PlaySnd(Sound.sfxIdx, "pwarpout", portalVec);
                    }
                    for (int i = 0; i < PlayerMgr.player.Length; i++)
                    {
                        Player p = PlayerMgr.player[i];
                        if (p.active && p.charIdx > -1)
                        {
                            Character c = CharMgr.character[PlayerMgr.player[i].charIdx];
                            p.camMgr.focusPoint = 0.5f;
                            p.camMgr.focusVec = c.loc + new Vector2(0, -100 - portalFrame * 50);
                            p.camMgr.focusZoom = -15f + portalFrame;
                            if (c.anim.animName == "portal")
                            {
                                // A character in the "portal" animation gets a horizontal
                                // trajectory equal to its x offset from the portal, which moves it
                                // toward portalVec.
                                c.traj.X = portalVec.X - c.loc.X;
                            }
                        }
                    }
                }
                // The portal fades fully in during a warp even if no mission was chosen.
                if (portalAlpha < 1f)
                {
                    portalAlpha += frameTime;
                    if (portalAlpha > 1f)
                    {
                        portalAlpha = 1f;
                    }
                }
            }
            else
            {
                // The COMPLETE state only advances stateFrame. The portal is only updated in NONE
                // and CHOSEN, where UpdatePortal may move between those two states.
                switch (missionState)
                {
                    case MISSION_STATE_FIELD:
                        UpdateFieldMission(frameTime);
                        break;
                    case MISSION_STATE_COMPLETE:
                        {
                            stateFrame += frameTime;
                            break;
                        }
                    case MISSION_STATE_NONE:
                    case MISSION_STATE_CHOSEN:
                        UpdatePortal(frameTime);
                        break;
                }
            }
            gameSessionTutorial.Update(frameTime, keyToClose);
        }

        /// <summary>
        /// Decides once per update whether the active field mission is finished, and completes it
        /// on the host.
        /// </summary>
        void UpdateFieldMission(float frameTime)
        {
            if (activeMission > -1 && activeMission < MissionCatalog.mission.Count)
            {
                Mission mission = MissionCatalog.mission[activeMission];

                // showMenu means "complete". Types 0 and 6 start at false, so they can only
                // complete through the flag fields below. Other types complete when every target
                // not flagged 19 or 20 has its kill count at or above its target count.
                bool showMenu = true;
                if (mission.GetMissionType() == 0)
                {
                    showMenu = false;
                }

                if (mission.GetMissionType() == 6)
                {
                    showMenu = false;
                    // Gauntlet missions also advance the gauntlet. Phase 1 shows message 2 once
                    // and moves the phase to 2.
                    gauntletMgr.Update(frameTime);
                    if (gauntletMgr.phase == 1)
                    {
                        this.bigGameMessage.Add(2, -1);
                        gauntletMgr.phase = 2;
                    }
                }

                foreach (MissionTarget target in mission.target)
                {
                    if (!target.targetFlags.Contains(20))
                    {
                        if (!target.targetFlags.Contains(19))
                        {
                            if (target.targetKillCount < target.targetCount)
                            {
                                showMenu = false;
                                break;
                            }
                        }
                    }
                }

                // When completion flag field 18 is set, it decides completion alone: the mission
                // is complete only if the players hold that flag, or the fallback flag in field
                // 22, whatever the target counts are.
                if (mission.fields.missionField[18].strData != "")
                {
                    showMenu = false;
                    if (PlayerMgr.HasFlag(mission.fields.missionField[18].strData, false))
                    {
                        showMenu = true;
                    }
                    else if (mission.fields.missionField[22].strData != "" && PlayerMgr.HasFlag(mission.fields.missionField[22].strData, false))
                    {
                        showMenu = true;
                    }
                }

                // complete mission
                if (showMenu && NetworkMgr.Instance.IsHost())
                {
                    NetworkEvents.OnMissionComplete(activeMission);
                    this.CompleteMission(activeMission);
                    // A gauntlet mission clears the parent link, so finishing it never starts a
                    // return to a parent mission.
                    if (GauntletMgr.IsActive)
                    {
                        switchMissionParentIdx = -1;
                    }
                    // For a side mission with a parent, the host starts the switch back to the
                    // parent and tells the other peers with ReturnToParent.
                    if (switchMissionParentIdx > -1 && NetworkMgr.Instance.IsHost() )
                    {
                        int uMissionIdx = switchMissionParentIdx;
                        StartParentTransition(uMissionIdx);
                        NetworkEvents.OnGoToMission(uMissionIdx, NetworkEvents.MissionTransitionType.ReturnToParent);
                    }
                }
            }
        }

        public int GetUmbraHuntCharIdx()
        {
            int charIdx = -1;
            return charIdx;
        }

        /// <summary>
        /// Marks a mission done: shows message 2, queues unlock notices, sets state COMPLETE with a
        /// 30-unit grace period, sets the players' mission flags and completion records, and
        /// reports success.
        /// </summary>
        public void CompleteMission(int missionIdx)
        {
            Mission mission = MissionCatalog.mission[missionIdx];
            bigGameMessage.Add(2, -1);
            // Unlock notices appear only on the first completion. The mission flag is checked here
            // before SetPlayersMissionFlags sets it below, and a mission with no unlocks adds
            // nothing.
            if (!PlayerMgr.HasMissionFlag(mission, false) && mission.unlocks.Count > 0)
            {
                foreach (string unlockedMission in mission.unlocks)
                {
                    // Unlock names that do not resolve (index -1) are skipped, as are missions the
                    // main player already has available or completed.
                    int unlockedMissionIdx = MissionCatalog.GetMissionIdxFromStr(unlockedMission);
                    if (unlockedMissionIdx > -1 && !PlayerMgr.GetMainPlayer().missions.availableMissions.Contains(unlockedMissionIdx) && !PlayerMgr.GetMainPlayer().missions.completedMissions.Contains(unlockedMissionIdx))
                    {
                        bigGameMessage.AddUnlock(unlockedMissionIdx);
                    }
                }
            }
            missionState = GameSession.MISSION_STATE_COMPLETE;
            postMissionGraceFrame = 30f;
            PlayerMgr.SetPlayersMissionFlags(mission, 0, true);
            PlayerMgr.CompleteMission(activeMission);
            Telemetry.Instance.MissionSuccess();
            stateFrame = 0f;
        }

        /// <summary>
        /// Maps the player's faction to a lowercase key and returns the first mission whose field
        /// 20 holds that key. Factions without a key, None for example, return -1, as does a key
        /// that no mission matches.
        /// </summary>
        public int GetFactionQuickplayMissionIdx(Player p)
        {
            string faction = null;

            PlayerFactions factionId = p.faction.GetFaction();
            switch (factionId)
            {
                case PlayerFactions.BlueHeart:
                    faction = "blueheart";
                    break;
                case PlayerFactions.Dawnlight:
                    faction = "dawnlight";
                    break;
                case PlayerFactions.Shroud:
                    faction = "shroud";
                    break;
                case PlayerFactions.Sheriff:
                    faction = "sheriff";
                    break;
                case PlayerFactions.Oathbound:
                    faction = "oathbound";
                    break;
                case PlayerFactions.ChaosEater:
                    faction = "chaos";
                    break;
                case PlayerFactions.Shadow:
                    faction = "shadow";
                    break;
            }

            if (faction == null)
            {
                return -1;
            }

            for (int i = 0; i < MissionCatalog.mission.Count; i++)
            {
                if (MissionCatalog.mission[i].fields.missionField[20].strData == faction)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Runs at the home portal: fades the co-op post and the rune slots, then picks the mission
        /// that matches the current runes and sets CHOSEN or NONE.
        /// </summary>
        private void UpdatePortal(float frameTime)
        {
            Player p = PlayerMgr.player[mainPlayerIdx];

            if (p.runes.coopState != 0)
            {
                if (coopPostAlpha < 1)
                {
                    coopPostAlpha += frameTime;
                    if (coopPostAlpha > 1)
                    {
                        coopPostAlpha = 1;
                    }
                }
            }
            else
            {
                if (coopPostAlpha > 0)
                {
                    coopPostAlpha -= frameTime;
                    if (coopPostAlpha < 0)
                    {
                        coopPostAlpha = 0;
                    }
                }
            }

            // Uses last update's activeMission, so "portalon" plays only when the selection goes
            // from no mission to a mission.
            bool lastMissionChosen = (activeMission != -1);
            bool foundMissionChosen = false;
            int chosenMission = -1;
            // With no rune slot array nothing can match, so activeMission becomes -1 and the state
            // becomes NONE.
            if (p.runes.runeSlot != null)
            {
                for (int j = 0; j < p.runes.runeSlot.Length; j++)
                {
                    if (p.runes.runeSlot[j] > -1)
                    {
                        runeSlotDraw[j] = p.runes.runeSlot[j];
                        if (runeSlotAlpha[j] < 1)
                        {
                            runeSlotAlpha[j] += frameTime * 2f;
                            if (runeSlotAlpha[j] > 1)
                            {
                                runeSlotAlpha[j] = 1f;
                            }
                        }
                    }
                    else
                    {
                        if (runeSlotAlpha[j] > 0)
                        {
                            runeSlotAlpha[j] -= frameTime * 2f;
                            if (runeSlotAlpha[j] < 0)
                            {
                                runeSlotAlpha[j] = 0;
                            }
                        }
                    }
                }
                // The first available mission whose runes match the slots wins. Only the first
                // runes.Length slots are compared, so a mission with runes {2, 0} matches slots
                // starting 2, 0 whatever follows, and a mission with no runes matches anything.
                // Type 5 missions are never picked here.
                for (int i = 0; i < p.missions.availableMissions.Count; i++)
                {
                    Mission mission = MissionCatalog.mission[p.missions.availableMissions[i]];
                    bool noRunes = true;

                    if (mission.GetMissionType() == 5 )
                    {
                        noRunes = false;
                    }

                    if (noRunes)
                    {
                        for (int j = 0; j < mission.runes.Length; j++)
                        {
                            if (mission.runes[j] != p.runes.runeSlot[j])
                            {
                                noRunes = false;
                                break;
                            }
                        }
                    }
                    if (noRunes)
                    {
                        foundMissionChosen = true;
                        if (!lastMissionChosen)
                        {
                            Sound.PlaySnd(Sound.sfxIdx, "portalon", portalVec);
                        }
                        chosenMission = p.missions.availableMissions[i];
                        break;
                    }
                }
            }
            // activeMission is rewritten on every portal update, so it always reflects the current
            // rune selection while at the portal.
            activeMission = chosenMission;
            if (foundMissionChosen)
            {
                missionState = MISSION_STATE_CHOSEN;
                if (portalAlpha < 1)
                {
                    portalAlpha += frameTime;
                    if (portalAlpha > 1)
                    {
                        portalAlpha = 1;
                    }
                }
            }
            else
            {
                missionState = MISSION_STATE_NONE;
                if (portalAlpha > 0)
                {
                    portalAlpha -= frameTime;
                    if (portalAlpha < 0)
                    {
                        portalAlpha = 0;
                    }
                }
            }
            // The closed-runes flag is worked out again only on the first portal update after a
            // warp.
            if (needsCheckClosed)
            {
                if (PlayerMgr.HasFlag("swamp_unlock", false))
                {
                    closedRunes = true;
                    if (PlayerMgr.HasFlag("hiero_talk1", false))
                    {
                        closedRunes = false;
                    }                   
                }
                else
                {
                    closedRunes = false;
                }
                needsCheckClosed = false;
            }
        }

        /// <summary>
        /// Arriving home sets, on the players, the flag named in field 21 of each completed mission
        /// that has one.
        /// </summary>
        private void SetHomeFlags()
        {
            foreach (int completedIdx in PlayerMgr.GetMainPlayer().missions.completedMissions)
            {
                Mission mission = MissionCatalog.mission[completedIdx];
                if (mission.fields.missionField[21].strData != "")
                {
                    PlayerMgr.SetPlayersFlags(mission.fields.missionField[21].strData, 0, false);
                }
            }
        }

        /// <summary>
        /// Counts down an armed warp and, when it runs out, does the whole landing: the menu exit,
        /// checkpoint travel, or a map load followed by resetting players, mages and mission state
        /// and placing the spawn. It then runs the warp-out fade.
        /// </summary>
        void UpdateWarp (float frameTime)
        {
            // In the arena state the countdown only triggers the jail transition, and no map is
            // loaded.
            if (ArenaStateMgr.active)
            {
                if (worldWarpFrame > 0f)
                {
                    worldWarpFrame -= frameTime;
                    if (worldWarpFrame <= 0f)
                    {
                        worldWarpFrame = 0f;
                        ArenaStateMgr.JailTransition();
                    }
                }
            }
            else if (worldWarpFrame > 0f)
            {
                float amt = frameTime;
                if (worldWarpArea == WORLD_WARP_CHECKPOINT_TRAVEL)
                {
                    amt = frameTime * 2f;
                }
                worldWarpFrame -= amt;
                if (worldWarpFrame <= 0f)
                {
                    //sequence continues

                    if (Credits.active)
                    {
                        Credits.active = false;
                        OutroManager.active = false;
                    }

                    // clearMap is true when the destination differs from the last loaded area. It
                    // is passed to ReadMap and OnMapLoaded.
                    bool clearMap = pWorldWarpArea != worldWarpArea;
                    newGameWarp = false;
                    alreadyComplete = false;

                    if (worldWarpArea == 0)
                    {
                        //just returning home
                        SetHomeFlags();
                    }
                    switch (worldWarpArea)
                    {
                        // The menu destination leaves any lobby here, and the common code after
                        // the switch returns to the start screen.
                        case WORLD_WARP_MENU:
                            if (NetworkMgr.Instance.IsInLobby())
                            {
                                NetworkMgr.Instance.LeaveLobby(false);
                            }
                            break;
                        // Checkpoint travel stays on the current map: local players are placed at
                        // the destination with a warp-in, the checkpoint moves there,
                        // worldWarpArea goes back to the loaded area, and the early return skips
                        // the common landing code.
                        case WORLD_WARP_CHECKPOINT_TRAVEL:
                            for (int i = 0; i < PlayerMgr.player.Length; i++)
                            {
                                Player p = PlayerMgr.player[i];
                                if (p.active && p.isLocal)
                                {
                                    Character c = CharMgr.character[p.charIdx];
                                    c.loc = checkpointTravel;
                                    c.warp.SetWarpIn(2f, c.loc, 0f, 0);
                                    c.anim.SetAnim("warpin", true, true);
                                    p.camMgr.scroll = c.loc;
                                    ScrollManager.scroll = c.loc;
                                }
                            }
                            SetCheckpoint(checkpointTravel);
                            Sound.PlaySnd(Sound.sfxIdx, "pwarpin", ScrollManager.scroll);
                            worldWarpArea = pWorldWarpArea;
                            worldWarpOutFrame = 2f;
                            return;
                        default:
                            // Arriving from start-screen state 2 (the state set when warping to
                            // the menu) starts a new game first.
                            if (GameState.state == 2)
                            {
                                GameSessionMgr.NewGame();
                            }
                            if (!IntroManager.active)
                            {
                                // Returning to a parent mission is handled by the map manager's
                                // switch logic instead of reading a map file by path.
                                if (switchMissionParentIdx > -1)
                                {
                                    GameSessionMgr.gameSession.mapMgr.ProcessSwitchToMission();

                                }
                                else
                                {

                                    // The map path is built from the destination area. When it
                                    // differs from the loaded map, the old checkpoint no longer
                                    // applies.
                                    string mapPath = "Map/data/" + MissionAreas.GetAreaMapPath(worldWarpArea) + ".zax";
                                    int activatedCheckpointMapIdx = -1;
                                    if (GameSessionMgr.gameSession.mapMgr.path != mapPath)
                                    {
                                        hasCheckpoint = false;
                                    }

                                    // On the host, when a checkpoint is being reused, the map
                                    // index of an activated checkpoint character (type 3 with flag
                                    // 0) among character slots 7 through 314 is remembered, so it
                                    // can be shown as activated again after the reload.
                                    if (NetworkMgr.Instance.IsHost() && hasCheckpoint && this.usingCheckpoint)
                                    {
                                        for (int i = 7; i < 315; i++)
                                        {
                                            if (CharMgr.character[i].exists)
                                            {
                                                MonsterDef def = MonsterCatalog.monsterDef[CharMgr.character[i].monsterIdx];
                                                if (def.type == 3 && def.flags.Contains(0))
                                                {
                                                    if (def.flags != null && CharMgr.character[i].anim.animName == "activated"
                                                        || CharMgr.character[i].anim.animName == "checkpoint")
                                                    {
                                                        activatedCheckpointMapIdx = CharMgr.character[i].mapIdx;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // Peers are told a map is loading, and the message posts are
                                    // prepared for the new area before any state changes.
                                    NetworkEvents.OnMapLoading();
                                    messagePostMgr.OnMapLoad(worldWarpArea);
                                    // Save stashes the world being left: any quickplay search is
                                    // dropped, the character state is pushed, the live managers
                                    // swap with the saved ones, and the mission state and main
                                    // character location are recorded. The action is then set to
                                    // None, so the load below runs as a normal load.
                                    if (gameStateAction == GameStateAction.Save)
                                    {
                                        if (GameSessionMgr.gameSession.missionState == MISSION_STATE_QUICKPLAY_SEARCHING)
                                        {
                                            PlayerMgr.GetMainPlayer().runes.KillMissionRunes();
                                            GameSessionMgr.gameSession.missionState = MISSION_STATE_NONE;
                                        }
                                        CharMgr.PushCharacterState();
                                        SwapStates(ref this.mapMgr, ref this.savedMapMgr);
                                        SwapStates(ref this.mageMgr, ref this.savedMageMgr);
                                        SwapStates(ref this.hazeburntMgr, ref this.savedHazeburntMgr);
                                        savedMissionState = missionState;
                                        savedLoc = PlayerMgr.GetMainPlayer().GetCharacter().loc;
                                        gameStateAction = GameStateAction.None;
                                    }
                                    // Restore skips reading a map because the earlier world comes
                                    // back from the saved managers that are swapped in further
                                    // down.
                                    if (gameStateAction != GameStateAction.Restore)
                                    {
                                        worldWarpOutFrame = 2f;
                                        pWorldWarpArea = worldWarpArea;

                                        GameSessionMgr.gameSession.mapMgr.ReadMap(mapPath,clearMap);
                                        // The checkpoint remembered before the reload is found
                                        // again by its map index and set back to "activated".
                                        if (activatedCheckpointMapIdx > -1)
                                        {
                                            for (int i = 7; i < 315; i++)
                                            {
                                                if (CharMgr.character[i].exists && CharMgr.character[i].mapIdx == activatedCheckpointMapIdx)
                                                {
                                                    CharMgr.character[i].anim.SetAnim("activated", false, true);
                                                }
                                            }
                                        }

                                        // After a load, boss mages start a delayed warp-in.
                                        // Visible type 1 map monsters that are neither bosses nor
                                        // dummies are moved to the reserve list and removed.
                                        for (int i = 7; i < 315; i++)
                                        {
                                            Character c = CharMgr.character[i];
                                            if (c.exists)
                                            {

                                                if (c.mageIdx > -1)
                                                {
                                                    if (c.boss)
                                                    {
                                                        c.anim.SetAnim("warpin", false, true);
                                                        c.warp.SetWarpIn(2f, c.loc, 3f, 1);
                                                    }
                                                }
                                                if (c.mapIdx > -1)
                                                {
                                                    MonsterDef def = MonsterCatalog.monsterDef[c.monsterIdx];
                                                    if (def.type == 1 && !c.boss && !def.gameMonster.dummy)
                                                    {

                                                        if (CharMgr.GetVis(c, false))
                                                        {
                                                            CharMgr.AddToReserveMapCharList(c.mapIdx);
                                                            c.exists = false;
                                                        }

                                                        
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                    }

                    // Every landing except checkpoint travel ends here: pvp is cleared, closed
                    // runes are queued for recheck, the warp-out fade starts, the obliteration is
                    // cleared, and currentArea becomes the destination.
                    pvpMode = false;
                    needsCheckClosed = true;
                    worldWarpOutFrame = 2f;
                    obliteratedState = OBLITERATED_STATE_NONE;
                    currentArea = worldWarpArea;

                    // Warping to the menu returns to start-screen state 2 and resets every player.
                    if (worldWarpArea == WORLD_WARP_MENU)
                    {
                        //switched back to start screen
                        GameState.state = 2;
                        MenuMgr.InitPressStart();
                        for (int i = 0; i < PlayerMgr.player.Length; i++)
                        {
                            PlayerMgr.player[i].Reset();
                        }
                    }
                    else
                    {
                        for (int i = 0; i < PlayerMgr.player.Length; i++)
                        {
                            Player p = PlayerMgr.player[i];
                            if (p.active)
                            {
                                if (p.isLocal)
                                {
                                    Character c = CharMgr.character[p.charIdx];
                                    // Local players are fully restored unless they are returning
                                    // to a parent mission without a checkpoint, in which case
                                    // their health, rage, mana and buffs carry over. Materials,
                                    // consumables and side-hunt tokens are restored in every case.
                                    if (switchMissionParentIdx <=-1 || this.usingCheckpoint)
                                    {
                                        c.hp = c.stats.GetMaxHP();
                                        c.rage = 0f;
                                        c.mp = c.stats.GetMaxMP();
                                        c.dyingFrame = 0f;
                                        c.anim.SetAnim("idle", false, true);
                                        c.buffs.Reset();

                                    }
                                    p.equipment.ReplenishMaterialsAndConsumables();
                                    p.equipment.RepairMissingSideHuntTokens();
                                }
                                p.missions.UpdateCompletedMissions();
                            }
                        }

                        // Restore pops the character state, swaps the saved managers back in,
                        // restores the mission state, and rebinds each mage to its mission target
                        // by stored index. Indexes outside the target list are skipped.
                        if (gameStateAction == GameStateAction.Restore)
                        {
                            CharMgr.PopCharacterState();
                            SwapStates(ref this.mapMgr, ref this.savedMapMgr);
                            SwapStates(ref this.mageMgr, ref this.savedMageMgr);
                            SwapStates(ref this.hazeburntMgr, ref this.savedHazeburntMgr);
                            missionState = savedMissionState;
                            if (activeMission > -1)
                            {
                                //restore mission state

                                Mission mission = MissionCatalog.mission[GameSessionMgr.gameSession.activeMission];
                                for (int j = 0; j < mageMgr.mage.Length; j++)
                                {
                                    if (mageMgr.mage[j].exists)
                                    {
                                        if (mageMgr.mage[j].missionTargetIdx > -1 && mageMgr.mage[j].missionTargetIdx < mission.target.Count)
                                        {
                                            GameSessionMgr.gameSession.mageMgr.SetMissionTarget(mission.target[mageMgr.mage[j].missionTargetIdx], j);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (activeMission > -1)
                            {
                                // Restock and retry keep the existing mages: each one's character
                                // gets its max health back, bosses only 25 to 30 percent of it,
                                // grapplers get a threshold of 2, and all warp back in. The
                                // mission is not reset, and missionState keeps its value.
                                if (skipMageReset)
                                {
                                    for (int j = 0; j < mageMgr.mage.Length; j++)
                                    {
                                        if (mageMgr.mage[j].exists && mageMgr.mage[j].charIdx > -1)
                                        {
                                            Character c = CharMgr.character[mageMgr.mage[j].charIdx];
                                            MonsterDef def = MonsterCatalog.monsterDef[c.monsterIdx];
                                            c.hp = def.gameMonster.GetMaxHP(c);
                                            if (c.boss)
                                            {
                                                c.hp *= Rand.GetRandomFloat(0.25f, 0.3f);
                                            }
                                            if (def.gameMonster.canGrappleAtk)
                                            {
                                                c.update.grappleThresh = 2;
                                            }
                                            c.warp.SetWarpIn(2f, c.loc, 0f, 0);
                                            c.anim.SetAnim("warpin", true, true);
                                        }
                                    }
                                }
                                else
                                {
                                    // A normal entry resets the mission, creates its mages, and
                                    // sets the field state. Types 1 and 2 also record the main
                                    // hunt, where the last target not flagged 19 or 20 becomes the
                                    // target monster.
                                    Mission mission = MissionCatalog.mission[activeMission];
                                    mission.Reset();
                                    int missionType = mission.GetMissionType();
                                    if (missionType == 1 || missionType == 2)
                                    {
                                        mostRecentMainHuntMissionIdx = activeMission;
                                        mostRecentMainHuntTargetMonsterIdx = -1;
                                        foreach (MissionTarget target in mission.target)
                                        {
                                            if (!target.targetFlags.Contains(19) 
                                                && !target.targetFlags.Contains(20))
                                            {
                                                mostRecentMainHuntTargetMonsterIdx = MonsterCatalog.GetMonsterIdx(target.target);
                                            }
                                        }
                                    }
                                    
                                    mageMgr.CreateMages(mission, false);
                                    missionState = MISSION_STATE_FIELD;
                                }
                            }
                            else
                            {
                                // Without a mission, home means NONE with the arch message set up
                                // again, and any other area means a free field state.
                                if (worldWarpArea == 0)
                                {
                                    missionState = MISSION_STATE_NONE;
                                    archMessage.Init();
                                }
                                else
                                {
                                    missionState = MISSION_STATE_FIELD;
                                }
                            }

                            //if the mission is complete already, cheat complete mage target counts
                            if (missionState == MISSION_STATE_FIELD)
                            {
                                if (NetworkMgr.Instance.IsHost() || NetworkMgr.Instance.IsRemoteCoopMode())
                                {
                                    if (activeMission > -1)
                                    {
                                        Mission mission = MissionCatalog.mission[activeMission];
                                        if (mission.fields.missionField[18].strData != "")
                                        {
                                            if (PlayerMgr.HasFlag(mission.fields.missionField[18].strData, false))
                                            {
                                                missionState = MISSION_STATE_COMPLETE;
                                            }
                                            else if (mission.fields.missionField[22].strData != "" && PlayerMgr.HasFlag(mission.fields.missionField[22].strData, false))
                                            {
                                                missionState = MISSION_STATE_COMPLETE;
                                            }
                                            if (missionState == MISSION_STATE_COMPLETE)
                                            {
                                                alreadyComplete = true;
                                                PlayerMgr.SetPlayersMissionFlags(mission, 0, false);
                                                if (mission.target != null)
                                                {
                                                    for (int j = 0; j < mission.target.Count; j++)
                                                    {
                                                        if (mission.target[j].targetFlags.Contains(33))
                                                        {
                                                            mission.target[j].targetKillCount = mission.target[j].targetCount;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Every active player's rune slots are emptied, so the portal starts with
                        // no selection after any landing.
                        for (int i = 0; i < PlayerMgr.player.Length; i++)
                        {
                            Player player = PlayerMgr.player[i];
                            if (player.active)
                            {
                                LevelRuneBox levelRunes = (LevelRuneBox)player.menu.GetLevelByScreen(19);
                                if (player.runes.runeSlot != null)
                                {
                                    for (int j = 0; j < player.runes.runeSlot.Length; j++)
                                    {
                                        player.runes.runeSlot[j] = -1;
                                    }
                                }
                            }
                        }
                        // Faction stats are kept through a checkpoint respawn and reset on every
                        // other landing.
                        if (!this.usingCheckpoint)
                        {
                            PlayerMgr.ResetFactionStats();
                        }

                        // The arena state is set up on area 7 unless the players already hold the
                        // skipping flag.
                        if (worldWarpArea == 7 && !PlayerMgr.HasFlag("$%^_arn", false))
                        {
                            ArenaStateMgr.Init();
                        }


                        // If one of two local co-op players is past the intro, the intro jumps to
                        // phase 6. Phase 2 pulls "skelbling" monsters beyond x 10000 back to x
                        // 10000 and places players at x 12500 plus 100 per index (player 1 at
                        // 12600), snapped to the ground. Phases below 2 restart the intro, and
                        // phase 3 or later starts the talk.
                        if (IntroManager.active)
                        {
                            if (GameSessionMgr.IsOneOfTwoLocalCoopPlayerPastIntro())
                            {
                                IntroManager.phase = 6;
                            }

                            if (IntroManager.phase < 3)
                            {
                                if (IntroManager.phase >= 2)
                                {
                                    for (int i = 0; i < CharMgr.character.Length; i++)
                                    {
                                        if (CharMgr.character[i].exists && MonsterCatalog.monsterDef[CharMgr.character[i].monsterIdx].name == "skelbling" && CharMgr.character[i].loc.X > 10000f)
                                        {
                                            CharMgr.character[i].loc = new Vector2(10000f, 100f);
                                            CharMgr.character[i].loc.Y = CharCols.GetGround(CharMgr.character[i].loc);
                                        }
                                    }
                                    for (int i = 0; i < PlayerMgr.player.Length; i++)
                                    {
                                        if (PlayerMgr.player[i].active)
                                        {
                                            Character c = PlayerMgr.player[i].GetCharacter();
                                            c.loc = new Vector2(12500f + i * 100, 100f);
                                            c.loc.Y = CharCols.GetGround(c.loc);
                                        }
                                    }
                                }
                                else
                                {
                                    IntroManager.Init();
                                }
                            }
                            else
                            {
                                IntroManager.InitTalk();
                            }
                        }
                        else if (!ArenaStateMgr.active)
                        {
                            Player p = PlayerMgr.player[GameSessionMgr.gameSession.mainPlayerIdx];
                            int pCharIdx = p.charIdx;
                            Vector2 spawnLoc;
                            // The spawn defaults to the map's first player spawn, or to the main
                            // character's current location when the map has none. Gauntlet
                            // missions use the first ally spawn instead.
                            if (GameSessionMgr.gameSession.mapMgr.playerSpawn != null && GameSessionMgr.gameSession.mapMgr.playerSpawn.Count > 0)
                            {
                                spawnLoc = GameSessionMgr.gameSession.mapMgr.playerSpawn[0];
                            }
                            else
                            {
                                spawnLoc = CharMgr.character[pCharIdx].loc;
                            }

                            if (GauntletMgr.IsActive)
                            {
                                if (GameSessionMgr.gameSession.mapMgr.allySpawn != null && GameSessionMgr.gameSession.mapMgr.allySpawn.Count > 0)
                                {
                                    spawnLoc = GameSessionMgr.gameSession.mapMgr.allySpawn[0].loc;
                                }
                                gauntletMgr.Activate(gauntletMgr.startTier);
                            }

                            // Host and remote co-op peers use the saved location on Restore.
                            // Otherwise the non-host peer spawns 100 units to the right of the
                            // spawn.
                            if (NetworkMgr.Instance.IsHost() || NetworkMgr.Instance.IsRemoteCoopMode())
                            {
                                if (gameStateAction == GameStateAction.Restore)
                                {
                                    spawnLoc = savedLoc;
                                }
                                else
                                {
                                    if (NetworkMgr.Instance.IsHost())
                                    {
                                        spawnLoc += new Vector2(0f, 0f);
                                    }
                                    else
                                    {
                                        spawnLoc += new Vector2(100f, 0f);
                                    }
                                }
                            }
                            else if (NetworkMgr.Instance.IsInvader())
                            {
                                // An invader takes the invader spawn nearest the host that is
                                // still more than 2000 away. If none is farther than 2000, the
                                // default spawn stays.
                                float closestDist = float.MaxValue;
                                for (int j = 0; j < GameSessionMgr.gameSession.mapMgr.invaderSpawn.Count; j++)
                                {
                                    float tempDist = (NetworkMgr.Instance.HostPosition - GameSessionMgr.gameSession.mapMgr.invaderSpawn[j].loc).Length();
                                    if (tempDist < closestDist && tempDist > 2000f)
                                    {
                                        closestDist = tempDist;
                                        spawnLoc = GameSessionMgr.gameSession.mapMgr.invaderSpawn[j].loc;
                                    }
                                }
                            }
                            else
                            {
                                // Any other peer spawns at the host's position.
                                spawnLoc = NetworkMgr.Instance.HostPosition;
                            }

                            // The main character is repositioned only when not returning to a
                            // parent mission, or when a checkpoint is in use. A held checkpoint
                            // then overrides every spawn chosen above.
                            if (switchMissionParentIdx <=-1 || this.usingCheckpoint)
                            {
                                if (usingCheckpoint && hasCheckpoint)
                                {
                                    spawnLoc = checkpointLoc;
                                }
                                Character c = CharMgr.character[pCharIdx];
                                c.face = 1;
                                c.loc = spawnLoc;
                                // The spawn height is replaced by the ground height under it, and
                                // grabs and movement are cleared so the character starts at rest.
                                c.loc.Y = CharCols.GetGround(spawnLoc);
                                c.grabAnchor = -1;
                                c.grabLockImAnchor = false;
                                c.traj = default(Vector2);
                                if (this.newGameWarp)
                                {
                                    c.anim.SetAnim("warpin", false, true);
                                }
                                else
                                {
                                    c.warp.active = false;
                                    p.SetWarpIn();
                                }
                                this.KeepCharacterOutOfArena(c, ref spawnLoc);

                                // The camera jumps to the spawn and focuses 100 units above it at
                                // zoom -12.
                                ScrollManager.scroll = spawnLoc;
                                p.camMgr.scroll = spawnLoc;
                                p.camMgr.focusPoint = 0.5f;
                                p.camMgr.focusVec = spawnLoc + new Vector2(0f, -100f);
                                p.camMgr.focusZoom = -12f;

                                NetworkEvents.OnPlayerSpawn(p.ID, false);

                                // A local co-op partner spawns on the same spot, and the two are
                                // pushed apart at 500 units in opposite directions, with the main
                                // character facing 0.
                                if (PlayerMgr.IsLocalCoopMode())
                                {
                                    Player pCoop = PlayerMgr.GetLocalCoopPlayer();
                                    Character cCoop = pCoop.GetCharacter();
                                    cCoop.loc = CharMgr.character[pCharIdx].loc;
                                    cCoop.grabAnchor = -1;
                                    cCoop.grabLockImAnchor = false;
                                    cCoop.traj = new Vector2(500f, 0f);
                                    CharMgr.character[pCharIdx].traj.X = -500f;
                                    CharMgr.character[pCharIdx].face = 0;
                                    if (this.newGameWarp)
                                    {
                                        cCoop.anim.SetAnim("warpin", false, true);
                                    }
                                    else
                                    {
                                        cCoop.warp.active = false;
                                        pCoop.SetWarpIn();
                                    }

                                    NetworkEvents.OnPlayerSpawn(pCoop.ID, false);
                                }
                            }
                        }

                        // The Save/Restore action and the haze timer are cleared before peers are
                        // told the map has loaded.
                        gameStateAction = GameStateAction.None;
                        HazePhaseFrame = 0f;
                        NetworkEvents.OnMapLoaded(clearMap);
                    }
                }
            }
            // On the start screen (state 2) the fade holds at 2 until the logo has fully appeared
            // and then runs at a quarter speed, taking 8. Otherwise it takes 2.
            if (worldWarpOutFrame > 0f)
            {
                if (GameState.state == 2)
                {
                    if (LogoDraw.logoInFrame < 1)
                    {
                        worldWarpOutFrame = 2f;
                    }
                    else
                    {
                        worldWarpOutFrame -= frameTime * 0.25f;
                    }
                }
                else
                {
                    worldWarpOutFrame -= frameTime * 1f;
                }
                // When the fade ends with a mission, a story mission (type 0) has no parent. Any
                // other type takes the type 0 mission in the same area as its parent, and the last
                // one in the catalog wins.
                if (worldWarpOutFrame <= 0f && activeMission > -1)
                {
                    Mission mission = MissionCatalog.mission[activeMission];
                    if ( mission.GetMissionType() == 0)
                    {
                        switchMissionParentIdx = -1;
                    }
                    else
                    {
                        for (int i = 0; i < MissionCatalog.mission.Count; i++)
                        {
                            if (MissionCatalog.mission[i].GetMissionType() == 0 && MissionCatalog.mission[i].area == mission.area)
                            {
                                switchMissionParentIdx = i;
                                GameConsole.WriteLine("Switch mission: " + i + ": " + MissionCatalog.mission[i].name, true);
                            }
                        }
                    }                    
                }
            }
        }

        void KeepCharacterOutOfArena(Character c, ref Vector2 spawnLoc)
        {
        }

        /// <summary>
        /// Resets the arena, restores every type 1 character to full health, and drops mages that
        /// have finished all their cycles to a quarter of max health.
        /// </summary>
        private void CheckpointCharacterReset()
        {
            GameSessionMgr.gameSession.mapMgr.arenas.active = -1;
            for (int i = 0; i < CharMgr.character.Length; i++)
            {
                if (CharMgr.character[i].exists)
                {
                    Character c = CharMgr.character[i];
                    MonsterDef def = MonsterCatalog.monsterDef[c.monsterIdx];
                    if (def.type == 1)
                    {
                        c.hp = def.gameMonster.GetMaxHP(CharMgr.character[i]);
                        if (c.mageIdx > -1)
                        {
                            Mage mage = mageMgr.mage[c.mageIdx];
                            if (mage.cycle >= mage.totalCycles)
                            {
                                c.hp = def.gameMonster.GetMaxHP(CharMgr.character[i]) / 4f;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Arms a 3-unit warp to the mission's area, or home for -1. Save records the current
        /// mission and parent, or none when leaving home area 0. Restore brings back the recorded
        /// mission.
        /// </summary>
        internal void StartTransition(int missionIdx, GameStateAction stateAction = GameStateAction.None)
        {
            gameStateAction = stateAction;
            switch (gameStateAction)
            {
                case GameStateAction.Save:
                    {
                        if (GameSessionMgr.gameSession.currentArea == 0)
                        {
                            //in the home region
                            savedActiveMission = -1;
                            savedSwitchMissionParentIdx = -1;
                        }
                        else
                        {
                            savedActiveMission = activeMission;
                            savedSwitchMissionParentIdx = switchMissionParentIdx;
                        }
                        activeMission = missionIdx;
                        break;
                    }
                case GameStateAction.Restore:
                    {
                        activeMission = savedActiveMission;
                        switchMissionParentIdx = savedSwitchMissionParentIdx;
                        break;
                    }
                case GameStateAction.None:
                    {
                        activeMission = missionIdx;
                        break;
                    }
            }
            // Every transition started here begins with no parent. UpdateWarp sets one again at
            // the end of the warp-out fade for non-story missions.
            switchMissionParentIdx = -1;
            skipMageReset = false;
            GameConsole.WriteLine("StartTransition " + activeMission);
            worldWarpFrame = 3.0f;
            if (activeMission > -1)
            {
                Mission mission = MissionCatalog.mission[activeMission];
                worldWarpArea = mission.area;
                Telemetry.Instance.StartMission();
            }
            else
            {
                worldWarpArea = 0;
            }
            PlayerMgr.CloseAllMenus();
            // usingCheckpoint is cleared here, so callers that want a checkpoint respawn set it
            // after calling.
            usingCheckpoint = false;
            PlatformMgr.Instance.SetActiveMission(activeMission);
            // Marks the network layer as changing maps. StartSwitchTransition and
            // StartTravelTransition do not set it.
            NetworkMgr.Instance.TransitioningMaps = true;
        }

        /// <summary>
        /// Moves to a side or parent mission and records the current mission as the parent.
        /// missionIdx must be a valid index, since it is read before the -1 check.
        /// </summary>
        internal void StartSwitchTransition(int missionIdx)
        {
            skipMageReset = false;

            // don't display the completion screen for side objectives
            if (MissionCatalog.mission[missionIdx].GetMissionType() != 0)
            {
                // The start message appears only for missions that are not story (type 0)
                // missions.
                bigGameMessage.AddStart(missionIdx);
            }
                
            switchMissionParentIdx = activeMission;
            activeMission = missionIdx;
            GameConsole.WriteLine("StartTransition " + activeMission);
            worldWarpFrame = 3.0f;
            if (activeMission > -1)
            {
                Mission mission = MissionCatalog.mission[activeMission];
                worldWarpArea = mission.area;
                Telemetry.Instance.StartMission();
            }
            PlayerMgr.CloseAllMenus();
            usingCheckpoint = false;
            PlatformMgr.Instance.SetActiveMission(activeMission);
        }

        internal void StartParentTransition(int missionIdx)
        {
            StartSwitchTransition(missionIdx);
        }

        /// <summary>
        /// Ends any running mission with the exit-to-menu reason, arms a warp to the menu sentinel,
        /// turns off the colosseum, and removes co-op runes.
        /// </summary>
        internal void StartMenuTransition()
        {
            switchMissionParentIdx = -1;
            skipMageReset = false;
            GameConsole.WriteLine("StartMenuTransition");
            if (activeMission > -1)
            {
                
                Telemetry.Instance.EndMission(Telemetry.EndMissionReason.ExitToMenu);
            }
            activeMission = -1;
            worldWarpFrame = 3.0f;
            worldWarpArea = WORLD_WARP_MENU;
            ColosseumMgr.Deactivate();
            PlayerMgr.GetMainPlayer().runes.KillCoopRunes();
            PlayerMgr.CloseAllMenus();
            usingCheckpoint = false;
            PlatformMgr.Instance.SetActiveMission(activeMission);
            NetworkMgr.Instance.CancelFindLobbyOrPlayer();
        }

        /// <summary>
        /// Arms a warp home after updating co-op scaling. Ending the mission reports the
        /// return-home reason, and bounties and available missions are refreshed before the warp
        /// lands.
        /// </summary>
        internal void StartHomeTransition()
        {
            switchMissionParentIdx = -1;
            skipMageReset = false;
            GameConsole.WriteLine("StartHomeTransition");
            PlayerMgr.UpdateCoopScaling();
            if (activeMission > -1)
            {
                
                Telemetry.Instance.EndMission(Telemetry.EndMissionReason.ReturnHome);
            }
            activeMission = -1;
            worldWarpFrame = 3.0f;
            worldWarpArea = 0;
            PlayerMgr.CloseAllMenus();
            usingCheckpoint = false;
            ProjectMage.missions.BountyGenerator.ConsiderPopulateBounties();
            PlatformMgr.Instance.UpdateAvailableMissions();
            PlatformMgr.Instance.SetActiveMission(activeMission);
            NetworkMgr.Instance.CancelFindLobbyOrPlayer();
            NetworkMgr.Instance.TransitioningMaps = true;
        }

        /// <summary>
        /// Checkpoint travel keeps activeMission and gameStateAction. It only records the
        /// destination character's location and arms the sentinel warp, which UpdateWarp counts
        /// down at double speed.
        /// </summary>
        internal void StartTravelTransition(int charIdx)
        {
            worldWarpFrame = 3.0f;
            worldWarpArea = WORLD_WARP_CHECKPOINT_TRAVEL;
            checkpointTravel = CharMgr.character[charIdx].loc;
            PlayerMgr.CloseAllMenus();
        }

        /// <summary>
        /// StartTransition clears skipMageReset and usingCheckpoint, so both are set afterwards.
        /// The current mission is then reloaded with its mages kept and a checkpoint spawn if one
        /// exists.
        /// </summary>
        internal void CheckpointRestock()
        {
            GameSessionMgr.gameSession.StartTransition(activeMission, GameSession.GameStateAction.None);

            GameSessionMgr.gameSession.skipMageReset = true;
            GameSessionMgr.gameSession.usingCheckpoint = GameSessionMgr.gameSession.hasCheckpoint;
        }

        /// <summary>
        /// Same reload as a checkpoint restock, followed by a local save.
        /// </summary>
        internal void RetryHunt()
        {
            GameSessionMgr.gameSession.StartTransition(activeMission, GameSession.GameStateAction.None);

            GameSessionMgr.gameSession.skipMageReset = true;
            GameSessionMgr.gameSession.usingCheckpoint = GameSessionMgr.gameSession.hasCheckpoint;
            StorageJobMgr.SaveAllLocal();
        }

        /// <summary>
        /// Reloads the current mission with skipMageReset left false, so the mission is reset and
        /// its mages are created again, spawning at the checkpoint if there is one.
        /// </summary>
        internal void ReviveAfterObliterate()
        {
            GameSessionMgr.gameSession.StartTransition(activeMission, GameSession.GameStateAction.None);
            usingCheckpoint = hasCheckpoint;
            StorageJobMgr.SaveAllLocal();
        }

        /// <summary>
        /// Transitions to the given parent mission, spawning at a checkpoint if one exists, or goes
        /// home when the index is -1. A local save follows in both cases.
        /// </summary>
        internal void AbandonHunt(int parentMissionIdx)
        {
            if (parentMissionIdx > -1)
            {
                GameSessionMgr.gameSession.StartTransition(parentMissionIdx, GameSession.GameStateAction.None);
                GameSessionMgr.gameSession.usingCheckpoint = GameSessionMgr.gameSession.hasCheckpoint;
            }
            else
            {
                GameSessionMgr.gameSession.StartHomeTransition();
            }
            StorageJobMgr.SaveAllLocal();
        }

        /// <summary>
        /// True only while a warp countdown runs with no parent mission set. A switch transition
        /// sets a parent, so it is not reported. For example, worldWarpFrame 2 with a parent of 4
        /// returns false.
        /// </summary>
        internal bool IsTransitionInProgress()
        {
            if (worldWarpFrame > 0f && switchMissionParentIdx < 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes through GameSessionMgr.gameSession, and UpdateWarp's checkpoint travel branch
        /// depends on that.
        /// </summary>
        internal void SetCheckpoint(Vector2 loc)
        {
            GameSessionMgr.gameSession.checkpointLoc = loc;
            GameSessionMgr.gameSession.hasCheckpoint = true;
        }

        /// <summary>
        /// Shared by all sessions. Used for the 25 to 30 percent boss health roll on restock.
        /// </summary>
        private static Rand Rand = new Rand();

        /// <summary>
        /// Used with StartTransition: Save stashes the current world before loading, Restore brings
        /// it back instead of loading, and None is a plain load.
        /// </summary>
        public enum GameStateAction
        {
            None,
            Save,
            Restore
        }

        public enum HazePhaseMode
        {
            None,
            BlueHeart,
            Chaos,
            Fortress
        }

        /// <summary>
        /// Sets the haze mode and timer. On the host the change is broadcast now, and Update
        /// broadcasts again when the timer runs out.
        /// </summary>
        internal void SetHazePhase(HazePhaseMode mode, float frame)
        {
            HazeMode = mode;
            HazePhaseFrame = frame;
            if (NetworkMgr.Instance.IsHost())
            {
                NetworkEvents.OnHazeHuntChanged();
            }
        }
    }
}
