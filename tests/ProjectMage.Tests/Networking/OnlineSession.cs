using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using NetworkingCommon;
using NetworkingPlayFab;
using ProjectMage.Networking;
using ProjectMage.player;
using SimpleJSON;
using Steamworks;

namespace ProjectMage.Tests.Networking
{
	/// <summary>
	/// The game (NetworkMgr.Instance on its own stand-in) signed in and joined, over loopback, to the
	/// lobby of a second stand-in in this process that hosts it. Set up once; after that the host is
	/// never pumped again, and neither is the game's stand-in, so a lobby left by a test never comes
	/// back to NetworkMgr as OnLobbyLeaveComplete (which needs a loaded game).
	/// </summary>
	static class OnlineSession
	{
		public static NetworkMgrPlayFab host;
		public static INetworkPlayer hostPeer;

		/// <summary>
		/// In the host's lobby as a non-host player acting as faction; joins again (the join is not
		/// answered) if a test left it.
		/// </summary>
		public static void InLobbyAs(PlayerFactions faction)
		{
			if (host == null)
			{
				Start();
			}
			if (NetworkMgr.Instance.CurrentLobby == null)
			{
				NetworkMgr.Instance.JoinLobby(host.CurrentLobby.LobbyId, host.LocalPlayerId, faction, "Host");
			}
			NetworkMgr.Instance.ActingFaction = faction;
			NetworkMgr.Instance.LeavingLobby = false;
		}

		static void Start()
		{
			SteamAPI.SetLaunchedThroughStoreForTests(true);
			PlatformMgr.Instance.Initialize();
			SteamAPI.SetLaunchedThroughStoreForTests(false);

			NetworkMgr.Instance.Initialize();
			NetworkMgr.Instance.Login();
			Pump(() => NetworkMgr.Instance.IsLoggedIn);

			host = new NetworkMgrPlayFab(new QuietSide(), null);
			host.Initialize();
			host.Login("host", true, null);
			host.CreateLobby(5);
			// The host leaves when the test run ends, so its lobby file does not outlive it.
			AppDomain.CurrentDomain.ProcessExit += (sender, e) => host.LeaveLobby();
			host.OnFindPlayerComplete(new PlayerMatch { playerId = NetworkMgr.Instance.LocalPlayerId, displayName = "Guest", playerFaction = (int)PlayerFactions.Shroud, playerRole = "INVADER" });

			NetworkMgr.Instance.JoinLobby(host.CurrentLobby.LobbyId, host.LocalPlayerId, PlayerFactions.Shroud, "Host");
			Pump(() => NetworkMgr.Instance.RemotePlayers.Keys.Any(p => p.IsHost));
			hostPeer = NetworkMgr.Instance.RemotePlayers.Keys.First(p => p.IsHost);
		}

		static void Pump(Func<bool> done)
		{
			DateTime end = DateTime.Now.AddSeconds(10);
			while (!done())
			{
				if (DateTime.Now > end)
				{
					throw new TimeoutException();
				}
				host?.Update(0.1f);
				NetworkMgr.Instance.Update(0.1f);
				Thread.Sleep(10);
			}
		}

		/// <summary>
		/// The other game's side in the online jobs: keeps the host it met and the event packets it
		/// was sent, and sends the host packets as a game does.
		/// </summary>
		internal class Joiner : QuietSide, INetworkMgrCallback
		{
			public INetworkPlayer host;
			public readonly List<KeyValuePair<PacketType, object>> received = new List<KeyValuePair<PacketType, object>>();
			ushort sequence;

			void INetworkMgrCallback.OnPlayerJoined(INetworkPlayer networkPlayer) { host = networkPlayer; }

			bool INetworkMgrCallback.OnPacketReceived(uint dataSize, byte[] data, int buffLocation, INetworkPlayer sender, byte channel)
			{
				if (channel == 1)
				{
					int count = data[buffLocation];
					int offset = buffLocation + 3;
					for (int i = 0; i < count; i++)
					{
						PacketType type = (PacketType)data[offset];
						Type packet = typeof(PacketType).Assembly.GetTypes().FirstOrDefault(t => t.IsValueType && typeof(Packet).IsAssignableFrom(t) && (t.Name == type + "Packet" || t.Name == type.ToString()));
						if (packet == null)
						{
							break;
						}
						received.Add(new KeyValuePair<PacketType, object>(type, packet.GetMethod("FromBytes").Invoke(null, new object[] { data, offset })));
						offset += (int)packet.GetMethod("Size").Invoke(Activator.CreateInstance(packet), null);
					}
				}
				return true;
			}

			public void Send<T>(NetworkMgrPlayFab from, T packet, byte channel) where T : Packet
			{
				NetworkMgr.SendBuffer buffer = new NetworkMgr.SendBuffer();
				buffer.WritePacket(packet);
				buffer.ReadBuffer(++sequence, out byte[] bytes, out int count);
				GameRun.Do(() => from.SendPacket(host, bytes, count, channel));
			}
		}

		/// <summary>
		/// A game's side that only takes the calls: the host here, the joiner in the online jobs.
		/// </summary>
		internal class QuietSide : INetworkMgrCallback
		{
			public void OnLoginComplete(NetworkResult result) { }
			public void OnGetConfigComplete(NetworkResult result) { }
			public void OnLobbyJoinComplete(ILobby lobby, NetworkResult result) { }
			public void OnLobbyLeaveComplete(bool wasHost, NetworkResult result, LeaveLobbyReason reason) { }
			public void OnPlayerJoined(INetworkPlayer networkPlayer) { }
			public void OnPlayerLeft(INetworkPlayer networkPlayer) { }
			public bool OnPacketReceived(uint dataSize, byte[] data, int buffLocation, INetworkPlayer sender, byte channel) { return true; }
			public void OnFindLobbyComplete(LobbyMatch match, NetworkResult result) { }
			public void OnFindPlayerComplete(PlayerMatch match, NetworkResult result) { }
			public void OnMatchTimeout() { }
			public void OnPlayerJoinTimeout(PlayerMatch match) { }
			public void LogMatchmakingTicket(JSONObject data) { }
			public void LogMatchmakingTicketStatus(string status, JSONObject attributes) { }
		}
	}
}
