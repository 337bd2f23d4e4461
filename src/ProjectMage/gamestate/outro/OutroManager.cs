/*
 * Runs the end-of-game sequence from static state. Init records the outro type, resets the clock,
 * saves the completion result and builds an OutroDraw. Update then advances frame on each tick
 * and, purely from frame, scripts the camera, background brightness, particles, watcher
 * animations, screen shake and the start of the credits. One-shot events fire when frame crosses a
 * threshold between prevFrame and its new value. Init must run before Update or any draw method,
 * since draw is null before the first Init.
 */
using System;
using System.Linq;
using Common;

namespace ProjectMage.gamestate.outro {
    public class OutroManager {
        public static bool active;
        /// <summary>
        /// Outro clock, summed from frameTime in Update; some climb stretches add frameTime twice,
        /// so it can run ahead of real time.
        /// </summary>
        public static float frame;
        public const int TYPE_DEVOUR = 0;
        public const int TYPE_CLIMB = 1;
        public static int outroType;
        public const int PHASE_WAIT = 0;
        public const int PHASE_CLIMB = 1;
        public static int phase;
        /// <summary>
        /// Scroll snapshot that the camera paths are offset from; Update retakes it at each phase
        /// start, so the motion begins wherever the camera is at that moment.
        /// </summary>
        public static Vector2 startScroll;
        /// <summary>
        /// Credits start at maxFrame - 7: frame 28 for devour and 33 for climb.
        /// </summary>
        public static float maxFrame = 0;
        /// <summary>
        /// One generator, shared with OutroDraw for the meteors and used here for particles and
        /// shake.
        /// </summary>
        private static Rand Rand = new Rand();

        /// <summary>
        /// These three are cleared at the top of every Update and set again only while their
        /// timeline window holds, so a value lasts one tick unless it is re-set.
        /// </summary>
        public static float backgroundBrite = 0;
        public static float backgroundTintOverride = 0;
        public static bool starryBackground = false;
        private static OutroDraw draw;

        /// <summary>
        /// The order of steps matters: outroType is stored before OutroDraw.Init reads it, and the
        /// scroll snapshot is taken before any camera motion. Credits are reset and left inactive
        /// until Update reaches the credits frame.
        /// </summary>
        public static void Init(int type) {
            outroType = type;
            frame = 0;
            active = true;
            phase = PHASE_WAIT;
            credits.Credits.Init();
            credits.Credits.active = false;
            startScroll = ScrollManager.scroll;
            switch (type) {
                case TYPE_DEVOUR:
                    maxFrame = 35;
                    break;
                case TYPE_CLIMB:
                    maxFrame = 40;
                    break;
            }
            backgroundBrite = 0;
            draw = new OutroDraw();
            draw.Init(Rand);

            RegisterCompletion();

            // Kicks players not in coop, giving the host-leaving reason, and refreshes the lobby
            // and matchmaking state.
            NetworkMgr.Instance.KickNonCoopPlayers(ProjectMage.Networking.KickPlayerPacket.KICK_REASON_HOSTLEAVING);
            NetworkMgr.Instance.UpdateLobbyAndMatchmaking();
        }

        /// <summary>
        /// Marks the ending on the main player and, in coop, on the partner too when the partner's
        /// NG level is not above the main player's. The lower-levelled player, or both on a tie,
        /// gains one NG level capped at 10. Example: levels 3 and 3 both become 4; main 2 with
        /// partner 3 raises only main to 3; 10 and 10 stay at 10.
        /// </summary>
        private static void RegisterCompletion() {
            ProjectMage.player.Player player = ProjectMage.player.PlayerMgr.GetMainPlayer();
            // Levels are read before any SetNG call, so both comparisons use the starting values.
            int startingPlayerLevel = player.flags.ngLevel;
            player.flags.SetFlag("messiah", true);
            player.flags.SetFlag(outroType == TYPE_CLIMB ? "end_clmb" : "end_dvr", true);

            if (ProjectMage.player.PlayerMgr.IsLocalOrRemoteCoopMode()) {
                ProjectMage.player.Player player2 = ProjectMage.player.PlayerMgr.GetOtherPlayer(player);
                int startingPlayer2Level = player2.flags.ngLevel;

                // The player at the lower NG level should get their level upped.
                if (startingPlayer2Level <= startingPlayerLevel) {
                    player2.flags.SetFlag("messiah", true);
                    player2.flags.SetFlag(outroType == TYPE_CLIMB ? "end_clmb" : "end_dvr", true);

                    // Only grant an NG level if the skills are unlocked.
                    if (player2.flags.flags.Count >= 5) {
                        player2.flags.SetNG(Math.Min(startingPlayer2Level + 1, 10), player2.equipment);
                    }
                }

                if (startingPlayerLevel <= startingPlayer2Level && player.flags.flags.Count >= 5) {
                    player.flags.SetNG(Math.Min(startingPlayerLevel + 1, 10), player.equipment);
                }
            } else {
                // Don't grant the NG level if the player doesn't have 5 skills unlocked.
                if (player.flags.flags.Count >= 5) {
                    player.flags.SetNG(Math.Min(startingPlayerLevel + 1, 10), player.equipment);
                }
            }

            // Saves only after every flag and NG change.
            storage.StorageJobMgr.SaveAllLocal();
        }

        public static void DrawScene() {
            draw.Draw();
        }

        public static void Update(float frameTime) {
            // prevFrame keeps the value from before this tick. Every one-shot event tests
            // prevFrame < x && frame >= x, so it fires on the tick that crosses x, even when a
            // long tick jumps past several thresholds at once.
            float prevFrame = frame;
            frame += frameTime;
            ProjectMage.player.Player player = ProjectMage.player.PlayerMgr.GetMainPlayer();
            backgroundBrite = 0;
            backgroundTintOverride = 0;
            starryBackground = false;

            // Animations advance before this tick's timeline runs, so an animation set below first
            // advances on the next Update.
            draw.Update(frameTime, Rand);

            switch (outroType) {
                //===================================================================
                case TYPE_DEVOUR:
                    float startingFrame;
                    // In the devour outro, camera drift begins at frame 7 from a fresh scroll
                    // snapshot.
                    startingFrame = 7;
                    if (prevFrame < startingFrame && frame >= startingFrame) {
                        startScroll = ScrollManager.scroll;
                    }
                    if (frame > startingFrame) {
                        // t runs from 0 to 20, clamped, and reaches 20 at frame 7 + 20 / 1.2 ≈
                        // 23.7. offset eases from 0 to 1 along a half cosine, lifting the focus up
                        // to 6000 units, while zoom reaches its full 2 by about frame 7.8.
                        float t = (frame-startingFrame) * 1.2f;
                        if (t > 20) { t = 20; }
                        float offset = 0.5f - (float)Math.Cos((t / 20) * Math.PI) * 0.5f;
                        float zoom = t * 2;
                        if (zoom > 2) { zoom = 2; }
                        player.camMgr.SetFocus(startScroll + new Vector2(0, offset*-6000), -12-zoom, 1);
                        // Brightness ramps from 0 at offset 0.3 to 1 at offset 0.55; offset 0.4
                        // gives (0.4 - 0.3) * 4 = 0.4.
                        if (offset > 0.55f) { backgroundBrite = 1; } else if (offset > 0.3f) {
                            backgroundBrite = (offset - 0.3f) * 4;
                        }
                        if (frame > 22) {
                            // Shake applies at most once per 1/30 of a frame unit, when frame * 30
                            // crosses an integer. Its amplitude grows by 10 per frame unit after
                            // 22 (30 at frame 25), and the offsets accumulate in scroll rather
                            // than being undone.
                            if ((int)(prevFrame * 30) != (int)(frame * 30)) {
                                float ot = (frame - 22) * 10;
                                ScrollManager.scroll += Rand.GetRandomVec2(-1, 1, -1, 1) * ot;
                            }
                        }
                    }
                    break;
                //===================================================================
                case TYPE_CLIMB:

                    // In the climb outro, frames 7 to 9 hold the camera on the snapshot at zoom
                    // -12; at 9 the snapshot is retaken for the climb.
                    float cloudStartingFrame = 7;
                    float pauseAtFrame = 9;
                    if (prevFrame < cloudStartingFrame && frame >= cloudStartingFrame) {
                        startScroll = ScrollManager.scroll;
                    } else if (frame > cloudStartingFrame && frame < pauseAtFrame) {
                        player.camMgr.SetFocus(startScroll, -12, 1);
                    }

                    float startingClimb = 9;
                    if (prevFrame < startingClimb && frame >= startingClimb) {
                        startScroll = ScrollManager.scroll;
                    }
                    if (frame > startingClimb) {
                        if (frame > 18 && frame < 20) {
                            // Between 18 and 20, frame gains frameTime twice, so this stretch
                            // plays at double speed.
                            frame += frameTime;
                        }
                        // Same easing as devour but faster: t reaches 20 at frame 9 + 20 / 1.5 ≈
                        // 22.3.
                        float t = (frame-startingClimb) * 1.5f;
                        if (t > 20) { t = 20; }
                        float offset = 0.5f - (float)Math.Cos((t / 20) * Math.PI) * 0.5f;
                        float zoom = t * 2;
                        if (zoom > 2) { zoom = 2; }

                        if (prevFrame < 17 && frame >= 17) {
                            // A single burst of 100 particles at frame 17, spread ±1000 in x and
                            // stacked above the scroll from 1100 to 11990 units up, at -(10 + i) *
                            // 110.
                            for (int i = 0; i < 100; i++) {
                                particles.ParticleManager.AddNormalParticle(
                                    109,
                                    ScrollManager.scroll + new Vector2(Rand.GetRandomFloat(-1000, 1000), (float)(10 + i) * -110),
                                    Rand.GetRandomVec2(-1, 1, -1, 1) * 10, Rand.GetRandomFloat(5, 10), Rand.GetRandomFloat(0, MathHelper.TwoPi), 0, 0, -1);
                            }
                        }
                        // Tint rises from frame 21 to full at 23, holds, then falls from 26 to 0
                        // at 27; at 25, the 27 - frame value of 2 is clamped to 1.
                        if (frame > 21 && frame < 27) {
                            if (frame < 25) {
                                backgroundTintOverride = (frame - 21) / 2f;
                            } else {
                                backgroundTintOverride = 27 - frame;
                            }
                            if (backgroundTintOverride > 1) { backgroundTintOverride = 1; }
                        }
                        if (frame < 20) {
                            player.camMgr.SetFocus(startScroll + new Vector2(0, offset*-6000), -12 - zoom, 1);
                            if (offset > 0.55f) { backgroundBrite = 1; } else if (offset > 0.3f) {
                                backgroundBrite = (offset - 0.3f) * 4;
                            }
                            // After frame 18, brightness fades as (22 - frame) / 4: 1 at 18 and
                            // 0.5 at 20, which matches the formula used after 20, so there is no
                            // jump.
                            if (frame > 18) {
                                backgroundBrite = 1;
                                backgroundBrite *= (22 - frame) / 4f;
                            }
                        } else {
                            // frame keeps double speed until 25. The background is dark from 22 to
                            // 25, and from 25 the starfield replaces the scene, its brightness
                            // ramping from 0 to 1 over frames 25 to 26.
                            if (frame < 25) { frame += frameTime; }
                            backgroundBrite = 1;
                            if (frame < 22) { backgroundBrite *= (22 - frame) / 4f; } else if (frame < 25) {
                                backgroundBrite = 0;
                            }
                            if (frame >= 25) { starryBackground = true; }
                            if (frame >= 25 && frame < 26) {
                                backgroundBrite = frame - 25;
                            }
                            // A second ease from frame 20 to 30 adds up to 12000 more units of
                            // rise on top of the first, whose offset keeps easing until about
                            // frame 22.3.
                            float t2 = (frame-20) * 2;
                            if (t2 > 20) { t2 = 20; }
                            float offset2 = 0.5f - (float)Math.Cos((t2 / 20) *Math.PI) * 0.5f;
                            player.camMgr.SetFocus(startScroll + new Vector2(0, offset*-6000 + offset2*-12000), -12-zoom, 1);
                        }
                    }

                    // Needs all ten watchers, which only the climb Init creates. Watcher 9
                    // switches to "oppress" at 27, and the others start "doom" between 30 and
                    // 34.1, not in index order.
                    if (draw.watcher != null && draw.watcher.Count > 9) {
                        if (prevFrame < 27 && frame >= 27) {
                            draw.watcher[9].anim.SetAnim("oppress", false, true);
                        }
                        if (prevFrame < 31 && frame >= 31) {
                            draw.watcher[7].anim.SetAnim("doom", false, true);
                        }
                        if (prevFrame < 30 && frame >= 30) {
                            draw.watcher[5].anim.SetAnim("doom", false, true);
                        }
                        if (prevFrame < 30.5f && frame >= 30.5f) {
                            draw.watcher[6].anim.SetAnim("doom", false, true);
                        }
                        if (prevFrame < 31.5f && frame >= 31.5f) {
                            draw.watcher[8].anim.SetAnim("doom", false, true);
                        }
                        if (prevFrame < 32 && frame >= 32) {
                            draw.watcher[4].anim.SetAnim("doom", false, true);
                        }
                        if (prevFrame < 32.5f && frame >= 32.5f) {
                            draw.watcher[3].anim.SetAnim("doom", false, true);
                        }
                        if (prevFrame < 32.9f && frame >= 32.9f) {
                            draw.watcher[2].anim.SetAnim("doom", false, true);
                        }
                        if (prevFrame < 33.3f && frame >= 33.3f) {
                            draw.watcher[1].anim.SetAnim("doom", false, true);
                        }
                        if (prevFrame < 34.1f && frame >= 34.1f) {
                            draw.watcher[0].anim.SetAnim("doom", false, true);
                        }
                    }

                    // Same accumulating shake as devour, starting at frame 30.
                    if (frame > 30) {
                        if ((int)(prevFrame * 30) != (int)(frame * 30)) {
                            float ot = (frame - 30) * 10;
                            ScrollManager.scroll += Rand.GetRandomVec2(-1, 1, -1, 1) * ot;
                        }
                    }

                    break;
            }
            // Triggers once, on the tick that crosses maxFrame - 7; credits then update only while
            // active.
            float creditFrame = maxFrame - 7;
            if (frame > creditFrame && prevFrame <= creditFrame) {
                credits.Credits.Init();
            }
            if (credits.Credits.active) {
                credits.Credits.Update(frameTime);
            }
        }

        /// <summary>
        /// Draws only the credits; the scene is drawn through DrawScene.
        /// </summary>
        internal static void Draw() {
            if (credits.Credits.active) {
                credits.Credits.Draw();
            }
        }

        /// <summary>
        /// Draws the watchers through OutroDraw.DrawWatchers, which leaves an additive sprite batch
        /// open on return.
        /// </summary>
        internal static void DrawRefract() {
            draw.DrawWatchers();
        }
    }
}
