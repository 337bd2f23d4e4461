/*
 * Displays a message built from localized word ids. SetMessage copies the ids into wordBuffer and
 * calls UpdateMessage, which joins the words with spaces and wraps the result in two ways. The
 * per-line wrap fills text slots chosen by the line count, and the block wrap goes into one of
 * three blockText slots. Each layout clears the slots of the other layouts, so only one set of
 * components shows text. Cancel closes the screen and plays 'readpostend' on the player's
 * character.
 */
using ProjectMage.character;
using ProjectMage.hud;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Chronicler.dialog;

namespace ProjectMage.player.menu.levels
{
    public class LevelReadMessage : LevelBase
    {
        /// <summary>
        /// dataIdxMessage lists the blockText slots for 1-, 2- and 3-line blocks. dataIdxRune lists
        /// the text slots: 1 for a single line, 2 and 3 for two lines, 4 to 6 for three.
        /// </summary>
        private int[] dataIdxMessage;
        private int[] dataIdxRune;

        public int[] messageComponentList;
        public int optionListComponentIdx;

        /// <summary>
        /// Holds up to 10 word ids; wordLength counts the entries in use.
        /// </summary>
        public int[] wordBuffer;
        public int wordLength;

        public LevelReadMessage(string strScreen, Player player)
        {
            Init(strScreen, player);

            wordBuffer = new int[10];

            messageComponentList = new int[] { GetComponentIdx("Message1"), GetComponentIdx("Message2"), GetComponentIdx("Message3") };
            dataIdxMessage = new int[] {1, 2, 3};
            dataIdxRune = new int[] { 1, 2, 3, 4, 5, 6 };
        }

        internal override int GetTipType()
        {
            return 25;
        }

        public override void Update(Character character, float frameTime)
        {
            if (CanInput())
            {   
                if (player.keys.keyCancel)
                {
                    Character playerCharacter = player.GetCharacter();
                    if (playerCharacter != null)
                        playerCharacter.anim.SetAnim("readpostend", false, true);
                    Deactivate();
                }
            }
            // The base update runs after the cancel check, including on the frame when the screen
            // deactivates.
            base.Update(character, frameTime);
        }

        public void SetMessage(short[] words, int wordLen)
        {
            // Only the first wordLen ids are copied; the rest of the buffer is left as it was.
            wordLength = wordLen;
            for (int ii = 0; ii < wordLength; ii++)
            {
                wordBuffer[ii] = words[ii];
            }
            UpdateMessage();
        }

        internal void UpdateMessage()
        {
            string message;
            message = "";
            for (int ii = 0; ii < wordLength; ii++)
            {
                // Each word is followed by a space, so the finished message ends with a space.
                message += LocStrings.GetLocStr(wordBuffer[ii]) + " ";
            }

            // Both wraps use width 50; this result (last argument 3) feeds the block layouts, and
            // the one with argument 0 feeds the per-line text slots.
            StringBuilder[] blocks = WordWrap.Wrap(player, message, 50, 3);

            if (text == null)
                text = new List<StringBuilder>();
            // text is grown to 7 entries so that indexes 1 to 6 are valid; slot 0 is not touched.
            while (text.Count < 7)
                text.Add(null);
            StringBuilder[] substring = WordWrap.Wrap(player, message, 50, 0);
            // One line goes to slot 1 and two lines to slots 2 and 3. Three or more lines fill
            // slots 4 to 6 with the first three lines.
            if (substring.Length == 1)
            {
                text[dataIdxRune[0]] = substring[0];
                text[dataIdxRune[1]] = null;
                text[dataIdxRune[2]] = null;
                text[dataIdxRune[3]] = null;
                text[dataIdxRune[4]] = null;
                text[dataIdxRune[5]] = null;
            }
            else if (substring.Length == 2)
            {
                text[dataIdxRune[0]] = null;
                text[dataIdxRune[1]] = substring[0];
                text[dataIdxRune[2]] = substring[1];
                text[dataIdxRune[3]] = null;
                text[dataIdxRune[4]] = null;
                text[dataIdxRune[5]] = null;
            }
            else if (substring.Length >= 2)
            {
                text[dataIdxRune[0]] = null;
                text[dataIdxRune[1]] = null;
                text[dataIdxRune[2]] = null;
                text[dataIdxRune[3]] = substring[0];
                text[dataIdxRune[4]] = substring[1];
                text[dataIdxRune[5]] = substring[2];
            }

            // blockText is grown to 4 entries for indexes 1 to 3. The whole block array goes into
            // the slot matching its line count, and the other two slots are cleared.
            if (blockText == null)
                blockText = new List<StringBuilder[]>();
            while (blockText.Count < 4)
                blockText.Add(null);
            if (blocks.Length == 1)
            {
                blockText[dataIdxMessage[0]] = blocks;
                blockText[dataIdxMessage[1]] = null;
                blockText[dataIdxMessage[2]] = null;
            }
            else if (blocks.Length == 2)
            {
                blockText[dataIdxMessage[0]] = null;
                blockText[dataIdxMessage[1]] = blocks;
                blockText[dataIdxMessage[2]] = null;
            }
            else if (blocks.Length == 3)
            {
                blockText[dataIdxMessage[0]] = null;
                blockText[dataIdxMessage[1]] = null;
                blockText[dataIdxMessage[2]] = blocks;
            }
        }

    }
}
