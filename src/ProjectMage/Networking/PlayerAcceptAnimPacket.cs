/*
 * Carries a sequence byte, player and target indices and states, both positions, an anim int and
 * flags; PlayerCancelAcceptAnimPacket carries a sequence byte of the same width.
 */
using System.Runtime.InteropServices;

namespace ProjectMage.Networking
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct PlayerAcceptAnimPacket : Packet
	{
		public byte packetType;
		public byte sequence;
		public byte playerIndex;
		public short targetIndex;
		public byte playerState;
		public byte targetState;
		public float playerX, playerY;
		public float targetX, targetY;
		public int anim;
		public byte flags;

		public void ToBytes(byte[] bytes, ref int offset)
		{
			PacketBytes.Write(this, bytes, ref offset);
		}

		public static PlayerAcceptAnimPacket FromBytes(byte[] bytes, ref int offset)
		{
			return PacketBytes.Read<PlayerAcceptAnimPacket>(bytes, ref offset);
		}

		/// <summary>
		/// The size is 1 + 1 + 1 + 2 + 1 + 1 + 8 + 8 + 4 + 1 = 28 bytes.
		/// </summary>
		public unsafe int Size()
		{
			return sizeof(PlayerAcceptAnimPacket);
		}
	}
}
