namespace NetworkingCommon
{
	/// <summary>
	/// A player the matchmaker found for the local host's lobby.
	/// </summary>
	public class PlayerMatch
	{
		public string playerId;
		public string displayName;
		public int playerFaction;
		public string playerRole;
	}

	/// <summary>
	/// A lobby the matchmaker found for the local player to join.
	/// </summary>
	public class LobbyMatch
	{
		public string lobbyId;
		public string hostId;
		/// <summary>
		/// The host's name.
		/// </summary>
		public string displayName;
	}
}
