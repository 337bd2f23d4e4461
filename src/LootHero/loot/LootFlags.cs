namespace LootHero.loot
{
	/// <summary>
	/// Loot flags that code outside one category tests by name.
	/// </summary>
	public static class LootFlags
	{
		/// <summary>
		/// Element flags, the single-element values PlayerEquipment.PopulateElemVals maps to
		/// fire, cold, poison, light and dark.
		/// </summary>
		public const int AFFIXED_FIRE = 0;
		public const int AFFIXED_COLD = 13;
		public const int AFFIXED_POISON = 3;
		public const int AFFIXED_LIGHTNING = 15;
		public const int AFFIXED_DARK = 20;

		/// <summary>
		/// Flag of an upgrade (type 7) that survives a new game.
		/// </summary>
		public const int PERMADEATH = 0;
	}
}
