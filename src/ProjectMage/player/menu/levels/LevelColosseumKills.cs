/*
 * Drives the colosseum HUD panel for one player. Each update fills the shared bars, text and
 * numbers lists with three things, all read from ColosseumMgr: a remaining-time bar, a
 * minutes:seconds clock and the player's kill count. The lists are created and padded lazily, so
 * the first Update works even if nothing built them beforehand. Each bar keeps its target in prog
 * and the value drawn so far in pProg, and pProg eases toward prog a little every frame.
 */
using System;
using System.Collections.Generic;
using System.Text;

using LootHero.loot;

using ProjectMage.character;
using ProjectMage.gamestate;
using ProjectMage.player.menu;
using ProjectMage.spell;

using Vec2 = Microsoft.Xna.Framework.Vector2;
using FMat = Seltenix.UIFormat;

namespace ProjectMage.player.menu.levels {

    public class LevelColosseumKills : LevelBase {
        const int NUM_KILLS  = 0;
        const int TOTAL_NUMS = NUM_KILLS + 1;

        const int TEXT_TIME = 0;
        const int TOTAL_TEXT = TEXT_TIME + 1;

        const int BAR_TIME = 0;
        const int TOTAL_BARS = BAR_TIME + 1;
        
        int kills;

        /// <summary>
        /// Starts at -1 so that the first Update always differs from the manager's time and builds
        /// the clock string.
        /// </summary>
        int pTimeRemainingInSeconds = -1;
        StringBuilder remainingTime = new StringBuilder();

        public LevelColosseumKills(string strScreen, Player player) {
            Init(strScreen, player);
        }


        public override void Update(Character character, float frameTime) {
            // Ensure data is created
            if (bars == null)
                bars = new List<Bar>();
            
            if (text == null)
                text = new List<StringBuilder>();

            if (numbers == null)
                numbers = new List<int>();

            while (numbers.Count < TOTAL_NUMS)
                numbers.Add(0);

            while (text.Count < TOTAL_TEXT)
                text.Add(new StringBuilder());
            
            while (bars.Count < TOTAL_BARS) {
                bars.Add(new Bar());
            }

            
            // Bars
            float barMaxVal = 20;
            // Percentage of the round left; for example, 30 of 60 seconds gives 50. It is capped
            // at 100 so a remaining time above TimeMax cannot overfill the bar.
            float desiredBarVal = 100f * ColosseumMgr.TimeRamining / ColosseumMgr.TimeMax;
            if(desiredBarVal > 100)
                desiredBarVal = 100;

            // Sets the new target but keeps the previously drawn value in pProg, so the loop below
            // animates from it instead of jumping.
            bars[BAR_TIME] = new Bar(desiredBarVal, bars[BAR_TIME].pProg, 100);

            for (int loop = 0; loop < TOTAL_BARS; ++loop) {
                // The step is a fifth of the bar's max per unit of frameTime. With max 100 the bar
                // falls by 20 and rises by 40 (doubled below) per unit, and each step is clamped
                // so it never overshoots prog.
                barMaxVal = bars[loop].max / 5;

                float prog = bars[loop].pProg;
                if(prog > bars[loop].prog) {
                    prog -= frameTime * barMaxVal;

                    if(prog < bars[loop].prog)
                        prog = bars[loop].prog;
                    
                }

                if (prog < bars[loop].prog) {
                    prog += frameTime * barMaxVal *2;

                    if (prog > bars[loop].prog)
                        prog = bars[loop].prog;

                }
                bars[loop] = new Bar(bars[loop].prog, prog, bars[loop].max);
            }

            // Text
            if(ColosseumMgr.TimeRamining != pTimeRemainingInSeconds) {
                pTimeRemainingInSeconds = ColosseumMgr.TimeRamining;

                // Rebuilt only when the whole-second value changes. For example, 125 seconds
                // formats as 2:05, with the seconds zero-padded to two digits.
                remainingTime = new StringBuilder(string.Format("{0:D}:{1:D2}", pTimeRemainingInSeconds / 60, pTimeRemainingInSeconds % 60));
            }
            
            // Numbers
            numbers[NUM_KILLS] = ColosseumMgr.PlayerKills[player.ID];            

            text[TEXT_TIME] = remainingTime;


        } // End Update function

    } // End of class
} // End of namespace
