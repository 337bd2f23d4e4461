namespace NetworkingCommon
{
	public enum NetworkResult
	{
		Success,
		Failure,
	}

	/// <summary>
	/// Whether a lobby shows up to players looking for one, or only to those given its passcode.
	/// </summary>
	public enum LobbyJoinability
	{
		Open,
		Invisible,
	}

	public enum LobbyState
	{
		None,
		/// <summary>
		/// Waiting for the host to let us in.
		/// </summary>
		Joining,
		Connected,
		Hosting,
	}

	public enum LeaveLobbyReason
	{
		/// <summary>
		/// LeaveLobby was called.
		/// </summary>
		Requested,
		/// <summary>
		/// The host left and the lobby's ShouldLeaveIfHostLeaves was set.
		/// </summary>
		HostLeft,
	}

	public enum ChannelProperty
	{
		ReliableInOrder,
		UnreliableInOrder,
	}

	/// <summary>
	/// Simulated network quality for testing, worst last (the values of TestMancer's
	/// GameSetNetworkSimulation).
	/// </summary>
	public enum NetworkSimulation
	{
		None,
		Great,
		Good,
		Poor,
		VeryPoor,
	}
}
