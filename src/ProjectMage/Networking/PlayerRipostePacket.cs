/*
 * Carries a player index, a target index, both positions as x/y and tx/ty, and iteration, copied
 * raw by PacketBytes.
 */
using System.Runtime.InteropServices;

namespace ProjectMage.Networking
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct PlayerRipostePacket : Packet
	{
		public byte packetType;
		public byte playerIndex;
		public ushort target;
		public float x, y;
		public float tx, ty;
		public byte iteration;

		public void ToBytes(byte[] bytes, ref int offset)
		{
			PacketBytes.Write(this, bytes, ref offset);
		}

		public static PlayerRipostePacket FromBytes(byte[] bytes, ref int offset)
		{
			return PacketBytes.Read<PlayerRipostePacket>(bytes, ref offset);
		}

		/// <summary>
		/// With no padding this is 1 + 1 + 2 + 8 + 8 + 1 = 21 bytes.
		/// </summary>
		public unsafe int Size()
		{
			return sizeof(PlayerRipostePacket);
		}
	}
}
