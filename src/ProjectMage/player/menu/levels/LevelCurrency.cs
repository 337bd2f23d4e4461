/*
 * Shows the player's silver and XP as counters plus an XP bar. Each update turns XP into a
 * percentage of the current level's threshold and eases the bar toward it. Each counter moves a
 * seventh of its remaining gap per call. The results go to numbers, with silver at index 0 and XP
 * at index 1.
 */
using Seltenix.UIFormat;
using ProjectMage.character;
using System;
using System.Collections.Generic;

namespace ProjectMage.player.menu.levels
{
	public class LevelCurrency : LevelBase
	{
		private const int NUM_SILVER = 0;
		private const int NUM_XP = 1;
		private const int TOTAL_NUMS = 2;

		private const int BAR_XP = 0;
		private const int TOTAL_BARS = 1;

		private int drawSilver;
		private int drawXP;

		public LevelCurrency(String strScreen, Player player)
		{
			Init(strScreen, player);
		}

		public override void Update(Character character, float frameTime)
		{
			if (bars == null)
				bars = new List<LevelBase.Bar>();
			if (numbers == null)
				numbers = new List<int>();

			while (numbers.Count < TOTAL_NUMS)
				numbers.Add(0);
			while (bars.Count < TOTAL_BARS)
				bars.Add(new LevelBase.Bar());

			float drawSpeed = 20;

			long xp = player.stats.xp;
			long max = PlayerStats.xpToLevel[player.stats.level];
			// XP percentage toward the next level, e.g. 300 of 1200 gives 25, capped at 100 so
			// surplus XP shows a full bar.
			float goal = (float)((double)xp / (double)max) * (float)100;
			if (goal > 100)
				goal = 100;

			// The bar keeps a 0 to 100 scale; only the target changes, and the previous displayed
			// progress is carried over.
			bars[BAR_XP] = new LevelBase.Bar(goal, bars[BAR_XP].pProg, 100);

			for (int i = 0; i < TOTAL_BARS; i++)
			{
				// With max fixed at 100, the speed is 20 per unit of frameTime, and refilling runs
				// at double that.
				drawSpeed = bars[i].max / 5;
				float newProg = bars[i].pProg;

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

			// Each step is a seventh of the gap but at least 1, so the counter always lands
			// exactly on the value; e.g. from 0 toward 70 it goes 10, 18, 25, …
			if (drawXP < (int)player.stats.xp)
				drawXP += Math.Max(1, (((int)player.stats.xp - drawXP) / 7));

			if (drawXP > (int)player.stats.xp)
				drawXP -= Math.Max(1, ((drawXP - (int)player.stats.xp) / 7));

			if (drawSilver < (int)player.stats.silver)
				drawSilver += Math.Max(1, (((int)player.stats.silver - drawSilver) / 7));

			if (drawSilver > (int)player.stats.silver)
				drawSilver -= Math.Max(1, ((drawSilver - (int)player.stats.silver) / 7));

			numbers[0] = drawSilver;
			numbers[1] = drawXP;
		}
	}
}
