// Stand-in for the PlayFab network service (sign-in, lobbies, the packets between the players of
// a lobby, and the messages players leave on maps). There is no server and no outside address:
// each game process listens on a TCP port of 127.0.0.1, a lobby is a file in the service folder
// (LocalService) naming its host's port, and the players of a lobby connect to each other over
// loopback. Both channels travel on those connections, so the unreliable channel is delivered too.
// Player messages are kept in files in the service folder.
using System;
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Common;
using NetworkingCommon;

namespace NetworkingPlayFab
{
	public class NetworkMgrPlayFab : INetworkMgrImpl
	{
		// A message on a connection is an int length, then that many bytes: the kind, then its fields.
		const byte MSG_JOIN = 1;	// lobbyId, playerId, role, port, platforms
		const byte MSG_WELCOME = 2;	// your name, your faction, host platforms, count, then per player: id, name, role, faction, port, platforms
		const byte MSG_REFUSE = 3;
		const byte MSG_HELLO = 4;	// lobbyId, playerId, name, role, faction, port, platforms
		const byte MSG_DATA = 5;	// channel, the packet's bytes
		const byte MSG_BYE = 6;
		const byte MSG_READY = 7;	// the other players know the joiner now: the host lets it in
		const byte MSG_HELLO_BACK = 8;	// a player has taken in the joiner's hello

		/// <summary>
		/// Seconds a matched player has to arrive in the lobby.
		/// </summary>
		const double JOIN_TIMEOUT = 30;
		/// <summary>
		/// Seconds a player who arrives before the host has heard of the match waits to be let in.
		/// </summary>
		const double UNMATCHED_JOIN_WAIT = 5;

		class Connection
		{
			public TcpClient client;
			public Stream stream;
			public Peer peer;
		}

		class Peer : INetworkPlayer
		{
			public string UnqiueId { get; set; }
			public string DisplayName { get; set; }
			public bool IsHost { get; set; }
			public int MatchMadeFaction { get; set; }
			public List<string> MatchPlatforms { get; set; }
			public string role;
			public int port;
			public Connection connection;
		}

		class Lobby : ILobby
		{
			public string LobbyId { get; set; }
			public bool IsHost { get; set; }
			public INetworkPlayer HostPlayer { get; set; }
			public List<INetworkPlayer> Players { get; } = new List<INetworkPlayer>();
			public bool ShouldLeaveIfHostLeaves { get; set; } = true;
			public uint maxPlayers;

			public int GetFilledRoles(string role)
			{
				return Players.Count(p => ((Peer)p).role == role);
			}
		}

		class Received
		{
			public Connection connection;
			/// <summary>
			/// null: the connection closed.
			/// </summary>
			public byte[] message;
		}

		class WaitingJoin
		{
			public Connection connection;
			public string playerId;
			public string role;
			public int port;
			public List<string> platforms;
			public DateTime arrived;
		}

		class ExpectedJoin
		{
			public PlayerMatch match;
			public DateTime deadline;
		}

		class DelayedMessage
		{
			public Connection connection;
			public byte[] message;
			public DateTime due;
		}

		private INetworkMgrCallback callback;
		private MatchmakingMgr matchmakingMgr;

		private TcpListener listener;
		/// <summary>
		/// Joining: how many players have still to answer our hello before the host lets us in.
		/// </summary>
		private int helloAnswersAwaited;
		private int port;
		private ConcurrentQueue<Received> received = new ConcurrentQueue<Received>();
		private List<Action> answers = new List<Action>();
		private bool suspended;

		private string localPlayerId;
		private Lobby lobby;
		private LobbyState lobbyState;
		private Connection joinConnection;
		private string joinHostId;
		private string joinHostName;
		private string joinRole;

		private List<ExpectedJoin> expectedJoins = new List<ExpectedJoin>();
		private List<WaitingJoin> waitingJoins = new List<WaitingJoin>();

		private Dictionary<byte, ChannelProperty> channels = new Dictionary<byte, ChannelProperty>();
		private NetworkSimulation simulation;
		private List<DelayedMessage> delayed = new List<DelayedMessage>();
		private Random random = new Random();

		private Dictionary<string, List<TemporaryMessageEntry>> fetchedMessages = new Dictionary<string, List<TemporaryMessageEntry>>();

		public NetworkMgrPlayFab(INetworkMgrCallback callback, MatchmakingMgr matchmakingMgr)
		{
			this.callback = callback;
			this.matchmakingMgr = matchmakingMgr;
			if (matchmakingMgr is MatchmakingMgrPlayFab playFabMatchmaking)
			{
				playFabMatchmaking.network = this;
			}
		}

		public ILobby CurrentLobby => lobby;
		public LobbyState LobbyState => lobbyState;
		public string LocalPlayerId => localPlayerId;

		public void Initialize()
		{
			listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			port = ((IPEndPoint)listener.LocalEndpoint).Port;

			Thread acceptThread = new Thread(() =>
			{
				while (true)
				{
					TcpClient client = listener.AcceptTcpClient();
					StartReading(new Connection { client = client });
				}
			});
			acceptThread.IsBackground = true;
			acceptThread.Start();
		}

		public void SetChannelProperty(byte channel, ChannelProperty property)
		{
			channels[channel] = property;
		}

		public ChannelProperty GetChannelProperty(byte channel)
		{
			return channels[channel];
		}

		public void SetNetworkSimulation(NetworkSimulation simulation)
		{
			this.simulation = simulation;
		}

		/// <summary>
		/// There are no accounts to sign in to: any platform ticket gets a new player id for this
		/// session.
		/// </summary>
		public void Login(string authTicket, bool createAccount, int? issuerId)
		{
			if (string.IsNullOrEmpty(authTicket))
			{
				answers.Add(() => callback.OnLoginComplete(NetworkResult.Failure));
				return;
			}
			// createAccount and issuerId are ignored in this stub, and every successful login gets
			// a fresh id that persists nowhere. PlayFab's own login calls instead return the same
			// PlayFab id for the same account each time, and fail for an unknown account when
			// CreateAccount is false.
			localPlayerId = LocalService.NewId();
			answers.Add(() => callback.OnLoginComplete(NetworkResult.Success));
		}

		public void Logout(bool leaveLobby)
		{
			if (leaveLobby && lobby != null)
			{
				Leave(LeaveLobbyReason.Requested);
			}
			localPlayerId = null;
		}

		public void Suspend()
		{
			suspended = true;
		}

		public void Resume()
		{
			suspended = false;
		}

		public void Update(float frameTime)
		{
			if (suspended)
			{
				return;
			}

			DateTime now = DateTime.UtcNow;

			for (int i = 0; i < delayed.Count; i++)
			{
				if (delayed[i].due <= now)
				{
					Write(delayed[i].connection, delayed[i].message);
					delayed.RemoveAt(i);
					i--;
				}
			}

			List<Action> due = answers;
			answers = new List<Action>();
			foreach (Action answer in due)
			{
				answer();
			}

			for (int i = 0; i < expectedJoins.Count; i++)
			{
				if (expectedJoins[i].deadline <= now)
				{
					PlayerMatch match = expectedJoins[i].match;
					expectedJoins.RemoveAt(i);
					i--;
					callback.OnPlayerJoinTimeout(match);
				}
			}

			for (int i = 0; i < waitingJoins.Count; i++)
			{
				WaitingJoin join = waitingJoins[i];
				ExpectedJoin expected = expectedJoins.Find(e => e.match.playerId == join.playerId);
				if (expected != null || now - join.arrived > TimeSpan.FromSeconds(UNMATCHED_JOIN_WAIT))
				{
					waitingJoins.RemoveAt(i);
					i--;
					if (expected != null)
					{
						Admit(join, expected);
					}
					else
					{
						Refuse(join.connection);
					}
				}
			}

			while (received.TryDequeue(out Received item))
			{
				if (item.message == null)
				{
					OnClosed(item.connection);
				}
				else
				{
					OnMessage(item.connection, item.message);
				}
			}
		}

		public void CreateLobby(uint maxPlayers)
		{
			lobby = new Lobby { LobbyId = LocalService.NewId(), IsHost = true, maxPlayers = maxPlayers };
			lobbyState = LobbyState.Hosting;
			LocalService.WriteFile(LobbyFile(lobby.LobbyId), port + "\n" + localPlayerId);

			Lobby created = lobby;
			answers.Add(() => callback.OnLobbyJoinComplete(created, NetworkResult.Success));
		}

		public void JoinLobby(string lobbyId, string hostId, string role, string hostDisplayName)
		{
			Lobby joining = new Lobby { LobbyId = lobbyId };
			string[] lobbyFile = File.Exists(LobbyFile(lobbyId)) ? File.ReadAllLines(LobbyFile(lobbyId)) : null;
			if (lobbyFile == null || lobbyFile[1] != hostId)
			{
				answers.Add(() => callback.OnLobbyJoinComplete(joining, NetworkResult.Failure));
				return;
			}

			Connection connection = Connect(int.Parse(lobbyFile[0]));
			if (connection == null)
			{
				answers.Add(() => callback.OnLobbyJoinComplete(joining, NetworkResult.Failure));
				return;
			}

			lobby = joining;
			lobbyState = LobbyState.Joining;
			joinConnection = connection;
			joinHostId = hostId;
			joinHostName = hostDisplayName;
			joinRole = role;

			Write(connection, Message(MSG_JOIN, w =>
			{
				w.Write(lobbyId);
				w.Write(localPlayerId);
				WriteString(w, role);
				w.Write(port);
				WriteList(w, Platforms());
			}));
		}

		public void LeaveLobby()
		{
			Leave(LeaveLobbyReason.Requested);
		}

		public void OnFindPlayerComplete(PlayerMatch match)
		{
			expectedJoins.Add(new ExpectedJoin { match = match, deadline = DateTime.UtcNow.AddSeconds(JOIN_TIMEOUT) });
		}

		public void ClearJoins()
		{
			expectedJoins.Clear();
		}

		public void ClearPendingNetworkJoins()
		{
			expectedJoins.Clear();
			foreach (WaitingJoin join in waitingJoins)
			{
				Refuse(join.connection);
			}
			waitingJoins.Clear();
		}

		public void SendPacket(INetworkPlayer player, byte[] buffer, int count, byte channel)
		{
			Connection connection = ((Peer)player).connection;
			byte[] message = Message(MSG_DATA, w =>
			{
				w.Write(channel);
				w.Write(buffer, 0, count);
			});

			if (simulation == NetworkSimulation.None)
			{
				Write(connection, message);
				return;
			}

			// The stand-in's own idea of the simulated qualities: added latency and the share of
			// unreliable packets lost.
			int latencyMs = 0;
			double loss = 0;
			switch (simulation)
			{
				case NetworkSimulation.Great: latencyMs = 20; loss = 0; break;
				case NetworkSimulation.Good: latencyMs = 60; loss = 0.01; break;
				case NetworkSimulation.Poor: latencyMs = 150; loss = 0.05; break;
				case NetworkSimulation.VeryPoor: latencyMs = 300; loss = 0.15; break;
			}
			if (GetChannelProperty(channel) == ChannelProperty.UnreliableInOrder && random.NextDouble() < loss)
			{
				return;
			}
			delayed.Add(new DelayedMessage { connection = connection, message = message, due = DateTime.UtcNow.AddMilliseconds(latencyMs) });
		}

		public void PostTemporaryMessage(int dictionaryHash, int map, int messageLength, short[] message, Vector2 position)
		{
			string line = position.X.ToString(CultureInfo.InvariantCulture) + " " + position.Y.ToString(CultureInfo.InvariantCulture);
			for (int i = 0; i < messageLength; i++)
			{
				line += " " + message[i];
			}
			File.AppendAllText(MessageFile(dictionaryHash, map), line + "\n");
		}

		/// <summary>
		/// Fetches the newest maxResults messages left on the map.
		/// </summary>
		public void RequestTempraryMessages(int dictionaryHash, int map, int maxResults)
		{
			List<TemporaryMessageEntry> messages = new List<TemporaryMessageEntry>();
			string file = MessageFile(dictionaryHash, map);
			if (File.Exists(file))
			{
				string[] lines = File.ReadAllLines(file);
				for (int l = lines.Length - 1; l >= 0 && messages.Count < maxResults; l--)
				{
					string[] parts = lines[l].Split(' ');
					TemporaryMessageEntry entry = new TemporaryMessageEntry();
					entry.loc = new Vector2(float.Parse(parts[0], CultureInfo.InvariantCulture), float.Parse(parts[1], CultureInfo.InvariantCulture));
					entry.messageLength = parts.Length - 2;
					entry.message = new short[entry.messageLength];
					for (int i = 0; i < entry.messageLength; i++)
					{
						entry.message[i] = short.Parse(parts[i + 2]);
					}
					messages.Add(entry);
				}
			}
			fetchedMessages[dictionaryHash + "_" + map] = messages;
		}

		public bool GetTemporaryMessage(int dictionaryHash, int map, out List<TemporaryMessageEntry> messages)
		{
			string key = dictionaryHash + "_" + map;
			if (fetchedMessages.TryGetValue(key, out messages))
			{
				fetchedMessages.Remove(key);
				return true;
			}
			return false;
		}

		private void Leave(LeaveLobbyReason reason)
		{
			bool wasHost = lobby.IsHost;
			byte[] bye = Message(MSG_BYE, w => { });
			foreach (Peer peer in lobby.Players)
			{
				Write(peer.connection, bye);
				Close(peer.connection);
			}
			if (joinConnection != null)
			{
				Close(joinConnection);
				joinConnection = null;
			}
			if (wasHost)
			{
				File.Delete(LobbyFile(lobby.LobbyId));
			}
			ClearPendingNetworkJoins();
			lobby = null;
			lobbyState = LobbyState.None;

			answers.Add(() => callback.OnLobbyLeaveComplete(wasHost, NetworkResult.Success, reason));
		}

		private void OnMessage(Connection connection, byte[] message)
		{
			BinaryReader r = new BinaryReader(new MemoryStream(message));
			switch (r.ReadByte())
			{
				case MSG_JOIN:
				{
					WaitingJoin join = new WaitingJoin { connection = connection, arrived = DateTime.UtcNow };
					string lobbyId = r.ReadString();
					join.playerId = r.ReadString();
					join.role = ReadString(r);
					join.port = r.ReadInt32();
					join.platforms = ReadList(r);

					if (lobby == null || !lobby.IsHost || lobby.LobbyId != lobbyId || lobby.Players.Count + 1 >= lobby.maxPlayers)
					{
						Refuse(connection);
						break;
					}
					ExpectedJoin expected = expectedJoins.Find(e => e.match.playerId == join.playerId);
					if (expected != null)
					{
						Admit(join, expected);
					}
					else
					{
						waitingJoins.Add(join);
					}
					break;
				}

				case MSG_WELCOME:
				{
					if (connection != joinConnection)
					{
						Close(connection);
						break;
					}
					string myName = ReadString(r);
					int myFaction = r.ReadInt32();
					Peer host = new Peer { UnqiueId = joinHostId, DisplayName = joinHostName, IsHost = true, MatchPlatforms = ReadList(r), connection = connection };
					connection.peer = host;
					joinConnection = null;
					lobbyState = LobbyState.Connected;
					lobby.HostPlayer = host;
					lobby.Players.Add(host);

					List<Peer> others = new List<Peer>();
					int count = r.ReadInt32();
					for (int i = 0; i < count; i++)
					{
						others.Add(new Peer { UnqiueId = r.ReadString(), DisplayName = ReadString(r), role = ReadString(r), MatchMadeFaction = r.ReadInt32(), port = r.ReadInt32(), MatchPlatforms = ReadList(r) });
					}

					Lobby joined = lobby;
					callback.OnLobbyJoinComplete(joined, NetworkResult.Success);
					if (lobby != joined)
					{
						break;
					}
					callback.OnPlayerJoined(host);

					byte[] hello = Message(MSG_HELLO, w =>
					{
						w.Write(joined.LobbyId);
						w.Write(localPlayerId);
						WriteString(w, myName);
						WriteString(w, joinRole);
						w.Write(myFaction);
						w.Write(port);
						WriteList(w, Platforms());
					});
					foreach (Peer other in others)
					{
						if (lobby != joined)
						{
							break;
						}
						other.connection = Connect(other.port);
						if (other.connection != null)
						{
							other.connection.peer = other;
							Write(other.connection, hello);
							lobby.Players.Add(other);
							callback.OnPlayerJoined(other);
						}
					}
					// the host lets us in once every other player has taken in our hello
					if (lobby == joined && (helloAnswersAwaited = lobby.Players.Count - 1) == 0)
					{
						Write(connection, Message(MSG_READY, w => { }));
					}
					break;
				}

				case MSG_HELLO_BACK:
				{
					if (lobby != null && lobby.HostPlayer != null && --helloAnswersAwaited == 0)
					{
						Write(((Peer)lobby.HostPlayer).connection, Message(MSG_READY, w => { }));
					}
					break;
				}

				case MSG_READY:
				{
					// The others know the joiner now, so what the host sends about it reaches them.
					if (connection.peer != null && lobby != null && lobby.IsHost && !lobby.Players.Contains(connection.peer))
					{
						lobby.Players.Add(connection.peer);
						callback.OnPlayerJoined(connection.peer);
					}
					break;
				}

				case MSG_HELLO:
				{
					string lobbyId = r.ReadString();
					Peer peer = new Peer { UnqiueId = r.ReadString(), DisplayName = ReadString(r), role = ReadString(r), MatchMadeFaction = r.ReadInt32(), port = r.ReadInt32(), MatchPlatforms = ReadList(r), connection = connection };
					if (lobby == null || lobby.LobbyId != lobbyId || (lobbyState != LobbyState.Connected && lobbyState != LobbyState.Hosting))
					{
						Close(connection);
						break;
					}
					connection.peer = peer;
					lobby.Players.Add(peer);
					callback.OnPlayerJoined(peer);
					Write(connection, Message(MSG_HELLO_BACK, w => { }));
					break;
				}

				case MSG_DATA:
				{
					if (connection.peer != null && lobby != null && lobby.Players.Contains(connection.peer))
					{
						byte channel = r.ReadByte();
						callback.OnPacketReceived((uint)(message.Length - 2), message, 2, connection.peer, channel);
					}
					break;
				}

				case MSG_REFUSE:
				case MSG_BYE:
				{
					OnClosed(connection);
					break;
				}
			}
		}

		/// <summary>
		/// The other end left, turned our join away, or went away.
		/// </summary>
		private void OnClosed(Connection connection)
		{
			Close(connection);
			waitingJoins.RemoveAll(j => j.connection == connection);

			if (connection == joinConnection)
			{
				Lobby failed = lobby;
				joinConnection = null;
				lobby = null;
				lobbyState = LobbyState.None;
				callback.OnLobbyJoinComplete(failed, NetworkResult.Failure);
				return;
			}

			Peer peer = connection.peer;
			if (peer == null || lobby == null || !lobby.Players.Remove(peer))
			{
				return;
			}
			bool hostLeft = peer == lobby.HostPlayer;
			if (hostLeft)
			{
				lobby.HostPlayer = null;
			}
			Lobby current = lobby;
			callback.OnPlayerLeft(peer);
			if (hostLeft && lobby == current && lobby.ShouldLeaveIfHostLeaves)
			{
				Leave(LeaveLobbyReason.HostLeft);
			}
		}

		private void Admit(WaitingJoin join, ExpectedJoin expected)
		{
			expectedJoins.Remove(expected);
			Peer peer = new Peer { UnqiueId = join.playerId, DisplayName = expected.match.displayName, MatchMadeFaction = expected.match.playerFaction, MatchPlatforms = join.platforms, role = join.role, port = join.port, connection = join.connection };
			join.connection.peer = peer;

			Write(join.connection, Message(MSG_WELCOME, w =>
			{
				WriteString(w, peer.DisplayName);
				w.Write(peer.MatchMadeFaction);
				WriteList(w, Platforms());
				w.Write(lobby.Players.Count);
				foreach (Peer other in lobby.Players)
				{
					w.Write(other.UnqiueId);
					WriteString(w, other.DisplayName);
					WriteString(w, other.role);
					w.Write(other.MatchMadeFaction);
					w.Write(other.port);
					WriteList(w, other.MatchPlatforms);
				}
			}));
			// with other players in the lobby, the joiner is let in once they know it (MSG_READY)
			if (lobby.Players.Count == 0)
			{
				lobby.Players.Add(peer);
				callback.OnPlayerJoined(peer);
			}
		}

		private void Refuse(Connection connection)
		{
			Write(connection, Message(MSG_REFUSE, w => { }));
			Close(connection);
		}

		private List<string> Platforms()
		{
			return (matchmakingMgr as MatchmakingMgrPlayFab)?.platforms;
		}

		private Connection Connect(int remotePort)
		{
			try
			{
				TcpClient client = new TcpClient();
				client.Connect(IPAddress.Loopback, remotePort);
				Connection connection = new Connection { client = client };
				StartReading(connection);
				return connection;
			}
			catch (SocketException)
			{
				return null;
			}
		}

		/// <summary>
		/// Reads the connection's messages on a thread of its own; Update hands them to the game.
		/// </summary>
		private void StartReading(Connection connection)
		{
			connection.client.NoDelay = true;
			connection.stream = connection.client.GetStream();
			Thread thread = new Thread(() =>
			{
				try
				{
					BinaryReader reader = new BinaryReader(connection.stream);
					while (true)
					{
						int length = reader.ReadInt32();
						byte[] message = reader.ReadBytes(length);
						if (message.Length < length)
						{
							break;
						}
						received.Enqueue(new Received { connection = connection, message = message });
					}
				}
				catch (IOException)
				{
				}
				catch (ObjectDisposedException)
				{
				}
				received.Enqueue(new Received { connection = connection });
			});
			thread.IsBackground = true;
			thread.Start();
		}

		private static byte[] Message(byte kind, Action<BinaryWriter> writeFields)
		{
			MemoryStream stream = new MemoryStream();
			BinaryWriter w = new BinaryWriter(stream);
			w.Write(0);
			w.Write(kind);
			writeFields(w);
			w.Flush();
			byte[] message = stream.ToArray();
			BinaryPrimitives.WriteInt32LittleEndian(message, message.Length - 4);
			return message;
		}

		private static void Write(Connection connection, byte[] message)
		{
			try
			{
				connection.stream.Write(message, 0, message.Length);
			}
			catch (IOException)
			{
				// The reader thread reports the closed connection.
			}
			catch (ObjectDisposedException)
			{
			}
		}

		private static void Close(Connection connection)
		{
			connection.client.Close();
		}

		private static void WriteString(BinaryWriter w, string s)
		{
			w.Write(s != null);
			if (s != null)
			{
				w.Write(s);
			}
		}

		private static string ReadString(BinaryReader r)
		{
			return r.ReadBoolean() ? r.ReadString() : null;
		}

		private static void WriteList(BinaryWriter w, List<string> list)
		{
			w.Write(list == null ? -1 : list.Count);
			if (list != null)
			{
				foreach (string s in list)
				{
					w.Write(s);
				}
			}
		}

		private static List<string> ReadList(BinaryReader r)
		{
			int count = r.ReadInt32();
			if (count < 0)
			{
				return null;
			}
			List<string> list = new List<string>();
			for (int i = 0; i < count; i++)
			{
				list.Add(r.ReadString());
			}
			return list;
		}

		private static string LobbyFile(string lobbyId)
		{
			return Path.Combine(LocalService.Dir("lobbies"), lobbyId);
		}

		private static string MessageFile(int dictionaryHash, int map)
		{
			return Path.Combine(LocalService.Dir("messages"), dictionaryHash + "_" + map + ".txt");
		}
	}
}
