/*
 * Carries a slot index and a rune index, both signed shorts, in a packed record that PacketBytes
 * copies raw.
 */
using System.Runtime.InteropServices;

namespace ProjectMage.Networking
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct AssignRunePacket : Packet
	{
		public byte packetType;
		public short slotIdx;
		public short runeIdx;

		public void ToBytes(byte[] bytes, ref int offset)
		{
			PacketBytes.Write(this, bytes, ref offset);
		}

		public static AssignRunePacket FromBytes(byte[] bytes, ref int offset)
		{
			return PacketBytes.Read<AssignRunePacket>(bytes, ref offset);
		}

		/// <summary>
		/// This is 1 + 2 + 2 = 5 bytes, and FromBytes throws if fewer than 5 bytes remain from
		/// offset.
		/// </summary>
		public unsafe int Size()
		{
			return sizeof(AssignRunePacket);
		}
	}
}
