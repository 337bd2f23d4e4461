namespace ProjectMage.world
{
	public class WorldMap
	{
		/// <summary>
		/// Sprite layer depth just in front of the particles' default 0.65005.
		/// </summary>
		public const float overParticlesDepth = 0.65f;
	}
}
