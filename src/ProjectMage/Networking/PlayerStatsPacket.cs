/*
 * Packet of a level, nine stat bytes and a flags byte, written to and read from a byte array by
 * PacketBytes.
 */
using System.Runtime.InteropServices;

namespace ProjectMage.Networking
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public unsafe struct PlayerStatsPacket : Packet
	{
		public byte packetType;
		public byte playerIndex;
		public int level;
		/// <summary>
		/// An inline fixed buffer keeps the nine bytes inside the struct, so the packed size is 1 +
		/// 1 + 4 + 9 + 1 = 16.
		/// </summary>
		public fixed byte stats[9];
		public byte flags;

		public const byte FLAG_HAZEBURNT = 1;

		public void ToBytes(byte[] bytes, ref int offset)
		{
			PacketBytes.Write(this, bytes, ref offset);
		}

		public static PlayerStatsPacket FromBytes(byte[] bytes, ref int offset)
		{
			return PacketBytes.Read<PlayerStatsPacket>(bytes, ref offset);
		}

		public unsafe int Size()
		{
			return sizeof(PlayerStatsPacket);
		}
	}
}
