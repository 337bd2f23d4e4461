// Stand-in for the PlayFab title data the game reads as remote config. There is no server: the
// config is read from the service folder (LocalService): config/notes.txt holds the patch notes,
// config/flags.txt the feature flags, one a line. Without them there is no config: no notes and no
// flags.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NetworkingCommon;

namespace NetworkingPlayFab
{
	public class RemoteConfigMgrPlayFab : RemoteConfigMgr
	{
		private INetworkMgrCallback callback;

		public RemoteConfigMgrPlayFab(INetworkMgrCallback callback)
		{
			this.callback = callback;
		}

		/// <summary>
		/// The same config serves every platform.
		/// </summary>
		public override void GetConfig(string platform)
		{
			string dir = LocalService.Dir("config");
			string notesFile = Path.Combine(dir, "notes.txt");
			string flagsFile = Path.Combine(dir, "flags.txt");

			Notes = File.Exists(notesFile) ? File.ReadAllText(notesFile) : null;
			flags = File.Exists(flagsFile) ? File.ReadAllLines(flagsFile).Select(f => f.Trim()).Where(f => f.Length > 0).ToList() : new List<string>();

			callback.OnGetConfigComplete(NetworkResult.Success);
		}
	}
}
