/*
 * Draws a StringBuilder as glyphs taken from Text.texture instead of letters. DrawRunes splits the
 * text at spaces and counts the total glyphs so it can apply the alignment, then calls DrawRune
 * once per word, moving the position along after each. Each word becomes one glyph per two
 * characters, capped at four, and each space leaves one glyph-width of gap.
 */
using System.Text;

using Common;

namespace Seltenix.hud
{
    public class TextRunes
    {
        public static void DrawRunes(StringBuilder s, Vector2 loc, Color color,
            float size, int align)
        {
            // Scaling is applied before anything else, so a size of 1 gives 44 × 0.8 = 35.2 of
            // advance per glyph.
            size *= 0.8f;
            if (s.Length < 1)
            {
                return;
            }

            int start = 0;
            int i = 0;
            int glyphs = 0;
            //Calculate the total number of glyphs
            do
            {
                // This first pass only counts. For "abcde fg" the five-letter word gives 3 glyphs
                // (ab, cd, e), the space adds 1 and "fg" gives 1, for a total of 5.
                i++;
                if (i != start)
                {
                    if (i >= s.Length || s[i] == ' ')
                    {
                        int length = i - start;
                        int glyphLength = 0;
                        for (int a = 0; a < length; a += 2)
                        {
                            glyphLength++;
                        }
                        if (glyphLength > 4)
                        {
                            glyphLength = 4;
                        }
                        glyphs += glyphLength;
                        if (i < s.Length)
                        {
                            glyphs++;
                            start = i + 1;
                        }
                    }
                }
            } while (i < s.Length);

            start = 0;
            i = 0;

            float w = 44;

            // Align 1 centres the text on loc and 2 right-aligns it; any other value leaves loc as
            // the left edge. With 5 glyphs at size 1, centring moves loc.X left by 5 × 22 × 0.8 =
            // 88.
            switch (align)
            {
                case 1:
                    loc.X -= glyphs * (w / 2) * size;
                    break;
                case 2:
                    loc.X -= glyphs * w * size;
                    break;
            }

            do
            {
                i++;
                if (i != start)
                {
                    if (i >= s.Length || s[i] == ' ')
                    {
                        int length = i - start;
                        int glyphLength = DrawRune(s, loc, start, length,
                            size, align, color);
                        // Advances by the capped count that DrawRune returns, which equals the
                        // first pass's count, so the drawn width matches the width used for
                        // alignment.
                        loc.X += glyphLength * w * size;
                        if (i < s.Length)
                        {
                            loc.X += w * size;
                            start = i + 1;
                        }
                    }
                }
            } while (i < s.Length);
        }

        public static int DrawRune(StringBuilder s, Vector2 loc, int start,
            int count, float size, int align, Color color)
        {
            int glyphs = 0;
            for (int i = start; i < start + count; i += 2)
            {
                glyphs++;
            }
            if (glyphs > 4)
            {
                glyphs = 4;
            }

            float w = 44;

            int glyphIterations = 0;
            for (int i = start; i < start + count; i += 2)
            {
                // The glyph index is the sum of two char codes mod 18. The second char is read
                // whenever one exists anywhere in the builder, so the last character of an
                // odd-length word pairs with the space after it.
                int val = s[i];
                if (i < (s.Length - 1))
                {
                    val += s[i + 1];
                }

                val = val % 18;

                // When the first character of a pair is one of these punctuation marks, it
                // replaces the pair value with a fixed cell from 18 to 22.
                switch (s[i])
                {
                    case ':':
                        val = 18;
                        break;
                    case '.':
                        val = 19;
                        break;
                    case ',':
                        val = 20;
                        break;
                    case '?':
                        val = 21;
                        break;
                    case '!':
                        val = 22;
                        break;
                    default:
                        break;
                }

                // Cells are 64 wide, eight to a row, starting at (512, 256): 'a' + 'b' = 195, and
                // 195 % 18 = 15, giving column 7, row 1 and the rectangle at (960, 320).
                Rectangle iconRect = new Rectangle(
                    512 + (val % 8) * 64,
                    256 + (val / 8) * 64,
                    64, 64);

                SpriteTools.sprite.Draw(Text.texture, loc, iconRect, color, 0,
                    new Vector2(0, 48), size, SpriteEffects.None, 1f);
                loc.X += size * w;

                glyphIterations++;
                if (glyphIterations >= 4)
                {
                    return glyphs;
                }
            }
            return glyphs;
        }
    }
}
