using System.Collections.Generic;

namespace ProjectMage.player.trophies
{
	/// <summary>
	/// Trophies earned by setting a flag: when a listed trophy's flag is set for a local player,
	/// the platform unlocks it under its flag key, with the list position as its id.
	/// </summary>
	public class TrophyMgr
	{
		public static List<Trophy> trophy = new List<Trophy>
		{
			new Trophy("$1ntr0", "Intro"),
			new Trophy("mdc_give_hp", "Medic"),
			new Trophy("elder_met", "Elder"),
			new Trophy("@misn_h_village_skelbling", "Skelbling Hunt"),
			new Trophy("@misn_s_wastes_skelbling", "Wastes Skelblings"),
			new Trophy("end_boss", "End Boss"),
			new Trophy("crft_frst_crft", "First Craft"),
			new Trophy("crft_max_upgrd", "Max Upgrade"),
			new Trophy("messiah", "Ending"),
		};

		public static void CheckFlag(string flag, Player p, bool unlock)
		{
			if (!unlock)
			{
				return;
			}
			for (int i = 0; i < trophy.Count; i++)
			{
				if (trophy[i].flag == flag)
				{
					PlatformMgr.Instance.UnlockTrophy(p, trophy[i].flag, i);
				}
			}
		}
	}
}
