/*
 * Builds and drives the character-select list for one player's menu over six save slots, three
 * text lines per slot. Activate fills the text from the player's save list and preselects the last
 * used slot, and Update runs input each frame through UpdateKeys. Accepting a slot holds the
 * save-list lock while it records the slot in activeDataIdx and then branches: with two gamepad
 * players it pairs both choices through the waiting screen 29, otherwise it opens a choice screen
 * and drops the second player. The Y option opens a different choice for a slot, but only when no
 * second player is active.
 */
namespace ProjectMage.player.menu.levels
{
    using System.Collections.Generic;
    using System.Text;
    using System.Threading;

    using character;

    using Chronicler.dialog;

    using Seltenix;
    using Seltenix.UIFormat;

    public class LevelCharList : LevelBase
    {
        #region Constructors and Destructors

        public LevelCharList(string strScreen, Player player)
        {
            this.Init(strScreen, player);
        }

        #endregion

        #region Public Methods and Operators

        public override void Activate()
        {
            this.text = new List<StringBuilder>();
            this.text.Add(DialogMgr.GetLocString(939));
            this.player.equipment.currentWeaponSlot = 0;
            for (var i = 0; i < 6; i++)
            {
                // The name gets a marked-up suffix from ngLevel: 3 gives "(NG+3)", 1 gives "(NG+)"
                // and 0 adds nothing.
                this.text.Add(
                    new StringBuilder(
                        this.player.playerSaveList.playerSave[i].name
                        + (this.player.playerSaveList.playerSave[i].flags.ngLevel > 1
                               ? "˯ (NG+" + this.player.playerSaveList.playerSave[i].flags.ngLevel + ")˰"
                               : this.player.playerSaveList.playerSave[i].flags.ngLevel > 0 ? "˯ (NG+)˰" : string.Empty)));
                this.text.Add(
                    new StringBuilder(DialogMgr.GetLocStr(808) + " " + this.player.playerSaveList.playerSave[i].stats.level));
                var dd = this.player.playerSaveList.playerSave[i].stats.timePlayed;
                this.text.Add(new StringBuilder(PlayerStats.GetTimePlayedStr(dd)));
            }

            base.Activate();
            // The list starts on the character last played from this gamepad (last.dat).
            var last = this.player.playerSaveList.lastDataIdx;
            if (last > -1 && last < 6 && this.player.playerSaveList.playerSave[last].exists)
            {
                this.selComponent = last;
            }
        }

        public override void Update(Character character, float frameTime)
        {
            // Runs only while the selected index names a real selectable component, so screens
            // with no selectable components skip input and slot updates.
            if (this.selComponent < this.selComponentIdx.Count)
            {
                var uiComponent = this.screen.uiComponent[this.selComponentIdx[this.selComponent]];
                this.UpdateKeys(uiComponent, frameTime);
                for (var i = 0; i < this.player.playerSaveList.playerSave.Length; i++)
                {
                    if (this.player.playerSaveList.playerSave[i].exists)
                    {
                        this.player.playerSaveList.playerSave[i].Update(frameTime);
                    }
                    else
                    {
                        // An empty slot's three lines become "-". The length check means each line
                        // is replaced only once, not rebuilt every frame.
                        if (this.text[1 + (i * 3)].Length > 1)
                        {
                            this.text[1 + (i * 3)] = new StringBuilder("-");
                        }

                        if (this.text[2 + (i * 3)].Length > 1)
                        {
                            this.text[2 + (i * 3)] = new StringBuilder("-");
                        }

                        if (this.text[3 + (i * 3)].Length > 1)
                        {
                            this.text[3 + (i * 3)] = new StringBuilder("-");
                        }
                    }
                }
            }
        }

        #endregion

        #region Methods

        internal override int GetTipType()
        {
            return 16;
        }

        private void UpdateKeys(UIComponent uiComponent, float frameTime)
        {
            // Nothing else in this method runs while input is blocked, including cancel.
            if (!this.CanInput())
            {
                return;
            }

            if (this.player.keys.keyUp)
            {
                this.PlaySelect();
                // Adding 5 modulo 6 moves up one row and wraps: 0 becomes 5. Down wraps the other
                // way, from 5 back to 0.
                this.selComponent = (this.selComponent + 5) % 6;
            }

            if (this.player.keys.keyDown)
            {
                this.PlaySelect();
                this.selComponent = (this.selComponent + 1) % 6;
            }

            if (this.player.keys.keyCancel)
            {
                this.PlayCancel();
                this.Deactivate();
                // Clears the active slot before going back to screen 25, so no character stays
                // selected after leaving.
                this.player.playerSaveList.activeDataIdx = -1;
                this.player.menu.GetLevelByScreen(25).Activate();
            }

            if (this.player.keys.keyAccept)
            {
                if ((this.selComponent <= -1) || (this.selComponent >= this.player.playerSaveList.playerSave.Length))
                {
                    return;
                }

                this.PlayAccept();
                // Waits at most one second for the save-list lock. If it can't get it, the key
                // press is dropped with no message.
                if (!Monitor.TryEnter(this.player.playerSaveList.playerSaveSemaphore, 1000))
                {
                    return;
                }

                try
                {
                    // Selecting an empty slot does nothing. The finally block still releases the
                    // lock.
                    if (!this.player.playerSaveList.playerSave[this.selComponent].exists)
                    {
                        return;
                    }

                    this.player.playerSaveList.activeDataIdx = this.selComponent;

                    // Two-player path: both players are active and each has a gamepad. The other
                    // player is found as 1 - ID, so player IDs are taken to be 0 and 1.
                    if (PlayerMgr.player[0].active && (PlayerMgr.player[0].inputProfile.gamepadIdx > -1)
                        && PlayerMgr.player[1].active && (PlayerMgr.player[1].inputProfile.gamepadIdx > -1))
                    {
                        var other = PlayerMgr.player[1 - this.player.ID];

                        // The other player is already waiting on screen 29 with the same slot. A
                        // notification with parent 24 opens and this list freezes until it is
                        // dismissed.
                        if (other.menu.GetLevelByScreen(29).IsActive()
                            && (other.playerSaveList.activeDataIdx == this.player.playerSaveList.activeDataIdx))
                        {
                            var notification = (LevelModalNotification)this.player.menu.GetLevelByScreen(52);
                            notification.SetNotification(LocStrings.GetLocStr(492), LocStrings.GetLocStr(858), 24);
                            notification.Activate();
                            this.frozen = true;
                        }
                        else if (other.menu.GetLevelByScreen(29).IsActive())
                        {
                            // The other player is waiting with a different slot, so both choices
                            // are final: the other player's waiting and list screens close and the
                            // home transition starts.
                            other.menu.GetLevelByScreen(29).Deactivate();
                            other.menu.GetLevelByScreen(24).Deactivate();
                            other.menu.GetLevelByScreen(18).Deactivate();
                            ProjectMage.gamestate.GameSessionMgr.gameSession.StartHomeTransition();

                            // Monitor is reentrant, so this TryEnter succeeds at once on the
                            // thread that already holds the lock. It only adds a second enter that
                            // the inner finally releases.
                            if (Monitor.TryEnter(this.player.playerSaveList.playerSaveSemaphore, 1000))
                            {
                                try
                                {
                                    ((LevelMenuWaiting)this.player.menu.GetLevelByScreen(29)).parentLevel = 24;
                                    ProjectMage.gamestate.GameSessionMgr.TransitionCoopPlayers();
                                }
                                finally
                                {
                                    Monitor.Exit(this.player.playerSaveList.playerSaveSemaphore);
                                }
                            }

                            // Stores the chosen slot against each player's gamepad, which is what
                            // Activate reads back as lastDataIdx.
                            ProjectMage.storage.StorageJobMgr.SaveLastChar(
                                this.player.inputProfile.gamepadIdx,
                                this.player.playerSaveList.activeDataIdx);
                            ProjectMage.storage.StorageJobMgr.SaveLastChar(
                                other.inputProfile.gamepadIdx,
                                other.playerSaveList.activeDataIdx);
                            this.Deactivate();
                        }
                        else
                        {
                            // The other player hasn't chosen yet, so this player waits on screen
                            // 29. The other player's later accept then takes the branch above.
                            var levelMenuWaiting = (LevelMenuWaiting)this.player.menu.GetLevelByScreen(29);
                            levelMenuWaiting.parentLevel = 24;
                            levelMenuWaiting.Activate();
                        }
                    }
                    else
                    {
                        // Single-player path: opens choice type 3 and turns off any other active
                        // player, closing their menus and freeing their gamepad.
                        var choice = (LevelMidChoice)this.player.menu.GetLevelByScreen(26);
                        choice.SetChoice(
                            3,
                            DialogMgr.GetLocStr(1108),
                            DialogMgr.GetLocStr(1121),
                            DialogMgr.GetLocStr(834));
                        choice.Activate();
                        var other = PlayerMgr.player[1 - this.player.ID];

                        if (other.active)
                        {
                            other.menu.CloseAll();
                            other.active = false;
                            other.inputProfile.gamepadIdx = -1;
                        }
                    }

                    // Every path that gets here freezes the list, including the one that already
                    // deactivated it.
                    this.frozen = true;
                }
                finally
                {
                    Monitor.Exit(this.player.playerSaveList.playerSaveSemaphore);
                }
            }
            else
            {
                // The Y option runs only on frames without accept, and only for an in-range
                // selection.
                if (!this.player.keys.keyYOption || (this.selComponent <= -1)
                    || (this.selComponent >= this.player.playerSaveList.playerSave.Length))
                {
                    return;
                }

                if (!Monitor.TryEnter(this.player.playerSaveList.playerSaveSemaphore, 1000))
                {
                    return;
                }

                try
                {
                    if (!this.player.playerSaveList.playerSave[this.selComponent].exists)
                    {
                        return;
                    }

                    var other = PlayerMgr.player[1 - this.player.ID];

                    // The Y action is refused while a second gamepad player is active. A
                    // notification opens instead, and the list still freezes below.
                    if (other.active && (other.inputProfile.gamepadIdx > -1))
                    {
                        var notification = (LevelModalNotification)this.player.menu.GetLevelByScreen(52);
                        notification.SetNotification(LocStrings.GetLocStr(490), LocStrings.GetLocStr(858), 24);
                        notification.Activate();
                    }
                    else
                    {
                        this.PlayAccept();
                        // Only this path sets activeDataIdx before opening choice type 4, so that
                        // choice works on the highlighted slot.
                        this.player.playerSaveList.activeDataIdx = this.selComponent;
                        var choice = (LevelMidChoice)this.player.menu.GetLevelByScreen(26);
                        choice.SetChoice(
                            4,
                            DialogMgr.GetLocStr(867),
                            DialogMgr.GetLocStr(1121),
                            DialogMgr.GetLocStr(834));
                        choice.Activate();
                    }

                    this.frozen = true;
                }
                finally
                {
                    Monitor.Exit(this.player.playerSaveList.playerSaveSemaphore);
                }
            }
        }

        #endregion
    }
}
