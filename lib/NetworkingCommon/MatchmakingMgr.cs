using System.Collections.Generic;

namespace NetworkingCommon
{
	/// <summary>
	/// The matchmaking service: a ticket in a queue is matched with another player's ticket.
	/// Answers go to the INetworkMgrCallback the service was made with.
	/// </summary>
	public abstract class MatchmakingMgr
	{
		public const string QUEUE_COOP = "coop";
		public const string QUEUE_HUNT = "hunt";
		public const string QUEUE_ARENAPVP = "arenapvp";

		/// <summary>
		/// playerId null: use the id the network service's login gives.
		/// </summary>
		public abstract void Login(string playerId);
		public abstract void Update(float frameTime);

		/// <summary>
		/// Replaces the local player's ticket. A host offers lobbyId with the number of players
		/// wanted per role in roles; a player looking for a lobby gives lobbyId null and the role
		/// they want to fill. The host hears OnFindPlayerComplete, the other OnFindLobbyComplete;
		/// a ticket still open after timeout seconds ends in OnMatchTimeout (host) or a failed
		/// OnFindLobbyComplete.
		/// </summary>
		public abstract void FindMatch(string queueName, int timeout, List<string> platforms, string lobbyId, string accountName, Dictionary<string, int> roles, Dictionary<string, INetworkAttribute> attributes, int faction, string role, bool isInvader, List<ISessionCriteria> sessionCriteria, bool isEmptyHuntLobby, bool isEmptyChaosLobby);
		public abstract void CancelMatchTicket();
		public abstract void CancelAllMatchmakingTickets();
	}
}
