/*
 * LevelGameSystemMenu:
 * System menu when playing the game (pause).
 */
using System.Collections.Generic;
using ProjectMage.character;
using Chronicler.dialog;

namespace ProjectMage.player.menu.levels
{
    /// <summary>
    /// Pause system menu with three entries, Settings, File bug and End game, built through the
    /// list base class. The ITEM_* values are the selY values matched in Update, in the order the
    /// options are added in Init.
    /// </summary>
    public class LevelGameSystemMenu : LevelMenuListBase
    {
        // CONSTANTS
        private const int ITEM_SETTINGS = 0, ITEM_FILE_BUG = 1, ITEM_END_GAME = 2;

        // INIT CODE
        public LevelGameSystemMenu(string strScreen, Player player)
        {
            // INIT
            this.Init(strScreen, player);
        }
        /// <summary>
        /// Adds the three options in the order Settings, File bug, Quit, sets icon 16 and builds
        /// the list, which the base Update then navigates.
        /// </summary>
        public override void Init(string strScreen, Player player)
        {
            // PARENT FUNCTION - Init
            base.Init(strScreen, player);

            // INIT OPTIONS
            Dictionary<int, string> options = new Dictionary<int, string>();

            // ADD OPTIONS
            options.Add(11, LocStrings.GetLocStr(LocStrings.LOCSTR_OPTIONS));
            options.Add(111, LocStrings.GetLocStr(LocStrings.LOCSTR_FILE_BUG));
            options.Add(23, LocStrings.GetLocStr(LocStrings.LOCSTR_OPTION_QUIT));

            // SET ICON
            icon = 16;

            // CREATE COMPONENT LIST
            CreateList(0, options);
        }

        // UPDATE CODE
        public override void Update(Character character, float frameTime)
        {
            // SET VARIABLES
            int selYTemp = selY;

            // PARENT FUNCTION - Update
            base.Update(character, frameTime);

            // IF INPUT AVAILABLE
            if (CanInput())
            {
                // IF CANCELLING
                if (player.keys.keyCancel || player.keys.keyStart)
                {
                    // PLAY SOUND
                    PlayCancel();

                    // EXIT
                    Deactivate();
                    // Going back to the game menu keeps its highlighted row: selY is read before
                    // Activate and written back after it.
                    LevelGameMenu gameMenu = (LevelGameMenu)player.menu.GetLevelByScreen(LocStrings.LOCSTR_MENU_GAMEMENU);
                    int selYTemp2 = gameMenu.selY;
                    gameMenu.Activate();
                    gameMenu.selY = selYTemp2;
                    // Return so the accept handling below is skipped in the frame this menu is
                    // closed.
                    return;
                }

                // IF CHANGED OPTION
                if (selY != selYTemp)
                {
                    // PLAY SOUND
                    PlaySelect();
                }

                // IF ACCEPT
                if (player.keys.keyAccept)
                {
                    // PLAY SOUND
                    PlayAccept();

                    // IF OPTIONS
                    switch (selY)
                    {
                        // OPTIONS
                        case ITEM_SETTINGS:
                            ((LevelSettings)player.menu.GetLevelByScreen(LocStrings.LOCSTR_NAME_LEVEL_SETTINGS)).Activate(LocStrings.LOCSTR_NAME_LEVEL_GAMEMENU_SYSTEM);
                            // Settings is activated with this menu's screen id, and this menu is
                            // deactivated after it.
                            Deactivate();
                            break;

                        // FILE BUG
                        case ITEM_FILE_BUG:
                            Deactivate();
                            // The bug-report screen, when it exits, goes to the settings screen
                            // rather than back here.
                            player.menu.GetLevelByScreen(LocStrings.LOCSTR_NAME_LEVEL_FILEBUG).Activate();
                            break;

                        // END GAME
                        case ITEM_END_GAME:
                            // FREEZE
                            frozen = true;

                            // CHOOSE
                            LevelMidChoice choice = (LevelMidChoice)player.menu.GetLevelByScreen(LocStrings.LOCSTR_NAME_LEVEL_MIDCHOICE);
                            // End game does not leave this menu. It freezes it and sets up the
                            // mid-choice level with a choice id, a title, an explanation and
                            // string 834.
                            choice.SetChoice(LocStrings.LOCSTR_MID_END_GAME_CHOICE, DialogMgr.GetLocStr(LocStrings.LOCSTR_END_PLAY_SESSION), 
                                DialogMgr.GetLocStr(LocStrings.LOCSTR_END_PLAY_SESSION_EXPLAIN), DialogMgr.GetLocStr(834));
                            choice.Activate();
                            break;
                    }
                }
            }
        }
    }
}
