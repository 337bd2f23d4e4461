// Stand-in for the Steamworks.NET library and the Steam client behind it: the ids, enums and
// callback structs the game reads.
namespace Steamworks
{
	public struct CSteamID
	{
		public ulong m_SteamID;

		public CSteamID(ulong ulSteamID)
		{
			m_SteamID = ulSteamID;
		}

		public override string ToString()
		{
			return m_SteamID.ToString();
		}
	}

	public struct AppId_t
	{
		public uint m_AppId;

		public static explicit operator AppId_t(uint value)
		{
			AppId_t id;
			id.m_AppId = value;
			return id;
		}
	}

	public enum EResult
	{
		k_EResultOK = 1,
	}

	public enum ELobbyType
	{
		k_ELobbyTypePrivateUnique = 4,
	}

	public enum EGamepadTextInputMode
	{
		k_EGamepadTextInputModeNormal = 0,
	}

	public enum EGamepadTextInputLineMode
	{
		k_EGamepadTextInputLineModeSingleLine = 0,
		k_EGamepadTextInputLineModeMultipleLines = 1,
	}

	public struct GetAuthSessionTicketResponse_t
	{
		public const int k_iCallback = 163;
		public uint m_hAuthTicket;
		public EResult m_eResult;
	}

	public struct LobbyCreated_t
	{
		public const int k_iCallback = 513;
		public EResult m_eResult;
		public ulong m_ulSteamIDLobby;
	}

	/// <summary>
	/// m_ulSteamIDMember is the lobby's own id when the lobby's data changed.
	/// </summary>
	public struct LobbyDataUpdate_t
	{
		public const int k_iCallback = 505;
		public ulong m_ulSteamIDLobby;
		public ulong m_ulSteamIDMember;
		public byte m_bSuccess;
	}

	/// <summary>
	/// Sent when the user accepts an invite to a lobby from a friend.
	/// </summary>
	public struct GameLobbyJoinRequested_t
	{
		public const int k_iCallback = 333;
		public CSteamID m_steamIDLobby;
		public CSteamID m_steamIDFriend;
	}

	/// <summary>
	/// m_EChatRoomEnterResponse: 1 entered, 2 the lobby does not exist, 4 the lobby is full.
	/// </summary>
	public struct LobbyEnter_t
	{
		public const int k_iCallback = 504;
		public ulong m_ulSteamIDLobby;
		public uint m_EChatRoomEnterResponse;
	}

	public struct GamepadTextInputDismissed_t
	{
		public const int k_iCallback = 714;
		public bool m_bSubmitted;
	}
}
