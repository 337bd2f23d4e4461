/*
 * A read-only journal screen that shows the title and word-wrapped long description of the
 * session's active mission, or fallback localized text when no mission is active. RefreshText
 * fills slot 0 of the title and block-text lists, and Update scrolls that block. Cancel closes the
 * journal and reactivates the game menu on screen 10.
 */
using System.Collections.Generic;
using System.Text;
using Chronicler.dialog;
using Chronicler.missions;
using ProjectMage.character;
using ProjectMage.gamestate;
using ProjectMage.hud;

namespace ProjectMage.player.menu.levels
{
    public class LevelJournal : LevelBase
    {
        /// <summary>
        /// Index of the UI component named "Description"; it sets the wrap width in RefreshText and
        /// is the box scrolled in Update.
        /// </summary>
        public int descComponentIdx;

        /// <summary>
        /// Matches the blockText slot RefreshText writes and Update scrolls.
        /// </summary>
        public const int DESC_DATA_IDX = 0;

        /// <summary>
        /// Matches the text slot RefreshText writes the title into.
        /// </summary>
        public const int TEXT_DATA_IDX = 0;

        public LevelJournal(string strScreen, Player player)
        {
            this.Init(strScreen, player);
            this.descComponentIdx = this.GetComponentIdx("Description");
        }

        public override void Update(Character character, float frameTime)
        {
            if (this.CanInput())
            {
                if (this.player.keys.keyCancel)
                {
                    this.PlayCancel();
                    this.ReturnLevel();
                }
            }
            this.UpdateTextBoxScroll(frameTime, this.descComponentIdx, 0);
            base.Update(character, frameTime);
        }

        internal override int GetTipType()
        {
            return 8;
        }

        /// <summary>
        /// The game menu's selY is read before Activate and written back after it, so the cursor
        /// stays on the entry the player left from.
        /// </summary>
        public void ReturnLevel()
        {
            this.Deactivate();
            LevelGameMenu gameMenu = (LevelGameMenu)this.player.menu.GetLevelByScreen(10);
            int selY = gameMenu.selY;
            gameMenu.Activate();
            gameMenu.selY = selY;
        }

        /// <summary>
        /// Ensures both lists have a slot at index 0 before overwriting it, so the method works
        /// whether or not they were built before. An activeMission of -1 selects the fallback
        /// branch.
        /// </summary>
        public void RefreshText()
        {
            if (this.blockText == null)
            {
                this.blockText = new List<StringBuilder[]>();
            }
            if (this.blockText.Count < 1)
            {
                this.blockText.Add(null);
            }
            if (this.text == null)
            {
                this.text = new List<StringBuilder>();
            }
            if (this.text.Count < 1)
            {
                this.text.Add(null);
            }
            // The wrap width comes from the Description component, so the wrapped lines fit the
            // box drawn on screen.
            int charsPerLine = this.screen.uiComponent[this.descComponentIdx].GetCharsPerLine();
            if (GameSessionMgr.gameSession.activeMission > -1)
            {
                Mission mission = MissionCatalog.mission[GameSessionMgr.gameSession.activeMission];
                this.text[0] = mission.GetTitleStr();
                this.blockText[0] = WordWrap.Wrap(this.player, mission.GetLongDescription(false, this.player.IsLocalCoopPlayer()), charsPerLine, 0);
            }
            else
            {
                this.text[0] = DialogMgr.GetLocString(768);
                // The two fallback strings are joined with a separator line between CRLF pairs and
                // wrapped as a single block.
                this.blockText[0] = WordWrap.Wrap(this.player, DialogMgr.GetLocStr(835) + "\r\n˱\r\n" + DialogMgr.GetLocStr(836), charsPerLine, 0);
            }
        }
    }
}
