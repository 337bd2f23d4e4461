/*
 * Turns a display string into an array of StringBuilder lines no wider than width characters. Wrap
 * first substitutes tags: PreProcessColor for dialog text, then ProcessGender for name, crime and
 * gender choices. It then splits on newlines and inserts § markers between neighbouring code
 * points at or above 12000. Next it cuts each section at the last space, tab, CR, LF or marker
 * inside the width, removes the markers and zero-width spaces, and swaps quote marks for control
 * characters. When Game1.language is Language.Japanese, width grows by 20% and the JAPANESE_BREAKS
 * flag skips wrapping entirely.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Common;
using ProjectMage.player;


namespace ProjectMage.hud
{
    public class WordWrap
    {
        protected const string _newline = "\n";
        protected const string _cr = "\r";

        protected const string _fixpre = "\r\n\r\n";
        protected const string _fixpost = "\r\n";

        /// <summary>
        /// Marker placed between neighbouring high code points so the break search has a place to
        /// cut. It is removed from every output line afterwards.
        /// </summary>
        const string JPN_SYMBOL_STR = "§";
        const char JPN_SYMBOL_CHAR = '§';

        /// <summary>
        /// wrapFlags is compared for equality, not tested as bits. In Wrap only DIALOG and
        /// JAPANESE_BREAKS change the result.
        /// </summary>
        public const int WRAP_FLAGS_NONE = 0;
        public const int WRAP_FLAGS_DIALOG = 1;
        public const int WRAP_FLAGS_LOOT = 2;
        public const int WRAP_FLAGS_MESSAGE = 3;
        public const int WRAP_FLAGS_SKILL_TREE = 4;
        public const int WRAP_FLAGS_BESTIARY = 5;
        public const int WRAP_FLAGS_INTRO = 6;
        public const int WRAP_FLAGS_RELEASE_NOTES = 7;
        public const int WRAP_FLAGS_JAPANESE_BREAKS = 8;

        public static StringBuilder[] Wrap(Player p, string text, int width, int wrapFlags)
        {
            StringBuilder[] lineSB;

            if (Game1.language == (int)Language.Japanese)
            {
                // For example, width 40 becomes 48. This happens for every flag when the language
                // is Japanese, and those texts then fall through to the normal wrapping below.
                width = (int)(width * 1.2f);

                switch (wrapFlags)
                {


                    case WRAP_FLAGS_JAPANESE_BREAKS:
                        int yeBf = 0;

                        {
                            text = ProcessGender(text, p);

                            string[] addNew = text.Split(new string[] { _newline }, StringSplitOptions.None);

                            // A trailing newline leaves an empty last piece, which yeBf drops. So
                            // "a\nb\n" gives two lines, not three, and an empty text gives an
                            // empty array.
                            if (addNew[addNew.Length - 1] == "")
                            {
                                yeBf = -1;
                            }

                            lineSB = new StringBuilder[addNew.Length + yeBf];

                            for (int i = 0; i < addNew.Length + yeBf; i++)
                            {

                                lineSB[i] = new StringBuilder(addNew[i]);
                            }



                            return lineSB;
                        }

                }


            }

            List<string> lines = new List<string>();

            // Only dialog text has its bracket tags collapsed to single characters, so each tag
            // counts as one column when wrapping.
            if (wrapFlags == WRAP_FLAGS_DIALOG)
            {
                StringBuilder sb = new StringBuilder(text);

                PreProcessColor(sb);

                text = sb.ToString();
            }

            char tOff = ' ';

            bool stripPunctuation = false;

            // A trailing space plus », ! or ? is removed here and re-added to the last line after
            // wrapping, so the mark can never wrap onto a line of its own. For example, "Go on !"
            // is wrapped as "Go on" and then becomes "Go on !" again.
            if (text.EndsWith(" »") || text.EndsWith(" !") || text.EndsWith(" ?"))
            {
                tOff = text[text.Length - 1];

                text = text.Substring(0, text.Length - 2);

                stripPunctuation = true;
            }


            text = ProcessGender(text, p);

            // CR LF becomes a single newline before splitting, so Windows line endings give one
            // break and no stray CR.
            text = text.Replace(_fixpost, _newline);

            string[] sections = text.Split(new string[] { _newline }, StringSplitOptions.None);

            // Each pass looks for two neighbouring characters, both at or above 12000, where the
            // second is not one of the listed cases. It inserts a marker after the first, restarts
            // from that index and repeats until a pass inserts nothing. Each inserted § is below
            // 12000, so a pair it splits can never match again.
            for (int y = 0; y < sections.Length; y++)
            {

                int breaksToAdd = 0;
                int cToFixed = 0;
                bool foundNew;
                do
                {
                    foundNew = false;
                    for (int i = cToFixed; i < sections[y].Length - 1; i++)
                    {
                        char t = sections[y][i];
                        if ((sections[y][i] >= 12000) && (sections[y][i + 1] >= 12000))
                        {

                            switch (sections[y][i + 1])
                            {
                                case ':':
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
                                {
                                    // continue here belongs to the for loop, so this pair is
                                    // skipped without a marker. The same holds for the second case
                                    // list.
                                    continue;
                                }

                                case (char)12289:
                                case (char)12290:
                                case (char)12300:
                                case (char)12301:
                                case (char)65281:
                                case (char)65292:
                                case (char)65294:
                                case (char)65306:
                                case (char)65307:
                                case (char)65311:
                                case (char)65341:
                                case (char)65373:
                                case (char)65374:
                                {
                                   
                                    continue;
                                }


                                

                            }

                                sections[y] = sections[y].Insert(i + 1, JPN_SYMBOL_STR);
                                // breaksToAdd starts at 0, so the first, fourth, seventh and later
                                // such insertions add a second marker next to the first.
                                if (breaksToAdd % 3 == 0)
                                {
                                    sections[y] = sections[y].Insert(i + 1, JPN_SYMBOL_STR);
                                }
                            foundNew = true;

                            cToFixed = i;

                            breaksToAdd++;

                            // foundNew was just set, so this always leaves the for loop after one
                            // insertion. The do loop then rescans from cToFixed.
                            if (foundNew)
                            {
                                break;
                            }
                        }



                    }


                }
                while (foundNew);
            }


            for (int y = 0; y < sections.Length; y++)
            {
                string section = sections[y];
                // Empty sections, sections exactly width long, and sections starting with ˽ or
                // code point 676 or 683 are kept as they are. The last three kinds may be longer
                // than width.
                if ((section.Length == 0) || (section.Length == width) || (section[0] == '˽') || (section[0] == 676) || section[0] == 683)
                {
                    lines.Add(section);
                }
                else
                {
                    int start = 0;
                    int wrapPoint;


                    // Trim set for each cut piece. § is not in it, so a marker at either end of a
                    // piece stays until the removal pass below.
                    char[] curlyPunct = new char[] { ' ', '\r', '\n', '\t' };

                    do
                    {


                        // If the rest fits, the cut is at the section end. Otherwise it is one
                        // past the last break character at or before index start + width. For
                        // example, "aaa bbb ccc" with width 5: from start 0 the space at 3 gives
                        // wrapPoint 4 and "aaa". From 4 the space at 7 gives 8 and "bbb". From 8,
                        // 13 passes 11, so the cut is the end and the line is "ccc".
                        wrapPoint = (start + width) > section.Length ? section.Length : section.LastIndexOfAny(new char[] { ' ', '\n', '\r', '\t', JPN_SYMBOL_CHAR }, Math.Min(section.Length - 1,  start + width)) + 1;

                        // The backward search does not stop at start, so when the window holds no
                        // break character it lands before start, or returns -1 giving 0. The piece
                        // is then cut at exactly width characters.
                        if (wrapPoint <= start)
                        {
                            wrapPoint = Math.Min(start + width, section.Length);
                        }

                        lines.Add(section.Substring(start, (wrapPoint - start)).Trim(curlyPunct));
                        
                        start = wrapPoint;
                       
                    }
                    while (wrapPoint < section.Length);
                }
            }

            if ((stripPunctuation) && (lines.Count > 0))
            {
                lines[lines.Count - 1] = lines[lines.Count - 1] + " " + tOff;
            }

            // Zero-width spaces are not break characters and are removed only after wrapping, so
            // they count toward width.
            string jpnSpaceStr = "\u200B";

            for (int i = 0; i < lines.Count; i++)
            {
                lines[i] = lines[i].Replace(JPN_SYMBOL_STR, "");
                lines[i] = lines[i].Replace(jpnSpaceStr, "");
            }

            // Drops one trailing empty line but never the only line. Every section adds at least
            // one line, so this path always returns at least one line.
            if (lines.Count > 1 && lines[lines.Count - 1].Length <= 0)
            {
                lines.RemoveAt(lines.Count - 1);
            }

            lineSB = new StringBuilder[lines.Count];

            for (int i = 0; i < lineSB.Length; i++)
            {
                lineSB[i] = new StringBuilder(lines[i]);             
            }

            // quoteFound carries across lines, so straight double quotes alternate. The first,
            // third and so on become U+0082, and the ones between stay as they are. Every ‘
            // becomes U+0083.
            bool quoteFound = false;

            for (int i = 0; i < lineSB.Length; i++)
            {
                
                for (int j = 0; j < lineSB[i].Length; j++)
                {
                    if (lineSB[i][j] == ('‘'))
                    {
                        lineSB[i][j] = '\u0083';
                    }

                    if (lineSB[i][j] == ('\"'))
                    {
                        if (!quoteFound)
                        {
                            lineSB[i][j] = '\u0082';
                            quoteFound = true;
                        }
                        else
                        {
                            quoteFound = false;
                        }
                    }
                }
            }


            return lineSB;
        }

        /// <summary>
        /// StringBuilder.Replace changes the builder and returns the same instance, so the caller's
        /// builder loses both tags as well.
        /// </summary>
        public static StringBuilder RemoveRed(StringBuilder t)
        {
            t = t.Replace("[R]", "");
            t = t.Replace("[r]", "");
            return t;
        }

        /// <summary>
        /// When the first '[' is found, every listed tag is replaced throughout the builder in one
        /// go and the loop stops, so each tag becomes one character. A '[' only in the last two
        /// characters does not start this, but every tag is at least three characters long.
        /// </summary>
        static void PreProcessColor(StringBuilder s)
        {
            for (int i = 0; i < s.Length - 2; i++)
            {
                if (s[i] == '[')
                {
                    s.Replace(@"[a]", "ɀ");
                    s.Replace(@"[b]", "Ɂ");
                    s.Replace(@"[x]", "Ⱦ");
                    s.Replace(@"[y]", "ȿ");

                    s.Replace(@"[lt]", "Ⱥ");
                    s.Replace(@"[rt]", "Ȼ");
                    s.Replace(@"[lb]", "ȼ");
                    s.Replace(@"[rb]", "Ƚ");

                    s.Replace(@"[ld]", "˦");
                    s.Replace(@"[lu]", "˥");
                    s.Replace(@"[ll]", "˧");
                    s.Replace(@"[lr]", "˨");

                    s.Replace(@"[dl]", "ȶ");
                    s.Replace(@"[dr]", "ȷ");
                    s.Replace(@"[du]", "ȸ");
                    s.Replace(@"[dd]", "ȹ");

                    s.Replace(@"[k]", "ɂ");
                    s.Replace(@"[s]", "Ƀ");

                    s.Replace(@"[G]", "˪");
                    s.Replace(@"[g]", "˫");
                    s.Replace(@"[T]", "ʭ");
                    s.Replace(@"[t]", "ʬ");
                    s.Replace(@"[R]", "ˬ");
                    s.Replace(@"[r]", "˭");
                    s.Replace(@"[W]", "˴");
                    s.Replace(@"[w]", "˵");
                    s.Replace(@"[L]", "˲");
                    s.Replace(@"[l]", "˳");
                    s.Replace(@"[E]", "˶");
                    s.Replace(@"[e]", "˷");
                    s.Replace(@"[P]", "˺");
                    s.Replace(@"[p]", "˻");

                    s.Replace(@"[O]", "˸");
                    s.Replace(@"[o]", "˹");
                    s.Replace(@"[I]", "˯");
                    s.Replace(@"[i]", "˰");
                    s.Replace(@"[C]", "₮");
                    s.Replace(@"[c]", "₯");

                    break;
                }
                     
            }
        }

        /// <summary>
        /// Replaces [n] with p.name, [mc] with the crime name for p, and [cc] with the crime name
        /// for the local coop player. It then resolves [left|right] choices by p.cosmetic[0], where
        /// 0 or a null p picks the left text. For Russian it also resolves [g?left:right] the same
        /// way. p must not be null when [n] or [mc] occurs.
        /// </summary>
        public static string ProcessGender(string t, Player p)
        {
            string s = t;

            // After each replacement t is set back to s, so the later checks and the '|' scan see
            // the substituted text.
            if (t.Contains("[n]"))
            {
                s = s.Replace("[n]", p.name);
                t = s;
            }

            if (t.Contains("[mc]"))
            {
                s = s.Replace("[mc]", ProjectMage.player.cosmetics.CrimeCatalog.crime[p.cosmetic[Player.cosIndex.crime]].nameStr);
                t = s;
            }

            if (t.Contains("[cc]"))
            {
                Player local = ProjectMage.player.PlayerMgr.GetLocalCoopPlayer();
                s = s.Replace("[cc]", ProjectMage.player.cosmetics.CrimeCatalog.crime[local.cosmetic[Player.cosIndex.crime]].nameStr);
                t = s;
            }

            bool escapeOut = false;

            // Scans back from the end. If a '|' comes after the last ']', it cannot belong to a
            // choice, so it is hidden as ꭞ and put back at the end. For example, in "[he|she] ran
            // | fast" the final '|' is protected. Only the last such '|' is handled.
            for (int i = t.Length - 1; i >= 0; i--)
            {
                if (t[i] == ']')
                {
                    break;
                }
                else if (t[i] == '|')
                {
                    t = t.Substring(0, i) + 'ꭞ' + t.Substring(i + 1);
                    escapeOut = true;
                    break;
                }
            }

            if (t.Contains("|"))
            {
                while (t.Contains("|"))
                {
                    for (int i = 0; i < t.Length; i++)
                    {
                        if (t[i] == '|')
                        {
                            // A choice runs from the nearest '[' before the '|' to the nearest ']'
                            // after it. For example, "[he|she]" has begin 0, '|' at 3 and end 7,
                            // so s2 is "he|she". Gender 0 takes s2.Substring(0, 2) = "he", and any
                            // other gender takes s2.Substring(3, 3) = "she".
                            int begin = -1;
                            for (int j = i; j >= 0; j--)
                            {
                                if (t[j] == '[')
                                {
                                    begin = j;
                                    break;
                                }
                            }

                            int end = -1;
                            for (int j = i; j < t.Length; j++)
                            {
                                if (t[j] == ']')
                                {
                                    end = j;
                                    break;
                                }
                            }

                            if (begin > -1 && end > -1 && begin < i && end > i)
                            {
                                string s1 = t.Substring(begin, end - begin + 1);

                                string s2 = s1.Substring(1, s1.Length - 2);

                                int gender = 0;
                                if (p != null)
                                {
                                    gender = p.cosmetic[0];
                                }
                                string s3 = gender == 0 ? s2.Substring(0, i - begin - 1) : s2.Substring(i - begin,
                                    (end - i - 1));

                                if (s3.EndsWith("]"))
                                {
                                    s3 = s3.Substring(0, s3.Length - 1);
                                }
                                if (s3.StartsWith("["))
                                {
                                    s3 = s3.Substring(1);
                                }

                                // Replace acts on every copy of s1, so identical choices elsewhere
                                // in the text are resolved in the same step.
                                s = t.Replace(s1, s3);
                                t = s;
                            }
                            else
                            {
                                // A '|' with no surrounding bracket pair turns every remaining '|'
                                // into ˽ and returns at once. This skips the Russian step and the
                                // ꭞ restore.
                                s = t.Replace('|', '˽');
                                t = s;
                                return s;
                                
                            }
                            // break leaves the for loop, and the while loop rescans from index 0
                            // until no '|' remains.
                            if (begin > -1)
                            {
                                i = begin;
                                break;
                            }
                        }
                    }

                }
            }

            if (Game1.language == (int)Language.Russian)
            {
                if (t.Contains("[g?"))
                {


                    // The closing ']' is found by counting brackets, so a nested [x] inside the
                    // entry does not end it early. The inside is split on ':'. For example,
                    // "[g?x:y]" gives "x" for gender 0 and "y" otherwise, and Replace changes
                    // every identical entry.
                    while (s.Contains("[g?"))
                    {
                        for (int i = 0; i < s.Length - 2; i++)
                        {
                            if (s.Substring(i, 3) == "[g?")
                            {
                                int endPos = -1;
                                int brackets = 1;
                                for (int j = i + 1; j < s.Length; j++)
                                {
                                    if (s[j] == '[')
                                    {
                                        brackets += 1;
                                    }

                                    if (s[j] == ']')
                                    {
                                        brackets -= 1;

                                        if (brackets <= 0)
                                        {
                                            endPos = j;

                                            break;
                                        }
                                    }
                                }

                                if (endPos != -1)
                                {
                                    string sub = s.Substring(i, endPos - i + 1);

                                    string[] subs = sub.Substring(3, sub.Length - 4).Split(new char[] { ':' });

                                    if (subs.Length > 1)
                                    {
                                        int gender = 0;
                                        if (p != null)
                                        {
                                            gender = p.cosmetic[0];
                                        }
                                        s = s.Replace(sub, gender == 0 ? subs[0] : subs[1]);
                                    }
                                    else
                                    {
                                        // no second gender variant, show a string error
                                        s = s.Replace("[g?", "#ERR#");
                                    }


                                }
                                else
                                {
                                    // no closing bracket found
                                    s = s.Replace("[g?", "#ERR#");
                                }
                            }


                        }

                    }

                }
            }
            // Puts back the '|' that the end scan hid.
            if (escapeOut)
            {
                return t.Replace('ꭞ', '|');
            }

            return s;
        }

        

        /// <summary>
        /// Returns how many characters from pos belong on a line of at most max. It searches
        /// backward from pos + max - 1 for whitespace or a code point at or above 12000, then backs
        /// over whitespace so trailing spaces are left off, while a high code point stays on the
        /// line. For example, "ab cd" with pos 0 and max 4: the space at 2 is found, skipping it
        /// leaves i = 1, and the result is 2 ("ab"). pos + max must not exceed the text length.
        /// </summary>
        public static int BreakLine(string text, int pos, int max)
        {
            int i = max - 1;

            for (; i >= 0; i--)
            {
                if (char.IsWhiteSpace(text[pos + i]) || (text[pos + i] >= 12000))
                {
                    break;
                }
            }

            if (i < 0)
            {
                // unable to break, return the max size.
                return max; 
            }

            // Skip over any remaining whitespace
            for (; i >= 0 && char.IsWhiteSpace(text[pos + i]); i--);
            return i + 1;
        }
    }
}
