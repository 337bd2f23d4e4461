/*
 * Carries a player's equipment as two parallel 31-entry fixed arrays, plus maxUpgrade,
 * maxArtifactTier and flags; PacketBytes copies it raw with both arrays inline.
 */
using System.Runtime.InteropServices;

namespace ProjectMage.Networking
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public unsafe struct PlayerEquipmentPacket : Packet
	{
		public byte packetType;
		public byte playerIndex;
		public byte maxUpgrade, maxArtifactTier;
		public byte flags;
		/// <summary>
		/// Per equipment slot the loot index, -1 for none, and its upgrade.
		/// </summary>
		public fixed short equipment[31];
		public fixed byte equipmentUpgrade[31];

		public const byte FLAG_HIDEHELM = 1;

		public void ToBytes(byte[] bytes, ref int offset)
		{
			PacketBytes.Write(this, bytes, ref offset);
		}

		public static PlayerEquipmentPacket FromBytes(byte[] bytes, ref int offset)
		{
			return PacketBytes.Read<PlayerEquipmentPacket>(bytes, ref offset);
		}

		/// <summary>
		/// The size is 5 + 31 × 2 + 31 = 98 bytes; FLAG_HIDEHELM is a constant and adds nothing.
		/// </summary>
		public unsafe int Size()
		{
			return sizeof(PlayerEquipmentPacket);
		}
	}
}
