/*
 * Packet struct written to and read from a byte array at an offset by PacketBytes.
 */
using System.Runtime.InteropServices;

namespace ProjectMage.Networking
{
	/// <summary>
	/// Pack = 1 leaves no padding, so the fields sit back to back in 27 bytes, with monsterIndex at
	/// byte 2 and x at byte 4.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct PlayerSpawnPacket : Packet
	{
		public byte packetType;
		public byte playerIndex;
		public ushort monsterIndex;
		public float x, y;
		public float hp;
		public byte state;
		public ushort anim;
		public ushort key;
		public float animFrame;
		public byte currentArea;
		public byte flags;

		public void ToBytes(byte[] bytes, ref int offset)
		{
			PacketBytes.Write(this, bytes, ref offset);
		}

		public static PlayerSpawnPacket FromBytes(byte[] bytes, ref int offset)
		{
			return PacketBytes.Read<PlayerSpawnPacket>(bytes, ref offset);
		}

		public unsafe int Size()
		{
			return sizeof(PlayerSpawnPacket);
		}
	}
}
