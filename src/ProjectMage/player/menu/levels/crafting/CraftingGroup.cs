using System.Collections.Generic;

namespace ProjectMage.player.menu.levels.crafting {
	/// <summary>
	/// Both lists stay null until a caller assigns them. The constructor sets nothing.
	/// </summary>
	public class CraftingGroup {
		public List<string> materials;
		public List<int> lootIdx;

		public CraftingGroup() {
		}
	}
}
