using Bestiary.monsters.types;

namespace Bestiary.monsters
{
	/// <summary>
	/// Def flags (MonsterDef.flags) under the names the prompt and arena code test them by. Each
	/// is the flag of the category the tested def belongs to.
	/// </summary>
	public static class MonsterFlags
	{
		// Monster: a boss whose long death ends the fight while it still plays.
		public const int Bitty = MonsterMonster.FLAG_LONGDEATH;

		// Checkpoint switches.
		public const int AUTOMATIC = MonsterSwitch.FLAG_CHECKPOINT;
		public const int FAST_TRAVEL = MonsterSwitch.FLAG_ARENA_CHECK_RETURN;
		public const int BLUEHEART_CHARGE = MonsterSwitch.FLAG_ARENA_CHECK;
		public const int HEAVY_ARMAMENTS = MonsterSwitch.FLAG_STONE_CIRCLE;

		// Clues (harvestables).
		public const int RUIN_CLUE = MonsterHarvest.FLAG_MAGECLUE;
		public const int UNIMPORTANT_CLUE = MonsterHarvest.FLAG_SIDECLUE;

		// NPCs, critters and zipline ends.
		public const int SHORT_ACTIVATION = MonsterNPC.FLAG_INTRO_GUARD;
		public const int UNSTABLE = MonsterCritter.FLAG_CANDELABRA;
		public const int INACTIVE = MonsterTravel.FLAG_START_POINT;
	}
}
