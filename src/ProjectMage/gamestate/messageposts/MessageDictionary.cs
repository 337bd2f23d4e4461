/*
 * Populate strips three-character wrappers from bracketed localized strings and stores the strings
 * sorted by text in words. It also derives wordsHash from the English strings, taken in the source
 * dictionary's order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Chronicler.dialog;

namespace ProjectMage.gamestate.messageposts
{
    public class MessageDictionary
    {
        public static Dictionary<int, string> words;
        public static int wordsHash;
        public static void Populate()
        {
            Dictionary<int, string> locStrings = LocStrings.GetWords();
            string[] stringAry = new string[locStrings.Count];
            for(int i=0;i<locStrings.Count;i++)
            {
                KeyValuePair<int, string> wPair = locStrings.ElementAt(i);
                int wordIdx = wPair.Key;
                if(wPair.Value.StartsWith("["))
                {
                    // Drops the first and last three characters, so a value shorter than six
                    // characters throws. For example, "[a]word[b]" becomes "word".
                    locStrings[wPair.Key] = wPair.Value.Substring(3, wPair.Value.Length - 6);
                }
                stringAry[i] = DialogMgr.GetEnglishLocStr(wordIdx);
            }
            words = locStrings.OrderBy(x => x.Value).ToDictionary(x => x.Key, x => x.Value);
            // Takes the first four bytes of the MD5 of the English strings joined by newlines. The
            // hash changes whenever any of those texts, or their order, changes.
            wordsHash = BitConverter.ToInt32(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(string.Join("\n", stringAry))), 0);
        }
    }
}
