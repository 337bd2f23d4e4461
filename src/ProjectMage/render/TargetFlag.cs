namespace ProjectMage.render
{
	/// <summary>
	/// Mission target flags for a target that flees and slides back to its lair, on the ground or
	/// in the air. MissionTargetFlags (0 to 35, TOTAL_FLAGS 36) holds no such flag, so no target
	/// read from missions.zms carries them: they sit past TOTAL_FLAGS.
	/// </summary>
	public static class TargetFlag
	{
		public const int srSpawnTerFleeSlideLair = Chronicler.missions.MissionTargetFlags.TOTAL_FLAGS;
		public const int srSpawnAirFleeSlideLair = Chronicler.missions.MissionTargetFlags.TOTAL_FLAGS + 1;
	}
}
