using System.Collections.Generic;
using ProjectMage;
using ProjectMage.character;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Chronicler.dialog;
using ProjectMage.gamestate;
using Seltenix.UIFormat;
using ProjectMage.sfx;

namespace ProjectMage.player.menu
{
    /// <summary>
    /// Base menu level. Selection state is three-layered: selComponent picks one entry of
    /// selComponentIdx, which in turn holds an index into screen.uiComponent, while selX, selY and
    /// selDropDown locate the cursor inside that component.
    /// </summary>
    public class LevelBase
    {
        // values:

        // tip types
        public const int TIP_TYPE_ACCEPT_CANCEL = 0;
        public const int TIP_TYPE_SELECT_CLOSE = 1;
        public const int TIP_TYPE_SELECT_UNEQUIP_CLOSE = 2;
        public const int TIP_TYPE_CAT_SELECT_DETAILS_CLOSE = 3;
        public const int TIP_TYPE_GESTURE_REASSIGN_CLOSE = 4;
        public const int TIP_TYPE_CAT_SELECT_CLOSE = 5;
        public const int TIP_TYPE_EQUIP_CANCEL = 6;
        public const int TIP_TYPE_CAT_CLOSE = 7;
        public const int TIP_TYPE_SCROLL_CLOSE = 8;
        public const int TIP_TYPE_SCROLL_EQUIP_CANCEL = 9;
        public const int TIP_TYPE_SCROLL_CAT_CLOSE = 10;
        public const int TIP_TYPE_EQUIP_CLOSE = 11;
        public const int TIP_TYPE_CRAFT_SCROLL_CLOSE = 12;
        public const int TIP_TYPE_UPGRADE_CLOSE = 13;
        public const int TIP_TYPE_ENHANCE_CLOSE = 14;
        public const int TIP_TYPE_LEVEL_UP_CLOSE = 15;
        public const int TIP_TYPE_CONFIRM_DELETE_CANCEL = 16;
        public const int TIP_TYPE_SCROLL_CAT_ACCEPT_CLOSE = 17;
        public const int TIP_TYPE_UPGRADE_REFUND_ZOOM_CLOSE = 18;
        public const int TIP_TYPE_ZOOM_CLOSE = 19;
        public const int TIP_TYPE_UPGRADE_ZOOM_CLOSE = 20;
        public const int TIP_TYPE_REFUND_ZOOM_CLOSE = 21;
        public const int TIP_TYPE_WRITE_DELETE_FINISH = 22;
        public const int TIP_TYPE_CAT_BUY_CLOSE = 23;
        public const int TIP_TYPE_CAT_SELL_CLOSE = 24;
        public const int TIP_TYPE_CLOSE = 25;
        public const int TIP_TYPE_CRAFT_CLOSE = 26;
        public const int TIP_TYPE_BUY_COUNT = 27;
        public const int TIP_TYPE_SELL_COUNT = 28;
        public const int TIP_TYPE_BUY_CONFIRM = 29;
        public const int TIP_TYPE_SELL_CONFIRM = 30;
        public const int TIP_TYPE_ENHANCE_CONFIRM = 31;
        public const int TIP_TYPE_ICONS1_UPGRADE_REFUND_ZOOM_CLOSE = 32;
        public const int TIP_TYPE_ICONS2_UPGRADE_REFUND_ZOOM_CLOSE = 33;
        public const int TIP_TYPE_ICONS1_UPGRADE_ZOOM_CLOSE = 34;
        public const int TIP_TYPE_ICONS2_UPGRADE_ZOOM_CLOSE = 35;
        public const int TIP_TYPE_ICONS1_REFUND_ZOOM_CLOSE = 36;
        public const int TIP_TYPE_ICONS2_REFUND_ZOOM_CLOSE = 37;
        public const int TIP_TYPE_SALVAGE_CLOSE = 38;
        public const int TIP_TYPE_SALVAGE_CONFIRM = 39;
        public const int TIP_TYPE_SPLIT_CLOSE = 40;
        public const int TIP_TYPE_SPLIT_CONFIRM = 41;
        public const int TIP_TYPE_REROLL_CLOSE = 42;
        public const int TIP_TYPE_REROLL_CONFIRM = 43;
        public const int TIP_TYPE_CONFIRM = 44;
        /// <summary>
        /// Tip ids run without gaps from 0 to 44, so this count is one past the last id.
        /// </summary>
        public const int TOTAL_TIP_TYPES = 45;
        /// <summary>
        /// Static, so it is shared by every menu level; no method in this class creates or fills
        /// it.
        /// </summary>
        public static System.Text.StringBuilder[] tipString;

        // special text mode
        public const int SPECIAL_TEXT_MODE_NONE = 0;
        public const int SPECIAL_TEXT_MODE_SPOOKY = 1;

        public Player player;

        public UIScreen screen;
        public bool cancelDraw;
        /// <summary>
        /// CanInput requires this to be above 0.5, so input stays blocked while the value is at or
        /// below half.
        /// </summary>
        public float alpha;
        private bool active;
        /// <summary>
        /// While frozen is set, CanInput also needs frozenFrame to be at or below zero, and
        /// CheckMouseHover ignores the pointer entirely; Activate clears both fields.
        /// </summary>
        public bool frozen;
        public float frozenFrame;
        /// <summary>
        /// Position in selComponentIdx, not an index into screen.uiComponent; Activate resets it to
        /// 0 and SetActiveComponent changes it on mouse hover.
        /// </summary>
        public int selComponent;
        /// <summary>
        /// selX and selY wrap around within the focused component's GetSelXMax and GetSelYMax
        /// bounds in UpdateKeys, and CheckMouseHover may set them directly.
        /// </summary>
        public int selX;
        public int selY;
        /// <summary>
        /// Init sets this to -1; no other method here reads or writes it.
        /// </summary>
        public int icon;
        public int equipMode;
        /// <summary>
        /// Set by CheckMouseHover when the mouse moves the cursor to a different dropdown row,
        /// column or row; Init clears it, and nothing else in this class does.
        /// </summary>
        public bool mouseHoverChange;
        /// <summary>
        /// The queued click flags are only ever set to true by CheckMouseHover, and only when the
        /// pointer is inside a focused rectangle; Init clears queueClick, and the other flags are
        /// not cleared anywhere in this class.
        /// </summary>
        public bool queueClick;
        public bool queueRightClick;
        /// <summary>
        /// The wheel flags are queued whether or not the pointer is over any component, and scroll
        /// up wins when both are reported in the same call.
        /// </summary>
        public bool queueScrollUp;
        public bool queueScrollDown;
        public bool remotePlayerDraw;
        /// <summary>
        /// Language captured in Init; Update compares it with Game1.language and re-runs Init when
        /// they differ, which reloads the screen.
        /// </summary>
        protected int pGameLanguage;

        /// <summary>
        /// Plain value holder for a progress bar; no method in this class builds or reads one.
        /// </summary>
        public struct Bar
        {
            /// <summary>
            /// Shorter constructor that sets deProg to zero and deProgColor to a
            /// default-constructed colour.
            /// </summary>
            public Bar(float prog, float pProg, float max)
            {
                this.prog = prog;
                this.pProg = pProg;
                this.max = max;
                this.deProg = 0;
                this.deProgColor = new Common.Color();
            }

            public Bar(float prog, float pProg, float max, float deProg, Common.Color deProgColor)
            {
                this.prog = prog;
                this.pProg = pProg;
                this.max = max;
                this.deProg = deProg;
                this.deProgColor = deProgColor;
            }

            public float prog;
            public float pProg;
            public float max;
            public float deProg;
            public Common.Color deProgColor;
        }

        /// <summary>
        /// Each entry is a float array four times the block's row count, holding four consecutive
        /// segments: current values, maximums, then two segments that UpdatePlayerValues uses first
        /// to save the previous values and maximums and afterwards to hold the change from them. A
        /// value of -1 is stored on rows that have no number, and -10 is stored in the maximum slot
        /// of rows that have no capacity.
        /// </summary>
        public List<float[]> blockVals;
        /// <summary>
        /// Each entry is twice the block's row count: labels come first, then an optional value
        /// string for each row, so row r's value string sits at index r plus the row count.
        /// </summary>
        public List<System.Text.StringBuilder[]> blockText;
        public List<System.Text.StringBuilder> text;
        public List<System.Text.StringBuilder> dropText;
        public List<Bar> bars;
        public List<int> icons;
        public List<int> invItem;
        public List<int> stockItem;
        public List<int> stockCount;
        public List<int> lootItem;
        public List<int> lootCount;
        public List<int> invCount;
        public List<int> numbers;
        public List<int> selComponentIdx;
        /// <summary>
        /// Scroll offsets keyed by the data index passed to the Update*Scroll helpers, so each list
        /// or text box keeps its own offset; an entry starts at 0 on the first call for its key.
        /// </summary>
        public Dictionary<int, float> componentScroll;
        public int selCategory;
        /// <summary>
        /// Single offset for the open dropdown, eased by UpdateDropdownScroll and kept between 0
        /// and the component's maximum scroll.
        /// </summary>
        public float dropdownScroll;

        public LevelBase()
        {
        }

        /// <summary>
        /// Each of the four sound helpers calls PlaySnd with identical arguments and differs only
        /// in the cue name.
        /// </summary>
        public void PlayAccept()
        {
            Sound.PlaySnd(Sound.sfxIdx, "accept", Common.ScrollManager.scroll, false, -1);
        }

        public void PlayConfirm()
        {
            Sound.PlaySnd(Sound.sfxIdx, "confirm", Common.ScrollManager.scroll, false, -1);
        }

        public void PlayCancel()
        {
            Sound.PlaySnd(Sound.sfxIdx, "cancel", Common.ScrollManager.scroll, false, -1);
        }

        public void PlaySelect()
        {
            Sound.PlaySnd(Sound.sfxIdx, "select", Common.ScrollManager.scroll, false, -1);
        }

        public bool IsActive()
        {
            return active;
        }

        /// <summary>
        /// Example: alpha 0.8 with frozen set and frozenFrame 2 gives false; when frozenFrame drops
        /// to 0, input is allowed again even though frozen stays set.
        /// </summary>
        public bool CanInput()
        {
            return (alpha > 0.5f && (!frozen || frozenFrame <= 0));
        }

        /// <summary>
        /// Only clears the active flag; the selection, the scroll offsets and the data blocks are
        /// all kept, and the next Activate resets the selection.
        /// </summary>
        public virtual void Deactivate()
        {
            active = false;
        }

        /// <summary>
        /// Builds the stats block at dataIdx: 20 rows of labels plus the value arrays, then fills
        /// the values through UpdatePlayerValues. The labels for rows 9 to 19 depend on
        /// player.menu.infoViewMode (mode 0 or mode 1 layout). Arrays are reallocated only when
        /// that mode differs from the one last built, so repeated calls with the same mode keep the
        /// previous values that UpdatePlayerValues compares against.
        /// </summary>
        public void SetPlayerValues(int dataIdx)
        {
            // Only the numeric value of this constant matters here: 20 rows, so blockText gets 40
            // entries and blockVals gets 80 entries.
            int arrayLength = LevelBase.TIP_TYPE_UPGRADE_ZOOM_CLOSE;
            // Lists are created on first use and padded with empty arrays so that indexing at
            // dataIdx never runs past the end of the list; the empty placeholders are replaced
            // below only when the arrays are rebuilt.
            if (this.blockText == null)
                this.blockText = new List<System.Text.StringBuilder[]>();
            if (this.blockVals == null)
                this.blockVals = new List<float[]>();

            // fill in data structure if null
            while (this.blockText.Count < dataIdx + 1)
                this.blockText.Add(new System.Text.StringBuilder[0]);
            while(this.blockVals.Count < dataIdx + 1)
                this.blockVals.Add(new float[0]);

            // infoDraw starts at -1, so the first call always builds the block. It is a single
            // field for the whole object, not one per dataIdx, and switching the mode discards the
            // old values, leaving zeros.
            if (infoDraw != player.menu.infoViewMode)
            {
                this.blockText[dataIdx] = new System.Text.StringBuilder[arrayLength * 2];
                this.blockVals[dataIdx] = new float[arrayLength * 4];

                infoDraw = player.menu.infoViewMode;
                // Rows 0 to 8 are the same in both modes; the "-" rows at 5 and 8 line up with the
                // -1 values that UpdatePlayerValues writes at those indices.
                this.blockText[dataIdx][0] = new System.Text.StringBuilder(DialogMgr.GetLocStr(737) + ":");
                this.blockText[dataIdx][1] = new System.Text.StringBuilder(DialogMgr.GetLocStr(1061) + ":");
                this.blockText[dataIdx][2] = new System.Text.StringBuilder(DialogMgr.GetLocStr(666) + ":");
                // The three glyphs sit at fixed offsets from the end of this string, where
                // UpdatePlayerValues overwrites the outer two; the layout label + " ˴˄˵ :" must be
                // kept for those offsets to stay correct.
                this.blockText[dataIdx][3] = new System.Text.StringBuilder(DialogMgr.GetLocStr(493) + " ˴" + "˄" + "˵" + " :");
                this.blockText[dataIdx][4] = new System.Text.StringBuilder(DialogMgr.GetLocStr(872) + ":");
                this.blockText[dataIdx][5] = new System.Text.StringBuilder("-");
                this.blockText[dataIdx][6] = new System.Text.StringBuilder(DialogMgr.GetLocStr(448) + ":");
                this.blockText[dataIdx][7] = new System.Text.StringBuilder(DialogMgr.GetLocStr(892) + ":");
                this.blockText[dataIdx][8] = new System.Text.StringBuilder("-");

                // An infoViewMode other than 0 or 1 leaves rows 9 to 19 with null labels.
                switch (player.menu.infoViewMode)
                {
                    case 0:
                        this.blockText[dataIdx][9] = new System.Text.StringBuilder(DialogMgr.GetLocStr(598) + ":");
                        this.blockText[dataIdx][10] = new System.Text.StringBuilder(" [W]" + DialogMgr.GetLocStr(868) + ":[w]");
                        this.blockText[dataIdx][11] = new System.Text.StringBuilder(" [O]" + DialogMgr.GetLocStr(665) + ":[o]");
                        this.blockText[dataIdx][12] = new System.Text.StringBuilder(" [L]" + DialogMgr.GetLocStr(562) + ":[l]");
                        this.blockText[dataIdx][13] = new System.Text.StringBuilder(" [E]" + DialogMgr.GetLocStr(873) + ":[e]");
                        this.blockText[dataIdx][14] = new System.Text.StringBuilder(" [I]" + DialogMgr.GetLocStr(811) + ":[i]");
                        this.blockText[dataIdx][15] = new System.Text.StringBuilder(" [P]" + DialogMgr.GetLocStr(595) + ":[p]");
                        this.blockText[dataIdx][16] = new System.Text.StringBuilder("-");
                        this.blockText[dataIdx][17] = new System.Text.StringBuilder(DialogMgr.GetLocStr(765) + ":");
                        this.blockText[dataIdx][18] = new System.Text.StringBuilder("-");
                        this.blockText[dataIdx][19] = new System.Text.StringBuilder(DialogMgr.GetLocStr(808) + ":");
                        break;
                    case 1:
                        this.blockText[dataIdx][9] = new System.Text.StringBuilder(DialogMgr.GetLocStr(334) + ":");
                        this.blockText[dataIdx][10] = new System.Text.StringBuilder(" " + DialogMgr.GetLocStr(1063) + ":");
                        this.blockText[dataIdx][11] = new System.Text.StringBuilder(" " + DialogMgr.GetLocStr(612) + ":");
                        this.blockText[dataIdx][12] = new System.Text.StringBuilder(" " + DialogMgr.GetLocStr(1110) + ":");
                        this.blockText[dataIdx][13] = new System.Text.StringBuilder(" " + DialogMgr.GetLocStr(1117) + ":");
                        this.blockText[dataIdx][14] = new System.Text.StringBuilder(" " + DialogMgr.GetLocStr(624) + ":");
                        this.blockText[dataIdx][15] = new System.Text.StringBuilder(" " + DialogMgr.GetLocStr(350) + ":");
                        this.blockText[dataIdx][16] = new System.Text.StringBuilder(" " + DialogMgr.GetLocStr(568) + ":");
                        this.blockText[dataIdx][17] = new System.Text.StringBuilder(" " + DialogMgr.GetLocStr(919) + ":");
                        this.blockText[dataIdx][18] = new System.Text.StringBuilder(" " + DialogMgr.GetLocStr(815) + ":");
                        // Mode 1 uses one more stat row than mode 0, so this final row is left
                        // with an empty label instead.
                        this.blockText[dataIdx][19] = new System.Text.StringBuilder("");
                        break;
                }
            }

            // Always uses unscaled values when the block is first set up.
            UpdatePlayerValues(dataIdx, false);
        }

        /// <summary>
        /// Default tip layout for a level; subclasses override it to pick another TIP_TYPE id.
        /// </summary>
        internal virtual int GetTipType()
        {
            return TIP_TYPE_ACCEPT_CANCEL;
        }

        /// <summary>
        /// Refreshes the values in a block built by SetPlayerValues. First it saves the current
        /// values and maximums into the upper half of the array and zeroes the maximums, then it
        /// writes new values, and at the end it replaces the saved half with each new value minus
        /// the saved one. Example: HP was 80 and is now 65, so the delta slot for row 0 holds -15.
        /// The scaled flag is passed through to the stat and equipment getters.
        /// </summary>
        public void UpdatePlayerValues(int dataIdx, bool scaled = false)
        {
            // With the 80-entry array built by SetPlayerValues, dataLength is 20, so row r's
            // maximum is at r + 20 and its delta is at r + 40.
            int dataLength = blockVals[dataIdx].Length / 4;
            // Ratio of row 7's value to its maximum, read before either is overwritten; the weight
            // glyphs below are rewritten only when the new weight ratio differs from it. If both
            // entries are zero the ratio is NaN, and != against NaN is always true.
            float pHPProg = blockVals[dataIdx][7] / blockVals[dataIdx][7 + dataLength];

            //pProg
            for (int i = 0; i < dataLength * 2; i++)
                if (blockVals[dataIdx].Length > i + dataLength * 2)
                    blockVals[dataIdx][i + dataLength * 2] = blockVals[dataIdx][i];

            //max
            for (int i = dataLength; i < dataLength * 2; i++)
                if (blockVals[dataIdx].Length > i)
                    blockVals[dataIdx][i] = 0;

            // The character may be null; HP, stamina, MP and poise then read as 0, while the
            // maximums still come from player.stats.
            Character character = player.GetCharacter();

            int min = 0;

            blockVals[dataIdx][min] = (character != null ? character.hp : 0);
            blockVals[dataIdx][min + dataLength] = player.stats.GetMaxHP(scaled);// maxhp
            blockVals[dataIdx][min + 1] = (character != null ? character.stamina : 0);
            blockVals[dataIdx][min + 1 + dataLength] = player.stats.GetMaxStamina(scaled);// maxstam
            blockVals[dataIdx][min + 2] = (character != null ? character.mp : 0);
            blockVals[dataIdx][min + 2 + dataLength] = player.stats.GetMaxMP(scaled);
            blockVals[dataIdx][min + 3] = player.equipment.GetEquippedWeight();
            blockVals[dataIdx][min + 3 + dataLength] = player.stats.GetCarryCapacity();
            // The null check skips rows whose label was never built, such as the empty placeholder
            // arrays created by the padding loops.
            if (blockVals[dataIdx][min + 3] / blockVals[dataIdx][min + 3 + dataLength] != pHPProg && blockText[dataIdx][min + 3] != null)
            {
                try
                {
                    // Points at the first and third of the three glyphs appended to row 3's label
                    // in SetPlayerValues; any exception raised while writing them is swallowed,
                    // which leaves the label as it was.
                    int arrowIdx = blockText[dataIdx][min + 3].Length - 3;
                    int diamondIdx = blockText[dataIdx][min + 3].Length - 5;

                    float weightClass = player.equipment.GetWeightClass();
                    // Thresholds are inclusive upper bounds. Example: a weight class of 0.6 fails
                    // 0.25 and 0.50, then passes 0.75, so the third pair is written; anything
                    // above 1.00 gets the last pair.
                    if (weightClass <= 0.25f)
                    {
                        blockText[dataIdx][min + 3][diamondIdx] = '˪';
                        blockText[dataIdx][min + 3][arrowIdx] = '˫';
                    }
                    else if (weightClass <= 0.50f)
                    {
                        blockText[dataIdx][min + 3][diamondIdx] = '˯';
                        blockText[dataIdx][min + 3][arrowIdx] = '˰';
                    }
                    else if (weightClass <= 0.75f)
                    {
                        blockText[dataIdx][min + 3][diamondIdx] = '˸';
                        blockText[dataIdx][min + 3][arrowIdx] = '˹';
                    }
                    else if (weightClass <= 1.00f)
                    {
                        blockText[dataIdx][min + 3][diamondIdx] = '˴';
                        blockText[dataIdx][min + 3][arrowIdx] = '˵';
                    }
                    else
                    {
                        blockText[dataIdx][min + 3][diamondIdx] = 'ˬ';
                        blockText[dataIdx][min + 3][arrowIdx] = '˭';
                    }
                }
                catch { }
            }
            // Negative poise is shown as 0.
            blockVals[dataIdx][min + 4] = (character != null ? (character.poise > 0 ? character.poise : 0) : 0);
            blockVals[dataIdx][min + 4 + dataLength] = player.stats.GetMaxPoise();
            // Row 5 is a "-" separator row with no number.
            blockVals[dataIdx][min + 5] = -1;

            int lastSlot = 6;

            // HitManager.hVals is a shared static buffer, so each sum is taken immediately after
            // PopulateHVals fills it and before the next call overwrites it. Row 6 holds the total
            // for the equipped weapon slot, and row 7 holds the total for slot 6.
            player.equipment.PopulateHVals(ProjectMage.hit.HitManager.hVals, player.equipment.GetWeaponSlotIdx(), false, scaled);
            float damTotal = 0;
            for (int i = 0; i < ProjectMage.hit.HitManager.hVals.Length; i++)
                damTotal += ProjectMage.hit.HitManager.hVals[i];
            blockVals[dataIdx][lastSlot] = damTotal;
            player.equipment.PopulateHVals(ProjectMage.hit.HitManager.hVals, 6, false, scaled);
            damTotal = 0;
            for (int i = 0; i < ProjectMage.hit.HitManager.hVals.Length; i++)
                damTotal += ProjectMage.hit.HitManager.hVals[i];
            blockVals[dataIdx][lastSlot + 1] = damTotal;
            // Rows 8 and 9 have no number; row 8 is a separator in both layouts, and row 9 is a
            // heading in both.
            blockVals[dataIdx][lastSlot + 2] = -1;
            blockVals[dataIdx][lastSlot + 3] = -1;

            // Must match the mode that SetPlayerValues built the labels for, otherwise numbers
            // appear beside the other layout's labels.
            int type = player.menu.infoViewMode;
            switch (type)
            {
                case 0:
                    // Only the value 10 of this constant is used, as the first defense row;
                    // defenses fill rows 10 to 15 and row 16 is the separator.
                    int def = LevelBase.TIP_TYPE_SCROLL_CAT_CLOSE;
                    blockVals[dataIdx][def] = player.equipment.GetDefense(0, scaled);// melee def
                    blockVals[dataIdx][def + 1] = player.equipment.GetDefense(1, scaled);// bow def
                    blockVals[dataIdx][def + 2] = player.equipment.GetDefense(2, scaled);// fire def
                    blockVals[dataIdx][def + 3] = player.equipment.GetDefense(3, scaled);// ice def
                    blockVals[dataIdx][def + 4] = player.equipment.GetDefense(4, scaled);// poison def
                    blockVals[dataIdx][def + 5] = player.equipment.GetDefense(5, scaled);// storm def
                    // Row 16 is a "-" separator in mode 0.
                    blockVals[dataIdx][def + 6] = -1;

                    // Only the value 17 of this constant is used: row 17 holds item find, row 18
                    // is a separator, and row 19 holds the level.
                    int addMobility = LevelBase.TIP_TYPE_SCROLL_CAT_ACCEPT_CLOSE;
                    blockVals[dataIdx][addMobility] = player.equipment.GetItemFind(scaled);
                    blockVals[dataIdx][addMobility + 1] = -1;
                    blockVals[dataIdx][addMobility + 2] = (!scaled ? player.stats.level : player.stats.scaledLevel);
                    // Row 19's maximum slot gets -10 instead of a capacity; the level row has no
                    // maximum.
                    blockVals[dataIdx][addMobility + 2 + dataLength] = -10;
                    break;
                case 1:
                    // The same starting row 10 as in mode 0, here for nine stat values in rows 10
                    // to 18, each given a -10 maximum.
                    int statIdx = LevelBase.TIP_TYPE_SCROLL_CAT_CLOSE;
                    blockVals[dataIdx][statIdx] = player.stats.GetStat(0, scaled);// str
                    blockVals[dataIdx][statIdx + 1] = player.stats.GetStat(1, scaled);// dex
                    blockVals[dataIdx][statIdx + 2] = player.stats.GetStat(2, scaled);// for
                    blockVals[dataIdx][statIdx + 3] = player.stats.GetStat(3, scaled);// mgt
                    blockVals[dataIdx][statIdx + 4] = player.stats.GetStat(4, scaled);// int
                    blockVals[dataIdx][statIdx + 5] = player.stats.GetStat(5, scaled);// lck
                    blockVals[dataIdx][statIdx + 6] = player.stats.GetStat(6, scaled);// chr
                    blockVals[dataIdx][statIdx + 7] = player.stats.GetStat(7, scaled);
                    blockVals[dataIdx][statIdx + 8] = player.stats.GetStat(8, scaled);
                    for (int i = statIdx; i < statIdx + 9; i++)
                        blockVals[dataIdx][i + dataLength] = -10;
                    // Row 19 has an empty label in mode 1, so it gets -1.
                    blockVals[dataIdx][statIdx + 9] = -1;
                    break;
            }

            // pMax
            for (int i = 0; i < dataLength * 2; i++)
                if (blockVals[dataIdx].Length > i + dataLength * 2)
                    blockVals[dataIdx][i + dataLength * 2] = blockVals[dataIdx][i] - blockVals[dataIdx][i + dataLength * 2];
        }

        /// <summary>
        /// Writes nine stats into rows 0 to 8 and -10 into indices 9 to 17, then clears the text at
        /// those same indices. The indices are fixed and do not depend on the array size, so the
        /// block needs at least 18 value entries and 18 text entries.
        /// </summary>
        public void UpdatePlayerAbilityScores(int dataIdx)
        {
            // Stats always start at row 0 here, unlike the stats-mode layout of
            // UpdatePlayerValues, which starts them at row 10.
            int statIdx = 0;
            int length = 9;
            for (int i = 0; i < length; i++)
                this.blockText[dataIdx][statIdx + length + i] = null;
            this.blockVals[dataIdx][statIdx] = player.stats.GetStat(0, false);// str
            this.blockVals[dataIdx][statIdx + 1] = player.stats.GetStat(1, false);// dex
            this.blockVals[dataIdx][statIdx + 2] = player.stats.GetStat(2, false);// for
            this.blockVals[dataIdx][statIdx + 3] = player.stats.GetStat(3, false);// mgt
            this.blockVals[dataIdx][statIdx + 4] = player.stats.GetStat(4, false);// int
            this.blockVals[dataIdx][statIdx + 5] = player.stats.GetStat(5, false);// lck
            this.blockVals[dataIdx][statIdx + 6] = player.stats.GetStat(6, false);// chr
            this.blockVals[dataIdx][statIdx + 7] = player.stats.GetStat(7, false);
            this.blockVals[dataIdx][statIdx + 8] = player.stats.GetStat(8, false);
            for (int i = statIdx; i < statIdx + length; i++)
                this.blockVals[dataIdx][i + length] = -10;
        }

        /// <summary>
        /// Builds a 6-row block of text-only player details: the name, the time played, a
        /// separator, a mission heading, the total named-mage kills, and the kills for the current
        /// area. Every value is rebuilt on each call, with no comparison against the previous
        /// values.
        /// </summary>
        public void SetPlayerAux(int dataIdx)
        {
            int arrayLength = 6;
            if (this.blockText == null)
                this.blockText = new List<System.Text.StringBuilder[]>();
            if (this.blockVals == null)
                this.blockVals = new List<float[]>();

            // fill in data structure if null
            while (this.blockText.Count < dataIdx + 1)
                this.blockText.Add(new System.Text.StringBuilder[0]);
            while (this.blockVals.Count < dataIdx + 1)
                this.blockVals.Add(new float[0]);

            this.blockText[dataIdx] = new System.Text.StringBuilder[arrayLength * 2];
            // Setting all 12 current and maximum slots to -1 marks every row as having no number;
            // the values come from the text half instead.
            this.blockVals[dataIdx] = new float[arrayLength * 4];
            for (int i = 0; i < arrayLength * 2; i++)
                this.blockVals[dataIdx][i] = -1;

            // Each label at row r is paired with a value string at r + 6.
            this.blockText[dataIdx][0] = new System.Text.StringBuilder(Chronicler.dialog.LocStrings.GetLocStr(829) + ":");
            this.blockText[dataIdx][0 + arrayLength] = new System.Text.StringBuilder(player.name);
            this.blockText[dataIdx][1] = new System.Text.StringBuilder(Chronicler.dialog.LocStrings.GetLocStr(1067) + ":");
            this.blockText[dataIdx][1 + arrayLength] = new System.Text.StringBuilder(player.stats.GetTimePlayedStr());
            this.blockText[dataIdx][2] = new System.Text.StringBuilder("-");
            this.blockText[dataIdx][3] = new System.Text.StringBuilder(Chronicler.dialog.LocStrings.GetLocStr(816) + ": ");
            // Area 0 gets a blank row 5 and no value string; any other area shows its name
            // together with the kill count for that area.
            if (GameSessionMgr.gameSession.currentArea != 0)
            {
                this.blockText[dataIdx][5] = new System.Text.StringBuilder(" ˯" + Chronicler.missions.MissionAreas.GetAreaName(GameSessionMgr.gameSession.currentArea) + ":˰");
                this.blockText[dataIdx][5 + arrayLength] = new System.Text.StringBuilder(player.missions.namedMageKills.ToString());
            }
            else
                this.blockText[dataIdx][5] = new System.Text.StringBuilder("    ");
            // Row 4 is written after row 5, but the two rows are independent, so their order does
            // not matter.
            this.blockText[dataIdx][4] = new System.Text.StringBuilder(" " + Chronicler.dialog.LocStrings.GetLocStr(862) + ":˵");
            this.blockText[dataIdx][4 + arrayLength] = new System.Text.StringBuilder(player.missions.namedMageTotalKills.ToString());
        }

        /// <summary>
        /// Builds a block of stat labels and then fills in their values through the two-argument
        /// UpdatePlayerAbilityScores. fullMode gives 12 rows (nine stats, a separator, a level row
        /// and a further row); without it the block has only the 9 stat rows.
        /// </summary>
        public void SetPlayerAbilityScores(int dataIdx, bool fullMode = true)
        {
            // Only the number 12 is taken from this constant.
            int arrayLength = LevelBase.TIP_TYPE_CRAFT_SCROLL_CLOSE;
            if (!fullMode)
                arrayLength = 9;
            if (this.blockText == null)
                this.blockText = new List<System.Text.StringBuilder[]>();
            if (this.blockVals == null)
                this.blockVals = new List<float[]>();

            // fill in data structure if null
            while (this.blockText.Count < dataIdx + 1)
                this.blockText.Add(new System.Text.StringBuilder[0]);
            while (this.blockVals.Count < dataIdx + 1)
                this.blockVals.Add(new float[0]);

            this.blockText[dataIdx] = new System.Text.StringBuilder[arrayLength * 2];
            this.blockVals[dataIdx] = new float[arrayLength * 4];

            this.blockText[dataIdx][0] = new System.Text.StringBuilder(DialogMgr.GetLocStr(1063) + ":");
            this.blockText[dataIdx][1] = new System.Text.StringBuilder(DialogMgr.GetLocStr(612) + ":");
            this.blockText[dataIdx][2] = new System.Text.StringBuilder(DialogMgr.GetLocStr(1110) + ":");
            this.blockText[dataIdx][3] = new System.Text.StringBuilder(DialogMgr.GetLocStr(1117) + ":");
            this.blockText[dataIdx][4] = new System.Text.StringBuilder(DialogMgr.GetLocStr(624) + ":");
            this.blockText[dataIdx][5] = new System.Text.StringBuilder(DialogMgr.GetLocStr(350) + ":");
            this.blockText[dataIdx][6] = new System.Text.StringBuilder(DialogMgr.GetLocStr(568) + ":");
            this.blockText[dataIdx][7] = new System.Text.StringBuilder(DialogMgr.GetLocStr(919) + ":");
            this.blockText[dataIdx][8] = new System.Text.StringBuilder(DialogMgr.GetLocStr(815) + ":");
            // The extra rows are added only in the 12-row layout; the 9-row layout ends after the
            // last stat.
            if (arrayLength >= LevelBase.TIP_TYPE_CRAFT_SCROLL_CLOSE)
            {
                this.blockText[dataIdx][9] = new System.Text.StringBuilder("-");
                this.blockText[dataIdx][10] = new System.Text.StringBuilder(DialogMgr.GetLocStr(808) + ":");
                this.blockText[dataIdx][11] = new System.Text.StringBuilder(DialogMgr.GetLocStr(833) + ":");
            }

            // The overload with the bool argument works out the layout from the array length, so
            // it works only on a block built by this method.
            UpdatePlayerAbilityScores(dataIdx, fullMode);
        }

        /// <summary>
        /// Writes each stat as a value string; the current numbers are carried in the text, and
        /// every numeric slot is set to -1.
        /// </summary>
        public void UpdatePlayerAbilityScores(int dataIdx, bool fullMode)
        {
            // Row count taken from the text array: 12 in full mode, 9 otherwise. The stat count
            // must not exceed it, or the writes run into the level rows or past the end of the
            // array.
            int arrayLength = this.blockText[dataIdx].Length / 2;
            for (int i = 0; i < arrayLength * 2; i++)
                if (this.blockText[dataIdx].Length > i)
                    this.blockVals[dataIdx][i] = -1;

            // The scaled value is appended only when it differs. Example: stat 12 with scaled 10
            // gives "12ˬ (10)˭", stat 8 with scaled 10 gives "8˪ (10)˫", and equal values give
            // just "12".
            for (int i = 0; i < player.stats.stat.Length; i++)
                this.blockText[dataIdx][arrayLength + i] = new System.Text.StringBuilder(player.stats.stat[i].ToString() + (player.stats.stat[i] > player.stats.scaledStat[i] ? "ˬ (" + player.stats.scaledStat[i] + ")˭" : player.stats.stat[i] < player.stats.scaledStat[i] ? "˪ (" + player.stats.scaledStat[i] + ")˫" : ""));
            // Level goes in row 10 and the experience figure in row 11, using only the numbers 10
            // and 11 from these constants.
            if (arrayLength >= LevelBase.TIP_TYPE_CRAFT_SCROLL_CLOSE)
            {
                this.blockText[dataIdx][arrayLength + LevelBase.TIP_TYPE_SCROLL_CAT_CLOSE] = new System.Text.StringBuilder(player.stats.level.ToString() + (player.stats.level > player.stats.scaledLevel ? "ˬ (" + player.stats.scaledLevel + ")˭" : player.stats.level < player.stats.scaledLevel ? "˪ (" + player.stats.scaledLevel + ")˫" : ""));
                // Indexes xpToLevel by the current level, so the level must be within that table's
                // range.
                this.blockText[dataIdx][arrayLength + LevelBase.TIP_TYPE_EQUIP_CLOSE] = new System.Text.StringBuilder(PlayerStats.xpToLevel[player.stats.level].ToString());
            }
        }

        /// <summary>
        /// Moves focus to uiComponent by matching its name against the selectable components and
        /// returns its position in selComponentIdx, or -1 when it is not found. Names are compared
        /// rather than objects, so the first component with a duplicate name wins.
        /// </summary>
        public int SetActiveComponent(UIComponent uiComponent)
        {
            // While a dropdown row is selected, only components whose type equals 21 can take
            // focus.
            if (selDropDown > -1 && uiComponent.type != LevelBase.TIP_TYPE_REFUND_ZOOM_CLOSE)
                return -1;
            // With no selectable components, it returns 0 without changing selComponent, which
            // callers treat as success.
            if (selComponentIdx.Count == 0)
                return 0;
            for (int i = 0; i < this.selComponentIdx.Count; i++)
            {
                // The lookup goes through the component's own screen, so uiComponent.screen must
                // be set, which Init does.
                if (uiComponent.screen.uiComponent[this.selComponentIdx[i]].name == uiComponent.name)
                {
                    this.selComponent = i;
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Handles the mouse for one rectangle. When the pointer is strictly inside the rectangle
        /// and has moved or clicked this frame, it focuses the component and, when setSelX, setSelY
        /// or setSelDropdown are given (values above -1), it also moves the cursor to them. Clicks
        /// are queued only when focus was applied. The select sound plays once for each coordinate
        /// that changes, so it can play more than once in a single call.
        /// </summary>
        public void CheckMouseHover(UIComponent uiComponent, Common.Vector2 topLeft, float width, float height, int setSelX, int setSelY, int setSelDropdown)
        {
            bool click;
            bool rightClick;
            bool middleClick;
            bool mute;
            bool scrollDown;
            bool scrollUp;
            bool doubleClick;
            // Reads all mouse inputs once, so every decision below is based on the same frame's
            // state.
            ProjectMage.config.MouseMgr.GetInput(player, out click, out rightClick, out middleClick, out mute, out doubleClick, out scrollUp, out scrollDown);
            // Bounds are exclusive on every edge, so a pointer exactly on the border counts as
            // outside.
            if (ProjectMage.config.MouseMgr.isActive && !frozen && (ProjectMage.config.MouseMgr.moveFrame > 0 || click || rightClick || middleClick)
                && ProjectMage.config.MouseMgr.mLoc.X > topLeft.X && ProjectMage.config.MouseMgr.mLoc.X < topLeft.X + width
                && ProjectMage.config.MouseMgr.mLoc.Y > topLeft.Y && ProjectMage.config.MouseMgr.mLoc.Y < topLeft.Y + height)
            {
                // changes focus w/ mouse movement
                bool changeFrame = false;
                // All three set* arguments at -1 means the whole component is the target. In that
                // case changeFrame is set even when the component already had focus, so clicks
                // still queue.
                if (setSelX == -1 && setSelY == -1 && setSelDropdown == -1)
                {
                    int pSelComponent = selComponent;
                    if (this.SetActiveComponent(uiComponent) > -1)
                    {
                        if (selComponent != pSelComponent)
                            PlaySelect();
                        changeFrame = true;
                    }
                }
                else if (SetActiveComponent(uiComponent) > -1)
                {
                    // The else-if above calls SetActiveComponent as a side effect, so focus can
                    // move to this component silently; the sound plays only for a changed dropdown
                    // row, column or row.
                    if (setSelDropdown > -1)
                    {
                        if (selDropDown != setSelDropdown)
                        {
                            selDropDown = setSelDropdown;
                            PlaySelect();
                            mouseHoverChange = true;
                        }
                        changeFrame = true;
                    }
                    if (setSelX > -1)
                    {
                        if (selX != setSelX)
                        {
                            selX = setSelX;
                            PlaySelect();
                            mouseHoverChange = true;
                        }
                        changeFrame = true;
                    }
                    if (setSelY > -1)
                    {
                        if (selY != setSelY)
                        {
                            selY = setSelY;
                            PlaySelect();
                            mouseHoverChange = true;
                        }
                        changeFrame = true;
                    }
                }

                // mouse click
                if (changeFrame)
                {
                    // mouseInRect on the player's menu is only set to true here, never cleared.
                    player.menu.mouseInRect = true;
                    if (click)
                        queueClick = true;
                    if (rightClick)
                        queueRightClick = true;
                }
            }
            // Wheel input is queued outside the rectangle test, so any hovered or unhovered call
            // forwards it.
            if (scrollUp)
                queueScrollUp = true;
            else if (scrollDown)
                queueScrollDown = true;
        }

        /// <summary>
        /// Returns false on any index out of range instead of throwing, so it is safe before
        /// Activate has run or after the screen has changed size.
        /// </summary>
        public bool IsActiveComponent(UIComponent uiComponent)
        {
            if (selComponent < 0 || selComponent >= selComponentIdx.Count)
                return false;
            if (selComponentIdx[selComponent] < 0 || selComponentIdx[selComponent] >= uiComponent.screen.uiComponent.Count)
                return false;
            return uiComponent.screen.uiComponent[selComponentIdx[selComponent]].name == uiComponent.name;
        }

        /// <summary>
        /// -1 means no dropdown row is selected; Init and Activate reset it, and SetActiveComponent
        /// uses it to decide whether focus may move.
        /// </summary>
        public int selDropDown = -1;

        /// <summary>
        /// Last infoViewMode that SetPlayerValues built labels for; -1 forces the first build.
        /// </summary>
        public int infoDraw = -1;

        /// <summary>
        /// Scrolls a text box with the scroll key: the offset starts at 0 on the first call for
        /// textDataIdx and moves from the second call onward. Example: keyScroll of 1 at a
        /// frameTime of 1/60 moves it by 2.5 units per frame.
        /// </summary>
        public void UpdateTextBoxScroll(float frameTime, int textBoxComponentIdx, int textDataIdx)
        {
            // The maximum is read before the dictionary exists, so the screen component must be
            // valid even on the first call.
            float maxScroll = screen.uiComponent[textBoxComponentIdx].GetMaxScroll();

            if (componentScroll == null)
                componentScroll = new Dictionary<int, float>();
            // Inserting the key at 0 is the whole of the first call; scrolling begins on the next
            // one.
            if (!componentScroll.ContainsKey(textDataIdx))
                componentScroll.Add(textDataIdx, 0);
            else
            {
                // custom key scroll amt
                componentScroll[textDataIdx] += player.keys.keyScroll * frameTime * 150;

                // Clamps to the range 0 to maxScroll, so a negative maxScroll leaves the offset at
                // maxScroll.
                if (componentScroll[textDataIdx] < 0)
                    componentScroll[textDataIdx] = 0;
                if (componentScroll[textDataIdx] > maxScroll)
                    componentScroll[textDataIdx] = maxScroll;
            }
        }

        /// <summary>
        /// Eases dropdownScroll so the selected dropdown row stays within a window running from
        /// 0.65 to 6.35 row-heights below the current offset. The correction is proportional to the
        /// gap and scaled by frameTime times 10, so larger gaps close faster.
        /// </summary>
        public void UpdateDropdownScroll(float frameTime, int dropComponentIdx, int textDataIdx)
        {
            float maxScroll = screen.uiComponent[dropComponentIdx].GetMaxScroll();
            // A dropdown that fits without scrolling resets the offset to 0.
            if (maxScroll > 0)
            {
                // Float data slot 3 serves as the height of one dropdown row.
                float highlightYMax = screen.uiComponent[dropComponentIdx].GetFloatData(3);
                // With selDropDown at -1 this location is negative, which pulls the offset toward
                // 0.
                float scrollLocation = this.selDropDown * highlightYMax;

                // bottom scroll range is 0.65 - 6.35 (in terms of rows)
                float bottomMargin = highlightYMax * 0.65f;
                // Example: row height 20, offset 100 and selected row 2: location 40 is below 100
                // + 13, so the offset moves by frameTime × (40 - 113) × 10, about -12.2 at 60
                // frames per second.
                if (scrollLocation < dropdownScroll + bottomMargin)
                    dropdownScroll += frameTime * (scrollLocation - (dropdownScroll + bottomMargin)) * 10;
                // Example: row height 20, offset 0 and selected row 10: location 200 is beyond
                // 127, so the offset grows by frameTime × 73 × 10, about 12.2 at 60 frames per
                // second.
                float topMargin = highlightYMax * 6.35f;
                // top scroll range
                if (scrollLocation > dropdownScroll + topMargin)
                    dropdownScroll += frameTime * (scrollLocation - (dropdownScroll + topMargin)) * 10;

                // Clamping after both adjustments keeps an overshoot from either correction inside
                // the valid range.
                if (dropdownScroll < 0)
                    dropdownScroll = 0;
                if (dropdownScroll > maxScroll)
                    dropdownScroll = maxScroll;
            }
            else
                dropdownScroll = 0;
        }

        /// <summary>
        /// Eases an inventory list's scroll so the selected row stays visible, and pulls it back
        /// when the end of the list rises above the bottom of the view. Unlike the other list
        /// helpers it does not create componentScroll, so that dictionary must already exist.
        /// </summary>
        public void UpdateItemListScroll(float frameTime, int itemListComponentIdx, int inventoryDataIdx)
        {
            // The first call only registers the key at 0; the scroll starts following the
            // selection on the next call.
            if (!componentScroll.ContainsKey(inventoryDataIdx))
                componentScroll.Add(inventoryDataIdx, 0);
            else
            {
                // Scrolling happens only while this list has focus; selComponent must index a
                // valid entry of selComponentIdx.
                int curComponentIdx = this.selComponentIdx[this.selComponent];
                if (curComponentIdx == itemListComponentIdx)
                {
                    UIComponent uiComponent = this.screen.uiComponent[itemListComponentIdx];
                    float maxScroll = uiComponent.GetMaxScroll();

                    // Int data 3 gives the number of visible rows, and float data 5 gives the row
                    // height.
                    int invRow = uiComponent.GetIntData(2);
                    int drawRows = uiComponent.GetIntData(3);
                    float rowHeight = uiComponent.GetFloatData(5);
                    // Row top minus offset is negative when the selected row starts above the
                    // view; the double negation adds that negative gap times 20 × frameTime, so
                    // the offset moves up by a share of the gap.
                    if ((this.selY * rowHeight) - componentScroll[inventoryDataIdx] < 0)
                    {
                        // prevent scrolling above top row
                        componentScroll[inventoryDataIdx] -= ((this.selY * rowHeight) - componentScroll[inventoryDataIdx]) * 20 * -1 * frameTime;
                        if (componentScroll[inventoryDataIdx] < 0)
                            componentScroll[inventoryDataIdx] = 0;
                    }
                    else
                    {
                        // pull back when the end of the list is above the bottom of the view
                        float bottomGap = (uiComponent.GetSelYMax() * rowHeight) - componentScroll[inventoryDataIdx] - (drawRows * rowHeight);
                        if (bottomGap < 0)
                        {
                            // Example: the list ends 30 units above the view's bottom, so
                            // bottomGap is -30 and at 60 frames per second the offset drops by 10
                            // this frame.
                            componentScroll[inventoryDataIdx] += bottomGap * 20 * frameTime;
                            if (componentScroll[inventoryDataIdx] < 0)
                                componentScroll[inventoryDataIdx] = 0;
                        }
                    }
                    // Example: row height 30, 5 visible rows, selY 6 and offset 0 give a gap of (6
                    // + 1 - 5) × 30 = 60, so at 60 frames per second the offset grows by 20 this
                    // frame.
                    if (((selY + 1 - drawRows) * rowHeight) - componentScroll[inventoryDataIdx] > 0)
                    {
                        // prevent scrolling below bottom row
                        componentScroll[inventoryDataIdx] += (((selY + 1 - drawRows) * rowHeight) - componentScroll[inventoryDataIdx]) * 20 * frameTime;
                        if (componentScroll[inventoryDataIdx] > maxScroll)
                            componentScroll[inventoryDataIdx] = maxScroll;
                    }
                }
            }
        }

        /// <summary>
        /// Same visibility rule as the other list helpers, but the offset moves at a constant 2000
        /// units per second rather than in proportion to the gap, and the mission list reads its
        /// row count and row height from int slot 4 and float slot 6.
        /// </summary>
        public void UpdateMissionScroll(float frameTime, int upgradeListComponentIdx, int upgradeDataIdx)
        {
            if (componentScroll == null)
                componentScroll = new Dictionary<int, float>();
            if (!componentScroll.ContainsKey(upgradeDataIdx))
                componentScroll.Add(upgradeDataIdx, 0);
            else
            {
                int curComponentIdx = this.selComponentIdx[this.selComponent];
                if (curComponentIdx == upgradeListComponentIdx)
                {
                    UIComponent uiComponent = this.screen.uiComponent[upgradeListComponentIdx];
                    float maxScroll = uiComponent.GetMaxScroll();
                    // These slots are one higher than in the upgrade and crafting helpers, so the
                    // component's data must follow this layout.
                    int drawRows = uiComponent.GetIntData(4);
                    float rowHeight = uiComponent.GetFloatData(6);
                    // Each frame moves the offset by a fixed step of frameTime × 2000, about 33
                    // units at 60 frames per second, until the row is back in view.
                    if ((selY * rowHeight) - componentScroll[upgradeDataIdx] < 0)
                    {
                        // prevent scrolling above top row
                        componentScroll[upgradeDataIdx] -= frameTime * 2000 * 1;
                        if (componentScroll[upgradeDataIdx] < 0)
                            componentScroll[upgradeDataIdx] = 0;
                    }
                    // Both checks can run in the same frame when the view is shorter than one row;
                    // the clamps keep the result within 0 to maxScroll.
                    if (((selY + 1 - drawRows) * rowHeight) - componentScroll[upgradeDataIdx] > 0)
                    {
                        // prevent scrolling below bottom row
                        componentScroll[upgradeDataIdx] += frameTime * 2000 * 1;
                        if (componentScroll[upgradeDataIdx] > maxScroll)
                            componentScroll[upgradeDataIdx] = maxScroll;
                    }
                }
            }
        }

        /// <summary>
        /// Same as UpdateMissionScroll except that the row count and row height come from int slot
        /// 3 and float slot 5.
        /// </summary>
        public void UpdateUpgradeListScroll(float frameTime, int upgradeListComponentIdx, int upgradeDataIdx)
        {
            if (componentScroll == null)
                componentScroll = new Dictionary<int, float>();
            if (!componentScroll.ContainsKey(upgradeDataIdx))
                componentScroll.Add(upgradeDataIdx, 0);
            else
            {
                int curComponentIdx = this.selComponentIdx[this.selComponent];
                if (curComponentIdx == upgradeListComponentIdx)
                {
                    UIComponent uiComponent = this.screen.uiComponent[upgradeListComponentIdx];
                    float maxScroll = uiComponent.GetMaxScroll();
                    // Slot 2 is read but not used in the scroll math.
                    int upgradeRow = uiComponent.GetIntData(2);
                    int drawRows = uiComponent.GetIntData(3);
                    float rowHeight = uiComponent.GetFloatData(5);
                    if ((selY * rowHeight) - componentScroll[upgradeDataIdx] < 0)
                    {
                        // prevent scrolling above top row
                        componentScroll[upgradeDataIdx] -= frameTime * 2000 * 1;
                        if (componentScroll[upgradeDataIdx] < 0)
                            componentScroll[upgradeDataIdx] = 0;
                    }
                    if (((selY + 1 - drawRows) * rowHeight) - componentScroll[upgradeDataIdx] > 0)
                    {
                        // prevent scrolling below bottom row
                        componentScroll[upgradeDataIdx] += frameTime * 2000 * 1;
                        if (componentScroll[upgradeDataIdx] > maxScroll)
                            componentScroll[upgradeDataIdx] = maxScroll;
                    }
                }
            }
        }

        /// <summary>
        /// Crafting-list version of the eased scroll: both corrections are proportional to the gap,
        /// times 20 × frameTime, as in UpdateItemListScroll but without the bottom pull-back. It
        /// creates componentScroll when it is missing.
        /// </summary>
        public void UpdateCraftingListScroll(float frameTime, int craftingListComponentIdx, int craftingDataIdx)
        {
            if (componentScroll == null)
                componentScroll = new Dictionary<int, float>();
            if (!componentScroll.ContainsKey(craftingDataIdx))
                componentScroll.Add(craftingDataIdx, 0);
            else
            {
                int curComponentIdx = this.selComponentIdx[this.selComponent];
                if (curComponentIdx == craftingListComponentIdx)
                {
                    UIComponent uiComponent = this.screen.uiComponent[craftingListComponentIdx];
                    float maxScroll = uiComponent.GetMaxScroll();
                    int craftRow = uiComponent.GetIntData(2);
                    int drawRows = uiComponent.GetIntData(3);
                    float rowHeight = uiComponent.GetFloatData(5);
                    // Adding the negative gap times 20 × frameTime moves the offset up toward the
                    // selected row's top.
                    if ((selY * rowHeight) - componentScroll[craftingDataIdx] < 0)
                    {
                        // prevent scrolling above top row
                        componentScroll[craftingDataIdx] -= ((selY * rowHeight) - componentScroll[craftingDataIdx]) * 20 * -1 * frameTime;
                        if (componentScroll[craftingDataIdx] < 0)
                            componentScroll[craftingDataIdx] = 0;
                    }
                    // Gap between the selected row's bottom and the view's bottom; a positive gap
                    // moves the offset down by a share of it, capped at maxScroll.
                    if ((((selY + 1 - drawRows)) * rowHeight) - componentScroll[craftingDataIdx] > 0)
                    {
                        // prevent scrolling below bottom row
                        componentScroll[craftingDataIdx] += ((((selY + 1 - drawRows)) * rowHeight) - componentScroll[craftingDataIdx]) * 20 * frameTime;
                        if (componentScroll[craftingDataIdx] > maxScroll)
                            componentScroll[craftingDataIdx] = maxScroll;
                    }
                }
            }
        }

        /// <summary>
        /// Requires Init to have set screen. Rebuilds selComponentIdx from the components whose
        /// GetCanSel is true, in screen order, and focuses the first of them; it also makes sure
        /// text has at least one entry.
        /// </summary>
        public virtual void Activate()
        {
            active = true;
            frozen = false;
            cancelDraw = false;
            frozenFrame = 0;
            selX = 0;
            selY = 0;
            selDropDown = -1;
            selComponentIdx = new List<int>();
            // Selection indices refer to this list, so a change to which components are selectable
            // takes effect only on the next Activate.
            for (int i = 0; i < screen.uiComponent.Count; i++)
                if (screen.uiComponent[i].GetCanSel())
                    selComponentIdx.Add(i);
            selComponent = 0;
            // The text list is kept between activations; only an empty list gets a fresh entry.
            if (text == null)
                text = new List<System.Text.StringBuilder>();
            if (text.Count < 1)
                text.Add(new System.Text.StringBuilder());
        }

        /// <summary>
        /// Loads a copy of the named screen and links it back to this level and player, then resets
        /// the icon and the dropdown and mouse-click state. It does not rebuild selComponentIdx;
        /// Activate does that.
        /// </summary>
        public virtual void Init(string strScreen, Player player)
        {
            // Recording the language here lets Update detect a language change and call Init
            // again, which reloads the screen.
            pGameLanguage = Game1.language;
            this.player = player;
            // The catalog entry is passed to the UIScreen constructor; an unknown name yields an
            // empty UIScreen instead of null.
            screen = new UIScreen(GetScreenFromCatalog(strScreen));
            screen.level = this;
            screen.player = player;
            // Every component gets a back-reference to the screen, which SetActiveComponent and
            // IsActiveComponent use to look up names.
            foreach (UIComponent uiComponent in screen.uiComponent)
                uiComponent.screen = screen;

            // Only queueClick is reset among the queue flags; the right-click and wheel flags keep
            // their values.
            icon = -1;
            this.selDropDown = -1;

            this.mouseHoverChange = false;
            this.queueClick = false;
        }

        /// <summary>
        /// Linear search by exact name; the first match wins.
        /// </summary>
        private UIScreen GetScreenFromCatalog(string str)
        {
            for (int i = 0; i < UICatalog.uiScreen.Count; i++)
            {
                if (UICatalog.uiScreen[i].name == str)
                    return UICatalog.uiScreen[i];
            }
            // Falling back to a new empty screen keeps callers from getting null when the name is
            // missing.
            return new UIScreen();
        }

        /// <summary>
        /// Returns the screen index of the first component with this exact name, or -1 when there
        /// is none.
        /// </summary>
        public int GetComponentIdx(string str)
        {
            for (int i = 0; i < screen.uiComponent.Count; i++)
            {
                if (screen.uiComponent[i].name == str)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// The language check runs before navigation, so after a language switch the same frame
        /// uses the reloaded screen. The character and frameTime arguments are not used by this
        /// base version.
        /// </summary>
        public virtual void Update(Character character, float frameTime)
        {
            if (pGameLanguage != Game1.language)
                Init(screen.name, player);
            // The guard only checks the upper bound, and it also covers an empty selComponentIdx.
            if (this.selComponent < this.selComponentIdx.Count)
            {
                UIComponent uiComponent = screen.uiComponent[selComponentIdx[selComponent]];

                UpdateKeys(uiComponent);
            }
        }

        public virtual void Draw()
        {
        }

        /// <summary>
        /// Moves the cursor with the direction keys, wrapping at the focused component's bounds;
        /// several keys held in one frame are applied in the order right, left, down, up.
        /// </summary>
        private void UpdateKeys(UIComponent uiComponent)
        {
            if (player.keys.keyRight)
            {
                this.selX++;
                // Example: with GetSelXMax of 4, selX 3 plus right becomes 4 and wraps to 0; selX
                // 0 plus left wraps to 3.
                if (this.selX >= uiComponent.GetSelXMax())
                    this.selX = 0;
            }
            if (player.keys.keyLeft)
            {
                this.selX--;
                if (this.selX < 0)
                    this.selX = uiComponent.GetSelXMax() - 1;
            }
            if (player.keys.keyDown)
            {
                this.selY++;
                if (this.selY >= uiComponent.GetSelYMax())
                    this.selY = 0;
                // After a vertical move the column is reset to 0 when it is out of range, which
                // matters when GetSelXMax differs from row to row.
                if (this.selX >= uiComponent.GetSelXMax())
                    this.selX = 0;
            }
            if (player.keys.keyUp)
            {
                this.selY--;
                if (this.selY < 0)
                    this.selY = uiComponent.GetSelYMax() - 1;
                if (this.selX >= uiComponent.GetSelXMax())
                    this.selX = 0;
            }
        }

        // special text mode
        public int specialTextMode;

        /// <summary>
        /// Plain state with no logic in this class; Init and Activate leave these fields untouched.
        /// </summary>
        public int page;
        public int totalPages;
        public int lastItemSelX;
        public int lastItemSelY;
    }
}
