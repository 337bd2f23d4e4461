/*
 * Polls the mouse in each Update and turns button edges (pressed now, released on the last poll)
 * into one-shot click flags that stay set until EndDraw clears them. Each frame, Update must
 * therefore come before input reads and EndDraw after them. Mouse movement shows and enables the
 * mouse on the given player's input profile and starts a visibility timer of 10; gamepad activity
 * zeroes it, and a key press disables the mouse. Click queries answer only for player ID 0, only
 * while the window has focus and the cursor is active. VideoOptions lists display modes filtered
 * by width and aspect ratio.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProjectMage.player;
using ProjectMage.gamestate;
using Common;
using Seltenix.UIFormat;

namespace ProjectMage.config
{
    public static class MouseMgr
    {
        /// <summary>
        /// The mouse buttons as InputMapping input codes.
        /// </summary>
        public const int INPUT_MOUSE_LEFT = InputMapping.KEY_LEFT_MOUSE;
        public const int INPUT_MOUSE_RIGHT = InputMapping.KEY_RIGHT_MOUSE;
        public const int INPUT_MOUSE_MIDDLE = InputMapping.KEY_MIDDLE_MOUSE;
        public const int INPUT_MOUSE_X1 = InputMapping.KEY_MOUSE_X1;
        public const int INPUT_MOUSE_X2 = InputMapping.KEY_MOUSE_X2;

        /// <summary>
        /// The previous poll; click edges and scroll changes are measured against it, and it is
        /// stored at the end of every Update whether or not the window has focus.
        /// </summary>
        public static MouseState preState;

        /// <summary>
        /// Updated only while focused, so it keeps the last focused position otherwise.
        /// </summary>
        public static Vector2 mLoc;
        public static bool isLeftClick = false;
        public static bool isRightClick = false;
        public static bool isMiddleClick = false;
        public static bool isX1Click = false;
        public static bool isX2Click = false;
        public static bool isScrollUp = false;
        public static bool isScrollDown = false;

        /// <summary>
        /// Set to activeFrame &gt; 0 at the end of Update. Draw also uses activeFrame as the cursor
        /// alpha, which XNA clamps to 1, so the cursor fades out only in the last unit before the
        /// timer expires.
        /// </summary>
        public static bool isActive = false;
        public static float activeFrame = 0;
        public static float moveFrame = 0;
        public static bool mouseAim = false;

        public static void Update(float realTime, Player player)
        {
            activeFrame -= realTime;
            moveFrame -= realTime;

            Vector2 preMLoc = mLoc;
            MouseState state = Mouse.GetState();
            // Runs before any field of state is read and takes it by reference, so whatever it
            // leaves in state is what the rest of Update uses.
            GameInputRecorder.UpdateMouse( ref state);
            if (GameStateManager.activeFocus)
            {
                mLoc = new Vector2(state.X, state.Y);
            }
            // Any change in position counts as movement and restarts the visibility timer at 10.
            if (mLoc.X != preMLoc.X || mLoc.Y != preMLoc.Y)
            {
                player.inputProfile.showMouse = true;
                player.inputProfile.mouseEnable = true;
                activeFrame = 10;
                moveFrame = 0.1f;
                mouseAim = true;
            }
            if (GameStateManager.activeFocus)
            {
                player.inputProfile.msLeftButton = state.LeftButton;
                player.inputProfile.msRightButton = state.RightButton;
                player.inputProfile.msMiddleButton = state.MiddleButton;
                player.inputProfile.msXButton1 = state.XButton1;
                player.inputProfile.msXButton2 = state.XButton2;

                if (state.LeftButton == ButtonState.Pressed && preState.LeftButton ==
                    ButtonState.Released)
                {
                    isLeftClick = true;
                }
                if (state.RightButton == ButtonState.Pressed && preState.RightButton ==
                    ButtonState.Released)
                {
                    isRightClick = true;
                }
                if (state.MiddleButton == ButtonState.Pressed && preState.MiddleButton ==
                    ButtonState.Released)
                {
                    isMiddleClick = true;
                }
                if (state.XButton1 == ButtonState.Pressed && preState.XButton1 ==
                    ButtonState.Released)
                {
                    isX1Click = true;
                }
                if (state.XButton2 == ButtonState.Pressed && preState.XButton2 ==
                    ButtonState.Released)
                {
                    isX2Click = true;
                }

                player.inputProfile.mouseVec = mLoc;
                if (state.ScrollWheelValue > preState.ScrollWheelValue)
                {
                    isScrollDown = true;
                }
                if (state.ScrollWheelValue < preState.ScrollWheelValue)
                {
                    isScrollUp = true;
                }
            }
            // Any of the four pads with a non-zero stick axis or a pressed Start, Back, A, B, X or
            // Y hides the cursor at once.
            for (int i = 0; i < 4; i++)
            {
                GamePadState padState = GlobalInputMgr.GetGamePadState(i);
                if (padState.IsConnected == true)
                {
                    if (padState.ThumbSticks.Left.Y != 0 || padState.ThumbSticks.Right.Y != 0 ||
                        padState.ThumbSticks.Left.X != 0 || padState.ThumbSticks.Right.X != 0 ||
                        padState.Buttons.Start == ButtonState.Pressed || padState.Buttons.Back ==
                        ButtonState.Pressed || padState.Buttons.A == ButtonState.Pressed ||
                        padState.Buttons.B == ButtonState.Pressed || padState.Buttons.X ==
                        ButtonState.Pressed || padState.Buttons.Y == ButtonState.Pressed)
                    {
                        activeFrame = 0;
                        moveFrame = 0;
                    }
                }
            }
            // A key press disables the mouse on the profile but sets the timer to 10, so isActive
            // stays true.
            if (GlobalInputMgr.GetKeyPressedCount() > 0)
            {
                player.inputProfile.mouseEnable = false;
                activeFrame = 10;
                moveFrame = 0;
            }

            preState = state;

            isActive = (activeFrame > 0);
        }

        /// <summary>
        /// Draws only while active and only for the main player.
        /// </summary>
        public static void Draw( Player p )
        {
            if (isActive == false)
            {
                return;
            }
            if (p.ID != PlayerMgr.GetMainPlayer().ID)
            {
                return;
            }

            // Scales the sprite to the viewport height relative to 1080; a 720-pixel viewport
            // gives 0.667.
            float resVal = Game1.Instance.GraphicsDevice.Viewport.Height;
            float resToThresh = resVal / 1080f;

            if (GameState.state == 1 && p != null)
            {
                ConfigMgr.mouseControl = 1;
                if (ConfigMgr.mouseControl == 0 && p.menu.IsModalActive() == false &&
                    p.dialog.active == false)
                {
                    return;
                }
                if (p.charIdx > -1)
                {
                    character.Character c = character.CharMgr.character[p.charIdx];
                    if (c != null)
                    {
                        // Converts the character's screen position from ScrollManager.screenSize
                        // units to viewport pixels so it can be compared with mLoc.
                        Vector2 cScreenLoc = resVal / ScrollManager.screenSize.Y *
                            ScrollManager.GetScreenLoc(c.draw.drawCenter, 0);
                        if (c.draw.aiming)
                        {
                            // While aiming, the sprite is rotated along the vector from the
                            // character to the cursor plus pi, pivoting on the cell centre (64,
                            // 64).
                            Vector2 relPos = mLoc - cScreenLoc;
                            float rot = Trig.GetAngle(new Vector2(), relPos);
                            SpriteTools.sprite.Draw(UIRender.interfaceTex, mLoc,
                                new Rectangle(128, 320, 128, 128), new Color(1, 1, 1, activeFrame),
                                rot + (float)Math.PI, new Vector2(64, 64), resToThresh * 0.5f,
                                SpriteEffects.None, 1);
                            return;
                        }
                        else if (p.menu.IsModalActive() == false && p.dialog.active == false)
                        {
                            // Outside menus and dialog, the sprite pivots near its right edge at
                            // -pi/4, turned a further -pi/2 when the cursor is left of the
                            // character.
                            SpriteTools.sprite.Draw(UIRender.interfaceTex, mLoc,
                                new Rectangle(128, 320, 128, 128), new Color(1, 1, 1, activeFrame),
                                -(float)Math.PI * .25f - ((mLoc.X < cScreenLoc.X) ?
                                    (float)Math.PI * .5f : 0), new Vector2(126, 64),
                                resToThresh * 0.35f, SpriteEffects.None, 1);
                            return;
                        }
                    }
                }
            }
            // Fallback cursor: fixed rotation of 1.25 pi at half the resolution scale.
            SpriteTools.sprite.Draw(UIRender.interfaceTex, mLoc,
                new Rectangle(128, 320, 128, 128), new Color(1, 1, 1, activeFrame),
                (float)Math.PI * 1.25f, new Vector2(126, 64), resToThresh * 0.5f,
                SpriteEffects.None, 1);
        }

        /// <summary>
        /// True only for player ID 0 with window focus and an active cursor.
        /// </summary>
        private static bool GetIsActive( Player p )
        {
            if (GameStateManager.activeFocus && p.ID == 0 && isActive == true)
            {
                return true;
            }
            return false;
        }
        internal static bool IsClick( Player p )
        {
            if (GetIsActive( p ) && isLeftClick == true)
            {
                return true;
            }
            return false;
        }
        internal static bool IsRightClick( Player p )
        {
            if (GetIsActive( p ) && isRightClick == true)
            {
                return true;
            }
            return false;
        }
        internal static bool IsMiddleClick( Player p )
        {
            if (GetIsActive( p ) && isMiddleClick == true)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Clicks need GetIsActive, but scroll only needs player ID 0, not focus or an active
        /// cursor.
        /// </summary>
        internal static void GetInput( Player p, out bool leftClick, out bool rightClick,
            out bool middleClick, out bool x1Click, out bool x2Click, out bool scrollUp,
            out bool scrollDown )
        {
            if (GetIsActive( p ) == true)
            {
                leftClick = isLeftClick;
                rightClick = isRightClick;
                middleClick = isMiddleClick;
                x1Click = isX1Click;
                x2Click = isX2Click;
            }
            else
            {
                leftClick = rightClick = middleClick = x1Click = x2Click = false;
            }
            if (p.ID == 0)
            {
                scrollUp = isScrollUp;
                scrollDown = isScrollDown;
            }
            else
            {
                scrollUp = scrollDown = false;
            }
        }
        /// <summary>
        /// Bounds are strict: for a rect at X 100 with width 50, only X from 101 to 149 counts, and
        /// both edges are outside.
        /// </summary>
        internal static bool IsMouseInRect( Player p, Rectangle itemRect )
        {
            int playerID = 0;
            if (p.ID != playerID)
            {
                return false;
            }
            if (isActive == true && mLoc.X > itemRect.X && mLoc.X < itemRect.Right && mLoc.Y >
                itemRect.Y && mLoc.Y < itemRect.Bottom)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Nothing else in this class clears these flags, so skipping this call would report a
        /// click on every later frame.
        /// </summary>
        internal static void EndDraw()
        {
            isLeftClick = false;
            isRightClick = false;
            isMiddleClick = false;
            isScrollUp = false;
            isScrollDown = false;
            isX1Click = false;
            isX2Click = false;
        }
    }

    public class VideoOptions
    {
        public static List<int> Framerates = new List<int> {60, 72, 85, 90, 100, 120, 144, 165, 170,
            180, 240, 360 };
        /// <summary>
        /// The integer aspect ratio is width * 100 / height, so 1920x1080 gives 177. Fullscreen
        /// takes it from the last supported mode and keeps only modes at least 1280 wide with the
        /// same ratio: 1280x720 (177) passes and 1280x1024 (125) does not. Windowed mode keeps
        /// every mode at least 1280 wide. If nothing passes, every mode is returned unfiltered.
        /// </summary>
        public static List<Point> GetResolutions(Microsoft.Xna.Framework.Graphics.GraphicsDevice dev, int fullscreen)
        {
            List<Point> resolutions = new List<Point>();

            Microsoft.Xna.Framework.Graphics.DisplayModeCollection models =
                Game1.Instance.GraphicsDevice.Adapter.SupportedDisplayModes;

            int aspectRatio;
            if (fullscreen == 1)
            {
                aspectRatio = models.Last().Width * 100 / models.Last().Height;
            }
            else
            {
                aspectRatio = Game1.Instance.GraphicsDevice.Adapter.CurrentDisplayMode.Width *
                    100 / Game1.Instance.GraphicsDevice.Adapter.CurrentDisplayMode.Height;
            }

            foreach (Microsoft.Xna.Framework.Graphics.DisplayMode dispMode in models)
            {
                if (dispMode.Width >= 1280)
                {
                    if (fullscreen == 0 || (aspectRatio == dispMode.Width * 100 / dispMode.Height) )
                    {
                        resolutions.Add(new Point(dispMode.Width, dispMode.Height));
                    }
                }
            }
            if (resolutions.Count == 0)
            {
                foreach (Microsoft.Xna.Framework.Graphics.DisplayMode dispMode in models)
                {
                    resolutions.Add(new Point(dispMode.Width, dispMode.Height));
                }
            }

            return resolutions;
        }
    }
}
