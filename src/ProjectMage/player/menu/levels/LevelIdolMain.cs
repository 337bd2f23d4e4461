/*
 * Shows a three-row menu: open the level-up screen (61), open a LevelSkillTree, or close. Each
 * time it opens, the player's character is refilled to max HP and MP before the base list
 * activates. Update lets the base class move the selection first, then compares it with the value
 * captured beforehand to play a sound. Cancel and accept are handled only while CanInput allows,
 * and the Done row behaves the same as cancel.
 */
using Chronicler.dialog;
using Seltenix;
using Seltenix.UIFormat;
using Microsoft.Xna.Framework;
using ProjectMage.character;
using System.Collections.Generic;
using System.Text;

namespace ProjectMage.player.menu.levels
{
    public class LevelIdolMain : LevelMenuListBase
    {

        /// <summary>
        /// These values are compared with selY in Update, so they must follow the row order of the
        /// list built in Init.
        /// </summary>
        private const int ITEM_LEVEL_UP = 0;
        private const int ITEM_TREE_OF_SKILL = 1;
        private const int ITEM_DONE = 2;

        public LevelIdolMain(string strScreen, Player player)
        {
            Init(strScreen, player);
        }

        public override void Init(string strScreen, Player player)
        {
            base.Init(strScreen, player);

            // Three entries are passed to CreateList, which gives the three rows that the
            // constants above select.
            Dictionary<int, string> buttonText = new Dictionary<int, string>();
            buttonText.Add(10, DialogMgr.GetLocStr(809));
            buttonText.Add(16, DialogMgr.GetLocStr(1071));
            buttonText.Add(23, DialogMgr.GetLocStr(619));

            text = new List<StringBuilder>();
            text.Add(DialogMgr.GetLocString(817));

            CreateList(0, buttonText);
        }

        public override void Activate()
        {
            Character playerChar = player.GetCharacter();
            if (playerChar != null)
            {
                // Both values are read with the false argument, and the refill happens every time
                // this menu activates.
                playerChar.hp = player.stats.GetMaxHP(false);
                playerChar.mp = player.stats.GetMaxMP(false);
            }
            base.Activate();
        }


        public override void Update(Character character, float frameTime)
        {
            // Captured before base.Update so that a selection change made by the base class can be
            // detected and a select sound played.
            int initSelY = selY;

            base.Update(character, frameTime);

            if (CanInput())
            {
                if (selY != initSelY)
                    PlaySelect();

                if (player.keys.keyCancel)
                {
                    // The character passed to Update plays 'prayout' after the menu closes; the
                    // Done row repeats this path.
                    Deactivate();
                    PlayCancel();
                    character.anim.SetAnim("prayout", false, true);
                }
                else if (player.keys.keyAccept)
                {
                    switch (selY)
                    {
                        // Screen 61 is activated before this menu deactivates, so control passes
                        // straight to the level-up screen.
                        case ITEM_LEVEL_UP:
                            ((LevelLevelUpOnly)player.menu.GetLevelByScreen(61)).Activate();
                            Deactivate();
                            PlayAccept();
                            break;
                        // UseSingleNarrowTree decides which skill tree screen opens: 59 when it
                        // returns true, 80 otherwise.
                        case ITEM_TREE_OF_SKILL:
                            ((LevelSkillTree)player.menu.GetLevelByScreen(LevelSkillTree.UseSingleNarrowTree() ? 
                                59 : 80)).Activate();
                            Deactivate();
                            PlayAccept();
                            break;
                        case ITEM_DONE:
                            Deactivate();
                            PlayCancel();
                            character.anim.SetAnim("prayout", false, true);
                            break;
                        // Any other row ignores accept.
                        default:
                            return;
                    }
                }
            }
        }
    }
}
