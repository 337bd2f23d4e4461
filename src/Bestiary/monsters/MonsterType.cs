using Bestiary.monsters.types;

namespace Bestiary.monsters
{
	/// <summary>
	/// MonsterCategory values under the names the mage code tests them by: a mage's summons are
	/// monsters naming it in their summoner field, its wretch form a critter naming it as boss form.
	/// </summary>
	public static class MonsterType
	{
		public const int summon = MonsterCategory.TYPE_MONSTER;
		public const int wretch = MonsterCategory.TYPE_CRITTER;
	}
}
