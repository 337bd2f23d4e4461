/*
 * Packet with only its type byte, moved to and from byte arrays by PacketBytes.
 */
using System.Runtime.InteropServices;

namespace ProjectMage.Networking
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct RevivePlayerPacket : Packet
	{
		public byte packetType;

		public void ToBytes(byte[] bytes, ref int offset)
		{
			PacketBytes.Write(this, bytes, ref offset);
		}

		public static RevivePlayerPacket FromBytes(byte[] bytes, ref int offset)
		{
			return PacketBytes.Read<RevivePlayerPacket>(bytes, ref offset);
		}

		/// <summary>
		/// One byte field and Pack = 1 give a Size of 1.
		/// </summary>
		public unsafe int Size()
		{
			return sizeof(RevivePlayerPacket);
		}
	}
}
