/*
 * Builds a message of up to ten words picked from the shared MessageDictionary, shown as a paged
 * word list in two columns. Accepting a word appends its key to wordBuffer, X removes the last
 * word, and each change calls UpdateMessage. UpdateMessage wraps the sentence and places it in
 * text and blockText slots chosen by how many lines it takes. CreateWordList rebuilds each page
 * and fills wordIdx, so a list position maps back to a word key. Cancel and Y freeze this level
 * and hand off to choice screen 26 or notification screen 52; ReturnLevel closes it and backs the
 * character out of its writepost animation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using ProjectMage.texturesheet;
using ProjectMage.particles;
using Common;
using ProjectMage.character;
using Cyrira;
using ProjectMage.player;
using ProjectMage.hud;
using ProjectMage.sfx;
using ProjectMage.gamestate;
using ProjectMage.gamestate.messageposts;
using Chronicler.dialog;

namespace ProjectMage.player.menu.levels
{
    public class LevelWriteMessage : LevelBase
    {
        public int[] messageComponentList;
        public int optionListComponentIdx;
        const int DATA_IDX_LIST = 0;
        /// <summary>
        /// The message goes into blockText slots 1 to 3 (dataIdxMessage), one slot per possible
        /// line count; the rune lines go into text slots 1 to 6 (dataIdxRune).
        /// </summary>
        int[] dataIdxMessage;
        int[] dataIdxRune;


        public int selScreen;
        const int COUNT_PER_SCREEN = 20;
        /// <summary>
        /// Word keys for the current page, indexed by list position.
        /// </summary>
        int[] wordIdx;

        /// <summary>
        /// Chosen word keys; only the first wordLength entries count, and wordLength stays at or
        /// below 10 because Accept checks it.
        /// </summary>
        public short[] wordBuffer;
        public int wordLength;

        public LevelWriteMessage(string strScreen, Player player)
        {
            Init(strScreen, player);

            wordBuffer = new short[10];

            this.messageComponentList = new int[] { GetComponentIdx("Message1"), GetComponentIdx("Message2"), GetComponentIdx("Message3") };
            dataIdxMessage = new int[] { 1, 2, 3 };
            dataIdxRune = new int[] { 1, 2, 3, 4, 5, 6 };

            this.optionListComponentIdx = GetComponentIdx("List");

            selScreen = 0;

            // The dictionary is static and filled once, by the first instance built while it is
            // still null.
            if (MessageDictionary.words == null)
                MessageDictionary.Populate();
        }

        public override void Activate()
        {
            this.selScreen = 0;

            CreateWordList();

            wordLength = 0;
            // Setting wordLength to zero and calling UpdateMessage blanks the message display.
            UpdateMessage();

            base.Activate();
        }

        internal void UpdateMessage()
        {
            string msg = "";
            // Each word is followed by a space, so any non-empty msg ends with a trailing space.
            for (int i = 0; i < wordLength; i++)
            {
                msg = msg + LocStrings.GetLocStr(wordBuffer[i]) + " ";
            }
            StringBuilder[] result = WordWrap.Wrap(this.player, msg, 50, 3);
            if (text == null)
                text = new List<StringBuilder>();
            while (text.Count < 7)
                text.Add(null);
            // Rune slots depend on line count: one line goes to slot 1, two lines to slots 2 and
            // 3, and three or more to slots 4 to 6, keeping only the first three lines. The other
            // slots are set to null, so only one group shows.
            StringBuilder[] resultRune = WordWrap.Wrap(this.player, msg, 50, 0);
            if (resultRune.Length == 1)
            {
                text[dataIdxRune[0]] = resultRune[0];
                text[dataIdxRune[1]] = null;
                text[dataIdxRune[2]] = null;
                text[dataIdxRune[3]] = null;
                text[dataIdxRune[4]] = null;
                text[dataIdxRune[5]] = null;
            }
            else if (resultRune.Length == 2)
            {
                text[dataIdxRune[0]] = null;
                text[dataIdxRune[1]] = resultRune[0];
                text[dataIdxRune[2]] = resultRune[1];
                text[dataIdxRune[3]] = null;
                text[dataIdxRune[4]] = null;
                text[dataIdxRune[5]] = null;
            }
            else if (resultRune.Length >= 2)
            {
                text[dataIdxRune[0]] = null;
                text[dataIdxRune[1]] = null;
                text[dataIdxRune[2]] = null;
                text[dataIdxRune[3]] = resultRune[0];
                text[dataIdxRune[4]] = resultRune[1];
                text[dataIdxRune[5]] = resultRune[2];
            }

            if (this.blockText == null)
            {
                this.blockText = new List<StringBuilder[]>();
            }
            while (this.blockText.Count < 4)
            {
                this.blockText.Add(null);
            }

            // The whole wrapped array goes into one blockText slot picked by line count: 1 line to
            // slot 1, 2 lines to slot 2, 3 lines to slot 3; any other count leaves the slots as
            // they were.
            if (result.Length == 1)
            {
                blockText[dataIdxMessage[0]] = result;
                blockText[dataIdxMessage[1]] = null;
                blockText[dataIdxMessage[2]] = null;
            }
            else if (result.Length == 2)
            {
                blockText[dataIdxMessage[0]] = null;
                blockText[dataIdxMessage[1]] = result;
                blockText[dataIdxMessage[2]] = null;
            }
            else if (result.Length == 3)
            {
                blockText[dataIdxMessage[0]] = null;
                blockText[dataIdxMessage[1]] = null;
                blockText[dataIdxMessage[2]] = result;
            }
        }

        /// <summary>
        /// Page count rounds up: 45 words at 20 per page gives 2.25, so 3 pages.
        /// </summary>
        internal int GetScreenCount()
        {
            float screenCount = (float)MessageDictionary.words.Count / (float)COUNT_PER_SCREEN;
            int screenCountInt = (int)screenCount;
            if (screenCount > screenCountInt)
                screenCountInt++;
            return screenCountInt;
        }

        internal void CreateWordList()
        {
            int totalWordCount = MessageDictionary.words.Count;
            int totalScreenCount = GetScreenCount();
            // Words are split evenly across pages rather than 20 at a time: 45 words over 3 pages
            // give ranges [0,15), [15,30) and [30,45), so each page holds 15.
            int scrMin = (int)((float)selScreen * ((float)totalWordCount / (float)totalScreenCount));
            int scrLimit = (int)((float)(selScreen + 1) * ((float)totalWordCount / (float)totalScreenCount));

            if (this.blockText == null)
            {
                this.blockText = new List<StringBuilder[]>();
            }
            while (this.blockText.Count < 4)
            {
                this.blockText.Add(null);
            }
            if (blockText[0] == null)
                blockText[0] = new StringBuilder[COUNT_PER_SCREEN];

            wordIdx = new int[scrLimit - scrMin];
            blockText[0] = new StringBuilder[wordIdx.Length];

            int cntr = 0;
            int wordCnt = 0;
            // Dictionary enumeration order decides which words fall in each range; wordIdx keeps
            // the key for each position so Accept can look it up.
            foreach (KeyValuePair<int, string> word in MessageDictionary.words)
            {
                if (cntr >= scrMin && cntr < scrLimit)
                {
                    wordIdx[wordCnt] = word.Key;
                    blockText[0][wordCnt] = LocStrings.GetLocString(word.Key);
                    wordCnt++;
                }
                cntr++;
            }
        }

        internal override int GetTipType()
        {
            return 22;
        }

        public override void Update(Character character, float frameTime)
        {
            if (CanInput() == true)
            {
                int lSelYMax = screen.uiComponent[this.optionListComponentIdx].GetSelYMax();
                // Keeps the modulo operations below from dividing by zero.
                if (lSelYMax == 0)
                    lSelYMax = 1;
                // halfLength is the size of the left column, the option count halved and rounded
                // up: 15 options give 8.
                int halfLength = blockText[0].Length;
                float halfF = ((float)blockText[0].Length) / 2;
                halfLength /= 2;
                if (halfF > halfLength)
                    halfLength++;//round up
                if (this.player.keys.keyLeft == true || this.player.keys.keyRight)
                {
                    this.PlaySelect();
                    // With an odd count, moving out of the left column adds 1. Example with 15
                    // options and lSelYMax 16: selY 2 goes to (2 + 8) % 16 + 1 = 11, and selY 7
                    // goes to 16, which the check below pulls back to 14, the last option. From
                    // the right column, selY 11 goes back to 3.
                    if (blockText[0].Length % 2 == 1 && selY < halfLength)
                        selY = (selY + (lSelYMax / 2)) % lSelYMax + 1;//odd number of options uses every space
                    else
                        selY = (selY + (lSelYMax / 2)) % lSelYMax;
                    if (blockText[0].Length % 2 == 1 && selY >= (halfLength * 2) - 1)//fix invalid over-selections
                        selY = (halfLength * 2) - 2;//select last element if out of bounds
                }
                if (this.player.keys.keyUp == true)
                {
                    this.PlaySelect();
                    selY = (selY + (lSelYMax - 1)) % lSelYMax;
                }
                if (this.player.keys.keyDown == true)
                {
                    this.PlaySelect();
                    selY = (selY + 1) % lSelYMax;
                }

                // X deletes the last word; on an empty message it does nothing.
                if (this.player.keys.keyXOption == true)
                {
                    if (wordLength > 0)
                    {
                        wordLength--;
                        UpdateMessage();
                    }
                }

                if (this.player.keys.keyAccept == true)
                {
                    int optionIdx = this.selY;
                    // Positions past the current page's words are ignored, and an eleventh word is
                    // refused.
                    if (optionIdx < wordIdx.Length)
                    {
                        short chosenWord = (short)wordIdx[optionIdx];
                        if (wordLength < 10)
                        {
                            wordBuffer[wordLength] = chosenWord;
                            wordLength++;
                            UpdateMessage();
                        }
                    }
                }

                if (this.player.keys.keyCatRight == true)
                {
                    this.PlaySelect();
                    this.selScreen = (this.selScreen + 1) % GetScreenCount();
                    CreateWordList();
                }
                if (this.player.keys.keyCatLeft == true)
                {
                    this.PlaySelect();
                    int screenCount = GetScreenCount();
                    this.selScreen = (this.selScreen + (screenCount - 1)) % screenCount;
                    CreateWordList();
                }

                if (this.player.keys.keyCancel == true)
                {
                    // Freezes this level and opens the choice on screen 26 with choice id 9 and
                    // three localized strings.
                    frozen = true;
                    LevelMidChoice level = (LevelMidChoice)this.player.menu.GetLevelByScreen(26);
                    level.SetChoice(9, LocStrings.GetLocStr(331), LocStrings.GetLocStr(329), LocStrings.GetLocStr(479));
                    level.Activate();
                }
                else if (this.player.keys.keyYOption == true)
                {
                    frozen = true;
                    // An empty message shows the notification on screen 52 instead; frozen was
                    // already set before the return.
                    if (wordLength < 1)
                    {
                        LevelModalNotification alert = (LevelModalNotification)this.player.menu.GetLevelByScreen(52);
                        alert.SetNotification(LocStrings.GetLocStr(1123), LocStrings.GetLocStr(479), 57);
                        alert.Activate();
                        return;
                    }

                    LevelMidChoice level = (LevelMidChoice)this.player.menu.GetLevelByScreen(26);
                    level.SetChoice(8, LocStrings.GetLocStr(1120), LocStrings.GetLocStr(1119), LocStrings.GetLocStr(479));
                    level.Activate();
                }
            }
        }
        /// <summary>
        /// Closes the level and, if the character is still in the writepost animation, switches it
        /// to cancelpost.
        /// </summary>
        public void ReturnLevel()
        {
            this.Deactivate();

            Character user = this.player.GetCharacter();
            if (user != null && user.anim.animName == "writepost")
            {
                user.anim.SetAnim("cancelpost", false, true);
            }
        }


    }
}
