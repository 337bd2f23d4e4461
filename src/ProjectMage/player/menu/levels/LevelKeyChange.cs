/*
 * Captures one new key for a single slot of a single input mapping, working with the key-remap
 * screen 55. Init (an overload, not the screen Init) records which mapping and slot to change and
 * the label to show. SendInput receives the raw key. Key code 27 cancels back to the remap screen.
 * Any other key runs CheckConflict: with no conflict it writes the key through SetKey and
 * refreshes the remap list; with a conflict it opens a confirmation choice and leaves the key in
 * pendingChangeKey without applying it.
 */
namespace ProjectMage.player.menu.levels
{
    using System.Collections.Generic;
    using System.Text;

    using character;

    using Chronicler.dialog;

    using Seltenix;
    using Seltenix.UIFormat;

    public class LevelKeyChange : LevelBase
    {
        #region Constants

        public const int ENTER_KEY_DATA_IDX = 0;

        public const int MAPPING_NAME_DATA_IDX = 1;

        #endregion

        #region Fields and Properties

        public int remapIdx;

        public int keyIdx;

        /// <summary>
        /// Key code received by SendInput and applied by SetKey. Init resets it to 0.
        /// </summary>
        public int pendingChangeKey;

        #endregion

        #region Constructors and Destructors

        public LevelKeyChange(string strScreen, Player player)
        {
            this.Init(strScreen, player);
        }

        #endregion

        #region Public Methods and Operators

        public void Init(string keyName, int remapIdx, int keyIdx)
        {
            if (this.text == null)
            {
                this.text = new List<StringBuilder>();
            }

            while (this.text.Count < 2)
            {
                this.text.Add(null);
            }

            // text[0] is the prompt and text[1] the name of the action being rebound.
            this.text[0] = LocStrings.GetLocString(628);
            this.text[1] = new StringBuilder(keyName);
            this.remapIdx = remapIdx;
            this.keyIdx = keyIdx;
            this.pendingChangeKey = 0;
        }

        public override void Update(Character character, float frameTime)
        {
            base.Update(character, frameTime);
        }

        #endregion

        #region Methods

        internal void SendInput(int key)
        {
            // 0 means no key this call and is ignored before anything is stored.
            if (key == 0)
            {
                return;
            }

            this.pendingChangeKey = key;

            // This check comes before CanInput, so cancel works even while other input is blocked.
            // pendingChangeKey keeps the value 27 afterwards.
            if (key == 27)
            {
                this.PlayCancel();
                this.Deactivate();
                var lvlKeyRemap = (LevelKeyRemap)this.player.menu.GetLevelByScreen(55);
                lvlKeyRemap.SetList();
                lvlKeyRemap.frozen = false;
            }
            else
            {
                if (!this.CanInput())
                {
                    return;
                }

                // On a conflict the choice screen is already open. This level closes and stays
                // frozen, and the key is not applied here.
                if (this.CheckConflict())
                {
                    this.PlayConfirm();
                    this.Deactivate();
                    this.frozen = true;
                }
                else
                {
                    this.PlayConfirm();
                    this.Deactivate();
                    this.SetKey();
                    var remap = (LevelKeyRemap)this.player.menu.GetLevelByScreen(55);
                    remap.changeMade = true;
                    remap.SetList();
                    remap.frozen = false;
                }
            }
        }

        internal void SetKey()
        {
            // Writes the pending key into slot keyIdx of mapping remapIdx of the live input
            // profile.
            this.player.inputProfile.inputMapping[this.remapIdx].SetKey(this.keyIdx, this.pendingChangeKey);
        }

        internal bool CheckConflict()
        {
            var remapLev = (LevelKeyRemap)this.player.menu.GetLevelByScreen(55);
            string conflictStr = null;
            var conflict = false;

            // Putting a slot's current key back into it is never a conflict, even if other slots
            // share that key.
            if (this.player.inputProfile.inputMapping[this.remapIdx].keys[this.keyIdx] == this.pendingChangeKey)
            {
                return false;
            }

            // Key codes -22 and 27 always conflict and add one fixed localized line before any
            // other conflicts.
            if ((this.pendingChangeKey == -22) || (this.pendingChangeKey == 27))
            {
                conflict = true;

                if (conflictStr == null)
                {
                    conflictStr = string.Empty;
                }
                else
                {
                    conflictStr = conflictStr + "\r\n";
                }

                conflictStr = conflictStr + "˯" + LocStrings.GetLocStr(786) + "˰";
            }

            // Scans every slot of every mapping, including other slots of the same mapping. A
            // match counts only if its mapping index has a label in keyRemap, so a mapping such as
            // 20 is ignored. Each match adds one marked-up label line, so a key bound at mappings
            // 3 and 8 gives two lines.
            for (var i = 0; i < this.player.inputProfile.inputMapping.Length; ++i)
            {
                for (var j = 0; j < this.player.inputProfile.inputMapping[i].keys.Length; ++j)
                {
                    if ((this.player.inputProfile.inputMapping[i].keys[j] != this.pendingChangeKey)
                        || !remapLev.keyRemap.ContainsKey(i))
                    {
                        continue;
                    }

                    conflict = true;

                    if (conflictStr == null)
                    {
                        conflictStr = string.Empty;
                    }
                    else
                    {
                        conflictStr = conflictStr + "\r\n";
                    }

                    conflictStr = conflictStr + "˯" + remapLev.keyRemap[i] + "˰";
                }
            }

            if (conflict)
            {
                // The message is a heading, a blank line, the conflict lines, a blank line and a
                // trailing question, shown as choice type 7 with two answers.
                conflictStr = LocStrings.GetLocStr(770) + "\r\n\r\n" + conflictStr + "\r\n\r\n" + LocStrings.GetLocStr(564);
                var choice = (LevelMidChoice)this.player.menu.GetLevelByScreen(26);
                choice.SetChoice(
                    7,
                    conflictStr,
                    LocStrings.GetLocStr(335),
                    LocStrings.GetLocStr(479));
                choice.Activate();
                return true;
            }

            return false;
        }

        #endregion
    }
}
