using System.Collections.Generic;

namespace NetworkingCommon
{
	/// <summary>
	/// The settings the service hands out: patch notes and feature flags. Instance is the service
	/// made last.
	/// </summary>
	public abstract class RemoteConfigMgr
	{
		public static RemoteConfigMgr Instance;

		/// <summary>
		/// The patch notes, null until a config with notes has arrived.
		/// </summary>
		public string Notes { get; protected set; }

		protected List<string> flags = new List<string>();

		protected RemoteConfigMgr()
		{
			Instance = this;
		}

		public bool HasFlag(string flag)
		{
			return flags.Contains(flag);
		}

		/// <summary>
		/// Fetches the config for the platform; answers OnGetConfigComplete.
		/// </summary>
		public abstract void GetConfig(string platform);
	}
}
