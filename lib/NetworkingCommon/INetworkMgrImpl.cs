using System.Collections.Generic;
using Common;

namespace NetworkingCommon
{
	/// <summary>
	/// The network service: sign-in, lobbies, packets between the players of a lobby, and the
	/// messages players leave on maps. Answers go to the INetworkMgrCallback it was made with.
	/// </summary>
	public interface INetworkMgrImpl
	{
		ILobby CurrentLobby { get; }
		LobbyState LobbyState { get; }
		/// <summary>
		/// The local player's id once logged in.
		/// </summary>
		string LocalPlayerId { get; }

		void Initialize();
		void SetChannelProperty(byte channel, ChannelProperty property);
		ChannelProperty GetChannelProperty(byte channel);
		void SetNetworkSimulation(NetworkSimulation simulation);

		/// <summary>
		/// Signs in with the platform's auth ticket; answers OnLoginComplete.
		/// </summary>
		void Login(string authTicket, bool createAccount, int? issuerId);
		void Logout(bool leaveLobby);
		/// <summary>
		/// Delivers what arrived since the last call; frameTime in seconds.
		/// </summary>
		void Update(float frameTime);
		void Suspend();
		void Resume();

		/// <summary>
		/// Answers OnLobbyJoinComplete with the new lobby, hosted by the local player.
		/// </summary>
		void CreateLobby(uint maxPlayers);
		/// <summary>
		/// Answers OnLobbyJoinComplete, then OnPlayerJoined for each player already there.
		/// </summary>
		void JoinLobby(string lobbyId, string hostId, string role, string hostDisplayName);
		/// <summary>
		/// Answers OnLobbyLeaveComplete on the next Update.
		/// </summary>
		void LeaveLobby();
		/// <summary>
		/// Lets the matched player into the hosted lobby (OnPlayerJoined when they arrive,
		/// OnPlayerJoinTimeout when they do not).
		/// </summary>
		void OnFindPlayerComplete(PlayerMatch match);
		/// <summary>
		/// Forgets the matched players that have not arrived yet.
		/// </summary>
		void ClearJoins();
		/// <summary>
		/// Forgets the matched players that have not arrived yet and turns away any who are
		/// arriving.
		/// </summary>
		void ClearPendingNetworkJoins();
		void SendPacket(INetworkPlayer player, byte[] buffer, int count, byte channel);

		void PostTemporaryMessage(int dictionaryHash, int map, int messageLength, short[] message, Vector2 position);
		void RequestTempraryMessages(int dictionaryHash, int map, int maxResults);
		/// <summary>
		/// False until the messages asked for with RequestTempraryMessages are there.
		/// </summary>
		bool GetTemporaryMessage(int dictionaryHash, int map, out List<TemporaryMessageEntry> messages);
	}
}
