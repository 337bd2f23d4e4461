/*
 * A prompt with a message and three options. SetChoice records which prompt it is and fills
 * blockText. Update lets the base level move the cursor and plays sounds. On accept of the
 * CHOICE_OBLITERATED prompt it acts on the highlighted option: 0 starts a checkpoint transition, 1
 * revives in place and closes, and 2 returns home and closes. Cancel or Start skips option
 * handling for that frame.
 */
using System.Collections.Generic;
using System.Text;
using Common;
using LootHero.loot;
using ProjectMage.character;
using ProjectMage.gamestate;
using ProjectMage.hud;
using Chronicler.missions;
using ProjectMage.player.menu.levels;
using Seltenix;
using Seltenix.UIFormat;
using ProjectMage;
using ProjectMage.storage;

namespace ProjectMage.player.menu.levels {
    public class LevelThreeChoice : LevelBase {
        public int choice;

        public int consumableIdx;

        public const int CHOICE_OBLITERATED = 0;

        public LevelThreeChoice(string strScreen, Player player) {
            Init (strScreen, player);
        }

        /// <summary>
        /// blockText[0] holds the message wrapped by WordWrap, and blockText[1] holds the three
        /// option labels in cursor order.
        /// </summary>
        public void SetChoice(int choice, string text, string option1, string option2, string option3) {
            this.choice = choice;
            
            blockText = new List<StringBuilder[]>();
            blockText.Add(WordWrap.Wrap(player, text, 80, 0));
            blockText.Add(new StringBuilder[] { new StringBuilder(option1), new StringBuilder(option2), new StringBuilder(option3) });
        }

        public override void Update(Character character, float frameTime) {
            // Captured before base.Update, so a cursor move made there plays the select sound.
            int lastX = selX;
            base.Update(character, frameTime);

            int choice;
            if (this.player.keys.keyCancel || this.player.keys.keyStart) {
                choice = this.choice;
            } else {
                if (selX != lastX) {
                    PlaySelect();
                }

                if (this.player.keys.keyAccept) {
                    PlayAccept();
                    choice = this.choice;
                    // Only the obliterated prompt acts on the cursor; for any other prompt,
                    // accepting only plays the sound.
                    if (choice == CHOICE_OBLITERATED) {
                        choice = selX;
                        switch (choice) {
                            case 0:
                                GameSessionMgr.StartCheckpointTransition();
                                break;
                            case 1:
                                // When missionState is 3 it drops back to 2, and the active
                                // mission is cleared unless its type is 0.
                                if (GameSessionMgr.gameSession.missionState == 3) {
                                    bool keepMission = true;
                                    if (GameSessionMgr.gameSession.activeMission > -1) {
                                        if (MissionCatalog.mission[GameSessionMgr.gameSession.activeMission].GetMissionType() == 0) {
                                            keepMission = false;
                                        }
                                    }
                                    if (keepMission) {
                                        GameSessionMgr.gameSession.activeMission = -1;
                                    }
                                    GameSessionMgr.gameSession.missionState = 2;
                                }
                                // Only the host revives. In remote co-op, the other side is told
                                // through OnGoToMission with the mission index as it stands after
                                // the change above, which is -1 if it was cleared.
                                if (NetworkMgr.Instance.IsHost()) {
                                    GameSessionMgr.gameSession.ReviveAfterObliterate();
                                }
                                if (NetworkMgr.Instance.IsRemoteCoopMode()) {
                                    NetworkEvents.OnGoToMission(GameSessionMgr.gameSession.activeMission, NetworkEvents.MissionTransitionType.ReviveAfterObliterate);
                                }
                                Deactivate();
                                break;
                            case 2:
                                // The host starts the home transition and saves all local storage;
                                // remote co-op peers get a ReturnHome mission transition.
                                if (NetworkMgr.Instance.IsHost()) {
                                    GameSessionMgr.gameSession.StartHomeTransition();
                                    StorageJobMgr.SaveAllLocal();
                                }
                                if (NetworkMgr.Instance.IsRemoteCoopMode()) {
                                    NetworkEvents.OnGoToMission(GameSessionMgr.gameSession.activeMission, NetworkEvents.MissionTransitionType.ReturnHome);
                                }
                                Deactivate();
                                break;
                        }
                    }
                }
            }
        }
    }
}
