/*
 * Shows a journal entry for one mission and lets the player travel to it or close the entry.
 * SetMission fills the title, the wrapped long description, a destination label and two option
 * labels. Update hides the screen while the session's big message is showing and handles cancel,
 * accept and scrolling. Travel uses missionIdx, which SetMission does not set, so the caller must
 * assign it before option 0 is accepted.
 */
namespace ProjectMage.player.menu.levels
{
    using System.Collections.Generic;
    using System.Text;

    using character;

    using Chronicler.dialog;
    using Chronicler.missions;

    using hud;

    using Seltenix;


    public class LevelJournalChoice : LevelBase
    {
        #region Constants

        /// <summary>
        /// DATA_IDX_DESC_BLOCK_TEXT and DATA_IDX_HEADER_TEXT are both 0 because they index
        /// different lists: blockText and text.
        /// </summary>
        public const int DATA_IDX_DESC_BLOCK_TEXT = 0;

        public const int DATA_IDX_HEADER_TEXT = 0;

        public const int DATA_IDX_OPTION_DESC_BLOCK_TEXT = 1;

        public const int DATA_IDX_OPTIONS_BLOCK_TEXT = 2;

        #endregion

        #region Fields and Properties

        public int descComponentIdx;

        public int missionIdx;

        #endregion

        #region Constructors and Destructors

        public LevelJournalChoice(string strScreen, Player player)
        {
            this.Init(strScreen, player);
            this.descComponentIdx = this.GetComponentIdx("Description");
        }

        #endregion

        #region Public Methods and Operators

        public void SetMission(Mission mission)
        {
            // Grows text and blockText only as far as needed (one and three slots), so repeated
            // calls reuse the lists.
            if (this.text == null)
            {
                this.text = new List<StringBuilder>();
            }

            if (this.text.Count < 1)
            {
                this.text.Add(null);
            }

            this.text[0] = mission.GetTitleStr();

            if (this.blockText == null)
            {
                this.blockText = new List<StringBuilder[]>();
            }

            while (this.blockText.Count < 3)
            {
                this.blockText.Add(null);
            }

            var charsPerLine = this.screen.uiComponent[this.descComponentIdx].GetCharsPerLine();
            // The description wraps to the width of the "Description" component, found once in the
            // constructor.
            this.blockText[0] = WordWrap.Wrap(
                this.player,
                mission.GetLongDescription(false, this.player.IsLocalCoopPlayer()),
                charsPerLine,
                2);
            string destName = null;

            // Mission type 1 picks one destination label and every other type picks a second one.
            // The mission title then follows on its own line between markup characters, wrapped at
            // 40 characters.
            if (mission.GetMissionType() == 1)
            {
                destName = DialogMgr.GetLocStr(470);
            }
            else
            {
                destName = DialogMgr.GetLocStr(471);
            }

            destName = destName + "\r\n˯" + mission.GetTitle() + "˰";
            this.blockText[1] = WordWrap.Wrap(this.player, destName, 40, 0);
            this.blockText[2] = new[] { new StringBuilder(DialogMgr.GetLocStr(469)), new StringBuilder(DialogMgr.GetLocStr(479)) };
        }

        public override void Update(Character character, float frameTime)
        {
            // While the big game message has passed frame 0.5, the screen is invisible and skips
            // all input and scrolling.
            if (ProjectMage.gamestate.GameSessionMgr.gameSession.bigGameMessage.frame > 0.5f)
            {
                this.alpha = 0f;
                return;
            }

            // The old selX is saved so a move made by base.Update can be heard as a select sound.
            var selXOrig = this.selX;
            base.Update(character, frameTime);

            if (this.player.keys.keyCancel || this.player.keys.keyStart)
            {
                this.PlayCancel();
                this.Deactivate();
            }
            else
            {
                if (this.selX != selXOrig)
                {
                    this.PlaySelect();
                }

                if (this.player.keys.keyAccept)
                {
                    this.PlayAccept();

                    switch (this.selX)
                    {
                        case 0:
                            // A host starts the switch transition locally and also sends the
                            // network event. A remote co-op client only sends the event, and any
                            // other mode does nothing beyond the accept sound.
                            if (NetworkMgr.Instance.IsHost())
                            {
                                ProjectMage.gamestate.GameSessionMgr.gameSession.StartSwitchTransition(this.missionIdx);
                                NetworkEvents.OnGoToMission(
                                    this.missionIdx,
                                    NetworkEvents.MissionTransitionType.MageClue);
                            }
                            else if (NetworkMgr.Instance.IsRemoteCoopMode())
                            {
                                NetworkEvents.OnGoToMission(
                                    this.missionIdx,
                                    NetworkEvents.MissionTransitionType.MageClue);
                            }

                            break;
                        case 1:
                            this.Deactivate();
                            break;
                    }
                }
            }

            // The description box scrolls every visible frame, including the frame the entry
            // closes.
            this.UpdateTextBoxScroll(frameTime, this.descComponentIdx, 0);
        }

        #endregion
    }
}
