/*
 * Shows a modal message with a single button and returns control to a parent screen when it is
 * dismissed. SetNotification stores the wrapped text, the button label and the parent screen
 * index. Update closes the modal on accept or cancel and unfreezes the parent, with extra steps
 * for parents 5 and 64.
 */
namespace ProjectMage.player.menu.levels
{
    using System.Collections.Generic;
    using System.Text;

    using character;

    using hud;

    public class LevelModalNotification : LevelBase
    {
        #region Fields and Properties

        /// <summary>
        /// Screen index of the level to unfreeze on close. A negative value means none.
        /// </summary>
        public int parentIdx;

        #endregion

        #region Constructors and Destructors

        public LevelModalNotification(string strScreen, Player player)
        {
            this.Init(strScreen, player);
        }

        #endregion

        #region Public Methods and Operators

        public void SetNotification(string text, string button, int parentIdx)
        {
            this.parentIdx = parentIdx;

            // blockText[0] is the message wrapped at 40 characters, and blockText[1] is the single
            // button.
            this.blockText = new List<StringBuilder[]>
                                 {
                                     WordWrap.Wrap(this.player, text, 40, 0),
                                     new[] { new StringBuilder(button) }
                                 };
        }

        public override void Update(Character character, float frameTime)
        {
            base.Update(character, frameTime);

            // Accept and cancel both dismiss the modal.
            if (!this.CanInput() || !(this.player.keys.keyAccept || this.player.keys.keyCancel))
            {
                return;
            }

            this.PlayConfirm();
            this.Deactivate();

            if (this.parentIdx > -1)
            {
                this.player.menu.GetLevelByScreen(this.parentIdx).frozen = false;
            }

            // Parent 5 also gets frozenFrame set to 1 and the player's gamepad cleared to -1.
            if (this.parentIdx == 5)
            {
                if (this.parentIdx > -1)
                {
                    this.player.menu.GetLevelByScreen(this.parentIdx).frozenFrame = 1f;
                }

                this.player.inputProfile.gamepadIdx = -1;
            }
            else if (this.parentIdx == 64)
            {
                // Parent 64 closes the settings list and reopens screen 54 with its selection on
                // the category the list was showing.
                var settingsList = (LevelSettingsList)this.player.menu.GetLevelByScreen(64);
                settingsList.Deactivate();
                var settings = (LevelSettings)this.player.menu.GetLevelByScreen(54);
                settings.Activate();
                settings.selY = settingsList.selCategory;
            }
        }

        #endregion
    }
}
