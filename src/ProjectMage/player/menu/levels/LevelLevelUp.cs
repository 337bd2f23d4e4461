/*
 * Lets the player plan a level-up by raising stats one point at a time, each point adding one
 * level, while showing the xp cost and a stat preview. Activate copies the current stats and level
 * into newStats and newLevel and builds the label text. UpdateFields refreshes the cost and level
 * values and the numbers list whenever the plan changes. Each frame, Update pushes newStats into
 * player.upgrades for the preview and handles keys. Accepting opens the confirm screen, which
 * reads newStats, newLevel and GetRequiredXP from here and applies them.
 */
using Seltenix.UIFormat;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Common;
using ProjectMage.character;
using ProjectMage.gamestate;
using ProjectMage.hud;
using Chronicler.dialog;

namespace ProjectMage.player.menu.levels
{
    public class LevelLevelUp : LevelBase
    {
        public const int DATA_IDX_ABILITY_SCORES = 0;
        public const int DATA_IDX_HEADER = 1;
        public const int DATA_IDX_COST_LEVEL = 2;
        public const int DATA_IDX_COST_LEVEL_VAL = 3;
        public const int DATA_IDX_DESCRIPTION = 4;
        public const int DATA_IDX_VALUES = 5;

        /// <summary>
        /// One entry per stat, matching the nine labels built in Activate.
        /// </summary>
        const int STAT_COUNT = 9;
        const int INFO_DRAW_NONE = -1;
        const int INFO_VIEW_MODE_COUNT = 2;
        const int SCREEN_LEVELUPCONFIRM = 23;
        const int TIP_LEVEL = 15;

        int statDescriptionComponentIdx;

        /// <summary>
        /// The planned stat values and level; only the confirm screen writes them into
        /// player.stats.
        /// </summary>
        public int[] newStats;
        public int newLevel;

        public LevelLevelUp(string strScreen, Player player)
        {
            Init(strScreen, player);
            statDescriptionComponentIdx = GetComponentIdx("Stat Description");
            newStats = new int[STAT_COUNT];
        }

        public override void Activate()
        {
            // Starting from the player's real values discards any earlier unconfirmed plan.
            player.upgrades.Reset(false);
            for (int i = 0; i < newStats.Length; i++)
            {
                newStats[i] = player.stats.stat[i];
            }
            newLevel = player.stats.level;

            // Slots 0 to 4 are created as placeholders; UpdateFields fills the cost values slot.
            blockText = new List<StringBuilder[]>();
            for (int j = 0; j < DATA_IDX_VALUES; j++)
            {
                blockText.Add(null);
            }
            text = new List<StringBuilder>();
            text.Add(null);
            text.Add(DialogMgr.GetLocString(809));
            numbers = new List<int>();
            for (int j = 0; j < player.stats.stat.Length; j++)
            {
                numbers.Add(player.stats.stat[j]);
            }

            // Labels are in stat index order, using the same text ids the confirm screen uses for
            // each stat.
            blockText[DATA_IDX_ABILITY_SCORES] = new StringBuilder[] {
                    DialogMgr.GetLocString(1063),
                    DialogMgr.GetLocString(612),
                    DialogMgr.GetLocString(1110),
                    DialogMgr.GetLocString(1117),
                    DialogMgr.GetLocString(624),
                    DialogMgr.GetLocString(350),
                    DialogMgr.GetLocString(568),
                    DialogMgr.GetLocString(919),
                    DialogMgr.GetLocString(815) };
            blockText[DATA_IDX_COST_LEVEL] = new StringBuilder[]
                {
                    new StringBuilder(DialogMgr.GetLocStr(574)+":"),
                    new StringBuilder(DialogMgr.GetLocStr(1069)+":"),
                    new StringBuilder(DialogMgr.GetLocStr(450)+":"),
                    new StringBuilder(DialogMgr.GetLocStr(808)+":")
                };

            UpdateFields();
            infoDraw = INFO_DRAW_NONE;
            SetPlayerValues(DATA_IDX_VALUES);

            base.Activate();
        }

        public override void Update(Character character, float frameTime)
        {
            // Values are updated once from the real stats, then again with upgrades carrying
            // newStats. Upgrades is turned off afterwards so nothing else sees the planned stats.
            UpdatePlayerValues(DATA_IDX_VALUES, false);
            player.upgrades.active = true;
            for (int i = 0; i < newStats.Length; i++)
            {
                player.upgrades.stat[i] = newStats[i];
            }
            UpdatePlayerValues(DATA_IDX_VALUES, false);
            player.upgrades.active = false;

            if (selComponent < selComponentIdx.Count)
            {
                UIComponent uiComponent = screen.uiComponent[selComponentIdx[selComponent]];
                UpdateKeys(uiComponent, frameTime);
            }

        }

        internal override int GetTipType()
        {
            return TIP_LEVEL;
        }

        void ReturnLevel()
        {
            Deactivate();
        }

        public void UpdateFields()
        {
            // The first cost line shows one row of the xp table: the current level's row, or the
            // planned level's row when that is higher, clamped to the table's last index. Example:
            // level 0 uses row 1, and a planned level 12 uses row 12.
            int xpRow = player.stats.level; //scale according to current level
            if (xpRow < 1)
            {
                xpRow = 1; //be safe.
            }
            if (newLevel > xpRow)
            {//have over-ride level number...display levelUpXP table for defined target level
                xpRow = newLevel;
            }
            //exceeding the table limits is bad
            if (xpRow >= PlayerStats.xpToLevel.Length)
            {
                xpRow = PlayerStats.xpToLevel.Length - 1;
            }

            // The lines are the row cost, the total cost of the plan and the stored xp. The last
            // line shows the level alone, or the current and planned levels joined by a separator
            // when a level is pending.
            blockText[DATA_IDX_COST_LEVEL_VAL] = new StringBuilder[]
                {
                    new StringBuilder(PlayerStats.xpToLevel[xpRow].ToString()),
                    new StringBuilder(GetRequiredXP(newLevel).ToString()),
                    new StringBuilder(player.stats.xp.ToString()),
                    new StringBuilder(newLevel > player.stats.level? player.stats.level.ToString()+" ˼ "+newLevel.ToString() : player.stats.level.ToString())
                };
            for (int idx = 0; idx < newStats.Length; idx++)
            {
                numbers[idx] = newStats[idx];
            }
        }

        /// <summary>
        /// Sums the table rows from the current level up to, but not including, goalLevel. Example:
        /// level 3 with goal 5 adds rows 3 and 4. A goal at or below the current level gives 0.
        /// </summary>
        public long GetRequiredXP(int goalLevel)
        {
            long required = 0;
            for (int xpRow = player.stats.level; xpRow < goalLevel; xpRow++)
            {
                
               required += PlayerStats.xpToLevel[xpRow];
            }
            return required;
        }

        void UpdateKeys(UIComponent uiComponent, float frameTime)
        {
            // Cost of the current plan, used for the accept check.
            long required = GetRequiredXP(newLevel);

            if (player.keys.keyCancel)
            {
                PlayCancel();
                ReturnLevel();
            }
            else if (player.keys.keyXOption)
            {
                PlaySelect();
                player.menu.infoViewMode = (player.menu.infoViewMode + 1) % INFO_VIEW_MODE_COUNT;
                SetPlayerValues(DATA_IDX_VALUES);
            }

            if (player.keys.keyAccept)
            {
                // Confirmation opens only when a level is pending and the stored xp covers its
                // cost. This screen stays frozen while the confirm screen is up.
                if (newLevel > player.stats.level && required > 0 && required <= player.stats.xp)
                {
                    PlayAccept();
                    LevelLevelUpConfirm lelucLevel = ((LevelLevelUpConfirm)(player.menu.GetLevelByScreen(SCREEN_LEVELUPCONFIRM)));
                    lelucLevel.Activate();
                    frozen = true;
                }
            }

            // Cost of adding one more level; at level 999 it becomes 0, which blocks further
            // raises.
            if (newLevel < 999)
            {
                required = GetRequiredXP(newLevel + 1);
            }
            else
            {
                required = 0;
            }
            // A point is added only while the plan including it stays affordable. Removing is
            // allowed only down to the stat's real value, and each removed point takes one level
            // off.
            if (player.keys.keyRight && required > 0)
            {
                if (required <= player.stats.xp)
                {
                    PlaySelect();
                    newLevel++;
                    // selY doubles as the stat index, so the rows must follow stat order.
                    newStats[selY]++;
                    UpdateFields();
                }
            }
            else if (player.keys.keyLeft && newStats[selY] > player.stats.stat[selY])
            {
                PlaySelect();
                newLevel--;
                newStats[selY]--;
                UpdateFields();
            }

            int selYMax = uiComponent.GetSelYMax();
            if (player.keys.keyUp)
            {
                PlaySelect();
                // Vertical movement wraps; adding selYMax - 1 moves up without going negative.
                selY = (selY + selYMax - 1) % selYMax;
            }
            if (player.keys.keyDown)
            {
                PlaySelect();
                selY = (selY + 1) % selYMax;
            }


        }


    }
}
