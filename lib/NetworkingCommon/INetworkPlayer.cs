using System.Collections.Generic;

namespace NetworkingCommon
{
	/// <summary>
	/// A remote player in the current lobby. One object stands for one player for as long as they
	/// stay, so it can be used as a dictionary key.
	/// </summary>
	public interface INetworkPlayer
	{
		string UnqiueId { get; }
		string DisplayName { get; }
		bool IsHost { get; }
		/// <summary>
		/// The faction the player was matched as (PlayerMatch.playerFaction).
		/// </summary>
		int MatchMadeFaction { get; }
		/// <summary>
		/// The platform tags the player matches with ("pc", "con", "xplay" ...), null if unknown.
		/// </summary>
		List<string> MatchPlatforms { get; }
	}
}
