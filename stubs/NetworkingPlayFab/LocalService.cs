// Stand-in for the PlayFab services' storage: there is no server, so what the services keep
// (lobbies, matchmaking tickets, player messages, remote config) lives in files in one folder
// under the temp directory, shared by the game processes on this machine.
using System;
using System.IO;

namespace NetworkingPlayFab
{
	static class LocalService
	{
		public static readonly string Folder = Path.Combine(Path.GetTempPath(), "NetworkingPlayFab");

		public static string Dir(string name)
		{
			string dir = Path.Combine(Folder, name);
			Directory.CreateDirectory(dir);
			return dir;
		}

		/// <summary>
		/// Writes the whole file at once, so a reader in another process never sees half of it.
		/// </summary>
		public static void WriteFile(string path, string text)
		{
			string tmp = path + "." + NewId() + ".tmp";
			File.WriteAllText(tmp, text);
			File.Move(tmp, path, true);
		}

		/// <summary>
		/// An id for a player, lobby or ticket: 16 hex digits.
		/// </summary>
		public static string NewId()
		{
			return Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant();
		}
	}
}
