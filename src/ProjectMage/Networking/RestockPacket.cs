/*
 * Packet of a position and a flags byte, read and written through PacketBytes at a byte offset.
 */
using System.Runtime.InteropServices;

namespace ProjectMage.Networking
{
	/// <summary>
	/// Packed without padding, the struct is 1 + 4 + 4 + 1 = 10 bytes, with x starting at byte 1.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct RestockPacket : Packet
	{
		public byte packetType;
		public float x, y;
		public byte flags;

		public void ToBytes(byte[] bytes, ref int offset)
		{
			PacketBytes.Write(this, bytes, ref offset);
		}

		public static RestockPacket FromBytes(byte[] bytes, ref int offset)
		{
			return PacketBytes.Read<RestockPacket>(bytes, ref offset);
		}

		public unsafe int Size()
		{
			return sizeof(RestockPacket);
		}
	}
}
