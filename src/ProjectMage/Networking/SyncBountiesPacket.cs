/*
 * Packet carrying two ints, a bounty seed and a count of completed bounties, through PacketBytes.
 */
using System.Runtime.InteropServices;

namespace ProjectMage.Networking
{
	/// <summary>
	/// With no padding the ints start at bytes 1 and 5, 9 bytes in total, so neither sits on a
	/// four-byte boundary.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct SyncBountiesPacket : Packet
	{
		public byte packetType;
		public int bountySeed;
		public int bountiesComplete;

		public void ToBytes(byte[] bytes, ref int offset)
		{
			PacketBytes.Write(this, bytes, ref offset);
		}

		public static SyncBountiesPacket FromBytes(byte[] bytes, ref int offset)
		{
			return PacketBytes.Read<SyncBountiesPacket>(bytes, ref offset);
		}

		public unsafe int Size()
		{
			return sizeof(SyncBountiesPacket);
		}
	}
}
