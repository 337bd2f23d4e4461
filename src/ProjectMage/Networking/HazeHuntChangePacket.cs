/*
 * Carries a float frame and a mode byte, copied raw by PacketBytes.
 */
using System.Runtime.InteropServices;

namespace ProjectMage.Networking
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct HazeHuntChangePacket : Packet
	{
		public byte packetType;
		public float frame;
		public byte mode;

		public void ToBytes(byte[] bytes, ref int offset)
		{
			PacketBytes.Write(this, bytes, ref offset);
		}

		public static HazeHuntChangePacket FromBytes(byte[] bytes, ref int offset)
		{
			return PacketBytes.Read<HazeHuntChangePacket>(bytes, ref offset);
		}

		/// <summary>
		/// This is 1 + 4 + 1 = 6 bytes; the float sits at byte 1, which Pack = 1 allows.
		/// </summary>
		public unsafe int Size()
		{
			return sizeof(HazeHuntChangePacket);
		}
	}
}
