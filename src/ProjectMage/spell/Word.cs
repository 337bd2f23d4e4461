namespace ProjectMage.spell
{
	/// <summary>
	/// Rune words a message post refuses. The word list (LocStrings.STR_0RUNE_*, 0 to 328) holds
	/// neither, so they take the ids past its end and no written message carries them.
	/// </summary>
	public enum Word : short
	{
		GabilBilahSenGibilLeblahPlah = 329,
		KablooeyTurgleKzaankKollBleeple = 330,
	}
}
