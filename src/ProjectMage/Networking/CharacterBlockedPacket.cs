/*
 * Carries a character and player index, a position, a trajectory as shorts, poiseAtk and a
 * blockType byte, copied raw by PacketBytes.
 */
using System.Runtime.InteropServices;

namespace ProjectMage.Networking
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct CharacterBlockedPacket : Packet
	{
		public byte packetType;
		public ushort characterIndex;
		public byte playerIndex;
		public float locX, locY;
		public short trajX, trajY;
		public float poiseAtk;
		public byte blockType;

		public void ToBytes(byte[] bytes, ref int offset)
		{
			PacketBytes.Write(this, bytes, ref offset);
		}

		public static CharacterBlockedPacket FromBytes(byte[] bytes, ref int offset)
		{
			return PacketBytes.Read<CharacterBlockedPacket>(bytes, ref offset);
		}

		/// <summary>
		/// Under Pack = 1 this is 1 + 2 + 1 + 8 + 4 + 4 + 1 = 21 bytes.
		/// </summary>
		public unsafe int Size()
		{
			return sizeof(CharacterBlockedPacket);
		}
	}
}
