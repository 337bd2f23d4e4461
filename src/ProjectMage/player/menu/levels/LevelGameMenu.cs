/*
 * Builds a six-row list of localized labels with icons. On each frame it turns cursor moves and
 * button presses into sounds and screen changes. Cancel or Start closes the menu. Accept closes it
 * and activates the screen for the highlighted row; for the last row the closing comes right after
 * the activation. Row positions built in Init must line up with the ITEM_ constants that Update's
 * switch compares against selY.
 */
using System.Collections.Generic;
using Chronicler.dialog;
using ProjectMage.character;

namespace ProjectMage.player.menu.levels
{
    public class LevelGameMenu : LevelMenuListBase
    {
        const int ITEM_EQUIPMENT = 0;
        const int ITEM_INVENTORY = 1;
        const int ITEM_PLAYER_INFO = 2;
        const int ITEM_JOURNAL = 3;
        const int ITEM_BESTIARY = 4;
        const int ITEM_SYSTEM = 5;

        public LevelGameMenu(string strScreen, Player player)
        {
            Init(strScreen, player);
        }

        public override void Init(string strScreen, Player player)
        {
            base.Init(strScreen, player);
            // Keys are icon numbers and values are row labels. CreateList lays the rows out from
            // this dictionary, and Update's switch expects them in this Add sequence: for example
            // the third Add (icon 10) is row 2, ITEM_PLAYER_INFO. Add throws on a repeated key.
            Dictionary<int, string> items = new Dictionary<int, string>();
            items.Add(13, DialogMgr.GetLocStr(632));
            items.Add(14, DialogMgr.GetLocStr(764));
            items.Add(10, DialogMgr.GetLocStr(870));
            items.Add(12, DialogMgr.GetLocStr(768));
            items.Add(15, DialogMgr.GetLocStr(472));
            items.Add(11, DialogMgr.GetLocStr(1064));
            icon = 16;
            CreateList(0, items);
        }

        public override void Update(Character character, float frameTime)
        {
            // The row is captured before base.Update so that a move made by the base input
            // handling can be detected and answered with the select sound.
            int tSelY = selY;
            base.Update(character, frameTime);
            if (CanInput())
            {
                if (selY != tSelY)
                    PlaySelect();
                // Cancel and Start both close the menu without opening any other screen.
                if (player.keys.keyCancel || player.keys.keyStart)
                {
                    PlayCancel();
                    Deactivate();
                }
                else if (player.keys.keyAccept)
                {
                    PlayAccept();
                    switch (selY)
                    {
                        case ITEM_EQUIPMENT:
                            {


                                Deactivate();
                                // Resetting quickVersion and equipMode before activation opens the
                                // loadout in slot-browsing mode, where its cancel reopens screen
                                // 10 instead of only closing.
                                LevelLoadout newScreen = ((LevelLoadout)player.menu.GetLevelByScreen(9));
                                newScreen.quickVersion = false;
                                newScreen.equipMode = -1;
                                newScreen.Activate();
                            }
                            break;
                        case ITEM_INVENTORY:
                            {
                                Deactivate();
                                // The inventory and journal screens are activated first and then
                                // have their list or text rebuilt, so they show current data each
                                // time they are opened from here.
                                LevelInventory newScreen = ((LevelInventory)player.menu.GetLevelByScreen(16));
                                newScreen.Activate();
                                newScreen.CreateList(true);
                            }
                            break;
                        case ITEM_BESTIARY:
                            {
                                Deactivate();
                                LevelBestiary newScreen = ((LevelBestiary)player.menu.GetLevelByScreen(49));
                                newScreen.Activate();
                            }
                            break;
                        case ITEM_PLAYER_INFO:
                            {
                                Deactivate();
                                LevelPlayerInfo newScreen = ((LevelPlayerInfo)player.menu.GetLevelByScreen(20));
                                newScreen.Activate();
                            }
                            break;
                        case ITEM_JOURNAL:
                            {
                                Deactivate();
                                LevelJournal newScreen = ((LevelJournal)player.menu.GetLevelByScreen(46));
                                newScreen.Activate();
                                newScreen.RefreshText();
                            }
                            break;
                        case ITEM_SYSTEM:
                            {
                                // Unlike the other rows, the settings screen is activated (with
                                // argument 10) before this menu deactivates.
                                LevelSettings newScreen = ((LevelSettings)player.menu.GetLevelByScreen(54));
                                newScreen.Activate(10);
                                Deactivate();
                            }
                            break;
                    }
                }
            }
        }

    }

}
