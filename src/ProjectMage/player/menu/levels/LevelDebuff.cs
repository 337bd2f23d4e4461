/*
 * Shows one debuff as a row with an icon and a bar that follows a single buff slot on the
 * character. Activate claims the lowest row not held by another active debuff level on screens 37
 * through 44. Update then copies that buff's bar value and color each frame, and deactivates the
 * level once the buff's duration is zero or below.
 */
using System.Collections.Generic;
using Common;
using LootHero.loot;
using ProjectMage.character;
using ProjectMage.player.menu.levels;
using Seltenix;

namespace ProjectMage.player.menu.levels {
    public class LevelDebuff : LevelBase {
        /// <summary>
        /// Row slot among the active debuff levels, reassigned on each Activate.
        /// </summary>
        public int rowIdx;
        public int buffIdx;

        public Vector4 color;
        public int imgIdx;

        public LevelDebuff(string strScreen, Player player, int buffIdx) {
            rowIdx = 0;

            this.buffIdx = buffIdx;

            Init(strScreen, player);

            imgIdx = GetComponentIdx("Icon");
        }

        public override void Activate() {
            int newRowIdx = 0;

            // The outer loop only caps the retries at eight passes. Each pass scans all eight
            // screens for another active debuff on newRowIdx and, on a hit, moves to the next row
            // and rescans. Example: others on rows 0 and 1 give 0→1, then 1→2, then a clean pass,
            // so rowIdx is 2. Every screen in this range is cast to LevelDebuff, so each must hold
            // one.
            for (int maxIdx = 37; maxIdx <= 44; maxIdx++) {
                bool foundRow = false;
                for (int i = 37; i <= 44; i++) {
                    LevelDebuff levelDebuff = (LevelDebuff)player.menu.GetLevelByScreen(i);

                    // Comparing buffIdx rather than the instance skips this level's own rowIdx
                    // left from an earlier activation.
                    if (levelDebuff.IsActive() && levelDebuff.buffIdx != buffIdx && levelDebuff.rowIdx == newRowIdx) {
                        foundRow = true;
                        newRowIdx++;
                        break;
                    }
                }
                if (!foundRow) {
                    break;
                }
            }

            rowIdx = newRowIdx;

            base.Activate();
        }

        public override void Update(Character character, float frameTime) {
            if (bars == null) {
                bars = new List<Bar>();
                bars.Add(new Bar());
            }
            if (imgIdx > -1) {
                // Only these buff indices set an icon frame; any other index leaves field 4 as it
                // was.
                switch(buffIdx) {
                    case 1:
                        screen.uiComponent[imgIdx].field[4].iData = 31;
                        break;
                    case 12:
                        screen.uiComponent[imgIdx].field[4].iData = 79;
                        break;
                    case 3:
                        screen.uiComponent[imgIdx].field[4].iData = 63;
                        break;
                    case 9:
                        screen.uiComponent[imgIdx].field[4].iData = 95;
                        break;
                    case 8:
                        screen.uiComponent[imgIdx].field[4].iData = 111;
                        break;
                    case 10:
                        screen.uiComponent[imgIdx].field[4].iData = 21;
                        break;
                    case 13:
                        screen.uiComponent[imgIdx].field[4].iData = 60;
                        break;
                    case 14:
                        screen.uiComponent[imgIdx].field[4].iData = 46;
                        break;
                }
            }
            float bar = character.buffs.buff[buffIdx].GetBar();

            color = character.buffs.buff[buffIdx].GetBarColor();

            // The buff's bar value is passed as both of the first two Bar values.
            bars[0] = new Bar(bar, bar, 1);

            if (character.buffs.buff[buffIdx].duration <= 0) {
                Deactivate();
            }
        }
    }
}
