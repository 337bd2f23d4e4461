/*
 * Drives one boss health bar while an arena is active. Each update scans the active arena's boss
 * list, takes the current hp and max HP of a qualifying boss, and eases the bar's displayed
 * progress toward that hp. When more than one counted boss is alive, it deactivates itself and
 * activates the menu level on screen 77 instead.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectMage.gamestate;

using ProjectMage.character;
using Chronicler.dialog;
using Seltenix.UIFormat;

namespace ProjectMage.player.menu.levels
{
	public class LevelBossHealth : LevelBase
	{
		private const int BAR_HP = 0;

		private const int TOTAL_BARS = 1;

		public LevelBossHealth(String strScreen, Player player)
		{
			Init(strScreen, player);
		}

		public override void Update(Character character, float frameTime)
		{
			// With no active arena the bar is not touched at all, so it keeps whatever it last
			// showed.
			if (GameSessionMgr.gameSession.mapMgr.arenas.active == -1)
				return;

			if (bars == null)
				bars = new List<LevelBase.Bar>();
			while (bars.Count < TOTAL_BARS)
				bars.Add(new LevelBase.Bar());

			float drawSpeed = 20;

			float max = 100;
			float hp = 0;

			int numBossMonsters = 0;

			if (GameSessionMgr.gameSession.mapMgr.arenas.active > -1 && GameSessionMgr.gameSession.mapMgr.arenas.arena.Count > GameSessionMgr.gameSession.mapMgr.arenas.active)
			{
				ProjectMage.map.arena.MapArena mapArena = GameSessionMgr.gameSession.mapMgr.arenas.arena[GameSessionMgr.gameSession.mapMgr.arenas.active];
				if (mapArena.boss != null && mapArena.boss.Count > 0)
				{
					for (int i = 0; i < mapArena.boss.Count; i++)
					{
						Character boss = CharMgr.character[mapArena.boss[i]];
						Bestiary.monsters.MonsterDef monsterDef = Bestiary.monsters.MonsterCatalog.monsterDef[boss.monsterIdx];
						// Only existing, boss-flagged characters with a negative maskIdx feed the
						// bar; when several qualify, the last one in the list sets hp and max.
						if (boss.exists && boss.boss && monsterDef.gameMonster.maskIdx < 0)
						{
							hp = boss.hp;
							max = Bestiary.monsters.MonsterCatalog.monsterDef[boss.monsterIdx].gameMonster.GetMaxHP(boss);
							// A boss with a mageIdx gets half its reported max, e.g. 800 becomes
							// 400.
							if (boss.mageIdx > -1)
								max = max / 2;
							// Symbiote, tree heart and tree ghost bosses still fill the bar but
							// are not counted toward the switch to the other screen.
							if (!monsterDef.gameMonster.symbioteBoss && !monsterDef.gameMonster.treeHeart && !monsterDef.gameMonster.treeGhost && monsterDef.gameMonster.maskIdx <= -1)
							{
								numBossMonsters++;
							}
						}
					}
				}
			}

			// The target becomes the hp, and the displayed progress is clamped to the new max so a
			// smaller max never leaves the bar overfilled.
			bars[0] = new LevelBase.Bar(hp, bars[0].pProg < max ? bars[0].pProg : max, max);
			// Speed is a fifth of the full bar per unit of frameTime, so with max 100 the bar
			// moves 20 units per unit.
			drawSpeed = bars[0].max / 5;

			for (int i = 0; i < TOTAL_BARS; i++)
			{
				float newProg = bars[i].pProg;

				// The bar drains at drawSpeed and refills at twice that, each time clamped to the
				// target so it never overshoots; e.g. pProg 80, target 50, speed 20, frameTime 0.5
				// gives 70.
				if (newProg > bars[i].prog)
				{
					newProg -= (frameTime * drawSpeed);
					if (newProg < bars[i].prog)
						newProg = bars[i].prog;
				}
				if (newProg < bars[i].prog)
				{
					newProg += (frameTime * drawSpeed) * 2;
					if (newProg > bars[i].prog)
						newProg = bars[i].prog;
				}
				bars[i] = new LevelBase.Bar(bars[i].prog, newProg, bars[i].max);
			}

			if (numBossMonsters > 1 && IsActive())
			{
				Deactivate();
				player.menu.GetLevelByScreen(77).Activate();
			}
		}
	}
}
