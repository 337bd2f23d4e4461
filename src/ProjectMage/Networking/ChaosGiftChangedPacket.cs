/*
 * Holds the same gift index, x/y and flags as AddChaosGiftPacket, with a player index inserted
 * after the type byte, so the two layouts cannot be read as each other.
 */
using System.Runtime.InteropServices;

namespace ProjectMage.Networking
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct ChaosGiftChangedPacket : Packet
	{
		public byte packetType;
		public byte playerIndex;
		public byte giftindex;
		public float giftx, gifty;
		public byte flags;

		public void ToBytes(byte[] bytes, ref int offset)
		{
			PacketBytes.Write(this, bytes, ref offset);
		}

		public static ChaosGiftChangedPacket FromBytes(byte[] bytes, ref int offset)
		{
			return PacketBytes.Read<ChaosGiftChangedPacket>(bytes, ref offset);
		}

		/// <summary>
		/// Under Pack = 1 this is 1 + 1 + 1 + 4 + 4 + 1 = 12 bytes.
		/// </summary>
		public unsafe int Size()
		{
			return sizeof(ChaosGiftChangedPacket);
		}
	}
}
