/*
 * Tracks window focus and runs two countdown timers that drive a rotating save or load rune in the
 * top-right corner of the screen. Saving and Loading reset their timer to 3, the Update(float)
 * overload counts them down by frame time, and Draw shows the rune while a timer is above zero. It
 * also checks whether another local player already holds a gamepad.
 */
using System;

using Common;
using ProjectMage.hud;
using ProjectMage.config;
using ProjectMage.player;

namespace ProjectMage.gamestate {
    public class GameStateManager {
        public static bool activeFocus;
        public static float writeFrame = 0f;
        public static float readFrame = 0f;

        /// <summary>
        /// Stores focus and ticks the console; the timers are counted down only by the other Update
        /// overload.
        /// </summary>
        public static void Update(bool isActive, float frameTime) {
            activeFocus = isActive;
            GameConsole.Update(frameTime);
        }

        internal static void Saving() {
            writeFrame = 3.0f;
        }

        internal static void Loading() {
            readFrame = 3.0f;
        }

        internal static void Update(float frameTime) {
            if (writeFrame > 0f) {
                writeFrame -= frameTime;
            }
            if (readFrame > 0f) {
                readFrame -= frameTime;
            }
        }

        internal static void Draw(Texture2D interfaceTex) {
            if (!GameState.hideHUD) {
                GameConsole.Draw();
                // Only one rune is shown at a time: the white save rune wins over the yellow load
                // rune (blue set to 0).
                if (writeFrame > 0f) {
                    DrawSaveLoadRune(interfaceTex, 1f, 1f, 1f, writeFrame);
                }
                else if (readFrame > 0f) {
                    DrawSaveLoadRune(interfaceTex, 1f, 1f, 0f, readFrame);
                }
            }
        }

        private static void DrawSaveLoadRune(Texture2D interfaceTex, float r, float g, float b, float frame) {
            // Scales layout to a 1080-pixel-high reference; at 720 pixels high xratio is about
            // 0.667, so the rune sits about 67 pixels in from the right and top edges.
            float xratio = (float)Game1.Instance.GraphicsDevice.Viewport.Height / 1080.0f;
            float fade = 1.0f;
            float alpha = 1.0f;
            fade = 0.75f + (float)Math.Cos((double)(frame * 2.0f)) * 0.25f;
            // Fades in during the first half second and out during the last: frame 2.75 gives
            // alpha 0.5, and frame 0.25 also gives 0.5.
            if (frame > 2.5f) {
                alpha *= (3.0f - frame) * 2.0f;
            }
            if (frame < 0.5f) {
                alpha *= frame * 2.0f;
            }
            float wid = (float)Game1.Instance.GraphicsDevice.Viewport.Width;
            // The outer ring rotates by the remaining time in radians, while the inner layer
            // pulses between 0.5 and 1.0 opacity from the cosine term.
            SpriteTools.sprite.Draw(interfaceTex, new Vector2(wid - 100.0f * xratio, 100.0f * xratio), new Common.Rectangle(640, 704, 128, 128), new Color(r, g, b, alpha), frame, new Vector2(64.0f, 64.0f), 0.5f * xratio, SpriteEffects.None, 0.0f);
            SpriteTools.sprite.Draw(interfaceTex, new Vector2(wid - 100.0f * xratio, 100.0f * xratio), new Common.Rectangle(768, 704, 128, 128), new Color(r, g, b, fade * alpha), 0.0f, new Vector2(64.0f, 64.0f), 0.5f * xratio, SpriteEffects.None, 0.0f);
        }

        /// <summary>
        /// Skips the caller's own index, and counts only active local players, when looking for a
        /// match on the given gamepad.
        /// </summary>
        internal static bool IsGamepadUsedByCoopPlayer(int iD, int gamepadIdx) {
            for (int i = 0; i < PlayerMgr.player.Length; i++) {
                if (i != iD && PlayerMgr.player[i].active && PlayerMgr.player[i].isLocal && PlayerMgr.player[i].inputProfile.gamepadIdx == gamepadIdx) {
                    return true;
                }
            }
            return false;
        }
    }
}
