/*
 * Holds an override copy of the nine attributes and a level, plus an item being previewed or
 * switched. While active is true, PlayerStats' getters read stat and level from here instead of
 * the player's own values. Reset turns the override off and reloads the attributes from the plain
 * or scaled stats, but leaves level as it is.
 */
using Common;

using ProjectMage.character;
using ProjectMage.gamestate;
using ProjectMage.particles;
using ProjectMage.player;
using ProjectMage.texturesheet;

namespace ProjectMage.player
{
	public class PlayerUpgrades
	{
		Player player;
		public int[] stat;

		public PlayerItem switchItem;
		public int switchLootIdx;
		public int selLoadout;

		public int level;

		public bool active;

		public PlayerUpgrades(Player player)
		{
			this.player = player;
			stat = new int[9];
		}

		public void Reset(bool scaled=false)
		{
			active = false;
			for (int i=0; i<stat.Length; i++)
				stat[i]=scaled?player.stats.scaledStat[i]:player.stats.stat[i];

			switchItem = null;
			switchLootIdx = -1;
		}

		public void SetStat(int idx, int val)
		{
			stat[idx] = val;
		}

		public void SetUpgradeItem(PlayerItem item, int upgradeVal)
		{
			// Stores a new PlayerItem built from the given one, so the upgrade value is set on
			// that object and not on the caller's item.
			switchItem = new PlayerItem(item);
			switchItem.upgrade = upgradeVal;
		}

		public void SetLootIdx(int lootIdx)
		{
			switchLootIdx = lootIdx;
		}
	}
}
