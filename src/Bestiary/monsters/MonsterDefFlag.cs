using Bestiary.monsters.types;

namespace Bestiary.monsters
{
	/// <summary>
	/// The MonsterMonster flags that sort a mage's summons into its minion lists.
	/// </summary>
	public static class MonsterDefFlag
	{
		public const int elite = MonsterMonster.FLAG_ELITE_MINION;
		public const int special = MonsterMonster.FLAG_SPECIAL_MINION;
	}
}
