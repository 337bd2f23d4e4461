/*
 * Stores a segment's placement (position, scale, rotation) with an integer ID, taken from a Seg or
 * round-tripped through a binary stream.
 */
using System.IO;
using Common;
using Cartographer;
using Cartographer.TextureSheet;

namespace SalmonMaps.map.sequence
{
	public class SequenceSeg
	{
		public struct LayerSegID
		{
			public int layer;
			public int segID;
		}
		public Vector2 loc;
		public Vector2 scaling;
		public float rotation;
		public int ID;


		public SequenceSeg(Seg seg, int ID)
		{
			this.rotation = seg.rotation;
			this.loc = seg.loc;
			this.scaling = seg.scaling;

			this.ID = ID;
		}

		/// <summary>
		/// Writes ID, rotation, loc.X, loc.Y, scaling.X, scaling.Y; the reading constructor must
		/// consume them in this order.
		/// </summary>
		internal void Write(BinaryWriter writer)
		{
			writer.Write(this.ID);
            
			writer.Write(rotation);
			writer.Write(loc.X);
			writer.Write(loc.Y);

			writer.Write(scaling.X);
			writer.Write(scaling.Y);
		}

		public SequenceSeg(BinaryReader reader)
		{
			ID = reader.ReadInt32();

			rotation = reader.ReadSingle();
			// C# evaluates arguments left to right, so X is read before Y.
			loc = new Vector2(reader.ReadSingle(), reader.ReadSingle());
			scaling = new Vector2(reader.ReadSingle(), reader.ReadSingle());
		}
	}
}
