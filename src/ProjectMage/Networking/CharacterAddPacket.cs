/*
 * Places one character: its character and monster indices, map and mission indices, x/y position,
 * then the iteration, upTier, mageInfo and flags bytes, copied raw by PacketBytes.
 */
using System.Runtime.InteropServices;

namespace ProjectMage.Networking
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct CharacterAddPacket : Packet
	{
		public byte packetType;
		public ushort characterIndex;
		public ushort monsterIndex;
		public short mapIndex;
		public short missionIdx;
		public float x, y;
		public byte iteration;
		public byte upTier;
		public byte mageInfo;
		public byte flags;

		public void ToBytes(byte[] bytes, ref int offset)
		{
			PacketBytes.Write(this, bytes, ref offset);
		}

		public static CharacterAddPacket FromBytes(byte[] bytes, ref int offset)
		{
			return PacketBytes.Read<CharacterAddPacket>(bytes, ref offset);
		}

		/// <summary>
		/// The size is 1 + four 2-byte indices + two 4-byte floats + four bytes = 21 bytes.
		/// </summary>
		public unsafe int Size()
		{
			return sizeof(CharacterAddPacket);
		}
	}
}
