/*
 * A waiting screen that shows one localized line and, on cancel, closes itself and unfreezes the
 * screen numbered by parentLevel.
 */
using Chronicler.dialog;

namespace ProjectMage.player.menu.levels
{
    public class LevelMenuWaiting : LevelBase
    {
        /// <summary>
        /// Screen number of the menu that opened this one; set it before the player can cancel,
        /// because cancel unfreezes that screen.
        /// </summary>
        public int parentLevel;

        public LevelMenuWaiting(string strScreen, Player player)
        {
            this.Init(strScreen, player);
        }

        /// <summary>
        /// Fills text[0] before base.Activate, creating the list or its first slot if needed.
        /// </summary>
        public override void Activate()
        {
            if (this.text == null)
            {
                this.text = new System.Collections.Generic.List<System.Text.StringBuilder>();
            }
            if (this.text.Count < 1)
            {
                this.text.Add(null);
            }
            this.text[0] = DialogMgr.GetLocString(452);
            base.Activate();
        }

        public override void Update(ProjectMage.character.Character character, float frameTime)
        {
            if (this.CanInput())
            {
                if (this.player.keys.keyCancel)
                {
                    this.Deactivate();
                    this.player.menu.GetLevelByScreen(this.parentLevel).frozen = false;
                }
            }
            base.Update(character, frameTime);
        }
    }
}
