/*
 * Holds the sequence segments read from a binary stream: Read takes an Int32 count, then builds
 * that many SequenceSeg records in order.
 */
using System.IO;
using Common;
using Cartographer;
using Cartographer.TextureSheet;
using SalmonMaps.map.glows;
using SalmonMaps.map.sequence;

namespace SalmonMaps.map.sequence
{
	public class SequenceLayer
	{
		public SequenceSeg[] seg;

		public SequenceLayer()
		{
		}

		internal void Read(BinaryReader reader)
		{
			int count = reader.ReadInt32();
			seg = new SequenceSeg[count];
			for (int i = 0; i < count; i++)
				seg[i] = new SequenceSeg(reader);
		}
	}
}
