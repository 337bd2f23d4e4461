/*
 * Carries a player index, a signed killer index, x/y and flags, copied raw by PacketBytes.
 */
using System.Runtime.InteropServices;

namespace ProjectMage.Networking
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct PlayerDeathPacket : Packet
	{
		public byte packetType;
		public byte playerIndex;
		public short killerIndex;
		public float x, y;
		public byte flags;

		public void ToBytes(byte[] bytes, ref int offset)
		{
			PacketBytes.Write(this, bytes, ref offset);
		}

		public static PlayerDeathPacket FromBytes(byte[] bytes, ref int offset)
		{
			return PacketBytes.Read<PlayerDeathPacket>(bytes, ref offset);
		}

		/// <summary>
		/// This is 1 + 1 + 2 + 8 + 1 = 13 bytes.
		/// </summary>
		public unsafe int Size()
		{
			return sizeof(PlayerDeathPacket);
		}
	}
}
