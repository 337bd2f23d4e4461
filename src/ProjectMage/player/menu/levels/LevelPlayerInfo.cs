/*
 * A menu screen that fills three data slots with the player's info, ability scores and aux values
 * when it activates. It refreshes the info slot each frame, and on cancel it returns to the game
 * menu screen while keeping that screen's cursor row.
 */
using System;

using ProjectMage.player;
using ProjectMage.character;

using Seltenix;
using Seltenix.UIFormat;

namespace ProjectMage.player.menu.levels {
	public class LevelPlayerInfo : LevelBase {

		private const int DATA_IDX_ABILITY_SCORES = 0;
		private const int DATA_IDX_INFO = 1;
		private const int DATA_IDX_AUX = 2;
		
		public LevelPlayerInfo(String strScreen, Player player) {
			this.Init(strScreen, player);
		}

		public override void Activate() {
            SetPlayerValues(DATA_IDX_INFO);
			SetPlayerAbilityScores(DATA_IDX_ABILITY_SCORES, true);
			SetPlayerAux(DATA_IDX_AUX);
			
			base.Activate();
		}

        public override void Update(Character character, float frameTime) {
            UpdatePlayerValues(DATA_IDX_INFO, false);
            UpdatePlayerValues(DATA_IDX_INFO, true);

			// Passes null because UpdateKeys reads only player.keys.
			UpdateKeys(null, frameTime);
        }

		/// <summary>
		/// Updates keys relative to this screen.
		/// </summary>
		/// <param name="uiComponent">UIComponent to process for keyboard hotkeys</param>
        /// <param name="frameTime">Elapsed time since the last update.</param>
		private void UpdateKeys(UIComponent uiComponent, float frameTime) {
            if (player.keys.keyCancel) {
                PlayCancel();
                ReturnLevel();
            }
        }

        private void ReturnLevel() {
            if (!this.CanInput()) {
                return;
            }
			
            Deactivate();
			
			// Screen 10 is cast to LevelGameMenu. Its selY is read before Activate and written
			// back afterwards, so the row survives even if Activate changes it.
			LevelGameMenu menuGame = (LevelGameMenu)player.menu.GetLevelByScreen(10);
			int cursorY = menuGame.selY;
			menuGame.Activate();
			menuGame.selY = cursorY;
		}
	}
}
