/*
 * Carries a player char index (a ushort here, unlike the byte in PlayerConsumePacket), both
 * positions, a target index, iteration and flags, copied raw by PacketBytes.
 */
using System.Runtime.InteropServices;

namespace ProjectMage.Networking
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct PlayerGrappleAttackPacket : Packet
	{
		public byte packetType;
		public ushort playerCharIndex;
		public float playerX, playerY;
		public float targetX, targetY;
		public ushort targetIndex;
		public byte iteration;
		public byte flags;

		public void ToBytes(byte[] bytes, ref int offset)
		{
			PacketBytes.Write(this, bytes, ref offset);
		}

		public static PlayerGrappleAttackPacket FromBytes(byte[] bytes, ref int offset)
		{
			return PacketBytes.Read<PlayerGrappleAttackPacket>(bytes, ref offset);
		}

		/// <summary>
		/// This is 1 + 2 + 8 + 8 + 2 + 1 + 1 = 23 bytes.
		/// </summary>
		public unsafe int Size()
		{
			return sizeof(PlayerGrappleAttackPacket);
		}
	}
}
