/*
 * Carries only an x/y position after the type byte, copied raw by PacketBytes.
 */
using System.Runtime.InteropServices;

namespace ProjectMage.Networking
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct HazeRitualPacket : Packet
	{
		public byte packetType;
		public float x, y;

		public void ToBytes(byte[] bytes, ref int offset)
		{
			PacketBytes.Write(this, bytes, ref offset);
		}

		public static HazeRitualPacket FromBytes(byte[] bytes, ref int offset)
		{
			return PacketBytes.Read<HazeRitualPacket>(bytes, ref offset);
		}

		/// <summary>
		/// With no padding this is 1 + 4 + 4 = 9 bytes.
		/// </summary>
		public unsafe int Size()
		{
			return sizeof(HazeRitualPacket);
		}
	}
}
