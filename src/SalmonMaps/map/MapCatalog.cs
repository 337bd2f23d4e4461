namespace SalmonMaps.map
{
	public class MapCatalog
	{
		/// <summary>
		/// Indexes into MapMgr.mapBack (gfx/background0 to 4); BLACK draws no background.
		/// </summary>
		public enum MapBackgrounds
		{
			BLACK = -1,
			STARRY = 4
		}
	}
}
