/*
 * Carries a player index, the player's and target's x/y and flags but no target index, copied raw
 * by PacketBytes.
 */
using System.Runtime.InteropServices;

namespace ProjectMage.Networking
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct PlayerGrapplePacket : Packet
	{
		public byte packetType;
		public byte playerIndex;
		public float playerX, playerY;
		public float targetX, targetY;
		public byte flags;

		public void ToBytes(byte[] bytes, ref int offset)
		{
			PacketBytes.Write(this, bytes, ref offset);
		}

		public static PlayerGrapplePacket FromBytes(byte[] bytes, ref int offset)
		{
			return PacketBytes.Read<PlayerGrapplePacket>(bytes, ref offset);
		}

		/// <summary>
		/// Under Pack = 1 this is 1 + 1 + 8 + 8 + 1 = 19 bytes.
		/// </summary>
		public unsafe int Size()
		{
			return sizeof(PlayerGrapplePacket);
		}
	}
}
