/*
 * Builds and draws an on-screen message tied to a portal trigger on the current map. Init finds
 * the portal trigger and clears state. CheckReady fills readyMessage from the first open mission
 * and sets ready. Draw renders that message with a backing panel and a fade driven by frame,
 * maxFrame and cancelFrame. Draw reads readyMessage.Length, so it needs a prior CheckReady that
 * found a mission. Update zeroes frame each call.
 */
using System;
using System.Linq;
using System.Text;

using ProjectMage.texturesheet;
using Seltenix;
using Seltenix.hud;

namespace ProjectMage.gamestate
{
    public class ArchMessage
    {
        /// <summary>
        /// Cleared by Init, CheckReady and Update; no shown code sets it to true.
        /// </summary>
        public bool active;
        /// <summary>
        /// Wrapped lines of the mission description; null until CheckReady finds an open mission.
        /// </summary>
        public StringBuilder[] readyMessage;

        public float maxFrame;
        public float frame;

        /// <summary>
        /// Index into the map trigger list, or -1 when the map has no type-4 trigger.
        /// </summary>
        public int portalIdx;

        public Common.Rectangle portalRect;

        public bool ready;
        
        public float cancelFrame;

        public bool checkedReady;

        /// <summary>
        /// Runs before CheckReady and Draw.
        /// </summary>
        public void Init()
        {
            active = false;
            ready = false;
            readyMessage = null;
            checkedReady = false;
            portalIdx = -1;
            ProjectMage.map.triggers.MapTriggers triggers = GameSessionMgr.gameSession.mapMgr.triggers;
            // Of all type-4 triggers, keeps the one whose rect has the smallest Top. The strict
            // less-than keeps the earlier trigger on a tie.
            for(int i=0;i<triggers.trigger.Count;i++)
            {
                if (triggers.trigger[i].type == 4)
                {
                    if (portalIdx > -1)
                    {
                        if (triggers.trigger[i].rect.Top < triggers.trigger[portalIdx].rect.Top)
                        {
                            portalIdx = i;
                        }
                    }
                    else
                    {
                        portalIdx = i;
                    }
                }
            }
            // With no portal trigger, portalRect keeps whatever value it had before.
            if (portalIdx > -1)
            {
                portalRect = triggers.trigger[portalIdx].rect;
                
            }

            

        }

        /// <summary>
        /// Re-reads portalRect because the trigger rect may have changed since Init.
        /// </summary>
        public void CheckReady()
        {
            checkedReady = true;
            active = false;
            ready = false;
            readyMessage = null;
            ProjectMage.map.triggers.MapTriggers triggers = GameSessionMgr.gameSession.mapMgr.triggers;
            if (portalIdx > -1)
            {
                portalRect = triggers.trigger[portalIdx].rect;
                player.Player p = ProjectMage.player.PlayerMgr.GetMainPlayer();
                // Refreshes the list first so the scan below sees current availability.
                p.missions.UpdateAvailableMissions(true);
                // This local shadows the field, so the field active stays false here; only ready
                // reflects the result.
                bool active = false;
                for (int i = 0; i < p.missions.availableMissions.Count; i++)
                {
                    Chronicler.missions.Mission m = Chronicler.missions.MissionCatalog.mission[p.missions.availableMissions[i]];
                    // Only missions of type 0 or 1 qualify, and only if they are not completed
                    // yet. The first match in list order wins.
                    if (m.GetMissionType() == 1 || m.GetMissionType() == 0)
                    {
                        if (!p.missions.completedMissions.Contains(p.missions.availableMissions[i]))
                        {
                            active = true;
                            // Wraps the description at width 70, padded by a marker line above and
                            // below.
                            readyMessage = hud.WordWrap.Wrap(p, "˱\r\n" + m.GetDescription() + "\r\n˱", 70, 0);
                            
                            break;
                        }
                    }
                }

                if (active)
                {
                    //MAKE THE PORTAL READY
                    ready = true;
                }

            }

        }

        public void Update(float frameTime)
        {
            GameSession gameSession = GameSessionMgr.gameSession;
            int currentArea = gameSession.currentArea;
            // Resets every frame, which keeps Draw's opacity at zero until frame is set elsewhere.
            active = false;
            frame = 0;
        }

        public void Draw()
        {
            float screenWidth = (float)ProjectMage.Game1.Instance.GraphicsDevice.Viewport.Width;
            float screenHeight = (float)ProjectMage.Game1.Instance.GraphicsDevice.Viewport.Height;
            // Horizontally centred, one tenth of the way down the screen.
            Common.Vector2 drawCenter = (new Common.Vector2(screenWidth, screenHeight)) * new Common.Vector2(0.5f, 0.1f);
            // Scales against a 1080-pixel-high reference.
            float scale = (screenHeight) / 1080f;
            float opacity = frame;
            // Ramps in with frame and fades out over the last frame unit. With maxFrame 10 and
            // frame 9.5, opacity is 0.5.
            if (frame > maxFrame - 1)
            {
                opacity = maxFrame - frame;
            }
            if (opacity > 1)
            {
                opacity = 1.0f;
            }

            // A cancel fade subtracts the missing part of cancelFrame. A cancelFrame of 0.75 takes
            // 0.25 off, and opacity can go below zero.
            if (cancelFrame > 0)
            {
                opacity -= (1.0f - cancelFrame);
            }
            Common.SpriteTools.BeginAlpha();
            // The backing panel is scaled in height by the line count and shifted down 20 units
            // per line.
            Textures.tex[ProjectMage.particles.ParticleManager.spritesTexIdx].Draw(drawCenter + new Common.Vector2(0, (float)readyMessage.Length * 20f * scale), 0, scale * new Common.Vector2(18, (float)readyMessage.Length),
                0f, 0f, 0f, 0f, opacity, 0.65005f);
            for (int i = 0; i < readyMessage.Length; i++)
            {
                float fadeIn = (float)(i * -1) - 0.1f + (maxFrame - frame) * 0.7f;
                if (i == readyMessage.Length - 1)
                {
                    fadeIn = -0.1f + (maxFrame - frame) * 0.7f;
                }
                if (fadeIn > 0)
                {
                    float fadeInAmount = fadeIn;
                    if (fadeInAmount > 1)
                    {
                        fadeInAmount = 1;
                    }
                    Text.DrawText(readyMessage[i], drawCenter + new Common.Vector2(0, 40f * (float)i * scale), new Common.Color(1.0f, 1.0f, 1.0f, fadeInAmount * opacity), 0.65f * scale, 1);
                    // Set after the first drawn line so later lines keep the line colour; it is
                    // reset once the loop ends.
                    Text.lineColorSave = true;
                }
            }


            Text.lineColorSave = false;
            Common.SpriteTools.End();
        }
    }
}
