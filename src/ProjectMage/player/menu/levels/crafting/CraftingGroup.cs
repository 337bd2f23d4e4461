using System.Collections.Generic;

namespace ProjectMage.player.menu.levels.crafting {
	/// <summary>
	/// The materials a group of recipes shares and the loot indexes of those recipes. The
	/// constructor starts both lists empty.
	/// </summary>
	public class CraftingGroup {
		public List<string> materials;
		public List<int> lootIdx;

		public CraftingGroup() {
			materials = new List<string>();
			lootIdx = new List<int>();
		}
	}
}
