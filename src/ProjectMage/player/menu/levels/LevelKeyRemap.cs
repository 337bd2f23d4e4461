/*
 * Shows the key-binding table for one player's input profile and handles moving, rebinding, saving
 * and resetting. keyRemap links 22 mapping indices to their labels. SetList turns it into a flat
 * table of a label plus three key names per row, and screen 56 (LevelKeyChange) edits one cell.
 * Activate snapshots the profile into backupProfile and clears changeMade. Leaving with changeMade
 * set asks first through choice type 6, and the options row offers save, back and
 * reset-to-defaults.
 */
namespace ProjectMage.player.menu.levels
{
    using System.Collections.Generic;
    using System.Text;

    using config;

    using character;

    using Chronicler.dialog;

    using Seltenix;
    using Seltenix.UIFormat;

    using storage;

    internal class LevelKeyRemap : LevelBase
    {
        #region Constants

        private const int KEY_MAP_DATA_IDX = 0;

        private const int OPTIONS_DATA_IDX = 1;

        #endregion

        #region Fields and Properties

        /// <summary>
        /// Set by LevelKeyChange after a key is applied. It decides whether leaving asks for
        /// confirmation.
        /// </summary>
        public bool changeMade;

        /// <summary>
        /// Maps an inputMapping index to its row label. Only indices present here are shown, and
        /// only they count in LevelKeyChange conflict checks.
        /// </summary>
        public Dictionary<int, StringBuilder> keyRemap;

        private int keyMapComponentIdx = -1;

        private int optionsComponentIdx = -1;

        #endregion

        #region Constructors and Destructors

        public LevelKeyRemap(string strScreen, Player player)
        {
            this.Init(strScreen, player);
        }

        #endregion

        #region Fields and Properties

        /// <summary>
        /// Copy of the input profile, refreshed on Init and on every Activate.
        /// </summary>
        public InputProfile backupProfile;

        #endregion

        #region Public Methods and Operators

        public override void Init(string strScreen, Player player)
        {
            base.Init(strScreen, player);

            // Init runs again on a language change, which also replaces this snapshot with the
            // current profile.
            this.backupProfile = new InputProfile(player, player.inputProfile.gamepadIdx);
            this.backupProfile.CopyFrom(player.inputProfile);

            this.keyRemap = new Dictionary<int, StringBuilder>();
            this.keyRemap.Add(0, LocStrings.GetLocString(780));
            this.keyRemap.Add(1, LocStrings.GetLocString(787));
            this.keyRemap.Add(2, LocStrings.GetLocString(791));
            this.keyRemap.Add(3, LocStrings.GetLocString(774));
            this.keyRemap.Add(4, LocStrings.GetLocString(771));
            this.keyRemap.Add(5, LocStrings.GetLocString(789));
            this.keyRemap.Add(34, LocStrings.GetLocString(790));
            this.keyRemap.Add(6, LocStrings.GetLocString(779));
            this.keyRemap.Add(7, LocStrings.GetLocString(792));
            this.keyRemap.Add(8, LocStrings.GetLocString(773));
            this.keyRemap.Add(37, LocStrings.GetLocString(788));
            this.keyRemap.Add(9, LocStrings.GetLocString(772));
            this.keyRemap.Add(10, LocStrings.GetLocString(785));
            this.keyRemap.Add(11, LocStrings.GetLocString(776));
            this.keyRemap.Add(12, LocStrings.GetLocString(793));
            this.keyRemap.Add(13, LocStrings.GetLocString(777));
            this.keyRemap.Add(14, LocStrings.GetLocString(778));
            this.keyRemap.Add(15, LocStrings.GetLocString(775));
            this.keyRemap.Add(16, LocStrings.GetLocString(782));
            this.keyRemap.Add(17, LocStrings.GetLocString(783));
            this.keyRemap.Add(18, LocStrings.GetLocString(784));
            this.keyRemap.Add(19, LocStrings.GetLocString(781));

            this.keyMapComponentIdx = this.GetComponentIdx("Key Map");
            this.optionsComponentIdx = this.GetComponentIdx("Options");

            // blockText[0] is the key table, filled by SetList just below. blockText[1] holds the
            // three option labels: save, back and defaults.
            this.blockText = new List<StringBuilder[]>
                                 {
                                     null, new[] { LocStrings.GetLocString(335), LocStrings.GetLocString(479), LocStrings.GetLocString(914) }
                                 };

            this.text = new List<StringBuilder> { LocStrings.GetLocString(947) };

            this.SetList();
        }

        public override void Activate()
        {
            base.Activate();
            this.backupProfile.CopyFrom(this.player.inputProfile);
            this.SetList();
            this.changeMade = false;
        }

        public void SetList()
        {
            var numItems = this.keyRemap.Keys.Count;
            // Four cells per row: the label at row*4 and key slots 0 to 2 at row*4+1 to row*4+3.
            // With 22 entries the array has 88 cells, and row 2's second key is cell 10.
            this.blockText[0] = new StringBuilder[numItems * 4];
            var index = 0;

            foreach (var value in this.keyRemap)
            {
                this.blockText[0][index * 4] = value.Value;

                for (var j = 0; j < 3; ++j)
                {
                    // Uses the keyName entries of the live mapping, so calling SetList after a
                    // change shows the new names.
                    this.blockText[0][(index * 4) + 1 + j] = this.player.inputProfile.inputMapping[value.Key].keyName[j];
                }

                ++index;
            }
        }

        public override void Update(Character character, float frameTime)
        {
            // A language change rebuilds all labels through Init.
            if (this.pGameLanguage != Game1.language)
            {
                this.Init(this.screen.name, this.player);
            }

            var selYOrig = this.selY;
            var selXOrig = this.selX;

            this.UpdateTextBoxScroll(frameTime, this.keyMapComponentIdx, 0);

            // Auto-scroll moves at 1050 units a second toward the selected row. If lineHeight is
            // 30 and the box holds 10 lines, selecting row 12 gives (12+1-10)*30 = 90, so
            // scrolling goes on while the scroll is below 90, capped at maxScroll.
            if (this.selComponentIdx[this.selComponent] == this.keyMapComponentIdx)
            {
                var lineHeight = this.screen.uiComponent[this.keyMapComponentIdx].GetFloatData(3);
                var numLines =
                    (int)(this.screen.uiComponent[this.keyMapComponentIdx].GetFloatData(16) / lineHeight);
                var maxScroll = this.screen.uiComponent[this.keyMapComponentIdx].GetMaxScroll();

                if (((this.selY * lineHeight) - this.componentScroll[0]) < 0f)
                {
                    this.componentScroll[0] -= frameTime * 1050f;

                    if (this.componentScroll[0] < 0f)
                    {
                        this.componentScroll[0] = 0f;
                    }
                }

                if ((((this.selY + 1 - numLines) * lineHeight) - this.componentScroll[0]) > 0f)
                {
                    this.componentScroll[0] += frameTime * 1050f;

                    if (this.componentScroll[0] > maxScroll)
                    {
                        this.componentScroll[0] = maxScroll;
                    }
                }
            }

            var keyChange = (LevelKeyChange)this.player.menu.GetLevelByScreen(56);

            // Input pauses while the key-capture screen or the choice screen is visible, but the
            // scroll above still runs.
            if (!this.CanInput() || (keyChange.alpha > 0f)
                || (this.player.menu.GetLevelByScreen(26).alpha > 0f))
            {
                return;
            }

            if (this.selY != selYOrig)
            {
                this.PlaySelect();
            }

            if (this.player.keys.keyCancel)
            {
                if (this.changeMade)
                {
                    this.PlayCancel();
                    this.frozen = true;

                    var choice = (LevelMidChoice)this.player.menu.GetLevelByScreen(26);
                    choice.SetChoice(
                        6,
                        LocStrings.GetLocStr(485),
                        LocStrings.GetLocStr(1121),
                        LocStrings.GetLocStr(834));
                    choice.Activate();
                }
                else
                {
                    this.PlayCancel();
                    this.Deactivate();
                    // selY is read before Activate and written back after it, so the settings list
                    // keeps its highlighted row.
                    var i = this.player.menu.GetLevelByScreen(54).selY;
                    this.player.menu.GetLevelByScreen(54).Activate();
                    this.player.menu.GetLevelByScreen(54).selY = i;
                }
            }
            else if (this.player.keys.keyAccept)
            {
                if (this.selComponentIdx[this.selComponent] == this.keyMapComponentIdx)
                {
                    this.PlayConfirm();
                    this.frozen = true;
                    keyChange.Activate();
                    var i = 0;
                    var key = -1;

                    // Walks keyRemap in the same order SetList used, so table row selY maps back
                    // to its mapping index. selX is the key slot to change.
                    foreach (var dictVal in this.keyRemap)
                    {
                        if (i == this.selY)
                        {
                            key = dictVal.Key;
                        }

                        ++i;
                    }

                    keyChange.Init(this.blockText[0][this.selY * 4].ToString(), key, this.selX);
                }
                else
                {
                    switch (this.selX)
                    {
                        case 0:
                            {
                                this.PlayConfirm();
                                // Queues storage job 1 for this player before going back to screen
                                // 54.
                                StorageJobMgr.AddJob(1, this.player.ID);
                                this.Deactivate();
                                var menuIdx = this.player.menu.GetLevelByScreen(54).selY;
                                this.player.menu.GetLevelByScreen(54).Activate();
                                this.player.menu.GetLevelByScreen(54).selY = menuIdx;
                                break;
                            }

                        case 1:
                            // Back: asks through the same type 6 choice as cancel when there are
                            // unsaved changes.
                            if (this.changeMade)
                            {
                                this.PlayCancel();
                                this.frozen = true;

                                var choice = (LevelMidChoice)this.player.menu.GetLevelByScreen(26);
                                choice.SetChoice(
                                    6,
                                    LocStrings.GetLocStr(485),
                                    LocStrings.GetLocStr(1121),
                                    LocStrings.GetLocStr(834));
                                choice.Activate();
                            }
                            else
                            {
                                this.PlayCancel();
                                this.Deactivate();
                                var i = this.player.menu.GetLevelByScreen(54).selY;
                                this.player.menu.GetLevelByScreen(54).Activate();
                                this.player.menu.GetLevelByScreen(54).selY = i;
                            }

                            break;
                        case 2:
                            this.frozen = true;
                            // Reset to defaults is always confirmed through choice type 5,
                            // whatever changeMade is.
                            var defaults = (LevelMidChoice)this.player.menu.GetLevelByScreen(26);
                            defaults.SetChoice(
                                5,
                                LocStrings.GetLocStr(915),
                                LocStrings.GetLocStr(1121),
                                LocStrings.GetLocStr(834));
                            defaults.Activate();
                            break;
                    }
                }
            }

            if (this.selComponent < this.selComponentIdx.Count)
            {
                var uiComponent = this.screen.uiComponent[this.selComponentIdx[this.selComponent]];
                var numX = uiComponent.GetSelXMax();
                var selCompOrig = this.selComponent;

                // Moving below the last row of a component goes to the next component's first row,
                // wrapping to component 0. Moving up from row 0 goes to the last row of the
                // previous component. Both reset selX to 0.
                if (this.player.keys.keyDown)
                {
                    ++this.selY;

                    if (this.selY >= uiComponent.GetSelYMax())
                    {
                        ++this.selComponent;

                        if (this.selComponent >= this.selComponentIdx.Count)
                        {
                            this.selComponent = 0;
                        }

                        this.selY = 0;
                        this.selX = 0;
                    }
                }

                if (this.player.keys.keyUp)
                {
                    --this.selY;

                    if (this.selY < 0)
                    {
                        --this.selComponent;

                        if (this.selComponent < 0)
                        {
                            this.selComponent = this.selComponentIdx.Count - 1;
                        }

                        this.selY = this.screen.uiComponent[this.selComponentIdx[this.selComponent]].GetSelYMax() - 1;
                        this.selX = 0;
                    }
                }

                // Left and right wrap inside the current component's column count.
                if (this.player.keys.keyLeft)
                {
                    --this.selX;

                    if (this.selX < 0)
                    {
                        this.selX = this.screen.uiComponent[this.selComponentIdx[this.selComponent]].GetSelXMax() - 1;
                    }
                }

                if (this.player.keys.keyRight)
                {
                    ++this.selX;

                    if (this.selX >= this.screen.uiComponent[this.selComponentIdx[this.selComponent]].GetSelXMax())
                    {
                        this.selX = 0;
                    }
                }

                if ((selXOrig != this.selX) || (selYOrig != this.selY) || (selCompOrig != this.selComponent))
                {
                    this.PlaySelect();
                }
            }
        }

        #endregion
    }
}
