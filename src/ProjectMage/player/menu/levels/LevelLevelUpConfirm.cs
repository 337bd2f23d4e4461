/*
 * Confirmation screen for a planned level-up. Activate builds a header, the total xp cost and a
 * list of changes (the level and each raised stat) from the level-up screen's newLevel and
 * newStats. On accept it rechecks the cost against stored xp, deducts it, writes the level and
 * stats into player.stats and reports the change through NetworkEvents. On cancel, or after
 * applying, it returns to the level-up screen and carries the plan and cursor row over.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Chronicler.dialog;
using Common;
using ProjectMage.character;
using ProjectMage.hud;

namespace ProjectMage.player.menu.levels
{
    public class LevelLevelUpConfirm : LevelBase
    {
        public const int HEADER_TEXT_DATA_IDX = 0;
        public const int FOOTER_TEXT_DATA_IDX = 1;

        public const int TEXT_LINES_DATA_IDX = 0;

        const int SCREEN_LEVELUP = 17;

        /// <summary>
        /// Stat indices matching the order of newStats and of the labels on the level-up screen.
        /// </summary>
        const int STAT_STRENGTH = 0;
        const int STAT_AGILITY = 1;
        const int STAT_WILLPOWER = 2;
        const int STAT_CONSTITUTION = 3;
        const int STAT_FIRE = 4;
        const int STAT_STAMINA = 5;
        const int STAT_WIND = 6;
        const int STAT_WATER = 7;
        const int STAT_ICE = 8;

        public LevelLevelUpConfirm(string strScreen, Player player)
        {
            Init(strScreen, player);
        }

        public override void Activate()
        {
            this.text = new List<StringBuilder>();
            this.text.Add(new StringBuilder(DialogMgr.GetLocStr(810)));
            LevelLevelUp level = ((LevelLevelUp)(player.menu.GetLevelByScreen(SCREEN_LEVELUP)));
            // Cost of the whole plan from the player's current level to the planned one.
            long neededXP = level.GetRequiredXP(level.newLevel);
            this.text.Add(new StringBuilder(DialogMgr.GetLocStr(574)+": " + neededXP));
            this.blockText = new List<StringBuilder[]>();
            List<StringBuilder> changes = new List<StringBuilder>();
            changes.Add(new StringBuilder(DialogMgr.GetLocStr(808) + " " + player.stats.level.ToString() + " ˼ " + level.newLevel.ToString()));
            // A fixed entry placed between the level line and the stat lines.
            changes.Add(new StringBuilder("˱"));
            for (int idx = 0; idx < level.newStats.Length; idx++)
            {
                // Only raised stats get a line, each showing the label, the old value and the new
                // value.
                if (level.newStats[idx] > player.stats.stat[idx])
                {
                    string strName = "";
                    switch (idx)
                    {
                        case STAT_STRENGTH: strName = Chronicler.dialog.DialogMgr.GetLocStr(1063) + ": "; break;
                        case STAT_AGILITY: strName = Chronicler.dialog.DialogMgr.GetLocStr(612) + ": "; break;
                        case STAT_WILLPOWER: strName = Chronicler.dialog.DialogMgr.GetLocStr(1110) + ": "; break;
                        case STAT_CONSTITUTION: strName = Chronicler.dialog.DialogMgr.GetLocStr(1117) + ": "; break;
                        case STAT_STAMINA: strName = Chronicler.dialog.DialogMgr.GetLocStr(350) + ": "; break;
                        case STAT_WIND: strName = Chronicler.dialog.DialogMgr.GetLocStr(568) + ": "; break;
                        case STAT_WATER: strName = Chronicler.dialog.DialogMgr.GetLocStr(919) + ": "; break;
                        case STAT_ICE: strName = Chronicler.dialog.DialogMgr.GetLocStr(815) + ": "; break;
                        case STAT_FIRE: strName = Chronicler.dialog.DialogMgr.GetLocStr(624) + ": "; break;
                    }
                    strName = strName + player.stats.stat[idx].ToString() + " ˼ " + level.newStats[idx].ToString();
                    changes.Add(new StringBuilder(strName));
                }
            }
            this.blockText.Add(changes.ToArray());

            base.Activate();
        }

        public override void Update(Character character, float frameTime)
        {
            UpdateKeys();
        }

        /// <summary>
        /// Activate on the level-up screen resets its plan to the player's current values. So the
        /// plan and cursor row are copied before that call, written back afterwards, and
        /// UpdateFields refreshes the shown cost. After a successful apply, the restored plan
        /// equals the new real values.
        /// </summary>
        void ReturnLevel()
        {
            Deactivate();
            LevelLevelUp level = ((LevelLevelUp)(player.menu.GetLevelByScreen(SCREEN_LEVELUP)));
            int[] newStats = new int[level.newStats.Length];
            for (int idx = 0; idx < newStats.Length; idx++)
            {
                newStats[idx] = level.newStats[idx];
            }
            int newLevel = level.newLevel;
            int selY = level.selY;

            level.Activate();
            for (int idx = 0; idx < newStats.Length; idx++)
            {
                level.newStats[idx] = newStats[idx];
            }
            level.newLevel = newLevel;
            level.selY = selY;
            level.UpdateFields();
        }

        void UpdateKeys()
        {
            if (CanInput())
            {
                if (player.keys.keyCancel)
                {
                    PlayCancel();
                    ReturnLevel();
                }

                if (player.keys.keyAccept)
                {
                    PlayConfirm();
                    LevelLevelUp level = ((LevelLevelUp)(player.menu.GetLevelByScreen(SCREEN_LEVELUP)));

                    long neededXP = level.GetRequiredXP(level.newLevel);

                    // Rechecked here against current xp before anything is applied. Example: going
                    // from level 3 to 5 with rows 3 and 4 costing 100 and 150 needs 250 xp, and
                    // 300 stored xp leaves 50.
                    if (level.newLevel > player.stats.level && neededXP > 0 && neededXP <= player.stats.xp)
                    {
                        player.stats.xp -= neededXP;
                        player.stats.level = level.newLevel;
                        for (int idx = 0; idx < level.newStats.Length; idx++)
                        {
                            player.stats.stat[idx] = level.newStats[idx];
                        }
                        // Called only after the level and every stat have been written.
                        NetworkEvents.OnPlayerStatsChanged(player);
                        ReturnLevel();
                    }
                }
            }
        }


    }
}
