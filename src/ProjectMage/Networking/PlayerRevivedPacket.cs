/*
 * Carries a player index and a flags byte, copied raw by PacketBytes.
 */
using System.Runtime.InteropServices;

namespace ProjectMage.Networking
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct PlayerRevivedPacket : Packet
	{
		public byte packetType;
		public byte playerIndex;
		public byte flags;

		public void ToBytes(byte[] bytes, ref int offset)
		{
			PacketBytes.Write(this, bytes, ref offset);
		}

		public static PlayerRevivedPacket FromBytes(byte[] bytes, ref int offset)
		{
			return PacketBytes.Read<PlayerRevivedPacket>(bytes, ref offset);
		}

		/// <summary>
		/// This is 3 bytes; if the buffer is short, ToBytes does nothing and offset stays
		/// unchanged.
		/// </summary>
		public unsafe int Size()
		{
			return sizeof(PlayerRevivedPacket);
		}
	}
}
