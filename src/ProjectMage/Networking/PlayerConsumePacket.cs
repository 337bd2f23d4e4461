/*
 * Carries a byte-sized player char index, the player's state and position, a target index, state
 * and position, then iteration and flags, copied raw by PacketBytes.
 */
using System.Runtime.InteropServices;

namespace ProjectMage.Networking
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct PlayerConsumePacket : Packet
	{
		public byte packetType;
		public byte playerCharIndex;
		public byte playerState;
		public float playerX, playerY;
		public ushort target;
		public byte targetState;
		public float targetX, targetY;
		public byte iteration;
		public byte flags;

		public void ToBytes(byte[] bytes, ref int offset)
		{
			PacketBytes.Write(this, bytes, ref offset);
		}

		public static PlayerConsumePacket FromBytes(byte[] bytes, ref int offset)
		{
			return PacketBytes.Read<PlayerConsumePacket>(bytes, ref offset);
		}

		/// <summary>
		/// Under Pack = 1 this is 1 + 1 + 1 + 8 + 2 + 1 + 8 + 1 + 1 = 24 bytes.
		/// </summary>
		public unsafe int Size()
		{
			return sizeof(PlayerConsumePacket);
		}
	}
}
