/*
 * Lets the player choose a target level above the current one, paid from accumulated XP, and
 * previews what that level grants. Activate resets the upgrade preview, sets newLevel to the
 * current level, and fills the text, numbers and blockText slots named by the DATA_IDX constants.
 * UpdateFields rebuilds the cost column and the description whenever newLevel changes. Accepting a
 * target the player can afford freezes this screen and opens screen 62 (LevelLevelUpOnlyConfirm);
 * cancel returns to screen 60. The confirm screen also calls GetLevelStr and GetRequiredXP.
 */
using Seltenix;
using Seltenix.UIFormat;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using ProjectMage.character;
using ProjectMage.hud;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LootHero.loot;
using Chronicler.dialog;

namespace ProjectMage.player.menu.levels
{
    public class LevelLevelUpOnly : LevelBase
    {
        /// <summary>
        /// Slot indexes into blockText. DATA_IDX_ABILITY_SCORES is also used as an index into
        /// numbers, and DATA_IDX_VALUES is passed to the player value calls.
        /// </summary>
        public const int DATA_IDX_ABILITY_SCORES = 0;
        public const int DATA_IDX_HEADER = 1;
        public const int DATA_IDX_COST_LEVEL = 2;
        public const int DATA_IDX_COST_LEVEL_VAL = 3;
        public const int DATA_IDX_DESCRIPTION = 4;
        public const int DATA_IDX_VALUES = 5;

        private int textLinesComponentIdx;

        /// <summary>
        /// Target level chosen with left and right. Activate resets it to player.stats.level, and
        /// the left key never lowers it below that level.
        /// </summary>
        public int newLevel;

        public LevelLevelUpOnly(string strScreen, Player player)
        {
            Init(strScreen, player);

            textLinesComponentIdx = GetComponentIdx("Text Lines");
        }

        public override void Activate()
        {
            // Clears any earlier upgrade preview before newLevel is reset to the current level.
            player.upgrades.Reset(false);
            newLevel = player.stats.level;

            // Creates five null slots (indexes 0 through DATA_IDX_DESCRIPTION) so that later code
            // can assign by index; text slot 0 stays null.
            blockText = new List<StringBuilder[]>();
            for (int ii = 0; ii <= DATA_IDX_DESCRIPTION; ii++)
                blockText.Add(null);
            text = new List<StringBuilder>();
            text.Add(null);
            text.Add(DialogMgr.GetLocString(809));
            numbers = new List<int>();
            numbers.Add(newLevel);

            blockText[DATA_IDX_ABILITY_SCORES] = new StringBuilder[] { DialogMgr.GetLocString(808) };

            // Labels for the four rows whose values UpdateFields writes to
            // DATA_IDX_COST_LEVEL_VAL, in the same order.
            blockText[DATA_IDX_COST_LEVEL] = new StringBuilder[4] { 
                new StringBuilder(DialogMgr.GetLocStr(574) + ":"),
                new StringBuilder(DialogMgr.GetLocStr(1069) + ":"),
                new StringBuilder(DialogMgr.GetLocStr(450) + ":"),
                new StringBuilder(DialogMgr.GetLocStr(808) + ":")
            };
            UpdateFields();

            infoDraw = -1;
            SetPlayerValues(DATA_IDX_VALUES);

            base.Activate();
        }

        public override void Update(Character character, float frameTime)
        {
            // Player values are updated once with the preview inactive and again with upgrades
            // active at newLevel. The flag is then switched back off, so code outside this screen
            // reads unmodified stats.
            UpdatePlayerValues(DATA_IDX_VALUES, false);
            player.upgrades.active = true;
            player.upgrades.level = newLevel;
            UpdatePlayerValues(DATA_IDX_VALUES, false);
            player.upgrades.active = false;

            // Keys are processed only when selComponent is a valid position in selComponentIdx.
            if (selComponent < selComponentIdx.Count)
            {
                UIComponent uiComponent = screen.uiComponent[selComponentIdx[selComponent]];
                UpdateKeys(uiComponent, frameTime);
            }
        }

        /// <summary>
        /// Catalog indexes of the two reward items, found by GetLevelStr. They stay -1 until found,
        /// and the search repeats while either is still -1.
        /// </summary>
        private static int blackPearlLootIdx = -1;
        private static int grayPearlLootIdx = -1;

        internal override int GetTipType()
        {
            return 15;
        }

        /// <summary>
        /// Screen 60 is activated before this screen deactivates.
        /// </summary>
        private void ReturnLevel()
        {
            player.menu.GetLevelByScreen(60).Activate();
            Deactivate();
        }

        public void UpdateFields()
        {
            // level is raised to at least 1, raised to newLevel if that is higher, then capped at
            // the last xpToLevel index so the lookup below stays in range. Example: stats level 0
            // with newLevel 0 uses index 1; stats level 4 with newLevel 7 uses 7.
            int level = player.stats.level;
            if (level < 1)
                level = 1;
            if (newLevel > level)
                level = newLevel;
            if (level >= PlayerStats.xpToLevel.Length)
                level = PlayerStats.xpToLevel.Length - 1;
            // Rows: XP for the step at the clamped level, total cost to reach newLevel, current
            // XP, and the level shown as 'current ˼ new' when a higher target is chosen.
            blockText[DATA_IDX_COST_LEVEL_VAL] = new StringBuilder[4] {
                new StringBuilder(PlayerStats.xpToLevel[level].ToString()),
                new StringBuilder(GetRequiredXP(newLevel).ToString()),
                new StringBuilder(player.stats.xp.ToString()),
                new StringBuilder(player.stats.level < newLevel ? player.stats.level + " ˼ " + newLevel : player.stats.level.ToString())
            };

            // Keeps the single number slot added in Activate in step with newLevel.
            numbers[DATA_IDX_ABILITY_SCORES] = newLevel;

            blockText[DATA_IDX_DESCRIPTION] = GetLevelStr(player, level).ToArray();
        }

        /// <summary>
        /// Builds the description lines for reaching goalLev: a max HP change, otherwise one of two
        /// wrapped messages, followed by reward lines for the items granted on confirm. It is
        /// static so that LevelLevelUpOnlyConfirm can show the same lines.
        /// </summary>
        public static List<StringBuilder> GetLevelStr(Player player, int goalLev)
        {
            // Scans every catalog entry of type 4 for flag 4 or flag 5; when several entries
            // match, the last match of each kind is kept.
            if (blackPearlLootIdx == -1 || grayPearlLootIdx == -1)
            {
                //* Load rewards
                for (int ii = 0; ii < LootCatalog.lootDef.Count; ii++)
                {
                    LootDef l = LootCatalog.lootDef[ii];
                    if (l.type == 4)
                    {
                        if (l.flags.Contains(4))
                        {
                            blackPearlLootIdx = ii;
                        }
                        if (l.flags.Contains(5))
                        {
                            grayPearlLootIdx = ii;
                        }
                    }
                }
            }

            List<StringBuilder> blockText = new List<StringBuilder>();
            // Max HP is computed once with the preview forced on at goalLev and once with it off,
            // and the caller's active flag is then restored.
            bool bkpEupagradeActive = player.upgrades.active;
            player.upgrades.active = true;
            player.upgrades.level = goalLev;
            float after = player.stats.GetMaxHP(false); 
            player.upgrades.active = false;
            float before = player.stats.GetMaxHP(false);
            player.upgrades.active = bkpEupagradeActive;
            // With no HP gain, the second message is used when the current level is inside the
            // table and its step cost is already covered by current XP; otherwise the third
            // message is used.
            if (after > before)
            {
                blockText.Add(new StringBuilder(LocStrings.GetLocStr(737) + ": " + before.ToString("0.0") + " > " + 
                    after.ToString("0.0")));
            }
            else if (player.stats.level < PlayerStats.xpToLevel.Length && PlayerStats.xpToLevel[player.stats.level] <= player.stats.xp)
            {
                // Each '*' in the string is replaced with a glyph before wrapping to 20
                // characters.
                foreach (StringBuilder sb in WordWrap.Wrap(player, LocStrings.GetLocStr(875).Replace('*', '˨'), 20, 0))
                    blockText.Add(sb);
            }
            else
            {
                foreach (StringBuilder sb in WordWrap.Wrap(player, LocStrings.GetLocStr(751), 20, 0))
                    blockText.Add(sb);
            }

            // Reward lines appear only for a target above the current level, with one black pearl
            // per level gained. Example: going from 3 to 7 shows '+4'.
            if (goalLev > player.stats.level && blackPearlLootIdx > -1)
            {
                LootDef lootDefBlackPearl = LootCatalog.lootDef[blackPearlLootIdx];
                bool isCoopPlrName = player.IsLocalCoopPlayer();
                // A local co-op player gets a different glyph before the title, and the matching
                // Text.lootDefIdx slot (17 instead of 16) receives the loot index.
                blockText.Add(new StringBuilder("+" + (goalLev - player.stats.level) + " " + (isCoopPlrName ? 'ʺ' : 'ˆ') 
                    + lootDefBlackPearl.title[Game1.language]));
                Seltenix.hud.Text.lootDefIdx[isCoopPlrName ? 17 : 16] = blackPearlLootIdx;
                int grayPearlCount = 0;
                // Counts each multiple of 5 in the levels being gained. Example: 3 to 12 passes 5
                // and 10, giving '+2'. The confirm screen grants items by the same rule.
                for (int ii = player.stats.level + 1; ii <= goalLev; ii++)
                {
                    if (ii % 5 == 0)
                        grayPearlCount++;
                }
                if (grayPearlCount > 0 && grayPearlLootIdx > -1)
                {
                    LootDef lootDefGrayPearl = LootCatalog.lootDef[grayPearlLootIdx];
                    blockText.Add(new StringBuilder("+" + grayPearlCount + " " + (isCoopPlrName ? 'ʼ' : 'ʻ') + lootDefGrayPearl.title[Game1.language]));
                    Seltenix.hud.Text.lootDefIdx[isCoopPlrName ? 19 : 18] = grayPearlLootIdx;
                }
            }

            return blockText;
        }

        /// <summary>
        /// Sums xpToLevel from the current level up to goalLevel - 1, and returns 0 when goalLevel
        /// is not above the current level. Example: going from level 2 to 4 costs xpToLevel[2] +
        /// xpToLevel[3].
        /// </summary>
        public long GetRequiredXP(int goalLevel)
        {
            long costs = 0;
            for (int ii = player.stats.level; ii < goalLevel; ii++)
            {
                costs += PlayerStats.xpToLevel[ii];
            }
            return costs;
        }

        private void UpdateKeys(UIComponent uiComponent, float frameTime)
        {
            if (CanInput())
            {
                // Cost of the currently chosen target, used only for the accept check below.
                long xp = GetRequiredXP(newLevel);

                if (player.keys.keyCancel)
                {
                    PlayCancel();
                    ReturnLevel();
                }
                else if (player.keys.keyXOption)
                {
                    PlaySelect();
                    // Switches the view mode between 0 and 1 and refreshes the value display.
                    player.menu.infoViewMode = (player.menu.infoViewMode + 1) % 2;
                    SetPlayerValues(DATA_IDX_VALUES);
                }

                if (player.keys.keyAccept)
                {
                    // Confirmation requires a target above the current level, a nonzero cost and
                    // enough XP. This screen stays frozen while screen 62 is active.
                    if (newLevel > player.stats.level && xp > 0 && xp <= player.stats.xp)
                    {
                        PlayAccept();
                        ((LevelLevelUpOnlyConfirm)player.menu.GetLevelByScreen(62)).Activate();
                        frozen = true;
                    }
                }

                // Cost of one more level. At 999 the cost is set to 0, which blocks the right key.
                if (newLevel < 999)
                {
                    xp = GetRequiredXP(newLevel + 1);
                }
                else
                {
                    xp = 0;
                }
                if (player.keys.keyRight && xp > 0)
                {
                    // Right raises newLevel only if the full cost up to newLevel + 1 is
                    // affordable. Left stops at the current level.
                    if (xp <= player.stats.xp)
                    {
                        PlaySelect();
                        newLevel++;
                        UpdateFields();
                    }
                }
                else if (player.keys.keyLeft && newLevel > player.stats.level)
                {
                    PlaySelect();
                    newLevel--;
                    UpdateFields();
                }
                
                int selYMax = uiComponent.GetSelYMax();
                if (player.keys.keyUp)
                {
                    PlaySelect();
                    // Adding selYMax - 1 modulo selYMax steps back one row with wrap-around.
                    // Example: with 3 rows, row 0 goes to row 2.
                    selY = ((selY + (selYMax - 1)) % selYMax);
                }
                if (player.keys.keyDown)
                {
                    PlaySelect();
                    selY = ((selY + 1) % selYMax);
                }
            }
        }
    }
}
