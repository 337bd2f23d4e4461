/*
 * Carries only a sequence byte, the same width as the sequence in PlayerAcceptAnimPacket.
 */
using System.Runtime.InteropServices;

namespace ProjectMage.Networking
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct PlayerCancelAcceptAnimPacket : Packet
	{
		public byte packetType;
		public byte sequence;

		public void ToBytes(byte[] bytes, ref int offset)
		{
			PacketBytes.Write(this, bytes, ref offset);
		}

		public static PlayerCancelAcceptAnimPacket FromBytes(byte[] bytes, ref int offset)
		{
			return PacketBytes.Read<PlayerCancelAcceptAnimPacket>(bytes, ref offset);
		}

		/// <summary>
		/// This is 2 bytes: type then sequence.
		/// </summary>
		public unsafe int Size()
		{
			return sizeof(PlayerCancelAcceptAnimPacket);
		}
	}
}
