/*
 * Pairs a flag string with a display name for a trophy.
 */
using Common;

using ProjectMage.particles;

namespace ProjectMage.player.trophies
{
	public class Trophy
	{
		public string flag;
		public string name;

		public Trophy(string flag, string name)
		{
			this.flag=flag;
			this.name=name;
		}
	}
}
