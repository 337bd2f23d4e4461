/*
 * Carries three 32-bit indices after the type byte (otherIdx, nodeIdx and talkLineIdx), copied raw
 * by PacketBytes.
 */
using System.Runtime.InteropServices;

namespace ProjectMage.Networking
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct DialogTextPacket : Packet
	{
		public byte packetType;
		public int otherIdx;
		public int nodeIdx;
		public int talkLineIdx;

		public void ToBytes(byte[] bytes, ref int offset)
		{
			PacketBytes.Write(this, bytes, ref offset);
		}

		public static DialogTextPacket FromBytes(byte[] bytes, ref int offset)
		{
			return PacketBytes.Read<DialogTextPacket>(bytes, ref offset);
		}

		/// <summary>
		/// With no padding this is 1 + 3 × 4 = 13 bytes.
		/// </summary>
		public unsafe int Size()
		{
			return sizeof(DialogTextPacket);
		}
	}
}
