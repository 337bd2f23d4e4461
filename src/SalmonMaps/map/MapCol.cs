namespace SalmonMaps.map
{
	/// <summary>
	/// One 64 x 48 collision cell: col is the collision code CharCols tests (0 open, 1 and 4
	/// solid, 5 one-way, slopes, ladders, 100 to 1099 rot wood) and layer the area index into
	/// LayerTintCatalog.layerTintData.
	/// </summary>
	public struct MapCol
	{
		public int col;
		public int layer;
	}
}
