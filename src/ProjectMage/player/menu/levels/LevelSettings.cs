/*
 * Runs the top-level settings menu: four settings categories, key config, screen 45, and an extra
 * seventh item that is present only when the menu wasn't opened from screen 25. UpdateItemList
 * builds the labels, Activate(int) remembers the parent screen and rebuilds the list when the
 * wrong variant is built, and Update sends accept to the settings list (64), the remap screen
 * (55), screen 45 or a choice. Cancel queues storage job 1 and returns to the parent.
 */
namespace ProjectMage.player.menu.levels
{
    using System.Collections.Generic;

    using character;

    using Chronicler.dialog;

    using storage;

    public class LevelSettings : LevelMenuListBase
    {
        #region Constants

        /// <summary>
        /// Row positions in the list. ITEM_RETURN (6) exists only in the in-game variant.
        /// </summary>
        private const int ITEM_AUDIO = 1;

        private const int ITEM_FILE_BUG = 5;

        private const int ITEM_GAMEPLAY = 2;

        private const int ITEM_GRAPHICS = 0;

        private const int ITEM_KEY_CONFIG = 4;

        private const int ITEM_NETWORK = 3;

        private const int ITEM_RETURN = 6;

        #endregion

        #region Fields and Properties

        public int parentScreen;

        #endregion

        #region Constructors and Destructors

        public LevelSettings(string strScreen, Player player)
        {
            this.Init(strScreen, player);
        }

        #endregion

        #region Public Methods and Operators

        public override void Init(string strScreen, Player player)
        {
            base.Init(strScreen, player);
            // Starts with the in-game variant of seven items, which Activate can swap for the
            // six-item list.
            this.UpdateItemList(true);
        }

        public void Activate(int screen)
        {
            this.parentScreen = screen;
            // Every parent except screen 25 counts as in game.
            var inGame = this.parentScreen != 25;

            if (inGame)
            {
                // A list of 6 or fewer entries lacks the extra item, so it is rebuilt with it.
                // Outside the game a longer list is rebuilt without it.
                if (this.blockText[0].Length <= 6)
                {
                    this.UpdateItemList(true);
                }
            }
            else
            {
                if (this.blockText[0].Length > 6)
                {
                    this.UpdateItemList(false);
                }
            }

            base.Activate();
        }

        public override void Update(Character character, float frameTime)
        {
            var selYOrig = this.selY;
            base.Update(character, frameTime);

            if (!this.CanInput())
            {
                return;
            }

            if (this.selY != selYOrig)
            {
                this.PlaySelect();
            }

            if (this.player.keys.keyCancel)
            {
                this.PlayCancel();
                // Leaving always queues storage job 1 for this player, whether or not anything
                // changed.
                StorageJobMgr.AddJob(1, this.player.ID);
                this.Deactivate();
                // Restores the parent's selY across its Activate so it keeps its highlighted row.
                var i = this.player.menu.GetLevelByScreen(this.parentScreen).selY;
                this.player.menu.GetLevelByScreen(this.parentScreen).Activate();
                this.player.menu.GetLevelByScreen(this.parentScreen).selY = i;
            }
            else
            {
                if (!this.player.keys.keyAccept)
                {
                    return;
                }

                switch (this.selY)
                {
                    case 0:
                    case 1:
                    case 2:
                    case 3:
                        this.PlayConfirm();
                        var settingsList = (LevelSettingsList)this.player.menu.GetLevelByScreen(64);
                        settingsList.Activate();
                        // Rows 0 to 3 share the settings list, which gets the row as its category
                        // and starts at row 0 of component 2.
                        settingsList.SetCategory(this.selY);
                        settingsList.selY = 0;
                        settingsList.selComponent = 2;
                        this.Deactivate();
                        break;
                    case 4:
                        {
                            this.PlayConfirm();
                            var keyRemap = this.player.menu.GetLevelByScreen(55);
                            keyRemap.Activate();
                            this.Deactivate();
                            break;
                        }

                    case 5:
                        {
                            this.Deactivate();
                            var details = this.player.menu.GetLevelByScreen(45);
                            details.Activate();
                            break;
                        }

                    case 6:
                        // Row 6 appears only in the in-game variant. It freezes this menu and asks
                        // through choice type 2.
                        this.frozen = true;
                        var choice = (LevelMidChoice)this.player.menu.GetLevelByScreen(26);
                        choice.SetChoice(
                            2,
                            DialogMgr.GetLocStr(623),
                            DialogMgr.GetLocStr(1121),
                            DialogMgr.GetLocStr(834));
                        choice.Activate();
                        break;
                }
            }
        }

        #endregion

        #region Methods

        private void UpdateItemList(bool inGame)
        {
            // The keys are handed to CreateList together with their labels, and the optional
            // seventh entry is added only in game.
            var destNames = new Dictionary<int, string>();
            destNames.Add(61, DialogMgr.GetLocStr(946));
            destNames.Add(78, DialogMgr.GetLocStr(944));
            destNames.Add(13, DialogMgr.GetLocStr(945));
            destNames.Add(94, DialogMgr.GetLocStr(948));
            destNames.Add(77, DialogMgr.GetLocStr(947));
            destNames.Add(111, DialogMgr.GetLocStr(663));

            if (inGame)
            {
                destNames.Add(23, DialogMgr.GetLocStr(622));
            }

            this.text = new List<System.Text.StringBuilder> { DialogMgr.GetLocString(943) };
            this.CreateList(0, destNames);
        }

        #endregion
    }
}
