/*
 * Carries an item index and a count as 32-bit ints, copied raw by PacketBytes.
 */
using System.Runtime.InteropServices;

namespace ProjectMage.Networking
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct DialogGiveItemPacket : Packet
	{
		public byte packetType;
		public int itemIdx;
		public int count;

		public void ToBytes(byte[] bytes, ref int offset)
		{
			PacketBytes.Write(this, bytes, ref offset);
		}

		public static DialogGiveItemPacket FromBytes(byte[] bytes, ref int offset)
		{
			return PacketBytes.Read<DialogGiveItemPacket>(bytes, ref offset);
		}

		/// <summary>
		/// This is 1 + 4 + 4 = 9 bytes, and FromBytes throws IndexOutOfRangeException if fewer
		/// remain.
		/// </summary>
		public unsafe int Size()
		{
			return sizeof(DialogGiveItemPacket);
		}
	}
}
