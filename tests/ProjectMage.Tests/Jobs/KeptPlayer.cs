using System.Collections.Generic;
using System.Linq;
using ProjectMage.player;
using ProjectMage.player.menu;

namespace ProjectMage.Tests.Jobs
{
	/// <summary>
	/// What a camp test changes on the character the next test finds there (Camp.Enter keeps the
	/// character's things): its items and their counts, loadout, silver, flags and health, taken
	/// at the start and given back at the end; also its new-game level (an ending starts a new cycle).
	/// Without a player given, the first player as the test finds it.
	/// </summary>
	internal sealed class KeptPlayer
	{
		ProjectMage.player.Player p;
		List<PlayerItem> items;
		List<(int count, bool stockPiled)> counts;
		int[] equipped;
		long silver;
		List<string> flags;
		float hp;
		int ngLevel;

		public static KeptPlayer Take(ProjectMage.player.Player p)
		{
			GameRun.Game.GetType();
			p = p ?? GameRun.Do(() => PlayerMgr.player[0]);
			return GameRun.Do(() => new KeptPlayer
			{
				p = p,
				ngLevel = p.flags.ngLevel,
				items = p.equipment.invItem.ToList(),
				counts = p.equipment.invItem.Select(i => (i.count, i.stockPiled)).ToList(),
				equipped = (int[])p.equipment.equippedItem.Clone(),
				silver = p.stats.silver,
				flags = p.flags.flags.ToList(),
				hp = p.GetCharacter() != null ? p.GetCharacter().hp : 0,
			});
		}

		public void Give()
		{
			// an open item list draws its cells until it has faded out: the items go back after that
			List<LevelBase> closing = GameRun.Do(() =>
			{
				List<LevelBase> open = p.menu.screenIdx.Select((_, s) => p.menu.GetLevelByScreen(s)).Where(l => l.IsActive()).ToList();
				p.menu.CloseAllNonHud(false);
				return open.Where(l => !l.IsActive()).ToList();
			});
			GameRun.WaitFor(() => closing.All(l => l.alpha <= 0), 5);
			GameRun.Do(() =>
			{
				p.equipment.invItem.Clear();
				p.equipment.invItem.AddRange(items);
				for (int i = 0; i < items.Count; i++)
				{
					items[i].count = counts[i].count;
					items[i].stockPiled = counts[i].stockPiled;
				}
				equipped.CopyTo(p.equipment.equippedItem, 0);
				p.equipment.equipChanged = true;
				p.stats.silver = silver;
				p.flags.flags = flags.ToList();
				p.flags.ngLevel = ngLevel;
				p.missions.UpdateCompletedMissions();
				if (p.GetCharacter() != null && hp > 0) p.GetCharacter().hp = hp;
			});
		}
	}
}
