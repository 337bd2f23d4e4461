/*
 * Packet of playerCharIdx, bossIdx, newIdx and an iteration byte, passed through PacketBytes.
 */
using System.Runtime.InteropServices;

namespace ProjectMage.Networking
{
	/// <summary>
	/// The packed size is 1 + 1 + 2 + 2 + 1 = 7 bytes, with bossIdx at byte 2 and newIdx at byte 4.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct TryBossFormPacket : Packet
	{
		public byte packetType;
		public byte playerCharIdx;
		public ushort bossIdx;
		public ushort newIdx;
		public byte iteration;

		public void ToBytes(byte[] bytes, ref int offset)
		{
			PacketBytes.Write(this, bytes, ref offset);
		}

		public static TryBossFormPacket FromBytes(byte[] bytes, ref int offset)
		{
			return PacketBytes.Read<TryBossFormPacket>(bytes, ref offset);
		}

		public unsafe int Size()
		{
			return sizeof(TryBossFormPacket);
		}
	}
}
