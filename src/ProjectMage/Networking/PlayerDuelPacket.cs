/*
 * Carries one state byte after the type byte, copied raw by PacketBytes.
 */
using System.Runtime.InteropServices;

namespace ProjectMage.Networking
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct PlayerDuelPacket : Packet
	{
		public byte packetType;
		public byte state;

		public void ToBytes(byte[] bytes, ref int offset)
		{
			PacketBytes.Write(this, bytes, ref offset);
		}

		public static PlayerDuelPacket FromBytes(byte[] bytes, ref int offset)
		{
			return PacketBytes.Read<PlayerDuelPacket>(bytes, ref offset);
		}

		/// <summary>
		/// The record is 2 bytes in all.
		/// </summary>
		public unsafe int Size()
		{
			return sizeof(PlayerDuelPacket);
		}
	}
}
