/*
 * Carries a single totalHaze byte, so its value can only range from 0 to 255.
 */
using System.Runtime.InteropServices;

namespace ProjectMage.Networking
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct HazeStolenPacket : Packet
	{
		public byte packetType;
		public byte totalHaze;

		public void ToBytes(byte[] bytes, ref int offset)
		{
			PacketBytes.Write(this, bytes, ref offset);
		}

		public static HazeStolenPacket FromBytes(byte[] bytes, ref int offset)
		{
			return PacketBytes.Read<HazeStolenPacket>(bytes, ref offset);
		}

		/// <summary>
		/// The record is two bytes in all: the type byte and totalHaze.
		/// </summary>
		public unsafe int Size()
		{
			return sizeof(HazeStolenPacket);
		}
	}
}
