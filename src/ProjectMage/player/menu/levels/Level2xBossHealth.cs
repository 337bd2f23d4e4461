/*
 * Keeps two animated health bars for the bosses of the active arena, refreshed on each Update
 * call. The first loop rebuilds every bar from its boss's current HP and maximum. The second loop
 * eases each bar's displayed value toward that HP, so damage drains and healing refills over time
 * instead of jumping.
 */
using System;
using System.Collections.Generic;
using ProjectMage.map;
using ProjectMage.character;
using ProjectMage.gamestate;
using ProjectMage.map.arena;
using Bestiary.monsters;

namespace ProjectMage.player.menu.levels
{
    public class Level2xBossHealth : LevelBase
    {
        private const int TOTAL_BARS = 2;

        public Level2xBossHealth(string strScreen, Player player)
        {
            Init(strScreen, player);
        }

        public override void Update(Character character, float frameTime)
        {
            // With no active arena the bars keep exactly what they held on the previous frame.
            if (GameSessionMgr.gameSession.mapMgr.arenas.active == -1)
                return;

            if (bars == null)
                bars = new List<Bar>();
            // Pads the list to two entries so bars[n] is valid for both indexes below.
            while (bars.Count < TOTAL_BARS)
            {
                bars.Add(new Bar());
            }

            float speed = 20;
            for (int n = 0; n < TOTAL_BARS; n++)
            {

                // An empty boss slot, or a character that does not exist or is not a boss, shows
                // an empty bar out of 100.
                float prog = 0, max = 100;
                if (GameSessionMgr.gameSession.mapMgr.arenas.active > -1 &&
                    GameSessionMgr.gameSession.mapMgr.arenas.arena.Count > GameSessionMgr.gameSession.mapMgr.arenas.active)
                {
                    MapArena arena = GameSessionMgr.gameSession.mapMgr.arenas.arena[GameSessionMgr.gameSession.mapMgr.arenas.active];

                    if (arena.boss != null && arena.boss.Count > 0)
                    {
                        int n2 = n;

                        if (n2 < arena.boss.Count)
                        {
                            Character c = CharMgr.character[arena.boss[n2]];
                            if (c.exists && c.boss)
                            {
                                prog = c.hp;
                                max = MonsterCatalog.monsterDef[c.monsterIdx].gameMonster.GetMaxHP(c);
                                // A boss whose mageIdx is above -1 uses half its max HP as the
                                // bar's full length.
                                if (c.mageIdx > -1)
                                    max /= 2;
                            }
                        }
                        else
                        {
                            prog = 0;
                        }
                    }

                }
                // Carries over last frame's displayed value, clamped to the new max so it never
                // starts above full.
                bars[n] = new Bar(prog, bars[n].pProg < max ? bars[n].pProg : max, max);
                // A rate of max/5 per second empties a full bar in five seconds; e.g. max 1000
                // gives 200 per second. After the loop, speed holds the second bar's value, and
                // both bars use it.
                speed = bars[n].max / 5; // calculate updates to match prog update speed of 5 seconds
            }

            for (int n = 0; n < TOTAL_BARS; n++)
            {
                float pProg = bars[n].pProg;
                if (pProg > bars[n].prog)
                {
                    pProg -= frameTime * speed;
                    if (pProg < bars[n].prog)
                        pProg = bars[n].prog;
                }

                if (pProg < bars[n].prog)
                {
                    // Refilling runs at twice the drain rate, e.g. 400 per second for max 1000,
                    // and stops exactly at real HP.
                    pProg += frameTime * speed * 2;
                    if (pProg > bars[n].prog)
                        pProg = bars[n].prog;
                }
                bars[n] = new Bar(bars[n].prog, pProg, bars[n].max);

            }
        }
    }
}
