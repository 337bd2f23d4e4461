using System.Collections.Generic;

namespace NetworkingCommon
{
	public interface ILobby
	{
		string LobbyId { get; }
		/// <summary>
		/// True when the local player hosts this lobby.
		/// </summary>
		bool IsHost { get; }
		/// <summary>
		/// The remote host, null when the local player is the host or the host has gone.
		/// </summary>
		INetworkPlayer HostPlayer { get; }
		/// <summary>
		/// The remote players in the lobby, not the local one.
		/// </summary>
		List<INetworkPlayer> Players { get; }
		/// <summary>
		/// When set (the default), a client leaves the lobby once the host has left it.
		/// </summary>
		bool ShouldLeaveIfHostLeaves { get; set; }

		/// <summary>
		/// The number of players in the lobby that joined in the given role.
		/// </summary>
		int GetFilledRoles(string role);
	}
}
