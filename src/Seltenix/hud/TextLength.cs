/*
 * Gives the horizontal width of a single character for laying out HUD text, so callers can add up
 * per-character widths to measure a string. GetLength is the entry point. It sends chars at or
 * above 0x2EE0, plus the curly double quotes and the ellipsis, to the shared glyph data, and sends
 * every other character to one of two hand-written switch tables chosen by the accessible-font
 * setting. The class keeps no state of its own; its only shared inputs are Text.glyphData and
 * ConfigMgr.accessiblefont, both read on each call. Both tables fall back to a fixed default for
 * any character they do not list.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Seltenix.hud
{
    /// <summary>
    /// Has no fields, so one instance can serve any number of callers, and each result depends only
    /// on the character and the two shared inputs read in GetLength.
    /// </summary>
    public class TextLength
    {
        /// <summary>
        /// Picks the width source in a fixed order, and the glyph data check runs first, so the
        /// accessible-font setting has no effect on the characters it covers; '…', for example,
        /// comes from Text.glyphData whichever font is set. Summing GetLength over "Hi" gives 37 +
        /// 10 = 47 with the normal table and 30.71 + 11.62 = 42.33 with the accessible one.
        /// </summary>
        public float GetLength(char c)
        {
            // The threshold compares a UTF-16 code unit, so every char from 0x2EE0 up to 0xFFFF
            // goes to the glyph data, including each half of a surrogate pair, which is looked up
            // on its own.
            if (c >= 0x2ee0 || c == '“' || c == '”' || c == '…')
            {
                // The glyph data value is passed through unchanged; this class adds no scaling,
                // fallback or default for these characters.
                return Text.glyphData.GetGlyphLength(c);
            }
            // The setting is read on every call rather than cached, so switching it changes the
            // very next width this method returns.
            if (ProjectMage.config.ConfigMgr.accessiblefont)
            {
                return GetLengthAccessible(c);
            }
            else
            {
                return GetLengthNormal(c);
            }
        }

        /// <summary>
        /// Switch table for the default font. Many characters share a width by falling through
        /// stacked case labels, and accented Latin letters are grouped with their base letter, so
        /// 'é' measures the same 22 as 'e'. Any character without a case, including the ordinary
        /// space, returns the default 25.
        /// </summary>
        private float GetLengthNormal(char c)
        {
            // C# requires every case label in a switch to be unique, so a character can sit in
            // only one group; giving a character a new width means taking it out of its current
            // group first.
            switch (c)
            {
                // These characters measure 0, so appending any number of them to a string leaves
                // its summed width unchanged.
                case 'ʣ':
                case 'ʤ':
                case 'ʦ':
                case 'ʧ':
                case 'ʫ':
                case '˿':
                    return 0;
                // This group falls through past the blank line into the letters below it, so every
                // character from 'ʨ' through 'ภ' shares the width 60.
                case 'ʨ':
                case 'ʩ':
                case 'ʪ':
                case 'ʲ':
                case 'ʳ':
                case 'ʴ':
                case 'ʵ':
                case 'ʶ':
                case 'ʷ':
                case 'ʸ':
                case 'ʹ':
                case 'ʺ':
                case 'ʻ':
                case 'ʼ':
                case 'ˀ':
                case 'ˁ':
                case '˂':
                case '˃':
                case '˅':
                case 'ˆ':

                case 'ก':
                case 'ข':
                case 'ฃ':
                case 'ค':
                case 'ฅ':
                case 'ฆ':
                case 'ง':
                case 'จ':
                case 'ฉ':
                case 'ช':
                case 'ซ':
                case 'ฌ':
                case 'ญ':
                case 'ฎ':
                case 'ฏ':
                case 'ฐ':
                case 'ฑ':
                case 'ฒ':
                case 'ณ':
                case 'ด':
                case 'ต':
                case 'ถ':
                case 'ท':
                case 'ธ':
                case 'น':
                case 'บ':
                case 'ป':
                case 'ผ':
                case 'ฝ':
                case 'พ':
                case 'ฟ':
                case 'ภ':
                    return 60;
                // A separate case group with the same value, 60, as the block above; because it is
                // kept apart, one group's width can change without touching the other.
                case 'ʮ':
                case 'ʯ':
                    return 60;
                // '₠' has a case only in this table; GetLengthAccessible has none for it, so it
                // measures 50 here and the default 20 there.
                case 'ʰ':
                case 'ʱ':
                case '₠':
                    return 50;
                // The values from '®' to '…' match those in GetLengthAccessible, so these symbols
                // keep their width when the font setting changes.
                case '®':
                    return 26f;
                case '™':
                    return 43f;
                case '˚':
                    return 18f;
                case '˙':
                    return 18f;
                case '…':
                    return 40f;
                // This combining mark measures 0, so 'e' followed by it sums to 22, the same as
                // 'e' alone. The accessible table has no case for it, so there the same pair sums
                // to 25.73 + 20 = 45.73.
                case '́':
                    return 0f;
                // Lowercase Latin letters start here. Integer and float literals are both widened
                // to the float return type, so 26 and 26f give the same result.
                case 'a':
                case 'à':
                case 'á':
                case 'â':
                case 'ã':
                case 'ä':
                case 'ą':
                    return 22f;
                case 'b':
                    return 27f;
                case 'c':
                case 'ç':
                case 'ć':
                    return 24f;
                case 'd':
                    return 28f;
                case 'e':
                case 'è':
                case 'é':
                case 'ê':
                case 'ë':
                case 'ę':
                    return 22f;
                case 'f':
                    return 15f;
                case 'g':
                    return 25f;
                case 'h':
                    return 26;
                // The narrow letters 'i', 'j' and 'l' measure 10 against 40 for 'm', so a
                // ten-letter run of 'i' sums to 100 while one of 'm' sums to 400.
                case 'i':
                case 'ì':
                case 'í':
                case 'î':
                case 'ï':
                    return 10;
                case 'j':
                    return 10f;
                case 'k':
                    return 25;
                case 'l':
                case 'ł':
                    return 10;
                case 'm':
                    return 40;
                case 'n':
                case 'ñ':
                case 'ń':
                    return 26;
                case 'o':
                case 'ò':
                case 'ó':
                case 'ô':
                case 'õ':
                case 'ö':
                    return 27f;
                case 'p':
                    return 27;
                case 'q':
                    return 26;
                case 'r':
                    return 17;
                case 's':
                case 'ś':
                    return 18;
                case 't':
                    return 17;
                case 'u':
                case 'ù':
                case 'ú':
                case 'û':
                case 'ü':
                    return 27;
                case 'v':
                    return 22;
                case 'w':
                    return 36;
                case 'x':
                    return 28;
                case 'y':
                case 'ý':
                case 'ÿ':
                    return 26;
                case 'z':
                case 'ź':
                case 'ż':
                    return 22;
                // The straight apostrophe measures 9 and the left single quote 5; the right single
                // quote, listed further down, measures 10. The accessible table has no case for
                // the left quote, so there it takes the default 20.
                case '\'':
                    return 9;
                case '‘':
                    return 5;

                // Uppercase Latin letters, again grouped with their accented forms. Capitals have
                // their own widths: 'A' is 34 against 22 for 'a', and 'M' is 42 against 40 for
                // 'm'.
                case 'A':
                case 'À':
                case 'Á':
                case 'Â':
                case 'Ã':
                case 'Ä':
                case 'Ą':
                    return 34;
                case 'B':
                    return 28;
                case 'C':
                case 'Ç':
                case 'Ć':
                    return 36;
                case 'D':
                    return 33;
                // Cyrillic 'Ё' shares the Latin 'E' group, so it measures 28 like 'E', while the
                // other Cyrillic capitals further down have entries of their own.
                case 'E':
                case 'È':
                case 'É':
                case 'Ê':
                case 'Ë':
                case 'Ę':
                case 'Ё':
                    return 28;
                case 'F':
                    return 25;
                case 'G':
                    return 41;
                case 'H':
                    return 37;
                // Cyrillic 'І' and 'Ї' share the Latin 'I' width of 16 in this table.
                case 'I':
                case 'Ì':
                case 'Í':
                case 'Î':
                case 'Ï':
                case 'І':
                case 'Ї':
                    return 16;
                case 'J':
                    return 13;
                case 'K':
                    return 34;
                case 'L':
                case 'Ł':
                    return 30;
                case 'M':
                    return 42;
                case 'N':
                case 'Ñ':
                case 'Ń':
                    return 35;
                case 'O':
                case 'Ò':
                case 'Ó':
                case 'Ô':
                case 'Õ':
                case 'Ö':
                    return 42;
                case 'P':
                    return 31;
                case 'Q':
                    return 42;
                case 'R':
                    return 35;
                case 'S':
                case 'Ś':
                    return 24;
                case 'T':
                    return 35;
                case 'U':
                case 'Ù':
                case 'Ú':
                case 'Û':
                case 'Ü':
                    return 37;
                case 'V':
                    return 35;
                case 'W':
                    return 44;
                case 'X':
                    return 35;
                case 'Y':
                case 'Ý':
                case 'Ÿ':
                    return 34;
                case 'Z':
                case 'Ź':
                case 'Ż':
                    return 35;

                case '%':
                    return 32;
                case '&':
                    return 34;

                // Digits differ in width, so numbers with the same number of digits can measure
                // differently: "11" sums to 40 while "88" sums to 56.
                case '0':
                    return 27;
                case '1':
                    return 20;
                case '2':
                    return 25;
                case '3':
                    return 24;
                case '4':
                    return 28;
                case '5':
                    return 25;
                case '6':
                    return 27;
                case '7':
                    return 24;
                case '8':
                    return 28;
                case '9':
                    return 27;

                // The non-breaking space measures 10, while the ordinary space has no case and
                // takes the default 25.
                case '\u00a0':
                    return 10f;

                case ',':
                case '.':
                    return 10;
                case ':':
                    return 12;
                case '’':
                    return 10;

                case '$':
                    return 24;
                case '\u0081':
                    return 32;

                case '+':
                    return 32f;
                case '¡':
                    return 16;
                case '¿':
                    return 24;

                // The ligature letters are among the widest Latin entries: 'Œ' at 52 is wider than
                // 'O' at 42.
                case 'Æ':
                    return 48;
                case 'Œ':
                    return 52;
                case 'æ':
                    return 34;
                case 'œ':
                    return 43;
                case '«':
                case '»':
                    return 32;
                case 'ß':
                    return 30;

                // The em dash measures 50 here; the en dash, listed later, measures 28.
                case '—':
                    return 50;

                // The Cyrillic letters from here through 'џ' have whole-number widths, and
                // GetLengthAccessible repeats these values case for case. Cyrillic text therefore
                // measures the same under either font setting, except for 'Ё', 'І' and 'Ї', which
                // sit in the Latin groups.
                case 'Ѓ':
                    return 27;
                case 'Є':
                    return 29;
                case 'Ѕ':
                    return 27;
                case 'Ђ':
                    return 38;
                case 'Ј':
                    return 27;
                case 'Љ':
                    return 45;
                case 'Њ':
                    return 39;
                case 'Ћ':
                    return 37;
                case 'Ќ':
                    return 32;
                case 'Ѝ':
                    return 32;
                case 'Ў':
                    return 27;
                case 'Џ':
                    return 31;
                case 'А':
                    return 25;
                case 'В':
                    return 32;
                case 'Б':
                    return 31;
                case 'Г':
                    return 29;
                case 'Е':
                    return 30;
                case 'Д':
                    return 38;
                case 'Ж':
                    return 46;
                case 'З':
                    return 31;
                case 'И':
                case 'Й':
                    return 35;
                case 'К':
                    return 35;
                case 'Л':
                    return 36;
                case 'М':
                    return 40;
                case 'Н':
                    return 32;
                case 'О':
                    return 39;
                case 'П':
                    return 35;
                case 'Р':
                    return 32;
                case 'С':
                    return 33;
                case 'Т':
                    return 34;
                case 'У':
                    return 30;
                case 'Ф':
                    return 40;
                case 'Х':
                    return 28;
                case 'Ц':
                    return 35;
                case 'Ч':
                    return 33;
                case 'Ш':
                    return 45;
                case 'Щ':
                    return 45;
                case 'Ъ':
                    return 33;
                case 'Ы':
                    return 36;
                case 'Ь':
                    return 30;
                case 'Э':
                    return 30;
                case 'Ю':
                    return 48;
                case 'Я':
                    return 34;
                // Cyrillic 'а' measures 26 while Latin 'a' measures 22, so letters that look alike
                // in the two scripts do not share a width.
                case 'а':
                    return 26;
                // The zero-width space measures 0 in both tables, so it can sit between characters
                // without changing a summed width.
                case '\u200B':
                    return 0f;
                case 'б':
                    return 25;
                case 'в':
                    return 23;
                case 'г':
                    return 22;
                case 'д':
                    return 30;
                case 'е':
                    return 24;
                case 'ж':
                    return 40;
                case 'з':
                    return 25;
                case 'и':
                case 'й':
                    return 29;
                case 'к':
                    return 26;
                case 'л':
                    return 32;
                case 'м':
                    return 36;
                case 'н':
                    return 29;
                case 'о':
                    return 25;
                case 'п':
                    return 27;
                case 'р':
                    return 25;
                case 'с':
                    return 23;
                case 'т':
                    return 26;
                case 'у':
                    return 26;
                case 'ф':
                    return 36;
                case 'х':
                    return 27;
                case 'ц':
                    return 27;
                case 'ч':
                    return 26;
                case 'ш':
                    return 36;
                case 'щ':
                    return 40;
                case 'ъ':
                    return 31;
                case 'ы':
                    return 32;
                case 'ь':
                    return 22;
                case 'э':
                    return 24;
                case 'ю':
                    return 34;
                case 'я':
                    return 28;
                case 'ѐ':
                    return 26;
                case 'ё':
                    return 29;
                case 'ђ':
                case 'ѓ':
                case 'є':
                case 'ѕ':
                    return 26;
                case 'і':
                case 'ї':
                    return 10;
                case 'ј':
                    return 14;
                case 'љ':
                    return 38;
                case 'њ':
                    return 33;
                case 'ћ':
                case 'ќ':
                case 'ѝ':
                case 'ў':
                    return 26;
                case 'џ':
                    return 16;

                // This block and the two after it give 50 or 70 and match the accessible table
                // exactly.
                case 'ȶ':
                case 'ȷ':
                case 'ȸ':
                case 'ȹ':
                case 'Ⱥ':
                case 'Ȼ':
                case 'ȼ':
                case 'Ƚ':
                case 'Ⱦ':
                case 'ȿ':
                case 'ɀ':
                case 'Ɂ':
                case 'ɂ':
                case 'Ƀ':
                case 'Ʉ':
                case 'Ɇ':
                    return 50;
                // '˧' and '˨' are the widest entries in either table, at 70.
                case '˧':
                case '˨':
                    return 70;
                case 'Ʌ':
                case 'ɇ':
                case 'Ɉ':
                case 'ɉ':
                case 'Ɋ':
                case '˥':
                case '˦':
                case '₡':
                    return 50;

                case '\u0085':
                case '\u0086':
                    return 28;

                case '<':
                case '>':
                    return 28;

                case '#':
                case '@':
                    return 28;
                case '“':
                case '”':
                    return 28;
                case '„':
                    return 26;
                case '–':
                    return 28;

                // This group measures 40 and '˼' below it measures 56, with the same values in
                // both tables.
                case '˄':
                case '˜':
                case '˽':
                case '˾':
                    return 40;

                case '˼':
                    return 56;

                // A second zero-width group; these return 0 in both tables, so they add nothing to
                // a measured string.
                case 'ʬ':
                case 'ʭ':
                case '˪':
                case '˫':
                case 'ˬ':
                case '˭':
                case '˯':
                case '˰':
                case '˲':
                case '˳':
                case '˴':
                case '˵':
                case '˶':
                case '˷':
                case '˸':
                case '˹':
                case '˺':
                case '˻':
                case '₮':
                case '₯':
                    return 0;

                // The closing parenthesis has its own case at 20, while '(' has none and takes the
                // default 25. Brackets around a word therefore add 45 here and 40 in the
                // accessible table.
                case ')':
                    return 20;

                // Fallback for every character without a case, including the space, '(', '!' and
                // '?'. It is 25 here against 20 in the accessible table, so each unlisted
                // character measures 5 less when the accessible font is on.
                default:
                    return 25;
            }
        }

        /// <summary>
        /// Switch table for the accessible font, used by GetLength when ConfigMgr.accessiblefont is
        /// set; because it is public, it can also be called directly whatever the setting. Latin
        /// letters, digits and the common symbols have two-decimal widths that differ from
        /// GetLengthNormal. The groups before the Latin letters (minus '₠') and everything from
        /// Cyrillic 'Ѓ' onward repeat the normal table's values. Characters without a case return
        /// 20 rather than 25.
        /// </summary>
        public float GetLengthAccessible(char c)
        {
            // The case lists are not the same as in GetLengthNormal: '‘', '₠' and the combining
            // mark have no case here, and ':' joins the ',' and '.' group.
            switch (c)
            {
                case 'ʣ':
                case 'ʤ':
                case 'ʦ':
                case 'ʧ':
                case 'ʫ':
                case '˿':
                    return 0;
                // As in the normal table, this group falls through past the blank line to the
                // letters 'ก' to 'ภ', so all of them measure 60.
                case 'ʨ':
                case 'ʩ':
                case 'ʪ':
                case 'ʲ':
                case 'ʳ':
                case 'ʴ':
                case 'ʵ':
                case 'ʶ':
                case 'ʷ':
                case 'ʸ':
                case 'ʹ':
                case 'ʺ':
                case 'ʻ':
                case 'ʼ':
                case 'ˀ':
                case 'ˁ':
                case '˂':
                case '˃':
                case '˅':
                case 'ˆ':

                case 'ก':
                case 'ข':
                case 'ฃ':
                case 'ค':
                case 'ฅ':
                case 'ฆ':
                case 'ง':
                case 'จ':
                case 'ฉ':
                case 'ช':
                case 'ซ':
                case 'ฌ':
                case 'ญ':
                case 'ฎ':
                case 'ฏ':
                case 'ฐ':
                case 'ฑ':
                case 'ฒ':
                case 'ณ':
                case 'ด':
                case 'ต':
                case 'ถ':
                case 'ท':
                case 'ธ':
                case 'น':
                case 'บ':
                case 'ป':
                case 'ผ':
                case 'ฝ':
                case 'พ':
                case 'ฟ':
                case 'ภ':
                    return 60;
                case 'ʮ':
                case 'ʯ':
                    return 60;
                // Unlike the normal table, this group does not include '₠', so '₠' falls to the
                // default 20.
                case 'ʰ':
                case 'ʱ':
                    return 50;
                case '®':
                    return 26f;
                case '™':
                    return 43f;
                case '˚':
                    return 18f;
                case '˙':
                    return 18f;
                case '…':
                    return 40f;

                // Lowercase letters
                case 'a':
                case 'à':
                case 'á':
                case 'â':
                case 'ã':
                case 'ä':
                case 'ą':
                    // Lowercase widths here do not shift uniformly from the normal table: 'a' is
                    // 24.07 here against 22 there, while 'b' is 26.56 against 27, so a word can
                    // get wider or narrower when the font setting changes.
                    return 24.07f;
                case 'b':
                    return 26.56f;
                case 'c':
                case 'ç':
                case 'ć':
                    return 23.24f;
                case 'd':
                    return 25.73f;
                case 'e':
                case 'è':
                case 'é':
                case 'ê':
                case 'ë':
                case 'ę':
                    return 25.73f;
                case 'f':
                    return 16.6f;
                case 'g':
                    return 25.73f;
                case 'h':
                    return 24.9f;
                case 'i':
                case 'ì':
                case 'í':
                case 'î':
                case 'ï':
                    return 11.62f;
                case 'j':
                    // At 8.3, 'j' is the narrowest lowercase letter in this table, narrower than
                    // 'i' at 11.62, whereas the normal table gives both 10.
                    return 8.3f;
                case 'k':
                    return 23.24f;
                case 'l':
                case 'ł':
                    return 10.79f;
                case 'm':
                    return 39.84f;
                case 'n':
                case 'ñ':
                case 'ń':
                    return 24.07f;
                case 'o':
                case 'ò':
                case 'ó':
                case 'ô':
                case 'õ':
                case 'ö':
                    return 24.9f;
                case 'p':
                    return 26.56f;
                case 'q':
                    return 24.9f;
                case 'r':
                    return 16.6f;
                case 's':
                case 'ś':
                    return 21.58f;
                case 't':
                    return 18.26f;
                case 'u':
                case 'ù':
                case 'ú':
                case 'û':
                case 'ü':
                    return 24.07f;
                case 'v':
                    return 24.07f;
                case 'w':
                    return 33.2f;
                case 'x':
                    return 24.07f;
                case 'y':
                case 'ý':
                case 'ÿ':
                    return 21.58f;
                case 'z':
                case 'ź':
                case 'ż':
                    return 22.41f;
                case '\'':
                    // The straight apostrophe gets 9.96, the same as ',', '.' and ':' below.
                    return 9.96f;
                // Uppercase letters
                case 'A':
                case 'À':
                case 'Á':
                case 'Â':
                case 'Ã':
                case 'Ä':
                case 'Ą':
                    // Uppercase widths run from 'I' at 17.43 to 'W' at 41.5; Cyrillic 'Ё', 'І' and
                    // 'Ї' are again grouped with the Latin 'E' and 'I'.
                    return 30.71f;
                case 'B':
                    return 28.22f;
                case 'C':
                case 'Ç':
                case 'Ć':
                    return 29.05f;
                case 'D':
                    return 29.88f;
                case 'E':
                case 'È':
                case 'É':
                case 'Ê':
                case 'Ë':
                case 'Ę':
                case 'Ё':
                    return 25.73f;
                case 'F':
                    return 25.73f;
                case 'G':
                    return 32.37f;
                case 'H':
                    return 30.71f;
                case 'I':
                case 'Ì':
                case 'Í':
                case 'Î':
                case 'Ï':
                case 'І':
                case 'Ї':
                    return 17.43f;
                case 'J':
                    // 'J' is 23.24 here against 13 in the normal table, one of the largest
                    // differences between the two fonts.
                    return 23.24f;
                case 'K':
                    return 29.05f;
                case 'L':
                case 'Ł':
                    return 26.56f;
                case 'M':
                    return 36.52f;
                case 'N':
                case 'Ñ':
                case 'Ń':
                    return 30.71f;
                case 'O':
                case 'Ò':
                case 'Ó':
                case 'Ô':
                case 'Õ':
                case 'Ö':
                    return 33.2f;
                case 'P':
                    return 27.39f;
                case 'Q':
                    return 34.03f;
                case 'R':
                    return 28.22f;
                case 'S':
                case 'Ś':
                    return 27.39f;
                case 'T':
                    return 29.88f;
                case 'U':
                case 'Ù':
                case 'Ú':
                case 'Û':
                case 'Ü':
                    return 29.88f;
                case 'V':
                    return 29.05f;
                case 'W':
                    return 41.5f;
                case 'X':
                    return 29.88f;
                case 'Y':
                case 'Ý':
                case 'Ÿ':
                    return 29.05f;
                case 'Z':
                case 'Ź':
                case 'Ż':
                    return 28.22f;
                // Special characters
                case '%':
                    // '%' grows from 32 in the normal table to 43.16 here, the largest difference
                    // between the two tables.
                    return 43.16f;
                case '&':
                    return 30.71f;
                // Numbers
                case '0':
                    // '1' is 17.43 and '0' is 28.22, so "10" sums to 45.65 here against 47 in the
                    // normal table.
                    return 28.22f;
                case '1':
                    return 17.43f;
                case '2':
                    return 26.56f;
                case '3':
                    return 24.9f;
                case '4':
                    return 29.05f;
                case '5':
                    return 25.73f;
                case '6':
                    return 24.9f;
                case '7':
                    return 24.07f;
                case '8':
                    return 27.39f;
                case '9':
                    return 24.9f;

                case '\u00a0':
                    // The non-breaking space is 8.3 here, while the ordinary space takes the
                    // default 20.
                    return 8.3f;
                // Additional symbols
                case ',':
                // Comma, period and colon share 9.96 here; in the normal table the colon is 12 and
                // the other two are 10.
                case '.':
                case ':':
                    return 9.96f;
                case '’':
                    return 8.3f;
                case '$':
                    return 28.22f;
                case '\u0081':
                    return 26.56f;
                case '+':
                    return 36.52f;
                case '¡':
                    return 13.28f;
                case '¿':
                    return 21.58f;
                case 'Æ':
                    return 48.14f;
                case 'Œ':
                    return 48.969997f;
                case 'æ':
                    return 41.5f;
                case 'œ':
                    return 43.16f;
                case '«':
                case '»':
                    return 26.56f;
                case 'ß':
                    return 25.73f;
                case '—':
                    return 41.5f;

                // From here to the end of the switch the values match GetLengthNormal case for
                // case. Cyrillic letters, the 50 and 70 groups, the quotes, the dashes and the
                // zero-width groups therefore measure the same under either setting, and a change
                // here must be made in both tables to keep them matched.
                case 'Ѓ':
                    return 27;
                case 'Є':
                    return 29;
                case 'Ѕ':
                    return 27;
                case 'Ђ':
                    return 38;
                case 'Ј':
                    return 27;
                case 'Љ':
                    return 45;
                case 'Њ':
                    return 39;
                case 'Ћ':
                    return 37;
                case 'Ќ':
                    return 32;
                case 'Ѝ':
                    return 32;
                case 'Ў':
                    return 27;
                case 'Џ':
                    return 31;
                case 'А':
                    return 25;
                case 'В':
                    return 32;
                case 'Б':
                    return 31;
                case 'Г':
                    return 29;
                case 'Е':
                    return 30;
                case 'Д':
                    return 38;
                case 'Ж':
                    return 46;
                case 'З':
                    return 31;
                case 'И':
                case 'Й':
                    return 35;
                case 'К':
                    return 35;
                case 'Л':
                    return 36;
                case 'М':
                    return 40;
                case 'Н':
                    return 32;
                case 'О':
                    return 39;
                case 'П':
                    return 35;
                case 'Р':
                    return 32;
                case 'С':
                    return 33;
                case 'Т':
                    return 34;
                case 'У':
                    return 30;
                case 'Ф':
                    return 40;
                case 'Х':
                    return 28;
                case 'Ц':
                    return 35;
                case 'Ч':
                    return 33;
                case 'Ш':
                    return 45;
                case 'Щ':
                    return 45;
                case 'Ъ':
                    return 33;
                case 'Ы':
                    return 36;
                case 'Ь':
                    return 30;
                case 'Э':
                    return 30;
                case 'Ю':
                    return 48;
                case 'Я':
                    return 34;
                case 'а':
                    return 26;
                // The zero-width space is 0 here as well, matching the normal table.
                case '\u200B':
                    return 0f;
                case 'б':
                    return 25;
                case 'в':
                    return 23;
                case 'г':
                    return 22;
                case 'д':
                    return 30;
                case 'е':
                    return 24;
                case 'ж':
                    return 40;
                case 'з':
                    return 25;
                case 'и':
                case 'й':
                    return 29;
                case 'к':
                    return 26;
                case 'л':
                    return 32;
                case 'м':
                    return 36;
                case 'н':
                    return 29;
                case 'о':
                    return 25;
                case 'п':
                    return 27;
                case 'р':
                    return 25;
                case 'с':
                    return 23;
                case 'т':
                    return 26;
                case 'у':
                    return 26;
                case 'ф':
                    return 36;
                case 'х':
                    return 27;
                case 'ц':
                    return 27;
                case 'ч':
                    return 26;
                case 'ш':
                    return 36;
                case 'щ':
                    return 40;
                case 'ъ':
                    return 31;
                case 'ы':
                    return 32;
                case 'ь':
                    return 22;
                case 'э':
                    return 24;
                case 'ю':
                    return 34;
                case 'я':
                    return 28;
                case 'ѐ':
                    return 26;
                case 'ё':
                    return 29;
                case 'ђ':
                case 'ѓ':
                case 'є':
                case 'ѕ':
                    return 26;
                case 'і':
                case 'ї':
                    return 10;
                case 'ј':
                    return 14;
                case 'љ':
                    return 38;
                case 'њ':
                    return 33;
                case 'ћ':
                case 'ќ':
                case 'ѝ':
                case 'ў':
                    return 26;
                case 'џ':
                    return 16;

                case 'ȶ':
                case 'ȷ':
                case 'ȸ':
                case 'ȹ':
                case 'Ⱥ':
                case 'Ȼ':
                case 'ȼ':
                case 'Ƚ':
                case 'Ⱦ':
                case 'ȿ':
                case 'ɀ':
                case 'Ɂ':
                case 'ɂ':
                case 'Ƀ':
                case 'Ʉ':
                case 'Ɇ':
                    return 50;
                case '˧':
                case '˨':
                    return 70;
                case 'Ʌ':
                case 'ɇ':
                case 'Ɉ':
                case 'ɉ':
                case 'Ɋ':
                case '˥':
                case '˦':
                case '₡':
                    return 50;

                case '\u0085':
                case '\u0086':
                    return 28;

                case '<':
                case '>':
                    return 28;

                case '#':
                case '@':
                    return 28;
                case '“':
                case '”':
                    return 28;
                case '„':
                    return 26;
                case '–':
                    return 28;

                case '˄':
                case '˜':
                case '˽':
                case '˾':
                    return 40;

                case '˼':
                    return 56;

                case 'ʬ':
                case 'ʭ':
                case '˪':
                case '˫':
                case 'ˬ':
                case '˭':
                case '˯':
                case '˰':
                case '˲':
                case '˳':
                case '˴':
                case '˵':
                case '˶':
                case '˷':
                case '˸':
                case '˹':
                case '˺':
                case '˻':
                case '₮':
                case '₯':
                    return 0;

                case ')':
                    return 20;

                // The default for unlisted characters is 5 less than the normal table's 25: "a b"
                // sums to 24.07 + 20 + 26.56 = 70.63 here and 22 + 25 + 27 = 74 there.
                default:
                    return 20;
            }
        }
    }
}
