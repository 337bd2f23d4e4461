using SimpleJSON;

namespace NetworkingCommon
{
	/// <summary>
	/// How the network, matchmaking and remote config services answer the game. Every call comes
	/// from the service's Update (or a call the game made), on the game's thread.
	/// </summary>
	public interface INetworkMgrCallback
	{
		void OnLoginComplete(NetworkResult result);
		void OnGetConfigComplete(NetworkResult result);

		void OnLobbyJoinComplete(ILobby lobby, NetworkResult result);
		void OnLobbyLeaveComplete(bool wasHost, NetworkResult result, LeaveLobbyReason reason);
		void OnPlayerJoined(INetworkPlayer networkPlayer);
		void OnPlayerLeft(INetworkPlayer networkPlayer);
		/// <summary>
		/// data holds dataSize bytes from buffLocation. Returns false when the packet was not
		/// taken.
		/// </summary>
		bool OnPacketReceived(uint dataSize, byte[] data, int buffLocation, INetworkPlayer sender, byte channel);

		/// <summary>
		/// The local player's ticket found a lobby to join.
		/// </summary>
		void OnFindLobbyComplete(LobbyMatch match, NetworkResult result);
		/// <summary>
		/// The local host's ticket found a player for the lobby.
		/// </summary>
		void OnFindPlayerComplete(PlayerMatch match, NetworkResult result);
		/// <summary>
		/// The local host's ticket ran out of time without a match.
		/// </summary>
		void OnMatchTimeout();
		/// <summary>
		/// A matched player did not join the lobby in time.
		/// </summary>
		void OnPlayerJoinTimeout(PlayerMatch match);
		void LogMatchmakingTicket(JSONObject data);
		void LogMatchmakingTicketStatus(string status, JSONObject attributes);
	}
}
