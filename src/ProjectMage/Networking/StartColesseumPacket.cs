/*
 * Packet of a type byte and one index byte, passed through PacketBytes.
 */
using System.Runtime.InteropServices;

namespace ProjectMage.Networking
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct StartColesseumPacket : Packet
	{
		public byte packetType;
		public byte index;

		public void ToBytes(byte[] bytes, ref int offset)
		{
			PacketBytes.Write(this, bytes, ref offset);
		}

		public static StartColesseumPacket FromBytes(byte[] bytes, ref int offset)
		{
			return PacketBytes.Read<StartColesseumPacket>(bytes, ref offset);
		}

		/// <summary>
		/// Two single-byte fields give a Size of 2, so index can't go above 255.
		/// </summary>
		public unsafe int Size()
		{
			return sizeof(StartColesseumPacket);
		}
	}
}
