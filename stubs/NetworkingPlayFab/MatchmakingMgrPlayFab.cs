// Stand-in for the PlayFab matchmaking service. There is no server: a ticket is a file in the
// service folder (LocalService), and the game processes on this machine match each other's
// tickets. A player looking for a lobby takes a fitting host ticket (moving its file away, so no
// one else can) and leaves the match in a file the host picks up. A host that looks for a role
// too (the colosseum) takes another such host's ticket the same way when it is the one to move.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using NetworkingCommon;
using SimpleJSON;

namespace NetworkingPlayFab
{
	public class MatchmakingMgrPlayFab : MatchmakingMgr
	{
		/// <summary>
		/// Seconds between looks at the tickets.
		/// </summary>
		const float POLL_TIME = 0.5f;

		/// <summary>
		/// Attributes two tickets must agree on, a missing one counting as "-": the version hopper,
		/// the password and the bounty seed. The level and upgrade brackets of the real service's
		/// rules are not known and not applied.
		/// </summary>
		static readonly string[] equalAttributes = { "HOPPER", "PASS", "SEED" };
		/// <summary>
		/// Attributes two tickets must share a value of when both have them.
		/// </summary>
		static readonly string[] sharedAttributes = { "MAPS" };

		static readonly JsonSerializerOptions json = new JsonSerializerOptions { IncludeFields = true };

		class Ticket
		{
			public string id;
			public string playerId;
			public string displayName;
			public string queue;
			public long expires;
			public List<string> platforms;
			/// <summary>
			/// Set on a host's ticket: the lobby offered, and how many players it wants per role.
			/// </summary>
			public string lobbyId;
			public Dictionary<string, int> roles;
			/// <summary>
			/// Set on the ticket of a player looking for a lobby: the role they want to fill.
			/// </summary>
			public string role;
			public int faction;
			public Dictionary<string, List<string>> attributes;
		}

		private INetworkMgrCallback callback;
		internal NetworkMgrPlayFab network;
		private string loginId;
		private Ticket ticket;
		private float pollTime;

		/// <summary>
		/// The platforms of the last ticket, the ones this player matches with.
		/// </summary>
		internal List<string> platforms;

		public MatchmakingMgrPlayFab(INetworkMgrCallback callback)
		{
			this.callback = callback;
		}

		private string PlayerId => loginId ?? network?.LocalPlayerId;

		public override void Login(string playerId)
		{
			loginId = playerId;
		}

		public override void FindMatch(string queueName, int timeout, List<string> platforms, string lobbyId, string accountName, Dictionary<string, int> roles, Dictionary<string, INetworkAttribute> attributes, int faction, string role, bool isInvader, List<ISessionCriteria> sessionCriteria, bool isEmptyHuntLobby, bool isEmptyChaosLobby)
		{
			CancelMatchTicket();
			if (PlayerId == null)
			{
				// The service takes no ticket before login.
				return;
			}

			this.platforms = new List<string>(platforms);
			ticket = new Ticket
			{
				id = LocalService.NewId(),
				playerId = PlayerId,
				displayName = accountName,
				queue = queueName,
				expires = DateTime.UtcNow.AddSeconds(timeout).Ticks,
				platforms = this.platforms,
				lobbyId = lobbyId,
				roles = new Dictionary<string, int>(roles),
				role = role,
				faction = faction,
				attributes = new Dictionary<string, List<string>>(),
			};
			foreach (KeyValuePair<string, INetworkAttribute> attribute in attributes)
			{
				if (attribute.Value.Searchable)
				{
					ticket.attributes[attribute.Key] = Values(attribute.Value.GetValue());
				}
			}
			LocalService.WriteFile(TicketFile(ticket.id), JsonSerializer.Serialize(ticket, json));
			pollTime = 0;

			callback.LogMatchmakingTicket(TicketJson(ticket));
			callback.LogMatchmakingTicketStatus("WaitingForMatch", AttributesJson(ticket));
		}

		public override void CancelMatchTicket()
		{
			if (ticket != null)
			{
				File.Delete(TicketFile(ticket.id));
				File.Delete(MatchFile(ticket.id));
				callback.LogMatchmakingTicketStatus("Canceled", AttributesJson(ticket));
				ticket = null;
			}
		}

		/// <summary>
		/// A player has one ticket at most: FindMatch replaces it, and a new login is a new player.
		/// </summary>
		public override void CancelAllMatchmakingTickets()
		{
			CancelMatchTicket();
		}

		public override void Update(float frameTime)
		{
			if (ticket == null)
			{
				return;
			}
			pollTime -= frameTime;
			if (pollTime > 0)
			{
				return;
			}
			pollTime = POLL_TIME;

			if (ticket.lobbyId != null)
			{
				string matchFile = MatchFile(ticket.id);
				if (File.Exists(matchFile))
				{
					PlayerMatch match = JsonSerializer.Deserialize<PlayerMatch>(File.ReadAllText(matchFile), json);
					File.Delete(matchFile);
					callback.LogMatchmakingTicketStatus("Matched", AttributesJson(ticket));
					ticket = null;
					callback.OnFindPlayerComplete(match, NetworkResult.Success);
					return;
				}
			}
			if (ticket.role != null)
			{
				foreach (string file in Directory.GetFiles(LocalService.Dir("tickets"), "*.json"))
				{
					Ticket host = ReadTicket(file);
					if (host == null)
					{
						continue;
					}
					if (host.expires < DateTime.UtcNow.Ticks)
					{
						File.Delete(file);
						continue;
					}
					if (!Fits(host, ticket) || (ticket.lobbyId != null && !JoinsOther(ticket, host)))
					{
						continue;
					}

					// Taking the host's ticket out of the queue; another player may have been first.
					string taken = Path.ChangeExtension(file, ".taken");
					try
					{
						File.Move(file, taken);
					}
					catch (IOException)
					{
						continue;
					}
					PlayerMatch match = new PlayerMatch { playerId = ticket.playerId, displayName = ticket.displayName, playerFaction = ticket.faction, playerRole = ticket.role };
					LocalService.WriteFile(MatchFile(host.id), JsonSerializer.Serialize(match, json));
					File.Delete(taken);
					File.Delete(TicketFile(ticket.id));

					callback.LogMatchmakingTicketStatus("Matched", AttributesJson(ticket));
					ticket = null;
					callback.OnFindLobbyComplete(new LobbyMatch { lobbyId = host.lobbyId, hostId = host.playerId, displayName = host.displayName }, NetworkResult.Success);
					return;
				}
			}

			if (ticket.expires < DateTime.UtcNow.Ticks)
			{
				Ticket expired = ticket;
				File.Delete(TicketFile(expired.id));
				callback.LogMatchmakingTicketStatus("Canceled", AttributesJson(expired));
				ticket = null;
				if (expired.lobbyId == null && expired.role != null)
				{
					callback.OnFindLobbyComplete(new LobbyMatch(), NetworkResult.Failure);
				}
				else
				{
					callback.OnMatchTimeout();
				}
			}
		}

		/// <summary>
		/// Whether the player's ticket may join the host's lobby.
		/// </summary>
		private static bool Fits(Ticket host, Ticket player)
		{
			if (host.lobbyId == null || host.playerId == player.playerId || host.queue != player.queue)
			{
				return false;
			}
			if (!host.roles.TryGetValue(player.role, out int wanted) || wanted <= 0)
			{
				return false;
			}
			if (!host.platforms.Intersect(player.platforms).Any())
			{
				return false;
			}
			foreach (string name in equalAttributes)
			{
				if (Value(host, name) != Value(player, name))
				{
					return false;
				}
			}
			foreach (string name in sharedAttributes)
			{
				if (host.attributes.TryGetValue(name, out List<string> hostValues) && player.attributes.TryGetValue(name, out List<string> playerValues) && !hostValues.Intersect(playerValues).Any())
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Two hosts looking for the same role (the colosseum, where every game opens its own lobby):
		/// the one with fewer players, or as many and the greater lobby id, joins the other.
		/// </summary>
		private static bool JoinsOther(Ticket mine, Ticket other)
		{
			int.TryParse(Value(mine, "PCNT"), out int myCount);
			int.TryParse(Value(other, "PCNT"), out int otherCount);
			return otherCount > myCount || (otherCount == myCount && string.CompareOrdinal(other.lobbyId, mine.lobbyId) < 0);
		}

		private static string Value(Ticket ticket, string name)
		{
			return ticket.attributes.TryGetValue(name, out List<string> values) ? string.Join(",", values) : "-";
		}

		private static List<string> Values(object value)
		{
			if (value is IEnumerable<string> list)
			{
				return new List<string>(list);
			}
			return new List<string> { value == null ? "" : value.ToString() };
		}

		private static Ticket ReadTicket(string file)
		{
			try
			{
				return JsonSerializer.Deserialize<Ticket>(File.ReadAllText(file), json);
			}
			catch (IOException)
			{
				// Taken or cancelled meanwhile.
				return null;
			}
		}

		private static JSONObject TicketJson(Ticket ticket)
		{
			JSONObject data = new JSONObject();
			data["TicketId"] = ticket.id;
			data["QueueName"] = ticket.queue;
			data["PlayerId"] = ticket.playerId;
			if (ticket.lobbyId != null)
			{
				data["LobbyId"] = ticket.lobbyId;
				JSONObject roles = new JSONObject();
				foreach (KeyValuePair<string, int> role in ticket.roles)
				{
					roles[role.Key] = role.Value;
				}
				data["Roles"] = roles;
			}
			if (ticket.role != null)
			{
				data["Role"] = ticket.role;
				data["Faction"] = ticket.faction;
			}
			data["Attributes"] = AttributesJson(ticket);
			return data;
		}

		private static JSONObject AttributesJson(Ticket ticket)
		{
			JSONObject attributes = new JSONObject();
			foreach (KeyValuePair<string, List<string>> attribute in ticket.attributes)
			{
				JSONArray values = new JSONArray();
				foreach (string value in attribute.Value)
				{
					values.Add(value);
				}
				attributes[attribute.Key] = values;
			}
			return attributes;
		}

		private static string TicketFile(string id)
		{
			return Path.Combine(LocalService.Dir("tickets"), id + ".json");
		}

		private static string MatchFile(string id)
		{
			return Path.Combine(LocalService.Dir("tickets"), id + ".match");
		}
	}
}
