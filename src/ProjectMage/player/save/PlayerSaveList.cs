namespace ProjectMage.player.save
{
	/// <summary>
	/// A player's six character save slots. playerSaveSemaphore guards the slots, which the
	/// storage thread fills while the menus read them.
	/// </summary>
	public class PlayerSaveList
	{
		public const int TOTAL_SAVES = 6;

		public PlayerSave[] playerSave;
		public object playerSaveSemaphore = new object();

		/// <summary>
		/// The slot the current character saves to; -1 for none.
		/// </summary>
		public int activeDataIdx = -1;
		/// <summary>
		/// The slot last.dat names for this player's gamepad, once ReadLastChar has run; -1 for
		/// none.
		/// </summary>
		public int lastDataIdx = -1;

		public bool readComplete;
		public bool readRequested;
		public bool readSuccess;

		public PlayerSaveList(Player p)
		{
			playerSave = new PlayerSave[TOTAL_SAVES];
			for (int i = 0; i < playerSave.Length; i++)
			{
				playerSave[i] = new PlayerSave(i, p);
			}
		}

		/// <summary>
		/// The first slot without a character other than held (the slot another local player
		/// holds), or -1 when all are taken.
		/// </summary>
		public int GetFreeSaveIdx(int held = -1)
		{
			for (int i = 0; i < playerSave.Length; i++)
			{
				if (!playerSave[i].exists && i != held)
				{
					return i;
				}
			}
			return -1;
		}
	}
}
