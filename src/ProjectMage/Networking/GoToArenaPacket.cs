/*
 * Carries a destination x/y, an arena index, boss and monster indices and the boss's x/y, copied
 * raw by PacketBytes.
 */
using System.Runtime.InteropServices;

namespace ProjectMage.Networking
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct GoToArenaPacket : Packet
	{
		public byte packetType;
		public float x, y;
		public byte arenaIdx;
		public ushort bossIdx;
		public ushort monsterIdx;
		public float bossX, bossY;

		public void ToBytes(byte[] bytes, ref int offset)
		{
			PacketBytes.Write(this, bytes, ref offset);
		}

		public static GoToArenaPacket FromBytes(byte[] bytes, ref int offset)
		{
			return PacketBytes.Read<GoToArenaPacket>(bytes, ref offset);
		}

		/// <summary>
		/// Under Pack = 1 this is 1 + 8 + 1 + 2 + 2 + 8 = 22 bytes.
		/// </summary>
		public unsafe int Size()
		{
			return sizeof(GoToArenaPacket);
		}
	}
}
