using System.IO;

namespace SalmonMaps.map
{
	/// <summary>
	/// One drawing layer of a map: its segments, all at the layer's depth (0 is the playfield,
	/// larger lies behind it, negative in front).
	/// </summary>
	public class Layer
	{
		public float depth;
		public Seg[] seg;

		public Layer()
		{
			seg = new Seg[0];
		}

		/// <summary>
		/// Layout: the depth, a segment count, then the segments.
		/// </summary>
		public Layer(BinaryReader reader)
		{
			depth = reader.ReadSingle();
			seg = new Seg[reader.ReadInt32()];
			for (int i = 0; i < seg.Length; i++)
			{
				seg[i] = new Seg(reader, depth);
			}
		}
	}
}
