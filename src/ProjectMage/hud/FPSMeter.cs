/*
 * Keeps the last 60 frame times in a ring that SetFrameTime fills. When GameState.drawFPS is set
 * and the HUD is not hidden, Draw averages that ring into a rounded frames-per-second number. It
 * draws the digits in yellow near the top right of a 1920x1080 layout, scaled to the viewport.
 * highestFPS records the largest number reached so far.
 */
using System;
using System.Linq;
using System.Text;
using Common;
using Seltenix.hud;

namespace ProjectMage.hud
{
    public class FPSMeter
    {
        static int highestFPS = 0;

        static int frameTimeIndex = 0;

        /// <summary>
        /// Slots not yet written stay at zero until 60 frames have been recorded, so early averages
        /// are lower and the shown figure is higher.
        /// </summary>
        static float[] frameTime = new float[60];

        static StringBuilder fpsStringBuilder = new StringBuilder();
        static char[] chars = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };

        public static void SetFrameTime(float inFrameTime)
        {
            frameTime[frameTimeIndex] = inFrameTime;
            // Wraps back to 0 after slot 59, so each new sample overwrites the oldest one.
            frameTimeIndex = (frameTimeIndex + 1) % frameTime.Length;
        }

        /// <summary>
        /// Builds the digits from the end of a 32-char buffer backwards. Zero and negative input
        /// take the first digit from a negated remainder, so the value itself is never negated. For
        /// example, a = -26 with radix 16: -(-26 % 16) = 10 gives 'A', a becomes 1, the loop adds
        /// '1', then '-', giving "-1A". radix must be between 2 and 16 to stay inside tab.
        /// </summary>
        public string IntToString(int a, int radix)
        {
                 
            char[] tab = "0123456789ABCDEF".ToCharArray();
            char[] buf = new char[32];
            int pos = buf.Length;
            bool isNegative = a < 0;
            if (a <= 0)
            {
                buf[--pos] = tab[-(a % radix)];
                a = -(a / radix);
            }
            while (a != 0)
            {
                buf[--pos] = tab[a % radix];
                a /= radix;
            }
            if (isNegative) buf[--pos] = '-';
            return new string(buf, pos, buf.Length - pos);
        }

        public static void Draw()
        {
            if (gamestate.GameState.drawFPS && !gamestate.GameState.hideHUD)
            {
                float hScale = (float)Game1.Instance.GraphicsDevice.Viewport.Width / 1920.0f;
                float vScale = (float)Game1.Instance.GraphicsDevice.Viewport.Height / 1080.0f;

                fpsStringBuilder.Clear();

                float averageFrameTime = 0f;
                for (int i = 0; i < frameTime.Length; i++)
                {
                    averageFrameTime += frameTime[i];
                }
                averageFrameTime /= frameTime.Length;

                // For example, an average of 0.02 s gives 50.
                int fpsNum = (int)Math.Round(1.0f / averageFrameTime);
                if (fpsNum > highestFPS)
                {
                    highestFPS = fpsNum;
                }

                bool digitChanged = false;

                // Takes digits from the ten-thousands place down. digitChanged drops leading zeros
                // but keeps inner and trailing ones, so 50 gives "5" then "0". A figure of 0
                // appends nothing. A leading digit of 10 or more fails the chars.Length check and
                // is left out.
                for (int i = 4; i >= 0; i--)
                {
                    int tenPow = (int)Math.Pow(10, (double)i);
                    int digit = fpsNum / tenPow;

                    if (digit > 0)
                    {
                        digitChanged = true;
                    }

                    fpsNum -= digit * tenPow;

                    if (digit > 0 || digitChanged)
                    {
                        if (digit < chars.Length)
                        {
                            fpsStringBuilder.Append(chars[digit]);
                        }
                    }

                }

                Color col = new Color(1.0f, 1.0f, 0.0f, 1.0f);

                Text.DrawText(fpsStringBuilder, new Vector2(1800f * hScale, 80.0f * vScale), col, vScale, 0);
                
            }
        }

        

    }
}
