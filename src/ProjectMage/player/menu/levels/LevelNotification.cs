/*
 * Timed notification. Activate(text, duration) word-wraps the text to the Notification component's
 * width into blockText[0] and starts a countdown. Update subtracts each frame time and deactivates
 * the screen once the countdown reaches zero.
 */
using System.Collections.Generic;
using System.Text;
using ProjectMage.character;
using ProjectMage.hud;

namespace ProjectMage.player.menu.levels
{
    public class LevelNotification : LevelBase
    {
        /// <summary>
        /// Only frame is read while counting down; duration keeps the starting value.
        /// </summary>
        private float duration;
        private float frame;
        private int notificationComponentIdx;

        public LevelNotification(string strScreen, Player player)
        {
            Init(strScreen, player);
            notificationComponentIdx = GetComponentIdx("Notification");
        }

        public void Activate(string text, float duration)
        {
            if (blockText == null)
            {
                blockText = new List<StringBuilder[]>();
                blockText.Add(null);
            }
            int width = screen.uiComponent[notificationComponentIdx].GetCharsPerLine();
            blockText[0] = WordWrap.Wrap(player, text, width, 8);
            this.frame = duration;
            this.duration = duration;
            Activate();
        }

        /// <summary>
        /// Updates the menu every frame
        /// </summary>
        public override void Update(Character character, float frameTime)
        {
            // A duration of zero or less closes the screen on the first update. base.Update still
            // runs that frame.
            this.frame -= frameTime;
            if (frame <= 0)
            {
                Deactivate();
            }
            base.Update(character, frameTime);
        }
    }
}
