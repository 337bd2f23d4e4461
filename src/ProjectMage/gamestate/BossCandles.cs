/*
 * Keeps one value per boss name and copies it into the mp of matching ambient characters. A boss
 * gets a random value between 0.3 and 0.7 on first use, which is replaced by the win ratio once a
 * record exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using ProjectMage.character;
using Bestiary.monsters;

namespace ProjectMage.gamestate
{
    public class BossCandles
    {
        Rand Rand = new Rand();

        public Dictionary<string, float> candleVal;

        public BossCandles()
        {
            candleVal = new Dictionary<string, float>();
        }

        public float GetCandleVal(string boss)
        {
            if (boss == null)
            {
                return 0;
            }
            if (!candleVal.ContainsKey(boss))
            {
                this.candleVal.Add(boss, Rand.GetRandomFloat(.3f, .7f));
            }
            return this.candleVal[boss];
        }

        /// <summary>
        /// Stores wins / (wins + losses), e.g. 3 wins and 1 loss give 0.75; with no games recorded,
        /// the random seed or earlier value stays.
        /// </summary>
        public void SetCandleVal(string boss, int wins, int losses)
        {
            if (boss == null)
            {
                return;
            }
            if (!candleVal.ContainsKey(boss))
            {
                this.candleVal.Add(boss, Rand.GetRandomFloat(.3f, .7f));
            }

            if (wins + losses > 0)
            {
                this.candleVal[boss] = (float)wins / (float)(wins + losses);
            }
        }

        /// <summary>
        /// For each existing ambient character whose monster definition has type 6 and flag 10,
        /// sets mp to the value for its flag string, or 0 when flag is null.
        /// </summary>
        public void UpdateCharacterData()
        {
            for (int i = 0; i < CharMgr.ambientChar.Length; ++i)
            {
                Character character = CharMgr.ambientChar[i];
                if (character.exists)
                {
                    MonsterDef monsterDef = MonsterCatalog.monsterDef[character.monsterIdx];
                    if (monsterDef.type == 6 &&
                        monsterDef.flags.Contains(10))
                    {
                        if (character.flag != null)
                        {
                            character.mp = this.GetCandleVal(character.flag);
                        }
                        else
                        {
                            character.mp = 0;
                        }
                    }
                }
            }
        }
    }
}
