/*
 * A mission-details screen opened from the rune box (screen 19). It shows a given mission's title
 * and wrapped long description, or fallback localized text for -1. Update scrolls the description.
 * Cancel closes the screen and restores the rune box with its category, component, column, and row
 * selection intact.
 */
using System.Collections.Generic;
using System.Text;
using Chronicler.dialog;
using Chronicler.missions;
using ProjectMage.character;
using ProjectMage.hud;

namespace ProjectMage.player.menu.levels
{
    public class LevelMissionDetails : LevelBase
    {
        /// <summary>
        /// Index of the "Description" component; it sets the wrap width and is the box scrolled in
        /// Update.
        /// </summary>
        public int descComponentIdx;

        public const int DESC_DATA_IDX = 0;

        public const int TEXT_DATA_IDX = 0;

        public LevelMissionDetails(string strScreen, Player player)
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

        /// <summary>
        /// All four selection values are read before Activate. selY is written back only after
        /// RefreshFilteredMissionList, so the row index is applied to the rebuilt list and not to
        /// the old one.
        /// </summary>
        public void ReturnLevel()
        {
            this.Deactivate();
            LevelRuneBox runeBox = (LevelRuneBox)this.player.menu.GetLevelByScreen(19);
            int selCategory = runeBox.selCategory;
            int selX = runeBox.selX;
            int selY = runeBox.selY;
            int selComponent = runeBox.selComponent;
            runeBox.Activate();
            runeBox.selX = selX;
            runeBox.selCategory = selCategory;
            runeBox.selComponent = selComponent;
            runeBox.RefreshFilteredMissionList();
            runeBox.selY = selY;
        }

        internal override int GetTipType()
        {
            return 8;
        }

        /// <summary>
        /// Takes the mission index from the caller rather than from the session, so any catalog
        /// entry can be shown, with -1 selecting the fallback text. Slot 0 of each list is created
        /// if missing and then overwritten.
        /// </summary>
        public void RefreshText(int activeMission)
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
            int charsPerLine = this.screen.uiComponent[this.descComponentIdx].GetCharsPerLine();
            if (activeMission > -1)
            {
                Mission mission = MissionCatalog.mission[activeMission];
                this.text[0] = mission.GetTitleStr();
                // Wraps to the Description component's width. The last argument is 2 here, where
                // LevelJournal passes 0.
                this.blockText[0] = WordWrap.Wrap(this.player, mission.GetLongDescription(false, this.player.IsLocalCoopPlayer()), charsPerLine, 2);
            }
            else
            {
                this.text[0] = DialogMgr.GetLocString(768);
                // The fallback text is the two localized strings joined by a separator line,
                // wrapped as one block.
                this.blockText[0] = WordWrap.Wrap(this.player, DialogMgr.GetLocStr(835) + "\r\n˱\r\n" + DialogMgr.GetLocStr(836), charsPerLine, 2);
            }
        }
    }
}
