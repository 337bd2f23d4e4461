/*
 * Carries a player index and a 32-bit abilityItemBits value as one packed record, which ToBytes
 * and FromBytes copy raw through PacketBytes.
 */
using System.Runtime.InteropServices;

namespace ProjectMage.Networking
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct AbilityItemsPacket : Packet
	{
		public byte packetType;
		public byte playerIndex;
		public int abilityItemBits;

		public void ToBytes(byte[] bytes, ref int offset)
		{
			PacketBytes.Write(this, bytes, ref offset);
		}

		public static AbilityItemsPacket FromBytes(byte[] bytes, ref int offset)
		{
			return PacketBytes.Read<AbilityItemsPacket>(bytes, ref offset);
		}

		/// <summary>
		/// Pack = 1 leaves no padding, so this is 1 + 1 + 4 = 6 bytes.
		/// </summary>
		public unsafe int Size()
		{
			return sizeof(AbilityItemsPacket);
		}
	}
}
