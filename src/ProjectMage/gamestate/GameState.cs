using System;
using Common;
using ProjectMage.particles;
using ProjectMage.hud;
using ProjectMage.player;
using ProjectMage.character;
using ProjectMage.loader;
using ProjectMage.director;
using ProjectMage.sfx;
using ProjectMage.config;
using ProjectMage.gamestate.arenastate;
using ProjectMage.gamestate.outro;
using ProjectMage.Testing;

namespace ProjectMage.gamestate
{    
    public class GameState
    {
        /// <summary>
        /// Starts in intro loading so the logo and loader run before any game objects update.
        /// </summary>
        public static int state = STATE_INTRO_LOADING;

        public const int STATE_INTRO_LOADING = 0;
        public const int STATE_PLAYING = 1;
        public const int STATE_MENU = 2;

        /// <summary>
        /// Other names the callers use for the states: the menu state is the one that loads a
        /// game.
        /// </summary>
        public const int StatePlay = STATE_PLAYING;
        public const int STATE_GAME = STATE_PLAYING;
        public const int StateLoad = STATE_MENU;

        public const float GRAVITY = 2500.0f;

        public static bool hideHUD = false;
        public static bool drawFPS = false;
        public static bool disableDepthDraw = true;
        public static bool animSpeedFree = false;
        public static DateTime lastSavedTime;

        public static void Update(float frameTime, float realTime, bool isActive) {
            GameStateManager.Update(isActive, frameTime);
            switch (state) {
                case STATE_INTRO_LOADING:
                    // Both loading and the logo must finish before the press-start menu appears.
                    // This branch fires every frame until a menu changes the state.
                    if (Loader.isLoadComplete && LogoDraw.complete) {
                        MenuMgr.InitPressStart();
                        TestManager.Instance.Init();
                    } else {
                        LogoDraw.Update(frameTime);
                    }
                    break;
                case STATE_PLAYING:
                    GlobalInputMgr.Update();
                    //Ideally this would be called from MenuMgr, but the GetCursorPosition call seems to put a hitch in framerate
                    //So this can be called once per frame regardless of state.
                    MouseMgr.Update(realTime, PlayerMgr.player[0]);
                    PlayerMgr.Update(frameTime, realTime); //action and movement applied to player and representative owned character(s)
                    GameSessionMgr.gameSession.mapMgr.Update(frameTime);
                    ParticleManager.UpdateParticles(frameTime); //apply movement and effects to all particles
                    // Particles update before characters so characters see this frame's affecting
                    // circles.
                    CharMgr.Update(frameTime, realTime, ParticleManager.particleAffectingCircles); //apply animation, behavior, and movement to characters
                    Music.Update(frameTime, realTime);
                    Sound.Update(realTime);
                    if (ArenaStateMgr.active) {
                        ArenaStateMgr.Update(frameTime);
                    }
                    // Intro, outro and arena run after characters and map, so they act on this
                    // frame's positions.
                    if (IntroManager.active) {
                        IntroManager.Update(frameTime);
                    }
                    if (OutroManager.active) {
                        OutroManager.Update(frameTime);
                    }
                    break;
                case STATE_MENU:
                    GlobalInputMgr.Update();
                    MouseMgr.Update(realTime, PlayerMgr.player[0]);
                    // The menu state still updates players, map and particles but not characters,
                    // sound or intro.
                    PlayerMgr.Update(frameTime, realTime); //action and movement applied to player and representative owned character(s)  Appears to be necessary to have skills continue
                    GameSessionMgr.gameSession.mapMgr.Update(frameTime);
                    ParticleManager.UpdateParticles(frameTime); //apply movement and effects to all particles
                    MenuMgr.Update(frameTime);
                    Music.Update(frameTime, realTime);
                    break;
            }
            // These three run in every state, including loading.
            NetworkMgr.Instance.Update(frameTime);
            ColosseumMgr.Update(frameTime);
            Telemetry.Instance.Update(frameTime);
        }

        public static void Draw(GraphicsDevice GraphicsDevice) {
            switch (state) {
                case STATE_INTRO_LOADING:
                    LogoDraw.Draw(GraphicsDevice);
                    break;
                case STATE_PLAYING:
                case STATE_MENU:
                    GameDraw.DrawGame();
                    break;
            }
        }
    }
}
