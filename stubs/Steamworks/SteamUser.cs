// Stand-in for the Steamworks.NET library and the Steam client behind it: the local account
// (id, name, sign-in ticket, language), its achievements, and the client's text and Big Picture
// utilities.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Steamworks
{
	public static class SteamUser
	{
		static CSteamID steamId;
		static uint lastTicket;

		/// <summary>
		/// The local account's name: STEAM_STANDIN_ACCOUNT where it is set, so that several games
		/// on one machine sign in as different accounts, else the user running the game.
		/// </summary>
		internal static string AccountName
		{
			get { return Environment.GetEnvironmentVariable("STEAM_STANDIN_ACCOUNT") is string name && name != "" ? name : Environment.UserName; }
		}

		/// <summary>
		/// The account: an individual account id (base 76561197960265728) whose account number
		/// comes from the account name, so it stays the same from run to run.
		/// </summary>
		internal static void SignIn()
		{
			uint accountNumber = BitConverter.ToUInt32(SHA256.HashData(Encoding.UTF8.GetBytes(AccountName)), 0);
			steamId = new CSteamID(76561197960265728UL + accountNumber);
		}

		public static CSteamID GetSteamID()
		{
			return steamId;
		}

		/// <summary>
		/// The ticket is the account id (8 bytes, little-endian) and 16 random bytes, cut to
		/// cbMaxTicket. GetAuthSessionTicketResponse_t follows on the next RunCallbacks.
		/// </summary>
		public static uint GetAuthSessionTicket(byte[] pTicket, int cbMaxTicket, out uint pcbTicket)
		{
			byte[] ticket = new byte[24];
			BitConverter.TryWriteBytes(ticket, steamId.m_SteamID);
			RandomNumberGenerator.Fill(new Span<byte>(ticket, 8, 16));
			pcbTicket = (uint)Math.Min(ticket.Length, cbMaxTicket);
			Array.Copy(ticket, pTicket, pcbTicket);

			GetAuthSessionTicketResponse_t response;
			response.m_hAuthTicket = ++lastTicket;
			response.m_eResult = EResult.k_EResultOK;
			SteamAPI.Post(response);
			return response.m_hAuthTicket;
		}
	}

	public static class SteamFriends
	{
		public static string GetPersonaName()
		{
			return SteamUser.AccountName;
		}

		/// <summary>
		/// Sends an invite to the lobby to the other game processes on this machine; the first
		/// one to run its callbacks accepts it.
		/// </summary>
		public static void ActivateGameOverlayInviteDialog(CSteamID steamIDLobby)
		{
			SteamMatchmaking.SendInvite(steamIDLobby);
		}
	}

	public static class SteamApps
	{
		/// <summary>
		/// The game language set for the local account.
		/// </summary>
		public static string GetCurrentGameLanguage()
		{
			return "english";
		}
	}

	/// <summary>
	/// Achievements are kept per account in a file under the user's local app data, one unlocked
	/// name a line. They can be read or set only after RequestCurrentStats, and reach the file on
	/// StoreStats.
	/// </summary>
	public static class SteamUserStats
	{
		static HashSet<string> achieved;

		static string FilePath()
		{
			return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SteamworksStandIn", SteamUser.GetSteamID().ToString(), "achievements.txt");
		}

		public static bool RequestCurrentStats()
		{
			string path = FilePath();
			achieved = new HashSet<string>(File.Exists(path) ? File.ReadAllLines(path) : new string[0]);
			return true;
		}

		public static bool GetAchievement(string pchName, out bool pbAchieved)
		{
			pbAchieved = achieved != null && achieved.Contains(pchName);
			return achieved != null;
		}

		public static bool SetAchievement(string pchName)
		{
			if (achieved == null)
			{
				return false;
			}
			achieved.Add(pchName);
			return true;
		}

		public static bool StoreStats()
		{
			if (achieved == null)
			{
				return false;
			}
			string path = FilePath();
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllLines(path, achieved);
			return true;
		}
	}

	/// <summary>
	/// The client runs outside Big Picture unless STEAM_STANDIN_BIG_PICTURE is set: then it is in
	/// Big Picture, and its gamepad keyboard, once shown, is submitted with that variable's text
	/// (GamepadTextInputDismissed_t on the next RunCallbacks).
	/// </summary>
	public static class SteamUtils
	{
		static string entered = "";

		static string BigPictureText
		{
			get { return Environment.GetEnvironmentVariable("STEAM_STANDIN_BIG_PICTURE") ?? ""; }
		}

		public static bool InitFilterText()
		{
			return true;
		}

		/// <summary>
		/// The local account filters nothing: the text passes through unchanged.
		/// </summary>
		public static void FilterText(out string pchOutFilteredText, uint nByteSizeOutFilteredText, string pchInputMessage, bool bLegalOnly)
		{
			pchOutFilteredText = pchInputMessage;
		}

		public static bool IsSteamInBigPictureMode()
		{
			return BigPictureText != "";
		}

		public static bool ShowGamepadTextInput(EGamepadTextInputMode eInputMode, EGamepadTextInputLineMode eLineInputMode, string pchDescription, uint unCharMax, string pchExistingText)
		{
			if (!IsSteamInBigPictureMode())
			{
				return false;
			}
			entered = BigPictureText.Length > unCharMax ? BigPictureText.Substring(0, (int)unCharMax) : BigPictureText;
			GamepadTextInputDismissed_t dismissed;
			dismissed.m_bSubmitted = true;
			SteamAPI.Post(dismissed);
			return true;
		}

		/// <summary>
		/// The entered text's length in UTF-8 bytes with its terminator, as the client gives it.
		/// </summary>
		public static uint GetEnteredGamepadTextLength()
		{
			return (uint)Encoding.UTF8.GetByteCount(entered) + 1;
		}

		public static bool GetEnteredGamepadTextInput(out string pchText, uint cchText)
		{
			pchText = entered;
			return cchText > Encoding.UTF8.GetByteCount(entered);
		}
	}
}
