// Stand-in for the Steamworks.NET library and the Steam client behind it: lobbies, kept within
// this machine in a shared folder under the temp directory so that every game process on it
// reaches them. One file a lobby (owner, room, members, data) and one file an invite.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text.Json;

namespace Steamworks
{
	public static class SteamMatchmaking
	{
		class Lobby
		{
			public ulong owner;
			public int maxMembers;
			public List<ulong> members = new List<ulong>();
			public Dictionary<string, string> data = new Dictionary<string, string>();
		}

		static JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
		static string folder;

		internal static void Open()
		{
			folder = Path.Combine(Path.GetTempPath(), "steamworks-standin-lobbies");
			Directory.CreateDirectory(folder);
		}

		static string LobbyPath(ulong id)
		{
			return Path.Combine(folder, id + ".lobby");
		}

		static Lobby Read(ulong id)
		{
			string path = LobbyPath(id);
			return File.Exists(path) ? JsonSerializer.Deserialize<Lobby>(File.ReadAllText(path), options) : null;
		}

		/// <summary>
		/// Written beside and then moved over, so another process never reads half a file.
		/// </summary>
		static void Save(ulong id, Lobby lobby)
		{
			string tmp = LobbyPath(id) + "." + Environment.ProcessId + ".tmp";
			File.WriteAllText(tmp, JsonSerializer.Serialize(lobby, options));
			File.Move(tmp, LobbyPath(id), true);
		}

		/// <summary>
		/// The creator is the owner and first member. LobbyCreated_t follows on RunCallbacks.
		/// </summary>
		public static void CreateLobby(ELobbyType eLobbyType, int cMaxMembers)
		{
			// A chat-type id in the public universe, as lobby ids are.
			ulong id = 0x0186000000000000UL | (uint)RandomNumberGenerator.GetInt32(int.MaxValue);
			Lobby lobby = new Lobby();
			lobby.owner = SteamUser.GetSteamID().m_SteamID;
			lobby.maxMembers = cMaxMembers;
			lobby.members.Add(lobby.owner);
			Save(id, lobby);

			LobbyCreated_t created;
			created.m_eResult = EResult.k_EResultOK;
			created.m_ulSteamIDLobby = id;
			SteamAPI.Post(created);
		}

		/// <summary>
		/// False when the lobby does not exist; otherwise LobbyDataUpdate_t follows on RunCallbacks.
		/// </summary>
		public static bool SetLobbyData(CSteamID steamIDLobby, string pchKey, string pchValue)
		{
			Lobby lobby = Read(steamIDLobby.m_SteamID);
			if (lobby == null)
			{
				return false;
			}
			lobby.data[pchKey] = pchValue;
			Save(steamIDLobby.m_SteamID, lobby);
			PostDataUpdate(steamIDLobby.m_SteamID);
			return true;
		}

		/// <summary>
		/// "" when the lobby or the key does not exist.
		/// </summary>
		public static string GetLobbyData(CSteamID steamIDLobby, string pchKey)
		{
			Lobby lobby = Read(steamIDLobby.m_SteamID);
			string value;
			if (lobby != null && lobby.data.TryGetValue(pchKey, out value))
			{
				return value;
			}
			return "";
		}

		/// <summary>
		/// Enters the lobby while it has room. LobbyEnter_t follows on RunCallbacks, carrying 1 when
		/// entered, 2 when the lobby does not exist and 4 when it is full.
		/// </summary>
		public static void JoinLobby(CSteamID steamIDLobby)
		{
			LobbyEnter_t enter;
			enter.m_ulSteamIDLobby = steamIDLobby.m_SteamID;
			Lobby lobby = Read(steamIDLobby.m_SteamID);
			if (lobby == null)
			{
				enter.m_EChatRoomEnterResponse = 2;
			}
			else if (lobby.members.Count >= lobby.maxMembers)
			{
				enter.m_EChatRoomEnterResponse = 4;
			}
			else
			{
				lobby.members.Add(SteamUser.GetSteamID().m_SteamID);
				Save(steamIDLobby.m_SteamID, lobby);
				enter.m_EChatRoomEnterResponse = 1;
			}
			SteamAPI.Post(enter);
		}

		/// <summary>
		/// Fetches the lobbies on this machine: each one's data arrives as a LobbyDataUpdate_t on
		/// RunCallbacks.
		/// </summary>
		public static void RequestLobbyList()
		{
			foreach (string path in Directory.GetFiles(folder, "*.lobby"))
			{
				PostDataUpdate(ulong.Parse(Path.GetFileNameWithoutExtension(path)));
			}
		}

		static void PostDataUpdate(ulong id)
		{
			LobbyDataUpdate_t update;
			update.m_ulSteamIDLobby = id;
			update.m_ulSteamIDMember = id;
			update.m_bSuccess = 1;
			SteamAPI.Post(update);
		}

		/// <summary>
		/// An invite names the lobby, the inviting account and the inviting process.
		/// </summary>
		internal static void SendInvite(CSteamID steamIDLobby)
		{
			string name = steamIDLobby.m_SteamID + "." + SteamUser.GetSteamID().m_SteamID + "." + Environment.ProcessId + ".invite";
			File.WriteAllText(Path.Combine(folder, name), "");
		}

		/// <summary>
		/// Accepts the invites of other processes as GameLobbyJoinRequested_t. Each invite is taken
		/// by moving its file, so only one process gets it.
		/// </summary>
		internal static void ReceiveInvites()
		{
			foreach (string path in Directory.GetFiles(folder, "*.invite"))
			{
				string[] parts = Path.GetFileNameWithoutExtension(path).Split('.');
				if (parts[2] == Environment.ProcessId.ToString())
				{
					continue;
				}
				string taken = path + "." + Environment.ProcessId;
				try
				{
					File.Move(path, taken);
				}
				catch (IOException)
				{
					continue;
				}
				File.Delete(taken);

				GameLobbyJoinRequested_t request;
				request.m_steamIDLobby = new CSteamID(ulong.Parse(parts[0]));
				request.m_steamIDFriend = new CSteamID(ulong.Parse(parts[1]));
				SteamAPI.Post(request);
			}
		}
	}
}
